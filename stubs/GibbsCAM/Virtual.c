/* Plain stand-in for the CAM host's native API (Virtual.exe): not the real host. It keeps one part in
 * memory, a name and its solids, each solid a line of a plain model file with a selected flag, and
 * prints what the host would show. Every entry point returns 0 for success. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { char *text; int selected; } Solid;

static char partName[1024];
static Solid *solids;
static int solidCount;

static void say(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vprintf(format, args);
    va_end(args);
    fflush(stdout);
}

int gc_GetVersionString(char *version)
{
    const char *setting = getenv("GIBBSCAM_VERSION");
    snprintf(version, 1024, "%s", setting ? setting : "10.5.0");
    return 0;
}

int gc_GetAPIVersion(int *version)
{
    char text[1024];
    gc_GetVersionString(text);
    version[0] = version[1] = version[2] = 0;
    return sscanf(text, "%d.%d.%d", &version[0], &version[1], &version[2]) > 0 ? 0 : 1;
}

int gc_AddPlugInMenuEntry(int id, const char *label)
{
    say("Plug-Ins menu %d: %s\n", id, label);
    return 0;
}

int gc_SetTBMessage(const char *msg)
{
    if (*msg)
        say("Toolbar: %s\n", msg);
    return 0;
}

int gc_NewPart(const char *fileName)
{
    while (solidCount > 0)
        free(solids[--solidCount].text);
    snprintf(partName, sizeof partName, "%s", fileName);
    say("New part %s\n", partName);
    return 0;
}

int gc_GetPartInfoS(int id, char *val)
{
    if (id != 0) /* esPartName */
        return 1;
    strcpy(val, partName);
    return 0;
}

int gc_GenericImportFile(const char *fileName)
{
    FILE *file = fopen(fileName, "r");
    char *line = NULL;
    size_t size = 0;
    int count = 0;
    if (!file)
        return 1;
    while (getline(&line, &size, file) != -1)
    {
        line[strcspn(line, "\r\n")] = '\0';
        if (!*line)
            continue;
        solids = realloc(solids, (solidCount + 1) * sizeof *solids);
        solids[solidCount].text = strdup(line);
        solids[solidCount++].selected = 0;
        count++;
    }
    free(line);
    fclose(file);
    say("Imported %d solid(s) from %s\n", count, fileName);
    return 0;
}

int gc_SelectAllGeometry(void)
{
    for (int i = 0; i < solidCount; i++)
        solids[i].selected = 1;
    return 0;
}

int gc_GetNumSolSel(int type, int *num)
{
    *num = 0;
    for (int i = 0; i < solidCount; i++)
        *num += solids[i].selected;
    return 0;
}

int gc_ExportParasolidFile(const char *fileName, int version)
{
    int count;
    FILE *file;
    gc_GetNumSolSel(0, &count);
    if (count == 0 || !(file = fopen(fileName, "w")))
        return 1;
    for (int i = 0; i < solidCount; i++)
        if (solids[i].selected)
            fprintf(file, "%s\n", solids[i].text);
    return fclose(file) != 0;
}

int gc_ShrinkWrap(void)
{
    say("Shrink-wrapped the %d solid(s) of part %s\n", solidCount, partName);
    return 0;
}

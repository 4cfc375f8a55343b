// Plain stand-in for the CAD session's API: not the real CAD system, and it converts no geometry.
// A running session is a folder (the setting SPACECLAIM_SESSION, default "SpaceClaim" in the temp
// folder): its open documents are the model files in it, the active one the last opened, and the
// export format selected in it is the text of its file "export-format".
using System;
using System.IO;
using System.Linq;

namespace SpaceClaim.Api.V9
{
    public class Session
    {
        private const string ExportFormatFile = "export-format";
        private readonly string folder;

        private Session(string folder)
        {
            this.folder = folder;
        }

        private static string Folder
        {
            get { return Environment.GetEnvironmentVariable("SPACECLAIM_SESSION") ?? Path.Combine(Path.GetTempPath(), "SpaceClaim"); }
        }

        /// <summary>The running session, or null when none runs.</summary>
        public static Session Attach()
        {
            return Directory.Exists(Folder) ? new Session(Folder) : null;
        }

        public static Session Start()
        {
            Directory.CreateDirectory(Folder);
            return new Session(Folder);
        }

        private string[] DocumentFiles
        {
            get { return Directory.GetFiles(folder).Where(f => Path.GetFileName(f) != ExportFormatFile).ToArray(); }
        }

        /// <summary>The last opened document, or null when none is open.</summary>
        public Document ActiveDocument
        {
            get
            {
                string file = DocumentFiles.OrderBy(File.GetLastWriteTimeUtc).LastOrDefault();
                return file == null ? null : new Document(file);
            }
        }

        /// <summary>The name of the export format selected in the session, or null when none is.</summary>
        public string ExportFormat
        {
            get
            {
                string file = Path.Combine(folder, ExportFormatFile);
                return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
            }
        }

        public void CloseAllDocuments()
        {
            foreach (string file in DocumentFiles)
                File.Delete(file);
        }

        public void Open(string path, string documentName)
        {
            string file = Path.Combine(folder, documentName + Path.GetExtension(path));
            File.Copy(path, file, true);
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow);
        }
    }

    public class Document
    {
        private readonly string file;

        internal Document(string file)
        {
            this.file = file;
        }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(file); }
        }

        public void Export(string path)
        {
            File.Copy(file, path, true);
        }
    }
}

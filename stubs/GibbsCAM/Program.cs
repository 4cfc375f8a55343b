// Plain stand-in for the CAM host program: not the real host. It loads a plug-in assembly, creates its
// GibbsPluginV2 class and passes typed commands on to the part (Virtual.c) and to the plug-in's menu.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace GibbsCAM
{
    static class Program
    {
        [DllImport("Virtual.exe")]
        static extern int gc_NewPart(string name);

        [DllImport("Virtual.exe")]
        static extern int gc_GenericImportFile(string fileName);

        /// <summary>
        /// Usage: GibbsCAM.exe PLUGIN.dll, then one command a line: "new NAME", "import FILE", a Plug-Ins
        /// menu id, or "quit".
        /// </summary>
        static void Main(string[] args)
        {
            Type plugInType = Assembly.LoadFrom(args[0]).GetTypes().First(t => typeof(GibbsPluginV2).IsAssignableFrom(t));
            GibbsPluginV2 plugIn = (GibbsPluginV2)Activator.CreateInstance(plugInType);
            string label = null, displayName = null;
            plugIn.Init_Plugin(ref label);
            plugIn.GetPluginString(0, ref displayName);
            Console.WriteLine("Loaded plug-in: {0} ({1})", label, displayName);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                int id;
                if (words[0] == "new" && words.Length == 2)
                    gc_NewPart(words[1]);
                else if (words[0] == "import" && words.Length == 2)
                    gc_GenericImportFile(words[1]);
                else if (int.TryParse(words[0], out id))
                    plugIn.Dispatch(id);
                else if (words[0] != "")
                    Console.WriteLine("Unknown command: " + line);
            }
            plugIn.Unload(0);
        }
    }
}

using System;
using System.IO;
using System.Reflection;

namespace Library
{
    /// <summary>
    /// Resolves the assemblies a plug-in references from the plug-in's own folder: the handler
    /// loads dir + name + ".DLL", or gives null when that file is not there.
    /// </summary>
    public class AssemblyResolve
    {
        private string TheDir;

        public AssemblyResolve(string dir)
        {
            TheDir = dir;
        }

        public Assembly EventHandler(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            string path = TheDir + name + ".DLL";
            if (!File.Exists(path))
            {
                return null;
            }
            return AssemblyUtility.Get(path);
        }
    }
}

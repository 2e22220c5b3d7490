using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Library
{
    /// <summary>
    /// Version, description and folder (with a trailing separator) of the assembly that creates it.
    /// </summary>
    public class AssemblyInfo
    {
        private Assembly TheAssembly;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblyInfo()
        {
            TheAssembly = Assembly.GetCallingAssembly();
        }

        public Version Version
        {
            get { return TheAssembly.GetName().Version; }
        }

        public string Description
        {
            get
            {
                object[] list = TheAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                return (list.Length > 0) ? ((AssemblyDescriptionAttribute)list[0]).Description : String.Empty;
            }
        }

        public string RPath
        {
            // CodeBase is where the assembly was loaded from, also when a host runs a shadow copy.
            get { return Path.GetDirectoryName(new Uri(TheAssembly.CodeBase).LocalPath) + Path.DirectorySeparatorChar; }
        }
    }
}

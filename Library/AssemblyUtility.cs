using System;
using System.Reflection;

namespace Library
{
    /// <summary>
    /// Loads a plug-in assembly by its file name.
    /// </summary>
    public class AssemblyUtility
    {
        public static Assembly Get(string path)
        {
            return Assembly.LoadFrom(path);
        }
    }
}

using System.IO;
using System.Linq;
using System.Reflection;

// The tests share the registry, the current folder and the screen: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Suite.Tests
{
    /// <summary>Where the build put the program (the folder every loader reads from).</summary>
    static class ProgramFolder
    {
        public static readonly string Path = typeof(ProgramFolder).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ProgramDir").Value;

        public static string TempDir()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}

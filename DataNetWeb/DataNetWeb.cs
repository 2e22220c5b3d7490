/*
 * Shared static names: a resource file name plus Canvas and Data folder prefixes that end in the
 * platform separator.
 */
using System.IO;

namespace DataNetWeb
{
    class DataNetWeb
    {
        public static string RFile = "DataNetWeb.NETRes";
        public static string PathToCanvas = "Canvas" + System.IO.Path.DirectorySeparatorChar;
        public static string PathToData = "Data" + System.IO.Path.DirectorySeparatorChar;
    }
}

using System;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// An e-mail address into the packet under a prefix (ClientEMail).
    /// </summary>
    public class TableEMail
    {
        public static void Pull(Packet p, TableBasic t, string prefix)
        {
            p[prefix + "EMail"] = t["Address"].GetString();
        }
    }
}

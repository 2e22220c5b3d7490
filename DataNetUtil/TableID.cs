using System;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// An identification (driver's licence, passport...) into the packet under a prefix
    /// (ClientIDType, ClientIDNumber).
    /// </summary>
    public class TableID
    {
        public static void Pull(Packet p, TableBasic t, string prefix)
        {
            p[prefix + "IDType"  ] = t["Type"].GetString();
            p[prefix + "IDNumber"] = t["Number"].GetString();
        }
    }
}

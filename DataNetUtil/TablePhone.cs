using System;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// A phone number into the packet under a prefix (ClientPhone, ClientPhoneType).
    /// </summary>
    public class TablePhone
    {
        public static void Pull(Packet p, TableBasic t, string prefix)
        {
            p[prefix + "Phone"    ] = t["Number"].GetString();
            p[prefix + "PhoneType"] = t["Type"].GetString();
        }
    }
}

/*
 * Copies one person record into the packet, each key being the prefix plus a field name, and adds
 * Name and NameReverse built by PersonName from the same three name parts.
 */
using System;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// A person into the packet under a prefix ("Client" gives ClientNameFirst, ClientName...).
    /// </summary>
    public class TablePerson
    {
        public static void Pull(Packet p, TableBasic t, string prefix)
        {
            string n_first = t["NameFirst"].GetString();
            string n_middle = t["NameMiddle"].GetString();
            string n_last = t["NameLast"].GetString();

            p[prefix + "NameFirst"  ] = n_first;
            p[prefix + "NameMiddle" ] = n_middle;
            p[prefix + "NameLast"   ] = n_last;
            p[prefix + "Name"       ] = PersonName.NameFull(n_first, n_middle, n_last);
            p[prefix + "NameReverse"] = PersonName.NameFullReverse(n_first, n_middle, n_last);
            p[prefix + "Sex"        ] = t["Sex"].GetInt32();
            p[prefix + "Age"        ] = t["Age"].GetInt32();
            p[prefix + "PersonGuid" ] = t.MyGuid;
            // A null birth date writes nothing for DateBirth, so readers of the packet cannot
            // count on that key being there.
            if (!t["DateBirth"].IsNull) p[prefix + "DateBirth"] = t["DateBirth"].GetDateTime();
        }
    }
}

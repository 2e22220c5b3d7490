using System;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// A user profile into the packet of a job done for that user: who signs (MySignature, the
    /// user's Node), the name both ways and the user's numbers.
    /// </summary>
    public class TableUser
    {
        public static void Pull(Packet p, TableBasic t, int locale_format)
        {
            string n_first = t["NameFirst"].GetString();
            string n_middle = t["NameMiddle"].GetString();
            string n_last = t["NameLast"].GetString();

            p["MySignature"    ] = t["Node"].GetString();
            p["MyName"         ] = PersonName.NameFull(n_first, n_middle, n_last);
            p["MyNameReverse"  ] = PersonName.NameFullReverse(n_first, n_middle, n_last);
            p["MyCompanyNumber"] = t["CompanyNumber"].GetString();
            p["MyProducerNumber"] = t["ProducerNumber"].GetString();
            p["MyEMail"        ] = t["EMail"].GetString();
            p["MyUserGuid"     ] = t.MyGuid;
            // The site's address and name layout (0 United States, 1 with a country, 2 no state).
            p["LocaleFormat"   ] = locale_format;
        }
    }
}

using System;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// An address into the packet under a prefix: its lines, the parts and the locale line as the
    /// site's locale format writes it (0 "City, ST Zip"; 1 and 2 followed by a foreign country).
    /// </summary>
    public class TableAddress
    {
        public static void Pull(Packet p, TableBasic t, string prefix, int locale_format)
        {
            string add_1 = t["AddLine1"].GetString();
            string add_2 = t["AddLine2"].GetString();
            string city = t["City"].GetString();
            string state_code = t["StateCode"].GetString();
            string country = t["Country"].GetString();
            string zip = t["Zip"].GetString();

            p[prefix + "AddLine1" ] = add_1;
            p[prefix + "AddLine2" ] = add_2;
            p[prefix + "Address"  ] = AddressMultiline.Assemble(add_1, add_2);
            p[prefix + "City"     ] = city;
            p[prefix + "StateCode"] = state_code;
            p[prefix + "Country"  ] = country;
            p[prefix + "Zip"      ] = zip;
            p[prefix + "Locale"   ] = (locale_format == 0)
                ? AddressLocale.UnitedStates(city, state_code, zip)
                : AddressLocale.Assemble(city, state_code, country, zip);
        }
    }
}

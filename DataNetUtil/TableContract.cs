using System;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// A contract into the packet under its own field names: its type (which names its plug-in),
    /// class, currency, what is owing (Total), the paid-to date and its issue, close and
    /// reinstatement state.
    /// </summary>
    public class TableContract
    {
        public static void Pull(Packet p, TableBasic t)
        {
            p["ContractGuid"      ] = t.MyGuid;
            p["PolicyIdentity"    ] = t["PolicyIdentity"].GetString();
            p["Type"              ] = t["Type"].GetString();
            p["Class"             ] = t["Class"].GetInt64();
            p["CurrencyCode"      ] = t["CurrencyCode"].GetString();
            p["Total"             ] = t["Total"].GetDecimal();
            p["IsIssued"          ] = t["IsIssued"].GetBoolean();
            p["PendingIssue"      ] = t["PendingIssue"].GetBoolean();
            p["LogIssue"          ] = t["LogIssue"].GetString();
            p["IsClosed"          ] = t["IsClosed"].GetBoolean();
            p["ClosedCode"        ] = t["ClosedCode"].GetInt64();
            p["PendingReinstate"  ] = t["PendingReinstate"].GetBoolean();
            p["LogReinstate"      ] = t["LogReinstate"].GetString();
            if (!t["DatePaidTo"].IsNull) p["DatePaidTo"] = t["DatePaidTo"].GetDateTime();
            if (!t["DateClosed"].IsNull) p["DateClosed"] = t["DateClosed"].GetDateTime();
        }
    }
}

using System;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// A transaction into the packet: its number and identity, kind, net amount and period, for
    /// its receipt and its reconciliation.
    /// </summary>
    public class TableTrans
    {
        public static void Pull(Packet p, TableBasic t)
        {
            p["TransGuid"    ] = t.MyGuid;
            p["TransNumber"  ] = t["TransNumber"].GetString();
            p["TransIdentity"] = t["TransIdentity"].GetInt64();
            p["TransType"    ] = t["TransType"].GetString();
            p["TransNet"     ] = t["Net"].GetDecimal();
            if (!t["PeriodDateFrom"].IsNull) p["PeriodDateFrom"] = t["PeriodDateFrom"].GetDateTime();
            if (!t["PeriodDateTo"].IsNull) p["PeriodDateTo"] = t["PeriodDateTo"].GetDateTime();
        }
    }
}

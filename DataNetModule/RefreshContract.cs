using System;
using Library;

namespace DataNetModule
{
	/// <summary>
	/// A contract's figures from its accounts: Total (what is owing) and DatePaidTo (the end of the
	/// last paid period).
	/// </summary>
	public class RefreshContract
	{
		/// <summary>
		/// The sum of the account totals; true when it changed.
		/// </summary>
		public static bool Total(BasicNodeData contract)
		{
			decimal total = 0M;
			foreach (BasicNodeData n in contract.my_child)
			{
				if (IsAccount(n)) total += n.my_table["Total"].GetDecimal();
			}
			Field f = contract.my_table["Total"];
			if (!f.IsNull && f.GetDecimal() == total) return false;
			f.MyData = total;
			return true;
		}

		/// <summary>
		/// The latest PeriodDateTo of a paid debit; the date stays when no debit is paid. True when
		/// it changed.
		/// </summary>
		public static bool AutoDate(BasicNodeData contract)
		{
			DateTime paid_to = new DateTime(0);
			foreach (BasicNodeData n in contract.my_child)
			{
				if (!IsAccount(n)) continue;
				foreach (ModuleDataWrapper w in StreamTrans.Make(n))
				{
					TableBasic t = w.TheTable;
					if (RefreshTrans.IsCredit(t) || !t["IsPaid"].GetBoolean() || t["PeriodDateTo"].IsNull) continue;
					DateTime d = t["PeriodDateTo"].GetDateTime();
					if (d > paid_to) paid_to = d;
				}
			}
			Field f = contract.my_table["DatePaidTo"];
			if (paid_to.Ticks == 0 || (!f.IsNull && f.GetDateTime() == paid_to)) return false;
			f.MyData = paid_to;
			return true;
		}

		static bool IsAccount(BasicNodeData n)
		{
			return string.Compare(n.my_table.MyName, "Account", true) == 0 && !n.my_table.IsDeleted;
		}
	}
}

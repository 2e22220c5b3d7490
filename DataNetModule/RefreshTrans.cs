using System.Collections;
using Library;

namespace DataNetModule
{
	/// <summary>
	/// Settles a transaction stream: the credits (TransType "Credit") pay the debits in stream
	/// order, and each debit's IsPaid says whether the credits cover it with the debits before it.
	/// </summary>
	public class RefreshTrans
	{
		/// <summary>
		/// Marks the debits whose IsPaid changed as dirty; true when the credits cover every debit.
		/// </summary>
		public static bool IsPaid(ArrayList stream)
		{
			decimal credit = 0M;
			foreach (ModuleDataWrapper w in stream)
			{
				if (IsCredit(w.TheTable)) credit += w.TheTable["Net"].GetDecimal();
			}
			bool all_paid = true;
			foreach (ModuleDataWrapper w in stream)
			{
				if (IsCredit(w.TheTable)) continue;
				credit -= w.TheTable["Net"].GetDecimal();
				bool paid = credit >= 0M;
				if (!paid) all_paid = false;
				if (w.TheTable["IsPaid"].IsNull || w.TheTable["IsPaid"].GetBoolean() != paid)
				{
					w.TheTable["IsPaid"].MyData = paid;
					w.IsDirty = true;
				}
			}
			return all_paid;
		}

		internal static bool IsCredit(TableBasic t)
		{
			return string.Compare(t["TransType"].GetString(), "Credit", true) == 0;
		}
	}
}

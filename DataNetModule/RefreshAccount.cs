using Library;

namespace DataNetModule
{
	/// <summary>
	/// An account's Total: what its transactions leave owing, debits less credits.
	/// </summary>
	public class RefreshAccount
	{
		/// <summary>
		/// True when the Total changed.
		/// </summary>
		public static bool Total(BasicNodeData account)
		{
			decimal total = 0M;
			foreach (ModuleDataWrapper w in StreamTrans.Make(account))
			{
				decimal net = w.TheTable["Net"].GetDecimal();
				total += RefreshTrans.IsCredit(w.TheTable) ? -net : net;
			}
			Field f = account.my_table["Total"];
			if (!f.IsNull && f.GetDecimal() == total) return false;
			f.MyData = total;
			return true;
		}
	}
}

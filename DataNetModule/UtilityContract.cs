using Library;

namespace DataNetModule
{
	public class UtilityContract
	{
		/// <summary>
		/// The contract's last account of that type that is not deleted; null when it has none.
		/// </summary>
		public static BasicNodeData GetLastAccount(BasicNodeData contract, AccountType type)
		{
			BasicNodeData last = null;
			foreach (BasicNodeData n in contract.my_child)
			{
				TableBasic t = n.my_table;
				if (string.Compare(t.MyName, "Account", true) == 0 && !t.IsDeleted
					&& t["Type"].GetInt64() == (long)type)
					last = n;
			}
			return last;
		}
	}
}

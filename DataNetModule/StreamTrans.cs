using System.Collections;
using Library;

namespace DataNetModule
{
	/// <summary>
	/// The transaction stream of an account: its TransItem records that are not deleted, in tree
	/// order.
	/// </summary>
	public class StreamTrans
	{
		public static ArrayList Make(BasicNodeData account)
		{
			ArrayList list = new ArrayList();
			foreach (BasicNodeData n in account.my_child)
			{
				if (string.Compare(n.my_table.MyName, "TransItem", true) == 0 && !n.my_table.IsDeleted)
					list.Add(new ModuleDataWrapper(n.my_table));
			}
			return list;
		}
	}
}

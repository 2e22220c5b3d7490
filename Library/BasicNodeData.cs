/*
 * One record of a record tree read by a BasicTreeSchema, with the records below it.
 */
namespace Library
{
	using System.Collections;

	public class BasicNodeData
	{
		public TableBasic my_table;
		public ArrayList my_child = new ArrayList();

		public BasicNodeData(TableBasic my_table)
		{
			this.my_table = my_table;
		}

		/// <summary>
		/// The child record of the table named that is marked IsPrimary, else the first child of
		/// that table; null when it has none.
		/// </summary>
		public BasicNodeData ChildPrimary(string table_name)
		{
			BasicNodeData first = null;
			foreach (BasicNodeData n in my_child)
			{
				if (string.Compare(n.my_table.MyName, table_name, true) != 0) continue;
				if (first == null) first = n;
				if (n.my_table.FieldTest("IsPrimary") && n.my_table["IsPrimary"].GetBoolean()) return n;
			}
			return first;
		}

		/// <summary>
		/// This node or the first node below it with the record's GUID; null when there is none.
		/// </summary>
		public BasicNodeData FindNode(string guid)
		{
			if (string.Compare(my_table.MyGuid, guid, true) == 0) return this;
			return BasicTreeData.FindNode(my_child, guid);
		}
	}
}

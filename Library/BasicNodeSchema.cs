/*
 * One level of a record tree to read: the records of my_table under the parent node that match
 * where, in order, each with the levels of my_child below it.
 */
namespace Library
{
	using System.Collections;

	public class BasicNodeSchema
	{
		public TableBasic my_table;
		public string where;
		public string order;
		public ArrayList my_child = new ArrayList();

		public BasicNodeSchema(TableBasic my_table, string where, string order)
		{
			this.my_table = my_table;
			this.where = where;
			this.order = order;
		}
	}
}

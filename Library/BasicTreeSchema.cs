/*
 * The shape of a record tree to read below a root: its first levels (BasicNodeSchema).
 */
namespace Library
{
	using System.Collections;

	public class BasicTreeSchema
	{
		public ArrayList my_child = new ArrayList();
	}
}

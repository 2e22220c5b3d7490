/*
 * A record tree as read by a BasicTreeSchema: its top nodes (BasicNodeData).
 */
namespace Library
{
	using System.Collections;

	public class BasicTreeData
	{
		public ArrayList my_child = new ArrayList();

		/// <summary>
		/// The node of the record with this GUID, depth first; null when the tree has none.
		/// </summary>
		public BasicNodeData FindNode(string guid)
		{
			return FindNode(my_child, guid);
		}

		internal static BasicNodeData FindNode(ArrayList nodes, string guid)
		{
			if (guid == null || guid.Length == 0) return null;
			foreach (BasicNodeData n in nodes)
			{
				BasicNodeData found = n.FindNode(guid);
				if (found != null) return found;
			}
			return null;
		}
	}
}

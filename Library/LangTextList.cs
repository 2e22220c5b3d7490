/*
 * Keeps caption items in insertion order and finds them by position or by name.
 */
using System.Collections;
using System.Windows.Controls;

namespace Library
{
	public class LangTextList
	{
		private ArrayList list;

		public LangTextList()
		{
			this.list = new ArrayList();
		}

		public int Count {
			get {
				return list.Count;
			}
		}

		/// <summary>
		/// The name lookup is a case-insensitive linear scan that returns the first match or null.
		/// Add accepts duplicate names, so a later duplicate can never be found by name.
		/// </summary>
		public LangTextItem this[string name] {
			get {
				LangTextItem item = null;
				foreach (LangTextItem li in list) {
					if (string.Compare(name, li.Name, true) == 0) {
						item = li;
						break;
					}
				}
				return item;
			}
		}

		public LangTextItem this[int index] {
			get {
				return (LangTextItem)list[index];
			}
		}

		public void Clear()
		{
			this.list.Clear();
		}

		public int Add(LangTextItem item)
		{
			return list.Add(item);
		}
	}
}

/*
 * Copies a string table's values out to and back from XML, one child element per key with the
 * value in a Text attribute.
 */
using System;
using System.Xml;

namespace Library
{
	public class LangStrTable : StringTable
	{
		public LangStrTable() : base() {}
		public LangStrTable(string t) : base(t) {}

		public LangStrTable Clone()
		{
			LangStrTable table = new LangStrTable();
			this.CopyTo(table);
			return table;
		}

		/// <summary>
		/// A key must be a valid XML element name, or CreateElement throws. Empty values produce an
		/// element with no Text attribute.
		/// </summary>
		public void Push(XmlElement e_child)
		{
			int count = list.Count;
			for (int i = 0; i < count; i++) {
				string key = (string)list.GetKey(i);
				string text = (string)list.GetByIndex(i);
				XmlElement e_column = e_child.OwnerDocument.CreateElement(key);
				if (text.Length > 0) {
					e_column.SetAttribute("Text", text);
				}
				e_child.AppendChild(e_column);
			}
		}

		/// <summary>
		/// Only keys already in the table are updated, and each takes the first child element of
		/// that name. Missing elements or attributes leave the current value unchanged, and extra
		/// elements are ignored.
		/// </summary>
		public void Pull(XmlElement e_child)
		{
			int count = list.Count;
			for (int i = 0; i < count; i++) {
				string key = (string)list.GetKey(i);
				XmlElement e_column = e_child[key];
				if (e_column != null) {
					if (e_column.HasAttribute("Text")) {
						string text = e_column.GetAttribute("Text");
						list.SetByIndex(i, text);
					}
				}
			}
		}
	}
}

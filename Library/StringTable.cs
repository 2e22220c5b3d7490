/*
 * A table of texts by key, kept sorted by key, read from and written to XML as one child element
 * per key under a StringTable root, the text in a Text attribute:
 * <StringTable><ErrHeading Text="Error" /></StringTable>.
 */
using System;
using System.Collections;
using System.Xml;

namespace Library
{
	public class StringTable
	{
		protected SortedList list;

		public StringTable()
		{
			this.list = new SortedList();
		}

		/// <summary>
		/// An empty or null text gives an empty table.
		/// </summary>
		public StringTable(string xml) : this()
		{
			if (xml != null && xml.Length > 0) {
				XmlDocument d_table = new XmlDocument();
				d_table.LoadXml(xml);
				this.Xml = d_table;
			}
		}

		public static string MarkupRoot
		{
			get {
				return "StringTable";
			}
		}

		/// <summary>
		/// A key that is not in the table reads as an empty string; setting a key adds it.
		/// </summary>
		public string this[string key]
		{
			get {
				string text = (string)this.list[key];
				return (text != null) ? text : string.Empty;
			}
			set {
				this.list[key] = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Replaces the other table's content with a copy of this one.
		/// </summary>
		public void CopyTo(StringTable table)
		{
			table.list.Clear();
			int count = this.list.Count;
			for (int i = 0; i < count; i++) {
				table.list[this.list.GetKey(i)] = this.list.GetByIndex(i);
			}
		}

		/// <summary>
		/// Reading builds a new document; assigning one replaces the whole table with the child
		/// elements of its root.
		/// </summary>
		public XmlDocument Xml
		{
			get {
				XmlDocument d_table = new XmlDocument();
				XmlElement e_root = d_table.CreateElement(MarkupRoot);
				d_table.AppendChild(e_root);
				int count = this.list.Count;
				for (int i = 0; i < count; i++) {
					XmlElement e = d_table.CreateElement((string)this.list.GetKey(i));
					e.SetAttribute("Text", (string)this.list.GetByIndex(i));
					e_root.AppendChild(e);
				}
				return d_table;
			}
			set {
				this.list.Clear();
				XmlElement e_root = value.DocumentElement;
				if (e_root != null) {
					foreach (XmlNode n in e_root.ChildNodes) {
						if (n.NodeType == XmlNodeType.Element) {
							this.list[n.Name] = ((XmlElement)n).GetAttribute("Text");
						}
					}
				}
			}
		}
	}
}

/*
 * Holds the list of available languages, reads and writes it as KeyList XML, and fills Windows
 * Forms or WPF menus from it. Each menu entry is labelled with the language's name as it reads in
 * the current key k. The entry that best matches k is checked. Its key is returned so the caller
 * knows which language was chosen.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml;

namespace Library
{
	public class LangKeyList
	{
		public ArrayList items;

		/// <summary>
		/// Seeds a single en-us "English" entry, so a list that is never loaded still offers one
		/// language. Any MarkupIn call clears this entry.
		/// </summary>
		public LangKeyList()
		{
			this.items = new ArrayList();
			this.Reset();
			LangKeyName name = new LangKeyName();
			name.key = "en-us";
			name.text = "English";
			LangKeyItem item = new LangKeyItem();
			item.key = "en-us";
			item.names.Add(name);
			this.items.Add(item);
		}

		public string MarkupOut()
		{
			string s = string.Empty;
			s += "<KeyList>\r\n";
			foreach (LangKeyItem item in items) {
				s += item.MarkupOut();
			}
			s += "</KeyList>\r\n";
			return s;
		}

		public void MarkupIn(XmlElement e_list)
		{
			this.Reset();
			foreach (XmlNode n in e_list.ChildNodes) {
				if ((n.NodeType == XmlNodeType.Element) && (string.Compare(n.Name, "KeyItem", true) == 0)) {
					LangKeyItem item = new LangKeyItem();
					item.MarkupIn((XmlElement)n);
					this.items.Add(item);
				}
			}
		}

		/// <summary>
		/// Any parse failure is replaced by a plain Exception without the inner error.
		/// </summary>
		public void MarkupIn(string xml)
		{
			XmlDocument d_list = new XmlDocument();
			try {
				d_list.LoadXml(xml);
			} catch {
				throw new Exception("Library.LangKeyList - Cannot parse document");
			}
			this.MarkupIn(d_list);
		}

		/// <summary>
		/// The root element must be KeyList, matched case-insensitively; a document with no root
		/// and a wrong root each throw their own message.
		/// </summary>
		public void MarkupIn(XmlDocument d_list)
		{
			XmlElement e_list = d_list.DocumentElement;
			if (e_list != null) {
				if (string.Compare(e_list.Name, "KeyList", true) == 0) {
					this.MarkupIn(e_list);
				} else {
					throw new Exception("Library.LangKeyList - Document mismatch");
				}
			} else {
				throw new Exception("Library.LangKeyList - Document empty");
			}
		}

		/// <summary>
		/// Clears the menu and adds one entry for each language that has a non-empty name. The
		/// entry whose key rates highest against k is checked, and otherwise the first one added.
		/// Example: k "en-gb" with en-us and de-de checks en-us through a Partial match. If nothing
		/// is added, nothing is checked and an empty key is returned.
		/// </summary>
		public string DropDown(ToolStripDropDown menu, EventHandler click, string k)
		{
			string key = string.Empty;
			menu.Items.Clear();
			LangKeyMatch target = LangKeyMatch.None;
			LangKeyMenu item = null;
			foreach (LangKeyItem i in this.items) {
				string text = i.GetText(k);
				if (text.Length > 0) {
					LangKeyMenu m = new LangKeyMenu(click, text, i.key);
					menu.Items.Add(m);
					if (item == null) {
						item = m;
					}
					LangKeyMatch match = LangKeyUtil.Compare(k, i.key);
					if ((int)target < (int)match) {
						target = match;
						item = m;
					}
				}
			}
			if (item != null) {
				item.Checked = true;
				key = item.Key;
			}
			return key;
		}

		/// <summary>
		/// Works the same way as DropDown but for a WPF ItemCollection, setting IsChecked on the
		/// chosen item.
		/// </summary>
		public string MenuItems(ItemCollection menu, System.Windows.RoutedEventHandler click, string k)
		{
			string key = string.Empty;
			menu.Clear();
			LangKeyMatch target = LangKeyMatch.None;
			LangKeyWindowsMenu item = null;
			foreach (LangKeyItem i in this.items) {
				string text = i.GetText(k);
				if (text.Length > 0) {
					LangKeyWindowsMenu m = new LangKeyWindowsMenu(click, text, i.key);
					menu.Add(m);
					if (item == null) {
						item = m;
					}
					LangKeyMatch match = LangKeyUtil.Compare(k, i.key);
					if ((int)target < (int)match) {
						target = match;
						item = m;
					}
				}
			}
			if (item != null) {
				item.IsChecked = true;
				key = item.Key;
			}
			return key;
		}

		private void Reset()
		{
			this.items.Clear();
		}
	}

	/// <summary>
	/// Carries the language key so the shared click handler can read it from its sender.
	/// </summary>
	public class LangKeyMenu : ToolStripMenuItem
	{
		public string Key;

		public LangKeyMenu(EventHandler Click, string Text, string Key) : base()
		{
			this.Click += Click;
			this.Text = Text;
			this.Key = Key;
		}
	};

	public class LangKeyWindowsMenu : System.Windows.Controls.MenuItem
	{
		public string Key;

		public LangKeyWindowsMenu(System.Windows.RoutedEventHandler Click, string Text, string Key) : base()
		{
			this.Click += Click;
			this.Header = Text;
			this.Key = Key;
		}
	};
}

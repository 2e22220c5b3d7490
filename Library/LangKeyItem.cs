/*
 * Writes and reads a language key with its display names, and chooses the name that best suits a
 * reader's language.
 */
using System.Collections;
using System.Security;
using System.Xml;

namespace Library
{
	public class LangKeyItem
	{
		public string key;
		public ArrayList names;

		public LangKeyItem()
		{
			this.names = new ArrayList();
			this.Reset();
		}

		public string MarkupOut()
		{
			string s = string.Empty;
			s += "\t<KeyItem Key=\"" + SecurityElement.Escape(this.key) + "\">\r\n";
			foreach (LangKeyName name in this.names) {
				s += name.MarkupOut();
			}
			s += "\t</KeyItem>\r\n";
			return s;
		}

		public void MarkupIn(XmlElement e_item)
		{
			this.Reset();
			if (e_item.HasAttribute("Key")) {
				this.key = e_item.GetAttribute("Key");
			}
			// Only direct KeyName children, matched case-insensitively, are read; deeper elements
			// are ignored.
			foreach (XmlNode n in e_item.ChildNodes) {
				if ((n.NodeType == XmlNodeType.Element) && (string.Compare(n.Name, "KeyName", true) == 0)) {
					LangKeyName name = new LangKeyName();
					name.MarkupIn((XmlElement)n);
					this.names.Add(name);
				}
			}
		}

		/// <summary>
		/// Falls back to the first non-empty name, then switches only when a name's key rates
		/// numerically higher against k, so ties keep the earlier name. Example: names en-us
		/// "German" and de-de "Deutsch" with k "de-at" give "German", then "Deutsch" on the Partial
		/// match. With no names the result is empty.
		/// </summary>
		public string GetText(string k)
		{
			LangKeyMatch match = LangKeyMatch.None;
			string text = string.Empty;
			foreach (LangKeyName name in this.names) {
				string t = name.text;
				if (text.Length == 0) {
					text = t;
				}
				LangKeyMatch m = LangKeyUtil.Compare(k, name.key);
				if ((int)match < (int)m) {
					match = m;
					text = t;
				}
			}
			return text;
		}

		private void Reset()
		{
			this.key = string.Empty;
			this.names.Clear();
		}
	}
}

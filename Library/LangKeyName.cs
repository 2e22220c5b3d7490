/*
 * Writes and reads one display name of a language as a KeyName element with Key and Text
 * attributes.
 */
using System.Security;
using System.Xml;

namespace Library
{
	public class LangKeyName
	{
		public string key;
		public string text;

		public LangKeyName()
		{
			this.Reset();
		}

		public string MarkupOut()
		{
			string s = string.Empty;
			s += "\t\t<KeyName Key=\"" + SecurityElement.Escape(this.key) + "\" Text=\"" + SecurityElement.Escape(this.text) + "\"/>\r\n";
			return s;
		}

		/// <summary>
		/// Reset runs first, so an attribute missing from the element leaves that field empty
		/// rather than keeping an old value.
		/// </summary>
		public void MarkupIn(XmlElement e_name)
		{
			Reset();
			if (e_name.HasAttribute("Key")) {
				this.key = e_name.GetAttribute("Key");
			}
			if (e_name.HasAttribute("Text")) {
				this.text = e_name.GetAttribute("Text");
			}
		}

		private void Reset()
		{
			this.key = string.Empty;
			this.text = string.Empty;
		}
	}
}

using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Library {
	// ---------------------------------------------------------------------
	/// <summary>
	/// Layout of markup text: Collapse drops the white space between tags, Expand puts each tag on
	/// a line of its own, indented by a tab a level; text between a start and a stop tag stays on
	/// their line.
	/// </summary>
	public class MyXMLText {
		public static string Collapse(string text) {
			return Regex.Replace(text, @">\s+<", "><").Trim();
			}
		public static string Expand(string text) {
			StringBuilder result = new StringBuilder();
			MatchCollection items = Regex.Matches(Collapse(text), @"<[^>]*>|[^<]+");
			int depth = 0;
			for (int i = 0; i < items.Count; i++) {
				string item = items[i].Value;
				if (item.StartsWith("</")) {
					depth--;
					}
				else if (!item.StartsWith("<")) {
					result.Append(item);
					continue;
					}
				bool inline = (i > 0) && !items[i - 1].Value.StartsWith("<");
				if (!inline) {
					if (result.Length > 0) result.Append("\r\n");
					result.Append('\t', Math.Max(0, depth));
					}
				result.Append(item);
				if (!item.StartsWith("</") && !item.EndsWith("/>") && !item.StartsWith("<?") && !item.StartsWith("<!")) {
					depth++;
					}
				}
			return result.Append("\r\n").ToString();
			}
		}
	}

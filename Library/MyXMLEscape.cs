using System;
using System.Text;

namespace Library {
	// ---------------------------------------------------------------------
	/// <summary>
	/// Entity escaping for attribute values and content: Out writes the five XML entities and
	/// character references for tab and line breaks, In reads them and any numeric reference back.
	/// </summary>
	public class MyXMLEscape {
		public static string Out(string text) {
			StringBuilder result = new StringBuilder();
			foreach (char c in text) {
				switch (c) {
					case '&' : result.Append("&amp;"); break;
					case '<' : result.Append("&lt;"); break;
					case '>' : result.Append("&gt;"); break;
					case '"' : result.Append("&quot;"); break;
					case '\'' : result.Append("&apos;"); break;
					case '\t' : result.Append("&#9;"); break;
					case '\n' : result.Append("&#10;"); break;
					case '\r' : result.Append("&#13;"); break;
					default : result.Append(c); break;
					}
				}
			return result.ToString();
			}
		/// <summary>
		/// An '&amp;' that starts no known entity is kept as it is.
		/// </summary>
		public static string In(string text) {
			StringBuilder result = new StringBuilder();
			int length = text.Length;
			for (int i = 0; i < length; i++) {
				int stop = (text[i] == '&') ? text.IndexOf(';', i) : -1;
				string entity = (stop > i) ? text.Substring(i + 1, stop - i - 1) : String.Empty;
				string value = null;
				switch (entity) {
					case "amp" : value = "&"; break;
					case "lt" : value = "<"; break;
					case "gt" : value = ">"; break;
					case "quot" : value = "\""; break;
					case "apos" : value = "'"; break;
					default : {
						if (entity.StartsWith("#")) {
							try {
								int code = entity.StartsWith("#x") || entity.StartsWith("#X")
									? Convert.ToInt32(entity.Substring(2), 16)
									: Convert.ToInt32(entity.Substring(1), 10);
								value = Char.ConvertFromUtf32(code);
								}
							catch {
								}
							}
						} break;
					}
				if (value == null) {
					result.Append(text[i]);
					}
				else {
					result.Append(value);
					i = stop;
					}
				}
			return result.ToString();
			}
		}
	}

using System;
using System.Text;

namespace Library
{
	/// <summary>
	/// Text made plain before it is sent to another system.
	/// </summary>
	public class UtilString
	{
		/// <summary>
		/// Trimmed, control characters dropped, each run of white space one space; null is empty.
		/// </summary>
		public static string NormalText(string text)
		{
			StringBuilder sb = new StringBuilder();
			bool space = false;
			foreach (char c in (text == null) ? string.Empty : text.Trim())
			{
				if (Char.IsWhiteSpace(c))
				{
					space = true;
				}
				else if (!Char.IsControl(c))
				{
					if (space && sb.Length > 0) sb.Append(' ');
					space = false;
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The digits only: "(555) 010-0100" gives "5550100100"; null is empty.
		/// </summary>
		public static string NormalDigit(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in (text == null) ? string.Empty : text)
			{
				if (c >= '0' && c <= '9') sb.Append(c);
			}
			return sb.ToString();
		}
	}
}

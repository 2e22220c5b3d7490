/*
 * Card numbers: the card types known here (code, name, leading digits, lengths, grouping), the type
 * a number's leading digits name, the number in groups or bare digits, and the test of a number
 * against a type: its length, its leading digits and the Luhn check digit.
 */
using System;
using System.Text;

namespace Library
{
	public class CreditCardNumber
	{
		// code, name, leading digits (ranges as "first-last"), lengths, digit groups
		private static readonly string[][] types = new string[][] {
			new string[] { "VISA", "Visa", "4", "13,16,19", "4,4,4,4,3" },
			new string[] { "MC", "MasterCard", "51-55,2221-2720", "16", "4,4,4,4" },
			new string[] { "AMEX", "American Express", "34,37", "15", "4,6,5" },
			new string[] { "DISC", "Discover", "6011,644-649,65", "16,19", "4,4,4,4,3" }
		};

		public static string[] GetTypeCodes()
		{
			string[] codes = new string[types.Length];
			for (int i = 0; i < types.Length; i++) codes[i] = types[i][0];
			return codes;
		}

		/// <summary>
		/// An unknown code is its own name.
		/// </summary>
		public static string GetTypeName(string type_code)
		{
			string[] t = Find(type_code);
			return (t == null) ? type_code : t[1];
		}

		/// <summary>
		/// The code of the type whose leading digits the number has, or an empty string.
		/// </summary>
		public static string AutoType(string number)
		{
			string digits = Collapse(number);
			foreach (string[] t in types)
			{
				if (HasPrefix(digits, t[2])) return t[0];
			}
			return string.Empty;
		}

		/// <summary>
		/// The digits in the type's groups, separated by spaces ("4111 1111 1111 1111"); digits past
		/// the last group follow it. A number that cannot be parsed comes back as given.
		/// </summary>
		public static string Expand(string number, string type_code)
		{
			if (!CanParse(number)) return number;
			string digits = Collapse(number);
			string[] t = Find(type_code);
			string[] groups = ((t == null) ? "4,4,4,4,3" : t[4]).Split(',');
			StringBuilder s = new StringBuilder();
			int at = 0;
			for (int g = 0; g < groups.Length && at < digits.Length; g++)
			{
				int n = (g == groups.Length - 1) ? digits.Length - at : Math.Min(int.Parse(groups[g]), digits.Length - at);
				if (s.Length > 0) s.Append(' ');
				s.Append(digits.Substring(at, n));
				at += n;
			}
			return s.ToString();
		}

		/// <summary>
		/// The digits alone, without the spaces and dashes that group them.
		/// </summary>
		public static string Collapse(string number)
		{
			StringBuilder s = new StringBuilder();
			foreach (char c in number)
			{
				if (c >= '0' && c <= '9') s.Append(c);
			}
			return s.ToString();
		}

		/// <summary>
		/// Digits, with spaces or dashes between them, and nothing else.
		/// </summary>
		public static bool CanParse(string number)
		{
			bool digit = false;
			foreach (char c in number.Trim())
			{
				if (c >= '0' && c <= '9') digit = true;
				else if (c != ' ' && c != '-') return false;
			}
			return digit;
		}

		/// <summary>
		/// A number of the type's length and leading digits whose Luhn check digit is right. For a
		/// code not known here only the check digit and a length of 12 to 19 are tested.
		/// </summary>
		public static bool IsValid(string number, string type_code)
		{
			if (!CanParse(number)) return false;
			string digits = Collapse(number);
			string[] t = Find(type_code);
			if (t != null)
			{
				if (Array.IndexOf(t[3].Split(','), digits.Length.ToString()) < 0) return false;
				if (!HasPrefix(digits, t[2])) return false;
			}
			else if (digits.Length < 12 || digits.Length > 19) return false;
			int sum = 0;
			for (int i = 0; i < digits.Length; i++)
			{
				int d = digits[digits.Length - 1 - i] - '0';
				if (i % 2 == 1)
				{
					d *= 2;
					if (d > 9) d -= 9;
				}
				sum += d;
			}
			return sum % 10 == 0;
		}

		private static string[] Find(string type_code)
		{
			foreach (string[] t in types)
			{
				if (string.Compare(t[0], type_code, true) == 0) return t;
			}
			return null;
		}

		private static bool HasPrefix(string digits, string prefixes)
		{
			foreach (string p in prefixes.Split(','))
			{
				string[] range = p.Split('-');
				int n = range[0].Length;
				if (digits.Length < n) continue;
				long head = long.Parse(digits.Substring(0, n));
				long first = long.Parse(range[0]);
				long last = (range.Length > 1) ? long.Parse(range[1]) : first;
				if (head >= first && head <= last) return true;
			}
			return false;
		}
	}
}

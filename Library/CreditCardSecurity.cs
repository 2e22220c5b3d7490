/*
 * The security code printed on a card: four digits for American Express, three for the others.
 */
namespace Library
{
	public class CreditCardSecurity
	{
		public static bool CanParse(string code)
		{
			code = code.Trim();
			if (code.Length == 0) return false;
			foreach (char c in code)
			{
				if (c < '0' || c > '9') return false;
			}
			return true;
		}

		public static bool IsValid(string code, string type_code)
		{
			if (!CanParse(code)) return false;
			int length = (string.Compare(type_code, "AMEX", true) == 0) ? 4 : 3;
			return code.Trim().Length == length;
		}
	}
}

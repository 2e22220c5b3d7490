/*
 * One entry of a card type list: the code the program keeps and the name the user sees.
 */
namespace Library
{
	public class CreditCardType
	{
		public string type_code;
		public string type_name;

		public CreditCardType(string type_code, string type_name)
		{
			this.type_code = type_code;
			this.type_name = type_name;
		}

		public override string ToString()
		{
			return type_name;
		}
	}
}

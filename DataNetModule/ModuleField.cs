using System;
using Library;

namespace DataNetModule
{
	/// <summary>
	/// A field's text that reads as a string, a long or a bool, as the reader asks.
	/// </summary>
	public class ModuleField
	{
		private string text;

		public ModuleField(string text)
		{
			this.text = text;
		}

		public static implicit operator string(ModuleField f)
		{
			return f.text;
		}

		/// <summary>
		/// A number as text ("12", "12.0"); anything else is 0.
		/// </summary>
		public static explicit operator long(ModuleField f)
		{
			return MyConvert.ToInt64(f.text);
		}

		/// <summary>
		/// "True"/"False" whatever the case, or a number, true when not 0.
		/// </summary>
		public static explicit operator bool(ModuleField f)
		{
			string t = f.text.Trim();
			if (string.Compare(t, "True", true) == 0) return true;
			return MyConvert.ToInt64(t) != 0;
		}

		public override string ToString()
		{
			return text;
		}
	}
}

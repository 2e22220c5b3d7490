using System;
using System.Collections;
using Library;

namespace DataNetModule
{
	/// <summary>
	/// One record as text by field name, the way a spreadsheet hands it over: every value a string,
	/// turned into the type the reader asks for by ModuleField.
	/// </summary>
	public class ModuleData
	{
		private Hashtable fields = new Hashtable(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The fields of a table record (not its internal header), each as its text; a null field
		/// is empty.
		/// </summary>
		public static ModuleData FromTable(TableBasic t)
		{
			ModuleData d = new ModuleData();
			for (int i = 0; i < t.FieldCount; i++)
			{
				Field f = t[i];
				d.fields[f.MyName] = MyConvert.ToString(f.MyData);
			}
			return d;
		}

		/// <summary>
		/// Readies an empty record (a Clone(false) of a store's table) for a new row: every field
		/// takes its default value, null where it has none.
		/// </summary>
		public static void NewInternals(TableBasic t)
		{
			for (int i = 0; i < t.FieldCount; i++)
			{
				Field f = t[i];
				f.MyData = f.MyDefault;
			}
		}

		/// <summary>
		/// A field that is not there reads as empty.
		/// </summary>
		public ModuleField GetField(string name)
		{
			string text = (string)fields[name];
			return new ModuleField((text == null) ? string.Empty : text);
		}
	}
}

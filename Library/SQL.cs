/*
 * Builds SQL text from table, field, filter and order strings, doubling single quotes inside
 * literal values and turning '#' into a quote for server queries. SQLWhere.Name produces a filter
 * that matches names stored in full, as an initial, or left empty.
 */
using System;

namespace Library
{
	public class SQLEscape
	{
		public static string Out(string t)
		{
			// Doubling each quote keeps it inside a quoted literal, so O'Neil becomes O''Neil; In
			// reverses this.
			t = t.Replace("'", "''");
			return t;
		}

		public static string In(string t)
		{
			t = t.Replace("''", "'");
			return t;
		}
}

	public class SQLSelect
	{
		public static string Local(string table, string field, string where)
		{
			return Local(table, field, where, string.Empty);
		}
		
		public static string Local(string table, string field, string where, string order)
		{ 
			string w = string.Empty;
			// An empty where or order string drops its clause, so Local("T", "*", "") gives SELECT
			// * FROM T.
			if (where.Length > 0)
				w = " WHERE " + where;

			string o = string.Empty;
			if (order.Length > 0)
				o = " ORDER BY " + order;

			string r = "SELECT " + field + " FROM " + table + w + o;

			return r;
		}

		public static string Server(string table, string field, string where)
		{
			return Server(table, field, where, string.Empty);
		}

		public static string Server(string table, string field, string where, string order)
		{
			string local = Local(table, field, where, order);
			return Convert(local);
		}

		public static string Convert(string local)
		{
			string result = local;
			// Every '#' outside quoted literal values is replaced, so #x# becomes 'x'; a '#' inside a
			// quoted literal is kept as it is.
			char[] c = result.ToCharArray();
			bool inLiteral = false;
			for (int i = 0; i < c.Length; i++)
			{
				if (c[i] == '\'')
					inLiteral = !inLiteral;
				else if (c[i] == '#' && !inLiteral)
					c[i] = '\'';
			}
			result = new string(c);
			return result;
		}
	}

	public class SQLWhere
	{
		public static string Name (string name_first, string name_middle, string name_last)
		{
			string where = string.Empty;

			string n_f = name_first.Trim();
			string n_m = name_middle.Trim();
			string n_l = name_last.Trim();

			if (n_f.Length > 0)
			{
				if (where.Length > 0)
					where += " AND ";

				// Given first name John, this group accepts an empty NameFirst, J, J. or John;
				// empty inputs add no group, so all-empty inputs return an empty string.
				string init = n_f.Substring(0, 1);
				where += "(NameFirst  = '' OR NameFirst  = '" + SQLEscape.Out(init) + "' OR NameFirst  = '" + SQLEscape.Out(init + ".") + "' OR NameFirst  = '" + SQLEscape.Out(n_f) + "')";
			}

			if (n_m.Length > 0)
			{
				if (where.Length > 0)
					where += " AND ";

				string init = n_m.Substring(0, 1);
				where += "(NameMiddle = '' OR NameMiddle = '" + SQLEscape.Out(init) + "' OR NameMiddle = '" + SQLEscape.Out(init + ".") + "' OR NameMiddle = '" + SQLEscape.Out(n_m) + "')";
			}

			if (n_l.Length > 0)
			{
				if (where.Length > 0)
					where += " AND ";

				where += "(NameLast   = '' OR NameLast   = '" + SQLEscape.Out(n_l) + "')";
			}		
		
			return where;
	
		}
	}
}

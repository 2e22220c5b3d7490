using System;
using System.Data;

namespace Library
{
	/// <summary>
	/// Unbounded Unicode text field, stored as NTEXT, with no length limit applied on import.
	/// </summary>
	public class FieldText : Field
	{
		/// <summary>
		/// Constructer for no default
		/// </summary>
		/// <param name="my_name"></param>
		public FieldText( string my_name )
		{
			this.my_name = my_name;
		}

		/// <summary>
		/// Constructor for known default value
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="my_default"></param>
		public FieldText( string my_name, object my_default )
		{
			this.my_name = my_name;
			this.MyDefault = my_default;
			// Goes through the properties so the default is converted by Import before being used
			// as the first value.
			this.MyData = my_default;
		}

		public override string Schema
		{
			get
			{
				return ("NTEXT");
			}
		}

		public override Field Clone( bool has_data)
		{
			// The clone always keeps the default; it copies current data only when asked.
			FieldText clone = new FieldText(my_name, my_default);
			if(has_data)
				clone.my_data = my_data;
			return clone;
		}

		public override bool Match( object d )
		{
			bool match = false;

			// Two nulls match; otherwise both sides must be strings and equal by ordinal,
			// case-sensitive comparison.
			if( my_data == null && d == null
			|| my_data is String
			&& d is String
			&& (string) my_data == (string) d )
				match = true;

			return( match );
		}

		public override bool Cache( DataRow row )
		{
			bool cached = false;

			// MyStore is read here so a subclass that keeps a different database form writes that
			// form into the row.
			object a = Field.ObjectOut( this.MyStore );
			object b = row[this.MyName];
			// When both sides are DBNull, nothing is written and the row is not marked changed.
			if( a != System.DBNull.Value
			|| b != System.DBNull.Value )
			{

				// Any type difference counts as a change, so a non-string in the row is always
				// overwritten.
				if( !( a is System.String )
				|| !(b is System.String)
				|| (string)a != (string)b )
				{
					row[this.MyName] = a;
					cached = true;
				}
			}

			return( cached );
		}

		public override int Compare( object d, bool reverse )
		{
			int result = 0;

			// Nulls sort before any value.
			if( my_data == null )
			{
				if( d != null )
					result = -1;
			}
			else if( d == null )
				result = 1;
			else
			{
				// Sorting ignores case even though Match does not, so "abc" and "ABC" sort as
				// equal but do not match.
				result = String.Compare(
					(string) my_data,
					MyConvert.ToString( d ),
					true // case-insensitive
				);
			}

			// Reversing flips the sign, which also puts nulls last.
			if( reverse )
				result *= -1;

			return( result );
		}

		/// <summary>
		/// Access method for verifying valid data type and length.
		/// </summary>
		/// <param name="column">DataColumn to verify</param>
		/// <returns>TRUE if compatible</returns>
		public override bool Valid( DataColumn column )
		{
			bool result = true;

			switch(  column.DataType.ToString() )
			{
				case "System.String":
					// Returns false for a string column longer than 255 characters and true for
					// anything else.
					if( column.MaxLength > 255 )
						result = false;
					break;
			}
			return( result );
		}

		/// <summary>
		/// Check data for type and range compliance
		/// </summary>
		/// <param name="o">Data object to check</param>
		/// <returns>Object if okay, default if outside range</returns>
		protected override object Import( object o )
		{
			object result = null;
			if( o != null )
			{
				string tmp;
				// Any non-null input is kept as its string form.
				tmp = MyConvert.ToString( o );
				result = tmp;
			}
			return( result );
		}
	}
	
}

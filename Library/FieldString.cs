using System;
using System.Data;

namespace Library
{
	/// <summary>
	/// Unicode string field limited to a set length, stored as NVARCHAR with that length.
	/// </summary>
	public class FieldString : Field
	{
		/// <summary>
		/// String value for determining string length
		/// </summary>
		private int length;

		/// <summary>
		/// Constructer for no default
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="length"></param>
		public FieldString( string my_name, int length )
		{
			this.my_name = my_name;
			this.length = length;
		}

		/// <summary>
		/// Constructor for known default value
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="length"></param>
		/// <param name="my_default"></param>
		public FieldString( string my_name, int length, object my_default )
		{
			this.my_name = my_name;
			this.length = length;
			this.MyDefault = my_default;
			// The default is trimmed to the length by Import before it becomes the first value.
			this.MyData = my_default;
		}

		public override string Schema
		{
			get
			{
				// With a length of 50 this gives "NVARCHAR(50)".
				return ( "NVARCHAR(" + length.ToString() + ")" );
			}
		}

		/// <summary>
		/// Access method for field's max length
		/// </summary>
		public int MaxLength
		{
			get
			{
				return ( this.length );
			}
		}

		public override Field Clone( bool has_data)
		{
			FieldString clone = new FieldString(my_name, length, my_default );
			if(has_data)
				clone.my_data = my_data;
			return clone;
		}

		public override bool Match( object d )
		{
			bool match = false;

			// Two nulls match; otherwise both must be strings and equal, with case counted.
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

			object a = Field.ObjectOut( this.MyStore );
			object b = row[this.MyName];
			// Skips the write when both the field and the row hold DBNull.
			if( a != System.DBNull.Value
			|| b != System.DBNull.Value )
			{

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

			if( my_data == null )
			{
				if( d != null )
					result = -1;
			}
			else if( d == null )
				result = 1;
			else
			{
				// Sorting ignores case, so values that differ only in case sort together but still
				// fail Match.
				result = String.Compare(
					(string) my_data,
					MyConvert.ToString( d ),
					true // case-insensitive
				);
			}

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
					// Returns false when a string column has exactly this field's length and true
					// for any other column.
					if( column.MaxLength == this.length )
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
				tmp = MyConvert.ToString( o );
				// Longer text is cut, not rejected: with a length of 5, "ledger" is stored as
				// "ledge".
				if( tmp.Length > length )
					tmp = tmp.Substring( 0, length );
				result = tmp;
			}
			return( result );
		}
	}
	
}

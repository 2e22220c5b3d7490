using System;
using System.Data;

namespace Library
{
	/// <summary>
	/// Used for data type System.Boolean. It internally holds integers for database storage.
	/// </summary>
	public class FieldBoolean : Field
	{
		/// <summary>
		/// Overrides base class to load bool to integer
		/// </summary>
		public override object MyStore
		{
			get
			{
				object r;
				// Kept as a bool in memory but written to the database as Int64, 1 or 0, to match
				// the INTEGER schema.
				if( my_data == null ) r = null;
				else if( (bool) my_data == true ) r = 1L;
				else r = 0L;
				return( r );
			}
			set
			{
				// A null from the database clears the field without conversion.
				if( value == null )
				{
					my_data = null;
					return;
				}
				bool b = false;
				// Any non-zero number counts as true, so a stored 2 reads back as true.
				if( MyConvert.ToInt64( value ) != 0L )
					b = true;
				my_data = b;
			}
		}

		/// <summary>
		/// Constructer for *NO* default value
		/// </summary>
		/// <param name="my_name"></param>
		public FieldBoolean( string my_name )
		{
			this.my_name = my_name;
		}

		/// <summary>
		/// Constructor for known default value
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="my_default"></param>
		public FieldBoolean( string my_name, object my_default )
		{
			this.my_name = my_name;
			this.MyDefault = my_default;
			this.MyData = my_default;
		}

		public override string Schema
		{
			get
			{
				// Kept as an integer column, not a bit column; MyStore handles the conversion.
				return "INTEGER";
			}
		}

		public override Field Clone( bool has_data)
		{
			// The clone keeps the default and copies current data only when asked.
			FieldBoolean clone = new FieldBoolean(my_name,my_default);
			if(has_data)
				clone.my_data = my_data;
			return clone;
		}

		public override bool Match( object d )
		{
			bool match = false;

			if( this.my_data == null && d == null
			|| this.my_data is Boolean
			&& d is Boolean
			&& (Boolean) this.my_data == (Boolean) d )
				match = true;

			return( match );
		}

		public override bool Cache( DataRow row )
		{
			bool cached = false;

			object a = Field.ObjectOut( this.MyStore );
			object b = row[this.MyName];
			if( a != System.DBNull.Value
			|| b != System.DBNull.Value )
			{

				// Compared in its stored Int64 form, so an Int32 row value is always rewritten.
				if( !(a is Int64)
				|| !(b is Int64)
				|| (Int64) a != (Int64) b )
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
				// Sorts false before true.
				bool next = (bool) my_data;
				bool prev = MyConvert.ToBoolean( d );
				if( next
				&& !prev )
					result = 1;
				else if( !next )
				{
					if( prev )
						result = -1;
				}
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
				case "System.Int32":
				case "System.Int64":
					// Returns false for Int32 and Int64 columns and true for all other types.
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
				bool tmp;
				// In-memory data stays a bool; the integer form exists only through MyStore.
				tmp = MyConvert.ToBoolean( o );
				result = tmp;
			}
			return( result );
		}
	}
	
}

using System;
using System.Data;

namespace Library
{
	/// <summary>
	/// Auto-number field whose value the database assigns; it has no range and no default.
	/// </summary>
	public class FieldIdentity : Field
	{
		public FieldIdentity( string my_name )
		{
			this.my_name = my_name;
		}

		/// <summary>
		/// Access method for default value, normally NEVER used--read-only
		/// </summary>
		override public object MyDefault
		{
			get
			{
				return my_default;
			}
			set
			{
				// Throws on any attempt to set a default, so no constructor or clone calls the
				// setter.
				throw new Exception( "Library.FieldIdentity - Cannot set default for read-only field" );
			}
		}

		public override string Schema
		{
			get
			{
				return "INTEGER IDENTITY";
			}
		}

		/// <summary>
		/// Read-only flag is set
		/// </summary>
		public override bool ReadOnly
		{
			get
			{
				return true;
			}
		}

		public override Field Clone( bool has_data)
		{
			// Built without a default, since setting one would throw.
			FieldIdentity clone = new FieldIdentity(my_name);
			if(has_data)
				clone.my_data = my_data;
			return clone;
		}

		public override bool Match( object d )
		{
			bool match = false;

			// Both values must be boxed Int64; an Int32 key with the same number does not match.
			if( my_data == null && d == null
			|| my_data is Int64
			&& d is Int64
			&& (Int64) my_data == (Int64) d )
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
				// The direct cast works because Import always stores a long.
				long a = (long) my_data;
				long b = MyConvert.ToInt64( d );
				if( a > b )
					result = 1;
				else if( a < b )
					result = -1;
			}

			if( reverse )
				result *= -1;

			return( result );
		}

		/// <summary>
		/// Access method for verifying valid data type and length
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
					// Returns false only for an auto-increment Int32 or Int64 column and true for
					// any other column.
					if( column.AutoIncrement )
						result = false;
					break;
				default:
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
				long tmp;
				// No clamping is done; any value that converts to Int64 is kept as is.
				tmp = MyConvert.ToInt64( o );
				result = tmp;
			}
			return( result );
		}
	}
	
}

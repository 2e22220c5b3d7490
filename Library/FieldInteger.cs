using System;
using System.Data;

namespace Library
{
	/// <summary>
	/// Whole-number field held as Int64 and clamped to a fixed range on every assignment.
	/// </summary>
	public class FieldInteger : Field
	{
		/// <summary>
		/// Minimum value allowed in this field--enforced upon import
		/// </summary>
		private long minimum;

		/// <summary>
		/// Maximum value to be allowed on this field--enforced upon import
		/// </summary>
		private long maximum;

		/// <summary>
		/// Constructer for no default
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="minimum"></param>
		/// <param name="maximum"></param>
		public FieldInteger( string my_name, long minimum, long maximum )
		{
			this.my_name = my_name;
			this.minimum = minimum;
			this.maximum = maximum;
		}

		/// <summary>
		/// Constructor for known default value
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="minimum"></param>
		/// <param name="maximum"></param>
		/// <param name="my_default"></param>
		public FieldInteger( string my_name, long minimum, long maximum, object my_default )
		{
			this.my_name = my_name;
			this.minimum = minimum;
			this.maximum = maximum;
			this.MyDefault = my_default;
			this.MyData = my_default;
		}

		public override string Schema
		{
			get
			{
				return ( "INTEGER" );
			}
		}

		public long MinValue
		{
			get
			{
				return( this.minimum );
			}
		}

		public long MaxValue
		{
			get
			{
				return( this.maximum );
			}
		}

		public override Field Clone( bool has_data)
		{
			// The clone gets the same range, and its default is imported again against that range.
			FieldInteger clone = new FieldInteger(my_name, minimum, maximum,my_default);
			if(has_data)
				clone.my_data = my_data;
			return clone;
		}

		public override bool Match( object d )
		{
			bool match = false;

			// Matches only a boxed Int64, so an Int32 holding the same number does not match.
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

				// An Int32 in the row counts as different from the Int64 held here, so it is
				// rewritten as Int64.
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
				// This direct cast works because Import always stores a long.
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
				long tmp;
				if( o is string )
				{
					// The words "true" and "false", in any case, become 1 and 0 before numeric
					// conversion.
					if( String.Compare( (string) o, "false", true ) == 0 )
						tmp = 0L;
					else if( String.Compare( (string) o, "true", true ) == 0 )
						tmp = 1L;
					else
						tmp = MyConvert.ToInt64(o);
				}
				else if( o is bool )
					tmp = ( (bool) o == false ? 0L : 1L );
				else
					tmp = MyConvert.ToInt64( o );
				// Out-of-range values are clamped, not rejected: with a range of 0 to 10, 15 is
				// stored as 10 and -3 as 0.
				if( tmp < minimum )
					tmp = minimum;
				if( tmp > maximum )
					tmp = maximum;
				result = tmp;
			}
			return( result );
		}
	}
	
}

using System;
using System.Data;

namespace Library
{
	/// <summary>
	/// Fixed-point field with a precision and scale for its column, clamped to a set range on
	/// import.
	/// </summary>
	public class FieldDecimal : Field
	{
		/// <summary>
		/// Value for setting the number of digits in a value
		/// </summary>
		private int precision;

		/// <summary>
		/// Value for setting the decimal point location in a database number
		/// </summary>
		private int scale;

		/// <summary>
		/// Minimum value allowed in this field--enforced upon import
		/// </summary>
		private decimal minimum;

		/// <summary>
		/// Maximum value to be allowed on this field--enforced upon import
		/// </summary>
		private decimal maximum;

		/// <summary>
		/// Constructor for *NO* default value
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="precision"></param>
		/// <param name="scale"></param>
		/// <param name="minimum"></param>
		/// <param name="maximum"></param>
		public FieldDecimal( string my_name, int precision, int scale, decimal minimum, decimal maximum )
		{
			this.my_name = my_name;
			// Precision and scale only shape the schema text; Import does not round values to the
			// scale.
			this.precision = precision;
			this.scale = scale;
			this.minimum = minimum;
			this.maximum = maximum;
		}

		/// <summary>
		/// Constructor for known default value
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="precision"></param>
		/// <param name="scale"></param>
		/// <param name="minimum"></param>
		/// <param name="maximum"></param>
		/// <param name="my_default"></param>
		public FieldDecimal( string my_name, int precision, int scale, decimal minimum, decimal maximum, object my_default )
		{
			this.my_name = my_name;
			this.precision = precision;
			this.scale = scale;
			this.minimum = minimum;
			this.maximum = maximum;
			this.MyDefault = my_default;
			this.MyData = my_default;
		}

		public override string Schema
		{
			get
			{
				// A precision of 12 and scale of 2 give "DECIMAL(12,2)".
				return ("DECIMAL(" + this.precision.ToString() + "," + this.scale.ToString() + ")");
			}
		}

		public int ThePrecision
		{
			get
			{
				return( this.precision );
			}
		}

		public int TheScale
		{
			get
			{
				return( this.scale );
			}
		}

		public decimal MinValue
		{
			get
			{
				return( this.minimum );
			}
		}

		public decimal MaxValue
		{
			get
			{
				return( this.maximum );
			}
		}

		public override Field Clone( bool has_data)
		{
			// The clone keeps the precision, scale and range, and its default is imported again
			// against that range.
			FieldDecimal clone = new FieldDecimal(my_name, precision, scale, minimum, maximum, my_default);
			if(has_data)
				clone.my_data = my_data;
			return clone;
		}

		public override bool Match( object d )
		{
			bool match = false;

			// Both values must be boxed decimals; a double with the same value does not match.
			if( my_data == null && d == null
			|| my_data is Decimal
			&& d is Decimal
			&& (Decimal) my_data == (Decimal) d )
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
				// Decimal equality ignores trailing zeros, so 1.50 and 1.5 are not treated as a
				// change.
				if( !(a is Decimal)
				|| !(b is Decimal)
				|| ( (Decimal) a != (Decimal) b ) )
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
				// The direct cast works because Import always stores a decimal.
				decimal a = (decimal) my_data;
				decimal b = MyConvert.ToDecimal( d );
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
				case "System.Decimal":
					// Returns false for a Decimal column and true for all other types.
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
				decimal tmp;
				tmp = MyConvert.ToDecimal(o);
				// Clamped to the range: with limits of 0 and 100, 250.75 is stored as 100.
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

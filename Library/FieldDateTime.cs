using System;
using System.Data;

namespace Library
{
	/// <summary>
	/// Field for saving dates and times
	/// </summary>
	public class FieldDateTime : Field
	{
		/// <summary>
		/// Constructer for *NO* default value
		/// </summary>
		/// <param name="my_name"></param>
		public FieldDateTime( string my_name )
		{
			// No default is set, so the value stays null until assigned.
			this.my_name = my_name;
		}

		/// <summary>
		/// Constructor for known default value
		/// </summary>
		/// <param name="my_name"></param>
		/// <param name="my_default"></param>
		public FieldDateTime( string my_name, object my_default )
		{
			this.my_name = my_name;
			this.MyDefault = my_default;
			// The default goes through Import, so an empty date given here becomes the day the
			// field is built, not a fixed value.
			this.MyData = my_default;
		}

		public override string Schema
		{
			get
			{
				return "DATETIME";
			}
		}

		public override Field Clone( bool has_data)
		{
			FieldDateTime clone = new FieldDateTime(my_name,my_default);
			if(has_data)
				clone.my_data = my_data;
			return clone;
		}

		public override bool Match( object d )
		{
			bool match = false;

			// Matching uses exact tick equality, so two times on the same day differ unless they
			// are identical.
			if( my_data == null && d == null
			|| my_data is System.DateTime
			&& d is System.DateTime
			&& (System.DateTime) my_data == (System.DateTime) d )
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

				// A row value that is not a DateTime is always overwritten.
				if( !( a is System.DateTime )
				|| !( b is System.DateTime )
				|| ((System.DateTime) a != (System.DateTime) b ) )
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
				// The compared value gets the same empty-date-means-today rule as stored values.
				DateTime a = MyConvert.ToDateTime( d );
				if( a.Ticks == 0L )
					a = DateTime.Today;

				// The direct cast works because Import always stores a DateTime.
				result = System.DateTime.Compare(
					(System.DateTime) my_data,
					a );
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
				case "System.DateTime":
					// Returns false for a DateTime column and true for all other types.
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
				DateTime tmp;
				tmp = MyConvert.ToDateTime( o );
				// A zero-tick result is replaced by today's date, so a stored date is never the
				// zero date.
				if( tmp.Ticks == 0L )
					tmp = DateTime.Today;
				result = tmp;
			}
			return( result );
		}
	}
	
}

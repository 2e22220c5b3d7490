using System;
using System.Data;

namespace Library
{
	/// <summary>
	/// Base abstract class for a database field.
	/// Used as base for FieldBoolean, FieldDateTime, FieldDecimal, FieldInteger,
	/// FieldString, and FieldText.
	/// Will usually be scoped for use since direct use is not permitted
	/// </summary>
	public abstract class Field
	{
		/// <summary>
		/// String containing name of field (table name and subscription, if any)
		/// Like: "posting.tax_calculate[1]"
		/// </summary>
		protected internal string my_name;

		/// <summary>
		/// Gets the extended name (table name and subscription, if any). Is read-only.
		/// Like: "posting.tax_calculate[1]"
		/// </summary>
		public string MyName
		{
			get
			{
				return my_name;
			}
		}

		/// <summary>
		/// Object set/return current value of field
		/// </summary>
		protected object my_data;

		/// <summary>
		/// Gets or sets the value for the field. Must comply with data type.
		/// </summary>
		public virtual object MyData
		{
			get
			{
				return my_data;
			}
			set
			{
				// Every assignment goes through Import, so the stored value always carries the
				// field's own type and range, or is null when given null.
				my_data = Import( value );
			}
		}

		/// <summary>
		/// Gets/sets value for this field that will be returned as a field value for the database.
		/// </summary>
		public virtual object MyStore
		{
			get
			{
				// The base class stores the value as is; a type that keeps a different database
				// form overrides this pair.
				return MyData;
			}
			set
			{
				MyData = value;
			}
		}

		/// <summary>
		/// Object containing the default value for this field
		/// </summary>
		protected object my_default;

		/// <summary>
		/// Gets or sets the default value for the field. Must comply with data type.
		/// </summary>
		public virtual object MyDefault
		{
			get
			{
				return my_default;
			}
			set
			{
				my_default = Import( value );
			}
		}

		/// <summary>
		/// Gets the value of the field if it were known (type-specific). Used for 'fuzzy' filtering
		/// </summary>
		public object Known
		{
			get
			{
				// Runs the empty string through the type's own conversion, so the result is
				// whatever this field type makes of blank input rather than null.
				return Import( string.Empty );
			}
		}

		/// <summary>
		/// Read-only flag. If true, methods may not write this field. Used for auto-number fields
		/// </summary>
		public virtual bool ReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// True if no data has been assigned
		/// </summary>
		public bool IsNull
		{
			get
			{
				// Only a CLR null counts; a DBNull passed in directly is not caught here, so
				// callers convert with ObjectIn first.
				if( my_data == null )
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Gets the SQL schema for a field of this type
		/// </summary>
		public abstract string Schema
		{
			get;
		}

		/// <summary>
		/// Make a duplicate copy of a field
		/// </summary>
		/// <param name="has_data">TRUE to clone the field data contents as well</param>
		/// <returns>Field that was cloned</returns>
		public abstract Field Clone( bool has_data );

		/// <summary>
		/// Default constructor
		/// </summary>
		public Field()
		{
			my_name = string.Empty;
			my_data = null;
			my_default = null;
		}

		/// <summary>
		/// Standard constructor
		/// </summary>
		/// <param name="my_name">Name of the field, table.field[#]</param>
		public Field( string my_name )
		{
			this.my_name = my_name;
			this.my_data = null;
			this.my_default = null;
		}

		/// <summary>
		/// Compare this field's data object to a field. Data types must comply.
		/// </summary>
		/// <param name="d">Object to compare to</param>
		/// <returns>TRUE if objects are equal</returns>
		public abstract bool Match( object d );

		/// <summary>
		/// Cache my data to row column if not matching.
		/// </summary>
		/// <param name="row">Row and column to use</param>
		/// <returns>True if the data was actually cached (it changed)</returns>
		public abstract bool Cache( DataRow row );

		/// <summary>
		/// Compare two objects of matching type
		/// </summary>
		/// <param name="d">Object against which we're comparing</param>
		/// <param name="reverse">set to TRUE reverses the sort order</param>
		/// <returns>-1 if this object is less than d,0 if equal, 1 if greater,</returns>
		public abstract int Compare( object d, bool reverse );

		/// <summary>
		/// Check object for type and range compliance.
		/// </summary>
		/// <param name="o">Object to verify</param>
		/// <returns>Object if pass, default value if fail.</returns>
		protected abstract object Import( object o );

		/// <summary>
		/// Validate data and type requirements for this field against a given column.
		/// </summary>
		/// <param name="column">Column to compare against</param>
		/// <returns>TRUE if compatible</returns>
		public abstract bool Valid( DataColumn column );

		/// <summary>
		/// Standardized DBNull converter
		/// </summary>
		/// <param name="o">Object to check--DBNull converts to NULL</param>
		/// <returns>null if DBNull</returns>
		public static object ObjectIn( object o )
		{
			// Turns a database null into a CLR null so IsNull and Match treat both the same way.
			if( o is System.DBNull )
				o = null;
			return o;
		}

		/// <summary>
		/// Standardized DBNull converter
		/// </summary>
		/// <param name="o">Object to check--CLR NULL converts to DBNull</param>
		/// <returns>DBNull if CLR NULL</returns>
		public static object ObjectOut( object o )
		{
			// Turns a CLR null into DBNull because a DataRow column takes DBNull, not null, for an
			// empty value.
			if( o == null )
				o = DBNull.Value;
			return o;
		}

		/// <summary>
		/// Standardized DBNull converter
		/// </summary>
		/// <param name="o">Object to check--DBNull or CLR NULL converts to String.Empty</param>
		/// <returns>string version of object</returns>
		public static string ObjectText( object o )
		{
			string r = string.Empty;
			// Null gives an empty string rather than going to the converter, so this never returns
			// null.
			if( o != null )
				r = MyConvert.ToString( o );
			return r;
		}

		/// <summary>
		/// Gets the field data as a string
		/// </summary>
		/// <returns>String containing the field data</returns>
		public string GetString()
		{
			return MyConvert.ToString( my_data );
		}

		/// <summary>
		/// Gets the field data as a short integer
		/// </summary>
		/// <returns>Int16 containing the field data</returns>
		public Int16 GetInt16()
		{
			return MyConvert.ToInt16( my_data );
		}

		/// <summary>
		/// Gets the field data as an integer
		/// </summary>
		/// <returns>Int32 containing the field data</returns>
		public Int32 GetInt32()
		{
			return MyConvert.ToInt32( my_data );
		}

		/// <summary>
		/// Gets the field data as a big integer
		/// </summary>
		/// <returns>Int64 containing the field data</returns>
		public Int64 GetInt64()
		{
			return MyConvert.ToInt64( my_data );
		}

		/// <summary>
		/// Gets the field data as a single-precision floating point
		/// </summary>
		/// <returns>Single containing the field data</returns>
		public Single GetSingle()
		{
			return MyConvert.ToSingle( my_data );
		}

		/// <summary>
		/// Gets the field data as a double-precision floating point
		/// </summary>
		/// <returns>Double containing the field data</returns>
		public Double GetDouble()
		{
			return MyConvert.ToDouble( my_data );
		}

		/// <summary>
		/// Gets the field data as a fixed-point
		/// </summary>
		/// <returns>Decimal containing the field data</returns>
		public Decimal GetDecimal()
		{
			return MyConvert.ToDecimal( my_data );
		}

		/// <summary>
		/// Gets the field data as a boolean. Correctly handles integer as 0 = false, else true;
		/// </summary>
		/// <returns>Boolean containing the field data</returns>
		public Boolean GetBoolean()
		{
			bool r;
			// Integer-backed data is tested against zero, so 0 is false and any other value, such
			// as 2 or -1, is true.
			if( my_data is System.Int16
			|| my_data is System.Int32
			|| my_data is System.Int64 )
				r = ( MyConvert.ToInt64(my_data) != 0 );
			else
				r = MyConvert.ToBoolean( my_data );
			return r;
		}

		/// <summary>
		/// Gets the field data as a date/time; an empty date becomes today
		/// </summary>
		/// <returns>DateTime containing the field data</returns>
		public DateTime GetDateTime()
		{
			DateTime r = MyConvert.ToDateTime( my_data );
			// A zero-tick date, such as one converted from nothing, is taken to mean today.
			if( r.Ticks == 0L )
				r = DateTime.Today;
			return r;
		}
	}

}

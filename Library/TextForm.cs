/*
 * Converts numbers to and from display text, and spells numbers out in words. The Get methods
 * strip the currency and percent symbols of a NumberFormatInfo, parse the rest with fixed number
 * styles and return 0 on any failure. The Set methods clone a NumberFormatInfo, change its digit
 * count or grouping, and format with the standard "N", "C" or "P" strings. Wherever a
 * NumberFormatInfo can be passed, the overload without it uses the current culture's. Currency
 * codes map to names and to format objects built from a copy of the current culture, whose symbol
 * and placement CustomCurrency rewrites; CurrencyItem pairs a code with its name.
 * NumberToText.FromLangKey picks a converter by language, and the English one writes integers and
 * fractions as words.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Library
{
	/// <summary>
	/// All members are static. Every Set method that takes a NumberFormatInfo works on a clone of
	/// it, so the caller's object is left as it was.
	/// </summary>
	public class TextForm
	{
		//---- Get methods -------------------

		// Overloads for .GetDecimal
		public static decimal GetDecimal( string t )
		{
			// The current culture drives both symbol stripping and parsing, so "1.234,5" reads
			// differently under a culture with a comma decimal separator than under one with a
			// point.
			return( GetDecimal( t, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static decimal GetDecimal( string t, NumberFormatInfo i )
		{
			decimal v = 0;
			try
			{
				// Symbols are stripped first because Style.Real does not allow a currency symbol;
				// "$1,234.50" with a "$" format gives 1234.50. Any failure, such as null text, a
				// bad format or a value outside decimal's range, is swallowed and leaves v at 0.
				v = decimal.Parse( Filter.Text( t, i ), Style.Real, i );
			}
			catch{}
            // A result of 0 can mean either "0" or unparseable text; callers cannot tell them
            // apart.
            return (v);
		}

		// Overloads for .GetDouble
		public static double GetDouble( string t )
		{
			return( GetDouble( t, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static double GetDouble( string t, NumberFormatInfo i )
		{
			double v = 0;
			try
			{
				// Same path as GetDecimal. No exponent style is allowed, so "1E3" yields 0.
				v = double.Parse( Filter.Text( t, i ), Style.Real, i );
			}
			catch{}
			return( v );
		}

		// Overloads for .GetSingle
		public static float GetSingle( string t )
		{
			return( GetSingle( t, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static float GetSingle( string t, NumberFormatInfo i )
		{
			float v = 0;
			try
			{
				// Same path as GetDouble, with float's range and precision.
				v = Single.Parse( Filter.Text( t, i ), Style.Real, i );
			}
			catch{}
			return( v );
		}

		// Overloads for .GetInt64
		public static long GetInt64( string t )
		{
			return( GetInt64( t, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static long GetInt64( string t, NumberFormatInfo i )
		{
			long v = 0;
			try
			{
				// Style.Integer has no decimal point, so "12.5" fails and returns 0 rather than
				// being truncated. "(42)" parses as -42, and "1,000" as 1000 where the comma is
				// the group separator. Values beyond long's range also return 0.
				v = Int64.Parse( Filter.Text( t, i ), Style.Integer, i );
			}
			catch{}
			return( v );
		}

		// Overloads for .GetInt32
		public static int GetInt32( string t )
		{
			return( GetInt32( t, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static int GetInt32( string t, NumberFormatInfo i )
		{
			int v = 0;
			try
			{
				// As GetInt64, but a value like "3,000,000,000" overflows int and returns 0.
				v = Int32.Parse( Filter.Text( t, i ), Style.Integer, i );
			}
			catch{}
			return( v );
		}

		// Overloads for .GetInt16
		public static Int16 GetInt16( string t )
		{
			return( GetInt16( t, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static Int16 GetInt16( string t, NumberFormatInfo i )
		{
			Int16 v = 0;
			try
			{
				// Int16 holds -32768 to 32767, so "40000" returns 0.
				v = Int16.Parse( Filter.Text( t, i ), Style.Integer, i );
			}
			catch{}
			return( v );
		}

		//---- Set methods -------------------
		
		// Overloads for .SetInteger
		public static string SetInteger( decimal v )
		{
			return( SetInteger( v, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetInteger( decimal v, NumberFormatInfo i )
		{
			// Clone gives a writable copy, so setting digits neither throws on a read-only
			// instance nor changes a shared one. With zero digits "N" rounds to a whole number but
			// keeps group separators; 1234.7 gives "1,235" under en-US.
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = 0;
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetInteger
		public static string SetInteger( double v )
		{
			return( SetInteger( v, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetInteger( double v, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = 0;
			// Doubles round to the nearest whole number the same way before the separators are
			// added.
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetInteger
		public static string SetInteger( float v )
		{
			return( SetInteger( v, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetInteger( float v, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = 0;
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetInteger
		public static string SetInteger( long v )
		{
			return( SetInteger( v, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetInteger( long v, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = 0;
			// For an integral value the zero-digit setting only adds separators; 1234567 gives
			// "1,234,567" under en-US.
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetInteger
		public static string SetInteger( int v )
		{
			return( SetInteger( v, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetInteger( int v, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = 0;
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetInteger
		public static string SetInteger( Int16 v )
		{
			return( SetInteger( v, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetInteger( Int16 v, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = 0;
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetReal
		public static string SetReal( decimal v, int p )
		{
			// p is the count of digits after the decimal separator.
			return( SetReal( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetReal( decimal v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			// The value is padded or rounded to p digits; 1234.5 with p 2 gives "1,234.50" under
			// en-US. The NumberDecimalDigits setter throws if p is outside 0 to 99.
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetReal
		public static string SetReal( double v, int p )
		{
			return( SetReal( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetReal( double v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetReal
		public static string SetReal( float v, int p )
		{
			return( SetReal( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetReal( float v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetReal
		public static string SetReal( long v, int p )
		{
			return( SetReal( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetReal( long v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			// Integral inputs get only zeros after the separator; 7 with p 2 gives "7.00".
			return( v.ToString( "N", f ) );
		}
		
		// Overloads for .SetReal
		public static string SetReal( int v, int p )
		{
			return( SetReal( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetReal( int v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetReal
		public static string SetReal( short v, int p )
		{
			return( SetReal( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetReal( short v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetDollar
		public static string SetDollar( decimal v, int p )
		{
			return( SetDollar( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetDollar( decimal v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.CurrencyDecimalDigits = p;
			// "C" takes the symbol, its placement and the negative layout from the format info, so
			// a format from GetCurrencyInfo("EUR") puts the euro sign after the number with a
			// space. p sets CurrencyDecimalDigits; use 0 for whole amounts.
			return( v.ToString( "C", f ) );
		}

		// Overloads for .SetDollar
		public static string SetDollar( double v, int p )
		{
			return( SetDollar( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetDollar( double v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.CurrencyDecimalDigits = p;
			return( v.ToString( "C", f ) );
		}

		// Overloads for .SetDollar
		public static string SetDollar( float v, int p )
		{
			return( SetDollar( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetDollar( float v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.CurrencyDecimalDigits = p;
			return( v.ToString( "C", f ) );
		}

		// Overloads for .SetDollar
		public static string SetDollar( long v, int p )
		{
			return( SetDollar( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetDollar( long v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.CurrencyDecimalDigits = p;
			return( v.ToString( "C", f ) );
		}

		// Overloads for .SetDollar
		public static string SetDollar( int v, int p )
		{
			return( SetDollar( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetDollar( int v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.CurrencyDecimalDigits = p;
			return( v.ToString( "C", f ) );
		}

		// Overloads for .SetDollar
		public static string SetDollar( short v, int p )
		{
			return( SetDollar( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetDollar( short v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.CurrencyDecimalDigits = p;
			return( v.ToString( "C", f ) );
		}

		// Overloads for .SetPercent
		public static string SetPercent( decimal v, int p )
		{
			return( SetPercent( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetPercent( decimal v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.PercentDecimalDigits = p;
			// v is in percent units. "P" multiplies by 100, so the value is first scaled by 0.01;
			// 12.5 with p 1 shows 12.5 with the culture's percent symbol rather than 1250.
			return( ( v * 0.01M ).ToString( "P", f ) );
		}

		// Overloads for .SetPercent
		public static string SetPercent( double v, int p )
		{
			return( SetPercent( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetPercent( double v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.PercentDecimalDigits = p;
			return( ( v * 0.01 ).ToString( "P", f ) );
		}

		// Overloads for .SetPercent
		public static string SetPercent( float v, int p )
		{
			return( SetPercent( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetPercent( float v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.PercentDecimalDigits = p;
			return( ( v * 0.01F ).ToString( "P", f ) );
		}

		// Overloads for .SetPercent
		public static string SetPercent( long v, int p )
		{
			return( SetPercent( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetPercent( long v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.PercentDecimalDigits = p;
			// Integral values are converted to decimal and scaled by the exact 0.01M; 25 with p 0
			// shows 25 percent.
			return( ( ( decimal )( v ) * 0.01M ).ToString( "P", f ) );
		}

		// Overloads for .SetPercent
		public static string SetPercent( int v, int p )
		{
			return( SetPercent( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetPercent( int v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.PercentDecimalDigits = p;
			return( ( ( decimal )( v ) * 0.01M ).ToString( "P", f ) );
		}

		// Overloads for .SetPercent
		public static string SetPercent( short v, int p )
		{
			return( SetPercent( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetPercent( short v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.PercentDecimalDigits = p;
			return( ( ( decimal )( v ) * 0.01M ).ToString( "P", f ) );
		}

		// Overloads for .SetNoFormat
		public static string SetNoFormat( decimal v, int p )
		{
			return( SetNoFormat( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetNoFormat( decimal v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			// An empty NumberGroupSizes array turns grouping off. 1234567.891 with p 2 gives
			// "1234567.89" under en-US, and the decimal separator still follows the format info.
			f.NumberGroupSizes = new int[0];
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetNoFormat
		public static string SetNoFormat( double v, int p )
		{
			return( SetNoFormat( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetNoFormat( double v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			f.NumberGroupSizes = new int[0];
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetNoFormat
		public static string SetNoFormat( float v, int p )
		{
			return( SetNoFormat( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetNoFormat( float v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			f.NumberGroupSizes = new int[0];
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetNoFormat
		public static string SetNoFormat( long v, int p )
		{
			return( SetNoFormat( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetNoFormat( long v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			f.NumberGroupSizes = new int[0];
			return( v.ToString( "N", f ) );
		}
		
		// Overloads for .SetNoFormat
		public static string SetNoFormat( int v, int p )
		{
			return( SetNoFormat( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetNoFormat( int v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			f.NumberGroupSizes = new int[0];
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetNoFormat
		public static string SetNoFormat( short v, int p )
		{
			return( SetNoFormat( v, p, CultureInfo.CurrentCulture.NumberFormat ) );
		}
		public static string SetNoFormat( short v, int p, NumberFormatInfo i )
		{
			NumberFormatInfo f = ( NumberFormatInfo )i.Clone();
			f.NumberDecimalDigits = p;
			f.NumberGroupSizes = new int[0];
			return( v.ToString( "N", f ) );
		}

		// Overloads for .SetHex
		public static string SetHex( long v, int d )
		{
			// "X" writes the two's complement of negative values at the full width of the type.
			// PadLeft only adds leading zeros up to d and never cuts; 255 with d 4 gives "00FF".
			return( v.ToString( "X" ).PadLeft( d, '0' ) );
		}
		public static string SetHex( int v, int d )
		{
			// An int of -1 gives "FFFFFFFF" whatever d is below 8.
			return( v.ToString( "X" ).PadLeft( d, '0' ) );
		}
		public static string SetHex( short v, int d )
		{
			return( v.ToString( "X" ).PadLeft( d, '0' ) );
		}
		public static string SetHex( byte v, int d )
		{
			// A byte has at most two hex digits; 10 with d 2 gives "0A".
			return( v.ToString( "X" ).PadLeft( d, '0' ) );
		}

		// .GetHex
		public static long GetHex( string h )
		{
			// Reads the text left to right, shifting the total four bits per hex digit and
			// skipping any other character. "0x1F" gives 31, because the X is ignored rather than
			// read as a prefix, and "12-34" gives 0x1234. Empty text gives 0 and null throws. Past
			// sixteen digits the leftmost ones are shifted out, and sixteen digits led by 8 or
			// more give a negative result.
			long v = 0;
			string s = h.ToUpper();
			string x = "0123456789ABCDEF";
			int i = 0;
			int l = s.Length;
			while( i < l )
			{
				char c = s[ i ];
				int d = x.IndexOf( c );
				if( d != -1 )
				{
					v = ( v << 4 ) + d;
				}
				i++;
			}
			return( v );
		}

		// Substitute values into reference to be substituted
		public static void Substitute( ref string t, SortedList h )
		{
			// Replaces every occurrence of each key in t with its value, walking the SortedList
			// from the last key to the first. Keys sort ascending, so a key that extends another,
			// such as "NAME2" over "NAME", is replaced before the shorter one can break it. Later,
			// lower-sorted keys also scan text already inserted, so a value holding another key is
			// substituted again. Keys and values must be strings, or the casts throw.
			int c = h.Count;
			int i = c;
			while( i > 0 )
			{
				int k = i - 1;
				string f = ( string )h.GetKey( k );
				if( t.IndexOf( f ) != -1 )
				{
					string r = ( string )h[ f ];
					t = t.Replace( f, r );
				}
				i--;
			}
		}

		//---- Currency ----------------------------------------------------    

		// Get an array of all currency code names
		public static string[] GetCurrencyCodes()
		{
			// Trim drops the trailing tab so that Split yields exactly USD, GBP, EUR, JPY, CNY and
			// HTG, with no empty last entry. These are the codes GetCurrencyName and
			// GetCurrencyInfo accept, so each can be passed to CurrencyItem.
			string s = string.Empty;
			s += "USD\t";	// United State Dollar
			s += "GBP\t";	// British Pound
			s += "EUR\t";	// Euro
			s += "JPY\t";	// Japan Yen
			s += "CNY\t";	// China Yuan
			s += "HTG\t";	// Haitian Gourde
			return( s.Trim().Split( '\t' ) );
		}

		// Get the currency name from the code
		public static string GetCurrencyName( string code )
		{
			string s = string.Empty;
			// Matching trims and ignores case, so " eur " gives "Euro". Blank text gives an empty
			// name, any other code throws, and a null code throws before the switch.
			switch( code.Trim().ToUpper() )
			{
				case "":
					break;
				case "USD":
					s = "Dollar";
					break;
				case "GBP":
					s = "Pound";
					break;
				case "EUR":
					s = "Euro";
					break;
				case "JPY":
					s = "Yen";                
					break;
				case "CNY":
					s = "Yuan";
					break;
				case "HTG":
					s = "Gourde";
					break;
				default:
					throw( new Exception( "Unknown currency code \"" + code + "\"" ) );
			}
			return( s );
		}

		// Get the currency formatting info object from the code
		public static NumberFormatInfo GetCurrencyInfo( string code )
		{
			NumberFormatInfo i = null;
			// A blank code gives an unchanged copy of the current culture's format. Each call
			// returns a new object, so callers may change it without affecting later calls.
			// Unknown codes throw, as in GetCurrencyName.
			switch( code.Trim().ToUpper() )
			{
				case "":
					i = CurrencyInfoCurrent;
					break;
				case "USD":
					i = CurrencyInfoUSD;
					break;
				case "GBP":
					i = CurrencyInfoGBP;
					break;
				case "EUR":
					i = CurrencyInfoEUR;
					break;
				case "JPY":
					i = CurrencyInfoJPY;
					break;
				case "CNY":
					i = CurrencyInfoCNY;
					break;
				case "HTG":
					i = CurrencyInfoHTG;
					break;
				default:
					throw( new Exception( "Unknown currency code \"" + code + "\"" ) );
			}
			return( i );
		}

		// Use the current culture information
		public static NumberFormatInfo CurrencyInfoCurrent
		{
			get
			{
				// Cloned on every read, so each currency getter gets a writable copy that
				// CustomCurrency can change in place.
				NumberFormatInfo i = ( NumberFormatInfo )CultureInfo.CurrentCulture.NumberFormat.Clone();
				return( i );
			}
		}

		// United State Dollar
		public static NumberFormatInfo CurrencyInfoUSD
		{
			get
			{
				// Keeps the current culture's separators and digit counts and replaces only the
				// symbol and its position; "$" goes directly before the number.
				NumberFormatInfo i = CurrencyInfoCurrent;
				CustomCurrency( i, "$", CustomSymbol.Prefix );
				return( i );
			}
		}

		// British Pound
		public static NumberFormatInfo CurrencyInfoGBP
		{
			get
			{
				NumberFormatInfo i = CurrencyInfoCurrent;
				CustomCurrency( i, "\u00A3", CustomSymbol.Prefix );
				return( i );
			}
		}
		
		// Euro currency
		public static NumberFormatInfo CurrencyInfoEUR
		{
			get
			{
				NumberFormatInfo i = CurrencyInfoCurrent;
				// The euro sign follows the number after a space; 1234.5 with en-US separators
				// shows as "1,234.50 €".
				CustomCurrency( i, "\u20AC", CustomSymbol.SpaceSuffix );
				return( i );
			}
		}

		// Japan Yen
		public static NumberFormatInfo CurrencyInfoJPY
		{
			get
			{
				NumberFormatInfo i = CurrencyInfoCurrent;
				CustomCurrency( i, "\u00A5", CustomSymbol.Prefix );
				return( i );
			}
		}

		// Chinese Yuan
		public static NumberFormatInfo CurrencyInfoCNY
		{
			get
			{
				NumberFormatInfo i = CurrencyInfoCurrent;
				// Uses the same symbol and placement as JPY, so the two formats give the same
				// text.
				CustomCurrency( i, "\u00A5", CustomSymbol.Prefix );
				return( i );
			}
		}

		// Haitian Gourde
		public static NumberFormatInfo CurrencyInfoHTG
		{
			get
			{
				NumberFormatInfo i = CurrencyInfoCurrent;
				// "G" follows the amount after a space, as for EUR.
				CustomCurrency( i, "G", CustomSymbol.SpaceSuffix );
				return( i );
			}
		}

		// Set the currency symbol
		public static void CustomCurrency( NumberFormatInfo i, string s, CustomSymbol p )
		{
			// Changes i in place, so i must be writable; the getters ensure this by cloning. Each
			// placement sets CurrencyPositivePattern (0 "$n", 1 "n$", 2 "$ n", 3 "n $") and then
			// remaps CurrencyNegativePattern to one with the same symbol placement. Where it can,
			// the remap keeps the culture's negative marking: parentheses stay parentheses and a
			// leading minus stays leading. Patterns already of the target kind are left alone, and
			// a CustomSymbol value that matches no case changes only the symbol.
			i.CurrencySymbol = s;
			switch( p )
			{
				case CustomSymbol.PrefixSpace:
				{
					// For example, negative pattern 0 "($n)" becomes 14 "($ n)", and 1 "-$n"
					// becomes 9 "-$ n".
					i.CurrencyPositivePattern = 2;
					switch( i.CurrencyNegativePattern )
					{
						case 9:
						case 11:
						case 12:
						case 14:
							break;
						case 0:
							i.CurrencyNegativePattern = 14;
							break;
						case 1:
							i.CurrencyNegativePattern = 9;
							break;
						case 2:
							i.CurrencyNegativePattern = 12;
							break;
						case 3:
							i.CurrencyNegativePattern = 11;
							break;
						case 4:
							i.CurrencyNegativePattern = 14;
							break;
						case 5:
							i.CurrencyNegativePattern = 12;
							break;
						case 6:
							i.CurrencyNegativePattern = 11;
							break;
						case 7:
							i.CurrencyNegativePattern = 11;
							break;
						case 8:
							i.CurrencyNegativePattern = 12;
							break;
						case 10:
							i.CurrencyNegativePattern = 11;
							break;
						case 13:
							i.CurrencyNegativePattern = 12;
							break;
						case 15:
							i.CurrencyNegativePattern = 14;
							break;
					}
					break;
				}
				case CustomSymbol.Prefix:
				{
					// For example, 4 "(n$)" becomes 0 "($n)", and 5 "-n$" becomes 1 "-$n".
					i.CurrencyPositivePattern = 0;
					switch( i.CurrencyNegativePattern )
					{
						case 0:
						case 1:
						case 2:
						case 3:
							break;
						case 4:
							i.CurrencyNegativePattern = 0;
							break;
						case 5:
							i.CurrencyNegativePattern = 1;
							break;
						case 6:
							i.CurrencyNegativePattern = 3;
							break;
						case 7:
							i.CurrencyNegativePattern = 3;
							break;
						case 8:
							i.CurrencyNegativePattern = 1;
							break;
						case 9:
							i.CurrencyNegativePattern = 1;
							break;
						case 10:
							i.CurrencyNegativePattern = 3;
							break;
						case 11:
							i.CurrencyNegativePattern = 3;
							break;
						case 12:
							i.CurrencyNegativePattern = 2;
							break;
						case 13:
							i.CurrencyNegativePattern = 3;
							break;
						case 14:
							i.CurrencyNegativePattern = 0;
							break;
						case 15:
							i.CurrencyNegativePattern = 0;
							break;
					}
					break;
				}
				case CustomSymbol.Suffix:
				{
					// For example, 0 "($n)" becomes 4 "(n$)", and 1 "-$n" becomes 5 "-n$".
					i.CurrencyPositivePattern = 1;
					switch( i.CurrencyNegativePattern )
					{
						case 4:
						case 5:
						case 6:
						case 7:
							break;
						case 0:
							i.CurrencyNegativePattern = 4;
							break;
						case 1:
							i.CurrencyNegativePattern = 5;
							break;
						case 2:
							i.CurrencyNegativePattern = 5;
							break;
						case 3:
							i.CurrencyNegativePattern = 5;
							break;
						case 8:
							i.CurrencyNegativePattern = 5;
							break;
						case 9:
							i.CurrencyNegativePattern = 5;
							break;
						case 10:
							i.CurrencyNegativePattern = 7;
							break;
						case 11:
							i.CurrencyNegativePattern = 7;
							break;
						case 12:
							i.CurrencyNegativePattern = 5;
							break;
						case 13:
							i.CurrencyNegativePattern = 6;
							break;
						case 14:
							i.CurrencyNegativePattern = 4;
							break;
						case 15:
							i.CurrencyNegativePattern = 4;
							break;
					}
					break;
				}
				case CustomSymbol.SpaceSuffix:
				{
					// For example, 0 "($n)" becomes 15 "(n $)", and 1 "-$n" becomes 8 "-n $".
					i.CurrencyPositivePattern = 3;
					switch( i.CurrencyNegativePattern )
					{
						case 8:
						case 10:
						case 13:
						case 15:
							break;
						case 0:
							i.CurrencyNegativePattern = 15;
							break;
						case 1:
							i.CurrencyNegativePattern = 8;
							break;
						case 2:
							i.CurrencyNegativePattern = 8;
							break;
						case 3:
							i.CurrencyNegativePattern = 13;
							break;
						case 4:
							i.CurrencyNegativePattern = 15;
							break;
						case 5:
							i.CurrencyNegativePattern = 8;
							break;
						case 6:
							i.CurrencyNegativePattern = 13;
							break;
						case 7:
							i.CurrencyNegativePattern = 10;
							break;
						case 9:
							i.CurrencyNegativePattern = 8;
							break;
						case 11:
							i.CurrencyNegativePattern = 13;
							break;
						case 12:
							i.CurrencyNegativePattern = 8;
							break;
						case 14:
							i.CurrencyNegativePattern = 15;
							break;
					}
					break;
				}
			}
        }

		// Number styles accepted when parsing
		protected class Style
		{
			/// <summary>
			/// Integer lacks AllowDecimalPoint, which is what makes the integer getters reject
			/// fractions. Both styles allow surrounding spaces, a sign before or after, parentheses
			/// for negatives and group separators. Neither allows a currency symbol or an exponent,
			/// which is why Filter runs first.
			/// </summary>
			public static NumberStyles Integer = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses | NumberStyles.AllowThousands;
			public static NumberStyles Real = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands;
		}

		// Strip currency and percent symbols before parsing
		protected class Filter
		{
			/// <summary>
			/// Removes only the symbols of the given format info, so "€5" parsed with a "$" format
			/// still fails. Percent text is not rescaled: "12%" reads as 12, matching the
			/// percent-unit input of SetPercent.
			/// </summary>
			public static string Text( string t, NumberFormatInfo i )
			{
				t = t.Replace( i.CurrencySymbol, string.Empty );
				t = t.Replace( i.PercentSymbol, string.Empty );
				return( t );
			}
		}
	}

	// Wrapper component used for currency combo support
	public class CurrencyItem
	{
		/// <summary>
		/// The code is stored exactly as passed, untrimmed and in its original case. The name comes
		/// from GetCurrencyName, so an unknown code makes the constructor throw.
		/// </summary>
		public string CurrencyCode;
		public string CurrencyName;
		public CurrencyItem( string c_code )
		{
			string c_nam = TextForm.GetCurrencyName( c_code );
			CurrencyCode = c_code;
			CurrencyName = c_nam;
        }
		public override string ToString()
		{
			// Any list that shows items through ToString displays "Euro" rather than "EUR".
			return( CurrencyName );
		}
	}

	// Abstract number to text object
	public abstract class NumberToText
	{
		/// <summary>
		/// The base methods return empty text, and Dollar and Percent forward to Real. A subclass
		/// that overrides Integer and Real therefore gets every form.
		/// </summary>
		public NumberToText()
		{
		}
		public virtual string Integer( int v )
		{
			return( string.Empty );
		}
		public virtual string Real( decimal v, int p )
		{
			return( string.Empty );
		}
		public virtual string Dollar( decimal v )
		{
			// Two digits by default, so Dollar(12.5m) gives Real(12.5m, 2).
			return( Dollar( v, 2 ) );
		}
		public virtual string Dollar( decimal v, int p )
		{
			return( Real( v, p ) );
		}
		public virtual string Percent( decimal v, int p )
		{
			return( Real( v, p ) );
		}
		
		// Static creator
		public static NumberToText FromLangKey( string key )
		{
			NumberToText t = null;
			string t_lng = string.Empty;
			string t_loc = string.Empty;
			// Only the language part of the key picks the class. "fr", in any case, gives the
			// French converter; anything else, including an empty or unknown language, falls back
			// to English.
			LangKeyUtil.Parse( key, ref t_lng, ref t_loc );
			string l = t_lng.Trim().ToLower();
			switch( l )
			{
				case "fr":
					t = new NumberToText_fr();
					break;
				case "en":
				default:
					t = new NumberToText_en();
					break;
			}
			return( t );
		}
	}

	// English specific number to text object
	public class NumberToText_en : NumberToText
	{
		/// <summary>
		/// One covers 0 to 19. Ten is indexed by the tens digit, and only its entries 2 to 9 are
		/// reached, since it is used just for 20 to 99.
		/// </summary>
		private string[] One;
		private string[] Ten;
		private string Hundred;
		private string Thousand;
		private string Million;
		public NumberToText_en()
		{
			One     = new string[]{ "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
			Ten     = new string[]{ "Zero", "Ten", "Twenty",  "Thirty",  "Forty",  "Fifty",  "Sixty",  "Seventy",  "Eighty", "Ninety" };
			Hundred  = "Hundred";
			Thousand = "Thousand";
			Million  = "Million";
		}		
		public override string Integer( int v )
		{
			// This is a integer number to English words converter
			string s = string.Empty;
			// Millions recurse on the quotient, so 2,500,000 gives "Two Million Five Hundred
			// Thousand"; negative input is written as "Minus" followed by the words for its size.
			if( v < 0 )
			{
				s = "Minus";
				// Splitting off the millions before negating keeps int.MinValue in range.
				// -2147483648 gives "Two Thousand One Hundred Forty Seven Million" and a remainder
				// of -483648, which then negates safely.
				if( v < -999999 )
				{
					s += " " + Integer( -( v / 1000000 ) ) + " " + Million;
					v %= 1000000;
				}
				v = -v;
			}
			if( v > 999999 )
			{
				s += ( s.Length > 0 ? " " : string.Empty ) + Integer( v / 1000000 ) + " " + Million;
				v %= 1000000;
			}
			// Each step writes the words for the leading group and keeps the remainder. 1234 gives
			// "One Thousand Two Hundred Thirty Four", with no hyphens and no "and".
			if( v > 999 )
			{
				s += ( s.Length > 0 ? " " : string.Empty ) + Integer( v / 1000 ) + " " + Thousand;
				v %= 1000;
			}
			if( v > 99 )
			{
				s += ( s.Length > 0 ? " " : string.Empty ) + One[ v / 100 ] + " " + Hundred;
				v %= 100;
			}
			if( v > ( One.Length - 1 ) )
			{
				s += ( s.Length > 0 ? " " : string.Empty ) + Ten[ v / 10 ];
				v %= 10;
			}
			// The zero word is written only when nothing else was, so 0 gives "Zero" but 20 gives
			// "Twenty", not "Twenty Zero".
			if( v > 0 || s.Length == 0 )
			{
				s += ( s.Length > 0 ? " " : string.Empty ) + One[ v ];
			}
			return( s );
		}

		// Optimized for monetary applications with default 2 decimal digits
		public override string Real( decimal v, int p )
		{
			// This is a number to English words converter
			string t = string.Empty;
			// The cast truncates toward zero and throws OverflowException outside int's range.
			// When the whole part is 0, Integer cannot show the sign, so "Minus " is added here;
			// -0.5 with p 2 gives "Minus Zero and 50/100".
			int i = ( int )v;
			t += ( v < 0 && i == 0 ? "Minus " : string.Empty ) + Integer( i );
			if( p > 0 )
			{
				// The fraction is scaled by 10 to the power p, made positive and truncated, not
				// rounded. 1.239 with p 2 gives "One and 23/100", and -1.25 gives "Minus One and
				// 25/100". Padding keeps leading zeros, so 1.05 gives "One and 05/100".
				decimal d = v - i;
				decimal e = ( decimal )Math.Pow( 10.0, p );
				t = t + " and " + ( ( int )Math.Abs( d * e ) ).ToString().PadLeft( p, '0' ) + "/" + e.ToString();
			}
			return( t );
		}
	}
}

/*
 * Spells integers and decimal amounts in French words. Integer splits a number into millions,
 * thousands and a remainder below 1000, calling itself for the count of millions. Below1000 and
 * Below100 spell each group and are told whether the group ends the number, so that a plural s is
 * added only there. Real spells the whole part and appends the fraction as digits over a power of
 * ten.
 */
using System;

namespace Library
{
	// French specific number to text object
	public class NumberToText_fr : NumberToText
	{
		private string[] One;
		private string[] Ten;
		private string Hundred;
		private string Thousand;
		private string Million;
		public NumberToText_fr()
		{
			One     = new string[]{ "z\u00E9ro", "un", "deux", "trois", "quatre", "cinq", "six", "sept", "huit", "neuf", "dix", "onze", "douze", "treize", "quatorze", "quinze", "seize" };
			Ten     = new string[]{ "z\u00E9ro", "dix", "vingt", "trente", "quarante", "cinquante", "soixante" };
			Hundred  = "cent";
			Thousand = "mille";
			Million  = "million";
		}
		public override string Integer( int v )
		{
			// This is a integer number to French words converter
			string s = string.Empty;
			if( v < 0 )
			{
				s = "moins";
				if( v < -999999 )
				{
					// v stays negative after %=, so it is negated only after the millions are
					// taken: -2500000 gives moins deux millions, and v = -500000 becomes 500000.
					int m = -( v / 1000000 );
					s += " " + Integer( m ) + " " + Million + ( m > 1 ? "s" : string.Empty );
					v %= 1000000;
				}
				v = -v;
			}
			if( v > 999999 )
			{
				int m = v / 1000000;
				s += ( s.Length > 0 ? " " : string.Empty ) + Integer( m ) + " " + Million + ( m > 1 ? "s" : string.Empty );
				v %= 1000000;
			}
			if( v > 999 )
			{
				// "mille" alone for 1000, never "un mille"; it takes no plural
				int m = v / 1000;
				s += ( s.Length > 0 ? " " : string.Empty ) + ( m > 1 ? Below1000( m, false ) + " " : string.Empty ) + Thousand;
				v %= 1000;
			}
			if( v > 0 || s.Length == 0 )
			{
				s += ( s.Length > 0 ? " " : string.Empty ) + Below1000( v, true );
			}
			return( s );
		}
		// 0..999; "cents" and "quatre-vingts" take their s only at the end of the number
		private string Below1000( int v, bool last )
		{
			string s = string.Empty;
			if( v > 99 )
			{
				int h = v / 100;
				v %= 100;
				s = ( h > 1 ? One[ h ] + " " : string.Empty ) + Hundred + ( h > 1 && v == 0 && last ? "s" : string.Empty );
				if( v == 0 ) return( s );
				s += " ";
			}
			return( s + Below100( v, last ) );
		}
		private string Below100( int v, bool last )
		{
			if( v < One.Length ) return( One[ v ] );
			if( v < 20 ) return( One[ 10 ] + "-" + One[ v - 10 ] );
			// 70-79 and 90-99 count on from soixante and quatre-vingt
			int t = v / 10;
			int u = v % 10;
			string tens;
			if( t == 7 || t == 9 )
			{
				tens = t == 7 ? Ten[ 6 ] : "quatre-vingt";
				// The units count on from ten: 77 gives u = 17, spelled dix-sept after soixante.
				u += 10;
			}
			else if( t == 8 )
			{
				tens = "quatre-vingt";
				if( u == 0 ) return( tens + ( last ? "s" : string.Empty ) );
			}
			else
			{
				tens = Ten[ t ];
				if( u == 0 ) return( tens );
			}
			// Only 21 to 71 take et: 71 gives soixante et onze, while 81 and 91 give
			// quatre-vingt-un and quatre-vingt-onze.
			if( ( u == 1 || u == 11 ) && t != 8 && t != 9 ) return( tens + " et " + Below100( u, last ) );
			return( tens + "-" + Below100( u, last ) );
		}
		// Optimized for monetary applications with default 2 decimal digits
		public override string Real( decimal v, int p )
		{
			string t = string.Empty;
			int i = ( int )v;
			// The (int) cast truncates toward zero, so -0.5 gives i = 0 and Integer spells zéro;
			// the sign is therefore written here.
			t += ( v < 0 && i == 0 ? "moins " : string.Empty ) + Integer( i );
			if( p > 0 )
			{
				decimal d = v - i;
				decimal e = ( decimal )Math.Pow( 10.0, p );
				// The fraction is truncated, not rounded: 12.345 with p = 2 gives douze et 34/100.
				t = t + " et " + ( ( int )Math.Abs( d * e ) ).ToString().PadLeft( p, '0' ) + "/" + e.ToString();
			}
			return( t );
		}
	}
}

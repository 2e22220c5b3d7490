/*
 * Converts loosely typed values into bool, numeric, char, string and DateTime results. Null input,
 * and any conversion that throws, gives the target type's default: false, 0, '\0', the empty
 * string or DateTime.MinValue. Each method returns a value that already has its target type
 * unchanged and hands other non-string values to System.Convert. All methods except ToBoolean and
 * ToChar parse strings with the invariant culture. ToString also writes floating-point, decimal
 * and DateTime values in the invariant culture, so the parsing methods here can read its text
 * back.
 */
using System;

namespace Library
{
  public class MyConvert
  {
    /// <summary>
    /// ブーリアンに変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// bool 型のブーリアン値
    /// </returns>
    public static bool ToBoolean( object data )
    {
      bool r = false;

      if (data != null)
      {
        if (data is bool)
        {
          r = (bool)data;
        }
        else
        {
          try
          {
            // Numbers give true when nonzero (0.0 gives false, 7 gives true). Strings must read
            // "True" or "False" in any letter case, so "1" or "yes" throws and the result stays
            // false.
            r = System.Convert.ToBoolean(data);
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// バイトに変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// byte 型のバイト値
    /// </returns>
    public static byte ToByte( object data )
    {
      byte r = 0;

      if (data != null)
      {
        if (data is byte)
        {
          r = (byte)data;
        }
        else
        {
          try
          {
            // Strings must be integer text: "200" gives 200, while "2.5", "-1" and "256" throw and
            // leave 0. ToInt16 and the wider integer methods accept fractional text instead.
            if (data is string)
            {
              r = byte.Parse(data.ToString(),
                System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
              // Non-string numbers round half to even, so 2.5 gives 2 and 3.5 gives 4. A value of
              // 300 overflows and leaves 0.
              r = System.Convert.ToByte(data);
            }
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// キャラクタに変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// char 型の文字値
    /// </returns>
    public static char ToChar( object data )
    {
      char r = '\x00';

      if (data != null)
      {
        if (data is char)
        {
          r = (char)data;
        }
        else
        {
          try
          {
            // Accepts a one-character string or an integer code, so 65 gives 'A'. An empty string,
            // a longer string or a floating-point value throws and leaves '\0'.
            r = System.Convert.ToChar(data);
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// 短整数に変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// short 型の短整数値
    /// </returns>
    public static short ToInt16( object data )
    {
      short r = 0;

      if (data != null)
      {
        if (data is short)
        {
          r = (short)data;
        }
        else
        {
          try
          {
            if (data is string)
            {
              // Parsing through decimal accepts a sign, a decimal point and thousands separators,
              // then rounds half to even. So "1,234" gives 1234, "2.5" gives 2 and "3.5" gives 4.
              // Exponent text such as "1e3" fails to parse, and "40000" overflows short; both
              // leave 0.
              r = System.Convert.ToInt16(System.Decimal.Parse(data.ToString(),
                           System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
              r = System.Convert.ToInt16(data);
            }
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// 整数に変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// int 型の整数値
    /// </returns>
    public static Int32 ToInt32( object data )
    {
      Int32 r = 0;

      if (data != null)
      {
        if (data is int)
        {
          r = (int)data;
        }
        else
        {
          try
          {
            if (data is string)
            {
              // Same decimal route as ToInt16 with the Int32 range, so "2147483648" overflows and
              // leaves 0.
              r = System.Convert.ToInt32(System.Decimal.Parse(data.ToString(),
                           System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
              r = System.Convert.ToInt32(data);
            }
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// 長整数に変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// long 型の長整数値
    /// </returns>
    public static long ToInt64( object data )
    {
      long r = 0;

      if (data != null)
      {
        if (data is long)
        {
          r = (long)data;
        }
        else
        {
          try
          {
            if (data is string)
            {
              // Same route again; decimal holds every long value, so only text beyond the long
              // range overflows.
              r = System.Convert.ToInt64(System.Decimal.Parse(data.ToString(),
                           System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
              r = System.Convert.ToInt64(data);
            }
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// 単精度浮動小数点数に変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// float 型の単精度浮動小数点数値
    /// </returns>
    public static float ToSingle( object data )
    {
      float r = 0;

      if (data != null)
      {
        if (data is float)
        {
          r = (float)data;
        }
        else
        {
          try
          {
            if (data is string)
            {
              // Float parsing allows exponents and thousands separators: "1.2e3" gives 1200 and
              // "1,234.5" gives 1234.5. The comma is only a group separator, so "1,5" reads as 15,
              // not 1.5.
              r = System.Single.Parse(data.ToString(),
                          System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
              r = System.Convert.ToSingle(data);
            }
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// 倍精度浮動小数点数に変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// double 型の倍精度浮動小数点数点数値
    /// </returns>
    public static double ToDouble( object data )
    {
      double r = 0;

      if (data != null)
      {
        if (data is double)
        {
          r = (double)data;
        }
        else
        {
          try
          {
            if (data is string)
            {
              r = System.Double.Parse(data.ToString(),
                          System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
              r = System.Convert.ToDouble(data);
            }
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// 10進数に変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// decimal 型の10進数点数値
    /// </returns>
    public static decimal ToDecimal( object data )
    {
      decimal r = 0;

      if (data != null)
      {
        if (data is decimal)
        {
          r = (decimal)data;
        }
        else
        {
          try
          {
            if (data is string)
            {
              r = System.Decimal.Parse(data.ToString(),
                          System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
              r = System.Convert.ToDecimal(data);
            }
          }
          catch
          {
          }
        }
      }

      return r;
    }

    /// <summary>
    /// 文字に変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// string 型の文字列
    /// </returns>
    public static string ToString( object data )
    {
      string r = string.Empty;

      if (data != null)
      {
        if (data is string)
        {
          r = (string)data;
        }
        else if (data is float)
        {
          // Going through decimal drops float noise in the text; a value outside decimal range, or
          // NaN, fails here and yields the empty string.
          try
          {
            // Float-to-decimal conversion keeps at most seven significant digits, so 0.1f becomes
            // decimal 0.1 and is written "0.1".
            decimal x = System.Convert.ToDecimal(data);
            r = x.ToString("G", System.Globalization.CultureInfo.InvariantCulture);
            if (r.IndexOf('.') == -1)
            {
              // Whole values get a point so the text still reads as fractional: a value formatted
              // as "5" becomes "5.0".
              r = r + ".0";
            }
          }
          catch
          {
          }
        }
        else if (data is double)
        {
          try
          {
            // Double-to-decimal conversion keeps at most fifteen significant digits, so 0.1 + 0.2,
            // which is 0.30000000000000004 as a double, is written "0.3".
            decimal x = System.Convert.ToDecimal(data);
            r = x.ToString("G", System.Globalization.CultureInfo.InvariantCulture);
            if (r.IndexOf('.') == -1)
            {
              r = r + ".0";
            }
          }
          catch
          {
          }
        }
        else if (data is decimal)
        {
          // Decimal keeps its scale, so 1.50m is written "1.50" and 2m becomes "2.0".
          r = ((decimal)data).ToString("G", System.Globalization.CultureInfo.InvariantCulture);
          if (r.IndexOf('.') == -1)
          {
            r = r + ".0";
          }
        }
        else if (data is DateTime)
        {
          DateTime t = (DateTime)data;
          string   f = "G";
          // A DateTime at midnight is written as the invariant short date "MM/dd/yyyy". Any other
          // time adds " HH:mm:ss", and ToDateTime parses both forms back.
          if (t.TimeOfDay == TimeSpan.Zero)
          {
            f = "d";
          }
          r = t.ToString( f, System.Globalization.CultureInfo.InvariantCulture );
        }
        else
        {
          // Remaining types use their own ToString, so true is written "True", which ToBoolean
          // reads back.
          r = data.ToString();
        }
      }

      return r;
    }

    /// <summary>
    /// 日付・時間に変換
    /// </summary>
    /// <param name="data">
    /// object 型の変換元データ
    /// </param>
    /// <returns>
    /// System.DateTime 型の日付・時間
    /// </returns>
    public static DateTime ToDateTime( object data )
    {
      // new DateTime() equals DateTime.MinValue, the result for null input and failed conversions.
      DateTime r = new DateTime();

      if (data != null)
      {
        if (data is System.DateTime)
        {
          r = (DateTime)data;
        }
        else
        {
          try
          {
            if (data is string)
            {
              string s = (string)data;

              r = System.DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
              // Numbers and bool make Convert.ToDateTime throw, leaving DateTime.MinValue.
              r = System.Convert.ToDateTime(data);
            }
          }
          catch
          {
          }
        }
      }

      return r;
    }
  }
}

using System;
using System.Linq;

using System.IO;
using System.Drawing;
using System.Drawing.Imaging;


namespace Library
{
  /// <summary>
  /// ビットマップの拡張ユーティリティ
  /// </summary>
  public class Picture
  {
    /// <summary>
    /// ビットマップのディープコピーを取得
    /// </summary>
    /// <param name="BSafe">
    /// ビットマップ
    /// </param>
    /// <returns>
    /// コピー
    /// </returns>
    public static Bitmap SafeCopy( Bitmap BSafe )
    {
      // The new Bitmap has its own pixel data and does not hold the source image's file or stream.
      return new Bitmap( BSafe );
    }
    
    /// <summary>
    /// ファイル読み込みと同時にBMPのコピーを作成して返す。FileStreamの不具合を回避 
    /// </summary>
    /// <param name="FName">
    /// 読み込むファイル名
    /// </param>
    /// <returns>
    /// BMPのコピー
    /// </returns>
    public static Bitmap SafeLoad( string FName )
    {
      // Bitmap(string) keeps the file locked while it lives, so a copy is returned and the loader
      // disposed to release the file.
      Bitmap BMain = new Bitmap( FName );
      Bitmap BSafe = SafeCopy( BMain );
      BMain.Dispose();
      return BSafe;
    }

    /// <summary>
    /// ビットマップを指定イメージフォーマットでファイルへ保存
    /// </summary>
    /// <param name="BSave">
    /// ビットマップ
    /// </param>
    /// <param name="FName">
    /// ファイル名
    /// </param>
    /// <param name="FForm">
    /// イメージフォーマット
    /// </param>
    public static void SafeSave( Bitmap BSave, string FName, ImageFormat FForm )
    {
      // Saving from a copy lets FName be the same file BSave was loaded from.
      Bitmap BSafe = SafeCopy( BSave );
      BSafe.Save( FName, FForm );
      BSafe.Dispose();
    }
    
    /// <summary>
    /// ビットマップをバイト配列に変換
    /// JPEGです
    /// </summary>
    /// <param name="b">
    /// ビットマップ
    /// </param>
    /// <returns>
    /// バイト配列
    /// </returns>
    public static byte[] ToByte( Bitmap b )
    {
      return ToByte( b, ImageFormat.Jpeg );
    }
    
    /// <summary>
    /// ビットマップをバイト配列に変換
    /// </summary>
    /// <param name="b">
    /// ビットマップ
    /// </param>
    /// <param name="format">
    /// イメージフォーマット
    /// </param>
    /// <returns>
    /// バイト配列
    /// </returns>
    public static byte[] ToByte( Bitmap b, ImageFormat format )
    {
      // A null bitmap gives an empty array, not null.
      byte[] t = new byte[0];
      
      if ( b != null )
      {
        // Goes through a temp file so encoding works with any format GDI+ can save; the file is
        // deleted after reading.
        string fname = Path.GetTempFileName();
        try
        {
          b.Save( fname, format );
          t = RawFile.Read( fname );
        }
        finally
        {
          File.Delete( fname );
        }
      }
      
      return t;
    }
    
    /// <summary>
    /// ビットマップをBASE64に変換
    /// JPEGです
    /// </summary>
    /// <param name="b">
    /// ビットマップ
    /// </param>
    /// <returns>
    /// BASE64
    /// </returns>
    public static string ToBase64( Bitmap b )
    {
      return ToBase64( b, ImageFormat.Jpeg );
    }
    
    /// <summary>
    /// ビットマップをBASE64に変換
    /// </summary>
    /// <param name="b">
    /// ビットマップ
    /// </param>
    /// <param name="format">
    /// イメージフォーマット
    /// </param>
    /// <returns>
    /// BASE64
    /// </returns>
    public static string ToBase64( Bitmap b, ImageFormat format )
    {
      string t = string.Empty;
      
      if ( b != null )
      {
        t = Convert.ToBase64String( ToByte( b, format ) );
      }
      
      return t;
    }
    
    /// <summary>
    /// バイト配列からビットマップに変換
    /// </summary>
    /// <param name="t">
    /// バイト配列
    /// </param>
    /// <returns>
    /// ビットマップ
    /// </returns>
    public static Bitmap FromByte( byte[] t )
    {
      Bitmap b = null;
      
      // Null or empty input returns null; undecodable bytes throw from the Bitmap constructor and
      // the temp file is still deleted.
      if ( (t != null) && (t.Length > 0) )
      {
        string fname = Path.GetTempFileName();
        try
        {
          RawFile.Write( fname, t );
          b = Picture.SafeLoad( fname );
        }
        finally
        {
          File.Delete( fname );
        }
      }
      
      return b;
    }

    /// <summary>
    /// BASE64からビットマップに変換
    /// </summary>
    /// <param name="t">
    /// BASE64
    /// </param>
    /// <returns>
    /// ビットマップ
    /// </returns>
    public static Bitmap FromBase64( string t )
    {
      Bitmap b = null;
      
      if ( (t != null) && (t.Length > 0) )
      {
        // Malformed Base64 throws FormatException.
        b = Picture.FromByte( Convert.FromBase64String( t ) );
      }
      
      return b;
    }

    /// <summary>
    /// ビットマップのバイト数を取得
    /// </summary>
    /// <param name="b">
    /// ビットマップ
    /// </param>
    /// <param name="name">
    /// ファイル名
    /// </param>
    /// <param name="format">
    /// イメージフォーマット
    /// </param>
    /// <returns>
    /// バイト数
    /// </returns>
    public static long FileLen( Bitmap b, string name, ImageFormat format )
    {
      long len = 0;
      
      // 仮ファイルに保存
      b.Save( name, format );
      
      // バイト数を取得
      FileStream fs = new FileStream( name, FileMode.Open, FileAccess.Read );
      len = fs.Length;
      fs.Close();
      
      return len;
    }
    
    /// <summary>
    /// ビットマップのバイト数を最大以下になるまで減らす
    /// </summary>
    /// <param name="b">
    /// ビットマップ
    /// </param>
    /// <param name="name">
    /// ファイル名
    /// </param>
    /// <param name="format">
    /// イメージフォーマット
    /// </param>
    /// <param name="scale">
    /// スケール
    /// </param>
    /// <param name="reduce">
    /// 縮小分
    /// </param>
    /// <returns>
    /// バイト数
    /// </returns>
    public static long FileLenMax( Bitmap b, string name, ImageFormat format, ref float scale, float reduce, long maximum )
    {
      // Scales down by reduce each pass until the encoded size fits maximum; scale is ref so the
      // caller gets the scale that fit. From 1.0 with reduce 0.1 it tries 1.0, 0.9, 0.8 and so on.
      long len = 0;
      
      while ( scale > 0 )
      {
        Bitmap r = Scale( b, scale ); // 縮小
        len = FileLen( r, name, format );
        r.Dispose();
        if ( len <= maximum ) break; // 最大以下
        scale = scale - reduce; // 0.9 < 0.8 < 0.7
      }
      
      // Throws when no scale above zero fits; a reduce of zero or less never ends the loop unless
      // a size fits.
      if ( scale <= 0 ) throw new Exception( "Failure reducing image." );
      
      return len;
    }
    
    /// <summary>
    /// ビットマップのスケールコピーを作成して返す
    /// </summary>
    /// <param name="b">
    /// ベースのビットマップ
    /// </param>
    /// <param name="scale">
    /// 画像拡縮スケール 1.0が元サイズ
    /// </param>
    /// <returns>
    /// ビットマップのスケールコピー
    /// </returns>
    public static Bitmap Scale( Bitmap b, float scale )
    {
      Bitmap r = null;
      
      // Exact 1 skips redraw and returns a plain copy.
      if ( scale == 1 )
      {
        r = Picture.SafeCopy( b );
      }
      else
      {
        // Each side is truncated and held at least 1, so a 10-pixel edge at 0.05 still gives 1
        // pixel.
        int w = Math.Max( 1, (int)(b.Width  * scale) );
        int h = Math.Max( 1, (int)(b.Height * scale) );
        
        r = new Bitmap( w, h );
        
        Graphics g = Graphics.FromImage( r );
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear; // 縮小補間方式
        g.DrawImage( b, 0, 0, w, h );
        g.Dispose();
      }
      
      return r;
    }
  }
}

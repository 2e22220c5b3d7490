using System;
using System.Linq;

using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;


namespace Library
{
  /// <summary>
  /// System.Windows用イメージ
  /// </summary>
  public class WindowsImage
  {
    
    /// <summary>
    /// ビットマップをバイト配列に変換
    /// </summary>
    /// <param name="b">
    /// ビットマップ
    /// </param>
    /// <returns>
    /// バイト配列
    /// </returns>
    public static byte[] ToByte( BitmapImage b )
    {
      return ToByte( b, MyImageFormat.JPEG );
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
    public static byte[] ToByte( BitmapImage b, MyImageFormat format )
    {
      // Null input, or a format with no encoder listed, gives an empty array.
      byte[] t = new byte[0];
      
      if ( b != null )
      {
        BitmapEncoder encoder = null;
        
        switch ( format )
        {
          case MyImageFormat.BMP:  encoder = new BmpBitmapEncoder();  break;
          case MyImageFormat.GIF:  encoder = new GifBitmapEncoder();  break;
          case MyImageFormat.JPEG: encoder = new JpegBitmapEncoder(); break;
          case MyImageFormat.TIFF: encoder = new TiffBitmapEncoder(); break;
          // Formats other than these four, such as PNG, produce no encoder and so no bytes.
          default: break;
        }
        
        if ( encoder != null )
        {
          encoder.Frames.Add(  BitmapFrame.Create( b ) );
          
          MemoryStream stream = new MemoryStream();
          
          encoder.Save( stream );
          
          t = stream.ToArray();
          
          stream.Dispose();
        }
      }
      
      return t;
    }
    
    /// <summary>
    /// ビットマップをBASE64に変換
    /// </summary>
    /// <param name="b">
    /// ビットマップ
    /// </param>
    /// <returns>
    /// BASE64
    /// </returns>
    public static string ToBase64( BitmapImage b )
    {
      return ToBase64( b, MyImageFormat.JPEG );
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
    public static string ToBase64( BitmapImage b, MyImageFormat format )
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
    public static BitmapImage FromByte( byte[] t )
    {
      BitmapImage b = null;
      
      if ( (t != null) && (t.Length > 0) )
      {
        // The stream is not disposed because the default cache option reads it lazily; it stays
        // referenced by the image.
        MemoryStream stream = new MemoryStream( t );
        
        b = new BitmapImage();
        b.BeginInit();
        b.StreamSource = stream;
        b.EndInit();
        
        // Frozen so the image can be used from threads other than the one that made it.
        b.Freeze();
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
    public static BitmapImage FromBase64( string t )
    {
      BitmapImage b = null;
      
      if ( (t != null) && (t.Length > 0) )
      {
        // Malformed Base64 throws FormatException; null or empty returns null.
        b = WindowsImage.FromByte( Convert.FromBase64String( t ) );
      }
      
      return b;
    }
  }
}

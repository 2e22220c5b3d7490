/*
 * Reads and writes whole files as bytes, with a UTF-8 text layer on top. TextFile.Read removes a
 * leading byte order mark before decoding, and TextFile.Write hands encoded bytes to
 * RawFile.Write, which replaces any existing file.
 */
using System.IO;
using System.Text;

namespace Library
{
  public class RawFile
  {
    // byteで読む
    public static byte[] Read(string fname)
    {
      // A missing file returns this empty array, so TextFile.Read then gives an empty string.
      byte[] b = new byte[0] ;
      if(File.Exists(fname)) {
	FileStream f = new FileStream( fname, FileMode.Open, FileAccess.Read) ;
	int len = (int)f.Length ;
	b = new byte[len] ;
	f.Read(b, 0, len ) ;
	f.Close() ;
      }
      return b;
    }

    // byteで書き込む
    public static void Write(string fname, byte[] data)
    {
      FileStream f = new FileStream( fname, FileMode.Create, FileAccess.Write ) ;
      int len = data.Length ;
      f.Write( data, 0, len ) ;
      f.Close() ;
    }

    // 排他(シェアモードを許さない)で書き込めるかどうかをチェック
    public static bool CanExclusive(string fname)
    {
      bool b = false ;
      try
	{
	  // OpenOrCreate creates the file if it is absent, and any exception here leaves the result
	  // false.
	  FileStream f = new FileStream( fname, FileMode.OpenOrCreate ,FileAccess.ReadWrite,FileShare.None) ;
	  f.Close() ;
	  b = true ;
	}
      catch { }
      return b ;
    }

  }

/// <summary>
/// テキストファイル を扱うクラスです。
/// </summary>
  public class TextFile
  {
    // 文字列を読む
    public static string Read(string fname) 
    {
      byte [] b = RawFile.Read(fname) ;
      int len = b.Length ;
      string s ;
      UTF8Encoding encode = new UTF8Encoding() ;   // UTF8モードで読込みます
      // For bytes EF BB BF 41, decoding starts at index 3 and yields "A".
      if( len >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ){ // BOMがある
	s = encode.GetString(b,3,len-3) ;
      }else{  // BOMがない
	s = encode.GetString(b) ;
      }
      return s ;
    }

    // 文字列を書き込む
    public static void Write(string fname , string text)
    {
      // Writeする前に適切にutf8化する
      UTF8Encoding encode = new UTF8Encoding() ;   // UTF8モードで書き込みます
      // GetBytes adds no byte order mark, so the file starts directly with the text.
      byte [] b = encode.GetBytes(text);
      RawFile.Write(fname, b) ;
    }
  }
}

using System.IO;
using System.Text;

namespace Library
  {
  /// <summary>
  /// Raw text file operations
  /// </summary>
  public class TextFile
    {
    /// <summary>
    /// Read a file from local file system to a raw text image
    /// The file should be acceptable to the operating system as a valid file path name
    /// </summary>
    /// <param name="fname">Full path and name to the file</param>
    /// <returns>File raw look</returns>
    public static string Read(string fname)
      {
      // byte array used to read from the file system
      byte[] data = RawFile.Read(fname);
      // RawFile.Read returns an empty array for a missing file, so a missing file reads as an
      // empty string.
      int n = data.Length;
      // working text
      string text = null;
      // set the UTF8 encoder instance
      UTF8Encoding encoder = new UTF8Encoding();
      // main process
      if ((n >= 3) && (data[0] == 0xEF) && (data[1] == 0xBB) && (data[2] == 0xBF))
        {
        // The three bytes EF BB BF are the UTF-8 byte order mark; skipping them keeps it out of
        // the returned text.
        text = encoder.GetString(data, 3, n - 3); // with UTF-8 byte order mark
        }
      else
        {
        // Without a mark the whole array is decoded; an empty array gives an empty string.
        text = encoder.GetString(data); // without UTF-8 byte order mark
	      }
      // return text
      return text;
      }

    /// <summary>
    /// Write a file to local file system from a raw text image
    /// The file should be acceptable to the operating system as a valid file path name
    /// </summary>
    /// <param name="fname">Full path and name to the file</param>
    /// <param name="text">File text look</param>
    public static void Write(string fname, string text)
      {
      // set the UTF8 encoder instance
      UTF8Encoding encoder = new UTF8Encoding();
      // main process
      RawFile.Write(fname, encoder.GetBytes(text));
      }

    }
  }

using System.IO;

namespace Library
  {
  /// <summary>
  /// Raw file operations
  /// Provides access to the file in its raw byte array image
  /// </summary>
  public class RawFile
    {
    /// <summary>
    /// Read a file from local file system to a raw byte array image
    /// The file should be acceptable to the operating system as a valid file path name
    /// </summary>
    /// <param name="fname">Full path and name to the file</param>
    /// <returns>File raw look</returns>
    public static byte[] Read(string fname)
      {
      // byte array used to read from the file system
      byte[] data = new byte[0];
      // if the file exists, assume all subdirectories exist
      if (File.Exists(fname))
        {
        // file stream to read access
        using (FileStream f = new FileStream(fname, FileMode.Open, FileAccess.Read))
          {
          // get file length
          int n = (int)f.Length;
          // create byte array of file length
          data = new byte[n];
          // read the file to the byte array
          int total = 0;
          while (total < n)
            {
            int r = f.Read(data, total, n - total);
            if (r <= 0)
              break;
            total += r;
            }
          // close the file stream
          f.Close();
          }
        }
      // return the raw image
      return data;
      }

    /// <summary>
    /// Write a file to local file system from a raw byte array image
    /// The file should be acceptable to the operating system as a valid file path name
    /// </summary>
    /// <param name="fname">Full path and name to the file</param>
    /// <param name="data">File raw look</param>
    public static void Write(string fname, byte[] data)
      {
      // file stream to write access
      using (FileStream f = new FileStream(fname, FileMode.Create, FileAccess.Write))
        {
        // get file length
        int n = data.Length;
        // write the data to the file
        f.Write(data, 0, n);
        // close the file stream
        f.Close();
        }
      }

    /// <summary>
    /// Check if local file system file path can be opened exclusively
    /// </summary>
    /// <param name="fname">Full path and name to the file</param>
    /// <returns>If the file can be opened exclusively, return true; otherwise false</returns>
    public static bool CanExclusive(string fname)
      {
      // 'tested flag
      bool tested = false;
      // test
      try
        {
        // file stream to write access
        FileStream f = new FileStream(fname, FileMode.OpenOrCreate, FileAccess.ReadWrite,  FileShare.None);
        // close the file stream
        f.Close();
        // set the flag
        tested = true;
        }
      catch
        {
	      }
      // return flag setting
      return tested;
      }

    }
  }

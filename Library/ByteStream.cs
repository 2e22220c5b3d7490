using System;
using System.IO;
using System.Text;

namespace Library
  {
  /// <summary>
  /// Byte stream operations
  /// </summary>
  public class ByteStream
    {
    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>Byte value</returns>
    public static byte GetByte(byte[] data, ref int dpos)
      {
      // save the byte
      byte n = data[dpos];
      // increment the running pointer
      dpos += 1;
      // return byte
      return n;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>Byte value</returns>
    public static byte GetByte(FileStream f)
      {
      // context memory
      byte[] data = new byte[1];
      // read from stream
      f.Read(data, 0, 1);
      // return byte
      return data[0];
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>16-bit integer value</returns>
    public static Int16 GetInt16(byte[] data, ref int dpos)
      {
      // save the short integer
      Int16 n = System.BitConverter.ToInt16(data, dpos);
      // increment the running pointer
      dpos += 2;
      // return short integer
      return n;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>16-bit integer value</returns>
    public static Int16 GetInt16(FileStream f)
      {
      // A short read at end of stream leaves the missing bytes zero, so the value is built from
      // whatever was read.
      byte[] data = new byte[2];
      // read from stream
      f.Read(data, 0, 2);
      // return short integer
      return System.BitConverter.ToInt16(data, 0);
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>32-bit integer value</returns>
    public static Int32 GetInt32(byte[] data, ref int dpos)
      {
      // save the int
      Int32 n = System.BitConverter.ToInt32(data, dpos);
      // increment the running pointer
      dpos += 4;
      // return int
      return n;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>32-bit integer value</returns>
    public static Int32 GetInt32(FileStream f)
      {
      // BitConverter uses the machine byte order, so the file layout matches only on machines of
      // the same endianness, little-endian on usual Windows hardware.
      byte[] data = new byte[4];
      // read from stream
      f.Read(data, 0, 4);
      // return int
      return System.BitConverter.ToInt32(data, 0);
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>64-bit integer value</returns>
    public static Int64 GetInt64(byte[] data, ref int dpos)
      {
      // save the long integer
      Int64 n = System.BitConverter.ToInt64(data, dpos);
      // increment the running pointer
      dpos += 8;
      // return long integer
      return n;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>64-bit integer value</returns>
    public static Int64 GetInt64(FileStream f)
      {
      // Eight bytes are consumed whether or not the stream held that many.
      byte[] data = new byte[8];
      // read from stream
      f.Read(data, 0, 8);
      // return long integer
      return System.BitConverter.ToInt64(data, 0);
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>Single single-precision floating-point value</returns>
    public static Single GetSingle(byte[] data, ref int dpos)
      {
      // save the single single-precision floating-point
      Single n = System.BitConverter.ToSingle(data, dpos);
      // increment the running pointer
      dpos += 4;
      // return single single-precision floating-point
      return n;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>Single single-precision floating-point value</returns>
    public static Single GetSingle(FileStream f)
      {
      // The four bytes are the raw IEEE 754 single in machine byte order.
      byte[] data = new byte[4];
      // The Read return value is not checked, so a truncated stream gives a value with zero bytes
      // in place of the missing ones.
      f.Read(data, 0, 4);
      // return single single-precision floating-point
      return System.BitConverter.ToSingle(data, 0);
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>Double double-precision floating-point value</returns>
    public static Double GetDouble(byte[] data, ref int dpos)
      {
      // save the double double-precision floating-point
      Double n = System.BitConverter.ToDouble(data, dpos);
      // increment the running pointer
      dpos += 8;
      // return double double-precision floating-point
      return n;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>Double double-precision floating-point value</returns>
    public static Double GetDouble(FileStream f)
      {
      // This matches PutDouble, which writes the same eight bytes from BitConverter.GetBytes.
      byte[] data = new byte[8];
      // read from stream
      f.Read(data, 0, 8);
      // return double double-precision floating-point
      return System.BitConverter.ToDouble(data, 0);
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>Decimal basic primitive value</returns>
    public static Decimal GetDecimal(byte[] data, ref int dpos)
      {
      // 4 separate 32-bit components
      int[] bits = new int[4];
      // The four ints are read in the order decimal.GetBits returns them, so a value packed by
      // PutDecimal rebuilds exactly; 16 bytes are consumed.
      for (int i = 0; i < 4; i++)
    	  {
        // Each call moves dpos on by 4, so after the loop dpos has moved 16.
        bits[i] = ByteStream.GetInt32(data, ref dpos);
	      }
      // save the decimal
      Decimal n = new decimal(bits);
      // return decimal
      return n;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>Decimal basic primitive value</returns>
    public static Decimal GetDecimal(FileStream f)
      {
      // 4 separate 32-bit components
      int[] bits = new int[4];
      // The decimal constructor throws if the fourth int holds an invalid scale or sign layout.
      for (int i = 0; i < 4; i++)
    	  {
        // Same order and 16-byte width as the array overload.
        bits[i] = ByteStream.GetInt32(f);
      	}
      // return decimal
      return new decimal(bits);
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="dlen">Maximum text byte length</param>
    /// <returns>String object</returns>
    public static string GetString(byte[] data, ref int dpos, int dlen)
      {
      // working text
      string text = string.Empty;
      // find string length
      int n;
      // Trailing zero bytes are padding: for dlen 8 and bytes "abc" then five zeros, n stops at 3
      // and "abc" is decoded.
      for (n = dlen; n > 0; n--)
	      {
        // Zeros inside the text are kept; only zeros at the end are removed.
        if (data[dpos + n - 1] != 0)
          {
          break;
          }
	      }
      // save the text
      if (n > 0)
	      {
        // get text
        UTF8Encoding encoding = new UTF8Encoding();
        // An all-zero field skips decoding and returns an empty string.
        text = encoding.GetString(data, dpos, n);
	      }
      // increment the running pointer
      dpos += dlen;
      // return text
      return text;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="dlen">Maximum text byte length</param>
    /// <returns>String object</returns>
    public static string GetString(FileStream f, int dlen)
      {
      // context memory
      byte[] data = new byte[dlen];
      // read
      f.Read(data, 0, dlen);
      // convert
      int dpos = 0;
      // The stream always advances dlen bytes, matching the fixed field width written by
      // PutString.
      return ByteStream.GetString(data, ref dpos, dlen);
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>DateTime object</returns>
    public static DateTime GetDateTime(byte[] data, ref int dpos)
      {
      // no problems ... just a get
      return new System.DateTime(ByteStream.GetInt64(data, ref dpos));
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>DateTime object</returns>
    public static DateTime GetDateTime(FileStream f)
      {
      // no problems ... just a get
      return new System.DateTime(ByteStream.GetInt64(f));
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <returns>null-compare value</returns>
    public static bool GetBoolean(byte[] data, ref int dpos)
      {
      // save the byte
      byte n = data[dpos];
      // increment the running pointer
      dpos += 1;
      // return compare with 0
      if (n != 0) return true; else return false;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <returns>null-compare value</returns>
    public static bool GetBoolean(FileStream f)
      {
      // Any non-zero byte reads as true, so the 0xFF written by PutBoolean and any other non-zero
      // value both give true.
      byte[] data = new byte[1];
      // read from stream
      f.Read(data, 0, 1);
      // return compare with 0
      if (data[0] != 0) return true; else return false;
      }

    /// <summary>
    /// Read a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="flen">Maximum byte length</param>
    /// <returns>File image byte array</returns>
    public static byte[] GetFile(byte[] data, ref int dpos, int flen)
      {
      // file to return
      byte[] the_file = new byte[flen];
      // get file
      for (int n = 0; n < flen; n++)
	      {
        // Copies exactly flen bytes; data must hold at least dpos + flen bytes or an index
        // exception is thrown.
        the_file[n] = data[dpos + n];
	      }
      // increment the running pointer
      dpos += flen;
      // return file
      return the_file;
      }

    /// <summary>
    /// Read a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="flen">Maximum byte length</param>
    /// <returns>File image byte array</returns>
    public static byte[] GetFile(FileStream f, int flen)
      {
      // file to return
      byte[] the_file = new byte[flen];
      // get file
      f.Read(the_file, 0, flen);
      // return file
      return the_file;
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">Byte value to write</param>
    public static void PutByte(byte[] data, ref int dpos, byte n)
      {
      // write the byte
      data[dpos++] = n;
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">Byte value to write</param>
    public static void PutByte(FileStream f, byte n)
      {
      // context memory
      byte[] data = new byte[1];
      // Wraps the byte in a one-element array, since FileStream.Write takes an array.
      data[0] = n;
      // write to stream
      f.Write(data, 0, 1);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">16-bit integer value to write</param>
    public static void PutInt16(byte[] data, ref int dpos, Int16 n)
      {
      // byte array to memory-map the Int16 value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write the short integer
      data[dpos++] = the_bytes[0];
      // Bytes are stored in BitConverter order so GetInt16 reads back the same value.
      data[dpos++] = the_bytes[1];
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">16-bit integer value to write</param>
    public static void PutInt16(FileStream f, Int16 n)
      {
      // byte array to memory-map the Int16 value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write to stream
      f.Write(the_bytes, 0, 2);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">32-bit integer value to write</param>
    public static void PutInt32(byte[] data, ref int dpos, Int32 n)
      {
      // byte array to memory-map the Int32 value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write the int
      data[dpos++] = the_bytes[0];
      // The remaining bytes follow in the same order as BitConverter produced them.
      data[dpos++] = the_bytes[1];
      // The field is always four bytes wide.
      data[dpos++] = the_bytes[2];
      // After this dpos has advanced by exactly 4.
      data[dpos++] = the_bytes[3];
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">32-bit integer value to write</param>
    public static void PutInt32(FileStream f, Int32 n)
      {
      // byte array to memory-map the Int32 value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write to stream
      f.Write(the_bytes, 0, 4);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">64-bit integer value to write</param>
    public static void PutInt64(byte[] data, ref int dpos, Int64 n)
      {
      // byte array to memory-map the Int64 value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write the long integer
      data[dpos++] = the_bytes[0];
      // The remaining bytes follow in BitConverter order for GetInt64 to read back.
      data[dpos++] = the_bytes[1];
      // The field is always eight bytes wide.
      data[dpos++] = the_bytes[2];
      // Order must match GetInt64, which reads all eight bytes at once.
      data[dpos++] = the_bytes[3];
      // The upper four bytes follow the lower four.
      data[dpos++] = the_bytes[4];
      // Continues the eight-byte field.
      data[dpos++] = the_bytes[5];
      // Continues the eight-byte field.
      data[dpos++] = the_bytes[6];
      // After this dpos has advanced by exactly 8.
      data[dpos++] = the_bytes[7];
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">64-bit integer value to write</param>
    public static void PutInt64(FileStream f, Int64 n)
      {
      // byte array to memory-map the Int64 value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write to stream
      f.Write(the_bytes, 0, 8);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">Single single-precision floating-point value to write</param>
    public static void PutSingle(byte[] data, ref int dpos, Single n)
      {
      // byte array to memory-map the Single value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write the single single-precision floating-point
      data[dpos++] = the_bytes[0];
      // The remaining bytes follow in BitConverter order for GetSingle to read back.
      data[dpos++] = the_bytes[1];
      // The field is always four bytes wide.
      data[dpos++] = the_bytes[2];
      // After this dpos has advanced by exactly 4.
      data[dpos++] = the_bytes[3];
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">Single single-precision floating-point value to write</param>
    public static void PutSingle(FileStream f, Single n)
      {
      // byte array to memory-map the Single value
      byte[] the_bytes = BitConverter.GetBytes(n);
      // write to stream
      f.Write(the_bytes, 0, 4);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">Double double-precision floating-point value to write</param>
    public static void PutDouble(byte[] data, ref int dpos, Double n)
      {
      // byte array to memory-map the Double value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write the double double-precision floating-point
      data[dpos++] = the_bytes[0];
      // The remaining bytes follow in BitConverter order for GetDouble to read back.
      data[dpos++] = the_bytes[1];
      // The field is always eight bytes wide.
      data[dpos++] = the_bytes[2];
      // Continues the eight-byte field.
      data[dpos++] = the_bytes[3];
      // Continues the eight-byte field.
      data[dpos++] = the_bytes[4];
      // Continues the eight-byte field.
      data[dpos++] = the_bytes[5];
      // Continues the eight-byte field.
      data[dpos++] = the_bytes[6];
      // After this dpos has advanced by exactly 8.
      data[dpos++] = the_bytes[7];
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">Double double-precision floating-point value to write</param>
    public static void PutDouble(FileStream f, Double n)
      {
      // byte array to memory-map the Double value
      byte[] the_bytes = System.BitConverter.GetBytes(n);
      // write to stream
      f.Write(the_bytes, 0, 8);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">Decimal basic primitive value to write</param>
    public static void PutDecimal(byte[] data, ref int dpos, Decimal n)
      {
      // 4 separate 32-bit components
      int[] bits = decimal.GetBits(n);
      // save the decimal
      for (int i = 0; i < 4; i++)
    	  {
        // Four ints in GetBits order make a 16-byte field that GetDecimal reads back in the same
        // order.
        ByteStream.PutInt32(data, ref dpos, bits[i]);
      	}
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">Decimal basic primitive value to write</param>
    public static void PutDecimal(FileStream f, Decimal n)
      {
      // 4 separate 32-bit components
      int[] bits = decimal.GetBits(n);
      // save the decimal
      for (int i = 0; i < 4; i++)
    	  {
        // Same 16-byte layout as the array overload.
        ByteStream.PutInt32(f, bits[i]);
    	  }
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="dlen">Maximum text byte length</param>
    /// <param name="text">String object to write</param>
    public static void PutString(byte[] data, ref int dpos, int dlen, string text)
      {
      // minimize the string
      UTF8Encoding encoding = new UTF8Encoding();
      // The name is inverted: the loop repeats while this is true and ends once the text fits.
      bool complete = true;
      do
        {
        // Characters are dropped one at a time until the UTF-8 size fits: "héllo" is 6 bytes, so
        // with dlen 5 it is cut to "héll", which is 5 bytes.
        int len = encoding.GetByteCount(text);
        if (len > dlen)
    	    {
          // Cutting one UTF-16 unit can split a surrogate pair; the encoder then encodes the lone
          // half as a replacement sequence.
          text = text.Substring(0, text.Length - 1);
    	    }
        else
    	    {
          // The text is encoded once it fits, and the whole field is then written.
          byte[] text_b = encoding.GetBytes(text);
          // The whole dlen field is written, so stale bytes from an earlier record never remain.
          for (int n = 0; n < dlen; n++)
    	      {
            // Bytes after the text are zeroed; GetString strips these trailing zeros again.
            if (n < len)
    	        {
              // Text bytes go first, matching the start of the field read by GetString.
              data[dpos + n] = text_b[n];
    	        }
            else
    	        {
              // Zero padding is what GetString uses to find the text length.
              data[dpos + n] = 0;
    	        }
    	      }
          // Setting this false ends the loop after the field is written.
          complete = false;
      	  }
        } while (complete);
      // write the text
      // increment the running pointer
      dpos += dlen;
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="dlen">Maximum text byte length</param>
    /// <param name="text">String object to write</param>
    public static void PutString(FileStream f, int dlen, string text)
      {
      // context memory
      byte[] data = new byte[dlen];
      // write
      int dpos = 0;
      // The buffer is filled to the full dlen, so the stream always gets a fixed-width field.
      ByteStream.PutString(data, ref dpos, dlen, text);
      // Writing dlen bytes keeps the stream position in step with GetString(FileStream, dlen).
      f.Write(data, 0, dlen);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to write</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">DateTime object to write</param>
    public static void PutDateTime(byte[] data, ref int dpos, DateTime n)
      {
      // write the ticks
      ByteStream.PutInt64(data, ref dpos, n.Ticks);
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">DateTime object to write</param>
    public static void PutDateTime(FileStream f, DateTime n)
      {
      // write to stream
      ByteStream.PutInt64(f, n.Ticks);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="n">null-compare value to write</param>
    public static void PutBoolean(byte[] data, ref int dpos, bool n)
      {
      // write the byte
      data[dpos++] = (byte)((n == false) ? 0 : 0xFF);
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="n">null-compare value to write</param>
    public static void PutBoolean(FileStream f, bool n)
      {
      // context memory
      byte[] data = new byte[1];
      // True is written as 0xFF and false as 0; the readers treat any non-zero byte as true.
      data[0] = (byte)((n == false) ? 0 : 0xFF);
      // write to stream
      f.Write(data, 0, 1);
      }

    /// <summary>
    /// Write a byte array, increment the running pointer
    /// </summary>
    /// <param name="data">Byte array to read</param>
    /// <param name="dpos">Running pointer to the byte array</param>
    /// <param name="flen">Maximum byte length</param>
    /// <param name="file">File image byte array</param>
    public static void PutFile(byte[] data, ref int dpos, int flen, byte[] file)
      {
      // put file
      for (int n = 0; n < flen; n++)
	      {
        // Positions beyond the end of file are padded with zero.
        byte the_byte = 0;
        // A file longer than flen is truncated to flen bytes.
        if (n < file.Length)
          {
          // Bytes are copied in order from the start of file.
          the_byte = file[n];
          }
        // dpos advances by exactly flen however long file is.
        data[dpos++] = the_byte;
	      }
      }

    /// <summary>
    /// Write a file stream
    /// </summary>
    /// <param name="f">File stream</param>
    /// <param name="flen">Maximum byte length</param>
    /// <param name="file">File image byte array</param>
    public static void PutFile(FileStream f, int flen, byte[] file)
      {
      // context memory
      int n = flen;
      // The buffer has the full field width, so padding is written too.
      byte[] data = new byte[n];
      // write
      int dpos = 0;
      // Fills the buffer with the file bytes followed by zero padding.
      ByteStream.PutFile(data, ref dpos, flen, file);
      // Always writes flen bytes to keep records at fixed width.
      f.Write(data, 0, n);
      }

    /// <summary>
    /// Measure byte length of a String object as an UTF8 byte array
    /// </summary>
    /// <param name="text">String object to measure</param>
    /// <returns>byte length</returns>
    public static int Measure(string text)
      {
      // character measuring
      UTF8Encoding encoding = new UTF8Encoding();
      // Gives the byte count PutString needs to store the text without truncation.
      return encoding.GetByteCount(text);
      }

    }
  }

using System;
using System.IO;
using System.Text;

namespace Library
  {
  /// <summary>
  /// ResLoad class for loading of .NETRes resource files
  /// </summary>
  public class ResLoad
    {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ResLoad()
      {
      // Until a load succeeds, Date is tick 0, and Size and CRC are 0.
      the_date = new DateTime(0);
      the_size = 0;
      the_crc  = 0;
      }
      
    /// <summary>
    /// Accessor to date input from the file
    /// </summary>
    public DateTime Date
      {
      get
        {
        return the_date;
        }
      }
      
    /// <summary>
    /// Accessor to size input from the file
    /// </summary>
    public int Size
      {
      get
        {
        return the_size;
        }
      }
      
    /// <summary>
    /// Accessor to CRC input from the file
    /// </summary>
    public int CRC
      {
      get
        {
        return the_crc;
        }
      }
      
    /// <summary>
    /// Extract file to local file system
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <param name="fname">File name for storing required file</param>
    public void Extract(string rpath, string fname)
      {
      // file item
      ResLoad.ResFileItem fitem = LoadItem(rpath);
      // remember properties
      the_date = fitem.Date;
      // Size is the entry's SizeOut, which may differ from the stored size when the entry is
      // compressed.
      the_size = fitem.Size;
      // These properties describe the last successfully loaded item only.
      the_crc  = fitem.CRC;
      // extract file
      byte[] data = fitem.Data;
      // FileMode.Create overwrites an existing file at fname.
      FileStream f = new FileStream(fname, FileMode.Create, FileAccess.Write);
      // Data is the inflated content when the entry was compressed.
      f.Write(data, 0, data.Length);
      // The stream is closed explicitly; an exception during Write leaves it open until finalized.
      f.Close();
      }
      
    /// <summary>
    /// Whether file exists in resource chain
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <returns>true if file exists</returns>
    public bool Exists(string rpath)
      {
      // load file
      bool strue = TestPath(rpath);
      // Gives false rather than throwing for a missing link, a bad path or a compressed nested
      // archive.
      return strue;
      }

    /// <summary>
    /// Load file to byte[] object
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <returns>Byte array</returns>
    public byte[] LoadByte(string rpath)
      {
      // file item
      ResLoad.ResFileItem fitem = LoadItem(rpath);
      // remember properties
      the_date = fitem.Date;
      // Properties are updated only when LoadItem returns without throwing.
      the_size = fitem.Size;
      // The CRC is taken from the directory entry, not computed from the data.
      the_crc  = fitem.CRC;
      // load file
      byte[] data = fitem.Data;
      // The array is the one held by the item, not a copy.
      return data;
      }
      
    /// <summary>
    /// Load file to String object
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <returns>String object</returns>
    public string LoadString(string rpath)
      {
      // file item
      ResLoad.ResFileItem fitem = LoadItem(rpath);
      // remember properties
      the_date = fitem.Date;
      // Properties are set before decoding, so they describe this item even if decoding fails.
      the_size = fitem.Size;
      // The CRC is taken from the directory entry.
      the_crc  = fitem.CRC;
      // load file
      byte[] data = fitem.Data;
      // Same BOM handling as TextFile.Read.
      int n = data.Length;
      // Decoding follows the BOM check below.
      string text;
      // A new encoder with no BOM handling of its own, so the mark is removed by hand.
      UTF8Encoding encoder = new UTF8Encoding();
      // The bytes EF BB BF are the UTF-8 byte order mark.
      if ((n >= 3)&&(data[0] == 0xEF)&&(data[1] == 0xBB)&&(data[2] == 0xBF))
        {
        // The mark is skipped so it does not appear as the first character.
        text = encoder.GetString(data, 3, n-3); // with UTF-8 byte order mark
        }
      else
        {
        // Without a mark the whole buffer is decoded.
        text = encoder.GetString(data); // without UTF-8 byte order mark
        }
      // An empty item gives an empty string.
      return text;
      }

    /// <summary>
    /// Load file to XML document object
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <returns>XML document object</returns>
    public System.Xml.XmlDocument LoadXML(string rpath)
      {
      // file item
      ResLoad.ResFileItem fitem = LoadItem(rpath);
      // remember properties
      the_date = fitem.Date;
      // Properties are set before the XML is parsed.
      the_size = fitem.Size;
      // The CRC is taken from the directory entry.
      the_crc  = fitem.CRC;
      // extract file
      byte[] data = fitem.Data;
      // The data goes through a temporary file so XmlDocument.Load can read it from a path.
      string temp = System.IO.Path.GetTempFileName();
      // Create truncates the empty file made by GetTempFileName.
      FileStream f = new FileStream(temp, FileMode.Create, FileAccess.Write);
      // All bytes are written before the XML is parsed.
      f.Write(data, 0, data.Length);
      // Closing first lets Load open the file.
      f.Close();
      // load into XmlDocument object
      System.Xml.XmlDocument tmldoc = new System.Xml.XmlDocument();
      // With no resolver, external entities and DTDs are not fetched while loading.
      tmldoc.XmlResolver = null;
      // The temporary file is deleted even if Load throws.
      try
        {
        tmldoc.Load(temp);
        }
      finally
        {
        // clean up temp file
        System.IO.File.Delete(temp);
        }
      // return doc
      return tmldoc;
      }

    /// <summary>
    /// Load file to InitFile object
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <returns>InitFile object</returns>
    public InitFile LoadInitFile(string rpath)
      {
      // The text is loaded with the same BOM handling as LoadString.
      InitFile inif = new InitFile();
      // FileText receives the decoded text of the resource.
      inif.FileText(LoadString(rpath));
      // LoadString has already updated Date, Size and CRC.
      return inif;
      }
      
    /// <summary>
    /// Load file to Bitmap object
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <returns>Bitmap object</returns>
    public System.Drawing.Bitmap LoadImage(string rpath)
      {
      // Same result as LoadPicture.
      return LoadPicture(rpath);
      }
      
    /// <summary>
    /// Load file to Bitmap object
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <returns>Bitmap object</returns>
    public System.Drawing.Bitmap LoadPicture(string rpath)
      {
      // file item
      ResLoad.ResFileItem fitem = LoadItem(rpath);
      // remember properties
      the_date = fitem.Date;
      // Properties are set before the image is decoded.
      the_size = fitem.Size;
      // The CRC is taken from the directory entry.
      the_crc  = fitem.CRC;
      // extract file
      byte[] data = fitem.Data;
      // The image goes through a temporary file, since Picture.SafeLoad takes a path.
      string temp = System.IO.Path.GetTempFileName();
      // Create truncates the empty file made by GetTempFileName.
      FileStream f = new FileStream(temp, FileMode.Create, FileAccess.Write);
      // All bytes are written before loading.
      f.Write(data, 0, data.Length);
      // Closing first lets SafeLoad open the file.
      f.Close();
      // load into Bitmap object
      System.Drawing.Bitmap pict;
      try
        {
        pict = Picture.SafeLoad(temp);
        }
      finally
        {
        // clean up temp file
        System.IO.File.Delete(temp);
        }
      // return pict
      return pict;
      }

    /// <summary>
    /// Load file to System.Windows.Media.Imaging.BitmapImage object
    /// </summary>
    /// <param name="rpath">Resource file reference path</param>
    /// <returns>BitmapImage object</returns>
    public System.Windows.Media.Imaging.BitmapImage LoadWindowsImage(string rpath)
      {
      // file item
      ResLoad.ResFileItem fitem = LoadItem(rpath);
      // remember properties
      the_date = fitem.Date;
      // Properties are set before decoding.
      the_size = fitem.Size;
      // The CRC is taken from the directory entry.
      the_crc  = fitem.CRC;
      // load from memory stream
      byte[] data = fitem.Data;
      // The stream wraps the item's byte array directly.
      System.IO.MemoryStream memstr = new System.IO.MemoryStream(data);
      // load into BitmapImage object
      System.Windows.Media.Imaging.BitmapImage bitmapimage = new System.Windows.Media.Imaging.BitmapImage();
      // StreamSource may only be set between BeginInit and EndInit.
      bitmapimage.BeginInit();
      // The image is decoded from memory, so no temporary file is needed.
      bitmapimage.StreamSource = memstr;
      // Decoding happens here; bad data throws at this point.
      bitmapimage.EndInit();
      // Freezing makes the image read-only so it can be used from other threads.
      bitmapimage.Freeze();
      // return bimage
      return bitmapimage;
      }

    /// <summary>
    /// Walks the same '|' chain as LoadItem but returns false wherever LoadItem would throw, and
    /// never reads the final file's data.
    /// </summary>
    private bool TestPath(string rpath)
      {
      // file flag
      bool filetest = false;
      // link flag
      FileStream linkfp = null;
      // gathered link name
      byte chainp = 0;
      // Text is gathered one character at a time until a '|' or the end of the path.
      string linkname = string.Empty;
      // link file features
      int linkbeg  = 0;
      // Running offset of the current nested archive within the outer file.
      int linktest = 0;
      // parse loop
      int nposmax = rpath.Length;
      // The loop runs one step past the end so the last segment is handled with the end flag.
      for (int npos = 0; npos <= nposmax; npos++)
        {
        // Each character is either a separator or part of the current segment.
        if (npos < nposmax)
          {
          // Reads the next path character.
          char nposchar = rpath[npos];
          // '|' ends a segment, so it is never part of a name.
          if (nposchar == '|')
            {
            // Bit 0x01 means a segment is complete and must be resolved.
            chainp |= 0x01;
            }
          else
            {
            // Name characters are added before trimming.
            linkname += nposchar;
            }
          }
        else
          {
          // Bit 0x02 marks the final segment, the file being looked up.
          chainp |= (0x01|0x02);
          }
        // check cumulative name
        if (chainp != 0)
          {
          // trim name
          linkname = linkname.Trim();
          // verify length
          if (linkname.Length == 0)
            {
            // An empty segment, from "||" or a path ending in '|', stops the walk with false.
            break;
	          }
          // check file status
          if (linkfp == null)
            {
            // os file
            if ((!File.Exists(linkname))||((chainp & 0x02) != 0))
              {
              // The first segment must be an existing disk file and must not be the last; a path
              // with no '|' gives false.
              break;
	            }
            // open file for read
            linkfp = new FileStream(linkname, FileMode.Open, FileAccess.Read);
            // get linked resource bounds
            linkbeg = linktest + (int)(linkfp.Length);
            // increment running linktest by ResFile offset between this and next link
            linktest += ResFile.Test(linkfp);
	          }
          else
            {
            // step back from end of linked resource for directory count
            linkbeg -= 4;
            // The entry count is the last four bytes of the current archive's range.
            linkfp.Seek(linkbeg, SeekOrigin.Begin);
            // A corrupt count can move linkbeg outside the file, making Seek or Read throw instead
            // of returning false.
            int linkdlen = ByteStream.GetInt32(linkfp);
            // load links entries backwards
            linkbeg -= (linkdlen * ResFileDirEntry.Length);
            // The directory entries sit just before the count, in fixed-size records.
            linkfp.Seek(linkbeg, SeekOrigin.Begin);
            // set up for lookup
            string linktruename = ResFileDirName.Name(linkname);
            // Remains true if no directory entry matches the name.
            bool slotmiss = true;
            // The entries are scanned in order, adding up each SizeIn to find the matching data
            // offset.
            for (int linkplus = 0; linkplus < linkdlen; linkplus++)
              {
              // get file directory entry object
              ResFileDirEntry filedir = new ResFileDirEntry();
              // Each Read advances the stream by one directory entry.
              filedir.Read(linkfp);
              // check name via compare
              if (String.Compare(filedir.Name, linktruename, true) == 0)
                {
                // find resource file or directory
                linkfp.Seek(linktest, SeekOrigin.Begin);
                // check for completion (last)
	              if ((chainp & 0x02) != 0)
                  {
                  // emulate getting the file (as if we had)
                  filetest = true;
								  }
                else
                  {
                  // check if this is a stack of resources as nested files
                  if (filedir.Compress != 0)
                    {
                    // break to diagnostics and failure
                    break;
                    }
                  // get file bounds
                  linkbeg = linktest + filedir.SizeIn;
                  // increment running linktest by ResFile offset between this and next link
                  linktest += ResFile.Test(linkfp);
								  }
                // found slot
                slotmiss = false;
                // Match found: stop scanning the directory.
                break;
	              }
              // Entries are stored back to back, so each skipped entry's size moves the data
              // offset on.
              linktest += filedir.SizeIn;
              // try again
              }
            // A missing name stops the walk with false.
            if (slotmiss)
              {
              // break to diagnostics and failure
              break;
              }
	          }
          // Resetting here starts the next segment clean.
          chainp = 0;
          // The next segment's name starts empty.
          linkname = string.Empty;
	        }
        }
      // close link file
      if (linkfp != null)
        {
        // Closed on every path, including early breaks.
        linkfp.Close();
        }
      // return flag status
      return filetest;
      }
      
    /// <summary>
    /// Resolves a path such as "Outer.NETRes|Inner.NETRes|File.ext": the first segment is a disk
    /// file, each middle segment is an uncompressed archive inside the previous one, and the last
    /// is the file returned; throws on any failure.
    /// </summary>
    private ResFileItem LoadItem(string rpath)
      {
      // return file item
      ResLoad.ResFileItem fitem = null;
      // link flag
      FileStream linkfp = null;
      // gathered link name
      byte chainp = 0;
      // Text is gathered one character at a time until a '|' or the end of the path.
      string linkname = string.Empty;
      // link file features
      int linkbeg  = 0;
      // Running offset of the current nested archive within the outer file.
      int linktest = 0;
      // parse loop
      int nposmax = rpath.Length;
      // The loop runs one step past the end so the last segment is handled with the end flag.
      for (int npos = 0; npos <= nposmax; npos++)
        {
        // Each character is either a separator or part of the current segment.
        if (npos < nposmax)
          {
          // Reads the next path character.
          char nposchar = rpath[npos];
          // '|' ends a segment.
          if (nposchar == '|')
            {
            // Bit 0x01 means a segment is complete and must be resolved.
            chainp |= 0x01;
            }
          else
            {
            // Name characters are added before trimming.
            linkname += nposchar;
            }
          }
        else
          {
          // Bit 0x02 marks the final segment, the file being looked up.
          chainp |= (0x01|0x02);
          }
        // check cumulative name
        if (chainp != 0)
          {
          // trim name
          linkname = linkname.Trim();
          // verify length
          if (linkname.Length == 0)
            {
            // An empty segment, from "||" or a path ending in '|', is rejected.
            throw new System.Exception(@"Library.ResLoad - Invalid link");
	          }
          // check file status
          if (linkfp == null)
            {
            // os file
            if (File.Exists(linkname))
              {
              // A path naming only a disk file, with no '|', is rejected; this method reads only
              // from inside archives.
              if ((chainp & 0x02) != 0)
                {
                // Thrown before opening the file, so no stream is left open.
                throw new System.Exception(@"Library.ResLoad - Incomplete chain");
		            }
              // open file for read
              linkfp = new FileStream(linkname, FileMode.Open, FileAccess.Read);
              // get linked resource bounds
              linkbeg = linktest + (int)(linkfp.Length);
              // increment running linktest by ResFile offset between this and next link
	            linktest += ResFile.Test(linkfp);
              }
            else
              {
              // The first segment must exist on disk.
              throw new System.Exception(@"Library.ResLoad - Link """ + linkname + @""" not found");
              }
	          }
          else
            {
            // step back from end of linked resource for directory count
            linkbeg -= 4;
            // The entry count is the last four bytes of the current archive's range.
            linkfp.Seek(linkbeg, SeekOrigin.Begin);
            // The count gives how many fixed-size entries sit before it.
            int linkdlen = ByteStream.GetInt32(linkfp);
            // load links entries backwards
            linkbeg -= (linkdlen * ResFileDirEntry.Length);
            // The directory entries sit just before the count, in fixed-size records.
            linkfp.Seek(linkbeg, SeekOrigin.Begin);
            // set up for lookup
            string linktruename = ResFileDirName.Name(linkname);
            // Remains true if no directory entry matches the name.
            bool slotmiss = true;
            // The entries are scanned in order, adding up each SizeIn to find the matching data
            // offset.
            for (int linkplus = 0; linkplus < linkdlen; linkplus++)
              {
              // get file directory entry object
              ResFileDirEntry filedir = new ResFileDirEntry();
              // Each Read advances the stream by one directory entry.
              filedir.Read(linkfp);
              // check name via compare
              if (String.Compare(filedir.Name, linktruename, true) == 0)
                {
                // find resource file or directory
                linkfp.Seek(linktest, SeekOrigin.Begin);
                // check for completion (last)
	              if ((chainp & 0x02) != 0)
                  {
                  // get file
                  int filelen = filedir.SizeIn;
                  // SizeIn bytes are stored; when compressed this is less than the inflated size.
                  byte[] fileget = new byte[filelen];
                  // The Read return value is not checked, so a truncated archive leaves zero bytes
                  // at the end of the buffer.
                  linkfp.Read(fileget, 0, filelen);
                  // The stream is closed only here; exceptions thrown elsewhere leave it open
                  // until finalized.
                  linkfp.Close();
                  // inflate file only if last and compressed
                  byte[] filedata = fileget;
                  // Only the final file may be compressed; archives along the chain must be stored
                  // as is.
                  if (filedir.Compress != 0)
                    {
                    // The entry's compress code is passed to CompOut as a ResCompress value.
                    filedata = ResFile.CompOut((ResCompress)filedir.Compress, fileget);
                    }
                  // create return file item
                  fitem = new ResFileItem(filedir, filedata);
								  }
                else
                  {
                  // check if this is a stack of resources as nested files
                  if (filedir.Compress != 0)
                    {
                    // A compressed middle archive cannot be searched by offset, so it is rejected.
                    linkfp.Close();
                    throw new System.Exception(@"Library.ResLoad - Nested link """ + linkname + @""" cannot be compressed");
                    }
                  // get file bounds
                  linkbeg = linktest + filedir.SizeIn;
                  // increment running linktest by ResFile offset between this and next link
                  linktest += ResFile.Test(linkfp);
								  }
                // found slot
                slotmiss = false;
                // Match found: stop scanning the directory.
                break;
	              }
              // Entries are stored back to back, so each skipped entry's size moves the data
              // offset on.
              linktest += filedir.SizeIn;
              // try again
              }
            // A name missing from the directory is an error.
            if (slotmiss)
              {
              // The stream is closed before this is thrown.
              linkfp.Close();
              throw new System.Exception(@"Library.ResLoad - Link """ + linkname + @""" not found");
	            }
	          }
          // Resetting here starts the next segment clean.
          chainp = 0;
          // The next segment's name starts empty.
          linkname = string.Empty;
	        }
        }
      // return file item
      return fitem;
      }

    /// <summary>
    /// Class for getting file and directory entry from 'resource' file
    /// This file may be a .NETRes file or a native OS file
    /// </summary>
    protected class ResFileItem
      {
      /// <summary>
      /// An empty item has a default entry and no data.
      /// </summary>
      public ResFileItem()
        {
        // Default directory entry for an empty item.
        e = new ResFileDirEntry();
        // Data is empty, never null.
        d = new byte[0];
        }

      /// <summary>
      /// Holds the given entry and array without copying them.
      /// </summary>
      public ResFileItem(ResFileDirEntry e, byte[] d)
        {
        // The entry supplies Date, Size and CRC.
        this.e = e;
        // The array is returned as is by Data.
        this.d = d;
        }

      /// <summary>
      /// Taken from the directory entry.
      /// </summary>
      public DateTime Date
        {
        // Reads e.Date.
        get
          {
          // e must not be null.
          return e.Date;
          }
        }

      /// <summary>
      /// SizeOut is the size of the data after inflation.
      /// </summary>
      public int Size
        {
        // Reads e.SizeOut.
        get
          {
          // e must not be null.
          return e.SizeOut;
          }
        }

      /// <summary>
      /// The CRC recorded in the directory entry.
      /// </summary>
      public int CRC
        {
        // Reads e.CRC.
        get
          {
          // e must not be null.
          return e.CRC;
          }
        }

      /// <summary>
      /// The stored array, already inflated when the entry was compressed.
      /// </summary>
      public byte[] Data
        {
        // Returns d.
        get
          {
          // The array itself is returned, not a copy.
          return d;
          }
        }

      /// <summary>
      /// Public fields allow the entry to be replaced after construction.
      /// </summary>
      public ResFileDirEntry e;
      /// <summary>
      /// Public field holding the item's data.
      /// </summary>
      public byte[] d;
      }
      
    /// <summary>
    /// Date of the last successfully loaded item.
    /// </summary>
    DateTime the_date;
    /// <summary>
    /// Size of the last successfully loaded item.
    /// </summary>
    int the_size;
    /// <summary>
    /// CRC of the last successfully loaded item.
    /// </summary>
    int the_crc;
    }


  /// <summary>
  /// ResResolve static utility class
  /// </summary>
  public class ResResolve
    {
    /// <summary>
    /// Resolve file name from directory and file
    /// Usually, "r_file" will be of the form "*.ext" or "File.ext"
    /// </summary>
    /// <returns>Formatted and resolved file name</returns>
    public static string FileName
      (string r_path, string r_file,
        string f_name, string d_name, string d_ext)
      {
      // make return name
      string r_name = string.Empty;
      // default resource file extension
      string d_res = ".NETRes";
      // building delimiters
      string sep_path = string.Empty;
      // The platform separator, '\' on Windows.
      sep_path += System.IO.Path.DirectorySeparatorChar;
      // Chain separator used by ResLoad paths.
      string sep_file = string.Empty;
      // Same '|' that ResLoad splits on.
      sep_file += '|';
      // build default from defaults
      string[] d_rpath = new string[1];
      // d_name is used only when f_name is blank.
      d_rpath[0] = d_name;
      // A '|'-separated f_name gives one chain segment per part.
      if (f_name.Trim().Length > 0)
        {
        // Empty parts are kept and later give empty segments, which ResLoad rejects.
        d_rpath = f_name.Split(sep_file.ToCharArray());
	  	  }
      // start main process
      r_name += r_path.Trim();
      // A separator is added after r_path only when it is missing.
      if (!r_name.EndsWith(sep_path))
      	{
        r_name += sep_path;
	      }
      // A leading separator in the first segment replaces r_file, so the chain starts on disk
      // under r_path rather than inside r_file.
      if (d_rpath[0].Trim().StartsWith(sep_path))
        {
        // Only the separator is removed; the rest of the segment is joined onto r_path.
        d_rpath[0] = d_rpath[0].Trim().Substring(sep_path.Length);
	  	  }
      else
        {
        // r_file is the outer archive, for example "Data.NETRes".
        r_name += r_file.Trim();
        // The '|' after r_file starts the nested part of the chain.
        if (!r_name.EndsWith(sep_file))
    	    {
          // r_file needs a trailing '|' before the segments follow.
          r_name += sep_file;
	    	    }
	  	  }
      // extended file name
      int m = d_rpath.Length;
      // Middle segments become nested archives; the last one is the file.
      for (int n = 0; n < m; n++)
        {
        // Each segment is trimmed before joining.
        string d_rpath_n = d_rpath[n].Trim();
        // Only the last segment gets d_ext.
        if (n == m - 1)
	        {
          // The last segment names the file to load.
          r_name += d_rpath_n;
          // The extension is added only if missing; "a" with ".xml" gives "a.xml", and "a.xml" is
          // kept.
          if (!r_name.EndsWith(d_ext))
    	      {
            // d_ext is appended once.
            r_name += d_ext;
	    	      }
          }
        else
	        {
          // Middle segments name nested archives.
          r_name += d_rpath_n;
          // ".NETRes" is added only when missing, so "Sub" becomes "Sub.NETRes".
          if (!r_name.EndsWith(d_res))
    	      {
            // Appends the default archive extension.
            r_name += d_res;
	    	      }
          // Every middle segment is followed by '|'.
          r_name += sep_file;
	        }
        }
      // done
      return r_name;
      }
    }
  }

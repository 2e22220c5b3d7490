/*
 * Stores files as named resources in one archive file, laid out as a header, then each resource's
 * stored bytes back to back, then one fixed-size entry per resource, then a trailing 4-byte entry
 * count. ResFileDir finds the directory by working back from the end of the file. ResFile walks
 * the entries in order and sums each SizeIn from the header length to find where each resource's
 * bytes start. Insert and Delete rebuild the whole archive into a temporary file and replace the
 * original only after the new directory is written, while Extract reads in place. Each operation
 * reports through the optional Progress callback, and a true result from it aborts with an
 * exception.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using System.Net.NetworkInformation;
using System.IO;
using System.Xml.Serialization;
using Library;

namespace Library {
	public class ResFileDirName {
		/// <summary>
		/// Fixed byte width of a stored name. Name() shortens names to fit it, and each directory
		/// entry reserves exactly this many bytes for the name.
		/// </summary>
		public static int Length { get { int len = 12 * 2; return len; } }
		/// <summary>
		/// Drops any path before the last backslash, then removes one character at a time and
		/// appends "..." until the UTF-8 byte count fits. For a 30-character ASCII name, the loop
		/// ends after keeping 21 characters plus "...", which is 24 bytes. A name that already fits
		/// comes back unchanged.
		/// </summary>
		public static string Name(string i) {
			string s = i.Substring(i.LastIndexOf('\\') + 1);
			string name = s;
			int len = Length;
			UTF8Encoding Enc = new UTF8Encoding();
			for (; Enc.GetByteCount(name) > len; name = s, name += "...") {
				s = s.Substring(0, s.Length - 1);
			}
			return name;
		}
	}
	public class ResFileDirEntry {
		public DateTime Date;
		public byte Compress;
		public ResFileDirEntry() {
			dlen = Length;
			tlen = ResFileDirName.Length;
			Date = new DateTime(0);
		}
		private int dlen, tlen;
		private string text;
		/// <summary>
		/// Only the setter truncates. Read assigns text directly from the stored bytes.
		/// </summary>
		public string Name { get { return text; } set { text = ResFileDirName.Name(value); } }
		public int SizeOut, SizeIn, CRC;
		/// <summary>
		/// Must equal the bytes that Read and Write move per entry, here 24 + 8 + 8 + 4 + 1 = 45.
		/// ResFileDir.Read steps back count times this value from the trailing count to find the
		/// first entry.
		/// </summary>
		public static int Length { get { int len = ResFileDirName.Length + 2 * 4 + 2 * 4 + 4 + 1; return len; } }
		public void Read(FileStream f) {
			byte[] b = new byte[dlen];
			// A short read means the directory is truncated or misplaced, so the method throws
			// instead of returning a partly filled entry.
			if (f.Read(b, 0, dlen) == dlen) {
				int o = 0;
				text = ByteStream.GetString(b, ref o, tlen);
				Date = ByteStream.GetDateTime(b, ref o);
				SizeOut = ByteStream.GetInt32(b, ref o);
				SizeIn = ByteStream.GetInt32(b, ref o);
				CRC = ByteStream.GetInt32(b, ref o);
				Compress = ByteStream.GetByte(b, ref o);
			} else throw new Exception("Library.ResFileDirEntry - Cannot read resource file directory entry");
		}
		public void Write(FileStream f) {
			byte[] b = new byte[dlen];
			int o = 0;
			ByteStream.PutString(b, ref o, tlen, text);
			ByteStream.PutDateTime(b, ref o, Date);
			ByteStream.PutInt32(b, ref o, SizeOut);
			ByteStream.PutInt32(b, ref o, SizeIn);
			ByteStream.PutInt32(b, ref o, CRC);
			ByteStream.PutByte(b, ref o, Compress);
			f.Write(b, 0, dlen);
		}
		public string List() {
			string s = string.Empty;
			s += text.PadRight(tlen);
			// Ticks of 0 is the constructor's default and means no date was recorded. The
			// placeholder is padded to 19 characters, the width of the formatted date, so the
			// columns stay aligned.
			s += " " + ((Date.Ticks == 0) ? "Unknown            " : Date.ToString("MM/dd/yyyy HH:mm:ss"));
			s += " " + SizeOut.ToString().PadLeft(8);
			s += " " + ((ResCompress)Compress).ToString().PadLeft(10);
			if (Compress == (byte)ResCompress.None) {
				s += "       ";
			}
			else {
				// Space saved as a percentage, computed in long so that SizeIn * 100 cannot
				// overflow int. For example, SizeOut 1000 and SizeIn 250 give 100 - 25 = 75%.
				s += " (" + (100 - (long)SizeIn * 100 / SizeOut).ToString().PadLeft(3) + "%)";
			}
			s += " " + CRC.ToString("X").PadLeft(4, '0');
			return s;
		}
	}
	public class ResFileDir {
		public ArrayList Directory;
		public ResFileDir() {
			Directory = new ArrayList();
		}
		public void Read(FileStream f) {
			Directory.Clear();
			// The count occupies the last 4 bytes of the file, and the entries sit immediately
			// before it. With 3 entries, they start at Length - 4 - 3 * 45.
			long o = f.Length;
			o -= 4;
			f.Seek(o, SeekOrigin.Begin);
			int cnt = ByteStream.GetInt32(f);
			if (cnt != 0) {
				o -= cnt * ResFileDirEntry.Length;
				f.Seek(o, SeekOrigin.Begin);
				for (int i = 0; i < cnt; i++) {
					ResFileDirEntry p = new ResFileDirEntry();
					p.Read(f);
					Directory.Add(p);
				}
			}
		}
		public void Write(FileStream f) {
			int cnt = Directory.Count;
			if (cnt != 0) {
				for (int i = 0; i < cnt; i++) {
					ResFileDirEntry p = (ResFileDirEntry)Directory[i];
					p.Write(f);
				}
			}
			// The count is written after the entries even when it is zero, so Read always finds it
			// in the final 4 bytes. Make relies on this to produce a valid empty archive.
			ByteStream.PutInt32(f, cnt);
		}
	}
	public class ResFile {
		public ResFileProgress Progress;
		/// <summary>
		/// Header written first in every archive. Test(f) is called on each opened archive before
		/// its directory is read, and its Length is used as the offset of the first resource's
		/// bytes.
		/// </summary>
		protected class ResFileHead : FileHead {
			public ResFileHead() : base(".NETRes", 1, 0) { }
		}
		/// <summary>
		/// Creates an empty archive containing only the header and a zero entry count. Any existing
		/// file at fname is overwritten.
		/// </summary>
		public void Make(string fname) {
			FileStream f = new FileStream(fname, FileMode.Create, FileAccess.Write);
			ResFileHead hd = new ResFileHead();
			hd.Write(f);
			ResFileDir dir = new ResFileDir();
			dir.Write(f);
			f.Close();
		}
		public void Insert(string fname, string[] rname, ResCompress c) {
			if (Progress != null) {
				if (Progress(0)) {
					throw new Exception("Library.ResFile - Break {Cancel request}");
				}
			}
			if (File.Exists(fname)) {
				FileStream f = new FileStream(fname, FileMode.Open, FileAccess.Read);
				string temp_fname = null;
				FileStream temp = null;
				try {
				ResFileHead hd = new ResFileHead();
				hd.Test(f);
				ResFileDir dir = new ResFileDir();
				dir.Read(f);
				int
					rc = rname.Length,
					dc = dir.Directory.Count,
					i, j;
				bool[] rf = new bool[rc];
				// Duplicates are detected on the truncated, case-insensitive stored names. Two
				// paths that share a file name, or long names that agree in their first 21
				// characters, collide even though the full strings differ.
				for (i = 0; i < rc; i++) {
					for (j = 0; j < i; j++) {
						if (string.Compare(ResFileDirName.Name(rname[i]), ResFileDirName.Name(rname[j]), true) == 0) {
							throw new Exception("Library.ResFile - Duplicate name");
						}
					}
				}
				temp_fname = Path.GetTempFileName();
				temp = new FileStream(temp_fname, FileMode.Create, FileAccess.Write);
				hd.Write(temp);
				ResFileDir dirnew = new ResFileDir();
				// o tracks where the current existing entry's bytes begin in the old archive. It
				// starts just past the header.
				int p, o = hd.Length, ppo = 0, ppn = 0;
				for (i = 0; i < dc; i++) {
					// Each existing entry and each new name gets an equal slice of 0..100. With 3
					// entries and 2 names, the slices end at 20, 40, 60, 80 and 100.
					ppn = ((i + 1) * 100 / (dc + rc));
					ResFileProgressLink progresslink = new ResFileProgressLink(this.Progress, ppo, ppn);
					ResFileDirEntry d = (ResFileDirEntry)dir.Directory[i];
					p = -1;
					for (j = 0; j < rc; j++) {
						// Each requested name can match at most one entry, because rf marks it
						// used. If the archive holds two entries with the same stored name, only
						// the first is replaced.
						if (!rf[j] && (string.Compare(d.Name, ResFileDirName.Name(rname[j]), true) == 0)) {
							rf[j] = true;
							p = j;
							break;
						}
					}
					// An unrequested entry is copied byte for byte and keeps its old directory
					// record, including its CRC and compression flag.
					if (p == -1) {
						f.Seek(o, SeekOrigin.Begin);
						ResFileStream.Copy(f, temp, d.SizeIn, null, progresslink.ProgressLink);
						dirnew.Directory.Add(d);
					}
					else if (File.Exists(rname[p])) {
						ResFileDirEntry e = new ResFileDirEntry();
						ResIn(rname[p], e, progresslink, temp, c);
						dirnew.Directory.Add(e);
					}
					else throw new Exception("Library.ResFile - Resource \"" + rname[p] + "\" not found");
					// The offset advances by the old entry's stored size whether the entry was
					// copied or replaced, because it indexes the old file.
					o += d.SizeIn;
					if (Progress != null) {
						if (Progress(ppn)) {
							throw new Exception("Library.ResFile - Break {Cancel request}");
						}
					}
					ppo = ppn;
				}
				// Requested names that matched no existing entry are appended after all existing
				// entries.
				for (j = 0; j < rc; j++) {
					ppn = ((dc + j + 1) * 100 / (dc + rc));
					ResFileProgressLink progresslink = new ResFileProgressLink(this.Progress, ppo, ppn);
					if (!rf[j]) {
						if (File.Exists(rname[j])) {
							ResFileDirEntry d = new ResFileDirEntry();
							ResIn(rname[j], d, progresslink, temp, c);
							dirnew.Directory.Add(d);
						}
						else throw new Exception("Library.ResFile - Resource \"" + rname[j] + "\" not found");
					}
					if (Progress != null) {
						if (Progress(ppn)) {
							throw new Exception("Library.ResFile - Break {Cancel request}");
						}
					}
					ppo = ppn;
				}
				dirnew.Write(temp);
				}
				catch {
					if (temp != null) temp.Close();
					f.Close();
					if (temp_fname != null) File.Delete(temp_fname);
					throw;
				}
				temp.Close();
				f.Close();
				// The original is deleted and replaced only after the complete new archive,
				// directory included, has been written and closed.
				File.Delete(fname);
				File.Move(temp_fname, fname);
			}
			else throw new Exception("Library.ResFile - Resource file \"" + fname + "\" not found");
			if (Progress != null) {
				if (Progress(100)) {
					throw new Exception("Library.ResFile - Break {Cancel request}");
				}
			}
		}
		public void Delete(string fname, string[] rname) {
			if (Progress != null) {
				if (Progress(0)) {
					throw new Exception("Library.ResFile - Break {Cancel request}");
				}
			}
			if (File.Exists(fname)) {
				FileStream f = new FileStream(fname, FileMode.Open, FileAccess.Read);
				string temp_fname = null;
				FileStream temp = null;
				try {
				ResFileHead hd = new ResFileHead();
				hd.Test(f);
				ResFileDir dir = new ResFileDir();
				dir.Read(f);
				int
					rc = rname.Length,
					dc = dir.Directory.Count,
					i, j;
				bool[] rf = new bool[rc];
				for (i = 0; i < rc; i++) {
					for (j = 0; j < i; j++) {
						if (string.Compare(ResFileDirName.Name(rname[i]), ResFileDirName.Name(rname[j]), true) == 0) {
							throw new Exception("Library.ResFile - Duplicate name");
						}
					}
				}
				temp_fname = Path.GetTempFileName();
				temp = new FileStream(temp_fname, FileMode.Create, FileAccess.Write);
				hd.Write(temp);
				ResFileDir dirnew = new ResFileDir();
				int p, o = hd.Length, ppo = 0, ppn = 0;
				for (i = 0; i < dc; i++) {
					// Progress is divided only across existing entries, since deleting writes
					// nothing for the removed names.
					ppn = ((i + 1) * 100 / dc);
					ResFileProgressLink progresslink = new ResFileProgressLink(this.Progress, ppo, ppn);
					ResFileDirEntry d = (ResFileDirEntry)dir.Directory[i];
					p = -1;
					for (j = 0; j < rc; j++) {
						if (!rf[j] && (string.Compare(d.Name, ResFileDirName.Name(rname[j]), true) == 0)) {
							rf[j] = true;
							p = j;
							break;
						}
					}
					// A matched entry is neither copied nor added to the new directory, which is
					// how it is removed. The offset still advances past its bytes.
					if (p == -1) {
						f.Seek(o, SeekOrigin.Begin);
						ResFileStream.Copy(f, temp, d.SizeIn, null, progresslink.ProgressLink);
						dirnew.Directory.Add(d);
					}
					o += d.SizeIn;
					if (Progress != null) {
						if (Progress(ppn)) {
							throw new Exception("Library.ResFile - Break {Cancel request}");
						}
					}
					ppo = ppn;
				}
				// This check runs after the copy but before the directory is written. A name that
				// matched nothing lands in the catch block, which discards the temporary file and
				// leaves the archive unchanged.
				for (j = 0; j < rc; j++) {
					if (!rf[j]) {
						throw new Exception("Library.ResFile - Invalid resource \"" + rname[j] + "\"");
					}
				}
				dirnew.Write(temp);
				}
				catch {
					if (temp != null) temp.Close();
					f.Close();
					if (temp_fname != null) File.Delete(temp_fname);
					throw;
				}
				temp.Close();
				f.Close();
				File.Delete(fname);
				File.Move(temp_fname, fname);
			}
			else throw new Exception("Library.ResFile - Resource file \"" + fname + "\" not found");
			if (Progress != null) {
				if (Progress(100)) {
					throw new Exception("Library.ResFile - Break {Cancel request}");
				}
			}
		}
		public void Extract(string fname, string[] rname) {
			if (Progress != null) {
				if (Progress(0)) {
					throw new Exception("Library.ResFile - Break {Cancel request}");
				}
			}
			if (File.Exists(fname)) {
				FileStream f = new FileStream(fname, FileMode.Open, FileAccess.Read);
				try {
				ResFileHead hd = new ResFileHead();
				hd.Test(f);
				ResFileDir dir = new ResFileDir();
				dir.Read(f);
				int
					rc = rname.Length,
					dc = dir.Directory.Count,
					i, j;
				bool[] rf = new bool[rc];
				for (i = 0; i < rc; i++) {
					for (j = 0; j < i; j++) {
						if (string.Compare(ResFileDirName.Name(rname[i]), ResFileDirName.Name(rname[j]), true) == 0) {
							throw new Exception("Library.ResFile - Duplicate name");
						}
					}
				}
				int o = hd.Length, ppo = 0, ppn = 0;
				for (i = 0; i < dc; i++) {
					ppn = ((i + 1) * 100 / dc);
					ResFileProgressLink progresslink = new ResFileProgressLink(this.Progress, ppo, ppn);
					ResFileDirEntry d = (ResFileDirEntry)dir.Directory[i];
					for (j = 0; j < rc; j++) {
						if (!rf[j] && (string.Compare(d.Name, ResFileDirName.Name(rname[j]), true) == 0)) {
							rf[j] = true;
							f.Seek(o, SeekOrigin.Begin);
							// The resource is written to the path exactly as the caller gave it,
							// not to the stored name. The seek is needed because ResOut reads from
							// the current position.
							ResOut(rname[j], d, progresslink, f);
							break;
						}
					}
					o += d.SizeIn;
					if (Progress != null) {
						if (Progress(ppn)) {
							throw new Exception("Library.ResFile - Break {Cancel request}");
						}
					}
					ppo = ppn;
				}
				// Any resources already extracted before this check remain on disk when it throws.
				for (j = 0; j < rc; j++) {
					if (!rf[j]) {
						throw new Exception("Library.ResFile - Invalid resource \"" + rname[j] + "\"");
					}
				}
				}
				finally {
					f.Close();
				}
			}
			else throw new Exception("Library.ResFile - Resource file \"" + fname + "\" not found");
			if (Progress != null) {
				if (Progress(100)) {
					throw new Exception("Library.ResFile - Break {Cancel request}");
				}
			}
		}
		protected class ResFileStream {
			public static void Copy(FileStream f_in, FileStream f_out, int flen, CRC16 CRC, ResFileProgress Progress) {
				// Data is moved in blocks of at most 4 MiB. For example, a 10 MiB resource takes
				// three reads, of 4, 4 and 2 MiB.
				int BlockSize = 4 * 1024 * 1024;
				int len = flen;
				if (Progress != null) {
					if (Progress(0)) {
						throw new Exception("Library.ResFile - Break {Cancel request}");
					}
				}
				while (len > 0) {
					int BlockCount = Math.Min(len, BlockSize);
					byte[] b1 = new byte[BlockCount];
					f_in.Read(b1, 0, BlockCount);
					f_out.Write(b1, 0, BlockCount);
					if (CRC != null) {
						CRC.DoData(b1, BlockCount);
					}
					len -= BlockCount;
					if (Progress != null) {
						// The multiplication is done in long to avoid overflow on large sizes. A
						// zero flen never enters the loop, so this division never sees zero.
						int p = (int)(100L * (flen - len) / flen);
						if (Progress(p)) {
							throw new Exception("Library.ResFile - Break {Cancel request}");
						}
					}
				}
				if (Progress != null) {
					if (Progress(100)) {
						throw new Exception("Library.ResFile - Break {Cancel request}");
					}
				}
			}
		}
		/// <summary>
		/// Validates the header of an open archive and returns its length, which is the offset
		/// where resource data begins.
		/// </summary>
		public static int Test(FileStream f) {
			ResFileHead h = new ResFileHead();
			h.Test(f);
			return h.Length;
		}
		public static byte[] CompIn(ref ResCompress c, byte[] data) {
			byte[] r = data;
			// Empty input is returned unchanged and tagged None. Otherwise Auto resolves to LZW,
			// and the possibly changed type is passed back through ref for the caller to record.
			if (data.Length > 0) {
				if (c == ResCompress.Auto) {
					c = ResCompress.LZW;
				}
				switch (c) {
					case ResCompress.None: break;
					case ResCompress.LZW: r = CompLZW.CompIn(data); break;
					default: throw new Exception("Library.ResFile.CompIn - Unknown compression type");
				}
				if (r.Length == data.Length) c = ResCompress.None;
			}
			else c = ResCompress.None;
			return r;
		}
		public static byte[] CompOut(ResCompress c, byte[] data) {
			byte[] r = data;
			if (data.Length > 0) {
				// Only LZW can be decoded here, and any other value throws. ResOut calls this
				// method only when the stored flag is not None.
				switch (c) {
					case ResCompress.LZW: r = CompLZW.CompOut(data); break;
					default: throw new Exception("Library.ResFile.CompIn - Unknown compression type");
				}
			}
			return r;
		}
		protected class ResFileProgressLink {
			private int PercentFrom;
			private int PercentTo;
			private ResFileProgress Progress;
			public ResFileProgressLink(ResFileProgress Progress, int PercentFrom, int PercentTo) {
				this.Progress = Progress;
				this.PercentFrom = PercentFrom;
				this.PercentTo = PercentTo;
			}
			/// <summary>
			/// Maps a child percentage into the slice PercentFrom..PercentTo of the outer progress.
			/// For a slice from 20 to 40, a child value of 50 reports 20 + 20 * 50 / 100 = 30. The
			/// values 0 and 100 are ignored because the outer loop reports the slice boundaries
			/// itself.
			/// </summary>
			public bool ProgressLink(int Percent) {
				switch (Percent) {
					case 0:
					case 100:
						break;
					default:
						if (Progress != null) {
							int pt = PercentFrom + (PercentTo - PercentFrom) * Percent / 100;
							if (Progress(pt)) {
								throw new Exception("Library.ResFile - Break {Cancel request}");
							}
						}
						break;
				}
				// Always returns false. Cancellation is carried by the exception above, so callers
				// such as Copy never see a true result from this method.
				return false;
			}
		}
		/// <summary>
		/// Fills entry e from the file at rname and appends its stored bytes at the current
		/// position of f_out. The CRC always covers the uncompressed bytes, so ResOut can check the
		/// restored output.
		/// </summary>
		private void ResIn(string rname, ResFileDirEntry e, ResFileProgressLink p_link, FileStream f_out, ResCompress c) {
			FileStream f = new FileStream(rname, FileMode.Open, FileAccess.Read);
			e.Name = rname;
			e.Date = File.GetLastWriteTime(rname);
			CRC16 CRC = new CRC16();
			CRC.Start();
			e.SizeOut = (int)f.Length;
			// The compressing path reads the whole file into memory, because CompIn works on a
			// complete byte array. The uncompressed path streams it in blocks.
			if (c != ResCompress.None) {
				p_link.ProgressLink(0);
				int
					len_out = e.SizeOut;
				byte[]
					data_out = new byte[len_out];
				f.Read(data_out, 0, len_out);
				p_link.ProgressLink(25);
				CRC.DoData(data_out, len_out);
				p_link.ProgressLink(50);
				byte[] data_in = ResFile.CompIn(ref c, data_out);
				int len_in = data_in.Length;
				p_link.ProgressLink(75);
				f_out.Write(data_in, 0, len_in);
				e.SizeIn = len_in;
				p_link.ProgressLink(100);
			}
			else {
				e.SizeIn = e.SizeOut;
				ResFileStream.Copy(f, f_out, e.SizeIn, CRC, p_link.ProgressLink);
			}
			CRC.Stop();
			e.CRC = CRC.CRC;
			// Records c after CompIn has possibly changed it, so Auto is never stored, and empty
			// files are stored as None.
			e.Compress = (byte)c;
			f.Close();
		}
		/// <summary>
		/// Restores one resource from the current position of f_in into a new file at rname. It
		/// recomputes the CRC over the restored bytes and compares it with the value stored in the
		/// entry.
		/// </summary>
		private void ResOut(string rname, ResFileDirEntry e, ResFileProgressLink p_link, FileStream f_in) {
			FileStream f = new FileStream(rname, FileMode.Create, FileAccess.Write);
			CRC16 CRC = new CRC16();
			CRC.Start();
			try {
			if (e.Compress != (byte)ResCompress.None) {
				p_link.ProgressLink(0);
				int
					len_in = e.SizeIn;
				byte[]
					data_in = new byte[len_in];
				f_in.Read(data_in, 0, len_in);
				p_link.ProgressLink(25);
				byte[] data_out = ResFile.CompOut((ResCompress)e.Compress, data_in);
				int len_out = data_out.Length;
				p_link.ProgressLink(50);
				f.Write(data_out, 0, len_out);
				p_link.ProgressLink(75);
				CRC.DoData(data_out, len_out);
				p_link.ProgressLink(100);
			}
			else {
				ResFileStream.Copy(f_in, f, e.SizeIn, CRC, p_link.ProgressLink);
			}
			CRC.Stop();
			}
			finally {
				f.Close();
			}
			// The comparison happens after the output file is closed, so on a mismatch the written
			// file stays on disk and the exception names it.
			if (CRC.CRC != e.CRC) {
				throw new Exception("Library.ResFile - CRC failure for resource \"" + rname + "\"");
			}
			// All three timestamps are set to the stored date. For an entry with no recorded date,
			// this is the DateTime of 0 ticks.
			File.SetCreationTime(rname, e.Date);
			File.SetLastWriteTime(rname, e.Date);
			File.SetLastAccessTime(rname, e.Date);
		}
		/// <summary>
		/// Validates the header, then reads the directory. Read seeks from the end of the file, so
		/// the position left by the header check does not matter.
		/// </summary>
		public ResFileDir GetDir(string fname) {
			ResFileDir r = new ResFileDir();
			if (File.Exists(fname)) {
				FileStream f = new FileStream(fname, FileMode.Open, FileAccess.Read);
				ResFileHead hd = new ResFileHead();
				hd.Test(f);
				r.Read(f);
				f.Close();
			}
			else throw new Exception("Library.ResFile - Resource file \"" + fname + "\" not found");
			return r;
		}
	}
	public class ProxyParamMachine {
		public ProxyParamMachine() {
			Reset();
		}
		public void Reset() {
		}
		public void Read() {
		}
		public void Write() {
		}
		public void Setup(ManagerSoap Soap) {
		}
	}
}

/*
 * Holds an RTF-style document as a byte buffer, rewrites it through several passes and finally
 * draws it on a Canvas. FileRead loads the bytes, from a plain file or through ResLoad when the
 * name contains '|'. It then strips CR and LF, copies document properties into a TemplateInfo and
 * removes \info groups. DoSub, DoLogic, DoTable and DoRef each build an expanded copy of the
 * buffer from the token table, the table rows or tags found in this or other templates. ToCanvas
 * interprets the control words, brace groups and text of the result as text, paragraph, page and
 * shape calls. Every pass reads and replaces the shared Data field, so each one sees the output of
 * the passes run before it.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using Library;

namespace Library
{
	/// <summary>
	/// The marker strings are public and default to the $# forms set in Reset; every pass matches
	/// them byte for byte and case-sensitively against the buffer.
	/// </summary>
	public class Template
	{
		/// <summary>
		/// LogicIf, LogicElse and LogicEnd bracket conditional text for DoLogic.
		/// </summary>
		public string LogicIf;
		public string LogicElse;
		public string LogicEnd;
		/// <summary>
		/// TableStart and TableStop bracket a table for DoTable; EntryStart and EntryStop bracket
		/// the row inside it that is repeated once per table entry.
		/// </summary>
		public string TableStart;
		public string TableStop;
		public string EntryStart;
		public string EntryStop;
		/// <summary>
		/// DoTable uses this character twice: it splits each table entry into fields, and when it
		/// is followed by digits in the row text it marks where a field goes.
		/// </summary>
		public char ItemNumber;
		/// <summary>
		/// TagStart and TagStop bracket a named block that GetTag extracts; RefStart and RefStop
		/// mark a place where DoRef inserts such a block.
		/// </summary>
		public string TagStart;
		public string TagStop;
		public string RefStart;
		public string RefStop;
		/// <summary>
		/// Growth step in bytes for the output buffers of DoSub and DoTable and for BufferBump;
		/// Reset leaves it unchanged.
		/// </summary>
		private int Bump;
		/// <summary>
		/// Page width and height in twips, used by ToCanvas as the starting page size; FileRead
		/// overwrites them from \paperw and \paperh.
		/// </summary>
		private int PageXSize;
		private int PageYSize;
		/// <summary>
		/// Maps token text to its replacement; DoSub replaces the keys in the buffer, and DoLogic
		/// counts any key with a non-null value as true.
		/// </summary>
		private Hashtable Token;
		/// <summary>
		/// Row strings for DoTable in insertion order, one for each '|' separated piece passed to
		/// TableEntry.
		/// </summary>
		private ArrayList Table;
		/// <summary>
		/// The working document; each rewriting pass builds a new array and assigns it here.
		/// </summary>
		private byte[] Data;
		/// <summary>
		/// Bump and both collections must exist before Reset runs, because Reset clears the
		/// collections.
		/// </summary>
		public Template()
		{
			Bump = 16384;
			Token = new Hashtable();
			Table = new ArrayList();
			Reset();
		}
		/// <summary>
		/// Returns the object to its freshly built state: no tokens, no rows, an empty buffer, the
		/// default markers and a page of 12240 by 15840 twips.
		/// </summary>
		public void Reset()
		{
			Token.Clear();
			Table.Clear();
			Data = new byte[0];
			LogicIf = "$#if";
			LogicElse = "$#else";
			LogicEnd = "$#endif";
			TableStart = "$#table";
			TableStop = "$#endtable";
			EntryStart = "$#entry";
			EntryStop = "$#endentry";
			ItemNumber = '~';
			TagStart = "$#tag";
			TagStop = "$#endtag";
			RefStart = "$#ref";
			RefStop = "$#endref";
			PageXSize = 12240;
			PageYSize = 15840;
		}
		// Load template from file
		public TemplateInfo FileRead(string fname)
		{
			// Properties that are absent from the file keep whatever values the TemplateInfo
			// constructor gives them.
			TemplateInfo result = new TemplateInfo();
			FileStream f;
			// A '|' in the name selects ResLoad.LoadByte instead of the file system; DoRef depends
			// on this when it builds names for templates in sub-directories.
			if (fname.IndexOf('|') == -1)
			{
				// A missing plain file throws an exception rather than leaving Data as it was.
				if (File.Exists(fname))
				{
					f = new FileStream(fname, FileMode.Open, FileAccess.Read);
					Data = new byte[(int)f.Length];
					f.Read(Data, 0, Data.Length);
					f.Close();
				}
				else throw new Exception("Library.Template - File \"" + fname + "\" not found");
			}
			else
			{
				ResLoad rp = new ResLoad();
				Data = rp.LoadByte(fname);
			}
			// Removing CR and LF first means neither the property scan nor any later pass ever
			// sees a line break, so a value split across lines is read as one.
			KillTrash();
			// Property words looked for after each backslash; \creatim and \revtim match but have
			// no case in the switch, so the scan only steps over their names.
			ArrayList keys = new ArrayList();
			keys.Add("title");
			keys.Add("author");
			keys.Add("company");
			keys.Add("doccomm");
			keys.Add("creatim");
			keys.Add("revtim");
			keys.Add("version");
			keys.Add("nofpages");
			keys.Add("nofwords");
			keys.Add("nofchars");
			keys.Add("paperw");
			keys.Add("paperh");
			int pos = 0;
			while (pos < Data.Length)
			{
				// Every key is tried at each backslash. TestForTag needs the key to be the whole
				// control word, so \title does not match \titlepg. The first key that matches is
				// parsed and the key loop ends.
				if (Data[pos++] == '\\')
				{
					for (int l = keys.Count, k = 0; k < l; k++)
					{
						string key = (string)keys[k];
						if (TestForTag(Data, pos, key))
						{
							// pos now lies just past the key name; GetText or GetNumber read the
							// value from there and leave pos on the byte that stopped them.
							pos += key.Length;
							switch (key)
							{
								case "title": result.Title = GetText(Data, ref pos); break;
								case "author": result.Author = GetText(Data, ref pos); break;
								case "company": result.Company = GetText(Data, ref pos); break;
								// If Comments.TextIn throws, its message is stored under "Error"
								// in Comments and the load continues.
								case "doccomm": try { result.Comments.TextIn(GetText(Data, ref pos)); } catch (Exception e) { result.Comments["Error"] = e.Message; } break;
								case "version": result.Revision = GetNumber(Data, ref pos); break;
								case "nofpages": result.NumPages = GetNumber(Data, ref pos); break;
								case "nofwords": result.NumWords = GetNumber(Data, ref pos); break;
								case "nofchars": result.NumChars = GetNumber(Data, ref pos); break;
								// The paper size also sets this template's own page size, so
								// ToCanvas starts with the dimensions given in the file.
								case "paperw": result.PageXSize = GetNumber(Data, ref pos); PageXSize = result.PageXSize; break;
								case "paperh": result.PageYSize = GetNumber(Data, ref pos); PageYSize = result.PageYSize; break;
							}
							break;
						}
					}
				}
			}
			// Properties are read before KillInfo removes the \info groups, so any values that lie
			// inside those groups are captured first.
			KillInfo();
			return result;
		}
		// Save template to file
		public void FileWrite(string fname)
		{
			// FileMode.Create truncates an existing file; the buffer is written exactly as the
			// last pass left it.
			FileStream f = new FileStream(fname, FileMode.Create, FileAccess.Write);
			f.Write(Data, 0, Data.Length);
			f.Close();
		}
		// Clear token substitutions
		public void SubClear()
		{
			Token.Clear();
		}
		// Put token substitution
		public void SubToken(string tkey)
		{
			// Stores an empty value: DoSub then deletes the key text, and DoLogic still counts the
			// token as set.
			SubToken(tkey, string.Empty);
		}
		// Put token substitution
		public void SubToken(string tkey, string tdata)
		{
			Token[tkey] = tdata;
		}
		// Does token exist in table?
		public bool HasToken(string tkey)
		{
			// True only when the stored value is non-null; the Hashtable indexer returns null for
			// a key that is absent.
			bool result = false;
			if (Token[tkey] != null) result = true;
			return result;
		}
		// Get a token value
		public string GetToken(string tkey)
		{
			// Returns null when the key is absent.
			return (string)Token[tkey];
		}
		// Delete token substitution
		public void DropToken(string tkey)
		{
			// Removing a key that is absent does nothing.
			Token.Remove(tkey);
		}
		// Substitute tokens in template
		public void DoSub()
		{
			// At each buffer position every token key is tried and the longest match wins, so with
			// keys "$N" and "$NAME" the text "$NAMES" matches "$NAME". Replacements go to temp
			// while reading continues after the key in Data, so a replacement value is never
			// itself searched for tokens.
			IDictionaryEnumerator de = Token.GetEnumerator();
			// The buffer starts with Bump bytes of headroom; BufferBump enlarges it whenever a
			// write would run past the end.
			byte[] temp = new byte[Data.Length + Bump];
			int tpos = 0;
			int dpos = 0;
			while (dpos < Data.Length)
			{
				string firstkey = string.Empty;
				string firstdata = string.Empty;
				// Check for token
				de.Reset();
				// The length test runs first, so once a long key is held, shorter keys skip the
				// byte comparison.
				while (de.MoveNext())
				{
					string testkey = (string)de.Key;
					if (testkey.Length > firstkey.Length && TestForString(Data, dpos, testkey))
					{
						firstkey = testkey;
						firstdata = (string)de.Value;
					}
				}
				if (firstkey.Length == 0)
				{
					// move byte
					temp = BufferBump(temp, tpos, 1);
					temp[tpos++] = Data[dpos++];
				}
				else
				{
					// substitute data [add buffer]
					temp = BufferBump(temp, tpos, firstdata.Length);
					StringOut(temp, ref tpos, firstdata);
					dpos += firstkey.Length;
				}
			}
			// Trims temp to the bytes actually written.
			Data = BufferNew(temp, tpos);
		}
		// Resolve logic statements
		public void DoLogic()
		{
			// ContentIn copies bytes and ContentOut copies or drops them, so the output can never
			// be longer than the input and a buffer of the input's size is enough. Text after
			// "$#if name" is kept up to $#else or $#endif when the token table holds a non-null
			// value for name; otherwise the text after $#else is kept instead.
			byte[] temp = new byte[Data.Length];
			int tlen = 0;
			int dpos = 0;
			ContentIn(Data, ref dpos, temp, ref tlen);
			Data = BufferNew(temp, tlen);
		}
		// Clear table entries
		public void TableClear()
		{
			Table.Clear();
		}
		// Add table entries
		public void TableEntry(string entry)
		{
			// Each '|' separated piece becomes a row, so "Smith~42|Jones~7" adds two rows whose
			// fields DoTable later splits on ItemNumber.
			string[] entries = entry.Split('|');
			for (int i = 0; i < entries.Length; i++) Table.Add(entries[i]);
		}
		// Expand the table named caption: "$#table caption head $#entry row $#endentry foot
		// $#endtable" becomes head, the row once per table entry with ~1, ~2... replaced by the
		// entry's ItemNumber separated fields, then foot. Other tables are left as they are.
		public void DoTable(string caption)
		{
			byte[] temp = new byte[Data.Length + Bump];
			int tpos = 0;
			int dpos = 0;
			while (dpos < Data.Length)
			{
				if (TestForString(Data, dpos, TableStart))
				{
					// head steps past the marker, the caption name and one space after the name,
					// so that separating space is not copied into the output.
					int head = dpos + TableStart.Length;
					string name = StringIn(Data, ref head);
					if (head < Data.Length && Data[head] == ' ') head++;
					// The three markers are searched in order, each from the one found before it.
					// If any of them is missing, stop stays -1 and the table marker is copied as
					// plain bytes, the same as a table with a different name.
					int entry = FindString(Data, head, EntryStart);
					int entry_stop = entry < 0 ? -1 : FindString(Data, entry, EntryStop);
					int stop = entry_stop < 0 ? -1 : FindString(Data, entry_stop, TableStop);
					// The caption comparison ignores case.
					if (stop >= 0 && string.Compare(name, caption, true) == 0)
					{
						// The head text is [head, entry), the row text is [row, entry_stop) and
						// the foot text is [foot, stop).
						int row = entry + EntryStart.Length;
						int foot = entry_stop + EntryStop.Length;
						temp = BytesOut(temp, ref tpos, Data, head, entry);
						// With no rows in Table, only the head and foot are written.
						foreach (string item in Table)
						{
							string[] fields = item.Split(ItemNumber);
							for (int p = row; p < entry_stop; p++)
							{
								// A field reference is ItemNumber followed by at least one digit
								// and not preceded by a backslash; the backslash test keeps the
								// RTF \~ control symbol intact. Data[p - 1] always lies inside the
								// buffer because row is past EntryStart.
								if (Data[p] == ItemNumber && Data[p - 1] != '\\' && p + 1 < entry_stop && IsNumeric(Data[p + 1]))
								{
									// All the digits that follow form the field number, so ~12
									// names field 12, and a number of 0 or past the entry's last
									// field inserts nothing. For example, entry "Smith~42" with
									// row "~1 is ~2" gives "Smith is 42".
									int n = 0;
									while (p + 1 < entry_stop && IsNumeric(Data[p + 1])) n = n * 10 + (Data[++p] - '0');
									string field = n >= 1 && n <= fields.Length ? fields[n - 1] : string.Empty;
									temp = BufferBump(temp, tpos, field.Length);
									StringOut(temp, ref tpos, field);
								}
								else
								{
									temp = BufferBump(temp, tpos, 1);
									temp[tpos++] = Data[p];
								}
							}
						}
						temp = BytesOut(temp, ref tpos, Data, foot, stop);
						// Scanning resumes after $#endtable; the expanded rows are in temp, so
						// they are not searched for further tables.
						dpos = stop + TableStop.Length;
						continue;
					}
				}
				temp = BufferBump(temp, tpos, 1);
				temp[tpos++] = Data[dpos++];
			}
			Data = BufferNew(temp, tpos);
		}
		// Get a tag from the template
		public byte[] GetTag(string tag)
		{
			// Returns null when no tag with this name, compared ignoring case, exists. A tag
			// marker with an empty or different name is stepped over and the search continues.
			byte[] data = null;
			int pos = 0;
			while (pos < Data.Length)
			{
				if (TestForString(Data, pos, TagStart))
				{
					pos += TagStart.Length;
					string tagtest = StringIn(Data, ref pos);
					if (tagtest.Length > 0 && string.Compare(tagtest, tag, true) == 0)
					{
						// Tag found, find length
						int tsrc = pos;
						// tdp measures the body from tsrc up to its matching $#endtag. Nested
						// $#tag/$#endtag pairs are counted, so an inner close does not end the
						// body, and the nested markers stay inside it. Without a matching close
						// the body runs to the end of the buffer.
						int tdp = 0;
						// depth is the number of '{' minus the number of '}' in the body, not
						// counting the bytes of the markers.
						int depth = 0;
						int nested = 0;
						while (tsrc + tdp < Data.Length)
						{
							if (TestForString(Data, tsrc + tdp, TagStart))
							{
								tdp += TagStart.Length;
								nested++;
							}
							else if (TestForString(Data, tsrc + tdp, TagStop))
							{
								if (nested == 0) break;
								nested--;
								tdp += TagStop.Length;
							}
							else
							{
								byte test = Data[tsrc + tdp];
								if (test == '{') depth++;
								if (test == '}') depth--;
								tdp++;
							}
						}
						// Make data buffer, add balancing open '{'
						int dp = 0;
						// The copy is padded until its braces balance: a body "\b x}" has depth -1
						// and becomes "{\b x}", while a depth of 2 appends "}}".
						int dm = depth;
						if (dm < 0) dm *= -1; // ABS()
						data = new byte[tdp + dm];
						if (depth < 0) for (int i = 0; i < dm; i++) data[dp++] = (byte)'{';
						for (int i = 0; i < tdp; i++) data[dp++] = Data[tsrc + i];
						// close tag '}' (if needed)
						if (depth > 0) for (int i = 0; i < dm; i++) data[dp++] = (byte)'}';
						break;
					}
					// pos is already past the marker and the name, so the pos++ below is skipped.
					continue;
				}
				pos++;
			}
			return data;
		}
		// Substitute in other refs contents
		public void DoRef(ArrayList temp_list, string rpath)
		{
			// Replaces each span from $#ref target to its $#endref. The target is a tag name in
			// this template, file|tag for a tag in a template under rpath, or dir|...|file|tag.
			// The span becomes the tag's bytes followed by the control words kept from the span's
			// body. When no data is found the span stays as it is and scanning continues after it.
			int pos = 0;
			while (pos < Data.Length)
			{
				if (TestForString(Data, pos, RefStart))
				{
					int start = pos;
					start += RefStart.Length;
					string target = StringIn(Data, ref start);
					// find ref finish returning data
					ArrayList stack = new ArrayList();
					// dat collects the body's control words (except \page) that lie outside groups
					// opened and closed within the body, so formatting they set still applies
					// after the inserted tag. stack holds the length of dat at each '{' so that
					// the matching '}' can cut the whole group back out.
					string cmd = string.Empty;
					string num = string.Empty;
					string spc = string.Empty;
					string dat = string.Empty;
					int nested = 0;
					// The scan stops after the $#endref that matches this $#ref, counting nested
					// ref pairs, and leaves start pointing just past it.
					while (start < Data.Length)
					{
						if (TestForString(Data, start, RefStart))
						{
							// nested
							start += RefStart.Length;
							// A nested ref's target name is read and thrown away.
							StringIn(Data, ref start);
							nested++;
						}
						else if (TestForString(Data, start, RefStop))
						{
							// done
							start += RefStop.Length;
							if (nested == 0) break;
							nested--;
						}
						else
						{
							// test byte
							byte test = (byte)Data[start];
							bool done = false;
							// cmd.Length drives the reader: 0 means no control word is open, 1
							// means only the backslash has been seen, and more means a word is
							// being read along with its optional number and one trailing space.
							switch (cmd.Length)
							{
								case 0:
									// empty
									done = true;
									break;
								// After a lone backslash, a letter starts a control word; any
								// other byte is a control symbol, which is dropped together with
								// the backslash.
								case 1:
									// none or one
									if (IsAlpha(test)) cmd += (char)test;
									else cmd = string.Empty;
									break;
								// A word ends at the byte after its trailing space, at a letter
								// after digits, at a second '-', or at any other byte; "\fs24 x"
								// ends when 'x' arrives. That ending byte is then handled by the
								// single-byte step in the same iteration.
								default:
									// more than one
									if (spc.Length > 0)
									{
										// space terminate
										done = true;
									}
									else if (IsAlpha(test))
									{
										if (num.Length > 0)
										{
											// alpha after number, terminate
											done = true;
										}
										else
										{
											// alpha after alpha, start new
											cmd += (char)test;
										}
									}
									else if (IsNumeric(test))
									{
										// number required after alpha
										num += (char)test;
									}
									else if (test == '-')
									{
										// sign terminates number
										if (num.Length > 0)
										{
											// second hypen start new
											done = true;
										}
										else
										{
											// first hypen start new
											num += (char)test;
										}
									}
									else if (test == ' ')
									{
										// space used to terminate command
										spc += (char)test;
									}
									else
									{
										// all other bytes terminate
										done = true;
									}
									break;
							}
							// cmd, num and spc are cleared together so the next byte starts
							// afresh; an empty cmd adds nothing to dat.
							if (done)
							{
								// proccess command
								if (string.Compare(cmd, @"\page", false) != 0) dat += cmd + num + spc;
								cmd = string.Empty;
								num = string.Empty;
								spc = string.Empty;
							}
							// This handles the byte that ended a word, or any byte when no word is
							// open. A backslash opens the next word and braces are recorded; every
							// other byte, body text included, is discarded.
							if (done)
							{
								// Single byte process
								if (test == '\\')
								{
									// Direct substitution
									cmd += (char)test;
								}
								else if (test == '{')
								{
									// Grouping nested
									stack.Add(dat.Length);
									dat += (char)test;
								}
								else if (test == '}')
								{
									// Grouping ending
									dat += (char)test;
									// A '}' with no matching '{' in the body stays in dat, so
									// braces that close groups opened before the ref are kept.
									if (stack.Count > 0)
									{
										int size = stack.Count - 1;
										int depth = (int)stack[size];
										// Cutting dat back to the saved length removes the group's
										// '{', everything collected inside it and this '}'.
										dat = dat.Substring(0, depth);
										stack.RemoveAt(size);
									}
								}
							}
							start++;
						}
					}
					// Do substitution
					byte[] sub_data = null;
					// An empty target leaves sub_data null, so the span is kept.
					if (target.Length > 0)
					{
						string[] path = target.Split('|');
						switch (path.Length)
						{
							// One part: a tag in this template, with braces already balanced by
							// GetTag.
							case 1:
								// All one file (in template)
								string tag_name = path[0];
								// Get the new data from this file
								sub_data = GetTag(tag_name);
								break;
							// Two parts: a template file under rpath and a tag inside it. Names
							// that are empty, rooted or contain a '..' part are refused, and read
							// errors leave sub_data null.
							case 2:
								// One sub file (WorkPath is target) new object
								string tpl_name = path[0];
								string tag_name_1 = path[1];
								Template t = new Template();
								TemplateInfo i = new TemplateInfo();
								try
								{
									if (IsLocalName(tpl_name))
									{
										i = t.FileRead(rpath + tpl_name);
										sub_data = t.GetTag(tag_name_1);
									}
								}
								catch (Exception)
								{
									// File read problems
								}
								// TemplateImages.Load runs only when a tag was found; it receives
								// this template and the info of the file that was loaded.
								if (sub_data != null)
								{
									// get images, modify refs
									TemplateImages.Load(this, i, temp_list, rpath);
								}
								break;
							// Three or more parts: the last is the tag, the one before it is the
							// file, and the rest form a directory chain. Every part except the tag
							// must be a local name.
							default:
								// 3 or more, sub-directory
								string[] path_list = path;
								string tpl_path = string.Join("|", path_list, 0, path_list.Length - 2);
								string tpl_name_1 = path_list[path_list.Length-2];
								string tag_name_2 = path_list[path_list.Length-1];
								Template t_1 = new Template();
								TemplateInfo i_1 = new TemplateInfo();
								try
								{
									bool local = true;
									for (int n = 0; n < path_list.Length - 1; n++)
									{
										if (!IsLocalName(path_list[n])) local = false;
									}
									if (local)
									{
										// The composed name keeps '|' between its parts, so
										// FileRead loads it through its ResLoad branch rather than
										// opening a plain file.
										i_1 = t_1.FileRead(rpath + tpl_path + "|" + tpl_name_1);
										sub_data = t_1.GetTag(tag_name_2);
									}
								}
								catch (Exception)
								{
									// File read problems
								}
								if (sub_data != null)
								{
									// Get images, modify refs
									TemplateImages.Load(this, i_1, temp_list, rpath, tpl_path);
								}
								break;
						}
					}
					// Substitute in data
					if (sub_data != null)
					{
						// The new buffer is the bytes before $#ref, then the tag data, then dat,
						// then everything after $#endref. pos is not moved, so the loop carries on
						// at the start of the inserted data and also expands any refs inside it.
						int tpos = pos + sub_data.Length + dat.Length + (Data.Length - start);
						byte[] temp = new byte[tpos];
						int tp = 0;
						int ip;
						int il;
						ip = 0; il = pos;
						while (ip < il) temp[tp++] = Data[ip++];
						ip = 0; il = sub_data.Length;
						while (ip < il) temp[tp++] = sub_data[ip++];
						ip = 0; il = dat.Length;
						while (ip < il) temp[tp++] = (byte)dat[ip++];
						ip = 0; il = Data.Length - start;
						while (ip < il) temp[tp++] = Data[start + ip++];
						Data = temp;
					}
					else
					{
						// Nothing to insert: the span stays in the buffer and is skipped.
						pos = start;
					}
				}
				else
				{
					pos++;
				}
			}
		}
		// Convert template to canvas
		public void ToCanvas(Canvas canvas)
		{
			// The same as the two-argument form, with no progress reporting.
			ToCanvas(canvas, null);
		}
		// Convert template to canvas
		public void ToCanvas(Canvas canvas, TemplateProgress progress)
		{
			// SECTION
			MySect section = new MySect();
			section.pagex = PageXSize; //12240 Twips (8.5 inch) US
			section.pagey = PageYSize; //15840 Twips (11.0 inch) US
			int pgwsxn = section.pagex;	// Width of the page
			int pghsxn = section.pagey;	// Height of the page
			int marglsxn = section.mleft; // 1800 Twips (1.25 inch)
			int margrsxn = section.mright; // 1800 Twips (1.25 inch)
			int margtsxn = section.mtop; // 1440 Twips (1.00 inch)
			int margbsxn = section.mbottom; // 1440 Twips (1.00 inch)
			// Paragraph indents from \fi, \li and \ri; they are added to the section margins and
			// reset by \pard.
			int o_margi = 0; // fi
			int o_margl = 0; // li
			int o_margr = 0; // ri
			// Font index set by \deff and restored by \plain.
			int ffno = 0; // deff
			// font and color are the tables built from the \fonttbl and \colortbl groups; stack
			// holds the enclosing groups' state objects while a brace group is open.
			ArrayList font = new ArrayList();
			ArrayList color = new ArrayList();
			ArrayList stack = new ArrayList();
			MyGroup style = new MyGroup();
			// TEXT
			string t_text = string.Empty;
			// t_text holds the current paragraph's characters and t_s_info holds a style copy for
			// each one, index for index; \par empties both.
			ArrayList t_s_info = new ArrayList();
			// TAB
			string t_name = string.Empty;
			// t_name gathers a font name until ';', and t_r, t_g and t_b gather colour components
			// until ';'. The components are not cleared after an entry, so a component that an
			// entry leaves out keeps its previous value.
			int t_b = 0;
			int t_g = 0;
			int t_r = 0;
			// COMMAND
			string cmd = string.Empty;
			// cmd, num and spc hold the control word being read: the backslash and letters, an
			// optional '-' and digits, and one trailing space.
			string num = string.Empty;
			string spc = string.Empty;
			// Skip the fallback character after \u
			bool skip = false;
			// SETUP
			canvas.SetPageSize(new Size(pgwsxn, pghsxn));
			canvas.MarginLeft = marglsxn + o_margl;
			canvas.MarginRight = margrsxn + o_margr;
			canvas.MarginTop = margtsxn;
			canvas.MarginBottom = margbsxn;
			canvas.MarginIndent = o_margi;
			// tdp holds the last percentage reported, so progress fires only when the whole
			// percent changes, between the calls with 0 and 100 at either end.
			int tdp = 0;
			if (progress != null) progress(0);
			int dp = 0;
			while (dp < Data.Length)
			{
				int test = (dp * 100) / Data.Length;
				if (tdp != test)
				{
					tdp = test;
					if (progress != null) progress(test);
				}
				// pos is an int so it can later hold a character code decoded from \'hh.
				int pos = Data[dp++];
				// done means pos is a character to emit; exec means any pending control word is
				// applied and pos is then handled as a single byte.
				bool done = false;
				bool exec = false;
				switch (cmd.Length)
				{
					// No word is open: nothing is applied and the byte goes to single-byte
					// handling.
					case 0:
						// empty
						exec = true;
						break;
					// Only a backslash has been seen. A letter starts a word. \\, \{ and \} emit
					// the literal character, and \* marks the group as a destination whose text is
					// ignored (target 8). \'hh gives one character from two hex digits, so \'4a
					// gives 74, and \~ gives '_'. Any other symbol is dropped.
					case 1:
						// none or one
						if (IsAlpha(pos)) cmd += (char)pos;
						else
						{
							if (pos == '\\' || pos == '{' || pos == '}') done = true;
							else
							{
								if (pos == '*')
								{
									// Destination - used to bypass unknown commands
									style.target = 8;
								}
								else if (pos == '\'')
								{
									//\'hh Hexadecimal value of the 'h's represents a character in the current code page
									// Convert 'hh to pos
									string hex = "0123456789abcdef";
									pos = 0;
									// The two hex digits are read directly and dp moves past them,
									// so these bytes never pass through the reader.
									pos = (pos * 16) + hex.IndexOf(char.ToLower((char)Data[dp++]));
									pos = (pos * 16) + hex.IndexOf(char.ToLower((char)Data[dp++]));
									done = true;
								}
								else if (pos == '~')
								{
									pos = '_'; // nonbreaking space
									done = true;
								}
							}
							cmd = string.Empty;
						}
						break;
					// A word is being read: "\fs24 x" collects cmd "\fs", num "24" and spc " ",
					// then 'x' triggers exec, so the command is applied and 'x' is handled as
					// text. A letter after digits, a second '-' or any other byte that is not a
					// space also ends the word.
					default:
						// more than one
						if (spc.Length > 0)
						{
							// space terminate
							exec = true;
						}
						else if (IsAlpha(pos))
						{
							if (num.Length > 0)
							{
								// alpha after number, terminate
								exec = true;
							}
							else
							{
								// alpha after alpha, start new
								cmd += (char)pos;
							}
						}
						else if (IsNumeric(pos))
						{
							// number required after alpha
							num += (char)pos;
						}
						else if (pos == '-')
						{
							// sign terminates number
							if (num.Length > 0)
							{
								// second hypen start new
								exec = true;
							}
							else
							{
								// first hypen start new
								num += (char)pos;
							}
						}
						else if (pos == ' ')
						{
							// space used to terminate command
							spc += (char)pos;
						}
						else
						{
							// all other bytes terminate
							exec = true;
						}
						break;
				}
				if (exec)
				{
					int pop = 0;
					#region *****
					// A paragraph is laid out unless it is both empty and hidden by its group
					// style.
					if (string.Compare(cmd, @"\par", false) == 0)
					{
						// Track
						MyStyle wsb = new MyStyle();
						if (!style.style.hide || t_text.Length > 0)
						{
							canvas.Justify = style.align;
							// DO new page
							bool new_page = false;
							// Layout runs at most twice: once normally and, if \keep rejects a
							// page split, again after NewPage, and that second attempt is kept
							// whatever happens.
							do
							{
								// TransStart and TransStop bracket each attempt; TransStop
								// receives false only for an attempt that is then repeated on a
								// new page.
								canvas.TransStart();
								// KEEP
								int pn_1 = canvas.PageNumber;
								// sb
								canvas.CursorY += style.s_above;
								// Horizontal Tab (\tx)
								int tstop = -1;
								// Pending tab state: tstop is the alignment of the stop found at
								// the last tab (-1 none, 0 left, 1 center, 2 right), hx is its x
								// position, tc is the cursor x at the tab and tu is whether the
								// tab character was underlined.
								int hx = 0;
								int tc = 0;
								bool tu = false;
								int tp = 0;
								// Walks the runs. A run ends at the end of the paragraph, at a
								// tab, or where a character's style differs from the run's first
								// character, and tp is the run's start. i goes up to t_text.Length
								// inclusive so the last run is written.
								for (int i = 0; i <= t_text.Length; i++)
								{
									bool tt = false;
									if (i == t_text.Length) tt = true; // End of data
									else if ((byte)t_text[i] == '\t') tt = true; // Tab terminate
									else if (!((MyStyle)t_s_info[i]).Test((MyStyle)t_s_info[tp])) tt = true; // Font terminates
									// An empty run at the very end, which includes an empty
									// paragraph, takes the group's style because it has no
									// character to take a style from.
									if (tt)
									{
										// SET TEXT
										if (tp == t_text.Length) wsb.Copy(style.style);
										else wsb.Copy((MyStyle)t_s_info[tp]);
										string dat = t_text.Substring(tp, i - tp);
										int xst = 0;
										// After a tab the cursor moves to hx for a left stop, hx
										// minus half the run width for a center stop, or hx minus
										// the width for a right stop, but never left of where it
										// already is. For a right stop, xst then pushes the cursor
										// on to at least hx.
										if (tstop != -1)
										{
											// Check tab Needed
											int xsp = canvas.CursorX;
											int ysp = canvas.CursorY;
											Size ext = canvas.Measure(dat);
											int x2 = hx;
											switch (tstop)
											{
												case 1:
													// center
													x2 = Math.Max(xsp, hx - (ext.Width >> 1));
													break;
												case 2:
													// right
													x2 = Math.Max(xsp, hx - ext.Width);
													xst = hx;
													break;
												case 0:
													// left
													break;
											}
											// The cursor only moves forward; if it is already past
											// the target, the text follows on directly.
											if (xsp < x2)
											{
												// An underlined tab becomes a line from the cursor
												// to hx at y = cursor y + 20 × size, with width 20 ×
												// size × 3 / 72 (10 for 12-point text). When the
												// next run is also underlined, the line extends
												// across it and that run's own underline is turned
												// off.
												if (tu)
												{
													int z = ((20 * wsb.size) * 3) / 72;
													int x = hx;
													if (wsb.under)
													{
														wsb.under = false;
														x += ext.Width;
													}
													int y = ysp + (20 * wsb.size);
													canvas.ColorOfLine = System.Drawing.Color.FromArgb(wsb.c_text.R, wsb.c_text.G, wsb.c_text.B);
													canvas.PutLine(xsp, y, x, y, z);
												}
												canvas.CursorX = x2;
											}
											tstop = -1;
											hx = 0;
											tc = 0;
											tu = false;
										}
										// Style
										canvas.FontName = FontName(font, wsb.index);
										canvas.FontSize = wsb.size;
										canvas.FontBold = wsb.bold;
										canvas.FontUnder = wsb.under;
										canvas.FontItalic = wsb.italic;
										canvas.FontSuper = wsb.super;
										canvas.FontSub = wsb.sub;
										canvas.ColorOfText = System.Drawing.Color.FromArgb(wsb.c_text.R, wsb.c_text.G, wsb.c_text.B);
										// Put Text
										canvas.PutText(dat);
										// For right stops, xst makes the cursor finish at least at
										// the stop.
										if (canvas.CursorX < xst) canvas.CursorX = xst;
										// Goto next - Encounter new style
										if (i == t_text.Length) canvas.NewParagraph();
										// Only the final run ends the paragraph on the canvas; tp
										// moves to where the next run begins.
										tp = i;
										// Goto next - Encounter tab
										if (tp != t_text.Length)
										{
											// At a tab the first stop right of the cursor is
											// chosen, at the left section margin plus the \tx
											// position: margin 1800 and \tx4320 give 6120. It is
											// clamped to the right text edge (page width minus
											// right margin and indent). With no such stop the tab
											// goes to the right edge, or stays at the cursor if
											// that is further, as a left stop.
											if ((byte)t_text[tp] == '\t')
											{
												// horizontal tab info
												tu = ((MyStyle)t_s_info[tp]).under;
												tc = canvas.CursorX;
												bool found = true;
												int hcntl = style.tabs.Count;
												for (int h = 0; h < hcntl; h++)
												{
													int hpos = (int)style.tabs[h];
													// Each stop holds its position in the high 16 bits
													// and its alignment in the low 16 bits, as packed by
													// \tx.
													int hx_1 = marglsxn + ((hpos >> 16) & 0xffff);
													if (hx_1 > tc)
													{
														hx = Math.Min(hx_1, pgwsxn - margrsxn - o_margr);
														tstop = hpos & 0xffff;
														found = false;
														break;
													}
												}
												if (found)
												{
													hx = Math.Max(tc, pgwsxn - margrsxn - o_margr);
													tstop = 0;
												}
												// Steps over the tab character so it is never drawn.
												tp++;
											}
										}
									}
								}
								// sa
								canvas.CursorY += style.s_below;
								// Comparing the page number before and after shows whether the
								// paragraph crossed a page.
								int pn_2 = canvas.PageNumber;
								bool newpage = false;
								// A repeated attempt is always kept; otherwise the attempt is kept
								// unless \keep is set and the page number changed.
								if (new_page)
								{
									// Keep whole block
									newpage = true;
								}
								else
								{
									// Check and keep
									if (style.k_lines)
									{
										// Line keep
										if (pn_1 == pn_2)
										{
											// no page split
											newpage = true;
										}
									}
									else
									{
										// No keep, allow split
										newpage = true;
									}
								}
								canvas.TransStop(newpage);
								if (newpage) break;
								// ELSE OUT OF SORTS
								canvas.NewPage();
								new_page = true;
							}
							while (new_page);
						}
						// Go back to block style
						wsb.Copy(style.style);
						// After the paragraph the canvas font goes back to the group style, so
						// anything that follows starts from it.
						canvas.FontName = FontName(font, wsb.index);
						canvas.FontSize = wsb.size;
						canvas.FontBold = wsb.bold;
						canvas.FontUnder = wsb.under;
						canvas.FontItalic = wsb.italic;
						canvas.ColorOfText = System.Drawing.Color.FromArgb(wsb.c_text.R, wsb.c_text.G, wsb.c_text.B);
						// Flush track
						t_text = string.Empty;
						t_s_info.Clear();
					}
					else if (string.Compare(cmd, @"\page", false) == 0)
					{
						// Page
						canvas.NewPage();
					}
					else if (string.Compare(cmd, @"\sect", false) == 0)
					{
						// Section
						canvas.NewPage();
					}
					else if (string.Compare(cmd, @"\sectd", false) == 0)
					{
						// Default sections
						pgwsxn = section.pagex;
						// \sectd restores the section values. \margl, \margr, \margt and \margb
						// update those values, while the ...sxn commands change only the current
						// page settings.
						pghsxn = section.pagey;
						marglsxn = section.mleft;
						margrsxn = section.mright;
						margtsxn = section.mtop;
						margbsxn = section.mbottom;
						canvas.SetPageSize(new Size(pgwsxn, pghsxn));
						canvas.MarginLeft = marglsxn + o_margl;
						canvas.MarginRight = margrsxn + o_margr;
						canvas.MarginTop = margtsxn;
						canvas.MarginBottom = margbsxn;
					}
					else if (string.Compare(cmd, @"\pgwsxn", false) == 0)
					{
						// MyConvert.ToInt32 turns the collected number text into the value; the
						// ...sxn commands change the canvas at once.
						pgwsxn = MyConvert.ToInt32(num);
						canvas.SetPageSize(new Size(pgwsxn, pghsxn));
					}
					else if (string.Compare(cmd, @"\pghsxn", false) == 0)
					{
						pghsxn = MyConvert.ToInt32(num);
						canvas.SetPageSize(new Size(pgwsxn, pghsxn));
					}
					else if (string.Compare(cmd, @"\marglsxn", false) == 0)
					{
						marglsxn = MyConvert.ToInt32(num);
						canvas.MarginLeft = marglsxn + o_margl;
					}
					else if (string.Compare(cmd, @"\margrsxn", false) == 0)
					{
						margrsxn = MyConvert.ToInt32(num);
						canvas.MarginRight = margrsxn + o_margr;
					}
					else if (string.Compare(cmd, @"\margtsxn", false) == 0)
					{
						margtsxn = MyConvert.ToInt32(num);
						canvas.MarginTop = margtsxn;
					}
					else if (string.Compare(cmd, @"\margbsxn", false) == 0)
					{
						margbsxn = MyConvert.ToInt32(num);
						canvas.MarginBottom = margbsxn;
					}
					else if (string.Compare(cmd, @"\header", false) == 0)
					{
						// target is the destination for the group's text: 0 body text, 3 font
						// table, 4 colour table. Any other value, including header and footer,
						// drops the text. As part of the group state, it ends when the group
						// closes.
						style.target = 1;
					}
					else if (string.Compare(cmd, @"\footer", false) == 0)
					{
						style.target = 2;
					}
					else if (string.Compare(cmd, @"\fonttbl", false) == 0)
					{
						style.target = 3;
					}
					else if (string.Compare(cmd, @"\colortbl", false) == 0)
					{
						style.target = 4;
					}
					else if (string.Compare(cmd, @"\stylesheet", false) == 0)
					{
						style.target = 5;
					}
					else if (string.Compare(cmd, @"\pict", false) == 0)
					{
						style.target = 6;
					}
					else if (string.Compare(cmd, @"\info", false) == 0)
					{
						style.target = 7;
					}
					else if (string.Compare(cmd, @"\deff", false) == 0)
					{
						ffno = MyConvert.ToInt32(num);
					}
					// STYLE
					else if (string.Compare(cmd, @"\f", false) == 0)
					{
						style.style.index = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\fs", false) == 0)
					{
						// \fs is in half points, so \fs24 gives size 12.
						style.style.size = MyConvert.ToInt32(num) >> 1;
					}
					else if (string.Compare(cmd, @"\pard", false) == 0)
					{
						// Resets paragraph settings and tab stops, and sets the canvas indents
						// back to the bare section margins.
						style.align = 0;
						style.s_above = 0;
						style.s_below = 0;
						style.k_lines = false;
						style.k_next = false;
						style.ttype = 0;
						style.tabs.Clear();
						o_margi = 0;
						o_margl = 0;
						o_margr = 0;
						canvas.MarginIndent = o_margi;
						canvas.MarginLeft = marglsxn + o_margl;
						canvas.MarginRight = margrsxn + o_margr;
					}
					else if (string.Compare(cmd, @"\plain", false) == 0)
					{
						// Resets character formatting to the \deff font, 12 points and black text.
						style.style.index = ffno;
						style.style.size = 12;
						style.style.bold = false;
						style.style.under = false;
						style.style.italic = false;
						style.style.hide = false;
						style.style.c_text.R = 0;
						style.style.c_text.G = 0;
						style.style.c_text.B = 0;
					}
					else if (string.Compare(cmd, @"\b", false) == 0)
					{
						if (string.Compare(num, "0") == 0) style.style.bold = false;
						else style.style.bold = true;
					}
					else if (string.Compare(cmd, @"\ul", false) == 0)
					{
						if (string.Compare(num, "0") == 0) style.style.under = false;
						else style.style.under = true;
					}
					else if (string.Compare(cmd, @"\i", false) == 0)
					{
						if (string.Compare(num, "0") == 0) style.style.italic = false;
						else style.style.italic = true;
					}
					else if (string.Compare(cmd, @"\super", false) == 0)
					{
						style.style.super = true;
					}
					else if (string.Compare(cmd, @"\sub", false) == 0)
					{
						style.style.sub = true;
					}
					else if (string.Compare(cmd, @"\v", false) == 0)
					{
						if (string.Compare(num, "0") == 0) style.style.hide = false;
						else style.style.hide = true;
					}
					// Paragraph
					else if (string.Compare(cmd, @"\ql", false) == 0)
					{
						style.align = 0;
					}
					else if (string.Compare(cmd, @"\qc", false) == 0)
					{
						style.align = 1;
					}
					else if (string.Compare(cmd, @"\qr", false) == 0)
					{
						style.align = 2;
					}
					else if (string.Compare(cmd, @"\qj", false) == 0)
					{
						style.align = 3;
					}
					else if (string.Compare(cmd, @"\sb", false) == 0)
					{
						style.s_above = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\sa", false) == 0)
					{
						style.s_below = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\keep", false) == 0)
					{
						style.k_lines = true;
					}
					else if (string.Compare(cmd, @"\keepn", false) == 0)
					{
						style.k_next = true;
					}
					else if (string.Compare(cmd, @"\tx", false) == 0)
					{
						// A tab stop is packed as position << 16 | alignment, so \tqc\tx4320
						// stores (4320 << 16) | 1. ttype is then cleared, so the next \tx defaults
						// to a left stop.
						style.tabs.Add((MyConvert.ToInt32(num) << 16) | (style.ttype));
						style.ttype = 0;
					}
					else if (string.Compare(cmd, @"\tqc", false) == 0)
					{
						style.ttype = 1;
					}
					else if (string.Compare(cmd, @"\tqr", false) == 0)
					{
						style.ttype = 2;
					}
					// Page drawing
					else if (string.Compare(cmd, @"\dpline", false) == 0)
					{
						// dtype selects the shape drawn when this group closes: 1 line, 2
						// rectangle, 3 ellipse, 4 polygon.
						style.draw.dtype = 1;
					}
					else if (string.Compare(cmd, @"\dprect", false) == 0)
					{
						style.draw.dtype = 2;
					}
					else if (string.Compare(cmd, @"\dpellipse", false) == 0)
					{
						style.draw.dtype = 3;
					}
					else if (string.Compare(cmd, @"\dppolygon", false) == 0)
					{
						style.draw.dtype = 4;
					}
					else if (string.Compare(cmd, @"\dppolycount", false) == 0)
					{
						// Allocates the polygon's points; the draw's count is read back from the
						// length of this array.
						int count = MyConvert.ToInt32(num);
						style.draw.points = new Point[count];
					}
					else if (string.Compare(cmd, @"\dpptx", false) == 0)
					{
						// X is stored at the current point index, and \dppty stores Y and then
						// advances the index, so each point must give X before Y. For a line the
						// first pair is point_a and the second is point_b; polygon points past the
						// allocated count are ignored.
						switch (style.draw.dtype)
						{
							case 1: // line
								switch (style.draw.p_index)
								{
									case 0: style.draw.point_a.X = MyConvert.ToInt32(num); break;
									case 1: style.draw.point_b.X = MyConvert.ToInt32(num); break;
								}
								break;
							case 4: // polygon
								if (style.draw.p_index < style.draw.count) style.draw.points[style.draw.p_index].X = MyConvert.ToInt32(num);
								break;
						}
					}
					else if (string.Compare(cmd, @"\dppty", false) == 0)
					{
						switch (style.draw.dtype)
						{
							case 1: // line
								switch (style.draw.p_index)
								{
									case 0: style.draw.point_a.Y = MyConvert.ToInt32(num); break;
									case 1: style.draw.point_b.Y = MyConvert.ToInt32(num); break;
								}
								break;
							case 4: // polygon
								if (style.draw.p_index < style.draw.count) style.draw.points[style.draw.p_index].Y = MyConvert.ToInt32(num);
								break;
						}
						style.draw.p_index++;
					}
					else if (string.Compare(cmd, @"\dpx", false) == 0)
					{
						style.draw.x_pos = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dpy", false) == 0)
					{
						style.draw.y_pos = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dpxsize", false) == 0)
					{
						style.draw.x_size = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dpysize", false) == 0)
					{
						style.draw.y_size = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dplinew", false) == 0)
					{
						style.draw.wide = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dpastarthol", false) == 0)
					{
						// The \dpastart commands set the arrowhead flag on point_b and the \dpaend
						// commands set it on point_a; ftype records 0 or 1 depending on which of
						// the pair was used.
						style.draw.point_b.ptype = 1;
						style.draw.point_b.ftype = 0;
					}
					else if (string.Compare(cmd, @"\dpastartsol", false) == 0)
					{
						style.draw.point_b.ptype = 1;
						style.draw.point_b.ftype = 1;
					}
					else if (string.Compare(cmd, @"\dpaendhol", false) == 0)
					{
						style.draw.point_a.ptype = 1;
						style.draw.point_a.ftype = 0;
					}
					else if (string.Compare(cmd, @"\dpaendsol", false) == 0)
					{
						style.draw.point_a.ptype = 1;
						style.draw.point_a.ftype = 1;
					}
					else if (string.Compare(cmd, @"\dpfillpat", false) == 0)
					{
						// Any nonzero pattern turns filling on.
						if (MyConvert.ToInt32(num) == 0) style.draw.ftype = 0;
						else style.draw.ftype = 1;
					}
					else if (string.Compare(cmd, @"\dpfillbgcr", false) == 0)
					{
						style.draw.c_fill.R = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dpfillbgcg", false) == 0)
					{
						style.draw.c_fill.G = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dpfillbgcb", false) == 0)
					{
						style.draw.c_fill.B = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dplinecor", false) == 0)
					{
						style.draw.c_line.R = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dplinecog", false) == 0)
					{
						style.draw.c_line.G = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\dplinecob", false) == 0)
					{
						style.draw.c_line.B = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\tab", false) == 0)
					{
						// 9 enters the paragraph as a tab character, which layout treats as a jump
						// to the next tab stop.
						pop = 9;
					}
					else if (string.Compare(cmd, @"\u", false) == 0)
					{
						pop = MyConvert.ToInt32(num);
						skip = true;
					}
					else if (string.Compare(cmd, @"\bullet", false) == 0)
					{
						pop = 0x2022; // 149
					}
					else if (string.Compare(cmd, @"\endash", false) == 0)
					{
						pop = '-';
					}
					else if (string.Compare(cmd, @"\emdash", false) == 0)
					{
						pop = '-';
					}
					else if (string.Compare(cmd, @"\lquote", false) == 0)
					{
						pop = '\'';
					}
					else if (string.Compare(cmd, @"\rquote", false) == 0)
					{
						pop = '\'';
					}
					else if (string.Compare(cmd, @"\ldblquote", false) == 0)
					{
						pop = '"';
					}
					else if (string.Compare(cmd, @"\rdblquote", false) == 0)
					{
						pop = '"';
					}
					else if (string.Compare(cmd, @"\margl", false) == 0)
					{
						// Document margins change both the section defaults that \sectd restores
						// and the current values.
						section.mleft = MyConvert.ToInt32(num);
						marglsxn = section.mleft;
						canvas.MarginLeft = marglsxn + o_margl;
					}
					else if (string.Compare(cmd, @"\margr", false) == 0)
					{
						section.mright = MyConvert.ToInt32(num);
						margrsxn = section.mright;
						canvas.MarginRight = margrsxn + o_margr;
					}
					else if (string.Compare(cmd, @"\margt", false) == 0)
					{
						section.mtop = MyConvert.ToInt32(num);
						margtsxn = section.mtop;
						canvas.MarginTop = margtsxn;
					}
					else if (string.Compare(cmd, @"\margb", false) == 0)
					{
						section.mbottom = MyConvert.ToInt32(num);
						margbsxn = section.mbottom;
						canvas.MarginBottom = margbsxn;
					}
					else if (string.Compare(cmd, @"\fi", false) == 0)
					{
						// Indents are kept apart from the margins and added to them on the canvas.
						o_margi = MyConvert.ToInt32(num);
						canvas.MarginIndent = o_margi;
					}
					else if (string.Compare(cmd, @"\li", false) == 0)
					{
						o_margl = MyConvert.ToInt32(num);
						canvas.MarginLeft = marglsxn + o_margl;
					}
					else if (string.Compare(cmd, @"\ri", false) == 0)
					{
						o_margr = MyConvert.ToInt32(num);
						canvas.MarginRight = margrsxn + o_margr;
					}
					else if (string.Compare(cmd, @"\red", false) == 0)
					{
						// Colour components are collected until the ';' that ends a colour table
						// entry.
						t_r = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\green", false) == 0)
					{
						t_g = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\blue", false) == 0)
					{
						t_b = MyConvert.ToInt32(num);
					}
					else if (string.Compare(cmd, @"\cf", false) == 0)
					{
						// The colour is looked up at once; the number counts entries in the order
						// their ';' was read, so \cf0 is the first.
						Color c = (Color)color[MyConvert.ToInt32(num)];
						style.style.c_text.R = c.R;
						style.style.c_text.G = c.G;
						style.style.c_text.B = c.B;
					}
					#endregion
					// Characters produced by commands are added only to body text (target 0), and
					// only when not hidden.
					if (pop != 0 && !style.style.hide)
					{
						switch (style.target)
						{
							case 0:
								t_text += (char)pop;
								t_s_info.Add(new MyStyle(style.style));
								break;
							default:
								// Not text
								break;
						}
					}
					cmd = string.Empty;
					num = string.Empty;
					spc = string.Empty;
				}
				// A backslash opens a new word. '{' saves the current group object on stack and
				// continues with a copy, and '}' draws any shape the group defined and goes back
				// to the saved object. Any other byte becomes a character to emit.
				if (exec)
				{
					// Single byte process
					if (pos == '\\')
					{
						// Direct substitution
						cmd += (char)pos;
					}
					else if (pos == '{')
					{
						// Grouping nested
						stack.Add(style);
						// MyGroup.Copy leaves draw alone, so each new group starts with no shape.
						MyGroup newstyle = new MyGroup();
						newstyle.Copy(style);
						style = newstyle;
					}
					else if (pos == '}')
					{
						// Grouping ending
						int size = stack.Count;
						// An unmatched '}' is ignored and the current group state stays.
						if (size > 0) //pop
						{
							size--;
							if (style.draw.dtype != 0)
							{
								// Draw shape
								bool bc = true;
								bool fc = false;
								if (style.draw.ftype == 1) fc = true;
								canvas.ColorOfLine = System.Drawing.Color.FromArgb(style.draw.c_line.R, style.draw.c_line.G, style.draw.c_line.B);
								if (fc) canvas.ColorOfFill = System.Drawing.Color.FromArgb(style.draw.c_fill.R, style.draw.c_fill.G, style.draw.c_fill.B);
								int wide = style.draw.wide;
								// Shapes are placed relative to the left section margin and the
								// current cursor y, offset by \dpx and \dpy.
								int ax = marglsxn;
								int ay = canvas.CursorY;
								switch (style.draw.dtype)
								{
									case 1:
										//\dpptx920\dppty1080
										//\dpptx920\dppty1860
										//\dpline\dplinew19\dplinecor255\dplinecog0\dplinecob0
										int x1 = ax + style.draw.x_pos + style.draw.point_a.X;
										int y1 = ay + style.draw.y_pos + style.draw.point_a.Y;
										int x2 = ax + style.draw.x_pos + style.draw.point_b.X;
										int y2 = ay + style.draw.y_pos + style.draw.point_b.Y;
										// Bit 1 of sol is an arrowhead at point_a and bit 2 one at
										// point_b; the fill colour becomes the line colour so the
										// heads are solid.
										int sol = 0;
										// Arrow heads
										if (style.draw.point_a.ptype == 1) sol |= 1;
										if (style.draw.point_b.ptype == 1) sol |= 2;
										if (sol != 0) canvas.ColorOfFill = canvas.ColorOfLine; // no internal high-light :-)
										if ((sol & 0x1) == 0x1)
										{
											// ArrowHead returns the triangle at the given tip and
											// moves that endpoint back along the line, so the line
											// stops inside the head.
											Point[] head = ArrowHead(ref x1, ref y1, x2, y2, wide);
											canvas.PutPolygon(head, 0, true, true);
										}
										if ((sol & 0x2) == 0x2)
										{
											Point[] head = ArrowHead(ref x2, ref y2, x1, y1, wide);
											canvas.PutPolygon(head, 0, true, true);
										}
										canvas.PutLine(x1, y1, x2, y2, wide);
										break;
									case 2:
										//\dppolycount4
										//\dppolygon
										//\dpptx0\dppty0\dpptx1080\dppty0\dpptx1080\dppty1080\dpptx0\dppty1080
										//\dpx3600\dpy120\dpxsize540\dpysize900\dplinew30\dplinecor0\dplinecog0\dplinecob0\dpfillbgcr255\dpfillbgcg255\dpfillbgcb255
										int x1_1 = ax + style.draw.x_pos;
										int y1_1 = ay + style.draw.y_pos;
										int x2_1 = x1_1 + style.draw.x_size;
										int y2_1 = y1_1 + style.draw.y_size;
										Point[] points = new Point[4];
										points[0].X = x1_1;
										points[0].Y = y1_1;
										points[1].X = x2_1;
										points[1].Y = y1_1;
										points[2].X = x2_1;
										points[2].Y = y2_1;
										points[3].X = x1_1;
										points[3].Y = y2_1;
										canvas.PutPolygon(points, wide, bc, fc);
										break;
									case 3:
										//\dpx0\dpy120\dpxsize360\dpysize900\dplinew30\dplinecor0\dplinecog0\dplinecob0\dpfillbgcr255\dpfillbgcg255\dpfillbgcb255
										GraphicsPath path = new GraphicsPath();
										// The ellipse is flattened into straight segments so that
										// PutPolygon can draw it like the other closed shapes.
										path.AddEllipse(ax + style.draw.x_pos, ay + style.draw.y_pos, style.draw.x_size, style.draw.y_size);
										path.Flatten();
										Point[] points_1 = PathPoints(path);
										path.Dispose();
										canvas.PutPolygon(points_1, wide, bc, fc);
										break;
									case 4:
										//\dppolycount7
										//\dppolygon
										//\dpptx0\dppty540
										//\dpptx360\dppty900
										//\dpptx720\dppty900
										//\dpptx900\dppty540
										//\dpptx720\dppty180
										//\dpptx360\dppty180
										//\dpptx0\dppty540
										//\dpx6600\dpy120\dpxsize900\dpysize900\dplinew15\dplinecor0\dplinecog0\dplinecob0
										int count = style.draw.count;
										Point[] points_2 = new Point[count];
										// Points are scaled so the largest X and Y fit x_size and
										// y_size: with \dpxsize450 and a largest X of 900, fx is
										// 0.5 and a point at 720 lands 360 from the origin.
										float fx = (float)style.draw.x_size / (float)style.draw.xmax;
										float fy = (float)style.draw.y_size / (float)style.draw.ymax;
										for (int i = 0; i < count; i++)
										{
											points_2[i].X = ax + style.draw.x_pos + Convert.ToInt32(style.draw.points[i].X * fx);
											points_2[i].Y = ay + style.draw.y_pos + Convert.ToInt32(style.draw.points[i].Y * fy);
										}
										canvas.PutPolygon(points_2, wide, bc, fc);
										break;
								}
							}
							// Goes back to the enclosing group, dropping every setting made inside
							// this one.
							style = (MyGroup)stack[size];
							stack.RemoveAt(size);
						}
					}
					else
					{
						done = true;
					}
				}
				if (done)
				{
					if (skip) skip = false;
					else if (!style.style.hide && pos >= 32)
					{
						switch (style.target)
						{
							case 0:
								t_text += (char)pos;
								t_s_info.Add(new MyStyle(style.style));
								break;
							// Font table text up to ';' is the font name, stored with the \f index
							// then current in the group.
							case 3:
								if (pos == ';')
								{
									MyFont t = new MyFont();
									t.index = style.style.index;
									t.name = t_name;
									font.Add(t);
									t_name = string.Empty;
								}
								else t_name += (char)pos;
								break;
							case 4:
								// Each ';' adds a colour built from the components collected so
								// far.
								if (pos == ';') color.Add(Color.FromArgb(t_r, t_g, t_b));
								break;
							default:
								// No text allocation needed
								break;
						}
					}
				}
			}
			// The final call reports 100 even when the loop already reported 99.
			if (progress != null) progress(100);
		}
		// Is a byte alphabetic?
		private bool IsAlpha(int b)
		{
			return IsAlpha((byte)b);
		}
		// Is a byte alphabetic?
		private bool IsAlpha(byte b)
		{
			// ASCII letters only: A to Z and a to z.
			bool result = false;
			if ((b >= 65 && b <= 90) || (b >= 97 && b <= 122)) result = true;
			return result;
		}
		// Is a byte numeric?
		private bool IsNumeric(int b)
		{
			return IsNumeric((byte)b);
		}
		// Is a byte numeric?
		private bool IsNumeric(byte b)
		{
			// ASCII digits only; '-' is handled by the callers.
			bool result = false;
			if (b >= 48 && b <= 57) result = true;
			return result;
		}
		// Is a name relative to the reference folder, without parent steps?
		private static bool IsLocalName(string name)
		{
			// Refuses empty names, rooted names and any name with a '..' part between separators,
			// ignoring spaces around it, so "a/../b" is refused.
			if (name.Length == 0 || Path.IsPathRooted(name)) return false;
			string[] parts = name.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			for (int i = 0; i < parts.Length; i++)
			{
				if (parts[i].Trim() == "..") return false;
			}
			return true;
		}
		// Get font name for index
		private string FontName(ArrayList f_table, int index)
		{
			string result = string.Empty;
			// Searches from the end, so a later entry with the same index wins; an unknown index
			// gives an empty name.
			int i = f_table.Count;
			while (i > 0)
			{
				i--;
				MyFont f = (MyFont)f_table[i];
				if (f.index == index)
				{
					result = f.name;
					break;
				}
			}
			return result;
		}
		#region INTERNAL
		// Remove unwanted '\r's and '\n's
		private void KillTrash()
		{
			// Drops every LF (10) and CR (13) byte, so the output is never longer than the input.
			byte[] temp = new byte[Data.Length];
			int tlen = 0;
			int dpos = 0;
			while (dpos < Data.Length)
			{
				byte test = Data[dpos++];
				switch (test)
				{
					case 10:
						break;
					case 13:
						break;
					default:
						temp[tlen++] = test;
						break;
				}
			}
			Data = BufferNew(temp, tlen);
		}
		// Remove unwanted info blocks
		private void KillInfo()
		{
			// Removes "\info" and everything after it up to, but not including, the '}' that
			// closes its group, stepping over nested groups, so "{\info{\title X}}" becomes "{}".
			// Matching through TestForTag keeps words such as \infox from being removed.
			byte[] temp = new byte[Data.Length];
			int tlen = 0;
			int dpos = 0;
			string text = @"\info";
			while (dpos < Data.Length)
			{
				if (TestForTag(Data, dpos, text))
				{
					dpos += text.Length;
					int depth = 0;
					while (dpos < Data.Length)
					{
						if (Data[dpos] == '{') depth++;
						else if (Data[dpos] == '}')
						{
							if (depth > 0) depth--;
							else break;
						}
						dpos++;
					}
				}
				else
				{
					temp[tlen++] = Data[dpos++];
				}
			}
			Data = BufferNew(temp, tlen);
		}
		// INSERTS (assumes room)
		private void StringInsert(byte[] temp, ref int tlen, int ipos, string text)
		{
			// Assumes temp has room for text.Length more bytes. The tail from ipos is moved right
			// starting with its last byte, so nothing is overwritten before it moves; inserting
			// "ab" at 1 into "xyz" gives "xabyz".
			if (ipos < tlen)
			{
				int bump = tlen - ipos;
				for (int i = 0; i < bump; i++)
				{
					int p = tlen - i - 1;
					temp[p + text.Length] = temp[p];
				}
			}
			for (int i = 0; i < text.Length; i++)
			{
				temp[ipos++] = (byte)text[i];
			}
			tlen += text.Length;
		}
		// OUT
		private void StringOut(byte[] temp, ref int tlen, string text)
		{
			// Writes each char as one byte at tlen and advances it; the caller must already have
			// made room.
			for (int i = 0; i < text.Length; i++)
			{
				temp[tlen++] = (byte)text[i];
			}
		}
		// IN
		private string StringIn(byte[] data, ref int dpos)
		{
			// Reads one word: leading spaces are skipped, and the word ends before a space, a byte
			// below 32, a backslash or a brace, leaving dpos on that byte. "  name rest" gives
			// "name" with dpos on the space that follows, while a '{' at dpos gives an empty
			// string.
			string result = string.Empty;
			while (dpos < data.Length)
			{
				byte test = data[dpos];
				if (test < 32) break;
				if (test == 32)
				{
					if (result.Length > 0) break;
				}
				else
				{
					if (test == '\\') break;
					if (test == '{') break;
					if (test == '}') break;
					result += (char)test;
				}
				dpos++;
			}
			return result;
		}
		// IN
		private string GetText(byte[] data, ref int dpos)
		{
			// Reads a property value up to a brace or an unescaped control word. \\, \{ and \}
			// become the literal character and \'hh becomes one character, then the result is
			// trimmed: " My \{A\}}" gives "My {A}".
			string result = string.Empty;
			while (dpos < data.Length)
			{
				byte test = data[dpos];
				if (test == '\\')
				{
					test = data[dpos+1];
					if (test == '\\' || test =='{' || test == '}')
					{
						result += (char)test;
						dpos++;
					}
					else if (test == '\'')
					{
						//\'hh Hexadecimal value of the 'h's represents a character in the current code page
						// Convert 'hh to pos
						string hex = "0123456789abcdef";
						int hv = 0;
						hv = (hv * 16) + hex.IndexOf(char.ToLower((char)data[dpos + 2]));
						hv = (hv * 16) + hex.IndexOf(char.ToLower((char)data[dpos + 3]));
						result += (char)hv;
						dpos++;
						dpos++;
						dpos++;
					}
					else break;
				}
				else if (test == '{' || test == '}')
				{
					break;
				}
				else
				{
					result += (char)test;
				}
				dpos++;
			}
			return result.Trim();
		}
		// IN
		private int GetNumber(byte[] data, ref int dpos)
		{
			// Collects bytes up to a space, backslash or brace and converts them with
			// MyConvert.ToInt32; dpos stays on the byte that stopped the read.
			string text = string.Empty;
			while (dpos < data.Length)
			{
				byte test = data[dpos];
				if (test == ' ' || test == '\\' || test == '{' || test == '}') break;
				text += (char)test;
				dpos++;
			}
			int result = MyConvert.ToInt32(text);
			return result;
		}
		// Is at string
		private bool TestForString(byte[] data, int dpos, string text)
		{
			// Compares the text's characters, each cast to a byte, with the data; a match that
			// would run past the end is false.
			bool result = true;
			if (dpos + text.Length > data.Length) result = false;
			else
			{
				int xi;
				int xl = text.Length;
				for (xi = 0; xi < xl; xi++)
				{
					if (data[dpos] != (byte)text[xi])
					{
						result = false;
						break;
					}
					dpos++;
				}
			}
			return result;
		}
		// Is tag
		private bool TestForTag(byte[] data, int dpos, string text)
		{
			// Also requires the byte after the word, if there is one, to be a space, '-', a digit,
			// a backslash or a brace, so the word is complete: \title matches in "\title X" but
			// not in "\titlepg". A word at the very end of the data matches.
			bool result = TestForString(data, dpos, text);
			if (result)
			{
				dpos += text.Length;
				if (dpos < data.Length)
				{
					byte test = data[dpos];
					switch (test)
					{
						case 32:
						case 45:
						case 48:
						case 49:
						case 50:
						case 51:
						case 52:
						case 53:
						case 54:
						case 55:
						case 56:
						case 57:
						case 92:
						case 123:
						case 125:
							break;
						default:
							result = false;
							break;
					}
				}
			}
			return result;
		}
		// Position of text at or after dpos, -1 when absent
		private int FindString(byte[] data, int dpos, string text)
		{
			// Linear scan; returns the first position at or after dpos, or -1.
			for (; dpos < data.Length; dpos++) if (TestForString(data, dpos, text)) return dpos;
			return -1;
		}
		// Copy data[from..to) to the growing buffer
		private byte[] BytesOut(byte[] temp, ref int tlen, byte[] data, int from, int to)
		{
			// Copies the half-open range [from, to) and returns the buffer, which may be a new,
			// larger array, so callers must keep the result.
			temp = BufferBump(temp, tlen, to - from);
			for (int i = from; i < to; i++) temp[tlen++] = data[i];
			return temp;
		}
		// Get new buffer from portion of old one
		private byte[] BufferNew(byte[] data, int dlen)
		{
			// Copies the first dlen bytes into an array of exactly that size.
			byte[] result = new byte[dlen];
			for (int i = 0; i < dlen; i++) result[i] = data[i];
			return result;
		}
		// Increase buffer size
		private byte[] BufferBump(byte[] data, int dlen, int test)
		{
			// Grows in whole Bump steps until dlen + test fits: a 20000-byte buffer holding 19990
			// bytes that needs 20 more becomes 36384 bytes. Only the written part is copied, and
			// the caller must keep the returned array.
			while (dlen + test > data.Length)
			{
				byte[] temp = new byte[data.Length + Bump];
				for (int i = 0; i < dlen; i++) temp[i] = data[i];
				data = temp;
			}
			return data;
		}
		/// <summary>
		/// Copies bytes to temp until a $#else or $#endif at its own level and returns just after
		/// it; at $#else the text up to the matching $#endif is passed through ContentOut first.
		/// Each $#if recurses into ContentIn or ContentOut according to its token, and every call
		/// advances the shared dpos and tlen.
		/// </summary>
		private void ContentIn(byte[] data, ref int dpos, byte[] temp, ref int tlen)
		{
			while (dpos < data.Length)
			{
				if (TestForString(data, dpos, LogicIf))
				{
					dpos += LogicIf.Length;
					// Resolve
					bool test = false;
					string tkey = StringIn(data, ref dpos);
					// The name after $#if is read with StringIn; an empty name counts as false.
					if (tkey.Length > 0 && Token[tkey] != null) test = true;
					if (test) ContentIn(data, ref dpos, temp, ref tlen);
					else ContentOut(data, ref dpos, temp, ref tlen);
				}
				else if (TestForString(data, dpos, LogicElse))
				{
					dpos += LogicElse.Length;
					ContentOut(data, ref dpos, temp, ref tlen);
					return;
				}
				else if (TestForString(data, dpos, LogicEnd))
				{
					dpos += LogicEnd.Length;
					return;
				}
				else
				{
					temp[tlen++] = data[dpos++];
				}
			}
		}
		/// <summary>
		/// Skips a false branch but keeps its formatting: control words outside brace groups are
		/// still written (except \page), a group opened and closed inside the branch is removed
		/// whole, and an unmatched '}' is written so the braces around it stay balanced. depth
		/// counts nested $#if blocks, so only this branch's own $#else or $#endif ends it; at its
		/// $#else, copying resumes through ContentIn.
		/// </summary>
		private void ContentOut(byte[] data, ref int dpos, byte[] temp, ref int tlen)
		{
			ArrayList stack = new ArrayList();
			string cmd = string.Empty;
			string num = string.Empty;
			string spc = string.Empty;
			int depth = 0;
			while (dpos < data.Length)
			{
				byte test = data[dpos];
				bool done = false;
				// The same control-word reader as in DoRef: the byte that ends a word falls
				// through to the single-byte step in the same iteration, and a control symbol
				// after a backslash is dropped.
				switch (cmd.Length)
				{
					case 0:
						// empty
						done = true;
						break;
					case 1:
						// none or one
						if (IsAlpha(test)) cmd += (char)test;
						else cmd = string.Empty;
						break;
					default:
						// more than one
						if (spc.Length > 0)
						{
							// space terminate
							done = true;
						}
						else if (IsAlpha(test))
						{
							if (num.Length > 0)
							{
								// alpha after number, terminate
								done = true;
							}
							else
							{
								// alpha after alpha, start new
								cmd += (char)test;
							}
						}
						else if (IsNumeric(test))
						{
							// number required after alpha
							num += (char)test;
						}
						else if (test == '-')
						{
							// sign terminates number
							if (num.Length > 0)
							{
								// second hypen start new
								done = true;
							}
							else
							{
								// first hypen start new
								num += (char)test;
							}
						}
						else if (test == ' ')
						{
							// space used to terminate command
							spc += (char)test;
						}
						else
						{
							// all other bytes terminate
							done = true;
						}
						break;
				}
				if (done)
				{
					// proccess command, cmd, num, spc
					if (string.Compare(cmd, @"\page", false) != 0)
					{
						StringOut(temp, ref tlen, cmd);
						StringOut(temp, ref tlen, num);
						StringOut(temp, ref tlen, spc);
					}
					cmd = string.Empty;
					num = string.Empty;
					spc = string.Empty;
				}
				// Markers are recognised only when no word is open; a '$' right after a word ends
				// that word first.
				if (done)
				{
					// Single byte process
					if (test == '\\')
					{
						// Direct substitution
						cmd += (char)test;
						dpos++;
					}
					else if (TestForString(data, dpos, LogicIf))
					{
						dpos += LogicIf.Length;
						depth++;
					}
					else if (TestForString(data, dpos, LogicElse))
					{
						dpos += LogicElse.Length;
						if (depth == 0)
						{
							ContentIn(data, ref dpos, temp, ref tlen);
							return;
						}
					}
					else if (TestForString(data, dpos, LogicEnd))
					{
						dpos += LogicEnd.Length;
						if (depth == 0) return;
						depth--;
					}
					else if (test == '{')
					{
						// Grouping nested
						stack.Add(tlen);
						// The output length at '{' is saved so the matching '}' can cut the group
						// back out.
						temp[tlen++] = test;
						dpos++;
					}
					else if (test == '}')
					{
						// Grouping ending
						int size = stack.Count;
						if (size > 0) //pop
						{
							size--;
							// Setting tlen back drops the '{' and everything written inside the
							// group.
							tlen = (int)stack[size];
							stack.RemoveAt(size);
						}
						else temp[tlen++] = test;
						dpos++;
					}
					else dpos++;
				}
				else dpos++;
			}
		}
		/// <summary>
		/// Returns a triangle whose tip is (x_1, y_1) and whose two barbs lie 20 degrees either
		/// side of the line toward (x_2, y_2). Each barb is len long, where len is four times the
		/// line width but at least 135, so a width of 19 gives 135. The tip point is then moved len
		/// - 45 along the line (90 here), so the caller's line starts inside the head.
		/// </summary>
		private Point[] ArrowHead(ref int x_1, ref int y_1, int x_2, int y_2, int w)
		{
			double dx = ((double)x_2)-((double)x_1);
			double dy = ((double)y_2)-((double)y_1);
			double a;
			if (dy == 0)
			{
				// Along the horizon
				if (dx > 0) a = 0.0;
				else a = Math.PI;
			}
			else
			{
				// A vertical line divides by zero, giving an infinite double that Atan turns into
				// plus or minus π/2; adding π when dx is negative turns the angle round for lines
				// that run left.
				a = Math.Atan(dy/dx);
				if (dx < 0) a += Math.PI;
			}
			double aa = (20.0 * Math.PI) / 180.0;
			double len = w * 4;
			if (len < 135) len = 135;
			int pa_x = x_1 + (int)(len * Math.Cos(a + aa));
			int pa_y = y_1 + (int)(len * Math.Sin(a + aa));
			int pm_x = x_1 + (int)((len - 45) * Math.Cos(a));
			int pm_y = y_1 + (int)((len - 45) * Math.Sin(a));
			int pb_x = x_1 + (int)(len * Math.Cos(a - aa));
			int pb_y = y_1 + (int)(len * Math.Sin(a - aa));
			Point[] out_set = new Point[3];
			out_set[0].X = x_1;
			out_set[0].Y = y_1;
			out_set[1].X = pa_x;
			out_set[1].Y = pa_y;
			out_set[2].X = pb_x;
			out_set[2].Y = pb_y;
			x_1 = pm_x;
			y_1 = pm_y;
			return out_set;
		}
		/// <summary>
		/// Rounds each point of the flattened path to integer coordinates.
		/// </summary>
		private Point[] PathPoints(GraphicsPath path)
		{
			int size = path.PointCount;
			Point[] points = new Point[size];
			for (int i = 0; i < size; i++)
			{
				PointF pf = path.PathPoints[i];
				points[i].X = Convert.ToInt32(pf.X);
				points[i].Y = Convert.ToInt32(pf.Y);
			}
			return points;
		}
		#endregion
		#region PROTECTED

		/// <summary>
		/// One font table entry: the \f index in effect and the name read before ';'.
		/// </summary>
		protected class MyFont
		{
			public int index;
			public string name;
			public MyFont()
			{
				index = 0;
				name = string.Empty;
			}
		}
		/// <summary>
		/// RGB components as ints; Test is true only when all three are equal.
		/// </summary>
		protected class MyColor
		{
			public int R;
			public int G;
			public int B;
			public MyColor()
			{
				R = 0;
				G = 0;
				B = 0;
			}
			public void Copy(MyColor c)
			{
				R = c.R;
				G = c.G;
				B = c.B;
			}
			public bool Test(MyColor c)
			{
				bool result = false;
				if (R == c.R && G == c.G && B == c.B) result = true;
				return result;
			}
		}
		/// <summary>
		/// A shape point; ptype 1 marks an arrowhead at this end, and ftype holds the 0 or 1 set by
		/// the arrow commands.
		/// </summary>
		protected class MyPoint
		{
			public int X;
			public int Y;
			public int ptype; // fill<<4 | arrow
			public int ftype; // fill<<4 | arrow
			public MyPoint()
			{
				X = 0;
				Y = 0;
				ptype = 0;
				ftype = 0;
			}
			public void Copy(MyPoint p)
			{
				X = p.X;
				Y = p.Y;
				ptype = p.ptype;
				ftype = p.ftype;
			}
		}
		/// <summary>
		/// Character formatting kept for each character of the paragraph buffer; Test decides where
		/// layout splits runs.
		/// </summary>
		protected class MyStyle
		{
			public int index;
			public int size;
			public bool bold;
			public bool under;
			public bool italic;
			public bool super;
			public bool sub;
			public bool hide;
			public MyColor c_text;
			public MyStyle()
			{
				index = 0;
				size = 0;
				bold = false;
				under = false;
				italic = false;
				super = false;
				sub = false;
				hide = false;
				c_text = new MyColor();
			}
			/// <summary>
			/// Allocates its own colour object, so the copy shares nothing with s.
			/// </summary>
			public MyStyle(MyStyle s)
			{
				c_text = new MyColor();
				Copy(s);
			}
			public void Copy(MyStyle s)
			{
				index = s.index;
				size = s.size;
				bold = s.bold;
				under = s.under;
				italic = s.italic;
				super = s.super;
				sub = s.sub;
				hide = s.hide;
				c_text.Copy(s.c_text);
			}
			public bool Test(MyStyle s)
			{
				bool result = false;
				if
				(
					index == s.index
					&& size == s.size
					&& bold == s.bold
					&& under == s.under
					&& italic == s.italic
					&& super == s.super
					&& sub == s.sub
					&& hide == s.hide
				)
				{
					result = c_text.Test(s.c_text);
				}
				return result;
			}
		}
		/// <summary>
		/// The shape being defined in the current group; count, xmax and ymax are all derived from
		/// points.
		/// </summary>
		protected class MyDraw
		{
			public int dtype;
			public int ftype;
			public MyPoint point_a;
			public MyPoint point_b;
			public Point[] points;
			public int p_index;
			public int x_pos;
			public int y_pos;
			public int x_size;
			public int y_size;
			public int wide;
			public MyColor c_line;
			public MyColor c_fill;
			public MyDraw()
			{
				dtype = 0;
				ftype = 0;
				point_a = new MyPoint();
				point_b = new MyPoint();
				points = new Point[0];
				p_index = 0;
				x_pos = 0;
				y_pos = 0;
				x_size = 0;
				y_size = 0;
				wide = 0;
				c_line = new MyColor();
				c_fill = new MyColor();
			}
			public int count
			{
				get { return points.Length; }
			}
			/// <summary>
			/// The largest X among the points, never below 0; polygons use it as the scale divisor.
			/// </summary>
			public int xmax
			{
				get
				{
					int max = 0;
					for (int i = 0, cnt = points.Length; i < cnt; i++)
					{
						if (max < points[i].X) max = points[i].X;
					}
					return max;
				}
			}
			public int ymax
			{
				get
				{
					int max = 0;
					for (int i = 0, cnt = points.Length; i < cnt; i++)
					{
						if (max < points[i].Y) max = points[i].Y;
					}
					return max;
				}
			}
			/// <summary>
			/// Deep copy, including a fresh points array.
			/// </summary>
			public void Copy(MyDraw d)
			{
				dtype = d.dtype;
				ftype = d.ftype;
				point_a.Copy(d.point_a);
				point_b.Copy(d.point_b);
				int cnt = d.points.Length;
				points = new Point[cnt];
				for (int i = 0; i < cnt; i++)
				{
					points[i].X = d.points[i].X;
					points[i].Y = d.points[i].Y;
				}
				p_index = d.p_index;
				x_pos = d.x_pos;
				y_pos = d.y_pos;
				x_size = d.x_size;
				y_size = d.y_size;
				wide = d.wide;
				c_line.Copy(d.c_line);
				c_fill.Copy(d.c_fill);
			}
		}
		/// <summary>
		/// Everything a brace group saves and restores: character style, alignment (0 left, 1
		/// center, 2 right, 3 justify), spacing, keep flags, pending tab type, tab stops,
		/// destination and shape.
		/// </summary>
		protected class MyGroup
		{
			public MyStyle style;
			public int align;
			public int s_above;
			public int s_below;
			public bool k_lines;
			public bool k_next;
			public int ttype;
			public ArrayList tabs;
			public int target;
			public MyDraw draw;
			public MyGroup()
			{
				style = new MyStyle();
				align = 0;
				s_above = 0;
				s_below = 0;
				k_lines = false;
				k_next = false;
				ttype = 0;
				tabs = new ArrayList();
				target = 0;
				draw = new MyDraw();
			}
			/// <summary>
			/// Copies every field except draw, so a nested group keeps the empty MyDraw from its
			/// own constructor.
			/// </summary>
			public void Copy(MyGroup g)
			{
				style.Copy(g.style);
				align = g.align;
				s_above = g.s_above;
				s_below = g.s_below;
				k_lines = g.k_lines;
				k_next = g.k_next;
				ttype = g.ttype;
				tabs.Clear();
				for (int i = 0, l = g.tabs.Count; i < l; i++) tabs.Add(g.tabs[i]);
				target = g.target;
			}
		}
		/// <summary>
		/// Section defaults in twips; \margl, \margr, \margt and \margb overwrite them and \sectd
		/// restores them.
		/// </summary>
		protected class MySect
		{
			public int pagex; //12240 Twips (8.5 inch) US
			public int pagey; //15840 Twips (11.0 inch) US
			public int mleft; // 1800 Twips (1.25 inch)
			public int mright; // 1800 Twips (1.25 inch)
			public int mtop; // 1440 Twips (1.00 inch)
			public int mbottom; // 1440 Twips (1.00 inch)
			public MySect()
			{
				pagex = 12240; // 8.5 inch (letter)
				pagey = 15840; //11.0 inch (letter)
				mleft = 1800; // 1.25 inch
				mright = 1800;
				mtop = 1440; // 1.00 inch
				mbottom = 1440;
			}
		}
		#endregion
	}
}

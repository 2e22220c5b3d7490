/*
 * Gives every stored record a header of record number, add, edit and delete dates and a
 * soft-delete flag, placed on top of the Table field handling. Delete, Undelete, Write, Update and
 * Copy each call CrashTest first. CrashTest compares the edit date held in memory, as loaded by
 * Read, with the DateEdit value now in the row. On a mismatch a CrashLegacy is returned and the
 * row is left as it was. Otherwise the dates are stamped as needed, and HeadOut and DataOut write
 * the header and the fields. A date with zero ticks stands for "unset" everywhere, and is stored
 * as DBNull or written as an empty markup element.
 */
namespace Library
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Text;

	public class TableLegacy : Table
	{
        #region Markup State
        /// <summary>
        /// Parse state for MarkupItem. root is the expected outer tag. open is true while inside
        /// it. text is true while inside a start-tag field element. name is the text field that
        /// receives the content, and is empty when that content is ignored.
        /// </summary>
        protected class MarkupState { public string root;   public TableModeMarkup mode;  public bool open;
            public bool text;   public string name;
            public MarkupState(string r, TableModeMarkup m) { root = r; mode = m;
                open = false; text = false; name = string.Empty; }
        }
        #endregion

		/// <summary>
		/// HeadOut reloads this value from the row, so the key the table assigns to a new row comes
		/// back into memory.
		/// </summary>
		protected long rnum;
		protected DateTime date_add;
		protected DateTime date_edit;
		protected DateTime date_delete;
		protected bool is_deleted;

		#region Constructors
		public TableLegacy()
		{
			rnum = 0;
			date_add = new DateTime(0);
			date_edit = new DateTime(0);
			date_delete = new DateTime(0);
			is_deleted = false;
		}

		public TableLegacy(string my_name) : base(my_name)
		{
			rnum = 0;
			date_add = new DateTime(0);
			date_edit = new DateTime(0);
			date_delete = new DateTime(0);
			is_deleted = false;
		}
		#endregion

		#region Properties
        public override long MyCRC {
            get { return GetCRC32(DateToText(date_edit)); } }

		/// <summary>
		/// IsDeleted holds -1 for a row created through Defaults and not yet written, 0 for a live
		/// row and 1 for a soft-deleted one.
		/// </summary>
		public override string Schema {
			get { return base.Schema +
				" ( Record       INTEGER  IDENTITY PRIMARY KEY, " +
				"DateAdd      DATETIME, " +
				"DateEdit     DATETIME, " +
				"DateDelete   DATETIME, " +
				"IsDeleted    INTEGER )"; } }

		public override string PrimaryKey {
			get { return "Record"; } }

		/// <summary>
		/// Only a row not yet passed through HeadOut keeps -1, because HeadOut always writes 0 or
		/// 1.
		/// </summary>
		public override string WhereNew {
			get { return "IsDeleted = -1"; } }

		public override string WhereThis {
			get { return "Record = " + rnum.ToString(); } }

		/// <summary>
		/// This selection leaves out both soft-deleted rows and unfinished new rows.
		/// </summary>
		public override string WhereAll {
			get { return "IsDeleted = 0"; } }

		public override string Defaults {
			get { return "(IsDeleted) VALUES (-1)"; } }

		public override string[] Internal {
			get { return new string[] {
				"Record",	"DateAdd",	"DateEdit",	"DateDelete",	"IsDeleted" }; } }

		public long Record { get { return rnum; } set { rnum = value; } }
		public DateTime DateAdd { get { return date_add; } }
		public DateTime DateEdit { get { return date_edit; } }
		public DateTime DateDelete { get { return date_delete; } }
		public bool IsDeleted { get { return is_deleted; } }
		#endregion

		/// <summary>
		/// The text feeds both markup and the CRC. Ticks below a millisecond are dropped, so two
		/// edit times less than a millisecond apart give the same text and the same CRC.
		/// </summary>
		public static string DateToText(DateTime d)
		{
			return d.ToString(@"MM/dd/yyyy HH:mm:ss.fff");
		}
		
		#region Tools
		/// <summary>
		/// The header fields are added before the base class adds its own. IsDeleted is limited to
		/// the range 0 to 1.
		/// </summary>
		public override void AllFields(ArrayList a)
		{
			// Base.
			a.Add(new FieldIdentity(@"Record"));
			a.Add(new FieldDateTime(@"DateAdd"));
			a.Add(new FieldDateTime(@"DateEdit"));
			a.Add(new FieldDateTime(@"DateDelete"));
			a.Add(new FieldInteger(@"IsDeleted", 0, 1));
			base.AllFields(a);
		}
		#endregion

		#region Markup
		public override string MarkupOut(TableModeMarkup m)
		{
			return MarkupOut(m, string.Empty);
		}

		/// <summary>
		/// attrib goes into the root tag unchanged. Real mode writes the header elements and Blank
		/// mode writes none, before the base markup is added.
		/// </summary>
		public string MarkupOut(TableModeMarkup m, string attrib)
		{
			// Header.
			string s = string.Empty;
			s = s + @"<" + Table.MarkupRoot + @" Name=""" + my_name + @""" " + attrib + @" >" + "\r\n";

			// Internal.
			switch (m)
			{
				case TableModeMarkup.Data:
					s = s + "\t" + @"<Record Data=""" + MyConvert.ToString(rnum) + @"""/>" + "\r\n";
					if (date_add.Ticks > 0) { s = s + "\t" + @"<DateAdd Data=""" + DateToText(date_add) + @"""/>" + "\r\n"; }
					else { s = s + "\t" + @"<DateAdd/>" + "\r\n"; }
					if (date_edit.Ticks > 0) { s = s + "\t" + @"<DateEdit Data=""" + DateToText(date_edit) + @"""/>" + "\r\n"; }
					else { s = s + "\t" + @"<DateEdit/>" + "\r\n"; }
					if (date_delete.Ticks > 0) { s = s + "\t" + @"<DateDelete Data=""" + DateToText(date_delete) + @"""/>" + "\r\n"; }
					else { s = s + "\t" + @"<DateDelete/>" + "\r\n"; }
					s = s + "\t" + @"<IsDeleted Data=""" + MyConvert.ToString(is_deleted) + @"""/>" + "\r\n";
				break;
				case TableModeMarkup.Schema:
				break;
			}

			// Base.
			s += base.BaseMarkup(m);

			// Trailer.
			s = s + @"</" + Table.MarkupRoot + @">" + "\r\n";
			return s;
		}

		public override void MarkupIn(TableModeMarkup m, string t)
		{
			MyXML x = new MyXML();
			x.FileText(t);
			// Every parsed item is fed to MarkupItem with a new state, and fields are overwritten
			// in place on this instance.
			x.Parse(new EventMyXMLItem(MarkupItem), new MarkupState(Table.MarkupRoot, m));
		}
		#endregion
		
		#region Processing
		public override Table Clone(bool has_data)
		{
			// When has_data is false the copy keeps the empty header that the constructor set.
			TableLegacy d = new TableLegacy(my_name);

			if (has_data)
			{
				d.rnum = rnum;
				d.date_add = date_add;
				d.date_edit = date_edit;
				d.date_delete = date_delete;
				d.is_deleted = is_deleted;
			}
			DataClone(d, has_data);
			return d;
		}

		public override void New()
		{
			rnum = 0;
			date_add = new DateTime(0);
			date_edit = new DateTime(0);
			date_delete = new DateTime(0);
			is_deleted = false;
		}

		/// <summary>
		/// Insert runs no conflict test. Add and edit times share one timestamp, so a Read that
		/// follows gives a DateEdit matching this object's.
		/// </summary>
		public override void Insert(DataTable table, int r, object context)
		{
			DateTime now = DateTime.Now;
			date_add = now;
			date_edit = now;
			HeadOut(table, r);
			DataOut(table, r);
		}

		public override Crash Delete(DataTable table, int r, object context, long crc_replace)
		{
			// A non-null result means nothing was written, and the caller has to resolve the
			// conflict before trying again.
			Crash c = CrashTest(date_edit, MyConvert.ToDateTime(table.Rows[r][@"DateEdit"]), crc_replace);
			if (c == null)
			{
				DateTime now = DateTime.Now;
				date_edit = now;
				date_delete = now;
				is_deleted = true;
				HeadOut(table, r);
				DataOut(table, r);
			}
			return c;
		}

		public override Crash Undelete(DataTable table, int r, object context, long crc_replace)
		{
			Crash c = CrashTest(date_edit, MyConvert.ToDateTime(table.Rows[r][@"DateEdit"]), crc_replace);
			if (c == null)
			{
				DateTime now = DateTime.Now;
				date_edit = now;
				// A delete date with zero ticks is stored as DBNull by HeadOut.
				date_delete = new DateTime(0);
				is_deleted = false;
				HeadOut(table, r);
				DataOut(table, r);
			}
			return c;
		}

		public override void Read(DataTable table, int r)
		{
			HeadIn(table, r);
			DataIn(table, r);
		}

		public override Crash Write(DataTable table, int r, object context, long crc_replace)
		{
			Crash c = CrashTest(date_edit, MyConvert.ToDateTime(table.Rows[r][@"DateEdit"]), crc_replace);
			if (c == null)
			{
				DateTime now = DateTime.Now;
				date_edit = now;
				HeadOut(table, r);
				DataOut(table, r);
			}
			return c;
		}

		/// <summary>
		/// Unlike Write, Update keeps date_edit as it is, so readers holding the current DateEdit
		/// still pass their conflict test afterwards.
		/// </summary>
		public override Crash Update(DataTable table, int r, object context, long crc_replace)
		{
			Crash c = CrashTest(date_edit, MyConvert.ToDateTime(table.Rows[r][@"DateEdit"]), crc_replace);
			if (c == null)
			{
				HeadOut(table, r);
				DataOut(table, r);
			}
			return c;
		}

		public override Crash Sync(DataTable table, int r)
		{
			// crc_replace is 0, so a row whose DateEdit is null gives that_crc 0 and never counts
			// as a conflict. Any other differing date does.
			Crash c = CrashTest(date_edit, MyConvert.ToDateTime(table.Rows[r][@"DateEdit"]), 0);
			return c;
		}

		public override Crash Copy(DataTable table, int r, long crc_replace)
		{
			Crash c = CrashTest(date_edit, MyConvert.ToDateTime(table.Rows[r][@"DateEdit"]), crc_replace);
			if (c == null)
			{
				HeadOut(table, r);
				DataOut(table, r);
			}
			return c;
		}

		/// <summary>
		/// Log loads the row and then changes only DateEdit in the row. The fields are not written
		/// back.
		/// </summary>
		public override void Log(DataTable table, int r, object context)
		{
			HeadIn(table, r);
			DataIn(table, r);
			DateTime now = DateTime.Now;
			date_edit = now;
			table.Rows[r][@"DateEdit"] = date_edit;
		}
		#endregion

		/// <summary>
		/// Copies the header into the row only where it differs, and reports whether anything, base
		/// data included, changed. A stored value that is not a long or DateTime counts as
		/// different and is replaced.
		/// </summary>
		public override bool CacheIn(DataTable table, int r)
		{
			bool t = false;

			object o = table.Rows[r][@"Record"];
			if ((!(o is long))||((long)o != rnum))
			{
				table.Rows[r][@"Record"] = rnum;
				t = true;
			}
			o = table.Rows[r][@"DateAdd"];
			if ((!(o is DateTime))||((DateTime)o != date_add))
			{
				table.Rows[r][@"DateAdd"] = date_add;
				t = true;
			}
			o = table.Rows[r][@"DateEdit"];
			if ((!(o is DateTime))||((DateTime)o != date_edit))
			{
				table.Rows[r][@"DateEdit"] = date_edit;
				t = true;
			}
			o = table.Rows[r][@"DateDelete"];
			if ((!(o is DateTime))||((DateTime)o != date_delete))
			{
				table.Rows[r][@"DateDelete"] = date_delete;
				t = true;
			}
			long l = (is_deleted ? 1 : 0);
			o = table.Rows[r][@"IsDeleted"];
			if ((!(o is long))||((long)o != l))
			{
				table.Rows[r][@"IsDeleted"] = l;
				t = true;
			}

			// Base.
			if (DataCache(table, r)) { t = true; }
			return t;
		}

		/// <summary>
		/// Marks the row deleted in place, and returns true only if IsDeleted was not already the
		/// long value 1.
		/// </summary>
		public override bool CacheOut(DataTable table, int r)
		{
			bool t = false;

			// Internal.
			object o = table.Rows[r][@"IsDeleted"];
			if ((!(o is long)) || ((long)o != 1))
			{
				table.Rows[r][@"IsDeleted"] = 1;
				t = true;
			}
			return t;
		}

		/// <summary>
		/// Before the root opens, only a start tag is checked, and it must match the root ignoring
		/// case. Other items that come before it are ignored. The root's Name attribute fills
		/// my_name only when my_name is empty.
		/// </summary>
		private void MarkupItem(object user, object item)
		{
			MarkupState state = (MarkupState)user;
			if (state.open)
			{
				if (item is MyXMLTagStart)
				{
					MyXMLTagStart s = (MyXMLTagStart)item;
					string name = s.name;
					switch (state.mode)
					{
						case TableModeMarkup.Data:
							// In Real mode a start tag opens a text-bearing field, and a second
							// start tag before its stop tag is an error. Content is kept only for
							// a known FieldText field.
							if (state.text) throw new Exception(@"Library.TableLegacy - Markup error {Unexpected element}");
							state.text = true; state.name = string.Empty;
							if (FieldTest(name))
							{
								Field f = FieldGet(name);
								if (f is FieldText)
								{
									state.name = name;
								}
							}
						break;
						case TableModeMarkup.Schema:
							throw new Exception(@"Library.TableLegacy - Markup error {Unexpected element """ + name + @"""}");
					}
				}
				else if (item is MyXMLTagEmpty)
				{
					MyXMLTagEmpty t = (MyXMLTagEmpty)item;
					string name = t.name;
					switch (state.mode)
					{
						case TableModeMarkup.Data:
							// An empty tag inside an open text element is an error.
							if (state.text) throw new Exception(@"Library.TableLegacy - Markup error {Unexpected element """ + name + @"""}");
							switch (name)
							{
								// Header elements return at once. Other names go to the field
								// lookup, and unknown names are skipped without error.
								case @"Record":
									rnum = t.list.Get(@"Data", @"0", @"Int64").GetInt64();
								return;

								case @"DateAdd":
									date_add = t.list.Get(@"Data", @"", @"DateTime").GetDateTime();
								return;

								case @"DateEdit":
									date_edit = t.list.Get(@"Data", @"", @"DateTime").GetDateTime();
								return;

								case @"DateDelete":
									date_delete = t.list.Get(@"Data", @"", @"DateTime").GetDateTime();
								return;

								case @"IsDeleted":
									is_deleted = t.list.Get(@"Data", @"False", @"Boolean").GetBoolean();
								return;
							}
							if (FieldTest(name))
							{
								Field f = FieldGet(name);
								MyXMLAtt a = t.list.Find(@"Data");
								// A field element with no Data attribute sets the field to null.
								if (a != null) { f.MyData = a.data; }
								else { f.MyData = null; }
							}
						break;
						case TableModeMarkup.Schema:
							// In Blank mode each empty tag defines a new field. A repeated name is
							// an error, and so is any start tag.
							if (FieldTest(name)) throw new Exception(@"Library.TableLegacy - Markup error {Duplicate field name """ + name + @"""}");
							FieldAdd(t);
						break;
					}
				}
				else if (item is MyXMLContent)
				{
					MyXMLContent t = (MyXMLContent)item;
					if (state.text)
					{
						if (state.name.Length > 0)
						{
							// The content is Base64 of UTF-8 text, so "aGk=" sets the field to
							// "hi".
							FieldGet(state.name).MyData = new UTF8Encoding().GetString(Convert.FromBase64String(t.text));
						}
					}
					else { throw new Exception(@"Library.TableLegacy - Markup error {Unexpected content}"); }
				}
				else if (item is MyXMLTagStop)
				{
					switch (state.mode)
					{
						case TableModeMarkup.Data:
							// In Real mode the first stop tag closes the open text element, and
							// only a stop tag with no text element open closes the root.
							if (state.text) { state.text = false; }
							else { state.open = false; }
						break;
						case TableModeMarkup.Schema:
							state.open = false;
						break;
					}
				}
			}
			else
			{
				if (item is MyXMLTagStart)
				{
					MyXMLTagStart s = (MyXMLTagStart)item;
					string name = s.name;
					if (string.Compare(name, state.root, true) == 0)
					{
						MyXMLAtt q = s.list.Find(@"Name");
						if ((q != null)&&(my_name.Length == 0)){my_name = q.GetString();}
						state.open = true;
					}
					else throw new Exception(@"Library.TableLegacy - Markup error {Invalid root """ + name + @""" (expected """ + state.root + @""")}");
				}
			}
		}

		/// <summary>
		/// Each date is turned into the CRC of its text, and a zero-tick date gives 0. A conflict
		/// needs the two CRCs to differ and the row's CRC to differ from crc_replace. Passing the
		/// row's current CRC as crc_replace therefore lets a save overwrite that exact version. For
		/// example, after "keep my changes" a save with crc_replace equal to that_crc goes through,
		/// but a row changed yet again still conflicts.
		/// </summary>
		private CrashLegacy CrashTest(DateTime this_date, DateTime that_date, long crc_replace)
		{
			CrashLegacy c = null;
			long this_crc = 0;
			if (this_date.Ticks > 0)
			{
				this_crc = GetCRC32(DateToText(this_date));
			}
			long that_crc = 0;
			if (that_date.Ticks > 0)
			{
				that_crc = GetCRC32(DateToText(that_date));
			}
			if ((this_crc != that_crc)&&(that_crc != crc_replace))
			{
				c = new CrashLegacy(my_name, rnum, this_crc, that_crc, this_date, that_date);
			}
			return c;
		}
		#region Modal Tools
		private void HeadIn(DataTable table, int r)
		{
			rnum = MyConvert.ToInt64(table.Rows[r][@"Record"]);
			date_add = MyConvert.ToDateTime(table.Rows[r][@"DateAdd"]);
			date_edit = MyConvert.ToDateTime(table.Rows[r][@"DateEdit"]);
			date_delete = MyConvert.ToDateTime(table.Rows[r][@"DateDelete"]);
			// Any nonzero value, the -1 of a fresh row included, loads as deleted.
			if (MyConvert.ToInt64(table.Rows[r][@"IsDeleted"]) == 0) { is_deleted = false; }
			else { is_deleted = true; }
		}

		private void HeadOut(DataTable table, int r)
		{
			// The key is taken from the row before anything is written, so the in-memory key
			// always follows the row being written.
			rnum = MyConvert.ToInt64(table.Rows[r][@"Record"]);
			if (date_add.Ticks > 0) { table.Rows[r][@"DateAdd"] = date_add; }
			else { table.Rows[r][@"DateAdd"] = System.DBNull.Value; }
			if (date_edit.Ticks > 0) { table.Rows[r][@"DateEdit"] = date_edit; }
			else { table.Rows[r][@"DateEdit"] = System.DBNull.Value; }
			if (date_delete.Ticks > 0) { table.Rows[r][@"DateDelete"] = date_delete; }
			else { table.Rows[r][@"DateDelete"] = System.DBNull.Value; }
			if (is_deleted) { table.Rows[r][@"IsDeleted"] = 1; }
			else { table.Rows[r][@"IsDeleted"] = 0; }
		}
		#endregion

	}
}

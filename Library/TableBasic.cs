/*
 * A stored record keyed by a GUID, with the GUID of the record it belongs to (ParentTable,
 * ParentGuid), add and edit dates and a soft-delete flag, placed on top of the Table field
 * handling. A new instance has a GUID of its own, which the inserted row takes. Conflicts are found
 * from the data itself: the CRC of the fields as this instance last read or wrote them is compared
 * with the CRC of the fields now in the row, and a difference gives a CrashBasic and leaves the row
 * as it was. A date with zero ticks stands for "unset" and is stored as DBNull.
 */
namespace Library
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Xml;

	public class TableBasic : Table
	{
		protected string my_guid;
		protected string parent_table;
		protected string parent_guid;
		protected DateTime date_add;
		protected DateTime date_edit;
		protected bool is_deleted;
		/// <summary>
		/// The CRC of the fields as last read or written; 0 before either.
		/// </summary>
		protected long data_crc;

		public TableBasic() { New(); }

		public TableBasic(string my_name) : base(my_name) { New(); }

		public static string NewGuid() { return Guid.NewGuid().ToString("B").ToUpper(); }

		#region Properties
		public override long MyCRC { get { return data_crc; } }

		public override string Schema {
			get { return base.Schema +
				" ( MyGuid       NVARCHAR(38) PRIMARY KEY, " +
				"ParentTable  NVARCHAR(64), " +
				"ParentGuid   NVARCHAR(38), " +
				"DateAdd      DATETIME, " +
				"DateEdit     DATETIME, " +
				"IsDeleted    INTEGER )"; } }

		public override string PrimaryKey { get { return "MyGuid"; } }

		/// <summary>
		/// The row that Defaults has just added carries this instance's GUID.
		/// </summary>
		public override string WhereNew { get { return WhereThis; } }

		public override string WhereThis { get { return "MyGuid = '" + my_guid.Replace("'", "''") + "'"; } }

		public override string WhereAll { get { return "IsDeleted = 0"; } }

		public override string Defaults { get { return "(MyGuid, IsDeleted) VALUES ('" + my_guid.Replace("'", "''") + "', -1)"; } }

		public override string[] Internal {
			get { return new string[] { "MyGuid", "ParentTable", "ParentGuid", "DateAdd", "DateEdit", "IsDeleted" }; } }

		public string MyGuid { get { return my_guid; } set { my_guid = value; } }
		public string ParentTable { get { return parent_table; } set { parent_table = value; } }
		public string ParentGuid { get { return parent_guid; } set { parent_guid = value; } }
		public DateTime DateAdd { get { return date_add; } }
		public DateTime DateEdit { get { return date_edit; } }
		public bool IsDeleted { get { return is_deleted; } }
		#endregion

		public override void AllFields(ArrayList a)
		{
			a.Add(new FieldString(@"MyGuid", 38));
			a.Add(new FieldString(@"ParentTable", 64));
			a.Add(new FieldString(@"ParentGuid", 38));
			a.Add(new FieldDateTime(@"DateAdd"));
			a.Add(new FieldDateTime(@"DateEdit"));
			a.Add(new FieldInteger(@"IsDeleted", 0, 1));
			base.AllFields(a);
		}

		#region Markup
		/// <summary>
		/// Data mode writes the header elements before the fields; Schema mode the field types only.
		/// </summary>
		public override string MarkupOut(TableModeMarkup m)
		{
			string s = @"<" + Table.MarkupRoot + @" Name=""" + MyXMLEscape.Out(my_name) + @""" >" + "\r\n";
			if (m == TableModeMarkup.Data)
			{
				s += "\t" + @"<MyGuid Data=""" + MyXMLEscape.Out(my_guid) + @"""/>" + "\r\n";
				s += "\t" + @"<ParentTable Data=""" + MyXMLEscape.Out(parent_table) + @"""/>" + "\r\n";
				s += "\t" + @"<ParentGuid Data=""" + MyXMLEscape.Out(parent_guid) + @"""/>" + "\r\n";
				s += "\t" + @"<DateAdd Data=""" + MyConvert.ToString(date_add.Ticks) + @"""/>" + "\r\n";
				s += "\t" + @"<DateEdit Data=""" + MyConvert.ToString(date_edit.Ticks) + @"""/>" + "\r\n";
				s += "\t" + @"<IsDeleted Data=""" + MyConvert.ToString(is_deleted) + @"""/>" + "\r\n";
			}
			s += base.BaseMarkup(m);
			s += @"</" + Table.MarkupRoot + @">" + "\r\n";
			return s;
		}

		/// <summary>
		/// Data mode reads the header and then the fields this table has (XmlPull); Schema mode adds a
		/// field for each element, as FieldAdd reads its type.
		/// </summary>
		public override void MarkupIn(TableModeMarkup m, string t)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(t);
			XmlElement root = doc.DocumentElement;
			if (string.Compare(root.Name, Table.MarkupRoot, true) != 0)
				throw new Exception(@"Library.TableBasic - Markup error {Invalid root """ + root.Name + @""" (expected """ + Table.MarkupRoot + @""")}");
			if (my_name.Length == 0) { my_name = root.GetAttribute(@"Name"); }
			if (m == TableModeMarkup.Schema)
			{
				MyXML x = new MyXML();
				x.FileText(t);
				x.Parse(new EventMyXMLItem(SchemaItem), null);
				return;
			}
			my_guid = HeadText(root, @"MyGuid", my_guid);
			parent_table = HeadText(root, @"ParentTable", parent_table);
			parent_guid = HeadText(root, @"ParentGuid", parent_guid);
			date_add = new DateTime(MyConvert.ToInt64(HeadText(root, @"DateAdd", "0")));
			date_edit = new DateTime(MyConvert.ToInt64(HeadText(root, @"DateEdit", "0")));
			is_deleted = MyConvert.ToBoolean(HeadText(root, @"IsDeleted", "False"));
			XmlPull(root);
		}

		private static string HeadText(XmlElement root, string name, string otherwise)
		{
			XmlElement e = root[name];
			return (e == null) ? otherwise : e.GetAttribute(@"Data");
		}

		private void SchemaItem(object user, object item)
		{
			MyXMLTagEmpty t = item as MyXMLTagEmpty;
			if (t == null) return;
			if (FieldTest(t.name)) throw new Exception(@"Library.TableBasic - Markup error {Duplicate field name """ + t.name + @"""}");
			FieldAdd(t);
		}
		#endregion

		#region Processing
		public override Table Clone(bool has_data)
		{
			TableBasic d = new TableBasic(my_name);
			if (has_data)
			{
				d.my_guid = my_guid;
				d.parent_table = parent_table;
				d.parent_guid = parent_guid;
				d.date_add = date_add;
				d.date_edit = date_edit;
				d.is_deleted = is_deleted;
				d.data_crc = data_crc;
			}
			DataClone(d, has_data);
			return d;
		}

		/// <summary>
		/// A new record: a new GUID, no parent, no dates.
		/// </summary>
		public override void New()
		{
			my_guid = NewGuid();
			parent_table = string.Empty;
			parent_guid = string.Empty;
			date_add = new DateTime(0);
			date_edit = new DateTime(0);
			is_deleted = false;
			data_crc = 0;
		}

		public override void Insert(DataTable table, int r, object context)
		{
			date_add = DateTime.Now;
			date_edit = date_add;
			Put(table, r);
		}

		public override Crash Delete(DataTable table, int r, object context, long crc_replace)
		{
			Crash c = CrashTest(table, r, crc_replace);
			if (c == null) { date_edit = DateTime.Now; is_deleted = true; Put(table, r); }
			return c;
		}

		public override Crash Undelete(DataTable table, int r, object context, long crc_replace)
		{
			Crash c = CrashTest(table, r, crc_replace);
			if (c == null) { date_edit = DateTime.Now; is_deleted = false; Put(table, r); }
			return c;
		}

		public override void Read(DataTable table, int r)
		{
			DataRow row = table.Rows[r];
			my_guid = MyConvert.ToString(row[@"MyGuid"]);
			parent_table = MyConvert.ToString(row[@"ParentTable"]);
			parent_guid = MyConvert.ToString(row[@"ParentGuid"]);
			date_add = MyConvert.ToDateTime(row[@"DateAdd"]);
			date_edit = MyConvert.ToDateTime(row[@"DateEdit"]);
			is_deleted = MyConvert.ToInt64(row[@"IsDeleted"]) != 0;
			DataIn(table, r);
			data_crc = DataCRC();
		}

		public override Crash Write(DataTable table, int r, object context, long crc_replace)
		{
			Crash c = CrashTest(table, r, crc_replace);
			if (c == null) { date_edit = DateTime.Now; Put(table, r); }
			return c;
		}

		/// <summary>
		/// Like Write, but the edit date stays.
		/// </summary>
		public override Crash Update(DataTable table, int r, object context, long crc_replace)
		{
			Crash c = CrashTest(table, r, crc_replace);
			if (c == null) { Put(table, r); }
			return c;
		}

		public override Crash Sync(DataTable table, int r)
		{
			return CrashTest(table, r, 0);
		}

		public override Crash Copy(DataTable table, int r, long crc_replace)
		{
			Crash c = CrashTest(table, r, crc_replace);
			if (c == null) { Put(table, r); }
			return c;
		}

		/// <summary>
		/// Loads the row and stamps only its edit date.
		/// </summary>
		public override void Log(DataTable table, int r, object context)
		{
			Read(table, r);
			date_edit = DateTime.Now;
			table.Rows[r][@"DateEdit"] = date_edit;
		}

		/// <summary>
		/// Copies the header and the fields into the row where they differ; true when anything did.
		/// </summary>
		public override bool CacheIn(DataTable table, int r)
		{
			DataRow row = table.Rows[r];
			object[] head = HeadValues();
			string[] names = Internal;
			bool t = false;
			for (int i = 0; i < names.Length; i++)
			{
				if (!object.Equals(row[names[i]], head[i])) { row[names[i]] = head[i]; t = true; }
			}
			if (DataCache(table, r)) { t = true; }
			return t;
		}

		/// <summary>
		/// Marks the row deleted in place; true when it was not already.
		/// </summary>
		public override bool CacheOut(DataTable table, int r)
		{
			object o = table.Rows[r][@"IsDeleted"];
			if ((o is long) && ((long)o == 1)) return false;
			table.Rows[r][@"IsDeleted"] = 1L;
			return true;
		}
		#endregion

		private object[] HeadValues()
		{
			return new object[] { my_guid, parent_table, parent_guid,
				(date_add.Ticks > 0) ? (object)date_add : System.DBNull.Value,
				(date_edit.Ticks > 0) ? (object)date_edit : System.DBNull.Value,
				is_deleted ? 1L : 0L };
		}

		/// <summary>
		/// Writes the header and the fields into the row and keeps the CRC of what was written.
		/// </summary>
		private void Put(DataTable table, int r)
		{
			object[] head = HeadValues();
			string[] names = Internal;
			for (int i = 0; i < names.Length; i++) { table.Rows[r][names[i]] = head[i]; }
			DataOut(table, r);
			data_crc = DataCRC();
		}

		/// <summary>
		/// A conflict needs the row's data to differ from the data this instance holds as read, and
		/// the row's CRC to differ from crc_replace, so passing the row's CRC lets a save overwrite
		/// that exact version. A row never read or written here (CRC 0) is not tested.
		/// </summary>
		private CrashBasic CrashTest(DataTable table, int r, long crc_replace)
		{
			string text = string.Empty;
			foreach (Field f in field_array) { text += Field.ObjectText(Field.ObjectIn(table.Rows[r][f.MyName])); }
			long that_crc = GetCRC32(text);
			if (data_crc != 0 && data_crc != that_crc && that_crc != crc_replace)
			{
				return new CrashBasic(my_name, my_guid, data_crc, that_crc);
			}
			return null;
		}
	}
}

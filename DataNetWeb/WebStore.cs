namespace DataNetWeb
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Xml;

	using Library;
	using DataNetCommon;

	/// <summary>
	/// The site's record store: the database that Store.Init of the web resource file names
	/// (ModeStore Local or Server, Server, Database, User, Password; a Local database file is taken
	/// beside the assembly unless its path is full) and the record kinds of Tables.XML, each a
	/// TableBasic with the fields listed there. Records hang under one another by ParentGuid below
	/// a single Root record. A table is made or brought up to its fields the first time a store
	/// of the process hands it out. Each insert is written down in History with who made it and
	/// why.
	/// </summary>
	public class WebStore
	{
		static Hashtable SchemaDone = new Hashtable();

		string RPath;
		string RName;
		Database TheDatabase;
		Hashtable Tables;
		TableBasic Root;

		/// <summary>
		/// The GUIDs of the records the user revised through this store, for the site to refresh.
		/// </summary>
		public ArrayList Revised;

		public WebStore()
		{
			AssemblyInfo info = new AssemblyInfo();

			this.RPath = info.RPath;
			this.RName = this.RPath + DataNetWeb.RFile;

			ResLoad rl = new ResLoad();
			InitFile init = new InitFile();
			init.FileText(rl.LoadString(this.RName + "|Store.Init"));

			DataModeStore mode = (string.Compare(init.GetString("ModeStore"), "Server", true) == 0)
				? DataModeStore.Server : DataModeStore.Local;
			string database = init.GetString("Database");
			if (mode == DataModeStore.Local && !Path.IsPathRooted(database))
				database = this.RPath + database;
			this.TheDatabase = new Database(mode, DataModeAccess.ReadWrite,
				init.GetString("Server"), database, init.GetString("User"), init.GetString("Password"));

			this.Tables = new Hashtable(StringComparer.OrdinalIgnoreCase);
			XmlDocument doc = rl.LoadXML(this.RName + "|Tables.XML");
			foreach (XmlNode n in doc.DocumentElement.ChildNodes)
			{
				if (n.NodeType != XmlNodeType.Element) continue;
				TableBasic t = new TableBasic();
				t.MarkupIn(TableModeMarkup.Schema, n.OuterXml);
				this.Tables[t.MyName] = t;
			}

			this.Root = null;
			this.Revised = new ArrayList();
		}

		/// <summary>
		/// The record kind of a table, also named with its extension ("TransItem.TelnoVio"), as a
		/// shape to clone or query with.
		/// </summary>
		public TableBasic GetTable(string name)
		{
			int i = name.IndexOf(DataNetType.Delimeter);
			string table = (i == -1) ? name : name.Substring(0, i);

			TableBasic t = (TableBasic)this.Tables[table];
			if (t == null)
				throw new Exception("WebStore - Unknown table \"" + table + "\"");

			string key = this.TheDatabase.MyConnect + "|" + t.MyName;
			lock (SchemaDone)
			{
				if (!SchemaDone.ContainsKey(key))
				{
					this.TheDatabase.Validate(true);
					this.TheDatabase.Schema(t, true);
					SchemaDone[key] = true;
				}
			}
			return t;
		}

		public TableBasic this[string name]
		{
			get { return this.GetTable(name); }
		}

		/// <summary>
		/// The Root record, made when the database has none.
		/// </summary>
		public TableBasic TheRoot
		{
			get
			{
				if (this.Root == null)
				{
					TableBasic shape = this.GetTable("Root");
					ArrayList found = this.TheDatabase.Query(shape, "IsDeleted = 0", "DateAdd");
					if (found.Count > 0)
					{
						this.Root = (TableBasic)found[0];
					}
					else
					{
						TableBasic t = (TableBasic)shape.Clone(false);
						t["Node"].MyData = "Root";
						this.Insert(t, "Website", "Root");
						this.Root = t;
					}
				}
				return this.Root;
			}
		}

		/// <summary>
		/// Runs each query of q and keeps in q.result the rows that stand under q.root_guid.
		/// </summary>
		public void RootQuery(BasicRootQuery q)
		{
			foreach (QueryItem qi in q.q_list)
			{
				ArrayList q_one = new ArrayList();
				q_one.Add(qi);
				foreach (TableBasic t in this.TheDatabase.Query(q_one))
				{
					if (this.IsUnder(t, q.root_guid, q.keep_deleted)) q.result.Add(t);
				}
			}
		}

		/// <summary>
		/// Reads the record with t's GUID into t.
		/// </summary>
		public void Read(TableBasic t)
		{
			this.GetTable(t.MyName);
			this.TheDatabase.Read(t);
		}

		/// <summary>
		/// The records below root as the schema shapes them: at each level the records of the
		/// level's table whose parent is the node above and that match its condition, in its order.
		/// </summary>
		public BasicTreeData Tree(BasicTreeSchema schema, string root)
		{
			BasicTreeData data = new BasicTreeData();
			data.my_child = this.Level(schema.my_child, root);
			return data;
		}

		/// <summary>
		/// Adds the record, reads it back (so that the numbers the database gives are in it) and
		/// writes down who added it and why.
		/// </summary>
		public void Insert(TableBasic t, string signature, string reason)
		{
			this.GetTable(t.MyName);
			this.TheDatabase.Insert(t, null);
			this.TheDatabase.Read(t);

			TableBasic h = (TableBasic)this.GetTable("History").Clone(false);
			h.ParentTable = t.MyName;
			h.ParentGuid = t.MyGuid;
			h["Signature"].MyData = signature;
			h["Reason"].MyData = reason;
			this.TheDatabase.Insert(h, null);
		}

		/// <summary>
		/// Saves the record over the row as it was read; a row changed by someone else in the
		/// meantime is left as it is and the save fails.
		/// </summary>
		public void Update(TableBasic t)
		{
			Crash c = this.TheDatabase.Update(t, null, 0);
			if (c != null)
				throw new Exception("WebStore.Update - \"" + t.MyName + "\" " + t.MyGuid + " was changed by someone else");
		}

		/// <summary>
		/// The database of the utility records (reconciliation), which is the site's database.
		/// </summary>
		public Database GetUtilityStore()
		{
			return this.TheDatabase;
		}

		public void UserRevised(string guid)
		{
			this.Revised.Add(guid);
		}

		ArrayList Level(ArrayList schemas, string parent_guid)
		{
			ArrayList nodes = new ArrayList();
			foreach (BasicNodeSchema s in schemas)
			{
				this.GetTable(s.my_table.MyName);
				string where = "ParentGuid = '" + Quote(parent_guid) + "'";
				if (s.where.Length > 0) where += " AND (" + s.where + ")";
				foreach (TableBasic t in this.TheDatabase.Query(s.my_table, where, s.order))
				{
					BasicNodeData n = new BasicNodeData(t);
					n.my_child = this.Level(s.my_child, t.MyGuid);
					nodes.Add(n);
				}
			}
			return nodes;
		}

		bool IsUnder(TableBasic t, string root_guid, bool keep_deleted)
		{
			string p_table = t.ParentTable;
			string p_guid = t.ParentGuid;
			while (p_guid.Length > 0)
			{
				if (string.Compare(p_guid, root_guid, true) == 0) return true;
				ArrayList found = this.TheDatabase.Query(this.GetTable(p_table),
					"MyGuid = '" + Quote(p_guid) + "'", string.Empty);
				if (found.Count == 0) return false;
				TableBasic parent = (TableBasic)found[0];
				if (parent.IsDeleted && !keep_deleted) return false;
				p_table = parent.ParentTable;
				p_guid = parent.ParentGuid;
			}
			return false;
		}

		static string Quote(string value)
		{
			return (value == null) ? string.Empty : value.Replace("'", "''");
		}
	}
}

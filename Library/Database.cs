/*
 * Keeps one database's connection settings and runs each table operation against either a local
 * SQLite file or a MariaDB server, with every method switching on mode_store into two parallel
 * branches that differ only in provider classes and error text. Table objects supply the SQL
 * pieces (MyName, WhereThis, WhereNew, Defaults, Schema) and do the row work on a filled
 * DataTable. This class opens a fresh connection per call, fetches the rows, hands row 0 to the
 * table and writes back through an adapter. Writing methods run in one transaction, check optional
 * TableLimit queries after saving and roll back on any error. Validate and Schema prepare the
 * database and its tables; the other methods fail when those are missing.
 */
using System;
using System.Collections;
using System.Data;
// Local mode runs on SQLite (Mono.Data.Sqlite) and Server mode on MariaDB (MySqlConnector): the
// provider names below stand for those engines' classes.
using OleDbConnection     = Mono.Data.Sqlite.SqliteConnection;
using OleDbTransaction    = Mono.Data.Sqlite.SqliteTransaction;
using OleDbCommand        = Mono.Data.Sqlite.SqliteCommand;
using OleDbDataAdapter    = Mono.Data.Sqlite.SqliteDataAdapter;
using OleDbCommandBuilder = Mono.Data.Sqlite.SqliteCommandBuilder;
using OleDbDataReader     = Mono.Data.Sqlite.SqliteDataReader;
using SqlConnection       = MySqlConnector.MySqlConnection;
using SqlTransaction      = MySqlConnector.MySqlTransaction;
using SqlCommand          = MySqlConnector.MySqlCommand;
using SqlDataAdapter      = MySqlConnector.MySqlDataAdapter;
using SqlCommandBuilder   = MySqlConnector.MySqlCommandBuilder;
using SqlDataReader       = MySqlConnector.MySqlDataReader;
using SqlConnectionStringBuilder = MySqlConnector.MySqlConnectionStringBuilder;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Library
{
	public class Database
	{
		/// <summary>
		/// Fixed at construction and never changed, since there is no setter; every method branches
		/// on it, so one instance always talks to one engine.
		/// </summary>
		private DataModeStore  mode_store ;
		private DataModeAccess mode_access;
		/// <summary>
		/// Server host for MariaDB; in Local mode a non-empty value turns the file path into a
		/// network share path (see ConnectFile).
		/// </summary>
		private string         my_server  ;
		/// <summary>
		/// Database name on the server, or the file path in Local mode.
		/// </summary>
		private string         my_database;
		private string         my_user    ;
		private string         my_password;
		/// <summary>
		/// Derived once from the five settings above by ConnectString; as none of them can change
		/// afterwards, it stays in step with them.
		/// </summary>
		private string         my_connect ;

		/// <summary>
		/// Copies the settings and rebuilds the connection string from them rather than copying
		/// d.my_connect; both give the same text because ConnectString depends only on these
		/// fields.
		/// </summary>
		public Database(Database d)
		{
			this.mode_store   = d.mode_store  ;
			this.mode_access  = d.mode_access ;
			this.my_server    = d.my_server   ;
			this.my_database  = d.my_database ;
			this.my_user      = d.my_user     ;
			this.my_password  = d.my_password ;
			this.my_connect   = ConnectString(
				this.mode_store ,
				this.mode_access,
				this.my_server  ,
				this.my_database,
				this.my_user    ,
				this.my_password
				);
		}

		/// <summary>
		/// Opens nothing: the settings are first used when a method opens a connection, so bad
		/// values only surface there, for example in Validate.
		/// </summary>
		public Database(
			DataModeStore  mode_store  ,
			DataModeAccess mode_access ,
			string         my_server   ,
			string         my_database ,
			string         my_user     ,
			string         my_password
			)
		{
			this.mode_store  = mode_store ;
			this.mode_access = mode_access;
			this.my_server   = my_server  ;
			this.my_database = my_database;
			this.my_user     = my_user    ;
			this.my_password = my_password;
			this.my_connect = ConnectString(
				this.mode_store ,
				this.mode_access,
				this.my_server  ,
				this.my_database,
				this.my_user    ,
				this.my_password
				);
		}

		public DataModeStore  ModeStore { get { return this.mode_store  ; } }
		public DataModeAccess ModeAccess{ get { return this.mode_access ; } }
		public string         MyServer  { get { return this.my_server   ; } }
		public string         MyDatabase{ get { return this.my_database ; } }
		public string         MyUser    { get { return this.my_user     ; } }
		public string         MyPassword{ get { return this.my_password ; } }
		public string         MyConnect { get { return this.my_connect  ; } }

		/// <summary>
		/// Makes sure the database itself exists, creating it when can_create is true and throwing
		/// otherwise; tables are left to Schema.
		/// </summary>
		public void Validate(bool can_create)
		{
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						// The file path is checked before any connection is opened; in Local mode
						// the server and database settings form a file path, not a connection.
						string an = this.ConnectFile(this.my_server, this.my_database);
						if(!File.Exists(an))
						{
							if(can_create)
							{
								AssemblyInfo ai = new AssemblyInfo();
								string path = ai.RPath;
								// The template database ships inside a resource file in the
								// assembly's RPath folder; Extract receives that file and the
								// entry name joined by '|', plus the target path.
								string file = path + "LibDatabase.NETRes";
								if(File.Exists(file))
								{
									ResLoad rl = new ResLoad();
									rl.Extract(file + @"|Database.MDB", an);
									// SQLite has no database password (Jet's ALTER DATABASE PASSWORD): the
									// copied template stays as it is.
								}
								else
								{
									throw(new Exception("File \"" + file + "\" is missing"));
								}
							}
							else
							{
								throw(new Exception("Database \"" + an + "\" not found"));
							}
						}
						break;
					case DataModeStore.Server:
						// Stays true unless a schema name matches my_database; the comparison
						// ignores case, so "Library" on the server matches a setting of "library".
						bool the_db_missing = true;
						// Connects to information_schema rather than to my_database, since the
						// target database may not exist yet; ReadWrite is passed whatever
						// this.mode_access holds.
						SqlConnection sCon_1 = new SqlConnection(ConnectString(
							DataModeStore.Server,
							DataModeAccess.ReadWrite,
							this.my_server,
							"information_schema",
							this.my_user,
							this.my_password
							));
						sCon_1.Open();
						try
						{
							SqlCommand sCmd_1 = new SqlCommand(
								"SELECT SCHEMA_NAME AS name FROM INFORMATION_SCHEMA.SCHEMATA",
								sCon_1
								);
							SqlDataReader dr_1 = sCmd_1.ExecuteReader();
							try
							{
								while(dr_1.Read())
								{
									object fv = dr_1["name"];
									// A DBNull schema name becomes null before conversion, so
									// DBNull never reaches MyConvert.
									if(fv is DBNull)
									{
										fv = null;
									}
									string db_name = MyConvert.ToString(fv);
									if(string.Compare(this.my_database, db_name, true) == 0)
									{
										the_db_missing = false;
										// Stops at the first match; later schemas are not read.
										break;
									}
								}
								// The reader is closed before the same connection runs CREATE
								// DATABASE, as the connection can carry only one open reader at a
								// time.
								dr_1.Close();
							}
							catch(Exception)
							{
								dr_1.Close();
								throw;
							}
							if(the_db_missing)
							{
								if(can_create)
								{
									try
									{
										// The name is wrapped in backticks and any backtick inside
										// it doubled, e.g. my`db becomes `my``db`.
										string sCmd_db = @"CREATE DATABASE `" + this.my_database.Replace("`", "``") + "`";
										SqlCommand sCmd_2 = new SqlCommand(sCmd_db, sCon_1);
										sCmd_2.ExecuteNonQuery();
									}
									catch(Exception)
									{
										throw;
									}
								}
								else
								{
									throw(new Exception(
										"Database \"" +
										this.my_database +
										"\" not found on server \"" +
										this.my_server +
										"\""
										));
								}
							}
							// Reached only when the database was found or has just been created.
							sCon_1.Close();
						}
						catch(Exception)
						{
							sCon_1.Close();
							throw;
						}
						break;
				}				
			}
			catch(Exception e)
			{
				// Only the message is carried into the new exception; a caller sees for example
				// Library.Database.Validate {Database "x" not found on server "y"}.
				throw new Exception("Library.Database.Validate {" + e.Message + "}");
			}
		}

		/// <summary>
		/// Builds one Table per table found in the database: each is a clone of my_base renamed to
		/// the table and given a Field for each column of a mapped type.
		/// </summary>
		public ArrayList GetSchema(Table my_base)
		{
			ArrayList al = new ArrayList();
			// Column names listed in my_base.Internal are skipped, compared without case, so those
			// columns never become fields.
			string[] bn = my_base.Internal;
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						try
						{
							// The Tables collection is a DataTable whose column positions are
							// looked up by name below.
							DataTable dt = oCon.GetSchema("Tables");
							// Both indexes stay 0 if their column names are not found, and the
							// first column is then read for that value.
							int in_type = 0;
							int in_name = 0;
							int i = 0;
							for(; i < dt.Columns.Count; i++)
							{
								switch(dt.Columns[i].ColumnName)
								{
									case "TABLE_TYPE":
										in_type = i;
										break;
									case "TABLE_NAME":
										in_name = i;
										break;
								}
							}
							ArrayList ontn = new ArrayList();
							i = 0;
							for(; i < dt.Rows.Count; i++)
							{
								// Only rows whose type is TABLE in any case are kept, so entries
								// of other types such as views are left out.
								if(string.Compare(dt.Rows[i].ItemArray[in_type].ToString(), "TABLE", true) == 0)
								{
									ontn.Add(dt.Rows[i].ItemArray[in_name].ToString());
								}
							}
							foreach(string cn in ontn)
							{
								// This SELECT is only used by FillSchema, which reads column
								// metadata into tt without loading rows.
								OleDbCommand oCmd = new OleDbCommand("SELECT * FROM " + cn, oCon);
								OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
								DataTable tt = new DataTable(cn);
								oDATA.FillSchema(tt, SchemaType.Source);
								// Clone(false) gives each result the settings of my_base; the
								// table name is then set directly on my_name.
								Table t = my_base.Clone(false);
								t.my_name = cn;
								int j, j_cnt = tt.Columns.Count;
								for(j = 0; j < j_cnt; j++)
								{
									DataColumn col = tt.Columns[j];
									string fn = col.ColumnName;
									bool do_skip = false;
									foreach(string in_fn in bn)
									{
										if(string.Compare(in_fn, fn, true) == 0)
										{
											do_skip = true;
											break;
										}
									}
									if(!do_skip)
									{
										Field f_set = null;
										// Mapping goes by the .NET type name; columns of any other
										// type, for example byte arrays or booleans, get no Field
										// and are left out of the Table.
										switch(col.DataType.ToString())
										{
											case "System.String":
												int mxl = col.MaxLength;
												// Strings longer than 255 become FieldText. A
												// MaxLength of -1, which DataColumn reports when no
												// length is known, is not above 255 and gives
												// FieldString(fn, -1).
												if(mxl > 255)
												{
													f_set = new FieldText(fn);
												}
												else
												{
													f_set = new FieldString(fn, mxl);
												}
												break;
											case "System.Int16":
											case "System.Int32":
											case "System.Int64":
												// An auto-increment column of any integer width
												// becomes the identity field; other integers get the
												// full long range as bounds, whatever their width.
												if(col.AutoIncrement)
												{
													f_set = new FieldIdentity(fn);
												}
												else
												{
													f_set = new FieldInteger(fn, long.MinValue, long.MaxValue);
												}
												break;
											case "System.Single":
											case "System.Double":
											case "System.Decimal":
												// Single, Double and Decimal columns all map to the
												// same FieldDecimal, with 0, 0 and the full decimal
												// range.
												f_set = new FieldDecimal(fn, 0, 0, decimal.MinValue, decimal.MaxValue);
												break;
											case "System.DateTime":
												f_set = new FieldDateTime(fn);
												break;
										}
										if(f_set != null)
										{
											t.FieldAdd(f_set);
										}
									}
								}
								// A table whose columns are all skipped or unmapped is still
								// added, with no fields of its own.
								al.Add(t);
							}
							oCon.Close();
						}
						catch(Exception)
						{
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						try
						{
							// The second restriction is the schema, which limits the list to
							// my_database; every row is taken as a table, without the TABLE type
							// filter the Local branch uses.
							DataTable st = sCon.GetSchema("Tables", new string[] { null, this.my_database });
							ArrayList snyn = new ArrayList();
							int i = 0;
							for(; i < st.Rows.Count; i++)
							{
								snyn.Add(st.Rows[i]["TABLE_NAME"].ToString());
							}
							foreach(string ctn in snyn)
							{
								// Same metadata-only read as the Local branch.
								SqlCommand sCmd = new SqlCommand("SELECT * FROM " + ctn, sCon);
								SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
								DataTable tt = new DataTable(ctn);
								sDATA.FillSchema(tt, SchemaType.Source);
								Table t = my_base.Clone(false);
								t.my_name = ctn;
								int j, j_cnt = tt.Columns.Count;
								for(j = 0; j < j_cnt; j++)
								{
									DataColumn col = tt.Columns[j];
									string fn = col.ColumnName;
									bool do_skip = false;
									foreach(string in_fn in bn)
									{
										if(string.Compare(in_fn, fn, true) == 0)
										{
											do_skip = true;
											break;
										}
									}
									if(!do_skip)
									{
										Field f_set = null;
										switch(col.DataType.ToString())
										{
											case "System.String":
												int mxl = col.MaxLength;
												if(mxl > 255)
												{
													f_set = new FieldText(fn);
												}
												else
												{
													f_set = new FieldString(fn, mxl);
												}
												break;
											case "System.Int16":
											case "System.Int32":
											case "System.Int64":
												if(col.AutoIncrement)
												{
													f_set = new FieldIdentity(fn);
												}
												else
												{
													f_set = new FieldInteger(fn, long.MinValue, long.MaxValue);
												}
												break;
											case "System.Single":
											case "System.Double":
											case "System.Decimal":
												f_set = new FieldDecimal(fn, 0, 0, decimal.MinValue, decimal.MaxValue);
												break;
											case "System.DateTime":
												f_set = new FieldDateTime(fn);
												break;
										}
										if(f_set != null)
										{
											t.FieldAdd(f_set);
										}
									}
								}
								al.Add(t);
							}
							sCon.Close();
						}
						catch(Exception)
						{
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				// Any failure, in either branch, discards the tables gathered so far.
				throw new Exception("Library.Database.GetSchema {" + e.Message + "}");
			}
			return al;
		}

		/// <summary>
		/// Brings one table in line with its Table definition: creates the table if it is absent
		/// and adds or alters columns, inside one transaction, or throws when can_create is false
		/// and something differs.
		/// </summary>
		public void Schema(Table t, bool can_create)
		{
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							OleDbCommand oCmd = new OleDbCommand("SELECT * FROM " + t.MyName, oCon, oTr);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);
							// The loop takes a second pass after CREATE TABLE, so the new table's
							// columns are re-read and checked like those of any existing table; it
							// ends only once a schema read returns columns.
							bool is_valid = false;
							do
							{
								DataTable dt = new DataTable(t.MyName);
								try
								{
									// A failure here, such as the table not existing, is swallowed
									// and leaves dt with no columns, which is what leads to
									// creation below.
									oDATA.FillSchema(dt, SchemaType.Source);
								}
								catch(Exception){}
								if(dt.Columns.Count == 0)
								{
									if(can_create)
									{
										// t.Schema holds the whole CREATE statement; EngineDDL
										// rewrites its wording for SQLite before it runs.
										OleDbCommand oCmd_c = new OleDbCommand(EngineDDL(t.Schema), oCon, oTr);
										oCmd_c.ExecuteNonQuery();
									}
									else
									{
										throw(new Exception(
											"Table \"" +
											t.MyName +
											"\" not found in database \"" +
											this.my_database +
											"\""
											));
									}
								}
								else
								{
									ArrayList fs = new ArrayList();
									// AllFields fills fs with the table's fields; each is matched
									// to a column by name.
									t.AllFields(fs);
									int i, i_set = fs.Count;
									for(i = 0; i < i_set; i++)
									{
										Field f = (Field)fs[i];
										string ddl_status = string.Empty;
										if(dt.Columns.Contains(f.MyName))
										{
											DataColumn c = dt.Columns[f.MyName];
											// When Valid returns true for the existing column, the
											// column is altered to f.Schema; a false result leaves
											// the column as it is.
											if(f.Valid(c))
											{
												ddl_status = @"ALTER COLUMN";
											}
										}
										else
										{
											// A field with no column of its name is added.
											ddl_status = @"ADD";
										}
										if(ddl_status.Length > 0)
										{
											if(can_create)
											{
												// Example: table Book and field Title with schema
												// NVARCHAR(80) give ALTER TABLE Book ADD Title
												// NVARCHAR(80), which EngineDDL passes on unchanged.
												string ddl_cmd =
													"ALTER TABLE " +
													t.MyName      +
													" " +
													ddl_status    +
													" " +
													f.MyName      +
													" " +
													f.Schema      ;
												// Runs in the same transaction as the rest, so on
												// SQLite a later failing field rolls back earlier
												// column changes too.
												OleDbCommand oCmd_enc = new OleDbCommand(EngineDDL(ddl_cmd), oCon, oTr);
												oCmd_enc.ExecuteNonQuery();
											}
											else
											{
												throw(new Exception(
													"Field \"" +
													f.MyName +
													"\" not found or not valid in table \"" +
													t.MyName +
													"\" in database \"" +
													this.my_database +
													"\""
													));
											}
										}
									}
									// Every field passed, so the loop ends here.
									is_valid = true;
								}
							}
							while(!is_valid);
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							// Any failure, including the exceptions raised when can_create is
							// false, rolls back this transaction before the exception moves on.
							oTr.Rollback();
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand("SELECT * FROM " + t.MyName, sCon, sTr);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);
							bool is_valid = false;
							do
							{
								DataTable dt = new DataTable(t.MyName);
								try
								{
									sDATA.FillSchema(dt, SchemaType.Source);
								}
								catch(Exception){}
								if(dt.Columns.Count == 0)
								{
									if(can_create)
									{
										// Same create step for MariaDB; EngineDDL applies the
										// MariaDB keyword changes instead.
										SqlCommand sCmd_c = new SqlCommand(EngineDDL(t.Schema), sCon, sTr);
										sCmd_c.ExecuteNonQuery();
									}
									else
									{
										throw(new Exception(
											"Table \"" +
											t.MyName +
											"\" not found in database \"" +
											this.my_database +
											"\" on server \"" +
											this.my_server +
											"\""
											));
									}
								}
								else
								{
									ArrayList fs = new ArrayList();
									t.AllFields(fs);
									int i, i_set = fs.Count;
									for(i = 0; i < i_set; i++)
									{
										Field f = (Field)fs[i];
										string ddl_status = string.Empty;
										if(dt.Columns.Contains(f.MyName))
										{
											DataColumn c = dt.Columns[f.MyName];
											if(f.Valid(c))
											{
												ddl_status = @"ALTER COLUMN";
											}
										}
										else
										{
											ddl_status = @"ADD";
										}
										if(ddl_status.Length > 0)
										{
											if(can_create)
											{
												string ddl_cmd =
													"ALTER TABLE " +
													t.MyName      +
													" " +
													ddl_status    +
													" " +
													f.MyName      +
													" " +
													f.Schema      ;
												// ALTER COLUMN here becomes MODIFY COLUMN through
												// EngineDDL.
												SqlCommand sCmd_enc = new SqlCommand(EngineDDL(ddl_cmd), sCon, sTr);
												sCmd_enc.ExecuteNonQuery();
											}
											else
											{
												throw(new Exception(
													"Field \"" +
													f.MyName +
													"\" not found or not valid in table \"" +
													t.MyName +
													"\" in database \"" +
													this.my_database +
													"\" on server \"" +
													this.my_server +
													"\""
													));
											}
										}
									}
									is_valid = true;
								}
							}
							while(!is_valid);
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							sTr.Rollback();
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				// The message names Schema; the table name is only inside the inner message.
				throw new Exception("Library.Database.Schema {" + e.Message + "}");
			}
		}

		public void Insert(Table t, object context){ this.Insert(t, context, null); }
		/// <summary>
		/// Adds a new record: inserts a default row, reads it back, lets the Table fill it, saves
		/// it and then checks every TableLimit, all in one transaction.
		/// </summary>
		public void Insert(Table t, object context, ArrayList limit_list)
		{
			// Snapshot of the Table's data taken before anything changes; the outer catch puts it
			// back so a failed insert leaves the in-memory Table as it was on entry.
			string crash_markup = MyXMLText.Collapse(t.MarkupOut(TableModeMarkup.Data));
			if(limit_list == null)
			{
				// A null limit list means no limit checks.
				limit_list = new ArrayList();
			}
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							// t.Defaults supplies everything of the INSERT statement after the
							// table name.
							OleDbCommand oCmd_i = new OleDbCommand(
								"INSERT INTO " +
								t.MyName      +
								" "           +
								t.Defaults    ,
								oCon, oTr
								);
							oCmd_i.ExecuteNonQuery();	
							// WhereNew has to select the row just inserted; the adapter later
							// saves only the rows this SELECT returns.
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereNew       ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							// The command builder supplies the adapter's UPDATE command for the
							// rows this SELECT returns; oDATA.Update needs it to save the modified
							// row.
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(t.MyName);
							oDATA.Fill(dt);
							// The Table writes its values into row 0 of the freshly read row.
							t.Insert(dt, 0, context);
							oDATA.Update(dt);
							// Each limit query runs after the save inside the same transaction, so
							// it sees the new row. Its row count must lie within min_count to
							// max_count inclusive: with min 0, max 1 and a query returning 2 rows,
							// this throws and the insert is rolled back.
							foreach(TableLimit tl in limit_list)
							{
								// Local mode uses the limit's local query text; the Server branch
								// uses its server text.
								OleDbCommand oCmd_test = new OleDbCommand(tl.local, oCon, oTr);
								OleDbDataAdapter oDATA_test = new OleDbDataAdapter(oCmd_test);
								OleDbCommandBuilder oBLD_test = new OleDbCommandBuilder(oDATA_test);
								DataTable dt_test = new DataTable(t.MyName);
								oDATA_test.Fill(dt_test);
								int dt_test_cnt = dt_test.Rows.Count;
								if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
								{
									throw(new Exception(
										"Table limit failure (" +
										"Count=" + dt_test_cnt + ", " +
										"Min="   + tl.min_count + ", " +
										"Max="   + tl.max_count + ", " +
										"Query=\"" + tl.local + "\") " +
										"in database \"" +
										this.my_database +
										"\""
										));
								}
								// A true result from TestCRC also fails the limit and rolls the
								// insert back.
								if(tl.TestCRC(dt_test))
								{
									throw(new Exception(
										"Table limit failure (" +
										"Query=\"" + tl.local     + "\", " +
										"CRC=\""   + tl.crc_field + "=" + tl.crc_value + "\") " +
										"in database \"" +
										this.my_database +
										"\""
										));
								}
							}
							// Reached only after the save and every limit check have passed.
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							// Undoes the default row and the update together, then closes the
							// connection before rethrowing.
							oTr.Rollback();
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd_i = new SqlCommand(
								"INSERT INTO " +
								t.MyName      +
								" "           +
								t.Defaults    ,
								sCon, sTr
								);
							sCmd_i.ExecuteNonQuery();	
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereNew       ,
								sCon, sTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt = new DataTable(t.MyName);
							sDATA.Fill(dt);
							t.Insert(dt, 0, context);
							sDATA.Update(dt);
							foreach(TableLimit tl in limit_list)
							{
								// tl.server is the query text for MariaDB; the check is the same
								// as in the Local branch.
								SqlCommand sCmd_test = new SqlCommand(tl.server, sCon, sTr);
								SqlDataAdapter sDATA_test = new SqlDataAdapter(sCmd_test);
								SqlCommandBuilder sBLD_test = new SqlCommandBuilder(sDATA_test);
								DataTable dt_test = new DataTable(t.MyName);
								sDATA_test.Fill(dt_test);
								int dt_test_cnt = dt_test.Rows.Count;
								if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
								{
									throw(new Exception(
										"Table limit failure (" +
										"Count=" + dt_test_cnt + ", " +
										"Min="   + tl.min_count + ", " +
										"Max="   + tl.max_count + ", " +
										"Query=\"" + tl.server + "\") " +
										"in database \"" +
										this.my_database +
										"\" on server \"" +
										this.my_server +
										"\""
										));
								}
								if(tl.TestCRC(dt_test))
								{
									throw(new Exception(
										"Table limit failure (" +
										"Query=\"" + tl.server     + "\", " +
										"CRC=\""     + tl.crc_field + "=" + tl.crc_value + "\") " +
										"in database \"" +
										this.my_database +
										"\""
										));
								}
							}
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							sTr.Rollback();
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				// Puts back the Table's data captured on entry, undoing what t.Insert wrote into
				// it before the failure.
				t.MarkupIn(TableModeMarkup.Data, crash_markup);
				throw new Exception("Library.Database.Insert {" + e.Message + "}");
			}
		}

		public Crash Delete(Table t, object context, long crc_replace){ return this.Delete(t, context, crc_replace, null); }
		/// <summary>
		/// Deletes the record addressed by WhereThis through t.Delete and returns t.Delete's Crash;
		/// only when that is null are the change saved and the limits checked.
		/// </summary>
		public Crash Delete(Table t, object context, long crc_replace, ArrayList limit_list)
		{
			string crash_markup = MyXMLText.Collapse(t.MarkupOut(TableModeMarkup.Data));
			if(limit_list == null)
			{
				limit_list = new ArrayList();
			}
			// Stays null unless t.Delete returns a Crash.
			Crash ct = null;
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							// The SELECT runs inside the transaction, so the row read is the one
							// the adapter later writes back.
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(t.MyName);
							oDATA.Fill(dt);
							// Exactly one row must match: none or several abort the call before
							// the Table is touched.
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							// Row 0 is the only row. crc_replace is passed on to t.Delete; a
							// non-null Crash skips the save and the limit checks, and the
							// transaction then commits with nothing written.
							ct = t.Delete(dt, 0, context, crc_replace);
							if(ct == null)
							{
								oDATA.Update(dt);
								// Limits are checked after the save, in the same transaction, so a
								// failing limit undoes the delete.
								foreach(TableLimit tl in limit_list)
								{
									OleDbCommand oCmd_test = new OleDbCommand(tl.local, oCon, oTr);
									OleDbDataAdapter oDATA_test = new OleDbDataAdapter(oCmd_test);
									OleDbCommandBuilder oBLD_test = new OleDbCommandBuilder(oDATA_test);
									DataTable dt_test = new DataTable(t.MyName);
									oDATA_test.Fill(dt_test);
									int dt_test_cnt = dt_test.Rows.Count;
									if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
									{
										throw(new Exception(
											"Table limit failure (" +
											"Count=" + dt_test_cnt + ", " +
											"Min="   + tl.min_count + ", " +
											"Max="   + tl.max_count + ", " +
											"Query=\"" + tl.local + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
									if(tl.TestCRC(dt_test))
									{
										throw(new Exception(
											"Table limit failure (" +
											"Query=\"" + tl.local     + "\", " +
											"CRC=\""   + tl.crc_field + "=" + tl.crc_value + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
								}
							}
							// Also reached after a Crash, with nothing changed in the database.
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							oTr.Rollback();
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								sCon, sTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt = new DataTable(t.MyName);
							sDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							// Same single-row rule and Crash handling as the Local branch.
							ct = t.Delete(dt, 0, context, crc_replace);
							if(ct == null)
							{
								sDATA.Update(dt);
								foreach(TableLimit tl in limit_list)
								{
									SqlCommand sCmd_test = new SqlCommand(tl.server, sCon, sTr);
									SqlDataAdapter sDATA_test = new SqlDataAdapter(sCmd_test);
									SqlCommandBuilder sBLD_test = new SqlCommandBuilder(sDATA_test);
									DataTable dt_test = new DataTable(t.MyName);
									sDATA_test.Fill(dt_test);
									int dt_test_cnt = dt_test.Rows.Count;
									if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
									{
										throw(new Exception(
											"Table limit failure (" +
											"Count=" + dt_test_cnt + ", " +
											"Min="   + tl.min_count + ", " +
											"Max="   + tl.max_count + ", " +
											"Query=\"" + tl.server + "\") " +
											"in database \"" +
											this.my_database +
											"\" on server \"" +
											this.my_server +
											"\""
											));
									}
									if(tl.TestCRC(dt_test))
									{
										throw(new Exception(
											"Table limit failure (" +
											"Query=\"" + tl.server     + "\", " +
											"CRC=\""     + tl.crc_field + "=" + tl.crc_value + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
								}
							}
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							sTr.Rollback();
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				// Puts back the Table's data from before the call, undoing any change t.Delete
				// made to it.
				t.MarkupIn(TableModeMarkup.Data, crash_markup);
				throw new Exception("Library.Database.Delete {" + e.Message + "}");
			}
			return ct;
		}

		public Crash Undelete(Table t, object context, long crc_replace){ return this.Undelete(t, context, crc_replace, null); }
		/// <summary>
		/// Follows the same steps as Delete, with t.Undelete deciding the change to the addressed
		/// row.
		/// </summary>
		public Crash Undelete(Table t, object context, long crc_replace, ArrayList limit_list)
		{
			string crash_markup = MyXMLText.Collapse(t.MarkupOut(TableModeMarkup.Data));
			if(limit_list == null)
			{
				limit_list = new ArrayList();
			}
			Crash ct = null;
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(t.MyName);
							oDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							// A null Crash from t.Undelete lets the change be saved and the limits
							// checked; otherwise nothing is written.
							ct = t.Undelete(dt, 0, context, crc_replace);
							if(ct == null)
							{
								oDATA.Update(dt);
								foreach(TableLimit tl in limit_list)
								{
									OleDbCommand oCmd_test = new OleDbCommand(tl.local, oCon, oTr);
									OleDbDataAdapter oDATA_test = new OleDbDataAdapter(oCmd_test);
									OleDbCommandBuilder oBLD_test = new OleDbCommandBuilder(oDATA_test);
									DataTable dt_test = new DataTable(t.MyName);
									oDATA_test.Fill(dt_test);
									int dt_test_cnt = dt_test.Rows.Count;
									if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
									{
										throw(new Exception(
											"Table limit failure (" +
											"Count=" + dt_test_cnt + ", " +
											"Min="   + tl.min_count + ", " +
											"Max="   + tl.max_count + ", " +
											"Query=\"" + tl.local + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
									if(tl.TestCRC(dt_test))
									{
										throw(new Exception(
											"Table limit failure (" +
											"Query=\"" + tl.local     + "\", " +
											"CRC=\""   + tl.crc_field + "=" + tl.crc_value + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
								}
							}
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							oTr.Rollback();
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								sCon, sTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt = new DataTable(t.MyName);
							sDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							// Same decision on the MariaDB row.
							ct = t.Undelete(dt, 0, context, crc_replace);
							if(ct == null)
							{
								sDATA.Update(dt);
								foreach(TableLimit tl in limit_list)
								{
									SqlCommand sCmd_test = new SqlCommand(tl.server, sCon, sTr);
									SqlDataAdapter sDATA_test = new SqlDataAdapter(sCmd_test);
									SqlCommandBuilder sBLD_test = new SqlCommandBuilder(sDATA_test);
									DataTable dt_test = new DataTable(t.MyName);
									sDATA_test.Fill(dt_test);
									int dt_test_cnt = dt_test.Rows.Count;
									if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
									{
										throw(new Exception(
											"Table limit failure (" +
											"Count=" + dt_test_cnt + ", " +
											"Min="   + tl.min_count + ", " +
											"Max="   + tl.max_count + ", " +
											"Query=\"" + tl.server + "\") " +
											"in database \"" +
											this.my_database +
											"\" on server \"" +
											this.my_server +
											"\""
											));
									}
									if(tl.TestCRC(dt_test))
									{
										throw(new Exception(
											"Table limit failure (" +
											"Query=\"" + tl.server     + "\", " +
											"CRC=\""     + tl.crc_field + "=" + tl.crc_value + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
								}
							}
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							sTr.Rollback();
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				t.MarkupIn(TableModeMarkup.Data, crash_markup);
				// The Table's data is restored before the error is passed on.
				throw new Exception("Library.Database.Undelete {" + e.Message + "}");
			}
			return ct;
		}

		/// <summary>
		/// Loads the single record addressed by WhereThis into the Table; no transaction is opened,
		/// as nothing is written.
		/// </summary>
		public void Read(Table t)
		{
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						try
						{
						OleDbCommand oCmd = new OleDbCommand(
							"SELECT * FROM " +
							t.MyName         +
							" WHERE "        +
							t.WhereThis      ,
							oCon
							);
						OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
						OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
						DataTable dt = new DataTable(t.MyName);
						oDATA.Fill(dt);
						// Exactly one row must match; otherwise the Table is not read into.
						if(dt.Rows.Count == 0)
						{
							throw(new Exception(
								"Cannot find record \"" +
								t.WhereThis +
								"\" in table \"" +
								t.MyName +
								"\" in database \"" +
								this.my_database +
								"\""
								));
						}
						if(dt.Rows.Count > 1)
						{
							throw(new Exception(
								"Multiple records \"" +
								t.WhereThis +
								"\" in table \"" +
								t.MyName +
								"\" in database \"" +
								this.my_database +
								"\""
								));
						}
						// The Table takes its values from row 0.
						t.Read(dt, 0);
						oCon.Close();
						}
						catch(Exception)
						{
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						try
						{
						SqlCommand sCmd = new SqlCommand(
							"SELECT * FROM " +
							t.MyName         +
							" WHERE "        +
							t.WhereThis      ,
							sCon
							);
						SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
						SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
						DataTable dt_1 = new DataTable(t.MyName);
						sDATA.Fill(dt_1);
						if(dt_1.Rows.Count == 0)
						{
							throw(new Exception(
								"Cannot find record \"" +
								t.WhereThis +
								"\" in table \"" +
								t.MyName +
								"\" in database \"" +
								this.my_database +
								"\" on server \"" +
								this.my_server +
								"\""
								));
						}
						if(dt_1.Rows.Count > 1)
						{
							throw(new Exception(
								"Multiple records \"" +
								t.WhereThis +
								"\" in table \"" +
								t.MyName +
								"\" in database \"" +
								this.my_database +
								"\" on server \"" +
								this.my_server +
								"\""
								));
						}
						// Same single-row read on MariaDB.
						t.Read(dt_1, 0);
						sCon.Close();
						}
						catch(Exception)
						{
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				// Read does not snapshot the Table, so a failure after t.Read has no earlier data
				// to restore.
				throw new Exception("Library.Database.Read {" + e.Message + "}");
			}
		}

		public Crash Write(Table t, object context, long crc_replace){ return Write(t, context, crc_replace, null); }
		/// <summary>
		/// Follows the same steps as Delete, with t.Write deciding the row's new values.
		/// </summary>
		public Crash Write(Table t, object context, long crc_replace, ArrayList limit_list)
		{
			string crash_markup = MyXMLText.Collapse(t.MarkupOut(TableModeMarkup.Data));
			if(limit_list == null)
			{
				limit_list = new ArrayList();
			}
			Crash ct = null;
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(t.MyName);
							oDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							// t.Write changes row 0 in memory, and oDATA.Update sends that change
							// through the builder's commands; a non-null Crash leaves the database
							// untouched.
							ct = t.Write(dt, 0, context, crc_replace);
							if(ct == null)
							{
								oDATA.Update(dt);
								foreach(TableLimit tl in limit_list)
								{
									OleDbCommand oCmd_test = new OleDbCommand(tl.local, oCon, oTr);
									OleDbDataAdapter oDATA_test = new OleDbDataAdapter(oCmd_test);
									OleDbCommandBuilder oBLD_test = new OleDbCommandBuilder(oDATA_test);
									DataTable dt_test = new DataTable(t.MyName);
									oDATA_test.Fill(dt_test);
									int dt_test_cnt = dt_test.Rows.Count;
									if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
									{
										throw(new Exception(
											"Table limit failure (" +
											"Count=" + dt_test_cnt + ", " +
											"Min="   + tl.min_count + ", " +
											"Max="   + tl.max_count + ", " +
											"Query=\"" + tl.local + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
									if(tl.TestCRC(dt_test))
									{
										throw(new Exception(
											"Table limit failure (" +
											"Query=\"" + tl.local     + "\", " +
											"CRC=\""   + tl.crc_field + "=" + tl.crc_value + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
								}
							}
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							oTr.Rollback();
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								sCon, sTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt = new DataTable(t.MyName);
							sDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							// Same as the Local branch; the save and limit checks run only when
							// t.Write returns no Crash.
							ct = t.Write(dt, 0, context, crc_replace);
							if(ct == null)
							{
								sDATA.Update(dt);
								foreach(TableLimit tl in limit_list)
								{
									SqlCommand sCmd_test = new SqlCommand(tl.server, sCon, sTr);
									SqlDataAdapter sDATA_test = new SqlDataAdapter(sCmd_test);
									SqlCommandBuilder sBLD_test = new SqlCommandBuilder(sDATA_test);
									DataTable dt_test = new DataTable(t.MyName);
									sDATA_test.Fill(dt_test);
									int dt_test_cnt = dt_test.Rows.Count;
									if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
									{
										throw(new Exception(
											"Table limit failure (" +
											"Count=" + dt_test_cnt + ", " +
											"Min="   + tl.min_count + ", " +
											"Max="   + tl.max_count + ", " +
											"Query=\"" + tl.server + "\") " +
											"in database \"" +
											this.my_database +
											"\" on server \"" +
											this.my_server +
											"\""
											));
									}
									if(tl.TestCRC(dt_test))
									{
										throw(new Exception(
											"Table limit failure (" +
											"Query=\"" + tl.server     + "\", " +
											"CRC=\""     + tl.crc_field + "=" + tl.crc_value + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
								}
							}
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							sTr.Rollback();
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				t.MarkupIn(TableModeMarkup.Data, crash_markup);
				throw new Exception("Library.Database.Write {" + e.Message + "}");
			}
			return ct;
		}

		public Crash Update(Table t, object context, long crc_replace){ return this.Update(t, context, crc_replace, null); }
		/// <summary>
		/// Follows the same steps as Write, with t.Update deciding the change to the addressed row.
		/// </summary>
		public Crash Update(Table t, object context, long crc_replace, ArrayList limit_list)
		{
			string crash_markup = MyXMLText.Collapse(t.MarkupOut(TableModeMarkup.Data));
			if(limit_list == null)
			{
				limit_list = new ArrayList();
			}
			Crash ct = null;
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(t.MyName);
							oDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							// A null Crash from t.Update lets the change be saved and the limits
							// checked.
							ct = t.Update(dt, 0, context, crc_replace);
							if(ct == null)
							{
								oDATA.Update(dt);
								foreach(TableLimit tl in limit_list)
								{
									OleDbCommand oCmd_test = new OleDbCommand(tl.local, oCon, oTr);
									OleDbDataAdapter oDATA_test = new OleDbDataAdapter(oCmd_test);
									OleDbCommandBuilder oBLD_test = new OleDbCommandBuilder(oDATA_test);
									DataTable dt_test = new DataTable(t.MyName);
									oDATA_test.Fill(dt_test);
									int dt_test_cnt = dt_test.Rows.Count;
									if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
									{
										throw(new Exception(
											"Table limit failure (" +
											"Count=" + dt_test_cnt + ", " +
											"Min="   + tl.min_count + ", " +
											"Max="   + tl.max_count + ", " +
											"Query=\"" + tl.local + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
									if(tl.TestCRC(dt_test))
									{
										throw(new Exception(
											"Table limit failure (" +
											"Query=\"" + tl.local     + "\", " +
											"CRC=\""   + tl.crc_field + "=" + tl.crc_value + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
								}
							}
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							oTr.Rollback();
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								sCon, sTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt = new DataTable(t.MyName);
							sDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							// Same decision on the MariaDB row.
							ct = t.Update(dt, 0, context, crc_replace);
							if(ct == null)
							{
								sDATA.Update(dt);
								foreach(TableLimit tl in limit_list)
								{
									SqlCommand sCmd_test = new SqlCommand(tl.server, sCon, sTr);
									SqlDataAdapter sDATA_test = new SqlDataAdapter(sCmd_test);
									SqlCommandBuilder sBLD_test = new SqlCommandBuilder(sDATA_test);
									DataTable dt_test = new DataTable(t.MyName);
									sDATA_test.Fill(dt_test);
									int dt_test_cnt = dt_test.Rows.Count;
									if(dt_test_cnt < tl.min_count || dt_test_cnt > tl.max_count)
									{
										throw(new Exception(
											"Table limit failure (" +
											"Count=" + dt_test_cnt + ", " +
											"Min="   + tl.min_count + ", " +
											"Max="   + tl.max_count + ", " +
											"Query=\"" + tl.server + "\") " +
											"in database \"" +
											this.my_database +
											"\" on server \"" +
											this.my_server +
											"\""
											));
									}
									if(tl.TestCRC(dt_test))
									{
										throw(new Exception(
											"Table limit failure (" +
											"Query=\"" + tl.server     + "\", " +
											"CRC=\""     + tl.crc_field + "=" + tl.crc_value + "\") " +
											"in database \"" +
											this.my_database +
											"\""
											));
									}
								}
							}
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							sTr.Rollback();
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				t.MarkupIn(TableModeMarkup.Data, crash_markup);
				throw new Exception("Library.Database.Update {" + e.Message + "}");
			}
			return ct;
		}

		/// <summary>
		/// Passes the addressed row to t.Log and saves the result in a transaction; unlike Write it
		/// returns no Crash and checks no limits.
		/// </summary>
		public void Log(Table t, object context)
		{
			string crash_markup = MyXMLText.Collapse(t.MarkupOut(TableModeMarkup.Data));
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(t.MyName);
							oDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\""
									));
							}
							// Whatever t.Log writes into row 0 is saved unconditionally.
							t.Log(dt, 0, context);
							oDATA.Update(dt);
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							oTr.Rollback();
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								sCon, sTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt = new DataTable(t.MyName);
							sDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								throw(new Exception(
									"Cannot find record \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							if(dt.Rows.Count > 1)
							{
								throw(new Exception(
									"Multiple records \"" +
									t.WhereThis +
									"\" in table \"" +
									t.MyName +
									"\" in database \"" +
									this.my_database +
									"\" on server \"" +
									this.my_server +
									"\""
									));
							}
							// Same on MariaDB: the row is saved right after t.Log.
							t.Log(dt, 0, context);
							sDATA.Update(dt);
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							sTr.Rollback();
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				// The Table's data from before the call is restored on any failure.
				t.MarkupIn(TableModeMarkup.Data, crash_markup);
				throw new Exception("Library.Database.Log {" + e.Message + "}");
			}
		}

		/// <summary>
		/// Makes the addressed record exist and lets the Table store its cached values in it; when
		/// no row matches WhereThis, a default row is inserted and read back through WhereNew
		/// first.
		/// </summary>
		public void CacheIn(Table t)
		{
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(t.MyName);
							oDATA.Fill(dt);
							// Only a missing row leads to the insert; one or more matching rows go
							// to the else branch, which uses row 0.
							if(dt.Rows.Count == 0)
							{
								OleDbCommand oCmd_i = new OleDbCommand(
									"INSERT INTO " +
									t.MyName      +
									" "           +
									t.Defaults    ,
									oCon, oTr
									);
								oCmd_i.ExecuteNonQuery();
								OleDbCommand oCmd_1 = new OleDbCommand(
									"SELECT * FROM " +
									t.MyName         +
									" WHERE "        +
									t.WhereNew       ,
									oCon, oTr
									);
								OleDbDataAdapter oDATA_1 = new OleDbDataAdapter(oCmd_1);
								OleDbCommandBuilder oBLD_1 = new OleDbCommandBuilder(oDATA_1);
								DataTable dt_1 = new DataTable(t.MyName);
								oDATA_1.Fill(dt_1);
								// The row is saved only when t.CacheIn returns true.
								if(t.CacheIn(dt_1, 0))
								{
									oDATA_1.Update(dt_1);
								}
							}
							else
							{
								if(t.CacheIn(dt, 0))
								{
									oDATA.Update(dt);
								}
							}
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							// Errors inside this block are rolled back and not rethrown, so a
							// failed cache write does not reach the caller; only failures before
							// it, such as opening the connection or starting the transaction,
							// reach the outer catch.
							oTr.Rollback();
							oCon.Close();
						}
						break;
					case DataModeStore.Server:
						SqlConnection ssCon = new SqlConnection(this.my_connect);
						ssCon.Open();
						SqlTransaction ssTr = ssCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								ssCon, ssTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt = new DataTable(t.MyName);
							sDATA.Fill(dt);
							if(dt.Rows.Count == 0)
							{
								SqlCommand sCmd_i = new SqlCommand(
									"INSERT INTO " +
									t.MyName      +
									" "           +
									t.Defaults    ,
									ssCon, ssTr
									);
								sCmd_i.ExecuteNonQuery();
								SqlCommand sCmd_1 = new SqlCommand(
									"SELECT * FROM " +
									t.MyName         +
									" WHERE "        +
									t.WhereNew       ,
									ssCon, ssTr
									);
								SqlDataAdapter sDATA_1 = new SqlDataAdapter(sCmd_1);
								SqlCommandBuilder sBLD_1 = new SqlCommandBuilder(sDATA_1);
								DataTable dt_1 = new DataTable(t.MyName);
								sDATA_1.Fill(dt_1);
								// Same insert-then-cache path on MariaDB.
								if(t.CacheIn(dt_1, 0))
								{
									sDATA_1.Update(dt_1);
								}
							}
							else
							{
								if(t.CacheIn(dt, 0))
								{
									sDATA.Update(dt);
								}
							}
							ssTr.Commit();
							ssCon.Close();
						}
						catch(Exception)
						{
							// As in the Local branch, the error is not passed on after the
							// rollback.
							ssTr.Rollback();
							ssCon.Close();
						}
						break;
				}
			}
			catch(Exception e)
			{
				throw new Exception("Library.Database.CacheIn {" + e.Message + "}");
			}
		}

		/// <summary>
		/// Lets the Table take cached values from the addressed record and saves the row when
		/// t.CacheOut asks; a missing record is left alone and nothing is inserted.
		/// </summary>
		public void CacheOut(Table t)
		{
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(t.MyName);
							oDATA.Fill(dt);
							// With no matching row the transaction commits with no change.
							if(dt.Rows.Count != 0)
							{
								if(t.CacheOut(dt, 0))
								{
									oDATA.Update(dt);
								}
							}
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							// The rollback ends the call quietly; the error is not passed on.
							oTr.Rollback();
							oCon.Close();
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								sCon, sTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt = new DataTable(t.MyName);
							sDATA.Fill(dt);
							if(dt.Rows.Count != 0)
							{
								if(t.CacheOut(dt, 0))
								{
									sDATA.Update(dt);
								}
							}
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							// Same quiet rollback on MariaDB.
							sTr.Rollback();
							sCon.Close();
						}
						break;
				}
			}
			catch(Exception e)
			{
				throw new Exception("Library.Database.CacheOut {" + e.Message + "}");
			}
		}

		/// <summary>
		/// Hands the single addressed row to t.Sync and returns its Crash; no transaction is opened
		/// and no Update is issued, so changes t.Sync makes to the DataTable are not saved.
		/// </summary>
		public Crash Sync(Table t)
		{
			Crash ct = null;
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						try
						{
						OleDbCommand oCmd = new OleDbCommand(
							"SELECT * FROM " +
							t.MyName         +
							" WHERE "        +
							t.WhereThis      ,
							oCon
							);
						OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
						OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
						DataTable dt = new DataTable(t.MyName);
						oDATA.Fill(dt);
						if(dt.Rows.Count == 0)
						{
							throw(new Exception(
								"Cannot find record \"" +
								t.WhereThis +
								"\" in table \"" +
								t.MyName +
								"\" in database \"" +
								this.my_database +
								"\""
								));
						}
						if(dt.Rows.Count > 1)
						{
							throw(new Exception(
								"Multiple records \"" +
								t.WhereThis +
								"\" in table \"" +
								t.MyName +
								"\" in database \"" +
								this.my_database +
								"\""
								));
						}
						// Row 0 is the only row, after the checks above.
						ct = t.Sync(dt, 0);
						oCon.Close();
						}
						catch(Exception)
						{
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						try
						{
						SqlCommand sCmd = new SqlCommand(
							"SELECT * FROM " +
							t.MyName         +
							" WHERE "        +
							t.WhereThis      ,
							sCon
							);
						SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
						SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
						DataTable dt_s = new DataTable(t.MyName);
						sDATA.Fill(dt_s);
						if(dt_s.Rows.Count == 0)
						{
							throw(new Exception(
								"Cannot find record \"" +
								t.WhereThis +
								"\" in table \"" +
								t.MyName +
								"\" in database \"" +
								this.my_database +
								"\" on server \"" +
								this.my_server +
								"\""
								));
						}
						if(dt_s.Rows.Count > 1)
						{
							throw(new Exception(
								"Multiple records \"" +
								t.WhereThis +
								"\" in table \"" +
								t.MyName +
								"\" in database \"" +
								this.my_database +
								"\" on server \"" +
								this.my_server +
								"\""
								));
						}
						// Same call on the MariaDB row.
						ct = t.Sync(dt_s, 0);
						sCon.Close();
						}
						catch(Exception)
						{
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				throw new Exception("Library.Database.Sync {" + e.Message + "}");
			}
			return ct;
		}

		/// <summary>
		/// Writes the Table into the row addressed by WhereThis, inserting a default row first when
		/// none exists; returns t.Copy's Crash and saves only when it is null.
		/// </summary>
		public Crash Copy(Table t, long crc_replace)
		{
			Crash ct = null;
			try
			{
				switch(this.mode_store)
				{
					case DataModeStore.Local:
						OleDbConnection oCon = new OleDbConnection(this.my_connect);
						oCon.Open();
						OleDbTransaction oTr = oCon.BeginTransaction();
						try
						{
							OleDbCommand oCmd = new OleDbCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								oCon, oTr
								);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);	
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							// When the first read finds nothing, the default row is inserted and
							// the loop reads again with the same WhereThis query, so the inserted
							// row must match WhereThis for the loop to end.
							bool is_valid = false;
							do
							{
								DataTable dt = new DataTable(t.MyName);
								oDATA.Fill(dt);
								if(dt.Rows.Count == 0)
								{
									OleDbCommand oCmd_i = new OleDbCommand(
										"INSERT INTO " +
										t.MyName      +
										" "           +
										t.Defaults    ,
										oCon, oTr
										);
									oCmd_i.ExecuteNonQuery();
								}
								else
								{
									// Several matching rows abort the copy and roll the
									// transaction back.
									if(dt.Rows.Count > 1)
									{
										throw(new Exception(
											"Multiple records \"" +
											t.WhereThis +
											"\" in table \"" +
											t.MyName +
											"\" in database \"" +
											this.my_database +
											"\""
											));
									}
									// Unlike Write, no limits are checked and the Table's data is
									// not restored on failure.
									ct = t.Copy(dt, 0, crc_replace);
									if(ct == null)
									{
										oDATA.Update(dt);
									}
									// Set whether or not t.Copy returned a Crash; a Crash only
									// skips the save.
									is_valid = true;
								}
							}
							while(!is_valid);
							oTr.Commit();
							oCon.Close();
						}
						catch(Exception)
						{
							oTr.Rollback();
							oCon.Close();
							throw;
						}
						break;
					case DataModeStore.Server:
						SqlConnection sCon = new SqlConnection(this.my_connect);
						sCon.Open();
						SqlTransaction sTr = sCon.BeginTransaction();
						try
						{
							SqlCommand sCmd = new SqlCommand(
								"SELECT * FROM " +
								t.MyName         +
								" WHERE "        +
								t.WhereThis      ,
								sCon, sTr
								);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);	
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							bool is_valid = false;
							do
							{
								DataTable dt = new DataTable(t.MyName);
								sDATA.Fill(dt);
								if(dt.Rows.Count == 0)
								{
									SqlCommand sCmd_i = new SqlCommand(
										"INSERT INTO " +
										t.MyName      +
										" "           +
										t.Defaults    ,
										sCon, sTr
										);
									sCmd_i.ExecuteNonQuery();
								}
								else
								{
									if(dt.Rows.Count > 1)
									{
										throw(new Exception(
											"Multiple records \"" +
											t.WhereThis +
											"\" in table \"" +
											t.MyName +
											"\" in database \"" +
											this.my_database +
											"\" on server \"" +
											this.my_server +
											"\""
											));
									}
									// Same copy step on MariaDB.
									ct = t.Copy(dt, 0, crc_replace);
									if(ct == null)
									{
										sDATA.Update(dt);
									}
									is_valid = true;
								}
							}
							while(!is_valid);
							sTr.Commit();
							sCon.Close();
						}
						catch(Exception)
						{
							sTr.Rollback();
							sCon.Close();
							throw;
						}
						break;
				}
			}
			catch(Exception e)
			{
				throw new Exception("Library.Database.Copy {" + e.Message + "}");
			}
			return ct;
		}

		/// <summary>
		/// Wraps one table, where and order into a QueryItem and runs it through the list form.
		/// </summary>
		public ArrayList Query(Table t, string where, string order)
		{
			QueryItem qi = new QueryItem(t, where, order);
			ArrayList q_list = new ArrayList();
			q_list.Add(qi);
			return this.Query(q_list);
		}
		public ArrayList Query(ArrayList q_list)
		{
			return Query(q_list, null);
		}
		/// <summary>
		/// Runs each QueryItem in order and returns one list holding a Table per result row, across
		/// all items.
		/// </summary>
		public ArrayList Query(ArrayList q_list, QueryListProgress progress)
		{
			ArrayList al = new ArrayList();
			// Progress is reported only for more than one item. Example with 4 items: 0 at the
			// start, then 0, 25, 50 and 75 before each item, then 100 at the end.
			bool has_segments = false;
			if(q_list.Count > 1)
			{
				has_segments = true;
			}
			if(has_segments && progress != null)
			{
				progress(0);
			}
			for(int s = 0; s < q_list.Count; s ++)
			{
				if(has_segments && progress != null)
				{
					// Integer arithmetic: s * 100 is divided by the count, so with 3 items the
					// values are 0, 33 and 66.
					progress(s * 100/q_list.Count);
				}
				QueryItem qi = (QueryItem)q_list[s];                
				try
				{
					switch(this.mode_store)
					{
						case DataModeStore.Local:
							// Each item opens and closes its own connection; no transaction is
							// used.
							OleDbConnection oCon = new OleDbConnection(this.my_connect);
							oCon.Open();
							try
							{
							OleDbCommand oCmd = new OleDbCommand(qi.local, oCon);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(qi.t.MyName);
							oDATA.Fill(dt);
							int dt_cnt = dt.Rows.Count, r;
							for(r = 0; r < dt_cnt; r ++)
							{
								// Each row becomes its own clone of the item's Table, filled from
								// row r and then passed to qi.Trim.
								Table t_r = qi.t.Clone(false);
								t_r.Read(dt, r);
								qi.Trim(t_r);
								al.Add(t_r);
							}
							oCon.Close();
							}
							catch(Exception)
							{
								oCon.Close();
								throw;
							}
							break;
						case DataModeStore.Server:
							SqlConnection sCon = new SqlConnection(this.my_connect);
							sCon.Open();
							try
							{
							SqlCommand sCmd = new SqlCommand(qi.server, sCon);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt_1 = new DataTable(qi.t.MyName);
							sDATA.Fill(dt_1);
							int dt_cnt_1 = dt_1.Rows.Count, r_1;
							for(r_1 = 0; r_1 < dt_cnt_1; r_1 ++)
							{
								Table t_r = qi.t.Clone(false);
								t_r.Read(dt_1, r_1);
								qi.Trim(t_r);
								al.Add(t_r);
							}
							sCon.Close();
							}
							catch(Exception)
							{
								sCon.Close();
								throw;
							}
							break;
					}
				}
				catch(Exception e)
				{
					// A failure in any item ends the whole call; rows gathered from earlier items
					// are not returned.
					throw new Exception("Library.Database.Query {" + e.Message + "}");
				}
			}
			if(has_segments && progress != null)
			{
				progress(100);
			}
			return al;
		}

		public ArrayList List(
			string table_name,
			string key_field,
			string[] field_name,
			string where,
			string order
			)
		{
			// Wraps the arguments into a ListItem and runs it through the list form.
			ListItem li = new ListItem(table_name, key_field, field_name, where, order);
			ArrayList l_list = new ArrayList();
			l_list.Add(li);
			return this.List(l_list);
		}
		public ArrayList List(ArrayList l_list)
		{
			return List(l_list, null);
		}
		/// <summary>
		/// Returns one string per row, across all items in order: the key value followed by each
		/// listed field, separated by tabs.
		/// </summary>
		public ArrayList List(ArrayList l_list, QueryListProgress progress)
		{
			ArrayList al = new ArrayList();
			bool has_segments = false;
			if(l_list.Count > 1)
			{
				has_segments = true;
			}
			// Progress follows the same rule and steps as in Query.
			if(has_segments && progress != null)
			{
				progress(0);
			}
			for(int s = 0; s < l_list.Count; s ++)
			{
				if(has_segments && progress != null)
				{
					progress(s * 100/l_list.Count);
				}
				ListItem li = (ListItem)l_list[s];
				int i, i_set;
				// Field name prefixes: '$' marks a field returned as Base64 of its UTF-8 text and
				// '#' one returned as its CRC32. '$' is tested first, so '$#Name' sets both, while
				// '#$Name' is read as a column called '$Name'.
				string fixed_token = "$";
				string crc_token   = "#";
				// Builds the column list from the key field and each field name stripped of its
				// prefixes. Example: key ID with fields Name, $Note and #Code gives ID, Name,
				// Note, Code.
				string key = li.key_field;
				i_set = li.field_name.Length;
				for(i = 0; i < i_set; i ++)
				{	
					string tkn = li.field_name[i];
					if(tkn.StartsWith(fixed_token))
					{
						tkn = tkn.Substring(fixed_token.Length);
					}
					if(tkn.StartsWith(crc_token))
					{
						tkn = tkn.Substring(crc_token.Length);
					}
					key += ", " + tkn;
				}
				try
				{
					switch(this.mode_store)
					{
						case DataModeStore.Local:
							OleDbConnection oCon = new OleDbConnection(this.my_connect);
							oCon.Open();
							try
							{
								// SQLSelect.Local composes the statement from the table, the
								// column list, where and order.
								string lmd_ql_cmd = SQLSelect.Local(li.table_name, key, li.where, li.order);
								OleDbCommand oCmd = new OleDbCommand(lmd_ql_cmd, oCon);
								OleDbDataReader oRDR = oCmd.ExecuteReader();
								try
								{
									while(oRDR.Read())
									{
										string e = string.Empty;
										// Each value goes through Field.ObjectIn and
										// Field.ObjectText to become text; the key column is read
										// by its plain name.
										e += Field.ObjectText(Field.ObjectIn(oRDR[li.key_field]));
										i_set = li.field_name.Length;
										for(i = 0; i < i_set; i ++)
										{
											bool is_fixed = false;
											bool is_crc   = false;
											string tkn = li.field_name[i];
											if(tkn.StartsWith(fixed_token))
											{
												tkn = tkn.Substring(fixed_token.Length);
												is_fixed = true;
											}
											if(tkn.StartsWith(crc_token))
											{
												tkn = tkn.Substring(crc_token.Length);
												is_crc = true;
											}
											string n = Field.ObjectText(Field.ObjectIn(oRDR[tkn]));
											// Base64 output contains no tab, so a value encoded
											// here cannot split the entry into extra columns.
											if(is_fixed && n.Length > 0)
											{
												n = Convert.ToBase64String(new UTF8Encoding().GetBytes(n));
											}
											// When both prefixes are set, the CRC is taken of the
											// Base64 text, since encoding happens first.
											if(is_crc)
											{
												n = MyConvert.ToString(Table.GetCRC32(n));
											}
											// Example: key 7 and fields Name = Bob and #Code give
											// an entry of 7, a tab, Bob, a tab and the CRC text of
											// the code.
											e += "\t" + n;
										}
										al.Add(e);
									}
									oRDR.Close();
								}
								catch(Exception)
								{
									oRDR.Close();
									throw;
								}
								oCon.Close();
							}
							catch(Exception)
							{
								oCon.Close();
								throw;
							}
							break;
						case DataModeStore.Server:
							SqlConnection sCon = new SqlConnection(this.my_connect);
							sCon.Open();
							try
							{
								// SQLSelect.Server builds the MariaDB form of the same statement.
								string smd_ql_cmd = SQLSelect.Server(li.table_name, key, li.where, li.order);
								SqlCommand sCmd = new SqlCommand(smd_ql_cmd, sCon);
								SqlDataReader sRDR = sCmd.ExecuteReader();
								try
								{
									while(sRDR.Read())
									{
										string e = string.Empty;
										e += Field.ObjectText(Field.ObjectIn(sRDR[li.key_field]));
										i_set = li.field_name.Length;
										for(i = 0; i < i_set; i ++)
										{
											bool is_fixed = false;
											bool is_crc   = false;
											string tkn = li.field_name[i];
											if(tkn.StartsWith(fixed_token))
											{
												tkn = tkn.Substring(fixed_token.Length);
												is_fixed = true;
											}
											if(tkn.StartsWith(crc_token))
											{
												tkn = tkn.Substring(crc_token.Length);
												is_crc = true;
											}
											string n = Field.ObjectText(Field.ObjectIn(sRDR[tkn]));
											if(is_fixed && n.Length > 0)
											{
												n = Convert.ToBase64String(new UTF8Encoding().GetBytes(n));
											}
											if(is_crc)
											{
												n = MyConvert.ToString(Table.GetCRC32(n));
											}
											e += "\t" + n;
										}
										al.Add(e);
									}
									sRDR.Close();
								}
								catch(Exception)
								{
									sRDR.Close();
									throw;
								}
								sCon.Close();
							}
							catch(Exception)
							{
								sCon.Close();
								throw;
							}
							break;
					}
				}
				catch(Exception e)
				{
					// A failure in any item ends the call and drops entries gathered from earlier
					// items.
					throw new Exception("Library.Database.List {" + e.Message + "}");
				}
			}
			return al;
		}

		public int Count(string table_name, string key_field)
		{
			// An empty where means the item counts without a filter.
			return this.Count(table_name, key_field, string.Empty);
		}
		public int Count(string table_name, string key_field, string where)
		{
            CountItem ci = new CountItem(table_name, key_field, where);
			ArrayList c_list = new ArrayList();
			c_list.Add(ci);
			return this.Count(c_list);
		}
		/// <summary>
		/// Runs each CountItem's query, stores its row count back in ci.count and returns the sum
		/// over all items.
		/// </summary>
		public int Count(ArrayList c_list)
		{
			int total = 0;
			foreach(CountItem ci in c_list)
			{
				try
				{
					switch(this.mode_store)
					{
						case DataModeStore.Local:
							OleDbConnection oCon = new OleDbConnection(this.my_connect);
							oCon.Open();
							try
							{
							// The count is the number of rows the query returns, all fetched into
							// dt, not a value read from the result.
							OleDbCommand oCmd = new OleDbCommand(ci.local, oCon);
							OleDbDataAdapter oDATA = new OleDbDataAdapter(oCmd);
							OleDbCommandBuilder oBLD = new OleDbCommandBuilder(oDATA);
							DataTable dt = new DataTable(ci.table_name);
							oDATA.Fill(dt);
							ci.count = dt.Rows.Count;
							oCon.Close();
							}
							catch(Exception)
							{
								oCon.Close();
								throw;
							}
							break;
						case DataModeStore.Server:
							SqlConnection sCon = new SqlConnection(this.my_connect);
							sCon.Open();
							try
							{
							SqlCommand sCmd = new SqlCommand(ci.server, sCon);
							SqlDataAdapter sDATA = new SqlDataAdapter(sCmd);
							SqlCommandBuilder sBLD = new SqlCommandBuilder(sDATA);
							DataTable dt_1 = new DataTable(ci.table_name);
							sDATA.Fill(dt_1);
							ci.count = dt_1.Rows.Count;
							sCon.Close();
							}
							catch(Exception)
							{
								sCon.Close();
								throw;
							}
							break;
					}
				}
				catch(Exception e)
				{
					throw new Exception("Library.Database.Count {" + e.Message + "}");
				}
				// Added only after the item's query succeeded; a failure ends the call without a
				// total.
				total += ci.count;
			}
			return total;
		}

		/// <summary>
		/// Binary search for the highest identity value that has a row, probing one value at a time
		/// through Count; the result is exact when values 1 to k all exist and none above k, for k
		/// up to 2^30.
		/// </summary>
		public int PingIdentity(string table_name, string identity_name)
		{
			int tc = 30;
			// The step starts at 2^30 and halves on each of the 30 rounds, down to 1 in the last.
			int p = (int)Math.Pow(2, tc);
			int n = 1;
			for(int i = 0; i < tc; i ++)
			{
				int s = 1;
				if(this.Count(
					table_name,
					identity_name,
					identity_name + " = " + n
					) == 0)
				{
					// If 1 itself has no row the search stops at once, and the final check then
					// turns n into 0.
					if(i == 0)
					{
						break;
					}
					s = -1;
				}
				// Moves up by the halved step after a found value and down after a missing one.
				p /= 2;
				n += (p * s);
			}
			// After 30 rounds n is the last value found or one above it; this check takes one off
			// in the second case. Example with rows 1 to 5: probes go 1, 1+2^29, and down through
			// 1+2^k to 9, then 5 and 7, leaving n = 6, which has no row, so 5 is returned.
			if(this.Count(
				table_name,
				identity_name,
				identity_name + " = " + n
				) == 0)
			{
				n --;
			}
			return n;
		}

		// Utilities...

		private string ConnectFile(string the_server, string the_database)
		{
			// With a server name the file is reached as a network share path and each ':' becomes
			// '$', e.g. server host and database C:\data\lib.db give \\host\C$\data\lib.db; with
			// no server the database string is the path as given.
			string the_file = string.Empty;
			if(the_server.Length > 0)
			{
				the_file = (@"\\" + the_server + @"\" + the_database).Replace(':', '$');
			}
			else
			{
				the_file = the_database;
			}
			return the_file;
		}

		/// <summary>
		/// Builds the provider connection string for the given settings; Validate also calls it
		/// with other values to reach information_schema.
		/// </summary>
		private string ConnectString(
			DataModeStore  the_mode_store ,
			DataModeAccess the_mode_access,
			string         the_server     ,
			string         the_database   ,
			string         the_user       ,
			string         the_password
			)
		{
			string cs = string.Empty;
			switch(the_mode_store)
			{
				case DataModeStore.Local:
					string xfile = this.ConnectFile(the_server, the_database);
					string xmode = string.Empty;
					switch(the_mode_access)
					{
						// Read opens the file read-only; ReadWrite and Exclusive both open it
						// writable, with no separate exclusive setting.
						case DataModeAccess.Read:      xmode = "True"; break;
						case DataModeAccess.ReadWrite: xmode = "False"; break;
						case DataModeAccess.Exclusive: xmode = "False"; break;
					}
					// Example: path lib.db in Read mode gives Data Source=lib.db; Read Only=True;.
					cs =
						@"Data Source=" +
						xfile +
						"; Read Only=" +
						xmode +
						";";
					break;
				case DataModeStore.Server:
					// The builder turns the four values into key=value pairs, quoting any that
					// need it; the access mode plays no part on the server.
					SqlConnectionStringBuilder sqlcsb = new SqlConnectionStringBuilder();
					sqlcsb.Server = the_server;
					sqlcsb.Database = the_database;
					sqlcsb.UserID = the_user;
					sqlcsb.Password = the_password;
					cs = sqlcsb.ToString();
					break;
			}
			return cs;
		}

		// The tables write Jet and SQL Server DDL; SQLite and MariaDB take it with these words
		// changed.
		private string EngineDDL(string ddl)
		{
			if(this.mode_store == DataModeStore.Local)
			{
				// SQLite has no ALTER COLUMN: the column is made anew with its type and the data
				// copied over.
				Match m = Regex.Match(ddl, @"^ALTER TABLE (\S+) ALTER COLUMN (\S+) (.+)$");
				// Example: ALTER TABLE Book ALTER COLUMN Title NVARCHAR(80) becomes four
				// statements that add Title_New NVARCHAR(80), copy Title into it, drop Title and
				// rename Title_New to Title; they all run through one ExecuteNonQuery in Schema,
				// and the rebuilt column ends up last in the table.
				if(m.Success)
				{
					// Names are matched as runs without spaces, so a statement whose table or
					// column name holds a space does not match and falls through unchanged.
					string tn = m.Groups[1].Value, fn = m.Groups[2].Value, fn_new = fn + "_New";
					return "ALTER TABLE " + tn + " ADD " + fn_new + " " + m.Groups[3].Value + "; " +
						"UPDATE " + tn + " SET " + fn_new + " = " + fn + "; " +
						"ALTER TABLE " + tn + " DROP COLUMN " + fn + "; " +
						"ALTER TABLE " + tn + " RENAME COLUMN " + fn_new + " TO " + fn;
				}
				// Other SQLite statements only need the identity phrase reordered, e.g. ID INTEGER
				// IDENTITY PRIMARY KEY becomes ID INTEGER PRIMARY KEY AUTOINCREMENT.
				return ddl.Replace("IDENTITY PRIMARY KEY", "PRIMARY KEY AUTOINCREMENT");
			}
			// An identity column that is not the primary key must still be a key in MariaDB.
			ddl = Regex.Replace(ddl, @"IDENTITY(?!\s+PRIMARY KEY)", "AUTO_INCREMENT UNIQUE");
			// The lookahead step above must run first: it changes only IDENTITY not followed by
			// PRIMARY KEY, and this line then changes the rest. Example: Seq INTEGER IDENTITY
			// becomes Seq INTEGER AUTO_INCREMENT UNIQUE, while ID INTEGER IDENTITY PRIMARY KEY
			// becomes ID INTEGER AUTO_INCREMENT PRIMARY KEY; DATETIME gains millisecond precision.
			return ddl.Replace("IDENTITY", "AUTO_INCREMENT").Replace("NTEXT", "LONGTEXT").Replace("DATETIME", "DATETIME(3)").Replace("ALTER COLUMN", "MODIFY COLUMN");
		}

		/// <summary>
		/// Appends a condition to a where clause being built: the first one is joined with WHERE
		/// and later ones with AND. Example: an empty w and A=1 give " WHERE A=1"; that result with
		/// B=2 gives " WHERE A=1 AND B=2"; an empty where returns w unchanged.
		/// </summary>
		private string WhereClause(string w, string where)
		{
			if(where.Length > 0)
			{
				if(w.Length > 0)
				{
					w += @" AND ";
				}
				else
				{
					w += @" WHERE ";
				}
				w += where;
			}
			return w;
		}
	}
}

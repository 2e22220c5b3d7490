/*
 * Tests the Library Database class on its Local and Server engines, each under a name unique to
 * the test instance. Open makes sure the template archive sits where Validate looks for it and
 * then picks the engine. Tests call Validate(true) and then Schema before any record calls. The
 * tests cover schema growth, field round trips, write conflicts and their resolution, delete and
 * undelete, Update, Log and Sync, queries, lists, caching between the engines, errors for missing
 * objects, the conflict dialogs, and field exclusion in queries. Dispose removes the temporary
 * folder and drops the server database.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Library;
using MySqlConnector;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The record store (010, 023) on its two engines: Local is a SQLite file made from
    /// LibDatabase.NETRes|Database.MDB, Server a MariaDB database on the server that .ci/run
    /// starts (SUITE_DB_SERVER, SUITE_DB_USER, SUITE_DB_PASSWORD; README).
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// An environment variable that is unset or empty falls back to the given default.
        /// </summary>
        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        /// <summary>
        /// These settings are internal so DataNetWebTests can connect to the same server.
        /// </summary>
        internal static readonly string Server = Setting("SUITE_DB_SERVER", "127.0.0.1");
        internal static readonly string User = Setting("SUITE_DB_USER", "suite");
        internal static readonly string Password = Setting("SUITE_DB_PASSWORD", "suite");

        readonly string dir = ProgramFolder.TempDir();
        /// <summary>
        /// The same name serves as the Local file name and as the Server database name.
        /// </summary>
        readonly string name = "suite_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        Database Open(DataModeStore store)
        {
            // Validate copies the template from the folder the Library assembly was loaded from
            // (its CodeBase, the test's bin folder), so the program folder's archive goes there too.
            string archive = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Database).Assembly.CodeBase).LocalPath), "LibDatabase.NETRes");
            // The archive is copied only when it is missing, so the first test to run places it
            // and later tests reuse it.
            if (!File.Exists(archive))
                File.Copy(ProgramFolder.Path + "LibDatabase.NETRes", archive);
            // The Local engine takes the file path in the name position and empty server and
            // credential values.
            if (store == DataModeStore.Local)
                return new Database(store, DataModeAccess.ReadWrite, string.Empty, Path.Combine(dir, name + ".MDB"), string.Empty, string.Empty);
            return new Database(store, DataModeAccess.ReadWrite, Server, name, User, Password);
        }

        /// <summary>
        /// A MySqlException during the drop is ignored, so tests that only use the Local engine do
        /// not fail when no server can be reached.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(dir, true);
            var b = new MySqlConnectionStringBuilder { Server = Server, UserID = User, Password = Password };
            try
            {
                using (var c = new MySqlConnection(b.ToString()))
                {
                    c.Open();
                    new MySqlCommand("DROP DATABASE IF EXISTS `" + name + "`", c).ExecuteNonQuery();
                }
            }
            catch (MySqlException) { }
        }

        /// <summary>
        /// name_length lets a test declare a wider NameLast to model a later version of the table.
        /// Age is limited to 0 through 150, and Amount to 12 digits with 2 decimals, from 0 to
        /// 1000000.
        /// </summary>
        static TableLegacy Client(int name_length)
        {
            TableLegacy t = new TableLegacy("Client");
            t.FieldAdd(new FieldString("NameLast", name_length));
            t.FieldAdd(new FieldText("Note"));
            t.FieldAdd(new FieldInteger("Age", 0, 150));
            t.FieldAdd(new FieldDecimal("Amount", 12, 2, 0m, 1000000m));
            t.FieldAdd(new FieldBoolean("Smoker"));
            t.FieldAdd(new FieldDateTime("Born"));
            return t;
        }

        /// <summary>
        /// Each call reads the record into its own copy of the shape, so two copies of the same
        /// record can be changed independently.
        /// </summary>
        static TableLegacy Fetch(Database db, TableLegacy shape, long record)
        {
            TableLegacy t = (TableLegacy)shape.Clone(false);
            t.Record = record;
            db.Read(t);
            return t;
        }

        [Theory]
        [InlineData(DataModeStore.Local)]
        [InlineData(DataModeStore.Server)]
        public void ATableGoesThroughEveryJob(DataModeStore store)
        {
            Database db = Open(store);
            db.Validate(true);
            TableLegacy t = Client(20);
            db.Schema(t, true);

            // A later version of the table: a longer name and a new field.
            TableLegacy t2 = Client(40);
            t2.FieldAdd(new FieldString("NameFirst", 20));
            db.Schema(t2, true);
            // Schema with false succeeds here only because the table now matches t2. A mismatch
            // throws, as the missing-object test shows.
            db.Schema(t2, false);

            // The last name is 7 + 30 = 37 characters, which fits only after the field is widened
            // from 20 to 40. It also contains an apostrophe, which must survive quoting.
            t2["NameLast"].MyData = "O'Neil " + new string('x', 30);
            t2["NameFirst"].MyData = "Ann";
            t2["Note"].MyData = "line one\r\nline two";
            t2["Age"].MyData = 45;
            t2["Amount"].MyData = 1234.56m;
            t2["Smoker"].MyData = true;
            t2["Born"].MyData = new DateTime(1980, 2, 29);
            db.Insert(t2, null);
            // Insert assigns the record number, which is positive.
            long first = t2.Record;
            Assert.True(first > 0);
            TableLegacy extra = (TableLegacy)t2.Clone(true);
            extra["NameLast"].MyData = "Smith #2";
            extra["Age"].MyData = 30;
            db.Insert(extra, null);

            TableLegacy mine = Fetch(db, t2, first);
            TableLegacy theirs = Fetch(db, t2, first);
            Assert.Equal(t2["NameLast"].MyData, mine["NameLast"].MyData);
            Assert.Equal("line one\r\nline two", mine["Note"].MyData);
            // Integer fields come back as long, hence 45L.
            Assert.Equal(45L, mine["Age"].MyData);
            Assert.Equal(1234.56m, mine["Amount"].MyData);
            Assert.Equal(true, mine["Smoker"].MyData);
            Assert.Equal(new DateTime(1980, 2, 29), mine["Born"].MyData);
            Assert.False(mine.IsDeleted);

            theirs["Age"].MyData = 46;
            // The first write, with 0 as the last argument, goes through. The second write of a
            // stale copy returns a CrashLegacy carrying the other copy's DateEdit and a checksum,
            // and leaves the stored Age at 46.
            Assert.Null(db.Write(theirs, null, 0));
            mine["Age"].MyData = 47;
            Crash crash = db.Write(mine, null, 0);
            CrashLegacy legacy = Assert.IsType<CrashLegacy>(crash);
            Assert.Equal(TableLegacy.DateToText(theirs.DateEdit), TableLegacy.DateToText(legacy.that_date));
            Assert.Equal(46L, Fetch(db, t2, first)["Age"].MyData);
            // Keep my changes: the write goes through over exactly that version.
            Assert.Null(db.Write(mine, null, legacy.that_crc));
            Assert.Equal(47L, Fetch(db, t2, first)["Age"].MyData);

            Assert.Null(db.Delete(mine, null, 0));
            Assert.True(Fetch(db, t2, first).IsDeleted);
            // Two rows exist and one is deleted, yet Count under WhereAll gives 1, so WhereAll
            // leaves out deleted rows.
            Assert.Equal(1, db.Count("Client", "Record", t2.WhereAll));
            Assert.Null(db.Undelete(mine, null, 0));
            Assert.False(Fetch(db, t2, first).IsDeleted);

            // Update writes the fields but keeps DateEdit; Log only moves DateEdit, which Sync
            // then reports to anyone holding the older one.
            mine["Age"].MyData = 48;
            Assert.Null(db.Update(mine, null, 0));
            TableLegacy updated = Fetch(db, t2, first);
            Assert.Equal(48L, updated["Age"].MyData);
            // Sync returns null while the copy is current. After Log moves DateEdit, the same copy
            // gets a conflict, and a fresh read does not.
            Assert.Null(db.Sync(updated));
            db.Log(mine, null);
            Assert.IsType<CrashLegacy>(db.Sync(updated));
            Assert.Null(db.Sync(Fetch(db, t2, first)));

            // Only the first record, with Age 48, passes Age > 40. The extra record's 30 does not.
            ArrayList found = db.Query(t2, t2.WhereAll + " AND Age > 40", "NameLast");
            Assert.Single(found);
            Assert.Equal(first, ((TableLegacy)found[0]).Record);
            // A '#' inside a quoted value stays as it is.
            Assert.Equal(extra.Record, ((TableLegacy)Assert.Single(db.Query(t2, t2.WhereAll + " AND NameLast = 'Smith #2'", ""))).Record);
            Assert.Equal(2, db.Count("Client", "Record", t2.WhereAll));

            // Each row is tab-separated, with the key field first and then the listed fields in
            // order. A '$' prefix gives Base64 of the UTF-8 text, and a '#' prefix gives the CRC32
            // of the text, for example of "48".
            ArrayList list = db.List("Client", "Record", new[] { "NameFirst", "$NameLast", "#Age" }, t2.WhereAll, "Record");
            Assert.Equal(2, list.Count);
            string[] row = ((string)list[0]).Split('\t');
            Assert.Equal(first.ToString(), row[0]);
            Assert.Equal("Ann", row[1]);
            Assert.Equal((string)mine["NameLast"].MyData, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(row[2])));
            Assert.Equal(Table.GetCRC32("48").ToString(), row[3]);

            ArrayList tables = db.GetSchema(new TableLegacy());
            Table schema = (Table)Assert.Single(tables);
            Assert.IsType<FieldString>(schema["NameFirst"]);
            // The schema read back keeps the widened length of 40 for NameLast.
            Assert.Equal(40, ((FieldString)schema["NameLast"]).MaxLength);
            Assert.IsType<FieldText>(schema["Note"]);
        }

        [Fact]
        public void ARecordIsCachedFromTheServerIntoALocalDatabaseAndOutAgain()
        {
            Database server = Open(DataModeStore.Server);
            Database local = Open(DataModeStore.Local);
            TableLegacy t = Client(20);
            foreach (Database db in new[] { server, local })
            {
                db.Validate(true);
                db.Schema(t, true);
            }
            t["NameLast"].MyData = "Brown";
            t["Amount"].MyData = 99.5m;
            server.Insert(t, null);
            TableLegacy held = Fetch(server, t, t.Record);

            // CacheIn copies the server record into the local database under the same record
            // number and DateEdit.
            local.CacheIn(held);
            TableLegacy cached = Fetch(local, t, t.Record);
            Assert.Equal("Brown", cached["NameLast"].MyData);
            Assert.Equal(99.5m, cached["Amount"].MyData);
            Assert.Equal(TableLegacy.DateToText(held.DateEdit), TableLegacy.DateToText(cached.DateEdit));
            Assert.Equal(1, local.Count("Client", "Record", t.WhereAll));

            // A second CacheIn of a changed record updates the cached row in place.
            held["NameLast"].MyData = "Browne";
            local.CacheIn(held);
            Assert.Equal("Browne", Fetch(local, t, t.Record)["NameLast"].MyData);
            // The count with no filter still gives 1, so the second CacheIn changed the existing
            // row instead of adding one.
            Assert.Equal(1, local.Count("Client", "Record", string.Empty));

            // CacheOut marks only the local copy deleted. The server row stays live.
            local.CacheOut(held);
            Assert.True(Fetch(local, t, t.Record).IsDeleted);
            Assert.Equal(0, local.Count("Client", "Record", t.WhereAll));
            Assert.False(Fetch(server, t, t.Record).IsDeleted);
        }

        [Theory]
        [InlineData(DataModeStore.Local)]
        [InlineData(DataModeStore.Server)]
        public void AMissingDatabaseOrTableIsMadeOnlyWhenAllowed(DataModeStore store)
        {
            Database db = Open(store);
            // Validate(false) throws while the database is missing. After Validate(true) has
            // created it, Validate(false) passes.
            Exception e = Assert.Throws<Exception>(() => db.Validate(false));
            Assert.Contains("not found", e.Message);
            db.Validate(true);
            db.Validate(false);

            e = Assert.Throws<Exception>(() => db.Schema(Client(20), false));
            Assert.Contains("Table \"Client\" not found", e.Message);
            db.Schema(Client(20), true);
            // Schema(false) against a table whose NameLast was created with length 20 throws and
            // names that field when asked for length 30.
            e = Assert.Throws<Exception>(() => db.Schema(Client(30), false));
            Assert.Contains("Field \"NameLast\"", e.Message);

            TableLegacy gone = Client(20);
            gone.Record = 12345;
            e = Assert.Throws<Exception>(() => db.Read(gone));
            Assert.Contains("Cannot find record", e.Message);
        }

        [Fact]
        public void TheConflictDialogsGiveBackTheUsersChoice()
        {
            // Builds a real write conflict in the same way as the first test, then drives the two
            // dialogs from their Shown events so ShowDialog returns without any user input.
            Database db = Open(DataModeStore.Local);
            db.Validate(true);
            TableLegacy t = Client(20);
            db.Schema(t, true);
            t["NameLast"].MyData = "Grey";
            db.Insert(t, null);
            TableLegacy mine = Fetch(db, t, t.Record), theirs = Fetch(db, t, t.Record);
            Assert.Null(db.Write(theirs, null, 0));
            CrashLegacy crash = (CrashLegacy)db.Write(mine, null, 0);

            FormCrashList form = new FormCrashList(1f, new ArrayList { new CrashListItem("Client Grey", crash) });
            string before = null, after = null, keep_other = null;
            Exception failed = null;
            // The list's link opens the keep-mine-or-theirs dialog, where the user picks theirs.
            form.CrashListView = item =>
            {
                FormCrashLegacy dialog = new FormCrashLegacy(1f, (CrashLegacy)item.the_crash);
                dialog.Shown += (s, e) =>
                {
                    RadioButton other = (RadioButton)dialog.Controls["RadioKeepOther"];
                    keep_other = other.Text;
                    other.Checked = true;
                    ((Button)dialog.Controls["PushOK"]).PerformClick();
                };
                dialog.ShowDialog(form);
            };
            form.Shown += (s, e) =>
            {
                // Exceptions are saved in failed and asserted after ShowDialog returns, so a
                // failed step still reaches the OK click that closes the form.
                try
                {
                    CtrlLedger grid = (CtrlLedger)form.Controls["GridList"];
                    before = grid[2, 2];
                    // OnMouseClick is protected, so it is called through reflection to click the
                    // grid.
                    var click = typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    // The click point is taken from the grid's XAuto widths of columns 1 and 2 and
                    // its YAuto height of row 1, with fixed offsets added.
                    int x = grid.XAuto(1) + 16 + grid.XAuto(2) + 16 + 4, y = grid.YAuto(1) + 4;
                    click.Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
                    after = grid[2, 2];
                }
                catch (Exception x) { failed = x; }
                ((Button)form.Controls["PushOK"]).PerformClick();
            };
            Assert.Equal(DialogResult.OK, form.ShowDialog());
            Assert.Null(failed);
            Assert.Equal("Keep my changes", before);
            Assert.Equal(CrashModeResolve.KeepOther, crash.mode_resolve);
            Assert.Equal("Keep other changes", after);
            // The keep-other option's text starts with the other copy's edit date in M/d/yyyy
            // form.
            Assert.StartsWith("Keep other changes made " + theirs.DateEdit.ToString("M/d/yyyy"), keep_other);
        }

        [Fact]
        public void AQueryDropsExcludedFieldsAndEmptiesAStoredFormDownToItsLayout()
        {
            Database db = Open(DataModeStore.Local);
            db.Validate(true);
            TableLegacy t = Client(20);
            db.Schema(t, true);
            t["NameLast"].MyData = "Grey";
            t["Age"].MyData = 50;
            t["Note"].MyData = "<Form Page=\"1\"><Field Name=\"Income\">52000</Field><Field Name=\"Sign\"><![CDATA[J. Grey]]></Field></Form>";
            db.Insert(t, null);

            // A field listed with a trailing '!' is read with its stored form cleared of values
            // but keeping the markup. A field listed plainly is left out and reads as null.
            // Unlisted fields read normally.
            QueryItem q = new QueryItem(t, t.WhereAll, new[] { "Note!", "Age" });
            TableLegacy read = (TableLegacy)Assert.Single(db.Query(new ArrayList { q }));
            Assert.Equal("<Form Page=\"1\"><Field Name=\"Income\"></Field><Field Name=\"Sign\"></Field></Form>", read["Note"].MyData);
            Assert.Null(read["Age"].MyData);
            Assert.Equal("Grey", read["NameLast"].MyData);
        }
    }
}

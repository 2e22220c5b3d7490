/*
 * Covers the Library parts the product window relies on: the reflection loader of window classes,
 * MyStore with FileStore for saved cases, backups and per-gate folders, and the input limits of
 * MyDateEntry and MyRange. Store tests use a gate name made unique per run and delete the store
 * folder in finally.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class ProdWindowTests
    {
        // As the launcher calls it: LibProdWindow.DLL from the program folder, by reflection.
        static string LoadError(string dir, string name)
        {
            // The assembly is loaded by path and GetInfoXML is called on a fresh loader.
            // Reflection wraps what the method throws in TargetInvocationException, so
            // GetBaseException recovers the loader's own message.
            Type load = Assembly.LoadFrom(ProgramFolder.Path + "LibProdWindow.DLL").GetType("Library.ProdWindowLoad");
            Exception x = Assert.ThrowsAny<TargetInvocationException>(() =>
                load.GetMethod("GetInfoXML").Invoke(Activator.CreateInstance(load), new object[] { dir, name }));
            return x.GetBaseException().Message;
        }

        [Fact]
        public void LoaderNamesAMissingFileAMissingClassAndAWrongBaseType()
        {
            string dir = ProgramFolder.Path;
            string missing = LoadError(dir, "NoSuchWindow");
            // The message names the DLL path, built from the folder, the class name and ".DLL".
            Assert.StartsWith("ProdWindowLoad.GetInfoXML - Cannot load file \"" + dir + "NoSuchWindow.DLL\"", missing);

            string other = ProgramFolder.TempDir() + Path.DirectorySeparatorChar;
            // A copy of ULCalc.DLL under another name is searched for a class named after the
            // file, which it does not contain. ULCalc itself is found but is not a ProdWindow.
            File.Copy(dir + "ULCalc.DLL", other + "Other.DLL");
            Assert.Equal("ProdWindowLoad.GetInfoXML - Cannot find class \"Other\" in file \"" + other + "Other.DLL\"",
                LoadError(other, "Other"));

            Assert.Equal("ProdWindowLoad.GetInfoXML - Class \"ULCalc\" was not derived from Library.ProdWindow",
                LoadError(dir, "ULCalc"));
        }

        static MyStore NewStore(string dir)
        {
            MyStore store = new MyStore();
            // The GUID suffix keeps each test's gate folder apart from every other run.
            store.TheGate = "SuiteTest" + Guid.NewGuid().ToString("N");
            store.TheBuild = "SSL_UL";
            store.FileDir = dir;
            return store;
        }

        static void Drop(MyStore store)
        {
            // Removes the store folder and everything in it.
            Directory.Delete(store.PathToStore, true);
        }

        [Fact]
        public void StoredCaseComesBackWithItsTaggedPacketsAndSurvivesBackupAndRestore()
        {
            MyStore store = NewStore("Storage");
            try
            {
                Packet person = new Packet();
                person.Tag = "Person";
                person["ClientNameReverse"] = "Doe, Jane";
                person["ClientDOB"] = new DateTime(1970, 5, 17);
                Packet input = new Packet();
                input.Tag = "In";
                input["DBA", 45] = 250000m;
                input["ModePrem"] = 3;
                ArrayList list = new ArrayList { person, input };

                // Filter drops characters a file name cannot hold without putting spaces in their
                // place. The colon, slash, quotes and question mark go, and the spaces on both
                // sides of the slash remain, which leaves two spaces before Case after Trim.
                string name = FileStore.Filter(" Doe: Jane / \"Case\" 1? ").Trim();
                Assert.Equal("Doe Jane  Case 1", name);
                // Save writes the list under the filtered name, and Load returns the packets in
                // the same order with their Tags, dates and decimals intact.
                store.Save(null, new InitFile(), null, 1f, name, list);

                ArrayList back = store.Load(null, new InitFile(), null, 1f, name);
                Assert.Equal(2, back.Count);
                Packet p0 = (Packet)back[0], p1 = (Packet)back[1];
                Assert.Equal("Person", p0.Tag);
                Assert.Equal("Doe, Jane", p0.GetString("ClientNameReverse"));
                Assert.Equal(new DateTime(1970, 5, 17), p0.GetDateTime("ClientDOB"));
                Assert.Equal("In", p1.Tag);
                Assert.Equal(250000m, p1.GetDecimal("DBA", 45));
                Assert.Equal(3, p1.GetInt32("ModePrem"));

                // The default agent or client of a new case is read the same way.
                Assert.Equal(2, FileStore.Load(store.PathToStore, name).Count);

                // BackupTo writes the store to one file. After the case file is deleted the folder
                // is empty, and RestoreFrom brings the case back in a form FileStore.Load can
                // read.
                string backup = Path.Combine(ProgramFolder.TempDir(), "Storage.NETBackup");
                store.BackupTo(backup);
                File.Delete(store.PathToStore + name + FileStore.Extension);
                Assert.Empty(Directory.GetFiles(store.PathToStore));
                store.RestoreFrom(backup);
                ArrayList restored = FileStore.Load(store.PathToStore, name);
                Assert.Equal("Doe, Jane", ((Packet)restored[0]).GetString("ClientNameReverse"));
                Assert.Equal(250000m, ((Packet)restored[1]).GetDecimal("DBA", 45));
            }
            finally
            {
                Drop(store);
            }
        }

        [Fact]
        public void AgentAndClientStoresSitBesideTheBuildsOfTheirGate()
        {
            // Both stores share a gate. The agent store has no build and sits under the gate
            // folder, while the storage store sits under the SSL_UL build folder of that gate, and
            // Make creates each folder.
            MyStore agent = NewStore("Agent");
            agent.TheBuild = String.Empty;
            MyStore storage = NewStore("Storage");
            storage.TheGate = agent.TheGate;
            try
            {
                agent.Make();
                storage.Make();
                Assert.NotEqual(agent.PathToStore, storage.PathToStore);
                Assert.StartsWith(WorkPath.FolderGate(WorkPathType.User, agent.TheGate), agent.PathToStore);
                Assert.StartsWith(WorkPath.FolderBuild(WorkPathType.User, agent.TheGate, "SSL_UL"), storage.PathToStore);
                Assert.True(Directory.Exists(agent.PathToStore));
            }
            finally
            {
                Drop(agent);
                Drop(storage);
            }
        }

        [Fact]
        public void DateEntryKeepsTheDateInItsLimitsAndIgnoresTextThatIsNoDate()
        {
            // The culture is fixed so dates are read and printed as month/day/year.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            MyDateEntry date = new MyDateEntry();
            date.MinDate = new DateTime(1900, 1, 1);
            date.MaxDate = new DateTime(2020, 6, 30);
            // A value set past MaxDate is clamped to it.
            date.Value = new DateTime(2024, 1, 1);
            Assert.Equal(new DateTime(2020, 6, 30), date.Value);

            // Text2Value trims and parses the text, sets Value and returns it in short form. Text
            // that is not a date keeps the previous value, and a date before MinDate is moved up
            // to it.
            Assert.Equal("3/4/1961", date.Text2Value(" 3/4/1961 "));
            Assert.Equal(new DateTime(1961, 3, 4), date.Value);
            Assert.Equal("3/4/1961", date.Text2Value("not a date"));
            Assert.Equal("1/1/1900", date.Text2Value("12/31/1850"));

            // A maximum below the minimum drags the minimum (and the date) down with it.
            date.MaxDate = new DateTime(1899, 12, 31);
            Assert.Equal(new DateTime(1899, 12, 31), date.MinDate);
            Assert.Equal(new DateTime(1899, 12, 31), date.Value);
        }

        [Fact]
        public void RangeTakesBothLimitsAndMovesOtherAmountsOntoTheNearerOne()
        {
            MyRange range = new MyRange();
            // Both limits are inclusive: 3 goes up to the minimum of 25 and 5000 goes down to the
            // maximum of 1000.
            range.Min = 25m;
            range.Max = 1000m;
            Assert.True(range.IsValid(25m));
            Assert.True(range.IsValid(1000m));
            Assert.False(range.IsValid(24.99m));
            Assert.Equal(25m, range.Validate(3m));
            Assert.Equal(1000m, range.Validate(5000m));
        }
    }
}

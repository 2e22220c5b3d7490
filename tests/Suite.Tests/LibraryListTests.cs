/*
 * Exercises small Library helpers with fixed inputs and checks each result: birthday arithmetic in
 * PersonAge and MyAge, state code lookups in StateList and MyState, and the age-based sweep of a
 * FileCache folder. The state lookups include filling a combo box and overriding a list from an
 * InitFile. Each test builds its own objects, so nothing passes between tests except temporary
 * folders on disk.
 */
using System;
using System.IO;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>The plain Library helpers: ages (006), state lists (012), the file cache (024).</summary>
    public class LibraryListTests
    {
        [Fact]
        public void AgesCountLastAndNearestBirthday()
        {
            // With a birth date of 10 March 1980, the day before the 2026 birthday still counts 45
            // full years and the birthday itself counts 46. The nearest age turns to 46 at the
            // half-year point, so 9 September 2025 gives 45 and 10 September gives 46. A birth
            // date after the given day yields 0 rather than a negative age.
            DateTime dob = new DateTime(1980, 3, 10);
            Assert.Equal(45, PersonAge.CalcAgeLast(dob, new DateTime(2026, 3, 9)));
            Assert.Equal(46, PersonAge.CalcAgeLast(dob, new DateTime(2026, 3, 10)));
            Assert.Equal(45, PersonAge.CalcAgeNearest(dob, new DateTime(2025, 9, 9)));
            Assert.Equal(46, PersonAge.CalcAgeNearest(dob, new DateTime(2025, 9, 10)));
            Assert.Equal(46, PersonAge.CalcAgeNearest(dob, new DateTime(2026, 3, 9)));
            Assert.Equal(0, PersonAge.CalcAgeLast(new DateTime(2030, 1, 1), new DateTime(2026, 1, 1)));

            // Changed returns true only when the value differs from what is held, and setting an
            // age stores today minus that many years as DOB. A date one day short of 30 years
            // gives AgeLast 29 and AgeNearest 30.
            MyAge age = new MyAge();
            Assert.True(age.Changed(40));
            Assert.Equal(DateTime.Today.AddYears(-40), age.DOB);
            Assert.False(age.Changed(40));
            Assert.True(age.Changed(DateTime.Today.AddYears(-30).AddDays(1)));
            Assert.Equal(29, age.AgeLast);
            Assert.Equal(30, age.AgeNearest);
        }

        [Fact]
        public void StateListFillsADropAndFallsBackToTheDefault()
        {
            // Codes are matched without regard to case; an unknown code gives an empty name and
            // index -1.
            StateList list = new StateList();
            Assert.Equal("New York", list.Code2Name("ny"));
            Assert.Equal(string.Empty, list.Code2Name("XX"));
            Assert.Equal(-1, list.IndexOf("XX"));

            var drop = new System.Windows.Forms.ComboBox();
            list.DropFill(drop);
            Assert.Equal(list.States.Count, drop.Items.Count);

            // GetStateItem falls back to the Default code, "AL" until it is set, when the code is
            // not in the drop.
            MyState state = new MyState();
            Assert.Equal("AL", state.GetStateItem(drop, "XX").StateCode);
            state.Default = "TX";
            Assert.Equal("TX", state.GetStateItem(drop, "XX").StateCode);
            Assert.Equal(list.IndexOf("WY"), state.GetStateIndex(drop, "wy"));

            // Changed compares by state code: an item with the same code and another name returns
            // false and leaves StateName as it was.
            Assert.True(state.Changed(state.GetStateItem(drop, "ca")));
            Assert.Equal("California", state.StateName);
            Assert.False(state.Changed(new StateItem("ca", "other")));
            Assert.Equal("California", state.StateName);

            // Override replaces the copy's whole list with the InitFile tokens, here two, while
            // the list it was copied from keeps its states.
            StateList copy = new StateList(list);
            InitFile init = new InitFile();
            init.TokenSet("ON", "Ontario");
            init.TokenSet("QC", "Quebec");
            copy.Override(init);
            Assert.Equal(2, copy.States.Count);
            Assert.Equal("Quebec", copy.Code2Name("QC"));
            Assert.Equal("New York", list.Code2Name("NY"));
        }

        /// <summary>
        /// Writes a one-character file and backdates both of its times by days_old days, so the
        /// cache treats it as that old.
        /// </summary>
        static void MakeFile(string name, int days_old)
        {
            File.WriteAllText(name, "x");
            DateTime when = DateTime.Today.AddDays(-days_old);
            // Mono on Linux reports the write time as the creation time.
            File.SetCreationTime(name, when);
            File.SetLastWriteTime(name, when);
        }

        [Fact]
        public void FileCacheClearsOnlyOldFilesOnceADay()
        {
            // The Cache subfolder is only named here; the files written next rely on the FileCache
            // constructor creating it.
            string path = Path.Combine(ProgramFolder.TempDir(), "Cache") + Path.DirectorySeparatorChar;
            FileCache cache = new FileCache(path);
            MakeFile(path + "old.dat", 10);
            MakeFile(path + "new.dat", 1);

            // FileClear(3) deletes files older than three days and keeps the one-day-old file, and
            // the sweep leaves a Cache.Init file in the folder.
            cache.FileClear(3);
            Assert.False(File.Exists(path + "old.dat"));
            Assert.True(File.Exists(path + "new.dat"));
            Assert.True(File.Exists(path + "Cache.Init"));

            // The sweep waits a day after the last one.
            MakeFile(path + "older.dat", 20);
            // A new cache on the same folder the same day skips the sweep, so the 20-day-old file
            // stays. Passing 0 as the second constructor argument makes the next FileClear sweep
            // again.
            new FileCache(path).FileClear(3);
            Assert.True(File.Exists(path + "older.dat"));
            new FileCache(path, 0).FileClear(3);
            Assert.False(File.Exists(path + "older.dat"));
        }
    }
}

/*
 * Tests the launcher's update and crash-report paths and AppUpdate against a ServiceStandIn,
 * together with the policy rules and the registry storage that decide when an update is due. The
 * private DoReport and DoUpdate methods of LanlaLor.FormMain are reached by reflection, and so are
 * AppUpdate's Form overloads. The checks cover the stored report XML, the downloaded NETUpdate.exe
 * with its write time, the NETUpdate.Args lines and the NETUpdate.XML that the update leaves
 * behind. The last two tests call UpdateTest and the LastGet/LastSet/LastMove trio directly, using
 * a registry key named uniquely for each run.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Finds a non-public instance method by name only, so an overloaded name makes GetMethod
        /// ambiguous. Exceptions come back wrapped in TargetInvocationException, unlike
        /// CallAppUpdate.
        /// </summary>
        static object CallLauncher(LanlaLor.FormMain main, string method, params object[] args)
        {
            return typeof(LanlaLor.FormMain).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, args);
        }

        // Mono has no WPF: AppUpdate's Window overloads make a direct call fail to bind, so the Form
        // overload is found by reflection.
        static object CallAppUpdate(string name, params object[] args)
        {
            foreach (MethodInfo m in typeof(AppUpdate).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                ParameterInfo[] p;
                // GetParameters can throw when a parameter type cannot be loaded; such overloads
                // are skipped.
                try { p = m.GetParameters(); } catch { continue; }
                // The first public static overload whose name and argument count match and whose
                // first parameter is a Form wins.
                if (m.Name == name && p.Length == args.Length && p[0].ParameterType == typeof(Form))
                {
                    // The inner exception is rethrown so tests can check AppUpdate's own message
                    // text.
                    try { return m.Invoke(null, args); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                }
            }
            throw new MissingMethodException(name);
        }

        [Fact]
        public void CrashReportIsStoredByTheService()
        {
            using (ServiceStandIn service = new ServiceStandIn())
            {
                ServiceStandIn.RunWithin(60, () =>
                {
                    LanlaLor.FormMain main = new LanlaLor.FormMain();
                    // The description mixes XML special characters, accented letters and CRLF to
                    // check that escaping and encoding survive being stored.
                    CallLauncher(main, "DoReport", main, new ProxyParamMachine(), new ProxyParamUser(),
                        service.Url, 30000, "SSL", "SSL", "LanlaLor.exe", "3.5\\ULWindow", "Boom <&> été\r\n  at X.Y()", "");
                });

                string[] reports = Directory.GetFiles(service.Reports);
                Assert.Single(reports);
                XmlDocument report = new XmlDocument();
                report.Load(reports[0]);
                Assert.Equal("LanlaLor.exe", report.DocumentElement.GetAttribute("Program"));
                Assert.Equal("3.5\\ULWindow", report.DocumentElement.GetAttribute("Update"));
                Assert.Equal("Unknown", report.DocumentElement.GetAttribute("User"));
                // XML parsing turns line endings into LF, so they are put back as CRLF and any
                // doubled CR is collapsed before comparing.
                Assert.Equal("Boom <&> été\r\n  at X.Y()", report.DocumentElement["Description"].InnerText.Replace("\n", "\r\n").Replace("\r\r", "\r"));
            }
        }

        [Fact]
        public void LauncherUpdateDownloadsAndStartsTheUpdater()
        {
            // Paths are built by concatenation, hence the trailing separator. The placeholder
            // NETUpdate.exe has to be replaced by the served file.
            string dir = ProgramFolder.TempDir() + Path.DirectorySeparatorChar;
            File.Copy(ProgramFolder.Path + "Library.dll", dir + "Library.dll");
            File.WriteAllText(dir + "NETUpdate.exe", "an old updater");

            using (ServiceStandIn service = new ServiceStandIn())
            {
                ServiceStandIn.RunWithin(60, () =>
                {
                    LanlaLor.FormMain main = new LanlaLor.FormMain();
                    // Points the launcher's private FormPath at the temporary folder.
                    typeof(LanlaLor.FormMain).GetField("FormPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, dir);
                    CallLauncher(main, "DoUpdate", main, new ProxyParamMachine(), new ProxyParamUser(),
                        service.Url, 30000, "SSL", "SSL", "3.5", "ULWindow", "");
                });

                Assert.Equal(File.ReadAllBytes(ServiceStandIn.Served), File.ReadAllBytes(dir + "NETUpdate.exe"));
                // Formatting with "s" compares to the second, and the downloaded file keeps the
                // served file's write time.
                Assert.Equal(File.GetLastWriteTime(ServiceStandIn.Served).ToString("s"), File.GetLastWriteTime(dir + "NETUpdate.exe").ToString("s"));
                // Expected lines: timeout, service URL, the two key strings, then version and
                // package joined with a backslash.
                Assert.Equal(new[] { "30000", service.Url, "SSL", "SSL", "3.5\\ULWindow" }, File.ReadAllLines(ServiceStandIn.WaitFor(dir + "NETUpdate.Args")));
                XmlDocument written = new XmlDocument();
                written.Load(ServiceStandIn.WaitFor(dir + "NETUpdate.XML"));
                // The written NETUpdate.XML must have no ErrorLog element.
                Assert.Null(written["NETUpdate"]["ErrorLog"]);
            }
        }

        [Fact]
        public void AppUpdateChecksTheCredentialAndUnpacksTheCompressedUpdater()
        {
            string dir = ProgramFolder.TempDir() + Path.DirectorySeparatorChar;
            File.Copy(ProgramFolder.Path + "Library.dll", dir + "Library.dll");

            // With lzw set, the served updater comes compressed; the byte comparison below shows
            // it is unpacked on arrival.
            using (ServiceStandIn service = new ServiceStandIn(lzw: true))
            {
                string table = null;
                ServiceStandIn.RunWithin(60, () =>
                {
                    // The two leading nulls fill the Form and the following parameter; the result
                    // is the returned string.
                    table = (string)CallAppUpdate("Invoke", null, null, new ProxySetup(), service.Url, 30000, "SSL", "SSL", "ULWindow", dir);
                });

                Assert.Equal("", table);
                Assert.Equal(File.ReadAllBytes(ServiceStandIn.Served), File.ReadAllBytes(dir + "NETUpdate.exe"));
                Assert.Equal(new[] { "30000", service.Url, "SSL", "SSL", "3.5\\ULWindow" }, File.ReadAllLines(ServiceStandIn.WaitFor(dir + "NETUpdate.Args")));
            }
        }

        [Fact]
        public void AppUpdateFailsWithTheServicesError()
        {
            string dir = ProgramFolder.TempDir() + Path.DirectorySeparatorChar;
            using (ServiceStandIn service = new ServiceStandIn())
            {
                Exception retired = null, badKey = null;
                ServiceStandIn.RunWithin(60, () =>
                {
                    // Record.Exception captures each failure so both calls run inside RunWithin:
                    // one asks for an unknown package, the other sends a mismatched key.
                    retired = Record.Exception(() => CallAppUpdate("Invoke", null, null, new ProxySetup(), service.Url, 30000, "SSL", "SSL", "Retired", dir));
                    badKey = Record.Exception(() => CallAppUpdate("Invoke", null, null, new ProxySetup(), service.Url, 30000, "SSL", "Wrong", "ULWindow", dir));
                });

                Assert.Equal("AppUpdate.Invoke {Package \"Retired\" not found}", retired.Message);
                Assert.Contains("Key mismatch", badKey.Message);
                // Neither failure leaves an updater in the folder.
                Assert.False(File.Exists(dir + "NETUpdate.exe"));
            }
        }

        [Fact]
        public void UpdateTestPolicies()
        {
            // Last-update times in ticks: now, and 40 days back.
            long today = DateTime.Now.Ticks;
            long longAgo = DateTime.Now.AddDays(-40).Ticks;
            UpdateDue due = new UpdateDue();

            // A last time of 0 forces Invoke, and -1 forces Ignore even under a 30-day rule. An
            // empty policy or "Ignore" ignores, "disable" matches in any case, and "DayCount = 7"
            // allows spaces around the equals sign.
            Assert.Equal(UpdateAction.Invoke, AppUpdate.UpdateTest("30", 0, due));
            Assert.Equal(UpdateAction.Ignore, AppUpdate.UpdateTest("30", -1, due));
            Assert.Equal(UpdateAction.Ignore, AppUpdate.UpdateTest("", longAgo, due));
            Assert.Equal(UpdateAction.Ignore, AppUpdate.UpdateTest("Ignore", longAgo, due));
            Assert.Equal(UpdateAction.Disable, AppUpdate.UpdateTest("disable", longAgo, due));
            Assert.Equal(UpdateAction.Invoke, AppUpdate.UpdateTest("30", longAgo, due));
            Assert.Equal(UpdateAction.Invoke, AppUpdate.UpdateTest("DayCount = 7", longAgo, due));

            // Updated today under a 30-day rule: nothing happens, but due gets a date 30 days out
            // and a text saying so.
            Assert.Equal(UpdateAction.Ignore, AppUpdate.UpdateTest("30", today, due));
            Assert.Equal(DateTime.Today.AddDays(30), due.TheDate);
            Assert.Equal("Next internet update required within 30 days", due.TheText);

            // Giving today's DayOfWeek index plus one puts the next due date seven days from
            // today.
            Assert.Equal(UpdateAction.Ignore, AppUpdate.UpdateTest("DayOfWeek=" + ((int)DateTime.Today.DayOfWeek + 1), today, due));
            Assert.Equal(DateTime.Today.AddDays(7), due.TheDate);

            string next = null;
            // In the overload with a ticks limit, a limit of yesterday forces Invoke even with an
            // empty policy. A limit five days away with today's update ignores and writes a
            // "required on" text into next.
            Assert.Equal(UpdateAction.Invoke, AppUpdate.UpdateTest("", today, ref next, DateTime.Today.AddDays(-1).Ticks));
            Assert.Equal(UpdateAction.Ignore, AppUpdate.UpdateTest("30", today, ref next, DateTime.Today.AddDays(5).Ticks));
            Assert.StartsWith("Next internet update required on ", next);

            // An unknown word and a DayOfMonth of 32 each throw an Exception whose message carries
            // a braced reason.
            Assert.Contains("{Unknown command}", Assert.Throws<Exception>(() => AppUpdate.UpdateTest("Weekly", today, due)).Message);
            Assert.Contains("{Invalid number}", Assert.Throws<Exception>(() => AppUpdate.UpdateTest("DayOfMonth=32", today, due)).Message);
        }

        [Fact]
        public void LastUpdateTimeIsKeptInTheRegistry()
        {
            // A fresh gate name means no key exists yet, and LastGet then returns 0.
            string gate = "Test" + Guid.NewGuid().ToString("N");
            Assert.Equal(0, AppUpdate.LastGet(gate, "ULWindow"));

            WorkRegKey key = new WorkRegKey(WorkRegType.User, WorkRegMode.WriteCreate);
            // Creates the user key gate\ULWindow\Update so LastMove has somewhere to write.
            Assert.True(WorkReg.KeyBuild(key, gate, "ULWindow") && key.StepIn("Update"));
            key.Close();

            InitFile init = new InitFile();
            init.TokenSet("UpdateLast", (long)1234);
            // LastMove copies UpdateLast from the InitFile into the registry and removes the token
            // from the file.
            AppUpdate.LastMove(gate, "ULWindow", init);
            Assert.False(init.Exists("UpdateLast"));
            Assert.Equal(1234, AppUpdate.LastGet(gate, "ULWindow"));

            AppUpdate.LastSet(gate, "ULWindow", 5678);
            Assert.Equal(5678, AppUpdate.LastGet(gate, "ULWindow"));

            init.TokenSet("UpdateLast", (long)1);
            // A registry value already present is not overwritten by a later move.
            AppUpdate.LastMove(gate, "ULWindow", init);
            Assert.Equal(5678, AppUpdate.LastGet(gate, "ULWindow"));

            Assert.True(WorkReg.KeyBuild(key = new WorkRegKey(WorkRegType.User, WorkRegMode.Write), gate, "ULWindow") && key.StepIn("Update"));
            // A value that isn't a number reads back as -1, which UpdateTest treats as Ignore.
            key.Key.SetValue("UpdateLast", "unlock");
            key.Close();
            Assert.Equal(-1, AppUpdate.LastGet(gate, "ULWindow"));
            // Removes the test's registry tree; an earlier failing assertion leaves it behind.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\" + WorkReg.PathToRoot() + @"\" + gate);
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DataNetCommon;
using DataNetSatellite;
using DataNetUtil;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>The DataNet libraries: 011 (common dialogs and models), 001 (storage list), 002 (table pulls).</summary>
    public class DataNetTests
    {
        [Fact]
        public void CardNumbersAndSecurityCodesAreTestedAgainstTheirType()
        {
            Assert.Equal("VISA", CreditCardNumber.AutoType("4111 1111 1111 1111"));
            Assert.Equal("MC", CreditCardNumber.AutoType("2221000000000009"));
            Assert.Equal("AMEX", CreditCardNumber.AutoType("3782-822463-10005"));
            Assert.Equal("", CreditCardNumber.AutoType("9999"));
            Assert.Equal("3782 822463 10005", CreditCardNumber.Expand("378282246310005", "AMEX"));
            Assert.Equal("4111111111111111", CreditCardNumber.Collapse("4111-1111 1111-1111"));

            Assert.True(CreditCardNumber.CanParse("4111-1111 1111"));
            Assert.False(CreditCardNumber.CanParse("4111 11x1"));
            Assert.False(CreditCardNumber.CanParse(" - "));
            Assert.True(CreditCardNumber.IsValid("4111 1111 1111 1111", "VISA"));
            Assert.False(CreditCardNumber.IsValid("4111 1111 1111 1112", "VISA"));   // check digit
            Assert.False(CreditCardNumber.IsValid("4111 1111 1111 1111", "MC"));     // leading digits
            Assert.False(CreditCardNumber.IsValid("4111 1111 1111 111", "VISA"));    // length
            Assert.True(CreditCardNumber.IsValid("378282246310005", "amex"));

            Assert.True(CreditCardSecurity.IsValid("123", "VISA"));
            Assert.False(CreditCardSecurity.IsValid("1234", "VISA"));
            Assert.True(CreditCardSecurity.IsValid("1234", "AMEX"));
            Assert.False(CreditCardSecurity.CanParse("12a"));
        }

        [Fact]
        public void ACardholderPacketNeedsANameAndAFullAddress()
        {
            StateItem tx = new StateItem("TX", "Texas");
            Packet d = FormCardholder.MakePacket("Ann", "", "Lee", "1 Main St", "Apt 2", "Austin", tx, "", "78701",
                "", "", false, true, false);
            Assert.Equal("Ann Lee", d.GetString("Name"));
            Assert.Equal("1 Main St\r\nApt 2", d.GetString("Address"));
            Assert.Equal("Austin, TX 78701", d.GetString("Locale"));
            Assert.True(d.GetBoolean("NotifyPhone"));
            Assert.False(d.TestValue("NotifyLetter"));
            Assert.False(FormCardholder.TestPacket(d));

            Packet paris = FormCardholder.MakePacket("Ann", "", "Lee", "1 rue Haute", "", "Paris", null, "France", "75001",
                "", "", false, false, false);
            Assert.Equal("Paris, 75001, France", paris.GetString("Locale"));
            Assert.False(FormCardholder.TestPacket(paris));

            Packet no_zip = FormCardholder.MakePacket("Ann", "", "Lee", "1 Main St", "", "Austin", tx, "", "",
                "", "", false, false, false);
            Assert.False(FormCardholder.TestName(no_zip));
            Assert.True(FormCardholder.TestAddress(no_zip));
            Assert.True(FormCardholder.TestPacket(no_zip));
            Packet no_name = FormCardholder.MakePacket("", "", "", "1 Main St", "", "Austin", tx, "", "78701",
                "", "", false, false, false);
            Assert.True(FormCardholder.TestPacket(no_name));
            Assert.False(FormCardholder.TestAddress(no_name));
        }

        [Fact]
        public void AlertsSortByDateAndTheHintShowsOnlyThoseInAWarningBand()
        {
            DateTime today = DateTime.Today;
            AlertList alerts = new AlertList();
            alerts.Add(new AlertItem("Renewal", today.AddDays(20), "Policy renews"));
            alerts.Add(new AlertItem("Birthday", today.AddDays(90), "Client turns 65"));
            alerts.Add(new AlertItem("Premium", today.AddDays(3), "Premium due"));
            Assert.Equal(new[] { "Premium", "Renewal", "Birthday" }, new[] { alerts[0].TheTag, alerts[1].TheTag, alerts[2].TheTag });

            WarnList warn = new WarnList();
            Assert.Equal(1, alerts.Level(warn));
            Assert.Equal(0, warn.FindBand(today.AddDays(20)));
            Assert.Equal(-1, warn.FindBand(today.AddDays(90)));

            string hint = alerts.Hint(warn, AlertHintFormat.Long);
            Assert.StartsWith("~YTab,-4~~Font,Microsoft Sans Serif,14,true,false,false~Alert:~CRLF~", hint);
            Assert.Contains("Premium due", hint);
            Assert.True(hint.IndexOf("Premium due") < hint.IndexOf("Policy renews"));
            Assert.DoesNotContain("Client turns 65", hint);
            Assert.Contains("~ImageData,12,12,", hint);
            string short_hint = alerts.Hint(warn, AlertHintFormat.Short);
            Assert.DoesNotContain("Renewal", short_hint);
            Assert.Contains("Policy renews", short_hint);

            AlertList back = new AlertList();
            back.MarkupIn(alerts.MarkupOut());
            Assert.Equal(3, back.Count);
            Assert.Equal(today.AddDays(3), back[0].TheDate);
            Assert.Equal("Client turns 65", back[2].TheMessage);
        }

        [Fact]
        public void GaugeBandsStartAtTheirRateAndTheSettingsKeepThemInOrder()
        {
            GaugeList gauge = new GaugeList();
            Assert.Equal(-1, gauge.FindBand(49.9m));
            Assert.Equal(0, gauge.FindBand(50));
            Assert.Equal(1, gauge.FindBand(95));

            InitFile init = new InitFile();
            init.TokenSet("Gauge0", 70);
            init.TokenSet("Gauge1", 40);
            gauge.InitFileGet(init);
            Assert.Equal(70m, gauge[0].TheRate);
            Assert.Equal(70m, gauge[1].TheRate);
            Assert.Equal(1, gauge.FindBand(70));
        }

        [Fact]
        public void APayFeeGrossesUpTheNetAndTakesItsShareOffTheGross()
        {
            PayFeeBasic fee = new PayFeeBasic();
            fee.percent = 5;
            decimal gross = 0, charge = 0, net = 0;
            fee.CalcGross(ref gross, ref charge, 100);
            Assert.Equal(5.27m, charge);
            Assert.Equal(105.27m, gross);

            fee.amount = 1;
            fee.CalcNet(100, ref charge, ref net);
            Assert.Equal(5.95m, charge);
            Assert.Equal(94.05m, net);
            fee.CalcNet(1.01m, ref charge, ref net);
            Assert.Equal(1.01m, charge);
            Assert.Equal(0m, net);

            PayFeeBasic back = (PayFeeBasic)PayFee.FromDocument(fee.DocumentOut());
            Assert.Equal(1m, back.amount);
            Assert.Equal(5m, back.percent);
        }

        [Fact]
        public void LoginNamesAndPasswordStrength()
        {
            Assert.False(DataNetLogin.NameInvalid("ann.lee@example.com"));
            Assert.True(DataNetLogin.NameInvalid("ann lee"));
            Assert.Equal(0, DataNetLogin.PassRating("abc"));
            Assert.Equal(1, DataNetLogin.PassRating("ab1"));
            Assert.Equal(1, DataNetLogin.PassRating("abcd"));
            Assert.Equal(2, DataNetLogin.PassRating("abc1"));
            Assert.Equal(2, DataNetLogin.PassRating("abcdefgh"));
        }

        /// <summary>Reads the text of each message box the form shows and closes it with OK.</summary>
        static Timer AnswerMessages(ArrayList seen)
        {
            Timer t = new Timer();
            t.Interval = 100;
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f is FormMessageBox && f.Visible && f.Tag == null)
                    {
                        f.Tag = "seen";
                        seen.Add(f.Controls["LabelMessage"].Text);
                        ((Button)f.Controls["PushOK"]).PerformClick();
                        return;
                    }
                }
            };
            t.Start();
            return t;
        }

        [Fact]
        public void TheCardDialogPicksTheTypeFromTheNumberAndRefusesBadEntries()
        {
            FormCreditCard form = new FormCreditCard(1f, 1, new StateList(), new ArrayList());
            ArrayList seen = new ArrayList();
            string type = null, number = null;
            Exception failed = null;
            form.DataCardholder = FormCardholder.MakePacket("Ann", "", "Lee", "1 Main St", "", "Austin",
                new StateItem("TX", "Texas"), "", "78701", "", "", false, false, false);
            form.Shown += delegate
            {
                Timer answer = AnswerMessages(seen);
                try
                {
                    form.TextCardNumber.Focus();
                    form.TextCardNumber.Text = "378282246310005";
                    form.TextCardName.Focus();
                    type = form.CardType;
                    number = form.TextCardNumber.Text;
                    form.TextCardName.Text = "Ann Lee";
                    form.TextCardSecurity.Text = "123";
                    ((Button)form.Controls["PushOK"]).PerformClick();
                    form.TextCardSecurity.Text = "1234";
                    form.TextCardNumber.Text = "3782 822463 10006";
                    ((Button)form.Controls["PushOK"]).PerformClick();
                    form.TextCardNumber.Text = "3782 822463 10005";
                    ((Button)form.Controls["PushOK"]).PerformClick();
                }
                catch (Exception x) { failed = x; form.Close(); }
                answer.Stop();
            };
            Assert.Equal(DialogResult.OK, form.ShowDialog());
            Assert.Null(failed);
            Assert.Equal("AMEX", type);
            Assert.Equal("3782 822463 10005", number);
            Assert.Equal(new object[] { "The security code is not valid for this card type.",
                "The card number is not valid for this card type." }, seen.ToArray());
            Assert.Equal(DateTime.DaysInMonth(form.DateExpire.Year, form.DateExpire.Month), form.DateExpire.Day);
        }

        [Fact]
        public void TheBillingDialogFillsFromTheMenuAndRefusesAnIncompleteAddress()
        {
            StateList states = new StateList();
            FormCardholder form = new FormCardholder(1f, 1, states);
            ArrayList seen = new ArrayList();
            ArrayList asked = new ArrayList();
            bool state_enabled = true;
            Exception failed = null;
            form.DefaultMenu = delegate(TextBox input, string kind) { asked.Add(kind); input.Text = "Toronto"; };
            Packet d = new Packet();
            d["NameFirst"] = "Ann";
            d["NameLast"] = "Lee";
            d["AddLine1"] = "1 King St";
            d["StateCode"] = "TX";
            d["Country"] = "Canada";
            form.DataCardholder = d;
            form.Shown += delegate
            {
                Timer answer = AnswerMessages(seen);
                try
                {
                    state_enabled = form.Controls["PanelState"].Controls["DropStateCode"].Enabled;
                    typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(form.Controls["MenuCity"], new object[] { EventArgs.Empty });
                    ((Button)form.Controls["PushOK"]).PerformClick();
                    form.TextZip.Text = "M5H 1A1";
                    ((Button)form.Controls["PushOK"]).PerformClick();
                }
                catch (Exception x) { failed = x; form.Close(); }
                answer.Stop();
            };
            Assert.Equal(DialogResult.OK, form.ShowDialog());
            Assert.Null(failed);
            Assert.False(state_enabled);
            Assert.Equal(new object[] { "AddressCity" }, asked.ToArray());
            Assert.Equal(new object[] { "Enter the address." }, seen.ToArray());
            Packet back = form.DataCardholder;
            Assert.Equal("Ann Lee", back.GetString("Name"));
            Assert.Equal("Toronto, M5H 1A1, Canada", back.GetString("Locale"));
            Assert.Equal("", back.GetString("StateCode"));
        }

        [Fact]
        public void TheDateRangeStaysInOrderUpToTodayAndIsRememberedForNextTime()
        {
            string here = Environment.CurrentDirectory;
            Environment.CurrentDirectory = ProgramFolder.TempDir();
            try
            {
                DateTime today = DateTime.Today;
                FormDateRange form = new FormDateRange(1f);
                DateTime capped = DateTime.MinValue, pulled = DateTime.MinValue;
                form.Shown += delegate
                {
                    form.TheDateThru = today.AddDays(5);
                    capped = form.TheDateThru;
                    form.TheDateFrom = today.AddDays(-10);
                    form.TheDateThru = today.AddDays(-20);
                    pulled = form.TheDateFrom;
                    form.TheDateThru = today.AddDays(-3);
                    ((Button)form.Controls["PushOK"]).PerformClick();
                };
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal(today, capped);
                Assert.Equal(today.AddDays(-20), pulled);

                FormDateRange again = new FormDateRange(1f);
                again.Shown += delegate { ((Button)again.Controls["PushCancel"]).PerformClick(); };
                again.ShowDialog();
                Assert.Equal(today.AddDays(-20), again.TheDateFrom);
                Assert.Equal(today.AddDays(-3), again.TheDateThru);
                Assert.Equal(today.AddDays(-2), again.TheDateTo);
            }
            finally { Environment.CurrentDirectory = here; }
        }

        static string Archive(string dir, params string[] name_text)
        {
            string files = Path.Combine(dir, "files");
            Directory.CreateDirectory(files);
            string[] names = new string[name_text.Length / 2];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = name_text[2 * i];
                File.WriteAllText(Path.Combine(files, names[i]), name_text[2 * i + 1]);
            }
            string archive = Path.Combine(dir, "Store.NETRes");
            string here = Environment.CurrentDirectory;
            Environment.CurrentDirectory = files;
            try
            {
                ResFile res = new ResFile();
                res.Make(archive);
                res.Insert(archive, names, ResCompress.Auto);
            }
            finally { Environment.CurrentDirectory = here; }
            return archive;
        }

        [Fact]
        public void TheStorageListComesFromConnectXmlOrEveryDatabaseInit()
        {
            string all = Archive(ProgramFolder.TempDir(),
                "Database1.Init", "Title = \"Remote office\"\r\n",
                "database2.init", "Title = \"Local file\"\r\n",
                "Other.Init", "Title = \"Not a database\"\r\n");
            StorageList list = DataNetConnect.GetStorageList(all);
            Assert.Equal(2, list.Count);
            Assert.Equal("Local file", list[0].ToString());
            Assert.Equal("database2.init", list[0].i_name);
            Assert.Equal("Remote office", list[1].ToString());

            string sequence = Archive(ProgramFolder.TempDir(),
                "Connect.XML", "<Connect><Database GetIP=\"host.invalid\" File=\"Database1\"/><Database File=\"Database2\"/><Database File=\"Database1\"/></Connect>",
                "Database1.Init", "Title = \"Remote office\"\r\n",
                "Database2.Init", "Title = \"Local file\"\r\n");
            list = DataNetConnect.GetStorageList(sequence);
            Assert.Equal(1, list.Count);
            Assert.Equal("Database2.Init", list[0].i_name);
            Assert.Equal("Local file", list[0].ToString());

            string none = Archive(ProgramFolder.TempDir(), "Other.Init", "Title = \"x\"\r\n");
            Assert.Throws<Exception>(() => DataNetConnect.GetStorageList(none));
        }

        [Fact]
        public void AnIllustrationRecordGoesIntoAPacketToImportMarkupAndBack()
        {
            TableBasic t = new TableBasic("Illustration");
            foreach (string name in new[] { "FormType", "FormName", "Comment", "Description", "CompanyIndex", "CompanyName",
                "ProductIndex", "ProductName", "ProductClass", "ProductType", "ProductApp" })
                t.FieldAdd(new FieldString(name, 64));
            foreach (string name in new[] { "DataIn", "DataOut", "DataOptPrint", "TheCanvas", "TheGraphs" })
                t.FieldAdd(new FieldText(name));
            t.FieldAdd(new FieldBoolean("IsSigned"));
            t["FormType"].MyData = "ULWindow";
            t["FormName"].MyData = "UL & Term";
            t["ProductName"].MyData = "Universal Life";
            t["Description"].MyData = "Age 45 <male>";
            t["DataIn"].MyData = "<Packet><Age Type=\"Int32\" Data=\"45\" /><Name Data=\"Ann\" /></Packet>";
            t["DataOut"].MyData = "<Packet></Packet>";
            t["DataOptPrint"].MyData = "<Packet><Cover Type=\"Boolean\" Data=\"True\" /></Packet>";
            t["TheCanvas"].MyData = Convert.ToBase64String(new byte[] { 1, 2, 3, 250 });
            t["IsSigned"].MyData = true;
            t["TheGraphs"].MyData = Convert.ToBase64String(new byte[] { 7 }) + "\t" + Convert.ToBase64String(new byte[] { 8, 9 });

            Packet p = new Packet();
            TableIll.Pull(p, t);
            string markup = TableIll.Markup(p, "UL");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(markup);
            Assert.Equal("Illustration.UL", doc.DocumentElement.Name);
            TableBasic read = (TableBasic)t.Clone(false);
            read.XmlPull(doc.DocumentElement);
            Packet back = new Packet();
            TableIll.Pull(back, read);

            Assert.Equal("UL & Term", back.GetString("FormName"));
            Assert.Equal("Universal Life", back.GetPacket("DataProduct").GetString("ProductName"));
            Assert.Equal("Age 45 <male>", back.GetPacket("DataDescribe").GetString("Description"));
            Assert.Equal(45, back.GetPacket("DataIn").GetInt32("Age"));
            Assert.Equal("Ann", back.GetPacket("DataIn").GetString("Name"));
            Assert.True(back.GetPacket("DataOptPrint").GetBoolean("Cover"));
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, back.GetPacket("DataPreview").GetFile("Canvas"));
            Assert.True(back.GetPacket("DataPreview").GetBoolean("IsSigned"));
            Assert.Equal(new byte[] { 8, 9 }, back.GetPacket("DataPreview").GetFile("Graphs", 1));
            Assert.Equal(markup.Substring(markup.IndexOf("<FormType")), TableIll.Markup(back, "UL").Substring(markup.IndexOf("<FormType")));
        }
            [Fact]
        public void AnApplicationRecordGoesIntoAPacketAndOutAsImportMarkup()
        {
            TableBasic t = new TableBasic("Application");
            foreach (string name in new[] { "CurrencyCode", "FormName", "FormTitle", "ContractType" })
                t.FieldAdd(new FieldString(name, 64));
            t.FieldAdd(new FieldText("FormData"));
            t.FieldAdd(new FieldInteger("LockState", 0, 9));
            t["FormTitle"].MyData = "Application \"A\"";
            t["FormData"].MyData = "<Form>é</Form>";
            t["LockState"].MyData = 2;

            Packet p = new Packet();
            TableApp.Pull(p, t);
            Assert.Equal(2L, p["LockState"]);
            string markup = TableApp.Markup(p, "UL");
            Assert.Contains("<FormTitle Data=\"Application &quot;A&quot;\" />", markup);
            Assert.Contains("<LockState Data=\"2\" />", markup);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(markup);
            Assert.Equal("<Form>é</Form>", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(doc.DocumentElement["FormData"].InnerText.Trim())));

            t["FormData"].MyData = null;
            p = new Packet();
            TableApp.Pull(p, t);
            Assert.DoesNotContain("FormData", TableApp.Markup(p, "UL"));
        }

        [Fact]
        public void ABasicRecordIsKeyedByItsGuidAndARowChangedSinceItWasReadIsAConflict()
        {
            string archive = Path.Combine(Path.GetDirectoryName(typeof(Database).Assembly.Location), "LibDatabase.NETRes");
            if (!File.Exists(archive))
                File.Copy(ProgramFolder.Path + "LibDatabase.NETRes", archive);
            Database db = new Database(DataModeStore.Local, DataModeAccess.ReadWrite, string.Empty,
                Path.Combine(ProgramFolder.TempDir(), "Basic.MDB"), string.Empty, string.Empty);
            db.Validate(true);
            TableBasic t = new TableBasic("Contract");
            t.FieldAdd(new FieldString("PolicyIdentity", 20));
            t.FieldAdd(new FieldInteger("Face", 0, 100000000));
            db.Schema(t, true);
            t.ParentTable = "Person";
            t.ParentGuid = TableBasic.NewGuid();
            t["PolicyIdentity"].MyData = "UL-1";
            t["Face"].MyData = 100000;
            db.Insert(t, null);
            TableBasic other = new TableBasic("Contract");
            other.FieldAdd(new FieldString("PolicyIdentity", 20));
            other.FieldAdd(new FieldInteger("Face", 0, 100000000));
            db.Insert(other, null);
            Assert.NotEqual(t.MyGuid, other.MyGuid);

            TableBasic mine = (TableBasic)t.Clone(false), theirs = (TableBasic)t.Clone(false);
            mine.MyGuid = theirs.MyGuid = t.MyGuid;
            db.Read(mine);
            db.Read(theirs);
            Assert.Equal(t.ParentGuid, mine.ParentGuid);
            Assert.Equal("UL-1", mine["PolicyIdentity"].MyData);
            Assert.Equal(100000L, mine["Face"].MyData);

            theirs["Face"].MyData = 200000;
            Assert.Null(db.Write(theirs, null, 0));
            mine["Face"].MyData = 300000;
            CrashBasic crash = Assert.IsType<CrashBasic>(db.Write(mine, null, 0));
            Assert.Equal(t.MyGuid, crash.key_data);
            CrashBasic back = new CrashBasic();
            back.MarkupIn(crash.MarkupOut());
            Assert.Equal(crash.that_crc, back.that_crc);
            Assert.Null(db.Write(mine, null, crash.that_crc));
            db.Read(theirs);
            Assert.Equal(300000L, theirs["Face"].MyData);
            Assert.Equal(2, db.Count("Contract", "MyGuid", t.WhereAll));
        }
    }
}

/*
 * Runs the web layer's store, admin, product, page-helper, error-log and mail code against a real
 * MariaDB database and two helper processes started for each test. The constructor writes a
 * resource archive from the shipped files, with the card and mail ports rewritten and a Store.Init
 * naming a database unique to the instance. It copies that archive beside the web assembly,
 * compiles the contract plug-in if it is absent, and then starts the gateway and mail sink.
 * Dispose kills both processes and drops the database. Client seeds a record tree through Add and
 * fills the shared GuidAdmin, which later calls such as ReadTree, MakePacket, AutoCredit,
 * Reinstate and Contract use to reach the same records. xUnit builds a new instance for each test,
 * so each test gets its own database, ports and mail folder.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DataNetModule;
using DataNetWeb;
using Library;
using Microsoft.CSharp;
using MySqlConnector;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// DataNetWeb (003) on the MariaDB server of .ci/run, with the card gateway and mail sink
    /// stand-ins: DataNetWeb.NETRes beside DataNetWeb.dll (AssemblyInfo.RPath) is the shipped one
    /// with Store.Init, Capture.Init and EMail.Init pointed at this test's database and ports, and
    /// the contract plug-in TestContract.DLL (monthly premium 50.00) is built there.
    /// </summary>
    public class DataNetWebTests : IDisposable
    {
        /// <summary>
        /// The server and credentials come from DatabaseTests, so both suites use the same MariaDB
        /// server and environment settings.
        /// </summary>
        static readonly string Server = DatabaseTests.Server;
        static readonly string User = DatabaseTests.User;
        static readonly string Password = DatabaseTests.Password;
        /// <summary>
        /// This is the folder the WebStore assembly was loaded from, with a trailing separator so
        /// file names can be appended directly. The archive, the plug-in, the product resource and
        /// the error log are all placed here.
        /// </summary>
        static readonly string RPath = Path.GetDirectoryName(new Uri(typeof(WebStore).Assembly.CodeBase).LocalPath) + Path.DirectorySeparatorChar;

        /// <summary>
        /// The database name is "suite_web_" plus the first 12 hex digits of a new GUID, so each
        /// instance writes to its own database. Dispose drops it.
        /// </summary>
        readonly string name = "suite_web_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// This is a fresh temporary folder given to the mail sink as its output directory. Dispose
        /// deletes it.
        /// </summary>
        readonly string mail = ProgramFolder.TempDir();
        readonly Process gateway, sink;
        readonly WebStore store;
        /// <summary>
        /// Client fills these ids. The tests pass the same object to the admin calls so those calls
        /// find the seeded records.
        /// </summary>
        readonly GuidAdmin guid = new GuidAdmin();

        /// <summary>
        /// The plug-in source is compiled at run time into TestContract.DLL. DoAction answers each
        /// action name by setting packet keys, and any name it does not list throws, so an
        /// unexpected call fails the test. NewTransDebit bills 50.00 for the month after
        /// DateBillTo. NewTransReinstate bills 50.00 for each month between DatePaidTo and
        /// DateBillTo: from month 3 to month 5 of one year, months is 0*12 + 5 - 3 = 2, which gives
        /// 100.00.
        /// </summary>
        const string PlugIn = @"
using System; using System.Xml; using Library; using DataNetModule;
namespace TestContract {
public class TestContract : ContractPlugIn {
  static string D(DateTime d) { return MyConvert.ToString(d); }
  static string Trans(string type, decimal net, DateTime from, DateTime to) {
    return ""<TransItem.TelnoVio><TransType Data='"" + type + ""'/><Net Data='"" + MyConvert.ToString(net) +
      ""'/><PeriodDateFrom Data='"" + D(from) + ""'/><PeriodDateTo Data='"" + D(to) + ""'/></TransItem.TelnoVio>"";
  }
  public override void DoAction(Packet p, string action) {
    switch (action) {
    case ""ReportInfoCurrent"": case ""PrintCredit"": case ""PrintDebit"": break;
    case ""BucketPolicy"": p[""BucketPolicy""] = false; break;
    case ""CanReinstate"": p[""CanReinstate""] = true; break;
    case ""CanAutoReinstate"": p[""CanAutoReinstate""] = true; break;
    case ""Calculate"": break;
    case ""NewAccount Account"": p[""ImportMarkup""] = ""<Account.TelnoVio><Type Data='0'/><DateOpened Data='"" + D(DateTime.Now) + ""'/></Account.TelnoVio>""; break;
    case ""NewTransDebit"": p[""ImportMarkup""] = Trans(""Debit"", 50M, p.GetDateTime(""DateBillTo""), p.GetDateTime(""DateBillTo"").AddMonths(1)); break;
    case ""NewTransReinstate"": {
      DateTime from = p.GetDateTime(""DatePaidTo""), to = p.GetDateTime(""DateBillTo"");
      int months = (to.Year - from.Year) * 12 + to.Month - from.Month;
      p[""ImportMarkup""] = Trans(""Debit"", 50M * months, from, to); break; }
    case ""NewTransCredit"": p[""ImportMarkup""] = ""<TransItem.TelnoVio><TransType Data='Credit'/><Net Data='"" + MyConvert.ToString(p.GetDecimal(""Net"")) +
      ""'/><Method Data='"" + MyConvert.ToString(p.GetInt64(""Method"")) + ""'/></TransItem.TelnoVio>""; break;
    case ""NewReinstate"": p[""ImportMarkup""] = ""<Review.TelnoVio><Action Data='Reinstate'/></Review.TelnoVio>""; break;
    default: throw new Exception(""Unknown action "" + action);
    }
  }
}}";

        /// <summary>
        /// Binding to port 0 lets the system pick a free loopback port. The port is read back and
        /// the listener is stopped so the helper process can bind that port itself.
        /// </summary>
        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Runs a helper executable under mono from the program folder's stubs directory, quoting
        /// the path in case it contains spaces. The method returns only after the helper has
        /// announced it is listening, so later calls do not connect too early.
        /// </summary>
        static Process Start(string exe, string args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + ProgramFolder.Path + "stubs/" + exe + "\" " + args);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            Process p = Process.Start(start);
            // ReadLine blocks until the first line arrives. If the process exits first, ReadLine
            // gives null and this assertion fails.
            Assert.Contains("listening", p.StandardOutput.ReadLine());
            // The rest of the output is drained on a background thread so the child never stalls
            // on a full pipe. Making the thread a background thread keeps it from holding the test
            // process open.
            new Thread(() => p.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            return p;
        }

        public DataNetWebTests()
        {
            // Both ports are chosen before the archive is built, because the rewritten files must
            // contain them.
            int card_port = FreePort(), mail_port = FreePort();

            // The shipped archive's files, three of them pointed at this test's servers.
            ArrayList files = new ArrayList();
            // The files list holds names and contents alternately, which is the layout passed to
            // DataNetTests.Archive.
            foreach (string f in Directory.GetFiles(ProgramFolder.Path + "../DataNetWeb/res/DataNetWeb"))
            {
                // The shipped Store.Init is left out here and replaced below with one that points
                // at this test's database.
                if (Path.GetFileName(f) == "Store.Init") continue;
                files.Add(Path.GetFileName(f));
                // The gateway's port 8740 and the quoted mail port "8725" are replaced in every
                // file. Files that contain neither string are copied unchanged.
                files.Add(File.ReadAllText(f).Replace("127.0.0.1:8740", "127.0.0.1:" + card_port).Replace("\"8725\"", "\"" + mail_port + "\""));
            }
            files.Add("Store.Init");
            // The database settings are written one per line, with CRLF line endings.
            files.Add("ModeStore = \"Server\"\r\nServer = \"" + Server + "\"\r\nDatabase = \"" + name +
                "\"\r\nUser = \"" + User + "\"\r\nPassword = \"" + Password + "\"\r\n");
            // The archive is built in a fresh temporary folder and then copied over any
            // DataNetWeb.NETRes left by an earlier test.
            File.Copy(DataNetTests.Archive(ProgramFolder.TempDir(), (string[])files.ToArray(typeof(string))), RPath + "DataNetWeb.NETRes", true);

            // The compiled DLL stays in RPath between tests, so only the first test that finds it
            // missing compiles it.
            if (!File.Exists(RPath + "TestContract.DLL"))
            {
                CompilerParameters p = new CompilerParameters();
                p.OutputAssembly = RPath + "TestContract.DLL";
                p.ReferencedAssemblies.Add(RPath + "Library.dll");
                p.ReferencedAssemblies.Add(RPath + "DataNetModule.dll");
                p.ReferencedAssemblies.Add("System.Xml.dll");
                CompilerResults r = new CSharpCodeProvider().CompileAssemblyFromSource(p, PlugIn);
                // On failure, the assertion message carries the first compiler error.
                Assert.False(r.Errors.HasErrors, r.Errors.Count > 0 ? r.Errors[0].ToString() : "");
            }
            store = new WebStore();
            // The gateway is started with the login the shipped capture settings use, so it
            // accepts the test's captures.
            gateway = Start("CardGateway.exe", "--port " + card_port + " --login suite=suite-key");
            sink = Start("MailSink.exe", "--port " + mail_port + " --dir \"" + mail + "\"");
        }

        /// <summary>
        /// Kill errors are swallowed in case a helper has already exited. After that, a connection
        /// with no database selected drops this instance's database.
        /// </summary>
        public void Dispose()
        {
            try { gateway.Kill(); } catch { }
            try { sink.Kill(); } catch { }
            Directory.Delete(mail, true);
            var b = new MySqlConnectionStringBuilder { Server = Server, UserID = User, Password = Password };
            using (var c = new MySqlConnection(b.ToString()))
            {
                c.Open();
                new MySqlCommand("DROP DATABASE IF EXISTS `" + name + "`", c).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts a copy of the named table's definition under the given parent and returns it
        /// with its new guid. The arguments are name/value pairs, so Add("Phone", person, "Type",
        /// "Home", "Number", n) sets two fields. An odd count throws once i + 1 runs past the end
        /// of the array.
        /// </summary>
        TableBasic Add(string table, TableBasic parent, params object[] name_value)
        {
            TableBasic t = (TableBasic)store.GetTable(table).Clone(false);
            t.ParentTable = parent.MyName;
            t.ParentGuid = parent.MyGuid;
            for (int i = 0; i < name_value.Length; i += 2)
                t[(string)name_value[i]].MyData = name_value[i + 1];
            store.Insert(t, "Test", "Fixture");
            return t;
        }

        /// <summary>
        /// Agent "agent1" (company number C-1001) with client Ann Lee of Albany, NY: her
        /// illustration, application and contract (TestContract, class 1), whose account holds a
        /// debit of 100.00 for the month after paid_to.
        /// </summary>
        void Client(DateTime paid_to, bool lapsed)
        {
            // The tree is built top down, so each parent's guid exists before its children name
            // it: user, household (with address and person), and then the person's phone, mail,
            // illustration, application, contract and account.
            TableBasic user = Add("UserProfile", store.TheRoot, "Node", "agent1", "CompanyNumber", "C-1001",
                "NameFirst", "Bob", "NameLast", "Agent");
            TableBasic hh = Add("Household", user, "Node", "Lee");
            Add("Address", hh, "Type", "Home", "IsPrimary", true, "AddLine1", "12 Oak St", "City", "Albany", "StateCode", "NY", "Zip", "12207");
            TableBasic person = Add("Person", hh, "NameFirst", "Ann", "NameLast", "Lee", "Sex", 1, "Age", 45);
            Add("Phone", person, "Type", "Home", "Number", "(555) 010-0199");
            Add("EMail", person, "Address", "ann@example.com");
            TableBasic ill = Add("Illustration", person, "FormName", "UL");
            TableBasic app = Add("Application", ill, "FormTitle", "Application", "FormData", "<Form/>");
            // When lapsed is true, the contract is stored closed with ClosedCode 1. Otherwise it
            // is stored open with ClosedCode 0.
            TableBasic contract = Add("Contract", app, "PolicyIdentity", "P-77", "Type", "TestContract", "Class", 1,
                "CurrencyCode", "USD", "Total", 100M, "DatePaidTo", paid_to, "IsIssued", true,
                "IsClosed", lapsed, "ClosedCode", lapsed ? 1 : 0);
            TableBasic account = Add("Account", contract, "Type", 0, "DateOpened", paid_to, "Total", 100M);
            Add("TransItem", account, "TransType", "Debit", "Net", 100M, "PeriodDateFrom", paid_to,
                "PeriodDateTo", paid_to.AddMonths(1), "IsPaid", false);
            // id_trans is not set here. The card-payment test reads it after AutoCredit, so that
            // call is expected to fill it.
            guid.id_user = user.MyGuid;
            guid.id_household = hh.MyGuid;
            guid.id_person = person.MyGuid;
            guid.id_ill = ill.MyGuid;
            guid.id_app = app.MyGuid;
            guid.id_contract = contract.MyGuid;
        }

        /// <summary>
        /// Builds the card packet that CardCapture, AutoCredit and Reinstate read. The cardholder
        /// sub-packet repeats the client's name and address. The expiry date is two years ahead so
        /// the card is not expired. Method is stored as a long because the plug-in reads it with
        /// GetInt64.
        /// </summary>
        static Packet Payment(string card, decimal amount)
        {
            Packet holder = new Packet();
            holder["NameFirst"] = "Ann";
            holder["NameLast"] = "Lee";
            holder["Address"] = "12 Oak St";
            holder["City"] = "Albany";
            holder["StateCode"] = "NY";
            holder["Zip"] = "12207";
            Packet p = new Packet();
            p["CardNumber"] = card;
            p["CardDateExpire"] = DateTime.Today.AddYears(2);
            p["CardSecurity"] = "123";
            p["Amount"] = amount;
            p["Net"] = amount;
            p["CurrencyCode"] = "USD";
            p["Method"] = 2L;
            p["DataCardholder"] = holder;
            return p;
        }

        /// <summary>
        /// Reads the contract again from the store by its guid, so assertions see stored values
        /// rather than an in-memory copy.
        /// </summary>
        TableBasic Contract()
        {
            TableBasic t = (TableBasic)store.GetTable("Contract").Clone(false);
            t.MyGuid = guid.id_contract;
            store.Read(t);
            return t;
        }

        [Fact]
        public void AUserIsFoundByCompanyNumber()
        {
            Client(DateTime.Today, false);
            WebUser users = new WebUser();
            // An unknown company number gives null rather than throwing.
            Assert.Equal(guid.id_user, users.QueryNumCompany("C-1001", store).MyGuid);
            Assert.Null(users.QueryNumCompany("C-9999", store));
            Assert.Equal(0, users.TheFormat);

            // Under the root: the user and an alias, by Node.
            TableBasic alias = Add("Alias", store.TheRoot, "Node", "Agency desk");
            ArrayList all = users.QueryUserAlias(store.TheRoot.MyGuid, false, store);
            Assert.Equal(new[] { alias.MyGuid, guid.id_user }, new[] { ((TableBasic)all[0]).MyGuid, ((TableBasic)all[1]).MyGuid });

            TableBasic user = users.QueryNumCompany("C-1001", store);
            // Both logins are counted before a single Update, so the stored Stats must show a
            // count of 2.
            Stats.SetLogin(user);
            Stats.SetLogin(user);
            store.Update(user);
            user = users.QueryNumCompany("C-1001", store);
            Assert.Contains("Count=\"2\"", user["Stats"].GetString());
        }

        [Fact]
        public void AContractTreeIsReadAndPacked()
        {
            Client(new DateTime(2026, 1, 1), false);
            WebAdmin admin = new WebAdmin();
            BasicTreeData tree = admin.ReadTree(guid, true, store);
            // The tree's first child is the user profile. The contract's primary Account child is
            // found through FindNode and ChildPrimary.
            Assert.Equal("UserProfile", ((BasicNodeData)tree.my_child[0]).my_table.MyName);
            Assert.Equal("Account", tree.FindNode(guid.id_contract).ChildPrimary("Account").my_table.MyName);

            Packet p = admin.MakePacket(guid, store);
            Assert.Equal("agent1", p.GetString("MySignature"));
            Assert.Equal("Bob Agent", p.GetString("MyName"));
            Assert.Equal("Ann Lee", p.GetString("ClientName"));
            // MakePacket joins the address into one locale string in the form "City, State Zip".
            Assert.Equal("Albany, NY 12207", p.GetString("ClientLocale"));
            Assert.Equal("(555) 010-0199", p.GetString("ClientPhone"));
            Assert.Equal("ann@example.com", p.GetString("ClientEMail"));
            Assert.Equal("<Form/>", p.GetString("FormData"));
            Assert.Equal("TestContract", p.GetString("Type"));
            // The minimum automatic credit equals the contract's 100.00 total, which is also the
            // single unpaid debit.
            Assert.Equal(100M, admin.MinAutoCredit(p));
        }

        [Fact]
        public void ACardPaymentIsCapturedAndPosted()
        {
            // DatePaidTo is set three days ago, so the debit for the following month is due.
            DateTime paid_to = DateTime.Today.AddDays(-3);
            Client(paid_to, false);
            WebAdmin admin = new WebAdmin();
            Packet pay = Payment("4111111111111111", 100M);
            admin.CardCapture("agent1", "USD", pay);
            // A ClearedState of 2 is what this test expects after a capture goes through. The
            // decline test expects 3.
            Assert.Equal(2L, pay.GetInt64("ClearedState"));
            // The raw request kept on the packet shows the card security code masked, not in
            // clear.
            Assert.Contains("x_card_code=****", pay.GetString("RawRequest"));

            BasicTreeData tree = admin.ReadTree(guid, true, store);
            // Posts the captured payment with reference "R-1" against the tree read just before.
            admin.AutoCredit("R-1", string.Empty, pay, guid, tree, store);

            TableBasic contract = Contract();
            // After posting, the contract and account totals are 0, DatePaidTo moves one month,
            // and the account holds the original debit, now paid, plus the new credit.
            Assert.Equal(0M, contract["Total"].GetDecimal());
            Assert.Equal(paid_to.AddMonths(1), contract["DatePaidTo"].GetDateTime());
            BasicTreeData after = admin.ReadTree(guid, true, store);
            BasicNodeData account = after.FindNode(guid.id_contract).ChildPrimary("Account");
            Assert.Equal(0M, account.my_table["Total"].GetDecimal());
            Assert.Equal(2, account.my_child.Count);
            TableBasic credit = after.FindNode(guid.id_trans).my_table;
            Assert.Equal("R-1", credit["ResNumber"].GetString());
            Assert.StartsWith("TV", credit["TransNumber"].GetString());
            Assert.True(((BasicNodeData)account.my_child[0]).my_table["IsPaid"].GetBoolean());
            // Exactly one record is listed in the store's Revised collection after the posting.
            Assert.Equal(1, store.Revised.Count);

            // The payment was read over the contract's packet: History names the agent who posted.
            var b = new MySqlConnectionStringBuilder { Server = Server, UserID = User, Password = Password, Database = name };
            using (var c = new MySqlConnection(b.ToString()))
            {
                c.Open();
                var q = new MySqlCommand("SELECT Signature FROM History WHERE ParentGuid = @guid", c);
                q.Parameters.AddWithValue("@guid", credit.MyGuid);
                Assert.Equal("agent1", q.ExecuteScalar());
            }

            // The receipt's number leads back to the transaction.
            DataNetCommon.DataNetBarcodeField field = admin.GetBarcodeField("t");
            // The transaction's TransIdentity, looked up through the "t" barcode field, returns
            // the same credit record.
            Assert.Equal(credit.MyGuid, admin.QueryBarcode(field, credit["TransIdentity"].GetInt64(), store).MyGuid);

            // A culture that writes dates with dots and decimals with a comma sends the same request, and
            // a comma in the city stays within its reply field.
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The culture is changed for this thread only and restored in finally, so later code
            // on the thread is not affected.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Packet again = Payment("4111111111111111", 100M);
                again.GetPacket("DataCardholder")["City"] = "Washington, D.C.";
                admin.CardCapture("agent1", "USD", again);
                Assert.Equal(2L, again.GetInt64("ClearedState"));
                // The capture text ends with the card type and a CRLF, showing that the reply was
                // split into fields correctly.
                Assert.EndsWith(" Visa\r\n", again.GetString("ClearedCapture"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ADeclinedOrShortPaymentLeavesTheContractAsItWas()
        {
            Client(DateTime.Today, false);
            WebAdmin admin = new WebAdmin();
            Packet declined = Payment("4222222222222", 100M);
            admin.CardCapture("agent1", "USD", declined);
            // The declining card gives state 3 and the gateway's reason text.
            Assert.Equal(3L, declined.GetInt64("ClearedState"));
            Assert.Equal("This transaction has been declined.", declined.GetString("ClearedReason"));

            Packet shortfall = Payment("4111111111111111", 60M);
            BasicTreeData tree = admin.ReadTree(guid, true, store);
            // A payment of 60.00 against 100.00 due throws before anything is written, so the
            // total and the single debit below stay unchanged.
            Exception x = Assert.Throws<Exception>(() => admin.AutoCredit("", "", shortfall, guid, tree, store));
            Assert.Equal("Invalid payment amount.", x.Message);
            Assert.Equal(100M, Contract()["Total"].GetDecimal());
            Assert.Single(admin.ReadTree(guid, true, store).FindNode(guid.id_contract).ChildPrimary("Account").my_child);
        }

        [Fact]
        public void ALapsedContractIsReinstated()
        {
            // DatePaidTo is set two months ago plus a day, and Client closes the contract, so it
            // counts as lapsed.
            DateTime paid_to = DateTime.Today.AddMonths(-2).AddDays(1);
            Client(paid_to, true);
            WebAdmin admin = new WebAdmin();
            Packet p = admin.MakePacket(guid, store);
            Assert.True(admin.IsLapsed(p));
            Assert.Equal(200M, admin.MinReinstate(p));

            BasicTreeData tree = admin.ReadTree(guid, true, store);
            // The payment of 200.00 matches MinReinstate asserted above.
            admin.Reinstate("", "", Payment("4111111111111111", 200M), guid, tree, store);

            TableBasic contract = Contract();
            Assert.False(contract["IsClosed"].GetBoolean());
            // After reinstatement, the log is not locked and records an automatic reinstatement.
            // The contract is open with a total of 0, and DatePaidTo has moved two months.
            Assert.False(new ApprovalList(contract["LogReinstate"].GetString()).Lock);
            Assert.Contains("Automatic Reinstate", contract["LogReinstate"].GetString());
            Assert.Equal(0M, contract["Total"].GetDecimal());
            Assert.Equal(paid_to.AddMonths(2), contract["DatePaidTo"].GetDateTime());
        }

        [Fact]
        public void ProductsAreFilteredByIssueAgeAndState()
        {
            // The product resource is copied beside the web assembly, where LoadProdResource reads
            // it by file name.
            File.Copy(ProgramFolder.Path + "Product_UL.NETRes", RPath + "Product_UL.NETRes", true);
            WebProduct products = new WebProduct();
            Assert.Equal("New York", products.GetStateName("ny"));
            Assert.Equal("NY", products.GetStateList().Default);

            ProdProfile p = products.LoadProdResource("Product_UL.NETRes");
            Assert.Equal(5, p.ListRecord(string.Empty).Length);
            products.FilterDOB(p, new DateTime(2026, 6, 1), new DateTime(1954, 1, 1));
            // Filtering by the date and the date of birth given leaves one of the five records,
            // UL1.
            Assert.Equal(new[] { "UL1" }, Array.ConvertAll(p.ListRecord(string.Empty), n => p.GetString(n + ".Index")));

            // The resource is loaded again before each filter because the filters change the
            // loaded profile in place.
            p = products.LoadProdResource("Product_UL.NETRes");
            products.FilterState(p, "TX");
            Assert.Single(p.ListRecord(string.Empty));
            p = products.LoadProdResource("Product_UL.NETRes");
            products.FilterState(p, "NY");
            Assert.Empty(p.ListRecord(string.Empty));
        }

        [Fact]
        public void PageHelpersKeepStateLanguageAndTheStateDrop()
        {
            // Round-trips a packet through the state bag, then stores 400 copies of a name. That
            // value is kept as a Pair whose second part is a byte array less than a quarter of the
            // text's length, and it reads back unchanged.
            System.Web.UI.StateBag bag = new System.Web.UI.StateBag();
            Packet p = new Packet();
            p["Name"] = "Ann Lee";
            ViewStateCompress.SetPacket(bag, "Data", p);
            Assert.Equal("Ann Lee", ViewStateCompress.GetPacket(bag, "Data").GetString("Name"));
            string big = string.Join(",", Array.ConvertAll(new int[400], i => "Ann Lee"));
            ViewStateCompress.SetString(bag, "Big", big);
            Assert.True(((byte[])((System.Web.UI.Pair)bag["Big"]).Second).Length < big.Length / 4);
            Assert.Equal(big, ViewStateCompress.GetString(bag, "Big"));

            // The form's texts saved in English, translated and read back from an archive.
            System.Web.UI.HtmlControls.HtmlForm form = new System.Web.UI.HtmlControls.HtmlForm();
            form.ID = "FormPay";
            System.Web.UI.WebControls.Label label = new System.Web.UI.WebControls.Label();
            label.ID = "LabelAmount";
            label.Text = "Amount";
            form.Controls.Add(label);
            string dir = ProgramFolder.TempDir() + Path.DirectorySeparatorChar;
            // Save writes FormPay_en-us.XML in the folder. The test swaps the label's text, packs
            // the result as FormPay_fr-fr.XML and loads it for fr-fr.
            LangDoc.Save(form, new LangStrTable(), dir);
            string french = File.ReadAllText(dir + "FormPay_en-us.XML").Replace("\"Amount\"", "\"Montant\"");
            LangDoc.Load(form, new LangStrTable(), DataNetTests.Archive(dir, "FormPay_fr-fr.XML", french), "fr-fr");
            Assert.Equal("Montant", label.Text);

            System.Web.UI.WebControls.DropDownList drop = new System.Web.UI.WebControls.DropDownList();
            UtilAddress.DropFillState(drop);
            // The state code is found in the lower-case form "ny" and selects New York.
            UtilAddress.DropFindState(drop, "ny");
            Assert.Equal("New York", drop.SelectedItem.Text);
            System.Web.UI.WebControls.TextBox country = new System.Web.UI.WebControls.TextBox();
            country.Text = "Canada";
            // With a country other than the default, ResolveState disables the state list and
            // clears its selection.
            UtilAddress.ResolveState(drop, country);
            Assert.False(drop.Enabled);
            Assert.Equal(string.Empty, drop.SelectedValue);
        }

        [Fact]
        public void BillingStatsKeepTheEarliestPaidToDateAndARefusedRequestLocks()
        {
            WebAdmin admin = new WebAdmin();
            TableBasic t = new TableBasic("Contract");
            t.FieldAdd(new FieldText("Stats"));
            DateTime march = new DateTime(2026, 3, 1), april = new DateTime(2026, 4, 1);
            // With equal dates, the call returns false. With a later bill-to date, it returns
            // true. A later pair of dates then returns false, and an earlier one returns true,
            // after which that earlier date appears in Stats.
            Assert.False(admin.UpdateStats(t, april, april));
            Assert.True(admin.UpdateStats(t, april, april.AddMonths(1)));
            Assert.False(admin.UpdateStats(t, april.AddMonths(1), april.AddMonths(2)));
            Assert.True(admin.UpdateStats(t, march, april));
            Assert.Contains(MyConvert.ToString(march), t["Stats"].GetString());

            ApprovalList log = new ApprovalList(string.Empty);
            ApprovalItem item = new ApprovalItem();
            item.DateRequested = march;
            log.Add(item);
            Packet p = new Packet();
            p["LogReinstate"] = log.MarkupOut().OuterXml;
            // While the request has no DateResolved, ReinstateLock is false. Once a resolution
            // date is set, it is true.
            Assert.False(admin.ReinstateLock(p));
            item.DateResolved = april;
            p["LogReinstate"] = log.MarkupOut().OuterXml;
            Assert.True(admin.ReinstateLock(p));
        }

        [Fact]
        public void ErrorsAreAppendedToTheLog()
        {
            string log = RPath + MyErrorLog.DefaultFile;
            // The log file is deleted first, so exactly the two entries written below are counted.
            File.Delete(log);
            new WebError().AppendLog(new Exception("first"));
            new WebError().AppendLog(new Exception("second", new Exception("cause")));
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(log);
            Assert.Equal(2, doc.DocumentElement.ChildNodes.Count);
            // An inner exception's message is appended to the outer one in braces.
            Assert.Equal("second {cause}", ((System.Xml.XmlElement)doc.DocumentElement.LastChild).GetAttribute("Message"));
        }

        [Fact]
        public void AMailReachesTheSink()
        {
            Assert.True(new WebEMail().SendEMail("ann@example.com", "Your receipt", "<p>Paid 100.00</p>"));
            // The sink writes the message into its folder as 1.eml. WaitFor waits until that file
            // exists before it is read.
            string file = ServiceStandIn.WaitFor(Path.Combine(mail, "1.eml"));
            string text = File.ReadAllText(file);
            Assert.Contains("Subject: Your receipt", text);
            Assert.Contains("To: ann@example.com", text);
        }
    }
}

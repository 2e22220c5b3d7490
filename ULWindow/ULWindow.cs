/*
 * Builds the initial state of the universal life product window. It creates the UI and wires the
 * window events, then reads version data from the assembly and creates the data packets and helper
 * objects. Settings come from an init resource; each one keeps its built-in default unless that
 * resource supplies the key. The chosen values are published into Info, a table of display strings
 * is filled, and the product limits are reset to zero. Later steps depend on earlier ones: Info is
 * filled only after every setting has been resolved, so it shows the overridden values.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Windows;
using ResourceHandle = System.IO.Stream;
using Library;
using System.Xml;
using System.Resources;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows.Shapes;

namespace ULWindow
{
    public partial class ULWindow : ProdWindow
    {
        // arrays
        private decimal[] MP = new decimal[120];
        /// <summary>
        /// These four arrays all have 120 elements, so any index that is valid for one is valid for
        /// the others.
        /// </summary>
        private decimal[] MW = new decimal[120];
        private decimal[] DBA = new decimal[120];
        private int[] DBO = new int[120];
        /// <summary>
        /// ModeFreq and IndexerMode are parallel by position, and so are the ModePrem0-3 and
        /// ModeWith0-3 string keys below; for example, index 2 pairs 4 with "Quarterly" and index 3
        /// pairs 12 with "Monthly".
        /// </summary>
        private int[] ModeFreq = {1, 2, 4, 12};
        private string[] IndexerMode = {"Annually", "Semiannually", "Quarterly", "Monthly"};
        /// <summary>
        /// The order matches the ClassName0-2 strings below, so index 1 is the nonsmoker standard
        /// class in both.
        /// </summary>
        private string[] IndexerClass = {"SmokerStandard", "NonsmokerStandard", "NonsmokerPreferred"};

        // public constructor
        public ULWindow()
        {
            // debug and sub-component init
            DoTrace = new Tracer();
            InitializeComponent();
            // DateClientDOB is created after InitializeComponent, so this instance replaces
            // anything that call may have assigned to the field.
            DateClientDOB = new MyDateEntry();

            // connect routed events
            this.Loaded += new System.Windows.RoutedEventHandler(this.ULWindow_Loaded);
            // Closing takes a CancelEventHandler, so its handler can stop the window from closing.
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ULWindow_Closing);
            this.KeyDown += new System.Windows.Input.KeyEventHandler(this.ULWindow_KeyDown);

            // The MEC checkbox starts unchecked and disabled. Hidden (not Collapsed) keeps its
            // layout space while it stays invisible.
            CheckAllowMEC.IsChecked = false;
            CheckAllowMEC.IsEnabled = false;
            CheckAllowMEC.Visibility = System.Windows.Visibility.Hidden;

            // get version parameters
            AssemblyInfo mod = new AssemblyInfo();
            // RName, the full resource file path, is built from the assembly's RPath. It is used
            // to load the init text below and, with its directory removed, as the ResourceFile
            // entry in Info.
            VNum = mod.Version.ToString();
            Comment = mod.Description;
            RPath = mod.RPath;
            RName = RPath + @"ULWindow.NETRes";

            // set local properties
            VNum = "1";
            // No dialog action is pending and no store is named when the window opens.
            DialogAction = MyAction.None;
            StoreName = String.Empty;
            Init = new InitFile();
            Profile = new ProdProfile();
            DoDebug = false;

            // initialize packets
            DataProduct = new Packet();
            // Only packets that carry named data get a Tag; the In/Out request pairs below are
            // left untagged.
            DataProduct.Tag = "Product";
            DataDescribe = new Packet();
            DataDescribe.Tag = "Describe";
            DataPerson = new Packet();
            DataPerson.Tag = "Person";
            GuideIn = new Packet();
            GuideOut = new Packet();
            OptionIn = new Packet();
            OptionOut = new Packet();
            CustomIn = new Packet();
            CustomOut = new Packet();
            ComplyIn = new Packet();
            ComplyOut = new Packet();
            AmountIn = new Packet();
            AmountOut = new Packet();
            FindIn = new Packet();
            FindOut = new Packet();
            DataIn = new Packet();
            DataIn.Tag = "In";
            DataOut = new Packet();
            DataOut.Tag = "Out";
            DataOptPrint = new Packet();
            DataOptPrint.Tag = "OptPrint";
            DataOptGraph = new Packet();
            DataOptGraph.Tag = "OptGraph";
            DataPreview = new Packet();
            DataPreview.Tag = "Preview";
            GraphList = new ArrayList();
            TheGraph = new Graph();
            TheCanvas = new Canvas();
            TheAge = new MyAge();
            TheState = new MyState();
            TheStore = new MyStore();
            // TheStore, StoreAgent and StoreClient are three separate MyStore instances, so a
            // change to one does not reach the others.
            StoreAgent = new MyStore();
            StoreClient = new MyStore();
            CompanyLogo = "NORREZA";
            CompanyKey = String.Empty;
            ProductList = new ArrayList();

            // configure
            ResLoad r = new ResLoad();
            // Settings are read from this local InitFile, not from the Init field set above, so
            // Init keeps the state it had when it was constructed.
            InitFile i = new InitFile();
            // Any exception from loading or parsing the init resource is swallowed and
            // construction continues; each setting below then keeps its default unless Exists
            // reports its key.
            try
            {
                // The argument joins the resource file path and the entry name with a '|'.
                i.FileText(r.LoadString(RName + "|Initialize.Init"));
            }
            catch (Exception)
            {
            }

            // set module
            p_mode = ProxyMode.None;
            // When ModeModule is absent the proxy mode stays None. When it is present, 0 gives
            // None and any other integer, such as 1 or -1, gives Enable.
            if (i.Exists("ModeModule"))
            {
                if (i.GetInt32("ModeModule") == 0)
                    p_mode = ProxyMode.None;
                else
                    p_mode = ProxyMode.Enable;
            }
            // Nothing in the constructor creates these two; they stay null here.
            p_setup = null;
            s_list = null;

            // Each of these values is a default that applies only when the init resource does not
            // supply the matching key.
            NameCompany = "Example Insurance Company";
            NameProduct = "Universal Life";
            if (i.Exists("NameCompany"))
                NameCompany = i.GetString("NameCompany");
            if (i.Exists("NameProduct"))
                NameProduct = i.GetString("NameProduct");
            DefaultState = "AZ";
            if (i.Exists("DefaultState"))
                DefaultState = i.GetString("DefaultState");
            UnlockPass = "UNLOCK_PASSWORD_PLACEHOLDER";
            if (i.Exists("UnlockPass"))
                UnlockPass = i.GetString("UnlockPass");

            // service
            ServiceURL = "https://service.example/Service/Service.asmx";
            ServiceTimeout = 30000;
            ServiceGate = "SSL";
            ServiceKey = "SERVICE_KEY_PLACEHOLDER";
            // The four service settings are overridden one key at a time, so an init file can
            // change the timeout and leave the address and key at their defaults.
            if (i.Exists("ServiceURL"))
                ServiceURL = i.GetString("ServiceURL");
            if (i.Exists("ServiceTimeout"))
                ServiceTimeout = i.GetInt32("ServiceTimeout");
            if (i.Exists("ServiceGate"))
                ServiceGate = i.GetString("ServiceGate");
            if (i.Exists("ServiceKey"))
                ServiceKey = i.GetString("ServiceKey");

            // update/versioning
            UpdateBuild = "SSL_UL";
            UpdateDelay = "DayCount=30";
            if (i.Exists("UpdateBuild"))
                UpdateBuild = i.GetString("UpdateBuild");
            if (i.Exists("UpdateDelay"))
                UpdateDelay = i.GetString("UpdateDelay");
            // UpdateLast starts at 0 whatever the init resource holds; only UpdateBuild and
            // UpdateDelay can be overridden.
            UpdateLast = 0;
            UpdateDue = new UpdateDue();
            CompanyLink = new ArrayList();
            // CompanyLink is cleared and then refilled from a '|'-separated list, with each name
            // trimmed. For example, " A | B " yields "A" and "B". A value that is blank after
            // trimming leaves the list empty, while "A||B" adds an empty entry between the two
            // names.
            if (i.Exists("CompanyLink"))
            {
                CompanyLink.Clear();
                string s = i.GetString("CompanyLink").Trim();
                if (s.Length > 0)
                {
                    foreach (string name in s.Split('|'))
                    {
                        CompanyLink.Add(name.Trim());
                    }
                }
            }
            present_radio = new ArrayList();
            // present_name starts as an empty array, not null, so code that reads its length
            // before anything is added sees 0.
            present_name = new string[0];
            BetaRelease = new Packet();
            HomeOffice = false;
            // The comment and extension texts are local and only reach Info, under the _Comment
            // and _Extension keys.
            string commentversion = "Universal Life";
            if (i.Exists("_Comment"))
                commentversion = i.GetString("_Comment");
            string extensionversion = "SSL";
            if (i.Exists("_Extension"))
                extensionversion = i.GetString("_Extension");
            // Info is filled only after every init override has been applied, so entries such as
            // ServiceURL and NameCompany hold the final values and not the defaults.
            Info["NameCompany"] = NameCompany;
            Info["NameProduct"] = NameProduct;
            Info["Profiles"] = "Product_UL";
            Info["ProductClass"] = "UL";
            Info["ProductType"] = "";
            Info["ServiceURL"] = ServiceURL;
            Info["ServiceTimeout"] = ServiceTimeout;
            Info["ServiceGate"] = ServiceGate;
            Info["ServiceKey"] = ServiceKey;
            Info["UpdateBuild"] = UpdateBuild;
            Info["UpdateDelay"] = UpdateDelay;
            // GetFileName drops the directory part of RName, leaving only "ULWindow.NETRes".
            Info["ResourceFile"] = System.IO.Path.GetFileName(RName);
            Info["About"] = "About.BMP";
            Info["_Comment"] = commentversion;
            Info["_Extension"] = extensionversion;

            // string table
            lang_document = new System.Xml.XmlDocument();
            // The XmlDocument is created empty and nothing is loaded into it here. All entries in
            // the string table are set directly below, one per key.
            lang_table = new LangStrTable();
            lang_table["MessHeading"] = "Error";
            lang_table["MessBeta"] = "This beta version of the software cannot use internet update.";
            lang_table["AskHeading"] = "Confirm";
            lang_table["AskSave"] = "Save changes?";
            lang_table["AskRemoveSig"] = "Remove the signature?";
            lang_table["AskRemoveAIR"] = "Remove the selected additional insured?";
            lang_table["ErrHeading"] = "Error";
            lang_table["ErrFilter"] = "There are no products available.";
            lang_table["ErrProductNotFound"] = "The product is no longer available.";
            lang_table["ErrOutput"] = "The output is empty.";
            lang_table["ErrPrint"] = "The printer is offline, out of paper, or otherwise unavailable.  Correct the problem or select a different printer.";
            lang_table["ErrExport"] = "Cannot export.  Is the file being used by another process?";
            lang_table["HomeHeading"] = "Home Office Mode";
            lang_table["HomeUnlocked"] = "System Unlocked";
            lang_table["HomeLocked"] = "System Locked";
            lang_table["DebugHeading"] = "Debug";
            lang_table["DebugOff"] = "Debug mode is off.";
            lang_table["DebugOn"] = "Debug mode is on.";

            // Product strings
            lang_table["InsuredAgeRange"] = "(Insured's Age $Min - $Max)";
            lang_table["ChildAgeRange"] = "(Children's Age 15 days - $Max years)";
            lang_table["RiderADBAmount"] = "Issue Limit - $Max or base coverage amount, whichever is less.";
            lang_table["RiderCRUnits"] = "($Min - $Max)";
            lang_table["RiderCRAmount"] = "1 Unit = $Amount";
            lang_table["RiderCRYears"] = "Maximum years in force is lesser of Youngest Child's $ExpChildth Birthday or the Insured's $ExpInsuredth birthday.";
            lang_table["RiderTRAmount"] = "$Min through $Multx base coverage amount";
            lang_table["RiderAIRMax"] = "Maximum of $Max Additional Insureds";
            lang_table["CustomEndow"] = "Endow to $Amount";
            lang_table["FindAsMinimum"] = "Find coverage amount where minimum is $Premium";
            lang_table["FindAsTarget"] = "Find coverage amount where target is $Premium";
            lang_table["FindAsGuideline"] = "Find coverage amount where guideline is $Premium";
            // The numeric suffixes are positions: SexName0/1, ClassName0-2 and the two mode groups
            // 0-3 are keyed by index, with ClassName matching IndexerClass and the mode groups
            // matching ModeFreq.
            lang_table["SexName0"] = "Male";
            lang_table["SexName1"] = "Female";
            lang_table["ClassName0"] = "Smoker Standard";
            lang_table["ClassName1"] = "Nonsmoker Standard";
            lang_table["ClassName2"] = "Nonsmoker Preferred";
            lang_table["ModePrem0"] = "Annual";
            lang_table["ModePrem1"] = "Semiannual";
            lang_table["ModePrem2"] = "Quarterly";
            lang_table["ModePrem3"] = "Monthly PAC";
            lang_table["ModeWith0"] = "Annual";
            lang_table["ModeWith1"] = "Semiannual";
            lang_table["ModeWith2"] = "Quarterly";
            lang_table["ModeWith3"] = "Monthly";
            lang_table["MustView"] = "See Edit";
            lang_table["ViewDBCaption"] = "Coverage";
            lang_table["ViewDBAmount"] = "Amount";
            lang_table["ViewDBOption"] = "Option";
            // The two coverage option labels use suffixes _1 and _2, not 0 and 1 like the other
            // indexed groups.
            lang_table["ViewDBOption_1"] = "Level";
            lang_table["ViewDBOption_2"] = "Increasing";
            lang_table["ViewMPCaption"] = "Premiums";
            lang_table["ViewMPAmount"] = "Amount";
            lang_table["ViewMWCaption"] = "Withdrawals";
            lang_table["ViewMWAmount"] = "Amount";

            // These validation texts name the range limits through $Min and $Max. ValidAIRAmount
            // also carries $Name, so one template can serve each additional insured.
            lang_table["ValidHeading"] = "Error";
            lang_table["ValidAgentName"] = "Enter the agent name.";
            lang_table["ValidAgentCompany"] = "Select the company.";
            lang_table["ValidClientName"] = "Enter the client name.";
            lang_table["ValidCompany"] = "There are no products available from this company.";
            lang_table["ValidProduct"] = "There are no products available for this client.";
            lang_table["ValidWBenefit"] = "Enter the monthly benefit amount from $Min to $Max.";
            lang_table["ValidDBRBenefit"] = "Total Disability Benefit Rider coverage must be at least $Min and cannot exceed $Max.";
            lang_table["ValidADBAmount"] = "Enter the accidental death benefit amount from $Min to $Max.";
            lang_table["ValidCRUnits"] = "Enter the child term units from $Min to $Max.";
            lang_table["ValidCRYears"] = "Enter the child term years from $Min to $Max.";
            lang_table["ValidTRAmount"] = "Enter the term rider amount from $Min to $Max.";
            lang_table["ValidTRAmountResolve"] = "The term rider amount exceeds $Multx base coverage amount";
            lang_table["ValidTRYears"] = "Enter the term rider years from $Min to $Max.";
            lang_table["ValidAIR"] = "Enter the additional insured information.";
            lang_table["ValidAIRAmount"] = "Enter the additional insured amount for $Name from $Min to $Max.";
            lang_table["ValidAIRAmountResolve"] = "The additional insured amount for $Name exceeds $Multx base coverage amount";
            lang_table["ValidDB"] = "Enter the coverage amount from $Min to $Max";
            lang_table["ValidMP"] = "Enter the modal premium from $Min to $Max";
            lang_table["ValidMW"] = "Enter the modal withdrawal from $Min to $Max";
            lang_table["ValidWOP"] = "The waiver monthly benefit amount requires a minimum modal premium of $Min";
            lang_table["ValidPremiumTotal"] = "Enter a premium.";
            lang_table["ValidPremiumMin"] = "The minimum premium is required.";
            lang_table["WarnHeading"] = "Warning";
            lang_table["WarnFixDB"] = "The coverage amount has been increased to the minimum of $Min";

            // The guide labels either use fixed text, as in the 20-year lines, or carry an $Age
            // token; GuideCash carries both $Age and $Value.
            lang_table["Guide20YearTP"] = "20 Year Total Paid:";
            lang_table["Guide20YearSV"] = "20 Year Cash Value:";
            lang_table["GuideExpireTP"] = "Age $Age Total Paid:";
            lang_table["GuideExpireSV"] = "Age $Age Cash Value:";
            lang_table["GuideMature"] = "Coverage ends at age $Age";
            lang_table["GuideEndow"] = "Endow at age $Age";
            lang_table["GuideCash"] = "Cash value at age $Age: $Value";

            // Ledger strings
            lang_table["LedgerProductSummary"] = "Product Summary";
            lang_table["LedgerProductName"] = "Name";
            lang_table["LedgerProductAge"] = "Issue Age";
            lang_table["LedgerProductState"] = "Available in";
            lang_table["LedgerProductGuaranteed"] = "Guaranteed";
            lang_table["LedgerProductIllustrated"] = "Current";
            lang_table["LedgerProductRate"] = "Rate";
            lang_table["LedgerProductNo"] = "No";
            lang_table["LedgerProductYes"] = "Yes";
            lang_table["LedgerAIRName"] = "Name";
            lang_table["LedgerAIRSex"] = "Sex";
            lang_table["LedgerAIRAge"] = "Age";
            lang_table["LedgerAIRClass"] = "Class";
            lang_table["LedgerAIRAmount"] = "Amount";
            lang_table["LedgerSummaryValues"] = "Values";
            lang_table["LedgerSummaryGuaranteed"] = "Guaranteed";
            lang_table["LedgerSummaryIllustrated"] = "Current";
            lang_table["LedgerSummaryAge"] = "Age";
            lang_table["LedgerSummaryYear"] = "Year";
            lang_table["LedgerSummaryAnnual"] = "Annual";
            lang_table["LedgerSummaryPremium"] = "Premium";
            lang_table["LedgerSummaryWithdrawal"] = "Withdrawal";
            lang_table["LedgerSummaryAccount"] = "Policy";
            lang_table["LedgerSummarySurrender"] = "Cash";
            lang_table["LedgerSummaryValue"] = "Value";
            lang_table["LedgerSummaryDeath"] = "Death";
            lang_table["LedgerSummaryBenefit"] = "Benefit";

            // OnOutputDisplay
            lang_table["OutputTitle"] = "Universal Life Illustration";

            // langauge bound globals
            negative_sign = "-";
            positive_sign = "";
            negative_brush = Brushes.DarkRed;
            positive_brush = Brushes.Black;

            // product properties
            lock_guide = 0;
            lock_custom = 0;
            option_age = 0;
            custom_prem = 0;
            custom_age = 0;
            mature_prem_min = 0;
            mature_prem_max = 0;
            mature_age_min = 0;
            mature_age_max = 0;
            endow_prem_min = 0;
            endow_prem_max = 0;
            endow_age_min = 0;
            endow_age_max = 0;
            // air_list starts empty and is separate from the AIR strings above, which only hold
            // its messages and captions.
            air_list = new ArrayList();
        }
    }
}

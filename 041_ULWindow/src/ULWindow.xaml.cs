using System.IO;                                //Input/Output
using System.Xml;                               //XML files
using System.Collections;                       //ArrayList
using System.Windows;                           //Application
using System.Windows.Media;                     //Color (rgb from hex)
using System.Windows.Controls;                  //Controls
using System.Globalization;                     //CultureInfo
using System.Windows.Media.Imaging;             //BitmapImage
using System.Windows.Controls.Primitives;       //ToggleButton
using Library;                                  //ProdWindow
using LibMyApp = Library.MyApplication;         //MyApplication

namespace ULWindow
{

    #region Window Implementation

    public partial class ULWindow : ProdWindow
    {
        #region Window Members

        #region 001

        /// <summary>
        /// The window is a partial class, so these fields are shared with the other files of
        /// ULWindow. Every field here except DialogAction starts as null, zero or false until other
        /// code assigns it.
        /// </summary>
        private string RName;

        private MyDateEntry DateClientDOB;

        /// <summary>
        /// This is the only field created with the window itself, so it can be used before any
        /// setup code runs.
        /// </summary>
        private MyAction DialogAction = new MyAction();
        
        private string StoreName;
        private string IPath;
        private string IName;
        private InitFile Init;
        
        private ProdProfile Profile;

        private ProdWindowMode Mode;
        
        //Trace
        private Tracer DoTrace;
        /// <summary>
        /// This flag is separate from DoTrace, so tracing and debug behaviour can be switched
        /// independently.
        /// </summary>
        private bool DoDebug;

        //Packet
        private Packet DataProduct;
        private Packet DataDescribe;
        private Packet DataPerson;

        /// <summary>
        /// From here on, the packets come in In/Out pairs, one pair for each kind of request. Keep
        /// both halves of a pair together when adding or renaming a request kind.
        /// </summary>
        private Packet GuideIn;
        private Packet GuideOut;

        private Packet OptionIn;
        private Packet OptionOut;

        private Packet CustomIn;
        private Packet CustomOut;

        private Packet ComplyIn;
        private Packet ComplyOut;

        private Packet AmountIn;
        private Packet AmountOut;

        private Packet FindIn;
        private Packet FindOut;

        private Packet DataIn;
        private Packet DataOut;

        /// <summary>
        /// These three packets have no In/Out partner. Each holds a single output for printing,
        /// graphing or preview.
        /// </summary>
        private Packet DataOptPrint;
        private Packet DataOptGraph;
        private Packet DataPreview;

        //Graph
        private ArrayList GraphList;
        private Graph TheGraph;

        //Canvas
        private Library.Canvas TheCanvas;

        //Parts
        private MyAge TheAge;
        private MyState TheState;
        private MyStore TheStore;

        private MyStore StoreAgent;
        private MyStore StoreClient;

        private string CompanyLogo;
        private string CompanyKey;

        /// <summary>
        /// This is also an untyped ArrayList, so items must be cast when read.
        /// </summary>
        private ArrayList ProductList;

        private string CompIndex;
        private string CompName;

        private string ProdIndex;
        private string ProdName;
        private string ProdCaption;
        private string ProdClass;
        private string ProdType;
        private string ProdApp;

        /// <summary>
        /// These two ages are stored as a pair, AgeStart then AgeStop. Code that compares or
        /// iterates over them should keep that order.
        /// </summary>
        private int AgeStart;
        private int AgeStop;

        private ProxyMode p_mode;
        private ProxySetup p_setup;
        private StateList s_list;

        private string NameCompany;
        private string NameProduct;

        private string DefaultState;

        private string UnlockPass;

        private string ServiceURL;
        private int ServiceTimeout;
        private string ServiceGate;
        private string ServiceKey;

        private string UpdateBuild;
        private string UpdateDelay;
        /// <summary>
        /// This is held as a long, unlike UpdateDelay, which is a string. Any comparison between
        /// the two needs an explicit conversion.
        /// </summary>
        private long UpdateLast;
        private UpdateDue UpdateDue;
        private ArrayList CompanyLink;
        private string OnlineHelp;
        private string OnlineTutor;

        /// <summary>
        /// present_radio and present_name are kept side by side. The array and the list need the
        /// same length and order if they are indexed together.
        /// </summary>
        private ArrayList present_radio;
        private string[] present_name;

        private Packet BetaRelease;
        #endregion 001

        #region 002

        #region Company

        private bool HomeOffice;

        #endregion Company

        #region Valid

        /// <summary>
        /// Each Valid flag is a separate bool with no link to the others. Code that clears an
        /// earlier stage's flag must clear the later ones itself, or a stale result can still count
        /// as valid.
        /// </summary>
        private bool ValidCompany;
        private bool ValidProduct;
        private bool ValidGuide;
        private bool ValidComply;
        private bool ValidValue;
        private bool ValidSummary;
        private bool ValidGraphMake;
        private bool ValidGraphShow;
        private bool ValidOutput;
        private bool ValidPreview;

        #endregion Valid

        #endregion 002

        #region 003

        // --- Quote Dirty -----------------------

        private bool QuoteDirty;      //true if a quote needed

        #endregion 003

        #region 005

        // --- Language ---------------------------

        private XmlDocument lang_document;
        private LangStrTable lang_table;

        /// <summary>
        /// The signs and brushes come in matching negative/positive pairs, so set both members of a
        /// pair together.
        /// </summary>
        private string negative_sign;
        private string positive_sign;

        private Brush negative_brush;
        private Brush positive_brush;

        /// <summary>
        /// These locks are ints rather than bools, so they can hold a count instead of a single
        /// on/off state.
        /// </summary>
        private int lock_guide;
        private int lock_custom;

        private int option_age;
        /// <summary>
        /// custom_prem and custom_age hold a single custom point. The mature and endow fields below
        /// give ranges instead.
        /// </summary>
        private decimal custom_prem;
        private int custom_age;
        /// <summary>
        /// The mature and endow bounds each come as min/max pairs for premium and age. Each min is
        /// expected to be no greater than its max when the bounds are used together.
        /// </summary>
        private decimal mature_prem_min;
        private decimal mature_prem_max;
        private int mature_age_min;
        private int mature_age_max;
        private decimal endow_prem_min;
        private decimal endow_prem_max;
        private int endow_age_min;
        private int endow_age_max;

        #endregion 005

        #region 006

        // --- Air Premiums ----------------------

        private ArrayList air_list;

        #endregion 006

        #region Controls

        // --- Menu ------------------------------

        internal Menu MenuMain;
        internal MenuItem MainFile;
        internal MenuItem MainFileNew;
        internal MenuItem MainFileOpen;
        internal MenuItem MainFileSave;
        internal MenuItem MainFileSaveAs;
        internal Separator MainFileLine0;
        internal MenuItem MainFileBackup;
        internal MenuItem MainFileRestore;
        internal Separator MainFileLine1;
        internal MenuItem MainFileUpdate;
        internal Separator MainFileLine2;
        internal MenuItem MainFileExit;
        internal MenuItem MainHelp;
        internal MenuItem MainHelpContents;
        internal Separator MainHelpLine0;
        internal MenuItem MainHelpTutorial;
        internal Separator MainHelpLine1;
        internal MenuItem MainHelpAbout;
        internal TabControl TabMain;

        // --- Agent -----------------------------

        internal TabItem PageAgent;
        internal Grid GridAgent;
        internal Label TitleAgent;
        internal Image LogoAgent;
        internal Label LabelAgentNameFirst;
        internal Label LabelAgentNameMiddle;
        internal Label LabelAgentNameLast;
        internal Label LabelAgentName;
        internal TextBox TextAgentNameFirst;
        internal TextBox TextAgentNameMiddle;
        internal TextBox TextAgentNameLast;
        internal Label LabelAgentAgency;
        internal TextBox TextAgentAgency;
        internal Label LabelAgentAddress;
        internal TextBox TextAgentAddress;
        internal Label LabelAgentCity;
        internal TextBox TextAgentCity;
        internal Label LabelAgentState;
        internal ComboBox DropAgentState;
        internal Label LabelAgentZip;
        internal TextBox TextAgentZip;
        internal Label LabelAgentPhone;
        internal TextBox TextAgentPhone;
        internal Label LabelAgentEMail;
        internal TextBox TextAgentEMail;
        internal Label LabelAgentCompany;
        internal ComboBox DropAgentCompany;
        internal Label LabelAgentNumber;
        internal TextBox TextAgentNumber;
        internal Label LabelAgentLicense;
        internal TextBox TextAgentLicense;
        internal StackPanel PanelStoreAgent;
        internal Button PushAgentLoad;
        internal Button PushAgentSave;
        internal Button PushAgentSaveDef;

        // --- Client ----------------------------

        internal TabItem PageClient;
        internal Grid GridClient;
        internal Label TitleClient;
        internal Image LogoClient;
        internal Label LabelClientNameFirst;
        internal Label LabelClientNameMiddle;
        internal Label LabelClientNameLast;
        internal Label LabelClientName;
        internal TextBox TextClientNameFirst;
        internal TextBox TextClientNameMiddle;
        internal TextBox TextClientNameLast;
        internal Label LabelClientDOB;
        internal CheckBox CheckClientDOB;
        internal TextBox TextClientDOB;
        internal Label LabelClientAge;
        internal TextBox TextClientAge;
        internal Label LabelClientAgeNote;
        internal Label LabelClientState;
        internal ComboBox DropClientState;
        internal Label LabelClientSex;
        internal RadioButton RadioClientSexMale;
        internal RadioButton RadioClientSexFemale;
        internal StackPanel PanelStoreClient;
        internal Button PushClientLoad;
        internal Button PushClientSave;
        internal Button PushClientSaveDef;

        // --- Description -----------------------

        internal TabItem PageDescription;
        internal Grid GridDescription;
        internal Label TitleDescription;
        internal Image LogoDescription;
        internal Grid GridInfo;
        internal Label LabelInfoName;
        internal TextBlock TextInfoName;
        internal Label LabelInfoSex;
        internal TextBlock TextInfoSex;
        internal Label LabelInfoAge;
        internal TextBlock TextInfoAge;
        internal Label LabelDescription;
        internal TextBox TextDescription;

        // --- Product ---------------------------

        internal TabItem PageProduct;
        internal Grid GridProduct;
        internal Label TitleProduct;
        internal Image LogoProduct;
        internal Label LabelProduct;
        internal ComboBox DropProduct;
        internal GroupBox GroupProduct;
        internal CtrlLedger LedgerProduct;

        // --- Rider -----------------------------

        internal TabItem PageRider;
        internal Grid GridRider;
        internal Label TitleRider;
        internal Image LogoRider;
        internal StackPanel PanelW;
        internal CheckBox CheckW;
        internal TextBlock BlockWAge;
        internal GroupBox GroupW;
        internal RadioButton RadioWCharges;
        internal RadioButton RadioWBenefit;
        internal Label LabelWBenefit;
        internal TextBox TextWBenefit;
        internal Label TextWRating;
        internal ComboBox DropWRating;
        internal StackPanel PanelDBR;
        internal CheckBox CheckDBR;
        internal TextBlock BlockDBRAge;
        internal GroupBox GroupDBR;
        internal Label LabelDBRBenefit;
        internal TextBox TextDBRBenefit;
        internal Label TextDBRRating;
        internal ComboBox DropDBRRating;
        internal StackPanel PanelADB;
        internal CheckBox CheckADB;
        internal TextBlock BlockADBAge;
        internal GroupBox GroupADB;
        internal Label LabelADBAmount;
        internal TextBox TextADBAmount;
        internal TextBlock BlockADBAmount;
        internal Label TextADBRating;
        internal ComboBox DropADBRating;
        internal StackPanel PanelCR;
        internal CheckBox CheckCR;
        internal TextBlock BlockCRAge;
        internal TextBlock BlockCRChildAge;
        internal GroupBox GroupCR;
        internal Label LabelCRUnits;
        internal TextBox TextCRUnits;
        internal TextBlock BlockCRUnits;
        internal TextBlock BlockCRAmount;
        internal Label LabelCRYears;
        internal TextBox TextCRYears;
        internal TextBlock BlockCRYears;
        internal StackPanel PanelTR;
        internal CheckBox CheckTR;
        internal GroupBox GroupTR;
        internal Label LabelTRAmount;
        internal TextBox TextTRAmount;
        internal TextBlock BlockTRAmount;
        internal Label LabelTRYears;
        internal TextBox TextTRYears;
        internal StackPanel PanelTRT10;
        internal RadioButton RadioTRT10;
        internal TextBlock BlockTRT10;
        internal StackPanel PanelTRT20;
        internal RadioButton RadioTRT20;
        internal TextBlock BlockTRT20;
        internal StackPanel PanelAIR;
        internal CheckBox CheckAIR;
        internal GroupBox GroupAIR;
        internal CtrlLedger LedgerAIR;
        internal TextBlock BlockAIRMax;
        internal Button PushAIRAdd;
        internal Button PushAIREdit;
        internal Button PushAIRDelete;

        // --- Option ----------------------------

        internal TabItem PageOption;
        internal Grid GridOption;
        internal Label TitleOption;
        internal Image LogoOption;
        internal GroupBox GroupCoverage;
        internal StackPanel PanelDBA;
        internal Label LabelDBAmount;
        internal TextBox TextDBAmount;
        internal StackPanel PanelDBO;
        internal RadioButton RadioDBO1;
        internal RadioButton RadioDBO2;
        internal StackPanel PanelDBView;
        internal Button PushDBView;
        internal Label TextModePrem;
        internal ComboBox DropModePrem;
        internal Label TextClass;
        internal ComboBox DropClass;
        internal GroupBox GroupPremium;
        internal StackPanel Panel1035;
        internal Label Label1035;
        internal TextBox Text1035;
        internal StackPanel PanelPremium;
        internal Label LabelPremium;
        internal TextBox TextPremium;
        internal Button PushFindMaxSingle;
        internal TextBlock BlockFindMaxSingle;
        internal GroupBox GroupGuide;
        internal StackPanel PanelGuideMin;
        internal GroupBox GroupGuideMin;
        internal Label LabelMinHeading;
        internal Label LabelMinAmount;
        internal Label LabelMinGuaranteed;
        internal Label LabelMinG20TPPrompt;
        internal Label LabelMinG20TPAmount;
        internal Label LabelMinG20SVPrompt;
        internal Label LabelMinG20SVAmount;
        internal Label LabelMinG20NetPrompt;
        internal Label LabelMinG20NetAmount;
        internal Label LabelMinIllustrated;
        internal Label LabelMinI20TPPrompt;
        internal Label LabelMinI20TPAmount;
        internal Label LabelMinI20SVPrompt;
        internal Label LabelMinI20SVAmount;
        internal Label LabelMinI20NetPrompt;
        internal Label LabelMinI20NetAmount;
        internal Label LabelMinLapse;
        internal Button PushGuideMin;
        internal StackPanel PanelGuideTarget;
        internal GroupBox GroupGuideTarget;
        internal Label LabelTargetHeading;
        internal Label LabelTargetAmount;
        internal Label LabelTargetGuaranteed;
        internal Label LabelTargetG20TPPrompt;
        internal Label LabelTargetG20TPAmount;
        internal Label LabelTargetG20SVPrompt;
        internal Label LabelTargetG20SVAmount;
        internal Label LabelTargetG20NetPrompt;
        internal Label LabelTargetG20NetAmount;
        internal Label LabelTargetIllustrated;
        internal Label LabelTargetI20TPPrompt;
        internal Label LabelTargetI20TPAmount;
        internal Label LabelTargetI20SVPrompt;
        internal Label LabelTargetI20SVAmount;
        internal Label LabelTargetI20NetPrompt;
        internal Label LabelTargetI20NetAmount;
        internal Label LabelTargetLapse;
        internal Button PushGuideTarget;
        internal StackPanel PanelGuideCustom;
        internal GroupBox GroupGuideCustom;
        internal Label LabelCustomHeading;
        internal Slider SlideCustomAmount;
        internal Label LabelCustomAmount;
        internal Label LabelCustomGuaranteed;
        internal Label LabelCustomG20TPPrompt;
        internal Label LabelCustomG20TPAmount;
        internal Label LabelCustomG20SVPrompt;
        internal Label LabelCustomG20SVAmount;
        internal Label LabelCustomG20NetPrompt;
        internal Label LabelCustomG20NetAmount;
        internal Label LabelCustomIllustrated;
        internal Label LabelCustomI20TPPrompt;
        internal Label LabelCustomI20TPAmount;
        internal Label LabelCustomI20SVPrompt;
        internal Label LabelCustomI20SVAmount;
        internal Label LabelCustomI20NetPrompt;
        internal Label LabelCustomI20NetAmount;
        internal RadioButton RadioCustomMature;
        internal RadioButton RadioCustomEndow;
        internal Label LabelCustomLapse;
        internal Slider SlideCustomAge;
        internal Button PushGuideCustom;
        internal StackPanel PanelGuideMax;
        internal GroupBox GroupGuideMax;
        internal Label LabelMaxHeading;
        internal Label LabelMaxAmount;
        internal Label LabelMaxGuaranteed;
        internal Label LabelMaxG20TPPrompt;
        internal Label LabelMaxG20TPAmount;
        internal Label LabelMaxG20SVPrompt;
        internal Label LabelMaxG20SVAmount;
        internal Label LabelMaxG20NetPrompt;
        internal Label LabelMaxG20NetAmount;
        internal Label LabelMaxIllustrated;
        internal Label LabelMaxI20TPPrompt;
        internal Label LabelMaxI20TPAmount;
        internal Label LabelMaxI20SVPrompt;
        internal Label LabelMaxI20SVAmount;
        internal Label LabelMaxI20NetPrompt;
        internal Label LabelMaxI20NetAmount;
        internal Label LabelMaxLapse;
        internal Button PushGuideMax;
        internal StackPanel PanelCOR;
        internal GroupBox GroupCOR;
        internal Label LabelCOR;
        internal Label LabelCostWOC;
        internal Label LabelCostWOCAmount;
        internal Label LabelCostWOP;
        internal Label LabelCostWOPAmount;
        internal Label LabelCostDBR;
        internal Label LabelCostDBRAmount;
        internal Label LabelCostADB;
        internal Label LabelCostADBAmount;
        internal Label LabelCostCR;
        internal Label LabelCostCRAmount;
        internal Label LabelCostTR;
        internal Label LabelCostTRAmount;
        /// <summary>
        /// There are exactly ten cost label pairs, numbered AIR0 to AIR9. Anything filled from
        /// air_list by index can show at most ten entries without adding more pairs.
        /// </summary>
        internal Label LabelCostAIR0;
        internal Label LabelCostAIR0Amount;
        internal Label LabelCostAIR1;
        internal Label LabelCostAIR1Amount;
        internal Label LabelCostAIR2;
        internal Label LabelCostAIR2Amount;
        internal Label LabelCostAIR3;
        internal Label LabelCostAIR3Amount;
        internal Label LabelCostAIR4;
        internal Label LabelCostAIR4Amount;
        internal Label LabelCostAIR5;
        internal Label LabelCostAIR5Amount;
        internal Label LabelCostAIR6;
        internal Label LabelCostAIR6Amount;
        internal Label LabelCostAIR7;
        internal Label LabelCostAIR7Amount;
        internal Label LabelCostAIR8;
        internal Label LabelCostAIR8Amount;
        internal Label LabelCostAIR9;
        internal Label LabelCostAIR9Amount;
        internal GroupBox GroupMP;
        internal StackPanel PanelPremModal;
        internal Label LabelPremModal;
        internal Button PushFindMin;
        internal TextBlock BlockFindMin;
        internal Button PushFindTarget;
        internal TextBlock BlockFindTarget;
        internal Button PushFindMaxLevel;
        internal TextBlock BlockFindMaxLevel;
        internal Button PushMPView;
        internal TextBlock BlockEditPremiums;
        internal TextBox TextPremModal;
        internal GroupBox GroupMW;
        internal ComboBox DropModeWith;
        internal StackPanel PanelWithModal;
        internal Label LabelWithModal;
        internal TextBox TextWithModal;
        internal Button PushMWView;
        internal GroupBox GroupGuideOpt;
        internal StackPanel PanelComplyMode;
        internal Label LabelComplyMode;
        internal RadioButton RadioComplyDecrease;
        internal RadioButton RadioComplyIncrease;
        internal CheckBox CheckAllowMEC;
        internal GroupBox GroupSpecial;
        internal StackPanel PanelTable;
        internal Label TextTable;
        internal ComboBox DropTable;
        internal CheckBox CheckExtra;
        internal StackPanel PanelExtra;
        internal Label LabelExtraAmount;
        internal TextBox TextExtraAmount;
        internal Label LabelExtraYears;
        internal TextBox TextExtraYears;
        internal GroupBox GroupConcept;
        internal StackPanel PanelPresent;
        internal Button PushPresent;

        // --- Summary ---------------------------

        internal TabItem PageSummary;
        internal Grid GridSummary;
        internal Label TitleSummary;
        internal Image LogoSummary;
        internal GroupBox GroupSummary;
        internal CtrlLedger LedgerSummary;

        // --- Graph -----------------------------

        internal TabItem PageGraph;
        internal Grid GridGraph;
        internal Label TitleGraph;
        internal Image LogoGraph;
        internal GroupBox GroupGraphSelect;
        internal RadioButton RadioGraphAccountValue;
        internal RadioButton RadioGraphDeathBenefit;
        internal RadioButton RadioGraphTotalPaid;
        internal RadioButton RadioGraphTotalIncome;
        internal GroupBox GroupGraphDescription;
        internal TextBlock TextGraphDescription;
        /// <summary>
        /// This is a Windows Forms control inside a WPF window, so it has to be hosted and updated
        /// through Windows Forms rather than WPF layout or binding.
        /// </summary>
        internal System.Windows.Forms.PictureBox PictureGraph;

        // --- Preview ---------------------------

        internal TabItem PagePreview;
        internal Grid GridPreview;
        internal Label TitlePreview;
        internal Image LogoPreview;
        internal GroupBox GroupPrintSelect;
        internal CheckBox CheckPrintCover;
        internal CheckBox CheckPrintLedger;
        internal CheckBox CheckPrintGraph;
        internal Button PushPrint;
        internal Button PushExport;
        /// <summary>
        /// CtrlPreview and CtrlLedger are custom controls declared with the other generated
        /// controls. Their field names must match the names used in the markup.
        /// </summary>
        internal CtrlPreview PreviewOutput;

        // --- Push ------------------------------

        internal StackPanel PanelPush;
        internal Button PushOK;
        internal Button PushCancel;

        #endregion Controls

        #endregion Window Members
    }

    #endregion Window Implementation
}

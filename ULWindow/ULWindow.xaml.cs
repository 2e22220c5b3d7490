/*
 * Declares the instance state of the ULWindow window, a partial class deriving from ProdWindow.
 * The state covers init and path settings, Packet objects grouped mostly in In/Out pairs, graph
 * and canvas objects, company and product identifiers, service and update settings, validation
 * flags, language strings with sign styling, and age and premium bounds. Only DialogAction is
 * created along with the window. Every other reference field starts null, every bool starts false
 * and every number starts at zero until something assigns it.
 */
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

namespace ULWindow
{

    #region Window Implementation

    public partial class ULWindow : ProdWindow
    {
        #region Window Members

        #region 001

        private string RName;

        private MyDateEntry DateClientDOB;

        /// <summary>
        /// This is the only field given an initial value, so it exists as soon as the window is
        /// constructed, before any other member is set.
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
        private bool DoDebug;

        //Packet
        private Packet DataProduct;
        private Packet DataDescribe;
        private Packet DataPerson;

        /// <summary>
        /// Guide, Option, Custom, Comply, Amount, Find and Data each get two Packet fields with In
        /// and Out suffixes, declared separately and null until assigned.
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
        /// Both ages start at zero until assigned.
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
        /// Unlike UpdateBuild and UpdateDelay, which are held as strings, this value is a long and
        /// defaults to 0.
        /// </summary>
        private long UpdateLast;
        /// <summary>
        /// The field shares its name with its type. Inside the class, C# lets a plain UpdateDue
        /// reference bind to either the field or the type depending on how it is used, so both
        /// instance and static access still compile.
        /// </summary>
        private UpdateDue UpdateDue;
        private ArrayList CompanyLink;
        private string OnlineHelp;
        private string OnlineTutor;

        /// <summary>
        /// present_radio is an untyped ArrayList, so items read from it must be cast. present_name
        /// is a string array that stays null until allocated.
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
        /// Each Valid flag starts false, so every stage reads as not valid until code sets its
        /// flag.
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
        /// Negative and positive values each get their own sign string and brush, and all four are
        /// null until assigned.
        /// </summary>
        private string negative_sign;
        private string positive_sign;

        private Brush negative_brush;
        private Brush positive_brush;

        private int lock_guide;
        private int lock_custom;

        private int option_age;
        private decimal custom_prem;
        private int custom_age;
        /// <summary>
        /// The mature and endow groups each hold a min/max premium pair as decimal and a min/max
        /// age pair as int, all starting at zero.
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


        #endregion Window Members
    }

    #endregion Window Implementation
}

/*
 * Builds this window's whole WPF interface in code: a menu bar, nine tab pages of input and output
 * controls, and a bottom strip with OK and Cancel, docked together and set as the window Content.
 * InitializeComponent runs one builder per area. Each builder creates named controls into the
 * internal fields below, hooks their events to handlers, and nests them in panels and group boxes.
 * The tab control and dock layout are assembled only after every page builder has run, because
 * they take the finished pages. Small static helpers create named elements, append children or
 * items, wrap lists in StackPanels, and host Windows Forms controls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Resources;
using System.Xml.Serialization;

namespace ULWindow
{
	public partial class ULWindow : Library.ProdWindow
	{
		/// <summary>
		/// Menu bar fields. MenuMain holds the File and Help top-level items. The separators are
		/// real entries in their parent's Items collection, so they count when items are indexed.
		/// </summary>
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
		/// <summary>
		/// TabMain holds the nine pages. Its SelectionChanged is a bubbling routed event, so
		/// TabMain_SelectionChanged also receives SelectionChanged raised by ComboBoxes inside the
		/// pages. Telling a tab switch apart from those needs the event's source.
		/// </summary>
		internal TabControl TabMain;

		/// <summary>
		/// Agent page controls. The fields are internal, so code anywhere in the same assembly can
		/// reach these controls. Each field is null until CreateAgentPage runs.
		/// </summary>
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

		/// <summary>
		/// Client page controls: name parts, the date of birth box with its check box, age with a
		/// note label, state, and a pair of sex radio buttons.
		/// </summary>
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

		/// <summary>
		/// Description page. GridInfo is a nested grid of labels and TextBlocks that sits beside
		/// the editable TextDescription box.
		/// </summary>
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

		/// <summary>
		/// Product page: the product picker and a Library.CtrlLedger. The ledger is a Windows Forms
		/// control, since Host accepts only that type, so it reaches the WPF tree through a
		/// WindowsFormsHost.
		/// </summary>
		internal TabItem PageProduct;
		internal Grid GridProduct;
		internal Label TitleProduct;
		internal Image LogoProduct;
		internal Label LabelProduct;
		internal ComboBox DropProduct;
		internal GroupBox GroupProduct;
		internal Library.CtrlLedger LedgerProduct;

		/// <summary>
		/// Rider page. Each rider has a StackPanel holding its CheckBox, any age TextBlocks and a
		/// GroupBox of settings, for W, DBR, ADB, CR, TR and AIR in that order.
		/// </summary>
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
		internal Library.CtrlLedger LedgerAIR;
		internal TextBlock BlockAIRMax;
		internal Button PushAIRAdd;
		internal Button PushAIREdit;
		internal Button PushAIRDelete;

		/// <summary>
		/// Option page controls, grouped into GroupCoverage, GroupPremium, GroupGuide, GroupMP,
		/// GroupMW, GroupGuideOpt, GroupSpecial and GroupConcept.
		/// </summary>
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

		/// <summary>
		/// The min, target, custom and max guide panels share one layout. Each has a heading and an
		/// amount, then a guaranteed block and an illustrated block, each with G20 or I20 TP, SV
		/// and Net prompt and amount label pairs. A lapse label follows, and a button sits below
		/// the group. Only the custom panel adds sliders and radio buttons.
		/// </summary>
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

		/// <summary>
		/// Cost block: a heading label, then prompt and amount label pairs for WOC, WOP, DBR, ADB
		/// and CR. A TR pair follows, then ten AIR pairs numbered 0 to 9.
		/// </summary>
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

		/// <summary>
		/// GroupMP and GroupMW controls follow, then the comply radio pair and CheckAllowMEC, then
		/// the table and extra controls, then the single GroupConcept button.
		/// </summary>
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

		/// <summary>
		/// Summary page, which holds only a hosted CtrlLedger under its title and logo.
		/// </summary>
		internal TabItem PageSummary;
		internal Grid GridSummary;
		internal Label TitleSummary;
		internal Image LogoSummary;
		internal GroupBox GroupSummary;
		internal Library.CtrlLedger LedgerSummary;

		/// <summary>
		/// Graph page. PictureGraph is a Windows Forms PictureBox, hosted the same way as the
		/// ledgers. The four radios carry Tag strings, so a handler holding only the sender can
		/// tell them apart.
		/// </summary>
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
		internal System.Windows.Forms.PictureBox PictureGraph;

		/// <summary>
		/// Preview page: print selection check boxes, Print and Export buttons, and a hosted
		/// Library.CtrlPreview.
		/// </summary>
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
		internal Library.CtrlPreview PreviewOutput;

		/// <summary>
		/// Bottom strip with OK and Cancel. InitializeComponent docks MenuMain to the top and this
		/// panel to the bottom, then adds TabMain last. DockPanel's default LastChildFill lets the
		/// tab control take all the remaining space, so TabMain must stay the final child.
		/// </summary>
		internal StackPanel PanelPush;
		internal Button PushOK;
		internal Button PushCancel;

		/// <summary>
		/// Must run before any control field is used, because each field stays null until its
		/// builder runs. The page builders come first because TabMain and the DockPanel take the
		/// finished pages and panels. Pages enter TabMain in the order Agent, Client, Description,
		/// Product, Rider, Option, Summary, Graph, Preview, so SelectedIndex 3 is PageProduct and 8
		/// is PagePreview. The SelectionChanged handler is attached before the pages are added, so
		/// any selection change raised while TabMain fills or first shows goes through it. Setting
		/// Content replaces whatever the window held before.
		/// </summary>
		public void InitializeComponent()
		{
			CreateMenu();
			CreateAgentPage();
			CreateClientPage();
			CreateDescriptionPage();
			CreateProductPage();
			CreateRiderPage();
			CreateOptionPage();
			CreateSummaryPage();
			CreateGraphPage();
			CreatePreviewPage();

			TabMain = Create<TabControl>("TabMain");
			TabMain.SelectionChanged += TabMain_SelectionChanged;
			AddItems(TabMain, PageAgent, PageClient, PageDescription, PageProduct, PageRider, PageOption, PageSummary, PageGraph, PagePreview);

			PanelPush = Create<StackPanel>("PanelPush");
			PushOK = Create<Button>("PushOK");
			PushOK.Click += PushOK_Click;
			PushCancel = Create<Button>("PushCancel");
			AddChildren(PanelPush, PushOK, PushCancel);

			DockPanel root = new DockPanel();
			DockPanel.SetDock(MenuMain, Dock.Top);
			DockPanel.SetDock(PanelPush, Dock.Bottom);
			AddChildren(root, MenuMain, PanelPush, TabMain);
			Content = root;
		}

		/// <summary>
		/// Builds the File and Help menus. A Click handler is attached to every clickable leaf
		/// item. Separators and the MainFile, MainHelp and MenuMain containers get none.
		/// </summary>
		private void CreateMenu()
		{
			// Create only constructs the element and sets its Name. It does not register that name
			// in a WPF NameScope, so FindName will not find these controls, and code reaches them
			// through the fields.
			MenuMain = Create<Menu>("MenuMain");
			MainFile = Create<MenuItem>("MainFile");
			MainFileNew = Create<MenuItem>("MainFileNew");
			MainFileNew.Click += MainFileNew_Click;
			MainFileOpen = Create<MenuItem>("MainFileOpen");
			MainFileOpen.Click += MainFileOpen_Click;
			MainFileSave = Create<MenuItem>("MainFileSave");
			MainFileSave.Click += MainFileSave_Click;
			MainFileSaveAs = Create<MenuItem>("MainFileSaveAs");
			MainFileSaveAs.Click += MainFileSaveAs_Click;
			MainFileLine0 = Create<Separator>("MainFileLine0");
			MainFileBackup = Create<MenuItem>("MainFileBackup");
			MainFileBackup.Click += MainFileBackup_Click;
			MainFileRestore = Create<MenuItem>("MainFileRestore");
			MainFileRestore.Click += MainFileRestore_Click;
			MainFileLine1 = Create<Separator>("MainFileLine1");
			MainFileUpdate = Create<MenuItem>("MainFileUpdate");
			MainFileUpdate.Click += MainFileUpdate_Click;
			MainFileLine2 = Create<Separator>("MainFileLine2");
			MainFileExit = Create<MenuItem>("MainFileExit");
			MainFileExit.Click += MainFileExit_Click;
			// Item order is both display order and index: New 0, Open 1, Save 2, SaveAs 3,
			// separator 4, Backup 5, Restore 6, separator 7, Update 8, separator 9, Exit 10.
			AddItems(MainFile, MainFileNew, MainFileOpen, MainFileSave, MainFileSaveAs, MainFileLine0, MainFileBackup, MainFileRestore, MainFileLine1, MainFileUpdate, MainFileLine2, MainFileExit);

			MainHelp = Create<MenuItem>("MainHelp");
			MainHelpContents = Create<MenuItem>("MainHelpContents");
			MainHelpContents.Click += MainHelpContents_Click;
			MainHelpLine0 = Create<Separator>("MainHelpLine0");
			MainHelpTutorial = Create<MenuItem>("MainHelpTutorial");
			MainHelpTutorial.Click += MainHelpTutorial_Click;
			MainHelpLine1 = Create<Separator>("MainHelpLine1");
			MainHelpAbout = Create<MenuItem>("MainHelpAbout");
			MainHelpAbout.Click += MainHelpAbout_Click;
			// Help indexes: Contents 0, separator 1, Tutorial 2, separator 3, About 4.
			AddItems(MainHelp, MainHelpContents, MainHelpLine0, MainHelpTutorial, MainHelpLine1, MainHelpAbout);

			// File and Help become the two top-level entries, left to right in that order.
			AddItems(MenuMain, MainFile, MainHelp);
		}

		/// <summary>
		/// Builds the agent form. Most text boxes report each edit through TextChanged, which WPF
		/// also raises when code assigns Text. Filling these boxes from stored values therefore
		/// runs the same handlers as typing.
		/// </summary>
		private void CreateAgentPage()
		{
			PageAgent = Create<TabItem>("PageAgent");
			GridAgent = Create<Grid>("GridAgent");
			TitleAgent = Create<Label>("TitleAgent");
			LogoAgent = Create<Image>("LogoAgent");
			LabelAgentNameFirst = Create<Label>("LabelAgentNameFirst");
			LabelAgentNameMiddle = Create<Label>("LabelAgentNameMiddle");
			LabelAgentNameLast = Create<Label>("LabelAgentNameLast");
			LabelAgentName = Create<Label>("LabelAgentName");
			TextAgentNameFirst = Create<TextBox>("TextAgentNameFirst");
			TextAgentNameFirst.TextChanged += TextAgentNameFirst_TextChanged;
			TextAgentNameMiddle = Create<TextBox>("TextAgentNameMiddle");
			TextAgentNameMiddle.TextChanged += TextAgentNameMiddle_TextChanged;
			TextAgentNameLast = Create<TextBox>("TextAgentNameLast");
			TextAgentNameLast.TextChanged += TextAgentNameLast_TextChanged;
			LabelAgentAgency = Create<Label>("LabelAgentAgency");
			TextAgentAgency = Create<TextBox>("TextAgentAgency");
			TextAgentAgency.TextChanged += TextAgentAgency_TextChanged;
			LabelAgentAddress = Create<Label>("LabelAgentAddress");
			TextAgentAddress = Create<TextBox>("TextAgentAddress");
			TextAgentAddress.TextChanged += TextAgentAddress_TextChanged;
			LabelAgentCity = Create<Label>("LabelAgentCity");
			TextAgentCity = Create<TextBox>("TextAgentCity");
			TextAgentCity.TextChanged += TextAgentCity_TextChanged;
			LabelAgentState = Create<Label>("LabelAgentState");
			DropAgentState = Create<ComboBox>("DropAgentState");
			// DropAgentState's SelectionChanged runs its own handler, then bubbles up through the
			// page and also reaches TabMain_SelectionChanged.
			DropAgentState.SelectionChanged += DropAgentState_SelectionChanged;
			LabelAgentZip = Create<Label>("LabelAgentZip");
			TextAgentZip = Create<TextBox>("TextAgentZip");
			TextAgentZip.TextChanged += TextAgentZip_TextChanged;
			LabelAgentPhone = Create<Label>("LabelAgentPhone");
			TextAgentPhone = Create<TextBox>("TextAgentPhone");
			TextAgentPhone.TextChanged += TextAgentPhone_TextChanged;
			LabelAgentEMail = Create<Label>("LabelAgentEMail");
			TextAgentEMail = Create<TextBox>("TextAgentEMail");
			TextAgentEMail.TextChanged += TextAgentEMail_TextChanged;
			LabelAgentCompany = Create<Label>("LabelAgentCompany");
			DropAgentCompany = Create<ComboBox>("DropAgentCompany");
			// DropAgentCompany behaves the same way: changing the company or setting SelectedIndex
			// from code raises this event and the bubbled copy at TabMain.
			DropAgentCompany.SelectionChanged += DropAgentCompany_SelectionChanged;
			LabelAgentNumber = Create<Label>("LabelAgentNumber");
			TextAgentNumber = Create<TextBox>("TextAgentNumber");
			// TextAgentNumber is the one agent box handled on LostFocus instead of TextChanged.
			// Its handler runs once when focus leaves the box, not per keystroke, and assigning
			// its Text from code raises no handled event.
			TextAgentNumber.LostFocus += TextAgentNumber_LostFocus;
			LabelAgentLicense = Create<Label>("LabelAgentLicense");
			TextAgentLicense = Create<TextBox>("TextAgentLicense");
			TextAgentLicense.TextChanged += TextAgentLicense_TextChanged;

			// The load and save buttons share their own StackPanel, which enters GridAgent as a
			// single child.
			PanelStoreAgent = Create<StackPanel>("PanelStoreAgent");
			PushAgentLoad = Create<Button>("PushAgentLoad");
			PushAgentLoad.Click += PushAgentLoad_Click;
			PushAgentSave = Create<Button>("PushAgentSave");
			PushAgentSave.Click += PushAgentSave_Click;
			PushAgentSaveDef = Create<Button>("PushAgentSaveDef");
			PushAgentSaveDef.Click += PushAgentSaveDef_Click;
			AddChildren(PanelStoreAgent, PushAgentLoad, PushAgentSave, PushAgentSaveDef);

			// AddChildren only appends, in the order given. It sets no Grid.Row or Grid.Column, so
			// each child's cell comes from its own Grid attached properties, and a child with none
			// sits in row 0, column 0. When children overlap, later ones draw on top.
			AddChildren(GridAgent, TitleAgent, LogoAgent,
				LabelAgentNameFirst, LabelAgentNameMiddle, LabelAgentNameLast, LabelAgentName,
				TextAgentNameFirst, TextAgentNameMiddle, TextAgentNameLast,
				LabelAgentAgency, TextAgentAgency, LabelAgentAddress, TextAgentAddress,
				LabelAgentCity, TextAgentCity, LabelAgentState, DropAgentState,
				LabelAgentZip, TextAgentZip, LabelAgentPhone, TextAgentPhone,
				LabelAgentEMail, TextAgentEMail, LabelAgentCompany, DropAgentCompany,
				LabelAgentNumber, TextAgentNumber, LabelAgentLicense, TextAgentLicense,
				PanelStoreAgent);
			// The finished grid becomes the tab's content.
			PageAgent.Content = GridAgent;
		}

		/// <summary>
		/// Builds the client form. The name boxes react to every edit, while date of birth and age
		/// are handled only when focus leaves their boxes.
		/// </summary>
		private void CreateClientPage()
		{
			PageClient = Create<TabItem>("PageClient");
			GridClient = Create<Grid>("GridClient");
			TitleClient = Create<Label>("TitleClient");
			LogoClient = Create<Image>("LogoClient");
			LabelClientNameFirst = Create<Label>("LabelClientNameFirst");
			LabelClientNameMiddle = Create<Label>("LabelClientNameMiddle");
			LabelClientNameLast = Create<Label>("LabelClientNameLast");
			LabelClientName = Create<Label>("LabelClientName");
			TextClientNameFirst = Create<TextBox>("TextClientNameFirst");
			TextClientNameFirst.TextChanged += TextClientNameFirst_TextChanged;
			TextClientNameMiddle = Create<TextBox>("TextClientNameMiddle");
			TextClientNameMiddle.TextChanged += TextClientNameMiddle_TextChanged;
			TextClientNameLast = Create<TextBox>("TextClientNameLast");
			TextClientNameLast.TextChanged += TextClientNameLast_TextChanged;
			LabelClientDOB = Create<Label>("LabelClientDOB");
			CheckClientDOB = Create<CheckBox>("CheckClientDOB");
			// CheckClientDOB has separate Checked and Unchecked handlers. Both also fire when code
			// sets IsChecked. No Indeterminate handler is attached.
			CheckClientDOB.Checked += CheckClientDOB_Checked;
			CheckClientDOB.Unchecked += CheckClientDOB_Unchecked;
			TextClientDOB = Create<TextBox>("TextClientDOB");
			// TextClientDOB and TextClientAge commit on LostFocus. A value typed into one of them
			// is not seen by its handler until the user moves focus elsewhere.
			TextClientDOB.LostFocus += TextClientDOB_LostFocus;
			LabelClientAge = Create<Label>("LabelClientAge");
			TextClientAge = Create<TextBox>("TextClientAge");
			TextClientAge.LostFocus += TextClientAge_LostFocus;
			LabelClientAgeNote = Create<Label>("LabelClientAgeNote");
			LabelClientState = Create<Label>("LabelClientState");
			DropClientState = Create<ComboBox>("DropClientState");
			DropClientState.SelectionChanged += DropClientState_SelectionChanged;
			LabelClientSex = Create<Label>("LabelClientSex");
			// Both sex radios have GridClient as parent and no GroupName is set here, so WPF
			// treats them as one group: checking one unchecks the other. Only Checked is handled,
			// so each handler runs for the newly chosen button.
			RadioClientSexMale = Create<RadioButton>("RadioClientSexMale");
			RadioClientSexMale.Checked += RadioClientSexMale_Checked;
			RadioClientSexFemale = Create<RadioButton>("RadioClientSexFemale");
			RadioClientSexFemale.Checked += RadioClientSexFemale_Checked;

			// Same load, save and save-default button strip as the agent page, with its own three
			// handlers.
			PanelStoreClient = Create<StackPanel>("PanelStoreClient");
			PushClientLoad = Create<Button>("PushClientLoad");
			PushClientLoad.Click += PushClientLoad_Click;
			PushClientSave = Create<Button>("PushClientSave");
			PushClientSave.Click += PushClientSave_Click;
			PushClientSaveDef = Create<Button>("PushClientSaveDef");
			PushClientSaveDef.Click += PushClientSaveDef_Click;
			AddChildren(PanelStoreClient, PushClientLoad, PushClientSave, PushClientSaveDef);

			// All client controls go straight into GridClient in this order. Their cells depend on
			// their Grid attached properties, as on the agent page.
			AddChildren(GridClient, TitleClient, LogoClient,
				LabelClientNameFirst, LabelClientNameMiddle, LabelClientNameLast, LabelClientName,
				TextClientNameFirst, TextClientNameMiddle, TextClientNameLast,
				LabelClientDOB, CheckClientDOB, TextClientDOB,
				LabelClientAge, TextClientAge, LabelClientAgeNote,
				LabelClientState, DropClientState,
				LabelClientSex, RadioClientSexMale, RadioClientSexFemale,
				PanelStoreClient);
			PageClient.Content = GridClient;
		}

		/// <summary>
		/// Builds the description page. GridInfo is filled first and then added to GridDescription
		/// as one child.
		/// </summary>
		private void CreateDescriptionPage()
		{
			PageDescription = Create<TabItem>("PageDescription");
			GridDescription = Create<Grid>("GridDescription");
			TitleDescription = Create<Label>("TitleDescription");
			LogoDescription = Create<Image>("LogoDescription");

			GridInfo = Create<Grid>("GridInfo");
			LabelInfoName = Create<Label>("LabelInfoName");
			// The name, sex and age values are TextBlocks, which users cannot edit, so only code
			// writes them.
			TextInfoName = Create<TextBlock>("TextInfoName");
			LabelInfoSex = Create<Label>("LabelInfoSex");
			TextInfoSex = Create<TextBlock>("TextInfoSex");
			LabelInfoAge = Create<Label>("LabelInfoAge");
			TextInfoAge = Create<TextBlock>("TextInfoAge");
			AddChildren(GridInfo, LabelInfoName, TextInfoName, LabelInfoSex, TextInfoSex, LabelInfoAge, TextInfoAge);

			LabelDescription = Create<Label>("LabelDescription");
			// TextDescription is the one editable box on this page. Its handler runs on every
			// edit, including programmatic Text assignments.
			TextDescription = Create<TextBox>("TextDescription");
			TextDescription.TextChanged += TextDescription_TextChanged;

			AddChildren(GridDescription, TitleDescription, LogoDescription, GridInfo, LabelDescription, TextDescription);
			PageDescription.Content = GridDescription;
		}

		/// <summary>
		/// Builds the product page around DropProduct and the hosted LedgerProduct.
		/// </summary>
		private void CreateProductPage()
		{
			PageProduct = Create<TabItem>("PageProduct");
			GridProduct = Create<Grid>("GridProduct");
			TitleProduct = Create<Label>("TitleProduct");
			LogoProduct = Create<Image>("LogoProduct");
			LabelProduct = Create<Label>("LabelProduct");
			DropProduct = Create<ComboBox>("DropProduct");
			// DropProduct's SelectionChanged also bubbles to TabMain_SelectionChanged.
			DropProduct.SelectionChanged += DropProduct_SelectionChanged;
			GroupProduct = Create<GroupBox>("GroupProduct");
			// The ledger is built with new rather than Create, because Create accepts only WPF
			// FrameworkElements. Name here is the Windows Forms Control.Name property.
			LedgerProduct = new Library.CtrlLedger();
			LedgerProduct.Name = "LedgerProduct";
			// Hosted Windows Forms content renders in its own native window region above WPF
			// content, so no WPF element can visually overlap the ledger.
			GroupProduct.Content = Host(LedgerProduct);

			AddChildren(GridProduct, TitleProduct, LogoProduct, LabelProduct, DropProduct, GroupProduct);
			PageProduct.Content = GridProduct;
		}

		/// <summary>
		/// Builds six rider sections in one pattern. Each has a StackPanel with an on/off CheckBox,
		/// optional TextBlocks and a GroupBox whose Content is an unnamed StackPanel of settings.
		/// </summary>
		private void CreateRiderPage()
		{
			PageRider = Create<TabItem>("PageRider");
			GridRider = Create<Grid>("GridRider");
			TitleRider = Create<Label>("TitleRider");
			LogoRider = Create<Image>("LogoRider");

			PanelW = Create<StackPanel>("PanelW");
			CheckW = Create<CheckBox>("CheckW");
			// Each rider check box has a Checked and an Unchecked handler. Both run when IsChecked
			// is set from code too, so restoring saved state triggers them.
			CheckW.Checked += CheckW_Checked;
			CheckW.Unchecked += CheckW_Unchecked;
			BlockWAge = Create<TextBlock>("BlockWAge");
			GroupW = Create<GroupBox>("GroupW");
			// RadioWCharges and RadioWBenefit share the unnamed stack inside GroupW, so they form
			// one exclusive pair.
			RadioWCharges = Create<RadioButton>("RadioWCharges");
			RadioWCharges.Checked += RadioWCharges_Checked;
			RadioWBenefit = Create<RadioButton>("RadioWBenefit");
			RadioWBenefit.Checked += RadioWBenefit_Checked;
			LabelWBenefit = Create<Label>("LabelWBenefit");
			TextWBenefit = Create<TextBox>("TextWBenefit");
			// Numeric boxes on this page hook two events. TextChanged runs on every edit and on
			// code assignments to Text, and LostFocus runs once when focus leaves, which splits
			// per-keystroke work from on-leave work.
			TextWBenefit.TextChanged += TextWBenefit_TextChanged;
			TextWBenefit.LostFocus += TextWBenefit_LostFocus;
			TextWRating = Create<Label>("TextWRating");
			DropWRating = Create<ComboBox>("DropWRating");
			DropWRating.SelectionChanged += DropWRating_SelectionChanged;
			// Stack builds a fresh unnamed StackPanel on each call. These inner panels have no
			// field and are reachable only through the group's Content.
			GroupW.Content = Stack(RadioWCharges, RadioWBenefit, LabelWBenefit, TextWBenefit, TextWRating, DropWRating);
			AddChildren(PanelW, CheckW, BlockWAge, GroupW);

			// The DBR section follows the W pattern without radio buttons: a benefit box and a
			// rating ComboBox.
			PanelDBR = Create<StackPanel>("PanelDBR");
			CheckDBR = Create<CheckBox>("CheckDBR");
			CheckDBR.Checked += CheckDBR_Checked;
			CheckDBR.Unchecked += CheckDBR_Unchecked;
			BlockDBRAge = Create<TextBlock>("BlockDBRAge");
			GroupDBR = Create<GroupBox>("GroupDBR");
			LabelDBRBenefit = Create<Label>("LabelDBRBenefit");
			TextDBRBenefit = Create<TextBox>("TextDBRBenefit");
			TextDBRBenefit.TextChanged += TextDBRBenefit_TextChanged;
			TextDBRBenefit.LostFocus += TextDBRBenefit_LostFocus;
			TextDBRRating = Create<Label>("TextDBRRating");
			DropDBRRating = Create<ComboBox>("DropDBRRating");
			// The rating ComboBoxes on this page raise SelectionChanged that also bubbles up to
			// TabMain.
			DropDBRRating.SelectionChanged += DropDBRRating_SelectionChanged;
			GroupDBR.Content = Stack(LabelDBRBenefit, TextDBRBenefit, TextDBRRating, DropDBRRating);
			AddChildren(PanelDBR, CheckDBR, BlockDBRAge, GroupDBR);

			// ADB section: an amount box with a TextBlock after it, then a rating ComboBox.
			PanelADB = Create<StackPanel>("PanelADB");
			CheckADB = Create<CheckBox>("CheckADB");
			CheckADB.Checked += CheckADB_Checked;
			CheckADB.Unchecked += CheckADB_Unchecked;
			BlockADBAge = Create<TextBlock>("BlockADBAge");
			GroupADB = Create<GroupBox>("GroupADB");
			LabelADBAmount = Create<Label>("LabelADBAmount");
			TextADBAmount = Create<TextBox>("TextADBAmount");
			TextADBAmount.TextChanged += TextADBAmount_TextChanged;
			TextADBAmount.LostFocus += TextADBAmount_LostFocus;
			BlockADBAmount = Create<TextBlock>("BlockADBAmount");
			TextADBRating = Create<Label>("TextADBRating");
			DropADBRating = Create<ComboBox>("DropADBRating");
			DropADBRating.SelectionChanged += DropADBRating_SelectionChanged;
			GroupADB.Content = Stack(LabelADBAmount, TextADBAmount, BlockADBAmount, TextADBRating, DropADBRating);
			AddChildren(PanelADB, CheckADB, BlockADBAge, GroupADB);

			// The CR section has two TextBlocks, BlockCRAge and BlockCRChildAge, between its check
			// box and its group.
			PanelCR = Create<StackPanel>("PanelCR");
			CheckCR = Create<CheckBox>("CheckCR");
			CheckCR.Checked += CheckCR_Checked;
			CheckCR.Unchecked += CheckCR_Unchecked;
			BlockCRAge = Create<TextBlock>("BlockCRAge");
			BlockCRChildAge = Create<TextBlock>("BlockCRChildAge");
			GroupCR = Create<GroupBox>("GroupCR");
			LabelCRUnits = Create<Label>("LabelCRUnits");
			TextCRUnits = Create<TextBox>("TextCRUnits");
			TextCRUnits.TextChanged += TextCRUnits_TextChanged;
			TextCRUnits.LostFocus += TextCRUnits_LostFocus;
			BlockCRUnits = Create<TextBlock>("BlockCRUnits");
			BlockCRAmount = Create<TextBlock>("BlockCRAmount");
			LabelCRYears = Create<Label>("LabelCRYears");
			TextCRYears = Create<TextBox>("TextCRYears");
			TextCRYears.TextChanged += TextCRYears_TextChanged;
			TextCRYears.LostFocus += TextCRYears_LostFocus;
			BlockCRYears = Create<TextBlock>("BlockCRYears");
			// CR group order: units box and its two TextBlocks, then the years label, box and
			// TextBlock.
			GroupCR.Content = Stack(LabelCRUnits, TextCRUnits, BlockCRUnits, BlockCRAmount, LabelCRYears, TextCRYears, BlockCRYears);
			AddChildren(PanelCR, CheckCR, BlockCRAge, BlockCRChildAge, GroupCR);

			// The TR section has no age TextBlock. Its group ends with two panels that each pair a
			// radio button with a TextBlock.
			PanelTR = Create<StackPanel>("PanelTR");
			CheckTR = Create<CheckBox>("CheckTR");
			CheckTR.Checked += CheckTR_Checked;
			CheckTR.Unchecked += CheckTR_Unchecked;
			GroupTR = Create<GroupBox>("GroupTR");
			LabelTRAmount = Create<Label>("LabelTRAmount");
			TextTRAmount = Create<TextBox>("TextTRAmount");
			TextTRAmount.TextChanged += TextTRAmount_TextChanged;
			TextTRAmount.LostFocus += TextTRAmount_LostFocus;
			BlockTRAmount = Create<TextBlock>("BlockTRAmount");
			LabelTRYears = Create<Label>("LabelTRYears");
			TextTRYears = Create<TextBox>("TextTRYears");
			TextTRYears.TextChanged += TextTRYears_TextChanged;
			TextTRYears.LostFocus += TextTRYears_LostFocus;
			PanelTRT10 = Create<StackPanel>("PanelTRT10");
			RadioTRT10 = Create<RadioButton>("RadioTRT10");
			// The Tag carries a short code, so a handler holding only the sender can tell the two
			// term radios apart.
			RadioTRT10.Tag = "T10";
			RadioTRT10.Checked += RadioTRT10_Checked;
			// Both term radios also hook Unchecked, unlike the other radio buttons on this page,
			// so a handler runs when each one is cleared as well as when it is chosen.
			RadioTRT10.Unchecked += RadioTRT10_Unchecked;
			BlockTRT10 = Create<TextBlock>("BlockTRT10");
			// WPF groups radio buttons with no GroupName by their parent. Putting each term radio
			// in its own panel places RadioTRT10 and RadioTRT20 in separate groups unless a
			// GroupName is given.
			AddChildren(PanelTRT10, RadioTRT10, BlockTRT10);
			PanelTRT20 = Create<StackPanel>("PanelTRT20");
			RadioTRT20 = Create<RadioButton>("RadioTRT20");
			RadioTRT20.Tag = "T20";
			RadioTRT20.Checked += RadioTRT20_Checked;
			RadioTRT20.Unchecked += RadioTRT20_Unchecked;
			BlockTRT20 = Create<TextBlock>("BlockTRT20");
			AddChildren(PanelTRT20, RadioTRT20, BlockTRT20);
			GroupTR.Content = Stack(LabelTRAmount, TextTRAmount, BlockTRAmount, LabelTRYears, TextTRYears, PanelTRT10, PanelTRT20);
			AddChildren(PanelTR, CheckTR, GroupTR);

			PanelAIR = Create<StackPanel>("PanelAIR");
			CheckAIR = Create<CheckBox>("CheckAIR");
			CheckAIR.Checked += CheckAIR_Checked;
			CheckAIR.Unchecked += CheckAIR_Unchecked;
			GroupAIR = Create<GroupBox>("GroupAIR");
			// LedgerAIR is a second CtrlLedger instance. Besides the Add, Edit and Delete buttons,
			// its own CellDoubleClick event is wired to a handler.
			LedgerAIR = new Library.CtrlLedger();
			LedgerAIR.Name = "LedgerAIR";
			LedgerAIR.CellDoubleClick += LedgerAIR_CellDoubleClick;
			BlockAIRMax = Create<TextBlock>("BlockAIRMax");
			PushAIRAdd = Create<Button>("PushAIRAdd");
			PushAIRAdd.Click += PushAIRAdd_Click;
			PushAIREdit = Create<Button>("PushAIREdit");
			PushAIREdit.Click += PushAIREdit_Click;
			PushAIRDelete = Create<Button>("PushAIRDelete");
			PushAIRDelete.Click += PushAIRDelete_Click;
			// The hosted ledger comes first in the group's stack, followed by BlockAIRMax and the
			// three buttons.
			GroupAIR.Content = Stack(Host(LedgerAIR), BlockAIRMax, PushAIRAdd, PushAIREdit, PushAIRDelete);
			AddChildren(PanelAIR, CheckAIR, GroupAIR);

			// The six section panels and the title and logo enter GridRider in this order. Their
			// cells come from their Grid attached properties.
			AddChildren(GridRider, TitleRider, LogoRider, PanelW, PanelDBR, PanelADB, PanelCR, PanelTR, PanelAIR);
			PageRider.Content = GridRider;
		}

		/// <summary>
		/// Builds the option page from eight group boxes. GroupGuide's contents come from five
		/// helper builders called in the middle.
		/// </summary>
		private void CreateOptionPage()
		{
			PageOption = Create<TabItem>("PageOption");
			GridOption = Create<Grid>("GridOption");
			TitleOption = Create<Label>("TitleOption");
			LogoOption = Create<Image>("LogoOption");

			GroupCoverage = Create<GroupBox>("GroupCoverage");
			PanelDBA = Create<StackPanel>("PanelDBA");
			LabelDBAmount = Create<Label>("LabelDBAmount");
			TextDBAmount = Create<TextBox>("TextDBAmount");
			// TextDBAmount hooks both edit-time and on-leave handlers, like the numeric boxes on
			// the rider page.
			TextDBAmount.TextChanged += TextDBAmount_TextChanged;
			TextDBAmount.LostFocus += TextDBAmount_LostFocus;
			AddChildren(PanelDBA, LabelDBAmount, TextDBAmount);
			PanelDBO = Create<StackPanel>("PanelDBO");
			// RadioDBO1 and RadioDBO2 share PanelDBO as parent, so they form one exclusive pair.
			// Only Checked is handled.
			RadioDBO1 = Create<RadioButton>("RadioDBO1");
			RadioDBO1.Checked += RadioDBO1_Checked;
			RadioDBO2 = Create<RadioButton>("RadioDBO2");
			RadioDBO2.Checked += RadioDBO2_Checked;
			AddChildren(PanelDBO, RadioDBO1, RadioDBO2);
			PanelDBView = Create<StackPanel>("PanelDBView");
			PushDBView = Create<Button>("PushDBView");
			PushDBView.Click += PushDBView_Click;
			AddChildren(PanelDBView, PushDBView);
			// TextModePrem and TextClass are Labels. The ComboBox after each one holds the
			// selection.
			TextModePrem = Create<Label>("TextModePrem");
			DropModePrem = Create<ComboBox>("DropModePrem");
			DropModePrem.SelectionChanged += DropModePrem_SelectionChanged;
			TextClass = Create<Label>("TextClass");
			DropClass = Create<ComboBox>("DropClass");
			DropClass.SelectionChanged += DropClass_SelectionChanged;
			// GroupCoverage stacks the amount panel, the DBO radio panel and the view button
			// panel, then the premium mode and class pickers.
			GroupCoverage.Content = Stack(PanelDBA, PanelDBO, PanelDBView, TextModePrem, DropModePrem, TextClass, DropClass);

			GroupPremium = Create<GroupBox>("GroupPremium");
			Panel1035 = Create<StackPanel>("Panel1035");
			Label1035 = Create<Label>("Label1035");
			Text1035 = Create<TextBox>("Text1035");
			// Text1035 and TextPremium each hook TextChanged and LostFocus.
			Text1035.TextChanged += Text1035_TextChanged;
			Text1035.LostFocus += Text1035_LostFocus;
			AddChildren(Panel1035, Label1035, Text1035);
			PanelPremium = Create<StackPanel>("PanelPremium");
			LabelPremium = Create<Label>("LabelPremium");
			TextPremium = Create<TextBox>("TextPremium");
			TextPremium.TextChanged += TextPremium_TextChanged;
			TextPremium.LostFocus += TextPremium_LostFocus;
			AddChildren(PanelPremium, LabelPremium, TextPremium);
			PushFindMaxSingle = Create<Button>("PushFindMaxSingle");
			PushFindMaxSingle.Click += PushFindMaxSingle_Click;
			BlockFindMaxSingle = Create<TextBlock>("BlockFindMaxSingle");
			// GroupPremium order: Panel1035, PanelPremium, then PushFindMaxSingle with its
			// TextBlock.
			GroupPremium.Content = Stack(Panel1035, PanelPremium, PushFindMaxSingle, BlockFindMaxSingle);

			GroupGuide = Create<GroupBox>("GroupGuide");
			// The five guide builders must run before the Stack call below. It reads
			// PanelGuideMin, PanelGuideTarget, PanelGuideCustom, PanelGuideMax and PanelCOR, which
			// stay null until their builders assign them, and adding a null child throws.
			CreateGuideMin();
			CreateGuideTarget();
			CreateGuideCustom();
			CreateGuideMax();
			CreateCostOfRiders();
			GroupGuide.Content = Stack(PanelGuideMin, PanelGuideTarget, PanelGuideCustom, PanelGuideMax, PanelCOR);

			GroupMP = Create<GroupBox>("GroupMP");
			PanelPremModal = Create<StackPanel>("PanelPremModal");
			LabelPremModal = Create<Label>("LabelPremModal");
			// Each Find button is followed by a TextBlock of the same suffix, built in matching
			// pairs.
			PushFindMin = Create<Button>("PushFindMin");
			PushFindMin.Click += PushFindMin_Click;
			BlockFindMin = Create<TextBlock>("BlockFindMin");
			PushFindTarget = Create<Button>("PushFindTarget");
			PushFindTarget.Click += PushFindTarget_Click;
			BlockFindTarget = Create<TextBlock>("BlockFindTarget");
			PushFindMaxLevel = Create<Button>("PushFindMaxLevel");
			PushFindMaxLevel.Click += PushFindMaxLevel_Click;
			BlockFindMaxLevel = Create<TextBlock>("BlockFindMaxLevel");
			PushMPView = Create<Button>("PushMPView");
			PushMPView.Click += PushMPView_Click;
			BlockEditPremiums = Create<TextBlock>("BlockEditPremiums");
			TextPremModal = Create<TextBox>("TextPremModal");
			TextPremModal.TextChanged += TextPremModal_TextChanged;
			TextPremModal.LostFocus += TextPremModal_LostFocus;
			// The ten GroupMP controls share PanelPremModal in this order. With the default
			// vertical orientation, each Find button sits just above its TextBlock and
			// TextPremModal is last.
			AddChildren(PanelPremModal, LabelPremModal, PushFindMin, BlockFindMin, PushFindTarget, BlockFindTarget,
				PushFindMaxLevel, BlockFindMaxLevel, PushMPView, BlockEditPremiums, TextPremModal);
			// GroupMP's Content is the named PanelPremModal itself, not a fresh Stack wrapper.
			GroupMP.Content = PanelPremModal;

			GroupMW = Create<GroupBox>("GroupMW");
			DropModeWith = Create<ComboBox>("DropModeWith");
			// DropModeWith sits above PanelWithModal. Its selection changes also bubble to
			// TabMain.
			DropModeWith.SelectionChanged += DropModeWith_SelectionChanged;
			PanelWithModal = Create<StackPanel>("PanelWithModal");
			LabelWithModal = Create<Label>("LabelWithModal");
			TextWithModal = Create<TextBox>("TextWithModal");
			TextWithModal.TextChanged += TextWithModal_TextChanged;
			TextWithModal.LostFocus += TextWithModal_LostFocus;
			PushMWView = Create<Button>("PushMWView");
			PushMWView.Click += PushMWView_Click;
			AddChildren(PanelWithModal, LabelWithModal, TextWithModal, PushMWView);
			// GroupMW stacks the mode picker above the amount panel and its view button.
			GroupMW.Content = Stack(DropModeWith, PanelWithModal);

			GroupGuideOpt = Create<GroupBox>("GroupGuideOpt");
			PanelComplyMode = Create<StackPanel>("PanelComplyMode");
			LabelComplyMode = Create<Label>("LabelComplyMode");
			RadioComplyDecrease = Create<RadioButton>("RadioComplyDecrease");
			// The two comply radios share PanelComplyMode with its label, so they are exclusive.
			// Only Checked is handled.
			RadioComplyDecrease.Checked += RadioComplyDecrease_Checked;
			RadioComplyIncrease = Create<RadioButton>("RadioComplyIncrease");
			RadioComplyIncrease.Checked += RadioComplyIncrease_Checked;
			AddChildren(PanelComplyMode, LabelComplyMode, RadioComplyDecrease, RadioComplyIncrease);
			// CheckAllowMEC has Checked and Unchecked handlers, which fire for code changes to
			// IsChecked too.
			CheckAllowMEC = Create<CheckBox>("CheckAllowMEC");
			CheckAllowMEC.Checked += CheckAllowMEC_Checked;
			CheckAllowMEC.Unchecked += CheckAllowMEC_Unchecked;
			GroupGuideOpt.Content = Stack(PanelComplyMode, CheckAllowMEC);

			GroupSpecial = Create<GroupBox>("GroupSpecial");
			PanelTable = Create<StackPanel>("PanelTable");
			TextTable = Create<Label>("TextTable");
			DropTable = Create<ComboBox>("DropTable");
			// DropTable sits beside its Label in PanelTable.
			DropTable.SelectionChanged += DropTable_SelectionChanged;
			AddChildren(PanelTable, TextTable, DropTable);
			CheckExtra = Create<CheckBox>("CheckExtra");
			// CheckExtra comes before PanelExtra, whose amount and years boxes each hook
			// TextChanged and LostFocus.
			CheckExtra.Checked += CheckExtra_Checked;
			CheckExtra.Unchecked += CheckExtra_Unchecked;
			PanelExtra = Create<StackPanel>("PanelExtra");
			LabelExtraAmount = Create<Label>("LabelExtraAmount");
			TextExtraAmount = Create<TextBox>("TextExtraAmount");
			TextExtraAmount.TextChanged += TextExtraAmount_TextChanged;
			TextExtraAmount.LostFocus += TextExtraAmount_LostFocus;
			LabelExtraYears = Create<Label>("LabelExtraYears");
			TextExtraYears = Create<TextBox>("TextExtraYears");
			TextExtraYears.TextChanged += TextExtraYears_TextChanged;
			TextExtraYears.LostFocus += TextExtraYears_LostFocus;
			AddChildren(PanelExtra, LabelExtraAmount, TextExtraAmount, LabelExtraYears, TextExtraYears);
			// GroupSpecial order: table panel, extra check box, extra panel.
			GroupSpecial.Content = Stack(PanelTable, CheckExtra, PanelExtra);

			GroupConcept = Create<GroupBox>("GroupConcept");
			PanelPresent = Create<StackPanel>("PanelPresent");
			PushPresent = Create<Button>("PushPresent");
			// PushPresent is the only control in GroupConcept.
			PushPresent.Click += PushPresent_Click;
			AddChildren(PanelPresent, PushPresent);
			GroupConcept.Content = PanelPresent;

			// The eight group boxes enter GridOption after the title and logo. Placement comes
			// from their Grid attached properties.
			AddChildren(GridOption, TitleOption, LogoOption, GroupCoverage, GroupPremium, GroupGuide,
				GroupMP, GroupMW, GroupGuideOpt, GroupSpecial, GroupConcept);
			PageOption.Content = GridOption;
		}

		/// <summary>
		/// Builds the minimum guide panel: a GroupBox holding 17 labels in display order, with
		/// PushGuideMin below it inside PanelGuideMin. None of the labels has a handler.
		/// </summary>
		private void CreateGuideMin()
		{
			PanelGuideMin = Create<StackPanel>("PanelGuideMin");
			GroupGuideMin = Create<GroupBox>("GroupGuideMin");
			LabelMinHeading = Create<Label>("LabelMinHeading");
			LabelMinAmount = Create<Label>("LabelMinAmount");
			LabelMinGuaranteed = Create<Label>("LabelMinGuaranteed");
			LabelMinG20TPPrompt = Create<Label>("LabelMinG20TPPrompt");
			LabelMinG20TPAmount = Create<Label>("LabelMinG20TPAmount");
			LabelMinG20SVPrompt = Create<Label>("LabelMinG20SVPrompt");
			LabelMinG20SVAmount = Create<Label>("LabelMinG20SVAmount");
			LabelMinG20NetPrompt = Create<Label>("LabelMinG20NetPrompt");
			LabelMinG20NetAmount = Create<Label>("LabelMinG20NetAmount");
			LabelMinIllustrated = Create<Label>("LabelMinIllustrated");
			LabelMinI20TPPrompt = Create<Label>("LabelMinI20TPPrompt");
			LabelMinI20TPAmount = Create<Label>("LabelMinI20TPAmount");
			LabelMinI20SVPrompt = Create<Label>("LabelMinI20SVPrompt");
			LabelMinI20SVAmount = Create<Label>("LabelMinI20SVAmount");
			LabelMinI20NetPrompt = Create<Label>("LabelMinI20NetPrompt");
			LabelMinI20NetAmount = Create<Label>("LabelMinI20NetAmount");
			LabelMinLapse = Create<Label>("LabelMinLapse");
			// Stack order: heading, amount, guaranteed heading, three G20 prompt and amount pairs,
			// illustrated heading, three I20 pairs, lapse. That gives 1+1+1+6+1+6+1 = 17 labels.
			GroupGuideMin.Content = Stack(LabelMinHeading, LabelMinAmount, LabelMinGuaranteed,
				LabelMinG20TPPrompt, LabelMinG20TPAmount, LabelMinG20SVPrompt, LabelMinG20SVAmount,
				LabelMinG20NetPrompt, LabelMinG20NetAmount, LabelMinIllustrated,
				LabelMinI20TPPrompt, LabelMinI20TPAmount, LabelMinI20SVPrompt, LabelMinI20SVAmount,
				LabelMinI20NetPrompt, LabelMinI20NetAmount, LabelMinLapse);
			PushGuideMin = Create<Button>("PushGuideMin");
			PushGuideMin.Click += PushGuideMin_Click;
			// The group comes first and the button second, so the button appears under the labels.
			AddChildren(PanelGuideMin, GroupGuideMin, PushGuideMin);
		}

		/// <summary>
		/// Same layout and label count as CreateGuideMin, filling the Target fields and
		/// PushGuideTarget.
		/// </summary>
		private void CreateGuideTarget()
		{
			PanelGuideTarget = Create<StackPanel>("PanelGuideTarget");
			GroupGuideTarget = Create<GroupBox>("GroupGuideTarget");
			LabelTargetHeading = Create<Label>("LabelTargetHeading");
			LabelTargetAmount = Create<Label>("LabelTargetAmount");
			LabelTargetGuaranteed = Create<Label>("LabelTargetGuaranteed");
			LabelTargetG20TPPrompt = Create<Label>("LabelTargetG20TPPrompt");
			LabelTargetG20TPAmount = Create<Label>("LabelTargetG20TPAmount");
			LabelTargetG20SVPrompt = Create<Label>("LabelTargetG20SVPrompt");
			LabelTargetG20SVAmount = Create<Label>("LabelTargetG20SVAmount");
			LabelTargetG20NetPrompt = Create<Label>("LabelTargetG20NetPrompt");
			LabelTargetG20NetAmount = Create<Label>("LabelTargetG20NetAmount");
			LabelTargetIllustrated = Create<Label>("LabelTargetIllustrated");
			LabelTargetI20TPPrompt = Create<Label>("LabelTargetI20TPPrompt");
			LabelTargetI20TPAmount = Create<Label>("LabelTargetI20TPAmount");
			LabelTargetI20SVPrompt = Create<Label>("LabelTargetI20SVPrompt");
			LabelTargetI20SVAmount = Create<Label>("LabelTargetI20SVAmount");
			LabelTargetI20NetPrompt = Create<Label>("LabelTargetI20NetPrompt");
			LabelTargetI20NetAmount = Create<Label>("LabelTargetI20NetAmount");
			LabelTargetLapse = Create<Label>("LabelTargetLapse");
			GroupGuideTarget.Content = Stack(LabelTargetHeading, LabelTargetAmount, LabelTargetGuaranteed,
				LabelTargetG20TPPrompt, LabelTargetG20TPAmount, LabelTargetG20SVPrompt, LabelTargetG20SVAmount,
				LabelTargetG20NetPrompt, LabelTargetG20NetAmount, LabelTargetIllustrated,
				LabelTargetI20TPPrompt, LabelTargetI20TPAmount, LabelTargetI20SVPrompt, LabelTargetI20SVAmount,
				LabelTargetI20NetPrompt, LabelTargetI20NetAmount, LabelTargetLapse);
			PushGuideTarget = Create<Button>("PushGuideTarget");
			PushGuideTarget.Click += PushGuideTarget_Click;
			AddChildren(PanelGuideTarget, GroupGuideTarget, PushGuideTarget);
		}

		/// <summary>
		/// Like the other guide panels, but with SlideCustomAmount after the heading and a
		/// mature/endow radio pair and SlideCustomAge at the end. That gives 17 + 4 = 21 children
		/// in the stack.
		/// </summary>
		private void CreateGuideCustom()
		{
			PanelGuideCustom = Create<StackPanel>("PanelGuideCustom");
			GroupGuideCustom = Create<GroupBox>("GroupGuideCustom");
			LabelCustomHeading = Create<Label>("LabelCustomHeading");
			SlideCustomAmount = Create<Slider>("SlideCustomAmount");
			// ValueChanged fires on every Value change, including changes from code and from
			// Minimum or Maximum coercing Value into range. Setting slider limits can therefore
			// run this handler.
			SlideCustomAmount.ValueChanged += SlideCustomAmount_ValueChanged;
			LabelCustomAmount = Create<Label>("LabelCustomAmount");
			LabelCustomGuaranteed = Create<Label>("LabelCustomGuaranteed");
			LabelCustomG20TPPrompt = Create<Label>("LabelCustomG20TPPrompt");
			LabelCustomG20TPAmount = Create<Label>("LabelCustomG20TPAmount");
			LabelCustomG20SVPrompt = Create<Label>("LabelCustomG20SVPrompt");
			LabelCustomG20SVAmount = Create<Label>("LabelCustomG20SVAmount");
			LabelCustomG20NetPrompt = Create<Label>("LabelCustomG20NetPrompt");
			LabelCustomG20NetAmount = Create<Label>("LabelCustomG20NetAmount");
			LabelCustomIllustrated = Create<Label>("LabelCustomIllustrated");
			LabelCustomI20TPPrompt = Create<Label>("LabelCustomI20TPPrompt");
			LabelCustomI20TPAmount = Create<Label>("LabelCustomI20TPAmount");
			LabelCustomI20SVPrompt = Create<Label>("LabelCustomI20SVPrompt");
			LabelCustomI20SVAmount = Create<Label>("LabelCustomI20SVAmount");
			LabelCustomI20NetPrompt = Create<Label>("LabelCustomI20NetPrompt");
			LabelCustomI20NetAmount = Create<Label>("LabelCustomI20NetAmount");
			RadioCustomMature = Create<RadioButton>("RadioCustomMature");
			// RadioCustomMature and RadioCustomEndow share the group's stack, so they are
			// exclusive. Only Checked is handled.
			RadioCustomMature.Checked += RadioCustomMature_Checked;
			RadioCustomEndow = Create<RadioButton>("RadioCustomEndow");
			RadioCustomEndow.Checked += RadioCustomEndow_Checked;
			LabelCustomLapse = Create<Label>("LabelCustomLapse");
			SlideCustomAge = Create<Slider>("SlideCustomAge");
			// SlideCustomAge has its own ValueChanged handler. It follows LabelCustomLapse as the
			// last control in the group.
			SlideCustomAge.ValueChanged += SlideCustomAge_ValueChanged;
			GroupGuideCustom.Content = Stack(LabelCustomHeading, SlideCustomAmount, LabelCustomAmount, LabelCustomGuaranteed,
				LabelCustomG20TPPrompt, LabelCustomG20TPAmount, LabelCustomG20SVPrompt, LabelCustomG20SVAmount,
				LabelCustomG20NetPrompt, LabelCustomG20NetAmount, LabelCustomIllustrated,
				LabelCustomI20TPPrompt, LabelCustomI20TPAmount, LabelCustomI20SVPrompt, LabelCustomI20SVAmount,
				LabelCustomI20NetPrompt, LabelCustomI20NetAmount,
				RadioCustomMature, RadioCustomEndow, LabelCustomLapse, SlideCustomAge);
			PushGuideCustom = Create<Button>("PushGuideCustom");
			PushGuideCustom.Click += PushGuideCustom_Click;
			AddChildren(PanelGuideCustom, GroupGuideCustom, PushGuideCustom);
		}

		/// <summary>
		/// Same layout and label count as CreateGuideMin, filling the Max fields and PushGuideMax.
		/// </summary>
		private void CreateGuideMax()
		{
			PanelGuideMax = Create<StackPanel>("PanelGuideMax");
			GroupGuideMax = Create<GroupBox>("GroupGuideMax");
			LabelMaxHeading = Create<Label>("LabelMaxHeading");
			LabelMaxAmount = Create<Label>("LabelMaxAmount");
			LabelMaxGuaranteed = Create<Label>("LabelMaxGuaranteed");
			LabelMaxG20TPPrompt = Create<Label>("LabelMaxG20TPPrompt");
			LabelMaxG20TPAmount = Create<Label>("LabelMaxG20TPAmount");
			LabelMaxG20SVPrompt = Create<Label>("LabelMaxG20SVPrompt");
			LabelMaxG20SVAmount = Create<Label>("LabelMaxG20SVAmount");
			LabelMaxG20NetPrompt = Create<Label>("LabelMaxG20NetPrompt");
			LabelMaxG20NetAmount = Create<Label>("LabelMaxG20NetAmount");
			LabelMaxIllustrated = Create<Label>("LabelMaxIllustrated");
			LabelMaxI20TPPrompt = Create<Label>("LabelMaxI20TPPrompt");
			LabelMaxI20TPAmount = Create<Label>("LabelMaxI20TPAmount");
			LabelMaxI20SVPrompt = Create<Label>("LabelMaxI20SVPrompt");
			LabelMaxI20SVAmount = Create<Label>("LabelMaxI20SVAmount");
			LabelMaxI20NetPrompt = Create<Label>("LabelMaxI20NetPrompt");
			LabelMaxI20NetAmount = Create<Label>("LabelMaxI20NetAmount");
			LabelMaxLapse = Create<Label>("LabelMaxLapse");
			GroupGuideMax.Content = Stack(LabelMaxHeading, LabelMaxAmount, LabelMaxGuaranteed,
				LabelMaxG20TPPrompt, LabelMaxG20TPAmount, LabelMaxG20SVPrompt, LabelMaxG20SVAmount,
				LabelMaxG20NetPrompt, LabelMaxG20NetAmount, LabelMaxIllustrated,
				LabelMaxI20TPPrompt, LabelMaxI20TPAmount, LabelMaxI20SVPrompt, LabelMaxI20SVAmount,
				LabelMaxI20NetPrompt, LabelMaxI20NetAmount, LabelMaxLapse);
			PushGuideMax = Create<Button>("PushGuideMax");
			PushGuideMax.Click += PushGuideMax_Click;
			AddChildren(PanelGuideMax, GroupGuideMax, PushGuideMax);
		}

		/// <summary>
		/// Builds the cost block: a heading plus 16 prompt and amount pairs, six named riders and
		/// AIR0 through AIR9, for 33 labels with no handlers.
		/// </summary>
		private void CreateCostOfRiders()
		{
			PanelCOR = Create<StackPanel>("PanelCOR");
			GroupCOR = Create<GroupBox>("GroupCOR");
			LabelCOR = Create<Label>("LabelCOR");
			LabelCostWOC = Create<Label>("LabelCostWOC");
			LabelCostWOCAmount = Create<Label>("LabelCostWOCAmount");
			LabelCostWOP = Create<Label>("LabelCostWOP");
			LabelCostWOPAmount = Create<Label>("LabelCostWOPAmount");
			LabelCostDBR = Create<Label>("LabelCostDBR");
			LabelCostDBRAmount = Create<Label>("LabelCostDBRAmount");
			LabelCostADB = Create<Label>("LabelCostADB");
			LabelCostADBAmount = Create<Label>("LabelCostADBAmount");
			LabelCostCR = Create<Label>("LabelCostCR");
			LabelCostCRAmount = Create<Label>("LabelCostCRAmount");
			LabelCostTR = Create<Label>("LabelCostTR");
			LabelCostTRAmount = Create<Label>("LabelCostTRAmount");
			LabelCostAIR0 = Create<Label>("LabelCostAIR0");
			LabelCostAIR0Amount = Create<Label>("LabelCostAIR0Amount");
			LabelCostAIR1 = Create<Label>("LabelCostAIR1");
			LabelCostAIR1Amount = Create<Label>("LabelCostAIR1Amount");
			LabelCostAIR2 = Create<Label>("LabelCostAIR2");
			LabelCostAIR2Amount = Create<Label>("LabelCostAIR2Amount");
			LabelCostAIR3 = Create<Label>("LabelCostAIR3");
			LabelCostAIR3Amount = Create<Label>("LabelCostAIR3Amount");
			LabelCostAIR4 = Create<Label>("LabelCostAIR4");
			LabelCostAIR4Amount = Create<Label>("LabelCostAIR4Amount");
			LabelCostAIR5 = Create<Label>("LabelCostAIR5");
			LabelCostAIR5Amount = Create<Label>("LabelCostAIR5Amount");
			LabelCostAIR6 = Create<Label>("LabelCostAIR6");
			LabelCostAIR6Amount = Create<Label>("LabelCostAIR6Amount");
			LabelCostAIR7 = Create<Label>("LabelCostAIR7");
			LabelCostAIR7Amount = Create<Label>("LabelCostAIR7Amount");
			LabelCostAIR8 = Create<Label>("LabelCostAIR8");
			LabelCostAIR8Amount = Create<Label>("LabelCostAIR8Amount");
			LabelCostAIR9 = Create<Label>("LabelCostAIR9");
			LabelCostAIR9Amount = Create<Label>("LabelCostAIR9Amount");
			// Each prompt label is directly followed by its amount label. In the vertical stack
			// the amount shows on the line below its prompt.
			GroupCOR.Content = Stack(LabelCOR,
				LabelCostWOC, LabelCostWOCAmount, LabelCostWOP, LabelCostWOPAmount,
				LabelCostDBR, LabelCostDBRAmount, LabelCostADB, LabelCostADBAmount,
				LabelCostCR, LabelCostCRAmount, LabelCostTR, LabelCostTRAmount,
				LabelCostAIR0, LabelCostAIR0Amount, LabelCostAIR1, LabelCostAIR1Amount,
				LabelCostAIR2, LabelCostAIR2Amount, LabelCostAIR3, LabelCostAIR3Amount,
				LabelCostAIR4, LabelCostAIR4Amount, LabelCostAIR5, LabelCostAIR5Amount,
				LabelCostAIR6, LabelCostAIR6Amount, LabelCostAIR7, LabelCostAIR7Amount,
				LabelCostAIR8, LabelCostAIR8Amount, LabelCostAIR9, LabelCostAIR9Amount);
			// PanelCOR holds only GroupCOR, so it can join GroupGuide's stack as a peer of the
			// guide panels.
			AddChildren(PanelCOR, GroupCOR);
		}

		/// <summary>
		/// Builds the summary page: title, logo and a GroupBox holding the hosted LedgerSummary.
		/// </summary>
		private void CreateSummaryPage()
		{
			PageSummary = Create<TabItem>("PageSummary");
			GridSummary = Create<Grid>("GridSummary");
			TitleSummary = Create<Label>("TitleSummary");
			LogoSummary = Create<Image>("LogoSummary");
			GroupSummary = Create<GroupBox>("GroupSummary");
			// A third, separate CtrlLedger instance, named and hosted the same way as
			// LedgerProduct.
			LedgerSummary = new Library.CtrlLedger();
			LedgerSummary.Name = "LedgerSummary";
			GroupSummary.Content = Host(LedgerSummary);

			AddChildren(GridSummary, TitleSummary, LogoSummary, GroupSummary);
			PageSummary.Content = GridSummary;
		}

		/// <summary>
		/// Builds the graph page: four selector radios, a description TextBlock and a hosted
		/// PictureBox.
		/// </summary>
		private void CreateGraphPage()
		{
			PageGraph = Create<TabItem>("PageGraph");
			GridGraph = Create<Grid>("GridGraph");
			TitleGraph = Create<Label>("TitleGraph");
			LogoGraph = Create<Image>("LogoGraph");

			GroupGraphSelect = Create<GroupBox>("GroupGraphSelect");
			RadioGraphAccountValue = Create<RadioButton>("RadioGraphAccountValue");
			// The four graph radios share one stack, so exactly one can be checked through the UI.
			// Each Tag string lets shared code identify the sender.
			RadioGraphAccountValue.Tag = "AccountValue";
			RadioGraphAccountValue.Checked += RadioGraphAccountValue_Checked;
			RadioGraphDeathBenefit = Create<RadioButton>("RadioGraphDeathBenefit");
			RadioGraphDeathBenefit.Tag = "DeathBenefit";
			RadioGraphDeathBenefit.Checked += RadioGraphDeathBenefit_Checked;
			RadioGraphTotalPaid = Create<RadioButton>("RadioGraphTotalPaid");
			RadioGraphTotalPaid.Tag = "TotalPaid";
			RadioGraphTotalPaid.Checked += RadioGraphTotalPaid_Checked;
			RadioGraphTotalIncome = Create<RadioButton>("RadioGraphTotalIncome");
			RadioGraphTotalIncome.Tag = "TotalIncome";
			RadioGraphTotalIncome.Checked += RadioGraphTotalIncome_Checked;
			GroupGraphSelect.Content = Stack(RadioGraphAccountValue, RadioGraphDeathBenefit, RadioGraphTotalPaid, RadioGraphTotalIncome);

			GroupGraphDescription = Create<GroupBox>("GroupGraphDescription");
			TextGraphDescription = Create<TextBlock>("TextGraphDescription");
			GroupGraphDescription.Content = TextGraphDescription;

			// PictureGraph is a Windows Forms control, created with new and named through
			// Control.Name.
			PictureGraph = new System.Windows.Forms.PictureBox();
			PictureGraph.Name = "PictureGraph";
			PictureGraph.Click += PictureGraph_Click;
			// SizeChanged is the Windows Forms event. It fires when the control's size changes,
			// such as when its WindowsFormsHost is resized by the WPF layout.
			PictureGraph.SizeChanged += PictureGraph_SizeChanged;

			// Host wraps PictureGraph in a new WindowsFormsHost, which is the actual child added
			// to GridGraph.
			AddChildren(GridGraph, TitleGraph, LogoGraph, GroupGraphSelect, GroupGraphDescription, Host(PictureGraph));
			PageGraph.Content = GridGraph;
		}

		/// <summary>
		/// Builds the preview page: print option check boxes, Print and Export buttons, and the
		/// hosted preview control.
		/// </summary>
		private void CreatePreviewPage()
		{
			PagePreview = Create<TabItem>("PagePreview");
			GridPreview = Create<Grid>("GridPreview");
			TitlePreview = Create<Label>("TitlePreview");
			LogoPreview = Create<Image>("LogoPreview");

			GroupPrintSelect = Create<GroupBox>("GroupPrintSelect");
			CheckPrintCover = Create<CheckBox>("CheckPrintCover");
			// Each print check box has Checked and Unchecked handlers, raised by clicks and by
			// code that sets IsChecked.
			CheckPrintCover.Checked += CheckPrintCover_Checked;
			CheckPrintCover.Unchecked += CheckPrintCover_Unchecked;
			CheckPrintLedger = Create<CheckBox>("CheckPrintLedger");
			CheckPrintLedger.Checked += CheckPrintLedger_Checked;
			CheckPrintLedger.Unchecked += CheckPrintLedger_Unchecked;
			CheckPrintGraph = Create<CheckBox>("CheckPrintGraph");
			CheckPrintGraph.Checked += CheckPrintGraph_Checked;
			CheckPrintGraph.Unchecked += CheckPrintGraph_Unchecked;
			PushPrint = Create<Button>("PushPrint");
			PushPrint.Click += PushPrint_Click;
			PushExport = Create<Button>("PushExport");
			PushExport.Click += PushExport_Click;
			// GroupPrintSelect stacks the three check boxes above the Print and Export buttons.
			GroupPrintSelect.Content = Stack(CheckPrintCover, CheckPrintLedger, CheckPrintGraph, PushPrint, PushExport);

			PreviewOutput = new Library.CtrlPreview();
			// The SizeChanged subscription after this casts to System.Windows.Forms.Control, so it
			// binds to that class's event. Without the cast, a member named SizeChanged declared
			// on CtrlPreview itself would be chosen instead.
			PreviewOutput.Name = "PreviewOutput";
			((System.Windows.Forms.Control)PreviewOutput).SizeChanged += PreviewOutput_SizeChanged;
			// HotSpot is an event of CtrlPreview and gets its own handler.
			PreviewOutput.HotSpot += PreviewOutput_HotSpot;

			// The preview control enters GridPreview through its own WindowsFormsHost, after the
			// title, logo and print group.
			AddChildren(GridPreview, TitlePreview, LogoPreview, GroupPrintSelect, Host(PreviewOutput));
			PagePreview.Content = GridPreview;
		}

		/// <summary>
		/// Creates a WPF element of type T with its Name set. The new() constraint lets it build
		/// any parameterless FrameworkElement, such as Label, Button, TabItem, Separator or Slider.
		/// </summary>
		private static T Create<T>(string name) where T : FrameworkElement, new()
		{
			T element = new T();
			// The WPF Name setter throws ArgumentException for a string that is not a valid
			// element name. All names passed in this class are plain identifiers.
			element.Name = name;
			return element;
		}

		/// <summary>
		/// Appends each child to the panel in argument order. A UIElement can have only one parent,
		/// and adding one that already has a parent throws InvalidOperationException, so each
		/// element goes through exactly one AddChildren or Stack call.
		/// </summary>
		private static void AddChildren(Panel panel, params UIElement[] children)
		{
			// With no children passed, params gives an empty array and the loop adds nothing.
			foreach (UIElement child in children)
				panel.Children.Add(child);
		}

		/// <summary>
		/// Adds items to an ItemsControl in order. MenuItem, Separator and TabItem objects act as
		/// their own item containers, so they show as given. An element already parented elsewhere
		/// cannot be added again.
		/// </summary>
		private static void AddItems(ItemsControl control, params object[] items)
		{
			foreach (object item in items)
				control.Items.Add(item);
		}

		/// <summary>
		/// Returns a new unnamed StackPanel holding the given children in order. Orientation is
		/// left at the default vertical, which is why every stacked group here reads top to bottom.
		/// </summary>
		private static StackPanel Stack(params UIElement[] children)
		{
			StackPanel panel = new StackPanel();
			AddChildren(panel, children);
			return panel;
		}

		/// <summary>
		/// Wraps a Windows Forms control in a new WindowsFormsHost so it can sit in the WPF tree.
		/// Each call makes a new host, and a control can be the Child of only one host, so each
		/// control is passed here once.
		/// </summary>
		private static WindowsFormsHost Host(System.Windows.Forms.Control control)
		{
			WindowsFormsHost host = new WindowsFormsHost();
			// Setting Child parents the control inside the host. The host then sizes the control
			// to match its own WPF layout size, which is what raises the control's SizeChanged.
			host.Child = control;
			return host;
		}
	}
}

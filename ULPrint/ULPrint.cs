/*
 * Builds a life insurance illustration by filling an RTF layout, taken from a resource file, with
 * values from the product profile and the person, input, output and option packets, then drawing
 * it onto a shared canvas with a header and footer on each page. DoPrint first replaces `$` tokens
 * through Template.SubToken, with Conditional skipping blank values. It also pulls logo images
 * from the resource and renders graphs to temporary bitmaps whose paths fill their tokens. It then
 * runs DoLogic, DoSub and TableClear, feeds ledger rows to TableEntry and calls DoTable before
 * ToCanvas. The PagePre and PagePost counters, raised while page sections are chosen, set which
 * canvas pages get numbered footers. Every temporary file goes into one list that the finally
 * block deletes.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

using Library;

namespace ULPrint
{

/// <summary>
/// Overrides ProdPrint.DoPrint. The instance fields carry values between the steps of one DoPrint
/// call. Only PagePre and PagePost are zeroed explicitly; the others are overwritten from the
/// inputs on each call.
/// </summary>
public class ULPrint:Library.ProdPrint
{
  // Member variables

  string NameCompany;
  string NameCompanyDBA;
  string NameProduct;
  string NameAgent;
  string NameClient;
  string PropDate;
  string PropVersion;
  /// <summary>
  /// CompIndex and ProdIndex replace $Company and $Product in image locators, and each also names a
  /// token of its own that is set to empty text.
  /// </summary>
  string CompIndex;
  string ProdIndex;
  string StateCode;
  string StateName;
  int AgeStart;
  int AgeStop;
  string FormNumber;
  /// <summary>
  /// PageFrom and PageTo bound the canvas pages this call renders. PagePre and PagePost count cover
  /// and graph pages that are kept out of the numbered footer range.
  /// </summary>
  int PageFrom;
  int PageTo;
  int PagePre;
  int PagePost;
  /// <summary>
  /// Payments per year, indexed by the same premium mode index as ModeProper and ModeOrder. For
  /// example, index 3 (Monthly) gives 12, which annualizes the modal premium.
  /// </summary>
  int[] ModeFreq=new int[] {1,2,4,12};

  // Constructor method fills assembly descriptios

  public ULPrint()
  {
    // AssemblyInfo supplies Comment and RPath. RPath prefixes every resource extraction, the graph
    // loader call and the $FilePath token.
    AssemblyInfo Info=new AssemblyInfo();
    VNum=Info.Version.ToString();
    Comment=Info.Description;
    RPath=Info.RPath;
    // VNum becomes the third segment of the version stamp built in DoPrint.
    VNum="1";
  }

  // Called to prepare the output products

  public override void DoPrint
  (
    ProdProfile Profile,
    Packet DataPerson,
    Packet DataIn,
    Packet DataOut,
    Packet DataOption,
    Canvas TheCanvas
  )

  {

    // Control variables

    string[] Sex=new string[] {"Male","Female"};
    // Indexed by the "Class" value of the insured and of each AIR entry. An index outside 0 to 2
    // throws IndexOutOfRangeException.
    string[] Class=new string[] {"Smoker Standard","Nonsmoker Standard","Nonsmoker Preferred"};
    // Indexed by the DBO value read at AgeStart. 1 gives Level and 2 gives Increasing.
    string[] DBOption=new string[] {"Invalid","Level","Increasing"};
    // ModeProper and ModeOrder share the ModePrem index with ModeFreq: 0 annual, 1 semiannual, 2
    // quarterly, 3 monthly.
    string[] ModeProper= new string[] {"Annual","Semiannual","Quarterly","Monthly"};
    string[] ModeOrder=new string[] {"Annually","Semiannually","Quarterly","Monthly"};
    // Index 0 holds "Invalid", so a table rating maps straight to its percentage. For example,
    // rating 4 gives "100%". Callers only index this array when the rating is above 0.
    string[] TableProper=new string[]
    {
      "Invalid",
      "25%",
      "50%",
      "75%",
      "100%",
      "125%",
      "150%",
      "175%",
      "200%",
      "225%",
      "250%",
      "275%",
      "300%",
      "325%",
      "350%",
      "375%",
      "400%"
    };

    // Same entries as TableProper. It is used for rider ratings (WOC, WOP, DBR, ADB), while
    // TableProper is used for the insured and AIR tables.
    string[] TableOrder=new string[]
    {
      "Invalid",
      "25%",
      "50%",
      "75%",
      "100%",
      "125%",
      "150%",
      "175%",
      "200%",
      "225%",
      "250%",
      "275%",
      "300%",
      "325%",
      "350%",
      "375%",
      "400%"
    };

    // Variables to dispose of

    ArrayList Temporary=new ArrayList();
    // Every temporary file path is added to Temporary right after it is created, so the finally
    // block deletes it even when a later step throws.
    try
    {

    // Compose date from DataIn

    DateTime DateProp=DataIn.GetDateTime("DateProposal");

    // Pick up critical strings from Profile and Data

    PagePre=0;
    // Both counters must start at zero on each call, because they are instance fields and this
    // object may render more than once onto the canvas.
    PagePost=0;
    NameCompany=Profile.GetString("Company().Name");
    NameCompanyDBA=Profile.GetString("Company().DBA");
    NameProduct=Profile.GetString("Name");
    NameAgent=DataPerson.GetString("AgentName");
    NameClient=DataPerson.GetString("ClientName");
    PropDate=DateProp.ToString("D");
    CompIndex=Profile.GetString("Company");
    ProdIndex=Profile.GetString("Index");

    // StateCode is trimmed and upper-cased because it is appended to profile keys such as
    // "FormNumber().XX" and compared with "MD" below.
    StateCode=DataPerson.GetString("ClientStateCode").Trim().ToUpper();
    StateName=DataPerson.GetString("ClientStateName");
    AgeStart=DataOut.GetInt32("AgeStart");
    AgeStop=DataOut.GetInt32("AgeStop");
    {

      // One of these is used for the form number

      string T1="";
      // A state-specific form number wins over the generic FormNumber().Text. In either case
      // "$StateCode" is then replaced. For example, a text of "UL-$StateCode" with state TX gives
      // "UL-TX".
      if(Profile.Exists("FormNumber()."+StateCode))
      {
        T1=Profile.GetString("FormNumber()."+StateCode);
      }
      else
      {
        T1=Profile.GetString("FormNumber().Text");
      }

      // Make sure substitution is done for state code

      T1=T1.Replace("$StateCode",StateCode);
      FormNumber=T1;
    }

    // Create a layout object

    Template myLayout=new Template();

    // ResLoad offers utilities to access resource items

    ResLoad myResource=new ResLoad();

    // Read layout file from resource

    string ResourceFile="ULPrint.NETRes";
    // GetTempFileName creates the file at once. Registering it before Extract means a failed
    // extraction still leaves no file behind.
    string LayoutFile=Path.GetTempFileName();
    Temporary.Add(LayoutFile);
    // The resource locator is the resource file path, a "|" separator, then the item name. The
    // layout item name is the profile's FileText plus ".RTF".
    myResource.Extract(RPath+ResourceFile+"|"+Profile.GetString("FileText")+".RTF",LayoutFile);
    TemplateInfo LayoutInfo=myLayout.FileRead(LayoutFile);
    string VNumTemp="";
    // A "VNum" comment inside the layout adds an optional fourth segment, including its leading
    // dot.
    if(LayoutInfo.Comments.TestValue("VNum"))VNumTemp="."+LayoutInfo.Comments.GetString("VNum");

    // Build version definition

    PropVersion=DataIn.GetString("Version")+"."+DataOut.GetString("Version")+"."+VNum+VNumTemp;

    // Global override
    
    if(DataIn.TestValue("StampOutput"))
    {
      // A StampOutput value replaces the whole stamp rather than adding to it.
      PropVersion=DataIn.GetString("StampOutput");
    }

    // Process all comments that begin with "Image", and use them as file names of logo images
    // Retrieve these files from resource and substitute their locator paths for tokens in the layout

    String[] CommentList=LayoutInfo.Comments.ListValue();
    foreach(string CommentItem in CommentList)
    {
      // A layout comment named, say, "ImageLogo" holds a resource item locator. The extracted
      // file's path then replaces the "$ImageLogo" token.
      if(CommentItem.StartsWith("Image"))
      {

        // Correct path and file name according to company and product index

        string ItemLocator=LayoutInfo.Comments.GetString(CommentItem);
        // The placeholders let one layout pick images by company and product index.
        ItemLocator=ItemLocator.Replace("$Company",CompIndex);
        ItemLocator=ItemLocator.Replace("$Product",ProdIndex);
        string LogoFile=Path.GetTempFileName();
        Temporary.Add(LogoFile);
        // The path is escaped and its backslashes doubled before substitution, so each one reaches
        // the RTF text as a literal backslash instead of starting a control word.
        myResource.Extract(RPath+ResourceFile+"|"+ItemLocator,LogoFile);

        // Sustitute image file path for corresponding token

        myLayout.SubToken("$"+CommentItem,CanvasEscape.Out(LogoFile).Replace(@"\",@"\\"));
      }
    }

    // Client
    myLayout.SubToken("$CNameFirst",DataPerson.GetString("ClientNameFirst"));
    myLayout.SubToken("$CNameMiddle",DataPerson.GetString("ClientNameMiddle"));
    myLayout.SubToken("$CNameLast",DataPerson.GetString("ClientNameLast"));
    myLayout.SubToken("$CName",DataPerson.GetString("ClientName"));

    // Unlike SubToken, Conditional leaves the token untouched when the value is empty or only
    // whitespace.
    Conditional(myLayout,"$CAddress",DataPerson.GetString("ClientAddress"));
    Conditional(myLayout,"$CAddress2",DataPerson.GetString("ClientAddress2"));
    Conditional(myLayout,"$CCity",DataPerson.GetString("ClientCity"));

    myLayout.SubToken("$CStateCode",DataPerson.GetString("ClientStateCode"));
    myLayout.SubToken("$CStateName",DataPerson.GetString("ClientStateName"));

    Conditional(myLayout,"$CZip",DataPerson.GetString("ClientZip"));
    // The combined city, state and ZIP line from AddressLocale goes through the same blank check.
    Conditional(myLayout,"$CLocale",AddressLocale.UnitedStates
    (
      DataPerson.GetString("ClientCity"),
      DataPerson.GetString("ClientStateCode"),
      DataPerson.GetString("ClientZip")
    ));

    myLayout.SubToken("$CDOB",DataPerson.GetDateTime("ClientDOB").ToString("d"));
    myLayout.SubToken("$CAge",TextForm.SetInteger(DataPerson.GetInt32("ClientAge")));
    // ClientSex must be 0 (Male) or 1 (Female). Any other value throws.
    myLayout.SubToken("$CSex",Sex[DataPerson.GetInt32("ClientSex")]);

    // Agent
    myLayout.SubToken("$ANameFirst",DataPerson.GetString("AgentNameFirst"));
    myLayout.SubToken("$ANameMiddle",DataPerson.GetString("AgentNameMiddle"));
    myLayout.SubToken("$ANameLast",DataPerson.GetString("AgentNameLast"));
    myLayout.SubToken("$AName",DataPerson.GetString("AgentName"));

    Conditional(myLayout,"$AAgency",DataPerson.GetString("AgentAgency"));
    Conditional(myLayout,"$AAddress",DataPerson.GetString("AgentAddress"));
    Conditional(myLayout,"$AAddress2",DataPerson.GetString("AgentAddress2"));
    Conditional(myLayout,"$ACity",DataPerson.GetString("AgentCity"));

    myLayout.SubToken("$AStateCode",DataPerson.GetString("AgentStateCode"));
    myLayout.SubToken("$AStateName",DataPerson.GetString("AgentStateName"));

    Conditional(myLayout,"$AZip",DataPerson.GetString("AgentZip"));
    Conditional(myLayout,"$ALocale",AddressLocale.UnitedStates
    (
      DataPerson.GetString("AgentCity"),
      DataPerson.GetString("AgentStateCode"),
      DataPerson.GetString("AgentZip")
    ));

    Conditional(myLayout,"$APhone",DataPerson.GetString("AgentPhone"));
    Conditional(myLayout,"$AEMail",DataPerson.GetString("AgentEMail"));
    Conditional(myLayout,"$ALicense",DataPerson.GetString("AgentLicense"));

    // Company

    myLayout.SubToken("$"+Profile.GetString("Company"),string.Empty);
    string CompName=Profile.GetString("Company().Name");
    string CompAddress=Profile.GetString("Company().Address");
    string CompAddress2=Profile.GetString("Company().Address2");
    string CompLocale=Profile.GetString("Company().Locale");
    string CompPhone=Profile.GetString("Company().Phone");
    string CompEMail=Profile.GetString("Company().EMail");

    myLayout.SubToken("$CompanyName",CompName);
    myLayout.SubToken("$CompanyAddress",CompAddress);
    myLayout.SubToken("$CompanyAddress2",CompAddress2);
    myLayout.SubToken("$CompanyLocale",CompLocale);
    myLayout.SubToken("$CompanyPhone",CompPhone);
    myLayout.SubToken("$CompanyEMail",CompEMail);

    // Product

    myLayout.SubToken("$ProposalDate",PropDate);
    myLayout.SubToken("$ProposalVersion",PropVersion);
    myLayout.SubToken("$ProductName",NameProduct);
    myLayout.SubToken("$ProductNameUpper",NameProduct.ToUpper());
    myLayout.SubToken("$"+ProdIndex,string.Empty);
    myLayout.SubToken("$Class",Class[DataIn.GetInt32("Class")]);

    int TableTemp=DataIn.GetInt32("Table");
    // A table of 0 means no rating, so $Table and $RatingTable stay unsubstituted. For example,
    // table 4 gives "100%" and "Rated at Table 4".
    if(TableTemp>0)
    {
      myLayout.SubToken("$Table",TableProper[TableTemp]);
      myLayout.SubToken("$RatingTable","Rated at Table "+TextForm.SetInteger(TableTemp));
    }
    {
      if(DataIn.GetBoolean("HasExtra"))
      {
        // The single-argument SubToken defines a value-free marker token that the layout's logic,
        // run later by DoLogic, can test. The $Has..., $S1 and $Page... tokens work the same way.
        myLayout.SubToken("$HasExtra");
        decimal TempAmount=DataIn.GetDecimal("ExtraAmount");
        myLayout.SubToken("$ExtraAmount",TextForm.SetDollar(TempAmount,2));
        int TempYears=DataIn.GetInt32("ExtraYears");
        myLayout.SubToken("$ExtraYears",TextForm.SetInteger(TempYears));
        myLayout.SubToken
        (
          "$RatingFlat",
          "Rated at a flat extra amount of "+
          TextForm.SetDollar(TempAmount,2)+
          " per $1,000 for "+
          TextForm.SetInteger(TempYears)+
          " years"
        );
      }

      // Constants

      AgeStart=DataOut.GetInt32("AgeStart");
      AgeStop=DataOut.GetInt32("AgeStop");

      // A lapse index of -1 means no lapse within the projection and is mapped to the last row,
      // AgeStop-1. The tokens show index+1, so with AgeStop 100 and GLapse -1, $GLapse shows 100.
      // L_I also bounds the ledger and summary rows.
      int L_G=DataOut.GetInt32("GLapse");
      if(L_G==-1)L_G=AgeStop-1;
      int L_M=DataOut.GetInt32("MLapse");
      if(L_M==-1)L_M=AgeStop-1;
      int L_I=DataOut.GetInt32("ILapse");
      if(L_I==-1)L_I=AgeStop-1;

      myLayout.SubToken("$AgeStart",TextForm.SetInteger(AgeStart));
      myLayout.SubToken("$AgeStop",TextForm.SetInteger(AgeStop));
      myLayout.SubToken("$GLapse",TextForm.SetInteger(L_G+1));
      myLayout.SubToken("$MLapse",TextForm.SetInteger(L_M+1));
      myLayout.SubToken("$ILapse",TextForm.SetInteger(L_I+1));

      // R_M comes from "IRate" and seeds R_I. Only R_I receives the BRB bonus, so $IRate shows the
      // base rate and $TRate the total. For example, 4.000 plus a BRB rate of 0.500 gives a $TRate
      // of 4.500.
      decimal R_G=DataOut.GetDecimal("GRate");
      decimal R_M=DataOut.GetDecimal("IRate");
      decimal R_I=R_M;

      {
        if(DataOut.GetBoolean("HasBRB"))
        {
          myLayout.SubToken("$BRB");
          int BRB_Years=DataOut.GetInt32("BRBYear");
          decimal BRB_Rate=DataOut.GetDecimal("BRBRate");

          // The wait is one less than the BRB year. For example, BRBYear 11 shows a $BRBWait of
          // 10.
          myLayout.SubToken("$BRBWait",TextForm.SetInteger(BRB_Years-1));
          myLayout.SubToken("$BRBYear",TextForm.SetInteger(BRB_Years));
          myLayout.SubToken("$BRBRate",TextForm.SetPercent(BRB_Rate,3));
          R_I+=BRB_Rate;
        }
      }

      myLayout.SubToken("$GRate",TextForm.SetPercent(R_G,2));
      myLayout.SubToken("$IRate",TextForm.SetPercent(R_M,3));
      myLayout.SubToken("$TRate",TextForm.SetPercent(R_I,3));

      myLayout.SubToken("$GYears",TextForm.SetInteger(DataOut.GetInt32("GYears")));
      myLayout.SubToken("$GAge",TextForm.SetInteger(DataOut.GetInt32("GAge")));

      // DBA and DBO are per-year series and are read at index AgeStart, the first projection year.
      myLayout.SubToken("$DBA",TextForm.SetDollar(DataIn.GetDecimal("DBA",AgeStart),0));
      myLayout.SubToken("$DBO",DBOption[DataIn.GetInt32("DBO",AgeStart)]);

      if(DataOut.GetBoolean("IsMEC"))
      {
        myLayout.SubToken("$IsMEC");
      }

      myLayout.SubToken("$Exchange",TextForm.SetDollar(DataOut.GetDecimal("Exchange"),2));
      myLayout.SubToken("$Premium",TextForm.SetDollar(DataOut.GetDecimal("Premium"),2));

      {
        int ModeFactor=DataIn.GetInt32("ModePrem");
        myLayout.SubToken("$PremMode",ModeProper[ModeFactor]);
        myLayout.SubToken("$PremModally",ModeOrder[ModeFactor]);

        // The modal premium for the first year is multiplied by payments per year. For example,
        // monthly (index 3) at 100.00 gives an annual amount of 1200.00.
        decimal ModeR=DataOut.GetDecimal("MP",AgeStart);
        decimal AnnualR=ModeR * ModeFreq[ModeFactor];

        myLayout.SubToken("$PremModal",TextForm.SetDollar(ModeR,2));
        myLayout.SubToken("$PremAnnual",TextForm.SetDollar(AnnualR,2));

        if(ModeFactor!=0)
        { // Why annualize what's already annual?
          myLayout.SubToken("$PremAnnualized",TextForm.SetDollar(AnnualR,2));
        }
    
        // Grab the premium guidelines

        Packet DataGuide=DataIn.GetPacket("Guidelines");
        // The guideline premium values come from the "Guidelines" sub-packet of DataIn, each
        // formatted in dollars with 2 decimals.
        myLayout.SubToken("$MAP",TextForm.SetDollar(DataGuide.GetDecimal("MAP"),2));
        myLayout.SubToken("$MMP",TextForm.SetDollar(DataGuide.GetDecimal("MMP"),2));
        myLayout.SubToken("$TAP",TextForm.SetDollar(DataGuide.GetDecimal("TAP"),2));
        myLayout.SubToken("$TMP",TextForm.SetDollar(DataGuide.GetDecimal("TMP"),2));
        myLayout.SubToken("$GSP",TextForm.SetDollar(DataGuide.GetDecimal("GSP"),2));
        myLayout.SubToken("$GAP",TextForm.SetDollar(DataGuide.GetDecimal("GAP"),2));
        myLayout.SubToken("$GMP",TextForm.SetDollar(DataGuide.GetDecimal("GMP"),2));
        myLayout.SubToken("$PAP",TextForm.SetDollar(DataGuide.GetDecimal("PAP"),2));
        myLayout.SubToken("$PMP",TextForm.SetDollar(DataGuide.GetDecimal("PMP"),2));
      }

      // Form summary table

      {

        // Build array of items

        ArrayList List=new ArrayList();
        // Candidate rows sit at policy years 5, 10 and 20 (index AgeStart+n-1) and at age 70
        // (index 69). Each is kept only if it lies before L_I. The age 70 row must also fall after
        // the year 20 row.
        int Test;
        Test=AgeStart+5-1;
        if(Test<L_I)List.Add(new SummaryItem("Summary Year 5",Test,DataOut,L_G,L_M,L_I));
        Test=AgeStart+10-1;
        if(Test<L_I)List.Add(new SummaryItem("Summary Year 10",Test,DataOut,L_G,L_M,L_I));
        Test=AgeStart+20-1;
        if(Test<L_I)List.Add(new SummaryItem("Summary Year 20",Test,DataOut,L_G,L_M,L_I));
        Test=70-1;
        if(Test<L_I && Test>AgeStart+20-1)List.Add(new SummaryItem("Age 70 Summary",Test,DataOut,L_G,L_M,L_I));
        Test=L_I;
        // The final row at L_I is always added, so the list holds 1 to 5 rows. For example,
        // AgeStart 45 and L_I 99 give indexes 49, 54, 64, 69 and 99 ("Age 100 Summary"). With
        // AgeStart 55 the age 70 row is dropped because 69 is not past 74.
        List.Add(new SummaryItem("Age "+(Test+1)+" Summary",Test,DataOut,L_G,L_M,L_I));

        // Populate the table

        int Term=List.Count;
        // Row n fills tokens $Sn, $SnLabel and so on. Summary slots beyond the row count keep
        // their tokens unsubstituted.
        for(int qt=0;qt<Term;qt++)
        {
          SummaryItem P=(SummaryItem)List[qt];
          string Temp=(qt+1).ToString();
          myLayout.SubToken("$S"+Temp);
          myLayout.SubToken("$S"+Temp+"Label",P.label);
          myLayout.SubToken("$S"+Temp+"GMP",TextForm.SetDollar(P.GMP,2));
          myLayout.SubToken("$S"+Temp+"GSV",TextForm.SetDollar(P.GSV,0));
          myLayout.SubToken("$S"+Temp+"GDB",TextForm.SetDollar(P.GDB,0));
          myLayout.SubToken("$S"+Temp+"MMP",TextForm.SetDollar(P.MMP,2));
          myLayout.SubToken("$S"+Temp+"MSV",TextForm.SetDollar(P.MSV,0));
          myLayout.SubToken("$S"+Temp+"MDB",TextForm.SetDollar(P.MDB,0));
          myLayout.SubToken("$S"+Temp+"IMP",TextForm.SetDollar(P.IMP,2));
          myLayout.SubToken("$S"+Temp+"ISV",TextForm.SetDollar(P.ISV,0));
          myLayout.SubToken("$S"+Temp+"IDB",TextForm.SetDollar(P.IDB,0));
        }
      }

      // The cost index values for each basis are formatted as plain numbers with 2 decimals, not
      // as dollars.
      myLayout.SubToken("$GC10Death",TextForm.SetReal(DataOut.GetDecimal("GCost10Death"),2));
      myLayout.SubToken("$GC20Death",TextForm.SetReal(DataOut.GetDecimal("GCost20Death"),2));
      myLayout.SubToken("$GC10Surr",TextForm.SetReal(DataOut.GetDecimal("GCost10Surr"),2));
      myLayout.SubToken("$GC20Surr",TextForm.SetReal(DataOut.GetDecimal("GCost20Surr"),2));

      myLayout.SubToken("$MC10Death",TextForm.SetReal(DataOut.GetDecimal("MCost10Death"),2));
      myLayout.SubToken("$MC20Death",TextForm.SetReal(DataOut.GetDecimal("MCost20Death"),2));
      myLayout.SubToken("$MC10Surr",TextForm.SetReal(DataOut.GetDecimal("MCost10Surr"),2));
      myLayout.SubToken("$MC20Surr",TextForm.SetReal(DataOut.GetDecimal("MCost20Surr"),2));

      myLayout.SubToken("$IC10Death",TextForm.SetReal(DataOut.GetDecimal("ICost10Death"),2));
      myLayout.SubToken("$IC20Death",TextForm.SetReal(DataOut.GetDecimal("ICost20Death"),2));
      myLayout.SubToken("$IC10Surr",TextForm.SetReal(DataOut.GetDecimal("ICost10Surr"),2));
      myLayout.SubToken("$IC20Surr",TextForm.SetReal(DataOut.GetDecimal("ICost20Surr"),2));

      myLayout.SubToken("$FormNumber",FormNumber);

    // Get packet of indexed cost of riders

    Packet DataRider=DataOut.GetPacket("ICOR");
    // Any rider block that runs sets HasRider, which later defines $PageRider.
    bool HasRider=false;

    // WOP/WOC rider

    if(DataIn.GetBoolean("HasW"))
    {
      // WMode 0 gives WOC and 1 gives WOP. Any other value adds no W tokens but still sets
      // HasRider.
      switch(DataIn.GetInt32("WMode"))
      {

      case 0: // WOC

        {
          myLayout.SubToken("$HasWOC");
          int WocRate=DataIn.GetInt32("WRating");
          if(WocRate>0)
          {
            myLayout.SubToken("$WOCRating",TableOrder[WocRate]);
          }
          // Rider form numbers come only from the state-specific key. There is no fallback to a
          // generic text and no $StateCode replacement. An empty result leaves the token unset.
          string FormIndex=Profile.GetString("W().FormNumber()."+StateCode);
          if(FormIndex.Length>0)
          {
            myLayout.SubToken("$WOCFormNumber",FormIndex);
          }
        }

        break;

      case 1: // WOP

        {
          myLayout.SubToken("$HasWOP");
          decimal WopFace=DataIn.GetDecimal("WBenefit");
          myLayout.SubToken("$WOPBenefit",TextForm.SetDollar(WopFace,2));
          int WopRate=DataIn.GetInt32("WRating");
          if(WopRate>0)
          {
            myLayout.SubToken("$WOPRating",TableOrder[WopRate]);
          }
          string FormIndex=Profile.GetString("W().FormNumber()."+StateCode);
          if(FormIndex.Length>0)
          {
            myLayout.SubToken("$WOPFormNumber",FormIndex);
          }
        }

        break;
      }
      HasRider=true;
    }

    // DBR rider

    if(DataIn.GetBoolean("HasDBR"))
    {
      myLayout.SubToken("$HasDBR");

      string WaitDays="60";
      string WaitDaysAbs="180";
      // Maryland clients get a 180-day $DBRDays value. Every other state gets 60.
      switch(StateCode)
      {
      case "MD":
        myLayout.SubToken("$DBRDays",WaitDaysAbs);
        break;
      default:
        myLayout.SubToken("$DBRDays",WaitDays);
        break;
      }

      decimal DbrFace=DataIn.GetDecimal("DBRBenefit");
      myLayout.SubToken("$DBRBenefit",TextForm.SetDollar(DbrFace,0));
      int DbrRate=DataIn.GetInt32("DBRRating");
      if(DbrRate>0)
      {
        myLayout.SubToken("$DBRRating",TableOrder[DbrRate]);
      }
      string FormIndex=Profile.GetString("DBR().FormNumber()."+StateCode);
      if(FormIndex.Length>0)
      {
        myLayout.SubToken("$DBRFormNumber",FormIndex);
      }
      HasRider=true;
    }

    // CCR rider

    if(DataIn.GetBoolean("HasCCR"))
    {
      myLayout.SubToken("$HasCCR");
      string FormIndex=Profile.GetString("CCR().FormNumber()."+StateCode);
      if(FormIndex.Length>0)
      {
        myLayout.SubToken("$CCRFormNumber",FormIndex);
      }
      HasRider=true;
    }

    // ADB rider

    if(DataIn.GetBoolean("HasADB"))
    {
      myLayout.SubToken("$HasADB");
      decimal AdbFace=DataIn.GetDecimal("ADBAmount");
      myLayout.SubToken("$ADBAmount",TextForm.SetDollar(AdbFace,0));
      int AdbRate=DataIn.GetInt32("ADBRating");
      if(AdbRate>0)
      {
        myLayout.SubToken("$ADBRating",TableOrder[AdbRate]);
      }
      string FormIndex=Profile.GetString("ADB().FormNumber()."+StateCode);
      if(FormIndex.Length>0)
      {
        myLayout.SubToken("$ADBFormNumber",FormIndex);
      }
      HasRider=true;
    }

    // CR rider

    {
      if(DataIn.GetBoolean("HasCR"))
      {
        myLayout.SubToken("$HasCR");
        int UnitCount=DataIn.GetInt32("CRUnits");
        myLayout.SubToken("$CRUnits",TextForm.SetInteger(UnitCount));
        // The face amount is units times the profile's unit amount. For example, 3 units at 10,000
        // gives $30,000.
        decimal CRFace=UnitCount * Profile.GetDecimal("CR().UnitAmount");
        myLayout.SubToken("$CRAmount",TextForm.SetDollar(CRFace,0));
        int CRYears=DataIn.GetInt32("CRYears");
        myLayout.SubToken("$CRYears",TextForm.SetInteger(CRYears));
        string FormIndex=Profile.GetString("CR().FormNumber()."+StateCode);
        if(FormIndex.Length>0)
        {
          myLayout.SubToken("$CRFormNumber",FormIndex);
        }
        HasRider=true;
      }
    }

    // TR rider

    {
      if(DataIn.GetBoolean("HasTR"))
      {
        myLayout.SubToken("$HasTR");

        // Select product form profile

        string TempCode=DataIn.GetString("TRProduct");
        // A separate ProdProfile rooted at "Product(code)" reads the term rider product's name,
        // period and form numbers without changing the Root of the main Profile.
        ProdProfile TempProfile=new ProdProfile();
        TempProfile.Import(Profile);
        TempProfile.Root="Product("+TempCode+")";

        // TR product

        myLayout.SubToken("$TRProduct",TempProfile.GetString("Name"));
        int TempPeriod=TempProfile.GetInt32("Term().Period");
        myLayout.SubToken("$TRPeriod",TextForm.SetInteger(TempPeriod));

        // TR amount

        decimal TrFace=DataIn.GetDecimal("TRAmount");
        myLayout.SubToken("$TRAmount",TextForm.SetDollar(TrFace,0));

        // TR years

        int TrYears=DataIn.GetInt32("TRYears");
        myLayout.SubToken("$TRYears",TextForm.SetInteger(TrYears));

        // Cost of rider from indexed rider packet

        decimal TrCost=DataRider.GetDecimal("TR");
        myLayout.SubToken("$TRCost",TextForm.SetDollar(TrCost,2));

        // Find the form number for the product rider

        string FormIndex="";
        // The rider product uses the same form number lookup as the base policy: the state entry
        // first, then the generic text, then $StateCode replacement.
        if(TempProfile.Exists("FormNumber()."+StateCode))
        {
          FormIndex=TempProfile.GetString("FormNumber()."+StateCode);
        }
        else
        {
          FormIndex=TempProfile.GetString("FormNumber().Text");
        }
        FormIndex=FormIndex.Replace("$StateCode",StateCode);
        if(FormIndex.Length>0)
        {
          myLayout.SubToken("$TRFormNumber",FormIndex);
        }
        HasRider=true;
      }
    }

    // AIR rider

    {
      // Each AIR entry qt fills tokens numbered qt+1 and reads its cost from position qt of the
      // "AIR" array in the ICOR packet. HasRider is set only when at least one entry exists.
      if(DataIn.TestArray("AIR"))
      {
        int AIRcount=DataIn.SizeArray("AIR");
        if(AIRcount>0)
        {
          myLayout.SubToken("$HasAIR");
          for(int qt=0;qt<AIRcount;qt++)
          {
            string AirIndex=(qt+1).ToString();
            myLayout.SubToken("$AIR"+AirIndex);

            Packet AIR=DataIn.GetPacket("AIR",qt);

            myLayout.SubToken("$AIR"+AirIndex+"Name",AIR.GetString("Name"));
            myLayout.SubToken("$AIR"+AirIndex+"NameReverse",AIR.GetString("NameReverse"));
            // DOB is optional per entry. When it is absent, the $AIRnDOB token stays
            // unsubstituted.
            if(AIR.TestValue("DOB"))myLayout.SubToken("$AIR"+AirIndex+"DOB",AIR.GetDateTime("DOB").ToString("d"));
            myLayout.SubToken("$AIR"+AirIndex+"Age",TextForm.SetInteger(AIR.GetInt32("Age")));
            myLayout.SubToken("$AIR"+AirIndex+"Sex",Sex[AIR.GetInt32("Sex")]);
            myLayout.SubToken("$AIR"+AirIndex+"Class",Class[AIR.GetInt32("Class")]);
            int TableRating=AIR.GetInt32("Table");
            if(TableRating>0)
            {
              myLayout.SubToken("$AIR"+AirIndex+"Table",TableProper[TableRating]);
            }
            if(AIR.GetBoolean("HasExtra"))
            {
              myLayout.SubToken("$AIR"+AirIndex+"HasExtra");
              decimal TempAmount=AIR.GetDecimal("ExtraAmount");
              myLayout.SubToken("$AIR"+AirIndex+"ExtraAmount",TextForm.SetDollar(TempAmount,2));
              int TempYears=AIR.GetInt32("ExtraYears");
              myLayout.SubToken("$AIR"+AirIndex+"ExtraYears",TextForm.SetInteger(TempYears));
            }


            string TempCode=AIR.GetString("Product");
            ProdProfile TempProfile=new ProdProfile();
            TempProfile.Import(Profile);
            TempProfile.Root="Product("+TempCode+")";

            myLayout.SubToken("$AIR"+AirIndex+"Product",TempProfile.GetString("Name"));
            int TempPeriod=TempProfile.GetInt32("Term().Period");
            myLayout.SubToken("$AIR"+AirIndex+"Period",TextForm.SetInteger(TempPeriod));

            decimal FaceAmount=AIR.GetDecimal("Amount");
            myLayout.SubToken("$AIR"+AirIndex+"Amount",TextForm.SetDollar(FaceAmount,0));

            int TrYears=AIR.GetInt32("Years");
            myLayout.SubToken("$AIR"+AirIndex+"Years",TextForm.SetInteger(TrYears));

            // Cost of rider from indexed rider packet

            decimal TrCost=DataRider.GetDecimal("AIR",qt);
            myLayout.SubToken("$AIR"+AirIndex+"Cost",TextForm.SetDollar(TrCost,2));

            string FormIndex="";
            if(TempProfile.Exists("FormNumber()."+StateCode))
            {
              FormIndex=TempProfile.GetString("FormNumber()."+StateCode);
            }
            else
            {
              FormIndex=TempProfile.GetString("FormNumber().Text");
            }
            FormIndex=FormIndex.Replace("$StateCode",StateCode);
            if(FormIndex.Length>0)
            {
              myLayout.SubToken("$AIR"+AirIndex+"FormNumber",FormIndex);
            }
          }
          HasRider=true;
        }
      }
    }

    // Rider available notice

    if(HasRider)
    {
      myLayout.SubToken("$PageRider");
    }

    // Cover page

    {
      bool Content=false;
      // Page sections are switched by option values equal to 1. A cover page counts in PagePre, so
      // it gets no numbered footer.
      if(DataOption.GetInt32("PageCover")==1)
      {
        Content=true;
        myLayout.SubToken("$PageCover");
        PagePre++;
      }

      // Ledger page

      if(DataOption.GetInt32("PageLedger")==1)
      {
        Content=true;
        myLayout.SubToken("$PageLedger");
      }

      // Graphs

      {
        if(DataOption.GetInt32("PageGraph")==1)
        {
          // GraphList is a comma-separated list of graph names. Each name yields one bitmap plus
          // the tokens "$GraphFile" and "$GraphText" with that name appended.
          string GraphList=DataOut.GetString("GraphList");
          if(GraphList.Length>0)
          {
            string[] GraphTokens=GraphList.Split(',');
            int qc=GraphTokens.Length;
            int qt;
            for(qt=0; qt<qc; qt++)
            {

              // Create the graph

              Graph ObjGraph=new Graph();
              Packet GraphData=new Packet();
              GraphData["Graph"]=GraphTokens[qt];
              // An option keyed "Layout" plus the graph name overrides that graph's layout.
              // Otherwise no layout value is passed.
              if(DataOption.TestValue("Layout"+GraphTokens[qt]))GraphData["Layout"]=DataOption.GetString("Layout"+GraphTokens[qt]);
              GraphData["Theme"]=1;
              // The graph loader named by the profile's ObjGraph entry fills ObjGraph from the
              // packets and GraphData, which is why Draw is called only afterwards.
              ProdGraphLoad.Invoke
              (
                RPath,
                Profile.GetString("ObjGraph"),
                Profile,
                DataPerson,
                DataIn,
                DataOut,
                GraphData,
                ObjGraph
              );

              // Dump the graph into a bitmap file

              string TempFile=Path.GetTempFileName();
              Temporary.Add(TempFile);
              // Each graph is drawn at 400 by 300 and saved as a BMP into its temporary file.
              ObjGraph.Draw(400,300).Save(TempFile,ImageFormat.Bmp);

              // Substitute tokens for graph
              
              myLayout.SubToken("$GraphFile"+GraphTokens[qt],CanvasEscape.Out(TempFile).Replace(@"\",@"\\"));
              myLayout.SubToken("$GraphText"+GraphTokens[qt],ObjGraph.Description);
            }
            Content=true;
            myLayout.SubToken("$PageGraph");
            // PagePost grows by one however many graphs were drawn. The graph section counts as
            // content only when GraphList is non-empty.
            PagePost++;
          }
        }
      }
      if(!Content)
      {
        // The exception is raised inside the try block, so any temporary files already created are
        // still deleted.
        throw new Exception("Empty output (\"Page...\" indicators all off)");
      }
       
      // Last substitutions
      myLayout.SubToken("$FilePath",CanvasEscape.Out(RPath).Replace(@"\",@"\\"));
      
      // Convert all logical comments to hidden logical tokens then execute logic
      
      myLayout.DoLogic();
      
      // Convert all hidden subtokens to script entries and process substitution script
      
      myLayout.DoSub();

      // Convert tables in logical texts into actual supported tables
      
      myLayout.TableClear();

      // Populate the table, creating a text string for each row and employing the reserved
      // "~" character as a column delineator
      
      {
        int qt=0;
        int Term=L_I+1;
        for(int qd=AgeStart;qd<Term;qd++)
        {
          string TableEntry=string.Empty;
          TableEntry+=TextForm.SetInteger(qt+1);
          TableEntry+="~"+TextForm.SetInteger(qd+1);
          decimal Premium=DataOut.GetDecimal("AP",qd)-DataOut.GetDecimal("AW",qd);
          TableEntry+="~"+TextForm.SetReal(Premium,2);
          // Guaranteed values print through the guaranteed lapse index inclusive. After it, the
          // three columns stay empty so the column count does not change.
          if(qd<L_G+1)
          {
            TableEntry+="~"+TextForm.SetReal(DataOut.GetDecimal("GAV",qd),0);
            TableEntry+="~"+TextForm.SetReal(DataOut.GetDecimal("GSV",qd),0);
            TableEntry+="~"+TextForm.SetReal(DataOut.GetDecimal("GDB",qd),0);
          }
          else
          {
            TableEntry+="~";
            TableEntry+="~";
            TableEntry+="~";
          }
          TableEntry+="~"+TextForm.SetReal(DataOut.GetDecimal("IAV",qd),0);
          TableEntry+="~"+TextForm.SetReal(DataOut.GetDecimal("ISV",qd),0);
          TableEntry+="~"+TextForm.SetReal(DataOut.GetDecimal("IDB",qd),0);
          myLayout.TableEntry(TableEntry);
          qt++;
          // A spacer row follows every 5th row. Every 10th row is instead followed by a cumulative
          // total row. For example, after row 10 it reads "1 - 10" with TP minus TW at that index.
          if(qt%5==0)
          {
            if(qt%10==0)
            {
              decimal sum=DataOut.GetDecimal("TP",qd)-DataOut.GetDecimal("TW",qd);
              myLayout.TableEntry("~1 - "+TextForm.SetInteger(qt)+"~"+TextForm.SetReal(sum,2));
            }
            else
            {
              myLayout.TableEntry(string.Empty);
            }
          }
        }
      }

      string Caption;
      Caption="TableLedger";

      // DoTable takes the rows queued by TableEntry into the layout table captioned "TableLedger".
      // It comes after DoLogic, DoSub and TableClear.
      myLayout.DoTable(Caption);
    }
    }

    // Process all output page handling 

    {
      // PageFrom is the next page after what the canvas already holds, so this illustration is
      // appended after any earlier output.
      PageFrom=TheCanvas.PageTotal;
      PageFrom++;

      TheCanvas.PageNumber=PageFrom;

      // These margins apply while the layout is rendered. They are changed afterwards so header
      // and footer text can be placed at fixed positions.
      TheCanvas.MarginTop=1440;
      TheCanvas.MarginBottom=1440;
      TheCanvas.MarginLeft=1440;
      TheCanvas.MarginRight=1440;
      TheCanvas.MarginIndent=0;

      myLayout.ToCanvas(TheCanvas);

      PageTo=TheCanvas.PageTotal;

      // With the top and bottom margins at zero, CursorY values of 360 and PageYSize-1080 position
      // the header and footer text.
      TheCanvas.MarginTop=0;
      TheCanvas.MarginBottom=0;
      TheCanvas.FontName="Tahoma";
      TheCanvas.ColorOfText=Color.Black;

      string Prepared="Designed for:";
      string Gender=Sex[DataPerson.GetInt32("ClientSex")]+", Age "+TextForm.SetInteger(DataPerson.GetInt32("ClientAge"))+", "+Class[DataIn.GetInt32("Class")];
      string DocTitleMajor="A Life Insurance Policy Illustration";
      string DocTitleMinor=NameProduct+" - Form "+FormNumber;
      string DocHeader="Presented by "+NameCompanyDBA;
      string DocFooter2="and is not valid unless all pages are included.";

      // Loop for all pages in the illustration
      // Each page is prepared separately because pages may be added dynamically

      int PageTotal=PageTo-PagePost-(PageFrom+PagePre)+1;
      {
        // Numbered pages exclude the cover and graph pages. For example, PageFrom 1, PageTo 8,
        // PagePre 1 and PagePost 1 give 8-1-(1+1)+1 = 6 pages, drawn on canvas pages 2 through 7
        // as "page 1 of 6" and so on.
        for(int qt=0;qt<PageTotal;qt++)
        {

          string FooterPage="This is page "+TextForm.SetInteger(qt+1)+" of "+TextForm.SetInteger(PageTotal)+" pages";

          TheCanvas.PageNumber=PageFrom+PagePre+qt;

          TheCanvas.FontSize=11;

          // The client block and, below it, the title block both start at CursorY 360 but use
          // different Justify settings, so they share the same lines.
          TheCanvas.CursorY=360;
          TheCanvas.Justify=0;
          TheCanvas.FontBold=false;
          TheCanvas.FontItalic=true;
          TheCanvas.PutText(Prepared);TheCanvas.NewParagraph();

          TheCanvas.FontBold=true;
          TheCanvas.FontItalic=false;
          TheCanvas.PutText(NameClient);TheCanvas.NewParagraph();

          TheCanvas.FontBold=false;
          TheCanvas.FontItalic=false;
          TheCanvas.PutText(Gender);TheCanvas.NewParagraph();

          TheCanvas.CursorY=360;
          TheCanvas.Justify=2;
          TheCanvas.FontBold=true;
          TheCanvas.FontItalic=false;
          TheCanvas.PutText(DocTitleMajor);TheCanvas.NewParagraph();

          TheCanvas.FontBold=false;
          TheCanvas.FontItalic=false;
          TheCanvas.PutText(DocTitleMinor);TheCanvas.NewParagraph();

          TheCanvas.FontSize=9; // Following are footers

          // The footer blocks start at a fixed offset from the layout's page height, not from the
          // canvas position.
          TheCanvas.CursorY=LayoutInfo.PageYSize - 1080;
          TheCanvas.Justify=0;
          TheCanvas.FontBold=false;
          TheCanvas.FontItalic=false;
          TheCanvas.PutText(DocHeader);TheCanvas.NewParagraph();

          TheCanvas.FontBold=false;
          TheCanvas.FontItalic=false;
          TheCanvas.PutText(FormNumber);TheCanvas.NewParagraph();

          TheCanvas.CursorY=LayoutInfo.PageYSize - 1080;
          TheCanvas.Justify=2;
          TheCanvas.FontBold=false;
          TheCanvas.FontItalic=false;
          TheCanvas.PutText(FooterPage);TheCanvas.NewParagraph();

          TheCanvas.FontBold=false;
          TheCanvas.FontItalic=false;
          TheCanvas.PutText(DocFooter2);TheCanvas.NewParagraph();


        }
      }
    }


    }
    finally
    {
    // Clean up temporary files
    
    int tc=Temporary.Count;
    // Temp files are deleted whether the method completes normally or ends with an exception.
    for(int qt=0; qt<tc; qt++)
    {
      // Deletes each registered temporary file: the layout, logos and graph bitmaps.
      File.Delete((string)Temporary[qt]);
    }
    }


  }

  /// <summary>
  /// Substitutes only when tdata has a non-whitespace character. A null tdata throws at Trim.
  /// </summary>
  private void Conditional(Template layout, string tkey, string tdata)
  {
    if(tdata.Trim().Length!=0)
    {
      layout.SubToken(tkey,tdata);
    }
  }

  protected class SummaryItem
  {
    public string label;
    public decimal GMP;
    public decimal GSV;
    public decimal GDB;
    public decimal MMP;
    public decimal MSV;
    public decimal MDB;
    public decimal IMP;
    public decimal ISV;
    public decimal IDB;
    /// <summary>
    /// All three premium fields read the same "MP" value at the index. Each becomes 0 at or after
    /// its own lapse index. The surrender value and death benefit fields are read regardless of
    /// lapse.
    /// </summary>
    public SummaryItem(string label, int index, Packet data, int g_lapse, int m_lapse, int i_lapse)
    {
      this.label=label;
      GMP=index<g_lapse ? data.GetDecimal("MP",index) : 0;
      GSV=data.GetDecimal("GSV",index);
      GDB=data.GetDecimal("GDB",index);
      MMP=index<m_lapse ? data.GetDecimal("MP",index) : 0;
      MSV=data.GetDecimal("MSV",index);
      MDB=data.GetDecimal("MDB",index);
      IMP=index<i_lapse ? data.GetDecimal("MP",index) : 0;
      ISV=data.GetDecimal("ISV",index);
      IDB=data.GetDecimal("IDB",index);
    }
  }


}

}

/*
 * Implements one product module as a subclass of Library.External. DoModule is driven by an action
 * string and reads and writes string values in the shared DataBank packet, along with its nested
 * DataPerson, DataIn, DataOut and DataProduct packets. Setup fills display text and example growth
 * tables, then loads guideline rates. MorePrem, Skip and Next set small flags, and CalcSavings
 * projects a taxed lump sum over 15 years. CalcMAX and AnyAction load the product profile from the
 * resource file under RPath, solve for a face amount through Library.ProdCalcLoad, run guidelines
 * and values, and then replace DataIn with the resulting proposal. Next and CalcMAX both write the
 * N25 to N50 keys, so a later CalcMAX can set a flag that Next left at its default.
 */
using System;
using Library;

namespace UL_Eighth_Wonder
{
    public class UL_Eighth_Wonder : Library.External
    {

        /// <summary>
        /// Fills the inherited VNum, Comment and RPath fields from the assembly attributes. RPath
        /// matters most, because every profile load in DoModule builds its resource path from it.
        /// </summary>
        public UL_Eighth_Wonder()
        {
            //=========================== Get Version Info   ====================================
            Library.AssemblyInfo ainfo = new Library.AssemblyInfo();
            // VNum gets the assembly version here, but the assignment at the end of the
            // constructor replaces it, so the module always reports "1".
            this.VNum = ainfo.Version.ToString();
            this.Comment = ainfo.Description;
            this.RPath = ainfo.RPath;
            //
            this.VNum = "1";
        }

        /// <summary>
        /// Dispatches on Action to one calculation. Each case reads its inputs from DataBank or its
        /// child packets and writes formatted strings back into DataBank. Any action not listed
        /// falls to the default case, which throws an Exception naming the action.
        /// </summary>
        public override void DoModule(Library.Packet DataBank, string Action)
        {
            // These locals are shared by all the cases. Each case assigns the ones it uses before
            // reading them, so no value carries from one call to the next.
            decimal Para;
            Library.Packet Incoming;
            decimal Prem;
            decimal LSum;
            string GRN;
            Library.Packet PPerson;
            int CAge;
            Library.Packet DataIn;
            Library.Packet DataOut;
            Library.Packet DataProduct;
            decimal[] V2 ;
            decimal[] V3;
            decimal[] V4;
            int l;
            int class1;
            //
            Library.ProdProfile oProfileCalc;
            string ProductPath;
            Library.ResFile RF;
            Library.ResFileDir RFD;
            string fn;
            Library.ResLoad RL;
            string ProductIndex ;
            //
            decimal GRate ;
            decimal IRate;
            decimal BRBRate;
            decimal BRBYears;
            //

            decimal Lump;
            decimal iRate;
            decimal Int;
            decimal Net;
            decimal Net1;
            int n;
            decimal PreNet;
            decimal NowBeg;
            decimal NowTax;
            decimal Ytax;
            decimal Yint;
            decimal netbileave;
            //
            Library.Packet DataPerson;
            Library.Packet Proposal;
            Library.Packet DataOutput;
            //

            string MyText;
            decimal MyNum;
            Library.Packet DataProducta;
            Library.Packet DataPersona;
            Library.Packet DataIna;
            int inum;
            int mode;
            int[] mfac;
            decimal MP;
            int jnum;
            int knum;
            Library.Packet Contract;
            Library.PopupMeter PopM;
            decimal Face;
            Library.Packet Guidelines;
            // For a year column y (5, 10, ..., 50) in CalcMAX, rY holds total premium paid by year
            // y, dbrY the IDB value, ibgY the GSV or GAV value and ibaY the ISV or IAV value, each
            // read at age AgeStart + y - 1.
            decimal r5;
            decimal dbr5;
            decimal ibg5;
            decimal iba5;
            decimal r10;
            decimal dbr10;
            decimal ibg10 ;
            decimal iba10;
            decimal r;
            decimal r15;
            decimal dbr15;
            decimal ibg15;
            decimal iba15;
            double numyrs;
            decimal r20;
            decimal dbr20;
            decimal ibg20;
            decimal iba20;
            decimal r25;
            decimal dbr25 ;
            decimal ibg25;
            decimal iba25;
            decimal r30;
            decimal dbr30;
            decimal ibg30;
            decimal iba30;
            decimal r35;
            decimal dbr35;
            decimal ibg35;
            decimal iba35;
            decimal r40;
            decimal dbr40;
            decimal ibg40;
            decimal iba40;
            decimal r45;
            decimal dbr45 ;
            decimal ibg45;
            decimal iba45;
            decimal r50;
            decimal dbr50;
            decimal ibg50;
            decimal iba50;
            //
            switch (Action)
            {
                // Turns the periodic premium into an annual amount and sets X to "2" when either
                // the annual premium or the annual premium plus the lump sum reaches a threshold,
                // otherwise to "0".
                case "MorePrem":

                    Incoming = DataBank.GetPacket("DataIn");
                    Para = Library.TextForm.GetDecimal(DataBank.GetString("PeriodicPremium"));
                    Prem = Para;
                    LSum = LSum = Library.TextForm.GetDecimal(DataBank.GetString("LumpSum"));
                    // ModePrem 1, 2 and 3 scale the premium by 2, 4 and 12 payments a year.
                    // ModePrem 0, or any other value, leaves it unscaled.
                    if (Incoming.GetInt32("ModePrem") == 1)
                    {
                        Prem = (Decimal)(Para * 2);
                    }
                    else
                    {
                        if (Incoming.GetInt32("ModePrem") == 2)
                        {
                            Prem = (Decimal)(Para * 4);
                        }
                        else
                        {
                            if (Incoming.GetInt32("ModePrem") == 3)
                            {
                                Prem = (Decimal)(Para * 12);
                            }

                        }
                    }

                    GRN = string.Empty;

                    // Example: a monthly premium of 90 gives 1080, which is below 1200. With a
                    // lump sum of 4000 the total is 5080, which is at least 5000, so X becomes
                    // "2". With a lump sum of 3000 the total is 4080 and X is "0".
                    if (Prem >= (decimal)1200)
                    {
                        GRN = "2";
                    }
                    else
                    {
                        if (LSum + Prem >= (decimal)5000)
                        {
                            GRN = "2";
                        }
                        else
                        {
                            GRN = "0";
                        }
                    }
                    DataBank["X"] = GRN; 
                    return;
                // Writes Skip only when chkJump is exactly 1. Otherwise Skip keeps whatever value
                // Setup or an earlier call left in it.
                case "Skip":

                    if (DataBank.GetInt32("chkJump") == 1)
                      {
                        DataBank["Skip"] = "Calc"; 
                    }
 
                    return;

                // Resets N25 to N50 to the defaults "9" to "14", then marks at most one of them
                // "15" according to ClientAge.
                case "Next":


                    PPerson = DataBank.GetPacket("DataPerson");

                    DataBank["N25"] = "9";
                    DataBank["N30"] = "10";
                    DataBank["N35"] = "11";
                    DataBank["N40"] = "12";
                    DataBank["N45"] = "13";
                    DataBank["N50"] = "14";
                    CAge = PPerson.GetInt32("ClientAge"); 
                    // The age bands mirror the start-age cutoffs CalcMAX uses for its 25- to
                    // 50-year columns (76, 71, 66, 61, 56, 51). Example: age 72 fails the first
                    // test and passes CAge > 70, so only N30 becomes "15". At age 50 or younger
                    // all six keep their defaults.
                    if (CAge > 75)
                       {
                           DataBank["N25"] = "15"; 
                    }
                    else
                      {
                           if (CAge > 70)
                              {
                                   DataBank["N30"] = "15";    
                           }
                           else
                              {
                                  if (CAge > 65)
                                     {
                                        DataBank["N35"] = "15"; 
                                 }
                                 else
                                     {                            
  
                                        if (CAge > 60)
                                           {
                                                DataBank["N40"] = "15"; 
                                       }
                                       else
                                           {
                                              if (CAge > 55)
                                                 {
                                                     DataBank["N45"] = "15";
                                            }
                                            else
                                               {
                                                if (CAge > 50)
                                                 {
                                                     DataBank["N50"] = "15";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                      return;

               // Prepares proposal display text: default inputs, three example growth tables,
               // client and product labels, the premium mode, and the guideline rates from a
               // "Guidelines" run of the product calculator.
               case "Setup":



                    DataPerson = DataBank.GetPacket("DataPerson");
                    DataIn = DataBank.GetPacket("DataIn");
                    DataOut = DataBank.GetPacket("DataOut");
                    DataProduct = DataBank.GetPacket("DataProduct");
                    // These defaults are written on every Setup call, so they overwrite any values
                    // a user entered before it.
                    DataBank["Skip"] = "1"; 
                    DataBank["LumpSum"] = "0";
                    DataBank["LumpSum2"] = "$100";
                    DataBank["LumpSum3"] = "$100";
                    DataBank["LumpSum4"] = "$100";
                    DataBank["iRate2"] = "2%";
                    DataBank["iRate3"] = "3%";
                    DataBank["iRate4"] = "4%";
                    DataBank["TB"] = "25%";
                    // V2, V3 and V4 grow 100 by 2%, 3% and 4% a year for years 1 to 50. The arrays
                    // hold 60 entries, but only indexes 0 to 50 are filled.
                    V2 = new decimal[60];
                       V3 = new decimal[60];
                       V4 = new decimal[60];
                       V2[0] = (decimal)(100);
                       V3[0] = (decimal)(100);
                       V4[0] = (decimal)(100);

                    // V2_ and V4_ hold the gain over the starting 100, while V3_ holds the full
                    // balance. Example for year 1: V2_1 is $2.00, V3_1 is $103.00 and V4_1 is
                    // $4.00.
                    for (l = 1; l < 51; l++)
                    {
                        V2[l] = (V2[l - 1] * (decimal)(1.020));
                        DataBank["V2_" + l.ToString()] = Library.TextForm.SetDollar((V2[l] - V2[0]),2);
                        V3[l] = (V3[l - 1] * (decimal)(1.030));
                        DataBank["V3_" + l.ToString()] = Library.TextForm.SetDollar((V3[l]),2);
                        V4[l] = (V4[l - 1] * (decimal)(1.040));
                        DataBank["V4_" + l.ToString()] = Library.TextForm.SetDollar((V4[l] - V4[0]),2);
                    }
                        // Gains between years 40 and 50 for each rate. Example: for 3%, 100 ×
                        // 1.03^50 ≈ 438.39 minus 100 × 1.03^40 ≈ 326.20 gives about $112.19.
                        DataBank["DV350"] = Library.TextForm.SetDollar((V3[50] - V3[40]),2);
                        DataBank["DV250"] = Library.TextForm.SetDollar((V2[50] - V2[40]),2);
                        DataBank["DV450"] = Library.TextForm.SetDollar((V4[50] - V4[40]),2);
 
                        // Gap between the 4% and 2% tables at each decade. Example: year 10 gives
                        // 148.02 − 121.90 ≈ $26.12.
                        DataBank["DV4V210"] = Library.TextForm.SetDollar((V4[10] - V2[10]),2);
                        DataBank["DV4V220"] = Library.TextForm.SetDollar((V4[20] - V2[20]),2);
                        DataBank["DV4V230"] = Library.TextForm.SetDollar((V4[30] - V2[30]),2);
                        DataBank["DV4V240"] = Library.TextForm.SetDollar((V4[40] - V2[40]),2);
                        DataBank["DV4V250"] = Library.TextForm.SetDollar((V4[50] - V2[50]),2);

                        DataBank["DateToday"] = DataIn.GetDateTime("DateProposal").ToLongDateString().ToUpper();
       
                        DataBank["AgentNameFull"] = DataPerson.GetString("AgentName").ToUpper();
                        DataBank["ClientNameFull"] = DataPerson.GetString("ClientName").ToUpper();
                       DataBank["CFirst"] = DataPerson.GetString("ClientNameFirst").ToUpper();
                        // ClientSex 0 is shown as MALE, and any other value as FEMALE.
                        if (System.Convert.ToInt32(DataPerson.GetInt32("ClientSex")) == 0)
                           {
                              DataBank["CSex"] = "MALE"; 
                        }
                       else
                           {
                              DataBank["CSex"] = "FEMALE";

                       }
                        DataBank["AA"] = DataPerson.GetInt32("ClientAge").ToString();

                        class1 = DataIn.GetInt32("Class");
                       
                        // Class 0 and 1 map to the two standard labels, and every other value maps
                        // to NONSMOKER PREFERRED.
                        if (class1 == 0)
                            {
                                DataBank["Class"] = "SMOKER STANDARD";
                            }
                        else
                            {
                                if (class1 == 1)
                                   {
                                       DataBank["Class"] = "NONSMOKER STANDARD";
                            }
                            else
                                   {
                                       DataBank["Class"] = "NONSMOKER PREFERRED"; 
                                }
                            }

                        DataBank["Product"] = DataProduct.GetString("ProductName").ToUpper();

                        // ProductClass is checked first. When it is not UL and ProductType is not
                        // TERM, ProductType is not written at all and keeps any earlier value.
                        if (DataProduct.GetString("ProductClass").ToUpper() == "UL")
                            {
                                DataBank["ProductType"] = "UNIVERSAL LIFE";
                            }
                        else
                            {                               
                                if (DataProduct.GetString("ProductType").ToUpper() == "TERM")
                                    {
                                        DataBank["ProductType"] = "TERM LIFE INSURANCE";
                            }
                        }

                        // Also seeds PeriodicPremium for the mode: 5000 annual, 2500 semiannual,
                        // 1000 quarterly and 500 monthly. A ModePrem outside 0 to 3 leaves both
                        // keys unchanged.
                        if (DataIn.GetInt32("ModePrem") == 0)
                            {
                                DataBank["PremiumMode"] = "ANNUAL";
                                DataBank["PeriodicPremium"] = "5000";
                            }
                        else
                            {
                                if (DataIn.GetInt32("ModePrem") == 1)
                                    {
                                        DataBank["PremiumMode"] = "SEMIANNUAL";
                                        DataBank["PeriodicPremium"] = "2500";
                            }
                            else
                                {
                                    if (DataIn.GetInt32("ModePrem") == 2)
                                        {
                                            DataBank["PremiumMode"] = "QUARTERLY";
                                            DataBank["PeriodicPremium"] = "1000";
                                }
                                else
                                    {
                                        if (DataIn.GetInt32("ModePrem") == 3)
                                           {
                                              DataBank["PremiumMode"] = "MONTHLY";
                                              DataBank["PeriodicPremium"] = "500";
                                    }
                                }
                            }
                        }

//  ********   Start GUIDELINE load for check of product ***********************
                oProfileCalc = new Library.ProdProfile();
                // Reads the directory of the Product_UL.NETRes resource file under RPath. Every
                // entry whose upper-cased name starts with "_" and ends with ".XML" is merged into
                // the profile under "Profile". The same loading steps are repeated in CalcMAX and
                // AnyAction.
                ProductPath = string.Concat(RPath, @"Product_UL.NETRes");
                RF = new ResFile();
                RFD = RF.GetDir(ProductPath);
                foreach (Library.ResFileDirEntry DirEntry in RFD.Directory)
                {
                    fn = DirEntry.Name.ToUpper();
                    if (fn.StartsWith("_") && fn.EndsWith(".XML"))
                    {
                        RL = new Library.ResLoad();
                        oProfileCalc.MarkupIn(RL.LoadString(ProductPath + "|" + fn), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString("ProductIndex");

                // The profile root must be set to this product's index before ObjCalc is read, so
                // that the calculator name and its data come from the selected product.
                oProfileCalc.Root = "Product(" + ProductIndex + ")";
                // Runs the "Guidelines" action of the calculator named by ObjCalc. Its outputs
                // land in DataOut, which is where the four rates below are read from.
                Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPerson, DataIn, DataOut, "Guidelines");
                GRate = DataOut.GetDecimal("GRate");
                IRate = DataOut.GetDecimal("IRate");
                BRBRate = DataOut.GetDecimal("BRBRate");
                // The stored BRBYear is reduced by one before it is turned into a word. Example:
                // BRBYear 4 gives BRBYears 3, which is shown as "THREE".
                BRBYears = (decimal)(DataOut.GetInt32("BRBYear") - 1);

                DataBank["GRate"] = Library.TextForm.SetPercent((decimal)(GRate), 2);
                DataBank["CRate"] = Library.TextForm.SetPercent((decimal)(IRate), 3);
                // BRRate shows the sum of IRate and BRBRate, to three decimals like CRate.
                DataBank["BRRate"] = Library.TextForm.SetPercent((decimal)((IRate + BRBRate)), 3);

                 // Only 1 to 5 have words. Any other count leaves BRBYear unwritten.
                 if (BRBYears == 1)
                     {
                        DataBank["BRBYear"] = "ONE";
                     }
                 else
                    {
                       if (BRBYears == 2)
                          {
                             DataBank["BRBYear"] = "TWO";
                       }
                       else
                          {
                             if (BRBYears == 3)
                             {
                                  DataBank["BRBYear"] = "THREE";
                             }
                             else
                                 {
                                    if (BRBYears == 4)
                                    {
                                        DataBank["BRBYear"] = "FOUR";
                                    }
                                    else
                                        {
                                            if (BRBYears == 5)
                                            {
                                                DataBank["BRBYear"] = "FIVE";
                                    }
                                }
                             }
                         }
                    }
 
                break;

            // Projects a lump sum that is taxed each year on its interest, and reports the
            // first-year and 15th-year figures plus the after-tax rate.
            case "CalcSavings":


                    LSum = Library.TextForm.GetDecimal(DataBank.GetString("LumpSum"));
                    // The lump sum has a floor of 5000, so an empty or smaller entry is projected
                    // as 5000. Lump1 shows the raised amount.
                    if (LSum < (Decimal)5000)
                        {
                            LSum = (Decimal)(5000);
                        }
                       
                    Lump = LSum;
                    // iRate and TB are entered as percentages and converted to fractions. Example:
                    // "4" and "25" become 0.04 and 0.25.
                    iRate = Library.TextForm.GetDecimal(DataBank.GetString("iRate")) * (decimal)(.01);
                    Para = Library.TextForm.GetDecimal(DataBank.GetString("TB")) * (decimal)(.01);
                    // Int is the balance after one year: Lump × (1 + i) − Lump × i × t. Example:
                    // 5000 at 4% with 25% tax gives 5000 × 1.04 − 50 = 5150, which is displayed as
                    // the DataBank key "Net1". Net is the after-tax rate i × (1 − t), here 0.03.
                    Int = (decimal)(Lump * (decimal)(1 + iRate) - (Lump * iRate * Para));
                    Net = (decimal)(iRate * (1 - Para));
                    n = 0;
                    Net1 = Lump;
                    PreNet = 0;
                    NowBeg = 0;
                    NowTax = 0;
                    // The loop runs 15 times, once per year. At the end, PreNet holds the start of
                    // the 15th year, and Net1, NowBeg and NowTax hold that year's closing balance,
                    // interest and tax. With 5000 at a 3% net rate, Net1 is about 5000 × 1.03^15,
                    // which is about 7790.
                    do
                    {
                        PreNet = Net1;
                        NowBeg = Net1 * iRate;
                        NowTax = NowBeg * Para;
                        Net1 = (decimal)(PreNet + NowBeg - NowTax);
                        n = n + 1;
                    }
                    while (n < 15);
                    Ytax = NowTax;
                    Yint = NowBeg;
                    netbileave = Net1;
                    DataBank["Lump1"] = Library.TextForm.SetDollar(LSum, 0);
                    // The first-year interest and tax are recomputed from Lump rather than taken
                    // from the loop. In the example they are 200 and 50.
                    DataBank["Int1"] = Library.TextForm.SetReal(Lump * iRate, 0);
                    DataBank["Tax1"] = Library.TextForm.SetReal(Lump * iRate * Para, 0);
                    DataBank["Net1"] = Library.TextForm.SetDollar(Int, 0);
                    DataBank["Int15"] = Library.TextForm.SetReal(Yint, 0);
                    DataBank["Tax15"] = Library.TextForm.SetReal(Ytax, 0);
                    // Net14 is the balance at the start of year 15, and Net15 is the closing
                    // balance after the 15th year.
                    DataBank["Net14"] = Library.TextForm.SetDollar(PreNet, 0);
                    DataBank["Net15"] = Library.TextForm.SetDollar(netbileave, 0);
                    // Net is a fraction, so it is scaled by 100 before formatting, as the rates in
                    // CalcMAX are. In the example, 0.03 is shown as 3.00%.
                    DataBank["AT"] = Library.TextForm.SetPercent((Net) * 100, 2);

                    return; 

                // Solves for a face amount from the entered premium and lump sum, runs guidelines
                // and values for that face, fills the year columns, and finally replaces DataIn
                // with the solved proposal.
                case "CalcMAX":



            DataProducta = DataBank.GetPacket("DataProduct");
            DataPersona = DataBank.GetPacket("DataPerson");
            DataIna = DataBank.GetPacket("DataIn");
            // Proposal starts as a copy of DataIn, and all changes go into it. DataIn itself is
            // only replaced at the end, after every calculator call has returned.
            DataOutput = new Library.Packet();
            Proposal = new Library.Packet();
            Proposal.Import(DataIna);

            oProfileCalc = new Library.ProdProfile();
            ProductPath = string.Concat(RPath, @"Product_UL.NETRes");
            RF = new ResFile();
            RFD = RF.GetDir(ProductPath);
            foreach (Library.ResFileDirEntry DirEntry in RFD.Directory)
            {
                fn = DirEntry.Name.ToUpper();
                if (fn.StartsWith("_") && fn.EndsWith(".XML"))
                {
                    RL = new Library.ResLoad();
                    oProfileCalc.MarkupIn(RL.LoadString(ProductPath + "|" + fn), "Profile");
                }
            }
            ProductIndex = DataProducta.GetString("ProductIndex");
            oProfileCalc.Root = "Product(" + ProductIndex + ")";

            mode = DataIna.GetInt32("ModePrem");

            // mfac maps ModePrem 0 to 3 to 1, 2, 4 and 12 payments a year. ModePrem is used as an
            // array index, so it must be within 0 to 3 here.
            mfac = new int[4] { 1, 2, 4, 12 };
            Para = Library.TextForm.GetDecimal(DataBank.GetString("LumpSum"));
            Prem = Library.TextForm.GetDecimal(DataBank.GetString("PeriodicPremium"));
            // MP is the annual premium. Example: a monthly Prem of 500 gives MP 6000.
            MP = (decimal)(Prem * mfac[mode]);
            DataBank["MPrem"] = Library.TextForm.SetDollar((Prem), 2);
            DataBank["LPrem"] = Library.TextForm.SetDollar((Para), 0);

            // AgeStart is inclusive and AgeStop exclusive in every per-age loop below, so ages
            // from AgeStart to AgeStop − 1 are written.
            inum = DataIna.GetInt32("AgeStart");
            jnum = DataIna.GetInt32("AgeStop");
            // Clears the four Has flags on the proposal and drops the AIR array, if any, before
            // the solve.
            Proposal["HasW"] = false;
            Proposal["HasADB"] = false;
            Proposal["HasCR"] = false;
            Proposal["HasTR"] = false;

            if (Proposal.TestArray("AIR"))
            {
                Proposal.DropArray("AIR");
            }

            Proposal["Premium"] = Para;


            // Every age in the range gets the same periodic premium and an MW of zero.
            for (knum = inum; knum < jnum; knum++)
            {
                    Proposal["MP", knum] = Prem;
                    Proposal["MW", knum] = (decimal)0;
            }

    // The progress meter is attached to whichever form is active. The finally block below turns it
    // off even when a solve throws.
    PopM = new Library.PopupMeter(System.Windows.Forms.Form.ActiveForm);

            // A start age above 50 sets AllowMEC and DBO 1 for every age. Otherwise AllowMEC is
            // false and DBO is 2.
            if (inum > 50)
            {
                Proposal["AllowMEC"] = true;
                for (knum = inum; knum < jnum; knum++)
                {
                    Proposal["DBO", knum] = 1;
                }
             }
             else
             {
                 Proposal["AllowMEC"] = false;
                 for (knum = inum; knum < jnum; knum++)
                 {
                     Proposal["DBO", knum] = 2;
                 }
           }

            Proposal["ComplyMode"] = "1";
            try
            {
            // Chooses the solve. With premium only, Find is the annual premium and
            // AmountFromMaxLevel runs. With a lump sum, an annual premium under 100 and a start
            // age of 50 or less, Find is the lump sum and AmountFromTAMRA runs. Everything else
            // runs GuidelineFind without setting Find here.
            if ((Prem > System.Convert.ToDecimal(0)) && (Para == System.Convert.ToDecimal(0)))
               {
                  Proposal["Find"] = MP;
                 Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPersona, Proposal, DataOutput,
                    "AmountFromMaxLevel", new Library.CallbackProdCalcProgress(PopM.CallbackProgress));
             }
            else
               {
                  if ((Para > System.Convert.ToDecimal(0)) && (MP < System.Convert.ToDecimal(100)) && (inum < 51))
                    {
                       Proposal["Find"] = Para;
                       Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPersona, Proposal, DataOutput,
                       "AmountFromTAMRA", new Library.CallbackProdCalcProgress(PopM.CallbackProgress));
                   }
               else
                   {
                      Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPersona, Proposal, DataOutput,
                      "GuidelineFind", new Library.CallbackProdCalcProgress(PopM.CallbackProgress));
                   }
              }
            }
            finally
            {
                PopM.MeterOff();
            }
            // Takes the solved DBA at the start age, drops the part below 1000 and adds 1000.
            // Example: 123456.78 gives 123, which becomes 124000. An exact 50000 gives 51000.
            Face = (decimal)(((int)(DataOutput.GetDecimal("DBA", inum) / 1000) + 1) * 1000);
// wingen for old ul 
            if (Face == 101000)
               {
                   Face = (decimal)(100000);
               }
            else
               {
                   if (Face == 11000)
                      {
                         Face = (decimal)(10000);
                      }
                  }
            // The rounded face replaces the solved DBA at every age, and the guideline and value
            // runs below use it.
            for (knum = inum; knum < jnum; knum++)
                {
                    Proposal["DBA", knum] = Face;
                }

            DataBank["FaceAmount1"] = Library.TextForm.SetDollar((Face), 0);

             // Guidelines must run before Values. Its output is copied into a separate packet and
             // attached to the proposal as "Guidelines", so the Values run receives them with the
             // proposal. Values then writes its per-age arrays into DataOutput.
             Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPersona, Proposal, DataOutput, "Guidelines");

             Guidelines = new Library.Packet();
             Guidelines.Import(DataOutput);
             
             Proposal["Guidelines"] = Guidelines;

             Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPersona, Proposal, DataOutput, "Values");


            // Total premium paid by year 5 is MP × 5 plus the lump sum. Example: MP 6000 and a
            // lump sum of 0 give 30000. Index inum + 5 − 1 is the age in the fifth policy year.
            r5 = (MP * 5) + Para; 
            
            dbr5 = (decimal)DataOutput.GetDecimal("IDB", (inum + 5 - 1));
            ibg5 = DataOutput.GetDecimal("GSV",(inum + 5 - 1));
            iba5 = DataOutput.GetDecimal("ISV",(inum + 5 - 1));
          
              DataBank["PD5"] = Library.TextForm.SetDollar((r5), 0);
              DataBank["DB5"] = Library.TextForm.SetDollar((dbr5), 0);
              DataBank["GCV5"] = Library.TextForm.SetDollar((ibg5), 0);
              DataBank["CCV5"] = Library.TextForm.SetDollar((iba5), 0);

//
             r10 = (MP * 10) + Para;	
             dbr10 = (decimal)DataOutput.GetDecimal("IDB",(inum + 10 - 1));
             ibg10 = DataOutput.GetDecimal("GSV",(inum + 10 - 1));
             iba10 = DataOutput.GetDecimal("ISV",(inum + 10 - 1));


                            // The payment count for 10 years is 10 × payments per year, 120 when
                            // monthly. The result of Library.Financial.I is multiplied by payments
                            // per year and by 100 before formatting. Example: 0.005 monthly gives
                            // 0.005 × 12 × 100 = 6, shown as 6.00%.
                            numyrs = 10 * mfac[mode];
                            r = (decimal)Library.Financial.I((double)iba10, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;

                            // A rate of zero or below is shown as "0.00%" instead of the computed
                            // value.
                            if (r > (decimal)(0))
                              {
                                   DataBank["i10"] = Library.TextForm.SetPercent(r, 2);
                              }
                              else
                               {
                                   DataBank["i10"] = "0.00%";
                              }

                DataBank["PD10"] = Library.TextForm.SetDollar((r10),0);
                DataBank["DB10"] = Library.TextForm.SetDollar((dbr10),0);
                DataBank["GCV10"] = Library.TextForm.SetDollar((ibg10),0);
                DataBank["CCV10"] = Library.TextForm.SetDollar((iba10),0);

                r15 = (MP * 15) + Para;
                dbr15 = (decimal)DataOutput.GetDecimal("IDB",(inum + 15 - 1));
                ibg15 = DataOutput.GetDecimal("GSV",(inum + 15 - 1));
                iba15 = DataOutput.GetDecimal("ISV",(inum + 15 - 1));

                numyrs = 15 * mfac[mode];
                //
                r = (decimal)Library.Financial.I((double)iba15, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;
                DataBank["PD15"] = Library.TextForm.SetDollar((r15),0);
                DataBank["DB15"] = Library.TextForm.SetDollar((dbr15),0);
                if (r > 0)
                {
                    DataBank["i15"] = Library.TextForm.SetPercent(r, 2);
                }
                else
                {
                    DataBank["i15"] = "0.00%";
                }
                DataBank["GCV15"] = Library.TextForm.SetDollar((ibg15),0);
                DataBank["CCV15"] = Library.TextForm.SetDollar((iba15),0);

//
                r20 = (MP * 20) + Para;	
                dbr20 = (decimal)DataOutput.GetDecimal("IDB",(inum + 20 - 1));
                // From year 20 on, the columns read GAV and IAV, where the 5- to 15-year columns
                // read GSV and ISV.
                ibg20 = DataOutput.GetDecimal("GAV",(inum + 20 - 1));
                iba20 = DataOutput.GetDecimal("IAV",(inum + 20 - 1));

                numyrs = 20 * mfac[mode];
                //
                r = (decimal)Library.Financial.I((double)iba20, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;

                if (r > 0)
                    {
                        DataBank["i20"] = Library.TextForm.SetPercent(r, 2);
                    }
                    else
                    {
                        DataBank["i20"] = "0.00%";
                    }

                DataBank["PD20"] = Library.TextForm.SetDollar((r20),0);
                DataBank["DB20"] = Library.TextForm.SetDollar((dbr20),0);
                DataBank["GCV20"] = Library.TextForm.SetDollar((ibg20),0);
                DataBank["CCV20"] = Library.TextForm.SetDollar((iba20),0);
                // GCVLY, CCVLY and LastYr track the last column written. Each later column that
                // passes its age test overwrites them.
                DataBank["GCVLY"] = Library.TextForm.SetDollar((ibg20),0);
                DataBank["CCVLY"] = Library.TextForm.SetDollar((iba20),0);
                DataBank["LastYr"] = "20";

                r25 = (MP * 25) + Para;
                dbr25 = (decimal)DataOutput.GetDecimal("IDB", (inum + 25 - 1));
                ibg25 = DataOutput.GetDecimal("GAV",(inum + 25 - 1));
                iba25 = DataOutput.GetDecimal("IAV",(inum + 25 - 1));

                numyrs = 25 * mfac[mode];
                //
                r = (decimal)Library.Financial.I((double)iba25, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;

                // The 25-year column is shown only for start ages below 76, so start age plus 25
                // stays at most 100. The values are read before this test either way.
                if (inum < 76)
                    {
                    DataBank["PD25"] = Library.TextForm.SetDollar((r25), 0);
                    DataBank["DB25"] = Library.TextForm.SetDollar((dbr25), 0);
                        if (r > 0)
                        {
                            DataBank["i25"] = Library.TextForm.SetPercent(r, 2);
                        }
                        else
                        {
                            DataBank["i25"] = "0.00%";
                        }
                    DataBank["GCV25"] = Library.TextForm.SetDollar((ibg25), 0);
                    DataBank["CCV25"] = Library.TextForm.SetDollar((iba25), 0);
                    DataBank["GCVLY"] = Library.TextForm.SetDollar((ibg25), 0);
                    DataBank["CCVLY"] = Library.TextForm.SetDollar((iba25), 0);
                    DataBank["LastYr"] = "25";
                        // Sets N25 to "15" when IAV at year 25 falls below the year-20 value or is
                        // zero. This overrides the default that Next wrote.
                        if ((iba25 < iba20) || (iba25 == 0)) //  debug for old ul
                        {
                            DataBank["N25"] = "15";
                        }
                 }

////
               r30 = (MP * 30) + Para;
               dbr30 = (decimal)DataOutput.GetDecimal("IDB",(inum + 30 - 1));
               ibg30= DataOutput.GetDecimal("GAV",(inum + 30 - 1));
               iba30 = DataOutput.GetDecimal("IAV",(inum + 30 - 1));

               numyrs = 30 * mfac[mode];
               r = (decimal)Library.Financial.I((double)iba30, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;

               // Same pattern for 30 years with a start-age cutoff of 71. Example: start age 70
               // shows the 25 and 30 columns, fails the 35 test, and ends with LastYr "30".
               if (inum < 71)
                   {
                    DataBank["PD30"] = Library.TextForm.SetDollar((r30), 0);
                    DataBank["DB30"] = Library.TextForm.SetDollar((dbr30), 0);
                       if (r > 0)
                       {
                           DataBank["i30"] = Library.TextForm.SetPercent(r, 2);
                       }
                       else
                       {
                           DataBank["i30"] = "0.00%";
                       }
                    DataBank["GCV30"] = Library.TextForm.SetDollar((ibg30), 0);
                    DataBank["CCV30"] = Library.TextForm.SetDollar((iba30), 0);
                    DataBank["GCVLY"] = Library.TextForm.SetDollar((ibg30), 0);
                    DataBank["CCVLY"] = Library.TextForm.SetDollar((iba30), 0);
                    DataBank["LastYr"] = "30";
                       // N30 is flagged when IAV drops from the 25-year value or is zero.
                       if ((iba30 < iba25) || (iba30 == 0))
                       {
                           DataBank["N30"] = "15";
                       }
                  }
//
                   r35 = (MP * 35) + Para;
                   dbr35 = (decimal)DataOutput.GetDecimal("IDB",(inum + 35 - 1));
                   ibg35 = DataOutput.GetDecimal("GAV",(inum + 35 - 1));
                   iba35 = DataOutput.GetDecimal("IAV",(inum + 35 - 1));

                   numyrs = 35 * mfac[mode];
                   //
                   r = (decimal)Library.Financial.I((double)iba35, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;

                   // Start-age cutoff of 66 for the 35-year column.
                   if (inum < 66)
                    {
                    DataBank["PD35"] = Library.TextForm.SetDollar((r35), 0);
                    DataBank["DB35"] = Library.TextForm.SetDollar((dbr35), 0);
                       if (r > 0)
                       {
                           DataBank["i35"] = Library.TextForm.SetPercent(r, 2);
                       }
                       else
                       {
                           DataBank["i35"] = "0.00%";
                       }
                    DataBank["GCV35"] = Library.TextForm.SetDollar((ibg35), 0);
                    DataBank["CCV35"] = Library.TextForm.SetDollar((iba35), 0);
                    DataBank["GCVLY"] = Library.TextForm.SetDollar((ibg35), 0);
                    DataBank["CCVLY"] = Library.TextForm.SetDollar((iba35), 0);
                    DataBank["LastYr"] = "35";
                       if ((iba35 < iba30) || (iba35 == 0))
                       {
                           DataBank["N35"] = "15";
                       }
               }

//
                   r40 = (MP * 40) + Para;

                   dbr40 = (decimal)DataOutput.GetDecimal("IDB",(inum + 40 - 1));
                   ibg40 = (decimal)DataOutput.GetDecimal("GAV",(inum + 40 - 1));
                   iba40 = (decimal)DataOutput.GetDecimal("IAV",(inum + 40 - 1));

                   numyrs = 40 * mfac[mode];
                   //
                   r = (decimal)Library.Financial.I((double)iba40, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;

                   // Start-age cutoff of 61 for the 40-year column.
                   if (inum < 61)
                    {
                    DataBank["PD40"] = Library.TextForm.SetDollar((r40), 0);
                    DataBank["DB40"] = Library.TextForm.SetDollar((dbr40), 0);
                       if (r > 0)
                       {
                           DataBank["i40"] = Library.TextForm.SetPercent(r, 2);
                       }
                       else
                       {
                           DataBank["i40"] = "0.00%";
                       }
                    DataBank["GCV40"] = Library.TextForm.SetDollar((ibg40), 0);
                    DataBank["CCV40"] = Library.TextForm.SetDollar((iba40), 0);
                    DataBank["GCVLY"] = Library.TextForm.SetDollar((ibg40), 0);
                    DataBank["CCVLY"] = Library.TextForm.SetDollar((iba40), 0);
                    DataBank["LastYr"] = "40";
                       if ((iba40 < iba35) || (iba40 == 0))
                       {
                           DataBank["N40"] = "15";
                       }
                }

////
                   r45 = (MP * 45) + Para;

                   dbr45 = (decimal)DataOutput.GetDecimal("IDB",(inum + 45 - 1));
                   ibg45 = (decimal)DataOutput.GetDecimal("GAV",(inum + 45 - 1));
                   iba45 = (decimal)DataOutput.GetDecimal("IAV",(inum + 45 - 1));

                   numyrs = 45 * mfac[mode];
                   //
                   r = (decimal)Library.Financial.I((double)iba45, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;

                   // Start-age cutoff of 56 for the 45-year column.
                   if (inum < 56)
                    {
                    DataBank["PD45"] = Library.TextForm.SetDollar((r45), 0);
                    DataBank["DB45"] = Library.TextForm.SetDollar((dbr45), 0);
                       if (r > 0)
                       {
                           DataBank["i45"] = Library.TextForm.SetPercent(r, 2);
                       }
                       else
                       {
                           DataBank["i45"] = "0.00%";
                       }
                    DataBank["GCV45"] = Library.TextForm.SetDollar((ibg45), 0);
                    DataBank["CCV45"] = Library.TextForm.SetDollar((iba45), 0);
                    DataBank["GCVLY"] = Library.TextForm.SetDollar((ibg45), 0);
                    DataBank["CCVLY"] = Library.TextForm.SetDollar((iba45), 0);
                    DataBank["LastYr"] = "45";
                       if ((iba45 < iba40) || (iba45 == 0))
                       {
                           DataBank["N45"] = "15";
                       }
                }
//
                   r50 = (MP * 50) + Para;

                   dbr50 = (decimal)DataOutput.GetDecimal("IDB",(inum + 50 - 1));
                   ibg50 = (decimal)DataOutput.GetDecimal("GAV",(inum + 50 - 1));
                   iba50 = (decimal)DataOutput.GetDecimal("IAV",(inum + 50 - 1));

                   numyrs = 50 * mfac[mode];
                   //
                   r = (decimal)Library.Financial.I((double)iba50, (double)Para, (double)Prem, numyrs, false) * mfac[mode] * 100;

                   // Start-age cutoff of 51 for the 50-year column. Only start ages of 50 or less
                   // reach LastYr "50".
                   if (inum < 51)
                    {
                    DataBank["PD50"] = Library.TextForm.SetDollar((r50), 0);
                    DataBank["DB50"] = Library.TextForm.SetDollar((dbr50), 0);
                       if (r > 0)
                       {
                           DataBank["i50"] = Library.TextForm.SetPercent(r, 2);
                       }
                       else
                       {
                           DataBank["i50"] = "0.00%";
                       }
                    DataBank["GCV50"] = Library.TextForm.SetDollar((ibg50), 0);
                    DataBank["CCV50"] = Library.TextForm.SetDollar((iba50), 0);
                    DataBank["GCVLY"] = Library.TextForm.SetDollar((ibg50), 0);
                    DataBank["CCVLY"] = Library.TextForm.SetDollar((iba50), 0);
                    DataBank["LastYr"] = "50";
                       if ((iba50 < iba45) || (iba50 == 0))
                       {
                           DataBank["N50"] = "15";
                       }
                   }

          // DataIn is cleared and refilled from the proposal, so later actions see the face, DBO,
          // MP, MW and attached guidelines this run produced.
          DataIna.Reset();
          DataIna.Import(Proposal);
//


                
    break;

                // Formats MyNumber as MyText. It then solves a face amount for a fixed single
                // premium of 25000 with AmountFromMaxSingle, runs guidelines and values, and
                // replaces DataIn with the resulting proposal.
                case "AnyAction":   // MyButton - Dollar

                    MyNum = DataBank.GetDecimal("MyNumber"); 
                    MyText = Library.TextForm.SetDollar((MyNum),2);

                    DataBank["MyText"] = MyText;

            DataProducta = DataBank.GetPacket("DataProduct");
            DataPersona = DataBank.GetPacket("DataPerson");
            DataIna = DataBank.GetPacket("DataIn");

            inum = DataIna.GetInt32("AgeStart");
            jnum = DataIna.GetInt32("AgeStop");

            Contract = new Library.Packet();
            // The first name is overwritten on a copy of the person packet for this run.
            DataPersona = new Library.Packet();
            DataPersona.Import(DataBank.GetPacket("DataPerson"));
            DataPersona["ClientNameFirst"] = "John";

          // AllowMEC is forced true for this solve, whatever the start age is.
          Proposal = new Library.Packet();
          Proposal.Import(DataIna);
          Proposal["AllowMEC"] = true;

            oProfileCalc = new Library.ProdProfile();
            ProductPath = string.Concat(RPath, @"Product_UL.NETRes");
            RF = new ResFile();
            RFD = RF.GetDir(ProductPath);
            foreach (Library.ResFileDirEntry DirEntry in RFD.Directory)
            {
                fn = DirEntry.Name.ToUpper();
                if (fn.StartsWith("_") && fn.EndsWith(".XML"))
                {
                    RL = new Library.ResLoad();
                    oProfileCalc.MarkupIn(RL.LoadString(ProductPath + "|" + fn), "Profile");
                }
            }
            ProductIndex = DataProducta.GetString("ProductIndex");
            oProfileCalc.Root = "Product(" + ProductIndex + ")";

            Para = (Decimal)(25000); 
            Proposal["Find"] = Para;

            PopM = new Library.PopupMeter(System.Windows.Forms.Form.ActiveForm);
            try
            {
                Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPersona, Proposal, Contract,
                    "AmountFromMaxSingle", new Library.CallbackProdCalcProgress(PopM.CallbackProgress));
            }
            finally
            {
                PopM.MeterOff();
            }

            // Copies the solved DBA and DBO for each age from AgeStart up to AgeStop − 1 into the
            // proposal. Unlike CalcMAX, the face is not rounded.
            for (knum = inum; knum < jnum; knum++)
            {
                Proposal["DBA", knum] = Contract["DBA", knum];
                Proposal["DBO", knum] = Contract["DBO", knum];
            }

           // Guidelines run on the solved proposal and are attached under "Guidelines" before the
           // Values run, which writes into Contract.
           Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPersona, Proposal, Contract, "Guidelines");
          Contract.GetDecimal("MAP");
          Contract.GetDecimal("TAP");
          Guidelines = new Library.Packet();
          Guidelines.Import(Contract);
          Proposal["Guidelines"] = Guidelines;
                  Library.ProdCalcLoad.Invoke(RPath, oProfileCalc.GetString("ObjCalc"), oProfileCalc, DataPersona, Proposal, Contract, "Values");


                 Contract.GetDecimal("GRate");
                 Contract.GetDecimal("IRate");
                 Contract.GetDecimal("BRBRate");

           // As in CalcMAX, DataIn is replaced by the proposal, so the solved DBA and DBO per age
           // become the new input.
           DataIna.Reset();
           DataIna.Import(Proposal);

    break;

            // Any action name not handled above throws an Exception naming it, so callers must
            // pass one of the listed names exactly, including case.
            default: throw (new Exception("Unknown action \"" + Action + "\""));    }
        
         }
        
    }
}

/*
 * Works the pages of a life insurance plan design wizard: DoModule receives an action name and a
 * shared DataBank packet, and each action reads and writes named keys on that packet. Setup fills
 * display text and default inputs from the person, input and product packets. Branch and Verify
 * choose the next page by writing DataBank["Next"]. The calculating actions build trial input
 * packets and pass them to the product calculator through ProdCalcLoad.Invoke, using actions such
 * as GetInfo, Guidelines, Find and Values. The Exit_ actions clear DataIn and import the packet
 * chosen on the result page. Order matters: the Calc actions read keys that Setup wrote, and the
 * Exit_ actions read the Data_, DataMEC and DataREG packets that the Calc actions stored.
 */
namespace UL_Designer
{
    using System;
    using System.Linq;
    using System.Text;
    using Library;
    using System.Windows.Forms;
    /// <summary>
    /// Plug-in module derived from External. The constructor sets the inherited VNum, Comment and
    /// RPath. DoModule is the single entry point, and everything it computes goes back into the
    /// DataBank packet it is given.
    /// </summary>
    public class UL_Designer:External
    {
        /// <summary>
        /// Reads the assembly's description and resource path into the inherited fields. RPath is
        /// the folder from which every calculating action later loads Product_UL.NETRes and the
        /// calculator object.
        /// </summary>
        public UL_Designer ()
        {
            AssemblyInfo i;
            i = new AssemblyInfo ();
            VNum = i.Version.ToString ();
            Comment = i.Description;
            RPath = i.RPath;
            // This literal assignment runs after the assembly version is read, so VNum ends as "3"
            // and not as the version text.
            VNum = "3";
        }

        /// <summary>
        /// Dispatches on Action. Apart from RPath, nothing is kept in the instance between calls,
        /// so every piece of state a later action needs must be written into DataBank or into the
        /// packets stored in it. Any Action string not listed here throws.
        /// </summary>
        public override void DoModule (Packet DataBank, string Action)
        {
            int PlanOptions;
            Packet DataPerson, DataIn, DataOut, DataProduct;
            Packet DataHold, DataPlan, DataReg, Guide;
            Packet DataPlanB, DataPlanC, DataPlanD, DataPlanE, DataPlanF;
            ProdProfile ProfX, ProfS, ProfL;
            string RFile;
            ResFile MyResFile;
            ResFileDir MyDir;
            string s;
            ResLoad RL;
            PopupMeter Meter;
            string ProductIndex;
            string TRProductS, TRProductL;
            string FaceText;
            int AgeMin, AgeMax, TRAgeMin, TRAgeMax;
            int AgeIssue, AgeS, AgeE, Age;
            int ClassType;
            int Year;
            int Levelize;
            int wCnt, xAgeMax, ILapse, PayAge;
            int WAge, WYears;
            int TargetAge, TRYears, CVAge;
            int TargAge, ROPYears, ErrorCode;
            int i;
            decimal Rate1, Rate2, Rate3;
            decimal FaceAmount, Face, FaceReg, FaceMEC;
            decimal PremA, PremS, Premium, ModalPremium;
            decimal GAP, GMP, PAP, GSP;
            decimal dMP;
            decimal DBAMin, DBAMax;
            decimal Withdrawal, CV, TargetCV;
            decimal LumpSum, MinAmount;
            decimal Lump, Prem;
            decimal TermMult;
            decimal BaseFace, TermFaceS, TermFaceL;
            decimal FaceBase, FaceTerm;
            decimal PremFind, PremMin, PremGMP;
            decimal Lowest;
            decimal[] PremGuide, CashValue, TotalPaid;
            string[] PremText;
            // The cases fall into four groups. Navigation (Branch, Verify), initialisation
            // (Setup), solvers (the *Calc and WithdrawalPremium cases) and commit steps (Exit_*),
            // which copy a stored solution back into DataIn.
            switch (Action) {
            // Chooses the next wizard page from the PlanOptions radio value. Option 0 also decides
            // which of three lowest-premium result pages applies, based on the issue age.
            case "Branch":
                PlanOptions = DataBank.GetInt32 ("PlanOptions");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataBank.GetPacket ("DataIn");
                DataOut = DataBank.GetPacket ("DataOut");
                DataProduct = DataBank.GetPacket ("DataProduct");
                // The lowest-premium route needs the issue-age limits of the two term products, so
                // it builds the product profile here before choosing a page.
                if (PlanOptions == 0) {
                    ProfX = new ProdProfile ();
                    RFile = RPath + @"Product_UL.NETRes";
                    MyResFile = new ResFile ();
                    MyDir = MyResFile.GetDir (RFile);
                    // Every calculating case uses the same profile load. It merges each directory
                    // entry of the resource file whose upper-cased name starts with "_" and ends
                    // with ".XML" into ProfX under the "Profile" node, so the match does not
                    // depend on letter case. The profile has to be loaded before
                    // ProfX.GetString("ObjCalc") can name the calculator to invoke.
                    foreach (ResFileDirEntry Entry in MyDir.Directory) {
                        s = Entry.Name.ToUpper ();
                        if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                            RL = new ResLoad ();
                            ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                        }
                    }
                    ProductIndex = DataProduct.GetString ("ProductIndex");
                    // Points the profile at the product chosen by ProductIndex. Every later ProfX
                    // lookup, ObjCalc included, is read relative to this root.
                    ProfX.Root = "Product(" + ProductIndex + ")";
                    // ProfS and ProfL are copies of the loaded profile, re-rooted at the "T10" and
                    // "T20" products. Here they are only used to read the issue-age range of each
                    // product.
                    ProfS = new ProdProfile ();
                    ProfS.Import (ProfX);
                    TRProductS = "T10";
                    ProfS.Root = "Product(" + TRProductS + ")";
                    ProfL = new ProdProfile ();
                    ProfL.Import (ProfX);
                    TRProductL = "T20";
                    ProfL.Root = "Product(" + TRProductL + ")";
                    AgeMin = ProfS.GetInt32 ("Age().IssueMin");
                    AgeMax = ProfS.GetInt32 ("Age().IssueMax");
                    TRAgeMin = ProfL.GetInt32 ("Age().IssueMin");
                    TRAgeMax = ProfL.GetInt32 ("Age().IssueMax");
                    // GetInfo fills DataIn so that AgeStart holds the issue age compared below.
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataIn, DataOut, "GetInfo");
                    AgeIssue = DataIn.GetInt32 ("AgeStart");
                    DataIn.GetInt32 ("AgeStop");
                    // Chooses the result page by age. Inside the "T20" age range the page is
                    // "Lowest Premium Solution". Otherwise, inside the "T10" range it is
                    // "Solution2". Otherwise it is "Solution3". These three pages match the option
                    // sets that LowPremCalc shows and that Exit_LowPrem, Exit_LowPrem2 and
                    // Exit_LowPrem3 read back.
                    DataBank ["Next"] = "Lowest Premium";
                    if (AgeIssue >= TRAgeMin && AgeIssue <= TRAgeMax) {
                        DataBank ["NextPrem"] = "Lowest Premium Solution";
                    } else {
                        if (AgeIssue >= AgeMin && AgeIssue <= AgeMax) {
                            DataBank ["NextPrem"] = "Lowest Premium Solution2";
                        } else {
                            DataBank ["NextPrem"] = "Lowest Premium Solution3";
                        }
                    }
                } else {
                    // Options 1 and 2 force DBO 1 and the "LEVEL" label before going on to the
                    // years-to-pay or age-to-pay pages. Options 3 to 8 only set the page name.
                    if (PlanOptions == 1) {
                        DataBank ["DBO"] = TextForm.SetInteger (1);
                        DataBank ["optDBO"] = "LEVEL";
                        DataBank ["Next"] = "Years to Pay";
                    } else {
                        if (PlanOptions == 2) {
                            DataBank ["DBO"] = TextForm.SetInteger (1);
                            DataBank ["optDBO"] = "LEVEL";
                            DataBank ["Next"] = "Age to Pay";
                        } else {
                            if (PlanOptions == 3) {
                                DataBank ["Next"] = "MaxCV";
                            } else {
                                if (PlanOptions == 4) {
                                    DataBank ["Next"] = "Withdrawal Stream";
                                } else {
                                    if (PlanOptions == 5) {
                                        DataBank ["Next"] = "Withdrawal Known";
                                    } else {
                                        if (PlanOptions == 6) {
                                            DataBank ["Next"] = "Lump Sum";
                                        } else {
                                            if (PlanOptions == 7) {
                                                DataBank ["Next"] = "Level Premium";
                                            } else {
                                                if (PlanOptions == 8) {
                                                    DataBank ["Next"] = "ReturnOfPrem";
                                                } else {
                                                    // Any PlanOptions value outside 0 to 8 ends the
                                                    // wizard.
                                                    DataBank ["Next"] = "End";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            // Checks the MaxCV inputs before leaving that page. Writing "MaxCV" into Next sends
            // the user back to the same page.
            case "Verify":
                PlanOptions = DataBank.GetInt32 ("PlanOptions");
                if (PlanOptions == 3) {
                    // A lump sum and premium that together come to less than 1 (for example both
                    // zero) are rejected.
                    if (DataBank.GetDecimal ("MaxCVLump") + DataBank.GetDecimal ("MaxCVPrem") < 1) {
                        DataBank ["Next"] = "MaxCV";
                    } else {
                        // With a lump sum, a lump below 1000 and no premium returns to the page.
                        // For example, lump 500 with premium 0 goes back, while lump 500 with
                        // premium 10 goes on to "MaxCV Solution2".
                        if (DataBank.GetDecimal ("MaxCVLump") > 0) {
                            if (DataBank.GetDecimal ("MaxCVLump") < 1000 && DataBank.GetDecimal ("MaxCVPrem") == 0) {
                                DataBank ["Next"] = "MaxCV";
                            } else {
                                DataBank ["Next"] = "MaxCV Solution2";
                            }
                        } else {
                            // With no lump sum, a premium below 25 returns to the page. For
                            // example, premium 20 goes back and premium 30 goes on to "MaxCV
                            // Solution1". 25 is also the monthly floor that MaxCVCalc applies.
                            if (DataBank.GetDecimal ("MaxCVLump") == 0 && DataBank.GetDecimal ("MaxCVPrem") < 25) {
                                DataBank ["Next"] = "MaxCV";
                            } else {
                                DataBank ["Next"] = "MaxCV Solution1";
                            }
                        }
                    }
                } else {
                    // For the known-withdrawal option this sets WithdrawalDBOP to 1.
                    // WithdrawalPremium adds 1 to it, which gives DBO 2 for the ages before
                    // withdrawals start.
                    if (PlanOptions == 5) {
                        DataBank ["WithdrawalDBOP"] = 1;
                    }
                }
                break;
            // Seeds DataBank with display strings and default values for every option page. It
            // also runs the calculator twice to find the minimum premium, the premium limits and a
            // default pay-to age.
            case "Setup":
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataHold = DataBank.GetPacket ("DataIn");
                DataOut = DataBank.GetPacket ("DataOut");
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataBank.GetInt32 ("PlanOptions");
                // Resets the option choice to 0 and the lump-sum choice to 0 on every Setup, so
                // earlier selections are not carried over.
                DataBank ["PlanOptions"] = 0;
                DataBank ["optLumpSum"] = 0;
                DataBank ["CFirst"] = DataPerson.GetString ("ClientNameFirst");
                DataBank ["CLast"] = DataPerson.GetString ("ClientNameLast");
                DataBank ["CFirstU"] = DataPerson.GetString ("ClientNameFirst").ToUpper ();
                DataBank ["CLastU"] = DataPerson.GetString ("ClientNameLast").ToUpper ();
                // A ClientSex of 0 shows MALE, and any other value shows FEMALE.
                if (DataPerson.GetInt32 ("ClientSex") == 0) {
                    DataBank ["CSex"] = "MALE";
                } else {
                    DataBank ["CSex"] = "FEMALE";
                }
                AgeIssue = DataPerson.GetInt32 ("ClientAge");
                DataBank ["AA"] = TextForm.SetInteger (AgeIssue);
                // Class 0 maps to SMOKER STANDARD and class 1 to NONSMOKER STANDARD. Every other
                // value maps to NONSMOKER PREFERRED.
                ClassType = DataIn.GetInt32 ("Class");
                if (ClassType == 0) {
                    DataBank ["Class"] = "SMOKER STANDARD";
                } else {
                    if (ClassType == 1) {
                        DataBank ["Class"] = "NONSMOKER STANDARD";
                    } else {
                        DataBank ["Class"] = "NONSMOKER PREFERRED";
                    }
                }
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                // GetInfo has to run before the rate keys are read from DataOut below.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataIn, DataOut, "GetInfo");
                // Stored as a string. LowPremCalc and ReturnOfPremCalc read it back with
                // GetDecimal and compare it exactly with 0.1m to choose how the face is split
                // between base and term.
                DataBank ["TermMultiplier"] = ProfX.GetDecimal ("TermAmount().MaxMult").ToString ();
                Rate1 = DataOut.GetDecimal ("GRate");
                Rate2 = DataOut.GetDecimal ("IRate");
                Rate3 = DataOut.GetDecimal ("BRBRate");
                // BRBYear is reduced by one before it is spelled out. For example, 4 becomes
                // "THREE". A result outside 1 to 5 leaves the BRBYear key untouched.
                Year = DataOut.GetInt32 ("BRBYear") - 1;
                DataBank ["GRate"] = TextForm.SetPercent (Rate1, 2);
                DataBank ["CRate"] = TextForm.SetPercent (Rate2, 3);
                // The displayed BRRate is the sum of IRate and BRBRate. For example, 0.045 and
                // 0.0075 give 5.250% with three decimals.
                DataBank ["BRRate"] = TextForm.SetPercent (Rate2 + Rate3, 3);
                if (Year == 1) {
                    DataBank ["BRBYear"] = "ONE";
                } else {
                    if (Year == 2) {
                        DataBank ["BRBYear"] = "TWO";
                    } else {
                        if (Year == 3) {
                            DataBank ["BRBYear"] = "THREE";
                        } else {
                            if (Year == 4) {
                                DataBank ["BRBYear"] = "FOUR";
                            } else {
                                if (Year == 5) {
                                    DataBank ["BRBYear"] = "FIVE";
                                }
                            }
                        }
                    }
                }
                // Only modes 0 to 3 get a label. The label is later copied into the
                // return-of-premium summary text.
                if (DataIn.GetInt32 ("ModePrem") == 0) {
                    DataBank ["pMode"] = "ANNUAL";
                } else {
                    if (DataIn.GetInt32 ("ModePrem") == 1) {
                        DataBank ["pMode"] = "SEMIANNUAL";
                    } else {
                        if (DataIn.GetInt32 ("ModePrem") == 2) {
                            DataBank ["pMode"] = "QUARTERLY";
                        } else {
                            if (DataIn.GetInt32 ("ModePrem") == 3) {
                                DataBank ["pMode"] = "MONTHLY";
                            }
                        }
                    }
                }
                DataBank ["Product"] = DataProduct.GetString ("ProductName").ToUpper ();
                // ProductClass "UL" takes priority. The term label is used only when the class is
                // not UL and ProductType is "TERM". Otherwise ProductType is left unchanged.
                if (DataProduct.GetString ("ProductClass").ToUpper () == "UL") {
                    DataBank ["ProductType"] = "UNIVERSAL LIFE";
                } else {
                    if (DataProduct.GetString ("ProductType").ToUpper () == "TERM") {
                        DataBank ["ProductType"] = "TERM LIFE INSURANCE";
                    }
                }
                // The face amount and DBO at the start age are taken as the plan's defaults for
                // all option pages.
                AgeS = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                FaceAmount = DataIn.GetDecimal ("DBA", AgeS);
                Levelize = DataIn.GetInt32 ("DBO", AgeS);
                DataBank ["FaceAmount"] = TextForm.SetDollar (FaceAmount, 0);
                DataBank ["DBO"] = TextForm.SetInteger (Levelize);
                // DBO 1 shows as LEVEL, and any other value shows as INCREASING.
                if (Levelize == 1) {
                    DataBank ["optDBO"] = "LEVEL";
                } else {
                    DataBank ["optDBO"] = "INCREASING";
                }
                PremA = DataIn.GetDecimal ("MP", AgeS);
                // The lowest-premium total face includes the term amount when the input plan has
                // one. For example, a face of 100000 with a TRAmount of 150000 gives 250000.
                DataBank ["LowPremFace"] = FaceAmount;
                if (DataIn.GetBoolean ("HasTR")) {
                    DataBank ["LowPremFace"] = FaceAmount + DataIn.GetDecimal ("TRAmount");
                }
                DataBank ["LowPremLumpSum"] = DataIn.GetDecimal ("Premium");
                DataBank ["LowPremTargetCV"] = 0m;
                // The lowest-premium target age is 65 for issue ages under 46, and otherwise issue
                // age plus 20. For example, age 30 gives 65 and age 50 gives 70.
                if (AgeIssue < 46) {
                    DataBank ["LowPremTargetAge"] = 65;
                } else {
                    DataBank ["LowPremTargetAge"] = AgeIssue + 20;
                }
                DataBank ["A10"] = TextForm.SetInteger (AgeIssue + 10);
                // WithdrawalCalc and WithdrawalPremium have separate keys (the P suffix), but both
                // start from the same face.
                DataBank ["WithdrawalFace"] = FaceAmount;
                DataBank ["WithdrawalFaceP"] = FaceAmount;
                // The withdrawal and level-premium DBO keys are stored one lower than the plan's
                // DBO, and the calculating cases add 1 back. For example, DBO 2 is stored as 1.
                DataBank ["WithdrawalDBO"] = Levelize - 1;
                DataBank ["WithdrawalPremium"] = PremA;
                // Withdrawals start at 65 for issue ages under 36, at issue age plus 30 below 60,
                // and at issue age plus 20 otherwise. They run to age 100. For example, age 30
                // gives 65 and 35 years, age 40 gives 70 and 30 years, and age 62 gives 82 and 18
                // years.
                if (AgeIssue < 36) {
                    DataBank ["WithdrawalAge"] = 65;
                    DataBank ["WithdrawalYears"] = 35;
                    DataBank ["WithdrawalAgeP"] = 65;
                    DataBank ["WithdrawalYearsP"] = 35;
                } else {
                    if (AgeIssue < 60) {
                        DataBank ["WithdrawalAge"] = AgeIssue + 30;
                        DataBank ["WithdrawalYears"] = 100 - (AgeIssue + 30);
                        DataBank ["WithdrawalAgeP"] = AgeIssue + 30;
                        DataBank ["WithdrawalYearsP"] = 100 - (AgeIssue + 30);
                    } else {
                        DataBank ["WithdrawalAge"] = AgeIssue + 20;
                        DataBank ["WithdrawalYears"] = 100 - (AgeIssue + 20);
                        DataBank ["WithdrawalAgeP"] = AgeIssue + 20;
                        DataBank ["WithdrawalYearsP"] = 100 - (AgeIssue + 20);
                    }
                }
                // The earliest allowed withdrawal age, level-premium age and lump target age are
                // all issue age plus 16.
                DataBank ["WithdrawalAgeMin"] = AgeIssue + 16;
                DataBank ["WithdrawalAgePMin"] = AgeIssue + 16;
                DataBank ["AnnualWithdrawal"] = 12000;
                DataBank ["LevelPremFace"] = FaceAmount;
                DataBank ["LevelPremDBO"] = Levelize - 1;
                // The level premium is paid to age 65 for issue ages under 36, otherwise to issue
                // age plus 30.
                if (AgeIssue < 36) {
                    DataBank ["LevelPremAge"] = 65;
                } else {
                    DataBank ["LevelPremAge"] = AgeIssue + 30;
                }
                DataBank ["LevelPremAgeMin"] = AgeIssue + 16;
                DataBank ["LumpMinFace"] = FaceAmount;
                DataBank ["A15"] = TextForm.SetInteger (AgeIssue + 16);
                DataBank ["LumpTargetAgeMin"] = AgeIssue + 16;
                // The lump target-age maximum is issue age plus 30 when that stays below 100.
                // Otherwise the stop age is used. For example, issue age 75 would give 105, so
                // AgeStop is shown instead.
                if (AgeIssue + 30 < 100) {
                    DataBank ["A30"] = TextForm.SetInteger (AgeIssue + 30);
                    DataBank ["LumpTargetAgeMax"] = AgeIssue + 30;
                } else {
                    DataBank ["A30"] = TextForm.SetInteger (AgeE);
                    DataBank ["LumpTargetAgeMax"] = TextForm.SetInteger (AgeE);
                }
                // Raises a missing or small lump target cash value to 10000. A value already at
                // 10000 or above is kept.
                if (DataBank.GetDecimal ("LumpTargetCV") < 10000) {
                    DataBank ["LumpTargetCV"] = 10000m;
                }
                // A lump target age earlier than issue age plus 16 is replaced with issue age plus
                // 20. For example, at issue age 40 a stored 50 becomes 60.
                if (DataBank.GetInt32 ("LumpTargetAge") < AgeIssue + 16) {
                    DataBank ["LumpTargetAge"] = AgeIssue + 20;
                }
                // Builds a trial schedule in DataHold: DBO 1, no withdrawals, and MP set to -1 for
                // every age from start up to but not including stop.
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataHold ["DBO",Age] = 1;
                    DataHold ["MW",Age] = 0m;
                    DataHold ["MP",Age] = -1m;
                }
                // The Find step below uses type 1, basis 1 and target type 1 at the stop age with
                // a target amount of 0. Its MP result at the start age is stored as the minimum
                // modal premium.
                DataHold ["FindType"] = 1;
                DataHold ["FindBasis"] = 1;
                DataHold ["TargType"] = 1;
                DataHold ["TargAge"] = AgeE;
                DataHold ["TargAmount"] = 0;
                // The resulting MP at AgeS becomes both the numeric minimum (ModalPremiumMin) and
                // its dollar text (MPMin).
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Find");
                DataBank ["ModalPremiumMin"] = DataOut.GetDecimal ("MP", AgeS);
                DataBank ["MPMin"] = TextForm.SetDollar (DataOut.GetDecimal ("MP", AgeS), 2);
                // The guideline figures are read from the Guidelines packet in DataHold after Find
                // has run. GAP, GMP and PAP bound the lump sum and the modal premium below.
                Guide = DataHold.GetPacket ("Guidelines");
                GAP = Guide.GetDecimal ("GAP");
                GMP = Guide.GetDecimal ("GMP");
                PAP = Guide.GetDecimal ("PAP");
                // The largest lump sum allowed is PAP minus GAP. For example, PAP 50000 and GAP
                // 8000 give 42000.
                DataBank ["LumpSumMax"] = PAP - GAP;
                // An input premium above that maximum is capped in both DataBank and DataHold.
                // Otherwise DataBank takes the input premium unchanged.
                if (DataHold.GetDecimal ("Premium") > PAP - GAP) {
                    DataBank ["LumpSum"] = PAP - GAP;
                    DataHold ["LumpSum"] = PAP - GAP;
                } else {
                    DataBank ["LumpSum"] = DataHold.GetDecimal ("Premium");
                }
                // GMP is the upper bound shown for the modal premium.
                DataBank ["ModalPremiumMax"] = GMP;
                DataBank ["MPMax"] = TextForm.SetDollar (GMP, 2);
                // The default modal premium is the midpoint between the found minimum and GMP,
                // rounded to whole dollars. For example, 800 and 1500 give 1150. It is used only
                // when the input MP is below the found minimum.
                dMP = Math.Round ((DataOut.GetDecimal ("MP", AgeS) + GMP) / 2, 0);
                if (DataHold.GetDecimal ("MP", AgeS) >= DataOut.GetDecimal ("MP", AgeS)) {
                    DataBank ["ModalPremium"] = DataHold.GetDecimal ("MP", AgeS);
                } else {
                    DataBank ["ModalPremium"] = dMP;
                }
                DataBank ["PayAgeMax"] = TextForm.SetInteger (AgeE);
                DataBank ["PayToAgeMax"] = TextForm.SetInteger (AgeE);
                // Zeroes every premium so the search below can pay GMP for a growing number of
                // leading years.
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataHold ["MP",Age] = 0m;
                }
                // xAgeMax is the number of policy years, which caps the search.
                xAgeMax = AgeE - AgeS;
                ILapse = 0;
                // The search starts one year after wCnt's initial value. With a lump sum the first
                // trial pays GMP for 1 year, and without one for 6 years.
                if (DataHold.GetDecimal ("LumpSum") > 0) {
                    wCnt = 0;
                } else {
                    wCnt = 5;
                }
                // Each pass adds one more year of GMP and runs Values. The loop stops when ILapse
                // is 0 or every year is paid. Because wCnt only grows, earlier years keep their
                // GMP.
                do {
                    wCnt++;
                    for (Age = AgeS; Age < AgeS + wCnt; Age++) {
                        DataHold ["MP",Age] = GMP;
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Values");
                    ILapse = DataOut.GetInt32 ("ILapse");
                } while (ILapse > 0 && wCnt < xAgeMax);
                // PayAge is the last age at which GMP is paid. For example, AgeS 40 with wCnt 12
                // gives 51.
                PayAge = AgeS + wCnt - 1;
                DataBank ["PayAgeMin"] = PayAge;
                DataBank ["PayToAgeMin"] = TextForm.SetInteger (PayAge);
                // The suggested pay-to age is 65 when the start age is under 41 and the found age
                // is below 65. Otherwise it is start age plus 20 if fewer than 20 years were
                // needed, or else the found age. For example, AgeS 45 with wCnt 8 gives 65.
                if (AgeS < 41 && PayAge < 65) {
                    DataBank ["PayAge"] = 65;
                } else {
                    if (wCnt < 20) {
                        DataBank ["PayAge"] = AgeS + 20;
                    } else {
                        DataBank ["PayAge"] = PayAge;
                    }
                }
                // Return of premium defaults to 20 years and to the full face including any term
                // amount.
                DataBank ["ReturnOfPremYear"] = "20";
                DataBank ["ReturnOfPremFace"] = FaceAmount + DataIn.GetDecimal ("TRAmount");
                break;
            // Solves for the level withdrawal that can be taken from WithdrawalAge for
            // WithdrawalYears while a fixed premium is paid before and after. The target is a cash
            // value of 1000 at age 100.
            case "WithdrawalCalc":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataOut = new Packet ();
                DataHold = new Packet ();
                // DataHold starts from the current inputs, and its schedule rows are then
                // overwritten for every age.
                DataHold.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "GetInfo");
                DBAMin = DataOut.GetDecimal ("DBAMin");
                DataOut.GetDecimal ("DBAMax");
                // The face is never below the product minimum reported by GetInfo.
                Face = Math.Max (DataBank.GetDecimal ("WithdrawalFace"), DBAMin);
                // Adds back the offset Setup subtracted, so the stored 0 or 1 becomes DBO 1 or 2.
                Levelize = DataBank.GetInt32 ("WithdrawalDBO") + 1;
                PremS = DataBank.GetDecimal ("WithdrawalPremium");
                // The page age is reduced by one. For example, a withdrawal age of 65 makes age 64
                // the first withdrawal row in the loops.
                WAge = DataBank.GetInt32 ("WithdrawalAge") - 1;
                WYears = DataBank.GetInt32 ("WithdrawalYears");
                // CV is zero and doubles as the zero premium set on the next line. TargetCV and
                // xAgeMax fix the 1000-at-age-100 target used by Find.
                CV = 0;
                TargetCV = 1000;
                xAgeMax = 100;
                DataHold ["Premium"] = CV;
                DataHold ["ModeWith"] = 0;
                wCnt = 0;
                AgeS = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                // Premium ages before WAge pay PremS with the chosen DBO. From WAge, WYears + 1
                // ages have their withdrawal flagged with -1 and no premium, and later ages pay
                // PremS again. For example, WAge 64 with 35 years flags ages 64 to 99.
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataHold ["DBA",Age] = Face;
                    if (Age < WAge) {
                        DataHold ["MW",Age] = 0m;
                        DataHold ["MP",Age] = PremS;
                        DataHold ["DBO",Age] = Levelize;
                    } else {
                        DataHold ["DBO",Age] = 1;
                        if (wCnt < WYears + 1) {
                            wCnt++;
                            DataHold ["MW",Age] = -1;
                            DataHold ["MP",Age] = 0m;
                        } else {
                            DataHold ["MW",Age] = 0m;
                            DataHold ["MP",Age] = PremS;
                        }
                        DataHold ["DBO",Age] = 1;
                    }
                    // From age 60, or from 15 years after the start age, DBO is forced to 1. For
                    // example, with AgeS 30 every age from 45 on has DBO 1.
                    if (Age > 59 || Age >= AgeS + 15) {
                        DataHold ["DBO",Age] = 1;
                    }
                }
                // FindType 2 with target type 0 aims at the cash value of TargetCV at age xAgeMax.
                DataHold ["FindType"] = 2;
                DataHold ["FindBasis"] = 1;
                DataHold ["TargType"] = 0;
                DataHold ["TargAge"] = xAgeMax;
                DataHold ["TargAmount"] = TargetCV;
                Withdrawal = 0;
                CV = 0;
                // GMP for the starting face is compared with the fixed premium to decide whether
                // the face has to grow.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Guidelines");
                GMP = DataOut.GetDecimal ("GMP");
                // When the premium exceeds GMP, the face is scaled by the ratio, rounded to
                // thousands, and then raised by 10000. For example, face 250000, PremS 3000 and
                // GMP 2000 give a ratio of 1.5, so 375000 plus 10000 makes 385000. Guidelines are
                // then rerun for that face.
                if (GMP < PremS) {
                    dMP = PremS / GMP;
                    Face = Math.Round (Face * dMP / 1000, 0) * 1000 + 10000;
                    for (Age = AgeS; Age < AgeE; Age++) {
                        DataHold ["DBA",Age] = Face;
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Guidelines");
                    // The guideline results are imported into a fresh packet and attached to
                    // DataHold before DataOut is reused by Find.
                    Guide = new Packet ();
                    Guide.Import (DataOut);
                    DataHold ["Guidelines"] = Guide;
                }
                // After Find, the withdrawal amount is read from DataOut's MW at the first
                // withdrawal age.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Find");
                Withdrawal = DataOut.GetDecimal ("MW", WAge);
                // Rebuilds the same schedule with the found amount in place of the -1 flags, so
                // that Values shows the final plan.
                wCnt = 0;
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataHold ["DBA",Age] = Face;
                    DataHold ["DBO",Age] = Levelize;
                    if (Age < WAge) {
                        DataHold ["MW",Age] = 0m;
                        DataHold ["MP",Age] = PremS;
                    } else {
                        DataHold ["DBO",Age] = 1;
                        if (wCnt < WYears + 1) {
                            wCnt++;
                            DataHold ["MW",Age] = Withdrawal;
                            DataHold ["MP",Age] = 0m;
                        } else {
                            DataHold ["MW",Age] = 0m;
                            DataHold ["MP",Age] = PremS;
                        }
                    }
                    if (Age > 59 || Age >= AgeS + 15) {
                        DataHold ["DBO",Age] = 1;
                    }
                }
                // CV is read at xAgeMax - 1, which is age 99 for the fixed 100.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Values");
                CV = DataOut.GetDecimal ("ISV", xAgeMax - 1);
                DataBank ["txtWithdrawal"] = "WITHDRAWAL FOUND: " + TextForm.SetDollar (Withdrawal, 2);
                FaceText = "FACE AMOUNT: " + TextForm.SetDollar (Face, 0);
                if (Levelize == 1) {
                    FaceText = FaceText + " LEVEL";
                } else {
                    FaceText = FaceText + " INCREASING / LEVEL";
                }
                DataBank ["txtFaceAmount"] = FaceText;
                DataBank ["txtTargetCV"] = "CASH VALUE: " + TextForm.SetDollar (CV, 0) + " AT AGE " + xAgeMax.ToString ();
                // The solved schedule is saved for the level-premium style exit. Exit_LevelPrem
                // imports Data_A into DataIn.
                DataBank ["Data_A"] = DataHold;
                break;
            // Reverse of WithdrawalCalc. The yearly withdrawal is given, and the premium paid
            // before withdrawals start is solved for, with the same 1000-at-age-100 target.
            case "WithdrawalPremium":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataOut = new Packet ();
                DataHold = new Packet ();
                DataHold.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "GetInfo");
                DBAMin = DataOut.GetDecimal ("DBAMin");
                DataOut.GetDecimal ("DBAMax");
                // Uses the P-suffixed keys that Setup and Verify fill for this page, raised to at
                // least DBAMin.
                Face = Math.Max (DataBank.GetDecimal ("WithdrawalFaceP"), DBAMin);
                Levelize = DataBank.GetInt32 ("WithdrawalDBOP") + 1;
                Withdrawal = DataBank.GetDecimal ("AnnualWithdrawal");
                WAge = DataBank.GetInt32 ("WithdrawalAgeP") - 1;
                WYears = DataBank.GetInt32 ("WithdrawalYearsP");
                CV = 0;
                TargetCV = 1000;
                xAgeMax = 100;
                DataHold ["Premium"] = CV;
                DataHold ["ModeWith"] = 0;
                wCnt = 0;
                AgeS = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataHold ["DBA",Age] = Face;
                    if (Age < WAge) {
                        DataHold ["DBO",Age] = Levelize;
                        DataHold ["MW",Age] = 0m;
                        // Premium ages before WAge are flagged with -1. Withdrawal ages take the
                        // known amount, and ages after the withdrawal span start with neither
                        // premium nor withdrawal.
                        DataHold ["MP",Age] = -1;
                    } else {
                        DataHold ["DBO",Age] = 1;
                        if (wCnt < WYears + 1) {
                            wCnt++;
                            DataHold ["MW",Age] = Withdrawal;
                            DataHold ["MP",Age] = 0m;
                        } else {
                            DataHold ["MW",Age] = 0m;
                            DataHold ["MP",Age] = 0m;
                        }
                    }
                    if (Age > 59 || Age >= AgeS + 15) {
                        DataHold ["DBO",Age] = 1;
                    }
                }
                DataHold ["FindType"] = 1;
                DataHold ["FindBasis"] = 1;
                DataHold ["TargType"] = 0;
                DataHold ["TargAge"] = xAgeMax;
                DataHold ["TargAmount"] = TargetCV;
                PremS = 0;
                CV = 0;
                // The progress meter opens over the active form, is fed through the calculator
                // callback, and is closed with MeterOff once the face search has finished.
                Meter = new PopupMeter (Form.ActiveForm);
                // Searches for the face at which the maximum premium still covers the schedule.
                // The result is read from DataOut's DBA at the start age.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "AmountWhereMaxCoversFind", new CallbackProdCalcProgress (Meter.CallbackProgress));
                // The face only grows: the solved face is used when it exceeds the current one,
                // and it is written to every age.
                Face = Math.Max (DataOut.GetDecimal ("DBA", AgeS), Face);
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataHold ["DBA",Age] = Face;
                }
                Meter.MeterOff ();
                // Guidelines are recomputed for the final face and attached to DataHold so that
                // the following Find runs under them.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Guidelines");
                Guide = new Packet ();
                Guide.Import (DataOut);
                DataHold ["Guidelines"] = Guide;
                // PremS becomes the found premium at the start age.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Find");
                PremS = DataOut.GetDecimal ("MP", AgeS);
                wCnt = 0;
                // Puts the found premium on every pre-withdrawal age and on every age after the
                // withdrawal span. The withdrawal ages keep a zero premium.
                for (Age = AgeS; Age < AgeE; Age++) {
                    if (Age < WAge) {
                        DataHold ["MP",Age] = PremS;
                    } else {
                        if (wCnt < WYears + 1) {
                            wCnt++;
                            DataHold ["MP",Age] = 0m;
                        } else {
                            DataHold ["MP",Age] = PremS;
                        }
                    }
                }
                // Values reruns the final plan. As in WithdrawalCalc, CV is taken at age 99.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Values");
                CV = DataOut.GetDecimal ("ISV", xAgeMax - 1);
                DataBank ["txtWithdrawal"] = "PREMIUM FOUND: " + TextForm.SetDollar (PremS, 2);
                FaceText = "FACE AMOUNT: " + TextForm.SetDollar (Face, 0);
                if (Levelize == 1) {
                    FaceText = FaceText + " LEVEL";
                } else {
                    FaceText = FaceText + " INCREASING / LEVEL";
                }
                DataBank ["txtFaceAmount"] = FaceText;
                DataBank ["txtTargetCV"] = "CASH VALUE: " + TextForm.SetDollar (CV, 0) + " AT AGE " + xAgeMax.ToString ();
                DataBank ["Data_A"] = DataHold;
                break;
            // Solves for a level premium paid up to LevelPremAge that reaches LevelPremCV at that
            // age. If the needed premium exceeds GMP, it raises the face instead and pays GMP.
            case "LevelPremCalc":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataOut = new Packet ();
                DataHold = new Packet ();
                DataHold.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "GetInfo");
                DBAMin = DataOut.GetDecimal ("DBAMin");
                DataOut.GetDecimal ("DBAMax");
                // The face is raised to at least DBAMin, and the stored DBO offset is undone.
                Face = Math.Max (DataBank.GetDecimal ("LevelPremFace"), DBAMin);
                Levelize = DataBank.GetInt32 ("LevelPremDBO") + 1;
                LumpSum = 0;
                TargetCV = DataBank.GetDecimal ("LevelPremCV");
                PayAge = DataBank.GetInt32 ("LevelPremAge");
                DataHold ["Premium"] = LumpSum;
                AgeS = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                // Ages before PayAge are flagged with -1 and use the chosen DBO. From PayAge on
                // there is no premium and DBO is 1.
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataHold ["DBA",Age] = Face;
                    if (Age < PayAge) {
                        DataHold ["DBO",Age] = Levelize;
                        DataHold ["MP",Age] = -1;
                    } else {
                        DataHold ["DBO",Age] = 1;
                        DataHold ["MP",Age] = 0m;
                    }
                }
                DataHold ["FindType"] = 1;
                DataHold ["FindBasis"] = 1;
                DataHold ["TargType"] = 0;
                DataHold ["TargAge"] = PayAge;
                DataHold ["TargAmount"] = TargetCV;
                // GMP is captured before Find so that the found premium can be checked against it.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Guidelines");
                GMP = DataOut.GetDecimal ("GMP");
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Find");
                Premium = DataOut.GetDecimal ("MP", AgeS);
                // If the found premium is above GMP, the face is re-solved with the premium ages
                // flagged again, and the premium then becomes the new face's GMP. For example, a
                // found 2400 against a GMP of 2000 triggers the face search.
                if (Premium > GMP) {
                    Meter = new PopupMeter (Form.ActiveForm);
                    for (Age = AgeS; Age < PayAge; Age++) {
                        DataHold ["MP",Age] = -1;
                    }
                    DataHold ["FindType"] = 1;
                    DataHold ["FindBasis"] = 1;
                    DataHold ["TargType"] = 0;
                    DataHold ["TargAge"] = PayAge;
                    DataHold ["TargAmount"] = TargetCV;
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "AmountWhereMaxCoversFind", new CallbackProdCalcProgress (Meter.CallbackProgress));
                    Face = DataOut.GetDecimal ("DBA", AgeS);
                    for (Age = AgeS; Age < AgeE; Age++) {
                        DataHold ["DBA",Age] = Face;
                    }
                    Meter.MeterOff ();
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Guidelines");
                    Guide = new Packet ();
                    Guide.Import (DataOut);
                    DataHold ["Guidelines"] = Guide;
                    // The premium is read from the guideline packet built for the new face.
                    Premium = Guide.GetDecimal ("GMP");
                }
                // Writes the final premium for ages before PayAge, zero after, and the face on
                // every age, so that Values reflects the plan that is shown.
                for (Age = AgeS; Age < AgeE; Age++) {
                    if (Age < PayAge) {
                        DataHold ["MP",Age] = Premium;
                    } else {
                        DataHold ["MP",Age] = 0m;
                    }
                    DataHold ["DBA",Age] = Face;
                }
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataHold, DataOut, "Values");
                // The cash value is reported at PayAge - 1, the last premium year.
                CV = DataOut.GetDecimal ("ISV", PayAge - 1);
                DataBank ["txtPremium"] = "PREMIUM FOUND: " + TextForm.SetDollar (Premium, 2);
                FaceText = "FACE AMOUNT: " + TextForm.SetDollar (Face, 0);
                if (Levelize == 1) {
                    FaceText = FaceText + " LEVEL";
                } else {
                    FaceText = FaceText + " INCREASING / LEVEL";
                }
                DataBank ["txtFaceAmount"] = FaceText;
                DataBank ["txtTargetCV"] = "CASH VALUE: " + TextForm.SetDollar (CV, 0) + " AT AGE " + PayAge.ToString ();
                DataBank ["Data_A"] = DataHold;
                break;
            // Prices up to six alternative plans for the lowest-premium page. A and B use a level
            // base with 10- and 20-year term, C and D an increasing base with the same terms, and
            // E and F level and increasing with no term. Each has its own packet, stored as Data_A
            // to Data_F.
            case "LowPremCalc":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataOut = new Packet ();
                DataPlan = new Packet ();
                DataPlanB = new Packet ();
                DataPlanC = new Packet ();
                DataPlanD = new Packet ();
                DataPlanE = new Packet ();
                DataPlanF = new Packet ();
                // DataPlan copies the current inputs. The five other plan packets are copied from
                // it once the shared solve settings are in place.
                DataPlan.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                // ProfS and ProfL supply the issue-age ranges that decide which term plans are
                // tried.
                ProfS = new ProdProfile ();
                ProfS.Import (ProfX);
                TRProductS = "T10";
                ProfS.Root = "Product(" + TRProductS + ")";
                ProfL = new ProdProfile ();
                ProfL.Import (ProfX);
                TRProductL = "T20";
                ProfL.Root = "Product(" + TRProductL + ")";
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "GetInfo");
                DBAMin = DataOut.GetDecimal ("DBAMin");
                DataOut.GetDecimal ("DBAMax");
                AgeMin = ProfS.GetInt32 ("Age().IssueMin");
                AgeMax = ProfS.GetInt32 ("Age().IssueMax");
                TRAgeMin = ProfL.GetInt32 ("Age().IssueMin");
                TRAgeMax = ProfL.GetInt32 ("Age().IssueMax");
                // These keys come from Setup or from the page: total face, lump sum, target cash
                // value and target age, plus the term multiplier string.
                FaceAmount = DataBank.GetDecimal ("LowPremFace");
                LumpSum = DataBank.GetDecimal ("LowPremLumpSum");
                TargetCV = DataBank.GetDecimal ("LowPremTargetCV");
                TargetAge = DataBank.GetInt32 ("LowPremTargetAge");
                TermMult = DataBank.GetDecimal ("TermMultiplier");
                DataPlan ["Premium"] = LumpSum;
                AgeIssue = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                // The term runs from issue to the target age. For example, target 65 at issue age
                // 40 gives 25 years.
                TRYears = TargetAge - AgeIssue;
                // Every premium age is flagged with -1 for Find. Target type 0 aims at TargetCV at
                // TargetAge.
                for (Age = AgeIssue; Age < AgeE; Age++) {
                    DataPlan ["MP",Age] = -1;
                }
                DataPlan ["FindType"] = 1;
                DataPlan ["FindBasis"] = 1;
                DataPlan ["TargType"] = 0;
                DataPlan ["TargAge"] = TargetAge;
                DataPlan ["TargAmount"] = TargetCV;
                // DataPlanB to DataPlanF are copied from DataPlan here, so they share the flags
                // and settings that were in DataPlan at this point.
                DataPlan ["HasTR"] = true;
                DataPlanB.Import (DataPlan);
                DataPlanC.Import (DataPlan);
                DataPlanD.Import (DataPlan);
                DataPlanE.Import (DataPlan);
                DataPlanF.Import (DataPlan);
                // PremGuide holds each plan's premium and PremText its description. Entries for
                // plans that are skipped stay 0 and null, and only indexes 0 to 5 are used.
                PremGuide = new decimal[10];
                PremText = new string[10];
                TermFaceS = 0;
                TermFaceL = 0;
                BaseFace = 0;
                // Splits the total face into base and term. With a multiplier of 0.1m the term
                // normally takes 50%, and otherwise it takes 75%.
                if (TermMult == 0.1m) {
                    // A small total face with a 100000 minimum keeps a 100000 base. For example,
                    // 180000 splits into 100000 base and 80000 term. Below 150000 the 50% split is
                    // used instead and plans A to D are set to class 1, so 120000 becomes 60000
                    // base and 60000 term.
                    if (DBAMin == 100000 && FaceAmount < 200000) {
                        if (FaceAmount >= 150000) {
                            BaseFace = 100000;
                            TermFaceS = FaceAmount - BaseFace;
                            TermFaceL = FaceAmount - BaseFace;
                        } else {
                            DataPlan ["Class"] = 1;
                            DataPlanB ["Class"] = 1;
                            DataPlanC ["Class"] = 1;
                            DataPlanD ["Class"] = 1;
                            TermFaceS = Math.Round (FaceAmount * 0.50m, 0);
                            TermFaceL = TermFaceS;
                            BaseFace = FaceAmount - TermFaceS;
                        }
                    } else {
                        // Larger faces, or a minimum other than 100000, use the 50/50 split. For
                        // example, 300000 gives 150000 each, with rounding to whole dollars.
                        TermFaceS = Math.Round (FaceAmount * 0.50m, 0);
                        TermFaceL = TermFaceS;
                        BaseFace = FaceAmount - TermFaceS;
                    }
                } else {
                    // Same rule with a 400000 ceiling and a 200000 threshold. For example, 300000
                    // gives 100000 base and 200000 term, while 160000 gives 120000 term, 40000
                    // base and class 1. Otherwise 75% goes to term: 500000 gives 375000 term and
                    // 125000 base.
                    if (DBAMin == 100000 && FaceAmount < 400000) {
                        if (FaceAmount >= 200000) {
                            BaseFace = 100000;
                            TermFaceS = FaceAmount - BaseFace;
                            TermFaceL = FaceAmount - BaseFace;
                        } else {
                            DataPlan ["Class"] = 1;
                            DataPlanB ["Class"] = 1;
                            DataPlanC ["Class"] = 1;
                            DataPlanD ["Class"] = 1;
                            TermFaceS = Math.Round (FaceAmount * 0.75m, 0);
                            TermFaceL = TermFaceS;
                            BaseFace = FaceAmount - TermFaceS;
                        }
                    } else {
                        TermFaceS = Math.Round (FaceAmount * 0.75m, 0);
                        TermFaceL = TermFaceS;
                        BaseFace = FaceAmount - TermFaceS;
                    }
                }
                // Plan A is tried only when the issue age is inside the "T10" range.
                if (AgeIssue >= AgeMin && AgeIssue <= AgeMax) {
                    FaceBase = BaseFace;
                    FaceTerm = TermFaceS;
                    PremFind = 0;
                    PremMin = 0;
                    PremGMP = 0;
                    // PremGuide[0] starts at 0, so the loop runs at least once. Each pass prices
                    // the current split, then moves 10000 from term to base. The loop ends once
                    // the split's GMP is above the premium that split needs, where the premium is
                    // the larger of the found MP and MMP.
                    while (PremGMP <= PremGuide [0]) {
                        // The text is built before the faces are stepped, so it describes the
                        // split whose premium ends up in PremGuide[0] and whose values stay in
                        // DataPlan.
                        PremText [0] = " - " + TextForm.SetDollar (FaceBase, 0) + " LEVEL, " + TextForm.SetDollar (FaceTerm, 0) + " 10 YEAR TERM";
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            DataPlan ["MP",Age] = -1;
                            DataPlan ["DBO",Age] = 1;
                            DataPlan ["DBA",Age] = FaceBase;
                        }
                        DataPlan ["HasTR"] = true;
                        DataPlan ["TRProduct"] = TRProductS;
                        DataPlan ["TRAmount"] = FaceTerm;
                        DataPlan ["TRYears"] = TRYears;
                        Guide = new Packet ();
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, Guide, "Guidelines");
                        PremMin = Guide.GetDecimal ("MMP");
                        PremGMP = Guide.GetDecimal ("GMP");
                        DataPlan ["Guidelines"] = Guide;
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Find");
                        PremFind = DataOut.GetDecimal ("MP", AgeIssue);
                        // The plan premium is never below the guideline MMP. For example, found
                        // 900 with MMP 1000 gives 1000.
                        PremGuide [0] = Math.Max (PremFind, PremMin);
                        FaceBase = FaceBase + 10000;
                        FaceTerm = FaceTerm - 10000;
                        // The term face is held at DBAMin and not stepped any lower.
                        if (FaceTerm < DBAMin) {
                            FaceTerm = DBAMin;
                        }
                    }
                    // Puts the chosen premium on every age and reruns Values, so that Data_A holds
                    // a complete plan if it is selected.
                    for (Age = AgeIssue; Age < AgeE; Age++) {
                        DataPlan ["MP",Age] = PremGuide [0];
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Values");
                }
                // Plan B repeats plan A with the "T20" term and its own age range, again in steps
                // of 10000.
                if (AgeIssue >= TRAgeMin && AgeIssue <= TRAgeMax) {
                    FaceBase = BaseFace;
                    FaceTerm = TermFaceL;
                    PremFind = 0;
                    PremMin = 0;
                    PremGMP = 0;
                    while (PremGMP <= PremGuide [1]) {
                        PremText [1] = " - " + TextForm.SetDollar (FaceBase, 0) + " LEVEL, " + TextForm.SetDollar (FaceTerm, 0) + " 20 YEAR TERM";
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            DataPlanB ["MP",Age] = -1;
                            DataPlanB ["DBO",Age] = 1;
                            DataPlanB ["DBA",Age] = FaceBase;
                        }
                        DataPlanB ["HasTR"] = true;
                        DataPlanB ["TRProduct"] = TRProductL;
                        DataPlanB ["TRAmount"] = FaceTerm;
                        DataPlanB ["TRYears"] = TRYears;
                        Guide = new Packet ();
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanB, Guide, "Guidelines");
                        PremMin = Guide.GetDecimal ("MMP");
                        PremGMP = Guide.GetDecimal ("GMP");
                        DataPlanB ["Guidelines"] = Guide;
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanB, DataOut, "Find");
                        PremFind = DataOut.GetDecimal ("MP", AgeIssue);
                        PremGuide [1] = Math.Max (PremFind, PremMin);
                        FaceBase = FaceBase + 10000;
                        FaceTerm = FaceTerm - 10000;
                        if (FaceTerm < DBAMin) {
                            FaceTerm = DBAMin;
                        }
                    }
                    for (Age = AgeIssue; Age < AgeE; Age++) {
                        DataPlanB ["MP",Age] = PremGuide [1];
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanB, DataOut, "Values");
                }
                // Plan C repeats plan A with DBO 2 (INCREASING) and steps of 5000.
                if (AgeIssue >= AgeMin && AgeIssue <= AgeMax) {
                    FaceBase = BaseFace;
                    FaceTerm = TermFaceS;
                    PremFind = 0;
                    PremMin = 0;
                    PremGMP = 0;
                    while (PremGMP <= PremGuide [2]) {
                        PremText [2] = " - " + TextForm.SetDollar (FaceBase, 0) + " INCREASING, " + TextForm.SetDollar (FaceTerm, 0) + " 10 YEAR TERM";
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            DataPlanC ["MP",Age] = -1;
                            DataPlanC ["DBO",Age] = 2;
                            DataPlanC ["DBA",Age] = FaceBase;
                        }
                        DataPlanC ["HasTR"] = true;
                        DataPlanC ["TRProduct"] = TRProductS;
                        DataPlanC ["TRAmount"] = FaceTerm;
                        DataPlanC ["TRYears"] = TRYears;
                        Guide = new Packet ();
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanC, Guide, "Guidelines");
                        PremMin = Guide.GetDecimal ("MMP");
                        PremGMP = Guide.GetDecimal ("GMP");
                        DataPlanC ["Guidelines"] = Guide;
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanC, DataOut, "Find");
                        PremFind = DataOut.GetDecimal ("MP", AgeIssue);
                        PremGuide [2] = Math.Max (PremFind, PremMin);
                        FaceBase = FaceBase + 5000;
                        FaceTerm = FaceTerm - 5000;
                        if (FaceTerm < DBAMin) {
                            FaceTerm = DBAMin;
                        }
                    }
                    for (Age = AgeIssue; Age < AgeE; Age++) {
                        DataPlanC ["MP",Age] = PremGuide [2];
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanC, DataOut, "Values");
                }
                // Plan D is the "T20" version of plan C, with DBO 2 and steps of 5000.
                if (AgeIssue >= TRAgeMin && AgeIssue <= TRAgeMax) {
                    FaceBase = BaseFace;
                    FaceTerm = TermFaceL;
                    PremFind = 0;
                    PremMin = 0;
                    PremGMP = 0;
                    while (PremGMP <= PremGuide [3]) {
                        PremText [3] = " - " + TextForm.SetDollar (FaceBase, 0) + " INCREASING, " + TextForm.SetDollar (FaceTerm, 0) + " 20 YEAR TERM";
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            DataPlanD ["MP",Age] = -1;
                            DataPlanD ["DBO",Age] = 2;
                            DataPlanD ["DBA",Age] = FaceBase;
                        }
                        DataPlanD ["HasTR"] = true;
                        DataPlanD ["TRProduct"] = TRProductL;
                        DataPlanD ["TRAmount"] = FaceTerm;
                        DataPlanD ["TRYears"] = TRYears;
                        Guide = new Packet ();
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanD, Guide, "Guidelines");
                        PremMin = Guide.GetDecimal ("MMP");
                        PremGMP = Guide.GetDecimal ("GMP");
                        DataPlanD ["Guidelines"] = Guide;
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanD, DataOut, "Find");
                        PremFind = DataOut.GetDecimal ("MP", AgeIssue);
                        PremGuide [3] = Math.Max (PremFind, PremMin);
                        FaceBase = FaceBase + 5000;
                        FaceTerm = FaceTerm - 5000;
                        if (FaceTerm < DBAMin) {
                            FaceTerm = DBAMin;
                        }
                    }
                    for (Age = AgeIssue; Age < AgeE; Age++) {
                        DataPlanD ["MP",Age] = PremGuide [3];
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanD, DataOut, "Values");
                }
                // Plan E has no term. The whole face is on the base and rises by 10000 until its
                // GMP is above the needed premium. It is priced for every issue age.
                PremFind = 0;
                PremMin = 0;
                PremGMP = 0;
                FaceBase = FaceAmount;
                while (PremGMP <= PremGuide [4]) {
                    PremText [4] = " - " + TextForm.SetDollar (FaceBase, 0) + " LEVEL";
                    for (Age = AgeIssue; Age < AgeE; Age++) {
                        DataPlanE ["MP",Age] = -1;
                        DataPlanE ["DBO",Age] = 1;
                        DataPlanE ["DBA",Age] = FaceBase;
                    }
                    DataPlanE ["HasTR"] = false;
                    Guide = new Packet ();
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanE, Guide, "Guidelines");
                    PremMin = Guide.GetDecimal ("MMP");
                    PremGMP = Guide.GetDecimal ("GMP");
                    DataPlanE ["Guidelines"] = Guide;
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanE, DataOut, "Find");
                    PremFind = DataOut.GetDecimal ("MP", AgeIssue);
                    PremGuide [4] = Math.Max (PremFind, PremMin);
                    FaceBase = FaceBase + 10000;
                }
                for (Age = AgeIssue; Age < AgeE; Age++) {
                    DataPlanE ["MP",Age] = PremGuide [4];
                }
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanE, DataOut, "Values");
                // Plan F is the increasing-DBO version of plan E, stepping by 5000.
                PremFind = 0;
                PremMin = 0;
                PremGMP = 0;
                FaceBase = FaceAmount;
                while (PremGMP <= PremGuide [5]) {
                    PremText [5] = " - " + TextForm.SetDollar (FaceBase, 0) + " INCREASING";
                    for (Age = AgeIssue; Age < AgeE; Age++) {
                        DataPlanF ["MP",Age] = -1;
                        DataPlanF ["DBO",Age] = 2;
                        DataPlanF ["DBA",Age] = FaceBase;
                    }
                    DataPlanF ["HasTR"] = false;
                    Guide = new Packet ();
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanF, Guide, "Guidelines");
                    PremMin = Guide.GetDecimal ("MMP");
                    PremGMP = Guide.GetDecimal ("GMP");
                    DataPlanF ["Guidelines"] = Guide;
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanF, DataOut, "Find");
                    PremFind = DataOut.GetDecimal ("MP", AgeIssue);
                    PremGuide [5] = Math.Max (PremFind, PremMin);
                    FaceBase = FaceBase + 5000;
                }
                for (Age = AgeIssue; Age < AgeE; Age++) {
                    DataPlanF ["MP",Age] = PremGuide [5];
                }
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanF, DataOut, "Values");
                // Inside the "T20" range all six options are shown, and optLowPrem is set to the
                // cheapest positive premium. Ties go to the later option because the comparison is
                // <=. For example, premiums 1200, 1100, 1300, 1100, 1500 and 1600 select index 3.
                if (AgeIssue >= TRAgeMin && AgeIssue <= TRAgeMax) {
                    DataBank ["PremOptA"] = TextForm.SetDollar (PremGuide [0], 2) + PremText [0];
                    DataBank ["PremOptB"] = TextForm.SetDollar (PremGuide [1], 2) + PremText [1];
                    DataBank ["PremOptC"] = TextForm.SetDollar (PremGuide [2], 2) + PremText [2];
                    DataBank ["PremOptD"] = TextForm.SetDollar (PremGuide [3], 2) + PremText [3];
                    DataBank ["PremOptE"] = TextForm.SetDollar (PremGuide [4], 2) + PremText [4];
                    DataBank ["PremOptF"] = TextForm.SetDollar (PremGuide [5], 2) + PremText [5];
                    // A premium above 1000000 is never selected. If none qualifies, optLowPrem
                    // keeps its previous value.
                    Lowest = 1000000;
                    for (i = 0; i < 6; i++) {
                        if (PremGuide [i] > 0 && PremGuide [i] <= Lowest) {
                            DataBank ["optLowPrem"] = i;
                            Lowest = PremGuide [i];
                        }
                    }
                } else {
                    // Inside the "T10" range only, options A, C, E and F are shown and the first
                    // is preselected. Exit_LowPrem2 maps choices 0 to 3 to these same packets.
                    if (AgeIssue >= AgeMin && AgeIssue <= AgeMax) {
                        DataBank ["PremOptA"] = TextForm.SetDollar (PremGuide [0], 2) + PremText [0];
                        DataBank ["PremOptC"] = TextForm.SetDollar (PremGuide [2], 2) + PremText [2];
                        DataBank ["PremOptE"] = TextForm.SetDollar (PremGuide [4], 2) + PremText [4];
                        DataBank ["PremOptF"] = TextForm.SetDollar (PremGuide [5], 2) + PremText [5];
                        DataBank ["optLowPrem"] = 0;
                    } else {
                        // Outside both term ranges only E and F are shown. Exit_LowPrem3 maps
                        // choices 0 and 1 to them.
                        DataBank ["PremOptE"] = TextForm.SetDollar (PremGuide [4], 2) + PremText [4];
                        DataBank ["PremOptF"] = TextForm.SetDollar (PremGuide [5], 2) + PremText [5];
                        DataBank ["optLowPrem"] = 0;
                    }
                }
                // All six packets are stored, including those for plans not tried, which hold only
                // the shared setup.
                DataBank ["Data_A"] = DataPlan;
                DataBank ["Data_B"] = DataPlanB;
                DataBank ["Data_C"] = DataPlanC;
                DataBank ["Data_D"] = DataPlanD;
                DataBank ["Data_E"] = DataPlanE;
                DataBank ["Data_F"] = DataPlanF;
                break;
            // Given a lump sum and a last pay age, finds the level premium by two targets at the
            // stop age. DataPlan uses a target amount of 0 and is shown as Mature; DataReg uses
            // the face amount and is shown as Endow.
            case "PayAgeCalc":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataOut = new Packet ();
                DataPlan = new Packet ();
                DataReg = new Packet ();
                DataPlan.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                // The lump sum is parsed from the page's text value.
                LumpSum = TextForm.GetDecimal (DataBank.GetString ("LumpSum"));
                // PayAge becomes the last paying age. For example, an entered 65 makes ages up to
                // 64 pay.
                PayAge = DataBank.GetInt32 ("PayAge") - 1;
                DataPlan ["Premium"] = LumpSum;
                AgeS = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                FaceAmount = DataIn.GetDecimal ("DBA", AgeS);
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataPlan ["DBO",Age] = 1;
                }
                // Ages up to PayAge are flagged with -1 for Find, and later ages pay nothing.
                for (Age = AgeS; Age < AgeE; Age++) {
                    if (Age > PayAge) {
                        DataPlan ["MP",Age] = 0m;
                    } else {
                        DataPlan ["MP",Age] = -1;
                    }
                }
                DataPlan ["FindType"] = 1;
                DataPlan ["FindBasis"] = 1;
                DataPlan ["TargType"] = 1;
                DataPlan ["TargAge"] = AgeE;
                // DataReg copies DataPlan before TargAmount is set. DataPlan's target then becomes
                // 0, and DataReg's is set to the face below.
                DataReg.Import (DataPlan);
                DataPlan ["TargAmount"] = 0;
                // The found premium at AgeS is written to every paying age, and Values gives the
                // cash value at AgeE - 1.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Find");
                Premium = DataOut.GetDecimal ("MP", AgeS);
                for (Age = AgeS; Age < AgeE; Age++) {
                    if (Age > PayAge) {
                        DataPlan ["MP",Age] = 0m;
                    } else {
                        DataPlan ["MP",Age] = Premium;
                    }
                }
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Values");
                DataBank ["PremMature"] = TextForm.SetDollar (Premium, 2);
                DataBank ["CV100Mature"] = TextForm.SetDollar (DataOut.GetDecimal ("ISV", AgeE - 1), 0);
                // The second solve targets a cash value equal to the face at the stop age.
                DataReg ["TargAmount"] = FaceAmount;
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataReg, DataOut, "Find");
                Premium = DataOut.GetDecimal ("MP", AgeS);
                for (Age = AgeS; Age < AgeE; Age++) {
                    if (Age > PayAge) {
                        DataReg ["MP",Age] = 0m;
                    } else {
                        DataReg ["MP",Age] = Premium;
                    }
                }
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataReg, DataOut, "Values");
                DataBank ["PremEndow"] = TextForm.SetDollar (Premium, 2);
                DataBank ["CV100Endow"] = TextForm.SetDollar (DataOut.GetDecimal ("ISV", AgeE - 1), 0);
                // The entered age is shown again by adding back the 1.
                DataBank ["PayToAge"] = TextForm.SetInteger (PayAge + 1);
                // Preselects the DataREG solution. Exit_Lump imports DataMEC only when optAgePay
                // is 0.
                DataBank ["optAgePay"] = "1";
                DataBank ["DataMEC"] = DataPlan;
                DataBank ["DataREG"] = DataReg;
                break;
            // Given a modal premium, counts how many leading years it must be paid. The first
            // count is until the plan no longer lapses. The second, continuing from there, is
            // until the cash value at the stop age reaches the face.
            case "VanishCalc":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataOut = new Packet ();
                DataPlan = new Packet ();
                DataReg = new Packet ();
                DataPlan.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                LumpSum = TextForm.GetDecimal (DataBank.GetString ("LumpSum"));
                // The lump sum and modal premium are parsed from the page's text.
                ModalPremium = TextForm.GetDecimal (DataBank.GetString ("ModalPremium"));
                DataPlan ["Premium"] = LumpSum;
                AgeS = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                FaceAmount = DataIn.GetDecimal ("DBA", AgeS);
                // Both schedules start with no premium and DBO 1 for every age.
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataPlan ["MP",Age] = 0m;
                }
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataPlan ["DBO",Age] = 1;
                }
                DataReg.Import (DataPlan);
                xAgeMax = AgeE - AgeS;
                ILapse = 0;
                // As in Setup, the first trial pays for 1 year with a lump sum, or 6 years without
                // one.
                if (LumpSum > 0) {
                    wCnt = 0;
                } else {
                    wCnt = 5;
                }
                // One more year of ModalPremium is added per pass until ILapse is 0 or every year
                // pays.
                do {
                    wCnt++;
                    for (Age = AgeS; Age < AgeS + wCnt; Age++) {
                        DataPlan ["MP",Age] = ModalPremium;
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Values");
                    ILapse = DataOut.GetInt32 ("ILapse");
                } while (ILapse > 0 && wCnt < xAgeMax);
                // PayMature is the number of premium years found, not an age.
                DataBank ["PayMature"] = TextForm.SetReal (wCnt, 0);
                DataBank ["CV100Mature"] = TextForm.SetDollar (DataOut.GetDecimal ("ISV", AgeE - 1), 0);
                // wCnt is not reset, so DataReg's first trial pays one year more than the count
                // above. For example, if the lapse search stopped at 14, this loop starts at 15
                // and stops once ISV at AgeE - 1 reaches FaceAmount or every year is paid.
                do {
                    wCnt++;
                    for (Age = AgeS; Age < AgeS + wCnt; Age++) {
                        DataReg ["MP",Age] = ModalPremium;
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataReg, DataOut, "Values");
                } while (DataOut.GetDecimal ("ISV", AgeE - 1) < FaceAmount && wCnt < xAgeMax);
                DataBank ["PayEndow"] = TextForm.SetReal (wCnt, 0);
                DataBank ["CV100Endow"] = TextForm.SetDollar (DataOut.GetDecimal ("ISV", AgeE - 1), 0);
                // optPremPay "1" preselects DataREG in Exit_Lump.
                DataBank ["PremVanish"] = TextForm.SetDollar (ModalPremium, 2);
                DataBank ["optPremPay"] = "1";
                DataBank ["DataMEC"] = DataPlan;
                DataBank ["DataREG"] = DataReg;
                break;
            // Solves for the single lump sum, with no premiums or withdrawals, that reaches
            // LumpTargetCV at LumpTargetAge. The face is allowed to grow, and AllowMEC is set to
            // true.
            case "LumpCalc":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                TargetAge = DataBank.GetInt32 ("LumpTargetAge");
                TargetCV = DataBank.GetDecimal ("LumpTargetCV");
                DataOut = new Packet ();
                DataPlan = new Packet ();
                DataPlan.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                MinAmount = DataBank.GetDecimal ("LumpMinFace");
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataIn, DataOut, "GetInfo");
                DBAMin = DataOut.GetDecimal ("DBAMin");
                DBAMax = DataOut.GetDecimal ("DBAMax");
                // Clamps the minimum face into the product's range. For example, DBAMin 25000,
                // DBAMax 10000000 and LumpMinFace 10000 give 25000.
                MinAmount = Math.Min (DBAMax, Math.Max (DBAMin, MinAmount));
                AgeS = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataPlan ["MP",Age] = 0m;
                    DataPlan ["MW",Age] = 0m;
                    DataPlan ["DBA",Age] = MinAmount;
                    DataPlan ["DBO",Age] = 1;
                }
                // FindType 0 with target type 1 aims at TargetCV at TargetAge.
                DataPlan ["FindType"] = 0;
                DataPlan ["FindBasis"] = 1;
                DataPlan ["TargType"] = 1;
                DataPlan ["TargAge"] = TargetAge;
                DataPlan ["TargAmount"] = TargetCV;
                DataPlan ["AllowMEC"] = true;
                Meter = new PopupMeter (Form.ActiveForm);
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "AmountWhereMaxCoversFind", new CallbackProdCalcProgress (Meter.CallbackProgress));
                Meter.MeterOff ();
                // The face only grows: it is the larger of the planned face and the solved face.
                Face = Math.Max (DataPlan.GetDecimal ("DBA", AgeS), DataOut.GetDecimal ("DBA", AgeS));
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataPlan ["DBA",Age] = Face;
                }
                // Guidelines for the final face are attached before Find solves for the lump. The
                // result is read from DataOut's Premium and written back into DataPlan.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Guidelines");
                Guide = new Packet ();
                Guide.Import (DataOut);
                DataPlan ["Guidelines"] = Guide;
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Find");
                LumpSum = DataOut.GetDecimal ("Premium");
                DataBank ["LumpMEC"] = TextForm.SetDollar (LumpSum, 0);
                DataPlan ["Premium"] = LumpSum;
                DataBank ["FaceMEC"] = TextForm.SetDollar (Face, 0);
                // Exit_Lump imports this packet for option 6.
                DataBank ["DataMEC"] = DataPlan;
                break;
            // Maximises cash value for a given lump sum and premium. A face is solved with
            // AllowMEC false into DataReg, and, when a lump is given, with AllowMEC true into
            // DataPlan. Each is valued at the CVAge row.
            case "MaxCVCalc":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                Lump = DataBank.GetDecimal ("MaxCVLump");
                Prem = DataBank.GetDecimal ("MaxCVPrem");
                DataOut = new Packet ();
                DataPlan = new Packet ();
                DataReg = new Packet ();
                DataPlan.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                // Starts the face search from 10000, clamped into the product's DBA range.
                Face = 10000;
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataIn, DataOut, "GetInfo");
                DBAMin = DataOut.GetDecimal ("DBAMin");
                DBAMax = DataOut.GetDecimal ("DBAMax");
                Face = Math.Min (DBAMax, Math.Max (DBAMin, Face));
                AgeS = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                // Below start age 50 the value is read at the row before 65. Otherwise it is read
                // at the row before start age plus 20, so age 55 reads row 74 and labels it 75.
                if (AgeS < 50) {
                    DataBank ["A65"] = "65";
                    CVAge = 64;
                } else {
                    DataBank ["A65"] = (AgeS + 20).ToString ();
                    CVAge = AgeS + 19;
                }
                DataPlan ["Premium"] = Lump;
                // Without a lump sum the premium is raised to a per-mode floor: 300 annual, 150
                // semiannual, 75 quarterly, 25 monthly. For example, a monthly 20 becomes 25.
                if (Lump == 0) {
                    if (DataIn.GetInt32 ("ModePrem") == 0) {
                        if (Prem < 300) {
                            Prem = 300;
                        }
                    } else {
                        if (DataIn.GetInt32 ("ModePrem") == 1) {
                            if (Prem < 150) {
                                Prem = 150;
                            }
                        } else {
                            if (DataIn.GetInt32 ("ModePrem") == 2) {
                                if (Prem < 75) {
                                    Prem = 75;
                                }
                            } else {
                                if (DataIn.GetInt32 ("ModePrem") == 3) {
                                    if (Prem < 25) {
                                        Prem = 25;
                                    }
                                }
                            }
                        }
                    }
                }
                // Every age gets the premium, no withdrawal, the starting face and DBO 2.
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataPlan ["MP",Age] = Prem;
                    DataPlan ["MW",Age] = 0m;
                    DataPlan ["DBA",Age] = Face;
                    DataPlan ["DBO",Age] = 2;
                }
                // For class 2 only: if GSP exceeds 75% of the lump and the premium is under 75% of
                // GMP, the plan moves to class 1. The face is then re-clamped to that class's DBA
                // range. For example, lump 0, premium 300 and GMP 1000 switch the class.
                if (DataPlan.GetInt32 ("Class") == 2) {
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Guidelines");
                    GSP = DataOut.GetDecimal ("GSP");
                    GMP = DataOut.GetDecimal ("GMP");
                    if (GSP > Lump * 0.75m && Prem < GMP * 0.75m) {
                        DataPlan ["Class"] = 1;
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "GetInfo");
                        DBAMin = DataOut.GetDecimal ("DBAMin");
                        DBAMax = DataOut.GetDecimal ("DBAMax");
                        Face = Math.Min (DBAMax, Math.Max (DBAMin, Face));
                        for (Age = AgeS; Age < AgeE; Age++) {
                            DataPlan ["MP",Age] = Prem;
                            DataPlan ["DBA",Age] = Face;
                        }
                    }
                }
                // DataReg copies the plan after any class change, so both solves share class,
                // premium and starting face.
                DataReg.Import (DataPlan);
                DataReg ["AllowMEC"] = false;
                Meter = new PopupMeter (Form.ActiveForm);
                // GuidelineFind with AllowMEC false returns the face in DataOut's DBA at the start
                // age. That face is written to every age before guidelines and values are
                // computed.
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataReg, DataOut, "GuidelineFind", new CallbackProdCalcProgress (Meter.CallbackProgress));
                Meter.MeterOff ();
                FaceReg = DataOut.GetDecimal ("DBA", AgeS);
                for (Age = AgeS; Age < AgeE; Age++) {
                    DataReg ["DBA",Age] = FaceReg;
                }
                Guide = new Packet ();
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataReg, Guide, "Guidelines");
                DataReg ["Guidelines"] = Guide;
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataReg, DataOut, "Values");
                DataBank ["FaceREG"] = TextForm.SetDollar (FaceReg, 0);
                // The cash value at CVAge is shown for the DataReg plan.
                DataBank ["CVREG65"] = TextForm.SetDollar (DataOut.GetDecimal ("ISV", CVAge), 0);
                // The AllowMEC solve runs only with a lump sum. Otherwise DataMEC is stored with
                // the unsolved starting face.
                if (Lump > 0) {
                    DataPlan ["AllowMEC"] = true;
                    Meter = new PopupMeter (Form.ActiveForm);
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "GuidelineFind", new CallbackProdCalcProgress (Meter.CallbackProgress));
                    Meter.MeterOff ();
                    FaceMEC = DataOut.GetDecimal ("DBA", AgeS);
                    for (Age = AgeS; Age < AgeE; Age++) {
                        DataPlan ["DBA",Age] = FaceMEC;
                    }
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Guidelines");
                    Guide = new Packet ();
                    Guide.Import (DataOut);
                    DataPlan ["Guidelines"] = Guide;
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Values");
                    DataBank ["FaceMEC"] = TextForm.SetDollar (FaceMEC, 0);
                    DataBank ["CVMEC65"] = TextForm.SetDollar (DataOut.GetDecimal ("ISV", CVAge), 0);
                }
                DataBank ["DataMEC"] = DataPlan;
                DataBank ["DataREG"] = DataReg;
                // Preselects DataREG. Exit_Lump imports DataMEC for option 3 only when optMaxCV is
                // 1.
                DataBank ["optMaxCV"] = 0;
                break;
            // Prices return-of-premium versions of the six plan shapes used by LowPremCalc. It
            // then shows the one with the smallest total paid, and stores its packet as Data_ROP.
            case "ReturnOfPremCalc":
                DataProduct = DataBank.GetPacket ("DataProduct");
                DataPerson = DataBank.GetPacket ("DataPerson");
                DataIn = DataBank.GetPacket ("DataIn");
                DataOut = new Packet ();
                DataPlan = new Packet ();
                DataPlanB = new Packet ();
                DataPlanC = new Packet ();
                DataPlanD = new Packet ();
                DataPlanE = new Packet ();
                DataPlanF = new Packet ();
                DataPlan.Import (DataIn);
                ProfX = new ProdProfile ();
                RFile = RPath + @"Product_UL.NETRes";
                MyResFile = new ResFile ();
                MyDir = MyResFile.GetDir (RFile);
                foreach (ResFileDirEntry Entry in MyDir.Directory) {
                    s = Entry.Name.ToUpper ();
                    if (s.StartsWith ("_") && s.EndsWith (".XML")) {
                        RL = new ResLoad ();
                        ProfX.MarkupIn (RL.LoadString (RFile + "|" + s), "Profile");
                    }
                }
                ProductIndex = DataProduct.GetString ("ProductIndex");
                ProfX.Root = "Product(" + ProductIndex + ")";
                ProfS = new ProdProfile ();
                ProfS.Import (ProfX);
                TRProductS = "T10";
                ProfS.Root = "Product(" + TRProductS + ")";
                ProfL = new ProdProfile ();
                ProfL.Import (ProfX);
                TRProductL = "T20";
                ProfL.Root = "Product(" + TRProductL + ")";
                ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "GetInfo");
                DBAMin = DataOut.GetDecimal ("DBAMin");
                DataOut.GetDecimal ("DBAMax");
                AgeMin = ProfS.GetInt32 ("Age().IssueMin");
                AgeMax = ProfS.GetInt32 ("Age().IssueMax");
                TRAgeMin = ProfL.GetInt32 ("Age().IssueMin");
                TRAgeMax = ProfL.GetInt32 ("Age().IssueMax");
                FaceAmount = DataBank.GetDecimal ("ReturnOfPremFace");
                LumpSum = 0;
                // The year count from Setup (default "20") is passed to the calculator as a
                // negative TargAge. ROPYears holds the positive count.
                TargAge = DataBank.GetInt32 ("ReturnOfPremYear") * -1;
                TermMult = DataBank.GetDecimal ("TermMultiplier");
                DataPlan ["Premium"] = LumpSum;
                AgeIssue = DataIn.GetInt32 ("AgeStart");
                AgeE = DataIn.GetInt32 ("AgeStop");
                ROPYears = TargAge * -1;
                // Every age starts with no premium and no withdrawal. The plan packets are copied
                // after the shared settings below are set.
                for (Age = AgeIssue; Age < AgeE; Age++) {
                    DataPlan ["MP",Age] = 0m;
                    DataPlan ["MW",Age] = 0m;
                }
                DataPlan ["FindType"] = 1;
                DataPlan ["FindBasis"] = 1;
                DataPlan ["TargType"] = 1;
                DataPlan ["TargAge"] = TargAge;
                DataPlan ["TargAmount"] = 0;
                DataPlan ["HasTR"] = true;
                DataPlanB.Import (DataPlan);
                DataPlanC.Import (DataPlan);
                DataPlanD.Import (DataPlan);
                DataPlanE.Import (DataPlan);
                DataPlanF.Import (DataPlan);
                PremGuide = new decimal[10];
                PremText = new string[10];
                CashValue = new decimal[10];
                TotalPaid = new decimal[10];
                // A total paid of 10000000 marks a plan that was skipped or failed. The selection
                // loop ignores totals at or above that value.
                TotalPaid [0] = 10000000;
                TotalPaid [1] = 10000000;
                TotalPaid [2] = 10000000;
                TotalPaid [3] = 10000000;
                TotalPaid [4] = 10000000;
                TotalPaid [5] = 10000000;
                TermFaceS = 0;
                TermFaceL = 0;
                BaseFace = 0;
                // Base and term are split exactly as in LowPremCalc, including the class 1 switch
                // for small faces.
                if (TermMult == 0.1m) {
                    if (DBAMin == 100000 && FaceAmount < 200000) {
                        if (FaceAmount >= 150000) {
                            BaseFace = 100000;
                            TermFaceS = FaceAmount - BaseFace;
                            TermFaceL = FaceAmount - BaseFace;
                        } else {
                            DataPlan ["Class"] = 1;
                            DataPlanB ["Class"] = 1;
                            DataPlanC ["Class"] = 1;
                            DataPlanD ["Class"] = 1;
                            TermFaceS = Math.Round (FaceAmount * 0.50m, 0);
                            TermFaceL = TermFaceS;
                            BaseFace = FaceAmount - TermFaceS;
                        }
                    } else {
                        TermFaceS = Math.Round (FaceAmount * 0.50m, 0);
                        TermFaceL = TermFaceS;
                        BaseFace = FaceAmount - TermFaceS;
                    }
                } else {
                    if (DBAMin == 100000 && FaceAmount < 400000) {
                        if (FaceAmount >= 200000) {
                            BaseFace = 100000;
                            TermFaceS = FaceAmount - BaseFace;
                            TermFaceL = FaceAmount - BaseFace;
                        } else {
                            DataPlan ["Class"] = 1;
                            DataPlanB ["Class"] = 1;
                            DataPlanC ["Class"] = 1;
                            DataPlanD ["Class"] = 1;
                            TermFaceS = Math.Round (FaceAmount * 0.75m, 0);
                            TermFaceL = TermFaceS;
                            BaseFace = FaceAmount - TermFaceS;
                        }
                    } else {
                        TermFaceS = Math.Round (FaceAmount * 0.75m, 0);
                        TermFaceL = TermFaceS;
                        BaseFace = FaceAmount - TermFaceS;
                    }
                }
                // When the issue age is inside the "T20" range, AgeMin becomes 99 and TRAgeMax 99.
                // After that, plans A and C run only for issue ages of at least 99, and the upper
                // bound for B and D is 99.
                if (AgeIssue >= TRAgeMin && AgeIssue <= TRAgeMax) {
                    AgeMin = 99;
                    TRAgeMax = 99;
                }
                if (AgeIssue >= AgeMin && AgeIssue <= AgeMax) {
                    FaceBase = BaseFace;
                    FaceTerm = TermFaceS;
                    // A plan is priced only when the split base face is at least DBAMin. Plans E
                    // and F use the same BaseFace test.
                    if (BaseFace >= DBAMin) {
                        PremText [0] = TextForm.SetDollar (FaceBase, 0) + " LEVEL, " + TextForm.SetDollar (FaceTerm, 0) + " 10 YEAR TERM";
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            DataPlan ["MP",Age] = 0m;
                            DataPlan ["DBO",Age] = 1;
                            DataPlan ["DBA",Age] = FaceBase;
                        }
                        DataPlan ["HasTR"] = true;
                        DataPlan ["TRProduct"] = TRProductS;
                        DataPlan ["TRAmount"] = FaceTerm;
                        DataPlan ["TRYears"] = ROPYears;
                        Guide = new Packet ();
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, Guide, "Guidelines");
                        DataPlan ["Guidelines"] = Guide;
                        // The ReturnOfPremium action is given the guideline packet. A zero
                        // ErrorCode means it produced a premium and a total paid.
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "ReturnOfPremium");
                        ErrorCode = DataOut.GetInt32 ("ErrorCode");
                        if (ErrorCode == 0) {
                            PremGuide [0] = DataOut.GetDecimal ("MP", AgeIssue);
                            TotalPaid [0] = DataOut.GetDecimal ("TargAmount");
                            // Pays the found premium for ROPYears and nothing after, so Values
                            // shows the plan as it will be shown. For example, issue age 40 with
                            // 20 years pays ages 40 to 59 and reads the cash value at 59.
                            for (Age = AgeIssue; Age < AgeE; Age++) {
                                if (Age < AgeIssue + ROPYears) {
                                    DataPlan ["MP",Age] = PremGuide [0];
                                } else {
                                    DataPlan ["MP",Age] = 0m;
                                }
                            }
                            ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlan, DataOut, "Values");
                            CashValue [0] = DataOut.GetDecimal ("ISV", AgeIssue + ROPYears - 1);
                        }
                    }
                }
                // Plan B uses the "T20" term on a level base, with the same steps as plan A.
                if (AgeIssue >= TRAgeMin && AgeIssue <= TRAgeMax) {
                    FaceBase = BaseFace;
                    FaceTerm = TermFaceL;
                    if (BaseFace >= DBAMin) {
                        PremText [1] = TextForm.SetDollar (FaceBase, 0) + " LEVEL, " + TextForm.SetDollar (FaceTerm, 0) + " 20 YEAR TERM";
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            DataPlanB ["MP",Age] = 0m;
                            DataPlanB ["DBO",Age] = 1;
                            DataPlanB ["DBA",Age] = FaceBase;
                        }
                        DataPlanB ["HasTR"] = true;
                        DataPlanB ["TRProduct"] = TRProductL;
                        DataPlanB ["TRAmount"] = FaceTerm;
                        DataPlanB ["TRYears"] = ROPYears;
                        Guide = new Packet ();
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanB, Guide, "Guidelines");
                        DataPlanB ["Guidelines"] = Guide;
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanB, DataOut, "ReturnOfPremium");
                        ErrorCode = DataOut.GetInt32 ("ErrorCode");
                        if (ErrorCode == 0) {
                            PremGuide [1] = DataOut.GetDecimal ("MP", AgeIssue);
                            TotalPaid [1] = DataOut.GetDecimal ("TargAmount");
                            for (Age = AgeIssue; Age < AgeE; Age++) {
                                if (Age < AgeIssue + ROPYears) {
                                    DataPlanB ["MP",Age] = PremGuide [1];
                                } else {
                                    DataPlanB ["MP",Age] = 0m;
                                }
                            }
                            ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanB, DataOut, "Values");
                            CashValue [1] = DataOut.GetDecimal ("ISV", AgeIssue + ROPYears - 1);
                        }
                    }
                }
                // Plan C uses the "T10" term with DBO 2.
                if (AgeIssue >= AgeMin && AgeIssue <= AgeMax) {
                    FaceBase = BaseFace;
                    FaceTerm = TermFaceS;
                    if (BaseFace >= DBAMin) {
                        PremText [2] = TextForm.SetDollar (FaceBase, 0) + " INCREASING, " + TextForm.SetDollar (FaceTerm, 0) + " 10 YEAR TERM";
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            DataPlanC ["MP",Age] = 0m;
                            DataPlanC ["DBO",Age] = 2;
                            DataPlanC ["DBA",Age] = FaceBase;
                        }
                        DataPlanC ["HasTR"] = true;
                        DataPlanC ["TRProduct"] = TRProductS;
                        DataPlanC ["TRAmount"] = FaceTerm;
                        DataPlanC ["TRYears"] = ROPYears;
                        Guide = new Packet ();
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanC, Guide, "Guidelines");
                        DataPlanC ["Guidelines"] = Guide;
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanC, DataOut, "ReturnOfPremium");
                        ErrorCode = DataOut.GetInt32 ("ErrorCode");
                        if (ErrorCode == 0) {
                            PremGuide [2] = DataOut.GetDecimal ("MP", AgeIssue);
                            TotalPaid [2] = DataOut.GetDecimal ("TargAmount");
                            for (Age = AgeIssue; Age < AgeE; Age++) {
                                if (Age < AgeIssue + ROPYears) {
                                    DataPlanC ["MP",Age] = PremGuide [2];
                                } else {
                                    DataPlanC ["MP",Age] = 0m;
                                }
                            }
                            ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanC, DataOut, "Values");
                            CashValue [2] = DataOut.GetDecimal ("ISV", AgeIssue + ROPYears - 1);
                        }
                    }
                }
                // Plan D uses the "T20" term with DBO 2.
                if (AgeIssue >= TRAgeMin && AgeIssue <= TRAgeMax) {
                    FaceBase = BaseFace;
                    FaceTerm = TermFaceL;
                    if (BaseFace >= DBAMin) {
                        PremText [3] = TextForm.SetDollar (FaceBase, 0) + " INCREASING, " + TextForm.SetDollar (FaceTerm, 0) + " 20 YEAR TERM";
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            DataPlanD ["MP",Age] = 0m;
                            DataPlanD ["DBO",Age] = 2;
                            DataPlanD ["DBA",Age] = FaceBase;
                        }
                        DataPlanD ["HasTR"] = true;
                        DataPlanD ["TRProduct"] = TRProductL;
                        DataPlanD ["TRAmount"] = FaceTerm;
                        DataPlanD ["TRYears"] = ROPYears;
                        Guide = new Packet ();
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanD, Guide, "Guidelines");
                        DataPlanD ["Guidelines"] = Guide;
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanD, DataOut, "ReturnOfPremium");
                        ErrorCode = DataOut.GetInt32 ("ErrorCode");
                        if (ErrorCode == 0) {
                            PremGuide [3] = DataOut.GetDecimal ("MP", AgeIssue);
                            TotalPaid [3] = DataOut.GetDecimal ("TargAmount");
                            for (Age = AgeIssue; Age < AgeE; Age++) {
                                if (Age < AgeIssue + ROPYears) {
                                    DataPlanD ["MP",Age] = PremGuide [3];
                                } else {
                                    DataPlanD ["MP",Age] = 0m;
                                }
                            }
                            ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanD, DataOut, "Values");
                            CashValue [3] = DataOut.GetDecimal ("ISV", AgeIssue + ROPYears - 1);
                        }
                    }
                }
                // Plan E puts the whole face on a level base with no term.
                FaceBase = FaceAmount;
                if (BaseFace >= DBAMin) {
                    PremText [4] = TextForm.SetDollar (FaceBase, 0) + " LEVEL";
                    for (Age = AgeIssue; Age < AgeE; Age++) {
                        DataPlanE ["MP",Age] = 0m;
                        DataPlanE ["DBO",Age] = 1;
                        DataPlanE ["DBA",Age] = FaceBase;
                    }
                    DataPlanE ["HasTR"] = false;
                    Guide = new Packet ();
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanE, Guide, "Guidelines");
                    DataPlanE ["Guidelines"] = Guide;
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanE, DataOut, "ReturnOfPremium");
                    ErrorCode = DataOut.GetInt32 ("ErrorCode");
                    if (ErrorCode == 0) {
                        PremGuide [4] = DataOut.GetDecimal ("MP", AgeIssue);
                        TotalPaid [4] = DataOut.GetDecimal ("TargAmount");
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            if (Age < AgeIssue + ROPYears) {
                                DataPlanE ["MP",Age] = PremGuide [4];
                            } else {
                                DataPlanE ["MP",Age] = 0m;
                            }
                        }
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanE, DataOut, "Values");
                        CashValue [4] = DataOut.GetDecimal ("ISV", AgeIssue + ROPYears - 1);
                    }
                }
                // Plan F puts the whole face on an increasing base with no term.
                FaceBase = FaceAmount;
                if (BaseFace >= DBAMin) {
                    PremText [5] = TextForm.SetDollar (FaceBase, 0) + " INCREASING";
                    for (Age = AgeIssue; Age < AgeE; Age++) {
                        DataPlanF ["MP",Age] = 0m;
                        DataPlanF ["DBO",Age] = 2;
                        DataPlanF ["DBA",Age] = FaceBase;
                    }
                    DataPlanF ["HasTR"] = false;
                    Guide = new Packet ();
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanF, Guide, "Guidelines");
                    DataPlanF ["Guidelines"] = Guide;
                    ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanF, DataOut, "ReturnOfPremium");
                    ErrorCode = DataOut.GetInt32 ("ErrorCode");
                    if (ErrorCode == 0) {
                        PremGuide [5] = DataOut.GetDecimal ("MP", AgeIssue);
                        TotalPaid [5] = DataOut.GetDecimal ("TargAmount");
                        for (Age = AgeIssue; Age < AgeE; Age++) {
                            if (Age < AgeIssue + ROPYears) {
                                DataPlanF ["MP",Age] = PremGuide [5];
                            } else {
                                DataPlanF ["MP",Age] = 0m;
                            }
                        }
                        ProdCalcLoad.Invoke (RPath, ProfX.GetString ("ObjCalc"), ProfX, DataPerson, DataPlanF, DataOut, "Values");
                        CashValue [5] = DataOut.GetDecimal ("ISV", AgeIssue + ROPYears - 1);
                    }
                }
                // Chooses the smallest positive total paid below the sentinel. Ties go to the
                // later plan because the comparison is <=. The premium text, total and cash value,
                // and face text are written for the chosen plan.
                Lowest = 10000001;
                for (i = 0; i < 6; i++) {
                    if (TotalPaid [i] > 0 && TotalPaid [i] < 10000000 && TotalPaid [i] <= Lowest) {
                        Lowest = TotalPaid [i];
                        DataBank ["txtPremium"] = "PAY " + TextForm.SetDollar (PremGuide [i], 2) + " " + DataBank.GetString ("pMode") + " FOR " + ROPYears.ToString () + " YEARS";
                        DataBank ["txtTargetCV"] = "TOTAL PAID: " + TextForm.SetDollar (TotalPaid [i], 0) + "  /  CASH VALUE: " + TextForm.SetDollar (CashValue [i], 0);
                        DataBank ["txtFaceAmount"] = PremText [i];
                        // The matching packet is stored as Data_ROP so that Exit_ReturnOfPrem can
                        // import it.
                        if (i == 0) {
                            DataBank ["Data_ROP"] = DataPlan;
                        }
                        if (i == 1) {
                            DataBank ["Data_ROP"] = DataPlanB;
                        }
                        if (i == 2) {
                            DataBank ["Data_ROP"] = DataPlanC;
                        }
                        if (i == 3) {
                            DataBank ["Data_ROP"] = DataPlanD;
                        }
                        if (i == 4) {
                            DataBank ["Data_ROP"] = DataPlanE;
                        }
                        if (i == 5) {
                            DataBank ["Data_ROP"] = DataPlanF;
                        }
                    }
                    // This is checked after each index. The no-solution text and DataPlanF are
                    // written whenever no plan has qualified so far, and a later qualifying plan
                    // replaces them.
                    if (Lowest == 10000001) {
                        DataBank ["txtPremium"] = "THERE IS NO RETURN OF PREMIUM";
                        DataBank ["txtTargetCV"] = "SOLUTION FOR THIS SITUATION.";
                        DataBank ["txtFaceAmount"] = "";
                        DataBank ["Data_ROP"] = DataPlanF;
                    }
                }
                break;
            // Commits the chosen return-of-premium plan. DataIn is cleared first so that no keys
            // from the old inputs remain, then filled from Data_ROP.
            case "Exit_ReturnOfPrem":
                DataIn = DataBank.GetPacket ("DataIn");
                DataIn.Reset ();
                DataIn.Import (DataBank.GetPacket ("Data_ROP"));
                break;
            // Choice indexes 0 to 5 map directly to Data_A to Data_F. Any other value leaves
            // DataIn empty after the reset.
            case "Exit_LowPrem":
                DataIn = DataBank.GetPacket ("DataIn");
                DataIn.Reset ();
                if (DataBank.GetInt32 ("optLowPrem") == 0) {
                    DataIn.Import (DataBank.GetPacket ("Data_A"));
                } else {
                    if (DataBank.GetInt32 ("optLowPrem") == 1) {
                        DataIn.Import (DataBank.GetPacket ("Data_B"));
                    } else {
                        if (DataBank.GetInt32 ("optLowPrem") == 2) {
                            DataIn.Import (DataBank.GetPacket ("Data_C"));
                        } else {
                            if (DataBank.GetInt32 ("optLowPrem") == 3) {
                                DataIn.Import (DataBank.GetPacket ("Data_D"));
                            } else {
                                if (DataBank.GetInt32 ("optLowPrem") == 4) {
                                    DataIn.Import (DataBank.GetPacket ("Data_E"));
                                } else {
                                    if (DataBank.GetInt32 ("optLowPrem") == 5) {
                                        DataIn.Import (DataBank.GetPacket ("Data_F"));
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            // This mapping matches the four options LowPremCalc shows for the "T10"-only age
            // range: 0 is A, 1 is C, 2 is E, 3 is F.
            case "Exit_LowPrem2":
                DataIn = DataBank.GetPacket ("DataIn");
                DataIn.Reset ();
                if (DataBank.GetInt32 ("optLowPrem") == 0) {
                    DataIn.Import (DataBank.GetPacket ("Data_A"));
                } else {
                    if (DataBank.GetInt32 ("optLowPrem") == 1) {
                        DataIn.Import (DataBank.GetPacket ("Data_C"));
                    } else {
                        if (DataBank.GetInt32 ("optLowPrem") == 2) {
                            DataIn.Import (DataBank.GetPacket ("Data_E"));
                        } else {
                            if (DataBank.GetInt32 ("optLowPrem") == 3) {
                                DataIn.Import (DataBank.GetPacket ("Data_F"));
                            }
                        }
                    }
                }
                break;
            // This mapping matches the two no-term options shown outside both term age ranges: 0
            // is E, 1 is F.
            case "Exit_LowPrem3":
                DataIn = DataBank.GetPacket ("DataIn");
                DataIn.Reset ();
                if (DataBank.GetInt32 ("optLowPrem") == 0) {
                    DataIn.Import (DataBank.GetPacket ("Data_E"));
                } else {
                    if (DataBank.GetInt32 ("optLowPrem") == 1) {
                        DataIn.Import (DataBank.GetPacket ("Data_F"));
                    }
                }
                break;
            // Commits the single solution that LevelPremCalc, WithdrawalCalc or WithdrawalPremium
            // stored in Data_A.
            case "Exit_LevelPrem":
                DataIn = DataBank.GetPacket ("DataIn");
                DataIn.Reset ();
                DataIn.Import (DataBank.GetPacket ("Data_A"));
                break;
            // Chooses between DataMEC and DataREG according to the page the user came from.
            // Options other than 1, 2, 3 and 6 leave DataIn empty after the reset.
            case "Exit_Lump":
                DataIn = DataBank.GetPacket ("DataIn");
                DataIn.Reset ();
                PlanOptions = DataBank.GetInt32 ("PlanOptions");
                // For the pay-years and pay-age pages, a choice of 0 imports DataMEC and any other
                // value imports DataREG.
                if (PlanOptions == 1) {
                    if (DataBank.GetInt32 ("optPremPay") == 0) {
                        DataIn.Import (DataBank.GetPacket ("DataMEC"));
                    } else {
                        DataIn.Import (DataBank.GetPacket ("DataREG"));
                    }
                } else {
                    if (PlanOptions == 2) {
                        if (DataBank.GetInt32 ("optAgePay") == 0) {
                            DataIn.Import (DataBank.GetPacket ("DataMEC"));
                        } else {
                            DataIn.Import (DataBank.GetPacket ("DataREG"));
                        }
                    } else {
                        // For the MaxCV page the test is reversed: only optMaxCV 1 imports
                        // DataMEC.
                        if (PlanOptions == 3) {
                            if (DataBank.GetInt32 ("optMaxCV") == 1) {
                                DataIn.Import (DataBank.GetPacket ("DataMEC"));
                            } else {
                                DataIn.Import (DataBank.GetPacket ("DataREG"));
                            }
                        } else {
                            // The lump-sum page has only the DataMEC solution from LumpCalc.
                            if (PlanOptions == 6) {
                                DataIn.Import (DataBank.GetPacket ("DataMEC"));
                            }
                        }
                    }
                }
                break;
            // Any unrecognised action throws with its name in the message.
            default:
                throw new Exception ("Unknown action \"" + Action + "\"");
            }
        }
    }
}

/*
 * A plug-in module for the host's External base that runs one of four actions on a shared DataBank
 * packet, chosen by an action string. "Setup" writes default inputs and display labels from the
 * person, input and product packets. "CalcSavings" projects a lump sum in an account taxed each
 * year over 15 years. "CalcMEC" loads a product profile, has the product calculator find a face
 * amount, guideline premiums and policy values, then compares after-tax 15th-year cash value with
 * the Net15 that "CalcSavings" wrote, so that action must run first. Both calculator actions write
 * their working packet back into DataIn.
 */
using System;
using System.Windows.Forms;
using Library;

namespace UL_FamilyLifeInsurancePartnership
{
    /// <summary>
    /// The host calls DoModule with an action name, and the subclass reads and writes its results
    /// through the shared DataBank.
    /// </summary>
    public class UL_FamilyLifeInsurancePartnership : External
    {
        public UL_FamilyLifeInsurancePartnership()
        {
            AssemblyInfo Info = new AssemblyInfo();
            this.VNum = Info.Version.ToString();
            this.Comment = Info.Description;
            // RPath is the folder later used to find Product_UL.NETRes and is passed to every
            // ProdCalcLoad.Invoke call.
            this.RPath = Info.RPath;

            // The reported version becomes "1", replacing the assembly version assigned above.
            this.VNum = "1";
        }

        public override void DoModule(Packet DataBank, string Action)
        {
            

            // Only "CalcMEC" uses this face amount, and it resets it to zero before use.
            decimal iTAM = 0;

            switch (Action)
            {
                case "Setup":
                {
                    Packet   pktDataPerson  = DataBank.GetPacket("DataPerson");
                    Packet   pktIn          = DataBank.GetPacket("DataIn");
                    Packet   pktDataProduct = DataBank.GetPacket("DataProduct");
                    
                    // Defaults are stored as display text; "CalcSavings" and "CalcMEC" parse them
                    // with TextForm.GetDecimal and scale the rate and tax by 0.01, so they hold
                    // percent figures.
                    DataBank["LumpSum"] = "25000";
                    DataBank["iRate"]   = "3.00%";
                    DataBank["TB"]      = "25%";
                    DataBank["CFirst"]  = pktDataPerson.GetString("ClientNameFirst").ToUpper();
                    // Sex code 0 gives MALE; any other value gives FEMALE.
                    if (pktDataPerson.GetInt32("ClientSex") == 0) DataBank["CSex"] = "MALE";
                    else                                          DataBank["CSex"] = "FEMALE";
                    DataBank["AA"] = pktDataPerson.GetInt32("ClientAge").ToString();
                    
                    int iClassIdx = pktIn.GetInt32("Class");
                    // Class index 0 is smoker standard and 1 is nonsmoker standard; any other
                    // value, including a negative one, falls through to nonsmoker preferred.
                    if (iClassIdx == 0)      DataBank["Class"] = "SMOKER STANDARD";
                    else if (iClassIdx == 1) DataBank["Class"] = "NONSMOKER STANDARD";
                    else                     DataBank["Class"] = "NONSMOKER PREFERRED";
                    DataBank["Product"] = pktDataProduct.GetString("ProductName").ToUpper();
                    
                    // A UL product class wins over the product type. If neither test matches,
                    // ProductType is left as it was.
                    if (pktDataProduct.GetString("ProductClass").ToUpper() == "UL")
                    {
                        DataBank["ProductType"] = "UNIVERSAL LIFE";
                        return;
                    }
                    if (pktDataProduct.GetString("ProductType").ToUpper() == "TERM")
                    {
                        DataBank["ProductType"] = "TERM LIFE INSURANCE";
                        return;
                    }
                    return;
                }
                case "CalcSavings":
                {
                    decimal iLump = TextForm.GetDecimal(DataBank.GetString("LumpSum"));
                    // Any lump sum below 5000 is raised to 5000, so an input of 2000 is computed
                    // as 5000.
                    if (iLump < 5000) iLump = 5000;

                    // Percent figures become fractions: 3.00 gives 0.03 and 25 gives 0.25.
                    decimal iIRate = TextForm.GetDecimal(DataBank.GetString("iRate")) * 0.01m;
                    decimal iTB    = TextForm.GetDecimal(DataBank.GetString("TB"))    * 0.01m;

                    // The first-year net is the lump plus interest less tax on that interest:
                    // 25000 + 750 - 187.50 = 25562.50.
                    decimal iNet1 = iLump * (1 + iIRate) - (iLump * iIRate * iTB);
                    // The after-tax rate is 0.03 × 0.75 = 0.0225, later shown as 2.25.
                    decimal iAT   = iIRate * (1 - iTB);

                    int iYear = 0;
                    decimal iBalance = iLump;
                    decimal iBalancePrior = 0;
                    decimal iGInt     = 0;
                    decimal iGTax     = 0;
                    // The body runs 15 times. Afterwards iBalancePrior holds the balance before
                    // the last pass, and iGInt and iGTax hold that pass's interest and tax.
                    do
                    {
                        // Each pass grows the balance by iIRate × (1 - iTB), so the first pass
                        // reproduces iNet1 and the last leaves about 25000 × 1.0225^15, roughly
                        // 34,900.
                        iBalancePrior = iBalance;
                        iGInt         = iBalancePrior * iIRate;
                        iGTax         = iGInt * iTB;
                        iBalance      = iBalancePrior + iGInt - iGTax;
                        iYear        += 1;
                    } while (iYear < 15);

                    // Year-one figures are recomputed from the lump rather than taken from the
                    // loop.
                    DataBank["Lump1"]  = TextForm.SetDollar(iLump, 0);
                    DataBank["Int1"]   = TextForm.SetReal  (iLump * iIRate, 0);
                    DataBank["Tax1"]   = TextForm.SetReal  (iLump * iIRate * iTB, 0);
                    DataBank["Net1"]   = TextForm.SetDollar(iNet1, 0);

                    DataBank["Int15"]  = TextForm.SetReal  (iGInt, 0);
                    DataBank["Tax15"]  = TextForm.SetReal  (iGTax, 0);
                    // Net14 is the balance entering year 15. Net15 is the final balance, which
                    // "CalcMEC" later parses back from this dollar text.
                    DataBank["Net14"]  = TextForm.SetDollar(iBalancePrior, 0);
                    DataBank["Net15"]  = TextForm.SetDollar(iBalance, 0);

                    // The fraction is multiplied by 100 before formatting, so 0.0225 shows as 2.25
                    // with two decimals.
                    DataBank["AT"]     = TextForm.SetPercent(iAT * 100.0m, 2);
                    return;
                }
                case "CalcMEC":
                {
                    Packet pktIn         = DataBank.GetPacket("DataIn");
                    Packet pktProduct    = DataBank.GetPacket("DataProduct");
                    Packet pktData       = DataBank.GetPacket("DataPerson");
                    Packet pktDataOut    = new Packet();
                    // Changes go to a copy of DataIn, which replaces DataIn's contents only at the
                    // end of this action.
                    Packet pktWork       = new Packet();
                    
                    pktWork.Import(pktIn);

                    ProdProfile ProfX = new ProdProfile();
                    string sPath = RPath + "Product_UL.NETRes";
                    ResFile resF = new ResFile();
                    ResFileDir resFD = resF.GetDir(sPath);
                    // The profile merges every resource entry whose upper-cased name starts with
                    // "_" and ends with ".XML". Each entry is loaded by the path, a "|" and the
                    // entry name.
                    foreach (ResFileDirEntry resFDE in resFD.Directory)
                    {
                        string K = resFDE.Name.ToUpper();
                        if (K.StartsWith("_") && K.EndsWith(".XML"))
                        {
                            ResLoad resL = new ResLoad();
                            ProfX.MarkupIn(resL.LoadString(sPath + "|" + K), "Profile");
                        }
                    }
                    string sIndex = pktProduct.GetString("ProductIndex");
                    // The root selects which product inside the merged profile the calculator
                    // reads, using the product's index.
                    ProfX.Root = "Product(" + sIndex + ")";

                    iTAM               = 0;
                    decimal iLump      = TextForm.GetDecimal(DataBank.GetString("LumpSum"));
                    if (iLump < 5000) iLump = 5000;

                    int iAgeS = pktIn.GetInt32("AgeStart");
                    int iAgeL = pktIn.GetInt32("AgeStop");
                    
                    // Rider flags are switched off and any AIR array is removed, so the solve
                    // covers the base policy alone.
                    pktWork["HasW"]    = false;
                    pktWork["HasADB"]  = false;
                    pktWork["HasCR"]   = false;
                    pktWork["HasTR"]   = false;
                    if (pktWork.TestArray("AIR")) pktWork.DropArray("AIR");

                    pktWork["Premium"] = iLump;
                    // Planned and withdrawal amounts are zeroed for each age from AgeStart up to
                    // but not including AgeStop. If AgeStop is not above AgeStart, none are set.
                    for (int iT = iAgeS; iT < iAgeL; iT++)
                    {
                        pktWork["MP", iT] = 0m;
                        pktWork["MW", iT] = 0m;
                    }
                    pktWork["Find"] = iLump;

                    // The finally block turns the meter off even when the calculator throws.
                    PopupMeter meter = new PopupMeter(Form.ActiveForm);
                    try
                    {
                    // With chkMEC unchecked, death benefit option 2 and MEC disallowed go to
                    // "AmountFromTAMRA". When checked, option 1 and MEC allowed go to
                    // "AmountFromMaxSingle".
                    if (!DataBank.GetBoolean("chkMEC"))
                    { // for MEC Target
                        pktWork["AllowMEC"] = false;
                        for (int iT = iAgeS; iT < iAgeL; iT++)
                        {
                            pktWork["DBO", iT] = 2;
                        }
                        ProdCalcLoad.Invoke(RPath, ProfX.GetString("ObjCalc"), ProfX, pktData, pktWork, pktDataOut, "AmountFromTAMRA", new CallbackProdCalcProgress(meter.CallbackProgress));
                    }
                    else
                    { // for MEC
                        pktWork["AllowMEC"] = true;
                        for (int iT = iAgeS; iT < iAgeL; iT++)
                        {
                            pktWork["DBO", iT] = 1;
                        }
                        ProdCalcLoad.Invoke(RPath, ProfX.GetString("ObjCalc"), ProfX, pktData, pktWork, pktDataOut, "AmountFromMaxSingle", new CallbackProdCalcProgress(meter.CallbackProgress));
                    }
                    }
                    finally
                    {
                        meter.MeterOff();
                    }

                    decimal iA = pktDataOut.GetDecimal("DBA", iAgeS);
                    // The amount is cut to whole thousands and one thousand is always added:
                    // 84,250 gives 85,000, and exactly 84,000 also gives 85,000. The int cast
                    // throws OverflowException if iA / 1000 exceeds the int range.
                    decimal iTAMTemp = (int)(iA / 1000) + 1;
                    iTAM = (iTAMTemp * 1000);
                    // Only an exact result of 101,000 is lowered to 100,000; any larger result is
                    // kept.
                    if (iTAM == 101000m) iTAM = 100000m;

                    for (int iT = iAgeS; iT < iAgeL; iT++)
                    {
                        // The rounded face amount is fixed for every age before the guideline and
                        // value runs.
                        pktWork["DBA", iT] = iTAM;
                    }
                    DataBank["FaceAmount1"] = TextForm.SetDollar(iTAM, 0);
                    
                    // Compute Costs
                    ProdCalcLoad.Invoke(RPath, ProfX.GetString("ObjCalc"), ProfX, pktData, pktWork, pktDataOut, "Guidelines");
                    decimal iMin = pktDataOut.GetDecimal("MAP");
                    decimal iMax = pktDataOut.GetDecimal("TAP");
                    DataBank["MinPrem"]     = TextForm.SetDollar(iMin, 0);
                    // Fifteen-year totals are the annual minimum and target premiums times 15.
                    DataBank["MinPrem15"]   = TextForm.SetDollar((iMin * 15), 0);
                    DataBank["TargetPrem"]  = TextForm.SetDollar(iMax, 0);
                    DataBank["TargetPrem15"]= TextForm.SetDollar((iMax * 15), 0);
                    
                    // The guideline output is copied into its own packet because pktDataOut is
                    // reused by the "Values" call next.
                    Packet pktRet = new Packet();
                    pktRet.Import(pktDataOut);
                    pktWork["Guidelines"] = pktRet;

                    ProdCalcLoad.Invoke(RPath, ProfX.GetString("ObjCalc"), ProfX, pktData, pktWork, pktDataOut, "Values");
                    decimal iTB    = TextForm.GetDecimal(DataBank.GetString("TB")) * 0.01m;
                    decimal iGRate = pktDataOut.GetDecimal("GRate");
                    decimal iIRate = pktDataOut.GetDecimal("IRate");
                    decimal iBRate = pktDataOut.GetDecimal("BRBRate");
                    // The year is shifted down by one. Words exist only for 1 through 5; any other
                    // value leaves BRBYear unchanged.
                    decimal iBRBY  = pktDataOut.GetInt32("BRBYear") - 1;

                    DataBank["GRate"]       = TextForm.SetPercent(iGRate, 2);
                    DataBank["CRate"]       = TextForm.SetPercent(iIRate, 3);
                    // The shown rate is the current rate plus the BRB rate.
                    DataBank["BRRate"]      = TextForm.SetPercent(iIRate + iBRate, 3);

                    if      (iBRBY == 1)    DataBank["BRBYear"] = "ONE";
                    else if (iBRBY == 2)    DataBank["BRBYear"] = "TWO";
                    else if (iBRBY == 3)    DataBank["BRBYear"] = "THREE";
                    else if (iBRBY == 4)    DataBank["BRBYear"] = "FOUR";
                    else if (iBRBY == 5)    DataBank["BRBYear"] = "FIVE";

                    // The index AgeStart + 14 is the 15th age of the projection, matching the 15
                    // years of "CalcSavings".
                    decimal iGCV  = pktDataOut.GetDecimal("GAV", iAgeS+15-1);
                    decimal iGGain = iGCV - iLump;
                    // A loss is treated as zero gain, so tax never goes negative. With GAV 30,000
                    // and a lump of 25,000, gain is 5,000, tax 1,250 and net 28,750.
                    if (iGGain < 0) iGGain = 0;
                    decimal iGTax = (iGGain * iTB);
                    decimal iGNet = iGCV - iGTax;

                    decimal iCCV = pktDataOut.GetDecimal("IAV", iAgeS+15-1);
                    decimal iCGain = iCCV - iLump;
                    if (iCGain < 0) iCGain = 0;
                    decimal iCTax = (iCGain * iTB);
                    decimal iCNet = iCCV - iCTax;

                    DataBank["GCV15"]       = TextForm.SetDollar(iGCV, 0);
                    DataBank["GGain15"]     = TextForm.SetDollar(iGGain, 0);
                    DataBank["GTax15"]      = TextForm.SetReal(iGTax, 0);
                    DataBank["GNet15"]      = TextForm.SetDollar(iGNet, 0);

                    DataBank["CCV15"]       = TextForm.SetDollar(iCCV, 0);
                    DataBank["CGain15"]     = TextForm.SetDollar(iCGain, 0);
                    DataBank["CTax15"]      = TextForm.SetReal(iCTax, 0);
                    DataBank["CNet15"]      = TextForm.SetDollar(iCNet, 0);

                    // Net15 must already hold the "CalcSavings" result in this DataBank for the
                    // comparison to mean anything.
                    decimal iCntr = TextForm.GetDecimal(DataBank.GetString("Net15"));
                    // The absolute difference is shown, so the result does not say which side is
                    // larger.
                    DataBank["LifeAdvantage"] = TextForm.SetDollar(Math.Abs(iCCV - iCTax - iCntr), 0);

                    // DataIn is replaced by the working packet, carrying the face amounts, option
                    // codes, premium, zeroed arrays and guideline packet forward.
                    pktIn.Reset();
                    pktIn.Import(pktWork);
                    return;
                }
                case "AnyAction":
                {
                    // MyNumber is formatted as dollars with two decimals into MyText.
                    decimal iIn = DataBank.GetDecimal("MyNumber");
                    string sOut = TextForm.SetDollar(iIn, 2);
                    DataBank["MyText"] = sOut;

                    Packet pktProduct = DataBank.GetPacket("DataProduct");
                    Packet pktData    = new Packet();
                    pktData.Import(DataBank.GetPacket("DataPerson"));

                    Packet pktIn      = DataBank.GetPacket("DataIn");
                    int iAgeS         = pktIn.GetInt32("AgeStart");
                    int iAgeL         = pktIn.GetInt32("AgeStop");
                    
                    Packet pktDataOut = new Packet();

                    // The first name is overwritten on a copy of the person packet for this run.
                    pktData["ClientNameFirst"] = "John";

                    Packet pktWork    = new Packet();
                    pktWork.Import(pktIn);
                    // Unlike "CalcMEC", MEC is allowed here and no death benefit option is set
                    // before the solve.
                    pktWork["AllowMEC"] = true;

                    ProdProfile ProfX = new ProdProfile();
                    string sPath = RPath + "Product_UL.NETRes";
                    ResFile resF = new ResFile();
                    ResFileDir resFD = resF.GetDir(sPath);
                    foreach (ResFileDirEntry resFDE in resFD.Directory)
                    {
                        string K = resFDE.Name.ToUpper();
                        if (K.StartsWith("_") && K.EndsWith(".XML"))
                        {
                            ResLoad resL = new ResLoad();
                            ProfX.MarkupIn(resL.LoadString(sPath + "|" + K), "Profile");
                        }
                    }
                    string sIndex = pktProduct.GetString("ProductIndex");
                    ProfX.Root = "Product(" + sIndex + ")";
                    
                    // The solve target is fixed at 25000 whatever LumpSum holds.
                    decimal iFIn       = 25000;
                    pktWork["Find"]    = iFIn;
                    PopupMeter meter = new PopupMeter(Form.ActiveForm);
                    try
                    {
                        ProdCalcLoad.Invoke(RPath, ProfX.GetString("ObjCalc"), ProfX, pktData, pktWork, pktDataOut, "AmountFromMaxSingle", new CallbackProdCalcProgress(meter.CallbackProgress));
                    }
                    finally
                    {
                        meter.MeterOff();
                    }

                    for (int iT = iAgeS; iT < iAgeL; iT++)
                    {
                        // The per-age face amounts and options found by the solve become inputs
                        // for the guideline and value runs.
                        pktWork["DBA", iT] = pktDataOut["DBA", iT];
                        pktWork["DBO", iT] = pktDataOut["DBO", iT];
                    }

                    ProdCalcLoad.Invoke(RPath, ProfX.GetString("ObjCalc"), ProfX, pktData, pktWork, pktDataOut, "Guidelines");
                    decimal iMin = pktDataOut.GetDecimal("MAP");
                    decimal iMax = pktDataOut.GetDecimal("TAP");
                    
                    Packet pktRet = new Packet();
                    pktRet.Import(pktDataOut);
                    // The guideline result is stored as its own packet before pktDataOut is reused
                    // by "Values".
                    pktWork["Guidelines"] = pktRet;

                    ProdCalcLoad.Invoke(RPath, ProfX.GetString("ObjCalc"), ProfX, pktData, pktWork, pktDataOut, "Values");
                    decimal iGRate = pktDataOut.GetDecimal("GRate");
                    decimal iIRate = pktDataOut.GetDecimal("IRate");
                    decimal iBRate = pktDataOut.GetDecimal("BRBRate");

                    // As in "CalcMEC", DataIn ends up holding the working packet.
                    pktIn.Reset();
                    pktIn.Import(pktWork);
                    return;
                }
                default:
                    // Any action name other than the four handled here throws, with the name
                    // quoted in the message.
                    throw new Exception("Unknown action \"" + Action + "\"");
            };
        }
    }
}

/*
 * Runs one step of a life-insurance needs worksheet, chosen by the action string the host passes
 * to DoModule together with a shared DataBank packet. "Setup" seeds default entries and formats
 * client and product fields, and "Verify" checks the entries, sets routing keys and derives a
 * suggested face amount in FaceAmount1. "CalcOptions" clamps that amount to the product's limits
 * and calls the product calculator repeatedly to build three premium options, stored as DataMA,
 * DataTA and DataGA. "Exit" copies the option selected by optPayment back into DataIn, and
 * "AnyAction" runs its own calculation chain into DataIn. Any other action throws.
 */
using System;
using System.Windows.Forms;
using Library;

namespace UL_Simple_Needs_Analysis {
	public class UL_Simple_Needs_Analysis : Library.External {
		public UL_Simple_Needs_Analysis () {
			// VNum ends up as "2" whatever the assembly version is, because the later assignment
			// replaces it; RPath is the base folder for the product resource file.
			AssemblyInfo AI = new AssemblyInfo ();
			VNum = AI.Version.ToString ();
			Comment = AI.Description;
			RPath = AI.RPath;
			VNum = "2";
			}
		public override void DoModule (Library.Packet DataBank,string Action) {
			switch (Action) {
				case "Verify" :
					decimal LumpAmount = TextForm.GetDecimal (DataBank.GetString ("LumpSum"));
					decimal MonthlyAmount = TextForm.GetDecimal (DataBank.GetString ("MonthlyCheck"));
					decimal NumYrs = TextForm.GetDecimal (DataBank.GetString ("CheckYears"));
					// Total of the lump sum plus every monthly check, e.g. 25000 + 1500 × 20 × 12
					// = 385000.
					decimal TotPayable = LumpAmount + MonthlyAmount * NumYrs * 12;
					if (LumpAmount < 1000) {
						DataBank ["Next1"] = "1a";
						}
					else {
						DataBank ["Next1"] = "2";
						}
					// Each early return leaves only a Next2 message, so the formatted fields and
					// FaceAmount1 keep whatever values they had before.
					if (MonthlyAmount < 100m) {
						DataBank ["Next2"] = "Fill in Amount 2b";
						return;
						}
					// Years are accepted from 4 to 100 inclusive.
					if (NumYrs < 4 || NumYrs > 100) {
						DataBank ["Next2"] = "Fill in Amount 2c";
						return;
						}
					DataBank ["Next2"] = "Agreement";
					DataBank ["LumpAmount"] = TextForm.SetDollar (LumpAmount,0);
					DataBank ["MonthlyAmount"] = TextForm.SetDollar (MonthlyAmount,2);
					DataBank ["NumYrs"] = TextForm.SetReal (NumYrs,0);
					DataBank ["TotPayable"] = TextForm.SetDollar (TotPayable,0);
					decimal FaceAmount = 0;
					// Monthly rate equivalent to 3% a year: 1.03^(1/12) − 1 ≈ 0.002466.
					double GRateMonthly = Math.Pow (1.03,0.08333333333333333) - 1;
					// Despite its name this is a count of months, e.g. 12 × 20 = 240.
					double Years = (double) (12m * NumYrs);
					double FV = 0;
					// Passes a zero future value, the negated monthly amount, the monthly rate and
					// the month count to Financial.PV, then adds the lump sum.
					FaceAmount = (decimal) Financial.PV (FV,(double) (-MonthlyAmount),GRateMonthly,Years,false) + LumpAmount;
					// Rounds to the nearest thousand and adds one more thousand, e.g. 287400 →
					// 287.4 → 287 → 288000; decimal Math.Round rounds halves to even, so 288.5
					// also gives 289000.
					FaceAmount = (Math.Round ((FaceAmount / 1000m),0) + 1) * 1000;
					DataBank ["FaceAmount1"] = TextForm.SetDollar (FaceAmount,0);
					return;
				case "Setup" :
					Packet PacketPerson = DataBank.GetPacket ("DataPerson");
					Packet PacketIn = DataBank.GetPacket ("DataIn");
					Packet PacketProduct = DataBank.GetPacket ("DataProduct");
					DataBank ["LumpSum"] = "25000";
					DataBank ["MonthlyCheck"] = "1500";
					DataBank ["CheckYears"] = "20";
					// Value 2 makes Exit import DataGA unless the user changes it.
					DataBank ["optPayment"] = 2;
					DataBank ["CFirst"] = PacketPerson.GetString ("ClientNameFirst");
					DataBank ["CLast"] = PacketPerson.GetString ("ClientNameLast");
					DataBank ["CFirstU"] = PacketPerson.GetString ("ClientNameFirst").ToUpper ();
					DataBank ["CLastU"] = PacketPerson.GetString ("ClientNameLast").ToUpper ();
					// ClientSex 0 means male; any other value is written as female.
					if (PacketPerson.GetInt32 ("ClientSex") == 0) {
						DataBank ["CSex"] = "MALE";
						}
					else {
						DataBank ["CSex"] = "FEMALE";
						}
					DataBank ["AA"] = PacketPerson.GetInt32 ("ClientAge").ToString ();
					int ClassID = PacketIn.GetInt32 ("Class");
					if (ClassID == 0) {
						DataBank ["Class"] = "SMOKER STANDARD";
						}
					else if (ClassID == 1) {
						DataBank ["Class"] = "NONSMOKER STANDARD";
						}
					else {
						DataBank ["Class"] = "NONSMOKER PREFERRED";
						}
					DataBank ["Product"] = PacketProduct.GetString ("ProductName").ToUpper ();
					// ProductType is written only for a UL product class or a TERM product type;
					// otherwise the key keeps its previous value.
					if (PacketProduct.GetString ("ProductClass").ToUpper () == "UL") {
						DataBank ["ProductType"] = "UNIVERSAL LIFE";
						}
					else if (PacketProduct.GetString ("ProductType").ToUpper () == "TERM") {
						DataBank ["ProductType"] = "TERM LIFE INSURANCE";
						}
					break;
				case "CalcOptions" :
					Packet PacketProduct1 = DataBank.GetPacket ("DataProduct");
					Packet PacketPerson1 = DataBank.GetPacket ("DataPerson");
					Packet PacketIn1 = DataBank.GetPacket ("DataIn");
					Packet PacketOut1 = new Packet ();
					Packet PacketParms1 = new Packet ();
					Packet PacketGuides = new Packet ();
					Packet PacketFind = new Packet ();
					// Working parameters start as a copy of the user's DataIn entries.
					PacketParms1.Import (PacketIn1);
					ProdProfile PProf = new ProdProfile ();
					string PFile = RPath + @"Product_UL.NETRes";
					ResFile PConn = new ResFile ();
					ResFileDir PRF = PConn.GetDir (PFile);
					// Builds the product profile by merging every resource entry whose name starts
					// with "_" and ends in ".XML", compared in upper case.
					foreach (ResFileDirEntry PRFE in PRF.Directory) {
						string Name = PRFE.Name.ToUpper ();
						if (Name.StartsWith ("_") && Name.EndsWith (".XML")) {
							ResLoad PRL = new ResLoad ();
							PProf.MarkupIn (PRL.LoadString (PFile + "|" + Name),"Profile");
							}
						}
					string ProdIndex2 = PacketProduct1.GetString ("ProductIndex");
					// Points the profile at the selected product, so ObjCalc and other lookups
					// come from that product's section.
					PProf.Root = "Product(" + ProdIndex2 + ")";
					int Ptr = 0;
					// GetInfo supplies the product's minimum and maximum death benefit amounts.
					ProdCalcLoad.Invoke (RPath,PProf.GetString ("ObjCalc"),PProf,PacketPerson1,PacketParms1,PacketOut1,"GetInfo");
					decimal MinimumFaceAmount = PacketOut1.GetDecimal ("DBAMin");
					decimal MaximumFaceAmount = PacketOut1.GetDecimal ("DBAMax");
					decimal TargetAmount = TextForm.GetDecimal (DataBank.GetString ("FaceAmount1"));
					// Clamps the target into [DBAMin, DBAMax], e.g. with limits 50000 and 1000000
					// a value of 20000 becomes 50000 and 288000 is unchanged.
					TargetAmount = Math.Min (MaximumFaceAmount,Math.Max (MinimumFaceAmount,TargetAmount));
					int AgeStart = PacketParms1.GetInt32 ("AgeStart");
					int AgeStop = PacketParms1.GetInt32 ("AgeStop");
					// The illustration runs with all four flags off, no AIR array and zero
					// premiums, with the target amount and option 1 set for each age from AgeStart
					// up to AgeStop − 1.
					PacketParms1 ["HasW"] = false;
					PacketParms1 ["HasADB"] = false;
					PacketParms1 ["HasCR"] = false;
					PacketParms1 ["HasTR"] = false;
					if (PacketParms1.TestArray ("AIR")) {
						PacketParms1.DropArray ("AIR");
						}
					PacketParms1 ["Premium"] = 0m;
					for (Ptr = AgeStart; Ptr < AgeStop; Ptr ++) {
						PacketParms1 ["MP",Ptr] = 0m;
						PacketParms1 ["MW",Ptr] = 0m;
						PacketParms1 ["DBA",Ptr] = TargetAmount;
						PacketParms1 ["DBO",Ptr] = 1;
						}
					// Guidelines returns the MMP and TMP premiums used for the first two options.
					ProdCalcLoad.Invoke (RPath,PProf.GetString ("ObjCalc"),PProf,PacketPerson1,PacketParms1,PacketOut1,"Guidelines");
					decimal MinMMP = PacketOut1.GetDecimal ("MMP");
					decimal MinTMP = PacketOut1.GetDecimal ("TMP");
					DataBank ["MAP"] = TextForm.SetDollar (MinMMP,2);
					DataBank ["TAP"] = TextForm.SetDollar (MinTMP,2);
					Packet PacketGL1 = new Packet ();
					// The guideline results are attached before PacketGuides and PacketFind are
					// imported, so both also carry them, and both are taken before MP is
					// overwritten with MMP below.
					PacketGL1.Import (PacketOut1);
					PacketParms1 ["Guidelines"] = PacketGL1;
					PacketGuides.Import (PacketParms1);
					PacketFind.Import (PacketParms1);
					// Option MA pays the MMP premium every year.
					for (Ptr = AgeStart; Ptr < AgeStop; Ptr ++) {
						PacketParms1 ["MP",Ptr] = MinMMP;
						}
					ProdCalcLoad.Invoke (RPath,PProf.GetString ("ObjCalc"),PProf,PacketPerson1,PacketParms1,PacketOut1,"Values");
					int MALapse = PacketOut1.GetInt32 ("ILapse");
					// ILapse −1 is treated as no lapse and reported as AgeStop; otherwise one is
					// added, e.g. ILapse 84 gives "85".
					if (MALapse == -1) {
						MALapse = AgeStop;
						}
					else {
						MALapse ++;
						}
					DataBank ["MA"] = MALapse.ToString ();
					// Option TA is the same illustration with the TMP premium every year.
					for (Ptr = AgeStart; Ptr < AgeStop; Ptr ++) {
						PacketGuides ["MP",Ptr] = MinTMP;
						}
					ProdCalcLoad.Invoke (RPath,PProf.GetString ("ObjCalc"),PProf,PacketPerson1,PacketGuides,PacketOut1,"Values");
					int TALapse = PacketOut1.GetInt32 ("ILapse");
					if (TALapse == -1) {
						TALapse = AgeStop;
						}
					else {
						TALapse ++;
						}
					DataBank ["TA"] = TALapse.ToString ();
					// Find solves for a premium against TargAmount at TargAge 99; every MP entry
					// is set to −1 before the call, and the solved premium is read from AgeStart.
					PacketFind ["FindType"] = 1;
					PacketFind ["FindBasis"] = 1;
					PacketFind ["TargType"] = 1;
					PacketFind ["TargAge"] = 99;
					PacketFind ["TargAmount"] = TargetAmount;
					for (Ptr = AgeStart; Ptr < AgeStop; Ptr ++) {
						PacketFind ["MP",Ptr] = -1;
						}
					ProdCalcLoad.Invoke (RPath,PProf.GetString ("ObjCalc"),PProf,PacketPerson1,PacketFind,PacketOut1,"Find");
					decimal FAPremium = PacketOut1.GetDecimal ("MP",AgeStart);
					// The solved premium is copied into every year, so DataGA holds a level
					// premium.
					for (Ptr = AgeStart; Ptr < AgeStop; Ptr ++) {
						PacketFind ["MP",Ptr] = FAPremium;
						}
					DataBank ["GAP"] = TextForm.SetDollar (FAPremium,2);
					decimal GRate = PacketOut1.GetDecimal ("GRate");
					decimal IRate = PacketOut1.GetDecimal ("IRate");
					decimal BRBRate = PacketOut1.GetDecimal ("BRBRate");
					// One is subtracted from BRBYear before it is spelled out; only results 1 to 5
					// get a word, and any other result leaves the key unchanged.
					decimal BRBYear = PacketOut1.GetInt32 ("BRBYear") - 1;
					DataBank ["GRate"] = TextForm.SetPercent (GRate,2);
					DataBank ["CRate"] = TextForm.SetPercent (IRate,3);
					DataBank ["BRRate"] = TextForm.SetPercent (IRate + BRBRate,3);
					if (BRBYear == 1) {
						DataBank ["BRBYear"] = "ONE";
						}
					else if (BRBYear == 2) {
						DataBank ["BRBYear"] = "TWO";
						}
					else if (BRBYear == 3) {
						DataBank ["BRBYear"] = "THREE";
						}
					else if (BRBYear == 4) {
						DataBank ["BRBYear"] = "FOUR";
						}
					else if (BRBYear == 5) {
						DataBank ["BRBYear"] = "FIVE";
						}
					// ModePrem 0 to 3 maps to annual, semiannual, quarterly and monthly; any other
					// value leaves pMode unchanged.
					if (PacketParms1.GetInt32 ("ModePrem") == 0) {
						DataBank ["pMode"] = "ANNUAL";
						}
					else if (PacketParms1.GetInt32 ("ModePrem") == 1) {
						DataBank ["pMode"] = "SEMIANNUAL";
						}
					else if (PacketParms1.GetInt32 ("ModePrem") == 2) {
						DataBank ["pMode"] = "QUARTERLY";
						}
					else if (PacketParms1.GetInt32 ("ModePrem") == 3) {
						DataBank ["pMode"] = "MONTHLY";
						}
					// These three packets are the choices Exit picks from with optPayment 0, 1 and
					// 2.
					DataBank ["DataMA"] = PacketParms1;
					DataBank ["DataTA"] = PacketGuides;
					DataBank ["DataGA"] = PacketFind;
					break;
				case "Exit" :
					Packet PacketToUse1 = DataBank.GetPacket ("DataIn");
					// DataIn is reset first; if optPayment is outside 0 to 2, it stays reset with
					// nothing imported.
					PacketToUse1.Reset ();
					if (DataBank.GetInt32 ("optPayment") == 0) {
						PacketToUse1.Import (DataBank.GetPacket ("DataMA"));
						}
					else if (DataBank.GetInt32 ("optPayment") == 1) {
						PacketToUse1.Import (DataBank.GetPacket ("DataTA"));
						}
					else if (DataBank.GetInt32 ("optPayment") == 2) {
						PacketToUse1.Import (DataBank.GetPacket ("DataGA"));
						}
					break;
				case "AnyAction" :
					// MyNumber is formatted as dollars with two decimals into MyText.
					decimal DVal1 = DataBank.GetDecimal ("MyNumber");
					string Text3 = TextForm.SetDollar (DVal1,2);
					DataBank ["MyText"] = Text3;
					Packet PacketProduct7 = DataBank.GetPacket ("DataProduct");
					// The person packet is a new packet importing DataPerson, so the first name
					// "John" is set on the copy and not on the DataPerson key itself.
					Packet PacketPerson3 = new Packet ();
					PacketPerson3.Import (DataBank.GetPacket ("DataPerson"));
					Packet PacketIn3 = DataBank.GetPacket ("DataIn");
					int AgeStart3 = PacketIn3.GetInt32 ("AgeStart");
					int AgeStop3 = PacketIn3.GetInt32 ("AgeStop");
					Packet PacketOut3 = new Packet ();
					PacketPerson3 ["ClientNameFirst"] = "John";
					Packet PacketParms3 = new Packet ();
					PacketParms3.Import (PacketIn3);
					PacketParms3 ["AllowMEC"] = true;
					ProdProfile PProf3 = new ProdProfile ();
					string PFile3 = RPath + @"Product_UL.NETRes";
					ResFile PConn3 = new ResFile ();
					ResFileDir PRF3 = PConn3.GetDir (PFile3);
					foreach (ResFileDirEntry PRFE3 in PRF3.Directory) {
						string Name3 = PRFE3.Name.ToUpper ();
						if (Name3.StartsWith ("_") && Name3.EndsWith (".XML")) {
							ResLoad PRL3 = new ResLoad ();
							PProf3.MarkupIn (PRL3.LoadString (PFile3 + "|" + Name3),"Profile");
							}
						}
					string ProdIndex37 = PacketProduct7.GetString ("ProductIndex");
					PProf3.Root = "Product(" + ProdIndex37 + ")";
					// A fixed amount of 25000 is passed under "Find" to AmountFromMaxSingle.
					decimal Find = 25000;
					PacketParms3 ["Find"] = Find;
					// The meter receives the calculator's progress callbacks, and the finally
					// block turns it off even if the call throws.
					PopupMeter PM = new PopupMeter (Form.ActiveForm);
					try {
						ProdCalcLoad.Invoke (RPath,PProf3.GetString ("ObjCalc"),PProf3,PacketPerson3,PacketParms3,PacketOut3,
						 "AmountFromMaxSingle",new Library.CallbackProdCalcProgress (PM.CallbackProgress));
					}
					finally {
						PM.MeterOff ();
					}
					// The per-age death benefit amounts and options from AmountFromMaxSingle
					// become the inputs for the Guidelines and Values calls.
					for (int AgeX3 = AgeStart3; AgeX3 < AgeStop3; AgeX3 ++) {
						PacketParms3 ["DBA",AgeX3] = PacketOut3 ["DBA",AgeX3];
						PacketParms3 ["DBO",AgeX3] = PacketOut3 ["DBO",AgeX3];
						}
					ProdCalcLoad.Invoke (RPath,PProf3.GetString ("ObjCalc"),PProf3,PacketPerson3,PacketParms3,PacketOut3,
					 "Guidelines");
					decimal Val3a = PacketOut3.GetDecimal ("MAP");
					decimal Val3b = PacketOut3.GetDecimal ("TAP");
					Packet PacketGL3 = new Packet ();
					PacketGL3.Import (PacketOut3);
					// Values runs with the guideline results attached, as in CalcOptions.
					PacketParms3 ["Guidelines"] = PacketGL3;
					ProdCalcLoad.Invoke (RPath,PProf3.GetString ("ObjCalc"),PProf3,PacketPerson3,PacketParms3,PacketOut3,
					 "Values");
					decimal Val3c = PacketOut3.GetDecimal ("GRate");
					decimal Val3d = PacketOut3.GetDecimal ("IRate");
					decimal Val3e = PacketOut3.GetDecimal ("BRBRate");
					// DataIn is replaced wholesale by the working parameters, including the solved
					// DBA and DBO values and the attached guidelines.
					PacketIn3.Reset ();
					PacketIn3.Import (PacketParms3);
					break;
				default :
					// Any action string other than the five handled cases throws, and the text
					// names the unknown action.
					throw new Exception ("Unknown action \"" + Action + "\"");
				}
			}
		}
	}

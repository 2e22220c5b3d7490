using System;
using System.Collections;
using System.Windows.Forms;
using Library;

namespace ULCalc
{
	/// <summary>
	/// Universal Life (ULCalc)
	/// </summary>
	public class ULCalc : ProdCalc
	{
		private string RName;				// Name of local .NETRes File
		private ResLoad Loader;			// Resource Loader
		private bool CanDebug;      // DataIn.Action = "VALUES" ???
		private Debug TheDebug;			// Debug class

		private Rate TheRate;				// Object to read rate files
		private string rate_common;	// name for common rate files (no -Rate_ in name)
		private string rate_product;// name for product rate files (contains Rate_ in name)
		private Hashtable TheHash;	// Hash Table of rate files that are already loaded

		private int rate_g_coi;			// Refer to Rate file, 0 - year, 1 - month
		private int rate_i_coi;			// Refer to Rate file, 0 - year, 1 - month

		private string file_lita;
		private string name_lita;
		private string file_g_per;
		private string name_g_per;
		private string file_minimum;
		private string name_minimum;
		private string file_target;
		private string name_target;
		private string file_g_coi;
		private string name_g_coi;
		private string file_i_coi;
		private string name_i_coi;
		private string file_surr;
		private string name_surr;
		private string file_woc;
		private string name_woc;
		private string file_wop;
		private string name_wop;
		private string file_dbr;
		private string name_dbr;
		private string file_adb;
		private string name_adb;
		private string file_g_tr;
		private string name_g_tr;
		private string file_i_tr;
		private string name_i_tr;
		private string file_tr_woc;
		private string name_tr_woc;

		private string ProdIndex;		// Product Index (one of primary)
		private string ProdName;		// Product Name
		private string StateCode;		// Primary State Code
		private string StateName;		// Primary State Name
		private int AgeStart;				// Plan starting age
		private int AgeStop;        // Plan ending age
		private int Sex;						// Gender of primary insured, 0-male, 1-female
		private int Class;					// Premium rate class of primary insured
		private int Smoker;					// 0-NonSmoker, 1-Smoker
		private int Table;					// Table rating of primary insured (0 - none)
		private decimal DBA_Min;		// Minimum face amount
		private decimal DBA_Max;		// Maximum fcae amount

		private decimal Exchange;		// 1035 exchange amount
		private decimal Premium;		// Lump sum premium amount
		private int ModePrem;				// Premium mode
		private int ModeWith;				// Withdrawal mode

		private decimal g_exchange;  // 1035 exchange amount used in calculations
		private decimal g_premium;   // Lump amount used in calculations

		private bool Comply7Pay;		// Comply with 7-Pay?
		private decimal MinBalance;	// Minimum allowable AV balance
		private int GuarYears;			// Length of SLGUL period

		// Rounding private members
		private int RoundLoad;
		private int RoundExpense;
		private int RoundNAR;
		private int RoundCOI;
		private int RoundInterest;
		private bool RiskFee;
		private bool RiskExpense;

		private decimal GRate;			// Guaranteed interest rate
		private decimal IRate;			// Illustrated interest rate

		private int GYears;					// Guarantee period
		private int GAge;						// Last age of guarantee period

		private bool HasBRB;				// Has Bonus Rate Band?
		private int BRBYear;				// Bonus Rate Band start year
		private decimal BRBRate;		// Bonus Rate Band rate amount

		private bool HasExtra;			// Has base extra premium?
		private decimal ExtraAmount;// Amount of base extra premium
		private int ExtraYears;			// Length of base extra premium period

		private bool HasWOC;				// Has waiver of charges
		private int WOCExpire;			// Last age waiver is available
		private decimal WOCRate;		// WOC decimal expense rate given
		private int WOCRating;			// WOC table rating given

		private bool HasWOP;				// Has waiver of premiums
		private int WOPExpire;			// Last age waiver is available
		private decimal WOPBenefit;	// Amount insureds wants waived
		private int WOPRating;			// WOP table rating given

		private bool HasDBR;				// Has accelerated benefits rider
		private int DBRExpire;			// Last age accelerated benefit is available
		private decimal DBRBenefit;	// Amount insureds wants paid
		private int DBRRating;			// DBR table rating given

		private bool HasCCR;				// Has chronic care/illness/disability rider
		
		private bool HasADB;				// Has accidental death benefit
		private int ADBExpire;			// Last age ADB is available
		private decimal ADBAmount;  // Amount of ADB
		private int ADBRating;			// ADB table rating given

		private bool HasCR;					// Has child rider
		private int CRUnits;				// Number of CR units given
		private int CRYears;				// Length of CR period
		private decimal CRRate;			// Monthly premium per unit

		private bool HasTR;					// Has term insurance rider
		private string TRProduct;		// TR product Index
		private int TRPeriod;				// TR premium period of product (not used)
		private decimal TRAmount;   // Amount of TR
		private decimal TRYears;    // Length of TR period (must be integer)
		private int TRBand;					// Band of given amount

		private bool HasAIR;				// Has accelerated indemnity benefits rider
		private int AIRExpire;			// Last age AIR is available

		private int LapseMonth;			// Lapse month, -1 = none
		private int GLapse;					// Guaranteed Lapse Year or -1 if no lapse
		private int MLapse;					// Midpoint Lapse Year or -1 if no lapse
		private int ILapse;					// Illustrated Lapse Year or -1 if no lapse

		private CalcCOR GCOR;				// Guaranteed COR values (year 1)
		private CalcCOR MCOR;				// Midpoint COR values (year 1)
		private CalcCOR ICOR;				// Illustrated COR values (year 1)
		private CalcWOC IWOC;				// Illustrated WOC values

		private decimal GCost10Death;	// Guaranteed 10-year cost index, death
		private decimal GCost10Surr;	// Guaranteed 10-year cost index, surrender
		private decimal GCost20Death;	// Guaranteed 20-year cost index, death
		private decimal GCost20Surr;	// Guaranteed 20-year cost index, surrender
		private decimal MCost10Death;	// Midpoint 10-year cost index, death
		private decimal MCost10Surr;	// Midpoint 10-year cost index, surrender
		private decimal MCost20Death;	// Midpoint 20-year cost index, death
		private decimal MCost20Surr;	// Midpoint 20-year cost index, surrender
		private decimal ICost10Death;	// Illustrated 10-year cost index, death
		private decimal ICost10Surr;	// Illustrated 10-year cost index, surrender
		private decimal ICost20Death;	// Illustrated 20-year cost index, death
		private decimal ICost20Surr;	// Illustrated 20-year cost index, surrender

		private bool IsMEC;					// Is a modified endowment contract?
		private decimal GSP;				// Guideline single premium
		private decimal GAP;				// Guideline annual premium
		private decimal GMP;				// Guideline modal premium
		private decimal PAP;				// 7-pay annual premium
		private decimal PMP;				// 7-pay modal premium
		private decimal TAP;				// Target annual premium
		private decimal TMP;				// Target modal premium
		private decimal MAP;				// Minimum annual premium
		private decimal MMP;				// Minimum modal premium

		protected class CalcFee
		{
			public decimal fee_policy;	// Constant policy fee
			public decimal fee_year;		// Annual fee (=month x 12)
			public decimal fee_month;		// Monthly fee
			public decimal fee_prem;		// Premium fee per mode (12,6,4,3)
			public decimal fee_with;		// Waiver/Withdrawal fee per mode (1,2,4,12)
			public CalcFee () {}
		} // End of CalcFee class definition

		protected class CalcExp
		{
			public decimal exp_policy;	// Constant policy expense
			public decimal exp_year;		// Annual expense (=month x 12)
			public decimal exp_month;		// Monthly expense per thousand
			public CalcExp () {}
		} // End of CalcExp class definition

		protected class CalcLoad
		{
			public decimal load_prem;		// Premium load rate

			public decimal net_prem	// Net prem percent
			{
				get
				{
					// A load of 5 percent gives a net premium factor of 0.95.
					return (1 - load_prem * 0.01m);
				} //
			} // End of net_prem property definition

			public CalcLoad () {}
		} // End of CalcLoad class definition

		protected class CalcCOR
		{
			public decimal wop;			// Waiver of Premiums
			public decimal dbr;			// Disability Benefits Rider
			public decimal adb;			// Accidental Death Benefits
			public decimal cr;			// Child Rider
			public decimal tr;			// Term Insurance Rider
			public ArrayList air;		// Accelerated Indemnity Benefits Rider

			public CalcCOR ()
			{
				air = new ArrayList();
			} // End of CalcCOR Constructor definition

			public decimal total // COR total
			{
				get
				{
					decimal d = 0;
					d += wop;
					d += dbr;
					d += adb;
					d += cr;
					d += tr;
					foreach (decimal f in air)
					{
						d += f;
					} // End of foreach statement
					return d;
				} //
			} // End of total property definition

			public Packet data // Puts the data into a Packet object
			{
				get
				{
					Packet p = new Packet();
					p["WOP"] = wop;
					p["DBR"] = dbr;
					p["ADB"] = adb;
					p["CR"] = cr;
					p["TR"] = tr;
					int n = air.Count;
					for (int j=0; j<n; j++)
					{
						p["AIR",j] = (decimal) air[j];
					} // End of j-loop
					p["Total"] = total;
					return p;
				} //
			} // End of data property definition
		} // End of CalcCOR class definition

		protected class CalcWOC
		{
			public decimal coi;			// COI
			public decimal tr;			// Term Insurance Rider
			public ArrayList air;		// Accelerated Indemnity Benefits Rider

			public CalcWOC ()
			{
				air = new ArrayList();
			} // End of CalcWOC Constructor definition

			public decimal total	// WOC total, no commissions
			{
				get
				{
					decimal d = 0;
					d += coi;
					d += tr;
					foreach (decimal f in air)
					{
						d += f;
					} // End of foreach statement
					return d;
				} //
			} // End of total property definition

			public Packet data // Puts the data into a Packet object
			{
				get
				{
					Packet p = new Packet();
					p["COI"] = coi;
					p["TR"] = tr;
					int n = air.Count;
					for (int j=0; j<n; j++)
					{
						p["AIR",j] = (decimal) air[j];
					} // End of j-loop
					p["Total"] = total;
					return p;
				} //
			} // End of data property definition
		} // End of CalcWOC class definition

		protected class CalcParam
		{
			public CalcFee Fee;					// Fees
			public CalcExp Exp;					// Expenses
			public CalcLoad Load;				// Load
			public decimal g_rate;			// Current guaranteed interest rate
			public decimal g_factor;		// Current guaranteed interest factor
			public decimal i_rate;			// Current illustrated interest rate
			public decimal i_factor;		// Current illustrated interest factor
			public decimal Lita;				// Corridor percent
			public decimal SDB;					// Surrender DB (DB has an MDB issue)
			public decimal SR;					// Surrender rate

			public decimal DBA;					// Face amount
			public int DBO;							// DB Option
			public decimal COI;					// Charge Per $1000 for Cost Of Insurance
			public decimal COE;					// Charge Per $1000 for Cost Of Extra Premium
			public CalcCOR COR;					// COR values
			public decimal a_1035;			// Year 1: 1034 Exchange
			public decimal a_lump;			// Year 1: Lump
			public decimal a_min;				// 1 mode: Minimum Premium 12 mode, annual minimum premiums
			public decimal a_prem;			// Premiums
			public decimal a_with;			// Withdrawals
			public decimal a_rider;			// All rider premiums (current + non-forfeiture)
			public decimal a_earn;			// Current Interest Earned
			public decimal t_min;	      // Cumulate Minimum Premium
			public decimal t_prem;			// Cumulate Premiums
			public decimal t_with;			// Cumulate Withdrawals
			public decimal AV;					// Account Value
			public decimal SC;					// Surrender Charge
			public decimal SV;					// Surrender (or Cash) Value
			public decimal cost_prem;		// Accumulated premium for cost of insurance
			public decimal cost_DB;			// Accumulated benefit for cost of insurance

			public CalcParam ()
			{
				Fee = new CalcFee();
				Exp = new CalcExp();
				Load = new CalcLoad();
				COR = new CalcCOR();
			} // End of CalcParam Constructor definition

			public decimal DB	// Death benefit
			{
				get
				{
					// The corridor minimum applies to both options: a level option gives at least
					// the face, and an increasing option at least face plus AV. Any other DBO
					// value returns only AV × Lita.
					decimal d = AV * Lita;
					switch (DBO)
					{
						case 1: // Level
							d = System.Math.Max(DBA, d);
							break;
						case 2: // Increasing
							d = System.Math.Max(DBA+AV, d);
							break;
					} // End of switch statement
					return d;
				} //
			} // End of DB property definition
		} // End of CalcParam class definition

		protected class AIRItem
		{
			public int Age;   // Issue age
			public int Sex;	  // 0-male, 1-female
			public string Product;	// TR product index
			public int Period;// Premium period of product
			public int Class;	// Premium class (0-SmokerStandard, 1-NonsmokerStandard, 2-NonsmokerPreferred)
			public int Smoker;// 0-NonSmoker, 1-Smoker
			public int Table;	// Table rating (0-none)
			public decimal Amount;// Term amount
			public int Years;	// Number of years coverage is given
			public bool HasExtra;// Has extra premium?
			public decimal ExtraAmount;// Amount of extra premium
			public int ExtraYears;// Min(Years, given years)
			public int Band;	// Band of given amount
			public string file_g_air;	// AIR guaranteed rate file
			public string name_g_air;	// AIR guaranteed premium rate name
			public string file_i_air;	// AIR illustrated rate file
			public string name_i_air;	// AIR illustrated premium rate name
			public string file_woc;		// AIR WOC rate file
			public string name_woc;		// AIR WOC costs rate name
			public AIRItem () {} // End of AIRItem Constructor definition
		} // End of AIRItem class definition

		private string specific;		// Prefix for state-specific settings in Profile

		private string link_g = "G";
		private string link_i = "I";
		private string link_minimum = "Min";
		private string link_target = "Target";
		private string link_coi = "COI";
		private string link_surr = "Surr";
		private string link_woc = "WMD";
		private string link_wop = "Waiver";
		private string link_dbr = "DBR";
		private string link_adb = "ADB";
		private string link_tr_woc = "WCI";
		private string link_age = "A";
		private string[] link_sex = {"M", "F"};		// Sex as key word
		private string[] link_smoker = {"NS", "SM"};	// Smoker as key word
		private string[] link_class = {"SM_S", "NS_S", "NS_P"};	// Class as key word
		private string[] link_band = {"B0", "B1", "B2", "B3", "B4", "B5"};	// Band as key word

		private decimal[] DBA = new decimal[120];		// Current Face amount
		private int[] DBO = new int[120];						// Current DB option
		private decimal[] MP = new decimal[120];		// Monthly Outlay (will be mode, MP, or both)
		private decimal[] MW = new decimal[120];		// Monthly Withdrawals
		private decimal[] g_mp = new decimal[1440];	// Outlay (only modal value, rest are zero)

		private ArrayList air_list = new ArrayList();

		// Since annual, we'll use these tables and assume 12 times per year
		// (when needed) because there are no other values

		private decimal[] AP = new decimal[120];	// Annual premium
		private decimal[] AW = new decimal[120];	// Annual withdrawal
		private decimal[] TP = new decimal[120];	// Accumulation premium
		private decimal[] TW = new decimal[120];	// Accumulation withdrawal
		private decimal[] GR = new decimal[120];	// Guaranteed interest rate
		private decimal[] GI = new decimal[120];	// Guaranteed income
		private decimal[] GAV = new decimal[120];	// Guaranteed Account Value
		private decimal[] GSC = new decimal[120];	// Guaranteed Surrender Charge
		private decimal[] GSV = new decimal[120];	// Guaranteed Surrender (Cash) Value
		private decimal[] GDB = new decimal[120];	// Guaranteed Death Benefits
		private decimal[] MR = new decimal[120];	// Midpoint interest rate
		private decimal[] MI = new decimal[120];	// Midpoint income
		private decimal[] MAV = new decimal[120];	// Midpoint Account Value
		private decimal[] MSC = new decimal[120];	// Midpoint Surrender Charge
		private decimal[] MSV = new decimal[120];	// Midpoint Surrender (Cash) Value
		private decimal[] MDB = new decimal[120];	// Midpoint Death Benefits
		private decimal[] IR = new decimal[120];	// Illustrated interest rate
		private decimal[] II = new decimal[120];	// Illustrated income
		private decimal[] IAV = new decimal[120];	// Illustrated Account Value
		private decimal[] ISC = new decimal[120];	// Illustrated Surrender Charge
		private decimal[] ISV = new decimal[120];	// Illustrated Surrender (Cash) Value
		private decimal[] IDB = new decimal[120];	// Illustrated Death Benefits
		private int[] ModeFreq = {1,2,4,12};				// Modal frequency per year
		private decimal[] TableFactor = {0.00m, 0.25m, 0.50m, 0.75m, 1.00m, 1.25m, 1.50m, 1.75m, 2.00m, 2.25m, 2.50m, 2.75m, 3.00m, 3.25m, 3.50m, 3.75m, 4.00m};
		private string[] IndexerMode = {"Annually", "Semiannually", "Quarterly", "Monthly"};						// Mode by x_indexer
		private string[] IndexerClass = {"SmokerStandard", "NonsmokerStandard", "NonsmokerPreferred"};	// Class by x_indexer

		public ULCalc ()
		{
			AssemblyInfo thisAssem = new AssemblyInfo();
			VNum = thisAssem.Version.ToString();
			Comment = thisAssem.Description;
			RPath = thisAssem.RPath;
			VNum = "1";
			RName = RPath + "ULCalc.NETRes";
			Loader = new ResLoad();
		} // End of ULCalcc Constructor definition

		public override void DoCalc (ProdProfile Profile, Packet DataPerson, Packet DataIn, Packet DataOut, string Action)
		{
			int y, j, i;					// for-loop integers
			string k;
			bool is_info = false;
			if (Action.Trim().ToUpper()=="GETINFO") // If 'GetProdInfo' routine, skip all detailed processing
			{
				is_info = true;
			} // End of if statement

			// No debugging output except at end when 'Values' action triggered
			CanDebug = false;
			if (Action.Trim().ToUpper()=="VALUES") // If 'Values' calc routine, we can write debug items
			{
				CanDebug = true;
			} // End of if statement

			// Enable/Disable debug
			string strFile="";
			if (DataIn.GetBoolean("Debug")  &&  CanDebug) // Do both test to match PreSales.DLL
			{
				strFile = RPath + "Debug.txt";
			} // End of if statement
			TheDebug = new Debug(strFile);

			bool home_office = DataIn.GetBoolean("HomeOffice");


			// Start of Main
			try
			{

#region "Rate Files and Setup"

#region "Part A: General setup"

				// Rate files
				TheRate = new Rate();
				rate_common = "ULCalc";	// global, no dash
				rate_product = "ULCalc_"+Profile.GetString("FileRate"); // product specific

				// Hash Table
				TheHash = new Hashtable();

				// Rates().G_COI
				//		0 - yearly
				//		1 - monthly
				//		If in doubt, use 0 yearly.
				rate_g_coi = Profile.GetInt32("Rates().G_COI");

				// Rates().I_COI
				//		0 - yearly
				//		1 - monthly
				//		If in doubt, use 0 yearly.
				rate_i_coi = Profile.GetInt32("Rates().I_COI");



				DateTime rate_date = DateTime.Today;
				if (DataIn.TestValue("DateProposal"))
				{
					rate_date = DataIn.GetDateTime("DateProposal");
				} // End of if statement

				ProdIndex = Profile.GetString("Index");
				ProdName = Profile.GetString("Name");

				// See if product is active in home office during "proposal date"
				object DateOn = Profile.GetData("DateOn");
				object DateOff = Profile.GetData("DateOff");

				bool active=true;
				if (!home_office)
				{
					if (DateOn is DateTime  &&  rate_date>=(DateTime) DateOn)	// If DateTime value and already started
					{
						if (DateOff is DateTime  &&  rate_date>=(DateTime) DateOff)	// If DateTime value and already ended
						{
							active=false;
						} // End of if statement
					}
					else
					{
						active=false;
					} // End of if-else statement
					if (!active  &&  !is_info)
					{
						throw new Exception("Product \""+ProdIndex+"\" not active on "+rate_date.ToString("d"));
					} // End of if statement
				} // End of if statement


				// Person attributes
				StateCode = DataPerson.GetString("ClientStateCode").Trim().ToUpper();
				StateName = DataPerson.GetString("ClientStateName");

				// State must be approved
				bool s_ok=true;
				if (!home_office)
				{
					if (Profile.GetInt32("State()."+StateCode)==0)
					{
						s_ok=false;
						if (!is_info)
						{
							throw new Exception("Product \""+ProdIndex+"\" not available in state \""+StateCode+"\"");
						} // End of if statement
					} // End of if-else statement
				} // End of if statement




				// Set prefix for state-specfic settings
				specific = "StateSpecific("+StateCode+").";


				// Determine client issue age
				if (DataPerson.TestValue("ClientDOB"))	// If DOB is given, calculate age from it
				{
					DateTime dob = DataPerson.GetDateTime("ClientDOB");
					if (Profile.GetInt32("Age().Mode")==0)
					{
						AgeStart = PersonAge.CalcAgeLast(dob, rate_date);
					}
					else
					{
						AgeStart = PersonAge.CalcAgeNearest(dob, rate_date);
					} // End of if-else statement
				}
				else	// Otherwise, take client issue age as given
				{
					AgeStart = DataPerson.GetInt32("ClientAge");
				} // End of if-else statement

				// Must be in the permitted range for issue age
				int i_min = Profile.GetInt32("Age().IssueMin");
				int i_max = Profile.GetInt32("Age().IssueMax");
				if (AgeStart<i_min || AgeStart>i_max)
				{
					if (!is_info)
					{
						throw new Exception("Product \""+ProdIndex+"\" not available at age "+AgeStart.ToString());
					} // End of if statement
				} // End of if statement

				AgeStop = Profile.GetInt32("Age().Expire");

				// Client sex
				Sex = DataPerson.GetInt32("ClientSex");
				if (Sex<0 || Sex>1)
				{
					if (!is_info)
					{
						throw new Exception("Invalid \"ClientSex\"");
					} // End of if statement
				} // End of if statement


				// According to FaceClass & Smoker from p_risk
				Class = DataIn.GetInt32("Class");
				if (Class<0 || Class>2)
				{
					if (!is_info)
					{
						throw new Exception("Invalid \"Class\"");
					} // End of if statement
				} // End of if statement

				switch (Class)
				{
					case 0: // Smoker Standard
						Smoker = 1;
						break;
					case 1: // Nonsmoker Standard
						Smoker = 0;
						break;
					case 2: // Nonsmoker Preferred
						Smoker = 0;
						break;
				} // End of switch statement

				// Table rating
				Table = DataIn.GetInt32("Table");
				if (Table<0 || Table>16)
				{
					if (!is_info)
					{
						throw new Exception("Invalid \"Table\"");
					} // End of if statement
				} // End of if statement

#endregion // End of Part A
#region "Part B: DBA Range"

				// Note that Minimum() & Target() have FaceClass-dependent MinDBA
				// and MaxDBA.

				k = specific + "Face("+IndexerClass[Class]+").";
				// Face limits are looked up from the most to the least specific key: state and
				// class, state, class, then the product default.
				if (!Profile.Exists(k + "Root"))
				{
					k = specific + "Face().";
					if (!Profile.Exists(k + "Root"))
					{
						k = "Face("+IndexerClass[Class]+").";
						if (!Profile.Exists(k + "Root"))
						{
							k = "Face().";
						} // End of if statement
					} // End of if statement
				} // End of if statement
				DBA_Min = Profile.GetDecimal(k + "MinAmount");
				DBA_Max = Profile.GetDecimal(k + "MaxAmount");


				// DBA, DBO
				// Use either array or non-array version
				if (DataIn.TestArray("DBA"))
				{
					// Face and option arrays are filled only from AgeStart up to AgeStop. Entries
					// outside that range stay zero.
					for (j = AgeStart; j < AgeStop; j++)
					{
						decimal d = DataIn.GetDecimal("DBA", j);
						if (!home_office)
						{
							if (d<DBA_Min || d>DBA_Max)
							{
								if (!is_info)
								{
									throw new Exception("Invalid \"DBA["+j.ToString()+"]\"");
								} // End of if statement
							} // End of if statement
						} // End of if statement
						DBA[j] = d;
					} // End of j loop
				}
				else
				{
					decimal d = DataIn.GetDecimal("DBA");
					if (!home_office)
					{
						if (d<DBA_Min || d>DBA_Max)
						{
							if (!is_info)
							{
								throw new Exception("Invalid \"DBA\"");
							} // End of if statement
						} // End of if statement
					} // End of if statement
					for (j = AgeStart; j < AgeStop; j++)
					{
						DBA[j] = d;
					} // End of j loop
				} // End of if-else statement
				if (DataIn.TestArray("DBO"))
				{
					for (j = AgeStart; j < AgeStop; j++)
					{
						int n_dbo = DataIn.GetInt32("DBO", j);
						// Errors in the array DBO are thrown even for GETINFO, unlike the scalar
						// form below.
						if (n_dbo<1 || n_dbo>2)
						{
							throw new Exception("Invalid \"DBO["+j.ToString()+"]\"");
						} // End of if statement
						DBO[j]=n_dbo;
					} // End of j loop
				}
				else
				{
					int n_dbo = DataIn.GetInt32("DBO");
					if (n_dbo<1 || n_dbo>2)
					{
						if (!is_info)
						{
							throw new Exception("Invalid \"DBO\"");
						} // End of if statement
					} // End of if statement
					for (j = AgeStart; j < AgeStop; j++)
					{
						DBO[j]=DataIn.GetInt32("DBO");
					} // End of j loop
				} // End of if-else statement

#endregion // End of Part B
#region "Part C: Premium"

				// Premium Mode
				//		0 - Annually
				//		1 - Semiannually
				//		2 - Quarterly
				//		3 - Monthly
				Exchange = DataIn.GetDecimal("Exchange");
				Premium = DataIn.GetDecimal("Premium");
				ModePrem = DataIn.GetInt32("ModePrem");
				if (ModePrem<0 || ModePrem>3)
				{
					if (!is_info)
					{
						throw new Exception("Invalid \"ModePrem\"");
					} // End of if statement
				} // End of if statement

				// MP
				// Use either array or non-array version
				if (DataIn.TestArray("MP"))
				{
					for (j = AgeStart; j < AgeStop; j++)
					{
						MP[j]=DataIn.GetDecimal("MP", j);
					} // End of j loop
				}
				else
				{
					for (j = AgeStart; j < AgeStop; j++)
					{
						MP[j]=DataIn.GetDecimal("MP");
					} // End of j loop
				} // End of if-else statement

#endregion // End of Part C
#region "Part D: Withdrawal"

				// Withdrawal Mode
				//		0 - Annually
				//		1 - Semiannually
				//		2 - Quarterly
				//		3 - Monthly
				ModeWith = DataIn.GetInt32("ModeWith");
				if (ModeWith<0 || ModeWith>3)
				{
					if (!is_info)
					{
						throw new Exception("Invalid \"ModeWith\"");
					} // End of if statement
				} // End of if statement

				// MW
				// Use either array or non-array version
				if (DataIn.TestArray("MW"))
				{
					for (j = AgeStart; j < AgeStop; j++)
					{
						MW[j]=DataIn.GetDecimal("MW", j);
					} // End of j loop
				}
				else
				{
					for (j = AgeStart; j < AgeStop; j++)
					{
						MW[j]=DataIn.GetDecimal("MW");
					} // End of j loop
				} // End of if-else statement

#endregion // End of Part D
#region "Part E: MEC and Guarantee Period Information Setup"

				// A VALUES call needs some first-year money: an exchange, a lump sum or a first
				// modal premium.
				if (Action.Trim().ToUpper()=="VALUES"  &&  Exchange==0  &&  Premium==0  &&  MP[AgeStart]==0  &&  !is_info ) // If CALC proc and no premium given and not GETINFO
				{
					throw new Exception("No premium given.");
				} // End of if statement


				// Comply to 7-pay?
				Comply7Pay = !DataIn.GetBoolean("AllowMEC");

				// Minimum final balance
				MinBalance = Profile.GetDecimal("Outlay().MinBalance");

				// LGUL premium & values
				GuarYears = Profile.GetInt32("CalcFlags().GuaranteeYears");

				// Premium & Expenses parameters
				RoundLoad = Profile.GetInt32("CalcFlags().RoundLoad");
				RoundExpense = Profile.GetInt32("CalcFlags().RoundExpense");
				RoundNAR = Profile.GetInt32("CalcFlags().RoundNAR");
				RoundCOI = Profile.GetInt32("CalcFlags().RoundCOI");
				RoundInterest = Profile.GetInt32("CalcFlags().RoundInterest");
				RiskFee = Profile.GetInt32("CalcFlags().RiskFee")!=0;
				RiskExpense = Profile.GetInt32("CalcFlags().RiskExpense")!=0;

#endregion // End of Part E
#region "Part F: Interest Rates"

				// Interest rates
				GRate = (decimal) Profile.GetDecimal("InterestRate(Guaranteed).Rate");
				IRate = (decimal) Profile.GetDecimal("InterestRate(Illustrated).Rate");

				// Bonus Rate Band
				if (Profile.Exists("BonusRateBand().Root"))
				{
					int iy = Profile.GetInt32("BonusRateBand().Year");
					decimal id=0;
					// Bonus rates are interpolated linearly between whole-percent keys, and rates
					// of 8% or more use the 8 key. For example, 4.25 uses Rate_4 plus a quarter of
					// the gap to Rate_5.
					if (IRate<8)
					{
						int i1 = (int) RoundDown(IRate, 0);
						int i2 = (int) RoundUp(IRate, 0);
						decimal id1 = Profile.GetDecimal("BonusRateBand().Rate_"+i1.ToString());
						decimal id2 = Profile.GetDecimal("BonusRateBand().Rate_"+i2.ToString());
						// When IRate is a whole number, both keys are the same and the
						// interpolation returns that entry.
						id = id1 + (IRate - i1) * (id2 - id1);
					}
					else
					{
						id = Profile.GetDecimal("BonusRateBand().Rate_"+8);
					} // End of if-else statement
					// The bonus band applies only when the looked-up rate is positive.
					if (id>0)
					{
						HasBRB=true;
						BRBYear = iy;
						BRBRate = id;
					} // End of if statement
				} // End of if statement

#endregion // End of Part F
#region "Part G: Riders"

#region "Part G-1: Base Extra Premium Options"

				if (DataIn.GetBoolean("HasExtra"))
				{
					decimal d = DataIn.GetDecimal("ExtraAmount");
					int e_years = DataIn.GetInt32("ExtraYears");
					if (d>0 &&  e_years>0)
					{
						HasExtra=true;
						ExtraAmount = d;
						ExtraYears = e_years;
					} // End of if statement
				} // End of if statement

#endregion // End of Part G-1
#region "Part G-2: Waiver Options"

				if (DataIn.GetBoolean("HasW"))
				{
					if (Profile.Exists("W().Root"))
					{
						int w_min = Profile.GetInt32("W().IssueMin");
						int w_max = Profile.GetInt32("W().IssueMax");
						int x2 = Profile.GetInt32("W().Expire");
						// The waiver rate is read as an integer, so any fraction in the profile
						// value is lost.
						decimal xc = Profile.GetInt32("W().Rate");
						if (AgeStart<w_min || AgeStart>w_max)
						{
							if (!is_info)
							{
								throw new Exception("Waiver not available at age "+AgeStart.ToString());
							} // End of if statement
						}
						else
						{
							// Mode
							int x1 = DataIn.GetInt32("WMode");
							if (x1<0 || x1>1)
							{
								if (!is_info)
								{
									throw new Exception("Invalid \"WMode\"");
								} // End of if statement
							} // End of if statement
							// Benefit
							decimal d = DataIn.GetDecimal("WBenefit");
							if (x1==1 && !home_office) // If "Benefit", test it
							{
								decimal xa = Profile.GetDecimal("W().BenefitMin");
								decimal xb = Profile.GetDecimal("W().BenefitMax");
								if (d<xa || d>xb)
								{
									if (!is_info)
									{
										throw new Exception("Invalid \"WBenefit\"");
									} // End of if statement
								} // End of if statement
							} // End of if statement
							// Table rating
							int x3 = DataIn.GetInt32("WRating");
							if (x3<0 || x3>16)
							{
								if (!is_info)
								{
									throw new Exception("Invalid \"WRating\"");
								} // End of if statement
							} // End of if statement

							switch (x1)
							{
								case 0:	// "WOC"
									HasWOC = true;
									WOCExpire = x2;
									WOCRate = xc;
									WOCRating = x3;
									break;
								case 1:	// "Benefit"
									if (d>0) // If a value is given, include this rider
									{
										HasWOP = true;
										WOPExpire = x2;
										WOPBenefit = d;
										WOPRating = x3;
									} // End of if statement
									break;
							} // End of switch statement
						}
					}
					else
					{
						if (!is_info)
						{
							throw new Exception("Waiver not available for product \""+ProdIndex+"\"");
						} // End of if statement
					} // End of if-else statement
				} // End of if statement

#endregion // End of Part G-2
#region "Part G-3: DBR"

				if (DataIn.GetBoolean("HasDBR"))
				{
					if (Profile.Exists("DBR().Root"))
					{
						// State availability
						if (!home_office)
						{
							if (Profile.Exists("DBR().State().Root"))
							{
								if (Profile.GetInt32("DBR().State()."+StateCode)==0)	// If not found, do not allow
								{
									if (!is_info)
									{
										throw new Exception("DBR not available in state \""+StateCode+"\"");
									} // End of if statement
								} // End of if statement
							} // End of if statement
						} // End of if statement
						// Person attribute settings
						int dbr_min = Profile.GetInt32("DBR().IssueMin");
						int dbr_max = Profile.GetInt32("DBR().IssueMax");
						int xa = Profile.GetInt32("DBR().Expire");
						if (AgeStart<dbr_min || AgeStart>dbr_max)
						{
							if (!is_info)
							{
								throw new Exception("DBR not available at age "+AgeStart.ToString());
							} // End of if statement
						}
						else
						{
							// Benefit (this is also support for the Premium Illustration)
							decimal d = DataIn.GetDecimal("DBRBenefit");
							if (!home_office)
							{
								// The DBR benefit range scales with the starting face. The upper
								// bound never falls below the lower bound.
								decimal dmin = System.Math.Max(Profile.GetDecimal("DBR().MinAmount"), System.Math.Round(DBA[AgeStart] * Profile.GetDecimal("DBR().MinFactor"), 2));
								decimal dmax = System.Math.Max(dmin, System.Math.Min(Profile.GetDecimal("DBR().MaxAmount"), System.Math.Round(DBA[AgeStart] * Profile.GetDecimal("DBR().MaxFactor"), 2)));
								if (d<dmin || d>dmax)
								{
									if (!is_info)
									{
										throw new Exception("Invalid \"DBRBenefit\"");
									} // End of if statement
								} // End of if statement
							} // End of if statement
							// Table rating
							int x3 = DataIn.GetInt32("DBRRating");
							if (x3<0 || x3>16)
							{
								if (!is_info)
								{
									throw new Exception("Invalid \"DBRRating\"");
								} // End of if statement
							} // End of if statement

							if (d>0)	// If base classification is allowed, see if a rider benefit is given
							{
								HasDBR = true;
								DBRExpire = xa;
								DBRBenefit = d;
								DBRRating = x3;
							} // End of if statement
						} // End of if-else statement
					}
					else
					{
						if (!is_info)
						{
							throw new Exception("DBR not available for product \""+ProdIndex+"\"");
						} // End of if statement
					} // End of if-else statement
				} // End of if statement

#endregion // End of Part G-3
#region "Part G-4: CCR"

				if (DataIn.GetBoolean("HasCCR"))
				{
					if (Profile.Exists("CCR().Root"))
					{
						// State availability
						if (!home_office)
						{
							if (Profile.Exists("CCR().State().Root"))
							{
								if (Profile.GetInt32("CCR().State()."+StateCode)==0)	// If not found, do not allow
								{
									if (!is_info)
									{
										throw new Exception("CCR not available in state \""+StateCode+"\"");
									} // End of if statement
								} // End of if statement
							} // End of if statement
						} // End of if statement
						// Availability
						HasCCR = true;
					}
					else
					{
						if (!is_info)
						{
							throw new Exception("CCR not available for product \""+ProdIndex+"\"");
						} // End of if statement
					} // End of if-else statement
				} // End of if statement

#endregion // End of Part G-4
#region "Part G-5: ADB"

				if (DataIn.GetBoolean("HasADB"))
				{
					if (Profile.Exists("ADB().Root"))
					{
						// Person attribute settings
						int x1 = Profile.GetInt32("ADB().IssueMin");
						int x2 = Profile.GetInt32("ADB().IssueMax");
						int x3 = Profile.GetInt32("ADB().Expire");
						if (AgeStart<x1 || AgeStart>x2)
						{
							if (!is_info)
							{
								throw new Exception("ADB not available at age "+AgeStart.ToString());
							} // End of if statement
						}
						else
						{
							// Amount
							decimal d = DataIn.GetDecimal("ADBAmount");
							if (!home_office)
							{
								decimal dmin = Profile.GetDecimal("ADB().MinAmount");
								decimal dmax = System.Math.Min(Profile.GetDecimal("ADB().MaxAmount"), DBA[AgeStart]);
								if (d<dmin || d>dmax)
								{
									if (!is_info)
									{
										throw new Exception("Invalid \"ADBAmount\"");
									} // End of if statement
								} // End of if statement
							} // End of if statement
							// Table rating
							int x4 = DataIn.GetInt32("ADBRating");
							if (x4<0 || x4>16)
							{
								if (!is_info)
								{
									throw new Exception("Invalid \"ADBRating\"");
								} // End of if statement
							} // End of if statement
							// Availability
							HasADB = true;
							ADBExpire = x3;
							ADBAmount = d;
							ADBRating = x4;
						} // End of if-else statement
					}
					else
					{
						if (!is_info)
						{
							throw new Exception("ADB not available for product \""+ProdIndex+"\"");
						} // End of if statement
					} // End of if-else statement
				} // End of if statement

#endregion // End of Part G-5
#region "Part G-6: Child Rider"

				if (DataIn.GetBoolean("HasCR"))
				{
					if (Profile.Exists("CR().Root"))
					{
						// Person attribute settings
						int x1 = Profile.GetInt32("CR().IssueMin");
						int x2 = Profile.GetInt32("CR().IssueMax");
						int x4 = Profile.GetInt32("CR().Expire");
						if (AgeStart<x1 || AgeStart>x2)
						{
							if (!is_info)
							{
								throw new Exception("CR not available at age "+AgeStart.ToString());
							} // End of if statement
						}
						else
						{
							// Units
							int x3 = DataIn.GetInt32("CRUnits");
							int i_ming = Profile.GetInt32("CR().MinUnits");
							int i_maxg = Profile.GetInt32("CR().MaxUnits");
							if (x3 < i_ming || x3 > i_maxg)
							{
								if (!is_info)
								{
									throw new Exception("Invalid \"CRUnits\"");
								} // End of if statement
							} // End of if statement
							// Years
							int y2 = DataIn.GetInt32("CRYears");
							int by = 1;
							// Child rider years are limited by both the rider's expiry age and the
							// profile's age-based maximum.
							int ey = System.Math.Min(x4 - AgeStart, Profile.GetInt32("CR().Age().Expire"));
							if (y2 < by || y2 > ey)
							{
								if (!is_info)
								{
									throw new Exception("Invalid \"CRYears\"");
								} // End of if statement
							} // End of if statement
							// Availability
							HasCR = true;
							CRUnits = x3;
							CRYears = y2;
							CRRate = Profile.GetDecimal("CR().UnitPremium");
						} // End of if-else statement
					}
					else
					{
						if (!is_info)
						{
							throw new Exception("CR not available for product \""+ProdIndex+"\"");
						} // End of if statement
					} // End of if-else statement
				} // End of if statement

#endregion // End of Part G-6
#region "Part G-7: Term Rider"

				if (DataIn.GetBoolean("HasTR"))
				{
					if (Profile.Exists("TR().Root"))
					{
						string p_index = Profile.GetString("TR().Products");	// Get term rider products that can be used
						string[] arr_p = {};
						if (p_index.Length > 0) // If there is at least one entry, convert to an array
						{
							arr_p = p_index.Split(",".ToCharArray());
						} // End of if statement
						k = DataIn.GetString("TRProduct");
						if (IsItemInList(arr_p, k)) // If the given product is found in the list of permissible products
						{
							ProdProfile p = new ProdProfile();
							p.Import(Profile);
							p.Root = "Product("+k+")";
							int p_min = p.GetInt32("Age().IssueMin");
							int p_max = p.GetInt32("Age().IssueMax");
							int p_expire = p.GetInt32("Age().Expire");
							if (AgeStart<p_min || AgeStart>p_max)
							{
								if (!is_info)
								{
									throw new Exception("Product \""+k+"\" not available at age "+AgeStart.ToString());
								} // End of if statement
							}
							else
							{
								int x = p.GetInt32("Term().Period");
								decimal d = DataIn.GetDecimal("TRAmount");
								int y2 = DataIn.GetInt32("TRYears");
								int by = 1;
								int ey = p_expire - AgeStart;
								if (y2 < by || y2 > ey)
								{
									if (!is_info)
									{
										throw new Exception("Invalid \"TRYears\"");
									} // End of if statement
								} // End of if statement
								// The term rider band depends only on the rider amount, using that
								// rider product's banding.
								int z = GetBand(p, "Banding().", d);

								HasTR = true;
								TRProduct = k;
								TRPeriod = x;
								TRAmount = d;
								TRYears = (decimal) y2;
								TRBand = z;
							} // End of if-else statement
						}
						else
						{
							if (!is_info)
							{
								throw new Exception("Product \""+k+"\" not available as a rider.");
							} // End of if statement
						} // End of if-else statement
					}
					else
					{
						if (!is_info)
						{
							throw new Exception("TR not available for product \""+ProdIndex+"\"");
						} // End of if statement
					} // End of if-else statement
				} // End of if statement

#endregion // End of Part G-7
#region "Part G-8: AIR"

				if (DataIn.TestArray("AIR"))
				{
					int x = DataIn.SizeArray("AIR");
					if (x>0) // If at least one term product is given
					{
						if (Profile.Exists("AIR().Root"))
						{
							// Person attribute settings
							int x1 = Profile.GetInt32("AIR().IssueMin");
							int x2 = Profile.GetInt32("AIR().IssueMax");
							int x3 = Profile.GetInt32("AIR().Expire");
							if (AgeStart<x1 || AgeStart>x2)
							{
								if (!is_info)
								{
									throw new Exception("AIR not available at age "+AgeStart.ToString());
								} // End of if statement
							}
							else
							{
								string p_index = Profile.GetString("AIR().Products");	// Get term rider products that can be used
								string[] arr_p = {};
								if (p_index.Length > 0) // If there is at least one entry, convert to an array
								{
									arr_p = p_index.Split(",".ToCharArray());
								} // End of if statement

								for (j=0; j<x; j++)	// For each entry
								{
									Packet air = DataIn.GetPacket("AIR", j);
									k = air.GetString("Product");
									if (IsItemInList(arr_p, k)) // If the given product is found in the list of permissible products
									{
										ProdProfile p = new ProdProfile();
										p.Import(Profile);
										p.Root = "Product("+k+")";
										int p_min = p.GetInt32("Age().IssueMin");
										int p_max = p.GetInt32("Age().IssueMax");
										int p_expire = p.GetInt32("Age().Expire");

										int z = 0;
										if (air.TestValue("DOB"))	// If DOB is given, calculate age from it
										{
											DateTime dob = air.GetDateTime("DOB");
											if (p.GetInt32("Age().Mode")==0)
											{
												z = PersonAge.CalcAgeLast(dob, rate_date);
											}
											else
											{
												z = PersonAge.CalcAgeNearest(dob, rate_date);
											} // End of if-else statement
										}
										else	// Otherwise, take client issue age as given
										{
											z = air.GetInt32("Age");
										} // End of if-else statement

										if (z<p_min || z>p_max)
										{
											if (!is_info)
											{
												throw new Exception("Product \""+k+"\" not available at age "+z.ToString());
											} // End of if statement
										}
										else
										{
											AIRItem item = new AIRItem();
											item.Age = z;
											item.Sex = air.GetInt32("Sex");
											if (item.Sex<0 || item.Sex>1)
											{
												if (!is_info)
												{
													throw new Exception("Invalid AIR \"Sex\"");
												} // End of if statement
											} // End of if statement
											item.Product = k;
											item.Period = p.GetInt32("Term().Period");
											item.Class = air.GetInt32("Class");
											if (item.Class<0 || item.Class>2)
											{
												if (!is_info)
												{
													throw new Exception("Invalid AIR \"Class\"");
												} // End of if statement
											} // End of if statement
											switch (item.Class)
											{
												case 0: // Smoker Standard
													item.Smoker = 1;
													break;
												case 1: // Nonsmoker Standard
													item.Smoker = 0;
													break;
												case 2: // Nonsmoker Preferred
													item.Smoker = 0;
													break;
											} // End of switch statement
											item.Table = air.GetInt32("Table");
											if (item.Table<0 || item.Table>16)
											{
												if (!is_info)
												{
													throw new Exception("Invalid AIR \"Table\"");
												} // End of if statement
											} // End of if statement
											item.Amount = air.GetDecimal("Amount");
											item.Years = air.GetInt32("Years");
											int by = 1;
											int ey = p_expire - z;
											if (item.Years < by || item.Years > ey)
											{
												if (!is_info)
												{
													throw new Exception("Invalid AIR \"Years\"");
												} // End of if statement
											} // End of if statement
											if (air.GetBoolean("HasExtra"))
											{
												decimal d2 = air.GetDecimal("ExtraAmount");
												int x7 = air.GetInt32("ExtraYears");
												if (d2>0 &&  x7>0)
												{
													item.HasExtra=true;
													item.ExtraAmount = d2;
													item.ExtraYears = x7;
												} // End of if statement
											} // End of if statement
											item.Band = GetBand(p, "Banding().", item.Amount);

											air_list.Add(item);
										} // End of if-else statement
									}
									else
									{
										if (!is_info)
										{
											throw new Exception("Product \""+k+"\" not available as a rider.");
										} // End of if statement
									} // End of if-else statement
								} // End of j-loop

								// Availability
								HasAIR = true;
								AIRExpire = x3;
							} // End of if-else statement
						}
						else
						{
							if (!is_info)
							{
								throw new Exception("AIR not available for product \""+ProdIndex+"\"");
							} // End of if statement
						} // End of if-else statement
					} // End of if statement
				} // End of if statement

#endregion // End of Part G-8
#endregion // End of Part G

#region "Part H: Guarantee Period"

				// Find out guarantee period for given age from rate table
				file_g_per = "Guarantee";
  			name_g_per = "Guarantee_Period";
    		LoadRateFileProduct(file_g_per);
				GYears = (int) TheRate.GetRate(name_g_per, AgeStart);
				// GAge is the last age inside the guarantee period. For example, issue at 45 with
				// 10 years gives 54.
				GAge = AgeStart + GYears - 1;

#endregion // End of Part H

#region "Part I: Output"

				// Pre-Output
				DataOut.Reset();
				DataOut["Version"] = VNum;
				if (strFile.Length>0)
				{
					DataOut["Debug"] = strFile;
				} // End of if statement
				DataOut["AgeStart"] = AgeStart;
				DataOut["AgeStop"] = AgeStop;
				DataOut["GRate"] = GRate;
				DataOut["IRate"] = IRate;

				DataOut["HasBRB"] = HasBRB;
				if (HasBRB)
				{
					DataOut["BRBYear"] = BRBYear;
					DataOut["BRBRate"] = BRBRate;
				} // End of if statement

				DataOut["GYears"] = GYears;
				DataOut["GAge"] = GAge;


				if (TheDebug.IsRecording)
				{
					TheDebug.EndOfLine();
					TheDebug.AppendText("ULCalc.dll Version " + VNum.ToString());
					TheDebug.EndOfLine();
					TheDebug.AppendText("::::::::::::::::::::::::::::::::::::::::");
					TheDebug.EndOfLine();
					TheDebug.AppendText("        Product Index = "+ProdIndex);
					TheDebug.EndOfLine();
					TheDebug.AppendText("        Product Name  = "+ProdName);
					TheDebug.EndOfLine();
					TheDebug.AppendText("        Sex           = "+Sex.ToString());
					TheDebug.EndOfLine();
					TheDebug.AppendText("        Age           = "+AgeStart.ToString()+" to "+AgeStop.ToString());
					TheDebug.EndOfLine();
					TheDebug.AppendText("        Class         = "+Class.ToString());
					TheDebug.EndOfLine();
					TheDebug.AppendText("        Table         = "+Table.ToString());
					TheDebug.EndOfLine();
					TheDebug.AppendText("        rate_common   = "+rate_common);
					TheDebug.EndOfLine();
					TheDebug.AppendText("        rate_product  = "+rate_product);
					TheDebug.EndOfLine();
					TheDebug.AppendText("::::::::::::::::::::::::::::::::::::::::");
					TheDebug.EndOfLine();
				} // End of if statement

				switch (Action.Trim().ToUpper())
				{
#region "Part I-1: GetInfo"

					case "GETINFO": // Product product information for Details.aspx
						DataOut["Active"] = active;
						DataOut["StateApproval"] = s_ok;
						DataOut["AgeMin"] = i_min;
						DataOut["AgeMax"] = i_max;
						DataOut["DBAMin"] = DBA_Min;
						DataOut["DBAMax"] = DBA_Max;
						break;

#endregion // End of 'GetInfo' category
#region "Part I-2: Gudelines"

					case "GUIDELINES": // Basic premium outputs for HTML display
						for (j = AgeStart; j < AgeStop; j++)
						{
							if (j > AgeStart) // Miniminze face amounts (from GUL v313)
							{
								DBA[j] = System.Math.Min(DBA[j], DBA[j-1]);
							} // End of if statement
						} // End of j-loop
						CalcMinimum(Profile);
						// Minimum and target modal premiums round up, while guideline and 7-pay
						// modal figures below round down.
						MMP = RoundUp(MAP / ModeFreq[ModePrem], 2);
  					DataOut["MAP"] = MAP;
						DataOut["MMP"] = MMP;
						CalcTarget(Profile);
						TMP = RoundUp(TAP / ModeFreq[ModePrem], 2);
						DataOut["TAP"] = TAP;
						DataOut["TMP"] = TMP;

						DataOut["ICOR"] = ICOR.data;
						DataOut["IWOC"] = IWOC.data;

						CalcGuideGSP(Profile);
						CalcGuideGAP(Profile);
						GMP = RoundDown (GAP / ModeFreq[ModePrem], 2);
						CalcGuidePAP(Profile);
						PMP = RoundDown(PAP / ModeFreq[ModePrem], 2);

						DataOut["GSP"] = GSP;
						DataOut["GAP"] = GAP;
						DataOut["GMP"] = GMP;
						DataOut["PAP"] = PAP;
						DataOut["PMP"] = PMP;
						break;

#endregion // End of 'Guidelines' category
#region "Part I-3: GuidlineTest"

					case "GUIDELINETEST": // Determine is "Test" value and produce check values
						PullGuide (DataIn.GetPacket("Guidelines"));
						SetupPremium();
						decimal d_min = ComplyGuide(Comply7Pay);
						DataOut["Test"] = d_min>=0;
						DataOut["Clearance"] = d_min;
						DataOut["IsMEC"] = IsMEC;
						DataOut["Exchange"] = g_exchange;
						DataOut["Premium"] = g_premium;
						for (j = AgeStart; j < AgeStop; j++)
						{
							y = j*12;
							DataOut["MP",j] = g_mp[y];
						} // End of j loop
						break;

#endregion // End of 'GuidelineTest' category
#region "Part I-4: GuidlineFind"

					case "GUIDELINEFIND": // Determing the "Find" values
						y=27;
						// This is a bisection on face amount with 27 halvings from 2^27/10. The
						// first step is about 6.7 million and the last is about 0.1. The result is
						// rounded up to whole dollars and clamped to the face limits.
						decimal dif = (decimal) System.Math.Pow(2, y) / 10m;
						decimal test = 0;
						if (Progress!=null)
						{
							Progress(0);
						} // End of if statement
						for (i=0; i<y; i++)
						{
							if (Progress!=null)
							{
								Progress(i*100/y);
							} // End of if statement
							for (j = AgeStart; j < AgeStop; j++)
							{
								DBA[j] = test;
							} // End of j-loop
							CalcGuideGSP(Profile);
							CalcGuideGAP(Profile);
							CalcGuidePAP(Profile);
							SetupPremium();
							decimal d_m = ComplyGuide(Comply7Pay);
							// A negative clearance raises the face, because a larger face raises
							// the guideline limits. A positive clearance lowers it.
							int k_m = System.Math.Sign(d_m) * -1;
							if (k_m==0)
							{
								break;
							} // End of if statement
							dif *= 0.5m;
							test = test + dif * k_m;
						} // End of i-loop
						if (Progress!=null)
						{
							Progress(100);
						} // End of if statement
						// The unclamped result is rounded up to a whole dollar, then forced into
						// the product face range.
						decimal use = System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, RoundUp(test, 0)));
						for (j = AgeStart; j < AgeStop; j++)
						{
							DBA[j] = use;
						} // End of j-loop
						for (j = AgeStart; j < AgeStop; j++)
						{
							DataOut["DBA",j] = DBA[j];
							DataOut["DBO",j] = DBO[j];
						} // End of j-loop
						break;

#endregion // End of 'GuidelineFind' category
#region "Part I-5: Values"

					case "VALUES": // Output Premium Illustration Data
						PullGuide (DataIn.GetPacket("Guidelines"));
						SetupPremium();
						ComplyGuide(Comply7Pay);
						DataOut["IsMEC"] = IsMEC;
						DataOut["Exchange"] = g_exchange;
						DataOut["Premium"] = g_premium;
						for (j = AgeStart; j < AgeStop; j++)
						{
							y = j*12;
							DataOut["MP",j] = g_mp[y];
						} // End of j loop
						CalcLoopYear(Profile, CalcValues.Illustrated, true);
						CalcLoopYear(Profile, CalcValues.Midpoint, true);
						CalcLoopYear(Profile, CalcValues.Guaranteed, true);
						DataOut["GLapse"] = GLapse;
						DataOut["MLapse"] = MLapse;
						DataOut["ILapse"] = ILapse;
            
						bool anyTR=false;

						for (int iq = AgeStart; iq < AgeStop; iq++)
						{
							DataOut["AP", iq] = Round(AP[iq], 2);
							DataOut["AW", iq] = Round(AW[iq], 2);
							DataOut["TP", iq] = Round(TP[iq], 2);
							DataOut["TW", iq] = Round(TW[iq], 2);
              if (TW[iq]>0)
              {
                anyTR=true;
              } // End of if statement
							DataOut["GR", iq] = Round(GR[iq], 2);
							DataOut["GI", iq] = Round(GI[iq], 2);
							DataOut["GAV", iq] = Round(GAV[iq], 2);
							DataOut["GSC", iq] = Round(GSC[iq], 2);
							DataOut["GSV", iq] = Round(GSV[iq], 2);
							DataOut["GDB", iq] = Round(GDB[iq], 2);
							DataOut["MR", iq] = Round(MR[iq], 2);
							DataOut["MI", iq] = Round(MI[iq], 2);
							DataOut["MAV", iq] = Round(MAV[iq], 2);
							DataOut["MSC", iq] = Round(MSC[iq], 2);
							DataOut["MSV", iq] = Round(MSV[iq], 2);
							DataOut["MDB", iq] = Round(MDB[iq], 2);
							DataOut["IR", iq] = Round(IR[iq], 2);
							DataOut["II", iq] = Round(II[iq], 2);
							DataOut["IAV", iq] = Round(IAV[iq], 2);
							DataOut["ISC", iq] = Round(ISC[iq], 2);
							DataOut["ISV", iq] = Round(ISV[iq], 2);
							DataOut["IDB", iq] = Round(IDB[iq], 2);
						} // End of iq-loop
						DataOut["GCOR"] = GCOR.data;
						DataOut["MCOR"] = MCOR.data;
						DataOut["ICOR"] = ICOR.data;

						DataOut["GCost10Death"] = Round(GCost10Death, 2);
						DataOut["GCost10Surr"] = Round(GCost10Surr, 2);
						DataOut["GCost20Death"] = Round(GCost20Death, 2);
						DataOut["GCost20Surr"] = Round(GCost20Surr, 2);
						DataOut["MCost10Death"] = Round(MCost10Death, 2);
						DataOut["MCost10Surr"] = Round(MCost10Surr, 2);
						DataOut["MCost20Death"] = Round(MCost20Death, 2);
						DataOut["MCost20Surr"] = Round(MCost20Surr, 2);
						DataOut["ICost10Death"] = Round(ICost10Death, 2);
						DataOut["ICost10Surr"] = Round(ICost10Surr, 2);
						DataOut["ICost20Death"] = Round(ICost20Death, 2);
						DataOut["ICost20Surr"] = Round(ICost20Surr, 2);

						string GraphList = String.Empty;
						GraphList = GraphList + "AccountValue";
						GraphList = GraphList + ",DeathBenefit";
						GraphList = GraphList + ",TotalPaid";
						if (anyTR)
						{
							GraphList = GraphList + ",TotalIncome";
						}
						DataOut["GraphList"] = GraphList;
						break;

#endregion // End of 'Values' category
#region "Part I-6: Find"

					case "FIND": // Determing the "Find" values
						PullGuide (DataIn.GetPacket("Guidelines"));
						int f_type = DataIn.GetInt32("FindType");
						if (f_type<0 || f_type>2)
						{
							throw new Exception("Invalid \"FindType\"");
						} // End of if statement
						int f_basis = DataIn.GetInt32("FindBasis");
						if (f_basis<0 || f_basis>1)
						{
							throw new Exception("Invalid \"FindBasis\"");
						} // End of if statement
						int t_type = DataIn.GetInt32("TargType");
						if (t_type<0 || t_type>1)
						{
							throw new Exception("Invalid \"TargType\"");
						} // End of if statement
						int t_age = DataIn.GetInt32("TargAge");
						if (t_age<0)
						{
							// A negative TargAge counts years from issue. For example, -10 at
							// issue age 45 means age 55.
							t_age = AgeStart + t_age*-1;
						} // End of if statement
						if (t_age<AgeStart+1 || t_age>AgeStop)
						{
							throw new Exception("\"TargAge\" must be from "+ (AgeStart+1).ToString() +" to "+AgeStop.ToString());
						} // End of if statement
						// The target age becomes the index of the last year before it, since
						// values are stored at year end by starting age.
						t_age--;
						decimal t_amount = DataIn.GetDecimal("TargAmount");
						if (t_amount<0)
						{
							throw new Exception("Invalid \"TargAmount\"");
						} // End of if statement
						SearchRoutine(Profile, f_type, f_basis, t_type, t_age, t_amount, true, Comply7Pay, true);
						switch (f_type)
						{
							case 0: // "1035"
								DataOut["Premium"] = RoundUp(Premium, 2);
								break;
							case 1: // "MP"
								for (j = AgeStart; j < AgeStop; j++)
								{
									DataOut["MP",j] = RoundUp(MP[j], 2);
								} // End of j loop
								break;
							case 2: // "MW"
								for (j = AgeStart; j < AgeStop; j++)
								{
									DataOut["MW",j] = RoundDown(MW[j], 2);
								} // End of j loop
								break;
						} // End of switch statement
						DataOut["IsMEC"] = IsMEC;
						break;

#endregion // End of 'Find' category
#region "Part I-7: AmountFromUpdateLGUL"

					case "AMOUNTFROMMINIMUM":
						decimal findgmin = DataIn.GetDecimal("Find");
						y=27;
						decimal difgmin = (decimal) System.Math.Pow(2, y) / 10m;
						decimal testgmin = 0;
						if (Progress!=null)
						{
							Progress(0);
						} // End of if statement
						for (i=0; i<y; i++)
						{
							if (Progress!=null)
							{
								Progress(i*100/y);
							} // End of if statement
							for (j = AgeStart; j < AgeStop; j++)
							{
								DBA[j] = testgmin;
							} // End of j-loop
							CalcMinimum(Profile);
							int kgmin = System.Math.Sign(findgmin - MAP);
							if (kgmin==0)
							{
								break;
							} // End of if statement
							difgmin *= 0.5m;
							testgmin = testgmin + difgmin * kgmin;
						} // End of i-loop
						if (Progress!=null)
						{
							Progress(100);
						} // End of if statement
						decimal groundgmin = System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, RoundUp(testgmin, 0)));
						for (j = AgeStart; j < AgeStop; j++)
						{
							DBA[j] = groundgmin;
						} // End of j-loop
						for (j = AgeStart; j < AgeStop; j++)
						{
							DataOut["DBA",j] = DBA[j];
							DataOut["DBO",j] = DBO[j];
						} // End of j-loop
						break;
					case "AMOUNTFROMTARGET":
						decimal filgttgt = DataIn.GetDecimal("Find");
						y=27;
						decimal diftgt = (decimal) System.Math.Pow(2, y) / 10m;
						decimal testtgt = 0;
						if (Progress!=null)
						{
							Progress(0);
						} // End of if statement
						for (i=0; i<y; i++)
						{
							if (Progress!=null)
							{
								Progress(i*100/y);
							} // End of if statement
							for (j = AgeStart; j < AgeStop; j++)
							{
								DBA[j] = testtgt;
							} // End of j-loop
							CalcTarget(Profile);
							int ktgt = System.Math.Sign(filgttgt - TAP);
							if (ktgt==0)
							{
								break;
							} // End of if statement
							diftgt *= 0.5m;
							testtgt = testtgt + diftgt * ktgt;
						} // End of i-loop
						if (Progress!=null)
						{
							Progress(100);
						} // End of if statement
						decimal grounddtgt = System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, RoundUp(testtgt, 0)));
						for (j = AgeStart; j < AgeStop; j++)
						{
							DBA[j] = grounddtgt;
						} // End of j-loop
						for (j = AgeStart; j < AgeStop; j++)
						{
							DataOut["DBA",j] = DBA[j];
							DataOut["DBO",j] = DBO[j];
						} // End of j-loop
						break;
					case "AMOUNTFROMMAXSINGLE":
						decimal filglsp = DataIn.GetDecimal("Find");
						y=27;
						decimal diflsp = (decimal) System.Math.Pow(2, y) / 10m;
						decimal testlsp = 0;
						if (Progress!=null)
						{
							Progress(0);
						} // End of if statement
						for (i=0; i<y; i++)
						{
							if (Progress!=null)
							{
								Progress(i*100/y);
							} // End of if statement
							for (j = AgeStart; j < AgeStop; j++)
							{
								DBA[j] = testlsp;
							} // End of j-loop
							CalcGuideGSP(Profile);
							int klsp = System.Math.Sign(filglsp - GSP);
							if (klsp==0)
							{
								break;
							} // End of if statement
							diflsp *= 0.5m;
							testlsp = testlsp + diflsp * klsp;
						} // End of i-loop
						if (Progress!=null)
						{
							Progress(100);
						} // End of if statement
						decimal grounddlsp = System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, RoundUp(testlsp, 0)));
						for (j = AgeStart; j < AgeStop; j++)
						{
							DBA[j] = grounddlsp;
						} // End of j-loop
						for (j = AgeStart; j < AgeStop; j++)
						{
							DataOut["DBA",j] = DBA[j];
							DataOut["DBO",j] = DBO[j];
						} // End of j-loop
						break;
					case "AMOUNTFROMMAXLEVEL":
						decimal filglla = DataIn.GetDecimal("Find");
						y=27;
						decimal diflla = (decimal) System.Math.Pow(2, y) / 10m;
						decimal testlla = 0;
						if (Progress!=null)
						{
							Progress(0);
						} // End of if statement
						for (i=0; i<y; i++)
						{
							if (Progress!=null)
							{
								Progress(i*100/y);
							} // End of if statement
							for (j = AgeStart; j < AgeStop; j++)
							{
								DBA[j] = testlla;
							} // End of j-loop
							CalcGuideGAP(Profile);
							int klla = System.Math.Sign(filglla - GAP);
							if (klla==0)
							{
								break;
							} // End of if statement
							diflla *= 0.5m;
							testlla = testlla + diflla * klla;
						} // End of i-loop
						if (Progress!=null)
						{
							Progress(100);
						} // End of if statement
						decimal grounddlla = System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, RoundUp(testlla, 0)));
						for (j = AgeStart; j < AgeStop; j++)
						{
							DBA[j] = grounddlla;
						} // End of j-loop
						for (j = AgeStart; j < AgeStop; j++)
						{
							DataOut["DBA",j] = DBA[j];
							DataOut["DBO",j] = DBO[j];
						} // End of j-loop
						break;
					case "AMOUNTFROMTAMRA":
						decimal filgutra = DataIn.GetDecimal("Find");
						y=27;
						decimal difutra = (decimal) System.Math.Pow(2, y) / 10m;
						decimal testutra = 0;
						if (Progress!=null)
						{
							Progress(0);
						} // End of if statement
						for (i=0; i<y; i++)
						{
							if (Progress!=null)
							{
								Progress(i*100/y);
							} // End of if statement
							for (j = AgeStart; j < AgeStop; j++)
							{
								DBA[j] = testutra;
							} // End of j-loop
							CalcGuidePAP(Profile);
							int kutra = System.Math.Sign(filgutra - PAP);
							if (kutra==0)
							{
								break;
							} // End of if statement
							difutra *= 0.5m;
							testutra = testutra + difutra * kutra;
						} // End of i-loop
						if (Progress!=null)
						{
							Progress(100);
						} // End of if statement
						decimal grounddutra = System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, RoundUp(testutra, 0)));
						for (j = AgeStart; j < AgeStop; j++)
						{
							DBA[j] = grounddutra;
						} // End of j-loop
						for (j = AgeStart; j < AgeStop; j++)
						{
							DataOut["DBA",j] = DBA[j];
							DataOut["DBO",j] = DBO[j];
						} // End of j-loop
						break;

#endregion // End of 'AmountFromUpdateLGUL' category
					case "AMOUNTWHEREMAXCOVERSFIND":
#region "Part I-8: AmountWhereMaxCoversFind"

						// Find the Amount whose maximum premium or mode reaches the given target
						f_type = DataIn.GetInt32("FindType");
						if (f_type<0 || f_type>2)
						{
							throw new Exception("Invalid \"FindType\"");
						} // End of if statement
						if (f_type==2)
						{
							throw new Exception("\"FindType\" = 2 not supported for action \""+Action+"\"");
						} // End of if statement

						f_basis = DataIn.GetInt32("FindBasis");
						if (f_basis<0 || f_basis>1)
						{
							throw new Exception("Invalid \"FindBasis\"");
						} // End of if statement
						t_type = DataIn.GetInt32("TargType");
						if (t_type<0 || t_type>1)
						{
							throw new Exception("Invalid \"TargType\"");
						} // End of if statement
						t_age = DataIn.GetInt32("TargAge");
						if (t_age<0)
						{
							// A negative TargAge counts years from issue, as in the other actions.
							t_age = AgeStart + t_age*-1;
						} // End of if statement
						if (t_age<AgeStart+1 || t_age>AgeStop)
						{
							throw new Exception("\"TargAge\" must be from "+ (AgeStart+1).ToString() +" to "+AgeStop.ToString());
						} // End of if statement
						t_age--;
						t_amount = DataIn.GetDecimal("TargAmount");
						if (t_amount<0)
						{
							throw new Exception("Invalid \"TargAmount\"");
						} // End of if statement

						decimal[] s_mp = new decimal[120];
						MP.CopyTo(s_mp, 0);

						y=27; // Must use this for accuracy when dealing with reaching asymptote on values near the midpoint
						decimal difexp = (decimal) System.Math.Pow(2, y) / 10m;
						decimal testexp = 0;
						if (Progress!=null)
						{
							Progress(0);
						} // End of if statement
						for (i=0; i<y; i++)
						{
							if (Progress!=null)
							{
								Progress(i*100/y);
							} // End of if statement
							for (j = AgeStart; j < AgeStop; j++)
							{
								DBA[j] = testexp;
							} // End of j-loop
							decimal min_cost=0;
							if (f_type==0)	// If in premium, use "withPrem" value
							{
								if (Comply7Pay)
								{
									CalcGuidePAP(Profile);
									min_cost = PAP;
								}
								else
								{
									CalcGuideGSP(Profile);
									min_cost = GSP;
								} // End of if-else statement
							}
							else	// Otherwise, in mode, so use "withMode" value
							{
								CalcGuideGAP(Profile);
								GMP = RoundDown (GAP / ModeFreq[ModePrem], 2);
								min_cost = GMP;
							} // End of if-else statement
							// Reset all premium or mode back to zero
							if (f_type==0)
							{
								Exchange = 0;
								Premium = min_cost;
								for (j = AgeStart; j < AgeStop; j++)
								{
									MP[j] = 0;
								} // End of j-loop
							}
							else
							{
								Exchange = 0;
								Premium = 0;
								for (j = AgeStart; j < AgeStop; j++)
								{
									// Years whose saved premium is negative take the guideline
									// premium. Years with a premium already set keep it.
									if (s_mp[j]<0)
									{
										MP[j] = min_cost;
									}
									else
									{
										MP[j] = s_mp[j];
									} // End of if-else statement
								} // End of j-loop
							} // End of if-else statement
							SetupPremium();
							int k2 = SearchTry(Profile, f_basis, t_type, t_age, t_amount, true);
							if (k2==0)
							{
								break;
							} // End of if statement
							difexp *= 0.5m;
							testexp = testexp + difexp * k2;
						} // End of i-loop
						if (Progress!=null)
						{
							Progress(100);
						} // End of if statement
						decimal groundexp = System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, RoundUp(testexp, 0)));
						for (j = AgeStart; j < AgeStop; j++)
						{
							DBA[j] = groundexp;
						} // End of j-loop
						for (j = AgeStart; j < AgeStop; j++)
						{
							DataOut["DBA",j] = DBA[j];
							DataOut["DBO",j] = DBO[j];
						} // End of j-loop
						break;

#endregion // End of 'AmountWhereMaxCoversFind' category
#region "Part I-9: ReturnOfPremium"

					case "RETURNOFPREMIUM":
						PullGuide (DataIn.GetPacket("Guidelines"));
						int r_find = DataIn.GetInt32("FindType");
						if (r_find<0 || r_find>1)
						{
							throw new Exception("Invalid \"FindType\"");
						} // End of if statement
						int r_basis = DataIn.GetInt32("FindBasis");
						if (r_basis<0 || r_basis>1)
						{
							throw new Exception("Invalid \"FindBasis\"");
						} // End of if statement
						int r_type = DataIn.GetInt32("TargType");
						if (r_type<0 || r_type>1)
						{
							throw new Exception("Invalid \"TargType\"");
						} // End of if statement
						int r_age = DataIn.GetInt32("TargAge");
						if (r_age<0)
						{
							r_age = AgeStart + r_age*-1;
						} // End of if statement
						if (r_age<AgeStart+1 || r_age>AgeStop)
						{
							throw new Exception("\"TargAge\" must be from "+ (AgeStart+1).ToString() +" to "+AgeStop.ToString());
						} // End of if statement
						r_age--;
						decimal r_amount = 0;
						decimal[] saved_mp = new decimal[120];
						decimal[] saved_mw = new decimal[120];
						// Years up to the target age are marked -1 so the searched outlay fills
						// them. Later years stay at zero.
						for (i=AgeStart; i<=r_age; i++)
						{
							saved_mp[i] = -1;	// Mark as "use default value"
						} // End of i-loop
						int e_code=0;	// Assume success

						// Find "Cost"

						y=33; // Must use this for accuracy when dealing with reaching asymptote on values near the midpoint
						decimal difter = (decimal) System.Math.Pow(2, y) / 1000m;
						decimal testter = 0;
						for (i=0; i<y; i++)
						{
							SearchOutlay(r_find, testter, saved_mp, saved_mw);
							r_amount = 0;
							r_amount += Premium;
							for (j = AgeStart; j <= r_age; j++)
							{
								// The return-of-premium target is the total paid through the
								// target age, less withdrawals, recomputed for each trial outlay.
								r_amount += MP[j] * ModeFreq[ModePrem];
								r_amount -= MW[j] * ModeFreq[ModeWith];
							} // End of j-loop

							int kter = SearchTry(Profile, r_basis, r_type, r_age, r_amount, true);
							if (kter==0)
							{
								break;
							} // End of if statement
							if (i==0) // First time through
							{
								// If the zero-outlay trial already exceeds the target, error code
								// -1 is returned and the loop stops.
								if (kter==-1) // Not overcome
								{
									e_code = -1;
									break;
								} // End of if statement
							} // End of if statement
							difter *= 0.5m;
							testter = testter + difter * kter;
						} // End of i-loop
						SearchOutlay(r_find, testter, saved_mp, saved_mw);

						// Check results against minimum payment (mode & product could fall under)
						if (Exchange + Premium + MP[AgeStart]<MMP)
						{
							e_code=1;
						}
						else
						{
							decimal dgsp_mr = ComplyGuide(Comply7Pay);
							if (dgsp_mr<0)
							{
								e_code=2;
							} // End of if statement
						} // End of if-else statement

						DataOut["ErrorCode"] = e_code;

						switch (r_find)
						{
							case 0: // "1035"
								DataOut["Premium"] = RoundUp(Premium, 2);
								break;
							case 1: // "MP"
								for (j = AgeStart; j < AgeStop; j++)
								{
									DataOut["MP",j] = RoundUp(MP[j], 2);
								} // End of j loop
								break;
						} // End of switch statement
						DataOut["TargAmount"] = r_amount;
						DataOut["IsMEC"] = IsMEC;
						break;

#endregion // End of 'ReturnOfPremium' category
					default:
						throw new Exception("Unknown action \""+Action+"\"");
				} // End of switch statement

#endregion // End of Part I
#endregion // End of Rate Files and Setup
			} // End of Main try block
			catch (Exception ex)
			{
				// Errors are shown to the user and then rethrown, so callers still see the
				// exception.
				MessageBox.Show(ex.Message, "ULCalc.dll Internal Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				if (TheDebug.IsRecording)
				{
					TheDebug.Exception(ex.Message);
				} // End of if statement
				throw;
			} // End of Main catch block

			if (TheDebug.IsRecording)
			{
				TheDebug.EndOfData();
			} // End of if statement
		} // End of DoCalc routine

		private bool IsItemInList(string[] list, string item)
		{
			bool found = false;
			for (int j=0; j<list.Length; j++)
			{
				if (String.Compare(item, list[j], true)==0)
				{
					found=true;
					break;
				} // End of if statement
			} // End of j-loop
			return found;
		} // End of IsItemInList routine

		// Load "common" Rate files
		private void LoadRateFileCommon(string the_file)
		{
			// Each rate file is read once per DoCalc call. The hash only records which names are
			// loaded.
			if (!TheHash.ContainsKey(the_file))
			{
				TheRate.MarkupIn(Loader.LoadString(RPath+rate_common+".NETRes|"+the_file+".XML"), "Rate");
				TheHash.Add(the_file, null);
			} // End of if statement
		} // End of LoadRateFileCommon routine

		// Load "product-specific" Rate files
		private void LoadRateFileProduct(string the_file)
		{
			if (!TheHash.ContainsKey(the_file))
			{
				TheRate.MarkupIn(Loader.LoadString(RPath+rate_product+".NETRes|"+the_file+".XML"), "Rate");
				TheHash.Add(the_file, null);
			} // End of if statement
		} // End of LoadRateFileProduct routine

		private void LoadRates(ProdProfile p, int y, int j)
		{
			if (TheDebug.IsRecording)
			{
				TheDebug.EndOfLine();
				TheDebug.AppendText("    LoadRates ()");
				TheDebug.EndOfLine();
			} // End of if statement

			// The band uses the face clamped to the product limits, so an out-of-range home-office
			// face still maps to a valid band.
			int band = GetBand(p, "Banding().", System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, DBA[j])));

			// LITAs - Corridor percentages
			file_lita = "Lita";
			name_lita = "Lita_Corridor";
			LoadRateFileCommon(file_lita);

			// Minimum Premium = minimum single premium based on age, rating, product, etc.
			file_minimum = "Prem_Rates_Min";
			name_minimum = String.Empty;
			AppendWord(ref name_minimum, link_minimum);
			AppendWord(ref name_minimum, link_sex[Sex]);
			AppendWord(ref name_minimum, link_class[Class]);
			AppendWord(ref name_minimum, link_band[band]);
			LoadRateFileProduct(file_minimum);

			// Target = gross rate per $1000 (load)
			file_target = "Prem_Rates_Target";
			name_target = String.Empty;
			AppendWord(ref name_target, link_target);
			AppendWord(ref name_target, link_sex[Sex]);
			AppendWord(ref name_target, link_class[Class]);
			AppendWord(ref name_target, link_band[band]);
			LoadRateFileProduct(file_target);

			// Guaranteed cost of insurance (not-loaded)
			file_g_coi = String.Empty;
			AppendWord(ref file_g_coi, link_g);
			AppendWord(ref file_g_coi, link_coi);
			AppendWord(ref file_g_coi, link_sex[Sex]);
			AppendWord(ref file_g_coi, link_class[Class]);
			name_g_coi = file_g_coi;

			// Illustrated cost of insurance (not-loaded) based on age
			file_i_coi = String.Empty;
			AppendWord(ref file_i_coi, link_i);
			AppendWord(ref file_i_coi, link_coi);
			AppendWord(ref file_i_coi, link_sex[Sex]);
			AppendWord(ref file_i_coi, link_class[Class]);
			AppendWord(ref file_i_coi, link_band[band]);
			name_i_coi = file_i_coi;
			// Issue age is padded to two digits in the table name, so age 5 becomes A_05.
			AppendWord(ref name_i_coi, link_age + AgeStart.ToString().PadLeft(2, '0'));

			LoadRateFileProduct(file_g_coi);
			LoadRateFileProduct(file_i_coi);

			// Surrender Charge Factor
			file_surr = String.Empty;
			AppendWord(ref file_surr, link_surr);
			AppendWord(ref file_surr, link_sex[Sex]);
			AppendWord(ref file_surr, link_smoker[Smoker]);
			name_surr = file_surr;
			AppendWord(ref name_surr, link_age + AgeStart.ToString().PadLeft(2, '0'));
			LoadRateFileProduct(file_surr);

			if (TheDebug.IsRecording)
			{
				TheDebug.AppendText("        Minimum:    "+file_minimum.PadRight(20)+", "+name_minimum);
				TheDebug.EndOfLine();
				TheDebug.AppendText("        Target:     "+file_target.PadRight(20)+", "+name_target);
				TheDebug.EndOfLine();
				TheDebug.AppendText("        G COI:      "+file_g_coi.PadRight(20)+", "+name_g_coi);
				TheDebug.EndOfLine();
				TheDebug.AppendText("        I COI:      "+file_i_coi.PadRight(20)+", "+name_i_coi);
				TheDebug.EndOfLine();
				TheDebug.AppendText("        Surrender:  "+file_surr.PadRight(20)+", "+name_surr);
				TheDebug.EndOfLine();
			} // End of if statement

			if (HasWOC)
			{
				int band2 = GetBand(p, "Banding(WOC).", System.Math.Max(DBA_Min, System.Math.Min(DBA_Max, DBA[j])));

				// WCI - monthly deductions for companies w/o M&E expense classification
				file_woc = String.Empty;
				AppendWord(ref file_woc, link_woc);
				AppendWord(ref file_woc, link_sex[Sex]);
				AppendWord(ref file_woc, link_class[Class]);
				AppendWord(ref file_woc, link_band[band2]);
				name_woc = file_woc;
				LoadRateFileProduct(file_woc);

				if (TheDebug.IsRecording)
				{
					TheDebug.AppendText("        WOC:        "+file_woc.PadRight(20)+", "+name_woc);
					TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasWOP)
			{
				// Waiver of Premium
				file_wop = String.Empty;
				AppendWord(ref file_wop, link_wop);
				AppendWord(ref file_wop, link_sex[Sex]);
				AppendWord(ref file_wop, link_smoker[Smoker]);
				name_wop = file_wop;
				AppendWord(ref name_wop, link_age + AgeStart.ToString().PadLeft(2, '0'));
				LoadRateFileProduct(file_wop);

				if (TheDebug.IsRecording)
				{
					TheDebug.AppendText("        WOP:        "+file_wop.PadRight(20)+", "+name_wop);
					TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasDBR)
			{
				// Accelerated Benefit
				file_dbr = String.Empty;
				AppendWord(ref file_dbr, link_dbr);
				name_dbr = file_dbr;
				LoadRateFileProduct(file_dbr);

				if (TheDebug.IsRecording)
				{
					TheDebug.AppendText("        DBR:        "+file_dbr.PadRight(20)+", "+name_dbr);
					TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasADB)
			{
				// Accidental Death Benefit
				file_adb = String.Empty;
				AppendWord(ref file_adb, link_adb);
				name_adb = file_adb;
				LoadRateFileProduct(file_adb);

				if (TheDebug.IsRecording)
				{
					TheDebug.AppendText("        ADB:        "+file_adb.PadRight(20)+", "+name_adb);
					TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasTR)
			{
				// Term Rider - guaranteed & illustrated
				file_g_tr = String.Empty;
				AppendWord(ref file_g_tr, link_g);
				AppendWord(ref file_g_tr, TRProduct);
				AppendWord(ref file_g_tr, link_sex[Sex]);
				AppendWord(ref file_g_tr, link_class[Class]);
				AppendWord(ref file_g_tr, link_band[TRBand]);
				name_g_tr = file_g_tr;
				AppendWord(ref name_g_tr, link_age + AgeStart.ToString().PadLeft(2, '0'));

				file_i_tr = String.Empty;
				AppendWord(ref file_i_tr, link_i);
				AppendWord(ref file_i_tr, TRProduct);
				AppendWord(ref file_i_tr, link_sex[Sex]);
				AppendWord(ref file_i_tr, link_class[Class]);
				AppendWord(ref file_i_tr, link_band[TRBand]);
				name_i_tr = file_i_tr;
				AppendWord(ref name_i_tr, link_age + AgeStart.ToString().PadLeft(2, '0'));

				LoadRateFileProduct(file_g_tr);
				LoadRateFileProduct(file_i_tr);

				if (TheDebug.IsRecording)
				{
					TheDebug.AppendText("        G TR:       "+file_g_tr.PadRight(20)+", "+name_g_tr);
					TheDebug.EndOfLine();
					TheDebug.AppendText("        I TR:       "+file_i_tr.PadRight(20)+", "+name_i_tr);
					TheDebug.EndOfLine();
				} // End of if statement

				if (HasWOC)
				{
					// WCI - term rider deduction w/o M&E expense classification
					file_tr_woc = String.Empty;
					AppendWord(ref file_tr_woc, link_tr_woc);
					AppendWord(ref file_tr_woc, TRProduct);
					AppendWord(ref file_tr_woc, link_sex[Sex]);
					AppendWord(ref file_tr_woc, link_class[Class]);
					AppendWord(ref file_tr_woc, link_band[TRBand]);
					name_tr_woc = file_tr_woc;
					LoadRateFileProduct(file_tr_woc);

					if (TheDebug.IsRecording)
					{
						TheDebug.AppendText("        TR WOC:     "+file_tr_woc.PadRight(20)+", "+name_tr_woc);
						TheDebug.EndOfLine();
					} // End of if statement
				} // End of if statement
			} // End of if statement

			if (HasAIR)
			{
				for (int j2=0; j2<air_list.Count; j2++)	// For each AIR entry
				{
					string sj = (j2+1).ToString();
					AIRItem item = (AIRItem) air_list[j2];
					item.file_g_air = String.Empty;
					AppendWord(ref item.file_g_air, link_g);
					AppendWord(ref item.file_g_air, item.Product);
					AppendWord(ref item.file_g_air, link_sex[item.Sex]);
					AppendWord(ref item.file_g_air, link_class[item.Class]);
					AppendWord(ref item.file_g_air, link_band[item.Band]);
					item.name_g_air = item.file_g_air;
					AppendWord(ref item.name_g_air, link_age + item.Age.ToString().PadLeft(2, '0'));

					item.file_i_air = String.Empty;
					AppendWord(ref item.file_i_air, link_i);
					AppendWord(ref item.file_i_air, item.Product);
					AppendWord(ref item.file_i_air, link_sex[item.Sex]);
					AppendWord(ref item.file_i_air, link_class[item.Class]);
					AppendWord(ref item.file_i_air, link_band[item.Band]);
					item.name_i_air = item.file_i_air;
					AppendWord(ref item.name_i_air, link_age + item.Age.ToString().PadLeft(2, '0'));

					LoadRateFileProduct(item.file_g_air);
					LoadRateFileProduct(item.file_i_air);

					if (TheDebug.IsRecording)
					{
						TheDebug.AppendText("        AIR"+sj+" G TR:  "+item.file_g_air.PadRight(20)+", "+item.name_g_air);
						TheDebug.EndOfLine();
						TheDebug.AppendText("        AIR"+sj+" I TR:  "+item.file_i_air.PadRight(20)+", "+item.name_i_air);
						TheDebug.EndOfLine();
					} // End of if statement

					if (HasWOC)
					{
						// WCI - term rider deduction w/o M&E expense classification
						item.file_woc = String.Empty;
						AppendWord(ref item.file_woc, link_tr_woc);
						AppendWord(ref item.file_woc, item.Product);
						AppendWord(ref item.file_woc, link_sex[item.Sex]);
						AppendWord(ref item.file_woc, link_class[item.Class]);
						AppendWord(ref item.file_woc, link_band[item.Band]);
						item.name_woc = item.file_woc;
						LoadRateFileProduct(item.file_woc);

						if (TheDebug.IsRecording)
						{
							TheDebug.AppendText("        AIR"+sj+" WOC:   "+item.file_woc.PadRight(20)+", "+item.name_woc);
							TheDebug.EndOfLine();
						} // End of if statement
					} // End of if statement
				} // End of j2-loop 
			} // End of if statement

			if (TheDebug.IsRecording)
			{
				TheDebug.EndOfLine();
			} // End of if statement
		} // End of LoadRates routine

		private void AppendWord(ref string name, string word)
		{
			// Empty words are skipped, so they add no extra underscore.
			if (word.Length>0)
			{
				if (name.Length>0)
				{
					name = name + "_";
				} // End of if statement
				name = name + word;
			} // End of if statement
		} // End of AppendWord routine

		// Pull values given in Guidelines for reuse that are themselves calculated
		private void PullGuide (Packet p)
		{
			MAP = p.GetDecimal("MAP");
			MMP = p.GetDecimal("MMP");
			TAP = p.GetDecimal("TAP");
			TMP = p.GetDecimal("TMP");
			GSP = p.GetDecimal("GSP");
			GAP = p.GetDecimal("GAP");
			GMP = p.GetDecimal("GMP");
			PAP = p.GetDecimal("PAP");
			PMP = p.GetDecimal("PMP");
		} // End of PullGuide routine

		private void SetupPremium()
		{
			// Working copies are used, so ComplyGuide can trim premiums without changing the
			// inputs.
			g_exchange = Exchange;
			g_premium = Premium;
			for (int j = AgeStart; j < AgeStop; j++)
			{
				int y = j*12;
				ModalTransStart(ModePrem, MP[j], g_mp, y);
			} // End of j-loop
		} // End of SetupPremium routine

		// Compliance check against GSP (negative clearance means objection, 0 is okay)
		private decimal ComplyGuide (bool c_7_pay)
		{
			// d_min starts at decimal.MaxValue, so if no premium slot is visited the caller still
			// sees a positive clearance.
			decimal d_min = decimal.MaxValue;
			decimal d = 0;
			decimal pg = GSP;
			decimal ap_cum = 0;
			decimal pap_cum = 0;
			// The exchange amount is capped at the guideline single premium before any yearly
			// limit is built from it.
			if (g_exchange>pg)
			{
				g_exchange=pg;	// Exchange cannot be larger than pg
			} // End of if statement
			IsMEC = false;
			for (int j = AgeStart; j < AgeStop; j++)
			{
				int j_y = j - AgeStart + 1;
				ap_cum += GAP;
				// The guideline limit for a year is the larger of the single premium and the
				// cumulative annual premiums paid to date. For example, a GSP of 10,000 and a GAP
				// of 1,200 give a limit of 10,000 until year 9, when the cumulative 10,800 takes
				// over.
				decimal g_pg = System.Math.Max(pg, ap_cum);
				decimal new_pg = g_pg - g_exchange;
				decimal f_pg = new_pg;
				// The 7-pay limit only applies in the first seven plan years. After that, pap_cum
				// stays at 7 × PAP but is no longer tested.
				if (j_y<=7)
				{
					pap_cum += PAP;
					if (c_7_pay)
					{
						f_pg = System.Math.Min(new_pg, pap_cum);
					} // End of if statement
				} // End of if statement
				if (j_y==1)			// Year 1 - add to premium
				{
					// Clearance is measured before any capping, so a negative d_min reports how
					// far the requested lump sum exceeds the limit.
					d_min = System.Math.Min(d_min, f_pg - g_premium);
					if (g_premium > new_pg)
					{
						g_premium = new_pg;	// Lump cannot be larger than new_pg
					} // End of if statement
					// Without 7-pay compliance, an excess lump sum is kept but flags the contract
					// as a MEC. With compliance, it is cut back to the 7-pay limit.
					if (g_premium > pap_cum) // PAP cumulator is updated to last possible year after 7 (last possible one is 7)
					{
						if (c_7_pay)
						{
							g_premium = pap_cum;	// PAP cumulator is updated to last possible year after 7 (last possible one is 7)
						}
						else
						{
							IsMEC = true;
						} // End of if-else statement
					} // End of if statement
					d += g_premium;
				} // Years 2+
				for (int i=0; i<12; i++)	// Add in Premium per month
				{
					int j_m = j * 12 + i;
					// Each monthly slot updates the clearance against the cumulative paid amount
					// d, including this month's payment, before that payment is trimmed.
					d_min = System.Math.Min(d_min, f_pg - (d + g_mp[j_m]));
					if (d + g_mp[j_m] > new_pg)	// False if d + g_mp[j_m] <= new_pg
					{
						// A payment that would push the cumulative total over the guideline limit
						// is reduced to the remaining room, floored at zero.
						g_mp[j_m] = System.Math.Max(0, new_pg - d);	// New value (at least zero)
					} // End of if statement
					if (j_y<=7 && d + g_mp[j_m] > pap_cum) // False if d + g_mp[j_m] <= pap_cum
					{
						if (c_7_pay)
						{
							g_mp[j_m] = System.Math.Max(0, pap_cum - d);		// New value (at least zero)
						}
						else
						{
							IsMEC = true;
						} // End of if-else statement
					} // End of if statement
					// The trimmed amount, not the requested amount, is what accumulates, so later
					// months are tested against what was actually allowed in.
					d += g_mp[j_m];
				} // End of i-loop
			} // End of j-loop
			return d_min;
		} // End of ComplyGuide routine

		private void SearchOutlay (int f_type, decimal test, decimal[] _mp, decimal[] _mw)
		{
			int j;	// b v14
			switch (f_type)
			{
				case 0: // "1035"
					Premium = test;
					break;
				case 1: // "MP"
					for (j = AgeStart; j < AgeStop; j++)
					{
						if (_mp[j]<0)
						{
							MP[j] = test;
						}
						else
						{
							MP[j] = _mp[j];
						} // End of if-else statement
					} // End of j loop
					break;
				case 2: // "MW"
					for (j = AgeStart; j < AgeStop; j++)
					{
						if (_mw[j]<0)
						{
							MW[j] = test;
						}
						else
						{
							MW[j] = _mw[j];
						} // End of if-else statement
					} // End of j loop
					break;
			} // End of switch statement
			SetupPremium();
		} // End of SearchOutlay routine

		private void SearchRoutine (ProdProfile p, int f_type, int f_basis, int t_type, int t_age, decimal t_amount, bool c_guide, bool c_7_pay, bool fees)
		{
			decimal[] s_mp = new decimal[120];	// Save modal premium for each age (perhaps)
			MP.CopyTo(s_mp, 0);
			decimal[] s_mw = new decimal[120];	// Save modal withdrawal for each age (perhaps)
			MW.CopyTo(s_mw, 0);

			// 3 -In Premium = "1035"
			// 4 -In Modal Premium = "MP"
			// 6 -In Modal Withdrawal = "MW", use negative event
			int y=33; // Must use this for accuracy when dealing with reaching asymptote on values near the midpoint
			// This is a bisection on the outlay. The first step is 2^33/1000 halved, about 4.29
			// million, and 33 halvings bring the step down to about 0.001.
			decimal dif = (decimal) System.Math.Pow(2, y) / 1000m;
			decimal test = 0;
			for (int i=0; i<y; i++)
			{
				// Each trial sets the outlay being searched and rebuilds g_mp from MP through
				// SearchOutlay before any compliance trim or projection.
				SearchOutlay(f_type, test, s_mp, s_mw);
				if (c_guide)
				{
					// Check compliance with GSP
					ComplyGuide(c_7_pay);
				} // End of if statement
				int k = SearchTry (p, f_basis, t_type, t_age, t_amount, fees);
				if (k==0)
				{
					break;
				} // End of if statement
				if (f_type==2) // If in withdrawal
				{
					// A larger withdrawal lowers the values, so the search direction is reversed
					// compared with premium searches.
					k *= -1; // Flip sign
				} // End of if statement
				// If the zero-outlay trial already overshoots the target (k = -1), no amount is
				// needed and the loop stops with test at 0.
				if (i==0) // First time through
				{
					if (k==-1) // Not overcome
					{
						// No need to reset: because there are no changes
						break;
					} // End of if statement
				} // End of if statement
				dif *= 0.5m;
				test = test + dif * k;
			} // End of i loop
			// The final outlay is re-applied after the loop, because the last trial may have used
			// a different test value than the one the search settled on.
			SearchOutlay(f_type, test, s_mp, s_mw);
		} // End of SearchRoutine routine

		private int SearchTry (ProdProfile p, int f_basis, int t_type, int t_age, decimal t_amount, bool fees)
		{
			int k=0;
			if (f_basis==0)	// If guaranteed values, see if the in/decrease of value is too high or low
			{
				CalcLoopYear(p, CalcValues.Guaranteed, fees);
				if (t_amount==0)
				{
  				// With a zero target, the goal is to just survive to t_age. Any lapse-free run
  				// beyond t_age means less outlay is needed.
  				if (GLapse==-1  ||  GLapse>t_age)	// If no lapse or beyond given age
  				{
  					k=-1;
  				}
  				else if (GLapse<t_age)
  				{
						k=1;
  				}
  				else
  				{
						// When the lapse falls in the target year itself, the lapse month decides
						// the direction: a lapse in months 0 to 4 counts as too early (k = 1),
						// month 5 counts as a match (k = 0), and later months count as too much (k
						// = -1).
						k=System.Math.Sign(5 - LapseMonth);
  				} // End of if-else statement
				}
				else
				{
          // Lapse ok?
					if (GLapse==-1  ||  GLapse>t_age)	// If no lapse or beyond given age
					{
						if (t_type==0)	// If SV
						{
							// A value above target returns -1 and one below returns +1, so the
							// caller lowers or raises the outlay.
							k = System.Math.Sign(t_amount - GSV[t_age]);
						}
						else	// Otherwise, assume "AV"
						{
							k = System.Math.Sign(t_amount - GAV[t_age]);
						} // End of if-else statement
					}
					else
					{
						// A lapse before or at the target age, while a non-zero target amount is
						// sought, always asks for more outlay.
						k=1;
					} // End of if-else statement
				} // End of if-else statement
			}
			else	// Otherwise, illustrated values, see if the in/decrease of value is too high or low
			{
				CalcLoopYear(p, CalcValues.Illustrated, fees);
				if (t_amount==0)
				{
  				if (ILapse==-1  ||  ILapse>t_age)	// If no lapse or beyond given age
  				{
  					k=-1;
  				}
  				else if (ILapse<t_age)
  				{
  					k=1;
  				}
  				else
  				{
						k=System.Math.Sign(5 - LapseMonth);
  				} // End of if-else statement
				}
				else
				{
          // Lapse ok?
					if (ILapse==-1  ||  ILapse>t_age)	// If no lapse or beyond given age
					{
						if (t_type==0)	// If SV
						{
							k = System.Math.Sign(t_amount - ISV[t_age]);
						}
						else	// Otherwise, assume "AV"
						{
							k = System.Math.Sign(t_amount - IAV[t_age]);
						} // End of if-else statement
					}
					else
					{
						k=1;
					} // End of if-else statement
				} // End of if-else statement
			} // End of if-else statement
			return k;
		} // End of SearchTry routine

		// Calc GET: Line 384 onwards (b v14)
		private void CalcMinimum (ProdProfile p)
		{
			MAP = 0;
			LoadRates(p, 1, AgeStart);
			// Pay close attention to rounding!
			decimal rate = Round(TheRate.GetRate(name_minimum, AgeStart), 2); // Round
			decimal rate_use = rate;
			if (Table!=0)
			{
				// Table ratings add 25% per step. For example, Table 4 uses TableFactor 1.00,
				// which doubles the rate.
				rate_use *= 1 + TableFactor[Table]; // Table rating
			} // End of if statement
			if (HasExtra)
			{
				rate_use += ExtraAmount;
			} // End of if statement
			// The per-$1000 rate is applied to the first-year face only. Later face changes do not
			// affect the minimum premium.
			MAP += rate_use * DBA[AgeStart] / 1000m;
			CalcFee fee = GetFee (p, CalcValues.Illustrated);
			MAP += fee.fee_month * 12;
			// ICOR and IWOC are set here as a side effect. The GUIDELINES action outputs these
			// same objects after calling CalcMinimum and CalcTarget.
			ICOR = GetCOR (CalcValues.Illustrated, 1, AgeStart, 0, 0);
			MAP += ICOR.total;
			IWOC = GetWOC ();
			MAP += IWOC.total;
			// The final annual minimum is truncated to cents. The modal figure derived from it is
			// rounded up by the caller.
			MAP = RoundDown(MAP, 2);
		} // End of CalcMinimum routine

		private void CalcTarget (ProdProfile p)
		{
			TAP = 0;
			LoadRates(p, 1, AgeStart);
			// Pay close attention to rounding!
			decimal rate = Round(TheRate.GetRate(name_target, AgeStart), 2); // Round
			decimal rate_use = rate;
			if (Table!=0)
			{
				rate_use *= 1 + TableFactor[Table]; // Table rating
			} // End of if statement
			if (HasExtra)
			{
				rate_use += ExtraAmount;
			} // End of if statement
			TAP += rate_use * DBA[AgeStart] / 1000m;
			CalcFee fee = GetFee (p, CalcValues.Illustrated);
			TAP += fee.fee_month * 12;
			ICOR = GetCOR (CalcValues.Illustrated, 1, AgeStart, 0, 0);
			TAP += ICOR.total;
			IWOC = GetWOC ();
			TAP += IWOC.total;
			TAP = RoundDown(TAP, 2);
		} // End of CalcTarget routine

		// Calc GSP: Line 423 onwards (b v14)
		private void CalcGuideGSP (ProdProfile p)
		{
			decimal saved_g = GRate;
			decimal save_1035 = Exchange;
			decimal save_prem = Premium;
			int save_modeprem = ModePrem;

			decimal[] s_mp = new decimal[120];	// Save modal premium for each age
			MP.CopyTo(s_mp, 0);
			decimal[] s_mw = new decimal[120];	// Save modal withdrawal for each age
			MW.CopyTo(s_mw, 0);
			int[] s_dbo = new int[120];					// Save DB option
			DBO.CopyTo(s_dbo, 0);

			// The guideline single premium is solved at no less than 6% guaranteed interest. The
			// true GRate is restored below.
			GRate = System.Math.Max(6.00m, GRate);	// For GSP-GAP-PAP and others, use given g rate but at least 6%
			Exchange = 0;
			Premium = 0;
			// The solve runs annual mode with no 1035, lump sum or withdrawals and a level death
			// benefit. All of these are restored afterwards, so callers keep their inputs.
			ModePrem = 0;		// Modal premium frequency is annual
			for (int j = AgeStart; j < AgeStop; j++)
			{
				MP[j] = 0;
				MW[j] = 0;
				DBO[j] = 1;			// Use a level death benefit
			} // End of j-loop
			// The endowment target is capped at age 100. The search looks for a surrender value at
			// m_age-1 equal to that year's face.
			int m_age = System.Math.Min(100, AgeStop);
			// Fees are included but guideline compliance is not, so the GSP solve cannot be
			// clipped by the values it is producing.
			SearchRoutine (p, 0, 0, 0, m_age-1, DBA[m_age-1], false, false, true);
			GSP = RoundUp(Premium, 2);

			GRate = saved_g;
			Exchange = save_1035;
			Premium = save_prem;
			ModePrem = save_modeprem;

			s_mp.CopyTo(MP, 0);
			s_mw.CopyTo(MW, 0);
			s_dbo.CopyTo(DBO, 0);
		} // End of CalcGuideGSP routine

		// Calc GAP: Line 466 onwards (b v14)
		private void CalcGuideGAP (ProdProfile p)
		{
			decimal saved_g = GRate;
			decimal save_1035 = Exchange;
			decimal save_prem = Premium;
			int save_modeprem = ModePrem;

			decimal[] s_mp = new decimal[120];	// Save modal premium for each age
			MP.CopyTo(s_mp, 0);
			decimal[] s_mw = new decimal[120];	// Save modal withdrawal for each age
			MW.CopyTo(s_mw, 0);

			// The guideline annual premium uses a floor of 4% rather than 6%. Unlike GSP and PAP,
			// the DB option is not forced to level here.
			GRate = System.Math.Max(4.00m, GRate);	// For GSP-GAP-PAP and others, use given g rate but at least 4%
			Exchange = 0;
			Premium = 0;
			ModePrem = 0;		// Modal premium frequency is annual
			for (int j = AgeStart; j < AgeStop; j++)
			{
				// A value of -1 marks every year as searched, so SearchOutlay gives each year the
				// same trial premium.
				MP[j] = -1;	// Indicates to overwrite with new calc value (else use default value)
				MW[j] = 0;
			} // End of j-loop
			int m_age = System.Math.Min(100, AgeStop);
			SearchRoutine (p, 1, 0, 0, m_age-1, DBA[m_age-1], false, false, true);
			GAP = RoundUp(MP[AgeStart], 2);

			GRate = saved_g;
			Exchange = save_1035;
			Premium = save_prem;
			ModePrem = save_modeprem;

			s_mp.CopyTo(MP, 0);
			s_mw.CopyTo(MW, 0);
		} // End of CalcGuideGAP routine

		// Calc PAP: Line 511 onwards (b v14)
		private void CalcGuidePAP (ProdProfile p)
		{
			decimal saved_g = GRate;
			decimal save_prem = Premium;
			int save_modeprem = ModePrem;

			decimal[] s_mp = new decimal[120];	// Save modal premium for each age
			MP.CopyTo(s_mp, 0);
			decimal[] s_mw = new decimal[120];	// Save modal withdrawal for each age
			MW.CopyTo(s_mw, 0);
			int[] s_dbo = new int[120];					// Save DB option
			DBO.CopyTo(s_dbo, 0);

			GRate = System.Math.Max(4.00m, GRate);	// For GSP-GAP-PAP and others, use given g rate but at least 4%
			Premium = 0;
			ModePrem = 0;		// Modal premium frequency is annual
			for (int j = AgeStart; j < AgeStop; j++)
			{
				// Only the first seven plan years are searched. Later years pay nothing, which
				// makes PAP the level premium that endows in seven payments.
				if (j-AgeStart<7)	// First 7 calculated years
				{
					MP[j] = -1;	// Indicates to overwrite with new calc value (else use default value)
				}
				else	// Balance of years
				{
					MP[j] = 0;
				} // End of if-else statement
				MW[j] = 0;
				DBO[j] = 1;			// Use a level death benefit
			} // End of j-loop
			int m_age = System.Math.Min(100, AgeStop);
			// The 7-pay solve runs without fees, because fees is false. This is the only guideline
			// premium computed that way.
			SearchRoutine (p, 1, 0, 0, m_age-1, DBA[m_age-1], false, false, false);
			PAP = RoundUp(MP[AgeStart], 2);

			GRate = saved_g;
			Premium = save_prem;
			ModePrem = save_modeprem;

			s_mp.CopyTo(MP, 0);
			s_mw.CopyTo(MW, 0);
			s_dbo.CopyTo(DBO, 0);
		} // End of CalcPAP routine


		// Calc LoopYear Routine: Line 1325 onwards (b v14)
		private void CalcLoopYear (ProdProfile p, CalcValues v, bool fees)
		{
			if (TheDebug.IsRecording)
			{
				TheDebug.EndOfLine();
				TheDebug.AppendText("========================================");
				TheDebug.EndOfLine();
				TheDebug.AppendText("CalcLoopYear  ()    Values = "+v.ToString());
				TheDebug.EndOfLine();
				TheDebug.AppendText("========================================");
				TheDebug.EndOfLine();
			} // End of if statement

			int j;		// Loops
			decimal g_rate;		// Guaranteed interest rate
			decimal i_rate;		// Illustrated interest rate
			decimal g_mthly;	// Guaranteed Monthly Ratio
			decimal i_mthly;	// Illustrated Monthly Ratio
			decimal g_annual;	// Guaranteed Annual Ratio

			switch (v)
			{
				case CalcValues.Illustrated:	// 1 = Illustrated values
					ILapse = -1;
					for (j = AgeStart; j < AgeStop; j++)
					{
						AP[j] = 0;
						AW[j] = 0;
						TP[j] = 0;
						TW[j] = 0;
						IR[j] = 0;
						II[j] = 0;
						IAV[j] = 0;
						ISC[j] = 0;
						ISV[j] = 0;
						IDB[j] = 0;
					} // End of j-loop
					ICOR = new CalcCOR();
					ICost10Death = 0;
					ICost10Surr = 0;
					ICost20Death = 0;
					ICost20Surr = 0;
					break;
				case CalcValues.Midpoint:	// 2 = Midpoint values
					MLapse = -1;
					for (j = AgeStart; j < AgeStop; j++)
					{
						MR[j] = 0;
						MI[j] = 0;
						MAV[j] = 0;
						MSC[j] = 0;
						MSV[j] = 0;
						MDB[j] = 0;
					} // End of j-loop
					MCOR = new CalcCOR();
					MCost10Death = 0;
					MCost10Surr = 0;
					MCost20Death = 0;
					MCost20Surr = 0;
					break;
				case CalcValues.Guaranteed:	// 3 = Guaranteed values
					GLapse = -1;
					for (j = AgeStart; j < AgeStop; j++)
					{
						GR[j] = 0;
						GI[j] = 0;
						GAV[j] = 0;
						GSC[j] = 0;
						GSV[j] = 0;
						GDB[j] = 0;
					} // End of j-loop
					GCOR = new CalcCOR();
					GCost10Death = 0;
					GCost10Surr = 0;
					GCost20Death = 0;
					GCost20Surr = 0;
					break;
			} // End of switch statement

			// Setup monthly values here
			int l_mo=-1;	// Default value = no lapse
			LapseMonth=l_mo;
			// Rates are loaded for the starting face. A later face change reloads them inside the
			// loop, because the banding may differ.
			LoadRates(p, 1, AgeStart);

			// Start of procedure
			decimal term_exp = 0.48m;	// Term expense used for table-rated term riders
			// Surrender rates only exist for the years listed in the surrender table. Later years
			// get no surrender charge.
			int k_surr = TheRate.DataCount(name_surr);	// Last year of surrender values defined in surrender file
			CalcParam n = new CalcParam();
			// Without fees, n keeps its zero-filled Fee, Exp and Load objects. The separate load
			// below still prices rider COR at the full load.
			if (fees)
			{
				n.Fee = GetFee (p, v);
				n.Exp = GetExp (p, v);
				n.Load = GetLoad (p, v);
			}
			// Rider COR always uses the load for this basis, even when fees are false.
			CalcLoad load = GetLoad (p, v);
			decimal dba = DBA[AgeStart];
			int dbo = DBO[AgeStart];
			for (j = AgeStart; j < AgeStop; j++) // For each year of the contract
			{
				int y_i = j-AgeStart+1; // Plan year
				if (TheDebug.IsRecording)
				{
					TheDebug.EndOfLine();
					TheDebug.AppendText("    Year   = "+y_i.ToString());
					TheDebug.EndOfLine();
					TheDebug.AppendText("    Age    = "+j.ToString());
					TheDebug.EndOfLine();
				}
				g_rate = GRate;
				i_rate = IRate;
				if (HasBRB  &&  y_i>=BRBYear)	// Only add in after the given year
				{
					i_rate = i_rate + BRBRate;
				} // End of if statement

				n.g_rate = g_rate;
				switch (v)
				{
					case CalcValues.Illustrated:	// 1 = Illustrated values
						n.i_rate = i_rate;
						break;
					case CalcValues.Midpoint:	// 2 = Midpoint values
						// During the guarantee period, both Midpoint and Guaranteed runs use
						// illustrated-based rates. They diverge only afterwards.
						if (y_i<=GuarYears)	// Use illustrated rate and C_1 corridor amount
						{
							n.i_rate = i_rate;
						}
						else	// Use calculated midpoint values
						{
							n.i_rate = Average(i_rate, g_rate);
						} // End of if-else statement
						break;
					case CalcValues.Guaranteed:	// 3 = Guaranteed values
						if (y_i<=GuarYears)	// Use higher of guaranteed and illustrated rates
						{
							n.i_rate = System.Math.Max(i_rate, g_rate);
						}
						else	// Use guaranteed rates
						{
							n.i_rate = g_rate;
						} // End of if-else statement
						break;
				} // End of switch statement
				// Converts the annual effective percentage rate to a monthly effective factor, so
				// twelve compoundings reproduce the annual rate. For example, 4% gives
				// (1.04)^(1/12) - 1, which is about 0.0032737.
				n.g_factor = (decimal) System.Math.Pow(1d + 0.01d*(double) n.g_rate, 1d/12d) - 1;
				// This uses the same conversion as the guaranteed factor. Only i_factor credits
				// interest in the monthly loop, so the Guaranteed and Midpoint runs rely on
				// n.i_rate having been set to their own rate above.
				n.i_factor = (decimal) System.Math.Pow(1d + 0.01d*(double) n.i_rate, 1d/12d) - 1;
				if (TheDebug.IsRecording)
				{
					TheDebug.AppendText("    G Rate = ");
					TheDebug.AppendNumber(8, n.g_rate, 3);
					TheDebug.AppendText("% ("+n.g_factor.ToString()+")");
					TheDebug.EndOfLine();
					TheDebug.AppendText("    I Rate = ");
					TheDebug.AppendNumber(8, n.i_rate, 3);
					TheDebug.AppendText("% ("+n.i_factor.ToString()+")");
					TheDebug.EndOfLine();
				} // End of if statement

				n.Lita = TheRate.GetRate(name_lita, j);	// Lita only refers to rates in locally referenced inforce table
				// A DBO switch converts the face so the total benefit is unchanged. Level to
				// increasing uses face minus AV, and increasing to level uses face plus AV.
				if (j > AgeStart  && DBO[j-1] != DBO[j] )
				{
					if (TheDebug.IsRecording)
					{
						TheDebug.AppendText("    DBO change from "+DBO[j-1].ToString()+" to "+DBO[j].ToString());
						TheDebug.EndOfLine();
					} // End of if statement
					dbo = DBO[j];	// Change of DB option
					// change of dbo basically does a dba change as well
					// to reflect banding on DBO

					if (dbo==1) // Level
					{
						// n.DBA and n.AV still hold the previous year's end values here, because
						// they are reassigned only below.
						dba = n.DBA + n.AV; // Perhaps check into Max of -1 for negative factors
					}
					if (dbo==2)	// Increasing
					{
						dba = System.Math.Max(0, n.DBA - n.AV);
					}
				} // End of if statement

				// An explicit face change in the input schedule overrides any face computed from a
				// DBO switch in the same year.
				if (j > AgeStart  && DBA[j-1] != DBA[j] )
				{
					if (TheDebug.IsRecording)
					{
						TheDebug.AppendText("    DBA change from "+DBA[j-1].ToString()+" to "+DBA[j].ToString());
						TheDebug.EndOfLine();
					} // End of if statement
					dba = DBA[j];	// Change of face amount could affect banding (we ignore if it's just since DBO change)
					LoadRates(p, y_i, j);	// Reload rates for band change
				} // End of if statement

				n.DBA = dba;
				n.DBO = dbo;

				if (TheDebug.IsRecording)
				{
					TheDebug.AppendText("    DBA    = "+n.DBA.ToString());
					TheDebug.EndOfLine();
					TheDebug.AppendText("    DBO    = "+n.DBO.ToString());
					TheDebug.EndOfLine();
				} // End of if statement

				if (j==AgeStart)	// If first year, surrender face is current DB
				{
					// The surrender charge base is the highest face seen so far. Decreases never
					// lower the charge.
					n.SDB = n.DBA;
				}
				else
				{
					n.SDB = System.Math.Max(n.SDB, n.DBA);	// level
				} // End of if-else statement

				// Surrender Rate - remember, only go through k_surr years
				n.SR = 0; // default, no surrender rate
				if (y_i<=k_surr)
				{
					// Surrender rates are indexed by policy year counted from 0, not by age.
					n.SR = TheRate.GetRate(name_surr, y_i-1);
				} // End of if statement

				// Set all premiums to 0
				n.a_1035 = 0; // needs to be set back to 0 for IROL purposes within the loop
				n.a_lump = 0; // needs to be set back to 0 for IROL purposes within the loop
				n.a_min = 0;
				n.a_prem = 0;
				n.a_with = 0;
				n.a_rider = 0;
				n.a_earn = 0;

				if (y_i == 1)	// Add in 1035 & Premium in year 1 and do fees
				{
					n.a_1035 = g_exchange;
					if (TheDebug.IsRecording)
					{
						TheDebug.AppendText("    1035   = "+n.a_1035.ToString());
						TheDebug.EndOfLine();
					} // End of if statement
					n.a_lump = g_premium;
          // Policy fee and policy expense are one-time year-1 deductions, taken before any premium
          // is credited. The AV can go negative here until the first premium arrives.
          n.AV -= n.Fee.fee_policy;	// Deduct policy fee
          n.AV -= n.Exp.exp_policy * n.DBA / 1000m; // Deduct policy expense per $1000
				} // End of if statement

				// Total Cost of Insurance for entire group
				g_mthly = TheRate.GetRate(name_g_coi, j);
				if (rate_g_coi==1)
				{
					g_mthly = COIAnnualToMonthly(g_mthly);
				} // End of if statement
				// Illustrated COI is indexed by policy year within the issue-age table, while
				// guaranteed COI is indexed by attained age.
				i_mthly = TheRate.GetRate(name_i_coi, y_i-1);
				if (rate_i_coi==1)
				{
					i_mthly = COIAnnualToMonthly(i_mthly);
				} // End of if statement
				g_annual = 0;	// Sum
				switch (v)
				{
					case CalcValues.Illustrated:	// 1 = Illustrated values
						g_annual = i_mthly;
						break;
					case CalcValues.Midpoint:	// 2 = Midpoint values
						if (y_i<=GuarYears)	// Use illustrated rates
						{
							g_annual = i_mthly;
						}
						else	// Use calculated midpoint values
						{
							g_annual = Average(i_mthly, g_mthly);
						} // End of if-else statement
						break;
					case CalcValues.Guaranteed:	// 3 = Guaranteed values
						if (y_i<=GuarYears)	// Use illustrated rates
						{
							g_annual = i_mthly;
						}
						else	// Use guaranteed rates
						{
							g_annual = g_mthly;
						} // End of if-else statement
						break;
				} // End of switch statement
				n.COI = g_annual;
				if (Table!=0)
				{
					n.COI *= 1 + TableFactor[Table];
				} // End of if statement
				if (TheDebug.IsRecording)
				{
          TheDebug.AppendText("    COI    = "+g_annual.ToString() + ((Table!=0) ? " x "+(1 + TableFactor[Table])+" = "+n.COI.ToString() : ""));
          TheDebug.EndOfLine();
				} // End of if statement

				// Extra Premium
				n.COE=0;
				if (HasExtra && y_i<=ExtraYears)
				{
					// The flat extra is an annual per-$1000 charge. It becomes a monthly deduction
					// rounded to cents, for example 2.50 on 100,000 gives 20.83.
					n.COE = Round(ExtraAmount * n.DBA / 1000 / 12, 2);
					if (TheDebug.IsRecording)
					{
						TheDebug.AppendText("    COE    = "+n.COE.ToString());
						TheDebug.EndOfLine();
					} // End of if statement
				} // End of if statement

				// Other COR - dns ICETML2 - Line 3199 (cor_type = "Monthly"
				n.COR = GetCOR (v, y_i, j, load.load_prem, term_exp);

				// Loop through months
				bool b_lapse = CalcLoopMonth(v, y_i, j, n);

				n.t_min += n.a_min;
				n.t_prem += n.a_prem;
				n.t_with += n.a_with;

				if (dbo == 1) // Level
				{
					// Under a level option, withdrawals lower the face carried into next year.
					// CalcLoopMonth has already lowered n.DBA for the current year.
					dba = System.Math.Max(0, dba - n.a_with);	// Change new face amount if level to reflect withdrawal
				} // End of if statement

				decimal t_DB = 0;	// Save in IDB() only
				if (!b_lapse)	// If not a lapse, where c is the current month
				{
					t_DB = n.DB;
					if (HasTR && (decimal) y_i<=TRYears)	// Add amount to illustrated DB
					{
						t_DB += TRAmount;
					} // End of if statement
				} // End of if statement

				switch (v)
				{
					case CalcValues.Illustrated:	// 1 = Illustrated values
						AP[j] = n.a_prem;
						AW[j] = n.a_with;
						TP[j] = n.t_prem;
						TW[j] = n.t_with;
						IR[j] = n.i_rate;
						II[j] = n.a_earn;
						IAV[j] = n.AV;
						ISC[j] = n.SC;
						ISV[j] = n.SV;
						IDB[j] = t_DB;
						if (y_i==1)
						{
							ICOR = n.COR;
						} // End of if statement
						// Cost indexes are taken only in years 10 and 20 of a run with no lapse,
						// and only if the discounted benefit sum is positive, to avoid division by
						// zero.
						if (y_i==10 && n.cost_DB>0)
						{
							ICost10Death = n.cost_prem / n.cost_DB;
              ICost10Surr = (n.cost_prem - n.SV) / n.cost_DB;
						} // End of if statement
						if (y_i==20 && n.cost_DB>0)
						{
	            ICost20Death = n.cost_prem / n.cost_DB;
							ICost20Surr = (n.cost_prem - n.SV) / n.cost_DB;
						} // End of if statement
						break;
					case CalcValues.Midpoint:	// 2 = Midpoint values
						MR[j] = n.i_rate;
						MI[j] = n.a_earn;
						MAV[j] = n.AV;
						MSC[j] = n.SC;
						MSV[j] = n.SV;
						MDB[j] = t_DB;
						if (y_i==1)
						{
							MCOR = n.COR;
						} // End of if statement
						if (y_i==10 && n.cost_DB>0)
						{
							MCost10Death = n.cost_prem / n.cost_DB;
							MCost10Surr = (n.cost_prem - n.SV) / n.cost_DB;
						} // End of if statement
						if (y_i==20 && n.cost_DB>0)
						{
							MCost20Death = n.cost_prem / n.cost_DB;
							MCost20Surr = (n.cost_prem - n.SV) / n.cost_DB;
						} // End of if statement
						break;
					case CalcValues.Guaranteed:	// 3 = Guaranteed values
						GR[j] = n.i_rate;
						GI[j] = n.a_earn;
						GAV[j] = n.AV;
						GSC[j] = n.SC;
						GSV[j] = n.SV;
						GDB[j] = t_DB;
						if (y_i==1)
						{
							GCOR = n.COR;
						} // End of if statement
						if (y_i==10 && n.cost_DB>0)
						{
							GCost10Death = n.cost_prem / n.cost_DB;
							GCost10Surr = (n.cost_prem - n.SV) / n.cost_DB;
						} // End of if statement
						if (y_i==20 && n.cost_DB>0)
						{
							GCost20Death = n.cost_prem / n.cost_DB;
							GCost20Surr = (n.cost_prem - n.SV) / n.cost_DB;
						} // End of if statement
						break;
				} // End of switch statement

				if (b_lapse)
				{
					switch (v)
					{
						case CalcValues.Illustrated:	// 1 = Illustrated values
							ILapse = j;
							for (int j2 = j+1; j2 < AgeStop; j2++)	// For each year of the contract
							{
								// After an illustrated lapse, cumulative premium and withdrawal
								// totals are carried flat to the end of the table.
								TP[j2] = n.t_prem;
								TW[j2] = n.t_with;
							} // End of j2-loop
							break;
						case CalcValues.Midpoint:	// 2 = Midpoint values
							MLapse = j;
							break;
						case CalcValues.Guaranteed:	// 3 = Guaranteed values
							GLapse = j;
							break;
					} // End of switch statement
					if (TheDebug.IsRecording)
					{
						TheDebug.EndOfLine();
						TheDebug.AppendText("    LAPSE:  Year   = "+y_i.ToString()+", Age    = "+j.ToString());
						TheDebug.EndOfLine();
					} // End of if statement
					// Projection stops at the lapse year, so later years keep the zeros set at the
					// start.
					break;
				} // End of if statement
				
			} // End of j-loop

			if (TheDebug.IsRecording)
			{
				TheDebug.EndOfLine();
			} // End of if statement
		} // End of CalcLoopYear routine


		// Calc LoopMonth
		private bool CalcLoopMonth (CalcValues v, int y, int j, CalcParam n)
		{
			bool b_lapse = false; // There is no lapse yet
			if (TheDebug.IsRecording)
			{
				TheDebug.EndOfLine();
				TheDebug.AppendText("    CalcLoopMonth ()");
				TheDebug.EndOfLine();
				TheDebug.AppendText("    ----------------");
				TheDebug.EndOfLine();
			} // End of if statement

			decimal d_prem = 0;	// Premiums without 1035 exchange amount + init premium + any transaction costs
			decimal d_DB = 0; // Use this to take c value at the end of the year

			// Mode premium
			decimal[] _t = new decimal[12];	// Premium spreadout
			// _t spreads the minimum modal premium over the year. It feeds a_min, which the
			// guarantee test below compares against.
			ModalTransStart (ModePrem, MMP, _t, 0);

			decimal[] db_prem = new decimal[12];	// Premiums W/assumed per month
			int x = (j * 12);
			db_prem[0] = g_mp[x];	// Premiums with exchege to use LGUL comply
			db_prem[1] = g_mp[x+1];	// Premiums with exchege to use LGUL comply
			db_prem[2] = g_mp[x+2];	// Premiums with exchege to use LGUL comply
			db_prem[3] = g_mp[x+3];	// Premiums with exchege to use LGUL comply
			db_prem[4] = g_mp[x+4];	// Premiums with exchege to use LGUL comply
			db_prem[5] = g_mp[x+5];	// Premiums with exchege to use LGUL comply
			db_prem[6] = g_mp[x+6];	// Premiums with exchege to use LGUL comply
			db_prem[7] = g_mp[x+7];	// Premiums with exchege to use LGUL comply
			db_prem[8] = g_mp[x+8];	// Premiums with exchege to use LGUL comply
			db_prem[9] = g_mp[x+9];	// Premiums with exchege to use LGUL comply
			db_prem[10] = g_mp[x+10];	// Premiums with exchege to use LGUL comply
			db_prem[11] = g_mp[x+11];	// Premiums with exchege to use LGUL comply
	
			// The 1035 and lump sum both go into month 1 of the year, on top of any modal premium
			// due that month.
			db_prem[0] += n.a_1035; // Add 1035 Exchange Amount to first year only even if in MP mode
			db_prem[0] += n.a_lump; // Add Lump amount to first year only even if in MP mode

			// Withdrawl mode frequency
			decimal[] db_with = new decimal[12];	// Withdrawals spreadout
			ModalTransStart(ModeWith, MW[j], db_with, 0);

			// Annual fee and annual expense are deducted at start of year
			decimal d_f = n.Fee.fee_year;
			// Annual fee and annual expense come out before any premium of the year is credited.
			decimal d_e = Round(n.Exp.exp_year * n.DBA / 1000m, 2);
			n.AV -= d_f;
			n.AV -= d_e;

			if (TheDebug.IsRecording)
			{
				TheDebug.AppendText("      annual fee:     ");
				TheDebug.AppendNumber(12, d_f, 2);
				TheDebug.EndOfLine();
				TheDebug.AppendText("      annual expense: ");
				TheDebug.AppendNumber(12, d_e, 2);
				TheDebug.EndOfLine();
			} // End of if statement

			// Monthly COR per $1000 charge of any riders offered
			decimal cor_m = n.COR.total / 12m;

			if (TheDebug.IsRecording)
			{
				TheDebug.AppendText("      monthly COR:    ");
				TheDebug.AppendNumber(12, n.COR.total, 2);
				TheDebug.AppendText(" / ");
				TheDebug.AppendNumber(6, 12);
				TheDebug.AppendText(" = ");
				TheDebug.AppendNumber(12, cor_m, 2);
				TheDebug.EndOfLine();
				TheDebug.AppendText("                 Gross        Net                                                                                                           Interest     Gross        Net                   ");
				TheDebug.EndOfLine();
				TheDebug.AppendText("        Month   Premium     Premium          DB           NAR         Fee       Expense       COI         COE         COR         WOC        Earned    Withdrawal  Withdrawal        AV     ");
				TheDebug.EndOfLine();
			} // End of if statement

			int i;
			for (i=0; i<12; i++)	// Loop Year Start
			{
			// Months go from column 3 to column 14  b v14

				// Modal premium amount
				decimal m_prem = db_prem[i];

				// Calc premium load
				decimal c2 = m_prem * n.Load.load_prem * 0.01m;
				// Only positive rounding settings apply; 0 leaves the value at full precision. The
				// same rule holds for the other Round* flags.
				if (RoundLoad>0)
				{
					c2 = Round(c2, RoundLoad);
				} // End of if statement

				// Calc Net Premium
				decimal c3 = m_prem - c2 - n.Fee.fee_prem;
				n.AV += c3;	// Add Net Premium

				// Verify Withdrawal Amount
				decimal c6 = System.Math.Max(0, n.AV - n.Fee.fee_with);

				// Assign actual withdrawal amount and Adjust Account Value
				decimal x8 = System.Math.Min(c6, db_with[i]);
				decimal out_with=0;
				if (x8>0)
				{
					if (n.DBO == 1)	// For level DB option, withdrawal is taken from face amount
					{
						// A level-option withdrawal reduces the face straight away, so this
						// month's NAR uses the lower face.
						n.DBA = System.Math.Max(0, n.DBA - x8);	// Reduce face amount by withdrawal
					} // End of if statement
					out_with = x8 + n.Fee.fee_with;	// To account for possible fee attached to withdrawal
					n.AV -= out_with;
					n.AV = System.Math.Max(0, n.AV);	// Starts out with fee c41 deduction b v14
				} // End of if statement

				// Sum of DBA & Account Value
				decimal c9 = n.DB;
				if (i==11)	// On last month of year, sum for c value
				{
					decimal dbr_val=0;
					if (HasTR && (decimal) y<=TRYears)	// Add amount to illustrated DB
					{
						dbr_val = TRAmount;
					} // End of if statement
					// The year-end benefit for the cost index, in thousands, is taken in month 12
					// and includes term rider cover still in force.
					d_DB = (c9 + dbr_val) / 1000m;
				} // End of if statement

				// Cost of insurance factors
				decimal c10 = n.Fee.fee_month;
				decimal c11 = n.Exp.exp_month * n.DBA / 1000m;
				if (RoundExpense > 0)
				{
					c11 = Round(c11, RoundExpense);
				} // End of if statement

				// The net amount at risk is the death benefit less the account value after this
				// month's premium and withdrawal.
				decimal c12 = c9 - n.AV;
				if (RoundNAR > 0)
				{
					c12 = Round(c12, RoundNAR);
				} // End of if statement

				if (RiskFee)	// if NAR is calc'ed with fees and COI includes fees, !=LGUL
				{
					c12 += c10;
				} // End of if statement
				if (RiskExpense)	// if NAR is calc'ed with fee expense and COI includes expense, !=LGUL
				{
					c12 += c11;
				} // End of if statement

				// The NAR is floored at zero, so a corridor-driven DB below the AV never creates a
				// negative COI.
				c12 = System.Math.Max(0, c12);	// Cannot be negative

				decimal c13 = n.COI * c12 / 1000m;
				if (RoundCOI > 0)
				{
					c13 = Round(c13, RoundCOI);
				} // End of if statement

				// COR Factors - post0208 ICETML2 Line 3348 b v14
				decimal c14 = 0;
				c14 += c10;
				c14 += c11;
				c14 += c13;
				c14 += n.COE;
				c14 += cor_m;

				decimal c15 = 0; // Default value
				if (HasWOC && j < WOCExpire)	// Supports reduced COR's from Riders
				{
					// The waiver-of-charges cost is a percentage of all monthly deductions
					// including rider COR, rounded to cents. WOCRate 5 on 40.00 adds 2.00.
					c15 = Round(c14 * WOCRate * 0.01m, 2);
				} // End of if statement

				c14 += c15;

				n.AV -= c14;
				// The AV is floored at zero after deductions, so an unpaid charge is dropped
				// rather than carried.
				n.AV = System.Math.Max(0, n.AV);	// Starts out with fee c41 deduction b v14

				// Monthly interest earned
				decimal c16 = n.i_factor * n.AV;
				if (RoundInterest > 0)
				{
					c16 = Round(c16, RoundInterest);
				} // End of if statement

				// Adjusted Account Value
				n.AV += c16;	// Add in Interest

				// Add up all other values
				n.a_min += _t[i];	// Add modal transaction to cumulator
				n.a_prem += m_prem;	// Add modal transaction to cumulator
				n.a_with += x8;			// Use actual withdrawal amount , not requested withdrawal amount
				n.a_rider += cor_m + c15;	// cor factors * not includes interest
				n.a_earn += c16;

				// Lapse? if the end account value for given month is 0 drop c-value to zero
				if (n.AV==0 || n.AV < MinBalance)
				{
					b_lapse = true;	// We don't want to go to the end here, rather out of the months loop - once the schedule lapses there shouldn't be a c value shown
					if (y <= GYears)	// If still in guarantee period
					{
						// Inside the guarantee years, the policy stays in force while net premiums
						// paid (premiums less withdrawals) cover the cumulative minimum premium,
						// even with no account value left.
						decimal cost_prem = n.t_prem + n.a_prem;
						decimal cost_wth = n.t_with + n.a_with;
						decimal cost_net = cost_prem - cost_wth;
						decimal cost_DB2 = n.t_min + n.a_min;
						if (cost_net>=cost_DB2)
						{
							b_lapse=false; // It's okay after all, keep going
						} // End of if statement
					} // End of if-else statement
					if (b_lapse)
					{
						// The lapse month, 0 to 11, is recorded for SearchTry, which treats month
						// 5 as reaching the target exactly.
						LapseMonth = i;
						break;	// Out of Loop months, spreadsheet stops here
					} // End of if statement
				} // End of if statement

				if (TheDebug.IsRecording)
				{
					TheDebug.AppendText("        ");
					TheDebug.AppendNumber(6, i+1); // Month
					TheDebug.AppendNumber(12, m_prem, 2); // MP
					TheDebug.AppendNumber(12, c3, 2); // Net premium
					TheDebug.AppendNumber(14, c9, 2); // DB
					TheDebug.AppendNumber(14, c12, 2); // NAR
					TheDebug.AppendNumber(12, c10, 2); // Fee
					TheDebug.AppendNumber(12, c11, 2); // Expense
					TheDebug.AppendNumber(12, c13, 2); // Charge for COI
					TheDebug.AppendNumber(12, n.COE, 2); // Extra premium
					TheDebug.AppendNumber(12, cor_m, 2); // COR
					TheDebug.AppendNumber(12, c15, 2); // WOC
					TheDebug.AppendNumber(12, c16, 2); // Interest earned
					TheDebug.AppendNumber(12, out_with, 2); // Gross withdrawal
					TheDebug.AppendNumber(12, x8, 2); // Net withdrawal
					TheDebug.AppendNumber(14, n.AV, 2); // Account value
					TheDebug.EndOfLine();
				} // End of if statement
			} // End of Loop months

			if (b_lapse)
			{
				if (TheDebug.IsRecording)
				{
					TheDebug.EndOfLine();
					TheDebug.AppendText("        LAPSE:  Month  = "+(i+1).ToString());
					TheDebug.EndOfLine();
				} // End of if statement
				n.AV = 0;
				n.SC = 0;
				n.SV = 0;
			} // End of if statement

			// Val get into SL in VB c69 onwards Line 3410 ICETML2 b v14
			else	// No lapse
			{
				if (n.SR==0)
				{
					n.SC = 0;
					n.SV = n.AV;
				}
				else
				{
					// The surrender charge is per $1000 of the highest face so far and is rounded
					// to cents. The surrender value is floored at zero.
					n.SC = Round(n.SR * n.SDB / 1000m, 2);
					n.SV = n.AV - n.SC;

					// Surrender Floater
					n.SV = System.Math.Max(0, n.SV);	// Post Surrender

					if (TheDebug.IsRecording)
					{
						TheDebug.EndOfLine();
						TheDebug.AppendText("        Surr Face    = ");
						TheDebug.AppendNumber(14, n.SDB, 2);
						TheDebug.EndOfLine();
						TheDebug.AppendText("        Surr Rate    = ");
						TheDebug.AppendNumber(14, n.SR, 2);
						TheDebug.EndOfLine();
						TheDebug.AppendText("        Surr Charge  = ");
						TheDebug.AppendNumber(14, n.SC, 2);
						TheDebug.EndOfLine();
						TheDebug.AppendText("        Surr Value   = ");
						TheDebug.AppendNumber(14, n.SV, 2);
						TheDebug.EndOfLine();
					} // End of if statement
				} // End of if-else statement

				// Cost of Insurance figures as accumulated at 5% interest
				d_prem = n.a_lump + n.a_prem; // Note that COR not here
				// Premiums and benefits are rolled forward at 5% each year to form the cost
				// indexes, which are ratios of these two sums.
				n.cost_prem = (n.cost_prem + d_prem) * 1.05m;
				n.cost_DB = (n.cost_DB + d_DB) * 1.05m;
			} // End of if-else statement c83 if lapse=no b v14

			return b_lapse;
		} // End of CalcLoopMonth routine

		// Set modal transaction value for ModeMode (0-Annual), (1-Semi-annual), (2-Quarterly), (3-Monthly), starting after i
		private void ModalTransStart (int mode, decimal amount, decimal[] t, int i)
		{
			switch (mode)
			{
				case 3:	// Monthly
					// i is the offset of the first slot. The array must have room for i+11, so
					// SetupPremium's g_mp needs 12 slots for each age.
					t[0+i] = amount;
					t[1+i] = amount;
					t[2+i] = amount;
					t[3+i] = amount;
					t[4+i] = amount;
					t[5+i] = amount;
					t[6+i] = amount;
					t[7+i] = amount;
					t[8+i] = amount;
					t[9+i] = amount;
					t[10+i] = amount;
					t[11+i] = amount;
					break;
				case 2:	// Quarterly
					t[0+i] = amount;
					t[1+i] = 0;
					t[2+i] = 0;
					t[3+i] = amount;
					t[4+i] = 0;
					t[5+i] = 0;
					t[6+i] = amount;
					t[7+i] = 0;
					t[8+i] = 0;
					t[9+i] = amount;
					t[10+i] = 0;
					t[11+i] = 0;
					break;
				case 1:	// Semi-Annual
					t[0+i] = amount;
					t[1+i] = 0;
					t[2+i] = 0;
					t[3+i] = 0;
					t[4+i] = 0;
					t[5+i] = 0;
					t[6+i] = amount;
					t[7+i] = 0;
					t[8+i] = 0;
					t[9+i] = 0;
					t[10+i] = 0;
					t[11+i] = 0;
					break;
				default: // Annual
					t[0+i] = amount;
					t[1+i] = 0;
					t[2+i] = 0;
					t[3+i] = 0;
					t[4+i] = 0;
					t[5+i] = 0;
					t[6+i] = 0;
					t[7+i] = 0;
					t[8+i] = 0;
					t[9+i] = 0;
					t[10+i] = 0;
					t[11+i] = 0;
					break;
			} // End of switch statement
		} // End of ModalTransStart routine

		// Set modal transaction value for ModeMode (0-Annual), (1-Semi-annual), (2-Quarterly), (3-Monthly), ending at j
		private void ModalTransEnd (int mode, decimal amount, decimal[] t, int i)
		{
			switch (mode)
			{
				case 3:	// Monthly
					t[0+i] = amount;
					t[1+i] = amount;
					t[2+i] = amount;
					t[3+i] = amount;
					t[4+i] = amount;
					t[5+i] = amount;
					t[6+i] = amount;
					t[7+i] = amount;
					t[8+i] = amount;
					t[9+i] = amount;
					t[10+i] = amount;
					t[11+i] = amount;
					break;
				case 2:	// Quarterly
					t[0+i] = 0;
					t[1+i] = 0;
					t[2+i] = amount;
					t[3+i] = 0;
					t[4+i] = 0;
					t[5+i] = amount;
					t[6+i] = 0;
					t[7+i] = 0;
					t[8+i] = amount;
					t[9+i] = 0;
					t[10+i] = 0;
					t[11+i] = amount;
					break;
				case 1:	// Semi-Annual
					t[0+i] = 0;
					t[1+i] = 0;
					t[2+i] = 0;
					t[3+i] = 0;
					t[4+i] = 0;
					t[5+i] = amount;
					t[6+i] = 0;
					t[7+i] = 0;
					t[8+i] = 0;
					t[9+i] = 0;
					t[10+i] = 0;
					t[11+i] = amount;
					break;
				default: // Annual
					t[0+i] = 0;
					t[1+i] = 0;
					t[2+i] = 0;
					t[3+i] = 0;
					t[4+i] = 0;
					t[5+i] = 0;
					t[6+i] = 0;
					t[7+i] = 0;
					t[8+i] = 0;
					t[9+i] = 0;
					t[10+i] = 0;
					t[11+i] = amount;
					break;
			} // End of switch statement
		} // End of ModalTransEnd routine

		// Get band as (1..6) given a product prefix, i.e. "Banding()." & an amount (e.g., for GetLoads, IOR, etc.)
		private int GetBand (ProdProfile p, string prefix, decimal amount)
		{
			int result=0;
			while (true)
			{
				// The band is the count of thresholds at or below the amount. A zero or missing
				// threshold ends the scan, so the band can run from 0 up to the number of
				// thresholds set. Link_band has six names, which allows bands 0 to 5.
				decimal n = p.GetDecimal(prefix + "Band_"+(result+1).ToString());
				if (n==0 || n>amount)
				{
					break;
				} // End of if statement
				result++;
			} // End of while block
			return result;
		} // End of GetBand routine

		// Release fees for CalcValues v
		private CalcFee GetFee (ProdProfile p, CalcValues v)
		{
			CalcFee f = new CalcFee();
			switch (v)
			{
				case CalcValues.Illustrated:
					f.fee_policy = p.GetDecimal ("Fee(Illustrated).Policy");
					f.fee_year = p.GetDecimal ("Fee(Illustrated).Year");
					f.fee_month = p.GetDecimal ("Fee(Illustrated).Month");
					f.fee_prem = p.GetDecimal ("Fee(Illustrated).FeePerMode(Prem)."+IndexerMode[ModePrem]);
					f.fee_with = p.GetDecimal ("Fee(Illustrated).FeePerMode(With)."+IndexerMode[ModeWith]);
					break;
				case CalcValues.Midpoint:
					f.fee_policy = Average(p.GetDecimal ("Fee(Illustrated).Policy"), p.GetDecimal ("Fee(Guaranteed).Policy"));
					f.fee_year = Average(p.GetDecimal ("Fee(Illustrated).Year"), p.GetDecimal ("Fee(Guaranteed).Year"));
					f.fee_month = Average(p.GetDecimal ("Fee(Illustrated).Month"), p.GetDecimal ("Fee(Guaranteed).Month"));
					f.fee_prem = Average(p.GetDecimal ("Fee(Illustrated).FeePerMode(Prem)."+IndexerMode[ModePrem]), p.GetDecimal ("Fee(Guaranteed).FeePerMode(Prem)."+IndexerMode[ModePrem]));
					f.fee_with = Average(p.GetDecimal ("Fee(Illustrated).FeePerMode(With)."+IndexerMode[ModeWith]), p.GetDecimal ("Fee(Guaranteed).FeePerMode(With)."+IndexerMode[ModeWith]));
					break;
				case CalcValues.Guaranteed:
					f.fee_policy = p.GetDecimal ("Fee(Guaranteed).Policy");
					f.fee_year = p.GetDecimal ("Fee(Guaranteed).Year");
					f.fee_month = p.GetDecimal ("Fee(Guaranteed).Month");
					f.fee_prem = p.GetDecimal ("Fee(Guaranteed).FeePerMode(Prem)."+IndexerMode[ModePrem]);
					f.fee_with = p.GetDecimal ("Fee(Guaranteed).FeePerMode(With)."+IndexerMode[ModeWith]);
					break;
			} // End of switch stetement
			return f;
		} // End of GetFee routine

		// Release expense for CalcValues v
		private CalcExp GetExp (ProdProfile p, CalcValues v)
		{
			CalcExp e = new CalcExp();
			switch (v)
			{
				case CalcValues.Illustrated:
					e.exp_policy = p.GetDecimal ("Expense(Illustrated).Policy");
					e.exp_year = p.GetDecimal ("Expense(Illustrated).Year");
					e.exp_month = p.GetDecimal ("Expense(Illustrated).Month");
					break;
				case CalcValues.Midpoint:
					e.exp_policy = Average(p.GetDecimal ("Expense(Illustrated).Policy"), p.GetDecimal ("Expense(Guaranteed).Policy"));
					e.exp_year = Average(p.GetDecimal ("Expense(Illustrated).Year"), p.GetDecimal ("Expense(Guaranteed).Year"));
					e.exp_month = Average(p.GetDecimal ("Expense(Illustrated).Month"), p.GetDecimal ("Expense(Guaranteed).Month"));
					break;
				case CalcValues.Guaranteed:
					e.exp_policy = p.GetDecimal ("Expense(Guaranteed).Policy");
					e.exp_year = p.GetDecimal ("Expense(Guaranteed).Year");
					e.exp_month = p.GetDecimal ("Expense(Guaranteed).Month");
					break;
			} // End of switch stetement
			return e;
		} // End of GetExp routine

		// Release load for CalcValues v
		private CalcLoad GetLoad (ProdProfile p, CalcValues v)
		{
			CalcLoad l = new CalcLoad();
			switch (v)
			{
				case CalcValues.Illustrated:
					l.load_prem = p.GetDecimal ("Load(Illustrated).Rate");
					break;
				case CalcValues.Midpoint:
					l.load_prem = Average(p.GetDecimal ("Load(Illustrated).Rate"), p.GetDecimal ("Load(Guaranteed).Rate"));
					break;
				case CalcValues.Guaranteed:
					l.load_prem = p.GetDecimal ("Load(Guaranteed).Rate");
					break;
			} // End of switch stetement
			return l;
		} // End of GetLoad routine

		// Get COR for CalcValues v, 1-start year
		private CalcCOR GetCOR (CalcValues v, int y, int j, decimal load_prem, decimal term_exp)
		{
			CalcCOR c = new CalcCOR();
			if (TheDebug.IsRecording)
			{
				TheDebug.AppendText("    COR:");
				TheDebug.EndOfLine();
			} // End of if statement

			if (HasWOP && j < WOPExpire)	// Waiver of Premiums
			{
				// All riders appear to be in addition to loads
				decimal xa = TheRate.GetRate(name_wop, 0);	// Needs to be 0 due to in-agency disregarding age-specific index single/joint cost
				decimal xa2 = xa;
				if (load_prem!=0)
				{
					xa2 *= 1-load_prem*0.01m;	// Premium load
				} // End of if statement
				if (WOPRating!=0)
				{
					xa2 *= 1+TableFactor[WOPRating];	// Table rating
				} // End of if statement
				// The WOP rate is monthly per $100 of benefit and is multiplied by 12 for the
				// annual COR. For example, 0.50 on a 1,000 benefit gives 60.00.
				c.wop = Round(xa2 * WOPBenefit / 100 * 12, 2);	// Monthly rate income benefit * benefit , multiply by 12 for annual, round to match LGUL
				if (TheDebug.IsRecording)
				{
	        TheDebug.AppendText("        WOP      = "+c.wop.ToString()+" (amount = "+WOPBenefit.ToString()+", cost   = "+xa.ToString()+" x "+(1-load_prem*0.01m).ToString()+" x "+(1+TableFactor[WOPRating]).ToString()+" = "+xa2.ToString()+")");
	        TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasDBR && j < DBRExpire)	// Disability Benefits Rider
			{
				// All riders appear to be in addition to loads
				decimal xb = TheRate.GetRate(name_dbr, AgeStart);
				decimal xb2 = xb;
				if (load_prem!=0)
				{
					xb2 *= 1-load_prem*0.01m;	// Premium load
				} // End of if statement
				if (DBRRating!=0)
				{
					xb2 *= 1+TableFactor[DBRRating];	// Table rating
				} // End of if statement
				c.dbr = Round(xb2 * DBRBenefit / 100, 2);	// Mode - rate factor * benefit , round to match LGUL
				if (TheDebug.IsRecording)
				{
	        TheDebug.AppendText("        DBR      = "+c.dbr.ToString()+" (amount = "+DBRBenefit.ToString()+", cost   = "+xb.ToString()+" x "+(1-load_prem*0.01m).ToString()+" x "+(1+TableFactor[DBRRating]).ToString()+" = "+xb2.ToString()+")");
				  TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasADB && j < ADBExpire)	// Accidental Death Benefit
			{
				// All riders appear to be in addition to loads
				decimal xa = TheRate.GetRate(name_adb, AgeStart);
				decimal xa2 = xa;
				if (load_prem!=0)
				{
					xa2 *= 1-load_prem*0.01m;	// Premium load
				} // End of if statement
				if (ADBRating!=0)
				{
					xa2 *= 1+TableFactor[ADBRating];	// Table rating
				} // End of if statement
				c.adb = Round(xa2 * ADBAmount / 1000, 2);	// Mode - rate factor * Amount , round to match LGUL
				if (TheDebug.IsRecording)
				{
	        TheDebug.AppendText("        ADB      = "+c.adb.ToString()+" (amount = "+ADBAmount.ToString()+", cost   = "+xa.ToString()+" x "+(1-load_prem*0.01m).ToString()+" x "+(1+TableFactor[ADBRating]).ToString()+" = "+xa2.ToString()+")");
				  TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasCR  &&  y<=CRYears)	// Child Rider (only have it if term policy is in force) else zero
			{
				decimal ya = CRRate;
				decimal ya2 = ya;
				if (load_prem!=0)
				{
					ya2 *= 1-load_prem*0.01m;	// Premium load
				} // End of if statement
				c.cr = Round(ya2 * CRUnits, 2);	// Unit rate * units

				if (TheDebug.IsRecording)
				{
	        TheDebug.AppendText("        CR       = "+c.cr.ToString()+" (units  = "+CRUnits.ToString()+", cost   = "+ya.ToString()+" x "+(1-load_prem*0.01m).ToString()+" = "+ya2.ToString()+")");
				  TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasTR  &&  (decimal) y<=TRYears)	// Term Insurance Rider
			{
				decimal yc = 0;
				decimal yb = TheRate.GetRate(name_g_tr, y-1);
				decimal ya = TheRate.GetRate(name_i_tr, y-1);
				switch (v)
				{
					case CalcValues.Illustrated:	// 1 = Illustrated values
						yc = ya;
						break;
					case CalcValues.Midpoint:	// 2 = Midpoint values
						yc = Average(ya, yb); // Mid
						break;
					case CalcValues.Guaranteed:	// 3 = Guaranteed values
						yc = yb;
						break;
				} // End of switch stetement
				decimal yc2 = yc;
				if (load_prem!=0)
				{
					yc2 *= 1-load_prem*0.01m;	// Premium load
				} // End of if statement
				if (Table!=0)
				{
					// Table ratings scale only the part of the term rate above the fixed 0.48
					// expense. For example, 2.00 at Table 4 gives (2.00-0.48)×2+0.48 = 3.52.
					yc2 = (yc2 - term_exp) * (1 + TableFactor[Table]) + term_exp;
				} // End of if statement
				c.tr = Round(yc2 * TRAmount / 1000m, 2);

				if (TheDebug.IsRecording)
				{
	        TheDebug.AppendText("        TR       = "+c.tr.ToString()+" (amount = "+TRAmount.ToString()+", cost   = (" +yc.ToString()+" x "+(1-load_prem*0.01m).ToString()+" - "+term_exp.ToString()+") x "+(1+TableFactor[Table]).ToString()+" + "+term_exp.ToString()+" = "+yc2.ToString()+")");
				  TheDebug.EndOfLine();
				} // End of if statement
			} // End of if statement

			if (HasAIR  && j < AIRExpire)	// Accelerated Indemnity Benefits Rider
			{
				for (int i=0; i<air_list.Count; i++)	// For each AIR entry
				{
					string ei = (i+1).ToString();
					AIRItem item = (AIRItem) air_list[i];
					if (y<=item.Years)
					{
						decimal ad = 0;
						decimal ac = TheRate.GetRate(item.name_g_air, y-1);
						decimal ab = TheRate.GetRate(item.name_i_air, y-1);
						switch (v)
						{
							case CalcValues.Illustrated:	// 1 = Illustrated values
								ad = ab;
								break;
							case CalcValues.Midpoint:	// 2 = Midpoint values
								ad = Average(ab, ac); // Mid
								break;
							case CalcValues.Guaranteed:	// 3 = Guaranteed values
								ad = ac;
								break;
						} // End of switch stetement
						decimal ad2 = ad;
						if (load_prem!=0)
						{
							ad2 *= 1-load_prem*0.01m;	// Premium load
						} // End of if statement
						if (item.Table!=0)
						{
							ad2 = (ad2 - term_exp) * (1 + TableFactor[item.Table]) + term_exp;
						} // End of if statement
						decimal ae = Round(ad2 * item.Amount / 1000m, 2);

						if (TheDebug.IsRecording)
						{
              TheDebug.AppendText("        AIR"+ei+" COI = "+ae.ToString()+" (amount = "+item.Amount.ToString()+", cost   = ((" +ad.ToString()+" x "+(1-load_prem*0.01m).ToString()+" - "+term_exp.ToString()+") x "+(1+TableFactor[item.Table]).ToString()+" + "+term_exp.ToString()+" = "+ad2.ToString()+")");
						  TheDebug.EndOfLine();
						} // End of if statement

						decimal af = 0;
						if (item.HasExtra && y<=item.ExtraYears)
						{
							// The extra premium for each AIR entry is per $1000 of that entry's
							// amount and is added to its COI.
							af = Round(item.ExtraAmount * item.Amount / 1000m, 2);
							if (TheDebug.IsRecording)
							{
			  	    TheDebug.AppendText("        AIR"+ei+" COE = "+af.ToString());
					  	  TheDebug.EndOfLine();
							} // End of if statement
						} // End of if statement

						c.air.Add(ae+af);
					} // End of if statement
				} // End of i loop
			} // End of if statement

			if (TheDebug.IsRecording)
			{
				TheDebug.AppendText("        Total    = "+c.total.ToString());
				TheDebug.EndOfLine();
			} // End of if statement
			return c;
		} // End of GetCOR routine

		private CalcWOC GetWOC ()
		{
			CalcWOC c = new CalcWOC();
			// Mortality Expense WOC
			if (HasWOC)
			{
				// Mortality expense is per $1000 Base benefit only, based on attained age
				decimal d = TheRate.GetRate(name_woc, AgeStart);
				// WOC mortality is priced on the starting face and starting age only.
				c.coi = Round(d * DBA[AgeStart] / 1000, 2);	// Mode - rate factor * Amount , round to match LGUL

				if (HasTR)	// Term Insurance Rider
				{
					d = TheRate.GetRate(name_tr_woc, AgeStart);
					c.tr = Round(d * TRAmount / 1000, 2);	// Mode - rate factor * Amount , round to match LGUL
				} // End of if statement

				if (HasAIR)	// Accelerated Indemnity Benefits Rider
				{
					for (int i=0; i<air_list.Count; i++)	// For each AIR entry
					{
						AIRItem item = (AIRItem) air_list[i];
						d = TheRate.GetRate(item.name_woc, AgeStart);
						c.air.Add(Round(d * item.Amount / 1000, 2));	// Mode - rate factor * Amount , round to match LGUL
					} // End of i loop
				} // End of if statement
			} // End of if statement
			return c;
		} // End of GetWOC routine

		// Converts annual COI rates per $1000 to monthly COI rates
		private decimal COIAnnualToMonthly ( decimal r)
		{
			decimal result;
			// A rate of exactly 1000 per $1000 is divided evenly by twelve, which keeps the power
			// formula away from its degenerate zero base.
			if (r == 1000)
			{
				result = r / 12;
			}
			else
			{
				// Converts an annual per-$1000 rate to monthly as 1 - (1 - q)^(1/12), with q =
				// r/1000, floored at simple r/12. For example, r = 12 gives about 1.0055 per $1000
				// a month, above the floor of 1.0. The r == 1000 case above is handled separately
				// because 1 - q would be 0.
				result = 1000 * System.Math.Max(r / 12000, 1 - (decimal) System.Math.Pow((double) (1 - r / 1000), 1/12.0));
			} // End of if-else statement

			return result;
		} // End of COIAnnualToMonthly routine


		// Various shared types

		protected enum CalcValues { Guaranteed, Midpoint, Illustrated };	// v for CalcValues class function

	} // End of ULCalcc class definition
} // End of ULCalc namespace

/*
 * Loads product profiles and state lists from resources beside the assembly and narrows a
 * profile's top-level records by index, company, class, type, policy date, issue age and state.
 * Each filter clears Root to list the top-level records, drops each one that fails its test, and
 * puts the caller's Root back, so filters can be chained on one profile. The state list is read
 * once per instance and shared by GetStateList and GetStateName; the Invoke methods hand a profile
 * and its packets to the calculator, printer and graph loaders named in the profile.
 */
namespace DataNetWeb
{
	using System;

	using Library;

	public class WebProduct
	{
		string RPath;
		string RName;

		StateList TheStateList;

		public WebProduct()
		{
			AssemblyInfo info = new AssemblyInfo();

			this.RPath = info.RPath;
			this.RName = this.RPath + DataNetWeb.RFile;

			this.TheStateList = null;
		}


// statelist -----------------------------------------------------------
//

		public StateList GetStateList() 
		{
			LoadStateList();

			// Callers get a new StateList built from the cached one rather than the cached object
			// itself.
			return new StateList(this.TheStateList);
		}

		/// <summary>
		/// Matches the code ignoring case and gives an empty string for an unknown code.
		/// </summary>
		public string GetStateName(string state_code) 
		{
			string state_name = string.Empty;

			this.LoadStateList();

			int count_s = this.TheStateList.States.Count;
			for (int i_s = 0; i_s < count_s; i_s++) 
			{ 
				StateItem this_state = (StateItem)this.TheStateList.States[i_s];
				
				if (string.Compare(state_code, this_state.StateCode, true) == 0) 
				{
					state_name = this_state.StateName;
					break;
				}
			}

			return state_name;
		}

// load product markup profile -----------------------------------------
//

		public ProdProfile LoadProdMarkup(string f) 
		{
			ProdProfile profile;

			profile = new ProdProfile();
			profile.LoadMarkup(this.RPath + f, "Profile");

			return profile;
		}

// load product resource file -------------------------------------------
//

		public ProdProfile LoadProdResource(string f) 
		{
			ProdProfile profile;

			profile = new ProdProfile();
			profile.LoadResource(this.RPath + f);

			return profile;
		}

// filter entries by index ---------------------------
//

		public void FilterIndex(ProdProfile p, string[] filter) 
		{
			string save_root;

			save_root = p.Root;
			p.Root = string.Empty;

			string[] names;
			string key;

			bool found;

			// The names are listed before any record is dropped, so DropRecord does not change the
			// array being looped over.
			names = p.ListRecord(string.Empty);
			foreach(string name in names) 
			{ 
				// A record is kept only when its Index equals one of filter ignoring case, and an
				// empty filter drops every record. FilterCompany, FilterClass and FilterType do
				// the same with Company, Class and Type.
				key = p.GetString(name + ".Index");

				found = false;
				for (int i = 0, imax = filter.Length; i < imax; i++) 
				{
					if (string.Compare(key, filter[i], true) == 0) 
					{
						found = true;
						break;
					}
				}

				if (!found) 
				{
					p.DropRecord(name);
				}
			}
		
			p.Root = save_root;
		}

// filter entries by company ---------------------------
//

		public void FilterCompany(ProdProfile p, string[] filter) 
		{
			string save_root;

			save_root = p.Root;
			p.Root = string.Empty;

			string[] names;
			string key;

			bool found;

			names = p.ListRecord(string.Empty);
			foreach(string name in names) 
			{ 
				key = p.GetString(name + ".Company");

				found = false;
				for (int i = 0, imax = filter.Length; i < imax; i++) 
				{
					if (string.Compare(key, filter[i], true) == 0) 
					{
						found = true;
						break;
					}
				}

				if (!found) 
				{
					p.DropRecord(name);
				}
			}
		
			p.Root = save_root;
		}

// filter entries by class ---------------------------
//

		public void FilterClass(ProdProfile p, string[] filter) 
		{
			string save_root;

			save_root = p.Root;
			p.Root = string.Empty;

			string[] names;
			string key;

			bool found;

			names = p.ListRecord(string.Empty);
			foreach(string name in names) 
			{ 
				key = p.GetString(name + ".Class");

				found = false;
				for (int i = 0, imax = filter.Length; i < imax; i++) 
				{
					if (string.Compare(key, filter[i], true) == 0) 
					{
						found = true;
						break;
					}
				}

				if (!found) 
				{
					p.DropRecord(name);
				}
			}
		
			p.Root = save_root;
		}

// filter entries by type ---------------------------
//

		public void FilterType(ProdProfile p, string[] filter) 
		{
			string save_root;

			save_root = p.Root;
			p.Root = string.Empty;

			string[] names;
			string key;

			bool found;

			names = p.ListRecord(string.Empty);
			foreach(string name in names) 
			{ 
				key = p.GetString(name + ".Type");

				found = false;
				for (int i = 0, imax = filter.Length; i < imax; i++) 
				{
					if (string.Compare(key, filter[i], true) == 0) 
					{
						found = true;
						break;
					}
				}

				if (!found) 
				{
					p.DropRecord(name);
				}
			}
		
			p.Root = save_root;
		}

// filter entries by date of policy ---------------------------
//

		public void FilterDOP(ProdProfile p, DateTime dop) 
		{
			string save_root;

			save_root = p.Root;
			p.Root = string.Empty;

			string[] names;

			object on, off;
			bool invalid;

			names = p.ListRecord(string.Empty);
			foreach (string name in names) 
			{ 
				on = p.GetData(name + ".DateOn");
				off = p.GetData(name + ".DateOff");

				invalid = false;
				// A record survives only when DateOn is a date on or before dop and DateOff is
				// missing, not a date, or after dop. Example: DateOn at the start of a year and
				// DateOff at the start of the next keep a dop inside that year, while a dop on the
				// DateOff day itself is dropped.
				if (on is DateTime && dop >= (DateTime)on) 
				{
					if (off is DateTime && dop >= (DateTime)off) 
					{
							invalid = true;
					}
				}
				else 
				{
					invalid = true;
				}

				if (invalid) 
				{
					p.DropRecord(name);
				}
			}
		
			p.Root = save_root;
		}

// filter entries by date of birth ---------------------------
//

		public void FilterDOB(ProdProfile p, DateTime dop, DateTime dob) 
		{
			string save_root;

			save_root = p.Root;
			p.Root = string.Empty;

			string[] names;

			int issue_min, issue_max, mode;
			int age;

			names = p.ListRecord(string.Empty);
			foreach (string name in names) 
			{
				issue_min = p.GetInt32(name + ".Age().IssueMin");
				issue_max = p.GetInt32(name + ".Age().IssueMax");
				mode = p.GetInt32(name + ".Age().Mode");

				age = 0;
				// Age at dop is counted by the record's Age().Mode: 0 for age last birthday, 1 for
				// age nearest birthday.
				switch (mode) 
				{ 
					case 0 : 
						age = 	PersonAge.CalcAgeLast(dob, dop);
						break;
					case 1 : 
						age = PersonAge.CalcAgeNearest(dob, dop);
						break;
					// Any other mode leaves age at 0, so the record stays only if IssueMin is 0 or
					// below.
					default :
						break;
				}

				// Both bounds are inclusive: with IssueMin 18 and IssueMax 80, ages 18 through 80
				// stay.
				if (age < issue_min || age > issue_max) 
				{
					p.DropRecord(name);
				}
			}
		
			p.Root = save_root;
		}

// filter entries by state ---------------------------
//

		public void FilterState(ProdProfile p, string filter) 
		{
			string save_root;

			save_root = p.Root;
			p.Root = string.Empty;
				
			string[] names;

			names = p.ListRecord(string.Empty);
			foreach(string name in names) 
			{ 
				// filter is a state key read as name + ".State()." + filter, and a value of 0
				// drops the record.
				if (p.GetInt32(name + ".State()." + filter) == 0) 
				{
					p.DropRecord(name);
				}
			}
		
			p.Root = save_root;
		}

// calculator support -----------------------------------
//

		public void InvokeCalc(ProdProfile p,
			Packet DataPerson, 
			Packet DataIn, 
			Packet DataOut,
			string action) 
		{
			// The loader gets the resource path and the class name stored under ObjCalc;
			// InvokePrint and InvokeGraph do the same with ObjPrint and ObjGraph.
			ProdCalcLoad.Invoke(this.RPath, p.GetString("ObjCalc"), p, DataPerson, DataIn, DataOut, action);
		}

// printer support -----------------------------------
//

		public void InvokePrint(ProdProfile p,
			Packet DataPerson, 
			Packet DataIn, 
			Packet DataOut,
			Packet DataOption,
			Canvas c) 
		{
			ProdPrintLoad.Invoke(this.RPath, p.GetString("ObjPrint"), p, DataPerson, DataIn, DataOut, DataOption, c);
		}

// graph support -----------------------------------
//

		public void InvokeGraph(ProdProfile p,
			Packet DataPerson, 
			Packet DataIn, 
			Packet DataOut,
			Packet DataOption,
			Graph g) 
		{
			ProdGraphLoad.Invoke(this.RPath, p.GetString("ObjGraph"), p, DataPerson, DataIn, DataOut, DataOption, g);
		}


// local procedures ----------------------------------------------------
//

		void LoadStateList() 
		{
			// Runs once per instance: the list is filled through Override from StateList.Init, and
			// its Default is set from DefaultState in DefaultState.Init.
			if (this.TheStateList == null) 
			{ 
				string tag;

				this.TheStateList = new StateList();

				ResLoad rl = new ResLoad();
				tag = "StateList.Init";

				InitFile peek;

				peek = new InitFile();
				peek.FileText(rl.LoadString(this.RName + "|" + tag));

				this.TheStateList.Override( peek );

				// load default state

				InitFile ds = new InitFile();
				ds.FileText(rl.LoadString(this.RName + "|DefaultState.Init"));
				string defaultStateName = ds.GetString("DefaultState");

				this.TheStateList.Default = defaultStateName;
			}
		}

	}
}

/*
 * Looks up user records in a WebStore: one profile by company or producer number, or all users,
 * with aliases, under a root. Each lookup has an overload that makes its own WebStore and one that
 * takes a store, so callers can share one store across lookups. A locale format number is read
 * once from a resource on first access.
 */
namespace DataNetWeb
{ 
	using System;

	using Library;

	using System.Collections;

	public class WebUser
	{
		string RPath;
		string RName;

		int LocaleFormat;

		public WebUser()
		{
			AssemblyInfo info = new AssemblyInfo();

			RPath = info.RPath;
			RName = RPath + DataNetWeb.RFile;

			// -1 means the format has not been loaded yet; LoadLocaleFormat replaces it on first
			// use.
			LocaleFormat = -1;
		}


// local locale format -------------------------------------------------
// 

		public int TheFormat 
		{
			get 
			{
				LoadLocaleFormat();

				return LocaleFormat;
			}	
		}

// query company -------------------------------------------------------
//

		public TableBasic QueryNumCompany(string my_number) 
		{
			WebStore Store = new WebStore();

			return QueryNumCompany(my_number, Store);
		}

		public TableBasic QueryNumCompany(string my_number, WebStore Store) 
		{
			TableBasic the_result;

			the_result = null;

			TableBasic UserProfile = Store.GetTable("UserProfile");

			BasicRootQuery the_q;
			string the_query;

			// The number is quoted with QuoteValue, and only rows not flagged deleted under the
			// store's root are searched.
			the_query = "IsDeleted = 0 AND " + 
				"CompanyNumber = '" + QuoteValue(my_number) + 
				"'";

			the_q = new BasicRootQuery();

			the_q.root_guid = Store.TheRoot.MyGuid;

			the_q.q_list.Add(

				new QueryItem(

				UserProfile, the_query, string.Empty));

			Store.RootQuery(the_q);

			// No match gives null, one gives that row, and more than one throws, so a company
			// number is expected to be unique.
			switch (the_q.result.Count)
			{ 
				case 1 : 
					the_result = (TableBasic)the_q.result[0];

					break;

				case 0 : 
					break;
			
				default : 

					throw new Exception("Mutiple UserProfile.CompanyNumber match");

			}  
			
			return the_result;
		}




// query producer -------------------------------------------------------
//

		public TableBasic QueryNumProducer(string my_number) 
		{
			WebStore Store = new WebStore();

			return QueryNumProducer(my_number, Store);
		}

		/// <summary>
		/// Same as QueryNumCompany, but matching on ProducerNumber.
		/// </summary>
		public TableBasic QueryNumProducer(string my_number, WebStore Store) 
		{
			TableBasic the_result;

			the_result = null;

			TableBasic UserProfile = Store.GetTable("UserProfile");

			BasicRootQuery the_q;
			string the_query;

			the_query = "IsDeleted = 0 AND " + 
				"ProducerNumber = '" + QuoteValue(my_number) + 
				"'";

			the_q = new BasicRootQuery();

			the_q.root_guid = Store.TheRoot.MyGuid;

			the_q.q_list.Add(

				new QueryItem(

				UserProfile, the_query, string.Empty));

			Store.RootQuery(the_q);

			switch (the_q.result.Count)
			{ 
				case 1 : 
					the_result = (TableBasic)the_q.result[0];

					break;

				case 0 : 
					break;
			
				default : 

					throw new Exception("Mutiple UserProfile.ProducerNumber match");

			}  
			
			return the_result;
		}



// query users keyed by root -------------------------------------
//

		public ArrayList QueryUser(
			string root_guid, bool keep_deleted) 
		{
			WebStore Store = new WebStore();

			return QueryUser(root_guid, keep_deleted, Store);
		}

		public ArrayList QueryUser(
			string root_guid, bool keep_deleted, WebStore Store) 
		{
			ArrayList result;

			result = new ArrayList();

			BasicRootQuery the_q;

			the_q = new BasicRootQuery();

			the_q.root_guid = root_guid;
			// With keep_deleted the filter is empty and the query keeps deleted rows; otherwise
			// only rows with IsDeleted = 0 come back.
			the_q.keep_deleted = keep_deleted;

			the_q.q_list.Add(

				new QueryItem(

				Store["UserProfile"],
				
				keep_deleted ? string.Empty : "IsDeleted = 0",

				"Node",
				new string[] { "Photo" }
				
				));
			
			Store.RootQuery(the_q);

			foreach (TableBasic a in the_q.result) 
			{ 
				result.Add(a);
			}
			
			return result;
		}


		public ArrayList QueryUserAlias(
			string root_guid, bool keep_deleted) 
		{
			WebStore Store = new WebStore();

			return QueryUserAlias(root_guid, keep_deleted, Store);
		}


		/// <summary>
		/// Users and aliases are queried separately, gathered in one list and then sorted by Node.
		/// </summary>
		public ArrayList QueryUserAlias(
			string root_guid, bool keep_deleted, WebStore Store) 
		{
			ArrayList result;

			result = new ArrayList();


		// users

			BasicRootQuery the_q;

			the_q = new BasicRootQuery();

			the_q.root_guid = root_guid;
			the_q.keep_deleted = keep_deleted;

			the_q.q_list.Add(

				new QueryItem(

				Store["UserProfile"],
				
				keep_deleted ? string.Empty : "IsDeleted = 0",

				"Node",
				new string[] { "Photo" }

				));

			Store.RootQuery(the_q);

			foreach (TableBasic a in the_q.result) 
			{ 
				result.Add(a);
			}


		// alias
	
			the_q = new BasicRootQuery();

			the_q.root_guid = root_guid;
			the_q.keep_deleted = keep_deleted;

			the_q.q_list.Add(

				new QueryItem(

				Store["Alias"],
				
				keep_deleted ? string.Empty : "IsDeleted = 0",
				"Node"

				));


			Store.RootQuery(the_q);

			foreach (TableBasic a in the_q.result) 
			{ 
				result.Add(a);
			}


		// sort the nodes alphabetically

			for (int j = result.Count-1; j > 0; j--)
			{
				// A bubble sort by Node ignoring case: each pass carries the largest remaining
				// name to position j. Swaps happen only on a strict greater-than, so equal names
				// keep their order; e.g. "bob", "Amy", "carl" becomes "Amy", "bob", "carl".
				for (int i = 0; i < j; i++)
				{
					TableBasic n1 = (TableBasic)result[i];
					TableBasic n2 = (TableBasic)result[i + 1];

					if (string.Compare(

						n1["Node"].GetString(),
						n2["Node"].GetString(),

						true) > 0
						)
					{
						result[i] = n2;
						result[i + 1] = n1;
					}

				}
			}

			return result;
		}

		void LoadLocaleFormat() 
		{
			// The value is read once from LocaleFormat.Init, and later reads use the stored
			// number.
			if (LocaleFormat == -1) 
			{ 
				ResLoad rload;
				string the_tag;

				string the_string;

				rload = new ResLoad();
				the_tag = "LocaleFormat.Init";

				InitFile the_rinit = new InitFile();
			
				the_string = rload.LoadString(this.RName + "|" + the_tag);
				the_rinit.FileText(the_string);

				this.LocaleFormat = the_rinit.GetInt32("LocaleFormat");
			}
		}

		/// <summary>
		/// Doubles each single quote so the value stays one string literal in the query text, e.g.
		/// a'b becomes a''b; null gives an empty string.
		/// </summary>
		static string QuoteValue(string the_value) 
		{
			return (the_value == null) ? string.Empty : the_value.Replace("'", "''");
		}
	}
}

/*
 * Helpers for ASP.NET pages: reading request values, Base64 text for cookies, view-state storage
 * with optional compression, reflection-driven callbacks for dynamic controls, per-form language
 * files, panel switching, a '/'-separated page chain for going back, and filling or reading radio
 * buttons and drop-down lists. ViewStateCompress builds its typed getters and setters on GetFile
 * and SetFile, so all its entries share one stored shape. DynamicControl needs Register in one
 * request and PostBack in the next, on the same StateBag.
 */
namespace DataNetWeb
{
	using System;
	using System.IO;

	using System.Xml;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using ListItem = System.Web.UI.WebControls.ListItem;


	using System.Text;

	using System.Collections;

	using Library;

	public class RequestParam 
	{ 
		/// <summary>
		/// Form values win over query-string values of the same key; a key found in neither gives
		/// an empty string, never null.
		/// </summary>
		public static string Pull(HttpRequest request, string the_key) 
		{ 
			string result;

			result = string.Empty;
			if (request.Form[the_key] != null) 
			{ 
				result = request.Form[the_key];
			}
			else
				if (request.QueryString[the_key] != null) 
				{ 
					result = request.QueryString[the_key];
				}

			return result;
		}
	}

	public class MyCookie 
	{
		/// <summary>
		/// Text goes to UTF-8 and then to Base64, and GetString reverses both steps; e.g. "é" is
		/// the bytes C3 A9 and becomes "w6k=".
		/// </summary>
		public static string PutString(string my_string) 
		{ 
			string result;
			byte[] the_data;
			
			UTF8Encoding enc;

			enc = new UTF8Encoding();
			the_data = enc.GetBytes(my_string);

			result = Convert.ToBase64String(the_data);
			return result;
		}

		public static string GetString(string my_cookie) 
		{ 
			string result;
			byte[] the_data;
			
			UTF8Encoding enc;

			the_data = Convert.FromBase64String(my_cookie);
			enc = new UTF8Encoding();

			result = enc.GetString(the_data);
			return result;
		}

		public static string PutFile(byte[] my_file) 
		{
			return Convert.ToBase64String(my_file);
		}

		public static byte[] GetFile(string my_cookie) 
		{
			return Convert.FromBase64String(my_cookie);
		}
	}

	public class ViewStateCompress 
	{
		/// <summary>
		/// The key must have been written by SetFile or a setter built on it; a missing key gives a
		/// null Pair and reading Second throws.
		/// </summary>
		public static byte[] GetFile(StateBag view_state, string the_key) 
		{ 
			byte[] result;

			// Values are held under the key as a Pair (compressed, bytes), written by SetFile or
			// one of the setters built on it.
			Pair held = (Pair)view_state[the_key];
			result = (byte[])held.Second;
			if ((bool)held.First) result = CompLZW.CompOut(result);
			
			return result;
		}

		public static void SetFile(StateBag view_state, string the_key, byte[] the_data) 
		{ 
			// CompIn gives back an unchanged copy when the codes would not be shorter (small
			// values), which CompOut cannot read: such bytes are kept as they are.
			byte[] packed = CompLZW.CompIn(the_data);
			// Example: if CompIn turns 100 bytes into 40, the entry is (true, those 40 bytes); if
			// it hands back 10 bytes for 10, the entry is (false, the original 10).
			bool compressed = packed.Length < the_data.Length;
			view_state[the_key] = new Pair(compressed, compressed ? packed : the_data);
		}

		public static string GetString(StateBag view_state, string the_key) 
		{ 
			string result;

			byte[] the_data;
			
			the_data = ViewStateCompress.GetFile(view_state, the_key);

			UTF8Encoding u = new UTF8Encoding();

			result = u.GetString(the_data);

			return result;
		}

		public static void SetString(StateBag view_state, string the_key, string the_data) 
		{
			UTF8Encoding u = new UTF8Encoding();

			byte[] my_data;

			my_data = u.GetBytes(the_data);

			ViewStateCompress.SetFile(view_state, the_key, my_data);
		}

		public static ProdProfile GetProfile(StateBag view_state, string the_key) 
		{ 
			ProdProfile result = new ProdProfile();

			result.MarkupIn(
				ViewStateCompress.GetString(view_state, the_key),
				"Profile");

			return result;
		}

		public static void SetProfile(StateBag view_state, string the_key, ProdProfile the_data) 
		{ 
			// MarkupOut text is wrapped in a Profile element so GetProfile can parse it with
			// "Profile" as its outer tag; SetPacket does the same with Packet.
			ViewStateCompress.SetString(view_state, the_key, 
				"<Profile>\r\n" + the_data.MarkupOut(false) + "</Profile>\r\n"
				);
		}

		public static Packet GetPacket(
			StateBag view_state, 
			string the_key) 
		{ 
			Packet result = new Packet();

			result.MarkupIn(
				GetString(view_state, the_key),
				"Packet");

			return result;
		}

		public static void SetPacket(
			StateBag view_state, 
			string the_key,
			Packet the_data) 
		{ 
			SetString(view_state, the_key, 
				"<Packet>\r\n" + the_data.MarkupOut(false) + "</Packet>\r\n"
				);
		}
	}

	public class DynamicControl
	{
		public static string KeyPrefix = "Dynamic_";

		public static void Register(StateBag view_state, string the_prefix, string the_method) 
		{ 
			view_state[KeyPrefix + the_prefix] = the_method;
		}

		/// <summary>
		/// Registrations last one round trip: every Dynamic_ entry is removed here, matched or not,
		/// so a page must register again in each request for its callback to keep working. For each
		/// registration whose prefix starts event_target, the rest of event_target is the one
		/// string argument: Register(vs, "Row_", "OnRow") and a target "Row_12" call OnRow("12") on
		/// the page.
		/// </summary>
		public static void PostBack(StateBag view_state, string event_target, System.Web.UI.Control the_page) 
		{ 
			ArrayList items;

			items = new ArrayList();

			string the_prefix;
			string the_method;

			foreach (string key in view_state.Keys) 
			{ 
				if (key.StartsWith(KeyPrefix)) 
				{
					the_prefix = key.Substring(KeyPrefix.Length);
					the_method = (string)view_state[key];

					items.Add(new dynamic_item(the_prefix, the_method));
				}
			}

			// Keys are gathered first and removed in this second loop so the Keys collection is
			// not changed while it is being enumerated.
			foreach (dynamic_item e1 in items) 
			{ 
				view_state.Remove(KeyPrefix + e1.the_prefix);
			}

			string prefix_args;

			// invoke dynamic call backs

			Type d;
			System.Reflection.MethodInfo m;
			
			object[] param;

			foreach (dynamic_item e2 in items) 
			{ 
				// The test is case-sensitive and every matching registration is invoked, so
				// overlapping prefixes such as "Row" and "Row_" both fire.
				if (event_target.StartsWith(e2.the_prefix)) 
				{
					prefix_args = event_target.Substring(e2.the_prefix.Length);

					d = the_page.GetType();

					// protected or private

					m = d.GetMethod(
						e2.the_method, 
						System.Reflection.BindingFlags.Instance | 
						System.Reflection.BindingFlags.NonPublic
						);

					// A public, static or absent method is not found, and the registration is then
					// skipped without an error.
					if (m != null) 
					{
						param = new object[1];
						param[0] = prefix_args;

						try
						{
							m.Invoke(the_page, param);
						}
						catch (Exception k) 
						{ 
							// A failure inside the call is rethrown as a plain Exception that
							// names the method and carries the caught message.
							throw new Exception("Error in DynamicControl.PostBack method \"" + 
								e2.the_method + "\" {" + k.Message + "}");
						}
					}
				}
			}
		}

		class dynamic_item 
		{
			public string the_prefix;
			public string the_method;

			public dynamic_item(string the_prefix, string the_method) 
			{
				this.the_prefix = the_prefix;
				this.the_method = the_method;
			}

		}
	}

 // language -------------------

	public class LangDoc
	{
		/// <summary>
		/// Only this form's part of the English file is replaced: an existing file is read, the
		/// element named after form.ID is removed, and a new one is built from the form's controls
		/// with the string table under it. Read or parse errors are ignored and the save goes on.
		/// </summary>
		public static void Save(
			HtmlForm form,
			LangStrTable table, 
			string r_path)
		{ 
			string f_name;
			// Example: r_path "C:\res\" and form ID "Main" give "C:\res\Main_en-us.XML"; r_path is
			// joined as is, so it needs its trailing separator.
			f_name =  r_path + form.ID + "_en-us.XML";

			XmlDocument doc;

			doc = LangManager.NewDocument;

			if (System.IO.File.Exists(f_name)) 
			{
				try 
				{
					string the_set = TextFile.Read(f_name); 

					doc.LoadXml(the_set);
				}
				catch 
				{
				}
			}

			XmlElement out_tag;

			out_tag = doc.DocumentElement[form.ID];
			if (out_tag != null) 
			{
				doc.DocumentElement.RemoveChild(out_tag);
			}

			out_tag = LangManager.PushWebUI(doc.DocumentElement, form);
			LangManager.PushStrTable(out_tag, table, "LangTable");

			TextFile.Write(f_name, MyXMLText.Expand(doc.OuterXml));
		}

		public static void Load(
			HtmlForm form,
			LangStrTable table, 
			string r_name,
			string key)
		{ 
			if (string.Compare(key, "en-us", true) == 0) 
			{
				return; // GUI default state
			}

			ResLoad rl = new ResLoad();

			// Any failure, including a missing resource for the language, ends the load quietly;
			// whatever was applied before it stays on the form.
			try 
			{
				XmlDocument doc;

				doc = rl.LoadXML(r_name + "|" + form.ID + "_" + key + ".XML");

				XmlElement in_tag;

			// start to push language into form

				in_tag = LangManager.PullWebUI(doc.DocumentElement, form);

				LangManager.PullStrTable(in_tag, table, "LangTable");
			}
			catch 
			{
			}
		}
	}

 // locate panels -------------------------------------------------------
 //

	public class FormPanels 
	{ 
		/// <summary>
		/// Only direct children of the form are examined. Each panel whose ID matches name,
		/// ignoring case, is shown and every other one hidden; if none matches, the exception comes
		/// after all panels have been hidden.
		/// </summary>
		public static void JumpTo(HtmlForm form, string name) 
		{ 
			bool found;

			found = false;

			int count = form.Controls.Count;
			for (int i = 0; i < count; i++) 
			{
				Control box = form.Controls[i];

				if (box is Panel) 
				{
					Panel this_panel = (Panel)box;

					if (this_panel.ID != null && string.Compare(this_panel.ID, name, true) == 0) 
					{
						this_panel.Visible = true;
						found = true;
					}
					else 
					{
						this_panel.Visible = false;
					}
				}
			}

			if (!found) 
			{
				throw new Exception("Panel \"" + name + "\" not found.");
			}
		}

		/// <summary>
		/// Returns the ID of the first visible direct-child panel, the one JumpTo showed, or an
		/// empty string.
		/// </summary>
		public static string GetName(HtmlForm form) 
		{ 
			string result = string.Empty;

			int count = form.Controls.Count;
			for (int i = 0; i < count; i++) 
			{
				Control box = form.Controls[i];

				if (box is Panel && box.Visible) 
				{
					result = box.ID;

					break;
				}
			}

			return result;
		}
	}

	public class FormLabels
	{
		/// <summary>
		/// Walks the whole control tree, recursing into every control and not only labels, and
		/// hides each visible label whose ID, trimmed and upper-cased, starts with ERROR, e.g.
		/// "errorEmail".
		/// </summary>
		public static void ErrorOff(System.Web.UI.ControlCollection Controls) 
		{
			foreach (Control box in Controls) 
			{
				if (box is Label) 
				{
					Label the_label = (Label)box;

					if (the_label.ID != null && the_label.ID.Trim().ToUpper().StartsWith("ERROR") && the_label.Visible) 
					{
						the_label.Visible = false;
					}
				}

				FormLabels.ErrorOff(box.Controls);
			}
		}
	}

	public class PageChain 
	{
		/// <summary>
		/// Keeps the chain up to, not including, the first entry equal to my_page ignoring case,
		/// then appends my_page, so going back to an earlier page drops what followed it. Example:
		/// "Home/List/Edit" with "list" gives "Home/list", with "View" gives "Home/List/Edit/View";
		/// an empty chain gives "View".
		/// </summary>
		public static string Enter(string my_chain, string my_page) 
		{ 
			string new_chain;

			new_chain = string.Empty;

			if (my_chain.Length > 0) 
			{
				string[] tokens = my_chain.Split('/');
				for (int i = 0; i < tokens.Length; i++) 
				{
					if (string.Compare(tokens[i], my_page, true) == 0) 
					{
						// strip same name as well
						break;
					}

					if (new_chain.Length > 0) 
					{
						new_chain += '/';
					}
					new_chain += tokens[i];
				}
			}

			if (new_chain.Length > 0) 
			{
				new_chain += '/';
			}
			new_chain += my_page;

			return new_chain;
		}

		/// <summary>
		/// Returns the next-to-last entry, trimmed: "Home/List/Edit" gives "List", and a chain of
		/// one entry or none gives an empty string.
		/// </summary>
		public static string GetExit(string my_chain) 
		{ 
			string my_back;

			my_back = string.Empty;

			if (my_chain.Length > 0) 
			{
				string[] tokens = my_chain.Split('/');

				int l = tokens.Length;

				if (l > 1) 
				{ 
					int i = l-1;

					--i; // exit page

					my_back = tokens[i].Trim();
				}
			}

			return my_back;
		}
	}
	
 // radio button ------------
	
	public class UtilRadioButton
	{ 
		/// <summary>
		/// Buttons are left unchecked and disabled, and Push never checks a disabled button.
		/// </summary>
		public static void Clear(ArrayList control) 
		{ 
			int count = control.Count;

			if (count > 0) 
			{
				for (int i = 0; i < count; i++) 
				{
					RadioButton radio = (RadioButton)control[i];

					radio.Checked = false;
					radio.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Each ID is expected to start with "Radio" and the rest is the key: a checked
		/// "RadioMonthly" gives "Monthly". The first checked button wins; none checked gives an
		/// empty string.
		/// </summary>
		public static string Pull(ArrayList control) 
		{ 
			string result;
			string key;

			int i;
			int count;

			result = string.Empty;

			count = control.Count;

			if (count > 0) 
			{
				for (i = 0; i < count; i++) 
				{
					RadioButton radio = (RadioButton)control[i];

					if (radio.Checked) 
					{ 
						key = radio.ID.Substring("Radio".Length);
						result = key;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Unchecks all, then checks each enabled button whose key equals tag ignoring case. With
		/// no match the first enabled button is checked instead, and with none enabled nothing
		/// stays checked.
		/// </summary>
		public static void Push(ArrayList control, string tag) 
		{
			string key;

			int i;
			int count;

			bool found;

			count = control.Count;

			if (count > 0) 
			{
				found = false;
				i = 0;
				for (; i < count; i++) 
				{
					RadioButton radio = (RadioButton)control[i];

					radio.Checked = false;
					
					if (radio.Enabled) 
					{
						key = radio.ID.Substring("Radio".Length);
						if (string.Compare(key, tag, true) == 0) 
						{
							radio.Checked = true;
							found = true;
						}
					}
				}

				if (!found) 
				{ 
					i = 0;
					for (; i < count; i++) 
					{
						RadioButton radio = (RadioButton)control[i];
					
						if (radio.Enabled) 
						{ 
							radio.Checked = true;
							break;
						}
					}
				}
			}
		}
	}

 // dropdown ------------

	public class UtilDropDownList
	{
		public static int FindText(DropDownList d, string t) 
		{ 
			int result;
			result = -1;

			int count = d.Items.Count;

			for (int i = 0; i < count; i++) 
			{ 
				ListItem li = d.Items[i];

				if (string.Compare(t, li.Text, true) == 0) 
				{ 
					result = i;
					break;
				}
			}

			return result;
		}

		public static int FindValue(DropDownList d, string t) 
		{ 
			int result;
			result = -1;

			int count = d.Items.Count;

			for (int i = 0; i < count; i++) 
			{ 
				ListItem li = d.Items[i];

				if (string.Compare(t, li.Value, true) == 0) 
				{ 
					result = i;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// FindText and FindValue return the first case-insensitive match or -1; an unmatched text
		/// selects the first item.
		/// </summary>
		public static void SelectText(DropDownList d, string t) 
		{ 
			int index = UtilDropDownList.FindText(d, t);

			if (index == -1) 
			{ 
				index = 0;
			}

			d.SelectedIndex = index;
		}

		public static void SelectValue(DropDownList d, string t) 
		{ 
			int index = UtilDropDownList.FindValue(d, t);

			if (index == -1) 
			{ 
				index = 0;
			}

			d.SelectedIndex = index;
		}

		public static string PullText(DropDownList d) 
		{ 
			string the_value = string.Empty;
			if (d.SelectedItem != null) 
			{ 
				the_value = d.SelectedItem.Text;
			}

			return the_value;
		}

		public static string PullValue(DropDownList d) 
		{ 
			string the_value = string.Empty;
			if (d.SelectedItem != null) 
			{ 
				the_value = d.SelectedItem.Value;
			}

			return the_value;
		}
	}

	public class DropDownProfile
	{ 
		/// <summary>
		/// Root is cleared so ListRecord sees the top-level records, then set to each record so
		/// "Name" and "Index" are read inside it, becoming the item's text and value; the caller's
		/// Root is restored at the end.
		/// </summary>
		public static void FillProduct(DropDownList d, ProdProfile profile) 
		{ 
			d.Items.Clear();

			string save_root;

			save_root = profile.Root;
			profile.Root = string.Empty;

			string[] p;

			p = profile.ListRecord(string.Empty);
			for (int i = 0, imax = p.Length; i < imax; i++) 
			{ 
				profile.Root = p[i];

				d.Items.Add(new ListItem(
							profile.GetString("Name"),
							profile.GetString("Index")
							)
					);
			}

			profile.Root = save_root;
		}

		public static void FillWithType(DropDownList d) 
		{ 
			d.Items.Clear();

			d.Items.Add(new ListItem("Amount", "AMOUNT"));
			d.Items.Add(new ListItem("Interest", "INTEREST"));
			d.Items.Add(new ListItem("Free", "FREE"));
			d.Items.Add(new ListItem("RMD", "RMD"));
		}

		public static void FillMode(DropDownList d) 
		{ 
			d.Items.Clear();

			d.Items.Add(new ListItem("Annual", "0"));
			d.Items.Add(new ListItem("Semi-Annual", "1"));
			d.Items.Add(new ListItem("Quarterly", "2"));
			d.Items.Add(new ListItem("Monthly", "3"));
		}

		/// <summary>
		/// With prefix + ".Root" present, only modes whose flag is 1 are added, with the same 0 to
		/// 3 codes as FillMode above, and the list can end up empty; without it Annual alone is
		/// offered.
		/// </summary>
		public static void FillMode(DropDownList d, ProdProfile profile, string prefix) 
		{ 
			d.Items.Clear();

			if (profile.Exists(prefix + ".Root")) 
			{ 
				if (profile.GetInt32(prefix + ".Annually") == 1) 
				{
					d.Items.Add(new ListItem("Annual", "0"));
				}
				if (profile.GetInt32(prefix + ".Semiannually") == 1) 
				{
					d.Items.Add(new ListItem("Semi-Annual", "1"));
				}
				if (profile.GetInt32(prefix + ".Quarterly") == 1) 
				{
					d.Items.Add(new ListItem("Quarterly", "2"));
				}
				if (profile.GetInt32(prefix + ".Monthly") == 1) 
				{
					d.Items.Add(new ListItem("Monthly", "3"));
				}
			}
			else  
			{
				d.Items.Add(new ListItem("Annual", "0"));
			}
		}

		/// <summary>
		/// a_stop is exclusive: (18, 21) gives 18, 19 and 20 as both text and value; a_start at or
		/// above a_stop leaves the list empty.
		/// </summary>
		public static void FillAgeRange(DropDownList d, int a_start, int a_stop) 
		{ 
			d.Items.Clear();

			string age;

			for (int i = a_start; i < a_stop; i++) 
			{
				age = i.ToString();

				d.Items.Add(new ListItem(age, age));
			}
		}
	}

 // range validation ------------

	public class InputRangeTest
	{ 
		/// <summary>
		/// Clamps to the span from the day after the date 101 years before today up to today, so
		/// the age comes out from 0 to 100, matching Age below.
		/// </summary>
		public static DateTime DOB(DateTime d) 
		{
			DateTime today;

			today = DateTime.Today;

			DateTime my_min = today.AddYears(-100 - 1).AddDays(1);

			DateTime my_max = today;

			if (d < my_min) 
			{ 
				d = my_min;
			}
			if (d > my_max) 
			{ 
				d = my_max;
			}

			return d;
		}

		public static int Age(int d) 
		{ 
			if (d < 0) 
			{ 
				d = 0;
			}

			if (d > 100) 
			{ 
				d = 100;
			}

			return d;
		}
	}

 // tab sequencing --------

	public class TabItem 
	{
		public string Name;
		public EventHandler PushBack;
		public EventHandler PushNext;

		public TabItem() 
		{ 
			this.Name = string.Empty;
			this.PushBack = null;
			this.PushNext = null;
		}

		public TabItem(
			string Name,
			EventHandler PushBack,
			EventHandler PushNext) 
		{ 
			this.Name = Name;
			this.PushBack = PushBack;
			this.PushNext = PushNext;
		}
	}

	public class TabList
	{ 
		/// <summary>
		/// Holds TabItem objects; the indexer casts, so anything else put in List throws when read.
		/// Find returns the first index whose Name matches ignoring case, or -1.
		/// </summary>
		public ArrayList List;

		public TabList() 
		{ 
			this.List = new ArrayList();
		}

		public int Count 
		{
			get 
			{
				return this.List.Count;
			}
		}

		public TabItem this[int i] 
		{
			get 
			{
				return (TabItem)this.List[i];
			}
		}

		public int Find(string name) 
		{ 
			int result;

			result = -1;

			int count = this.Count;
			for (int i = 0; i < count; i++) 
			{ 
				TabItem a = this[i];
				if (string.Compare(name, a.Name, true) == 0) 
				{ 
					result = i;
					break;
				}
			}

			return result;
		}
	}
}

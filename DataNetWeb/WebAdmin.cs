/*
 * Runs contract operations for a web front end. It reads a user's household, person and contract
 * records from a WebStore as a tree, flattens that tree into a Packet, checks contract state
 * flags, and posts credit and reinstatement transactions. Most public entry points come in two
 * forms: one creates a fresh WebStore, and the other takes the caller's store so several calls can
 * share one. Behaviour specific to a contract type goes through PlugInInvoke, which passes values
 * in and out of a Packet by name. Barcode, card-type and locale settings are read lazily from init
 * resources under RName and then cached in fields.
 */
using System;
using System.Xml;
using System.Collections;
using Drawing = System.Drawing;
using Xml = System.Xml;
using Library;
using DataNetCommon;
using DataNetModule;
using DataNetUtil;

namespace DataNetWeb
	{
	public class WebAdmin
		{
		/// <summary>
		/// Resource path from AssemblyInfo; it is also passed on every plug-in call.
		/// </summary>
		string RPath;
		/// <summary>
		/// Every init resource is addressed as RName + "|" + resource name, for example RName +
		/// "|Barcode.Init".
		/// </summary>
		string RName;
		/// <summary>
		/// Null means the barcode settings are not loaded yet; LoadBarcode tests only this field,
		/// so it fills BarcodeList at the same time.
		/// </summary>
		string BarcodeSystem;
		ArrayList BarcodeList;
		/// <summary>
		/// Null until LoadCardType fills it, either from the defaults or from CardType.Init.
		/// </summary>
		string[] CardTypeCodes;

		/// <summary>
		/// A value of -1 marks the locale format as not yet read; LoadLocaleFormat replaces it on
		/// first use.
		/// </summary>
		int LocaleFormat;

		/// <summary>
		/// No resources are read here; the null and -1 markers make each loader do its work on
		/// first use instead.
		/// </summary>
		public WebAdmin()
			{
			AssemblyInfo t_info = new AssemblyInfo();
			RPath = t_info.RPath;
			RName = RPath + DataNetWeb.RFile;

			BarcodeSystem = null;
			BarcodeList = null;
			CardTypeCodes = null;

			LocaleFormat = -1;
			}

		public string GetBarcodeSystem()
			{
			LoadBarcode();
			return BarcodeSystem;
			}
		public ArrayList GetBarcodeList()
			{
			LoadBarcode();
			return BarcodeList;
			}
		/// <summary>
		/// Scans the loaded list in order and returns the first field whose prefix matches,
		/// ignoring case ("ab" matches "AB"), or null when none matches.
		/// </summary>
		public DataNetBarcodeField GetBarcodeField(string my_prefix)
			{
			DataNetBarcodeField t_test = null;
			LoadBarcode();
			int j_count = BarcodeList.Count;
			for (int j = 0; j < j_count; j++)
				{
				DataNetBarcodeField field = (DataNetBarcodeField)BarcodeList[j];
				if (string.Compare(my_prefix, field.the_prefix, true) == 0)
					{
					t_test = field;
					break;
					}
				}
			return t_test;
			}

		/// <summary>
		/// Convenience overload that runs the lookup against a new WebStore.
		/// </summary>
		public TableBasic QueryBarcode(DataNetBarcodeField the_field, 
			long my_identity)
			{
			WebStore t_trans = new WebStore();
			return QueryBarcode(the_field, my_identity, t_trans);
			}
		/// <summary>
		/// Finds the one non-deleted row of the field's table whose identity column equals
		/// my_identity, using a root query under Store.TheRoot. Returns that row, null when there
		/// is none, and throws when more than one row matches.
		/// </summary>
		public TableBasic QueryBarcode(DataNetBarcodeField the_field, 
			long my_identity, WebStore Store)
			{
			TableBasic t_new = null;

			TableBasic t = Store.GetTable(the_field.name_table);
			string s_where = "IsDeleted = 0 AND " + 
				the_field.field_identity + " = " + MyConvert.ToString(my_identity);
			string s_order = string.Empty;
			BasicRootQuery request = new BasicRootQuery();
			request.root_guid = Store.TheRoot.MyGuid;
			request.q_list.Add(new QueryItem(t, s_where, s_order));
			Store.RootQuery(request);

			// Exactly one result is the normal case; zero leaves t_new null, and two or more is
			// treated as an error rather than picking one.
			int j_count = request.result.Count;
			switch (j_count)
				{
				case 1:
					t_new = (TableBasic)request.result[0];
					break;
				case 0:
					break;
				default:
					throw new Exception("Mutiple identity match");
				}

			return t_new;
			}

		/// <summary>
		/// Convenience overload that reads the tree through a new WebStore.
		/// </summary>
		public BasicTreeData ReadTree(GuidAdmin guid, bool has_stream)
			{
			WebStore t_store = new WebStore();
			return ReadTree(guid, has_stream, t_store);
			}
		/// <summary>
		/// Builds a schema of nested filters: Household by id, holding Address and Person by id;
		/// Person holds Phone, EMail, Identification and Illustration by id; then Application by id
		/// and Contract by id; optionally Account and TransItem. Store.Tree fills the schema, and
		/// the result is returned under a single user node.
		/// </summary>
		public BasicTreeData ReadTree(GuidAdmin guid, bool has_stream, 
			WebStore Store)
			{
			// The user row is read on its own and becomes the root node, because the schema tree
			// starts at Household.
			TableBasic t_user = (TableBasic)Store.GetTable("UserProfile").Clone(false);
			t_user.MyGuid = guid.id_user;
			Store.Read(t_user);
			BasicNodeData t_ndUser = new BasicNodeData(t_user);

			BasicTreeSchema schema = new BasicTreeSchema();

			TableBasic t_hh = Store.GetTable("Household");
			// Guids are embedded in the filter text after SqlQuote doubles any single quote, so a
			// quote inside an id cannot end the literal early.
			BasicNodeSchema filter_hh = new BasicNodeSchema(t_hh, 
				"MyGuid = '" + SqlQuote(guid.id_household) + "'", "Node");
			schema.my_child.Add(filter_hh);

			TableBasic t_addr = Store.GetTable("Address");
			BasicNodeSchema filter_addr = new BasicNodeSchema(t_addr, 
				"IsDeleted = 0", "Type");
			filter_hh.my_child.Add(filter_addr);

			TableBasic t_p = Store.GetTable("Person");
			BasicNodeSchema filter_p = new BasicNodeSchema(t_p, 
				"MyGuid = '" + SqlQuote(guid.id_person) + "'", "Relationship, Age DESC");
			filter_hh.my_child.Add(filter_p);

			TableBasic t_phone = Store.GetTable("Phone");
			BasicNodeSchema filter_phone = new BasicNodeSchema(t_phone, 
				"IsDeleted = 0", "Type");
			filter_p.my_child.Add(filter_phone);

			TableBasic t_mail = Store.GetTable("EMail");
			BasicNodeSchema filter_mail = new BasicNodeSchema(t_mail, 
				"IsDeleted = 0", "Address");
			filter_p.my_child.Add(filter_mail);

			TableBasic t_id = Store.GetTable("Identification");
			BasicNodeSchema filter_id = new BasicNodeSchema(t_id, 
				"IsDeleted = 0", "Type");
			filter_p.my_child.Add(filter_id);

			TableBasic t_ill = Store.GetTable("Illustration");
			BasicNodeSchema filter_ill = new BasicNodeSchema(t_ill,
				"MyGuid = '" + SqlQuote(guid.id_ill) + "'", "Comment, Description");
			filter_p.my_child.Add(filter_ill);

			TableBasic t_app = Store.GetTable("Application");
			BasicNodeSchema filter_app = new BasicNodeSchema(t_app, 
				"MyGuid = '" + SqlQuote(guid.id_app) + "'", "FormTitle");
			filter_ill.my_child.Add(filter_app);

			TableBasic t_contract = Store.GetTable("Contract");
			BasicNodeSchema filter_contract = new BasicNodeSchema(t_contract, 
				"MyGuid = '" + SqlQuote(guid.id_contract) + "'", "PolicyIdentity");
			filter_app.my_child.Add(filter_contract);

			// Account and TransItem levels are added only on request; MakePacket passes false, so
			// the packet is built without the transaction history.
			if (has_stream == true)
				{
				TableBasic t_acct = Store.GetTable("Account");
				BasicNodeSchema filter_acct = new BasicNodeSchema(t_acct, 
					"IsDeleted = 0", "DateOpened");
				filter_contract.my_child.Add(filter_acct);

				TableBasic t_tItem = Store.GetTable("TransItem");
				BasicNodeSchema filter_tItem = new BasicNodeSchema(t_tItem, 
					"IsDeleted = 0", "TransIdentity");
				filter_acct.my_child.Add(filter_tItem);
				}

			BasicTreeData t_data = Store.Tree(schema, guid.id_user);

			// The user node takes over the children returned by Store.Tree, so the household
			// branch appears beneath the user in the returned tree.
			t_ndUser.my_child = t_data.my_child;

			BasicTreeData t_tree = new BasicTreeData();

			t_tree.my_child.Add(t_ndUser);

			return t_tree;
			}

		/// <summary>
		/// Convenience overload that reads the tree through a new WebStore.
		/// </summary>
		public Packet MakePacket(GuidAdmin guid)
			{
			WebStore t_store = new WebStore();
			return MakePacket(guid, t_store);
			}
		/// <summary>
		/// Reads the tree without accounts or transactions, then builds the packet from it.
		/// </summary>
		public Packet MakePacket(GuidAdmin guid, WebStore Store)
			{
			BasicTreeData t_tree = ReadTree(guid, false, Store);
			return MakePacket(guid, t_tree);
			}
		/// <summary>
		/// Copies data from the tree into one packet, using a prefix such as "Client" on the
		/// person-related pulls. User, person, application and contract are each found by guid and
		/// skipped when absent. The address, phone, e-mail and identification come from the primary
		/// child of the household or person node, so the code expects both of those nodes to be in
		/// the tree.
		/// </summary>
		public Packet MakePacket(GuidAdmin guid, BasicTreeData my_data)
			{
			Packet t_packet = new Packet();

			// Must run before the user and address pulls, which both take LocaleFormat.
			LoadLocaleFormat();

			string s_signature = "Website";
			t_packet["MySignature"] = s_signature;
			t_packet["MyName"] = s_signature;
			t_packet["MyNameReverse"] = s_signature;

			BasicNodeData t_ndUser = my_data.FindNode(guid.id_user);
			if (t_ndUser != null)
				{
				TableBasic t_user = t_ndUser.my_table;
				TableUser.Pull(t_packet, t_user, LocaleFormat);
				}

			BasicNodeData t_ndPerson = my_data.FindNode(guid.id_person);
			if (t_ndPerson != null)
				{
				TableBasic t_client = t_ndPerson.my_table;
				TablePerson.Pull(t_packet, t_client, "Client");
				}

			BasicNodeData t_ndHousehold = my_data.FindNode(guid.id_household);

			BasicNodeData t_ndAddress = t_ndHousehold.ChildPrimary("Address");
			if (t_ndAddress != null)
				{
				TableBasic t_addr = t_ndAddress.my_table;
				TableAddress.Pull(t_packet, t_addr, "Client", LocaleFormat);
				}

			BasicNodeData t_ndPhone = t_ndPerson.ChildPrimary("Phone");
			if (t_ndPhone != null)
				{
				TableBasic t_phone = t_ndPhone.my_table;
				TablePhone.Pull(t_packet, t_phone, "Client");
				}

			BasicNodeData t_ndEMail = t_ndPerson.ChildPrimary("EMail");
			if (t_ndEMail != null)
				{
				TableBasic t_mail = t_ndEMail.my_table;
				TableEMail.Pull(t_packet, t_mail, "Client");
				}

			BasicNodeData t_ndID = t_ndPerson.ChildPrimary("Identification");
			if (t_ndID != null)
				{
				TableBasic t_id = t_ndID.my_table;
				TableID.Pull(t_packet, t_id, "Client");
				}

			BasicNodeData t_ndApp = my_data.FindNode(guid.id_app);
			if (t_ndApp != null)
				{
				TableBasic t_app = t_ndApp.my_table;
				// The application's form data goes into the packet as raw text, with no parsing.
				string s_formData = t_app["FormData"].GetString();
				t_packet["FormData"] = s_formData;
				}

			BasicNodeData t_ndContract = my_data.FindNode(guid.id_contract);
			if (t_ndContract != null)
				{
				TableBasic t_contract = t_ndContract.my_table;
				// The contract's Type, just pulled into the packet, chooses the plug-in that adds
				// the current report information.
				TableContract.Pull(t_packet, t_contract);
				string s_type = t_packet.GetString("Type");
				this.PlugInInvoke(s_type, t_packet, "ReportInfoCurrent");
				}

			return t_packet;
			}

		/// <summary>
		/// Works on a copy of the packet, made by wrapping its markup, so the caller's packet is
		/// not changed. Throws when the contract is closed. The amount due is Total only when Class
		/// equals 1, and never below zero: Total -25 gives 0, and any other Class gives 0.
		/// </summary>
		public decimal MinAutoCredit(Packet data_packet)
			{
			Packet packet = new Packet();
			packet.MarkupIn("<Packet>" + data_packet.MarkupOut(false) + "</Packet>", "Packet");
			this.ValidateIsOpen(packet);

			decimal t_amount = 0M;
			if (packet.GetInt64("Class") == 1L)
				{
				t_amount = Math.Max(0M, packet.GetDecimal("Total"));
				}

			return t_amount;
			}
		/// <summary>
		/// Works out what reinstatement would cost, with the same steps as Reinstate but without
		/// posting anything. The contract must be lapsed and the plug-in must allow reinstatement.
		/// The result is Total plus the Net of one plug-in debit for each billing period from
		/// DatePaidTo up to today.
		/// </summary>
		public decimal MinReinstate(Packet data_packet)
			{
			Packet packet = new Packet();
			packet.MarkupIn("<Packet>" + data_packet.MarkupOut(false) + "</Packet>", "Packet");
			this.ValidateIsLapsed(packet);
			string s_type = packet.GetString("Type");
			this.PlugInInvoke(s_type, packet, "CanReinstate");
			this.ValidateCanReinstate(packet);

			// A second copy, so the values the calculation loop writes do not change the validated
			// packet.
			Packet packet_calc = new Packet();
			packet_calc.MarkupIn("<Packet>" + packet.MarkupOut(false) + "</Packet>", "Packet");
			decimal t_amount = packet_calc.GetDecimal("Total");
			System.DateTime d_paidTo = packet_calc.GetDateTime("DatePaidTo");
			System.DateTime d_billTo = d_paidTo;
			packet_calc["DateBillTo"] = d_billTo;

			System.DateTime d_today = System.DateTime.Today;
			// Each pass asks the plug-in for the next period's debit, then moves DateBillTo to
			// that period's end. Reinstate is true only on the first pass, while DateBillTo still
			// equals DatePaidTo. With two periods outstanding, the loop runs twice and adds two
			// Net values. The loop ends only once PeriodDateTo reaches today.
			while (d_billTo < d_today)
				{
				this.PlugInInvoke(s_type, packet_calc, "Calculate");
				bool b_reinstate = (d_billTo == d_paidTo);
				packet_calc["Reinstate"] = b_reinstate;
				this.PlugInInvoke(s_type, packet_calc, "NewTransDebit");

				// The debit markup must have a TransItem.TelnoVio root element with Net and
				// PeriodDateTo children that carry Data attributes; if any of these is missing,
				// the element lookups return null and the read fails.
				System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
				xml.LoadXml(packet_calc.GetString("ImportMarkup"));
				t_amount += MyConvert.ToDecimal(
					xml["TransItem.TelnoVio"]["Net"].GetAttribute("Data"));
				d_billTo = MyConvert.ToDateTime(
					xml["TransItem.TelnoVio"]["PeriodDateTo"].GetAttribute("Data"));
				packet_calc["DateBillTo"] = d_billTo;
				}

			return t_amount;
			}

		/// <summary>
		/// The plug-in action name is "GetPayFee " followed by type, and the plug-in must leave a
		/// PayFee object under "PayFee" for the cast to succeed.
		/// </summary>
		public PayFee GetPayFee(Packet data_packet, string type)
			{
			Packet packet = new Packet();
			packet.MarkupIn("<Packet>" + data_packet.MarkupOut(false) + "</Packet>", "Packet");
			string s_type = packet.GetString("Type");
			this.PlugInInvoke(s_type, packet, "GetPayFee " + type);
			PayFee t_pay = (PayFee)packet["PayFee"];
			return t_pay;
			}

		public bool IssueBusy(Packet data_packet)
			{
			bool t_busy = false;

			if (data_packet.GetBoolean("PendingIssue") == true)
				{
				t_busy = true;
				}

			return t_busy;
			}
		/// <summary>
		/// Parses the LogIssue text as an approval list and reports its Lock flag.
		/// </summary>
		public bool IssueLock(Packet data_packet)
			{
			bool t_lock = false;

			ApprovalList list_issue = new ApprovalList(
				data_packet.GetString("LogIssue"));
			if (list_issue.Lock == true)
				{
				t_lock = true;
				}

			return t_lock;
			}
		public bool IsIssued(Packet data_packet)
			{
			bool t_issued = false;

			if (data_packet.GetBoolean("IsIssued") == true)
				{
				t_issued = true;
				}

			return t_issued;
			}
		/// <summary>
		/// Needs the contract both issued and not closed, which is stricter than ValidateIsOpen,
		/// since that checks only IsClosed.
		/// </summary>
		public bool IsOpen(Packet data_packet)
			{
			bool t_open = false;

			if (data_packet.GetBoolean("IsIssued") == true
				&& data_packet.GetBoolean("IsClosed") == false)
				{
				t_open = true;
				}

			return t_open;
			}
		public bool IsClosed(Packet data_packet)
			{
			bool t_closed = false;

			if (data_packet.GetBoolean("IsClosed") == true)
				{
				t_closed = true;
				}

			return t_closed;
			}
		/// <summary>
		/// Lapsed means closed with ClosedCode equal to 1, the same test that ValidateIsLapsed
		/// enforces.
		/// </summary>
		public bool IsLapsed(Packet data_packet)
			{
			bool t_lapsed = false;

			if (data_packet.GetBoolean("IsClosed") == true
				&& data_packet.GetInt64("ClosedCode") == 1L)
				{
				t_lapsed = true;
				}

			return t_lapsed;
			}
		public bool ReinstateBusy(Packet data_packet)
			{
			bool t_busy = false;

			if (data_packet.GetBoolean("PendingReinstate") == true)
				{
				t_busy = true;
				}

			return t_busy;
			}
		/// <summary>
		/// Same test as IssueLock, but on the LogReinstate approval list.
		/// </summary>
		public bool ReinstateLock(Packet data_packet)
			{
			bool t_lock = false;

			ApprovalList list_issue = new ApprovalList(
				data_packet.GetString("LogReinstate"));
			if (list_issue.Lock == true)
				{
				t_lock = true;
				}

			return t_lock;
			}
		/// <summary>
		/// Throws rather than returning false when the contract is not lapsed; otherwise returns
		/// the plug-in's CanReinstate answer, computed on a copy of the packet.
		/// </summary>
		public bool CanReinstate(Packet data_packet)
			{
			Packet packet = new Packet();
			packet.MarkupIn("<Packet>" + data_packet.MarkupOut(false) + "</Packet>", "Packet");
			this.ValidateIsLapsed(packet);
			string s_type = packet.GetString("Type");
			this.PlugInInvoke(s_type, packet, "CanReinstate");
			bool t_ok = packet.GetBoolean("CanReinstate");
			return t_ok;
			}

		public string[] GetCardTypeCodes()
			{
			this.LoadCardType();
			return CardTypeCodes;
			}
		public InitFile CardCapture(string signature, string c_code, Packet data_payment)
			{
			return this.CardCapture(signature, c_code, data_payment, string.Empty);
			}
		/// <summary>
		/// Loads the "Capture.Init" resource, or "Capture_name.Init" when my_capture is given. A
		/// blank Provider skips capture and just returns the settings. The provider name is matched
		/// ignoring case, and an unknown name throws with that name in the message. The loaded
		/// InitFile is returned either way.
		/// </summary>
		public InitFile CardCapture(string signature, string c_code, 
			Packet data_payment, string my_capture)
			{
			ResLoad res_load = new ResLoad();

			string s_init = "Capture";
			if (my_capture.Length > 0) s_init += "_" + my_capture;

			InitFile init_file = new InitFile();

			init_file.FileText(res_load.LoadString(RName + "|" + s_init + ".Init"));
			string s_provider = init_file.GetString("Provider").Trim();
			if (s_provider.Length > 0)
				{
				string s_temp = s_provider.ToUpper();
				switch (s_temp)
					{
					case "AUTHORIZENET":
						{
						AuthorizeNet.Capture(init_file, signature, c_code, data_payment);
						}
						break;
					default:
						throw new Exception("Credit Card Capture {Unknown provider \"" + 
							s_provider + "\"}");
					}
				}

			return init_file;
			}

		/// <summary>
		/// Convenience overload that posts through a new WebStore.
		/// </summary>
		public void AutoCredit(string link_res, string link_sponsor,
			Packet data_payment, GuidAdmin guid, BasicTreeData my_data)
			{
			WebStore t_store = new WebStore();
			this.AutoCredit(link_res, link_sponsor, data_payment, 
				guid, my_data, t_store);
			}
		/// <summary>
		/// Posts a payment to an open contract. The payment's Net must cover the amount worked out
		/// as in MinAutoCredit. A credit TransItem is built from plug-in markup under the
		/// contract's last account, or under a new account when there is none or BucketPolicy says
		/// so. The transaction is numbered, drawn, saved and reconciled. Both the tree and
		/// guid.id_trans are updated before the refresh routines save whatever they changed.
		/// </summary>
		public void AutoCredit(string link_res, string link_sponsor, 
			Packet data_payment, GuidAdmin guid, BasicTreeData my_data, WebStore Store)
			{
			Packet data_packet = this.MakePacket(guid, my_data);
			string s_type = data_packet.GetString("Type");
			this.ValidateIsOpen(data_packet);

			decimal t_amount = 0M;
			if (data_packet.GetInt64("Class") == 1L)
				{
				t_amount = Math.Max(0M, data_packet.GetDecimal("Total"));
				}
			this.ValidatePayment(data_payment, t_amount);

			// The payment markup is read into the packet that already holds the contract values,
			// so NewTransCredit sees both, and ReconcileTrans can later read the payment's amount,
			// method and cashier.
			data_packet.MarkupIn("<Packet>" + data_payment.MarkupOut(false) + "</Packet>", "Packet");
			data_packet["Mute"] = true;
			this.PlugInInvoke(s_type, data_packet, "NewTransCredit");
			string s_imp_trans = data_packet.GetString("ImportMarkup");
			string s_signature = data_packet.GetString("MySignature");

			BasicNodeData t_ndContract = my_data.FindNode(guid.id_contract);
			BasicNodeData t_ndAccount = UtilityContract.GetLastAccount(t_ndContract, 
				AccountType.Account);
			this.PlugInInvoke(s_type, data_packet, "BucketPolicy");
			bool bool_bucket = data_packet.GetBoolean("BucketPolicy");
			// When the plug-in asks for a new bucket, the existing account is ignored and a fresh
			// one is created below.
			if (bool_bucket == true) t_ndAccount = null;

			if (t_ndAccount == null)
				{
				this.PlugInInvoke(s_type, data_packet, 
					"NewAccount " + AccountType.Account.ToString());
				string s_imp_acct = data_packet.GetString("ImportMarkup");
				TableBasic t_account = 
					(TableBasic)Store.GetTable("Account").Clone(false);
				ModuleData.NewInternals(t_account);
				t_account["Extension"].MyData = "TelnoVio";
				// The new account is given its Extension and linked to the contract through
				// ParentTable and ParentGuid. The plug-in's import markup then fills the remaining
				// fields before the insert.
				t_account.New();
				t_account.ParentTable = t_ndContract.my_table.MyName;
				t_account.ParentGuid = t_ndContract.my_table.MyGuid;
				this.ImportMarkup(t_account, s_imp_acct);
				Store.Insert(t_account, s_signature, 
					this.ReasonInsert("Contract", t_account.ParentTable, 
					t_account.ParentGuid));

				t_ndAccount = new BasicNodeData(t_account);
				// The new account is added to the in-memory tree so that StreamTrans and the
				// refresh routines below include it.
				t_ndContract.my_child.Add(t_ndAccount);
				}

			TableBasic t_trans = (TableBasic)Store.GetTable("TransItem").Clone(false);
			ModuleData.NewInternals(t_trans);
			t_trans["Extension"].MyData = "TelnoVio";
			t_trans.New();
			t_trans.ParentTable = t_ndAccount.my_table.MyName;
			t_trans.ParentGuid = t_ndAccount.my_table.MyGuid;
			this.ImportMarkup(t_trans, s_imp_trans);
			// Blank link numbers leave the imported values in place.
			if (link_res.Length > 0) t_trans["ResNumber"].MyData = link_res;
			if (link_sponsor.Length > 0) t_trans["SponsorNumber"].MyData = link_sponsor;
			Store.Insert(t_trans, s_signature, this.ReasonInsert("Account",
				t_trans.ParentTable, t_trans.ParentGuid));

			// Numbering reads TransIdentity from the inserted row, so it must come after Insert,
			// and the Update that follows saves the number along with the drawn document.
			this.TransNumber(t_trans);

			// Pulls the new transaction into the packet so that the print plug-in and
			// ReconcileTrans, which reads TransNumber, see its values.
			TableTrans.Pull(data_packet, t_trans);
			this.TransDocument(t_trans, s_type, data_packet, "PrintCredit");

			Store.Update(t_trans);
			this.ReconcileTrans(data_packet, Store);

			BasicNodeData t_ndTrans = new BasicNodeData(t_trans);
			t_ndAccount.my_child.Add(t_ndTrans);

			guid.id_trans = t_trans.MyGuid;

			// Dirty transaction rows are saved only when the stream of this account's transactions
			// counts as paid.
			ArrayList list_stream = StreamTrans.Make(t_ndAccount);
			if (RefreshTrans.IsPaid(list_stream) == true)
				{
				foreach (ModuleDataWrapper wrapTran in list_stream)
					{
					if (wrapTran.IsDirty) Store.Update(wrapTran.TheTable);
					}
				}
			if (RefreshAccount.Total(t_ndAccount)) Store.Update(t_ndAccount.my_table);
			// Both refreshes run (no short-circuit), and either change saves the contract.
			if (RefreshContract.Total(t_ndContract) | RefreshContract.AutoDate(t_ndContract))
				{
				Store.Update(t_ndContract.my_table);
				}
			}

		public void Reinstate(string link_res, string link_sponsor, 
			Packet data_payment, GuidAdmin guid, BasicTreeData my_data)
			{
			WebStore t_store = new WebStore();
			this.Reinstate(link_res, link_sponsor, data_payment, 
				guid, my_data, t_store);
			}
		/// <summary>
		/// Reinstates a lapsed contract. The payment must cover Total plus the catch-up debits,
		/// computed as in MinReinstate. It posts one debit TransItem for the catch-up and one
		/// credit TransItem for the payment, both under the chosen account. Then it either clears
		/// the closure at once, when the plug-in allows automatic reinstatement, or marks the
		/// contract pending review.
		/// </summary>
		public void Reinstate(string link_res, string link_sponsor, 
			Packet data_payment, GuidAdmin guid, BasicTreeData my_data, WebStore Store)
			{
			Packet the_data = this.MakePacket(guid, my_data);
			string s_type = the_data.GetString("Type");
			this.ValidateIsLapsed(the_data);
			this.PlugInInvoke(s_type, the_data, "CanReinstate");
			this.ValidateCanReinstate(the_data);

			Packet packet_calc = new Packet();
			packet_calc.MarkupIn("<Packet>" + the_data.MarkupOut(false) + "</Packet>", "Packet");
			decimal t_amount = packet_calc.GetDecimal("Total");
			System.DateTime d_paidTo = packet_calc.GetDateTime("DatePaidTo");
			System.DateTime d_billTo = d_paidTo;
			packet_calc["DateBillTo"] = d_billTo;

			System.DateTime d_today = System.DateTime.Today;
			while (d_billTo < d_today)
				{
				this.PlugInInvoke(s_type, packet_calc, "Calculate");
				bool b_reinstate = (d_billTo == d_paidTo);
				packet_calc["Reinstate"] = b_reinstate;
				this.PlugInInvoke(s_type, packet_calc, "NewTransDebit");

				System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
				xml.LoadXml(packet_calc.GetString("ImportMarkup"));
				t_amount += MyConvert.ToDecimal(
					xml["TransItem.TelnoVio"]["Net"].GetAttribute("Data"));
				d_billTo = MyConvert.ToDateTime(
					xml["TransItem.TelnoVio"]["PeriodDateTo"].GetAttribute("Data"));
				packet_calc["DateBillTo"] = d_billTo;
				}

			// When the loop ends, packet_calc holds the final DateBillTo, and the plug-in builds
			// the reinstatement debit markup from that state.
			this.PlugInInvoke(s_type, packet_calc, "NewTransReinstate");
			string s_imp_trans = packet_calc.GetString("ImportMarkup");

			// A fresh copy of the contract values that carries the new billing date; the payment
			// values are then read into it for the credit.
			Packet data_packet = new Packet();
			data_packet.MarkupIn("<Packet>" + the_data.MarkupOut(false) + "</Packet>", "Packet");
			data_packet["DateBillTo"] = d_billTo;
			this.ValidatePayment(data_payment, t_amount);

			data_packet.MarkupIn("<Packet>" + data_payment.MarkupOut(false) + "</Packet>", "Packet");
			data_packet["Mute"] = true;
			this.PlugInInvoke(s_type, data_packet, "NewTransCredit");
			string s_imp_credit = data_packet.GetString("ImportMarkup");
			string s_signature = data_packet.GetString("MySignature");

			BasicNodeData t_ndContract = my_data.FindNode(guid.id_contract);
			BasicNodeData t_ndAccount = UtilityContract.GetLastAccount(t_ndContract, 
				AccountType.Account);
			// The bucket question and any new account markup are taken from the_data, not from the
			// packets used for the two transactions.
			this.PlugInInvoke(s_type, the_data, "BucketPolicy");
			bool bool_bucket = the_data.GetBoolean("BucketPolicy");
			if (bool_bucket == true) t_ndAccount = null;

			if (t_ndAccount == null)
				{
				this.PlugInInvoke(s_type, the_data, 
					"NewAccount " + AccountType.Account.ToString());
				string s_imp_acct = the_data.GetString("ImportMarkup");
				TableBasic t_account = 
					(TableBasic)Store.GetTable("Account").Clone(false);
				ModuleData.NewInternals(t_account);
				t_account["Extension"].MyData = "TelnoVio";
				t_account.New();
				t_account.ParentTable = t_ndContract.my_table.MyName;
				t_account.ParentGuid = t_ndContract.my_table.MyGuid;
				this.ImportMarkup(t_account, s_imp_acct);
				Store.Insert(t_account, s_signature, 
					this.ReasonInsert("Contract", t_account.ParentTable, 
					t_account.ParentGuid));

				t_ndAccount = new BasicNodeData(t_account);
				t_ndContract.my_child.Add(t_ndAccount);
				}

			TableBasic t_debit = (TableBasic)Store.GetTable("TransItem").Clone(false);
			ModuleData.NewInternals(t_debit);
			t_debit["Extension"].MyData = "TelnoVio";
			t_debit.New();
			t_debit.ParentTable = t_ndAccount.my_table.MyName;
			t_debit.ParentGuid = t_ndAccount.my_table.MyGuid;
			this.ImportMarkup(t_debit, s_imp_trans);
			Store.Insert(t_debit, s_signature, this.ReasonInsert("Account",
				t_debit.ParentTable, t_debit.ParentGuid));

			this.TransNumber(t_debit);

			// The debit is pulled into and drawn from packet_calc with PrintDebit. The credit
			// below uses data_packet and PrintCredit, and only the credit is reconciled.
			TableTrans.Pull(packet_calc, t_debit);
			this.TransDocument(t_debit, s_type, packet_calc, "PrintDebit");

			Store.Update(t_debit);

			BasicNodeData t_ndDebit = new BasicNodeData(t_debit);
			t_ndAccount.my_child.Add(t_ndDebit);

			TableBasic t_credit = (TableBasic)Store.GetTable("TransItem").Clone(false);
			ModuleData.NewInternals(t_credit);
			t_credit["Extension"].MyData = "TelnoVio";
			t_credit.New();
			t_credit.ParentTable = t_ndAccount.my_table.MyName;
			t_credit.ParentGuid = t_ndAccount.my_table.MyGuid;
			this.ImportMarkup(t_credit, s_imp_credit);
			if (link_res.Length > 0) t_credit["ResNumber"].MyData = link_res;
			if (link_sponsor.Length > 0) t_credit["SponsorNumber"].MyData = link_sponsor;
			Store.Insert(t_credit, s_signature, this.ReasonInsert("Account",
				t_credit.ParentTable, t_credit.ParentGuid));

			this.TransNumber(t_credit);

			TableTrans.Pull(data_packet, t_credit);
			this.TransDocument(t_credit, s_type, data_packet, "PrintCredit");

			Store.Update(t_credit);
			this.ReconcileTrans(data_packet, Store);

			BasicNodeData t_ndCredit = new BasicNodeData(t_credit);
			t_ndAccount.my_child.Add(t_ndCredit);

			guid.id_trans = t_credit.MyGuid;

			ArrayList list_stream = StreamTrans.Make(t_ndAccount);
			if (RefreshTrans.IsPaid(list_stream) == true)
				{
				foreach (ModuleDataWrapper wrapTran in list_stream)
					{
					if (wrapTran.IsDirty) Store.Update(wrapTran.TheTable);
					}
				}
			// Unlike AutoCredit, the contract is saved further down without checking its refresh
			// results.
			if (RefreshAccount.Total(t_ndAccount)) Store.Update(t_ndAccount.my_table);

			TableBasic t_contract = t_ndContract.my_table;

			System.DateTime d_now = System.DateTime.Now;

			Packet data_reinstate = new Packet();
			data_reinstate.MarkupIn("<Packet>" + the_data.MarkupOut(false) + "</Packet>", "Packet");
			data_reinstate["Mute"] = true;
			// The plug-in may supply a review record to import under the contract; its guid, or an
			// empty string, is kept for the pending case.
			string s_review = this.NewReinstate(s_type, data_reinstate, t_contract, Store);
			bool b_auto = this.CanAutoReinstate(s_type);
			// On the automatic path, an approval entry, requested and resolved at the same moment,
			// is added to LogReinstate, and every closure field is cleared. Otherwise the contract
			// stays closed with a pending flag, a timestamp and the review guid.
			if (b_auto == true)
				{
				string s_name = "Automatic Reinstate";
				ApprovalList list_log = new ApprovalList(t_contract["LogReinstate"].GetString());
				ApprovalItem item = new ApprovalItem();
				item.DateRequested = d_now;
				item.DateResolved = d_now;
				item.IsApproved = true;
				item.Signature = s_name;
				list_log.Add(item);
				t_contract["LogReinstate"].MyData = list_log.MarkupOut().OuterXml;
				t_contract["IsClosed"].MyData = false;
				t_contract["DateClosed"].MyData = null;
				t_contract["ClosedBy"].MyData = null;
				t_contract["ClosedReason"].MyData = null;
				t_contract["ClosedCode"].MyData = null;
				}
			else
				{
				t_contract["PendingReinstate"].MyData = true;
				t_contract["DatePendingReinstate"].MyData = d_now;
				t_contract["ReviewGuidReinstate"].MyData = s_review;
				}

			// The refresh results are ignored here because the contract is saved in any case.
			RefreshContract.Total(t_ndContract);
			RefreshContract.AutoDate(t_ndContract);
			Store.Update(t_ndContract.my_table);
			}

		/// <summary>
		/// Updates the Billing Date in the row's Stats XML only when d_bill is later than d_paid.
		/// The stored date is set to d_paid when it is missing or later than d_paid, so it keeps
		/// the earliest paid date seen. Returns true only when the resulting markup differs from
		/// the old text, ignoring case.
		/// </summary>
		public bool UpdateStats(TableBasic t, System.DateTime d_paid, System.DateTime d_bill)
			{
			bool t_change = false;

			if (d_bill > d_paid)
				{
				System.Xml.XmlDocument xml_doc = new System.Xml.XmlDocument();
				string s_xml = t["Stats"].GetString();
				// Stats text that cannot be parsed is ignored, and the Stats and Billing elements
				// are then created as needed.
				if (s_xml.Length > 0)
					{
					try
						{
						xml_doc.LoadXml(s_xml);
						}
					catch
						{
						}
					}

				System.Xml.XmlElement xml_stats = xml_doc.DocumentElement;
				if (xml_stats == null)
					{
					xml_stats = xml_doc.CreateElement("Stats");
					xml_doc.AppendChild(xml_stats);
					}

				System.Xml.XmlElement xml_bill = xml_stats["Billing"];
				if (xml_bill == null)
					{
					xml_bill = xml_doc.CreateElement("Billing");
					xml_stats.AppendChild(xml_bill);
					}

				bool b_update = false;
				if (xml_bill.HasAttribute("Date"))
					{
					System.DateTime d = MyConvert.ToDateTime(xml_bill.GetAttribute("Date"));
					// For example, a stored date later than d_paid is replaced; an earlier one is
					// kept, so the markup may not change and the method returns false.
					if (d > d_paid) b_update = true;
					}
				else
					{
					b_update = true;
					}

				if (b_update == true)
					{
					xml_bill.SetAttribute("Date", MyConvert.ToString(d_paid));
					}

				string s_markup = xml_doc.OuterXml;
				if (string.Compare(s_xml, s_markup, true) != 0)
					{
					t["Stats"].MyData = s_markup;
					t_change = true;
					}
				}

			return t_change;
			}

		/// <summary>
		/// Every plug-in call goes through here with RPath, and results come back as values written
		/// into data.
		/// </summary>
		public void PlugInInvoke(string type, Packet data, string action)
			{
			ContractPlugIn.Invoke(RPath, type, data, action);
			}

		/// <summary>
		/// Imports one element as a new row under t_parent, then its nested rows. Child elements
		/// whose name contains a dot are detached first. The rest of the element is pulled into a
		/// new row of the table named by the element, with Extension taken from DataNetType.Split.
		/// Each detached child is then imported recursively under the new row.
		/// </summary>
		TableBasic ImportElement(TableBasic t_parent, 
			XmlElement e, WebStore Store, string my_signature)
			{
			ArrayList list_trees = new ArrayList();
			int j = e.ChildNodes.Count;
			// Walks the children backwards so that removing one does not shift the ones not yet
			// visited; as a result, nested rows are inserted in reverse document order.
			while (j > 0)
				{
				XmlNode node = e.ChildNodes[--j];
				if (node.NodeType == XmlNodeType.Element && 
					node.Name.IndexOf('.') != -1)
					{
					list_trees.Add(node);
					e.RemoveChild(node);
					}
				}

			string s_type = e.Name;

			string type = string.Empty;
			string ext = string.Empty;
			DataNetType.Split(s_type, ref type, ref ext);

			TableBasic t_new = (TableBasic)Store.GetTable(s_type).Clone(false);
			ModuleData.NewInternals(t_new);
			t_new["Extension"].MyData = ext;
			t_new.New();
			t_new.ParentTable = t_parent.MyName;
			t_new.ParentGuid = t_parent.MyGuid;
			t_new.XmlPull(e);
			Store.Insert(t_new, my_signature, this.ReasonInsert(
				t_parent.MyName, t_new.ParentTable, t_new.ParentGuid));

			int i_count = list_trees.Count;
			for (int i = 0; i < i_count; i++)
				{
				this.ImportElement(t_new, (XmlElement)list_trees[i], Store, my_signature);
				}

			return t_new;
			}

		/// <summary>
		/// Uses an empty packet, so the answer depends only on the contract type.
		/// </summary>
		bool CanAutoReinstate(string type)
			{
			Packet data_bank = new Packet();

			this.PlugInInvoke(type, data_bank, "CanAutoReinstate");

			bool b_auto = data_bank.GetBoolean("CanAutoReinstate");

			return b_auto;
			}
		/// <summary>
		/// Copies DataPacket and asks the plug-in for NewReinstate markup. Empty markup creates
		/// nothing and returns an empty string. Markup that cannot be parsed throws with the
		/// plug-in type in the message. Otherwise the markup is imported under t_parent with the
		/// signature left in MySignature, and the new row's guid is returned.
		/// </summary>
		public string NewReinstate(string the_type,
			Packet DataPacket, TableBasic t_parent, WebStore Store)
			{
			string s_new = string.Empty;

			Packet data_bank = new Packet();
			data_bank.MarkupIn("<Packet>" + DataPacket.MarkupOut(false) + 
				"</Packet>", "Packet");
			data_bank["MySignature"] = "Contract";
			this.PlugInInvoke(the_type, data_bank, "NewReinstate");
			string s_markup = data_bank.GetString("ImportMarkup");

			if (s_markup.Length > 0)
				{
				System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
				try
					{
					xml.LoadXml(s_markup);
					}
				catch (Exception e)
					{
					throw new Exception("Plug-In=\"" + the_type + 
						"\" Action=\"NewReinstate\" {Cannot parse markup {" + e.Message + "}}");
					}

				string t_signature = data_bank.GetString("MySignature");
				TableBasic t_new = this.ImportElement(t_parent, xml.DocumentElement, 
					Store, t_signature);
				s_new = t_new.MyGuid;
				}

			return s_new;
			}

		/// <summary>
		/// Loads BarcodeSystem and BarcodeList once. BarcodeList entries are separated by '|' and
		/// must each have exactly five comma-separated parts, passed in order to
		/// DataNetBarcodeField. For example, "a,b,c,d,e|f,g,h,i,j" gives two fields, while an entry
		/// with four parts throws.
		/// </summary>
		void LoadBarcode()
			{
			if (BarcodeSystem == null)
				{
				ResLoad res_load = new ResLoad();

				InitFile init_file = new InitFile();
				init_file.FileText(res_load.LoadString(
					RName + "|" + "Barcode.Init"));
				BarcodeSystem = init_file.GetString("BarcodeSystem");

				BarcodeList = new ArrayList();
				string s_list = init_file.GetString("BarcodeList");
				if (s_list.Length > 0)
					{
					string[] f_list = s_list.Split('|');
					foreach (string f_temp in f_list)
						{
						string[] f_field = f_temp.Split(',');
						if (f_field.Length == 5)
							{
							BarcodeList.Add(new DataNetBarcodeField(
								f_field[0], f_field[1], f_field[2], f_field[3], f_field[4]));
							}
						else
							{
							throw new Exception("Invalid \"BarcodeList\" field definition.");
							}
						}
					}
				}
			}
		/// <summary>
		/// Starts from CreditCardNumber's default codes and replaces them with CodeList split on
		/// '|' when CardType.Init provides one. Any failure while loading keeps the defaults.
		/// </summary>
		void LoadCardType()
			{
			if (CardTypeCodes == null)
				{
				CardTypeCodes = CreditCardNumber.GetTypeCodes();
				try
					{
					ResLoad res_load = new ResLoad();
					InitFile init_file = new InitFile();
					init_file.FileText(res_load.LoadString(
						RName + "|" + "CardType.Init"));
					string s_codes = init_file.GetString("CodeList");
					if (s_codes.Length > 0) CardTypeCodes = s_codes.Split('|');
					}
				catch
					{
					}
				}
			}

		/// <summary>
		/// Reads LocaleFormat from its init resource while the -1 marker is still set.
		/// </summary>
		void LoadLocaleFormat()
			{
			if (LocaleFormat == -1)
				{
				ResLoad res_load = new ResLoad();
				string r_name = "LocaleFormat.Init";
				InitFile init_file = new InitFile();
				init_file.FileText(res_load.LoadString(RName + "|" + r_name));
				LocaleFormat = init_file.GetInt32("LocaleFormat");
				}
			}

		/// <summary>
		/// Doubles single quotes for use inside a quoted filter literal, so "a'b" becomes "a''b";
		/// null becomes an empty string.
		/// </summary>
		static string SqlQuote(string value)
			{
			return value == null ? string.Empty : value.Replace("'", "''");
			}

		/// <summary>
		/// For example, ("Account", "Account", "g1") gives: Add to "Account" {Account=g1}.
		/// </summary>
		string ReasonInsert(string p_tag, string p_table, string p_guid)
			{
			string reason = "Add to \"" + p_tag + "\" {" + p_table + "=" + p_guid + "}";
			return reason;
			}
		string ReasonWrite()
			{
			string reason = "Update";
			return reason;
			}
		string ReasonDelete()
			{
			string reason = "Delete";
			return reason;
			}
		string ReasonUndelete()
			{
			string reason = "Undelete";
			return reason;
			}
		/// <summary>
		/// Only IsClosed is tested, so a contract that is not issued still passes.
		/// </summary>
		void ValidateIsOpen(Packet data_bank)
			{
			if (data_bank.GetBoolean("IsClosed") == true)
				{
				throw new Exception("The contract is not open.");
				}
			}
		void ValidateIsLapsed(Packet data_bank)
			{
			if (data_bank.GetBoolean("IsClosed") == false || 
				data_bank.GetInt64("ClosedCode") != 1L)
				{
				throw new Exception("The contract is not lapsed.");
				}
			}
		/// <summary>
		/// A payment equal to or above the amount due is accepted; only a Net below it throws.
		/// </summary>
		void ValidatePayment(Packet data_payment, decimal amount_due)
			{
			if (data_payment.GetDecimal("Net") < amount_due)
				{
				throw new Exception("Invalid payment amount.");
				}
			}
		void ValidateCanReinstate(Packet data_bank)
			{
			if (data_bank.GetBoolean("CanReinstate") == false)
				{
				throw new Exception("Cannot reinstate the contract.");
				}
			}
		/// <summary>
		/// Parse or pull failures, including empty markup, are ignored, and the table keeps
		/// whatever values were already set.
		/// </summary>
		void ImportMarkup(TableBasic t, string markup)
			{
			try
				{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(markup);
				XmlElement root = xml.DocumentElement;
				if (root != null) t.XmlPull(root);
				}
			catch
				{
				}
			}

		/// <summary>
		/// Joins the barcode system, the type "T", the row's TransIdentity and a width of 9 into
		/// TransNumber; it loads the barcode settings first if needed.
		/// </summary>
		void TransNumber(TableBasic t)
			{
			this.LoadBarcode();
			string s_system = this.BarcodeSystem;
			string s_type = "T";
			long id = t["TransIdentity"].GetInt64();
			string barcode = DataNetBarcode.Join(s_system, s_type, id, 9);
			t["TransNumber"].MyData = barcode;
			}
		/// <summary>
		/// The plug-in draws the document on a canvas passed as "TheCanvas". The canvas text is
		/// taken after ImageType is set and before Reset, and it is stored on the row marked as not
		/// signed.
		/// </summary>
		void TransDocument(TableBasic t, string the_type,
			Packet data_bank, string action)
			{
			Canvas t_canvas = new Canvas();
			data_bank["TheCanvas"] = t_canvas;
			this.PlugInInvoke(the_type, data_bank, action);
			t_canvas.ImageType = "JPEG";
			string s_markup = t_canvas.TextOut();
			t_canvas.Reset();
			
			t["IsSigned"].MyData = false;
			t["TheCanvas"].MyData = s_markup;
			}

		/// <summary>
		/// Records the payment in the reconciliation store, using CurrencyCode and Amount, or
		/// CodeIn and Amount from the DataExchange sub-packet when one is present. A non-empty
		/// result guid is then marked as revised.
		/// </summary>
		void ReconcileTrans(Packet data_bank, WebStore Store)
			{
			string c_code = data_bank.GetString("CurrencyCode");
			decimal t_amount = data_bank.GetDecimal("Amount");
			if (data_bank.TestValue("DataExchange") == true)
				{
				Packet data_exchange = data_bank.GetPacket("DataExchange");
				c_code = data_exchange.GetString("CodeIn");
				t_amount = data_exchange.GetDecimal("Amount");
				}
			long method = data_bank.GetInt64("Method");
			string t_cashier = data_bank.GetString("CashierTable");
			string g_cashier = data_bank.GetString("CashierGuid");
			string t_number = data_bank.GetString("TransNumber");
			string guid_recon = ReconcileUtil.Add(Store.GetUtilityStore(),
				c_code, t_amount, method, t_cashier, g_cashier,
				string.Empty, string.Empty, string.Empty, t_number);
			if (guid_recon.Length > 0) Store.UserRevised(guid_recon);
			}
		}
	}

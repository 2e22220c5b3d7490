/*
 * Shows a modal dialog that collects a payment card's type, number, expiry, name and security
 * code, plus a billing packet that is edited in a child dialog. The normal constructor fills the
 * type list. The number field's Enter, TextChanged and Leave handlers share the field's Tag as a
 * changed flag, and use it to pick the card type from the number. When the dialog closes with OK,
 * FormClosing runs the checks in a fixed order and cancels the close at the first failure. The
 * window layout is loaded in Load and saved only when a close goes ahead. DataCardholder is the
 * state passed to and back from the billing dialog.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Library;

namespace DataNetCommon
{
	/// <summary>
	/// Summary description for FormCreditCard.
	/// </summary>
	public class FormCreditCard : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
#region Windows
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button PushCancel;
        private System.Windows.Forms.Button PushOK;
        private Library.CtrlLangDocument LangDocument;
        private ComboBox DropCardType;
        public TextBox TextCardName;
        private Label LabelCardName;
        private Label LabelCardExpire;
        public TextBox TextCardNumber;
        private Label LabelCardNumber;
        private Label LabelCardType;
        public TextBox TextCardSecurity;
        private Label LabelCardSecurity;
        private Library.CtrlStringTable TableMess;
        private System.Windows.Forms.Button PushCardholder;
        private CtrlCCExpire CardExpire;

		// The InitializeComponent method was outside the region, but VS 2005 does not like that config
		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Creates and places every control and wires the number field's three events, the billing
		/// button, Load and FormClosing; the rest of the form relies on this wiring.
		/// </summary>
		private void InitializeComponent ()
		{
			this.PushCancel = new System.Windows.Forms.Button ();
			this.PushOK = new System.Windows.Forms.Button ();
			this.LangDocument = new Library.CtrlLangDocument ();
			this.DropCardType = new System.Windows.Forms.ComboBox ();
			this.TextCardName = new System.Windows.Forms.TextBox ();
			this.LabelCardName = new System.Windows.Forms.Label ();
			this.LabelCardExpire = new System.Windows.Forms.Label ();
			this.TextCardNumber = new System.Windows.Forms.TextBox ();
			this.LabelCardNumber = new System.Windows.Forms.Label ();
			this.LabelCardType = new System.Windows.Forms.Label ();
			this.TextCardSecurity = new System.Windows.Forms.TextBox ();
			this.LabelCardSecurity = new System.Windows.Forms.Label ();
			this.TableMess = new Library.CtrlStringTable ();
			this.PushCardholder = new System.Windows.Forms.Button ();
			this.CardExpire = new CtrlCCExpire ();
			this.SuspendLayout ();
			// 
			// PushCancel
			// 
			this.PushCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// Cancel sets DialogResult to Cancel and is the CancelButton, so Escape closes the
			// dialog, and FormClosing skips every check because the result is not OK.
			this.PushCancel.Location = new System.Drawing.Point (144,168);
			this.PushCancel.Name = "PushCancel";
			this.PushCancel.Size = new System.Drawing.Size (75,23);
			this.PushCancel.TabIndex = 12;
			this.PushCancel.Text = "Cancel";
			this.PushCancel.UseVisualStyleBackColor = true;
			// 
			// PushOK
			// 
			this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			// OK's DialogResult is the value FormClosing tests before it validates; as
			// AcceptButton it also answers the Enter key.
			this.PushOK.Location = new System.Drawing.Point (64,168);
			this.PushOK.Name = "PushOK";
			this.PushOK.Size = new System.Drawing.Size (75,23);
			this.PushOK.TabIndex = 11;
			this.PushOK.Text = "OK";
			this.PushOK.UseVisualStyleBackColor = true;
			// 
			// LangDocument
			// 
			this.LangDocument.Location = new System.Drawing.Point (224,176);
			this.LangDocument.Name = "LangDocument";
			this.LangDocument.Size = new System.Drawing.Size (52,16);
			this.LangDocument.TabIndex = 14;
			this.LangDocument.TabStop = false;
			// This hidden control holds the language document that every message box and the
			// billing dialog receive.
			this.LangDocument.Visible = false;
			// 
			// DropCardType
			// 
			this.DropCardType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// The DropDownList style set just above allows only listed items, so the CardType
			// getter returns a listed code or an empty string.
			this.DropCardType.FormattingEnabled = true;
			this.DropCardType.Location = new System.Drawing.Point (120,8);
			this.DropCardType.Name = "DropCardType";
			this.DropCardType.Size = new System.Drawing.Size (156,21);
			this.DropCardType.TabIndex = 1;
			// 
			// TextCardName
			// 
			this.TextCardName.Location = new System.Drawing.Point (120,80);
			this.TextCardName.MaxLength = 40;
			this.TextCardName.Name = "TextCardName";
			this.TextCardName.Size = new System.Drawing.Size (140,20);
			this.TextCardName.TabIndex = 7;
			// 
			// LabelCardName
			// 
			this.LabelCardName.Location = new System.Drawing.Point (8,84);
			this.LabelCardName.Name = "LabelCardName";
			this.LabelCardName.Size = new System.Drawing.Size (112,16);
			this.LabelCardName.TabIndex = 6;
			this.LabelCardName.Text = "Name on the Card";
			// 
			// LabelCardExpire
			// 
			this.LabelCardExpire.Location = new System.Drawing.Point (8,60);
			this.LabelCardExpire.Name = "LabelCardExpire";
			this.LabelCardExpire.Size = new System.Drawing.Size (112,16);
			this.LabelCardExpire.TabIndex = 4;
			this.LabelCardExpire.Text = "Card Expiration";
			// 
			// TextCardNumber
			// 
			this.TextCardNumber.Location = new System.Drawing.Point (120,32);
			this.TextCardNumber.MaxLength = 24;
			this.TextCardNumber.Name = "TextCardNumber";
			this.TextCardNumber.Size = new System.Drawing.Size (140,20);
			this.TextCardNumber.TabIndex = 3;
			// These three handlers together decide whether the number was edited during one visit
			// to the field.
			this.TextCardNumber.TextChanged += new System.EventHandler (this.TextCardNumber_TextChanged);
			this.TextCardNumber.Leave += new System.EventHandler (this.TextCardNumber_Leave);
			this.TextCardNumber.Enter += new System.EventHandler (this.TextCardNumber_Enter);
			// 
			// LabelCardNumber
			// 
			this.LabelCardNumber.Location = new System.Drawing.Point (8,36);
			this.LabelCardNumber.Name = "LabelCardNumber";
			this.LabelCardNumber.Size = new System.Drawing.Size (112,16);
			this.LabelCardNumber.TabIndex = 2;
			this.LabelCardNumber.Text = "Card Number";
			// 
			// LabelCardType
			// 
			this.LabelCardType.Location = new System.Drawing.Point (8,12);
			this.LabelCardType.Name = "LabelCardType";
			this.LabelCardType.Size = new System.Drawing.Size (112,16);
			this.LabelCardType.TabIndex = 0;
			this.LabelCardType.Text = "Card Type";
			// 
			// TextCardSecurity
			// 
			this.TextCardSecurity.Location = new System.Drawing.Point (120,104);
			// Caps input at four characters; CreditCardSecurity judges the content itself.
			this.TextCardSecurity.MaxLength = 4;
			this.TextCardSecurity.Name = "TextCardSecurity";
			this.TextCardSecurity.Size = new System.Drawing.Size (40,20);
			this.TextCardSecurity.TabIndex = 9;
			// 
			// LabelCardSecurity
			// 
			this.LabelCardSecurity.Location = new System.Drawing.Point (8,108);
			this.LabelCardSecurity.Name = "LabelCardSecurity";
			this.LabelCardSecurity.Size = new System.Drawing.Size (112,16);
			this.LabelCardSecurity.TabIndex = 8;
			this.LabelCardSecurity.Text = "Security Code";
			// 
			// TableMess
			// 
			this.TableMess.Location = new System.Drawing.Point (224,160);
			this.TableMess.Name = "TableMess";
			this.TableMess.Size = new System.Drawing.Size (52,16);
			this.TableMess.TabIndex = 13;
			// The message table; the test methods look up keys such as
			// ErrHeading and ErrCardNumber in it.
			this.TableMess.Table = new Library.StringTable ("<StringTable><ErrCardholder Text=\"Enter the billing name and address.\" /><ErrCardName Text=\"Enter the name on the card.\" /><ErrCardNumber Text=\"Enter the card number.\" /><ErrCardSecurity Text=\"Enter the security code.\" /><ErrHeading Text=\"Error\" /><ErrNumberFormat Text=\"The card number may hold only digits, spaces and dashes.\" /><ErrNumberValid Text=\"The card number is not valid for this card type.\" /><ErrSecurityFormat Text=\"The security code may hold only digits.\" /><ErrSecurityValid Text=\"The security code is not valid for this card type.\" /></StringTable>");
			this.TableMess.TabStop = false;
			this.TableMess.Visible = false;
			// 
			// PushCardholder
			// 
			this.PushCardholder.Location = new System.Drawing.Point (8,132);
			this.PushCardholder.Name = "PushCardholder";
			this.PushCardholder.Size = new System.Drawing.Size (75,23);
			this.PushCardholder.TabIndex = 10;
			this.PushCardholder.Text = "Billing";
			this.PushCardholder.UseVisualStyleBackColor = true;
			this.PushCardholder.Click += new System.EventHandler (this.PushCardholder_Click);
			// 
			// CardExpire
			// 
			this.CardExpire.AllowNull = false;
			this.CardExpire.Location = new System.Drawing.Point (120,56);
			this.CardExpire.Mute = false;
			this.CardExpire.Name = "CardExpire";
			this.CardExpire.NullValue = false;
			this.CardExpire.Size = new System.Drawing.Size (80,21);
			this.CardExpire.TabIndex = 5;
			this.CardExpire.TabStop = false;
			this.CardExpire.Value = new System.DateTime (2010,12,31,0,0,0,0);
			// 
			// FormCreditCard
			// 
			this.AcceptButton = this.PushOK;
			// With automatic scaling off, the only scaling is the Sizer call in Load, driven by
			// FontScale.
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.PushCancel;
			this.ClientSize = new System.Drawing.Size (282,196);
			// With no control box there is no title-bar close button, so the user normally leaves
			// through OK or Cancel.
			this.ControlBox = false;
			this.Controls.Add (this.CardExpire);
			this.Controls.Add (this.PushCardholder);
			this.Controls.Add (this.TableMess);
			this.Controls.Add (this.TextCardSecurity);
			this.Controls.Add (this.LabelCardSecurity);
			this.Controls.Add (this.DropCardType);
			this.Controls.Add (this.TextCardName);
			this.Controls.Add (this.LabelCardName);
			this.Controls.Add (this.LabelCardExpire);
			this.Controls.Add (this.TextCardNumber);
			this.Controls.Add (this.LabelCardNumber);
			this.Controls.Add (this.LabelCardType);
			this.Controls.Add (this.LangDocument);
			this.Controls.Add (this.PushCancel);
			this.Controls.Add (this.PushOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCreditCard";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			// Manual start position keeps the location that Init.FormLoad restores instead of
			// letting Windows place the form.
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Credit Card";
			this.Load += new System.EventHandler (this.FormCreditCard_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler (this.FormCreditCard_FormClosing);
			this.ResumeLayout (false);
			this.PerformLayout ();

		}
#endregion

		//
		// The constructor for the saved form.
		//
		public FormCreditCard (XmlElement e)
		{
			// Builds the form from a saved XmlElement by handing it to LangManager.PushControl;
			// unlike the normal constructor it sets no Init, Sizer or type list.
			InitializeComponent ();
			LangDocument.Add (new Type[] { typeof(Library.FormMessageBox),
                                           typeof(FormCardholder) });
			Library.LangManager.PushControl (e, this);
		}

		//
		// The normal constructor.
		//
		public FormCreditCard (float font_scale, int locale_form, StateList the_states, ArrayList the_types)
		{
			InitializeComponent ();
			LangDocument.Add (new Type[] { typeof(Library.FormMessageBox),
                                           typeof(FormCardholder) });
			// The same key is used by FileLoad in Load and FileSave in FormClosing, so the layout
			// is read back from where it was stored.
			IName = "FormCreditCard.Init";
			Init = new InitFile ();
			TheSizer = new Sizer (this);
			FontScale = font_scale;
			LocaleForm = locale_form;
			TheStates = the_states;
			// Must follow InitializeComponent because it fills DropCardType. The list starts
			// empty, so the CardType it reads is an empty string; after filling, no code matches
			// it and the setter falls back to index 0.
			FillCardType (the_types);
			// Starts as an empty packet; only an OK from the billing dialog replaces it.
			DataCardholder = new Packet ();
		}

		private string IName;
		public InitFile Init;
		private Sizer TheSizer;
		private float FontScale;
		private int LocaleForm;
		private StateList TheStates;

		//
		// Read Only
		//

		private bool read_only;

		/// <summary>
		/// Disables every input and OK but leaves Billing and Cancel enabled, so the billing data
		/// can still be viewed and the dialog can still be closed.
		/// </summary>
		public bool ReadOnly {
			set {
				read_only = value;
				DropCardType.Enabled = ! read_only;
				TextCardNumber.Enabled = ! read_only;
				CardExpire.Enabled = ! read_only;
				TextCardName.Enabled = ! read_only;
				TextCardSecurity.Enabled = ! read_only;
				PushOK.Enabled = ! read_only;
			}
			get {
				return read_only;
			}
		}

		//
		// Card Type
		//

		public string CardType {
			// Matches type_code case-insensitively. Example: "visa" against items [MC, VISA]
			// selects index 1. An unknown code such as "XX" selects index 0, and an empty list
			// sets -1, which clears the selection.
			set {
				string card_type = value;
				int selected_index = - 1;
				int count = DropCardType.Items.Count;
				if (count > 0) {
					selected_index = 0;
					for (int index = 0; index < count; ++ index) {
						if (string.Compare (card_type, ((CreditCardType)DropCardType.Items[index]).type_code, true) == 0) {
							selected_index = index;
							break;
						}
					}
				}
				DropCardType.SelectedIndex = selected_index;
			}
			// Returns an empty string when nothing is selected, which happens only when the list
			// is empty.
			get {
				string card_type = string.Empty;
				if (DropCardType.SelectedItem != null) {
					card_type = ((CreditCardType)DropCardType.SelectedItem).type_code;
				}
				return card_type;
			}
		}

		//
		// Card Expire Date
		//

		public DateTime DateExpire {
			// Passes the date straight to and from the expiry control, with no range check here.
			set {
				CardExpire.Value = value;
			}
			get {
				return CardExpire.Value;
			}
		}

		//
		// The Default Menu
		//

		public Packet DataCardholder;

		/// <summary>
		/// Set by the caller. SubDefaultMenu forwards the billing dialog's menu requests to it, so
		/// it must be assigned before that dialog uses its menu, because invoking a null delegate
		/// throws.
		/// </summary>
		public DataNetModule.CallbackDefaultMenu DefaultMenu;

		private void SubDefaultMenu (TextBox Input, string Type)
		{
			DefaultMenu (Input, Type);
			return ;
		}

		//
		// Form Event Methods
		//

		private void FormCreditCard_Load (object sender, EventArgs e)
		{
			// Scaling comes first and the saved layout is loaded afterwards, so whatever FormLoad
			// restores is applied last.
			TheSizer.Update (FontScale);
			TheSizer.FormSize (FontScale);
			Init.FileLoad (IName);
			Init.FormLoad (this);
			return ;
		}

		private void FormCreditCard_FormClosing (object Sender, FormClosingEventArgs e)
		{
			// Only an OK close is validated. Each branch shows at most one message, focuses the
			// offending field and cancels the close, and later checks do not run until the earlier
			// ones pass.
			if (DialogResult == DialogResult.OK) {
				if (TestCardNumber ()) {
					TextCardNumber.Focus ();
					e.Cancel = true;
				}
				else if (TextCardName.Text.Trim ().Length == 0) {
					string Heading = TableMess.Table["ErrHeading"];
					string Message = TableMess.Table["ErrCardName"];
				    MyMessageBox.Show (this, Message, Heading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, FontScale, LangDocument.Document.DocumentElement);
					TextCardName.Focus ();
					e.Cancel = true;
				}
				else if (TestCardSecurity ()) {
					TextCardSecurity.Focus ();
					e.Cancel = true;
				}
				else if (TestCardholder ()) {
					// Opens the billing dialog at once so the user can complete the cardholder
					// data; the close stays cancelled whatever that dialog returns.
					PushCardholder.PerformClick ();
					e.Cancel = true;
				}
			}
			// Saves the layout on every close that goes ahead, Cancel included, but not on one
			// that a failed check has cancelled.
			if (! e.Cancel) {
				Init.FormSave (this);
				Init.FileSave (IName);
			}
			return ;
		}

		//
		// Card Methods
		//

		private void TextCardNumber_Enter (object sender, EventArgs e)
		{
			// Leave is the flag for text change.
			TextCardNumber.Tag = false;
			// Resetting the flag on entry means a visit without typing leaves the number untouched
			// on Leave.
			return ;
		}

		private void TextCardNumber_TextChanged (object sender, EventArgs e)
		{
			// Leave is the flag for text change
			TextCardNumber.Tag = true;
			// Any edit, including the reformatting done in Leave, sets the flag; the next Enter
			// clears it again.
			return ;
		}

		private void TextCardNumber_Leave (object Sender, EventArgs e)
		{
			// The is-bool test guards against Tag being null, which it is before the field is
			// first entered.
			if (TextCardNumber.Tag is bool && (bool)TextCardNumber.Tag) {
				string number = TextCardNumber.Text;
				// An empty result means no type was recognised, and then nothing changes.
				string card_type = CreditCardNumber.AutoType (number);
				if (card_type.Length > 0) {
					// See if this type is choice here.
					bool found = false;
					int count = DropCardType.Items.Count;
					for (int index = 0; index < count; ++ index) {
						if (string.Compare (card_type, ((CreditCardType)DropCardType.Items[index]).type_code, true) == 0) {
							found = true;
							break;
						}
					}
					// A detected type that is not in the dropdown leaves both the selection and
					// the number as typed; only a listed type is selected and the number is
					// rewritten by Expand for that type.
					if (found) {
						CardType = card_type;
						TextCardNumber.Text = CreditCardNumber.Expand (number, card_type);
					}
				}
			}
			return ;
		}

		// Billing Information Push Method

		private void PushCardholder_Click (object sender, EventArgs e)
		{
			// The child dialog gets the same font scale, locale and state list so it matches this
			// form.
			FormCardholder Form = new FormCardholder (FontScale, LocaleForm, TheStates);
			LangManager.PullControl (LangDocument.Document.DocumentElement, Form);
			// Links the child's settings to this form's Init object.
			Form.Init.Parent = Init;
			Form.DefaultMenu += SubDefaultMenu;
			// The child edits DataCardholder; its packet is taken back only on OK, so on Cancel
			// this field keeps the reference it had.
			Form.DataCardholder = DataCardholder;
			if (ReadOnly) {
				Form.ReadOnly = true;
			}
			if (Form.ShowDialog (this) == DialogResult.OK) {
				DataCardholder = Form.DataCardholder;
			}
			Form.Dispose ();
			return ;
		}

		// Fill with Card Type

		private void FillCardType (ArrayList the_types)
		{
			// Keeps the current selection across a refill; the setter at the end puts it back if
			// that code is still listed, or falls back to the first item.
			string card_type = CardType;
			DropCardType.Items.Clear ();
			// The library's default codes are used only when the_types is empty. A non-empty list
			// replaces them and must hold strings, because of the cast below, and the_types itself
			// must not be null.
			string[] type_codes = CreditCardNumber.GetTypeCodes ();
			int type_count = the_types.Count;
			if (type_count > 0) {
				type_codes = new string[type_count];
				for (int index = 0; index < type_count; ++ index) {
					type_codes[index] = (string)the_types[index];
				}
			}
			for (int index = 0; index < type_codes.Length; ++ index) {
				string type_code = type_codes[index];
				// Each item pairs a code with its display name from CreditCardNumber; CardType
				// compares against the code.
				string type_name = CreditCardNumber.GetTypeName (type_code);
				DropCardType.Items.Add (new CreditCardType (type_code, type_name));
			}
			CardType = card_type;
			return ;
		}

		//
		// Test Values
		//

		private bool TestCardNumber ()
		{
			// Returns true on an error, not on success, and shows exactly one message for the
			// first failing check: empty, unparseable, then invalid for the selected type.
			bool error = false;
			string number = TextCardNumber.Text.Trim ();
			if (number.Length == 0) {
				string Heading = TableMess.Table["ErrHeading"];
				string Message = TableMess.Table["ErrCardNumber"];
			    MyMessageBox.Show (this, Message, Heading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, FontScale, LangDocument.Document.DocumentElement);
				error = true;
			}
			else if (! CreditCardNumber.CanParse (number)) {
				string Heading = TableMess.Table["ErrHeading"];
				string Message = TableMess.Table["ErrNumberFormat"];
			    MyMessageBox.Show (this, Message, Heading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, FontScale, LangDocument.Document.DocumentElement);
				error = true;
			}
			else {
				// Validity depends on the selected type, so a type changed by hand after the
				// number was typed is checked against that new type.
				string card_type = CardType;
				if (! CreditCardNumber.IsValid (number, card_type)) {
					string Heading = TableMess.Table["ErrHeading"];
					string Message = TableMess.Table["ErrNumberValid"];
				    MyMessageBox.Show (this, Message, Heading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, FontScale, LangDocument.Document.DocumentElement);
					error = true;
				}
			}
			return error;
		}

		private bool TestCardSecurity ()
		{
			// Uses the same true-on-error order as TestCardNumber: empty, unparseable, then
			// invalid for the selected card type.
			bool error = false;
			string number = TextCardSecurity.Text.Trim ();
			if (number.Length == 0) {
				string Heading = TableMess.Table["ErrHeading"];
				string Message = TableMess.Table["ErrCardSecurity"];
			    MyMessageBox.Show (this, Message, Heading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, FontScale, LangDocument.Document.DocumentElement);
				error = true;
			}
			else if (! CreditCardSecurity.CanParse (number)) {
				string Heading = TableMess.Table["ErrHeading"];
				string Message = TableMess.Table["ErrSecurityFormat"];
			    MyMessageBox.Show (this, Message, Heading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, FontScale, LangDocument.Document.DocumentElement);
				error = true;
			}
			else {
				string card_type = CardType;
				if (! CreditCardSecurity.IsValid (number, card_type)) {
					string Heading = TableMess.Table["ErrHeading"];
					string Message = TableMess.Table["ErrSecurityValid"];
				    MyMessageBox.Show (this, Message, Heading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, FontScale, LangDocument.Document.DocumentElement);
					error = true;
				}
			}
			return error;
		}

		private bool TestCardholder ()
		{
			// FormCardholder.TestPacket follows the same true-on-error convention, and a failure
			// here makes FormClosing reopen the billing dialog.
			bool error = false;
			if (FormCardholder.TestPacket (DataCardholder)) {
				string Heading = TableMess.Table["ErrHeading"];
				string Message = TableMess.Table["ErrCardholder"];
			    MyMessageBox.Show (this, Message, Heading, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, FontScale, LangDocument.Document.DocumentElement);
				error = true;
			}
			return error;
		}
	}
}

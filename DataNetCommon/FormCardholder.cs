/*
 * Shows a modal dialog that gathers a cardholder's name, address, phone, e-mail and notification
 * flags, and converts between its controls and a Packet. The second constructor rearranges the
 * state, country and zip panels into one of three layouts chosen by locale_form. The
 * DataCardholder setter fills the controls, and both the setter and leaving the country box call
 * ResolveState, so the state list is usable only when the country is blank or the USA. When the
 * dialog closes with OK, the getter builds a packet through MakePacket, and TestName and
 * TestAddress decide whether the close is cancelled. Window settings are saved through Init
 * whenever the close goes through.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Library;

namespace DataNetCommon
{
	/// <summary>
	/// Form to get name and address information.
	/// </summary>
	public class FormCardholder : Form
	{
		private System.ComponentModel.IContainer components = null;
		private Button PushCancel;
		private Button PushOK;
		private Label LabelName;
		public TextBox TextPhone;
		private Label LabelPhone;
		public TextBox TextEMail;
		private Label LabelEMail;
		public CheckBox CheckNotifyEMail;
		public CheckBox CheckNotifyPhone;
		public CheckBox CheckNotifyLetter;
		private Panel PanelCountry;
		private Label MenuCountry;
		public TextBox TextCountry;
		private Label LabelCountry;
		private Panel PanelState;
		private Label TextStateName;
		private ComboBox DropStateCode;
		private Label LabelState;
		public TextBox TextAddress2;
		private Label MenuCity;
		public TextBox TextCity;
		private Label LabelCity;
		public TextBox TextAddress;
		private Label LabelAddress;
		private CtrlStringTable TableMess;
		private CtrlLangDocument LangDocument;
		private Panel PanelZip;
		private Label MenuZip;
		public TextBox TextZip;
		private Label LabelZip;
		public TextBox TextLast;
		private Label LabelLast;
		public TextBox TextMiddle;
		private Label LabelMiddle;
		public TextBox TextFirst;
		private Label LabelFirst;

		/// <summary>
		/// Store name passed to both Init.FileLoad on Load and Init.FileSave on closing, so loading
		/// and saving use the same entry.
		/// </summary>
		private string IName;
		public InitFile Init;
		/// <summary>
		/// Scales the form by FontScale on Load; panels moved in the constructor are passed to
		/// Reset after each move.
		/// </summary>
		private Sizer TheSizer;
		private float FontScale;
		private int LocaleForm;
		private StateList TheStates;
		/// <summary>
		/// One hint shared by the three menu labels; its popup is turned off first thing on
		/// closing.
		/// </summary>
		private GlyphHint h_menu;
		private bool read_only;
		/// <summary>
		/// Invoked directly by the three menu click handlers with the target text box and a key
		/// such as "AddressCity", so it must be assigned before any menu label can be clicked.
		/// </summary>
		public DataNetModule.CallbackDefaultMenu DefaultMenu;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.PushCancel = new System.Windows.Forms.Button();
			this.PushOK = new System.Windows.Forms.Button();
			this.LabelName = new System.Windows.Forms.Label();
			this.TextPhone = new System.Windows.Forms.TextBox();
			this.LabelPhone = new System.Windows.Forms.Label();
			this.TextEMail = new System.Windows.Forms.TextBox();
			this.LabelEMail = new System.Windows.Forms.Label();
			this.CheckNotifyEMail = new System.Windows.Forms.CheckBox();
			this.CheckNotifyPhone = new System.Windows.Forms.CheckBox();
			this.CheckNotifyLetter = new System.Windows.Forms.CheckBox();
			this.PanelCountry = new System.Windows.Forms.Panel();
			this.MenuCountry = new System.Windows.Forms.Label();
			this.TextCountry = new System.Windows.Forms.TextBox();
			this.LabelCountry = new System.Windows.Forms.Label();
			this.PanelState = new System.Windows.Forms.Panel();
			this.TextStateName = new System.Windows.Forms.Label();
			this.DropStateCode = new System.Windows.Forms.ComboBox();
			this.LabelState = new System.Windows.Forms.Label();
			this.TextAddress2 = new System.Windows.Forms.TextBox();
			this.MenuCity = new System.Windows.Forms.Label();
			this.TextCity = new System.Windows.Forms.TextBox();
			this.LabelCity = new System.Windows.Forms.Label();
			this.TextAddress = new System.Windows.Forms.TextBox();
			this.LabelAddress = new System.Windows.Forms.Label();
			this.TableMess = new Library.CtrlStringTable();
			this.LangDocument = new Library.CtrlLangDocument();
			this.PanelZip = new System.Windows.Forms.Panel();
			this.MenuZip = new System.Windows.Forms.Label();
			this.TextZip = new System.Windows.Forms.TextBox();
			this.LabelZip = new System.Windows.Forms.Label();
			this.TextLast = new System.Windows.Forms.TextBox();
			this.LabelLast = new System.Windows.Forms.Label();
			this.TextMiddle = new System.Windows.Forms.TextBox();
			this.LabelMiddle = new System.Windows.Forms.Label();
			this.TextFirst = new System.Windows.Forms.TextBox();
			this.LabelFirst = new System.Windows.Forms.Label();
			this.PanelCountry.SuspendLayout();
			this.PanelState.SuspendLayout();
			this.PanelZip.SuspendLayout();
			this.SuspendLayout();
			//
			// PushCancel
			//
			this.PushCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.PushCancel.Location = new System.Drawing.Point(216, 316);
			this.PushCancel.Name = "PushCancel";
			this.PushCancel.Size = new System.Drawing.Size(75, 23);
			this.PushCancel.TabIndex = 25;
			this.PushCancel.Text = "Cancel";
			this.PushCancel.UseVisualStyleBackColor = true;
			//
			// PushOK
			//
			this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.PushOK.Location = new System.Drawing.Point(136, 316);
			this.PushOK.Name = "PushOK";
			this.PushOK.Size = new System.Drawing.Size(75, 23);
			this.PushOK.TabIndex = 24;
			this.PushOK.Text = "OK";
			this.PushOK.UseVisualStyleBackColor = true;
			//
			// LabelName
			//
			this.LabelName.Location = new System.Drawing.Point(8, 28);
			this.LabelName.Name = "LabelName";
			this.LabelName.Size = new System.Drawing.Size(88, 16);
			this.LabelName.TabIndex = 0;
			this.LabelName.Text = "Name";
			//
			// TextPhone
			//
			this.TextPhone.Location = new System.Drawing.Point(96, 192);
			this.TextPhone.Name = "TextPhone";
			this.TextPhone.Size = new System.Drawing.Size(240, 20);
			this.TextPhone.TabIndex = 18;
			//
			// LabelPhone
			//
			this.LabelPhone.Location = new System.Drawing.Point(8, 196);
			this.LabelPhone.Name = "LabelPhone";
			this.LabelPhone.Size = new System.Drawing.Size(88, 16);
			this.LabelPhone.TabIndex = 17;
			this.LabelPhone.Text = "Phone";
			//
			// TextEMail
			//
			this.TextEMail.Location = new System.Drawing.Point(96, 216);
			this.TextEMail.Name = "TextEMail";
			this.TextEMail.Size = new System.Drawing.Size(240, 20);
			this.TextEMail.TabIndex = 20;
			//
			// LabelEMail
			//
			this.LabelEMail.Location = new System.Drawing.Point(8, 220);
			this.LabelEMail.Name = "LabelEMail";
			this.LabelEMail.Size = new System.Drawing.Size(88, 16);
			this.LabelEMail.TabIndex = 19;
			this.LabelEMail.Text = "E-Mail";
			//
			// CheckNotifyEMail
			//
			this.CheckNotifyEMail.Location = new System.Drawing.Point(24, 288);
			this.CheckNotifyEMail.Name = "CheckNotifyEMail";
			this.CheckNotifyEMail.Size = new System.Drawing.Size(128, 20);
			this.CheckNotifyEMail.TabIndex = 23;
			this.CheckNotifyEMail.Text = "Notify via e-mail";
			this.CheckNotifyEMail.UseVisualStyleBackColor = true;
			//
			// CheckNotifyPhone
			//
			this.CheckNotifyPhone.Location = new System.Drawing.Point(24, 268);
			this.CheckNotifyPhone.Name = "CheckNotifyPhone";
			this.CheckNotifyPhone.Size = new System.Drawing.Size(128, 20);
			this.CheckNotifyPhone.TabIndex = 22;
			this.CheckNotifyPhone.Text = "Notify via phone";
			this.CheckNotifyPhone.UseVisualStyleBackColor = true;
			//
			// CheckNotifyLetter
			//
			this.CheckNotifyLetter.Location = new System.Drawing.Point(24, 248);
			this.CheckNotifyLetter.Name = "CheckNotifyLetter";
			this.CheckNotifyLetter.Size = new System.Drawing.Size(128, 20);
			this.CheckNotifyLetter.TabIndex = 21;
			this.CheckNotifyLetter.Text = "Notify via letter";
			this.CheckNotifyLetter.UseVisualStyleBackColor = true;
			//
			// PanelCountry
			//
			this.PanelCountry.Controls.Add(this.MenuCountry);
			this.PanelCountry.Controls.Add(this.TextCountry);
			this.PanelCountry.Controls.Add(this.LabelCountry);
			this.PanelCountry.Location = new System.Drawing.Point(8, 144);
			this.PanelCountry.Name = "PanelCountry";
			this.PanelCountry.Size = new System.Drawing.Size(248, 24);
			this.PanelCountry.TabIndex = 15;
			//
			// MenuCountry
			//
			this.MenuCountry.Cursor = System.Windows.Forms.Cursors.Hand;
			this.MenuCountry.Location = new System.Drawing.Point(188, 0);
			this.MenuCountry.Name = "MenuCountry";
			this.MenuCountry.Size = new System.Drawing.Size(12, 20);
			this.MenuCountry.TabIndex = 2;
			this.MenuCountry.Click += new System.EventHandler(this.MenuCountry_Click);
			//
			// TextCountry
			//
			this.TextCountry.Location = new System.Drawing.Point(88, 0);
			this.TextCountry.MaxLength = 30;
			this.TextCountry.Name = "TextCountry";
			this.TextCountry.Size = new System.Drawing.Size(100, 20);
			this.TextCountry.TabIndex = 1;
			this.TextCountry.Leave += new System.EventHandler(this.TextCountry_Leave);
			//
			// LabelCountry
			//
			this.LabelCountry.Location = new System.Drawing.Point(0, 4);
			this.LabelCountry.Name = "LabelCountry";
			this.LabelCountry.Size = new System.Drawing.Size(88, 16);
			this.LabelCountry.TabIndex = 0;
			this.LabelCountry.Text = "Country";
			//
			// PanelState
			//
			this.PanelState.Controls.Add(this.TextStateName);
			this.PanelState.Controls.Add(this.DropStateCode);
			this.PanelState.Controls.Add(this.LabelState);
			this.PanelState.Location = new System.Drawing.Point(8, 120);
			this.PanelState.Name = "PanelState";
			this.PanelState.Size = new System.Drawing.Size(248, 24);
			this.PanelState.TabIndex = 14;
			//
			// TextStateName
			//
			this.TextStateName.ForeColor = System.Drawing.SystemColors.GrayText;
			this.TextStateName.Location = new System.Drawing.Point(136, 4);
			this.TextStateName.Name = "TextStateName";
			this.TextStateName.Size = new System.Drawing.Size(112, 16);
			this.TextStateName.TabIndex = 2;
			//
			// DropStateCode
			//
			this.DropStateCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DropStateCode.Location = new System.Drawing.Point(88, 0);
			this.DropStateCode.Name = "DropStateCode";
			this.DropStateCode.Size = new System.Drawing.Size(44, 21);
			this.DropStateCode.TabIndex = 1;
			this.DropStateCode.SelectedIndexChanged += new System.EventHandler(this.DropStateCode_SelectedIndexChanged);
			//
			// LabelState
			//
			this.LabelState.Location = new System.Drawing.Point(0, 4);
			this.LabelState.Name = "LabelState";
			this.LabelState.Size = new System.Drawing.Size(88, 16);
			this.LabelState.TabIndex = 0;
			this.LabelState.Text = "State";
			//
			// TextAddress2
			//
			this.TextAddress2.Location = new System.Drawing.Point(96, 72);
			this.TextAddress2.MaxLength = 40;
			this.TextAddress2.Name = "TextAddress2";
			this.TextAddress2.Size = new System.Drawing.Size(320, 20);
			this.TextAddress2.TabIndex = 10;
			//
			// MenuCity
			//
			this.MenuCity.Cursor = System.Windows.Forms.Cursors.Hand;
			this.MenuCity.Location = new System.Drawing.Point(196, 96);
			this.MenuCity.Name = "MenuCity";
			this.MenuCity.Size = new System.Drawing.Size(12, 20);
			this.MenuCity.TabIndex = 13;
			this.MenuCity.Click += new System.EventHandler(this.MenuCity_Click);
			//
			// TextCity
			//
			this.TextCity.Location = new System.Drawing.Point(96, 96);
			this.TextCity.MaxLength = 30;
			this.TextCity.Name = "TextCity";
			this.TextCity.Size = new System.Drawing.Size(100, 20);
			this.TextCity.TabIndex = 12;
			//
			// LabelCity
			//
			this.LabelCity.Location = new System.Drawing.Point(8, 100);
			this.LabelCity.Name = "LabelCity";
			this.LabelCity.Size = new System.Drawing.Size(88, 16);
			this.LabelCity.TabIndex = 11;
			this.LabelCity.Text = "City";
			//
			// TextAddress
			//
			this.TextAddress.Location = new System.Drawing.Point(96, 48);
			this.TextAddress.MaxLength = 40;
			this.TextAddress.Name = "TextAddress";
			this.TextAddress.Size = new System.Drawing.Size(320, 20);
			this.TextAddress.TabIndex = 8;
			//
			// LabelAddress
			//
			this.LabelAddress.Location = new System.Drawing.Point(8, 52);
			this.LabelAddress.Name = "LabelAddress";
			this.LabelAddress.Size = new System.Drawing.Size(88, 16);
			this.LabelAddress.TabIndex = 7;
			this.LabelAddress.Text = "Address";
			//
			// TableMess
			//
			this.TableMess.Location = new System.Drawing.Point(368, 308);
			this.TableMess.Name = "TableMess";
			this.TableMess.Size = new System.Drawing.Size(52, 16);
			this.TableMess.TabIndex = 26;
			this.TableMess.Table = new Library.StringTable("<StringTable><ErrAddress Text=\"Enter the address.\" /><ErrHeading Text=\"Error\" /><ErrName Text=\"Enter the name.\" /><HintMenu Text=\"Commonly used values\" /></StringTable>");
			this.TableMess.TabStop = false;
			this.TableMess.Visible = false;
			//
			// LangDocument
			//
			this.LangDocument.Location = new System.Drawing.Point(368, 324);
			this.LangDocument.Name = "LangDocument";
			this.LangDocument.Size = new System.Drawing.Size(52, 16);
			this.LangDocument.TabIndex = 27;
			this.LangDocument.TabStop = false;
			this.LangDocument.Visible = false;
			//
			// PanelZip
			//
			this.PanelZip.Controls.Add(this.MenuZip);
			this.PanelZip.Controls.Add(this.TextZip);
			this.PanelZip.Controls.Add(this.LabelZip);
			this.PanelZip.Location = new System.Drawing.Point(8, 168);
			this.PanelZip.Name = "PanelZip";
			this.PanelZip.Size = new System.Drawing.Size(248, 24);
			this.PanelZip.TabIndex = 16;
			//
			// MenuZip
			//
			this.MenuZip.Cursor = System.Windows.Forms.Cursors.Hand;
			this.MenuZip.Location = new System.Drawing.Point(188, 0);
			this.MenuZip.Name = "MenuZip";
			this.MenuZip.Size = new System.Drawing.Size(12, 20);
			this.MenuZip.TabIndex = 2;
			this.MenuZip.Click += new System.EventHandler(this.MenuZip_Click);
			//
			// TextZip
			//
			this.TextZip.Location = new System.Drawing.Point(88, 0);
			this.TextZip.MaxLength = 10;
			this.TextZip.Name = "TextZip";
			this.TextZip.Size = new System.Drawing.Size(100, 20);
			this.TextZip.TabIndex = 1;
			//
			// LabelZip
			//
			this.LabelZip.Location = new System.Drawing.Point(0, 4);
			this.LabelZip.Name = "LabelZip";
			this.LabelZip.Size = new System.Drawing.Size(88, 16);
			this.LabelZip.TabIndex = 0;
			this.LabelZip.Text = "Zip";
			//
			// TextLast
			//
			this.TextLast.Location = new System.Drawing.Point(312, 24);
			this.TextLast.MaxLength = 30;
			this.TextLast.Name = "TextLast";
			this.TextLast.Size = new System.Drawing.Size(104, 20);
			this.TextLast.TabIndex = 6;
			//
			// LabelLast
			//
			this.LabelLast.Location = new System.Drawing.Point(312, 8);
			this.LabelLast.Name = "LabelLast";
			this.LabelLast.Size = new System.Drawing.Size(88, 16);
			this.LabelLast.TabIndex = 5;
			this.LabelLast.Text = "Last";
			//
			// TextMiddle
			//
			this.TextMiddle.Location = new System.Drawing.Point(204, 24);
			this.TextMiddle.MaxLength = 30;
			this.TextMiddle.Name = "TextMiddle";
			this.TextMiddle.Size = new System.Drawing.Size(104, 20);
			this.TextMiddle.TabIndex = 4;
			//
			// LabelMiddle
			//
			this.LabelMiddle.Location = new System.Drawing.Point(204, 8);
			this.LabelMiddle.Name = "LabelMiddle";
			this.LabelMiddle.Size = new System.Drawing.Size(88, 16);
			this.LabelMiddle.TabIndex = 3;
			this.LabelMiddle.Text = "Middle";
			//
			// TextFirst
			//
			this.TextFirst.Location = new System.Drawing.Point(96, 24);
			this.TextFirst.MaxLength = 30;
			this.TextFirst.Name = "TextFirst";
			this.TextFirst.Size = new System.Drawing.Size(104, 20);
			this.TextFirst.TabIndex = 2;
			//
			// LabelFirst
			//
			this.LabelFirst.Location = new System.Drawing.Point(96, 8);
			this.LabelFirst.Name = "LabelFirst";
			this.LabelFirst.Size = new System.Drawing.Size(88, 16);
			this.LabelFirst.TabIndex = 1;
			this.LabelFirst.Text = "First";
			//
			// FormCardholder
			//
			this.AcceptButton = this.PushOK;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.PushCancel;
			this.ClientSize = new System.Drawing.Size(426, 344);
			this.ControlBox = false;
			this.Controls.Add(this.TextLast);
			this.Controls.Add(this.LabelLast);
			this.Controls.Add(this.TextMiddle);
			this.Controls.Add(this.LabelMiddle);
			this.Controls.Add(this.TextFirst);
			this.Controls.Add(this.LabelFirst);
			this.Controls.Add(this.PanelZip);
			this.Controls.Add(this.LangDocument);
			this.Controls.Add(this.TableMess);
			this.Controls.Add(this.PanelCountry);
			this.Controls.Add(this.PanelState);
			this.Controls.Add(this.TextAddress2);
			this.Controls.Add(this.MenuCity);
			this.Controls.Add(this.TextCity);
			this.Controls.Add(this.LabelCity);
			this.Controls.Add(this.TextAddress);
			this.Controls.Add(this.LabelAddress);
			this.Controls.Add(this.CheckNotifyEMail);
			this.Controls.Add(this.CheckNotifyPhone);
			this.Controls.Add(this.CheckNotifyLetter);
			this.Controls.Add(this.TextEMail);
			this.Controls.Add(this.LabelEMail);
			this.Controls.Add(this.TextPhone);
			this.Controls.Add(this.LabelPhone);
			this.Controls.Add(this.LabelName);
			this.Controls.Add(this.PushCancel);
			this.Controls.Add(this.PushOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCardholder";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Billing Information";
			this.Load += new System.EventHandler(this.FormCardholder_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCardholder_FormClosing);
			this.PanelCountry.ResumeLayout(false);
			this.PanelCountry.PerformLayout();
			this.PanelState.ResumeLayout(false);
			this.PanelZip.ResumeLayout(false);
			this.PanelZip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#region Custom code

		/// <summary>
		/// Constructor for design.
		/// </summary>
		public FormCardholder(
			System.Xml.XmlElement e
			)
		{
			// Only the controls, the message-box language type and the language push are set up
			// here; IName, Init, TheSizer and h_menu stay unassigned on this path.
			InitializeComponent();

			// LangDocument's DocumentElement is later passed to MyMessageBox.Show so the error
			// boxes use the same language data.
			LangDocument.Add( typeof(FormMessageBox) );

			LangManager.PushControl( e, this );
		}

		public FormCardholder(
			float font_scale,
			int locale_form,
			StateList the_states
			) {
			InitializeComponent();

			LangDocument.Add( typeof(FormMessageBox) );

			IName = "FormCardholder.Init";
			Init = new InitFile();

			TheSizer = new Sizer( this );

			FontScale = font_scale;
			LocaleForm = locale_form;
			TheStates = the_states;
			// Layout 0 keeps states only: country is hidden and zip takes its row. Layout 1
			// inserts a blank StateItem before the states, so index 0 means no state. Layout 2
			// hides the state panel and never fills the list.
			switch( locale_form ) {
			case 0:
				the_states.DropFill( DropStateCode );
				DropStateCode.SelectedIndex = 0;
				PanelCountry.Enabled = false;
				PanelCountry.Visible = false;
				PanelZip.Location = PanelCountry.Location;
				TheSizer.Reset( PanelZip );
				break;
			case 1:
				DropStateCode.Items.Add( new StateItem() );
				the_states.DropFill( DropStateCode );
				DropStateCode.SelectedIndex = 0;
				break;
			case 2:
				PanelState.Enabled = false;
				PanelState.Visible = false;
				// Zip must take the country's location before the country moves up to the state
				// row; reversing these steps would put zip on the state row as well.
				PanelZip.Location = PanelCountry.Location;
				TheSizer.Reset( PanelZip );
				PanelCountry.Location = PanelState.Location;
				TheSizer.Reset( PanelCountry );
				break;
			}
			// Create the menu glyph.
			Bitmap b = GlyphDraw.Menu( font_scale, 12, 20 );
			MenuCity.Image = b;
			MenuCountry.Image = b;
			MenuZip.Image = b;
			h_menu = new GlyphHint();
			h_menu.Hook( MenuCountry );
			h_menu.Hook( MenuCity );
			h_menu.Hook( MenuZip );
		}

		/// <summary>
		/// Set this flag if the database is locked when we want to display the form.
		/// </summary>
		public bool ReadOnly {
			get{
				return read_only;
			}
			// Disables every input and OK but never Cancel, so a read-only dialog can still be
			// dismissed.
			set{
				read_only = value;
				TextFirst.Enabled = !read_only;
				TextMiddle.Enabled = !read_only;
				TextLast.Enabled = !read_only;
				TextAddress.Enabled = !read_only;
				TextAddress2.Enabled = !read_only;
				TextCity.Enabled = !read_only;
				MenuCity.Enabled = !read_only;
				DropStateCode.Enabled = !read_only;
				TextCountry.Enabled = !read_only;
				MenuCountry.Enabled = !read_only;
				TextZip.Enabled = !read_only;
				MenuZip.Enabled = !read_only;
				TextPhone.Enabled = !read_only;
				TextEMail.Enabled = !read_only;
				CheckNotifyLetter.Enabled = !read_only;
				CheckNotifyPhone.Enabled = !read_only;
				CheckNotifyEMail.Enabled = !read_only;
				PushOK.Enabled = !read_only;
			}
		}

		/// <summary>
		/// Make a packet from the dialog.
		/// </summary>
		public Packet DataCardholder {
			// Every text is trimmed. SelectedItem is null when the list is empty, as in layout 2,
			// and MakePacket then writes no state fields.
			get{
				Packet d = MakePacket(
					TextFirst.Text.Trim(),
					TextMiddle.Text.Trim(),
					TextLast.Text.Trim(),
					TextAddress.Text.Trim(),
					TextAddress2.Text.Trim(),
					TextCity.Text.Trim(),
					(StateItem) DropStateCode.SelectedItem,
					TextCountry.Text.Trim(),
					TextZip.Text.Trim(),
					TextPhone.Text.Trim(),
					TextEMail.Text.Trim(),
					CheckNotifyLetter.Checked,
					CheckNotifyPhone.Checked,
					CheckNotifyEMail.Checked
					);
				return d; }
			set{
				Packet d = value;
				TextFirst.Text = d.GetString( "NameFirst" );
				TextMiddle.Text = d.GetString( "NameMiddle" );
				TextLast.Text = d.GetString( "NameLast" );
				TextAddress.Text = d.GetString( "AddLine1" );
				TextAddress2.Text = d.GetString( "AddLine2" );
				TextCity.Text = d.GetString( "City" );
				string state_code = d.GetString( "StateCode" );
				// The loop does not stop at a match, so the last matching item wins; with no
				// match, index 0 is chosen, which is the first state in layout 0 and the blank
				// entry in layout 1.
				if( PanelState.Enabled ) {
					bool found = false;
					int n_items = DropStateCode.Items.Count;
					int i;
					for( i = 0; i < n_items; i++ ) {
						if( ((StateItem) DropStateCode.Items[i]).IsEqual(state_code) ) {
							found = true;
							DropStateCode.SelectedIndex = i;
						}
					}
					if( !found ) DropStateCode.SelectedIndex = 0;
				}
				string country = d.GetString( "Country" );
				// In layout 0 the packet's country is discarded. ResolveState runs after the text
				// is set, so a non-USA country resets the state chosen above to index 0 and
				// disables the list.
				if( PanelCountry.Enabled ) {
					TextCountry.Text = country;
					ResolveState();
				}
				TextZip.Text = d.GetString( "Zip" );
				TextPhone.Text = d.GetString( "Phone" );
				TextEMail.Text = d.GetString( "EMail" );
				CheckNotifyLetter.Checked = d.GetBoolean( "NotifyLetter" );
				CheckNotifyPhone.Checked = d.GetBoolean( "NotifyPhone" );
				CheckNotifyEMail.Checked = d.GetBoolean( "NotifyEMail" );
			}
		}

		/// <summary>
		/// Make a DataNet-style packet from a set of strings.
		/// </summary>
		/// <param name="n_first">The first name.</param>
		/// <param name="n_middle">The middle name.</param>
		/// <param name="n_last">The last name.</param>
		/// <param name="add_1">The first line of the address.</param>
		/// <param name="add_2">The second line of the address.</param>
		/// <param name="city">The city.</param>
		/// <param name="state">The state or zone.</param>
		/// <param name="country">The country.</param>
		/// <param name="zip">The zip code.</param>
		/// <param name="phone">Phone number and other contact info.</param>
		/// <param name="email">E-mail address.</param>
		/// <param name="n_letter">Preference for notification by letter.</param>
		/// <param name="n_phone">Preference for notification by phone.</param>
		/// <param name="n_email">Preference for notification by E-mail.</param>
		/// <returns>A packet compatible with DataNet.</returns>
		public static Packet MakePacket(
			string n_first, string n_middle, string n_last,
			string add_1, string add_2,
			string city, StateItem state, string country,
			string zip, string phone, string email,
			bool n_letter, bool n_phone, bool n_email
			) {
			// Each group is written only when non-empty, but the three name parts are written
			// together. For "Ann", "", "Lee", NameMiddle is stored as "" alongside Name and
			// NameReverse from PersonName.
			Packet d = new Packet();
			if( n_first.Length > 0 || n_middle.Length > 0 || n_last.Length > 0 ) {
				d["NameFirst"] = n_first;
				d["NameMiddle"] = n_middle;
				d["NameLast"] = n_last;
				string n_full = PersonName.NameFull(n_first, n_middle, n_last);
				string n_full_reverse = PersonName.NameFullReverse(n_first, n_middle, n_last);
				d["Name"] = n_full;
				d["NameReverse"] = n_full_reverse;
			}
			if( add_1.Length > 0 || add_2.Length > 0 ) {
				d["AddLine1"] = add_1;
				d["AddLine2"] = add_2;
				string address = AddressMultiline.Assemble( add_1, add_2 );
				d["Address"] = address;
			}
			if( city.Length > 0 ) {
				d["City"] = city;
			}
			string state_code = string.Empty;
			string state_name = string.Empty;
			if( state != null ) {
				state_code = state.StateCode;
				state_name = state.StateName;
				d["StateCode"] = state_code;
				d["StateName"] = state_name;
			}
			if( country.Length > 0 ) {
				d["Country"] = country;
			}
			if( zip.Length > 0 ) {
				d["Zip"] = zip;
			}
			// Runs even when every part is empty; Locale is stored only if the assembled text is
			// non-empty.
			string locale = AddressLocale.Assemble( city, state_code, country, zip );
			if( locale.Length > 0 ) {
				d["Locale"] = locale;
			}
			if( phone.Length > 0 ) {
				d["Phone"] = phone;
			}
			if( email.Length > 0 ) {
				d["EMail"] = email;
			}
			// Flags are stored only when true, so an unchecked box leaves the key absent for
			// GetBoolean in the setter.
			if( n_letter ) {
				d["NotifyLetter"] = true;
			}
			if( n_phone ) {
				d["NotifyPhone"] = true;
			}
			if( n_email ) {
				d["NotifyEMail"] = true;
			}
			return d;
		}

		/// <summary>
		/// Make sure the packet has enough data to make a billing address.
		/// </summary>
		/// <param name="d">The packet with cardholder data.</param>
		/// <returns>True if the packet lacks data needed for a billing address.</returns>
		public static bool TestPacket( Packet d ) {
			// Returns true on error. Uses |= so both tests always run.
			bool error = false;
			error |= TestName( d );
			error |= TestAddress( d );
			return error;
		}

		public static bool TestName( Packet d ) {
			bool error = false;

			if( d.GetString("Name").Length == 0 ) error = true;

			return error;
		}

		/// <summary>
		/// Address, City and Zip are all required, plus either StateCode or Country. For example,
		/// city "Paris" and country "France" with no state pass the state-or-country check.
		/// </summary>
		public static bool TestAddress( Packet d ) {
			bool error = false;

			if( d.GetString("Address").Length == 0 ) error = true;
			if( d.GetString("City").Length == 0 ) error = true;
			if( d.GetString("StateCode").Length == 0 &&
				d.GetString("Country").Length == 0 ) error = true;
			if( d.GetString("Zip").Length == 0 ) error = true;

			return error;
		}

		/// <summary>
		/// Sizing is applied before the stored file is loaded and applied to the form, and the menu
		/// hint text comes from TableMess.
		/// </summary>
		private void FormCardholder_Load(object sender, System.EventArgs e) {
			TheSizer.Update( FontScale );
			TheSizer.FormSize( FontScale );
			Init.FileLoad( IName );
			Init.FormLoad( this );
			h_menu.Scale = FontScale;
			h_menu.Hint = TableMess.Table["HintMenu"];
		}

		private void FormCardholder_FormClosing(object sender, FormClosingEventArgs e) {
			h_menu.Popup.DisplayOff(); // In case it's up.
			// Name is tested before address, so only one message shows at a time. Focus moves to
			// the first field of the failing group, and Cancel keeps the dialog open.
			if( DialogResult == DialogResult.OK ) {
				Packet d = DataCardholder;
				if( TestName( d ) ) {
					string mess_head = TableMess.Table["ErrHeading"];
					string mess_body = TableMess.Table["ErrName"];
					MyMessageBox.Show(this, mess_body, mess_head,
						MessageBoxButtons.OK, MessageBoxIcon.Warning,
						FontScale, LangDocument.Document.DocumentElement
						);
					TextFirst.Focus();
					e.Cancel = true;
				} else if( TestAddress( d ) ) {
					string mess_head = TableMess.Table["ErrHeading"];
					string mess_body = TableMess.Table["ErrAddress"];
					MyMessageBox.Show(this, mess_body, mess_head,
						MessageBoxButtons.OK, MessageBoxIcon.Warning,
						FontScale, LangDocument.Document.DocumentElement
						);
					TextAddress.Focus();
					e.Cancel = true;
				}
			}
			// Runs for Cancel as well as for a successful OK, but not when validation blocked the
			// close.
			if( !e.Cancel ) {
				Init.FormSave( this );
				Init.FileSave( IName );
			}
		}

		private void MenuCity_Click(object sender, System.EventArgs e) {
			DefaultMenu( TextCity, "AddressCity" );
		}

		private void DropStateCode_SelectedIndexChanged(object sender, System.EventArgs e) {
			// An index of -1 clears the gray state name instead of casting a null item.
			if( DropStateCode.SelectedIndex == -1 ) {
				TextStateName.Text = string.Empty;
			} else {
				TextStateName.Text = ((StateItem) DropStateCode.SelectedItem).StateName;
			}
		}

		private void TextCountry_Leave(object sender, System.EventArgs e) {
			ResolveState();
		}

		private void MenuCountry_Click(object sender, System.EventArgs e) {
			DefaultMenu( TextCountry, "AddressCountry" );
		}

		private void MenuZip_Click(object sender, System.EventArgs e) {
			DefaultMenu( TextZip, "AddressZip" );
		}

		private void ResolveState() {
			// Does nothing in layout 2. Otherwise a blank country or one AddressLocale.IsUSA
			// accepts enables the list unless the form is read-only; any other country, for
			// example "Canada", selects index 0 and disables it.
			if( PanelState.Enabled ) {
				string country = TextCountry.Text.Trim();
				bool us_style = false;
				if( country.Length == 0 || AddressLocale.IsUSA( country ) ) us_style = true;
				if( us_style ) {
					DropStateCode.Enabled = !read_only;
				} else {
					DropStateCode.SelectedIndex = 0;
					DropStateCode.Enabled = false;
				}
			}
		}

		#endregion
	}
}

/*
 * Runs a modal capture dialog. On Load it reads saved settings, fills the Device menu from
 * Video.ListDevice and starts a preview of the remembered device, or else the first one. Picking
 * another device restarts the preview. Closing with OK saves a frame to the constructor's file
 * name, then stops the preview and writes the device name and window placement back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Library;

namespace Library {
	/// <summary>
	/// Class for video capture
	/// </summary>
	public class FormCapture : Form {
		#region Members
		private System.ComponentModel.IContainer components;
		private MenuStrip MenuMain;
		private ToolStripMenuItem MainDevice;
		private Button PushCancel;
		private Button PushOK;
		/// <summary>
		/// Initialize file
		/// </summary>
		public InitFile Init;
		/// <summary>
		/// Video handler
		/// </summary>
		public VideoCapture Video;
		private string IName;
		private string DevName;
		private int DevNum;
		private string FName;
		private CtrlStringTable TableMess;
		private CtrlLangDocument LangDocument;
		#endregion
		#region Component Designer code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.MenuMain = new MenuStrip();
			this.MainDevice = new ToolStripMenuItem();
			this.PushCancel = new Button();
			this.PushOK = new Button();
			this.TableMess = new CtrlStringTable();
			this.LangDocument = new CtrlLangDocument();
			this.MenuMain.SuspendLayout();
			this.SuspendLayout();
			//
			// MenuMain
			//
			this.MenuMain.Items.AddRange(
				new ToolStripItem[] {this.MainDevice}
			);
			this.MenuMain.Location = new Point(0, 0);
			this.MenuMain.Name = "MenuMain";
			this.MenuMain.Size = new Size(214, 24);
			this.MenuMain.TabIndex = 0;
			//
			// MainDevice
			//
			this.MainDevice.Name = "MainDevice";
			this.MainDevice.Size = new Size(51, 20);
			this.MainDevice.Text = "Device";
			//
			// PushCancel
			//
			this.PushCancel.DialogResult = DialogResult.Cancel;
			this.PushCancel.Location = new Point(112, 180);
			this.PushCancel.Name = "PushCancel";
			this.PushCancel.Size = new Size(75, 23);
			this.PushCancel.TabIndex = 2;
			this.PushCancel.Text = "Cancel";
			this.PushCancel.UseVisualStyleBackColor = true;
			//
			// PushOK
			//
			this.PushOK.DialogResult = DialogResult.OK;
			this.PushOK.Location = new Point(32, 180);
			this.PushOK.Name = "PushOK";
			this.PushOK.Size = new Size(75, 23);
			this.PushOK.TabIndex = 1;
			this.PushOK.Text = "OK";
			this.PushOK.UseVisualStyleBackColor = true;
			//
			// TableMess
			//
			this.TableMess.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.TableMess.Location = new Point(156, 32);
			this.TableMess.Name = "TableMess";
			this.TableMess.Size = new Size(52, 16);
			this.TableMess.TabIndex = 3;
			this.TableMess.Table = new StringTable(
				"<StringTable><ErrAccess Text=\"Cannot access the video device.\" /><ErrCapture Text=\"Cannot capture the frame.\" /><ErrHeading Text=\"Error\" /><ErrNoDevice Text=\"No video device found.\" /></StringTable>"
			);
			this.TableMess.TabStop = false;
			this.TableMess.Visible = false;
			//
			// LangDocument
			//
			this.LangDocument.Location = new Point(156, 52);
			this.LangDocument.Name = "LangDocument";
			this.LangDocument.Size = new Size(52, 16);
			this.LangDocument.TabIndex = 4;
			this.LangDocument.TabStop = false;
			this.LangDocument.Visible = false;
			//
			// FormCapture
			//
			this.AcceptButton = this.PushOK;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.PushCancel;
			// The caption comes before the size: Mono sizes a form without a control box and
			// without a caption text as one without a title bar, and keeps that size.
			this.Text = "Video Capture";
			this.ClientSize = new Size(214, 208);
			this.ControlBox = false;
			this.Controls.Add(this.LangDocument);
			this.Controls.Add(this.TableMess);
			this.Controls.Add(this.PushCancel);
			this.Controls.Add(this.PushOK);
			this.Controls.Add(this.MenuMain);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MainMenuStrip = MenuMain;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCapture";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Load += new System.EventHandler(this.FormCapture_Load);
			this.FormClosing += new FormClosingEventHandler(this.FormCapture_FormClosing);
			this.MenuMain.ResumeLayout(false);
			this.MenuMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#region MyMenuItem
		/// <summary>
		/// Carries its device index so DeviceSelect knows the choice without searching by text.
		/// </summary>
		private class MyMenuItem : ToolStripMenuItem {
			public int DevNum;
			public MyMenuItem(EventHandler Click, string DevName, int DevNum) {
				this.Click += Click;
				this.Text = DevName;
				this.DevNum = DevNum;
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Constructor from a XML element
		/// </summary>
		/// <param name="e">XML element</param>
		public FormCapture(XmlElement e) {
			InitializeComponent();
			LangDocument.Add(typeof(FormMessageBox));
			LangManager.PushControl(e, this);
		}

		/// <summary>
		/// Constructor from a file name
		/// </summary>
		/// <param name="file_name">file name</param>
		public FormCapture(string file_name) {
			InitializeComponent();
			LangDocument.Add(typeof(FormMessageBox));
			AssemblyInfo Assem = new AssemblyInfo();
			// Load reads this settings file and FormClosing writes it back.
			IName = Assem.RPath + "LibFormCapture.Init";
			Init = new InitFile();
			Video = new VideoCapture();
			DevName = string.Empty;
			// -1 means no device is chosen yet; Load replaces it with a real index.
			DevNum = -1;
			FName = file_name;
		}
		#endregion
		#region Event Handler
		private void FormCapture_Load(object sender, EventArgs e) {
			Init.FileLoad(IName);
			Init.FormLoad(this);
			string d = Init.GetString("DeviceName");
			this.MainDevice.DropDown.Items.Clear();
			int cn = Video.ListDevice.Count;
			// With no devices the dialog stays open without a preview, and VideoStart never runs.
			if (cn == 0) {
				string h = TableMess.Table["ErrHeading"];
				string i = TableMess.Table["ErrNoDevice"];
				MyMessageBox.Show(this, i, h, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 1F, LangDocument.Document.DocumentElement);
				return;
			}
			string Name = string.Empty;
			int Num = -1;
			for (int i = 0; i < cn; i++) {
				string s = Video.ListDevice[i] as string;
				this.MainDevice.DropDown.Items.Add(new MyMenuItem(new EventHandler(DeviceSelect), s, i));
				// The first device is the fallback, and a later case-insensitive match with the
				// saved name overrides it. For example, devices A, B, C with saved name "b" give
				// Num 1. If a name appears twice, the last match wins.
				if (i == 0 || string.Compare(d, s, true) == 0) {
					Name = s;
					Num = i;
				}
			}
			DevName = Name;
			DevNum = Num;
			VideoStart();

		}
		private void FormCapture_FormClosing(object sender, FormClosingEventArgs e) {
			// The frame is taken before VideoStop, while the preview is still open. A capture
			// failure shows a message but does not stop the form from closing.
			if (this.DialogResult == DialogResult.OK) {
				try {
					Video.Frame(FName);
				} catch {
					string c = TableMess.Table["ErrHeading"];
					string m = TableMess.Table["ErrCapture"];
					MyMessageBox.Show(this, m, c, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 1F, LangDocument.Document.DocumentElement);
				}
			}
			VideoStop();
			// Saved even on cancel, so the next Load selects this device again.
			if (DevNum >= 0) {
				Init.TokenSet("DeviceName", DevName);
			}
			Init.FormSave(this);
			Init.FileSave(IName);
		}

		private void DeviceSelect(object sender, EventArgs e) {
			MyMenuItem mi = (MyMenuItem)sender;
			// Choosing the device already shown does nothing, so the preview is not restarted.
			if (DevNum != mi.DevNum) {
				DevName = mi.Text;
				DevNum = mi.DevNum;
				VideoStart();
			}
		}
		#endregion
		#region Functions
		private void VideoStart() {
			VideoStop();
			bool error = false;
			// The preview spans y 28 to 178, below the 24-pixel menu and above the buttons at y
			// 180.
			int FrameW = 200;
			int FrameH = 150;
			int FramePosX = 4;
			int FramePosY = 28;
			try {
				Video.Open(DevNum, FramePosX, FramePosY, FrameW, FrameH, this.Handle);
			} catch {
				string c = TableMess.Table["ErrHeading"];
				string m = TableMess.Table["ErrAccess"];
				MyMessageBox.Show(this, m, c, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, 1F, LangDocument.Document.DocumentElement);
				error = true;
			}
			// OK stays enabled only when the device opened, so no frame is requested without a
			// preview.
			if (error) {
				this.PushOK.Enabled = false;
			} else {
				this.PushOK.Enabled = true;
			}
			// Item position matches DevNum because Load added the items in device-index order.
			int cn = this.MainDevice.DropDown.Items.Count;
			for (int i = 0; i < cn; i++) {
				bool c = false;
				if (i == DevNum) {
					c = true;
				}
				(this.MainDevice.DropDown.Items[i] as ToolStripMenuItem).Checked = c;
			}
		}
		private void VideoStop() {
			Video.Close();
		}
		#endregion
	}
}

/*
 * A read-only dialog that shows a capture reply in a fixed-width, scrollable, non-wrapping text
 * box with one Close button. The grow_rate constructor prepares a Sizer and a settings file path.
 * Load then scales the form and loads the saved settings into it, and FormClosing writes them
 * back, so TheResponse is the only content a caller supplies.
 */
using System;
using System.Drawing;
using System.Xml;

using System.Windows.Forms;

namespace Library
{
	public class FormCCCResponse : Form
	{
		private System.ComponentModel.IContainer components;
		private TextBox TextResponse;
		private Button PushClose;

		private string IName;
		public InitFile Init;
		private Sizer TheSizer;
		private float GrowRate;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TextResponse = new System.Windows.Forms.TextBox();
			this.PushClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// TextResponse
			// 
			this.TextResponse.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.TextResponse.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.TextResponse.Location = new System.Drawing.Point(4, 4);
			this.TextResponse.Multiline = true;
			this.TextResponse.Name = "TextResponse";
			this.TextResponse.ReadOnly = true;
			this.TextResponse.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.TextResponse.Size = new System.Drawing.Size(304, 212);
			this.TextResponse.TabIndex = 0;
			this.TextResponse.WordWrap = false;
			// 
			// PushClose
			// 
			this.PushClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.PushClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.PushClose.Location = new System.Drawing.Point(120, 220);
			this.PushClose.Name = "PushClose";
			this.PushClose.Size = new System.Drawing.Size(75, 23);
			this.PushClose.TabIndex = 1;
			this.PushClose.Text = "Close";
			// 
			// FormCCCResponse
			// 
			this.AcceptButton = this.PushClose;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(312, 246);
			this.ControlBox = false;
			this.Controls.Add(this.PushClose);
			this.Controls.Add(this.TextResponse);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(320, 240);
			this.Name = "FormCCCResponse";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Capture Response";
			this.Load += new System.EventHandler(this.FormCCCResponse_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCCCResponse_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public FormCCCResponse(XmlElement e)
		{
			InitializeComponent();
			LangManager.PushControl(e, this);
		}

		/// <summary>
		/// Only this constructor sets IName, Init, TheSizer and GrowRate, which the Load and
		/// FormClosing handlers use.
		/// </summary>
		public FormCCCResponse(float grow_rate)
		{
			InitializeComponent();

			AssemblyInfo a = new AssemblyInfo();
			this.IName = a.RPath + "LibFormCCCResponse.Init";
			this.Init = new InitFile();
			this.TheSizer = new Sizer(this);
			this.GrowRate = grow_rate;
		}

		public string TheResponse
		{
			get
			{
				return TextResponse.Text;
			}
			set
			{
				TextResponse.Text = value;
				// Select(0, 0) leaves the caret at the start with nothing highlighted.
				TextResponse.Select(0, 0);
			}
		}

		private void FormCCCResponse_Load(object sender, System.EventArgs e)
		{
			TheSizer.Update(GrowRate);
			TheSizer.FormMin(GrowRate);
			Init.FileLoad(IName);
			Init.FormLoad(this);
		}

		private void FormCCCResponse_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Settings are saved only when no handler has cancelled the close.
			if (!e.Cancel)
			{
				Init.FormSave(this);
				Init.FileSave(IName);
			}
		}
	}
}

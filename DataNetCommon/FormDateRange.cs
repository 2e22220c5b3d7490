/*
 * Lets the user pick an inclusive date range that ends no later than today, with links that fill
 * in today, the current Sunday-to-Saturday week or the current month. The two date controls are
 * kept in order: changing one end through a property, or leaving its control, drags the other end
 * along so From never passes Thru. On load the form is sized and the last saved range is restored
 * from an InitFile kept under IName. Any close that is not cancelled saves the range and the form
 * state back.
 */
using System;
using System.Xml;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Media;
using Library;

namespace DataNetCommon
{
	public class FormDateRange : Form
	{
		// Instance -----------------------------------

		public FormDateRange(XmlElement e)
		{
			InitializeComponent();
			LangManager.PushControl(e, this);
		}

		/// <summary>
		/// Only this constructor creates Init and TheSizer, which the Load and FormClosing handlers
		/// depend on. Capping both controls at today stops a future date from being picked.
		/// </summary>
		public FormDateRange(float font_scale)
		{
			InitializeComponent();

			IName = "FormDateRange.Init";
			Init = new InitFile();
			TheSizer = new Sizer(this);
			FontScale = font_scale;

			DateTime our_today;

			our_today = DateTime.Today;

			DateFrom.MaxDate = our_today;
			DateThru.MaxDate = our_today;

			DateFrom.Value = our_today;
			DateThru.Value = our_today;
		}

		public DateTime TheDateFrom
		{
			get
			{
				return DateFrom.Value;
			}

			// Pushes Thru forward when needed: From set to the 12th while Thru is the 10th leaves
			// both on the 12th.
			set
			{
				DateFrom.Value = value;
				ResolveDateThru();
			}
		}

		public DateTime TheDateThru
		{
			get
			{
				return DateThru.Value;
			}

			// Pulls From back to Thru when From would otherwise be later.
			set
			{
				DateThru.Value = value;
				ResolveDateFrom();
			}
		}

		/// <summary>
		/// Exclusive end of the range, one day after Thru: a Thru of 5 March gives 6 March at
		/// midnight.
		/// </summary>
		public DateTime TheDateTo
		{
			get
			{
				DateTime result;

				result = TheDateThru + new TimeSpan(1, 0, 0, 0);
				return result;
			}
		}

		/// <summary>
		/// The saved dates go through the properties, so each one is reconciled with the other.
		/// From is applied first, so if the stored pair is out of order, Thru decides where both
		/// end up.
		/// </summary>
		private void FormDateRange_Load(object sender, System.EventArgs e)
		{
			TheSizer.Update(FontScale);
			TheSizer.FormSize(FontScale);

			Init.FileLoad(IName);
			Init.FormLoad(this);

			if (Init.Exists("DateFrom"))
			{
				TheDateFrom = Init.GetDateTime("DateFrom");
			}

			if (Init.Exists("DateThru"))
			{
				TheDateThru = Init.GetDateTime("DateThru");
			}
		}


		private void FormDateRange_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Nothing is saved when the close has been cancelled.
			if (!e.Cancel)
			{
				Init.TokenSet("DateFrom", TheDateFrom);
				Init.TokenSet("DateThru", TheDateThru);
				Init.FormSave(this);
				Init.FileSave(IName);
			}
		}

		private void DateFrom_Leave(object sender, System.EventArgs e)
		{
			ResolveDateThru();
		}

		private void DateThru_Leave(object sender, System.EventArgs e)
		{
			ResolveDateFrom();
		}

		private void LinkToday_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DateTime our_today;

			our_today = DateTime.Today;

			DateFrom.Value = our_today;
			DateThru.Value = our_today;
		}

		private void LinkWeek_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DateTime our_start;
			DateTime our_end;
			DateTime our_today;

			our_today = DateTime.Today;

			// DayOfWeek counts Sunday as 0, so the week runs Sunday to Saturday. On Wednesday the
			// 10th the start is the 7th and the end is the 13th, which the cap below cuts back to
			// today.
			our_start = our_today - new TimeSpan((int)our_today.DayOfWeek, 0, 0, 0);
			our_end = our_today + new TimeSpan(6 - ((int)our_today.DayOfWeek), 0, 0, 0);
			if (our_end > DateThru.MaxDate)
			{
				our_end = DateThru.MaxDate;
			}

			DateFrom.Value = our_start;
			DateThru.Value = our_end;
		}


		private void LinkMonth_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DateTime our_start;
			DateTime our_end;
			DateTime our_today;

			our_today = DateTime.Today;

			our_start = new DateTime(our_today.Year, our_today.Month, 1);
			// Last day of the current month, then capped to the latest date Thru allows.
			our_end = new DateTime(our_today.Year, our_today.Month, DateTime.DaysInMonth(our_today.Year, our_today.Month));
			if (our_end > DateThru.MaxDate)
			{
				our_end = DateThru.MaxDate;
			}

			DateFrom.Value = our_start;
			DateThru.Value = our_end;
		}

		private void ResolveDateFrom()
		{
			if (DateFrom.Value > DateThru.Value)
			{
				DateFrom.Value = DateThru.Value;
			}
		}

		private void ResolveDateThru()
		{
			if (DateThru.Value < DateFrom.Value)
			{
				DateThru.Value = DateFrom.Value;
			}
		}


		/// <summary>
		/// Name passed to FileLoad and FileSave, so the dialog reuses one stored range.
		/// </summary>
		private string IName;
		public InitFile Init;
		private Sizer TheSizer;
		private float FontScale;

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label LabelFrom;
		private System.Windows.Forms.Button PushCancel;
		private System.Windows.Forms.Button PushOK;
		private System.Windows.Forms.Label LabelThru;
		public Library.CtrlDate DateFrom;
		public Library.CtrlDate DateThru;
		private System.Windows.Forms.Label LabelToday;
		private System.Windows.Forms.LinkLabel LinkToday;
		private System.Windows.Forms.Label LabelWeek;
		private System.Windows.Forms.LinkLabel LinkWeek;
		private System.Windows.Forms.Label LabelMonth;
		private System.Windows.Forms.LinkLabel LinkMonth;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.LabelFrom = new System.Windows.Forms.Label();
			this.PushCancel = new System.Windows.Forms.Button();
			this.PushOK = new System.Windows.Forms.Button();
			this.DateFrom = new Library.CtrlDate();
			this.DateThru = new Library.CtrlDate();
			this.LabelThru = new System.Windows.Forms.Label();
			this.LabelToday = new System.Windows.Forms.Label();
			this.LinkToday = new System.Windows.Forms.LinkLabel();
			this.LabelWeek = new System.Windows.Forms.Label();
			this.LinkWeek = new System.Windows.Forms.LinkLabel();
			this.LabelMonth = new System.Windows.Forms.Label();
			this.LinkMonth = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			
			this.LabelFrom.Location = new System.Drawing.Point(8, 16);
			this.LabelFrom.Name = "LabelFrom";
			this.LabelFrom.Size = new System.Drawing.Size(92, 16);
			this.LabelFrom.TabIndex = 0;
			this.LabelFrom.Text = "Date From";
			
			this.PushCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.PushCancel.Location = new System.Drawing.Point(104, 140);
			this.PushCancel.Name = "PushCancel";
			this.PushCancel.Size = new System.Drawing.Size(73, 23);
			this.PushCancel.TabIndex = 5;
			this.PushCancel.Text = "Cancel";

			this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.PushOK.Location = new System.Drawing.Point(28, 140);
			this.PushOK.Name = "PushOK";
			this.PushOK.Size = new System.Drawing.Size(73, 23);
			this.PushOK.TabIndex = 4;
			this.PushOK.Text = "OK";

			this.DateFrom.AllowNull = false;
			this.DateFrom.CustomPattern = "";
			this.DateFrom.Location = new System.Drawing.Point(100, 12);
			this.DateFrom.MaxDate = new System.DateTime(2100, 1, 1, 0, 0, 0, 0);
			this.DateFrom.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
			this.DateFrom.Mute = false;
			this.DateFrom.Name = "DateFrom";
			this.DateFrom.NullValue = false;
			this.DateFrom.Size = new System.Drawing.Size(96, 21);
			this.DateFrom.Style = Library.CtrlDateStyle.Wide;
			this.DateFrom.TabIndex = 1;
			this.DateFrom.Value = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.DateFrom.Leave += new System.EventHandler(this.DateFrom_Leave);

			this.DateThru.AllowNull = false;
			this.DateThru.CustomPattern = "";
			this.DateThru.Location = new System.Drawing.Point(100, 36);
			this.DateThru.MaxDate = new System.DateTime(2100, 1, 1, 0, 0, 0, 0);
			this.DateThru.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
			this.DateThru.Mute = false;
			this.DateThru.Name = "DateThru";
			this.DateThru.NullValue = false;
			this.DateThru.Size = new System.Drawing.Size(96, 21);
			this.DateThru.Style = Library.CtrlDateStyle.Wide;
			this.DateThru.TabIndex = 3;
			this.DateThru.Value = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
			this.DateThru.Leave += new System.EventHandler(this.DateThru_Leave);

			this.LabelThru.Location = new System.Drawing.Point(8, 40);
			this.LabelThru.Name = "LabelThru";
			this.LabelThru.Size = new System.Drawing.Size(92, 16);
			this.LabelThru.TabIndex = 2;
			this.LabelThru.Text = "Date Through";

			this.LabelToday.Location = new System.Drawing.Point(80, 76);
			this.LabelToday.Name = "LabelToday";
			this.LabelToday.Size = new System.Drawing.Size(119, 16);
			this.LabelToday.TabIndex = 5;
			this.LabelToday.Text = "for today";

			this.LinkToday.Location = new System.Drawing.Point(8, 76);
			this.LinkToday.Name = "LinkToday";
			this.LinkToday.Size = new System.Drawing.Size(71, 16);
			this.LinkToday.TabIndex = 4;
			this.LinkToday.TabStop = true;
			this.LinkToday.Text = "Click here";
			this.LinkToday.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkToday_LinkClicked);
		
			this.LabelWeek.Location = new System.Drawing.Point(80, 92);
			this.LabelWeek.Name = "LabelWeek";
			this.LabelWeek.Size = new System.Drawing.Size(119, 16);
			this.LabelWeek.TabIndex = 7;
			this.LabelWeek.Text = "for this week";

			this.LinkWeek.Location = new System.Drawing.Point(8, 92);
			this.LinkWeek.Name = "LinkWeek";
			this.LinkWeek.Size = new System.Drawing.Size(71, 16);
			this.LinkWeek.TabIndex = 6;
			this.LinkWeek.TabStop = true;
			this.LinkWeek.Text = "Click here";
			this.LinkWeek.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkWeek_LinkClicked);

			this.LabelMonth.Location = new System.Drawing.Point(80, 108);
			this.LabelMonth.Name = "LabelMonth";
			this.LabelMonth.Size = new System.Drawing.Size(119, 16);
			this.LabelMonth.TabIndex = 9;
			this.LabelMonth.Text = "for this month";

			this.LinkMonth.Location = new System.Drawing.Point(8, 108);
			this.LinkMonth.Name = "LinkMonth";
			this.LinkMonth.Size = new System.Drawing.Size(71, 16);
			this.LinkMonth.TabIndex = 8;
			this.LinkMonth.TabStop = true;
			this.LinkMonth.Text = "Click here";
			this.LinkMonth.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkMonth_LinkClicked);
		
			this.AcceptButton = this.PushOK;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.PushCancel;
			this.ClientSize = new System.Drawing.Size(206, 168);
			this.ControlBox = false;
			this.Controls.Add(this.LabelMonth);
			this.Controls.Add(this.LinkMonth);
			this.Controls.Add(this.LabelWeek);
			this.Controls.Add(this.LinkWeek);
			this.Controls.Add(this.LabelToday);
			this.Controls.Add(this.LinkToday);
			this.Controls.Add(this.DateThru);
			this.Controls.Add(this.LabelThru);
			this.Controls.Add(this.DateFrom);
			this.Controls.Add(this.LabelFrom);
			this.Controls.Add(this.PushCancel);
			this.Controls.Add(this.PushOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDateRange";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Date Range";
			this.Load += new System.EventHandler(this.FormDateRange_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDateRange_FormClosing);
			this.ResumeLayout(false);

		}
		#endregion
	}
}

/*
 * Shows a dialog listing storage conflicts in a ledger grid: a bold heading row, then one row per
 * CrashListItem with its description, the side it keeps in that side's colour, and a view link.
 * Clicking a link passes that item to the CrashListView callback and redraws only its row, so a
 * changed resolution shows at once. Window state is read from and written to a per-form init file
 * on load and close.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace Library
{
	public class FormCrashList : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button PushOK;
		private CtrlLedger GridList;
		private CtrlStringTable TableMess;
		
		private string IName;
		public InitFile Init;
		private Sizer TheSizer;
		private float GrowRate;

		private System.Collections.ArrayList TheList;
		public CallbackCrashListView CrashListView;


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCrashList));
			this.PushOK = new System.Windows.Forms.Button();
			this.GridList = new CtrlLedger();
			this.TableMess = new CtrlStringTable();
			this.SuspendLayout();
			// 
			// PushOK
			// 
			this.PushOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.PushOK.Location = new System.Drawing.Point(120, 160);
			this.PushOK.Name = "PushOK";
			this.PushOK.Size = new System.Drawing.Size(75, 23);
			this.PushOK.TabIndex = 1;
			this.PushOK.Text = "OK";
			this.PushOK.UseVisualStyleBackColor = true;
			// 
			// GridList
			// 
			this.GridList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.GridList.AutoSelect = LedgerAutoSelect.None;
			this.GridList.CanScrollH = true;
			this.GridList.CanScrollV = true;
			this.GridList.CellAlignX = 0;
			this.GridList.CellAlignY = 0;
			this.GridList.Effects = false;
			this.GridList.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.GridList.FootnoteSize = 0;
			this.GridList.GridLines = LedgerGridLines.None;
			this.GridList.HeadingSize = 0;
			this.GridList.HotTracking = false;
			this.GridList.Location = new System.Drawing.Point(4, 4);
			this.GridList.Name = "GridList";
			this.GridList.SelectedX = -1;
			this.GridList.SelectedY = -1;
			this.GridList.Size = new System.Drawing.Size(304, 152);
			this.GridList.TabIndex = 0;
			this.GridList.TabStop = false;
			this.GridList.TipActive = false;
			this.GridList.UseVisualStyleBackColor = false;
			this.GridList.LinkClick += new EventLedgerLinkClick(this.GridList_LinkClick);
			// 
			// TableMess
			// 
			this.TableMess.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.TableMess.Location = new System.Drawing.Point(256, 164);
			this.TableMess.Name = "TableMess";
			this.TableMess.Size = new System.Drawing.Size(48, 16);
			this.TableMess.TabIndex = 2;
			this.TableMess.Table = new StringTable(
				"<StringTable><GridDescription Text=\"Record\" /><GridKeepThat Text=\"Keep other changes\" /><GridKeepThis Text=\"Keep my changes\" /><GridResolution Text=\"Resolution\" /><LinkView Text=\"View\" /></StringTable>"
			);
			this.TableMess.TabStop = false;
			this.TableMess.Visible = false;
			// 
			// FormCrashList
			// 
			this.AcceptButton = this.PushOK;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(312, 186);
			this.ControlBox = false;
			this.Controls.Add(this.TableMess);
			this.Controls.Add(this.GridList);
			this.Controls.Add(this.PushOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(320, 180);
			this.Name = "FormCrashList";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Storage Conflict List";
			this.Load += new System.EventHandler(this.FormCrashList_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCrashList_FormClosing);
			this.ResumeLayout(false);

		}
		#endregion






		public FormCrashList(XmlElement e)
		{
			InitializeComponent();
			LangManager.PushControl(e, this);
		}


		/// <summary>
		/// Only this constructor sets the init file, sizer and list that Load and FormClosing use;
		/// the XmlElement one just builds controls and applies language text.
		/// </summary>
		public FormCrashList(float grow_rate, System.Collections.ArrayList the_list)
		{
			InitializeComponent();

			AssemblyInfo a = new AssemblyInfo();
			IName = a.RPath + "FormCrashList.Init";
			Init = new InitFile();
			TheSizer = new Sizer(this);
			
			GrowRate = grow_rate;
			TheList = the_list;
		}



		private void FormCrashList_Load(object sender, System.EventArgs e)
		{
			// Sizing is scaled by GrowRate before saved form state is applied from the init file.
			TheSizer.Update(GrowRate);
			TheSizer.FormMin(GrowRate);

			Init.FileLoad(IName);
			Init.FormLoad(this);
			DrawList(GridList, TheList);
		}

		private void FormCrashList_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			Init.FormSave(this);
			Init.FileSave(IName);
		}




		private void GridList_LinkClick(int x, int y, MouseButtons mouse_button)
		{
			// Inverts DrawItem's row formula: with HeadingSize 1, grid row 2 maps to list index 0.
			int i = y - GridList.HeadingSize - 1;
			if (CrashListView != null)
			{
				CrashListView((CrashListItem) TheList[i]);
				GridList.Suspend();
				DrawItem(GridList, TheList, i);
				GridList.Resume();
			}
		}




		private void DrawItem(CtrlLedger grid, System.Collections.ArrayList list, int k)
		{
			CrashListItem i = (CrashListItem) list[k];
			int y = k + grid.HeadingSize + 1;
				
			// Font and colour are reset for each row because DrawList leaves the grid set to the
			// bold, enlarged heading font.
			grid.CellAlignX = 0;
			grid.FontName = grid.Font.Name;
			grid.FontSize = (int) (grid.Font.Size * 1.00f);
			grid.FontItalic = false;
			grid.FontBold = false;
			grid.ColorOfText = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlText);

			grid[1, y] = i.description;
				
			// Column 2's colour and text come from the item's resolution; the colour is reset
			// afterwards so the link in column 3 uses normal text colour.
			switch (i.the_crash.mode_resolve)
			{
				case CrashModeResolve.KeepMy:
					grid.ColorOfText = Crash.ColorThis;
					grid[2, y] = TableMess.Table["GridKeepThis"];
					break;

				case CrashModeResolve.KeepOther:
					grid.ColorOfText = Crash.ColorThat;
					grid[2, y] = TableMess.Table["GridKeepThat"];
					break;
			}
				

			grid.ColorOfText = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlText);
			grid.SetAsLink(3, y, TableMess.Table["LinkView"]);
				
			grid.YSize(y, grid.YAuto(y));
		}



		private void DrawList(CtrlLedger grid, System.Collections.ArrayList list)
		{
			grid.Suspend();

			grid.Reset();

			grid.CanScrollH = true;
			grid.CanScrollV = true;
			grid.TipActive = true;

			grid.HeadingSize = 1;

			grid.CellAlignX = 0;
			grid.FontName = grid.Font.Name;
			// With a 12 pt font the heading is drawn at 15 pt.
			grid.FontSize = (int) (grid.Font.Size * 1.25f);
			grid.FontItalic = false;
			grid.FontBold = true;

			grid[1, 1] = TableMess.Table["GridDescription"];
			grid[2, 1] = TableMess.Table["GridResolution"];

			grid.YSize(1, grid.YAuto(1));

			for (int n=list.Count, k=0; k<n; k++)
			{
				DrawItem(grid, list, k);
			}

			// Columns are auto-sized only after all rows are drawn, each with 16 extra units of
			// padding.
			grid.XSize(1, grid.XAuto(1) + 16);
			grid.XSize(2, grid.XAuto(2) + 16);
			grid.XSize(3, grid.XAuto(3) + 16);

			grid.Resume();
		}
	}

	public class CrashListItem
	{
		public string description;
		public Crash  the_crash;

		public CrashListItem(string description, Crash the_crash)
		{
			this.description = description;
			this.the_crash   = the_crash;
		}
	}

	public delegate void CallbackCrashListView(CrashListItem i);
}

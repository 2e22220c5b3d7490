/*
 * Shows one Graph at the size of the window and lets the user move its title and its legend
 * with the mouse. The caller sets TheGraph (and Init.Parent to keep the window geometry in its
 * own settings) before ShowDialog. OK ends the dialog with DialogResult.OK only when the layout
 * has changed; Cancel puts the layout back as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Library
	{
	public class FormGraphView : Form
	{
	private string IName;
	/// <summary>
	/// Holds the form geometry; with Parent set it is kept under the key "FormGraphView" there.
	/// </summary>
	public InitFile Init;
	/// <summary>
	/// The graph shown; its TitleX/TitleY/LegendX/LegendY change as the user drags.
	/// </summary>
	public Graph TheGraph;

	private string LayoutStart;
	private int DragItem;
	private PointF DragFrom;

	#region Windows Form Designer generated code
	private System.Windows.Forms.PictureBox PictureGraph;
	private System.Windows.Forms.Panel PanelPush;
	private System.Windows.Forms.Button PushCancel;
	private System.Windows.Forms.Button PushOK;

	private void InitializeComponent()
		{
		this.PictureGraph = new System.Windows.Forms.PictureBox();
		this.PanelPush = new System.Windows.Forms.Panel();
		this.PushCancel = new System.Windows.Forms.Button();
		this.PushOK = new System.Windows.Forms.Button();
		this.PanelPush.SuspendLayout();
		this.SuspendLayout();
		// 
		// PictureGraph
		// 
		this.PictureGraph.Dock = System.Windows.Forms.DockStyle.Fill;
		this.PictureGraph.Name = "PictureGraph";
		this.PictureGraph.TabIndex = 0;
		this.PictureGraph.TabStop = false;
		this.PictureGraph.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PictureGraph_MouseDown);
		this.PictureGraph.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PictureGraph_MouseMove);
		this.PictureGraph.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureGraph_MouseUp);
		this.PictureGraph.SizeChanged += new System.EventHandler(this.PictureGraph_SizeChanged);
		// 
		// PanelPush
		// 
		this.PanelPush.Controls.Add(this.PushCancel);
		this.PanelPush.Controls.Add(this.PushOK);
		this.PanelPush.Dock = System.Windows.Forms.DockStyle.Bottom;
		this.PanelPush.Name = "PanelPush";
		this.PanelPush.Size = new System.Drawing.Size(600, 32);
		this.PanelPush.TabIndex = 1;
		this.PanelPush.Resize += new System.EventHandler(this.PanelPush_Resize);
		// 
		// PushCancel
		// 
		this.PushCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.PushCancel.Name = "PushCancel";
		this.PushCancel.Size = new System.Drawing.Size(75, 23);
		this.PushCancel.TabIndex = 1;
		this.PushCancel.Text = "Cancel";
		this.PushCancel.UseVisualStyleBackColor = true;
		// 
		// PushOK
		// 
		this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.PushOK.Name = "PushOK";
		this.PushOK.Size = new System.Drawing.Size(75, 23);
		this.PushOK.TabIndex = 0;
		this.PushOK.Text = "OK";
		this.PushOK.UseVisualStyleBackColor = true;
		// 
		// FormGraphView
		// 
		this.AcceptButton = this.PushOK;
		this.CancelButton = this.PushCancel;
		this.ClientSize = new System.Drawing.Size(600, 482);
		this.Controls.Add(this.PictureGraph);
		this.Controls.Add(this.PanelPush);
		this.MinimizeBox = false;
		this.MinimumSize = new System.Drawing.Size(320, 280);
		this.Name = "FormGraphView";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Graph";
		this.Load += new System.EventHandler(this.FormGraphView_Load);
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormGraphView_FormClosing);
		this.PanelPush.ResumeLayout(false);
		this.ResumeLayout(false);
		}
	#endregion

	public FormGraphView()
		{
		InitializeComponent();
		this.IName = "FormGraphView.Init";
		this.Init = new InitFile();
		this.TheGraph = new Graph();
		this.DragItem = 0;
		}

	private void FormGraphView_Load(object sender, EventArgs e)
		{
		this.Init.FileLoad(this.IName);
		this.Init.FormLoad
		    (this, new FormSize(FormSizeMode.Max, 0.6f,
		                        FormSizeMode.Max, 0.7f));
		this.LayoutStart = this.TheGraph.Layout;
		GraphDisplay();
		}

	private void FormGraphView_FormClosing(object sender, FormClosingEventArgs e)
		{
		// OK counts only when something moved; Cancel takes back what moved.
		if(this.DialogResult == DialogResult.OK)
			{
			if(this.TheGraph.Layout == this.LayoutStart)
				this.DialogResult = DialogResult.Cancel;
			}
		else
			{
			this.TheGraph.Layout = this.LayoutStart;
			}
		this.Init.FormSave(this);
		this.Init.FileSave(this.IName);
		}

	private void PanelPush_Resize(object sender, EventArgs e)
		{
		int x = this.PanelPush.Width - 2*(75 + 8);
		this.PushOK.Location = new Point(x, 4);
		this.PushCancel.Location = new Point(x + 75 + 8, 4);
		}

	private void PictureGraph_SizeChanged(object sender, EventArgs e)
		{
		GraphDisplay();
		}

	private void GraphDisplay()
		{
		// Before Load the box passes through sizes that are not its own.
		if(this.LayoutStart == null || this.PictureGraph.Width < 1 || this.PictureGraph.Height < 1)
			return;
		Image old = this.PictureGraph.Image;
		this.PictureGraph.Image = this.TheGraph.Draw(this.PictureGraph.Width, this.PictureGraph.Height);
		if(old != null)
			old.Dispose();
		}

	/// <summary>
	/// The mouse position in chart units (fractions of the picture)
	/// </summary>
	private PointF ToChart(Point p)
		{
		return new PointF((float)p.X/Math.Max(1, this.PictureGraph.Width),
		                  (float)p.Y/Math.Max(1, this.PictureGraph.Height));
		}

	/// <summary>
	/// 1 over the title, 2 over the legend, 0 elsewhere
	/// </summary>
	private int HitItem(PointF p)
		{
		if(this.TheGraph.TitleArea.Contains(p))
			return 1;
		if(this.TheGraph.LegendArea.Contains(p))
			return 2;
		return 0;
		}

	private void PictureGraph_MouseDown(object sender, MouseEventArgs e)
		{
		if(e.Button != MouseButtons.Left)
			return;
		this.DragFrom = ToChart(e.Location);
		this.DragItem = HitItem(this.DragFrom);
		}

	private void PictureGraph_MouseMove(object sender, MouseEventArgs e)
		{
		PointF p = ToChart(e.Location);
		if(this.DragItem == 0)
			{
			this.PictureGraph.Cursor = (HitItem(p) == 0) ? Cursors.Default : Cursors.SizeAll;
			return;
			}
		float dx = p.X - this.DragFrom.X;
		float dy = p.Y - this.DragFrom.Y;
		this.DragFrom = p;
		if(this.DragItem == 1)
			{
			this.TheGraph.TitleX += dx;
			this.TheGraph.TitleY += dy;
			}
		else
			{
			this.TheGraph.LegendX += dx;
			this.TheGraph.LegendY += dy;
			}
		GraphDisplay();
		}

	private void PictureGraph_MouseUp(object sender, MouseEventArgs e)
		{
		this.DragItem = 0;
		}
	}
	}

/*
 * Printer choice before a Canvas is printed: lists the installed printers, starts on the one chosen
 * last time (kept in FormPrinter.Init) or the default one, and hands the choice back in Printer.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;

namespace Library
	{
	public class FormPrinter : Form
	{
	private string IName;
	public InitFile Init;
	private Sizer TheSizer;
	private float FontScale;
	private string the_printer;

	/// <summary>
	/// The printer chosen when the dialog ended with OK.
	/// </summary>
	public string Printer { get { return the_printer; } }

	#region Windows Form Designer generated code
	private System.Windows.Forms.Label LabelPrinter;
	private System.Windows.Forms.ComboBox ComboPrinter;
	private System.Windows.Forms.Button PushOK;
	private System.Windows.Forms.Button PushCancel;
	private CtrlStringTable TableMess;
	private CtrlLangDocument LangDocument;

	private void InitializeComponent()
		{
		this.LabelPrinter = new System.Windows.Forms.Label();
		this.ComboPrinter = new System.Windows.Forms.ComboBox();
		this.PushOK = new System.Windows.Forms.Button();
		this.PushCancel = new System.Windows.Forms.Button();
		this.TableMess = new CtrlStringTable();
		this.LangDocument = new CtrlLangDocument();
		this.SuspendLayout();
		//
		// LabelPrinter
		//
		this.LabelPrinter.Location = new System.Drawing.Point(12, 12);
		this.LabelPrinter.Name = "LabelPrinter";
		this.LabelPrinter.Size = new System.Drawing.Size(276, 16);
		this.LabelPrinter.TabIndex = 0;
		this.LabelPrinter.Text = "Printer:";
		//
		// ComboPrinter
		//
		this.ComboPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.ComboPrinter.Location = new System.Drawing.Point(12, 32);
		this.ComboPrinter.Name = "ComboPrinter";
		this.ComboPrinter.Size = new System.Drawing.Size(276, 21);
		this.ComboPrinter.TabIndex = 1;
		//
		// PushOK
		//
		this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.PushOK.Location = new System.Drawing.Point(132, 68);
		this.PushOK.Name = "PushOK";
		this.PushOK.Size = new System.Drawing.Size(75, 23);
		this.PushOK.TabIndex = 2;
		this.PushOK.Text = "OK";
		this.PushOK.UseVisualStyleBackColor = true;
		this.PushOK.Click += new System.EventHandler(this.PushOK_Click);
		//
		// PushCancel
		//
		this.PushCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.PushCancel.Location = new System.Drawing.Point(213, 68);
		this.PushCancel.Name = "PushCancel";
		this.PushCancel.Size = new System.Drawing.Size(75, 23);
		this.PushCancel.TabIndex = 3;
		this.PushCancel.Text = "Cancel";
		this.PushCancel.UseVisualStyleBackColor = true;
		//
		// TableMess
		//
		this.TableMess.Location = new System.Drawing.Point(12, 72);
		this.TableMess.Name = "TableMess";
		this.TableMess.Size = new System.Drawing.Size(52, 16);
		this.TableMess.TabIndex = 4;
		this.TableMess.Table = new StringTable(
			"<StringTable><ErrHeading Text=\"Error\" /><ErrPrinter Text=\"No printer is installed.\" /></StringTable>"
		);
		this.TableMess.TabStop = false;
		this.TableMess.Visible = false;
		//
		// LangDocument
		//
		this.LangDocument.Location = new System.Drawing.Point(68, 72);
		this.LangDocument.Name = "LangDocument";
		this.LangDocument.Size = new System.Drawing.Size(52, 16);
		this.LangDocument.TabIndex = 5;
		this.LangDocument.TabStop = false;
		this.LangDocument.Visible = false;
		//
		// FormPrinter
		//
		this.AcceptButton = this.PushOK;
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		this.CancelButton = this.PushCancel;
		this.ClientSize = new System.Drawing.Size(300, 103);
		this.Controls.Add(this.LangDocument);
		this.Controls.Add(this.TableMess);
		this.Controls.Add(this.PushCancel);
		this.Controls.Add(this.PushOK);
		this.Controls.Add(this.ComboPrinter);
		this.Controls.Add(this.LabelPrinter);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "FormPrinter";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Print";
		this.Load += new System.EventHandler(this.FormPrinter_Load);
		this.FormClosing +=
		   new System.Windows.Forms.FormClosingEventHandler
		      (this.FormPrinter_FormClosing);
		this.ResumeLayout(false);
		}
	#endregion

	public FormPrinter(XmlElement e)
		{
		// This constructor leaves IName, Init, TheSizer and the_printer unset; it only builds the
		// controls and hands them with e to LangManager.
		InitializeComponent();
		this.LangDocument.Add(typeof(FormMessageBox));
		LangManager.PushControl(e, this);
		}

	public FormPrinter(float font_scale)
		{
		InitializeComponent();
		this.LangDocument.Add(typeof(FormMessageBox));
		AssemblyInfo ai = new AssemblyInfo();
		// The init file path is built from ai.RPath and does not depend on the language data.
		this.IName = ai.RPath + "FormPrinter.Init";
		this.Init = new InitFile();
		this.TheSizer = new Sizer(this);
		this.FontScale = font_scale;
		// Starts empty, so Printer returns an empty string unless OK is clicked with a printer
		// selected.
		this.the_printer = String.Empty;
		}

	/// <summary>
	/// False, after a warning owned by parent_form, when no printer is installed.
	/// </summary>
	public bool CanOpen(Form parent_form)
		{
		// CanOpen only reads TableMess, which InitializeComponent fills, so it can be called
		// before the dialog is shown, with either constructor.
		bool state = PrinterSettings.InstalledPrinters.Count > 0;
		if(!state)
			{
			MyMessageBox.Show(parent_form, this.TableMess.Table["ErrPrinter"],
			                  this.TableMess.Table["ErrHeading"],
			                  MessageBoxButtons.OK, MessageBoxIcon.Warning, 1.0f,
			                  this.LangDocument.Document.DocumentElement);
			}
		return state;
		}

	private void FormPrinter_Load(object sender, EventArgs e)
		{
		this.TheSizer.Update(this.FontScale);
		this.TheSizer.FormSize(this.FontScale);
		// The form is sized by FontScale first, and then the saved init data is loaded and applied
		// to it.
		this.Init.FileLoad(this.IName);
		this.Init.FormLoad(this);

		string last = this.Init.GetString("Printer");
		string def = new PrinterSettings().PrinterName;
		this.ComboPrinter.Items.Clear();
		foreach(string name in PrinterSettings.InstalledPrinters)
			this.ComboPrinter.Items.Add(name);
		// The printer saved last time wins, then the system default, then the first in the list.
		// With printers A, B and C, a saved "X" and default "B", pick becomes 1. With no printers,
		// pick stays -1 and nothing is selected.
		int pick = this.ComboPrinter.Items.IndexOf(last);
		if(pick < 0) pick = this.ComboPrinter.Items.IndexOf(def);
		if(pick < 0 && this.ComboPrinter.Items.Count > 0) pick = 0;
		this.ComboPrinter.SelectedIndex = pick;
		}

	private void PushOK_Click(object sender, EventArgs e)
		{
		// SelectedItem is null when nothing is selected, so the choice falls back to an empty
		// string.
		this.the_printer = (string)this.ComboPrinter.SelectedItem ?? String.Empty;
		}

	private void FormPrinter_FormClosing(object sender, FormClosingEventArgs e)
		{
		// Only a non-empty choice confirmed with OK replaces the stored printer, so Cancel keeps
		// the earlier one. Window layout and file are saved on every close.
		if(this.DialogResult == DialogResult.OK && this.the_printer.Length > 0)
			this.Init.TokenSet("Printer", this.the_printer);
		this.Init.FormSave(this);
		this.Init.FileSave(this.IName);
		}
	}
}

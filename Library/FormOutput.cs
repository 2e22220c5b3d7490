/*
 * Shows the pages of a Canvas in a preview control, and lets the user sign signature hotspots,
 * print, and export them. The FormOutputMode constructor sets up the menus and buttons. The caller
 * then fills TheCanvas and ExportList before the form loads, because Load pushes the pages into
 * the preview and turns each export item into an Export submenu entry. GetExportFile is handed to
 * export items as a CallbackGetExportFile, so every format shares one overwrite prompt and one
 * store of last names. FormOutputExportXLS writes a template resource to the chosen file and then
 * inserts tab-separated rows into it through Jet OLE DB.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Library
	{
	// *************************************************************************

	public delegate string CallbackGetExportFile(Form parent_form,
	                                             string type, string filter);

	/// <summary>
	/// ShowAsWindow removes the OK/Cancel panel; ShowAsDialog hides the control box and the Close
	/// menu entry, so only OK or Cancel ends the dialog.
	/// </summary>
	public enum FormOutputMode { ShowAsWindow,
	                             ShowAsDialog,
	                           }

	// *************************************************************************

	    public class FormOutput : Form
	{
	/// <summary>
	/// Path of the initialization file; only the FormOutputMode constructor sets it.
	/// </summary>
	private string IName;
	/// <summary>
	/// Holds the form geometry and the last export names under keys "Export"+type; child dialogs
	/// get it as their Init.Parent.
	/// </summary>
	public InitFile Init;
	private FormOutputMode the_mode;

	public FormOutputMode TheMode { get { return the_mode; } }
	/// <summary>
	/// Must hold the pages before the form loads, since Load draws them into the preview.
	/// </summary>
	public Canvas TheCanvas;
	/// <summary>
	/// FormOutputExportItem entries; Load reads them only once, so items added after loading get no
	/// menu entry.
	/// </summary>
	public ArrayList ExportList;

	#region Windows Form Designer generated code
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.MenuStrip MenuMain;
	private System.Windows.Forms.ToolStripMenuItem MainFile;
	private System.Windows.Forms.ToolStripMenuItem MainFilePrint;
	private System.Windows.Forms.ToolStripSeparator MainFileLine0;
	private System.Windows.Forms.ToolStripMenuItem MainFileExport;
	private System.Windows.Forms.ToolStripSeparator MainFileLine1;
	private System.Windows.Forms.ToolStripMenuItem MainFileClose;
	private CtrlPreview PreviewOutput;
	private CtrlStringTable TableMess;
	private CtrlLangDocument LangDocument;
	private System.Windows.Forms.Panel PanelPush;
	private System.Windows.Forms.Button PushCancel;
	private System.Windows.Forms.Button PushOK;
	private System.Windows.Forms.ToolStripMenuItem MainFileExportPDF;

	protected override void Dispose( bool disposing )
		{
		if( disposing && components != null )
			{
			components.Dispose();
			}
		base.Dispose( disposing );
		}

	private void InitializeComponent()
		{
		System.ComponentModel.ComponentResourceManager resources =
		   new System.ComponentModel.ComponentResourceManager
		      (typeof(FormOutput));
		this.MenuMain = new System.Windows.Forms.MenuStrip();
		this.MainFile = new System.Windows.Forms.ToolStripMenuItem();
		this.MainFilePrint = new System.Windows.Forms.ToolStripMenuItem();
		this.MainFileLine0 = new System.Windows.Forms.ToolStripSeparator();
		this.MainFileExport = new System.Windows.Forms.ToolStripMenuItem();
		this.MainFileExportPDF = new System.Windows.Forms.ToolStripMenuItem();
		this.MainFileLine1 = new System.Windows.Forms.ToolStripSeparator();
		this.MainFileClose = new System.Windows.Forms.ToolStripMenuItem();
		this.PreviewOutput = new CtrlPreview();
		this.TableMess = new CtrlStringTable();
		this.LangDocument = new CtrlLangDocument();
		this.PanelPush = new System.Windows.Forms.Panel();
		this.PushCancel = new System.Windows.Forms.Button();
		this.PushOK = new System.Windows.Forms.Button();
		this.MenuMain.SuspendLayout();
		this.PanelPush.SuspendLayout();
		this.SuspendLayout();
		// 
		// MenuMain
		// 
		this.MenuMain.Items.AddRange
		   (new System.Windows.Forms.ToolStripItem[]
				{
			    this.MainFile
			   });
		this.MenuMain.Location = new System.Drawing.Point(0, 0);
		this.MenuMain.Name = "MenuMain";
		this.MenuMain.Size = new System.Drawing.Size(572, 24);
		this.MenuMain.TabIndex = 0;
		// 
		// MainFile
		// 
		this.MainFile.DropDownItems.AddRange
		   (new System.Windows.Forms.ToolStripItem[]
				{this.MainFilePrint,
				 this.MainFileLine0,
				 this.MainFileExport,
				 this.MainFileLine1,
				 this.MainFileClose });
		this.MainFile.Name = "MainFile";
		this.MainFile.Size = new System.Drawing.Size(35, 20);
		this.MainFile.Text = "File";
		// 
		// MainFilePrint
		// 
		this.MainFilePrint.Name = "MainFilePrint";
		this.MainFilePrint.Size = new System.Drawing.Size(152, 22);
		this.MainFilePrint.Text = "Print";
		this.MainFilePrint.Click +=
		   new System.EventHandler(this.MainFilePrint_Click);
		// 
		// MainFileLine0
		// 
		this.MainFileLine0.Name = "MainFileLine0";
		this.MainFileLine0.Size = new System.Drawing.Size(149, 6);
		// 
		// MainFileExport
		// 
		this.MainFileExport.DropDownItems.AddRange
		   (new System.Windows.Forms.ToolStripItem[]
				{this.MainFileExportPDF });
		this.MainFileExport.Name = "MainFileExport";
		this.MainFileExport.Size = new System.Drawing.Size(152, 22);
		this.MainFileExport.Text = "Export";
		// 
		// MainFileExportPDF
		// 
		this.MainFileExportPDF.Name = "MainFileExportPDF";
		this.MainFileExportPDF.Size = new System.Drawing.Size(152, 22);
		this.MainFileExportPDF.Text = "PDF";
		this.MainFileExportPDF.Click +=
		   new System.EventHandler(this.MainFileExportPDF_Click);
		// 
		// MainFileLine1
		// 
		this.MainFileLine1.Name = "MainFileLine1";
		this.MainFileLine1.Size = new System.Drawing.Size(149, 6);
		// 
		// MainFileClose
		// 
		this.MainFileClose.Name = "MainFileClose";
		this.MainFileClose.Size = new System.Drawing.Size(152, 22);
		this.MainFileClose.Text = "Close";
		this.MainFileClose.Click +=
		   new System.EventHandler(this.MainFileClose_Click);
		// 
		// PreviewOutput
		// 
		this.PreviewOutput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
		this.PreviewOutput.DrawBorder = false;
		this.PreviewOutput.DrawPaper = false;
		this.PreviewOutput.DrawShadow = true;
		this.PreviewOutput.Location = new System.Drawing.Point(4, 28);
		this.PreviewOutput.Name = "PreviewOutput";
		this.PreviewOutput.Size = new System.Drawing.Size(564, 268);
		this.PreviewOutput.TabIndex = 1;
		this.PreviewOutput.TabStop = false;
		this.PreviewOutput.TitleFont =
		    new System.Drawing.Font("Microsoft Sans Serif", 12F,
		                            System.Drawing.FontStyle.Bold);
		this.PreviewOutput.UseVisualStyleBackColor = false;
		this.PreviewOutput.HotSpot +=
		    new EventPreviewHotSpot(this.PreviewOutput_HotSpot);
		this.PreviewOutput.SizeChanged +=
		   new System.EventHandler(this.PreviewOutput_SizeChanged);
		// 
		// TableMess
		// 
		this.TableMess.Anchor = ((System.Windows.Forms.AnchorStyles)
		   ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.TableMess.Location = new System.Drawing.Point(460, 304);
		this.TableMess.Name = "TableMess";
		this.TableMess.Size = new System.Drawing.Size(52, 16);
		this.TableMess.TabIndex = 3;
		this.TableMess.Table =
		   new StringTable(
		      "<StringTable><AskHeading Text=\"Question\" /><AskOverwrite Text=\"The file already exists. Replace it?\" /><AskRemoveSig Text=\"Remove this signature?\" /><ErrExport Text=\"The pages could not be exported.\" /><ErrHeading Text=\"Error\" /><ErrOutput Text=\"There are no pages to output.\" /><ErrPrinter Text=\"The pages could not be printed.\" /></StringTable>"
		   );
		this.TableMess.TabStop = false;
		this.TableMess.Visible = false;
		// 
		// LangDocument
		// 
		this.LangDocument.Anchor = ((System.Windows.Forms.AnchorStyles)
		   ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.LangDocument.Location = new System.Drawing.Point(516, 304);
		this.LangDocument.Name = "LangDocument";
		this.LangDocument.Size = new System.Drawing.Size(52, 16);
		this.LangDocument.TabIndex = 4;
		this.LangDocument.TabStop = false;
		this.LangDocument.Visible = false;
		// 
		// PanelPush
		// 
		this.PanelPush.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
		this.PanelPush.Controls.Add(this.PushCancel);
		this.PanelPush.Controls.Add(this.PushOK);
		this.PanelPush.Location = new System.Drawing.Point(208, 300);
		this.PanelPush.Name = "PanelPush";
		this.PanelPush.Size = new System.Drawing.Size(156, 24);
		this.PanelPush.TabIndex = 2;
		// 
		// PushCancel
		// 
		this.PushCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.PushCancel.Location = new System.Drawing.Point(80, 0);
		this.PushCancel.Name = "PushCancel";
		this.PushCancel.Size = new System.Drawing.Size(75, 23);
		this.PushCancel.TabIndex = 1;
		this.PushCancel.Text = "Cancel";
		this.PushCancel.UseVisualStyleBackColor = true;
		// 
		// PushOK
		// 
		this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.PushOK.Location = new System.Drawing.Point(0, 0);
		this.PushOK.Name = "PushOK";
		this.PushOK.Size = new System.Drawing.Size(75, 23);
		this.PushOK.TabIndex = 0;
		this.PushOK.Text = "OK";
		this.PushOK.UseVisualStyleBackColor = true;
		// 
		// FormOutput
		// 
		this.AcceptButton = PushOK;
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		this.CancelButton = PushCancel;
		this.ClientSize = new System.Drawing.Size(572, 326);
		this.Controls.Add(this.PanelPush);
		this.Controls.Add(this.LangDocument);
		this.Controls.Add(this.TableMess);
		this.Controls.Add(this.PreviewOutput);
		this.Controls.Add(this.MenuMain);
		this.MainMenuStrip = this.MenuMain;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.MinimumSize = new System.Drawing.Size(580, 320);
		this.Name = "FormOutput";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition =
		   System.Windows.Forms.FormStartPosition.Manual;
		this.Text = "Output";
		this.Load += new System.EventHandler(this.FormOutput_Load);
		this.FormClosing +=
		   new System.Windows.Forms.FormClosingEventHandler
		      (this.FormOutput_FormClosing);
		this.MenuMain.ResumeLayout(false);
		this.MenuMain.PerformLayout();
		this.PanelPush.ResumeLayout(false);
		this.ResumeLayout(false);
		this.PerformLayout();
		}
	#endregion

	/// <summary>
	/// Registers the same child form types as the other constructor and passes e and the form to
	/// LangManager.PushControl; it sets no mode, Init, TheCanvas or ExportList.
	/// </summary>
	public FormOutput(XmlElement e)
		{
		InitializeComponent();
		// These types let LangDocument carry the text for the child dialogs, which later receive
		// its DocumentElement through PullControl or MyMessageBox.
		this.LangDocument.Add(new Type[]
		   { typeof(FormMessageBox),
		     typeof(FormCanvas),
		     typeof(FormSignature),
		     typeof(FormPrinter),
		   });
		LangManager.PushControl(e, this);
		}

	public FormOutput(FormOutputMode the_mode)
		{
		InitializeComponent();
		this.LangDocument.Add(new Type []
		   { typeof(FormMessageBox),
		     typeof(FormCanvas),
		     typeof(FormSignature),
		     typeof(FormPrinter),
		   });
		AssemblyInfo ai = new AssemblyInfo();
		this.IName = ai.RPath + @"LibFormOutput.Init";
		this.Init = new InitFile();

		this.the_mode = the_mode;
		// In window mode the Close menu entry ends the form; in dialog mode the OK/Cancel buttons
		// do, through AcceptButton and CancelButton.
		switch(this.the_mode)
			{
			case FormOutputMode.ShowAsWindow :
				this.Controls.Remove(this.PanelPush);
				break;

			case FormOutputMode.ShowAsDialog :
				this.ControlBox = false;
				this.MainFile.DropDown.Items.Remove(this.MainFileLine1);
				this.MainFile.DropDown.Items.Remove(this.MainFileClose);
				break;
			}

		TheCanvas = new Canvas();
		ExportList = new ArrayList();
		}

	private void FormOutput_Load(object sender, EventArgs e)
		{
		//
		// Load Initialization File
		//
		this.Init.FileLoad(this.IName);
		this.Init.FormLoad
		    (this, new FormSize(FormSizeMode.Ratio, 0.8f,
		                        FormSizeMode.Ratio, 0.9f));

		//
		// Import Page(s) to Preview Control
		//
		this.TheCanvas.DrawResolution =
		   this.PreviewOutput.PixelPerInch
		      (this.TheCanvas.PageMaxWidth/(decimal)1440);
		// DrawResolution must be set before ToPreview draws the pages; for example, a PageMaxWidth
		// of 12240 gives 12240/1440 = 8.5 as the argument to PixelPerInch.
		this.TheCanvas.ToPreview(this.PreviewOutput);

		//
		// Add Exporter to Menu
		//
		foreach(FormOutputExportItem item in this.ExportList)
			{
			// Every item shares one click handler, which gets the item back from the
			// ExportMenuItem sender; Ext is the visible label.
			this.MainFileExport.DropDown.Items.Add
			   (new ExportMenuItem
			       (new EventHandler(this.MainFileExportMenu_Click),
			        item.Ext, item));
			}
		}

	private void FormOutput_FormClosing
		   (object sender, FormClosingEventArgs e)
		{
		//
		// Save Initialization File
		//
		this.Init.FormSave(this);
		// FormSave comes first so the file written holds the current geometry.
		this.Init.FileSave(this.IName);
		}

	private void MainFilePrint_Click(object sender, EventArgs e)
		{
		// With no pages there is nothing to print, so only the error box appears.
		if(this.TheCanvas.PageTotal == 0)
			{
			ErrorOutput(this);
			return;
			}

		FormPrinter form = new FormPrinter(1);
		LangManager.PullControl(this.LangDocument.Document.DocumentElement,
		                        form);
		// Chaining Init lets the printer dialog keep its settings in this form's file.
		form.Init.Parent = Init;
		if(form.CanOpen(this) && form.ShowDialog(this) == DialogResult.OK)
			{
			this.Cursor = Cursors.WaitCursor;
		    try
		        {
			    // Printing uses a fresh canvas reset to the chosen printer, so the preview canvas
			    // keeps its screen DrawResolution; a true Status takes the catch path to
			    // ErrorPrinter.
			    Canvas canvas = new Canvas();
			    canvas.Reset(form.Printer);
			    if(canvas.Status())
			        throw new Exception("Status Error");
			    canvas.Import(this.TheCanvas);
			    // Copied so the print canvas uses the same position setting as the preview canvas.
			    canvas.PrintPos = this.TheCanvas.PrintPos;
			    canvas.Print(this.Text, this,
			                 this.LangDocument.Document.DocumentElement);
			    // Reached only when printing succeeds; on an exception the catch runs instead, and
			    // the cursor is restored either way.
			    canvas.Reset();
			    }
			catch
			    {
			    ErrorPrinter(this);
			    }
			this.Cursor = Cursors.Default;
			}
		}

	private void MainFileExportPDF_Click(object sender, EventArgs e)
		{
		if(this.TheCanvas.PageTotal == 0)
			{
			ErrorOutput(this);
			return;
			}

		// An empty result means the user cancelled the dialog, so nothing is exported.
		string name = GetExportFile
		                  (this, "PDF",
		                   "Adobe PDF Files (*.PDF)|*.PDF");
		if(name.Length > 0)
			{
			// Lets the form repaint after the save dialog closes and before the export starts.
			Application.DoEvents();
			this.Cursor = Cursors.WaitCursor;
			try
			    {
			    //
			    // Export To PDF
			    //
			    this.TheCanvas.ExportToPDF(name);
			    }
			catch
			    {
			    ErrorExport(this);
			    }
			this.Cursor = Cursors.Default;
			}
		}

	private void MainFileExportMenu_Click(object sender, EventArgs e)
		{
		if(this.TheCanvas.PageTotal == 0)
			{
			ErrorOutput(this);
			return;
			}

		ExportMenuItem menu = (ExportMenuItem)sender;
		// Export returns true on failure, so true brings up the export error box.
		if(menu.ExportItem.Export
		       (this, new CallbackGetExportFile(this.GetExportFile)))
			ErrorExport(this);
		}

	private void MainFileClose_Click(object sender, EventArgs e)
		{
		this.Close();
		}

	private void PreviewOutput_SizeChanged(object sender, EventArgs e)
		{
		//
		// If Pages(s) Previewed
		//
		if(this.PreviewOutput.Count > 0)
			{
			// The resolution is recomputed on every resize, but pages are redrawn only when the
			// integer result changes, which saves redrawing on small resizes.
			int resolution = this.PreviewOutput.PixelPerInch
			                    ((decimal)this.TheCanvas.PageMaxWidth/
			                    (decimal)1440);
			if(this.TheCanvas.DrawResolution != resolution)
				{
				//
				// Change Export Resolution
				//
				this.TheCanvas.DrawResolution = resolution;

				//
				// Redraw Page(s)
				//
				this.Cursor = Cursors.WaitCursor;
				for(int j = this.TheCanvas.PageTotal, i = 0; i < j; i++)
					{
					// Canvas pages are numbered from 1 and preview slots from 0, hence i+1.
					this.PreviewOutput[i] = this.TheCanvas.Draw(i+1);
					}
				this.Cursor = Cursors.Default;
				}
			}
		}

	private void PreviewOutput_HotSpot(object tag)
		{
		// Tags of other types are ignored.
		if(tag is CanvasSigTag)
			{
			CanvasSigTag cst = (CanvasSigTag)tag;
			CanvasSigCap csc = this.TheCanvas.GetSigCap(cst.name);
			bool resign = false;
			// A certify tag can't be signed or cleared here; the click does nothing.
			if(cst.certify == false)
				{
				// A signed field can only be cleared after a Yes; an unsigned one opens the
				// capture dialog.
				if(csc.signed == true)
					{
					string head = this.TableMess.Table["AskHeading"];
					string text = this.TableMess.Table["AskRemoveSig"];
					if(MyMessageBox.Show
					      (this, text, head, MessageBoxButtons.YesNo,
					       MessageBoxIcon.Question, 1,
					       this.LangDocument.Document.DocumentElement) ==
					   DialogResult.Yes)
						{
						csc.signed = false;
						csc.bitmap = null;
						resign = true;
						}
					}
				else
					{
					FormSignature form = new FormSignature();
					LangManager.PullControl
					      (this.LangDocument.Document.DocumentElement,
					       form);
					form.Init.Parent = this.Init;
					// Ratio, baseline and pen color come from the tag, so the captured bitmap
					// matches the field it fills.
					form.Ratio = cst.ratio;
					form.Base = cst.baseline;
					form.CPen = cst.color;
					if(form.CanOpen(this) &&
					   form.ShowDialog(this) == DialogResult.OK)
						{
						csc.signed = true;
						csc.bitmap = form.Signature;
						resign = true;
						}
					}
				}

			// Only a change is written back, and just the affected page is redrawn; cst.page is
			// 1-based.
			if(resign == true)
				{
				this.TheCanvas.SetSigCap(cst.name, csc);
				this.PreviewOutput[cst.page-1] =
				   this.TheCanvas.Draw(cst.page);
				}
			}
		}

	//
	// Error Boxes
	//

	private void ErrorOutput(Form parent_form)
		{
		// All three error boxes take their heading and text from TableMess and the language
		// document, so each message appears in the current language.
		string
		    head = this.TableMess.Table["ErrHeading"],
		    text = this.TableMess.Table["ErrOutput"];
		MyMessageBox.Show(parent_form, text, head, MessageBoxButtons.OK,
		                  MessageBoxIcon.Exclamation, 1,
		                  LangDocument.Document.DocumentElement);
		}

	private void ErrorPrinter(Form parent_form)
		{
		string
		    head = this.TableMess.Table["ErrHeading"],
		    text = this.TableMess.Table["ErrPrinter"];
		MyMessageBox.Show(parent_form, text, head, MessageBoxButtons.OK,
		                  MessageBoxIcon.Exclamation, 1,
		                  LangDocument.Document.DocumentElement);
		}

	private void ErrorExport(Form parent_form)
		{
		string
		    head = this.TableMess.Table["ErrHeading"],
		    text = this.TableMess.Table["ErrExport"];
		MyMessageBox.Show(parent_form, text, head, MessageBoxButtons.OK,
		                  MessageBoxIcon.Exclamation, 1,
		                  LangDocument.Document.DocumentElement);

		}

	//
	// Export File Name Selection Utility
	//

	private string GetExportFile(Form parent_form, string type, string filter)
		{
		string name = String.Empty;

		SaveFileDialog dlg = new SaveFileDialog();
		dlg.Filter = filter;
		// Starts from the last name saved for this type, e.g. key "ExportPDF" for PDF.
		dlg.FileName = this.Init.GetString("Export"+type);
		// The dialog's own overwrite prompt is off because the loop below asks with translated
		// text.
		dlg.OverwritePrompt = false;
		dlg.RestoreDirectory = true;
		// Answering No to the overwrite question reopens the dialog; Cancel leaves name empty.
		while(dlg.ShowDialog(parent_form) == DialogResult.OK)
			{
			//
			// Overwrite Existing?
			//
			string sfile = dlg.FileName, head, text;
			if(File.Exists(sfile))
				{
				head = this.TableMess.Table["AskHeading"];
				text = this.TableMess.Table["AskOverwrite"];
				if(MyMessageBox.Show(parent_form, text, head,
				                     MessageBoxButtons.YesNo,
				                     MessageBoxIcon.Question, 1,
				                     this.LangDocument.Document.DocumentElement)
				   != DialogResult.Yes)
					continue;
				// The XOR clears ReadOnly here because the test above shows the bit is set, so the
				// file can then be written.
				if((File.GetAttributes(sfile) & FileAttributes.ReadOnly) ==
				   FileAttributes.ReadOnly)
					{
				    File.SetAttributes
				           (sfile, File.GetAttributes(sfile) ^
				                   FileAttributes.ReadOnly);
					}
				}

			//
			// Save Export File Name
			//
			this.Init.TokenSet("Export"+type, sfile);

			//
			// Save & Return File Name
			//
			name = sfile;
			break;
			}

		return name;
		}

	//
	// Export Menu Item
	//

	private class ExportMenuItem : ToolStripMenuItem
		{
		/// <summary>
		/// The exporter this menu entry runs when clicked.
		/// </summary>
		public FormOutputExportItem ExportItem;

		public ExportMenuItem(EventHandler Click, string Text,
		                      FormOutputExportItem ExportItem)
			{
			this.Click += Click;
			this.Text = Text;
			this.ExportItem = ExportItem;
			}
	    }
	}

	// *************************************************************************

	public abstract class FormOutputExportItem
		{
		/// <summary>
		/// Ext is the menu label; Text is stored but not read in this document.
		/// </summary>
		public string Ext, Text;

		public FormOutputExportItem(string Ext, string Text)
			{
			this.Ext = Ext;
			this.Text = Text;
			}

		/// <summary>
		/// Both return true on failure and false on success or cancel.
		/// </summary>
		public abstract bool Export(Form parent_form,
		                            CallbackGetExportFile GetExportFile);
		public abstract bool Write(string name);
		}

	// *************************************************************************

	public class FormOutputExportXLS : FormOutputExportItem
		{
		/// <summary>
		/// Joined as RPath+RName+"|"+RFile to name the template handed to ResLoad.Extract.
		/// </summary>
		public string RPath, RName, RFile;
		public string Sheet;
		/// <summary>
		/// One string per spreadsheet row, fields split by tabs.
		/// </summary>
		public ArrayList Data;

		public FormOutputExportXLS(string RPath, string RName, string RFile,
		                           string Sheet)
		    : base("XLS", "Microsoft Excel")
			{
			this.RPath = RPath;
			this.RName = RName;
			this.RFile = RFile;
			this.Sheet = Sheet;
			Data = new ArrayList();
			}

		//
		// Do Export Operation
		//

		public override bool Export(Form parent_form,
		                            CallbackGetExportFile GetExportFile)
			{
			bool error = false;

			string name =
			    GetExportFile(
			        parent_form, "XLS",
			        "Microsoft Excel Spreadsheet (*.XLS)|*.XLS");
			if(name.Length > 0)
				{
				Application.DoEvents();
				parent_form.Cursor = Cursors.WaitCursor;

				error = Write(name);

				parent_form.Cursor = Cursors.Default;
				}

			return error;
			}

		//
		// Write File
		//

		public override bool Write(string name)
			{
			bool error = false;
			System.Data.OleDb.OleDbConnection conn = null;

			try
			    {
				//
				// Extract Resource
				//
				ResLoad res = new ResLoad();
				// The template is written to the target name first; the OLE DB connection then
				// opens that file as the spreadsheet.
				res.Extract(this.RPath+this.RName+"|"+this.RFile, name);

				//
				// Connect Spreadsheet
				//
				string connstr =
				        "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" +
				        name + "; Extended Properties=Excel 8.0;";
			    conn =
			        new System.Data.OleDb.OleDbConnection(connstr);
				conn.Open();

				//
				// Import Data
				//
				for(int j = this.Data.Count, i = 0; i < j; i++)
				    {
				    // A non-string element throws on the cast, which makes Write return true.
				    string row = (string)this.Data[i];

				    //
				    // Delimitate Fields
				    //
				    string[] fields;
				    // "a\t\tb" splits into three fields: "a", "" and "b".
				    fields = row.Split(new char [] { '\t' });

				    System.Data.OleDb.OleDbCommand command =
				        new System.Data.OleDb.OleDbCommand();
				    command.Connection = conn;

				    string vals = String.Empty;
				    foreach(string item in fields)
				        {
				        if(vals.Length > 0)
				            vals += ",";
				        // One positional ? per field; OLE DB fills them in order, so the @p names
				        // only need to differ. Empty fields are sent as " ", so "a\t\tb" yields
				        // "?,?,?" with "a", " ", "b".
				        vals += "?";
				        command.Parameters.AddWithValue
				            ("@p"+command.Parameters.Count,
				             item.Length == 0 ? " " : item);
				        }

				    //
				    // Import Single Row
				    //
				    command.CommandText =
				        "INSERT INTO `"+Sheet.Replace("`", String.Empty)+
				        "$` VALUES ("+ vals+")";
				    command.ExecuteNonQuery();
				    }

				//
				// Disconnect From Spreadsheet
				//
				conn.Close();
			    }
			catch
			    {
			    // Any failure, whether extracting, opening or inserting, makes Write return true.
			    if(conn != null)
			        conn.Close();
			    error = true;
			    }

			return error;
			}
		}

	// *************************************************************************
}

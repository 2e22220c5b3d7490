/*
 * Captures a handwritten signature from a pen tablet into a label and turns the drawing into a
 * scaled bitmap that callers read through Signature. On load, every tablet is listed in the Device
 * menu and the saved or first device is started. On closing, the tablet is stopped and the active
 * device name and window state are saved. TabletStart is the one path that opens a device, and it
 * sets DevName, DevNum, the enabled controls and the checked menu item together. OK runs the
 * conversion and sets the dialog result.
 */
namespace Library
{
using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;




public class FormSignature : Form
{
	/// <summary>
	/// A Device menu entry that carries the device index and surface size, so a click can restart
	/// the tablet without looking the device up again.
	/// </summary>
	private class MyMenuItem : ToolStripMenuItem
	{
		public int DevNum;
		public int XSize;						// tablet size in inches
		public int YSize;
		public MyMenuItem(EventHandler Click,string DevName,int DevNum,int XSize,int YSize)
			{
			this.Click += Click;
			this.Text = DevName;
			this.DevNum = DevNum;

			this.XSize = XSize;
			this.YSize = YSize;
			}						
	}

private string IName;											// init filename
public InitFile Init;											// init file
private string DevName;											// name of active device
private int DevNum;												// number of active device

public float Ratio;												// ratio of final image
public float Base;												// base to final image
public Color CPen;												// pen color
public Color CPaper;											// tablet clear color

private Bitmap the_bitmap;										// result bitmap
private WinTabCapture the_tablet;								// winTab interface

private IContainer components; // required by designer

private Button PushCancel;
private Button PushOK;
private MenuStrip MenuMain;
private ToolStripMenuItem MainDevice;
private ToolStripMenuItem MainImage;
private ToolStripMenuItem MainImageClear;

private Label LabelCapture;

private CtrlStringTable TableMess;
private CtrlLangDocument LangDocument;



protected override void Dispose( bool disposing )
	{
	if( disposing && (components != null) )	components.Dispose();
	base.Dispose( disposing );
	}

private void InitializeComponent()									// form items
	{
        this.PushCancel = new System.Windows.Forms.Button();
        this.PushOK = new System.Windows.Forms.Button();
        this.MenuMain = new System.Windows.Forms.MenuStrip();
        this.MainDevice = new System.Windows.Forms.ToolStripMenuItem();
        this.MainImage = new System.Windows.Forms.ToolStripMenuItem();
        this.MainImageClear = new System.Windows.Forms.ToolStripMenuItem();
        this.LabelCapture = new System.Windows.Forms.Label();
        this.TableMess = new Library.CtrlStringTable();
        this.LangDocument = new Library.CtrlLangDocument();
        this.MenuMain.SuspendLayout();
        this.SuspendLayout();
        // 
        // PushCancel
        // 
        this.PushCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.PushCancel.Location = new System.Drawing.Point(132, 220);
        this.PushCancel.Name = "PushCancel";
        this.PushCancel.Size = new System.Drawing.Size(75, 23);
        this.PushCancel.TabIndex = 3;
        this.PushCancel.Text = "Cancel";
        this.PushCancel.UseVisualStyleBackColor = true;
        // 
        // PushOK
        // 
        this.PushOK.Location = new System.Drawing.Point(52, 220);
        this.PushOK.Name = "PushOK";
        this.PushOK.Size = new System.Drawing.Size(75, 23);
        this.PushOK.TabIndex = 2;
        this.PushOK.Text = "OK";
        this.PushOK.UseVisualStyleBackColor = true;
        this.PushOK.Click += new System.EventHandler(this.PushOK_Click);
        // 
        // MenuMain
        // 
        this.MenuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MainDevice,
            this.MainImage});
        this.MenuMain.Location = new System.Drawing.Point(0, 0);
        this.MenuMain.Name = "MenuMain";
        this.MenuMain.Size = new System.Drawing.Size(262, 24);
        this.MenuMain.TabIndex = 0;
        // 
        // MainDevice
        // 
        this.MainDevice.Name = "MainDevice";
        this.MainDevice.Size = new System.Drawing.Size(51, 20);
        this.MainDevice.Text = "Device";
        // 
        // MainImage
        // 
        this.MainImage.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MainImageClear});
        this.MainImage.Name = "MainImage";
        this.MainImage.Size = new System.Drawing.Size(49, 20);
        this.MainImage.Text = "Image";
        // 
        // MainImageClear
        // 
        this.MainImageClear.Name = "MainImageClear";
        this.MainImageClear.Size = new System.Drawing.Size(110, 22);
        this.MainImageClear.Text = "Clear";
        this.MainImageClear.Click += new System.EventHandler(this.MainImageClear_Click);
        // 
        // LabelCapture
        // 
        this.LabelCapture.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.LabelCapture.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.LabelCapture.Location = new System.Drawing.Point(12, 32);
        this.LabelCapture.Name = "LabelCapture";
        this.LabelCapture.Size = new System.Drawing.Size(240, 180);
        this.LabelCapture.TabIndex = 1;
        this.LabelCapture.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        // 
        // TableMess
        // 
        this.TableMess.Location = new System.Drawing.Point(0, 224);
        this.TableMess.Name = "TableMess";
        this.TableMess.Size = new System.Drawing.Size(52, 16);
        this.TableMess.TabIndex = 4;
        this.TableMess.Table = new Library.StringTable(
            "<StringTable><ErrDevice Text=\"No signature tablet found.\" /><ErrHeading Text=\"Error\" /><ErrOpen Text=\"Cannot open the signature tablet.\" /><HintCapture Text=\"Choose a tablet from the Device menu.\" /></StringTable>"
        );
        this.TableMess.TabStop = false;
        this.TableMess.Visible = false;
        // 
        // LangDocument
        // 
        this.LangDocument.Location = new System.Drawing.Point(208, 224);
        this.LangDocument.Name = "LangDocument";
        this.LangDocument.Size = new System.Drawing.Size(52, 16);
        this.LangDocument.TabIndex = 5;
        this.LangDocument.TabStop = false;
        this.LangDocument.Visible = false;
        // 
        // FormSignature
        // 
        this.AcceptButton = this.PushOK;
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.CancelButton = this.PushCancel;
        // The caption comes before the size: Mono sizes a form without a control box and
        // without a caption text as one without a title bar, and keeps that size.
        this.Text = "Signature Capture";
        this.ClientSize = new System.Drawing.Size(262, 248);
        this.ControlBox = false;
        this.Controls.Add(this.LangDocument);
        this.Controls.Add(this.TableMess);
        this.Controls.Add(this.LabelCapture);
        this.Controls.Add(this.PushCancel);
        this.Controls.Add(this.PushOK);
        this.Controls.Add(this.MenuMain);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MainMenuStrip = this.MenuMain;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "FormSignature";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.Load += new System.EventHandler(this.FormSignature_Load);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSignature_FormClosing);
        this.MenuMain.ResumeLayout(false);
        this.MenuMain.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

	}





//----------------------------------------------------------------------------
// form specific code
//----------------------------------------------------------------------------

public FormSignature(XmlElement e)								// init with language
	{
	InitializeComponent();

	LangDocument.Add(typeof(FormMessageBox));

	LangManager.PushControl(e,this);
	}





public FormSignature()										// init in english
	{
	InitializeComponent();

	LangDocument.Add(typeof(FormMessageBox));

	AssemblyInfo R = new AssemblyInfo();
	this.IName = R.RPath + "FormSignature.Init";
	this.Init = new InitFile();

	this.DevName = String.Empty;
	this.DevNum = -1;

	Ratio = 4.0f;							// standard scan of of 400 points per inch (96*4.1666)
	Base = 0.65f;							// don't go all the way to the bottom
	this.CPen = Color.Black;
	this.CPaper = Color.White;

	this.the_bitmap = null;

	this.the_tablet = null;					// can lock up on MediaMouse
	try
		{
		// A failure here is swallowed and leaves the_tablet null, so HasDevice and CanOpen report
		// no device.
		the_tablet = new WinTabCapture();
		}
	catch
		{
		}
	}




public Bitmap Signature										// access bitmap
	{
	get	{											// value in bitmap coords
		return( this.the_bitmap ); 
		}
	set	{
		// Assigning disposes the previous bitmap, and Load assigns null. A caller that keeps a
		// returned Signature must copy it before the dialog is shown again.
		if( this.the_bitmap != null ) the_bitmap.Dispose();
		this.the_bitmap = value;
		}
	}




public bool HasDevice												// if tablet opened
	{
	get	{
		bool R = false;

		if( this.the_tablet != null )
			if( this.the_tablet.TheList.List.Count > 0 ) R = true;

		return( R );
		}
	}




/// <summary>
/// Returns false and shows a warning owned by parent_form when no tablet is listed, so callers
/// check it before showing the dialog.
/// </summary>
public bool CanOpen( Form parent_form )								// check valid dialog
	{
	bool state = HasDevice;

	if( !state )													// no valid tablets
		{
		string T = TableMess.Table["ErrHeading"];
		String M = TableMess.Table["ErrDevice"];
		MyMessageBox.Show( parent_form,M,T,MessageBoxButtons.OK,MessageBoxIcon.Warning,
						1.0f,LangDocument.Document.DocumentElement );
		}

	return( state );
	}





//----------------------------------------------------------------------------
// delegate event calls
//----------------------------------------------------------------------------

private void FormSignature_Load( object sender,EventArgs e )	// form load
	{
	this.Signature = null;
	Init.FileLoad(IName);										// read the file
	Init.FormLoad(this);

	string dname = Init.GetString("DeviceName");				// recent device
	string name = String.Empty;									// working variables
	int cdev = -1;
	int csize = -1;
	int stall = -1;

	this.MainDevice.DropDown.Items.Clear();
	for(int i=0,n=this.the_tablet.TheList.List.Count;i<n;i++)
		{
		WinTabDevice D = (WinTabDevice)this.the_tablet.TheList.List[i];		// store properties
		string dn = D.Name;
		int xn = D.Surface.Width;
		int yn = D.Surface.Height;

		this.MainDevice.DropDown.Items.Add( new MyMenuItem(new EventHandler(DeviceSelect),dn,i,xn,yn) );

		// The first device becomes the default, and any later device whose name matches the saved
		// one, ignoring case, replaces it. With duplicate names the last match wins.
		if( (i == 0) || (String.Compare(dname,dn,true) == 0) )	// record recent device
			{
			name = dn;
			cdev = i;
			csize = xn;
			stall = yn;
			}
		}

	TabletStart(name,cdev,csize,stall);							// start recently used device
	}




private void FormSignature_FormClosing( object sender,FormClosingEventArgs e )
	{
	TabletStop();												// stop the device

	// DevName is empty after a failed open, so the next load falls back to the first device.
	Init.TokenSet("DeviceName",this.DevName);					// item devices
	Init.FormSave(this);										// save the init params

	Init.FileSave(IName);										// write the file
	}




private void DeviceSelect( object sender,EventArgs e )		// select button
	{
	MyMenuItem I = (MyMenuItem)sender;
	// Reselecting the running device does nothing. After a failed open DevNum is -1, so picking
	// the same device tries it again.
	if( this.DevNum != I.DevNum ) TabletStart( I.Text,I.DevNum,I.XSize,I.YSize );
	}




private void MainImageClear_Click( object sender,EventArgs e )	// done
	{
	this.the_tablet.Clear();
	}




private void PushOK_Click( object sender,EventArgs e )			// ok button
	{
    Bitmap temp = new Bitmap(this.the_tablet.TheBitmap);              //  creates a bitmap of the existing bitmap because with the grid off, it was an indexed file format, & GetBltPixel would fail...

	try
		{
		// A failed conversion closes the dialog as Cancel instead of raising, and Signature keeps
		// its earlier value, which is null after Load.
		this.Signature = Imaging.Signature( temp,this.CPaper,this.Ratio,this.Base );
		this.DialogResult = DialogResult.OK;
		}
	catch
		{
		this.DialogResult = DialogResult.Cancel;
		}

	temp.Dispose();
	}




private void EnableOff()
	{
	this.MainImage.Enabled = false;
	this.PushOK.Enabled = false;
	// Cancel stays enabled in both states, so the dialog can always be closed.
	this.PushCancel.Enabled = true;
	}




private void EnableOn()
	{
	this.MainImage.Enabled = true;
	this.PushOK.Enabled = true;
	this.PushCancel.Enabled = true;
	}




private void TabletStart( string dname,int dnum,int xsize,int ysize )		// device command
	{
	TabletStop();

	bool bad_open = false;

	// Scales the drawing by the device's surface width: a width of 5 gives 400 / 5 = 80.
	float ratio = 400.0f/xsize;					// drawing tablet size
												// 5 lines per inch, paging lines are soft not hard as in ink
	int margin = 2;								// clear margin for signature
	int left = 2;
	int top = 2;

	// Takes four margins off each dimension, so the 240 by 180 label gives a 232 by 172 rectangle
	// at (2,2).
	int width = this.LabelCapture.Size.Width-4*margin;
	int height = this.LabelCapture.Size.Height-4*margin;

	try
		{
                this.the_tablet.Open(dnum,this.LabelCapture,
                      new Rectangle(left,top,width,height),ratio,margin,this.CPen,this.CPaper);
		}
	catch
		{
		string T = TableMess.Table["ErrHeading"];
		string M = TableMess.Table["ErrOpen"];
		MyMessageBox.Show( this,M,T,MessageBoxButtons.OK,MessageBoxIcon.Exclamation,
						1.0f,LangDocument.Document.DocumentElement );
		bad_open = true;
		}

	if( bad_open )
		{
		// A failed open disables OK and the Image menu so no conversion runs without a device, and
		// shows the capture hint.
		EnableOff();
		LabelCapture.Text = TableMess.Table["HintCapture"];
		this.DevName = String.Empty;
		this.DevNum = -1;
		}
	else
		{
		LabelCapture.Text = String.Empty;
		EnableOn();
		this.DevName = dname;
		this.DevNum = dnum;
		}

	// Menu indices match device numbers because Load adds the items in list order. Only the active
	// device is checked, and none is checked after a failure.
	int ndev = this.MainDevice.DropDown.Items.Count;			// set radio buttons
	for(int i=0;i<ndev;i++)
		{
		bool cstate = false;
		if( i == this.DevNum ) cstate = true;

		((ToolStripMenuItem)this.MainDevice.DropDown.Items[i]).Checked = cstate;
		}
	}




private void TabletStop()									// device command
	{
	this.the_tablet.Close();
	}

};
}

/*
 * Shows a fixed dialog with three radio buttons that record a document's signature state, and
 * restores and stores its window position through an init file. The state goes in and out only
 * through TheState, as 0, 1 or 2. The load handler reads the file before applying it to the form.
 * The closing handler captures the form before writing the file.
 */
namespace Library
{
using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;




public class FormCertify : Form
{
private IContainer components; // required by designer

private Button PushCancel;
private Button PushOK;
private RadioButton RadioSigNo;
private RadioButton RadioSigCertify;
private RadioButton RadioSigYes;

private string IName;											// init filename
public InitFile Init;											// init file



protected override void Dispose( bool disposing )				// form clean up
	{
	if( disposing && (components != null) ) components.Dispose();
	base.Dispose( disposing );
	}
//-----------------------------------------------------------------------------




private void InitializeComponent()									// form items
	{
	this.PushCancel = new Button();
	this.PushOK = new Button();
	this.RadioSigNo = new RadioButton();
	this.RadioSigCertify = new RadioButton();
	this.RadioSigYes = new RadioButton();
	this.SuspendLayout();

	this.PushCancel.DialogResult = DialogResult.Cancel;
	this.PushCancel.Location = new System.Drawing.Point(96,84);
	this.PushCancel.Name = "PushCancel";
	this.PushCancel.Size = new System.Drawing.Size(75,23);
	this.PushCancel.TabIndex = 4;
	this.PushCancel.Text = "Cancel";
	this.PushCancel.UseVisualStyleBackColor = true;

	this.PushOK.DialogResult = DialogResult.OK;	
	this.PushOK.Location = new System.Drawing.Point(16,84);
	this.PushOK.Name = "PushOK";
	this.PushOK.Size = new System.Drawing.Size(75,23);
	this.PushOK.TabIndex = 3;
	this.PushOK.Text = "OK";
	this.PushOK.UseVisualStyleBackColor = true;

	this.RadioSigNo.Location = new System.Drawing.Point(16,12);
	this.RadioSigNo.Name = "RadioSigNo";
	this.RadioSigNo.Size = new System.Drawing.Size(164,20);
	this.RadioSigNo.TabIndex = 0;
	this.RadioSigNo.TabStop = true;
	this.RadioSigNo.Text = "Unsigned";			
	this.RadioSigNo.UseVisualStyleBackColor = true;

	this.RadioSigCertify.Location = new System.Drawing.Point(16,32);
	this.RadioSigCertify.Name = "RadioSigCertify";
	this.RadioSigCertify.Size = new System.Drawing.Size(164,20);
	this.RadioSigCertify.TabIndex = 1;
	this.RadioSigCertify.TabStop = true;
	this.RadioSigCertify.Text = "Signed hard copy on file";
	this.RadioSigCertify.UseVisualStyleBackColor = true;

	this.RadioSigYes.Location = new System.Drawing.Point(16,52);
	this.RadioSigYes.Name = "RadioSigYes";
	this.RadioSigYes.Size = new System.Drawing.Size(164,20);
	this.RadioSigYes.TabIndex = 2;
	this.RadioSigYes.TabStop = true;
	this.RadioSigYes.Text = "Signed electronically";
	this.RadioSigYes.UseVisualStyleBackColor = true;

	this.AcceptButton = this.PushOK;
	this.AutoScaleMode = AutoScaleMode.None;						
	this.CancelButton = this.PushCancel;
	// The caption comes before the size: Mono sizes a form without a control box and without a
	// caption text as one without a title bar, and keeps that size.
	this.Text = "Signature";
	this.ClientSize = new System.Drawing.Size(186,112);
	this.ControlBox = false;
	this.Controls.Add(this.RadioSigYes);
	this.Controls.Add(this.RadioSigCertify);
	this.Controls.Add(this.RadioSigNo);
	this.Controls.Add(this.PushCancel);
	this.Controls.Add(this.PushOK);
	this.FormBorderStyle = FormBorderStyle.FixedDialog;
	this.MaximizeBox = false;
	this.MinimizeBox = false;
	this.Name = "FormCertify";
	this.ShowIcon = false;
	this.ShowInTaskbar = false;
	this.StartPosition = FormStartPosition.Manual;
	this.Load += new EventHandler(this.FormCertify_Load);
	this.FormClosing += new FormClosingEventHandler(this.FormCertify_FormClosing);
	this.ResumeLayout(false);
	}




//----------------------------------------------------------------------------
// form specific code
//----------------------------------------------------------------------------

public FormCertify(XmlElement e)								// init with language
	{
	InitializeComponent();
	LangManager.PushControl(e,this);
	}




public FormCertify()										// init in english
	{
	InitializeComponent();

	AssemblyInfo R = new AssemblyInfo();
	this.IName = R.RPath + "FormCertify.Init";
	this.Init = new InitFile();

	// Starts with Unsigned selected, so the getter does not return -1 on a fresh dialog.
	this.TheState = 0;
	}




public int TheState											// init, use, set
	{
	// Returns -1 when no button is checked, otherwise the checked button's position from top to
	// bottom.
	get	{
		int R = -1;

		if( RadioSigNo.Checked ) R = 0;
		if( RadioSigCertify.Checked ) R = 1;
		if( RadioSigYes.Checked ) R = 2;

		return( R );
		}
	set	{
		int S = value;
		switch( S )
			{
			case( 0 ):
				RadioSigNo.Checked = true;
				break;
			case( 1 ):
				RadioSigCertify.Checked = true;
				break;
			case( 2 ):
				RadioSigYes.Checked = true;
				break;
			default:
				// Any value outside 0 to 2 throws, so callers must pass only those three states.
				throw( new Exception("Invalid \"SigState\""));
			}
		}
	}





//----------------------------------------------------------------------------
// delegate event calls
//----------------------------------------------------------------------------

private void FormCertify_Load( object sender,EventArgs e )		// form load
	{
	Init.FileLoad(IName);										// read the file
	Init.FormLoad(this);
	}




private void FormCertify_FormClosing( object sender,FormClosingEventArgs e )
	{														// form close
	Init.FormSave(this);										// save the init params

	Init.FileSave(IName);										// write the file
	}

};
}

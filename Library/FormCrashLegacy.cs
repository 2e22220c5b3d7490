/*
 * Shows a fixed modal dialog that lets the user settle one save conflict by keeping their own
 * changes or the other ones. The constructor labels the two choices from the CrashLegacy it is
 * given. Load sizes and places the form, then preselects the choice already stored in that object.
 * FormClosing writes the user's choice back into the same object and saves the window position.
 * The caller reads the result from its own CrashLegacy reference once the dialog has closed.
 */
namespace Library
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class FormCrashLegacy : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button PushOK;
		private System.Windows.Forms.Label LabelNote;
		private System.Windows.Forms.RadioButton RadioKeepMy;
		private System.Windows.Forms.RadioButton RadioKeepOther;

		private string IName;
		public InitFile Init;
		private Sizer TheSizer;

		private float GrowRate;
		private CrashLegacy TheCrash;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.PushOK = new System.Windows.Forms.Button();
			this.LabelNote = new System.Windows.Forms.Label();
			this.RadioKeepMy = new System.Windows.Forms.RadioButton();
			this.RadioKeepOther = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			//
			// PushOK
			//
			this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.PushOK.Location = new System.Drawing.Point(100, 100);
			this.PushOK.Name = "PushOK";
			this.PushOK.Size = new System.Drawing.Size(75, 23);
			this.PushOK.TabIndex = 3;
			this.PushOK.Text = "OK";
			this.PushOK.UseVisualStyleBackColor = true;
			//
			// LabelNote
			//
			this.LabelNote.Location = new System.Drawing.Point(8, 8);
			this.LabelNote.Name = "LabelNote";
			this.LabelNote.Size = new System.Drawing.Size(264, 32);
			this.LabelNote.TabIndex = 0;
			this.LabelNote.Text = "This record has been modified concurrently from another source.  What would you like to do?";
			//
			// RadioKeepMy
			//
			this.RadioKeepMy.Location = new System.Drawing.Point(16, 48);
			this.RadioKeepMy.Name = "RadioKeepMy";
			this.RadioKeepMy.Size = new System.Drawing.Size(248, 20);
			this.RadioKeepMy.TabIndex = 1;
			this.RadioKeepMy.TabStop = true;
			this.RadioKeepMy.UseVisualStyleBackColor = true;
			//
			// RadioKeepOther
			//
			this.RadioKeepOther.Location = new System.Drawing.Point(16, 68);
			this.RadioKeepOther.Name = "RadioKeepOther";
			this.RadioKeepOther.Size = new System.Drawing.Size(248, 20);
			this.RadioKeepOther.TabIndex = 2;
			this.RadioKeepOther.TabStop = true;
			this.RadioKeepOther.UseVisualStyleBackColor = true;
			//
			// FormCrashLegacy
			//
			this.AcceptButton = this.PushOK;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(277, 128);
			this.ControlBox = false;
			this.Controls.Add(this.RadioKeepOther);
			this.Controls.Add(this.RadioKeepMy);
			this.Controls.Add(this.LabelNote);
			this.Controls.Add(this.PushOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCrashLegacy";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Collision";
			this.Load += new System.EventHandler(this.FormCrashLegacy_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormCrashLegacy_FormClosing);
			this.ResumeLayout(false);
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		public FormCrashLegacy(float grow_rate, CrashLegacy the_crash)
		{
			//This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

			AssemblyInfo ai = new AssemblyInfo();
			// Load and FormClosing use this same per-form file name, so the position saved on
			// close is the one restored on the next open.
			IName = ai.RPath + @"FormCrashLegacy.Init";
			Init = new InitFile();
			TheSizer = new Sizer(this);

			GrowRate = grow_rate;
			TheCrash = the_crash;

			string this_text;
			string that_text;

			this_text = "Keep my changes";

			that_text = "Keep other changes";
			// A zero-tick date means the other edit time is unknown, and the label then carries no
			// time.
			if (TheCrash.that_date.Ticks > 0)
			{
				// "h:mmt" puts the hour and minutes, then the first letter of the AM/PM
				// designator, lowercased by ToLower.
				that_text = that_text + " made " + TheCrash.that_date.ToString(@"M/d/yyyy h:mmt").ToLower();
			}

			RadioKeepMy.Text = this_text;
			RadioKeepOther.Text = that_text;
		}
		#endregion

		#region Events
		private void FormCrashLegacy_Load(object sender, System.EventArgs e)
		{
			// Resize.
			TheSizer.Update(GrowRate);
			TheSizer.FormSize(GrowRate);
			// Load position.
			Init.FileLoad(IName);
			Init.FormLoad(this);

			// For any other mode_resolve value both buttons stay unchecked, and FormClosing then
			// leaves mode_resolve as it was.
			switch (TheCrash.mode_resolve)
			{
				case CrashModeResolve.KeepMy:
					RadioKeepMy.Checked = true;
				break;
				case CrashModeResolve.KeepOther:
					RadioKeepOther.Checked = true;
				break;
			}
		}

		private void FormCrashLegacy_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// The choice is written into the shared CrashLegacy instead of being returned, so the
			// caller must read TheCrash after ShowDialog.
			if (RadioKeepMy.Checked) TheCrash.mode_resolve = CrashModeResolve.KeepMy;
			if (RadioKeepOther.Checked) TheCrash.mode_resolve = CrashModeResolve.KeepOther;

			// Save position.
			Init.FormSave(this);
			Init.FileSave(IName);
		}
		#endregion
	}
}

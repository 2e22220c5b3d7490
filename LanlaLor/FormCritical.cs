/*
 * Shows a fixed, non-closable dialog after a failure, filled by the constructor with contact
 * details, the failure text and the settings for a report service and an update service. The
 * caller must assign DoReport and DoUpdate after construction and before showing the form, because
 * the Load handler reads them to enable or disable each panel. Both choices start at No. Pressing
 * Close runs the chosen callbacks in order, report then update, while a connection dialog is shown
 * and this form is disabled. Both callbacks receive the same machine and user proxy settings, read
 * once just before they run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

namespace LanlaLor {
   /// <summary>
   /// Dialog shown when an unexpected error occurs.
   /// </summary>
   public class FormCritical : System.Windows.Forms.Form {

      /// <summary>
      /// This button is the form's AcceptButton, so pressing Enter also runs PushClose_Click.
      /// </summary>
      private System.Windows.Forms.Button PushClose;
      private System.Windows.Forms.Button PushDetails;
      private System.Windows.Forms.Label LabelMessage;
      private System.Windows.Forms.PictureBox PictureIcon;
      /// <summary>
      /// This panel holds the report question and its Yes and No choices. Load disables it when
      /// DoReport is null.
      /// </summary>
      private System.Windows.Forms.Panel PanelReport;
      private System.Windows.Forms.Label LabelReportNote;
      private System.Windows.Forms.Label LabelReport;
      /// <summary>
      /// RadioReportYes and RadioReportNo share PanelReport, so checking one unchecks the other.
      /// The update pair sits in PanelUpdate, so the two choices are set independently.
      /// </summary>
      private System.Windows.Forms.RadioButton RadioReportYes;
      private System.Windows.Forms.RadioButton RadioReportNo;
      private System.Windows.Forms.Panel PanelUpdate;
      private System.Windows.Forms.RadioButton RadioUpdateYes;
      private System.Windows.Forms.RadioButton RadioUpdateNo;
      private System.Windows.Forms.Label LabelUpdateNote;
      private System.Windows.Forms.Label LabelUpdate;
      private System.Windows.Forms.Label LabelPromptOpt1;
      private System.Windows.Forms.Label LabelPromptOpt2;
      private System.Windows.Forms.Label LabelPromptOpt3;
      private System.Windows.Forms.Label LabelOpt1Step1;
      private System.Windows.Forms.Label LabelOpt1Step2;
      private System.Windows.Forms.Label LabelOpt1Step3;
      private System.Windows.Forms.Label LabelOpt2Step2;
      private System.Windows.Forms.Label LabelOpt2Step1;
      private System.Windows.Forms.Label LabelOpt2Note;
      private System.Windows.Forms.Label LabelCName;
      private System.Windows.Forms.Label LabelCPhone;
      /// <summary>
      /// The constructor sets this link's text to the contact mail address, and the click handler
      /// reuses that text as the mailto target.
      /// </summary>
      private System.Windows.Forms.LinkLabel LinkCMail;

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components;

      /// <summary>
      /// Used in the window title, the mail body and the report call.
      /// </summary>
      private string Program;
      private string FormPath;
      /// <summary>
      /// The failure text is shown by the Details button, escaped into the mail body and passed to
      /// DoReport.
      /// </summary>
      private string Details;
      /// <summary>
      /// ServiceURL, ServiceTimeout, ServiceGate and ServiceKey are passed only to DoReport.
      /// </summary>
      private string ServiceURL;
      private int ServiceTimeout;
      private string ServiceGate;
      private string ServiceKey;
      /// <summary>
      /// Both callbacks use UpdateGroup. For DoReport it is joined to UpdateBuild with a backslash,
      /// so group "Main" and build "1.2" give "Main\1.2".
      /// </summary>
      private string UpdateGroup;
      /// <summary>
      /// Must not be null, since Load reads its Length. An empty value disables the update panel.
      /// </summary>
      private string UpdateBuild;
      /// <summary>
      /// UpdateURL, UpdateTimeout, UpdateGate and UpdateKey are passed only to DoUpdate.
      /// </summary>
      private string UpdateURL;
      private int UpdateTimeout;
      private string UpdateGate;
      private string UpdateKey;
      /// <summary>
      /// TheGuid goes only to DoUpdate, and TheUser goes only to DoReport.
      /// </summary>
      private string TheGuid;
      private string TheUser;

      // This provides access to an external callback method
      public CallbackDoReport DoReport;
      public CallbackDoUpdate DoUpdate;

      /// <summary>
      /// InitializeComponent must run first, because it creates the controls that the later lines
      /// write to. The contact strings go straight into their labels and are not stored in fields.
      /// </summary>
      public FormCritical(string c_name, string c_phone, string c_mail, string the_program, string the_details, string form_path, string service_url, int service_timeout, string service_gate, string service_key, string update_group, string update_build, string update_url, int update_timeout, string update_gate, string update_key, string the_guid, string the_user) {
         InitializeComponent();

         // initialize values
         Program = the_program;
         FormPath = form_path;
         Details = the_details;
         ServiceURL = service_url;
         ServiceTimeout = service_timeout;
         ServiceGate = service_gate;
         ServiceKey = service_key;
         UpdateGroup = update_group;
         UpdateBuild = update_build;
         UpdateURL = update_url;
         UpdateTimeout = update_timeout;
         UpdateGate = update_gate;
         UpdateKey = update_key;
         TheGuid = the_guid;
         TheUser = the_user;

         // prepend the program name to the window title
         Text = Program + " - " + Text;
         
         // create the warning icon
         PictureIcon.Image = SystemIcons.Warning.ToBitmap();

         // put in the program contact info
         LabelCName.Text = c_name;
         LabelCPhone.Text = c_phone;
         LinkCMail.Text = c_mail;

         // the callbacks are not set by default
         DoReport = null;
         DoUpdate = null;
      }

      private void FormCritical_Load(object sender, System.EventArgs e) {
         RadioReportNo.Checked = true;
         RadioUpdateNo.Checked = true;

         // A disabled panel keeps its Yes button unchecked, so PushClose never calls a null
         // delegate.
         if (DoReport == null) PanelReport.Enabled = false;
         // The update panel needs both a callback and a non-empty build name, while the report
         // panel needs only its callback.
         if (DoUpdate == null || UpdateBuild.Length == 0) PanelUpdate.Enabled = false;
      }

      /// <summary>
      /// Builds a mailto URI with a subject and a body holding the program name and the escaped
      /// failure text. It then passes the URI to Process.Start, which opens it with the system's
      /// mail handler.
      /// </summary>
      private void LinkCMail_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
         // create the mailto link
         string link = String.Empty;
         link += "mailto:" + LinkCMail.Text;
         link += "?subject=Software Error Report";
         // Each %0D%0A is an escaped CR LF pair, so the body starts with two blank lines. Details
         // is escaped so that, for example, "a&b" becomes "a%26b" and is not read as a new query
         // field. Details must not be null here.
         link += "&body=%0D%0A%0D%0AProgram:  " + Program + "%0D%0AMessage:  " + URL_EscapeOut(Details);

         // launch it, and set the flag indicating that it has been visited
         Process.Start(link);
         // Marks the link as visited, so it is drawn in the visited colour.
         e.Link.Visited = true;
      }

      /// <summary>
      /// Shows the full failure text in a modal dialog. A form shown with ShowDialog is not
      /// disposed when it closes, so it is disposed here explicitly.
      /// </summary>
      private void PushDetails_Click(object sender, System.EventArgs e) {
         FormDetails fd = new FormDetails(Details);
         fd.ShowDialog();
         fd.Dispose();
      }

      /// <summary>
      /// If the form was opened with ShowDialog, assigning DialogResult at the end closes it and
      /// returns OK to the caller. This happens whether or not any callback ran.
      /// </summary>
      private void PushClose_Click(object sender, System.EventArgs e) {
         // With both choices at No, the dialog closes without any network step.
         if (RadioReportYes.Checked || RadioUpdateYes.Checked) {
            // open connection dialog-box
            FormConnect fc = new FormConnect();
            // Making this form the owner keeps the connection dialog above it while the callbacks
            // run.
            fc.Owner = this;
            fc.Show();
            fc.Activate();
            // Disabling the owner blocks input while the callbacks run on the UI thread, and
            // DoEvents lets the connection dialog paint before that blocking work starts.
            fc.Owner.Enabled = false; // don't set to true until we close
            Application.DoEvents();

            // detect proxy
            Library.ProxyParamMachine my_app = new Library.ProxyParamMachine();
            // The proxy settings are read once here and shared by both callbacks.
            my_app.Read();
            Library.ProxyParamUser my_user = new Library.ProxyParamUser();
            my_user.Read();

            // do the report?
            if (RadioReportYes.Checked == true) DoReport(this, my_app, my_user, ServiceURL, ServiceTimeout, ServiceGate, ServiceKey, Program, UpdateGroup+"\\"+UpdateBuild, Details, TheUser);
            // When both choices are Yes, this runs after the report callback has returned.
            if (RadioUpdateYes.Checked == true) DoUpdate(this, my_app, my_user, UpdateURL, UpdateTimeout, UpdateGate, UpdateKey, UpdateGroup, UpdateBuild, TheGuid);

            // finalize connections dialog
            fc.Owner.Enabled = true;
            // The owner is re-enabled before the connection dialog closes, so activation can
            // return to this form rather than to another window.
            fc.Close();
            // Lets the connection dialog's close be processed before DialogResult is set.
            Application.DoEvents();
         }
         // safely close up
         DialogResult = DialogResult.OK;
      }

      /// <summary>
      /// Replaces eight characters with percent escapes for the mailto body. "%" must be replaced
      /// first; if it came later, an "&amp;" already turned into "%26" would become "%2526".
      /// Characters not listed, such as spaces, '#' and '?', pass through unchanged.
      /// </summary>
      private string URL_EscapeOut(string t) {
         // escape characters for use in a mailto link
         t = t.Replace("%","%25");
         // CR and LF are escaped separately, so "\r\n" becomes "%0D%0A", the same sequence the
         // body template uses for its own line breaks.
         t = t.Replace("\r","%0D");
         t = t.Replace("\n","%0A");
         t = t.Replace("\"","%22");
         t = t.Replace("&","%26");
         t = t.Replace("'","%27");
         t = t.Replace("[","%5B");
         t = t.Replace("]","%5D");
         return t;
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing ) {
         // Child components are released only on explicit disposal, not when called from the
         // finalizer.
         if( disposing ) {
            // InitializeComponent as shown never assigns components, so the field stays null and
            // this check prevents a NullReferenceException.
            if ( components != null ) {
               components.Dispose();
            }
         }
         // The base Form's disposal runs on both paths, whether disposing is true or false.
         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         this.PushClose = new System.Windows.Forms.Button();
         this.PushDetails = new System.Windows.Forms.Button();
         this.LabelMessage = new System.Windows.Forms.Label();
         this.PictureIcon = new System.Windows.Forms.PictureBox();
         this.PanelReport = new System.Windows.Forms.Panel();
         this.RadioReportYes = new System.Windows.Forms.RadioButton();
         this.RadioReportNo = new System.Windows.Forms.RadioButton();
         this.LabelReportNote = new System.Windows.Forms.Label();
         this.LabelReport = new System.Windows.Forms.Label();
         this.PanelUpdate = new System.Windows.Forms.Panel();
         this.RadioUpdateYes = new System.Windows.Forms.RadioButton();
         this.RadioUpdateNo = new System.Windows.Forms.RadioButton();
         this.LabelUpdateNote = new System.Windows.Forms.Label();
         this.LabelUpdate = new System.Windows.Forms.Label();
         this.LabelPromptOpt1 = new System.Windows.Forms.Label();
         this.LabelPromptOpt2 = new System.Windows.Forms.Label();
         this.LabelPromptOpt3 = new System.Windows.Forms.Label();
         this.LabelOpt1Step1 = new System.Windows.Forms.Label();
         this.LabelOpt1Step2 = new System.Windows.Forms.Label();
         this.LabelOpt1Step3 = new System.Windows.Forms.Label();
         this.LabelOpt2Step2 = new System.Windows.Forms.Label();
         this.LabelOpt2Step1 = new System.Windows.Forms.Label();
         this.LabelOpt2Note = new System.Windows.Forms.Label();
         this.LabelCName = new System.Windows.Forms.Label();
         this.LabelCPhone = new System.Windows.Forms.Label();
         this.LinkCMail = new System.Windows.Forms.LinkLabel();
         ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).BeginInit();
         this.PanelReport.SuspendLayout();
         this.PanelUpdate.SuspendLayout();
         this.SuspendLayout();
         // 
         // PushClose
         // 
         this.PushClose.Location = new System.Drawing.Point(164, 480);
         this.PushClose.Name = "PushClose";
         this.PushClose.Size = new System.Drawing.Size(75, 23);
         this.PushClose.TabIndex = 15;
         this.PushClose.Text = "Close";
         this.PushClose.UseVisualStyleBackColor = true;
         this.PushClose.Click += new System.EventHandler(this.PushClose_Click);
         // 
         // PushDetails
         // 
         this.PushDetails.Location = new System.Drawing.Point(324, 16);
         this.PushDetails.Name = "PushDetails";
         this.PushDetails.Size = new System.Drawing.Size(75, 23);
         this.PushDetails.TabIndex = 16;
         this.PushDetails.Text = "Details";
         this.PushDetails.UseVisualStyleBackColor = true;
         this.PushDetails.Click += new System.EventHandler(this.PushDetails_Click);
         // 
         // LabelMessage
         // 
         this.LabelMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.LabelMessage.Location = new System.Drawing.Point(56, 16);
         this.LabelMessage.Name = "LabelMessage";
         this.LabelMessage.Size = new System.Drawing.Size(268, 28);
         this.LabelMessage.TabIndex = 0;
         this.LabelMessage.Text = "An unexpected error occurred";
         // 
         // PictureIcon
         // 
         this.PictureIcon.Location = new System.Drawing.Point(12, 12);
         this.PictureIcon.Name = "PictureIcon";
         this.PictureIcon.Size = new System.Drawing.Size(32, 32);
         this.PictureIcon.TabIndex = 6;
         this.PictureIcon.TabStop = false;
         // 
         // PanelReport
         // 
         this.PanelReport.Controls.Add(this.RadioReportYes);
         this.PanelReport.Controls.Add(this.RadioReportNo);
         this.PanelReport.Controls.Add(this.LabelReportNote);
         this.PanelReport.Controls.Add(this.LabelReport);
         this.PanelReport.Location = new System.Drawing.Point(48, 48);
         this.PanelReport.Name = "PanelReport";
         this.PanelReport.Size = new System.Drawing.Size(292, 76);
         this.PanelReport.TabIndex = 1;
         // 
         // RadioReportYes
         // 
         this.RadioReportYes.Location = new System.Drawing.Point(28, 56);
         this.RadioReportYes.Name = "RadioReportYes";
         this.RadioReportYes.Size = new System.Drawing.Size(52, 16);
         this.RadioReportYes.TabIndex = 3;
         this.RadioReportYes.TabStop = true;
         this.RadioReportYes.Text = "Yes";
         this.RadioReportYes.UseVisualStyleBackColor = true;
         // 
         // RadioReportNo
         // 
         this.RadioReportNo.Location = new System.Drawing.Point(28, 40);
         this.RadioReportNo.Name = "RadioReportNo";
         this.RadioReportNo.Size = new System.Drawing.Size(52, 16);
         this.RadioReportNo.TabIndex = 2;
         this.RadioReportNo.TabStop = true;
         this.RadioReportNo.Text = "No";
         this.RadioReportNo.UseVisualStyleBackColor = true;
         // 
         // LabelReportNote
         // 
         this.LabelReportNote.Location = new System.Drawing.Point(4, 20);
         this.LabelReportNote.Name = "LabelReportNote";
         this.LabelReportNote.Size = new System.Drawing.Size(284, 16);
         this.LabelReportNote.TabIndex = 1;
         this.LabelReportNote.Text = "(no personal information will be sent)";
         // 
         // LabelReport
         // 
         this.LabelReport.Location = new System.Drawing.Point(4, 4);
         this.LabelReport.Name = "LabelReport";
         this.LabelReport.Size = new System.Drawing.Size(284, 16);
         this.LabelReport.TabIndex = 0;
         this.LabelReport.Text = "Would you like to submit an error report over the internet?";
         // 
         // PanelUpdate
         // 
         this.PanelUpdate.Controls.Add(this.RadioUpdateYes);
         this.PanelUpdate.Controls.Add(this.RadioUpdateNo);
         this.PanelUpdate.Controls.Add(this.LabelUpdateNote);
         this.PanelUpdate.Controls.Add(this.LabelUpdate);
         this.PanelUpdate.Location = new System.Drawing.Point(48, 128);
         this.PanelUpdate.Name = "PanelUpdate";
         this.PanelUpdate.Size = new System.Drawing.Size(292, 76);
         this.PanelUpdate.TabIndex = 2;
         // 
         // RadioUpdateYes
         // 
         this.RadioUpdateYes.Location = new System.Drawing.Point(28, 56);
         this.RadioUpdateYes.Name = "RadioUpdateYes";
         this.RadioUpdateYes.Size = new System.Drawing.Size(52, 16);
         this.RadioUpdateYes.TabIndex = 3;
         this.RadioUpdateYes.TabStop = true;
         this.RadioUpdateYes.Text = "Yes";
         this.RadioUpdateYes.UseVisualStyleBackColor = true;
         // 
         // RadioUpdateNo
         // 
         this.RadioUpdateNo.Location = new System.Drawing.Point(28, 40);
         this.RadioUpdateNo.Name = "RadioUpdateNo";
         this.RadioUpdateNo.Size = new System.Drawing.Size(52, 16);
         this.RadioUpdateNo.TabIndex = 2;
         this.RadioUpdateNo.TabStop = true;
         this.RadioUpdateNo.Text = "No";
         this.RadioUpdateNo.UseVisualStyleBackColor = true;
         // 
         // LabelUpdateNote
         // 
         this.LabelUpdateNote.Location = new System.Drawing.Point(4, 20);
         this.LabelUpdateNote.Name = "LabelUpdateNote";
         this.LabelUpdateNote.Size = new System.Drawing.Size(284, 16);
         this.LabelUpdateNote.TabIndex = 1;
         this.LabelUpdateNote.Text = "(there may have been a fix posted for this problem)";
         // 
         // LabelUpdate
         // 
         this.LabelUpdate.Location = new System.Drawing.Point(4, 4);
         this.LabelUpdate.Name = "LabelUpdate";
         this.LabelUpdate.Size = new System.Drawing.Size(284, 16);
         this.LabelUpdate.TabIndex = 0;
         this.LabelUpdate.Text = "Would you like to check the internet for updates?";
         // 
         // LabelPromptOpt1
         // 
         this.LabelPromptOpt1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.LabelPromptOpt1.Location = new System.Drawing.Point(56, 212);
         this.LabelPromptOpt1.Name = "LabelPromptOpt1";
         this.LabelPromptOpt1.Size = new System.Drawing.Size(292, 23);
         this.LabelPromptOpt1.TabIndex = 3;
         this.LabelPromptOpt1.Text = "If the problem persists, you should:";
         // 
         // LabelPromptOpt2
         // 
         this.LabelPromptOpt2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.LabelPromptOpt2.Location = new System.Drawing.Point(56, 292);
         this.LabelPromptOpt2.Name = "LabelPromptOpt2";
         this.LabelPromptOpt2.Size = new System.Drawing.Size(292, 23);
         this.LabelPromptOpt2.TabIndex = 7;
         this.LabelPromptOpt2.Text = "If it still continues, you should:";
         // 
         // LabelPromptOpt3
         // 
         this.LabelPromptOpt3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.LabelPromptOpt3.Location = new System.Drawing.Point(56, 400);
         this.LabelPromptOpt3.Name = "LabelPromptOpt3";
         this.LabelPromptOpt3.Size = new System.Drawing.Size(292, 23);
         this.LabelPromptOpt3.TabIndex = 11;
         this.LabelPromptOpt3.Text = "Finally, contact your provider:";
         // 
         // LabelOpt1Step1
         // 
         this.LabelOpt1Step1.Location = new System.Drawing.Point(76, 236);
         this.LabelOpt1Step1.Name = "LabelOpt1Step1";
         this.LabelOpt1Step1.Size = new System.Drawing.Size(248, 16);
         this.LabelOpt1Step1.TabIndex = 4;
         this.LabelOpt1Step1.Text = "1) Close all running applications";
         // 
         // LabelOpt1Step2
         // 
         this.LabelOpt1Step2.Location = new System.Drawing.Point(76, 252);
         this.LabelOpt1Step2.Name = "LabelOpt1Step2";
         this.LabelOpt1Step2.Size = new System.Drawing.Size(248, 16);
         this.LabelOpt1Step2.TabIndex = 5;
         this.LabelOpt1Step2.Text = "2) Restart the computer";
         // 
         // LabelOpt1Step3
         // 
         this.LabelOpt1Step3.Location = new System.Drawing.Point(76, 268);
         this.LabelOpt1Step3.Name = "LabelOpt1Step3";
         this.LabelOpt1Step3.Size = new System.Drawing.Size(248, 16);
         this.LabelOpt1Step3.TabIndex = 6;
         this.LabelOpt1Step3.Text = "3) Attempt another internet update";
         // 
         // LabelOpt2Step2
         // 
         this.LabelOpt2Step2.Location = new System.Drawing.Point(76, 332);
         this.LabelOpt2Step2.Name = "LabelOpt2Step2";
         this.LabelOpt2Step2.Size = new System.Drawing.Size(248, 16);
         this.LabelOpt2Step2.TabIndex = 9;
         this.LabelOpt2Step2.Text = "2) Download the latest version and reinstall";
         // 
         // LabelOpt2Step1
         // 
         this.LabelOpt2Step1.Location = new System.Drawing.Point(76, 316);
         this.LabelOpt2Step1.Name = "LabelOpt2Step1";
         this.LabelOpt2Step1.Size = new System.Drawing.Size(248, 16);
         this.LabelOpt2Step1.TabIndex = 8;
         this.LabelOpt2Step1.Text = "1) Uninstall the software";
         // 
         // LabelOpt2Note
         // 
         this.LabelOpt2Note.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.LabelOpt2Note.Location = new System.Drawing.Point(88, 352);
         this.LabelOpt2Note.Name = "LabelOpt2Note";
         this.LabelOpt2Note.Size = new System.Drawing.Size(220, 40);
         this.LabelOpt2Note.TabIndex = 10;
         this.LabelOpt2Note.Text = "NOTE:  Your data and settings should be preserved.  However, if possible, you sho" +
    "uld first use the File|Backup menu option to backup your data.";
         // 
         // LabelCName
         // 
         this.LabelCName.Location = new System.Drawing.Point(76, 424);
         this.LabelCName.Name = "LabelCName";
         this.LabelCName.Size = new System.Drawing.Size(248, 16);
         this.LabelCName.TabIndex = 12;
         // 
         // LabelCPhone
         // 
         this.LabelCPhone.Location = new System.Drawing.Point(76, 440);
         this.LabelCPhone.Name = "LabelCPhone";
         this.LabelCPhone.Size = new System.Drawing.Size(248, 16);
         this.LabelCPhone.TabIndex = 13;
         // 
         // LinkCMail
         // 
         this.LinkCMail.Location = new System.Drawing.Point(76, 456);
         this.LinkCMail.Name = "LinkCMail";
         this.LinkCMail.Size = new System.Drawing.Size(248, 16);
         this.LinkCMail.TabIndex = 14;
         this.LinkCMail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkCMail_LinkClicked);
         // 
         // FormCritical
         // 
         this.AcceptButton = this.PushClose;
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.ClientSize = new System.Drawing.Size(406, 508);
         this.ControlBox = false;
         this.Controls.Add(this.LinkCMail);
         this.Controls.Add(this.LabelCPhone);
         this.Controls.Add(this.LabelCName);
         this.Controls.Add(this.LabelOpt2Note);
         this.Controls.Add(this.LabelOpt2Step2);
         this.Controls.Add(this.LabelOpt2Step1);
         this.Controls.Add(this.LabelOpt1Step3);
         this.Controls.Add(this.LabelOpt1Step2);
         this.Controls.Add(this.LabelOpt1Step1);
         this.Controls.Add(this.LabelPromptOpt3);
         this.Controls.Add(this.LabelPromptOpt2);
         this.Controls.Add(this.LabelPromptOpt1);
         this.Controls.Add(this.PanelUpdate);
         this.Controls.Add(this.PanelReport);
         this.Controls.Add(this.LabelMessage);
         this.Controls.Add(this.PictureIcon);
         this.Controls.Add(this.PushClose);
         this.Controls.Add(this.PushDetails);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "FormCritical";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Unexpected Error";
         this.Load += new System.EventHandler(this.FormCritical_Load);
         ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).EndInit();
         this.PanelReport.ResumeLayout(false);
         this.PanelUpdate.ResumeLayout(false);
         this.ResumeLayout(false);

      }
      #endregion
   }
}

/*
 * Asks whether to check for updates, returning Yes or No through its buttons, so Enter means Yes
 * and Escape means No, and offers a link to set up a proxy before answering. The grow_rate
 * constructor is the one for showing: it builds the Sizer that Load uses to scale the form, and
 * keeps the proxy object and rate that the link passes to the proxy setup dialog. The XmlElement
 * constructor instead hands this form and the element to LangManager for language data.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Xml;

namespace Library
{
    public class FormUpdateAsk : Form
    {
        // Private data members:
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button PushYes;
        private System.Windows.Forms.Button PushNo;
        private System.Windows.Forms.PictureBox PictureIcon;
        private System.Windows.Forms.Label LabelAsk;
        private System.Windows.Forms.Label LabelNoteTag;
        private System.Windows.Forms.Label LabelNoteText;
        /// <summary>
        /// The click handler writes the proxy settings only when the setup dialog returns OK, and
        /// marks the link visited either way, even after a cancel.
        /// </summary>
        private System.Windows.Forms.LinkLabel LinkProxy;
        private System.Windows.Forms.Label LabelProxy;
        /// <summary>
        /// A hidden control. Both constructors register the FormSetupUser type with it, and its
        /// document root goes to the proxy setup dialog.
        /// </summary>
        private CtrlLangDocument LangDocument;  // Language control
        /// <summary>
        /// Load calls into this, so a form that is shown must have been built with the grow_rate
        /// constructor.
        /// </summary>
        private Sizer TheSizer;                 // New sizer to do the resizing
        /// <summary>
        /// The same rate scales this form on Load and is passed to the proxy setup dialog.
        /// </summary>
        private float grow_rate;                // Growth rate
        /// <summary>
        /// Supplies the proxy setup dialog, and the user settings written after that dialog returns
        /// OK.
        /// </summary>
        private ProxySetup proxy_setup;                   // To setup the proxy

        // Clean up
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.PushYes = new System.Windows.Forms.Button();
            this.PushNo = new System.Windows.Forms.Button();
            this.PictureIcon = new System.Windows.Forms.PictureBox();
            this.LabelAsk = new System.Windows.Forms.Label();
            this.LabelNoteTag = new System.Windows.Forms.Label();
            this.LabelNoteText = new System.Windows.Forms.Label();
            this.LinkProxy = new System.Windows.Forms.LinkLabel();
            this.LabelProxy = new System.Windows.Forms.Label();
            this.LangDocument = new Library.CtrlLangDocument();
            ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // PushYes
            // 
            this.PushYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.PushYes.Location = new System.Drawing.Point(56, 128);
            this.PushYes.Name = "PushYes";
            this.PushYes.Size = new System.Drawing.Size(75, 23);
            this.PushYes.TabIndex = 5;
            this.PushYes.Text = "Yes";
            this.PushYes.UseVisualStyleBackColor = true;
            // 
            // PushNo
            // 
            this.PushNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.PushNo.Location = new System.Drawing.Point(136, 128);
            this.PushNo.Name = "PushNo";
            this.PushNo.Size = new System.Drawing.Size(75, 23);
            this.PushNo.TabIndex = 6;
            this.PushNo.Text = "No";
            this.PushNo.UseVisualStyleBackColor = true;
            // 
            // PictureIcon
            // 
            this.PictureIcon.Location = new System.Drawing.Point(8, 12);
            this.PictureIcon.Name = "PictureIcon";
            this.PictureIcon.Size = new System.Drawing.Size(32, 32);
            this.PictureIcon.TabIndex = 2;
            this.PictureIcon.TabStop = false;
            // 
            // LabelAsk
            // 
            this.LabelAsk.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelAsk.Location = new System.Drawing.Point(48, 16);
            this.LabelAsk.Name = "LabelAsk";
            this.LabelAsk.Size = new System.Drawing.Size(212, 28);
            this.LabelAsk.TabIndex = 0;
            this.LabelAsk.Text = "Check for Updates?";
            // 
            // LabelNoteTag
            // 
            this.LabelNoteTag.Location = new System.Drawing.Point(8, 56);
            this.LabelNoteTag.Name = "LabelNoteTag";
            this.LabelNoteTag.Size = new System.Drawing.Size(52, 16);
            this.LabelNoteTag.TabIndex = 1;
            this.LabelNoteTag.Text = "NOTE:";
            // 
            // LabelNoteText
            // 
            this.LabelNoteText.Location = new System.Drawing.Point(64, 56);
            this.LabelNoteText.Name = "LabelNoteText";
            this.LabelNoteText.Size = new System.Drawing.Size(196, 32);
            this.LabelNoteText.TabIndex = 2;
            this.LabelNoteText.Text = "There must be an open internet connection before continuing.";
            // 
            // LinkProxy
            // 
            this.LinkProxy.Location = new System.Drawing.Point(8, 104);
            this.LinkProxy.Name = "LinkProxy";
            this.LinkProxy.Size = new System.Drawing.Size(68, 16);
            this.LinkProxy.TabIndex = 3;
            this.LinkProxy.TabStop = true;
            this.LinkProxy.Text = "Click here";
            this.LinkProxy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkProxy_LinkClicked);
            // 
            // LabelProxy
            // 
            this.LabelProxy.Location = new System.Drawing.Point(80, 104);
            this.LabelProxy.Name = "LabelProxy";
            this.LabelProxy.Size = new System.Drawing.Size(180, 16);
            this.LabelProxy.TabIndex = 4;
            this.LabelProxy.Text = "to setup an internet proxy server.";
            // 
            // LangDocument
            // 
            this.LangDocument.Location = new System.Drawing.Point(212, 132);
            this.LangDocument.Name = "LangDocument";
            this.LangDocument.Size = new System.Drawing.Size(52, 16);
            this.LangDocument.TabIndex = 7;
            this.LangDocument.TabStop = false;
            this.LangDocument.Visible = false;
            // 
            // FormUpdateAsk
            // 
            this.AcceptButton = this.PushYes;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.PushNo;
            this.ClientSize = new System.Drawing.Size(266, 156);
            this.ControlBox = false;
            this.Controls.Add(this.LangDocument);
            this.Controls.Add(this.LabelProxy);
            this.Controls.Add(this.LinkProxy);
            this.Controls.Add(this.LabelNoteText);
            this.Controls.Add(this.LabelNoteTag);
            this.Controls.Add(this.LabelAsk);
            this.Controls.Add(this.PictureIcon);
            this.Controls.Add(this.PushNo);
            this.Controls.Add(this.PushYes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUpdateAsk";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Internet Update";
            this.Load += new System.EventHandler(this.FormUpdateAsk_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormUpdateAsk_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).EndInit();
            this.ResumeLayout(false);

        }

        // Constructor for FormUpdateAsk class
        public FormUpdateAsk(XmlElement e)
        {
            // Required
            InitializeComponent();

            //
            // Language adaption
            //
            LangDocument.Add(new Type[] { typeof(FormSetupUser) });
            LangManager.PushControl(e, this);
        }

        // Constructor for FormUpdateAsk class
        public FormUpdateAsk(float grow_rate, ProxySetup proxy_setup, bool required)
        {
            // Required
            InitializeComponent();

            //
            // Language adaption
            //
            LangDocument.Add(new Type[] { typeof(FormSetupUser) });

            // Create the new sizer object to dynamically resize the form
            TheSizer = new Sizer(this);

            // Save the variables
            this.grow_rate = grow_rate;
            this.proxy_setup = proxy_setup;

            // Set the title and the icon
            if (required)
            {
                // The required flag only changes the title; the buttons and their results stay the
                // same.
                this.Text = "Internet Update Required";
            }
            else
            {
                this.Text = "Internet Update";
            }
            // Set in code because the designer leaves the picture box empty.
            this.PictureIcon.Image = SystemIcons.Question.ToBitmap();
        }

        // Form is loading
        private void FormUpdateAsk_Load(object sender, System.EventArgs e)
        {
            // Apply
            TheSizer.Update(this.grow_rate);
            TheSizer.FormSize(grow_rate);
            // Centering follows the sizer calls so it uses the final size; with StartPosition
            // Manual the form would otherwise keep its designer location.
            if (Owner != null)
                this.CenterToParent();
            else
                this.CenterToScreen();
        }

        // Form is closng
        private void FormUpdateAsk_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            DialogResult r;

            r = this.DialogResult;
        }

        // Link clicked
        private void LinkProxy_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Show the setup dialog
            if (proxy_setup.FormUser(this, grow_rate, LangDocument.Document.DocumentElement) == System.Windows.Forms.DialogResult.OK)
            {
                // Save if changed
                proxy_setup.ParamUser.Write();
            }

            // Color the link
            this.LinkProxy.LinkVisited = true;
        }
    }
}

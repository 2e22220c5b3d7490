/*
 * Shows a fixed-size error dialog with a hand icon, a caller-given title and short body text, and
 * keeps a longer message that appears only when Details opens a second dialog over this one. Close
 * carries the OK result and is the accept button, so Enter also closes the dialog.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Library
{
    public class FormUpdateErrMessage : Form
    {
        // Private data members:
        private string message;                                        // Detailed message
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox PictureIcon;
        private System.Windows.Forms.Label LabelBody;
        private System.Windows.Forms.Button PushDetails;
        private System.Windows.Forms.Button PushClose;

        // Constructor for FormUpdateErrMessage class
        public FormUpdateErrMessage(string t_head, string t_body, string message)
        {
            // Required
            InitializeComponent();

            // Set the panel text
            this.Text = t_head;
            this.LabelBody.Text = t_body;
            // Kept unseen until Details is pressed; this form never displays it itself.
            this.message = message;

            // Set the icon
            this.PictureIcon.Image = SystemIcons.Hand.ToBitmap();
        }

        // Push Details button click
        private void PushDetails_Click(object sender, System.EventArgs e)
        {
            FormUpdateErrDetails d = new FormUpdateErrDetails(this.message);
            // Passing this form as owner makes the details dialog modal over it, and lets that
            // dialog's Load center on it.
            d.ShowDialog(this);
            d.Dispose();
        }

        // The form is loading
        private void FormUpdateErrMessage_Load(object sender, System.EventArgs e)
        {
            // Apply
            if (Owner != null)
                this.CenterToParent();
            else
                this.CenterToScreen();
        }

        // Clean up
        protected override void Dispose(bool disposing)
        {
            // The null check lets Dispose run when no component container was created.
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
            this.PictureIcon = new System.Windows.Forms.PictureBox();
            this.LabelBody = new System.Windows.Forms.Label();
            this.PushDetails = new System.Windows.Forms.Button();
            this.PushClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // PictureIcon
            // 
            this.PictureIcon.Location = new System.Drawing.Point(8, 12);
            this.PictureIcon.Name = "PictureIcon";
            this.PictureIcon.Size = new System.Drawing.Size(32, 32);
            this.PictureIcon.TabIndex = 3;
            this.PictureIcon.TabStop = false;
            // 
            // LabelBody
            // 
            this.LabelBody.Location = new System.Drawing.Point(48, 8);
            this.LabelBody.Name = "LabelBody";
            this.LabelBody.Size = new System.Drawing.Size(212, 40);
            this.LabelBody.TabIndex = 0;
            // 
            // PushDetails
            // 
            this.PushDetails.Location = new System.Drawing.Point(264, 16);
            this.PushDetails.Name = "PushDetails";
            this.PushDetails.Size = new System.Drawing.Size(75, 23);
            this.PushDetails.TabIndex = 1;
            this.PushDetails.Text = "Details";
            this.PushDetails.UseVisualStyleBackColor = true;
            this.PushDetails.Click += new System.EventHandler(this.PushDetails_Click);
            // 
            // PushClose
            // 
            this.PushClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.PushClose.Location = new System.Drawing.Point(136, 56);
            this.PushClose.Name = "PushClose";
            this.PushClose.Size = new System.Drawing.Size(75, 23);
            this.PushClose.TabIndex = 2;
            this.PushClose.Text = "Close";
            this.PushClose.UseVisualStyleBackColor = true;
            // 
            // FormUpdateErrMessage
            // 
            this.AcceptButton = this.PushClose;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(344, 84);
            this.ControlBox = false;
            this.Controls.Add(this.PushClose);
            this.Controls.Add(this.PushDetails);
            this.Controls.Add(this.LabelBody);
            this.Controls.Add(this.PictureIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUpdateErrMessage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Error";
            this.Load += new System.EventHandler(this.FormUpdateErrMessage_Load);
            ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).EndInit();
            this.ResumeLayout(false);

        }
    }
}

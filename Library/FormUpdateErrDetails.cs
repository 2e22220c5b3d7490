/*
 * Shows a full error message in a read-only, multiline text box with a vertical scroll bar, and a
 * Close button that returns OK. The text box is anchored on all sides and the button only to the
 * bottom, so resizing the window, down to 320 by 128, grows the text area while the button stays
 * at the bottom.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Data;

namespace Library
{
    public class FormUpdateErrDetails : Form
    {
        // Private data members:
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button PushClose;
        private System.Windows.Forms.TextBox TextMessage;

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
            this.PushClose = new System.Windows.Forms.Button();
            this.TextMessage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // PushClose
            // 
            this.PushClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.PushClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.PushClose.Location = new System.Drawing.Point(120, 108);
            this.PushClose.Name = "PushClose";
            this.PushClose.Size = new System.Drawing.Size(75, 23);
            this.PushClose.TabIndex = 1;
            this.PushClose.Text = "Close";
            this.PushClose.UseVisualStyleBackColor = true;
            // 
            // TextMessage
            // 
            this.TextMessage.AcceptsReturn = true;
            this.TextMessage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.TextMessage.Location = new System.Drawing.Point(4, 4);
            this.TextMessage.Multiline = true;
            this.TextMessage.Name = "TextMessage";
            this.TextMessage.ReadOnly = true;
            this.TextMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TextMessage.Size = new System.Drawing.Size(304, 100);
            this.TextMessage.TabIndex = 0;
            // 
            // FormUpdateErrDetails
            // 
            this.AcceptButton = this.PushClose;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(312, 134);
            this.ControlBox = false;
            this.Controls.Add(this.TextMessage);
            this.Controls.Add(this.PushClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(320, 128);
            this.Name = "FormUpdateErrDetails";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Details";
            this.Load += new System.EventHandler(this.FormUpdateErrDetails_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        // Constructor for FormUpdateErrDetails class
        public FormUpdateErrDetails(string message)
        {
            // Required
            InitializeComponent();

            // Set the message
            this.TextMessage.Text = message;
            // Setting the selection explicitly keeps the text box from selecting all its text when
            // it first gets focus as the dialog opens.
            this.TextMessage.Select(0, 0);
        }

        // Form is loading
        private void FormUpdateErrDetails_Load(object sender, System.EventArgs e)
        {
            // Apply
            if (Owner != null)
                this.CenterToParent();
            else
                this.CenterToScreen();
        }
    }
}

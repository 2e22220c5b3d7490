/*
 * The Library's message box: an icon, the message, and the buttons that MessageBoxButtons names,
 * each giving its DialogResult. The buttons' texts are the form's language data, so they follow
 * the language document the caller hands in (its FormMessageBox element, written by the XmlElement
 * constructor through LangManager). The message and caption come from the caller. MyMessageBox.Show
 * is the way in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Library
{
    public class FormMessageBox : Form
    {
        private System.Windows.Forms.PictureBox PictureIcon;
        private System.Windows.Forms.Label LabelMessage;
        private System.Windows.Forms.Button PushOK;
        private System.Windows.Forms.Button PushCancel;
        private System.Windows.Forms.Button PushYes;
        private System.Windows.Forms.Button PushNo;
        private System.Windows.Forms.Button PushAbort;
        private System.Windows.Forms.Button PushRetry;
        private System.Windows.Forms.Button PushIgnore;
        private Sizer TheSizer;                 // Sizer to do the resizing
        private float grow_rate;                // Growth rate

        private void InitializeComponent()
        {
            this.PictureIcon = new System.Windows.Forms.PictureBox();
            this.LabelMessage = new System.Windows.Forms.Label();
            this.PushOK = new System.Windows.Forms.Button();
            this.PushCancel = new System.Windows.Forms.Button();
            this.PushYes = new System.Windows.Forms.Button();
            this.PushNo = new System.Windows.Forms.Button();
            this.PushAbort = new System.Windows.Forms.Button();
            this.PushRetry = new System.Windows.Forms.Button();
            this.PushIgnore = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).BeginInit();
            this.SuspendLayout();
            // PictureIcon
            this.PictureIcon.Location = new System.Drawing.Point(12, 12);
            this.PictureIcon.Name = "PictureIcon";
            this.PictureIcon.Size = new System.Drawing.Size(32, 32);
            this.PictureIcon.TabStop = false;
            // LabelMessage
            this.LabelMessage.Location = new System.Drawing.Point(56, 12);
            this.LabelMessage.Name = "LabelMessage";
            this.LabelMessage.Size = new System.Drawing.Size(300, 32);
            this.LabelMessage.TabIndex = 0;
            // The buttons, in the order Windows shows them
            this.Button(this.PushOK, "PushOK", "OK", DialogResult.OK, 1);
            this.Button(this.PushYes, "PushYes", "&Yes", DialogResult.Yes, 2);
            this.Button(this.PushNo, "PushNo", "&No", DialogResult.No, 3);
            this.Button(this.PushAbort, "PushAbort", "&Abort", DialogResult.Abort, 4);
            this.Button(this.PushRetry, "PushRetry", "&Retry", DialogResult.Retry, 5);
            this.Button(this.PushIgnore, "PushIgnore", "&Ignore", DialogResult.Ignore, 6);
            this.Button(this.PushCancel, "PushCancel", "Cancel", DialogResult.Cancel, 7);
            // FormMessageBox
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(368, 92);
            this.Controls.Add(this.PictureIcon);
            this.Controls.Add(this.LabelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.FormMessageBox_Load);
            ((System.ComponentModel.ISupportInitialize)(this.PictureIcon)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Every button is made hidden at 75x23 with its DialogResult; the main constructor later
        /// shows and places only the ones the MessageBoxButtons value picks.
        /// </summary>
        private void Button(Button b, string name, string text, DialogResult result, int tab)
        {
            b.DialogResult = result;
            b.Name = name;
            b.Size = new System.Drawing.Size(75, 23);
            b.TabIndex = tab;
            b.Text = text;
            b.UseVisualStyleBackColor = true;
            b.Visible = false;
            this.Controls.Add(b);
        }

        /// <summary>
        /// Language constructor: writes the form's texts into the language document.
        /// </summary>
        public FormMessageBox(XmlElement e)
        {
            // Language constructor: writes the form's texts into the language element.
            InitializeComponent();
            LangManager.PushControl(e, this);
        }

        public FormMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, float grow_rate, XmlElement lang)
        {
            InitializeComponent();
            if (lang != null)
            {
                // Language texts are pulled first, so the caption and message set next are always
                // the caller's.
                LangManager.PullControl(lang, this);
            }
            this.Text = caption;
            this.LabelMessage.Text = text;
            this.grow_rate = grow_rate;

            Icon i = null;
            // Only MessageBoxIcon.None leaves i null; Hand, Stop, Exclamation and Asterisk share
            // values with these four cases and so match them.
            switch (icon)
            {
                case MessageBoxIcon.Error: i = SystemIcons.Error; break;
                case MessageBoxIcon.Warning: i = SystemIcons.Warning; break;
                case MessageBoxIcon.Question: i = SystemIcons.Question; break;
                case MessageBoxIcon.Information: i = SystemIcons.Information; break;
            }
            if (i != null)
            {
                this.PictureIcon.Image = i.ToBitmap();
            }
            else
            {
                this.PictureIcon.Visible = false;
                // Without an icon the label moves into its place, from x 56 to x 12.
                this.LabelMessage.Left = this.PictureIcon.Left;
            }

            Button[] shown;
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: shown = new Button[] { PushOK, PushCancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: shown = new Button[] { PushAbort, PushRetry, PushIgnore }; break;
                case MessageBoxButtons.YesNoCancel: shown = new Button[] { PushYes, PushNo, PushCancel }; break;
                case MessageBoxButtons.YesNo: shown = new Button[] { PushYes, PushNo }; break;
                case MessageBoxButtons.RetryCancel: shown = new Button[] { PushRetry, PushCancel }; break;
                // Covers MessageBoxButtons.OK and any other value.
                default: shown = new Button[] { PushOK }; break;
            }
            // Escape gives Cancel where there is one, else the only button (OK) or No.
            this.AcceptButton = shown[0];
            // With AbortRetryIgnore none of these tests match, so CancelButton stays null.
            if (Array.IndexOf(shown, PushCancel) >= 0) this.CancelButton = PushCancel;
            else if (shown.Length == 1) this.CancelButton = shown[0];
            else if (Array.IndexOf(shown, PushNo) >= 0) this.CancelButton = PushNo;
            // Without a cancel button the close box is removed, so the user must press one of the
            // buttons.
            this.ControlBox = (this.CancelButton != null);

            // The message sets the height; the buttons sit centred below it.
            using (Graphics g = this.CreateGraphics())
            {
                // Text wraps at 400 pixels. The label is at least 120 wide and at least as tall as
                // the icon, plus 4 pixels. A 250x13 measure gives a 254x32 label.
                SizeF s = g.MeasureString(text, this.LabelMessage.Font, 400);
                this.LabelMessage.Size = new Size(Math.Max(120, (int)Math.Ceiling(s.Width) + 4),
                    Math.Max(this.PictureIcon.Height, (int)Math.Ceiling(s.Height) + 4));
            }
            int row = this.LabelMessage.Bottom + 16;
            // Each button is 75 wide with a 6-pixel space. Three buttons at 81 each make 243,
            // minus the trailing 6 = 237.
            int width = shown.Length * 81 - 6;
            // With the label at x 56 and 254 wide, its right edge is 310 and 310 + 12 = 322, which
            // beats 237 + 24 = 261. So client = 322, x = (322 - 237) / 2 = 42, and the buttons sit
            // at 42, 123 and 204.
            int client = Math.Max(this.LabelMessage.Right + 12, width + 24);
            int x = (client - width) / 2;
            foreach (Button b in shown)
            {
                b.Location = new Point(x, row);
                b.Visible = true;
                x += 81;
            }
            // Height is the button row, plus the button height, plus a 12-pixel margin; a label
            // ending at 44 gives 60 + 23 + 12 = 95.
            this.ClientSize = new Size(client, row + 23 + 12);
            // Created only after the controls have their final sizes and places.
            TheSizer = new Sizer(this);
        }

        private void FormMessageBox_Load(object sender, System.EventArgs e)
        {
            TheSizer.Update(this.grow_rate);
            TheSizer.FormSize(this.grow_rate);
            // StartPosition is Manual, so centring is done here, after the two Sizer calls, so it
            // uses the size they leave.
            if (Owner != null)
                this.CenterToParent();
            else
                this.CenterToScreen();
        }
    }
}

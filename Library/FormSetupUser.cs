/*
 * Edits the user's proxy settings (ProxyParamUser): whether to use a proxy, its host and port,
 * whether to log on to it, the user name and password, and an optional domain. Each group is
 * enabled only while the box above it is checked. OK copies the values into the settings it was
 * given; Cancel leaves them as they were. The XmlElement constructor hands this form and the
 * element to LangManager for language data.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Library
{
    public class FormSetupUser : Form
    {
        private System.Windows.Forms.CheckBox CheckProxy;
        private System.Windows.Forms.Label LabelHost;
        private System.Windows.Forms.TextBox TextHost;
        private System.Windows.Forms.Label LabelPort;
        private System.Windows.Forms.NumericUpDown NumberPort;
        private System.Windows.Forms.CheckBox CheckCredential;
        private System.Windows.Forms.Label LabelUser;
        private System.Windows.Forms.TextBox TextUser;
        private System.Windows.Forms.Label LabelPass;
        private System.Windows.Forms.TextBox TextPass;
        private System.Windows.Forms.CheckBox CheckDomain;
        private System.Windows.Forms.TextBox TextDomain;
        private System.Windows.Forms.Button PushOK;
        private System.Windows.Forms.Button PushCancel;
        private Sizer TheSizer;                 // Sizer to do the resizing
        private float grow_rate;                // Growth rate
        private ProxyParamUser param_user;      // The settings edited

        private void InitializeComponent()
        {
            this.CheckProxy = new System.Windows.Forms.CheckBox();
            this.LabelHost = new System.Windows.Forms.Label();
            this.TextHost = new System.Windows.Forms.TextBox();
            this.LabelPort = new System.Windows.Forms.Label();
            this.NumberPort = new System.Windows.Forms.NumericUpDown();
            this.CheckCredential = new System.Windows.Forms.CheckBox();
            this.LabelUser = new System.Windows.Forms.Label();
            this.TextUser = new System.Windows.Forms.TextBox();
            this.LabelPass = new System.Windows.Forms.Label();
            this.TextPass = new System.Windows.Forms.TextBox();
            this.CheckDomain = new System.Windows.Forms.CheckBox();
            this.TextDomain = new System.Windows.Forms.TextBox();
            this.PushOK = new System.Windows.Forms.Button();
            this.PushCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.NumberPort)).BeginInit();
            this.SuspendLayout();
            // CheckProxy
            this.CheckProxy.Location = new System.Drawing.Point(8, 8);
            this.CheckProxy.Name = "CheckProxy";
            this.CheckProxy.Size = new System.Drawing.Size(260, 20);
            this.CheckProxy.TabIndex = 0;
            this.CheckProxy.Text = "Connect through a proxy server";
            this.CheckProxy.CheckedChanged += new System.EventHandler(this.Check_CheckedChanged);
            // LabelHost
            this.LabelHost.Location = new System.Drawing.Point(24, 36);
            this.LabelHost.Name = "LabelHost";
            this.LabelHost.Size = new System.Drawing.Size(72, 16);
            this.LabelHost.TabIndex = 1;
            this.LabelHost.Text = "Address:";
            // TextHost
            this.TextHost.Location = new System.Drawing.Point(100, 32);
            this.TextHost.Name = "TextHost";
            this.TextHost.Size = new System.Drawing.Size(168, 20);
            this.TextHost.TabIndex = 2;
            // LabelPort
            this.LabelPort.Location = new System.Drawing.Point(24, 62);
            this.LabelPort.Name = "LabelPort";
            this.LabelPort.Size = new System.Drawing.Size(72, 16);
            this.LabelPort.TabIndex = 3;
            this.LabelPort.Text = "Port:";
            // NumberPort
            this.NumberPort.Location = new System.Drawing.Point(100, 58);
            this.NumberPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.NumberPort.Name = "NumberPort";
            this.NumberPort.Size = new System.Drawing.Size(72, 20);
            this.NumberPort.TabIndex = 4;
            // CheckCredential
            this.CheckCredential.Location = new System.Drawing.Point(24, 86);
            this.CheckCredential.Name = "CheckCredential";
            this.CheckCredential.Size = new System.Drawing.Size(244, 20);
            this.CheckCredential.TabIndex = 5;
            this.CheckCredential.Text = "The proxy server requires a log on";
            this.CheckCredential.CheckedChanged += new System.EventHandler(this.Check_CheckedChanged);
            // LabelUser
            this.LabelUser.Location = new System.Drawing.Point(40, 114);
            this.LabelUser.Name = "LabelUser";
            this.LabelUser.Size = new System.Drawing.Size(72, 16);
            this.LabelUser.TabIndex = 6;
            this.LabelUser.Text = "User name:";
            // TextUser
            this.TextUser.Location = new System.Drawing.Point(116, 110);
            this.TextUser.Name = "TextUser";
            this.TextUser.Size = new System.Drawing.Size(152, 20);
            this.TextUser.TabIndex = 7;
            // LabelPass
            this.LabelPass.Location = new System.Drawing.Point(40, 140);
            this.LabelPass.Name = "LabelPass";
            this.LabelPass.Size = new System.Drawing.Size(72, 16);
            this.LabelPass.TabIndex = 8;
            this.LabelPass.Text = "Password:";
            // TextPass
            this.TextPass.Location = new System.Drawing.Point(116, 136);
            this.TextPass.Name = "TextPass";
            this.TextPass.PasswordChar = '*';
            this.TextPass.Size = new System.Drawing.Size(152, 20);
            this.TextPass.TabIndex = 9;
            // CheckDomain
            this.CheckDomain.Location = new System.Drawing.Point(40, 164);
            this.CheckDomain.Name = "CheckDomain";
            this.CheckDomain.Size = new System.Drawing.Size(72, 20);
            this.CheckDomain.TabIndex = 10;
            this.CheckDomain.Text = "Domain:";
            this.CheckDomain.CheckedChanged += new System.EventHandler(this.Check_CheckedChanged);
            // TextDomain
            this.TextDomain.Location = new System.Drawing.Point(116, 164);
            this.TextDomain.Name = "TextDomain";
            this.TextDomain.Size = new System.Drawing.Size(152, 20);
            this.TextDomain.TabIndex = 11;
            // PushOK
            this.PushOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.PushOK.Location = new System.Drawing.Point(112, 196);
            this.PushOK.Name = "PushOK";
            this.PushOK.Size = new System.Drawing.Size(75, 23);
            this.PushOK.TabIndex = 12;
            this.PushOK.Text = "OK";
            this.PushOK.Click += new System.EventHandler(this.PushOK_Click);
            // PushCancel
            this.PushCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PushCancel.Location = new System.Drawing.Point(192, 196);
            this.PushCancel.Name = "PushCancel";
            this.PushCancel.Size = new System.Drawing.Size(75, 23);
            this.PushCancel.TabIndex = 13;
            this.PushCancel.Text = "Cancel";
            // FormSetupUser
            this.AcceptButton = this.PushOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.PushCancel;
            this.ClientSize = new System.Drawing.Size(276, 228);
            this.ControlBox = false;
            this.Controls.Add(this.PushCancel);
            this.Controls.Add(this.PushOK);
            this.Controls.Add(this.TextDomain);
            this.Controls.Add(this.CheckDomain);
            this.Controls.Add(this.TextPass);
            this.Controls.Add(this.LabelPass);
            this.Controls.Add(this.TextUser);
            this.Controls.Add(this.LabelUser);
            this.Controls.Add(this.CheckCredential);
            this.Controls.Add(this.NumberPort);
            this.Controls.Add(this.LabelPort);
            this.Controls.Add(this.TextHost);
            this.Controls.Add(this.LabelHost);
            this.Controls.Add(this.CheckProxy);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSetupUser";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Proxy Server";
            this.Load += new System.EventHandler(this.FormSetupUser_Load);
            ((System.ComponentModel.ISupportInitialize)(this.NumberPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // Constructor for language data
        public FormSetupUser(XmlElement e)
        {
            InitializeComponent();
            // TheSizer and param_user stay unset with this constructor, so its instance only
            // serves the language data.
            LangManager.PushControl(e, this);
        }

        // Constructor for showing: the settings to edit
        public FormSetupUser(float grow_rate, ProxyParamUser param_user)
        {
            InitializeComponent();

            TheSizer = new Sizer(this);
            this.grow_rate = grow_rate;
            // PushOK_Click writes the edited values back into this same param_user.
            this.param_user = param_user;

            CheckProxy.Checked = param_user.UseProxy;
            TextHost.Text = param_user.ProxyHost;
            // Setting Value outside Minimum (0 by default) to Maximum (65535) throws, so the
            // stored port is clamped first. 70000 becomes 65535 and -1 becomes 0.
            NumberPort.Value = Math.Max(NumberPort.Minimum, Math.Min(NumberPort.Maximum, param_user.ProxyPort));
            CheckCredential.Checked = param_user.UseCredential;
            TextUser.Text = param_user.CredUser;
            TextPass.Text = param_user.CredPass;
            CheckDomain.Checked = param_user.UseDomain;
            TextDomain.Text = param_user.DomainName;
            // Setting Checked raises CheckedChanged only when the value changes. With all three
            // boxes false no event fires, so the handler is called here to set the enabled states
            // from the loaded values.
            Check_CheckedChanged(this, EventArgs.Empty);
        }

        private void FormSetupUser_Load(object sender, EventArgs e)
        {
            // StartPosition is Manual, so after sizing by grow_rate the form centers itself here:
            // on its Owner if one is set, otherwise on the screen.
            TheSizer.Update(grow_rate);
            TheSizer.FormSize(grow_rate);
            if (Owner != null)
                this.CenterToParent();
            else
                this.CenterToScreen();
        }

        // Each group is enabled only while the boxes above it are checked
        private void Check_CheckedChanged(object sender, EventArgs e)
        {
            bool proxy = CheckProxy.Checked;
            // Each flag is ANDed with the one above it. With proxy on, credential off and domain
            // checked, domain is false, so TextDomain stays disabled although its box is ticked.
            bool credential = proxy && CheckCredential.Checked;
            bool domain = credential && CheckDomain.Checked;

            LabelHost.Enabled = TextHost.Enabled = LabelPort.Enabled = NumberPort.Enabled = proxy;
            CheckCredential.Enabled = proxy;
            LabelUser.Enabled = TextUser.Enabled = LabelPass.Enabled = TextPass.Enabled = credential;
            CheckDomain.Enabled = credential;
            TextDomain.Enabled = domain;
        }

        private void PushOK_Click(object sender, EventArgs e)
        {
            // All values are copied whatever the boxes say, so text in disabled fields is kept
            // too. Host and domain are trimmed, while user name and password are stored exactly as
            // typed. The port fits in int because NumberPort limits it to 0..65535.
            param_user.UseProxy = CheckProxy.Checked;
            param_user.ProxyHost = TextHost.Text.Trim();
            param_user.ProxyPort = (int)NumberPort.Value;
            param_user.UseCredential = CheckCredential.Checked;
            param_user.CredUser = TextUser.Text;
            param_user.CredPass = TextPass.Text;
            param_user.UseDomain = CheckDomain.Checked;
            param_user.DomainName = TextDomain.Text.Trim();
        }
    }
}

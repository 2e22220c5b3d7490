/*
 * Runs a splash-screen launcher. On load, settings are read from a resource file beside the
 * executable and a splash bitmap is shown; the timer fades the bitmap in and holds it. On the tick
 * that stops the timer, Invoke first checks an update status XML and may offer to repeat a failed
 * update. Otherwise it loads one of six library DLLs, chosen by FormType, through reflection. It
 * fills Info from that library, records install data in the user registry and hands control to the
 * library's Invoke. Load failures go to FormFatal. Invoke failures go to UnhandledThreadException,
 * whose FormCritical dialog calls back into DoReport and DoUpdate; both reach the web service
 * through DoService.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace LanlaLor
{
    /// <summary>
    /// The fields are shared state: the constructor sets defaults, FormMain_Load overrides them
    /// from Launch.Init, Invoke overrides them from NETUpdate.XML, and the loaded library fills
    /// Info. FormMain_Load must have set FormName and FormType before the timer's last tick calls
    /// Invoke.
    /// </summary>
    public class FormMain : Form
    {
        /// <summary>
        /// Owns TimerMain, so disposing the form also disposes the timer.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Drives both the fade-in and the final launch, and its Interval doubles as the state
        /// marker read in TimerMain_Tick.
        /// </summary>
        private Timer TimerMain;

        /// <summary>
        /// Full path of the running executable. It becomes the default value of the Install
        /// registry key, and RegistryWrite compares it with the stored value to detect a moved
        /// program.
        /// </summary>
        string      EName;
        /// <summary>
        /// Executable directory with its trailing separator kept, e.g. C:\App\Launch.exe gives
        /// C:\App\.
        /// </summary>
        string      RPath;
        /// <summary>
        /// Executable path with the extension replaced, e.g. C:\App\Launch.exe gives
        /// C:\App\Launch.NETRes. If the path has no '.', LastIndexOf returns -1, the Substring
        /// length becomes 0 and RName is just "NETRes".
        /// </summary>
        string      RName;
        /// <summary>
        /// Stays null unless the splash image loads; Paint draws only when it is set, and the timer
        /// skips the fade when it is null.
        /// </summary>
        Bitmap      Splash;
        /// <summary>
        /// When true, Paint frames the splash with a one-pixel black rectangle.
        /// </summary>
        bool        Border;
        /// <summary>
        /// When false, FormMain_Load shows the splash at full opacity at once, and the first tick
        /// goes straight to the hold delay.
        /// </summary>
        bool        Fade;
        /// <summary>
        /// The three contact fields are shown in FormFatal and FormCritical; Launch.Init may
        /// replace each default.
        /// </summary>
        string      ContactName;
        string      ContactPhone;
        string      ContactMail;
        /// <summary>
        /// File name only, with no directory; it is passed to both dialogs as the program name.
        /// </summary>
        string      Program;
        /// <summary>
        /// Written to the Install key and compared there; UnhandledThreadException also uses it as
        /// the update group when Info carries the full service set.
        /// </summary>
        string      Runtime;
        /// <summary>
        /// Same value as RPath. It is the base for the credential resource, for NETUpdate.exe and
        /// for the first argument to the library calls.
        /// </summary>
        string      FormPath;
        /// <summary>
        /// Both required keys in Launch.Init. FormName names the library's resource set; FormType,
        /// trimmed and upper-cased, picks the DLL in Invoke.
        /// </summary>
        string      FormName;
        string      FormType;
        /// <summary>
        /// Service defaults used by FormCritical for reports; ServiceTimeout is in milliseconds.
        /// </summary>
        string      ServiceURL;
        int         ServiceTimeout;
        string      ServiceGate;
        string      ServiceKey;
        /// <summary>
        /// Filled from the last field of NETUpdate.XML, split at the first backslash.
        /// </summary>
        string      UpdateGroup;
        string      UpdateBuild;
        /// <summary>
        /// These four come from fields 1, 0, 2 and 3 of the decoded NETUpdate.XML parameter; they
        /// stay empty or 0 when that file is absent or has fewer than five fields.
        /// </summary>
        string      UpdateURL; // Legacy
        int         UpdateTimeout; // Legacy
        string      UpdateGate; // Legacy
        string      UpdateKey; // Legacy
        /// <summary>
        /// Passed as the final boolean argument to every library Invoke call.
        /// </summary>
        bool        StoreLocal;
        /// <summary>
        /// Populated from the library's GetInfoXML; RegistryUpdate, RegistryWrite and
        /// UnhandledThreadException read it with TestValue/GetString, so it is empty if the library
        /// never loaded.
        /// </summary>
        Library.Packet
                    Info;
        /// <summary>
        /// Milliseconds the splash stays fully visible. TimerMain_Tick also treats Interval ==
        /// time_delay as "hold finished", so it must differ from the 1 and 50 ms intervals the
        /// timer otherwise uses.
        /// </summary>
        int         time_delay;

        /// <summary>
        /// Disposes the container, and with it the timer, before the base form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Opacity starts at 0 so nothing shows until the fade. Interval 1 makes the first tick
        /// come almost at once after Load enables the timer. The form has no border or taskbar
        /// entry and centres itself at 160x120 until the splash resizes it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.TimerMain = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // TimerMain
            // 
            this.TimerMain.Interval = 1;
            this.TimerMain.Tick += new System.EventHandler(this.TimerMain_Tick);
            // 
            // FormMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(160, 120);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.Opacity = 0;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormMain_Paint);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Sets every default before Load runs, so the error dialogs always have contact strings
        /// even if the resource file is missing.
        /// </summary>
        public FormMain()
        {
            this.InitializeComponent();

            EName = Application.ExecutablePath;
            // LastIndexOf + 1 keeps the separator itself, so later code can append file names
            // directly.
            RPath = EName.Substring(0, EName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
            RName = EName.Substring(0, EName.LastIndexOf('.') + 1) + "NETRes";

            Splash = null;
            Border = true;
            Fade = true;

            ContactName = "TelnoVio, Inc.";
            ContactPhone = "(555) 010-0100";
            ContactMail = "support@telnovio.example";
            Program = System.IO.Path.GetFileName(Application.ExecutablePath);
            Runtime = "3.5";
            FormPath = RPath;
            FormName = String.Empty;
            FormType = String.Empty;
            ServiceURL = "https://telnovio.example/Service/Service.asmx";
            // 30 seconds expressed in milliseconds.
            ServiceTimeout = 30 * 1000;
            ServiceGate = "SSL";
            ServiceKey = "SSL";
            UpdateGroup = String.Empty;
            UpdateBuild = String.Empty;
            UpdateURL = String.Empty;
            UpdateTimeout = 0;
            UpdateGate = String.Empty;
            UpdateKey = String.Empty;
            StoreLocal = true;

            Info = new Library.Packet();
            time_delay = 1000;
        }

        /// <summary>
        /// Any exception here, including a missing resource file, is shown in FormFatal and the
        /// form closes; the timer is enabled only on the success path, so Invoke never runs after a
        /// load failure.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            try
            {
                // The resource file is mandatory; its absence is turned into an exception so the
                // catch below reports it.
                if (System.IO.File.Exists(RName))
                {
                    Library.ResLoad ResLoad = new Library.ResLoad();

                    // Initializer

                    Library.InitFile Init = new Library.InitFile();
                    // The argument joins the resource file path and the entry name with '|'; the
                    // entry's text becomes the key/value set queried below.
                    Init.FileText(ResLoad.LoadString(RName + "|Launch.Init"));

                    if (Init.Exists("ContactName"))
                        ContactName = Init.GetString("ContactName");

                    if (Init.Exists("ContactPhone"))
                        ContactPhone = Init.GetString("ContactPhone");

                    if (Init.Exists("ContactMail"))
                        ContactMail = Init.GetString("ContactMail");

                    // Unlike the optional keys guarded by Exists, these two go through TokenAssert
                    // and are read unconditionally.
                    FormName = Init.GetString(Init.TokenAssert("FormName"));
                    FormType = Init.GetString(Init.TokenAssert("FormType"));

                    if (Init.Exists("ServiceURL"))
                        ServiceURL = Init.GetString("ServiceURL");

                    if (Init.Exists("ServiceTimeout"))
                        ServiceTimeout = Init.GetInt32("ServiceTimeout");

                    if (Init.Exists("ServiceGate"))
                        ServiceGate = Init.GetString("ServiceGate");

                    if (Init.Exists("ServiceKey"))
                        ServiceKey = Init.GetString("ServiceKey");

                    if (Init.Exists("StoreLocal"))
                        StoreLocal = Init.GetBoolean("StoreLocal");

                    // Splash

                    Tag = "Splash";

                    // A missing or unreadable splash image is ignored. Splash then stays null, the
                    // form stays at opacity 0, and the first tick launches without a fade.
                    try
                    {
                        Splash = ResLoad.LoadImage(RName + "|Splash.bmp");
                        // Sizing to the bitmap before CenterToScreen keeps the image centred, and
                        // lets Paint cover the whole client area.
                        Size = new Size(Splash.Width, Splash.Height);
                        CenterToScreen();

                        // Without a fade the form is made opaque now; the first tick then sees
                        // Opacity 1.00 and moves straight to the hold delay.
                        if (Fade == false)
                        {
                            Opacity = 1.00;
                            AllowTransparency = false;
                        }
                    }
                    catch
                    {
                    }

                    // Starts the tick sequence that ends in Invoke; with Interval 1 the first tick
                    // follows almost immediately.
                    TimerMain.Enabled = true;
                }
                else
                {
                    throw new Exception("File \"" + RName + "\" is missing");
                }
            }
            catch (Exception ex)
            {
                // The stack trace is appended so FormFatal shows where the failure happened, not
                // only its message.
                string strError = ex.Message + "\r\n\r\n" + ex.StackTrace;
                FormFatal fatalForm = new FormFatal(ContactName, ContactPhone, ContactMail, Program, strError);
                fatalForm.ShowDialog();

                // Reached only after the modal FormFatal is dismissed.
                Close();
            }
        }

        /// <summary>
        /// Draws into an off-screen bitmap and copies it in one DrawImage, so the image and border
        /// reach the screen together. Nothing is drawn while Splash is null.
        /// </summary>
        private void FormMain_Paint(object sender, PaintEventArgs e)
        {
            if (Splash != null)
            {
                int nWidth, nHeight;
                Bitmap canvas;

                nWidth = ClientSize.Width;
                nHeight = ClientSize.Height;

                // The canvas matches the client size, which Load set to the splash size.
                canvas = new Bitmap(nWidth, nHeight);

                Graphics g = Graphics.FromImage(canvas);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.TextRenderingHint = TextRenderingHint.AntiAlias;

                // Drawn at the top-left corner; Load sized the form so the image fills it.
                g.DrawImage(Splash, 0, 0);

                // Border

                if (Border == true)
                    g.DrawRectangle(Pens.Black, 0, 0, nWidth - 1, nHeight - 1);

                // The Graphics and the canvas are both disposed each paint, because a new bitmap
                // is created on every Paint.
                g.Dispose();

                e.Graphics.DrawImage(canvas, 0, 0);
                canvas.Dispose();
            }
        }

        /// <summary>
        /// The Interval acts as a state machine. Starting at opacity 0, four ticks 50 ms apart
        /// raise it to 0.25, 0.5, 0.75 and 1.0. The next tick sees 1.00 and switches to time_delay
        /// (1000 ms). The tick after that matches time_delay, stops the timer and launches.
        /// </summary>
        private void TimerMain_Tick(object sender, EventArgs e)
        {
            if (Splash != null)
            {
                // Interval equals time_delay only after the hold phase was entered, so this is the
                // last tick.
                if (TimerMain.Interval == time_delay)
                {
                    TimerMain.Enabled = false;
                }
                else
                {
                    if (Opacity == 1.00)
                    {
                        // Transparency is dropped once fully opaque, since the layered-window mode
                        // is no longer needed.
                        AllowTransparency = false;
                        TimerMain.Interval = time_delay;
                    }
                    else
                    {
                        // Steps of 0.25 reach exactly 1.00 after four ticks, which the equality
                        // test above depends on; the clamp keeps the value inside 0..1.
                        Opacity = Math.Min(1.00, Math.Max(0.00, Opacity + .25));
                        TimerMain.Interval = 50;
                    }
                }
            }
            else
            {
                // With no splash there is nothing to fade, so the first tick launches directly.
                TimerMain.Enabled = false;
            }

            // The timer is already disabled here, so Invoke, and any modal dialogs it shows,
            // cannot trigger this block again.
            if (TimerMain.Enabled == false)
            {
                try
                {
                    Invoke();
                }
                catch (Exception ex)
                {
                    // Mono does not route an exception escaping a timer tick to Application.ThreadException.
                    UnhandledThreadException(this, new System.Threading.ThreadExceptionEventArgs(ex));
                    // Skips Close, because UnhandledThreadException ends with Application.Exit.
                    return;
                }
                // Runs once Invoke returns, whether a library ran or the update branch handled
                // this start.
                Close();
            }
        }

        /// <summary>
        /// Builds the error text, then picks update settings: the NETUpdate.XML values by default,
        /// or Info's values with Runtime as the group when Info holds all five. It looks up the
        /// activated user in the registry if the credential resource can be read. It then shows
        /// FormCritical modally and exits the application.
        /// </summary>
        public void UnhandledThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            string strError = e.Exception.Message + "\r\n\r\n" + e.Exception.StackTrace;

            string strGroup = UpdateGroup;
            string strBuild = UpdateBuild;
            string strURL = UpdateURL;
            int nTimeout = UpdateTimeout;
            string strGate = UpdateGate;
            string strKey = UpdateKey;

            string strUserName = String.Empty;
            string strUserSN = String.Empty;

            // All five keys must be present; if any is missing, every update value stays as read
            // from NETUpdate.XML.
            if (Info.TestValue("UpdateBuild") == true
                && Info.TestValue("ServiceURL") == true
                && Info.TestValue("ServiceTimeout") == true
                && Info.TestValue("ServiceGate") == true
                && Info.TestValue("ServiceKey") == true
                )
            {
                // Group here is "3.5" from Runtime, unlike the group parsed from NETUpdate.XML.
                strGroup = Runtime;
                strBuild = Info.GetString("UpdateBuild");
                strURL = Info.GetString("ServiceURL");
                nTimeout = Info.GetInt32("ServiceTimeout");
                strGate = Info.GetString("ServiceGate");
                strKey = Info.GetString("ServiceKey");
            }

            Library.ResLoad ResLoad = new Library.ResLoad();

            bool boolRead = false;
            Library.InitFile initFile = new Library.InitFile();

            try
            {
                // E.g. FormPath C:\App\ and FormName Prod give C:\App\Prod.NETRes|Credential.Init.
                // Any failure leaves boolRead false, which skips the registry lookup and leaves
                // both user strings empty.
                initFile.FileText(ResLoad.LoadString(FormPath + FormName + ".NETRes|Credential.Init"));
                boolRead = true;
            }
            catch
            {
            }

            if (boolRead == true)
            {
                initFile.GetString("NameDatabase");
                initFile.GetString("NameTable");

                // Read

                Library.WorkRegKey regFile = new Library.WorkRegKey(Library.WorkRegType.User, Library.WorkRegMode.ReadOnly);

                // Opens the user-hive key read-only, built from the chosen gate and build; nothing
                // is read if the key cannot be built.
                if (Library.WorkReg.KeyBuild(regFile, strGate, strBuild) == true)
                {
                    if (regFile.StepIn("Activate") == true)
                    {
                        Microsoft.Win32.RegistryKey regKey = regFile.Key;

                        // The Activate key's default value is taken as the user serial.
                        strUserSN = Library.MyConvert.ToString(regKey.GetValue(String.Empty, String.Empty));

                        string strFirstName = Library.MyConvert.ToString(regKey.GetValue("NameFirst", String.Empty));
                        string strMiddleName = Library.MyConvert.ToString(regKey.GetValue("NameMiddle", String.Empty));
                        string strLastName = Library.MyConvert.ToString(regKey.GetValue("NameLast", String.Empty));

                        // A name is formed only if at least one part is non-empty, so an empty
                        // record adds nothing.
                        if (strFirstName.Length > 0 || strMiddleName.Length > 0 || strLastName.Length > 0)
                            strUserName = Library.PersonName.NameFullReverse(strFirstName, strMiddleName, strLastName);

                        string strCode = Library.MyConvert.ToString(regKey.GetValue("ActivationCode", String.Empty));

                        // E.g. a name N and code 123 give "N (Serial Number 123)"; with no name
                        // the result is "(Serial Number 123)".
                        if (strCode.Length > 0)
                        {
                            if (strUserName.Length > 0)
                                strUserName += " ";

                            strUserName += "(Serial Number " + strCode + ")";
                        }
                    }

                    // Close is reached only when KeyBuild succeeded, whether or not StepIn found
                    // Activate.
                    regFile.Close();
                }
            }

            // Critical

            FormCritical criticalForm = new FormCritical
            (
            ContactName, ContactPhone, ContactMail, Program,
            strError,
            FormPath, ServiceURL, ServiceTimeout, ServiceGate, ServiceKey,
            strGroup, strBuild, strURL, nTimeout, strGate, strKey,
            strUserSN, strUserName
            );

            // The dialog calls back into this form for reporting and updating, so DoService's
            // retry prompts are owned by the form it passes in.
            criticalForm.DoReport = new CallbackDoReport(DoReport);
            criticalForm.DoUpdate = new CallbackDoUpdate(DoUpdate);
            // Modal: Application.Exit below runs only after the user closes the dialog.
            criticalForm.ShowDialog();

            // Close

            Application.Exit();
        }

        /// <summary>
        /// Phase one reads NETUpdate.XML, stores its update settings and, if it records a failed
        /// update, offers to retry. Once that block reaches its end, boolDone is true whatever the
        /// answer, and no library launches. Phase two runs the library chosen by FormType.
        /// Phase-one errors are swallowed, but phase-two errors propagate to the tick's catch.
        /// </summary>
        private void Invoke()
        {
            bool boolDone = false;

            // Update

            string strXML = RPath + "NETUpdate.XML";

            // The file is optional; when absent the update fields keep their empty defaults.
            if (System.IO.File.Exists(strXML) == true)
            {
                try
                {
                    // The whole file is read into a buffer sized to its length and then decoded as
                    // UTF-8.
                    System.IO.FileStream fileStream = new System.IO.FileStream(strXML, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    int nSize = (int)fileStream.Length;
                    byte[] bytePacket = new byte[nSize];
                    fileStream.Read(bytePacket, 0, nSize);
                    fileStream.Close();

                    System.Text.UTF8Encoding utf8Encoder = new System.Text.UTF8Encoding();
                    string strPacket = utf8Encoder.GetString(bytePacket, 0, nSize);

                    System.Xml.XmlDocument xmlPacket = new System.Xml.XmlDocument();
                    // With no resolver, parsing does not fetch external DTDs or entities.
                    xmlPacket.XmlResolver = null;
                    xmlPacket.LoadXml(strPacket);

                    System.Xml.XmlElement xmlRoot = xmlPacket["NETUpdate"];

                    if (xmlRoot != null)
                    {
                        System.Xml.XmlElement xmlParameter = xmlRoot["Parameter"];

                        if (xmlParameter != null)
                        {
                            string roParameter = string.Empty;

                            // Only the first text child of Parameter is used; elements or comments
                            // before it are skipped.
                            foreach (System.Xml.XmlNode xmlNode in xmlParameter.ChildNodes)
                            {
                                if (xmlNode.NodeType == System.Xml.XmlNodeType.Text)
                                {
                                    roParameter = xmlNode.Value;
                                    break;
                                }
                            }

                            if (roParameter.Length > 0)
                            {
                                // The text is Base64 of UTF-8, tab-separated: timeout, URL, gate,
                                // key, then group\build. E.g. a last field of 2.0\B7 gives group
                                // 2.0 and build B7, while B7 alone gives group 1.1 and build B7.
                                string plainParameter = utf8Encoder.GetString(System.Convert.FromBase64String(roParameter));
                                string[] strArray = plainParameter.Split(new char[] { '\t' });

                                // With fewer than five fields nothing is stored and no prompt is
                                // shown, so the library still launches.
                                if (strArray.Length >= 5)
                                {
                                    UpdateTimeout = Library.MyConvert.ToInt32(strArray[0]);
                                    UpdateURL = strArray[1];
                                    UpdateGate = strArray[2];
                                    UpdateKey = strArray[3];

                                    int nSlash = strArray[4].IndexOf("\\");

                                    if (nSlash == -1)
                                    {
                                        UpdateGroup = "1.1"; // Legacy
                                        UpdateBuild = strArray[4];
                                    }
                                    else
                                    {
                                        UpdateGroup = strArray[4].Substring(0, nSlash);
                                        UpdateBuild = strArray[4].Substring(nSlash + 1);
                                    }

                                    // Either marker element means the previous update did not
                                    // finish.
                                    if (xmlRoot["ErrorLog"] != null || xmlRoot["ErrorFatal"] != null)
                                    {
                                        string strCaption = "Internet Update";
                                        string strMessage = "Your last internet update" + "\r\n" + "was not fully successful." + "\r\n\r\n" + "Would you like to try again?";

                                        if (MessageBox.Show(this, strMessage, strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                        {
                                            string strReason = String.Empty;
                                            // FormConnect is owned by this form, and the owner is
                                            // disabled while the update runs; DoEvents lets both
                                            // windows repaint before the blocking work starts.
                                            FormConnect winConnect = new FormConnect();
                                            winConnect.Owner = this;
                                            winConnect.Show();
                                            winConnect.Activate();
                                            winConnect.Owner.Enabled = false;
                                            Application.DoEvents();

                                            // Machine and user proxy settings are read fresh and
                                            // applied to the SOAP client inside DoService.
                                            Library.ProxyParamMachine proxyMachine = new Library.ProxyParamMachine();
                                            proxyMachine.Read();

                                            Library.ProxyParamUser proxyUser = new Library.ProxyParamUser();
                                            proxyUser.Read();

                                            // DoUpdate handles its own errors with a message box,
                                            // so control always returns here to restore the owner.
                                            DoUpdate(this, proxyMachine, proxyUser, UpdateURL, UpdateTimeout, UpdateGate, UpdateKey, UpdateGroup, UpdateBuild, strReason);

                                            winConnect.Owner.Enabled = true;
                                            winConnect.Close();
                                            Application.DoEvents();
                                        }

                                        // Marks this start as handled by the update prompt, so the
                                        // library is not launched; the tick then closes the form.
                                        boolDone = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            // Invoke

            if (boolDone == false)
            {
                // Each case follows the same sequence: confirm the DLL exists in RPath, then load
                // it and create the named loader type. It then wraps GetInfoXML(FormPath,
                // FormName) in a Packet element for Info, runs RegistryUpdate, and calls the
                // loader's four-argument Invoke. Reflection wraps callee exceptions, so each catch
                // rethrows only the innermost message.
                switch (FormType.Trim().ToUpper())
                {
                    case "LIBPRODFORM":
                        {
                            // Form variants pass this form as the Form argument and keep it shown.
                            string appTarget = RPath + "LibProdForm.DLL";

                            if (System.IO.File.Exists(appTarget))
                            {
                                string strClass = "Library.ProdFormLoad";

                                System.Type appType = System.Reflection.Assembly.LoadFrom(appTarget).GetType(strClass);
                                object appInstance = System.Activator.CreateInstance(appType);
                                System.Reflection.MethodInfo appMethodInfo = appType.GetMethod("GetInfoXML");
                                object[] appParams = new object[] { FormPath, FormName };

                                try
                                {
                                    // The library returns a fragment; wrapping it in <Packet>
                                    // gives MarkupIn a single root.
                                    Info.MarkupIn("<Packet>" + (string)appMethodInfo.Invoke(appInstance, appParams) + "</Packet>", "Packet");
                                }
                                catch (Exception ex)
                                {
                                    // GetBaseException unwraps the reflection wrapper, so
                                    // FormCritical shows the library's own message.
                                    throw new Exception(ex.GetBaseException().Message);
                                }

                                // Must follow MarkupIn, because RegistryUpdate reads UpdateBuild,
                                // ServiceGate and other keys from Info.
                                RegistryUpdate();

                                // GetMethod picks the overload whose parameter types match
                                // exactly, i.e. string, string, Form, bool.
                                System.Type[] appTypeArray = new System.Type[] { typeof(string), typeof(string), typeof(Form), typeof(bool) };
                                System.Reflection.MethodInfo appMethodInvoke = appType.GetMethod("Invoke", appTypeArray);
                                appParams = new object[] { FormPath, FormName, this, StoreLocal };

                                try
                                {
                                    appMethodInvoke.Invoke(appInstance, appParams);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }
                            }
                            else
                            {
                                throw new Exception("File \"" + appTarget + "\" not found");
                            }
                        }
                        break;

                    // Window variants build their call through WindowInvoke and hide the splash
                    // first.
                    case "LIBPRODWINDOW":
                        {
                            string appTarget = RPath + "LibProdWindow.DLL";

                            if (System.IO.File.Exists(appTarget))
                            {
                                string strClass = "Library.ProdWindowLoad";

                                System.Type appType = System.Reflection.Assembly.LoadFrom(appTarget).GetType(strClass);
                                object appInstance = System.Activator.CreateInstance(appType);
                                System.Reflection.MethodInfo appMethodInfo = appType.GetMethod("GetInfoXML");
                                object[] appParams = new object[] { FormPath, FormName };

                                try
                                {
                                    Info.MarkupIn("<Packet>" + (string)appMethodInfo.Invoke(appInstance, appParams) + "</Packet>", "Packet");
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }

                                RegistryUpdate();

                                System.Reflection.MethodInfo appMethodInvoke = WindowInvoke(appType, out appParams);

                                // The splash is hidden before the library window runs; Close is
                                // called only after Invoke returns.
                                Hide();

                                try
                                {
                                    appMethodInvoke.Invoke(appInstance, appParams);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }
                            }
                            else
                            {
                                throw new Exception("File \"" + appTarget + "\" not found");
                            }
                        }
                        break;

                    // Same sequence as the LIBPRODFORM case, using the base form loader.
                    case "LIBBASEFORM":
                        {
                            string appTarget = RPath + "LibBaseForm.DLL";

                            if (System.IO.File.Exists(appTarget))
                            {
                                string strClass = "Library.BaseFormLoad";

                                System.Type appType = System.Reflection.Assembly.LoadFrom(appTarget).GetType(strClass);
                                object appInstance = System.Activator.CreateInstance(appType);
                                System.Reflection.MethodInfo appMethodInfo = appType.GetMethod("GetInfoXML");
                                object[] appParams = new object[] { FormPath, FormName };

                                try
                                {
                                    Info.MarkupIn("<Packet>" + (string)appMethodInfo.Invoke(appInstance, appParams) + "</Packet>", "Packet");
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }

                                RegistryUpdate();

                                System.Type[] appTypeArray = new System.Type[] { typeof(string), typeof(string), typeof(Form), typeof(bool) };
                                System.Reflection.MethodInfo appMethodInvoke = appType.GetMethod("Invoke", appTypeArray);
                                appParams = new object[] { FormPath, FormName, this, StoreLocal };

                                try
                                {
                                    appMethodInvoke.Invoke(appInstance, appParams);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }
                            }
                            else
                            {
                                throw new Exception("File \"" + appTarget + "\" not found");
                            }
                        }
                        break;

                    // Same sequence as the LIBPRODWINDOW case, using the base window loader.
                    case "LIBBASEWINDOW":
                        {
                            string appTarget = RPath + "LibBaseWindow.DLL";

                            if (System.IO.File.Exists(appTarget))
                            {
                                string strClass = "Library.BaseWindowLoad";

                                System.Type appType = System.Reflection.Assembly.LoadFrom(appTarget).GetType(strClass);
                                object appInstance = System.Activator.CreateInstance(appType);
                                System.Reflection.MethodInfo appMethodInfo = appType.GetMethod("GetInfoXML");
                                object[] appParams = new object[] { FormPath, FormName };

                                try
                                {
                                    Info.MarkupIn("<Packet>" + (string)appMethodInfo.Invoke(appInstance, appParams) + "</Packet>", "Packet");
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }

                                RegistryUpdate();

                                System.Reflection.MethodInfo appMethodInvoke = WindowInvoke(appType, out appParams);

                                Hide();

                                try
                                {
                                    appMethodInvoke.Invoke(appInstance, appParams);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }
                            }
                            else
                            {
                                throw new Exception("File \"" + appTarget + "\" not found");
                            }
                        }
                        break;

                    // Same sequence as the LIBPRODFORM case, using the tool form loader.
                    case "LIBTOOLFORM":
                        {
                            string appTarget = RPath + "LibToolForm.DLL";

                            if (System.IO.File.Exists(appTarget))
                            {
                                string strClass = "Library.ToolFormLoad";

                                System.Type appType = System.Reflection.Assembly.LoadFrom(appTarget).GetType(strClass);
                                object appInstance = System.Activator.CreateInstance(appType);
                                System.Reflection.MethodInfo appMethodInfo = appType.GetMethod("GetInfoXML");
                                object[] appParams = new object[] { FormPath, FormName };

                                try
                                {
                                    Info.MarkupIn("<Packet>" + (string)appMethodInfo.Invoke(appInstance, appParams) + "</Packet>", "Packet");
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }

                                RegistryUpdate();

                                System.Type[] appTypeArray = new System.Type[] { typeof(string), typeof(string), typeof(Form), typeof(bool) };
                                System.Reflection.MethodInfo appMethodInvoke = appType.GetMethod("Invoke", appTypeArray);
                                appParams = new object[] { FormPath, FormName, this, StoreLocal };

                                try
                                {
                                    appMethodInvoke.Invoke(appInstance, appParams);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }
                            }
                            else
                            {
                                throw new Exception("File \"" + appTarget + "\" not found");
                            }
                        }
                        break;

                    // Same sequence as the LIBPRODWINDOW case, using the tool window loader.
                    case "LIBTOOLWINDOW":
                        {
                            string appTarget = RPath + "LibToolWindow.DLL";

                            if (System.IO.File.Exists(appTarget))
                            {
                                string strClass = "Library.ToolWindowLoad";

                                System.Type appType = System.Reflection.Assembly.LoadFrom(appTarget).GetType(strClass);
                                object appInstance = System.Activator.CreateInstance(appType);
                                System.Reflection.MethodInfo appMethodInfo = appType.GetMethod("GetInfoXML");
                                object[] appParams = new object[] { FormPath, FormName };

                                try
                                {
                                    Info.MarkupIn("<Packet>" + (string)appMethodInfo.Invoke(appInstance, appParams) + "</Packet>", "Packet");
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }

                                RegistryUpdate();

                                System.Reflection.MethodInfo appMethodInvoke = WindowInvoke(appType, out appParams);

                                Hide();

                                try
                                {
                                    appMethodInvoke.Invoke(appInstance, appParams);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(ex.GetBaseException().Message);
                                }
                            }
                            else
                            {
                                throw new Exception("File \"" + appTarget + "\" not found");
                            }
                        }
                        break;

                    default:
                        {
                            // Any other FormType, e.g. an empty or misspelled one, ends up in
                            // FormCritical through the tick's catch.
                            throw new Exception("Unknown form type \"" + FormType + "\"");
                        }
                }
            }
        }

        // Kept apart from Invoke: a runtime without WPF fails a whole method that names a WPF type.
        private System.Reflection.MethodInfo WindowInvoke(System.Type appType, out object[] appParams)
        {
            // The overload taking a Window third parameter is chosen. This form is passed through
            // Library.UIThunk.FormToWindow, and appParams is returned through the out parameter
            // for the caller to invoke.
            System.Type[] appTypeArray = new System.Type[] { typeof(string), typeof(string), typeof(System.Windows.Window), typeof(bool) };
            System.Reflection.MethodInfo appMethodInvoke = appType.GetMethod("Invoke", appTypeArray);
            appParams = new object[] { FormPath, FormName, Library.UIThunk.FormToWindow(this), StoreLocal };
            return appMethodInvoke;
        }

        /// <summary>
        /// Writes install data only when Info holds UpdateBuild and ServiceGate. RegistryWrite
        /// rewrites the Install key, and if the program path or runtime changed, the Update key's
        /// UpdateLast is reset to 0. Every exception is swallowed, so a registry problem never
        /// stops the launch.
        /// </summary>
        private void RegistryUpdate()
        {
            try
            {
                string strBuild = String.Empty;
                string strGate = String.Empty;

                if (Info.TestValue("UpdateBuild") == true && Info.TestValue("ServiceGate") == true)
                {
                    strBuild = Info.GetString("UpdateBuild");
                    strGate = Info.GetString("ServiceGate");

                    // Write-create mode, unlike the read-only key in UnhandledThreadException, so
                    // missing keys can be made.
                    Library.WorkRegKey regFile = new Library.WorkRegKey(Library.WorkRegType.User, Library.WorkRegMode.WriteCreate);

                    if (Library.WorkReg.KeyBuild(regFile, strGate, strBuild) == true)
                    {
                        if (regFile.StepIn("Install") == true)
                        {
                            if (RegistryWrite(regFile.Key) == true)
                            {
                                // StepOut leaves Install before the Update subkey is stepped into.
                                regFile.StepOut();

                                if (regFile.StepIn("Update") == true)
                                    regFile.Key.SetValue("UpdateLast", 0);
                            }
                        }

                        regFile.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true when the stored default value or Runtime differs, compared
        /// case-insensitively, from the current ones. A first run compares "" with EName and so
        /// returns true. The comparison must come before the clean step, which erases both values.
        /// </summary>
        private bool RegistryWrite(Microsoft.Win32.RegistryKey k)
        {
            bool boolDiff = false;

            string strApp = k.GetValue(String.Empty, String.Empty).ToString();
            if (string.Compare(strApp, EName, true) != 0)
                boolDiff = true;

            string strRT = k.GetValue("Runtime", String.Empty).ToString();
            if (string.Compare(strRT, Runtime, true) != 0)
                boolDiff = true;

            // Clean

            string[] strValues = k.GetValueNames();

            // Every existing value is deleted, so keys the library no longer supplies do not
            // linger.
            foreach (string strValue in strValues)
                k.DeleteValue(strValue);

            // Write

            k.SetValue(String.Empty, EName);
            k.SetValue("Runtime", Runtime);

            k.SetValue("FormName", FormName);
            k.SetValue("FormType", FormType);

            if (Info.TestValue("NameCompany") == true)
                k.SetValue("NameCompany", Info.GetString("NameCompany"));

            if (Info.TestValue("NameProduct") == true)
                k.SetValue("NameProduct", Info.GetString("NameProduct"));

            // Product details are recorded only for the two LIBPROD types.
            switch (FormType.Trim().ToUpper())
            {
                case "LIBPRODFORM":
                case "LIBPRODWINDOW":
                    {
                        if (Info.TestValue("Profiles") == true)
                            k.SetValue("Profiles", Info.GetString("Profiles"));

                        if (Info.TestValue("ProductIndex") == true)
                            k.SetValue("ProductIndex", Info.GetString("ProductIndex"));

                        if (Info.TestValue("ProductClass") == true)
                            k.SetValue("ProductClass", Info.GetString("ProductClass"));

                        if (Info.TestValue("ProductType") == true)
                            k.SetValue("ProductType", Info.GetString("ProductType"));
                    }
                    break;
            }

            if (Info.TestValue("ResourceFile") == true)
                k.SetValue("ResourceFile", Info.GetString("ResourceFile"));

            if (Info.TestValue("About") == true)
                k.SetValue("About", Info.GetString("About"));

            return boolDiff;
        }

        /// <summary>
        /// Builds the Critical/Report parameters and sends them through DoService. Empty update or
        /// user strings become "Unknown". Any failure, including the user aborting the retry
        /// dialog, ends in a message box rather than an exception.
        /// </summary>
        private void DoReport
            (
            Form parent_form,

            Library.ProxyParamMachine p_machine,
            Library.ProxyParamUser p_user,

            string service_url,
            int service_timeout,
            string service_gate,
            string service_key,

            string the_program,
            string the_update,
            string description,
            string the_user
            )
        {
            try
            {
                string strService = "Critical";
                string strCommand = "Report";
                // Attribute values are XML-escaped, while the description is Base64 of its UTF-8
                // bytes, so line breaks and markup in a stack trace pass through intact.
                string strParameters =
                    "<Program Data=\"" + Library.MyXMLEscape.Out(the_program) + "\" />" +
                    "<Update  Data=\"" + Library.MyXMLEscape.Out((the_update.Length > 0) ? the_update : "Unknown") + "\" />" +
                    "<Description>" + System.Convert.ToBase64String(new System.Text.UTF8Encoding().GetBytes(description)) + "</Description>" +
                    "<User    Data=\"" + Library.MyXMLEscape.Out((the_user.Length > 0) ? the_user : "Unknown") + "\" />";

                DoService(parent_form, p_machine, p_user, service_url, service_timeout, service_gate, service_key, strService, strCommand, strParameters);
            }
            catch
            {
                MessageBox.Show(parent_form, "Could not complete the error report.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Fetches the server's CRC for NETUpdate.exe and downloads the program only if the local
        /// CRC differs. The payload is decoded and CRC-checked before it overwrites the file, and
        /// the updater is then started with the service settings. Every failure, including an
        /// aborted retry, ends in a message box.
        /// </summary>
        private void DoUpdate
            (
            Form parent_form,

            Library.ProxyParamMachine p_machine,
            Library.ProxyParamUser p_user,

            string service_url,
            int service_timeout,
            string service_gate,
            string service_key,

            string update_group,
            string update_build,
            string the_guid
            )
        {
            try
            {
                string strService;
                string strCommand;
                string strParameters;

                // Check

                long local_CRC = 0;
                // FormPath equals the executable directory, so the updater lives beside the
                // launcher.
                string strProgram = FormPath + "NETUpdate.exe";

                if (System.IO.File.Exists(strProgram) == true)
                {
                    System.IO.FileStream inFile = new System.IO.FileStream(strProgram, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                    int nSize = (int)inFile.Length;
                    byte[] byteFile = new byte[nSize];

                    inFile.Read(byteFile, 0, nSize);
                    inFile.Close();

                    Library.CRC32 crcBuilder = new Library.CRC32();
                    crcBuilder.Start();
                    crcBuilder.DoData(byteFile, nSize);
                    crcBuilder.Stop();

                    // Stays 0 when the file is missing, so a download happens unless the server
                    // reports CRC 0.
                    local_CRC = crcBuilder.CRC;
                }

                strService = "Update";
                strCommand = "ProgramData";
                strParameters = String.Empty;

                System.Xml.XmlDocument xmlResponse;

                xmlResponse = DoService(parent_form, p_machine, p_user, service_url, service_timeout, service_gate, service_key, strService, strCommand, strParameters);

                DateTime check_date = Library.MyConvert.ToDateTime(xmlResponse["Data"]["Program"].GetAttribute("Date"));
                Library.MyConvert.ToInt32(xmlResponse["Data"]["Program"].GetAttribute("Size"));
                // The Date attribute is kept for stamping the written file, and the CRC decides
                // below whether a download is needed.
                long check_CRC = Library.MyConvert.ToInt64(xmlResponse["Data"]["Program"].GetAttribute("CRC"));

                // Update

                if (local_CRC != check_CRC)
                {
                    strService = "Update";
                    strCommand = "GetProgram";
                    strParameters = String.Empty;

                    xmlResponse = DoService(parent_form, p_machine, p_user, service_url, service_timeout, service_gate, service_key, strService, strCommand, strParameters);

                    string strProd = string.Empty;
                    System.Xml.XmlNodeList xmlNodeList = xmlResponse["Data"]["Program"].ChildNodes;

                    int nCount = xmlNodeList.Count;
                    for (int nIndex = 0; nIndex < nCount; nIndex++)
                    {
                        if (xmlNodeList[nIndex].NodeType == System.Xml.XmlNodeType.Text)
                        {
                            strProd = xmlNodeList[nIndex].Value;
                            break;
                        }
                    }

                    byte[] byteFile;

                    System.Collections.ArrayList strModes = new System.Collections.ArrayList();

                    strModes.Add("$Build_1.0_Mode_0$");
                    strModes.Add("$Build_1.0_Mode_1$");

                    int nMode = -1;

                    // Headers are tried in list order; the first prefix that matches is stripped
                    // and its index picks the decoding.
                    for (int nIndex = 0; nIndex < strModes.Count; nIndex++)
                    {
                        string strTest = (string)strModes[nIndex];

                        if (strProd.StartsWith(strTest))
                        {
                            strProd = strProd.Substring(strTest.Length);
                            nMode = nIndex;
                            break;
                        }
                    }

                    switch (nMode)
                    {
                        case 0:
                            // Mode 0 is plain Base64; mode 1 is Base64 whose bytes then go through
                            // Library.CompLZW.CompOut.
                            byteFile = System.Convert.FromBase64String(strProd);
                            break;
                        case 1:
                            byteFile = Library.CompLZW.CompOut(System.Convert.FromBase64String(strProd));
                            break;
                        default:
                            // Text with neither header cannot be decoded and goes to the catch
                            // below.
                            throw new Exception("Cannot decode file {Unknown header}");
                    }

                    int nSize = byteFile.Length;

                    Library.CRC32 crcBuilder = new Library.CRC32();
                    crcBuilder.Start();
                    crcBuilder.DoData(byteFile, nSize);
                    crcBuilder.Stop();

                    // The decoded bytes must match the CRC from ProgramData, or nothing is
                    // written.
                    if (crcBuilder.CRC != check_CRC)
                        throw new Exception("Cannot decode file {CRC mismatch}");

                    if (System.IO.File.Exists(strProgram))
                    {
                        // Read-only is cleared first, because FileMode.Create cannot truncate a
                        // read-only file.
                        if ((System.IO.File.GetAttributes(strProgram) & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            System.IO.File.SetAttributes(strProgram, System.IO.File.GetAttributes(strProgram) & ~System.IO.FileAttributes.ReadOnly);
                    }

                    System.IO.FileStream outFile = new System.IO.FileStream(strProgram, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    outFile.Write(byteFile, 0, nSize);
                    outFile.Close();

                    // All three timestamps are set to the server's Date.
                    System.IO.File.SetCreationTime(strProgram, check_date);
                    System.IO.File.SetLastWriteTime(strProgram, check_date);
                    System.IO.File.SetLastAccessTime(strProgram, check_date);
                }

                // Starts the updater whether or not a download happened, and does not wait for it.
                // The arguments are timeout, URL, gate, key and the quoted group\build, e.g. 30000
                // U G K "2.0\B7".
                System.Diagnostics.Process.Start
                    (
                    strProgram,
                    Library.MyConvert.ToString(service_timeout) + " " + service_url + " " + service_gate + " " + service_key + " \"" + update_group + "\\" + update_build + "\"");
            }
            catch
            {
                MessageBox.Show(parent_form, "Could not complete the update.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Wraps gate, service, command and parameters in a Data envelope and collapses it with
        /// MyXMLText. It signs the result with Base64 of MD5 over UTF-8 of the envelope plus
        /// service_key, then calls the SOAP client with proxy settings applied. It loops until a
        /// response without an Error element arrives, or the user chooses Abort.
        /// </summary>
        private System.Xml.XmlDocument DoService(Form parent_form, Library.ProxyParamMachine p_machine, Library.ProxyParamUser p_user, string service_url, int service_timeout, string service_gate, string service_key, string the_service, string the_command, string parameters)
        {
            string strParam =
                "<Data>\r\n" +

                "\t<Gate Data=\"" + service_gate + "\" />\r\n" +
                "\t<Service Data=\"" + the_service + "\" />\r\n" +
                "\t<Command Data=\"" + the_command + "\" />\r\n" +

                "\t<Parameter>\r\n" + parameters + "\t</Parameter>\r\n" +

                "</Data>\r\n";
            strParam = Library.MyXMLText.Collapse(strParam);

            // The key is appended only for hashing; it is not part of the text sent as strParam.
            string hashParam = System.Convert.ToBase64String(new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(new System.Text.UTF8Encoding().GetBytes(strParam + service_key)));

            // Access

            System.Xml.XmlDocument xmlRetn = new System.Xml.XmlDocument();
            xmlRetn.XmlResolver = null;
            Library.ManagerSoap svcManager = new Library.ManagerSoap();
            svcManager.Url = service_url;
            svcManager.Timeout = service_timeout;

            p_machine.Setup(svcManager);
            p_user.Setup(svcManager);

            bool success = false;

            while (success == false)
            {
                // Clears any content left from a failed attempt before loading again.
                xmlRetn.RemoveAll();

                try
                {
                    xmlRetn.LoadXml(svcManager.Service(strParam, hashParam));

                    // A server-side Error becomes an exception, so it reaches the same retry
                    // prompt as a network failure; a response without Data also throws here.
                    if (xmlRetn["Data"]["Error"] != null)
                        throw new Exception(xmlRetn["Data"]["Error"].GetAttribute("Data"));

                    success = true;
                }
                catch
                {
                    FormRetryFail winRetry = new FormRetryFail();

                    // Abort rethrows the caught exception to the caller; any other dialog result
                    // retries the same request.
                    if (winRetry.ShowDialog(parent_form) == DialogResult.Abort)
                        throw;
                }

                // Keeps the UI responsive between attempts.
                Application.DoEvents();
            }

            return xmlRetn;
        }
    }
}

/*
 * The README's example: one button for each Library control or dialog that no other part of the
 * suite opens, and the DataNet dialogs (011) with a "commonly used values" menu of its own.
 * "mono Example.exe <Name>" opens one of them straight away. "Graph" runs ULCalc (Values) for a
 * sample case and shows ULGraph's TotalPaid chart in FormGraphView;
 * "mono Example.exe Graph <Chart> <file.png>" writes that chart (AccountValue, DeathBenefit,
 * TotalPaid or TotalIncome) at 800x600 as a PNG instead.
 */
using System;
using System.Windows.Forms;
using Library;

namespace Example
{
    class FormExample : Form
    {
        FlowLayoutPanel panel = new FlowLayoutPanel();
        CtrlLangDocument lang = new CtrlLangDocument();
        PictureBox picture = new PictureBox();

        FormExample()
        {
            Text = "Library example";
            StartPosition = FormStartPosition.Manual;
            Location = new System.Drawing.Point(0, 0);
            ClientSize = new System.Drawing.Size(640, 480);
            panel.SetBounds(0, 0, 640, 64);
            Controls.Add(panel);

            CtrlDate date = new CtrlDate();
            date.SetBounds(8, 72, 160, 24);
            date.MinDate = new DateTime(2000, 1, 1);
            date.MaxDate = new DateTime(2030, 12, 31);
            date.Value = new DateTime(2026, 12, 18);
            Controls.Add(date);

            CtrlTree tree = new CtrlTree();
            tree.SetBounds(8, 104, 200, 160);
            tree.TipActive = true;
            tree.HotTracking = true;
            tree.ShowLines = true;
            CtrlTreeNode clients = new CtrlTreeNode("Clients");
            clients.NodeAdd(new CtrlTreeNode("Ann Smith"));
            clients.NodeAdd(new CtrlTreeNode("Bob Jones"));
            clients.IsExpanded = true;
            tree.Root.NodeAdd(clients);
            CtrlTreeNode plans = new CtrlTreeNode("Plans");
            plans.NodeAdd(new CtrlTreeNode("Universal life"));
            plans.MyTip = "~Font,Sans,14,true,false,false~Plans~CRLF~~Font,Sans,12,false,true,false~open to list them";
            tree.Root.NodeAdd(plans);
            Controls.Add(tree);

            picture.SetBounds(220, 72, 400, 200);
            picture.BorderStyle = BorderStyle.FixedSingle;
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(picture);

            CtrlEditOutlay outlay = new CtrlEditOutlay();
            outlay.SetBounds(220, 280, 400, 190);
            outlay.Reset(45, 99);
            outlay.Add("Amount", 1, 0, 0m, 1000000m);
            System.Collections.ArrayList keys = new System.Collections.ArrayList();
            keys.Add("Level\t1");
            keys.Add("Increasing\t2");
            outlay.Add(new string[] { "Death", "benefit" }, 0, 0, 1m, 2m, keys);
            outlay.Put(0, 45, 64, 250000m);
            outlay.Put(1, 45, 99, 1m);
            outlay.Put(1, 55, 99, 2m);
            Controls.Add(outlay);
            lang.Add(typeof(FormMessageBox));
            Add("MessageBox", delegate {
                DialogResult r = MyMessageBox.Show(this, "Save the changes to the illustration?", "Example",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, 1F, lang.Document.DocumentElement);
                Text = "Answer: " + r;
            });
            Add("CCCResponse", delegate { CCCResponse(); });
            Add("Capture", delegate { Capture(); });
            Add("Signature", delegate { Signature(); });
            Add("Certify", delegate { Certify(); });
            Add("CreditCard", delegate { CreditCard(); });
            Add("Cardholder", delegate { Cardholder(); });
            Add("DateRange", delegate { DateRange(); });
            Add("Graph", delegate { ShowGraph(); });
        }

        StateList states = new StateList();
        Packet billing = new Packet();

        /// <summary>
        /// The DataNet dialogs' menu glyphs: the values a user of this program enters most, by the
        /// kind the dialog asks for; the one picked goes into the text box.
        /// </summary>
        void DefaultMenu(TextBox input, string type)
        {
            string[] values;
            switch (type)
            {
                case "AddressCity": values = new string[] { "Austin", "Dallas", "Houston" }; break;
                case "AddressCountry": values = new string[] { "USA", "Canada", "Mexico" }; break;
                case "AddressZip": values = new string[] { "78701", "75201", "77002" }; break;
                default: return;
            }
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (string v in values)
            {
                string value = v;
                menu.Items.Add(value, null, delegate { input.Text = value; });
            }
            menu.Show(input, 0, input.Height);
        }

        void CreditCard()
        {
            using (DataNetCommon.FormCreditCard f = new DataNetCommon.FormCreditCard(1F, 1, states, new System.Collections.ArrayList()))
            {
                f.DefaultMenu = DefaultMenu;
                f.DataCardholder = billing;
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    billing = f.DataCardholder;
                    Text = f.CardType + " " + CreditCardNumber.Collapse(f.TextCardNumber.Text).Length + " digits, good thru "
                        + f.DateExpire.ToString("MM/yyyy");
                }
            }
        }

        void Cardholder()
        {
            using (DataNetCommon.FormCardholder f = new DataNetCommon.FormCardholder(1F, 1, states))
            {
                f.DefaultMenu = DefaultMenu;
                f.DataCardholder = billing;
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    billing = f.DataCardholder;
                    Text = billing.GetString("Name") + ", " + billing.GetString("Locale");
                }
            }
        }

        void DateRange()
        {
            using (DataNetCommon.FormDateRange f = new DataNetCommon.FormDateRange(1F))
            {
                if (f.ShowDialog(this) == DialogResult.OK)
                    Text = f.TheDateFrom.ToString("d") + " - " + f.TheDateThru.ToString("d");
            }
        }

        void CCCResponse()
        {
            using (FormCCCResponse f = new FormCCCResponse(1F))
            {
                f.TheResponse = "  1 Response code            1\r\n  4 Response reason text     This transaction has been approved.\r\n"
                    + "  7 Transaction ID           2149186775\r\n 10 Amount                   125.00\r\n";
                f.ShowDialog(this);
            }
        }

        void Capture()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ExamplePhoto.bmp");
            using (FormCapture f = new FormCapture(file))
            {
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    Text = "Photo: " + file;
                    using (System.Drawing.Image i = System.Drawing.Image.FromFile(file))
                        picture.Image = new System.Drawing.Bitmap(i);
                }
            }
        }

        void Signature()
        {
            using (FormSignature f = new FormSignature())
            {
                if (f.CanOpen(this) && f.ShowDialog(this) == DialogResult.OK)
                {
                    Text = "Signature: " + f.Signature.Width + " x " + f.Signature.Height;
                    picture.Image = new System.Drawing.Bitmap(f.Signature);
                }
            }
        }

        void Certify()
        {
            using (FormCertify f = new FormCertify())
            {
                f.TheState = 1;
                if (f.ShowDialog(this) == DialogResult.OK)
                    Text = "Signature state: " + f.TheState;
            }
        }

        // A 45-year-old male in Texas, 250,000 face, twice the target premium monthly and 2,000 a
        // year withdrawn from 65 to 74, through ULCalc and ULGraph from the program folder.
        static Graph Chart(string name, int theme)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            ProdProfile profile = new ProdProfile();
            profile.LoadResource(dir + "Product_UL.NETRes");
            profile.Root = "Product(UL1)";
            Packet person = new Packet();
            person["ClientName"] = "Pat Example";
            person["ClientAge"] = 45;
            person["ClientSex"] = 0;
            person["ClientStateCode"] = "TX";
            Packet din = new Packet();
            din["Class"] = 1;
            din["DBA"] = 250000m;
            din["DBO"] = 1;
            din["ModePrem"] = 3;
            din["ModeWith"] = 0;
            for (int age = 65; age < 75; age++)
                din["MW", age] = 2000m;
            Packet guide = new Packet();
            ProdCalcLoad.Invoke(dir, profile.GetString("ObjCalc"), profile, person, din, guide, "Guidelines");
            din["Guidelines"] = guide;
            din["MP"] = guide.GetDecimal("TMP") * 2;
            Packet dout = new Packet();
            ProdCalcLoad.Invoke(dir, profile.GetString("ObjCalc"), profile, person, din, dout, "Values");
            Packet option = new Packet();
            option["Graph"] = name;
            option["Theme"] = theme;
            Graph graph = new Graph();
            ProdGraphLoad.Invoke(dir, profile.GetString("ObjGraph"), profile, person, din, dout, option, graph);
            return graph;
        }

        void ShowGraph()
        {
            Graph graph = Chart("TotalPaid", 0);
            using (FormGraphView f = new FormGraphView())
            {
                f.Init.Parent = new InitFile();
                f.TheGraph = graph;
                Text = "Graph: " + f.ShowDialog(this) + ", layout " + graph.Layout;
                picture.Image = graph.Draw(400, 200);
            }
        }

        void Add(string name, EventHandler click)
        {
            Button b = new Button();
            b.Name = name;
            b.Text = name;
            b.AutoSize = true;
            b.Click += click;
            panel.Controls.Add(b);
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            if (args.Length == 3 && args[0] == "Graph")
            {
                Chart(args[1], 1).Draw(800, 600).Save(args[2], System.Drawing.Imaging.ImageFormat.Png);
                return;
            }
            FormExample f = new FormExample();
            if (args.Length > 0)
                f.Shown += delegate { ((Button)f.panel.Controls[args[0]]).PerformClick(); };
            Application.Run(f);
        }
    }
}

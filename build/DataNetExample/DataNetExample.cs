/*
 * The README's DataNet example: one button for each DataNet dialog (card, billing details, date
 * range). The caller's part of the dialogs is the "commonly used values" menu: DefaultMenu offers a
 * few values of the kind asked for and puts the one picked into the text box.
 * "mono DataNetExample.exe <Name>" opens one of them straight away.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DataNetCommon;
using Library;

namespace DataNetExample
{
    class FormExample : Form
    {
        FlowLayoutPanel panel = new FlowLayoutPanel();
        StateList states = new StateList();
        Packet billing = new Packet();

        FormExample()
        {
            Text = "DataNet example";
            StartPosition = FormStartPosition.Manual;
            Location = new System.Drawing.Point(0, 0);
            ClientSize = new System.Drawing.Size(480, 64);
            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
            Add("CreditCard", delegate { CreditCard(); });
            Add("Cardholder", delegate { Cardholder(); });
            Add("DateRange", delegate { DateRange(); });
        }

        /// <summary>
        /// The values a user of this program enters most, by the kind the dialog asks for.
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
            using (FormCreditCard f = new FormCreditCard(1F, 1, states, new ArrayList()))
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
            using (FormCardholder f = new FormCardholder(1F, 1, states))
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
            using (FormDateRange f = new FormDateRange(1F))
            {
                if (f.ShowDialog(this) == DialogResult.OK)
                    Text = f.TheDateFrom.ToString("d") + " - " + f.TheDateThru.ToString("d");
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
            FormExample f = new FormExample();
            if (args.Length > 0)
                f.Shown += delegate { ((Button)f.panel.Controls[args[0]]).PerformClick(); };
            Application.Run(f);
        }
    }
}

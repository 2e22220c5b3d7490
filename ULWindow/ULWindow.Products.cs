/*
 * Builds the product and option side of a universal life illustration window. ShowProduct scans
 * Profile records by company key, class UL, active dates, state and issue age into ProductList and
 * DropProduct. DrawProduct shows that list in the LedgerProduct grid, and FindProduct picks an
 * item again. ProductSetup copies the current Profile root into shared fields such as ProdIndex,
 * AgeStart and AgeStop, then enables riders, drop lists and presentation radios; ProductClear
 * resets them all. The per-age arrays DBA, DBO, MP and MW are padded outside AgeStart..AgeStop and
 * shown either as one value or as a MustView note. Graphs load through a service or a local object
 * and draw at 4:3, and presentations edit copies of the case packets that are imported back only
 * on OK.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;

using Library;


namespace ULWindow
{
    /// <summary>Universal life apps main window.</summary>
    public partial class ULWindow : Library.ProdWindow
    {

        /// <summary>
        /// Checks the first radio whose string Tag matches n, ignoring case. If n is empty or no
        /// enabled match is found, it falls back to RadioSelectFirst. Example: with tags "A" and
        /// "B" and n "b", the second radio is checked.
        /// </summary>
        private void RadioNameTagSet(ArrayList control, string n)
        {
            int k;
            int l;
            // Stays true unless a radio is actually checked, so every path that does not check a
            // radio ends in the fallback below.
            bool setdefault = true;
            l = control.Count;
            if (n.Length > 0)
            {
                for (k = 0; k < l; k++)
                {
                    RadioButton radiocontrol = (RadioButton)control[k];
                    if (radiocontrol.Tag is string && string.Compare((string)radiocontrol.Tag, n, true) == 0)
                    {
                        // A matching radio that is disabled ends the search with setdefault still
                        // true, so the fallback runs instead and later radios with the same tag
                        // are never tried.
                        if (!radiocontrol.IsEnabled) break;
                        radiocontrol.IsChecked = true;
                        setdefault = false;
                        break;
                    }
                }
            }
            if (setdefault) RadioSelectFirst(control);
        }

        // --- RadioNameTagGet --- //

        private string RadioNameTagGet(ArrayList control)
        {
            // Returns the Tag of the first checked radio. It returns an empty string when no radio
            // is checked or when that radio's Tag is not a string; later checked radios are
            // ignored.
            int k, l;
            string the_tag;
            the_tag = string.Empty;
            l = control.Count;
            for (k = 0; k < l; k++)
            {
                RadioButton radiocontrol = (RadioButton)control[k];
                if (radiocontrol.IsChecked == true)
                {
                    if (!(radiocontrol.Tag is string)) break;
                    the_tag = (string)radiocontrol.Tag;
                    break;
                }
            }
            return the_tag;
        }

        /// <summary>
        /// Limits a radio group to the tags in name. Radios whose string Tag matches an entry,
        /// ignoring case, are enabled; all others are disabled, and every radio is unchecked. The
        /// checked tag is read first and reapplied through RadioNameTagSet, so the choice survives
        /// when its radio stays enabled. Example: "T20" checked and name {"T10"} leaves only T10
        /// enabled, and the fallback selection runs.
        /// </summary>
        private void RadioNameTagList(ArrayList control, string[] name)
        {
            int j, k, l;
            string the_tag;
            // Must be read before the loop unchecks every radio; otherwise the prior choice would
            // always be lost.
            the_tag = RadioNameTagGet(control);
            l = control.Count;
            for (k = 0; k < l; k++)
            {
                RadioButton radiocontrol = (RadioButton)control[k];
                // Every radio is unchecked here, so at most the one chosen by RadioNameTagSet ends
                // up checked.
                radiocontrol.IsChecked = false;
                bool remove = true;
                // A radio without a string Tag can never match, so it is always disabled.
                if (radiocontrol.Tag is string)
                {
                    for (j = 0; j < name.Length; j++)
                    {
                        if (string.Compare((string)radiocontrol.Tag, name[j], true) == 0)
                        {
                            remove = false;
                            break;
                        }
                    }
                }
                if (remove)
                {
                    radiocontrol.IsEnabled = false;
                    radiocontrol.IsChecked = false;
                    continue;
                }
                radiocontrol.IsEnabled = true;
            }
            RadioNameTagSet(control, the_tag);
        }
        // --- Generic Radio Button Functions ------- //

        private bool IsItemInList(string[] list, string item)
        {
            // Case-insensitive linear search. An empty list returns false, and duplicates in list
            // make no difference.
            bool found = false;
            for (int k = 0; k < list.Length; k++)
            {
                if (string.Compare(item, list[k], true) == 0)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Builds a new list on every call, with RadioTRT10 first, for the generic radio helpers
        /// above.
        /// </summary>
        private ArrayList ControlProduct()
        {
            ArrayList C = new ArrayList();
            C.Add(RadioTRT10);
            C.Add(RadioTRT20);
            return C;
        }

        /// <summary>
        /// Builds a new list on every call in a fixed order; that order decides which radio comes
        /// first when the helpers fall back.
        /// </summary>
        private ArrayList ControlGraph()
        {
            ArrayList C = new ArrayList();
            C.Add(RadioGraphAccountValue);
            C.Add(RadioGraphDeathBenefit);
            C.Add(RadioGraphTotalPaid);
            C.Add(RadioGraphTotalIncome);
            return C;
        }

        /// <summary>
        /// Returns the live present_radio reference, not a copy, so it reflects the most recent
        /// PresentSetup or PresentClear.
        /// </summary>
        private ArrayList ControlPresent()
        {
            return present_radio;
        }


    // --- GraphInvoke() --- //

    private void GraphInvoke(string g, Graph the_graph)
        {
            // Loads data for graph key g into the_graph. DataOptGraph is reset on every call, so
            // options from an earlier graph do not carry over. Layout comes from the Init value
            // named "Layout" plus g; for example, g "AV" reads "LayoutAV". Theme is always 0.
            DoTrace.In();
            DoTrace.Tag("GraphInvoke()");

            DataOptGraph.Reset();
            DataOptGraph["Graph"] = g;
            DataOptGraph["Layout"] = Init.GetString("Layout" + g);
            DataOptGraph["Theme"] = 0;
            // The wait cursor is shown only for the load and is reset to null after either branch
            // returns.
            Cursor = System.Windows.Input.Cursors.Wait;

            // Service mode sends the case packets with the service URL, timeout, gate, key and
            // product index. Any other mode loads locally through the graph object named by
            // Profile's ObjGraph under RPath.
            if (p_mode == ProxyMode.Service)
            {
                ProdGraphLoad.Service(
                    this,
                    p_setup,
                    ServiceURL, ServiceTimeout, ServiceGate, ServiceKey,
                    ProdIndex,
                    DataPerson, DataIn, DataOut, DataOptGraph,
                    the_graph);
            }
            else
            {
                ProdGraphLoad.Invoke(
                    RPath,
                    Profile.GetString("ObjGraph"), Profile,
                    DataPerson, DataIn, DataOut, DataOptGraph,
                    the_graph);
            }

            Cursor = null;

            DoTrace.Out();
        }

        // --- GraphDispose() --- //

        private void GraphDispose()
        {
            DoTrace.In();
            DoTrace.Tag("GraphDispose()");

            // The old image is disposed before the reference is dropped, so its resources are
            // released at once. The null check makes repeated calls harmless.
            if (PictureGraph.Image != null)
            {
                PictureGraph.Image.Dispose();
                PictureGraph.Image = null;
            }

            DoTrace.Out();
        }

        // --- GraphDisplay() --- //

        private void GraphDisplay()
        {
            DoTrace.In();
            DoTrace.Tag("GraphDisplay()");

            // Draws TheGraph into PictureGraph at the largest 4:3 size that fits, and only when
            // the box is at least 400 by 300; smaller boxes keep the current picture. Example:
            // 900x450 gives width 450*4/3 = 600, so 600x450. A 400x600 box gives height 400*3/4 =
            // 300, so 400x300. Integer division drops fractions.
            int the_width  = PictureGraph.Width;
            int the_height = PictureGraph.Height;
            if (the_width >= 400 && the_height >= 300)
            {
                if (the_width > (the_height * 4) / 3)
                    the_width  = (the_height * 4) / 3;
                else
                    the_height = (the_width * 3) / 4;

                // The previous bitmap is released before the new one is assigned, so only one
                // image is held.
                GraphDispose();
                Cursor = System.Windows.Input.Cursors.Wait;
                PictureGraph.Image = TheGraph.Draw(the_width, the_height);
                Cursor = null;
            }

            DoTrace.Out();
        }


    // --- PresentClear() --- //

    private void PresentClear()
        {
            DoTrace.In();
            DoTrace.Tag("PresentClear()");

            // Removes the generated radios from the panel and replaces both shared lists with
            // empty ones. PushPresent's enabled state is left as it is.
            PanelPresent.Children.Clear();
            present_radio = new ArrayList();
            present_name = new string[0];

            DoTrace.Out();
        }

        // --- PresentSetup() --- //

        private void PresentSetup()
        {
            DoTrace.In();
            DoTrace.Tag("PresentSetup()");

            // Saved before the clear so the same presentation can be checked again at the end if
            // it is still listed.
            string the_tag = RadioNameTagGet(present_radio);
            PresentClear();

            int count;
            count = 0;
            // Every file in RPath matching UL_*.NETPresent is a candidate. Directory.GetFiles
            // returns full paths in no guaranteed order, and that order becomes the panel order.
            string[] file = Directory.GetFiles(RPath, "UL_*.NETPresent");
            foreach (string f in file)
            {
                // A file that fails to load is skipped by the empty catch, so one bad file never
                // stops the rest of the list.
                try
                {
                    ShowItem item;
                    item = new ShowItem(f);
                    bool skip;
                    skip = false;
                    // These filters are optional. A CompanyIndex or ProductIndex value in the
                    // file's custom data skips the file when ListContains rejects the current
                    // CompIndex or ProdIndex. A file with neither value is always kept.
                    if (item.custom.TestValue("CompanyIndex"))
                    {
                        if (!ListContains(item.custom.GetString("CompanyIndex"), CompIndex)) skip = true;
                    }
                    if (item.custom.TestValue("ProductIndex"))
                    {
                        if (!ListContains(item.custom.GetString("ProductIndex"), ProdIndex)) skip = true;
                    }
                    if (!skip)
                    {
                        RadioButton radio = new RadioButton();
                        // count rises only for kept files, so the names run RadioPresent1,
                        // RadioPresent2 and onward without gaps.
                        radio.Name = "RadioPresent" + (++count).ToString();
                        // The presentation name goes into Tag, which is what RadioNameTagGet and
                        // RadioNameTagSet match on.
                        radio.Tag = item.the_name;
                        TextBlock block = new TextBlock();
                        block.Text = item.the_title;
                        block.FontSize = 11;
                        radio.Content = block;
                        radio.Margin = new Thickness(8, 4, 8, 4);
                        radio.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 52, 120));
                        present_radio.Add(radio);
                        PanelPresent.Children.Add(radio);
                    }
                }
                catch
                {
                }
            }
            int n;
            n = present_radio.Count;
            if (n > 0)
            {
                // present_name copies the tags in panel order and stays empty when nothing
                // qualifies; in that case PushPresent is disabled.
                present_name = new string[n];
                for (int k = 0; k < n; k++)
                {
                    present_name[k] = (string)((RadioButton)present_radio[k]).Tag;
                }
                PushPresent.IsEnabled = true;
            }
            else
            {
                PushPresent.IsEnabled = false;
            }

            // Restores the earlier choice. If that tag is gone or was empty, the fallback
            // selection is used.
            RadioNameTagSet(present_radio, the_tag);

            DoTrace.Out();
        }

        // --- PresentInvoke() --- //

        private void PresentInvoke(string n)
        {
            DoTrace.In();
            DoTrace.Tag("PresentInvoke()");

            // Opens presentation n in a FormShow dialog. Each case packet is written to markup and
            // read into a new Packet, so the dialog works on separate objects. On OK, DataProduct,
            // DataPerson and DataIn are rebuilt from the dialog's packets. On any other result the
            // window's case data is left unchanged.
            System.Xml.XmlElement lang;
            lang = GetLangElement();

            FormShow form = new FormShow();
            // The language settings are applied to the form only when a language element is
            // available.
            if (lang != null) LangManager.PullControl(lang, form);
            form.RPath = RPath;
            form.Init.Parent = Init;

            Packet igmp_product = new Packet();
            // The markup is wrapped in a Packet element and read back with Packet as its root
            // name.
            igmp_product.MarkupIn("<Packet>" + DataProduct.MarkupOut(false) + "</Packet>", "Packet");

            Packet igmp_person = new Packet();
            igmp_person.MarkupIn("<Packet>" + DataPerson.MarkupOut(false) + "</Packet>", "Packet");

            // Runs before DataIn is serialized, so whatever PullDataIn updates is part of the copy
            // sent to the dialog.
            PullDataIn(true);
            Packet igmp_in = new Packet();
            igmp_in.MarkupIn("<Packet>" + DataIn.MarkupOut(false) + "</Packet>", "Packet");

            Packet packet = new Packet();
            packet["DataProduct"] = igmp_product;
            packet["DataPerson"]  = igmp_person;
            packet["DataIn"] = igmp_in;
            form.DataBank = packet;
            // The path is RPath + n + ".NETPresent", joined by plain concatenation, so RPath must
            // end with a separator. Example: n "UL_A" opens RPath + "UL_A.NETPresent".
            form.TheShow.FileIn(RPath + n + ".NETPresent");

            if (form.DoShow() == System.Windows.Forms.DialogResult.OK)
            {
                // Each packet is reset before its import, so the result comes only from what the
                // dialog returned.
                DataProduct.Reset();
                DataProduct.Import(form.DataBank.GetPacket("DataProduct"));
                DataPerson.Reset();
                DataPerson.Import(form.DataBank.GetPacket("DataPerson"));
                DataIn.Reset();
                DataIn.Import(form.DataBank.GetPacket("DataIn"));
                // After the import, PushAll, NoGuide and DoGuide run in this order to refresh the
                // window from the new data.
                PushAll();
                NoGuide();
                DoGuide();
            }

            DoTrace.Out();
        }

    private void ShowArrayDB()
        {
            // Pads the 120-entry DBA amount and DBO option arrays outside AgeStart..AgeStop-1 with
            // the nearest edge entry. It then shows one amount and option when all 120 pairs
            // agree, or the MustView text with the inputs disabled when they vary. Example:
            // AgeStart 45 and AgeStop 100 copy entry 45 into 0..44 and entry 99 into 100..119.
            int k;
            for (k = 0; k < AgeStart; k++)
            {
                DBA[k] = DBA[AgeStart];
                DBO[k] = DBO[AgeStart];
            }
            for (k = AgeStop; k < 120; k++)
            {
                DBA[k] = DBA[AgeStop - 1];
                DBO[k] = DBO[AgeStop - 1];
            }
            bool multiple;
            multiple = false;
            decimal the_amount;
            int    the_option;
            the_amount = DBA[0];
            the_option = DBO[0];
            // Padding comes first so that the comparison covers all ages the same way. Any
            // difference in amount or option marks the case as multiple.
            for (k = 0; k < 120; k++)
            {
                if (the_amount != DBA[k] || the_option != DBO[k])
                {
                    multiple = true;
                    break;
                }
            }
            if (multiple)
            {
                // When values vary, both option radios are unchecked and disabled, and the amount
                // box shows MustView in place of a number.
                TextDBAmount.Text = ((StringTable)lang_table)["MustView"];
                TextDBAmount.IsEnabled = false;
                RadioDBO1.IsChecked = false;
                RadioDBO2.IsChecked = false;
                RadioDBO1.IsEnabled = false;
                RadioDBO2.IsEnabled = false;
            }
            else
            {
                TextDBAmount.IsEnabled = true;
                TextDBAmount.Text = TextForm.SetDollar(the_amount, 0);
                RadioDBO1.IsEnabled = true;
                RadioDBO2.IsEnabled = true;
                // Option 1 checks RadioDBO1. Any other value, including 0, checks RadioDBO2.
                switch (the_option)
                {
                    case 1:
                        RadioDBO1.IsChecked = true;
                        break;
                    default:
                        RadioDBO2.IsChecked = true;
                        break;
                }
            }
            string the_text;
            // The caption always uses the AgeStart amount, even when the values vary, in place of
            // $Amount in the CustomEndow text.
            the_text = TextForm.SetDollar(DBA[AgeStart], 0);
            string the_caption;
            the_caption = ((StringTable)lang_table)["CustomEndow"];
            the_caption = the_caption.Replace("$Amount", the_text);
            RadioCustomEndow.Content = the_caption;
        }

        /// <summary>
        /// Only formats the amount with two decimals; nothing is stored.
        /// </summary>
        private void ShowItem1035(decimal amount)
        {
            Text1035.Text = TextForm.SetDollar(amount, 2);
        }

    /// <summary>
    /// Shows the amount with two decimals in TextPremium and puts the same text in place of
    /// $Premium in the FindAsGuideline block for BlockFindMaxSingle.
    /// </summary>
    private void ShowItemPremium(decimal amount)
        {
            string the_text;
            the_text = TextForm.SetDollar(amount, 2);
            TextPremium.Text = the_text;
            string the_block;
            the_block = ((StringTable)lang_table)["FindAsGuideline"];
            the_block = the_block.Replace("$Premium", the_text);
            BlockFindMaxSingle.Text = the_block;
        }

    /// <summary>
    /// Applies the same padding and uniformity check as ShowArrayDB to MP. The guards skip padding
    /// when AgeStart is 0 or AgeStop is 120. The AgeStart value then fills $Premium in the minimum,
    /// target and guideline captions, even when MP varies.
    /// </summary>
    private void ShowArrayMP()
        {
            if (AgeStart > 0)
            {
                for (int a = 0; a < AgeStart; a++) MP[a] = MP[AgeStart];
            }
            if (AgeStop < 120)
            {
                for (int a = AgeStop; a < 120; a++) MP[a] = MP[AgeStop - 1];
            }
            bool multiple;
            multiple = false;
            decimal the_amount;
            the_amount = MP[0];
            for (int a = 0; a < 120; a++)
            {
                if (the_amount != MP[a])
                {
                    multiple = true;
                    break;
                }
            }
            if (multiple)
            {
                // Varying premiums show the MustView text and disable the single amount box.
                TextPremModal.Text = ((StringTable)lang_table)["MustView"];
                TextPremModal.IsEnabled = false;
            }
            else
            {
                TextPremModal.IsEnabled = true;
                TextPremModal.Text = TextForm.SetDollar(the_amount, 2);
            }
            string the_text;
            string the_block;
            // All three captions share one formatted value, taken after padding, from the entry at
            // AgeStart.
            the_text = TextForm.SetDollar(MP[AgeStart], 2);
            the_block = ((StringTable)lang_table)["FindAsMinimum"];
            the_block = the_block.Replace("$Premium", the_text);
            BlockFindMin.Text = the_block;
            the_block = ((StringTable)lang_table)["FindAsTarget"];
            the_block = the_block.Replace("$Premium", the_text);
            BlockFindTarget.Text = the_block;
            the_block = ((StringTable)lang_table)["FindAsGuideline"];
            the_block = the_block.Replace("$Premium", the_text);
            BlockFindMaxLevel.Text = the_block;
        }

    private void ShowArrayMW()
        {
            // Pads MW as MP is padded but without range guards. Loops over empty ranges do
            // nothing, so AgeStart 0 or AgeStop 120 give the same result.
            int a;
            for (a = 0; a < AgeStart; a++) MW[a] = MW[AgeStart];
            for (a = AgeStop; a < 120; a++) MW[a] = MW[AgeStop - 1];
            bool multiple;
            multiple = false;
            decimal the_amount;
            the_amount = MW[0];
            for (a = 0; a < 120; a++)
            {
                if (the_amount != MW[a])
                {
                    multiple = true;
                    break;
                }
            }
            // Varying amounts disable the box and show MustView; otherwise the shared value is
            // shown with two decimals.
            if (multiple)
            {
                TextWithModal.Text = ((StringTable)lang_table)["MustView"];
                TextWithModal.IsEnabled = false;
            }
            else
            {
                TextWithModal.IsEnabled = true;
                TextWithModal.Text = TextForm.SetDollar(the_amount, 2);
            }
        }


    // --- EventNewCompany() --- //

    private void EventNewCompany()
        {
            // A company change first clears company state through NoCompany and then rebuilds the
            // product list. Age and state changes only rebuild.
            DoTrace.In();
            DoTrace.Tag("EventNewCompany()");

            NoCompany();
            ShowProduct();

            DoTrace.Out();
        }

        // --- EventNewAge() --- //

        private void EventNewAge()
        {
            DoTrace.In();
            DoTrace.Tag("EventNewAge()");

            ShowProduct();

            DoTrace.Out();
        }

        // --- EventNewState() --- //

        private void EventNewState()
        {
            DoTrace.In();
            DoTrace.Tag("EventNewState()");

            ShowProduct();

            DoTrace.Out();
        }

        // --- ShowProduct() --- //

        private bool FilterByList(string[] f_list)
        {
            // Drops every Profile record under the current root whose Index is not in f_list,
            // ignoring case. It returns true when at least one record stays. The record names are
            // fetched before the loop, so dropping does not disturb the iteration. An empty f_list
            // drops every record and returns false.
            bool found;
            found = false;

            string[] record = Profile.ListRecord(string.Empty);
            for (int k = 0; k < record.Length; k++)
            {
                string p_index;
                p_index = Profile.GetString(record[k] + ".Index");

                // check for this index in the filter
                bool equ;
                equ = false;
                foreach (string f in f_list)
                {
                    if (string.Compare(f, p_index, true) == 0)
                    {
                            equ = true;
                            break;
                    }
                }

                // found or delete
                if (equ)
                {
                    found = true;
                }
                else
                {
                    Profile.DropRecord(record[k]);
                }
            }
            return found;
        }

    private void ShowProduct()
        {
            // Rebuilds the product list for the current company key, state and age. It then
            // selects the previously chosen product by index, or the first item if that product is
            // gone.
            DoTrace.In();
            DoTrace.Tag("ShowProduct()");

            int k, l;
            string old_index;
            old_index = string.Empty;
            // Saved before the list is cleared so FindProduct can select the same product again.
            if (DropProduct.SelectedItem != null)
            {
                old_index = ((Library.ProductItem)DropProduct.SelectedItem).ProdIndex;
            }
            DropProduct.Items.Clear();
            DropProduct.IsEnabled = false;
            // ProductList holds every in-date product of the company with class UL, valid or not,
            // for the ledger; DropProduct gets only the valid ones. An empty CompanyKey skips the
            // scan and leaves both lists empty, so FindProduct clears the product.
            ProductList.Clear();

            // --- Scan Available Products -------- //

            if (CompanyKey.Length > 0)
            {
                DateTime today;
                today = System.DateTime.Today;

                string old_root;
                // The root is emptied so ListRecord returns top-level records. Each record then
                // becomes the root in turn, so its keys can be read by short names, and the saved
                // root is restored after the loop.
                old_root = Profile.Root;
                Profile.Root = string.Empty;
                string[] record = Profile.ListRecord(string.Empty);
                int max = record.Length;
                for (k = 0; k < max; k++)
                {
                    Profile.Root = record[k];

                    // filter by company
                    string the_comp;
                    the_comp = Profile.GetString("Company");
                    // A CompanyKey of "Enable", in any case, accepts every company.
                    if (string.Compare(CompanyKey, the_comp, true) == 0
                        || string.Compare(CompanyKey, "Enable", true) == 0)
                    {
                        // filter by class
                        string the_class;
                        the_class = Profile.GetString("Class");
                        // Class must be exactly UL; unlike the other tests here, this compare is
                        // case-sensitive.
                        if (the_class == "UL")
                        {
                            string the_type;
                            the_type = Profile.GetString("Type");

                            // filter by status
                            bool inactive;
                            inactive = false;
                            // Home office skips this date check and the state check below.
                            // Otherwise a product is active only when DateOn is a date on or
                            // before today and DateOff is missing, not a date, or after today.
                            // Example: DateOn a year back with no DateOff is active; a missing
                            // DateOn is inactive.
                            if (!HomeOffice)
                            {
                                object date_on, date_off;
                                date_on  = Profile.GetData("DateOn");
                                date_off = Profile.GetData("DateOff");
                                if (date_on is System.DateTime && today >= (System.DateTime)date_on)
                                {
                                    if (date_off is System.DateTime && today >= (System.DateTime)date_off)
                                    {
                                        inactive = true;
                                    }
                                }
                                else
                                {
                                    inactive = true;
                                }

                            }
                            if (!inactive)
                            {
                                // set the name
                                string the_name;
                                the_name = Profile.GetString("Name");

                                // set the index
                                string the_index;
                                the_index = Profile.GetString("Index");

                                // check state
                                bool fail_state;
                                fail_state = false;
                                // A zero under State() for the current state code marks the
                                // product as failing the state check.
                                if (!HomeOffice && Profile.GetInt32("State()." + TheState.StateCode) == 0)
                                {
                                    fail_state = true;
                                }

                                // check age limits
                                bool fail_age;
                                fail_age = false;
                                int age;
                                int a_mode;
                                // Age().Mode 1 uses TheAge.AgeNearest; any other value, including
                                // a missing one read as 0, uses TheAge.AgeLast.
                                a_mode = Profile.GetInt32("Age().Mode");
                                if (a_mode == 1)
                                    age = TheAge.AgeNearest;
                                else
                                    age = TheAge.AgeLast;
                                // Both bounds are inclusive. With IssueMin 18 and IssueMax 80,
                                // ages 18 and 80 pass and 17 fails.
                                if (age < Profile.GetInt32("Age().IssueMin") || age > Profile.GetInt32("Age().IssueMax"))
                                {
                                    fail_age = true;
                                }

                                // Add to list
                                ProductDraw item;
                                // Failing products still go into ProductList so the ledger can
                                // list them disabled. Only items whose IsValid holds reach the
                                // drop list.
                                item = new ProductDraw(the_index, fail_age, fail_state);
                                ProductList.Add(item);
                                if (item.IsValid)
                                {
                                    DropProduct.IsEnabled = true;
                                    // The drop list is enabled by the first valid item, so it
                                    // stays disabled when none qualify.
                                    DropProduct.Items.Add(new ProductItem(the_name, the_index));
                                }
                            }
                        }
                    }
                }
                Profile.Root = old_root;
            }

            // DrawProduct reads ProductList, so it must run after the scan. FindProduct then
            // selects from the refilled drop list.
            DrawProduct();
            FindProduct(old_index);

            DoTrace.Out();
        }

    // --- DrawProduct() --- //

    private void DrawProduct()
        {
            DoTrace.In();
            DoTrace.Tag("DrawProduct()");

            int the_row;
            int count;
            int k;

            // Lays out the summary grid: a title in row 1, headings in rows 3 and 4, and one row
            // per ProductList item from row 5. Fonts scale the control's font by GetFontScale
            // times 3.0, 1.5 and 2.0. Suspend and Resume bracket all the edits.
            float the_font = GetFontScale();
            LedgerProduct.Reset();
            LedgerProduct.Suspend();
            LedgerProduct.FontName = ((System.Windows.Forms.Control)LedgerProduct).Font.Name;
            // Example: an 8 point control font at scale 1.0 gives 24 for the title; the int cast
            // drops any fraction.
            LedgerProduct.FontSize = (int)(((System.Windows.Forms.Control)LedgerProduct).Font.Size * the_font * 3.0f);
            LedgerProduct.FontBold = false;

            LedgerProduct.CellAlignX = 1;
            LedgerProduct[1, 1] = ((StringTable)lang_table)["LedgerProductSummary"];
            LedgerProduct.SetSpan(1, 1, 5, 1);

            LedgerProduct.FontName = ((System.Windows.Forms.Control)LedgerProduct).Font.Name;
            LedgerProduct.FontSize = (int)(((System.Windows.Forms.Control)LedgerProduct).Font.Size * the_font * 1.5f);
            LedgerProduct.FontBold = true;
            LedgerProduct.CellAlignX = 0;
            LedgerProduct[1, 4] = ((StringTable)lang_table)["LedgerProductName"];
            LedgerProduct.CellAlignX = 1;
            LedgerProduct[2, 4] = ((StringTable)lang_table)["LedgerProductAge"];
            LedgerProduct[3, 3] = ((StringTable)lang_table)["LedgerProductState"];
            LedgerProduct[3, 4] = TheState.StateName;
            LedgerProduct[4, 3] = ((StringTable)lang_table)["LedgerProductGuaranteed"];
            LedgerProduct[4, 4] = ((StringTable)lang_table)["LedgerProductRate"];
            LedgerProduct[5, 3] = ((StringTable)lang_table)["LedgerProductIllustrated"];
            LedgerProduct[5, 4] = ((StringTable)lang_table)["LedgerProductRate"];
            LedgerProduct.YSize(1, LedgerProduct.YAuto(1));
            // Row 2 holds no text; its height is set to the current heading font size.
            LedgerProduct.YSize(2, LedgerProduct.FontSize);
            LedgerProduct.YSize(3, LedgerProduct.YAuto(3));
            LedgerProduct.YSize(4, LedgerProduct.YAuto(4));
            LedgerProduct.HeadingSize = 4;
            LedgerProduct.FontName = ((System.Windows.Forms.Control)LedgerProduct).Font.Name;
            // This size applies to the product rows that follow.
            LedgerProduct.FontSize = (int)(((System.Windows.Forms.Control)LedgerProduct).Font.Size * the_font * 2.0f);
            LedgerProduct.FontBold = false;

            // DrawProduct changes Profile.Root for each product, so the caller's root is saved
            // here and restored at the end.
            string old_root;
            old_root = Profile.Root;
            count = ProductList.Count;
            for (k = 0; k < count; k++)
            {
                ProductDraw item;
                item = (ProductDraw)ProductList[k];
                // The root is switched to Product(index) so each product's values can be read by
                // short names.
                Profile.Root = "Product(" + item.ProdIndex + ")";
                // Rows follow HeadingSize: k 0 goes to row 5 and k 2 to row 7.
                the_row = LedgerProduct.HeadingSize + k + 1;
                LedgerProduct.CellAlignX = 0;
                LedgerProduct[1, the_row] = Profile.GetString("Name");
                LedgerProduct.CellAlignX = 1;
                int age_min;
                int age_max;
                age_min = Profile.GetInt32("Age().IssueMin");
                age_max = Profile.GetInt32("Age().IssueMax");
                LedgerProduct[2, the_row] = TextForm.SetInteger(age_min) + " - " + TextForm.SetInteger(age_max);
                if (item.FailState)
                {
                    LedgerProduct[3, the_row] = ((StringTable)lang_table)["LedgerProductNo"];
                }
                else
                {
                    LedgerProduct[3, the_row] = ((StringTable)lang_table)["LedgerProductYes"];
                }
                LedgerProduct.CellAlignX = 2;
                // Both rates are formatted as percentages with two decimals, one from
                // InterestRate(Guaranteed) and one from InterestRate(Illustrated).
                LedgerProduct[4, the_row] = TextForm.SetPercent(Profile.GetDecimal("InterestRate(Guaranteed).Rate"), 2);
                LedgerProduct[5, the_row] = TextForm.SetPercent(Profile.GetDecimal("InterestRate(Illustrated).Rate"), 2);
                LedgerProduct.YSize(the_row, LedgerProduct.YAuto(the_row));
                // Invalid products stay listed, but all five of their cells are disabled.
                if (!item.IsValid)
                {
                    LedgerProduct.SetEnable(1, the_row, false);
                    LedgerProduct.SetEnable(2, the_row, false);
                    LedgerProduct.SetEnable(3, the_row, false);
                    LedgerProduct.SetEnable(4, the_row, false);
                    LedgerProduct.SetEnable(5, the_row, false);
                }
            }

            // Column widths scale with the font factor. At 1.25 the name column is 250 and each
            // other column is 100.
            LedgerProduct.XSize(1, (int)(200.0f * the_font));
            LedgerProduct.XSize(2, (int)(80.0f * the_font));
            LedgerProduct.XSize(3, (int)(80.0f * the_font));
            LedgerProduct.XSize(4, (int)(80.0f * the_font));
            LedgerProduct.XSize(5, (int)(80.0f * the_font));
            LedgerProduct.Resume();
            Profile.Root = old_root;

            DoTrace.Out();
        }


    // --- FindProduct() ---- //

    private void FindProduct(string p_index)
        {
            DoTrace.In();
            DoTrace.Tag("FindProduct()");

            int count;
            // Selects the item whose IsEqual matches p_index. When p_index is empty or not found,
            // it selects the first item instead. When the list is empty, the Profile root is
            // cleared and ProductClear resets all product state.
            count = DropProduct.Items.Count;
            if (count > 0)
            {
                int find;
                find = -1;
                if (p_index.Length == 0)
                {
                    find = 0;
                }
                else
                {
                    for (int j = 0; j < count; j++)
                    {
                        if (((ProductItem)DropProduct.Items[j]).IsEqual(p_index))
                        {
                            find = j;
                            break;
                        }
                    }
                    if (find == -1)
                    {
                        find = 0;
                    }
                }
                DropProduct.SelectedIndex = find;
            }
            else
            {
                Profile.Root = string.Empty;
                ProductClear();
            }

            DoTrace.Out();
        }

        // --- ProductClear() --- //

        private void ProductClear()
        {
            DoTrace.In();
            DoTrace.Tag("ProductClear()");

            // Resets every product field. AgeStart goes back to TheAge.AgeLast and AgeStop to 120,
            // so padding the per-age arrays later covers the widest range.
            CompIndex = string.Empty;
            CompName = string.Empty;
            ProdIndex = string.Empty;
            ProdName = string.Empty;
            ProdCaption = string.Empty;
            ProdClass = string.Empty;
            ProdType = string.Empty;
            ProdApp= string.Empty;
            AgeStart = TheAge.AgeLast;
            AgeStop = 120;

            // All six riders are cleared, erasing their texts and disabling their boxes.
            ClearRiderW();
            ClearRiderDBR();
            ClearRiderADB();
            ClearRiderCR();
            ClearRiderTR();
            ClearRiderAIR();
            // lock_guide goes up before the drop lists change and back down after, so it returns
            // to its prior value and nested brackets stay balanced.
            lock_guide++;
            DropModePrem.Items.Clear();
            DropModeWith.Items.Clear();
            DropClass.Items.Clear();
            DropTable.Items.Clear();
            lock_guide--;
            // Ends with the same sequence as ProductSetup: presentations, caption, logo, then
            // NoProduct.
            PresentClear();
            SetCaption();
            SetLogo();
            NoProduct();

            DoTrace.Out();
        }

        // --- ProductSetup() --- //

        private void ProductSetup()
        {
            DoTrace.In();
            DoTrace.Tag("ProductSetup()");

            // Reads the product fields from the current Profile root, so the root must already
            // point at the chosen product. AgeStart follows the product's age mode, as in
            // ShowProduct. AgeStop comes from Age().Expire and bounds the per-age arrays.
            CompIndex = Profile.GetString("Company");
            CompName = Profile.GetString("Company().Name");
            ProdIndex = Profile.GetString("Index");
            ProdName = Profile.GetString("Name");
            ProdCaption = Profile.GetString("Caption");
            ProdClass = Profile.GetString("Class");
            ProdType = Profile.GetString("Type");
            ProdApp = Profile.GetString("FileApp");
            int a_mode;
            a_mode = Profile.GetInt32("Age().Mode");
            if (a_mode == 1)
                AgeStart = TheAge.AgeNearest;
            else
                AgeStart = TheAge.AgeLast;
            AgeStop = Profile.GetInt32("Age().Expire");

            // Riders are set up after AgeStart is known because each one compares AgeStart with
            // its issue ages.
            SetupRiderW();
            SetupRiderDBR();
            SetupRiderADB();
            SetupRiderCR();
            SetupRiderTR();
            SetupRiderAIR();
            lock_guide++;
            // The drop lists are filled under the same lock_guide bracket as in ProductClear;
            // DropFillClass also receives AgeStart.
            DropFillModePrem(DropModePrem, Profile, "Mode(Prem).");
            DropFillModeWith(DropModeWith, Profile, "Mode(With).");
            DropFillClass(DropClass, Profile, AgeStart);
            DropFillTable(DropTable, Profile);
            lock_guide--;
            // Must run after CompIndex and ProdIndex are set, since the presentation file filters
            // compare against them.
            PresentSetup();
            SetCaption();
            SetLogo();
            NoProduct();

            DoTrace.Out();
        }


    // --- CloseRider<xxx>() --- //

    private void CloseRiderW()
        {
            // The age text is dimmed and the box unchecked before ResolveHasW runs, so it sees the
            // rider off. The box is disabled last.
            BlockWAge.Opacity = 0.25;
            CheckW.IsChecked = false;
            ResolveHasW();
            CheckW.IsEnabled = false;
        }

        /// <summary>
        /// Same steps as CloseRiderW, applied to the DBR controls.
        /// </summary>
        private void CloseRiderDBR()
        {
            BlockDBRAge.Opacity = 0.25;
            CheckDBR.IsChecked = false;
            ResolveHasDBR();
            CheckDBR.IsEnabled = false;
        }

        /// <summary>
        /// Same steps as CloseRiderW for ADB; BlockADBAmount keeps its opacity.
        /// </summary>
        private void CloseRiderADB()
        {
            BlockADBAge.Opacity = 0.25;
            CheckADB.IsChecked = false;
            ResolveHasADB();
            CheckADB.IsEnabled = false;
        }

        /// <summary>
        /// Like CloseRiderW, but the child age text is dimmed as well.
        /// </summary>
        private void CloseRiderCR()
        {
            BlockCRAge.Opacity = 0.25;
            BlockCRChildAge.Opacity = 0.25;
            CheckCR.IsChecked = false;
            ResolveHasCR();
            CheckCR.IsEnabled = false;
        }

        /// <summary>
        /// TR has no age text to dim; only the check box is unchecked, resolved and disabled.
        /// </summary>
        private void CloseRiderTR()
        {
            CheckTR.IsChecked = false;
            ResolveHasTR();
            CheckTR.IsEnabled = false;
        }

        /// <summary>
        /// Same as CloseRiderTR, applied to the AIR box.
        /// </summary>
        private void CloseRiderAIR()
        {
            CheckAIR.IsChecked = false;
            ResolveHasAIR();
            CheckAIR.IsEnabled = false;
        }

    // -- ClearRider<xxx>() -- //

    private void ClearRiderW()
        {
            // A clear differs from a close by also erasing the text; it is used when the rider is
            // absent or not allowed.
            BlockWAge.Text = string.Empty;
            CloseRiderW();
        }

        private void ClearRiderDBR()
        {
            BlockDBRAge.Text = string.Empty;
            CloseRiderDBR();
        }

        private void ClearRiderADB()
        {
            // Both the age text and the amount text are erased before the close.
            BlockADBAge.Text = string.Empty;
            BlockADBAmount.Text = string.Empty;
            CloseRiderADB();
        }

        private void ClearRiderCR()
        {
            // All five CR texts are erased before the close dims the two age texts.
            BlockCRAge.Text = string.Empty;
            BlockCRChildAge.Text = string.Empty;
            BlockCRUnits.Text = string.Empty;
            BlockCRAmount.Text = string.Empty;
            BlockCRYears.Text = string.Empty;
            CloseRiderCR();
        }

        private void ClearRiderTR()
        {
            // The T10 and T20 radios are disabled, unchecked, blanked and dimmed before the shared
            // close steps.
            RadioTRT10.IsEnabled = false;
            RadioTRT10.IsChecked = false;
            BlockTRT10.Text = string.Empty;
            BlockTRT10.Opacity = 0.25;
            RadioTRT20.IsEnabled = false;
            RadioTRT20.IsChecked = false;
            BlockTRT20.Text = string.Empty;
            BlockTRT20.Opacity = 0.25;
            CloseRiderTR();
        }

        private void ClearRiderAIR()
        {
            // Only the maximum text is erased; the close resets the check box.
            BlockAIRMax.Text = string.Empty;
            CloseRiderAIR();
        }

    // --- SetupRider<xxx>() --- //

    private void SetupRiderW()
        {
            // Enabled only when the product has a W() section and the state code is not MO, in any
            // case. The range text is filled even when AgeStart falls outside it. Example:
            // IssueMin 18, IssueMax 60 and AgeStart 65 show "18" and "60" and then call
            // CloseRiderW.
            bool enable;
            enable = false;
            if (Profile.Exists("W().Root"))
            {
                enable = true;
                if (string.Compare(TheState.StateCode, "MO", true) == 0)
                {
                    enable = false;
                }
            }
            if (enable)
            {
                // -- setup
                int min;
                int max;
                string text;
                min = Profile.GetInt32("W().IssueMin");
                max = Profile.GetInt32("W().IssueMax");
                text = ((StringTable)lang_table)["InsuredAgeRange"];
                text = text.Replace("$Min", min.ToString());
                text = text.Replace("$Max", max.ToString());
                BlockWAge.Text = text;

                // Both bounds are inclusive. Closing keeps the range text but dims it and returns
                // early.
                if (AgeStart < min || AgeStart > max)
                {
                    CloseRiderW();
                    return;
                }

                BlockWAge.Opacity = 1.0;
                CheckW.IsEnabled = true;
            }
            else
            {
                // -- clear
                ClearRiderW();
            }
        }

        private void SetupRiderDBR()
        {
            // Like SetupRiderW, but the state rule comes from the product. When DBR().State()
            // exists, a zero for the current state code disables the rider; without that section
            // every state is allowed.
            bool enable;
            enable = false;
            if (Profile.Exists("DBR().Root"))
            {
                enable = true;
                if (Profile.Exists("DBR().State().Root"))
                {
                    int is_avail;
                    is_avail = Profile.GetInt32("DBR().State()." + TheState.StateCode);
                    if (is_avail == 0)
                        enable = false;
                }
            }
            if (enable)
            {
                // -- setup
                int min;
                int max;
                string text;
                min = Profile.GetInt32("DBR().IssueMin");
                max = Profile.GetInt32("DBR().IssueMax");
                text = ((StringTable)lang_table)["InsuredAgeRange"];
                text = text.Replace("$Min", min.ToString());
                text = text.Replace("$Max", max.ToString());
                BlockDBRAge.Text = text;

                // An out-of-range AgeStart closes the rider but leaves its range text visible and
                // dimmed.
                if (AgeStart < min || AgeStart > max)
                {
                    CloseRiderDBR();
                    return;
                }

                BlockDBRAge.Opacity = 1.0;
                CheckDBR.IsEnabled = true;
            }
            else
            {
                // -- clear
                ClearRiderDBR();
            }
        }

        private void SetupRiderADB()
        {
            // Same gating as DBR, with an added amount range text.
            bool enable;
            enable = false;
            if (Profile.Exists("ADB().Root"))
            {
                enable = true;
                if (Profile.Exists("ADB().State().Root"))
                {
                    int is_avail;
                    is_avail = Profile.GetInt32("ADB().State()." + TheState.StateCode);
                    if (is_avail == 0)
                        enable = false;
                }
            }
            if (enable)
            {
                // -- setup
                int min;
                int max;
                string text;
                min = Profile.GetInt32("ADB().IssueMin");
                max = Profile.GetInt32("ADB().IssueMax");
                text = ((StringTable)lang_table)["InsuredAgeRange"];
                text = text.Replace("$Min", min.ToString());
                text = text.Replace("$Max", max.ToString());
                BlockADBAge.Text = text;
                decimal min_amount;
                decimal max_amount;
                // The amounts are read as Int32 and converted to decimal, so only whole values
                // reach the text; they are formatted with no decimals.
                min_amount = (decimal)Profile.GetInt32("ADB().MinAmount");
                max_amount = (decimal)Profile.GetInt32("ADB().MaxAmount");
                text = ((StringTable)lang_table)["RiderADBAmount"];
                text = text.Replace("$Min", TextForm.SetDollar(min_amount, 0));
                text = text.Replace("$Max", TextForm.SetDollar(max_amount, 0));
                BlockADBAmount.Text = text;

                // When the age check closes the rider, the amount text stays filled and undimmed.
                if (AgeStart < min || AgeStart > max)
                {
                    CloseRiderADB();
                    return;
                }

                BlockADBAge.Opacity = 1.0;
                CheckADB.IsEnabled = true;
            }
            else
            {
                // -- clear
                ClearRiderADB();
            }
        }

        private void SetupRiderCR()
        {
            // Same gating as DBR. It fills the insured age, child age, unit range, unit amount and
            // expiry texts.
            bool enable;
            enable = false;
            if (Profile.Exists("CR().Root"))
            {
                enable = true;
                if (Profile.Exists("CR().State().Root"))
                {
                    int is_avail;
                    is_avail = Profile.GetInt32("CR().State()." + TheState.StateCode);
                    if (is_avail == 0)
                        enable = false;
                }
            }
            if (enable)
            {
                // -- setup
                int min;
                int max;
                string text;
                min = Profile.GetInt32("CR().IssueMin");
                max = Profile.GetInt32("CR().IssueMax");
                text = ((StringTable)lang_table)["InsuredAgeRange"];
                text = text.Replace("$Min", min.ToString());
                text = text.Replace("$Max", max.ToString());
                BlockCRAge.Text = text;
                int min_child;
                int max_child;
                min_child = Profile.GetInt32("CR().Age().IssueMin");
                max_child = Profile.GetInt32("CR().Age().IssueMax");
                text = ((StringTable)lang_table)["ChildAgeRange"];
                text = text.Replace("$Min", min_child.ToString());
                text = text.Replace("$Max", max_child.ToString());
                BlockCRChildAge.Text = text;
                int min_child_unit;
                int max_child_unit;
                min_child_unit = Profile.GetInt32("CR().MinUnits");
                max_child_unit = Profile.GetInt32("CR().MaxUnits");
                text = ((StringTable)lang_table)["RiderCRUnits"];
                text = text.Replace("$Min", min_child_unit.ToString());
                text = text.Replace("$Max", max_child_unit.ToString());
                BlockCRUnits.Text = text;
                decimal child_unit_amount;
                child_unit_amount = Profile.GetDecimal("CR().UnitAmount");
                text = ((StringTable)lang_table)["RiderCRAmount"];
                text = text.Replace("$Amount", TextForm.SetDollar(child_unit_amount, 0));
                BlockCRAmount.Text = text;
                int exp;
                int exp_child;
                exp = Profile.GetInt32("CR().Expire");
                // CR().Expire fills $ExpInsured and CR().Age().Expire fills $ExpChild in the same
                // text.
                exp_child = Profile.GetInt32("CR().Age().Expire");
                text = ((StringTable)lang_table)["RiderCRYears"];
                text = text.Replace("$ExpInsured", exp.ToString());
                text = text.Replace("$ExpChild", exp_child.ToString());
                BlockCRYears.Text = text;

                // Only the insured's AgeStart is tested; the child age range is shown but not
                // checked here.
                if (AgeStart < min || AgeStart > max)
                {
                    CloseRiderCR();
                    return;
                }

                // Both age texts are brought back to full opacity together, matching CloseRiderCR,
                // which dims both.
                BlockCRAge.Opacity = 1.0;
                BlockCRChildAge.Opacity = 1.0;
                CheckCR.IsEnabled = true;
            }
            else
            {
                // -- clear
                ClearRiderCR();
            }
        }

    }
}

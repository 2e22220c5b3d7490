/*
 * A WPF dialog that edits one person's record held in the DataAIR packet: name, date of birth or
 * age, sex, one of two products, class, amount, years, table and an optional extra amount and
 * years. On load, PushDataAIR copies the packet into the controls. When the window closes with
 * DialogResult true, the Closing handler checks the entries in turn and cancels the close at the
 * first failure; only if every check passes does PullDataAIR write the controls back. Edits
 * cascade: a new age runs EventNewAge and then ResolveProduct, which enables only products whose
 * issue-age range covers the age. A product change sets p_rider.Root and runs EventNewProduct,
 * which refills the class and table lists. Product-list membership, rating ranges, dropdown fill
 * and find, and radio tag get and set are delegate fields that the owner assigns, and the load
 * path already calls them.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Collections;

namespace ULWindow
{
    public partial class WindowAIR : Window
    {
        // local instances
        private Library.MyDateEntry DateAIRDOB;
        // global instances
        public string IName;
        /// <summary>
        /// Written with WindowSave and saved under IName whenever a close is not cancelled,
        /// including closes that skip validation.
        /// </summary>
        public Library.InitFile Init;
        // pointer instances
        private float FontScale;
        /// <summary>
        /// Built from the caller's profile with its Root kept. ResolveProduct reads the comma list
        /// "AIR().Products" from it and uses it as the base for per-product test profiles, and
        /// ResolveAIRAmount reads "TermAmount().MaxMult" from it.
        /// </summary>
        private Library.ProdProfile p_base;
        /// <summary>
        /// Its Root is switched to "Product(tag)" when a product radio is checked, or emptied when
        /// no product fits the age. An empty Root is what disables the class and special groups.
        /// </summary>
        private Library.ProdProfile p_rider;
        /// <summary>
        /// Fed either a date or an age through Changed. A true result from Changed is what triggers
        /// a refresh of the age box and the product cascade.
        /// </summary>
        private Library.MyAge TheAge;
        /// <summary>
        /// Snapshot of TheAge.AgeLast taken in EventNewAge. It is compared with issue-age limits
        /// and subtracted from the expiry age to get the maximum years.
        /// </summary>
        private int AgeAIR;
        /// <summary>
        /// Filled by the caller before the window loads and read after an accepted close.
        /// PullDataAIR resets it first, so keys it doesn't write (DOB when unchecked, ExtraAmount
        /// and ExtraYears without extra) are absent afterwards.
        /// </summary>
        public Library.Packet DataAIR;
        /// <summary>
        /// When true, the amount range check in Closing is skipped and any amount is accepted.
        /// </summary>
        private bool HomeOffice;
        /// <summary>
        /// Its DocumentElement is passed to every message box this window shows.
        /// </summary>
        private System.Xml.XmlDocument lang_document;
        /// <summary>
        /// Message templates whose $Min, $Max and $Mult placeholders are replaced with formatted
        /// values at the point of use.
        /// </summary>
        private Library.LangStrTable lang_table;

        public WindowAIR(float font_scale, Library.ProdProfile the_profile, bool home_office)
        {
            // Controls must exist before the handlers below are attached and before Loaded pushes
            // data into them.
            InitializeComponent();

            // set up local instances:
            DateAIRDOB = new Library.MyDateEntry();
            // A date of birth can range from 1 Jan 1900 through today and starts at today until
            // PushDataAIR sets it.
            DateAIRDOB.MinDate = new System.DateTime(1900, 1, 1);
            DateAIRDOB.MaxDate = System.DateTime.Today;
            DateAIRDOB.Value = System.DateTime.Today;

            // Filling the controls on Loaded rather than here lets the caller set DataAIR and the
            // delegate fields after construction.
            this.Loaded += new RoutedEventHandler(WindowAIR_Loaded);
            Closing += new System.ComponentModel.CancelEventHandler(WindowAIR_Closing);

            // set up global instances:
            IName = "WindowAIR.Init";
            Init = new Library.InitFile();

            // set up pointer instances:
            FontScale = font_scale;

            // Both profiles are built from the_profile through Import. p_base.Root is then set
            // explicitly to the caller's Root, while p_rider.Root is later replaced by product
            // selection.
            p_base = new Library.ProdProfile();
            p_base.Import(the_profile);

            p_rider = new Library.ProdProfile();
            p_rider.Import(the_profile);
            p_base.Root = the_profile.Root;

            TheAge = new Library.MyAge();
            AgeAIR = 0;

            DataAIR = new Library.Packet();

            HomeOffice = home_office;

            lang_document = new System.Xml.XmlDocument();
            lang_table = new Library.LangStrTable();
            lang_table["ErrHeading"] = "Error";
            lang_table["ErrName"] = "Enter the name.";
            lang_table["ErrProduct"] = "There are no products available for this person.";
            lang_table["ErrAmount"] = "Enter the amount from $Min to $Max.";
            lang_table["ErrYears"] = "Enter the years from $Min to $Max.";
            lang_table["RiderAgeRange"] = "(Additional Insured's Age $Min - $Max)";
            // Replacing "$Mult" leaves the trailing x, so a MaxMult of 5 reads "... through 5x
            // base coverage amount".
            lang_table["RiderAIRAmount"] = "$Min through $Multx base coverage amount";
        }
        private void WindowAIR_Loaded(object sender, RoutedEventArgs e)
        {
            PushDataAIR();
        }
        private void WindowAIR_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only an OK close is validated. Any other close skips straight to the settings save
            // below.
            if (DialogResult == true)
            {
                string HeadingX;
                string ErrorX;
                HeadingX = string.Empty;
                ErrorX = string.Empty;

                string NameFirst;
                string NameMiddle;
                string NameLast;
                NameFirst = TextAIRNameFirst.Text.Trim();
                NameMiddle = TextAIRNameMiddle.Text.Trim();
                NameLast = TextAIRNameLast.Text.Trim();
                // At least one of the three trimmed name parts must be non-empty.
                if (NameFirst.Length == 0 && NameMiddle.Length == 0 && NameLast.Length == 0)
                {
                    HeadingX = lang_table["ErrHeading"];
                    ErrorX = lang_table["ErrName"];
                    Library.MyMessageBox.Show(this, ErrorX, HeadingX, MessageBoxButton.OK, MessageBoxImage.Exclamation, FontScale, lang_document.DocumentElement);
                    e.Cancel = true;
                }
                else if (GroupAIRCoverage.IsEnabled == false || DropAIRClass.SelectedItem == null)
                {
                    HeadingX = lang_table["ErrHeading"];
                    ErrorX = lang_table["ErrProduct"];
                    Library.MyMessageBox.Show(this, ErrorX, HeadingX, MessageBoxButton.OK, MessageBoxImage.Exclamation, FontScale, lang_document.DocumentElement);
                    e.Cancel = true;
                }
                else
                {
                    decimal AmountBase;
                    AmountBase = Library.TextForm.GetDecimal(TextAIRAmount.Text);
                    Library.MyRange RatingRange;
                    // The rating range comes from the rider profile for the selected class's
                    // ItemData, through the GetRangeDB delegate.
                    RatingRange = GetRangeDB(p_rider, (int)((Library.ProfileItem)DropAIRClass.SelectedItem).ItemData);
                    bool IsOutOfRange;
                    IsOutOfRange = false;
                    // Example: with a range of 25,000 to 250,000, an entry of 10,000 is rejected
                    // unless HomeOffice is true.
                    if (HomeOffice == false)
                    {
                        if (AmountBase < RatingRange.Min || AmountBase > RatingRange.Max)
                        {
                            IsOutOfRange = true;
                        }
                    }
                    if (IsOutOfRange == true)
                    {
                        HeadingX = lang_table["ErrHeading"];
                        ErrorX = lang_table["ErrAmount"];
                        ErrorX = ErrorX.Replace("$Min", Library.TextForm.SetDollar(RatingRange.Min, 0));
                        ErrorX = ErrorX.Replace("$Max", Library.TextForm.SetDollar(RatingRange.Max, 0));
                        Library.MyMessageBox.Show(this, ErrorX, HeadingX, MessageBoxButton.OK, MessageBoxImage.Exclamation, FontScale, lang_document.DocumentElement);
                        e.Cancel = true;
                    }
                    else
                    {
                        // Years run from 1 to expiry age minus current age. For example, Expire 65
                        // and AgeAIR 40 allow 1 to 25; an age at or past expiry makes YearsMax
                        // below 1, so every entry fails.
                        int AgeAIRExpire = p_rider.GetInt32("Age().Expire");
                        int YearsMin = 1;
                        int YearsMax = AgeAIRExpire - AgeAIR;
                        int YearsTest = Library.TextForm.GetInt32(TextAIRYears.Text);
                        if (YearsTest < YearsMin || YearsTest > YearsMax)
                        {
                            HeadingX = lang_table["ErrHeading"];
                            ErrorX = lang_table["ErrYears"];
                            ErrorX = ErrorX.Replace("$Min", Library.TextForm.SetInteger(YearsMin));
                            ErrorX = ErrorX.Replace("$Max", Library.TextForm.SetInteger(YearsMax));
                            Library.MyMessageBox.Show(this, ErrorX, HeadingX, MessageBoxButton.OK, MessageBoxImage.Exclamation, FontScale, lang_document.DocumentElement);
                            e.Cancel = true;
                        }
                        else
                        {
                            // The packet is written only after all checks pass, so a cancelled or
                            // failed close leaves DataAIR as it was.
                            PullDataAIR();
                        }
                    }
                }
            }

            if (e.Cancel == false)
            {
                Init.WindowSave(this);
                Init.FileSave(IName);
            }
        }
        private void PushOK_Click(object sender, RoutedEventArgs e)
        {
            // On a window shown with ShowDialog, this closes the window and raises Closing, where
            // validation may cancel it.
            DialogResult = true;
        }
        private void CheckAIRDOB_Checked(object sender, RoutedEventArgs e)
        {
            ResolveAIRDOB();
        }
        private void CheckAIRDOB_Unchecked(object sender, RoutedEventArgs e)
        {
            ResolveAIRDOB();
        }
        private void TextAIRDOB_LostFocus(object sender, RoutedEventArgs e)
        {
            // Text2Value's result replaces the typed text, and DateAIRDOB.Value goes to TheAge.
            // Only a reported change refreshes the age box and reruns the product cascade.
            TextAIRDOB.Text = DateAIRDOB.Text2Value(TextAIRDOB.Text);
            if (TheAge.Changed(DateAIRDOB.Value))
            {
                TextAIRAge.Text = Library.TextForm.SetInteger(TheAge.AgeLast);
                EventNewAge();
            }
        }
        private void TextAIRAge_LostFocus(object sender, RoutedEventArgs e)
        {
            // Round-trips the text through GetInt32 and SetInteger so the box shows the same
            // integer that TheAge receives.
            TextAIRAge.Text = Library.TextForm.SetInteger(Library.TextForm.GetInt32(TextAIRAge.Text));
            if (TheAge.Changed(Library.TextForm.GetInt32(TextAIRAge.Text)))
            {
                EventNewAge();
            }
        }
        private void TextAIRAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            // Base amounts are whole dollars (0 decimals), while the extra amount below keeps 2
            // decimals.
            TextAIRAmount.Text = Library.TextForm.SetDollar(Library.TextForm.GetDecimal(TextAIRAmount.Text), 0);
        }
        private void TextAIRYears_LostFocus(object sender, RoutedEventArgs e)
        {
            TextAIRYears.Text = Library.TextForm.SetInteger(Library.TextForm.GetInt32(TextAIRYears.Text));
        }
        private void DropAIRClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A class change only refreshes the amount hint, because the rating range depends on
            // the class.
            ResolveAIRAmount();
        }
        private void RadioAIRT10_Checked(object sender, RoutedEventArgs e)
        {
            string NameTag = (string)RadioAIRT10.Tag;
            // The radio's Tag holds the product name used in the Root path. Class and table lists
            // are refilled before the amount hint, since the hint reads the selected class.
            p_rider.Root = "Product(" + NameTag + ")";
            EventNewProduct();
            ResolveAIRAmount();
        }
        private void RadioAIRT20_Checked(object sender, RoutedEventArgs e)
        {
            string NameTag = (string)RadioAIRT20.Tag;
            p_rider.Root = "Product(" + NameTag + ")";
            EventNewProduct();
            ResolveAIRAmount();
        }
        private void CheckAIRExtra_Checked(object sender, RoutedEventArgs e)
        {
            ResolveHasExtra();
        }
        private void CheckAIRExtra_Unchecked(object sender, RoutedEventArgs e)
        {
            ResolveHasExtra();
        }
        private void TextAIRExtraAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            TextAIRExtraAmount.Text = Library.TextForm.SetDollar(Library.TextForm.GetDecimal(TextAIRExtraAmount.Text), 2);
        }
        private void TextAIRExtraYears_LostFocus(object sender, RoutedEventArgs e)
        {
            TextAIRExtraYears.Text = Library.TextForm.SetInteger(Library.TextForm.GetInt32(TextAIRExtraYears.Text));
        }
        private void PullDataAIR()
        {
            // Clears stale keys so optional values from an earlier edit don't survive.
            DataAIR.Reset();

            string NameFirst;
            string NameMiddle;
            string NameLast;
            NameFirst = TextAIRNameFirst.Text.Trim();
            NameMiddle = TextAIRNameMiddle.Text.Trim();
            NameLast = TextAIRNameLast.Text.Trim();
            DataAIR["NameFirst"] = NameFirst;
            DataAIR["NameMiddle"] = NameMiddle;
            DataAIR["NameLast"] = NameLast;
            DataAIR["Name"] = Library.PersonName.NameFull(NameFirst, NameMiddle, NameLast);
            DataAIR["NameReverse"] = Library.PersonName.NameFullReverse(NameFirst, NameMiddle, NameLast);

            // A date of birth is stored only when the DOB mode is on. Age is always stored.
            if (CheckAIRDOB.IsChecked == true)
            {
                DataAIR["DOB"] = DateAIRDOB.Value;
            }
            DataAIR["Age"] = Library.TextForm.GetInt32(TextAIRAge.Text);

            // Male is stored as 0 and any other state as 1; PushDataAIR reads the value back the
            // same way.
            if (RadioAIRSexMale.IsChecked == true)
            {
                DataAIR["Sex"] = 0;
            }
            else
            {
                DataAIR["Sex"] = 1;
            }

            DataAIR["Product"] = RadioNameTagGet(ControlProduct());
            DataAIR["Class"] = ((Library.ProfileItem)DropAIRClass.SelectedItem).ItemData;
            DataAIR["Amount"] = Library.TextForm.GetDecimal(TextAIRAmount.Text);
            DataAIR["Years"] = Library.TextForm.GetInt32(TextAIRYears.Text);
            DataAIR["Table"] = ((Library.ProfileItem)DropAIRTable.SelectedItem).ItemData;
            if (CheckAIRExtra.IsChecked == true)
            {
                DataAIR["HasExtra"] = true;
                DataAIR["ExtraAmount"] = Library.TextForm.GetDecimal(TextAIRExtraAmount.Text);
                DataAIR["ExtraYears"] = Library.TextForm.GetInt32(TextAIRExtraYears.Text);
            }
            else
            {
                DataAIR["HasExtra"] = false;
            }
        }
        private void PushDataAIR()
        {
            TextAIRNameFirst.Text = DataAIR.GetString("NameFirst");
            TextAIRNameMiddle.Text = DataAIR.GetString("NameMiddle");
            TextAIRNameLast.Text = DataAIR.GetString("NameLast");
            // Order matters here. Age is set first because it decides which products are enabled,
            // and the product is set before DropFind so the class and table lists are already
            // filled for it.
            if (DataAIR.TestValue("DOB") == true)
            {
                // TheAge takes the stored date, and DateAIRDOB.Value is then set from TheAge.DOB.
                TheAge.Changed(DataAIR.GetDateTime("DOB"));
                DateAIRDOB.Value = TheAge.DOB;
                TextAIRAge.Text = Library.TextForm.SetInteger(TheAge.AgeLast);
                CheckAIRDOB.IsChecked = true;
            }
            else
            {
                TheAge.Changed(DataAIR.GetInt32("Age"));
                TextAIRAge.Text = Library.TextForm.SetInteger(TheAge.AgeLast);
                CheckAIRDOB.IsChecked = false;
            }
            // ResolveAIRDOB runs EventNewAge only when TheAge reports a change, but TheAge was
            // already given this value above. EventNewAge is therefore called directly so that the
            // products are always resolved.
            ResolveAIRDOB();
            EventNewAge();

            if (DataAIR.GetInt32("Sex") == 0)
            {
                RadioAIRSexMale.IsChecked = true;
            }
            else
            {
                RadioAIRSexFemale.IsChecked = true;
            }
            RadioNameTagSet(ControlProduct(), DataAIR.GetString("Product"));
            EventNewProduct();

            DropFind(DropAIRClass, DataAIR.GetInt32("Class"));
            TextAIRAmount.Text = Library.TextForm.SetDollar(DataAIR.GetDecimal("Amount"), 0);
            TextAIRYears.Text = Library.TextForm.SetInteger(DataAIR.GetInt32("Years"));

            DropFind(DropAIRTable, DataAIR.GetInt32("Table"));
            CheckAIRExtra.IsChecked = DataAIR.GetBoolean("HasExtra");
            // ResolveHasExtra resets the extra fields to zero, so the stored extra values are
            // written after it.
            ResolveHasExtra();
            if (CheckAIRExtra.IsChecked == true)
            {
                TextAIRExtraAmount.Text = Library.TextForm.SetDollar(DataAIR.GetDecimal("ExtraAmount"), 2);
                TextAIRExtraYears.Text = Library.TextForm.SetInteger(DataAIR.GetInt32("ExtraYears"));
            }
        }
        /// <summary>
        /// Exactly one of the DOB box and the age box is enabled. Unchecked mode takes the age from
        /// the age box and clears the DOB text; checked mode shows the held date and derives the
        /// age from it.
        /// </summary>
        private void ResolveAIRDOB()
        {
            bool AIRDOBEnable;
            bool AIRAGEEnable;
            if (CheckAIRDOB.IsChecked == true)
            {
                AIRDOBEnable = true;
                AIRAGEEnable = false;
            }
            else
            {
                AIRDOBEnable = false;
                AIRAGEEnable = true;
            }
            TextAIRDOB.IsEnabled = AIRDOBEnable;
            TextAIRAge.IsEnabled = AIRAGEEnable;

            if (AIRDOBEnable == false)
            {
                TextAIRDOB.Text = string.Empty;
                if (TheAge.Changed(Library.TextForm.GetInt32(TextAIRAge.Text)))
                {
                    EventNewAge();
                }
            }
            else
            {
                TextAIRDOB.Text = DateAIRDOB.Value2Text();
                if (TheAge.Changed(DateAIRDOB.Value))
                {
                    TextAIRAge.Text = Library.TextForm.SetInteger(TheAge.AgeLast);
                    EventNewAge();
                }
            }
        }
        private void ResolveProduct()
        {
            string ProdSelect;
            // Remembers the current selection before both radios are unchecked below, so it can be
            // restored at the end.
            ProdSelect = RadioNameTagGet(ControlProduct());

            RadioAIRT10.IsEnabled = false;
            RadioAIRT10.IsChecked = false;
            BlockAIRT10.Text = string.Empty;
            BlockAIRT10.Opacity = 0.25;
            RadioAIRT20.IsEnabled = false;
            RadioAIRT20.IsChecked = false;
            BlockAIRT20.Text = string.Empty;
            BlockAIRT20.Opacity = 0.25;

            string ListAIRString;
            ListAIRString = p_base.GetString("AIR().Products");

            string[] ListAIR;
            ListAIR = new string[0];
            // An empty list is kept as zero entries, because "".Split(',') would yield one empty
            // entry.
            if (ListAIRString.Length > 0)
            {
                ListAIR = ListAIRString.Split(',');
            }

            bool IsOK;
            IsOK = false;

            string ListDataAIR10;
            ListDataAIR10 = (string)RadioAIRT10.Tag;
            if (IsItemInList(ListAIR, ListDataAIR10) == true)
            {
                // A separate test profile reads each product's issue ages without touching
                // p_rider.Root.
                Library.ProdProfile TestProfileAIR10 = new Library.ProdProfile();
                TestProfileAIR10.Import(p_base);
                TestProfileAIR10.Root = "Product(" + ListDataAIR10 + ")";

                int AgeAIRMin10 = TestProfileAIR10.GetInt32("Age().IssueMin");
                int AgeAIRMax10 = TestProfileAIR10.GetInt32("Age().IssueMax");
                string ErrorTest10;
                ErrorTest10 = lang_table["RiderAgeRange"];
                ErrorTest10 = ErrorTest10.Replace("$Min", AgeAIRMin10.ToString());
                ErrorTest10 = ErrorTest10.Replace("$Max", AgeAIRMax10.ToString());
                // The age range is shown even when the age is outside it; the text just stays
                // dimmed at 0.25. Example: IssueMin 18, IssueMax 60 and AgeAIR 65 show
                // "(Additional Insured's Age 18 - 60)" with the radio disabled.
                BlockAIRT10.Text = ErrorTest10;
                if (AgeAIR >= AgeAIRMin10 && AgeAIR <= AgeAIRMax10)
                {
                    RadioAIRT10.IsEnabled = true;
                    BlockAIRT10.Opacity = 1;
                    IsOK = true;
                }
            }

            string ListDataAIR20;
            ListDataAIR20 = (string)RadioAIRT20.Tag;
            if (IsItemInList(ListAIR, ListDataAIR20) == true)
            {
                Library.ProdProfile TestProfileAIR20 = new Library.ProdProfile();
                TestProfileAIR20.Import(p_base);
                TestProfileAIR20.Root = "Product(" + ListDataAIR20 + ")";

                int AgeAIRMin20 = TestProfileAIR20.GetInt32("Age().IssueMin");
                int AgeAIRMax20 = TestProfileAIR20.GetInt32("Age().IssueMax");
                string ErrorTest20;
                ErrorTest20 = lang_table["RiderAgeRange"];
                ErrorTest20 = ErrorTest20.Replace("$Min", AgeAIRMin20.ToString());
                ErrorTest20 = ErrorTest20.Replace("$Max", AgeAIRMax20.ToString());
                BlockAIRT20.Text = ErrorTest20;
                if (AgeAIR >= AgeAIRMin20 && AgeAIR <= AgeAIRMax20)
                {
                    RadioAIRT20.IsEnabled = true;
                    BlockAIRT20.Opacity = 1;
                    IsOK = true;
                }
            }

            // With no product fitting, amount and years are cleared and the rider Root is emptied.
            // EventNewProduct then clears and disables the class and special groups.
            if (IsOK == false)
            {
                TextAIRAmount.Text = string.Empty;
                TextAIRYears.Text = string.Empty;
                GroupAIRCoverage.IsEnabled = false;

                p_rider.Root = string.Empty;
                EventNewProduct();
            }
            else
            {
                GroupAIRCoverage.IsEnabled = true;
                // Zero is filled in only when a box is empty, so entries survive a product change.
                if (TextAIRAmount.Text.Length == 0)
                {
                    TextAIRAmount.Text = Library.TextForm.SetDollar(0, 0);
                }
                if (TextAIRYears.Text.Length == 0)
                {
                    TextAIRYears.Text = Library.TextForm.SetInteger(0);
                }
                // If this sets IsChecked on the remembered radio, its Checked handler reruns the
                // product cascade.
                RadioNameTagSet(ControlProduct(), ProdSelect);
            }
        }
        private void ResolveClass()
        {
            // The class list is filled by the DropFillClass delegate from the rider profile and
            // the current age.
            if (p_rider.Root.Length > 0)
            {
                GroupAIRClass.IsEnabled = true;
                DropFillClass(DropAIRClass, p_rider, AgeAIR);
            }
            else
            {
                DropAIRClass.Items.Clear();
                GroupAIRClass.IsEnabled = false;
            }
        }
        private void ResolveSpecial()
        {
            if (p_rider.Root.Length > 0)
            {
                GroupAIRSpecial.IsEnabled = true;
                DropFillTable(DropAIRTable, p_rider);
            }
            else
            {
                // Without a product, the table list is emptied and the extra option is unchecked
                // and cleared before the group is disabled.
                DropAIRTable.Items.Clear();
                CheckAIRExtra.IsChecked = false;
                ResolveHasExtra();
                GroupAIRSpecial.IsEnabled = false;
            }
        }
        private void ResolveHasExtra()
        {
            // Checking the box always resets both extra fields to zero, so earlier entries are
            // lost on every toggle.
            if (CheckAIRExtra.IsChecked == true)
            {
                PanelAIRExtra.IsEnabled = true;
                TextAIRExtraAmount.Text = Library.TextForm.SetDollar(0, 2);
                TextAIRExtraYears.Text = Library.TextForm.SetInteger(0);
            }
            else
            {
                TextAIRExtraAmount.Text = string.Empty;
                TextAIRExtraYears.Text = string.Empty;
                PanelAIRExtra.IsEnabled = false;
            }
        }
        private void ResolveAIRAmount()
        {
            string TestInfo;
            TestInfo = string.Empty;
            // With no class selected the hint is blank. The multiplier is read from p_base, while
            // the dollar range comes from p_rider.
            if (DropAIRClass.SelectedItem != null)
            {
                Library.MyRange RatingRange;
                RatingRange = GetRangeDB(p_rider, (int)((Library.ProfileItem)DropAIRClass.SelectedItem).ItemData);

                int AmountMult;
                AmountMult = p_base.GetInt32("TermAmount().MaxMult");

                TestInfo = lang_table["RiderAIRAmount"];
                TestInfo = TestInfo.Replace("$Min", Library.TextForm.SetDollar(RatingRange.Min, 0));
                TestInfo = TestInfo.Replace("$Max", Library.TextForm.SetDollar(RatingRange.Max, 0));
                TestInfo = TestInfo.Replace("$Mult", AmountMult.ToString());
            }
            BlockAIRAmount.Text = TestInfo;
        }
        private void EventNewAge()
        {
            // AgeAIR must be updated before ResolveProduct, which compares it with each product's
            // issue ages.
            AgeAIR = TheAge.AgeLast;
            ResolveProduct();
        }
        private void EventNewProduct()
        {
            // The class list must be refilled for the new Root before anything reads
            // DropAIRClass.SelectedItem.
            ResolveClass();
            ResolveSpecial();
        }
        /// <summary>
        /// Builds a new list on each call with both product radios in a fixed order, for the tag
        /// delegates.
        /// </summary>
        private ArrayList ControlProduct()
        {
            ArrayList ProductControl;
            ProductControl = new ArrayList();
            ProductControl.Add(RadioAIRT10);
            ProductControl.Add(RadioAIRT20);
            return ProductControl;
        }
        ////////////////////////////////////////
        // DELEGATE METHODS
        ////////////////////////////////////////
        public CallbackRadioNameTagSet RadioNameTagSet;
        /// <summary>
        /// Like every delegate field here, this must be assigned before Loaded fires, since
        /// PushDataAIR and the Resolve methods invoke them; an unassigned one throws
        /// NullReferenceException.
        /// </summary>
        public CallbackRadioNameTagGet RadioNameTagGet;
        /// <summary>
        /// Called with the split product list and a radio Tag to decide whether that product is
        /// offered at all.
        /// </summary>
        public CallbackIsItemInList IsItemInList;
        /// <summary>
        /// Returns the Min and Max amount for a profile and class value, used by both the hint and
        /// the Closing check.
        /// </summary>
        public CallbackGetRangeDB GetRangeDB;
        /// <summary>
        /// Selects the dropdown item matching a stored integer value when the packet is pushed into
        /// the controls.
        /// </summary>
        public CallbackDropFind DropFind;
        /// <summary>
        /// Fills a dropdown with the classes available for the given profile and age.
        /// </summary>
        public CallbackDropFillClass DropFillClass;
        /// <summary>
        /// Fills a dropdown with the tables available for the given profile.
        /// </summary>
        public CallbackDropFillTable DropFillTable;
    }
}

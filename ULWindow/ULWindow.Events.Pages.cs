/*
 * Event handlers for the window's input pages. They save the client definition, switch the product
 * record, react to rider and option controls, and keep the additional-insured list in step with
 * its ledger. They also fill the per-age arrays DBA, DBO, MP and MW and run the product
 * calculations that solve for death benefit amounts. These arrays share one index range, from
 * AgeStart up to but not including AgeStop; each bulk edit writes that whole range. Edits mostly
 * call NoGuide, NoValue or NoComply, and many handlers that finish an edit call DoGuide
 * afterwards. The solve handlers load AmountIn, run ProdCalcLoad through the service or in-process
 * (as p_mode chooses), then copy AmountOut back into DBA and DBO.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Library;

namespace ULWindow
{
    /// <summary>
    /// Interaction logic for ULWindow
    /// </summary>
    public partial class ULWindow : ProdWindow
    {
        /// <summary>
        /// Reads the client controls into a new packet tagged "Client". It builds the definition
        /// name from "ClientNameReverse", passed through FileStore.Filter and trimmed. If that name
        /// is non-empty, it saves a one-packet list under it and records it as StoreClient.DefName.
        /// DefName is set only after Save returns, so a throwing Save leaves the earlier name in
        /// place.
        /// </summary>
        private void PushClientSaveDef_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushClientSaveDef_Click()");

            Packet pack_client;
            string def_name;
            ArrayList store_list;

            pack_client = new Packet();
            pack_client.Tag = "Client";
            ReadClient(false, pack_client);
            def_name = FileStore.Filter(pack_client.GetString("ClientNameReverse")).Trim();
            // A name that filters to blanks only trims to length 0, so it takes the warning branch
            // and nothing is saved.
            if (def_name.Length > 0)
            {
                store_list = new ArrayList();
                store_list.Add(pack_client);
                StoreClient.Save(this, Init, GetLangElement(), GetFontScale(), def_name, store_list);
                StoreClient.DefName = def_name;
            }
            else
            {
                string head;
                string text;

                head = lang_table["ValidHeading"];
                text = lang_table["ValidClientName"];
                MyMessageBox.Show(this, text, head, MessageBoxButton.OK, MessageBoxImage.Asterisk, 1, GetLangElement());
            }

            DoTrace.Out();
        }

        private void TextDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void DropProduct_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DoTrace.In();
            // The trace shows the selected ProdIndex when the item is a ProductItem, and "Nothing"
            // when it is null or of any other type.
            DoTrace.Tag("DropProduct_SelectionChange() - " + ((DropProduct.SelectedItem is ProductItem) ? ((ProductItem)DropProduct.SelectedItem).ProdIndex : "Nothing"));
            if (DropProduct.SelectedItem != null)
            {
                string find;
                string[] list;
                int list_count;
                int list_index;

                // Any non-null selection is cast to ProductItem; an item of another type would
                // throw InvalidCastException here.
                find = ((ProductItem)DropProduct.SelectedItem).ProdIndex;
                // Root is cleared before listing records, and then each listed record name in turn
                // becomes the Root while its "Index" is compared.
                Profile.Root = string.Empty;
                list = Profile.ListRecord(string.Empty);
                list_count = list.Length;
                // The loop stops at the first record whose "Index" equals the selected ProdIndex,
                // ignoring case. If none matches, Root is left at the last listed record, or empty
                // when the list is empty, and ProductSetup runs against that Root anyway.
                for (list_index = 0; list_index < list_count; ++list_index)
                {
                    Profile.Root = list[list_index];
                    if (String.Compare(Profile.GetString("Index"), find, true) == 0) break;
                }
                ProductSetup();
            }
            DoTrace.Out();
        }

        /// <summary>
        /// The Checked and Unchecked handlers make the same two calls. So ResolveHasW must work out
        /// the state itself rather than rely on which event fired.
        /// </summary>
        private void CheckW_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasW();
        }

        private void CheckW_Unchecked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasW();
        }

        /// <summary>
        /// Both benefit-basis radios share ResolveWBenefit, so it runs whichever of the two becomes
        /// checked.
        /// </summary>
        private void RadioWCharges_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveWBenefit();
        }

        private void RadioWBenefit_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveWBenefit();
        }

        private void TextWBenefit_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextWBenefit_LostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving the field, the text is parsed to a decimal and written back as a dollar
            // amount with 2 decimals. Writing Text can raise TextChanged again, which calls
            // NoGuide once more.
            TextWBenefit.Text = TextForm.SetDollar(TextForm.GetDecimal(TextWBenefit.Text), 2);
        }

        private void DropWRating_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NoGuide();
        }

        private void CheckDBR_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasDBR();
        }

        private void CheckDBR_Unchecked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasDBR();
        }

        private void TextDBRBenefit_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextDBRBenefit_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same 2-decimal dollar normalisation as the W benefit field.
            TextDBRBenefit.Text = TextForm.SetDollar(TextForm.GetDecimal(TextDBRBenefit.Text), 2);
        }

        private void DropDBRRating_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NoGuide();
        }

        private void CheckADB_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasADB();
        }

        private void CheckADB_Unchecked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasADB();
        }

        private void TextADBAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextADBAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            // The ADB amount is rewritten as dollars with 0 decimals, unlike the 2-decimal benefit
            // fields.
            TextADBAmount.Text = TextForm.SetDollar(TextForm.GetDecimal(TextADBAmount.Text), 0);
        }

        private void DropADBRating_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NoGuide();
        }

        private void CheckCR_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasCR();
        }

        private void CheckCR_Unchecked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasCR();
        }

        private void TextCRUnits_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextCRUnits_LostFocus(object sender, RoutedEventArgs e)
        {
            // Unit and year fields are normalised through GetInt32 and SetInteger, so the field
            // shows the parsed whole number.
            TextCRUnits.Text = TextForm.SetInteger(TextForm.GetInt32(TextCRUnits.Text));
        }

        private void TextCRYears_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextCRYears_LostFocus(object sender, RoutedEventArgs e)
        {
            TextCRYears.Text = TextForm.SetInteger(TextForm.GetInt32(TextCRYears.Text));
        }

        private void CheckTR_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasTR();
        }

        private void CheckTR_Unchecked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasTR();
        }

        private void TextTRAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextTRAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            // The TR amount is rewritten as dollars with 0 decimals.
            TextTRAmount.Text = TextForm.SetDollar(TextForm.GetDecimal(TextTRAmount.Text), 0);
        }

        private void TextTRYears_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextTRYears_LostFocus(object sender, RoutedEventArgs e)
        {
            TextTRYears.Text = TextForm.SetInteger(TextForm.GetInt32(TextTRYears.Text));
        }

        /// <summary>
        /// ResolveTRAmount runs before NoGuide on Checked.
        /// </summary>
        private void RadioTRT10_Checked(object sender, RoutedEventArgs e)
        {
            ResolveTRAmount();
            NoGuide();
        }

        /// <summary>
        /// Unchecked only recomputes the TR amount and does not call NoGuide.
        /// </summary>
        private void RadioTRT10_Unchecked(object sender, RoutedEventArgs e)
        {
            ResolveTRAmount();
        }

        private void RadioTRT20_Checked(object sender, RoutedEventArgs e)
        {
            ResolveTRAmount();
            NoGuide();
        }

        private void RadioTRT20_Unchecked(object sender, RoutedEventArgs e)
        {
            ResolveTRAmount();
        }

        private void CheckAIR_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasAIR();
        }

        private void CheckAIR_Unchecked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasAIR();
        }

        /// <summary>
        /// A double-click on any cell raises Click on PushAIREdit, so the edit handler does the
        /// work. The x and y arguments are not used; the row comes from LedgerAIR.SelectedY.
        /// </summary>
        private void LedgerAIR_CellDoubleClick(int x, int y)
        {
            RoutedEventArgs args;

            args = new RoutedEventArgs(Button.ClickEvent);
            PushAIREdit.RaiseEvent(args);
        }

        /// <summary>
        /// Opens WindowAIR on a new, empty Packet and wires this window's lookup callbacks into it.
        /// The Init parent is set before FileLoad and WindowLoad, the same order the edit handler
        /// uses. Only a true dialog result appends the data; false or null leaves air_list
        /// unchanged.
        /// </summary>
        private void PushAIRAdd_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushAIRAdd_Click()");

            WindowAIR wind;
            Nullable<bool> res;

            wind = new WindowAIR(GetFontScale(), Profile, HomeOffice);
            wind.Owner = this;
            wind.RadioNameTagSet += new CallbackRadioNameTagSet(RadioNameTagSet);
            wind.RadioNameTagGet += new CallbackRadioNameTagGet(RadioNameTagGet);
            wind.IsItemInList += new CallbackIsItemInList(IsItemInList);
            wind.GetRangeDB += new CallbackGetRangeDB(GetRangeDB);
            wind.DropFind += new CallbackDropFind(DropFind);
            wind.DropFillClass += new CallbackDropFillClass(DropFillClass);
            wind.DropFillTable += new CallbackDropFillTable(DropFillTable);
            wind.Init.Parent = Init;
            wind.Init.FileLoad(wind.IName);
            wind.Init.WindowLoad(wind);
            Packet inopack = new Packet();
            wind.DataAIR.Import(inopack);
            res = wind.ShowDialog();
            if (res == true)
            {
                int item;
                // ArrayList.Add returns the new row's index. AIRSort takes it by ref so it can
                // change it after sorting, and AIRShow then receives the resulting value.
                item = air_list.Add(wind.DataAIR);
                DoTrace.Tag("PushAIRAdd_Click() - append list, item = " + item.ToString());
                AIRSort(ref item);
                AIRShow(item);
                NoGuide();
            }
            DoTrace.Out();
        }

        /// <summary>
        /// Edits the row selected in LedgerAIR in the same kind of WindowAIR dialog. It imports the
        /// stored packet first and writes wind.DataAIR back into that slot only when the dialog
        /// returns true.
        /// </summary>
        private void PushAIREdit_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();

            int item;
            item = LedgerAIR.SelectedY;
            DoTrace.Tag("PushAIREdit_Click() - item = " + item.ToString());
            // -1 means no row is selected, and then there is nothing to edit.
            if (item == -1)
            {
                DoTrace.Out();
                return;
            }
            WindowAIR wind;
            Nullable<bool> res;

            wind = new WindowAIR(GetFontScale(), Profile, HomeOffice);
            wind.Owner = this;
            wind.RadioNameTagSet += new CallbackRadioNameTagSet(RadioNameTagSet);
            wind.RadioNameTagGet += new CallbackRadioNameTagGet(RadioNameTagGet);
            wind.IsItemInList += new CallbackIsItemInList(IsItemInList);
            wind.GetRangeDB += new CallbackGetRangeDB(GetRangeDB);
            wind.DropFind += new CallbackDropFind(DropFind);
            wind.DropFillClass += new CallbackDropFillClass(DropFillClass);
            wind.DropFillTable += new CallbackDropFillTable(DropFillTable);
            wind.Init.Parent = Init;
            wind.Init.FileLoad(wind.IName);
            wind.Init.WindowLoad(wind);
            wind.DataAIR.Import((Packet)air_list[item]);
            res = wind.ShowDialog();
            if (res == true)
            {
                // The slot is replaced with the dialog's DataAIR object, and the list is re-sorted
                // because the edit may change the row's order.
                air_list[item] = wind.DataAIR;
                AIRSort(ref item);
                AIRShow(item);
                NoGuide();
            }
            DoTrace.Out();
        }

        /// <summary>
        /// Removes the selected row after a Yes answer in the confirmation box. With no selection
        /// (-1), or on No, nothing changes.
        /// </summary>
        private void PushAIRDelete_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            int item;
            item = LedgerAIR.SelectedY;
            DoTrace.Tag("PushAIRDelete_Click() - item = " + item.ToString());

            if (item != -1)
            {
                string head;
                string text;
                MessageBoxResult response;

                head = lang_table["AskHeading"];
                text = lang_table["AskRemoveAIR"];
                response = MyMessageBox.Show(this, text, head, MessageBoxButton.YesNo, MessageBoxImage.Question, 1, GetLangElement());
                if (response == MessageBoxResult.Yes)
                {
                    air_list.RemoveAt(item);
                    // The ledger is redisplayed with 0 rather than the removed index, which may no
                    // longer exist after RemoveAt.
                    AIRShow(0);
                    NoGuide();
                }
            }
            DoTrace.Out();
        }

        /// <summary>
        /// Changing the class recomputes the TR amount and calls NoGuide. FixArrayDB and
        /// ShowArrayDB run only while lock_guide is 0, and DoGuide runs in either case.
        /// </summary>
        private void DropClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResolveTRAmount();
            NoGuide();
            if (lock_guide == 0)
            {
                FixArrayDB();
                ShowArrayDB();
            }
            DoGuide();
        }

        private void TextDBAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        /// <summary>
        /// Copies one amount into DBA for every age in the range. For example, AgeStart 35 and
        /// AgeStop 100 set 65 entries. FixArrayDB runs before ShowArrayDB so the display reflects
        /// the adjusted array, and NoGuide is not repeated because TextChanged already called it.
        /// </summary>
        private void TextDBAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            decimal value;
            int age;

            value = TextForm.GetDecimal(TextDBAmount.Text);
            for (age = AgeStart; age < AgeStop; ++age) DBA[age] = value;
            FixArrayDB();
            ShowArrayDB();
            DoGuide();
        }

        /// <summary>
        /// Sets the option to 1 for every age, with no FixArrayDB call, unlike the amount field.
        /// </summary>
        private void RadioDBO1_Checked(object sender, RoutedEventArgs e)
        {
            int age;

            NoGuide();
            for (age = AgeStart; age < AgeStop; ++age) DBO[age] = 1;
            ShowArrayDB();
            DoGuide();
        }

        /// <summary>
        /// Same as option 1, but stores 2 for every age.
        /// </summary>
        private void RadioDBO2_Checked(object sender, RoutedEventArgs e)
        {
            int age;

            NoGuide();
            for (age = AgeStart; age < AgeStop; ++age) DBO[age] = 2;
            ShowArrayDB();
            DoGuide();
        }

        /// <summary>
        /// Opens a per-age grid with column 0 for DBA and column 1 for DBO. Results are copied back
        /// only when the dialog returns true, and FixArrayDB is not called on this path.
        /// </summary>
        private void PushDBView_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushDBVIew_Click()");

            WindowView wind;
            Nullable<bool> res;
            ArrayList list;
            int age;

            wind = new WindowView(LoopMode.Coverage, GetFontScale(), lang_table["ViewDBCaption"]);
            wind.Owner = this;
            wind.DropFind += new CallbackDropFind(DropFind);
            // Reset takes the last age itself, so AgeStop-1 covers the same ages as the loops
            // below.
            wind.Reset(AgeStart, AgeStop-1);
            // Outside the home office the amount column is limited to the range GetRangeDB gives
            // for the selected class. Inside it, the amount can be anything from 0 to
            // decimal.MaxValue.
            if (!HomeOffice)
            {
                MyRange range;
                range = GetRangeDB(Profile, MyConvert.ToInt32(DropPull(DropClass)));
                wind.Add(lang_table["ViewDBAmount"], 1, 0, range.Min, range.Max);
            }
            else
            {
                wind.Add(lang_table["ViewDBAmount"], 1, 0, 0m, decimal.MaxValue);
            }
            list = new ArrayList();
            // Each choice is the label, a tab, then its stored value; the column's bounds of 1 and
            // 2 match these two values.
            list.Add(lang_table["ViewDBOption_1"]+"\t1");
            list.Add(lang_table["ViewDBOption_2"]+"\t2");
            wind.Add(lang_table["ViewDBOption"], 0, 0, 1, 2, list);
            wind.Init.Parent = Init;
            wind.Init.FileLoad(wind.IName);
            wind.Init.WindowLoad(wind, new WindowSize(WindowSizeMode.Up, 1.0, WindowSizeMode.Ratio, 0.9));
            for (age = AgeStart; age < AgeStop; ++age)
            {
                wind[0, age] = DBA[age];
                wind[1, age] = DBO[age];
            }
            res = wind.ShowDialog();
            if (res == true)
            {
                NoGuide();
                for (age = AgeStart; age < AgeStop; ++age)
                {
                    DBA[age] = wind[0, age];
                    // Column 1 comes back as a decimal and is cast to int for DBO.
                    DBO[age] = (int)wind[1, age];
                }
                ShowArrayDB();
                DoGuide();
            }
            DoTrace.Out();
        }

        private void Text1035_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void Text1035_LostFocus(object sender, RoutedEventArgs e)
        {
            // The 1035 amount is shown from the parsed text, and then DoGuide runs.
            ShowItem1035(TextForm.GetDecimal(Text1035.Text));
            DoGuide();
        }

        private void TextPremium_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Premium edits call NoValue rather than NoGuide.
            NoValue();
        }

        private void TextPremium_LostFocus(object sender, RoutedEventArgs e)
        {
            ShowItemPremium(TextForm.GetDecimal(TextPremium.Text));
        }

        /// <summary>
        /// Solves for death benefit amounts from the single premium typed in TextPremium. It asks
        /// for "AmountFromMaxSingle" when AllowMEC is checked and "AmountFromTAMRA" otherwise,
        /// including when IsChecked is null. If the calculation throws, the exception leaves this
        /// method before DBA and DBO are touched.
        /// </summary>
        private void PushFindMaxSingle_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushFindMaxSingle_Click()");

            string find;

            PullAmountIn(false);
            AmountIn["Find"] = TextForm.GetDecimal(TextPremium.Text);
            find = string.Empty;
            if (CheckAllowMEC.IsChecked == true)
            {
                find = "AmountFromMaxSingle";
            }
            else
            {
                find = "AmountFromTAMRA";
            }
            Cursor = Cursors.Wait;
            PopupMeter pm;
            // The meter's CallbackProgress goes only to the in-process Invoke; the service call
            // gets no progress callback.
            pm = new PopupMeter(UIThunk.WindowToForm(this), GetFontScale());
            try
            {
                if (p_mode == ProxyMode.Service)
                {
                    ProdCalcLoad.Service(this, p_setup, ServiceURL, ServiceTimeout, ServiceGate, ServiceKey, ProdIndex, DataPerson, AmountIn, AmountOut, find);
                }
                else
                {
                    ProdCalcLoad.Invoke(RPath, Profile.GetString("ObjCalc"), Profile, DataPerson, AmountIn, AmountOut, find, pm.CallbackProgress);
                }
            }
            finally
            {
                // The meter and wait cursor are reset whether the calculation returns or throws.
                pm.MeterOff();
                Cursor = null;
            }
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                // Each age's amount and option are read from AmountOut, then FixArrayDB,
                // ShowArrayDB and DoGuide run in that order, as in the other solve handlers.
                DBA[age] = AmountOut.GetDecimal("DBA", age);
                DBO[age] = AmountOut.GetInt32("DBO", age);
            }
            FixArrayDB();
            ShowArrayDB();
            DoGuide();
            DoTrace.Out();
        }

        /// <summary>
        /// Fills every age of MP with the guideline "MMP" value and sets every MW to 0. It zeroes
        /// the 1035 and premium items, then switches to the summary page. The target, custom and
        /// max buttons follow the same steps with a different premium source.
        /// </summary>
        private void PushGuideMin_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushGuideMin_Click()");

            decimal value;

            NoValue();
            ShowItem1035(0);
            ShowItemPremium(0);
            value = GuideOut.GetDecimal("MMP");
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                MP[age] = value;
                MW[age] = 0;
            }
            ShowArrayMP();
            ShowArrayMW();
            TabMain.SelectedItem = PageSummary;
            DoTrace.Out();
        }

        private void PushGuideTarget_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushGuideTarget_Click()");

            decimal value;

            NoValue();
            ShowItem1035(0);
            ShowItemPremium(0);
            // The target button takes "TMP" from GuideOut.
            value = GuideOut.GetDecimal("TMP");
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                MP[age] = value;
                MW[age] = 0;
            }
            ShowArrayMP();
            ShowArrayMW();
            TabMain.SelectedItem = PageSummary;
            DoTrace.Out();
        }

        /// <summary>
        /// Runs only while both lock_guide and lock_custom are 0. The slider's double value is
        /// truncated to int, so 12.7 becomes 12, and mapped to an amount by the MySlideAmount kept
        /// in Tag. The cast throws if Tag holds another type.
        /// </summary>
        private void SlideCustomAmount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            DoTrace.In();
            DoTrace.Tag("SlideCustomAmount_ValueChanged()");
            if ((lock_guide == 0) && (lock_custom == 0))
            {
                decimal value;
                value = ((MySlideAmount)SlideCustomAmount.Tag).Value((int)SlideCustomAmount.Value);
                CustomPremium(value);
            }
            DoTrace.Out();
        }

        private void RadioCustomMature_Checked(object sender, RoutedEventArgs e)
        {
            ResolveCustom();
        }

        private void RadioCustomEndow_Checked(object sender, RoutedEventArgs e)
        {
            ResolveCustom();
        }

        /// <summary>
        /// Maps the slider position to an age through the MySlideAge in Tag, under the same lock
        /// guards as the amount slider. Each checked mode computes a premium from that age and
        /// passes it to CustomPremium; with neither radio checked, nothing happens.
        /// </summary>
        private void SlideCustomAge_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            DoTrace.In();
            DoTrace.Tag("SlideCustomAge_ValueChanged()");
            
            if ((lock_guide == 0) && (lock_custom == 0))
            {
                int age;
                decimal ra;
                decimal re;
                age = ((MySlideAge)SlideCustomAge.Tag).Value((int)SlideCustomAge.Value);
                if (RadioCustomMature.IsChecked == true)
                {
                    ra = CustomMature(age);
                    CustomPremium(ra);
                }
                if (RadioCustomEndow.IsChecked == true)
                {
                    re = CustomEndow(age);
                    CustomPremium(re);
                }
            }
            DoTrace.Out();
        }

        private void PushGuideCustom_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushGuideCustom_Click()");

            decimal value;

            NoValue();
            ShowItem1035(0);
            ShowItemPremium(0);
            // Uses the custom_prem value rather than a GuideOut entry.
            value = custom_prem;
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                MP[age] = value;
                MW[age] = 0;
            }
            ShowArrayMP();
            ShowArrayMW();
            TabMain.SelectedItem = PageSummary;
            DoTrace.Out();
        }

        private void PushGuideMax_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushGuideMax_Click()");

            decimal value;

            NoValue();
            ShowItem1035(0);
            ShowItemPremium(0);
            // The max button takes "GMP" from GuideOut.
            value = GuideOut.GetDecimal("GMP");
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                MP[age] = value;
                MW[age] = 0;
            }
            ShowArrayMP();
            ShowArrayMW();
            TabMain.SelectedItem = PageSummary;
            DoTrace.Out();
        }

        private void TextPremModal_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoValue();
        }

        private void TextPremModal_LostFocus(object sender, RoutedEventArgs e)
        {
            decimal value;

            // Copies one modal premium into MP for every age. NoValue is not repeated here because
            // TextChanged already called it.
            value = TextForm.GetDecimal(TextPremModal.Text);
            for (int age = AgeStart; age < AgeStop; ++age) MP[age] = value;
            ShowArrayMP();
        }

        /// <summary>
        /// A premium mode change calls NoGuide and then DoGuide, while the withdrawal mode handler
        /// below only calls NoValue.
        /// </summary>
        private void DropModePrem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NoGuide();
            DoGuide();
        }

        /// <summary>
        /// Opens a one-column per-age grid for MP. NoValue runs and MP is overwritten only when the
        /// dialog returns true.
        /// </summary>
        private void PushMPView_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushMPView_Click()");

            WindowView wind;
            Nullable<bool> res;

            wind = new WindowView(LoopMode.Outlay, GetFontScale(), lang_table["ViewMPCaption"]);
            wind.Owner = this;
            wind.DropFind += new CallbackDropFind(DropFind);
            wind.Reset(AgeStart, AgeStop - 1);
            wind.Add(lang_table["ViewMPAmount"], 1, 2, 0, decimal.MaxValue);
            wind.Init.Parent = Init;
            wind.Init.FileLoad(wind.IName);
            wind.Init.WindowLoad(wind, new WindowSize(WindowSizeMode.Up, 1.0, WindowSizeMode.Ratio, 0.9));
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                wind[0, age] = MP[age];
            }
            res = wind.ShowDialog();
            if (res == true)
            {
                NoValue();
                for (int age = AgeStart; age < AgeStop; ++age)
                {
                    MP[age] = wind[0, age];
                }
                ShowArrayMP();
            }
            DoTrace.Out();
        }

        /// <summary>
        /// Solves "AmountFromMinimum" from the first age's modal premium times the selected mode's
        /// ModeFreq entry. For example, MP[AgeStart] = 100 with a ModeFreq entry of 12 gives Find =
        /// 1200. This handler shows no progress meter and passes no progress callback.
        /// </summary>
        private void PushFindMin_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushFindMin_Click()");

            PullAmountIn(false);
            AmountIn["Find"] = MP[AgeStart] * ModeFreq[MyConvert.ToInt32(DropPull(DropModePrem))];
            Cursor = Cursors.Wait;
            if (p_mode == ProxyMode.Service)
            {
                ProdCalcLoad.Service(this, p_setup, ServiceURL, ServiceTimeout, ServiceGate, ServiceKey, ProdIndex, DataPerson, AmountIn, AmountOut, "AmountFromMinimum");
            }
            else
            {
                ProdCalcLoad.Invoke(RPath, Profile.GetString("ObjCalc"), Profile, DataPerson, AmountIn, AmountOut, "AmountFromMinimum");
            }
            Cursor = null;
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                DBA[age] = AmountOut.GetDecimal("DBA", age);
                DBO[age] = AmountOut.GetInt32("DBO", age);
            }
            FixArrayDB();
            ShowArrayDB();
            DoGuide();
            DoTrace.Out();
        }

        /// <summary>
        /// Same steps as the minimum solve with "AmountFromTarget". The wait cursor is reset in
        /// finally, so it is cleared even if the calculation throws.
        /// </summary>
        private void PushFindTarget_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushFindTarget_Click()");

            PullAmountIn(false);
            AmountIn["Find"] = MP[AgeStart] * ModeFreq[MyConvert.ToInt32(DropPull(DropModePrem))];
            Cursor = Cursors.Wait;
            try
            {
                if (p_mode == ProxyMode.Service)
                {
                    ProdCalcLoad.Service(this, p_setup, ServiceURL, ServiceTimeout, ServiceGate, ServiceKey, ProdIndex, DataPerson, AmountIn, AmountOut, "AmountFromTarget");
                }
                else
                {
                    ProdCalcLoad.Invoke(RPath, Profile.GetString("ObjCalc"), Profile, DataPerson, AmountIn, AmountOut, "AmountFromTarget");
                }
            }
            finally
            {
                Cursor = null;
            }
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                DBA[age] = AmountOut.GetDecimal("DBA", age);
                DBO[age] = AmountOut.GetInt32("DBO", age);
            }
            FixArrayDB();
            ShowArrayDB();
            DoGuide();
            DoTrace.Out();
        }

        /// <summary>
        /// Same steps with "AmountFromMaxLevel", plus a progress meter that finally turns off
        /// whether the call returns or throws.
        /// </summary>
        private void PushFindMaxLevel_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushFindMaxLevel_Click()");

            PullAmountIn(false);
            AmountIn["Find"] = MP[AgeStart] * ModeFreq[MyConvert.ToInt32(DropPull(DropModePrem))];
            Cursor = Cursors.Wait;
            PopupMeter pm;
            pm = new PopupMeter(UIThunk.WindowToForm(this), GetFontScale());
            try
            {
                if (p_mode == ProxyMode.Service)
                {
                    ProdCalcLoad.Service(this, p_setup, ServiceURL, ServiceTimeout, ServiceGate, ServiceKey, ProdIndex, DataPerson, AmountIn, AmountOut, "AmountFromMaxLevel");
                }
                else
                {
                    ProdCalcLoad.Invoke(RPath, Profile.GetString("ObjCalc"), Profile, DataPerson, AmountIn, AmountOut, "AmountFromMaxLevel", pm.CallbackProgress);
                }
            }
            finally
            {
                pm.MeterOff();
                Cursor = null;
            }
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                DBA[age] = AmountOut.GetDecimal("DBA", age);
                DBO[age] = AmountOut.GetInt32("DBO", age);
            }
            FixArrayDB();
            ShowArrayDB();
            DoGuide();
            DoTrace.Out();
        }

        private void TextWithModal_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoValue();
        }

        /// <summary>
        /// Copies one modal withdrawal into MW for every age and shows it, with NoValue already
        /// called by TextChanged.
        /// </summary>
        private void TextWithModal_LostFocus(object sender, RoutedEventArgs e)
        {
            decimal value;
            value = TextForm.GetDecimal(TextWithModal.Text);
            for (int age = AgeStart; age < AgeStop; ++age) MW[age] = value;
            ShowArrayMW();
        }

        private void DropModeWith_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NoValue();
        }

        /// <summary>
        /// Opens a one-column per-age grid for MW. NoValue runs and MW is overwritten only when the
        /// dialog returns true.
        /// </summary>
        private void PushMWView_Click(object sender, RoutedEventArgs e)
        {
            DoTrace.In();
            DoTrace.Tag("PushMPView_Click()");

            WindowView wind;
            Nullable<bool> res;

            wind = new WindowView(LoopMode.Outlay, GetFontScale(), lang_table["ViewMWCaption"]);
            wind.Owner = this;
            wind.DropFind += new CallbackDropFind(DropFind);
            wind.Reset(AgeStart, AgeStop - 1);
            wind.Add(lang_table["ViewMWAmount"], 1, 2, 0, decimal.MaxValue);
            wind.Init.Parent = Init;
            wind.Init.FileLoad(wind.IName);
            wind.Init.WindowLoad(wind, new WindowSize(WindowSizeMode.Up, 1.0, WindowSizeMode.Ratio, 0.9));
            for (int age = AgeStart; age < AgeStop; ++age)
            {
                wind[0, age] = MW[age];
            }
            res = wind.ShowDialog();
            if (res == true)
            {
                NoValue();
                for (int age = AgeStart; age < AgeStop; ++age)
                {
                    MW[age] = wind[0, age];
                }
                ShowArrayMW();
            }
            DoTrace.Out();
        }

        /// <summary>
        /// Every compliance option change, including checking or clearing AllowMEC, calls only
        /// NoComply.
        /// </summary>
        private void RadioComplyDecrease_Checked(object sender, RoutedEventArgs e)
        {
            NoComply();
        }

        private void RadioComplyIncrease_Checked(object sender, RoutedEventArgs e)
        {
            NoComply();
        }

        private void CheckAllowMEC_Checked(object sender, RoutedEventArgs e)
        {
            NoComply();
        }

        private void CheckAllowMEC_Unchecked(object sender, RoutedEventArgs e)
        {
            NoComply();
        }

        private void DropTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NoGuide();
            DoGuide();
        }

        /// <summary>
        /// Both Checked and Unchecked call NoGuide, then ResolveHasExtra, then DoGuide.
        /// </summary>
        private void CheckExtra_Checked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasExtra();
            DoGuide();
        }

        private void CheckExtra_Unchecked(object sender, RoutedEventArgs e)
        {
            NoGuide();
            ResolveHasExtra();
            DoGuide();
        }

        private void TextExtraAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextExtraAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            // The extra amount is rewritten as dollars with 2 decimals before DoGuide runs.
            TextExtraAmount.Text = TextForm.SetDollar(TextForm.GetDecimal(TextExtraAmount.Text), 2);
            DoGuide();
        }

        private void TextExtraYears_TextChanged(object sender, TextChangedEventArgs e)
        {
            NoGuide();
        }

        private void TextExtraYears_LostFocus(object sender, RoutedEventArgs e)
        {
            // The extra years are rewritten as a whole number before DoGuide runs.
            TextExtraYears.Text = TextForm.SetInteger(TextForm.GetInt32(TextExtraYears.Text));
            DoGuide();
        }

        /// <summary>
        /// A change of graph series calls NoGraphMake every time. It redraws at once only while
        /// GridGraph is visible; otherwise drawing waits for a later DoGraphShow.
        /// </summary>
        private void RadioGraphAccountValue_Checked(object sender, RoutedEventArgs e)
        {
            NoGraphMake();
            if (GridGraph.IsVisible)
            {
                DoGraphShow();
            }
        }

        private void RadioGraphDeathBenefit_Checked(object sender, RoutedEventArgs e)
        {
            NoGraphMake();
            if (GridGraph.IsVisible)
            {
                DoGraphShow();
            }
        }
    }
}

/*
 * Builds the window's calculation input packets from the form, and fills the form back from a
 * saved packet. Each Pull method resets its packet, then runs the shared Read helpers in a fixed
 * order. It passes mute down so their validation exceptions are not thrown. Several packets also
 * get the GuideOut packet under Guidelines, so whatever those pulls carry is the guideline result
 * at call time. PushDataIn goes the other way: for each rider it sets the checkbox, calls its
 * Resolve method, and only then fills the detail fields. PullDataIn also checks the first-year
 * premium total and writes display summaries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Validation = Library.Validation;
using Library;

namespace ULWindow
{
    public partial class ULWindow
    {
        /// <summary>
        /// Unlike the other pulls, this reads the exchange amount on its own rather than the whole
        /// outlay, and it stores no Guidelines entry.
        /// </summary>
        void PullGuideIn(bool mute)
        {
            DoTrace.In();
            DoTrace.Tag("PullGuideIn()");
            GuideIn.Reset();
            ReadCommon(mute,GuideIn);
            ReadRider(mute,GuideIn);
            ReadCoverage(mute,GuideIn);
            Read1035(mute,GuideIn);
            ReadModePrem(mute,GuideIn);
            DoTrace.Out();
        }

        void PullOptionIn(bool mute)
        {
            DoTrace.In();
            DoTrace.Tag("PullOptionIn()");
            OptionIn.Reset();
            ReadCommon(mute,OptionIn);
            ReadRider(mute,OptionIn);
            ReadCoverage(mute,OptionIn);
            ReadModePrem(mute,OptionIn);
            // The guideline results are stored as one nested value under Guidelines.
            OptionIn["Guidelines"]=GuideOut;
            DoTrace.Out();
        }

        void PullCustomIn(bool mute)
        {
            DoTrace.In();
            DoTrace.Tag("PullCustomIn()");
            CustomIn.Reset();
            ReadCommon(mute,CustomIn);
            ReadRider(mute,CustomIn);
            ReadCoverage(mute,CustomIn);
            ReadModePrem(mute,CustomIn);
            CustomIn["Guidelines"]=GuideOut;
            DoTrace.Out();
        }

        void PullComplyIn(bool mute)
        {
            DoTrace.In();
            DoTrace.Tag("PullComplyIn()");
            ComplyIn.Reset();
            ReadCommon(mute,ComplyIn);
            ReadRider(mute,ComplyIn);
            ReadCoverage(mute,ComplyIn);
            // ReadMP, inside ReadOutlay, looks up HasW and WMode in this same packet, so ReadRider
            // must already have run.
            ReadOutlay(mute,ComplyIn);
            ReadOptions(mute,ComplyIn);
            ComplyIn["Guidelines"]=GuideOut;
            DoTrace.Out();
        }

        /// <summary>
        /// Reads only the common, rider and coverage fields: no premiums, modes or guideline
        /// results.
        /// </summary>
        void PullAmountIn(bool mute)
        {
            DoTrace.In();
            DoTrace.Tag("PullAmountIn()");
            AmountIn.Reset();
            ReadCommon(mute,AmountIn);
            ReadRider(mute,AmountIn);
            ReadCoverage(mute,AmountIn);
            DoTrace.Out();
        }

        void PullFindIn(bool mute)
        {
            DoTrace.In();
            DoTrace.Tag("PullFindIn()");
            FindIn.Reset();
            ReadCommon(mute,FindIn);
            ReadRider(mute,FindIn);
            ReadCoverage(mute,FindIn);
            ReadOutlay(mute,FindIn);
            ReadOptions(mute,FindIn);
            FindIn["Guidelines"]=GuideOut;
            DoTrace.Out();
        }

        /// <summary>
        /// Fills the form from DataIn section by section. A rider is skipped entirely when its
        /// checkbox is disabled. Its detail fields are written only when the box is still checked
        /// after its Resolve call.
        /// </summary>
        void PushDataIn()
        {
            DoTrace.In();
            DoTrace.Tag("PushDataIn()");

            // Waiver of Charges
            DoTrace.Tag("PushDataIn() - Riders");
            if (CheckW.IsEnabled)
            {
                CheckW.IsChecked=DataIn.GetBoolean("HasW");
                ResolveHasW();
                // Tests the checkbox again after ResolveHasW rather than the stored flag, so the
                // state left by Resolve decides whether details load.
                if (CheckW.IsChecked==true)
                {
                    // WMode 1 selects a fixed benefit, and any other value selects the charges
                    // option.
                    switch (DataIn.GetInt32("WMode"))
                    {
                        default:
                            RadioWCharges.IsChecked=true;
                            break;
                        case 1:
                            RadioWBenefit.IsChecked=true;
                            break;
                    }
                    ResolveWBenefit();
                    // The benefit amount is written only in benefit mode, with two decimals.
                    if (RadioWBenefit.IsChecked==true)
                    {
                        TextWBenefit.Text=
                            TextForm.SetDollar(DataIn.GetDecimal("WBenefit"),2);
                    }
                    DropFind(DropWRating,DataIn.GetInt32("WRating"));
                }
            }

            // Disability Benefit Rider
            if (CheckDBR.IsEnabled)
            {
                CheckDBR.IsChecked=DataIn.GetBoolean("HasDBR");
                ResolveHasDBR();
                if (CheckDBR.IsChecked==true)
                {
                    TextDBRBenefit.Text=
                        TextForm.SetDollar(DataIn.GetDecimal("DBRBenefit"),2);
                    DropFind(DropDBRRating,DataIn.GetInt32("DBRRating"));
                }
            }

            // Accident Benefit Rider
            if (CheckADB.IsEnabled)
            {
                CheckADB.IsChecked=DataIn.GetBoolean("HasADB");
                ResolveHasADB();
                if (CheckADB.IsChecked==true)
                {
                    // The accident amount shows whole dollars, unlike the two-decimal benefit
                    // fields.
                    TextADBAmount.Text=
                        TextForm.SetDollar(DataIn.GetDecimal("ADBAmount"),0);
                    DropFind(DropADBRating,DataIn.GetInt32("ADBRating"));
                }
            }

            // Child Term Rider
            if (CheckCR.IsEnabled)
            {
                CheckCR.IsChecked=DataIn.GetBoolean("HasCR");
                ResolveHasCR();
                if (CheckCR.IsChecked==true)
                {
                    TextCRUnits.Text=
                        TextForm.SetInteger(DataIn.GetInt32("CRUnits"));
                    TextCRYears.Text=
                        TextForm.SetInteger(DataIn.GetInt32("CRYears"));
                }
            }

            // Term Amount Rider
            if (CheckTR.IsEnabled)
            {
                CheckTR.IsChecked=DataIn.GetBoolean("HasTR");
                ResolveHasTR();
                if (CheckTR.IsChecked==true)
                {
                    TextTRAmount.Text=
                        TextForm.SetDollar(DataIn.GetDecimal("TRAmount"),0);
                    TextTRYears.Text=
                        TextForm.SetInteger(DataIn.GetInt32("TRYears"));
                    RadioNameTagSet(ControlProduct(),
                        DataIn.GetString("TRProduct"));
                }
            }

            // Additional Insured Riders
            if (CheckAIR.IsEnabled)
            {
                // The count comes from the AIR array size, or 0 when the array is absent, and that
                // count alone sets the checkbox.
                int k=0;
                if (DataIn.TestArray("AIR"))
                {
                    k=DataIn.SizeArray("AIR");
                }
                CheckAIR.IsChecked=k>0;
                ResolveHasAIR();
                if (k>0)
                {
                    // Replaces the in-memory list with the saved packets, then sorts it, applies
                    // AIRMax and shows the first entry. The ref value passed to AIRSort is not
                    // used here.
                    air_list.Clear();
                    for (int i=0;i<k;i++)
                    {
                        air_list.Add(DataIn.GetPacket("AIR",i));
                    }
                    int d=0;
                    AIRSort(ref d);
                    AIRMax();
                    AIRShow(0);
                }
            }

            // Calculation Options
            DoTrace.Tag("PushDataIn() - Options");
            DropFind(DropClass,DataIn.GetInt32("Class"));
            // The schedules run from AgeStart up to but not including AgeStop. Any death benefit
            // option code other than 2 becomes option 1.
            for (int i=AgeStart;i<AgeStop;i++)
            {
                DBA[i]=DataIn.GetDecimal("DBA",i);
                switch (DataIn.GetInt32("DBO",i))
                {
                    default:
                        DBO[i]=1;
                        break;
                    case 2:
                        DBO[i]=2;
                        break;
                }
            }
            FixArrayDB();
            ShowArrayDB();

            // Outlay
            DoTrace.Tag("PushDataIn() - Premiums");
            ShowItem1035(DataIn.GetDecimal("Exchange"));
            ShowItemPremium(DataIn.GetDecimal("Premium"));
            for (int i=AgeStart;i<AgeStop;i++)
            {
                // Negative saved premiums and withdrawals are clamped to zero, so -50 becomes 0.
                MP[i]=Math.Max(0.0M,DataIn.GetDecimal("MP",i));
            }
            ShowArrayMP();
            DropFind(DropModePrem,DataIn.GetInt32("ModePrem"));
            for (int i=AgeStart;i<AgeStop;i++)
            {
                MW[i]=Math.Max(0.0M,DataIn.GetDecimal("MW",i));
            }
            ShowArrayMW();
            DropFind(DropModeWith,DataIn.GetInt32("ModeWith"));

            // Guideline Options
            DoTrace.Tag("PushDataIn() - Guideline options");
            // Comply mode 1 selects increase and anything else selects decrease, matching the 0 or
            // 1 that ReadOptions writes.
            switch (DataIn.GetInt32("ComplyMode"))
            {
                default:
                    RadioComplyDecrease.IsChecked=true;
                    break;
                case 1:
                    RadioComplyIncrease.IsChecked=true;
                    break;
            }
            if (CheckAllowMEC.IsEnabled)
            {
                CheckAllowMEC.IsChecked=DataIn.GetBoolean("AllowMEC");
            }

            // Special Situation   
            DoTrace.Tag("PushDataIn() - Special");
            DropFind(DropTable,DataIn.GetInt32("Table"));
            // Unlike the riders, the extra-rating box is set without checking whether it is
            // enabled.
            CheckExtra.IsChecked=DataIn.GetBoolean("HasExtra");
            ResolveHasExtra();
            if (CheckExtra.IsChecked==true)
            {
                TextExtraAmount.Text=TextForm.SetDollar(
                    DataIn.GetDecimal("ExtraAmount"),2);
                TextExtraYears.Text=
                    TextForm.SetInteger(DataIn.GetInt32("ExtraYears"));
            }
            DoTrace.Out();
        }

        /// <summary>
        /// Reads every section into DataIn. Unless mute is set, it then rejects a first-year outlay
        /// that is zero or below the guideline minimum. Last, it stores display strings for the
        /// amount and premium.
        /// </summary>
        void PullDataIn(bool mute)
        {
            DoTrace.In();
            DoTrace.Tag("PullDataIn()");
            DataIn.Reset();
            ReadCommon(mute,DataIn);
            ReadRider(mute,DataIn);
            ReadCoverage(mute,DataIn);
            ReadOutlay(mute,DataIn);
            ReadOptions(mute,DataIn);
            DataIn["Guidelines"]=GuideOut;

            // Only the AgeStart entries of the death benefit and premium schedules feed the checks
            // and the summary.
            decimal DBAmount=DataIn.GetDecimal("DBA",AgeStart);
            decimal ExAmount=DataIn.GetDecimal("Exchange");
            decimal PrAmount=DataIn.GetDecimal("Premium");
            decimal MPAmount=DataIn.GetDecimal("MP",AgeStart);
            int ModePrem=DataIn.GetInt32("ModePrem");

            // The outlay is exchange plus down payment plus the first modal premium. A zero total
            // throws ValidPremiumTotal pointing at the premium box.
            if ((ExAmount+PrAmount+MPAmount)==0.0M && !mute)
            {
                throw new Validation(((StringTable)lang_table)["ValidPremiumTotal"],TextPremium);
            }
            // The same total is compared with MMP from GuideOut. For example, 1000 + 0 + 100
            // against an MMP of 1500 throws ValidPremiumMin.
            if ((ExAmount+PrAmount+MPAmount)<GuideOut.GetDecimal("MMP") && !mute)
            {
                throw new Validation(((StringTable)lang_table)["ValidPremiumMin"],TextPremium);
            }

            string st_pull_db=TextForm.SetDollar(DBAmount,0);
            // Joins the nonzero parts with commas. An exchange of 5000 and a modal premium of 100
            // at mode 1 give the formatted 5000 with " Transfer", then the formatted 100 followed
            // by the text stored under ModePrem1.
            string st_pull_pr=string.Empty;
            if (ExAmount>0.0M)
            {
                if (st_pull_pr.Length>0) st_pull_pr+=", ";
                st_pull_pr+=TextForm.SetDollar(ExAmount,0)+" Transfer";
            }
            if (PrAmount>0.0M)
            {
                if (st_pull_pr.Length>0) st_pull_pr+=", ";
                st_pull_pr+=TextForm.SetDollar(PrAmount,0)+" Down";
            }
            if (MPAmount>0.0M)
            {
                string m=((StringTable)lang_table)["ModePrem"+ModePrem.ToString()];
                if (st_pull_pr.Length>0) st_pull_pr+=", ";
                st_pull_pr+=TextForm.SetDollar(MPAmount,0)+" "+m;
            }

            DataIn["TextAmount"]=st_pull_db;
            DataIn["TextPremium"]=st_pull_pr;
            DoTrace.Out();
        }
    }
}

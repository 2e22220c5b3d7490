/*
 * Reads the rider part of the form into a packet and checks the riders against the product
 * profile. ReadRider runs the rider reads in a fixed order. Term and additional insured amounts
 * are checked against a range from a profile rooted at the chosen product, and against a multiple
 * of the first-year death benefit. When that multiple is exceeded, the user chooses to raise the
 * base, cut the rider amount or stop. Raising the base writes DBA directly.
 */
using System;
using System.Windows;
using Library;

namespace ULWindow
{
    public partial class ULWindow
    {
        void ReadCR(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadCR()");
            // An unchecked box writes only HasCR=false. A checked one validates units and years,
            // and when mute is set it stores them even if out of range.
            if (CheckCR.IsChecked==true)
            {
                d["HasCR"]=true;
                int units=TextForm.GetInt32(TextCRUnits.Text);
                int uMin=
                    Profile.GetInt32("CR().MinUnits");
                int uMax=
                    Profile.GetInt32("CR().MaxUnits");
                // Units must lie between MinUnits and MaxUnits, both inclusive.
                if (units<uMin || units>uMax)
                {
                    if (!mute)
                    {
                        string s=((StringTable)lang_table)["ValidCRUnits"];
                        s=s.Replace("$Min",TextForm.SetInteger(uMin));
                        s=s.Replace("$Max",TextForm.SetInteger(uMax));
                        throw new Validation(s,TextCRUnits);
                    }
                }
                int years=TextForm.GetInt32(TextCRYears.Text);
                int yMin=1;
                // The upper bound on years is the smaller of the years left until the rider's
                // expiry age and the profile's own age limit. For example, an expiry age of 65 and
                // a limit of 25 with AgeStart 45 give 20.
                int yMax=Math.Min(
                    Profile.GetInt32("CR().Expire")-AgeStart,
                    Profile.GetInt32("CR().Age().Expire"));
                if (years<yMin || years>yMax)
                {
                    if (!mute)
                    {
                        string s=((StringTable)lang_table)["ValidCRYears"];
                        s=s.Replace("$Min",TextForm.SetInteger(yMin));
                        s=s.Replace("$Max",TextForm.SetInteger(yMax));
                        throw new Validation(s,TextCRYears);
                    }
                }
                d["CRUnits"]=units;
                d["CRYears"]=years;
            }
            else
            {
                d["HasCR"]=false;
            }
            DoTrace.Out();
        }

        void ReadTR(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadTR()");
            if (CheckTR.IsChecked==true)
            {
                string tr_product=RadioNameTagGet(ControlProduct());
                // The amount range and the expiry age are read through a ProdProfile whose Root is
                // set to the chosen product. MaxMult is read from the window's own Profile.
                ProdProfile profile=new ProdProfile();
                profile.Import(Profile);
                profile.Root="Product("+tr_product+")";
                decimal tr_amount=TextForm.GetDecimal(TextTRAmount.Text);
                // HomeOffice skips only the amount checks; the years check below always runs.
                if (!HomeOffice)
                {
                    MyRange range=GetRangeDB(profile,
                        MyConvert.ToInt32(DropPull(DropClass)));
                    int mult_db=Profile.GetInt32("TermAmount().MaxMult");
                    if (!range.IsValid(tr_amount))
                    {
                        string s=((StringTable)lang_table)["ValidTRAmount"];
                        s=s.Replace("$Min",TextForm.SetDollar(range.Min,0));
                        s=s.Replace("$Max",TextForm.SetDollar(range.Max,0));
                        throw new Validation(s,TextTRAmount);
                    }
                    // The cap is the first-year base times MaxMult, floored. A base of 100000 with
                    // a multiple of 4 caps the rider at 400000.
                    if (tr_amount>Math.Floor(DBA[AgeStart]*mult_db))
                    {
                        string m=((StringTable)lang_table)["ValidTRAmountResolve"];
                        m=m.Replace("$Mult",mult_db.ToString());
                        m=m.Replace("$Base",
                            TextForm.SetDollar(DBA[AgeStart],0));
                        // 0 raises every year's base to the rider amount divided by the multiple,
                        // rounded up, so 450000 over 4 gives 112500. 1 cuts the rider to the cap
                        // and shows it. 2 throws a validation with an empty message on the amount
                        // box. Other values change nothing.
                        switch (GetActionAmount(m))
                        {
                            case 0:
                                decimal val=Math.Ceiling(
                                    tr_amount/mult_db);
                                for (int i=AgeStart;i<AgeStop;i++)
                                {
                                    DBA[i]=val;
                                }
                                ShowArrayDB();
                                break;
                            case 1:
                                tr_amount=Math.Floor(
                                    DBA[AgeStart]*mult_db);
                                TextTRAmount.Text=
                                    TextForm.SetDollar(tr_amount,0);
                                break;
                            case 2:
                                throw new Validation(string.Empty,
                                    TextTRAmount);
                        }
                    }
                }
                int age_expire=profile.GetInt32("Age().Expire");
                int years_min=1;
                // Years run from 1 to the product's expiry age minus AgeStart, so an expiry of 70
                // with AgeStart 45 allows 1 to 25.
                int years_max=age_expire-AgeStart;
                int tr_years=TextForm.GetInt32(TextTRYears.Text);
                if (tr_years<years_min || tr_years>years_max)
                {
                    string s=((StringTable)lang_table)["ValidTRYears"];
                    s=s.Replace("$Min",TextForm.SetInteger(years_min));
                    s=s.Replace("$Max",TextForm.SetInteger(years_max));
                    throw new Validation(s,TextTRYears);
                }
                // Store  data
                d["HasTR"]=true;
                d["TRAmount"]=tr_amount;
                d["TRYears"]=tr_years;
                d["TRProduct"]=tr_product;
            }
            else
            {
                d["HasTR"]=false;
            }
            DoTrace.Out();
        }

        void ReadAIR(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadAIR()");
            // Each additional insured is checked in list order and stored under index i of AIR. A
            // checked box with an empty list throws ValidAIR pointing at PushAIRAdd.
            if (CheckAIR.IsChecked==true)
            {
                int k=air_list.Count;
                if (k>0)
                {
                    for (int i=0;i<k;i++)
                    {
                        Packet air=(Packet)air_list[i];
                        string air_name=air.GetString("Name");
                        string air_product=air.GetString("Product");
                        ProdProfile profile=new ProdProfile();
                        profile.Import(Profile);
                        profile.Root="Product("+air_product+")";
                        decimal air_amount=air.GetDecimal("Amount");
                        if (!HomeOffice)
                        {
                            // The range uses the insured's own class and product, but the cap
                            // multiple comes from TermAmount().MaxMult of the window's profile, as
                            // for the term rider.
                            MyRange range=
                                GetRangeDB(profile,
                                air.GetInt32("Class"));
                            int mult_db=Profile.GetInt32("TermAmount().MaxMult");
                            if (!range.IsValid(air_amount))
                            {
                                string s=((StringTable)lang_table)["ValidAIRAmount"];
                                s=s.Replace("$Name",air_name);
                                s=s.Replace("$Min",TextForm.SetDollar(range.Min,0));
                                s=s.Replace("$Max",TextForm.SetDollar(range.Max,0));
                                // Selects row i in the ledger before throwing, so the failing
                                // insured is the one shown.
                                LedgerAIR.SelectedY=i;
                                throw new Validation(s,PushAIREdit);
                            }
                            if (air_amount>Math.Floor(DBA[AgeStart]*mult_db))
                            {
                                string m=((StringTable)lang_table)["ValidAIRAmountResolve"];
                                m=m.Replace("$Name",air_name);
                                m=m.Replace("$Mult",mult_db.ToString());
                                m=m.Replace("$Base",
                                    TextForm.SetDollar(DBA[AgeStart],0));
                                switch (GetActionAmount(m))
                                {
                                    // Raising the base changes DBA for the rest of the loop, so
                                    // later insureds are checked against the higher cap.
                                    case 0:
                                        decimal val=Math.Ceiling(
                                            air_amount/mult_db);
                                        for (int j=AgeStart;j<AgeStop;j++)
                                        {
                                            DBA[j]=val;
                                        }
                                        ShowArrayDB();
                                        break;
                                    case 1:
                                        air_amount=Math.Floor(
                                            DBA[AgeStart]*mult_db);
                                        // The cut amount is written back into the list's packet,
                                        // so it remains after this read.
                                        air["Amount"]=air_amount;
                                        AIRShow(i);
                                        break;
                                    case 2:
                                        LedgerAIR.SelectedY=i;
                                        throw new Validation(string.Empty,
                                            PushAIREdit);
                                }
                            }
                        }
                        d["AIR",i]=air;
                    }
                }
                else
                {
                    string s=((StringTable)lang_table)["ValidAIR"];
                    throw new Validation(s,PushAIRAdd);
                }
            }
            DoTrace.Out();
        }

        /// <summary>
        /// Callers run this before ReadCoverage, so a base raised by ReadTR or ReadAIR is what
        /// ReadDB later validates and stores.
        /// </summary>
        void ReadRider(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadRider()");
            ReadW(mute,d);
            ReadDBR(mute,d);
            ReadCCR(mute,d);
            ReadADB(mute,d);
            ReadCR(mute,d);
            ReadTR(mute,d);
            ReadAIR(mute,d);
            DoTrace.Out();
        }
    }
}

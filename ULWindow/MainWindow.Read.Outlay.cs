/*
 * Reads the outlay section into a packet: exchange amount, down premium, premium and withdrawal
 * modes, and their yearly schedules. ReadOutlay calls the parts in a fixed order, with the premium
 * mode read before the modal premium check, which divides by that mode's frequency. A second
 * premium check reads the waiver fields from the same packet, so callers read riders before
 * outlay.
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
        void Read1035(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("Read1035()");
            d["Exchange"]=TextForm.GetDecimal(Text1035.Text);
            DoTrace.Out();
        }

        void ReadPremium(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadPremium()");
            d["Premium"]=TextForm.GetDecimal(TextPremium.Text);
            DoTrace.Out();
        }

        void ReadModePrem(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadModePrem()");
            d["ModePrem"]=MyConvert.ToInt32(DropPull(DropModePrem));
            DoTrace.Out();
        }

        void ReadMP(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadMP()");
            // Turns the profile's annual minimum into a per-payment minimum rounded up to the
            // cent. An annual minimum of 100 at frequency 12 gives ceiling(833.33)/100 = 8.34.
            MyRange range=GetRangeMP(Profile);
            range.Min=Math.Ceiling(range.Min/(decimal)ModeFreq[
                MyConvert.ToInt32(
                DropPull(DropModePrem))]*100.0M)/100.0M;
            for (int i=AgeStart;i<AgeStop;i++)
            {
                // HomeOffice users and mute skip the check, and the first failing year throws.
                if (!HomeOffice && !range.IsValid(MP[i]) && !mute)
                {
                    string s=((StringTable)lang_table)["ValidMP"];
                    s=s.Replace("$Min",TextForm.SetDollar(range.Min,2));
                    s=s.Replace("$Max",TextForm.SetDollar(range.Max,0));
                    Control c;
                    if (TextPremModal.IsEnabled) c=TextPremModal;
                    else                         c=PushMPView;
                    throw new Validation(s,c);
                }
                d["MP",i]=MP[i];
            }
            // With a waiver paying a fixed benefit, each modal premium must cover twelve months of
            // that benefit spread over the mode. A benefit of 50 is 600 a year, so at frequency 4
            // the floor is 150.00.
            if (d.GetBoolean("HasW") && d.GetInt32("WMode")==1)
            {
                decimal val=d.GetDecimal("WBenefit")*12.0M;
                decimal min=Math.Ceiling(val/(decimal)ModeFreq[
                    MyConvert.ToInt32(
                    DropPull(DropModePrem))]*100.0M)/100.0M;
                for (int i=AgeStart;i<AgeStop;i++)
                {
                    // This compares the MP values just stored in the packet.
                    if (d.GetDecimal("MP",i)<min && !mute)
                    {
                        string s=((StringTable)lang_table)["ValidWOP"];
                        s=s.Replace("$Min",TextForm.SetDollar(min,2));
                        Control c;
                        if (TextPremModal.IsEnabled) c=TextPremModal;
                        else                         c=PushMPView;
                        throw new Validation(s,c);
                    }
                }
            }
            DoTrace.Out();
        }

        void ReadModeWith(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadModeWith()");
            d["ModeWith"]=MyConvert.ToInt32(DropPull(DropModeWith));
            DoTrace.Out();
        }

        void ReadMW(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadMW()");
            // Withdrawals get no mode scaling; the range applies to each year's entry as is.
            MyRange range=GetRangeMW(Profile);
            for (int i=AgeStart;i<AgeStop;i++)
            {
                if (!HomeOffice && !range.IsValid(MW[i]) && !mute)
                {
                    string s=((StringTable)lang_table)["ValidMW"];
                    s=s.Replace("$Min",TextForm.SetDollar(range.Min,2));
                    s=s.Replace("$Max",TextForm.SetDollar(range.Max,0));
                    Control c;
                    if (TextWithModal.IsEnabled) c=TextWithModal;
                    else                         c=PushMWView;
                    throw new Validation(s,c);
                }
                d["MW",i]=MW[i];
            }
            DoTrace.Out();
        }

        void ReadOutlay(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadOutlay()");
            Read1035(mute,d);
            ReadPremium(mute,d);
            ReadModePrem(mute,d);
            ReadMP(mute,d);
            ReadModeWith(mute,d);
            ReadMW(mute,d);
            DoTrace.Out();
        }
    }
}

/*
 * Reads the coverage part of the form into a packet: the risk class, the table rating with an
 * optional flat extra, and the death benefit schedule. ReadCoverage runs these three reads in that
 * order. ReadDB checks each year's amount against the range for the chosen class, unless the user
 * is HomeOffice or mute is set.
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
        void ReadClass(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadClass()");
            int risk=MyConvert.ToInt32(DropPull(DropClass));
            d["Class"]=risk;
            DoTrace.Out();
        }

        void ReadSpecial(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadSpecial()");
            int table=MyConvert.ToInt32(DropPull(DropTable));
            d["Table"]=table;
            // The extra amount and years are written only when the box is checked. Otherwise only
            // HasExtra=false is stored.
            if (CheckExtra.IsChecked==true)
            {
                d["HasExtra"]=true;
                d["ExtraAmount"]=
                    TextForm.GetDecimal(TextExtraAmount.Text);
                d["ExtraYears"]=
                    TextForm.GetInt32(TextExtraYears.Text);
            }
            else
            {
                d["HasExtra"]=false;
            }
            DoTrace.Out();
        }

        void ReadDB(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadDB()");
            int risk=MyConvert.ToInt32(DropPull(DropClass));
            // The range depends on the class taken from the dropdown, not on the packet.
            MyRange range=GetRangeDB(Profile,risk);
            for (int i=AgeStart;i<AgeStop;i++)
            {
                if (!HomeOffice && !range.IsValid(DBA[i]) && !mute)
                {
                    string s=((StringTable)lang_table)["ValidDB"];
                    s=s.Replace("$Min",TextForm.SetDollar(range.Min,0));
                    s=s.Replace("$Max",TextForm.SetDollar(range.Max,0));
                    Control c;
                    // The error points at the amount box when it is enabled, and otherwise at
                    // PushDBView.
                    if (TextDBAmount.IsEnabled) c=TextDBAmount;
                    else                        c=PushDBView;
                    throw new Validation(s,c);
                }
                // DBA and DBO are stored for each index from AgeStart up to AgeStop once that
                // index passes the check.
                d["DBA",i]=DBA[i];
                d["DBO",i]=DBO[i];
            }
            DoTrace.Out();
        }

        void ReadCoverage(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadCoverage()");
            ReadClass(mute,d);
            ReadSpecial(mute,d);
            ReadDB(mute,d);
            DoTrace.Out();
        }
    }
}

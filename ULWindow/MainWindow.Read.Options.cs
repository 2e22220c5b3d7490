/*
 * Writes the guideline compliance choice and the MEC permission from the form into a packet.
 */
using System.Windows;
using Library;

namespace ULWindow
{
    public partial class ULWindow
    {
        void ReadOptions(bool mute,Packet d)
        {
            DoTrace.In();
            DoTrace.Tag("ReadOptions()");
            // With neither radio checked, the mode stays 0, the decrease value.
            int comply_mode=0;
            if (RadioComplyDecrease.IsChecked==true) comply_mode=0;
            if (RadioComplyIncrease.IsChecked==true) comply_mode=1;
            d["ComplyMode"]=comply_mode;
            if (CheckAllowMEC.IsChecked==true)
            {
                d["AllowMEC"]=true;
            }
            else
            {
                d["AllowMEC"]=false;
            }
            DoTrace.Out();
        }
    }
}

/*
 * Copies the print page choices between the DataOptPrint packet and three checkboxes: cover,
 * ledger and graph. On push, any nonzero stored flag checks its box. On pull, each flag is written
 * as 1 or 0. When graphs are printed, a layout setting from Init is also copied for each graph
 * named in DataOut's GraphList.
 */
using System.Windows.Controls;
using Library;

namespace ULWindow
{
    public partial class ULWindow
    {
        void PushDataOptPrint()
        {
            DoTrace.In();
            DoTrace.Tag("PushDataOptPrint()");
            // Any value other than 0, such as 2, counts as checked.
            if (DataOptPrint.GetInt32("PageCover")==0)
            {
                CheckPrintCover.IsChecked=false;
            }
            else
            {
                CheckPrintCover.IsChecked=true;
            }
            if (DataOptPrint.GetInt32("PageLedger")==0)
            {
                CheckPrintLedger.IsChecked=false;
            }
            else
            {
                CheckPrintLedger.IsChecked=true;
            }
            if (DataOptPrint.GetInt32("PageGraph")==0)
            {
                CheckPrintGraph.IsChecked=false;
            }
            else
            {
                CheckPrintGraph.IsChecked=true;
            }
            DoTrace.Out();
        }

        void PullDataOptPrint(bool mute)
        {
            DoTrace.In();
            DoTrace.Tag("PullDataOptPrint()");
            DataOptPrint.Reset();

            // IsChecked is a nullable bool, so an indeterminate box is stored as 0.
            if (CheckPrintCover.IsChecked==true)
            {
                DataOptPrint["PageCover"]=1;
            }
            else
            {
                DataOptPrint["PageCover"]=0;
            }

            if (CheckPrintLedger.IsChecked==true)
            {
                DataOptPrint["PageLedger"]=1;
            }
            else
            {
                DataOptPrint["PageLedger"]=0;
            }

            if (CheckPrintGraph.IsChecked==true)
            {
                DataOptPrint["PageGraph"]=1;
                string[] graph_names=new string[0];
                // An empty GraphList adds no layout keys. "A,B" adds LayoutA and LayoutB, each
                // read from Init under the same key.
                string st_graph_list=DataOut.GetString("GraphList");
                if (st_graph_list.Length>0)
                {
                    graph_names=st_graph_list.Split(',');
                }
                foreach (string graph_name in graph_names)
                {
                    DataOptPrint["Layout"+graph_name]=
                        Init.GetString("Layout"+graph_name);
                }
            }
            else
            {
                DataOptPrint["PageGraph"]=0;
            }
            DoTrace.Out();
        }
    }
}

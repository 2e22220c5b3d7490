/*
 * The README's example for graphs: runs ULCalc (Values) for a sample case from the program folder
 * and draws one of its charts with ULGraph.
 *   mono ChartPng.exe <Graph> <file.png> [theme]   writes the chart at 800x600 as a PNG
 *   mono ChartPng.exe <Graph> --view               shows it in FormGraphView (prints the layout)
 * Graph: AccountValue, DeathBenefit, TotalPaid or TotalIncome.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Library;

namespace ChartPng
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("mono ChartPng.exe <Graph> <file.png> [theme] | <Graph> --view");
                return 2;
            }
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            ProdProfile profile = new ProdProfile();
            profile.LoadResource(dir + "Product_UL.NETRes");
            profile.Root = "Product(UL1)";

            // A 45-year-old male in Texas, 250,000 face, twice the target premium monthly and
            // 2,000 a year withdrawn from 65 to 74.
            Packet person = new Packet();
            person["ClientName"] = "Pat Example";
            person["ClientAge"] = 45;
            person["ClientSex"] = 0;
            person["ClientStateCode"] = "TX";
            Packet din = new Packet();
            din["Class"] = 1;
            din["DBA"] = 250000m;
            din["DBO"] = 1;
            din["ModePrem"] = 3;
            din["ModeWith"] = 0;
            for (int age = 65; age < 75; age++)
                din["MW", age] = 2000m;
            Packet guide = new Packet();
            ProdCalcLoad.Invoke(dir, profile.GetString("ObjCalc"), profile, person, din, guide, "Guidelines");
            din["Guidelines"] = guide;
            din["MP"] = guide.GetDecimal("TMP") * 2;
            Packet dout = new Packet();
            ProdCalcLoad.Invoke(dir, profile.GetString("ObjCalc"), profile, person, din, dout, "Values");

            bool view = args[1] == "--view";
            Packet option = new Packet();
            option["Graph"] = args[0];
            option["Theme"] = (args.Length > 2) ? int.Parse(args[2]) : (view ? 0 : 1);
            Graph graph = new Graph();
            ProdGraphLoad.Invoke(dir, profile.GetString("ObjGraph"), profile, person, din, dout, option, graph);

            if (view)
            {
                FormGraphView form = new FormGraphView();
                form.Init.Parent = new InitFile();
                form.TheGraph = graph;
                Console.WriteLine(form.ShowDialog() + " " + graph.Layout);
            }
            else
            {
                graph.Draw(800, 600).Save(args[1], ImageFormat.Png);
            }
            return 0;
        }
    }
}

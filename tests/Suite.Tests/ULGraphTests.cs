/*
 * Draws the UL graph plug-in's charts through ProdGraphLoad.Invoke from a real ULCalc Values run
 * and checks them pixel by pixel. Values builds the run, Chart asks for one named graph with a
 * theme and an optional layout, and Top scans one column of a drawn bitmap for a series colour.
 * The first test predicts each series' height from the data and the axis scale and compares it
 * with what Top finds. The other tests check how layout, theme and name are handled, and that the
 * service draws the same picture as a local run.
 */
using System;
using System.Drawing;
using System.IO;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The UL graph plug-in as the window and the print plug-in reach it: ProdGraphLoad.Invoke on
    /// the built ULGraph.DLL with the output of a real ULCalc Values run.
    /// </summary>
    public class ULGraphTests
    {
        /// <summary>
        /// These are the colours the series are expected to use; Near compares with a tolerance, so
        /// softened edges still match.
        /// </summary>
        static readonly Color Pink = Color.FromArgb(255, 96, 255), Blue = Color.FromArgb(96, 96, 255),
            Red = Color.FromArgb(255, 96, 96), Green = Color.FromArgb(96, 255, 96), Yellow = Color.FromArgb(255, 255, 96);

        static ProdProfile Profile()
        {
            ProdProfile p = new ProdProfile();
            p.LoadResource(ProgramFolder.Path + "Product_UL.NETRes");
            p.Root = "Product(UL1)";
            return p;
        }

        static Packet Person()
        {
            Packet person = new Packet();
            person["ClientName"] = "Pat Example";
            person["ClientAge"] = 45;
            person["ClientSex"] = 0;
            person["ClientStateCode"] = "TX";
            return person;
        }

        /// <summary>A Values run at the target premium with yearly withdrawals from 65 to 74.</summary>
        static Packet Values(Packet person, Packet din)
        {
            ProdProfile p = Profile();
            din["Class"] = 1;
            din["DBA"] = 250000m;
            din["DBO"] = 1;
            din["ModePrem"] = 3;
            din["ModeWith"] = 0;
            // Withdrawals of 2,000 a year from 65 to 74 give the run income, and with it the
            // TotalIncome entry that the first test expects in GraphList.
            for (int age = 65; age < 75; age++)
                din["MW", age] = 2000m;
            Packet g = new Packet();
            ProdCalcLoad.Invoke(ProgramFolder.Path, p.GetString("ObjCalc"), p, person, din, g, "Guidelines");
            din["Guidelines"] = g;
            // Twice TMP is paid each month, and the first test asserts that the run does not lapse
            // (ILapse -1).
            din["MP"] = g.GetDecimal("TMP") * 2;
            Packet dout = new Packet();
            ProdCalcLoad.Invoke(ProgramFolder.Path, p.GetString("ObjCalc"), p, person, din, dout, "Values");
            return dout;
        }

        static Graph Chart(Packet person, Packet din, Packet dout, string name, int theme, string layout)
        {
            ProdProfile p = Profile();
            Packet option = new Packet();
            option["Graph"] = name;
            option["Theme"] = theme;
            if (layout != null)
                option["Layout"] = layout;
            Graph g = new Graph();
            ProdGraphLoad.Invoke(ProgramFolder.Path, p.GetString("ObjGraph"), p, person, din, dout, option, g);
            return g;
        }

        static bool Near(Color a, Color b)
        {
            // Two colours count as the same when their R, G and B differences add up to less than
            // 40.
            return Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 40;
        }

        /// <summary>
        /// Height above the plot bottom of the highest pixel of the colour in column x, or for a
        /// line of the middle of its stroke (-1: none).
        /// </summary>
        static double Top(Bitmap b, int from, int to, int x, Color c, bool line)
        {
            // GraphTests.At gives the plot's bottom point for column x, and the scan runs down
            // from 27% of the bitmap height to that point.
            Point bottom = GraphTests.At(b, from, to, x, 0);
            for (int y = (int)(b.Height * 0.27); y <= bottom.Y; y++)
                if (Near(b.GetPixel(bottom.X, y), c))
                {
                    int end = y;
                    // For a line, the scan follows the stroke downward and measures from its
                    // middle. A stroke on rows 100 to 103 above a bottom at 250 gives 250 - 101.5
                    // = 148.5.
                    while (line && Near(b.GetPixel(bottom.X, end + 1), c))
                        end++;
                    return bottom.Y - (y + end) / 2.0;
                }
            return -1;
        }

        [Fact]
        public void EachChartOfAValuesRunShowsItsSeriesWhereTheDataIs()
        {
            Packet person = Person(), din = new Packet();
            Packet dout = Values(person, din);
            Assert.Equal("AccountValue,DeathBenefit,TotalPaid,TotalIncome", dout["GraphList"]);
            Assert.Equal(-1, dout["ILapse"]);
            // The data for year x is read at index x - 1, as in the loops below.
            int from = dout.GetInt32("AgeStart") + 1, to = dout.GetInt32("AgeStop");

            // Series of each chart front to back as ULGraph adds them; lines (true) lie over all.
            var charts = new[]
            {
                new { Name = "AccountValue", Keys = new[] { "GSV", "ISV" }, Colors = new[] { Pink, Blue }, Line = new[] { false, false } },
                new { Name = "DeathBenefit", Keys = new[] { "ISV", "IDB" }, Colors = new[] { Blue, Red }, Line = new[] { false, true } },
                new { Name = "TotalPaid", Keys = new[] { "TP", "ISV", "IDB" }, Colors = new[] { Green, Blue, Red }, Line = new[] { false, false, true } },
                new { Name = "TotalIncome", Keys = new[] { "TW", "TP", "ISV" }, Colors = new[] { Yellow, Green, Blue }, Line = new[] { false, false, false } },
            };
            foreach (var chart in charts)
            {
                Graph g = Chart(person, din, dout, chart.Name, 1, null);
                Assert.Equal(chart.Name, g.Name);
                Assert.StartsWith("This graph depicts", g.Description);
                Bitmap b = g.Draw(400, 300);

                // Rows run from zero to the 1-2-5 step above the largest value, five steps or so.
                double max = 0;
                foreach (string key in chart.Keys)
                    for (int x = from; x <= to; x++)
                        max = Math.Max(max, dout.GetDouble(key, x - 1));
                // Example: a max of 180,000 gives max / 5 = 36,000 and mag = 10,000. Both 10 × mag
                // and 5 × mag cover 36,000, but 2 × mag does not, so the step is 50,000 and the
                // axis top is 200,000.
                double mag = Math.Pow(10, Math.Floor(Math.Log10(max / 5))), step = mag;
                foreach (double n in new[] { 10, 5, 2 })
                    if (max / 5 <= n * mag) step = n * mag;
                // k converts a data value into pixels above the plot bottom, for the
                // 300-pixel-high bitmap drawn above.
                double k = 300 * PlotGraph.PlotRect.Height / (Math.Ceiling(max / step) * step);

                // Every fifth column of every series that shows (not behind a fill in front of it).
                int checks = 0;
                for (int x = from + 2; x <= to; x += 5)
                {
                    for (int s = 0; s < chart.Keys.Length; s++)
                    {
                        double v = dout.GetDouble(chart.Keys[s], x - 1);
                        // A point is checked only when it is positive and below 57% of the bitmap
                        // height. A fill point must also lie more than 5 pixels from every line,
                        // and every fill listed before it must sit more than 4 pixels lower.
                        bool shows = v > 0 && v * k < 300 * 0.57;
                        for (int f = 0; f < chart.Keys.Length && !chart.Line[s]; f++)
                        {
                            double u = dout.GetDouble(chart.Keys[f], x - 1);
                            if (chart.Line[f])
                                shows &= Math.Abs(u - v) * k > 5;
                            else if (f < s)
                                shows &= u * k < v * k - 4;
                        }
                        if (!shows)
                            continue;
                        double top = Top(b, from, to, x, chart.Colors[s], chart.Line[s]);
                        // The height found must be within 4 pixels of the predicted v × k.
                        Assert.True(Math.Abs(top - v * k) <= 4, chart.Name + " " + chart.Keys[s] + " at " + x + ": " + top + " for " + v * k);
                        checks++;
                    }
                }
                // At least eight points must be checked on each chart, so a chart that hides most
                // of its series still fails.
                Assert.True(checks >= 8, chart.Name + " checked " + checks);

                string file = Path.GetTempFileName();
                g.FileOut(file);
                Graph read = new Graph();
                read.FileIn(file);
                File.Delete(file);
                // The picture redrawn from the saved file must match the original.
                GraphTests.AssertSamePicture(g.Draw(200, 150), read.Draw(200, 150));
            }
        }

        [Fact]
        public void LayoutThemeAndNameAreTakenOrRefused()
        {
            Packet person = Person(), din = new Packet();
            Packet dout = Values(person, din);

            // The name is matched without regard to case but kept as given, and the layout string
            // is kept exactly as passed.
            Graph g = Chart(person, din, dout, "totalpaid", 0, "0.3,0.05,0.9,0.1");
            Assert.Equal("0.3,0.05,0.9,0.1", g.Layout);
            Assert.Equal("totalpaid", g.Name);
            // Theme 0 keeps the dark backdrop of the screen; theme 1 fades from white.
            Assert.Equal(Color.Black.ToArgb(), g.Draw(400, 300).GetPixel(2, 2).ToArgb());
            Assert.Equal(Color.White.ToArgb(), Chart(person, din, dout, "TotalPaid", 1, "").Draw(400, 300).GetPixel(200, 0).ToArgb());

            // A theme of 2 and an unknown graph name are refused with the braced messages; ULCalc
            // loaded as a graph plug-in is refused because it does not derive from ProdGraph.
            Exception x = Assert.Throws<Exception>(() => Chart(person, din, dout, "TotalPaid", 2, null));
            Assert.Contains("{Invalid \"Theme\"}", x.Message);
            x = Assert.Throws<Exception>(() => Chart(person, din, dout, "Ledger", 0, null));
            Assert.Contains("{Graph \"Ledger\" not available}", x.Message);
            x = Assert.Throws<Exception>(() => ProdGraphLoad.Invoke(ProgramFolder.Path, "ULCalc", Profile(), person, din, dout, new Packet(), new Graph()));
            Assert.Contains("was not derived from Library.ProdGraph", x.Message);
        }

        [Fact]
        public void ServiceDrawsTheChartOnTheServerSide()
        {
            Packet person = Person(), din = new Packet();
            Packet dout = Values(person, din);
            Packet option = new Packet();
            option["Graph"] = "DeathBenefit";
            option["Theme"] = 1;
            Graph local = Chart(person, din, dout, "DeathBenefit", 1, null);
            Graph remote = new Graph();
            Exception refused = null;
            using (ServiceStandIn service = new ServiceStandIn())
            {
                ServiceStandIn.RunWithin(60, () =>
                {
                    // The service puts its result into remote, and the same option packet is then
                    // switched to an unknown graph to get a refusal.
                    ProdGraphLoad.ServiceForm(null, new ProxySetup(), service.Url, 30000, "SSL", "SSL", "UL1", person, din, dout, option, remote);
                    option["Graph"] = "Ledger";
                    refused = Record.Exception(() => ProdGraphLoad.ServiceForm(null, new ProxySetup(), service.Url, 30000, "SSL", "SSL", "UL1", person, din, dout, option, new Graph()));
                });
            }
            Assert.Equal("DeathBenefit", remote.Name);
            GraphTests.AssertSamePicture(local.Draw(200, 150), remote.Draw(200, 150));
            // The server's error wraps the plug-in's own message, which ends with the same braced
            // text that a local refusal gives.
            Assert.StartsWith("ProdGraphLoad.Service - ProdGraphLoad.Invoke - Error in class \"ULGraph\"", refused.Message);
            Assert.EndsWith("{Graph \"Ledger\" not available}", refused.Message);
        }
    }
}

/*
 * Builds one named chart for a client illustration. DoGraph checks the requested graph name from
 * the option packet against the comma-separated list in the output packet, resets the supplied
 * graph and styles it by theme, then adds series and fills them year by year from per-age arrays
 * in the output packet. The three age fields are set from the output packet on each call and are
 * read only within that same call. The graph name also chooses a fixed description text, which is
 * stored after the auto-column and auto-row calls.
 */
using Library;
using System;
using System.Drawing;

namespace ULGraph
{
    public class ULGraph : ProdGraph
    {
        /// <summary>
        /// Loaded from the output packet on every DoGraph call; AgeStart is the first array index
        /// read for each series.
        /// </summary>
        private int AgeStart;
        private int AgeStop;
        /// <summary>
        /// A value of -1 makes the series run up to AgeStop; any other value ends them after that
        /// index.
        /// </summary>
        private int ILapse;
        public ULGraph()
        {
            // Version, description and path are taken from the assembly metadata helper.
            Library.AssemblyInfo assemblyInfo = new Library.AssemblyInfo();
            this.VNum = assemblyInfo.Version.ToString();
            this.Comment = assemblyInfo.Description;
            this.RPath = assemblyInfo.RPath;
            // This assignment comes last, so VNum ends as "1" whatever the assembly version is.
            this.VNum = "1";
        }
        public override void DoGraph(Library.ProdProfile Profile, Library.Packet DataPerson, Library.Packet DataIn, Library.Packet DataOut, Library.Packet DataOption, Library.Graph TheGraph)
        {
            int i;
            // An empty or blank graph name throws "Invalid Graph" before any list check.
            string text = DataOption.GetString("Graph").Trim();
            if (text.Length > 0)
            {
                string text2 = DataOut.GetString("GraphList").Trim();
                if (text2.Length > 0)
                {
                    // Both sides are upper-cased, so the match ignores case: a list
                    // "ACCOUNTVALUE,DEATHBENEFIT" accepts "deathbenefit". Entries are split on
                    // commas only and compared as they stand.
                    string text3 = text2.ToUpper();
                    char[] separators = new char[1] { ',' };
                    if (Array.IndexOf<string>(text3.Split(separators), text.ToUpper()) == -1)
                    {
                        throw new Exception("Graph \"" + text + "\" not available");
                    }
                }
                else
                {
                    // An empty GraphList rejects every graph name.
                    throw new Exception("Graph \"" + text + "\" not available");
                }
            }
            else
            {
                throw new Exception("Invalid \"Graph\"");
            }
            // All layout and colour settings below are applied after Reset.
            TheGraph.Reset();
            TheGraph.Name = text;
            TheGraph.TitleX = 0.5f;
            TheGraph.TitleY = 0.1f;
            TheGraph.LegendX = 0.8f;
            TheGraph.LegendY = 0.15f;
            if (DataOption.TestValue("Layout"))
            {
                TheGraph.Layout = DataOption.GetString("Layout");
            }
            // Theme 0 sets only the base colour, theme 1 also sets a light fade backdrop, mask and
            // black text colours, and any other value throws.
            int num5 = DataOption.GetInt32("Theme");
            switch (num5)
            {
                case 1:
                    TheGraph.ColorOfMask = Color.FromArgb(255, 0, 255);
                    TheGraph.BackdropFade(Color.White, Color.FromArgb(232, 232, 232));
                    TheGraph.ColorOfLabel = Color.Black;
                    TheGraph.ColorOfLegend = Color.Black;
                    TheGraph.ColorOfTitle = Color.Black;
                    TheGraph.ColorOfBase = Color.FromArgb(96, 255, 255);
                    break;
                default:
                    throw new Exception("Invalid \"Theme\"");
                case 0:
                    TheGraph.ColorOfBase = Color.FromArgb(96, 255, 255);
                    break;
            }
            string[] text4 = new string[] { DataPerson.GetString("ClientName") };
            TheGraph.TitleText(text4, 0.05f);
            this.AgeStart = DataOut.GetInt32("AgeStart");
            this.AgeStop = DataOut.GetInt32("AgeStop");
            this.ILapse = DataOut.GetInt32("ILapse");
            // End bound for the loops, exclusive: with AgeStart 45, AgeStop 100 and ILapse 70 it
            // is 71, so i runs 45 to 70 and points sit at 46 to 71; with ILapse -1 it is 100 and
            // points sit at 46 to 100.
            int num6 = (this.ILapse == -1) ? this.AgeStop : (this.ILapse + 1);
            string text5 = string.Empty;
            string text6;
            // A name that passes the list check but matches none of the four below leaves the
            // graph with no series and an empty description.
            if ((text6 = text.ToUpper()) != null)
            {
                if (text6 == "ACCOUNTVALUE")
                {
                    // Each series covers AgeStart + 1 through the end bound, matching the x
                    // positions i + 1 set in the loop.
                    TheGraph.DataAdd("Guaranteed Value", this.AgeStart + 1, num6, Color.FromArgb(255, 96, 255), 2);
                    TheGraph.DataAdd("Non-Guaranteed Value", this.AgeStart + 1, num6, Color.FromArgb(96, 96, 255), 2);
                    for (i = this.AgeStart; i < num6; i++)
                    {
                        // The point at position i + 1 takes the value from array slot i, so slot
                        // 45 is plotted at 46.
                        TheGraph.SetValue("Guaranteed Value", i + 1, DataOut.GetDouble("GSV", i));
                        TheGraph.SetValue("Non-Guaranteed Value", i + 1, DataOut.GetDouble("ISV", i));
                    }
                    text5 += "This graph depicts the difference between the guaranteed year-end surrender value and the non-guaranteed year-end surrender value.  Carefully review the attached illustration for details.";
                }
                else if (text6 == "DEATHBENEFIT")
                {
                    TheGraph.DataAdd("Non-Guaranteed Value", this.AgeStart + 1, num6, Color.FromArgb(96, 96, 255), 2);
                    // The benefit series is added with a different final argument from the value
                    // series.
                    TheGraph.DataAdd("Non-Guaranteed Benefit", this.AgeStart + 1, num6, Color.FromArgb(255, 96, 96), 1);
                    for (i = this.AgeStart; i < num6; i++)
                    {
                        TheGraph.SetValue("Non-Guaranteed Value", i + 1, DataOut.GetDouble("ISV", i));
                        TheGraph.SetValue("Non-Guaranteed Benefit", i + 1, DataOut.GetDouble("IDB", i));
                    }
                    text5 += "This graph depicts the non-guaranteed year-end surrender values and death benefit shown on the attached illustration.  Carefully review the attached illustration for details.";
                }
                else if (text6 == "TOTALPAID")
                {
                    TheGraph.DataAdd("Total Premium", this.AgeStart + 1, num6, Color.FromArgb(96, 255, 96), 2);
                    TheGraph.DataAdd("Non-Guaranteed Value", this.AgeStart + 1, num6, Color.FromArgb(96, 96, 255), 2);
                    TheGraph.DataAdd("Non-Guaranteed Benefit", this.AgeStart + 1, num6, Color.FromArgb(255, 96, 96), 1);
                    for (i = this.AgeStart; i < num6; i++)
                    {
                        // TP, ISV and IDB are all read at the same index i, so the three series
                        // line up point by point.
                        TheGraph.SetValue("Total Premium", i + 1, DataOut.GetDouble("TP", i));
                        TheGraph.SetValue("Non-Guaranteed Value", i + 1, DataOut.GetDouble("ISV", i));
                        TheGraph.SetValue("Non-Guaranteed Benefit", i + 1, DataOut.GetDouble("IDB", i));
                    }
                    text5 += "This graph depicts the illustrated total premium paid to date as it relates to the non-guaranteed year-end surrender value and death benefit.  Carefully review the attached illustration for details.";
                }
                else if (text6 == "TOTALINCOME")
                {
                    TheGraph.DataAdd("Total Income", this.AgeStart + 1, num6, Color.FromArgb(255, 255, 96), 3);
                    TheGraph.DataAdd("Total Premium", this.AgeStart + 1, num6, Color.FromArgb(96, 255, 96), 2);
                    TheGraph.DataAdd("Non-Guaranteed Value", this.AgeStart + 1, num6, Color.FromArgb(96, 96, 255), 2);
                    for (i = this.AgeStart; i < num6; i++)
                    {
                        TheGraph.SetValue("Total Income", i + 1, DataOut.GetDouble("TW", i));
                        TheGraph.SetValue("Total Premium", i + 1, DataOut.GetDouble("TP", i));
                        TheGraph.SetValue("Non-Guaranteed Value", i + 1, DataOut.GetDouble("ISV", i));
                    }
                    // This branch's text alone adds a warning about income and early lapse.
                    text5 += "This graph depicts the total income to date and the total premium to date as it relates to the non-guaranteed year-end surrender value.  Illustrating income can cause the policy to lapse prematurely.  Carefully review the attached illustration for details.";
                }
            }
            // These run after every series has been filled.
            TheGraph.AutoColumn();
            TheGraph.AutoRow();
            TheGraph.Description = text5;
        }
    }
}

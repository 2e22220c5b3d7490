/*
 * Builds a valued life insurance case, prints it through ProdPrintLoad onto a Canvas and checks
 * the pages that come out. Case fills a person packet and an input packet, then runs the
 * calculation object named in the profile twice: the "Guidelines" run comes first and its TMP
 * result becomes the input's MP, and only then does the "Values" run fill the output packet. Print
 * passes those three packets, together with an options packet, to the print object named by the
 * same profile. The tests check page counts, text pulled from pages, how much colour a rendered
 * page has, a save and reload through a file, PDF export, and a print produced through
 * ServiceForm.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The illustration as the product window makes it: ULCalc's Values run, then ULPrint.DLL through
    /// ProdPrintLoad onto a Canvas, with the layout and logo from ULPrint.NETRes.
    /// </summary>
    public class ULPrintTests
    {
        /// <summary>
        /// Loads the product resource from the program folder again on every call and selects the
        /// UL1 root, so Case and Print never share a profile instance.
        /// </summary>
        static ProdProfile Profile()
        {
            ProdProfile p = new ProdProfile();
            p.LoadResource(ProgramFolder.Path + "Product_UL.NETRes");
            p.Root = "Product(UL1)";
            return p;
        }

        // A 45 year old's case, valued as the window does before printing
        internal static Packet[] Case()
        {
            Packet person = new Packet();
            person["ClientName"] = "Jane Q Doe";
            person["ClientAge"] = 45;
            person["ClientSex"] = 1;
            person["ClientStateCode"] = "TX";
            person["ClientCity"] = "Austin";
            person["AgentName"] = "Al Agent";
            person["AgentEMail"] = "al@agency.test";
            Packet din = new Packet();
            din["Class"] = 1;
            // Ages 0 through 99 all get the same DBA and DBO entries.
            for (int age = 0; age < 100; age++)
            {
                din["DBA", age] = 250000m;
                din["DBO", age] = 1;
            }
            din["ModePrem"] = 3;
            din["ModeWith"] = 0;
            din["DateProposal"] = new DateTime(2026, 12, 18);
            ProdProfile p = Profile();
            Packet g = new Packet();
            // The Guidelines result is stored in the input and its TMP is copied to MP before the
            // Values run, so this run has to come first.
            ProdCalcLoad.Invoke(ProgramFolder.Path, p.GetString("ObjCalc"), p, person, din, g, "Guidelines");
            din["Guidelines"] = g;
            din["MP"] = g.GetDecimal("TMP");
            Packet dout = new Packet();
            ProdCalcLoad.Invoke(ProgramFolder.Path, p.GetString("ObjCalc"), p, person, din, dout, "Values");
            // Print reads these three packets by position, in the order person, input, output.
            return new Packet[] { person, din, dout };
        }

        internal static Packet Options(int cover, int ledger, int graph)
        {
            Packet o = new Packet();
            o["PageCover"] = cover;
            o["PageLedger"] = ledger;
            o["PageGraph"] = graph;
            return o;
        }

        internal static Canvas Print(Packet[] c, Packet options)
        {
            ProdProfile p = Profile();
            Canvas canvas = new Canvas();
            ProdPrintLoad.Invoke(ProgramFolder.Path, p.GetString("ObjPrint"), p, c[0], c[1], c[2], options, canvas);
            return canvas;
        }

        // Share of the page's pixels that are neither white nor grey (the graphs' colours)
        static double Colour(Bitmap b)
        {
            int n = 0, all = 0;
            // Samples every third pixel in each direction, so a 300 by 300 bitmap is measured on
            // 100 × 100 = 10,000 pixels.
            for (int y = 0; y < b.Height; y += 3)
                for (int x = 0; x < b.Width; x += 3, all++)
                {
                    Color c = b.GetPixel(x, y);
                    // Saturation above 0.3 leaves out white, grey and black text, and brightness
                    // under 0.95 leaves out tinted near-white background.
                    if (c.GetSaturation() > 0.3f && c.GetBrightness() < 0.95f) n++;
                }
            return (double)n / all;
        }

        [Fact]
        public void IllustrationCarriesTheCaseOnItsPages()
        {
            Packet[] c = Case();
            Canvas canvas = Print(c, Options(1, 1, 1));
            // cover, summary, ledger, graphs
            Assert.Equal(4, canvas.PageTotal);

            string cover = TemplateTests.PdfText(canvas, 1);
            Assert.Contains("Jane Q Doe", cover);
            Assert.Contains("al@agency.test", cover);
            Assert.Contains(new DateTime(2026, 12, 18).ToString("D"), cover);
            string ledger = TemplateTests.PdfText(canvas, 3);
            Assert.Contains("Jane Q Doe", ledger);
            // The expected ledger row holds 1, then 46, then this amount at index 45 with two
            // decimals; the dot is escaped so the regex matches it literally.
            decimal premium = c[2].GetDecimal("AP", 45) - c[2].GetDecimal("AW", 45);
            Assert.True(premium > 0);
            Assert.Matches(@"\s1\s+46\s+" + TextForm.SetReal(premium, 2).Replace(".", @"\.") + @"\s", ledger);
            // The text taken from canvas page 3 reports itself as page 2 of 2.
            Assert.Contains("This is page 2 of 2 pages", ledger);

            // A low resolution keeps the bitmaps small, and the limits are above 2% colour for the
            // graph page and below 0.1% for the ledger page.
            canvas.DrawResolution = 48;
            Assert.True(Colour(canvas.Draw(4)) > 0.02, "no graph drawn on the graph page");
            Assert.True(Colour(canvas.Draw(3)) < 0.001);

            string dir = ProgramFolder.TempDir();
            string file = Path.Combine(dir, "case.canvas");
            canvas.FileOut(file);
            Canvas back = new Canvas();
            back.FileIn(file);
            back.DrawResolution = 48;
            Assert.Equal(canvas.PageTotal, back.PageTotal);
            // After FileOut and FileIn the reloaded canvas must keep the page count, the DataOut
            // result and a matching image of every page.
            Assert.Equal(canvas.DataOut(), back.DataOut());
            for (int i = 1; i <= 4; i++)
                Assert.True(CanvasTests.SameImage(canvas.Draw(i), back.Draw(i)), "page " + i);

            string pdf = Path.Combine(dir, "case.pdf");
            canvas.ExportToPDF(pdf);
            // pdftoppm has to be on the path; it renders only page 4 at 48 dpi and writes p-4.png.
            CanvasTests.Run("pdftoppm", "-r 48 -png -f 4 -l 4 \"" + pdf + "\" \"" + Path.Combine(dir, "p") + "\"");
            using (Bitmap page = new Bitmap(Path.Combine(dir, "p-4.png")))
                Assert.True(Colour(page) > 0.02, "no graph in the PDF");
            Directory.Delete(dir, true);
        }

        [Fact]
        public void OptionsChooseThePages()
        {
            Packet[] c = Case();
            Assert.Equal(2, Print(c, Options(0, 1, 0)).PageTotal);
            Canvas graphs = Print(c, Options(0, 0, 1));
            Assert.Equal(1, graphs.PageTotal);
            Assert.Contains("Graphs", TemplateTests.PdfText(graphs, 1));
            Assert.Equal(1, Print(c, Options(1, 0, 0)).PageTotal);

            // With all three page options at 0 the print throws, and the message contains "Empty
            // output".
            Exception x = Assert.ThrowsAny<Exception>(() => Print(c, Options(0, 0, 0)));
            Assert.Contains("Empty output", x.Message);
        }

        [Fact]
        public void TheServiceSendsTheCanvasBack()
        {
            // The stand-in runs in the C locale (ServiceStandIn) and answers in the product's format.
            Packet[] c = Case();
            // The local print runs under en-US and the old culture comes back in finally, so
            // formatting differences don't break the comparison of page 2's text.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Canvas local;
            try { local = Print(c, Options(0, 1, 0)); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            using (ServiceStandIn service = new ServiceStandIn())
            {
                Canvas remote = new Canvas();
                // The remote canvas is filled by ServiceForm from the same packets and options and
                // must match the local print's page 2 text.
                ServiceStandIn.RunWithin(60, () =>
                    ProdPrintLoad.ServiceForm(null, new ProxySetup(), service.Url, 60000, "SSL", "SSL",
                        "UL1", "PNG", c[0], c[1], c[2], Options(0, 1, 0), remote));
                Assert.Equal(2, remote.PageTotal);
                Assert.Equal(TemplateTests.PdfText(local, 2), TemplateTests.PdfText(remote, 2));
                Assert.Matches(@"Initial death benefit:\s+\$", TemplateTests.PdfText(remote, 1));
            }
        }
    }
}

/*
 * Runs an RTF layout through the Template pipeline from start to finish. FileRead parses the
 * header into TemplateInfo, and SubToken, DoLogic and DoSub fill tokens and resolve $#if blocks.
 * TableClear, TableEntry and DoTable expand one named table. ToCanvas lays out the pages, and
 * PdfText reads them back through a PDF and the pdftotext tool. The second table is never filled,
 * but its text outside the entry block is still expected on the page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class TemplateTests
    {
        /// <summary>
        /// $#entry…$#endentry repeats once for each TableEntry line, with ~1 and ~2 taking the
        /// tilde-separated fields. The test gives no value for $IsMEC and expects the $#else
        /// branch.
        /// </summary>
        const string Layout =
            @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}{\info{\title Ledger}{\doccomm VNum=3\'0aImageLogo=Logo.bmp}}\paperw12240\paperh15840" +
            @"\f0\fs24 Client: $CName\par " +
            @"$#if $IsMEC Is a MEC\par $#else Not a MEC\par $#endif " +
            @"$#table TableLedger Year Premium\par $#entry Row ~1 pays ~2\par $#endentry Totals\par $#endtable " +
            @"$#table Other Kept ~1\par $#entry x $#endentry $#endtable " +
            @"\page Second page\par }";

        /// <summary>The text the canvas shows, page by page, read back from its PDF.</summary>
        internal static string PdfText(Canvas canvas, int page)
        {
            string dir = ProgramFolder.TempDir();
            string pdf = Path.Combine(dir, "out.pdf");
            canvas.ExportToPDF(pdf);
            // -f and -l limit extraction to one page, -layout keeps each line's words together,
            // and the final - sends the text to stdout.
            Process p = Process.Start(new ProcessStartInfo("pdftotext",
                "-f " + page + " -l " + page + " -layout \"" + pdf + "\" -")
                { RedirectStandardOutput = true, UseShellExecute = false });
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // Each call exports into its own temporary folder and deletes it afterwards, so calls
            // for different pages never share a file.
            Directory.Delete(dir, true);
            return text;
        }

        static Template Load(out TemplateInfo info)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Layout, Encoding.ASCII);
            Template t = new Template();
            info = t.FileRead(file);
            File.Delete(file);
            return t;
        }

        [Fact]
        public void LayoutBecomesPagesWithTokensLogicAndTable()
        {
            TemplateInfo info;
            Template t = Load(out info);
            Assert.Equal("Ledger", info.Title);
            Assert.Equal("3", info.Comments.GetString("VNum"));
            Assert.Equal("Logo.bmp", info.Comments.GetString("ImageLogo"));
            // PageYSize is expected to be the \paperh value from the layout header.
            Assert.Equal(15840, info.PageYSize);

            t.SubToken("$CName", "Jane Doe");
            t.DoLogic();
            t.DoSub();
            t.TableClear();
            t.TableEntry("1~100.00");
            // The trailing | on this entry is expected not to reach the page, which must still
            // read "Row 2 pays 250.50".
            t.TableEntry("2~250.50|");
            t.DoTable("TableLedger");

            Canvas canvas = new Canvas();
            int percent = -1;
            // The progress callback keeps only the last value it receives, and that value must be
            // 100.
            t.ToCanvas(canvas, p => percent = p);
            Assert.Equal(100, percent);
            Assert.Equal(2, canvas.PageTotal);

            string page1 = PdfText(canvas, 1);
            Assert.Contains("Client: Jane Doe", page1);
            Assert.Contains("Not a MEC", page1);
            Assert.DoesNotContain("Is a MEC", page1);
            Assert.Contains("Year Premium", page1);
            Assert.Contains("Row 1 pays 100.00", page1);
            Assert.Contains("Row 2 pays 250.50", page1);
            Assert.Contains("Totals", page1);
            Assert.Contains("Kept", page1);
            Assert.Contains("Second page", PdfText(canvas, 2));
        }
    }
}

/*
 * Checks Canvas end to end by building pages and drawing them to bitmaps at 48 dots per inch, then
 * comparing the results. Most checks count dark pixels rather than comparing exact images, so they
 * tolerate small rendering differences. Saving and reloading with FileOut and FileIn must
 * reproduce the drawn pages and the DataOut text exactly. PDF export is checked through the
 * external pdfinfo, pdftotext and pdftoppm programs, which must be on the path.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class CanvasTests
    {
        /// <summary>
        /// Samples every second column and row, so it counts about a quarter of the pixels whose
        /// brightness is below 0.5; the count is only useful for comparing images.
        /// </summary>
        internal static int DarkPixels(Bitmap b)
        {
            int n = 0;
            for (int y = 0; y < b.Height; y += 2)
                for (int x = 0; x < b.Width; x += 2)
                    if (b.GetPixel(x, y).GetBrightness() < 0.5f) n++;
            return n;
        }

        /// <summary>
        /// Any difference in size or in any pixel's colour, alpha included, makes the images
        /// unequal.
        /// </summary>
        internal static bool SameImage(Bitmap a, Bitmap b)
        {
            if (a.Size != b.Size) return false;
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
            return true;
        }

        /// <summary>
        /// Reads all output before waiting so the child cannot block on a full pipe; any nonzero
        /// exit code fails the calling test.
        /// </summary>
        internal static string Run(string program, string arguments)
        {
            Process p = Process.Start(new ProcessStartInfo(program, arguments)
                { RedirectStandardOutput = true, UseShellExecute = false });
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return text;
        }

        /// <summary>
        /// Page 1 gets text, a line, a triangle, a black image and a signature box, while page 2
        /// gets one line of text, so page 1 must be the darker page.
        /// </summary>
        static Canvas Compose()
        {
            Canvas c = new Canvas();
            c.DrawResolution = 48;
            c.MarginLeft = c.MarginRight = c.MarginTop = c.MarginBottom = 1440;
            c.FontName = "Tahoma";
            c.FontSize = 24;
            c.PutText("Hello World");
            c.NewParagraph();
            c.PutLine(1440, 4000, 10800, 4000, 40);
            c.PutPolygon(new[] { new Point(1440, 5000), new Point(4000, 5000), new Point(2700, 7000) }, 20, true, true);
            Bitmap logo = new Bitmap(40, 20);
            // Black fill makes the image add dark pixels wherever it is drawn.
            using (Graphics g = Graphics.FromImage(logo)) g.Clear(Color.Black);
            c.PutImage(6000, 5000, 2880, 1440, logo, false);
            c.PutSigCap(1440, 9000, 4320, 1080, "Client", false, false);
            c.NewPage();
            c.PutText("Second page");
            return c;
        }

        [Fact]
        public void ComposedPagesDrawAndSurviveTheCanvasFile()
        {
            Canvas c = Compose();
            Assert.Equal(2, c.PageTotal);
            Bitmap page1 = c.Draw(1);
            // 8.5 × 48 gives a page 408 pixels wide.
            Assert.Equal(8.5 * 48, page1.Width);
            Assert.True(DarkPixels(page1) > DarkPixels(c.Draw(2)));
            Assert.True(c.HasSigCap("Client"));

            string dir = ProgramFolder.TempDir();
            string file = Path.Combine(dir, "case.canvas");
            c.FileOut(file);
            Canvas back = new Canvas();
            back.FileIn(file);
            // Resolution is set again on the reloaded canvas so its pages can match page1 pixel
            // for pixel.
            back.DrawResolution = 48;
            Assert.Equal(2, back.PageTotal);
            Assert.True(back.HasSigCap("Client"));
            Assert.True(SameImage(page1, back.Draw(1)));
            Assert.True(SameImage(c.Draw(2), back.Draw(2)));
            Assert.Equal(c.DataOut(), back.DataOut());

            // Deleting the page whose image later pages share leaves them the picture.
            Canvas shared = new Canvas();
            shared.DrawResolution = 48;
            Bitmap logo = new Bitmap(40, 20);
            using (Graphics g = Graphics.FromImage(logo)) g.Clear(Color.Black);
            for (int page = 1; page <= 3; page++)
            {
                // The three pages each hold the same logo bitmap.
                if (page > 1) shared.NewPage();
                shared.PutImage(1440, 1440, 2880, 1440, logo, false);
            }
            // Two pages remain after the deletion, and each must still draw the logo once
            // reloaded.
            shared.Delete(1);
            shared.FileOut(file);
            back = new Canvas();
            back.FileIn(file);
            back.DrawResolution = 48;
            Assert.True(DarkPixels(back.Draw(1)) > 0);
            Assert.True(DarkPixels(back.Draw(2)) > 0);

            // A template's missing image at its natural size (zero) shows a box with the name.
            shared.NewPage();
            // Zero width and height ask for the image's natural size.
            shared.PutText("{Image,1440,1440,0,0,missing.png,False}");
            Assert.True(DarkPixels(shared.Draw(shared.PageTotal)) > 0);

            Directory.Delete(dir, true);
        }

        [Fact]
        public void PdfExportShowsThePages()
        {
            Canvas c = Compose();
            string dir = ProgramFolder.TempDir();
            string pdf = Path.Combine(dir, "out.pdf");
            c.ExportToPDF(pdf);

            // Whitespace after the 2 keeps a count such as 20 from matching.
            Assert.Matches(@"Pages:\s+2\s", Run("pdfinfo", "\"" + pdf + "\""));
            Assert.Contains("Hello World", Run("pdftotext", "-f 1 -l 1 \"" + pdf + "\" -"));
            Assert.Contains("Second page", Run("pdftotext", "-f 2 -l 2 \"" + pdf + "\" -"));
            // For this two-page file, pdftoppm names the first page's image p-1.png.
            Run("pdftoppm", "-r 48 -png \"" + pdf + "\" \"" + Path.Combine(dir, "p") + "\"");
            using (Bitmap shown = new Bitmap(Path.Combine(dir, "p-1.png")))
            using (Bitmap drawn = c.Draw(1))
            {
                // The line, triangle and black image show in the PDF as on the drawn page.
                int a = DarkPixels(shown), b = DarkPixels(drawn);
                // Counts within a factor of two of each other pass, which allows for the PDF
                // renderer's different antialiasing.
                Assert.InRange(a, b / 2, b * 2);
            }
            Directory.Delete(dir, true);
        }
    }
}

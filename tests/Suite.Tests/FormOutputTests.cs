/*
 * Drives FormOutput from a timer that runs inside its own message loop, and checks what the form
 * produces. The first test opens the window on a printed canvas and counts the preview's pages. It
 * then clicks File/Print, accepts the printer dialog, clicks the PDF export and types a path into
 * the save dialog with xdotool. Afterwards it checks both PDFs with pdfinfo and pdftotext. The
 * second test works out where page 1's signature spot appears in the preview, clicks it, draws
 * strokes in FormSignature and accepts it, then compares the dark pixels in the spot before and
 * after. Each tick stores its own exception and closes the form, so the assertions after the run
 * report it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// FormOutput on an illustration: the pages in the preview, File/Print through FormPrinter to the
    /// CUPS PDF printer (cups-pdf writes each job to ~/PDF, see .ci/run).
    /// </summary>
    public class FormOutputTests
    {
        static string PrintedDir
        {
            // The path is built again on each use, so the listing taken before printing and the
            // polling afterwards look at the same folder.
            get { return Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF"); }
        }

        [Fact]
        public void PreviewShowsThePagesAndPrintAndExportWriteThem()
        {
            Canvas canvas = ULPrintTests.Print(ULPrintTests.Case(), ULPrintTests.Options(1, 1, 1));
            // Files already in the folder before the run; the print job's file is later found as a
            // PDF that is not in this list, so jobs left over from earlier runs are ignored.
            string[] before = Directory.Exists(PrintedDir) ? Directory.GetFiles(PrintedDir) : new string[0];
            // These are set inside the timer and read after the run returns; -1 and null remain if
            // a tick never got that far, and the assertions below then fail.
            int shown = -1;
            string printer = null;
            Exception failed = null;
            string dir = ProgramFolder.TempDir();
            string exported = Path.Combine(dir, "case.PDF");
            // Ticks keep firing while the save dialog stays open, so this flag makes sure the path
            // is typed into it only once.
            bool typed = false;

            ServiceStandIn.RunWithin(120, () =>
            {
                FormOutput form = new FormOutput(FormOutputMode.ShowAsWindow);
                form.TheCanvas = canvas;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                int step = 0;
                // A tick every 300 ms; the first tick reads the preview and starts the menu
                // clicks, and every later tick looks for an open dialog to serve.
                timer.Interval = 300;
                timer.Tick += (s, e) =>
                {
                    try
                    {
                        step++;
                        if (step == 1)
                        {
                            // By the first tick the form is shown, so the preview's Count can be
                            // compared with the canvas's page total after the run.
                            CtrlPreview preview = form.Controls.OfType<CtrlPreview>().First();
                            shown = preview.Count;
                            // The first top-level menu item is taken as File; the print and export
                            // items are then looked up by name in its drop-down.
                            ToolStripMenuItem file = (ToolStripMenuItem)form.MainMenuStrip.Items[0];
                            // outside Tick, so that the timer goes on while the printer dialog is open
                            form.BeginInvoke((MethodInvoker)delegate
                            {
                                file.DropDownItems["MainFilePrint"].PerformClick();
                                // back here once the printer dialog has closed and the job is sent
                                ToolStripMenuItem export = (ToolStripMenuItem)file.DropDownItems["MainFileExport"];
                                // This opens the save dialog, whose path is typed by later ticks;
                                // the call returns only when that dialog has closed.
                                export.DropDownItems["MainFileExportPDF"].PerformClick();
                                // Closing the form ends Application.Run once both outputs are
                                // done.
                                form.Close();
                            });
                        }
                        else
                        {
                            // Both dialogs are looked up again on each tick; the save dialog
                            // cannot open before the print click has returned, so they never serve
                            // at the same time.
                            FormPrinter dialog = Application.OpenForms.OfType<FormPrinter>().FirstOrDefault();
                            // Any other visible modal form is taken as the save dialog; the main
                            // form is not modal because it runs under Application.Run, and
                            // FormPrinter is left out by type.
                            Form save = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !(f is FormPrinter));
                            if (save != null && !typed)
                            {
                                // the file dialog starts in its file name box
                                CanvasTests.Run("xdotool", "type --delay 10 \"" + exported + "\"");
                                CanvasTests.Run("xdotool", "key Return");
                                typed = true;
                            }
                            else if (dialog != null && dialog.Visible)
                            {
                                // The printer is read from the dialog's first combo box without
                                // being changed, and the default button is clicked; the assertion
                                // below expects the preset choice to be the PDF printer.
                                ComboBox combo = dialog.Controls.OfType<ComboBox>().First();
                                printer = (string)combo.SelectedItem;
                                ((Button)dialog.AcceptButton).PerformClick();
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        // The failure is kept for the assertion after the run, and the timer is
                        // stopped so that no further tick acts on a closing form.
                        failed = x;
                        timer.Stop();
                        form.Close();
                    }
                };
                // Ticks only fire while a message loop is pumping, either that of Application.Run
                // or that of a modal dialog opened from it.
                timer.Start();
                Application.Run(form);
                timer.Dispose();
            });

            Assert.Null(failed);
            Assert.Equal(canvas.PageTotal, shown);
            Assert.Equal("PDF", printer);
            string printed = null;
            // The job's file appears some time after the job is sent, so the folder is polled up
            // to 200 times at 100 ms, about 20 seconds; printed stays null if no new PDF shows up.
            for (int i = 0; i < 200 && printed == null; i++)
            {
                Thread.Sleep(100);
                printed = Directory.Exists(PrintedDir)
                    ? Directory.GetFiles(PrintedDir, "*.pdf").Except(before).FirstOrDefault() : null;
            }
            Assert.NotNull(printed);
            // A short pause after the file appears gives the printer time to finish writing it
            // before pdfinfo reads it.
            Thread.Sleep(500);
            // The trailing \s makes the match require exactly 4 pages, so a count such as 40 would
            // not pass.
            Assert.Matches(@"Pages:\s+4\s", CanvasTests.Run("pdfinfo", "\"" + printed + "\""));
            // -f 3 -l 3 limits the extracted text to page 3, and - sends it to standard output,
            // where the expected name must appear.
            Assert.Contains("Jane Q Doe", CanvasTests.Run("pdftotext", "-f 3 -l 3 \"" + printed + "\" -"));
            // The printed job is removed so that a later run does not find it, and the exported
            // file must then show the same page count and text.
            File.Delete(printed);
            Assert.Matches(@"Pages:\s+4\s", CanvasTests.Run("pdfinfo", "\"" + exported + "\""));
            Assert.Contains("Jane Q Doe", CanvasTests.Run("pdftotext", "-f 3 -l 3 \"" + exported + "\" -"));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The arguments may chain several xdotool commands, such as moves, clicks and pauses, into
        /// one call.
        /// </summary>
        static void XDo(string arguments)
        {
            CanvasTests.Run("xdotool", arguments);
        }

        [Fact]
        public void ClickingTheSignatureSpotSignsThePage()
        {
            Canvas canvas = ULPrintTests.Print(ULPrintTests.Case(), ULPrintTests.Options(0, 1, 0));
            // The signature starts unsigned, so a signed state at the end can only come from the
            // click and strokes below.
            Assert.False(canvas.GetSigCap("Client").signed);
            int before = -1, after = -1;
            Exception failed = null;

            ServiceStandIn.RunWithin(120, () =>
            {
                FormOutput form = new FormOutput(FormOutputMode.ShowAsWindow);
                form.TheCanvas = canvas;
                CtrlPreview preview = form.Controls.OfType<CtrlPreview>().First();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                // waited counts the ticks during which the dialog has been open since the last
                // click.
                int step = 0, waited = 0;
                Rectangle spot = Rectangle.Empty;
                Point corner = Point.Empty;
                timer.Interval = 300;
                timer.Tick += (s, e) =>
                {
                    try
                    {
                        step++;
                        FormSignature dialog = Application.OpenForms.OfType<FormSignature>().FirstOrDefault(f => f.Visible);
                        if (step == 1)
                        {
                            // where the page shows the spot: the zone of page 1 below its title
                            CanvasSigTag tag = canvas.GetSigTag("Client");
                            Size page = canvas.GetPageSize(1);
                            Bitmap shown = preview[0];
                            // The page bitmap is centred in the preview but never less than 12
                            // pixels from its left edge, and it sits below a 12-pixel margin, the
                            // title line and a further 4 pixels.
                            int left = Math.Max(12, (preview.ClientSize.Width - shown.Width) / 2);
                            int top = 12 + preview.TitleFont.Height + 4;
                            // The tag's page units are scaled to bitmap pixels by multiplying
                            // before dividing; for example, a tag at x 850 on a page 1700 wide,
                            // shown 600 pixels wide, lands at 850*600/1700 = 300 after left.
                            spot = new Rectangle(left + tag.pos.X * shown.Width / page.Width,
                                top + tag.pos.Y * shown.Height / page.Height,
                                tag.size.Width * shown.Width / page.Width, tag.size.Height * shown.Height / page.Height);
                            // Scrolls so that the spot sits 50 pixels below the visible top of the
                            // preview.
                            preview.AutoScrollPosition = new Point(0, spot.Y - 50);
                            corner = new Point(left, top);
                            // The spot is cropped from the page bitmap itself rather than from the
                            // screen, so this count does not depend on scrolling; it must be 0
                            // while the page is unsigned.
                            before = CanvasTests.DarkPixels(Crop(preview[0], spot, corner));
                        }
                        else if (dialog == null && (canvas.GetSigCap("Client").signed || step > 150))
                        {
                            after = CanvasTests.DarkPixels(Crop(preview[0], spot, corner));
                            timer.Stop();
                            form.Close();
                        }
                        else if (dialog == null && step % 4 == 2)
                        {
                            // the spot (again, should the click or the pen's strokes have been lost)
                            Point p = preview.PointToScreen(new Point(spot.X + spot.Width / 2,
                                spot.Y + spot.Height / 2 + preview.AutoScrollPosition.Y));
                            // AutoScrollPosition.Y reads zero or negative, so adding it turns the
                            // spot's place on the whole page into a place in the visible area;
                            // with the scroll above this gives the spot's centre about 50 pixels
                            // down plus half its height.
                            XDo("mousemove " + p.X + " " + p.Y + " click 1");
                            // A new click restarts the dialog's wait count.
                            waited = 0;
                        }
                        else if (dialog != null && ++waited == 2)
                        {
                            // a zigzag on the capture area, once the dialog has its place
                            Control pad = dialog.Controls.OfType<Label>().First();
                            // For example, on a 300×100 pad the stroke starts at (60, 50) and
                            // moves right by 30 per step, going up 25 on odd steps and back on
                            // even ones, ending at x 240.
                            Point a = pad.PointToScreen(new Point(pad.Width / 5, pad.Height / 2));
                            string moves = "mousemove " + a.X + " " + a.Y + " mousedown 1";
                            for (int i = 1; i <= 6; i++)
                                moves += " sleep 0.05 mousemove " + (a.X + i * pad.Width / 10) + " " + (a.Y + (i % 2 == 0 ? 0 : -pad.Height / 4));
                            // The button is held down over all the moves and only released here,
                            // so the pad receives one continuous stroke.
                            XDo(moves + " sleep 0.05 mouseup 1");
                        }
                        else if (dialog != null && waited == 4)
                        {
                            ((Button)dialog.AcceptButton).PerformClick();
                        }
                    }
                    catch (Exception x)
                    {
                        failed = x;
                        timer.Stop();
                        form.Close();
                    }
                };
                timer.Start();
                Application.Run(form);
                timer.Dispose();
            });

            Assert.Null(failed);
            Assert.True(canvas.GetSigCap("Client").signed);
            // A nonzero count here would mean the spot was already drawn before the click, which
            // would make the later count meaningless.
            Assert.Equal(0, before);
            Assert.True(after > 0, "no signature drawn on the page");
        }

        // The spot's part of the page bitmap (spot in preview coordinates, the page's corner at corner)
        static Bitmap Crop(Bitmap page, Rectangle spot, Point corner)
        {
            // Subtracting corner turns the spot's preview coordinates back into coordinates within
            // the page bitmap.
            return page.Clone(new Rectangle(spot.X - corner.X, spot.Y - corner.Y, spot.Width, spot.Height), page.PixelFormat);
        }
    }
}

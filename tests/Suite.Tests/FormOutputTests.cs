using System;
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
            get { return Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF"); }
        }

        [Fact]
        public void PreviewShowsThePagesAndPrintLandsOnThePdfPrinter()
        {
            Canvas canvas = ULPrintTests.Print(ULPrintTests.Case(), ULPrintTests.Options(1, 1, 1));
            string[] before = Directory.Exists(PrintedDir) ? Directory.GetFiles(PrintedDir) : new string[0];
            int shown = -1;
            string printer = null;
            Exception failed = null;

            ServiceStandIn.RunWithin(120, () =>
            {
                FormOutput form = new FormOutput(FormOutputMode.ShowAsWindow);
                form.TheCanvas = canvas;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                int step = 0;
                timer.Interval = 300;
                timer.Tick += (s, e) =>
                {
                    try
                    {
                        step++;
                        if (step == 1)
                        {
                            CtrlPreview preview = form.Controls.OfType<CtrlPreview>().First();
                            shown = preview.Count;
                            ToolStripMenuItem file = (ToolStripMenuItem)form.MainMenuStrip.Items[0];
                            // outside Tick, so that the timer goes on while the printer dialog is open
                            form.BeginInvoke((MethodInvoker)delegate
                            {
                                file.DropDownItems["MainFilePrint"].PerformClick();
                                // back here once the printer dialog has closed and the job is sent
                                form.Close();
                            });
                        }
                        else
                        {
                            FormPrinter dialog = Application.OpenForms.OfType<FormPrinter>().FirstOrDefault();
                            if (dialog != null && dialog.Visible)
                            {
                                ComboBox combo = dialog.Controls.OfType<ComboBox>().First();
                                printer = (string)combo.SelectedItem;
                                ((Button)dialog.AcceptButton).PerformClick();
                            }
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
            Assert.Equal(canvas.PageTotal, shown);
            Assert.Equal("PDF", printer);
            string printed = null;
            for (int i = 0; i < 200 && printed == null; i++)
            {
                Thread.Sleep(100);
                printed = Directory.Exists(PrintedDir)
                    ? Directory.GetFiles(PrintedDir, "*.pdf").Except(before).FirstOrDefault() : null;
            }
            Assert.NotNull(printed);
            Thread.Sleep(500);
            Assert.Matches(@"Pages:\s+4\s", CanvasTests.Run("pdfinfo", "\"" + printed + "\""));
            Assert.Contains("Jane Q Doe", CanvasTests.Run("pdftotext", "-f 3 -l 3 \"" + printed + "\" -"));
            File.Delete(printed);
        }
    }
}

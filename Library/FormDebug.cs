/*
 * Builds its one docked text box in code, fills it from a file with FileLoad, and hands the window
 * geometry to Init when it loads and when it closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Library
{
    /// <summary>
    /// Shows a calculation's debug listing (the Debug.txt a ProdCalc writes) read-only, in a fixed
    /// pitch font scaled by the caller; its size and place are kept in Init.
    /// </summary>
    public class FormDebug : Form
    {
        public InitFile Init;
        private TextBox TextDebug;

        public FormDebug(float fontscale)
        {
            Init = new InitFile();
            Name = "FormDebug";
            Text = "Debug";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(720, 480);
            MinimumSize = new Size(320, 240);
            TextDebug = new TextBox();
            TextDebug.Name = "TextDebug";
            TextDebug.Multiline = true;
            TextDebug.ReadOnly = true;
            TextDebug.WordWrap = false;
            TextDebug.ScrollBars = ScrollBars.Both;
            TextDebug.Dock = DockStyle.Fill;
            // The 9-point base is multiplied by the caller's scale; for example, 1.25 gives 11.25
            // points.
            TextDebug.Font = new Font(FontFamily.GenericMonospace, 9f * fontscale);
            Controls.Add(TextDebug);
            Load += new EventHandler(FormDebug_Load);
            FormClosing += new FormClosingEventHandler(FormDebug_FormClosing);
        }

        public void FileLoad(string fname)
        {
            // File.ReadAllText throws if the file cannot be read, so the caller must handle a
            // missing listing.
            TextDebug.Text = File.ReadAllText(fname);
            // Puts the caret at the start with nothing selected, so the listing is not highlighted
            // when the box gets focus.
            TextDebug.Select(0, 0);
        }

        private void FormDebug_Load(object sender, EventArgs e)
        {
            // Same FormSize arguments as FormGraphView, applied through Init when the form loads.
            Init.FormLoad(this, new FormSize(FormSizeMode.Max, 0.6f, FormSizeMode.Max, 0.7f));
        }

        private void FormDebug_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unlike FormGraphView, no FileSave follows, so the geometry is only kept in the
            // public Init for the caller.
            Init.FormSave(this);
        }
    }
}

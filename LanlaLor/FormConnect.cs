/*
 * Each Paint event draws the whole client area into an off-screen bitmap and then copies it to the
 * screen in one call. The drawing order matters: background fill, the edge call, the shadow, then
 * the caption, and the face call last so it draws over the text.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
namespace LanlaLor
{
    public class FormConnect : Form
    {
        IContainer components = null;

        public FormConnect()
        {
            InitializeComponent();
        }

        private void FormConnect_Paint(object sender, PaintEventArgs e)
        {
            // create graphics
            int w = this.ClientSize.Width, h = this.ClientSize.Height;
            // The bitmap matches ClientSize, 264 by 48 from InitializeComponent. A zero-sized
            // client area would make this constructor throw.
            Bitmap b = new Bitmap(w, h);
            Graphics g = Graphics.FromImage(b);
            Brush brush;

            // fill rectangle with the background color
            brush = new SolidBrush(Color.FromArgb(96, 96, 96));
            g.FillRectangle(brush, 0, 0, w, h);
            brush.Dispose();

            // smooth drawings
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;

            // outer edge
            Library.Effects.Make3dEdge(g, new Rectangle(0, 0, w, h));

            // logo text
            Font font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold, GraphicsUnit.Point);
            string s = "Connecting to the Web";
            Size size = g.MeasureString(s, font).ToSize();
            // Integer division drops any odd half pixel: a 201-pixel-wide caption gives x = (264 -
            // 201) / 2 = 31.
            int x = (w - size.Width) / 2, y = (h - size.Height) / 2;
            int offset = 2;
            // The shadow goes first, 2 pixels right and down, in black at alpha 96, so the caption
            // drawn next covers all of it but the offset edge.
            brush = new SolidBrush(Color.FromArgb(96, Color.Black));
            g.DrawString(s, font, brush, x + offset, y + offset);
            brush.Dispose();
            brush = new SolidBrush(Color.FromArgb(240, 240, 240));
            g.DrawString(s, font, brush, x, y);
            brush.Dispose();
            font.Dispose();

            // inner edge
            Library.Effects.Make3dFace(g, new Rectangle(0, 0, w, h));

            // clean up
            g.Dispose();
            // The bitmap has to stay alive until this copy, so it is disposed only afterwards.
            e.Graphics.DrawImage(b, 0, 0);
            b.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// With AutoScaleMode set to None, the 264 by 48 size is not adjusted for the system DPI.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(264, 48);
            ControlBox = false;
            Cursor = Cursors.WaitCursor;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormConnect";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Paint += new PaintEventHandler(FormConnect_Paint);

            this.ResumeLayout(false);
        }
    }
}

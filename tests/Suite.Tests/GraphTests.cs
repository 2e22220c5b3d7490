/*
 * Checks Graph's drawing and the FormGraphView dialog. At maps a column and a value fraction to a
 * pixel through PlotGraph.PlotRect, which holds fractions of the bitmap, and AssertColor compares
 * that pixel within a tolerance. The first test fills three series, one of them with a gap, and
 * checks which colour shows at chosen points. View shows the dialog on a graph, fakes a drag from
 * the title's centre through Control's protected mouse handlers, presses a named button and
 * returns the dialog result, which the second test uses to check both the result and the stored
 * layout.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class GraphTests
    {
        /// <summary>The pixel of column x (of the graph's columns from..to) at the value fraction f.</summary>
        internal static Point At(Bitmap b, int from, int to, int x, double f)
        {
            RectangleF plot = PlotGraph.PlotRect;
            int count = to - from + 1;
            // Points at the centre of the column; for example, with a plot starting at 0.1 and 0.8
            // wide, columns 1 to 10 and x 2, fx is 0.1 + 0.08*1.5 = 0.22, which is pixel 88 of
            // 400.
            double fx = plot.X + plot.Width / count * (x - from + 0.5);
            // Fraction 0 is the bottom of the plot and 1 its top; a value above 1 falls above the
            // plot area.
            double fy = plot.Y + plot.Height - plot.Height * f;
            return new Point((int)(fx * b.Width), (int)(fy * b.Height));
        }

        internal static void AssertColor(Color expected, Bitmap b, Point p)
        {
            Color c = b.GetPixel(p.X, p.Y);
            // The summed channel difference must stay under 30 so that slightly blended edges
            // still pass, and alpha is not compared.
            Assert.True(Math.Abs(c.R - expected.R) + Math.Abs(c.G - expected.G) + Math.Abs(c.B - expected.B) < 30,
                "at " + p + " expected " + expected + " found " + c);
        }

        internal static void AssertSamePicture(Bitmap a, Bitmap b)
        {
            // Sizes are compared first, so that bitmaps of different sizes fail here rather than
            // with an out-of-range pixel read; after that every pixel must match exactly.
            Assert.Equal(a.Size, b.Size);
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    Assert.Equal(a.GetPixel(x, y).ToArgb(), b.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void SeriesStandInFrontByOrderAndLeaveGapsWhereNoValueIs()
        {
            Color bar = Color.FromArgb(0, 200, 0), area = Color.FromArgb(220, 0, 0), line = Color.FromArgb(0, 0, 230);
            Graph g = new Graph();
            g.TitleText(new[] { "Client" }, 0.05f);
            // Bar is declared for columns 6 to 10 only, which is why setting column 5 below must
            // throw.
            g.DataAdd("Bar", 6, 10, bar, 3);
            g.DataAdd("Area", 1, 10, area, 2);
            g.DataAdd("Line", 1, 10, line, 1);
            for (int x = 1; x <= 10; x++)
            {
                if (x >= 6) g.SetValue("Bar", x, 25);
                // Column 4 holds no area value: a gap.
                if (x != 4) g.SetValue("Area", x, 100);
                g.SetValue("Line", x, 50);
            }
            Assert.Throws<Exception>(() => g.SetValue("Bar", 5, 1));
            g.AutoColumn();
            g.AutoRow();

            Bitmap b = g.Draw(400, 300);
            // Area at 100 and line at 50: at 0.75 only the area reaches, while at 0.5 the line
            // must show over it, and at column 8 the bar must show over the area.
            AssertColor(area, b, At(b, 1, 10, 2, 0.75));
            AssertColor(line, b, At(b, 1, 10, 2, 0.5));
            AssertColor(area, b, At(b, 1, 10, 3, 0.1));
            AssertColor(bar, b, At(b, 1, 10, 8, 0.1));
            // Column 4 has no area value, so the background shows there; 1.1 lies above the plot.
            AssertColor(Color.Black, b, At(b, 1, 10, 4, 0.75));
            AssertColor(Color.Black, b, At(b, 1, 10, 8, 1.1));
        }

        static void Mouse(Control c, string name, int x, int y)
        {
            // Calling the protected handlers by reflection raises the mouse events without moving
            // the real pointer.
            typeof(Control).GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>Shows the viewer, drags from the title's centre by (dx, dy), then presses the button.</summary>
        static DialogResult View(Graph g, InitFile parent, int dx, int dy, string push)
        {
            DialogResult result = DialogResult.None;
            ServiceStandIn.RunWithin(30, () =>
            {
                FormGraphView form = new FormGraphView();
                form.Init.Parent = parent;
                form.TheGraph = g;
                form.Shown += (s, e) =>
                {
                    Control picture = form.Controls["PictureGraph"];
                    RectangleF t = g.TitleArea;
                    // TitleArea is in fractions of the picture, so its centre is scaled by the
                    // picture's size in pixels.
                    int x = (int)((t.X + t.Width / 2) * picture.Width), y = (int)((t.Y + t.Height / 2) * picture.Height);
                    Mouse(picture, "OnMouseDown", x, y);
                    Mouse(picture, "OnMouseMove", x + dx, y + dy);
                    Mouse(picture, "OnMouseUp", x + dx, y + dy);
                    ((Button)form.Controls["PanelPush"].Controls[push]).PerformClick();
                };
                // The Shown handler has pressed a button by the time ShowDialog returns, and the
                // result is kept for the caller.
                result = form.ShowDialog();
            });
            return result;
        }

        [Fact]
        public void ViewerMovesTheTitleAndSaysOkOnlyForAChangedLayout()
        {
            Graph g = new Graph();
            g.TitleText(new[] { "Client" }, 0.05f);
            g.DataAdd("Area", 1, 10, Color.Red, 2);
            g.AutoColumn();
            g.AutoRow();
            InitFile parent = new InitFile();

            Assert.Equal(DialogResult.Cancel, View(g, parent, 40, 30, "PushCancel"));
            // After a cancel the layout string is unchanged even though the title was dragged.
            Assert.Equal("0.5,0.05,0.8,0.1", g.Layout);
            // OK after a zero drag still returns Cancel, because the layout did not change.
            Assert.Equal(DialogResult.Cancel, View(g, parent, 0, 0, "PushOK"));
            Assert.Equal(DialogResult.OK, View(g, parent, 40, 30, "PushOK"));
            Assert.NotEqual(0.5f, g.TitleX);
            Assert.True(g.TitleX > 0.5f && g.TitleY > 0.05f && g.LegendX == 0.8f, g.Layout);
            // The window's place is kept in the caller's settings.
            Assert.Contains("WinSize", parent.TokenGet("FormGraphView"));
        }
    }
}

/*
 * Tests CtrlLedger through Probe, a subclass that calls the protected mouse and paint handlers
 * with made-up events, so no real input is needed. Every test starts from the layout Grid builds.
 * That layout has a bold heading row whose first cell spans three columns, a 3x3 body of "x,y"
 * texts, and a link at [1, 4] spanning two columns. All cells are 50 by 20 pixels. The tests check
 * one-based indexing, how spans share clicks and widths, how SelectedY counts body rows, and which
 * cells ignore clicks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>CtrlLedger's cell and span rules, with clicks given as the mouse gives them.</summary>
    public class CtrlLedgerTests
    {
        class Probe : CtrlLedger
        {
            // Cells are 50 x 20, so [x, y] is centred at (x * 50 - 25, y * 20 - 10).
            static MouseEventArgs At(int x, int y)
            {
                // One left click with zero wheel delta at the centre of cell [x, y]; for example,
                // [2, 4] maps to pixel (75, 70).
                return new MouseEventArgs(MouseButtons.Left, 1, x * 50 - 25, y * 20 - 10, 0);
            }
            public void Click(int x, int y) { OnMouseClick(At(x, y)); }
            public void DoubleClick(int x, int y) { OnMouseDoubleClick(At(x, y)); }
            /// <summary>
            /// Clicks a raw pixel position, for points outside every cell.
            /// </summary>
            public void ClickAt(int px, int py) { OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, px, py, 0)); }
            public Bitmap Picture()
            {
                Bitmap b = new Bitmap(Width, Height);
                // Paints the control into a bitmap through OnPaint, so tests can read the
                // selection colour from pixels.
                using (Graphics gr = Graphics.FromImage(b)) OnPaint(new PaintEventArgs(gr, ClientRectangle));
                return b;
            }
        }

        static Probe Grid()
        {
            Probe g = new Probe { Size = new Size(400, 300) };
            g.Suspend();
            // One heading row: row 1 ignores selection clicks, and the body starts at row 2.
            g.HeadingSize = 1;
            // Boldness applies to cells written while it is set, so it is switched off again
            // before the body is filled.
            g.FontBold = true;
            g[1, 1] = "A heading far wider than its column";
            g.SetSpan(1, 1, 3, 1);
            g.FontBold = false;
            for (int x = 1; x <= 3; x++)
                for (int y = 2; y <= 4; y++)
                    g[x, y] = x + "," + y;
            g.SetAsLink(1, 4, "view");
            g.SetSpan(1, 4, 2, 1);
            // These fixed sizes are what the pixel arithmetic in At and the GetPixel checks rely
            // on.
            for (int x = 1; x <= 3; x++) g.XSize(x, 50);
            for (int y = 1; y <= 4; y++) g.YSize(y, 20);
            g.Resume();
            return g;
        }

        [Fact]
        public void CellsAreNumberedFromOneAndReadBackAsWritten()
        {
            Probe g = Grid();
            // Cells are one-based, and an unwritten cell far outside the filled area reads as an
            // empty string.
            Assert.Equal("2,3", g[2, 3]);
            Assert.Equal(string.Empty, g[7, 9]);
            Assert.Throws<ArgumentOutOfRangeException>(() => g[0, 1] = "x");
            // A span width of 0 is rejected like an index of 0.
            Assert.Throws<ArgumentOutOfRangeException>(() => g.SetSpan(1, 2, 0, 1));

            // Reset empties the grid and its selection.
            g.SelectedX = 2; g.SelectedY = 2;
            // Reset also clears HeadingSize to 0 and the selection to -1.
            g.Reset();
            Assert.Equal(string.Empty, g[2, 3]);
            Assert.Equal(-1, g.SelectedY);
            Assert.Equal(0, g.HeadingSize);
        }

        [Fact]
        public void ASpannedCellTakesTheClicksOfTheCellsItCoversAndLeavesTheirWidthAlone()
        {
            Probe g = Grid();
            var links = new List<Point>();
            g.LinkClick += (x, y, b) => links.Add(new Point(x, y));

            // The link at [1, 4] spans [2, 4]: a click there is the link's.
            g.Click(2, 4);
            // The click is reported at the span's owner [1, 4], not at the clicked [2, 4].
            Assert.Equal(new[] { new Point(1, 4) }, links);
            Assert.Equal(1, g.SelectedX);
            // SelectedY counts body rows from zero: row 4 less one heading row less 1 gives 2.
            Assert.Equal(2, g.SelectedY);
            // Column 3 lies outside the link's span, so no link fires, but the selection still
            // moves.
            g.Click(3, 4);
            Assert.Single(links);
            Assert.Equal(3, g.SelectedX);

            // The wide heading spans three columns, so it does not widen column 1.
            Assert.Equal(TextRenderer.MeasureText("1,2", g.Font).Width + 8, g.XAuto(1));
            Assert.True(g.XAuto(1) < TextRenderer.MeasureText(g[1, 1], g.Font).Width);
        }

        [Fact]
        public void SelectedYIsTheBodyRowFromZeroAsTheWindowsRiderList()
        {
            // The window writes rider i at row HeadingSize + i + 1 and selects it by SelectedY = i.
            Probe g = Grid();
            // A selected body row is painted in the highlight colour.
            g.AutoSelect = LedgerAutoSelect.X;
            g.SelectedY = 1;
            using (Bitmap b = g.Picture())
            {
                // SelectedY 1 is grid row 1 + 1 + 1 = 3, which covers pixels 40..59 in height. So
                // (45, 42) is highlighted and (45, 22), in row 2, is not.
                Assert.Equal(SystemColors.Highlight.ToArgb(), b.GetPixel(45, 42).ToArgb());
                Assert.NotEqual(SystemColors.Highlight.ToArgb(), b.GetPixel(45, 22).ToArgb());
            }

            // What the Edit button reads after a click on the last rider or the first.
            g.Click(3, 4);
            // Row 4 gives body row 2, and row 2 below gives 0.
            Assert.Equal(2, g.SelectedY);
            g.Click(3, 2);
            Assert.Equal(0, g.SelectedY);
            g.SelectedY = -1;
            Assert.Equal(-1, g.SelectedY);
        }

        [Fact]
        public void HeadingsAndDisabledCellsTakeNoSelectionClickOrDoubleClick()
        {
            Probe g = Grid();
            var links = new List<Point>();
            var doubles = new List<Point>();
            g.LinkClick += (x, y, b) => links.Add(new Point(x, y));
            g.CellDoubleClick += (x, y) => doubles.Add(new Point(x, y));

            // The heading row takes neither a click nor a double-click.
            g.Click(2, 1);
            g.DoubleClick(2, 1);
            Assert.Equal(-1, g.SelectedY);
            Assert.Empty(doubles);

            // Disabling the link's owner also blocks clicks on [2, 4], which its span covers.
            g.SetEnable(1, 4, false);
            g.Click(2, 4);
            g.DoubleClick(1, 4);
            Assert.Empty(links);
            Assert.Equal(-1, g.SelectedY);
            Assert.Empty(doubles);

            // An enabled body cell reports its double-click.
            g.DoubleClick(3, 3);
            Assert.Equal(new[] { new Point(3, 3) }, doubles);

            // A click past the last cell selects nothing.
            g.ClickAt(390, 290);
            // (390, 290) lies past the 150 x 80 pixels of cells.
            Assert.Equal(-1, g.SelectedY);
        }
    }
}

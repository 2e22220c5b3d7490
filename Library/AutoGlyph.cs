/*
 * Small glyphs drawn from code onto transparent bitmaps, for buttons and menus: each is x by y
 * pixels at scale 1 and grows with the scale; the glyph is centred and fills the smaller side.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Library
{
    public class AutoGlyph
    {
        private delegate void Draw(Graphics g, Pen p, Brush b);

        // The drawing works in a unit square (0..1 both ways) centred in the bitmap.
        private static Bitmap Make(float scale, int x, int y, Draw draw)
        {
            int w = Math.Max(1, (int)(x * scale));
            int h = Math.Max(1, (int)(y * scale));
            Bitmap bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Pen p = new Pen(SystemColors.ControlText, 0.16f))
            using (Brush b = new SolidBrush(SystemColors.ControlText))
            {
                g.Clear(Color.Transparent);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                float side = Math.Min(w, h) * 0.75f;
                g.TranslateTransform((w - side) / 2, (h - side) / 2);
                g.ScaleTransform(side, side);
                draw(g, p, b);
            }
            return bmp;
        }

        /// <summary>A triangle pointing right: opens a menu.</summary>
        public static Bitmap Open(float scale, int x, int y)
        {
            return Make(scale, x, y, delegate(Graphics g, Pen p, Brush b) {
                g.FillPolygon(b, new PointF[] { new PointF(0.25f, 0.1f), new PointF(0.8f, 0.5f), new PointF(0.25f, 0.9f) });
            });
        }

        /// <summary>A cross.</summary>
        public static Bitmap Cancel(float scale, int x, int y)
        {
            return Make(scale, x, y, delegate(Graphics g, Pen p, Brush b) {
                g.DrawLine(p, 0.15f, 0.15f, 0.85f, 0.85f);
                g.DrawLine(p, 0.85f, 0.15f, 0.15f, 0.85f);
            });
        }

        public static Bitmap Plus(float scale, int x, int y)
        {
            return Make(scale, x, y, delegate(Graphics g, Pen p, Brush b) {
                g.DrawLine(p, 0.1f, 0.5f, 0.9f, 0.5f);
                g.DrawLine(p, 0.5f, 0.1f, 0.5f, 0.9f);
            });
        }

        public static Bitmap Minus(float scale, int x, int y)
        {
            return Make(scale, x, y, delegate(Graphics g, Pen p, Brush b) {
                g.DrawLine(p, 0.1f, 0.5f, 0.9f, 0.5f);
            });
        }

        /// <summary>A triangle pointing down, as on a drop-down list.</summary>
        public static Bitmap Drop(float scale, int x, int y)
        {
            return Make(scale, x, y, delegate(Graphics g, Pen p, Brush b) {
                g.FillPolygon(b, new PointF[] { new PointF(0.1f, 0.3f), new PointF(0.9f, 0.3f), new PointF(0.5f, 0.75f) });
            });
        }

        /// <summary>An arrow pointing down (shaft and head).</summary>
        public static Bitmap ArrowDown(float scale, int x, int y)
        {
            return Make(scale, x, y, delegate(Graphics g, Pen p, Brush b) {
                g.DrawLine(p, 0.5f, 0.05f, 0.5f, 0.6f);
                g.FillPolygon(b, new PointF[] { new PointF(0.2f, 0.55f), new PointF(0.8f, 0.55f), new PointF(0.5f, 0.95f) });
            });
        }

        /// <summary>A note that pops up: a page with lines of text.</summary>
        public static Bitmap Pop(float scale, int x, int y)
        {
            return Make(scale, x, y, delegate(Graphics g, Pen p, Brush b) {
                using (Pen thin = new Pen(p.Color, 0.08f))
                {
                    g.DrawRectangle(thin, 0.15f, 0.05f, 0.7f, 0.9f);
                    for (float l = 0.3f; l < 0.85f; l += 0.2f)
                        g.DrawLine(thin, 0.3f, l, 0.7f, l);
                }
            });
        }
    }
}

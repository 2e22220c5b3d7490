/*
 * Gives a rectangle a bevelled look by drawing translucent light and dark shading straight onto a
 * caller's Graphics. Make3dEdge strokes four 2-pixel lines, dark along the bottom and right and
 * light along the left and top. Make3dFace builds a small bitmap whose border pixels fade in alpha
 * and stretches it over the rectangle. Each method disposes the pens or bitmap it creates and
 * leaves the Graphics to the caller.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace Library {
    public class Effects {
        public static void Make3dEdge(Graphics g, Rectangle r) {
            Color lightOuter = Color.FromArgb(120, 255, 255, 255);
            Color lightInner = Color.FromArgb(96, 255, 255, 255);
            Color darkInner = Color.FromArgb(96, 0, 0, 0);
            Color darkOuter = Color.FromArgb(120, 0, 0, 0);
            int edge = 2;

            Pen lightOuterPen = new Pen(lightOuter, (float)edge);
            Pen lightInnerPen = new Pen(lightInner, (float)edge);
            Pen darkInnerPen = new Pen(darkInner, (float)edge);
            Pen darkOuterPen = new Pen(darkOuter, (float)edge);

            // Bottom and Right lie one past the last pixel, hence the -1 that keeps the dark lines
            // on the rectangle's edge.
            g.DrawLine(darkOuterPen, r.Left, r.Bottom-1, r.Right, r.Bottom-1);
            g.DrawLine(darkInnerPen, r.Right-1, r.Bottom, r.Right-1, r.Top);
            g.DrawLine(lightInnerPen, r.Left, r.Bottom, r.Left, r.Top);
            g.DrawLine(lightOuterPen, r.Left, r.Top, r.Right, r.Top);

            lightOuterPen.Dispose();
            lightInnerPen.Dispose();
            darkInnerPen.Dispose();
            darkOuterPen.Dispose();
        }

        public static void Make3dFace(Graphics g, Rectangle r) {
            int     map_width;
            int     map_height;
            Bitmap  bmp;
            int     i;

            // The map is one eighth of the rectangle per axis but at least 4, so 100x20 gives a
            // 12x4 bitmap.
            map_width = Math.Max(4, r.Width/8);
            map_height = Math.Max(4, r.Height/8);
            bmp = new Bitmap(map_width, map_height);
            // For a 12-wide map the black bottom row rises in alpha from 28 at the left to 72 at
            // the right, and the white top row from 70 at the right to 180 at the left.
            for (i = 0;  i < map_width;  ++i) {
                bmp.SetPixel(i, map_height-1, Color.FromArgb(24+48*(i+1)/map_width, Color.Black));
                bmp.SetPixel(map_width-i-1, 0, Color.FromArgb(60+120*(i+1)/map_width, Color.White));
            }
            // Columns are written after rows, so all four corner pixels take the column values;
            // inner pixels are never set.
            for (i = 0;  i < map_height;  ++i) {
                bmp.SetPixel(map_width-1, i, Color.FromArgb(24+48*(i+1)/map_height, Color.Black));
                bmp.SetPixel(0, map_height-i-1, Color.FromArgb(60+120*(i+1)/map_height, Color.White));
            }
            g.DrawImage(bmp, r, 0, 0, map_width, map_height, GraphicsUnit.Pixel);
            bmp.Dispose();
        }
    }
}

/*
 * Converts drawing structures to comma-separated text and back. Each reader splits the text
 * through Split, demands an exact part count and converts each part with MyConvert. Each writer
 * passes the numbers through Join in the order the matching reader expects them.
 */
using System;
using System.Drawing;

namespace Library
{
    /// <summary>
    /// Text forms of the System.Drawing structures kept in settings files: numbers separated by
    /// commas ("x,y", "width,height", "x,y,width,height"); a color is "r,g,b", "a,r,g,b" or a
    /// color name. Like MyConvert, a reader never throws: bad text gives an empty value.
    /// </summary>
    public class MyDrawing
    {
        /// <summary>
        /// Gives the parts only when there are exactly count of them; any other count gives null,
        /// and each caller then returns the structure's empty default, so "1,2,3" read as a Point
        /// gives a zero point.
        /// </summary>
        private static string[] Split(string text, int count)
        {
            string[] words = MyConvert.ToString(text).Split(new char[] { ',' });
            return (words.Length == count) ? words : null;
        }

        public static Color ToColor(string text)
        {
            // Both splits are taken first, and at most one can match because a text has only one
            // part count: "255,0,0" fills w3, while "128,255,0,0" fills w4 with alpha first.
            string[] w3 = Split(text, 3);
            string[] w4 = Split(text, 4);

            if (w3 != null)
                return Color.FromArgb(MyConvert.ToInt32(w3[0]), MyConvert.ToInt32(w3[1]), MyConvert.ToInt32(w3[2]));
            if (w4 != null)
                return Color.FromArgb(MyConvert.ToInt32(w4[0]), MyConvert.ToInt32(w4[1]), MyConvert.ToInt32(w4[2]), MyConvert.ToInt32(w4[3]));
            // Text with neither three nor four parts is read as a color name when it is not blank;
            // blank text gives Color.Empty.
            return MyConvert.ToString(text).Trim().Length > 0 ? Color.FromName(text.Trim()) : Color.Empty;
        }

        public static Point ToPoint(string text)
        {
            string[] w = Split(text, 2);
            return (w == null) ? new Point() : new Point(MyConvert.ToInt32(w[0]), MyConvert.ToInt32(w[1]));
        }

        public static PointF ToPointF(string text)
        {
            string[] w = Split(text, 2);
            return (w == null) ? new PointF() : new PointF(MyConvert.ToSingle(w[0]), MyConvert.ToSingle(w[1]));
        }

        public static Size ToSize(string text)
        {
            string[] w = Split(text, 2);
            return (w == null) ? new Size() : new Size(MyConvert.ToInt32(w[0]), MyConvert.ToInt32(w[1]));
        }

        public static SizeF ToSizeF(string text)
        {
            string[] w = Split(text, 2);
            return (w == null) ? new SizeF() : new SizeF(MyConvert.ToSingle(w[0]), MyConvert.ToSingle(w[1]));
        }

        public static Rectangle ToRectangle(string text)
        {
            string[] w = Split(text, 4);
            return (w == null) ? new Rectangle() : new Rectangle(MyConvert.ToInt32(w[0]), MyConvert.ToInt32(w[1]), MyConvert.ToInt32(w[2]), MyConvert.ToInt32(w[3]));
        }

        public static RectangleF ToRectangleF(string text)
        {
            string[] w = Split(text, 4);
            return (w == null) ? new RectangleF() : new RectangleF(MyConvert.ToSingle(w[0]), MyConvert.ToSingle(w[1]), MyConvert.ToSingle(w[2]), MyConvert.ToSingle(w[3]));
        }

        private static string Join(params object[] items)
        {
            string[] words = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
                words[i] = MyConvert.ToString(items[i]);
            return String.Join(",", words);
        }

        public static string ToString(Color c)
        {
            if (c.IsEmpty)
                return String.Empty;
            if (c.IsNamedColor)
                return c.Name;
            // An opaque color drops its alpha so the text has three parts: A=255, R=10, G=20, B=30
            // writes "10,20,30", while A=128 writes "128,10,20,30". ToColor reads either form back
            // by its part count.
            return (c.A == 255) ? Join(c.R, c.G, c.B) : Join(c.A, c.R, c.G, c.B);
        }

        public static string ToString(Point p) { return Join(p.X, p.Y); }
        public static string ToString(PointF p) { return Join(p.X, p.Y); }
        public static string ToString(Size s) { return Join(s.Width, s.Height); }
        public static string ToString(SizeF s) { return Join(s.Width, s.Height); }
        /// <summary>
        /// X, Y, Width, Height is the order in which ToRectangle reads the four parts.
        /// </summary>
        public static string ToString(Rectangle r) { return Join(r.X, r.Y, r.Width, r.Height); }
        public static string ToString(RectangleF r) { return Join(r.X, r.Y, r.Width, r.Height); }
    }
}

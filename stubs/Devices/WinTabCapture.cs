/*
 * Stand-in for the pen tablet (the WinTab device FormSignature captures a signature from). It lists
 * one device, "Mouse Tablet" (a 5 by 4 inch surface), whose strokes come from the mouse: while the
 * left button is held over the capture label, the pen draws into TheBitmap, which the label shows.
 * Open starts the capture in a rectangle of the label, Clear wipes it, Close ends it (TheBitmap
 * stays until the next Open). The ratio (tablet units per inch) has no use for a mouse. Built into
 * the Library assembly in place of the tablet driver.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Library
{
	public class WinTabDevice
	{
		public string Name;
		public Size Surface;					// in inches

		public WinTabDevice(string name, Size surface)
		{
			Name = name;
			Surface = surface;
		}
	}

	public class WinTabList
	{
		public ArrayList List = new ArrayList();
	}

	public class WinTabCapture
	{
		public WinTabList TheList;
		public Bitmap TheBitmap;
		private Control label;
		private Rectangle area;
		private int margin;
		private Pen pen;
		private Color paper;
		private Point last;
		private bool down;

		public WinTabCapture()
		{
			TheList = new WinTabList();
			TheList.List.Add(new WinTabDevice("Mouse Tablet", new Size(5, 4)));
		}

		public void Open(int dev, Control the_label, Rectangle the_area, float ratio, int the_margin, Color c_pen, Color c_paper)
		{
			Close();
			if (dev < 0 || dev >= TheList.List.Count)
				throw new Exception("Library.WinTabCapture.Open - Cannot open device " + dev.ToString());
			label = the_label;
			area = the_area;
			margin = the_margin;
			pen = new Pen(c_pen, 2);
			pen.StartCap = pen.EndCap = LineCap.Round;
			paper = c_paper;
			if (TheBitmap != null)
				TheBitmap.Dispose();
			TheBitmap = new Bitmap(area.Width, area.Height);
			Clear();
			label.MouseDown += Label_MouseDown;
			label.MouseMove += Label_MouseMove;
			label.MouseUp += Label_MouseUp;
			label.Paint += Label_Paint;
		}

		public void Clear()
		{
			if (TheBitmap == null)
				return;
			using (Graphics g = Graphics.FromImage(TheBitmap))
				g.Clear(paper);
			label.Invalidate();
		}

		public void Close()
		{
			if (label != null)
			{
				label.MouseDown -= Label_MouseDown;
				label.MouseMove -= Label_MouseMove;
				label.MouseUp -= Label_MouseUp;
				label.Paint -= Label_Paint;
				label.Invalidate();
				label = null;
			}
			if (pen != null)
			{
				pen.Dispose();
				pen = null;
			}
			down = false;
		}

		// A label point in bitmap coordinates, kept margin pixels inside the edge.
		private Point ToBitmap(Point p)
		{
			int x = Math.Max(margin, Math.Min(area.Width - 1 - margin, p.X - area.X));
			int y = Math.Max(margin, Math.Min(area.Height - 1 - margin, p.Y - area.Y));
			return new Point(x, y);
		}

		private void Label_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;
			down = true;
			last = ToBitmap(e.Location);
			Label_MouseMove(sender, e);
		}

		private void Label_MouseMove(object sender, MouseEventArgs e)
		{
			if (!down)
				return;
			Point p = ToBitmap(e.Location);
			using (Graphics g = Graphics.FromImage(TheBitmap))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				if (p == last)
					g.FillEllipse(pen.Brush, p.X - 1, p.Y - 1, 2, 2);
				else
					g.DrawLine(pen, last, p);
			}
			last = p;
			label.Invalidate();
		}

		private void Label_MouseUp(object sender, MouseEventArgs e)
		{
			down = false;
		}

		private void Label_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawImage(TheBitmap, area.Location);
		}
	}
}

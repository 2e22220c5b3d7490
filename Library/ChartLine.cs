using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Library
{
	/// <summary>
	/// This class provides a polyline of the chart (axis, grid line, line series). Wide is the
	/// pen width as a fraction of the picture height; 0 draws the thinnest line.
	/// </summary>
	public class ChartLine : ChartItem
	{
		public ArrayList Points;
		public DashStyle Dash;
		public LineCap CapStart;
		public LineCap CapStop;
		public float Wide;

		public ChartLine()
		{
			Points = new ArrayList();
			Dash = DashStyle.Solid;
			CapStart = LineCap.Flat;
			CapStop = LineCap.Flat;
			Wide = 0.0F;
			return;
		}

		/// <summary>
		/// Adds a point to the line
		/// </summary>
		public int Add(PointF p)
		{
			return Points.Add(p);
		}

		protected override void Draw(Graphics g,ChartList chart,Color the_color,SizeF offset)
		{
			if (Points.Count < 2)
				return;

			PointF[] pixel = new PointF[Points.Count];
			for (int i=0; i<pixel.Length; i++)
				pixel[i] = chart.ToPixel((PointF)Points[i],offset);

			using (Pen pen = new Pen(the_color,Math.Max(1.0F,Wide*chart.Height)))
			{
				pen.DashStyle = Dash;
				pen.StartCap = CapStart;
				pen.EndCap = CapStop;
				pen.LineJoin = LineJoin.Round;
				g.DrawLines(pen,pixel);
			}
			return;
		}
	}
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Library
{
	/// <summary>
	/// This class provides a filled shape of the chart (backdrop, bar, area, pie slice, node,
	/// legend swatch). With Fade set, the fill runs from TheColor at the top to Fade at the bottom.
	/// </summary>
	public class ChartPath : ChartItem
	{
		public GraphicsPath Path;
		public Color Fade;

		public ChartPath()
		{
			Path = new GraphicsPath();
			Fade = Color.Empty;
			return;
		}

		protected override void Draw(Graphics g,ChartList chart,Color the_color,SizeF offset)
		{
			if (Path.PointCount == 0)
				return;

			using (GraphicsPath pixel_path = (GraphicsPath)Path.Clone())
			{
				using (Matrix matrix = new Matrix(chart.Width,0.0F,0.0F,chart.Height,
						   offset.Width*chart.Width,offset.Height*chart.Height))
				{
					pixel_path.Transform(matrix);
				}

				RectangleF bounds = pixel_path.GetBounds();
				if (Fade.IsEmpty || (the_color != Tone()) || (bounds.Height <= 0.0F))
				{
					using (Brush brush = new SolidBrush(the_color))
						g.FillPath(brush,pixel_path);
				}
				else
				{
					using (Brush brush = new LinearGradientBrush(bounds,the_color,Tone(Fade),LinearGradientMode.Vertical))
						g.FillPath(brush,pixel_path);
				}
			}
			return;
		}
	}
}

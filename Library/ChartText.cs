using System;
using System.Drawing;

namespace Library
{
	/// <summary>
	/// This class provides a text of the chart, placed at ThePoint by its alignment: XAlign says
	/// which edge (or the centre) of the text lies on ThePoint across, YAlign the same down.
	/// FSize is the font size as a fraction of the picture height.
	/// </summary>
	public class ChartText : ChartItem
	{
		public string Text;
		public PointF ThePoint;
		public ChartXAlign XAlign;
		public ChartYAlign YAlign;
		public string FName;
		public FontStyle FStyle;
		public float FSize;

		public ChartText()
		{
			Text = String.Empty;
			ThePoint = PointF.Empty;
			XAlign = ChartXAlign.Left;
			YAlign = ChartYAlign.Top;
			FName = "Microsoft Sans Serif";
			FStyle = FontStyle.Regular;
			FSize = 0.05F;
			return;
		}

		/// <summary>
		/// The rectangle the text takes up, in chart units
		/// </summary>
		public RectangleF GetRect(ChartList chart)
		{
			SizeF size = chart.Measure(FName,FStyle,FSize,Text);
			float fx = ThePoint.X;
			float fy = ThePoint.Y;
			switch (XAlign)
			{
				case ChartXAlign.Center:
					fx -= size.Width/2.0F;
					break;
				case ChartXAlign.Right:
					fx -= size.Width;
					break;
			}
			switch (YAlign)
			{
				case ChartYAlign.Center:
					fy -= size.Height/2.0F;
					break;
				case ChartYAlign.Bottom:
					fy -= size.Height;
					break;
			}
			return new RectangleF(fx,fy,size.Width,size.Height);
		}

		protected override void Draw(Graphics g,ChartList chart,Color the_color,SizeF offset)
		{
			if (Text.Length == 0)
				return;

			RectangleF rect = GetRect(chart);
			using (Font font = chart.MakeFont(FName,FStyle,FSize))
			using (Brush brush = new SolidBrush(the_color))
			{
				g.DrawString(Text,font,brush,chart.ToPixel(rect.Location,offset),StringFormat.GenericTypographic);
			}
			return;
		}
	}
}

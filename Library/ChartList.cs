using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Library
{
	/// <summary>
	/// This class provides the list of chart items (ChartPath, ChartLine, ChartText) that
	/// PlotGraph builds for a picture of the given pixel size. Items are in unit-square chart
	/// coordinates: x 0..1 across the width, y 0..1 down the height; font sizes and line widths
	/// are fractions of the height. Ratio is width over height, so a length of d/Ratio across
	/// looks as long as d down.
	/// </summary>
	public class ChartList
	{
		public ArrayList List;
		public int Width;
		public int Height;
		public float Ratio;

		private Bitmap MeasureImage;
		private Graphics MeasureGraphics;

		public ChartList(int w,int h)
		{
			List = new ArrayList();
			Width = Math.Max(1,w);
			Height = Math.Max(1,h);
			Ratio = (float)Width/(float)Height;
			MeasureImage = new Bitmap(1,1);
			MeasureGraphics = Graphics.FromImage(MeasureImage);
			MeasureGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
			return;
		}

		/// <summary>
		/// Adds an item at the end (it is drawn over the items before it)
		/// </summary>
		public int Add(ChartItem item)
		{
			return List.Add(item);
		}

		/// <summary>
		/// The font of the given chart size (a fraction of the height) in pixels
		/// </summary>
		public Font MakeFont(string fname,FontStyle fstyle,float fsize)
		{
			return new Font(fname,Math.Max(1.0F,fsize*Height),fstyle,GraphicsUnit.Pixel);
		}

		/// <summary>
		/// The size of the text in chart units
		/// </summary>
		public SizeF Measure(string fname,FontStyle fstyle,float fsize,string text)
		{
			using (Font font = MakeFont(fname,fstyle,fsize))
			{
				SizeF size = MeasureGraphics.MeasureString(text,font,PointF.Empty,StringFormat.GenericTypographic);
				return new SizeF(size.Width/Width,size.Height/Height);
			}
		}

		/// <summary>
		/// Converts a chart point (moved by the offset) to pixels
		/// </summary>
		public PointF ToPixel(PointF p,SizeF offset)
		{
			return new PointF((p.X+offset.Width)*Width,(p.Y+offset.Height)*Height);
		}

		/// <summary>
		/// Draws every item in list order onto the graphics
		/// </summary>
		public void Draw(Graphics g)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;
			foreach (ChartItem item in List)
			{
				item.Draw(g,this);
			}
			return;
		}
	}
}

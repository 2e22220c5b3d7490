namespace DataNetCommon {
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using Library;

	/// <summary>
	/// A small coloured mark (a gauge or warning band) drawn from a path laid out on a 32 x 32
	/// grid, scaled into whatever rectangle it is drawn in.
	/// </summary>
	public class DataNetIcon {
		public IconRender TheRender;
		public Color TheColor;
		public GraphicsPath ThePath;

		public DataNetIcon() {
			TheRender=IconRender.Button;
			TheColor=Color.Gray;
			ThePath=AutoShape.RectangleRounded(new RectangleF(0,0,32,32),2);
		}

		/// <summary>
		/// Highlight fills the shape from white at the top to the colour at the bottom; Button fills
		/// it with the colour and rims it with a light top-left and a dark bottom-right edge. Both
		/// get a dark outline.
		/// </summary>
		public void Draw(Rectangle TheRect,Bitmap TheBitmap) {
			using (Graphics g=Graphics.FromImage(TheBitmap))
			using (GraphicsPath p=(GraphicsPath)ThePath.Clone()) {
				RectangleF b=p.GetBounds();
				Matrix m=new Matrix();
				m.Translate(TheRect.X,TheRect.Y);
				m.Scale((TheRect.Width-1)/System.Math.Max(b.Right,1f),(TheRect.Height-1)/System.Math.Max(b.Bottom,1f));
				p.Transform(m);
				g.SmoothingMode=SmoothingMode.AntiAlias;
				Color dark=Color.FromArgb(TheColor.R/2,TheColor.G/2,TheColor.B/2);
				switch (TheRender) {
				case IconRender.Highlight:
					using (Brush f=new LinearGradientBrush(TheRect,Color.White,TheColor,LinearGradientMode.Vertical)) g.FillPath(f,p);
					break;
				default:
					using (Brush f=new SolidBrush(TheColor)) g.FillPath(f,p);
					using (Pen l=new Pen(Color.FromArgb(128,Color.White))) g.DrawLine(l,TheRect.X+1,TheRect.Y+1,TheRect.Right-2,TheRect.Y+1);
					using (Pen d=new Pen(dark)) g.DrawLine(d,TheRect.X+1,TheRect.Bottom-2,TheRect.Right-2,TheRect.Bottom-2);
					break;
				}
				using (Pen o=new Pen(dark)) g.DrawPath(o,p);
			}
		}
	}
}

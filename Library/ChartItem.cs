using System;
using System.Drawing;

namespace Library
{
	/// <summary>
	/// This class provides the drawing attributes that every item of a ChartList shares.
	/// Alpha is the opacity (0..1), Gamma brightens (above 1) or darkens (below 1) the colour,
	/// and Shadow draws a dark copy of the item slightly down and to the right first.
	/// </summary>
	[Serializable()]
	public abstract class ChartItem
	{
		public Color TheColor;
		public float Alpha;
		public float Gamma;
		public bool Shadow;

		public ChartItem()
		{
			TheColor = Color.Black;
			Alpha = 1.0F;
			Gamma = 1.0F;
			Shadow = false;
			return;
		}

		/// <summary>
		/// The colour to paint with, after alpha and gamma
		/// </summary>
		public Color Tone()
		{
			return Tone(TheColor);
		}

		/// <summary>
		/// The given colour after alpha and gamma
		/// </summary>
		public Color Tone(Color the_color)
		{
			int a = (int)Math.Round(the_color.A*Math.Max(0.0F,Math.Min(1.0F,Alpha)));
			return Color.FromArgb(a,GammaOf(the_color.R),GammaOf(the_color.G),GammaOf(the_color.B));
		}

		private int GammaOf(int c)
		{
			if ((Gamma == 1.0F) || (Gamma <= 0.0F))
				return c;
			return (int)Math.Round(255.0*Math.Pow(c/255.0,1.0/Gamma));
		}

		/// <summary>
		/// Draws the item onto the graphics of the chart's picture
		/// </summary>
		/// <param name="g">the graphics</param>
		/// <param name="chart">the chart the item belongs to</param>
		public void Draw(Graphics g,ChartList chart)
		{
			if (Shadow)
			{
				// The shadow is offset by half a percent of the height, the same visual distance
				// across as down.
				Draw(g,chart,Color.FromArgb((int)(96*Math.Max(0.0F,Math.Min(1.0F,Alpha))),0,0,0),
					new SizeF(0.005F/chart.Ratio,0.005F));
			}
			Draw(g,chart,Tone(),SizeF.Empty);
			return;
		}

		/// <summary>
		/// Draws the item in the given colour, moved by the given offset in chart units
		/// </summary>
		protected abstract void Draw(Graphics g,ChartList chart,Color the_color,SizeF offset);
	}
}

/*
 * One fill-rate threshold with a highlight color; Hit is true for any rate at or above it, so a
 * threshold of 50 hits at 50 and above.
 */
namespace DataNetCommon {
	using System.Drawing;
	using Library;

	public class GaugeItem : DataNetIcon {
		public decimal TheRate;

		public GaugeItem(decimal TheRate,Color TheColor) {
			this.TheRate=TheRate;
			this.TheRender=IconRender.Highlight;
			this.TheColor=TheColor;
			ThePath=AutoShape.RectangleRounded(new RectangleF(0,0,32,32),2);
		}

		public bool Hit(decimal TheRate) {
			if (TheRate >= this.TheRate) {return true;}
			return false;
		}
	}
}

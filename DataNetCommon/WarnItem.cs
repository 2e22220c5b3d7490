namespace DataNetCommon {
	using System;
	using System.Drawing;
	using Library;

	public class WarnItem : DataNetIcon {
		public int TheDays;

		public WarnItem(int TheDays,Color TheColor) {
			this.TheDays=TheDays;
			this.TheRender=IconRender.Highlight;
			this.TheColor=TheColor;
			ThePath=AutoShape.RectangleRounded(new RectangleF(0,0,32,32),16);
		}

		/// <summary>
		/// A date no more than TheDays days from today counts as a hit; past dates always do.
		/// </summary>
		public bool Hit(DateTime TheDate) {
			if (TheDate.Date <= DateTime.Today.AddDays(TheDays)) {return true;}
			return false;
		}
	}
}

namespace DataNetCommon {
	using System;
	using System.Drawing;
	using System.Collections;

	/// <summary>
	/// The warning bands of alerts by how near their date is: band 0 within DefBand0 days, band 1
	/// (more urgent) within DefBand1 days. The bands run from the widest to the narrowest.
	/// </summary>
	public class WarnList {
		public ArrayList TheList;

		static public int DefBand0=30;
		static public int DefBand1=7;
		static public Color DefColor0=Color.FromArgb(255,160,32);
		static public Color DefColor1=Color.FromArgb(255,32,32);

		public WarnList() {
			TheList=new ArrayList();
			Defaults();
		}

		public WarnItem this[int i] {
			get {return (WarnItem)TheList[i];}
		}

		public int Count {get{return TheList.Count;}}

		public void Defaults() {
			TheList.Clear();
			TheList.Add(new WarnItem(DefBand0,DefColor0));
			TheList.Add(new WarnItem(DefBand1,DefColor1));
		}

		/// <summary>
		/// The last band the date hits, or -1 when it is further off than every band.
		/// </summary>
		public int FindBand(DateTime TheDate) {
			int i,c,TheIndex;

			TheIndex=-1;
			c=TheList.Count;
			for (i=0; i < c; i++) {
				if (((WarnItem)TheList[i]).Hit(TheDate) == false) break;
				TheIndex=i;
			}
			return TheIndex;
		}
	}
}

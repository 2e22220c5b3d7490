/*
 * Holds an ordered pair of gauge thresholds on the 0–100 rate scale, reset to 50 and 90 with their
 * colors. FindBand reports the highest band a rate reaches. The init-file methods load and save
 * the two thresholds by position, so the list must hold at least two items, which Defaults
 * guarantees.
 */
namespace DataNetCommon {
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Collections;
	using Library;

	public class GaugeList {
		public ArrayList TheList;
		static public decimal RateMin=0;
		static public decimal RateMax=100;

		static public int DefBand0=50;
		static public int DefBand1=90;
		static public Color DefColor0=Color.FromArgb(255,160,32);
		static public Color DefColor1=Color.FromArgb(255,32,32);

			//------------------------------------------------------------------------
		public GaugeList() {
			TheList=new ArrayList();
			Defaults();
		}

		//------------------------------------------------------------------------
		static public void DropFillRate(ComboBox c) {
			int	i,j;

			c.Items.Clear();
			i=(int)RateMin;
			j=(int)RateMax;
			// Adds every whole number from RateMin to RateMax inclusive, which is 101 entries for
			// the default 0–100.
			for (; i <= j; i++) {c.Items.Add(i);}
		}

		//------------------------------------------------------------------------
		public GaugeItem this[int i] {
			get {return (GaugeItem)TheList[i];}
		}

		public int Count {get{return TheList.Count;}}

		//------------------------------------------------------------------------
		public void Defaults() {
			TheList.Clear();
			TheList.Add(new GaugeItem(DefBand0,DefColor0));
			TheList.Add(new GaugeItem(DefBand1,DefColor1));
		}

		//------------------------------------------------------------------------
		public int FindBand(decimal TheRate) {
			int i,c,TheIndex;

			TheIndex=-1;
			c=TheList.Count;
			// Returns the last index in the unbroken run of hits from the start, and items after
			// the first miss are not checked. With the defaults, 30 gives -1, 75 gives 0 and 95
			// gives 1.
			for (i=0; i < c; i++) {
				if (((GaugeItem)TheList[i]).Hit(TheRate) == false) break;
				TheIndex=i;
			}
			return TheIndex;
		}

		public void InitFileGet(InitFile Init) {
			Defaults();
			decimal TheValue0=((GaugeItem)TheList[0]).TheRate;
			decimal TheValue1=((GaugeItem)TheList[1]).TheRate;
			if (Init.Exists("Gauge0"))		{
				decimal v=Math.Max(RateMin,Math.Min(RateMax,(decimal)Init.GetInt32("Gauge0")));
				TheValue0=v;
			}
			if (Init.Exists("Gauge1"))		{
				// Gauge1 is clamped between the loaded Gauge0 and RateMax, so it never falls below
				// the first threshold; for example, Gauge0=60 and Gauge1=40 give 60 and 60.
				decimal v=Math.Max(TheValue0,Math.Min(RateMax,(decimal)Init.GetInt32("Gauge1")));
				TheValue1=v;
			}
			((GaugeItem)TheList[0]).TheRate=TheValue0;
			((GaugeItem)TheList[1]).TheRate=TheValue1;
		}

		public void InitFileSet(InitFile Init) {
			Init.TokenSet("Gauge0",((GaugeItem)TheList[0]).TheRate);
			Init.TokenSet("Gauge1",((GaugeItem)TheList[1]).TheRate);
		}
	}
}

/*
 * Accumulates pay per person: commissions add to gross, the withholding list derives the withheld
 * amount from gross, and net is gross less that amount. Each step stores its result, so
 * CalcWithhold must follow the last Commission, and CalcNet must follow CalcWithhold, for net to
 * be current. PaycheckList sums these stored fields across items and finds an item by code or
 * name.
 */
namespace DataNetCommon {
	using System;
	using Library;

	public class PaycheckItem {
		public string code;
		public string name;
		public decimal gross;
		public decimal withhold;
		public decimal net;
		public WithholdList w_list;

		public PaycheckItem() {
			code=string.Empty;
			name=string.Empty;
			gross=0;
			withhold=0;
			net=0;
			w_list=new WithholdList();
		}

		public PaycheckItem(string code,string name) {
			this.code=code;
			this.name=name;
			gross=0;
			withhold=0;
			net=0;
			w_list=new WithholdList();
		}

		public void Commission(decimal amount,decimal rate) {
			// Each commission is rounded to cents on its own before it is added, with midpoints
			// rounded away from zero: 1234.50 at 3% is 37.035, which gives 37.04.
			gross+=Math.Round(amount*rate*0.01m,2,MidpointRounding.AwayFromZero);
		}

		public void CalcWithhold() {
			withhold=w_list.amount(gross);
		}

		public void CalcNet() {
			net=gross-withhold;
		}
	}

	public class PaycheckList {
		public System.Collections.ArrayList list;

		public PaycheckList() {
			list=new System.Collections.ArrayList();
		}

		public int Count { get { return list.Count; } }

		public decimal gross { get {
			decimal amount=0;
			int i,c;

			c=list.Count;
			for (i=0; i < c; i++) {
				PaycheckItem item=(PaycheckItem)list[i];
				amount+=item.gross;
			}

			return amount;
		} }

		public decimal withhold { get {
			decimal amount=0;
			int i,c;

			c=list.Count;
			for (i=0; i < c; i++) {
				PaycheckItem item=(PaycheckItem)list[i];
				amount+=item.withhold;
			}

			return amount;
		} }
			
		public decimal net { get {
			decimal amount=0;
			int i,c;

			c=list.Count;
			for (i=0; i < c; i++) {
				PaycheckItem item=(PaycheckItem)list[i];
				amount+=item.net;
			}

			return amount;
		} }

		public PaycheckItem this[int i] {
			get {
				PaycheckItem item=(PaycheckItem)list[i];
				return item;
			}
		}

		public void Clear() {
			list.Clear();
		}

		public int Add(PaycheckItem p_item) {
			return list.Add(p_item);
		}

		public int Find(string code,string name) {
			int index=-1;
			int i,c;

			c=list.Count;
			for (i=0; i < c; i++) {
				PaycheckItem item=(PaycheckItem)list[i];
				// Codes are compared only when both are non-empty; otherwise names are compared,
				// both case-insensitively. The loop does not stop at a match, so the last match's
				// index is returned, or -1 if there is none.
				if (code.Length > 0 && item.code.Length > 0) {
					if (string.Compare(code,item.code,true) == 0) index=i;
				} else {
					if (string.Compare(name,item.name,true) == 0) index=i;
				}
			}

			return index;
		}
	}
}

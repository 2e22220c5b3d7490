/*
 * Holds withholding rules; the list's amount applies every rule to the same gross and sums the
 * results, which gives zero when the list is empty. The base rule withholds nothing, and the
 * income-tax rule takes 10% rounded to cents.
 */
namespace DataNetCommon {
	using System;
	using Library;

	public abstract class WithholdItem {
		public virtual string label { get { return string.Empty; } }
		public virtual decimal amount(decimal gross) { return 0; }
	}

	public class HaitiIncomeTax : WithholdItem {
		public decimal rate { get { return 10.00m; } }

		public override decimal amount(decimal gross) {
			// Example: a gross of 123.45 gives 12.345, which rounds away from zero to 12.35.
			decimal amount=Math.Round(gross*rate*0.01m,2,MidpointRounding.AwayFromZero);
			return amount;
		}
	}

	public class WithholdList {
		public System.Collections.ArrayList list;

		public WithholdList() {
			list=new System.Collections.ArrayList();
		}

		public int Count { get { return list.Count; } }
		public WithholdItem this[int i] {
			get {
				WithholdItem item=(WithholdItem)list[i];
				return item;
			}
		}

		public void Clear() {
			list.Clear();
		}

		public int Add(WithholdItem w_item) {
			return list.Add(w_item);
		}

		public decimal amount(decimal gross) {
			decimal amount=0;
			int i,c;

			c=list.Count;
			for (i=0; i < c; i++) {
				WithholdItem item=(WithholdItem)list[i];
				amount+=item.amount(gross);
			}

			return amount;
		}
	}
}

/*
 * Models a payment fee that can be worked forward from the net amount or back from the gross. It
 * is stored as a one-element XML document whose root name is the concrete class name. FromDocument
 * reverses DocumentOut by mapping that name to a class and letting the class read its own
 * attributes. PayFeeBasic, a fixed amount plus a rounded-up percentage, is the only type it
 * recognizes.
 */
namespace DataNetCommon {
	using System;
	using System.Xml;
	using Library;

	public abstract class PayFee {

		public abstract void CalcGross(ref decimal gross,ref decimal fee,decimal net);

		public abstract void CalcNet(decimal gross,ref decimal fee,ref decimal net);

		public abstract void MarkupOut(XmlElement e_item);

		public abstract void MarkupIn(XmlElement e_item);

		public string DocumentOut() {
			XmlDocument doc=new XmlDocument();
			XmlElement e_node=doc.CreateElement(this.GetType().Name);
			this.MarkupOut(e_node);
			doc.AppendChild(e_node);
			return doc.OuterXml;
		}

		public static PayFee FromDocument(string t) {
			PayFee result=null;

			// Every failure, including empty text, bad XML and an unknown root name, is rethrown
			// as one exception whose message wraps the original message.
			try {
				if (t.Trim().Length > 0) {
					XmlDocument doc=new XmlDocument();
					doc.XmlResolver=null;
					XmlElement e;
					doc.LoadXml(t);
					e=doc.DocumentElement;
					if (e != null) {
						string name=e.Name;
						switch(name) {
						case "PayFeeBasic":
							result=new PayFeeBasic();
							break;
						default:
							throw(new Exception("Unknown type \""+name+"\""));
						}
						result.MarkupIn(e);
					} else {
						throw(new Exception("No document element"));
					}
				} else {
					throw(new Exception("Empty document"));
				}
			} catch(Exception exc) {
				throw(new Exception("PayFee.FromDocument () failure {"+exc.Message+"}"));
			}
			return result;
		}
	}

	public class PayFeeBasic : PayFee {
		public decimal amount;
		public decimal percent;
		public decimal round;

		public PayFeeBasic() {
			this.amount=0;
			this.percent=0;
			this.round=0;
		}

		public override void CalcGross(ref decimal gross,ref decimal fee, decimal net) {
			// A zero round means cent rounding; the percentage part is rounded up to a multiple of
			// r.
			decimal r=((round == 0)?0.01m:round);

			// The percentage is taken of the gross that the net implies. Example: net 100, percent
			// 3, amount 0.30 and round 0 give 100/0.97*0.03 = 3.0928, rounded up to 3.10; adding
			// 0.30 gives a fee of 3.40 and a gross of 103.40. A percent of 100 divides by zero.
			fee=Math.Ceiling(net/(1-percent*0.01m)*percent*0.01m/r)*r+amount;
			gross=net+fee;
		}

		public override void CalcNet(decimal gross,ref decimal fee,ref decimal net) {
			decimal r=((round == 0)?0.01m:round);

			// A gross of zero or less gives no fee. A gross that is not above the fixed amount, or
			// not above it plus one rounding step when a percentage applies, is all fee.
			if (gross > 0) {
				if (gross > amount) {
					decimal min=amount+((percent == 0)?0:r);
					if (gross > min) {
						// Example: a gross of 103.40 with the fee above gives 103.10*0.03 = 3.093,
						// rounded up to 3.10; adding 0.30 gives a fee of 3.40 and a net of 100.00.
						fee=amount+Math.Ceiling((gross-amount)*percent*0.01m/r)*r;
						net=gross-fee;
					} else {
						fee=gross;
						net=0;
					}
				} else {
					fee=gross;
					net=0;
				}
			} else {
				fee=0;
				net=0;
			}
		}

		public override void MarkupOut(XmlElement e_item) {
			e_item.SetAttribute("Amount",MyConvert.ToString(this.amount));
			e_item.SetAttribute("Percent",MyConvert.ToString(this.percent));
			e_item.SetAttribute("Round",MyConvert.ToString(this.round));
		}

		public override void MarkupIn(XmlElement e_item) {
			if (e_item.HasAttribute("Amount")) {
				this.amount=MyConvert.ToDecimal(e_item.GetAttribute("Amount"));
			}
			if (e_item.HasAttribute("Percent")) {
				this.percent=MyConvert.ToDecimal(e_item.GetAttribute("Percent"));
			}
			if (e_item.HasAttribute("Round")) {
				this.round=MyConvert.ToDecimal(e_item.GetAttribute("Round"));
			}
		}

		public static PayFeeBasic FromProfile(ProdProfile profile,string type,string currency) {
			PayFeeBasic result=new PayFeeBasic();
			string name=@"Cashier("+type+@").PayFee("+currency+@").";
			result.amount=profile.GetDecimal(name+"Amount");
			result.percent=profile.GetDecimal(name+"Percent");
			result.round=profile.GetDecimal(name+"Round");
			return result;
		}
	}
}

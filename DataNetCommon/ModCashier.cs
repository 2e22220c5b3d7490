/*
 * Cashier fee settings: a commission Rate capped by Max, the payment kinds allowed, and an
 * optional account with currency and limit. Filter turns an entry's granted settings into the
 * ceiling for a new round. MarkupIn then adds what each Cashier document allows, but only while
 * Enable is set. MarkupOut writes a Cashier document only when Check is set, nesting HasAccount
 * under CanCash and HasLimit under HasAccount.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Resources;
using Library;

namespace DataNetCommon
{
	public class ModCashier
	{
		public ModCashier()
		{
			Max = 0;
			Enable = false;
			Check = false;
			Rate = 0;
			CanCash = false;
			CanCheck = false;
			CanAuto = false;
			CanCard = false;
			HasAccount = false;
			CurrencyCode = string.Empty;
			HasLimit = false;
			Amount = 0;
		}

		public static ModCashier Root
		{
			get
			{
				ModCashier result;
				decimal our_rate;

				result = new ModCashier();
				// 10000 with scale 2 is 100.00, used as both the cap and the rate. The root entry
				// allows every payment kind.
				our_rate = new decimal(10000, 0, 0, false, 2);

				result.Max = our_rate;
				result.Enable = true;
				result.Check = true;
				result.Rate = our_rate;
				result.CanCash = true;
				result.CanCheck = true;
				result.CanAuto = true;
				result.CanCard = true;

				return result;
			}
		}

		public ModCashier Clone()
		{
			ModCashier result;

			result = new ModCashier();

			result.Max = Max;
			result.Enable = Enable;
			result.Check = Check;
			result.Rate = Rate;
			result.CanCash = CanCash;
			result.CanCheck = CanCheck;
			result.CanAuto = CanAuto;
			result.CanCard = CanCard;
			result.HasAccount = HasAccount;
			result.CurrencyCode = CurrencyCode;
			result.HasLimit = HasLimit;
			result.Amount = Amount;

			return result;
		}

		/// <summary>
		/// When enabled, the old Rate becomes the new Max and the old Check becomes the new Enable,
		/// and everything else is cleared. An entry that was not checked is therefore disabled, and
		/// the later MarkupIn calls cannot exceed the earlier rate.
		/// </summary>
		public void Filter()
		{
			// A biller that is receiving commission is restricted 
			// to accept fee parameters only if he actually participating 
			// (ie enabled and checked)

			if (Enable)
			{
				Max = Rate;
				Enable = Check;
				Check = false;
				Rate = 0;
				CanCash = false;
				CanCheck = false;
				CanAuto = false;
				CanCard = false;
				HasAccount = false;
				CurrencyCode = string.Empty;
				HasLimit = false;
				Amount = 0;
			}
		}

		/// <summary>
		/// rate receives Rate minus used, and used is then set to Rate. Called in turn on rates 2
		/// then 5, starting from used 0, it gives rate 2 (true) and then rate 3 (true), ending with
		/// used 5. A following rate of 5 gives 0 and returns false.
		/// </summary>
		public bool Commission(ref decimal used, ref decimal rate)
		{
			// Called serially to see if more commission is available
			// This returns false as soon as there is no more

			bool result;

			result = false;

			rate = Rate - used;
			if (rate > 0)
			{
				result = true;
			}
			used = Rate;

			return result;
		}

		public XmlDocument MarkupOut()
		{
			XmlDocument result;

			result = new XmlDocument();

			// An unchecked entry gives a document with no root element.
			if (Check)
			{
				XmlElement e_c;

				e_c = result.CreateElement("Cashier");
				e_c.SetAttribute("Rate", MyConvert.ToString(Rate));

				if (CanCash)
				{
					XmlElement e_cc;

					e_cc = e_c.OwnerDocument.CreateElement("CanCash");

					if (HasAccount)
					{
						XmlElement e_ha;

						e_ha = e_cc.OwnerDocument.CreateElement("HasAccount");
						e_ha.SetAttribute("CurrencyCode", CurrencyCode);

						if (HasLimit)
						{
							XmlElement e_hl;

							e_hl = e_ha.OwnerDocument.CreateElement("HasLimit");
							e_hl.SetAttribute("Amount", MyConvert.ToString(Amount));

							e_ha.AppendChild(e_hl);
						}

						e_cc.AppendChild(e_ha);
					}

					e_c.AppendChild(e_cc);
				}

				if (CanCheck)
				{
					XmlElement e_cc;

					e_cc = e_c.OwnerDocument.CreateElement("CanCheck");

					e_c.AppendChild(e_cc);
				}

				if (CanAuto)
				{
					XmlElement e_ca;

					e_ca = e_c.OwnerDocument.CreateElement("CanAuto");

					e_c.AppendChild(e_ca);
				}

				if (CanCard)
				{
					XmlElement e_cc;

					e_cc = e_c.OwnerDocument.CreateElement("CanCard");

					e_c.AppendChild(e_cc);
				}

				result.AppendChild(e_c);
			}

			return result;
		}

		/// <summary>
		/// Disabling external resolution keeps parsing to the given text. Malformed text is ignored
		/// and leaves the fields as they were.
		/// </summary>
		public void MarkupIn(string t)
		{
			XmlDocument x = new XmlDocument();
			x.XmlResolver = null;
			try
			{
				x.LoadXml(t);
				MarkupIn(x);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Flags are only ever set to true here, so repeated calls build up the union of what each
		/// document allows. Rate is the exception: each call replaces it, capped at Max. Nothing
		/// happens unless the root is Cashier, matched without regard to case, and Enable is set.
		/// </summary>
		public void MarkupIn(XmlDocument d)
		{
			// This markup is additive. You call it a few times

			XmlElement e_c;

			e_c = d.DocumentElement;
			if ((e_c != null) && (string.Compare(e_c.Name, "Cashier", true) == 0) && Enable)
			{
				Check = true;

				if (e_c.HasAttribute("Rate"))
				{
					Rate = Math.Min(Max, MyConvert.ToDecimal(e_c.GetAttribute("Rate")));
				}

				XmlElement e_cc;

				e_cc = e_c["CanCash"];
				if (e_cc != null)
				{
					CanCash = true;

					XmlElement e_ca;

					e_ca = e_cc["HasAccount"];
					if (e_ca != null)
					{
						HasAccount = true;

						if (e_ca.HasAttribute("CurrencyCode"))
						{
							CurrencyCode = e_ca.GetAttribute("CurrencyCode");
						}

						XmlElement e_hl;

						e_hl = e_ca["HasLimit"];
						if (e_hl != null)
						{
							HasLimit = true;

							if (e_hl.HasAttribute("Amount"))
							{
								Amount = MyConvert.ToDecimal(e_hl.GetAttribute("Amount"));
							}
						}
					}
				}

				XmlElement e_ch;

				e_ch = e_c["CanCheck"];
				if (e_ch != null)
				{
					CanCheck = true;
				}

				XmlElement e_aa;

				e_aa = e_c["CanAuto"];
				if (e_aa != null)
				{
					CanAuto = true;
				}

				XmlElement e_cd;

				e_cd = e_c["CanCard"];
				if (e_cd != null)
				{
					CanCard = true;
				}
			} // if
		}

		public decimal Max;
		public bool Enable;
		public bool Check;
		public decimal Rate;
		public bool CanCash;
		public bool CanCheck;
		public bool CanAuto;
		public bool CanCard;
		public bool HasAccount;
		public string CurrencyCode;
		public bool HasLimit;
		public decimal Amount;
	}
}

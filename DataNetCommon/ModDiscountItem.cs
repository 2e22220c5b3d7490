/*
 * Discount settings for one company and product pair: a DRate and 100 numbered CRate slots. The
 * slots are written as attributes named by underscore and number, from 1 to 100.
 */
using System.Xml;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;
using Library;

namespace DataNetCommon
{
	public class ModDiscountItem
	{
		public ModDiscountItem()
		{
			CompIndex = string.Empty;
			CompName = string.Empty;
			ProdIndex = string.Empty;
			ProdName = string.Empty;
			Check = false;
			DRate = 0;
			CRate = new decimal[100];
		}

		public ModDiscountItem Clone()
		{
			ModDiscountItem result;

			result = new ModDiscountItem();

			result.CompIndex = CompIndex;
			result.CompName = CompName;
			result.ProdIndex = ProdIndex;
			result.ProdName = ProdName;
			result.Check = Check;
			result.DRate = DRate;
			// Copies element by element, so the clone does not share the rate array.
			for (int i=0; i < 100; i++)
			{
				result.CRate[i] = CRate[i];
			}

			return result;
		}

		/// <summary>
		/// Leaves the names, indexes and Check untouched.
		/// </summary>
		public void Clear()
		{
			DRate = 0;
			for (int i=0; i < 100; i++)
			{
				CRate[i] = 0;
			}
		}

		public void MarkupOut(XmlElement e_item)
		{
			e_item.SetAttribute("DRate", MyConvert.ToString(DRate));
			for (int i=0; i < 100; i++)
			{
				// Only positive rates are written. Slot index 4 becomes attribute "_5", and zero
				// or negative slots are left out.
				if (CRate[i] > 0)
				{
					int j = i + 1;
					string att = "_" + j.ToString();
					e_item.SetAttribute(att, MyConvert.ToString(CRate[i]));
				}
			}
		}

		/// <summary>
		/// DRate keeps its old value when the attribute is missing, but every CRate slot is first
		/// reset to 0. A slot with no attribute therefore reads back as 0.
		/// </summary>
		public void MarkupIn(XmlElement e_item)
		{
			if (e_item.HasAttribute("DRate"))
			{
				DRate = MyConvert.ToDecimal(e_item.GetAttribute("DRate"));
			}

			for (int i=0; i < 100; i++)
			{
				CRate[i] = 0;
			}

			for (int i=0; i < 100; i++)
			{
				int j = i + 1;
				string att = "_" + j.ToString();
				if (e_item.HasAttribute(att))
				{
					CRate[i] = MyConvert.ToDecimal(e_item.GetAttribute(att));
				}
			}
		}

		public string CompIndex;
		public string CompName;
		public string ProdIndex;
		public string ProdName;
		public bool Check;
		public decimal DRate;
		public decimal[] CRate;
	}

}

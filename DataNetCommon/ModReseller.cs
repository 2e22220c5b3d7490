/*
 * Reseller participation flags. They follow the same Root, Filter and additive MarkupIn pattern as
 * the cashier settings, but with no parameters.
 */
using System.Xml;
using System.Windows.Forms;
using System.Resources;
using Library;

namespace DataNetCommon
{
	public class ModReseller
	{
		public ModReseller()
		{
			Enable = false;
			Check = false;
		}

		public static ModReseller Root
		{
			get
			{
				ModReseller result;

				result = new ModReseller();

				result.Enable = true;
				result.Check = true;

				return result;
			}
		}

		public ModReseller Clone()
		{
			ModReseller result;

			result = new ModReseller();

			result.Enable = Enable;
			result.Check = Check;

			return result;
		}

		/// <summary>
		/// An entry that was enabled stays enabled only if it was checked, and it then waits for
		/// MarkupIn to check it again.
		/// </summary>
		public void Filter()
		{
			// A biller that is receiving commission is restricted 
			// to accept fee parameters only if he actually participating 
			// (ie enabled and checked)

			if (Enable)
			{
				Enable = Check;
				Check = false;
			}
		}

		/// <summary>
		/// Gives an empty document, with no root, unless Check is set.
		/// </summary>
		public XmlDocument MarkupOut()
		{
			XmlDocument result;

			result = new XmlDocument();

			if (Check)
			{
				XmlElement e_r;

				e_r = result.CreateElement("Reseller");

				result.AppendChild(e_r);
			}

			return result;
		}

		/// <summary>
		/// Malformed text is ignored and leaves Check unchanged.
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

		public void MarkupIn(XmlDocument d)
		{
			// This markup is additive. You call it a few times

			XmlElement e_r;

			e_r = d.DocumentElement;
			// Once set, Check stays true, whatever later documents say.
			if ((e_r != null) && (string.Compare(e_r.Name, "Reseller", true) == 0) && Enable)
			{
				Check = true;
			} // if
		}

		public bool Enable;
		public bool Check;
	}
}

/*
 * Holds exchange rates keyed by currency code and reads and writes them as XML Item elements. A
 * SortedList keeps the entries, so the codes, the integer indexer and the output all follow sorted
 * key order. A rate defaults to 1 wherever none is given.
 */
using System.Collections;
using System.Xml;
using System.Resources;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Media;
using Library;

namespace DataNetCommon
{
	public class ExchangeItem
    {
        // Properties

        public string code;
        public decimal rate;

		// Instance

		public ExchangeItem(string code)
		{
			this.code = code;
			rate = 1;
		}

		// Markup

		public void MarkupOut(XmlElement e_item)
		{
			e_item.SetAttribute("Rate", MyConvert.ToString(rate));
		}

		/// <summary>
		/// A missing Rate attribute resets the rate to 1 rather than keeping the old value.
		/// </summary>
		public void MarkupIn(XmlElement e_item)
		{
			rate = 1;

			if (e_item.HasAttribute("Rate"))
			{
				rate = MyConvert.ToDecimal(e_item.GetAttribute("Rate"));
			}
		}
	}

    public class ExchangeList
    {
		// Properties

        public SortedList List;

        // Instance

        public ExchangeList()
        {
            List = new SortedList();
        }

        /// <summary>
        /// One item at rate 1 per code. A duplicate or null code makes SortedList.Add throw.
        /// </summary>
        public ExchangeList(string[] codes)
        {
            List = new SortedList();

            foreach (string k in codes)
            {
                ExchangeItem i = new ExchangeItem(k);

                List.Add(k, i);
            } // foreach
        }

        // Properties

        public string[] codes
        {
            get
            {
                string[] k = new string[List.Count];
                int n = 0;

                foreach (string j in List.Keys)
                {
                    k[n++] = j;
                } // foreach

                return k;
            } // get
        }

        public int Count
        {
            get
            {
                return List.Count;
            } // get
        }

        // Item

        public ExchangeItem this[string code]
        {
            get
            {
                ExchangeItem i = null;

                if (List.ContainsKey(code))
                {
                    i = (ExchangeItem)List[code];
                } // if

                return i;
            } // get
        }

        /// <summary>
        /// Indexes in sorted key order. An index outside 0 to Count-1 throws.
        /// </summary>
        public ExchangeItem this[int i]
        {
            get
            {
                ExchangeItem r = (ExchangeItem)List.GetByIndex(i);

                return r;
            } // get
        }

        public bool HasCode(string code)
        {
            return List.ContainsKey(code);
        }

        // Can be called on list to get accurate rate

        public decimal GetRate(string code)
        {
            decimal k = 1;

            if (List.ContainsKey(code))
            {
                ExchangeItem i = (ExchangeItem)List[code];

                k = i.rate;
            } // if

            return k;
        }

        // Markup

        public void MarkupOut(XmlElement e_list)
        {
            foreach (string k in List.Keys)
            {
                ExchangeItem i = (ExchangeItem)List[k];

                XmlElement e_item = e_list.OwnerDocument.CreateElement("Item");
                e_item.SetAttribute("Code", i.code);
                i.MarkupOut(e_item);
                e_list.AppendChild(e_item);
            } // foreach
        }

        public void MarkupIn(XmlElement e_list)
        {
            MarkupIn(e_list, false);
        }

        /// <summary>
        /// Element names are matched without regard to case, and Items without a Code are skipped.
        /// Known codes are updated in place; if a code repeats, the last Item wins. When locked,
        /// unknown codes are ignored, so the set of currencies stays fixed. Entries absent from the
        /// XML are always kept, and a null e_list changes nothing.
        /// </summary>
        public void MarkupIn(XmlElement e_list, bool locked)
        {
            if (e_list != null)
            {
                foreach (XmlNode n in e_list.ChildNodes)
                {
                    if ((n.NodeType == XmlNodeType.Element) && (string.Compare(n.Name, "Item", true) == 0))
                    {
                        XmlElement e_item = (XmlElement)n;

                        if (e_item.HasAttribute("Code"))
                        {
                            string k = e_item.GetAttribute("Code");

                            if (List.ContainsKey(k))
                            {
                                ExchangeItem i = (ExchangeItem)List[k];

                                i.MarkupIn(e_item);
                            }
                            else if (!locked)
                            {
                                ExchangeItem i = new ExchangeItem(k);

                                List.Add(k, i);

                                i.MarkupIn(e_item);
                            } // else
                        } // if
                    } // if
                } // foreach
            } // if
        }
    }
}

/*
 * Keeps a minimum payment amount per code in a list sorted by code, and reads and writes it as
 * Item child elements with Code and Amount attributes. Lookups by an unknown code give null or
 * zero rather than throwing, while the int indexer walks entries in sorted order. MarkupIn updates
 * codes already present and, unless locked, adds new ones.
 */
namespace DataNetCommon {
	using System.Drawing.Imaging;
	using System.Collections;
	using System.Xml;
	using Library;

	//=======================================================================
	public class PayMinItem {

		// PayMinItem
		public string code;
		public decimal amount;

		//-------------------------------------------------------------------
		public PayMinItem(string code) {
			this.code=code;
			this.amount=0;
		}

		//-------------------------------------------------------------------
		public void MarkupOut(XmlElement e_item) {
			e_item.SetAttribute("Amount",MyConvert.ToString(amount));
		}

		//-------------------------------------------------------------------
		public void MarkupIn(XmlElement e_item) {
			// Resets to zero first, so an element without Amount clears a previously loaded value.
			amount=0;
			if (e_item.HasAttribute("Amount")) {
				amount=MyConvert.ToDecimal(e_item.GetAttribute("Amount"));
			}
		}
	}

	//=======================================================================
	public class PayMinList {

		// PayMinList
		public SortedList List;

		//-------------------------------------------------------------------
		public PayMinList() {
			List=new SortedList();
		}

		//-------------------------------------------------------------------
		public PayMinList(string[] codes) {
			// Duplicate codes make SortedList.Add throw ArgumentException.
			List=new SortedList();
			foreach (string code in codes) {
				PayMinItem item = new PayMinItem(code);
				List.Add(code,item);
			}
		}

		//-------------------------------------------------------------------
		public string[] codes {
			get {
				string[] codes = new string[this.List.Count];
				int i = 0;
				// Keys come out in sorted order, which matches the int indexer.
				foreach (string code in this.List.Keys) {
					codes[i++] = code;
				}
				return codes;
			}
		}

		//-------------------------------------------------------------------
		public int Count {
			get {
				return List.Count;
			}
		}

		public PayMinItem this[string code] {
			get {
				PayMinItem item=null;
				if (List.ContainsKey(code)) {
					item=(PayMinItem)List[code];
				}
				return item;
			}
		}

		public PayMinItem this[int i] {
			get {
				// The position is in key order, not in the order the codes were added.
				PayMinItem item=(PayMinItem)List.GetByIndex(i);
				return item;
			}
		}

		//-------------------------------------------------------------------
		public bool HasCode(string code) {
			return List.ContainsKey(code);
		}

		public decimal GetAmount(string code) {
			decimal amount=0;
			if (List.ContainsKey(code)) {
				PayMinItem item=(PayMinItem)List[code];
				amount=item.amount;
			}
			return amount;
		}

		//-------------------------------------------------------------------
		public void MarkupOut(XmlElement e_list) {
			// Writes one Item per entry in key order, and MarkupIn matches these element and
			// attribute names when reading back.
			foreach (string code in List.Keys) {
				PayMinItem item=(PayMinItem)List[code];
				XmlElement e_item=e_list.OwnerDocument.CreateElement("Item");
				e_item.SetAttribute("Code",item.code);
				item.MarkupOut(e_item);
				e_list.AppendChild(e_item);
			}
		}

		//-------------------------------------------------------------------
		public void MarkupIn(XmlElement e_list) {
			MarkupIn(e_list,false);
		}

		/// <summary>
		/// With locked set, codes missing from the list are ignored, so a fixed set of codes from
		/// the constructor only has its amounts updated. A null element, non-element nodes, other
		/// names and Items without Code are skipped. A repeated code is read twice, and the later
		/// amount stays.
		/// </summary>
		public void MarkupIn(XmlElement e_list,bool locked) {
			if (e_list != null) {
				foreach (XmlNode node in e_list.ChildNodes) {
					if (node.NodeType == XmlNodeType.Element) {
						if (string.Compare(node.Name,"Item",true) == 0) {
							XmlElement e_item=(XmlElement)node;
							if (e_item.HasAttribute("Code")) {
								string code=e_item.GetAttribute("Code");
								if (List.ContainsKey(code)) {
									PayMinItem item=(PayMinItem)List[code];
									item.MarkupIn(e_item);
								} else {
									if (locked == false) {
										PayMinItem item=new PayMinItem(code);
										List.Add(code,item);
										item.MarkupIn(e_item);
									}
								}
							}
						}
					}
				}
			}
		}
	}
}

/*
 * Holds a tag's attributes in insertion order, with names matched case-insensitively. Add throws
 * if the name is already present. Find scans linearly and returns null when the name is absent.
 * Get returns the existing entry or, failing that, a new one built from its arguments that is not
 * added to the list.
 */
using System;
using System.Collections;

namespace Library {
	// ---------------------------------------------------------------------
	public class MyXMLAttList {
		public ArrayList list;

		public MyXMLAttList() {
			list = new ArrayList();
			return;
			}
		public void Add(string name, string data, string type) {
			Add(new MyXMLAtt(name, data, type));
			return;
			}
		public void Add(MyXMLAtt att) {
			MyXMLAtt test = Find(att.name);
			if (test == null) {
				list.Add(att);
				}
			else {
				throw new Exception("Library.MyXMLAttList - Duplicate attribute");
				}
			return;
			}
		public MyXMLAtt Get(string name, string data, string type) {
			MyXMLAtt entry = Find(name);
			if (entry == null) {
				entry = new MyXMLAtt(name, data, type);
				}
			return entry;
			}
		public MyXMLAtt Find(string name) {
			int page;
			MyXMLAtt ta;
			MyXMLAtt entry = null;
			page = list.Count;
			for (int p = 0; p < page; p++) {
				ta = (MyXMLAtt) list[p];
				if (String.Compare(ta.name, name, true) == 0) {
					entry = ta;
					break;
					}
				}
			return entry;
			}
		}
	}

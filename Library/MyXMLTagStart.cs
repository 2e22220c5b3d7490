/*
 * Describes an opening tag by its name and attributes, with the parser that found it; it is
 * reported before the element's content and its matching stop tag.
 */
using System;

namespace Library {
	// ---------------------------------------------------------------------
	public class MyXMLTagStart {
		public MyXML parent;
		public string name;
		public MyXMLAttList list;

		public MyXMLTagStart() {
			parent = null;
			name = String.Empty;
			list = new MyXMLAttList();
			return;
			}
		public MyXMLTagStart(MyXML parent, string name, MyXMLAttList list) {
			this.parent = parent;
			this.name = name;
			this.list = list;
			return;
			}
		}
	}

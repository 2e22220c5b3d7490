/*
 * Describes a self-closing tag by its name and attributes; the parser reports it in place of a
 * start and stop pair.
 */
using System;

namespace Library {
	// ---------------------------------------------------------------------
	public class MyXMLTagEmpty {
		public string name;
		public MyXMLAttList list;

		public MyXMLTagEmpty() {
			name = String.Empty;
			list = new MyXMLAttList();
			return;
			}
		public MyXMLTagEmpty(string name, MyXMLAttList list) {
			this.name = name;
			this.list = list;
			return;
			}
		}
	}

/*
 * Names the closing tag that ends an element, reported after all of its content.
 */
using System;

namespace Library {
	// ---------------------------------------------------------------------
	public class MyXMLTagStop {
		public string name;

		public MyXMLTagStop() {
			name = String.Empty;
			return;
			}
		public MyXMLTagStop(string name) {
			this.name = name;
			return;
			}
		}
	}

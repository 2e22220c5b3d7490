/*
 * Carries one run of text found between tags, as passed to a parse callback.
 */
using System;

namespace Library {
	// ---------------------------------------------------------------------
	public class MyXMLContent {
		public string text;

		public MyXMLContent() {
			text = String.Empty;
			return;
			}
		public MyXMLContent(string text) {
			this.text = text;
			return;
			}
		}
	}

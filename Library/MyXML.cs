/*
 * Parses XML text held in memory into callback events: a start-tag object, then the element's text
 * and nested tags, then a stop-tag object, with self-closing tags reported as single objects.
 * FileLoad decodes a file as UTF-8 and passes it to FileText, which stores it and rewinds the
 * shared cursor. Parse then descends through DoElement, one recursion level per open element, and
 * every level advances that one cursor. Tags opening with "?" or "!" are skipped, and failures are
 * rethrown with the cursor's 1-based line and character.
 */
using System;
using System.IO;
using System.Text;

namespace Library {
	public delegate void EventMyXMLItem(object user, object item);
	// ---------------------------------------------------------------------
	public class MyXML {
		protected class MyXMLCursor {
			public int index, x, y;

			public MyXMLCursor() {
				Rewind();
				return;
				}
			/// <summary>
			/// A "\n" starts a new line and a "\r" only resets the column, so a "\r\n" pair counts
			/// as one line break.
			/// </summary>
			public void Next(char c) {
				index++;
				switch (c) {
					case '\n' : {
						x = 0; y++;
						} break;
					case '\r' : {
						x = 0;
						} break;
					default   : {
						x++;
						} break;
					}
				return;
				}
			public void Rewind() {
				index = 0; x = 0; y = 0;
				return;
				}
			public void Copy(MyXMLCursor cursor) {
				index = cursor.index;
				x = cursor.x;
				y = cursor.y;
				return;
				}
			}
		protected class MyXMLTag {
			public int type;  // 0 = unknown, 1 = start, 2 = stop , 3 = empty , -1 = ignored
			public string name;
			public MyXMLAttList list;

			public MyXMLTag() {
				type = 0;
				name = String.Empty;
				list = new MyXMLAttList();
				return;
				}
			}
		private string data;
		private MyXMLCursor cursor;

		public MyXML() {
			data = String.Empty;
			cursor = new MyXMLCursor();
			return;
			}
		public void FileLoad(string fname) {
			if (File.Exists(fname)) {
				FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
				int lens = (int) fs.Length;
				byte[] temp = new byte[lens];
				fs.Read(temp, 0, lens);
				fs.Close();
				UTF8Encoding enc = new UTF8Encoding();
				string data = enc.GetString(temp, 0, lens);
				FileText(data);
				}
			else {
				throw new Exception("Library.TextParse - File \"" + fname + "\" not found");
				}
			return;
			}
		public void FileText(string text) {
			data = text;
			Rewind();
			return;
			}
		public void Rewind() {
			cursor.Rewind();
			return;
			}
		/// <summary>
		/// Parsing continues from the current cursor without rewinding, so after a full parse a
		/// second call finds no data and raises no events until Rewind or FileText is called. A
		/// null callback only checks the text.
		/// </summary>
		public void Parse(EventMyXMLItem callback, object user) {
			try {
				DoElement(callback, user, String.Empty);
				}
			catch (Exception e) {
				throw new Exception(
					"Library.MyXML - Parse failure on line " +
					(cursor.y + 1).ToString() +
					", character " +
					(cursor.x + 1).ToString() +
					" {" +
					e.Message +
					"}"
					);
				}
			return;
			}
		/// <summary>
		/// Reads the content of the element called name, or of the whole document when name is
		/// empty. It returns after that element's matching stop tag or, at document level, at the
		/// end of data. mc holds the current tag's "&lt;" position and ms the current token's
		/// start. stage is the attribute step: 0 expects a name, 1 follows a name, 2 follows "=".
		/// </summary>
		private void DoElement(EventMyXMLItem callback, object user, string name) {
			MyXMLCursor mc = new MyXMLCursor();
			MyXMLCursor ms = new MyXMLCursor();
			MyXMLTag ta = new MyXMLTag();
			MyXMLAtt at = new MyXMLAtt();
			string content = String.Empty;
			bool element = false, tag = false, done = false;
			int stage = 0;

			do {
				if (cursor.index < data.Length) {
					string text = String.Empty;
					int count = 0;
					bool breaker = false;
					char quote = (char) 0;
					bool quoteset = false;
					bool escape = false;

					// Builds one token: accept counts a character into it, move only steps past
					// it, and breaker ends it, so skipped whitespace and quote marks are left out
					// of text.
					do {
						if (cursor.index < data.Length) {
							bool accept = false;
							bool move = false;
							char c = data[cursor.index];

							if (tag) {
								// Within quotes every character up to the matching quote is part
								// of the value, including ">" and "="; escape then marks the token
								// so it is never read as punctuation.
								if (quoteset) {
									if (c == quote) {
										move = true;
										breaker = true;
										escape = true;
										}
									else {
										accept = true;
										}
									}
								else {
									switch (c) {
										case ' ' :
										case '\t' :
										case '\n' :
										case '\r' : {
											if (count == 0) {
												move = true;
												}
											else {
												breaker = true;
												}
											} break;
										case '<' :
										case '>' :
										case '[' :
										case ']' :
										case '|' :
										case '!' :
										case '(' : case ')' :
										case '?' :
										case '=' :
										case '/' : {
											// Punctuation forms a one-character token when it
											// comes first; otherwise it ends the current token
											// without being consumed, so "a=" yields "a" and then
											// "=" on the next pass.
											if (count == 0) {
												accept = true;
												}
											breaker = true;
											} break;
										case '"' :
										case '\'' : {
											if (count == 0) {
												if (stage == 2) {
													quote = c;
													quoteset = true;
													move = true;
													}
												else if (ta.type == -1) {
													accept = true;
													}
												else {
													throw new Exception("Invalid format");
													}
												}
											else {
												breaker = true;
												}
											} break;
										default : {
											accept = true;
											} break;
										}
									}
								}
							else {
								switch (c) {
									case '<' : {
										if (count == 0) {
											accept = true;
											}
										else {
											escape = true;
											}
										breaker = true;
										} break;
									default : {
										accept = true;
										} break;
									}
								}
							if (accept) {
								if (count == 0) {
									ms.Copy(cursor);
									}
								count++;
								move = true;
								}
							if (move) {
								cursor.Next(c);
								}
							}
						else {
							breaker = true;
							}
						if (breaker) {
							text = data.Substring(ms.index, count);
							}
						} while (!breaker);
					if (escape) {
						text = MyXMLEscape.In(text);
						}

					if (tag) {
						// An empty token with no pending value only comes from end of data, which
						// the next pass reports as an error; at stage 2 it is an empty quoted
						// value.
						if ((text.Length == 0) && (stage != 2)) {
							continue;
							}
						else if ((!escape) && (String.Compare(text, ">", true) == 0)) {
							if (stage > 0)
								throw new Exception("Incomplete attribute");

							switch (ta.type) {
								case 0 : {
									throw new Exception("Invalid format");
									}
								case 1 : {
									// A second start tag at document level is rejected, so there
									// is at most one root element.
									if (name.Length == 0) {
										if (element) throw new Exception("Multiple roots");
										}
									if (callback != null) {
										callback(user, new MyXMLTagStart(this, ta.name, ta.list));
										}
									DoElement(callback, user, ta.name);
									element = true;
									} break;
								case 2 : {
									if (name.Length == 0) {
										// At top level a closing tag has no open element; the
										// cursor is restored to its "<" for the reported position.
										cursor.Copy(mc);
										throw new Exception("Orphan tag");
										}
									else {
										// Names match case-insensitively, so </A> closes <a>; done
										// then ends this level and returns to the parent.
										if (String.Compare(ta.name, name, true) != 0)
											throw new Exception("Tag mismatch");
										if (callback != null) {
											callback(user, new MyXMLTagStop(ta.name));
											}
										}
									done = true;
									} break;
								case 3 : {
									// An empty tag is not allowed at document level, so the root
									// element cannot be self-closing.
									if (name.Length == 0)
										throw new Exception("Orphan tag");
									if (callback != null) {
										callback(user, new MyXMLTagEmpty(ta.name, ta.list));
										}
									} break;
								case -1 : {
									} break;
								}
							// A new tag object is needed because, for start and empty tags, the
							// finished tag's attribute list is now held by the reported event
							// object.
							ta = new MyXMLTag();
							tag = false;
							}
						else {
							switch (ta.type) {
								case -1 : {
									break;
									}
								case 0 : {
									if ((String.Compare(text, "?", true) == 0) ||
										 (String.Compare(text, "!", true) == 0)) {
										ta.type = -1;
										break;
										}
									if (String.Compare(text, "/", true) == 0) {
										ta.type = 2;
										break;
										}
									ta.type = 1;
									ta.name = text;
									break;
									}
								// Attribute tokens run name, "=", value: a="1" moves stage from 0
								// to 1 to 2 and back to 0, adding one attribute. An unquoted "/"
								// turns the tag into an empty tag.
								case 1 : {
									if ((!escape) && (String.Compare(text, "/", true) == 0)) {
										if (stage > 0)
											throw new Exception("Incomplete attribute");
										ta.type = 3;
										break;
										}
									if ((!escape) && (String.Compare(text, "=", true) == 0)) {
										if (stage == 1)
											stage = 2;
										else
											throw new Exception("Invalid format");
										break;
										}
									// Both quoted and bare values are accepted; the value's type
									// comes from AutoType.Test, and a repeated name makes Add
									// throw.
									if (stage == 2) {
										at.data = text;
										at.type = AutoType.Test(text);
										ta.list.Add(at);
										at = new MyXMLAtt();
										stage = 0;
										break;
										}
									if (stage > 0)
										throw new Exception("Incomplete attribute");
									at.name = text;
									stage = 1;
									break;
									}
								case 2 : {
									if (ta.name.Length == 0)
										ta.name = text;
									else
										throw new Exception("Invalid format");
									break;
									}
								case 3 : {
									throw new Exception("Invalid format");
									}
								}
							}
						}
					else {
						if (text.Trim().Length > 0) {
							if (String.Compare(text, "<", true) == 0) {
								// Pending text is reported just before the next tag, so an
								// element's text arrives ahead of the child or stop tag that
								// follows it.
								if (content.Length > 0) {
									if (callback != null) {
										callback(user, new MyXMLContent(content));
										}
									content = String.Empty;
									}
								tag = true;
								mc.Copy(ms);
								}
							else {
								if (name.Length == 0)
									throw new Exception("Orphan content");
								content = text;
								}
							}
						}
					}
				else {
					// Only the document level may end with the data; an open tag or an unclosed
					// element fails here.
					if (tag) {
						throw new Exception("Unexpected end of data");
						}
					else {
						if (name.Length == 0)
							done = true;
						else
							throw new Exception("Unexpected end of data");
						}
					}
				} while (!done);
			return;
			}
		}
	}

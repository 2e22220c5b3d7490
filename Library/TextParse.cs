using System;
using System.CodeDom;
using System.IO;
using System.Text;

namespace Library {
	public class TextParse {
		private TextParseCursor cursor;
		private char[]          quotes;
		private char            i_open;
		private char            i_close;
		private string          data;
		private bool            e_o_l;
		private bool            e_o_f;

		public TextParse() {
			cursor = new TextParseCursor();
			quotes = new char[0];
			i_open  = '[';
			i_close = ']';
			data = String.Empty;
			Rewind();
		}

		/// <summary>
		/// Copies are handed out and stored so callers can save and restore a position without
		/// sharing the live cursor.
		/// </summary>
		public TextParseCursor TheCursor {
			get { return cursor.Clone(); }
			set { cursor = value.Clone(); }
		}
		/// <summary>
		/// The cursor row counts from zero, so the first line is reported as 1.
		/// </summary>
		public int LineNumber {
			get {
				int x = cursor.y;
				x++;
				return (x);
			}
		}
		public char[] MyQuotes {
			get { return( (char[])quotes.Clone() ); }
			set { quotes = (char[])value.Clone(); }
		}
		public char IndexOpen {
			get { return i_open; }
			set { i_open = value; }
		}
		public char IndexClose {
			get { return i_close; }
			set { i_close = value; }
		}
		public string TheData {
			get { return data; }
		}
		public bool EndOfLine {
			get { return e_o_l; }
			set { e_o_l = value; }
		}
		public bool EndOfFile {
			get { return e_o_f; }
		}

		/// <summary>
		/// Wraps text in the given quote and escapes the quote, backslash, tab, CR and LF so that
		/// Parse reads it back unchanged; for example a\b with quote " becomes "a\\b".
		/// </summary>
		public static string Escape(string text, char quote) {
			string result = String.Empty;

			result += quote;
			int c = text.Length;
			for (int i=0; i<c; i++) {
				char t = text[i];
				if (t == quote) {
					result += "\\";
					result += quote;
				} else {
					switch (t) {
						case '\\':  result += "\\\\"; break;
						case '\t':  result += "\\t";  break;
						case '\r':  result += "\\r";  break;
						case '\n':  result += "\\n";  break;
						default:    result += t;      break;
					}
				}
			}
			result += quote;

			return(result); 
		}

		public void FileLoad(string fname) {
			if ( File.Exists(fname) ) {
				FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
				// Length is cast to int, so the file must fit in one byte array.
				int fsLen = (int)fs.Length;
				byte[] heByte = new byte[fsLen];

				fs.Read(heByte, 0, fsLen);
				fs.Close();

				// Bytes are decoded as UTF-8; a byte order mark, if present, is kept in the text.
				UTF8Encoding encoding = new UTF8Encoding();
				string temp = encoding.GetString(heByte, 0, fsLen);

				FileText(temp);
			} else {
				throw new Exception("Library.TextParse - File \"" + fname + "\" not found");
			}
		}

		public void FileText (string text) {
			data = text;
			Rewind();
		}

		/// <summary>
		/// Any parse error is rethrown with the library prefix, keeping only the inner message.
		/// </summary>
		public TextParseWord NextWord() {
			TextParseWord word;

			try {
				word = Parse(false);
				return(word);
			} catch (Exception e) {
				throw new Exception("Library.TextParse - Parse failure {" + e.Message + "}");
			}
		}

		/// <summary>
		/// Discards the rest of the current line, then Forward moves past the line break and any
		/// leading blanks.
		/// </summary>
		public void SkipLine() {
			bool done = false;

			// find a end of line
			do {
				if (cursor.index < data.Length) {
					bool swallow = false;
					char heChar = data[cursor.index];
					switch (heChar) {
						case '\r': done = true; break;
						case '\n': done = true; break;
						default:   swallow = true; break;
					}

					if ( swallow ) {
						cursor.index++;
						cursor.x++;
					}
				} else {
					done = true;
				}
			} while(!done);

			Forward();
		}

		/// <summary>
		/// Returns to the start and skips leading blanks and line breaks so the first word can be
		/// read at once.
		/// </summary>
		public void Rewind() {
			cursor.Reset();
			Forward();
		}

		private void Forward() {
			e_o_l = false;
			e_o_f = false;

			bool done = false;
			do {
				if (cursor.index < data.Length) {
					char heChar = data[cursor.index];

					switch( heChar ) {
						// A carriage return resets the column but only a newline counts a line, so
						// "\r\n" advances LineNumber once.
						case '\r':
							cursor.index++;
							cursor.x = 0;
							e_o_l = true;
							break;
						case '\n':
							cursor.index++;
							cursor.y++;
							cursor.x = 0;
							e_o_l = true;
							break;
						case '\t':
						case ' ':
							cursor.index++;
							cursor.x++;
							break;
						default:
							done = true;
							break;
					}
				} else {
					// Running out of data counts as both end of line and end of file.
					e_o_l = true;
					e_o_f = true;
					done = true;
				}
			} while(!done);
		}

		private void Space() {
			bool done = false;
			do {
				if (cursor.index < data.Length) {
					char heChar = data[cursor.index];

					switch( heChar ) {
						case '\t':
						case ' ':
							cursor.index++;
							cursor.x++;
							break;
						default:
							done = true;
							break;
					}
				} else {
					done = true;
				}
			} while(!done);
		}

		/// <summary>
		/// Reads one word starting at the cursor. When index is true the word is the content of a
		/// bracket pair and must end on IndexClose, which is consumed here; otherwise Forward runs
		/// afterwards so EndOfLine reflects what follows the word.
		/// </summary>
		private TextParseWord Parse(bool index) {
			TextParseWord word = new TextParseWord();
			bool done  = false;  // outer loop

			bool   escchar = false;  // currently trying to escape a character

			// process style
			//  swallow:  character from after index to current, goes to accumulated string
			//  keep:     the character at the cursor is consumed and the cursor moves on
			//  index:    the word being parsed is the content of an index

			do { // while not done looking at the word
				if (cursor.index < data.Length) {
					bool   swallow = false;  // should the work unit swallow the character into the accumulated string
					bool   keep    = false;  // will we continue looking into the tet at the character after the current index

					char heChar = data[cursor.index];

					//  TextParseWord.quoted indicates that the current accumulation is a string rather then text/number

					if (word.quoted) {
						// a strictly quoted string can not span multiple lines
						if ( (heChar == '\r') || (heChar == '\n') ) {
							throw new Exception("Quote not closed");
						}

						// quoted string
						if (escchar) {
							// The escaped closing quote is kept literally instead of ending the
							// string.
							if (heChar == word.quote) {
								swallow = true;
							} else {
								switch (heChar) {
									case 'R':
									case 'r': heChar = '\r'; swallow = true; break;
									case 'N':
									case 'n': heChar = '\n'; swallow = true; break;
									case 'T':
									case 't': heChar = '\t'; swallow = true; break;
									case '\\': swallow = true; break;
									// An unknown escape drops the backslash and consumes the
									// character without adding it, so "\q" contributes nothing.
									default: keep = true; break;
								}
							}

							escchar = false;
						} else {
							if (heChar == '\\') {
								escchar = true;
								keep = true;
							} else {
								if (heChar == word.quote) {
									// The closing quote is consumed but never added to text, so
									// word.text holds only the unescaped content.
									keep = true;
									done = true;
								} else {
									swallow = true;
								}
							}
						}
					} else {
						// not quoted, text or number

						// handle index start and stop
						if (heChar == i_open) {
							// A bracket with nothing before it has no word to index and is
							// rejected.
							if (word.text.Length == 0) {
								throw new Exception("Unexpected index open");
							}
							done = true;
						} else {
							if (heChar == i_close) {
								if (index) {
									if (word.text.Length == 0) {
										throw new Exception("Empty index");
									}
									done = true;
								} else {
									throw new Exception("Unexpected index close");
								}
							} else {
								bool special = false;

								// see if the character is registered as a string starter
								for (int i=0; i<quotes.Length; i++) {
									if (heChar == quotes[i]) {
										special = true;
										break;
									}
								}

								if (!special) {
									switch (heChar) {
										// always a stopper
										case '\t':
										case '\n':
										case '\r':
										case ' ':
											done = true;
											break;

										// quotes
										case '"':   // and register standard quote characters
										case '\'':  // as string starters
											special = true;
											break;

										// operators
										// watch for signed numbers
										case '+':
										case '-':
											done = true;

											// A sign only becomes part of a number when it starts
											// the word and is followed by a digit or by a dot then
											// a digit, so "-5" and "+.5" stay one word while "a-b"
											// splits and a lone "-" is a one-character word.
											if (word.text.Length == 0) {
												swallow = true;
												int peek = cursor.index;
												peek++;
												// end of data
												if (peek < data.Length) {
													char c = data[peek];

													switch( c ) {
														case '.':
															peek++;
															// end of data
															if (peek >= data.Length) {
																break;
															}

															c = data[peek];

															switch( c ) {
																case '0':
																case '1':
																case '2':
																case '3':
																case '4':
																case '5':
																case '6':
																case '7':
																case '8':
																case '9':
																	word.signed = true;
																	// Clearing done keeps the loop going so the digits
																	// after the sign join the same word.
																	done = false;
																	break;
																default:
																	break;
															}

															// exit switch
															break;

														case '0':
														case '1':
														case '2':
														case '3':
														case '4':
														case '5':
														case '6':
														case '7':
														case '8':
														case '9':
															word.signed = true;
															done = false;
															break;

														default:
															break;
													}
												}
											}
											break;

										// stoppers
										case '!':
										case '#':
										case '$':
										case '%':
										case '&':
										case '(':
										case ')':
										case '*':
										case ',':
										case '/':
										case ':':
										case ';':
										case '<':
										case '=':
										case '>':
										case '?':
										case '@':
										case '[':
										case '\\':
										case ']':
										case '^':
										case '{':
										case '|':
										case '}':
										case '~':
											done = true;

											// An operator ends any word in progress without being
											// consumed; only when it starts the word is it taken
											// as a word of its own, so "x=1" yields "x", "=", "1".
											if (word.text.Length == 0) {
												swallow = true;
											}
											break;

										default:
											swallow = true;
											break;
									}
								}

								// string opening
								if (special) {
									// A quote character starts a string only at the beginning of a
									// word; in the middle of a word it ends the word and is left
									// for the next call.
									if (word.text.Length == 0) {
										word.quoted  = true;
										word.quote   = heChar;
										keep         = true;
									} else {
										done = true;
									}
								}
							}
						}
					}
					// done checking type of character

					//  DETECTED SWALLOW
					// when something just needs pulling from pushback
					if (swallow) {
						word.text += heChar;
						keep       = true;
					}

					// DETECTED KEEP
					// if data in the index is going to be using in the processing
					if (keep) {
						cursor.index++;
						cursor.x++;
					}
				} else {
					if (word.quoted) {
						throw new Exception("Quote not closed");
					}
					done = true;
				}

			} while( !done );
			// done proccessing word (done rawly collecting)

			// will figure out the type of the word and it's data
			word.type = AutoType.Test(word.text);
			word.data = AutoType.Data(word.text, word.type);


			// ARRAY LOOKUP
			while (true) {
				Space();

				if (cursor.index >= data.Length) {
					break;
				}

				char heChar = data[cursor.index];
				if (heChar != i_open) {
					break;
				}

				// skip [
				cursor.index++;
				cursor.x++;

				// process index
				Space();

				// Recursion handles nested indexes such as "a[b[0]]".
				word.index.Add( Parse(true) );
			}
			// DONE ARRAY LOOKUP

			if (index) {
				if ( cursor.index < data.Length ) {
					char heChar = data[cursor.index];
					if (heChar == i_close) {
						cursor.index ++;
						cursor.x     ++;
					} else {
						throw new Exception("Index not closed");
					}
				} else {
					throw new Exception("Index not closed");
				}
			} else {
				// establish e_o_l by moving the cursor ahead
				Forward();
			}

			// done
			return(word);
		}
	}
}

/*
 * Holds one save conflict, adding this side's and the other side's edit dates to the base Crash
 * data. MarkupOut writes the two dates, then the base elements, inside the crash root tag.
 * MarkupIn reads them back through MarkupItem, which accepts only empty elements inside that root.
 * The dialog shows that_date and records the user's decision in mode_resolve.
 */
namespace Library
{
	using System;

	public class CrashLegacy : Crash
	{
        #region Markup State
        /// <summary>
        /// open turns true on the root start tag and false on the matching stop tag.
        /// </summary>
        protected class MarkupState { public string root; public bool open;
            public MarkupState(string r) { root = r; open = false; }
        }
        #endregion

		public DateTime this_date;
		public DateTime that_date;

		#region Constructors
		public CrashLegacy()
		{
			this_date = new DateTime(0);
			that_date = new DateTime(0);
		}

		public CrashLegacy(string table_name, object key_data, long this_crc, long that_crc, DateTime this_date, DateTime that_date)
			: base(table_name, key_data, this_crc, that_crc)
		{
			this.this_date = this_date;
			this.that_date = that_date;
		}
		#endregion

		#region Markup
		public override string MarkupOut()
		{
			// Header.
			string s = string.Empty;
			s = s + @"<" + Crash.MarkupRoot + @">" + "\r\n";

			// This.
			if (this_date.Ticks > 0) { s = s + "\t" + @"<ThisDate Data=""" + TableLegacy.DateToText(this_date) + @"""/>" + "\r\n"; }
			else { s = s + "\t" + @"<ThisDate/>" + "\r\n"; }
			if (that_date.Ticks > 0) { s = s + "\t" + @"<ThatDate Data=""" + TableLegacy.DateToText(that_date) + @"""/>" + "\r\n"; }
			else { s = s + "\t" + @"<ThatDate/>" + "\r\n"; }

			// Base.
			s = s + BaseMarkup();

			// Trailer.
			s = s + @"</" + Crash.MarkupRoot + @">" + "\r\n";
			return s;
		}

		public override void MarkupIn(string t)
		{
			MyXML x = new MyXML();
			x.FileText(t);
			x.Parse(new EventMyXMLItem(MarkupItem), new MarkupState(Crash.MarkupRoot));
		}

		private void MarkupItem(object user, object item)
		{
			MarkupState state = (MarkupState)user;
			if (state.open)
			{
				if (item is MyXMLTagStart)
				{
					// Nested elements are never valid inside a crash, so any start tag after the
					// root is rejected.
					throw new Exception(@"Library.CrashLegacy - Markup error {Unexpected element}");
				}
				else if (item is MyXMLTagEmpty)
				{
					MyXMLTagEmpty t = (MyXMLTagEmpty)item;
					string name = t.name;
					switch (name)
					{
						case @"Table":
							table_name = t.list.Get(@"Name", @"", @"String").GetString();
						break;
						case @"Key":
							// Key is read with the default type "Null", so a Key element with no
							// Data attribute produces whatever value that type gives.
							key_data = t.list.Get(@"Data", @"", @"Null").GetObject();
						break;
						case @"ThisCRC":
							this_crc = t.list.Get(@"Data", @"0", @"Integer").GetInt64();
						break;
						case @"ThatCRC":
							that_crc = t.list.Get(@"Data", @"0", @"Integer").GetInt64();
						break;
						case @"Resolve":
							// 0 maps to keeping this side and 1 to keeping the other. Any other
							// number leaves mode_resolve unchanged.
							switch (t.list.Get(@"Data", @"0", @"Integer").GetInt32())
							{
								case 0:
									mode_resolve = CrashModeResolve.KeepMy;
								break;
								case 1:
									mode_resolve = CrashModeResolve.KeepOther;
								break;
							}
						break;
						case @"ThisDate":
							this_date = t.list.Get(@"Data", @"", @"DateTime").GetDateTime();
						break;
						case @"ThatDate":
							that_date = t.list.Get(@"Data", @"", @"DateTime").GetDateTime();
						break;
						default:
							// Unlike the table reader, an unrecognised element name here is an
							// error and is not skipped.
							throw new Exception(@"Library.CrashLegacy - Markup error {Unknown element """ + name + @"""}");
					}
				}
				else if (item is MyXMLTagStop)
				{
					state.open = false;
				}
			}
			else
			{
				if (item is MyXMLTagStart)
				{
					MyXMLTagStart s = (MyXMLTagStart)item;
					string name = s.name;
					// The root name is matched ignoring case, and any other first start tag is an
					// error.
					if (string.Compare(name, state.root, true) == 0)
					{
						state.open = true;
					}
					else throw new Exception(@"Library.CrashLegacy - Markup error {Invalid root """ + name + @""" (expected """ + state.root + @""")}");
				}
			}
		}
		#endregion
	}
}

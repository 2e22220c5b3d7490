using System;
using System.Collections;
using System.Text;

namespace Library {
	// ---------------------------------------------------------------------
	/// <summary>
	/// A bag of named values and of named arrays indexed from 0 (by age, most often), with keys
	/// compared case-insensitively. A value may be a string, a number, a bool, a DateTime, a byte[]
	/// file, another Packet or any object. The getters are lenient the way MyConvert is: a missing
	/// key reads as "", 0, false, DateTime.MinValue, an empty file or an empty Packet.
	/// The markup holds one element a value, &lt;Key Data="..."/&gt;, with Type="..." for what is not a
	/// string, Index="n" for an array item and nested elements for a Packet.
	/// </summary>
	public class Packet {
		private SortedList values;
		private SortedList arrays;
		public object Tag;

		public Packet() {
			values = new SortedList(StringComparer.OrdinalIgnoreCase);
			arrays = new SortedList(StringComparer.OrdinalIgnoreCase);
			Tag = null;
			return;
			}
		public object this[string key] {
			get {
				return values[key];
				}
			set {
				values[key] = value;
				}
			}
		/// <summary>
		/// Setting an index past the end grows the array, the items between reading as null.
		/// </summary>
		public object this[string key, int index] {
			get {
				ArrayList list = (ArrayList) arrays[key];
				if ((list == null) || (index < 0) || (index >= list.Count)) {
					return null;
					}
				return list[index];
				}
			set {
				ArrayList list = (ArrayList) arrays[key];
				if (list == null) {
					list = new ArrayList();
					arrays[key] = list;
					}
				while (list.Count <= index) {
					list.Add(null);
					}
				list[index] = value;
				}
			}
		public string GetString(string key) {
			return MyConvert.ToString(this[key]);
			}
		public Int32 GetInt32(string key) {
			return MyConvert.ToInt32(this[key]);
			}
		public Int32 GetInt32(string key, int index) {
			return MyConvert.ToInt32(this[key, index]);
			}
		public Int64 GetInt64(string key) {
			return MyConvert.ToInt64(this[key]);
			}
		public decimal GetDecimal(string key) {
			return MyConvert.ToDecimal(this[key]);
			}
		public decimal GetDecimal(string key, int index) {
			return MyConvert.ToDecimal(this[key, index]);
			}
		public double GetDouble(string key, int index) {
			return MyConvert.ToDouble(this[key, index]);
			}
		public bool GetBoolean(string key) {
			return MyConvert.ToBoolean(this[key]);
			}
		public DateTime GetDateTime(string key) {
			return MyConvert.ToDateTime(this[key]);
			}
		public Packet GetPacket(string key) {
			return ToPacket(this[key]);
			}
		public Packet GetPacket(string key, int index) {
			return ToPacket(this[key, index]);
			}
		/// <summary>
		/// A file kept as text (read from markup without its type) is taken as base64.
		/// </summary>
		public byte[] GetFile(string key) {
			return ToFile(this[key]);
			}
		public byte[] GetFile(string key, int index) {
			return ToFile(this[key, index]);
			}
		public bool TestValue(string key) {
			return values.ContainsKey(key);
			}
		public bool TestArray(string key) {
			return arrays.ContainsKey(key);
			}
		/// <summary>
		/// The highest index set, plus one; 0 for no array.
		/// </summary>
		public int SizeArray(string key) {
			ArrayList list = (ArrayList) arrays[key];
			return (list == null) ? 0 : list.Count;
			}
		public void DropArray(string key) {
			arrays.Remove(key);
			return;
			}
		/// <summary>
		/// The keys of the values (not of the arrays), in key order.
		/// </summary>
		public string[] ListValue() {
			string[] keys = new string[values.Count];
			values.Keys.CopyTo(keys, 0);
			return keys;
			}
		public void Reset() {
			values.Clear();
			arrays.Clear();
			return;
			}
		public void Import(Packet p) {
			Import(p, true);
			return;
			}
		/// <summary>
		/// Merges p into this packet, copying packets, files and arrays so that the two share
		/// nothing. A key that is already here is overwritten only when overwrite is true.
		/// </summary>
		public void Import(Packet p, bool overwrite) {
			foreach (DictionaryEntry entry in p.values) {
				string key = (string) entry.Key;
				if (overwrite || !TestValue(key)) {
					values[key] = Copy(entry.Value);
					}
				}
			foreach (DictionaryEntry entry in p.arrays) {
				string key = (string) entry.Key;
				if (overwrite || !TestArray(key)) {
					ArrayList list = new ArrayList();
					foreach (object item in (ArrayList) entry.Value) {
						list.Add(Copy(item));
						}
					arrays[key] = list;
					}
				}
			return;
			}
		/// <summary>
		/// name=value lines (blank lines are skipped); a line without '=' throws.
		/// </summary>
		public void TextIn(string text) {
			string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				string line = lines[i].Trim();
				if (line.Length == 0) {
					continue;
					}
				int equal = line.IndexOf('=');
				if (equal <= 0) {
					throw new Exception("Library.Packet - Invalid text in line " + (i + 1).ToString());
					}
				values[line.Substring(0, equal).Trim()] = line.Substring(equal + 1).Trim();
				}
			return;
			}
		/// <summary>
		/// The inner elements only; callers wrap them in a root such as &lt;Packet&gt;. With compact
		/// set, no line breaks or indents are written.
		/// </summary>
		public string MarkupOut(bool compact) {
			StringBuilder result = new StringBuilder();
			MarkupOut(result, compact, 1);
			return result.ToString();
			}
		private void MarkupOut(StringBuilder result, bool compact, int depth) {
			foreach (DictionaryEntry entry in values) {
				MarkupItem(result, compact, depth, (string) entry.Key, String.Empty, entry.Value);
				}
			foreach (DictionaryEntry entry in arrays) {
				ArrayList list = (ArrayList) entry.Value;
				for (int i = 0; i < list.Count; i++) {
					MarkupItem(result, compact, depth, (string) entry.Key, " Index=\"" + i.ToString() + "\"", list[i]);
					}
				}
			return;
			}
		private static void MarkupItem(StringBuilder result, bool compact, int depth, string key, string index, object data) {
			string indent = compact ? String.Empty : new String('\t', depth);
			string line = compact ? String.Empty : "\r\n";
			result.Append(indent + "<" + key + index);
			if (data is Packet) {
				result.Append(" Type=\"Packet\">" + line);
				((Packet) data).MarkupOut(result, compact, depth + 1);
				result.Append(indent + "</" + key + ">" + line);
				return;
				}
			if (data == null) {
				result.Append(" Type=\"Null\" />" + line);
				return;
				}
			string type = data.GetType().Name;
			string text;
			if (data is byte[]) {
				type = "File";
				text = Convert.ToBase64String((byte[]) data);
				}
			else if (data is DateTime) {
				text = ((DateTime) data).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", System.Globalization.CultureInfo.InvariantCulture);
				}
			else {
				text = MyConvert.ToString(data);
				}
			if (type != "String") {
				result.Append(" Type=\"" + type + "\"");
				}
			result.Append(" Data=\"" + MyXMLEscape.Out(text) + "\" />" + line);
			return;
			}
		/// <summary>
		/// Reads what MarkupOut writes, inside a root element named root, and merges it over this
		/// packet as Import does: a name in the markup replaces the same name, others stay.
		/// An element with no Data attribute and text content gets the text; one with child
		/// elements becomes a Packet.
		/// </summary>
		public void MarkupIn(string text, string root) {
			MarkupState state = new MarkupState();
			state.root = root;
			MyXML xml = new MyXML();
			xml.FileText(text);
			xml.Parse(new EventMyXMLItem(MarkupItem), state);
			if (state.stack.Count == 0) {
				throw new Exception("Library.Packet - Root \"" + root + "\" not found");
				}
			Import(((MarkupFrame) state.stack[0]).packet);
			return;
			}
		private class MarkupFrame {
			public string name;
			public MyXMLAttList list;
			public Packet packet = new Packet();
			public string content = null;
			}
		private class MarkupState {
			public string root;
			public ArrayList stack = new ArrayList();
			public bool done = false;
			}
		private static void MarkupItem(object user, object item) {
			MarkupState state = (MarkupState) user;
			if (state.done) {
				return;
				}
			if (item is MyXMLTagStart) {
				MyXMLTagStart start = (MyXMLTagStart) item;
				if ((state.stack.Count == 0) && (String.Compare(start.name, state.root, true) != 0)) {
					throw new Exception("Library.Packet - Invalid root \"" + start.name + "\" (expected \"" + state.root + "\")");
					}
				MarkupFrame frame = new MarkupFrame();
				frame.name = start.name;
				frame.list = start.list;
				state.stack.Add(frame);
				}
			else if (item is MyXMLContent) {
				((MarkupFrame) state.stack[state.stack.Count - 1]).content = ((MyXMLContent) item).text;
				}
			else if (item is MyXMLTagEmpty) {
				MyXMLTagEmpty empty = (MyXMLTagEmpty) item;
				MarkupPut(state, empty.name, empty.list, MarkupValue(empty.list, null));
				}
			else if (item is MyXMLTagStop) {
				MarkupFrame frame = (MarkupFrame) state.stack[state.stack.Count - 1];
				if (state.stack.Count == 1) {
					state.done = true;
					return;
					}
				state.stack.RemoveAt(state.stack.Count - 1);
				bool nested = (frame.content == null) || (frame.packet.values.Count + frame.packet.arrays.Count > 0);
				MarkupPut(state, frame.name, frame.list, nested ? frame.packet : MarkupValue(frame.list, frame.content));
				}
			return;
			}
		private static object MarkupValue(MyXMLAttList list, string content) {
			MyXMLAtt type = list.Get("Type", "String", "String");
			MyXMLAtt data = list.Get("Data", (content == null) ? String.Empty : content, "String");
			switch (type.GetString()) {
				case "Packet" : return new Packet();
				case "File" : return Convert.FromBase64String(data.data);
				case "Null" : return null;
				}
			return new MyXMLAtt(data.name, data.data, type.GetString()).GetObject();
			}
		private static void MarkupPut(MarkupState state, string name, MyXMLAttList list, object data) {
			Packet target = ((MarkupFrame) state.stack[state.stack.Count - 1]).packet;
			MyXMLAtt index = list.Find("Index");
			if (index == null) {
				target[name] = data;
				}
			else {
				target[name, index.GetInt32()] = data;
				}
			return;
			}
		private static Packet ToPacket(object data) {
			Packet p = data as Packet;
			return (p == null) ? new Packet() : p;
			}
		private static byte[] ToFile(object data) {
			if (data is byte[]) {
				return (byte[]) data;
				}
			try {
				return Convert.FromBase64String(MyConvert.ToString(data));
				}
			catch {
				return new byte[0];
				}
			}
		private static object Copy(object data) {
			if (data is Packet) {
				Packet p = new Packet();
				p.Import((Packet) data);
				p.Tag = ((Packet) data).Tag;
				return p;
				}
			if (data is byte[]) {
				return ((byte[]) data).Clone();
				}
			return data;
			}
		}
	}

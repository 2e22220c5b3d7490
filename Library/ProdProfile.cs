using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Xml;

namespace Library
{
	/// <summary>
	/// A product profile: a tree of records read by keys of the form Name(Index).Name(Index).Leaf,
	/// taken under Root ("" = the top). Names and indexes ignore case. Its markup is
	/// &lt;Profile&gt;&lt;Product Index="UL1"&gt;&lt;Age&gt;&lt;IssueMin Type="Int32" Data="18" /&gt;&lt;/Age&gt;&lt;/Product&gt;&lt;/Profile&gt;:
	/// an element with a Data attribute is a leaf (Type as MyXMLAtt reads it, String when not
	/// given), any other element a record (Index "" when not given).
	/// </summary>
	public class ProdProfile
	{
		private class Record
		{
			public string Name;
			public string Index;
			public ArrayList Records = new ArrayList();
			public Hashtable RecordMap = new Hashtable(StringComparer.OrdinalIgnoreCase);
			public ArrayList Leaves = new ArrayList();
			public Hashtable LeafMap = new Hashtable(StringComparer.OrdinalIgnoreCase);

			public Record(string name, string index)
			{
				Name = name;
				Index = index;
			}

			public string Key
			{
				get { return Name + "(" + Index + ")"; }
			}

			public Record Child(string name, string index, bool make)
			{
				Record r = (Record)RecordMap[name + "(" + index + ")"];
				if (r == null && make)
				{
					r = new Record(name, index);
					Records.Add(r);
					RecordMap[r.Key] = r;
				}
				return r;
			}

			public void Put(string name, object data)
			{
				if (!LeafMap.ContainsKey(name))
				{
					Leaves.Add(name);
				}
				LeafMap[name] = data;
			}

			public void Merge(Record from)
			{
				foreach (string name in from.Leaves)
				{
					Put(name, from.LeafMap[name]);
				}
				foreach (Record r in from.Records)
				{
					Child(r.Name, r.Index, true).Merge(r);
				}
			}
		}

		private Record Top;
		private string TheRoot;

		public ProdProfile()
		{
			Top = new Record(String.Empty, String.Empty);
			TheRoot = String.Empty;
		}

		/// <summary>
		/// The record that keys are taken under, e.g. "Product(UL1)"; "" is the top.
		/// </summary>
		public string Root
		{
			get { return TheRoot; }
			set { TheRoot = (value == null) ? String.Empty : value; }
		}

		public string GetString(string key)
		{
			return MyConvert.ToString(GetData(key));
		}

		public Int32 GetInt32(string key)
		{
			return MyConvert.ToInt32(GetData(key));
		}

		public decimal GetDecimal(string key)
		{
			return MyConvert.ToDecimal(GetData(key));
		}

		/// <summary>
		/// The typed value of a leaf, null when there is none.
		/// </summary>
		public object GetData(string key)
		{
			string leaf;
			Record r = Find(key, false, out leaf);
			if (r == null || leaf.Length == 0)
			{
				return null;
			}
			return r.LeafMap[leaf];
		}

		/// <summary>
		/// Whether the leaf exists; a key ending in "Root" (e.g. "Face().Root") asks for the record.
		/// </summary>
		public bool Exists(string key)
		{
			string leaf;
			Record r = Find(key, false, out leaf);
			if (r == null)
			{
				return false;
			}
			if (leaf.Length == 0 || String.Compare(leaf, "Root", true) == 0)
			{
				return true;
			}
			return r.LeafMap.ContainsKey(leaf);
		}

		/// <summary>
		/// The records directly under Root + prefix, as keys under Root.
		/// </summary>
		public string[] ListRecord(string prefix)
		{
			string leaf;
			string path = prefix.TrimEnd('.');
			Record r = Find(path.Length > 0 ? path + "." : path, false, out leaf);
			if (r == null)
			{
				return new string[0];
			}
			string[] list = new string[r.Records.Count];
			for (int i = 0; i < list.Length; i++)
			{
				string key = ((Record)r.Records[i]).Key;
				list[i] = (path.Length > 0) ? path + "." + key : key;
			}
			return list;
		}

		/// <summary>
		/// Removes the record (a key under Root such as "Product(UL1)") with all it holds.
		/// </summary>
		public void DropRecord(string name)
		{
			ArrayList path = Split(Full(name));
			if (path.Count == 0)
			{
				return;
			}
			string last = (string)path[path.Count - 1];
			path.RemoveAt(path.Count - 1);
			Record parent = Walk(path, false);
			if (parent == null)
			{
				return;
			}
			string n, i;
			Segment(last, out n, out i);
			Record r = parent.Child(n, i, false);
			if (r != null)
			{
				parent.Records.Remove(r);
				parent.RecordMap.Remove(r.Key);
			}
		}

		/// <summary>
		/// Merges the whole tree of another profile, whatever its Root.
		/// </summary>
		public void Import(ProdProfile p)
		{
			Top.Merge(p.Top);
		}

		/// <summary>
		/// Merges the records of the markup inside the root element named root.
		/// </summary>
		public void MarkupIn(string text, string root)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(text);
			if (String.Compare(doc.DocumentElement.Name, root, true) != 0)
			{
				throw new Exception("Library.ProdProfile - Invalid root \"" + doc.DocumentElement.Name + "\" (expected \"" + root + "\")");
			}
			ReadRecord(doc.DocumentElement, Top);
		}

		/// <summary>
		/// The inner elements only (callers wrap them in &lt;Profile&gt;); compact writes no line
		/// breaks or indents.
		/// </summary>
		public string MarkupOut(bool compact)
		{
			StringBuilder result = new StringBuilder();
			WriteRecord(result, Top, compact, 1);
			return result.ToString();
		}

		public void LoadMarkup(string file, string root)
		{
			MarkupIn(File.ReadAllText(file), root);
		}

		/// <summary>
		/// Merges every "_*.XML" entry of the .NETRes archive, in directory order.
		/// </summary>
		public void LoadResource(string netres)
		{
			ResLoad loader = new ResLoad();
			foreach (ResFileDirEntry entry in new ResFile().GetDir(netres).Directory)
			{
				string s = entry.Name.ToUpper();
				if (s.StartsWith("_") && s.EndsWith(".XML"))
				{
					MarkupIn(loader.LoadString(netres + "|" + entry.Name), "Profile");
				}
			}
		}

		/// <summary>
		/// Merges the profiles the service hands out for the gate (Product/ObjectProfile).
		/// </summary>
		public void LoadService(Window owner, ProxySetup proxy_setup, string the_url, int the_timeout, string the_gate, string the_key)
		{
			LoadServiceForm(UIThunk.WindowToForm(owner), proxy_setup, the_url, the_timeout, the_gate, the_key);
		}

		/// <summary>
		/// LoadService for a WinForms owner (its own name, so that Mono binds it without WPF).
		/// </summary>
		public void LoadServiceForm(Form owner, ProxySetup proxy_setup, string the_url, int the_timeout, string the_gate, string the_key)
		{
			try
			{
				string the_param = MyXMLText.Collapse(
					"<Data>" +
					"\r\n\t<Gate Data=\"" + the_gate + "\" />" +
					"\r\n\t<Service Data=\"Product\" />" +
					"\r\n\t<Command Data=\"ObjectProfile\" />" +
					"\r\n</Data>\r\n");
				string the_hash = Convert.ToBase64String(
					new MD5CryptoServiceProvider().ComputeHash(
						new UTF8Encoding().GetBytes(the_param + the_key)));
				XmlDocument xml_doc = new XmlDocument();
				ManagerObj web_serv = proxy_setup.GetManager();
				web_serv.Parent = owner;
				web_serv.Url = the_url;
				web_serv.Timeout = the_timeout;
				xml_doc.LoadXml(web_serv.Service(the_param, the_hash));
				if (xml_doc["Data"]["Error"] != null)
				{
					throw new Exception(xml_doc["Data"]["Error"].GetAttribute("Data"));
				}
				MarkupIn(xml_doc["Data"]["Profile"].OuterXml, "Profile");
			}
			catch (Exception x)
			{
				throw new Exception("ProdProfile.LoadService - " + x.Message);
			}
		}

		private static void ReadRecord(XmlElement e, Record r)
		{
			foreach (XmlNode node in e.ChildNodes)
			{
				XmlElement c = node as XmlElement;
				if (c == null)
				{
					continue;
				}
				if (c.HasAttribute("Data"))
				{
					string type = c.HasAttribute("Type") ? c.GetAttribute("Type") : "String";
					r.Put(c.Name, new MyXMLAtt(c.Name, c.GetAttribute("Data"), type).GetObject());
				}
				else
				{
					ReadRecord(c, r.Child(c.Name, c.GetAttribute("Index"), true));
				}
			}
		}

		private static void WriteRecord(StringBuilder result, Record r, bool compact, int depth)
		{
			string indent = compact ? String.Empty : new String('\t', depth);
			string line = compact ? String.Empty : "\r\n";
			foreach (string name in r.Leaves)
			{
				object data = r.LeafMap[name];
				result.Append(indent + "<" + name);
				if (data == null)
				{
					result.Append(" Type=\"Null\" Data=\"\" />" + line);
					continue;
				}
				string text = (data is DateTime)
					? ((DateTime)data).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", System.Globalization.CultureInfo.InvariantCulture)
					: MyConvert.ToString(data);
				if (!(data is string))
				{
					result.Append(" Type=\"" + data.GetType().Name + "\"");
				}
				result.Append(" Data=\"" + MyXMLEscape.Out(text) + "\" />" + line);
			}
			foreach (Record c in r.Records)
			{
				result.Append(indent + "<" + c.Name);
				if (c.Index.Length > 0)
				{
					result.Append(" Index=\"" + MyXMLEscape.Out(c.Index) + "\"");
				}
				result.Append(">" + line);
				WriteRecord(result, c, compact, depth + 1);
				result.Append(indent + "</" + c.Name + ">" + line);
			}
		}

		private string Full(string key)
		{
			if (TheRoot.Length == 0)
			{
				return key;
			}
			return (key.Length == 0) ? TheRoot : TheRoot + "." + key;
		}

		// The record that a key names and its leaf ("" when the key ends in a record).
		private Record Find(string key, bool make, out string leaf)
		{
			ArrayList path = Split(Full(key));
			leaf = String.Empty;
			if (path.Count > 0 && ((string)path[path.Count - 1]).IndexOf('(') < 0)
			{
				leaf = (string)path[path.Count - 1];
				path.RemoveAt(path.Count - 1);
			}
			return Walk(path, make);
		}

		private Record Walk(ArrayList path, bool make)
		{
			Record r = Top;
			foreach (string s in path)
			{
				string n, i;
				Segment(s, out n, out i);
				r = r.Child(n, i, make);
				if (r == null)
				{
					break;
				}
			}
			return r;
		}

		// "A(x).B().C" gives "A(x)", "B()", "C"; a dot inside parentheses does not split.
		private static ArrayList Split(string key)
		{
			ArrayList list = new ArrayList();
			int depth = 0, start = 0;
			for (int i = 0; i < key.Length; i++)
			{
				char c = key[i];
				if (c == '(') depth++;
				else if (c == ')') depth--;
				else if (c == '.' && depth == 0)
				{
					if (i > start) list.Add(key.Substring(start, i - start));
					start = i + 1;
				}
			}
			if (key.Length > start) list.Add(key.Substring(start));
			return list;
		}

		private static void Segment(string s, out string name, out string index)
		{
			int open = s.IndexOf('(');
			if (open < 0)
			{
				name = s;
				index = String.Empty;
				return;
			}
			name = s.Substring(0, open);
			int close = s.LastIndexOf(')');
			index = (close > open) ? s.Substring(open + 1, close - open - 1) : s.Substring(open + 1);
		}
	}
}

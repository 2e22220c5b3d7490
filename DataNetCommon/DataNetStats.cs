/*
 * Reads and rewrites one named section inside a stats XML string whose root element holds named
 * children. Pull returns that child or null. Revise replaces the child's attributes and contents
 * with those of another document's root, or removes the child when that document has no root, and
 * returns the new text. Text that fails to parse is treated as empty.
 */
namespace DataNetCommon {
	using System.Xml;

	public class DataNetStats {

		public DataNetStats() {
		}

		public static XmlElement Pull(string my_stats,string my_name) {
			XmlElement my_data=null;

			XmlDocument doc=new XmlDocument();
			doc.XmlResolver=null;
			if (my_stats.Length > 0) {
				try {
					doc.LoadXml(my_stats);
				} catch {
				}
			}
			XmlElement e_root=doc.DocumentElement;
			if (e_root != null) {
				my_data=e_root[my_name];
			}
			return my_data;
		}

		public static string Revise(string my_stats,string my_name,XmlDocument my_data) {
			string result=string.Empty;
			XmlDocument doc=new XmlDocument();
			doc.XmlResolver=null;
			if (my_stats.Length > 0) {
				try {
					doc.LoadXml(my_stats);
				} catch {
				}
			}
			XmlElement e_root=doc.DocumentElement;
			// Empty or unparsable input starts a fresh Stats root, so the section can still be
			// written.
			if (e_root == null) {
				e_root=doc.CreateElement("Stats");
				doc.AppendChild(e_root);
			}
			XmlElement e_data=e_root[my_name];
			if (my_data.DocumentElement != null) {
				if (e_data != null) {
					e_data.RemoveAll();
				} else {
					e_data=e_root.OwnerDocument.CreateElement(my_name);
					e_root.AppendChild(e_data);
				}
				foreach (XmlAttribute attr in my_data.DocumentElement.Attributes) {
					e_data.SetAttribute(attr.Name,attr.Value);
				}
				e_data.InnerXml=my_data.DocumentElement.InnerXml;
			} else {
				if (e_data != null) e_root.RemoveChild(e_data);
			}
			result=doc.OuterXml;
			return result;
		}
	}
}

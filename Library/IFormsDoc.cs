/*
 * Helpers for a stored forms document: an XML tree whose elements and attributes lay out a form
 * and whose text holds what was filled in. DumpContent strips that filled-in text, leaving the
 * layout, so a form kept in the database can be handed out blank.
 */
using System.Xml;

namespace Library
{
	public class IFormsDoc
	{
		public static void DumpContent(XmlElement e)
		{
			for (XmlNode n = e.FirstChild; n != null; )
			{
				XmlNode next = n.NextSibling;
				switch (n.NodeType)
				{
					case XmlNodeType.Element:
						DumpContent((XmlElement) n);
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						e.RemoveChild(n);
						break;
				}
				n = next;
			}
		}
	}
}

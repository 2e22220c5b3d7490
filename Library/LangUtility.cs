/*
 * Copies child elements between XML documents and overlays Text attributes from one element tree
 * onto a tree matched by name.
 */
using System.Xml;

namespace Library
{
    public class LangUtility
    {
        /// <summary>
        /// Imports deep copies of e_from's child elements into e_to's document and appends them to
        /// e_to. Text, comment and other non-element nodes are skipped.
        /// </summary>
        public static void CopyContent(XmlElement e_from, XmlElement e_to)
        {
            foreach (XmlNode c in e_from.ChildNodes)
            {
                if (c.NodeType == XmlNodeType.Element)
                {
                    XmlNode n = e_to.OwnerDocument.ImportNode(c, true);
                    e_to.AppendChild(n);
                }
            }
        }

        /// <summary>
        /// Replaces Text only where both elements already have one, so e_to gains no new
        /// attributes. It then recurses into each child element of e_to, matched to the first child
        /// of e_from with the same name, and leaves unmatched branches untouched.
        /// </summary>
        public static void TextOverlay(XmlElement e_from, XmlElement e_to)
        {
            if (e_to.HasAttribute("Text") && e_from.HasAttribute("Text"))
            {
                e_to.SetAttribute("Text", e_from.GetAttribute("Text"));
            }
            foreach (XmlNode c in e_to.ChildNodes)
            {
                if (c.NodeType == XmlNodeType.Element)
                {
                    XmlElement e = (XmlElement)c;
                    XmlElement o = e_from[c.Name];
                    if (o != null)
                    {
                        LangUtility.TextOverlay(o, e);
                    }
                }
            }
        }
    }
}

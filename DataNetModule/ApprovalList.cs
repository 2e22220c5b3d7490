using System;
using System.Collections;
using System.Xml;
using Library;

namespace DataNetModule
{
	/// <summary>
	/// An approval log as a contract keeps it (LogIssue, LogReinstate):
	/// &lt;ApprovalList&gt;&lt;ApprovalItem DateRequested DateResolved IsApproved Signature/&gt;...,
	/// oldest first. Empty or unreadable markup is an empty log.
	/// </summary>
	public class ApprovalList
	{
		ArrayList items = new ArrayList();

		public ApprovalList(string markup)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			try
			{
				if (markup.Length > 0) doc.LoadXml(markup);
			}
			catch
			{
			}
			if (doc.DocumentElement == null) return;
			foreach (XmlNode n in doc.DocumentElement.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null || e.Name != "ApprovalItem") continue;
				ApprovalItem item = new ApprovalItem();
				item.DateRequested = Date(e.GetAttribute("DateRequested"));
				item.DateResolved = Date(e.GetAttribute("DateResolved"));
				item.IsApproved = MyConvert.ToBoolean(e.GetAttribute("IsApproved"));
				item.Signature = e.GetAttribute("Signature");
				items.Add(item);
			}
		}

		/// <summary>
		/// Locked when the latest request was settled and refused: no new request goes in.
		/// </summary>
		public bool Lock
		{
			get
			{
				if (items.Count == 0) return false;
				ApprovalItem last = (ApprovalItem)items[items.Count - 1];
				return last.DateResolved.Ticks > 0 && !last.IsApproved;
			}
		}

		public void Add(ApprovalItem item)
		{
			items.Add(item);
		}

		public XmlDocument MarkupOut()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("ApprovalList");
			doc.AppendChild(root);
			foreach (ApprovalItem item in items)
			{
				XmlElement e = doc.CreateElement("ApprovalItem");
				e.SetAttribute("DateRequested", MyConvert.ToString(item.DateRequested));
				if (item.DateResolved.Ticks > 0) e.SetAttribute("DateResolved", MyConvert.ToString(item.DateResolved));
				e.SetAttribute("IsApproved", MyConvert.ToString(item.IsApproved));
				e.SetAttribute("Signature", item.Signature);
				root.AppendChild(e);
			}
			return doc;
		}

		static DateTime Date(string text)
		{
			return (text.Length > 0) ? MyConvert.ToDateTime(text) : new DateTime(0);
		}
	}
}

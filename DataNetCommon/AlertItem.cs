namespace DataNetCommon {
	using System;
	using Library;

	/// <summary>
	/// One alert: what it is about (the tag), the day it falls due and the message.
	/// </summary>
	public class AlertItem {
		public string TheTag;
		public DateTime TheDate;
		public string TheMessage;

		public static string MarkupRoot { get { return "AlertItem"; } }

		public AlertItem(string TheTag,DateTime TheDate,string TheMessage) {
			this.TheTag=TheTag;
			this.TheDate=TheDate;
			this.TheMessage=TheMessage;
		}

		/// <summary>
		/// Orders by date, the nearest first.
		/// </summary>
		public int Compare(AlertItem TheItem) {
			return TheDate.CompareTo(TheItem.TheDate);
		}

		/// <summary>
		/// One empty element with Date, Tag and Message, as AlertList.MarkupIn reads it.
		/// </summary>
		public string MarkupOut() {
			return "\t<"+MarkupRoot+" Date=\""+MyXMLEscape.Out(MyConvert.ToString(TheDate))+"\" Tag=\""+MyXMLEscape.Out(TheTag)
				+"\" Message=\""+MyXMLEscape.Out(TheMessage)+"\" />\r\n";
		}
	}
}

/*
 * Formats one alert as a notes text block: two line breaks, then one line with the short date and
 * the reason.
 */
namespace DataNetCommon {
	using System;
	public class AlertOut {

		public static string ToNotes(DateTime TheDate,string TheMessage) {
			string n=string.Empty;
			n=n+"\r\n\r\n";
			n=n+"ALERT  Date: "+TheDate.ToString("d")+"  Reason: "+TheMessage;
			n=n+"\r\n";
			return n;
		}
	}
}

using System;

namespace DataNetModule
{
	/// <summary>
	/// One request in an approval log: when it was asked and settled, whether it was approved and
	/// who settled it. An unsettled request has no DateResolved (zero ticks).
	/// </summary>
	public class ApprovalItem
	{
		public DateTime DateRequested = new DateTime(0);
		public DateTime DateResolved = new DateTime(0);
		public bool IsApproved = false;
		public string Signature = string.Empty;
	}
}

using System.Xml;

namespace Library {
	/// <summary>
	/// Abstract class of a background service.
	/// </summary>
	public abstract class MyService {
		/// <summary>
		/// Public fields, because the loader reads and writes them by name through reflection.
		/// </summary>
		public string VNum;
		public string Comment;
		public string RPath;

		public MyService () {
			VNum = string.Empty;
			Comment = string.Empty;
			RPath = string.Empty;
		}

		/// <summary>
		/// Service - Receives commands and performs a task.
		/// </summary>
		/// <param name="Command">Command to perform - Start, Stop, Run.</param>
		/// <param name="TheData">Extra data.</param>
		/// <returns>XmlDocument of the parameters of the service or null.</returns>
		public virtual XmlDocument Service (string Command, XmlElement TheData) {
			// The default reply is null, which Invoke returns to its caller unchanged.
			return null;
		}
	}
}

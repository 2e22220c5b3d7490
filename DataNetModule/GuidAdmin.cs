namespace DataNetModule
{
	/// <summary>
	/// The GUIDs of the records one administration job works on: the user, the client's household
	/// and person, the illustration, application and contract, and the transaction it posted.
	/// </summary>
	public class GuidAdmin
	{
		public string id_user = string.Empty;
		public string id_household = string.Empty;
		public string id_person = string.Empty;
		public string id_ill = string.Empty;
		public string id_app = string.Empty;
		public string id_contract = string.Empty;
		public string id_trans = string.Empty;
	}
}

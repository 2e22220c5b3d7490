namespace DataNetModule
{
	/// <summary>
	/// The kind of an account under a contract (its Type field).
	/// </summary>
	public enum AccountType
	{
		Account = 0
	}
}

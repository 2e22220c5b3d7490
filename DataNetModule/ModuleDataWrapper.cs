using Library;

namespace DataNetModule
{
	/// <summary>
	/// A record taken into a refresh, flagged dirty when the refresh changed it so that the caller
	/// saves it.
	/// </summary>
	public class ModuleDataWrapper
	{
		public TableBasic TheTable;
		public bool IsDirty;

		public ModuleDataWrapper(TableBasic t)
		{
			TheTable = t;
			IsDirty = false;
		}
	}
}

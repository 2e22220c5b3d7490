/*
 * Modes for access, storage location, conflict resolution and table markup, plus a percent
 * progress callback.
 */
namespace Library
{
	public enum DataModeAccess
	{
		Read,
		ReadWrite,
		Exclusive
	}

	public enum DataModeStore
	{
		Local,
		Server
	}
	
	public enum CrashModeResolve
	{
		KeepMy,
		KeepOther
	}
	
	public enum TableModeMarkup
	{
		Data,
		Schema
	}


	public delegate bool QueryListProgress(int Percent);
}

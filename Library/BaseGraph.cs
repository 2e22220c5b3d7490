/*
 * Base for graph plug-ins: the loader sets RPath, then calls DoGraph, which does nothing unless
 * overridden.
 */
namespace Library
{
	public abstract class BaseGraph
	{
		public string VNum;
		public string Comment;
		public string RPath;

		public BaseGraph()
		{
			VNum=string.Empty;
			Comment=string.Empty;
			RPath=string.Empty;
		}

		public virtual void DoGraph(Packet DataPerson,Packet DataIn,
			Packet DataOut,Packet DataOption,Graph TheGraph)
		{
		}
	}
}

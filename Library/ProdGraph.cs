/*
 * The base for product graph plug-ins. DoGraph does nothing unless a subclass overrides it.
 */
namespace Library
{
	public abstract class ProdGraph
	{
		public string VNum;
		public string Comment;
		public string RPath;

		public ProdGraph()
		{
			VNum=string.Empty;
			Comment=string.Empty;
			RPath=string.Empty;
		}

		public virtual void DoGraph(ProdProfile Profile,Packet DataPerson,Packet DataIn,
			Packet DataOut,Packet DataOption,Graph TheGraph)
		{
		}
	}
}

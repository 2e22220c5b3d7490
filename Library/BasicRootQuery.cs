/*
 * A query for records under a root: each QueryItem of q_list is run and only the rows whose
 * chain of parents (ParentGuid) reaches root_guid are kept, in result. A deleted record on the way
 * up cuts its branch off unless keep_deleted is set.
 */
namespace Library
{
	using System.Collections;

	public class BasicRootQuery
	{
		public string root_guid = string.Empty;
		public bool keep_deleted = false;
		public ArrayList q_list = new ArrayList();
		/// <summary>
		/// The rows found (TableBasic), item by item in q_list order.
		/// </summary>
		public ArrayList result = new ArrayList();
	}
}

/*
 * A hidden control that carries a form's StringTable, so that LangManager writes the table into
 * the form's language document and reads it back with the form's other texts.
 */
using System.Windows.Forms;

namespace Library
{
	public class CtrlStringTable : Control
	{
		private StringTable table;

		public CtrlStringTable()
		{
			this.table = new StringTable();
			this.Visible = false;
		}

		public StringTable Table
		{
			get {
				return this.table;
			}
			set {
				this.table = value;
			}
		}
	}
}

/*
 * The per-age value editor (a WinForms control). Only what LangManager uses is here so far: its
 * LangTable, the texts it writes into a form's language document and reads back. The editor itself
 * (Reset, Add, Get, Set, ...) belongs to issue 8, which completes this class.
 */
using System.Windows.Forms;

namespace Library
{
	public class CtrlEditOutlay : UserControl
	{
		private LangStrTable lang_table;

		public CtrlEditOutlay()
		{
			this.lang_table = new LangStrTable();
		}

		public LangStrTable LangTable
		{
			get {
				return this.lang_table;
			}
		}
	}
}

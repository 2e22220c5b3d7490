namespace Library
{
	/// <summary>
	/// represents a method that handles the check state changing of a ledger cell.
	/// </summary>
	/// <param name="x">zero-based index of the row in the ledger.</param>
	/// <param name="y">zero-based index of the column in the ledger.</param>
	public delegate void EventLedgerCheckChange (int x, int y);

	/// <summary>
	/// represents a method that handles the clicking of a grid cell.
	/// </summary>
	/// <param name="x">zero-based index of the row in the ledger.</param>
	/// <param name="y">zero-based index of the column in the ledger.</param>
	/// <param name="cell_rectangle">the rectangle of the cell, if no cell is there use an empty rectangle.</param>
	/// <param name="mouse_offset">the exact position where the mouse was clicked, relative to the cell rectangle.</param>
	/// <param name="mouse_button">the mouse button that caused the event.</param>
	public delegate void EventLedgerCellClick (int x, int y, System.Drawing.Rectangle cell_rectangle, System.Drawing.Point mouse_offset, System.Windows.Forms.MouseButtons mouse_button);

	/// <summary>
	/// represents a method that handles the cell double click events.
	/// </summary>
	/// <param name="x">zero-based index of the row in the ledger.</param>
	/// <param name="y">zero-based index of the column in the ledger.</param>
	public delegate void EventLedgerDoubleClick (int x, int y);

	/// <summary>
	/// represents a method that handles links in the ledger being clicked.
	/// </summary>
	/// <param name="x">zero-based index of the cell with a link in it that was clicked.</param>
	/// <param name="y">zero-based index of the cell with a link in it that was clicked.</param>
	/// <param name="mouse_button">the mouse button that was clicked.</param>
	public delegate void EventLedgerLinkClick (int x, int y, System.Windows.Forms.MouseButtons mouse_button);

	/// <summary>
	/// represents a method that handles what cell the mouse is over changing events.
	/// </summary>
	/// <param name="x">zero-based index of the row in the ledger.</param>
	/// <param name="y">zero-based index of the column in the ledger.</param>
	public delegate void EventLedgerCellOver (int x, int y);

	/// <summary>
	/// represents a method that handles the scrolled event of the ledger.
	/// </summary>
	public delegate void EventLedgerScrolled ();

	/// <summary>
	/// represents a method that handles the selection changing event of the ledger.
	/// </summary>
	public delegate void EventLedgerSelectChange ();

	/// <summary>
	/// represents a method that handles the query check event of the ledger.
	/// </summary>
	/// <param name="x">zero-based index of the row in the ledger.</param>
	/// <param name="y">zero-based index of the column in the ledger.</param>
	/// <param name="check">the new state being requested for the check mark.</param>
	public delegate bool EventLedgerQueryCheck (int x, int y, bool check);


	/// <summary>
	/// flags specifying how the grid cells of the ledger should draw.
	/// </summary>
	[System.Flags]
	public enum LedgerGridLines
	{
		/// <summary>
		/// grid lines of the ledger will be invisible.
		/// </summary>
		None = 0,

		/// <summary>
		/// alternating background lines of the ledger will be visible.
		/// </summary>
		Y = 1,

		/// <summary>
		/// vertical grid lines of the ledger will be visible.
		/// </summary>
		X = 2,

		/// <summary>
		/// alternating background lines and grid lines of the ledger will be visible.
		/// </summary>
		Both = X | Y
	}


	/// <summary>
	/// ledger cell side flags that specify drawing borders.
	/// </summary>
	[System.Flags]
	public enum LedgerCellLines
	{
		/// <summary>
		/// no lines will be drawn.
		/// </summary>
		None = 0,

		/// <summary>
		/// the top line.
		/// </summary>
		Top = 1,

		/// <summary>
		/// the bottom line.
		/// </summary>
		Bottom = 2,

		/// <summary>
		/// the left line.
		/// </summary>
		Left = 4,

		/// <summary>
		/// the right line.
		/// </summary>
		Right = 8,

		/// <summary>
		/// the 4 box lines around a cell.
		/// </summary>
		Box = Top | Bottom | Left | Right
	}


	/// <summary>
	/// auto selection flags of the ledger when selecting cells.
	/// </summary>
	[System.Flags]
	public enum LedgerAutoSelect
	{
		/// <summary>
		/// no auto selecting.
		/// </summary>
		None = 0,

		/// <summary>
		/// single bit with value 1; it can be combined with X through a bitwise or, so check it
		/// with a mask test rather than equality when Both may be set.
		/// </summary>
		Y = 1,

		/// <summary>
		/// single bit with value 2, kept distinct from Y so both can be held in one value without
		/// overlap.
		/// </summary>
		X = 2,

		/// <summary>
		/// value 3, the union of X and Y; a test such as (value &amp; X) != 0 is true for both X
		/// and Both, while value == X is false for Both.
		/// </summary>
		Both = X | Y
	}

}

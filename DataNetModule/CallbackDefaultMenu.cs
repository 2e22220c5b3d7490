using System.Windows.Forms;

namespace DataNetModule
{
	/// <summary>
	/// Asked by a dialog's "commonly used values" menu glyph to offer values of the given kind
	/// (such as "AddressCity") and put the one chosen into the text box.
	/// </summary>
	public delegate void CallbackDefaultMenu(TextBox Input, string Type);
}

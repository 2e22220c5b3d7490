using System.Collections;
using System.Windows;

namespace Library
{
	/// <summary>
	/// The host's answer to an action the window asks for ("GetUpdateLast", "InternetUpdate",
	/// "Exit"); null when the host has none.
	/// </summary>
	public delegate object CallbackDoAction(string action);

	/// <summary>
	/// How the window is opened: Normal (no case files), Replace (with case files), Service (a host
	/// asks for one description). The older names stand for the same modes.
	/// </summary>
	public enum ProdWindowMode
	{
		Normal = 0,
		Replace = 1,
		Service = 2,
		Blind = Normal,
		Illustration = Replace,
		Describe = Service,
		Original = Normal,
		Actual = Replace,
	}

	/// <summary>
	/// The product window a ProdWindowLoad opens: ULWindow.DLL holds class ULWindow.ULWindow
	/// derived from this one.
	/// </summary>
	public abstract class ProdWindow : Window
	{
		public string VNum;
		public string Comment;
		public string RPath;
		/// <summary>
		/// What the product tells its host before it is opened (names, profiles, service, update).
		/// </summary>
		public Packet Info;
		public CallbackDoAction DoAction;

		public ProdWindow()
		{
			VNum = "0";
			Comment = string.Empty;
			RPath = string.Empty;
			Info = new Packet();
			DoAction = null;
		}

		public virtual bool? DoWindow(
			Window the_owner,
			ProdWindowMode the_mode,
			Packet data_product, Packet data_describe, Packet data_person,
			Packet data_in, Packet data_out, Packet data_optprint,
			Canvas my_canvas, ArrayList my_graphs,
			InitFile parent_init, ProxySetup proxy_setup, StateList the_states)
		{
			return null;
		}
	}
}

/*
 * Declares the delegate shapes for sending a report and for running an update; each takes a parent
 * form, machine and user proxy settings, and service connection details.
 */
using System.Windows.Forms;

namespace LanlaLor {
	// ---------------------------------------------------------------------
	public delegate void CallbackDoReport(Form parent_form, Library.ProxyParamMachine p_machine, Library.ProxyParamUser p_user, string service_url, int service_timeout, string service_gate, string service_key, string the_program, string the_update, string description, string the_user);
	/// <summary>
	/// Takes the same connection arguments as CallbackDoReport, followed by the update's group,
	/// build and the_guid.
	/// </summary>
	public delegate void CallbackDoUpdate(Form parent_form, Library.ProxyParamMachine p_machine, Library.ProxyParamUser p_user, string service_url, int service_timeout, string service_gate, string service_key, string update_group, string update_build, string the_guid);
	}

/*
 * Turns an update error message into a user dialog, matching keywords in the message text. Message
 * tests keyword pairs in a fixed order and returns Unregister only when the user accepts
 * reactivation. The three Disabled fields replace the title and body of the disabled-software
 * notice, and add a code to it.
 */
using System;
using ns_Xml = System.Xml;
using ns_Text = System.Text;
using ns_Threading = System.Threading;
using ns_Windows = System.Windows;
using ns_Controls = System.Windows.Controls;
using ns_Forms = System.Windows.Forms;
using ns_Media = System.Windows.Media;
using ns_Net = System.Net;
using ns_IO = System.IO;
using ns_Diagnostics = System.Diagnostics;
using ns_Collections = System.Collections;
using ns_Runtime = System.Runtime.InteropServices;

namespace 
Library
{
	/// <summary>
	/// Tells the caller what to do after the error dialog: nothing, or remove the stored
	/// activation.
	/// </summary>
	public enum
	AppUpdateErrFix
	{
		Ignore,
		Unregister
	}

	/// <summary>
	/// Holds optional custom texts for the disabled-software dialog; empty strings keep the
	/// built-in text.
	/// </summary>
	public class
	AppUpdateErr
	{
		public string	DisabledHead;
		public string	DisabledBody;
		public string	DisabledCode;

		public
		AppUpdateErr()
		{
			this.DisabledHead	= string.Empty;
			this.DisabledBody	= string.Empty;
			this.DisabledCode	= string.Empty;
		}

		/// <summary>
		/// The fields are later read with Length, so passing null fails once the disabled branch
		/// runs.
		/// </summary>
		public
		AppUpdateErr
		(
			string 		DisabledHead,
			string 		DisabledBody,
			string 		DisabledCode
		)

		{
			this.DisabledHead	= DisabledHead;
			this.DisabledBody	= DisabledBody;
			this.DisabledCode	= DisabledCode;
		}

		/// <summary>
		/// Converts the WPF owner to a Forms owner and passes the message on.
		/// </summary>
		public AppUpdateErrFix
		Message
		(
			ns_Windows.Window		owner,
			string					m
		)

		{
			ns_Forms.Form 			R = UIThunk.WindowToForm(owner);

			return Message(R, m);
		}

		/// <summary>
		/// Message m must not be null. Matching is case-sensitive substring search, and the first
		/// branch that matches wins.
		/// </summary>
		public AppUpdateErrFix
		Message
		(
			ns_Forms.Form		owner,
			string				m
		)

		{
			AppUpdateErrFix		R = AppUpdateErrFix.Ignore;

			// A message holding "Credential", "required" and "not found" all at once gets this
			// branch, not the reactivation prompt.
			if (m.IndexOf("Credential") != -1 && m.IndexOf("required") != -1)
			{
				string			Title = "Error";
				string			Form1 = "This software requires activation.\r\n\r\nPlease uninstall it, then contact\r\nyour provider for a new version.";

				ns_Forms.MessageBox.Show(owner, Form1, Title, ns_Forms.MessageBoxButtons.OK, ns_Forms.MessageBoxIcon.Hand);
			}
			else if (m.IndexOf("Credential") != -1 && m.IndexOf("not found") != -1)
			{
				string			Title = "Error";
				string			Form1 = "Your activation was not recognized by the server.\r\n\r\nClick OK to reactivate or Cancel to exit.";

				// Only this branch can return Unregister, and only when the user clicks OK.
				if (ns_Forms.MessageBox.Show(owner, Form1, Title, ns_Forms.MessageBoxButtons.OKCancel, ns_Forms.MessageBoxIcon.Hand) == ns_Forms.DialogResult.OK)
				{
					R = AppUpdateErrFix.Unregister;
				}
			}
			else if (m.IndexOf("Credential") != -1 && m.IndexOf("not active") != -1)
			{
				string			Title = "Error";
				string			Form1 = "Your software has been disabled.\r\n\r\nPlease contact your provider.";

				// Each custom text replaces the default only when it is non-empty.
				if (this.DisabledHead.Length > 0)
				{
					Title = DisabledHead;
				}

				if (this.DisabledBody.Length > 0)
				{
					Form1 = DisabledBody;
				}

				if (this.DisabledCode.Length > 0)
				{
					// Adds a blank line, then the code, after the body, whether custom or default.
					Form1 += (@"" + "\r\n") + (@"" + "\r\n") + (@"Activation Code:  ") + DisabledCode;
				}

				ns_Forms.MessageBox.Show(owner, Form1, Title, ns_Forms.MessageBoxButtons.OK, ns_Forms.MessageBoxIcon.Hand);
			}
			else if (m.IndexOf("Package") != -1 && m.IndexOf("not found") != -1)
			{
				string			Title = "Error";
				string			Form1 = "This software has been retired.\r\n\r\nPlease uninstall it, then contact\r\nyour provider for a new version.";

				ns_Forms.MessageBox.Show(owner, Form1, Title, ns_Forms.MessageBoxButtons.OK, ns_Forms.MessageBoxIcon.Hand);
			}
			else 
			{
				string				Title	= "Error";
				string				Note	= "The internet update could not be completed.  Try again, and if the problem persists, contact your provider.";

				// Any unmatched message is shown in full in the detail dialog, which is disposed
				// once it closes.
				FormUpdateErrMessage	Window = new FormUpdateErrMessage(Title, Note, m);
				Window.ShowDialog(owner);
				Window.Dispose();
			}

			return R;
		}
	}
}

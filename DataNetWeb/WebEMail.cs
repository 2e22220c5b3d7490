/*
 * Builds and sends one HTML message per call through System.Net.Mail, reading server, optional
 * port and sender address from a settings resource that is loaded on first use and kept for the
 * life of the instance.
 */
namespace DataNetWeb
{
	using System.Web;



	using Library;

	/// <summary>
	/// Sends HTML mail. The SMTP server (and its port, when not 25) and the sender address are read
	/// once from the EMail.Init resource.
	/// </summary>
	public class WebEMail
	{
		string RPath;
		string RName;
		InitFile the_init;

		public WebEMail()
		{
			AssemblyInfo info = new AssemblyInfo();

			this.RPath = info.RPath;
			this.RName = this.RPath + DataNetWeb.RFile;
			this.the_init = null;
		}

		public bool SendEMail(
			string address_to,
			string the_subject,
			string the_body)
		{
			return this.SendEMail(address_to, the_subject, the_body, null);
		}


		public bool SendEMail(
			string address_to,
			string the_subject,
			string the_body,
			System.Collections.ArrayList attachments)
		{
			bool success;

			success = false;

			LoadInitFile();

			string server = this.the_init["SmtpServer"];
			string address_from = this.the_init["AddressFrom"];
			
			System.Net.Mail.SmtpClient stp = new System.Net.Mail.SmtpClient(server);
			// An SmtpPort setting replaces the standard port 25.
			int port = this.the_init.GetInt32("SmtpPort");
			if (port > 0) stp.Port = port;

			System.Net.Mail.MailMessage email = new System.Net.Mail.MailMessage();
			email.From = new System.Net.Mail.MailAddress(address_from);

			email.To.Add(new System.Net.Mail.MailAddress(address_to));

			email.Subject = the_subject;
			email.IsBodyHtml = true;
			email.Body = the_body;

			if (attachments != null)
			{ 
				for (int i = 0, ilen = attachments.Count; i < ilen; i++) 
				{
					// Each entry is a file path handed to Attachment; a bad path throws here,
					// outside the try, rather than giving false.
					email.Attachments.Add(new System.Net.Mail.Attachment((string)attachments[i]));
				}
			}

			// Any send failure gives false; disposing in finally also releases the attachment
			// files.
			try 
			{
				stp.Send(email);

				success = true;
			}
			catch 
			{ 
			}
			finally
			{
				email.Dispose();
				stp.Dispose();
			}

			return success;
		}

		/// <summary>
		/// Loads the settings at most once per instance; later sends reuse them.
		/// </summary>
		void LoadInitFile() 
		{
			if (this.the_init == null) 
			{ 
				string tag;

				this.the_init = new InitFile();

				ResLoad rl = new ResLoad();
				tag = "EMail";

				this.the_init.FileText(rl.LoadString(this.RName + "|" + tag + ".Init"));
			}
		}
	}
}

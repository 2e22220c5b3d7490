/*
 * Checks an update schedule, and runs an online update that refreshes a local updater executable
 * and then launches it. Invoke builds XML commands, signs each with a Base64 MD5 of the command
 * text plus a key, and sends them through the manager object from ProxySetup. It asks for a
 * credential map, then for the updater's date, size and CRC. If the CRC differs from the local
 * file, it downloads, decodes, verifies and writes the file before starting it. UpdateTest turns a
 * delay setting and a last-update tick count into an UpdateAction and a due date. LastGet, LastSet
 * and LastMove keep that tick count in the registry.
 */
using System;
using ns_Xml = System.Xml;
using ns_Text = System.Text;
using ns_Threading = System.Threading;
using ns_Security = System.Security;
using ns_Cryptography = System.Security.Cryptography;
using ns_IO = System.IO;
using ns_Diagnostics = System.Diagnostics;
using ns_Collections = System.Collections;
using ns_Windows = System.Windows;
using ns_Forms = System.Windows.Forms;
using ns_UI = System.Windows.Controls;

namespace 
Library
{
	/// <summary>
	/// Result of UpdateTest: Disable when the delay setting says so, Ignore when nothing is due,
	/// Invoke when an update should run now.
	/// </summary>
	public enum
	UpdateAction
	{
		Disable = -1,
		Ignore = 0,
		Invoke = 1
	}

	public class
	AppUpdate
	{
		/// <summary>
		/// Marker text for the registry's UpdateLast value; LastGet compares it case-insensitively
		/// and returns -1, which makes UpdateTest skip the date schedule.
		/// </summary>
		public static string
		Unlock 
		{
			get
			{ 
				return "Unlock"; 
			}
		}

		/// <summary>
		/// Writes the default English status texts under the keys that Invoke reads back, so a
		/// language file can be built from it.
		/// </summary>
		public static void
		LangTemplate
		(
			ns_Xml.XmlElement	lang_element
		)

		{
			LangManager.PushText(lang_element, "UpdateStatCred", "Validate credentials");
			LangManager.PushText(lang_element, "UpdateStatSysTest", "Validate the update system");
			LangManager.PushText(lang_element, "UpdateStatSysLoad", "Download the update system");
		}

		/// <summary>
		/// Converts the WPF owner to a Forms owner and runs the full update with an empty
		/// credential.
		/// </summary>
		public static string
		Invoke
		(
			ns_Windows.Window		owner,
			ns_Xml.XmlElement		lang_element,
			ProxySetup 				proxy_setup,
			string              	the_url,
			int                 	the_timeout,
			string					the_gate,
			string					the_key,
			string              	BuildName,
			string              	BuildPath
		)

		{
			ns_Forms.Form 			R = UIThunk.WindowToForm(owner);

			return Invoke
					(
						R, 
						lang_element,
						proxy_setup,
						the_url,
						the_timeout,
						the_gate,
						the_key,
						BuildName, 
						BuildPath,
						string.Empty
					);
		}

		/// <summary>
		/// Same as the overload above, but passes the credential through to the credential request.
		/// </summary>
		public static string
		Invoke
		(
			ns_Windows.Window		owner,
			ns_Xml.XmlElement		lang_element,
			ProxySetup 				proxy_setup,
			string              	the_url,
			int                 	the_timeout,
			string					the_gate,
			string					the_key,
			string              	BuildName,
			string              	BuildPath,
			string				    Credential
		)

		{
			ns_Forms.Form 			R = UIThunk.WindowToForm(owner);

			return Invoke
					(
						R, 
						lang_element,
						proxy_setup,
						the_url,
						the_timeout,
						the_gate,
						the_key,
						BuildName, 
						BuildPath,
						Credential
					);
		}

		/// <summary>
		/// Forms-owner overload that sends an empty credential.
		/// </summary>
		public static string
		Invoke
		(
			ns_Forms.Form		owner,
			ns_Xml.XmlElement	lang_element,
			ProxySetup 			proxy_setup,
			string              the_url,
			int                 the_timeout,
			string				the_gate,
			string				the_key,
			string              BuildName,
			string              BuildPath
		)

		{
			return Invoke(owner, lang_element, proxy_setup, the_url, the_timeout, the_gate, the_key, BuildName, BuildPath, string.Empty);
		}

		/// <summary>
		/// Does the whole update; any failure is rethrown as one exception whose message wraps the
		/// inner message. It returns the credential map's Table XML, or an empty string if the
		/// server sent no Table.
		/// </summary>
		public static string
		Invoke
		(
			ns_Forms.Form		owner,
			ns_Xml.XmlElement	lang_element,
			ProxySetup 			proxy_setup,
			string              the_url,
			int                 the_timeout,
			string				the_gate,
			string				the_key,
			string              BuildName,
			string              BuildPath,
			string				Credential
		)

		{
			// Stays empty unless the credential response holds a Table element.
			string				R = string.Empty;

			try
			{
				//	Get status texts

				ns_Xml.XmlDocument XD = LangManager.NewDocument;
				// Loads the built-in defaults first, so the status texts have values when no
				// language element is given.
				AppUpdate.LangTemplate(XD.DocumentElement);

				string	u1 = LangManager.PullText(XD.DocumentElement, "UpdateStatCred");
				string	u2 = LangManager.PullText(XD.DocumentElement, "UpdateStatSysTest");
				string	u3 = LangManager.PullText(XD.DocumentElement, "UpdateStatSysLoad");

				// A supplied language element replaces all three texts, even where it lacks a key.
				if (lang_element != null)
				{
					u1 = LangManager.PullText(lang_element, "UpdateStatCred");
					u2 = LangManager.PullText(lang_element, "UpdateStatSysTest");
					u3 = LangManager.PullText(lang_element, "UpdateStatSysLoad");
				}

				//	App

				string		the_group = "3.5";

				//	Manager

				ManagerObj MgrObj = proxy_setup.GetManager();

				// The manager takes its parent window, language, endpoint and timeout before the
				// first Service call.
				MgrObj.Parent			= owner;
				MgrObj.LangElement		= lang_element;
				MgrObj.Url				= the_url;
				MgrObj.Timeout			= the_timeout;

				//	Get credential map

				ns_Xml.XmlDocument				XD2	= new ns_Xml.XmlDocument();

				{
					//	Get credential map request

					{
						string		service		= "Update";
						string		command		= "Credential";

						// All three commands share this shape: gate, service and command name,
						// then parameters. Only the credential request carries Group, Package and
						// Credential.
						string	CommandXML =
"<Data>\r\n" + 
"	<Gate Data=\"" + the_gate + "\" />\r\n" + 
"	<Service Data=\"" + service + "\" />\r\n" + 
"	<Command Data=\"" + command + "\" />\r\n" + 
"	<Parameter>\r\n" + 
"		<Group Data=\"" + the_group + "\" />\r\n" + 
"		<Package Data=\"" + BuildName + "\" />\r\n" + 
"		<Credential Data=\"" + Credential + "\" />\r\n" + 
"	</Parameter>\r\n" + 
"</Data>\r\n";

						// Line breaks and tabs are stripped before hashing, so the hash covers
						// exactly the compact string that is sent.
						CommandXML = CommandXML.Replace("\r\n", string.Empty);

						CommandXML = CommandXML.Replace("\t", string.Empty);

						// Signature: UTF-8 bytes of the command text with the key appended, hashed
						// with MD5 and Base64-encoded; the server gets the key only through this
						// hash.
						string	CommandHash = 
								Convert.ToBase64String
								(
									new ns_Cryptography.MD5CryptoServiceProvider().ComputeHash
									(
										new ns_Text.UTF8Encoding().GetBytes(CommandXML + the_key)
									)
								);

						MgrObj.Status		= u1;

						// Status text is set before the blocking call, so the user sees which step
						// is running.
						XD2.LoadXml(MgrObj.Service(CommandXML, CommandHash));
					}

					//	Process credential map response

					{
						// A server-side Error element aborts the update with the error's Data
						// attribute as the message.
						if (XD2["Data"]["Error"] != null) 
						{
							throw new Exception(XD2["Data"]["Error"].GetAttribute("Data"));
						}

						if (XD2["Data"]["Table"] != null) 
						{
							R = XD2["Data"]["Table"].OuterXml;
						}
					}
				}

				//	Get updater program CRC

				long	UpdaterCRC		= 0;
				// BuildPath is joined by plain concatenation, so it must end with a path
				// separator.
				string	UpdaterName		= BuildPath + "NETUpdate.exe";

				// A missing updater leaves the CRC at 0, which differs from any nonzero remote CRC
				// and forces a download.
				if (ns_IO.File.Exists(UpdaterName) == true) 
				{
					ns_IO.FileStream UpdaterFile = new ns_IO.FileStream(UpdaterName, ns_IO.FileMode.Open, ns_IO.FileAccess.Read);

					int		UpdaterSize	= (int) UpdaterFile.Length;
					byte[] 	UpdaterData	= new byte[UpdaterSize];
					try
					{
						UpdaterFile.Read(UpdaterData, 0, UpdaterSize);
					}
					finally
					{
						UpdaterFile.Close();
					}

					CRC32	Checker = new CRC32();
					Checker.Start();
					Checker.DoData(UpdaterData, UpdaterSize);
					Checker.Stop();

					UpdaterCRC = Checker.CRC;
				}

				//	Get updater program request

				{
					string		service		= "Update";
					string		command		= "ProgramData";

					string		CommandXML =
"<Data>\r\n" + 
"	<Gate Data=\"" + the_gate + "\" />\r\n" + 
"	<Service Data=\"" + service + "\" />\r\n" + 
"	<Command Data=\"" + command + "\" />\r\n" + 
"	<Parameter>\r\n" + 
"	</Parameter>\r\n" + 
"</Data>\r\n";

					CommandXML = CommandXML.Replace("\r\n", string.Empty);

					CommandXML = CommandXML.Replace("\t", string.Empty);

					string	CommandHash = 
							Convert.ToBase64String
							(
								new ns_Cryptography.MD5CryptoServiceProvider().ComputeHash
								(
									new ns_Text.UTF8Encoding().GetBytes(CommandXML + the_key)
								)
							);

					// Reuses XD2, so the credential response is no longer available after this
					// point.
					MgrObj.Status		= u2;

					XD2.LoadXml(MgrObj.Service(CommandXML, CommandHash));
				}

				//	Get updater program response

				DateTime		RemoteDate;
				int				RemoteSize;
				long			RemoteCRC;

				{
					if (XD2["Data"]["Error"] != null) 
					{
						throw new Exception(XD2["Data"]["Error"].GetAttribute("Data"));
					}

					// Date is applied to the written file later; CRC decides whether to download
					// and checks the decoded bytes.
					RemoteDate	= MyConvert.ToDateTime(XD2["Data"]["Program"].GetAttribute("Date"));
					RemoteSize	= MyConvert.ToInt32(XD2["Data"]["Program"].GetAttribute("Size"));
					RemoteCRC	= MyConvert.ToInt64(XD2["Data"]["Program"].GetAttribute("CRC"));
				}

				//	Download updater program request

				if (UpdaterCRC != RemoteCRC) 
				{
					// Download runs only when the local CRC differs from the server's CRC.
					string		service		= "Update";
					string		command		= "GetProgram";

					string		CommandXML =
"<Data>\r\n" + 
"	<Gate Data=\"" + the_gate + "\" />\r\n" + 
"	<Service Data=\"" + service + "\" />\r\n" + 
"	<Command Data=\"" + command + "\" />\r\n" + 
"	<Parameter>\r\n" + 
"	</Parameter>\r\n" + 
"</Data>\r\n";

					CommandXML = CommandXML.Replace("\r\n", string.Empty);

					CommandXML = CommandXML.Replace("\t", string.Empty);

					string	CommandHash = 
							Convert.ToBase64String
							(
								new ns_Cryptography.MD5CryptoServiceProvider().ComputeHash
								(
									new ns_Text.UTF8Encoding().GetBytes(CommandXML + the_key)
								)
							);

					MgrObj.Status		= u3;

					XD2.LoadXml(MgrObj.Service(CommandXML, CommandHash));

					//	Download updater program response

					if (XD2["Data"]["Error"] != null) 
					{
						throw new Exception(XD2["Data"]["Error"].GetAttribute("Data"));
					}

					// The file body is the first text child of the Program element; with none
					// found it stays empty, matches no header, and the decode fails.
					string		ProgMime = string.Empty;
					ns_Xml.XmlNodeList		ProgNodes = XD2["Data"]["Program"].ChildNodes;

					for (int Index = 0, Count = ProgNodes.Count; Index < Count; Index++)
					{
						if (ProgNodes[Index].NodeType == ns_Xml.XmlNodeType.Text) 
						{
							ProgMime = ProgNodes[Index].Value;
							break;
						}
					}

					//	Compress header

					ns_Collections.ArrayList		ProgHeaders = new ns_Collections.ArrayList();

					// Each header's list index is the decoding mode, so the order of these two
					// entries must not change.
					ProgHeaders.Add("$Build_1.0_Mode_0$");
					ProgHeaders.Add("$Build_1.0_Mode_1$");

					// Stays -1 when no header prefix matches, which leads to the unknown-header
					// exception.
					int			ProgMode = -1;

					for ( int Index = 0 ; Index < ProgHeaders.Count ; Index++ )
					{
						string	Name	= (string) ProgHeaders[Index];

						if (ProgMime.StartsWith(Name) == true) 
						{
							ProgMime	= ProgMime.Substring(Name.Length);
							ProgMode	= Index;
							break;
						}
					}

					byte[]		ProgFile;
					int			ProgSize;

					// The header is already stripped from ProgMime; mode 0 decodes the Base64
					// only, mode 1 also runs CompLZW.CompOut on the bytes.
					switch(ProgMode)
					{
						case 0:
							//	Raw
							ProgFile	= Convert.FromBase64String(ProgMime);
							break;

						case 1:
							//	Compress LZW
							ProgFile	= CompLZW.CompOut(Convert.FromBase64String(ProgMime));
							break;

						default:
							throw new Exception("Cannot decode file {Unknown header}");
					}

					// The CRC is computed over the decoded bytes, not the Base64 text.
					ProgSize = (int) ProgFile.Length;

					//	Check CRC

					CRC32	Checker		= new CRC32();
					Checker.Start();
					Checker.DoData(ProgFile, ProgSize);
					Checker.Stop();

					// Nothing is written unless the decoded file matches the CRC reported by
					// ProgramData.
					if (Checker.CRC != RemoteCRC) 
					{
						throw new Exception("Cannot decode file {CRC mismatch}");
					}

					//	Update updater program

					if (ns_IO.File.Exists(UpdaterName) == true && (ns_IO.File.GetAttributes(UpdaterName) & ns_IO.FileAttributes.ReadOnly) == ns_IO.FileAttributes.ReadOnly) 
					{
						// Clears the read-only flag first, because FileMode.Create on a read-only
						// file fails with an access error.
						ns_IO.File.SetAttributes
						(
							UpdaterName,
							ns_IO.File.GetAttributes(UpdaterName) & ~ns_IO.FileAttributes.ReadOnly
						);
					}

					// Create truncates any existing updater before the new bytes are written.
					ns_IO.FileStream UpdaterFile = new ns_IO.FileStream(UpdaterName, ns_IO.FileMode.Create, ns_IO.FileAccess.Write);

					try
					{
						UpdaterFile.Write(ProgFile, 0, ProgSize);
					}
					finally
					{
						UpdaterFile.Close();
					}

					// All three timestamps take the server's date, so the file carries the
					// server's version date rather than the download time.
					ns_IO.File.SetCreationTime(UpdaterName, RemoteDate);
					ns_IO.File.SetLastWriteTime(UpdaterName, RemoteDate);
					ns_IO.File.SetLastAccessTime(UpdaterName, RemoteDate);
				}

				//	Task swapper

				string		the_swap = "Null";

				// Chooses the swap argument, the last one passed to the updater. A null owner or
				// an owner Tag of SPLASH, POPUP or UTILITY gives an empty string. HUB gives this
				// executable's quoted path. Any other tag keeps the literal "Null". The launch
				// line then passes timeout, URL, gate, key, the quoted "group\BuildName" path and
				// the swap value, separated by spaces.
				if (owner != null) 
				{
					// The tag is trimmed and upper-cased before matching, so " hub " matches HUB;
					// a tag that is not a string matches none of the cases.
					switch (owner.Tag is string ? ((string) owner.Tag).Trim().ToUpper() : string.Empty)
					{
						case "SPLASH":
						case "POPUP":
						case "UTILITY":
							the_swap = string.Empty;
							break;

						case "HUB":
							the_swap = '"' + ns_Forms.Application.ExecutablePath + '"';
							break;
					}
				}
				else 
				{
					the_swap = string.Empty;
				}

				//	Start updater program

				ns_Diagnostics.Process.Start(UpdaterName, MyConvert.ToString(the_timeout) + " " + the_url + " " + the_gate + " " + the_key + " \"" + the_group + @"\" + BuildName + "\" " + the_swap);				
			}
			catch (Exception E)
			{
				// Wraps every failure, including the server's Error text, so callers can search
				// the message for keywords.
				throw new Exception("AppUpdate.Invoke {" + E.Message + "}");
			}

			return R;
		}

		/// <summary>
		/// Overload with no lapse limit; the due text comes back through the ref string.
		/// </summary>
		public static UpdateAction
		UpdateTest
		(
			string		update_delay,
			long 		update_last,
			ref string	update_next
		)

		{
			return UpdateTest(update_delay, update_last, ref update_next, (long) 0);
		}

		/// <summary>
		/// Collects the result in a temporary UpdateDue and copies only its text back to
		/// update_next.
		/// </summary>
		public static UpdateAction
		UpdateTest
		(
			string		update_delay,
			long 		update_last,
			ref string	update_next,
			long		update_lapse
		)

		{
			UpdateDue	Due = new UpdateDue();
			UpdateAction R = UpdateTest(update_delay, update_last, Due, update_lapse);
			update_next = Due.TheText;
			return R;
		}

		/// <summary>
		/// Overload with no lapse limit; lapse 0 turns that check off.
		/// </summary>
		public static UpdateAction
		UpdateTest
		(
			string		update_delay,
			long 		update_last,
			UpdateDue	update_due
		)

		{
			return UpdateTest(update_delay, update_last, update_due, (long) 0);
		}

		/// <summary>
		/// Reads the schedule in update_delay against the last update time in ticks. update_last of
		/// 0 means never updated and gives Invoke; a negative value skips the schedule. A positive
		/// update_lapse is an absolute deadline in ticks that takes over when it comes first. The
		/// due date and text are written to update_due.
		/// </summary>
		public static UpdateAction
		UpdateTest
		(
			string		update_delay,
			long 		update_last,
			UpdateDue	update_due,
			long		update_lapse
		)

		{
			// Stays Ignore for an empty delay, a delay of "Ignore" or "0", or any due date still
			// in the future.
			UpdateAction R = UpdateAction.Ignore;

			{
				// Stays 0 when no due date is found, so update_due.TheDate becomes
				// DateTime.MinValue.
				long	DueTicks	= 0;
				string	DueText		= string.Empty;

				//	Next update

				if (update_last >= 0) 
				{
					//	Assume never updated

					if (update_last == 0) 
					{
						// No due date is set here, so a positive lapse still replaces the empty
						// due date below.
						R = UpdateAction.Invoke;
					}

					//	Set due time

					else 
					{
						// Only the calendar date of the last update is used later, so its time of
						// day never matters.
						DateTime	CheckDue	= new DateTime(update_last);

						try 
						{
							string	the_date	= string.Empty;

							int		the_number	= 0;

							// Trims the setting; a null update_delay throws here and comes back as
							// the parse exception.
							the_date = update_delay.Trim();

							//	No update

							if (the_date == string.Empty)
							{
							}

							//	Check if all numbers

							else 
							{
								// An all-digit setting is read as a day count, the same as
								// DayCount=n.
								bool	NotDigits	= false;

								foreach (char C in the_date)	
								{
									if (char.IsDigit(C) == false) 
									{
										NotDigits = true;
										break;
									}
								}

								//	Days to wait until next update

								if (NotDigits == false) 
								{
									the_number = MyConvert.ToInt32(the_date);

									if (the_number != 0) 
									{
										// Example: last update 1 March with "7" gives 8 March at
										// midnight; from that midnight on, the result is Invoke.
										DateTime	Check1	= CheckDue.Date + new TimeSpan(the_number, 0, 0, 0);

										if (Check1 < DateTime.Now) 
										{
											R = UpdateAction.Invoke;
										}
										else 
										{
											DueTicks	= Check1.Ticks;
											DueText		= "Next internet update required within " + (Check1 - DateTime.Today).Days.ToString() + " days";
										}
									}
								}

								//	Check for known commands

								//	Ignore

								else if (string.Compare(the_date, "Ignore", true) != 0)
								{
									//	Disable

									if (string.Compare(the_date, "Disable", true) == 0)
									{
										// Disable sets no due date, so a lapse deadline that has
										// passed still changes the result to Invoke below.
										R = UpdateAction.Disable;
									}

									//	Commands with a number

									else 
									{
										//	Break up command

										int		Split = update_delay.IndexOf("=");

										if (Split == -1)
										{
											throw new Exception("Unknown command");
										}

										// The split index comes from the untrimmed setting, so the
										// name and number are cut from it and then trimmed;
										// "DayOfWeek = 2" is valid.
										the_date = update_delay.Substring(0, Split).Trim();

										try 
										{
											// Any conversion error is replaced by one plain
											// message.
											the_number = MyConvert.ToInt32(update_delay.Substring(Split + 1).Trim());
										}
										catch 
										{
											throw new Exception("Cannot convert number");
										}

										//	Day number

										if (string.Compare(the_date, "DayOfYear", true) == 0) 
										{
											//	Check if day number

											if (the_number < 1 || the_number > 365)
											{
												throw new Exception("Invalid number");
											}

											//	Get the day

											int[]	the_months = {31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31};

											// Uses a non-leap month table, so day 60 is always 1
											// March. Example 45: 45 > 31 leaves day 14 and month
											// 2; 14 ≤ 28 ends the loop, giving 14 February of this
											// year.
											int		the_year	= DateTime.Today.Year;
											int		the_month	= 1;
											int		the_day		= the_number;

											for ( ; the_day > the_months[the_month - 1] ; the_day -= the_months[the_month - 1], the_month++ )
											{
											}

											{
												DateTime	Check1	= new DateTime(the_year, the_month, the_day);

												// Invoke only when the target day has passed this
												// year and the last update came before it. A passed
												// day that was already covered moves to next year.
												if (CheckDue.Date < Check1 && Check1 < DateTime.Now) 
												{
													R = UpdateAction.Invoke;
												}
												else 
												{
													if (Check1 < DateTime.Now) 
													{
														Check1 = Check1.AddYears(1);
													}

													DueTicks	= Check1.Ticks;
													DueText		= "Next internet update required on " + Check1.ToString("D");
												}
											}
										}

										//	Day of the month

										else if (string.Compare(the_date, "DayOfMonth", true) == 0) 
										{
											//	Check if day number

											if (the_number < 1 || the_number > 31)
											{
												throw new Exception("Invalid number");
											}

											//	Get the day

											int		the_year	= DateTime.Today.Year;
											int		the_month	= DateTime.Today.Month;
											// Clamps to the month length, so 31 in April gives 30
											// April.
											int		the_day		= Math.Min(the_number, DateTime.DaysInMonth(the_year, the_month));

											{
												DateTime	Check1	= new DateTime(the_year, the_month, the_day);

												// Same rule as DayOfYear, applied to this month's
												// target day.
												if (CheckDue.Date < Check1 && Check1 < DateTime.Now) 
												{
													R = UpdateAction.Invoke;
												}
												else 
												{
													if (Check1 < DateTime.Now) 
													{
														// Rolls to the next month, wrapping December to
														// January of the next year, and clamps the day
														// again.
														the_month++;

														if (the_month > 12) 
														{
															the_month -= 12;
															the_year++;
														}

														the_day		= Math.Min(the_number, DateTime.DaysInMonth(the_year, the_month));
														Check1		= new DateTime(the_year, the_month, the_day);
													}

													int		the_tally	= (Check1 - DateTime.Today).Days;

													DueTicks	= Check1.Ticks;
													DueText		= "Next internet update required on " + Check1.ToString("D") + " (" + the_tally.ToString() + " days)";
												}
											}
										}

										//	Day of the week

										else if (string.Compare(the_date, "DayOfWeek", true) == 0) 
										{
											//	Check if day number

											if (the_number < 1 || the_number > 7)
											{
												throw new Exception("Invalid number");
											}

											//	Get the day

											DateTime	Check1 = DateTime.Today;
											// Numbers run from 1 = Sunday to 7 = Saturday, because
											// DayOfWeek.Sunday is 0. Example: on a Wednesday (3),
											// 2 gives offset -2, which is this week's Monday.
											Check1 = Check1.AddDays(the_number - 1 - (int) DateTime.Today.DayOfWeek);

											if (CheckDue.Date < Check1 && Check1 < DateTime.Now) 
											{
												R = UpdateAction.Invoke;
											}
											else 
											{
												// The target is a midnight, so today itself already
												// counts as passed and moves a week ahead when it
												// was covered.
												if (Check1 < DateTime.Now) 
												{
													Check1 = Check1.AddDays(7);
												}

												int		Check2	= (Check1 - DateTime.Today).Days;

												DueTicks	= Check1.Ticks;

												// A 7-day gap means the same weekday one week ahead,
												// so the text says "next" instead of "on".
												if (Check2 == 7) 
												{
													DueText	= "Next internet update required next " + Check1.DayOfWeek.ToString() + " (" + Check2.ToString() + " days)";
												}
												else 
												{
													DueText	= "Next internet update required on " + Check1.DayOfWeek.ToString() + " (" + Check2.ToString() + " days)";
												}
											}
										}

										//	Day count since last update

										else if (string.Compare(the_date, "DayCount", true) == 0) 
										{
											//	Check if day number

											if (the_number < 1)
											{
												throw new Exception("Invalid number");
											}

											// Same calculation as the all-digit form, but 0 is
											// rejected instead of ignored.
											DateTime	Check1	= CheckDue.Date + new TimeSpan(the_number, 0, 0, 0);

											if (Check1 < DateTime.Now) 
											{
												R = UpdateAction.Invoke;
											}
											else 
											{
												DueTicks	= Check1.Ticks;
												DueText		= "Next internet update required within " + (Check1 - DateTime.Today).Days.ToString() + " days";
											}
										}

										//	Other

										else 
										{
											throw new Exception("Unknown command");
										}
									}
								}
							}
						}
						catch (Exception E)
						{
							// Every parse or range error comes back with the original setting in
							// the message.
							throw new Exception("Library.AppUpdate.UpdateTest - Cannot parse command \"" + update_delay + "\" {" + E.Message + "}");
						}
					}
				}

				//	Indefinite lapse update

				if (update_lapse > 0) 
				{
					// The lapse takes over when no due date was set or the lapse comes first. The
					// result can only rise to Invoke here, never drop back to Ignore.
					if (DueTicks == 0 || DueTicks > update_lapse) 
					{
						DueTicks	= 0;
						DueText		= string.Empty;

						// The lapse is cut to midnight, so it falls due at the start of its day.
						DateTime		Check1 = new DateTime(update_lapse).Date;

						if (Check1 < DateTime.Now) 
						{
							R = UpdateAction.Invoke;
						}
						else 
						{
							DueTicks	= Check1.Ticks;
							DueText		= "Next internet update required on " + Check1.ToString("D");
						}
					}
				}

				//	Save updated info

				update_due.TheDate = new DateTime(DueTicks);
				update_due.TheText = DueText;
			}

			return R;
		}

		/// <summary>
		/// Returns true only when the dialog ends with Yes, and false otherwise; it never returns
		/// null.
		/// </summary>
		public static bool?
		UpdateAsk
		(
			ns_Windows.Window		owner,
			ns_Xml.XmlElement		lang_element,
			float					grow_rate,
			ProxySetup 				proxy_setup,
			bool				    required
		)

		{
			ns_Forms.Form 			OwnerForm = UIThunk.WindowToForm(owner);

			bool?					R = false;

			if (UpdateAsk(OwnerForm, lang_element, grow_rate, proxy_setup, required) == ns_Forms.DialogResult.Yes) 
			{
				R = true;
			}

			return R;
		}

		/// <summary>
		/// Shows the ask dialog modally; the language element, when given, replaces the dialog's
		/// texts before it appears.
		/// </summary>
		public static ns_Forms.DialogResult
		UpdateAsk
		(
			ns_Forms.Form			owner,
			ns_Xml.XmlElement		lang_element,
			float					grow_rate,
			ProxySetup 				proxy_setup,
			bool				    required
		)

		{
			FormUpdateAsk	Window = new FormUpdateAsk(grow_rate, proxy_setup, required);

			if (lang_element != null) 
			{
				LangManager.PullControl(lang_element, Window);
			}

			return Window.ShowDialog(owner);
		}

		//	Last update time

		public static long
		LastGet
		(
			string		the_gate,
			string		the_build
		)

		{
			// Returns 0 when the key or value is missing, or the value won't convert. It returns
			// -1 for the Unlock marker; negative stored numbers become 0.
			long		R	= 0;

			WorkRegKey	URegKey = new WorkRegKey(WorkRegType.IgnoreUpgrade, WorkRegMode.ReadOnly);

			if (WorkReg.KeyBuild(URegKey, the_gate, the_build) == true)
			{
				if (URegKey.StepIn("Update") == true) 
				{
					object	LastValue	= URegKey.Key.GetValue("UpdateLast", (long) 0);

					if (string.Compare(Unlock, MyConvert.ToString(LastValue), true) == 0) 
					{
						R = -1;
					}
					else 
					{
						try 
						{
							R = MyConvert.ToInt64(LastValue);

							if (R < 0) 
							{
								R = 0;
							}
						}
						catch 
						{
						}
					}
				}

				URegKey.Close();
			}

			return R;
		}

		/// <summary>
		/// Stores the tick count under Update\UpdateLast; a failed write is ignored.
		/// </summary>
		public static void
		LastSet
		(
			string		the_gate,
			string		the_build,
			long		update_last
		)

		{
			WorkRegKey	URegKey = new WorkRegKey(WorkRegType.IgnoreUpgrade, WorkRegMode.WriteOnly);

			if (WorkReg.KeyBuild(URegKey, the_gate, the_build) == true)
			{
				if (URegKey.StepIn("Update") == true) 
				{
					try 
					{
						URegKey.Key.SetValue("UpdateLast", update_last);
					}
					catch 
					{
					}
				}

				URegKey.Close();
			}
		}

		/// <summary>
		/// Moves UpdateLast from the init file to the registry, but never overwrites a registry
		/// value already there. The init-file token is cleared whenever it existed, even if the
		/// registry write failed or was skipped.
		/// </summary>
		public static void
		LastMove
		(
			string		the_gate,
			string		the_build,
			InitFile	init_file
		)

		{
			if (init_file.Exists("UpdateLast") == true)
			{
				long		IFile_UpdateLast = init_file.GetInt64("UpdateLast");

				WorkRegKey	URegKey = new WorkRegKey(WorkRegType.IgnoreUpgrade, WorkRegMode.WriteOnly);

				if (WorkReg.KeyBuild(URegKey, the_gate, the_build) == true)
				{
					if (URegKey.StepIn("Update") == true) 
					{
						try 
						{
							if (URegKey.Key.GetValue("UpdateLast") == null) 
							{
								URegKey.Key.SetValue("UpdateLast", IFile_UpdateLast);
							}
						}
						catch 
						{
						}
					}

					URegKey.Close();
				}

				init_file.TokenClear("UpdateLast");
			}
		}
	}
}

/*
 * Runs one session of the product window and reacts to the user while it is open. DoWindow loads
 * the per-user init file, the state list and the beta settings, then runs the update check for the
 * current mode. It then trims menus and tabs for that mode, sets up storage, loads the product
 * profile and copies the caller's packets into the window's packets before showing the window
 * modally. A null result means setup is still going; any step that sets false skips everything
 * after it except saving the init file. The handlers below read Mode and the fields DoWindow set:
 * Closing validates and saves settings, tab changes run the matching calculation, edits call
 * NoGuide, and the load buttons raise lock_guide while they fill controls.
 */
using System;
using System.Collections;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Library;

namespace ULWindow
{
	public partial class ULWindow : ProdWindow
	{
	#region public procedures

		/// <summary>
		/// Returns false when an update path or a failed product filter ends the session early,
		/// otherwise the ShowDialog result; a true result with DialogAction None comes with the
		/// caller's packets, canvas and graph list rewritten.
		/// </summary>
		public override bool? DoWindow(
			Window the_owner,
			ProdWindowMode the_mode,
			//
			Packet data_product, Packet data_describe, Packet data_person,
			Packet data_in, Packet data_out, Packet data_optprint,
			//
			Library.Canvas my_canvas, ArrayList my_graphs,
			//
			InitFile parent_init, ProxySetup proxy_setup, StateList the_states)
		{
			// Null stands for "keep going": each later stage tests for null, so a false set
			// anywhere skips the rest.
			bool? result = null;

			// Each tag marks a setup stage, so the last tag in the trace shows which step was
			// running when something failed.
			DoTrace.New();
			DoTrace.Tag("~~~START DEBUG TRACE~~~");

			// Mode is stored first because the Loaded, Closing and KeyDown handlers branch on it
			// long after DoWindow has moved on.
			Mode = the_mode;

		// initial workpath, init file
			DoTrace.Tag("DoWindow() - .Init file load");
			Init.Parent = parent_init;
			// The folder path comes from ServiceGate and UpdateBuild. CreateDirectory makes sure
			// it exists before FileLoad here and FileSave at the end, and does nothing when it
			// already exists.
			IPath = WorkPath.FolderBuild(WorkPathType.User, ServiceGate, UpdateBuild);
			IName = "ULWindow.Init";
			System.IO.Directory.CreateDirectory(IPath);
			Init.FileLoad(IPath + IName);
		// local resource
			ResLoad util = new ResLoad();
		// proxy setup
			if (proxy_setup == null)
				p_setup = new ProxySetup();
			else
				p_setup = proxy_setup;
		// state list
			if (the_states == null)
			{
				// A caller's state list is used as given; only a missing one is built here from
				// the embedded StateList.Init.
				s_list = new StateList();
				// A failure to read or apply the embedded resource is swallowed, so the new list
				// keeps only what StateList starts with.
				try
				{
					InitFile sz_init = new InitFile();
					sz_init.FileText(util.LoadString(RName + "|StateList.Init"));
					s_list.Override(sz_init);
				}
				catch { }
				// Default is set after the override attempt, so it is assigned whether or not the
				// resource loaded.
				s_list.Default = DefaultState;
			}
			else
			{
				s_list = the_states;
			}
		// BetaRelease
			BetaRelease.Reset();
			// Reset runs first, so when the file is absent or its markup throws (the exception is
			// swallowed), no imported values remain and the "Upgrade" checks below do not match.
			if (File.Exists(RPath + "BetaRelease.NETRes"))
			{
				try
				{
					BetaRelease.MarkupIn(util.LoadString(RPath + "BetaRelease.NETRes|BetaRelease.xml"), "Packet");
				}
				catch { }
			}

		// mode
			switch (Mode)
			{
				//~~~
				case ProdWindowMode.Normal:
				// Normal and Replace share the update check; they differ only later in which menu
				// items survive.
				case ProdWindowMode.Replace:
				//~~~
					UpdateLast = AppUpdate.LastGet(ServiceGate, UpdateBuild);
					// When StartUp.Run returns true, the stamp is zeroed and AutoTutorial is set,
					// so ULWindow_Loaded plays the tutorial once.
					if (StartUp.Run(the_owner, RPath, Info, Init))
					{
						UpdateLast = 0;
						Init.TokenSet("AutoTutorial", true);
					}
					// A case-insensitive "Upgrade" beta forces -1 even after the StartUp reset, so
					// UpdateTest always sees the beta value.
					if (String.Compare(BetaRelease.GetString("BetaType"), "Upgrade", true) == 0)
					{
						UpdateLast = -1;
					}
					// update setup
					switch (AppUpdate.UpdateTest(UpdateDelay, UpdateLast, UpdateDue))
					{
						// The update menu item and its separator are removed only when UpdateTest
						// gives Disable.
						case UpdateAction.Disable:
							MainFile.Items.Remove(MainFileUpdate);
							MainFile.Items.Remove(MainFileLine2);
							break;
						// Ignore leaves the menu and result untouched, so the window opens
						// normally.
						case UpdateAction.Ignore:
							break;
						case UpdateAction.Invoke:
							// The stamp is zeroed and stored before asking, so a declined or
							// failed update is saved as 0; only a successful DoInternetUpdate
							// stores the current ticks.
							UpdateLast = 0;
							AppUpdate.LastSet(ServiceGate, UpdateBuild, UpdateLast);
							// The && means DoInternetUpdate runs only after UpdateAsk returns
							// true. Either way, result becomes false, so after an Invoke the
							// window is never shown.
							if ((AppUpdate.UpdateAsk(the_owner, GetLangElement(), GetFontScale(), p_setup, true) == true) && DoInternetUpdate(the_owner))
							{
								UpdateLast = DateTime.Now.Ticks;
								AppUpdate.LastSet(ServiceGate, UpdateBuild, UpdateLast);
							}
							// state
							result = false;
							break;
					}
					// mode
					break;
				//~~~
				case ProdWindowMode.Service:
				//~~~
					UpdateLast = -1;
					// In Service mode the host supplies the stamp through
					// DoAction("GetUpdateLast"); with no callback or a non-long answer, UpdateLast
					// stays -1 and no check runs.
					if (DoAction != null)
					{
						Object ask1 = DoAction("GetUpdateLast");
						if (ask1 is long)
						{
							long ask1_long = (long)ask1;
							// Only -1 and 0 are treated as codes. Any other long, including values
							// below -1 such as -5, goes to the else branch as a stamp.
							if ((ask1_long <= 0) && (ask1_long >= -1))
							{
								// -1 turns the check off; 0 runs the same stored-stamp check as
								// Normal mode.
								switch (ask1_long)
								{
									//~~~
									case -1:
									//~~~
										UpdateLast = -1;
										break;
									//~~~
									case 0:
									//~~~
										UpdateLast = AppUpdate.LastGet(ServiceGate, UpdateBuild);
										if (String.Compare(BetaRelease.GetString("BetaType"), "Upgrade", true) == 0)
										{
											UpdateLast = -1;
										}
										// Only Invoke acts here. A Disable needs no menu change
										// because Service mode removes the whole File menu further
										// down.
										if (AppUpdate.UpdateTest(UpdateDelay, UpdateLast, UpdateDue) == UpdateAction.Invoke)
										{
											UpdateLast = 0;
											AppUpdate.LastSet(ServiceGate, UpdateBuild, UpdateLast);
											if ((AppUpdate.UpdateAsk(the_owner, GetLangElement(), GetFontScale(), p_setup, true) == true) && DoInternetUpdate(the_owner))
											{
												UpdateLast = DateTime.Now.Ticks;
												AppUpdate.LastSet(ServiceGate, UpdateBuild, UpdateLast);
												// After a successful update the host is told to
												// exit; result is still set false below.
												DoAction("Exit");
											}
											// state
											result = false;
										}
										break;
								}
							}
							else
							{
								// A stamp from the host is neither reset nor saved here, and the
								// download is left to the host through DoAction("InternetUpdate").
								UpdateLast = ask1_long;
								if (String.Compare(BetaRelease.GetString("BetaType"), "Upgrade", true) == 0)
								{
									UpdateLast = -1;
								}
								if (AppUpdate.UpdateTest(UpdateDelay, UpdateLast, UpdateDue) == UpdateAction.Invoke)
								{
									if (AppUpdate.UpdateAsk(the_owner, GetLangElement(), GetFontScale(), p_setup, true) == true)
									{
										DoAction("InternetUpdate");
									}
									// state
									result = false;
								}
							}
						}
					}
					break;
			}

		// one time state setup
			if (result == null)
			{
			// state list
				DoTrace.Tag("DoWindow() - load state list");
				// TheState takes the list's default before both drop-downs are filled from the
				// same list.
				TheState.Default = s_list.Default;
				s_list.DropFill(DropAgentState);
				s_list.DropFill(DropClientState);
			// limit to "sensible" dates
				DateClientDOB.MinDate = new DateTime(1900, 1, 1);
				DateClientDOB.MaxDate = DateTime.Today;
				DateClientDOB.Value   = DateTime.Today;
			// window setup
				DoTrace.Tag("DoWindow() - window setup");
				// Normal strips the file-management items and keeps Update and Exit, Replace keeps
				// them all, and both hide the Description page and the push panel. Service hides
				// the File menu and the agent and client pages instead.
				switch (Mode)
				{
					//***
					case ProdWindowMode.Normal:
					case ProdWindowMode.Replace:
					//***
						if (Mode == ProdWindowMode.Normal)
						{
							MainFile.Items.Remove(MainFileNew);
							MainFile.Items.Remove(MainFileOpen);
							MainFile.Items.Remove(MainFileSave);
							MainFile.Items.Remove(MainFileSaveAs);
							MainFile.Items.Remove(MainFileLine0);
							MainFile.Items.Remove(MainFileBackup);
							MainFile.Items.Remove(MainFileRestore);
							MainFile.Items.Remove(MainFileLine2);
						}
						TabMain.Items.Remove(PageDescription);
						PanelPush.Visibility = Visibility.Collapsed;
						break;
					//***
					case ProdWindowMode.Service:
					//***
						ShowInTaskbar = false;
						MenuMain.Items.Remove(MainFile);
						TabMain.Items.Remove(PageAgent);
						TabMain.Items.Remove(PageClient);
						break;
				}
			// more window setup
				DoTrace.Tag("DoWindow() - online help, online tutor");
				// Both paths are relative to RPath. Only the tutorial is checked for existence,
				// and its menu entry and separator go when the file is absent.
				OnlineHelp   = "Help" + "\\" + "Help_UL.html";
				OnlineTutor  = "Help" + "\\" + "Tutor_UL.NETPresent";
				if (!File.Exists(RPath + OnlineTutor))
				{
					MainHelp.Items.Remove(MainHelpLine0);
					MainHelp.Items.Remove(MainHelpTutorial);
				}
			// storage setup
				DoTrace.Tag("DoWindow() - storage setup");
				// Each column after Description holds a heading, a tab, then a section/key path
				// into the saved data.
				TheStore.TheGate = ServiceGate;
				TheStore.TheBuild = UpdateBuild;
				TheStore.FileDir = "Storage";
				TheStore.Columns.Add("Description");
				TheStore.Columns.Add("Agent\tPerson/AgentNameReverse");
				TheStore.Columns.Add("Client\tPerson/ClientNameReverse");
				TheStore.Columns.Add("Product\tProduct/ProductName");
				TheStore.Columns.Add("Amount\tIn/TextAmount");
				TheStore.Columns.Add("Premium\tIn/TextPremium");
				StoreAgent.TheGate = ServiceGate;
				StoreAgent.FileDir = "Agent";
				StoreAgent.CanDef = true;
				// The default agent and client names come from Init here and are written back in
				// ULWindow_Closing.
				StoreAgent.DefName = Init.GetString("DefaultAgent");
				StoreClient.TheGate = ServiceGate;
				StoreClient.FileDir = "Client";
				StoreClient.CanDef = true;
				StoreClient.DefName = Init.GetString("DefaultClient");
				// product load
				Cursor = Cursors.Wait;
				DoTrace.Tag("DoWindow() - product load");
				// p_mode picks between the online service profile and the local Product_UL.NETRes
				// resource.
				if (p_mode == ProxyMode.Service)
				{
					// online service profile
					Profile.LoadService(the_owner, p_setup, ServiceURL, ServiceTimeout, ServiceGate, ServiceKey);
				}
				else
				{
					// local resource
					String s = RPath + "Product_UL.NETRes";
					Profile.LoadResource(s);
				}
				// ProductEnable is a tab-separated list for FilterByList, and an empty value means
				// no filter. When the filter fails, a warning shows and false skips the dialog,
				// but the company drop below is still filled.
				if (data_product.TestValue("ProductEnable"))
				{
					string data_filter = data_product.GetString("ProductEnable");
					if (data_filter.Length > 0)
					{
					// have an enable filter
						string[] the_filter = data_filter.Split('\t');
						if (!FilterByList(the_filter))
						{
						// if enable filter fails
							string s1 = ((StringTable)lang_table)["ErrHeading"];
							string s2 = ((StringTable)lang_table)["ErrFilter"];
							MyMessageBox.Show(the_owner, s2, s1, MessageBoxButton.OK, MessageBoxImage.Warning, fontscale: GetFontScale(), lang: GetLangElement());
							result = false;
						}
					}
				}
				// company drop
				DropFillCompany(DropAgentCompany);
				Cursor = null;

			// still hunky dory?
			if (result == null)
			{
			// initial defaults
				DoTrace.Tag("DoWindow() - initial defaults");
				// Each window packet is reset, then imports the caller's packet; the caller's
				// packets are written back only on the OK path below.
				DataProduct.Reset(); DataProduct.Import(data_product);
				DataDescribe.Reset(); DataDescribe.Import(data_describe);
				DataPerson.Reset(); DataPerson.Import(data_person);
				DataIn.Reset(); DataIn.Import(data_in);
				DataOptPrint.Reset(); DataOptPrint.Import(data_optprint);

			// visibility
				switch (Mode)
				{
					//~~~
					case ProdWindowMode.Normal:
					case ProdWindowMode.Replace:
					//~~~
						if (Mode == ProdWindowMode.Replace)
						{
							// Replace mode calls Make on all three stores before StoreNew starts a
							// record.
							TheStore.Make();
							StoreAgent.Make();
							StoreClient.Make();
						}
						StoreNew();
						DoTrace.Tag("DoWindow() - splash on");
						// The splash is modeless. DoEvents keeps messages flowing until its timer
						// stops, and DoWindow waits here meanwhile.
						WindowSplash sp = new WindowSplash(RName, CompanyLogo);
						sp.Owner = the_owner;
						sp.Show();
						while (sp.TheTimer.IsEnabled) WinUtility.DoEvents();
						sp.Close();
						DoTrace.Tag("DoWindow() - splash off");
						break;
					//~~~
					case ProdWindowMode.Service:
					//~~~
						// validation
						TabMain.SelectedItem = PageDescription;
						PushAll();
						NoGuide();
						break;
				}
				// done
				Owner = the_owner;

			// window state
				DoTrace.Tag("DoWindow() - set window state");
				// Restores the placement that ULWindow_Closing saved with WindowSave.
				Init.WindowLoad(this, new WindowSize(WindowSizeMode.Auto, 1.0, WindowSizeMode.Multiply, 0.9));

				// show
				DoTrace.Tag("DoWindow() - show dialog");
				// Blocks until DialogResult is set by OK (true), Exit (false), or the update menu
				// (true with DialogAction Update). ULWindow_Closing can cancel any of these.
				result = ShowDialog();
				// good stuff?
				if (result == true)
				{
					// data_out is only ever exported, from DataOut. The canvas is reset with an
					// empty string before importing, and my_graphs is cleared and refilled from
					// GraphList.
					switch (DialogAction)
					{
						//~~~
						case MyAction.None:
						//~~~
							data_product.Reset(); data_product.Import(DataProduct);
							data_describe.Reset(); data_describe.Import(DataDescribe);
							data_person.Reset(); data_person.Import(DataPerson);
							data_in.Reset(); data_in.Import(DataIn);
							data_out.Reset(); data_out.Import(DataOut);
							data_optprint.Reset(); data_optprint.Import(DataOptPrint);
							my_canvas.Reset(String.Empty); my_canvas.Import(TheCanvas);
							my_graphs.Clear(); foreach (Graph calc_gs in GraphList) my_graphs.Add(calc_gs);
							break;
						//~~~
						case MyAction.Update:
						//~~~
							if (DoInternetUpdate(the_owner))
							{
								UpdateLast = DateTime.Now.Ticks;
								AppUpdate.LastSet(ServiceGate, UpdateBuild, UpdateLast);
							}
							// state
							result = false;
							break;
					}
				}
			}
			}
			// This is reached on every path that does not throw, including the early false ones,
			// so settings changed in Closing or during setup are kept.
			DoTrace.Tag("DoWindow() - .Init file save");
			Init.FileSave(IPath + IName);
			DoTrace.Tag("~~~END DEBUG TRACE~~~");
			return result;
		}
		
	#endregion

	#region window events

		private void ULWindow_Loaded(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("ULWindow_Loaded() - update due soon?");
			// A due date with zero ticks means none is set. Otherwise, a date no more than seven
			// days away opens About by raising Click on MainHelpAbout. A past date gives negative
			// days, which also passes; for example, three days ahead gives 3 <= 7.
			if (UpdateDue.TheDate.Ticks > 0)
			{
				if ((UpdateDue.TheDate - DateTime.Today).Days <= 7)
				{
					DoTrace.Tag("ULWindow_Loaded() - invoke MainHelpAbout");
					RoutedEventArgs ev = new RoutedEventArgs(MenuItem.ClickEvent);
					MainHelpAbout.RaiseEvent(ev);
				}
			}
			// A first run (StartUp) asked for the tutorial; it plays once.
			if (Init.GetBoolean("AutoTutorial"))
			{
				// The flag is cleared before the tutorial starts, so a later load does not replay
				// it.
				Init.TokenSet("AutoTutorial", false);
				ShowTutorial();
			}
			// done
			DoTrace.Out();
		}	
		
		private void ULWindow_Closing(object sender, CancelEventArgs e)
		{
			// Replace cancels when StoreResolve fails. Service cancels only an OK close whose
			// DoOutput fails, so a false close never validates. Normal always closes.
			switch (Mode)
			{
				//~~~
				case ProdWindowMode.Replace:
				//~~~
					if (!StoreResolve()) e.Cancel = true;
					break;
				//~~~
				case ProdWindowMode.Service:
				//~~~
					if ((DialogResult == true) && (!DoOutput())) e.Cancel = true;
					break;
			}
			// Window placement and default names are saved only when the close goes ahead.
			if (!e.Cancel)
			{
				Init.WindowSave(this);
				Init.TokenSet("DefaultAgent", StoreAgent.DefName);
				Init.TokenSet("DefaultClient", StoreClient.DefName);
				// CustomMode is written only when one of the two radios is checked; otherwise the
				// stored value stays.
				if (RadioCustomMature.IsChecked == true)
					Init.TokenSet("CustomMode", 1);
				if (RadioCustomEndow.IsChecked == true)
					Init.TokenSet("CustomMode", 2);
			}
		}
		
		private void ULWindow_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				//~~~
				case Key.F1:
				//~~~
				// bell and whistle
					if (Keyboard.Modifiers == ModifierKeys.Control)
					{
						switch (Mode)
						{
							//~~~
							case ProdWindowMode.Normal:
							case ProdWindowMode.Replace:
							//~~~
								TabMain.SelectedItem = PageClient;
								break;
							//~~~
							case ProdWindowMode.Service:
							//~~~
								TabMain.SelectedItem = PageDescription;
								break;
						}
						// Locking needs no password, but unlocking needs WindowUnlock with
						// UnlockPass to return true. The company drop is refilled after each
						// change to HomeOffice.
						if (HomeOffice)
						{
							HomeOffice = false;
							string s1 = ((StringTable)lang_table)["HomeHeading"];
							string s2 = ((StringTable)lang_table)["HomeLocked"];
							MyMessageBox.Show(this, s2, s1, MessageBoxButton.OK, MessageBoxImage.Information, fontscale: GetFontScale(), lang: GetLangElement());
							DropFillCompany(DropAgentCompany);
						}
						else
						{
							WindowUnlock wu = new WindowUnlock(GetFontScale(), UnlockPass);
							wu.Owner = this;
							if (wu.ShowDialog() == true)
							{
								HomeOffice = true;
								string s1 = ((StringTable)lang_table)["HomeHeading"];
								string s2 = ((StringTable)lang_table)["HomeUnlocked"];
								MyMessageBox.Show(this, s2, s1, MessageBoxButton.OK, MessageBoxImage.Information, fontscale: GetFontScale(), lang: GetLangElement());
								DropFillCompany(DropAgentCompany);
							}
						}
						// mark
						e.Handled = true;
					}
					break;
				//~~~
				case Key.F2:
				//~~~
				// change debug mode
					if (Keyboard.Modifiers == ModifierKeys.Control)
					{
						// Ctrl+F2 flips DoDebug and shows its new state.
						DoDebug = !DoDebug;
						string s1 = ((StringTable)lang_table)["DebugHeading"];
						string s2 = string.Empty;
						if (DoDebug)
							s2 = ((StringTable)lang_table)["DebugOn"];
						else
							s2 = ((StringTable)lang_table)["DebugOff"];
						MyMessageBox.Show(this, s2, s1, MessageBoxButton.OK, MessageBoxImage.Information, fontscale: GetFontScale(), lang: GetLangElement());
						// mark
						e.Handled = true;
					}
					break;
			}
		}
		
	#endregion

	#region main file events
	
		private void MainFileNew_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("MainFileNew_Click()");
			// The new record is started only when StoreResolve returns true; otherwise the current
			// record stays.
			if (StoreResolve())
			{
				StoreReset();
				StoreNew();
				}
			// done
			DoTrace.Out();
		}
		
		private void MainFileOpen_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("MainFileOpen_Click()");
			// The chosen record loads only once StoreResolve has settled the current one.
			if (StoreResolve()) StoreLoad();
			// done
			DoTrace.Out();
		}
		
		private void MainFileSave_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("MainFileSave_Click()");
			// DoValue must succeed before anything is written, so invalid input is never saved.
			if (DoValue()) StoreSave();
			// done
			DoTrace.Out();
		}
		
		private void MainFileSaveAs_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("MainFileSaveAs_Click()");
			if (DoValue()) StoreSaveAs();
			// done
			DoTrace.Out();
		}
		
		private void MainFileBackup_Click(object sender, RoutedEventArgs e)
		{
			// Backup and restore are left entirely to TheStore, with the window's language and
			// font scale.
			TheStore.Backup(this, Init, GetLangElement(), GetFontScale());
		}
		
		private void MainFileRestore_Click(object sender, RoutedEventArgs e)
		{
			TheStore.Restore(this, Init, GetLangElement(), GetFontScale());
		}

		private void MainFileUpdate_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("MainFileUpdate_Click()");
			// An "Upgrade" beta refuses the menu update with a message.
			if (String.Compare(BetaRelease.GetString("BetaType"), "Upgrade", true) == 0)
			{
				string s1 = ((StringTable)lang_table)["MessHeading"];
				string s2 = ((StringTable)lang_table)["MessBeta"];
				MyMessageBox.Show(this, s2, s1, MessageBoxButton.OK, MessageBoxImage.Information, fontscale: GetFontScale(), lang: GetLangElement());
			}
			else if (AppUpdate.UpdateAsk(this, GetLangElement(), GetFontScale(), p_setup, false) == true) 
			{
				// DialogAction Update with a true result closes the window, and DoWindow runs the
				// download after ShowDialog returns.
				DialogAction = MyAction.Update;
				DialogResult = true;
			}
			// done
			DoTrace.Out();
		}

		private void MainFileExit_Click(object sender, RoutedEventArgs e)
		{
			// In Replace mode, ULWindow_Closing still runs StoreResolve and may cancel this close.
			DialogResult = false;
		}

	#endregion

	#region main help events

		private void MainHelpContents_Click(object sender, RoutedEventArgs e)
		{
			ShowHelpFile("");
		}

		private void MainHelpTutorial_Click(object sender, RoutedEventArgs e)
		{
			ShowTutorial();
		}

		private void MainHelpAbout_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("MainHelpAbout_Click()");
			// About shows UpdateDue's text, which ties it to the due-date check in
			// ULWindow_Loaded.
			WindowAbout dlg = new WindowAbout(DoTrace, RName, CompanyLogo, UpdateDue.TheText, CompanyLink);
			dlg.Owner = this;
			dlg.ShowDialog();
			// done
			DoTrace.Out();
		}

	#endregion

	#region main tab events

		private void TabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			DoTrace.In();
			// event
			DoTrace.Tag("TabMain_SelectionChanged() - " +
						(TabMain.SelectedItem is TabItem ? ((TabItem)TabMain.SelectedItem).Name : "Nothing"));
			// The visibility test skips selection changes during setup, such as the Service mode
			// jump to PageDescription, so no calculation runs before the window is shown.
			if (IsVisible)
			{
				if (TabMain.SelectedItem is TabItem)
				{
					// Pages are matched by their XAML Name, so renaming a tab silently stops its
					// calculation.
					switch (((TabItem)TabMain.SelectedItem).Name)
					{
						//~~~
						case "PageProduct":
						//~~~
							DoCompany();
							break;
						//~~~
						case "PageRider":
						//~~~
							DoProduct();
							break;
						//~~~
						case "PageOption":
						//~~~
							DoGuide();
							break;
						//~~~
						case "PageSummary":
						//~~~
							DoSummary();
							break;
						//~~~
						case "PageGraph":
						//~~~
							DoGraphShow();
							break;
						//~~~
						case "PagePreview":
						//~~~
							DoPreview();
							break;
						//~~~
						case "PagePresent":
						//~~~
							DoValue();
							break;
					}
				}
			}
			// done
			DoTrace.Out();
		}

	#endregion

	#region push events

		private void PushOK_Click(object sender, RoutedEventArgs e)
		{
			// True only asks to close; ULWindow_Closing can still cancel it in Service or Replace
			// mode.
			DialogResult = true;
		}

	#endregion

	#region agent events

		private void TextAgentNameFirst_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Each agent field edit calls NoGuide.
			NoGuide();
		}

		private void TextAgentNameMiddle_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextAgentNameLast_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextAgentAgency_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextAgentAddress_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextAgentCity_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void DropAgentState_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextAgentZip_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextAgentPhone_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextAgentEMail_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void DropAgentCompany_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			NoGuide();
			// EventNewCompany fires only when the key really changes, so a refilled drop that
			// reselects the same company does not reprocess it.
			string agentkey = MyConvert.ToString(DropPull(DropAgentCompany));
			if (CompanyKey != agentkey)
			{
				CompanyKey = agentkey;
				EventNewCompany();
			}
		}

		private void TextAgentNumber_LostFocus(object sender, RoutedEventArgs e)
		{
			// The agent number uses LostFocus rather than TextChanged, so NoGuide runs once per
			// edit, not per keystroke.
			NoGuide();
		}

		private void TextAgentLicense_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void PushAgentLoad_Click(object sender, RoutedEventArgs e)
		{		
			DoTrace.In();
			// code
			DoTrace.Tag("PushAgentLoad_Click()");
			string file_title = StoreAgent.Select(this, Init, GetLangElement(), GetFontScale());
			// Select returns an empty title when nothing is chosen, and then nothing changes.
			if (file_title.Length > 0)
			{
				ArrayList pk_array = StoreAgent.Load(this, Init, GetLangElement(), GetFontScale(), file_title);
				NoGuide();
				// lock_guide is raised while the stored agent is shown and lowered after, so the
				// pair must stay balanced.
				lock_guide++;
				for (int i = 0, j = pk_array.Count; i < j; i++)
				{
					if (pk_array[i] is Packet)
					{
						Packet pk_store = (Packet)pk_array[i];
						if (pk_store.Tag is string)
						{
							// The tag is trimmed and uppercased, so " agent " matches; packets
							// with other tags are skipped.
							if (((string)pk_store.Tag).Trim().ToUpper() == "AGENT")
							{
								ShowAgent(pk_store);
							}
						}
					}
				}
				lock_guide--;
			}
			// done
			DoTrace.Out();
		}

		private void PushAgentSave_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("PushAgentSave_Click()");
			Packet pk_store = new Packet(); pk_store.Tag = "Agent";
			ReadAgent(false, pk_store);
			// The file name is the filtered, trimmed reversed name. An empty result gets a
			// validation message and nothing is saved.
			string file_title = FileStore.Filter(pk_store.GetString("AgentNameReverse")).Trim();
			if (file_title.Length > 0)
			{
				ArrayList pk_array = new ArrayList(); pk_array.Add(pk_store);
				StoreAgent.Save(this, Init, GetLangElement(), GetFontScale(), file_title, pk_array);
			}
			else
			{
				string s1 = ((StringTable)lang_table)["ValidHeading"];
				string s2 = ((StringTable)lang_table)["ValidAgentName"];
				MyMessageBox.Show(this, s2, s1, MessageBoxButton.OK, MessageBoxImage.Information, fontscale: 1f, lang: GetLangElement());
			}
			// done
			DoTrace.Out();
		}
		
		private void PushAgentSaveDef_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("PushAgentSaveDef_Click()");
			Packet pk_store = new Packet(); pk_store.Tag = "Agent";
			ReadAgent(false, pk_store);
			string file_title = FileStore.Filter(pk_store.GetString("AgentNameReverse")).Trim();
			if (file_title.Length > 0)
			{
				ArrayList pk_array = new ArrayList(); pk_array.Add(pk_store);
				StoreAgent.Save(this, Init, GetLangElement(), GetFontScale(), file_title, pk_array);
				// DefName is written into Init on close, so the next session's default agent is
				// this file.
				StoreAgent.DefName = file_title;
			}
			else
			{
				string s1 = ((StringTable)lang_table)["ValidHeading"];
				string s2 = ((StringTable)lang_table)["ValidAgentName"];
				MyMessageBox.Show(this, s2, s1, MessageBoxButton.OK, MessageBoxImage.Information, fontscale: 1f, lang: GetLangElement());
			}
			// done
			DoTrace.Out();
		}

	#endregion

	#region client events

		private void TextClientNameFirst_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextClientNameMiddle_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void TextClientNameLast_TextChanged(object sender, TextChangedEventArgs e)
		{
			NoGuide();
		}

		private void CheckClientDOB_Checked(object sender, RoutedEventArgs e)
		{
			NoGuide();
			// Both states of the checkbox call ResolveClientDOB.
			ResolveClientDOB();
		}

		private void CheckClientDOB_Unchecked(object sender, RoutedEventArgs e)
		{
			NoGuide();
			ResolveClientDOB();
		}
		
		private void TextClientDOB_LostFocus(object sender, RoutedEventArgs e)
		{
			// The typed text is normalized through DateClientDOB. The age field and EventNewAge
			// are updated only when TheAge.Changed reports a new date.
			TextClientDOB.Text = DateClientDOB.Text2Value(TextClientDOB.Text);
			if (TheAge.Changed(DateClientDOB.Value))
			{
				TextClientAge.Text = TextForm.SetInteger(TheAge.AgeLast);
				EventNewAge();
			}
		}

		private void TextClientAge_LostFocus(object sender, RoutedEventArgs e)
		{
			// The age text is rewritten in integer form, then compared; EventNewAge fires only on
			// a real change.
			TextClientAge.Text = TextForm.SetInteger(TextForm.GetInt32(TextClientAge.Text));
			if (TheAge.Changed(TextForm.GetInt32(TextClientAge.Text)))
			{
				EventNewAge();
			}
		}

		private void DropClientState_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A changed state fires EventNewState; unlike the other client fields, this handler
			// does not call NoGuide.
			if (TheState.Changed((StateItem)DropClientState.SelectedItem))
			{
				EventNewState();
			}
		}

		private void RadioClientSexMale_Checked(object sender, RoutedEventArgs e)
		{
			NoGuide();
		}

		private void RadioClientSexFemale_Checked(object sender, RoutedEventArgs e)
		{
			NoGuide();
		}

		private void PushClientLoad_Click(object sender, RoutedEventArgs e)
		{		
			DoTrace.In();
			// code
			DoTrace.Tag("PushClientLoad_Click()");
			string file_title = StoreClient.Select(this, Init, GetLangElement(), GetFontScale());
			if (file_title.Length > 0)
			{
				ArrayList pk_array = StoreClient.Load(this, Init, GetLangElement(), GetFontScale(), file_title);
				NoGuide();
				// As with agents, lock_guide brackets the fill.
				lock_guide++;
				for (int i = 0, j = pk_array.Count; i < j; i++)
				{
					if (pk_array[i] is Packet)
					{
						Packet pk_store = (Packet)pk_array[i];
						if (pk_store.Tag is string)
						{
							if (((string)pk_store.Tag).Trim().ToUpper() == "CLIENT")
							{
								// A stored date of birth is preferred; the age is used only when
								// no date was saved.
								if (pk_store.TestValue("ClientDOB"))
									TheAge.Changed(pk_store.GetDateTime("ClientDOB"));
								else
									TheAge.Changed(pk_store.GetInt32("ClientAge"));
								// TheAge and TheState are updated before ShowProduct and
								// ShowClient, so both display the loaded person's age and state.
								TheState.Changed(TheState.GetStateItem(DropClientState, pk_store.GetString("ClientStateCode")));
								ShowProduct();
								ShowClient(pk_store);
							}
						}
					}
				}
				lock_guide--;
			}
			// done
			DoTrace.Out();
		}

		private void PushClientSave_Click(object sender, RoutedEventArgs e)
		{
			DoTrace.In();
			// code
			DoTrace.Tag("PushClientSave_Click()");
			Packet pk_store = new Packet(); pk_store.Tag = "Client";
			ReadClient(false, pk_store);
			// As with agents, an empty filtered name gets a validation message and no save.
			string file_title = FileStore.Filter(pk_store.GetString("ClientNameReverse")).Trim();
			if (file_title.Length > 0)
			{
				ArrayList pk_array = new ArrayList(); pk_array.Add(pk_store);
				StoreClient.Save(this, Init, GetLangElement(), GetFontScale(), file_title, pk_array);
			}
			else
			{
				string s1 = ((StringTable)lang_table)["ValidHeading"];
				string s2 = ((StringTable)lang_table)["ValidClientName"];
				MyMessageBox.Show(this, s2, s1, MessageBoxButton.OK, MessageBoxImage.Information, fontscale: 1f, lang: GetLangElement());
			}
			// done
			DoTrace.Out();
		}

	#endregion
	}
}

/*
 * Handles the output side of a WPF window for this product, plus the routines that move quote data
 * between stored Packet lists, in-memory Data* packets and the form's controls. Graph and print
 * option events call NoGraphMake or NoOutput first, and redraw only when their grid is visible.
 * Print and export refuse to run while TheCanvas has no pages. A quote, whether new or loaded,
 * passes through StoreReset, then StoreArrayIn, which imports the tagged packets and calls PushAll
 * to fill the controls. Saving sends StoreArrayOut's packets to TheStore. The Pull and Read
 * methods copy control values back into packets and throw Library.Validation on out-of-range input
 * unless mute is true.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Library;

namespace ULWindow
{
	/// <summary>
	/// UL Product Development Tool
	/// </summary>
	public partial class ULWindow : Library.ProdWindow
	{
		//****************************************************************
		// Output Graphs
		//****************************************************************

		private void RadioGraphTotalPaid_Checked(object sender,RoutedEventArgs e)
		{
			// Both graph radios follow the same pattern: NoGraphMake runs on every change, but
			// DoGraphShow runs only while GridGraph is visible, so clicks on a hidden graph tab
			// cause no redraw.
			NoGraphMake();
			if (GridGraph.IsVisible == true)
			{
				DoGraphShow();
			}
		}

		private void RadioGraphTotalIncome_Checked(object sender,RoutedEventArgs e)
		{
			NoGraphMake();
			if (GridGraph.IsVisible == true)
			{
				DoGraphShow();
			}
		}

		private void PictureGraph_Click(
			System.Object sender,
			EventArgs e)
		{
			// The viewer opens only when a graph image exists. Clicking an empty picture does
			// nothing.
			if (PictureGraph.Image != null)
			{
				XmlElement element = GetLangElement();
				FormGraphView form = new FormGraphView();
				if (element != null)
				{
					// Localized text is pushed into the dialog only when the language document has
					// a root element; otherwise the form keeps its built-in text.
					LangManager.PullControl(element,form);
				}
				// Chains the dialog's Init settings to this window's Init, and hands it the same
				// TheGraph object it will edit.
				form.Init.Parent = Init;
				form.TheGraph = TheGraph;
				if (form.ShowDialog
					(UIThunk.WindowToForm(this)) ==
					System.Windows.Forms.DialogResult.OK)
				{
					// On OK the graph is redrawn and its layout is saved under "Layout" plus the
					// selected graph radio's tag, e.g. a tag of "Paid" gives the key "LayoutPaid".
					// NoOutput then runs.
					GraphDisplay();
					String tag2 = RadioNameTagGet(ControlGraph());
					Init.TokenSet("Layout" + tag2,TheGraph.Layout);
					NoOutput();
				}
			}
			return;
		}

		private void PictureGraph_SizeChanged(
			System.Object sender,
			EventArgs e)
		{
			// Resizes before ValidGraphShow is set are ignored, so no graph is drawn before one
			// has been shown.
			if (ValidGraphShow == true)
			{
				GraphDisplay();
			}
		}

		#region Output

		//****************************************************************
		// Output - General Print
		//****************************************************************

		private void CheckPrintCover_Checked
			(System.Object sender,RoutedEventArgs e)
		{
			// Cover, ledger and graph print checkboxes all route both Checked and Unchecked
			// through NoOutput, and rebuild the preview only when GridPreview is visible.
			NoOutput();
			if (GridPreview.IsVisible == true)
			{
				DoPreview();
			}
		}

		private void CheckPrintCover_Unchecked
			(System.Object sender,RoutedEventArgs e)
		{
			NoOutput();
			if (GridPreview.IsVisible == true)
			{
				DoPreview();
			}
		}

		//****************************************************************
		// Output - Ledger Print
		//****************************************************************

		private void CheckPrintLedger_Checked
			(System.Object sender,RoutedEventArgs e)
		{
			NoOutput();
			if (GridPreview.IsVisible == true)
			{
				DoPreview();
			}
		}

		private void CheckPrintLedger_Unchecked
			(System.Object sender,RoutedEventArgs e)
		{
			NoOutput();
			if (GridPreview.IsVisible == true)
			{
				DoPreview();
			}
		}

		//****************************************************************
		// Output - Graph Print
		//****************************************************************

		private void CheckPrintGraph_Checked
			(System.Object sender,RoutedEventArgs e)
		{
			NoOutput();
			if (GridPreview.IsVisible == true)
			{
				DoPreview();
			}
		}

		private void CheckPrintGraph_Unchecked
			(System.Object sender,RoutedEventArgs e)
		{
			NoOutput();
			if (GridPreview.IsVisible == true)
			{
				DoPreview();
			}
		}

		#endregion
		#region Printer and Export

		//****************************************************************
		// Printer and Export
		//****************************************************************

		private void PushPrint_Click(System.Object sender,RoutedEventArgs e)
		{
			DoTrace.In();
			DoTrace.Tag("PushPrint_Click()");
			String head;
			String data;
			// With zero pages there is nothing to print, so the ErrOutput message is shown and no
			// printer dialog opens.
			if (TheCanvas.PageTotal == 0)
			{
				head = ((StringTable)lang_table)["ErrHeading"];
				data = ((StringTable)lang_table)["ErrOutput"];
				MyMessageBox.Show(this,data,head,
					MessageBoxButton.OK,
					MessageBoxImage.Exclamation,
					GetFontScale(),GetLangElement());
			}
			else
			{
				XmlElement element = GetLangElement();
				FormPrinter form = new FormPrinter(GetFontScale());
				if (element != null)
				{
					LangManager.PullControl(element,form);
				}
				form.Init.Parent = Init;
				// CanOpen is evaluated first; when it returns false, the && short-circuits and the
				// dialog is never shown.
				if (form.CanOpen(UIThunk.WindowToForm(this)) &&
					form.ShowDialog(UIThunk.WindowToForm(this))
					== System.Windows.Forms.DialogResult.OK)
				{
					Cursor = Cursors.Wait;
					try
					{
						// Printing uses a fresh Canvas bound to the chosen printer and imports
						// TheCanvas's pages, so the on-screen canvas is not reset by printing.
						Library.Canvas can = new Library.Canvas();
						can.Reset(form.Printer);
						// A true Status() is treated as failure: the thrown exception lands in the
						// catch below and shows ErrPrint.
						if (can.Status())
						{
							throw new Exception("Status Error");
						}
						can.Import(TheCanvas);
						can.Print(((StringTable)lang_table)["OutputTitle"],
							this,GetLangElement());
						// This Reset call is skipped when Print throws, because control jumps
						// straight to the catch.
						can.Reset();
					}
					catch
					{
						head = ((StringTable)lang_table)["ErrHeading"];
						data = ((StringTable)lang_table)["ErrPrint"];
						MyMessageBox.Show(
							this,data,head,
							MessageBoxButton.OK,
							MessageBoxImage.Exclamation,
							GetFontScale(),GetLangElement());
					}
					// Runs after both success and failure, since the catch swallows every
					// exception.
					Cursor = null;
				}
			}
			DoTrace.Out();
			return;
		}

		private void PushExport_Click(System.Object sender,RoutedEventArgs e)
		{
			#region Export
			DoTrace.In();
			DoTrace.Tag("PushExport_Click()");
			String head;
			String data;
			if (TheCanvas.PageTotal == 0)
			{
				head = ((StringTable)lang_table)["ErrHeading"];
				data = ((StringTable)lang_table)["ErrOutput"];
				MyMessageBox.Show(this,data,head,
					MessageBoxButton.OK,
					MessageBoxImage.Exclamation,
					GetFontScale(),GetLangElement());
			}
			else
			{
				System.Windows.Forms.SaveFileDialog send =
					new System.Windows.Forms.SaveFileDialog();
				send.Filter = "Adobe PDF Files (*.PDF)|*.PDF";
				// The file name is prefilled from the "ExportPDF" setting and written back before
				// exporting, so the chosen name is remembered even if the export then fails.
				send.FileName = Init.GetString("ExportPDF");
				send.RestoreDirectory = true;
				if (send.ShowDialog(UIThunk.WindowToForm(this)) ==
					System.Windows.Forms.DialogResult.OK)
				{
					Init.TokenSet("ExportPDF",send.FileName);
					Cursor = Cursors.Wait;
					try
					{
						TheCanvas.ExportToPDF(send.FileName);
					}
					catch
					{
						head = ((StringTable)lang_table)["ErrHeading"];
						data = ((StringTable)lang_table)["ErrExport"];
						MyMessageBox.Show(
							this,data,head,
							MessageBoxButton.OK,
							MessageBoxImage.Exclamation,
							GetFontScale(),GetLangElement());
					}
					Cursor = null;
				}
			}
			DoTrace.Out();
			#endregion
			return;
		}

		#endregion
		#region Preview

		//****************************************************************
		// PreviewOutput
		//****************************************************************

		private void PreviewOutput_SizeChanged(
			System.Object sender,EventArgs e)
		{
			if (ValidPreview == true)
			{
				Decimal res;
				Int32 rez;

				// Page width divided by 1440, e.g. 12240 gives 8.5, is passed to PixelPerInch to
				// get the draw resolution for the current preview size.
				res = (Decimal)TheCanvas.PageMaxWidth / 1440;
				rez = PreviewOutput.PixelPerInch(res);
				// Pages are redrawn only when the resolution actually changed. PreviewOutput slots
				// are 0-based while Draw takes 1-based page numbers, hence p + 1.
				if (TheCanvas.DrawResolution != rez)
				{
					TheCanvas.DrawResolution = rez;
					Cursor = Cursors.Wait;
					Int32 maxp = TheCanvas.PageTotal;
					for (int p = 0;p < maxp;p++)
					{
						PreviewOutput[p] = TheCanvas.Draw(p + 1);
					}
					Cursor = null;
				}
			}
			return;
		}

		private void PreviewOutput_HotSpot(System.Object tag)
		{
			// Hotspots whose tag is not a CanvasSigTag are ignored.
			if (tag is CanvasSigTag)
			{
				CanvasSigTag sig = (CanvasSigTag)tag;
				CanvasSigCap cap = TheCanvas.GetSigCap(sig.name);
				Boolean ok = false;
				// Certify tags never change a signature: ok stays false and nothing is redrawn.
				if (sig.certify == false)
				{
					// An existing signature can only be removed, after a Yes/No question. An empty
					// one opens the signature pad, set up from the tag's ratio, baseline and pen
					// color.
					if (cap.signed == true)
					{
						String head = ((StringTable)lang_table)["AskHeading"];
						String data = ((StringTable)lang_table)["AskRemoveSig"];
						MessageBoxResult reply = MyMessageBox.Show(this,data,head,
							MessageBoxButton.YesNo,
							MessageBoxImage.Question,1.0f,GetLangElement());
						if (reply == MessageBoxResult.Yes)
						{
							cap.signed = false;
							cap.bitmap = null;
							ok = true;
						}
					}
					else
					{
						XmlElement element = GetLangElement();
						FormSignature form = new FormSignature();
						if (element != null)
						{
							LangManager.PullControl(element,form);
						}
						form.Init.Parent = Init;
						form.Ratio = sig.ratio;
						form.Base = sig.baseline;
						form.CPen = sig.color;
						if (form.CanOpen(UIThunk.WindowToForm(this)) &&
							form.ShowDialog(UIThunk.WindowToForm(this))
							== System.Windows.Forms.DialogResult.OK)
						{
							cap.signed = true;
							cap.bitmap = form.Signature;
							ok = true;
						}
					}
				}
				// Only after a change: the capture is stored back, only the affected page is
				// redrawn (sig.page is 1-based, so slot sig.page - 1), the preview packet is
				// pulled unmuted, and the quote is marked dirty.
				if (ok == true)
				{
					TheCanvas.SetSigCap(
						sig.name,cap);
					PreviewOutput[sig.page - 1] = 
						TheCanvas.Draw(sig.page);
					PullDataPreview(false);
					QuoteDirty = true;
				}
			}
			return;
		}

		private void PushPresent_Click(System.Object sender,RoutedEventArgs e)
		{
			DoTrace.In();
			DoTrace.Tag("PushPresent_Click()");
			// An empty tag means no presentation is selected, so nothing is invoked.
			String name = RadioNameTagGet(ControlPresent());
			if (name.Length > 0)
			{
				PresentInvoke(name);
			}
			DoTrace.Out();
			return;
		}

		#endregion
		#region Routines

		void ShowHelpFile(String anchor)
		{
			// Help opens only when the file exists under RPath. A non-empty anchor is appended
			// after '#', e.g. anchor "Rates" gives path + "#Rates", and the result is launched
			// with IExplore.exe.
			if (File.Exists(RPath + OnlineHelp))
			{
				String a = RPath + OnlineHelp;
				if (anchor.Length > 0)
				{
					a = a + "#" + anchor;
				}
				Process.Start("IExplore.exe",a);
			}
			return;
		}

		void ShowTutorial()
		{
			XmlElement element = GetLangElement();
			// The tutorial form is built and shown only when the tutorial file exists under RPath;
			// otherwise the call does nothing.
			if (File.Exists(RPath + OnlineTutor))
			{
				FormShow form = new FormShow();
				if (element != null)
				{
					LangManager.PullControl(element,form);
				}
				form.RPath = RPath;
				form.Init.Parent = Init;
				form.TheShow.FileIn(RPath + OnlineTutor);
				form.DoShow();
			}
			return;
		}

		Single GetFontScale()
		{
			// The font scale is fixed at 1.0, and every dialog call in this window receives this
			// value.
			return 1.0f;
		}

		XmlElement GetLangElement()
		{
			// Returns the language document's root element. Callers null-check it before
			// PullControl, because an empty document has no root.
			XmlElement element = lang_document.DocumentElement;
			return element;
		}

		#region StoreRoutines

		//****************************************************************
		// StoreRoutines
		//****************************************************************

		Boolean StoreResolve()
		{
			// The result tells the caller whether to proceed. A clean quote gives true. Cancel
			// gives false. No gives true without saving. Yes gives false when DoValue fails;
			// otherwise it gives StoreSave's result, so a declined name prompt also gives false.
			Boolean ok = true;
			if (QuoteDirty == true)
			{
				String head = ((StringTable)lang_table)["AskHeading"];
				String data = ((StringTable)lang_table)["AskSave"];
				MessageBoxResult reply = MyMessageBox.Show(
					this,data,head,
					MessageBoxButton.YesNoCancel,
					MessageBoxImage.Question,GetFontScale(),GetLangElement());
				if (reply != MessageBoxResult.Cancel)
				{
					if (reply == MessageBoxResult.Yes)
					{
						if (DoValue() == true)
						{
							ok = StoreSave();
						}
						else
						{
							ok = false;
						}
					}
				}
				else
				{
					ok = false;
				}
			}
			return ok;
		}

		void StoreReset()
		{
			DoTrace.In();
			DoTrace.Tag("StoreReset()");
			// All eight packets are reset. StoreArrayIn has no case for DataDescribe or
			// DataOptGraph and StoreArrayOut omits them, so after a load those two stay in their
			// reset state.
			DataProduct.Reset();
			DataDescribe.Reset();
			DataPerson.Reset();
			DataIn.Reset();
			DataOut.Reset();
			DataOptPrint.Reset();
			DataOptGraph.Reset();
			DataPreview.Reset();
			DoTrace.Out();
			return;
		}

		void StoreNew()
		{
			DoTrace.In();
			DoTrace.Tag("StoreNew() - setup defaults");
			// Builds a default quote as a list of Person, In and OptPrint packets and feeds it
			// through the same StoreArrayIn path as a loaded file. The empty StoreName makes the
			// first save prompt for a name.
			StoreName = String.Empty;
			Int32 i;
			ArrayList list = new ArrayList();
			Packet agent = new Packet();
			agent.Tag = "Person";
			agent["AgentStateCode"] = s_list.Default;
			agent["ClientSex"] = 0;
			agent["ClientAge"] = 35;
			agent["ClientStateCode"] = s_list.Default;
			list.Add(agent);
			Packet solve = new Packet();
			solve.Tag = "In";
			// Fills indices 0 through 119, 120 entries in all, with a face amount of 100000 and
			// level option 1.
			for (i = 0;i < 120;i++)
			{
				solve["DBA",i] = 100000; // option face
				solve["DBO",i] = 1; // level
			}
			list.Add(solve);
			solve["ModePrem"] = 3;
			solve["Class"] = 1;
			Packet useroptprint = new Packet();
			useroptprint.Tag = "OptPrint";
			useroptprint["PageCover"] = 1;
			useroptprint["PageLedger"] = 1;
			list.Add(useroptprint);
			// A named default agent file is merged in. Only packets whose tag, trimmed and
			// upper-cased, equals "AGENT" are imported. Any load failure is swallowed and the
			// built-in defaults remain.
			if (StoreAgent.DefName.Length > 0)
			{
				DoTrace.Tag("StoreNew() - load default agent");
				try
				{
					ArrayList temp = FileStore.Load(
						StoreAgent.PathToStore,StoreAgent.DefName);
					foreach (Packet p in temp)
					{
						if (p.Tag is String)
						{
							if ((((String)p.Tag).Trim()).ToUpper() == "AGENT")
							{
								agent.Import(p,true);
							}
						}
					}
				}
				catch {}
			}
			if (StoreClient.DefName.Length > 0)
			{
				DoTrace.Tag("StoreNew() - load default client");
				try
				{
					ArrayList temp = FileStore.Load(StoreClient.PathToStore,
						StoreClient.DefName);
					foreach (Packet p in temp)
					{
						if (p.Tag is String)
						{
							if ((((String)p.Tag).Trim()).ToUpper() == "CLIENT")
							{
								// Client packets are merged into the same "Person" packet as the
								// agent, since that one packet carries both Agent* and Client*
								// fields.
								agent.Import(p,true);
							}
						}
					}
				}
				catch {}
			}
			// Reset comes first, so packets the list does not carry, such as Product and Out here,
			// start from their reset state rather than the previous quote's values.
			StoreReset();
			StoreArrayIn(list);
			DoTrace.Out();
			return;
		}

		void StoreLoad()
		{
			DoTrace.In();
			DoTrace.Tag("StoreLoad() - select");
			String name = TheStore.Select(
				this,Init,GetLangElement(),GetFontScale());
			// An empty name means the selection was cancelled. Nothing is reset, and StoreName and
			// the current data are kept.
			if (name.Length > 0)
			{
				StoreReset();
				DoTrace.Tag("StoreLoad() - load file \"" + name + "\"");
				ArrayList list = TheStore.Load(
					this,Init,GetLangElement(),GetFontScale(),name);
				StoreArrayIn(list);
				// StoreName is set only after the import; StoreArrayIn has already cleared
				// QuoteDirty.
				StoreName = name;
			}
			DoTrace.Out();
			return;
		}

		Boolean StoreSave()
		{
			Boolean ok = false;
			DoTrace.In();
			DoTrace.Tag("StoreSave()");
			Boolean test = false;
			// An existing name saves in place without asking. Otherwise the user is prompted; an
			// empty answer returns false and leaves QuoteDirty unchanged.
			if (StoreName.Length > 0)
			{
				test = true;
			}
			else
			{
				String name = TheStore.NameTag(
					this,Init,GetLangElement(),GetFontScale());
				if (name.Length > 0)
				{
					StoreName = name;
					test = true;
				}
			}
			if (test == true)
			{
				DoTrace.Tag("StoreSave() - save file \"" + StoreName + "\"");
				TheStore.Save(this,Init,GetLangElement(),GetFontScale(),
					StoreName,StoreArrayOut());
				// QuoteDirty is cleared only once Save returns; if Save throws, the flag stays
				// set.
				QuoteDirty = false;
				ok = true;
			}
			DoTrace.Out();
			return ok;
		}

		Boolean StoreSaveAs()
		{
			Boolean ok = false;
			DoTrace.In();
			DoTrace.Tag("StoreSaveAs()");
			// Always prompts for a name, even when the quote already has one, and then adopts the
			// new name as StoreName.
			String name = TheStore.NameTag(
				this,Init,GetLangElement(),GetFontScale());
			if (name.Length > 0)
			{
				StoreName = name;
				DoTrace.Tag("StoreSaveAs() - save file \"" + StoreName + "\"");
				TheStore.Save(this,Init,GetLangElement(),GetFontScale(),
					StoreName,StoreArrayOut());
				QuoteDirty = false;
				ok = true;
			}
			DoTrace.Out();
			return ok;
		}

		void StoreArrayIn(ArrayList data)
		{
			DoTrace.In();
			DoTrace.Tag("StoreArrayIn() - import data");
			Int32 maxl = data.Count;
			for (Int32 l = 0;l < maxl;l++)
			{
				// Non-Packet entries and null tags are skipped. The tag is trimmed and upper-cased
				// before matching, e.g. " person " matches PERSON. Unmatched tags fall to default
				// and are ignored. Unlike StoreNew, this casts the tag to String without first
				// checking its type.
				if (data[l] is Packet)
				{
					Packet p = (Packet)data[l];
					if (p.Tag != null)
					{
						switch (((String)p.Tag).Trim().ToUpper())
						{
							case "PRODUCT":
								DataProduct.Import(p);
								continue;
							case "PERSON":
								DataPerson.Import(p);
								continue;
							case "IN":
								DataIn.Import(p);
								continue;
							case "OUT":
								DataOut.Import(p);
								continue;
							case "OPTPRINT":
								DataOptPrint.Import(p);
								continue;
							case "PREVIEW":
								DataPreview.Import(p);
								continue;
							default:
								continue;
						}
					}
				}
			}
			// When all three agent name parts are empty, the Agent tab opens first so the agent is
			// filled in; otherwise the Client tab opens.
			if (DataPerson.GetString("AgentNameFirst").Length == 0 &&
				DataPerson.GetString("AgentNameMiddle").Length == 0 &&
				DataPerson.GetString("AgentNameLast").Length == 0)
			{
				TabMain.SelectedItem = PageAgent;
			}
			else
			{
				TabMain.SelectedItem = PageClient;
			}
			// QuoteDirty is cleared after the controls are pushed, so a new or loaded quote begins
			// clean.
			PushAll();
			NoGuide();
			QuoteDirty = false;
			DoTrace.Out();
			return;
		}

		ArrayList StoreArrayOut()
		{
			ArrayList list = new ArrayList();
			DoTrace.In();
			DoTrace.Tag("StoreArrayOut()");
			// Saved order is Product, Person, In, Out, OptPrint, Preview. StoreArrayIn matches by
			// tag, so the order does not matter when loading.
			list.Add(DataProduct);
			list.Add(DataPerson);
			list.Add(DataIn);
			list.Add(DataOut);
			list.Add(DataOptPrint);
			list.Add(DataPreview);
			DoTrace.Out();
			return list;
		}

		#endregion
		#region PushPull

		//****************************************************************
		// PushPull
		//****************************************************************

		void PushAll()
		{
			DoTrace.In();
			DoTrace.Tag("PushAll()");
			// lock_guide is raised while controls are filled and lowered at the end. Since it is a
			// counter, nested raises stack rather than overwrite.
			lock_guide++;
			// Age comes from the date of birth when the packet has one, else from the stored
			// ClientAge. This runs before the pushes because ShowClient and the Describe view
			// display TheAge.AgeLast.
			if (DataPerson.TestValue("ClientDOB") == true)
			{
				TheAge.Changed(
					DataPerson.GetDateTime("ClientDOB"));
			}
			else
			{
				TheAge.Changed(
					DataPerson.GetInt32("ClientAge"));
			}
			TheState.Changed(TheState.GetStateItem(
				DropClientState,DataPerson.GetString("ClientStateCode")));
			ShowProduct();
			PushDataDescribe();
			PushDataPerson();
			PushDataProduct();
			PushDataIn();
			PushDataOptPrint();
			PushDataPreview();
			lock_guide--;
			DoTrace.Out();
			return;
		}

		#region Product Describe
		
		//****************************************************************
		// Product Describe
		//****************************************************************

		void PushDataDescribe()
		{
			DoTrace.In();
			DoTrace.Tag("PushDataDescribe()");
			// Only Describe mode has a description box; the other modes leave it untouched.
			if (Mode == ProdWindowMode.Describe)
			{
				TextDescription.Text =
					DataDescribe.GetString("Description");
			}
			DoTrace.Out();
			return;
		}

		void PullDataDescribe(Boolean mute)
		{
			DoTrace.In();
			DoTrace.Tag("PullDataDescribe()");
			if (Mode == ProdWindowMode.Describe)
			{
				DataDescribe.Reset();
				// The packet is reset, so Description, trimmed, is its only entry afterwards.
				DataDescribe["Description"] = TextDescription.Text.Trim();
			}
			DoTrace.Out();
			return;
		}

		#endregion
		#region Data Person
		
		//****************************************************************
		// Data Person
		//****************************************************************

		void ShowAgent(Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ShowAgent()");
			TextAgentNameFirst.Text = data.GetString("AgentNameFirst");
			TextAgentNameMiddle.Text = data.GetString("AgentNameMiddle");
			TextAgentNameLast.Text = data.GetString("AgentNameLast");
			TextAgentAgency.Text = data.GetString("AgentAgency");
			TextAgentAddress.Text = data.GetString("AgentAddress");
			TextAgentCity.Text = data.GetString("AgentCity");
			// The state drop-down is set by looking up the stored state code among its items.
			DropAgentState.SelectedItem =
				TheState.GetStateItem(
				DropAgentState,data.GetString("AgentStateCode"));
			TextAgentZip.Text = data.GetString("AgentZip");
			TextAgentPhone.Text = data.GetString("AgentPhone");
			TextAgentEMail.Text = data.GetString("AgentEMail");
			// The company drop-down is matched against the stored AgentCompIndex string, the same
			// value ReadAgent writes from ItemData.
			DropFind(DropAgentCompany,data.GetString("AgentCompIndex"));
			TextAgentNumber.Text = data.GetString("AgentNumber");
			TextAgentLicense.Text = data.GetString("AgentLicense");
			DoTrace.Out();
			return;
		}

		void ShowClient(Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ShowClient()");
			TextClientNameFirst.Text = data.GetString("ClientNameFirst");
			TextClientNameMiddle.Text = data.GetString("ClientNameMiddle");
			TextClientNameLast.Text = data.GetString("ClientNameLast");
			DropClientState.SelectedItem =
				TheState.GetStateItem(
				DropClientState,data.GetString("ClientStateCode"));
			// The DOB checkbox reflects whether the packet holds a ClientDOB. In both branches the
			// age text comes from TheAge.AgeLast, which PushAll set, not directly from the packet.
			if (data.TestValue("ClientDOB") == true)
			{
				DateClientDOB.Value = TheAge.DOB;
				TextClientAge.Text =
					TextForm.SetInteger(TheAge.AgeLast);
				CheckClientDOB.IsChecked = true;
			}
			else
			{
				TextClientAge.Text =
					TextForm.SetInteger(TheAge.AgeLast);
				CheckClientDOB.IsChecked = false;
			}
			// Called after the checkbox is set so that the DOB and age controls match the new
			// state.
			ResolveClientDOB();
			// ClientSex 0 shows male; any other value shows female.
			if (data.GetInt32("ClientSex") == 0)
			{
				RadioClientSexMale.IsChecked = true;
			}
			else
			{
				RadioClientSexFemale.IsChecked = true;
			}
			DoTrace.Out();
			return;
		}

		void PushDataPerson()
		{
			DoTrace.In();
			DoTrace.Tag("PushDataPerson()");
			// Blind and Illustration show the editable agent and client fields. Describe fills
			// read-only summaries, then sets CompanyKey to "Enable" and raises EventNewCompany.
			// Any other mode leaves the controls alone.
			switch (Mode)
			{
				case ProdWindowMode.Blind:
				case ProdWindowMode.Illustration:
					ShowAgent(DataPerson);
					ShowClient(DataPerson);
					break;
				case ProdWindowMode.Describe:
					TextInfoName.Text = DataPerson.GetString("ClientName");
					// Here only 1 maps to SexName1 and every other value to SexName0, whereas
					// ShowClient treats any non-zero value as female.
					if (DataPerson.GetInt32("ClientSex") == 1)
					{
						TextInfoSex.Text =
							((StringTable)lang_table)["SexName1"];
					}
					else
					{
						TextInfoSex.Text =
							((StringTable)lang_table)["SexName0"];
					}
					TextInfoAge.Text =
						TextForm.SetInteger(TheAge.AgeLast);
					CompanyKey = "Enable";
					EventNewCompany();
					break;
			}
			DoTrace.Out();
			return;
		}

		void ReadAgent(Boolean mute,Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ReadAgent()");
			String first = TextAgentNameFirst.Text.Trim();
			String middle = TextAgentNameMiddle.Text.Trim();
			String last = TextAgentNameLast.Text.Trim();
			// Each name is stored as its three trimmed parts plus the full and reversed forms
			// built by PersonName.
			String full = PersonName.NameFull(first,middle,last);
			String name = PersonName.NameFullReverse(first,middle,last);
			data["AgentNameFirst"] = first;
			data["AgentNameMiddle"] = middle;
			data["AgentNameLast"] = last;
			data["AgentName"] = full;
			data["AgentNameReverse"] = name;
			data["AgentAgency"] = TextAgentAgency.Text.Trim();
			data["AgentAddress"] = TextAgentAddress.Text.Trim();
			data["AgentCity"] = TextAgentCity.Text.Trim();
			// The cast expects the state drop-down to hold a selected StateItem; its code and
			// display name are both stored.
			StateItem state = (StateItem)DropAgentState.SelectedItem;
			data["AgentStateCode"] = state.StateCode;
			data["AgentStateName"] = state.StateName;
			data["AgentZip"] = TextAgentZip.Text.Trim();
			data["AgentPhone"] = TextAgentPhone.Text.Trim();
			data["AgentEMail"] = TextAgentEMail.Text.Trim();
			String compname = String.Empty;
			String compindex = String.Empty;
			// With no company selected, both the company name and index are stored as empty
			// strings.
			if (DropAgentCompany.SelectedItem != null)
			{
				ProfileItem comp = (ProfileItem)DropAgentCompany.SelectedItem;
				compname = comp.ItemName;
				compindex = comp.ItemData.ToString();
			}
			data["AgentCompName"] = compname;
			data["AgentCompIndex"] = compindex;
			data["AgentNumber"] = TextAgentNumber.Text.Trim();
			data["AgentLicense"] = TextAgentLicense.Text.Trim();
			DoTrace.Out();
			return;
		}

		void ReadClient(Boolean mute,Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ReadClient()");
			String first = TextClientNameFirst.Text.Trim();
			String middle = TextClientNameMiddle.Text.Trim();
			String last = TextClientNameLast.Text.Trim();
			String full = PersonName.NameFull(first,middle,last);
			String name = PersonName.NameFullReverse(first,middle,last);
			data["ClientNameFirst"] = first;
			data["ClientNameMiddle"] = middle;
			data["ClientNameLast"] = last;
			data["ClientName"] = full;
			data["ClientNameReverse"] = name;
			StateItem state = (StateItem)DropClientState.SelectedItem;
			data["ClientStateCode"] = state.StateCode;
			data["ClientStateName"] = state.StateName;
			// ClientDOB is written only when the checkbox is checked. After PullDataPerson's
			// Reset, an unchecked box leaves no DOB, so PushAll's TestValue check falls back to
			// ClientAge.
			if (CheckClientDOB.IsChecked == true)
			{
				data["ClientDOB"] = DateClientDOB.Value;
			}
			data["ClientAge"] =
				TextForm.GetInt32(TextClientAge.Text);
			// The male radio gives 0 and anything else gives 1, the same mapping ShowClient reads
			// back.
			if (RadioClientSexMale.IsChecked == true)
			{
				data["ClientSex"] = 0;
			}
			else
			{
				data["ClientSex"] = 1;
			}
			DoTrace.Out();
			return;
		}

		void PullDataPerson(Boolean mute)
		{
			DoTrace.In();
			DoTrace.Tag("PullDataPerson()");
			switch (Mode)
			{
				case ProdWindowMode.Blind:
				case ProdWindowMode.Illustration:
					// Person data is rebuilt from the controls only in the editable modes.
					// Describe mode leaves DataPerson as it was loaded.
					DataPerson.Reset();
					ReadAgent(mute,DataPerson);
					ReadClient(mute,DataPerson);
					break;
				case ProdWindowMode.Describe:
					break;
			}
			DoTrace.Out();
			return;
		}

		#endregion
		#region Data Product

		//****************************************************************
		// Data Product
		//****************************************************************

		void PushDataProduct()
		{
			FindProduct(DataProduct.GetString("ProductIndex"));
		}

		void PullDataProduct(Boolean mute)
		{
			DoTrace.In();
			DoTrace.Tag("PullDataProduct()");
			// The reset happens before validation, so a missing product leaves DataProduct empty
			// when the exception is thrown. With mute true, empty product fields are written
			// instead of throwing.
			DataProduct.Reset();
			if (ProdIndex.Length == 0 && mute == false)
			{
				throw new Library.Validation(
					((StringTable)lang_table)["ValidProduct"],DropProduct);
			}
			DataProduct["CompanyIndex"] = CompIndex;
			DataProduct["CompanyName"] = CompName;
			DataProduct["ProductIndex"] = ProdIndex;
			DataProduct["ProductName"] = ProdName;
			DataProduct["ProductClass"] = ProdClass;
			DataProduct["ProductType"] = ProdType;
			DataProduct["ProductApp"] = ProdApp;
			DoTrace.Out();
			return;
		}

		#endregion
		#region Data In

		//****************************************************************
		// Data In
		//****************************************************************

		void ReadCommon(Boolean mute,Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ReadCommon()");
			// BetaRelease is imported first, so the fixed keys written below replace any of the
			// same name. Debug is always false, and DateProposal is today's date.
			data.Import(BetaRelease);
			data["Debug"] =  false;
			data["HomeOffice"] = HomeOffice;
			data["Version"] = VNum;
			data["DateProposal"] = DateTime.Today;
			data["AgeStart"] = AgeStart;
			data["AgeStop"] = AgeStop;
			DoTrace.Out();
			return;
		}

		void ReadW(Boolean mute,Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ReadW()");
			if (CheckW.IsChecked == true)
			{
				data["HasW"] = true;
				// Mode 0 means charges and 1 means benefit. If neither radio is checked, 0
				// remains; the benefit check runs second, so it decides the mode.
				Int32 mode = 0;
				if (RadioWCharges.IsChecked == true)
				{
					mode = 0;
				}
				if (RadioWBenefit.IsChecked == true)
				{
					mode = 1;
				}
				data["WMode"] = mode;
				// The benefit amount is read only in mode 1. The range check is skipped for
				// HomeOffice and when mute is true. In the message, $Min and $Max are replaced by
				// SetDollar values with 2 decimals.
				if (mode == 1)
				{
					Decimal value = TextForm.GetDecimal(TextWBenefit.Text);
					if (HomeOffice == false)
					{
						MyRange range = GetRangeWOP(Profile);
						if (range.IsValid(value) == false && mute == false)
						{
							String data2 = ((StringTable)lang_table)["ValidWBenefit"];
							data2 = data2.Replace("$Min",TextForm.SetDollar(range.Min,2));
							data2 = data2.Replace("$Max",TextForm.SetDollar(range.Max,2));
							throw new Library.Validation(data2,TextWBenefit);
						}
					}
					// When muted, the value is stored even if it is out of range.
					data["WBenefit"] = value;
				}
				// The rating is read whenever the rider is checked, whatever the mode.
				data["WRating"] = MyConvert.ToInt32(DropPull(DropWRating));
			}
			else
			{
				data["HasW"] = false;
			}
			DoTrace.Out();
			return;
		}

		void ReadDBR(Boolean mute,Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ReadDBR()");
			if (CheckDBR.IsChecked == true)
			{
				data["HasDBR"] = true;
				Decimal value = TextForm.GetDecimal(TextDBRBenefit.Text);
				if (HomeOffice == false)
				{
					// Uses the same rule as the W benefit: no range check for HomeOffice or when
					// muted, and 2-decimal dollars in the message.
					MyRange range = GetRangeDBR(Profile);
					if (range.IsValid(value) == false && mute == false)
					{
						String data2 = ((StringTable)lang_table)["ValidDBRBenefit"];
						data2 = data2.Replace("$Min",TextForm.SetDollar(range.Min,2));
						data2 = data2.Replace("$Max",TextForm.SetDollar(range.Max,2));
						throw new Library.Validation(data2,TextDBRBenefit);
					}
				}
				data["DBRBenefit"] = value;
				data["DBRRating"] = MyConvert.ToInt32(DropPull(DropDBRRating));
			}
			else
			{
				data["HasDBR"] = false;
			}
			DoTrace.Out();
			return;
		}

		void ReadCCR(Boolean mute,Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ReadCCR()");
			Boolean has = false;
			// CCR has no control; availability comes from the profile. With a CCR root it is on,
			// unless a state table exists and the current state's entry is 0. Example: root and
			// state table present, entry 0 gives false; root but no state table gives true.
			if (Profile.Exists("CCR().Root") == true)
			{
				has = true;
				if (Profile.Exists("CCR().State().Root") == true)
				{
					if (Profile.GetInt32("CCR().State()." + TheState.StateCode) == 0)
					{
						has = false;
					}
				}
			}
			data["HasCCR"] = has;
			DoTrace.Out();
			return;
		}

		void ReadADB(Boolean mute,Packet data)
		{
			DoTrace.In();
			DoTrace.Tag("ReadADB()");
			if (CheckADB.IsChecked == true)
			{
				data["HasADB"] = true;
				Decimal value = TextForm.GetDecimal(TextADBAmount.Text);
				if (HomeOffice == false)
				{
					MyRange range = GetRangeADB(Profile);
					if (range.IsValid(value) == false && mute == false)
					{
						String data2 = ((StringTable)lang_table)["ValidADBAmount"];
						// Unlike the W and DBR messages, the ADB limits are shown as whole dollars
						// (0 decimals).
						data2 = data2.Replace("$Min",TextForm.SetDollar(range.Min,0));
						data2 = data2.Replace("$Max",TextForm.SetDollar(range.Max,0));
						throw new Library.Validation(data2,TextADBAmount);
					}
				}
				data["ADBAmount"] = value;
				data["ADBRating"] = MyConvert.ToInt32(DropPull(DropADBRating));
			}
			else
			{
				data["HasADB"] = false;
			}
			DoTrace.Out();
			return;
		}

		#endregion
		#endregion
		#endregion
	}
}

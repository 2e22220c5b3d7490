/*
 * Fills the premium guideline panel. Each annual rider cost is turned into a per-payment cost for
 * the chosen mode, and only the nonzero ones are shown. The calculation then runs three times,
 * with the minimum (MMP), target (TMP) and maximum (GMP) level premiums, and shows the values at
 * the end of year 20, or at the stop age if that comes sooner. Each run overwrites the "MP" row of
 * OptionIn and is read back from OptionOut, so the order of the runs decides what OptionOut holds
 * later. The minimum and maximum runs set the premium and age bounds for the custom controls, and
 * they decide whether the endowment boundary is offered. GuidelineShow must run before
 * CustomPremium, because it sets option_age.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using Library;
using Microsoft.Win32;
using System.Drawing.Printing;

namespace ULWindow
{
	/// <summary>Interaction logic for ULWindow.xaml</summary>
	public partial class ULWindow: ProdWindow
	{
		/************************************************************************
		*                                                                       *
		*                               Private Methods                         *
		*                                                                       *
		************************************************************************/

		private void GuidelineShow()
		{
			// Every DoTrace.In/Tag pair in this class is closed by a DoTrace.Out at the end of the
			// method.
			DoTrace.In();
			DoTrace.Tag("GuidelineShow()");
			//=================================

			int        i;

			// Iterate mode.

			int       freq  = ModeFreq[MyConvert.ToInt32(DropPull(DropModePrem))];

			// Load the 'mins' into the labels.

			Packet    max  = GuideOut.GetPacket("IWOC");
			// The per-payment cost is the annual amount divided by the payments per year, rounded
			// up to the cent. For example, 100 a year paid monthly gives 8.3333…, then ×100 =
			// 833.33, the ceiling is 834, and ÷100 = 8.34. A freq of zero would throw
			// DivideByZeroException.
			decimal   wocx = Math.Ceiling((max.GetDecimal("Total")/(decimal)freq)*100)/100;

			// The WOC cost comes from the "Total" of the "IWOC" packet, and every other rider
			// comes from its own field in "ICOR".
			Packet    min  = GuideOut.GetPacket("ICOR");
			decimal   wop  = Math.Ceiling((min.GetDecimal("WOP")/(decimal)freq)*100)/100;
			decimal   dbr  = Math.Ceiling((min.GetDecimal("DBR")/(decimal)freq)*100)/100;
			decimal   adb  = Math.Ceiling((min.GetDecimal("ADB")/(decimal)freq)*100)/100;
			decimal   cr   = Math.Ceiling((min.GetDecimal("CR" )/(decimal)freq)*100)/100;
			decimal   tr   = Math.Ceiling((min.GetDecimal("TR" )/(decimal)freq)*100)/100;

			// There are ten AIR slots, read by index 0–9 from the AIR row, and they match the ten
			// label pairs below.
			decimal [] air = new decimal [10];

			for(i = 0; i < 10; i++)
			{
				air[i] = Math.Ceiling((min.GetDecimal("AIR",i)/(decimal)freq)*100)/100;
			}

			// Show the 'mins' in the right locations on the form.

			if(wocx > 0)
			{
				// A rider appears only when its rounded cost is positive. Zero or a negative value
				// collapses both the prompt and the amount, so they take no layout space.
				LabelCostWOCAmount.Content        = TextForm.SetDollar(wocx,2); 
				LabelCostWOC      .Visibility     = Visibility.Visible;
				LabelCostWOCAmount.Visibility     = Visibility.Visible;
			}
			else
			{
				LabelCostWOC      .Visibility     = Visibility.Collapsed;
				LabelCostWOCAmount.Visibility     = Visibility.Collapsed;
			}

			// WOP

			if(wop > 0)
			{
				LabelCostWOPAmount.Content        = TextForm.SetDollar(wop,2); 
				LabelCostWOP      .Visibility     = Visibility.Visible;
				LabelCostWOPAmount.Visibility     = Visibility.Visible;
			}
			else
			{
				LabelCostWOP      .Visibility     = Visibility.Collapsed;
				LabelCostWOPAmount.Visibility     = Visibility.Collapsed;
			}

			// DBR

			if(dbr > 0)
			{
				LabelCostDBRAmount.Content        = TextForm.SetDollar(dbr,2); 
				LabelCostDBR      .Visibility     = Visibility.Visible;
				LabelCostDBRAmount.Visibility     = Visibility.Visible;
			}
			else
			{
				LabelCostDBR      .Visibility     = Visibility.Collapsed;
				LabelCostDBRAmount.Visibility     = Visibility.Collapsed;
			}

			// ADB

			if(adb > 0)
			{
				LabelCostADBAmount.Content        = TextForm.SetDollar(adb,2); 
				LabelCostADB      .Visibility     = Visibility.Visible;
				LabelCostADBAmount.Visibility     = Visibility.Visible;
			}
			else
			{
				LabelCostADB      .Visibility     = Visibility.Collapsed;
				LabelCostADBAmount.Visibility     = Visibility.Collapsed;
			}

			// CR

			if(cr > 0)
			{
				LabelCostCRAmount .Content        = TextForm.SetDollar(cr ,2); 
				LabelCostCR       .Visibility     = Visibility.Visible;
				LabelCostCRAmount .Visibility     = Visibility.Visible;
			}
			else
			{
				LabelCostCR       .Visibility     = Visibility.Collapsed;
				LabelCostCRAmount .Visibility     = Visibility.Collapsed;
			}

			// TR

			if(tr > 0)
			{
				LabelCostTRAmount .Content        = TextForm.SetDollar(tr ,2); 
				LabelCostTR       .Visibility     = Visibility.Visible;
				LabelCostTRAmount .Visibility     = Visibility.Visible;
			}
			else
			{
				LabelCostTR       .Visibility     = Visibility.Collapsed;
				LabelCostTRAmount .Visibility     = Visibility.Collapsed;
			}

			// AIR

			for(i = 0; i < 10; i++)
			{
				Label lbl   = null;
				Label amt   = null;

				// Maps the slot index to its label pair. The loop bound keeps i within 0–9, so lbl
				// and amt are never left null.
				switch(i)
				{
				case 0:
					lbl = LabelCostAIR0; amt   = LabelCostAIR0Amount ; break;
				case 1:
					lbl = LabelCostAIR1; amt   = LabelCostAIR1Amount ; break;
				case 2:
					lbl = LabelCostAIR2; amt   = LabelCostAIR2Amount ; break;
				case 3:
					lbl = LabelCostAIR3; amt   = LabelCostAIR3Amount ; break;
				case 4:
					lbl = LabelCostAIR4; amt   = LabelCostAIR4Amount ; break;
				case 5:
					lbl = LabelCostAIR5; amt   = LabelCostAIR5Amount ; break;
				case 6:
					lbl = LabelCostAIR6; amt   = LabelCostAIR6Amount ; break;
				case 7:
					lbl = LabelCostAIR7; amt   = LabelCostAIR7Amount ; break;
				case 8:
					lbl = LabelCostAIR8; amt   = LabelCostAIR8Amount ; break;
				case 9:
					lbl = LabelCostAIR9; amt   = LabelCostAIR9Amount ; break;
				}

				// The same rule as the single riders: show when positive, collapse otherwise.
				if(air[i] > 0)
				{
					amt.Content        = TextForm.SetDollar(air[i],2); 
					lbl.Visibility     = Visibility.Visible;
					amt.Visibility     = Visibility.Visible;
				}
				else
				{
					lbl.Visibility     = Visibility.Collapsed;
					amt.Visibility     = Visibility.Collapsed;
				}
			}

			// Pull the option in and set some things.

			PullOptionIn(false);

			// The prompts default to 20-year wording and switch to expiry wording only when the
			// policy stops before year 20.
			string prompt20TP = lang_table["Guide20YearTP"];
			string prompt20SV = lang_table["Guide20YearSV"];


			// Example: AgeStart 45 and AgeStop 100 give 65, which then drops to row 64, the last
			// year of the 20-year span. AgeStart 85 gives 105, which is capped to 100 with "$Age"
			// replaced by 100, and then read at row 99.
			option_age = AgeStart + 20;

			if(option_age > AgeStop)
			{
				option_age = AgeStop;
				prompt20TP = lang_table["GuideExpireTP"].Replace("$Age",AgeStop.ToString());
				prompt20SV = lang_table["GuideExpireSV"].Replace("$Age",AgeStop.ToString());
			}

			// Rows are indexed by the age at the start of the year, running from AgeStart to
			// AgeStop-1. Subtracting one selects the final row of the span.
			option_age -= 1;

			// Calc the 'mins' ...

			decimal exp_min_mp  = GuideOut.GetDecimal("MMP");
			// The three level premiums (MMP, TMP and GMP) drive the minimum, target and maximum
			// columns in that order.
			decimal exp_min_445 = GuideOut.GetDecimal("TMP");
			decimal exp_min_505 = GuideOut.GetDecimal("GMP");

			LabelMinAmount.Content = TextForm.SetDollar(exp_min_mp,2);

			// Writes the same premium into every year row so the run models a level payment.
			for(i = AgeStart; i < AgeStop; i++)
			{
				OptionIn["MP",i] = exp_min_mp;
			}

			// The calculation runs synchronously on the UI thread. The wait cursor shows this, and
			// setting Cursor to null restores the inherited cursor.
			Cursor = Cursors.Wait;

			// In Service mode the inputs go to the remote service. Otherwise the local calculator
			// named by the Profile "ObjCalc" entry runs. Both fill OptionOut with "Values".
			if(p_mode == ProxyMode.Service)
			{
				ProdCalcLoad.Service
				(
					this, p_setup,
					ServiceURL, ServiceTimeout, ServiceGate, ServiceKey,
					ProdIndex, DataPerson, OptionIn, OptionOut, "Values"
				);
			}
			else
			{
				ProdCalcLoad.Invoke
				(
					RPath, Profile.GetString("ObjCalc"), Profile,
					DataPerson, OptionIn, OptionOut, "Values"
				);
			}

			Cursor = null;

			// Now calc the 20 year points ...

			decimal com_20_tp = OptionOut.GetDecimal("TP" ,option_age);
			decimal com_20_sv = OptionOut.GetDecimal("GSV",option_age);
			
			LabelMinG20TPPrompt.Content                 = prompt20TP;
			LabelMinG20TPAmount.Content                 = TextForm.SetDollar(com_20_tp,0);
			LabelMinG20SVPrompt.Content                 = prompt20SV;
			LabelMinG20SVAmount.Content                 = TextForm.SetDollar(com_20_sv,0);
			// Net is SV minus TP, shown as an absolute amount with a sign and a brush. Equal
			// values count as positive. For example, SV 18,000 against TP 20,000 shows the
			// negative sign with 2,000.
			LabelMinG20NetAmount.Content                = 
				(com_20_sv < com_20_tp ? negative_sign:positive_sign) + 
				TextForm.SetDollar(Math.Abs(com_20_sv - com_20_tp),0);
			LabelMinG20NetAmount.Foreground             = 
				(com_20_sv < com_20_tp ? negative_brush:positive_brush);

			decimal int_20_sv = OptionOut.GetDecimal("ISV",option_age);
			
			LabelMinI20TPPrompt.Content                 = prompt20TP;
			// The TP amount repeats here because only the value row differs between the two
			// columns.
			LabelMinI20TPAmount.Content                 = TextForm.SetDollar(com_20_tp,0);
			LabelMinI20SVPrompt.Content                 = prompt20SV;
			LabelMinI20SVAmount.Content                 = TextForm.SetDollar(int_20_sv,0);
			LabelMinI20NetAmount.Content                = 
				(int_20_sv < com_20_tp ? negative_sign:positive_sign) + 
				TextForm.SetDollar(Math.Abs(int_20_sv - com_20_tp),0);
			LabelMinI20NetAmount.Foreground             = 
				(int_20_sv < com_20_tp ? negative_brush:positive_brush);

			// Keeps the lapse or maturity age of the minimum run as the lower custom age bound.
			// AgeAtMature also fills the lapse label.
			int exp_min_445_age = AgeAtMature(OptionOut,LabelMinLapse);

			// Calc the 'targets' ...

			LabelTargetAmount.Content = TextForm.SetDollar(exp_min_445,2);

			for(i = AgeStart; i < AgeStop; i++)
			{
				OptionIn["MP",i] = exp_min_445;
			}

			Cursor = Cursors.Wait;

			if(p_mode == ProxyMode.Service)
			{
				ProdCalcLoad.Service
				(
					this, p_setup,
					ServiceURL, ServiceTimeout, ServiceGate, ServiceKey,
					ProdIndex, DataPerson, OptionIn, OptionOut, "Values"
				);
			}
			else
			{
				ProdCalcLoad.Invoke
				(
					RPath, Profile.GetString("ObjCalc"), Profile,
					DataPerson, OptionIn, OptionOut, "Values"
				);
			}

			Cursor = null;

			// Now calc the 20 year points ...

			com_20_tp = OptionOut.GetDecimal("TP" ,option_age);
			decimal com_target_20_sv = OptionOut.GetDecimal("GSV",option_age);
			
			LabelTargetG20TPPrompt.Content              = prompt20TP;
			LabelTargetG20TPAmount.Content              = TextForm.SetDollar(com_20_tp,0);
			LabelTargetG20SVPrompt.Content              = prompt20SV;
			LabelTargetG20SVAmount.Content              = TextForm.SetDollar(com_target_20_sv,0);
			LabelTargetG20NetAmount.Content             = 
				(com_target_20_sv < com_20_tp ? negative_sign:positive_sign) + 
				TextForm.SetDollar(Math.Abs(com_target_20_sv - com_20_tp),0);
			LabelTargetG20NetAmount.Foreground          = 
				(com_target_20_sv < com_20_tp ? negative_brush:positive_brush);

			decimal int_target_20_sv = OptionOut.GetDecimal("ISV",option_age);
			
			LabelTargetI20TPPrompt.Content              = prompt20TP;
			LabelTargetI20TPAmount.Content              = TextForm.SetDollar(com_20_tp,0);
			LabelTargetI20SVPrompt.Content              = prompt20SV;
			LabelTargetI20SVAmount.Content              = TextForm.SetDollar(int_target_20_sv,0);
			LabelTargetI20NetAmount.Content             = 
				(int_target_20_sv < com_20_tp ? negative_sign:positive_sign) + 
				TextForm.SetDollar(Math.Abs(int_target_20_sv - com_20_tp),0);
			LabelTargetI20NetAmount.Foreground          = 
				(int_target_20_sv < com_20_tp ? negative_brush:positive_brush);

			// The return value is not needed for the target column; only the label is filled.
			AgeAtMature(OptionOut,LabelTargetLapse);

			// Calc the 'maxes' ...

			LabelMaxAmount.Content = TextForm.SetDollar(exp_min_505,2);

			for(i = AgeStart; i < AgeStop; i++)
			{
				OptionIn["MP",i] = exp_min_505;
			}

			Cursor = Cursors.Wait;

			if(p_mode == ProxyMode.Service)
			{
				ProdCalcLoad.Service
				(
					this, p_setup,
					ServiceURL, ServiceTimeout, ServiceGate, ServiceKey,
					ProdIndex, DataPerson, OptionIn, OptionOut, "Values"
				);
			}
			else
			{
				ProdCalcLoad.Invoke
				(
					RPath, Profile.GetString("ObjCalc"), Profile,
					DataPerson, OptionIn, OptionOut, "Values"
				);
			}

			Cursor = null;

			// Now calc the 20 year points ...

			com_20_tp = OptionOut.GetDecimal("TP" ,option_age);
			decimal com_max_20_sv = OptionOut.GetDecimal("GSV",option_age);
			
			LabelMaxG20TPPrompt.Content                 = prompt20TP;
			LabelMaxG20TPAmount.Content                 = TextForm.SetDollar(com_20_tp,0);
			LabelMaxG20SVPrompt.Content                 = prompt20SV;
			LabelMaxG20SVAmount.Content                 = TextForm.SetDollar(com_max_20_sv,0);
			LabelMaxG20NetAmount.Content                = 
				(com_max_20_sv < com_20_tp ? negative_sign:positive_sign) + 
				TextForm.SetDollar(Math.Abs(com_max_20_sv - com_20_tp),0);
			LabelMaxG20NetAmount.Foreground             = 
				(com_max_20_sv < com_20_tp ? negative_brush:positive_brush);

			decimal int_max_20_sv = OptionOut.GetDecimal("ISV",option_age);
			
			LabelMaxI20TPPrompt.Content              = prompt20TP;
			LabelMaxI20TPAmount.Content              = TextForm.SetDollar(com_20_tp,0);
			LabelMaxI20SVPrompt.Content              = prompt20SV;
			LabelMaxI20SVAmount.Content              = TextForm.SetDollar(int_max_20_sv,0);
			LabelMaxI20NetAmount.Content             = 
				(int_max_20_sv < com_20_tp ? negative_sign:positive_sign) + 
				TextForm.SetDollar(Math.Abs(int_max_20_sv - com_20_tp),0);
			LabelMaxI20NetAmount.Foreground          = 
				(int_max_20_sv < com_20_tp ? negative_brush:positive_brush);

			// After this run OptionOut keeps the maximum-premium results, and the endowment check
			// below reads them.
			int exp_max_505_age = AgeAtMature(OptionOut,LabelMaxLapse);

			// Setup the 'custom' controls and fire them off ...

			// Store the mature based info.

			mature_prem_min = exp_min_mp;
			// The mature bounds pair the minimum premium with the minimum-run age and the maximum
			// premium with the maximum-run age. They come from the maximum run's OptionOut.
			mature_prem_max = exp_min_505;
			mature_age_min  = exp_min_445_age;
			mature_age_max  = exp_max_505_age;

			// Check if we should enable endowment.

			if
			(
				OptionOut.GetInt32  ("ILapse"       ) == -1 &&
				OptionOut.GetDecimal("ISV",AgeStop-1) >= DBA[AgeStart]
			)
			{
				// Enable stuff ...

				int     exp_max_dba_age = AgeAtEndow(OptionOut);

				// Reached only when the maximum run never lapses (ILapse -1) and its last ISV is
				// at least DBA at AgeStart. The endowment age above is read from OptionOut before
				// this call. CustomEndow works on CustomIn and CustomOut, so OptionOut is left
				// unchanged.
				decimal exp_min_dba_mp  = CustomEndow(AgeStop);

				// Store the endowment based info.

				endow_prem_min = exp_min_dba_mp;
				endow_prem_max = exp_min_505;
				// The earliest endowment age comes from the maximum-premium run. The latest is the
				// stop age itself.
				endow_age_min  = exp_max_dba_age;
				endow_age_max  = AgeStop        ;

				// Enable the radio button.

				RadioCustomEndow.IsEnabled = true;
			}
			else
			{
				// Uncheck and disable ...

				RadioCustomEndow.IsChecked = false;
				// Unchecked before disabling, so that an earlier endowment choice cannot stay
				// selected when it no longer applies.
				RadioCustomEndow.IsEnabled = false;
			}

			// Now use ulwindow.ini to choose the custom boundary ...

			if(!RadioCustomMature.IsChecked == true && !RadioCustomEndow.IsChecked == true)
			{
				// Runs only when neither radio is checked. The "== true" comparisons handle the
				// nullable IsChecked. Mode 0 and any unknown value choose mature. Mode 2 falls
				// back to mature when endowment is disabled.
				switch(Init.GetInt32("CustomMode"))
				{
				case 0: // Old version ...
				default:
					RadioCustomMature.IsChecked = true;
					break;
				case 1: // Choose mature boundry
					RadioCustomMature.IsChecked = true;
					break;
				case 2: // Choose endow boundry
					if(RadioCustomEndow.IsEnabled) 
					{
						RadioCustomEndow.IsChecked = true;
					}
					else
					{
						RadioCustomMature.IsChecked = true;
					}

					break;
				}
			}
			else
			{
				// An existing choice is kept and recomputed against the new bounds.
				ResolveCustom();
			}

			// Done  ...

			DoTrace.Out();
		}

		/// <summary>
		/// Clamps cmp into [MMP, GMP], runs the calculation, and shows the custom column's 20-year
		/// points at the option_age set by GuidelineShow. For example, with MMP 50 and GMP 300, an
		/// input of 400 becomes 300 and 20 becomes 50. The age comes from whichever boundary radio
		/// is checked, and it stays 0 if neither is. The results are stored in custom_prem and
		/// custom_age, and then the sliders are moved to match.
		/// </summary>
		private void CustomPremium(decimal cmp)
		{
			DoTrace.In();
			DoTrace.Tag("CustomPremium()");
			//================================

			// Check bounds ...

			cmp = Math.Min(GuideOut.GetDecimal("GMP"),Math.Max(GuideOut.GetDecimal("MMP"),cmp));

			// Do the numbers ...

			LabelCustomAmount.Content = TextForm.SetDollar(cmp,2);

			// This method reuses OptionIn and OptionOut, so it overwrites the results left by
			// GuidelineShow.
			int i;

			for(i = AgeStart; i < AgeStop; i++)
			{
				OptionIn["MP",i] = cmp;
			}

			Cursor = Cursors.Wait;

			if(p_mode == ProxyMode.Service)
			{
				ProdCalcLoad.Service
				(
					this, p_setup,
					ServiceURL, ServiceTimeout, ServiceGate, ServiceKey,
					ProdIndex, DataPerson, OptionIn, OptionOut, "Values"
				);
			}
			else
			{
				ProdCalcLoad.Invoke
				(
					RPath, Profile.GetString("ObjCalc"), Profile,
					DataPerson, OptionIn, OptionOut, "Values"
				);
			}

			Cursor = null;

			// Now calc the 20 year points ...

			decimal com_20_tp = OptionOut.GetDecimal("TP" ,option_age);
			// These reads use the same option_age row as the guideline columns, so the custom
			// column lines up with them.
			decimal com_20_sv = OptionOut.GetDecimal("GSV",option_age);
			
			LabelCustomG20TPAmount.Content = TextForm.SetDollar(com_20_tp,0);
			LabelCustomG20SVAmount.Content = TextForm.SetDollar(com_20_sv,0);
			LabelCustomG20NetAmount.Content = 
				(com_20_sv < com_20_tp ? negative_sign:positive_sign) + 
				TextForm.SetDollar(Math.Abs(com_20_sv - com_20_tp),0);
			LabelCustomG20NetAmount.Foreground = 
				(com_20_sv < com_20_tp ? negative_brush:positive_brush);

			decimal int_20_sv = OptionOut.GetDecimal("ISV",option_age);
			
			LabelCustomI20TPAmount.Content = TextForm.SetDollar(com_20_tp,0);
			LabelCustomI20SVAmount.Content = TextForm.SetDollar(int_20_sv,0);
			LabelCustomI20NetAmount.Content = 
				(int_20_sv < com_20_tp ? negative_sign:positive_sign) + 
				TextForm.SetDollar(Math.Abs(int_20_sv - com_20_tp),0);
			LabelCustomI20NetAmount.Foreground = 
				(int_20_sv < com_20_tp ? negative_brush:positive_brush);

			// Write the age and set edit controls to match ...
			
			int age = 0;

			// Only one radio can be checked here. The endowment check comes second, so it would
			// win if both were true.
			if(RadioCustomMature.IsChecked == true)
			{
				age = AgeAtMature(OptionOut,LabelCustomLapse);
			}

			if(RadioCustomEndow.IsChecked == true)
			{
				age = AgeAtEndow(OptionOut,LabelCustomLapse);
			}

			// Transfer to master variables ...

			custom_prem = cmp;
			// custom_age stays 0 when neither boundary radio is checked.
			custom_age  = age;

			// Set sliders ...

			lock_custom ++;

			// lock_custom is raised while the sliders are set, so code that checks it can tell
			// these assignments apart from user moves. Each Tag must hold the matching slider
			// mapper, or the cast throws InvalidCastException.
			SlideCustomAmount.Value = ((MySlideAmount)SlideCustomAmount.Tag).Index(custom_prem);
			SlideCustomAge   .Value = ((MySlideAge   )SlideCustomAge   .Tag).Index(custom_age);

			lock_custom --;

			// Out ...

			DoTrace.Out();
		}

		/// <summary>
		/// Setting every "MP" row to -1 marks the premium as the value DoFind must solve for, with
		/// target age a and a target value of 0. The answer is read from the AgeStart row of
		/// CustomOut. OptionIn and OptionOut are left untouched.
		/// </summary>
		private decimal CustomMature(int a)
		{
			DoTrace.In();
			DoTrace.Tag("CustomMature()");
			//===========================

			// Pull input data ...

			PullCustomIn(false);
			
			// Find either printable endowment or mature annuity ...
			
			for(int i = AgeStart; i < AgeStop; i++)
			{
				CustomIn["MP",i] = -1;
			}

			// The other arguments are the same as in CustomEndow. Only the fifth argument, the
			// target value, differs.
			DoFind(1,1,0,a,0,CustomIn,CustomOut);

			// Return premium ...

			decimal mp = CustomOut.GetDecimal("MP",AgeStart);

			DoTrace.Out();
			return mp;
		}

		/// <summary>
		/// The same search as CustomMature, except that the target value is the death benefit at
		/// the start age, DBA[AgeStart].
		/// </summary>
		private decimal CustomEndow(int a)
		{
			DoTrace.In();
			DoTrace.Tag("CustomEndow()");
			//===========================

			// Pull input data ...

			PullCustomIn(false);
			
			// Find either printable endowment or mature annuity ...
			
			for(int i = AgeStart; i < AgeStop; i++)
			{
				CustomIn["MP",i] = -1;
			}

			DoFind(1,1,0,a,DBA[AgeStart],CustomIn,CustomOut);

			// Return premium ...

			decimal mp = CustomOut.GetDecimal("MP",AgeStart);

			DoTrace.Out();
			return mp;
		}

		/// <summary>
		/// An ILapse of -1 means no lapse. The method then returns AgeStop and shows the ISV from
		/// the last row. Otherwise it returns the lapse row plus one. For example, an ILapse of 78
		/// shows and returns 79.
		/// </summary>
		private int AgeAtMature(Packet the_data,Label the_label)
		{
			int    i = the_data.GetInt32("ILapse");

			if(i == -1)
			{
				i = AgeStop;
				decimal isv = the_data.GetDecimal("ISV",i-1);
				string txt = lang_table["GuideCash"];
				txt = txt.Replace("$Age"  ,i.ToString()); 
				txt = txt.Replace("$Value",TextForm.SetDollar(isv,0)); 
				the_label.Content = txt;
			}
			else
			{
				i++;
				string txt = lang_table["GuideMature"];
				txt = txt.Replace("$Age",i.ToString()); 
				the_label.Content = txt;
			}

			return i;
		}

		private int AgeAtEndow(Packet the_data)
		{
			int i;

			// Walks down from AgeStop while the ISV two rows below i is at least DBA at AgeStart.
			// For example, with AgeStop 100 and rows 80–98 at or above DBA but row 79 below it,
			// the loop stops at 81. Callers reach this only after the last ISV row meets DBA.
			for(i = AgeStop; OptionOut.GetDecimal("ISV",i-2) >= DBA[AgeStart] ; i--) ;

			return i;
		}

		/// <summary>
		/// Same age as the one-argument overload, and it also writes the endowment wording into the
		/// label.
		/// </summary>
		private int AgeAtEndow(Packet the_data,Label the_label)
		{
			int i = AgeAtEndow(the_data);

			string txt = lang_table["GuideEndow"];
			txt = txt.Replace("$Age",i.ToString()); 
			the_label.Content = txt;

			return i;
		}

		/// <summary>
		/// True only when the canvas has a "Client" signature capture and that capture is marked as
		/// signed. A missing capture counts as unsigned.
		/// </summary>
		private bool IsSigned(Library.Canvas the_canvas)
		{
			bool sign = false;
		
			// The current signature ...

			if(the_canvas.HasSigCap("Client"))
			{
				CanvasSigCap cap = the_canvas.GetSigCap("Client");

				if(cap.signed)
				{
					sign = true;
				}
			}

			// Out ...

			return sign;
		}

		/// <summary>
		/// Returns true when AppUpdate.Invoke finishes without throwing. Any exception is shown
		/// through AppUpdateErr with its message, and the method returns false. DoTrace.Out runs on
		/// both paths.
		/// </summary>
		private bool DoInternetUpdate(Window owner)
		{
			bool update = false;

			DoTrace.In();
			DoTrace.Tag("DoInternetUpdate()");
			//===============================

			try
			{
				AppUpdate.Invoke
				(
					owner,
					GetLangElement(),
					p_setup, ServiceURL, ServiceTimeout, ServiceGate, ServiceKey,
					UpdateBuild, RPath
				);

				update = true;
			}
			catch(Exception e)
			{
				// Notify that it didn't work ...

				AppUpdateErr appUpdateErr = new AppUpdateErr();

				appUpdateErr.Message(owner,e.Message);
			}

			DoTrace.Out();
			return update;
		}
	}
}

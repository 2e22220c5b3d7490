/*
 * Handles the rider and option parts of a universal life input window, along with its caption and
 * the lists behind its drop-downs. The SetupRider methods read limits from the shared Profile and
 * the current AgeStart, then enable or close each rider. The ResolveHas methods reset a rider's
 * fields whenever its checkbox changes. The GetRange methods build min/max limits from a product
 * profile, and the DropFill methods rebuild combo boxes while keeping the current selection.
 * DoCompany and DoProduct run validation in a fixed order and keep the result in the ValidCompany
 * and ValidProduct flags, so the work is skipped once a step has passed.
 */
using System;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Validation = Library.Validation;
using Library;

namespace ULWindow
	{
	public partial class ULWindow : Library.ProdWindow
		{
		/// <summary>
		/// Rebuilds the two term-rider radios from the profile. When GroupTR is enabled on entry,
		/// the selected radio tag is kept and restored at the end, and brightened opacity is
		/// applied only in that case. A radio becomes enabled only if its tag is in the
		/// comma-separated "TR().Products" list and AgeStart falls inside that product's issue
		/// ages, inclusive at both ends. If neither radio qualifies, the rider is closed; if the
		/// profile has no TR root, the rider is cleared.
		/// </summary>
		private void SetupRiderTR()
			{
			if(Profile.Exists("TR().Root"))
				{
				// Must be read before the radios are reset below, because the reset drops the
				// user's choice.
				bool save = GroupTR.IsEnabled;
				string tag = string.Empty;
				if(save)
					{
					tag = RadioNameTagGet(ControlProduct());
					}
				RadioTRT10.IsEnabled = false;
				RadioTRT10.IsChecked = false;
				BlockTRT10.Text = string.Empty;
				BlockTRT10.Opacity = 0.25;
				RadioTRT20.IsEnabled = false;
				RadioTRT20.IsChecked = false;
				BlockTRT20.Text = string.Empty;
				BlockTRT20.Opacity = 0.25;
				string products = Profile.GetString("TR().Products");
				string[] list = new string[0];
				// An empty string is not split, because splitting it would give one empty entry
				// rather than an empty list.
				if(products.Length > 0)
					{
					list = products.Split(',');
					}
				bool success = false;
				string tag_t10 = (string)RadioTRT10.Tag;
				if(IsItemInList(list,tag_t10))
					{
					// A copy of Profile is re-rooted at this product, so reading its age limits
					// leaves the shared Profile's Root as it was.
					ProdProfile p = new ProdProfile();
					p.Import(Profile);
					p.Root = "Product(" + tag_t10 + ")";
					int imin = p.GetInt32("Age().IssueMin");
					int imax = p.GetInt32("Age().IssueMax");
					string work = ((StringTable)lang_table)["InsuredAgeRange"];
					work = work.Replace("$Min",imin.ToString());
					work = work.Replace("$Max",imax.ToString());
					BlockTRT10.Text = work;
					// Example: with issue ages 18 to 65, AgeStart 65 enables the radio and
					// AgeStart 66 leaves it disabled, though the age-range text is still shown
					// dimmed.
					if(AgeStart >= imin && AgeStart <= imax)
						{
						RadioTRT10.IsEnabled = true;
						if(save)
							{
							BlockTRT10.Opacity = 1.00;
							}
						success = true;
						}
					}
				string tag_t20 = (string)RadioTRT20.Tag;
				if(IsItemInList(list,tag_t20))
					{
					ProdProfile p = new ProdProfile();
					p.Import(Profile);
					p.Root = "Product(" + tag_t20 + ")";
					int imin = p.GetInt32("Age().IssueMin");
					int imax = p.GetInt32("Age().IssueMax");
					string work = ((StringTable)lang_table)["InsuredAgeRange"];
					work = work.Replace("$Min",imin.ToString());
					work = work.Replace("$Max",imax.ToString());
					BlockTRT20.Text = work;
					if(AgeStart >= imin && AgeStart <= imax)
						{
						RadioTRT20.IsEnabled = true;
						if(save)
							{
							BlockTRT20.Opacity = 1.00;
							}
						success = true;
						}
					}
				if(!success)
					{
					CloseRiderTR();
					}
				else
					{
					CheckTR.IsEnabled = true;
					if(save)
						{
						RadioNameTagSet(ControlProduct(),tag);
						}
					}
				}
			else
				{
				ClearRiderTR();
				}
			}

		/// <summary>
		/// Shows the maximum insured count and enables the AIR checkbox only while AgeStart is
		/// inside the AIR issue ages. Otherwise, or when the maximum is zero or less, or when there
		/// is no AIR root, the entered insureds are dropped and the rider is closed or cleared.
		/// </summary>
		private void SetupRiderAIR()
			{
			if(Profile.Exists("AIR().Root"))
				{
				int max_count = Profile.GetInt32("AIR().Maximum");
				if(max_count > 0)
					{
					string work = ((StringTable)lang_table)["RiderAIRMax"];
					work = work.Replace("$Max",max_count.ToString());
					BlockAIRMax.Text = work;
					int age_min = Profile.GetInt32("AIR().IssueMin");
					int age_max = Profile.GetInt32("AIR().IssueMax");
					if(AgeStart < age_min || AgeStart > age_max)
						{
						AIRDump();
						CloseRiderAIR();
						}
					else
						{
						CheckAIR.IsEnabled = true;
						// If the rider was already checked, the list is trimmed to the current
						// maximum before it is redrawn with row 0 selected.
						if(CheckAIR.IsChecked == true)
							{
							AIRMax();
							AIRShow(0);
							}
						}
					}
				else
					{
					AIRDump();
					ClearRiderAIR();
					}
				}
			else
				{
				AIRDump();
				ClearRiderAIR();
				}
			}

		/// <summary>
		/// Each GetRange method returns a new, untouched MyRange when the profile's Root is empty,
		/// so callers get a range that no product limits went into.
		/// </summary>
		private MyRange GetRangeWOP(ProdProfile p)
			{
			MyRange r = new MyRange();
			if(p.Root.Length > 0)
				{
				r.Min = p.GetDecimal("W().BenefitMin");
				r.Max = p.GetDecimal("W().BenefitMax");
				}
			return r;
			}

		private MyRange GetRangeDBR(ProdProfile p)
			{
			MyRange r = new MyRange();
			if(p.Root.Length > 0)
				{
				// Both bounds scale with the base amount at the issue age. For example, with
				// DBA[AgeStart] = 100000, MinFactor 0.1, MinAmount 5000, MaxFactor 0.5 and
				// MaxAmount 25000, Min = max(5000, 10000) = 10000 and Max = max(10000, min(25000,
				// 50000)) = 25000.
				r.Min = System.Math.Max(p.GetDecimal("DBR().MinAmount"),System.Math.Round(DBA[AgeStart] * p.GetDecimal("DBR().MinFactor"),2));
				// The outer Max keeps Max from falling below Min when the cap is lower than the
				// floor.
				r.Max = System.Math.Max(r.Min,System.Math.Min(p.GetDecimal("DBR().MaxAmount"),System.Math.Round(DBA[AgeStart] * p.GetDecimal("DBR().MaxFactor"),2)));
				}
			return r;
			}

		private MyRange GetRangeADB(ProdProfile p)
			{
			MyRange r = new MyRange();
			if(p.Root.Length > 0)
				{
				r.Min = p.GetInt32("ADB().MinAmount");
				// The rider cannot exceed the base amount at the issue age, whichever is smaller
				// of it and the configured maximum.
				r.Max = System.Math.Min(p.GetInt32("ADB().MaxAmount"),DBA[AgeStart]);
				}
			return r;
			}

		/// <summary>
		/// Picks the most specific face-amount block that exists, in this order: state and class,
		/// state only, class only, then the generic "Face()." block. The generic block is used
		/// without checking that it exists.
		/// </summary>
		private MyRange GetRangeDB(ProdProfile p, int the_class)
			{
			MyRange r = new MyRange();
			if(p.Root.Length > 0)
				{
				string prefix = "StateSpecific(" + TheState.StateCode + ").";
				string work = prefix + "Face(" + IndexerClass[the_class] + ").";
				if(!p.Exists(work + "Root"))
					{
					work = prefix + "Face().";
					if(!p.Exists(work + "Root"))
						{
						work = "Face(" + IndexerClass[the_class] + ").";
						if(!p.Exists(work + "Root"))
							{
							work = "Face().";
							}
						}
					}
				r.Min = p.GetDecimal(work + "MinAmount");
				r.Max = p.GetDecimal(work + "MaxAmount");
				}
			return r;
			}

		/// <summary>
		/// Returns fixed bounds of 0 to 1000000 for any rooted profile.
		/// </summary>
		private MyRange GetRangeMP(ProdProfile p)
			{
			MyRange r = new MyRange();
			if(p.Root.Length > 0)
				{
				r.Min = 0;
				r.Max = 1000000;
				}
			return r;
			}

		private MyRange GetRangeMW(ProdProfile p)
			{
			MyRange r = new MyRange();
			if(p.Root.Length > 0)
				{
				r.Min = 0;
				r.Max = 1000000;
				}
			return r;
			}

		/// <summary>
		/// Joins the non-empty parts (input stamp, product caption, product name) with " - ". For
		/// example, with no stamp, caption "A" and name "B", the title is "A - B". If every part is
		/// empty, the fixed default title is used.
		/// </summary>
		private void SetCaption()
			{
			DoTrace.In();
			DoTrace.Tag("SetCaption()");
			string title = string.Empty;
			if(BetaRelease.TestValue("StampInput"))
				{
				if(title.Length > 0)
					{
					title += " - ";
					}
				title += BetaRelease.GetString("StampInput");
				}
			if(ProdCaption.Length > 0)
				{
				if(title.Length > 0)
					{
					title += " - ";
					}
				title += ProdCaption;
				}
			if(ProdName.Length > 0)
				{
				if(title.Length > 0)
					{
					title += " - ";
					}
				title += ProdName;
				}
			Title = title.Length == 0 ? "Illustration System" : title;
			DoTrace.Out();
			}

		private void SetLogo()
			{
			}

		/// <summary>
		/// Applies only outside HomeOffice. It walks DBA from AgeStart up to but not including
		/// AgeStop, replaces each value with the result of the class range's Validate, and shows
		/// one warning after the loop if any year was below the minimum face amount.
		/// </summary>
		private void FixArrayDB()
			{
			if(!HomeOffice)
				{
				// require enough to cover min face amt
				bool warn = false;
				// DropPull returns null when no class is selected; that null is passed to
				// MyConvert.ToInt32.
				MyRange r = GetRangeDB(Profile, MyConvert.ToInt32(DropPull(DropClass)));
				for(int i = AgeStart;i < AgeStop;i++)
					{
					if(DBA[i] < r.Min)
						{
						warn = true;
						}
					DBA[i] = r.Validate(DBA[i]);
					}
				if(warn)
					{
					string heading = ((StringTable)lang_table)["WarnHeading"];
					string work = ((StringTable)lang_table)["WarnFixDB"];
					work = work.Replace("$Min",TextForm.SetDollar(r.Min,0));
					MyMessageBox.Show((Window)this,work,heading,MessageBoxButton.OK,MessageBoxImage.Warning,GetFontScale(),GetLangElement());
					}
				}
			}

		/// <summary>
		/// Shows the amount dialog modally, owned by this window, and returns the Action value it
		/// holds once closed. The initial -1 is always replaced by w.Action.
		/// </summary>
		private int GetActionAmount(string the_error)
			{
			int result = -1;
			DoTrace.In();
			DoTrace.Tag("GetActionAmount() - " + the_error);
			WindowAmount w = new WindowAmount(GetFontScale(),the_error);
			w.Owner = this;
			w.Init.Parent = Init;
			w.Init.FileLoad(w.IName);
			w.Init.WindowLoad(w);
			w.ShowDialog();
			result = w.Action;
			DoTrace.Tag("GetActionAmount() - action = " + result.ToString());
			DoTrace.Out();
			return result;
			}

		/// <summary>
		/// The DOB checkbox decides which of the two inputs is live. In age mode the DOB text is
		/// blanked and the typed age is used. In DOB mode the age box is refilled from
		/// TheAge.AgeLast. In both modes EventNewAge runs only when TheAge reports a change, so
		/// re-entering the same value does not recalculate.
		/// </summary>
		private void ResolveClientDOB()
			{
			bool dob, age;
			if(CheckClientDOB.IsChecked == true)
				{
				dob = true;
				age = false;
				}
			else
				{
				dob = false;
				age = true;
				}
			DoTrace.In();
			DoTrace.Tag("ResolveClientDOB() - has dob = " + dob.ToString());
			TextClientDOB.IsEnabled = dob;
			TextClientAge.IsEnabled = age;
			if(!dob)
				{
				TextClientDOB.Text = string.Empty;
				if(TheAge.Changed(TextForm.GetInt32(TextClientAge.Text)))
					{
					EventNewAge();
					}
				}
			else
				{
				TextClientDOB.Text = DateClientDOB.Value2Text();
				if(TheAge.Changed(DateClientDOB.Value))
					{
					TextClientAge.Text = TextForm.SetInteger(TheAge.AgeLast);
					EventNewAge();
					}
				}
			DoTrace.Out();
			}

		/// <summary>
		/// Checking the rider defaults it to the charges option, and ResolveWBenefit then reads the
		/// radio state just set. Unchecking clears both radios and the rating list before the group
		/// is disabled.
		/// </summary>
		private void ResolveHasW()
			{
			if(CheckW.IsChecked == true)
				{
				GroupW.IsEnabled = true;
				RadioWCharges.IsChecked = true;
				ResolveWBenefit();
				DropFillRating(DropWRating,Profile);
				}
			else
				{
				RadioWCharges.IsChecked = false;
				RadioWBenefit.IsChecked = false;
				ResolveWBenefit();
				DropWRating.Items.Clear();
				GroupW.IsEnabled = false;
				}
			}

		/// <summary>
		/// Choosing the benefit option resets the amount to a formatted zero with two decimals; any
		/// other state blanks it.
		/// </summary>
		private void ResolveWBenefit()
			{
			if(RadioWBenefit.IsChecked == true)
				{
				LabelWBenefit.IsEnabled = true;
				TextWBenefit.IsEnabled = true;
				TextWBenefit.Text = TextForm.SetDollar(0,2);
				}
			else
				{
				TextWBenefit.Text = string.Empty;
				TextWBenefit.IsEnabled = false;
				LabelWBenefit.IsEnabled = false;
				}
			}

		/// <summary>
		/// Each ResolveHas method resets its rider's entries to formatted zeros when checked and
		/// blanks them when unchecked, so toggling a rider discards what the user typed. The
		/// ratings list is refilled on check and emptied on uncheck.
		/// </summary>
		private void ResolveHasDBR()
			{
			if(CheckDBR.IsChecked == true)
				{
				GroupDBR.IsEnabled = true;
				TextDBRBenefit.Text = TextForm.SetDollar(0,2);
				DropFillRating(DropDBRRating,Profile);
				}
			else
				{
				TextDBRBenefit.Text = string.Empty;
				DropDBRRating.Items.Clear();
				GroupDBR.IsEnabled = false;
				}
			}

		private void ResolveHasADB()
			{
			if(CheckADB.IsChecked == true)
				{
				GroupADB.IsEnabled = true;
				BlockADBAmount.Opacity = 1.00;
				TextADBAmount.Text = TextForm.SetDollar(0,0);
				DropFillRating(DropADBRating,Profile);
				}
			else
				{
				TextADBAmount.Text = string.Empty;
				DropADBRating.Items.Clear();
				BlockADBAmount.Opacity = 0.25;
				GroupADB.IsEnabled = false;
				}
			}

		private void ResolveHasCR()
			{
			if(CheckCR.IsChecked == true)
				{
				GroupCR.IsEnabled = true;
				BlockCRUnits.Opacity = 1.00;
				TextCRUnits.Text = TextForm.SetInteger(0);
				BlockCRAmount.Opacity = 1.00;
				TextCRYears.Text = TextForm.SetInteger(0);
				BlockCRYears.Opacity = 1.00;
				}
			else
				{
				TextCRUnits.Text = string.Empty;
				BlockCRUnits.Opacity = 0.25;
				TextCRYears.Text = string.Empty;
				BlockCRAmount.Opacity = 0.25;
				GroupCR.IsEnabled = false;
				BlockCRYears.Opacity = 0.25;
				}
			}

		/// <summary>
		/// Only radios that SetupRiderTR enabled are brightened or unchecked, so radios outside the
		/// allowed ages stay dimmed. RadioSelectFirst then picks a default product when the rider
		/// is turned on.
		/// </summary>
		private void ResolveHasTR()
			{
			if(CheckTR.IsChecked == true)
				{
				GroupTR.IsEnabled = true;
				BlockTRAmount.Opacity = 1.00;
				TextTRAmount.Text = TextForm.SetDollar(0,0);
				TextTRYears.Text = TextForm.SetInteger(0);
				if(RadioTRT10.IsEnabled)
					{
					BlockTRT10.Opacity = 1.00;
					}
				if(RadioTRT20.IsEnabled)
					{
					BlockTRT20.Opacity = 1.00;
					}
				RadioSelectFirst(ControlProduct());
				}
			else
				{
				TextTRAmount.Text = string.Empty;
				TextTRYears.Text = string.Empty;
				if(RadioTRT10.IsEnabled)
					{
					RadioTRT10.IsChecked = false;
					BlockTRT10.Opacity = 0.25;
					}
				if(RadioTRT20.IsEnabled)
					{
					RadioTRT20.IsChecked = false;
					BlockTRT20.Opacity = 0.25;
					}
				BlockTRAmount.Opacity = 0.25;
				GroupTR.IsEnabled = false;
				}
			}

		/// <summary>
		/// Unchecking empties air_list, so every entered insured is lost rather than just hidden.
		/// </summary>
		private void ResolveHasAIR()
			{
			if(CheckAIR.IsChecked == true)
				{
				GroupAIR.IsEnabled = true;
				AIRShow(-1);
				BlockAIRMax.Opacity = 1.00;
				}
			else
				{
				air_list.Clear();
				AIRHide();
				BlockAIRMax.Opacity = 0.25;
				GroupAIR.IsEnabled = false;
				}
			}

		private void ResolveHasExtra()
			{
			if(CheckExtra.IsChecked == true)
				{
				PanelExtra.IsEnabled = true;
				TextExtraAmount.Text = TextForm.SetDollar(0,2);
				TextExtraYears.Text = TextForm.SetInteger(0);
				}
			else
				{
				TextExtraAmount.Text = string.Empty;
				TextExtraYears.Text = string.Empty;
				PanelExtra.IsEnabled = false;
				}
			}

		/// <summary>
		/// Builds the term amount hint only when a term radio is selected and a class is chosen.
		/// Otherwise the hint is blanked. Limits come from that product's face range for the class,
		/// and the multiplier comes from the shared profile.
		/// </summary>
		private void ResolveTRAmount()
			{
			string work = string.Empty;
			string tag = RadioNameTagGet(ControlProduct());
			if(tag.Length > 0)
				{
				if(DropClass.SelectedItem != null)
					{
					ProdProfile p = new ProdProfile();
					p.Import(Profile);
					p.Root = "Product(" + tag + ")";
					MyRange r = GetRangeDB(p,MyConvert.ToInt32(DropPull(DropClass)));
					int mult = Profile.GetInt32("TermAmount().MaxMult");
					work = ((StringTable)lang_table)["RiderTRAmount"];
					work = work.Replace("$Min",TextForm.SetDollar(r.Min,0));
					work = work.Replace("$Max",TextForm.SetDollar(r.Max,0));
					work = work.Replace("$Mult",mult.ToString());
					}
				}
			BlockTRAmount.Text = work;
			}

		/// <summary>
		/// For whichever custom radio is checked, it wires new amount and age sliders to their
		/// limits and starts at the maximum age. The premium for that age is pushed to
		/// CustomPremium.
		/// </summary>
		private void ResolveCustom()
			{
			if(RadioCustomMature.IsChecked == true)
				{
				MySlideAmount sa = new MySlideAmount(mature_prem_min,mature_prem_max);
				sa.Hook(this.SlideCustomAmount);
				MySlideAge ga = new MySlideAge(mature_age_min,mature_age_max);
				ga.Hook(this.SlideCustomAge);
				int the_age_use = mature_age_max;
				decimal the_prem_use = CustomMature(the_age_use);
				CustomPremium(the_prem_use);
				}
			if(RadioCustomEndow.IsChecked == true)
				{
				MySlideAmount sa = new MySlideAmount(endow_prem_min,endow_prem_max);
				sa.Hook(this.SlideCustomAmount);
				MySlideAge ga = new MySlideAge(endow_age_min,endow_age_max);
				ga.Hook(this.SlideCustomAge);
				int the_age_use = endow_age_max;
				decimal the_prem_use = CustomEndow(the_age_use);
				CustomPremium(the_prem_use);
				}
			}

		private void AIRDump()
			{
			air_list.Clear();
			}

		/// <summary>
		/// Bubble-sorts air_list by Age, highest first. For equal ages it swaps only when comparing
		/// NameReverse returns exactly 1. The index is passed by reference and follows the packet
		/// it pointed at.
		/// </summary>
		private void AIRSort(ref int index)
			{
			for(int i = air_list.Count - 1;i > 0;i--)
				{
				for(int j = 0;j < i;j++)
					{
					Packet p1 = (Packet)air_list[j];
					Packet p2 = (Packet)air_list[j + 1];
					bool flag = false;
					int i1 = p1.GetInt32("Age");
					int i2 = p2.GetInt32("Age");
					if(i1 == i2)
						{
						string s1 = p1.GetString("NameReverse");
						string s2 = p2.GetString("NameReverse");
						switch(string.Compare(s1,s2))
							{
							case 0:
								break;
							case 1:
								flag = true;
								break;
							default:
								break;
							}
						}
					else if(i1 < i2)
						{
						flag = true;
						}
					if(flag)
						{
						air_list[j] = p2;
						air_list[j + 1] = p1;
						//keep the index attached to the movement
						if(j == index)
							{
							index = index + 1;
							}
						else if(j + 1 == index)
							{
							index = index - 1;
							}
						}
					}
				}
			}

		/// <summary>
		/// Removes packets from the end until the count is no more than "AIR().Maximum". For
		/// example, 7 packets with a maximum of 5 lose rows 6 and 5. A maximum of zero or less
		/// empties the list.
		/// </summary>
		private void AIRMax()
			{
			int the_max = Profile.GetInt32("AIR().Maximum");
			for(int i = air_list.Count;i > the_max;i--)
				{
				air_list.RemoveAt(i - 1);
				}
			}

		private void AIRHide()
			{
			LedgerAIR.Reset();
			PushAIRAdd.IsEnabled = false;
			PushAIREdit.IsEnabled = false;
			PushAIRDelete.IsEnabled = false;
			}

		/// <summary>
		/// Redraws the ledger between Suspend and Resume. Row 1 holds the headings at 1.5 times the
		/// scaled font, and packet i goes to row HeadingSize + i + 1, so the first packet is on row
		/// 2. Sex must be 0 or 1 and Class 0 to 2, because they index the label arrays directly.
		/// Add stays enabled only while the count is below the AIR maximum. Edit and Delete need at
		/// least one row.
		/// </summary>
		private void AIRShow(int index)
			{
			LedgerAIR.Suspend();
			LedgerAIR.Reset();
			LedgerAIR.Effects = true;
			LedgerAIR.AutoSelect = LedgerAutoSelect.X;
			float font_scale = GetFontScale();
			LedgerAIR.FontName = LedgerAIR.Font.Name;
			LedgerAIR.FontSize = (int)(LedgerAIR.Font.Size * font_scale * 1.50F);
			LedgerAIR.FontBold = true;
			LedgerAIR.CellAlignX = TextAlignX.LEFT;
			LedgerAIR[1,1] = ((StringTable)lang_table)["LedgerAIRName"];
			LedgerAIR[2,1] = ((StringTable)lang_table)["LedgerAIRSex"];
			LedgerAIR[3,1] = ((StringTable)lang_table)["LedgerAIRAge"];
			LedgerAIR[4,1] = ((StringTable)lang_table)["LedgerAIRClass"];
			LedgerAIR[5,1] = ((StringTable)lang_table)["LedgerAIRAmount"];
			LedgerAIR.YSize(1,LedgerAIR.YAuto(1));
			LedgerAIR.HeadingSize = 1;
			int the_count = air_list.Count;
			if(the_count > 0)
				{
				string[] fmt_sex = new string[2]
					{
					((StringTable)lang_table)["SexName0"],
					((StringTable)lang_table)["SexName1"]
					};
				string[] fmt_class = new string[3]
					{
					((StringTable)lang_table)["ClassName0"],
					((StringTable)lang_table)["ClassName1"],
					((StringTable)lang_table)["ClassName2"]
					};
				LedgerAIR.FontName = LedgerAIR.Font.Name;
				LedgerAIR.FontSize = (int)(LedgerAIR.Font.Size * font_scale * 1.35F);
				LedgerAIR.FontBold = false;
				for(int i = 0;i < the_count;i++)
					{
					int j = LedgerAIR.HeadingSize + i + 1;
					Packet p = (Packet)air_list[i];
					LedgerAIR.CellAlignX = TextAlignX.LEFT;
					LedgerAIR[1,j] = p.GetString("NameReverse");
					LedgerAIR[2,j] = fmt_sex[p.GetInt32("Sex")];
					int the_age = p.GetInt32("Age");
					LedgerAIR[3,j] = the_age.ToString();
					LedgerAIR.CellAlignX = TextAlignX.LEFT;
					LedgerAIR[4,j] = fmt_class[p.GetInt32("Class")];
					LedgerAIR.CellAlignX = TextAlignX.RIGHT;
					LedgerAIR[5,j] = TextForm.SetDollar(p.GetDecimal("Amount"),0);
					LedgerAIR.YSize(j,LedgerAIR.YAuto(j));
					}
				LedgerAIR.SelectedY = index;
				LedgerAIR.XSize(1,(int)(170 * font_scale));
				LedgerAIR.XSize(2,(int)(60 * font_scale));
				LedgerAIR.XSize(3,(int)(40 * font_scale));
				LedgerAIR.XSize(4,(int)(140 * font_scale));
				LedgerAIR.XSize(5,(int)(70 * font_scale));
				if(the_count < Profile.GetInt32("AIR().Maximum"))
					{
					PushAIRAdd.IsEnabled = true;
					}
				else
					{
					PushAIRAdd.IsEnabled = false;
					}
				PushAIREdit.IsEnabled = true;
				PushAIRDelete.IsEnabled = true;
				}
			else
				{
				PushAIRAdd.IsEnabled = true;
				PushAIREdit.IsEnabled = false;
				PushAIRDelete.IsEnabled = false;
				}
			LedgerAIR.Resume();
			}

		/// <summary>
		/// Returns the ItemData of the selected ProfileItem, or null when nothing is selected.
		/// </summary>
		private object DropPull(ComboBox drop)
			{
			object result = null;
			if(drop.SelectedItem != null)
				{
				result = ((ProfileItem)drop.SelectedItem).ItemData;
				}
			return result;
			}

		/// <summary>
		/// Does nothing for a disabled or empty combo. Otherwise it selects the first item whose
		/// ItemData equals the_by, falling back to index 0 when the_by is null or not found. A
		/// rebuilt list therefore always ends up with a selection.
		/// </summary>
		private void DropFind(ComboBox drop, object the_by)
			{
			if(drop.IsEnabled)
				{
				int n = drop.Items.Count;
				if(n > 0)
					{
					int index = 0;
					if(the_by != null)
						{
						for(int i = 0; i < n;i++)
							{
							if(((ProfileItem)drop.Items[i]).ItemData.Equals(the_by))
								{
								index = i;
								break;
								}
							}
						}
					drop.SelectedIndex = index;
					}
				}
			}

		/// <summary>
		/// Lists each company once, taking the first UL record found for that company key. The walk
		/// re-roots the shared Profile to each record, so Root is saved and restored around it; any
		/// code that reads Profile in between sees the changed Root.
		/// </summary>
		private void DropFillCompany(ComboBox drop)
			{
			// remember the enum value
			object save = null;
			if(drop.SelectedItem != null)
				{
				save = ((ProfileItem)drop.SelectedItem).ItemData;
				}
			drop.Items.Clear();
			// remove dupes - remove disabled/expired
			Hashtable my_dupes = new Hashtable();
			DateTime now = DateTime.Today;// date only - ignored time
			string save_root = Profile.Root;
			Profile.Root = string.Empty;
			string[] keys = Profile.ListRecord(string.Empty);
			int n = keys.Length;
			for(int i = 0;i < n;i++)
				{
				Profile.Root = keys[i];
				string the_class = Profile.GetString("Class");
				if(the_class == "UL")
					{
					string the_type = Profile.GetString("Type");
					bool ignore_this = false;
					// Outside HomeOffice, a record is kept only if DateOn is a date on or before
					// today and DateOff is either not a date or later than today. A record without
					// a DateOn date is always skipped.
					if(!HomeOffice)
						{
						object on = Profile.GetData("DateOn");
						object off = Profile.GetData("DateOff");
						if(on is DateTime && now >= (DateTime)on)
							{
							if(off is DateTime && now >= (DateTime)off)
								{
								ignore_this = true;
								}
							}
						else
							{
							ignore_this = true;
							}
						}
					if(!ignore_this)
						{
						string the_company = Profile.GetString("Company");
						bool exclude = false;
						// Outside HomeOffice, the company whose key matches this fixed code,
						// ignoring case, is left out.
						if(!HomeOffice && string.Compare(the_company,"IAP",true) == 0)
							{
							exclude = true;
							}
						if(!exclude)
							{
							if(!my_dupes.ContainsKey(the_company))
								{
								my_dupes.Add(the_company,null);
								string the_name = Profile.GetString("Company().Name");
								drop.Items.Add(new ProfileItem(the_name,the_company));
								}
							}
						}
					}
				}
			Profile.Root = save_root;
			DropFind(drop,save);
			}

		/// <summary>
		/// Adds one entry per payment mode whose profile flag at prefix plus the mode key equals
		/// exactly 1, in the fixed order month, quarter, year, per-year payment, then restores the
		/// earlier choice if it is still offered.
		/// </summary>
		private void DropFillModePrem(ComboBox drop, ProdProfile p, string prefix)
			{
			// remember the enum value
			object save = null;
			if(drop.SelectedItem != null)
				{
				save = ((ProfileItem)drop.SelectedItem).ItemData;
				}
			drop.Items.Clear();
			if(p.GetInt32(prefix + IndexerMode[ModeIndex.MODAL_PER_MONTH]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ModePrem0"],ModeIndex.MODAL_PER_MONTH));
				}
			if(p.GetInt32(prefix + IndexerMode[ModeIndex.MODAL_PER_QUARTER]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ModePrem1"],ModeIndex.MODAL_PER_QUARTER));
				}
			if(p.GetInt32(prefix + IndexerMode[ModeIndex.MODAL_PER_YEAR]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ModePrem2"],ModeIndex.MODAL_PER_YEAR));
				}
			if(p.GetInt32(prefix + IndexerMode[ModeIndex.PAY_PER_YEAR]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ModePrem3"],ModeIndex.PAY_PER_YEAR));
				}
			DropFind(drop,save);
			}

		/// <summary>
		/// Uses the same flag check and order as DropFillModePrem, but with the withdrawal labels.
		/// </summary>
		private void DropFillModeWith(ComboBox drop, ProdProfile p, string prefix)
			{
			// remember the enum value
			object save = null;
			if(drop.SelectedItem != null)
				{
				save = ((ProfileItem)drop.SelectedItem).ItemData;
				}
			drop.Items.Clear();
			if(p.GetInt32(prefix + IndexerMode[ModeIndex.MODAL_PER_MONTH]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ModeWith0"],ModeIndex.MODAL_PER_MONTH));
				}
			if(p.GetInt32(prefix + IndexerMode[ModeIndex.MODAL_PER_QUARTER]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ModeWith1"],ModeIndex.MODAL_PER_QUARTER));
				}
			if(p.GetInt32(prefix + IndexerMode[ModeIndex.MODAL_PER_YEAR]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ModeWith2"],ModeIndex.MODAL_PER_YEAR));
				}
			if(p.GetInt32(prefix + IndexerMode[ModeIndex.PAY_PER_YEAR]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ModeWith3"],ModeIndex.PAY_PER_YEAR));
				}
			DropFind(drop,save);
			}

		/// <summary>
		/// Each class is offered only when the_age has reached that class's minimum age and its
		/// class flag is 1. The display order is normal, preferred, then standard, each with its
		/// own label key.
		/// </summary>
		private void DropFillClass(ComboBox drop, ProdProfile p, int the_age)
			{
			// remember the enum value
			object save = null;
			if(drop.SelectedItem != null)
				{
				save = ((ProfileItem)drop.SelectedItem).ItemData;
				}
			drop.Items.Clear();
			// this.age >= AgePerClass(Min).NORMAL && Class().NORMAL == 1
			if(the_age >= p.GetInt32("AgePerClass(Min)." + IndexerClass[OvClass.NORMAL]) && p.GetInt32("Class()." + IndexerClass[OvClass.NORMAL]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ClassName1"],OvClass.NORMAL));
				}

			if(the_age >= p.GetInt32("AgePerClass(Min)." + IndexerClass[OvClass.PREFERRED]) && p.GetInt32("Class()." + IndexerClass[OvClass.PREFERRED]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ClassName2"],OvClass.PREFERRED));
				}

			if(the_age >= p.GetInt32("AgePerClass(Min)." + IndexerClass[OvClass.STANDARD]) && p.GetInt32("Class()." + IndexerClass[OvClass.STANDARD]) == 1)
				{
				drop.Items.Add(new ProfileItem(((StringTable)lang_table)["ClassName0"],OvClass.STANDARD));
				}
			DropFind(drop,save);
			}

		/// <summary>
		/// Offers levels 0 to 16, 17 items in all, with 0 shown as "None"; the previous level is
		/// restored when present.
		/// </summary>
		private void DropFillTable(ComboBox drop, ProdProfile p)
			{
			// remember the enum value
			object save = null;
			if(drop.SelectedItem != null)
				{
				save = ((ProfileItem)drop.SelectedItem).ItemData;
				}
			drop.Items.Clear();
			int i;
			for(i = 0;i <= 16;i++)
				{
				string work = i.ToString();
				if(i == 0)
					{
					work = "None";
					}
				drop.Items.Add(new ProfileItem(work,i));
				}
			DropFind(drop,save);
			}

		private void DropFillRating(ComboBox drop, ProdProfile p)
			{
			// remember the enum value
			object save = null;
			if(drop.SelectedItem != null)
				{
				save = ((ProfileItem)drop.SelectedItem).ItemData;
				}
			drop.Items.Clear();
			int i;
			for(i = 0;i <= 16;i++)
				{
				string work = i.ToString();
				if(i == 0)
					{
					work = "None";
					}
				drop.Items.Add(new ProfileItem(work,i));
				}
			DropFind(drop,save);
			}

		/// <summary>
		/// Runs once until it succeeds: a company key and at least one product are required. On a
		/// Validation error it resets the trace indent taken before the try, since the throw can
		/// skip matching Out calls. It then switches to the error's tab, focuses its control, shows
		/// the message if there is one, and raises Click when that control is a Button. It returns
		/// false, leaving ValidCompany unset so the next call retries.
		/// </summary>
		private bool DoCompany()
			{
			DoTrace.In();
			DoTrace.Tag("DoCompany()");
			if(!ValidCompany)
				{
				QuoteDirty = true;
				int trace_level = DoTrace.indent;
				try
					{
					if(CompanyKey.Length > 0)
						{
						if(ProductList.Count > 0)
							{
							ValidCompany = true;
							}
						else
							{
							throw new Validation(((StringTable)lang_table)["ValidCompany"],TextAgentNumber);
							}
						}
					else
						{
						throw new Validation(((StringTable)lang_table)["ValidAgentCompany"],TextAgentNumber);
						}
					}
				catch(Validation e)
					{
					DoTrace.Tag("VALIDATION - " + e.Message);
					DoTrace.indent = trace_level;
					TabMain.SelectedItem = e.WindowTab;
					e.WindowControl.Focus();
					if(e.Message.Length > 0)
						{
						string heading = ((StringTable)lang_table)["ValidHeading"];
						MyMessageBox.Show(this,e.Message,heading,MessageBoxButton.OK,MessageBoxImage.Warning,GetFontScale(),GetLangElement());
						}
					if(e.WindowControl is Button)
						{
						RoutedEventArgs new_event = new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent);
						e.WindowControl.RaiseEvent(new_event);
						}
					}
				}
			DoTrace.Out();
			return ValidCompany;
			}

		/// <summary>
		/// Validates the company first and stops if that fails. ValidProduct is set only after
		/// PullDataProduct(false) returns without a Validation error, so a failed pull is retried
		/// on the next call. Errors are handled in the same way as in DoCompany.
		/// </summary>
		private bool DoProduct()
			{
			DoTrace.In();
			DoTrace.Tag("DoProduct()");
			if(!ValidProduct)
				{
				if(DoCompany())
					{
					QuoteDirty = true;
					int trace_level = DoTrace.indent;
					try
						{
						PullDataProduct(false);
						ValidProduct = true;
						}
					catch(Validation e)
						{
						DoTrace.Tag("VALIDATION - " + e.Message);
						DoTrace.indent = trace_level;
						TabMain.SelectedItem = e.WindowTab;
						e.WindowControl.Focus();
						if(e.Message.Length > 0)
							{
							string heading = ((StringTable)lang_table)["ValidHeading"];
							MyMessageBox.Show(this,e.Message,heading,MessageBoxButton.OK,MessageBoxImage.Warning,GetFontScale(),GetLangElement());
							}
						if(e.WindowControl is Button)
							{
							RoutedEventArgs new_event = new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent);
							e.WindowControl.RaiseEvent(new_event);
							}
						}
					}
				}
			DoTrace.Out();
			return ValidProduct;
			}
		}
	}

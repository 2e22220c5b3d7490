/*
 * Runs the shipped show files and their External modules from the program folder against packets
 * built in the test. Case and UL1Case build the data bank a module reads and writes: DataPerson,
 * DataProduct and DataIn, plus, for UL1, per-age arrays and a Guidelines packet from the ULCalc
 * module. Module tests call one action at a time through ExternalLoad and read back what it wrote
 * into the bank. The Present and FormShow tests drive whole shows slide by slide, and the last
 * test checks every show's routing against its own slides.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>The External modules through ExternalLoad, and the shows through Present.</summary>
    public class PresentTests
    {
        /// <summary>
        /// The bank holds three sub-packets, and only the person's name, age and sex are filled, so
        /// modules see an empty product and an empty input.
        /// </summary>
        static Packet Case(int age)
        {
            Packet person = new Packet();
            person["ClientNameFirst"] = "Ann";
            person["ClientNameLast"] = "Lee";
            person["ClientAge"] = age;
            person["ClientSex"] = 1;
            Packet bank = new Packet();
            bank["DataProduct"] = new Packet();
            bank["DataPerson"] = person;
            bank["DataIn"] = new Packet();
            return bank;
        }

        // A 45-year-old female nonsmoker on the shipped UL1 product, as the window hands it in.
        static Packet UL1Case()
        {
            // The arrays run from 0 to 119 and are read back by age, for example index 45 for the
            // start age and index 99 for the last year.
            Packet bank = Case(45);
            Packet product = bank.GetPacket("DataProduct");
            product["ProductIndex"] = "UL1";
            product["ProductName"] = "Universal Life";
            product["ProductClass"] = "UL";
            bank.GetPacket("DataPerson")["ClientStateCode"] = "TX";
            Packet din = bank.GetPacket("DataIn");
            din["Class"] = 1;
            din["AgeStart"] = 45;
            din["AgeStop"] = 100;
            din["ModePrem"] = 3;
            din["ModeWith"] = 0;
            for (int j = 0; j < 120; j++)
            {
                din["DBA", j] = 250000m;
                din["DBO", j] = 1;
                din["MP", j] = 150m;
                din["MW", j] = 0m;
            }
            // Guidelines are computed once here by the ULCalc module on the UL1 record of the
            // product file, then stored in DataIn so the module actions find them there.
            ProdProfile profile = new ProdProfile();
            profile.LoadResource(ProgramFolder.Path + "Product_UL.NETRes");
            profile.Root = "Product(UL1)";
            Packet guidelines = new Packet();
            ProdCalcLoad.Invoke(ProgramFolder.Path, "ULCalc", profile, bank.GetPacket("DataPerson"), din, guidelines, "Guidelines");
            din["Guidelines"] = guidelines;
            return bank;
        }

        static void Run(string module, Packet bank, string action)
        {
            // ExternalLoad loads the named module from the program folder and runs the action,
            // which reads and writes the bank in place.
            ExternalLoad.Invoke(ProgramFolder.Path, module, bank, action);
        }

        [Fact]
        public void ClassModuleWritesTheRejectionAndTheClass()
        {
            // Setup fills default answers such as HeightFeet. TobaccoYes 0 then sends the show to
            // the smoker rejection and sets class 0.
            Packet bank = Case(45);
            Run("UL_Class", bank, "Setup");
            Assert.Equal("5", bank.GetString("HeightFeet"));

            bank["TobaccoYes"] = 0;
            Run("UL_Class", bank, "Tobacco");
            Assert.Equal("No Qualify Smoker", bank.GetString("Next_Slide"));
            Assert.Equal(0, bank.GetPacket("DataIn").GetInt32("Class"));

            // At 5 feet 6 inches a weight of 200 passes with no Next_Slide, while 201 rejects to
            // "No Qualify Standard" and sets class 1. An age of 17 fails the age test.
            bank = Case(45);
            bank["HeightFeet"] = "5";
            bank["HeightInches"] = "6";
            bank["Weight"] = "200";
            Run("UL_Class", bank, "Weight");
            Assert.False(bank.TestValue("Next_Slide"));
            bank["Weight"] = "201";
            Run("UL_Class", bank, "Weight");
            Assert.Equal("No Qualify Standard", bank.GetString("Next_Slide"));
            Assert.Equal(1, bank.GetPacket("DataIn").GetInt32("Class"));

            bank = Case(17);
            Run("UL_Class", bank, "AgeTest");
            Assert.Equal("No Qualify Age", bank.GetString("Next_Slide"));
        }

        [Fact]
        public void LoaderErrorsNameTheModule()
        {
            // An unknown action and a missing module both throw Exception, and the message starts
            // with the loader's name followed by the module and the cause.
            Exception x = Assert.Throws<Exception>(() => Run("UL_Class", Case(45), "Nothing"));
            Assert.StartsWith("ExternalLoad.Invoke - Error in class \"UL_Class\"", x.Message);
            Assert.Contains("Unknown action \"Nothing\"", x.Message);

            x = Assert.Throws<Exception>(() => Run("UL_Missing", Case(45), "Setup"));
            Assert.StartsWith("ExternalLoad.Invoke - Cannot load file", x.Message);
        }

        [Fact]
        public void NeedsAnalysisTurnsNeedsIntoAFaceAndThreePremiums()
        {
            // Setup turns class 1 into the text "NONSMOKER STANDARD". With the default answers,
            // Verify moves on to "Agreement" with a face of 297000. A monthly amount of 50 sends
            // the user back to "Fill in Amount 2b", while 1500 passes.
            Packet bank = UL1Case();
            Run("UL_Simple_Needs_Analysis", bank, "Setup");
            Assert.Equal("NONSMOKER STANDARD", bank.GetString("Class"));
            Run("UL_Simple_Needs_Analysis", bank, "Verify");
            Assert.Equal("Agreement", bank.GetString("Next2"));
            decimal face = TextForm.GetDecimal(bank.GetString("FaceAmount1"));
            Assert.Equal(297000m, face);
            bank["MonthlyCheck"] = "50";
            Run("UL_Simple_Needs_Analysis", bank, "Verify");
            Assert.Equal("Fill in Amount 2b", bank.GetString("Next2"));
            bank["MonthlyCheck"] = "1500";
            Run("UL_Simple_Needs_Analysis", bank, "Verify");

            // CalcOptions writes three premiums whose order is checked rather than their values,
            // and the DataGA case it builds uses death benefit option 1 at age 45.
            Run("UL_Simple_Needs_Analysis", bank, "CalcOptions");
            decimal map = TextForm.GetDecimal(bank.GetString("MAP"));
            decimal tap = TextForm.GetDecimal(bank.GetString("TAP"));
            decimal gap = TextForm.GetDecimal(bank.GetString("GAP"));
            Assert.True(0 < map && map <= tap && map < gap, map + " " + tap + " " + gap);
            Assert.True(bank.GetInt32("MA") < bank.GetInt32("TA"), bank.GetString("MA") + " " + bank.GetString("TA"));
            Assert.Equal(1, bank.GetPacket("DataGA").GetInt32("DBO", 45));

            // With optPayment 1, the Exit action writes TAP as the modal premium at age 45 and the
            // face as the death benefit at age 99.
            bank["optPayment"] = 1;
            Run("UL_Simple_Needs_Analysis", bank, "Exit");
            Assert.Equal(tap, bank.GetPacket("DataIn").GetDecimal("MP", 45));
            Assert.Equal(face, bank.GetPacket("DataIn").GetDecimal("DBA", 99));
        }

        [Fact]
        public void EighthWonderRoutesByPremiumAndAgeAndProjectsTheMaximum()
        {
            // Setup sets Skip to "1" and a V3_10 figure of 134.39; checking chkJump then turns
            // Skip into "Calc".
            Packet bank = UL1Case();
            Run("UL_Eighth_Wonder", bank, "Setup");
            Assert.Equal("1", bank.GetString("Skip"));
            Assert.Equal(134.39m, TextForm.GetDecimal(bank.GetString("V3_10")));
            bank["chkJump"] = true;
            Run("UL_Eighth_Wonder", bank, "Skip");
            Assert.Equal("Calc", bank.GetString("Skip"));

            // With a lump sum of 3000, a periodic premium of 50 gives X "0" and a premium of 200
            // gives X "2".
            bank["LumpSum"] = "3000";
            bank["PeriodicPremium"] = "50";
            Run("UL_Eighth_Wonder", bank, "MorePrem");
            Assert.Equal("0", bank.GetString("X"));
            bank["PeriodicPremium"] = "200";
            Run("UL_Eighth_Wonder", bank, "MorePrem");
            Assert.Equal("2", bank.GetString("X"));

            // At a rate of 4 the savings table starts at 5150 in year 1 and reaches 7790 in year
            // 15.
            bank["iRate"] = "4";
            Run("UL_Eighth_Wonder", bank, "CalcSavings");
            Assert.Equal(5150m, TextForm.GetDecimal(bank.GetString("Net1")));
            // Year 15 is the fifteenth year of compounding.
            Assert.Equal(7790m, TextForm.GetDecimal(bank.GetString("Net15")));
            Run("UL_Eighth_Wonder", bank, "Next");
            Assert.Equal("9", bank.GetString("N25"));
            // CalcMAX projects a positive face. An action name the module does not list still runs
            // without throwing, leaves the person packet as it was, and shows cash values rising
            // from year 10 to year 20.
            Run("UL_Eighth_Wonder", bank, "CalcMAX");
            Assert.True(TextForm.GetDecimal(bank.GetString("FaceAmount1")) > 0);
            Run("UL_Eighth_Wonder", bank, "AnyAction");
            Assert.Equal("Ann", bank.GetPacket("DataPerson").GetString("ClientNameFirst"));
            Assert.True(TextForm.GetDecimal(bank.GetString("CCV20")) > TextForm.GetDecimal(bank.GetString("CCV10")));
        }

        [Fact]
        public void PartnershipComparesTheTaxedAccountWithTheSinglePremium()
        {
            // The savings table reads 25563, 34137 and 34905 in years 1, 14 and 15, and AT is
            // shown as "2.25 %".
            Packet bank = UL1Case();
            Run("UL_FamilyLifeInsurancePartnership", bank, "Setup");
            Run("UL_FamilyLifeInsurancePartnership", bank, "CalcSavings");
            Assert.Equal(25563m, TextForm.GetDecimal(bank.GetString("Net1")));
            Assert.Equal(34137m, TextForm.GetDecimal(bank.GetString("Net14")));
            Assert.Equal(34905m, TextForm.GetDecimal(bank.GetString("Net15")));
            Assert.Equal("2.25 %", bank.GetString("AT"));

            // CalcMEC puts its face into DataIn as the death benefit at age 50 with option 2, and
            // keeps the Guidelines packet there.
            Run("UL_FamilyLifeInsurancePartnership", bank, "CalcMEC");
            decimal face = TextForm.GetDecimal(bank.GetString("FaceAmount1"));
            Assert.True(face > 25000m, face.ToString());
            Packet din = bank.GetPacket("DataIn");
            Assert.Equal(face, din.GetDecimal("DBA", 50));
            Assert.Equal(2, din.GetInt32("DBO", 50));
            Assert.True(din.TestValue("Guidelines"));
        }

        [Fact]
        public void DesignerBranchesToThePlanAndHandsTheChosenOneBack()
        {
            Packet bank = UL1Case();
            // With PlanOptions 0, Branch routes to the lowest-premium slides. LowPremCalc labels
            // options from A, ending in "10 YEAR TERM", to E, ending in "250,000 LEVEL". Choosing
            // index 4 on exit copies Data_E whole into DataIn, which the test compares through
            // markup.
            Run("UL_Designer", bank, "Setup");
            Assert.Equal(0, bank.GetInt32("PlanOptions"));
            Run("UL_Designer", bank, "Branch");
            Assert.Equal("Lowest Premium", bank.GetString("Next"));
            Assert.Equal("Lowest Premium Solution", bank.GetString("NextPrem"));

            Run("UL_Designer", bank, "LowPremCalc");
            Assert.EndsWith("10 YEAR TERM", bank.GetString("PremOptA"));
            Assert.EndsWith("250,000 LEVEL", bank.GetString("PremOptE"));
            bank["optLowPrem"] = 4;
            Run("UL_Designer", bank, "Exit_LowPrem");
            Assert.Equal(bank.GetPacket("Data_E").MarkupOut(true), bank.GetPacket("DataIn").MarkupOut(true));

            // PlanOptions 3 routes to MaxCV, and Verify stays there until both the lump sum and
            // the premium are filled in.
            bank["PlanOptions"] = 3;
            Run("UL_Designer", bank, "Branch");
            Assert.Equal("MaxCV", bank.GetString("Next"));
            bank["MaxCVLump"] = "500";
            Run("UL_Designer", bank, "Verify");
            Assert.Equal("MaxCV", bank.GetString("Next"));
            bank["MaxCVPrem"] = "100";
            Run("UL_Designer", bank, "Verify");
            Assert.Equal("MaxCV Solution2", bank.GetString("Next"));
        }

        /// <summary>
        /// RPath points the show at the program folder, where its modules are loaded from.
        /// </summary>
        static Present Show(string name)
        {
            Present show = new Present();
            show.FileIn(ProgramFolder.Path + name + ".NETPresent");
            show.RPath = ProgramFolder.Path;
            return show;
        }

        [Fact]
        public void ClassShowEndsOnTheSlideTheAnswersImply()
        {
            Present show = Show("UL_Class");
            Packet bank = Case(45);
            // Start returns the index of the first slide, and Fill replaces the placeholders in a
            // slide's text with the bank's values. Forward returns the index of the slide that the
            // bank's answers lead to.
            int at = show.Start(bank);
            Assert.Equal("Welcome", show.Slide(at).Name);
            Assert.StartsWith("A few questions about Ann Lee, age 45, find", Present.Fill(bank, show.Slide(at).Text));

            at = show.Forward(bank, at);
            bank["TobaccoYes"] = 0;
            at = show.Forward(bank, at);
            Assert.Equal("No Qualify Smoker", show.Slide(at).Name);
            // This rejection slide can finish the show, and its text shows the class the module
            // set.
            Assert.True(show.CanFinish(at));
            Assert.Contains("(class 0)", Present.Fill(bank, show.Slide(at).Text));

            // Back on the tobacco slide a "No" clears the earlier route.
            at = show.Find("Tobacco");
            bank["TobaccoYes"] = 1;
            at = show.Forward(bank, at);
            Assert.Equal("Height and Weight", show.Slide(at).Name);
            // "Height and Weight" cannot finish the show. The loop answers the first field of
            // every choice slide with 1 until a slide has no next; with a weight of 150 it ends on
            // "Qualify Preferred" with class 2.
            Assert.False(show.CanFinish(at));
            bank["Weight"] = "150";
            while (show.HasNext(at))
            {
                if (show.Slide(at).Fields.Count > 0 && ((PresentField)show.Slide(at).Fields[0]).Kind == "Choice")
                    bank[((PresentField)show.Slide(at).Fields[0]).Key] = 1;
                at = show.Forward(bank, at);
            }
            Assert.Equal("Qualify Preferred", show.Slide(at).Name);
            Assert.Equal(2, bank.GetPacket("DataIn").GetInt32("Class"));
        }

        static Control Named(Form form, string name)
        {
            // Find searches the whole control tree and the first match is taken; a missing name
            // throws.
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void FormShowPlaysAShowAndFinishHandsTheClassBack()
        {
            // The form loads the same class show, gets an empty InitFile as its Init parent, and
            // uses the 45-year-old case as its bank.
            FormShow form = new FormShow();
            form.RPath = ProgramFolder.Path;
            form.Init.Parent = new InitFile();
            form.DataBank = Case(45);
            form.TheShow.FileIn(ProgramFolder.Path + "UL_Class.NETPresent");
            string title = null;
            // The handler runs once the form is on screen. It clicks Next past the welcome, checks
            // the first radio button of the first field, clicks Next again, reads the title and
            // clicks Finish. The queued close runs after those clicks and closes the form only if
            // Finish left it open, so DoShow returns without a user.
            form.Shown += delegate
            {
                ((Button)Named(form, "PushNext")).PerformClick();
                ((RadioButton)Named(form, "PanelFields").Controls[0].Controls[0]).Checked = true;
                ((Button)Named(form, "PushNext")).PerformClick();
                title = Named(form, "LabelTitle").Text;
                ((Button)Named(form, "PushFinish")).PerformClick();
                form.BeginInvoke((MethodInvoker)delegate { if (form.Visible) form.Close(); });
            };
            // The first radio answer stores 0 in TobaccoYes, so the show ends on the smoker route
            // and hands class 0 back in the bank.
            Assert.Equal(DialogResult.OK, form.DoShow());
            Assert.Equal("Smoker", title);
            Assert.Equal(0, form.DataBank.GetInt32("TobaccoYes"));
            Assert.Equal(0, form.DataBank.GetPacket("DataIn").GetInt32("Class"));
        }

        [Fact]
        public void EveryShowInTheProgramFolderIsListed()
        {
            // Exactly five UL_ shows are expected, in addition to the tutorial show in the Help
            // folder.
            string[] file = Directory.GetFiles(ProgramFolder.Path, "UL_*.NETPresent");
            Assert.Equal(5, file.Length);
            Assert.Equal("Universal Life Tutorial", new ShowItem(ProgramFolder.Path + "Help/Tutor_UL.NETPresent").the_title);
            foreach (string f in file)
            {
                ShowItem item = new ShowItem(f);
                Assert.Equal(Path.GetFileNameWithoutExtension(f), item.the_name);
                Assert.NotEqual("", item.the_title);
                Present show = Show(item.the_name);
                // Every Next target must name a slide of the same show, and any slide with Enter
                // or Leave actions needs the show's Module to equal the show's own name.
                foreach (PresentSlide s in show.Slides)
                {
                    if (s.Next.Length > 0) Assert.True(show.Find(s.Next) >= 0, item.the_name + ": " + s.Next);
                    if (s.Enter.Length + s.Leave.Length > 0) Assert.Equal(item.the_name, show.Module);
                }
            }
        }
    }
}

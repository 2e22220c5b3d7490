/*
 * Exercises the UL calculator plug-in through ProdCalcLoad.Invoke in the way the product window
 * uses it. Profile loads Product_UL.NETRes rooted at Product(UL1), Person and In build the client
 * and input Packets, and Calc runs one named action and returns its output Packet. Most actions
 * here follow a Guidelines run, which WithGuidelines performs and attaches to din["Guidelines"].
 * Refusals arrive as exceptions, but ULCalc first shows a message box, which CalcError closes from
 * a second thread. One test repeats the Guidelines calculation through ServiceStandIn and compares
 * the results with a local run.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The UL calculator as the product window and the interview modules reach it: the shipped
    /// Product_UL profile, ProdCalcLoad.Invoke on the built ULCalc.DLL and its rate archives.
    /// </summary>
    public class ULCalcTests
    {
        /// <summary>
        /// Each call builds a new profile, so a test that changes Root cannot affect another test.
        /// </summary>
        static ProdProfile Profile()
        {
            ProdProfile p = new ProdProfile();
            p.LoadResource(ProgramFolder.Path + "Product_UL.NETRes");
            p.Root = "Product(UL1)";
            return p;
        }

        static Packet Person(int age, int sex, string state)
        {
            Packet person = new Packet();
            person["ClientAge"] = age;
            person["ClientSex"] = sex;
            person["ClientStateCode"] = state;
            return person;
        }

        /// <summary>
        /// DBO is fixed at 1 and ModeWith at 0. GuidelinePremiumsAreOrdered treats ModePrem 3 as 12
        /// payments a year and the other mode it uses, 2, as 4.
        /// </summary>
        static Packet In(int the_class, decimal face, int mode)
        {
            Packet din = new Packet();
            din["Class"] = the_class;
            din["DBA"] = face;
            din["DBO"] = 1;
            din["ModePrem"] = mode;
            din["ModeWith"] = 0;
            return din;
        }

        static Packet Calc(Packet person, Packet din, string action)
        {
            return Calc(ProgramFolder.Path, person, din, action);
        }

        static Packet Calc(string dir, Packet person, Packet din, string action)
        {
            ProdProfile p = Profile();
            Packet dout = new Packet();
            // The calculator's assembly name comes from the profile's ObjCalc, and dir is the
            // folder it is loaded from; ValuesWriteDebugListingWhenAsked passes a copy of that
            // folder.
            ProdCalcLoad.Invoke(dir, p.GetString("ObjCalc"), p, person, din, dout, action);
            return dout;
        }

        // Guidelines for the case, handed in as the window does before Values, Find and the rest.
        static Packet WithGuidelines(Packet person, Packet din)
        {
            Packet g = new Packet();
            // The Guidelines output is imported into g, which is attached to din for later actions
            // and returned so the test can read TMP, MMP and the other premiums.
            g.Import(Calc(person, din, "Guidelines"));
            din["Guidelines"] = g;
            return g;
        }

        [Fact]
        public void GetInfoReadsProfileAndRates()
        {
            // The action is written getinfo here and GetInfo below, and both spellings are
            // expected to work.
            Packet o = Calc(Person(45, 0, "TX"), In(1, 250000m, 3), "getinfo");

            Assert.Equal(45, o["AgeStart"]);
            Assert.Equal(100, o["AgeStop"]);
            Assert.Equal(3.00m, o["GRate"]);
            Assert.Equal(4.50m, o["IRate"]);
            Assert.Equal(true, o["HasBRB"]);
            Assert.Equal(11, o["BRBYear"]);
            Assert.Equal(20, o["GYears"]);
            Assert.Equal(64, o["GAge"]);
            Assert.Equal(true, o["Active"]);
            Assert.Equal(true, o["StateApproval"]);
            Assert.Equal(18, o["AgeMin"]);
            Assert.Equal(75, o["AgeMax"]);
            // Standard class falls back on Face(); preferred has its own limits.
            Assert.Equal(50000m, o.GetDecimal("DBAMin"));
            Assert.Equal(5000000m, o.GetDecimal("DBAMax"));
            Assert.Equal(100000m, Calc(Person(45, 0, "TX"), In(2, 250000m, 3), "GetInfo").GetDecimal("DBAMin"));

            // GetInfo reports what other actions refuse.
            Packet ny = Calc(Person(80, 0, "NY"), In(1, 250000m, 3), "GetInfo");
            Assert.Equal(false, ny["StateApproval"]);
            // AgeStart still reports the given age 80, although other actions refuse that age.
            Assert.Equal(80, ny["AgeStart"]);
        }

        [Fact]
        public void GuidelinePremiumsAreOrdered()
        {
            foreach (Packet[] c in new Packet[][] {
                new Packet[] { Person(45, 0, "TX"), In(1, 250000m, 3) },
                new Packet[] { Person(60, 1, "CA"), In(0, 100000m, 2) } })
            {
                Packet o = Calc(c[0], c[1], "Guidelines");
                // The three modal guideline premiums must be positive and never cross: MMP <= TMP
                // <= GMP.
                decimal mmp = o.GetDecimal("MMP"), tmp = o.GetDecimal("TMP"), gmp = o.GetDecimal("GMP");
                Assert.True(mmp > 0, "MMP " + mmp);
                Assert.True(mmp <= tmp && tmp <= gmp, mmp + " " + tmp + " " + gmp);
                // A single premium that endows exceeds seven level ones, which exceed a lifetime level one.
                Assert.True(o.GetDecimal("GSP") > o.GetDecimal("PAP") && o.GetDecimal("PAP") > o.GetDecimal("GAP"));
                // TMP must be TAP divided over a year's payments and rounded up to the cent. For
                // example, with TAP 1,000.01 and mode 3, 1000.01 / 12 = 83.334…, which rounds up
                // to 83.34.
                int freq = (c[1].GetInt32("ModePrem") == 3) ? 12 : 4;
                Assert.Equal(Math.Ceiling(o.GetDecimal("TAP") / freq * 100) / 100, tmp);
                Assert.True(o.GetPacket("ICOR").TestValue("Total"));
            }
            Packet a = Calc(Person(45, 0, "TX"), In(1, 250000m, 3), "Guidelines");
            Packet b = Calc(Person(60, 1, "CA"), In(0, 250000m, 3), "Guidelines");
            // At the same face, the 60-year-old in class 0 must have a higher MAP than the
            // 45-year-old in class 1.
            Assert.True(b.GetDecimal("MAP") > a.GetDecimal("MAP"));
        }

        [Fact]
        public void ValuesLapseOrNotAsThePremiumImplies()
        {
            Packet person = Person(45, 0, "TX");
            Packet din = In(1, 250000m, 3);
            Packet g = WithGuidelines(person, din);

            // When TMP is paid each month, the test expects ILapse -1 and no MEC.
            din["MP"] = g.GetDecimal("TMP");
            Packet o = Calc(person, din, "Values");
            Assert.Equal(-1, o["ILapse"]);
            Assert.Equal(false, o["IsMEC"]);
            // Index 54 closes the tenth year for issue age 45 (ages 45 to 54), so total paid must
            // be TMP × 12 × 10.
            Assert.Equal(g.GetDecimal("TMP") * 12 * 10, o.GetDecimal("TP", 54));
            Assert.True(o.GetDecimal("ISV", 54) > 0 && o.GetDecimal("ISV", 54) < o.GetDecimal("IAV", 54));
            Assert.True(o.GetDecimal("GAV", 54) < o.GetDecimal("MAV", 54) && o.GetDecimal("MAV", 54) < o.GetDecimal("IAV", 54));
            // With no riders, the illustrated death benefit at 54 is the face alone.
            Assert.Equal(250000m, o.GetDecimal("IDB", 54));
            Assert.Equal("AccountValue,DeathBenefit,TotalPaid", o["GraphList"]);
            Assert.True(o.GetDecimal("ICost10Death") > 0);

            // Below the minimum premium the value runs out early, except within the no-lapse guarantee.
            din["MP"] = 20m;
            o = Calc(person, din, "Values");
            int lapse = o.GetInt32("ILapse");
            // Paying 20 a month must lapse the illustrated values between ages 45 and 49, and the
            // index after the lapse age must hold no account value.
            Assert.True(lapse >= 45 && lapse < 50, "lapse at " + lapse);
            Assert.Equal(0m, o.GetDecimal("IAV", lapse + 1));
            din["MP"] = g.GetDecimal("MMP");
            // At MMP the guaranteed lapse must come after 64, which is 45 + 20 - 1, the last age
            // covered by the 20 GYears that GetInfo reports for this case.
            Assert.True(Calc(person, din, "Values").GetInt32("GLapse") > 45 + 20 - 1);

            din["MP"] = 0m;
            // CalcError closes ULCalc's message box and returns the exception for the message
            // check.
            Exception x = CalcError(person, din, "Values");
            Assert.Contains("No premium given.", x.Message);
        }

        [Fact]
        public void ValuesWriteDebugListingWhenAsked()
        {
            string dir = ProgramFolder.TempDir() + Path.DirectorySeparatorChar;
            // The calculator and its two archives are copied into a temporary folder, and Calc
            // loads them from there, so Debug.txt is written into that folder and removed with it.
            foreach (string f in new string[] { "ULCalc.DLL", "ULCalc.NETRes", "ULCalc_UL1.NETRes" })
                File.Copy(ProgramFolder.Path + f, dir + f);
            Packet person = Person(45, 0, "TX");
            Packet din = In(1, 250000m, 3);
            WithGuidelines(person, din);
            din["MP"] = 300m;
            din["Debug"] = true;

            Packet o = Calc(dir, person, din, "Values");

            Assert.Equal(dir + "Debug.txt", o["Debug"]);
            string text = File.ReadAllText(dir + "Debug.txt");
            Assert.Contains("Product Index = UL1", text);
            Assert.Contains("CalcLoopYear  ()    Values = Guaranteed", text);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FindReachesItsTarget()
        {
            Packet person = Person(45, 0, "TX");
            Packet din = In(1, 250000m, 3);
            WithGuidelines(person, din);
            din["FindType"] = 1;   // MP
            din["FindBasis"] = 1;  // illustrated
            din["TargType"] = 0;   // surrender value
            din["TargAge"] = -20;  // at age 65
            din["TargAmount"] = 100000m;
            din["MP"] = -1m;       // every year takes the premium searched for

            Packet o = Calc(person, din, "Find");
            // Find writes the found premium into every year, so the values at ages 45 and 99 must
            // match.
            decimal mp = o.GetDecimal("MP", 45);
            Assert.True(mp > 0);
            Assert.Equal(mp, o.GetDecimal("MP", 99));

            din["MP"] = mp;
            decimal sv = Calc(person, din, "Values").GetDecimal("ISV", 64);
            // Paying the found premium must put the surrender value at index 64 between 100,000
            // and 100,378 (12 × 1.05 × 30 above the target).
            Assert.InRange(sv, 100000m, 100000m + 12 * 1.05m * 30);
        }

        [Fact]
        public void AmountsFoundMeetTheirPremiums()
        {
            Packet person = Person(45, 0, "TX");
            Packet g = Calc(person, In(1, 250000m, 3), "Guidelines");

            string[][] cases = {
                new string[] { "AmountFromMinimum", "MAP" },
                new string[] { "AmountFromTarget", "TAP" },
                new string[] { "AmountFromMaxSingle", "GSP" },
                new string[] { "AmountFromMaxLevel", "GAP" },
                new string[] { "AmountFromTAMRA", "PAP" } };
            // Each action takes a premium in din["Find"] and returns a face. Given the guideline
            // premium computed for a 250,000 face, each must return a face within 1,000 of
            // 250,000, the same in every year.
            foreach (string[] c in cases)
            {
                Packet din = In(1, 250000m, 3);
                din["Find"] = g.GetDecimal(c[1]);
                Packet o = Calc(person, din, c[0]);
                Assert.InRange(o.GetDecimal("DBA", 45), 249000m, 251000m);
                Assert.Equal(o.GetDecimal("DBA", 45), o.GetDecimal("DBA", 99));
            }

            // A premium too small for any face gives the product's smallest face, not zero.
            Packet small = In(1, 250000m, 3);
            small["Find"] = 100m;
            Assert.Equal(50000m, Calc(person, small, "AmountFromTarget").GetDecimal("DBA", 45));
        }

        [Fact]
        public void MaximumPremiumCoversTheFoundAmount()
        {
            Packet person = Person(45, 0, "TX");
            Packet din = In(1, 250000m, 3);
            din["MP"] = -1m;       // every year pays the guideline level premium
            din["FindType"] = 1;
            din["FindBasis"] = 1;
            din["TargType"] = 1;   // account value
            din["TargAge"] = 65;
            din["TargAmount"] = 100000m;

            // The face returned is the one at which paying GMP reaches the 100,000 account value
            // target.
            decimal face = Calc(person, din, "AmountWhereMaxCoversFind").GetDecimal("DBA", 45);
            Assert.True(face > 50000m, "face " + face);
            din["TargAge"] = -20;  // 20 years from issue: age 65 again
            // TargAge 65 and TargAge -20 must give the same face, so a negative age counts years
            // from the issue age.
            Assert.Equal(face, Calc(person, din, "AmountWhereMaxCoversFind").GetDecimal("DBA", 45));

            Packet at = In(1, face, 3);
            Packet g = WithGuidelines(person, at);
            at["MP"] = g.GetDecimal("GMP");
            // At the found face, paying GMP must bring the account value at index 64 within 1,000
            // of the 100,000 target.
            Assert.InRange(Calc(person, at, "Values").GetDecimal("IAV", 64), 99000m, 101000m);
        }

        [Fact]
        public void RidersAddTheirCharges()
        {
            Packet person = Person(45, 0, "TX");
            Packet din = In(1, 250000m, 3);
            Packet plain = Calc(person, din, "Guidelines");
            din["HasW"] = true;
            din["WMode"] = 1;      // waiver of a monthly benefit
            din["WBenefit"] = 500m;
            din["HasDBR"] = true;
            din["DBRBenefit"] = 50000m;
            din["HasADB"] = true;
            din["ADBAmount"] = 100000m;
            din["HasCR"] = true;
            din["CRUnits"] = 5;
            din["CRYears"] = 10;
            din["HasTR"] = true;
            din["TRProduct"] = "T10";
            din["TRAmount"] = 100000m;
            din["TRYears"] = 10;
            Packet air = new Packet();
            air["Product"] = "AIRT20";
            air["Age"] = 42;
            air["Sex"] = 1;
            air["Class"] = 2;
            air["Amount"] = 200000m;
            air["Years"] = 20;
            // Added insureds form an indexed AIR list, and index 0 holds the first one.
            din["AIR", 0] = air;

            Packet o = Calc(person, din, "Guidelines");
            Packet cor = o.GetPacket("ICOR");
            // Each rider that is turned on must add a positive charge to ICOR.
            foreach (string k in new string[] { "WOP", "DBR", "ADB", "CR", "TR" })
                Assert.True(cor.GetDecimal(k) > 0, k);
            Assert.True(cor.GetDecimal("AIR", 0) > 0);
            // MAP with riders must equal the plain MAP plus ICOR's Total, so the rider charges add
            // straight onto it.
            Assert.Equal(plain.GetDecimal("MAP") + cor.GetDecimal("Total"), o.GetDecimal("MAP"));

            din["MP"] = o.GetDecimal("TMP");
            // Values needs the guidelines of this rider case on din, so they are attached again
            // after MP is set.
            WithGuidelines(person, din);
            Packet v = Calc(person, din, "Values");
            // Through age 54 the death benefit is the face plus 100,000, and from 55 it is the
            // face alone, so 100,000 of rider cover ends after ten years.
            Assert.Equal(250000m + 100000m, v.GetDecimal("IDB", 54));
            Assert.Equal(250000m, v.GetDecimal("IDB", 55));
            Assert.True(v.GetPacket("ICOR").GetDecimal("AIR", 0) > 0);

            // The waiver of charges instead adds a share of every monthly deduction.
            Packet woc = In(1, 250000m, 3);
            woc["HasW"] = true;
            woc["WMode"] = 0;
            Assert.True(Calc(person, woc, "Guidelines").GetPacket("IWOC").GetDecimal("COI") > 0);
        }

        [Fact]
        public void AnAddedInsuredIsOfferedBothTermProducts()
        {
            // As WindowAIR does for a 40-year-old added insured: a product button (its Tag) is
            // offered when AIR().Products names it and the age is in its Product(Tag) range; the
            // class list is what the window's DropFillClass fills from the rider product.
            ProdProfile p = Profile();
            // AIR().Products is a comma-separated list of tags; each tag must appear there and
            // must also root a Product(tag) section of its own.
            string[] products = p.GetString("AIR().Products").Split(',');
            foreach (string tag in new[] { "AIRT10", "AIRT20" })
            {
                Assert.Contains(tag, products);
                ProdProfile rider = new ProdProfile();
                // A second profile takes the rider's root, so p stays rooted where Profile put it.
                rider.Import(p);
                rider.Root = "Product(" + tag + ")";
                Assert.InRange(40, rider.GetInt32("Age().IssueMin"), rider.GetInt32("Age().IssueMax"));
                int classes = 0;
                foreach (string c in new[] { "SmokerStandard", "NonsmokerStandard", "NonsmokerPreferred" })
                    if (40 >= rider.GetInt32("AgePerClass(Min)." + c) && rider.GetInt32("Class()." + c) == 1) classes++;
                Assert.Equal(3, classes);
            }
        }

        [Fact]
        public void GuidelineFindGivesTheFaceThatAdmitsThePremium()
        {
            Packet person = Person(45, 0, "TX");
            Packet din = In(1, 250000m, 3);
            din["Premium"] = 60000m;

            int progress = -1;
            Packet found = new Packet();
            // This call passes a progress callback, which must reach 100. The face returned for a
            // 60,000 premium must exceed the case's 250,000.
            ProdCalcLoad.Invoke(ProgramFolder.Path, "ULCalc", Profile(), person, din, found, "GuidelineFind", p => progress = p);
            Assert.Equal(100, progress);
            decimal face = found.GetDecimal("DBA", 45);
            Assert.True(face > 250000m, "face " + face);

            Packet at = In(1, face, 3);
            at["Premium"] = 60000m;
            WithGuidelines(person, at);
            // At the found face GuidelineTest must pass and echo the 60,000 premium.
            Packet test = Calc(person, at, "GuidelineTest");
            Assert.Equal(true, test["Test"]);
            Assert.Equal(60000m, test["Premium"]);

            Packet below = In(1, face * 0.9m, 3);
            below["Premium"] = 60000m;
            WithGuidelines(person, below);
            // At 90% of the found face the test must fail and report a smaller admissible premium,
            // so the found face is close to the least face that admits 60,000.
            test = Calc(person, below, "GuidelineTest");
            Assert.Equal(false, test["Test"]);
            Assert.True(test.GetDecimal("Premium") < 60000m);
        }

        [Fact]
        public void ReturnOfPremiumPaysBackWhatWasPaid()
        {
            Packet person = Person(45, 0, "TX");
            Packet din = In(1, 250000m, 3);
            WithGuidelines(person, din);
            din["FindType"] = 1;
            din["FindBasis"] = 1;
            din["TargType"] = 0;
            din["TargAge"] = -20;

            // ErrorCode 0 marks success, and the premium found is paid in the early years only:
            // none is paid at age 65.
            Packet o = Calc(person, din, "ReturnOfPremium");
            Assert.Equal(0, o["ErrorCode"]);
            decimal mp = o.GetDecimal("MP", 45);
            Assert.Equal(0m, o.GetDecimal("MP", 65));

            din["MP"] = mp;
            Packet v = Calc(person, din, "Values");
            // At index 64 the surrender value minus the total paid must lie between 0 and 378.
            Assert.InRange(v.GetDecimal("ISV", 64) - v.GetDecimal("TP", 64), 0m, 12 * 1.05m * 30);
        }

        [Fact]
        public void RefusedCasesGiveULCalcsOwnErrors()
        {
            Packet din = In(1, 250000m, 3);
            // Each refusal is checked by the text ULCalc puts in the exception: an issue age, a
            // state, a face below the minimum, and an unknown action.
            Assert.Contains("Product \"UL1\" not available at age 80", CalcError(Person(80, 0, "TX"), din, "Guidelines").Message);
            Assert.Contains("Product \"UL1\" not available in state \"NY\"", CalcError(Person(45, 0, "NY"), din, "Guidelines").Message);
            Assert.Contains("Invalid \"DBA\"", CalcError(Person(45, 0, "TX"), In(1, 10000m, 3), "Guidelines").Message);
            Assert.Contains("Unknown action \"Quote\"", CalcError(Person(45, 0, "TX"), din, "Quote").Message);

            // A missing DLL is caught with Assert.Throws directly, because CalcError requires the
            // message box to appear.
            Exception x = Assert.Throws<Exception>(() =>
                ProdCalcLoad.Invoke(ProgramFolder.Path, "Missing", Profile(), Person(45, 0, "TX"), din, new Packet(), "Values"));
            Assert.StartsWith("ProdCalcLoad.Invoke - Cannot load file", x.Message);
        }

        [Fact]
        public void ServiceRunsTheCalculatorOnTheServerSide()
        {
            Packet person = Person(45, 0, "TX");
            Packet local = Calc(person, In(1, 250000m, 3), "Guidelines");
            using (ServiceStandIn service = new ServiceStandIn())
            {
                ProdProfile p = new ProdProfile();
                Packet remote = new Packet();
                Exception refused = null;
                // The service calls run inside RunWithin, on an STA thread limited to 60 seconds,
                // so a form left open fails the test instead of hanging it.
                ServiceStandIn.RunWithin(60, () =>
                {
                    // LoadServiceForm fills p from the server, and its root is set afterwards to
                    // read ObjCalc.
                    p.LoadServiceForm(null, new ProxySetup(), service.Url, 30000, "SSL", "SSL");
                    ProdCalcLoad.ServiceForm(null, new ProxySetup(), service.Url, 30000, "SSL", "SSL", "UL1", person, In(1, 250000m, 3), remote, "Guidelines");
                    // Record.Exception keeps the UL9 failure so it can be checked outside the
                    // thread.
                    refused = Record.Exception(() => ProdCalcLoad.ServiceForm(null, new ProxySetup(), service.Url, 30000, "SSL", "SSL", "UL9", person, In(1, 250000m, 3), new Packet(), "Guidelines"));
                });
                p.Root = "Product(UL1)";
                Assert.Equal("ULCalc", p.GetString("ObjCalc"));
                // The server's Guidelines output must equal the local one.
                Assert.Equal(local.GetDecimal("TMP"), remote.GetDecimal("TMP"));
                Assert.Equal(local.GetDecimal("GSP"), remote.GetDecimal("GSP"));
                Assert.Equal(45, remote["AgeStart"]);
                Assert.Equal("ProdCalcLoad.Service - Product \"UL9\" not found", refused.Message);
            }
        }

        // ULCalc shows its error in a message box before it throws; this closes the box and
        // returns what ProdCalcLoad threw.
        static Exception CalcError(Packet person, Packet din, string action)
        {
            bool seen = false;
            // While the test thread is blocked in Calc, the closer polls every 50 ms, up to 600
            // times (30 seconds), for ULCalc's error box. It closes the box through BeginInvoke,
            // so the Close call runs on the box's own thread.
            Thread closer = new Thread(() =>
            {
                for (int i = 0; i < 600 && !seen; i++)
                {
                    Thread.Sleep(50);
                    try
                    {
                        // OpenForms can change while this thread walks it; the resulting
                        // InvalidOperationException is swallowed, and the next poll tries again.
                        foreach (Form f in Application.OpenForms)
                        {
                            if (f.Text == "ULCalc.dll Internal Error")
                            {
                                seen = true;
                                Form box = f;
                                box.BeginInvoke((MethodInvoker)delegate { box.Close(); });
                                break;
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            });
            closer.IsBackground = true;
            closer.Start();
            Exception x = Assert.Throws<Exception>(() => Calc(person, din, action));
            // Join waits until the closer has either closed the box or used up its tries, so seen
            // has its final value when it is read.
            closer.Join();
            Assert.True(seen, "no message box");
            return x;
        }
    }
}

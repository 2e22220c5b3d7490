/*
 * Loads the shipped product resource into ProdProfile and checks record listing, typed reads under
 * a Root, copies, the markup round trip, record filters and merges. A second test checks the
 * Financial present value and rate helpers on a known series of payments.
 */
using System;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class ProdProfileTests
    {
        [Fact]
        public void ShippedProfileFiltersAndRoundTrips()
        {
            // With an empty Root, ListRecord lists the top-level records in name order. Setting
            // Root, matched without regard to case, makes every key relative to that record, so
            // ListRecord then lists its sub-records.
            ProdProfile p = new ProdProfile();
            p.LoadResource(ProgramFolder.Path + "Product_UL.NETRes");

            // The window's product list: top-level records, then keys under each as Root.
            Assert.Equal(new string[] { "Product(AIRT10)", "Product(AIRT20)", "Product(T10)", "Product(T20)", "Product(UL1)" }, p.ListRecord(string.Empty));
            p.Root = "product(ul1)";
            Assert.Equal("ULCalc", p.GetString("ObjCalc"));
            // GetData keeps the stored type: a date for DateOn, null for an absent key, a decimal
            // for a rate. Keys under a missing record read as an empty string.
            Assert.Equal(new DateTime(2000, 1, 1), p.GetData("DateOn"));
            Assert.Null(p.GetData("DateOff"));
            Assert.Equal(0, p.GetInt32("State().NY"));
            Assert.Equal(1, p.GetInt32("State().TX"));
            Assert.Equal(3.00m, p.GetDecimal("InterestRate(Guaranteed).Rate"));
            Assert.True(p.Exists("CCR().Root"));
            Assert.False(p.Exists("Face(SmokerStandard).Root"));
            Assert.True(p.Exists("FormNumber().Text"));
            Assert.Equal(string.Empty, p.GetString("Missing().Leaf"));
            Assert.Contains("Mode(Prem)", p.ListRecord(string.Empty));

            // A copy reached through another Root, as the term rider does.
            ProdProfile t = new ProdProfile();
            t.Import(p);
            t.Root = "Product(T20)";
            Assert.Equal(20, t.GetInt32("Term().Period"));

            // The service hands the profile on as markup; it must come back the same.
            ProdProfile back = new ProdProfile();
            // MarkupOut(false) is wrapped in a Profile root so it can be read back, and the reread
            // profile must give the same markup and the same typed values.
            back.MarkupIn("<Profile>" + t.MarkupOut(false) + "</Profile>", "Profile");
            Assert.Equal(t.MarkupOut(true), back.MarkupOut(true));
            back.Root = "Product(UL1)";
            Assert.Equal(new DateTime(2000, 1, 1), back.GetData("DateOn"));
            Assert.Equal(4.50m, back.GetData("InterestRate(Illustrated).Rate"));

            // Filters drop whole records; markup merges into what is there.
            back.Root = string.Empty;
            // DropRecord removes a record with all its keys. MarkupIn on an existing profile
            // replaces the Name of UL1 and keeps its other keys, such as Index.
            back.DropRecord("Product(T10)");
            Assert.Equal(new string[] { "Product(AIRT10)", "Product(AIRT20)", "Product(T20)", "Product(UL1)" }, back.ListRecord(string.Empty));
            back.MarkupIn("<Profile><Product Index=\"UL1\"><Name Data=\"Renamed\" /></Product></Profile>", "Profile");
            back.Root = "Product(UL1)";
            Assert.Equal("Renamed", back.GetString("Name"));
            Assert.Equal("UL1", back.GetString("Index"));
        }

        [Fact]
        public void FinancialHandsOnWithPaymentsAsPositive()
        {
            // 120 monthly payments of 100 at 0.5% a month.
            double pv = Financial.PV(0, -100, 0.005, 120, false);
            // Payments passed as negative give a positive value: 100 × (1 − 1.005^−120) / 0.005 ≈
            // 9007.35, the value of end-of-month payments.
            Assert.Equal(9007.35, Math.Round(pv, 2));
            double fv = pv * Math.Pow(1.005, 120);
            Assert.Equal(0.005, Math.Round(Financial.I(fv, 0, 100, 120, false), 6));
            Assert.Equal(0.005, Math.Round(Financial.I(fv, pv, 0, 120, false), 6));
            // Twelve payments of 100 that reach only 50 need a negative rate, and 120 payments of
            // 100 that reach exactly 12000 give a rate of 0.
            Assert.True(Financial.I(50, 0, 100, 12, false) < 0);
            Assert.Equal(0, Financial.I(12000, 0, 100, 120, false));
        }
    }
}

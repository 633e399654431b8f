/*
 * Tests that deal-default settings, fee sets, payments-per-year rows and states are written
 * through the data-access classes and read back as stored. Each test first inserts its own rows
 * with Db.Execute, using a random ID in a range no other test in this class uses. It then runs the
 * calls inside MessageBoxes.Capture and requires the returned list to be empty. The daDealDefaults
 * members are reached through the class name, so they are static and their values carry from one
 * call to the next.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class DealDefaultsTests
    {
        [Fact]
        public void DealDefaultsAreSavedBySectionAndLoadedWithTheirTaxFormula()
        {
            // Random.Next(1, 1000000) returns 1 to 999999, so the formula ID falls between 2000001
            // and 2999999.
            int formulaID = 2000000 + new Random().Next(1, 1000000);
            Db.Execute("INSERT INTO SalesTaxFormulas (FormulaID, Jurisdiction, Description) VALUES (@p0, 'Ohio', @p1)", formulaID, "Formula " + formulaID);
            // Every value below is written to the database by the Update calls and checked again
            // after the reload.
            daDealDefaults.HouseFinancedDaysToFirstPayment = 30;
            daDealDefaults.HouseFinancedCompoundingPeriod = "Exact Days";
            daDealDefaults.HouseFinancedPaymentsPerYear = 26;
            daDealDefaults.HouseFinancedYearLengthInDays = 365;
            daDealDefaults.HouseFinancedPrepaidFinanceCharge = 75;
            daDealDefaults.BankFinancedDaysToFirstPayment = 45;
            daDealDefaults.SalesTaxFormulaID = formulaID;
            daDealDefaults.SalesTaxFormulaDescription = "Formula " + formulaID;
            daDealDefaults.StateTaxPercentage = 5.75m;
            daDealDefaults.LocalTaxPercentage = 1.25m;
            daDealDefaults.ZeroOutSalesTaxInQuickQuote = true;
            daDealDefaults.CommissionVehicleProfitPercentage = 25m;
            daDealDefaults.CommissionPack = 300m;
            daDealDefaults.CommissionFlat = 100m;
            string jurisdiction = null, description = null;
            double yearLength = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                daDealDefaults.UpdateHouseFinancingSettings();
                daDealDefaults.UpdateBankFinancingSettings();
                daDealDefaults.UpdateSalesTaxSettings();
                daDealDefaults.SetCommissionVariables();
                // These three values are zeroed after saving, so the later asserts only pass if
                // GetNewDealDefaults reloads 26, 5.75 and 300 from the database rather than
                // leaving the values in memory.
                daDealDefaults.HouseFinancedPaymentsPerYear = 0;
                daDealDefaults.StateTaxPercentage = 0;
                daDealDefaults.CommissionPack = 0;
                daDealDefaults.GetNewDealDefaults();
                // The lookups use the ID of the formula inserted above, so both must return that
                // row's "Ohio" and "Formula n".
                jurisdiction = daDealDefaults.GetSalesTaxJurisdiction(formulaID);
                description = daDealDefaults.GetSalesTaxFormulaDescription(formulaID);
                yearLength = daDealDefaults.GetHouseFinancedYearLengthInDays();
            });
            Assert.Empty(shown);
            // The expected numbers are written as doubles because each element is compared as a
            // boxed object, and a boxed int 30 does not equal a boxed double 30.0.
            Assert.Equal(new object[] { 30.0, "Exact Days", 26.0, 365.0, 75.0, 45.0 }, new object[] { daDealDefaults.HouseFinancedDaysToFirstPayment, daDealDefaults.HouseFinancedCompoundingPeriod,
                daDealDefaults.HouseFinancedPaymentsPerYear, daDealDefaults.HouseFinancedYearLengthInDays, daDealDefaults.HouseFinancedPrepaidFinanceCharge, daDealDefaults.BankFinancedDaysToFirstPayment });
            // SalesTaxJurisdiction is never assigned in this test, so "Ohio" here can only come
            // from the reload.
            Assert.Equal(new object[] { formulaID, 5.75m, 1.25m, true, "Ohio", "Formula " + formulaID, 25m, 300m, 100m }, new object[] { daDealDefaults.SalesTaxFormulaID, daDealDefaults.StateTaxPercentage,
                daDealDefaults.LocalTaxPercentage, daDealDefaults.ZeroOutSalesTaxInQuickQuote, daDealDefaults.SalesTaxJurisdiction, daDealDefaults.SalesTaxFormulaDescription,
                daDealDefaults.CommissionVehicleProfitPercentage, daDealDefaults.CommissionPack, daDealDefaults.CommissionFlat });
            Assert.Equal(new object[] { "Ohio", "Formula " + formulaID, 365.0 }, new object[] { jurisdiction, description, yearLength });
        }

        [Fact]
        public void TheJurisdictionIsThatOfTheFormulaAskedFor()
        {
            // The IDs fall between 5000001 and 5999999, and this formula's jurisdiction and
            // description differ, so a lookup that returned the description would fail.
            int formulaID = 5000000 + new Random().Next(1, 1000000);
            Db.Execute("INSERT INTO SalesTaxFormulas (FormulaID, Jurisdiction, Description) VALUES (@p0, 'Idaho', 'Boise')", formulaID);
            string jurisdiction = null;
            Assert.Empty(MessageBoxes.Capture(() => jurisdiction = daDealDefaults.GetSalesTaxJurisdiction(formulaID)));
            Assert.Equal("Idaho", jurisdiction);
        }

        [Fact]
        public void AFeeSetIsEditedFoundByNameListedAndTotalled()
        {
            // The fee set starts as a "Draft" row with only state fee 1 (Title, 15) filled in. The
            // test then edits it through the object.
            int setID = 3000000 + new Random().Next(1, 1000000);
            string name = "Fees " + setID;
            Db.Execute("INSERT INTO FeeDefaults (FeeSetID, FeeSetDescription, NewPlate, StateFee1Description, StateFee1Amount) VALUES (@p0, 'Draft', 0, 'Title', 15)", setID);
            daFeeDefaults fees = new daFeeDefaults();
            int foundID = 0, newPlate = 0;
            bool found = false, notFound = true;
            string foundName = null;
            decimal total = 0;
            DataTable list = null;
            var shown = MessageBoxes.Capture(() =>
            {
                // Loading the row first keeps StateFee1Description "Title" and its 15 in the
                // object, so they are saved again alongside the new fees.
                fees.GetDefaultInfo(setID);
                fees.FeeSetDescription = name;
                fees.NewPlate = 1;
                fees.StateFee2Description = "Plate";
                fees.StateFee2Amount = 36.5m;
                fees.DealerFee10Description = "Doc";
                fees.DealerFee10Amount = 150m;
                // Reflection sets every public property whose name ends in Description, and is
                // still null, to an empty string, so Save is given no null description.
                foreach (var p in typeof(daFeeDefaults).GetProperties().Where(p => p.Name.EndsWith("Description") && p.GetValue(fees) == null)) p.SetValue(fees, "");
                fees.Save(setID);
                foundID = fees.GetFeeSetID(name);
                foundName = fees.GetFeeSetDescription(setID);
                found = fees.FoundFeeSetDescription(name);
                // The name with "?" appended was never saved, so this lookup must return false.
                // The variable starts as true so a call that does nothing still fails.
                notFound = fees.FoundFeeSetDescription(name + "?");
                // The expected total is 15 (Title) + 36.5 (Plate) + 150 (Doc) = 201.5.
                total = fees.GetTotalFees(setID);
                newPlate = fees.IsNewPlate(setID);
                list = fees.GetFeeDefaults();
                // Reloading after Save means TotalFees and the descriptions checked below come
                // from the stored row, not from the edits made above.
                fees.GetDefaultInfo(setID);
            });
            Assert.Empty(shown);
            Assert.Equal(new object[] { setID, name, true, false, 201.5m, 1, 201.5m, "Title", "Doc" },
                new object[] { foundID, foundName, found, notFound, total, newPlate, fees.TotalFees, fees.StateFee1Description, fees.DealerFee10Description });
            Assert.Contains(list.Rows.Cast<DataRow>(), r => (int)r["FeeSetID"] == setID && (string)r["FeeSetDescription"] == name);
        }

        [Fact]
        public void PaymentsPerYearAreListedInOrderAndTheStatesAreTheSchemasOwn()
        {
            int n = 4000000 + new Random().Next(1, 1000000);
            // The row for n + 1 is inserted before the row for n, so the expected ascending order
            // cannot come from insertion order alone.
            Db.Execute("INSERT INTO PaymentsPerYear (NumberOfPayments, Description) VALUES (@p0, 'Later'), (@p1, 'Earlier')", n + 1, n);
            DataTable payments = null, states = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                payments = new daPaymentsPerYear().GetPaymentsPerYear();
                states = daStates.GetStates();
            }));
            // Only the two rows added here are kept, by filtering on the first column, and each is
            // joined as "number:description".
            Assert.Equal(new[] { n + ":Earlier", (n + 1) + ":Later" }, payments.Rows.Cast<DataRow>().Where(r => (int)r[0] >= n && (int)r[0] <= n + 1).Select(r => r[0] + ":" + r[1]));
            var held = Db.Table("SELECT Abbreviation FROM States").Rows.Cast<DataRow>().Select(r => (string)r[0]).OrderBy(s => s).ToList();
            // The States table must hold 51 abbreviations. GetStates must return the same set, and
            // both sides are sorted before comparing.
            Assert.Equal(51, held.Count);
            Assert.Equal(held, states.Rows.Cast<DataRow>().Select(r => (string)r["Abbreviation"]).OrderBy(s => s));
        }
    }
}

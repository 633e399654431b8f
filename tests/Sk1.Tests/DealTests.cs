/*
 * Tests that saving a deal writes its row, its trade vehicle and its sale lines, and that later
 * saves, trade clearing and deletion change the right rows. NewVehicle inserts the vehicle being
 * sold and NewDeal builds a deal with every property filled. Each test saves through daDeal and
 * checks the tables directly with Db queries. Each deal row is keyed by the sold vehicle's ID, so
 * the queries look up Deals by DealID = vehicleID. A seven-character piece of a new GUID keeps
 * stock numbers, names and notes unique to each run.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class DealTests
    {
        private static int NewVehicle(string stockNumber)
        {
            // SCOPE_IDENTITY() returns a SQL numeric value, so the result is converted to int. The
            // vehicle starts with DeliveredStatus 0.
            return Convert.ToInt32(Db.Scalar("INSERT INTO Vehicles (StockNumber, DeliveredStatus, InDate, Year, Make, Model) VALUES (@p0, 0, @p1, 2016, 'Ford', 'Focus'); SELECT SCOPE_IDENTITY()", stockNumber, new DateTime(2030, 1, 2)));
        }

        private static daDeal NewDeal(string u, int customerID)
        {
            // Strings get "" and unused dates get UtilityCode.MinDate, so no property the save
            // reads is null. Only Trade1StockNumber is set, so one trade is recorded.
            return new daDeal
            {
                SalesSource = "Src" + u, SalesType = "Retail", LoanDate = new DateTime(2030, 3, 1), DeliveryDate = new DateTime(2030, 3, 1),
                PlateExpirationDate = UtilityCode.MinDate, AutoInsuranceEffectiveDate = UtilityCode.MinDate, AutoInsuranceExpirationDate = UtilityCode.MinDate,
                LifeDisabilityCoverage = "00", LifeInsuranceType = "", DisabilityInsuranceType = "", LifeDisabilityFactorsSet = "", PlateNumber = "",
                AutoInsurancePolicyNumber = "", Notes = "note " + u, CustomerID = customerID, DeliveredStatus = 1, SalesPrice = 10000, SalesTax = 600,
                StateFee1 = 50, DealerFee1 = 100, CashDown = 1000, TradeAllowance = 2000, Trade1ACV = 1500, Trade2StockNumber = "",
                Trade1StockNumber = "T" + u, Trade1Year = 2009, Trade1Make = "Honda", Trade1Model = "Fit", Trade1Series = "", Trade1Style = "", Trade1Color = "",
                Trade1Mileage = "", Trade1Title = "", Trade1Vin = "", Trade1Feature1 = "", Trade1Feature2 = "", Trade1Feature3 = "", Trade1Feature4 = "",
                Trade1Feature5 = "", Trade1Feature6 = "", Trade1Feature7 = "", Trade1Feature8 = "", Trade1DeliveredStatus = 3,
                NominalRate = 9.5, EffectiveRate = 9.75, LoanTerm = 36, PaymentsPerYear = 12, YearLengthInDays = 365, Payment = 321.09, AmountFinanced = 8000,
                FinanceCharge = 1234.56, RetentionRate = 0.2, PrepaidFinanceCharge = 25, Vsi = 11, ExtendedWarrantyMonths = 24, ExtendedWarrantyMiles = 24000,
                LifeInsuranceTerm = 30, DisabilityInsuranceTerm = 31, TotalACV = 1500, LifeInsurancePremium = 40.5, DisabilityInsurancePremium = 60.25, PlateType = 2,
                NumberOfHouseLoanPickupPayments = 3, HouseLoanPickupAmount = 99, AutoInsuranceCollisionDeductible = 500, AutoInsuranceComprehensiveDeductible = 250,
                ExtendedWarrantyCompanyID = 7, GapInsuranceCompanyID = 8, LifeDisabilityCompanyID = 9, OtherInsuranceCompanyID = 10, AutoInsuranceAgentID = 11,
                AutoInsuranceCompanyID = 12, BankID = 13, SalesTaxFormulaID = 14, FeeSetID = 15, StateTaxPercentage = 6, LocalTaxPercentage = 1, Trade1LienholderID = 16,
                DaysToFirstPayment = 45, Rebate = 5
            };
        }

        [Fact]
        public void DealsAreSavedWithTheirTradeAndSaleLinesThenUpdatedAndDeleted()
        {
            // "N" formatting gives 32 hex digits with no hyphens, and the first seven are used as
            // the run's tag.
            string u = Guid.NewGuid().ToString("N").Substring(0, 7);
            int customerID = Convert.ToInt32(Db.Scalar("INSERT INTO Customers (BuyerLastName) VALUES (@p0); SELECT SCOPE_IDENTITY()", "Buyer" + u));
            int vehicleID = NewVehicle("S" + u);
            daDeal deal = NewDeal(u, customerID);
            int foundCustomer = 0;
            string salesType = null;
            DataTable sources = null;
            var shown = MessageBoxes.Capture(() =>
            {
                // Save is given the sold vehicle's ID, and the later queries use that same ID as
                // the DealID.
                deal.Save(vehicleID);
                foundCustomer = deal.GetCustomerID(vehicleID);
                salesType = deal.GetSalesType(vehicleID);
                sources = deal.GetSalesSources();
            });
            // After Save, the deal object holds the ID of the vehicle row created for the trade.
            int tradeID = deal.Trade1VehicleID;
            DataRow row = Db.Table("SELECT * FROM Deals WHERE DealID = @p0", vehicleID).Rows[0];
            // Every Deals column except DealID and HouseLoanPayoffDate must have a daDeal property
            // of the same name. Otherwise GetProperty returns null and the loop throws.
            foreach (DataColumn c in row.Table.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "DealID" && c.ColumnName != "HouseLoanPayoffDate"))
            {
                object want = typeof(daDeal).GetProperty(c.ColumnName).GetValue(deal), got = row[c];
                // Nulls, strings and dates are compared with Equals, with null standing for
                // DBNull. Numbers are compared as decimals, so a double property such as 9.5
                // matches a decimal column holding 9.5.
                Assert.True(want == null || want is string || want is DateTime ? (want ?? DBNull.Value).Equals(got) : !(got is DBNull) && Convert.ToDecimal(want) == Convert.ToDecimal(got), c.ColumnName + ": " + want + " <> " + got);
            }
            Assert.Equal(new object[] { 10000m, customerID, tradeID, "note " + u }, Db.Table("SELECT SalesPrice, CustomerID, Trade1VehicleID, Notes FROM Deals WHERE DealID = @p0", vehicleID).Rows[0].ItemArray);
            // The trade is stored as its own vehicle row, with the trade's stock number and
            // Trade1DeliveredStatus 3.
            Assert.Equal(new object[] { "T" + u, 3 }, Db.Table("SELECT StockNumber, DeliveredStatus FROM Vehicles WHERE VehicleID = @p0", tradeID).Rows[0].ItemArray);
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT DeliveredStatus FROM Vehicles WHERE VehicleID = @p0", vehicleID)));
            Assert.Equal(new DateTime(2030, 3, 1), Db.Scalar("SELECT DeliveryDate FROM VehicleSaleHeader WHERE VehicleID = @p0", vehicleID));
            var lines = Db.Table("SELECT ControlID, Amount FROM VehicleSaleDetails WHERE VehicleID = @p0", vehicleID).Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1]).OrderBy(l => l);
            // Each line is "ControlID:Amount". The amounts come back with four decimal places, so
            // the expected strings carry them. Both sides are ordered as strings before comparing.
            Assert.Equal(new[] { tradeID + ":1500.0000", vehicleID + ":-100.0000", vehicleID + ":-650.0000", vehicleID + ":-9495.0000", vehicleID + ":989.0000" }.OrderBy(l => l), lines);
            Assert.Equal(customerID, foundCustomer);
            Assert.Equal("Retail", salesType);
            Assert.Contains("Src" + u, sources.Rows.Cast<DataRow>().Select(r => (string)r["Source"]));

            // A full copy of the row is taken before the second save, so the check after it can
            // require that every column other than SalesPrice stays the same.
            object[] inserted = Db.Table("SELECT * FROM Deals WHERE DealID = @p0", vehicleID).Rows[0].ItemArray;
            deal.SalesPrice = 12000;
            // The trade stock number is blanked for the second save, yet the comparison below
            // still requires Trade1VehicleID to keep its value.
            deal.Trade1StockNumber = "";
            shown.AddRange(MessageBoxes.Capture(() => deal.Save(vehicleID)));
            DataTable updated = Db.Table("SELECT * FROM Deals WHERE DealID = @p0", vehicleID);
            Assert.Equal(12000m, Assert.Single(updated.Rows.Cast<DataRow>())["SalesPrice"]);
            // Only the price column of the copy is patched to 12000, so any other column the
            // update changed would fail the comparison.
            inserted[updated.Columns["SalesPrice"].Ordinal] = 12000m;
            Assert.Equal(inserted, updated.Rows[0].ItemArray);

            // The status is set to 0 before deleting, and afterwards the sold vehicle's row must
            // also read DeliveredStatus 0.
            deal.DeliveredStatus = 0;
            shown.AddRange(MessageBoxes.Capture(() => deal.DeleteDeal(vehicleID)));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM Deals WHERE DealID = @p0", vehicleID)));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM VehicleSaleHeader WHERE VehicleID = @p0", vehicleID)));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM VehicleSaleDetails WHERE VehicleID = @p0", vehicleID)));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT DeliveredStatus FROM Vehicles WHERE VehicleID = @p0", vehicleID)));
            // The list gathers the captures from all three phases, so any message raised at any
            // step fails the test.
            Assert.Empty(shown);
        }

        [Fact]
        public void TradesAreDetachedOneAtATimeAndDeletingADealRemovesOnlyTradesWithNoOtherCost()
        {
            string u = Guid.NewGuid().ToString("N").Substring(0, 7);
            int vehicleID = NewVehicle("S" + u);
            daDeal deal = NewDeal(u, 0);
            // A second trade is added, with an ACV of 700, on top of the trade from NewDeal.
            deal.Trade2StockNumber = "U" + u;
            deal.Trade2ACV = 700;
            // NewDeal leaves most Trade2 string properties null. Every writable one that is still
            // null is set to "", in the same way NewDeal blanks the Trade1 strings.
            foreach (var p in typeof(daDeal).GetProperties().Where(p => p.Name.StartsWith("Trade2") && p.PropertyType == typeof(string) && p.CanWrite && p.GetValue(deal) == null)) p.SetValue(deal, "");
            var shown = MessageBoxes.Capture(() => deal.Save(vehicleID));
            int trade1 = deal.Trade1VehicleID, trade2 = deal.Trade2VehicleID;
            // The slush-fund entry gives the second trade vehicle a cost outside the deal. The
            // test expects that vehicle to survive DeleteDeal.
            Db.Execute("INSERT INTO SlushFund (VehicleID, SlushDate, SlushAmount) VALUES (@p0, @p1, 25)", trade2, new DateTime(2030, 3, 5));
            // Clearing trade 2 must null Trade2VehicleID only and leave Trade1VehicleID as it was.
            shown.AddRange(MessageBoxes.Capture(() => deal.ClearTrade2Info(vehicleID)));
            Assert.Equal(new object[] { trade1, DBNull.Value }, Db.Table("SELECT Trade1VehicleID, Trade2VehicleID FROM Deals WHERE DealID = @p0", vehicleID).Rows[0].ItemArray);
            shown.AddRange(MessageBoxes.Capture(() => deal.ClearTrade1Info(vehicleID)));
            Assert.Equal(DBNull.Value, Db.Scalar("SELECT Trade1VehicleID FROM Deals WHERE DealID = @p0", vehicleID));

            // Both trade links are put back directly with SQL, so DeleteDeal sees a deal that
            // still has two trades.
            Db.Execute("UPDATE Deals SET Trade1VehicleID = @p1, Trade2VehicleID = @p2 WHERE DealID = @p0", vehicleID, trade1, trade2);
            shown.AddRange(MessageBoxes.Capture(() => deal.DeleteDeal(vehicleID)));
            Assert.Empty(shown);
            // The first trade, which has no other cost, must be gone, while the second, which has
            // a slush-fund entry, must still exist.
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM Vehicles WHERE VehicleID = @p0", trade1)));
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM Vehicles WHERE VehicleID = @p0", trade2)));
        }

        [Fact]
        public void SalesTaxFormulasAreListedPerJurisdictionWithTheOverrideLast()
        {
            string jurisdiction = "J" + Guid.NewGuid().ToString("N").Substring(0, 7);
            // The IDs fall between 1001 and 1000999, so neither new formula can take ID 99.
            int id = 1000 + new Random().Next(1, 1000000);
            // The 'Later' row gets id + 1 and is inserted first, so listing by ID rather than by
            // insertion order puts 'Earlier' first.
            Db.Execute("INSERT INTO SalesTaxFormulas (FormulaID, Jurisdiction, Description) VALUES (@p0, @p1, 'Later'), (@p2, @p1, 'Earlier')", id + 1, jurisdiction, id);
            daDeal deal = new daDeal();
            DataTable jurisdictions = null, formulas = null;
            string description = null, found = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                jurisdictions = deal.GetSalesTaxJurisdictions();
                // With the true argument, the list must end with a row for formula 99 described as
                // "Override", after the jurisdiction's own formulas in ID order.
                formulas = deal.GetSalesTaxFormulas(jurisdiction, true);
                description = deal.GetSalesTaxFormulaDescription(id + 1);
                found = deal.GetSalesTaxJurisdiction(id);
            }));
            Assert.Single(jurisdictions.Rows.Cast<DataRow>(), r => (string)r["Jurisdiction"] == jurisdiction);
            Assert.Equal(new[] { id + ":Earlier", (id + 1) + ":Later", "99:Override" }, formulas.Rows.Cast<DataRow>().Select(r => r["FormulaID"] + ":" + r["Description"]));
            Assert.Equal("Later", description);
            Assert.Equal(jurisdiction, found);
        }
    }
}

/*
 * Checks the commission report, editing and syncing in daLedger and daDeal against sales made by
 * SalesReportTests.Sell. Each test first maps accounts and saves a salesman, then sells vehicles
 * on a random far-off day so that the report range holds this run's sales. Commission changes go
 * in as a VehicleID/Commission table. The results are read straight from the VehicleSaleDetails
 * lines in accounts 2100 and 6100, where each commission appears as a pair of opposite amounts.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class CommissionTests
    {
        private static DataTable Lines(int vehicle)
        {
            // Ordering by Amount puts the negative line of each pair first, and the array asserts
            // rely on that order.
            return Db.Table("SELECT LedgerAccountID, ControlID, Amount FROM VehicleSaleDetails WHERE VehicleID = @p0 AND LedgerAccountID IN (2100, 6100) ORDER BY Amount", vehicle);
        }

        [Fact]
        public void CommissionsAreListedPerSalesmanChangedAndResyncedToTheSaleLines()
        {
            // The five-character tag keeps this run's employee and stock names apart from those of
            // earlier runs.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 5);
            DateTime day = new DateTime(2060, 1, 1).AddDays(new Random().Next(10000));
            int salesman = 0, paid = 0, unpaid = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                SalesReportTests.MapAccounts();
                salesman = Make.Blank(new daEmployee { LastName = "Reed" + tag, FirstName = "Kim", TerminationDate = new DateTime(9999, 12, 31) }).Save(0);
                // Sell's result is used both as a vehicle ID, for the sale lines, and as a DealID
                // in the UPDATE below, so the two IDs are expected to be equal.
                paid = SalesReportTests.Sell("K" + tag, day, 1, 10000, 7000m, d => { d.SalesmanID = salesman; d.SalesCommission = 300; });
                unpaid = SalesReportTests.Sell("N" + tag, day, 1, 8000, 6000m, d => { });
            });
            Assert.Empty(shown);
            daLedger ledger = new daLedger();
            // GetCommissions returns an ArrayList with the row table at [0] and the total at [1].
            // With false only the sale with a salesman is listed; with true both of this day's
            // sales are listed.
            ArrayList report = ledger.GetCommissions(day, day, false);
            DataRow row = ((DataTable)report[0]).Rows.Cast<DataRow>().Single();
            Assert.Equal("Reed" + tag + ", Kim", row["EmployeeName"]);
            Assert.Equal("2018 Ford Escape", row["YearMakeModel"]);
            // 3000 matches the 10000 less the 7000 passed to Sell.
            Assert.Equal(3000m, row["Gross"]);
            Assert.Equal(300m, report[1]);
            Assert.Equal(2, ((DataTable)ledger.GetCommissions(day, day, true)[0]).Rows.Count);
            // This overload filters by salesman and gives the same 300 total.
            Assert.Equal(300m, ledger.GetCommissions(day, day, salesman, false)[1]);

            DataTable changes = new DataTable();
            changes.Columns.Add("VehicleID", typeof(int));
            changes.Columns.Add("Commission", typeof(decimal));
            changes.Rows.Add(paid, 450m);
            // UpdateCommissions must move both lines of the pair to the new 450, as the following
            // assert shows.
            shown = MessageBoxes.Capture(() => new daDeal().UpdateCommissions(changes));
            Assert.Empty(shown);
            Assert.Equal(new[] { -450m, 450m }, Lines(paid).Rows.Cast<DataRow>().Select(r => (decimal)r["Amount"]));
            Assert.Equal(450m, ledger.GetCommissions(day, day, salesman, true)[1]);

            // The deal's commission is changed and its sale lines are moved off both accounts
            // directly in the database, so the 500 pair found afterwards at 2100 and 6100 comes
            // from SyncCommissions.
            Db.Execute("UPDATE Deals SET SalesCommission = 500 WHERE DealID = @p0", paid);
            Db.Execute("UPDATE VehicleSaleDetails SET LedgerAccountID = 0 WHERE VehicleID = @p0 AND LedgerAccountID IN (2100, 6100)", paid);
            shown = MessageBoxes.Capture(() => ledger.SyncCommissions());
            Assert.Empty(shown);
            DataTable lines = Lines(paid);
            Assert.Equal(new[] { -500m, 500m }, lines.Rows.Cast<DataRow>().Select(r => (decimal)r["Amount"]));
            Assert.Equal(new[] { 2100, 6100 }, lines.Rows.Cast<DataRow>().Select(r => (int)r["LedgerAccountID"]));
            // Both rebuilt lines carry the salesman as ControlID.
            Assert.All(lines.Rows.Cast<DataRow>(), r => Assert.Equal(salesman, r["ControlID"]));
        }

        [Fact]
        public void ACommissionEnteredAfterTheSaleReachesItsZeroPayableLine()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 5);
            DataTable changes = new DataTable();
            changes.Columns.Add("VehicleID", typeof(int));
            changes.Columns.Add("Commission", typeof(decimal));
            int vehicle = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                SalesReportTests.MapAccounts();
                int salesman = Make.Blank(new daEmployee { LastName = "Lane" + tag, FirstName = "Jo", TerminationDate = new DateTime(9999, 12, 31) }).Save(0);
                // This sale has a salesman but no commission, so its pair starts at zero and the
                // later update must find and fill it.
                vehicle = SalesReportTests.Sell("L" + tag, new DateTime(2090, 1, 1).AddDays(new Random().Next(1800)), 1, 9000, 6000m, d => d.SalesmanID = salesman);
                changes.Rows.Add(vehicle, 1337.50m);
                new daDeal().UpdateCommissions(changes);
            });
            Assert.Empty(shown);
            Assert.Equal(new[] { -1337.50m, 1337.50m }, Lines(vehicle).Rows.Cast<DataRow>().Select(r => (decimal)r["Amount"]));
        }

        [Fact]
        public void CommissionVariablesAreSavedAndReadBack()
        {
            var shown = MessageBoxes.Capture(() =>
            {
                daDealDefaults.CommissionVehicleProfitPercentage = 25.5m;
                daDealDefaults.CommissionPack = 400m;
                daDealDefaults.CommissionFlat = 150m;
                daDealDefaults.SetCommissionVariables();
                // The values are zeroed between save and load, so the assert passes only if
                // GetCommissionVariables reads the stored values back.
                daDealDefaults.CommissionPack = daDealDefaults.CommissionFlat = daDealDefaults.CommissionVehicleProfitPercentage = 0;
                daDealDefaults.GetCommissionVariables();
            });
            Assert.Empty(shown);
            Assert.Equal(new[] { 25.5m, 400m, 150m }, new[] { daDealDefaults.CommissionVehicleProfitPercentage, daDealDefaults.CommissionPack, daDealDefaults.CommissionFlat });
        }
    }
}

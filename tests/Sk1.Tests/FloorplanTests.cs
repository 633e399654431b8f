/*
 * Exercises floorplan bills from saving through reading, editing and deletion, and checks the
 * ledger figures built from them: per-vehicle floorplan details, the floorplan report with its
 * TempFloorplan copy, and the in-cost override. Each test makes fresh accounts, a vendor and a
 * vehicle through the Make helpers. It runs the program calls inside MessageBoxes.Capture and
 * asserts first that no message was shown. LedgerAccountMapping fields are static and the database
 * is shared, so a test sets the mappings it relies on before it saves bills.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;
using static Sk1.Tests.Make;

namespace Sk1.Tests
{
    public class FloorplanTests
    {
        [Fact]
        public void AFloorplanBillOnAVehicleReadsBackAndShowsOnTheFloorplanReport()
        {
            // Untags every account now marked 'Floorplan', so that after the next two lines the
            // new liability account is the only one and GetFloorplanAccount has to return it.
            Db.Execute("UPDATE ChartOfAccounts SET LedgerAccountSumType = NULL WHERE LedgerAccountSumType = 'Floorplan'");
            int floorplan = LedgerAccountMapping.Floorplan = Account("Liability");
            Db.Execute("UPDATE ChartOfAccounts SET LedgerAccountSumType = 'Floorplan' WHERE LedgerAccountID = @p0", floorplan);
            int inventory = LedgerAccountMapping.VehicleInventory = Account("Asset");
            string lenderName = Unique("Floor Bank");
            int lender = Vendor(lenderName);
            // The first 8 hex digits of a new GUID give a stock number that will not clash with
            // earlier runs against the same database.
            string stock = Guid.NewGuid().ToString("N").Substring(0, 8);
            int vehicle = new daVehicle { StockNumber = stock, Year = 2020, Make = "Ford", Model = "F150", Vin = "1FTEW1EP5LFA00001" }.Save(0);
            DateTime billDate = new DateTime(2032, 1, 10), endDate = new DateTime(2032, 2, 9);
            daFloorplan bill = new daFloorplan(), read = new daFloorplan();
            ArrayList details = null, report = null;

            var shown = MessageBoxes.Capture(() =>
            {
                // An ordinary 6000 bill to the inventory account becomes the vehicle's cost, which
                // the report's Cost column reads back.
                new daBill().SaveBill(0, lender, Unique("cost"), billDate, BillLines(inventory, vehicle, 6000m));
                // Two floorplan lines on one vehicle, 8000 and 150, total 8150, the figure the
                // later checks expect.
                bill.SaveBill(0, lender, "FP-1", billDate, BillLines(floorplan, vehicle, 8000m, 150m));
                read.GetBill(bill.BillID);
                details = new daLedger().GetFloorplanDetails(vehicle, endDate);
                report = new daLedger().GetFloorplan(endDate);
            });

            Assert.Empty(shown);
            Assert.Equal(floorplan, new daLedger().GetFloorplanAccount());
            Assert.Equal(new object[] { lenderName, "FP-1", billDate }, new object[] { read.VendorName, read.BillNumber, read.BillDate });
            Assert.Equal(new[] { 8000m, 150m }, read.FloorplanDetails.Rows.Cast<DataRow>().Select(r => (decimal)r["Amount"]));
            // GetFloorplanDetails returns the vehicle's floorplan total and then the bill date.
            Assert.Equal(new object[] { 8150m, billDate }, details.ToArray());
            DataRow row = ((DataTable)report[0]).Select("VehicleID = " + vehicle).Single();
            // DaysOnFloor is the 30-day span from billDate to endDate, and Difference is Floorplan
            // minus Cost: 8150 - 6000 = 2150.
            Assert.Equal(new object[] { 30, 8150m, 6000m, 2150m }, new[] { row["DaysOnFloor"], row["Floorplan"], row["Cost"], row["Difference"] });
            Assert.Equal(8150m, Db.Scalar("SELECT Floorplan FROM TempFloorplan WHERE VehicleID = @p0", vehicle));

            MessageBoxes.Capture(() => bill.DeleteBill(bill.BillID));
            Assert.Equal(0m, new daLedger().GetFloorplanDetails(vehicle, endDate)[0]);
        }

        [Fact]
        public void AnEditReplacesTheLinesAndBillsAreFoundAndStepped()
        {
            int floorplan = Account("Liability");
            int lender = Vendor(Unique("Floor Bank"));
            DateTime date = new DateTime(2032, 3, 1);
            daFloorplan first = new daFloorplan(), second = new daFloorplan(), read = new daFloorplan();

            var shown = MessageBoxes.Capture(() =>
            {
                first.SaveBill(0, lender, "FP-A", date, BillLines(floorplan, 0, 10m));
                second.SaveBill(0, lender, "FP-B", date, BillLines(floorplan, 0, 5m));
                // Saving with an existing BillID edits that bill, so its single 10 line is
                // replaced by 7 and 8 rather than added to.
                first.SaveBill(first.BillID, lender, "FP-A", date, BillLines(floorplan, 0, 7m, 8m));
                read.GetBill(first.BillID);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { 7m, 8m }, read.FloorplanDetails.Rows.Cast<DataRow>().Select(r => (decimal)r["Amount"]));
            // The third argument is a bill to leave out: FP-B is found on the other bill, while
            // FP-A exists only on the bill being excluded.
            Assert.True(first.FindBillNumber(lender, "FP-B", first.BillID));
            Assert.False(first.FindBillNumber(lender, "FP-A", first.BillID));
            Assert.Equal(second.BillID, first.GetNextBillID(first.BillID));
            Assert.Equal(first.BillID, first.GetPreviousBillID(second.BillID));
            // An ID of 0 yields 0 rather than the first bill.
            Assert.Equal(0, first.GetNextBillID(0));
        }

        [Fact]
        public void AnEditedFloorplanBillStaysInTheInCost()
        {
            int inventory = LedgerAccountMapping.VehicleInventory = Account("Asset");
            int lender = Vendor(Unique("Floor Bank"));
            int vehicle = new daVehicle { StockNumber = Guid.NewGuid().ToString("N").Substring(0, 8), Year = 2021, Make = "Ram", Model = "1500", Vin = "" }.Save(0);
            DateTime date = new DateTime(2055, 3, 1);
            daFloorplan bill = new daFloorplan();
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                bill.SaveBill(0, lender, "FP-C", date, BillLines(inventory, vehicle, 9200m));
                // Re-saving the bill with the same 9200 line has to leave the override at 9200,
                // neither dropped nor doubled.
                bill.SaveBill(bill.BillID, lender, "FP-C", date, BillLines(inventory, vehicle, 9200m));
            }));
            Assert.Equal(9200m, new daLedger().GetInCostOverride(vehicle, date));
        }
    }
}

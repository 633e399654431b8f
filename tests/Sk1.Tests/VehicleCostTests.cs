/*
 * Checks the vehicle cost figures daLedger derives from journal lines whose ControlID is the
 * vehicle. These cover the total cost, in-cost, inventory recap, post-dated costs, beginning and
 * ending inventory by category, and a control account's opening balance. Several tests point the
 * static LedgerAccountMapping.VehicleInventory at a fresh account and restore it in finally,
 * because other tests read that shared setting. The entries are posted through
 * JournalEntryTests.NewEntry, daCheck and daBill, and their dates keep each test's figures apart.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class VehicleCostTests
    {
        [Fact]
        public void AVehiclesCostsAddUpAndItsPurchaseIsTheInCost()
        {
            int inventory = Make.Account("Asset"), cash = Make.Account("Asset");
            string stock = Make.Unique("S").Substring(2, 8);
            // Dated in the past: SetInCostFlag looks at costs up to today.
            DateTime inDate = new DateTime(2019, 4, 1), monthEnd = new DateTime(2019, 4, 30);
            // Taken before the vehicle is inserted, so the difference at the end is this vehicle's
            // pack alone.
            decimal packsBefore = new daVehicle().GetAllPacksBeforeDate(inDate.AddDays(1));
            // Inserts an undelivered vehicle with a pack of 100 and reads back its new identity
            // from SCOPE_IDENTITY.
            int vehicle = Convert.ToInt32(Db.Scalar("INSERT INTO Vehicles (StockNumber, DeliveredStatus, InDate, Pack, Year) VALUES (@p0, 0, @p1, 100, 2018); SELECT SCOPE_IDENTITY()", stock, inDate));
            // Each Lines call debits inventory against the vehicle and credits cash, so both lines
            // balance.
            JournalEntryTests.NewEntry(inDate, "bought", JournalEntryTests.Lines(inventory, "5000", "", vehicle, cash, "-5000", "", ""));
            JournalEntryTests.NewEntry(inDate.AddDays(9), "repair", JournalEntryTests.Lines(inventory, "300", "", vehicle, cash, "-300", "", ""));

            int mapped = LedgerAccountMapping.VehicleInventory;
            LedgerAccountMapping.VehicleInventory = inventory;
            try
            {
                daLedger ledger = new daLedger();
                DataTable recap = null;
                Assert.Empty(MessageBoxes.Capture(() =>
                {
                    // The total at month end is 5000 purchase + 300 repair + 100 pack = 5400.
                    Assert.Equal(5400m, ledger.GetVehicleCost(vehicle, monthEnd));
                    // On April 5 the April 10 repair is not yet counted, so the total is 5000 +
                    // 100 pack = 5100.
                    Assert.Equal(5100m, ledger.GetVehicleCost(vehicle, inDate.AddDays(4)));
                    // The in-cost is the 5000 purchase alone, without the repair or the pack.
                    Assert.Equal(5000m, ledger.GetInCost(vehicle, monthEnd));
                    recap = ledger.GetVehicleInventoryRecap(monthEnd, 25);
                    ledger.SetInCostFlag(vehicle);
                }));
                DataRow row = recap.Select("VehicleID = " + vehicle).Single();
                // In the recap the second argument lands on InCost, 5000 + 25 = 5025; AddedCost is
                // 300 repair + 100 pack = 400; and TotalCost is 5025 + 400 = 5425.
                Assert.Equal(new object[] { 5025m, 400m, 5425m }, new[] { row["InCost"], row["AddedCost"], row["TotalCost"] });
                // The line that SetInCostFlag marked with InCostOverride carries the 5000 purchase
                // amount.
                Assert.Equal(5000m, Db.Scalar("SELECT Amount FROM JournalEntryDetails WHERE ControlID = @p0 AND InCostOverride = 1", vehicle));
                // The vehicle's InDate falls before the cutoff, so its pack of 100 is added to the
                // total.
                Assert.Equal(packsBefore + 100m, new daVehicle().GetAllPacksBeforeDate(inDate.AddDays(1)));
            }
            finally
            {
                LedgerAccountMapping.VehicleInventory = mapped;
            }
        }

        [Fact]
        public void CostsPostedAfterDeliveryArePostDated()
        {
            int inventory = Make.Account("Asset"), cash = Make.Account("Asset");
            string stock = Make.Unique("P").Substring(2, 8);
            // The vehicle counts as delivered on June 20, and the late bill is dated July 3, after
            // the June 30 month end.
            DateTime delivered = new DateTime(2052, 6, 20), monthEnd = new DateTime(2052, 6, 30);
            int vehicle = Convert.ToInt32(Db.Scalar("INSERT INTO Vehicles (StockNumber, DeliveredStatus, InDate, Pack, Year) VALUES (@p0, 1, @p1, 0, 2018); SELECT SCOPE_IDENTITY()", stock, delivered.AddDays(-30)));
            Db.Execute("INSERT INTO VehicleSaleHeader (VehicleID, DeliveryDate) VALUES (@p0, @p1)", vehicle, delivered);
            JournalEntryTests.NewEntry(delivered.AddDays(-30), "bought", JournalEntryTests.Lines(inventory, "4000", "", vehicle, cash, "-4000", "", ""));
            JournalEntryTests.NewEntry(monthEnd.AddDays(3), "late bill", JournalEntryTests.Lines(inventory, "80", "late", vehicle, cash, "-80", "", ""));

            int mapped = LedgerAccountMapping.VehicleInventory;
            LedgerAccountMapping.VehicleInventory = inventory;
            try
            {
                DataTable postDated = null;
                Assert.Empty(MessageBoxes.Capture(() => postDated = new daLedger().GetTableOfPostDatedCosts(monthEnd)));
                // The Control column holds the stock number, not the vehicle ID.
                DataRow row = postDated.Select("Control = '" + stock + "'").Single();
                Assert.Equal(80m, row["Amount"]);
                // Only the 80 cost is expected here; it keeps its own posting date of July 3.
                Assert.Equal(monthEnd.AddDays(3), row["Date"]);
            }
            finally
            {
                LedgerAccountMapping.VehicleInventory = mapped;
            }
        }

        [Fact]
        public void InventoryIsSummedOnceFromEveryCategoryUnderTheInventoryBranch()
        {
            daLedger ledger = new daLedger();
            int inventory = Make.Account("Asset"), cash = Make.Account("Asset"), lot = 0;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // Two branches under category 2, the account three levels down the first.
                lot = ledger.SaveCategory(0, Make.Unique("Lot"), "Balance Sheet", "Asset", 2, true, false, false, 1);
                // This sibling branch holds no accounts, so it must add nothing to the inventory
                // sum.
                ledger.SaveCategory(0, Make.Unique("Lot"), "Balance Sheet", "Asset", 2, true, false, false, 1);
                lot = ledger.SaveCategory(0, Make.Unique("Row"), "Balance Sheet", "Asset", lot, true, false, false, 1);
                lot = ledger.SaveCategory(0, Make.Unique("Bay"), "Balance Sheet", "Asset", lot, true, false, false, 1);
                // Loads the account into the ledger's fields first, so that SaveAccount writes
                // back its other values along with the new FSCategory.
                ledger.GetChartOfAccountsRecord(inventory);
                ledger.FSCategory = lot;
                ledger.SaveAccount(inventory);
            }));
            DateTime bought = new DateTime(1974, 3, 10);
            // The entry has no vehicle control, so only the account's place under category 2 makes
            // it inventory.
            JournalEntryTests.NewEntry(bought, "stock", JournalEntryTests.Lines(inventory, "2500", "", "", cash, "-2500", "", ""));

            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // Nothing is counted the day before the purchase, and on the purchase date itself
                // the 2500 is already included, counted once despite the nesting.
                Assert.Equal(0m, ledger.GetBeginningVehicleInventory(bought.AddDays(-1)));
                Assert.Equal(2500m, ledger.GetBeginningVehicleInventory(bought));
                // For the same 2500 debit, the ending figure comes back with the opposite sign,
                // -2500.
                Assert.Equal(-2500m, ledger.GetEndingVehicleInventory(bought.AddDays(20)));
            }));
        }

        [Fact]
        public void APostDatedBillNumberWithLettersIsListed()
        {
            int inventory = Make.Account("Asset");
            string stock = Make.Unique("B").Substring(2, 8);
            DateTime delivered = new DateTime(2053, 6, 20), monthEnd = new DateTime(2053, 6, 30);
            int vehicle = Convert.ToInt32(Db.Scalar("INSERT INTO Vehicles (StockNumber, DeliveredStatus, InDate, Pack, Year) VALUES (@p0, 1, @p1, 0, 2018); SELECT SCOPE_IDENTITY()", stock, delivered.AddDays(-30)));
            Db.Execute("INSERT INTO VehicleSaleHeader (VehicleID, DeliveryDate) VALUES (@p0, @p1)", vehicle, delivered);
            // The bill number mixes letters and digits, and the bill is dated two days after month
            // end.
            Assert.Empty(MessageBoxes.Capture(() => new daBill().SaveBill(0, Make.Vendor(Make.Unique("Body Shop")), "B-510", monthEnd.AddDays(2), Make.BillLines(inventory, vehicle, 90m))));

            int mapped = LedgerAccountMapping.VehicleInventory;
            LedgerAccountMapping.VehicleInventory = inventory;
            try
            {
                DataTable postDated = null;
                Assert.Empty(MessageBoxes.Capture(() => postDated = new daLedger().GetTableOfPostDatedCosts(monthEnd)));
                // The Number column returns the bill number as text.
                Assert.Equal("B-510", postDated.Select("Control = '" + stock + "'").Single()["Number"]);
            }
            finally
            {
                LedgerAccountMapping.VehicleInventory = mapped;
            }
        }

        [Fact]
        public void AVehiclesOpeningBalanceAddsItsBillsLikeItsChecks()
        {
            int inventory = Make.Account("Asset"), bank = Make.Account("Asset");
            // Saves the vehicle through daVehicle, so its ID comes from Save(0) rather than from
            // SQL.
            int vehicle = new daVehicle { StockNumber = Make.Unique("O").Substring(2, 8), Year = 2017, Make = "Kia", Model = "Soul", Vin = "" }.Save(0);
            DateTime day = new DateTime(2054, 2, 3);
            // Builds one check line that debits inventory by 6000 against the vehicle.
            DataTable paid = JournalEntryTests.Grid("AccountID,Amount,Memo,ControlID", inventory, "6000", "bought", vehicle);
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                new daCheck().SaveCheck(0, bank, 0, "7001", day, paid);
                new daBill().SaveBill(0, Make.Vendor(Make.Unique("Tires")), "T-9", day, Make.BillLines(inventory, vehicle, 400m));
            }));
            // The opening balance the day after sums the 6000 check line and the 400 bill line,
            // giving 6400.
            Assert.Equal(6400m, new daLedger().GetBeginningAmountByControlAccount(inventory, vehicle, day.AddDays(1), day.AddDays(1), false));
        }
    }
}

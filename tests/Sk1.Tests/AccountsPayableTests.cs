/*
 * Tests the bill, check and ledger classes against the database: a bill's lines, vendor and
 * balance owed read back as saved, an edit replaces the lines, bills are found by number and
 * stepped by ID, a check lowers what is owed, syncing moves unknown payees to vendor 1, a refused
 * line keeps the whole bill out, and stepping works above 32767. Each test runs its calls inside
 * MessageBoxes.Capture and expects the collection it returns to be empty when nothing went wrong.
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
    public class AccountsPayableTests
    {
        [Fact]
        public void ABillWithThreeLinesReadsBackWholeAndIsOwedToItsVendor()
        {
            // The payables account is set on LedgerAccountMapping before saving, because the
            // balance asserts below depend on it; it is assigned on the type, so it stays set for
            // later tests.
            LedgerAccountMapping.AccountsPayable = Account("Liability");
            int expense = Account("Operating Expense");
            string vendorName = Unique("Parts Co");
            int vendor = Vendor(vendorName);
            DateTime date = new DateTime(2031, 3, 5);
            daBill bill = new daBill(), read = new daBill();
            ArrayList payables = null;

            var shown = MessageBoxes.Capture(() =>
            {
                bill.SaveBill(0, vendor, "B-100", date, BillLines(expense, 0, 1000m, 20.5m, 3.25m));
                read.GetBill(bill.BillID);
                payables = new daLedger().GetPayables(date);
            });

            Assert.Empty(shown);
            Assert.Equal(new object[] { vendorName, "B-100", date }, new object[] { read.VendorName, read.BillNumber, read.BillDate });
            Assert.Equal(new[] { 1000m, 20.5m, 3.25m }, Amounts(read.BillDetails));
            Assert.Equal("line 20.5", read.BillDetails.Rows[1]["Memo"]);
            // The vendor owes the sum of the three lines, 1000 + 20.5 + 3.25 = 1023.75.
            // GetAPBalance, the first table GetPayables returns and the TempAccountsPayable table
            // must all give that sum.
            Assert.Equal(1023.75m, new daLedger().GetAPBalance(vendor, date));
            Assert.Equal(1023.75m, ((DataTable)payables[0]).Select("VendorID = " + vendor).Single()["Balance"]);
            Assert.Equal(1023.75m, Db.Scalar("SELECT Balance FROM TempAccountsPayable WHERE VendorID = @p0", vendor));

            // After DeleteBill the bill's lines are gone and the balance owed falls back to 0.
            MessageBoxes.Capture(() => bill.DeleteBill(bill.BillID));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM BillDetails WHERE BillID = @p0", bill.BillID));
            Assert.Equal(0m, new daLedger().GetAPBalance(vendor, date));
        }

        [Fact]
        public void AnEditReplacesTheLinesAndBillsAreFoundAndStepped()
        {
            int expense = Account("Operating Expense");
            int vendor = Vendor(Unique("Tires Inc"));
            DateTime date = new DateTime(2031, 4, 1);
            daBill first = new daBill(), second = new daBill(), read = new daBill();

            var shown = MessageBoxes.Capture(() =>
            {
                first.SaveBill(0, vendor, "T-1", date, BillLines(expense, 0, 10m));
                second.SaveBill(0, vendor, "T-2", date, BillLines(expense, 0, 5m));
                // Saving again under the first bill's ID must replace its single line of 10 with 7
                // and 8, not add them to it.
                first.SaveBill(first.BillID, vendor, "T-1", date, BillLines(expense, 0, 7m, 8m));
                read.GetBill(first.BillID);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { 7m, 8m }, Amounts(read.BillDetails));
            // FindBillNumber is given the bill's own ID. T-2 is held by another bill of the
            // vendor, so it gives true; T-1 is held only by the bill itself, so it gives false.
            Assert.True(first.FindBillNumber(vendor, "T-2", first.BillID));
            Assert.False(first.FindBillNumber(vendor, "T-1", first.BillID));
            // The two bills were saved one after the other, so each is expected to be the other's
            // neighbour when stepping by ID.
            Assert.Equal(second.BillID, first.GetNextBillID(first.BillID));
            Assert.Equal(first.BillID, first.GetPreviousBillID(second.BillID));
        }

        [Fact]
        public void ChecksPaidToAVendorLowerWhatIsOwedAndSyncMendsUnknownPayees()
        {
            int payable = LedgerAccountMapping.AccountsPayable = Account("Liability");
            int bank = Account("Asset"), expense = Account("Operating Expense");
            int vendor = Vendor(Unique("Glass Ltd"));
            DateTime date = new DateTime(2031, 5, 2);
            daBill bill = new daBill(), orphan = new daBill();
            daCheck check = new daCheck(), stray = new daCheck();
            DataTable paid = new DataTable();
            foreach (string c in new[] { "AccountID", "Amount", "ControlID", "Memo" }) paid.Columns.Add(c);
            // One check line charges 400 to the payables account with the vendor as ControlID, so
            // the 1000 bill leaves 600 owed.
            paid.Rows.Add(payable, 400m, vendor, "part payment");

            var shown = MessageBoxes.Capture(() =>
            {
                bill.SaveBill(0, vendor, "G-1", date, BillLines(expense, 0, 1000m));
                check.SaveCheck(0, bank, vendor, "5001", date, paid);
                // Vendor 999999 and, below, ControlID 999998 are expected to name no vendor.
                // SyncAccountsPayable must move both to ID 1 and leave the real vendor's bill
                // alone.
                orphan.SaveBill(0, 999999, "G-2", date, BillLines(expense, 0, 1m));
                paid.Rows[0]["ControlID"] = 999998;
                stray.SaveCheck(0, bank, vendor, "5002", date, paid);
                new daLedger().SyncAccountsPayable();
            });

            Assert.Empty(shown);
            Assert.Equal(600m, new daLedger().GetAPBalance(vendor, date));
            Assert.Equal(1, Db.Scalar("SELECT VendorID FROM BillHeader WHERE BillID = @p0", orphan.BillID));
            Assert.Equal(1, Db.Scalar("SELECT ControlID FROM CheckDetails WHERE CheckID = @p0", stray.CheckID));
            Assert.Equal(vendor, Db.Scalar("SELECT VendorID FROM BillHeader WHERE BillID = @p0", bill.BillID));
        }

        [Fact]
        public void AnUnknownPayeeIsMovedToTheZeroFillerVendor()
        {
            daBill orphan = new daBill(), read = new daBill();
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                orphan.SaveBill(0, 999997, "Z-1", new DateTime(2031, 6, 1), BillLines(Account("Operating Expense"), 0, 1m));
                new daLedger().SyncAccountsPayable();
                read.GetBill(orphan.BillID);
            }));
            // Together with the test above, this expects vendor ID 1 to read back as Zero Filler.
            Assert.Equal("Zero Filler", read.VendorName);
        }

        [Fact]
        public void ABillWithALineTheDatabaseRefusesIsNotSavedWithoutIt()
        {
            string number = Unique("R");
            DataTable lines = BillLines(Account("Operating Expense"), 0, 12m, 30m);
            // The database is expected to refuse a 300-character memo. The bill must then leave no
            // header row and keep BillID 0, so the valid first line is not saved on its own
            // either.
            lines.Rows[1]["Memo"] = new string('m', 300);
            daBill bill = new daBill();
            Assert.NotEmpty(MessageBoxes.Capture(() => bill.SaveBill(0, Vendor(Unique("Paint Co")), number, new DateTime(2031, 7, 1), lines)));
            Assert.Equal(0, Db.Count("BillHeader", "BillNumber = @p0", number));
            Assert.Equal(0, bill.BillID);
        }

        [Fact]
        public void BillsAreSteppedPastID32767()
        {
            // Reseeds the identity so that new BillIDs lie above 32767, the largest 16-bit value,
            // unless the table is already past 40000. Next and previous must still find the two
            // new bills.
            if (Convert.ToInt32(Db.Scalar("SELECT ISNULL(MAX(BillID), 0) FROM BillHeader")) < 40000) Db.Execute("DBCC CHECKIDENT ('BillHeader', RESEED, 40000)");
            int expense = Account("Operating Expense"), vendor = Vendor(Unique("Big Co"));
            daBill first = new daBill(), second = new daBill();
            int next = 0, previous = 0;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                first.SaveBill(0, vendor, "N-1", new DateTime(2031, 8, 1), BillLines(expense, 0, 1m));
                second.SaveBill(0, vendor, "N-2", new DateTime(2031, 8, 1), BillLines(expense, 0, 2m));
                next = first.GetNextBillID(first.BillID);
                previous = second.GetPreviousBillID(second.BillID);
            }));
            Assert.Equal(new[] { second.BillID, first.BillID }, new[] { next, previous });
        }
    }
}

/*
 * Tests saving, reading, numbering, stepping through, clearing and deleting bank deposits through
 * daDeposit. Each test makes its own bank and sales accounts with Account and Unique, so deposit
 * numbers count from 1 for that bank. Lines builds the grid that SaveDeposit takes. Db queries and
 * fresh daDeposit objects then read back what was stored.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;
using static Sk1.Tests.Make;

namespace Sk1.Tests
{
    public class DepositTests
    {
        // The deposit grid: a blank last row (no Amount) is what an unfinished entry line leaves.
        static DataTable Lines(int account, int control, params decimal[] amounts)
        {
            // Columns added by name only are string-typed, so every value in the grid, including
            // the amounts, is stored as text.
            DataTable lines = new DataTable();
            foreach (string c in new[] { "CustomerID", "LedgerAccountID", "Amount", "RefNumber", "Memo", "ControlID" }) lines.Columns.Add(c);
            // The reference and memo are built from the amount, so 500m gives "ck500" and "memo
            // 500", which the read-back asserts match.
            foreach (decimal a in amounts) lines.Rows.Add(0, account, a, "ck" + a, "memo " + a, control);
            lines.Rows.Add(0, account, DBNull.Value, "", "", control);
            return lines;
        }

        [Fact]
        public void ADepositWithThreeLinesIsNumberedAndReadsBackWhole()
        {
            int bank = Account("Asset", Unique("Bank"));
            string salesName = Unique("Sales");
            int sales = Account("Sales", salesName);
            string stock = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The vehicle's ID is used as the ControlID on the first deposit's lines, so the
            // details view can show its stock number.
            int vehicle = new daVehicle { StockNumber = stock, Year = 2019, Make = "Kia", Model = "Rio", Vin = "" }.Save(0);
            DateTime date = new DateTime(2034, 2, 3);
            daDeposit first = new daDeposit(), second = new daDeposit(), read = new daDeposit();
            DataView view = null;

            var shown = MessageBoxes.Capture(() =>
            {
                first.SaveDeposit(0, bank, date, Lines(sales, vehicle, 500m, 250.25m, 9.75m));
                // The second deposit is saved for the same bank, so it must take number 2.
                second.SaveDeposit(0, bank, date, Lines(sales, 0, 1m));
                read.GetDeposit(first.DepositID);
                view = read.GetDepositDetails(first.DepositID);
            });

            Assert.Empty(shown);
            // BankID is read through the class name, so it is static and holds the bank from the
            // last load. An uncleared deposit reads back with UtilityCode.MaxDate as its cleared
            // date.
            Assert.Equal(new object[] { bank, date, 1, UtilityCode.MaxDate }, new object[] { daDeposit.BankID, read.DepositDate, read.DepositNumber, read.ClearedDate });
            // The blank last row from Lines is not stored, so only the three amounts come back.
            Assert.Equal(new[] { 500m, 250.25m, 9.75m }, Amounts(read.DepositDetails));
            Assert.Equal(2, Db.Scalar("SELECT DepositNumber FROM DepositHeader WHERE DepositID = @p0", second.DepositID));
            DataRowView line = view.Cast<DataRowView>().First();
            Assert.Equal(new object[] { salesName, stock, "ck500", "memo 500", 500m },
                new[] { line["LedgerAccountName"], line["StockNumber"], line["CheckNumber"], line["Memo"], line["Amount"] });
            // After deposits 1 and 2, the next number for this bank is 3.
            Assert.Equal(3, new daDeposit().GetNextDepositNumber(bank));

            MessageBoxes.Capture(() => first.DeleteDeposit(bank, first.DepositID));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM DepositDetails WHERE DepositID = @p0", first.DepositID));
            // Once the deposit is deleted, looking up its bank returns 0.
            Assert.Equal(0, first.GetBankID(first.DepositID));
        }

        [Fact]
        public void DepositsAreSteppedByDateEditedInPlaceAndClearedAndAnUnknownBankIsRepaired()
        {
            int bank = Account("Asset", Unique("Bank")), sales = Account("Sales", Unique("Sales"));
            string checkingName = Unique("Checking");
            // DefaultChecking is a static setting, so assigning it here also changes its value for
            // any later code that reads it.
            LedgerAccountMapping.DefaultChecking = Account("Asset", checkingName);
            DateTime day = new DateTime(2034, 3, 1);
            daDeposit early = new daDeposit(), late = new daDeposit(), sameDay = new daDeposit(), read = new daDeposit();
            string name = null;

            var shown = MessageBoxes.Capture(() =>
            {
                // The later-dated deposit is saved first and gets number 1. The deposit on the
                // first day therefore gets number 2, so numbers follow save order, not date.
                late.SaveDeposit(0, bank, day.AddDays(5), Lines(sales, 0, 1m));
                early.SaveDeposit(0, bank, day, Lines(sales, 0, 2m));
                sameDay.SaveDeposit(0, bank, day, Lines(sales, 0, 3m));
                // Saving again with the deposit's own ID edits it in place: it keeps number 2, and
                // its lines become 4 and 5.
                early.SaveDeposit(early.DepositID, bank, day, Lines(sales, 0, 4m, 5m));
                early.UpdateClearedStatus(true, early.DepositID, day.AddDays(9));
                read.GetDeposit(early.DepositID);
                // The bank ID is pointed at 999999, which is not the ID of a bank made here. The
                // two lookups after it must fall back to DefaultChecking.
                Db.Execute("UPDATE DepositHeader SET BankID = 999999 WHERE DepositID = @p0", late.DepositID);
                name = late.GetCheckingAccountName(late.DepositID);
            });

            Assert.Empty(shown);
            Assert.Equal(new object[] { 2, day.AddDays(9) }, new object[] { read.DepositNumber, read.ClearedDate });
            Assert.Equal(new[] { 4m, 5m }, Amounts(read.DepositDetails));
            // From the earlier deposit on the same date, the next deposit is the one saved after
            // it that day. The previous is 0, because the other deposit is dated later.
            Assert.Equal(new[] { sameDay.DepositID, 0 }, new[] { early.GetNextDepositID(early.DepositID, bank, day), early.GetPreviousDepositID(early.DepositID, bank, day) });
            Assert.Equal(early.DepositID, sameDay.GetPreviousDepositID(sameDay.DepositID, bank, day));
            Assert.Equal(checkingName, name);
            // The header's bank is set to DefaultChecking by the lookups above, so GetBankID now
            // returns that account.
            Assert.Equal(LedgerAccountMapping.DefaultChecking, late.GetBankID(late.DepositID));
        }

        [Fact]
        public void ALineTheDetailsTableRefusesLeavesTheDepositAsItWas()
        {
            int bank = Account("Asset", Unique("Bank")), sales = Account("Sales", Unique("Sales"));
            daDeposit kept = new daDeposit(), refused = new daDeposit(), read = new daDeposit();
            DataTable longReference = Lines(sales, 0, 6m);
            // The 60-character reference is the value the details table refuses, so saving these
            // lines must raise at least one message.
            longReference.Rows[0]["RefNumber"] = new string('7', 60);

            var shown = MessageBoxes.Capture(() =>
            {
                kept.SaveDeposit(0, bank, new DateTime(2034, 5, 1), Lines(sales, 0, 4m, 5m));
                // This save replaces the deposit's lines with the refused one. The kept deposit
                // must still read back 4 and 5 afterwards.
                kept.SaveDeposit(kept.DepositID, bank, new DateTime(2034, 5, 1), longReference);
                refused.SaveDeposit(0, bank, new DateTime(2034, 5, 2), longReference);
                read.GetDeposit(kept.DepositID);
            });

            Assert.NotEmpty(shown);
            Assert.Equal(new[] { 4m, 5m }, Amounts(read.DepositDetails));
            // The refused new deposit must leave no header, so the bank has only the kept deposit.
            Assert.Equal(1, Db.Scalar("SELECT COUNT(*) FROM DepositHeader WHERE BankID = @p0", bank));
        }

        [Fact]
        public void ADepositNumberIsTakenOnlyOnceItsBankHasIt()
        {
            int bank = Account("Asset", Unique("Bank")), sales = Account("Sales", Unique("Sales"));
            Assert.Empty(MessageBoxes.Capture(() => new daDeposit().SaveDeposit(0, bank, new DateTime(2034, 4, 1), Lines(sales, 0, 1m))));
            daDeposit deposit = new daDeposit();
            // FindDepositNumber takes the number as a string. "1" exists for this bank after one
            // save, and "2" does not.
            Assert.Equal(new[] { true, false }, new[] { deposit.FindDepositNumber(bank, "1"), deposit.FindDepositNumber(bank, "2") });
        }
    }
}

/*
 * Tests bank debits against the database. A debit's lines read back as saved and go with it when
 * it is deleted, and saving under an existing ID replaces the lines. Clearing sets the cleared
 * date, and stepping by ID stays within one bank account.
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
    public class BankDebitTests
    {
        // The debit grid: a blank last row (no Amount) is what an unfinished entry line leaves.
        static DataTable Lines(int account, params decimal[] amounts)
        {
            DataTable lines = new DataTable();
            foreach (string c in new[] { "LedgerAccountID", "Amount", "RefNumber", "Memo", "ControlID" }) lines.Columns.Add(c);
            // RefNumber and Memo are built from the amount, so 12.5 gives "ref12.5" and "fee
            // 12.5", as asserted below.
            foreach (decimal a in amounts) lines.Rows.Add(account, a, "ref" + a, "fee " + a, 0);
            // The asserts expect only the filled lines back, so saving must skip a row that has no
            // Amount.
            lines.Rows.Add(account, DBNull.Value, "", "", 0);
            return lines;
        }

        [Fact]
        public void ABankDebitWithThreeLinesReadsBackWholeAndIsDeleted()
        {
            int bank = Account("Asset"), fees = Account("Operating Expense");
            DateTime date = new DateTime(2035, 1, 20);
            daBankDebit debit = new daBankDebit(), read = new daBankDebit();

            var shown = MessageBoxes.Capture(() =>
            {
                debit.SaveBankDebit(0, bank, date, Lines(fees, 35m, 12.5m, 0.99m));
                read.GetBankDebit(debit.BankDebitID);
            });

            Assert.Empty(shown);
            // An uncleared debit reads back with UtilityCode.MaxDate as its cleared date. The bank
            // is read from daBankDebit.BankID on the type, not from an object.
            Assert.Equal(new object[] { bank, date, UtilityCode.MaxDate }, new object[] { daBankDebit.BankID, read.BankDebitDate, read.ClearedDate });
            Assert.Equal(new[] { 35m, 12.5m, 0.99m }, Amounts(read.BankDebitDetails));
            Assert.Equal(new object[] { fees, "ref12.5", "fee 12.5" }, new[] { read.BankDebitDetails.Rows[1]["LedgerAccountID"], read.BankDebitDetails.Rows[1]["RefNumber"], read.BankDebitDetails.Rows[1]["Memo"] });

            MessageBoxes.Capture(() => debit.DeleteBankDebit(bank, debit.BankDebitID));
            // After deletion, GetBankID gives 0 for the removed ID.
            Assert.Equal(0, debit.GetBankID(debit.BankDebitID));
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM BankDebitDetails WHERE BankDebitID = @p0", debit.BankDebitID));
        }

        [Fact]
        public void DebitsAreSteppedWithinTheirBankEditedInPlaceAndCleared()
        {
            int bank = Account("Asset"), other = Account("Asset"), fees = Account("Operating Expense");
            DateTime date = new DateTime(2035, 2, 1);
            daBankDebit first = new daBankDebit(), elsewhere = new daBankDebit(), last = new daBankDebit(), read = new daBankDebit();

            var shown = MessageBoxes.Capture(() =>
            {
                first.SaveBankDebit(0, bank, date, Lines(fees, 1m));
                // This debit belongs to another bank and is saved between first and last, so
                // stepping within the bank must pass over it.
                elsewhere.SaveBankDebit(0, other, date, Lines(fees, 2m));
                last.SaveBankDebit(0, bank, date.AddDays(3), Lines(fees, 3m));
                first.SaveBankDebit(first.BankDebitID, bank, date, Lines(fees, 4m, 5m));
                first.UpdateClearedStatus(true, first.BankDebitID, date.AddDays(10));
                read.GetBankDebit(first.BankDebitID);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { 4m, 5m }, Amounts(read.BankDebitDetails));
            Assert.Equal(date.AddDays(10), read.ClearedDate);
            // Expected: next after first is last, and previous before last is first. Given ID 0,
            // previous gives the bank's last debit and next gives 0.
            Assert.Equal(new[] { last.BankDebitID, first.BankDebitID, last.BankDebitID, 0 }, new[] {
                first.GetNextBankDebitID(first.BankDebitID, bank, date), last.GetPreviousBankDebitID(last.BankDebitID, bank, date),
                first.GetPreviousBankDebitID(0, bank, date), first.GetNextBankDebitID(0, bank, date) });
            Assert.Equal(date.AddDays(3), first.GetLastBankDebitDate(bank));
        }
    }
}

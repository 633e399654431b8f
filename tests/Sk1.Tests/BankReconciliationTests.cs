/*
 * Exercises bank reconciliation in the ledger. Each test builds a fresh checking account and posts
 * checks, deposits, bank debits and journal entries against it through the data-access classes. It
 * then marks some of them cleared and checks the book balance, the cleared balance, the cleared
 * debits and credits, and the checkbook register. ChartOfAccountsTests also calls the helpers
 * here. Each helper wraps its save in MessageBoxes.Capture and fails if the save shows any
 * message.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class BankReconciliationTests
    {
        /// <summary>
        /// Builds the name from ten hex characters of a new GUID so each call gets its own account,
        /// then reads the ID back by that name.
        /// </summary>
        internal static int NewCheckingAccount()
        {
            string name = "Bank " + Guid.NewGuid().ToString("N").Substring(0, 10);
            daLedger ledger = new daLedger();
            Assert.Empty(MessageBoxes.Capture(() => ledger.AddNewCheckingAccount(name)));
            return ledger.GetLedgerAccountID(name);
        }

        /// <summary>
        /// accountAmount is read in pairs, account then amount, one grid line per pair; an odd
        /// count throws IndexOutOfRangeException on the last pair. Every check saved here is new
        /// (ID 0) and carries check number 1001. The line amounts are money out of the bank: lines
        /// of 60 and 40 lower the balance by 100.
        /// </summary>
        internal static int Check(int bank, DateTime date, params object[] accountAmount)
        {
            DataTable lines = JournalEntryTests.Grid("AccountID,Amount,Memo,ControlID");
            for (int i = 0; i < accountAmount.Length; i += 2) lines.Rows.Add(accountAmount[i], accountAmount[i + 1], "check", "");
            daCheck check = new daCheck();
            Assert.Empty(MessageBoxes.Capture(() => check.SaveCheck(0, bank, 0, "1001", date, lines)));
            return check.CheckID;
        }

        /// <summary>
        /// Saves a one-line deposit with an empty CustomerID, taking amount from account into bank;
        /// the ID is read from the daDeposit after the save.
        /// </summary>
        internal static int Deposit(int bank, DateTime date, int account, string amount)
        {
            daDeposit deposit = new daDeposit();
            DataTable lines = JournalEntryTests.Grid("CustomerID,LedgerAccountID,Amount,RefNumber,Memo,ControlID", "", account, amount, "r1", "deposit", "");
            Assert.Empty(MessageBoxes.Capture(() => deposit.SaveDeposit(0, bank, date, lines)));
            return deposit.DepositID;
        }

        [Fact]
        public void ABankAccountIsReconciledItemByItemAndAllAtOnce()
        {
            int bank = NewCheckingAccount();
            DateTime start = new DateTime(2042, 6, 1), end = new DateTime(2042, 6, 30);
            // Items dated two to five days after start: a check of 100 out (60 + 40), a deposit of
            // 500 in, a bank debit of 25 out and a transfer of 30 in.
            int check = Check(bank, start.AddDays(2), 700, "60", 701, "40");
            int deposit = Deposit(bank, start.AddDays(3), 702, "500");
            daBankDebit debit = new daBankDebit();
            Assert.Empty(MessageBoxes.Capture(() => debit.SaveBankDebit(0, bank, start.AddDays(4), JournalEntryTests.Grid("LedgerAccountID,Amount,RefNumber,Memo,ControlID", 703, "25", "", "fee", ""))));
            int entry = JournalEntryTests.NewEntry(start.AddDays(5), "transfer in", JournalEntryTests.Lines(bank, "30", "", "", 704, "-30", "", ""));

            daLedger ledger = new daLedger();
            // Book balance: -100 + 500 - 25 + 30 = 405.
            Assert.Equal(405m, ledger.GetCheckbookBalance(bank));
            // An hour before the debit's date leaves the debit out, giving -100 + 500 = 400; the
            // next assert shows the as-of date takes in items dated that day.
            Assert.Equal(400m, ledger.GetCheckbookBalance(bank, start.AddDays(4).AddHours(-1)));
            Assert.Equal(405m, ledger.GetCheckbookBalance(bank, start.AddDays(5)));

            Assert.Empty(MessageBoxes.Capture(() =>
            {
                new daCheck().UpdateClearedStatus(true, check, end);
                new daDeposit().UpdateClearedStatus(true, deposit, end);
            }));
            // Only the cleared check and deposit count: -100 + 500 = 400, with 100 of cleared
            // debits and 500 of cleared credits.
            Assert.Equal(400m, ledger.GetClearedCheckbookBalance(bank, end));
            Assert.Equal(100m, ledger.GetClearedDebits(bank, start, end));
            Assert.Equal(500m, ledger.GetClearedCredits(bank, start, end));

            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // Clearing the debit and the entry across the window adds -25 + 30, giving 405.
                debit.MarkAll(start, end, true);
                new daEntry().MarkAll(start, end, true);
            }));
            Assert.Equal(405m, ledger.GetClearedCheckbookBalance(bank, end));

            ArrayList register = null;
            Assert.Empty(MessageBoxes.Capture(() => register = ledger.GetCheckbookRegister(bank, start, end, false)));
            DataView rows = (DataView)register[0];
            Assert.Equal(4, rows.Count);
            Assert.Equal(new[] { "Check", "Deposit", "Bank Debit", "Journal Entry" }, new[] { rows[0]["RegisterType"], rows[1]["RegisterType"], rows[2]["RegisterType"], rows[3]["RegisterType"] });
            // The running balance goes -100, then +500 to 400, -25 to 375 and +30 to 405; the two
            // totals that follow the view in the list are 405 as well.
            Assert.Equal(new[] { -100m, 400m, 375m, 405m }, rows.Cast<DataRowView>().Select(r => (decimal)r["Balance"]));
            Assert.Equal(405m, register[1]);
            Assert.Equal(405m, register[2]);
        }

        [Fact]
        public void TransfersCountOnBothSidesPriorUnclearedItemsJoinTheRegisterAndUnmarkingUnclears()
        {
            int bank = NewCheckingAccount(), other = NewCheckingAccount();
            // A check written on other with its line to bank moves 50 into bank, so bank's book
            // balance is 50 - 20 - 30 + 100 = 100 and other's is -50.
            Check(other, new DateTime(2043, 1, 3), bank, "50");
            int uncleared = Check(bank, new DateTime(2043, 1, 5), 700, "20");
            int cleared = Check(bank, new DateTime(2043, 1, 6), 700, "30");
            int deposit = Deposit(bank, new DateTime(2043, 2, 10), 702, "100");
            daLedger ledger = new daLedger();
            Assert.Equal(100m, ledger.GetCheckbookBalance(bank));
            Assert.Equal(-50m, ledger.GetCheckbookBalance(other));

            DateTime start = new DateTime(2043, 2, 1), end = new DateTime(2043, 2, 28);
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                new daCheck().UpdateClearedStatus(true, cleared, new DateTime(2043, 1, 7));
                new daDeposit().MarkAll(start, end, true);
            }));
            // Cleared items are only the check of 30 and the deposit of 100, so -30 + 100 = 70;
            // the uncleared transfer and the check of 20 are left out.
            Assert.Equal(70m, ledger.GetClearedCheckbookBalance(bank, end));
            // With true, the register also carries the check of 20, which is dated before start
            // and still uncleared, as its first row.
            DataView rows = (DataView)ledger.GetCheckbookRegister(bank, start, end, true)[0];
            Assert.Equal(2, rows.Count);
            Assert.Equal(uncleared, Convert.ToInt32(rows[0]["TransID"]));
            Assert.Equal(false, rows[0]["Cleared"]);
            // That row's balance is -20 alone, and the deposit brings it to -20 + 100 = 80.
            Assert.Equal(-20m, rows[0]["Balance"]);
            Assert.Equal(80m, rows[1]["Balance"]);
            // With false, only the deposit inside the window remains.
            Assert.Single((DataView)ledger.GetCheckbookRegister(bank, start, end, false)[0]);

            Assert.Empty(MessageBoxes.Capture(() =>
            {
                new daCheck().UpdateClearedStatus(false, cleared, end);
                new daDeposit().MarkAll(start, end, false);
            }));
            // Unmarking both cleared items leaves nothing cleared, so the cleared balance falls to
            // 0.
            Assert.Equal(0m, ledger.GetClearedCheckbookBalance(bank, end));
        }

        [Fact]
        public void AClearedEntryIntoTheBankIsNoDebitAndOneOutOfItIs()
        {
            int bank = NewCheckingAccount();
            DateTime day = new DateTime(2044, 3, 10);
            int into = JournalEntryTests.NewEntry(day, Make.Unique("in"), JournalEntryTests.Lines(bank, "3000", "", "", 704, "-3000", "", ""));
            int outOf = JournalEntryTests.NewEntry(day, Make.Unique("out"), JournalEntryTests.Lines(bank, "-200", "", "", 704, "200", "", ""));
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                new daEntry().UpdateClearedStatus(true, into, day);
                new daEntry().UpdateClearedStatus(true, outOf, day);
            }));
            // Only money out of the bank counts as a cleared debit: the 3000 in adds nothing and
            // the 200 out gives 200.
            Assert.Equal(200m, new daLedger().GetClearedDebits(bank, day, day));
        }

        [Fact]
        public void AClearedBankCreditAddsToTheCredits()
        {
            int bank = NewCheckingAccount();
            DateTime day = new DateTime(2044, 4, 10);
            daBankDebit credit = new daBankDebit();
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                credit.SaveBankDebit(0, bank, day, JournalEntryTests.Grid("LedgerAccountID,Amount,RefNumber,Memo,ControlID", 703, "-8.25", "", "interest", ""));
                credit.UpdateClearedStatus(true, credit.BankDebitID, day);
            }));
            // A bank debit with a negative amount, -8.25, is reported as 8.25 of cleared credits.
            Assert.Equal(8.25m, new daLedger().GetClearedCredits(bank, day, day));
        }
    }
}

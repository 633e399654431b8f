/*
 * Tests chart-of-accounts and financial-statement category upkeep through daLedger. It covers
 * adding, editing, resorting and deleting accounts, and refusing to delete accounts or categories
 * still in use. It also covers pushing a parent category's type down to its children and their
 * accounts, and merging accounts. Accounts come from Make.Account, and entries and checks come
 * from the helpers in JournalEntryTests and BankReconciliationTests. Results are read straight
 * from the tables to see what was stored.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;
using static Sk1.Tests.Make;

namespace Sk1.Tests
{
    public class ChartOfAccountsTests
    {
        [Fact]
        public void AnAccountIsAddedEditedResortedAndDeleted()
        {
            string name = Unique("Shop supplies");
            int id = Account("Operating Expense", name);
            daLedger ledger = new daLedger();
            // GetChartOfAccountsRecord loads the account into ledger, and its FSCategory then
            // picks the category read by GetFSCategoryInfo; that category is expected to carry the
            // account's own name.
            Assert.Empty(MessageBoxes.Capture(() => ledger.GetChartOfAccountsRecord(id)));
            ledger.GetFSCategoryInfo(ledger.FSCategory);
            Assert.Equal(name, ledger.CategoryName);
            Assert.Equal(14, ledger.ParentCategory);
            Assert.Equal("Income Statement", ledger.StatementType);
            Assert.False(ledger.ReverseSignStatus);

            Assert.Empty(MessageBoxes.Capture(() =>
            {
                ledger.GetChartOfAccountsRecord(id);
                ledger.LedgerAccountDescription = "paper and rags";
                // Reloading first means SaveAccount writes back the stored fields with only the
                // description changed.
                ledger.SaveAccount(id);
                // The first call numbers every account (some have none yet); the second puts this one first.
                ledger.ChangeLedgerAccountSortValue(id, -1);
                ledger.ChangeLedgerAccountSortValue(id, -1);
            }));
            DataTable row = Db.Table("SELECT LedgerAccountName, LedgerAccountDescription, SortOrder FROM ChartOfAccounts WHERE LedgerAccountID = @p0", id);
            Assert.Equal(name, row.Rows[0]["LedgerAccountName"]);
            Assert.Equal("paper and rags", row.Rows[0]["LedgerAccountDescription"]);
            // After two moves up, the account sits at 100 and no account is left with a null sort
            // order or one that is not a multiple of 100, so renumbering steps by 100.
            Assert.Equal(100, Convert.ToInt32(row.Rows[0]["SortOrder"]));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM ChartOfAccounts WHERE SortOrder % 100 <> 0 OR SortOrder IS NULL")));

            bool deleted = false;
            Assert.Empty(MessageBoxes.Capture(() => deleted = ledger.Delete(id)));
            Assert.True(deleted);
            Assert.False(ledger.GoodAccountID(id));
        }

        [Fact]
        public void AnAccountTypesSumTypesAreListed()
        {
            string sumType = Unique("Sum");
            // The sum type is written straight into the table on a new Sales account and must then
            // show up in the Sales list.
            Db.Execute("UPDATE ChartOfAccounts SET LedgerAccountSumType = @p0 WHERE LedgerAccountID = @p1", sumType, Account("Sales"));
            DataTable list = null;
            Assert.Empty(MessageBoxes.Capture(() => list = new daLedger().GetLedgerAccountSumTypeList("Sales")));
            Assert.Contains(list.Rows.Cast<DataRow>(), r => r["LedgerAccountSumType"] as string == sumType);
        }

        [Fact]
        public void AccountsWithPostingsAndCategoriesInUseAreKept()
        {
            int used = Account("Asset"), bank = BankReconciliationTests.NewCheckingAccount();
            JournalEntryTests.NewEntry(new DateTime(2044, 1, 2), "keeps it", JournalEntryTests.Lines(used, "10", "", "", 704, "-10", "", ""));
            // This check's only line is zero, yet the bank account is expected to be kept from
            // deletion.
            BankReconciliationTests.Check(bank, new DateTime(2044, 1, 2), 704, "0");
            daLedger ledger = new daLedger();
            int category = 0;
            bool account = true, bankAccount = true, inUse = true, unused = false;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                account = ledger.Delete(used);
                bankAccount = ledger.Delete(bank);
                // The category of an account in use can't be removed; a freshly saved category
                // with no accounts can be, and its row is gone afterwards.
                inUse = ledger.DeleteCategory(ledger.GetFSCategoryID(used));
                category = ledger.SaveCategory(0, Unique("Spare"), "Balance Sheet", "Asset", 1, false, false, false, 5);
                unused = ledger.DeleteCategory(category);
            }));
            Assert.False(account);
            Assert.False(bankAccount);
            Assert.False(inUse);
            Assert.True(unused);
            Assert.True(ledger.GoodAccountID(used) && ledger.GoodAccountID(bank));
            Assert.True(category > 0);
            Assert.Null(Db.Scalar("SELECT CategoryName FROM FSCategories WHERE CategoryID = @p0", category));
        }

        [Fact]
        public void CategoriesAreSavedResortedAndTakeTheirParentsTypeOnSync()
        {
            daLedger ledger = new daLedger();
            string name = Unique("Other debts");
            int parent = 0, child = 0;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // The parent is a Liability saved with an empty statement type. The child starts
                // as an Asset on the Income Statement with no parent, then is resaved under the
                // parent with a new name.
                parent = ledger.SaveCategory(0, name, "", "Liability", 0, true, false, false, 1);
                child = ledger.SaveCategory(0, Unique("Loans"), "Income Statement", "Asset", 0, true, false, false, 1);
                child = ledger.SaveCategory(child, name + " loans", "Income Statement", "Asset", parent, true, false, false, 1);
                // Two moves up put the child first at sort order 100, as with accounts.
                ledger.ChangeCategorySortValue(child, -1);
                ledger.ChangeCategorySortValue(child, -1);
            }));
            Assert.Equal(100, Convert.ToInt32(Db.Scalar("SELECT SortOrder FROM FSCategories WHERE CategoryID = @p0", child)));
            // An Asset account is inserted directly under the child so the sync has an account to
            // retype.
            int account = Convert.ToInt32(Db.Scalar("INSERT INTO ChartOfAccounts (LedgerAccountName, LedgerAccountType, FSCategory) VALUES (@p0, 'Asset', @p1); SELECT SCOPE_IDENTITY()", name, child));

            // MAX over an empty table gives a null scalar, which becomes DBNull here and 0 in the
            // cleanup below, so that every row added by the sync is deleted.
            object lastBalance = Db.Scalar("SELECT MAX(RecordID) FROM YearEndBalances") ?? DBNull.Value;
            try
            {
                Assert.Empty(MessageBoxes.Capture(() => ledger.SyncFSCategories()));
            }
            finally
            {
                // SyncFSCategories also closes every year since 2001; take those rows out again.
                Db.Execute("DELETE FROM YearEndBalances WHERE RecordID > @p0", lastBalance == DBNull.Value ? 0 : lastBalance);
            }
            // After the sync the child reports the parent's Liability type and the Balance Sheet,
            // though it was saved as an Asset on the Income Statement and the parent's statement
            // type was empty. Its account is retyped to Liability as well.
            ledger.GetFSCategoryInfo(child);
            Assert.Equal(name + " loans", ledger.CategoryName);
            Assert.Equal("Liability", ledger.LedgerAccountType);
            Assert.Equal("Balance Sheet", ledger.StatementType);
            Assert.True(ledger.ReverseSignStatus);
            Assert.Equal("Liability", Db.Scalar("SELECT LedgerAccountType FROM ChartOfAccounts WHERE LedgerAccountID = @p0", account));
        }

        [Fact]
        public void AnAccountWithAnEntryAndItsReversalIsKept()
        {
            int account = Account("Asset"), cash = Account("Asset");
            // The entry and its reversal net the account to zero, yet both postings remain and
            // Delete is expected to refuse.
            JournalEntryTests.NewEntry(new DateTime(2044, 1, 3), "entry", JournalEntryTests.Lines(account, "500", "", "", cash, "-500", "", ""));
            JournalEntryTests.NewEntry(new DateTime(2044, 1, 4), "reversal", JournalEntryTests.Lines(account, "-500", "", "", cash, "500", "", ""));
            daLedger ledger = new daLedger();
            bool deleted = true;
            Assert.Empty(MessageBoxes.Capture(() => deleted = ledger.Delete(account)));
            Assert.False(deleted);
            Assert.True(ledger.GoodAccountID(account));
        }

        [Fact]
        public void MergedAccountsMoveTheirPostingsAndYearEndBalancesToTheSurvivor()
        {
            int survivor = Account("Asset"), a = Account("Asset"), b = Account("Asset");
            int entry = JournalEntryTests.NewEntry(new DateTime(2044, 2, 2), "to merge", JournalEntryTests.Lines(a, "10", "", "", b, "-10", "", ""));
            DateTime yearEnd = new DateTime(2043, 12, 31);
            // Year-end balances: survivor 5 and a 7 on the same date, and b 3 a year earlier.
            Db.Execute("INSERT INTO YearEndBalances (LedgerAccountID, Date, Balance) VALUES (@p0, @p2, 5), (@p1, @p2, 7)", survivor, a, yearEnd);
            Db.Execute("INSERT INTO YearEndBalances (LedgerAccountID, Date, Balance) VALUES (@p0, @p1, 3)", b, yearEnd.AddYears(-1));

            bool merged = false;
            Assert.Empty(MessageBoxes.Capture(() => merged = new daLedger().MergeLedgerAccounts(survivor, new ArrayList { a, b })));
            Assert.True(merged);
            // Both lines of the entry, a's +10 and b's -10, now name survivor.
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM JournalEntryDetails WHERE EntryID = @p0 AND LedgerAccountID = @p1", entry, survivor)));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM ChartOfAccounts WHERE LedgerAccountID IN (@p0, @p1)", a, b)));
            DataTable balances = Db.Table("SELECT Date, Balance FROM YearEndBalances WHERE LedgerAccountID IN (@p0, @p1, @p2) ORDER BY Date", survivor, a, b);
            Assert.Equal(2, balances.Rows.Count);
            // Balances on the same date are added, 5 + 7 = 12, while b's earlier-year 3 stays a
            // row of its own; sorted by date that gives 3, then 12.
            Assert.Equal(3m, balances.Rows[0]["Balance"]);
            Assert.Equal(12m, balances.Rows[1]["Balance"]);
        }
    }
}

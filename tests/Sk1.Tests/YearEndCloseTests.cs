/*
 * Checks daLedger.CloseTheBooks on entries posted in 1992 and 1993. Balance-sheet accounts carry
 * their cumulative balances, income accounts keep only that year's amount, and net income rolls
 * into the account mapped as "Account23". The closing flag decides whether the lock date moves.
 * GetPriorCloseDate and MergeYearEndBalances are checked against the stored YearEndBalances rows.
 * The mapping, lock date and balances are all restored in finally.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;
using static Sk1.Tests.JournalEntryTests;
using static Sk1.Tests.Make;

namespace Sk1.Tests
{
    public class YearEndCloseTests
    {
        [Fact]
        public void ClosingAYearCarriesItsBalancesRollsItsIncomeIntoRetainedEarningsAndLocksTheDate()
        {
            // Years no other test posts in; the balances, the lock date and the mapping are put back.
            int cash = Account("Asset"), sales = Account("Sales"), otherSales = Account("Sales"), rent = Account("Operating Expense"), retained = Account("Equity (Permanent)");
            DateTime end92 = new DateTime(1992, 12, 31), end93 = new DateTime(1993, 12, 31);
            NewEntry(new DateTime(1992, 5, 1), Unique("sale"), Lines(cash, "500", "", "", sales, "-500", "", ""));
            NewEntry(new DateTime(1993, 3, 1), Unique("sale"), Lines(cash, "1000", "", "", sales, "-1000", "", ""));
            NewEntry(new DateTime(1993, 4, 1), Unique("rent"), Lines(rent, "300", "", "", cash, "-300", "", ""));
            NewEntry(new DateTime(1993, 6, 1), Unique("sale"), Lines(cash, "200", "", "", otherSales, "-200", "", ""));
            // Saves the lock date and the retained-earnings mapping so the finally block can put
            // them back.
            object lockDate = Db.Scalar("SELECT LockDate FROM DealerInfo");
            int mappedRetained = LedgerAccountMapping.GetLedgerAccountID("Account23");
            daLedger ledger = new daLedger();
            DataTable closed = null, balances;
            DateTime[] dates = null;
            try
            {
                Assert.Empty(MessageBoxes.Capture(() =>
                {
                    LedgerAccountMapping.Save("Account23", retained);
                    // Reloads the static mapping so that the Save just made takes effect.
                    LedgerAccountMapping.MapLedgerAccounts();
                    daDealerInfo.SetLockDate(new DateTime(1991, 6, 30));
                    DateTime set = GlobalProcedures.GetLockDate();
                    // Passing false moves the lock date to the closed year's end, while passing
                    // true below leaves it at end92.
                    ledger.CloseTheBooks(end92, false);
                    DateTime locked92 = daDealerInfo.GetLockDate();
                    ledger.CloseTheBooks(end93, true);
                    DateTime notLocked = daDealerInfo.GetLockDate();
                    // Closing the same year again replaces its balances rather than adding to them.
                    closed = ledger.CloseTheBooks(end93, false);
                    // GetPriorCloseDate returns the latest close strictly before the date given:
                    // end92 for end93, and end93 for the day after.
                    dates = new[] { set, locked92, notLocked, GlobalProcedures.GetLockDate(), ledger.GetPriorCloseDate(end93), ledger.GetPriorCloseDate(end93.AddDays(1)) };
                    // Folds sales' year-end rows into otherSales; the sales rows are gone
                    // afterwards.
                    ledger.MergeYearEndBalances(otherSales, sales);
                }));
                balances = Db.Table("SELECT Date, LedgerAccountID, Balance FROM YearEndBalances WHERE LedgerAccountID IN (@p0, @p1, @p2, @p3, @p4) ORDER BY Date, LedgerAccountID",
                    cash, sales, otherSales, rent, retained);
            }
            finally
            {
                // Removes only the rows for the two closing dates, which no other test writes.
                Db.Execute("DELETE FROM YearEndBalances WHERE Date IN (@p0, @p1)", end92, end93);
                Db.Execute("UPDATE DealerInfo SET LockDate = @p0", lockDate);
                LedgerAccountMapping.Save("Account23", mappedRetained);
                LedgerAccountMapping.MapLedgerAccounts();
            }

            Assert.Equal(new[] { new DateTime(1991, 6, 30), end92, end92, end93, end92, end93 }, dates);
            // Cash carries 500 + 1000 - 300 + 200 = 1400; sales and rent show only 1993; and
            // retained is -500 from 1992 plus (-1000 - 200 + 300) for 1993, giving -1400.
            Assert.Equal(new[] { 1400m, -1000m, -200m, 300m, -1400m }, new[] { cash, sales, otherSales, rent, retained }.Select(id => (decimal)closed.Select("LedgerAccountID = " + id).Single()["Balance"]));
            // After the merge, otherSales holds sales' figures as well: -500 for 1992, and -200 +
            // -1000 = -1200 for 1993. The "0.##" format prints -500.00 as -500.
            Assert.Equal(new[] { $"{end92:d} {cash} 500", $"{end92:d} {otherSales} -500", $"{end92:d} {retained} -500",
                $"{end93:d} {cash} 1400", $"{end93:d} {otherSales} -1200", $"{end93:d} {rent} 300", $"{end93:d} {retained} -1400" },
                balances.Rows.Cast<DataRow>().Select(r => $"{r[0]:d} {r[1]} {(decimal)r[2]:0.##}"));
        }
    }
}

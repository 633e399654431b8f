/*
 * Checks the daLedger reports against amounts the tests post themselves: trial balance, account
 * and control detail, net and operating income, out-of-balance journals, and the income statement
 * and balance sheet. Entries go in through JournalEntryTests.NewEntry, daBill,
 * BankReconciliationTests.Deposit or raw SQL. Debits are positive amounts and credits negative.
 * Every NewEntry here balances except the one in AnUnbalancedEntryShowsInItsJournal. Each test
 * makes fresh accounts and dates its entries where it chooses. It then runs the report calls
 * inside MessageBoxes.Capture, asserts Capture returned nothing, and compares amounts traced by
 * hand from the posted entries.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class LedgerReportTests
    {
        [Fact]
        public void TheLedgerReportsAddUpAMonthOfEntries()
        {
            // Net income takes in every house loan's interest, so the month lies before any loan.
            int cash = Make.Account("Asset"), sales = Make.Account("Sales"), cost = Make.Account("Cost of Sales");
            int rent = Make.Account("Operating Expense"), interest = Make.Account("Other Income/Expense");
            // Only March 1971 is reported, so the February sale posted next lands before start and
            // feeds only the Beginning balances (cash 200, sales -200).
            DateTime start = new DateTime(1971, 3, 1), end = new DateTime(1971, 3, 31);
            JournalEntryTests.NewEntry(new DateTime(1971, 2, 1), "earlier sale", JournalEntryTests.Lines(cash, "200", "", "", sales, "-200", "", ""));
            // The cash line carries control 55, which GetControlDetail filters on below; no other
            // line here uses it.
            JournalEntryTests.NewEntry(start.AddDays(9), "sale", JournalEntryTests.Lines(cash, "1000", "car", 55, sales, "-1000", "", ""));
            JournalEntryTests.NewEntry(start.AddDays(14), "its cost", JournalEntryTests.Lines(cost, "600", "", "", cash, "-600", "", ""));
            JournalEntryTests.NewEntry(start.AddDays(19), "rent", JournalEntryTests.Lines(rent, "150", "", "", cash, "-150", "", ""));
            // Cash activity for the month is 1000 - 600 - 150 - 30 = 220.
            JournalEntryTests.NewEntry(start.AddDays(24), "interest", JournalEntryTests.Lines(interest, "30", "", "", cash, "-30", "", ""));

            daLedger ledger = new daLedger();
            ArrayList trial = null;
            DataTable detail = null, control = null;
            decimal net = 0, operating = 0;
            // Every report call sits inside Capture, and Assert.Empty fails the test if Capture
            // returns anything while they run.
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // The trial balance comes back as an ArrayList whose first item is the DataTable
                // read below.
                trial = ledger.GetTrialBalance(start, end, false, false);
                detail = ledger.GetLedgerAccountDetail(cash, 200, start, end, false);
                control = ledger.GetControlDetail(cash, 55, 0, start, end, false);
                net = ledger.GetNetIncome(start, end);
                operating = ledger.GetOperatingIncome(start, end);
            }));
            DataTable rows = (DataTable)trial[0];
            // Single throws unless exactly one trial balance row has that account ID.
            DataRow Row(int id) => rows.Select("LedgerAccountID = " + id).Single();
            // Cash runs 200 before March, 220 of activity, 420 at the end.
            Assert.Equal(new object[] { 200m, 220m, 420m }, new[] { Row(cash)["Beginning"], Row(cash)["Activity"], Row(cash)["Ending"] });
            // Sales keeps its credit sign: -200 before, -1000 in March, -1200 at the end.
            Assert.Equal(new object[] { -200m, -1000m, -1200m }, new[] { Row(sales)["Beginning"], Row(sales)["Activity"], Row(sales)["Ending"] });
            // Net income is reported with the credit sign: -(1000 - 600 - 150 - 30) = -220.
            Assert.Equal(-220m, net);
            // Operating income leaves out the 30 of other income/expense: -(1000 - 600 - 150) =
            // -250.
            Assert.Equal(-250m, operating);
            // The detail opens with a row whose Transaction is "Balance" and holds the 200 cash
            // had before start.
            Assert.Equal(new object[] { "Balance", 200m }, new[] { detail.Rows[0]["Transaction"], detail.Rows[0]["Balance"] });
            // That opening row plus the four March cash lines make five rows, and the last running
            // balance is 200 + 220 = 420.
            Assert.Equal(5, detail.Rows.Count);
            Assert.Equal(420m, detail.Rows[4]["Balance"]);
            // Control 55 gives the opening row plus the one sale line; its balance is 1000 because
            // no earlier line carried control 55.
            Assert.Equal(2, control.Rows.Count);
            Assert.Equal(new object[] { 1000m, 1000m }, new[] { control.Rows[1]["Amount"], control.Rows[1]["Balance"] });
        }

        [Fact]
        public void AnUnbalancedEntryShowsInItsJournal()
        {
            // Picks one of the first 28 days of November 2048 and reports only that day.
            DateTime day = new DateTime(2048, 11, 1).AddDays(new Random().Next(28));
            // A 100 debit against a -90 credit leaves the entry 10 out of balance.
            JournalEntryTests.NewEntry(day, "unbalanced", JournalEntryTests.Lines(Make.Account("Asset"), "100", "", "", Make.Account("Sales"), "-90", "", ""));
            DataTable journals = null;
            Assert.Empty(MessageBoxes.Capture(() => journals = new daLedger().FindOutOfBalanceJournal(day, day)));
            // The JournalEntryDetails row shows the 10 difference, and CheckDetails still has a
            // row, at 0, even though nothing unbalanced was posted there.
            Assert.Equal(10m, journals.Select("Journal = 'JournalEntryDetails'").Single()["Balance"]);
            Assert.Equal(0m, journals.Select("Journal = 'CheckDetails'").Single()["Balance"]);
        }

        [Fact]
        public void TheStatementsShowTheCategoryTotalsAndTheProfitLines()
        {
            // The balance sheet reads ledger account 17 its own way; keep this test's accounts past it.
            while (Convert.ToInt32(Db.Scalar("SELECT COALESCE(MAX(LedgerAccountID), 0) FROM ChartOfAccounts")) < 17) Make.Account("Asset");
            int cash = Make.Account("Asset"), loan = Make.Account("Liability"), capital = Make.Account("Equity (Permanent)");
            int sales = Make.Account("Sales"), cost = Make.Account("Cost of Sales");
            int rent = Make.Account("Operating Expense"), interest = Make.Account("Other Income/Expense");
            DateTime start = new DateTime(1972, 1, 1), end = new DateTime(1972, 12, 31);
            // Opening cash of 800 is funded by 500 of capital and 300 of loan.
            JournalEntryTests.NewEntry(start.AddDays(4), "opening", JournalEntryTests.Lines(cash, "800", "", "", capital, "-500", "", "", loan, "-300", "", ""));
            JournalEntryTests.NewEntry(start.AddDays(40), "sale", JournalEntryTests.Lines(cash, "1000", "", "", sales, "-1000", "", ""));
            JournalEntryTests.NewEntry(start.AddDays(41), "its cost", JournalEntryTests.Lines(cost, "600", "", "", cash, "-600", "", ""));
            JournalEntryTests.NewEntry(start.AddDays(60), "rent", JournalEntryTests.Lines(rent, "150", "", "", cash, "-150", "", ""));
            // Cash at year end is 800 + 1000 - 600 - 150 - 30 = 1020.
            JournalEntryTests.NewEntry(start.AddDays(90), "interest", JournalEntryTests.Lines(interest, "30", "", "", cash, "-30", "", ""));

            DataTable income = null, balance = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                income = new daLedger().GetFinancialStatement("Income Statement", start, end);
                balance = new daLedger().GetFinancialStatement("Balance Sheet", start, end);
            }));
            // Labels are matched after Trim, so padded Line text still matches; Single fails if a
            // label is missing or repeated.
            object Line(DataTable statement, string line) => statement.Rows.Cast<DataRow>().Single(r => r["Line"].ToString().Trim() == line)["Amount"];
            // Revenue and costs show as positive amounts: 1000 - 600 = 400 gross, 400 - 150 = 250
            // operating, and 250 - 30 = 220 net, with other income/expense as -30.
            Assert.Equal(new object[] { 1000m, 600m, 400m, 150m, 250m, -30m, 220m },
                new[] { "Total Revenue", "Total Cost of Sales", "Total Gross Profit", "Total Operating Expenses", "Total Operating Income", "Total Other Income/Expense", "Net Income" }.Select(l => Line(income, l)));
            // Assets of 1020 equal 300 of liabilities plus 720 of equity, which is 500 of capital
            // plus the 220 of net income YTD.
            Assert.Equal(new object[] { 1020m, 300m, 220m, 720m, 1020m },
                new[] { "Total Assets", "Total Liabilities", "Net Income YTD", "Total Equity", "Total Liabilities And Equity" }.Select(l => Line(balance, l)));
        }

        [Fact]
        public void AYearWithNoGrossProfitKeepsTheRevenueLineAndTheProfitsUnderIt()
        {
            // The sales account sits right under Revenue, so its amount shows on the Revenue line.
            int cash = Make.Account("Asset"), sales = Make.Account("Sales"), cost = Make.Account("Cost of Sales"), rent = Make.Account("Operating Expense");
            daLedger ledger = new daLedger();
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // The same ledger object carries the sales account's record from this load,
                // through the FSCategory change, into SaveAccount.
                ledger.GetChartOfAccountsRecord(sales);
                ledger.FSCategory = 8;
                ledger.SaveAccount(sales);
            }));
            DateTime start = new DateTime(1965, 1, 1), end = new DateTime(1965, 12, 31);
            JournalEntryTests.NewEntry(start.AddDays(40), "sale", JournalEntryTests.Lines(cash, "1000", "", "", sales, "-1000", "", ""));
            // The cost equals the sale, so gross profit is 0.
            JournalEntryTests.NewEntry(start.AddDays(41), "its cost", JournalEntryTests.Lines(cost, "1000", "", "", cash, "-1000", "", ""));
            JournalEntryTests.NewEntry(start.AddDays(60), "rent", JournalEntryTests.Lines(rent, "150", "", "", cash, "-150", "", ""));

            DataTable income = null;
            Assert.Empty(MessageBoxes.Capture(() => income = ledger.GetFinancialStatement("Income Statement", start, end)));
            object Line(string line) => income.Rows.Cast<DataRow>().Single(r => r["Line"].ToString().Trim() == line)["Amount"];
            // Revenue still shows the 1000 of sales, and the lines below a zero gross profit still
            // appear: 0 - 150 = -150 for operating and net income.
            Assert.Equal(new object[] { 1000m, -150m, -150m }, new[] { "Revenue", "Total Operating Income", "Net Income" }.Select(Line));
        }

        [Fact]
        public void ControlDetailListsABillNumberWithLettersBesideADeposit()
        {
            // The bill and the deposit both post to account; bank is the other side of the
            // deposit.
            int account = Make.Account("Asset"), bank = Make.Account("Asset");
            DateTime day = new DateTime(2057, 5, 6);
            // The bill number "B-510" mixes letters and digits, with 100 on account.
            Assert.Empty(MessageBoxes.Capture(() => new daBill().SaveBill(0, Make.Vendor(Make.Unique("Parts")), "B-510", day, Make.BillLines(account, 0, 100m))));
            BankReconciliationTests.Deposit(bank, day, account, "40");
            DataTable control = null;
            Assert.Empty(MessageBoxes.Capture(() => control = new daLedger().GetControlDetail(account, 0, 0, day, day, false)));
            // Row 0 precedes the two lines: the bill row keeps its number text as "B-510", and the
            // deposit row shows "1".
            Assert.Equal(new object[] { "B-510", "1" }, new[] { control.Rows[1]["Number"], control.Rows[2]["Number"] });
        }

        [Fact]
        public void InternalPartsSalesShowTheStockNumberOfTheRepairOrdersVehicle()
        {
            int account = Make.Account("Sales");
            // "R" plus seven GUID hex characters gives an eight-character stock number for this
            // run.
            string stock = "R" + Guid.NewGuid().ToString("N").Substring(0, 7);
            int vehicle = new daVehicle { StockNumber = stock, Year = 2019, Make = "Kia", Model = "Soul", Vin = "" }.Save(0);
            DateTime day = new DateTime(2058, 1, 1).AddDays(new Random().Next(3000));
            // The repair order is written directly, tied to the vehicle and its stock number, with
            // a parts amount of 40 on that day.
            Db.Execute("INSERT INTO InternalROs (VehicleID, StockNumber, RoNumber, RoDate, RoDescription, PartsAmount) VALUES (@p0, @p1, 'RO-1', @p2, 'brakes', 40)", vehicle, stock, day);
            // The account's sum type and its ControlledBy setting are set in SQL, not through
            // SaveAccount.
            Db.Execute("UPDATE ChartOfAccounts SET LedgerAccountSumType = 'Internal Parts Sales', ControlledBy = 'Stock Number' WHERE LedgerAccountID = @p0", account);
            DataTable control = null;
            Assert.Empty(MessageBoxes.Capture(() => control = new daLedger().GetControlDetail(account, 0, 0, day, day, false)));
            // Row 1 names the vehicle's stock number as its Control and shows the stored 40 with
            // its sign flipped to -40.
            Assert.Equal(new object[] { stock, -40m }, new[] { control.Rows[1]["Control"], control.Rows[1]["Amount"] });
        }

        [Fact]
        public void ControlDetailNamesTheVendorOfAnAccountControlledByVendor()
        {
            int account = Make.Account("Liability"), cash = Make.Account("Asset");
            string name = Make.Unique("NAPA Parts");
            int vendor = Make.Vendor(name);
            daLedger ledger = new daLedger();
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                ledger.GetChartOfAccountsRecord(account);
                // ControlledBy is changed between loading the record and saving it, on the same
                // ledger object.
                ledger.ControlledBy = "Vendor";
                ledger.SaveAccount(account);
            }));
            DateTime day = new DateTime(2057, 6, 7);
            // The vendor's ID is the control on the -75 line to account.
            JournalEntryTests.NewEntry(day, Make.Unique("owed"), JournalEntryTests.Lines(cash, "75", "", "", account, "-75", "", vendor));
            DataTable control = null;
            Assert.Empty(MessageBoxes.Capture(() => control = ledger.GetControlDetail(account, vendor, 0, day, day, false)));
            // The Control column shows the vendor's name, not its ID.
            Assert.Equal(name, control.Rows[1]["Control"]);
        }
    }
}

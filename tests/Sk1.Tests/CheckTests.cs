/*
 * Drives the check data layer end to end against the database. Each test saves checks through
 * daCheck with a grid built by Lines, then reads them back, steps between them by number, asks for
 * the next free number and builds the print view, and asserts on the rows that come back. Every
 * database call runs inside MessageBoxes.Capture, and an empty capture shows that no message box
 * was raised. Payees are made through the Make helpers or a saved daEmployee.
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
    public class CheckTests
    {
        // The check grid: a blank last row (no Amount) is what an unfinished entry line leaves.
        static DataTable Lines(int account, params decimal[] amounts)
        {
            DataTable lines = new DataTable();
            // The columns are added without a type, so every cell is held as a string: an amount
            // of 34.56m goes in as "34.56" and its memo as "memo 34.56".
            foreach (string c in new[] { "AccountID", "Amount", "ControlID", "Memo" }) lines.Columns.Add(c);
            foreach (decimal a in amounts) lines.Rows.Add(account, a, 0, "memo " + a);
            // The first test reads back only the amounts passed in, so SaveCheck is expected to
            // leave this trailing row out.
            lines.Rows.Add(account, DBNull.Value, 0, "");
            return lines;
        }

        [Fact]
        public void ACheckWithThreeLinesReadsBackWholeAndPrintsItsAmountInWords()
        {
            int bank = Account("Asset"), expense = Account("Operating Expense");
            string payee = Unique("Paint Shop");
            int vendor = Vendor(payee, "9 Elm St");
            DateTime date = new DateTime(2033, 6, 15);
            daCheck check = new daCheck(), read = new daCheck();
            int next = 0;
            DataView print = null;

            var shown = MessageBoxes.Capture(() =>
            {
                // A CheckID of 0 saves a new check; afterwards check.CheckID holds the new ID,
                // which the later calls and asserts use.
                check.SaveCheck(0, bank, vendor, "1201", date, Lines(expense, 1000m, 200m, 34.56m));
                read.GetCheck(check.CheckID);
                next = check.GetNextCheckNumber("1201", bank);
                print = check.GetChecksToPrint(bank, 1200, 1210);
            });

            Assert.Empty(shown);
            Assert.Equal(check.CheckID, check.GetCheckID(bank, "1201"));
            // daCheck.BankID is read from the type rather than from read, so GetCheck is expected
            // to set it there; a check not yet cleared reads back with UtilityCode.MaxDate as its
            // cleared date.
            Assert.Equal(new object[] { bank.ToString(), payee, "1201", date, UtilityCode.MaxDate },
                new object[] { daCheck.BankID, read.ThisName, read.CheckNumber, read.CheckDate, read.ClearedDate });
            Assert.Equal(new[] { 1000m, 200m, 34.56m }, Amounts(read.CheckDetails));
            // After 1201 the next number is 1202, because no check 1202 exists on this bank.
            Assert.Equal(1202, next);
            DataRowView row = print.Cast<DataRowView>().Single();
            // CheckTotal is 1000 + 200 + 34.56 = 1234.56, and CheckMemoFirst carries the memo of
            // the first grid line, "memo 1000".
            Assert.Equal(new object[] { payee, "9 Elm St", "Dover, DE 19901", 1234.56, "One Thousand Two Hundred Thirty-Four and 56/100", "memo 1000" },
                new[] { row["VendorName"], row["VendorStreet"], row["VendorCityStateZip"], row["CheckTotal"], row["CheckTotalInWords"], row["CheckMemoFirst"] });

            MessageBoxes.Capture(() => check.DeleteCheck(bank, check.CheckID));
            Assert.Equal(0, check.GetCheckID(bank, "1201"));
            // Deleting the check must also clear its detail lines, not just its header, so the
            // count for the old CheckID is 0.
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM CheckDetails WHERE CheckID = @p0", check.CheckID));
        }

        [Fact]
        public void NumbersSkipTakenOnesAndChecksAreSteppedInNumberOrderAndEdited()
        {
            int bank = Account("Asset"), expense = Account("Operating Expense");
            int vendor = Vendor(Unique("Fuel"), "");
            DateTime date = new DateTime(2033, 7, 1);
            daCheck c99 = new daCheck(), c100 = new daCheck(), c101 = new daCheck(), read = new daCheck();
            int next = 0;

            var shown = MessageBoxes.Capture(() =>
            {
                c100.SaveCheck(0, bank, vendor, "100", date, Lines(expense, 1m));
                c99.SaveCheck(0, bank, vendor, "99", date, Lines(expense, 2m));
                c101.SaveCheck(0, bank, vendor, "101", date.AddDays(1), Lines(expense, 3m));
                // Saving again with c100's existing ID replaces its lines, so the read-back holds
                // 4 and 5 and not 1.
                c100.SaveCheck(c100.CheckID, bank, vendor, "100", date, Lines(expense, 4m, 5m));
                read.GetCheck(c100.CheckID);
                next = c99.GetNextCheckNumber("99", bank);
            });

            Assert.Empty(shown);
            Assert.Equal(new[] { 4m, 5m }, Amounts(read.CheckDetails));
            // From 99 the next number skips 100 and 101, which are both taken, and lands on 102.
            Assert.Equal(102, next);
            // The previous check from 100 is 99 and the next is 101; with an empty number the
            // previous step returns the last check, 101.
            Assert.Equal(new[] { c99.CheckID, c101.CheckID, c101.CheckID }, new[] { c100.GetPreviousCheckID(bank, "100"), c100.GetNextCheckID(bank, "100"), c100.GetPreviousCheckID(bank, "") });
            // 101 is the highest number and carries the later date, date.AddDays(1).
            Assert.Equal(new object[] { "101", date.AddDays(1) }, c100.GetLastCheckNumberAndDate(bank).ToArray());
            Assert.True(c100.FindCheckNumber(bank, "99"));
            Assert.Equal("", c100.GetChecksToPrint(bank, 99, 99).Cast<DataRowView>().Single()["VendorCityStateZip"]);
        }

        [Fact]
        public void ACheckToAnEmployeePrintsTheEmployeesNameAndAddress()
        {
            int bank = Account("Asset"), wages = Account("Operating Expense");
            daEmployee employee = new daEmployee { FirstName = "Ann", MiddleName = "B", LastName = Unique("Cole"), Street = "5 Oak Rd", City = "Milford", State = "DE", Zip = "19963", SocialSecurityNumber = "", MainPhone = "", SecondaryPhone = "", TerminationDate = UtilityCode.MaxDate };
            int employeeID = 0;
            daCheck check = new daCheck(), read = new daCheck();
            DataView print = null;

            var shown = MessageBoxes.Capture(() =>
            {
                employeeID = employee.Save(0);
                // The employee's ID goes in the payee slot, so SaveCheck takes an employee as
                // payee in place of a vendor.
                check.SaveCheck(0, bank, employeeID, "300", new DateTime(2033, 8, 1), Lines(wages, 812.04m));
                read.GetCheck(check.CheckID);
                print = check.GetChecksToPrint(bank, 300, 300);
            });

            Assert.Empty(shown);
            // The stored name reads back last name first with the middle initial, while the print
            // row below puts the first name first.
            Assert.Equal(employee.LastName + ", Ann B", read.ThisName);
            DataRowView row = print.Cast<DataRowView>().Single();
            Assert.Equal(new object[] { "Ann " + employee.LastName, "Milford, DE 19963", "Eight Hundred Twelve and 04/100" },
                new[] { row["VendorName"], row["VendorCityStateZip"], row["CheckTotalInWords"] });
        }

        [Fact]
        public void ChecksArePrintedWhenTheBankAlsoHasANonNumericCheckNumber()
        {
            int bank = Account("Asset"), expense = Account("Operating Expense"), vendor = Vendor(Unique("Oil"));
            DataView print = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // "EFT" cannot be read as a number, yet the print query for the range 500–500 must
                // still run and return only the numeric check.
                new daCheck().SaveCheck(0, bank, vendor, "EFT", new DateTime(2033, 9, 1), Lines(expense, 5m));
                new daCheck().SaveCheck(0, bank, vendor, "500", new DateTime(2033, 9, 1), Lines(expense, 6m));
                print = new daCheck().GetChecksToPrint(bank, 500, 500);
            }));
            Assert.Equal("500", print.Cast<DataRowView>().Single()["CheckNumber"]);
        }
    }
}

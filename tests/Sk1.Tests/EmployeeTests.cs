/*
 * Tests saving, listing, renaming and deleting employees through daEmployee. Make.Blank prepares
 * the object before its fields are set. A TerminationDate of 9999-12-31 stands for a current
 * employee, and yesterday's date for one who has left. The name lists are checked in the form
 * "Last, First Middle".
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class EmployeeTests
    {
        [Fact]
        public void EmployeesAreSavedListedWhileEmployedRenamedAndKeptWhileTheySold()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            daEmployee employee = Make.Blank(new daEmployee());
            int current = 0, gone = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                employee.LastName = "Cole" + tag; employee.FirstName = "Ann"; employee.MiddleName = "B";
                employee.TerminationDate = new DateTime(9999, 12, 31); employee.FederalWithholdingPercentage = 12.5m;
                // Save(0) inserts a new row and returns its ID. Reusing the same object for the
                // second insert must give a larger ID.
                current = employee.Save(0);
                employee.LastName = "Dunn" + tag; employee.TerminationDate = DateTime.Today.AddDays(-1);
                gone = employee.Save(0);
                employee.GetEmployeeInfo(current);
                employee.City = "Waco";
                // Saving with an existing ID updates that row, so City must read back as "Waco"
                // while the withholding stays 12.5.
                employee.Save(current);
            });
            Assert.Empty(shown);
            Assert.True(current > 0 && gone > current);
            Assert.Contains(employee.GetEmployees(false).Rows.Cast<DataRow>(), r => (int)r["EmployeeID"] == current);
            // GetEmployees(false) leaves out the terminated employee. Passing that employee's ID
            // as the second argument brings the row back.
            Assert.DoesNotContain(employee.GetEmployees(false).Rows.Cast<DataRow>(), r => (int)r["EmployeeID"] == gone);
            Assert.Equal(gone, (int)employee.GetEmployees(false, gone).Rows[0]["EmployeeID"]);
            Assert.Contains(employee.GetEmployees(true).Rows.Cast<DataRow>(), r => (string)r["EmployeeName"] == "Dunn" + tag + ", Ann B");
            // The quick-quote list cuts names to 15 characters: "Cole" plus an eight-character tag
            // is 12, so ", A" completes the 15.
            Assert.Contains(employee.GetEmployeesQuikQuote().Rows.Cast<DataRow>(), r => (string)r["EmployeeName"] == ("Cole" + tag + ", Ann B").Substring(0, 15));

            employee.GetEmployeeInfo(current);
            Assert.Equal("Waco", employee.City);
            Assert.Equal(12.5m, employee.FederalWithholdingPercentage);
            employee.ChangeEmployeeName(current, "Cole" + tag, "Anne", "");
            // An empty middle name leaves a trailing space in the looked-up name. The uppercase
            // check still passes, so GoodEmployeeName ignores case.
            Assert.Equal(current, employee.GetEmployeeID("Cole" + tag + ", Anne "));
            Assert.True(employee.GoodEmployeeName("COLE" + tag + ", ANNE "));
            Assert.True(employee.GoodEmployeeID(current));
            Assert.Equal("Cole" + tag, employee.GetLastName(current));

            // A deal names the terminated employee as salesman. Delete must then return false and
            // leave the name readable.
            Db.Execute("INSERT INTO Deals (DealID, SalesmanID) VALUES (@p0, @p1)", 920000 + gone, gone);
            Assert.False(employee.Delete(gone));
            Assert.Equal("Dunn" + tag + ", Ann B", employee.GetEmployeeName(gone));
        }

        [Fact]
        public void TheSecondaryPhoneIsWrittenOnInsertAndOnUpdate()
        {
            daEmployee employee = Make.Blank(new daEmployee { LastName = Make.Unique("Hale"), FirstName = "Bo", SecondaryPhone = "9035550112", TerminationDate = new DateTime(9999, 12, 31) });
            daEmployee read = new daEmployee();
            string inserted = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                int id = employee.Save(0);
                read.GetEmployeeInfo(id);
                inserted = read.SecondaryPhone;
                employee.SecondaryPhone = "9035550113";
                employee.Save(id);
                read.GetEmployeeInfo(id);
            }));
            Assert.Equal(new[] { "9035550112", "9035550113" }, new[] { inserted, read.SecondaryPhone });
        }
    }
}

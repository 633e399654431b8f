/*
 * Tests payroll records through daEarningsRecord: saving and editing paychecks with their ledger
 * lines, the payroll summary, pay stubs with year-to-date figures, and pay dates. It also covers
 * deleting by bank and check number, moving a paycheck to another bank, and SyncPayrollData. Each
 * test maps Account25 to ledger account 2500 before saving, makes an employee with a GUID-based
 * last name, and uses random bank numbers. The first test swaps in known tax rates and saves the
 * earlier rates back at the end of the same capture.
 */
using System;
using System.Collections;
using System.Data;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class EarningsRecordTests
    {
        /// <summary>
        /// Net is gross plus the 50 commission, less federal and the 62 + 14.5 + 30 = 106.5 of
        /// other withholdings; for 1000 and 100 that gives 843.5.
        /// </summary>
        private static daEarningsRecord Paycheck(decimal gross, decimal federal)
        {
            return new daEarningsRecord { Gross = gross, Commission = 50m, Federal = federal, EEOasdi = 62m, EEMedicare = 14.5m, State = 30m, Net = gross + 50m - federal - 106.5m };
        }

        /// <summary>
        /// Ledger lines as a paycheck grid holds them: wages on 2500, federal on 2700 and a zero
        /// line on 2800.
        /// </summary>
        private static DataTable Lines(decimal wages, decimal federal)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("LedgerAccountID", typeof(int));
            dt.Columns.Add("Amount", typeof(decimal));
            dt.Rows.Add(2500, wages);
            dt.Rows.Add(2700, federal);
            dt.Rows.Add(2800, 0m);
            return dt;
        }

        [Fact]
        public void PaychecksAreSavedSummarisedStubbedDeletedAndSynced()
        {
            LedgerAccountMapping.Save("Account25", 2500);
            LedgerAccountMapping.MapLedgerAccounts();
            string last = "Pay" + Guid.NewGuid().ToString("N").Substring(0, 8);
            daEmployee employee = new daEmployee { LastName = last, FirstName = "Dan", MiddleName = "Q", SocialSecurityNumber = "123-45-6789", Street = "2 Elm", City = "Dayton", State = "OH", Zip = "45402", MainPhone = "", SecondaryPhone = "", TerminationDate = UtilityCode.MinDate };
            DateTime yearStart = UtilityCode.GetEndOfLastFiscalYear(DateTime.Today).AddDays(1), today = DateTime.Today;
            int employeeID = 0, bankID = new Random().Next(100, 999);
            daEarningsRecord first = Paycheck(1000m, 100m), second = Paycheck(1200m, 150m), rates = new daEarningsRecord(), saved = new daEarningsRecord(), stub = new daEarningsRecord();
            ArrayList summary = null;
            DataTable payStub = null, payDates = null;
            DataRow prior = null;
            var shown = MessageBoxes.Capture(() =>
            {
                employeeID = employee.Save(0);
                rates.GetPayrollTaxRates();
                daEarningsRecord oldRates = new daEarningsRecord();
                oldRates.GetPayrollTaxRates();
                // Employee and employer rates are both set to 6.2% OASDI and 1.45% Medicare, so
                // FICA in total is 2 × 7.65% = 15.3% of gross.
                rates.EEOasdi = rates.EROasdi = 0.062m;
                rates.EEMedicare = rates.ERMedicare = 0.0145m;
                rates.SavePayrollTaxRates();
                saved.GetPayrollTaxRates();
                first.Save(0, employeeID, yearStart, bankID, "5001", Lines(900m, 100m));
                // The edit raises gross to 1100 and resaves under the same EarningsRecordID with
                // new lines.
                first.Gross = 1100m;
                first.Save(first.EarningsRecordID, employeeID, yearStart, bankID, "5001", Lines(1100m, 100m));
                second.Save(0, employeeID, today, bankID, "5002", Lines(1200m, 150m));
                summary = first.GetPayrollSummary(yearStart, today);
                payStub = stub.GetPayStub(employeeID, today);
                prior = stub.GetPriorPays(employeeID, today, payStub);
                payDates = stub.GetPayDates(employeeID);
                oldRates.SavePayrollTaxRates();
            });
            Assert.Empty(shown);
            int paycheckID = Convert.ToInt32(Db.Scalar("SELECT PaycheckID FROM PaycheckHeader WHERE EarningsRecordID = @p0", first.EarningsRecordID));
            // Federal is stored as -100 against the 100 given, and wages as the edited 1100. Only
            // two detail rows remain: the zero 2800 line isn't stored, and the edit replaced the
            // first lines rather than adding to them.
            Assert.Equal(new object[] { 1100m, -100m }, new object[] {
                Convert.ToDecimal(Db.Scalar("SELECT Amount FROM PaycheckDetails WHERE PaycheckID = @p0 AND LedgerAccountID = 2500", paycheckID)),
                Convert.ToDecimal(Db.Scalar("SELECT Amount FROM PaycheckDetails WHERE PaycheckID = @p0 AND LedgerAccountID = 2700", paycheckID)) });
            Assert.Equal(2, Db.Count("PaycheckDetails", "PaycheckID = @p0", paycheckID));

            // Summary names read as last, first and middle. Gross is 2400, that is 1100 + 1200
            // plus the 50 commission on each; Federal is 100 + 150 = 250; Fica is 2 × (62 + 14.5)
            // = 153.
            DataRow row = ((DataTable)summary[0]).Select("EmployeeName = '" + last + ", Dan Q'")[0];
            Assert.Equal(new object[] { 2400m, 250m, 153m }, new object[] { row["Gross"], row["Federal"], row["Fica"] });
            Assert.Equal(new[] { 0.062m, 0.0145m }, new[] { saved.EROasdi, saved.ERMedicare });
            DataTable all = (DataTable)summary[0];
            // The summary total is all federal withheld plus 15.3% of all gross.
            Assert.Equal((decimal)all.Compute("SUM(Federal)", "") + (decimal)all.Compute("SUM(Gross)", "") * 0.153m, (decimal)summary[1]);
            Assert.Equal(2, payStub.Rows.Count);
            // The stub's first row is this pay, 1200; its second row and the prior-pays row are
            // year to date, 1100 + 1200 = 2300, without the commission.
            Assert.Equal(new object[] { 1200m, 2300m, 2300m }, new object[] { payStub.Rows[0]["Gross"], payStub.Rows[1]["Gross"], prior["Gross"] });
            // Pay dates come newest first.
            Assert.Equal(new[] { today, yearStart }, new[] { (DateTime)payDates.Rows[0]["PayDate"], (DateTime)payDates.Rows[1]["PayDate"] });

            // Only 5002 gets a CheckHeader row. After the deletes, the new 5003 paycheck and
            // SyncPayrollData, 5002 is expected to be the employee's only paycheck header.
            Db.Execute("INSERT INTO CheckHeader (BankID, CheckNumber, CheckDate) VALUES (@p0, '5002', @p1)", bankID, today);
            shown.AddRange(MessageBoxes.Capture(() =>
            {
                first.Delete(bankID, "5001");
                // Deleting a check number that matches nothing shows no message.
                new daEarningsRecord().Delete(bankID, "no such check");
                Paycheck(10m, 1m).Save(0, employeeID, today, bankID, "5003", Lines(10m, 1m));
                new daEarningsRecord().SyncPayrollData();
            }));
            Assert.Empty(shown);
            Assert.Equal(0, Db.Count("EarningsRecords", "EarningsRecordID = @p0", first.EarningsRecordID));
            Assert.Equal(0, Db.Count("PaycheckDetails", "PaycheckID = @p0", paycheckID));
            // HAVING COUNT(*) = 1 yields no value unless exactly one header is left, which makes
            // the compare fail.
            Assert.Equal(new[] { "5002" }, new[] { (string)Db.Scalar("SELECT MIN(CheckNumber) FROM PaycheckHeader WHERE EmployeeID = @p0 HAVING COUNT(*) = 1", employeeID) });
        }

        [Fact]
        public void APaycheckMovesToItsNewBankOnlyItsOwnDateChangesAndANameWithoutMiddleNameIsSummarised()
        {
            LedgerAccountMapping.Save("Account25", 2500);
            LedgerAccountMapping.MapLedgerAccounts();
            string last = "Pay" + Guid.NewGuid().ToString("N").Substring(0, 8), check = last.Substring(3, 6);
            daEmployee employee = Make.Blank(new daEmployee { LastName = last, FirstName = "Ann", TerminationDate = UtilityCode.MinDate });
            DateTime today = DateTime.Today;
            // The two bank ranges, 1000 to 4998 and 6000 to 9998, never overlap.
            int oldBank = new Random().Next(1000, 4999), newBank = oldBank + 5000;
            daEarningsRecord moved = Paycheck(1000m, 100m);
            ArrayList summary = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                int employeeID = employee.Save(0);
                // MiddleName is set to NULL in the table so the summary has to build the name
                // without it.
                Db.Execute("UPDATE Employees SET MiddleName = NULL WHERE EmployeeID = @p0", employeeID);
                moved.Save(0, employeeID, today, oldBank, check, Lines(1000m, 100m));
                moved.Save(moved.EarningsRecordID, employeeID, today, newBank, check, Lines(1000m, 100m));
                // A second paycheck on the old bank shares the same check number and date.
                Paycheck(500m, 50m).Save(0, employeeID, today, oldBank, check, Lines(500m, 50m));
                // Redating by newBank and check number changes only the moved paycheck; the old
                // bank's header keeps today.
                moved.UpdatePaycheckHeaderDate(newBank, check, today.AddDays(-1));
                summary = moved.GetPayrollSummary(today.AddDays(-1), today);
            }));
            Assert.Equal(newBank, Convert.ToInt32(Db.Scalar("SELECT BankID FROM PaycheckHeader WHERE EarningsRecordID = @p0", moved.EarningsRecordID)));
            Assert.Equal(1, Db.Count("PaycheckHeader", "BankID = @p0 AND CheckNumber = @p1 AND PayDate = @p2", oldBank, check, today));
            // With no middle name, the summary name ends in a space after the first name.
            Assert.Single(((DataTable)summary[0]).Select("EmployeeName = '" + last + ", Ann '"));
        }

        [Fact]
        public void PriorPaysOfALastYearPayDateRunFromThatYearsStart()
        {
            LedgerAccountMapping.Save("Account25", 2500);
            LedgerAccountMapping.MapLedgerAccounts();
            daEmployee employee = new daEmployee { LastName = "Pay" + Guid.NewGuid().ToString("N").Substring(0, 8), FirstName = "Eve", MiddleName = "", SocialSecurityNumber = "123-45-6789", Street = "2 Elm", City = "Dayton", State = "OH", Zip = "45402", MainPhone = "", SecondaryPhone = "", TerminationDate = UtilityCode.MinDate };
            DateTime december = new DateTime(DateTime.Today.Year - 1, 12, 26);
            int bankID = new Random().Next(100, 999);
            DataTable payStub = null;
            DataRow prior = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                int employeeID = employee.Save(0);
                // Both pays fall in the previous year, six months apart. The later stub sums them,
                // 1000 + 1500 = 2500, so its year to date runs from that year's start.
                Paycheck(1000m, 100m).Save(0, employeeID, december.AddMonths(-6), bankID, "6001", Lines(1000m, 100m));
                Paycheck(1500m, 150m).Save(0, employeeID, december, bankID, "6002", Lines(1500m, 150m));
                payStub = new daEarningsRecord().GetPayStub(employeeID, december);
                prior = new daEarningsRecord().GetPriorPays(employeeID, december, payStub);
            }));
            Assert.Equal(new object[] { 2500m, 2500m }, new[] { payStub.Rows[1]["Gross"], prior["Gross"] });
        }
    }
}

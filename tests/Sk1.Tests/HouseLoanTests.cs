/*
 * Tests house loan arithmetic and records: amortization schedules, payments, payoff and interest
 * due, late charges, the portfolio report and collection comments. SellVehicle builds a customer,
 * a vehicle and a delivered deal. The deal is saved under the vehicle's ID, and that one number is
 * then used as the loan ID, with Pay recording payments against it. Expected figures come from the
 * 1200.00 loan at 12 %, whose daily rate works out as 0.0003288. Tests that need another payment
 * frequency change PaymentsPerYear directly in Deals after the sale.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class HouseLoanTests
    {
        /// <summary>
        /// A customer, a vehicle and a delivered deal saved through the program's own calls; with
        /// financeType 2 it is a house loan of 1200.00 at 12 % over 12 monthly payments of 106.62.
        /// Returns the deal's (and loan's) ID.
        /// </summary>
        internal static int SellVehicle(string name, byte financeType, DateTime loanDate)
        {
            LedgerAccountMapping.Save("Account15", 1500);
            LedgerAccountMapping.Save("Account16", 1600);
            daCustomer customer = Make.Blank(new daCustomer
            {
                BuyerLastName = name, BuyerFirstName = "Ann", BuyerMiddleName = "Marie", BuyerGender = "Female", BuyerStreet = "1 Main St",
                BuyerCity = "Dayton", BuyerState = "OH", BuyerZip = "45402", BuyerHomePhone = "9375551234",
                BuyerDateOfBirth = new DateTime(1980, 5, 17), CoBuyerDateOfBirth = UtilityCode.MinDate, CoOwnerDateOfBirth = UtilityCode.MinDate
            });
            // The stock number is the last 8 characters of the name, which the portfolio test
            // matches. The vehicle came in 40 days before the loan date.
            daVehicle vehicle = new daVehicle { StockNumber = name.Substring(name.Length - 8), InDate = loanDate.AddDays(-40), Year = 2015, Make = "Ford", Model = "Focus", Vin = "1FADP3F2XFL123456" };
            int id = 0;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                customer.Save(0);
                id = vehicle.Save(0);
                // DueOnDelivery is 1200 only for finance type 2. The last test shows that a type 0
                // sale gets no schedule, a payoff of 0 and no place in the loan list.
                new daDeal
                {
                    CustomerID = customer.CustomerID, DeliveredStatus = 1, FinanceType = financeType, SalesType = "Retail", SalesSource = "",
                    LifeDisabilityFactorsSet = "", DisabilityInsuranceType = "", LifeInsuranceType = "", LifeDisabilityCoverage = "",
                    AutoInsurancePolicyNumber = "", PlateNumber = "", Notes = "", Trade1StockNumber = "", Trade2StockNumber = "",
                    LoanDate = loanDate, DeliveryDate = loanDate, AutoInsuranceEffectiveDate = loanDate, AutoInsuranceExpirationDate = loanDate,
                    PlateExpirationDate = loanDate, SalesPrice = 1500, AmountFinanced = 1200, DueOnDelivery = financeType == 2 ? 1200 : 0,
                    EffectiveRate = 12, LoanTerm = 12, Payment = 106.62, DaysToFirstPayment = 30, PaymentsPerYear = 12
                }.Save(id);
            }));
            return id;
        }

        private static string Unique() { return "Loan" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        internal static int Pay(int loanID, DateTime date, decimal amount)
        {
            daHouseLoan loan = new daHouseLoan { LoanID = loanID, PaymentDate = date, PaymentMethod = "Cash", CheckNumber = "", PaymentAmount = amount };
            Assert.Empty(MessageBoxes.Capture(() => loan.SavePayment(0)));
            // The highest payment ID for the loan is taken as the payment just saved.
            return Convert.ToInt32(Db.Scalar("SELECT MAX(PaymentID) FROM HouseLoanPayments WHERE LoanID = @p0", loanID));
        }

        [Fact]
        public void SchedulesShowTheLoanAsPaidAsRevisedAndAsContracted()
        {
            // Starting three months back lets the revised and to-date schedules run forward to
            // today.
            DateTime start = DateTime.Today.AddMonths(-3);
            int loanID = SellVehicle(Unique(), 2, start);
            Pay(loanID, start.AddDays(30), 106.62m);
            Pay(loanID, start.AddDays(61), 106.62m);
            daHouseLoan loan = new daHouseLoan();
            ArrayList actual = null, revised = null, toDate = null, original = null, paymentsOnly = null;
            var shown = MessageBoxes.Capture(() =>
            {
                actual = loan.GetAmortSchedule(loanID, start.AddDays(61));
                revised = loan.GetRevisedAmortSchedule(loanID, DateTime.Today);
                toDate = loan.GetToDateAmortSchedule(loanID, DateTime.Today);
                original = loan.GetOriginalAmortSchedule(loanID);
                paymentsOnly = loan.GetPaymentsOnlySchedule(loanID);
            });
            Assert.Empty(shown);

            DataTable history = (DataTable)actual[0];
            Assert.Equal(new[] { "Amt Financed", "Payment", "Payment" }, new[] { history.Rows[0]["TransType"], history.Rows[1]["TransType"], history.Rows[2]["TransType"] });
            // The first payment comes 30 days in: interest is 1200.00 * 0.0003288 * 30 = 11.84,
            // principal is 106.62 - 11.84 = 94.78, and the balance is 1200.00 - 94.78 = 1105.22.
            Assert.Equal(11.84, (double)history.Rows[1]["Interest"]);
            Assert.Equal(1105.22, (double)history.Rows[1]["Balance"], 2);
            Assert.Equal(start.AddDays(61), (DateTime)actual[1]);
            // Element 4 is the two payments together, 2 * 106.62 = 213.24, and element 1 echoes
            // the as-of date.
            Assert.Equal(213.24, (double)actual[4], 2);

            // The to-date table holds the amount financed plus the two payments, and element 3 is
            // the 12-payment term.
            Assert.Equal(3, ((DataTable)toDate[0]).Rows.Count);
            Assert.Equal(12, (int)toDate[3]);
            DataTable projected = (DataTable)revised[0];
            // The projection runs past the three posted rows but never beyond the 13 rows of the
            // full contract. Element 4 is the rate as a fraction.
            Assert.True(projected.Rows.Count > 3 && projected.Rows.Count <= 13);
            Assert.Equal(0.12, (double)revised[4], 6);

            DataTable contract = (DataTable)original[0];
            // The contract is the amount financed plus 12 payments. The last payment leaves a zero
            // balance and falls 11 months after the first payment date.
            Assert.Equal(13, contract.Rows.Count);
            Assert.Equal(0.0, (double)contract.Rows[12]["Balance"]);
            Assert.Equal(start.AddDays(30).AddMonths(11), (DateTime)contract.Rows[12]["Date"]);
            Assert.Equal(12, ((DataTable)paymentsOnly[1]).Rows.Count);
            // Payments-only returns the amount financed first and a table of the 12 payments
            // second.
            Assert.Equal(1200.0, (double)paymentsOnly[0]);
        }

        [Fact]
        public void TheRevisedScheduleEndsWithOnePaymentOfTheBalanceAndItsInterest()
        {
            // Biweekly from today: the first payment, 30 days on, pays 11.84 interest (1,200.00 *
            // 0.0003288 * 30) and 1,136.72 principal, leaving 63.28; the next date, 14 days later,
            // is the last: 0.29 interest (63.28 * 0.0003288 * 14) on top of the 63.28.
            DateTime start = DateTime.Today;
            int loanID = SellVehicle(Unique(), 2, start);
            // The loan is switched to 26 payments a year after the sale, so each next date comes
            // 14 days after the one before.
            Db.Execute("UPDATE Deals SET PaymentsPerYear = 26 WHERE DealID = @p0", loanID);
            // 1148.56 is the 11.84 interest plus the 1136.72 principal from the figures above.
            Pay(loanID, start.AddDays(30), 1148.56m);
            ArrayList revised = null;
            Assert.Empty(MessageBoxes.Capture(() => revised = new daHouseLoan().GetRevisedAmortSchedule(loanID, start.AddDays(30))));
            DataTable rows = (DataTable)revised[0];
            // The rows are the amount financed, the posted payment, and one final projected
            // payment of 63.28 + 0.29 = 63.57.
            Assert.Equal(3, rows.Rows.Count);
            Assert.Equal(new object[] { start.AddDays(44), 63.57, 0.29, 63.28, 0.0, 0.0 }, new object[] { rows.Rows[2]["Date"], Math.Round((double)rows.Rows[2]["Payment"], 2),
                rows.Rows[2]["Interest"], Math.Round((double)rows.Rows[2]["Principal"], 2), Convert.ToDouble(rows.Rows[2]["Balance"]), Math.Round((double)revised[1], 2) });
        }
            [Fact]
        public void PaymentsAreSavedReadEditedAndDeleted()
        {
            DateTime start = new DateTime(2022, 1, 10);
            int loanID = SellVehicle(Unique(), 2, start);
            int first = Pay(loanID, start.AddDays(30), 106.62m);
            int second = Pay(loanID, start.AddDays(60), 100m);
            daHouseLoan loan = new daHouseLoan();
            var shown = MessageBoxes.Capture(() =>
            {
                loan.GetPayment(second);
                loan.PaymentMethod = "Check";
                loan.CheckNumber = "1042";
                loan.PaymentAmount = 110m;
                loan.SavePayment(second);
                loan.DeletePayment(first);
                // A fresh object makes the checked values come from the database rather than from
                // the fields just edited.
                loan = new daHouseLoan();
                loan.GetPayment(second);
            });
            Assert.Empty(shown);
            Assert.Equal(new object[] { loanID, start.AddDays(60), "Check", "1042", 110m },
                new object[] { loan.LoanID, loan.PaymentDate, loan.PaymentMethod, loan.CheckNumber, loan.PaymentAmount });
            // Only the edited payment remains once the first is deleted.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM HouseLoanPayments WHERE LoanID = @p0", loanID)));
        }

        [Fact]
        public void PayoffAndInterestDueAccrueDailyInterestSinceTheLastPayment()
        {
            DateTime start = new DateTime(2022, 2, 1);
            int loanID = SellVehicle(Unique(), 2, start);
            int paymentID = Pay(loanID, start.AddDays(30), 106.62m);
            daHouseLoan loan = new daHouseLoan();
            double payoff = 0, beforeLoan = -1, interestDue = 0, interestWithoutPayment = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                // After the day-30 payment the balance is 1105.22. Fifteen more days add 1105.22 *
                // 0.0003288 * 15 = 5.45, giving a payoff of 1110.67.
                payoff = loan.GetPayoff(loanID, start.AddDays(45));
                // A date before the loan date gives a payoff of 0.
                beforeLoan = loan.GetPayoff(loanID, start.AddDays(-1));
                interestDue = loan.GetInterestDue(loanID, start.AddDays(45), 0);
                // Passing the payment's ID leaves that payment out, so interest runs from the loan
                // date: 1200.00 * 0.0003288 * 45 = 17.76.
                interestWithoutPayment = loan.GetInterestDue(loanID, start.AddDays(45), paymentID);
            });
            Assert.Empty(shown);
            Assert.Equal(1110.67, payoff, 2);
            Assert.Equal(0, beforeLoan);
            Assert.Equal(5.45, interestDue, 2);
            Assert.Equal(17.76, interestWithoutPayment, 2);
        }

        [Fact]
        public void LateChargesAreProposedForDelinquentLoansAssessedEditedAndDeleted()
        {
            DateTime start = new DateTime(2021, 1, 1), asOf = new DateTime(2021, 4, 15);
            int late = SellVehicle(Unique(), 2, start);
            int current = SellVehicle(Unique(), 2, start);
            // The current loan pays 30 days after the loan and then monthly. The late loan pays
            // nothing, so by asOf its three due payments of 106.62, 319.86 in all, are unpaid.
            for (int month = 0; month < 3; month++) Pay(current, start.AddDays(30).AddMonths(month), 106.62m);
            daHouseLoan loan = new daHouseLoan();
            double delinquent = 0, currentDelinquent = -1;
            DataTable proposed = null, again = null, charges = null;
            ArrayList info = null;
            var shown = MessageBoxes.Capture(() =>
            {
                delinquent = loan.GetDelinquentAmount(late, asOf);
                currentDelinquent = loan.GetDelinquentAmountSubjectToLateCharge(current, asOf);
                proposed = loan.GetDelinquentLoansSubjectToLateCharges(asOf);
                // Other loans in the shared database may also be delinquent. Removing their rows
                // leaves AssessLateCharges only this test's late loan.
                foreach (DataRow row in proposed.Select("LoanID <> " + late)) proposed.Rows.Remove(row);
                loan.AssessLateCharges(asOf, proposed);
                // Twenty days later the loan that was just assessed is no longer proposed.
                again = loan.GetDelinquentLoansSubjectToLateCharges(asOf.AddDays(20));
                charges = loan.GetLateCharges();
            });
            Assert.True(delinquent > 300, delinquent.ToString());
            Assert.True(currentDelinquent < 50, currentDelinquent.ToString());
            Assert.Equal(1, proposed.Rows.Count);
            // The proposed charge is 2 % of the amount subject to late charge, compared after
            // rounding to cents.
            Assert.Equal(Math.Round(loan.GetDelinquentAmountSubjectToLateCharge(late, asOf) * .02, 2), Math.Round(Convert.ToDouble(proposed.Rows[0]["LateCharge"]), 2));
            Assert.Empty(again.Select("LoanID = " + late));
            int chargeID = Convert.ToInt32(Db.Scalar("SELECT RecordID FROM HouseLoanLateCharges WHERE LoanID = @p0", late));
            Assert.Single(charges.Select("ChargeID = " + chargeID));
            shown.AddRange(MessageBoxes.Capture(() =>
            {
                // GetLateChargeInfo returns the charge date as a short date string and the amount,
                // and returns an empty list once the charge is deleted.
                loan.SaveLateCharge(chargeID, 5m);
                info = loan.GetLateChargeInfo(chargeID);
                loan.DeleteLateCharge(chargeID);
            }));
            Assert.Empty(shown);
            Assert.Equal(new object[] { asOf.ToShortDateString(), 5m }, info.ToArray());
            Assert.Empty(loan.GetLateChargeInfo(chargeID));
        }

        [Fact]
        public void PortfolioListsOpenLoansAndClosesPaidOnesWithReceiptsAndComments()
        {
            DateTime start = new DateTime(2020, 3, 1), asOf = new DateTime(2020, 5, 1);
            string name = Unique();
            int open = SellVehicle(name, 2, start);
            int paid = SellVehicle(Unique(), 2, start);
            // 1211.84 is the balance plus 30 days' interest, 1200.00 + 11.84. It pays the loan
            // off, which sets the payoff date and drops the loan from the portfolio and the active
            // list.
            Pay(paid, start.AddDays(30), 1211.84m);
            daHouseLoan loan = new daHouseLoan();
            ArrayList portfolio = null, comment = null;
            DataTable receipt = null, active = null, comments = null;
            var shown = MessageBoxes.Capture(() =>
            {
                portfolio = loan.GetPortfolio(asOf, 0);
                active = loan.GetActiveHouseLoans(asOf);
                receipt = loan.GetHouseLoanReceiptInfo(open);
                loan.SaveComment(0, open, asOf, "Called, no answer");
                loan.SaveComment(0, open, asOf.AddDays(1), "Promised to pay");
                comments = loan.GetComments(open);
                int id = Convert.ToInt32(comments.Rows[1]["CommentID"]);
                // A non-zero ID edits that comment, here changing both its date and its text.
                // GetComment returns the date, the text and the loan ID.
                loan.SaveComment(id, open, asOf, "Left a message");
                comment = loan.GetComment(id);
                // Deleting the other listed comment leaves only the edited one.
                loan.DeleteComment(Convert.ToInt32(comments.Rows[0]["CommentID"]));
                comments = loan.GetComments(open);
            });
            Assert.Empty(shown);
            DataRow row = ((DataTable)portfolio[0]).Select("LoanID = " + open)[0];
            // The portfolio shows the customer as last name, first name and middle initial, and
            // formats the phone as (937) 555-1234.
            Assert.Equal(new object[] { name.Substring(name.Length - 8), 2015, "Ford", name + ", Ann M", "(937) 555-1234" },
                new object[] { row["StockNumber"], Convert.ToInt32(row["Year"]), row["Make"], row["Customer"], row["Phone"] });
            // With no payments made, the open loan's balance is above the amount financed and its
            // delinquent amount is above 0 at asOf.
            Assert.True((double)row["Balance"] > 1200 && (decimal)row["Delinquent"] > 0);
            Assert.Empty(((DataTable)portfolio[0]).Select("LoanID = " + paid));
            Assert.Equal(start.AddDays(30), (DateTime)Db.Scalar("SELECT HouseLoanPayoffDate FROM Deals WHERE DealID = @p0", paid));
            Assert.Empty(active.Select("LoanID = " + paid));
            // The receipt shows the buyer first name first, and puts two spaces between the state
            // and the ZIP.
            Assert.Equal(new object[] { "2015 Ford Focus", "Ann M " + name, "Dayton, OH  45402" },
                new object[] { receipt.Rows[0]["YearMakeModel"], receipt.Rows[0]["BuyerName"], receipt.Rows[0]["BuyerCityStateZip"] });
            Assert.Equal(new object[] { asOf, "Left a message", open }, comment.ToArray());
            Assert.Equal("Left a message", Assert.Single(comments.Rows.Cast<DataRow>())["Comment"]);
        }
            [Fact]
        public void InterestScheduleStepsAndNonLoansFollowTheLoanRules()
        {
            daHouseLoan loan = new daHouseLoan();
            // These fit a daily rate of annual rate / 365 rounded to seven places. For example
            // 0.18 / 365 rounds to 0.0004932, and 10000 * 0.0004932 * 30 = 147.96, where the
            // unrounded rate gives 147.95. Negative days give negative interest: 1000 * 0.0003288
            // * -10 = -3.29.
            Assert.Equal(147.96, loan.GetInterest(10000, 30, 0.18));
            Assert.Equal(-3.29, loan.GetInterest(1000, -10, 0.12));
            DateTime first = DateTime.Today.AddDays(-20);
            // The first date, 20 days back, is stepped one period at a time until it passes today.
            // Monthly takes one step. Biweekly goes to +28, since +14 is still 6 days back, and
            // weekly goes to +21. At 4 payments a year the date comes back unchanged.
            Assert.Equal(first.AddMonths(1), loan.GetNextScheduledPaymentDate(first, 12));
            Assert.Equal(first.AddDays(28), loan.GetNextScheduledPaymentDate(first, 26));
            Assert.Equal(first.AddDays(21), loan.GetNextScheduledPaymentDate(first, 52));
            Assert.Equal(first, loan.GetNextScheduledPaymentDate(first, 4));

            DateTime start = new DateTime(2019, 5, 1);
            // Finance type 0 makes a cash sale, which each loan call below treats as no loan.
            int biweekly = SellVehicle(Unique(), 2, start), weekly = SellVehicle(Unique(), 2, start), cash = SellVehicle(Unique(), 0, start);
            Db.Execute("UPDATE Deals SET PaymentsPerYear = 26 WHERE DealID = @p0", biweekly);
            Db.Execute("UPDATE Deals SET PaymentsPerYear = 52 WHERE DealID = @p0", weekly);
            ArrayList biweeklySchedule = null, weeklySchedule = null, cashSchedule = null;
            double cashPayoff = -1;
            DataTable all = null;
            var shown = MessageBoxes.Capture(() =>
            {
                biweeklySchedule = loan.GetOriginalAmortSchedule(biweekly);
                weeklySchedule = loan.GetPaymentsOnlySchedule(weekly);
                cashSchedule = loan.GetAmortSchedule(cash, start.AddDays(60));
                cashPayoff = loan.GetPayoff(cash, start.AddDays(60));
                all = loan.GetAllHouseLoans(start);
            });
            Assert.Empty(shown);
            DataTable rows = (DataTable)biweeklySchedule[0];
            // Biweekly payment dates in the contract are 14 days apart.
            Assert.Equal(((DateTime)rows.Rows[1]["Date"]).AddDays(14), (DateTime)rows.Rows[2]["Date"]);
            // Row 11 of the payments table is the twelfth weekly payment, 11 weeks after the first
            // one at day 30.
            Assert.Equal(start.AddDays(30).AddDays(7 * 11), (DateTime)((DataTable)weeklySchedule[1]).Rows[11]["Date"]);
            Assert.Empty(cashSchedule);
            Assert.Equal(0, cashPayoff);
            Assert.Single(all.Select("LoanID = " + biweekly));
            Assert.Empty(all.Select("LoanID = " + cash));
        }
    }
}

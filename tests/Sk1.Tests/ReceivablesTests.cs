/*
 * Maps five combo-box names to fresh accounts and sells two deals with trades. It posts a deposit,
 * a check and we-owe entries against them, then checks each ledger report. Each report is an
 * ArrayList: a table of rows, then a total. A sale shows up only where something is still left on
 * it, and fully settled sales drop out. The finally block restores the old mapping and reloads it,
 * since the reports read the static mapping fields.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;
using static Sk1.Tests.JournalEntryTests;
using static Sk1.Tests.Make;

namespace Sk1.Tests
{
    public class ReceivablesTests
    {
        /// <summary>
        /// Every posting falls within five days after this date, and the reports are asked for up
        /// to Day plus 5.
        /// </summary>
        static readonly DateTime Day = new DateTime(2038, 4, 12);

        // A delivered sale with one trade, saved as the deal form saves it.
        static daDeal Sell(string stock, int customer, Action<daDeal> terms)
        {
            int vehicle = new daVehicle { StockNumber = stock, Year = 2014, Make = "Ford", Model = "Fusion", InDate = Day.AddDays(-30) }.Save(0);
            // The trade's stock number is "T" and the first seven characters of the sale's, so "A"
            // plus u becomes "TA" plus the first six of u.
            daDeal deal = new daDeal
            {
                CustomerID = customer, DeliveredStatus = 1, SalesType = "Retail", SalesSource = "", LifeDisabilityFactorsSet = "", DisabilityInsuranceType = "",
                LifeInsuranceType = "", LifeDisabilityCoverage = "", AutoInsurancePolicyNumber = "", PlateNumber = "", Notes = "", Trade2StockNumber = "",
                Trade1StockNumber = "T" + stock.Substring(0, 7), Trade1Year = 2010, Trade1Make = "Honda", Trade1Model = "Civic", LoanDate = Day, DeliveryDate = Day,
                AutoInsuranceEffectiveDate = Day, AutoInsuranceExpirationDate = Day, PlateExpirationDate = Day
            };
            terms(deal);
            deal.Save(vehicle);
            // Save is keyed on the vehicle's ID, and DealID is set to match afterwards so callers
            // can use it as the control ID.
            deal.DealID = vehicle;
            return deal;
        }

        [Fact]
        public void ReceivablesPayablesPayoffsAndWeOwesShowWhatIsLeftOnEachSale()
        {
            string u = Guid.NewGuid().ToString("N").Substring(0, 7);
            string[] names = { "Account16", "Account19", "Account21", "Account38", "Account47" };
            // The accounts mapped now, kept so the finally block can put them back.
            int[] before = names.Select(LedgerAccountMapping.GetLedgerAccountID).ToArray();
            int dueOnDelivery = Account("Asset"), dmv = Account("Liability"), payoff = Account("Liability"), receivable = Account("Asset"), weOwes = Account("Liability");
            int[] mapped = { dueOnDelivery, dmv, payoff, receivable, weOwes };
            int bank = Account("Asset"), vendor = Vendor(Unique("DMV"));
            int customer = Convert.ToInt32(Db.Scalar("INSERT INTO Customers (BuyerLastName, BuyerFirstName, BuyerMiddleName) VALUES (@p0, 'Pat', 'Lee'); SELECT SCOPE_IDENTITY()", "Buyer" + u));
            int lender = Convert.ToInt32(Db.Scalar("INSERT INTO Banks (BankName) VALUES (@p0); SELECT SCOPE_IDENTITY()", "Lender" + u));
            daDeal a = null, b = null;
            ArrayList vehicleReceivables = null, receivables = null, dmvPayables = null, payoffs = null, payoffInfo = null, noPayoff = null, owed = null;
            try
            {
                var shown = MessageBoxes.Capture(() =>
                {
                    for (int i = 0; i < names.Length; i++) LedgerAccountMapping.Save(names[i], mapped[i]);
                    LedgerAccountMapping.MapLedgerAccounts();
                    a = Sell("A" + u, customer, d => { d.SalesPrice = 10000; d.SalesTax = 600; d.StateFee1 = 50; d.CashDown = 1000; d.FinanceType = 1; d.BankID = lender; d.DealerReserve = 300; d.Payoff = 4000; d.Trade1LienholderID = lender; });
                    b = Sell("B" + u, customer, d => { d.SalesPrice = 5000; d.SalesTax = 300; d.CashDown = 500; d.Payoff = 2000; });
                    new daDeposit().SaveDeposit(0, bank, Day.AddDays(3), Grid("LedgerAccountID,Amount,ControlID,CustomerID,RefNumber,Memo",
                        dueOnDelivery, 400m, a.DealID, 0, "", "", dueOnDelivery, 500m, b.DealID, 0, "", "", receivable, 100m, a.DealID, 0, "", ""));
                    new daCheck().SaveCheck(0, bank, vendor, "7001", Day.AddDays(4), Grid("AccountID,Amount,ControlID,Memo", dmv, 650m, a.DealID, "",
                        payoff, 1500m, a.Trade1VehicleID, "", payoff, 2000m, b.Trade1VehicleID, "", weOwes, 200m, a.DealID, "", weOwes, 100m, b.DealID, ""));
                    new daWeOwe().SaveWeOwe(Day.AddDays(1), a.DealID, 500m, 0);
                    new daWeOwe().SaveWeOwe(Day.AddDays(1), b.DealID, 100m, 0);
                    daLedger ledger = new daLedger();
                    vehicleReceivables = ledger.GetVehicleReceivables(Day.AddDays(5));
                    receivables = ledger.GetAccountsReceivable(Day.AddDays(5));
                    dmvPayables = ledger.GetDMVPayables(Day.AddDays(5));
                    payoffs = ledger.GetPayoffs(Day, Day.AddDays(5));
                    payoffInfo = ledger.GetPayoffInfo(a.DealID);
                    // A trade-in is no deal of its own: no payoff is found for it.
                    noPayoff = ledger.GetPayoffInfo(a.Trade1VehicleID);
                    owed = ledger.GetWeOweBalances(Day.AddDays(5));
                });
                Assert.Empty(shown);
            }
            finally
            {
                for (int i = 0; i < names.Length; i++) LedgerAccountMapping.Save(names[i], before[i]);
                LedgerAccountMapping.MapLedgerAccounts();
            }

            // Takes the chosen columns from every row of the report's table, then appends the
            // report's total; a one-row report therefore ends with its balance repeated.
            object[] Only(ArrayList report, params string[] columns) => ((DataTable)report[0]).Rows.Cast<DataRow>().SelectMany(r => columns.Select(c => r[c])).Concat(new[] { report[1] }).ToArray();
            // Sale a: cash down 1000 less the 400 deposited leaves 600. Sale b: 500 less 500
            // leaves nothing, so it is absent.
            Assert.Equal(new object[] { a.DealID, "A" + u, "Buyer" + u, 600m, 600m }, Only(vehicleReceivables, "VehicleID", "StockNumber", "CustomerName", "Balance"));
            Assert.Equal(600m, Db.Scalar("SELECT Balance FROM TempVehicleReceivables WHERE VehicleID = @p0", a.DealID));
            // Sale a's dealer reserve of 300 less the 100 deposited to the receivable account
            // matches the 200 left. The name adds the buyer's middle initial.
            Assert.Equal(new object[] { a.DealID, "Buyer" + u + ", Pat L", "Lender" + u, 200m, 200m }, Only(receivables, "VehicleID", "CustomerName", "BankName", "Balance"));
            Assert.Equal(200m, Db.Scalar("SELECT Balance FROM TempAccountsReceivable WHERE VehicleID = @p0", a.DealID));
            // Sale b's 300 tax is unpaid. Sale a's 600 tax plus the 50 fee was paid by the 650
            // check, so it drops out.
            Assert.Equal(new object[] { b.DealID, "Buyer" + u, 300m, 300m }, Only(dmvPayables, "VehicleID", "CustomerName", "Balance"));
            // Sale a's trade payoff of 4000 less the 1500 paid leaves 2500 under the lender. Sale
            // b's 2000 payoff was paid in full.
            Assert.Equal(new object[] { a.Trade1VehicleID, "TA" + u.Substring(0, 6), "Lender" + u, 2500m, 2500m }, Only(payoffs, "VehicleID", "StockNumber", "Lienholder", "Balance"));
            Assert.Equal(new object[] { -4000m, a.Trade1VehicleID }, payoffInfo.ToArray());
            Assert.Empty(noPayoff);
            DataTable owedRows = (DataTable)owed[0];
            // The last columns are the name and balance: sale a owes 500 less the 200 paid, which
            // is 300. Sale b's 100 less 100 leaves it out.
            Assert.Equal(new object[] { "Buyer" + u + ", Pat", 300m }, owedRows.Select("VehicleID = " + a.DealID).Single().ItemArray.Skip(2));
            Assert.Empty(owedRows.Select("VehicleID = " + b.DealID));
            Assert.Equal(owedRows.Rows.Cast<DataRow>().Sum(r => (decimal)r["Balance"]), owed[1]);
        }
    }
}

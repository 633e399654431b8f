/*
 * Exercises the daDeal and daLedger sales and profit reports on vehicles the tests buy and sell
 * themselves. MapAccounts makes one set of chart accounts per process and maps them. Sell saves a
 * vehicle, posts its cost to the inventory account by a raw journal entry 30 days before delivery,
 * then saves a customer and a deal. Sell needs MapAccounts to have run first, because it reads
 * inventoryAccount. Each test runs its setup and reports inside MessageBoxes.Capture, asserts
 * nothing came back, and checks profits worked out from the prices and costs.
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
    public class SalesReportTests
    {
        /// <summary>
        /// These account IDs are shared by every test in the class; a salesAccount of 0 means they
        /// have not been made yet in this process.
        /// </summary>
        private static int salesAccount, inventoryAccount, costAccount, warrantyAccount, reserveAccount;

        /// <summary>Chart accounts for the sale lines (made once), mapped as the program maps them.</summary>
        internal static void MapAccounts()
        {
            if (salesAccount == 0)
            {
                // The six-character tag appended to each name keeps this process's accounts apart
                // by name from any made before.
                string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
                // add inserts one chart account and returns its new ID through SCOPE_IDENTITY.
                Func<string, string, int, int> add = (name, sumType, category) => Convert.ToInt32(Db.Scalar(
                    "INSERT INTO ChartOfAccounts (LedgerAccountName, LedgerAccountSumType, FSCategory) VALUES (@p0, @p1, @p2); SELECT SCOPE_IDENTITY()", name + " " + tag, sumType, category));
                salesAccount = add("Vehicle Sales", "Sales", 8);
                inventoryAccount = add("Inventory", "Vehicle Inventory", 1);
                // Outside the cost of sales tree (seeded 9, 10-12): GetGrossProfit adds the vehicle cost of sales itself.
                costAccount = add("Cost of Sales", "Vehicle Costs", 7);
                warrantyAccount = add("Warranty Income", "Sales", 8);
                reserveAccount = add("Reserve Income", "Sales", 8);
            }
            // The mappings are saved on every call, even when the accounts already exist.
            // VehicleTests also assigns LedgerAccountMapping members, so these keys are saved
            // again before MapLedgerAccounts runs.
            LedgerAccountMapping.Save("Account01", salesAccount);
            LedgerAccountMapping.Save("Account03", warrantyAccount);
            LedgerAccountMapping.Save("Account07", reserveAccount);
            LedgerAccountMapping.Save("Account09", costAccount);
            LedgerAccountMapping.Save("Account14", inventoryAccount);
            LedgerAccountMapping.Save("Account18", 2100);
            LedgerAccountMapping.Save("Account24", 6100);
            LedgerAccountMapping.Save("Account38", 1200);
            LedgerAccountMapping.MapLedgerAccounts();
        }

        /// <summary>Buys a vehicle (cost posted to inventory by journal entry) and sells it through daDeal.Save.</summary>
        internal static int Sell(string stock, DateTime delivered, int deliveredStatus, double price, decimal cost, Action<daDeal> terms)
        {
            // InDate is 30 days before delivery, which is where the DaysInInventory of 30 checked
            // later comes from.
            int vehicle = new daVehicle { StockNumber = stock, Year = 2018, Make = "Ford", Model = "Escape", InDate = delivered.AddDays(-30) }.Save(0);
            int entry = Convert.ToInt32(Db.Scalar("INSERT INTO JournalEntryHeader (EntryDate) VALUES (@p0); SELECT SCOPE_IDENTITY()", delivered.AddDays(-30)));
            // The cost goes to the inventory account with the vehicle's ID as control; the profit
            // reports treat it as the vehicle's cost, e.g. 9000 - 6000 = 3000.
            Db.Execute("INSERT INTO JournalEntryDetails (EntryID, LedgerAccountID, ControlID, Amount) VALUES (@p0, @p1, @p2, @p3)", entry, inventoryAccount, vehicle, cost);
            // Dates the sale does not use are set to UtilityCode.MinDate.
            DateTime none = UtilityCode.MinDate;
            daCustomer customer = Make.Blank(new daCustomer { BuyerLastName = "Buyer" + stock, BuyerFirstName = "Pat", BuyerMiddleName = "Lee", BuyerDateOfBirth = none, CoBuyerDateOfBirth = none, CoOwnerDateOfBirth = none });
            customer.Save(0);
            daDeal deal = Make.Blank(new daDeal { Trade1StockNumber = "", Trade2StockNumber = "", SalesPrice = price, DeliveryDate = delivered, DeliveredStatus = deliveredStatus,
                CustomerID = customer.CustomerID, SalesType = "Retail", SalesSource = "Walk-in",
                LoanDate = none, PlateExpirationDate = none, AutoInsuranceEffectiveDate = none, AutoInsuranceExpirationDate = none });
            // terms runs after the defaults and before Save, so a test can override any of them.
            terms(deal);
            deal.Save(vehicle);
            return vehicle;
        }

        [Fact]
        public void SalesReportsShowEachDeliveredSaleWithItsProfitAndFinancing()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 5);
            DateTime day = new DateTime(2060, 1, 1).AddDays(new Random().Next(10000));
            daDeal deal = new daDeal();
            daLedger ledger = new daLedger();
            int cash = 0, financed = 0, pending = 0, bank = 0;
            DataView recap = null;
            ArrayList contracts = null;
            DataTable journal = null;
            decimal gross = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                MapAccounts();
                bank = Make.Blank(new daBank { BankName = "Lender " + tag }).Save(0);
                cash = Sell("C" + tag, day, 1, 9000, 6000m, d => { });
                // The financed sale sets FinanceType 1 with a lender, 14000 financed, 800 of
                // extended warranty and 300 of dealer reserve.
                financed = Sell("F" + tag, day, 1, 15000, 11000m, d => { d.FinanceType = 1; d.BankID = bank; d.AmountFinanced = 14000; d.ExtendedWarranty = 800; d.DealerReserve = 300; });
                // DeliveredStatus 0 marks this sale as not delivered, so the checks below leave it
                // out.
                pending = Sell("P" + tag, day, 0, 7000, 5000m, d => { });
                recap = deal.GetSalesProfitRecap(day, day, true, false);
                contracts = deal.GetInstallmentSaleContractsReceived(day, day);
                journal = ledger.GetSalesJournal(day, day);
                gross = ledger.GetGrossProfit(day, day);
            });
            Assert.Empty(shown);
            // Only the two delivered sales are listed for the day; the pending one is absent.
            Assert.Equal(new[] { cash, financed }, deal.GetListOfSoldVehiclesBetweenDates(day, day).Rows.Cast<DataRow>().Select(r => (int)r["ControlID"]).OrderBy(i => i));
            // A sale delivered on the day itself is not in the list for before that day.
            Assert.DoesNotContain(deal.GetListOfSoldVehiclesBeforeDate(day).Rows.Cast<DataRow>(), r => (int)r["ControlID"] == cash);
            // Vehicle profits are 9000 - 6000 = 3000 and 15000 - 11000 = 4000.
            Assert.Equal(new[] { 3000m, 4000m }, recap.Cast<DataRowView>().Select(r => (decimal)r["VehicleProfit"]).OrderBy(p => p));
            DataRowView row = recap.Cast<DataRowView>().Single(r => (int)r["VehicleID"] == financed);
            Assert.Equal(1100m, row["FIProfit"]);
            // The buyer shows as last name, a comma, the first name and the middle initial.
            Assert.Equal("Buyer" + "F" + tag + ",Pat L", row["BuyerName"]);
            Assert.Equal(30, row["DaysInInventory"]);
            // Index 1 counts the one financed contract, index 2 sums its 14000, and index 0 is the
            // table naming its bank.
            Assert.Equal(1, contracts[1]);
            Assert.Equal(14000m, contracts[2]);
            Assert.Equal("Lender " + tag, ((DataTable)contracts[0]).Rows[0]["BankName"]);
            // DealID is compared with the vehicle ID Sell returned; the Customer text ends with
            // the stock part of the last name followed by two spaces.
            Assert.Contains(deal.GetDealsWithReserve(day).Rows.Cast<DataRow>(), r => (int)r["DealID"] == financed && ((string)r["Customer"]).EndsWith("F" + tag + "  "));
            // The sales account is credited -(9000 + 15000) = -24000.
            Assert.Equal(-24000m, journal.Rows.Cast<DataRow>().Single(r => ((string)r["LedgerAccountName"]).StartsWith("Vehicle Sales"))["Amount"]);
            Assert.Equal(4000m, ledger.GetVehicleGrossProfit(financed, day, true));
            // Gross profit is 24000 of sales plus 800 and 300, minus 17000 of vehicle costs (6000
            // + 11000), giving 8100.
            Assert.Equal(24000m + 800m + 300m - 17000m, gross);
        }

        [Fact]
        public void CostsAfterTheReportDateCountOnlyWhenAskedAndBackendProfitNeedsAKnownType()
        {
            DateTime day = new DateTime(2060, 1, 1).AddDays(new Random().Next(10000));
            daDeal deal = new daDeal();
            daLedger ledger = new daLedger();
            int sold = 0;
            decimal[] profits = null;
            var shown = MessageBoxes.Capture(() =>
            {
                MapAccounts();
                sold = Sell("L" + Guid.NewGuid().ToString("N").Substring(0, 5), day, 1, 9000, 6000m, d => { d.FinanceType = 1; d.ExtendedWarranty = 500; });
                int entry = Convert.ToInt32(Db.Scalar("INSERT INTO JournalEntryHeader (EntryDate) VALUES (@p0); SELECT SCOPE_IDENTITY()", day.AddDays(10)));
                // A further 250 goes to the vehicle's inventory cost, dated 10 days after the
                // sale.
                Db.Execute("INSERT INTO JournalEntryDetails (EntryID, LedgerAccountID, ControlID, Amount) VALUES (@p0, @p1, @p2, 250)", entry, inventoryAccount, sold);
                // With true the later 250 is left out (recap and gross profit both 3000); with
                // false it shows as AddedCosts 250 and gross profit 3000 - 250 = 2750. Backend
                // profit finds 500 for "Ext Warranty" and 0 for "Warranty".
                profits = new[] { (decimal)deal.GetSalesProfitRecap(day, day, true, false)[0]["VehicleProfit"], (decimal)deal.GetSalesProfitRecap(day, day, false, false)[0]["AddedCosts"],
                    ledger.GetVehicleGrossProfit(sold, day, true), ledger.GetVehicleGrossProfit(sold, day, false),
                    deal.GetBackendProfit(sold, "Ext Warranty"), deal.GetBackendProfit(sold, "Warranty") };
            });
            Assert.Empty(shown);
            Assert.Equal(new[] { 3000m, 250m, 3000m, 2750m, 500m, 0m }, profits);
        }
    }
}

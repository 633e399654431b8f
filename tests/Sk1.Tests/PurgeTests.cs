/*
 * Tests daLedger.PurgeData, the purge list, daVehicle.PurgeHouseLoan and CleanSlate against deals
 * saved through daDeal.Save. The purge tests deliver in 1961 and purge at 1962 so that other
 * tests' sales are not touched. A vehicle goes only once it is delivered before the purge date and
 * each of its trades has also been sold by then. Purging a house loan removes the loan vehicle's
 * payments, sale rows, bill and loan journal lines while leaving other vehicles' data in place.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class PurgeTests
    {
        // Deliveries before any other test's sales, so a purge at PurgeDate leaves those alone.
        private static readonly DateTime Sold = new DateTime(1961, 6, 1), PurgeDate = new DateTime(1962, 1, 1);

        private static string Stock() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Sells vehicle (a new 1955 Ford when 0) through daDeal.Save to a new buyer named "Buyer" and
        /// the vehicle's ID, with trades of the stock numbers given ("" for none). The deal's DealID
        /// is the vehicle's.
        /// </summary>
        private static daDeal Sell(int vehicle, DateTime delivered, int status = 1, string trade1 = "", string trade2 = "")
        {
            daDeal deal = new daDeal
            {
                DeliveredStatus = status, DeliveryDate = delivered, SalesType = "Retail", SalesSource = "", LifeDisabilityFactorsSet = "", DisabilityInsuranceType = "",
                LifeInsuranceType = "", LifeDisabilityCoverage = "", AutoInsurancePolicyNumber = "", PlateNumber = "", Notes = "",
                Trade1StockNumber = trade1, Trade2StockNumber = trade2, Trade1Year = 1950, Trade2Year = 1951, LoanDate = delivered,
                AutoInsuranceEffectiveDate = delivered, AutoInsuranceExpirationDate = delivered, PlateExpirationDate = delivered
            };
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // With 0 a new vehicle is inserted; otherwise the given ID is reused, which is how
                // a trade-in gets sold in turn.
                deal.DealID = vehicle != 0 ? vehicle : new daVehicle { StockNumber = Stock(), Year = 1955, Make = "Ford", Model = "Fairlane" }.Save(0);
                deal.CustomerID = Convert.ToInt32(Db.Scalar("INSERT INTO Customers (BuyerLastName, BuyerFirstName) VALUES (@p0, 'Pat'); SELECT SCOPE_IDENTITY()", "Buyer" + deal.DealID));
                // Saving under the vehicle's ID makes the DealID equal the vehicle's ID. Save also
                // fills Trade1VehicleID and Trade2VehicleID, which the trade tests read
                // afterwards.
                deal.Save(deal.DealID);
            }));
            return deal;
        }

        /// <summary>
        /// True for each deal whose vehicle row is still there after the purge.
        /// </summary>
        private static bool[] Kept(params daDeal[] deals) => deals.Select(d => Db.Count("Vehicles", "VehicleID = @p0", d.DealID) == 1).ToArray();

        [Fact]
        public void PurgeRemovesVehiclesDeliveredBeforeThePurgeDateOnly()
        {
            // first and second were delivered before PurgeDate and go. later was delivered after
            // it and stays. pending has status 0, so it stays even though its date is before
            // PurgeDate.
            daDeal first = Sell(0, Sold), second = Sell(0, Sold.AddDays(1)), later = Sell(0, PurgeDate.AddDays(1)), pending = Sell(0, Sold, 0);
            Assert.Empty(MessageBoxes.Capture(() => new daLedger().PurgeData(PurgeDate)));
            Assert.Equal(new[] { false, false, true, true }, Kept(first, second, later, pending));
        }

        [Fact]
        public void AVehicleIsPurgedOnceEachOfItsTradesIsSold()
        {
            daDeal oneTrade = Sell(0, Sold, 1, Stock()), twoTrades = Sell(0, Sold, 1, Stock(), Stock()), tradeUnsold = Sell(0, Sold, 1, Stock(), Stock());
            // Each of these trades is sold nine days after Sold, still before PurgeDate, so the
            // deals that brought them in can be purged.
            foreach (int trade in new[] { oneTrade.Trade1VehicleID, twoTrades.Trade1VehicleID, twoTrades.Trade2VehicleID, tradeUnsold.Trade1VehicleID }) Sell(trade, Sold.AddDays(9));
            // This trade is sold only after PurgeDate, so tradeUnsold keeps its vehicle.
            Sell(tradeUnsold.Trade2VehicleID, PurgeDate.AddDays(9));
            Assert.Empty(MessageBoxes.Capture(() => new daLedger().PurgeData(PurgeDate)));
            Assert.Equal(new[] { false, false, true }, Kept(oneTrade, twoTrades, tradeUnsold));
        }

        [Fact]
        public void ThePurgeListNamesTheBuyerOfEachDeliveredDeal()
        {
            daDeal first = Sell(0, Sold), second = Sell(0, Sold), pending = Sell(0, Sold, 0);
            DataTable list = null;
            Assert.Empty(MessageBoxes.Capture(() => list = new daVehicle().GetVehiclePurgeList()));
            // The Customer column reads last name, a comma, then first name, for example "Buyer12,
            // Pat".
            Func<daDeal, object> customer = d => list.Select("VehicleID = " + d.DealID).Single()["Customer"];
            Assert.Equal(new[] { "Buyer" + first.DealID + ", Pat", "Buyer" + second.DealID + ", Pat" }, new[] { customer(first), customer(second) });
            Assert.Empty(list.Select("VehicleID = " + pending.DealID));
        }

        [Fact]
        public void PurgingAHouseLoanRemovesItsVehicleSaleBillPaymentsAndLoanEntries()
        {
            DateTime start = new DateTime(2023, 2, 1);
            int loan = HouseLoanTests.SellVehicle(Make.Unique("Purge"), 2, start), other = HouseLoanTests.SellVehicle(Make.Unique("Keep"), 2, start);
            HouseLoanTests.Pay(loan, start.AddDays(30), 106.62m);
            HouseLoanTests.Pay(loan, start.AddDays(60), 106.62m);
            HouseLoanTests.Pay(other, start.AddDays(30), 106.62m);
            // Only the in-memory mapping field is set; it gives the bill lines and the journal
            // entry an inventory account to post against.
            int inventory = LedgerAccountMapping.VehicleInventory = Make.Account("Asset"), vendor = Make.Vendor(Make.Unique("Auction"));
            // A 25 debit on the house-loan account controlled by the loan, offset against
            // inventory; the purge must remove the house-loan line.
            JournalEntryTests.NewEntry(start.AddDays(45), Make.Unique("Loan fee"), JournalEntryTests.Lines(LedgerAccountMapping.HouseLoan, "25", "", loan, inventory, "-25", "", ""));
            daBill bill = new daBill(), otherBill = new daBill();
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // Bill lines of 900 and 80 for the loan vehicle, plus the blank row BillLines
                // adds; the other bill of 950 belongs to the loan that is kept.
                bill.SaveBill(0, vendor, "P-1", start.AddDays(-40), Make.BillLines(inventory, loan, 900m, 80m));
                otherBill.SaveBill(0, vendor, "P-2", start.AddDays(-40), Make.BillLines(inventory, other, 950m));
                new daVehicle().PurgeHouseLoan(loan);
            }));
            // Everything tied to the purged loan is gone: vehicle, payments, sale header and
            // details, its bill, and its house-loan journal lines.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, new[] { Db.Count("Vehicles", "VehicleID = @p0", loan), Db.Count("HouseLoanPayments", "LoanID = @p0", loan),
                Db.Count("VehicleSaleHeader", "VehicleID = @p0", loan), Db.Count("VehicleSaleDetails", "VehicleID = @p0", loan),
                Db.Count("BillHeader", "BillID = @p0", bill.BillID), Db.Count("JournalEntryDetails", "ControlID = @p0 AND LedgerAccountID = @p1", loan, LedgerAccountMapping.HouseLoan) });
            Assert.Equal(new[] { 1, 1, 1 }, new[] { Db.Count("Vehicles", "VehicleID = @p0", other), Db.Count("HouseLoanPayments", "LoanID = @p0", other), Db.Count("BillDetails", "BillID = @p0", otherBill.BillID) });
        }

        [Fact]
        public void PurgingAHouseLoanKeepsTheBillOfAVehicleStillInStock()
        {
            DateTime billed = new DateTime(2023, 1, 10);
            int loan = HouseLoanTests.SellVehicle(Make.Unique("Purge"), 2, billed.AddDays(30));
            int inventory = LedgerAccountMapping.VehicleInventory = Make.Account("Asset");
            int inStock = new daVehicle { StockNumber = Stock(), InDate = billed, Year = 2019, Make = "Kia", Model = "Rio" }.Save(0);
            DataTable lines = Make.BillLines(inventory, loan, 2000m);
            // A second line on the same bill puts 3000 against a vehicle still in stock; after the
            // purge that vehicle's cost must still read 3000.
            lines.Rows.Add(inventory, 3000m, inStock, "in stock");
            decimal cost = 0;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                new daBill().SaveBill(0, Make.Vendor(Make.Unique("Auction")), "A-1", billed, lines);
                new daVehicle().PurgeHouseLoan(loan);
                cost = new daLedger().GetVehicleCost(inStock, billed);
            }));
            Assert.Equal(3000m, cost);
        }

        [Fact]
        public void CleanSlateEmptiesTheTransactionsAndKeepsTheSetup()
        {
            Sell(0, Sold);
            Sell(0, Sold, 1, Stock());
            // Counts of the setup tables before CleanSlate, which must match afterwards while the
            // transaction tables are emptied.
            string[] setup = { "States", "FSCategories", "LedgerAccountMapping", "ChartOfAccounts", "DealerInfo", "DealDefaults" };
            int[] before = setup.Select(t => Db.Count(t)).ToArray();
            Assert.Empty(MessageBoxes.Capture(() => new daProgramInfo().CleanSlate()));
            Assert.Equal(new[] { 0, 0, 0 }, new[] { "Vehicles", "Deals", "Customers" }.Select(t => Db.Count(t)));
            Assert.Equal(before, setup.Select(t => Db.Count(t)));
        }
    }
}

/*
 * Exercises daVehicle across saving and loading every property, lookups, listing, repricing and
 * deleting, the for-sale and pack queries, delivered statuses and in-dates, the trade cost flip, a
 * save under a day-first culture, and the stock-number lists. NewVehicle builds a vehicle with a
 * fixed value in every property. SaveWithStatus saves one with a delivered status and, when a date
 * is given, a VehicleSaleHeader row. The other rows the queries read (deals, bills, slush amounts,
 * sale details) are inserted with raw SQL. Random stock parts let each test pick its own vehicles
 * out of shared lists.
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
    public class VehicleTests
    {
        /// <summary>
        /// Seven hex characters from a new GUID.
        /// </summary>
        private static string Unique() { return Guid.NewGuid().ToString("N").Substring(0, 7); }

        /// <summary>
        /// Title and Vin are built from the stock number, so each vehicle's differ, while every
        /// other property gets the same fixed value.
        /// </summary>
        private static daVehicle NewVehicle(string stockNumber, DateTime inDate, decimal pack)
        {
            return new daVehicle
            {
                StockNumber = stockNumber, InDate = inDate, Year = 2015, Make = "Honda", Model = "Civic", Series = "EX", Style = "4D",
                Color = "Red", AcquiredFrom = "Auction", Mileage = "42000", Cylinders = 4, Title = "T" + stockNumber, Vin = "VIN" + stockNumber,
                GVWR = 3000, EmptyWeight = 2800, AskingPrice = 9995m, Feature1 = "Air", Feature2 = "", Feature3 = "", Feature4 = "",
                Feature5 = "", Feature6 = "F6", Feature7 = "", Feature8 = "Roof", Pack = pack, Consignment = true
            };
        }

        /// <summary>
        /// Save(0) adds a new vehicle and returns its ID; the test fails if Capture returns
        /// anything.
        /// </summary>
        private static int Save(daVehicle vehicle)
        {
            int id = 0;
            Assert.Empty(MessageBoxes.Capture(() => id = vehicle.Save(0)));
            return id;
        }

        /// <summary>
        /// Reads every public property except VehicleID, which differs between a built vehicle and
        /// a loaded one, so two vehicles can be compared value by value.
        /// </summary>
        private static object[] Values(daVehicle vehicle)
        {
            return typeof(daVehicle).GetProperties().Where(p => p.Name != "VehicleID").Select(p => p.GetValue(vehicle)).ToArray();
        }

        [Fact]
        public void VehiclesAreSavedFoundListedRepricedAndDeleted()
        {
            // "9" plus seven digits gives an eight-digit stock number that int.Parse can read
            // below.
            string stock = "9" + new Random().Next(1000000, 9999999);
            string other = stock + "B";
            int first = Save(NewVehicle(stock, new DateTime(2030, 1, 15), 250m));
            int second = Save(NewVehicle(other, new DateTime(2030, 2, 1), 0m));
            // The two saves run back to back, and their IDs are expected to be consecutive.
            Assert.Equal(first + 1, second);

            daVehicle vehicle = new daVehicle();
            var shown = MessageBoxes.Capture(() => vehicle.GetVehicleInfo(first));
            // Every property loaded back equals the one built.
            Assert.Equal(Values(NewVehicle(stock, new DateTime(2030, 1, 15), 250m)), Values(vehicle));

            vehicle.Model = "Accord";
            int saved = 0, next = 0;
            bool foundStock = false, foundVin = false, foundMissing = true;
            decimal pack = 0;
            DataTable stockNumbers = null;
            shown.AddRange(MessageBoxes.Capture(() =>
            {
                // Saving with an existing ID returns that same ID and updates the row.
                saved = vehicle.Save(first);
                vehicle.SaveAField(second, "Color", "Blue");
                // Each row of the table pairs a VehicleID with its new asking price; here first
                // goes to 8500.
                new daVehicle().UpdateAskingPrices(new DataTable { Columns = { "VehicleID", "AskingPrice" }, Rows = { { first, 8500m } } });
                // Loading by stock number puts the second vehicle, with the Blue saved just above,
                // into this object.
                vehicle.GetVehicleInfo(other);
                foundStock = vehicle.FoundStockNumber(stock);
                foundVin = vehicle.FoundVehicleVin("VIN" + other);
                // foundMissing starts as true, so the false asserted below shows the call ran.
                foundMissing = vehicle.FoundStockNumber(stock + "X");
                next = vehicle.GetNextStockNumer();
                pack = vehicle.GetPack(first);
                stockNumbers = vehicle.GetStockNumbers(false);
            }));
            Assert.Equal(first, saved);
            Assert.Equal(new object[] { second, "Blue" }, new object[] { vehicle.VehicleID, vehicle.Color });
            Assert.Equal(new object[] { "Accord", 8500m }, Db.Table("SELECT Model, AskingPrice FROM Vehicles WHERE VehicleID = @p0", first).Rows[0].ItemArray);
            Assert.True(foundStock && foundVin);
            Assert.False(foundMissing);
            Assert.True(next > int.Parse(stock));
            Assert.Equal(250m, pack);
            // The list text is the stock number padded to 8, three spaces, the year, the make
            // padded to 10 and the model padded to 10.
            Assert.Equal(stock.PadRight(8) + "   2015 Honda      Accord    ", stockNumbers.Rows.Cast<DataRow>().Single(r => (int)r["VehicleID"] == first)["StockNumber"]);

            shown.AddRange(MessageBoxes.Capture(() => vehicle.DeleteVehicle(second)));
            // Once the second vehicle is deleted, its ID is no longer found.
            Assert.False(vehicle.FoundVehicleID(second));
            Assert.Empty(shown);
        }

        private static int SaveWithStatus(string stock, int status, DateTime inDate, decimal pack, DateTime? delivered)
        {
            daVehicle vehicle = NewVehicle(stock, inDate, pack);
            vehicle.DeliveredStatus = status;
            int id = Save(vehicle);
            // Only a given delivery date adds a sale header row.
            if (delivered.HasValue) Db.Execute("INSERT INTO VehicleSaleHeader (VehicleID, DeliveryDate) VALUES (@p0, @p1)", id, delivered.Value);
            return id;
        }

        [Fact]
        public void OnlyUndeliveredStockWithACostIsForSaleAndPacksCountUntilDelivery()
        {
            string stock = "P" + Unique();
            // Of the four vehicles with the same in-date, only inStock has status 0 and a pack;
            // noCost has status 0 and none, and the others have status 1 and 3.
            int inStock = SaveWithStatus(stock + "0", 0, new DateTime(2020, 1, 1), 300m, null);
            int noCost = SaveWithStatus(stock + "N", 0, new DateTime(2020, 1, 1), 0m, null);
            int delivered = SaveWithStatus(stock + "1", 1, new DateTime(2020, 1, 1), 200m, new DateTime(2024, 6, 1));
            int trade = SaveWithStatus(stock + "3", 3, new DateTime(2020, 1, 1), 100m, null);
            daVehicle vehicle = new daVehicle();
            DataTable forSale = null;
            ArrayList before = null, after = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                forSale = vehicle.GetVehiclesAvailableForSale();
                before = vehicle.GetPackAmountsOutstanding(new DateTime(2024, 1, 1));
                after = vehicle.GetPackAmountsOutstanding(new DateTime(2025, 1, 1));
            }));
            int[] mine = { inStock, noCost, delivered, trade };
            // Only inStock is for sale: noCost has no cost, and delivered and trade are status 1
            // and 3.
            Assert.Equal(new[] { inStock }, forSale.Rows.Cast<DataRow>().Select(r => (int)r["VehicleID"]).Where(mine.Contains));
            // Its Cost is 300, the pack it was saved with.
            Assert.Equal(300m, forSale.Rows.Cast<DataRow>().Single(r => (int)r["VehicleID"] == inStock)["Cost"]);
            // At the start of 2024 the June 2024 delivery has not happened, so delivered's pack
            // still counts; noCost has no pack, and the status 3 trade is absent.
            Assert.Equal(new[] { inStock, delivered }, ((DataTable)before[0]).Rows.Cast<DataRow>().Select(r => (int)r["VehicleID"]).Where(mine.Contains));
            // By 2025 delivered is out, leaving inStock.
            Assert.Equal(new[] { inStock }, ((DataTable)after[0]).Rows.Cast<DataRow>().Select(r => (int)r["VehicleID"]).Where(mine.Contains));
            // Item 2 of the result equals the row count of its table.
            Assert.Equal(((DataTable)before[0]).Rows.Count, (int)before[2]);
        }

        [Fact]
        public void DeliveredStatusesAndInDatesComeFromTheSaleAndTheEarliestCost()
        {
            string stock = "D" + Unique();
            int delivered = SaveWithStatus(stock + "1", 1, new DateTime(2020, 1, 1), 0m, new DateTime(2024, 6, 1));
            int inDeal = SaveWithStatus(stock + "2", 2, new DateTime(2020, 1, 1), 0m, null);
            int plain = SaveWithStatus(stock + "0", 0, new DateTime(2020, 1, 1), 0m, null);
            // inDeal gets a Deals row keyed by its vehicle ID.
            Db.Execute("INSERT INTO Deals (DealID) VALUES (@p0)", inDeal);
            int billID = Convert.ToInt32(Db.Scalar("INSERT INTO BillHeader (BillDate) VALUES (@p0); SELECT SCOPE_IDENTITY()", new DateTime(2019, 5, 5)));
            Db.Execute("INSERT INTO BillDetails (BillID, LedgerAccountID, ControlID, Amount) VALUES (@p0, @p1, @p2, 5000)", billID, LedgerAccountMapping.VehicleInventory, plain);
            // plain gets a bill dated 2019-05-05 on the inventory mapping and a slush amount dated
            // 2019-07-07, both earlier than its saved in-date of 2020-01-01.
            Db.Execute("INSERT INTO SlushFund (VehicleID, SlushDate, SlushAmount) VALUES (@p0, @p1, 50)", plain, new DateTime(2019, 7, 7));
            daVehicle vehicle = new daVehicle();
            int[] statuses = null, tradeStatuses = null;
            DateTime[] deliveryDates = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                statuses = new[] { vehicle.GetDeliveredStatus(delivered), vehicle.GetDeliveredStatus(inDeal) };
                tradeStatuses = new[] { vehicle.GetTradeDeliveredStatus(delivered), vehicle.GetTradeDeliveredStatus(inDeal), vehicle.GetTradeDeliveredStatus(plain) };
                // plain has no sale header, so its delivery date comes back as the date of
                // DateTime.MaxValue.
                deliveryDates = new[] { vehicle.GetDeliveryDate(delivered), vehicle.GetDeliveryDate(plain) };
                vehicle.SyncInDates();
            }));
            Assert.Equal(new[] { 1, 2 }, statuses);
            Assert.Equal(new[] { 1, 2, 0 }, tradeStatuses);
            Assert.Equal(new[] { new DateTime(2024, 6, 1), DateTime.MaxValue.Date }, deliveryDates.Select(d => d.Date));
            // After SyncInDates, plain's InDate is 2019-05-05, the earlier of its bill and slush
            // dates.
            Assert.Equal(new DateTime(2019, 5, 5), Db.Scalar("SELECT InDate FROM Vehicles WHERE VehicleID = @p0", plain));
            // inDeal, with no cost rows, has its InDate set to NULL.
            Assert.Equal(DBNull.Value, Db.Scalar("SELECT InDate FROM Vehicles WHERE VehicleID = @p0", inDeal));
        }

        [Fact]
        public void AnOrphanedTradesCostOfSalesIsFlippedOnlyOnce()
        {
            // These assignments change static mapping members, and the new accounts stay mapped
            // for the rest of the process.
            int inventory = LedgerAccountMapping.VehicleInventory = Make.Account("Asset"), cost = LedgerAccountMapping.VehicleCost = Make.Account("Asset");
            int sold = SaveWithStatus("O" + Unique(), 1, new DateTime(2020, 1, 1), 0m, new DateTime(2024, 6, 1));
            Db.Execute("INSERT INTO Deals (DealID, TradeAllowance) VALUES (@p0, 0)", sold);
            // The sale details hold +500 on inventory and -500 on cost for the sold vehicle, whose
            // deal has a trade allowance of 0.
            Db.Execute("INSERT INTO VehicleSaleDetails (VehicleID, LedgerAccountID, ControlID, Amount) VALUES (@p0, @p1, 0, 500)", sold, inventory);
            Db.Execute("INSERT INTO VehicleSaleDetails (VehicleID, LedgerAccountID, ControlID, Amount) VALUES (@p0, @p1, 0, -500)", sold, cost);
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                new daVehicle().ZeroOutOrphanedTrades();
                // The second call must leave the flipped amounts as they are.
                new daVehicle().ZeroOutOrphanedTrades();
            }));
            // Each amount is flipped once: inventory ends at -500 and cost at 500.
            Assert.Equal(new[] { -500m, 500m }, new[] { inventory, cost }.Select(a => Convert.ToDecimal(Db.Scalar("SELECT Amount FROM VehicleSaleDetails WHERE VehicleID = @p0 AND LedgerAccountID = @p1", sold, a))));
        }

        [Fact]
        public void ADayFirstClientSavesTheInDateItWasGivenAndHighMileageLoads()
        {
            int id = 0;
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under en-GB, 4 March 2031 is written day first; the saved InDate must still read
            // back as 4 March.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            try { id = Save(NewVehicle("G" + Unique(), new DateTime(2031, 3, 4), 0m)); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal(new DateTime(2031, 3, 4), Db.Scalar("SELECT InDate FROM Vehicles WHERE VehicleID = @p0", id));

            DataTable priced = null;
            Assert.Empty(MessageBoxes.Capture(() => priced = new daVehicle().GetVehiclesWithAskingPrice()));
            // Mileage saved as the text "42000" loads as the integer 42000; the filter compares
            // VehicleID with quoted text.
            Assert.Equal(42000, priced.Select("VehicleID = '" + id + "'").Single()["Mileage"]);
        }

        [Fact]
        public void EachStockNumberListShowsTheStatusesItIsFor()
        {
            // "L" plus six characters, then a status digit, gives an eight-character stock number.
            string stock = "L" + Unique().Substring(0, 6);
            // The ids are built in status order, so each vehicle's index equals its status.
            int[] ids = { SaveWithStatus(stock + "0", 0, new DateTime(2020, 1, 1), 0m, null), SaveWithStatus(stock + "1", 1, new DateTime(2020, 1, 1), 0m, new DateTime(2024, 6, 1)),
                SaveWithStatus(stock + "2", 2, new DateTime(2020, 1, 1), 0m, null), SaveWithStatus(stock + "3", 3, new DateTime(2020, 1, 1), 0m, null) };
            daVehicle vehicle = new daVehicle();
            DataTable[] lists = null;
            DataTable list = null;
            Assert.Empty(MessageBoxes.Capture(() => list = vehicle.GetStockNumberList()));
            Assert.Empty(MessageBoxes.Capture(() => lists = new[] { vehicle.GetStockNumbers(true), vehicle.GetStockNumbers2(false), vehicle.GetDeliveredStockNumbers(),
                vehicle.GetCleanStockNumbers(), vehicle.GetStockNumbersQuikQuote(), vehicle.GetAllStockNumbers(false), vehicle.GetStockNumbersToSearch() }));
            // Turns a list into its statuses: each of this test's rows becomes its index in ids,
            // sorted and joined, for example "012".
            Func<DataTable, string> statuses = t => string.Concat(t.Rows.Cast<DataRow>().Select(r => Array.IndexOf(ids, (int)r["VehicleID"])).Where(i => i >= 0).OrderBy(i => i));
            // In order: statuses 0-2, 0-2, only 1, only 0, 0, 2 and 3, all four, and 0-2.
            Assert.Equal(new[] { "012", "012", "1", "0", "023", "0123", "012" }, lists.Select(statuses));
            Func<DataTable, int, string> text = (t, i) => (string)t.Rows.Cast<DataRow>().Single(r => (int)r["VehicleID"] == ids[i])["StockNumber"];
            // The GetStockNumbers(true) text pads stock, year, make and model into columns and
            // ends with "Delivered".
            Assert.Equal(stock + "1   2015 Honda                Civic                    Delivered", text(lists[0], 1));
            // GetStockNumbers2 marks status 1 with D and status 2 with P, with the model padded to
            // 10.
            Assert.Equal(new[] { stock + "1 D 2015 Civic     ", stock + "2 P 2015 Civic     " }, new[] { text(lists[1], 1), text(lists[1], 2) });
            // The Status column labels statuses 0 to 3, matched by the "Stock #" column.
            Assert.Equal(new[] { "In Stock", "Delivered", "Pending Delivery", "Pending Trade-in" }, ids.Select((id, i) => list.Rows.Cast<DataRow>().Single(r => (string)r["Stock #"] == stock + i)["Status"]));
        }
    }
}

/*
 * Checks the vehicle feed lists built by daVehicle. Feeds that take a markup add it to cost. Feeds
 * that take a date show cost and a price. The remaining feeds list stock only. All of them fall
 * back to a derived price when the asking price is 0 and all leave out sold vehicles. A second
 * test shows that pending deliveries and status-2 vehicles count as on the lot but not in stock. A
 * third round-trips one feed's settings through daInventoryFeeds.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class ListingFeedTests
    {
        private static int OnLot(string stock, decimal askingPrice)
        {
            daVehicle vehicle = new daVehicle { StockNumber = stock, InDate = DateTime.Today.AddDays(-10), Year = 2016, Make = "Honda", Model = "Civic", Style = "4D", Color = "Red", Mileage = "45,200", Vin = "2HGFC2F5XGH123456", Cylinders = 4, AskingPrice = askingPrice, Pack = 300 };
            // Save(0) inserts a new vehicle. The returned ID is what the slush entry and the feed
            // rows are keyed to.
            return vehicle.Save(0);
        }

        [Fact]
        public void EveryListingFeedListsTheVehiclesOnTheLotWithCostMarkupAndPriceFallback()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            string sold = "Sold" + tag.Substring(2);
            HouseLoanTests.SellVehicle(sold, 0, DateTime.Today.AddDays(-1));
            int priced = 0, unpriced = 0;
            DataView[] markedUp = null, atCost = null, plain = null;
            var shown = MessageBoxes.Capture(() =>
            {
                priced = OnLot("P" + tag, 9995m);
                unpriced = OnLot("U" + tag, 0m);
                // Worked numbers for the unpriced vehicle: its pack of 300 plus this slush of 200
                // gives the 500 Cost on the dated lists. One marked-up list shows Cost 600, which
                // is 500 plus the 100 passed in. The marked-up lists price it at 1600 and the
                // dated lists at 1500, so the fallback is that cost plus 1000.
                new daSlush().SaveSlush(DateTime.Today.AddDays(-5), unpriced, 200m, 0);
                daVehicle lists = new daVehicle();
                markedUp = new[] { lists.GetCarsForSaleList(100), lists.GetCreditAcceptanceList(100), lists.GetDealerInsiteList(100), lists.GetDealerSpecialtiesList(100) };
                atCost = new[] { lists.GetVAutoList(DateTime.Today), lists.GetHomeNetAutoList(DateTime.Today), lists.GetDealerCarSearchList(DateTime.Today) };
                plain = new[] { lists.GetAutotraderList(), lists.GetCarsList(), lists.GetDealerCenterList(100), lists.GetRedBumperList(100), lists.GetProMaxList(100) };
            });
            Assert.Empty(shown);
            // Each feed names its price column differently, and these arrays line up index by
            // index with markedUp and atCost.
            string[] markedUpPrice = { "Price", "AskingPrice", "AskingPrice", "AskingPrice" }, atCostPrice = { "List_Price", "SellingPrice", "Retail" };
            for (int i = 0; i < markedUp.Length; i++)
            {
                Assert.Equal(9995m, Row(markedUp[i], "P" + tag)[markedUpPrice[i]]);
                Assert.Equal(1600m, Row(markedUp[i], "U" + tag)[markedUpPrice[i]]);
            }
            for (int i = 0; i < atCost.Length; i++)
            {
                Assert.Equal(1500m, Row(atCost[i], "U" + tag)[atCostPrice[i]]);
                Assert.Equal(500m, Row(atCost[i], "U" + tag)["Cost"]);
            }
            foreach (DataView view in plain) Assert.Equal("P" + tag, Row(view, "P" + tag)["StockNumber"]);
            // The vehicle sold yesterday must be absent from every list, whatever kind of feed it
            // is.
            foreach (DataView view in markedUp.Concat(atCost).Concat(plain)) Assert.Empty(view.Table.Select("StockNumber = '" + sold + "'"));
            Assert.Equal("45200", Row(markedUp[0], "P" + tag)["Miles"]);
            Assert.Equal(600m, Row(markedUp[1], "U" + tag)["Cost"]);
        }

        [Fact]
        public void VehiclesAwaitingDeliveryOrInStatusTwoStayOnTheLotButNotInTheInStockLists()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            string pending = "Pend" + tag.Substring(2);
            // A sale whose delivery date is three days ahead is still pending, so the vehicle has
            // not left the lot.
            HouseLoanTests.SellVehicle(pending, 0, DateTime.Today.AddDays(3));
            DataView onLot = null, inStock = null;
            var shown = MessageBoxes.Capture(() =>
            {
                new daVehicle { StockNumber = "T" + tag, InDate = DateTime.Today.AddDays(-3), DeliveredStatus = 2, Year = 2017, Make = "Kia", Model = "Rio", Vin = "", Mileage = "", Color = "", Style = "" }.Save(0);
                onLot = new daVehicle().GetDealerInsiteList(0);
                inStock = new daVehicle().GetAutotraderList();
            });
            Assert.Empty(shown);
            // Row asserts exactly one match, so calling it alone proves both vehicles are on the
            // markup list even with a markup of 0.
            Row(onLot, pending);
            Row(onLot, "T" + tag);
            Assert.Empty(inStock.Table.Select("StockNumber IN ('" + pending + "', 'T" + tag + "')"));
        }

        /// <summary>
        /// Assert.Single fails on no match and on duplicates alike, so a feed listing a vehicle
        /// twice fails here too.
        /// </summary>
        private static DataRow Row(DataView view, string stock)
        {
            return Assert.Single(view.Table.Select("StockNumber = '" + stock + "'"));
        }

        [Fact]
        public void FeedSettingsAreSavedReadAndStampedWithTheUploadDate()
        {
            daInventoryFeeds feeds = new daInventoryFeeds();
            DataTable list = null;
            ArrayList auto = null;
            DateTime uploaded = DateTime.MinValue;
            bool autoUpload = false;
            decimal adjustment = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                list = feeds.GetFeeds();
                int id = Convert.ToInt32(list.Select("Description = 'DealerInsite'")[0]["InventoryFeedID"]);
                feeds.GetInventoryFeedInfo(id);
                feeds.DealerCode = "D42";
                feeds.UserName = "lot";
                feeds.Password = "secret";
                feeds.FtpLocation = "ftp.example.com";
                feeds.AutoUpload = true;
                // This date is replaced when SetLastUpload stamps today's date, which is why the
                // assert expects today and not this value.
                feeds.LastUploadDate = new DateTime(2024, 1, 2);
                feeds.CostAdjustment = 250m;
                feeds.Save(id);
                auto = feeds.GetAutoFeeds();
                feeds.SetLastUpload("DealerInsite");
                uploaded = feeds.GetLastUpload("DealerInsite");
                adjustment = feeds.GetCostAdjustment("DealerInsite");
                feeds = new daInventoryFeeds();
                feeds.GetInventoryFeedInfo("DealerInsite");
                autoUpload = feeds.AutoUpload;
                // AutoUpload is read first and then saved back as false, so this feed does not
                // stay in the auto-upload list after the test; the other settings stay saved.
                feeds.AutoUpload = false;
                feeds.Save(id);
            });
            Assert.Empty(shown);
            Assert.Equal(12, list.Rows.Count);
            Assert.Contains("DealerInsite", auto.ToArray());
            Assert.Equal(DateTime.Today, uploaded.Date);
            Assert.Equal(250m, adjustment);
            Assert.Equal(new object[] { "D42", "lot", "secret", "ftp.example.com", true }, new object[] { feeds.DealerCode, feeds.UserName, feeds.Password, feeds.FtpLocation, autoUpload });
        }
    }
}

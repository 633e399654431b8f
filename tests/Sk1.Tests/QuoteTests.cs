/*
 * Saves quotes through daQuote for one vehicle and two salesmen. It checks how quotes are found by
 * salesman and customer, how names are padded in the pick lists, how quotes reload by key or ID,
 * and that deleting by stock number removes them all. The same daQuote instance is reused, so the
 * second quote inherits every field the first one set unless it is changed.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class QuoteTests
    {
        private static int NewSalesman(string lastName)
        {
            return Make.Blank(new daEmployee { LastName = lastName, FirstName = "Sam", TerminationDate = new DateTime(9999, 12, 31) }).Save(0);
        }

        private static int NewVehicle(string stock)
        {
            daVehicle vehicle = new daVehicle { StockNumber = stock, Year = 2019, Make = "Ford", Model = "F150", InDate = new DateTime(2024, 1, 2) };
            return vehicle.Save(0);
        }

        [Fact]
        public void QuotesAreSavedFoundPerSalesmanAndCustomerReloadedAndDeletedWithTheStockNumber()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            daQuote quote = new daQuote();
            int vehicle = 0, ann = 0, bob = 0, first = 0, second = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                vehicle = NewVehicle("Q" + tag);
                ann = NewSalesman("Ann" + tag);
                bob = NewSalesman("Bob" + tag);
                quote = Make.Blank(new daQuote { VehicleID = vehicle, SalesmanID = ann, CustomerName = "Zed Jones", SalesPrice = 12000, FeeSetID = 2, LoanTerm = 36, LoanDate = new DateTime(2024, 3, 1) });
                first = quote.SaveQuote(0);
                quote.CustomerName = "Amy Long Customer Name";
                quote.SalesmanID = bob;
                quote.SalesPrice = 0;
                // SaveQuote(0) inserts a new quote and returns its ID, so the second ID comes out
                // larger than the first; SaveQuote(second) then updates that row.
                second = quote.SaveQuote(0);
                quote.Notes = "call back";
                quote.SaveQuote(second);
            });
            Assert.Empty(shown);
            Assert.True(first > 0 && second > first);
            // A quote already exists for this vehicle, salesman and customer, so it is not new;
            // another salesman with the same customer is.
            Assert.False(quote.IsNewQuote(vehicle, ann, "Zed Jones"));
            Assert.True(quote.IsNewQuote(vehicle, bob, "Zed Jones"));
            // With salesman 0 every quote on the vehicle is listed, Amy before Zed. Names are cut
            // or padded to 18 characters: "Amy Long Customer Name" (22) becomes "Amy Long Customer
            // ".
            Assert.Equal(new[] { "Amy Long Customer ", "Zed Jones         " }, quote.GetCustomersQuikQuote(vehicle, 0).Rows.Cast<DataRow>().Select(r => (string)r["CustomerName"]));
            Assert.Single(quote.GetCustomersQuikQuote(vehicle, ann).Rows);
            DataTable list = quote.GetQuotesOnThisStockNumber(vehicle);
            // The customer is padded to 20 characters, then a bar, then the salesman's first and
            // last name padded to 15; "Sam Ann" plus the tag is 13 characters.
            Assert.Equal("Zed Jones".PadRight(20) + "|" + ("Sam Ann" + tag).PadRight(15), list.Rows.Cast<DataRow>().Single(r => (int)r["QuoteID"] == first)["CustomerName"]);

            daQuote loaded = new daQuote();
            loaded.LoadQuote(ann, vehicle, "Zed Jones");
            Assert.Equal(first, loaded.QuoteID);
            Assert.Equal(12000, loaded.SalesPrice);
            Assert.Equal(2, loaded.FeeSetID);
            Assert.Equal(new DateTime(2024, 3, 1), loaded.LoanDate);
            loaded.LoadQuote(bob, vehicle, "Amy Long Customer Name");
            Assert.Equal(6, loaded.FeeSetID);
            // Loading by ID returns the saved FeeSetID 2 and the notes added by the update.
            loaded.LoadQuote(second);
            Assert.Equal(2, loaded.FeeSetID);
            Assert.Equal("call back", loaded.Notes);

            quote.DeleteQuotesOnThisStockNumber(vehicle);
            Assert.Empty(quote.GetQuotesOnThisStockNumber(vehicle).Rows);
        }
    }
}

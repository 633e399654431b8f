/*
 * Exercises daCustomer against the database: saving, reading back, editing, looking up by name,
 * listing, contact lists and deleting. Save wraps Make.Blank(...).Save(0) and asserts that no
 * message box appears. Filled puts a distinct value in every string property, and Values flattens
 * all properties except CustomerID, so a whole customer can be compared after a round trip with
 * one assert. Vehicles, deals and sale headers are inserted with Db so that the contact lists and
 * Delete have something to find.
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
    public class CustomerTests
    {
        /// <summary>
        /// Only some fields are set, and the co-buyer and co-owner birth dates are
        /// UtilityCode.MinDate rather than left at their default.
        /// </summary>
        private static daCustomer NewCustomer(string last, string first, string middle, string gender)
        {
            return new daCustomer
            {
                BuyerLastName = last, BuyerFirstName = first, BuyerMiddleName = middle, BuyerGender = gender,
                BuyerDateOfBirth = new DateTime(1980, 5, 17), CoBuyerDateOfBirth = UtilityCode.MinDate, CoOwnerDateOfBirth = UtilityCode.MinDate,
                BuyerStreet = "1 Main St", BuyerCity = "Dayton", BuyerState = "OH", BuyerZip = "45402", BuyerHomePhone = "9375551234",
                BuyerEmail = first + "@example.com", CoOwnerLastName = "Owner" + last, CoSignorZip = "45403"
            };
        }

        private static int Save(daCustomer customer)
        {
            Assert.Empty(MessageBoxes.Capture(() => Make.Blank(customer).Save(0)));
            // Save(0) adds a new customer and fills in CustomerID, which is what this helper
            // returns.
            return customer.CustomerID;
        }

        private static daCustomer Filled(string last, string first, string middle, string gender)
        {
            daCustomer customer = NewCustomer(last, first, middle, gender);
            customer.CoBuyerDateOfBirth = new DateTime(1982, 2, 3);
            customer.CoOwnerDateOfBirth = new DateTime(1983, 4, 5);
            // Any string property still null gets its own name, cut to 40 characters, plus the
            // first name, so Ann's and Bob's rows differ in every such column; BuyerCity stays
            // "Dayton" because it was already set.
            foreach (var p in typeof(daCustomer).GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetValue(customer) == null))
                p.SetValue(customer, p.Name.Substring(0, Math.Min(p.Name.Length, 40)) + first);
            return customer;
        }

        private static object[] Values(daCustomer customer)
        {
            // Both arrays come from the same type's properties, so they line up member by member;
            // CustomerID is left out because a fresh object has none until it is read.
            return typeof(daCustomer).GetProperties().Where(p => p.Name != "CustomerID").Select(p => p.GetValue(customer)).ToArray();
        }

        [Fact]
        public void CustomersAreAddedEditedFoundListedAndDeleted()
        {
            string last = "Cust" + Guid.NewGuid().ToString("N").Substring(0, 8);
            daCustomer ann = Filled(last, "Ann", "Marie", "Female"), bob = Filled(last + "B", "Bob", "Lee", "Male");
            int first = Save(ann);
            int second = Save(bob);
            // The two saves are expected to get consecutive IDs.
            Assert.Equal(first + 1, second);

            daCustomer read = new daCustomer(), readBob = new daCustomer();
            var shown = MessageBoxes.Capture(() => { read.GetCustomerInfo(first); readBob.GetCustomerInfo(second); });
            // Every property must survive the round trip unchanged.
            Assert.Equal(Values(ann), Values(read));
            Assert.Equal(Values(bob), Values(readBob));

            read.BuyerCity = "Akron";
            read.CoBuyerFirstName = "Carl";
            // Saving with an existing ID updates that customer in place.
            shown.AddRange(MessageBoxes.Capture(() => read.Save(first)));
            daCustomer edited = new daCustomer();
            string fullName = null, phone = null;
            int foundID = 0;
            bool known = false, unknown = true;
            DataTable list = null;
            ArrayList fixedList = null;
            shown.AddRange(MessageBoxes.Capture(() =>
            {
                edited.GetCustomerInfo(first);
                fullName = edited.GetCustomerFullName(first);
                // The lookup takes the display name (last name, first name and middle initial)
                // plus the gender, and returns the customer's ID.
                foundID = edited.GetCustomerID(last + ", Ann M", "Female");
                phone = edited.GetCustomerPhone(first);
                // The full name adds the co-buyer's first name after "&"; GoodCustomerName is true
                // for that saved name and false for an unknown one.
                known = edited.GoodCustomerName(last + ", Ann M & Carl");
                unknown = edited.GoodCustomerName(last + ", Nobody");
                list = edited.GetCustomers();
                fixedList = edited.GetFixedLengthList(20);
            }));
            Assert.Equal(Values(read), Values(edited));
            Assert.Equal(last + ", Ann M & Carl", fullName);
            Assert.Equal(first, foundID);
            // The phone is saved as ten digits and comes back formatted.
            Assert.Equal("(937) 555-1234", phone);
            Assert.True(known);
            Assert.False(unknown);
            // The first row of the list is not a customer: its name starts with "NAME", ahead of
            // the real entries.
            Assert.StartsWith("NAME", (string)list.Rows[0]["CustomerFullName"]);
            Assert.Contains(list.Rows.Cast<DataRow>(), r => r["CustomerID"] is int id && id == second && ((string)r["CustomerFullName"]).StartsWith(last + "B, Bob L"));
            // In the fixed-length list a customer's ID, as a string, is followed by that
            // customer's last name.
            Assert.Equal(last, fixedList[fixedList.IndexOf(first.ToString()) + 1]);

            bool deleted = false;
            shown.AddRange(MessageBoxes.Capture(() => deleted = new daCustomer().Delete(second)));
            Assert.True(deleted);
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM Customers WHERE CustomerID = @p0", second)));
            Assert.Empty(shown);
        }

        [Fact]
        public void ContactsListRetailDeliveriesOrBirthdaysAndACustomerInADealIsNotDeleted()
        {
            string last = "Cont" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int customerID = Save(NewCustomer(last, "Dee", "Ray", "Female"));
            // SCOPE_IDENTITY() comes back as a decimal, so Convert.ToInt32 is needed for the new
            // vehicle ID.
            int vehicleID = Convert.ToInt32(Db.Scalar("INSERT INTO Vehicles (StockNumber, DeliveredStatus, Year, Model) VALUES (@p0, 1, 2015, 'Civic'); SELECT SCOPE_IDENTITY()", last));
            // The deal reuses the vehicle ID as its DealID.
            Db.Execute("INSERT INTO Deals (DealID, CustomerID, SalesType) VALUES (@p0, @p1, 'Retail')", vehicleID, customerID);
            Db.Execute("INSERT INTO VehicleSaleHeader (VehicleID, DeliveryDate) VALUES (@p0, @p1)", vehicleID, new DateTime(2031, 3, 9));

            daCustomer customer = new daCustomer();
            ArrayList sales = null, birthdays = null;
            bool deleted = true;
            var shown = MessageBoxes.Capture(() =>
            {
                // Sales contacts are the retail deliveries between the two dates; the result holds
                // the row table at [0] and the count at [1].
                sales = customer.GetCustomerContacts(new DateTime(2031, 3, 1), new DateTime(2031, 3, 31), 1, 12, "Sales");
                // For birthdays both dates are MinDate, and the month range 5 to 5 picks out the
                // May birth date.
                birthdays = customer.GetCustomerContacts(UtilityCode.MinDate, UtilityCode.MinDate, 5, 5, "Birthdays");
                // A customer tied to a deal must not be deleted: Delete returns false and the row
                // stays.
                deleted = customer.Delete(customerID);
            });
            Assert.Empty(shown);
            DataRow sale = Assert.Single(((DataTable)sales[0]).Rows.Cast<DataRow>());
            // Name and phone come from the customer, the stock number and year-model from the
            // vehicle, and Date from the sale header's DeliveryDate.
            Assert.Equal(new object[] { new DateTime(2031, 3, 9), last, "2015 Civic", last + ", Dee R", "(937) 555-1234" },
                new[] { sale["Date"], sale["StockNumber"], sale["YearModel"], sale["Name"], sale["Phone"] });
            Assert.Equal(1, (int)sales[1]);
            DataRow birthday = ((DataTable)birthdays[0]).Rows.Cast<DataRow>().Single(r => (string)r["StockNumber"] == last);
            // The birthday row's Date is the birth month and day in the current year, not the
            // birth date itself.
            Assert.Equal(new DateTime(DateTime.Now.Year, 5, 17), birthday["Date"]);
            Assert.False(deleted);
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM Customers WHERE CustomerID = @p0", customerID)));
        }

        [Fact]
        public void ALeapDayBirthdayIsListedOnThisYearsLastDayOfFebruary()
        {
            string last = "Leap" + Guid.NewGuid().ToString("N").Substring(0, 8);
            daCustomer leap = NewCustomer(last, "Lee", "P", "Male");
            leap.BuyerDateOfBirth = new DateTime(1980, 2, 29);
            int customerID = Save(leap);
            int vehicleID = Convert.ToInt32(Db.Scalar("INSERT INTO Vehicles (StockNumber, DeliveredStatus, Year, Model) VALUES (@p0, 1, 2016, 'Fit'); SELECT SCOPE_IDENTITY()", last));
            Db.Execute("INSERT INTO Deals (DealID, CustomerID, SalesType) VALUES (@p0, @p1, 'Retail')", vehicleID, customerID);
            ArrayList birthdays = null;
            Assert.Empty(MessageBoxes.Capture(() => birthdays = new daCustomer().GetCustomerContacts(UtilityCode.MinDate, UtilityCode.MinDate, 2, 2, "Birthdays")));
            DataRow birthday = ((DataTable)birthdays[0]).Rows.Cast<DataRow>().Single(r => (string)r["StockNumber"] == last);
            // A February 29 birth date is shown on the day before March 1 of this year: February
            // 28 in a common year and February 29 in a leap year.
            Assert.Equal(new DateTime(DateTime.Now.Year, 3, 1).AddDays(-1), birthday["Date"]);
        }

        [Fact]
        public void ACompanyGoesByItsNameAloneAndCountiesAreListedPerState()
        {
            string name = "Co" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // With gender "Company" the first and middle names are ignored, and the name alone
            // serves as the full name and as the lookup key.
            int customerID = Save(NewCustomer(name, "Ignored", "X", "Company"));
            // Butler is inserted before Adams, so the result below shows the rows are sorted; here
            // the name order and the code order agree.
            Db.Execute("INSERT INTO Counties (State, County, CountyCode) VALUES ('ZZ', @p0, '02'), ('ZZ', @p1, '01')", "Butler", "Adams");
            daCustomer customer = new daCustomer();
            string fullName = null;
            int foundID = 0;
            DataTable counties = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                fullName = customer.GetCustomerFullName(customerID);
                foundID = customer.GetCustomerID(name, "Company");
                counties = customer.GetCountyInfo("ZZ");
            }));
            Assert.Equal(name, fullName);
            Assert.Equal(customerID, foundID);
            Assert.Equal(new[] { "Adams:01", "Butler:02" }, counties.Rows.Cast<DataRow>().Select(r => r["County"] + ":" + r["CountyCode"]));
        }
    }
}

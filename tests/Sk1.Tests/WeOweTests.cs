/*
 * Covers daWeOwe's two record kinds. The first is amounts owed on sold vehicles, kept in WeOwes.
 * The second is owed repair orders, which share the InternalROs table and identity with
 * daInternalRO records and are told apart by the last argument to SaveRO. As in the other
 * accessors, browse calls return a neighbour's ID and load that record into the object.
 */
using System;
using System.Data;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class WeOweTests
    {
        [Fact]
        public void WeOwesAreSavedBrowsedListedAndDeleted()
        {
            string name = "Owe" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Returns the ID of a vehicle sold on June 1, which the owed amounts are recorded
            // against.
            int sold = HouseLoanTests.SellVehicle(name, 0, new DateTime(2023, 6, 1));
            daWeOwe weOwe = new daWeOwe();
            int first = 0, second = 0, previous = 0, next = 0;
            DataTable owed = null, available = null;
            var shown = MessageBoxes.Capture(() =>
            {
                available = weOwe.GetSoldVehiclesAvailableForWeOwes();
                first = weOwe.SaveWeOwe(new DateTime(2023, 6, 2), sold, 150m, 0);
                second = weOwe.SaveWeOwe(new DateTime(2023, 6, 3), sold, 75m, 0);
                // Re-saving with the second ID updates that row to June 4 and 80.
                weOwe.SaveWeOwe(new DateTime(2023, 6, 4), sold, 80m, second);
                owed = weOwe.GetWeOwes();
                previous = weOwe.GetPreviousWeOwe(second, DateTime.Today);
                // This forward browse loads the second record, so after the delete the properties
                // still hold its updated values.
                next = weOwe.GetNextWeOwe(first, DateTime.Today);
                weOwe.DeleteWeOwe(first);
            });
            Assert.Empty(shown);
            Assert.Equal(first, previous);
            Assert.Equal(second, next);
            Assert.Equal(new object[] { new DateTime(2023, 6, 4), sold, 80m }, new object[] { weOwe.WeOweDate, weOwe.VehicleID, weOwe.WeOweAmount });
            // The available list gives the buyer as "last name, first name".
            Assert.StartsWith(name + ", Ann", (string)available.Select("VehicleID = " + sold)[0]["CustomerName"]);
            // Only the second record remains after the delete, and its text ends with " | " plus
            // the eight characters after "Owe"; for example, "Owe1a2b3c4d" gives " | 1a2b3c4d".
            Assert.EndsWith(" | " + name.Substring(3).PadRight(8), (string)Assert.Single(owed.Select("VehicleID = " + sold))["CustomerName"]);
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM WeOwes WHERE RecordID = @p0", first)));
        }

        [Fact]
        public void OwedRepairOrdersAreSavedBrowsedAndDeletedApartFromInternalOnes()
        {
            daWeOwe ro = new daWeOwe();
            DateTime day = new DateTime(2023, 7, 1);
            int first = 0, internalRO = 0, second = 0, previous = 0, next = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                first = ro.SaveRO(0, day, "W100", "Detail", -7, 40m, 10m, true);
                // An internal repair order is saved between the two owed ones, and browsing must
                // skip it.
                internalRO = new daInternalRO().SaveRO(0, day, "I100", "Brakes", -7, 90m, 60m, false);
                second = ro.SaveRO(0, day, "W101", "Tires", -7, 20m, 300m, true);
                // Updates the second order in place with a new date, a new description and new
                // amounts.
                ro.SaveRO(second, day.AddDays(1), "W101", "Four tires", -7, 25m, 320m, true);
                previous = ro.GetPreviousRO(second);
                next = ro.GetNextRO(first);
                ro.GetRO(second);
                ro.Delete(first);
            });
            Assert.Empty(shown);
            Assert.Equal(first, previous);
            Assert.Equal(second, next);
            Assert.Equal(new object[] { day.AddDays(1), "W101", "Four tires", -7, 25m, 320m },
                new object[] { ro.RoDate, ro.RoNumber, ro.RoDescription, ro.VehicleID, ro.LaborAmount, ro.PartsAmount });
            // Deleting an owed order removes its row from InternalROs.
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM InternalROs WHERE RecordID = @p0", first)));
        }

        [Fact]
        public void AnOwedRepairOrderSavedAsNotOwedBecomesInternalAndIDsAbove32767Browse()
        {
            // Reseeds the shared identity to 40000, so new IDs exceed 32767, the largest 16-bit
            // signed value.
            Db.Execute("DBCC CHECKIDENT ('InternalROs', RESEED, 40000)");
            daWeOwe ro = new daWeOwe();
            DateTime day = new DateTime(2023, 7, 5);
            int first = 0, second = 0, next = 0, newestOwed = 0, newestInternal = 0;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                first = ro.SaveRO(0, day, "W300", "Wax", -8, 30m, 5m, true);
                second = ro.SaveRO(0, day, "W301", "Dent", -8, 60m, 0m, true);
                next = ro.GetNextRO(first);
                // Re-saving the second order with false turns it into an internal one.
                ro.SaveRO(second, day, "W301", "Dent", -8, 60m, 0m, false);
                // Browsing back from 0 gives the newest owed order, which is now the first, while
                // the internal list's newest is the second.
                newestOwed = ro.GetPreviousRO(0);
                newestInternal = new daInternalRO().GetPreviousID(0);
            }));
            Assert.True(first > 32767);
            Assert.Equal(new[] { second, first, second }, new[] { next, newestOwed, newestInternal });
        }
    }
}

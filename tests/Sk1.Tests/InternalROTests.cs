/*
 * Saves two internal repair orders with a we-owe record between them. It then checks previous and
 * next navigation, an edit, a read-back and a delete. The next ID after the first order is the
 * second order, so navigation does not step onto the we-owe record.
 */
using System;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class InternalROTests
    {
        [Fact]
        public void InternalRepairOrdersAreSavedBrowsedEditedAndDeletedApartFromOwedOnes()
        {
            daInternalRO ro = new daInternalRO();
            DateTime day = new DateTime(2023, 8, 1);
            int first = 0, owed = 0, second = 0, previous = 0, next = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                first = ro.SaveRO(0, day, "R200", "Oil change", -9, 30m, 25m, false);
                owed = new daWeOwe().SaveRO(0, day, "W200", "Wash", -9, 15m, 0m, true);
                second = ro.SaveRO(0, day, "R201", "Brakes", -9, 90m, 60m, false);
                // Saving with the second order's ID edits that order in place.
                ro.SaveRO(second, day.AddDays(2), "R201", "Front brakes", -9, 95m, 65m, false);
                // Navigation is read before the first order is deleted.
                previous = ro.GetPreviousID(second);
                next = ro.GetNextID(first);
                ro.GetRO(second);
                ro.Delete(first);
            });
            Assert.Empty(shown);
            Assert.Equal(first, previous);
            Assert.Equal(second, next);
            Assert.Equal(new object[] { day.AddDays(2), "R201", "Front brakes", -9, 95m, 65m },
                new object[] { ro.RoDate, ro.RoNumber, ro.RoDescription, ro.VehicleID, ro.LaborAmount, ro.PartsAmount });
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM InternalROs WHERE RecordID = @p0", first)));
        }
    }
}

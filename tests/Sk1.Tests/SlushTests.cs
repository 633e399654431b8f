/*
 * Walks daSlush through save, update, load, browse and delete against the SlushFund table. Save
 * returns the record ID. Each browse call returns a neighbour's ID and also loads that record into
 * the object's properties.
 */
using System;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class SlushTests
    {
        [Fact]
        public void SlushEntriesAreSavedBrowsedEditedAndDeleted()
        {
            daSlush slush = new daSlush();
            int first = 0, second = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                first = slush.SaveSlush(new DateTime(2023, 3, 1), -501, 125.50m, 0);
                second = slush.SaveSlush(new DateTime(2023, 3, 2), -502, 80m, 0);
                // Passing an existing RecordID updates that row and returns the same ID rather
                // than adding a new one.
                Assert.Equal(second, slush.SaveSlush(new DateTime(2023, 3, 3), -503, 90m, second));
                slush.GetSlush(second);
                Assert.Equal(new DateTime(2023, 3, 3), slush.SlushDate);
                Assert.Equal(-503, slush.VehicleID);
                Assert.Equal(90m, slush.SlushAmount);
                // GetPreviousSlush also loads the earlier record, which is why SlushAmount now
                // reads 125.50.
                Assert.Equal(first, slush.GetPreviousSlush(second, DateTime.Today));
                Assert.Equal(125.50m, slush.SlushAmount);
                Assert.Equal(second, slush.GetNextSlush(first, DateTime.Today));
                // Starting the forward browse from ID 0 returns 0.
                Assert.Equal(0, slush.GetNextSlush(0, DateTime.Today));
                slush.DeleteSlush(first);
            });
            Assert.Empty(shown);
            Assert.Equal(0, Db.Scalar("SELECT COUNT(*) FROM SlushFund WHERE RecordID = @p0", first));
            // IDs rise with each insert, so the first save gets the smaller positive ID.
            Assert.True(second > first && first > 0);
        }
    }
}

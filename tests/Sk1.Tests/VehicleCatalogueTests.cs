/*
 * Checks that daVehicle lists makes, models and series from both the YearMakeModels catalogue and
 * the Vehicles stock. Its rename methods change the matching value in both tables. Spellings that
 * differ only in case stay separate entries, blank series are left out, and an unknown vehicle
 * gives an empty year-make-model string. A GUID fragment in every name keeps these rows apart from
 * other data.
 */
using System;
using System.Collections;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class VehicleCatalogueTests
    {
        [Fact]
        public void MakesModelsAndSeriesAreListedFromStockAndCatalogueAndRenamedInBoth()
        {
            string u = Guid.NewGuid().ToString("N").Substring(0, 8);
            Db.Execute("INSERT INTO YearMakeModels (Year, Make, Model, Series) VALUES (2015, @p0, @p1, @p2)", "Mk" + u, "Md" + u, "Sr" + u);
            // The stock vehicle shares its make and series with the catalogue row, but its model
            // "Stock…" differs from the catalogue model "Md…".
            daVehicle vehicle = new daVehicle { StockNumber = "C" + u, Year = 2015, Make = "Mk" + u, Model = "Stock" + u, Series = "Sr" + u,
                Style = "", Color = "", AcquiredFrom = "", Mileage = "", Title = "", Vin = "", Feature1 = "", Feature2 = "", Feature3 = "",
                Feature4 = "", Feature5 = "", Feature6 = "", Feature7 = "", Feature8 = "" };
            int id = 0;
            ArrayList makes = null, models = null, series = null, renamedMakes = null, renamedModels = null, renamedSeries = null;
            string yearMakeModel = null;
            var shown = MessageBoxes.Capture(() =>
            {
                id = vehicle.Save(0);
                // These three lists are read before the renames, so they show the original names.
                makes = vehicle.GetAllMakes();
                models = vehicle.GetAllModels();
                series = vehicle.GetAllSeries();
                vehicle.EditMakes("Mk" + u, "NewMk" + u);
                // Only the vehicle holds "Stock…" as a model, so the catalogue's "Md…" model is
                // left untouched.
                vehicle.EditModels("Stock" + u, "NewMd" + u);
                vehicle.EditSeries("Sr" + u, "NewSr" + u);
                renamedMakes = vehicle.GetAllMakes();
                renamedModels = vehicle.GetAllModels();
                renamedSeries = vehicle.GetAllSeries();
                yearMakeModel = vehicle.GetYearMakeModel(id);
            });
            Assert.Empty(shown);
            // The make appears in both tables but is listed exactly once.
            Assert.Single(makes.ToArray(), "Mk" + u);
            Assert.Contains("Md" + u, models.ToArray());
            Assert.Contains("Stock" + u, models.ToArray());
            Assert.Single(series.ToArray(), "Sr" + u);
            Assert.DoesNotContain("Mk" + u, renamedMakes.ToArray());
            Assert.Contains("NewMk" + u, renamedMakes.ToArray());
            // After the model rename, "Md…" stays, "Stock…" is gone and "NewMd…" appears.
            Assert.Equal(new[] { true, false, true }, new[] { renamedModels.Contains("Md" + u), renamedModels.Contains("Stock" + u), renamedModels.Contains("NewMd" + u) });
            Assert.Equal(new[] { false, true }, new[] { renamedSeries.Contains("Sr" + u), renamedSeries.Contains("NewSr" + u) });
            // GetYearMakeModel reads the vehicle's current row, giving "2015 NewMk… NewMd…",
            // joined with single spaces.
            Assert.Equal("2015 NewMk" + u + " NewMd" + u, yearMakeModel);
            // The series rename reached the catalogue row too.
            Assert.Equal("NewSr" + u, Db.Scalar("SELECT Series FROM YearMakeModels WHERE Model = @p0", "Md" + u));
        }

        [Fact]
        public void SpellingsThatDifferInCaseAreListedApartAndBlankSeriesAreLeftOut()
        {
            string u = Guid.NewGuid().ToString("N").Substring(0, 8).ToLowerInvariant();
            // Two catalogue makes differ only in case, one with an empty series and one with a
            // NULL series.
            Db.Execute("INSERT INTO YearMakeModels (Year, Make, Model, Series) VALUES (2016, @p0, 'X', ''), (2016, @p1, 'X', NULL)", "mk" + u, "MK" + u.ToUpperInvariant());
            // The stock vehicle adds a third spelling of the make and another empty series.
            Db.Execute("INSERT INTO Vehicles (StockNumber, Make, Series) VALUES (@p0, @p1, '')", "S" + u, "Mk" + u);
            ArrayList makes = null, series = null;
            string missing = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                makes = new daVehicle().GetAllMakes();
                series = new daVehicle().GetAllSeries();
                missing = new daVehicle().GetYearMakeModel(-1);
            }));
            // All three spellings are listed, so makes are not merged without regard to case.
            Assert.All(new[] { "mk" + u, "MK" + u.ToUpperInvariant(), "Mk" + u }, m => Assert.Contains(m, makes.ToArray()));
            Assert.DoesNotContain("", series.ToArray());
            // A vehicle ID with no row gives an empty string rather than null.
            Assert.Equal("", missing);
        }
    }
}

/*
 * Exercises blVinDecoder on VIN strings that differ in single characters. VinCheck rejects a wrong
 * check digit and a short VIN, and on success it fills Year and the Make list. GetModel and
 * GetSeries then read distinct values from YearMakeModels for that year and make.
 */
using System;
using System.Linq;
using BusinessLogic;
using Xunit;

namespace Sk1.Tests
{
    public class VinDecoderTests
    {
        [Fact]
        public void VinCheckRefusesAWrongCheckDigitAndAShortVin()
        {
            blVinDecoder decoder = new blVinDecoder();
            // Differs from the accepted VIN below only in its ninth character, the check digit
            // under the VIN standard: '1' here, 'X' there.
            Assert.False(decoder.VinCheck("1M8GDM9A1KP042788"));
            // At 13 characters this VIN is too short and is refused.
            Assert.False(decoder.VinCheck("1M8GDM9AXKP04"));
            // The tenth character, 'K', gives the year 2019.
            Assert.Equal(2019, decoder.GetYear("1M8GDM9AXKP042788"));
        }

        [Fact]
        public void YearCodeOneIs2001()
        {
            // With '1' in the tenth place, GetYear returns 2001.
            Assert.Equal(2001, new blVinDecoder().GetYear("1M8GDM9AX1P042788"));
        }

        [Fact]
        public void AValidVinGivesItsYearsMakesThenModelsAndSeriesFromTheCatalogue()
        {
            string u = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Three rows for 2019 under one make, and one 2018 row under another make, which must
            // not appear for a 2019 VIN.
            Db.Execute("INSERT INTO YearMakeModels (Year, Make, Model, Series) VALUES (2019, @p0, 'M1', 'S1'), (2019, @p0, 'M1', 'S2'), (2019, @p0, 'M2', 'S1'), (2018, @p1, 'M1', 'S1')", "Vm" + u, "Old" + u);
            blVinDecoder decoder = new blVinDecoder();
            bool valid = false;
            object[] models = null, series = null;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // A lower-case VIN is accepted, and VinCheck sets Year and Make, which the two
                // lookups below depend on.
                valid = decoder.VinCheck("1m8gdm9axkp042788");
                models = decoder.GetModel(decoder.Year, "Vm" + u).ToArray();
                series = decoder.GetSeries(decoder.Year, "Vm" + u, "M1").ToArray();
            }));
            Assert.True(valid);
            Assert.Equal(2019, decoder.Year);
            Assert.Contains("Vm" + u, decoder.Make.ToArray());
            Assert.DoesNotContain("Old" + u, decoder.Make.ToArray());
            // "M1" appears on two rows but is listed once; the values are sorted so that the order
            // they come back in does not matter.
            Assert.Equal(new[] { "M1", "M2" }, Array.ConvertAll(models, m => (string)m).OrderBy(m => m));
            Assert.Equal(new[] { "S1", "S2" }, Array.ConvertAll(series, m => (string)m).OrderBy(m => m));
        }
    }
}

/*
 * Drives the licensing and program-info data classes through a licence file, a refused extension
 * code and the pricing digit. A licence file read from the current directory fills in the dealer's
 * name, address and DIN and stores its last line as the class code. A code that is not valid
 * leaves the days left negative. The program type is stored encrypted behind the dealer ID, and
 * the annual fee follows the digit it is given.
 */
using System;
using System.IO;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class LicensingTests
    {
        private const string DealerKey = "ENCRYPTION_KEY_PLACEHOLDER";

        [Fact]
        public void ALicenceFileFillsInTheDealerAndACodeThatIsNotValidIsRefused()
        {
            daLicensing licensing = new daLicensing();
            daProgramInfo programInfo = new daProgramInfo();
            string folder = Path.Combine(Path.GetTempPath(), "sk1lic" + Guid.NewGuid().ToString("N"));
            string oldDirectory = Directory.GetCurrentDirectory();
            Directory.CreateDirectory(folder);
            // The dealer lines as the licence file carries them, with stray spaces around each line.
            string[] lines = { UtilityCode.EncryptString("4321", DealerKey), UtilityCode.EncryptString("Lic Motors", DealerKey), "D-55",
                UtilityCode.EncryptString("9 Oak Rd", DealerKey), "", UtilityCode.EncryptString("Waco", DealerKey), UtilityCode.EncryptString("TX", DealerKey),
                UtilityCode.EncryptString("76701", DealerKey), "", "", "", "", "", "", "", "", "NOT-A-VALID-CODE" };
            // Each line gets two leading spaces and one trailing space, while the asserts expect
            // the bare values, so reading the file has to trim every line.
            File.WriteAllLines(Path.Combine(folder, "autoexec.lic"), Array.ConvertAll(lines, l => "  " + l + " "));
            int daysLeft = 0, refusedDays = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                licensing.UpdateDealerID("4321");
                licensing.ExtendExpirationDate("AB12-CD34-EF56-G");
                refusedDays = licensing.GetDaysLeft();
                // GetDaysLeft finds the licence file through the current directory. The directory
                // is switched only for this call, and the finally block restores it so a failure
                // cannot leave later tests in a folder that is about to be deleted.
                Directory.SetCurrentDirectory(folder);
                try
                {
                    daysLeft = licensing.GetDaysLeft();
                }
                finally
                {
                    Directory.SetCurrentDirectory(oldDirectory);
                }
                programInfo.SetProgramType("B");
                programInfo.SetAnnualLicenseFee("2");
            });
            Directory.Delete(folder, true);

            Assert.Empty(shown);
            Assert.True(refusedDays < 0);
            Assert.True(daysLeft < 0);
            Assert.False(File.Exists(Path.Combine(folder, "autoexec.lic")));
            Assert.Equal("Lic Motors", daDealerInfo.GetDealerName());
            Assert.Equal("9 Oak Rd", daDealerInfo.GetDealerStreet());
            Assert.Equal("Waco, TX 76701", daDealerInfo.GetDealerCityStateZip());
            Assert.Equal("D-55", Db.Scalar("SELECT Din FROM DealerInfo"));
            Assert.Equal("NOT-A-VALID-CODE", licensing.GetClassCode());
            // The stored type is the dealer ID from UpdateDealerID followed by the letter given,
            // "4321" plus "B", encrypted under DealerKey.
            Assert.Equal("4321B", UtilityCode.DecryptString(programInfo.GetProgramType(), DealerKey));
            Assert.Equal(708m, programInfo.GetAnnualLicenseFee());
        }

        [Fact]
        public void AnnualLicenseFeeFollowsThePricingDigit()
        {
            daProgramInfo programInfo = new daProgramInfo();
            var shown = MessageBoxes.Capture(() =>
            {
                // Both "2" and "3" give 708. "4" and null give 0, so a digit with no price is
                // treated as no fee.
                programInfo.SetAnnualLicenseFee("3");
                Assert.Equal(708m, programInfo.GetAnnualLicenseFee());
                programInfo.SetAnnualLicenseFee("4");
                Assert.Equal(0m, programInfo.GetAnnualLicenseFee());
                programInfo.SetAnnualLicenseFee(null);
                Assert.Equal(0m, programInfo.GetAnnualLicenseFee());
            });
            Assert.Empty(shown);
        }
    }
}

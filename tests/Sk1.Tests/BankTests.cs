/*
 * Checks the bank records kept by daBank. It saves new banks field by field and from a positional
 * list, and filters the bank list by lender kind. It also loads one bank into the instance's
 * properties, updates and renames banks, and expects deletion to be refused while a deal row
 * points to the bank.
 */
using System;
using System.Collections;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class BankTests
    {
        /// <summary>
        /// Fills a blanked daBank with the fields the test needs and saves it as new with ID 0;
        /// Save returns the new BankID.
        /// </summary>
        private static int NewBank(string name, bool indirect, double reserve)
        {
            daBank bank = Make.Blank(new daBank());
            bank.BankName = name;
            bank.City = "Austin";
            bank.PaymentsPerYear = 12;
            bank.YearLengthInDays = 365;
            bank.IndirectLender = indirect;
            bank.ReservePercentage = reserve;
            return bank.Save(0);
        }

        [Fact]
        public void BanksAreSavedListedRenamedAndDeletedUnlessADealUsesThem()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            daBank bank = new daBank();
            int first = 0, second = 0, third = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                first = NewBank("Direct " + tag, false, 0);
                second = NewBank("Indirect " + tag, true, 2.5);
                third = bank.Save(new ArrayList { "Listed " + tag, null, "1 Main", "Waco", "TX", "76701", "555", "556", 25m, 10m, 26, 360, "FIN", true, 1.5 });
            });
            Assert.Empty(shown);
            // New IDs grow in the order the banks were saved.
            Assert.True(first > 0 && second > first && third > second);
            // GetBanks(true) lists the indirect lender and leaves out the direct one.
            Assert.Contains(bank.GetBanks(true).Rows.Cast<System.Data.DataRow>(), r => (int)r["BankID"] == second);
            Assert.DoesNotContain(bank.GetBanks(true).Rows.Cast<System.Data.DataRow>(), r => (int)r["BankID"] == first);
            Assert.Equal(third, bank.GetBankID("Listed " + tag));
            Assert.Equal(2.5, bank.GetReservePercentage(second));

            // GetBankInfo fills the instance it is called on, so loading second into a separate
            // daBank leaves bank holding third's fields.
            bank.GetBankInfo(third);
            new daBank().GetBankInfo(second);
            Assert.Equal("Waco", bank.City);
            Assert.Equal(26, bank.PaymentsPerYear);
            bank.City = "Dallas";
            // Saving an existing bank returns 0 rather than an ID.
            Assert.Equal(0, bank.Save(third));
            bank.GetCalcParameters(third);
            Assert.Equal(360, bank.YearLengthInDays);
            bank.ChangeLastName(first, "Renamed " + tag);
            Assert.True(bank.FoundBankName("Renamed " + tag));

            // A deal row naming first blocks its deletion; second has none and is deleted, after
            // which its name reads as an empty string.
            Db.Execute("INSERT INTO Deals (DealID, BankID) VALUES (@p0, @p1)", 900000 + first, first);
            Assert.False(bank.DeleteBank(first));
            Assert.True(bank.DeleteBank(second));
            Assert.Equal("", bank.GetBankName(second));
            Assert.Equal("Renamed " + tag, bank.GetBankName(first));
            Assert.Equal("Dallas", Db.Scalar("SELECT City FROM Banks WHERE BankID = @p0", third));
            Assert.Equal("Listed " + tag, bank.GetBankName(third));
        }
    }
}

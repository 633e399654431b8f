/*
 * Checks that accounts saved against combo-box names in the LedgerAccountMapping table reach the
 * static mapping fields through both MapLedgerAccounts and GetLedgerAccountMapping. It also checks
 * lookups from combo-box name to account ID and from ID back to name. The mapping lives in the
 * database and in static fields, so the three mappings the test touches are recorded first and
 * written back in the finally block.
 */
using System;
using System.Linq;
using Pelbeza;
using Xunit;
using static Sk1.Tests.Make;

namespace Sk1.Tests
{
    public class LedgerAccountMappingTests
    {
        [Fact]
        public void MappedAccountsAreSavedLoadedAndLookedUpBothWays()
        {
            string[] names = { "Account44", "Account45", "Account46" };
            // The IDs mapped now, recorded before anything is saved, so the finally block can put
            // them back.
            int[] before = names.Select(LedgerAccountMapping.GetLedgerAccountID).ToArray();
            int pack = Account("Sales"), lateCharges = Account("Other Income/Expense"), postDated = Account("Liability"), unmapped = Account("Asset");
            int[] loaded = null, reloaded = null, found = null;
            string[] comboBoxes = null;
            try
            {
                Assert.Empty(MessageBoxes.Capture(() =>
                {
                    LedgerAccountMapping.Save("Account44", pack);
                    LedgerAccountMapping.Save("Account45", lateCharges);
                    LedgerAccountMapping.Save("Account46", postDated);
                    // A combo box the mapping table has no row for: nothing is saved.
                    LedgerAccountMapping.Save("Account99", unmapped);
                    LedgerAccountMapping.MapLedgerAccounts();
                    loaded = new[] { LedgerAccountMapping.PackIncome, LedgerAccountMapping.HouseLoanLateCharges, LedgerAccountMapping.PostDatedCosts };
                    // Zeroing the fields means the reloaded values can only have come from
                    // GetLedgerAccountMapping, not from the earlier MapLedgerAccounts call.
                    LedgerAccountMapping.PackIncome = LedgerAccountMapping.HouseLoanLateCharges = LedgerAccountMapping.PostDatedCosts = 0;
                    LedgerAccountMapping.GetLedgerAccountMapping();
                    reloaded = new[] { LedgerAccountMapping.PackIncome, LedgerAccountMapping.HouseLoanLateCharges, LedgerAccountMapping.PostDatedCosts };
                    comboBoxes = new[] { pack, postDated, unmapped }.Select(LedgerAccountMapping.GetComboBoxName).ToArray();
                    found = new[] { "Account45", "Account99" }.Select(LedgerAccountMapping.GetLedgerAccountID).ToArray();
                }));
            }
            finally
            {
                // Restoring the rows alone would leave the static fields holding the test's
                // accounts, so MapLedgerAccounts is run again afterwards.
                for (int i = 0; i < names.Length; i++) LedgerAccountMapping.Save(names[i], before[i]);
                LedgerAccountMapping.MapLedgerAccounts();
            }

            Assert.Equal(new[] { pack, lateCharges, postDated }, loaded);
            Assert.Equal(loaded, reloaded);
            Assert.Equal(new[] { "Account44", "Account46", "" }, comboBoxes);
            Assert.Equal(new[] { lateCharges, 0 }, found);
            // Shows that saving under an unknown combo-box name wrote no row of any kind, neither
            // by name nor by account.
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("SELECT COUNT(*) FROM LedgerAccountMapping WHERE ComboBoxName = 'Account99' OR LedgerAccountID = @p0", unmapped)));
        }
    }
}

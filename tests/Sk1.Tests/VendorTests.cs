/*
 * Runs daVendor against a live database through Db. Each test creates vendors with uniquely tagged
 * names, inserts rows that point at a duplicate vendor, merges that duplicate into a kept vendor,
 * and checks where the rows end up. MessageBoxes.Capture collects any message boxes shown during
 * setup and merging, and the test asserts that none were shown. LedgerAccountMapping is set first
 * because the inserted rows use accounts 2000 and 6100 and the counts filter on those numbers.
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
    public class VendorTests
    {
        /// <summary>
        /// Returns the value from Save(0), which callers use as the new VendorID.
        /// </summary>
        private static int NewVendor(string name, string type)
        {
            daVendor vendor = Make.Blank(new daVendor { VendorName = name, VendorType = type, City = "Waco" });
            return vendor.Save(0);
        }

        [Fact]
        public void VendorsAreSavedMergedKeepTheirDefaultAccountAndAreDeletedOnlyWhenUnused()
        {
            // Eight hex characters from a fresh Guid keep names unique between runs, so name
            // lookups and the EndsWith filter match only this run's vendors.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            LedgerAccountMapping.AccountsPayable = 2000;
            LedgerAccountMapping.SalesCommission = 6100;
            daVendor vendor = new daVendor();
            int keep = 0, dup = 0, warranty = 0;
            var shown = MessageBoxes.Capture(() =>
            {
                keep = NewVendor("Parts " + tag, "Vendor");
                dup = NewVendor("Parts Inc " + tag, "Vendor");
                warranty = NewVendor("Warranty " + tag, "Extended Warranty Company");
                Db.Execute("INSERT INTO BillHeader (VendorID, BillDate) VALUES (@p0, '2024-01-05')", dup);
                Db.Execute("INSERT INTO CheckDetails (CheckID, LedgerAccountID, ControlID, Amount) VALUES (0, 2000, @p0, 40)", dup);
                Db.Execute("INSERT INTO VehicleSaleDetails (VehicleID, LedgerAccountID, ControlID, Amount) VALUES (0, 6100, @p0, 75)", dup);
                vendor.MergeVendors(keep, new ArrayList { dup });
                vendor.SaveDefaultLedgerAccount(keep, 5300);
            });
            Assert.Empty(shown);
            Assert.False(vendor.GoodVendorID(dup));
            Assert.Equal(3L, Convert.ToInt64(Db.Scalar(@"SELECT (SELECT COUNT(*) FROM BillHeader WHERE VendorID = @p0) + (SELECT COUNT(*) FROM CheckDetails WHERE ControlID = @p0 AND LedgerAccountID = 2000)
                + (SELECT COUNT(*) FROM VehicleSaleDetails WHERE ControlID = @p0 AND LedgerAccountID = 6100)", keep)));
            // GetNumTimes must count the same three references.
            Assert.Equal(3, vendor.GetNumTimes(keep));
            Assert.Equal(5300, vendor.GetDefaultLedgerAccount(keep));
            Assert.Equal(keep, vendor.GetVendorID("Parts " + tag));
            // The upper-cased name still passes, so the name check here ignores case.
            Assert.True(vendor.GoodVendorName("PARTS " + tag.ToUpper()));
            Assert.Equal(warranty, (int)vendor.GetVendors("Extended Warranty Company").Rows.Cast<DataRow>().Last(r => ((string)r["VendorName"]).EndsWith(tag))["VendorID"]);
            // The expected row is the name padded to 36 characters followed by "Warranty Co".
            Assert.Contains(vendor.GetVendorsAndEmployees().Rows.Cast<DataRow>(), r => (string)r["VendorName"] == UtilityCode.MyPadRight("Warranty " + tag, 36) + "Warranty Co");

            // Loads the row into this instance so that Save(warranty) writes the other fields back
            // unchanged and City becomes "Tyler".
            vendor.GetVendorInfo(warranty);
            vendor.City = "Tyler";
            vendor.Save(warranty);
            vendor.ChangeCompanyName(warranty, "Warranty Co " + tag);
            Assert.Equal("Warranty Co " + tag, vendor.GetVendorName(warranty));
            Assert.Equal("Tyler", Db.Scalar("SELECT City FROM Vendors WHERE VendorID = @p0", warranty));
            Assert.False(vendor.Delete(keep));
            int commissioned = NewVendor("Finder " + tag, "Vendor");
            Db.Execute("INSERT INTO VehicleSaleDetails (VehicleID, LedgerAccountID, ControlID, Amount) VALUES (0, 6100, @p0, 75)", commissioned);
            Assert.False(vendor.Delete(commissioned));
            Assert.True(vendor.Delete(warranty));
            // Once deleted, the renamed company is no longer reported as a known name.
            Assert.False(vendor.GoodCompanyName("Warranty Co " + tag));
        }

        [Fact]
        public void AMergeMovesTheSuppliersBillDetailLinesOnAccountsPayable()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            LedgerAccountMapping.AccountsPayable = 2000;
            int keep = 0, dup = 0;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                keep = NewVendor("Body Shop " + tag, "Vendor");
                dup = NewVendor("Body Shop Inc " + tag, "Vendor");
                Db.Execute("INSERT INTO BillDetails (BillID, LedgerAccountID, ControlID, Amount) VALUES (0, 2000, @p0, 40)", dup);
                new daVendor().MergeVendors(keep, new ArrayList { dup });
            }));
            // The bill detail line inserted for dup on account 2000 must now count once under
            // keep.
            Assert.Equal(1, Db.Count("BillDetails", "ControlID = @p0 AND LedgerAccountID = 2000", keep));
        }
    }
}

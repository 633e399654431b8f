using System;
using System.Data;
using System.Linq;
using System.Reflection;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    /// <summary>
    /// Data that many tests need, made through the program's own calls.
    /// </summary>
    internal static class Make
    {
        internal static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 10);

        internal static int Account(string type, string name = null)
        {
            name = name ?? Unique(type);
            daLedger ledger = new daLedger();
            Assert.Empty(MessageBoxes.Capture(() => ledger.AddNewLedgerAccount(name, type)));
            return ledger.GetLedgerAccountID(name);
        }

        internal static int Vendor(string name, string street = "1 Main St") =>
            new daVendor { VendorType = "Vendor", VendorName = name, TaxIdentificationNumber = "", Street = street, City = "Dover", State = "DE", Zip = "19901", MainPhone = "", SecondaryPhone = "", Fax = "" }.Save(0);

        // What a form sends for the boxes a test leaves alone: "" for each string property still null.
        internal static T Blank<T>(T item)
        {
            foreach (var p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetValue(item) == null)) p.SetValue(item, "");
            return item;
        }

        // The bill grid: a blank last row (no Amount) is what an unfinished entry line leaves.
        internal static DataTable BillLines(int account, int control, params decimal[] amounts)
        {
            DataTable lines = new DataTable();
            foreach (string c in new[] { "LedgerAccountID", "Amount", "ControlID", "Memo" }) lines.Columns.Add(c);
            foreach (decimal a in amounts) lines.Rows.Add(account, a, control, "line " + a);
            lines.Rows.Add(account, DBNull.Value, control, "");
            return lines;
        }

        internal static decimal[] Amounts(DataTable details) => details.Rows.Cast<DataRow>().Select(r => (decimal)r["Amount"]).ToArray();
    }
}

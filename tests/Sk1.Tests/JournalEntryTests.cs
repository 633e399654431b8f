/*
 * Tests journal entries through daEntry: saving new and existing entries with their lines, reading
 * them back, deleting them, stepping to the previous and next entries, and keeping old lines when
 * an edit fails. Grid and Lines build the DataTable a form passes in, and NewEntry saves an entry
 * and finds its ID. BankReconciliationTests and ChartOfAccountsTests build their postings with
 * these helpers too.
 */
using System;
using System.Data;
using System.Linq;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class JournalEntryTests
    {
        // A grid as a form hands it over: the named columns, then the cells row by row.
        internal static DataTable Grid(string columns, params object[] cells)
        {
            // Columns are added without a type, so they hold strings and Rows.Add converts each
            // cell. Cells are cut into rows of Columns.Count, so their number must be a multiple
            // of it or ArraySegment throws; no cells give an empty grid.
            DataTable grid = new DataTable();
            foreach (string name in columns.Split(',')) grid.Columns.Add(name);
            for (int i = 0; i < cells.Length; i += grid.Columns.Count)
                grid.Rows.Add(new ArraySegment<object>(cells, i, grid.Columns.Count).ToArray());
            return grid;
        }

        // The journal entry grid: Account, Amount, Memo, Control.
        internal static DataTable Lines(params object[] cells) => Grid("Account,Amount,Memo,Control", cells);

        /// <summary>
        /// The ID is the largest EntryID with that description, so a description shared with older
        /// entries still returns the newest one.
        /// </summary>
        internal static int NewEntry(DateTime date, string description, DataTable lines)
        {
            Assert.Empty(MessageBoxes.Capture(() => new daEntry().SaveEntry(0, date, description, lines)));
            return Convert.ToInt32(Db.Scalar("SELECT MAX(EntryID) FROM JournalEntryHeader WHERE EntryDescription = @p0", description));
        }

        [Fact]
        public void AJournalEntryIsSavedWithItsLinesAndReadBack()
        {
            string description = "JE " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The first line's Control 7 comes back as ControlID; the third line has a blank
            // amount and is not stored, leaving two rows.
            int id = NewEntry(new DateTime(2031, 3, 4), description, Lines(901, "125.50", "rent", 7, 902, "-125.50", "", "", 903, "", "blank line", ""));

            daEntry entry = new daEntry();
            Assert.Empty(MessageBoxes.Capture(() => entry.GetEntry(id)));
            Assert.Equal(new DateTime(2031, 3, 4), entry.EntryDate);
            Assert.Equal(description, entry.EntryDescription);
            Assert.Equal(2, entry.EntryDetails.Rows.Count);
            Assert.Equal(125.50m, entry.EntryDetails.Select("LedgerAccountID = 901")[0]["Amount"]);
            Assert.Equal(7, entry.EntryDetails.Select("LedgerAccountID = 901")[0]["ControlID"]);
            Assert.Equal(-125.50m, entry.EntryDetails.Select("LedgerAccountID = 902")[0]["Amount"]);
        }

        [Fact]
        public void SavingAnExistingEntryReplacesItsLinesAndDeleteRemovesBoth()
        {
            string description = "JE " + Guid.NewGuid().ToString("N").Substring(0, 8);
            int id = NewEntry(new DateTime(2031, 3, 5), description, Lines(901, "10", "", "", 902, "-10", "", ""));
            daEntry entry = new daEntry();
            // Saving with the existing ID replaces the date, the description and all lines, so
            // only 904 and 905 are read back.
            Assert.Empty(MessageBoxes.Capture(() => entry.SaveEntry(id, new DateTime(2031, 3, 6), description + " b", Lines(904, "40", "x", 3, 905, "-40", "", ""))));
            Assert.Empty(MessageBoxes.Capture(() => entry.GetEntry(id)));
            Assert.Equal(new DateTime(2031, 3, 6), entry.EntryDate);
            Assert.Equal(description + " b", entry.EntryDescription);
            Assert.Equal(new[] { 904, 905 }, new[] { (int)entry.EntryDetails.Rows[0]["LedgerAccountID"], (int)entry.EntryDetails.Rows[1]["LedgerAccountID"] });

            Assert.Empty(MessageBoxes.Capture(() => entry.DeleteEntry(id)));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM JournalEntryDetails WHERE EntryID = @p0", id)));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM JournalEntryHeader WHERE EntryID = @p0", id)));
        }

        [Fact]
        public void PreviousAndNextEntriesFollowDateThenID()
        {
            DateTime day = new DateTime(2095, 1, 1).AddDays(new Random().Next(3000));
            // Clears every entry from the day before the random day onward, so only the entries
            // made here fall in range.
            Db.Execute("DELETE FROM JournalEntryHeader WHERE EntryDate >= @p0", day.AddDays(-1));
            int a = NewEntry(day, "nav a", Lines());
            int b = NewEntry(day, "nav b", Lines());
            int c = NewEntry(day.AddDays(1), "nav c", Lines());
            daEntry entry = new daEntry();
            Assert.Equal(a, entry.GetPreviousEntryID(b, day));
            // With 0 as the current ID, the previous entry is the latest one, c, on the following
            // day.
            Assert.Equal(c, entry.GetPreviousEntryID(0, day));
            Assert.Equal(b, entry.GetNextEntryID(a, day));
            Assert.Equal(0, entry.GetNextEntryID(c, day.AddDays(1)));
            int earlier = NewEntry(day.AddDays(-1), "nav earlier", Lines());
            // earlier has the highest ID but the earliest date, and its next entry is a, so order
            // is by date first, then by ID.
            Assert.Equal(a, entry.GetNextEntryID(earlier, day.AddDays(-1)));
        }

        [Fact]
        public void AnEditWithALineTheDatabaseRefusesKeepsTheOldLines()
        {
            string description = Make.Unique("JE");
            int id = NewEntry(new DateTime(2031, 3, 7), description, Lines(901, "10", "", "", 902, "-10", "", ""));
            // A 300-character memo makes the save fail with a message, and the stored lines stay
            // at 10 and -10.
            Assert.NotEmpty(MessageBoxes.Capture(() => new daEntry().SaveEntry(id, new DateTime(2031, 3, 7), description, Lines(901, "20", new string('m', 300), "", 902, "-20", "", ""))));
            Assert.Equal(new[] { 10m, -10m }, Db.Table("SELECT Amount FROM JournalEntryDetails WHERE EntryID = @p0 ORDER BY Amount DESC", id).Rows.Cast<DataRow>().Select(r => (decimal)r["Amount"]).ToArray());
        }
    }
}

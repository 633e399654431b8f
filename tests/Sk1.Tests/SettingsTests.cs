/*
 * Round-trips dealer, program and progress-bar settings through the daDealerInfo, daProgramInfo
 * and daProgressBarSettings accessors and the GlobalProcedures helpers. Rows are seeded with
 * direct SQL through Db before the calls. Each call runs inside MessageBoxes.Capture, so an empty
 * capture shows that no error box appeared. The tests also cover the defaults read from NULL
 * columns, per-column ProgramInfo reads and writes, and how FillInFilter and MakeIntoValidText
 * rework text.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DealerInfoAndProgramOptionsAreSavedAndReadBack()
        {
            // Varies the user ID with the tick count; for example, a tick count of 5,000,123 gives
            // 7000 + 123 = 7123.
            int userID = 7000 + Environment.TickCount % 1000;
            // Seeds the Users row whose LastVehicleID the test reads back once daPrivileges.UserID
            // points at it.
            Db.Execute("INSERT INTO Users (UserID, LastVehicleID) VALUES (@p0, 0)", userID);
            // Sets the vAuto code and database version by hand, because no setter is called for
            // them; the getters below read these columns back.
            Db.Execute("UPDATE DealerInfo SET VAutoDealerCode = 'VA-77'");
            Db.Execute("UPDATE ProgramInfo SET DatabaseVersion = '5.2'");
            string description = "Settings " + Guid.NewGuid();
            Db.Execute("INSERT INTO ProgressBarSettings (Description, LoadingTime) VALUES (@p0, 3)", description);
            daProgramInfo programInfo = new daProgramInfo();

            var shown = MessageBoxes.Capture(() =>
            {
                daDealerInfo.SaveDealerInfo("Bob's Autos", "1 Main St", "Austin", "TX", "78701");
                // Must be assigned before SetLastVehicleID, which stores the value against the
                // current user.
                daPrivileges.UserID = userID;
                daDealerInfo.SetLastVehicleID(42);
                programInfo.SetGoTo(true);
                programInfo.SetInventoryRecapPrintOrientation("Portrait");
                programInfo.SetIncludeSourceInSalesReport(true);
                programInfo.SetPrintTitleInRetailInventory(true);
                daProgressBarSettings.SaveLoadingTime(description, 9);
            });

            Assert.Empty(shown);
            // The raw column does not hold the name as typed, yet GetDealerName returns it
            // unchanged, so the stored form is turned back into the original on read.
            Assert.NotEqual("Bob's Autos", Db.Scalar("SELECT Name FROM DealerInfo"));
            Assert.Equal("Bob's Autos", daDealerInfo.GetDealerName());
            Assert.Equal("1 Main St", daDealerInfo.GetDealerStreet());
            // City, state and zip come back as one string, in the form "City, ST Zip".
            Assert.Equal("Austin, TX 78701", daDealerInfo.GetDealerCityStateZip());
            Assert.Equal("VA-77", daDealerInfo.GetVAutoDealerCode());
            Assert.Equal(42, daDealerInfo.GetLastVehicleID());
            Assert.True(programInfo.GetGoTo());
            Assert.Equal("Portrait", programInfo.GetInventoryRecapPrintOrientation());
            Assert.True(programInfo.IncludeSourceInSalesReport());
            Assert.True(programInfo.PrintTitleInRetailInventory());
            Assert.Equal("5.2", programInfo.GetProgramVersion());
            // GetInstanceName yields this computer's name, which ties ProgramInfo settings to the
            // machine.
            Assert.Equal(Environment.MachineName, programInfo.GetInstanceName());
            // The saved 9 replaces the 3 the row was inserted with.
            Assert.Equal(9, daProgressBarSettings.GetLoadingTime(description));
        }

        [Fact]
        public void UnsetOptionsFallBackToTheirDefaults()
        {
            daProgramInfo programInfo = new daProgramInfo();
            // With these columns NULL, the getters below must fall back to "Landscape" and
            // "C:\\Sk1".
            Db.Execute("UPDATE ProgramInfo SET InventoryRecapPrintOrientation = NULL, ScheduledBackupLocation = NULL");
            // A user ID of -1 matches no Users row, so GetLastVehicleID gives 0.
            daPrivileges.UserID = -1;
            var shown = MessageBoxes.Capture(() =>
            {
                Assert.Equal("Landscape", programInfo.GetInventoryRecapPrintOrientation());
                Assert.Equal("C:\\Sk1", programInfo.GetBackupLocation());
                Assert.Equal(0, daDealerInfo.GetLastVehicleID());
                // Saving a loading time for a description that has no row raises no message.
                daProgressBarSettings.SaveLoadingTime("No such bar " + Guid.NewGuid(), 5);
            });
            Assert.Empty(shown);
        }

        [Fact]
        public void ProgramInfoFieldsAreKeptPerComputer()
        {
            daProgramInfo programInfo = new daProgramInfo();
            var shown = MessageBoxes.Capture(() =>
            {
                // The third argument, 2, is stored as SKPrinterTopAdjust; the lookup further down
                // finds the "Epson" row by that value.
                programInfo.SaveFormsPrinterSettings("Epson", "LQ-590", 2, 3, 0.0105m, 0.0106m);
                GlobalProcedures.SaveProgramInfoField("SKPrinterModel", "LQ-2090");
                Assert.Equal("LQ-2090", GlobalProcedures.GetProgramInfoField("SKPrinterModel"));
                Assert.Equal("Epson", GlobalProcedures.LookupFieldInTable("SKPrinter", "SkPrinters", "SKPrinterTopAdjust = 2"));
                // A condition that matches no row gives an empty string, not null.
                Assert.Equal("", GlobalProcedures.LookupFieldInTable("SKPrinter", "SkPrinters", "1 = 0"));
                // The COUNT comes back boxed as an int, so it equals the literal 1.
                Assert.Equal(1, GlobalProcedures.GetDataTable("SELECT COUNT(*) AS N FROM States WHERE Abbreviation = 'TX'").Rows[0]["N"]);
            });
            Assert.Empty(shown);
            // Reading a column that does not exist shows one box of the form "Read error: <column>
            // Contact tech support." and nothing more.
            Assert.Equal("Read error: NoSuchColumn Contact tech support.", Assert.Single(MessageBoxes.Capture(() => GlobalProcedures.GetProgramInfoField("NoSuchColumn"))));
        }

        [Fact]
        public void FillInFilterListsEachValueOnceAfterABlank()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Make", typeof(string));
            // The source holds a duplicate "Ford", a name with an apostrophe and a blank, which
            // covers each case the filter must handle.
            foreach (string make in new[] { "Ford", "O'Neil", "Ford", "" }) table.Rows.Add(make);
            Form form = new Form { Name = "uxFilterForm" };
            ComboBox combo = new ComboBox { Name = "uxMake" };
            form.Controls.Add(combo);
            // The form is shown so it counts as open; after it is closed, IfOpenReturnForm returns
            // null.
            form.Show();
            try
            {
                // The combo is found by its name among form.Controls, and its DataSource becomes
                // the built table.
                GlobalProcedures.FillInFilter("uxMake", "Make", typeof(string), table.DefaultView, form.Controls);
                DataTable filled = (DataTable)combo.DataSource;
                // The filled list starts with a DBNull row, lists "Ford" once, drops the
                // apostrophe from "O'Neil" and leaves out the blank, giving three rows in all.
                Assert.Equal(new object[] { DBNull.Value, "Ford", "ONeil" }, new object[] { filled.Rows[0][0], filled.Rows[1][0], filled.Rows[2][0] });
                Assert.Equal(3, filled.Rows.Count);
                Assert.Same(form, GlobalProcedures.IfOpenReturnForm("uxFilterForm"));
            }
            finally
            {
                form.Close();
            }
            Assert.Null(GlobalProcedures.IfOpenReturnForm("uxFilterForm"));
            // Unlike the filter, which removes the apostrophe, MakeIntoValidText swaps it for a
            // backtick.
            Assert.Equal("Bob`s", GlobalProcedures.MakeIntoValidText("Bob's"));
        }
    }
}

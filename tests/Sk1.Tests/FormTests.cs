/*
 * Checks the form designer's data layer and two program-info features. A form header and its
 * fields are created, changed, listed and deleted. Printer settings are stored per computer and
 * fall back to built-in defaults. Image files in the server's images folder are synced into a
 * bitmap list. Every program call runs inside MessageBoxes.Capture, and an empty capture means the
 * call raised no message.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Left 5, width 80, bold 10-point Courier New and left alignment are fixed, so callers
        /// vary only the name, the formula and the top.
        /// </summary>
        internal static daFormField Field(string name, string formula, int top)
        {
            return new daFormField { FieldNameOf = name, FieldFormula = formula, FieldTop = top, FieldLeft = 5, FieldWidth = 80, FontName = "Courier New", FontSize = 10, FontBold = true, FieldTextAlign = "Left", FieldFormat = "" };
        }

        [Fact]
        public void AFormIsDesignedWithFieldsAndDeleted()
        {
            // The name has to be unique because GetFormID looks the form up by it and GoodFormName
            // is expected to reject it once it is saved.
            string name = "Bill of Sale " + Guid.NewGuid().ToString("N").Substring(0, 8);
            daForm form = new daForm();
            int formID = 0;
            ArrayList fields = null;
            var shown = MessageBoxes.Capture(() =>
            {
                form.SaveNew(name, "bos.bmp");
                formID = form.GetFormID(name);
                // Loading the header first means Save(formID) writes back the stored values
                // together with the new question and font size.
                form.GetFormInfo(formID);
                form.FormQuestion1 = "Trade-in?";
                form.NewFieldFontSize = 12;
                form.Save(formID);
                // These read back as AdjustLeft 2 and AdjustRight -1, both as decimals.
                form.UpdateFormSlant(formID, 2, -1);
                Field("Buyer", "Customers.Name", 100).Save(formID, "Buyer");
                Field("Price", "Deals.Price", 200).Save(formID, "Price");
                Field("Blank", "", 300).Save(formID, "Blank");
                daFormField changed = Field("Price", "Deals.CashPrice", 210);
                // Saving under an existing field name updates that field, so a single Price
                // remains, with the new formula and top 210.
                changed.Save(formID, "Price");
                // The names go in as a quoted SQL list. Afterwards Price is the only field left,
                // so neither Buyer nor the empty-formula Blank survives.
                new daFormField().DeleteUnusedFieldList(formID, "'Buyer'");
                fields = new daFormField().GetFieldArray(formID);
            });

            Assert.Empty(shown);
            daForm read = new daForm();
            read.GetFormInfo(formID);
            Assert.Equal(new object[] { name, "bos.bmp", "Trade-in?", 12, 2m, -1m }, new object[] { read.FormName, read.FormImage, read.FormQuestion1, read.NewFieldFontSize, read.AdjustLeft, read.AdjustRight });
            Assert.Equal(name, read.GetFormName(formID));
            daFormField price = Assert.Single(fields.Cast<daFormField>());
            Assert.Equal(new object[] { "Price", "Deals.CashPrice", 210, true }, new object[] { price.FieldNameOf, price.FieldFormula, price.FieldTop, price.FontBold });
            Assert.Contains(read.GetFormsList().Rows.Cast<DataRow>(), r => (string)r["FormName"] == name);
            // Each list entry is the ID padded to 6 characters, then a ' | ' separator, then the
            // name cut to 10 characters.
            Assert.Contains(formID.ToString().PadRight(6) + " | " + UtilityCode.Left(name, 10), read.GetFixedLengthList(6, 10).Cast<string>());
            Assert.Contains(read.GetValueAndText().Cast<UtilityCode.DecimalValueAndText>(), v => v.Value == formID && v.Text == name);
            Assert.False(read.GoodFormName(name));
            // GoodFormID and GoodFormName are false while the ID or name is in use. After
            // DeleteForm the ID counts as good again and the form's fields are gone.
            Assert.False(read.GoodFormID(formID.ToString()));

            Assert.Empty(MessageBoxes.Capture(() => read.DeleteForm(formID)));
            Assert.True(read.GoodFormID(formID.ToString()));
            Assert.Empty(new daFormField().GetFieldArray(formID));
        }

        [Fact]
        public void SaveInsertsANewHeaderAndCutsALongFormula()
        {
            daForm form = Make.Blank(new daForm { FormName = "Insert " + Guid.NewGuid(), FormImage = "a.bmp", NewFieldFontName = "Arial", RecordCreatedOn = DateTime.Today });
            int formID = 0;
            daFormField field = new daFormField();
            var shown = MessageBoxes.Capture(() =>
            {
                // Save(0) inserts a new header and returns its ID.
                formID = form.Save(0);
                // A field save returns 1, and the 300-character formula reads back cut to 255
                // characters.
                Assert.Equal(1m, Field("Long", new string('x', 300), 1).Save(formID, "Long"));
                field.GetFormFieldInfo(formID, "Long");
            });
            Assert.Empty(shown);
            Assert.Equal(form.FormName, form.GetFormName(formID));
            Assert.Equal(255, field.FieldFormula.Length);
        }

        [Fact]
        public void ANewFieldWithoutFontAlignOrFormatIsInserted()
        {
            int formID = 0;
            // Font, alignment and format are left unset to show that the insert works without
            // them.
            daFormField field = new daFormField { FieldNameOf = "Plain", FieldFormula = "Deals.Price" };
            var shown = MessageBoxes.Capture(() =>
            {
                formID = Make.Blank(new daForm { FormName = Make.Unique("Plain"), RecordCreatedOn = DateTime.Today }).Save(0);
                Assert.Equal(1m, field.Save(formID, "Plain"));
            });
            Assert.Empty(shown);
            Assert.Equal("Deals.Price", Assert.Single(new daFormField().GetFieldArray(formID).Cast<daFormField>()).FieldFormula);
        }

        [Fact]
        public void PrinterSettingsAreKeptPerComputerWithDefaultsWithoutARow()
        {
            daProgramInfo programInfo = new daProgramInfo();
            // Removing this computer's row makes the first read fall back to defaults: no printer,
            // top adjust 0, and stretch factors .0104 and .01045.
            Db.Execute("DELETE FROM SkPrinters WHERE ComputerName = @p0", Environment.MachineName);
            var shown = MessageBoxes.Capture(() =>
            {
                programInfo.GetFormsPrinterSettings();
                Assert.Equal(new object[] { null, 0, .0104m, .01045m }, new object[] { programInfo.SKPrinter, programInfo.SKPrinterTopAdjust, programInfo.SKPrinterStretchFactorHorizontal, programInfo.SKPrinterStretchFactorVertical });
                programInfo.SaveFormsPrinterSettings("Okidata", "ML320", 1, 2, .0101m, .0102m);
                // A second save for the same computer overwrites the first, so the read that
                // follows returns the ML321 values.
                programInfo.SaveFormsPrinterSettings("Okidata", "ML321", 3, 4, .0103m, .0104m);
                programInfo.GetFormsPrinterSettings();
            });
            Assert.Empty(shown);
            Assert.Equal(new object[] { "Okidata", "ML321", 3, 4, .0103m, .0104m }, new object[] { programInfo.SKPrinter, programInfo.SKPrinterModel, programInfo.SKPrinterTopAdjust, programInfo.SKPrinterLeftAdjust, programInfo.SKPrinterStretchFactorHorizontal, programInfo.SKPrinterStretchFactorVertical });
        }

        [Fact]
        public void SyncBitmapsListsTheImagesFolder()
        {
            daProgramInfo programInfo = new daProgramInfo();
            string folder = Path.Combine(Path.GetTempPath(), "sk1img" + Guid.NewGuid().ToString("N"));
            string oldDirectory = Directory.GetCurrentDirectory();
            // A temporary images folder holds one .bmp and one .jpg file. It is moved to the path
            // the program reports, then moved back afterwards.
            Directory.CreateDirectory(Path.Combine(folder, "images"));
            File.WriteAllText(Path.Combine(folder, "images", "b.bmp"), "");
            File.WriteAllText(Path.Combine(folder, "images", "a.jpg"), "");
            DataTable bitmaps = null;
            string imagesPath = "";
            var shown = MessageBoxes.Capture(() =>
            {
                Directory.SetCurrentDirectory(folder);
                try
                {
                    // The server is this machine, so the folder is C:\Sk1\Images\, which Mono finds under the current directory.
                    imagesPath = programInfo.GetImageFilesPath();
                    Directory.Move(Path.Combine(folder, "images"), imagesPath);
                    programInfo.SyncBitmaps();
                    bitmaps = programInfo.GetBitmaps();
                }
                finally
                {
                    // This runs even when a call fails. It moves the folder back and restores the
                    // current directory before the temporary tree is deleted, so later tests start
                    // from the old directory.
                    Directory.Move(imagesPath, Path.Combine(folder, "images"));
                    Directory.SetCurrentDirectory(oldDirectory);
                    Directory.Delete(folder, true);
                }
            });
            Assert.Empty(shown);
            // The expected order, a.jpg before b.bmp, is the reverse of the order in which the
            // files were written.
            Assert.Equal(new[] { "a.jpg", "b.bmp" }, bitmaps.Rows.Cast<DataRow>().Select(r => (string)r["FileName"]));
        }
    }
}

/*
 * Tests that a form and its fields, exported to a text file with ExportImport, are imported back
 * as they were. The export runs before the form is deleted or changed, so the import must restore
 * the stored form. ImportTextFile is given a Form holding a TextBox named "uxMessage". Each test
 * writes to its own temporary file and deletes it after the calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataAccess;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class ExportImportTests
    {
        [Fact]
        public void AnExportedFormIsImportedIntoAnEmptyDatabaseUnchanged()
        {
            string name = "Export " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.GetTempFileName();
            daForm form = new daForm();
            int formID = 0, exported = 0, imported = 0;
            Form processing = new Form();
            // The processing form needs a TextBox named "uxMessage" before it is passed to
            // ImportTextFile.
            processing.Controls.Add(new TextBox { Name = "uxMessage" });
            var shown = MessageBoxes.Capture(() =>
            {
                form.SaveNew(name, "exp.bmp");
                formID = form.GetFormID(name);
                // The slant values 3 and 1 must come back as AdjustLeft 3 and AdjustRight 1 after
                // import.
                form.UpdateFormSlant(formID, 3, 1);
                FormTests.Field("Buyer", "Customers.Name", 100).Save(formID, "Buyer");
                FormTests.Field("Price", "Deals.Price", 200).Save(formID, "Price");
                // The export covers the form record and its two fields, which is why both counts
                // below are 3.
                exported = new ExportImport().ExportSelectedData(file, false, "Record", "Forms", formID.ToString(), "", "");
                // The form is deleted before import, so the read-back can only pass if the import
                // recreates it with the same ID.
                form.DeleteForm(formID);
                imported = new ExportImport().ImportTextFile(file, processing);
            });
            // The form and the file are cleaned up outside Capture, once the calls inside it have
            // finished.
            processing.Close();
            File.Delete(file);

            Assert.Empty(shown);
            Assert.Equal(3, exported);
            Assert.Equal(3, imported);
            daForm read = new daForm();
            read.GetFormInfo(formID);
            Assert.Equal(new object[] { name, "exp.bmp", 3m, 1m, "Courier New", 10, 400 }, new object[] { read.FormName, read.FormImage, read.AdjustLeft, read.AdjustRight, read.NewFieldFontName, read.NewFieldFontSize, read.NewFieldFontWeight });
            var fields = new daFormField().GetFieldArray(formID).Cast<daFormField>().OrderBy(f => f.FieldNameOf).ToList();
            Assert.Equal(new[] { "Buyer|Customers.Name|100|5|80|Courier New|10|True|Left", "Price|Deals.Price|200|5|80|Courier New|10|True|Left" },
                fields.Select(f => string.Join("|", f.FieldNameOf, f.FieldFormula, f.FieldTop, f.FieldLeft, f.FieldWidth, f.FontName, f.FontSize, f.FontBold, f.FieldTextAlign)));
        }

        [Fact]
        public void ImportUpdatesAnExistingFormAndStopsAtAnEmptyKey()
        {
            string name = "Reimport " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.GetTempFileName();
            daForm form = new daForm();
            int formID = 0, imported = 0;
            Form processing = new Form();
            processing.Controls.Add(new TextBox { Name = "uxMessage" });
            var shown = MessageBoxes.Capture(() =>
            {
                form.SaveNew(name, "old.bmp");
                formID = form.GetFormID(name);
                FormTests.Field("Buyer", "Customers.Name", 100).Save(formID, "Buyer");
                new ExportImport().ExportSelectedData(file, false, "Record", "Forms", formID.ToString(), "", "");
                // Two records are appended after the export. The first has an empty key, and the
                // import must stop there, so the second, carrying the real form ID and the name
                // "Not read", is never applied.
                File.AppendAllText(file, "FFH|1||Lost|\r\nFFH|1|" + formID + "|Not read|\r\n");
                // The extra field and the rename both come after the export, so the import must
                // undo them.
                FormTests.Field("Extra", "Deals.Price", 1).Save(formID, "Extra");
                form.GetFormInfo(formID);
                form.FormName = name + " renamed";
                form.Save(formID);
                imported = new ExportImport().ImportTextFile(file, processing);
            });
            processing.Close();
            File.Delete(file);

            Assert.Empty(shown);
            // Only the three exported records count. The appended records add nothing to the
            // total.
            Assert.Equal(3, imported);
            Assert.Equal(name, form.GetFormName(formID));
            // After import the form's name is the one it was exported with, and Buyer is its only
            // field.
            Assert.Equal("Buyer", Assert.Single(new daFormField().GetFieldArray(formID).Cast<daFormField>()).FieldNameOf);
        }
    }
}

/*
 * Moves records between the SQL Server database and a pipe-separated text file, one record per
 * line. Export writes a BEG| line, then an FFH header line for each form followed by that form's
 * FFD detail lines, and then END|. Each data line starts with a record code and a table version.
 * Import reads such a file line by line, maps each code to a table and passes the rest of the line
 * to ImportRecord, which walks its fields with GetNextField and either inserts a new row or
 * updates the matching one. The parsing cursor, the current DataTable and the current row live in
 * instance fields shared by these helpers, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using System.Management;

namespace Pelbeza
{
    public class ExportImport
    {
        /// <summary>
        /// Field separator of the text format; the parsing and export code spell the same character
        /// as a literal, so changing it here alone changes neither.
        /// </summary>
        public const string FieldSeparator = "|";
        public const string DownloadFormsURL = "http://www.formsdownload.example/forms1";

        /// <summary>
        /// Index of the separator that ended the last field read from TextLine; -1 before the first
        /// field.
        /// </summary>
        private int Place;
        /// <summary>
        /// Start index of the field most recently read.
        /// </summary>
        private int OldPlace;
        /// <summary>
        /// Row filled by the current ImportRecord call: either a new row or the existing one loaded
        /// into dt.
        /// </summary>
        private DataRow row;
        /// <summary>
        /// Table loaded by ImportRecord's SELECT; its schema (types, MaxLength, AutoIncrement,
        /// column order) drives truncation and the INSERT built by CreateInsertSQL.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Output of GetNextField; empty means the field was empty or past the end of the line.
        /// </summary>
        private string NextField = "";
        /// <summary>
        /// Remainder of the import line after the record code and version, walked field by field by
        /// GetNextField.
        /// </summary>
        private string TextLine = "";
        /// <summary>
        /// Fallback GetNextField uses for an empty field; ImportRecord clears it before reading key
        /// fields, so an empty key comes back as empty.
        /// </summary>
        private string TheDV = "";

        public static string GetExportImportDirectory()
        {
            // Fixed path; nothing here checks that it exists.
            return "C:\\Sk1\\ExportImport";
        }

        /// <summary>
        /// Returns the count of lines whose code maps to a table, counted before that line is
        /// imported, so a line that aborts is included. ProcessingForm must have a direct child
        /// control named uxMessage; it is shown and pumped with DoEvents after each line so
        /// progress stays visible.
        /// </summary>
        public int ImportTextFile(string ThisFileName, Form ProcessingForm)
        {
            int recordsImported = 0;
            int lineNumber = 0;
            StreamReader reader = new StreamReader(ThisFileName);
            ProcessingForm.Show();
            Application.DoEvents();
            // Peek returns -1 at end of file.
            while (reader.Peek() >= 0)
            {
                // Trim also strips trailing spaces from the last field.
                string line = reader.ReadLine().Trim();
                lineNumber++;
                int firstSeparator = line.IndexOf("|");
                int secondSeparator = line.IndexOf("|", firstSeparator + 1);
                string tableVersion;
                // For "BEG|" or "END|" there is no second separator, so the version is empty,
                // restOfLine is the whole line, the code matches no case below, and the line is
                // skipped.
                if (secondSeparator > firstSeparator)
                {
                    // Assumes a three-character code followed by the first separator, so the
                    // version starts at index 4. For "FFH|1|12|Invoice|": firstSeparator 3,
                    // secondSeparator 5, version "1", restOfLine "12|Invoice|", code "FFH".
                    tableVersion = line.Substring(4, secondSeparator - (firstSeparator + 1));
                }
                else
                {
                    tableVersion = "";
                }
                string restOfLine = line.Substring(secondSeparator + 1);
                // Codes are case-sensitive three-character prefixes.
                string recordType = line.Substring(0, 3);

                // Caption is display text only; the import table comes from the second switch,
                // whose names differ from these for a few codes.
                string caption = "";
                switch (recordType)
                {
                    case "AIA": caption = "AutoInsuranceAgents"; break;
                    case "BDD": caption = "BankDebitDetails"; break;
                    case "BDH": caption = "BankDebitHeader"; break;
                    case "Ban": caption = "Banks"; break;
                    case "BiD": caption = "BillDetails"; break;
                    case "BiH": caption = "BillHeader"; break;
                    case "COA": caption = "ChartOfAccounts"; break;
                    case "ChD": caption = "CheckDetails"; break;
                    case "ChH": caption = "CheckHeader"; break;
                    case "Cou": caption = "Counties"; break;
                    case "Cus": caption = "Customers"; break;
                    case "Def": caption = "DealDefaults"; break;
                    case "DIn": caption = "DealerInfo"; break;
                    case "Dea": caption = "Deals"; break;
                    case "DeD": caption = "DepositDetails"; break;
                    case "DeH": caption = "DepositHeader"; break;
                    case "Emp": caption = "Employees"; break;
                    case "FeD": caption = "FeeDefaults"; break;
                    case "FFD": caption = "FormFilesDetail"; break;
                    case "FFH": caption = "FormFilesHeader"; break;
                    case "FFR": caption = "FormFilesRecordSourceFields"; break;
                    case "IFa": caption = "InsuranceFactors"; break;
                    case "IRO": caption = "InternalROs"; break;
                    case "JED": caption = "JournalEntryDetail"; break;
                    case "JEH": caption = "JournalEntryHeader"; break;
                    case "PPY": caption = "PaymentsPerYear"; break;
                    case "STF": caption = "SalesTaxFormulas"; break;
                    case "SKM": caption = "SkPrinterModels"; break;
                    case "Slu": caption = "SlushFund"; break;
                    case "Sta": caption = "States"; break;
                    case "Veh": caption = "Vehicles"; break;
                    case "VSD": caption = "VehicleSalesDetail"; break;
                    case "VSH": caption = "VehicleSalesHeader"; break;
                    case "VSM": caption = "VehicleSalesMapping"; break;
                    case "Ven": caption = "Vendors"; break;
                    case "YEB": caption = "YearEndBalances"; break;
                    case "YMM": caption = "YearMakeModels"; break;
                }

                ProcessingForm.Controls["uxMessage"].Text = "Import Line: " + lineNumber + "    " + caption + "\r\n" + restOfLine;
                Application.DoEvents();

                // Stays null for codes not listed, which skips the line without counting it.
                string importTable = null;
                switch (recordType)
                {
                    case "AIA": importTable = "AutoInsuranceAgents"; break;
                    case "BDD": importTable = "BankDebitDetails"; break;
                    case "BDH": importTable = "BankDebitHeader"; break;
                    case "Ban": importTable = "Banks"; break;
                    case "BiD": importTable = "BillDetails"; break;
                    case "BiH": importTable = "BillHeader"; break;
                    case "COA": importTable = "ChartOfAccounts"; break;
                    case "ChD": importTable = "CheckDetails"; break;
                    case "ChH": importTable = "CheckHeader"; break;
                    case "Cou": importTable = "Counties"; break;
                    case "Cus": importTable = "Customers"; break;
                    case "Def": importTable = "DealDefaults"; break;
                    case "DIn": importTable = "DealerInfo"; break;
                    case "Dea": importTable = "Deals"; break;
                    case "DeD": importTable = "DepositDetails"; break;
                    case "DeH": importTable = "DepositHeader"; break;
                    case "Emp": importTable = "Employees"; break;
                    case "FeD": importTable = "FeeDefaults"; break;
                    case "FFD": importTable = "FormFilesDetail"; break;
                    case "FFH": importTable = "FormFilesHeader"; break;
                    case "FFR": importTable = "FormFilesRecordSourceFields"; break;
                    case "IFa": importTable = "InsuranceFactors"; break;
                    case "IRO": importTable = "InternalROs"; break;
                    case "JED": importTable = "JournalEntryDetails"; break;
                    case "JEH": importTable = "JournalEntryHeader"; break;
                    case "PPY": importTable = "PaymentsPerYear"; break;
                    case "STF": importTable = "SalesTaxFormulas"; break;
                    case "SKM": importTable = "SkPrinterModels"; break;
                    case "Slu": importTable = "SlushFund"; break;
                    case "Sta": importTable = "States"; break;
                    case "Veh": importTable = "Vehicles"; break;
                    case "VSD": importTable = "VehicleSaleDetails"; break;
                    case "VSH": importTable = "VehicleSaleHeader"; break;
                    case "VSM": importTable = "VehicleSalesMapping"; break;
                    case "Ven": importTable = "Vendors"; break;
                    case "YEB": importTable = "YearEndBalances"; break;
                    case "YMM": importTable = "YearMakeModels"; break;
                }

                if (importTable != null)
                {
                    recordsImported++;
                    // Only "Abort" stops the loop, and all remaining lines are left unread; an
                    // empty key field in a form line produces it.
                    if (ImportRecord(importTable, tableVersion, restOfLine) == "Abort")
                    {
                        break;
                    }
                }
            }
            reader.Close();
            // Shows the same count the method returns.
            ProcessingForm.Controls["uxMessage"].Text = "Lines Processed = " + recordsImported;
            Application.DoEvents();
            return recordsImported;
        }

        /// <summary>
        /// Dispatches on table name. Only FormFilesHeader and FormFilesDetail have handlers; any
        /// other name shows a message and returns "", so the import continues. Returns "Abort" when
        /// a key field is empty, otherwise "", even when a database error was caught and shown.
        /// </summary>
        private string ImportRecord(string ThisTable, string VersionOfTable, string RestOfTextLine)
        {
            // Resets the cursor so the first GetNextField reads from index 0.
            TextLine = RestOfTextLine;
            Place = -1;
            bool isNewRecord;
            // A new connection is created for each record and opened inside each handler's try.
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            switch (ThisTable)
            {
                case "FormFilesHeader":
                    {
                        // Cleared so an empty FormID comes back as "" and aborts instead of taking
                        // a fallback.
                        TheDV = "";
                        GetNextField();
                        if (NextField == "")
                        {
                            return "Abort";
                        }
                        string formId = NextField;
                        try
                        {
                            connection.Open();
                            // The table name comes from the switch label, not from the file; only
                            // the key value is a parameter.
                            SqlCommand selectCommand = new SqlCommand("SELECT * FROM " + ThisTable + " WHERE FormID = @FormID", connection);
                            selectCommand.Parameters.AddWithValue("@FormID", formId);
                            SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                            dt = new DataTable();
                            // FillSchema loads column types, MaxLength and AutoIncrement, which
                            // GetNextFieldAndUpdateIfNeeded and CreateInsertSQL read from dt.
                            adapter.FillSchema(dt, SchemaType.Mapped);
                            adapter.Fill(dt);
                            // Zero rows means the form is new; otherwise the first matching row is
                            // overwritten.
                            if (dt.Rows.Count == 0)
                            {
                                isNewRecord = true;
                                row = dt.NewRow();
                            }
                            else
                            {
                                isNewRecord = false;
                                row = dt.Rows[0];
                            }
                            if (isNewRecord)
                            {
                                row["FormID"] = formId;
                            }
                            // These calls must stay in the order in which ExportTable writes FFH
                            // fields; each consumes the next field, and an empty one sets the
                            // column to DBNull.
                            GetNextFieldAndUpdateIfNeeded("FormName", "");
                            GetNextFieldAndUpdateIfNeeded("FormImage", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion1", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion2", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion3", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion4", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion5", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion6", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion7", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion8", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion9", "");
                            GetNextFieldAndUpdateIfNeeded("FormQuestion10", "");
                            GetNextFieldAndUpdateIfNeeded("AdjustLeft", "");
                            GetNextFieldAndUpdateIfNeeded("AdjustRight", "");
                            GetNextFieldAndUpdateIfNeeded("NewFieldFontName", "");
                            GetNextFieldAndUpdateIfNeeded("NewFieldFontSize", "");
                            GetNextFieldAndUpdateIfNeeded("NewFieldFontWeight", "");
                            if (isNewRecord)
                            {
                                dt.Rows.Add(row);
                                // The INSERT runs directly from the row's values through
                                // CreateInsertSQL and AddInsertParameters, which can switch on
                                // IDENTITY_INSERT so key values from the file are kept.
                                adapter.InsertCommand = new SqlCommand(CreateInsertSQL(ThisTable), connection);
                                AddInsertParameters(adapter.InsertCommand);
                                adapter.InsertCommand.ExecuteNonQuery();
                            }
                            else
                            {
                                // Constructing the builder attaches it to the adapter, which then
                                // generates the UPDATE for the changed row during Update.
                                new SqlCommandBuilder(adapter);
                                adapter.Update(dt);
                            }
                            adapter.Dispose();
                            // After a header is saved, all detail rows of that form are deleted,
                            // so the FFD lines that follow in the file rebuild its details. A
                            // form's FFH line must therefore come before its FFD lines, as export
                            // writes them. This step is skipped if anything above threw.
                            SqlCommand deleteCommand = new SqlCommand("DELETE FROM FormFilesDetail WHERE FormID = @FormID", connection);
                            deleteCommand.Parameters.AddWithValue("@FormID", formId);
                            deleteCommand.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // The error is shown and swallowed; the caller gets "" and moves on to
                            // the next line.
                            MessageBox.Show("Error:" + ex.Message + "\n\n" + ex.StackTrace);
                        }
                        connection.Close();
                        return "";
                    }
                case "FormFilesDetail":
                    {
                        TheDV = "";
                        GetNextField();
                        if (NextField == "")
                        {
                            return "Abort";
                        }
                        string formId = NextField;
                        // Both keys are read with no fallback; if either is empty, the import
                        // aborts.
                        TheDV = "";
                        GetNextField();
                        if (NextField == "")
                        {
                            return "Abort";
                        }
                        string fieldNameOf = NextField;
                        try
                        {
                            connection.Open();
                            // A detail row is keyed by FormID plus FieldNameOf.
                            SqlCommand selectCommand = new SqlCommand("SELECT * FROM " + ThisTable + " WHERE FormID = @FormID AND FieldNameOf=@FieldNameOf", connection);
                            selectCommand.Parameters.AddWithValue("@FormID", formId);
                            selectCommand.Parameters.AddWithValue("@FieldNameOf", fieldNameOf);
                            SqlDataAdapter adapter = new SqlDataAdapter(selectCommand);
                            dt = new DataTable();
                            adapter.FillSchema(dt, SchemaType.Mapped);
                            adapter.Fill(dt);
                            if (dt.Rows.Count == 0)
                            {
                                isNewRecord = true;
                                row = dt.NewRow();
                            }
                            else
                            {
                                isNewRecord = false;
                                row = dt.Rows[0];
                            }
                            if (isNewRecord)
                            {
                                row["FormID"] = formId;
                                row["FieldNameOf"] = fieldNameOf;
                            }
                            // Order must match the FFD fields ExportTable writes after the two
                            // keys; the trailing RecordCreatedOn field in exported lines is never
                            // read.
                            GetNextFieldAndUpdateIfNeeded("FieldTop", "");
                            GetNextFieldAndUpdateIfNeeded("FieldLeft", "");
                            GetNextFieldAndUpdateIfNeeded("FieldWidth", "");
                            GetNextFieldAndUpdateIfNeeded("FieldHeight", "");
                            GetNextFieldAndUpdateIfNeeded("FieldFontName", "");
                            GetNextFieldAndUpdateIfNeeded("FieldFontSize", "");
                            GetNextFieldAndUpdateIfNeeded("FieldFontBold", "");
                            GetNextFieldAndUpdateIfNeeded("FieldFormat", "");
                            GetNextFieldAndUpdateIfNeeded("FieldTextAlign", "");
                            // Formula text is stored as read, apart from truncation to the column
                            // length, skipping MakeIntoValidText.
                            GetNextFieldAndUpdateIfNeeded("FieldFormula", "ImportExactCharacters");
                            GetNextFieldAndUpdateIfNeeded("FieldID", "");
                            if (isNewRecord)
                            {
                                dt.Rows.Add(row);
                                adapter.InsertCommand = new SqlCommand(CreateInsertSQL(ThisTable), connection);
                                AddInsertParameters(adapter.InsertCommand);
                                adapter.InsertCommand.ExecuteNonQuery();
                            }
                            else
                            {
                                new SqlCommandBuilder(adapter);
                                adapter.Update(dt);
                            }
                            adapter.Dispose();
                            connection.Close();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error:" + ex.Message + "\n\n" + ex.StackTrace);
                        }
                        connection.Close();
                        return "";
                    }
                default:
                    // Every table name from ImportTextFile other than the two form tables lands
                    // here.
                    MessageBox.Show("Unknown Import Table: " + ThisTable);
                    return "";
            }
        }

        /// <summary>
        /// Reads the field after Place into NextField and moves Place to the separator that ends
        /// it, or to TextLine's length. With TextLine "12|Inv|": the first call gives OldPlace 0,
        /// Place 2, NextField "12"; the second gives OldPlace 3, Place 6, "Inv"; the third gives
        /// OldPlace 7 while Place becomes 7, so the field is empty.
        /// </summary>
        private void GetNextField()
        {
            OldPlace = Place + 1;
            // Once Place reaches the end it stays there, so further calls keep returning empty
            // fields.
            if (Place < TextLine.Length)
            {
                Place = TextLine.IndexOf("|", Place + 1);
                if (Place == -1)
                {
                    Place = TextLine.Length;
                }
            }
            // Two adjacent separators land here too: with "a||b", the second call has OldPlace 2
            // and Place 2.
            if (Place == 0 || Place <= OldPlace)
            {
                // With no fallback the field is empty; ImportRecord relies on this to detect
                // missing keys.
                if (TheDV == "")
                {
                    NextField = "";
                    return;
                }
                // Otherwise TheDV decides the value. A second character "=" leaves NextField from
                // the previous field unchanged, a quote at index 1 with a closing quote yields the
                // text from index 2 on, and anything else is used as it stands.
                if (TheDV.Substring(1, 1) == "=")
                {
                    return;
                }
                if (TheDV.Substring(1, 1) == "\"" && TheDV.EndsWith("\"") && TheDV.Length > 2)
                {
                    NextField = TheDV.Substring(2, TheDV.Length - 2);
                    return;
                }
                NextField = TheDV;
                return;
            }
            NextField = TextLine.Substring(OldPlace, Place - OldPlace);
        }

        /// <summary>
        /// Reads the next field into row[FieldName]. An empty field becomes DBNull, and string
        /// columns are cut to the schema's MaxLength. Other columns receive the raw text, which
        /// DataRow converts to the column type; text it cannot convert throws into ImportRecord's
        /// catch.
        /// </summary>
        private void GetNextFieldAndUpdateIfNeeded(string FieldName, string SpecialProcessing)
        {
            GetNextField();
            if (NextField == "")
            {
                row[FieldName] = DBNull.Value;
                return;
            }
            DataColumn column = dt.Columns[FieldName];
            if (column.DataType.Name == "String")
            {
                int length;
                // With MaxLength 30, a 45-character field stores its first 30 characters.
                if (NextField.Length > column.MaxLength)
                {
                    length = column.MaxLength;
                }
                else
                {
                    length = NextField.Length;
                }
                if (SpecialProcessing == "ImportExactCharacters")
                {
                    row[FieldName] = NextField.Substring(0, length);
                }
                else
                {
                    // Other string fields also pass through GlobalProcedures.MakeIntoValidText
                    // after truncation.
                    row[FieldName] = GlobalProcedures.MakeIntoValidText(NextField.Substring(0, length));
                }
            }
            else
            {
                row[FieldName] = NextField;
            }
        }

        private string CreateInsertSQL(string ThisTable)
        {
            string columnList = "";
            string valueList = "";
            string identityInsert = "";
            bool hasIdentity = false;
            int parameterIndex = 0;
            foreach (DataColumn column in dt.Columns)
            {
                // Checked before the TableVersion skip, so any auto-increment column switches on
                // IDENTITY_INSERT and the identity value read from the file is inserted as given.
                if (column.AutoIncrement)
                {
                    hasIdentity = true;
                }
                if (column.ColumnName == "TableVersion")
                {
                    continue;
                }
                if (columnList != "")
                {
                    columnList += ",";
                }
                columnList += column.ColumnName;
                if (valueList != "")
                {
                    valueList += ",";
                }
                valueList += "@p" + parameterIndex;
                parameterIndex++;
            }
            if (hasIdentity)
            {
                // Sent in the same batch as the INSERT on one command.
                identityInsert = "SET IDENTITY_INSERT " + ThisTable + " ON;";
            }
            return identityInsert + "INSERT INTO " + ThisTable + "(" + columnList + ") VALUES (" + valueList + ")";
        }

        private void AddInsertParameters(SqlCommand command)
        {
            int parameterIndex = 0;
            foreach (DataColumn column in dt.Columns)
            {
                if (column.ColumnName == "TableVersion")
                {
                    continue;
                }
                object value = row[column.ColumnName];
                if (value == null || value.ToString() == "")
                {
                    value = DBNull.Value;
                }
                command.Parameters.AddWithValue("@p" + parameterIndex, value);
                parameterIndex++;
            }
        }

        /// <summary>
        /// Writes the chosen data to ThisFileName between BEG| and END| lines and returns the count
        /// of data lines, not counting those markers. "All" exports every listed group, "Group"
        /// exports one group, and "Record" exports one group limited by RecordID; any other option
        /// writes only the markers. Append keeps an earlier export in the file.
        /// </summary>
        public int ExportSelectedData(string ThisFileName, bool Append, string ExportOption, string Group, string RecordID, string RecordID2, string RecordID3)
        {
            TextWriter textFile;
            int linesWritten = 0;
            if (Append)
            {
                StreamReader reader = new StreamReader(ThisFileName);
                string existingText = reader.ReadToEnd();
                reader.Close();
                // Removing the final END| lets new lines continue the same block. A file that does
                // not end in exactly END| plus CRLF keeps that text and gains a second END| line.
                string endMarker = "END|\r\n";
                if (existingText.EndsWith(endMarker))
                {
                    existingText = existingText.Remove(existingText.Length - endMarker.Length, endMarker.Length);
                }
                File.Delete(ThisFileName);
                textFile = File.CreateText(ThisFileName);
                textFile.Write(existingText);
            }
            else
            {
                textFile = File.CreateText(ThisFileName);
                // BEG| is written only for a new file; in append mode the earlier BEG| stays at
                // the top.
                textFile.WriteLine("BEG|");
            }
            switch (ExportOption)
            {
                // Each group name is passed to ExportTable, which writes lines only for Forms;
                // every other name shows a message and adds 0.
                case "All":
                    linesWritten += ExportTable(textFile, "AutoInsuranceAgents", "", "", "");
                    linesWritten += ExportTable(textFile, "BankDebit", "", "", "");
                    linesWritten += ExportTable(textFile, "Banks", "", "", "");
                    linesWritten += ExportTable(textFile, "Bills", "", "", "");
                    linesWritten += ExportTable(textFile, "ChartOfAccounts", "", "", "");
                    linesWritten += ExportTable(textFile, "Checks", "", "", "");
                    linesWritten += ExportTable(textFile, "Counties", "", "", "");
                    linesWritten += ExportTable(textFile, "Customers", "", "", "");
                    linesWritten += ExportTable(textFile, "DealDefaults", "", "", "");
                    linesWritten += ExportTable(textFile, "DealerInfo", "", "", "");
                    linesWritten += ExportTable(textFile, "Deals", "", "", "");
                    linesWritten += ExportTable(textFile, "Deposits", "", "", "");
                    linesWritten += ExportTable(textFile, "Employees", "", "", "");
                    linesWritten += ExportTable(textFile, "FeeDefaults", "", "", "");
                    linesWritten += ExportTable(textFile, "Forms", "", "", "");
                    linesWritten += ExportTable(textFile, "FormFilesRecordSourceFields", "", "", "");
                    linesWritten += ExportTable(textFile, "InsuranceFactors", "", "", "");
                    linesWritten += ExportTable(textFile, "InternalROs", "", "", "");
                    linesWritten += ExportTable(textFile, "JournalEntry", "", "", "");
                    linesWritten += ExportTable(textFile, "PaymentsPerYear", "", "", "");
                    linesWritten += ExportTable(textFile, "SalesTaxFormulas", "", "", "");
                    linesWritten += ExportTable(textFile, "SKPrinterModels", "", "", "");
                    linesWritten += ExportTable(textFile, "SlushFund", "", "", "");
                    linesWritten += ExportTable(textFile, "States", "", "", "");
                    linesWritten += ExportTable(textFile, "Vehicles", "", "", "");
                    linesWritten += ExportTable(textFile, "VehicleSales", "", "", "");
                    linesWritten += ExportTable(textFile, "VehicleSalesMapping", "", "", "");
                    linesWritten += ExportTable(textFile, "Vendors", "", "", "");
                    linesWritten += ExportTable(textFile, "YearEndBalances", "", "", "");
                    linesWritten += ExportTable(textFile, "YearMakeModels", "", "", "");
                    break;
                case "Group":
                    linesWritten += ExportTable(textFile, Group, "", "", "");
                    break;
                case "Record":
                    // ExportTable's Forms branch filters by RecordID alone.
                    linesWritten += ExportTable(textFile, Group, RecordID, RecordID2, RecordID3);
                    break;
            }
            textFile.WriteLine("END|");
            textFile.Close();
            return linesWritten;
        }

        /// <summary>
        /// Writes FFH and FFD lines for all forms in FormID order, or only for RecordID when it is
        /// given, and returns how many lines it wrote. Two connections are used because the header
        /// reader stays open while each form's detail query runs, and a connection without MARS
        /// allows only one open reader.
        /// </summary>
        private int ExportTable(TextWriter TextFile, string Group, string RecordID, string RecordID2, string RecordID3)
        {
            string line = "";
            int linesWritten = 0;
            SqlConnection detailConnection = new SqlConnection(UtilityCode.GetConnectionString());
            SqlConnection headerConnection = new SqlConnection(UtilityCode.GetConnectionString());
            if (Group == "Forms")
            {
                SqlCommand headerCommand;
                if (RecordID != "")
                {
                    headerCommand = new SqlCommand("SELECT * FROM FormFilesHeader WHERE FormID = @FormID", headerConnection);
                    headerCommand.Parameters.AddWithValue("@FormID", RecordID);
                }
                else
                {
                    headerCommand = new SqlCommand("SELECT * FROM FormFilesHeader ORDER BY FormID", headerConnection);
                }
                try
                {
                    detailConnection.Open();
                    headerConnection.Open();
                    SqlDataReader headerReader = headerCommand.ExecuteReader();
                    headerCommand.Dispose();
                    while (headerReader.Read())
                    {
                        // Record code plus table version 1; every field is followed by a
                        // separator, so lines end with "|". Text fields are trimmed and numeric
                        // ones are written with ToString.
                        line = "FFH|1|";
                        // FormID goes through NullHandler.ToDecimal and is reused as the key of
                        // the detail query.
                        decimal formId = NullHandler.ToDecimal(headerReader["FormID"].ToString());
                        line = line + formId.ToString() + "|";
                        line = line + headerReader["FormName"].ToString().Trim() + "|";
                        line = line + headerReader["FormImage"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion1"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion2"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion3"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion4"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion5"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion6"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion7"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion8"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion9"].ToString().Trim() + "|";
                        line = line + headerReader["FormQuestion10"].ToString().Trim() + "|";
                        line = line + headerReader["AdjustLeft"].ToString() + "|";
                        line = line + headerReader["AdjustRight"].ToString() + "|";
                        line = line + headerReader["NewFieldFontName"].ToString().Trim() + "|";
                        line = line + headerReader["NewFieldFontSize"].ToString() + "|";
                        line = line + headerReader["NewFieldFontWeight"].ToString() + "|";
                        if (line != "")
                        {
                            TextFile.WriteLine(line);
                            linesWritten++;
                        }
                        // Details are written right after their header, which import needs because
                        // an FFH line deletes the form's existing details.
                        SqlCommand detailCommand = new SqlCommand("SELECT * FROM FormFilesDetail WHERE FormID = @FormID ORDER BY FormID, FieldNameOf", detailConnection);
                        detailCommand.Parameters.AddWithValue("@FormID", formId);
                        SqlDataReader detailReader = detailCommand.ExecuteReader();
                        detailCommand.Dispose();
                        while (detailReader.Read())
                        {
                            line = "FFD|1|";
                            line = line + detailReader["FormID"].ToString() + "|";
                            line = line + detailReader["FieldNameOf"].ToString().Trim() + "|";
                            line = line + detailReader["FieldTop"].ToString() + "|";
                            line = line + detailReader["FieldLeft"].ToString() + "|";
                            line = line + detailReader["FieldWidth"].ToString() + "|";
                            line = line + detailReader["FieldHeight"].ToString() + "|";
                            line = line + detailReader["FieldFontName"].ToString().Trim() + "|";
                            line = line + detailReader["FieldFontSize"].ToString() + "|";
                            line = line + detailReader["FieldFontBold"].ToString() + "|";
                            line = line + detailReader["FieldFormat"].ToString().Trim() + "|";
                            line = line + detailReader["FieldTextAlign"].ToString().Trim() + "|";
                            line = line + detailReader["FieldFormula"].ToString().Trim() + "|";
                            line = line + detailReader["FieldID"].ToString() + "|";
                            // Written, though import stops reading after FieldID.
                            line = line + detailReader["RecordCreatedOn"].ToString() + "|";
                            if (line != "")
                            {
                                TextFile.WriteLine(line);
                                linesWritten++;
                            }
                        }
                        detailReader.Close();
                    }
                    headerReader.Close();
                }
                catch (Exception ex)
                {
                    // The error is shown and swallowed; lines already written stay in the file and
                    // their count is still returned.
                    MessageBox.Show("Error:" + ex.Message + "\n\n" + ex.StackTrace);
                }
                detailConnection.Close();
                headerConnection.Close();
            }
            else
            {
                MessageBox.Show("Unkown Export Group: " + Group);
            }
            return linesWritten;
        }
    }
}

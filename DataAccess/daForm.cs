/*
 * Reads and writes rows of the FormFilesHeader table and, for transferred forms, their
 * FormFilesDetail rows, with the class's fields acting as an in-memory copy of one header row.
 * GetFormInfo fills the fields from the database and Save writes them back, inserting when passed
 * 0 and otherwise updating the row keyed by the loaded FormID, so a caller edits the properties
 * between those two calls. SaveTransferredForm inserts a header from the current fields, then
 * reads the matching detail rows from an OLE DB file, scales their positions and bulk copies them.
 * The other methods are stand-alone lookups, lists and deletes. Most of them catch errors and show
 * them in a message box instead of throwing.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// Holds one form header's values in private fields behind plain properties. The database
    /// methods below either fill those fields (GetFormInfo) or send them as SQL parameters (Save,
    /// SaveTransferredForm); the rest ignore them and work only on their arguments.
    /// </summary>
    public class daForm : DataAccess.daBase
    {

        /// <summary>
        /// Key of the loaded header row. Save's update path uses this field, not its argument, in
        /// the WHERE clause, so it must be set, usually by GetFormInfo, before an update.
        /// </summary>
        private int _formID;
        public int FormID
        {
            get
            {
                return _formID;
            }
            set
            {
                _formID = value;
            }
        }

        private string _formName;
        public string FormName
        {
            get
            {
                return _formName;
            }
            set
            {
                _formName = value;
            }
        }

        private string _formImage;
        public string FormImage
        {
            get
            {
                return _formImage;
            }
            set
            {
                _formImage = value;
            }
        }

        /// <summary>
        /// Left and right adjustments are stored as decimal here and read with
        /// NullHandler.ToDecimal. UpdateFormSlant writes them straight to the table without
        /// touching these fields.
        /// </summary>
        private decimal _adjustLeft;
        public decimal AdjustLeft
        {
            get
            {
                return _adjustLeft;
            }
            set
            {
                _adjustLeft = value;
            }
        }

        private decimal _adjustRight;
        public decimal AdjustRight
        {
            get
            {
                return _adjustRight;
            }
            set
            {
                _adjustRight = value;
            }
        }

        /// <summary>
        /// The ten question fields map one to one onto FormQuestion1 to FormQuestion10. They stay
        /// null until loaded or set, and Save turns a null into an empty string.
        /// </summary>
        private string _formQuestion1;
        public string FormQuestion1
        {
            get
            {
                return _formQuestion1;
            }
            set
            {
                _formQuestion1 = value;
            }
        }

        private string _formQuestion2;
        public string FormQuestion2
        {
            get
            {
                return _formQuestion2;
            }
            set
            {
                _formQuestion2 = value;
            }
        }

        private string _formQuestion3;
        public string FormQuestion3
        {
            get
            {
                return _formQuestion3;
            }
            set
            {
                _formQuestion3 = value;
            }
        }

        private string _formQuestion4;
        public string FormQuestion4
        {
            get
            {
                return _formQuestion4;
            }
            set
            {
                _formQuestion4 = value;
            }
        }

        private string _formQuestion5;
        public string FormQuestion5
        {
            get
            {
                return _formQuestion5;
            }
            set
            {
                _formQuestion5 = value;
            }
        }

        private string _formQuestion6;
        public string FormQuestion6
        {
            get
            {
                return _formQuestion6;
            }
            set
            {
                _formQuestion6 = value;
            }
        }

        private string _formQuestion7;
        public string FormQuestion7
        {
            get
            {
                return _formQuestion7;
            }
            set
            {
                _formQuestion7 = value;
            }
        }

        private string _formQuestion8;
        public string FormQuestion8
        {
            get
            {
                return _formQuestion8;
            }
            set
            {
                _formQuestion8 = value;
            }
        }

        private string _formQuestion9;
        public string FormQuestion9
        {
            get
            {
                return _formQuestion9;
            }
            set
            {
                _formQuestion9 = value;
            }
        }

        private string _formQuestion10;
        public string FormQuestion10
        {
            get
            {
                return _formQuestion10;
            }
            set
            {
                _formQuestion10 = value;
            }
        }

        /// <summary>
        /// New-field font settings. SaveNew writes its own defaults for these columns instead of
        /// these fields, while Save and SaveTransferredForm send the field values.
        /// </summary>
        private string _newFieldFontName;
        public string NewFieldFontName
        {
            get
            {
                return _newFieldFontName;
            }
            set
            {
                _newFieldFontName = value;
            }
        }

        private int _newFieldFontSize;
        public int NewFieldFontSize
        {
            get
            {
                return _newFieldFontSize;
            }
            set
            {
                _newFieldFontSize = value;
            }
        }

        private int _newFieldFontWeight;
        public int NewFieldFontWeight
        {
            get
            {
                return _newFieldFontWeight;
            }
            set
            {
                _newFieldFontWeight = value;
            }
        }

        /// <summary>
        /// Used only by Save's insert path. GetFormInfo does not load it, so after a load it still
        /// holds whatever was last assigned, or DateTime's default if never set.
        /// </summary>
        private DateTime _recordCreatedOn;
        public DateTime RecordCreatedOn
        {
            get
            {
                return _recordCreatedOn;
            }
            set
            {
                _recordCreatedOn = value;
            }
        }
        
        private long _oldFormID;
        public long OldFormID
        {
            get
            {
                return _oldFormID;
            }
            set
            {
                _oldFormID = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default: null strings, zero numbers and DateTime's minimum
        /// value.
        /// </summary>
        public daForm()
        {

        }

        /// <summary>
        /// Looks up one form's name by ID on a fresh connection. If the query throws, the message
        /// is shown and the initial empty string is returned. When no row matches, the result
        /// depends on how NullHandler.MyToString treats the null that ExecuteScalar returns.
        /// </summary>
        public string GetFormName(int thisFormID)
        {
            string thisFormName = "";

            string sqlSelect = "SELECT FormName FROM FormFilesHeader WHERE FormID = @FormID";
            SqlConnection sqlConnection1 = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection1.Open();
                SqlCommand cmd = new SqlCommand(sqlSelect, sqlConnection1);

                cmd.Parameters.AddWithValue("@FormID", thisFormID);

                // ExecuteScalar yields only the first column of the first row, so if several
                // headers share an ID, only one name comes back.
                thisFormName = NullHandler.MyToString(cmd.ExecuteScalar());

                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs whether or not the query succeeded, so the connection opened above is
                // always closed before returning.
                sqlConnection1.Close();
            }
            return thisFormName;
        }

        /// <summary>
        /// Reverse lookup of GetFormName: finds a form's ID by exact name match. The result stays 0
        /// when the query throws; with duplicate names, only the first row's ID is returned.
        /// </summary>
        public int GetFormID(string thisFormName)
        {
            int thisFormID = 0;

            string sqlSelect = "SELECT FormID FROM FormFilesHeader WHERE FormName = @FormName";
            SqlConnection sqlConnection1 = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection1.Open();
                SqlCommand cmd = new SqlCommand(sqlSelect, sqlConnection1);

                cmd.Parameters.AddWithValue("@FormName", thisFormName);

                thisFormID = NullHandler.ToInt32(cmd.ExecuteScalar());

                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                sqlConnection1.Close();
            }
            return thisFormID;
        }

        /// <summary>
        /// Loads one header row into this object's fields. No value is returned, so callers read
        /// the properties afterwards. If no row matches, every field keeps its previous value,
        /// which can leave an earlier form's data in place.
        /// </summary>
        public void GetFormInfo(int thisFormID)
        {
            string sqlSelect = "SELECT * FROM FormFilesHeader WHERE FormID = @thisForm";
            SqlConnection sqlConnection1 = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection1.Open();
                SqlCommand cmd = new SqlCommand(sqlSelect, sqlConnection1);

                cmd.Parameters.AddWithValue("@thisForm", thisFormID);

                // CommandBehavior.CloseConnection ties the connection's lifetime to the reader.
                // The finally block below still closes it explicitly, which also covers an
                // exception before the reader exists.
                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                // Each row read overwrites all the fields, so if more than one row matched, the
                // last one read wins. RecordCreatedOn and OldFormID are not loaded here.
                while (reader.Read())
                {
                        _formID = NullHandler.ToInt32(reader["FormID"]);
                        _formName = NullHandler.MyToString(reader["FormName"]);
                        _formImage = NullHandler.MyToString(reader["FormImage"]);
                        _adjustLeft = NullHandler.ToDecimal(reader["AdjustLeft"]);
                        _adjustRight = NullHandler.ToDecimal(reader["AdjustRight"]);
                        _formQuestion1 = NullHandler.MyToString(reader["FormQuestion1"]);
                        _formQuestion2 = NullHandler.MyToString(reader["FormQuestion2"]);
                        _formQuestion3 = NullHandler.MyToString(reader["FormQuestion3"]);
                        _formQuestion4 = NullHandler.MyToString(reader["FormQuestion4"]);
                        _formQuestion5 = NullHandler.MyToString(reader["FormQuestion5"]);
                        _formQuestion6 = NullHandler.MyToString(reader["FormQuestion6"]);
                        _formQuestion7 = NullHandler.MyToString(reader["FormQuestion7"]);
                        _formQuestion8 = NullHandler.MyToString(reader["FormQuestion8"]);
                        _formQuestion9 = NullHandler.MyToString(reader["FormQuestion9"]);
                        _formQuestion10 = NullHandler.MyToString(reader["FormQuestion10"]);
                        _newFieldFontName = NullHandler.MyToString(reader["NewFieldFontName"]);
                        _newFieldFontSize = NullHandler.ToInt32(reader["NewFieldFontSize"]);
                        _newFieldFontWeight = NullHandler.ToInt32(reader["NewFieldFontWeight"]);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                sqlConnection1.Close();
            }
        }

        /// <summary>
        /// Writes new left and right adjustments for one form directly by ID, leaving this object's
        /// fields unchanged. A FormID with no matching row updates nothing and raises no error.
        /// </summary>
        public void UpdateFormSlant(int formID, int adjustLeft, int adjustRight)
        {
            string updString = "UPDATE FormFilesHeader SET AdjustLeft = @AdjustLeft, AdjustRight = @AdjustRight WHERE FormID = @FormID";

            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();

                SqlCommand cmd = new SqlCommand(updString, sqlConnection);

                cmd.Parameters.AddWithValue("@FormID", formID);
                cmd.Parameters.AddWithValue("@AdjustLeft", adjustLeft);
                cmd.Parameters.AddWithValue("@AdjustRight", adjustRight);

                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Inserts a new header with the given name and image and fixed defaults for everything
        /// else: zero adjustments, ten empty questions, Courier New at size 10 and weight 400,
        /// today's date and OldFormID 0. This object's fields are neither read nor changed.
        /// </summary>
        public void SaveNew(string thisFormName, string thisFormImage)
        {
            int thisAdjustLeft = 0;
            int thisAdjustRight = 0;
            string thisFormQuestion1 = "";
            string thisFormQuestion2 = "";
            string thisFormQuestion3 = "";
            string thisFormQuestion4 = "";
            string thisFormQuestion5 = "";
            string thisFormQuestion6 = "";
            string thisFormQuestion7 = "";
            string thisFormQuestion8 = "";
            string thisFormQuestion9 = "";
            string thisFormQuestion10 = "";
            string thisNewFieldFontName = "Courier New";
            int thisNewFieldFontSize = 10;
            int thisNewFieldFontWeight = 400;
            DateTime thisRecordCreatedOn = DateTime.Today;
            int thisOldFormID = 0;

            // SCOPE_IDENTITY returns the identity generated by this insert in this scope and is
            // assigned to the output parameter @FormID. This method does not read that parameter
            // back.
            string updString = @"INSERT INTO FormFilesHeader
            (FormName, FormImage, FormQuestion1, FormQuestion2, FormQuestion3, FormQuestion4, FormQuestion5, FormQuestion6, FormQuestion7, FormQuestion8, FormQuestion9, FormQuestion10,
                AdjustLeft, AdjustRight, NewFieldFontName, NewFieldFontSize, NewFieldFontWeight, RecordCreatedOn, OldFormID)
            VALUES
            (@FormName, @FormImage, @FormQuestion1, @FormQuestion2, @FormQuestion3, @FormQuestion4, @FormQuestion5, @FormQuestion6, @FormQuestion7, @FormQuestion8, @FormQuestion9, @FormQuestion10,
                @AdjustLeft, @AdjustRight, @NewFieldFontName, @NewFieldFontSize, @NewFieldFontWeight, @RecordCreatedOn, @OldFormID)
            SET @FormID = SCOPE_IDENTITY()";

            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();

                SqlCommand cmd = new SqlCommand(updString, sqlConnection);

                // The output parameter is added before the input parameters; SqlClient binds
                // parameters by name, so their order here does not matter.
                SqlParameter p = new SqlParameter("@FormID", SqlDbType.Int);
                p.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(p);

                cmd.Parameters.AddWithValue("@FormName", thisFormName);
                cmd.Parameters.AddWithValue("@FormImage", thisFormImage);
                cmd.Parameters.AddWithValue("@FormQuestion1", thisFormQuestion1);
                cmd.Parameters.AddWithValue("@FormQuestion2", thisFormQuestion2);
                cmd.Parameters.AddWithValue("@FormQuestion3", thisFormQuestion3);
                cmd.Parameters.AddWithValue("@FormQuestion4", thisFormQuestion4);
                cmd.Parameters.AddWithValue("@FormQuestion5", thisFormQuestion5);
                cmd.Parameters.AddWithValue("@FormQuestion6", thisFormQuestion6);
                cmd.Parameters.AddWithValue("@FormQuestion7", thisFormQuestion7);
                cmd.Parameters.AddWithValue("@FormQuestion8", thisFormQuestion8);
                cmd.Parameters.AddWithValue("@FormQuestion9", thisFormQuestion9);
                cmd.Parameters.AddWithValue("@FormQuestion10", thisFormQuestion10);
                cmd.Parameters.AddWithValue("@AdjustLeft", thisAdjustLeft);
                cmd.Parameters.AddWithValue("@AdjustRight", thisAdjustRight);
                cmd.Parameters.AddWithValue("@NewFieldFontName", thisNewFieldFontName);
                cmd.Parameters.AddWithValue("@NewFieldFontSize", thisNewFieldFontSize);
                cmd.Parameters.AddWithValue("@NewFieldFontWeight", thisNewFieldFontWeight);
                cmd.Parameters.AddWithValue("@RecordCreatedOn", thisRecordCreatedOn);
                cmd.Parameters.AddWithValue("@OldFormID", thisOldFormID);

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Writes this object's fields to the header table and returns the row's ID. An argument of
        /// 0 inserts a new row and returns its identity; any other value updates the row whose
        /// FormID equals the _formID field and returns that field. The argument only chooses the
        /// path. On any error the message is shown and 0 is returned.
        /// </summary>
        public int Save(int thisForm)
        {

            int thisNewFormID = 0;
            string updString;
            SqlCommand cmd;
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();

                // For example, Save(0) on a freshly filled object inserts and might return 57,
                // while Save(57) after GetFormInfo(57) updates row 57 and returns 57.
                if (thisForm == 0)
                {
                    // The insert path sets RecordCreatedOn from the field but does not write
                    // OldFormID.
                    updString = @"INSERT INTO FormFilesHeader
                    (FormName, FormImage, AdjustLeft, AdjustRight, FormQuestion1, FormQuestion2, FormQuestion3, 
                    FormQuestion4, FormQuestion5, FormQuestion6, FormQuestion7, FormQuestion8, FormQuestion9, 
                    FormQuestion10, NewFieldFontName, NewFieldFontSize, NewFieldFontWeight, RecordCreatedOn)
                    VALUES
                    (@FormName, @FormImage, @AdjustLeft, @AdjustRight, @FormQuestion1, @FormQuestion2, @FormQuestion3, 
                    @FormQuestion4, @FormQuestion5, @FormQuestion6, @FormQuestion7, @FormQuestion8, @FormQuestion9, 
                    @FormQuestion10, @NewFieldFontName, @NewFieldFontSize, @NewFieldFontWeight, @RecordCreatedOn)
                    SET @FormID = SCOPE_IDENTITY()";

                    cmd = new SqlCommand(updString, sqlConnection);

                    // The identity comes back through this Int output parameter, which
                    // ExecuteNonQuery fills once the batch finishes.
                    SqlParameter p = new SqlParameter("@FormID", SqlDbType.Int);
                    p.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(p);

                    // The `?? ""` guards send an empty string instead of a null reference for
                    // string fields. AddWithValue with a plain null would leave the parameter
                    // without a value.
                    cmd.Parameters.AddWithValue("@FormName", _formName ?? "");
                    cmd.Parameters.AddWithValue("@FormImage", _formImage ?? "");
                    cmd.Parameters.AddWithValue("@AdjustLeft", _adjustLeft);
                    cmd.Parameters.AddWithValue("@AdjustRight", _adjustRight);
                    cmd.Parameters.AddWithValue("@FormQuestion1", _formQuestion1 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion2", _formQuestion2 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion3", _formQuestion3 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion4", _formQuestion4 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion5", _formQuestion5 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion6", _formQuestion6 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion7", _formQuestion7 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion8", _formQuestion8 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion9", _formQuestion9 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion10", _formQuestion10 ?? "");
                    cmd.Parameters.AddWithValue("@NewFieldFontName", _newFieldFontName ?? "");
                    cmd.Parameters.AddWithValue("@NewFieldFontSize", _newFieldFontSize);
                    cmd.Parameters.AddWithValue("@NewFieldFontWeight", _newFieldFontWeight);
                    cmd.Parameters.AddWithValue("@RecordCreatedOn", _recordCreatedOn);

                    cmd.ExecuteNonQuery();

                    // Read only after ExecuteNonQuery, because output parameter values are not
                    // available until the command has run.
                    thisNewFormID = (int)p.Value;
                }
                else
                {
                    // The update does not touch RecordCreatedOn or OldFormID, so the creation date
                    // set at insert is kept.
                    updString = "UPDATE FormFilesHeader SET FormName = @FormName" + 
                        "    ,FormImage = @FormImage" + 
                        "    ,FormQuestion1 = @FormQuestion1" +
                        "    ,FormQuestion2 = @FormQuestion2" +
                        "    ,FormQuestion3 = @FormQuestion3" +
                        "    ,FormQuestion4 = @FormQuestion4" +
                        "    ,FormQuestion5 = @FormQuestion5" +
                        "    ,FormQuestion6 = @FormQuestion6" +
                        "    ,FormQuestion7 = @FormQuestion7" +
                        "    ,FormQuestion8 = @FormQuestion8" +
                        "    ,FormQuestion9 = @FormQuestion9" +
                        "    ,FormQuestion10 = @FormQuestion10" +
                        "    ,AdjustLeft = @AdjustLeft" +
                        "    ,AdjustRight = @AdjustRight" +
                        "    ,NewFieldFontName = @NewFieldFontName" + 
                        "    ,NewFieldFontSize = @NewFieldFontSize" +
                        "    ,NewFieldFontWeight = @NewFieldFontWeight" +
                        " WHERE FormID = @FormID";

                    cmd = new SqlCommand(updString, sqlConnection);

                    // In the update path, null strings are sent as empty strings. The insert path
                    // above does the same.
                    cmd.Parameters.AddWithValue("@FormName", _formName ?? "");
                    cmd.Parameters.AddWithValue("@FormImage", _formImage ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion1", _formQuestion1 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion2", _formQuestion2 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion3", _formQuestion3 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion4", _formQuestion4 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion5", _formQuestion5 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion6", _formQuestion6 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion7", _formQuestion7 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion8", _formQuestion8 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion9", _formQuestion9 ?? "");
                    cmd.Parameters.AddWithValue("@FormQuestion10", _formQuestion10 ?? "");
                    cmd.Parameters.AddWithValue("@AdjustLeft", _adjustLeft);
                    cmd.Parameters.AddWithValue("@AdjustRight", _adjustRight);
                    cmd.Parameters.AddWithValue("@NewFieldFontName", _newFieldFontName ?? "");
                    cmd.Parameters.AddWithValue("@NewFieldFontSize", _newFieldFontSize);
                    cmd.Parameters.AddWithValue("@NewFieldFontWeight", _newFieldFontWeight);
                    cmd.Parameters.AddWithValue("@FormID", _formID);

                    cmd.ExecuteNonQuery();

                    // The update path reports the key it just used. No check is made that a row
                    // actually matched, so an unknown _formID still returns that ID.
                    thisNewFormID = NullHandler.ToInt32(_formID);

                }

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
            finally
            {
                sqlConnection.Close();
            }

            return thisNewFormID;
        }

        /// <summary>
        /// Copies a form from an older OLE DB file into the SQL tables. It inserts a header from
        /// the current fields, tagged with thisOldID and today's date, then copies that form's
        /// detail rows with their positions scaled. The fields are expected to be filled
        /// beforehand, since none are loaded here. Each stage reports its own errors, so a failure
        /// in the detail copy leaves the new header row in place.
        /// </summary>
        public void SaveTransferredForm(long thisOldID)
        {
            // Multiplier applied to each detail row's top, left, width and height before
            // truncation. For example, a FieldTop of 300 becomes 300 × 0.06666666 = 19.999998,
            // which truncates to 19.
            double slantAdjust = 0.06666666;

            string updString;
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();
               
                // Unlike Save, this insert passes the string fields without `?? ""`, and it
                // includes OldFormID so the new row records where it came from.
                updString = @"INSERT INTO FormFilesHeader
                (FormName, FormImage, AdjustLeft, AdjustRight, FormQuestion1, FormQuestion2, FormQuestion3, 
                FormQuestion4, FormQuestion5, FormQuestion6, FormQuestion7, FormQuestion8, FormQuestion9, 
                FormQuestion10, NewFieldFontName, NewFieldFontSize, NewFieldFontWeight, RecordCreatedOn, OldFormID)
                VALUES
                (@FormName, @FormImage, @AdjustLeft, @AdjustRight, @FormQuestion1, @FormQuestion2, @FormQuestion3, 
                @FormQuestion4, @FormQuestion5, @FormQuestion6, @FormQuestion7, @FormQuestion8, @FormQuestion9, 
                @FormQuestion10, @NewFieldFontName, @NewFieldFontSize, @NewFieldFontWeight, @RecordCreatedOn, @OldFormID)
                SET @NewFormID = SCOPE_IDENTITY()";

                SqlCommand cmd = new SqlCommand(updString, sqlConnection);

                SqlParameter p = new SqlParameter("@NewFormID", SqlDbType.Int);
                p.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(p);

                cmd.Parameters.AddWithValue("@FormName", _formName);
                cmd.Parameters.AddWithValue("@FormImage", _formImage);
                cmd.Parameters.AddWithValue("@AdjustLeft", _adjustLeft);
                cmd.Parameters.AddWithValue("@AdjustRight", _adjustRight);
                cmd.Parameters.AddWithValue("@FormQuestion1", _formQuestion1);
                cmd.Parameters.AddWithValue("@FormQuestion2", _formQuestion2);
                cmd.Parameters.AddWithValue("@FormQuestion3", _formQuestion3);
                cmd.Parameters.AddWithValue("@FormQuestion4", _formQuestion4);
                cmd.Parameters.AddWithValue("@FormQuestion5", _formQuestion5);
                cmd.Parameters.AddWithValue("@FormQuestion6", _formQuestion6);
                cmd.Parameters.AddWithValue("@FormQuestion7", _formQuestion7);
                cmd.Parameters.AddWithValue("@FormQuestion8", _formQuestion8);
                cmd.Parameters.AddWithValue("@FormQuestion9", _formQuestion9);
                cmd.Parameters.AddWithValue("@FormQuestion10", _formQuestion10);
                cmd.Parameters.AddWithValue("@NewFieldFontName", _newFieldFontName);
                cmd.Parameters.AddWithValue("@NewFieldFontSize", _newFieldFontSize);
                cmd.Parameters.AddWithValue("@NewFieldFontWeight", _newFieldFontWeight);
                cmd.Parameters.AddWithValue("@RecordCreatedOn", DateTime.Today);
                cmd.Parameters.AddWithValue("@OldFormID", thisOldID);

                cmd.ExecuteNonQuery();

                // The new header's identity, read from the output parameter. It is stamped on
                // every detail row below so the copied fields attach to the new form rather than
                // the old one.
                int thisFormID = (int)p.Value;

                //
                // Kind of tricky, we have to build a data table to pass to SQLBulkCopy
                //
                // Build the data table
                //
                DataTable dt = new DataTable();

                // Column names and types here must match the mappings below. SqlBulkCopy reads
                // from this table by column name through those mappings.
                dt.Columns.Add("FormID", typeof(int));
                dt.Columns.Add("FieldNameOf", typeof(string));
                dt.Columns.Add("FieldTop", typeof(int));
                dt.Columns.Add("FieldLeft", typeof(int));
                dt.Columns.Add("FieldWidth", typeof(int));
                dt.Columns.Add("FieldHeight", typeof(int));
                dt.Columns.Add("FieldFontName", typeof(string));
                dt.Columns.Add("FieldFontSize", typeof(int));
                dt.Columns.Add("FieldFontBold", typeof(int));
                dt.Columns.Add("FieldFormat", typeof(string));
                dt.Columns.Add("FieldTextAlign", typeof(string));
                dt.Columns.Add("FieldFormula", typeof(string));
                dt.Columns.Add("FieldID", typeof(int));

                //
                // Load the datatable
                //
                string oldConnString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=S:\\Pelbeza\\SkSupport\\SkDataForms.mdb";
                System.Data.OleDb.OleDbConnection oleDbConnection = new System.Data.OleDb.OleDbConnection(oldConnString);

                try
                {
                    oleDbConnection.Open();

                    // Detail rows are selected by the old form ID, the same value stored in
                    // OldFormID above.
                    updString = "SELECT * FROM tblFormFilesDetail WHERE FormID = @OldID";

                    System.Data.OleDb.OleDbCommand oleDbCmd = new System.Data.OleDb.OleDbCommand(updString, oleDbConnection);

                    oleDbCmd.Parameters.AddWithValue("@OldID", thisOldID);

                    // CloseConnection makes reader.Close below also close the OLE DB connection.
                    // No other close of that connection appears in this method.
                    System.Data.OleDb.OleDbDataReader reader = oleDbCmd.ExecuteReader(CommandBehavior.CloseConnection);

                    // Builds one DataRow per old detail row. Rows are only collected here; nothing
                    // reaches SQL until WriteToServer.
                    while (reader.Read())
                    {
                        DataRow dr = dt.NewRow();


                            dr["FormID"] = thisFormID;
                            dr["FieldNameOf"] = reader["FieldNameOf"];
                            dr["FieldTop"] = System.Math.Truncate((NullHandler.ToDouble(reader["FieldTop"]) * slantAdjust));
                            dr["FieldLeft"] = System.Math.Truncate((NullHandler.ToDouble(reader["FieldLeft"]) * slantAdjust));
                            dr["FieldWidth"] = System.Math.Truncate((NullHandler.ToDouble(reader["FieldWidth"]) * slantAdjust));
                            dr["FieldHeight"] = System.Math.Truncate((NullHandler.ToDouble(reader["FieldHeight"]) * slantAdjust));
                            dr["FieldFontName"] = reader["FieldFontName"];
                            dr["FieldFontSize"] = reader["FieldFontSize"];
                            // Every copied field is marked with FieldFontBold 1, whatever the old
                            // row held.
                            dr["FieldFontBold"] = 1;    // Since everything is typewriter in the database after the slant adjust.
                            dr["FieldFormat"] = reader["FieldFormat"];
                            dr["FieldTextAlign"] = reader["FieldTextAlign"];
                            dr["FieldFormula"] = reader["FieldFormula"];
                            // FieldID is copied unchanged from the old row, so values are carried
                            // over, not regenerated.
                            dr["FieldID"] = reader["FieldID"];
                        

                        dt.Rows.Add(dr);
                    }
                    reader.Close();


                    //
                    // Now write the datatable.
                    //
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(sqlConnection))
                    {
                        bulkCopy.DestinationTableName = "dbo.FormFilesDetail";

                        // Clearing first makes the explicit name-to-name mappings the only ones
                        // used. Destination columns that are not mapped, such as any key column,
                        // receive their default or generated values.
                        bulkCopy.ColumnMappings.Clear();

                        SqlBulkCopyColumnMapping mp0 = new SqlBulkCopyColumnMapping("FormID", "FormID");
                        bulkCopy.ColumnMappings.Add(mp0);

                        SqlBulkCopyColumnMapping mp1 = new SqlBulkCopyColumnMapping("FieldNameOf", "FieldNameOf");
                        bulkCopy.ColumnMappings.Add(mp1);

                        SqlBulkCopyColumnMapping mp2 = new SqlBulkCopyColumnMapping("FieldTop", "FieldTop");
                        bulkCopy.ColumnMappings.Add(mp2);

                        SqlBulkCopyColumnMapping mp3 = new SqlBulkCopyColumnMapping("FieldLeft", "FieldLeft");
                        bulkCopy.ColumnMappings.Add(mp3);

                        SqlBulkCopyColumnMapping mp4 = new SqlBulkCopyColumnMapping("FieldWidth", "FieldWidth");
                        bulkCopy.ColumnMappings.Add(mp4);

                        SqlBulkCopyColumnMapping mp5 = new SqlBulkCopyColumnMapping("FieldHeight", "FieldHeight");
                        bulkCopy.ColumnMappings.Add(mp5);

                        SqlBulkCopyColumnMapping mp6 = new SqlBulkCopyColumnMapping("FieldFontName", "FieldFontName");
                        bulkCopy.ColumnMappings.Add(mp6);

                        SqlBulkCopyColumnMapping mp7 = new SqlBulkCopyColumnMapping("FieldFontSize", "FieldFontSize");
                        bulkCopy.ColumnMappings.Add(mp7);

                        SqlBulkCopyColumnMapping mp8 = new SqlBulkCopyColumnMapping("FieldFontBold", "FieldFontBold");
                        bulkCopy.ColumnMappings.Add(mp8);

                        SqlBulkCopyColumnMapping mp9 = new SqlBulkCopyColumnMapping("FieldFormat", "FieldFormat");
                        bulkCopy.ColumnMappings.Add(mp9);

                        SqlBulkCopyColumnMapping mp10 = new SqlBulkCopyColumnMapping("FieldTextAlign", "FieldTextAlign");
                        bulkCopy.ColumnMappings.Add(mp10);

                        SqlBulkCopyColumnMapping mp11 = new SqlBulkCopyColumnMapping("FieldFormula", "FieldFormula");
                        bulkCopy.ColumnMappings.Add(mp11);

                        SqlBulkCopyColumnMapping mp12 = new SqlBulkCopyColumnMapping("FieldID", "FieldID");
                        bulkCopy.ColumnMappings.Add(mp12);

                        
                        // A failed bulk write is reported here and does not reach the outer
                        // handlers, so the method finishes normally with the header inserted and
                        // no detail rows.
                        try
                        {
                            bulkCopy.WriteToServer(dt);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }


                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                sqlConnection.Close();
            }

        }

        /// <summary>
        /// Returns true only when no header has this ID, that is, when the ID is free. There is no
        /// try/catch, so a database error reaches the caller. The command runs without an Open
        /// call, so it relies on the base class's GetConnection returning an open connection and on
        /// CloseConnection releasing it afterwards.
        /// </summary>
        public bool GoodFormID(string thisFormID)
        {
            bool isAvailable = false;

            string sqlSelect = "SELECT COUNT(*) FROM FormFilesHeader WHERE FormID = @FormID";
            SqlConnection sqlConnection1 = GetConnection();

            SqlCommand cmd = new SqlCommand(sqlSelect, sqlConnection1);

            // The ID is passed as a string parameter and compared against the FormID column,
            // leaving the conversion to SQL Server.
            cmd.Parameters.AddWithValue("@FormID", thisFormID);

            // COUNT(*) always returns one int row, so the cast cannot meet a null.
            if ((int)cmd.ExecuteScalar() == 0)
            {
                isAvailable = true;
            }

            CloseConnection();

            return isAvailable;
        }

        /// <summary>
        /// Same check as GoodFormID but by exact name: true means the name is not yet used. As
        /// there, errors propagate to the caller.
        /// </summary>
        public bool GoodFormName(string thisFormName)
        {
            bool isAvailable = false;

            string sqlSelect = "SELECT COUNT(*) FROM FormFilesHeader WHERE FormName = @FormName";
            SqlConnection sqlConnection1 = GetConnection();

            SqlCommand cmd = new SqlCommand(sqlSelect, sqlConnection1);

            cmd.Parameters.AddWithValue("@FormName", thisFormName);

            if ((int)cmd.ExecuteScalar() == 0)
            {
                isAvailable = true;
            }

            CloseConnection();

            return isAvailable;
        }

        /// <summary>
        /// Returns a list of all Forms in the database.
        /// </summary>
        /// <returns>
        /// An ArrayList of strings holding the FormID and FormName,
        /// each padded to a fixed length and separated by " | ".
        /// </returns>
        public System.Collections.ArrayList GetFixedLengthList(int len1, int len2)
        {


            // There is no ORDER BY, so entries come back in whatever order the server returns
            // them.
            string sqlSelect = "SELECT FormID, FormName FROM FormFilesHeader";
            SqlConnection sqlConnection1 = GetConnection();

            // Create the command object
            SqlCommand cmd = new SqlCommand(sqlSelect, sqlConnection1);

            //Run the query and create a reader
            SqlDataReader myReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            //Store the results of the reader in a array list;

            System.Collections.ArrayList thisList = new System.Collections.ArrayList();
            while (myReader.Read())
            {
                // For example, with len1 5 and len2 10, ID 7 and name "Invoice" give the ID padded
                // to 5 characters, then " | ", then the name padded to 10, so entries line up in a
                // fixed-width list.
                thisList.Add(UtilityCode.GetFixedLengthString(myReader["FormID"].ToString(), len1) +
                             " | " + UtilityCode.GetFixedLengthString(myReader["FormName"].ToString(), len2));
            }

            //Close the reader and connection
            myReader.Close();

            // The reader was opened with CloseConnection, so the connection is already closed at
            // this point. This call then lets the base class release whatever it holds.
            CloseConnection();

            //Return the array list
            return thisList;

        }


        /// <summary>
        /// Returns ID, name and image for every header, sorted by name, as a DataTable for binding.
        /// On error the message is shown and the returned table is empty or only partly filled.
        /// </summary>
        public DataTable GetFormsList()
        {
            DataTable thisDataTable = new DataTable();

            string sqlSelect = "SELECT FormID, FormName, FormImage FROM FormFilesHeader ORDER BY FormName";

            SqlConnection sqlConnection1 = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                //
                // Open the connection and SQL Command
                //
                sqlConnection1.Open();
                SqlCommand cmd = new SqlCommand(sqlSelect, sqlConnection1);


                //
                //Run the query and create a reader
                //
                SqlDataReader reader = cmd.ExecuteReader();

                //
                // Load data into it
                //
                thisDataTable.Load(reader);

                //
                // Close reader
                //
                reader.Close();

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
            finally
            {
                //
                //Close the connection
                //
                sqlConnection1.Close();
            }

            return thisDataTable;

        }

        /// <summary>
        /// Lists forms from an OLE DB file in the same three-column shape as GetFormsList, so
        /// either table can feed the same display. Errors are shown and leave the table empty or
        /// partial.
        /// </summary>
        public DataTable GetAccessFormsList()
        {
            DataTable thisDataTable = new DataTable();

            string oldConnString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=C:\\Pelbeza\\SkData.mdb";
            System.Data.OleDb.OleDbConnection oleDbConnection = new System.Data.OleDb.OleDbConnection(oldConnString);

            try
            {
                oleDbConnection.Open();

                // RIGHT(FormID,5) keeps the last five characters of the ID, so 1234567 becomes
                // "34567". Rows whose FormID is 105 or less are left out. FormPicture is renamed
                // FormImage to match the SQL-side list.
                string sqlSelect = @"SELECT RIGHT(FormID,5) AS FormID, FormName, FormPicture AS FormImage FROM tblFormFilesHeader
                                WHERE FormID >105
                                ORDER BY FormName";

                System.Data.OleDb.OleDbCommand oleDbCmd = new System.Data.OleDb.OleDbCommand(sqlSelect, oleDbConnection);


                //
                //Run the query and create a reader
                //
                System.Data.OleDb.OleDbDataReader reader = oleDbCmd.ExecuteReader();

                //
                // Load data into it
                //
                thisDataTable.Load(reader);

                //
                // Close reader
                //
                reader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                //
                //Close the connection
                //
                oleDbConnection.Close();
            }

            return thisDataTable;

        }

        /// <summary>
        /// Returns a list of all Forms in the database.
        /// </summary>
        /// <returns>
        /// An ArrayList of DecimalValueAndText objects.
        /// 
        /// When the Form is selected from the combo list the combo's 
        /// Value will be set to the decimal key.
        /// 
        /// If you wish to locate and display one result value inside 
        /// the list of items there are helper functions to return the
        /// value, text, and index.
        /// </returns>
        public System.Collections.ArrayList GetValueAndText()
        {


            // Builds combo-box items from every header, sorted by name. Like GetFixedLengthList,
            // this has no try/catch, so errors reach the caller.
            string sqlSelect = "SELECT FormID, FormName FROM FormFilesHeader ORDER BY FormName";
            SqlConnection sqlConnection1 = GetConnection();

            // Create the command object
            SqlCommand cmd = new SqlCommand(sqlSelect, sqlConnection1);

            //Run the query and create a reader
            SqlDataReader myReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            //Store the results of the reader in a array list;

            System.Collections.ArrayList thisList = new System.Collections.ArrayList();
            while (myReader.Read())
            {
                // The int FormID is widened to decimal to suit DecimalValueAndText, which holds a
                // decimal key paired with the display name.
                thisList.Add(new UtilityCode.DecimalValueAndText(NullHandler.ToDecimal(myReader["FormID"]), myReader["FormName"].ToString()));
            }

            //Close the reader and connection
            myReader.Close();

            CloseConnection();

            //Return the array list
            return thisList;

        }

        /// <summary>
        /// Removes a form's header row and then its detail rows on one connection. The two deletes
        /// are separate commands with no transaction, so if the second fails, the header is already
        /// gone. The confirmation beep sounds only after both deletes succeed.
        /// </summary>
        public void DeleteForm(int thisFormID)
        {
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();

                // Deleting an ID that does not exist affects no rows and raises no error, so the
                // beep still sounds.
                string delString = "DELETE FROM FormFilesHeader WHERE FormID = @FormID";

                SqlCommand cmd = new SqlCommand(delString, sqlConnection);

                cmd.Parameters.AddWithValue("@FormID", thisFormID);

                cmd.ExecuteNonQuery();

                delString = "DELETE FROM FormFilesDetail WHERE FormID = @FormID";

                cmd = new SqlCommand(delString, sqlConnection);

                cmd.Parameters.AddWithValue("@FormID", thisFormID);

                cmd.ExecuteNonQuery();

                UtilityCode.BeepRecordDeleted();

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Returns every column of every header in the older OLE DB file, sorted by name. The
        /// returned columns are whatever that file's table holds, with no renaming, unlike
        /// GetAccessFormsList. The reader is not closed explicitly; the finally block closes the
        /// connection instead.
        /// </summary>
        public DataTable GetAccessForms()
        {
            DataTable thisDataTable = new DataTable();

            string sqlSelect = "SELECT * FROM tblFormFilesHeader ORDER BY FormName";

            string connectionString = "Provider=Microsoft.Jet.OleDb.4.0;Data Source=S:\\Pelbeza\\SkSupport\\SkDataForms.mdb";
            System.Data.OleDb.OleDbConnection oleDbConnection = new System.Data.OleDb.OleDbConnection(connectionString);

            try
            {
                //
                // Open the connection and SQL Command
                //
                oleDbConnection.Open();

                System.Data.OleDb.OleDbCommand oleDbCmd = new System.Data.OleDb.OleDbCommand(sqlSelect, oleDbConnection);



                //
                //Run the query and create a reader
                //
                System.Data.OleDb.OleDbDataReader reader = oleDbCmd.ExecuteReader();

                //
                // Load data into it
                //
                thisDataTable.Load(reader);

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
            finally
            {
                //
                //Close the connection
                //
                oleDbConnection.Close();
            }

            return thisDataTable;

        }

    }
}

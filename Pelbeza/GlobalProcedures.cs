/*
 * Shared static helpers for a Windows Forms program: finding an open form by name, reading and
 * writing single values in SQL Server, loading whole result sets, and filling a ComboBox with the
 * distinct values of one DataView column. Each database helper opens its own connection from
 * UtilityCode.GetConnectionString inside a using block and catches its own exceptions, showing a
 * MessageBox and returning the value it started with, so callers get a default rather than an
 * exception. Per-machine settings live in the SkPrinters row whose ComputerName equals
 * Environment.MachineName.
 */
namespace Pelbeza
{
    using System;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using System.Data;

    public static class GlobalProcedures
    {
        /// <summary>
        /// Returns the first form in Application.OpenForms whose Name equals the argument exactly,
        /// using case-sensitive string equality, or null when none matches.
        /// </summary>
        public static Form IfOpenReturnForm(string ThisFormName)
        {
            foreach (Form thisForm in Application.OpenForms)
            {
                if (thisForm.Name == ThisFormName)
                {
                    return thisForm;
                }
            }
            return null;
        }    
        public static DateTime GetLockDate()
        {
            // The caller gets UtilityCode.MinDate back if opening the connection or running the
            // query fails.
            DateTime  lockDate = UtilityCode.MinDate;
            SqlConnection tConn = new SqlConnection(UtilityCode.GetConnectionString());
            using (tConn)
            {
                try
                {
                    tConn.Open();
                    string strSql = "SELECT LockDate FROM DealerInfo";
                    SqlCommand cmd = new SqlCommand(strSql, tConn);
                    // ExecuteScalar keeps only the first column of the first row, so with several
                    // DealerInfo rows a single LockDate is used; NullHandler.ToDateMin converts
                    // the raw object.
                    lockDate = NullHandler.ToDateMin(cmd.ExecuteScalar());
                    cmd.Dispose();
                }
                catch (Exception thisException)
                {
                    MessageBox.Show(thisException.Message);
                }
            }
            return lockDate; 
        }

        public static void FillInFilter(string controlName, string columnName, Type thisTypeOf, DataView thisView, Control.ControlCollection thisControlCollection)
        {

            DataTable tempDataTable = new DataTable();                                           // Create new data table
            DataColumn itemColumn = new DataColumn(columnName, thisTypeOf);     // Create new column
            tempDataTable.Columns.Add(itemColumn);                                          // Add column to data table

            DataColumn[] keys = new DataColumn[1];                                          // Create new proper column
            keys[0] = tempDataTable.Columns[columnName];                                 // Load proper column
            tempDataTable.PrimaryKey = keys;                                                // Set primary key
            // A ComboBox bound to a DataTable shows its DefaultView, so this sort sets the list
            // order, and the DBNull entry sorts ahead of every value.
            tempDataTable.DefaultView.Sort = columnName;                                 // Sort data table

            DataRow blankRow = tempDataTable.NewRow();                                      // Add blank row
            blankRow[columnName] = DBNull.Value;
            tempDataTable.Columns[columnName].AllowDBNull = true;
            tempDataTable.Rows.Add(blankRow);
 
            foreach(DataRowView myDataRow in thisView)                              // Go through DataSet
            {
                // Strings pass through UtilityCode.RemoveApostrophesFromString before they are
                // compared and stored, so the list holds that processed text; values of other
                // types are kept as they are.
                object thisValue = myDataRow[columnName] is string ? UtilityCode.RemoveApostrophesFromString(myDataRow[columnName].ToString()) : myDataRow[columnName];
                // Skips values whose text is empty, which covers DBNull since its ToString is
                // empty, and values already added, found by primary key. Example: a view holding
                // A, B, A and null gives the rows blank, A, B.
                if ((!string.IsNullOrEmpty(thisValue.ToString())) && (tempDataTable.Rows.Find(thisValue) == null))
                {
                    blankRow = tempDataTable.NewRow();
                    blankRow[columnName] = thisValue;
                    tempDataTable.Rows.Add(blankRow);
                }
            }
            // Takes the Gui object named controlName and assigns the controls DataSource nad DisplayMember property according to the columnName.
            // The tempDataTable object holds a blank row and each distinct value of the column in the view.
            Control ctrlToBeFilled = thisControlCollection[controlName];          // Find proper combobox
            
            // If controlName is not in the collection the indexer gives null, which fails this
            // test just as a non-ComboBox control does, so nothing is bound in either case.
            if (ctrlToBeFilled is ComboBox)
            {
                ((ComboBox)ctrlToBeFilled).DataSource = tempDataTable;              // Load tempDataTable into control/combobox
                ((ComboBox)ctrlToBeFilled).DisplayMember = columnName;           // Display correct column
            }
        }
          
        /// <summary>
        /// Replaces every apostrophe with a backtick, so O'Neil becomes O`Neil; a null argument
        /// throws NullReferenceException.
        /// </summary>
        public static string MakeIntoValidText(string ThisText)
        {
            //SQL injections, hackers use symbols to change order of statements.
            return ThisText.Replace("'", "`");        // SQL cannot handle single apostrophe
        }

        public static string GetProgramInfoField(string thisField)
        {
            string thisValue = "";
            SqlConnection gCon = new SqlConnection(UtilityCode.GetConnectionString());
            using (gCon)
            {
                try
                {
                    gCon.Open();
                    // The field name is wrapped in brackets with each closing bracket doubled, so
                    // a]b becomes [a]]b] and stays one identifier; the machine name goes in as a
                    // parameter.
                    string strSql = "SELECT [" + thisField.Replace("]", "]]") + "] FROM SkPrinters WHERE ComputerName = @ComputerName";
                    SqlCommand cmd = new SqlCommand(strSql, gCon);
                    cmd.Parameters.AddWithValue("@ComputerName", System.Environment.MachineName);
                    SqlDataReader myReader = cmd.ExecuteReader();
                    cmd.Dispose();
                    // Only the first matching row is read; with no row for this machine, or on any
                    // error, the empty string set at the start is returned.
                    if (myReader.Read())
                    {
                        thisValue = myReader[thisField].ToString();
                    }
                    myReader.Close();
                }
                catch
                {
                    MessageBox.Show("Read error: " + thisField + " Contact tech support.");
                }
            }
            return thisValue;
        }

        public static string SaveProgramInfoField( string thisField, string thisValue)
        {
            string strSql = "";
            string returnValue = "";
            SqlConnection gCon = new SqlConnection(UtilityCode.GetConnectionString());
            using (gCon)
            {
                try
                {
                    gCon.Open();
                    // Writes only this machine's row, quoting the column name the same way as
                    // GetProgramInfoField; if no row carries this ComputerName, nothing changes.
                    strSql = "UPDATE SkPrinters SET [" + thisField.Replace("]", "]]") + "]=@Value WHERE ComputerName = @ComputerName";
                    SqlCommand cmd = new SqlCommand(strSql, gCon);
                    cmd.Parameters.AddWithValue("@Value", thisValue);
                    cmd.Parameters.AddWithValue("@ComputerName", System.Environment.MachineName);
                    SqlDataReader myReader = cmd.ExecuteReader();
                    cmd.Dispose();
                    if (myReader.Read())
                    {
                        returnValue = myReader[thisField].ToString();
                    }
                    myReader.Close();
                }
                catch
                {
                    MessageBox.Show("Error saving ProgramInfo table for field: " + thisField);
                }
            }
            return returnValue;
        }


        public static string LookupFieldInTable(string ThisField, string thisTable, string Criteria)
        {
            string ThisValue = "";
            SqlConnection tConn = new SqlConnection(UtilityCode.GetConnectionString());
            using (tConn)
            {
                try
                {
                    tConn.Open();
                    // The statement is assembled from the arguments as given; an empty Criteria
                    // leaves out the WHERE clause, so the first row the server returns is used.
                    string MySql = "SELECT " + ThisField + " FROM " + thisTable;
                    if (Criteria != "")
                    {
                        MySql = MySql + " WHERE " + Criteria;
                    }
                    SqlCommand tCmd = new SqlCommand(MySql, tConn);
                    SqlDataReader tRdr = tCmd.ExecuteReader();
                    tCmd.Dispose();
                    if (tRdr.Read())
                    {
                        // The column is fetched by the ThisField text, so that argument must equal
                        // the result column's name; no row or an error yields an empty string.
                        ThisValue = tRdr[ThisField].ToString();
                    }
                    tRdr.Close();
                }
                catch
                {
                    MessageBox.Show("Error Reading " + thisTable + " table for field: " + ThisField);
                }
            }
            return ThisValue;
        }

        public static DataTable GetDataTable(string sql)
        {
            DataTable dataTable = new DataTable();
            SqlConnection mycon = new SqlConnection(UtilityCode.GetConnectionString());
            using (mycon)
            {
                try
                {
                    mycon.Open();
                    SqlCommand mycom = new SqlCommand(sql, mycon);
                    SqlDataReader reader = mycom.ExecuteReader();
                    // Load takes the schema and rows from the reader; on failure the message and
                    // stack trace are shown and the table is still returned, never null, holding
                    // whatever was loaded.
                    dataTable.Load(reader);
                    mycon.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error:" + ex.Message + "\n\n" + ex.StackTrace);
                }
            }
            return dataTable;
        }
    }          
}

/*
 * Reads and writes bank checks stored as a CheckHeader row with child CheckDetails rows, opening a
 * fresh SqlConnection in each method. SaveCheck inserts or updates a header and replaces its
 * details inside one transaction, while GetCheck loads one header and its details into the
 * instance fields. The other methods find neighbouring checks, pick free check numbers, set
 * cleared dates, build print data and delete checks. The static BankID is shared by every instance
 * and is overwritten by each GetCheck. Database errors are caught and shown in a MessageBox, so
 * callers get a default or partial result instead of an exception.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Text;
using Pelbeza;
using DataAccess;


namespace DataAccess
{
    /// <summary>
    /// An instance holds one loaded check: GetCheck fills the fields, and SaveCheck sets CheckID
    /// after an insert. None of the query or update methods read those fields back, so they can be
    /// called on any instance in any order.
    /// </summary>
    public class daCheck
    {

        /// <summary>
        /// Static, so the bank GetCheck reads for one check is what BankID returns on every
        /// instance. It holds the string form of the BankID column, while every method that takes a
        /// bank account takes it as an int.
        /// </summary>
        private static string _bankID;
        /// <summary>
        /// Set only by SaveCheck's insert branch, from the identity the INSERT creates, and reset
        /// to 0 when that insert's transaction rolls back. The update branch and GetCheck leave it
        /// unchanged.
        /// </summary>
        private int _checkID;
        private int _vendorID;
        /// <summary>
        /// Display name built by GetCheck's query. It is the vendor's name, or for a VendorID above
        /// 10000 an employee name in the form 'Last, First Middle'.
        /// </summary>
        private string _thisName;
        private DateTime _checkDate;
        private string _checkNumber;
        private decimal _checkTotal;
        /// <summary>
        /// GetCheck converts a NULL ClearedDate through NullHandler.ToDateMax, while CheckDate goes
        /// through ToDateMin, so a missing value in each field becomes a different helper value.
        /// </summary>
        private DateTime _clearedDate;
        /// <summary>
        /// GetCheck builds this table with CheckID, Amount, Memo, LedgerAccountID and ControlID
        /// columns. SaveCheck reads its input rows by AccountID, Amount, ControlID and Memo, so its
        /// column names differ from this table's LedgerAccountID.
        /// </summary>
        private DataTable _checkDetails;


        public static string BankID
        {
            get { return _bankID; }
            set { _bankID = value; }
        }

        public int CheckID
        {
            get { return _checkID; }
            set { _checkID = value; }
        }

        public int VendorID
        {
            get { return _vendorID; }
            set { _vendorID = value; }
        }

        
        public string ThisName
        {
            get { return _thisName; }
            set { _thisName = value; }
        }

        public DateTime CheckDate
        {
            get { return _checkDate; }
            set { _checkDate = value; }
        }

        public string CheckNumber
        {
            get { return _checkNumber; }
            set { _checkNumber = value; }
        }

        public decimal CheckTotal
        {
            get { return _checkTotal; }
            set { _checkTotal = value; }
        }

        public DateTime ClearedDate
        {
            get { return _clearedDate; }
            set { _clearedDate = value; }
        }

        public DataTable CheckDetails
        {
            get { return _checkDetails; }
            set { _checkDetails = value; }
        }

        public daCheck()
        {
        }

        /// <summary>
        /// Returns one row per check of the given bank account whose number, read as an integer,
        /// lies in the inclusive range fromCheckNumber to toCheckNumber. Rows come sorted by that
        /// integer and are shaped for printing. For example, 1001 to 1003 yields checks 1001, 1002
        /// and 1003. A check number such as 'V12' makes the CASE yield NULL, so that check drops
        /// out of both the filter and the range.
        /// </summary>
        public DataView GetChecksToPrint(int checkingAccountID, int fromCheckNumber, int toCheckNumber)
        {
            // The columns are defined before the query runs, so the caller always gets this shape,
            // even when the query matches nothing or fails.
            DataTable dt = new DataTable();
            dt.Columns.Add("VendorName", typeof(string));
            dt.Columns.Add("VendorStreet", typeof(string));
            dt.Columns.Add("VendorCityStateZip", typeof(string));
            dt.Columns.Add("CheckNumber", typeof(string));
            dt.Columns.Add("CheckDate", typeof(DateTime));
            dt.Columns.Add("CheckTotal", typeof(Double));
            dt.Columns.Add("CheckTotalInWords", typeof(string));
            dt.Columns.Add("CheckMemoFirst", typeof(string));
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                myConnection.Open();
                // VendorID is split at 10000: values of 10000 and above take name and address from
                // Employees, smaller ones from Vendors. Both tables are LEFT JOINed, so a missing
                // match yields NULL fields instead of dropping the check. CheckTotal is the sum of
                // the check's detail amounts, and CheckMemoFirst is a TOP 1 memo with no ORDER BY,
                // so it is whichever detail row the server returns first.
                string sqlString = @"SELECT ch.CheckID, ch.CheckNumber, ch.CheckDate, 
                                CASE
                                    WHEN ch.VendorID >=10000 THEN em.FirstName + ' ' + em.LastName
                                    WHEN ch.VendorID <10000 THEN ve.VendorName
                                END AS VendorName,
                                CASE
                                    WHEN ch.VendorID >=10000 THEN em.Street
                                    WHEN ch.VendorID <10000 THEN ve.Street
                                END AS Street,
                                CASE
                                    WHEN ch.VendorID >=10000 THEN em.City
                                    WHEN ch.VendorID <10000 THEN ve.City
                                END AS City,
                                CASE
                                    WHEN ch.VendorID >=10000 THEN em.State
                                    WHEN ch.VendorID <10000 THEN ve.State
                                END AS State,
                                CASE
                                    WHEN ch.VendorID >=10000 THEN em.Zip
                                    WHEN ch.VendorID <10000 THEN ve.Zip
                                END AS Zip,
                                (SELECT SUM(cd.Amount) FROM CheckDetails cd WHERE cd.CheckID = ch.CheckID) AS CheckTotal,
                                (SELECT TOP 1 cd.Memo FROM CheckDetails cd WHERE cd.CheckID = ch.CheckID) AS CheckMemoFirst
                                FROM CheckHeader ch                                
                                LEFT JOIN Vendors ve ON ch.VendorID = ve.VendorID
                                LEFT JOIN Employees em ON ch.VendorID = em.EmployeeID
                                WHERE BankID = @BankID
                                AND CASE WHEN ISNUMERIC(ch.CheckNumber) = 1 THEN CAST(ch.CheckNumber AS INTEGER) END BETWEEN @FromNumber AND @ToNumber
                                ORDER BY CASE WHEN ISNUMERIC(ch.CheckNumber) = 1 THEN CAST(ch.CheckNumber AS INTEGER) END";
                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                // checkingAccountID is matched against CheckHeader.BankID, the same column the
                // other methods filter through their bankID parameter.
                myCommand.Parameters.AddWithValue("@BankID", checkingAccountID);
                myCommand.Parameters.AddWithValue("@FromNumber", fromCheckNumber);
                myCommand.Parameters.AddWithValue("@ToNumber", toCheckNumber);

                SqlDataReader myReader = myCommand.ExecuteReader();
                int kount = 1;
                while (myReader.Read())
                {

                    DataRow row = dt.NewRow();
                    row["VendorName"] = NullHandler.MyToString(myReader["VendorName"]);
                    row["VendorStreet"] = NullHandler.MyToString(myReader["Street"]);
                    // The city line is built only when a street exists, so a payee with a city but
                    // an empty street prints both address lines blank. For example, City 'X',
                    // State 'Y' and Zip '12345' give 'X, Y 12345'.
                    if (NullHandler.MyToString(myReader["Street"]) != "")
                        row["VendorCityStateZip"] = NullHandler.MyToString(myReader["City"]) + ", " + 
                                                    NullHandler.MyToString(myReader["State"]) + " " + NullHandler.MyToString(myReader["Zip"]);
                    else
                        row["VendorCityStateZip"] = "";                        
                    row["CheckNumber"] = NullHandler.MyToString(myReader["CheckNumber"]);
                    row["CheckDate"] = NullHandler.ToDateMin(myReader["CheckDate"]);
                    // The table column holds the total as a Double, but the spoken amount is made
                    // from the decimal value, so the words never pass through floating point. A
                    // check with no detail rows gets a NULL sum, which goes through the
                    // NullHandler conversions like any other value.
                    row["CheckTotal"] = NullHandler.ToDouble(myReader["CheckTotal"]);                    
                    row["CheckTotalInWords"] = NumberToText.Convert(NullHandler.ToDecimal(myReader["CheckTotal"]));
                    row["CheckMemoFirst"] = NullHandler.MyToString(myReader["CheckMemoFirst"]);
                    kount++;
                    dt.Rows.Add(row);
                }
                myReader.Close();
                myCommand.Dispose();

            }
            catch (Exception ex)
            {
                // The error is only shown. The method still returns the view, holding whatever
                // rows were added before the failure.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return dt.DefaultView;
        }

        /// <summary>
        /// Sets or clears one check's ClearedDate. A status of true writes clearedDate, and false
        /// writes NULL, so the check reads as uncleared again.
        /// </summary>
        public void UpdateClearedStatus(bool status, int checkID, DateTime clearedDate)
        {
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                string sqlString;
                if (status)
                {
                    sqlString = @"UPDATE CheckHeader SET ClearedDate = @ClearedDate 
                                WHERE CheckID = @CheckID";
                }
                else
                {
                    sqlString = @"UPDATE CheckHeader SET ClearedDate = NULL 
                                WHERE CheckID = @CheckID";
                }
                
                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                // @ClearedDate is added in both cases. The NULL statement does not reference it,
                // so clearedDate has no effect when status is false.
                myCommand.Parameters.AddWithValue("@ClearedDate", clearedDate);
                myCommand.Parameters.AddWithValue("@CheckID", checkID);

                myCommand.ExecuteNonQuery();
                myCommand.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Marks or unmarks as cleared every CheckHeader row whose CheckDate lies between startDate
        /// and endDate inclusive. The statements have no BankID condition, so checks of all bank
        /// accounts in the range change. Marking stamps endDate as the cleared date on every
        /// matched check: a range from the 1st to the 31st gives each check the 31st.
        /// </summary>
        public void MarkAll(DateTime startDate, DateTime endDate, bool status)
        {
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                string sqlString;
                if (status)
                {
                    // BETWEEN compares full datetime values. A check dated on endDate's day, but
                    // with a time of day after endDate's time, falls outside the range.
                    sqlString = @"UPDATE CheckHeader SET ClearedDate = @EndDate 
                                WHERE CheckDate BETWEEN @StartDate AND @EndDate";
                }
                else
                {
                    sqlString = @"UPDATE CheckHeader SET ClearedDate = NULL 
                                WHERE CheckDate BETWEEN @StartDate AND @EndDate";
                }

                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@StartDate", startDate);
                myCommand.Parameters.AddWithValue("@EndDate", endDate);

                myCommand.ExecuteNonQuery();
                myCommand.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// A checkID of 0 means a new check: the header is inserted, its identity is captured, and
        /// the detail rows are bulk-copied. Any other checkID updates that header, deletes all of
        /// its details and bulk-copies the new set, so saved details always replace the old ones
        /// rather than merge with them. In both branches a failure rolls back the single
        /// transaction, undoing the header and detail changes together.
        /// </summary>
        public void SaveCheck(int checkID, int bankID, int vendorID, string checkNumber,
            DateTime checkDate, DataTable checkDetail)
        {
            if (checkID == 0)
            {   
                // new Check
                // insert to CheckHeader then copy the newly genearted checkid to CheckDetail
                DateTime tag = DateTime.Now;
                // SCOPE_IDENTITY yields the identity created by this INSERT in the same batch, and
                // the @CheckID output parameter returns it. Tag records the local time of the
                // save.
                string sqlString = @"INSERT INTO CheckHeader  
                (BankID, VendorID, CheckNumber, CheckDate,Tag)
                VALUES
                (@BankID, @VendorID, @CheckNumber, @CheckDate, @Tag)
                SET @CheckID = SCOPE_IDENTITY()";

                SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    myConnection.Open();
                   
                    
                    // The transaction begins before any command, so the header insert and the
                    // detail bulk copy commit or roll back together. Every command on this
                    // connection must then be given this transaction.
                    SqlTransaction transactionObject = myConnection.BeginTransaction();
                    
                    SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                    myCommand.Transaction = transactionObject;
                                      
                    try
                    {
                        SqlParameter checkIdParameter = new SqlParameter("@CheckID", SqlDbType.Int);
                        checkIdParameter.Direction = ParameterDirection.Output;
                        // Add parameters
                        myCommand.Parameters.Add(checkIdParameter);
                        myCommand.Parameters.AddWithValue("@BankID", bankID);
                        myCommand.Parameters.AddWithValue("@VendorID", vendorID);
                        myCommand.Parameters.AddWithValue("@CheckNumber", checkNumber);
                        myCommand.Parameters.AddWithValue("@CheckDate", checkDate);
                        myCommand.Parameters.AddWithValue("@Tag", tag);
                        myCommand.ExecuteNonQuery();

                        // The new identity goes into _checkID before the details are built,
                        // because each detail row needs it as its CheckID.
                        _checkID = (int)(checkIdParameter.Value);
                       
                        // save details here
                        DataTable dtDetails = new DataTable();
                        dtDetails.Columns.Add("CheckID", typeof(int));
                        dtDetails.Columns.Add("Amount", typeof(decimal));
                        dtDetails.Columns.Add("Memo", typeof(string));
                        dtDetails.Columns.Add("LedgerAccountID", typeof(int));
                        dtDetails.Columns.Add("ControlID", typeof(int));                    

                        // Rows whose Amount converts to an empty string through
                        // NullHandler.MyToString are skipped, so blank lines never become detail
                        // records. The source AccountID column is written to LedgerAccountID.
                        for (int i = 0; i <= checkDetail.Rows.Count - 1; i++)
                        {
                            if (NullHandler.MyToString(checkDetail.Rows[i]["Amount"]) != "")
                            {
                                DataRow row;
                                row = dtDetails.NewRow();
                                row["CheckID"] = _checkID;
                                row["LedgerAccountID"] = NullHandler.ToInt32(checkDetail.Rows[i]["AccountID"]);
                                // Amount is assigned as text and the decimal column converts it. A
                                // non-numeric amount therefore throws here and the whole save
                                // rolls back.
                                row["Amount"] = checkDetail.Rows[i]["Amount"].ToString();
                                row["ControlID"] = NullHandler.ToInt32(checkDetail.Rows[i]["ControlID"]);
                                row["Memo"] = checkDetail.Rows[i]["Memo"].ToString();
                                dtDetails.Rows.Add(row);
                            }
                        }
                        // The bulk copy must be given the open transaction, because the connection
                        // already has one pending and the copy has to commit with the header
                        // insert. Columns are mapped by name, so the column order of dtDetails
                        // does not need to match the table's.
                        using (SqlBulkCopy s = new SqlBulkCopy(myConnection, SqlBulkCopyOptions.Default, transactionObject))
                        {
                            s.DestinationTableName = "dbo.CheckDetails";
                            SqlBulkCopyColumnMapping Map1 = new SqlBulkCopyColumnMapping("CheckID", "CheckID");
                            s.ColumnMappings.Add(Map1);
                            SqlBulkCopyColumnMapping Map2 = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            s.ColumnMappings.Add(Map2);
                            SqlBulkCopyColumnMapping Map3 = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            s.ColumnMappings.Add(Map3);
                            SqlBulkCopyColumnMapping Map4 = new SqlBulkCopyColumnMapping("Amount", "Amount");
                            s.ColumnMappings.Add(Map4);
                            SqlBulkCopyColumnMapping Map5 = new SqlBulkCopyColumnMapping("Memo", "Memo");
                            s.ColumnMappings.Add(Map5);
                            try
                            {
                                // The inner catch shows the server's message and rethrows, so the
                                // outer handler still rolls back. The user then sees two messages.
                                s.WriteToServer(dtDetails);
                            }
                            catch (System.Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show(ex.Message);
                                throw;
                            }
                        }                        
                        
                        // Commit is reached only after both the header insert and the bulk copy
                        // succeed.
                        transactionObject.Commit();
                    }
                    catch
                    {
                        // Any failure inside the transaction undoes the insert and resets _checkID
                        // to 0, so CheckID reads 0 after a failed new check.
                        System.Windows.Forms.MessageBox.Show("Transaction failed");
                        transactionObject.Rollback();
                        _checkID = 0;
                    }
                }
                catch
                {
                    // Reached for failures outside the inner try, such as opening the connection,
                    // beginning the transaction, or a Rollback that throws.
                    System.Windows.Forms.MessageBox.Show("Connection failed");
                }
                finally
                {
                    myConnection.Close();
                }
            }
            else
            {
                // The update writes bank, vendor, number and date only, so Tag and ClearedDate
                // keep their stored values.
                string sqlString = @"UPDATE CheckHeader  
                SET BankID = @BankID, 
                VendorID =@VendorID,
                CheckNumber = @CheckNumber,
                CheckDate = @CheckDate
                WHERE CheckID = @CheckID";

                SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    myConnection.Open();
                    //create a transaction and commands
                    SqlTransaction transactionObject = myConnection.BeginTransaction();
                    
                    SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                    myCommand.Transaction = transactionObject;
                    try
                    {
                        myCommand.Parameters.AddWithValue("@CheckID", checkID);
                        myCommand.Parameters.AddWithValue("@BankID", bankID);
                        myCommand.Parameters.AddWithValue("@VendorID", vendorID);
                        myCommand.Parameters.AddWithValue("@CheckNumber", checkNumber);
                        myCommand.Parameters.AddWithValue("@CheckDate", checkDate);
                        myCommand.ExecuteNonQuery();
                        
                        // Deleting every existing detail before the bulk copy makes the save a
                        // full replacement. Because the delete runs in the same transaction, a
                        // failed copy brings the old details back on rollback.
                        string sqlDelete = @"DELETE FROM CheckDetails  
                        WHERE CheckID = @CheckID";
                        SqlCommand myCommand1 = new SqlCommand(sqlDelete, myConnection);
                        myCommand1.Parameters.AddWithValue("@CheckID", checkID);
                        // The transaction has to be set on each command explicitly. Without it,
                        // ExecuteNonQuery fails, because the connection has a pending local
                        // transaction.
                        myCommand1.Transaction = transactionObject;
                        myCommand1.ExecuteNonQuery();

                        // save details here
                        DataTable dtDetails = new DataTable();
                        dtDetails.Columns.Add("CheckID", typeof(int));
                        dtDetails.Columns.Add("Amount", typeof(decimal));
                        dtDetails.Columns.Add("Memo", typeof(string));
                        dtDetails.Columns.Add("LedgerAccountID", typeof(int));
                        dtDetails.Columns.Add("ControlID", typeof(int));

                        for (int i = 0; i <= checkDetail.Rows.Count - 1; i++)
                        {
                            if (NullHandler.MyToString(checkDetail.Rows[i]["Amount"]) != "")
                            {
                                DataRow row;
                                row = dtDetails.NewRow();
                                // Details are tied to the passed checkID, since the update branch
                                // produces no new identity.
                                row["CheckID"] = checkID;
                                row["LedgerAccountID"] = NullHandler.ToInt32(checkDetail.Rows[i]["AccountID"]);
                                row["Amount"] = checkDetail.Rows[i]["Amount"].ToString();
                                row["ControlID"] = NullHandler.ToInt32(checkDetail.Rows[i]["ControlID"]);
                                row["Memo"] = checkDetail.Rows[i]["Memo"].ToString();
                                dtDetails.Rows.Add(row);
                            }
                        }
                        using (SqlBulkCopy s = new SqlBulkCopy(myConnection,SqlBulkCopyOptions.Default,transactionObject))
                        {
                            s.DestinationTableName = "dbo.CheckDetails";
                            SqlBulkCopyColumnMapping Map1 = new SqlBulkCopyColumnMapping("CheckID", "CheckID");
                            s.ColumnMappings.Add(Map1);
                            SqlBulkCopyColumnMapping Map2 = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            s.ColumnMappings.Add(Map2);
                            SqlBulkCopyColumnMapping Map3 = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            s.ColumnMappings.Add(Map3);                        
                            SqlBulkCopyColumnMapping Map4 = new SqlBulkCopyColumnMapping("Amount", "Amount");
                            s.ColumnMappings.Add(Map4);
                            SqlBulkCopyColumnMapping Map5 = new SqlBulkCopyColumnMapping("Memo", "Memo");
                            s.ColumnMappings.Add(Map5);
                            try
                            {
                                s.WriteToServer(dtDetails);
                            }
                            catch (System.Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show(ex.Message);
                                throw;
                            }
                        }

                        transactionObject.Commit();
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show("Transaction failed");
                        // Unlike the insert branch, a failure here leaves _checkID unchanged.
                        transactionObject.Rollback();
                    }
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Connection failed");
                }
                finally
                {
                    myConnection.Close();
                }
            }
                
        }

        /// <summary>
        /// Reports whether the bank account already has a check with exactly this CheckNumber text.
        /// ExecuteScalar returns null when no row matches, and otherwise the first column of the
        /// first row. Matching is on the string, so '0100' and '100' count as different numbers.
        /// The result stays false when the query throws.
        /// </summary>
        public bool FindCheckNumber(int bankID, string checkNumber)
        {
            bool exists = false;
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                string sqlString = @"SELECT BankID, CheckNumber FROM CheckHeader 
                WHERE BankID = @BankID AND CheckNumber = @CheckNumber";

                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                myCommand.Parameters.AddWithValue("@CheckNumber", checkNumber);
                if (myCommand.ExecuteScalar() != null)
                {
                    exists = true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return exists;
        }

        /// <summary>
        /// Returns a two-item ArrayList: the CheckNumber and CheckDate of the account's highest
        /// numeric check. Checks are ranked by integer value, so '100' outranks '99', and
        /// non-numeric check numbers are ignored. With no numeric checks, the pair is the string
        /// '1' and today's date. After an error the list can be empty, so indexing into it can
        /// fail.
        /// </summary>
        public ArrayList GetLastCheckNumberAndDate(int bankID)
        {
            ArrayList values = new ArrayList();
            string sqlString = @"SELECT TOP 1 CheckNumber, CheckDate
                         FROM CheckHeader    
                         WHERE BankID = @BankID 
                         AND ISNUMERIC(CheckNumber) =1 
                            ORDER BY CAST(CheckNumber AS INTEGER) DESC";
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);

                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    myReader.Read();
                    // The reader's raw objects are stored, so the number keeps the column's own
                    // type and a NULL CheckDate arrives as DBNull.
                    values.Add(myReader["CheckNumber"]);
                    values.Add(myReader["CheckDate"]);
                    myReader.Close();
                }
                else
                {
                    values.Add("1");
                    values.Add(DateTime.Today);
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return values;
        }

        /// <summary>
        /// Converts var with NullHandler.ToInt32, then counts upward and returns the first number
        /// that no check of this bank account uses, compared as text. For example, var '1005' with
        /// 1006 taken and 1007 free returns 1007. On a database error the loop stops, and the last
        /// number tried is returned unchecked.
        /// </summary>
        public int GetNextCheckNumber(string var, int bankID)
        {
            int initialCheckNumber = NullHandler.ToInt32(var);
            int nextCheckNumber = initialCheckNumber;
            
            string sqlString = "";
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand;
                Boolean exists = true;

                while (exists)
                {
                    // The increment comes before the first query, so var itself is never returned,
                    // even when it is free.
                    nextCheckNumber++;
                    sqlString = @"SELECT COUNT(*)
                         FROM CheckHeader    
                         WHERE BankID = @BankID 
                         AND CheckNumber = @CheckNumber";
                    myCommand = new SqlCommand(sqlString, myConnection);
                    myCommand.Parameters.AddWithValue("@BankID", bankID);
                    // The candidate is compared as its plain integer text, so a stored '01007'
                    // does not block 1007.
                    myCommand.Parameters.AddWithValue("@CheckNumber", nextCheckNumber.ToString());
                    if (NullHandler.ToInt32(myCommand.ExecuteScalar()) == 0)
                    {
                        exists = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            // Three beeps sound only when the first candidate, var plus one, was already used. For
            // example, var 1005 returning 1007 beeps, while returning 1006 does not.
            if (nextCheckNumber > (initialCheckNumber + 1))
            {
                UtilityCode.BeepNoData();
                UtilityCode.BeepNoData();
                UtilityCode.BeepNoData();
            }
            return nextCheckNumber;

        }

        /// <summary>
        /// Reduces the text with UtilityCode.JustNumbers, then returns the ID of the same bank
        /// account's check whose integer number is the largest below it. If the reduced text is
        /// empty, the highest-numbered check is taken instead. That query has no TOP 1, but
        /// ExecuteScalar reads only the first row, so the effect is the same. Example: numbers 98,
        /// 99 and 101 with input '100' return the ID of 99.
        /// </summary>
        public int GetPreviousCheckID(int bankID, string checkNumber)
        {
            int checkID = 0;            
            checkNumber = UtilityCode.JustNumbers(checkNumber);
            string sqlString;
            if (checkNumber == "")
            {
                sqlString = @"SELECT CheckID FROM CheckHeader 
                        WHERE BankID = @BankID 
                            AND ISNUMERIC(CheckNumber) =1
                                ORDER BY CAST(CheckNumber AS INTEGER) DESC";
            }
            else
            {
                sqlString = @"SELECT TOP 1 CheckID FROM CheckHeader 
                        WHERE BankID = @BankID 
                            AND ISNUMERIC(CheckNumber) =1
                            AND CAST(CheckNumber AS INTEGER) < @CheckNumber
                                ORDER BY CAST(CheckNumber AS INTEGER) DESC";
            }
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                // The number is passed as a string and compared with the INT cast, so SQL Server
                // converts it to an integer. In the empty case the parameter is sent but not used.
                myCommand.Parameters.AddWithValue("@CheckNumber", checkNumber);
                
                // When nothing matches, ExecuteScalar returns null, and whatever
                // NullHandler.ToInt32 makes of it is returned. The result also stays 0 when the
                // query throws.
                checkID = NullHandler.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return checkID;
        }

        /// <summary>
        /// The mirror of GetPreviousCheckID: it returns the check with the smallest integer number
        /// above the given one, searching in ascending order. An empty number after JustNumbers
        /// again yields the highest-numbered check, so both methods start from the last check in
        /// that case. Example: numbers 98, 99 and 101 with input '100' return the ID of 101.
        /// </summary>
        public int GetNextCheckID(int bankID, string checkNumber)
        {
            int checkID = 0;
            checkNumber = UtilityCode.JustNumbers(checkNumber);
            string sqlString;
            if (checkNumber == "")
            {
                sqlString = @"SELECT TOP 1 CheckID FROM CheckHeader 
                        WHERE BankID = @BankID 
                            AND ISNUMERIC(CheckNumber) =1
                                ORDER BY CAST(CheckNumber AS INTEGER) DESC";
            }
            else
            {
                sqlString = @"SELECT TOP 1 CheckID FROM CheckHeader 
                            WHERE BankID = @BankID 
                                AND ISNUMERIC(CheckNumber) =1
                                AND CAST(CheckNumber AS INTEGER) > @CheckNumber
                                    ORDER BY CAST(CheckNumber AS INTEGER) ASC";
            }
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                myCommand.Parameters.AddWithValue("@CheckNumber", checkNumber);

                checkID = NullHandler.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return checkID;
        }

        /// <summary>
        /// Loads one check into this instance: first the header (bank, vendor, display name, number
        /// and dates), then its detail rows into CheckDetails. The two parts use separate
        /// connections and separate catches, so a header failure still lets the details load. Each
        /// call also changes the static BankID seen by every instance.
        /// </summary>
        public void GetCheck(int checkID)
        {
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            string sqlString;
            SqlCommand myCommand;
            SqlDataReader myReader;
            try
            {
                myConnection.Open();
                // header - to include Cleared Date
                sqlString = @"SELECT CheckHeader.BankID, CheckHeader.VendorID, 
                                             CheckHeader.CheckNumber, CheckHeader.CheckDate,
                                             CheckHeader.ClearedDate, 
                                             CASE 
                                                WHEN CheckHeader.VendorID > 10000 THEN
                                                    (COALESCE(Employees.LastName, '') + ', ' + COALESCE(Employees.FirstName, '') 
                                                        + ' ' + COALESCE(Employees.MiddleName, ''))
                                                ELSE Vendors.VendorName 
                                             END AS ThisName
                                             FROM CheckHeader 
                                             LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                                             LEFT OUTER JOIN Employees ON CheckHeader.VendorID = Employees.EmployeeID
                                             WHERE CheckHeader.CheckID = @CheckID";
                // This name rule sends a VendorID above 10000 to Employees, so VendorID 10000
                // itself reads from Vendors, while GetChecksToPrint treats 10000 and above as
                // employees. COALESCE keeps a missing first, middle or last name from turning the
                // whole name NULL.
                myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@CheckID", checkID);
                // CommandBehavior.CloseConnection makes closing the reader close this connection
                // too. This block has no finally, so the connection is closed only through the
                // reader.
                myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                // The result of Read is not checked. When no header matches, the first field
                // access throws, the message is shown, and the header fields keep their earlier
                // values.
                myReader.Read();
                // Stored as text in the static field, so it becomes the bank of the last loaded
                // check for every instance.
                _bankID = myReader["BankID"].ToString();
                _vendorID = NullHandler.ToInt32(myReader["VendorID"]);
                _thisName = myReader["ThisName"].ToString();
                _checkNumber = myReader["CheckNumber"].ToString();
                _checkDate = NullHandler.ToDateMin(myReader["CheckDate"]);
                _clearedDate = NullHandler.ToDateMax(myReader["ClearedDate"]);
                myReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // details
            SqlConnection myConnection1 = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection1.Open();
                string sqlString1 = @"SELECT * FROM CheckDetails WHERE CheckID = @CheckID";
                SqlCommand myCommand1 = new SqlCommand(sqlString1, myConnection1);
                myCommand1.Parameters.AddWithValue("@CheckID", checkID);

                // Each call creates a new table, so a reference to an earlier CheckDetails table
                // no longer reflects the current check.
                _checkDetails = new DataTable();
                _checkDetails.Columns.Add("CheckID", typeof(int));
                _checkDetails.Columns.Add("Amount", typeof(decimal));
                _checkDetails.Columns.Add("Memo", typeof(string));
                _checkDetails.Columns.Add("LedgerAccountID", typeof(int));
                _checkDetails.Columns.Add("ControlID", typeof(int));

                SqlDataReader myReader1 = myCommand1.ExecuteReader(CommandBehavior.CloseConnection);
                while (myReader1.Read())
                {
                    DataRow row;
                    row = _checkDetails.NewRow();
                    // Values are copied as read, except ControlID, which is passed through
                    // NullHandler.MyToString as text and converted by the int column.
                    row["CheckID"] = myReader1["CheckID"];
                    row["Amount"] = myReader1["Amount"];
                    row["Memo"] = myReader1["Memo"];
                    row["LedgerAccountID"] = myReader1["LedgerAccountID"];
                    row["ControlID"] = NullHandler.MyToString(myReader1["ControlID"]);
                    _checkDetails.Rows.Add(row);
                }
                myReader1.Close();


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the header that matches both bankID and checkID, then every detail row of
        /// checkID, as two separate statements with no transaction. The detail delete filters on
        /// CheckID alone, so details are removed even when bankID matched no header.
        /// </summary>
        public void DeleteCheck(int bankID, int checkID)
        {
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                string sqlString = @"DELETE FROM CheckHeader WHERE BankID = @BankID 
                                AND CheckID = @CheckHeaderID";
                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                myCommand.Parameters.AddWithValue("@CheckHeaderID", checkID);
                myCommand.ExecuteNonQuery();

                sqlString = @"DELETE FROM CheckDetails WHERE CheckID = @CheckDetailsID";
                // The command is reused, so its earlier @BankID and @CheckHeaderID parameters stay
                // in the collection and are sent, unused, with the detail delete.
                myCommand.CommandText = sqlString;
                myCommand.Parameters.AddWithValue("@CheckDetailsID", checkID);
                myCommand.ExecuteNonQuery();
                

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        /// <summary>
        /// Returns the chart-of-accounts name of the check's bank account by joining
        /// CheckHeader.BankID to LedgerAccountID. When no name comes back, the check is reassigned
        /// in the database to LedgerAccountMapping.DefaultChecking, and that account's name is
        /// returned, so this read can also write. A checkID with no header row takes the same path:
        /// the UPDATE changes nothing, but the default name is still returned.
        /// </summary>
        public string GetCheckingAccountName(int checkID)
        {
            string ledgerAccountName = "";

            string sqlString = @"SELECT ca.LedgerAccountName
                           FROM ChartOfAccounts ca
                           INNER JOIN CheckHeader ch ON ca.LedgerAccountID = ch.BankID
                           WHERE ch.CheckID = @CheckID";
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@CheckID", checkID);

                ledgerAccountName = NullHandler.MyToString(myCommand.ExecuteScalar());
                if (string.IsNullOrEmpty(ledgerAccountName))
                {
                    daLedger daledger = new daLedger();
                    int defaultChecking = LedgerAccountMapping.DefaultChecking;
                    string ledgerName = daledger.GetLedgerAccountName(defaultChecking);
                    sqlString = @"UPDATE CheckHeader SET BankID = @BankID WHERE CheckID = @CheckID";
                    // The reused command already carries @CheckID, so only @BankID needs adding
                    // for the UPDATE.
                    myCommand.CommandText = sqlString;
                    myCommand.Parameters.AddWithValue("@BankID", defaultChecking);
                    myCommand.ExecuteNonQuery();
                    ledgerAccountName = ledgerName;
                }
                myCommand.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return ledgerAccountName;
        }

        /// <summary>
        /// Returns the check's BankID, the ledger account ID of its bank, converted through
        /// NullHandler.ToInt32. The result stays 0 when the query throws.
        /// </summary>
        public int GetCheckingAccountID(int checkID)
        {
            int ledgerAccountID = 0;

            string sqlString = @"SELECT BankID FROM CheckHeader WHERE CheckID = @CheckID";
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@CheckID", checkID);

                ledgerAccountID = NullHandler.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return ledgerAccountID;
        }

        /// <summary>
        /// Runs the same query as GetCheckingAccountID, so both methods return the same value for a
        /// given checkID.
        /// </summary>
        public int GetBankID(int checkID)
        {
            int bankID = 0;

            string sqlString = @"SELECT BankID 
                            FROM CheckHeader
                            WHERE CheckID = @CheckID";
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@CheckID", checkID);

                bankID = NullHandler.ToInt32(myCommand.ExecuteScalar());


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return bankID;
        }

        /// <summary>
        /// Looks up a check by bank account and exact CheckNumber text. If the number is
        /// duplicated, ExecuteScalar takes whichever row comes first. The result stays 0 when the
        /// query throws.
        /// </summary>
        public int GetCheckID(int bankID, string checkNumber)
        {
            int checkID = 0;

            string sqlString = @"SELECT CheckID 
                            FROM CheckHeader
                            WHERE BankID = @BankID 
                                AND CheckNumber = @CheckNumber";
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                myCommand.Parameters.AddWithValue("@CheckNumber", checkNumber);

                checkID = NullHandler.ToInt32(myCommand.ExecuteScalar());


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return checkID;
        }


        /// <summary>
        /// Returns the latest ClearedDate among the given bank account's checks, matching
        /// ledgerAccountID against BankID. SQL Server sorts NULLs last in descending order, so
        /// uncleared checks are passed over while any cleared one exists. If the converted value
        /// equals UtilityCode.MinDate, as when no cleared date is found, today's date is returned.
        /// It is also today when the query throws.
        /// </summary>
        public DateTime GetLastClearedDate(int ledgerAccountID)
        {
            DateTime lastClearedDate = DateTime.Today;

            string sqlString = @"SELECT TOP 1 ClearedDate
                            FROM CheckHeader
                            WHERE BankID = @BankID 
                            ORDER BY ClearedDate DESC";
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sqlString, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", ledgerAccountID);

                lastClearedDate = NullHandler.ToDateMin(myCommand.ExecuteScalar());
                if (lastClearedDate == UtilityCode.MinDate)
                {
                    lastClearedDate = DateTime.Today;
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return lastClearedDate;
        }

    }
}

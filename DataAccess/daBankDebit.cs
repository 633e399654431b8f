/*
 * Reads and writes bank debits stored as one BankDebitHeader row plus any number of
 * BankDebitDetails rows keyed by BankDebitID, and reports every database error in a message box
 * instead of passing it to the caller. SaveBankDebit inserts or replaces a header and its details
 * inside one transaction, bulk-copying the detail rows, while GetBankDebit loads a header into the
 * instance fields and its details into a DataTable. The remaining methods each open their own
 * connection from UtilityCode.GetConnectionString for one job: setting or clearing ClearedDate,
 * stepping to the previous or next debit of a bank by ID, looking up names and IDs, and deleting.
 * No method holds a connection open between calls.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using Pelbeza;

namespace DataAccess
{
    public class daBankDebit
    {
        /// <summary>
        /// Static, so the bank loaded by the latest GetBankDebit call on any instance is the value
        /// every instance and the static BankID property see.
        /// </summary>
        private static int _bankID;
        /// <summary>
        /// Set by SaveBankDebit's insert branch to the new identity, or back to 0 when that
        /// transaction rolls back; the update branch and GetBankDebit leave it unchanged.
        /// </summary>
        private int _bankDebitID;
        private DateTime _bankDebitDate;
        /// <summary>
        /// Filled by GetBankDebit through NullHandler.ToDateMax, so a NULL ClearedDate in the
        /// database arrives as whatever that helper returns rather than as a null.
        /// </summary>
        private DateTime _clearedDate;
        private decimal _bankDebitTotal;
        /// <summary>
        /// Built fresh by GetBankDebit with a VendorID column that SaveBankDebit neither reads nor
        /// writes.
        /// </summary>
        private DataTable _bankDebitDetails;

        /// <summary>
        /// Static wrapper over _bankID; setting it changes the bank ID seen by all instances.
        /// </summary>
        public static int BankID
        {
            get { return _bankID; }
            set { _bankID = value; }
        }

        public int BankDebitID
        {
            get { return _bankDebitID; }
            set { _bankDebitID = value; }
        }

        public DateTime BankDebitDate
        {
            get { return _bankDebitDate; }
            set { _bankDebitDate = value; }
        }

        public DateTime ClearedDate
        {
            get { return _clearedDate; }
            set { _clearedDate = value; }
        }

        public decimal BankDebitTotal
        {
            get { return _bankDebitTotal; }
            set { _bankDebitTotal = value; }
        }

        public DataTable BankDebitDetails
        {
            get { return _bankDebitDetails; }
            set { _bankDebitDetails = value; }
        }

        public daBankDebit()
        {

        }

        /// <summary>
        /// Chooses insert when bankDebitID is 0 and update for any other value; in both cases the
        /// header write, the detail writes and the commit share one transaction, so a failure at
        /// any step leaves neither header nor detail changes in the database. bankDebitDetails must
        /// carry Amount, LedgerAccountID, RefNumber, Memo and ControlID columns, or the column
        /// lookups throw and the transaction rolls back.
        /// </summary>
        public void SaveBankDebit(int bankDebitID, int bankID, DateTime bankDebitDate,
            DataTable bankDebitDetails)
        {
            //--Insert bank debit
            if (bankDebitID == 0)
            {
                // Stored in the header's Tag column as the local time of the insert.
                DateTime tag = DateTime.Now;
                // One batch inserts the header and copies SCOPE_IDENTITY into the @BankDebitID
                // output parameter, so the new key comes back without a second query and is not
                // affected by identities created in other scopes.
                string sql = @"INSERT INTO BankDebitHeader  
                (BankID, BankDebitDate, Tag)
                VALUES
                (@BankID, @BankDebitDate, @Tag)
                SET @BankDebitID = SCOPE_IDENTITY()";

                SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());

                try
                {
                    myConnection.Open();
                    // The transaction is begun before any command runs; every later command and
                    // the bulk copy must be given it, because a command on a connection with an
                    // open transaction cannot run outside it.
                    SqlTransaction myTransaction = myConnection.BeginTransaction();
                    SqlCommand myCommand = new SqlCommand(sql, myConnection);
                    myCommand.Transaction = myTransaction;
                    
                    try
                    {
                        SqlParameter cmdParameter = new SqlParameter("@BankDebitID",
                            SqlDbType.Int);
                        cmdParameter.Direction = ParameterDirection.Output;
                        myCommand.Parameters.Add(cmdParameter);
                        myCommand.Parameters.AddWithValue("@BankID", bankID);
                        myCommand.Parameters.AddWithValue("@BankDebitDate", bankDebitDate);
                        myCommand.Parameters.AddWithValue("@Tag", tag);
                        myCommand.ExecuteNonQuery();
                        // The output value is read only after ExecuteNonQuery, and it is needed
                        // before the loop because every detail row is stamped with it.
                        _bankDebitID = (int)cmdParameter.Value;
                        //--Insert bank debit details
                        DataTable dtDetails = new DataTable();
                        // The staging table holds only the columns mapped below; its column order
                        // need not match the destination because the bulk copy maps by name.
                        dtDetails.Columns.Add("BankDebitID", typeof(int));
                        dtDetails.Columns.Add("LedgerAccountID", typeof(int));
                        dtDetails.Columns.Add("Amount", typeof(decimal));
                        dtDetails.Columns.Add("RefNumber", typeof(string));
                        dtDetails.Columns.Add("Memo", typeof(string));
                        dtDetails.Columns.Add("ControlID", typeof(int));

                        for (int i = 0; i <= bankDebitDetails.Rows.Count - 1; i++)
                        {
                            // Rows whose Amount becomes an empty string through
                            // NullHandler.MyToString are skipped, so blank grid lines are not
                            // saved; for example three input rows with the last Amount empty yield
                            // two detail rows.
                            if (NullHandler.MyToString(bankDebitDetails.Rows[i]["Amount"]) != "")
                            {
                                DataRow newRow = dtDetails.NewRow();
                                newRow["BankDebitID"] = _bankDebitID;
                                newRow["LedgerAccountID"] =
                                    NullHandler.ToInt32(bankDebitDetails.Rows[i]["LedgerAccountID"]);
                                // The Amount text is assigned to a decimal column, so DataRow
                                // conversion parses it; text that does not parse throws here and
                                // the whole save rolls back.
                                newRow["Amount"] = bankDebitDetails.Rows[i]["Amount"].ToString();
                                newRow["RefNumber"] = bankDebitDetails.Rows[i]["RefNumber"].ToString();
                                newRow["Memo"] = bankDebitDetails.Rows[i]["Memo"].ToString();
                                newRow["ControlID"] = NullHandler.ToInt32(bankDebitDetails.Rows[i]["ControlID"]);
                                dtDetails.Rows.Add(newRow);
                            }
                        }

                        // Passing myTransaction makes the copied rows part of the same transaction
                        // as the header insert, so they commit or roll back together.
                        using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(myConnection,
                            SqlBulkCopyOptions.Default, myTransaction))
                        {
                            sqlBulkCopy.DestinationTableName = "dbo.BankDebitDetails";
                            SqlBulkCopyColumnMapping mapping1 =
                                new SqlBulkCopyColumnMapping("BankDebitID", "BankDebitID");
                            sqlBulkCopy.ColumnMappings.Add(mapping1);
                            SqlBulkCopyColumnMapping mapping2 =
                                new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            sqlBulkCopy.ColumnMappings.Add(mapping2);
                            // VendorID is not mapped, so the bulk copy supplies no value for that
                            // destination column.
                            SqlBulkCopyColumnMapping mapping7 =
                                new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            sqlBulkCopy.ColumnMappings.Add(mapping7);
                            SqlBulkCopyColumnMapping mapping3 =
                                new SqlBulkCopyColumnMapping("Amount", "Amount");
                            sqlBulkCopy.ColumnMappings.Add(mapping3);
                            SqlBulkCopyColumnMapping mapping4 =
                                new SqlBulkCopyColumnMapping("Memo", "Memo");
                            sqlBulkCopy.ColumnMappings.Add(mapping4);
                            SqlBulkCopyColumnMapping mapping8 =
                                new SqlBulkCopyColumnMapping("RefNumber", "RefNumber");
                            sqlBulkCopy.ColumnMappings.Add(mapping8);

                            try
                            {
                                // An empty dtDetails writes nothing and does not throw, leaving a
                                // header with no details.
                                sqlBulkCopy.WriteToServer(dtDetails);
                            }
                            catch (Exception ex)
                            {
                                // The error is shown and then rethrown, so the outer catch also
                                // shows its message and rolls the header back.
                                MessageBox.Show(ex.Message);
                                throw;
                            }
                        }
                        // The header insert is committed only if building and copying the detail
                        // table did not throw.
                        myTransaction.Commit();
                    }
                    catch
                    {
                        // Any failure after the transaction began lands here; clearing
                        // _bankDebitID means a caller reading BankDebitID after the save sees 0
                        // rather than an identity that was rolled back.
                        MessageBox.Show("Transaction failed");
                        myTransaction.Rollback();
                        _bankDebitID = 0;
                    }
                }
                catch
                {
                    // Reached when Open or BeginTransaction fails, or when Rollback itself throws.
                    MessageBox.Show("Connection failed");
                }
                finally
                {
                    // Runs on every path, so the connection is released whether the save
                    // committed, rolled back or never opened.
                    myConnection.Close();
                }
            }
            else
            {
                //--Update bank debit
                string sql = @"UPDATE BankDebitHeader  
                SET BankID = @BankID, 
                BankDebitDate = @BankDebitDate
                WHERE BankDebitID = @BankDebitID";
                // The update branch replaces rather than merges the details: it rewrites the
                // header, deletes every existing detail row for the debit, then bulk-copies the
                // new set, all under one transaction.
                SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    myConnection.Open();
                    SqlTransaction myTransaction = myConnection.BeginTransaction();
                    SqlCommand myCommand = new SqlCommand(sql, myConnection);
                    myCommand.Transaction = myTransaction;
                    
                    try
                    {
                        myCommand.Parameters.AddWithValue("@BankDebitID", bankDebitID);
                        myCommand.Parameters.AddWithValue("@BankID", bankID);
                        myCommand.Parameters.AddWithValue("@BankDebitDate", bankDebitDate);
                        // If no header has this BankDebitID the UPDATE touches zero rows without
                        // an error, and the detail delete and copy still run.
                        myCommand.ExecuteNonQuery();
                        //--Delete old bank debit details
                        sql = @"DELETE FROM BankDebitDetails  
                        WHERE BankDebitID = @BankDebitID";
                        // A separate command object is used for the delete; it must also be given
                        // myTransaction, which the next lines do.
                        SqlCommand myDeleteCommand = new SqlCommand(sql, myConnection);
                        myDeleteCommand.Parameters.AddWithValue("@BankDebitID", bankDebitID);
                        myDeleteCommand.Transaction = myTransaction;
                        // Deleting before the copy keeps the debit from holding both old and new
                        // detail rows, since nothing else removes earlier rows.
                        myDeleteCommand.ExecuteNonQuery();
                        DataTable dtDetails = new DataTable();
                        dtDetails.Columns.Add("BankDebitID", typeof(int));
                        dtDetails.Columns.Add("LedgerAccountID", typeof(int));
                        dtDetails.Columns.Add("Amount", typeof(decimal));
                        dtDetails.Columns.Add("RefNumber", typeof(string));
                        dtDetails.Columns.Add("Memo", typeof(string));
                        dtDetails.Columns.Add("ControlID", typeof(int));
                        // Same filtering as the insert branch: rows with an empty Amount string
                        // are dropped.
                        for (int i = 0; i <= bankDebitDetails.Rows.Count - 1; i++)
                        {
                            if (NullHandler.MyToString(bankDebitDetails.Rows[i]["Amount"]) != "")
                            {
                                DataRow newRow = dtDetails.NewRow();
                                // Uses the caller's bankDebitID, since the header already exists
                                // and no new identity is generated.
                                newRow["BankDebitID"] = bankDebitID;
                                newRow["LedgerAccountID"] = NullHandler.ToInt32(bankDebitDetails.Rows[i]["LedgerAccountID"]);
                                // Here Amount goes through NullHandler.ToDecimal rather than the
                                // string conversion the insert branch uses.
                                newRow["Amount"] = NullHandler.ToDecimal(bankDebitDetails.Rows[i]["Amount"]);
                                newRow["RefNumber"] = bankDebitDetails.Rows[i]["RefNumber"].ToString();
                                newRow["Memo"] = bankDebitDetails.Rows[i]["Memo"].ToString();
                                newRow["ControlID"] = NullHandler.ToInt32(bankDebitDetails.Rows[i]["ControlID"]);
                                dtDetails.Rows.Add(newRow);
                            }
                        }

                        // Mappings are identical to the insert branch, so a column added to the
                        // destination has to be mapped in both branches.
                        using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(myConnection,
                            SqlBulkCopyOptions.Default, myTransaction))
                        {
                            sqlBulkCopy.DestinationTableName = "dbo.BankDebitDetails";
                            SqlBulkCopyColumnMapping mapping1 =
                                new SqlBulkCopyColumnMapping("BankDebitID", "BankDebitID");
                            sqlBulkCopy.ColumnMappings.Add(mapping1);
                            SqlBulkCopyColumnMapping mapping2 =
                                new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            sqlBulkCopy.ColumnMappings.Add(mapping2);
                            SqlBulkCopyColumnMapping mapping7 =
                                new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            sqlBulkCopy.ColumnMappings.Add(mapping7);
                            SqlBulkCopyColumnMapping mapping3 =
                                new SqlBulkCopyColumnMapping("Amount", "Amount");
                            sqlBulkCopy.ColumnMappings.Add(mapping3);
                            SqlBulkCopyColumnMapping mapping4 =
                                new SqlBulkCopyColumnMapping("Memo", "Memo");
                            sqlBulkCopy.ColumnMappings.Add(mapping4);
                            SqlBulkCopyColumnMapping mapping8 =
                                new SqlBulkCopyColumnMapping("RefNumber", "RefNumber");
                            sqlBulkCopy.ColumnMappings.Add(mapping8);
                            sqlBulkCopy.WriteToServer(dtDetails);
                        }
                        // Commit runs here only if no exception escaped the steps above. Failures
                        // inside WriteToServer escape too, so the catch below rolls back.
                        myTransaction.Commit();
                    }
                    catch
                    {
                        // Unlike the insert branch, the instance's BankDebitID is not reset here.
                        MessageBox.Show("Transaction failed");
                        myTransaction.Rollback();
                    }
                }
                catch
                {
                    MessageBox.Show("Connection failed");
                }
                finally
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// With status true the header's ClearedDate is set to clearedDate; with status false it is
        /// set to NULL and clearedDate is ignored.
        /// </summary>
        public void UpdateClearedStatus(bool status, int bankDebitID, DateTime clearedDate)
        {
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                string sql;
                if (status)
                {
                    // The SQL is picked before the command is built, so both branches reuse the
                    // parameter setup below.
                    sql = @"UPDATE BankDebitHeader SET ClearedDate = @ClearedDate 
                                WHERE BankDebitID = @BankDebitID";
                }
                else
                {
                    sql = @"UPDATE BankDebitHeader SET ClearedDate = NULL 
                                WHERE BankDebitID = @BankDebitID";
                }
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                // Added on both branches; in the NULL branch the statement never refers to it, so
                // its value has no effect.
                myCommand.Parameters.AddWithValue("@ClearedDate", clearedDate);
                myCommand.Parameters.AddWithValue("@BankDebitID", bankDebitID);
                myCommand.ExecuteNonQuery();
                // The command is disposed only on success; the finally block still closes the
                // connection on failure.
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
        /// Sets or clears ClearedDate for every header dated in the range, across all banks, since
        /// the WHERE has no BankID filter.
        /// </summary>
        public void MarkAll(DateTime startDate, DateTime endDate, bool status)
        {
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                string sql;
                if (status)
                {
                    // BETWEEN includes both ends, and each matched row gets endDate as its cleared
                    // date, not its own date. Because the columns are compared as date-times, an
                    // endDate carrying a time of day leaves out later rows on that day.
                    sql = @"UPDATE BankDebitHeader SET ClearedDate = @EndDate 
                                WHERE BankDebitDate BETWEEN @StartDate AND @EndDate";
                }
                else
                {
                    sql = @"UPDATE BankDebitHeader SET ClearedDate = NULL 
                                WHERE BankDebitDate BETWEEN @StartDate AND @EndDate";
                }
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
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
        /// Returns true when at least one header exists for bankID; the query filters on BankID
        /// alone and BankDebitNumber takes no part in it.
        /// </summary>
        public bool FindBankDebitNumber(string bankID, string BankDebitNumber)
        {
            bool found = false;
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                string sql = @"SELECT BankID FROM BankDebitHeader 
                WHERE BankID = @BankID";
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@BankID",
                    bankID);
                // ExecuteScalar returns null when no row matches, which leaves found false; a
                // database error also leaves it false after the message is shown.
                object checkedBankID = myCommand.ExecuteScalar();

                if (checkedBankID != null)
                {
                    found = true;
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
            return found;
        }

        /// <summary>
        /// Returns the latest BankDebitDate of the given bank, or today's date when the bank has
        /// none or the query fails.
        /// </summary>
        public DateTime GetLastBankDebitDate(int bankID)
        {
            DateTime bankDebitDate = System.DateTime.Today;
            // TOP 1 with a descending sort picks the newest date; ties on date return any one of
            // them, which does not matter since only the date is read.
            string sql = @"SELECT TOP 1 BankDebitDate FROM BankDebitHeader WHERE BankID = @BankID
                                ORDER BY BankDebitDate DESC";
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                SqlDataReader myReader = myCommand.ExecuteReader();
                if (myReader.HasRows)
                {
                    myReader.Read();
                    // NullHandler.ToDateMin converts the column, so a NULL stored date comes back
                    // as whatever that helper yields instead of today.
                    bankDebitDate = NullHandler.ToDateMin(myReader["BankDebitDate"]);
                }
                else
                {
                    bankDebitDate = System.DateTime.Today;
                }
                // Closed only on success; if Read throws, the reader is left to the connection
                // close in finally.
                myReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return bankDebitDate;
        }

        /// <summary>
        /// Returns the ID just below currentID for the same bank, or the bank's highest ID when
        /// currentID is 0, so a new unsaved record steps back to the newest saved one. For IDs 5, 8
        /// and 12 of one bank: currentID 8 gives 5, currentID 0 gives 12, and currentID 5 gives
        /// whatever NullHandler.ToInt32 yields for a null result.
        /// </summary>
        public int GetPreviousBankDebitID(int currentID, int bankID, DateTime bankDebitDate)
        {
            int bankDebitID = 0;
            string sql;
            if (currentID == 0)
            {
                // This branch has no TOP 1 but still yields one value, because ExecuteScalar reads
                // the first column of the first row and the sort puts the highest ID first.
                sql = @"SELECT BankDebitID FROM BankDebitHeader WHERE BankID = @BankID
                                ORDER BY BankDebitID DESC";
            }
            else
            {
                sql = @"SELECT TOP 1 BankDebitID FROM BankDebitHeader WHERE BankID = @BankID 
                            AND BankDebitID < @CurrentID " +
                                "ORDER BY BankDebitID DESC";
            }
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                // Added in both branches; the currentID 0 query does not refer to it.
                myCommand.Parameters.AddWithValue("@CurrentID", currentID);
                // bankDebitDate is accepted but no query uses it; ordering is by ID, not date.
                bankDebitID = NullHandler.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return bankDebitID;
        }

        /// <summary>
        /// Returns the smallest ID above currentID for the same bank; with IDs 5, 8 and 12,
        /// currentID 8 gives 12 and currentID 12 finds no row. currentID 0 skips the query and
        /// returns 0, so a new unsaved record has no next one.
        /// </summary>
        public int GetNextBankDebitID(int currentID, int bankID, DateTime bankDebitDate)
        {
            int bankDebitID = 0;
            if (currentID != 0)
            {
                string sql = @"SELECT TOP 1 BankDebitID FROM BankDebitHeader WHERE BankID = @BankID 
                    AND BankDebitID > @BankDebitID ORDER BY BankDebitID";
                SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    myConnection.Open();
                    SqlCommand myCommand = new SqlCommand(sql, myConnection);
                    myCommand.Parameters.AddWithValue("@BankDebitID", currentID);
                    myCommand.Parameters.AddWithValue("@BankID", bankID);
                    // The query text does not refer to @BankDebitDate, so this parameter has no
                    // effect on the result.
                    myCommand.Parameters.AddWithValue("@BankDebitDate", bankDebitDate);
                    bankDebitID = NullHandler.ToInt32(myCommand.ExecuteScalar());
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
            return bankDebitID;
        }

        /// <summary>
        /// Deletes the header matched on both bankID and bankDebitID, then every detail row for
        /// bankDebitID. Each statement commits on its own, with no shared transaction; if the
        /// header delete throws, the detail delete does not run.
        /// </summary>
        public void DeleteBankDebit(int bankID, int bankDebitID)
        {
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            string sql = @"DELETE FROM BankDebitHeader WHERE BankID = @BankID 
                        AND BankDebitID = @BankDebitID";

            try
            {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                myCommand.Parameters.AddWithValue("@BankDebitID", bankDebitID);
                myCommand.ExecuteNonQuery();
                sql = @"DELETE FROM BankDebitDetails  
                        WHERE BankDebitID = @BankDebitID";
                SqlCommand myDelete = new SqlCommand(sql, myConnection);
                myDelete.Parameters.AddWithValue("@BankDebitID", bankDebitID);
                myDelete.ExecuteNonQuery();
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
        /// Loads one debit into the instance: header values into the bank, date and cleared-date
        /// fields, then its detail rows into a new BankDebitDetails table. The header and the
        /// details are read on two separate connections, and a failure in one part does not stop
        /// the other.
        /// </summary>
        public void GetBankDebit(int bankDebitID)
        {
            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            string sql;
            SqlCommand myCommand;
            SqlDataReader myReader;

            try
            {
                myConnection.Open();
                sql = @"SELECT BankID, BankDebitDate, ClearedDate FROM BankDebitHeader 
                WHERE BankDebitID = @BankDebitID";
                myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@BankDebitID", bankDebitID);
                // CommandBehavior.CloseConnection ties the connection's lifetime to the reader, so
                // closing the reader below also closes the connection.
                myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                // The result of Read is not checked; if no header matches, the column access below
                // throws, the message is shown, and the fields keep their earlier values.
                myReader.Read();
                // Writes the static _bankID, changing BankID for every instance, not just this
                // one.
                _bankID = NullHandler.ToInt32(myReader["BankID"]);
                _bankDebitDate = NullHandler.ToDateMin(myReader["BankDebitDate"]);
                // A NULL ClearedDate, meaning not cleared, goes through NullHandler.ToDateMax.
                _clearedDate = NullHandler.ToDateMax(myReader["ClearedDate"]);
                myReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // A second connection is opened for the details so that this part runs even when the
            // header read failed.
            SqlConnection myConnectionDetails = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnectionDetails.Open();
                string sqlDetails = @"SELECT BankDebitDetails.BankDebitID, BankDebitDetails.LedgerAccountID, 
                              BankDebitDetails.Amount, BankDebitDetails.RefNumber, BankDebitDetails.Memo, 
                              BankDebitDetails.ControlID, BankDebitDetails.VendorID 
                              FROM BankDebitDetails
                              WHERE BankDebitDetails.BankDebitID = @BankDebitID";
                SqlCommand myCommandDetails = new SqlCommand(sqlDetails, myConnectionDetails);
                myCommandDetails.Parameters.AddWithValue("@BankDebitID", bankDebitID);
                // A new table replaces the old one before reading, so a failure partway through
                // leaves a table with only the rows read so far.
                _bankDebitDetails = new DataTable();
                _bankDebitDetails.Columns.Add("BankDebitID", typeof(int));
                // VendorID is included here although SaveBankDebit neither reads nor writes that
                // column.
                _bankDebitDetails.Columns.Add("VendorID", typeof(int));
                _bankDebitDetails.Columns.Add("LedgerAccountID", typeof(int));
                _bankDebitDetails.Columns.Add("Amount", typeof(decimal));
                _bankDebitDetails.Columns.Add("RefNumber", typeof(string));
                _bankDebitDetails.Columns.Add("Memo", typeof(string));
                _bankDebitDetails.Columns.Add("ControlID", typeof(int));
                SqlDataReader myReaderDetails =
                    myCommandDetails.ExecuteReader(CommandBehavior.CloseConnection);
                // Column values, DBNull included, are copied unchanged; a debit with no detail
                // rows yields an empty table with the full schema.
                while (myReaderDetails.Read())
                {
                    DataRow newRow = _bankDebitDetails.NewRow();
                    newRow["BankDebitID"] = myReaderDetails["BankDebitID"];
                    newRow["VendorID"] = myReaderDetails["VendorID"];
                    newRow["LedgerAccountID"] = myReaderDetails["LedgerAccountID"];
                    newRow["Amount"] = myReaderDetails["Amount"];
                    newRow["RefNumber"] = myReaderDetails["RefNumber"];
                    newRow["Memo"] = myReaderDetails["Memo"];
                    newRow["ControlID"] = myReaderDetails["ControlID"];
                    _bankDebitDetails.Rows.Add(newRow);
                }
                // With CloseConnection set, closing this reader also closes myConnectionDetails.
                myReaderDetails.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the ledger account name of the debit's bank by joining the header's BankID to
        /// ChartOfAccounts.LedgerAccountID. When that name comes back empty, the method repoints
        /// the header to the default checking account and returns that account's name, so calling
        /// it can change stored data.
        /// </summary>
        public string GetCheckingAccountName(int bankDebitID)
        {
            string result = "";
            string sql = @"SELECT CA.LedgerAccountName 
                           FROM ChartOfAccounts CA 
                           INNER JOIN BankDebitHeader BD 
                                ON CA.LedgerAccountID = BD.BankID
                           WHERE BD.BankDebitID = @BankDebitID";

            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@BankDebitID", bankDebitID);
                // NullHandler.MyToString turns a null scalar into the string tested next, covering
                // both a missing header and a BankID with no matching account.
                result = NullHandler.MyToString(myCommand.ExecuteScalar());
                if (string.IsNullOrEmpty(result))
                {
                    var daLedger = new daLedger();
                    // The default comes from LedgerAccountMapping.DefaultChecking, and its name is
                    // looked up through daLedger before the header is changed.
                    int defaultChecking = LedgerAccountMapping.DefaultChecking;
                    string checkingName = daLedger.GetLedgerAccountName(defaultChecking);
                    sql = @"UPDATE BankDebitHeader SET BankID = @BankID WHERE BankDebitID = @BankDebitID";
                    // The same command object is reused, so its existing @BankDebitID parameter
                    // still applies and only @BankID has to be added.
                    myCommand.CommandText = sql;
                    myCommand.Parameters.AddWithValue("@BankID", defaultChecking);
                    // If no header has this ID, the UPDATE changes nothing, yet the default
                    // account's name is still returned.
                    myCommand.ExecuteNonQuery();
                    result = checkingName;
                }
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
            return result;
        }

        /// <summary>
        /// Returns the header's BankID for the given debit; on a database error the initial 0 is
        /// returned, and when no row matches the result is what NullHandler.ToInt32 gives for a
        /// null scalar.
        /// </summary>
        public int GetBankID(int bankDebitID)
        {
            int bankID = 0;
            string sql = @"SELECT BankID 
                            FROM BankDebitHeader
                            WHERE BankDebitID = @BankDebitID";

            SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@BankDebitID", bankDebitID);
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
    }
}

/*
 * Reads and writes bank deposits for a Windows Forms client, each stored as one DepositHeader row
 * plus any number of DepositDetails rows in SQL Server. Each method opens its own connection from
 * UtilityCode.GetConnectionString, runs parameterized SQL, and closes the connection in a finally
 * block. Most failures are shown in a MessageBox instead of being thrown, so callers get the
 * starting value back (0, an empty string, today's date, false) and cannot tell a failure from an
 * empty result. SaveDeposit inserts or replaces a header and its detail rows in one transaction,
 * numbering new deposits through GetNextDepositNumber. GetDeposit loads a deposit into the
 * instance fields behind the properties, and the Previous/Next methods step through one bank's
 * deposits ordered by date, then by ID.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using Pelbeza;

namespace DataAccess
{
    public class daDeposit
    {
        #region " Properties "

        /// <summary>
        /// Static, so one value is shared by every daDeposit instance; GetDeposit overwrites it,
        /// which changes the BankID seen by all other instances as well.
        /// </summary>
        private static int _bankID;
        public static int BankID
        {
            get { return _bankID; }
            set { _bankID= value; }
        }

        /// <summary>
        /// Set by the insert branch of SaveDeposit from the new identity value; GetDeposit and the
        /// update branch of SaveDeposit leave it unchanged.
        /// </summary>
        private int _depositID;
        public int DepositID
        {
            get { return _depositID; }
            set { _depositID = value; }
        }

        private int _customerID;
        public int CustomerID
        {
            get { return _customerID; }
            set { _customerID = value; }
        }

        private DateTime _depositDate;
        public DateTime DepositDate
        {
            get { return _depositDate; }
            set { _depositDate= value; }
        }

        /// <summary>
        /// GetDeposit fills this through NullHandler.ToDateMax, while DepositDate goes through
        /// ToDateMin.
        /// </summary>
        private DateTime _clearedDate;
        public DateTime ClearedDate
        {
            get { return _clearedDate; }
            set { _clearedDate= value; }
        }

        private decimal _depositTotal;
        public decimal DepositTotal
        {
            get { return _depositTotal; }
            set { _depositTotal = value;}
        }

        /// <summary>
        /// GetDeposit replaces this with a new table holding DepositID, LedgerAccountID, Amount,
        /// RefNumber, Memo and ControlID; it has no CustomerID column.
        /// </summary>
        private DataTable _depositDetails;
        public DataTable DepositDetails
        {
            get { return _depositDetails; }
            set { _depositDetails = value; }
        }

        /// <summary>
        /// Filled only by GetDeposit; SaveDeposit computes the number for a new deposit in a local
        /// variable and does not store it here.
        /// </summary>
        private int _depositNumber;
        public int DepositNumber
        {
            get { return _depositNumber; }
            set { _depositNumber = value; }
        }
        

        #endregion

        #region " Methods "

        /// <summary>
        /// Gets the details for a particular deposit
        /// </summary>
        /// <param name="depositID"></param>
        /// <returns></returns>
        public DataView GetDepositDetails(int depositID)
        {
            // The table matches what the query returns plus a CustomerID column; the query never
            // selects CustomerID, so every row gets 0 there.
            DataTable dt = new DataTable();
            dt.Columns.Add("CustomerID", typeof(int));
            dt.Columns.Add("LedgerAccountName", typeof(string));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("CheckNumber", typeof(string));
            dt.Columns.Add("Memo", typeof(string));
            dt.Columns.Add("Amount", typeof(decimal));

            // A new connection is opened for each call and is closed in finally, even when the
            // query throws.
            SqlConnection dataConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                dataConnection.Open();

                // The INNER JOIN leaves out detail rows whose LedgerAccountID has no
                // ChartOfAccounts row. The LEFT JOIN keeps rows that have no matching vehicle, and
                // their StockNumber then comes back null and goes through NullHandler.MyToString
                // like the other text columns.
                string sqlQuery = @"SELECT ca.LedgerAccountName, ve.StockNumber, dd.RefNumber AS CheckNumber, 
                                dd.Memo, dd.Amount FROM DepositDetails dd 
                                INNER JOIN ChartOfAccounts ca ON ca.LedgerAccountID = dd.LedgerAccountID
                                LEFT JOIN Vehicles ve ON dd.ControlID = ve.VehicleID
                                WHERE dd.DepositID = @DepositID";
                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@DepositID", depositID);

                // The reader is not in a using block. It is closed by hand after the loop, and
                // closing the connection in finally ends it if an exception skips that step.
                SqlDataReader dataReader = dataCommand.ExecuteReader();
                while (dataReader.Read())
                {
                    DataRow dr = dt.NewRow();
                    dr["CustomerID"] = 0; 
                    dr["LedgerAccountName"] = NullHandler.MyToString(dataReader["LedgerAccountName"]);
                    dr["StockNumber"] = NullHandler.MyToString(dataReader["StockNumber"]);
                    dr["CheckNumber"] = NullHandler.MyToString(dataReader["CheckNumber"]);
                    dr["Memo"] = NullHandler.MyToString(dataReader["Memo"]);
                    dr["Amount"] = NullHandler.ToDecimal(dataReader["Amount"]);
                    dt.Rows.Add(dr);
                }

                dataReader.Close();
                dataCommand.Dispose();
            }
            catch (Exception ex)
            {
                // After the message the method still returns a view of whatever rows were added
                // before the error, which may be none.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
            // A DefaultView is returned so the caller can bind, sort or filter it; a deposit with
            // no detail rows gives an empty view, not null.
            return dt.DefaultView;
        }

        /// <summary>
        /// Saves a new or existing deposit header.
        /// </summary>
        /// <param name="depositID"></param>
        /// <param name="bankID"></param>
        /// <param name="depositDate"></param>
        /// <param name="depositDetails"></param>
        public void SaveDeposit(int depositID, int bankID, DateTime depositDate, DataTable depositDetails)
        {
            // A depositID of 0 means a new deposit. Any other value is treated as an existing
            // header, which is updated and has all of its detail rows replaced.
            if (depositID == 0) //Adding a new deposit header
            {
                // The local time of the save is written to the Tag column of the new header.
                DateTime tagDate = DateTime.Now;

                SqlConnection dataConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try //Open connection
                {
                    //Open connection
                    dataConnection.Open();

                    // GetNextDepositNumber uses its own connection and runs before the transaction
                    // below starts. For example, if this bank's highest DepositNumber is 41, the
                    // new header gets 42. If that lookup fails it shows its own message and
                    // returns 0.
                    int depositNumber = GetNextDepositNumber(bankID);

                    // Because SCOPE_IDENTITY() runs in the same batch as the INSERT, it returns
                    // the identity created by this insert, and the batch passes it back through
                    // the output parameter @DepositID.
                    string sqlQuery = @"INSERT INTO DepositHeader  
                            (BankID, DepositDate, DepositNumber, Tag)
                            VALUES
                            (@BankID, @DepositDate, @DepositNumber, @Tag)
                            SET @DepositID = SCOPE_IDENTITY()";

                    // The header insert and the bulk copy of detail rows share this transaction.
                    // If anything throws before Commit, the transaction is never committed and is
                    // rolled back when the connection closes in finally, so no header is left
                    // without its details.
                    SqlTransaction transaction = dataConnection.BeginTransaction();
                    SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                    dataCommand.Transaction = transaction;

                    try
                    {
                        // The output parameter is typed Int, so its Value comes back as an int
                        // that the cast below can unbox.
                        SqlParameter depositIDParameter = new SqlParameter("@DepositID", SqlDbType.Int);
                        depositIDParameter.Direction = ParameterDirection.Output;
                        dataCommand.Parameters.Add(depositIDParameter);
                        dataCommand.Parameters.AddWithValue("@BankID", bankID);
                        dataCommand.Parameters.AddWithValue("@DepositDate", depositDate);
                        dataCommand.Parameters.AddWithValue("DepositNumber", depositNumber);
                        dataCommand.Parameters.AddWithValue("@Tag", tagDate);
                        dataCommand.ExecuteNonQuery();

                        // The new ID is stored in the instance before the details are written. It
                        // stays set even if the bulk copy then fails and the insert is rolled
                        // back.
                        _depositID = (int)depositIDParameter.Value;

                        // This staging table's column names match DepositDetails. The bulk copy
                        // maps columns by name, so the order in which they are added does not
                        // matter.
                        DataTable dt = new DataTable();
                        dt.Columns.Add("DepositID", typeof(int));
                        dt.Columns.Add("CustomerID", typeof(int));
                        dt.Columns.Add("LedgerAccountID", typeof(int));
                        dt.Columns.Add("Amount", typeof(decimal));
                        dt.Columns.Add("RefNumber", typeof(string));
                        dt.Columns.Add("Memo", typeof(string));
                        dt.Columns.Add("ControlID", typeof(int));
                        // Every row of the caller's table is visited. A row whose Amount converts
                        // to an empty string through NullHandler.MyToString is skipped, so a grid
                        // with three rows and a blank last row writes two detail rows.
                        for (int i = 0; i <= depositDetails.Rows.Count - 1; i++)
                        {
                            //Only save the rows with an amount
                            if (NullHandler.MyToString(depositDetails.Rows[i]["Amount"]) != "")
                            {
                                DataRow dr = dt.NewRow();
                                dr["DepositID"] = this._depositID;
                                // The caller's table must have CustomerID, LedgerAccountID,
                                // Amount, RefNumber, Memo and ControlID columns. A missing one
                                // makes the row indexer throw, which ends in the "Transaction
                                // failed" message.
                                dr["CustomerID"] = NullHandler.ToInt32(depositDetails.Rows[i]["CustomerID"]);
                                dr["LedgerAccountID"] = NullHandler.ToInt32(depositDetails.Rows[i]["LedgerAccountID"]);
                                // Amount is assigned as text, and the decimal column converts it
                                // when the value is set. Text that does not parse as a decimal
                                // throws here.
                                dr["Amount"] = depositDetails.Rows[i]["Amount"].ToString();
                                dr["RefNumber"] = depositDetails.Rows[i]["RefNumber"].ToString();
                                dr["Memo"] = depositDetails.Rows[i]["Memo"].ToString();
                                dr["ControlID"] = NullHandler.ToInt32(depositDetails.Rows[i]["ControlID"]);                                
                                dt.Rows.Add(dr);
                            }
                        }
                        // Passing the open connection and the transaction makes the bulk insert
                        // part of the same transaction as the header insert.
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(dataConnection, SqlBulkCopyOptions.Default, transaction))
                        {
                            bulkCopy.DestinationTableName = "dbo.DepositDetails";
                            // Seven name-to-name mappings, one for each staging column, so no
                            // DepositDetails column is filled by position.
                            SqlBulkCopyColumnMapping sbc = new SqlBulkCopyColumnMapping("DepositID", "DepositID");
                            bulkCopy.ColumnMappings.Add(sbc);
                            SqlBulkCopyColumnMapping sbc2 = new SqlBulkCopyColumnMapping("CustomerID", "CustomerID");
                            bulkCopy.ColumnMappings.Add(sbc2);
                            SqlBulkCopyColumnMapping sbc3 = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            bulkCopy.ColumnMappings.Add(sbc3);
                            SqlBulkCopyColumnMapping sbc7 = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            bulkCopy.ColumnMappings.Add(sbc7);
                            SqlBulkCopyColumnMapping sbc4 = new SqlBulkCopyColumnMapping("Amount", "Amount");
                            bulkCopy.ColumnMappings.Add(sbc4);
                            SqlBulkCopyColumnMapping sbc5 = new SqlBulkCopyColumnMapping("Memo", "Memo");
                            bulkCopy.ColumnMappings.Add(sbc5);
                            SqlBulkCopyColumnMapping sbc6 = new SqlBulkCopyColumnMapping("RefNumber", "RefNumber");
                            bulkCopy.ColumnMappings.Add(sbc6);

                            // The server error text is shown, then rethrown so the outer catch
                            // runs and Commit is skipped. The user therefore sees two messages,
                            // the error itself and then "Transaction failed".
                            try
                            {
                                bulkCopy.WriteToServer(dt);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                                throw;
                            }
                        }
                        transaction.Commit();
                    }
                    catch
                    {
                        // The exception is swallowed here without a rethrow, so the caller returns
                        // normally and cannot tell that nothing was saved.
                        MessageBox.Show("Transaction failed");
                    }                    
                }
                catch
                {
                    // This catch handles failures outside the inner try, such as Open or
                    // BeginTransaction throwing.
                    MessageBox.Show("Connection failed");                    
                }
                finally
                {
                    dataConnection.Close();
                }
            }
            else //Update existing deposit
            {
                // Only BankID and DepositDate change. DepositNumber and Tag keep the values
                // written when the header was inserted.
                string sqlQuery = @"UPDATE DepositHeader  
                SET BankID = @BankID, 
                DepositDate = @DepositDate
                WHERE DepositID = @DepositID";

                //Open connection
                SqlConnection dataConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try //Open connection
                {
                            //Open connection
                    dataConnection.Open();

                    // The header update, the delete of the old detail rows and the bulk insert of
                    // the new ones all commit together or not at all.
                    SqlTransaction transaction = dataConnection.BeginTransaction();
                    SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                    dataCommand.Transaction = transaction;

                    try
                    {
                        dataCommand.Parameters.AddWithValue("@DepositID", depositID);
                        dataCommand.Parameters.AddWithValue("@BankID", bankID);
                        dataCommand.Parameters.AddWithValue("@DepositDate", depositDate);                        
                        dataCommand.ExecuteNonQuery();

                        // All existing detail rows are deleted and then re-inserted from the
                        // caller's table. That table must therefore hold every row to keep, not
                        // only the rows that changed.
                        string sqlQuery1 = @"DELETE FROM DepositDetails  
                        WHERE DepositID = @DepositID";

                        SqlCommand dataCommand1 = new SqlCommand(sqlQuery1, dataConnection);
                        dataCommand1.Parameters.AddWithValue("@DepositID", depositID);
                        dataCommand1.Transaction = transaction;
                        dataCommand1.ExecuteNonQuery();

                        DataTable dt = new DataTable();
                        dt.Columns.Add("DepositID", typeof(int));
                        dt.Columns.Add("CustomerID", typeof(int));
                        dt.Columns.Add("LedgerAccountID", typeof(int));
                        dt.Columns.Add("Amount", typeof(decimal));
                        dt.Columns.Add("RefNumber", typeof(string));
                        dt.Columns.Add("Memo", typeof(string));
                        dt.Columns.Add("ControlID", typeof(int));
                        for (int i = 0; i <= depositDetails.Rows.Count - 1; i++)
                        {
                            //Only save the rows with an amount
                            if (NullHandler.MyToString(depositDetails.Rows[i]["Amount"]) != "")
                            {
                                DataRow dr = dt.NewRow();
                                // This branch uses the depositID argument and leaves _depositID
                                // unchanged.
                                dr["DepositID"] = depositID;
                                dr["CustomerID"] = NullHandler.ToInt32(depositDetails.Rows[i]["CustomerID"]);
                                dr["LedgerAccountID"] = NullHandler.ToInt32(depositDetails.Rows[i]["LedgerAccountID"]);
                                dr["Amount"] = depositDetails.Rows[i]["Amount"].ToString();
                                dr["RefNumber"] = depositDetails.Rows[i]["RefNumber"].ToString();
                                dr["Memo"] = depositDetails.Rows[i]["Memo"].ToString();
                                dr["ControlID"] = NullHandler.ToInt32(depositDetails.Rows[i]["ControlID"]);
                                dt.Rows.Add(dr);
                            }
                        }
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(dataConnection, SqlBulkCopyOptions.Default, transaction))
                        {
                            bulkCopy.DestinationTableName = "dbo.DepositDetails";
                                SqlBulkCopyColumnMapping sbc = new SqlBulkCopyColumnMapping("DepositID", "DepositID");
                                bulkCopy.ColumnMappings.Add(sbc);
                                SqlBulkCopyColumnMapping sbc2 = new SqlBulkCopyColumnMapping("CustomerID", "CustomerID");
                                bulkCopy.ColumnMappings.Add(sbc2);
                                SqlBulkCopyColumnMapping sbc3 = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                                bulkCopy.ColumnMappings.Add(sbc3);
                                SqlBulkCopyColumnMapping sbc7 = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                                bulkCopy.ColumnMappings.Add(sbc7);
                                SqlBulkCopyColumnMapping sbc4 = new SqlBulkCopyColumnMapping("Amount", "Amount");
                                bulkCopy.ColumnMappings.Add(sbc4);
                                SqlBulkCopyColumnMapping sbc5 = new SqlBulkCopyColumnMapping("Memo", "Memo");
                                bulkCopy.ColumnMappings.Add(sbc5);
                                SqlBulkCopyColumnMapping sbc6 = new SqlBulkCopyColumnMapping("RefNumber", "RefNumber");
                                bulkCopy.ColumnMappings.Add(sbc6);
                            try
                            {
                                bulkCopy.WriteToServer(dt);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                                throw;
                            }
                        }
                        // Commit is reached only when the update, the delete and the bulk copy
                        // have all succeeded.
                        transaction.Commit();
                    }
                    catch
                    {
                        MessageBox.Show("Transaction failed");
                    }                    
                }
                catch
                {
                    MessageBox.Show("Connection failed");
                }
                finally
                {
                    dataConnection.Close();
                }
            }
        }

        /// <summary>
        /// Changes the status of the deposit - Cleared or un-cleared
        /// </summary>
        /// <param name="status"></param>
        /// <param name="depositID"></param>
        /// <param name="clearedDate"></param>
        public void UpdateClearedStatus(bool status, int depositID, DateTime clearedDate)
        {
            SqlConnection dataConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                //Open connection
                dataConnection.Open();

                string sqlQuery;
                

                // True stores clearedDate. False sets ClearedDate to NULL, and clearedDate is then
                // not used.
                if(status) 
                {
                    sqlQuery = @"UPDATE DepositHeader SET ClearedDate = @ClearedDate 
                                WHERE DepositID = @DepositID";
                }
                else
                {
                    sqlQuery = @"UPDATE DepositHeader SET ClearedDate = NULL 
                                WHERE DepositID = @DepositID";
                }

                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                // @ClearedDate is added in both branches; the NULL query simply does not reference
                // it.
                dataCommand.Parameters.AddWithValue("@ClearedDate", clearedDate);
                dataCommand.Parameters.AddWithValue("@DepositID", depositID);
                dataCommand.ExecuteNonQuery();
                dataCommand.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Changes the status of all deposits to cleared or un-cleared
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="status"></param>
        public void MarkAll(DateTime startDate, DateTime endDate, bool status)
        {
            SqlConnection dataConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                //Open connection
                dataConnection.Open();

                string sqlQuery;


                // True stamps every matched deposit with endDate as its ClearedDate, and false
                // clears them all.
                if (status)
                {
                    // The WHERE clause has no BankID filter, so deposits of every bank in the
                    // range change. BETWEEN includes both ends and compares the full datetime
                    // values, so a deposit dated exactly endDate is matched.
                    sqlQuery = @"UPDATE DepositHeader SET ClearedDate = @EndDate 
                                WHERE DepositDate BETWEEN @StartDate AND @EndDate";
                }
                else
                {
                    sqlQuery = @"UPDATE DepositHeader SET ClearedDate = NULL 
                                WHERE DepositDate BETWEEN @StartDate AND @EndDate";
                }

                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@StartDate", startDate);
                dataCommand.Parameters.AddWithValue("@EndDate", endDate);
                dataCommand.ExecuteNonQuery();
                dataCommand.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Determines if a deposit number already exists
        /// </summary>
        /// <param name="depositNumber"></param>
        /// <returns></returns>
        public bool FindDepositNumber(int bankID, string DepositNumber)
        {
            bool numberFound = false;

            SqlConnection dataConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try //Open connection
            {
                //Open connection
                dataConnection.Open();

                // Matching is per bank, so the same number under a different BankID is not
                // reported as found.
                string sqlQuery = @"SELECT BankID FROM DepositHeader 
                WHERE BankID = @BankID AND DepositNumber = @DepositNumber";

                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@BankID", bankID);
                dataCommand.Parameters.AddWithValue("@DepositNumber", DepositNumber);

                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows. The result is true when this bank already has a deposit with this number.
                if (dataCommand.ExecuteScalar() != null)
                {
                    numberFound = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }

            // False is also returned when the query throws, since the error is only shown.
            return numberFound;
        }

        /// <summary>
        /// Gets the date of the last deposit and returns it
        /// </summary>
        /// <returns></returns>
        public string GetLastDepositDate(int bankID)
        {
            // The default is today's date in the current culture's short format. It is returned
            // when the bank has no deposits or when the query fails.
            string lastDeposit = DateTime.Today.ToShortDateString();

            // TOP 1 with a descending sort returns this bank's latest DepositDate.
            string sqlQuery = @"SELECT TOP 1 DepositDate FROM DepositHeader WHERE BankID = @BankID ORDER BY DepositDate DESC";
            SqlConnection dataConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                //Open connection
                dataConnection.Open();
                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@BankID", bankID);

                SqlDataReader dataReader = dataCommand.ExecuteReader();
                if (dataReader.HasRows)
                {
                    dataReader.Read();
                    // The value goes through NullHandler.ToDateMin and is then formatted with
                    // ToShortDateString, so the caller receives a culture-formatted string, not a
                    // DateTime.
                    lastDeposit = NullHandler.ToDateMin(dataReader["DepositDate"]).ToShortDateString(); ;
                }
                else
                {
                    lastDeposit = DateTime.Today.ToShortDateString();
                }
                dataReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
            return lastDeposit;
        }

        /// <summary>
        /// Gets the ID of the previous deposit relative to the current displayed deposit
        /// </summary>
        /// <param name="currentID"></param>
        /// <returns></returns>
        public int GetPreviousDepositID(int currentID, int bankID, DateTime depositDate)
        {
            // 0 is returned when there is no earlier deposit, when currentID is not in the result
            // set, or when the query fails.
            int depositID = 0;
            string sqlQuery;
            bool foundDeposit = false;

            // With no current deposit the flag is preset, so the first row read, which is the
            // bank's latest deposit, is returned.
            if (currentID == 0)
            {
                sqlQuery = @"SELECT DepositID FROM DepositHeader WHERE BankID = @BankID ORDER BY DepositDate DESC,DepositID DESC";
                foundDeposit = true;
            }
            else
            {                
            // Rows are sorted newest first, with DepositID breaking ties between equal dates.
            // depositDate must be the current deposit's own date; a later date lets later rows in
            // ahead of it, and an earlier date can leave the current row out, so 0 comes back.
            sqlQuery = @"SELECT DepositID FROM DepositHeader WHERE BankID = @BankID 
                            AND DepositDate <= @DepositDate ORDER BY DepositDate DESC, DepositID DESC";
            }

            SqlConnection dataConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                //Open connection
                dataConnection.Open();

                //Create command
                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@BankID", bankID);
                // @DepositDate is added even when the query chosen for currentID 0 does not use
                // it.
                dataCommand.Parameters.AddWithValue("@DepositDate", depositDate);

                SqlDataReader dataReader = dataCommand.ExecuteReader();
                // The loop returns the row that follows the current one in descending order. For
                // example, deposits 5 (earlier date), 7 and 9 (same later date) come back as 9, 7,
                // 5: current 9 gives 7, current 7 gives 5, and current 5 ends the loop with 0.
                while (dataReader.Read())
                {
                    if (foundDeposit == true)
                    {
                        depositID = NullHandler.ToInt32(dataReader["DepositID"]);
                        break;
                    }
                    if (NullHandler.ToInt32(dataReader["DepositID"]) == currentID)
                    {
                        foundDeposit = true;                        
                    }                    
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
            return depositID;
        }

        /// <summary>
        /// Gets the next deposit relative to the currently displayed deposit
        /// </summary>
        /// <param name="currentID"></param>
        /// <returns></returns>
        public int GetNextDepositID(int currentID, int bankID, DateTime depositDate)
        {
            int depositID = 0;
            bool foundDeposit = false;

            // Unlike GetPreviousDepositID, a currentID of 0 returns 0 right away without querying.
            if (currentID != 0)
            {
                string sqlQuery;
            
                // Rows are sorted oldest first, with DepositID breaking ties, starting at the
                // current deposit's date. As in GetPreviousDepositID, depositDate should be the
                // current deposit's own date.
                sqlQuery = @"SELECT DepositID FROM DepositHeader WHERE BankID = @BankID 
                    AND DepositDate >= @DepositDate ORDER BY DepositDate, DepositID";

                SqlConnection dataConnection = new SqlConnection(UtilityCode.GetConnectionString());

                try
                {
                    //Open connection
                    dataConnection.Open();

                    //Create command
                    SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                    // The query does not reference @DepositID; the current deposit is found by
                    // comparing IDs in the loop below.
                    dataCommand.Parameters.AddWithValue("@DepositID", currentID);
                    dataCommand.Parameters.AddWithValue("@BankID", bankID);
                    dataCommand.Parameters.AddWithValue("@DepositDate", depositDate);
                    
                    SqlDataReader dataReader = dataCommand.ExecuteReader();
                    // The loop returns the row after the current one in ascending order. With the
                    // same deposits 5, 7 and 9, current 7 reads 7, 9 and returns 9, and current 9
                    // returns 0.
                    while (dataReader.Read())
                    {
                        if (foundDeposit == true)
                        {
                            depositID = NullHandler.ToInt32(dataReader["DepositID"]);
                            break;
                        }
                        if (NullHandler.ToInt32(dataReader["DepositID"]) == currentID)
                        {
                            foundDeposit = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    dataConnection.Close();
                }
            }
            return depositID;
        }

        /// <summary>
        /// Deletes the header and detail records for a specified deposit
        /// </summary>
        /// <param name="depositID"></param>
        public void DeleteDeposit(int bankID, int depositID)
        {
            SqlConnection dataConnection = new SqlConnection(UtilityCode.GetConnectionString());
            // The header is deleted only when both BankID and DepositID match.
            string sqlQuery = @"DELETE FROM DepositHeader 
                        WHERE BankID = @BankID AND DepositID = @DepositID";

            try //Open connection
            {
                //Open connection
                dataConnection.Open();
                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@BankID", bankID);
                dataCommand.Parameters.AddWithValue("@DepositID", depositID);
                // The two deletes run without a transaction, so each commits on its own as soon as
                // it executes.
                dataCommand.ExecuteNonQuery();

                // The detail rows are deleted by DepositID alone, so they are removed even when
                // the header delete matched no row because of a different bankID.
                string sqlQuery1 = @"DELETE FROM DepositDetails  
                        WHERE DepositID = @DepositID";
                SqlCommand dataCommand1 = new SqlCommand(sqlQuery1, dataConnection);
                dataCommand1.Parameters.AddWithValue("@DepositID", depositID);
                dataCommand1.ExecuteNonQuery();                
            }
            catch
            {
            }
            finally
            {
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Gets the header and detail records for a specified deposit
        /// </summary>
        /// <param name="depositID"></param>
        public void GetDeposit(int depositID)
        {
            SqlConnection dataConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try //Open connection
            {
                //Open connection
                dataConnection.Open();

                //Deposit Header
                string sqlQuery = @"SELECT BankID, DepositDate, DepositNumber, ClearedDate FROM DepositHeader 
                WHERE DepositID = @DepositID";

                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@DepositID", depositID);

                SqlDataReader dataReader = dataCommand.ExecuteReader();
                // The return value of Read is not checked. If no header has this ID, reading the
                // columns throws, the message at the catch is shown, and every field keeps its
                // previous value.
                dataReader.Read();

                // This writes the static field, so BankID changes for every instance.
                _bankID = NullHandler.ToInt32(dataReader["BankID"]);
                _depositDate = NullHandler.ToDateMin(dataReader["DepositDate"]);
                // ClearedDate goes through ToDateMax and DepositDate through ToDateMin, so the two
                // columns are converted differently.
                _clearedDate = NullHandler.ToDateMax(dataReader["ClearedDate"]);
                _depositNumber = NullHandler.ToInt32(dataReader["DepositNumber"]);
                dataReader.Close();

                //Deposit Detail
                _depositDetails = new DataTable();
                _depositDetails.Columns.Add("DepositID", typeof(int));
                _depositDetails.Columns.Add("LedgerAccountID", typeof(int));
                _depositDetails.Columns.Add("Amount", typeof(decimal));
                _depositDetails.Columns.Add("RefNumber", typeof(string));
                _depositDetails.Columns.Add("Memo", typeof(string));
                _depositDetails.Columns.Add("ControlID", typeof(int));
                
                // All columns are selected, but only the six that exist in _depositDetails are
                // copied, by name.
                string sqlQuery1 = @"SELECT * FROM DepositDetails WHERE DepositID = @DepositID";
                SqlCommand dataCommand1 = new SqlCommand(sqlQuery1, dataConnection);
                dataCommand1.Parameters.AddWithValue("@DepositID", depositID);

                SqlDataReader dataReader1 = dataCommand1.ExecuteReader();
                while (dataReader1.Read())
                {
                    DataRow dr = _depositDetails.NewRow();
                    // These values are copied as read, so a database NULL is stored as DBNull.
                    // Only Amount goes through NullHandler.
                    dr["DepositID"] = dataReader1["DepositID"];
                    dr["LedgerAccountID"] = dataReader1["LedgerAccountID"];
                    dr["Amount"] = NullHandler.ToDecimal(dataReader1["Amount"]);                    
                    dr["RefNumber"] = dataReader1["RefNumber"];
                    dr["Memo"] = dataReader1["Memo"];
                    dr["ControlID"] = dataReader1["ControlID"];
                    _depositDetails.Rows.Add(dr);
                }
                dataReader1.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
        }

        /// <summary>
        /// Gets the Name of the checking account for a particular deposit
        /// </summary>
        /// <param name="depositID"></param>
        /// <returns></returns>
        public string GetCheckingAccountName(int depositID)
        {
            string accountName = "";

            // BankID in DepositHeader holds a LedgerAccountID, so the name comes from joining
            // ChartOfAccounts on it.
            string sqlQuery = @"SELECT ca.LedgerAccountName
                           FROM ChartOfAccounts ca
                           INNER JOIN DepositHeader dh 
                                ON ca.LedgerAccountID = dh.BankID
                           WHERE dh.DepositID = @DepositID";

            SqlConnection dataConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                //Open connection
                dataConnection.Open();
                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@DepositID", depositID);
                // ExecuteScalar returns the first column of the first row, or null when no row
                // matches; MyToString turns that into the string that is tested below.
                accountName = NullHandler.MyToString(dataCommand.ExecuteScalar());
                // An empty name, either from no matching row or from an empty stored name, leads
                // to the default checking account from LedgerAccountMapping.DefaultChecking.
                if (string.IsNullOrEmpty(accountName))
                {
                    //something wrong, just grab the default checking account name
                    daLedger daLed = new daLedger();
                    int accountID = LedgerAccountMapping.DefaultChecking;
                    string defaultChecking = daLed.GetLedgerAccountName(accountID);
                    
                    //while we are here, lets repair the problem as well.
                    sqlQuery = @"UPDATE DepositHeader SET BankID = @BankID WHERE DepositID = @DepositID";
                    // The command is reused and already holds @DepositID, so only @BankID is
                    // added. This UPDATE runs outside any transaction, and it changes no rows when
                    // no header has this ID, yet the default name is still returned.
                    dataCommand.CommandText = sqlQuery;
                    dataCommand.Parameters.AddWithValue("@BankID", accountID); //since from above, we have depositID
                    dataCommand.ExecuteNonQuery();
                    accountName = defaultChecking;
                }
                dataCommand.Dispose();
            }
            catch (Exception ex)
            {
                // An error leaves accountName as it was before the failing step, either empty or
                // the name already read.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
            return accountName;
        }

        /// <summary>
        /// Gets the BankID which is the LedgerAccountID for a particular deposit
        /// </summary>
        /// <param name="depositID"></param>
        /// <returns></returns>
        public int GetBankID(int depositID)
        {
            int bankID = 0;
            string sqlQuery = @"SELECT BankID 
                            FROM DepositHeader
                            WHERE DepositID = @DepositID";

            SqlConnection dataConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                //Open connection
                dataConnection.Open();
                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@DepositID", depositID);
                // ExecuteScalar yields the BankID of the matching header, or null when there is
                // none, and the result goes through NullHandler.ToInt32. An exception leaves the
                // result at 0.
                bankID = NullHandler.ToInt32(dataCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
            return bankID;
        }

        /// <summary>
        /// Gets the next deposit number which in theory is the max + 1
        /// </summary>
        /// <returns></returns>
        public int GetNextDepositNumber(int checkingAccountID)
        {
            int depositNumber = 0;
            // TOP 1 with a descending sort returns this bank's highest DepositNumber, so numbering
            // is kept per BankID and two banks can use the same number.
            string sqlQuery = @"SELECT TOP 1 DepositNumber FROM DepositHeader WHERE BankID = @BankID ORDER BY DepositNumber DESC";

            SqlConnection dataConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                //Open connection
                dataConnection.Open();
                SqlCommand dataCommand = new SqlCommand(sqlQuery, dataConnection);
                dataCommand.Parameters.AddWithValue("@BankID", checkingAccountID);
                // The highest number goes through NullHandler.ToInt32 and is then increased by
                // one, so a highest of 41 gives 42.
                depositNumber = NullHandler.ToInt32(dataCommand.ExecuteScalar());
                depositNumber++;
            }
            catch (Exception ex)
            {
                // When the query throws, the increment is skipped and 0 is returned.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                dataConnection.Close();
            }
            return depositNumber;
        }

        #endregion
    }
}

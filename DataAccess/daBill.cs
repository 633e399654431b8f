/*
 * Reads and writes bills in a SQL Server database: one BillHeader row holds the vendor, number and
 * date, and BillDetails rows hold the amount lines, linked by BillID. SaveBill inserts or updates
 * the header and replaces the detail lines inside one transaction. GetBill loads a bill into this
 * object's fields, which callers then read through the properties. FindBillNumber,
 * GetPreviousBillID and GetNextBillID support duplicate checks and stepping through bills in
 * BillID order. Each method opens its own connection from Pelbeza.UtilityCode.GetConnectionString,
 * and errors raised inside its try blocks are shown in a message box instead of being thrown to
 * the caller.
 */
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

namespace DataAccess
{
    //This class manages bill data.
    public class daBill
    {
        //the integer BillID.
        private int _billID;

        /// <summary>
        /// Holds the ID the database assigned when SaveBill inserted a new bill, or 0 if that
        /// insert failed; updating an existing bill leaves it unchanged.
        /// </summary>
        public int BillID
        {
            get
            {
                return _billID;
            }
            set
            {
                _billID = value;
            }
        }


        //the string Vendor Name.
        private string _vendorName;

        /// <summary>
        /// Filled by GetBill from the Vendors row joined on the bill's VendorID.
        /// </summary>
        public string VendorName
        {
            get
            {
                return _vendorName;
            }
            set
            {
                _vendorName = value;
            }
        }



        //The DateTime BillDate
        private System.DateTime _billDate;

        /// <summary>
        /// Filled by GetBill, which passes the stored date's text through NullHandler.ToDateMin.
        /// </summary>
        public System.DateTime BillDate
        {
            get
            {
                return _billDate;
            }
            set
            {
                _billDate = value;
            }
        }


        //The string Bill Number
        private string _billNumber;

        public string BillNumber
        {
            get
            {
                return _billNumber;
            }
            set
            {
                _billNumber = value;
            }
        }


        //The decimal Bill Total
        decimal _billTotal;

        public decimal BillTotal
        {
            get
            {
                return _billTotal;
            }
            set
            {
                _billTotal = value;
            }
        }

        
        //The DataTable, Bill Details
        DataTable _billDetails;

        /// <summary>
        /// GetBill sets this to a new table with BillID, Amount, Memo, LedgerAccountID and
        /// ControlID columns, one row per stored detail line; SaveBill takes its detail rows as a
        /// parameter and does not read this property.
        /// </summary>
        public DataTable BillDetails
        {
            get
            {
                return _billDetails;
            }
            set
            {
                _billDetails = value;
            }
        }

        //Save Bill in the database
        public void SaveBill(int billID, int vendorID, string billNumber,
           System.DateTime billDate, DataTable billDetail)
        {
            //If this is a new bill
            if (billID == 0)
            {
                // The two statements run as one batch. After the insert, SCOPE_IDENTITY gives the
                // identity value that insert created in this scope, and the @BillID output
                // parameter declared below returns it.
                string queryInsert = @"INSERT INTO BillHeader  
                (VendorID, BillNumber, BillDate)
                VALUES
                (@VendorID, @BillNumber, @BillDate)
                SET @BillID = SCOPE_IDENTITY()";

                // The connection is created outside the try so that the finally block can close it
                // whatever happens after Open.
                SqlConnection tempConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                {
                    tempConnection.Open();
                    // The header insert and the bulk copy of detail lines share this transaction,
                    // so either both are saved or neither is.
                    SqlTransaction tran = tempConnection.BeginTransaction();


                    SqlCommand tempCommand = new SqlCommand(queryInsert, tempConnection);
                    tempCommand.Transaction = tran;
                    try
                    {
                        // The output direction lets ExecuteNonQuery write the new ID back into
                        // paramBillID.Value, and the SQL int type makes it arrive as an int for
                        // the cast below.
                        SqlParameter paramBillID = new SqlParameter("@BillID", SqlDbType.Int);
                        paramBillID.Direction = ParameterDirection.Output;
                        tempCommand.Parameters.Add(paramBillID);
                        tempCommand.Parameters.AddWithValue("@VendorID", vendorID);
                        tempCommand.Parameters.AddWithValue("@BillNumber", billNumber);
                        tempCommand.Parameters.AddWithValue("@BillDate", billDate);
                        tempCommand.ExecuteNonQuery();
                        _billID = (int)paramBillID.Value;

                        // This staging table feeds the bulk copy. Its column order differs from
                        // the mappings below, which match columns by name, not position.
                        System.Data.DataTable currentBillDetails = new System.Data.DataTable();
                        currentBillDetails.Columns.Add("BillID", typeof(int));
                        currentBillDetails.Columns.Add("Amount", typeof(decimal));
                        currentBillDetails.Columns.Add("Memo", typeof(string));
                        currentBillDetails.Columns.Add("LedgerAccountID", typeof(int));
                        currentBillDetails.Columns.Add("ControlID", typeof(int));
                        // The loop runs from 0 to Count-1, so an empty detail table adds no rows
                        // and only the header is saved.
                        for(int i = 0; i<= billDetail.Rows.Count -1; i++)
                        {
                            // Rows whose Amount gives an empty string through
                            // NullHandler.MyToString are skipped and never reach BillDetails.
                            if (Pelbeza.NullHandler.MyToString(billDetail.Rows[i]["Amount"]) != "")
                            {
                                System.Data.DataRow dr = currentBillDetails.NewRow();

                                // Every copied line gets the ID just generated for the header,
                                // which links the details to it.
                                dr["BillID"] = _billID;
                                dr["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(billDetail.Rows[i]["LedgerAccountID"]);
                                // The text goes into a decimal column, so the DataRow converts it:
                                // "12.50" becomes 12.50. Text that is not a number throws, which
                                // lands in the catch below and rolls back the header insert too.
                                dr["Amount"] = billDetail.Rows[i]["Amount"].ToString();
                                dr["ControlID"] = Pelbeza.NullHandler.ToInt32(billDetail.Rows[i]["ControlID"]);
                                dr["Memo"] = billDetail.Rows[i]["Memo"].ToString();

                                currentBillDetails.Rows.Add(dr);
                            }
                        }
                        // The connection already has an open transaction, so tran must be passed
                        // here; the copy then commits or rolls back together with the header.
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(tempConnection, SqlBulkCopyOptions.Default, tran))
                        {
                            bulkCopy.DestinationTableName = "dbo.BillDetails";

                            // Because the mappings match by name, only these five columns are
                            // written to dbo.BillDetails, whatever order they have in either
                            // table.
                            SqlBulkCopyColumnMapping billColumn = new SqlBulkCopyColumnMapping("BillID", "BillID");
                            bulkCopy.ColumnMappings.Add(billColumn);

                            SqlBulkCopyColumnMapping detailColumn = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            bulkCopy.ColumnMappings.Add(detailColumn);

                            SqlBulkCopyColumnMapping controlColumn = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            bulkCopy.ColumnMappings.Add(controlColumn);

                            SqlBulkCopyColumnMapping amountColumn = new SqlBulkCopyColumnMapping("Amount", "Amount");
                            bulkCopy.ColumnMappings.Add(amountColumn);

                            SqlBulkCopyColumnMapping memoColumn = new SqlBulkCopyColumnMapping("Memo", "Memo");
                            bulkCopy.ColumnMappings.Add(memoColumn);

                            bulkCopy.WriteToServer(currentBillDetails);
                        }
                        tran.Commit();
                    }
                    catch (System.Exception e)
                    {
                        // The rollback undoes the header insert, and BillID is reset to 0 so it
                        // does not point at a header that was never kept.
                        MessageBox.Show(e.Message);
                        tran.Rollback();
                        _billID = 0;
                    }
                }
                catch
                {
                    // Catches failures outside the inner try, such as Open or BeginTransaction
                    // failing; on that path _billID keeps its earlier value.
                    MessageBox.Show("Connection failed");
                }
                finally
                {
                    tempConnection.Close();
                }
            }
            //If an existing bill is being edited
            else
            {
                // An edit rewrites the header fields in place; BillID itself stays the same.
                string queryUpdate = @"UPDATE BillHeader  
                SET VendorID =@VendorID,
                BillNumber = @BillNumber,
                BillDate = @BillDate
                WHERE BillID = @BillID";

                SqlConnection tempConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                {
                    tempConnection.Open();
                    SqlTransaction tran = tempConnection.BeginTransaction();

                    SqlCommand tempCommand = new SqlCommand(queryUpdate, tempConnection);
                    tempCommand.Transaction = tran;

                    try
                    {
                        tempCommand.Parameters.AddWithValue("@BillID", billID);
                        tempCommand.Parameters.AddWithValue("@VendorID", vendorID);
                        tempCommand.Parameters.AddWithValue("@BillNumber", billNumber);
                        tempCommand.Parameters.AddWithValue("@BillDate", billDate);
                        tempCommand.ExecuteNonQuery();

                        // All existing detail lines are deleted and the input lines reinserted, so
                        // the stored lines become exactly the non-empty input rows. A bill that
                        // had 3 lines and is saved with 2 ends with 2.
                        string queryDelete = @"DELETE FROM BillDetails  
                        WHERE BillID = @BillID";

                        SqlCommand commandDelete = new SqlCommand(queryDelete, tempConnection);
                        commandDelete.Parameters.AddWithValue("@BillID", billID);
                        // The delete runs in the same transaction, so if the later bulk copy
                        // fails, the rollback restores the old lines.
                        commandDelete.Transaction = tran;
                        commandDelete.ExecuteNonQuery();

                        System.Data.DataTable currentBillDetails = new System.Data.DataTable();
                        currentBillDetails.Columns.Add("BillID", typeof(int));
                        currentBillDetails.Columns.Add("Amount", typeof(decimal));
                        currentBillDetails.Columns.Add("Memo", typeof(string));
                        currentBillDetails.Columns.Add("LedgerAccountID", typeof(int));
                        currentBillDetails.Columns.Add("ControlID", typeof(int));
                        for (int i = 0; i <= billDetail.Rows.Count - 1; i++)
                        {
                            if (Pelbeza.NullHandler.MyToString(billDetail.Rows[i]["Amount"]) != "")
                            {
                                System.Data.DataRow dr = currentBillDetails.NewRow();

                                // Unlike the insert branch, the lines take the caller's billID,
                                // because no new ID is generated.
                                dr["BillID"] = billID;
                                dr["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(billDetail.Rows[i]["LedgerAccountID"]);
                                dr["Amount"] = billDetail.Rows[i]["Amount"].ToString();
                                dr["ControlID"] = Pelbeza.NullHandler.ToInt32(billDetail.Rows[i]["ControlID"]);
                                dr["Memo"] = billDetail.Rows[i]["Memo"].ToString();

                                currentBillDetails.Rows.Add(dr);
                            }
                        }
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(tempConnection, SqlBulkCopyOptions.Default, tran))
                        {
                            bulkCopy.DestinationTableName = "dbo.BillDetails";

                            SqlBulkCopyColumnMapping billColumn = new SqlBulkCopyColumnMapping("BillID", "BillID");
                            bulkCopy.ColumnMappings.Add(billColumn);

                            SqlBulkCopyColumnMapping detailColumn = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            bulkCopy.ColumnMappings.Add(detailColumn);

                            SqlBulkCopyColumnMapping controlColumn = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            bulkCopy.ColumnMappings.Add(controlColumn);

                            SqlBulkCopyColumnMapping amountColumn = new SqlBulkCopyColumnMapping("Amount", "Amount");
                            bulkCopy.ColumnMappings.Add(amountColumn);

                            SqlBulkCopyColumnMapping memoColumn = new SqlBulkCopyColumnMapping("Memo", "Memo");
                            bulkCopy.ColumnMappings.Add(memoColumn);

                            bulkCopy.WriteToServer(currentBillDetails);
                        }
                        tran.Commit();
                    }
                    catch
                    {
                        // Unlike the insert branch, this shows a fixed message instead of the
                        // exception text and does not touch BillID.
                        MessageBox.Show("Transaction failed");
                        tran.Rollback();
                    }
                }
                catch
                {
                    MessageBox.Show("Connection failed");
                }
                finally
                {
                    // Closing also rolls back a transaction that was not committed.
                    tempConnection.Close();
                }
            }
        }

        //Find a bill in the database with this vendor and this Bill Number
        public bool FindBillNumber(int vendorID, string billNumber, int billID)
        {
            // Returns true when another bill of the same vendor already uses this number. The
            // BillID filter leaves out the bill being edited, so saving it again with its own
            // number does not count as a duplicate.
            bool exists = false;
            SqlConnection tempConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                tempConnection.Open();
                string query = @"SELECT BillNumber FROM BillHeader 
                WHERE VendorID = @VendorID 
                AND BillNumber = @BillNumber 
                AND BillID !=@BillID";

                SqlCommand tempCommand = new SqlCommand(query, tempConnection);
                tempCommand.Parameters.AddWithValue("@VendorID", vendorID);
                tempCommand.Parameters.AddWithValue("@BillNumber", billNumber);
                tempCommand.Parameters.AddWithValue("@BillID", billID);

                // ExecuteScalar returns null when no row matches; only whether a row exists
                // matters, not the number it returns.
                if (tempCommand.ExecuteScalar() != null)
                {
                    exists = true;
                }
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                // If the query throws, exists stays false and the caller sees no duplicate.
                tempConnection.Close();
            }
            return exists;
        }

        
        //Get the BillID for the bill in the database before the current one
        public int GetPreviousBillID(int billID)
        {
            // For billID 0 the query has no filter, and ExecuteScalar takes the first row of the
            // descending list, which is the highest BillID. Example with IDs 3, 5 and 9: 0 gives
            // 9, and 5 gives 3.
            int previousBillID = 0;
            string query;

            if (billID == 0)
            {
                query = "SELECT BillID FROM BillHeader ORDER BY BillID DESC";
            }
            else
            {
                query = "SELECT TOP 1 BillID FROM BillHeader WHERE BillID < @BillID ORDER BY BillID DESC";
            }

            SqlConnection tempConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                tempConnection.Open();

                SqlCommand tempCommand = new SqlCommand(query, tempConnection);
                // The parameter is added in both cases; the query used for billID 0 has no @BillID
                // and ignores it.
                tempCommand.Parameters.AddWithValue("@BillID", billID);

                // When no BillID is lower, ExecuteScalar returns null and the result is whatever
                // NullHandler.ToInt32 makes of null.
                previousBillID = Pelbeza.NullHandler.ToInt32(tempCommand.ExecuteScalar());

            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                tempConnection.Close();
            }
            return previousBillID;
        }

      
        //Get the billID for the subsequent bill in the database. 
        public int GetNextBillID(int billID)
        {
            // For billID 0 no query runs and 0 is returned. Otherwise the smallest BillID above it
            // is taken: with IDs 3, 5 and 9, 5 gives 9.
            int nextBillID = 0;

            if (billID != 0)
            {
                string query = "SELECT TOP 1 BillID FROM BillHeader WHERE BillID > @BillID ORDER BY BillID";

                SqlConnection tempConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    tempConnection.Open();

                    SqlCommand tempCommand = new SqlCommand(query, tempConnection);
                    tempCommand.Parameters.AddWithValue("@BillID", billID);

                    nextBillID = Pelbeza.NullHandler.ToInt32(tempCommand.ExecuteScalar());
                }
                catch (System.Exception e)
                {
                    MessageBox.Show(e.Message);
                }
                finally
                {
                    tempConnection.Close();
                }
            }
            return nextBillID;
        }

        
        //Populate the public properties of the class with the properties of the given bill ID
        public void GetBill(int billID)
        {
            //Connect with the database
            SqlConnection tempConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            // The header and vendor name are read on one connection and the detail lines on a
            // second. Each part has its own catch, so a failed header read still lets the details
            // load.
            try
            {
                tempConnection.Open();

                //Set the public properties
                string query = @"SELECT BillHeader.VendorID, BillHeader.BillNumber, 
                        BillHeader.BillDate, Vendors.VendorName
                        FROM BillHeader
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillHeader.BillID = @BillID";

                SqlCommand tempCommand = new SqlCommand(query, tempConnection);
                tempCommand.Parameters.AddWithValue("@BillID", billID);

                // CloseConnection makes dr.Close also close tempConnection.
                SqlDataReader dr = tempCommand.ExecuteReader(CommandBehavior.CloseConnection);

                // Only the first matching row is read. Because of the inner join, a bill whose
                // VendorID has no Vendors row returns no row, and reading the fields then throws
                // into the catch below.
                dr.Read();
                
                _vendorName = Pelbeza.NullHandler.MyToString(dr["VendorName"]);
                _billNumber = Pelbeza.NullHandler.MyToString(dr["BillNumber"]);
                // The date is turned into text first and then passed to NullHandler.ToDateMin.
                _billDate = Pelbeza.NullHandler.ToDateMin(dr["BillDate"].ToString());
                dr.Close();
            }
            catch(System.Exception e)
            {
                MessageBox.Show(e.Message);
            }

            //Get all the detail lines in the bill details table which belong to this bill ID
            SqlConnection tempConnection2 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                tempConnection2.Open();

                string query = "SELECT * FROM BillDetails WHERE BillID = @BillID";
                SqlCommand tempCommand = new SqlCommand(query, tempConnection2);
                tempCommand.Parameters.AddWithValue("@BillID", billID);

                // A fresh table replaces any earlier BillDetails, so repeated calls do not pile up
                // lines; it has the same five columns that SaveBill builds.
                _billDetails = new System.Data.DataTable();
                _billDetails.Columns.Add("BillID", typeof(int));
                _billDetails.Columns.Add("Amount", typeof(decimal));
                _billDetails.Columns.Add("Memo", typeof(string));
                _billDetails.Columns.Add("LedgerAccountID", typeof(int));
                _billDetails.Columns.Add("ControlID", typeof(int));

                SqlDataReader dr = tempCommand.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    System.Data.DataRow currentBillDetails = _billDetails.NewRow();
                    // BillID, Amount and Memo are copied as read, so a database null stays DBNull,
                    // while the two ID columns pass through NullHandler.ToInt32.
                    currentBillDetails["BillID"] = dr["BillID"];
                    currentBillDetails["Amount"] = dr["Amount"];
                    currentBillDetails["Memo"] = dr["Memo"];
                    currentBillDetails["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(dr["LedgerAccountID"]);
                    currentBillDetails["ControlID"] = Pelbeza.NullHandler.ToInt32(dr["ControlID"]);
                    _billDetails.Rows.Add(currentBillDetails);
                }
                dr.Close();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        //Delete the given bill in the database
        public void DeleteBill(int thisBillID)
        {
            SqlConnection tempConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                tempConnection.Open();
                // The header row is deleted first and the detail rows second, on one command with
                // no transaction, so each delete takes effect on its own.
                string query = "DELETE FROM BillHeader WHERE BillID = @BillHeaderID";
                SqlCommand tempCommand = new SqlCommand(query, tempConnection);
                tempCommand.Parameters.AddWithValue("@BillHeaderID", thisBillID);
                tempCommand.ExecuteNonQuery();

                query = "DELETE FROM BillDetails WHERE BillID = @BillDetailID";
                tempCommand.CommandText = query;
                // This adds a second parameter instead of replacing the first; @BillHeaderID stays
                // in the collection, but the new command text uses only @BillDetailID.
                tempCommand.Parameters.AddWithValue("@BillDetailID", thisBillID);
                tempCommand.ExecuteNonQuery();
            }
            catch(System.Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                tempConnection.Close();
            }
        }
    }
}

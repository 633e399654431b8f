/*
 * Reads and writes floorplan bills, each stored as one FloorplanHeader row and any number of
 * FloorplanDetails line rows keyed by BillID. SaveBill inserts or updates a header and rewrites
 * its lines inside one transaction, bulk-copying the lines from a caller-supplied DataTable.
 * GetBill loads one bill's header into the vendor, number and date fields and its lines into
 * FloorplanDetails. GetPreviousBillID and GetNextBillID step through bills in BillID order, and
 * FindBillNumber checks for a repeated bill number per vendor. Errors are shown in a message box
 * and not thrown to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using Pelbeza;

namespace DataAccess
{
    public class daFloorplan
    {
        /// <summary>
        /// Set to the new identity by SaveBill's insert path and reset to 0 when that insert rolls
        /// back. GetBill does not change it.
        /// </summary>
        private int _floorplanID;
        private string _vendorName;

        private DateTime _billDate;
        private string _billNumber;
        private decimal _floorplanTotal;
        /// <summary>
        /// Rebuilt by GetBill with BillID, Amount, Memo, LedgerAccountID and ControlID columns; it
        /// has no InCostOverride column.
        /// </summary>
        private DataTable _floorplanDetails;

        public int BillID
        {
            get
            {
                return _floorplanID;
            }
            set
            {
                _floorplanID = value;
            }
        }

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
        public DateTime BillDate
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

        public decimal FloorplanTotal
        {
            get
            {
                return _floorplanTotal;
            }
            set
            {
                _floorplanTotal = value;
            }
        }

        public DataTable FloorplanDetails
        {
            get
            {
                return _floorplanDetails;
            }
            set
            {
                _floorplanDetails = value;
            }
        }

        public daFloorplan()
            : base()
        {
        }


        /// <summary>
        /// A floorplanID of 0 inserts a new header and its lines; any other value updates that
        /// header and replaces all of its lines. The header values come from the arguments, not
        /// from the properties. Each row of floorplanDetail needs Amount, LedgerAccountID,
        /// ControlID and Memo columns. Nothing is returned; after a successful insert the new id is
        /// available through BillID.
        /// </summary>
        public void SaveBill(int floorplanID, int vendorID, string billNumber, DateTime billDate, DataTable floorplanDetail)
        {
            if (floorplanID == 0)
            {


                // The INSERT and SET run as one batch inside the transaction, so SCOPE_IDENTITY
                // gives this header's new BillID.
                string sql = @"INSERT INTO FloorplanHeader  
                (VendorID, BillNumber, BillDate)
                VALUES
                (@VendorID, @BillNumber, @BillDate)
                SET @BillID = SCOPE_IDENTITY()";

                using (SqlConnection cnnFloorplan = new SqlConnection(UtilityCode.GetConnectionString()))
                {
                    try
                    {
                        cnnFloorplan.Open();

                        // While this local transaction is open, every command on the connection
                        // must have its Transaction set to it, or SqlCommand throws; the bulk copy
                        // below is given it for the same reason.
                        SqlTransaction stnFloorplanTran = cnnFloorplan.BeginTransaction();
                        SqlCommand cmdHeader = new SqlCommand(sql, cnnFloorplan);

                        cmdHeader.Transaction = stnFloorplanTran;

                        try
                        {

                            SqlParameter prmFloorplanID = new SqlParameter("@BillID", SqlDbType.Int);
                            prmFloorplanID.Direction = ParameterDirection.Output;
                            cmdHeader.Parameters.Add(prmFloorplanID);
                            

                            cmdHeader.Parameters.AddWithValue("@VendorID", vendorID);
                            cmdHeader.Parameters.AddWithValue("@BillNumber", billNumber);
                            cmdHeader.Parameters.AddWithValue("@BillDate", billDate);

                            cmdHeader.ExecuteNonQuery();

                            // The id is needed before building the line rows, because each line
                            // carries it as BillID.
                            _floorplanID = (int)prmFloorplanID.Value;

                            // Staging table for the bulk copy. The mappings below match columns by
                            // name, so its column order does not have to match the destination
                            // table.
                            DataTable dtbl = new DataTable();
                            dtbl.Columns.Add("BillID", typeof(int));
                            dtbl.Columns.Add("Amount", typeof(decimal));
                            dtbl.Columns.Add("Memo", typeof(string));
                            dtbl.Columns.Add("LedgerAccountID", typeof(int));
                            dtbl.Columns.Add("ControlID", typeof(int));
                            dtbl.Columns.Add("InCostOverride", typeof(bool));

                            for (int i = 0; i <= floorplanDetail.Rows.Count - 1; i++)
                            {
                                // Rows with a blank Amount are not written. For example, 3 grid
                                // rows with the second Amount empty produce 2 detail lines.
                                if (NullHandler.MyToString(floorplanDetail.Rows[i]["Amount"]) != "")
                                {
                                    DataRow dr = dtbl.NewRow();
                                    dr["BillID"] = _floorplanID;
                                    dr["LedgerAccountID"] = NullHandler.ToInt32(floorplanDetail.Rows[i]["LedgerAccountID"]);
                                    // The string is converted by the decimal column when it is
                                    // assigned. A non-numeric amount throws here, inside the try,
                                    // and the header insert is rolled back.
                                    dr["Amount"] = floorplanDetail.Rows[i]["Amount"].ToString();
                                    dr["ControlID"] = NullHandler.ToInt32(floorplanDetail.Rows[i]["ControlID"]);
                                    dr["Memo"] = floorplanDetail.Rows[i]["Memo"].ToString();
                                    // Every line written by SaveBill gets InCostOverride set to
                                    // true.
                                    dr["InCostOverride"] = true;
                                    dtbl.Rows.Add(dr);
                                }
                            }

                            // Passing the open transaction puts the bulk insert in the same unit
                            // of work as the header, so the header and its lines commit or roll
                            // back together.
                            using (SqlBulkCopy bc = new SqlBulkCopy(cnnFloorplan, SqlBulkCopyOptions.Default, stnFloorplanTran))
                            {
                                bc.DestinationTableName = "dbo.FloorplanDetails";
                                SqlBulkCopyColumnMapping cmap1 = new SqlBulkCopyColumnMapping("BillID", "BillID");
                                bc.ColumnMappings.Add(cmap1);
                                
                                SqlBulkCopyColumnMapping cmap2 = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                                bc.ColumnMappings.Add(cmap2);
                                SqlBulkCopyColumnMapping cmap3 = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                                bc.ColumnMappings.Add(cmap3);
                                SqlBulkCopyColumnMapping cmap4 = new SqlBulkCopyColumnMapping("Amount", "Amount");
                                bc.ColumnMappings.Add(cmap4);
                                SqlBulkCopyColumnMapping cmap5 = new SqlBulkCopyColumnMapping("Memo", "Memo");
                                bc.ColumnMappings.Add(cmap5);
                                SqlBulkCopyColumnMapping cmap6 = new SqlBulkCopyColumnMapping("InCostOverride", "InCostOverride");
                                bc.ColumnMappings.Add(cmap6);

                                // A bulk-copy failure is passed on to the catch below, which
                                // reports it and rolls the header back together with its lines.
                                bc.WriteToServer(dtbl);
                            }

                            // Committed only after the header and all of its lines are written.
                            stnFloorplanTran.Commit();
                        }


                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            stnFloorplanTran.Rollback();
                            // Reset so that BillID does not report the id of a header that was
                            // rolled back.
                            _floorplanID = 0;
                        }
                    }
                    catch
                    {
                        // Catches failures of Open or BeginTransaction, and any exception that
                        // escapes the inner catch, including one thrown by Rollback.
                        MessageBox.Show("Connection failed");
                    }
                } 
            }
            else
            {
                // Update path: the header is updated in place, then its lines are deleted and
                // written again, all in one transaction.
                string sql = @"UPDATE FloorplanHeader  
                SET VendorID =@VendorID,
                BillNumber = @BillNumber,
                BillDate = @BillDate
                WHERE BillID = @BillID";

                using (SqlConnection cnnFloorplan = new SqlConnection(UtilityCode.GetConnectionString()))
                {
                    try
                    {

                        cnnFloorplan.Open();

                        SqlTransaction stnFloorplanTran = cnnFloorplan.BeginTransaction();
                        SqlCommand cmdFloorplan = new SqlCommand(sql, cnnFloorplan);

                        cmdFloorplan.Transaction = stnFloorplanTran;                                     
     
                        try
                        {
                            cmdFloorplan.Parameters.AddWithValue("@BillID", floorplanID);
                            cmdFloorplan.Parameters.AddWithValue("@VendorID", vendorID);
                            cmdFloorplan.Parameters.AddWithValue("@BillNumber", billNumber);
                            cmdFloorplan.Parameters.AddWithValue("@BillDate", billDate);

                            cmdFloorplan.ExecuteNonQuery();

                            // The lines are replaced as a whole rather than matched one by one, so
                            // lines removed from the grid disappear. For example, a bill with 4
                            // stored lines saved with 3 non-blank grid rows ends with 3 lines.
                            string deleteSql = @"DELETE FROM FloorplanDetails  
                        WHERE BillID = @BillID";

                            SqlCommand cmd = new SqlCommand(deleteSql, cnnFloorplan);
                            cmd.Parameters.AddWithValue("@BillID", floorplanID);
                            // This command must join the open transaction like the header command
                            // does.
                            cmd.Transaction = stnFloorplanTran;
                            cmd.ExecuteNonQuery();

                            DataTable dtbl = new DataTable();
                            dtbl.Columns.Add("BillID", typeof(int));
                            dtbl.Columns.Add("Amount", typeof(decimal));
                            dtbl.Columns.Add("Memo", typeof(string));
                            dtbl.Columns.Add("LedgerAccountID", typeof(int));
                            dtbl.Columns.Add("ControlID", typeof(int));
                            dtbl.Columns.Add("InCostOverride", typeof(bool));

                            for (int i = 0; i <= floorplanDetail.Rows.Count - 1; i++)
                            {
                                if (NullHandler.MyToString(floorplanDetail.Rows[i]["Amount"]) != "")
                                {
                                    DataRow dr = dtbl.NewRow();
                                    // This path uses the passed floorplanID, because no new id is
                                    // created; _floorplanID is left unchanged here.
                                    dr["BillID"] = floorplanID;
                                    dr["LedgerAccountID"] = NullHandler.ToInt32(floorplanDetail.Rows[i]["LedgerAccountID"]);
                                    dr["Amount"] = floorplanDetail.Rows[i]["Amount"].ToString();
                                    dr["ControlID"] = NullHandler.ToInt32(floorplanDetail.Rows[i]["ControlID"]);
                                    dr["Memo"] = floorplanDetail.Rows[i]["Memo"].ToString();
                                    dr["InCostOverride"] = true;
                                    dtbl.Rows.Add(dr);
                                }
                            }

                            using (SqlBulkCopy bc = new SqlBulkCopy(cnnFloorplan, SqlBulkCopyOptions.Default, stnFloorplanTran))
                            {
                                bc.DestinationTableName = "dbo.FloorplanDetails";
                                SqlBulkCopyColumnMapping cmap1 = new SqlBulkCopyColumnMapping("BillID", "BillID");
                                bc.ColumnMappings.Add(cmap1);

                                SqlBulkCopyColumnMapping cmap2 = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                                bc.ColumnMappings.Add(cmap2);
                                SqlBulkCopyColumnMapping cmap3 = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                                bc.ColumnMappings.Add(cmap3);
                                SqlBulkCopyColumnMapping cmap4 = new SqlBulkCopyColumnMapping("Amount", "Amount");
                                bc.ColumnMappings.Add(cmap4);
                                SqlBulkCopyColumnMapping cmap5 = new SqlBulkCopyColumnMapping("Memo", "Memo");
                                bc.ColumnMappings.Add(cmap5);
                                SqlBulkCopyColumnMapping cmap6 = new SqlBulkCopyColumnMapping("InCostOverride", "InCostOverride");
                                bc.ColumnMappings.Add(cmap6);

                                // Bulk-copy errors on this path are passed on to the outer catch,
                                // so Commit is skipped.
                                bc.WriteToServer(dtbl);
                            }

                            stnFloorplanTran.Commit();
                        }
                        catch
                        {
                            // Only a generic message is shown here; the exception's own text is
                            // not displayed.
                            MessageBox.Show("Transaction failed");
                            stnFloorplanTran.Rollback();
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Connection failed");
                    }
                }
                
            }

            
        }

        /// <summary>
        /// Returns true when some other bill of the same vendor already uses billNumber. The BillID
        /// != test excludes the bill being edited, so saving a bill again does not match itself.
        /// For example, if vendor 4 has bill 10 numbered A1, then FindBillNumber(4, "A1", 10) is
        /// false and FindBillNumber(4, "A1", 11) is true. ExecuteScalar returns null when no row
        /// matches.
        /// </summary>
        public bool FindBillNumber(int vendorID, string billNumber, int floorplanID)
        {
            bool ret = false;


            using (SqlConnection cnnFloorplan = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnFloorplan.Open();

                    string sql = "SELECT BillNumber FROM FloorplanHeader "+
                    "WHERE VendorID = @VendorID "+
                    "AND BillNumber = @BillNumber "+
                    "AND BillID !=@BillID";

                    SqlCommand cmdFloorplan = new SqlCommand(sql, cnnFloorplan);

                    cmdFloorplan.Parameters.AddWithValue("@VendorID", vendorID);
                    cmdFloorplan.Parameters.AddWithValue("@BillNumber", billNumber);
                    cmdFloorplan.Parameters.AddWithValue("@BillID", floorplanID);

                    if (cmdFloorplan.ExecuteScalar() != null)
                    {
                        ret = true;
                    }
                }

                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            return ret;

        }

        /// <summary>
        /// With 0, the query lists all BillIDs in descending order and ExecuteScalar takes the
        /// first column of the first row, which is the highest id. Any other value gives the
        /// largest id below it. For example, with bills 5, 8 and 12, GetPreviousBillID(0) is 12 and
        /// GetPreviousBillID(12) is 8. The parameter is added in both cases even though the 0 query
        /// does not reference it.
        /// </summary>
        public int GetPreviousBillID(int floorplanID)
        {
            int ret = 0;
            string sql;
            if (floorplanID == 0)
            {
                sql = "SELECT BillID FROM FloorplanHeader ORDER BY BillID DESC";
            }
            else
            {
                sql = "SELECT TOP 1 BillID FROM FloorplanHeader WHERE BillID < @BillID " +
                 "ORDER BY BillID DESC";
            }

            using (SqlConnection cnnFloorplan = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnFloorplan.Open();

                    SqlCommand cmdFloorplan = new SqlCommand(sql, cnnFloorplan);
                    cmdFloorplan.Parameters.AddWithValue("@BillID", floorplanID);
                    

                    // The result is converted through ToInt32, matching the int bill id.
                    ret = NullHandler.ToInt32(cmdFloorplan.ExecuteScalar());

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the smallest BillID above the given one; with bills 5, 8 and 12,
        /// GetNextBillID(8) is 12. A floorplanID of 0 returns 0 without querying.
        /// </summary>
        public int GetNextBillID(int floorplanID)
        {
            int ret = 0;

            if (floorplanID != 0)
            {
                string sql = "SELECT TOP 1 BillID FROM FloorplanHeader WHERE BillID > @BillID " +
                 "ORDER BY BillID";


                using (SqlConnection cnnFloorplan = new SqlConnection(UtilityCode.GetConnectionString()))
                {
                    try
                    {
                        cnnFloorplan.Open();

                        SqlCommand cmdFloorplan = new SqlCommand(sql, cnnFloorplan);
                        cmdFloorplan.Parameters.AddWithValue("@BillID", floorplanID);

                        ret = NullHandler.ToInt32(cmdFloorplan.ExecuteScalar());

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses two separate connections in turn. The first fills the vendor name, bill number and
        /// date fields; the second rebuilds FloorplanDetails for the same bill id.
        /// </summary>
        public void GetBill(int billID)
        {
            using (SqlConnection cnnFloorplan = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnFloorplan.Open();

                    // Because of the inner join, a bill whose VendorID has no Vendors row returns
                    // no row.
                    string sql = @"SELECT fh.VendorID, fh.BillNumber, 
                        fh.BillDate, ve.VendorName
                        FROM FloorplanHeader fh
                        INNER JOIN Vendors ve ON fh.VendorID = ve.VendorID
                        WHERE fh.BillID = @BillID";

                    SqlCommand cmdFloorplan = new SqlCommand(sql, cnnFloorplan);


                    cmdFloorplan.Parameters.AddWithValue("@BillID", billID);

                    // CloseConnection makes closing the reader also close the connection.
                    SqlDataReader dr =
                        cmdFloorplan.ExecuteReader(
                        CommandBehavior.CloseConnection);

                    // When no row comes back, the column reads below throw, the message is shown,
                    // and the fields keep their earlier values.
                    dr.Read();

                    _vendorName = NullHandler.MyToString(dr["VendorName"]);
                    _billNumber = NullHandler.MyToString(dr["BillNumber"]);

                    // BillDate is turned into a string first and then passed to
                    // NullHandler.ToDateMin.
                    _billDate = NullHandler.ToDateMin(dr["BillDate"].ToString());

                    dr.Close();
                }

                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            using (SqlConnection cnnFloorplan = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnFloorplan.Open();

                    string sql = "SELECT * FROM FloorplanDetails WHERE BillID = @BillID";

                    SqlCommand cmdFloorplan = new SqlCommand(sql, cnnFloorplan);


                    cmdFloorplan.Parameters.AddWithValue("@BillID", billID);
                    // A new table is made on every call so that lines from a previously loaded
                    // bill never remain. If the query then fails, the table stays empty.
                    _floorplanDetails = new DataTable();
                    _floorplanDetails.Columns.Add("BillID", typeof(int));
                    _floorplanDetails.Columns.Add("Amount", typeof(decimal));
                    _floorplanDetails.Columns.Add("Memo", typeof(string));
                    _floorplanDetails.Columns.Add("LedgerAccountID", typeof(int));
                    _floorplanDetails.Columns.Add("ControlID", typeof(int));

                    SqlDataReader dr =
                        cmdFloorplan.ExecuteReader(
                        CommandBehavior.CloseConnection);

                    while (dr.Read())
                    {

                        DataRow dataRow = _floorplanDetails.NewRow();

                        // BillID, Amount and Memo are copied as read, and the DataRow converts
                        // them to the column types. The two id columns go through
                        // NullHandler.ToInt32.
                        dataRow["BillID"] = dr["BillID"];
                        dataRow["Amount"] = dr["Amount"];
                        dataRow["Memo"] = dr["Memo"];
                        dataRow["LedgerAccountID"] = NullHandler.ToInt32(dr["LedgerAccountID"]);
                        dataRow["ControlID"] = NullHandler.ToInt32(dr["ControlID"]);                     

                        _floorplanDetails.Rows.Add(dataRow);
                    }

                    dr.Close();
                }

                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes the header first and then its lines, reusing one command. The second statement
        /// gets its own parameter name while the first parameter stays attached to the command.
        /// </summary>
        public void DeleteBill(int thisBillID)
        {
            using (SqlConnection cnnFloorplan = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnFloorplan.Open();


                    string sql = "DELETE FROM FloorplanHeader WHERE BillID = @FloorplanHeaderID";

                    SqlCommand cmdFloorplan = new SqlCommand(sql, cnnFloorplan);

                    cmdFloorplan.Parameters.AddWithValue("@FloorplanHeaderID", thisBillID);

                    cmdFloorplan.ExecuteNonQuery();

                    sql = "DELETE FROM FloorplanDetails WHERE BillID = @FloorplanDetailID";
                    cmdFloorplan.CommandText = sql;
                    cmdFloorplan.Parameters.AddWithValue("@FloorplanDetailID", thisBillID);

                    cmdFloorplan.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnnFloorplan.Close();
                }
            }
        }
    }
}

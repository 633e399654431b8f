/*
 * Converts an older dBASE vehicle inventory into the SQL Server Vehicles table and posts opening
 * balances for it. It also reports each vehicle's delivery state, updates asking prices and builds
 * the vehicle lists used for listing feeds. The conversion makes two passes over the same dBASE
 * table. The first pass bulk copies the vehicle rows. The second reads each vehicle's total cost,
 * finds the new vehicle by stock number, writes one bill per vehicle and then one balancing
 * journal entry, so the bulk copy must finish before any posting starts. The readers, the updater
 * and the list builders each open their own connection, show any exception in a message box and
 * fall back to a default value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public partial class daVehicle : daBase
    {

        #region Methods

        /// <summary>
        /// Returns false if opening, reading or bulk copying the dBASE data fails. Otherwise it
        /// goes on to post a bill per vehicle, then a journal entry that offsets the summed totals,
        /// and returns true.
        /// </summary>
        public bool ConvertDbfVehiclesTable()
        {
            // Stays false until the last step of the method, so every early return reports
            // failure.
            bool blnSuccess = false;
            //Create a new DataTable.
            DataTable dt = new DataTable();

            // Create new DataColumns, set DataType, 
            // ColumnName and add to DataTable.    
            dt.Columns.Add("VehicleID", typeof(Int32));
            // VehicleID, added just above, is never filled and never mapped for the bulk copy, so
            // no value is written to it from here.
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("DeliveredStatus", typeof(Int32));
            dt.Columns.Add("InDate", typeof(DateTime));
            dt.Columns.Add("AcquiredFrom", typeof(string));
            dt.Columns.Add("Year", typeof(Int32));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("Series", typeof(string));
            dt.Columns.Add("Style", typeof(string));
            dt.Columns.Add("Color", typeof(string));
            dt.Columns.Add("Cylinders", typeof(string));
            dt.Columns.Add("Mileage", typeof(string));
            dt.Columns.Add("Title", typeof(string));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("GVWR", typeof(string));
            dt.Columns.Add("EmptyWeight", typeof(string));
            dt.Columns.Add("Feature1", typeof(string));
            dt.Columns.Add("Feature2", typeof(string));
            dt.Columns.Add("Feature3", typeof(string));
            dt.Columns.Add("Feature4", typeof(string));
            dt.Columns.Add("Feature5", typeof(string));
            dt.Columns.Add("Feature6", typeof(string));
            dt.Columns.Add("Feature7", typeof(string));
            dt.Columns.Add("Feature8", typeof(string));
            dt.Columns.Add("AskingPrice", typeof(string));
            // Pack and Consignment get fixed defaults for every converted row, because the dBASE
            // query has no source column for them.
            dt.Columns.Add("Pack", typeof(decimal));
            dt.Columns.Add("Consignment", typeof(bool));
            
            // These are declared outside the try so that the reading loop can reuse one row
            // variable.
            DataRow dr;
            System.Data.OleDb.OleDbCommand cmd;
            System.Data.OleDb.OleDbDataReader rdr;
            //Query the database
            string sql = @"SELECT Stocknum, Stockdate, Year, Make, Model,
                        Style, Color, Cyl, Mileage, Title, Vin, Retail                            
                        FROM Vehinv WHERE TotCost >0";
            // Jet opens the dBASE IV files through a folder path, and the FROM clause names one
            // table file inside that folder.
            string strConnection = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\Sk1\;Extended Properties=dBASE IV";
            System.Data.OleDb.OleDbConnection cn = new System.Data.OleDb.OleDbConnection(strConnection);
            // Any failure while opening, reading or setting up the copy lands in the bare catch
            // below, which returns false.
            try
            {
                cn.Open();
                //get the vehicles
                cmd = new System.Data.OleDb.OleDbCommand(sql, cn);
                string strYear;
                // Only rows with TotCost above zero are read. The totals query in the second pass
                // uses the same filter, so both passes cover the same vehicles.
                rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    dr = dt.NewRow();
                    dr["StockNumber"] = rdr["Stocknum"].ToString();
                    // Every converted vehicle starts with status 0, the in-stock value that
                    // GetAutotraderList filters on.
                    dr["DeliveredStatus"] = 0;
                    dr["InDate"] = Pelbeza.NullHandler.ToDateMin(rdr["Stockdate"]);
                    dr["AcquiredFrom"] = null; 
                    // The source stores a two-digit year. A value above 11 is taken as the 1900s,
                    // so 98 becomes "1998", and 10 becomes "2010".
                    strYear = rdr["Year"].ToString();
                    if (Pelbeza.NullHandler.ToInt32(rdr["Year"]) > 11)
                    {
                        strYear = "19" + strYear;
                    }
                    else
                    {
                        strYear = "20" + strYear;
                    }
                    // The prefixed string is parsed back to an integer for the Int32 Year column.
                    dr["Year"] = Pelbeza.NullHandler.ToInt32(strYear);
                    
                    // Text fields are copied with ToString, so a null source value becomes an
                    // empty string rather than DBNull.
                    dr["Make"] = rdr["Make"].ToString();
                    dr["Model"] = rdr["Model"].ToString();
                    dr["Series"] = null;
                    dr["Style"] = rdr["Style"].ToString();
                    dr["Color"] = rdr["Color"].ToString();
                    dr["Cylinders"] = Pelbeza.NullHandler.ToInt32(rdr["Cyl"]);
                    dr["Mileage"] = Pelbeza.NullHandler.ToInt32(rdr["Mileage"]).ToString();
                    dr["Title"] = rdr["Title"].ToString(); 
                    dr["Vin"] = rdr["Vin"].ToString();
                    dr["GVWR"] = null;
                    dr["EmptyWeight"] = null;
                    dr["Feature1"] = null;
                    dr["Feature2"] = null;
                    dr["Feature3"] = null;
                    dr["Feature4"] = null;
                    dr["Feature5"] = null;
                    dr["Feature6"] = null;
                    dr["Feature7"] = null;
                    dr["Feature8"] = null;
                    // Retail from the source becomes the AskingPrice, converted through
                    // NullHandler.ToDecimal.
                    dr["AskingPrice"] = Pelbeza.NullHandler.ToDecimal(rdr["Retail"]);
                    dr["Pack"] = 0;
                    dr["Consignment"] = false; 
                    dt.Rows.Add(dr);
                }
                // The reader is closed here, but cn stays open because the totals query in the
                // second pass reuses it.
                rdr.Close();
                cmd.Dispose();

                // The bulk copy runs on its own SQL Server connection, separate from the dBASE
                // one, and the using block disposes it when the copy ends or fails.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(Pelbeza.UtilityCode.GetConnectionString()))
                {
                    // Rows are appended to dbo.Vehicles, and nothing is cleared first.
                    bulkCopy.DestinationTableName = "dbo.Vehicles";
                    // Once any mapping is added, only the mapped columns are copied, each matched
                    // by name rather than by position.
                    SqlBulkCopyColumnMapping mStockNumber = new SqlBulkCopyColumnMapping("StockNumber", "StockNumber");
                    bulkCopy.ColumnMappings.Add(mStockNumber);
                    SqlBulkCopyColumnMapping mDeliveredStatus = new SqlBulkCopyColumnMapping("DeliveredStatus", "DeliveredStatus");
                    bulkCopy.ColumnMappings.Add(mDeliveredStatus);
                    SqlBulkCopyColumnMapping mInDate = new SqlBulkCopyColumnMapping("InDate", "InDate");
                    bulkCopy.ColumnMappings.Add(mInDate);
                    SqlBulkCopyColumnMapping mAcquiredFrom = new SqlBulkCopyColumnMapping("AcquiredFrom", "AcquiredFrom");
                    bulkCopy.ColumnMappings.Add(mAcquiredFrom);
                    SqlBulkCopyColumnMapping mYear = new SqlBulkCopyColumnMapping("Year", "Year");
                    bulkCopy.ColumnMappings.Add(mYear);
                    SqlBulkCopyColumnMapping mMake = new SqlBulkCopyColumnMapping("Make", "Make");
                    bulkCopy.ColumnMappings.Add(mMake);
                    SqlBulkCopyColumnMapping mModel = new SqlBulkCopyColumnMapping("Model", "Model");
                    bulkCopy.ColumnMappings.Add(mModel);
                    SqlBulkCopyColumnMapping mSeries = new SqlBulkCopyColumnMapping("Series", "Series");
                    bulkCopy.ColumnMappings.Add(mSeries);
                    SqlBulkCopyColumnMapping mStyle = new SqlBulkCopyColumnMapping("Style", "Style");
                    bulkCopy.ColumnMappings.Add(mStyle);
                    SqlBulkCopyColumnMapping mColor = new SqlBulkCopyColumnMapping("Color", "Color");
                    bulkCopy.ColumnMappings.Add(mColor);
                    SqlBulkCopyColumnMapping mCylinders = new SqlBulkCopyColumnMapping("Cylinders", "Cylinders");
                    bulkCopy.ColumnMappings.Add(mCylinders);
                    SqlBulkCopyColumnMapping mMileage = new SqlBulkCopyColumnMapping("Mileage", "Mileage");
                    bulkCopy.ColumnMappings.Add(mMileage);
                    SqlBulkCopyColumnMapping mTitle = new SqlBulkCopyColumnMapping("Title", "Title");
                    bulkCopy.ColumnMappings.Add(mTitle);
                    SqlBulkCopyColumnMapping mVin = new SqlBulkCopyColumnMapping("Vin", "Vin");
                    bulkCopy.ColumnMappings.Add(mVin);
                    SqlBulkCopyColumnMapping mGVWR = new SqlBulkCopyColumnMapping("GVWR", "GVWR");
                    bulkCopy.ColumnMappings.Add(mGVWR);
                    SqlBulkCopyColumnMapping mEmptyWeight = new SqlBulkCopyColumnMapping("EmptyWeight", "EmptyWeight");
                    bulkCopy.ColumnMappings.Add(mEmptyWeight);
                    SqlBulkCopyColumnMapping mFeature1 = new SqlBulkCopyColumnMapping("Feature1", "Feature1");
                    bulkCopy.ColumnMappings.Add(mFeature1);
                    SqlBulkCopyColumnMapping mFeature2 = new SqlBulkCopyColumnMapping("Feature2", "Feature2");
                    bulkCopy.ColumnMappings.Add(mFeature2);
                    SqlBulkCopyColumnMapping mFeature3 = new SqlBulkCopyColumnMapping("Feature3", "Feature3");
                    bulkCopy.ColumnMappings.Add(mFeature3);
                    SqlBulkCopyColumnMapping mFeature4 = new SqlBulkCopyColumnMapping("Feature4", "Feature4");
                    bulkCopy.ColumnMappings.Add(mFeature4);
                    SqlBulkCopyColumnMapping mFeature5 = new SqlBulkCopyColumnMapping("Feature5", "Feature5");
                    bulkCopy.ColumnMappings.Add(mFeature5);
                    SqlBulkCopyColumnMapping mFeature6 = new SqlBulkCopyColumnMapping("Feature6", "Feature6");
                    bulkCopy.ColumnMappings.Add(mFeature6);
                    SqlBulkCopyColumnMapping mFeature7 = new SqlBulkCopyColumnMapping("Feature7", "Feature7");
                    bulkCopy.ColumnMappings.Add(mFeature7);
                    SqlBulkCopyColumnMapping mFeature8 = new SqlBulkCopyColumnMapping("Feature8", "Feature8");
                    bulkCopy.ColumnMappings.Add(mFeature8);
                    SqlBulkCopyColumnMapping mAskingPrice = new SqlBulkCopyColumnMapping("AskingPrice", "AskingPrice");
                    bulkCopy.ColumnMappings.Add(mAskingPrice);
                    SqlBulkCopyColumnMapping mPack = new SqlBulkCopyColumnMapping("Pack", "Pack");
                    bulkCopy.ColumnMappings.Add(mPack);
                    SqlBulkCopyColumnMapping mConsignment = new SqlBulkCopyColumnMapping("Consignment", "Consignment");
                    bulkCopy.ColumnMappings.Add(mConsignment);
                    
                    try
                    {
                        // A failed bulk copy is shown here and does not reach the outer catch. The
                        // method then returns false without posting any opening balances.
                        bulkCopy.WriteToServer(dt);
                    }
                    catch (Exception ex)
                    {
                        // Closes the dBASE connection itself, because this return skips the rest
                        // of the method.
                        MessageBox.Show(ex.Message);
                        cn.Close();
                        return blnSuccess;
                    }
                }
            }
            catch 
            {
                // The generic text replaces the exception detail for any failure in the first
                // pass.
                MessageBox.Show("File definition error.  Contact tech support.");
                return blnSuccess;
            }


            //do the totvehinv - create one record per vehicle only
            //query the database

            string sqlTot = @"SELECT v.Stocknum AS StockNumber, v.Totcost AS Total
                        FROM Vehinv v WHERE Totcost >0";

            // Runs against cn, which is still open after a successful bulk copy.
            System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand(sqlTot, cn);
            System.Data.OleDb.OleDbDataReader reader = command.ExecuteReader();
            command.Dispose();


            // All bill and journal inserts share this connection. No transaction is opened, so
            // each insert commits on its own.
            SqlConnection cn1 = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cn1.Open();
                SqlCommand cmdBillHeaderAdd = null;
                SqlCommand cmdBillDetAdd = null;
                SqlCommand cmdEntryAdd = null;
                SqlCommand cmdDetAdd = null;
                SqlCommand cmdOffsetAdd = null;


                #region SQL
                // The batch inserts a header and returns its new identity through the @BillID
                // output parameter.
                string sqlBillHeaderAdd = @"INSERT INTO BillHeader (VendorID, BillNumber, BillDate) 
                        VALUES (@VendorID, @BillNumber, @BillDate)
                        SET @BillID = SCOPE_IDENTITY()";

                
                string sqlBillDetailsAdd = @"INSERT INTO BillDetails 
                        (BillID, LedgerAccountID, ControlID, Amount, Memo, InCostOverride) 
                         VALUES (@BillID, @LedgerAccountID, @ControlID, @Amount, @Memo, @InCostOverride)";

                #endregion

                #region Entry
                // A vendor ID of 0 means there is no "Dealer" vendor yet, so one is inserted and
                // its identity is read back from the output parameter.
                daVendor blvendor = new daVendor();
                int intVendorID = blvendor.GetVendorID("Dealer");
                if (intVendorID == 0)
                {
                    //add dealer
                    string sqlVendorAdd = @"INSERT INTO Vendors (VendorType, LastName)
                                VALUES (@VendorType, @LastName)
                                SET @VendorID = SCOPE_IDENTITY()";
                    SqlCommand cmdVendorAdd = new SqlCommand(sqlVendorAdd, cn1);
                    SqlParameter prmVendorID = new SqlParameter("@VendorID", SqlDbType.Int);
                    prmVendorID.Direction = ParameterDirection.Output;
                    cmdVendorAdd.Parameters.Add(prmVendorID);
                    cmdVendorAdd.Parameters.AddWithValue("@VendorType", "Vendor");
                    cmdVendorAdd.Parameters.AddWithValue("@LastName", "Dealer");
                    cmdVendorAdd.ExecuteNonQuery();
                    intVendorID = (int)prmVendorID.Value;
                }


                // Running sum of every vehicle's total. The journal entry below posts this sum.
                decimal overallTotal = 0;
                daVehicle blVehicle = new daVehicle();
                while (reader.Read())
                {
                    // Each bill gets a fresh sequential number to use as its bill number.
                    string strSequentialNumber = UtilityCode.GetSequentialNumber().ToString();
                    // Looks up the vehicle by stock number, so the match relies on the bulk copy
                    // having written that vehicle.
                    int intVehicleID = blVehicle.GetVehicleID(reader["StockNumber"].ToString());

                    //create Bill
                    cmdBillHeaderAdd = new SqlCommand(sqlBillHeaderAdd, cn1);
                    // A new command and output parameter are built for each vehicle, and the
                    // parameter's value is read right after execution.
                    SqlParameter prmBillID = new SqlParameter("@BillID", SqlDbType.Int);
                    prmBillID.Direction = ParameterDirection.Output;
                    cmdBillHeaderAdd.Parameters.Add(prmBillID);
                    cmdBillHeaderAdd.Parameters.AddWithValue("@VendorID", intVendorID);
                    cmdBillHeaderAdd.Parameters.AddWithValue("@BillNumber", strSequentialNumber);
                    cmdBillHeaderAdd.Parameters.AddWithValue("@BillDate", DateTime.Today);
                    cmdBillHeaderAdd.ExecuteNonQuery();

                    int intBillID = (int)prmBillID.Value;


                    cmdBillDetAdd = new SqlCommand(sqlBillDetailsAdd, cn1);
                    cmdBillDetAdd.Parameters.AddWithValue("@BillID", intBillID);
                    // The vehicle's total goes to the VehicleInventory account, with the vehicle
                    // ID as ControlID, which ties the cost to that vehicle.
                    cmdBillDetAdd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                    cmdBillDetAdd.Parameters.AddWithValue("@ControlID", intVehicleID);
                    cmdBillDetAdd.Parameters.AddWithValue("@Amount", NullHandler.ToDecimal(reader["Total"]));
                    cmdBillDetAdd.Parameters.AddWithValue("@Memo", "Opening bal: " + reader["StockNumber"].ToString());
                    cmdBillDetAdd.Parameters.AddWithValue("@InCostOverride", false);
                    cmdBillDetAdd.ExecuteNonQuery();


                    // Reads Total a second time to add it to the sum, so the bill amounts and the
                    // sum match row for row.
                    overallTotal = overallTotal + NullHandler.ToDecimal(reader["Total"]);
                }

                // These dispose only the commands made for the last vehicle.
                cmdBillHeaderAdd.Dispose();
                cmdBillDetAdd.Dispose();

                daVendor blVendor = new daVendor();
                // The vendor is looked up again by name, and the lookup finds the Dealer vendor
                // even if it was inserted above.
                int intDealerID = blVendor.GetVendorID("Dealer");
                #endregion

                #region SQL
                // One header for the whole conversion, dated today. Its identity comes back
                // through @EntryID.
                string sqlEntryAdd = @"INSERT INTO JournalEntryHeader (EntryDate, EntryDescription) VALUES (@EntryDate, @EntryDescription)
                            SET @EntryID = SCOPE_IDENTITY()";

                string sqlEntryDetAdd = @"INSERT INTO JournalEntryDetails 
                        (EntryID, LedgerAccountID, ControlID, Amount, Memo, InCostOverride) 
                         VALUES (@EntryID, @LedgerAccountID, @ControlID, @Amount, @Memo, @InCostOverride)";

                // Same statement as the detail insert above. It is kept as a separate command for
                // the offset line.
                string sqlOffsetAdd = @"INSERT INTO JournalEntryDetails 
                        (EntryID, LedgerAccountID, ControlID, Amount, Memo, InCostOverride) 
                         VALUES (@EntryID, @LedgerAccountID, @ControlID, @Amount, @Memo, @InCostOverride)";
                #endregion
                //get the overall total close out

                cmdEntryAdd = new SqlCommand(sqlEntryAdd, cn1);
                SqlParameter prmEntryID = new SqlParameter("@EntryID", SqlDbType.Int);
                prmEntryID.Direction = ParameterDirection.Output;
                cmdEntryAdd.Parameters.Add(prmEntryID);
                cmdEntryAdd.Parameters.AddWithValue("@EntryDate", DateTime.Today);
                cmdEntryAdd.Parameters.AddWithValue("@EntryDescription", "Opening balance");
                cmdEntryAdd.ExecuteNonQuery();

                // Both detail lines below attach to this entry.
                int intEntryID = (int)prmEntryID.Value;

                //ap
                cmdDetAdd = new SqlCommand(sqlEntryDetAdd, cn1);
                cmdDetAdd.Parameters.AddWithValue("@EntryID", intEntryID);
                // Accounts payable for the Dealer vendor receives the full sum of the vehicle
                // totals.
                cmdDetAdd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.AccountsPayable);
                cmdDetAdd.Parameters.AddWithValue("@ControlID", intDealerID);
                cmdDetAdd.Parameters.AddWithValue("@Amount", overallTotal);
                cmdDetAdd.Parameters.AddWithValue("@Memo", "Opening balance");
                cmdDetAdd.Parameters.AddWithValue("@InCostOverride", false);
                cmdDetAdd.ExecuteNonQuery();

                //offset...RE
                cmdOffsetAdd = new SqlCommand(sqlOffsetAdd, cn1);
                cmdOffsetAdd.Parameters.AddWithValue("@EntryID", intEntryID);
                // The retained earnings line has ControlID 0, so it is not tied to a vendor or a
                // vehicle.
                cmdOffsetAdd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.RetainedEarnings);
                cmdOffsetAdd.Parameters.AddWithValue("@ControlID", 0);
                // The negative sum makes the two lines cancel. For totals of 5000 and 3000, the
                // lines are 8000 and -8000.
                cmdOffsetAdd.Parameters.AddWithValue("@Amount", overallTotal * -1);
                cmdOffsetAdd.Parameters.AddWithValue("@Memo", "Opening balance");
                cmdOffsetAdd.Parameters.AddWithValue("@InCostOverride", false);
                cmdOffsetAdd.ExecuteNonQuery();


                // Both connections are closed here only when every insert succeeds.
                reader.Close();
                cmdEntryAdd.Dispose();
                cmdDetAdd.Dispose();
                cmdOffsetAdd.Dispose();
                cn.Close();
                cn1.Close();

                

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                
            }
            


            // Reached after the posting block, whether or not it showed an error.
            blnSuccess = true; 
            return blnSuccess;
            
        }


        /// <summary>
        /// Returns 1 if the vehicle has a sale header, 2 if it has none but a Deals row matches,
        /// and 0 if neither matches. It also returns 0 after an exception.
        /// </summary>
        public int GetTradeDeliveredStatus(int thisVehicleID)
        {
            int intReturn = 0;
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                // A count of zero here means the vehicle has no sale header.
                string strSql = @"SELECT COUNT(*) FROM VehicleSaleHeader WHERE VehicleID = @VehicleID";
                SqlCommand cmd = new SqlCommand(strSql, cn);
                cmd.Parameters.AddWithValue("@VehicleID", thisVehicleID);
                if (NullHandler.ToInt32(cmd.ExecuteScalar()) == 0)
                {
                    // Reuses the same command and its @VehicleID parameter, and only the text
                    // changes. The second query compares that value with DealID.
                    strSql = @"SELECT COUNT(*) FROM Deals WHERE DealID = @VehicleID";
                    cmd.CommandText = strSql;
                    if (NullHandler.ToInt32(cmd.ExecuteScalar()) == 0)
                    {
                        intReturn = 0;
                    }
                    else
                    {
                        intReturn = 2;
                    }
                    
                }
                else
                {
                    intReturn = 1;  //vehicle delivered, not a trade
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            // The connection is closed in finally whatever the outcome, and the value set last is
            // returned.
            return intReturn;
        
        }

        /// <summary>
        /// Returns the stored DeliveredStatus of one vehicle, or 0 if an exception occurs.
        /// </summary>
        public int GetDeliveredStatus(int thisVehicleID)
        {
            int intReturn = 0;
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string strSql = @"SELECT DeliveredStatus FROM Vehicles WHERE VehicleID = @VehicleID";
                SqlCommand cmd = new SqlCommand(strSql, cn);
                cmd.Parameters.AddWithValue("@VehicleID", thisVehicleID);
                // If no vehicle matches, ExecuteScalar returns null, and the result depends on how
                // NullHandler.ToInt32 handles null.
                intReturn = NullHandler.ToInt32(cmd.ExecuteScalar());
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return intReturn;


        }

        /// <summary>
        /// Returns today's date only when the query throws. In every other case the result comes
        /// from the scalar below.
        /// </summary>
        public DateTime GetDeliveryDate(int thisVehicleID)
        {
            DateTime dtmReturn = DateTime.Today;
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                // Returns a date only when the vehicle has DeliveredStatus 1 and a joined sale
                // header.
                string strSql = @"SELECT DeliveryDate 
                                FROM VehicleSaleHeader vsh
                                INNER JOIN Vehicles veh ON vsh.VehicleID = veh.VehicleID
                                WHERE veh.VehicleID = @VehicleID
                                AND veh.DeliveredStatus =1";
                SqlCommand cmd = new SqlCommand(strSql, cn);
                cmd.Parameters.AddWithValue("@VehicleID", thisVehicleID);
                // When there is no such row, the null scalar goes through NullHandler.ToDateMax
                // rather than keeping the Today default.
                dtmReturn = NullHandler.ToDateMax(cmd.ExecuteScalar());

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dtmReturn;


        }

        /// <summary>
        /// Writes each row's AskingPrice back to Vehicles by VehicleID, one UPDATE per row. The
        /// table must have both columns.
        /// </summary>
        public void UpdateAskingPrices(DataTable dt)
        {

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string sql = @"UPDATE Vehicles SET AskingPrice = @AskingPrice
                                WHERE VehicleID = @VehicleID";


                // One command and two parameter objects are reused for every row.
                SqlCommand cmdUpdate = new SqlCommand(sql, cn);
                SqlParameter prm_VehicleID = new SqlParameter();
                SqlParameter prm_AskingPrice = new SqlParameter();
                // With no transaction, an exception stops the loop, but the rows already updated
                // stay changed.
                foreach (DataRow dr in dt.Rows)
                {

                    prm_VehicleID.ParameterName = "@VehicleID";
                    prm_VehicleID.Value = NullHandler.ToInt32(dr["VehicleID"]);
                    // A parameter can belong to only one collection at a time, which is why the
                    // Clear after each execution is needed before the parameters are added again.
                    cmdUpdate.Parameters.Add(prm_VehicleID);


                    prm_AskingPrice.ParameterName = "@AskingPrice";
                    prm_AskingPrice.Value = NullHandler.ToDecimal(dr["AskingPrice"]);
                    cmdUpdate.Parameters.Add(prm_AskingPrice);


                    cmdUpdate.ExecuteNonQuery();
                    cmdUpdate.Parameters.Clear();

                }



            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
        }

        /// <summary>
        /// Returns in-stock vehicles as a DataView. If the query fails, it returns an empty view.
        /// </summary>
        public DataView GetAutotraderList()
        {
            DataView dv = new DataView();
            string cmdText = @"SELECT StockNumber, Year, Make, Model, 
                            Style, Vin, Mileage, AskingPrice, Color 
                            FROM Vehicles
                            WHERE DeliveredStatus = @Status";
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();

                SqlCommand cmd = new SqlCommand(cmdText, cn);
                // The @Status value of 0 selects in-stock vehicles.
                cmd.Parameters.AddWithValue("@Status", 0);  //in stock
                SqlDataReader rdr = cmd.ExecuteReader();

                DataTable dt = new DataTable();
                // Load reads the reader to the end before the connection is closed in finally.
                dt.Load(rdr);
                dv = dt.DefaultView;
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dv;
        }

        /// <summary>
        /// Builds the cars-for-sale feed rows. A zero price is filled from the vehicle's ledger
        /// cost plus plusDollars plus 1000.
        /// </summary>
        public DataView GetCarsForSaleList(decimal plusDollars)
        {
            DataView dv = new DataView();
            DataTable dt = new DataTable();

            // Create new DataColumns, set DataType, 
            // ColumnName and add to DataTable.    
            dt.Columns.Add("StockNumber", typeof(string));
            // These columns fix the feed's layout. Fields with no source are left null in every
            // row.
            dt.Columns.Add("ModelYear", typeof(Int32));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("BodyStyle", typeof(string));
            dt.Columns.Add("ExteriorColor", typeof(string));
            dt.Columns.Add("Price", typeof(decimal));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("TrimPackage", typeof(string));
            dt.Columns.Add("Miles", typeof(string));
            dt.Columns.Add("Engine", typeof(string));
            dt.Columns.Add("Cylinders", typeof(Int32));
            dt.Columns.Add("FuelType", typeof(string));
            dt.Columns.Add("Transmission", typeof(string));
            dt.Columns.Add("InteriorColor", typeof(string));
            dt.Columns.Add("Options", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("PhotoURLs", typeof(string));
           
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                // Lists vehicles taken in by today that are in stock, or that have status 2, or
                // that have status 1 and are delivered after today. A missing delivery date is
                // replaced by a far-future literal, so a status 1 vehicle without a sale header
                // still appears.
                string cmdText = @"SELECT VEH.VehicleID, VEH.StockNumber, VEH.Year, VEH.Make, VEH.Model, 
                                VEH.Style AS BodyStyle, VEH.Color AS ExteriorColor, VEH.AskingPrice AS Price,
                                'U' AS NewUsed, VEH.Vin, ' ' AS TrimPackage, VEH.Mileage,
                                ' ' AS Engine, VEH.Cylinders, ' ' AS FuelType, ' ' AS Transmission,
                                ' ' AS InteriorColor,  ' ' AS Options, ' ' AS Description, 
                                ' ' AS PhotoURLs
                                FROM Vehicles VEH
                                LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID
                                WHERE 
                                    (VEH.InDate <=@AsOfDate)
								        AND
									(VEH.DeliveredStatus =0
										OR
								    (VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)
										OR
									VEH.DeliveredStatus =2)
                                ORDER BY VEH.StockNumber";

                SqlCommand cmd = new SqlCommand(cmdText, cn);
                // One date is used both for the SQL filter and for the cost lookup, so both use
                // the same day.
                cmd.Parameters.AddWithValue("@AsOfDate", DateTime.Today);
                SqlDataReader rdr = cmd.ExecuteReader();

                decimal thisCost = 0;
                DataRow dr;
                daLedger blLedger = new daLedger();
                while (rdr.Read())
                {
                    // The ledger cost is looked up for every row, even when the row's price is not
                    // zero and the cost goes unused.
                    thisCost = blLedger.GetVehicleCost(NullHandler.ToInt32(rdr["VehicleID"]), DateTime.Today);
                    thisCost = thisCost + plusDollars;
                    dr = dt.NewRow();
                    dr["Vin"] = rdr["Vin"].ToString();
                    dr["StockNumber"] = rdr["StockNumber"].ToString();
                    dr["Make"] = rdr["Make"].ToString();
                    dr["Model"] = rdr["Model"].ToString();
                    dr["ModelYear"] = NullHandler.ToInt32(rdr["Year"]);
                    dr["TrimPackage"] = null;
                    dr["BodyStyle"] = rdr["BodyStyle"].ToString();
                    // Commas are removed from the stored mileage text before it goes into Miles.
                    dr["Miles"] = UtilityCode.RemoveCommasFromString(rdr["Mileage"].ToString());
                    dr["Engine"] = null;
                    dr["Cylinders"] = NullHandler.ToInt32(rdr["Cylinders"]);
                    dr["FuelType"] = null;
                    dr["Transmission"] = null;
                    dr["Price"] = NullHandler.ToDecimal(rdr["Price"]);
                    // Only a zero price is replaced. For a cost of 4500 and plusDollars of 500,
                    // the price becomes 6000.
                    if (NullHandler.ToDecimal(rdr["Price"]) == 0)
                    {
                        dr["Price"] = thisCost + 1000;
                    }
                    dr["ExteriorColor"] = rdr["ExteriorColor"].ToString();
                    dr["InteriorColor"] = null;
                    dr["Options"] = null;
                    dr["Description"] = null;
                    dr["PhotoURLs"] = null;
                    
                    dt.Rows.Add(dr);

                }
                rdr.Close();
                cmd.Dispose();

                // Returns the table's default view. If an error occurs before this point, the
                // caller gets the empty view created at the start.
                dv = dt.DefaultView;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dv;

        }

        /// <summary>
        /// Builds the credit acceptance list with the same vehicle filter as the cars-for-sale
        /// feed. The Cost column holds the ledger cost plus plusDollars.
        /// </summary>
        public DataView GetCreditAcceptanceList(decimal plusDollars)
        {
            DataView dv = new DataView();
            // Create new DataTable 
            DataTable dt = new DataTable();

            // Create new DataColumns, set DataType, 
            // ColumnName and add to DataTable.    
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("AskingPrice", typeof(decimal));
            dt.Columns.Add("Cost", typeof(decimal));
            dt.Columns.Add("InDate", typeof(DateTime));
            dt.Columns.Add("Mileage", typeof(string));
            dt.Columns.Add("Color", typeof(string));
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                // The "0 AS Cost" column is not read, because Cost is filled from the ledger for
                // each row instead.
                string cmdText = @"SELECT VEH.VehicleID, VEH.StockNumber, VEH.Vin, VEH.AskingPrice, 0 AS Cost, 
                                VEH.InDate, VEH.Mileage, VEH.Color 
                            FROM Vehicles VEH
                            LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID
                            WHERE 
                                (VEH.InDate <=@AsOfDate)
								    AND
									    (VEH.DeliveredStatus =0
										    OR
								        (VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)
										    OR
									    VEH.DeliveredStatus =2)
                            ORDER BY VEH.StockNumber";

                SqlCommand cmd = new SqlCommand(cmdText, cn);
                cmd.Parameters.AddWithValue("@AsOfDate", DateTime.Today);
                SqlDataReader rdr = cmd.ExecuteReader();

                decimal thisCost = 0;
                DataRow dr;
                daLedger blLedger = new daLedger();
                while (rdr.Read())
                {
                    // The markup is added before the value is stored in Cost, so Cost already
                    // includes plusDollars.
                    thisCost = blLedger.GetVehicleCost(NullHandler.ToInt32(rdr["VehicleID"]), DateTime.Today);
                    thisCost = thisCost + plusDollars;
                    dr = dt.NewRow();
                    dr["StockNumber"] = rdr["StockNumber"].ToString();
                    dr["Vin"] = rdr["Vin"].ToString();
                    dr["AskingPrice"] = NullHandler.ToDecimal(rdr["AskingPrice"]);
                    // A zero asking price becomes the marked-up cost plus 1000. For a cost of 4500
                    // and plusDollars of 500, that gives 6000.
                    if (NullHandler.ToDecimal(rdr["AskingPrice"]) == 0)
                    {
                        dr["AskingPrice"] = thisCost + 1000;
                    }
                    dr["Cost"] = thisCost;
                    // InDate goes through NullHandler.ToDateMin, unlike the text fields, which go
                    // through ToString.
                    dr["InDate"] = NullHandler.ToDateMin(rdr["InDate"]);
                    dr["Mileage"] = UtilityCode.RemoveCommasFromString(rdr["Mileage"].ToString());
                    dr["Color"] = rdr["Color"].ToString();
                    dt.Rows.Add(dr);

                }
                rdr.Close();
                cmd.Dispose();

                // When the reader returns no rows, the view is empty but still has all seven
                // columns.
                dv = dt.DefaultView;
                


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dv;

        }
        #endregion
    }
}

/*
 * Builds the balance schedules for several ledger accounts and merges one ledger account into
 * another. Each schedule method reads candidate rows, works out a balance per vehicle or vendor up
 * to an end date, keeps only nonzero balances and adds them to a running total. It returns an
 * ArrayList with the DataTable at index 0 and the decimal total at index 1. Four of the schedules
 * also empty a Temp table and bulk copy the new rows into it. MergeLedgerAccounts moves detail
 * rows, mapping rows and year-end balances from old account IDs to a new one in a single
 * transaction. MergeYearEndBalances does only the year-end part, and it calls HasYearEndBalance
 * for each date.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Pelbeza;
using System.Collections;
using System.Windows.Forms;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// Computes the balance of the LedgerAccountMapping.WeOwes account for each delivered
        /// vehicle, all in one SQL statement. Every error is shown in a message box and is not
        /// rethrown, so callers always get the two-item ArrayList, which may be empty or only
        /// partly filled.
        /// </summary>
        public ArrayList GetWeOweBalances(DateTime endDate)
        {
            ArrayList al = new ArrayList();
            // The four columns must match the names of the query's result columns, because dt.Load
            // matches them by name.
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(Int32));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("CustomerName", typeof(string));
            dt.Columns.Add("Balance", typeof(Decimal));
            
            decimal total = 0;
            string cs = UtilityCode.GetConnectionString();

            SqlConnection conn = new SqlConnection(cs);
            try
            {
                conn.Open();
               
                // The Balance subquery adds up one SUM per source, all limited to the account, to
                // the vehicle as ControlID and to dates up to @EndDate. Bills, checks, bank
                // debits, journal entries and the parts plus labor of internal ROs flagged WeOwe
                // are added, while deposits and WeOwes amounts are subtracted. The whole result is
                // then negated. For example, bills 500, checks 200, deposits 100, RO 50 and WeOwes
                // 300 give 350 inside, so Balance is -350. The WHERE clause repeats the whole
                // expression because SQL Server can't refer to a SELECT alias there.
                string sql = "SELECT v.VehicleID, v.StockNumber, " +
                "CASE " +
                "    WHEN c.BuyerFirstName = '' THEN c.BuyerLastName " +
                "    ELSE c.BuyerLastName + ', ' + c.BuyerFirstName " +
                "END AS CustomerName, " +

                "(SELECT SUM(t.sumTotal) FROM " +
                "(SELECT SUM(Amount) AS sumTotal FROM BillDetails bd " +
                "INNER JOIN BillHeader bh ON bd.BillID = bh.BillID " +
                "WHERE bd.LedgerAccountID = @LedgerAccountID " +
                "AND bd.ControlID = v.VehicleID " +
                "AND bh.BillDate <= @EndDate " +

                "UNION ALL " +
                "SELECT SUM(Amount) AS sumTotal FROM CheckDetails cd " +
                "INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID " +
                "WHERE cd.LedgerAccountID = @LedgerAccountID " +
                "AND cd.ControlID = v.VehicleID " +
                "AND ch.CheckDate <= @EndDate " +

                "UNION ALL " +
                "SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails bdd " +
                "INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID " +
                "WHERE bdd.LedgerAccountID = @LedgerAccountID " +
                "AND bdd.ControlID = v.VehicleID " +
                "AND bdh.BankDebitDate <= @EndDate " +
        
                "UNION ALL " +
                "SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails dd " +
                "INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID " +
                "WHERE dd.LedgerAccountID = @LedgerAccountID " +
                "AND dd.ControlID = v.VehicleID " +
                "AND dh.DepositDate <= @EndDate " +
        
                "UNION ALL " +
                "SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails jd " +
                "INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID " +
                "WHERE jd.LedgerAccountID = @LedgerAccountID " +
                "AND jd.ControlID = v.VehicleID " +
                "AND jh.EntryDate <= @EndDate " +
                
                "UNION ALL " +
                "SELECT SUM(PartsAmount) + SUM(LaborAmount) AS sumTotal FROM InternalROs ro " +
                "WHERE ro.VehicleID = v.VehicleID " +
                "AND ISNULL(ro.WeOwe,0) = 1 " +
                "AND ro.RoDate <= @EndDate " +
                
                "UNION ALL " +
                "SELECT SUM(WeOweAmount) *-1 AS sumTotal FROM WeOwes we " +
                "WHERE we.VehicleID = v.VehicleID " +
                "AND we.WeOweDate <= @EndDate) t) *-1 AS Balance" +

	            " FROM Vehicles v" +
	            " INNER JOIN Deals d ON v.VehicleID = d.DealID" +
	            " LEFT JOIN Customers c ON d.CustomerID = c.CustomerID" +
                " WHERE v.DeliveredStatus =1" +
                " AND" +

                "(SELECT SUM(t.sumTotal) FROM " +
                "(SELECT SUM(Amount) AS sumTotal FROM BillDetails bd " +
                "INNER JOIN BillHeader bh ON bd.BillID = bh.BillID " +
                "WHERE bd.LedgerAccountID = @LedgerAccountID " +
                "AND bd.ControlID = v.VehicleID " +
                "AND bh.BillDate <= @EndDate " +

                "UNION ALL " +
                "SELECT SUM(Amount) AS sumTotal FROM CheckDetails cd " +
                "INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID " +
                "WHERE cd.LedgerAccountID = @LedgerAccountID " +
                "AND cd.ControlID = v.VehicleID " +
                "AND ch.CheckDate <= @EndDate " +

                "UNION ALL " +
                "SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails bdd " +
                "INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID " +
                "WHERE bdd.LedgerAccountID = @LedgerAccountID " +
                "AND bdd.ControlID = v.VehicleID " +
                "AND bdh.BankDebitDate <= @EndDate " +
        
                "UNION ALL " +
                "SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails dd " +
                "INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID " +
                "WHERE dd.LedgerAccountID = @LedgerAccountID " +
                "AND dd.ControlID = v.VehicleID " +
                "AND dh.DepositDate <= @EndDate " +
        
                "UNION ALL " +
                "SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails jd " +
                "INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID " +
                "WHERE jd.LedgerAccountID = @LedgerAccountID " +
                "AND jd.ControlID = v.VehicleID " +
                "AND jh.EntryDate <= @EndDate " +
                
                "UNION ALL " +
                "SELECT SUM(PartsAmount) + SUM(LaborAmount) AS sumTotal FROM InternalROs ro " +
                "WHERE ro.VehicleID = v.VehicleID " +
                "AND ISNULL(ro.WeOwe,0) = 1 " +
                "AND ro.RoDate <= @EndDate " +
                
                "UNION ALL " +
                "SELECT SUM(WeOweAmount) *-1 AS sumTotal FROM WeOwes we " +
                "WHERE we.VehicleID = v.VehicleID " +
                "AND we.WeOweDate <= @EndDate) t) <>0";

                SqlCommand cmd = new SqlCommand(sql, conn);
                // Both parameters are used in every UNION branch of both copies of the subquery,
                // so one value applies to all of them.
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.WeOwes);
                cmd.Parameters.AddWithValue("@EndDate", endDate);

                SqlDataReader sr = cmd.ExecuteReader();
                dt.Load(sr);

                // The total is the sum of the Balance column of the returned rows, because the SQL
                // has already dropped the vehicles whose balance is zero.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    total = total + NullHandler.ToDecimal(dt.Rows[i]["Balance"]);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                // The connection is closed in finally, so it is released even when the query
                // throws. This also ends the open reader.
                conn.Close();
            }
            
            // Callers read the table from index 0 and the decimal total from index 1, so this
            // order must not change.
            al.Add(dt);
            al.Add(total);
            
            return al;
        }

        /// <summary>
        /// Lists the vehicles whose DueOnDelivery control balance up to endDate is not zero, and
        /// sums those balances. The result is also written into TempVehicleReceivables.
        /// </summary>
        public ArrayList GetVehicleReceivables(DateTime endDate)
        {
            ArrayList al = new ArrayList();
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(Int32));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("CustomerName", typeof(string));
            dt.Columns.Add("Balance", typeof(Decimal));
            dt.Columns.Add("PurgeFlag", typeof(Boolean));

            decimal total = 0;
            string cs = UtilityCode.GetConnectionString(); ;
            SqlConnection conn = new SqlConnection(cs);

            try
            {
                conn.Open();
               
                // Every vehicle is read, including those with no deal or customer, because of the
                // outer joins. Customer is the last name alone, and rows come out in stock number
                // order.
                string sql = @"SELECT VE.VehicleID, VE.StockNumber, 
                                CU.BuyerLastName AS Customer
                                FROM Vehicles VE
                                LEFT OUTER JOIN Deals ON VE.VehicleID = Deals.DealID                            
                                LEFT OUTER JOIN Customers CU ON Deals.CustomerID = CU.CustomerID
                                ORDER BY VE.StockNumber";

                SqlCommand cmd = new SqlCommand(sql, conn);

                SqlDataReader sr = cmd.ExecuteReader();
                DataTable dtTemp = new DataTable();
                dtTemp.Load(sr);

                Int32 VehicleID;               
                string StockNumber, Customer;
                decimal balance;
                
                for (int x = 0; x < dtTemp.Rows.Count; x++)
                {
                    VehicleID = NullHandler.ToInt32(dtTemp.Rows[x]["VehicleID"]);
                    StockNumber = dtTemp.Rows[x]["StockNumber"].ToString();

                    // The balance comes from GetControlBalance, which gets the already open
                    // connection. One query runs for each vehicle.
                    balance = GetControlBalance(conn, LedgerAccountMapping.DueOnDelivery, VehicleID, endDate);

                    // Vehicles with a zero balance are skipped, so they add nothing to the total
                    // or the table. PurgeFlag always starts as false.
                    if (balance != new decimal(0))
                    {
                        Customer = NullHandler.MyToString(dtTemp.Rows[x]["Customer"]);
                      
                        total = total + balance;
                        dt.Rows.Add(VehicleID, StockNumber, Customer, balance, false);
                    }
                }

                // The Temp table is emptied before the insert, so it holds only the rows from this
                // run.
                string query = "DELETE FROM TempVehicleReceivables";
                SqlCommand deleteCommand = new SqlCommand(query, conn);
                deleteCommand.ExecuteNonQuery();

                // SqlBulkCopy opens its own connection from the connection string. With no column
                // mappings it matches columns by position, so the column order of dt must match
                // the column order of TempVehicleReceivables.
                using (SqlBulkCopy bulkInsert = new SqlBulkCopy(UtilityCode.GetConnectionString(), SqlBulkCopyOptions.Default))
                {
                    //Uses DataTable
                    bulkInsert.DestinationTableName = "dbo.TempVehicleReceivables";
                    bulkInsert.WriteToServer(dt);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            
            // The catch swallows every exception, so this close is reached on both the normal path
            // and the error path.
            conn.Close();
            al.Add(dt);
            al.Add(total);

            return al;
        }

        /// <summary>
        /// Works like GetVehicleReceivables, but for the AccountsReceivable control account. It
        /// also adds the bank name from the deal and writes the rows into TempAccountsReceivable.
        /// </summary>
        public ArrayList GetAccountsReceivable(DateTime endDate)
        {
            ArrayList al = new ArrayList();
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(Int32));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("CustomerName", typeof(string));
            dt.Columns.Add("BankName", typeof(string));
            dt.Columns.Add("Balance", typeof(Decimal));
            dt.Columns.Add("PurgeFlag", typeof(Boolean));

            decimal total = 0;
            string cs = UtilityCode.GetConnectionString(); ;
            SqlConnection conn = new SqlConnection(cs);

            try
            {
                conn.Open();
               
                // Customer is built as "Last, First M", using the first letter of the middle name.
                // Under SQL Server's default null concatenation, a NULL in any of the name parts
                // makes the whole name NULL.
                string sql = @"SELECT VE.VehicleID, VE.StockNumber, 
                                CU.BuyerLastName +', ' + CU.BuyerFirstName + ' ' + LEFT(CU.BuyerMiddleName,1)  AS Customer,
                                BA.BankName AS BankName
                                FROM Vehicles VE
                                LEFT JOIN Deals DE ON VE.VehicleID = DE.DealID                                                            
                                LEFT JOIN Banks BA ON DE.BankID = BA.BankID
                                LEFT JOIN Customers CU ON DE.CustomerID = CU.CustomerID
                                ORDER BY VE.StockNumber";

                SqlCommand cmd = new SqlCommand(sql, conn);

                SqlDataReader sr = cmd.ExecuteReader();
                DataTable dtTemp = new DataTable();
                dtTemp.Load(sr);

                Int32 VehicleID;
                string StockNumber, Customer, BankName;
                decimal balance;
                
                for (int x = 0; x < dtTemp.Rows.Count; x++)
                {
                    VehicleID = NullHandler.ToInt32(dtTemp.Rows[x]["VehicleID"]);
                    StockNumber = NullHandler.MyToString(dtTemp.Rows[x]["StockNumber"]);
                    
                    // The same open connection is passed to GetControlBalance, with the
                    // AccountsReceivable mapping as the account.
                    balance = GetControlBalance(conn, LedgerAccountMapping.AccountsReceivable, VehicleID, endDate);

                    if (balance != new decimal(0))
                    {
                        BankName = NullHandler.MyToString(dtTemp.Rows[x]["BankName"]);
                        Customer = NullHandler.MyToString(dtTemp.Rows[x]["Customer"]);
                      
                        total = total + balance;
                        dt.Rows.Add(VehicleID, StockNumber, Customer, BankName, balance, false);
                    }
                }

                string query = "DELETE FROM TempAccountsReceivable";
                SqlCommand deleteCommand = new SqlCommand(query, conn);
                deleteCommand.ExecuteNonQuery();

                // There are no column mappings, so the copy goes by position: the six columns of
                // dt must line up with the columns of TempAccountsReceivable in order.
                using (SqlBulkCopy bulkInsert = new SqlBulkCopy(UtilityCode.GetConnectionString(), SqlBulkCopyOptions.Default))
                {
                    //Uses DataTable
                    bulkInsert.DestinationTableName = "dbo.TempAccountsReceivable";
                    bulkInsert.WriteToServer(dt);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            
            conn.Close();
            al.Add(dt);
            al.Add(total);

            return al;
        }

        /// <summary>
        /// Builds the floorplan schedule for each vehicle with a nonzero floorplan amount. The
        /// table holds days on floor, the floorplan amount, the inventory cost and how much the
        /// floorplan exceeds the cost. The rows are written into TempFloorplan, and the floorplan
        /// amounts are summed.
        /// </summary>
        public ArrayList GetFloorplan(DateTime endDate)
        {
            ArrayList al = new ArrayList();
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(Int32));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("YearMakeModel", typeof(string));
            dt.Columns.Add("VinNumber", typeof(string));            
            dt.Columns.Add("DaysOnFloor", typeof(Int32));
            dt.Columns.Add("Floorplan", typeof(Decimal));
            dt.Columns.Add("Cost", typeof(Decimal));
            dt.Columns.Add("Difference", typeof(Decimal));
            dt.Columns.Add("PurgeFlag", typeof(Boolean));

            decimal total = 0;
            string cs = UtilityCode.GetConnectionString();
            SqlConnection conn = new SqlConnection(cs);
            
            try
            {
                conn.Open();
               
                // Every vehicle is read, ordered by VehicleID. Whether a vehicle is kept depends
                // only on its floorplan amount, which is checked further down.
                string sql = @"SELECT ve.VehicleID, ve.StockNumber, 
                                              ve.Year, ve.Make, ve.Model, 
                                              ve.Vin AS VinNumber
                                              FROM Vehicles ve
                                              ORDER BY ve.VehicleID";

                SqlCommand cmd = new SqlCommand(sql, conn);

                SqlDataReader sr = cmd.ExecuteReader();
                DataTable dtTemp = new DataTable();
                dtTemp.Load(sr);

                ArrayList floorplanDetails;
                Int32 VehicleID;
                
                string StockNumber, YearMakeModel, VIN;
                double daysOnFloor = 0;

                decimal floorplan = 0, cost = 0, difference = 0;
                bool addNew = false;
                
                for (int x = 0; x < dtTemp.Rows.Count; x++)
                {
                    VehicleID = NullHandler.ToInt32(dtTemp.Rows[x]["VehicleID"]);
                    StockNumber = dtTemp.Rows[x]["StockNumber"].ToString();

                    // Year, Make and Model are joined with single spaces. A DBNull field turns
                    // into an empty string here, which leaves a double space in its place.
                    YearMakeModel =  dtTemp.Rows[x]["Year"] + " " + dtTemp.Rows[x]["Make"] + " " + dtTemp.Rows[x]["Model"];

                    VIN = dtTemp.Rows[x]["VinNumber"].ToString();

                    // GetFloorplanDetails returns an ArrayList: index 0 holds the floorplan amount
                    // and index 1 the date from which days on floor are counted.
                    floorplanDetails = GetFloorplanDetails(VehicleID, endDate);

                    // TotalDays is the end date minus that start date, as a fractional number of
                    // days. For example, a start date 30.5 days before endDate gives 30.5.
                    TimeSpan ts = endDate.Subtract(NullHandler.ToDateMin(floorplanDetails[1]));
                        daysOnFloor = ts.TotalDays;
      

                    floorplan = NullHandler.ToDecimal(floorplanDetails[0]);
                    
                    // Cost is the VehicleInventory control balance of the vehicle up to endDate,
                    // read on the shared open connection.
                    cost = GetControlBalance(conn, LedgerAccountMapping.VehicleInventory, VehicleID, endDate);

                    // The difference is clipped at zero. Floorplan 15000 and cost 12000 give 3000,
                    // but floorplan 12000 and cost 12500 give -500, which becomes 0.
                    difference = floorplan - cost;

                    if(difference < new decimal(0))
                        difference = new decimal(0);

                    // Every vehicle's floorplan is added, but a zero floorplan adds nothing, so
                    // the total equals the sum of the Floorplan column of the kept rows.
                    total = total + floorplan;

                    if (x <= dtTemp.Rows.Count - 1)
                    {
                        //not Active just sold
                        if (floorplan == new decimal(0))
                            addNew = false;
                        else
                               addNew = true;
                        
                        // Only rows with a nonzero floorplan are kept, and negative amounts are
                        // kept too.
                        if (addNew)
                        {
                                dt.Rows.Add(VehicleID, StockNumber, YearMakeModel, VIN, daysOnFloor, floorplan, cost, difference, false);
                        }
                    }
                }
                
                string query = "DELETE FROM TempFloorplan";
                SqlCommand deleteCommand = new SqlCommand(query, conn);

                deleteCommand.ExecuteNonQuery();

                using (SqlBulkCopy bulkInsert = new SqlBulkCopy(UtilityCode.GetConnectionString() ,SqlBulkCopyOptions.Default))
                {
                    //Uses DataTable
                    bulkInsert.DestinationTableName = "dbo.TempFloorplan";
                    
                    // Columns Mapping
                    SqlBulkCopyColumnMapping mapID = new SqlBulkCopyColumnMapping("VehicleID", "VehicleID");
                    // Once explicit mappings exist, SqlBulkCopy copies only the mapped columns.
                    // PurgeFlag is not mapped, so it is not written to TempFloorplan.
                    bulkInsert.ColumnMappings.Add(mapID);

                    SqlBulkCopyColumnMapping mapStockNumber = new SqlBulkCopyColumnMapping("StockNumber", "StockNumber");
                    bulkInsert.ColumnMappings.Add(mapStockNumber);

                    SqlBulkCopyColumnMapping mapYearMakeModel = new SqlBulkCopyColumnMapping("YearMakeModel", "YearMakeModel");
                    bulkInsert.ColumnMappings.Add(mapYearMakeModel);
                                        
                    SqlBulkCopyColumnMapping mapActives = new SqlBulkCopyColumnMapping("Floorplan", "Floorplan");
                    bulkInsert.ColumnMappings.Add(mapActives);

                    SqlBulkCopyColumnMapping mapCost = new SqlBulkCopyColumnMapping("Cost", "Cost");
                    bulkInsert.ColumnMappings.Add(mapCost);

                    SqlBulkCopyColumnMapping mapDifference = new SqlBulkCopyColumnMapping("Difference", "Difference");
                    bulkInsert.ColumnMappings.Add(mapDifference);

                    // VinNumber goes into the ShortVin column of the destination table, so the
                    // names on the two sides differ here.
                    SqlBulkCopyColumnMapping mapVIN = new SqlBulkCopyColumnMapping("VinNumber", "ShortVin");
                    bulkInsert.ColumnMappings.Add(mapVIN);

                   SqlBulkCopyColumnMapping mapDays = new SqlBulkCopyColumnMapping("DaysOnFloor", "DaysOnFloor");
                    bulkInsert.ColumnMappings.Add(mapDays);

                    bulkInsert.WriteToServer(dt);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            
            conn.Close();
            al.Add(dt);
            al.Add(total);
            
            return al;
        }

        /// <summary>
        /// Lists every vendor whose GetAPBalance up to endDate is not zero, sums those balances and
        /// writes the rows into TempAccountsPayable.
        /// </summary>
        public ArrayList GetPayables(DateTime endDate)
        {
            ArrayList al = new ArrayList();
            DataTable dt = new DataTable();
            dt.Columns.Add("VendorID", typeof(Int32));
            dt.Columns.Add("Vendor", typeof(string));
            dt.Columns.Add("Balance", typeof(Decimal));
            dt.Columns.Add("PurgeFlag", typeof(Boolean));

            decimal total = 0;
            string cs = UtilityCode.GetConnectionString();;
            SqlConnection conn = new SqlConnection(cs);

            try
            {
                conn.Open();
                // Vendors are read in name order, and that order carries through to the returned
                // table.
                string sql = @"SELECT VendorID, VendorName
                                FROM Vendors ORDER BY VendorName";

                SqlCommand cmd = new SqlCommand(sql, conn);

                SqlDataReader sr = cmd.ExecuteReader();
                DataTable dtTemp = new DataTable();
                dtTemp.Columns.Add("VendorID", typeof(Int32));
                dtTemp.Columns.Add("VendorName", typeof(string));
                dtTemp.Columns.Add("Amount", typeof(Decimal));
                dtTemp.Load(sr);

                Int32 VendorID;                string Vendor;
                decimal sum = new decimal(0);
                
                for (int x = 0; x <= dtTemp.Rows.Count - 1; x++)
                {
                    VendorID = NullHandler.ToInt32(dtTemp.Rows[x]["VendorID"]);
                    // GetAPBalance is called without the open connection, so it gets the balance
                    // on its own.
                    sum = GetAPBalance(VendorID, endDate);

                    if (sum != new decimal(0))
                    {
                        Vendor = NullHandler.MyToString(dtTemp.Rows[x]["VendorName"]);
                        // The total adds the decimal sum itself, not the formatted text placed in
                        // the row.
                        total = total + sum;
                        dt.Rows.Add(VendorID, Vendor, String.Format("{0:N}", sum), false);
                    }
                }

                // The DELETE runs on this connection, and the bulk copy below runs on a new
                // connection with no transaction shared between them.
                string query = "DELETE FROM TempAccountsPayable";
                SqlCommand deleteCommand = new SqlCommand(query, conn);                                       

                deleteCommand.ExecuteNonQuery();

                // The copy goes by position, so the columns VendorID, Vendor, Balance and
                // PurgeFlag must match the order of the columns in TempAccountsPayable.
                using (SqlBulkCopy bulkInsert = new SqlBulkCopy(UtilityCode.GetConnectionString(), SqlBulkCopyOptions.Default))
                {
                    //Uses DataTable
                    bulkInsert.DestinationTableName = "dbo.TempAccountsPayable";
                    bulkInsert.WriteToServer(dt);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            
            al.Add(dt);
            al.Add(total);
            
            return al;
        }
        
        /// <summary>
        /// Folds each old ledger account ID in al into newLedgerAccountID. It points every detail
        /// table and LedgerAccountMapping at the new ID, deletes the old chart entry and combines
        /// the year-end balances. It returns false when a step inside the transaction fails and
        /// everything is rolled back.
        /// </summary>
        public bool MergeLedgerAccounts(int newLedgerAccountID, ArrayList al)
        {
            bool merge = true;

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                // ADO.NET requires each command on a connection with a pending local transaction
                // to have its Transaction set, so cmd gets it before anything runs.
                SqlTransaction transaction = conn.BeginTransaction();
                cmd.Connection = conn;
                // @NewID is set once. Only @OldID changes from one iteration to the next, so all
                // statements in one pass share the same pair of IDs.
                cmd.Parameters.AddWithValue("@NewID", newLedgerAccountID);
                cmd.Parameters.Add("@OldID", SqlDbType.Int);
                cmd.Transaction = transaction;

                try
                {
                    for (int i = 0; i < al.Count; i++)
                    {
                        // Each item of al is converted with NullHandler.ToInt32. An empty list
                        // runs no statements and only commits an empty transaction.
                        cmd.Parameters["@OldID"].Value = NullHandler.ToInt32(al[i]);
                        cmd.CommandText = "UPDATE BankDebitDetails SET LedgerAccountID = @NewID WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "UPDATE BillDetails SET LedgerAccountID = @NewID WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "UPDATE CheckDetails SET LedgerAccountID = @NewID WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "UPDATE DepositDetails SET LedgerAccountID = @NewID WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "UPDATE JournalEntryDetails SET LedgerAccountID = @NewID WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        // LedgerAccountMapping rows that point at the old ID are moved too, so
                        // lookups such as the LedgerAccountMapping.WeOwes account used by the
                        // schedules above resolve to the new account.
                        cmd.CommandText = "UPDATE LedgerAccountMapping SET LedgerAccountID = @NewID WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "UPDATE PaycheckDetails SET LedgerAccountID = @NewID WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "UPDATE VehicleSaleDetails SET LedgerAccountID = @NewID WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        // The chart entry is removed only after the detail and mapping tables have
                        // been repointed in this pass.
                        cmd.CommandText = "DELETE FROM ChartOfAccounts WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();

                        // The year-end balances are merged inside this same transaction, so they
                        // are undone together with the other changes if any step fails.
                        cmd.CommandText = @"INSERT INTO YearEndBalances (LedgerAccountID, Date, Balance)
                                    SELECT DISTINCT @NewID, d.Date, 0 FROM YearEndBalances d
                                    WHERE d.LedgerAccountID = @OldID AND NOT EXISTS
                                    (SELECT 1 FROM YearEndBalances s WHERE s.LedgerAccountID = @NewID AND s.Date = d.Date)";
                        // DISTINCT adds one zero-balance row for each date the old account has and
                        // the new account lacks, so the update below always has a row to add into.
                        cmd.ExecuteNonQuery();

                        // The old balances are summed per date before they are added. For example,
                        // if the old account has two rows of 100 and 50 on date D and the new
                        // account has 20, the new row becomes 170.
                        cmd.CommandText = @"UPDATE s SET Balance = s.Balance + d.DyingBalance
                                    FROM YearEndBalances s INNER JOIN
                                    (SELECT Date, ISNULL(SUM(Balance), 0) AS DyingBalance FROM YearEndBalances
                                    WHERE LedgerAccountID = @OldID GROUP BY Date) d ON s.Date = d.Date
                                    WHERE s.LedgerAccountID = @NewID";
                        cmd.ExecuteNonQuery();

                        // The old year-end rows are deleted only after their amounts have been
                        // copied across, so no amount is lost within the transaction.
                        cmd.CommandText = "DELETE FROM YearEndBalances WHERE LedgerAccountID = @OldID";
                        cmd.ExecuteNonQuery();
                    }

                    transaction.Commit();
                }
                catch
                {
                    // Any failure inside the loop or during the commit sets the result to false
                    // before the rollback is tried. If the rollback itself fails, its message is
                    // shown instead of the generic one.
                    merge = false;
                    
                    try
                    {
                        transaction.Rollback();
                        System.Windows.Forms.MessageBox.Show("Merge failure.  Contact tech support.");
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }
                finally
                {
                    cmd.Dispose();
                    transaction.Dispose();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return merge;
        }

        /// <summary>
        /// Moves all year-end balances of the dying account onto the surviving account inside one
        /// transaction. It first creates zero rows for the missing dates, then adds each dying
        /// balance to the surviving row with the same date, and then deletes the dying rows.
        /// </summary>
        public void MergeYearEndBalances(int survivingLedgerAccountID, int dyingLedgerAccountID)
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                SqlTransaction transaction = conn.BeginTransaction();

                //Get all dates from the dying plan
                string sql = @"SELECT DISTINCT Date 
                            FROM YearEndBalances
                            WHERE LedgerAccountID = @LedgerAccountID";

                ArrayList listDates = new ArrayList();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@LedgerAccountID", dyingLedgerAccountID);
                cmd.Transaction = transaction;

                try
                {
                    // The reader must be closed before cmd is run again, because the connection
                    // allows only one open reader at a time.
                    SqlDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        listDates.Add(reader["Date"]);
                    }

                    reader.Close();

                    sql = @"INSERT INTO YearEndBalances (LedgerAccountID, Date, Balance)
                                    VALUES (@LedgerAccountID, @Date, @Balance)
                                    SET @RecordID = SCOPE_IDENTITY()";

                    cmd.CommandText = sql;
                    SqlParameter param = new SqlParameter("@RecordID", SqlDbType.Int);
                    param.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(param);
                    // This @Date value is replaced for each row before every insert runs.
                    cmd.Parameters.AddWithValue("@Date", DateTime.Today);
                    cmd.Parameters["@LedgerAccountID"].Value = survivingLedgerAccountID;
                    cmd.Parameters.AddWithValue("@Balance", 0);

                    for (int i = 0; i < listDates.Count; i++)
                    {
                        // HasYearEndBalance opens a separate connection outside this transaction.
                        // The dates are DISTINCT, so even so no date is inserted twice.
                        if (!HasYearEndBalance(NullHandler.ToDateMin(listDates[i]), survivingLedgerAccountID))
                        {
                            //insert undefined dates form the dying plan on to the surviving plan
                            cmd.Parameters["@Date"].Value = NullHandler.ToDateMin(listDates[i]);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    //setup cmd to get balances sum
                    sql = @"SELECT Balance, Date 
                                FROM YearEndBalances 
                                WHERE LedgerAccountID = @LedgerAccountID";

                    cmd.CommandText = sql;
                    cmd.Parameters["@LedgerAccountID"].Value = dyingLedgerAccountID;
                    // The same command is reused with @LedgerAccountID switched back to the dying
                    // account. The parameters added for the insert stay attached to it.
                    reader = cmd.ExecuteReader();

                    if (reader.HasRows)
                    {
                        DataTable tblDyingBalances = new DataTable();
                        tblDyingBalances.Load(reader);

                        sql = @"UPDATE YearEndBalances 
                                    SET Balance = Balance + @DyingBalance 
                                    WHERE LedgerAccountID = @LedgerAccountID
                                    AND Date = @Date";

                        cmd.CommandText = sql;
                        cmd.Parameters.Add("@DyingBalance", SqlDbType.Decimal);
                        cmd.Parameters["@LedgerAccountID"].Value = survivingLedgerAccountID;

                        // Dying rows are applied one at a time. Two dying rows on the same date
                        // each add their balance to the same surviving row.
                        for (int i = 0; i < tblDyingBalances.Rows.Count; i++)
                        {
                            DateTime thisDate = NullHandler.ToDateMin(tblDyingBalances.Rows[i]["Date"]);
                            Decimal dyingBalance = NullHandler.ToDecimal(tblDyingBalances.Rows[i]["Balance"]);

                            cmd.Parameters["@DyingBalance"].Value = dyingBalance;
                            cmd.Parameters["@Date"].Value = thisDate;
                            cmd.ExecuteNonQuery();
                        }

                        // This delete runs only when the dying account had year-end rows. If it
                        // had none, nothing is changed and an empty transaction is committed.
                        sql = @"DELETE FROM YearEndBalances WHERE LedgerAccountID = @LedgerAccountID";

                        cmd.CommandText = sql;
                        cmd.Parameters["@LedgerAccountID"].Value = dyingLedgerAccountID;
                        cmd.ExecuteNonQuery();
                    }
                    reader.Close();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // The message is shown before the rollback, so none of the inserts or updates
                    // made in this call remain afterwards.
                    transaction.Rollback();
                }
                finally
                {
                    cmd.Dispose();
                    transaction.Dispose();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

        }

        /// <summary>
        /// Reports whether at least one YearEndBalances row exists for the given date and account.
        /// It runs on its own connection, so it sees only committed rows. On an error it shows a
        /// message and returns false.
        /// </summary>
        private bool HasYearEndBalance(DateTime thisDate, int thisLedgerAccountID)
        {
            bool check = false;

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                string sql = @"SELECT COUNT(*) FROM YearEndBalances 
                                WHERE Date = @Date AND LedgerAccountID = @LedgerAccountID";

                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@Date", thisDate);
                cmd.Parameters.AddWithValue("@LedgerAccountID", thisLedgerAccountID);

                if (NullHandler.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    check = true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return check;
        }
    }
}

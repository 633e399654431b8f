/*
 * Reads vehicle inventory from the Vehicles table, joined to sale headers, deals and customers, to
 * build stock lists, pick-list text, pack totals and a stock/customer label, and back-fills each
 * vehicle's InDate from dated ledger transactions. Each method opens its own SqlConnection from
 * UtilityCode.GetConnectionString, runs its query, copies the rows into a DataTable, string or
 * ArrayList, and shows any exception in a MessageBox instead of rethrowing it, so on failure the
 * caller gets an empty or partly filled result. Several queries share one "in stock as of a date"
 * filter: InDate on or before the date, and DeliveredStatus 0, 2, or 1 with a delivery date later
 * than the date. The methods here keep no fields of their own and can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public partial class daVehicle : daBase
    {
        /// <summary>
        /// Sets every vehicle's InDate to the earliest transaction date found for it across bills,
        /// floorplans, checks, bank debits, deposits, journal entries, vehicle sales, internal ROs
        /// and slush fund entries, running one UPDATE per vehicle over a single connection.
        /// </summary>
        public void SyncInDates()
        {
            // The connection is created outside the try block so the finally block can close it
            // whether or not the work succeeds.
            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());
            
            try
            {
                thisConnection.Open();

                // All vehicle IDs are loaded into a DataTable, and the reader is closed before any
                // UPDATE runs, because the connection cannot run another command while a data
                // reader is still open on it.
                string sqlString = "SELECT VehicleID, InDate FROM Vehicles";
                SqlCommand thisCommand = new SqlCommand(sqlString, thisConnection);
                SqlDataReader thisReader = thisCommand.ExecuteReader();

                DataTable vehiclesTable = new DataTable();
                vehiclesTable.Load(thisReader);
                thisReader.Close();

                // Each UNION branch takes the earliest date from one source for this vehicle, and
                // the outer TOP 1 ORDER BY keeps the earliest of those. The seven header/detail
                // sources match on both the ledger account and the ControlID, while InternalROs
                // and SlushFund match only on VehicleID. If no source has a row, the scalar
                // subquery yields NULL and InDate is set to NULL. Example: a bill dated the 5th
                // and a check dated the 2nd of the same month give the check's date.
                sqlString = @"UPDATE Vehicles SET InDate = 
                    (SELECT TOP 1 TransDate FROM
                     (SELECT TOP 1 bh.BillDate AS TransDate FROM BillHeader bh
                        INNER JOIN BillDetails bd ON bh.BillID = bd.BillID
                        WHERE bd.LedgerAccountID = @LedgerAccountID
                        AND bd.ControlID = @ControlID
                        ORDER BY TransDate ASC
                        
                    UNION ALL
                        SELECT TOP 1 fh.BillDate AS TransDate FROM FloorplanHeader fh
                        INNER JOIN FloorplanDetails fd ON fh.BillID = fd.BillID
                        WHERE fd.LedgerAccountID = @LedgerAccountID
                        AND fd.ControlID = @ControlID
                        ORDER BY TransDate ASC
                    
                    UNION ALL
                        SELECT TOP 1 ch.CheckDate AS TransDate FROM CheckHeader ch
                        INNER JOIN CheckDetails cd ON ch.CheckID = cd.CheckID
                        WHERE cd.LedgerAccountID = @LedgerAccountID
                        AND cd.ControlID = @ControlID
                        ORDER BY TransDate ASC
                                        
                    UNION ALL
                        SELECT TOP 1 bdh.BankDebitDate AS TransDate FROM BankDebitHeader bdh
                        INNER JOIN BankDebitDetails bdd ON bdh.BankDebitID = bdd.BankDebitID
                        WHERE bdd.LedgerAccountID = @LedgerAccountID 
                        AND bdd.ControlID = @ControlID
                        ORDER BY TransDate ASC
            
                    UNION ALL
                        SELECT TOP 1 dh.DepositDate AS TransDate FROM DepositHeader dh
                        INNER JOIN DepositDetails dd ON dh.DepositID = dd.DepositID
                        WHERE dd.LedgerAccountID = @LedgerAccountID
                        AND dd.ControlID = @ControlID
                        ORDER BY TransDate ASC
            
                    UNION ALL
                        SELECT TOP 1 jh.EntryDate AS TransDate FROM JournalEntryHeader jh
                        INNER JOIN JournalEntryDetails jd ON jh.EntryID = jd.EntryID
                        WHERE jd.LedgerAccountID = @LedgerAccountID
                        AND jd.ControlID = @ControlID
                        ORDER BY TransDate ASC

                    UNION ALL                            
                        SELECT TOP 1 vh.DeliveryDate AS TransDate FROM VehicleSaleHeader vh
                        INNER JOIN VehicleSaleDetails vd ON vh.VehicleID = vd.VehicleID
                        WHERE vd.LedgerAccountID =@LedgerAccountID
                        AND vd.ControlID = @ControlID
                        ORDER BY TransDate ASC
                    
                    UNION ALL
                        SELECT TOP 1 it.RoDate AS TransDate FROM InternalROs it
                        WHERE it.VehicleID = @ControlID
                        ORDER BY TransDate ASC
                        
                    UNION ALL
                        SELECT TOP 1 sl.SlushDate AS TransDate FROM SlushFund sl 
                        WHERE sl.VehicleID = @ControlID) AS tmp
                        ORDER BY TransDate ASC) WHERE VehicleID = @ControlID";

                // The same command object is reused for the UPDATE; its parameters are added once
                // here and only the ControlID value changes inside the loop.
                thisCommand.CommandText = sqlString;
                thisCommand.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                // ControlID is declared with an explicit Int type because its value is assigned
                // later, row by row, rather than inferred from a value here.
                thisCommand.Parameters.Add("@ControlID", SqlDbType.Int);

                // One UPDATE round trip per vehicle, with no transaction around the loop, so an
                // exception part way through leaves the vehicles already processed updated and the
                // rest unchanged.
                for (int i = 0; i < vehiclesTable.Rows.Count; i++)
                {
                    thisCommand.Parameters["@ControlID"].Value = NullHandler.ToInt32(vehiclesTable.Rows[i]["VehicleID"]);
                    thisCommand.ExecuteNonQuery();
                }

                thisCommand.Dispose();
            }

            catch (Exception ex)
            {
                // The error is only displayed; the method returns normally, so callers cannot tell
                // whether the sync completed.
                MessageBox.Show(ex.Message);
            }

            finally
            {
                // Runs on both success and failure so the connection is released even when an
                // UPDATE throws.
                thisConnection.Close();
            }
        }

        /// <summary>
        /// Returns an ArrayList with three entries in fixed positions: index 0 the DataTable of
        /// vehicles, index 1 the decimal total of their Pack values, index 2 the int row count.
        /// Callers must cast each entry by its position.
        /// </summary>
        public ArrayList GetPackAmountsOutstanding(DateTime thisDate)
        {
            ArrayList packInfo = new ArrayList();

            // The schema is defined before the query, so the returned table has its columns even
            // when no row matches or the query fails.
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Year", typeof(int));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("Color", typeof(string));
            dt.Columns.Add("Pack", typeof(decimal));

            decimal totalPack = 0;
            int total = 0;

            // Keeps vehicles in stock as of @Date that carry a nonzero pack, with a NULL pack
            // treated as 0 and so excluded. ISNULL replaces a missing delivery date with a
            // far-future date, so a status 1 vehicle with no sale header, or one with a NULL
            // delivery date, still counts as in stock. Each matching sale header row produces its
            // own result row.
            string sqlString = @"SELECT VEH.VehicleID, VEH.StockNumber, VEH.Year, 
                        VEH.Make, VEH.Model, VEH.Color, VEH.Pack
                        FROM Vehicles VEH
                        LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID
                        WHERE VEH.InDate <= @Date
                        AND VEH.DeliveredStatus <>3
						AND ISNULL(VEH.Pack, 0) <>0
						AND
                            ((VEH.DeliveredStatus =0) OR
						    (VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @Date) OR
						    (VEH.DeliveredStatus =2))
                        ORDER BY VEH.StockNumber";

            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection.Open();

                SqlCommand thisCommand = new SqlCommand(sqlString, thisConnection);

                thisCommand.Parameters.AddWithValue("@Date", thisDate);

                // CloseConnection closes the connection when the reader closes; the finally block
                // below closes it again, which is harmless on an already closed connection.
                SqlDataReader thisReader = thisCommand.ExecuteReader(CommandBehavior.CloseConnection);

                while (thisReader.Read())
                {
                    DataRow dr = dt.NewRow();
                    dr["VehicleID"] = NullHandler.ToInt32(thisReader["VehicleID"]);
                    dr["StockNumber"] = NullHandler.MyToString(thisReader["StockNumber"]);
                    dr["Year"] = NullHandler.ToInt32(thisReader["Year"]);
                    dr["Make"] = NullHandler.MyToString(thisReader["Make"]);
                    dr["Model"] = NullHandler.MyToString(thisReader["Model"]);
                    dr["Color"] = NullHandler.MyToString(thisReader["Color"]);
                    dr["Pack"] = NullHandler.ToDecimal(thisReader["Pack"]);

                    dt.Rows.Add(dr);

                    // The running total adds the same value that was stored in the Pack column.
                    // Example: two rows with packs of 300 and 450 end with totalPack 750 and total
                    // 2.
                    totalPack = totalPack + NullHandler.ToDecimal(thisReader["Pack"]);
                    total++;
                }

                thisReader.Close();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                thisConnection.Close();
            }

            // These three entries are added after the try/finally, so even after an error the list
            // still has all three, holding whatever rows were read before the failure.
            packInfo.Add(dt);
            packInfo.Add(totalPack);
            packInfo.Add(total);

            return packInfo;
        }

        /// <summary>
        /// Returns the vehicles in stock as of asOfDate. The table's columns come from Load, so if
        /// the query fails the returned table has no columns at all.
        /// </summary>
        public DataTable GetVehiclesDataTable(DateTime asOfDate)
        {
            // DaysInInventory counts day boundaries from InDate to @AsOfDate. Example: an InDate
            // ten days before the as-of date gives 10, and an InDate after it would give a
            // negative count, but the WHERE clause already drops those rows. InCost, AddedCost and
            // TotalCost are all read from AskingPrice, so each of these columns holds the asking
            // price in this result.
            string sqlString = @"SELECT VEH.VehicleID, VEH.StockNumber, VEH.Year, VEH.Make, 
                        VEH.Model, VEH.Style, VEH.Color, VEH.Mileage, 
                        DateDiff(Day, VEH.InDate, @AsOfDate) As DaysInInventory, VEH.Consignment,
                        VEH.AskingPrice AS InCost, VEH.AskingPrice AS AddedCost, VEH.AskingPrice AS TotalCost, 
                        VEH.AskingPrice, VEH.Vin, VEH.Title 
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

            DataTable InventoryTable = new DataTable();
            
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            
            try
            {
                cnn.Open();

                SqlCommand cmd = new SqlCommand(sqlString, cnn);

                cmd.Parameters.AddWithValue("@AsOfDate", asOfDate);
                
                // With CloseConnection, closing the reader also closes the connection, which is
                // how this method releases it on the success path.
                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                InventoryTable.Load(reader);
                reader.Close();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return InventoryTable;
        }

        /// <summary>
        /// Lists vehicles currently in stock whose ledger cost as of today is above zero. The table
        /// has a fixed schema, so callers always get these columns even when no row is added.
        /// </summary>
        public DataTable GetVehiclesAvailableForSale()
        {
            DataTable vehiclesAvailableTable = new DataTable();
            vehiclesAvailableTable.Columns.Add("VehicleID", typeof(int));
            vehiclesAvailableTable.Columns.Add("StockNumber", typeof(string));
            vehiclesAvailableTable.Columns.Add("Year", typeof(int));
            vehiclesAvailableTable.Columns.Add("Make", typeof(string));
            vehiclesAvailableTable.Columns.Add("Model", typeof(string));
            vehiclesAvailableTable.Columns.Add("Style", typeof(string));
            vehiclesAvailableTable.Columns.Add("Color", typeof(string));
            vehiclesAvailableTable.Columns.Add("Mileage", typeof(string));
            vehiclesAvailableTable.Columns.Add("DaysInInventory", typeof(int));
            vehiclesAvailableTable.Columns.Add("Cost", typeof(decimal));
            vehiclesAvailableTable.Columns.Add("AskingPrice", typeof(decimal));

            // Uses the same in-stock filter as the dated queries, but relative to the database
            // server's current time via GETDATE, while days and cost below use the client's
            // DateTime.Today. There is no ORDER BY, so rows arrive in whatever order the server
            // returns them.
            string whereString = @"SELECT veh.VehicleID, veh.InDate, veh.StockNumber, veh.Year, 
                            veh.Make, veh.Model, veh.Style, veh.Color, veh.Mileage,
                            veh.Vin, veh.AskingPrice
                            FROM Vehicles veh
                            LEFT JOIN VehicleSaleHeader vsh ON veh.VehicleID = vsh.VehicleID
                            WHERE
                                (veh.InDate <=GETDATE())
								    AND
								(veh.DeliveredStatus =0
								    OR
								 (veh.DeliveredStatus =1 AND ISNULL(vsh.DeliveryDate, '12-31-9999') > GETDATE())
										OR
								 veh.DeliveredStatus =2)";

            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cnn.Open();

                // The ledger helper is created once and reused for each row's cost lookup.
                daLedger myLedger = new daLedger();

                SqlCommand cmd = new SqlCommand(whereString, cnn);
                SqlDataReader reader = cmd.ExecuteReader();

                DataRow dr;
                TimeSpan ts;
                int days;
                decimal cost = 0;

                while (reader.Read())
                {
                    // One cost lookup per vehicle returned, made while this reader is still open;
                    // a query returning many vehicles means as many separate lookups.
                    cost = myLedger.GetVehicleCost(NullHandler.ToInt32(reader["VehicleID"]), DateTime.Today);

                    // Vehicles whose cost as of today is zero or negative are skipped, so the list
                    // holds only vehicles with cost recorded in the ledger.
                    if (cost > 0)
                    {
                        // Counts whole days from InDate to midnight today; any fractional day is
                        // dropped. Example: an InDate at 14:00 three days ago gives 2 days 10
                        // hours, so days is 2.
                        ts = DateTime.Today - NullHandler.ToDateMin(reader["InDate"]);
                        days = ts.Days;

                        dr = vehiclesAvailableTable.NewRow();
                        dr["VehicleID"] = NullHandler.ToInt32(reader["VehicleID"]);
                        dr["StockNumber"] = reader["StockNumber"].ToString();
                        // Mileage is assigned as a string. Year is read as an int through
                        // NullHandler.
                        dr["Year"] = NullHandler.ToInt32(reader["Year"]);
                        dr["Make"] = reader["Make"].ToString();
                        dr["Model"] = reader["Model"].ToString();
                        dr["Style"] = reader["Style"].ToString();
                        dr["Color"] = reader["Color"].ToString();
                        dr["Mileage"] = reader["Mileage"].ToString();
                        dr["DaysInInventory"] = days;
                        dr["Cost"] = cost;
                        dr["AskingPrice"] = NullHandler.ToDecimal(reader["AskingPrice"]);
                        vehiclesAvailableTable.Rows.Add(dr);
                    }
                }

                // The connection is closed only on this success path; the catch below does not
                // close it.
                cnn.Close();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return vehiclesAvailableTable;
        }

        /// <summary>
        /// Builds a single display label of the form "stock number | customer name" for one
        /// vehicle, or returns an empty string if the query throws.
        /// </summary>
        public string GetStockNumberAndCustomer(int vehicleID)
        {
            string result = "";

            // The stock number is right-aligned in 8 characters: eight spaces are prefixed and the
            // rightmost 8 characters kept, so "1234" becomes four spaces followed by "1234". The
            // customer part is "Last, First" when a first name is present and only the last name
            // when it is empty. If the first name is NULL, or no customer matches, the CASE yields
            // NULL and the concatenation makes the whole value NULL. ExecuteScalar reads only the
            // first column of the first row, so only one of the TOP 8 rows is used.
            string sqlString = @"SELECT TOP 8 RIGHT(REPLICATE(' ', 8) + CAST(v.StockNumber AS VARCHAR(8)), 8) + ' | ' + 
                            CASE
                                WHEN c.BuyerFirstName <>'' THEN c.BuyerLastName + ', ' + c.BuyerFirstName
                                WHEN c.BuyerFirstName ='' THEN c.BuyerLastName
                            END AS CustomerName
                            FROM Vehicles v
                            LEFT JOIN Deals d ON v.VehicleID = d.DealID
                            LEFT JOIN Customers c ON d.CustomerID = c.CustomerID 
                            WHERE v.VehicleID = @VehicleID";

            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cnn.Open();

                SqlCommand cmd = new SqlCommand(sqlString, cnn);
                
                cmd.Parameters.AddWithValue("@VehicleID", vehicleID);

                // result keeps its initial empty string if the query throws before this assignment
                // completes.
                result = NullHandler.MyToString(cmd.ExecuteScalar());
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                cnn.Close();
            }

            return result;
        }
        
        /// <summary>
        /// Returns every vehicle except status 3, ordered with status 2 first, then 0, then 1, each
        /// group by stock number, for use in a search list.
        /// </summary>
        public DataTable GetStockNumbersToSearch()
        {
            DataTable stockNumbersTable = new DataTable();

            stockNumbersTable.Columns.Add("VehicleID", typeof(int));
            stockNumbersTable.Columns.Add("InDate", typeof(DateTime));
            stockNumbersTable.Columns.Add("StockNumber", typeof(string));
            stockNumbersTable.Columns.Add("Year", typeof(int));
            stockNumbersTable.Columns.Add("Make", typeof(string));
            stockNumbersTable.Columns.Add("Model", typeof(string));
            stockNumbersTable.Columns.Add("Style", typeof(string));
            stockNumbersTable.Columns.Add("Color", typeof(string));
            stockNumbersTable.Columns.Add("CustomerName", typeof(string));
            stockNumbersTable.Columns.Add("Vin", typeof(string));

            // COALESCE turns a NULL Year into 0. CustomerName carries only the buyer's last name;
            // a vehicle with no matching deal or customer gets NULL there, which ToString turns
            // into an empty string.
            string whereString = @"SELECT v.VehicleID, v.InDate, v.StockNumber, COALESCE(v.Year, 0) AS Year, v.Make,
                            v.Model, v.Style, v.Color, v.Vin, c.BuyerLastName AS CustomerName
                            FROM Vehicles v
                            LEFT JOIN Deals d ON v.VehicleID = d.DealID
                            LEFT JOIN Customers c ON d.CustomerID = c.CustomerID 
                            WHERE v.DeliveredStatus <>3
                            ORDER BY 
                                CASE 
                                    WHEN v.DeliveredStatus =2 THEN 1
                                    WHEN v.DeliveredStatus =0 THEN 2
                                    WHEN v.DeliveredStatus =1 THEN 3
                                END, v.StockNumber";

            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection.Open();

                daLedger myLedger = new daLedger();

                SqlCommand cmd = new SqlCommand(whereString, thisConnection);
                
                SqlDataReader reader = cmd.ExecuteReader();

                DataRow dr;

                while (reader.Read())
                {
                    dr = stockNumbersTable.NewRow();
                    dr["VehicleID"] = NullHandler.ToInt32(reader["VehicleID"]);
                    dr["InDate"] = NullHandler.ToDateMin(reader["InDate"]);
                    dr["StockNumber"] = reader["StockNumber"].ToString();
                    // Year arrives as text and is stored into an int column, relying on DataRow to
                    // convert the string to the column's type; the COALESCE above means a missing
                    // year arrives as "0".
                    dr["Year"] = reader["Year"].ToString();
                    dr["Make"] = reader["Make"].ToString();
                    dr["Model"] = reader["Model"].ToString();
                    dr["Style"] = reader["Style"].ToString();
                    dr["Color"] = reader["Color"].ToString();
                    dr["Vin"] = reader["Vin"].ToString();
                    dr["CustomerName"] = reader["CustomerName"].ToString();

                    stockNumbersTable.Rows.Add(dr);
                }

                thisConnection.Close();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return stockNumbersTable;
        }
        
        /// <summary>
        /// Returns vehicles whose deal has the house-loan-customer finance type, with loan date,
        /// payment and the buyer's last name.
        /// </summary>
        public DataTable GetHouseLoansToSearch()
        {
            DataTable houseLoansTable = new DataTable();
            houseLoansTable.Columns.Add("VehicleID", typeof(int));
            houseLoansTable.Columns.Add("LoanDate", typeof(DateTime));
            houseLoansTable.Columns.Add("StockNumber", typeof(string));
            houseLoansTable.Columns.Add("Year", typeof(int));
            houseLoansTable.Columns.Add("Make", typeof(string));
            houseLoansTable.Columns.Add("Model", typeof(string));
            houseLoansTable.Columns.Add("Style", typeof(string));
            houseLoansTable.Columns.Add("Color", typeof(string));
            houseLoansTable.Columns.Add("CustomerName", typeof(string));
            houseLoansTable.Columns.Add("Payment", typeof(decimal));

            // The WHERE test on d.FinanceType discards rows with no matching deal, so despite the
            // LEFT JOIN only vehicles that have a deal appear. Year is not coalesced here, unlike
            // the stock number search query.
            string whereString = @"SELECT v.VehicleID, d.LoanDate, v.StockNumber, v.Year, v.Make,
                            v.Model, v.Style, v.Color, v.Vin, c.BuyerLastName AS CustomerName,
                            d.Payment
                            FROM Vehicles v
                            LEFT JOIN Deals d ON v.VehicleID = d.DealID
                            LEFT JOIN Customers c ON d.CustomerID = c.CustomerID 
                            WHERE d.FinanceType = @FinanceType";
                            
            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection.Open();

                daLedger myLedger = new daLedger();

                SqlCommand cmd = new SqlCommand(whereString, thisConnection);
                // The enum value is cast to int so the parameter is sent as the integer stored in
                // FinanceType.
                cmd.Parameters.AddWithValue("@FinanceType", (int)FinanceType.HouseLoanCustomer);
                
                SqlDataReader reader = cmd.ExecuteReader();

                DataRow dr;

                while (reader.Read())
                {
                    dr = houseLoansTable.NewRow();
                    dr["VehicleID"] = NullHandler.ToInt32(reader["VehicleID"]);
                    dr["LoanDate"] = NullHandler.ToDateMin(reader["LoanDate"]);
                    dr["StockNumber"] = reader["StockNumber"].ToString();
                    dr["Year"] = reader["Year"].ToString();
                    dr["Make"] = reader["Make"].ToString();
                    dr["Model"] = reader["Model"].ToString();
                    dr["Style"] = reader["Style"].ToString();
                    dr["Color"] = reader["Color"].ToString();
                    dr["CustomerName"] = reader["CustomerName"].ToString();
                    // Payment is read as text and stored into a decimal column, relying on DataRow
                    // to convert it.
                    dr["Payment"] = reader["Payment"].ToString();

                    houseLoansTable.Rows.Add(dr);
                }

                thisConnection.Close();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return houseLoansTable;
        }

        /// <summary>
        /// Builds a two-column pick list where the StockNumber column holds display text made of
        /// stock number, year and model plus a delivery status, rather than the bare stock number.
        /// </summary>
        public DataTable GetStockNumbers2(bool showDeliveredStatus)
        {
            DataTable stockNumbersTable = new DataTable();

            stockNumbersTable.Columns.Add("VehicleID", typeof(int));
            stockNumbersTable.Columns.Add("StockNumber", typeof(string));

            SqlConnection thisConnection2 = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection2.Open();

                // Status is 'Delivered' for status 1, 'Pending Delivery' for status 2, and a
                // single space otherwise; the string comparisons below depend on these exact
                // labels. Rows are grouped status 2, 0, then 1, and within a group the latest
                // delivery date comes first, with a missing date treated as now so undelivered
                // vehicles sort ahead of past deliveries.
                string sqlString = @"SELECT v.VehicleID, v.StockNumber, v.Year, v.Model, s.DeliveryDate, 
                                CASE 
                                    WHEN v.DeliveredStatus =1 THEN 'Delivered'
                                    WHEN v.DeliveredStatus =2 THEN 'Pending Delivery'
                                    ELSE ' ' 
                                END AS Status
                                FROM Vehicles v
                                LEFT JOIN VehicleSaleHeader s ON v.VehicleID = s.VehicleID
                                WHERE v.DeliveredStatus <>3
                                ORDER BY 
                                    CASE
                                        WHEN v.DeliveredStatus = 2 THEN 1
                                        WHEN v.DeliveredStatus = 0 THEN 2
                                        WHEN v.DeliveredStatus = 1 THEN 3
                                    END, COALESCE(s.DeliveryDate, GETDATE()) DESC, v.Year, v.Make";

                SqlCommand thisCommand = new SqlCommand(sqlString, thisConnection2);
                SqlDataReader thisReader = thisCommand.ExecuteReader();

                while (thisReader.Read())
                {
                    DataRow dr = stockNumbersTable.NewRow();
                    dr["VehicleID"] = NullHandler.ToInt32(thisReader["VehicleID"]);

                    // The true branch uses wide fixed columns (stock 8, year right-aligned in 7,
                    // model 25) followed by the full status label. The false branch uses a
                    // one-letter marker, D for delivered, P for pending and blank otherwise, with
                    // the model cut to exactly its first 10 characters.
                    if (showDeliveredStatus == true)
                    {
                        dr["StockNumber"] = UtilityCode.MyPadRight(thisReader["StockNumber"].ToString(), 8) + 
                            UtilityCode.MyPadLeft(thisReader["Year"].ToString(), 7) + " " +
                            UtilityCode.MyPadRight(thisReader["Model"].ToString(), 25) +
                            thisReader["Status"].ToString();
                    }

                    else
                    {
                        // This comparison must match the 'Delivered' label produced by the SQL
                        // CASE; any other text falls through to the next test.
                        if (thisReader["Status"].ToString() == "Delivered")
                        {
                            dr["StockNumber"] = UtilityCode.MyPadRight(thisReader["StockNumber"].ToString(), 8) + 
                                " D " + thisReader["Year"].ToString() + " " +
                                UtilityCode.MyPadRight(thisReader["Model"].ToString(), 10).Substring(0, 10);
                        }

                        else if (thisReader["Status"].ToString() == "Pending Delivery")
                        {
                            dr["StockNumber"] = UtilityCode.MyPadRight(thisReader["StockNumber"].ToString(), 8) +
                                " P " + thisReader["Year"].ToString() + " " +
                                UtilityCode.MyPadRight(thisReader["Model"].ToString(), 10).Substring(0, 10);
                        }

                        else
                        {
                            // Reached for status 0 rows, whose Status is a single space; three
                            // spaces stand in the marker position so the year lines up with the D
                            // and P rows.
                            dr["StockNumber"] = UtilityCode.MyPadRight(thisReader["StockNumber"].ToString(), 8) +
                                "   " + thisReader["Year"].ToString() + " " +
                                UtilityCode.MyPadRight(thisReader["Model"].ToString(), 10).Substring(0, 10);
                        }
                    }

                    stockNumbersTable.Rows.Add(dr);
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                // Closes the connection on both success and failure, since this reader was opened
                // without CloseConnection.
                thisConnection2.Close();
            }

            return stockNumbersTable;
        }

        /// <summary>
        /// Works like GetStockNumbers2, but the display text also includes Make, and rows are
        /// sorted additionally by Model after Year and Make.
        /// </summary>
        public DataTable GetStockNumbers(bool showDeliveredStatus)
        {
            DataTable stockNumbersTable = new DataTable();

            stockNumbersTable.Columns.Add("VehicleID", typeof(int));
            stockNumbersTable.Columns.Add("StockNumber", typeof(string));

            SqlConnection thisConnection2 = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection2.Open();

                string sqlString = @"SELECT v.VehicleID, v.StockNumber, v.Year, v.Make, v.Model, s.DeliveryDate, 
                                CASE 
                                    WHEN v.DeliveredStatus =1 THEN 'Delivered'
                                    WHEN v.DeliveredStatus =2 THEN 'Pending Delivery'
                                    ELSE ' ' 
                                END AS Status
                                FROM Vehicles v
                                LEFT JOIN VehicleSaleHeader s ON v.VehicleID = s.VehicleID
                                WHERE v.DeliveredStatus <>3
                                ORDER BY 
                                    CASE
                                        WHEN v.DeliveredStatus = 2 THEN 1
                                        WHEN v.DeliveredStatus = 0 THEN 2
                                        WHEN v.DeliveredStatus = 1 THEN 3
                                    END, COALESCE(s.DeliveryDate, GETDATE()) DESC, v.Year, v.Make, v.Model";

                SqlCommand thisCommand = new SqlCommand(sqlString, thisConnection2);
                SqlDataReader thisReader = thisCommand.ExecuteReader();

                while (thisReader.Read())
                {
                    DataRow dr = stockNumbersTable.NewRow();
                    dr["VehicleID"] = NullHandler.ToInt32(thisReader["VehicleID"]);

                    if (showDeliveredStatus == true)
                    {
                        // In the detailed form Make is padded to 20 characters between the year
                        // and the model, so each row's text is wider than GetStockNumbers2's.
                        dr["StockNumber"] = UtilityCode.MyPadRight(thisReader["StockNumber"].ToString(), 8) +
                            UtilityCode.MyPadLeft(thisReader["Year"].ToString(), 7) + " " +
                            UtilityCode.MyPadRight(thisReader["Make"].ToString(), 20) + " " +
                            UtilityCode.MyPadRight(thisReader["Model"].ToString(), 25) +
                            thisReader["Status"].ToString();
                    }

                    else
                    {
                        if (thisReader["Status"].ToString() == "Delivered")
                        {
                            // In the compact form both Make and Model are cut to their first 10
                            // characters, each followed by a space except the last, keeping every
                            // row the same width for a given stock number width.
                            dr["StockNumber"] = UtilityCode.MyPadRight(thisReader["StockNumber"].ToString(), 8) + 
                                " D " + thisReader["Year"].ToString() + " " +
                                UtilityCode.MyPadRight(thisReader["Make"].ToString(), 10).Substring(0, 10) + " " +
                                UtilityCode.MyPadRight(thisReader["Model"].ToString(), 10).Substring(0, 10);
                        }

                        else if (thisReader["Status"].ToString() == "Pending Delivery")
                        {
                            dr["StockNumber"] = UtilityCode.MyPadRight(thisReader["StockNumber"].ToString(), 8) +
                                " P " + thisReader["Year"].ToString() + " " +
                                UtilityCode.MyPadRight(thisReader["Make"].ToString(), 10).Substring(0, 10) + " " +
                                UtilityCode.MyPadRight(thisReader["Model"].ToString(), 10).Substring(0, 10);
                        }

                        else
                        {
                            // Used when Status is neither label, that is for status 0 rows; the
                            // three spaces keep the year aligned with the D and P rows.
                            dr["StockNumber"] = UtilityCode.MyPadRight(thisReader["StockNumber"].ToString(), 8) +
                                "   " + thisReader["Year"].ToString() + " " +
                                UtilityCode.MyPadRight(thisReader["Make"].ToString(), 10).Substring(0, 10)  + " " +
                                UtilityCode.MyPadRight(thisReader["Model"].ToString(), 10).Substring(0, 10);
                        }
                    }

                    stockNumbersTable.Rows.Add(dr);
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                thisConnection2.Close();
            }

            return stockNumbersTable;
        }

        /// <summary>
        /// Returns VehicleID and the plain stock number for every vehicle with DeliveredStatus 1,
        /// ordered by stock number.
        /// </summary>
        public DataTable GetDeliveredStockNumbers()
        {
            DataTable stockNumbersTable = new DataTable();

            stockNumbersTable.Columns.Add("VehicleID", typeof(int));
            stockNumbersTable.Columns.Add("StockNumber", typeof(string));

            SqlConnection thisConnection2 = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection2.Open();

                // No sale header column is selected, but the LEFT JOIN still yields one row per
                // matching sale header, so a vehicle with several headers appears several times.
                string sqlString = @"SELECT VEH.VehicleID, VEH.StockNumber, VEH.Year, VEH.Model 
                                FROM Vehicles VEH
                                LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID
                                WHERE VEH.DeliveredStatus =1
                                ORDER BY VEH.StockNumber";

                SqlCommand thisCommand = new SqlCommand(sqlString, thisConnection2);
                SqlDataReader thisReader = thisCommand.ExecuteReader();

                while (thisReader.Read())
                {
                    DataRow dr = stockNumbersTable.NewRow();
                    dr["VehicleID"] = NullHandler.ToInt32(thisReader["VehicleID"]);
                    dr["StockNumber"] = thisReader["StockNumber"].ToString();

                    stockNumbersTable.Rows.Add(dr);
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                // Closes the connection whether or not the read succeeded, since this reader does
                // not close it by itself.
                thisConnection2.Close();
            }

            return stockNumbersTable;
        }
     }
}

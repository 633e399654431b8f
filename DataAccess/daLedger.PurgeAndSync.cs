/*
 * Runs ledger maintenance and lookups directly against the database, each method opening its own
 * connection from UtilityCode.GetConnectionString, running a fixed sequence of SQL statements, and
 * closing the connection in a finally block. The maintenance paths purge old sold vehicles, repair
 * category, vendor and commission data, and close the books for each past year. The lookup paths
 * compute a vehicle's gross profit from deal, sale detail and cost figures, and find the journal
 * entry that links a vehicle's due-on-delivery line to a vendor's payable line. Every method
 * catches all exceptions, shows the message in a message box and returns normally, so callers
 * cannot tell that a failure happened.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess
{
  public partial class daLedger
    {
        //Methods
        public void PurgeData(DateTime purgeDate)
        {
          
            // Works in two passes over an in-memory snapshot. The first pass marks rows for
            // deletion by writing a sentinel date into the row's Tag column; that value is never
            // saved back. The second pass deletes each marked VehicleID. A vehicle qualifies when
            // DeliveredStatus is 1, its DeliveryDate is on or before purgeDate, and each trade-in
            // on the deal with the same ID is either absent (ID 0) or itself delivered before
            // purgeDate.
            string sql ="";

            //Get ids to purge
            sql = "SELECT veh.VehicleID, veh.DeliveredStatus, veh.Tag, \r\n                            vsh.DeliveryDate, \r\n                            dea.Trade1VehicleID, dea.Trade2VehicleID \r\n                            FROM Vehicles veh \r\n                            LEFT JOIN Deals dea ON veh.VehicleID = dea.DealID\r\n                            LEFT JOIN VehicleSaleHeader vsh ON veh.VehicleID = vsh.VehicleID";

            //If vehicle delivery date is less than the date entered then tag that vehicle to be deleted.
            string sql2 = "SELECT COUNT(*) FROM Vehicles veh\r\n" +
                            "INNER JOIN VehicleSaleHeader vsh ON veh.VehicleID = vsh.VehicleID\r\n" +
                            "WHERE veh.VehicleID = @VehicleID\r\n" +
                            "AND veh.DeliveredStatus = 1\r\n"+
                            "AND vsh.DeliveryDate <@PurgeDate";

            //get open connection
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            // No transaction wraps the deletes, so if an error stops the delete loop partway, the
            // rows already deleted stay deleted.
            try
            {
                con.Open();

                // sql2 counts sale rows for one vehicle that is delivered and whose DeliveryDate
                // is strictly before purgeDate. A count above zero means that trade-in counts as
                // sold. The command is built once, and only @VehicleID changes for each lookup.
                SqlCommand setupCommand = new SqlCommand(sql2, con);
                setupCommand.Parameters.Add("@VehicleID", SqlDbType.Int);
                setupCommand.Parameters.AddWithValue("@PurgeDate",purgeDate);

                //create command object and data reader
                SqlCommand mainCommand = new SqlCommand(sql, con);
                // Deals is joined on DealID = VehicleID, so each row carries the trade-in IDs of
                // the deal that shares the vehicle's ID. Vehicles without a deal or sale header
                // get nulls in those columns.
                SqlDataReader dataReader = mainCommand.ExecuteReader();
                DataTable dataTable = new DataTable();

                //load data reader into data table and dispose
                dataTable.Load(dataReader);
                mainCommand.Dispose();

                //determine vehicleID's to purge
                bool tag1Found; bool tag2Found;
                int count;
                foreach (DataRow row in dataTable.Rows)
                {
                    tag1Found = false; tag2Found = false;
                    // The vehicle itself passes with a DeliveryDate equal to purgeDate (<=). A
                    // trade-in delivered on that same day fails sql2, which uses a strict <.
                    if (Pelbeza.NullHandler.ToInt32(row["DeliveredStatus"]) == 1 &&
                        Pelbeza.NullHandler.ToDateMin(row["DeliveryDate"]) <= purgeDate)
                    {
                        // With no trade-ins on the deal, the vehicle is marked straight away.
                        if (Pelbeza.NullHandler.ToInt32(row["Trade1VehicleID"]) == 0 &&
                            Pelbeza.NullHandler.ToInt32(row["Trade2VehicleID"]) == 0)
                        {
                            // This sentinel is what the delete loop compares against, so the
                            // literal here, the one further down and the one in the delete test
                            // must all stay identical.
                            row["Tag"] = Pelbeza.NullHandler.ToDateMin("12-31-2000");
                        }
                        else
                        {
                            //create setup command to look up vehicles that are not available for deletion
                            //by not available I mean they still have a trade in that is not sold.
                            setupCommand.Parameters["@VehicleID"].Value = Pelbeza.NullHandler.ToInt32(row["Trade1VehicleID"]);
                            // A Trade1 ID of 0 still runs the query, but the ID == 0 test below
                            // accepts it as no trade-in.
                            count = Pelbeza.NullHandler.ToInt32(setupCommand.ExecuteScalar());
                            if (count > 0 || Pelbeza.NullHandler.ToInt32(row["Trade1VehicleID"]) == 0)
                            {
                                //trade 1 vehicle has been sold or there is none
                                tag1Found = true;
                            }
                            setupCommand.Parameters["@VehicleID"].Value = Pelbeza.NullHandler.ToInt32(row["Trade2VehicleID"]);
                            count = Pelbeza.NullHandler.ToInt32(setupCommand.ExecuteScalar());
                            if (count > 0 || Pelbeza.NullHandler.ToInt32(row["Trade2VehicleID"]) == 0)
                            {
                                //trade 2 vehicle has been sold or there is none
                                tag2Found = true;
                            }

                            // The row is marked only when both trade-ins pass. For example, if
                            // Trade1 was delivered before purgeDate but Trade2 is still
                            // undelivered, the row stays unmarked and the vehicle is kept.
                            if (tag1Found)
                            {
                                if (tag2Found)
                                {
                                    row["Tag"] = Pelbeza.NullHandler.ToDateMin("12-31-2000");
                                }
                            }
                        }

                    }

                }
                setupCommand.Dispose();


                //setup delete command
                sql = "DELETE FROM Vehicles WHERE VehicleID = @VehicleID";

                // The setupCommand variable is reused for a one-row delete. Only the Vehicles row
                // is removed; no Deals, sale header or detail rows are touched here.
                setupCommand = new SqlCommand(sql, con);
                setupCommand.Parameters.Add("@VehicleID", SqlDbType.Int);

                //delete records that have been tagged and are ready to delete
                foreach (DataRow row in dataTable.Rows)
                {
                    // Unmarked rows keep the Tag value loaded from the database, so they are
                    // deleted only if that value already equals the sentinel.
                    if (Pelbeza.NullHandler.ToDateMin(row["Tag"]) == Pelbeza.NullHandler.ToDateMin("12-31-2000"))
                    {
                        setupCommand.Parameters["@VehicleID"].Value = Pelbeza.NullHandler.ToInt32(row["VehicleID"]);
                        setupCommand.ExecuteNonQuery();
                    }
                }
                setupCommand.Dispose();

            }
            catch (Exception ex)
            {
                // The error is only shown to the user, and execution continues to the finally
                // block.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                con.Close();
            }
        
        }
        public void SyncFSCategories()
        {
            // The steps run in a fixed order that later steps rely on. Child categories first copy
            // LedgerAccountType and StatementType from their parent. StatementType and ReverseSign
            // are then recomputed from LedgerAccountType. ChartOfAccounts then takes each
            // category's type. Finally CloseTheBooks runs for each completed year.
            int i, j;

            // con2 serves the parent lookup, con3 serves both the category snapshot and the child
            // update, and con serves the ChartOfAccounts work.
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            SqlConnection con2 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            SqlConnection con3 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                //get connection

                con.Open();
                con2.Open();
                con3.Open();

                string sql = "SELECT LedgerAccountType, StatementType FROM FSCategories WHERE CategoryID = @CategoryID_3";
                SqlCommand selCat = new SqlCommand(sql, con2);
                selCat.Parameters.Add("@CategoryID_3",SqlDbType.Int);

                sql ="UPDATE FSCategories SET LedgerAccountType = @LedgerAccountType, StatementType = @StatementType WHERE CategoryID = @CategoryID_2";
                SqlCommand  upCat = new SqlCommand(sql, con3);
                upCat.Parameters.Add("@LedgerAccountType", SqlDbType.VarChar);
                upCat.Parameters.Add("@StatementType", SqlDbType.VarChar);
                upCat.Parameters.Add("@CategoryID_2", SqlDbType.Int);

                sql = "SELECT CategoryID, ParentCategory FROM FSCategories";
                SqlCommand datCat = new SqlCommand(sql, con3);
                SqlDataReader dCat = datCat.ExecuteReader();
                DataTable dtCat = new DataTable();
    
                dtCat.Load(dCat);
                // The snapshot reader must be closed before upCat runs on the same con3. Unless
                // the connection string enables MARS, a connection rejects a new command while a
                // reader is open on it.
                dCat.Close();
                int thisParent = 0; DataTable tParent;
                for (i = 0;i< dtCat.Rows.Count;i++)
                {
                    thisParent = Pelbeza.NullHandler.ToInt32(dtCat.Rows[i]["ParentCategory"]);
                    // Categories whose ParentCategory is 0 or 3 are skipped and keep their own
                    // values; every other child takes its parent's values.
                    if (thisParent == 0 || thisParent == 3)
                    {
                        continue;
                    }
                    else
                    {
                        selCat.Parameters["@CategoryID_3"].Value = Pelbeza.NullHandler.ToInt32(dtCat.Rows[i]["ParentCategory"]);
                        // The parent is read live on con2, so it reflects updates made earlier in
                        // this loop. A grandchild processed before its own parent copies that
                        // parent's pre-update values.
                        dCat = selCat.ExecuteReader();
                        tParent = new DataTable();

                        tParent.Load(dCat);
                        dCat.Close();

                        // One update runs for each parent row returned. If no parent row matches,
                        // the child is left unchanged.
                        for (j=0;j<tParent.Rows.Count;j++)
                        {
                            upCat.Parameters["@LedgerAccountType"].Value = Pelbeza.NullHandler.MyToString(tParent.Rows[j]["LedgerAccountType"]);
                            upCat.Parameters["@StatementType"].Value = Pelbeza.NullHandler.MyToString(tParent.Rows[j]["StatementType"]);
                            upCat.Parameters["@CategoryID_2"].Value = Pelbeza.NullHandler.ToInt32(dtCat.Rows[i]["CategoryID"]);
                            upCat.ExecuteNonQuery();
                        }

                    }
                }

                //update categories table with correct statement type for all relevant rows
                sql = "UPDATE FSCategories SET StatementType = \r\n" +
                "CASE \r\n" +
                "    WHEN LedgerAccountType = 'Asset' THEN 'Balance Sheet'\r\n" +
                "    WHEN LedgerAccountType = 'Liability' THEN 'Balance Sheet'\r\n" +
                "    WHEN LedgerAccountType = 'Equity (Permanent)' THEN 'Balance Sheet'\r\n" +
                "    WHEN LedgerAccountType = 'Equity (Gets Closed)' THEN 'Balance Sheet'\r\n" +
                "    WHEN LedgerAccountType = 'Sales' THEN 'Income Statement'\r\n" +
                "    WHEN LedgerAccountType = 'Cost of Sales' THEN 'Income Statement'\r\n" +
                "    WHEN LedgerAccountType = 'Operating Expense' THEN 'Income Statement' \r\n" +
                "    WHEN LedgerAccountType = 'Other Income/Expense' THEN 'Income Statement'\r\n" +
                "END";
                // The CASE has no ELSE, so any category whose LedgerAccountType is not one of the
                // eight listed values, NULL included, gets StatementType set to NULL. This
                // overwrites whatever the copy loop put there.
                datCat.CommandText = sql;
                datCat.ExecuteNonQuery();

                sql = "UPDATE FSCategories SET StatementType = \r\n" +
                "CASE \r\n" +
                "    WHEN CategoryName = 'Liabilities And Equity' THEN 'Balance Sheet'\r\n" +
                "    WHEN CategoryName = 'Gross Profit' THEN 'Income Statement'\r\n" +
                "    WHEN CategoryName = 'Operating Income' THEN 'Income Statement'\r\n" +
                "    WHEN CategoryName = 'Net Income' THEN 'Income Statement'\r\n" +
                "END\r\n" +
                "WHERE StatementType IS NULL";
                datCat.CommandText = sql;
                // Only rows left NULL by the previous update are touched here, matched by
                // CategoryName. Rows that match neither list stay NULL.
                datCat.ExecuteNonQuery();

                //update reverse sign categories
                sql = "UPDATE FSCategories SET ReverseSign = \r\n"+
                        "CASE \r\n" +
                        "    WHEN LedgerAccountType = 'Asset' THEN 0\r\n" +
                        "    WHEN LedgerAccountType = 'Liability' THEN 1\r\n" +
                        "    WHEN LedgerAccountType = 'Equity (Permanent)' THEN 1\r\n" +
                        "    WHEN LedgerAccountType = 'Equity (Gets Closed)' THEN 1\r\n" +
                        "    WHEN LedgerAccountType = 'Sales' THEN 1\r\n" +
                        "    WHEN LedgerAccountType = 'Cost of Sales' THEN \r\n" +
                        "        CASE \r\n" +
                        "            WHEN CategoryName = 'Ending Inventory' THEN 1\r\n" +
                        "            ELSE 0\r\n" +
                        "        END\r\n" +
                        "    WHEN LedgerAccountType = 'Operating Expense' THEN 0 \r\n" +
                        "    WHEN LedgerAccountType = 'Other Income/Expense' THEN 1\r\n" +
                        "END";
                // ReverseSign becomes 1 for liability, equity, sales and other income/expense
                // types, and 0 for asset and operating expense. Cost of Sales gets 0 except for
                // the category named Ending Inventory, which gets 1. Unlisted types get NULL.
                datCat.CommandText = sql;
                datCat.ExecuteNonQuery();

                //Update ChartOfAccounts LedgerAccountType field to correspond with change in FSCategories
                sql = "SELECT FSCategory FROM ChartOfAccounts";
                SqlCommand workCommand = new SqlCommand(sql, con);
                SqlDataReader read = workCommand.ExecuteReader();
                dtCat = new DataTable();
        
                dtCat.Load(read);
                workCommand.CommandText = "UPDATE ChartOfAccounts  \r\n" +
                "SET ChartOfAccounts.LedgerAccountType = FSCategories.LedgerAccountType \r\n" +
                "FROM ChartOfAccounts INNER JOIN FSCategories ON ChartOfAccounts.FSCategory = FSCategories.CategoryID";
                // The inner join updates only chart accounts whose FSCategory matches a
                // CategoryID. Accounts without a matching category keep their current
                // LedgerAccountType.
                workCommand.ExecuteNonQuery();

                workCommand.Dispose();
                selCat.Dispose();
                upCat.Dispose();
                datCat.Dispose();

                //Close the books for earlier periods that might have been skipped
                daLedger history = new daLedger();
                // The loop starts at this fixed year and stops before the current year.
                // CloseTheBooks is therefore called with 31 December of each completed year in
                // that range, always with true as its second argument, while the three connections
                // are still open.
                DateTime monthEnd = new DateTime(2001, 12, 31);
                int histYear;

                for (histYear = monthEnd.Year; histYear < DateTime.Today.Year; histYear++)
                {
                    // The year-end is rebuilt from a month/day/year string for each year.
                    monthEnd = Pelbeza.NullHandler.ToDateMin("12/31/" + histYear.ToString());
                    history.CloseTheBooks(monthEnd, true);
 
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                con.Close();
                con2.Close();
                con3.Close();
            }

        }
        public void SyncAccountsPayable()
        {
            // Seven updates run in order on one command: blank vendor names first, then header
            // VendorIDs, then accounts-payable detail ControlIDs. payableID is read once and bound
            // as @LedgerAccountID for the four detail updates.
            int payableID = Pelbeza.LedgerAccountMapping.AccountsPayable;

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                //get connection
                con.Open();

                //Check for blank vendor name and replace with exchange
                string sql = "UPDATE Vendors SET VendorName = 'Exchange' WHERE VendorName =''";
                SqlCommand sqlCommand = new SqlCommand(sql, con);
                sqlCommand.ExecuteNonQuery();

                //Update vendorID on BillHeader table if invalid vendorID has been entered
                //Replace with 1 which is the zero filler vendor number
                sql = "UPDATE BillHeader SET BillHeader.VendorID = 1 \r\n" +
                            "WHERE COALESCE((SELECT Vendors.VendorID FROM Vendors WHERE Vendors.VendorID = BillHeader.VendorID),0) =0\r\n" +
                            "AND COALESCE((SELECT Employees.EmployeeID FROM Employees WHERE Employees.EmployeeID = BillHeader.VendorID),0) =0";
                // A header's VendorID is replaced only when it matches neither a vendor nor an
                // employee. COALESCE turns the no-row case into 0, so a VendorID of 0 is replaced
                // as well.
                sqlCommand.CommandText = sql;
                sqlCommand.ExecuteNonQuery();

                //Update vendorID on CheckHeader table if invalid vendorID has been entered
                //Replace with 1 which is the zero filler vendor number
                sql = "UPDATE CheckHeader SET CheckHeader.VendorID = 1 \r\n" +
                    "WHERE COALESCE((SELECT Vendors.VendorID FROM Vendors WHERE Vendors.VendorID = CheckHeader.VendorID),0) =0\r\n" +
                    "AND COALESCE((SELECT Employees.EmployeeID FROM Employees WHERE Employees.EmployeeID = CheckHeader.VendorID),0) =0";
                sqlCommand.CommandText = sql;
                sqlCommand.ExecuteNonQuery();

                // Added only after the header updates, which do not use it. It stays on sqlCommand
                // for the four detail statements that follow.
                sqlCommand.Parameters.AddWithValue("@LedgerAccountID", payableID);
            
                //If accounts payable entries in CheckDetails do not have a valid vendorID then put in zero filler accountID
                sql = "UPDATE CheckDetails SET CheckDetails.ControlID = 1 \r\n" +
                    "WHERE COALESCE((SELECT Vendors.VendorID FROM Vendors WHERE Vendors.VendorID = CheckDetails.ControlID),0) =0 AND CheckDetails.LedgerAccountID = @LedgerAccountID";
                // Detail rows are checked against Vendors only, so an accounts-payable line whose
                // ControlID matches only an employee is also set to 1.
                sqlCommand.CommandText = sql;
                sqlCommand.ExecuteNonQuery();

                //If accounts payable entries in BankDebitDetails do not have a valid vendorID then put in zero filler accountID
                sql = "UPDATE BankDebitDetails SET BankDebitDetails.ControlID = 1 \r\n" +
                    "WHERE COALESCE((SELECT Vendors.VendorID FROM Vendors WHERE Vendors.VendorID = BankDebitDetails.ControlID),0) =0 AND BankDebitDetails.LedgerAccountID = @LedgerAccountID";
                sqlCommand.CommandText = sql;
                sqlCommand.ExecuteNonQuery();

                //If accounts payable entries in DepositDetails do not have a valid vendorID then put in zero filler accountID
                sql = "UPDATE DepositDetails SET DepositDetails.ControlID = 1 \r\n" +
                    "WHERE COALESCE((SELECT Vendors.VendorID FROM Vendors WHERE Vendors.VendorID = DepositDetails.ControlID),0) =0 AND DepositDetails.LedgerAccountID = @LedgerAccountID";
                sqlCommand.CommandText = sql;
                sqlCommand.ExecuteNonQuery();

                //If accounts payable entries in JournalEntryDetails do not have a valid vendorID then put in zero filler accountID
                sql = sql = "UPDATE JournalEntryDetails SET JournalEntryDetails.ControlID = 1 \r\n" +
                    "WHERE COALESCE((SELECT Vendors.VendorID FROM Vendors WHERE Vendors.VendorID = JournalEntryDetails.ControlID),0) =0 AND JournalEntryDetails.LedgerAccountID = @LedgerAccountID";
                sqlCommand.CommandText = sql;
                sqlCommand.ExecuteNonQuery();
                sqlCommand.Dispose();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                //always close the connection
                con.Close();
            }
        
        }
        public decimal GetVehicleGrossProfit(int thisID, DateTime endDate, bool costsThroughToDateOnly)
        {
            // thisID is used both as the DealID and as the VehicleID, matching the Deals join on
            // DealID = VehicleID. The result is SalesPrice - Rebate - TradeAllowance + trade ACV -
            // sales discount - vehicle cost. For example, 20000 - 500 - 3000 + 2500 - 200 - 15000
            // = 3800. If an error occurs before the last query, the method returns 0.
            decimal grossProfit = 0;

            int trade1ID = 0;
            int trade2ID = 0;
            decimal allowanceACV = 0;

            //Get trade ID's
            string sql = "SELECT Trade1VehicleID, Trade2VehicleID FROM Deals WHERE DealID = @DealID";

            SqlDataReader data;
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                //get connection
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@DealID", thisID);
                data = cmd.ExecuteReader();
                // If several Deals rows match, the last one read wins. If none match, both trade
                // IDs stay 0.
                while (data.Read())
                {
                    trade1ID = Pelbeza.NullHandler.ToInt32(data["Trade1VehicleID"]);
                    trade2ID = Pelbeza.NullHandler.ToInt32(data["Trade2VehicleID"]);
                }
                data.Close();


                //Get Allowance ACV
                sql = "SELECT SUM(VD.Amount) FROM VehicleSaleDetails VD\r\n" +
                "INNER JOIN Vehicles VE ON VD.VehicleID = VE.VehicleID\r\n" +
                "WHERE VD.VehicleID = @VehicleID\r\n" +
                "AND VE.DeliveredStatus = 1\r\n" +
                "AND VD.LedgerAccountID = @LedgerAccountID\r\n" +
                "AND VD.ControlID <>0\r\n" +
                "AND (VD.ControlID = @Trade1 OR VD.ControlID = @Trade2)";
                // Sums inventory-account sale detail amounts whose ControlID is one of the trade
                // IDs, counted only when the sold vehicle is delivered. ControlID <> 0 stops a
                // missing trade (ID 0) from matching detail rows whose ControlID is 0.
                cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@VehicleID", thisID);
                cmd.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.VehicleInventory);
                cmd.Parameters.AddWithValue("@Trade1", trade1ID);
                cmd.Parameters.AddWithValue("@Trade2", trade2ID);

                allowanceACV = Pelbeza.NullHandler.ToDecimal(cmd.ExecuteScalar());

                //Get Cost of Vehicle
                daLedger ledge = new daLedger();
                decimal vehicleCost = 0;
                //Since this might be used for comparrison between dates it helps to know
                //whether or not you want costs through to date or what has happened after the date
                if (costsThroughToDateOnly)
                {
                    vehicleCost = ledge.GetVehicleCost(thisID, endDate);
                }
                else
                {
                    // DateTime.MaxValue as the end date takes every recorded cost, including those
                    // after endDate.
                    vehicleCost = ledge.GetVehicleCost(thisID, DateTime.MaxValue);
                }
                //Get Sales Discount
                decimal salesDiscount = 0;
                sql = "SELECT Amount FROM VehicleSaleDetails WHERE LedgerAccountID = @LedgerAccountID\r\n" +
                "AND VehicleID = @VehicleID";
                cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.SalesDiscount);
                cmd.Parameters.AddWithValue("@VehicleID", thisID);

                // If several discount rows exist, ExecuteScalar returns only the first Amount.
                salesDiscount = Pelbeza.NullHandler.ToDecimal(cmd.ExecuteScalar());


                //Calculate Gross Profit
                sql = "SELECT COALESCE(DEA.SalesPrice,0) \r\n" +
  "- COALESCE(DEA.Rebate,0) \r\n" +
  "- COALESCE(DEA.TradeAllowance,0) \r\n" +
  "+ COALESCE(@TotalTradesACV,0) \r\n" +
  "- COALESCE(@SalesDiscount,0) \r\n" +
  "- COALESCE(@TotalCost,0)\r\n" +
"FROM VehicleSaleHeader VSH\r\n" +
"LEFT JOIN Deals DEA ON VSH.VehicleID = DEA.DealID\r\n" +
"WHERE VSH.VehicleID = @VehicleID";

                // COALESCE turns a missing Deals row into zeros, so a vehicle with a sale header
                // but no deal yields ACV minus discount minus cost. With no sale header row the
                // query returns no row, ExecuteScalar yields null, and that null goes through
                // NullHandler.ToDecimal.
                cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@TotalTradesACV", allowanceACV);
                cmd.Parameters.AddWithValue("@SalesDiscount", salesDiscount);
                cmd.Parameters.AddWithValue("@TotalCost", vehicleCost);
                cmd.Parameters.AddWithValue("@VehicleID", thisID);

                grossProfit = Pelbeza.NullHandler.ToDecimal(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                con.Close();
            }
            return grossProfit;
        }
        public void SyncCommissions()
        {

            //get connection
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                con.Open();

                // For each deal with a non-zero commission, rewrites that vehicle's commission
                // lines in VehicleSaleDetails. Rows with a positive Amount get +commission on the
                // SalesCommission account; rows with a negative Amount get -commission on
                // CommissionsPayable. Both get ControlID = SalesmanID. For example, a commission
                // of 350 gives 350 on SalesCommission and -350 on CommissionsPayable.
                string sql = "SELECT DealID, SalesCommission, SalesmanID FROM Deals WHERE SalesCommission !=0";
                SqlCommand getDeals = new SqlCommand(sql, con);
                SqlDataReader dr = getDeals.ExecuteReader();
                DataTable dtCom = new DataTable();

                dtCom.Load(dr);
                dr.Close();
                // Only detail rows with ControlID of at least 10000 are matched. That bound is
                // concatenated into the SQL text rather than passed as a parameter.
                sql = "UPDATE VehicleSaleDetails SET Amount = @Amount, ControlID = @ControlID, LedgerAccountID = @LedgerAccountID \r\n" +
                  "WHERE VehicleID = @VehicleID AND Amount >0 AND ControlID >=" + 10000;


                // getDeals is reused for the positive-amount update; this is possible because its
                // reader was closed above.
                getDeals.CommandText = sql;
                getDeals.Parameters.Add("@Amount", SqlDbType.Money);
                getDeals.Parameters.Add("@ControlID", SqlDbType.Int);
                getDeals.Parameters.Add("@VehicleID", SqlDbType.Int);
                getDeals.Parameters.Add("@LedgerAccountID", SqlDbType.Int);

                sql = "UPDATE VehicleSaleDetails SET Amount = @Amount, ControlID = @ControlID, LedgerAccountID = @LedgerAccountID \r\n" +
                  "WHERE VehicleID = @VehicleID AND Amount <0 AND ControlID >=" + 10000;

                // setCom has the same shape as the positive-side update and differs only in
                // matching Amount < 0.
                SqlCommand setCom = new SqlCommand(sql, con);
                setCom.Parameters.Add("@Amount", SqlDbType.Money);
                setCom.Parameters.Add("@ControlID", SqlDbType.Int);
                setCom.Parameters.Add("@VehicleID", SqlDbType.Int);
                setCom.Parameters.Add("@LedgerAccountID", SqlDbType.Int);
                for (int i = 0; i < dtCom.Rows.Count; i++)
                {
                    getDeals.Parameters["@Amount"].Value = Pelbeza.NullHandler.ToDecimal(dtCom.Rows[i]["SalesCommission"]);
                    getDeals.Parameters["@ControlID"].Value = Pelbeza.NullHandler.ToDecimal(dtCom.Rows[i]["SalesmanID"]);
                    getDeals.Parameters["@VehicleID"].Value = Pelbeza.NullHandler.ToInt32(dtCom.Rows[i]["DealID"]);
                    getDeals.Parameters["@LedgerAccountID"].Value = Pelbeza.LedgerAccountMapping.SalesCommission;
                    getDeals.ExecuteNonQuery();

                    setCom.Parameters["@Amount"].Value = Pelbeza.NullHandler.ToDecimal(dtCom.Rows[i]["SalesCommission"]) * -1;
                    setCom.Parameters["@ControlID"].Value = Pelbeza.NullHandler.ToDecimal(dtCom.Rows[i]["SalesmanID"]);
                    setCom.Parameters["@VehicleID"].Value = Pelbeza.NullHandler.ToInt32(dtCom.Rows[i]["DealID"]);
                    setCom.Parameters["@LedgerAccountID"].Value = Pelbeza.LedgerAccountMapping.CommissionsPayable ;
                    setCom.ExecuteNonQuery();
                }

                getDeals.Dispose();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                con.Close();
            }

        }
        public int GetCostDeductedFromFundingEntryID(int vehicleID,int vendorID)
        {
            // Finds journal entries that have a DueOnDelivery line whose ControlID is the vehicle,
            // then returns the first of them that also has an AccountsPayable line for the vendor.
            // Returns 0 when no entry matches or when an error occurs.
            int thisID = 0; //this is the return value
            int entryID = 0; //this relates to the EntryID on the JournalEntryHeader table.

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                //get connection
                con.Open();

                string sql = "SELECT EntryID FROM JournalEntryDetails WHERE LedgerAccountID = @LedgerAccountID AND ControlID = @ControlID";
                SqlCommand getEntryID = new SqlCommand(sql, con);
                getEntryID.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.DueOnDelivery);
                getEntryID.Parameters.AddWithValue("@ControlID", vehicleID);
                SqlDataReader dr = getEntryID.ExecuteReader();
                DataTable dtEntries = new DataTable();

                dtEntries.Load(dr);
                dr.Close();
                getEntryID.Dispose();

                sql = "SELECT EntryID FROM JournalEntryDetails \r\n" +
                "WHERE EntryID = @EntryID AND LedgerAccountID = @LedgerAccountID AND ControlID = @ControlID";

                // getLine returns the EntryID itself, so a non-zero scalar means the payable line
                // exists; an EntryID of 0 would read as not found.
                SqlCommand getLine = new SqlCommand(sql, con);
                getLine.Parameters.Add("@EntryID", SqlDbType.Int);
                getLine.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.AccountsPayable);
                getLine.Parameters.Add("@ControlID", SqlDbType.Int);

                // Entries are tested in the order loaded, and the loop stops at the first match.
                for (int i = 0; i < dtEntries.Rows.Count; i++)
                {
                    entryID = Pelbeza.NullHandler.ToInt32(dtEntries.Rows[i]["EntryID"]);
                    getLine.Parameters["@EntryID"].Value = entryID;
                    getLine.Parameters["@ControlID"].Value = vendorID;

                    if (Pelbeza.NullHandler.ToInt32(getLine.ExecuteScalar()) != 0)
                    {
                        thisID = entryID;
                        break;
                    }
                }
                getLine.Dispose();

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                con.Close();
            }

            return thisID;

        }
      
    }
}

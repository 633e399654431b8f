/*
 * Computes sales, cost and profit figures for sold vehicles, builds report tables from them, and
 * writes commission and payoff-date changes back to the database. GetVehicleSalesInfo is the hub.
 * It reads the deal, trade-ins, ledger costs and back-end product totals for one vehicle and
 * stores the results in instance fields of the partial class. GetSalesProfitRecap copies those
 * fields into one report row per delivered vehicle, so each GetVehicleSalesInfo call must finish
 * before its fields are read. GetBackendProfit totals a vehicle's ledger activity for a named
 * product across six transaction sources. Each method opens its own connection and catches every
 * exception, showing it in a message box instead of rethrowing, so callers get back whatever was
 * computed before a failure.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Pelbeza;

namespace DataAccess
{
    public partial class daDeal
    {
        #region Methods
        /// <summary>
        /// Loads the sales and profit figures for one vehicle into instance fields, using its
        /// VehicleID as the DealID. The steps must run in this order because later queries take
        /// earlier results as parameters: the trade IDs feed the trade ACV sum, and the ACV,
        /// discount and total cost feed the SQL that computes VehicleSales and VehicleProfit. Each
        /// field is set only when its step is reached, so an exception or a missing sale header
        /// leaves values from an earlier call in place.
        /// </summary>
        public void GetVehicleSalesInfo(int thisID, DateTime endDate, bool costsThroughToDateOnly)
        {
            int trade1ID = 0;
            int trade2ID = 0;
            // Stays 0 when no trade detail matches, and the later SQL also coalesces it to 0.
            decimal totalTradesACV = 0;                

            string sql = "SELECT Trade1VehicleID, Trade2VehicleID FROM Deals WHERE DealID = @DealID";
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            SqlCommand cmd;
            SqlDataReader reader;

            try
            {
                cnn.Open();
                cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@DealID", thisID);
                reader = cmd.ExecuteReader();

                // If no Deals row matches, both trade IDs stay 0; if several matched, the loop
                // keeps the last row's values.
                while (reader.Read())
                {
                    trade1ID = NullHandler.ToInt32(reader["Trade1VehicleID"]);
                    trade2ID = NullHandler.ToInt32(reader["Trade2VehicleID"]); 
                }
                reader.Close();

                // Sums vehicle-inventory detail amounts on this vehicle whose ControlID is one of
                // the two trade-in IDs, counting only delivered vehicles. The ControlID <> 0 test
                // keeps a missing trade, left at 0 above, from matching untagged details.
                sql = "SELECT SUM(VD.Amount) FROM VehicleSaleDetails VD\r\n                "
                    + "INNER JOIN Vehicles VE ON VD.VehicleID = VE.VehicleID\r\n                "
                    + "WHERE VD.VehicleID = @VehicleID\r\n                "
                    + "AND VE.DeliveredStatus = 1\r\n                "
                    + "AND VD.LedgerAccountID = @LedgerAccountID\r\n                "
                    + "AND VD.ControlID <>0\r\n                "
                    + "AND (VD.ControlID = @Trade1 OR VD.ControlID = @Trade2)";
                cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@VehicleID", thisID);
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                cmd.Parameters.AddWithValue("@Trade1", trade1ID);
                cmd.Parameters.AddWithValue("@Trade2", trade2ID);
                totalTradesACV = NullHandler.ToDecimal(cmd.ExecuteScalar());

                daLedger ledger = new daLedger();

                // With costsThroughToDateOnly set, costs are cut off at endDate so a report
                // reflects only what was booked by then; otherwise DateTime.MaxValue takes in
                // every cost posted.
                if (costsThroughToDateOnly)
                {
                    _inCost = ledger.GetInCost(thisID, endDate);
                    _totalCost = ledger.GetVehicleCost(thisID, endDate);
                }
                else
                {
                    _inCost = ledger.GetInCost(thisID, DateTime.MaxValue);
                    _totalCost = ledger.GetVehicleCost(thisID, DateTime.MaxValue);
                }
                // Added cost is how far the total exceeds the in cost; for example, an in cost of
                // 12000 and a total of 13500 give 1500.
                _addedCost = _totalCost - _inCost;

                decimal salesDiscount = 0;

                // ExecuteScalar returns only the first row's Amount, so if the vehicle has several
                // sales-discount details, only one of them is used.
                sql = "SELECT Amount FROM VehicleSaleDetails WHERE LedgerAccountID = @LedgerAccountID\r\n                        "
                    + "AND VehicleID = @VehicleID";

                cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.SalesDiscount);
                cmd.Parameters.AddWithValue("@VehicleID", thisID);
                salesDiscount = NullHandler.ToDecimal(cmd.ExecuteScalar());

                // VehicleSales is price minus rebate minus trade allowance plus trade ACV, and
                // VehicleProfit is that minus discount and total cost, with COALESCE turning
                // missing values into 0. For example, price 20000, rebate 1000, allowance 5000 and
                // ACV 4000 give sales of 18000; with a discount of 500 and a cost of 15000, profit
                // is 2500. DaysInInventory counts to today when there is no delivery date, and
                // company buyers show only their last name.
                sql = "SELECT VEH.DeliveredStatus, VEH.StockNumber, \r\n                        VEH.Year, VEH.Make, VEH.Model, \r\n                        VSH.DeliveryDate, \r\n                        DEA.SalesType,\r\n     "
                    + "                   DEA.FinanceType,\r\n                        DEA.SalesSource,\r\n                        EMP.LastName AS "
                    + "Salesman,\r\n                        DEA.SalesCommission,\r\n  "
                    + "                      CASE\r\n                            WHEN CUS.BuyerGender = 'Company' THEN CUS.BuyerLastName\r\n    "
                    + "                        ELSE CUS.BuyerLastName + ',' + CUS.BuyerFirstName + ' ' + LEFT(CUS.BuyerMiddleName,1)\r\n              "
                    + "          END AS BuyerName,\r\n                        BAN.BankName,\r\n                        DATEDIFF(Day,VEH.InDate,COALESCE(VSH.DeliveryDate,GETDATE())) AS DaysInInventory,\r\n                            COALESCE(DEA.SalesPrice,0) - COALESCE(DEA.Rebate,0) \r\n       "
                    + "                         - COALESCE(DEA.TradeAllowance,0) + COALESCE(@TotalTradesACV,0) AS VehicleSales,\r\n                  "
                    + "            COALESCE(DEA.SalesPrice,0) - COALESCE(DEA.Rebate,0) - COALESCE(DEA.TradeAllowance,0)\r\n                        "
                    + "        + COALESCE(@TotalTradesACV,0) - COALESCE(@SalesDiscount,0) - COALESCE(@TotalCost,0) AS VehicleProfit\r\n              "
                    + "          FROM VehicleSaleHeader VSH\r\n                        LEFT JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID\r\n     "
                    + "                   LEFT JOIN Deals DEA ON VSH.VehicleID = DEA.DealID\r\n                        LEFT JOIN Banks BAN ON "
                    + "DEA.BankID = BAN.BankID\r\n                        LEFT JOIN Customers CUS ON DEA.CustomerID = CUS.CustomerID\r\n             "
                    + "           LEFT JOIN Employees EMP ON DEA.SalesmanID = EMP.EmployeeID\r\n                        WHERE VSH.VehicleID = @VehicleID"; 
                        
                cmd = new SqlCommand(sql, cnn);

                cmd.Parameters.AddWithValue("@TotalTradesACV", totalTradesACV);
                cmd.Parameters.AddWithValue("@SalesDiscount", salesDiscount);
                cmd.Parameters.AddWithValue("@TotalCost", _totalCost);
                // Parameters are added by name, so their order here does not have to match the
                // order they appear in the SQL text.
                cmd.Parameters.AddWithValue("@VehicleID", thisID);
                reader = cmd.ExecuteReader();

                // Only the first row is read; when there is no header row, none of the fields
                // below change.
                if (reader.HasRows)
                {
                    reader.Read();

                    _deliveredStatus = NullHandler.ToInt32(reader["DeliveredStatus"]);
                    _stockNumber = reader["StockNumber"].ToString();
                    _deliveryDate = NullHandler.ToDateMin(reader["DeliveryDate"]);
                    _year = NullHandler.ToInt16(reader["Year"]);
                    _make = reader["Make"].ToString();
                    _model = reader["Model"].ToString();
                    _salesType = reader["SalesType"].ToString();
                    _financeType = NullHandler.ToByte(reader["FinanceType"]);
                    _salesSource = reader["SalesSource"].ToString();
                    _salesmanLastName = reader["Salesman"].ToString();
                    // SalesCommission lands in a double field, while UpdateCommissions writes the
                    // column from a decimal.
                    _salesCommission = NullHandler.ToDouble(reader["SalesCommission"]);
                    _buyerLastName = reader["BuyerName"].ToString();
                    _daysInInventory = NullHandler.ToInt32(reader["DaysInInventory"]);
                    _vehicleSales = NullHandler.ToDecimal(reader["VehicleSales"]);
                    _vehicleProfit = NullHandler.ToDecimal(reader["VehicleProfit"]);
                    _bankName = reader["BankName"].ToString();
                }

                reader.Close();

                // Each back-end call opens its own connection and sums the vehicle's ledger
                // activity over all dates, regardless of endDate and costsThroughToDateOnly.
                _extendedWarrantyProfit = GetBackendProfit(thisID, "Ext Warranty");
                _lifeDisabilityProfit = GetBackendProfit(thisID, "Life/Disability");
                _gapInsuranceProfit = GetBackendProfit(thisID, "Gap Insurance");
                _otherInsuranceProfit = GetBackendProfit(thisID, "Other Insurance");
                _dealerReserve = NullHandler.ToDouble(GetBackendProfit(thisID, "Dealer Reserve"));

                _fIProfit = _extendedWarrantyProfit + _lifeDisabilityProfit + _gapInsuranceProfit 
                    + _otherInsuranceProfit + NullHandler.ToDecimal(_dealerReserve);

                _totalProfit = _vehicleProfit + _fIProfit;

                _notaryProfit = GetBackendProfit(thisID, "Notary");
            }
            catch (Exception ex)
            {
                // The error is shown and not rethrown; the fields keep whatever was assigned
                // before the failure.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }
        }
        /// <summary>
        /// Builds a sorted view with one row per vehicle delivered between startDate and endDate,
        /// counting both ends of the range. Vehicle IDs are collected first. GetVehicleSalesInfo is
        /// then called for each ID, and its instance fields are copied into a new row, so each row
        /// holds the figures that call has just produced.
        /// </summary>
        public DataView GetSalesProfitRecap(DateTime startDate, DateTime endDate, bool costsThroughToDateOnly, bool displayAddedCosts)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("SalesDate", typeof(DateTime));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Year", typeof(int));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("SalesType", typeof(string));
            dt.Columns.Add("SalesSource", typeof(string));
            dt.Columns.Add("Salesman", typeof(string));
            dt.Columns.Add("BuyerName", typeof(string));
            dt.Columns.Add("DaysInInventory", typeof(int));
            dt.Columns.Add("VehicleSales", typeof(decimal));
            dt.Columns.Add("InCosts", typeof(decimal));
            dt.Columns.Add("AddedCosts", typeof(decimal));
            dt.Columns.Add("VehicleCosts", typeof(decimal));
            dt.Columns.Add("VehicleProfit", typeof(decimal));
            dt.Columns.Add("FIProfit", typeof(decimal));
            dt.Columns.Add("TotalProfit", typeof(decimal));

            daLedger ledger = new daLedger();
            DataRow newRow;

            ArrayList arrIDs = new ArrayList();
            string sql = "SELECT VEH.VehicleID \r\n                            "
                + "          FROM Vehicles VEH\r\n          "
                + "                            INNER JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID\r\n         "
                + "                             WHERE VEH.DeliveredStatus = 1\r\n       "
                + "                               AND VSH.DeliveryDate BETWEEN @StartDate AND @EndDate";
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            SqlCommand cmd;
            SqlDataReader reader;

            try
            {
                cnn.Open();
                cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                cmd.Parameters.AddWithValue("@Activity", 
                    ledger.GetActivityAmountByLedgerAccount(LedgerAccountMapping.ExtendedWarrantyCost, startDate, endDate, false));
       
                // CloseConnection makes reader.Close() close cnn as well. The IDs are buffered in
                // arrIDs before the loop because GetVehicleSalesInfo opens and closes its own
                // connection for each vehicle.
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                
                while (reader.Read())
                {
                    // IDs are stored as strings and converted back with NullHandler.ToInt32 inside
                    // the loop.
                    arrIDs.Add(reader["VehicleID"].ToString());
                }
                
                reader.Close();

                int thisID;

                for (int i = 0; i < arrIDs.Count; i++)
                {
                    thisID = NullHandler.ToInt32(arrIDs[i]);

                    // endDate also serves as the cost cutoff when costsThroughToDateOnly is set,
                    // so every row in one report uses the same cutoff.
                    GetVehicleSalesInfo(thisID, endDate, costsThroughToDateOnly);

                    newRow = dt.NewRow();

                    newRow["VehicleID"] = thisID;
                    newRow["SalesDate"] = _deliveryDate;
                    newRow["StockNumber"] = _stockNumber;
                    newRow["Year"] = _year;
                    newRow["Make"] = _make;
                    newRow["Model"] = _model;
                    // Only the first character of the sales type is kept.
                    newRow["SalesType"] = UtilityCode.Left(_salesType, 1);
                    newRow["SalesSource"] = _salesSource;
                    newRow["Salesman"] = _salesmanLastName;
                    newRow["DaysInInventory"] = _daysInInventory;
                    newRow["BuyerName"] = _buyerLastName;
                    newRow["VehicleSales"] = _vehicleSales;
                    newRow["VehicleProfit"] = _vehicleProfit;
                    newRow["InCosts"] = _inCost;
                    // AddedCosts is recomputed from the same two fields that produced _addedCost.
                    newRow["AddedCosts"] = _totalCost - _inCost;
                    // Sales minus profit leaves discount plus total cost; with the 18000 sales and
                    // 2500 profit from the profit query example, VehicleCosts is 15500.
                    newRow["VehicleCosts"] = _vehicleSales - _vehicleProfit;
                    newRow["FIProfit"] = _fIProfit;
                    newRow["TotalProfit"] = _totalProfit;

                    dt.Rows.Add(newRow);
                }
            }
            catch (Exception ex)
            {
                // On error the view is still returned and holds the rows added before the failure.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            DataView dv = dt.DefaultView;
            // The sort applies to the view only, and the underlying table keeps insertion order.
            dv.Sort = "SalesDate ASC, StockNumber ASC";
            
            return dv;
        }
        /// <summary>
        /// Lists financed deals delivered in the date range. It returns an ArrayList holding, in
        /// order, the DataTable, the row count as an int and the sum of AmountFinanced as a
        /// decimal, so callers must read and cast the entries by position. On error all three
        /// entries still come back, consistent with the rows read before the failure.
        /// </summary>
        public ArrayList GetInstallmentSaleContractsReceived(DateTime startDate, DateTime endDate)
        {
            ArrayList arr = new ArrayList();
            int count = 0;
            decimal total = 0;

            DataTable dt = new DataTable();
            dt.Columns.Add("DealID", typeof(int));
            dt.Columns.Add("DeliveryDate", typeof(DateTime));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Year", typeof(int));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("BuyerName", typeof(string));
            dt.Columns.Add("BankName", typeof(string));
            dt.Columns.Add("AmountFinanced", typeof(decimal));

            // FinanceType 0 is excluded, and FinanceType 2 shows 'House-Financed' in place of a
            // bank name; the left join to Banks lets deals without a bank through. The inner joins
            // drop deals that lack a vehicle, sale header or customer. Under SQL Server's default
            // CONCAT_NULL_YIELDS_NULL setting, a NULL name part makes BuyerName NULL, which
            // ToString turns into an empty string.
            string sql = "SELECT dea.DealID, vsh.DeliveryDate, veh.StockNumber, \r\n                            "
                + "veh.Year, veh.Make, veh.Model, \r\n                            cus.BuyerLastName + ', ' + cus.BuyerFirstName AS BuyerName, \r\n      "
                + "                      CASE \r\n                                WHEN dea.FinanceType = 2 THEN 'House-Financed'\r\n       "
                + "                         ELSE ban.BankName\r\n                            END AS BankName,\r\n                            dea.AmountFinanced\r\n              "
                + "              FROM Deals dea\r\n                            INNER JOIN Vehicles veh ON dea.DealID = veh.VehicleID\r\n    "
                + "                        INNER JOIN VehicleSaleHeader vsh ON dea.DealID = vsh.VehicleID\r\n                            INNER JOIN Cust"
                + "omers cus ON dea.CustomerID = cus.CustomerID\r\n                            LEFT JOIN Banks ban ON dea.BankID = ban.BankID\r\n           "
                + "                WHERE dea.FinanceType <> 0 AND veh.DeliveredStatus = 1\r\n          "
                + "                AND vsh.DeliveryDate BETWEEN @StartDate AND @EndDate";
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    DataRow row = dt.NewRow();
                    row["DealID"] = NullHandler.ToInt32(reader["DealID"]);
                    row["DeliveryDate"] = NullHandler.ToDateMin(reader["DeliveryDate"]); 
                    row["StockNumber"] = reader["StockNumber"].ToString();
                    row["Year"] = NullHandler.ToInt32(reader["Year"]);
                    row["Make"] = reader["Make"].ToString();
                    // Model is cut to at most 15 characters.
                    row["Model"] = UtilityCode.Left(reader["Model"].ToString(), 15);
                    row["BuyerName"] = reader["BuyerName"].ToString();
                    row["BankName"] = reader["BankName"].ToString();
                    row["AmountFinanced"] = NullHandler.ToDecimal(reader["AmountFinanced"]);
                    // Count and total are kept alongside the table so callers get them without
                    // summing the rows again.
                    count += 1;
                    total += NullHandler.ToDecimal(reader["AmountFinanced"]);

                    dt.Rows.Add(row);
                }

                reader.Close();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs even after an error, so the connection is closed before the partial results
                // are packed and returned.
                cnn.Close();
            }

            arr.Add(dt);
            arr.Add(count);
            arr.Add(total);

            return arr;
        }
        /// <summary>
        /// Returns a vehicle's profit for one back-end product. It sums every ledger amount on the
        /// product's premium and cost accounts across checks, bank debits, bills, deposits, journal
        /// entries and vehicle sale details, then negates the result. Amounts are matched by
        /// ControlID equal to vehicleID over the full range from UtilityCode.MinDate to
        /// DateTime.MaxValue.
        /// </summary>
        public decimal GetBackendProfit(int vehicleID, string profitType)
        {
            decimal profit = 0;
            int account1ID = 0;
            int account2ID = 0;

            // An unrecognized profitType leaves both account IDs at 0, so the query then matches
            // only ledger account 0.
            switch (profitType)
            {
                case "Ext Warranty":
                    account1ID = LedgerAccountMapping.ExtendedWarranty;
                    account2ID = LedgerAccountMapping.ExtendedWarrantyCost;
                    break;
                case "Life/Disability":
                    account1ID = LedgerAccountMapping.LifeDisabilityInsurancePremium;
                    account2ID = LedgerAccountMapping.LifeDisabilityInsuranceCost;
                    break;
                case "Gap Insurance":
                    account1ID = LedgerAccountMapping.GapInsurancePremium;
                    account2ID = LedgerAccountMapping.GapInsuranceCost;
                    break;
                case "Other Insurance":
                    account1ID = LedgerAccountMapping.OtherInsurancePremium;
                    account2ID = LedgerAccountMapping.OtherInsuranceCost;
                    break;
                case "Dealer Reserve":
                    account1ID = LedgerAccountMapping.DealerReserve;
                    // Single-account types pass -1 as the second ID, so the shared IN (@Account1,
                    // @Account2) query counts only Account1 unless some account has ID -1.
                    account2ID = -1;
                    break;
                case "Notary":
                    account1ID = LedgerAccountMapping.DealerFees;
                    account2ID = -1;
                    break;
            }

            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cnn.Open();
                
                // Each branch sums one source table. UNION ALL keeps equal subtotals from
                // collapsing into one, and the outer SUM skips branches that found nothing and so
                // return NULL. If no branch matches, the outer SUM is NULL too.
                string sql = "SELECT SUM(sumTotal) FROM\r\n"
                                + "                    (SELECT SUM(Amount) AS sumTotal FROM CheckDetails CD\r\n"
                                + "                    INNER JOIN CheckHeader CH ON CD.CheckID = CH.CheckID\r\n"
                                + "                    INNER JOIN ChartOfAccounts CA ON CD.LedgerAccountID = CA.LedgerAccountID\r\n"
                                + "                    WHERE CA.LedgerAccountID IN (@Account1, @Account2)\r\n"
                                + "                    AND CD.ControlID = @ControlID\r\n"
                                + "                    AND CH.CheckDate BETWEEN @StartDate AND @EndDate\r\n"
                                + "                    \r\n"
                                + "                    UNION ALL\r\n"
                                + "                    SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails BD\r\n"
                                + "                    INNER JOIN BankDebitHeader BH ON BD.BankDebitID = BH.BankDebitID\r\n"
                                + "                    INNER JOIN ChartOfAccounts CA ON BD.LedgerAccountID = CA.LedgerAccountID\r\n"
                                + "                    WHERE CA.LedgerAccountID IN (@Account1, @Account2)\r\n"
                                + "                    AND BD.ControlID = @ControlID\r\n"
                                + "                    AND BH.BankDebitDate BETWEEN @StartDate AND @EndDate\r\n\r\n"
                                + "                    UNION ALL\r\n"
                                + "                    SELECT SUM(Amount) AS sumTotal FROM BillDetails BL\r\n"
                                + "                    INNER JOIN BillHeader BE ON BL.BillID = BE.BillID\r\n"
                                + "                    INNER JOIN ChartOfAccounts CA ON BL.LedgerAccountID = CA.LedgerAccountID\r\n"
                                + "                    WHERE CA.LedgerAccountID IN (@Account1, @Account2)\r\n"
                                + "                    AND BL.ControlID = @ControlID\r\n"
                                + "                    AND BE.BillDate BETWEEN @StartDate AND @EndDate\r\n\r\n"
                                + "                    UNION ALL\r\n"
                                + "                    SELECT SUM(Amount) AS sumTotal FROM DepositDetails DD\r\n"
                                + "                    INNER JOIN DepositHeader DH ON DD.DepositID = DH.DepositID\r\n"
                                + "                    INNER JOIN ChartOfAccounts CA ON DD.LedgerAccountID = CA.LedgerAccountID\r\n"
                                + "                    WHERE CA.LedgerAccountID IN (@Account1, @Account2)\r\n"
                                + "                    AND DD.ControlID = @ControlID\r\n"
                                + "                    AND DH.DepositDate BETWEEN @StartDate AND @EndDate"
                                + "                    \r\n                    \r\n"
                                + "                    UNION ALL\r\n"
                                + "                    SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails JD\r\n"
                                + "                    INNER JOIN JournalEntryHeader JH ON JD.EntryID = JH.EntryID\r\n"
                                + "                    INNER JOIN ChartOfAccounts CA ON JD.LedgerAccountID = CA.LedgerAccountID\r\n"
                                + "                    WHERE CA.LedgerAccountID IN (@Account1, @Account2)\r\n"
                                + "                    AND JD.ControlID = @ControlID\r\n"
                                + "                    AND JH.EntryDate BETWEEN @StartDate AND @EndDate"
                                + "                    \r\n                    \r\n"
                                + "                    UNION ALL\r\n"
                                + "                    SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails VD\r\n"
                                + "                    INNER JOIN VehicleSaleHeader VH ON VD.VehicleID = VH.VehicleID\r\n"
                                + "                    INNER JOIN ChartOfAccounts CA ON VD.LedgerAccountID = CA.LedgerAccountID\r\n"
                                + "                    WHERE CA.LedgerAccountID IN (@Account1, @Account2)\r\n"
                                + "                    AND VD.ControlID = @ControlID\r\n"
                                + "                    AND VH.DeliveryDate BETWEEN @StartDate AND @EndDate) AS tmp";

                SqlCommand cmd = new SqlCommand(sql, cnn);
                cmd.Parameters.AddWithValue("@Account1", account1ID);
                cmd.Parameters.AddWithValue("@Account2", account2ID);
                cmd.Parameters.AddWithValue("@ControlID", vehicleID);
                cmd.Parameters.AddWithValue("@StartDate", UtilityCode.MinDate);
                cmd.Parameters.AddWithValue("@EndDate", DateTime.MaxValue);
                // The combined sum is negated; for example, premium details totaling -800 and cost
                // details totaling 300 sum to -500, giving a profit of 500. On error the message
                // is shown and profit stays 0.
                profit += NullHandler.ToDecimal(cmd.ExecuteScalar()) * -1;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            return profit;
        }
        /// <summary>
        /// Sets HouseLoanPayoffDate on the Deals row whose DealID equals loanID; if no row matches,
        /// nothing changes.
        /// </summary>
        public void UpdateHouseLoanPayoffDate(int loanID, DateTime payoffDate)
        {
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cnn.Open();
                string sql = "UPDATE Deals SET HouseLoanPayoffDate = @HouseLoanPayoffDate WHERE DealID = @DealID";
                SqlCommand cmdInstallmentSale = new SqlCommand(sql, cnn);
                cmdInstallmentSale.Parameters.AddWithValue("@DealID", loanID);
                cmdInstallmentSale.Parameters.AddWithValue("@HouseLoanPayoffDate", payoffDate);
                cmdInstallmentSale.ExecuteNonQuery();
                cmdInstallmentSale.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }
        }
        /// <summary>
        /// Writes each row's Commission in three passes with one reused command. Pass one sets the
        /// non-negative commission-expense detail, pass two the non-positive payable detail, and
        /// pass three the deal. There is no transaction, so a failure part-way leaves earlier
        /// passes written.
        /// </summary>
        public void UpdateCommissions(DataTable dt)
        {
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cnn.Open();

                // Each row must carry Commission and VehicleID columns. This pass matches the
                // row's detail on the SalesCommission account.
                string sql = "UPDATE VehicleSaleDetails SET Amount = @Commission WHERE VehicleID = @VehicleID AND LedgerAccountID = @LedgerAccountID AND Amount >=0";

                SqlCommand cmd = new SqlCommand(sql, cnn);
                // The values given here are replaced with each row's values before every execute.
                cmd.Parameters.AddWithValue("@Commission", SqlDbType.Decimal);
                cmd.Parameters.AddWithValue("@VehicleID", SqlDbType.Int);
                cmd.Parameters.AddWithValue("@LedgerAccountID", SqlDbType.Int);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    cmd.Parameters["@Commission"].Value = NullHandler.ToDecimal(dt.Rows[i]["Commission"]);
                    cmd.Parameters["@VehicleID"].Value = NullHandler.ToInt32(dt.Rows[i]["VehicleID"]);
                    cmd.Parameters["@LedgerAccountID"].Value = LedgerAccountMapping.SalesCommission;
                    cmd.ExecuteNonQuery();
                }

                cmd.Dispose();

                // Only the text changes; the three parameters stay bound, so the loop just resets
                // their values.
                cmd.CommandText = "UPDATE VehicleSaleDetails SET Amount = @Commission WHERE VehicleID = @VehicleID AND LedgerAccountID = @LedgerAccountID AND Amount <=0";

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The payable side holds the negated commission. For example, a commission of
                    // 250 stores 250 on the expense line and -250 on the payable line; the Amount
                    // <= 0 filter picks out that line, still 0 if saved before the commission.
                    cmd.Parameters["@Commission"].Value = NullHandler.ToDecimal(dt.Rows[i]["Commission"]) * -1;
                    cmd.Parameters["@VehicleID"].Value = NullHandler.ToInt32(dt.Rows[i]["VehicleID"]);
                    cmd.Parameters["@LedgerAccountID"].Value = LedgerAccountMapping.CommissionsPayable;
                    cmd.ExecuteNonQuery();
                }

                cmd.Dispose();

                // This statement does not reference the @LedgerAccountID still bound from the
                // second pass. The SalesCommission column it sets is the one GetVehicleSalesInfo
                // reads back.
                cmd.CommandText = "UPDATE Deals SET SalesCommission = @Commission WHERE DealID = @VehicleID";

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    cmd.Parameters["@Commission"].Value = NullHandler.ToDecimal(dt.Rows[i]["Commission"]);
                    cmd.Parameters["@VehicleID"].Value = NullHandler.ToInt32(dt.Rows[i]["VehicleID"]);
                    cmd.ExecuteNonQuery();
                }

                cmd.Dispose();
            }
            catch (Exception ex)
            {
                // The error is shown and not rethrown, so the caller cannot tell that the update
                // stopped early.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }
        }
        
        #endregion
    }
}

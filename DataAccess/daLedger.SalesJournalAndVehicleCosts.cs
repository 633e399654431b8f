/*
 * Builds the period figures for vehicle sales: a sales journal grouped by ledger account, and
 * several per-vehicle cost totals taken from the vehicle inventory account and related cost
 * tables. GetTotalVehicleCostOfSales finds the vehicles delivered in a date range and sums
 * GetVehicleCost for each one. The other cost methods run the same union of cost sources with
 * different date cut-offs, so their results can be compared or combined around a period boundary.
 * Every method opens its own connection and closes it in a finally block. Errors go to a message
 * box, and the method then returns whatever value it holds at that point.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// Returns one row per ledger account name with the total VehicleSaleDetails amount for
        /// vehicles delivered in the range. If the query fails, the caller gets an empty table
        /// after a message box, not an exception.
        /// </summary>
        public DataTable GetSalesJournal(DateTime startDate, DateTime endDate)
        {
            DataTable dt = new DataTable();

            // BETWEEN includes both ends, so a delivery dated exactly on startDate or endDate is
            // counted. Only vehicles whose DeliveredStatus is 1 are included. Grouping is by
            // account name alone, so two accounts that share a name are merged into one row.
            string cmd = @"SELECT ch.LedgerAccountName, SUM(vd.Amount) AS Amount
                            FROM VehicleSaleHeader vh
                            INNER JOIN VehicleSaleDetails vd ON vh.VehicleID = vd.VehicleID
                            INNER JOIN Vehicles ve ON ve.VehicleID = vh.VehicleID
                            INNER JOIN ChartOfAccounts ch ON ch.LedgerAccountID = vd.LedgerAccountID
                            WHERE vh.DeliveryDate BETWEEN @StartDate AND @EndDate 
                            AND ve.DeliveredStatus = 1
                            GROUP BY ch.LedgerAccountName";

            // A new connection is made on every call. The finally block closes it whether the
            // query succeeds or throws.
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                SqlCommand dcmd = new SqlCommand(cmd, conn);
                dcmd.Parameters.AddWithValue("StartDate", startDate);
                dcmd.Parameters.AddWithValue("@EndDate", endDate);

                SqlDataReader dr = dcmd.ExecuteReader();
                // Load reads the whole result set into the table before the reader is closed, so
                // the table can be used after the connection closes.
                dt.Load(dr);
                dr.Close();

            }
            catch (Exception x)
            {
                // The error is shown to the user and swallowed. The method then falls through and
                // returns the table, which may hold no rows.
                MessageBox.Show(x.Message);
            }
            finally
            {
                conn.Close();
            }

            return dt;
        }

        /// <summary>
        /// Sums the inventory cost, up to endDate, of every delivered vehicle whose sale header has
        /// a delivery date in the range. The result is rounded to cents. Each vehicle's cost comes
        /// from a separate GetVehicleCost call, so n vehicles mean n+1 queries.
        /// </summary>
        public decimal GetTotalVehicleCostOfSales(DateTime startDate, DateTime endDate)
        {
            decimal vehicleCost =0;

            // One row is returned for each matching sale header row. The loop below costs every
            // row separately, so a vehicle ID that appears twice here is added twice.
            string cmd = @"SELECT v.VehicleID FROM Vehicles v
                            INNER JOIN VehicleSaleHeader h ON h.VehicleID = v.VehicleID
                            WHERE v.DeliveredStatus = 1
                            AND h.DeliveryDate BETWEEN @StartDate AND @EndDate";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                SqlCommand dcmd = new SqlCommand(cmd, conn);
                dcmd.Parameters.AddWithValue("StartDate", startDate);
                dcmd.Parameters.AddWithValue("@EndDate", endDate);

                SqlDataReader dr = dcmd.ExecuteReader();
                DataTable dt = new DataTable();
                // All IDs are buffered in a table before the loop starts. The outer connection
                // stays open during the loop, while each GetVehicleCost call opens its own
                // connection.
                dt.Load(dr);
                dr.Close();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int vehicleID = NullHandler.ToInt32(dt.Rows[i]["VehicleID"]);
                    // endDate is passed, not startDate, so each vehicle's cost covers everything
                    // recorded up to the end of the period, including costs from before startDate.
                    // For example, a vehicle bought last year for 9000 and sold in this range adds
                    // its full 9000 plus any later costs up to endDate.
                    vehicleCost += GetVehicleCost(vehicleID, endDate);
                }

            }
            catch (Exception x)
            {
                // If a lookup throws during the loop, the costs added so far are kept, and that
                // partial sum is rounded and returned. GetVehicleCost handles its own errors and
                // adds 0 in that case, so the loop continues past such a vehicle.
                MessageBox.Show(x.Message);
            }
            finally
            {
                conn.Close();
            }

            // Rounding happens once on the total, not per vehicle. AwayFromZero turns 12345.675
            // into 12345.68 and -12.345 into -12.35.
            return Math.Round(vehicleCost, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Returns a vehicle's accumulated cost as of endDate (inclusive). It adds the vehicle
        /// inventory account entries for this vehicle across bills, floorplans, checks, bank
        /// debits, deposits, journal entries and positive sale lines. It also adds the vehicle's
        /// internal repair orders, slush fund entries, pack and we-owe amounts. Returns 0 after a
        /// message box if the query fails.
        /// </summary>
        public decimal GetVehicleCost(int vehicleID, DateTime endDate)
        {
            decimal cost = 0;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                String cmd1;
                conn.Open();

                // Each branch produces one subtotal, and the outer SUM adds them together. UNION
                // ALL matters here: a plain UNION would merge branches with equal subtotals, so
                // 500 in bills and 500 in checks would count once instead of 1000. A branch with
                // no matching rows yields NULL, which SUM skips. Deposits are negated, so a 200
                // deposit lowers the cost by 200. Repair orders count only when WeOwe is NULL or
                // 0. Pack counts once if the vehicle's InDate is on or before endDate.
                cmd1 = @"SELECT SUM(sumTotal) FROM
                                  (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                AND BillDetails.ControlID = @ControlID
                AND BillHeader.BillDate <= @EndDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM FloorplanDetails
                INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                AND FloorplanDetails.ControlID = @ControlID
                AND FloorplanHeader.BillDate <= @EndDate

                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND CheckDetails.ControlID = @ControlID
                AND CheckHeader.CheckDate <= @EndDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND BankDebitDetails.ControlID = @ControlID
                AND BankDebitHeader.BankDebitDate <= @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND DepositDetails.ControlID = @ControlID
                AND DepositHeader.DepositDate <= @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                AND JournalEntryDetails.ControlID = @ControlID
                AND JournalEntryHeader.EntryDate <= @EndDate

                UNION ALL                            
                SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID
                INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                AND Vehicles.DeliveredStatus = 1
                AND VehicleSaleDetails.ControlID = @ControlID
                AND VehicleSaleDetails.Amount >0
                AND VehicleSaleHeader.DeliveryDate <= @EndDate

                UNION ALL
                SELECT SUM(LaborAmount + PartsAmount) AS sumTotal FROM InternalROs
                WHERE InternalROs.VehicleID = @ControlID
                AND ISNULL(WeOwe,0) =0
                AND InternalROs.RoDate <= @EndDate
            
                UNION ALL
                SELECT SUM(SlushAmount) AS sumTotal FROM SlushFund
                WHERE SlushFund.VehicleID = @ControlID
                AND SlushFund.SlushDate <= @EndDate

                UNION ALL
                SELECT Pack AS sumTotal FROM Vehicles
                WHERE VehicleID = @ControlID
                AND InDate <=@EndDate

                UNION ALL
                SELECT SUM(WeOweAmount) AS sumTotal FROM WeOwes
                WHERE WeOwes.VehicleID = @ControlID
                AND WeOweDate <= @EndDate) AS tmp";

                SqlCommand cmdForTransaction = new SqlCommand(cmd1, conn);
                // This ID applies only to the detail-table branches (bills through sale lines).
                // The repair order, slush fund, pack and we-owe branches are filtered by vehicle
                // ID alone.
                cmdForTransaction.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                // The same vehicle ID is matched against ControlID in the ledger detail tables and
                // against VehicleID in the vehicle-keyed tables.
                cmdForTransaction.Parameters.AddWithValue("@ControlID", vehicleID);
                cmdForTransaction.Parameters.AddWithValue("@EndDate", endDate);

                // ExecuteScalar returns the single outer SUM. If every branch came back NULL, that
                // value is a database null, and NullHandler.ToDecimal decides what it becomes.
                cost = NullHandler.ToDecimal(cmdForTransaction.ExecuteScalar());

            }
            catch (Exception x)
            {
                // The error is swallowed after the message box, and cost keeps its initial 0.
                MessageBox.Show(x.Message);
            }
            finally
            {
                conn.Close();
            }

            return cost;
        }

        /// <summary>
        /// Mirror of GetVehicleCost using a strict "after endDate" cut-off on every branch. For the
        /// same vehicle and date, each dated record falls into exactly one of the two methods. For
        /// example, bills of 8000 dated up to endDate and 600 dated after it give 8000 from
        /// GetVehicleCost and 600 from this method.
        /// </summary>
        public decimal GetCostsAfterEndDateForVehiclesSoldBetweenDates(int vehicleID, DateTime endDate)
        {
            decimal costs = 0;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                string cmd1;
                conn.Open();

                // Same sources, sign rules and filters as GetVehicleCost, but every date test is >
                // @EndDate. A record dated exactly on endDate is therefore excluded here. Pack
                // counts only when the vehicle's InDate falls after endDate.
                cmd1 = @"SELECT SUM(sumTotal) FROM
                                  (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                AND BillDetails.ControlID = @ControlID
                AND BillHeader.BillDate > @EndDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM FloorplanDetails
                INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                AND FloorplanDetails.ControlID = @ControlID
                AND FloorplanHeader.BillDate > @EndDate

                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND CheckDetails.ControlID = @ControlID
                AND CheckHeader.CheckDate > @EndDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND BankDebitDetails.ControlID = @ControlID
                AND BankDebitHeader.BankDebitDate > @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND DepositDetails.ControlID = @ControlID
                AND DepositHeader.DepositDate > @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                AND JournalEntryDetails.ControlID = @ControlID
                AND JournalEntryHeader.EntryDate > @EndDate

                UNION ALL                            
                SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID
                INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                AND Vehicles.DeliveredStatus =1
                AND VehicleSaleDetails.ControlID = @ControlID
                AND VehicleSaleDetails.Amount >0
                AND VehicleSaleHeader.DeliveryDate > @EndDate

                UNION ALL
                SELECT SUM(LaborAmount + PartsAmount) AS sumTotal FROM InternalROs
                WHERE InternalROs.VehicleID = @ControlID
                AND ISNULL(InternalROs.WeOwe, 0) =0
                AND InternalROs.RoDate > @EndDate
            
                UNION ALL
                SELECT SUM(SlushAmount) AS sumTotal FROM SlushFund
                WHERE SlushFund.VehicleID = @ControlID
                AND SlushFund.SlushDate > @EndDate

                UNION ALL
                SELECT SUM(WeOweAmount) AS sumTotal FROM WeOwes
                WHERE WeOwes.VehicleID = @ControlID
                AND WeOwes.WeOweDate > @EndDate

                UNION ALL
                SELECT Pack AS sumTotal FROM Vehicles
                WHERE VehicleID = @ControlID
                AND InDate > @EndDate) AS tmp";

                SqlCommand cmdForTransaction = new SqlCommand(cmd1, conn);
                // The ledger account again restricts only the detail-table branches. The
                // vehicle-keyed branches match on VehicleID alone.
                cmdForTransaction.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                cmdForTransaction.Parameters.AddWithValue("@ControlID", vehicleID);
                cmdForTransaction.Parameters.AddWithValue("@EndDate", endDate);

                // With no matching rows in any branch, the scalar is a database null, and its
                // conversion is left to NullHandler.ToDecimal.
                costs = NullHandler.ToDecimal(cmdForTransaction.ExecuteScalar());

            }
            catch (Exception x)
            {
                // On failure the user sees the message, and the method returns 0.
                MessageBox.Show(x.Message);
            }
            finally
            {
                conn.Close();
            }

            return costs;
        }

        /// <summary>
        /// Returns a vehicle's costs dated after endDate, with one of two queries chosen by
        /// soldBeforeStartDate. The two queries differ only in how the we-owe branch treats a
        /// record dated exactly on endDate. The rest of each result follows the same rules as
        /// GetCostsAfterEndDateForVehiclesSoldBetweenDates.
        /// </summary>
        public decimal GetCostsForSoldVehicles(int vehicleID, DateTime startDate, DateTime endDate, bool soldBeforeStartDate)
        {
            decimal costs = 0;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                string query;

                conn.Open();

                // This branch uses WeOweDate >= @EndDate for we-owes, so a we-owe dated exactly on
                // endDate is included. Every other branch stays strictly after endDate. For
                // example, a 150 we-owe dated on endDate adds 150 here but nothing in the else
                // branch.
                if (soldBeforeStartDate)
                {
                    query = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                    INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                    WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                    AND BillDetails.ControlID = @ControlID
                    AND BillHeader.BillDate > @EndDate
                
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM FloorplanDetails
                    INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                    WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                    AND FloorplanDetails.ControlID = @ControlID
                    AND FloorplanHeader.BillDate > @EndDate

                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                    AND CheckDetails.ControlID = @ControlID
                    AND CheckHeader.CheckDate > @EndDate
                
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                    AND BankDebitDetails.ControlID = @ControlID
                    AND BankDebitHeader.BankDebitDate > @EndDate
            
                    UNION ALL
                    SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                    AND DepositDetails.ControlID = @ControlID
                    AND DepositHeader.DepositDate > @EndDate
            
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                    AND JournalEntryDetails.ControlID = @ControlID
                    AND JournalEntryHeader.EntryDate > @EndDate

                    UNION ALL                            
                    SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                    INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID
                    INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                    WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                    AND Vehicles.DeliveredStatus = 1
                    AND VehicleSaleDetails.ControlID = @ControlID
                    AND VehicleSaleDetails.Amount >0
                    AND VehicleSaleHeader.DeliveryDate > @EndDate

                    UNION ALL
                    SELECT SUM(LaborAmount + PartsAmount) AS sumTotal FROM InternalROs
                    WHERE InternalROs.VehicleID = @ControlID
                    AND ISNULL(InternalROs.WeOwe,0) =0
                    AND InternalROs.RoDate > @EndDate
            
                    UNION ALL
                    SELECT SUM(SlushAmount) AS sumTotal FROM SlushFund
                    WHERE SlushFund.VehicleID = @ControlID
                    AND SlushFund.SlushDate > @EndDate

                    
                    UNION ALL
                    SELECT SUM(WeOweAmount) AS sumTotal FROM WeOwes
                    WHERE WeOwes.VehicleID = @ControlID
                    AND WeOwes.WeOweDate >= @EndDate                    

                    UNION ALL
                    SELECT Pack AS sumTotal FROM Vehicles
                    WHERE VehicleID = @ControlID
                    AND InDate> @EndDate) AS tmp";
                }
                else
                {
                    // Every branch is strictly after endDate. This gives the same sum as
                    // GetCostsAfterEndDateForVehiclesSoldBetweenDates for the same vehicle and
                    // date; the branch order differs, but that does not change the total.
                    query = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                    INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                    WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                    AND BillDetails.ControlID = @ControlID
                    AND BillHeader.BillDate > @EndDate
                
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM FloorplanDetails
                    INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                    WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                    AND FloorplanDetails.ControlID = @ControlID
                    AND FloorplanHeader.BillDate > @EndDate

                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                    AND CheckDetails.ControlID = @ControlID
                    AND CheckHeader.CheckDate > @EndDate
                
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                    AND BankDebitDetails.ControlID = @ControlID
                    AND BankDebitHeader.BankDebitDate > @EndDate
            
                    UNION ALL
                    SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                    AND DepositDetails.ControlID = @ControlID
                    AND DepositHeader.DepositDate > @EndDate
            
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                    AND JournalEntryDetails.ControlID = @ControlID
                    AND JournalEntryHeader.EntryDate > @EndDate

                    UNION ALL                            
                    SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                    INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID
                    INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                    WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                    AND Vehicles.DeliveredStatus = 1
                    AND VehicleSaleDetails.ControlID = @ControlID
                    AND VehicleSaleDetails.Amount >0
                    AND VehicleSaleHeader.DeliveryDate > @EndDate

                    UNION ALL
                    SELECT SUM(LaborAmount + PartsAmount) AS sumTotal FROM InternalROs
                    WHERE InternalROs.VehicleID = @ControlID
                    AND ISNULL(InternalROs.WeOwe, 0) =0
                    AND InternalROs.RoDate > @EndDate
            
                    UNION ALL
                    SELECT SUM(WeOweAmount) AS sumTotal FROM WeOwes
                    WHERE WeOwes.VehicleID = @ControlID
                    AND WeOwes.WeOweDate > @EndDate                    
                    
                    UNION ALL
                    SELECT SUM(SlushAmount) AS sumTotal FROM SlushFund
                    WHERE SlushFund.VehicleID = @ControlID
                    AND SlushFund.SlushDate > @EndDate

                    UNION ALL
                    SELECT Pack AS sumTotal FROM Vehicles
                    WHERE VehicleID = @ControlID
                    AND InDate > @EndDate) AS tmp";
                }

                SqlCommand cmdForTransaction = new SqlCommand(query, conn);
                // The ledger account filter applies only to the detail-table branches, as in the
                // other cost queries.
                cmdForTransaction.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                cmdForTransaction.Parameters.AddWithValue("@ControlID", vehicleID);
                cmdForTransaction.Parameters.AddWithValue("@StartDate", startDate);
                cmdForTransaction.Parameters.AddWithValue("@EndDate", endDate);

                // The single outer SUM is read. If every branch was NULL, the database null is
                // converted by NullHandler.ToDecimal.
                costs = NullHandler.ToDecimal(cmdForTransaction.ExecuteScalar());

            }
            catch (Exception x)
            {
                // The error is shown and swallowed, and costs stays 0.
                MessageBox.Show(x.Message);
            }
            finally
            {
                conn.Close();
            }

            return costs;
        }

        public decimal GetCostsOnOrAfterStartDateForVehiclesSoldBeforeStartDate(int vehicleID, DateTime startDate)
        {
            decimal costs = 0;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                String query;
                conn.Open();

                // Every branch uses >= @StartDate, so a record dated exactly on startDate is
                // counted. Pack counts only if the vehicle's InDate is on or after startDate.
                // Deposits are still negated. Repair orders still need WeOwe to be NULL or 0.
                query = @"SELECT SUM(sumTotal) FROM
                                  (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                AND BillDetails.ControlID = @ControlID
                AND BillHeader.BillDate >= @StartDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM FloorplanDetails
                INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                AND FloorplanDetails.ControlID = @ControlID
                AND FloorplanHeader.BillDate >= @StartDate

                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND CheckDetails.ControlID = @ControlID
                AND CheckHeader.CheckDate >= @StartDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND BankDebitDetails.ControlID = @ControlID
                AND BankDebitHeader.BankDebitDate >= @StartDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND DepositDetails.ControlID = @ControlID
                AND DepositHeader.DepositDate >= @StartDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                AND JournalEntryDetails.ControlID = @ControlID
                AND JournalEntryHeader.EntryDate >= @StartDate

                UNION ALL                            
                SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID
                INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                AND Vehicles.DeliveredStatus =1
                AND VehicleSaleDetails.ControlID = @ControlID
                AND VehicleSaleDetails.Amount >0
                AND VehicleSaleHeader.DeliveryDate >= @StartDate

                UNION ALL
                SELECT SUM(LaborAmount + PartsAmount) AS sumTotal FROM InternalROs
                WHERE InternalROs.VehicleID = @ControlID
                AND ISNULL(InternalROs.WeOwe, 0) =0
                AND InternalROs.RoDate >= @StartDate
            
                UNION ALL
                SELECT SUM(WeOweAmount) AS sumTotal FROM WeOwes
                WHERE WeOwes.VehicleID = @ControlID
                AND WeOwes.WeOweDate >= @StartDate                    

                UNION ALL
                SELECT SUM(SlushAmount) AS sumTotal FROM SlushFund
                WHERE SlushFund.VehicleID = @ControlID
                AND SlushFund.SlushDate >= @StartDate

                UNION ALL
                SELECT Pack AS sumTotal FROM Vehicles
                WHERE VehicleID = @ControlID
                AND InDate >= @StartDate) AS tmp";

                SqlCommand cmdForTransaction = new SqlCommand(query, conn);
                // The ledger account filter applies to the detail-table branches only. The
                // vehicle-keyed branches use the ID bound to @ControlID.
                cmdForTransaction.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                cmdForTransaction.Parameters.AddWithValue("@ControlID", vehicleID);
                cmdForTransaction.Parameters.AddWithValue("@StartDate", startDate);

                // The outer SUM returns a database null when no branch matched any rows.
                // NullHandler.ToDecimal handles that value.
                costs = NullHandler.ToDecimal(cmdForTransaction.ExecuteScalar());
            }
            catch (Exception x)
            {
                // On failure the message is shown, and 0 is returned instead of an exception.
                MessageBox.Show(x.Message);
            }
            finally
            {
                conn.Close();
            }

            return costs;
        }
    }
}

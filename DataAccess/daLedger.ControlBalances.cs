/*
 * Computes running ledger balances for a single control (a vehicle, vendor or other control ID) by
 * summing detail lines from the bill, floorplan, check, bank debit, deposit, journal entry and
 * vehicle sale tables inside a date window. GetControlBalance runs on a connection the caller has
 * already opened and passes its total through ReverseSign. GetAPBalance and GetFloorplanDetails
 * each open and close their own connection and report failures in a message box instead of
 * throwing. Each query unions one SUM per source table and adds them in an outer SUM, with a
 * source's sign flipped by multiplying by -1 where it should count against the balance.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// Returns the balance of one ledger account for one control from the day after the
        /// account's scheduled close date through endDate. The connection must already be open, and
        /// this method neither catches exceptions nor closes it. The caller owns the connection.
        /// </summary>
        private decimal GetControlBalance(SqlConnection conn, Int32 ledgerAccountID, Int32 controlID, DateTime endDate)
        {
            decimal controlBalance = 0;
            string strSQL = String.Empty;
            SqlCommand cmd;
            Int32 dealID = 0;
            // BETWEEN is inclusive at both ends, so adding one day keeps postings dated on the
            // close date out of the window. For example, a scheduled close date of March 31 makes
            // the window start on April 1.
            DateTime controlDate = GetScheduledAccountCloseDate(ledgerAccountID).AddDays(1);
          
            // For the payoff account, the vehicle sale lines are keyed by the deal, not by the
            // control ID. So the deal is looked up first and its ID is used only in the last
            // branch of the union.
            if (ledgerAccountID == Pelbeza.LedgerAccountMapping.Payoff)
            {
                // Finds a delivered deal whose first trade vehicle is the control and whose
                // delivery date falls in the window.
                strSQL = @"SELECT DealID FROM Deals d
                       INNER JOIN VehicleSaleHeader h ON d.DealID = h.VehicleID 
                       INNER JOIN Vehicles v ON d.DealID = v.VehicleID
                       WHERE v.DeliveredStatus =1
                       AND h.DeliveryDate BETWEEN @StartDate AND @EndDate
                       AND d.Trade1VehicleID = @ControlID";
                cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@ControlID", controlID);
                cmd.Parameters.AddWithValue("@StartDate", controlDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                // ExecuteScalar returns only the first column of the first row, so if several
                // deals match, only one of them is used.
                dealID = Pelbeza.NullHandler.ToInt32(cmd.ExecuteScalar());
                // Each branch yields one SUM row, or NULL when no line matches. The outer SUM
                // skips NULLs and returns NULL only when every branch is empty. Deposits are
                // negated here, and every other source counts positive.
                strSQL = @"SELECT SUM(sumTotal) FROM
                (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                AND BillDetails.ControlID = @ControlID
                AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM FloorplanDetails
                INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                AND FloorplanDetails.ControlID = @ControlID
                AND FloorplanHeader.BillDate BETWEEN @StartDate AND @EndDate

                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND CheckDetails.ControlID = @ControlID
                AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND BankDebitDetails.ControlID = @ControlID
                AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
        
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND DepositDetails.ControlID = @ControlID
                AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
        
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                AND JournalEntryDetails.ControlID = @ControlID
                AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                
                UNION ALL                            
                SELECT SUM(vsd.Amount) AS sumTotal 
                FROM VehicleSaleDetails vsd
                INNER JOIN VehicleSaleHeader vsh ON vsd.VehicleID = vsh.VehicleID
                WHERE vsd.LedgerAccountID =@LedgerAccountID
                AND vsd.VehicleID = @DealID
                AND vsh.DeliveryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                // The command, its connection and its ControlID, StartDate and EndDate parameters
                // are reused. Only the two parameters that are new to this query are added.
                cmd.CommandText = strSQL;
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                cmd.Parameters.AddWithValue("@DealID", dealID);
                // The total is converted through NullHandler, so the NULL that the outer SUM gives
                // when nothing matched is never used directly as a decimal.
                controlBalance = Pelbeza.NullHandler.ToDecimal(cmd.ExecuteScalar());

                cmd.Dispose();
            }
            else
            {
                // Same union as the payoff branch, except that vehicle sale lines are matched on
                // the control itself as the vehicle ID. They count only when that vehicle is
                // marked delivered.
                strSQL = @"SELECT SUM(sumTotal) FROM
                (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                AND BillDetails.ControlID = @ControlID
                AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM FloorplanDetails
                INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                AND FloorplanDetails.ControlID = @ControlID
                AND FloorplanHeader.BillDate BETWEEN @StartDate AND @EndDate

                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND CheckDetails.ControlID = @ControlID
                AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND BankDebitDetails.ControlID = @ControlID
                AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
        
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND DepositDetails.ControlID = @ControlID
                AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
        
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                AND JournalEntryDetails.ControlID = @ControlID
                AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                
                UNION ALL                            
                SELECT SUM(vsd.Amount) AS sumTotal 
                FROM VehicleSaleDetails vsd
                INNER JOIN VehicleSaleHeader vsh ON vsd.VehicleID = vsh.VehicleID
                INNER JOIN Vehicles veh ON vsh.VehicleID = veh.VehicleID
                WHERE veh.DeliveredStatus = 1
                AND vsd.LedgerAccountID =@LedgerAccountID
                AND vsd.VehicleID = @ControlID
                AND vsh.DeliveryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                // A fresh command is built here because, on this path, no command existed before.
                cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                cmd.Parameters.AddWithValue("@ControlID", controlID);
                cmd.Parameters.AddWithValue("@StartDate", controlDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                controlBalance = Pelbeza.NullHandler.ToDecimal(cmd.ExecuteScalar());
                cmd.Dispose();
            }

            //Reverse sign if needed.
            daLedger da = new daLedger();
            // The sign correction is applied after both branches, so the payoff and non-payoff
            // totals get the same treatment for this ledger account. The caller's connection is
            // passed along, so it must still be open at this point.
            controlBalance = da.ReverseSign(conn, controlBalance, ledgerAccountID);
            return controlBalance;
        }

        /// <summary>
        /// Returns the accounts payable balance for one vendor control from the day after the
        /// payable account's scheduled close date through endDate. Signs are built into the query,
        /// and ReverseSign is not applied.
        /// </summary>
        public decimal GetAPBalance(Int32 controlID, DateTime endDate)
        {
            // Stays 0 if opening the connection or running the query throws, so a failure is shown
            // to the user but returns 0 like an empty balance.
            decimal controlBalance = 0;
            DateTime controlDate = GetScheduledAccountCloseDate(Pelbeza.LedgerAccountMapping.AccountsPayable).AddDays(1);
            // Uses its own connection, which is closed in the finally block whether or not the
            // query succeeds.
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                // Bills and deposits add to the balance, while checks, bank debits, journal
                // entries and vehicle sale lines are multiplied by -1. Bill lines are selected by
                // the vendor on the bill header, not by the line's ControlID.
                string strSQL = @"SELECT SUM(sumTotal) FROM
                (SELECT SUM(Amount) *-1 AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND CheckDetails.ControlID = @ControlID
                AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                WHERE 'LedgerAccountID' = 'LedgerAccountID'
                AND BillHeader.VendorID = @ControlID
                AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND BankDebitDetails.ControlID = @ControlID
                AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND DepositDetails.ControlID = @ControlID
                AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM JournalEntryDetails
                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                AND JournalEntryDetails.ControlID = @ControlID
                AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                
                UNION ALL 
                SELECT SUM(Amount) *-1 AS sumTotal FROM VehicleSaleDetails
                INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID
                WHERE VehicleSaleDetails.LedgerAccountID = @LedgerAccountID
                AND VehicleSaleDetails.ControlID = @ControlID
                AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                SqlCommand cmd = new SqlCommand(strSQL, conn);
                // The ledger account is fixed to accounts payable, so every branch that filters on
                // LedgerAccountID reads only payable lines.
                cmd.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.AccountsPayable);
                cmd.Parameters.AddWithValue("@ControlID", controlID);
                cmd.Parameters.AddWithValue("@StartDate", controlDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                controlBalance = Pelbeza.NullHandler.ToDecimal(cmd.ExecuteScalar());
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                // Errors are reported in a message box, so callers never see an exception from
                // this method.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return controlBalance;
        }

        /// <summary>
        /// Returns the floorplan total and the earliest activity date for one control, covering
        /// every posting up to endDate with no lower date bound. On success the list holds the
        /// decimal total at index 0 and the date at index 1. If an exception occurs before the
        /// read, the list is returned empty, so callers should check Count.
        /// </summary>
        public ArrayList GetFloorplanDetails(Int32 controlID, DateTime endDate)
        {
            ArrayList returnArray = new ArrayList();
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                // Each branch groups by posting date so that its date can flow out. The outer
                // query then adds all the groups and takes MIN of the dates as the first date of
                // any activity. Floorplan and deposit lines add to the total, and checks, bills,
                // bank debits and journal entries subtract from it. Floorplan lines are matched
                // only on the control, not on the ledger account.
                string strSQL = @"SELECT SUM(sumTotal) AS FloorplanTotal, MIN(thisDate) AS FloorplanDate
                FROM
                (SELECT SUM(FD.Amount) AS sumTotal, FH.BillDate AS thisDate
                FROM FloorplanDetails FD
                INNER JOIN FloorplanHeader FH ON FD.BillID = FH.BillID
                WHERE 'LedgerAccountID' = 'LedgerAccountID'
                AND FD.ControlID = @ControlID
                AND FH.BillDate <= @EndDate
                GROUP BY FH.BillDate
                
                UNION ALL
                SELECT SUM(DD.Amount) AS sumTotal, DH.DepositDate AS thisDate
                FROM DepositDetails DD
                INNER JOIN DepositHeader DH ON DD.DepositID = DH.DepositID
                WHERE DD.LedgerAccountID = @LedgerAccountID
                AND DD.ControlID = @ControlID
                AND DH.DepositDate <= @EndDate
                GROUP BY DH.DepositDate
                               
                UNION ALL                
                SELECT SUM(CD.Amount) *-1 AS sumTotal, CH.CheckDate AS thisDate
                FROM CheckDetails CD
                INNER JOIN CheckHeader CH ON CD.CheckID = CH.CheckID
                WHERE CD.LedgerAccountID = @LedgerAccountID
                AND CD.ControlID = @ControlID
                AND CH.CheckDate <= @EndDate
                GROUP BY CH.CheckDate
                
                UNION ALL
                SELECT SUM(BD.Amount) *-1 AS sumTotal, BH.BillDate AS thisDate
                FROM BillDetails BD
                INNER JOIN BillHeader BH ON BD.BillID = BH.BillID
                WHERE BD.LedgerAccountID = @LedgerAccountID
                AND BD.ControlID = @ControlID
                AND BH.BillDate <= @EndDate
                GROUP BY BH.BillDate
                
                UNION ALL
                SELECT SUM(BDD.Amount) *-1 AS sumTotal, BDH.BankDebitDate AS thisDate
                FROM BankDebitDetails BDD
                INNER JOIN BankDebitHeader BDH ON BDD.BankDebitID = BDH.BankDebitID
                WHERE BDD.LedgerAccountID = @LedgerAccountID 
                AND BDD.ControlID = @ControlID
                AND BDH.BankDebitDate <= @EndDate
                GROUP BY BDH.BankDebitDate
            
                UNION ALL
                SELECT SUM(JD.Amount) *-1 AS sumTotal, JH.EntryDate AS thisDate
                FROM JournalEntryDetails JD
                INNER JOIN JournalEntryHeader JH ON JD.EntryID = JH.EntryID
                WHERE JD.LedgerAccountID = @LedgerAccountID
                AND JD.ControlID = @ControlID
                AND JH.EntryDate <= @EndDate
                GROUP BY JH.EntryDate) AS tmp";
                SqlCommand cmd = new SqlCommand(strSQL, conn);
                // Only the floorplan ledger account is filtered on. No StartDate parameter is
                // needed because the query has only an upper date bound.
                cmd.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.Floorplan);
                cmd.Parameters.AddWithValue("@ControlID", controlID);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                SqlDataReader dr = cmd.ExecuteReader();

                // An aggregate with no GROUP BY returns exactly one row, even when no line
                // matches, so this loop adds exactly two items when the query succeeds.
                while (dr.Read())
                {
                    returnArray.Add(Pelbeza.NullHandler.ToDecimal(dr["FloorplanTotal"]));
                    // A NULL date, which happens when there is no activity at all, is converted
                    // through NullHandler.ToDateMin and not stored as DBNull.
                    returnArray.Add(Pelbeza.NullHandler.ToDateMin(dr["FloorplanDate"]));
                }
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                // Like GetAPBalance, errors are shown to the user and not thrown, and the list
                // keeps whatever was added before the failure.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Closing the connection here also ends the open data reader, which is never
                // closed separately.
                conn.Close();
            }

            return returnArray;
        }
    }
}

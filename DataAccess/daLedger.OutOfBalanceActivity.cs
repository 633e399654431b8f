/*
 * Computes one signed activity total for a ledger account over an inclusive date range, taken from
 * a single source table. A nested switch picks the account's sum type first and then the table
 * name, and together they choose a parameterized SQL aggregate. That query fixes which rows count
 * and whether their sum is negated, and any pair not listed keeps a query that yields zero. The
 * chosen query then runs once on a new connection, with the account ID and both dates bound. If
 * anything fails, the error text is shown in a message box and zero is returned, so a failed
 * lookup looks the same to the caller as an empty total.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// The sum type sets the sign convention and, for some tables, which column is matched
        /// against the ID. The table name picks the source table. Both are matched by exact,
        /// case-sensitive string comparison, so a value such as "bank" falls through to the default
        /// branch, and a table name with no case leaves the fallback query in place. startDate and
        /// endDate are both inclusive because every dated query uses BETWEEN.
        /// </summary>
        private decimal GetActivityAmountByLedgerAccountInOrderToFindOutOfBalance(string thisTableName, int thisLedgerAccountID, string thisLedgerAccountSumType, DateTime startDate, DateTime endDate)
        {
            // Stays 0 unless the scalar result is read and converted without error, because that
            // assignment is the last statement inside the try.
            decimal returnAmount = 0;
            // Fallback for any table name that has no case under the chosen sum type, including a
            // null name. None of the inner switches has a default, so this query runs and the
            // method returns 0 rather than raising an error.
            string querySQL = @"SELECT 0 AS sumTotal";

            // A null sum type matches none of the labels and lands in the default branch, the same
            // as any unrecognised type.
            switch (thisLedgerAccountSumType)
            {
                // Under this type, bill, check, bank debit and journal entry lines add as they
                // are, while deposit lines and slush rows are negated. For example, a check line
                // of 275 gives +275 and deposit lines of 200 and 75 give -275, so the two totals
                // cancel if added.
                case "Slush":
                    switch (thisTableName)
                    {
                        case "BillDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BillDetails
                              INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                              WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                              AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "CheckDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                              INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                              WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                              AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "BankDebitDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                              INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                              WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                              AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate";
                            break;
                        // Negated: two deposit lines of 200 and 75 in range for the account give
                        // SUM 275, which is returned as -275.
                        case "DepositDetails":
                            querySQL = @"SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                              INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                              WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                              AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "JournalEntryDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                              INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                              WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                              AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate";
                            break;
                        // This query has no account filter, so it totals every slush row in the
                        // range, negated. Rows of 100 and 50 give -150. The ID parameter is still
                        // bound but not referenced.
                        case "SlushFund":
                            querySQL = @"SELECT SUM(SlushAmount)*-1 AS sumTotal FROM SlushFund
                              WHERE SlushFund.SlushDate BETWEEN @StartDate AND @EndDate";
                            break;
                    }
                    break;
                // The sign convention here is the reverse of the other types: check and bank debit
                // lines are negated, and deposit lines are positive. Checks, debits and deposits
                // match the ID against the header's BankID rather than the detail's
                // LedgerAccountID. Every line on a document drawn on that bank is therefore
                // counted, whichever accounts the lines post to.
                case "Bank":
                    switch (thisTableName)
                    {
                        case "CheckDetails":
                            // A check from the given bank with lines of 60 and 40 contributes SUM
                            // 100, which is returned as -100.
                            querySQL = @"SELECT SUM(Amount)*-1 AS sumTotal FROM CheckDetails
                                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                                WHERE CheckHeader.BankID = @LedgerAccountID
                                AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "BankDebitDetails":
                            querySQL = @"SELECT SUM(Amount)*-1 AS sumTotal FROM BankDebitDetails
                                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                                WHERE BankDebitHeader.BankID = @LedgerAccountID
                                AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "DepositDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM DepositDetails
                                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                                WHERE DepositHeader.BankID = @LedgerAccountID
                                AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate";
                            break;
                        // Unlike the three bank-document queries above, journal entries are still
                        // matched on the detail line's LedgerAccountID, and they keep their stored
                        // sign.
                        case "JournalEntryDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                                AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate";
                            break;
                    }
                    break;
                // Every call with this sum type passes through here, whatever the table name,
                // including names with no case below.
                case "Vehicle Inventory":
                    // Runs with the same date range before the table switch and before this method
                    // opens its own connection. Whatever it changes is done before the query here
                    // executes.
                    FillTempVehicleCostOfSales(startDate, endDate);
                    switch (thisTableName)
                    {
                        case "BillDetails":
                            querySQL = @"SELECT SUM(Amount)AS sumTotal FROM BillDetails
                            INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                            WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                            AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate";
                            break;
                        // Floorplan lines join their header on BillID and are dated by the
                        // header's BillDate, the same way bills are handled above.
                        case "FloorplanDetails":
                            querySQL = @"SELECT SUM(Amount)AS sumTotal FROM FloorplanDetails
                            INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                            WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                            AND FloorplanHeader.BillDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "CheckDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                            INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "BankDebitDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                            INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                            AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "DepositDetails":
                            querySQL = @"SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                            INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "JournalEntryDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                            INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                            WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                            AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "VehicleSaleDetails":
                            // Delivered vehicles only (DeliveredStatus = 1), dated by the sale
                            // header's DeliveryDate. Detail lines whose ControlID equals the
                            // vehicle's own ID are left out. The derived table holds a single row,
                            // so the outer SUM returns the same value as the inner one.
                            querySQL = @"SELECT SUM(sumTotal) FROM
                            (SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                            INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID 
                            INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                            WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID 
                            AND VehicleSaleDetails.ControlID != Vehicles.VehicleID 
                            AND Vehicles.DeliveredStatus = 1
                            AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                            break;
                        case "SlushFund":
                            // Here the slush total is positive, the opposite of its sign under the
                            // "Slush" type. It again ignores the account ID and covers every slush
                            // row in the range.
                            querySQL = @"SELECT SUM(SlushAmount) AS sumTotal FROM SlushFund
                            WHERE SlushFund.SlushDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "InternalROs":
                            // ISNULL makes a NULL WeOwe count as 0, so only rows where WeOwe is
                            // NULL or 0 are included. Each row adds labor plus parts. A row with
                            // Labor 80 and Parts 20 adds 100. A row with a NULL in either column
                            // makes its sum NULL, and SUM then skips that row entirely.
                            querySQL = @"SELECT SUM(LaborAmount + PartsAmount) AS sumTotal 
                            FROM InternalROs
                            WHERE ISNULL(WeOwe, 0) =0
                            AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "WeOwes":
                            // This query does not filter by account, so it totals every WeOwes row
                            // dated in the range, with a positive sign.
                            querySQL = @"SELECT SUM(WeOweAmount) AS sumTotal FROM WeOwes
                            WHERE WeOwes.WeOweDate BETWEEN @StartDate AND @EndDate";
                            break;
                    }
                    break;
                // Bills are negated under this type. Checks, bank debits, vehicle sale lines and
                // journal entries stay positive, and deposits are negated as elsewhere.
                case "Accounts Payable":
                    switch (thisTableName)
                    {
                        case "BillDetails":
                            // This query filters only on the header's BillDate, with no account
                            // condition. It totals every bill line in the range and returns the
                            // sum negated; lines of 300 and 200 give -500.
                            querySQL = @"SELECT SUM(Amount)*-1 AS sumTotal FROM BillDetails
                            INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                            WHERE BillHeader.BillDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "CheckDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                            INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "BankDebitDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                            INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                            AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "DepositDetails":
                            querySQL = @"SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                            INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "VehicleSaleDetails":
                            // The join order differs from the default branch, but the filters are
                            // the same: delivered vehicles, matching detail account, and delivery
                            // date in range. There is no ControlID exclusion here.
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                            INNER JOIN Vehicles ON VehicleSaleDetails.VehicleID = Vehicles.VehicleID
                            INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID 
                            WHERE Vehicles.DeliveredStatus = 1                     
                            AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                            AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "JournalEntryDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                                AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate";
                            break;
                    }
                    break;
                // Mirrors the accounts payable pattern: floorplan lines are negated, filtered only
                // by the header's BillDate, and the other document types keep their usual signs.
                case "Floorplan":
                    switch (thisTableName)
                    {
                        case "FloorplanDetails":
                            // No account condition is applied, so all floorplan lines in the range
                            // count. For example, lines totalling 12,000 return -12,000.
                            querySQL = @"SELECT SUM(Amount)*-1 AS sumTotal FROM FloorplanDetails
                            INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                            WHERE FloorplanHeader.BillDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "CheckDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                            INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "BankDebitDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                            INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                            AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "DepositDetails":
                            querySQL = @"SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                            INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "VehicleSaleDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                            INNER JOIN Vehicles ON VehicleSaleDetails.VehicleID = Vehicles.VehicleID
                            INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID 
                            WHERE Vehicles.DeliveredStatus = 1                     
                            AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                            AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "JournalEntryDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                                AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate";
                            break;
                    }
                    break;
                // Bills, checks, bank debits and journal entries are positive and deposits are
                // negated. Internal repair orders contribute only their labor amount, negated.
                case "Internal Labor Sales":
                    switch (thisTableName)
                    {
                        case "BillDetails":
                            querySQL = @"SELECT SUM(Amount)AS sumTotal FROM BillDetails
                            INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                            WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                            AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "CheckDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                            INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "BankDebitDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                            INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                            AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "DepositDetails":
                            querySQL = @"SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                            INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "JournalEntryDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                            INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                            WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                            AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "InternalROs":
                            // Unlike the vehicle inventory query, there is no WeOwe filter and no
                            // account filter. Every internal repair order dated in the range
                            // counts, so labor amounts of 120 and 30 return -150.
                            querySQL = @"SELECT SUM(LaborAmount) *-1 AS sumTotal FROM InternalROs
                            WHERE RODate BETWEEN @StartDate AND @EndDate";
                            break;
                    }
                    break;
                // Same shape as the labor branch above, except that internal repair orders
                // contribute their parts amount instead of labor.
                case "Internal Parts Sales":
                    switch (thisTableName)
                    {
                        case "BillDetails":
                            querySQL = @"SELECT SUM(Amount)AS sumTotal FROM BillDetails
                            INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                            WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                            AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "CheckDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                            INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "BankDebitDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                            INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                            AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "DepositDetails":
                            querySQL = @"SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                            INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "JournalEntryDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                            INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                            WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                            AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "InternalROs":
                            // Parts amounts of 40 and 10 in range return -50. Rows with NULL
                            // PartsAmount are skipped by SUM, and there is no account or WeOwe
                            // condition.
                            querySQL = @"SELECT SUM(PartsAmount) *-1 AS sumTotal FROM InternalROs
                            WHERE RODate BETWEEN @StartDate AND @EndDate";
                            break;
                    }
                    break;
                // Covers every sum type not named above. This is the only branch that reads
                // paycheck lines, and deposits are its only negated source.
                default:
                    switch (thisTableName)
                    {
                        case "BillDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BillDetails
                            INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                            WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                            AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate";

                            break;
                        case "CheckDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                            INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate";

                            break;
                        case "BankDebitDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                            INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                            AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "DepositDetails":
                            querySQL = @"SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                            INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "JournalEntryDetails":
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                            INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                            WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                            AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "VehicleSaleDetails":
                            // Same rows as the delivered-vehicle queries in the accounts payable
                            // and floorplan branches, written with table aliases: delivered
                            // vehicles only, matching detail account, and delivery date in range.
                            querySQL = @"SELECT SUM(VSD.Amount) AS sumTotal FROM VehicleSaleDetails VSD
                            INNER JOIN VehicleSaleHeader VSH ON VSD.VehicleID = VSH.VehicleID 
                            INNER JOIN Vehicles VEH ON VSD.VehicleID = VEH.VehicleID
                            WHERE VEH.DeliveredStatus = 1
                            AND VSD.LedgerAccountID =@LedgerAccountID
                            AND VSH.DeliveryDate BETWEEN @StartDate AND @EndDate";
                            break;
                        case "PaycheckDetails":
                            // Paycheck lines are matched on the detail's LedgerAccountID and dated
                            // by the header's PayDate. They are summed with a positive sign.
                            querySQL = @"SELECT SUM(Amount) AS sumTotal FROM PaycheckDetails
                            INNER JOIN PaycheckHeader ON PaycheckDetails.PaycheckID = PaycheckHeader.PaycheckID
                            WHERE PaycheckDetails.LedgerAccountID = @LedgerAccountID
                            AND PaycheckHeader.PayDate BETWEEN @StartDate AND @EndDate";
                            break;
                    }
                    break;
            }

            // A new connection is opened for each call, using the string returned by
            // UtilityCode.GetConnectionString. The using block disposes it even if the catch block
            // itself throws.
            using (var thisConnection = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    // Opening inside the try means connection failures are also caught and
                    // reported in a message box rather than passed to the caller.
                    thisConnection.Open();
                    var thisCommand = new SqlCommand(querySQL, thisConnection);
                    // All three parameters are bound for every query, even those that never
                    // reference @LedgerAccountID, such as the slush, WeOwes, internal repair order
                    // and fallback queries. SQL Server accepts extra parameters that a statement
                    // does not use.
                    thisCommand.Parameters.AddWithValue("@LedgerAccountID", thisLedgerAccountID);
                    // The dates are bound as DateTime values. With BETWEEN, a row dated exactly at
                    // startDate or endDate is included.
                    thisCommand.Parameters.AddWithValue("@StartDate", startDate);
                    thisCommand.Parameters.AddWithValue("@EndDate", endDate);
                    // ExecuteScalar returns the first column of the first row. For an aggregate
                    // with no matching rows, SQL returns NULL, and that value is passed to
                    // NullHandler.ToDecimal for conversion. The fallback query returns a literal
                    // 0.
                    returnAmount = NullHandler.ToDecimal(thisCommand.ExecuteScalar());
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); }
                finally { thisConnection.Close(); }
            }

            // After a caught exception this is still the initial 0, because the assignment inside
            // the try never completed.
            return returnAmount;
        }
    }
}

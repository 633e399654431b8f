/*
 * Computes the net amount posted to one ledger account between two dates. It reads the account's
 * sum type from ChartOfAccounts and then runs one summing query chosen for that type. Each query
 * is a UNION of per-source subtotals, each made negative with -1 where that source counts against
 * the account, and an outer SUM adds them. Two account IDs skip the query: one yields zero and one
 * calls GetPostDatedCostsEnding. The result can be flipped through ReverseSign, and errors are
 * shown in a message box instead of being thrown.
 */
using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// Returns the signed activity total for ledgerAccountID with startDate and endDate both
        /// included, because every query filters with BETWEEN. One connection serves the sum-type
        /// lookup, the activity query and ReverseSign, and the finally block closes it once the try
        /// has been entered. Exceptions inside are shown to the user and swallowed, so the caller
        /// gets a value built from the initial 0 instead of an exception and cannot tell a failed
        /// read from an account with no activity.
        /// </summary>
        public decimal GetActivityAmountByLedgerAccount(int ledgerAccountID, DateTime startDate, DateTime endDate, bool reverseSigns)
        {
            // Stays 0 when the activity query fails or when the account is the house-loan interest
            // account; later steps only overwrite or transform it.
            decimal retVal = 0;
            // Built outside the try, so an exception while constructing the connection goes to the
            // caller instead of the message box.
            SqlConnection myConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {


                // Opened once and kept open through the lookup, the activity query and
                // ReverseSign, which receives this same connection.
                myConnection.Open();
                // The sum type read here, not the account ID, picks the activity query in the
                // switch below.
                string mySQL = @"SELECT LedgerAccountSumType 
                        FROM ChartOfAccounts 
                        WHERE LedgerAccountID = @LedgerAccountID";
                // The same command object is reused for the activity query: its text is replaced
                // later, but its parameter collection keeps @LedgerAccountID, which every activity
                // query relies on.
                SqlCommand myCommand = new SqlCommand(mySQL, myConnection);
                // Added once here; the date parameters are appended only after the activity query
                // is chosen.
                myCommand.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                // ExecuteScalar yields the first column of the first row, or null when the ID has
                // no ChartOfAccounts row; the result passes through NullHandler.MyToString before
                // the switch compares it.
                string ledgerAccountSumType = NullHandler.MyToString(myCommand.ExecuteScalar());
                // Case labels are compared as exact, case-sensitive strings, so a sum type that
                // differs in spelling, case or spacing falls to the default query. Every query has
                // the shape SELECT SUM(sumTotal) FROM (...) AS tmp. Each inner branch returns one
                // row with a label and a subtotal, and the outer SUM adds the subtotals. A branch
                // with no matching rows gives NULL, which the outer SUM skips, and if every branch
                // is NULL the whole query returns NULL.
                switch (ledgerAccountSumType)
                {
                    // Example: bill lines of 1,000 across all accounts in the window give Bills1 =
                    // -1,000, and a 400 check line coded to this account gives Checks = +400, so
                    // the total is -600 before any sign reversal.
                    case "Accounts Payable":
                        // Bills1 puts the date test in the JOIN's ON clause and has no
                        // LedgerAccountID filter, so it negates every bill detail in the window
                        // whatever account the line is coded to. Bills2 then adds bill lines coded
                        // to this account itself. The VehicleSales branch counts only lines whose
                        // vehicle has DeliveredStatus = 1, dated by the header's DeliveryDate.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'Bills1' AS transDescription, SUM(Amount) *-1 AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON (BillDetails.BillID = BillHeader.BillID
                            AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate)
                
                        UNION ALL
                        SELECT 'Bills2' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT 'VehicleSales' AS transDescription, SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                        INNER JOIN Vehicles ON VehicleSaleDetails.VehicleID = Vehicles.VehicleID
                        INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID 
                        WHERE Vehicles.DeliveredStatus = 1                     
                        AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Floorplan follows the Accounts Payable pattern, with floorplan bills as the
                    // source that is not filtered by account.
                    case "Floorplan":
                        // Floor1 has no LedgerAccountID filter: it negates every floorplan detail
                        // dated in the window. The Vehicle Inventory case adds floorplan details
                        // with the opposite sign, but only those coded to its own account.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'Floor1' AS transDescription, SUM(Amount) *-1 AS sumTotal FROM FloorplanDetails
                        INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                        WHERE FloorplanHeader.BillDate BETWEEN @StartDate AND @EndDate
                                         
                        UNION ALL
                        SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                                      
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT 'VehicleSales' AS transDescription, SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                        INNER JOIN Vehicles ON VehicleSaleDetails.VehicleID = Vehicles.VehicleID
                        INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID 
                        WHERE Vehicles.DeliveredStatus = 1                     
                        AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Maintenance Agreement combines all WeOwes in the window, negated, with the
                    // standard sources coded here and the labor and parts of internal repair
                    // orders flagged WeOwe.
                    case "Maintenance Agreement":
                        // Mnt RO adds labor plus parts only where WeOwe = 1. ISNULL makes a NULL
                        // flag count as 0, so those orders are left out here and are the ones the
                        // Vehicle Inventory case's Internals branch takes. If either column is
                        // NULL on every matching row, the addition of the two sums gives NULL and
                        // this branch adds nothing. Mnt Agr negates the same WeOwes rows that
                        // Vehicle Inventory adds positively.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'Mnt Agr' AS transDescription, SUM(WeOweAmount) *-1 AS sumTotal FROM WeOwes
                        WHERE WeOweDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 'Mnt RO' AS transDescription, (SUM(LaborAmount) + SUM(PartsAmount)) AS sumTotal FROM InternalROs
                        WHERE ISNULL(WeOwe,0) = 1
                        AND RODate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Bank compares @LedgerAccountID with BankID on the header tables. Check and
                    // bank-debit totals on headers with that BankID are negated, and deposit
                    // totals on such headers are positive. Detail lines coded to the bank account
                    // itself take the opposite sign of their header branch.
                    case "Bank":
                        // Example: a 250 check with this BankID gives Checks1 = -250, a 900
                        // deposit with this BankID gives Deposits1 = +900, and a 40 journal line
                        // on the account gives +40, for a total of 690. Unlike the default query,
                        // there are no bill, vehicle-sale or paycheck branches.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                    (SELECT 'Checks1' AS transDescription, SUM(Amount) *-1 AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckHeader.BankID = @LedgerAccountID
                    AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                    UNION ALL
                    SELECT 'Checks2' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                    AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                    UNION ALL
                    SELECT 'BankDebits1' AS transDescription, SUM(Amount) *-1 AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitHeader.BankID = @LedgerAccountID
                    AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                    UNION ALL
                    SELECT 'BankDebits2' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                    AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                
                    UNION ALL
                    SELECT 'Deposits1' AS transDescription, SUM(Amount) AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositHeader.BankID = @LedgerAccountID
                    AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                    UNION ALL
                    SELECT 'Deposits2' AS transDescription, SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                    AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                    
                    UNION ALL
                    SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                    AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // House Loan adds the standard sources and delivered vehicle-sale lines coded
                    // to this account. It then subtracts every loan payment in the window and adds
                    // every late charge; neither of those two is filtered by account.
                    case "House Loan":
                        // Example: a 5,000 sale line coded here, payments of 1,200 and a late
                        // charge of 30 give 5,000 - 1,200 + 30 = 3,830. Late charges of any sign
                        // are summed here, while the House Loan Late Charges case negates only
                        // those with Amount > 0.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate 
                            
                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'VehicleSales' AS transDescription, SUM(VSD.Amount) AS sumTotal FROM VehicleSaleDetails VSD
                        INNER JOIN VehicleSaleHeader VSH ON VSD.VehicleID = VSH.VehicleID 
                        INNER JOIN Vehicles VEH ON VSD.VehicleID = VEH.VehicleID
                        WHERE VEH.DeliveredStatus = 1
                        AND VSD.LedgerAccountID =@LedgerAccountID
                        AND VSH.DeliveryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'HouseLoanPayments1' AS transDescription, SUM(PaymentAmount) *-1 AS sumTotal FROM HouseLoanPayments
                        WHERE PaymentDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT 'Late Charge' AS transDescription, SUM(Amount) AS sumTotal FROM HouseLoanLateCharges
                        WHERE ChargeDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // House Loan Exchange mirrors the payment branch of House Loan: the same
                    // HouseLoanPayments rows are added here and subtracted there, alongside
                    // deposits and journal entries coded to this account.
                    case "House Loan Exchange":
                        // There are no bill, check or bank-debit branches, so activity coded to
                        // this account through those documents is not counted.
                        mySQL = @"SELECT SUM(sumTotal) FROM 
                    (SELECT 'HouseLoanPayments2' AS transDescription, SUM(PaymentAmount) AS sumTotal 
                    FROM HouseLoanPayments
                    WHERE PaymentDate BETWEEN @StartDate AND @EndDate
                    
                    UNION ALL
                    SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                    AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                    UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // House Loan Late Charges negates positive late charges, whatever their
                    // account, and adds the standard sources coded to this account.
                    case "House Loan Late Charges":
                        // The Amount > 0 filter leaves out zero and negative charge rows; for
                        // charges of 25, 15 and -10 in the window, Late Charge contributes -40.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'Late Charge' AS transDescription, SUM(lc.Amount)*-1 AS sumTotal FROM HouseLoanLateCharges lc
                        WHERE lc.Amount >0
                        AND lc.ChargeDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                                      
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate                        

                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Internal Labor Sales takes the standard sources coded here and subtracts the
                    // labor on every internal repair order dated in the window, whatever its WeOwe
                    // flag.
                    case "Internal Labor Sales":
                        // Example: journal entries of 100 coded here and internal orders with
                        // labor of 300 and 150 give 100 - 450 = -350.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                                      
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 'Internals' AS transDescription, SUM(LaborAmount) *-1 AS sumTotal FROM InternalROs
                        WHERE RODate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Internal Parts Sales has the same shape as Internal Labor Sales but negates
                    // PartsAmount. No WeOwe filter applies, so orders also counted in Maintenance
                    // Agreement's Mnt RO branch are included.
                    case "Internal Parts Sales":
                        // Example: a 60 deposit line coded here and internal orders with parts of
                        // 200 and 90 give -60 - 290 = -350.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                                      
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate        
                        UNION ALL 
                        SELECT 'Internals' AS transDescription, SUM(PartsAmount) *-1 AS sumTotal FROM InternalROs
                        WHERE RODate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Pack Income subtracts the pack of every vehicle whose InDate falls in the
                    // window, the same amounts the Vehicle Inventory case adds with a positive
                    // sign.
                    case "Pack Income":
                        // Pack <> 0 only skips rows that would add nothing, and NULL packs fail
                        // the test too. Example: packs of 300 and 200 give Pack = -500.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'Pack' AS transDescription, SUM(Pack)*-1 AS sumTotal FROM Vehicles
                        WHERE Pack <>0 AND
                        Vehicles.InDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                                      
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate                        

                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Slush subtracts every SlushFund amount in the window, whatever its account,
                    // from the standard sources coded here; Vehicle Inventory adds the same
                    // SlushFund rows back positively.
                    case "Slush":
                        // Example: journal entries of 80 coded here and slush amounts of 500 in
                        // the window give 80 - 500 = -420.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                    
                         UNION ALL
                        SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                                      
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 'Slush' AS transDescription, SUM(SlushAmount) *-1 AS sumTotal FROM SlushFund
                        WHERE SlushFund.SlushDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // FillTempVehicleCostOfSales is called with the same dates before the query
                    // reads TempVehicleCostOfSales, so the query sees that table as the call
                    // leaves it.
                    case "Vehicle Costs":
                        // Runs outside myCommand, before the query text is even set. If it throws,
                        // the outer catch shows the message and no query runs.
                        FillTempVehicleCostOfSales(startDate, endDate);
                        // The query filters TempVehicleCostOfSales by DeliveryDate again, so only
                        // rows inside the window count. Cost rows are added positively here, the
                        // opposite sign to the Vehicle Inventory case.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'transCostOfSales' AS transDescription, SUM(Amount) AS sumTotal FROM TempVehicleCostOfSales
                        WHERE DeliveryDate BETWEEN @StartDate AND @EndDate 
                    
                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Vehicle Inventory adds, with a positive sign, the sources that other cases
                    // negate regardless of account: WeOwes, SlushFund, Pack and internal orders
                    // not flagged WeOwe. It also adds floorplan and standard sources coded here,
                    // and subtracts the cost-of-sales rows that Vehicle Costs adds.
                    case "Vehicle Inventory":
                        // Same precondition as Vehicle Costs: the temp table is filled for this
                        // range before the query runs.
                        FillTempVehicleCostOfSales(startDate, endDate);
                        // VehicleSales keeps only lines with Amount > 0. Internals adds
                        // LaborAmount + PartsAmount row by row, so a row with either value NULL
                        // adds nothing. The last branch is joined with UNION, not UNION ALL, which
                        // removes duplicate rows across the whole result. Because each branch
                        // carries a different transDescription label no two rows are equal, so
                        // every subtotal still reaches the outer SUM.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'Floor' AS transDescription, SUM(Amount) AS sumTotal FROM FloorplanDetails
                        INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                        WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                        AND FloorplanHeader.BillDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Mnt Agr' AS transDescription, SUM(WeOweAmount) AS sumTotal FROM WeOwes
                        WHERE WeOweDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                    
                        UNION ALL
                        SELECT 'VehicleSales' AS transDescription, 
                        SUM(vsd.Amount) AS sumTotal FROM VehicleSaleDetails vsd
                        INNER JOIN VehicleSaleHeader vsh ON vsd.VehicleID = vsh.VehicleID 
                        INNER JOIN Vehicles veh ON vsh.VehicleID = veh.VehicleID
                        WHERE vsd.LedgerAccountID =@LedgerAccountID 
                        AND veh.DeliveredStatus = 1
                        AND vsd.Amount >0
                        AND vsh.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 'Slush' AS transDescription, SUM(SlushAmount) AS sumTotal FROM SlushFund
                        WHERE SlushFund.SlushDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 'Internals' AS transDescription, SUM(LaborAmount + PartsAmount) AS sumTotal 
                        FROM InternalROs
                        WHERE ISNULL(InternalROs.WeOwe,0) =0
                        AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT 'Pack' AS transDescription, SUM(Pack) AS sumTotal FROM Vehicles
                        WHERE InDate BETWEEN @StartDate AND @EndDate                    

                        UNION 
                        SELECT 'TempCostOfSales' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM TempVehicleCostOfSales
                        WHERE DeliveryDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                    // Sets no query; mySQL keeps the sum-type lookup text, and the value depends
                    // on the ID checks after the switch.
                    case "House Loan Interest":
                        break;
                    // Sets no query either; the ID check below sends the mapped post-dated costs
                    // account to GetPostDatedCostsEnding.
                    case "Post-Dated Costs":
                        break;
                    // Any other sum type, including an empty or unmatched one, uses the standard
                    // sources plus delivered vehicle sales and paychecks coded to this account;
                    // the Paychecks branch appears in no other case.
                    default:
                        // Example: bills of 200, checks of 50 and deposits of 300 coded here in
                        // the window give 200 + 50 - 300 = -50, since only the Deposits branch is
                        // negated in the standard set.
                        mySQL = @"SELECT SUM(sumTotal) FROM
                        (SELECT 'Bills' AS transDescription, SUM(Amount) AS sumTotal FROM BillDetails
                        INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'Checks' AS transDescription, SUM(Amount) AS sumTotal FROM CheckDetails
                        INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 'BankDebits' AS transDescription, SUM(Amount) AS sumTotal FROM BankDebitDetails
                        INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'Deposits' AS transDescription, SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                        INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'JournalEntries' AS transDescription, SUM(Amount) AS sumTotal FROM JournalEntryDetails
                        INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT 'VehicleSales' AS transDescription, SUM(VSD.Amount) AS sumTotal FROM VehicleSaleDetails VSD
                        INNER JOIN VehicleSaleHeader VSH ON VSD.VehicleID = VSH.VehicleID 
                        INNER JOIN Vehicles VEH ON VSD.VehicleID = VEH.VehicleID
                        WHERE VEH.DeliveredStatus = 1
                        AND VSD.LedgerAccountID =@LedgerAccountID
                        AND VSH.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 'Paychecks' AS transDescription, SUM(Amount) AS sumTotal FROM PaycheckDetails
                        INNER JOIN PaycheckHeader ON PaycheckDetails.PaycheckID = PaycheckHeader.PaycheckID
                        WHERE PaycheckDetails.LedgerAccountID = @LedgerAccountID
                        AND PaycheckHeader.PayDate BETWEEN @StartDate AND @EndDate) AS tmp";
                        break;
                }
                // The special accounts are recognized by ID against LedgerAccountMapping, not by
                // the sum type the switch used. Because these checks come after the switch, any
                // query chosen there is ignored for those two IDs.
                if (ledgerAccountID == Pelbeza.LedgerAccountMapping.HouseLoanInterest)
                {
                    // The house-loan interest account reports zero activity here; reverseSigns
                    // still applies afterwards.
                    retVal = 0;
                }
                else if (ledgerAccountID == Pelbeza.LedgerAccountMapping.PostDatedCosts)
                {
                    // Only endDate is passed, so startDate plays no part in this account's value.
                    retVal = GetPostDatedCostsEnding(endDate);
                }
                else
                {
                    // Only now does the command get the activity query; @LedgerAccountID is still
                    // in its parameters, and every query built above uses both date parameters
                    // added next.
                    myCommand.CommandText = mySQL;
                    myCommand.Parameters.AddWithValue("@StartDate", startDate);
                    myCommand.Parameters.AddWithValue("@EndDate", endDate);
                    // This inner try handles a failed activity query on its own, so execution
                    // still reaches the reverseSigns step with retVal left at 0.
                    try
                    {
                        // ExecuteScalar returns DBNull when every branch found no rows; turning
                        // that into a decimal is left to NullHandler.ToDecimal.
                        retVal = NullHandler.ToDecimal(myCommand.ExecuteScalar());
                    }
                    catch (Exception ex1)
                    {
                        // The message is shown and the method carries on; no exception reaches the
                        // caller.
                        MessageBox.Show(ex1.Message);
                    }
                }
                // Applied to every path's result, including the zero for the house-loan interest
                // account, the post-dated costs value and the 0 left by a failed query.
                if (reverseSigns)
                {
                    // ReverseSign receives the still-open connection and the account ID along with
                    // the value, so it must run before the finally block closes the connection.
                    retVal = ReverseSign(myConnection, retVal, ledgerAccountID);
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the sum-type lookup, FillTempVehicleCostOfSales,
                // GetPostDatedCostsEnding and ReverseSign; retVal keeps whatever value it had
                // reached.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs on success and on failure alike, after ReverseSign has used the connection.
                myConnection.Close();
            }
            // Returns the net activity, or the value reached before an error that was already
            // shown to the user.
            return retVal;
        }
    }
}

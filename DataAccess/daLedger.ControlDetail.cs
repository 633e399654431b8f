/*
 * Builds a ledger detail report for one ledger account, and for one control value where the chosen
 * query uses it, over an inclusive date range. It first adds a beginning-balance row and reads the
 * account's sum type. The sum type selects one of several UNION ALL queries that gather bills,
 * checks, bank debits, deposits, journal entries and other source rows into eight positional
 * columns. The result is buffered and read row by row: each row's control value is turned into a
 * display name according to the account's controlled-by setting, its amount is optionally
 * sign-reversed, and a running balance is added. One open connection is shared by the sum-type
 * lookup, the query and the sign reversal, and the finished table is written to the temp ledger
 * detail before being returned.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// Returns one beginning-balance row followed by one row per transaction posted to
        /// ledgerAccountID, and to controlID where the chosen query filters by it, between
        /// startDate and endDate inclusive. Each row carries its running balance.
        /// </summary>
        public DataTable GetControlDetail(int ledgerAccountID, int controlID, decimal beginningBalance, DateTime startDate, DateTime endDate, bool reverseSigns)
        {
            // The table is built locally and returned to the caller. Rows are added with object
            // arrays, which fill columns by position, not by name. The ten columns must therefore
            // stay in exactly this order (PrimeKey, Date, Transaction, Number, Name, Control,
            // Memo, Amount, Balance, Counter), or every Rows.Add call below will put values under
            // the wrong headings or fail the column type conversion.
            DataTable oTable = new DataTable();
            oTable.Columns.Add("PrimeKey", typeof(System.Int32));
            oTable.Columns.Add("Date", typeof(System.DateTime));
            // Transaction holds the fixed label each query part assigns, such as 'Bill', 'Check'
            // or 'Aje'. The same label is what each query sorts on within a day, so it affects
            // both what the user sees and where the row falls in the running balance.
            oTable.Columns.Add("Transaction", typeof(System.String));
            oTable.Columns.Add("Number", typeof(System.String));
            oTable.Columns.Add("Name", typeof(System.String));
            oTable.Columns.Add("Control", typeof(System.String));
            oTable.Columns.Add("Memo", typeof(System.String));
            // Amount holds the figure after any sign reversal, and Balance holds the running total
            // after that row. Example: a beginning balance of 200 followed by amounts of 50 and
            // -30 gives Balance values of 250 and 220. The last row's Balance therefore equals
            // beginningBalance plus the sum of every Amount in the table.
            oTable.Columns.Add("Amount", typeof(System.Decimal));
            oTable.Columns.Add("Balance", typeof(System.Decimal));
            // Detail rows set Counter to 1 while the opening row leaves it null, so counting or
            // summing Counter gives the number of transactions.
            oTable.Columns.Add("Counter", typeof(System.Int32));

            // One connection serves the sum-type lookup, the main query and every ReverseSign
            // call. It is opened once and closed at the end.
            SqlConnection oConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            // The outer try covers opening the connection, the sum-type lookup, building the
            // query, the inner query run and the final temp-table fill. Any exception from these
            // is shown in a message box and not rethrown, so the method still reaches the close
            // and return below.
            try
            {
                // The connection is opened before the beginning-balance row is added. If Open
                // throws, control jumps straight to the outer catch, and the returned table has
                // its ten columns but no rows at all.
                oConn.Open();

                // The opening row has key 0, no Amount and no Counter, and its Balance is the
                // beginningBalance argument. The date is passed as a short date string and
                // converted back by the DateTime column using the current culture.
                oTable.Rows.Add(new object[]{0, startDate.ToShortDateString(), "Beginning Balance","",
                    "","", "", DBNull.Value, beginningBalance});
                
                //check the sum type of the ledger being retrieved.
                string oSumType = GetLedgerAccountSumType(oConn, ledgerAccountID);
                
                // Every case in the switch, including default, assigns this string. The empty
                // initial value is never sent to the database.
                string oSQL = "";
                // Stays zero for every sum type except House Loan.
                decimal decLoanInterest = 0;

                // Every branch must return the same eight columns in the same order: key, date,
                // transaction, document, name, control, memo, amount. UNION ALL matches columns by
                // position, not by alias. Any sum type not listed falls to the default query, so
                // oSQL is always set before the command is built.
                switch (oSumType)
                {
                    // Bills in this branch are matched only by the bill's vendor equalling
                    // @ControlID, not by ledger account, and their amounts are negated. Checks,
                    // bank debits and deposits must match both the account and the control.
                    case "Accounts Payable" ://only used for the vendors account type
                        // In Accounts Payable, bills are negated while checks and bank debits keep
                        // their stored sign. Example: a bill of 500 appears as -500, and a check
                        // of 500 coded to this account and vendor appears as +500, so the running
                        // balance returns to where it started. Deposits are negated like bills.
                        // Document numbers are converted to varchar(50) so that each part supplies
                        // text in that position. Checks, bank debits and deposits show an empty
                        // control, while bills show the detail's ControlID. The vehicle-sale part
                        // joins Deals on the vehicle ID and does not check DeliveredStatus.
                        oSQL = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount *-1 AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillHeader.VendorID = @ControlID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, '' AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckDetails.ControlID = @ControlID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        '' AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitDetails.ControlID = @ControlID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, '' AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositDetails.ControlID = @ControlID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, ' ' AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryDetails.ControlID = @ControlID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL                             
                        SELECT CAST(VehicleSaleHeader.VehicleID AS BINARY) AS thisKey, 
                        VehicleSaleHeader.DeliveryDate AS thisDate, 'Veh Sale' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, Customers.BuyerLastName AS thisName, 
                        VehicleSaleDetails.ControlID AS thisControl, ' ' AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID                
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleDetails.ControlID = @ControlID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";
                        // Each query ends with ORDER BY thisDate, thisTransaction. Rows on the
                        // same day are therefore ordered alphabetically by their transaction
                        // label, for example 'Aje' before 'Bank Debit' before 'Bill' before
                        // 'Check' before 'Deposit'. Renaming a label moves its rows within the day
                        // and changes the running balances shown.
                        break;
                    // The Maintenance Agreement case mixes ledger postings with two vehicle-based
                    // sources, internal repair orders and WeOwes entries, all keyed by the same
                    // @ControlID.
                    case "Maintenance Agreement" :
                        // Bills here must match both the ledger account and a vendor equal to
                        // @ControlID. Checks, bank debits, deposits and journal entries match the
                        // ledger account and the detail's ControlID. Only deposits and the WeOwes
                        // part are negated. Example: a WeOwe of 300 shows -300, and a repair order
                        // with parts of 120 and labor of 80 adds +200, leaving the balance at -100
                        // for that pair. Within one day, 'Mnt Agr' sorts before 'Mnt RO', and both
                        // sort after 'Deposit'.
                        oSQL = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, BillHeader.BillNumber AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.VendorID = @ControlID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                        Vendors.VendorName AS thisName, ' ' AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckDetails.ControlID = @ControlID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitDetails.ControlID = @ControlID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositDetails.ControlID = @ControlID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryDetails.ControlID = @ControlID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 'Mnt RO' AS thisTransaction,
                        InternalROs.RoNumber AS thisDocument, ' ' AS thisName, InternalRos.VehicleID AS thisControl, 
                        InternalROs.RoDescription AS thisMemo, 
                        (InternalROs.PartsAmount + InternalROs.LaborAmount) AS thisAmount
                        FROM InternalROs
                        WHERE InternalROs.VehicleID = @ControlID
                        AND ISNULL(InternalROs.WeOwe,0) = 1
                        AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT WeOwes.RecordID AS thisKey, WeOwes.WeOweDate AS thisDate, 
                        'Mnt Agr' AS thisTransaction, ' ' AS thisDocument,
                        Customers.BuyerLastName AS thisName, WeOwes.VehicleID AS thisControl,
                        ' '  AS thisMemo, WeOwes.WeOweAmount *-1 AS thisAmount 
                        FROM WeOwes 
                        INNER JOIN Deals ON Deals.DealID = WeOwes.VehicleID
                        LEFT JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE WeOwes.VehicleID = @ControlID
                        AND WeOwes.WeOweDate BETWEEN @StartDate AND @EndDate

                        ORDER BY thisDate, thisTransaction";
                        // In the Maintenance Agreement query, internal repair orders are included
                        // only when WeOwe is set to 1, with NULL treated as 0. Their amount is
                        // parts plus labor, filtered by vehicle. WeOwes rows are negated and
                        // filtered only by vehicle and date, not by ledger account.
                        break;
                    // The Floorplan case adds floorplan bills from their own header and detail
                    // tables, labelled 'Floor', ahead of the usual ledger sources.
                    case "Floorplan": //only goes to the vehicle
                        // Within a day, 'Floor' sorts after 'Deposit', so floorplan rows come last
                        // on their date. Example: a floorplan bill of 20000 shows -20000, and a
                        // check of 20000 coded to this account and the same control shows +20000,
                        // bringing the running balance back to its starting value. Bills, checks,
                        // bank debits, deposits and journal entries all require both
                        // @LedgerAccountID and @ControlID in this case.
                        oSQL = @"SELECT fh.BillID AS thisKey, fh.BillDate AS thisDate, 
                        'Floor' AS thisTransaction, CONVERT(varchar(50),fh.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, fd.ControlID AS thisControl,
                        fd.Memo AS thisMemo, fd.Amount *-1 AS thisAmount FROM FloorplanHeader fh
                        INNER JOIN FloorplanDetails fd ON fh.BillID = fd.BillID
                        INNER JOIN Vendors ON fh.VendorID = Vendors.VendorID
                        WHERE fd.ControlID = @ControlID
                        AND fh.BillDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillDetails.ControlID = @ControlID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.ControlID AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckDetails.ControlID = @ControlID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitDetails.ControlID = @ControlID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositDetails.ControlID = @ControlID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryDetails.ControlID = @ControlID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";
                    // Floorplan rows are matched by control and date only, with no ledger account
                    // filter, and are negated. The other parts of this query require both the
                    // account and the control.
                    break;
                // The Bank case treats ledgerAccountID as a bank identifier for some parts and as
                // a ledger account for others. It never uses controlID.
                case "Bank" :
                        // A check of 300 written on this bank (CheckHeader.BankID equals the
                        // account) appears as -300. If one of its detail lines is also coded to
                        // this same account, that line appears again as +300 through the second
                        // check part, and the two cancel. Bank debits follow the same pattern.
                        // Deposits are positive when matched by BankID and negated when matched by
                        // detail account. Bills are matched only by detail account and keep their
                        // stored sign. Because each check, debit and deposit part returns one row
                        // per detail line, a check with three detail lines on this bank gives
                        // three 'Check' rows.
                        oSQL = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, BillHeader.BillNumber AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                       
                        UNION ALL
                        SELECT CheckHeader.CheckID AS thisKey,CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.ControlID AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount *-1 AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckHeader.BankID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT CheckHeader.CheckID AS thisKey,CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.ControlID AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 
                        'Bank Debit' AS thisTransaction, BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount *-1 AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitHeader.BankID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                       
                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 
                        'Bank Debit' AS thisTransaction, BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositHeader.BankID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey,JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument, JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";
                        // In the Bank case, checks, bank debits and deposits each appear twice,
                        // matched two different ways. Matched by the header's BankID they describe
                        // money leaving or entering this bank: checks and bank debits are negated,
                        // while deposits keep their stored sign. Matched by detail LedgerAccountID
                        // they are coded to this account directly and keep the opposite sign. No
                        // Bank part is filtered by @ControlID.
                        break;
                    // The Vehicle Costs case is the only branch that writes to the database before
                    // it queries.
                    case "Vehicle Costs" :
                        // This must run before the Vehicle Costs query, because that query joins
                        // TempVehicleCostOfSales on ControlID. It is filled only for the same
                        // start and end dates.
                        FillTempVehicleCostOfSales(startDate, endDate);
                        // Each sale row takes its amount from TempVehicleCostOfSales rather than
                        // from the sale details, and its memo is the fixed text 'Costed-Out'. The
                        // inner join to the temp table means that a delivered vehicle with no temp
                        // row for its ID is left out. A vehicle with more than one temp row
                        // appears once per temp row. Within a day, 'Aje' rows sort before 'Veh
                        // Sale' rows.
                        oSQL = @"SELECT CAST(VehicleSaleHeader.VehicleID AS BINARY) AS thisKey, 
                        VehicleSaleHeader.DeliveryDate AS thisDate, 'Veh Sale' AS thisTransaction, 
                        ' ' AS thisDocument, Customers.BuyerLastName AS thisName, 
                        VehicleSaleHeader.VehicleID AS thisControl, 'Costed-Out' AS thisMemo,
                        TempVehicleCostOfSales.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID                
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        INNER JOIN TempVehicleCostOfSales ON Vehicles.VehicleID = TempVehicleCostOfSales.ControlID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey,JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument, JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";
                        // The Vehicle Costs sale rows are limited to delivered vehicles in the
                        // date range and are not filtered by @ControlID or @LedgerAccountID. Only
                        // the 'Aje' part uses the ledger account, and nothing in this query uses
                        // the control.
                        break;
                    // The Slush case combines the SlushFund table with the usual ledger sources,
                    // which are filtered only by ledger account and date.
                    case "Slush" :
                        // SlushFund rows carry no document or name, and their control is the
                        // vehicle ID. Example: a slush amount of 150 appears as -150. The label
                        // 'Slush' sorts after 'Deposit', so slush rows come last on their date.
                        // Bills, checks, bank debits and journal entries keep their stored sign
                        // here, and deposits are negated.
                        oSQL = @"SELECT SlushFund.RecordID AS thisKey, SlushFund.SlushDate AS thisDate, 
                        'Slush' AS thisTransaction, ' ' AS thisDocument, ' ' AS thisName, 
                        SlushFund.VehicleID AS thisControl, 
                        ' ' AS thisMemo, SlushFund.SlushAmount *-1 AS thisAmount
                        FROM SlushFund
                        WHERE SlushFund.SlushDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, BillHeader.BillNumber AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.ControlID AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";
                        // In the Slush query, SlushFund rows are taken for every vehicle in the
                        // range and negated. No part of this query filters by @ControlID.
                        break;
                    // The Internal Labor Sales case adds internal repair orders to the ledger
                    // sources, using only their labor portion.
                    case "Internal Labor Sales":
                        // Bank debits in this query carry the label 'Bank Debits', not 'Bank
                        // Debit'. That text is what appears in the Transaction column and what the
                        // day's ordering uses. Example: a repair order with labor of 200 and parts
                        // of 80 contributes one 'Int RO' row of -200, and the parts figure is
                        // ignored. Within a day, 'Int RO' sorts after 'Deposit'.
                        oSQL = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, BillHeader.BillNumber AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount  AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.ControlID AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debits' AS thisTransaction, 
                        BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 'Int RO' AS thisTransaction,
                        InternalROs.RoNumber AS thisDocument, ' ' AS thisName, InternalRos.VehicleID AS thisControl, 
                        InternalROs.RoDescription AS thisMemo, 
                        InternalROs.LaborAmount *-1 AS thisAmount
                        FROM InternalROs
                        WHERE InternalROs.RoDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";
                        // In the Internal Labor Sales query, internal repair orders contribute
                        // only their labor amount, negated, for all vehicles in the range.
                        break;
                    // The Internal Parts Sales case uses the same sources as Internal Labor Sales,
                    // but takes the parts portion of each repair order.
                    case "Internal Parts Sales" :
                        // The same repair order with parts of 80 and labor of 200 contributes one
                        // 'Int RO' row of -80 here. Repair orders are matched only by date. Every
                        // other part is matched by ledger account and date, and no part uses
                        // @ControlID. Bank debits keep the label 'Bank Debit' in this case.
                        oSQL = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, BillHeader.BillNumber AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.ControlID AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 'Int RO' AS thisTransaction,
                        InternalROs.RoNumber AS thisDocument, ' ' AS thisName, InternalROs.VehicleID AS thisControl, 
                        InternalROs.RoDescription AS thisMemo, 
                        InternalROs.PartsAmount *-1 AS thisAmount
                        FROM InternalROs
                        WHERE InternalROs.RoDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";
                        // In the Internal Parts Sales query, internal repair orders contribute
                        // their parts amount, negated.
                        break;
                    // The House Loan case is the only branch that sets decLoanInterest. Every
                    // other case sends zero for that parameter.
                    case "House Loan" : //house loan and interest are by control number
                        // This daHouseLoan instance is local to the case and is used only for the
                        // interest total. GetTotalInterest receives only the two dates.
                        daHouseLoan oDaHouseLoan = new daHouseLoan();
                        // The interest total is fetched before the query runs because it enters
                        // the SQL only as the @TotalHouseLoanInterest parameter. It covers the
                        // whole date range and is not filtered by controlID here.
                        decLoanInterest = oDaHouseLoan.GetTotalInterest(startDate,endDate);
                        // House loan payments are matched by LoanID equal to @ControlID and joined
                        // to Deals on that same ID. Each payment is negated: a payment of 400
                        // shows -400. Vehicle-sale rows require DeliveredStatus 1, the ledger
                        // account and the control. The final SELECT has no FROM clause, so it
                        // always yields exactly one row, whatever the other parts return. Example:
                        // payments of 400 and 400 with an interest total of 35 move the balance by
                        // -800 and then +35.
                        oSQL = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, BillHeader.BillNumber AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillDetails.ControlID = @ControlID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.ControlID AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckDetails.ControlID = @ControlID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                       
                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitDetails.ControlID = @ControlID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositDetails.ControlID = @ControlID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryDetails.ControlID = @ControlID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                                  
                        UNION ALL                             
                        SELECT CAST(VehicleSaleHeader.VehicleID AS BINARY) AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 
                        'Veh Sale' AS thisTransaction, 
                        ' ' AS thisDocument, Customers.BuyerLastName AS thisName, 
                        VehicleSaleHeader.VehicleID AS thisControl, ' ' AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID                
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleDetails.ControlID = @ControlID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT h.PaymentID AS thisKey, h.PaymentDate AS thisDate, 'House Loan Payment' AS thisTransaction, 
                        ' ' AS thisDocument, c.BuyerLastName AS thisName, h.LoanID AS thisControl,
                        ' ' AS thisMemo, h.PaymentAmount * -1 AS thisAmount
                        FROM HouseLoanPayments h
                        INNER JOIN Deals d ON h.LoanID = d.DealID
                        LEFT OUTER JOIN Customers c ON d.CustomerID = c.CustomerID
                        WHERE h.LoanID = @ControlID
                        AND h.PaymentDate BETWEEN @StartDate AND @EndDate
                                                
                        UNION ALL 
                        SELECT NULL AS thisKey, @EndDate AS thisDate, 'Interest' AS thisTransaction, 
                        ' ' AS thisDocument, NULL AS thisName, NULL AS thisControl,
                        ' ' AS thisMemo, @TotalHouseLoanInterest AS thisAmount
                        ORDER BY thisDate, thisTransaction";
                        // The House Loan query ends with one constant 'Interest' row, dated
                        // @EndDate, with NULL key, name and control. Because it carries the last
                        // date, it sorts into the final day, after labels such as 'House Loan
                        // Payment' and before 'Veh Sale'. The row is always present, even when the
                        // interest total is zero.
                        break;
                    // The Dealer Reserve case mirrors the default query, except that vehicle-sale
                    // rows also bring in the bank name.
                    case "Dealer Reserve" : //only has the bank control
                        // A check's name depends on its VendorID. Example: VendorID 10001 is above
                        // 10000, so the name comes from Employees.LastName. VendorID 10000 is not
                        // above 10000, so the name comes from Vendors.VendorName. Both joins are
                        // LEFT joins, so a check with no matching row in the chosen table still
                        // appears, with a null name. The Banks join is also a LEFT join: a deal
                        // with no bank gives a null memo, which the loop turns into an empty
                        // string.
                        oSQL = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, BillHeader.BillNumber AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        LEFT OUTER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillDetails.ControlID = @ControlID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                        CASE 
                            WHEN CheckHeader.VendorID >10000 THEN Employees.LastName
                            ELSE Vendors.VendorName
                        END AS thisName,
                        CheckDetails.ControlID AS thisControl,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        LEFT OUTER JOIN Employees ON CheckHeader.VendorID = Employees.EmployeeID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckDetails.ControlID = @ControlID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                       
                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitDetails.ControlID = @ControlID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositDetails.ControlID = @ControlID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, ' ' AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryDetails.ControlID = @ControlID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                                  
                        UNION ALL                             
                        SELECT CAST(VehicleSaleHeader.VehicleID AS BINARY) AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 
                        'Veh Sale' AS thisTransaction, 
                        ' ' AS thisDocument, Customers.BuyerLastName AS thisName, 
                        VehicleSaleHeader.VehicleID AS thisControl, Banks.BankName AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID                
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        LEFT OUTER JOIN Banks ON Deals.BankID = Banks.BankID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleDetails.ControlID = @ControlID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";
                        // In the Dealer Reserve query, a check whose VendorID is above 10000 is
                        // named from Employees, and any other check from Vendors. Vehicle sale
                        // rows carry the deal's bank name as the memo.
                        break;
                    // Any sum type not named above lands here. A null sum type does too, since a
                    // C# string switch with no null case falls to default. The match is exact, so
                    // a value that differs only in case or spacing also uses this query.
                    default:
                        // Every part requires both @LedgerAccountID and @ControlID and the date
                        // range. Checks use the same 10000 VendorID split as Dealer Reserve, so a
                        // check to VendorID 10001 is named from Employees. Deposits are negated,
                        // and all other amounts keep their stored sign. Vehicle-sale rows take
                        // their control from the sale header's VehicleID.
                        oSQL = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                            'Bill' AS thisTransaction, BillHeader.BillNumber AS thisDocument,
                            Vendors.VendorName AS thisName, BillDetails.ControlID AS thisControl,
                            BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                            INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                            LEFT OUTER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                            WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                            AND BillDetails.ControlID = @ControlID
                            AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                            UNION ALL 
                            SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                            'Check' AS thisTransaction, CheckHeader.CheckNumber AS thisDocument,
                            CASE 
                                WHEN CheckHeader.VendorID >10000 THEN Employees.LastName
                                ELSE Vendors.VendorName
                            END AS thisName,
                            CheckDetails.ControlID AS thisControl,
                            CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                            INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                            LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                            LEFT OUTER JOIN Employees ON CheckHeader.VendorID = Employees.EmployeeID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckDetails.ControlID = @ControlID
                            AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                       
                            UNION ALL 
                            SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                            BankDebitDetails.RefNumber AS thisDocument, Vendors.VendorName AS thisName, 
                            BankDebitDetails.ControlID AS thisControl, BankDebitDetails.Memo AS thisMemo, 
                            BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                            INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                            AND BankDebitDetails.ControlID = @ControlID
                            AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                            UNION ALL 
                            SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                            'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                            Customers.BuyerLastName AS thisName, DepositDetails.ControlID AS thisControl,
                            DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                            INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                            LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositDetails.ControlID = @ControlID
                            AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                            UNION ALL 
                            SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                            'Aje' AS thisTransaction, ' ' AS thisDocument,
                            JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.ControlID AS thisControl,
                            JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                            INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                            WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                            AND JournalEntryDetails.ControlID = @ControlID
                            AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                                  
                            UNION ALL                             
                            SELECT CAST(VehicleSaleHeader.VehicleID AS BINARY) AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 
                            'Veh Sale' AS thisTransaction, 
                            ' ' AS thisDocument, Customers.BuyerLastName AS thisName, 
                            VehicleSaleHeader.VehicleID AS thisControl, ' ' AS thisMemo,
                            VehicleSaleDetails.Amount AS thisAmount
                            FROM VehicleSaleHeader 
                            INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID                
                            INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                            INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                            LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                            WHERE Vehicles.DeliveredStatus = 1
                            AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                            AND VehicleSaleDetails.ControlID = @ControlID
                            AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                            ORDER BY thisDate, thisTransaction";
                        // The default query includes vehicle sales only when the vehicle's
                        // DeliveredStatus is 1. Bills use a LEFT join to Vendors, so a bill
                        // without a vendor still appears, with a null name.
                        break;
                }
                // AddWithValue infers the SQL types from the C# values: DateTime, int and decimal.
                SqlCommand oCmd = new SqlCommand(oSQL, oConn);
                // startDate and endDate are sent as full DateTime values, including any time part.
                // Each BETWEEN compares the stored dates against those exact values.
                oCmd.Parameters.AddWithValue("@StartDate", startDate);
                oCmd.Parameters.AddWithValue("@EndDate", endDate);
                // The parameter names must match the @ names in the SQL text exactly. A query that
                // references a name missing from this list fails when it runs, and the inner catch
                // then reports it.
                oCmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                // @TotalHouseLoanInterest is added for every sum type. It holds zero unless the
                // House Loan branch set it, and queries that do not reference it simply ignore it.
                oCmd.Parameters.AddWithValue("@TotalHouseLoanInterest", decLoanInterest);
                // controlID is sent for every sum type. The Bank, Vehicle Costs, Slush, Internal
                // Labor Sales and Internal Parts Sales queries never reference @ControlID, so for
                // those sum types the controlID argument has no effect on the rows returned.
                oCmd.Parameters.AddWithValue("@ControlID", controlID);
                // A failure while running or reading the query shows a message and leaves oTable
                // holding only the beginning-balance row and any rows added before the failure.
                // FillTempLedgerAccountDetail still runs afterwards with that partial table.
                try
                {
                    // The reader runs on the connection opened at the start. No other command runs
                    // on that connection until the reader is closed.
                    SqlDataReader oDataReader = oCmd.ExecuteReader();
                    // The whole result is buffered in oTable2 and the reader is closed before the
                    // loop. The loop then calls ReverseSign on this same connection, and the
                    // lookup objects query the database once per row.
                    DataTable oTable2 = new DataTable();
                    // DataTable.Load takes its column names from the result set. In a UNION the
                    // names come from the first SELECT, so the aliases thisKey through thisAmount
                    // in each query's first part must stay as written, because the loop reads the
                    // columns by those names.
                    oTable2.Load(oDataReader);
                    // After this close, the only remaining database work on oConn is the per-row
                    // ReverseSign call. The lookup objects below make their own calls.
                    oDataReader.Close();

                    // These locals are declared once and overwritten on each pass. Only decBalance
                    // carries a value from one row to the next.
                    decimal decBalance;
                    int intKey;
                    DateTime datDate;
                    string strTransaction;
                    string strDocument;
                    string strName;
                    string strControl;
                    string strControlledBy;
                    string strMemo;
                    decimal decAmount;

                    // The balance starts from the supplied beginning balance. The range queries
                    // use BETWEEN, so both startDate and endDate are included and activity before
                    // startDate is expected to be part of beginningBalance.
                    decBalance = beginningBalance;

                    // Each lookup object is created once, before the loop, and reused for every
                    // row instead of being created per row.
                    daVehicle oDaVehicle = new daVehicle();
                    daVendor oDaVendor = new daVendor();
                    // The controlled-by name is read through a separate daLedger instance, not
                    // through this one.
                    daLedger oDaLedger = new daLedger();
                    // Only one of these lookup objects is actually used, the one that matches
                    // strControlledBy. The others are created but not called.
                    daEmployee oDaEmployee = new daEmployee();

                    // The controlled-by name of the ledger account decides how each row's
                    // thisControl value is displayed. It is read once, before the loop, and
                    // applies to every row.
                    strControlledBy = oDaLedger.GetControlledByName(ledgerAccountID);
                    // Every branch of the switch below assigns strControl. A value from one row
                    // therefore never carries over into the next.
                    strControl = "";

                    // Rows are processed in the order the query's ORDER BY produced. If the query
                    // returns nothing, the loop body never runs, and the table keeps only the
                    // beginning-balance row.
                    for (int i = 0; i < oTable2.Rows.Count; i++)
                    {
                        // The 'Interest' row and any other row with a NULL key or control go
                        // through NullHandler rather than a direct cast.
                        intKey = Pelbeza.NullHandler.ToInt32(oTable2.Rows[i]["thisKey"]);
                        // For the House Loan 'Interest' row this date is the @EndDate value passed
                        // in, so that row is dated on the last day of the range.
                        datDate = Pelbeza.NullHandler.ToDateMin(oTable2.Rows[i]["thisDate"]);
                        // DBNull.ToString returns an empty string, so a null text column becomes
                        // "" rather than throwing. The same holds for the document, name and memo
                        // reads below.
                        strTransaction = oTable2.Rows[i]["thisTransaction"].ToString();
                        strDocument = oTable2.Rows[i]["thisDocument"].ToString();
                        // Null names come from LEFT joins that found no vendor, customer or
                        // employee, and from the 'Interest' row. They all reach the table as empty
                        // strings.
                        strName = oTable2.Rows[i]["thisName"].ToString();

                        // strControlledBy is compared as an exact, case-sensitive string. A
                        // controlled-by name that is spelled differently falls to the default
                        // branch.
                        switch (strControlledBy)
                        {
                            // Under "Stock Number", the control value is converted to an int and
                            // passed to the stock-number lookup for every row, whatever kind of
                            // transaction the row is.
                            case "Stock Number":
                                // One lookup is made per row, so a long report makes as many extra
                                // database calls as it has rows.
                                strControl = oDaVehicle.GetStockNumber(Pelbeza.NullHandler.ToInt32(oTable2.Rows[i]["thisControl"]));
                                break;
                            case "Vendor":
                                // Under "Vendor", a nonzero control is passed to the vendor-name
                                // lookup. A control of zero goes to the stock-number lookup.
                                if (Pelbeza.NullHandler.ToInt32(oTable2.Rows[i]["thisControl"]) != 0)
                                    strControl = oDaVendor.GetVendorName(Pelbeza.NullHandler.ToInt32(oTable2.Rows[i]["thisControl"]));
                                else
                                    strControl = oDaVehicle.GetStockNumber(Pelbeza.NullHandler.ToInt32(oTable2.Rows[i]["thisControl"]));
                                break;
                            case "Employee":
                                // Under "Employee", the control value is shown as an employee
                                // name.
                                strControl = oDaEmployee.GetEmployeeName(Pelbeza.NullHandler.ToInt32(oTable2.Rows[i]["thisControl"]));
                                break;
                            default:
                                // Any other controlled-by value leaves the Control column blank.
                                strControl = "";
                                break;
                        }

                        // The memo is read the same way as the other text columns. Sources that
                        // supply ' ' as the memo keep that single space.
                        strMemo = oTable2.Rows[i]["thisMemo"].ToString();

                        // ReverseSign is given the open oConn. That only works because the reader
                        // was closed at 786, since one connection cannot run a second command
                        // while a reader is still open on it. The beginning balance is never
                        // passed through ReverseSign, so with reverseSigns set the opening figure
                        // keeps its stored sign while every detail amount is flipped.
                        if (reverseSigns)
                            decAmount = ReverseSign(oConn, Pelbeza.NullHandler.ToDecimal(oTable2.Rows[i]["thisAmount"]), ledgerAccountID);
                        else
                            decAmount = Pelbeza.NullHandler.ToDecimal(oTable2.Rows[i]["thisAmount"]);

                        // The running balance is the beginning balance plus each amount, in the
                        // order the query returns rows. Example: a beginning balance of 1000
                        // followed by amounts of -250 and 400 gives balances of 750 and then 1150.
                        // Changing the ORDER BY in any query changes every intermediate balance
                        // but not the final one.
                        decBalance = decBalance + decAmount;

                        // The array order matches the ten columns declared at the top. Unlike the
                        // opening row, the date is passed as a DateTime value, not as a string,
                        // and Counter is set to 1.
                        oTable.Rows.Add(new object[] { intKey, datDate, strTransaction, strDocument, strName, 
                            strControl, strMemo, 
                            decAmount, decBalance, 1});
                    }
                }
                catch(Exception w)
                {
                    // This catch sits inside the outer try, so after the message the code
                    // continues to FillTempLedgerAccountDetail. Any exception thrown by that later
                    // call goes to the outer catch instead.
                    MessageBox.Show(w.Message);
                }

                // The temp ledger detail is filled from the finished oTable, beginning-balance row
                // included. It therefore runs after the loop, so it sees the final amounts and
                // balances.
                FillTempLedgerAccountDetail( oTable,startDate,  endDate);
            }
            catch (Exception e)
            {
                // This catch receives failures from Open, the sum-type lookup,
                // FillTempVehicleCostOfSales, GetTotalInterest, building the command and
                // FillTempLedgerAccountDetail. Only the exception text is shown.
                MessageBox.Show(e.Message);
            }

            // Both catch blocks swallow their exceptions, so this close is always reached. The
            // caller always receives a table with at least the beginning-balance row.
            oConn.Close();
            // The table is returned after the connection is closed, so the caller can use it
            // without any open database resources. It holds whatever rows were added before a
            // failure, if one occurred.
            return oTable;
        }
    }
}

/*
 * Builds a ledger account's detail listing for a date range as a DataTable: an opening-balance row
 * followed by the account's transactions, each carrying a running balance. GetLedgerAccountDetail
 * looks up the account's sum type, picks one of several UNION queries over bills, checks, bank
 * debits, deposits, journal entries, vehicle sales and other sources, and runs it on one
 * connection that stays open for the whole call. Some sum types first compute a total or fill a
 * temporary table that their query reads, so those steps must run before the query executes. Each
 * returned row has its control ID resolved to a stock number, vendor name or employee name
 * according to the row's account. Its sign may be reversed, and it is appended only when its
 * amount is non-zero. The finished table then goes to FillTempLedgerAccountDetail, and errors
 * inside the try blocks are shown in message boxes while the table built so far is still returned.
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
        #region SQL
        #region SQL Ledger Account Detail
        /// <summary>
        /// Returns the detail table for ledgerAccountID from startDate to endDate. Every query uses
        /// BETWEEN, so both ends are included, but if endDate carries midnight, rows stamped later
        /// that same day fall outside the range. beginningBalance seeds both the opening row and
        /// the running total, and reverseSigns sends every amount through ReverseSign. The
        /// Post-Dated Costs branch overwrites ledgerAccountID and beginningBalance, and every later
        /// step (query parameters, ReverseSign, the running total) sees the overwritten values.
        /// </summary>
        public DataTable GetLedgerAccountDetail(int ledgerAccountID, decimal beginningBalance, DateTime startDate, DateTime endDate, bool reverseSigns)
        {
            //PrimeKey, Date, Transaction #, Stock - Vendor, Control, Memo, Amount, Balance, Counter
            DataTable  dt = new DataTable();
            // PrimeKey receives thisKey, the key of the source document (bill, check, deposit,
            // entry, vehicle and so on), not the detail line's RecordID, so several lines from one
            // bill share the same PrimeKey.
            dt.Columns.Add("PrimeKey", typeof(int));
            // Date is typed DateTime. The opening row supplies a DateTime value, while detail rows
            // supply strThisDate, the short-date string built in the loop.
            dt.Columns.Add("Date", typeof(DateTime));
            // Transaction receives the fixed label each query block assigns, such as 'Bill',
            // 'Check', 'Deposit' or 'Aje'. The queries sort on this label within a date, so it
            // also decides the order of rows that share a date.
            dt.Columns.Add("Transaction", typeof(string));
            // Number receives thisDocument: the bill, check, deposit, reference or RO number
            // converted to varchar(50), or a single space for sources that have no number.
            dt.Columns.Add("Number", typeof(string));
            // Name receives thisName, which depending on the source is a vendor name, a buyer's
            // last name, an employee name or a journal entry description.
            dt.Columns.Add("Name", typeof(string));
            // Control holds resolved text (stock number, vendor name or employee name) produced in
            // the loop, not the raw control ID returned by the query.
            dt.Columns.Add("Control", typeof(string));
            // Memo receives thisMemo; DBNull memos arrive as empty strings because the loop calls
            // ToString on the cell.
            dt.Columns.Add("Memo", typeof(string));
            // Amount is left null on the opening row; detail rows hold the signed amount after any
            // sign reversal, never zero, because zero amounts are skipped.
            dt.Columns.Add("Amount", typeof(decimal));
            // Balance holds the running total after each row, starting from beginningBalance on
            // the opening row.
            dt.Columns.Add("Balance", typeof(decimal));
            // Counter is 0 on the opening row and 1 on every detail row, so summing this column
            // counts detail lines without counting the balance row.
            dt.Columns.Add("Counter", typeof(int));

            // The connection is opened once and passed to GetLedgerAccountSumType, the main
            // SqlCommand and ReverseSign. It is closed only after both catch blocks. The other
            // helpers called here (FillTempVehicleCostOfSales, GetControlledByName, the lookup
            // classes, FillTempLedgerAccountDetail) are called without it.
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            // Outer try: a failure anywhere from Open through FillTempLedgerAccountDetail is shown
            // in a message box, the remaining steps are skipped, and control falls through to
            // Close and return. If Open itself fails, the returned table has its columns but no
            // rows.
            try
            {
                // The connection opens before the opening row is added, so a failed open leaves
                // the table empty rather than holding a lone balance row.
                conn.Open();
            
                // drc is only an alias for the table's row collection, used to add the opening
                // row.
                DataRowCollection drc = dt.Rows;
                // The opening row is added before any query runs, so it always sits first and
                // detail rows are appended after it in query order. Its ten values follow the
                // column order above. In the Post-Dated Costs branch this row keeps the caller's
                // beginningBalance, even though that branch later resets the value that seeds the
                // running total to zero.
                drc.Add(new object[] { 0, startDate, "Balance", "", "", "", "", null, beginningBalance, 0 });
            
                // sql is assigned in every case of the switch, including default, which lets the
                // compiler accept its use when the command is built.
                string     sql;
                // sumType holds the account's sum type text and is the only input that chooses
                // which query runs.
                string     sumType;
                // financeCharges stays 0 unless the House Loan branch sets it. It is always sent
                // as @TotalHouseLoanInterest, but only the House Loan query reads that parameter.
                decimal    financeCharges;
                // Post-dated costs total for vehicles as of startDate, set only in the Vehicle
                // Inventory branch.
                decimal    postDatedCostsBeginning;
                // Post-dated costs total as of endDate, set only in the Vehicle Inventory branch.
                decimal    postDatedCostsEnding;
                // Difference sent as @PostDatedCosts; it stays 0 for every other branch.
                decimal    postDatedCosts;
                // da is created only in the Vehicle Inventory branch, to fetch the two post-dated
                // totals.
                daLedger   da;
                // dahl is created only in the House Loan branch, to fetch total interest.
                daHouseLoan dahl;

                // The sum type is read over the connection already opened above. C# string
                // switches compare exactly and case-sensitively, so any text not spelled exactly
                // like a case label, including a null result, runs the default query.
                sumType    = GetLedgerAccountSumType(conn, ledgerAccountID);
                // These four are zeroed up front because all of them are sent as parameters after
                // the switch, and C# requires them to be definitely assigned on every path.
                // Branches that do not use them therefore send 0.
                financeCharges          = 0;
                postDatedCostsBeginning = 0;
                postDatedCostsEnding    = 0;
                postDatedCosts          = 0;

                // Each branch sets sql to a UNION of blocks that return the same named columns
                // (thisKey, thisDate, thisTransaction, thisDocument, thisName,
                // thisLedgerAccountID, thisControlID, thisMemo, thisAmount, and in most branches
                // RecordID) in the same order. UNION requires matching column counts and
                // compatible types across blocks, and the loop reads the columns by name. Every
                // query ends with ORDER BY thisDate, thisTransaction, which applies to the whole
                // combined result and fixes the order in which the running balance accumulates.
                switch (sumType)
                {
                    #region Accounts Payable
                    // Accounts Payable negates bills and deposits and keeps checks, bank debits,
                    // vehicle sales and journal entries as stored. For example, a 500 bill shows
                    // as -500 and the 500 check that pays it shows as +500, so together they
                    // return the balance to where it started.
                    case "Accounts Payable":
                        // In the vehicle-sale block, Vendors is joined through Deals.SalesmanID,
                        // so thisName is the salesman's vendor name, and
                        // VehicleSaleHeader.VehicleID is matched to Deals.DealID. The memo is the
                        // buyer's last name cut to 10 characters plus ' deal'; a 14-character name
                        // keeps only its first 10 characters. With SQL Server's default null
                        // handling, a NULL last name makes the whole memo NULL, which the loop
                        // then shows as an empty string.
                        sql = @"SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.LedgerAccountID AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount *-1 AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON (BillHeader.VendorID = Vendors.VendorID
                            AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate)
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50), DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL                             
                        SELECT VehicleSaleDetails.RecordID, VehicleSaleHeader.VehicleID AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 'Veh Sale' AS thisTransaction, 
                        CONVERT(varchar(50), ' ') AS thisDocument, Vendors.VendorName AS thisName, 
                        VehicleSaleDetails.LedgerAccountID AS thisLedgerAccountID,
                        VehicleSaleDetails.ControlID AS thisControlID, LEFT(Customers.BuyerLastName,10) + ' deal' AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        LEFT OUTER JOIN Vendors ON Deals.SalesmanID = Vendors.VendorID
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50), ' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Floorplan
                    // Floorplan negates the 'Floor' lines from FloorplanHeader/FloorplanDetails
                    // and deposits. Bills, checks, bank debits, vehicle sales and journal entries
                    // keep their stored signs; unlike the Accounts Payable branch, bills here are
                    // not negated.
                    case "Floorplan":
                        // The floorplan and bill blocks INNER JOIN Vendors, so a line whose header
                        // vendor has no Vendors row is dropped. The check and bank debit blocks
                        // use LEFT OUTER JOIN and keep such rows with a NULL name.
                        sql = @"SELECT fd.RecordID, fh.BillID AS thisKey, fh.BillDate AS thisDate, 
                        'Floor' AS thisTransaction, CONVERT(varchar(50),fh.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, fd.LedgerAccountID AS thisLedgerAccountID,
                        fd.ControlID AS thisControlID,
                        fd.Memo AS thisMemo, fd.Amount *-1 AS thisAmount FROM FloorplanHeader fh
                        INNER JOIN FloorplanDetails fd ON fh.BillID = fd.BillID
                        INNER JOIN Vendors ON fh.VendorID = Vendors.VendorID
                        WHERE fh.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.LedgerAccountID AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL                             
                        SELECT VehicleSaleDetails.RecordID, VehicleSaleHeader.VehicleID AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 'Veh Sale' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, Vendors.VendorName AS thisName, 
                        VehicleSaleDetails.LedgerAccountID AS thisLedgerAccountID,
                        VehicleSaleDetails.ControlID AS thisControlID, LEFT(Customers.BuyerLastName,10) + ' deal' AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        LEFT OUTER JOIN Vendors ON Deals.SalesmanID = Vendors.VendorID
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Maintenance Agreements
                    // Maintenance Agreement negates WeOwes amounts and deposits. Bills, checks,
                    // bank debits and journal entries keep their signs, and internal ROs flagged
                    // WeOwe = 1 add labor plus parts. For example, a 300 agreement gives -300, and
                    // a later RO with 120 labor and 80 parts gives +200, leaving the running
                    // balance 100 lower than it started.
                    case "Maintenance Agreement":
                        // The WeOwes block uses RecordID as both RecordID and thisKey and the
                        // vehicle ID as control ID, and sends NULL as thisLedgerAccountID. The
                        // final InternalROs block uses ISNULL(WeOwe,0) = 1, so an RO with a NULL
                        // flag counts as 0 and is left out. Its amount is LaborAmount +
                        // PartsAmount, which is NULL in SQL if either part is NULL.
                        sql = @"SELECT we.RecordID, we.RecordID AS thisKey, we.WeOweDate AS thisDate, 
                        'Mnt Agr' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        cu.BuyerLastName AS thisName, NULL AS thisLedgerAccountID,
                        we.VehicleID AS thisControlID,
                        NULL AS thisMemo, we.WeOweAmount *-1 AS thisAmount FROM WeOwes we
                        INNER JOIN Deals de ON we.VehicleID = de.DealID
                        LEFT JOIN Customers cu ON de.CustomerID = cu.CustomerID
                        WHERE we.WeOweDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.LedgerAccountID AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 0 AS RecordID, InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 
                        'Mnt RO' AS thisTransaction,
                        CONVERT(varchar(50),InternalROs.RoNumber) AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        InternalROs.VehicleID AS thisControlID, 
                        InternalROs.RoDescription AS thisMemo, 
                        InternalROs.LaborAmount + InternalROs.PartsAmount AS thisAmount
                        FROM InternalROs
                        WHERE ISNULL(InternalROs.WeOwe,0) = 1
                        AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Commission Payable
                    // Commissions Payable negates bills and deposits. Its vehicle-sale block
                    // differs from the payables branches: it INNER JOINs Vehicles and keeps only
                    // DeliveredStatus = 1, and it puts the vehicle ID, converted to text, into
                    // thisDocument instead of a blank.
                    case "Commissions Payable":
                        // The bill block here filters on BillDetails.LedgerAccountID in its WHERE
                        // clause, and the INNER JOIN to Vendors drops bills whose vendor row is
                        // missing.
                        sql = @"SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        BillDetails.LedgerAccountID AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount *-1 AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL                             
                        SELECT VehicleSaleDetails.RecordID, VehicleSaleHeader.VehicleID AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 'Veh Sale' AS thisTransaction, 
                        CONVERT(varchar(50),VehicleSaleHeader.VehicleID) AS thisDocument, Vendors.VendorName AS thisName, 
                        VehicleSaleDetails.LedgerAccountID AS thisLedgerAccountID,
                        VehicleSaleDetails.ControlID AS thisControlID, LEFT(Customers.BuyerLastName,10) + ' deal' AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                        LEFT OUTER JOIN Vendors ON Deals.SalesmanID = Vendors.VendorID
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Bank
                    // Bank reads each of checks, bank debits and deposits twice. One block selects
                    // documents drawn on or deposited to this bank (header BankID =
                    // @LedgerAccountID), and the other selects lines coded to this account. Checks
                    // and debits from the bank are negated and deposits into it are positive, and
                    // coded lines take the opposite signs. For example, from a balance of 5,000, a
                    // 200 check drawn on the bank gives 4,800, then a 1,000 deposit gives 5,800.
                    case "Bank":
                        // The check blocks choose the name by VendorID: below 10000 the vendor
                        // name, 10000 and above the employee as 'Last, First'. Both tables are
                        // LEFT joined, so an unmatched ID yields NULL, and a NULL VendorID meets
                        // neither WHEN branch and also yields NULL. Bills coded to the bank
                        // account keep their stored sign.
                        sql = @"SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.LedgerAccountID AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                       
                        UNION ALL
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey,CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        CASE
                            WHEN CheckHeader.VendorID <10000 THEN Vendors.VendorName
                            WHEN CheckHeader.VendorID >=10000 THEN Employees.LastName + ', ' + Employees.FirstName
                        END AS thisName,
                        CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount *-1 AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        LEFT OUTER JOIN Employees ON CheckHeader.VendorID = Employees.EmployeeID
                        WHERE CheckHeader.BankID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey,CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        CASE
                            WHEN CheckHeader.VendorID <10000 THEN Vendors.VendorName
                            WHEN CheckHeader.VendorID >=10000 THEN Employees.LastName + ', ' + Employees.FirstName
                        END AS thisName,
                        CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        LEFT OUTER JOIN Employees ON CheckHeader.VendorID = Employees.EmployeeID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 
                        'Bank Debit' AS thisTransaction, CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount *-1 AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitHeader.BankID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                       
                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 
                        'Bank Debit' AS thisTransaction, CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositHeader.BankID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey,JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Vehicle Costs
                    // Vehicle Costs must fill TempVehicleCostOfSales before the query runs,
                    // because the query INNER JOINs that table. A delivered vehicle with no row
                    // there therefore produces no 'Costed-Out' line.
                    case "Vehicle Costs":
                        // The fill uses the same startDate and endDate as the query, so the
                        // temporary cost rows line up with the delivery-date filter below.
                        this.FillTempVehicleCostOfSales(startDate, endDate);

                        // Costed-Out rows carry the temporary table's amount unchanged (positive
                        // here, negated in Vehicle Inventory), dated by delivery date, for
                        // delivered vehicles only. They are combined with journal entries coded to
                        // the account. RecordID is the literal 0 and thisLedgerAccountID is NULL
                        // for the costed-out rows.
                        sql = @"SELECT 0 AS RecordID, VehicleSaleHeader.VehicleID AS thisKey, 
                        VehicleSaleHeader.DeliveryDate AS thisDate, 'Veh Sale' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, Customers.BuyerLastName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        VehicleSaleHeader.VehicleID AS thisControlID, 'Costed-Out' AS thisMemo,
                        TempVehicleCostOfSales.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                        INNER JOIN TempVehicleCostOfSales ON VehicleSaleHeader.VehicleID = TempVehicleCostOfSales.ControlID                        
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey,JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Vehicle Inventory
                    // Vehicle Inventory combines floorplans, bills, checks, bank debits, journal
                    // entries, slush, non-maintenance internal ROs, positive trade ACV lines,
                    // packs, one post-dated adjustment row, costed-out sales and WeOwes. Deposits
                    // and costed-out amounts are negated, and everything else keeps its stored
                    // sign.
                    case "Vehicle Inventory":
                        // A separate daLedger instance supplies the two post-dated totals; the
                        // temporary-table fill below runs on this instance instead.
                        da                      = new daLedger();
                        // Total of post-dated costs as of the start of the range.
                        postDatedCostsBeginning = da.GetPostDatedCostsBeginning(startDate);
                        // Total of post-dated costs as of the end of the range.
                        postDatedCostsEnding    = da.GetPostDatedCostsEnding(endDate);
                        // The change across the range becomes one adjustment row dated endDate.
                        // For example, 1,500 at the start and 2,300 at the end give +800, while
                        // 2,300 falling to 1,500 gives -800. Equal totals give 0, and that row is
                        // later dropped by the non-zero test.
                        postDatedCosts          = postDatedCostsEnding - postDatedCostsBeginning;

                        // The query LEFT JOINs TempVehicleCostOfSales, so this fill must complete
                        // before the command executes. Without it, costed-out rows would find no
                        // matching amounts.
                        this.FillTempVehicleCostOfSales(startDate, endDate);

                        // Trade ACV rows keep only VehicleSaleDetails.Amount > 0, and Pack rows
                        // take Vehicles.Pack, dated by InDate. The 'Post-Dated Costs' block has no
                        // FROM and returns exactly one row carrying @PostDatedCosts. The plain
                        // UNION before the costed-out block removes duplicate rows from everything
                        // combined up to that point, not just from that block. Because that block
                        // joins VehicleSaleDetails without selecting its columns, a sale with
                        // three detail lines yields three identical costed-out rows, and the UNION
                        // collapses them into one.
                        sql = @"SELECT fd.RecordID, fh.BillID AS thisKey, fh.BillDate AS thisDate, 
                        'Floor' AS thisTransaction, CONVERT(varchar(50),fh.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        fd.LedgerAccountID AS thisLedgerAccountID,
                        fd.ControlID AS thisControlID,
                        fd.Memo AS thisMemo, fd.Amount AS thisAmount 
                        FROM FloorplanHeader fh
                        INNER JOIN FloorplanDetails fd ON fh.BillID = fd.BillID
                        LEFT JOIN Vendors ON fh.VendorID = Vendors.VendorID
                        WHERE fd.LedgerAccountID = @LedgerAccountID
                        AND fh.BillDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        BillDetails.LedgerAccountID AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount 
                        FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        LEFT JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                                                                       
                        UNION ALL
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount 
                        FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                       
                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate,
                        'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount 
                        FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount 
                        FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount 
                        FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 0 AS RecordID, SlushFund.RecordID AS thisKey, SlushFund.SlushDate AS thisDate, 'Slush' AS thisTransaction,
                        CONVERT(varchar(50),' ') AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        SlushFund.VehicleID AS thisControlID, 
                        NULL AS thisMemo, 
                        SlushFund.SlushAmount AS thisAmount
                        FROM SlushFund
                        WHERE SlushFund.SlushDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 0 AS RecordID, InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 'Int RO' AS thisTransaction,
                        CONVERT(varchar(50),InternalROs.RoNumber) AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        InternalROs.VehicleID AS thisControlID, 
                        InternalROs.RoDescription AS thisMemo, 
                        InternalROs.LaborAmount + InternalROs.PartsAmount AS thisAmount
                        FROM InternalROs
                        WHERE ISNULL(InternalROs.WeOwe,0) =0
                        AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL                             
                        SELECT VehicleSaleHeader.VehicleID AS RecordID, VehicleSaleHeader.VehicleID AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate,
                        'Veh Sale' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, Customers.BuyerLastName AS thisName, 
                        VehicleSaleDetails.LedgerAccountID AS thisLedgerAccountID,
                        VehicleSaleDetails.ControlID AS thisControlID, 'Trade ACV' AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID                
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                        LEFT JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleDetails.Amount >0
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT VehicleID AS RecordID, VehicleID AS thisKey, 
                        InDate AS thisDate, 'Pack' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, NULL AS thisName, 
                        @LedgerAccountID AS thisLedgerAccountID,
                        VehicleID AS thisControlID, NULL AS thisMemo,
                        Pack AS thisAmount
                        FROM Vehicles
                        WHERE Pack <>0
                        AND InDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 0 AS RecordID, NULL AS thisKey, @EndDate AS thisDate, 
                        'Post-Dated Costs' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, NULL AS thisName, NULL AS thisLedgerAccountID, 
                        NULL AS thisControlID, ' ' AS thisMemo, @PostDatedCosts AS thisAmount
                       
                        UNION
                        SELECT VehicleSaleHeader.VehicleID AS RecordID, VehicleSaleHeader.VehicleID AS thisKey, 
                        VehicleSaleHeader.DeliveryDate AS thisDate, 'Veh Sale' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, Customers.BuyerLastName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        TempVehicleCostOfSales.ControlID AS thisControlID, 'Costed-Out' AS thisMemo,
                        TempVehicleCostOfSales.Amount *-1 AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                        LEFT JOIN Customers ON Deals.CustomerID = Customers.CustomerID                        
                        LEFT JOIN TempVehicleCostOfSales ON VehicleSaleHeader.VehicleID = TempVehicleCostOfSales.ControlID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 0 AS RecordID, WeOwes.RecordID AS thisKey, WeOwes.WeOweDate AS thisDate, 'Mnt Agr' AS thisTransaction,
                        CONVERT(varchar(50),' ') AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        WeOwes.VehicleID AS thisControlID, 
                        NULL AS thisMemo, 
                        WeOwes.WeOweAmount AS thisAmount
                        FROM WeOwes
                        WHERE WeOwes.WeOweDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Slush
                    // Slush negates SlushFund amounts and deposits and keeps bills, checks, bank
                    // debits and journal entries positive. For example, a 250 slush entry gives
                    // -250 and a 250 check coded to this account gives +250.
                    case "Slush":
                        // Every block here sends NULL as thisLedgerAccountID. The control lookup
                        // in the loop therefore works from the converted NULL for every row, not
                        // from each line's own account.
                        sql = @"SELECT 0 AS RecordID, SlushFund.RecordID AS thisKey, SlushFund.SlushDate AS thisDate, 
                        'Slush' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        SlushFund.VehicleID AS thisControlID, 
                        NULL AS thisMemo, SlushFund.SlushAmount *-1 AS thisAmount
                        FROM SlushFund
                        WHERE SlushFund.SlushDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, 
                        NULL AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Internal Labor Sales
                    // Internal Labor Sales negates LaborAmount for internal ROs in two blocks.
                    // 'Int RO' covers ROs whose WeOwe flag is 0 or NULL, and 'Mnt RO' covers those
                    // flagged 1. A 150 labor charge shows as -150 under whichever label applies,
                    // and deposits are negated too.
                    case "Internal Labor Sales":
                        // The bank debit block here is labelled 'Bank Debits' rather than 'Bank
                        // Debit', so that label appears in the Transaction column and its sort
                        // position within a date.
                        sql = @"SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount  AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 
                        'Bank Debits' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, 
                        NULL AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 0 AS RecordID, InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 
                        'Int RO' AS thisTransaction,
                        CONVERT(varchar(50),InternalROs.RoNumber) AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        InternalRos.VehicleID AS thisControlID, 
                        InternalROs.RoDescription AS thisMemo, 
                        InternalROs.LaborAmount *-1 AS thisAmount
                        FROM InternalROs
                        WHERE ISNULL(InternalROs.WeOwe,0) = 0
                        AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 0 AS RecordID, InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 
                        'Mnt RO' AS thisTransaction,
                        CONVERT(varchar(50),InternalROs.RoNumber) AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        InternalRos.VehicleID AS thisControlID, 
                        InternalROs.RoDescription AS thisMemo, 
                        InternalROs.LaborAmount *-1 AS thisAmount
                        FROM InternalROs
                        WHERE ISNULL(InternalROs.WeOwe,0) = 1
                        AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate

                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Internal Parts Sales
                    // Internal Parts Sales mirrors the labor branch, using PartsAmount instead. An
                    // RO with 90 in parts shows as -90 as either 'Int RO' or 'Mnt RO', depending
                    // on its WeOwe flag.
                    case "Internal Parts Sales":
                        // All blocks here send NULL as thisLedgerAccountID, so the control lookup
                        // in the loop does not vary from row to row within this account.
                        sql = @"SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, 
                        NULL AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, 
                        NULL AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 0 AS RecordID, InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 
                        'Int RO' AS thisTransaction,
                        CONVERT(varchar(50),InternalROs.RoNumber) AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        InternalROs.VehicleID AS thisControlID, 
                        InternalROs.RoDescription AS thisMemo, 
                        InternalROs.PartsAmount *-1 AS thisAmount
                        FROM InternalROs
                        WHERE ISNULL(InternalROs.WeOwe,0) = 0
                        AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 0 AS RecordID, InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 
                        'Mnt RO' AS thisTransaction,
                        CONVERT(varchar(50),InternalROs.RoNumber) AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        InternalROs.VehicleID AS thisControlID, 
                        InternalROs.RoDescription AS thisMemo, 
                        InternalROs.PartsAmount *-1 AS thisAmount
                        FROM InternalROs
                        WHERE ISNULL(InternalROs.WeOwe,0) = 1
                        AND InternalROs.RoDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region House Loan
                    // House Loan needs the interest total before the query runs, because the query
                    // reads it through @TotalHouseLoanInterest.
                    case "House Loan":
                        // daHouseLoan is created only for this branch.
                        dahl = new daHouseLoan();
                        // The interest for the same start and end dates as the query. It stays 0
                        // for every other branch.
                        financeCharges = dahl.GetTotalInterest(startDate, endDate);

                        // Loan payments are negated and joined to Deals by LoanID = DealID, so a
                        // payment with no matching deal is dropped. A final block with no FROM
                        // adds one 'House Int' row dated @EndDate for the interest total. For
                        // example, a 400 payment gives -400 and 60 of interest gives +60, so the
                        // balance ends 340 lower.
                        sql = @"SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.LedgerAccountID as thisLedgerAccountID, BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, CheckDetails.LedgerAccountID as thisLedgerAccountID, CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
                       
                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID as thisLedgerAccountID, BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.LedgerAccountID as thisLedgerAccountID, DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.LedgerAccountID as thisLedgerAccountID, JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                                  
                        UNION ALL                             
                        SELECT 0 AS RecordID, CAST(VehicleSaleHeader.VehicleID AS BINARY) AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 
                        'Veh Sale' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, Customers.BuyerLastName AS thisName, 
                        VehicleSaleDetails.LedgerAccountID as thisLedgerAccountID, VehicleSaleHeader.VehicleID AS thisControlID, ' ' AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID                
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        LEFT OUTER JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT 0 AS RecordID, h.PaymentID AS thisKey, h.PaymentDate AS thisDate, 'Payment' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, c.BuyerLastName AS thisName, NULL AS thisLedgerAccountID, h.LoanID AS thisControlID,
                        ' ' AS thisMemo, h.PaymentAmount * -1 AS thisAmount
                        FROM HouseLoanPayments h
                        INNER JOIN Deals d ON h.LoanID = d.DealID
                        LEFT OUTER JOIN Customers c ON d.CustomerID = c.CustomerID
                        WHERE h.PaymentDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT 0 AS RecordID, NULL AS thisKey, @EndDate AS thisDate, 
                        'House Int' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, NULL AS thisName, NULL AS thisLedgerAccountID, NULL AS thisControlID,
                        ' ' AS thisMemo, @TotalHouseLoanInterest AS thisAmount
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region House Loan Late Charges
                    // House Loan Late Charges negates each charge in the date range; the charges
                    // block filters only on ChargeDate. It sends the mapped late-charge income
                    // account as thisLedgerAccountID, so the control lookup in the loop uses that
                    // account's controlled-by setting for every charge row.
                    case "House Loan Late Charges":
                        // A 25 late charge shows as -25, while journal entries coded to the
                        // account keep their stored sign.
                        sql = @"SELECT lc.RecordID, lc.LoanID AS thisKey,
                        lc.ChargeDate AS thisDate, 
                        'Late Charge' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        NULL AS thisName, 
                        @LateChargeIncome AS thisLedgerAccountID,
                        lc.LoanID AS thisControlID,
                        NULL AS thisMemo, lc.Amount *-1 AS thisAmount 
                        FROM HouseLoanLateCharges lc
                        WHERE lc.ChargeDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey,JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region House Loan Exchange
                    // House Loan Exchange keeps payments positive, the reverse of the House Loan
                    // branch, and negates deposits coded to the account. A 400 payment therefore
                    // gives +400 here.
                    case "House Loan Exchange":
                        // The name is built as 'Last, First M' from the customer's middle initial.
                        // With SQL Server's default null handling, a NULL middle name or any other
                        // NULL part makes the whole name NULL, which shows as an empty string.
                        sql = @"SELECT 0 AS RecordID, h.PaymentID AS thisKey, h.PaymentDate AS thisDate,
                        'Payment' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, c.BuyerLastName + ', ' + c.BuyerFirstName + ' ' + LEFT(c.BuyerMiddleName,1) AS thisName,
                        @LedgerAccountID AS thisLedgerAccountID, h.LoanID AS thisControlID, '' AS thisMemo, 
                        h.PaymentAmount AS thisAmount
                        FROM HouseLoanPayments h
                        INNER JOIN Deals d ON h.LoanID = d.DealID
                        LEFT JOIN Customers c ON c.CustomerID = d.CustomerID
                        WHERE PaymentDate BETWEEN @StartDate AND @EndDate
                            
                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, 
                        DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName,
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey,JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Pack Income
                    // Pack Income negates each vehicle's nonzero Pack, dated by InDate. Vehicle
                    // Inventory adds the same packs with a positive sign, so a 300 pack shows as
                    // -300 here and +300 there.
                    case "Pack Income":
                        // The mapped pack income account is sent as thisLedgerAccountID, so every
                        // pack row resolves its control ID through that account's controlled-by
                        // setting.
                        sql = @"SELECT Vehicles.VehicleID AS RecordID, Vehicles.VehicleID AS thisKey,
                        Vehicles.InDate AS thisDate, 
                        'Pack' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        NULL AS thisName, 
                        @PackIncome AS thisLedgerAccountID,
                        Vehicles.VehicleID AS thisControlID,
                        NULL AS thisMemo, Vehicles.Pack *-1 AS thisAmount FROM Vehicles
                        WHERE Vehicles.InDate BETWEEN @StartDate AND @EndDate
                        AND Vehicles.Pack <>0

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey,JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument, JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Post-Dated Costs
                    // Post-Dated Costs reports activity that lands in vehicle inventory after
                    // endDate for vehicles delivered inside the range.
                    case "Post-Dated Costs":
                        // ledgerAccountID is replaced before the command is built.
                        // @LedgerAccountID and every ReverseSign call therefore use the vehicle
                        // inventory account, not the account the caller passed.
                        ledgerAccountID = LedgerAccountMapping.VehicleInventory;
                        // The running total starts at zero. The opening row was already added with
                        // the caller's value, so it still shows that figure.
                        beginningBalance = 0;

                        // Each block joins VehicleSaleHeader on the control or vehicle ID, keeps
                        // deliveries between the dates, and keeps documents dated after @EndDate.
                        // Amounts are negated except deposits, which keep their sign, so a 200
                        // bill dated after the range for a vehicle delivered within it gives -200.
                        // These blocks select no RecordID, which the loop never reads. Checks take
                        // the employee last name when VendorID is above 10000; 10000 itself takes
                        // the vendor name. Only ROs with WeOwe 0 or NULL are included.
                        sql = @"SELECT BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, BillDetails.LedgerAccountID AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount *-1 AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        INNER JOIN VehicleSaleHeader ON BillDetails.ControlID = VehicleSaleHeader.VehicleID
                        LEFT OUTER JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        AND BillHeader.BillDate > @EndDate
                        
                        UNION ALL 
                        SELECT CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        CASE 
                            WHEN CheckHeader.VendorID >10000 THEN Employees.LastName
                            ELSE Vendors.VendorName
                        END AS thisName,
                        CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount *-1 AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        INNER JOIN VehicleSaleHeader ON CheckDetails.ControlID = VehicleSaleHeader.VehicleID
                        LEFT OUTER JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        LEFT OUTER JOIN Employees ON CheckHeader.VendorID = Employees.EmployeeID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        AND CheckHeader.CheckDate > @EndDate
                       
                        UNION ALL 
                        SELECT BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount *-1 AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        INNER JOIN VehicleSaleHeader ON BankDebitDetails.ControlID = VehicleSaleHeader.VehicleID
                        LEFT OUTER JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        AND BankDebitHeader.BankDebitDate > @EndDate

                        UNION ALL 
                        SELECT DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName, DepositDetails.LedgerAccountID AS thisLedgerAccountID, 
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        INNER JOIN VehicleSaleHeader ON DepositDetails.ControlID = VehicleSaleHeader.VehicleID
                        LEFT OUTER JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        AND DepositHeader.DepositDate > @EndDate

                        UNION ALL 
                        SELECT JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount *-1 AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        INNER JOIN VehicleSaleHeader ON JournalEntryDetails.ControlID = VehicleSaleHeader.VehicleID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        AND JournalEntryHeader.EntryDate > @EndDate

                        UNION ALL 
                        SELECT SlushFund.RecordID AS thisKey, SlushFund.SlushDate AS thisDate, 'Slush' AS thisTransaction,
                        CONVERT(varchar(50),' ') AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        SlushFund.VehicleID AS thisControlID, 
                        NULL AS thisMemo, 
                        SlushFund.SlushAmount *-1  AS thisAmount
                        FROM SlushFund
                        INNER JOIN VehicleSaleHeader ON SlushFund.VehicleID = VehicleSaleHeader.VehicleID
                        WHERE VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate 
                        AND SlushFund.SlushDate > @EndDate

                        UNION ALL 
                        SELECT WeOwes.RecordID AS thisKey, WeOwes.WeOweDate AS thisDate, 'Mnt Agr' AS thisTransaction,
                        CONVERT(varchar(50),' ') AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        WeOwes.VehicleID AS thisControlID, 
                        NULL AS thisMemo, 
                        WeOwes.WeOweAmount *-1  AS thisAmount
                        FROM WeOwes
                        INNER JOIN VehicleSaleHeader ON WeOwes.VehicleID = VehicleSaleHeader.VehicleID
                        WHERE VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate 
                        AND WeOwes.WeOweDate > @EndDate                        

                        UNION ALL 
                        SELECT InternalROs.RecordID AS thisKey, InternalROs.RoDate AS thisDate, 'Int RO' AS thisTransaction,
                        CONVERT(varchar(50),InternalROs.RoNumber) AS thisDocument, NULL AS thisName, 
                        NULL AS thisLedgerAccountID,
                        InternalROs.VehicleID AS thisControlID, 
                        InternalROs.RoDescription AS thisMemo, 
                        (InternalROs.LaborAmount + InternalROs.PartsAmount) *-1 AS thisAmount
                        FROM InternalROs
                        INNER JOIN VehicleSaleHeader ON InternalROs.VehicleID = VehicleSaleHeader.VehicleID
                        WHERE VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        AND InternalROs.RoDate > @EndDate
                        AND ISNULL(InternalROs.WeOwe, 0) =0
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Payoffs
                    // Payoffs reads bills, checks, bank debits, journal entries and delivered
                    // vehicle sales with their stored signs and negates deposits. Check names come
                    // only from Vendors, and vehicle-sale rows keep the detail line's own
                    // ControlID and memo.
                    case "Payoffs":
                        // Vendors and Customers are LEFT joined throughout, so lines with unknown
                        // vendors or customers stay in the listing with NULL names rather than
                        // being dropped.
                        sql = @"SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                        'Bill' AS thisTransaction, CONVERT(varchar(50),BillHeader.BillNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        BillDetails.LedgerAccountID AS thisLedgerAccountID,
                        BillDetails.ControlID AS thisControlID,
                        BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                        INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                        LEFT JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                        WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                        AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                        'Check' AS thisTransaction, CONVERT(varchar(50),CheckHeader.CheckNumber) AS thisDocument,
                        Vendors.VendorName AS thisName, 
                        CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                        CheckDetails.ControlID AS thisControlID,
                        CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                        INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                        LEFT JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                        WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                        AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 
                        'Bank Debit' AS thisTransaction, 
                        CONVERT(varchar(50),BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                        BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                        BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                        BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                        INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                        LEFT JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                        WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                        AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                        'Deposit' AS thisTransaction, CONVERT(varchar(50),DepositHeader.DepositNumber) AS thisDocument,
                        Customers.BuyerLastName AS thisName,
                        DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                        DepositDetails.ControlID AS thisControlID,
                        DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                        INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                        LEFT JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                        WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                        AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                        UNION ALL 
                        SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                        'Aje' AS thisTransaction, CONVERT(varchar(50),' ') AS thisDocument,
                        JournalEntryHeader.EntryDescription AS thisName, 
                        JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                        JournalEntryDetails.ControlID AS thisControlID,
                        JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                        INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                        WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                        AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                                  
                        UNION ALL                             
                        SELECT VehicleSaleDetails.RecordID, VehicleSaleHeader.VehicleID AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 
                        'Veh Sale' AS thisTransaction, 
                        CONVERT(varchar(50),' ') AS thisDocument, Customers.BuyerLastName AS thisName, 
                        VehicleSaleDetails.LedgerAccountID AS thisLedgerAccountID,
                        VehicleSaleDetails.ControlID AS thisControlID, VehicleSaleDetails.Memo AS thisMemo,
                        VehicleSaleDetails.Amount AS thisAmount
                        FROM VehicleSaleHeader 
                        INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                        INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                        INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                        LEFT JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                        WHERE Vehicles.DeliveredStatus = 1
                        AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                        AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        
                        ORDER BY thisDate, thisTransaction";

                        break;
                    #endregion
                    #region Default
                    // The default query is used for any sum type not named above. It reads bills,
                    // checks, bank debits, journal entries, delivered vehicle sales and paychecks
                    // with stored signs, and negates deposits.
                    default:
                        // Check names follow the VendorID rule (below 10000 vendor, otherwise
                        // employee). Vehicle-sale rows take the header's vehicle ID as control ID.
                        // Paycheck rows use PaycheckHeader.BankID as thisKey and EmployeeID as
                        // control ID. The paycheck name is built with COALESCE, so missing parts
                        // become empty strings and the name is never NULL; a missing middle name
                        // leaves a trailing space.
                        sql = @"SELECT BillDetails.RecordID, BillHeader.BillID AS thisKey, BillHeader.BillDate AS thisDate, 
                            'Bill' AS thisTransaction, CONVERT(varchar(50), BillHeader.BillNumber) AS thisDocument,
                            Vendors.VendorName AS thisName, 
                            BillDetails.LedgerAccountID AS thisLedgerAccountID,
                            BillDetails.ControlID AS thisControlID,
                            BillDetails.Memo AS thisMemo, BillDetails.Amount AS thisAmount FROM BillHeader 
                            INNER JOIN BillDetails ON BillDetails.BillID = BillHeader.BillID
                            LEFT JOIN Vendors ON BillHeader.VendorID = Vendors.VendorID
                            WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                            AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
                        
                            UNION ALL 
                            SELECT CheckDetails.RecordID, CheckHeader.CheckID AS thisKey, CheckHeader.CheckDate AS thisDate, 
                            'Check' AS thisTransaction, CONVERT(varchar(50), CheckHeader.CheckNumber) AS thisDocument,
                            CASE
                                WHEN CheckHeader.VendorID <10000 THEN Vendors.VendorName
                                WHEN CheckHeader.VendorID >=10000 THEN Employees.LastName + ', ' + Employees.FirstName
                            END AS thisName,                            
                            CheckDetails.LedgerAccountID AS thisLedgerAccountID,
                            CheckDetails.ControlID AS thisControlID,
                            CheckDetails.Memo AS thisMemo, CheckDetails.Amount AS thisAmount FROM CheckHeader 
                            INNER JOIN CheckDetails ON CheckDetails.CheckID = CheckHeader.CheckID
                            LEFT JOIN Vendors ON CheckHeader.VendorID = Vendors.VendorID
                            LEFT JOIN Employees ON CheckHeader.VendorID = Employees.EmployeeID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate

                            UNION ALL 
                            SELECT BankDebitDetails.RecordID, BankDebitHeader.BankDebitID AS thisKey, BankDebitHeader.BankDebitDate AS thisDate, 
                            'Bank Debit' AS thisTransaction, 
                            CONVERT(varchar(50), BankDebitDetails.RefNumber) AS thisDocument, Vendors.VendorName AS thisName, 
                            BankDebitDetails.LedgerAccountID AS thisLedgerAccountID,
                            BankDebitDetails.ControlID AS thisControlID, BankDebitDetails.Memo AS thisMemo, 
                            BankDebitDetails.Amount AS thisAmount FROM BankDebitHeader 
                            INNER JOIN BankDebitDetails ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            LEFT JOIN Vendors ON BankDebitDetails.VendorID = Vendors.VendorID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                            AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate

                            UNION ALL 
                            SELECT DepositDetails.RecordID, DepositHeader.DepositID AS thisKey, DepositHeader.DepositDate AS thisDate, 
                            'Deposit' AS thisTransaction, CONVERT(varchar(50), DepositHeader.DepositNumber) AS thisDocument,
                            Customers.BuyerLastName AS thisName,
                            DepositDetails.LedgerAccountID AS thisLedgerAccountID,
                            DepositDetails.ControlID AS thisControlID,
                            DepositDetails.Memo AS thisMemo, DepositDetails.Amount *-1 AS thisAmount FROM DepositHeader 
                            INNER JOIN DepositDetails ON DepositDetails.DepositID = DepositHeader.DepositID
                            LEFT JOIN Customers ON DepositDetails.CustomerID = Customers.CustomerID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate

                            UNION ALL 
                            SELECT JournalEntryDetails.RecordID, JournalEntryHeader.EntryID AS thisKey, JournalEntryHeader.EntryDate AS thisDate, 
                            'Aje' AS thisTransaction, CONVERT(varchar(50), ' ') AS thisDocument,
                            JournalEntryHeader.EntryDescription AS thisName, 
                            JournalEntryDetails.LedgerAccountID AS thisLedgerAccountID,
                            JournalEntryDetails.ControlID AS thisControlID,
                            JournalEntryDetails.Memo AS thisMemo, JournalEntryDetails.Amount AS thisAmount FROM JournalEntryHeader 
                            INNER JOIN JournalEntryDetails ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                            WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                            AND JournalEntryHeader.EntryDate BETWEEN @StartDate AND @EndDate
                                  
                            UNION ALL                             
                            SELECT VehicleSaleDetails.RecordID, VehicleSaleHeader.VehicleID AS thisKey, VehicleSaleHeader.DeliveryDate AS thisDate, 
                            'Veh Sale' AS thisTransaction, 
                            CONVERT(varchar(50), ' ') AS thisDocument, Customers.BuyerLastName AS thisName, 
                            VehicleSaleDetails.LedgerAccountID AS thisLedgerAccountID,
                            VehicleSaleHeader.VehicleID AS thisControlID, VehicleSaleDetails.Memo AS thisMemo,
                            VehicleSaleDetails.Amount AS thisAmount
                            FROM VehicleSaleHeader 
                            INNER JOIN Deals ON VehicleSaleHeader.VehicleID = Deals.DealID
                            INNER JOIN VehicleSaleDetails ON VehicleSaleHeader.VehicleID = VehicleSaleDetails.VehicleID
                            INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                            LEFT JOIN Customers ON Deals.CustomerID = Customers.CustomerID
                            WHERE Vehicles.DeliveredStatus = 1
                            AND VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                            AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate
                        
                            UNION ALL                     
                            SELECT 0 AS RecordID, PaycheckHeader.BankID AS thisKey, PaycheckHeader.PayDate AS thisDate, 
                            'Paycheck' AS thisTransaction, CONVERT(varchar(50), PaycheckHeader.CheckNumber) AS thisDocument,
                            COALESCE(Employees.LastName, '') + ', ' + COALESCE(Employees.FirstName, '') + ' ' + COALESCE(Employees.MiddleName, '') AS thisName, 
                            PaycheckDetails.LedgerAccountID AS thisLedgerAccountID,
                            PaycheckHeader.EmployeeID AS thisControlID,
                            NULL AS thisMemo, PaycheckDetails.Amount AS thisAmount FROM PaycheckHeader 
                            INNER JOIN PaycheckDetails ON PaycheckDetails.PaycheckID = PaycheckHeader.PaycheckID
                            LEFT JOIN Employees ON PaycheckHeader.EmployeeID = Employees.EmployeeID
                            WHERE PaycheckDetails.LedgerAccountID = @LedgerAccountID
                            AND PaycheckHeader.PayDate BETWEEN @StartDate AND @EndDate
                            ORDER BY thisDate, thisTransaction";
                        break;
                    #endregion
                }

                // The command is built after the switch, so it uses whichever text the branch
                // chose and any ledgerAccountID the Post-Dated Costs branch reassigned.
                SqlCommand cmd     = new SqlCommand(sql, conn);
                // All seven parameters are added for every query. A query that does not reference
                // one leaves it unused, and that lets the blocks share parameter names across
                // branches.
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                // This is the possibly reassigned account ID, not necessarily the one the caller
                // passed.
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                // Non-zero only in the House Loan branch, where it becomes the 'House Int' row.
                cmd.Parameters.AddWithValue("@TotalHouseLoanInterest", financeCharges);
                // Read only by the Pack Income query, as the ledger account ID of its pack rows.
                cmd.Parameters.AddWithValue("@PackIncome", LedgerAccountMapping.PackIncome);
                // Read only by the late-charge query, as the ledger account ID of its charge rows.
                cmd.Parameters.AddWithValue("@LateChargeIncome", LedgerAccountMapping.HouseLoanLateCharges);
                // Read only by the Vehicle Inventory query's single post-dated adjustment row; 0
                // for every other branch.
                cmd.Parameters.AddWithValue("@PostDatedCosts", postDatedCosts);

                // Inner try: a failure while running the query or processing rows shows a message
                // box. Execution then continues to FillTempLedgerAccountDetail with whatever rows
                // were appended before the failure.
                try
                {
                    // The query result is loaded into dt1 before the loop starts. The loop then
                    // works on buffered rows while it makes its own lookups and ReverseSign calls.
                    SqlDataReader dr            = cmd.ExecuteReader();
                    DataTable dt1               = new DataTable();
                    dt1.Load(dr);
                    int thisKey;
                    DateTime thisDate;
                    string strThisDate;
                    string thisTransaction;
                    string thisDocument;
                    string thisName;
                    // Despite its name, this holds the row's ledger account ID
                    // (thisLedgerAccountID), which decides how the control ID is turned into text.
                    int thisControlGroup;
                    string thisControlID;
                    string thisMemo;
                    // The running total starts from beginningBalance, which is zero in the
                    // Post-Dated Costs branch.
                    decimal balance             = beginningBalance;
                    decimal thisAmount;
                    // One daLedger instance serves the controlled-by lookup for every row.
                    daLedger ledger             = new daLedger();

                    // Rows are processed in the query's ORDER BY order (date, then transaction
                    // label), so each balance reflects all earlier rows in that order.
                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {
                        // The document key goes through NullHandler before it is stored in
                        // PrimeKey.
                        thisKey             = NullHandler.ToInt32(dt1.Rows[i]["thisKey"]);
                        thisDate            = NullHandler.ToDateMin(dt1.Rows[i]["thisDate"]);
                        // The date is formatted with the current culture's short date pattern, so
                        // the time part is dropped from what is stored for detail rows.
                        strThisDate         = thisDate.ToShortDateString();
                        thisTransaction     = dt1.Rows[i]["thisTransaction"].ToString();
                        // The document number goes through NullHandler.MyToString, while name and
                        // memo use plain ToString, which gives an empty string for DBNull.
                        thisDocument        = NullHandler.MyToString(dt1.Rows[i]["thisDocument"]);
                        // DBNull.ToString() returns an empty string, so a NULL name becomes "".
                        thisName            = dt1.Rows[i]["thisName"].ToString();
                        // The row's ledger account ID, converted through NullHandler; many queries
                        // send NULL here.
                        thisControlGroup    = NullHandler.ToInt32(dt1.Rows[i]["thisLedgerAccountID"]);

                        // The controlled-by name of the row's account picks the lookup. Each case
                        // creates a new data-access object and makes one lookup per row, so a
                        // listing of 200 rows makes at least 200 control lookups.
                        switch (ledger.GetControlledByName(thisControlGroup))
                        {
                            // The control ID is treated as a vehicle ID and shown as its stock
                            // number.
                            case "Stock Number":
                                daVehicle veh   = new daVehicle();
                                thisControlID   = veh.GetStockNumber(NullHandler.ToInt32(dt1.Rows[i]["thisControlID"]));
                                break;

                            // The control ID is treated as a vendor ID and shown as the vendor's
                            // name.
                            case "Vendor":
                                daVendor ven    = new daVendor();
                                thisControlID   = ven.GetVendorName(NullHandler.ToInt32(dt1.Rows[i]["thisControlID"]));
                                break;

                            // The control ID is treated as an employee ID and shown as the
                            // employee's name.
                            case "Employee":
                                daEmployee emp  = new daEmployee();
                                thisControlID   = emp.GetEmployeeName(NullHandler.ToInt32(dt1.Rows[i]["thisControlID"]));
                                break;

                            // Any other controlled-by name, including one produced for a NULL
                            // account ID, falls back to the same stock-number lookup as 'Stock
                            // Number'.
                            default:
                                daVehicle veh2  = new daVehicle();
                                thisControlID   = veh2.GetStockNumber(NullHandler.ToInt32(dt1.Rows[i]["thisControlID"]));
                                break;
                        }
                        
                        // A NULL memo becomes an empty string.
                        thisMemo            = dt1.Rows[i]["thisMemo"].ToString();
                    
                        // Sign reversal is decided once per call by reverseSigns, not per row.
                        if(reverseSigns)
                        {
                            // ReverseSign receives the open connection and the possibly reassigned
                            // account ID, so it must run before conn is closed below.
                            thisAmount  = ReverseSign(conn, NullHandler.ToDecimal(dt1.Rows[i]["thisAmount"]), ledgerAccountID);
                        }
                        else 
                        {
                            // Without reversal, the amount is used exactly as the query signed it.
                            thisAmount  = NullHandler.ToDecimal(dt1.Rows[i]["thisAmount"]);
                        }
                    
                        // The balance is updated before the zero test, which loses nothing because
                        // adding zero leaves it unchanged. From a beginning balance of 1,000, rows
                        // of +250, 0 and -400 give balances of 1,250 and 850, with the zero row
                        // not shown.
                        balance     += thisAmount;

                        // Rows whose amount is zero after any reversal are left out of the
                        // listing.
                        if (thisAmount != 0)
                        {
                            DataRowCollection detailRows = dt.Rows;
                            // The ten values follow the column order defined at the top. Counter
                            // is 1 to mark a detail row, and the balance stored is the total after
                            // this row.
                            detailRows.Add(new object[] { thisKey, 
                                            strThisDate, 
                                            thisTransaction, 
                                            thisDocument,
                                            thisName,
                                            thisControlID, 
                                            thisMemo,
                                            thisAmount,
                                            balance,
                                            1
                                         });
                        }
                    }
                }
                catch (Exception err) { MessageBox.Show(err.Message); }

                // The complete table, opening row included, is passed on after the loop. This also
                // happens when the inner catch fired partway, in which case only the rows built so
                // far are passed; it runs after the connection work and before Close.
                FillTempLedgerAccountDetail(dt, startDate, endDate);
            }
            catch (Exception err) { MessageBox.Show(err.Message); }

            // Close runs after both catch blocks, so the connection is released whether or not an
            // error was caught.
            conn.Close();
            // The table is returned even after a caught error, holding whatever columns and rows
            // were built up to that point.
            return dt;
        }
        #endregion
        #endregion
    }
}

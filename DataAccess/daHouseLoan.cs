/*
 * Reads and writes house-loan payments, late charges and comments in SQL Server, and replays each
 * loan's ledger history to work out balances, payoffs, interest and delinquency. Most calculations
 * start from GetLoanTerms, which returns a deal's terms as a list read by position. They then read
 * every dated transaction for the loan through a UNION ALL query and walk the rows in date order,
 * with GetInterest charging simple daily interest for the days between consecutive rows. GetPayoff
 * and GetDelinquentAmount sit under the portfolio, late-charge, expected-payment and
 * total-interest reports, so one report may replay each loan's history several times. Methods that
 * query the database open their own connection and close it in finally; on an exception they show
 * its message in a MessageBox and return whatever they had built so far, so callers cannot tell a
 * failure from an empty result.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// A loan ID is the shared key of Vehicles.VehicleID and Deals.DealID. The same value appears
    /// as ControlID on ledger detail rows for the house-loan account, as LoanID on the payment and
    /// late-charge tables, and as the LoanID used for comments. Apart from the payment fields
    /// below, every method works only from its arguments and the database. A fresh instance, like
    /// the one GetTotalPayoffs creates, therefore gives the same results as this one.
    /// </summary>
    public class daHouseLoan
    {
        /// <summary>
        /// These fields hold the single payment this instance is editing. GetPayment fills
        /// PaymentDate, LoanID, PaymentMethod, CheckNumber and PaymentAmount from a
        /// HouseLoanPayments row, and SavePayment writes the same five back. Set them, directly or
        /// through the properties, before saving.
        /// </summary>
        DateTime _paymentDate;
        int _loanID;
        string _paymentMethod;
        string _checkNumber;
        decimal _paymentAmount;
        int _depositID;



        public DateTime PaymentDate
        {
            get { return _paymentDate; }
            set { _paymentDate = value; }
        }
        public int LoanID
        {
            get { return _loanID; }
            set { _loanID = value; }
        }
        public string PaymentMethod
        {
            get { return _paymentMethod; }
            set { _paymentMethod = value; }
        }
        public string CheckNumber
        {
            get { return _checkNumber; }
            set { _checkNumber = value; }
        }
        public decimal PaymentAmount
        {
            get { return _paymentAmount; }
            set { _paymentAmount = value; }
        }
        public int DepositID
        {
            get { return _depositID; }
            set { _depositID = value; }
        }

        /// <summary>
        /// Inserts a new payment when paymentID is 0 and otherwise updates the row with that ID,
        /// taking every value from the instance fields. An update naming an ID that no row has
        /// changes nothing and raises no error. A failure is shown in a MessageBox and not
        /// rethrown, so the caller gets no sign that the save did not happen.
        /// </summary>
        public void SavePayment(int paymentID)
        {
            string sql;


            // Each call builds its own connection from the shared connection string and closes it
            // in finally, so no connection state carries over between calls.
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                con.Open();

                // A zero ID marks a payment not yet stored; any other value is taken as an
                // existing PaymentID.
                if (paymentID == 0)
                {
                    sql = @"INSERT INTO HouseLoanPayments
                       (PaymentDate, LoanID, PaymentMethod, CheckNumber, PaymentAmount)
                       VALUES
                       (@PaymentDate, @LoanID, @PaymentMethod, @CheckNumber, @PaymentAmount)
                       SET @NewPaymentID = SCOPE_IDENTITY()";
                }
                else
                {
                    sql = @"UPDATE HouseLoanPayments
                          SET PaymentDate = @PaymentDate, LoanID = @LoanID,
                          PaymentMethod = @PaymentMethod, CheckNumber = @CheckNumber, 
                          PaymentAmount = @PaymentAmount
                          WHERE PaymentID = @PaymentID";
                }
                SqlCommand cmd = new SqlCommand(sql, con);

                // This output parameter receives the SCOPE_IDENTITY() value assigned at the end of
                // the INSERT batch.
                SqlParameter newPayment = new SqlParameter("@NewPaymentID", SqlDbType.Int);
                newPayment.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(newPayment);


                // Every parameter is added whichever statement was chosen. SQL Server accepts
                // parameters that a batch does not reference, so one list serves both the INSERT
                // and the UPDATE.
                cmd.Parameters.AddWithValue("@PaymentID", paymentID);
                cmd.Parameters.AddWithValue("@PaymentDate", _paymentDate);
                cmd.Parameters.AddWithValue("@LoanID", _loanID);
                // _paymentMethod and _checkNumber must not be null. A parameter whose Value is
                // null, rather than DBNull.Value, is treated as not supplied, the command fails,
                // and the failure lands in the catch below.
                cmd.Parameters.AddWithValue("@PaymentMethod", _paymentMethod);
                cmd.Parameters.AddWithValue("@CheckNumber", _checkNumber);
                cmd.Parameters.AddWithValue("@PaymentAmount", _paymentAmount);

                // The INSERT and the SCOPE_IDENTITY assignment run as one batch, so the identity
                // read is the one this insert produced.
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

        }

        /// <summary>
        /// Lists loans open on asOfDate, sorted by stock number. The portfolio, late-charge and
        /// payoff-total methods use it and read only LoanID from it. A loan qualifies when four
        /// conditions hold: its deal's loan date is on or before asOfDate, its vehicle is
        /// delivered, its FinanceType is 2, and its payoff date is empty or later than asOfDate.
        /// </summary>
        public DataTable GetActiveHouseLoans(DateTime asOfDate)
        {

            // Looks up the display name for each row's CustomerID. The LEFT JOIN keeps deals whose
            // customer row is missing, so their CustomerID arrives as DBNull and goes through
            // NullHandler.ToInt32 first.
            daCustomer da = new daCustomer();

            DataTable dt = new DataTable();
            dt.Columns.Add("LoanID", typeof(int));
            dt.Columns.Add("LoanDescription", typeof(string));
            dt.Columns.Add("CustomerName", typeof(string));
            dt.Columns.Add("StockNumber", typeof(string));

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                // VehicleID and DealID are the same key, so the vehicle ID is returned as the loan
                // ID. COALESCE substitutes 12/31/9999 for a missing payoff date, so a loan never
                // paid off always passes the "payoff after asOfDate" test. A loan whose payoff
                // date is on or before asOfDate is left out.
                string sql = @"SELECT v.VehicleID AS LoanID, v.StockNumber, c.CustomerID
                                FROM Vehicles v
                                INNER JOIN Deals d ON v.VehicleID = d.DealID
                                LEFT JOIN Customers c ON d.CustomerID = c.CustomerID
                                WHERE d.LoanDate <= @AsOfDate
                                AND v.DeliveredStatus = 1
                                AND d.FinanceType = 2   
                                AND COALESCE(d.HouseLoanPayoffDate, '12/31/9999') > @AsOfDate
                                ORDER BY v.StockNumber";

                SqlCommand cmd = new SqlCommand(sql, con);
                // One parameter serves both date tests: the loan date must be on or before it, and
                // the payoff date must be after it.
                cmd.Parameters.AddWithValue("@AsOfDate", asOfDate);

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    DataRow dataRow = dt.NewRow();
                    dataRow["LoanID"] = NullHandler.ToInt32(reader["LoanID"]);
                    // Builds a fixed-width label. The result of UtilityCode.Left(name, 25) is
                    // padded with spaces to at least 29 characters, followed by "  |  " and the
                    // stock number from MyPadRight at width 8. A 10-character name therefore gets
                    // 19 trailing spaces, so the separator lands in the same column on every row
                    // and a list lines up in a monospaced font.
                    dataRow["LoanDescription"] = Pelbeza.UtilityCode.Left(da.GetCustomerFullName(NullHandler.ToInt32(reader["CustomerID"])), 25).PadRight(29, Convert.ToChar(" "))
                        + "  |  " + Pelbeza.UtilityCode.MyPadRight(reader["StockNumber"].ToString(), 8);

                    dt.Rows.Add(dataRow);
                }
                reader.Close();
                cmd.Dispose();

            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return dt;

        }
        /// <summary>
        /// Same list and label format as GetActiveHouseLoans, but without the payoff-date
        /// condition. Loans already paid off by asOfDate are still included, as long as their loan
        /// date is on or before it.
        /// </summary>
        public DataTable GetAllHouseLoans(DateTime asOfDate)
        {

            daCustomer da = new daCustomer();

            DataTable dt = new DataTable();
            dt.Columns.Add("LoanID", typeof(int));
            dt.Columns.Add("LoanDescription", typeof(string));
            dt.Columns.Add("CustomerName", typeof(string));
            dt.Columns.Add("StockNumber", typeof(string));

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"SELECT v.VehicleID AS LoanID, v.StockNumber, c.CustomerID
                                FROM Vehicles v
                                INNER JOIN Deals d ON v.VehicleID = d.DealID
                                LEFT JOIN Customers c ON d.CustomerID = c.CustomerID
                                WHERE d.LoanDate <= @AsOfDate
                                AND v.DeliveredStatus = 1
                                AND d.FinanceType = 2   
                                ORDER BY v.StockNumber";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@AsOfDate", asOfDate);

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    DataRow dataRow = dt.NewRow();
                    dataRow["LoanID"] = NullHandler.ToInt32(reader["LoanID"]);
                    dataRow["LoanDescription"] = Pelbeza.UtilityCode.Left(da.GetCustomerFullName(NullHandler.ToInt32(reader["CustomerID"])), 25).PadRight(29, Convert.ToChar(" "))
                        + "  |  " + Pelbeza.UtilityCode.MyPadRight(reader["StockNumber"].ToString(), 8);

                    dt.Rows.Add(dataRow);
                }
                reader.Close();
                cmd.Dispose();

            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return dt;

        }

        /// <summary>
        /// Replays the loan's recorded history up to asOfDate into a schedule table. When the loan
        /// has terms it returns seven items: [0] the table, [1] the date of the most recent
        /// payment-like transaction (DateTime.MaxValue if none), [2] the balance with interest
        /// accrued to asOfDate, [3] the loan date, and [4] to [6] the sums of the Payment, Interest
        /// and Principal columns. If GetLoanTerms finds no row the list is empty. If the
        /// transaction query fails, the list also stays empty, because nothing is added before the
        /// reader loop ends.
        /// </summary>
        public ArrayList GetAmortSchedule(int loanID, DateTime asOfDate)
        {
            ArrayList returnedArray = new ArrayList();
            DataTable dt = new DataTable();

            // Positional terms list: [0] amount financed, [1] loan date and [3] annual rate as a
            // fraction. See GetLoanTerms for the full layout.
            ArrayList thisArray = GetLoanTerms(loanID);

            if (thisArray.Count > 0)
            {
                double amountFinanced = NullHandler.ToDouble(thisArray[0]);

                DateTime loanDate = NullHandler.ToDateMin(thisArray[1]);

                double effectiveRate = NullHandler.ToDouble(thisArray[3]);


                dt.Columns.Add("Date", typeof(DateTime));
                dt.Columns.Add("TransType", typeof(string));
                dt.Columns.Add("TransID", typeof(int));
                dt.Columns.Add("Payment", typeof(double));
                dt.Columns.Add("Interest", typeof(double));
                dt.Columns.Add("Principal", typeof(double));
                dt.Columns.Add("Balance", typeof(double));

                SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    con.Open();

                    // Collects every dated transaction up to and including asOfDate that moves
                    // this loan's balance. These are ledger detail lines on the house-loan account
                    // whose ControlID is the loan (bills, checks, bank debits, deposits, journal
                    // entries), negative vehicle-sale lines flipped to positive and labelled "Loan
                    // Consol", and late charges and payments keyed by LoanID. The TransType labels
                    // are the strings the loop below branches on, so renaming one here changes how
                    // its rows are treated. Rows are ordered by date only, so rows sharing a date
                    // come back in no guaranteed order.
                    string sql = @"SELECT bh.BillDate AS TransDate, 'Bill' AS TransType, 
                    bh.BillID AS TransID, bd.Amount AS TransAmount
                    FROM BillDetails bd
                    INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                    WHERE bd.LedgerAccountID = @LedgerAccountID
                    AND bd.ControlID = @ControlID
                    AND bh.BillDate <=@TransDate
                    
                    UNION ALL
                    SELECT ch.CheckDate AS TransDate, 'Check' AS TransType, 
                    ch.CheckID AS TransID, cd.Amount AS TransAmount
                    FROM CheckDetails cd
                    INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                    WHERE cd.LedgerAccountID = @LedgerAccountID
                    AND cd.ControlID = @ControlID
                    AND ch.CheckDate <=@TransDate
                    
                    UNION ALL 
                    SELECT bdh.BankDebitDate AS TransDate, 'Bank Debit' AS TransType, 
                    bdh.BankDebitID AS TransID, bdd.Amount AS TransAmount
                    FROM BankDebitDetails bdd
                    INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                    WHERE bdd.LedgerAccountID = @LedgerAccountID
                    AND bdd.ControlID = @ControlID
                    AND bdh.BankDebitDate <=@TransDate
                    
                    UNION ALL
                    SELECT dh.DepositDate AS TransDate, 'Deposit' AS TransType, 
                    dh.DepositID AS TransID, dd.Amount AS TransAmount
                    FROM DepositDetails dd
                    INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                    WHERE dd.LedgerAccountID = @LedgerAccountID
                    AND dd.ControlID = @ControlID
                    AND dh.DepositDate <=@TransDate
                    
                    UNION ALL
                    SELECT jh.EntryDate AS TransDate, 'Journal Entry' AS TransType, 
                    jh.EntryID AS TransID, jd.Amount AS TransAmount
                    FROM JournalEntryDetails jd
                    INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                    WHERE jd.LedgerAccountID = @LedgerAccountID
                    AND jd.ControlID = @ControlID
                    AND jh.EntryDate <=@TransDate
                    
                    UNION ALL
                    SELECT vh.DeliveryDate AS TransDate, 'Loan Consol' AS TransType, 
                    vh.VehicleID AS TransID, vd.Amount *-1 AS TransAmount
                    FROM VehicleSaleDetails vd
                    INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                    WHERE vd.LedgerAccountID = @LedgerAccountID
                    AND vd.ControlID = @ControlID
                    AND vd.Amount <0  
                    AND vh.DeliveryDate <=@TransDate                                  
                    
                    UNION ALL
                    SELECT hc.ChargeDate AS TransDate, 'Late Charge' AS TransType, 
                    hc.RecordID AS TransID, hc.Amount AS TransAmount
                    FROM HouseLoanLateCharges hc
                    WHERE hc.LoanID = @ControlID
                    ANd hc.ChargeDate <=@TransDate

                    UNION ALL
                    SELECT hl.PaymentDate AS TransDate, 'Payment' AS TransType, 
                    hl.PaymentID AS TransID, hl.PaymentAmount AS TransAmount
                    FROM HouseLoanPayments hl
                    WHERE hl.LoanID = @ControlID
                    ANd hl.PaymentDate <=@TransDate
                    ORDER BY TransDate";


                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                    // The same loan ID fills @ControlID for the ledger tables and for the LoanID
                    // filters on the late-charge and payment tables.
                    cmd.Parameters.AddWithValue("@ControlID", loanID);
                    cmd.Parameters.AddWithValue("@TransDate", asOfDate);

                    DataRow dr;

                    SqlDataReader reader = cmd.ExecuteReader();
                    // Interest for the first transaction runs from the loan date. After that,
                    // lastTransDate advances to each row's date, so every row charges interest
                    // only for the days since the previous row.
                    DateTime lastTransDate = loanDate;
                    // Stays DateTime.MaxValue unless a journal entry, payment, deposit, loan
                    // consolidation, bill, check or bank debit is read; late charges do not set
                    // it. It is returned as item [1], and GetPortfolio shows MaxValue as an empty
                    // last-payment date.
                    DateTime dateOfLastPaymentSinceFirstPayment = DateTime.MaxValue;
                    DateTime thisDate;
                    TimeSpan ts;

                    double numberOfDays = 0;
                    double thisAmount = 0;
                    double thisInterest = 0;
                    double thisPrincipal = 0;

                    double loanBalance = 0;

                    double totalPayments = 0;
                    double totalInterest = 0;
                    double totalPrincipal = 0;

                    loanBalance = amountFinanced;

                    // Opening row showing the amount financed on the loan date. Interest is left
                    // DBNull here, and this is the only row without it.
                    dr = dt.NewRow();
                    dr["Date"] = loanDate;
                    dr["TransType"] = "Amt Financed";
                    dr["TransID"] = loanID;
                    dr["Payment"] = 0;
                    dr["Principal"] = 0;
                    dr["Balance"] = loanBalance;
                    dt.Rows.Add(dr);

                    while (reader.Read())
                    {
                        dr = dt.NewRow();


                        thisDate = NullHandler.ToDateMin(reader["TransDate"]);
                        ts = thisDate.Subtract(lastTransDate);
                        // TotalDays is fractional when the two stored dates carry different times
                        // of day, so partial days earn interest too; dates with no time part give
                        // whole days.
                        numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                        thisAmount = NullHandler.ToDouble(reader["TransAmount"]);

                        // Balance-increasing row. The interest since the last row is added to the
                        // balance together with the amount, and Principal and Payment are both
                        // shown negative, so increases read as negative payments. Example at 12%
                        // with a 365-day year: a 25.00 charge 10 days after a balance of 9,798.64
                        // carries 32.22 interest. The balance becomes 9,855.86, Principal shows
                        // -57.22 and Payment shows -25.00.
                        if (reader["TransType"].ToString() == "Late Charge")
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                        }
                        else if (reader["TransType"].ToString() == "Journal Entry")
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                            dateOfLastPaymentSinceFirstPayment = thisDate;

                        }
                        else if (reader["TransType"].ToString() == "Payment"
                            || reader["TransType"].ToString() == "Deposit"
                            || reader["TransType"].ToString() == "Loan Consol")
                        {

                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = Math.Round(thisAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                            loanBalance -= thisPrincipal;

                            dateOfLastPaymentSinceFirstPayment = thisDate;

                        }
                        else
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                            dateOfLastPaymentSinceFirstPayment = thisDate;
                        }




                        // This must follow the branch. Each branch measured interest from the
                        // previous date, and the next row measures from this one.
                        lastTransDate = thisDate;

                        dr["Date"] = thisDate;
                        dr["TransType"] = NullHandler.MyToString(reader["TransType"]);
                        // TransID is the ID of the source document (bill, check, bank debit,
                        // deposit, journal entry, vehicle, charge record or payment), so IDs from
                        // different sources can repeat within one table.
                        dr["TransID"] = NullHandler.ToInt32(reader["TransID"]);
                        dr["Payment"] = thisAmount;
                        dr["Interest"] = thisInterest;
                        dr["Principal"] = thisPrincipal;
                        dr["Balance"] = loanBalance;
                        dt.Rows.Add(dr);

                        // Running totals of the displayed columns. Increases are stored as
                        // negative Payment and Principal, so those two totals are net of charges,
                        // while totalInterest includes the interest on every row.
                        totalPayments += thisAmount;
                        totalInterest += thisInterest;
                        totalPrincipal += thisPrincipal;

                    }
                    reader.Close();
                    returnedArray.Add(dt);
                    returnedArray.Add(dateOfLastPaymentSinceFirstPayment);

                    // When the last transaction comes before asOfDate, interest for the remaining
                    // days is folded into the returned balance. With a zero payment the principal
                    // is minus the interest, so subtracting it adds the interest. Example:
                    // 9,798.64 owed and 15 more days at 12% over 365 days add 48.33, returning
                    // 9,846.97. No table row is added for this step, so the returned balance can
                    // exceed the last Balance in the table.
                    if (lastTransDate < asOfDate)
                    {
                        thisDate = asOfDate;
                        ts = thisDate.Subtract(lastTransDate);
                        numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                        thisAmount = 0;

                        thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                        thisPrincipal = Math.Round(thisAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                        loanBalance -= thisPrincipal;
                    }


                    // Items [2] to [6]. Item [2] is the figure GetPortfolio rounds and compares
                    // with zero to detect a paid-off loan.
                    returnedArray.Add(loanBalance);
                    returnedArray.Add(loanDate);
                    returnedArray.Add(totalPayments);
                    returnedArray.Add(totalInterest);
                    returnedArray.Add(totalPrincipal);
                }
                catch (Exception ex)
                { MessageBox.Show(ex.Message); }
                finally
                {
                    con.Close();
                }
            }

            return returnedArray;

        }

        /// <summary>
        /// When the loan has terms, returns three items. [0] is the replayed balance as of the last
        /// transaction on or before asOfDate, plus pymt. [1] is that balance after pymt is applied
        /// as a payment on asOfDate. [2] is GetDelinquentAmount for asOfDate. No schedule table or
        /// totals are built, and an empty list comes back when GetLoanTerms finds no row.
        /// </summary>
        public ArrayList GetLoanBalancesIncludingThisPayment(int loanID, DateTime asOfDate, double pymt)
        {
            ArrayList returnedArray = new ArrayList();

            ArrayList thisArray = GetLoanTerms(loanID);

            if (thisArray.Count > 0)
            {
                double amountFinanced = NullHandler.ToDouble(thisArray[0]);

                DateTime loanDate = NullHandler.ToDateMin(thisArray[1]);

                double effectiveRate = NullHandler.ToDouble(thisArray[3]);

                SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    con.Open();


                    // Same sources and filters as GetAmortSchedule's query, except that journal
                    // entry amounts are negated here, which the branch below relies on.
                    string sql = @"SELECT bh.BillDate AS TransDate, 'Bill' AS TransType, 
                    bh.BillID AS TransID, bd.Amount AS TransAmount
                    FROM BillDetails bd
                    INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                    WHERE bd.LedgerAccountID = @LedgerAccountID
                    AND bd.ControlID = @ControlID
                    AND bh.BillDate <= @TransDate
                    
                    UNION ALL
                    SELECT ch.CheckDate AS TransDate, 'Check' AS TransType, 
                    ch.CheckID AS TransID, cd.Amount AS TransAmount
                    FROM CheckDetails cd
                    INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                    WHERE cd.LedgerAccountID = @LedgerAccountID
                    AND cd.ControlID = @ControlID
                    AND ch.CheckDate <= @TransDate
                    
                    UNION ALL 
                    SELECT bdh.BankDebitDate AS TransDate, 'Bank Debit' AS TransType, 
                    bdh.BankDebitID AS TransID, bdd.Amount AS TransAmount
                    FROM BankDebitDetails bdd
                    INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                    WHERE bdd.LedgerAccountID = @LedgerAccountID
                    AND bdd.ControlID = @ControlID
                    AND bdh.BankDebitDate <= @TransDate
                    
                    UNION ALL
                    SELECT dh.DepositDate AS TransDate, 'Deposit' AS TransType, 
                    dh.DepositID AS TransID, dd.Amount AS TransAmount
                    FROM DepositDetails dd
                    INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                    WHERE dd.LedgerAccountID = @LedgerAccountID
                    AND dd.ControlID = @ControlID
                    AND dh.DepositDate <= @TransDate
                    
                    UNION ALL
                    SELECT jh.EntryDate AS TransDate, 'Journal Entry' AS TransType, 
                    jh.EntryID AS TransID, jd.Amount *-1 AS TransAmount
                    FROM JournalEntryDetails jd
                    INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                    WHERE jd.LedgerAccountID = @LedgerAccountID
                    AND jd.ControlID = @ControlID
                    AND jh.EntryDate <= @TransDate
                    
                    UNION ALL
                    SELECT vh.DeliveryDate AS TransDate, 'Loan Consol' AS TransType, 
                    vh.VehicleID AS TransID, vd.Amount *-1 AS TransAmount
                    FROM VehicleSaleDetails vd
                    INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                    WHERE vd.LedgerAccountID = @LedgerAccountID
                    AND vd.ControlID = @ControlID
                    AND vd.Amount <0  
                    AND vh.DeliveryDate <= @TransDate                                  
                    
                    UNION ALL
                    SELECT hc.ChargeDate AS TransDate, 'Late Charge' AS TransType, 
                    hc.RecordID AS TransID, hc.Amount AS TransAmount
                    FROM HouseLoanLateCharges hc
                    WHERE hc.LoanID = @ControlID
                    ANd hc.ChargeDate <= @TransDate

                    UNION ALL
                    SELECT hl.PaymentDate AS TransDate, 'Payment' AS TransType, 
                    hl.PaymentID AS TransID, hl.PaymentAmount AS TransAmount
                    FROM HouseLoanPayments hl
                    WHERE hl.LoanID = @ControlID
                    ANd hl.PaymentDate <= @TransDate
                    ORDER BY TransDate";


                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                    cmd.Parameters.AddWithValue("@ControlID", loanID);
                    cmd.Parameters.AddWithValue("@TransDate", asOfDate);


                    SqlDataReader reader = cmd.ExecuteReader();
                    // The replay starts from the amount financed on the loan date, like the
                    // schedules, but keeps only the running balance.
                    DateTime lastTransDate = loanDate;
                    DateTime thisDate;
                    TimeSpan ts;

                    double numberOfDays = 0;
                    double thisAmount = 0;
                    double thisInterest = 0;
                    double thisPrincipal = 0;

                    double loanBalance = 0;

                    loanBalance = amountFinanced;

                    while (reader.Read())
                    {
                        thisDate = NullHandler.ToDateMin(reader["TransDate"]);
                        ts = thisDate.Subtract(lastTransDate);
                        numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                        thisAmount = NullHandler.ToDouble(reader["TransAmount"]);

                        // Journal entries arrive negated from this query. Treating them as
                        // payments subtracts round(-amount - interest), which adds the original
                        // amount plus interest, exactly as the increase branch of GetAmortSchedule
                        // does.
                        if (reader["TransType"].ToString() == "Payment"
                            || reader["TransType"].ToString() == "Deposit"
                            || reader["TransType"].ToString() == "Loan Consol"
                            || reader["TransType"].ToString() == "Journal Entry")
                        {

                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = Math.Round(thisAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                            loanBalance -= thisPrincipal;

                        }
                        else
                        {
                            // Bills, checks, bank debits and late charges: both the amount and the
                            // interest since the last row are added to the balance.
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = thisAmount;

                            loanBalance += thisAmount + thisInterest;

                        }

                        lastTransDate = thisDate;

                    }
                    reader.Close();

                    // pymt is added to the balance before [0] is taken, and that enlarged balance
                    // is the base for the interest and payment below. Example at 12% over 365
                    // days: a replayed balance of 9,798.64 and pymt of 300.00 give [0] =
                    // 10,098.64. Fifteen more days accrue 49.81, so the payment applies 250.19 and
                    // [1] = 9,848.45.
                    loanBalance += pymt;
                    returnedArray.Add(loanBalance);

                    thisDate = asOfDate;
                    // If the last transaction falls on asOfDate, the day count is 0, no interest
                    // is charged, and all of pymt goes to principal.
                    ts = thisDate.Subtract(lastTransDate);
                    numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                    thisAmount = pymt;

                    thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                    thisPrincipal = Math.Round(thisAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                    loanBalance -= thisPrincipal;
                    returnedArray.Add(loanBalance);

                    // Delinquency is worked out separately from the contract schedule and
                    // GetPayoff. It reflects pymt only if that payment is already stored with a
                    // date on or before asOfDate.
                    double delinquentAmount = GetDelinquentAmount(loanID, asOfDate);
                    returnedArray.Add(delinquentAmount);

                }
                catch (Exception ex)
                { MessageBox.Show(ex.Message); }
                finally
                {
                    con.Close();
                }
            }

            return returnedArray;

        }

        /// <summary>
        /// Builds the same history rows as GetAmortSchedule up to asOfDate, then appends projected
        /// payments of the contracted amount from the next scheduled date on or after today.
        /// Projection stops when the balance reaches zero or the dates pass the loan's term. When
        /// the loan has terms it returns eight items: [0] the table, [1] the balance left after the
        /// projection, [2] the loan date, [3] the term in periods, [4] the annual rate as a
        /// fraction, [5] the payment amount, [6] payments per year and [7] the amount financed. A
        /// non-zero [1] means the term ran out before the projected payments cleared the balance.
        /// </summary>
        public ArrayList GetRevisedAmortSchedule(int loanID, DateTime asOfDate)
        {
            ArrayList returnedArray = new ArrayList();
            DataTable dt = new DataTable();

            ArrayList thisArray = GetLoanTerms(loanID);

            if (thisArray.Count > 0)
            {
                double amountFinanced = NullHandler.ToDouble(thisArray[0]);

                DateTime loanDate = NullHandler.ToDateMin(thisArray[1]);
                // LoanTerm is a count of payment periods, not years; GetLoanTerms substitutes 1
                // when it is NULL.
                int loanTerm = NullHandler.ToInt32(thisArray[2]);

                double effectiveRate = NullHandler.ToDouble(thisArray[3]);

                int paymentsPerYear = NullHandler.ToInt32(thisArray[5]);
                double paymentAmount = NullHandler.ToDouble(thisArray[6]);

                // Date of the first contracted payment ([7]), used to find where the projection
                // resumes.
                DateTime firstPaymentDate = NullHandler.ToDateMin(thisArray[7]);



                dt.Columns.Add("Date", typeof(DateTime));
                dt.Columns.Add("TransType", typeof(string));
                dt.Columns.Add("TransID", typeof(int));
                dt.Columns.Add("Payment", typeof(double));
                dt.Columns.Add("Interest", typeof(double));
                dt.Columns.Add("Principal", typeof(double));
                dt.Columns.Add("Balance", typeof(double));

                SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    con.Open();

                    // Same query as GetAmortSchedule, with the same TransType labels the loop
                    // below branches on.
                    string sql = @"SELECT bh.BillDate AS TransDate, 'Bill' AS TransType, 
                    bh.BillID AS TransID, bd.Amount AS TransAmount
                    FROM BillDetails bd
                    INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                    WHERE bd.LedgerAccountID = @LedgerAccountID
                    AND bd.ControlID = @ControlID
                    AND bh.BillDate <=@TransDate
                    
                    UNION ALL
                    SELECT ch.CheckDate AS TransDate, 'Check' AS TransType, 
                    ch.CheckID AS TransID, cd.Amount AS TransAmount
                    FROM CheckDetails cd
                    INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                    WHERE cd.LedgerAccountID = @LedgerAccountID
                    AND cd.ControlID = @ControlID
                    AND ch.CheckDate <=@TransDate
                    
                    UNION ALL 
                    SELECT bdh.BankDebitDate AS TransDate, 'Bank Debit' AS TransType, 
                    bdh.BankDebitID AS TransID, bdd.Amount AS TransAmount
                    FROM BankDebitDetails bdd
                    INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                    WHERE bdd.LedgerAccountID = @LedgerAccountID
                    AND bdd.ControlID = @ControlID
                    AND bdh.BankDebitDate <=@TransDate
                    
                    UNION ALL
                    SELECT dh.DepositDate AS TransDate, 'Deposit' AS TransType, 
                    dh.DepositID AS TransID, dd.Amount AS TransAmount
                    FROM DepositDetails dd
                    INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                    WHERE dd.LedgerAccountID = @LedgerAccountID
                    AND dd.ControlID = @ControlID
                    AND dh.DepositDate <=@TransDate
                    
                    UNION ALL
                    SELECT jh.EntryDate AS TransDate, 'Journal Entry' AS TransType, 
                    jh.EntryID AS TransID, jd.Amount AS TransAmount
                    FROM JournalEntryDetails jd
                    INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                    WHERE jd.LedgerAccountID = @LedgerAccountID
                    AND jd.ControlID = @ControlID
                    AND jh.EntryDate <=@TransDate
                    
                    UNION ALL
                    SELECT vh.DeliveryDate AS TransDate, 'Loan Consol' AS TransType, 
                    vh.VehicleID AS TransID, vd.Amount *-1 AS TransAmount
                    FROM VehicleSaleDetails vd
                    INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                    WHERE vd.LedgerAccountID = @LedgerAccountID
                    AND vd.ControlID = @ControlID
                    AND vd.Amount <0  
                    AND vh.DeliveryDate <=@TransDate                                  
                    
                    UNION ALL
                    SELECT hc.ChargeDate AS TransDate, 'Late Charge' AS TransType, 
                    hc.RecordID AS TransID, hc.Amount AS TransAmount
                    FROM HouseLoanLateCharges hc
                    WHERE hc.LoanID = @ControlID
                    ANd hc.ChargeDate <=@TransDate

                    UNION ALL
                    SELECT hl.PaymentDate AS TransDate, 'Payment' AS TransType, 
                    hl.PaymentID AS TransID, hl.PaymentAmount AS TransAmount
                    FROM HouseLoanPayments hl
                    WHERE hl.LoanID = @ControlID
                    ANd hl.PaymentDate <=@TransDate
                    ORDER BY TransDate";


                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                    cmd.Parameters.AddWithValue("@ControlID", loanID);
                    cmd.Parameters.AddWithValue("@TransDate", asOfDate);

                    DataRow dr;

                    SqlDataReader reader = cmd.ExecuteReader();
                    DateTime lastTransDate = loanDate;
                    DateTime thisDate;
                    TimeSpan ts;

                    double numberOfDays = 0;
                    double thisAmount = 0;
                    double thisInterest = 0;
                    double thisPrincipal = 0;

                    double loanBalance = 0;

                    loanBalance = amountFinanced;

                    dr = dt.NewRow();
                    dr["Date"] = loanDate;
                    dr["TransType"] = "Amt Financed";
                    dr["TransID"] = loanID;
                    dr["Payment"] = 0;
                    dr["Principal"] = 0;
                    dr["Balance"] = loanBalance;
                    dt.Rows.Add(dr);

                    while (reader.Read())
                    {
                        dr = dt.NewRow();


                        thisDate = NullHandler.ToDateMin(reader["TransDate"]);
                        ts = thisDate.Subtract(lastTransDate);
                        numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                        thisAmount = NullHandler.ToDouble(reader["TransAmount"]);

                        // Same per-row rules as GetAmortSchedule. Late charges, journal entries,
                        // bills, checks and bank debits add their amount plus interest and show as
                        // negatives, while payments, deposits and loan consolidations pay interest
                        // first. No last-payment date is tracked here.
                        if (reader["TransType"].ToString() == "Late Charge")
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                        }
                        else if (reader["TransType"].ToString() == "Journal Entry")
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                        }
                        else if (reader["TransType"].ToString() == "Payment"
                            || reader["TransType"].ToString() == "Deposit"
                            || reader["TransType"].ToString() == "Loan Consol")
                        {

                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = Math.Round(thisAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                            loanBalance -= thisPrincipal;

                        }
                        else
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                        }




                        lastTransDate = thisDate;
                        lastTransDate = thisDate;

                        dr["Date"] = thisDate;
                        dr["TransType"] = NullHandler.MyToString(reader["TransType"]);
                        dr["TransID"] = NullHandler.ToInt32(reader["TransID"]);
                        dr["Payment"] = thisAmount;
                        dr["Interest"] = thisInterest;
                        dr["Principal"] = thisPrincipal;
                        dr["Balance"] = loanBalance;
                        dt.Rows.Add(dr);

                    }
                    reader.Close();

                    // The projection starts at the first scheduled date on or after today, not
                    // after asOfDate. Interest for the first projected row runs from the last
                    // recorded transaction, so any gap between them is charged in that one row.
                    thisDate = GetNextScheduledPaymentDate(firstPaymentDate, paymentsPerYear);

                    // Kept as today when paymentsPerYear is not 12, 26 or 52, because the switch
                    // below has no other cases.
                    DateTime loanPayoffDate = DateTime.Today;



                    // End of term counted from the loan date: in months for monthly loans,
                    // otherwise in 14-day or 7-day steps. Example: 26 payments per year and a term
                    // of 60 put the payoff date 840 days after the loan date.
                    switch (paymentsPerYear)
                    {
                        case 12:
                            loanPayoffDate = loanDate.AddMonths(loanTerm);
                            break;
                        case 26:
                            loanPayoffDate = loanDate.AddDays(14 * loanTerm);
                            break;
                        case 52:
                            loanPayoffDate = loanDate.AddDays(7 * loanTerm);
                            break;
                    }

                    // The loop stops when the balance reaches zero or the next date passes the
                    // payoff date. If the payment does not cover the interest, the principal is
                    // negative and the balance grows, so the date limit is what ends the loop.
                    while (loanBalance > 0)
                    {
                        if (thisDate <= loanPayoffDate)
                        {
                            dr = dt.NewRow();

                            ts = thisDate.Subtract(lastTransDate);
                            numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            // Principal is the contracted payment less interest, rounded to cents.
                            // It is applied only when at least one full payment is still owed.
                            thisPrincipal = Math.Round(paymentAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                            // When the balance is below one payment, the last row pays the balance
                            // and its interest, and the schedule ends.
                            if (loanBalance >= paymentAmount)
                            {
                                // This branch requires the balance to be at least one payment, and
                                // the principal is the payment less the interest. So, as long as
                                // the interest is not negative, a full payment cannot take the
                                // balance below zero.
                                loanBalance -= thisPrincipal;

                                dr["Date"] = thisDate;
                                dr["TransType"] = "Payment";
                                dr["Payment"] = paymentAmount;
                                dr["Interest"] = thisInterest;
                                dr["Principal"] = thisPrincipal;
                                dr["Balance"] = loanBalance;
                            }
                            else
                            {
                                dr["Date"] = thisDate;
                                dr["TransType"] = "Payment";
                                // Example: with 180.00 owed and 1.80 interest, the row shows
                                // Payment 181.80, Principal 180.00 and Balance 0. The loop ends
                                // because the balance is now 0.
                                dr["Payment"] = loanBalance + thisInterest;
                                dr["Interest"] = thisInterest;
                                dr["Principal"] = loanBalance;
                                dr["Balance"] = 0;
                                loanBalance = 0;
                            }
                            dt.Rows.Add(dr);

                            // Later projected rows measure interest from the previous projected
                            // date, one period at a time.
                            lastTransDate = thisDate;

                            // Each step starts from the previous scheduled date. Monthly steps use
                            // AddMonths, which clips to the month's last day, so a schedule on the
                            // 31st that passes through February continues on the 28th or 29th.
                            switch (paymentsPerYear)
                            {
                                case 12:
                                    thisDate = lastTransDate.AddMonths(1);
                                    break;
                                case 26:
                                    thisDate = lastTransDate.AddDays(14);
                                    break;
                                case 52:
                                    thisDate = lastTransDate.AddDays(7);
                                    break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    returnedArray.Add(dt);
                    returnedArray.Add(loanBalance);
                    returnedArray.Add(loanDate);
                    returnedArray.Add(loanTerm);
                    returnedArray.Add(effectiveRate);
                    returnedArray.Add(paymentAmount);
                    returnedArray.Add(paymentsPerYear);
                    returnedArray.Add(amountFinanced);
                }
                catch (Exception ex)
                { MessageBox.Show(ex.Message); }
                finally
                {
                    con.Close();
                }
            }

            return returnedArray;

        }
        /// <summary>
        /// History-only variant of GetRevisedAmortSchedule: the same rows up to asOfDate and the
        /// same eight-item layout, but no projected payments. Item [1] is the balance as of the
        /// last recorded transaction. Unlike GetAmortSchedule, no interest is accrued from that
        /// date to asOfDate.
        /// </summary>
        public ArrayList GetToDateAmortSchedule(int loanID, DateTime asOfDate)
        {
            ArrayList returnedArray = new ArrayList();
            DataTable dt = new DataTable();

            ArrayList thisArray = GetLoanTerms(loanID);

            if (thisArray.Count > 0)
            {
                double amountFinanced = NullHandler.ToDouble(thisArray[0]);

                DateTime loanDate = NullHandler.ToDateMin(thisArray[1]);
                int loanTerm = NullHandler.ToInt32(thisArray[2]);

                double effectiveRate = NullHandler.ToDouble(thisArray[3]);

                int paymentsPerYear = NullHandler.ToInt32(thisArray[5]);
                double paymentAmount = NullHandler.ToDouble(thisArray[6]);



                dt.Columns.Add("Date", typeof(DateTime));
                dt.Columns.Add("TransType", typeof(string));
                dt.Columns.Add("TransID", typeof(int));
                dt.Columns.Add("Payment", typeof(double));
                dt.Columns.Add("Interest", typeof(double));
                dt.Columns.Add("Principal", typeof(double));
                dt.Columns.Add("Balance", typeof(double));

                SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    con.Open();

                    string sql = @"SELECT bh.BillDate AS TransDate, 'Bill' AS TransType, 
                    bh.BillID AS TransID, bd.Amount AS TransAmount
                    FROM BillDetails bd
                    INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                    WHERE bd.LedgerAccountID = @LedgerAccountID
                    AND bd.ControlID = @ControlID
                    AND bh.BillDate <=@TransDate
                    
                    UNION ALL
                    SELECT ch.CheckDate AS TransDate, 'Check' AS TransType, 
                    ch.CheckID AS TransID, cd.Amount AS TransAmount
                    FROM CheckDetails cd
                    INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                    WHERE cd.LedgerAccountID = @LedgerAccountID
                    AND cd.ControlID = @ControlID
                    AND ch.CheckDate <=@TransDate
                    
                    UNION ALL 
                    SELECT bdh.BankDebitDate AS TransDate, 'Bank Debit' AS TransType, 
                    bdh.BankDebitID AS TransID, bdd.Amount AS TransAmount
                    FROM BankDebitDetails bdd
                    INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                    WHERE bdd.LedgerAccountID = @LedgerAccountID
                    AND bdd.ControlID = @ControlID
                    AND bdh.BankDebitDate <=@TransDate
                    
                    UNION ALL
                    SELECT dh.DepositDate AS TransDate, 'Deposit' AS TransType, 
                    dh.DepositID AS TransID, dd.Amount AS TransAmount
                    FROM DepositDetails dd
                    INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                    WHERE dd.LedgerAccountID = @LedgerAccountID
                    AND dd.ControlID = @ControlID
                    AND dh.DepositDate <=@TransDate
                    
                    UNION ALL
                    SELECT jh.EntryDate AS TransDate, 'Journal Entry' AS TransType, 
                    jh.EntryID AS TransID, jd.Amount AS TransAmount
                    FROM JournalEntryDetails jd
                    INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                    WHERE jd.LedgerAccountID = @LedgerAccountID
                    AND jd.ControlID = @ControlID
                    AND jh.EntryDate <=@TransDate
                    
                    UNION ALL
                    SELECT vh.DeliveryDate AS TransDate, 'Loan Consol' AS TransType, 
                    vh.VehicleID AS TransID, vd.Amount *-1 AS TransAmount
                    FROM VehicleSaleDetails vd
                    INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                    WHERE vd.LedgerAccountID = @LedgerAccountID
                    AND vd.ControlID = @ControlID
                    AND vd.Amount <0  
                    AND vh.DeliveryDate <=@TransDate                                  
                    
                    UNION ALL
                    SELECT hc.ChargeDate AS TransDate, 'Late Charge' AS TransType, 
                    hc.RecordID AS TransID, hc.Amount AS TransAmount
                    FROM HouseLoanLateCharges hc
                    WHERE hc.LoanID = @ControlID
                    ANd hc.ChargeDate <=@TransDate

                    UNION ALL
                    SELECT hl.PaymentDate AS TransDate, 'Payment' AS TransType, 
                    hl.PaymentID AS TransID, hl.PaymentAmount AS TransAmount
                    FROM HouseLoanPayments hl
                    WHERE hl.LoanID = @ControlID
                    ANd hl.PaymentDate <=@TransDate
                    ORDER BY TransDate";


                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                    cmd.Parameters.AddWithValue("@ControlID", loanID);
                    cmd.Parameters.AddWithValue("@TransDate", asOfDate);

                    DataRow dr;

                    SqlDataReader reader = cmd.ExecuteReader();
                    DateTime lastTransDate = loanDate;
                    DateTime thisDate;
                    TimeSpan ts;

                    double numberOfDays = 0;
                    double thisAmount = 0;
                    double thisInterest = 0;
                    double thisPrincipal = 0;

                    double loanBalance = 0;

                    loanBalance = amountFinanced;

                    dr = dt.NewRow();
                    dr["Date"] = loanDate;
                    dr["TransType"] = "Amt Financed";
                    dr["TransID"] = loanID;
                    dr["Payment"] = 0;
                    dr["Principal"] = 0;
                    dr["Balance"] = loanBalance;
                    dt.Rows.Add(dr);

                    while (reader.Read())
                    {
                        dr = dt.NewRow();


                        thisDate = NullHandler.ToDateMin(reader["TransDate"]);
                        ts = thisDate.Subtract(lastTransDate);
                        numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                        thisAmount = NullHandler.ToDouble(reader["TransAmount"]);

                        if (reader["TransType"].ToString() == "Late Charge")
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                        }
                        else if (reader["TransType"].ToString() == "Journal Entry")
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                        }
                        else if (reader["TransType"].ToString() == "Payment"
                            || reader["TransType"].ToString() == "Deposit"
                            || reader["TransType"].ToString() == "Loan Consol")
                        {

                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = Math.Round(thisAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                            loanBalance -= thisPrincipal;

                        }
                        else
                        {
                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            thisPrincipal = (thisAmount + thisInterest) * -1;

                            loanBalance += thisAmount + thisInterest;

                            thisAmount = thisAmount * -1;

                        }




                        lastTransDate = thisDate;
                        lastTransDate = thisDate;

                        dr["Date"] = thisDate;
                        dr["TransType"] = NullHandler.MyToString(reader["TransType"]);
                        dr["TransID"] = NullHandler.ToInt32(reader["TransID"]);
                        dr["Payment"] = thisAmount;
                        dr["Interest"] = thisInterest;
                        dr["Principal"] = thisPrincipal;
                        dr["Balance"] = loanBalance;
                        dt.Rows.Add(dr);

                    }
                    reader.Close();

                    returnedArray.Add(dt);
                    returnedArray.Add(loanBalance);
                    returnedArray.Add(loanDate);
                    returnedArray.Add(loanTerm);
                    returnedArray.Add(effectiveRate);
                    returnedArray.Add(paymentAmount);
                    returnedArray.Add(paymentsPerYear);
                    returnedArray.Add(amountFinanced);
                }
                catch (Exception ex)
                { MessageBox.Show(ex.Message); }
                finally
                {
                    con.Close();
                }
            }

            return returnedArray;

        }
        /// <summary>
        /// Returns the first date in the loan's payment cycle that falls on or after today,
        /// stepping one period at a time from dateOfFirstPayment. The first step is always taken,
        /// so the result is at least one period after dateOfFirstPayment even when that date is
        /// still in the future. For example, a biweekly loan whose first payment is 10 days away
        /// gives a date 24 days away. For paymentsPerYear other than 12, 26 or 52,
        /// dateOfFirstPayment is returned unchanged. The comparison uses DateTime.Today, so the
        /// result depends on when the method runs.
        /// </summary>
        public DateTime GetNextScheduledPaymentDate(DateTime dateOfFirstPayment, int paymentsPerYear)
        {
            DateTime resultDate = dateOfFirstPayment;
            switch (paymentsPerYear)
            {
                case 12:
                    resultDate = dateOfFirstPayment.AddMonths(1);

                    // Each monthly step starts from the previous result, so a day clipped by a
                    // short month stays clipped. For example, 31 January gives 28 or 29 February,
                    // and later months keep that day.
                    while (resultDate < DateTime.Today)
                    {
                        resultDate = resultDate.AddMonths(1);
                    }
                    break;
                case 26:
                    resultDate = dateOfFirstPayment.AddDays(14);

                    while (resultDate < DateTime.Today)
                    {
                        resultDate = resultDate.AddDays(14);
                    }
                    break;
                case 52:
                    resultDate = dateOfFirstPayment.AddDays(7);

                    while (resultDate < DateTime.Today)
                    {
                        resultDate = resultDate.AddDays(7);
                    }
                    break;
            }

            return resultDate;

        }
        /// <summary>
        /// Computes the contract schedule from the loan terms alone, ignoring recorded
        /// transactions. It lays out loanTerm payments of the contracted amount starting on the
        /// first payment date, each split into interest since the previous date and principal.
        /// Returns [0] the table, [1] the term, [2] the rate, [3] the payment and [4] payments per
        /// year. No query runs here except the one inside GetLoanTerms.
        /// </summary>
        public ArrayList GetOriginalAmortSchedule(int loanID)
        {
            ArrayList returnedArray = new ArrayList();

            // Expects a terms row. The indexing below runs outside the try, so an empty list from
            // GetLoanTerms raises ArgumentOutOfRangeException to the caller.
            ArrayList thisArray = GetLoanTerms(loanID);

            double amountFinanced = NullHandler.ToDouble(thisArray[0]);

            DateTime loanDate = NullHandler.ToDateMin(thisArray[1]);
            int loanTerm = NullHandler.ToInt32(thisArray[2]);

            double effectiveRate = NullHandler.ToDouble(thisArray[3]);

            int paymentsPerYear = NullHandler.ToInt32(thisArray[5]);
            double paymentAmount = NullHandler.ToDouble(thisArray[6]);

            DateTime firstPaymentDate = NullHandler.ToDateMin(thisArray[7]);
            double balloonPayment = 0;


            DataTable dt = new DataTable();
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("TransType", typeof(string));
            dt.Columns.Add("TransID", typeof(int));
            dt.Columns.Add("Payment", typeof(double));
            dt.Columns.Add("Interest", typeof(double));
            dt.Columns.Add("Principal", typeof(double));
            dt.Columns.Add("Balance", typeof(double));

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                DataRow dr;

                DateTime lastTransDate = loanDate;
                // Rows are dated from the contract's first payment date, so the first interval
                // runs DaysToFirstPayment days from the loan date.
                DateTime thisDate = firstPaymentDate;
                TimeSpan ts;

                double numberOfDays = 0;
                double thisInterest = 0;
                double thisPrincipal = 0;

                double loanBalance = 0;

                loanBalance = amountFinanced;

                dr = dt.NewRow();
                dr["Date"] = loanDate;
                dr["TransType"] = "Amt Financed";
                // TransID is 0 here, whereas the history schedules put the loan ID in this row.
                dr["TransID"] = 0;
                dr["Payment"] = 0;
                dr["Principal"] = 0;
                dr["Balance"] = loanBalance;
                dt.Rows.Add(dr);

                // Exactly loanTerm payment rows follow the opening row; a term of 0 or less leaves
                // the table with only the opening row.
                for (int a = 1; a <= loanTerm; a++)
                {
                    dr = dt.NewRow();

                    ts = thisDate.Subtract(lastTransDate);
                    numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                    thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                    // Example: 10,000.00 financed at 12% over 365 days, with the first payment 30
                    // days after the loan date and a payment of 300.00, gives interest 98.64,
                    // principal 201.36 and a balance of 9,798.64.
                    thisPrincipal = Math.Round(paymentAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                    loanBalance -= thisPrincipal;

                    dr["Date"] = thisDate;
                    dr["TransType"] = "Payment";
                    // The last row keeps the payment amount but absorbs what remains: the leftover
                    // balance, which may be negative, is added to principal, and interest becomes
                    // payment minus principal. Example: with 295.10 owed before the last payment,
                    // 2.95 interest on a 300.00 payment first gives principal 297.05 and balance
                    // -1.95. The row then shows principal 295.10, interest 4.90 and balance 0.
                    if (a < loanTerm)
                    {
                        dr["Payment"] = paymentAmount;
                        dr["Interest"] = thisInterest;
                        dr["Principal"] = thisPrincipal;
                        dr["Balance"] = loanBalance;
                    }
                    else
                    {
                        balloonPayment = paymentAmount;
                        thisPrincipal = thisPrincipal + loanBalance;
                        thisInterest = paymentAmount - thisPrincipal;
                        loanBalance = 0;

                        dr["Payment"] = balloonPayment;
                        dr["Interest"] = thisInterest;
                        dr["Principal"] = thisPrincipal;
                        dr["Balance"] = loanBalance;
                    }
                    dt.Rows.Add(dr);

                    lastTransDate = thisDate;

                    // Unlike GetRevisedAmortSchedule, every paymentsPerYear value other than 26
                    // and 52 steps monthly here, so an unexpected value still advances the dates.
                    switch (paymentsPerYear)
                    {
                        case 26:
                            thisDate = lastTransDate.AddDays(14);
                            break;
                        case 52:
                            thisDate = lastTransDate.AddDays(7);
                            break;
                        default:
                            thisDate = lastTransDate.AddMonths(1);
                            break;
                    }
                }

                returnedArray.Add(dt);
                returnedArray.Add(loanTerm);
                returnedArray.Add(effectiveRate);
                returnedArray.Add(paymentAmount);
                returnedArray.Add(paymentsPerYear);
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return returnedArray;

        }
        /// <summary>
        /// Lists the contracted payment dates and amounts without interest or balances, as rows
        /// numbered 1 to loanTerm starting at the first payment date. The result order differs from
        /// GetOriginalAmortSchedule: [0] amount financed, [1] the table, [2] term, [3] rate, [4]
        /// payment, [5] payments per year, [6] loan date. It needs a terms row for the same reason
        /// GetOriginalAmortSchedule does.
        /// </summary>
        public ArrayList GetPaymentsOnlySchedule(int loanID)
        {
            ArrayList returnedArray = new ArrayList();

            ArrayList thisArray = GetLoanTerms(loanID);

            double amountFinanced = NullHandler.ToDouble(thisArray[0]);

            DateTime loanDate = NullHandler.ToDateMin(thisArray[1]);

            int loanTerm = NullHandler.ToInt32(thisArray[2]);

            double effectiveRate = NullHandler.ToDouble(thisArray[3]);

            int paymentsPerYear = NullHandler.ToInt32(thisArray[5]);
            double paymentAmount = NullHandler.ToDouble(thisArray[6]);

            DateTime firstPaymentDate = NullHandler.ToDateMin(thisArray[7]);

            DataTable dt = new DataTable();
            dt.Columns.Add("Num", typeof(int));
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("Payment", typeof(double));

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {

                DataRow dr;

                DateTime lastTransDate = loanDate;
                DateTime thisDate = firstPaymentDate;

                // One row per contracted payment, each showing the contracted amount with no
                // adjustment to the last one.
                for (int a = 1; a <= loanTerm; a++)
                {
                    dr = dt.NewRow();
                    dr["Num"] = a;
                    dr["Date"] = thisDate;
                    dr["Payment"] = paymentAmount;

                    dt.Rows.Add(dr);

                    lastTransDate = thisDate;

                    switch (paymentsPerYear)
                    {
                        case 26:
                            thisDate = lastTransDate.AddDays(14);
                            break;
                        case 52:
                            thisDate = lastTransDate.AddDays(7);
                            break;
                        default:
                            thisDate = lastTransDate.AddMonths(1);
                            break;
                    }
                }

                returnedArray.Add(amountFinanced);
                returnedArray.Add(dt);
                returnedArray.Add(loanTerm);
                returnedArray.Add(effectiveRate);
                returnedArray.Add(paymentAmount);
                returnedArray.Add(paymentsPerYear);
                returnedArray.Add(loanDate);
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return returnedArray;

        }

        /// <summary>
        /// Returns the deal's terms as a positional list of raw column values, possibly DBNull,
        /// which every calculation in this class reads by index. The layout is [0] AmountFinanced,
        /// [1] LoanDate, [2] LoanTerm (1 when NULL), [3] EffectiveRate divided by 100, [4]
        /// DaysToFirstPayment, [5] PaymentsPerYear (12 when NULL), [6] Payment, [7] first payment
        /// date and [8] HouseLoanPayoffDate. The list is empty when the deal does not qualify or
        /// the query fails, which is what the Count checks elsewhere test. Changing this order
        /// means changing every index that reads it.
        /// </summary>
        public ArrayList GetLoanTerms(int loanID)
        {
            ArrayList returnedArray = new ArrayList();

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                // A deal qualifies only if its vehicle is delivered and its sale has at least one
                // detail line on the house-loan ledger account. The rate is stored as a percentage
                // and returned as a fraction, so 12 becomes 0.12. The first payment date is the
                // loan date plus DaysToFirstPayment days, and it is NULL when either part is NULL.
                string sql = @"SELECT dea.AmountFinanced,
                        dea.LoanDate, COALESCE(dea.LoanTerm, 1) AS LoanTerm, dea.HouseLoanPayoffDate,
                        dea.EffectiveRate/100 AS EffectiveRate,
                        dea.DaysToFirstPayment, COALESCE(dea.PaymentsPerYear, 12) AS PaymentsPerYear, dea.Payment,
                        DATEADD(day, dea.DaysToFirstPayment, dea.LoanDate) AS DateOfFirstPayment
                        FROM Deals dea
                        INNER JOIN VehicleSaleHeader vsh ON dea.DealID = vsh.VehicleID 
                        INNER JOIN VehicleSaleDetails vsd ON vsh.VehicleID = vsd.VehicleID
                        INNER JOIN Vehicles veh ON dea.DealID = veh.VehicleID
                        WHERE vsd.LedgerAccountID =@LedgerAccountID
                        AND dea.DealID = @DealID
                        AND veh.DeliveredStatus = 1";

                SqlCommand cmd = new SqlCommand(sql, con);

                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                cmd.Parameters.AddWithValue("@DealID", loanID);
                SqlDataReader reader = cmd.ExecuteReader();
                // One row is expected. If the sale has several detail lines on the account, each
                // adds nine more items, and callers read only the first nine.
                while (reader.Read())
                {
                    returnedArray.Add(reader["AmountFinanced"]);
                    returnedArray.Add(reader["LoanDate"]);
                    returnedArray.Add(reader["LoanTerm"]);
                    returnedArray.Add(reader["EffectiveRate"]);
                    returnedArray.Add(reader["DaysToFirstPayment"]);
                    returnedArray.Add(reader["PaymentsPerYear"]);
                    returnedArray.Add(reader["Payment"]);
                    returnedArray.Add(reader["DateOfFirstPayment"]);
                    returnedArray.Add(reader["HouseLoanPayoffDate"]);
                }
                reader.Close();

            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }
            return returnedArray;
        }

        /// <summary>
        /// Reads only the deal's rate, as a fraction, without the delivery and ledger-account
        /// conditions that GetLoanTerms applies. The value stays 0 if the query fails.
        /// </summary>
        public double GetEffectiveRate(int loanID)
        {
            double effectiveRate = 0;
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"SELECT dea.EffectiveRate/100 AS EffectiveRate
                               FROM Deals dea
                               WHERE dea.DealID = @DealID";

                SqlCommand cmd = new SqlCommand(sql, con);

                cmd.Parameters.AddWithValue("@DealID", loanID);
                effectiveRate = NullHandler.ToDouble(cmd.ExecuteScalar());


            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return effectiveRate;
        }
        /// <summary>
        /// Simple interest for a number of days. The annual rate is turned into a daily rate, and
        /// balance × daily rate × days is rounded to cents. Every schedule, payoff and delinquency
        /// figure in this class is built from calls to this method.
        /// </summary>
        public double GetInterest(double loanBalance, double numOfDaysSinceLastPayment, double effectiveRate)
        {
            double interest = 0;
            // The year length comes from the deal defaults on every call, and 0 falls back to 365.
            // With a 360-day year the daily rate for 12% rounds to 0.0003333, and 10,000.00 for 30
            // days gives 99.99.
            double yearLength = daDealDefaults.GetHouseFinancedYearLengthInDays();
            if (yearLength == 0)
            {
                yearLength = 365;
            }
            // The daily rate is rounded before multiplying: 0.12 / 365 = 0.000328767… becomes
            // 0.0003288. On 10,000.00 for 30 days this gives 98.64 rather than the 98.63 the
            // unrounded rate would give. Changing this rounding shifts cents throughout every
            // schedule, payoff and delinquency.
            effectiveRate = Math.Round(effectiveRate / yearLength, 7);

            // Rounding is to cents with midpoints away from zero, so 0.125 becomes 0.13 and -0.125
            // becomes -0.13. A negative balance or negative day count yields negative interest,
            // and zero days yields zero.
            interest = Math.Round(loanBalance * effectiveRate * numOfDaysSinceLastPayment, 2, MidpointRounding.AwayFromZero);


            return interest;
        }

        /// <summary>
        /// Estimates how far the loan is behind. It runs the contract schedule as if every payment
        /// had been made on its due date up to asOfDate, accrues interest to asOfDate, and compares
        /// that expected balance with the actual payoff from GetPayoff. It returns the excess of
        /// payoff over expected balance, for example 400.00 when 10,100.00 is owed against an
        /// expected 9,700.00. It returns 0 when the loan is ahead, when the first payment is not
        /// yet due, or when the amount financed is 0. There is no try block here, so an empty terms
        /// list throws to the caller.
        /// </summary>
        public double GetDelinquentAmount(int loanID, DateTime asOfDate)
        {
            double delinquentAmount = 0;

            // Starts from the amount financed ([0]). From here on, loanBalance is the balance the
            // contract schedule expects, not the recorded balance.
            ArrayList thisArray = GetLoanTerms(loanID);
            double loanBalance = NullHandler.ToDouble(thisArray[0]);

            DateTime loanStartDate = NullHandler.ToDateMin(thisArray[1]);

            double effectiveRate = NullHandler.ToDouble(thisArray[3]);

            // [4] DaysToFirstPayment: the first due date is the loan date plus this many days.
            double numberOfDaysToFirstPayment = NullHandler.ToDouble(thisArray[4]);

            int paymentsPerYear = NullHandler.ToInt32(thisArray[5]);

            double paymentAmount = NullHandler.ToDouble(thisArray[6]);

            DateTime lastTransDate;
            DateTime nextDate = loanStartDate.AddDays(numberOfDaysToFirstPayment);

            TimeSpan ts;

            double numberOfDays = 0;
            double thisInterest = 0;
            double thisPrincipal = 0;

            if (loanBalance != 0)
            {

                // The first scheduled payment is applied before the due-date test, with interest
                // for DaysToFirstPayment days. Unlike the history replays, the principal here is
                // not rounded to cents.
                thisPrincipal = loanBalance;
                thisInterest = GetInterest(loanBalance, numberOfDaysToFirstPayment, effectiveRate);
                thisPrincipal = paymentAmount - thisInterest;
                loanBalance -= thisPrincipal;
                double interveningLoanBalanceAdjustmentAmount = 0;

                // Before the first due date nothing can be overdue.
                if (loanStartDate.AddDays(numberOfDaysToFirstPayment) > asOfDate)
                {
                    delinquentAmount = 0;
                }
                else
                {

                    lastTransDate = loanStartDate.AddDays(numberOfDaysToFirstPayment);//calculates the delinquency from the first payment date
                    switch (paymentsPerYear)
                    {
                        case 12:
                            nextDate = Pelbeza.UtilityCode.OneMonthAfter(lastTransDate);
                            break;
                        case 26:
                            nextDate = lastTransDate.AddDays(14);
                            break;
                        case 52:
                            nextDate = lastTransDate.AddDays(7);
                            break;
                    }

                    // Each pass applies one scheduled payment dated nextDate, with interest since
                    // the previous due date, then moves to the following due date. A due date
                    // equal to asOfDate counts as already due.
                    while (nextDate <= asOfDate)
                    {


                        thisPrincipal = loanBalance;
                        ts = nextDate.Subtract(lastTransDate);
                        numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                        thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                        thisPrincipal = paymentAmount - thisInterest;
                        loanBalance -= thisPrincipal;

                        lastTransDate = nextDate;
                        switch (paymentsPerYear)
                        {
                            case 12:
                                nextDate = Pelbeza.UtilityCode.OneMonthAfter(lastTransDate);
                                break;
                            case 26:
                                nextDate = lastTransDate.AddDays(14);
                                break;
                            case 52:
                                nextDate = lastTransDate.AddDays(7);
                                break;
                        }

                        // Bills, checks, bank debits and journal entries posted from the due date
                        // just applied through the next one raise the expected balance. Late
                        // charges and payments are not part of this sum.
                        interveningLoanBalanceAdjustmentAmount = GetInterveningIncreasesToLoanBalance(loanID, lastTransDate, nextDate);

                        if (interveningLoanBalanceAdjustmentAmount != 0)
                        {

                            // Along with the increase, interest for half the days of the period
                            // just applied is added. Example at 12% over 365 days: with 9,500.00
                            // expected after a 31-day period and 120.00 of bills in the window,
                            // 9,500.00 × 0.0003288 × 15.5 = 48.42 is added, then the 120.00.
                            loanBalance += GetInterest(loanBalance, numberOfDays / 2, effectiveRate);
                   
                            loanBalance += interveningLoanBalanceAdjustmentAmount;

                        }

                    }

                    // The final stretch accrues interest from the last due date up to asOfDate.
                    nextDate = asOfDate;

                    ts = nextDate.Subtract(lastTransDate);
                    numberOfDays = NullHandler.ToDouble(ts.TotalDays);
                    thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                    loanBalance += thisInterest;

                    // A negative expected balance is raised to 0. Once the schedule says the loan
                    // should be paid off, the whole payoff counts as delinquent.
                    if (loanBalance < 0)
                        loanBalance = 0;

                    // GetPayoff replays the actual transactions to the same date, so the
                    // difference is the part of the real balance that the scheduled payments would
                    // already have removed.
                    double payoffAmount = GetPayoff(loanID, asOfDate);

                    // A payoff at or below the expected balance means the loan is on or ahead of
                    // schedule, which gives 0 and never a negative delinquency.
                    if (payoffAmount > loanBalance)
                    {
                        delinquentAmount = payoffAmount - loanBalance;
                    }
                    else
                        delinquentAmount = 0;
                }

            }
            return delinquentAmount;
        }

        /// <summary>
        /// Returns the smaller of the delinquency 10 days before asOfDate and the delinquency on
        /// asOfDate, so only an amount already overdue 10 days ago and still unpaid counts.
        /// Example: 400.00 ten days ago and 150.00 now give 150.00, while 0 ten days ago and 300.00
        /// now give 0. Each call replays the loan twice, through GetDelinquentAmount and GetPayoff.
        /// </summary>
        public double GetDelinquentAmountSubjectToLateCharge(int loanID, DateTime asOfDate)
        {
            double val;
            double delinquentAmount10DaysAgo = GetDelinquentAmount(loanID, asOfDate.AddDays(-10));
            double delinquentAmount = GetDelinquentAmount(loanID, asOfDate);
            val = delinquentAmount10DaysAgo;
            if (delinquentAmount10DaysAgo > delinquentAmount)
            {
                val = delinquentAmount;
            }

            return val;
        }

        /// <summary>
        /// Returns the net change to one loan's balance from transactions dated from startDate
        /// through endDate, excluding interest. Bills, checks, bank debits, journal entries, sale
        /// lines for delivered vehicles and late charges add to it, while deposits and payments are
        /// negated and subtract. Sale lines of either sign are summed here, not only the negative
        /// ones the schedules read.
        /// </summary>
        public double GetPrincipalActivity(int loanID, DateTime startDate, DateTime endDate)
        {
            double returnValue = 0;

            // Example: a 25.00 late charge and a 300.00 payment in range give 25.00 + (-300.00) =
            // -275.00. A branch with no rows sums to NULL; the outer SUM skips those and is NULL
            // only when every branch is. BETWEEN compares full date-times, so a row stamped later
            // in the day than endDate falls outside the range.
            string sql = @"SELECT SUM(sumTotal) FROM
                            (SELECT SUM(bd.Amount) AS sumTotal
                            FROM BillDetails bd
                            INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                            WHERE bd.LedgerAccountID = @LedgerAccountID
                            AND bd.ControlID = @ControlID
                            AND bh.BillDate BETWEEN @StartDate AND @EndDate
                        
                            UNION ALL
                            SELECT SUM(cd.Amount) AS sumTotal
                            FROM CheckDetails cd
                            INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                            WHERE cd.LedgerAccountID = @LedgerAccountID
                            AND cd.ControlID = @ControlID
                            AND ch.CheckDate BETWEEN @StartDate AND @EndDate
                            
                            UNION ALL 
                            SELECT SUM(bdd.Amount) AS sumTotal
                            FROM BankDebitDetails bdd
                            INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                            WHERE bdd.LedgerAccountID = @LedgerAccountID
                            AND bdd.ControlID = @ControlID
                            AND bdh.BankDebitDate BETWEEN @StartDate AND @EndDate
                            
                            UNION ALL
                            SELECT SUM(dd.Amount) *-1 AS sumTotal
                            FROM DepositDetails dd
                            INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                            WHERE dd.LedgerAccountID = @LedgerAccountID
                            AND dd.ControlID = @ControlID
                            AND dh.DepositDate BETWEEN @StartDate AND @EndDate
                            
                            UNION ALL
                            SELECT SUM(jd.Amount) AS sumTotal
                            FROM JournalEntryDetails jd
                            INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                            WHERE jd.LedgerAccountID = @LedgerAccountID
                            AND jd.ControlID = @ControlID
                            AND jh.EntryDate BETWEEN @StartDate AND @EndDate

                            UNION ALL
                            SELECT SUM(vd.Amount) AS sumTotal
                            FROM VehicleSaleDetails vd
                            INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                            INNER JOIN Vehicles ve ON vd.VehicleID = ve.VehicleID
                            WHERE vd.LedgerAccountID = @LedgerAccountID
                            AND vd.ControlID = @ControlID
                            AND ve.DeliveredStatus =1
                            AND vh.DeliveryDate BETWEEN @StartDate AND @EndDate
                                                       
                            UNION ALL
                            SELECT SUM(hc.Amount) AS sumTotal
                            FROM HouseLoanLateCharges hc
                            WHERE hc.LoanID = @ControlID
                            AND hc.ChargeDate BETWEEN @StartDate AND @EndDate

                            UNION ALL
                            SELECT SUM(hl.PaymentAmount) *-1 AS sumTotal
                            FROM HouseLoanPayments hl
                            WHERE hl.LoanID = @ControlID
                            AND hl.PaymentDate BETWEEN @StartDate AND @EndDate) AS tmp";

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());


            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                cmd.Parameters.AddWithValue("@ControlID", loanID);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                returnValue = NullHandler.ToDouble(cmd.ExecuteScalar());

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return returnValue;

        }
        /// <summary>
        /// Same sum as GetPrincipalActivity, taken over every loan. The ledger branches match only
        /// on the house-loan account, and the late-charge and payment branches take every row in
        /// the range. The result is returned as decimal for GetTotalInterest.
        /// </summary>
        public decimal GetTotalPrincipalActivity(DateTime startDate, DateTime endDate)
        {
            decimal returnValue = 0;

            string sql = @"SELECT SUM(sumTotal) FROM
                            (SELECT SUM(bd.Amount) AS sumTotal
                            FROM BillDetails bd
                            INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                            WHERE bd.LedgerAccountID = @LedgerAccountID
                            AND bh.BillDate BETWEEN @StartDate AND @EndDate
                        
                            UNION ALL
                            SELECT SUM(cd.Amount) AS sumTotal
                            FROM CheckDetails cd
                            INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                            WHERE cd.LedgerAccountID = @LedgerAccountID
                            AND ch.CheckDate BETWEEN @StartDate AND @EndDate
                            
                            UNION ALL 
                            SELECT SUM(bdd.Amount) AS sumTotal
                            FROM BankDebitDetails bdd
                            INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                            WHERE bdd.LedgerAccountID = @LedgerAccountID
                            AND bdh.BankDebitDate BETWEEN @StartDate AND @EndDate
                            
                            UNION ALL
                            SELECT SUM(dd.Amount) *-1 AS sumTotal
                            FROM DepositDetails dd
                            INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                            WHERE dd.LedgerAccountID = @LedgerAccountID
                            AND dh.DepositDate BETWEEN @StartDate AND @EndDate
                            
                            UNION ALL
                            SELECT SUM(jd.Amount) AS sumTotal
                            FROM JournalEntryDetails jd
                            INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                            WHERE jd.LedgerAccountID = @LedgerAccountID
                            AND jh.EntryDate BETWEEN @StartDate AND @EndDate

                            UNION ALL
                            SELECT SUM(vd.Amount) AS sumTotal
                            FROM VehicleSaleDetails vd
                            INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                            INNER JOIN Vehicles ve ON vd.VehicleID = ve.VehicleID
                            WHERE vd.LedgerAccountID = @LedgerAccountID
                            AND ve.DeliveredStatus =1
                            AND vh.DeliveryDate BETWEEN @StartDate AND @EndDate
                                                       
                            UNION ALL
                            SELECT SUM(hc.Amount) AS sumTotal
                            FROM HouseLoanLateCharges hc
                            WHERE hc.ChargeDate BETWEEN @StartDate AND @EndDate

                            UNION ALL
                            SELECT SUM(hl.PaymentAmount) *-1 AS sumTotal
                            FROM HouseLoanPayments hl
                            WHERE hl.PaymentDate BETWEEN @StartDate AND @EndDate) AS tmp";

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());


            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                returnValue = NullHandler.ToDecimal(cmd.ExecuteScalar());

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return returnValue;

        }

        /// <summary>
        /// Returns what is owed on payoffDate. It starts from the amount financed, replays every
        /// recorded increase and payment in date order from the loan date with interest between
        /// rows, then accrues interest up to payoffDate. It returns 0 when the loan has no terms
        /// row or payoffDate is before the loan date. If the query fails, it returns the balance
        /// reached so far.
        /// </summary>
        public double GetPayoff(int loanID, DateTime payoffDate)
        {
            double loanBalance = 0;

            ArrayList thisArray = GetLoanTerms(loanID);

            if (thisArray.Count != 0)
            {

                DateTime loanDate = NullHandler.ToDateMin(thisArray[1]);
                if (payoffDate >= loanDate)
                {

                    loanBalance = NullHandler.ToDouble(thisArray[0]);

                    double effectiveRate = NullHandler.ToDouble(thisArray[3]);

                    SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                    try
                    {
                        con.Open();


                        // Signs here are the reverse of the schedule queries. Amounts that raise
                        // the balance (bills, checks, bank debits, journal entries, late charges)
                        // are negated to negative, while deposits, payments and loan
                        // consolidations come out positive, so the loop decides by sign alone. A
                        // journal entry that lowers the balance therefore comes out positive and
                        // is applied as a payment.
                        string sql = @"SELECT bh.BillDate AS TransDate, 'Bill' AS TransType, bd.Amount *-1 AS TransAmount
                        FROM BillDetails bd
                        INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                        WHERE bd.LedgerAccountID = @LedgerAccountID
                        AND bd.ControlID = @ControlID
                        AND bh.BillDate <= @EndDate
                        
                        UNION ALL
                        SELECT ch.CheckDate AS TransDate, 'Check' AS TransType, cd.Amount * -1 AS TransAmount
                        FROM CheckDetails cd
                        INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                        WHERE cd.LedgerAccountID = @LedgerAccountID
                        AND cd.ControlID = @ControlID
                        AND ch.CheckDate <= @EndDate
                        
                        UNION ALL 
                        SELECT bdh.BankDebitDate AS TransDate, 'Bank Debit' AS TransType, bdd.Amount *-1 AS TransAmount
                        FROM BankDebitDetails bdd
                        INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                        WHERE bdd.LedgerAccountID = @LedgerAccountID
                        AND bdd.ControlID = @ControlID
                        AND bdh.BankDebitDate <= @EndDate
                        
                        UNION ALL
                        SELECT dh.DepositDate AS TransDate, 'Deposit' AS TransType, dd.Amount AS TransAmount
                        FROM DepositDetails dd
                        INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                        WHERE dd.LedgerAccountID = @LedgerAccountID
                        AND dd.ControlID = @ControlID
                        AND dh.DepositDate <= @EndDate
                        
                        UNION ALL
                        SELECT jh.EntryDate AS TransDate, 'Journal Entry' AS TransType, jd.Amount * -1 AS TransAmount
                        FROM JournalEntryDetails jd
                        INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                        WHERE jd.LedgerAccountID = @LedgerAccountID
                        AND jd.ControlID = @ControlID
                        AND jh.EntryDate <= @EndDate

                        UNION ALL
                        SELECT vh.DeliveryDate AS TransDate, 'Loan Consol' AS TransType, 
                        vd.Amount *-1 AS TransAmount
                        FROM VehicleSaleDetails vd
                        INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                        WHERE vd.LedgerAccountID = @LedgerAccountID
                        AND vd.ControlID = @ControlID
                        AND vh.DeliveryDate <= @EndDate
                        AND vd.Amount <0
                        
                        UNION ALL
                        SELECT hc.ChargeDate AS TransDate, 'Late Charge' AS TransType, 
                        hc.Amount *-1 AS TransAmount
                        FROM HouseLoanLateCharges hc
                        WHERE hc.LoanID = @ControlID
                        AND hc.ChargeDate <=@EndDate

                        UNION ALL
                        SELECT hl.PaymentDate AS TransDate, 'House Loan Payment' AS TransType, hl.PaymentAmount AS TransAmount
                        FROM HouseLoanPayments hl
                        WHERE hl.LoanID = @ControlID
                        AND hl.PaymentDate <= @EndDate
                        ORDER BY TransDate";


                        SqlCommand cmd = new SqlCommand(sql, con);
                        cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                        cmd.Parameters.AddWithValue("@ControlID", loanID);
                        cmd.Parameters.AddWithValue("@EndDate", payoffDate);

                        SqlDataReader reader = cmd.ExecuteReader();
                        // Interest on the first transaction runs from the loan date.
                        DateTime lastTransDate = loanDate;
                        DateTime thisDate;
                        TimeSpan ts;

                        double numberOfDays = 0;
                        double thisAmount = 0;
                        double thisInterest = 0;
                        double thisPrincipal = 0;

                        while (reader.Read())
                        {

                            thisDate = NullHandler.ToDateMin(reader["TransDate"]);
                            ts = thisDate.Subtract(lastTransDate);
                            numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                            thisAmount = NullHandler.ToDouble(reader["TransAmount"]);


                            // Negative rows raise the balance by their amount plus accrued
                            // interest. Zero and positive rows are applied as payments that cover
                            // interest first, so a zero amount still adds the interest to the
                            // balance.
                            if (thisAmount < 0)
                            {
                                thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                                thisPrincipal = thisAmount * -1;

                                loanBalance += thisPrincipal + thisInterest;

                            }
                            else
                            {
                                thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                                thisPrincipal = Math.Round(thisAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                                loanBalance -= thisPrincipal;

                            }

                            lastTransDate = thisDate;
                        }
                        reader.Close();

                        // Interest from the last transaction up to payoffDate is part of the
                        // payoff. Example: 9,798.64 owed and 15 more days at 12% over 365 days add
                        // 48.33, for a payoff of 9,846.97.
                        if (lastTransDate < payoffDate)
                        {
                            thisDate = payoffDate;
                            ts = thisDate.Subtract(lastTransDate);
                            numberOfDays = NullHandler.ToDouble(ts.TotalDays);
                            thisAmount = 0;

                            thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                            loanBalance += thisInterest;

                        }


                    }
                    catch (Exception ex)
                    { MessageBox.Show(ex.Message); }
                    finally
                    {
                        con.Close();
                    }
                }
            }
            return loanBalance;
        }
        /// <summary>
        /// Returns the interest accrued from the loan's last recorded transaction up to thisDate,
        /// leaving out the payment whose ID is thisPaymentID so that an existing payment being
        /// edited does not count against itself. Otherwise the replay matches GetPayoff. The result
        /// is 0 when the loan has no terms row, when thisDate is before the loan date, or when
        /// another transaction falls on thisDate itself. An ID that matches no payment excludes
        /// nothing.
        /// </summary>
        public double GetInterestDue(int loanID, DateTime thisDate, int thisPaymentID)
        {
            double interestDue = 0;

            ArrayList thisArray = GetLoanTerms(loanID);

            if (thisArray.Count != 0)
            {
                DateTime loanDate = NullHandler.ToDateMin(thisArray[1]);
                if (thisDate >= loanDate)
                {

                    double loanBalance = NullHandler.ToDouble(thisArray[0]);

                    double effectiveRate = NullHandler.ToDouble(thisArray[3]);

                    SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                    try
                    {
                        con.Open();


                        // Same query as GetPayoff, with one more condition that drops the payment
                        // whose ID is @PaymentID.
                        string sql = @"SELECT bh.BillDate AS TransDate, 'Bill' AS TransType, bd.Amount *-1 AS TransAmount
                        FROM BillDetails bd
                        INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                        WHERE bd.LedgerAccountID = @LedgerAccountID
                        AND bd.ControlID = @ControlID
                        AND bh.BillDate <= @EndDate
                        
                        UNION ALL
                        SELECT ch.CheckDate AS TransDate, 'Check' AS TransType, cd.Amount * -1 AS TransAmount
                        FROM CheckDetails cd
                        INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                        WHERE cd.LedgerAccountID = @LedgerAccountID
                        AND cd.ControlID = @ControlID
                        AND ch.CheckDate <= @EndDate
                        
                        UNION ALL 
                        SELECT bdh.BankDebitDate AS TransDate, 'Bank Debit' AS TransType, bdd.Amount *-1 AS TransAmount
                        FROM BankDebitDetails bdd
                        INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                        WHERE bdd.LedgerAccountID = @LedgerAccountID
                        AND bdd.ControlID = @ControlID
                        AND bdh.BankDebitDate <= @EndDate
                        
                        UNION ALL
                        SELECT dh.DepositDate AS TransDate, 'Deposit' AS TransType, dd.Amount AS TransAmount
                        FROM DepositDetails dd
                        INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                        WHERE dd.LedgerAccountID = @LedgerAccountID
                        AND dd.ControlID = @ControlID
                        AND dh.DepositDate <= @EndDate
                        
                        UNION ALL
                        SELECT jh.EntryDate AS TransDate, 'Journal Entry' AS TransType, jd.Amount * -1 AS TransAmount
                        FROM JournalEntryDetails jd
                        INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                        WHERE jd.LedgerAccountID = @LedgerAccountID
                        AND jd.ControlID = @ControlID
                        AND jh.EntryDate <= @EndDate

                        UNION ALL
                        SELECT vh.DeliveryDate AS TransDate, 'Loan Consol' AS TransType, 
                        vd.Amount *-1 AS TransAmount
                        FROM VehicleSaleDetails vd
                        INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                        WHERE vd.LedgerAccountID = @LedgerAccountID
                        AND vd.ControlID = @ControlID
                        AND vh.DeliveryDate <= @EndDate
                        AND vd.Amount <0
                        
                        UNION ALL
                        SELECT hc.ChargeDate AS TransDate, 'Late Charge' AS TransType, 
                        hc.Amount *-1 AS TransAmount
                        FROM HouseLoanLateCharges hc
                        WHERE hc.LoanID = @ControlID
                        AND hc.ChargeDate <=@EndDate

                        UNION ALL
                        SELECT hl.PaymentDate AS TransDate, 'House Loan Payment' AS TransType, hl.PaymentAmount AS TransAmount
                        FROM HouseLoanPayments hl
                        WHERE hl.LoanID = @ControlID
                        AND hl.PaymentDate <= @EndDate
                        AND hl.PaymentID <> @PaymentID
                        ORDER BY TransDate";


                        SqlCommand cmd = new SqlCommand(sql, con);
                        cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                        cmd.Parameters.AddWithValue("@ControlID", loanID);
                        cmd.Parameters.AddWithValue("@EndDate", thisDate);
                        cmd.Parameters.AddWithValue("@PaymentID", thisPaymentID);

                        SqlDataReader reader = cmd.ExecuteReader();
                        DateTime lastTransDate = loanDate;
                        DateTime myDate;
                        TimeSpan ts;

                        double numberOfDays = 0;
                        double thisAmount = 0;
                        double thisInterest = 0;
                        double thisPrincipal = 0;

                        while (reader.Read())
                        {

                            myDate = NullHandler.ToDateMin(reader["TransDate"]);
                            ts = myDate.Subtract(lastTransDate);
                            numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                            thisAmount = NullHandler.ToDouble(reader["TransAmount"]);


                            if (thisAmount < 0)
                            {
                                thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                                thisPrincipal = thisAmount * -1;

                                loanBalance += thisPrincipal + thisInterest;

                            }
                            else
                            {
                                thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                                thisPrincipal = Math.Round(thisAmount - thisInterest, 2, MidpointRounding.AwayFromZero);

                                loanBalance -= thisPrincipal;

                            }

                            lastTransDate = myDate;
                        }
                        reader.Close();

                        // Only this trailing interval's interest is returned; interest on earlier
                        // intervals has already been settled by the replay.
                        if (lastTransDate < thisDate)
                        {
                            myDate = thisDate;
                            ts = myDate.Subtract(lastTransDate);
                            numberOfDays = NullHandler.ToDouble(ts.TotalDays);
                            thisAmount = 0;

                            interestDue = GetInterest(loanBalance, numberOfDays, effectiveRate);

                        }


                    }
                    catch (Exception ex)
                    { MessageBox.Show(ex.Message); }
                    finally
                    {
                        con.Close();
                    }
                }
            }
            return interestDue;
        }

        /// <summary>
        /// Loads one payment into the instance fields for editing and a later SavePayment. Only the
        /// first row is read. If no payment has that ID, reading a column after Read returned false
        /// throws, the message is shown, and the fields keep their previous values.
        /// </summary>
        public void GetPayment(int paymentID)
        {
            string sql = @"SELECT * FROM HouseLoanPayments 
                            WHERE PaymentID = @PaymentID";


            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@PaymentID", paymentID);

                SqlDataReader reader = cmd.ExecuteReader();
                reader.Read();

                _paymentDate = NullHandler.ToDateMin(reader["PaymentDate"]);
                _loanID = NullHandler.ToInt32(reader["LoanID"]);
                _paymentMethod = reader["PaymentMethod"].ToString();
                _checkNumber = reader["CheckNumber"].ToString();
                _paymentAmount = NullHandler.ToDecimal(reader["PaymentAmount"]);

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }
        }

        /// <summary>
        /// Returns the contracted payment from the deal, read without the conditions GetLoanTerms
        /// applies.
        /// </summary>
        public decimal GetExpectedPayment(int loanID)
        {
            decimal retVal = 0;
            string sql = "SELECT Payment FROM Deals WHERE DealID = @DealID";

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@DealID", loanID);

                retVal = NullHandler.ToDecimal(cmd.ExecuteScalar());
                cmd.Dispose();

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return retVal;
        }


        /// <summary>
        /// Steps backwards through payment IDs across all loans, for record navigation. An argument
        /// of 0 yields the highest ID in the table, and any other value yields the largest ID below
        /// it. ExecuteScalar takes the first row of the ordered result, so the descending sort is
        /// what picks the nearest one. When nothing is lower, the scalar is null and
        /// NullHandler.ToInt32 converts it.
        /// </summary>
        public int GetPreviousPaymentID(int paymentID)
        {

            int retVal = 0;
            string sql;

            if (paymentID == 0)
            {
                // An argument of 0 starts navigation from the newest payment. @PaymentID is still
                // added below, and this statement simply does not reference it.
                sql = "SELECT TOP 1 PaymentID FROM HouseLoanPayments ORDER BY PaymentID DESC";
            }
            else
            {
                sql = "SELECT PaymentID FROM HouseLoanPayments WHERE PaymentID < @PaymentID ORDER BY PaymentID DESC";
            }

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@PaymentID", paymentID);

                retVal = NullHandler.ToInt32(cmd.ExecuteScalar());

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return retVal;

        }

        /// <summary>
        /// Returns the loan that a payment belongs to.
        /// </summary>
        public int GetLoanID(int paymentID)
        {

            int retVal = 0;
            string sql = @"SELECT LoanID FROM HouseLoanPayments 
                            WHERE PaymentID = @PaymentID";


            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@PaymentID", paymentID);

                retVal = NullHandler.ToInt32(cmd.ExecuteScalar());

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return retVal;
        }
       
        /// <summary>
        /// Builds the label for a payment's loan with the stock number first: the stock number
        /// through MyPadRight at width 8, then "  |  ", then the customer's name. This is the
        /// reverse of the order GetActiveHouseLoans uses. It returns an empty string when the
        /// payment is not found, because reading columns after a failed Read throws and lands in
        /// the catch.
        /// </summary>
        public string GetLoanDescriptionFromPaymentID(int paymentID)
        {
            string retVal = "";
            daCustomer da = new daCustomer();
            string sql = @"SELECT v.StockNumber, c.CustomerID
                          FROM Vehicles v
                          INNER JOIN Deals d ON v.VehicleID = d.DealID
                          LEFT JOIN Customers c ON d.CustomerID = c.CustomerID
                          INNER JOIN HouseLoanPayments h ON v.VehicleID = h.LoanID
                          WHERE h.PaymentID = @PaymentID";


            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@PaymentID", paymentID);
                SqlDataReader reader = cmd.ExecuteReader();
                reader.Read();

                retVal = Pelbeza.UtilityCode.MyPadRight(reader["StockNumber"].ToString(), 8) + "  |  " + da.GetCustomerFullName(NullHandler.ToInt32(reader["CustomerID"]));
                reader.Close();
                cmd.Dispose();

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return retVal;

        }

        /// <summary>
        /// Builds the same label from a loan ID. The LEFT JOIN to payments can repeat the vehicle
        /// row once per payment, but only the first row is read, and a loan with no payments still
        /// matches.
        /// </summary>
        public string GetLoanDescriptionFromLoanID(int loanID)
        {
            string retVal = "";
            daCustomer da = new daCustomer();
            string sql = @"SELECT v.StockNumber, c.CustomerID
                          FROM Vehicles v
                          INNER JOIN Deals d ON v.VehicleID = d.DealID
                          LEFT JOIN Customers c ON d.CustomerID = c.CustomerID
                          LEFT JOIN HouseLoanPayments h ON v.VehicleID = h.LoanID
                          WHERE v.VehicleID = @LoanID";


            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LoanID", loanID);
                SqlDataReader reader = cmd.ExecuteReader();
                reader.Read();

                retVal = Pelbeza.UtilityCode.MyPadRight(reader["StockNumber"].ToString(), 8) + "  |  " + da.GetCustomerFullName(NullHandler.ToInt32(reader["CustomerID"]));
                reader.Close();
                cmd.Dispose();

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return retVal;

        }

        /// <summary>
        /// Returns the next higher payment ID across all loans. An argument of 0 returns 0 without
        /// a query, unlike GetPreviousPaymentID, where 0 means starting from the newest.
        /// </summary>
        public int GetNextPaymentID(int paymentID)
        {
            int retVal = 0;
            if (paymentID != 0)
            {
                string sql = @"SELECT TOP 1 PaymentID FROM HouseLoanPayments
                        WHERE PaymentID > @PaymentID
                        ORDER BY PaymentID";


                SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    con.Open();

                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@PaymentID", paymentID);

                    retVal = NullHandler.ToInt32(cmd.ExecuteScalar());
                }


                catch (Exception ex)
                { MessageBox.Show(ex.Message); }
                finally
                {
                    con.Close();
                }
            }
            return retVal;

        }

        /// <summary>
        /// Derives interest earned across the portfolio between startDate and endDate from balances
        /// rather than by summing interest rows. It takes the change in total payoffs from the day
        /// before startDate to endDate and subtracts the net principal activity in the range,
        /// leaving the interest. Example: payoffs of 100,000.00 before and 101,500.00 at the end,
        /// with 200.00 of net increases, give 1,300.00 of interest. Each total replays every active
        /// loan, so this costs two full payoff runs.
        /// </summary>
        public decimal GetTotalInterest(DateTime startDate, DateTime endDate)
        {
            decimal retVal = 0;
            // The opening point is the day before startDate, so transactions dated on startDate
            // fall inside the principal-activity range rather than in the opening payoff.
            decimal payoffBeforeStartDate = GetTotalPayoffs(startDate.AddDays(-1));
            decimal payoffAfterEndDate = GetTotalPayoffs(endDate);
            retVal = payoffAfterEndDate - payoffBeforeStartDate - GetTotalPrincipalActivity(startDate, endDate);

            return retVal;

        }

        /// <summary>
        /// Sums GetPayoff in double for every loan that GetActiveHouseLoans lists on asOfDate, and
        /// converts the total to decimal at the end.
        /// </summary>
        public decimal GetTotalPayoffs(DateTime asOfDate)
        {
            double totalPayoffs = 0;
            int thisID = 0;
            double thisPayoff = 0;
            // Only loans listed as active on asOfDate are summed, so a loan with a payoff date on
            // or before asOfDate is left out.
            DataTable dt = GetActiveHouseLoans(asOfDate);
            // A second instance makes the payoff calls; with no shared state this gives the same
            // result as calling GetPayoff on this instance.
            daHouseLoan da = new daHouseLoan();
            for (int a = 0; a < dt.Rows.Count; a++)
            {
                thisID = NullHandler.ToInt32(dt.Rows[a]["LoanID"]);
                thisPayoff = da.GetPayoff(thisID, asOfDate);
                totalPayoffs += thisPayoff;
            }

            return (decimal)totalPayoffs;

        }

        /// <summary>
        /// Adds up the interest charged on each interval between transactions dated from startDate
        /// through endDate, plus the interval from the last one to endDate. If the loan starts
        /// after startDate, the window begins at the loan date and the opening balance is GetPayoff
        /// on that date; otherwise the opening balance is the amount financed. Every row is applied
        /// the same way whatever its type: its interest is added to the total, and the balance
        /// falls by amount minus interest.
        /// </summary>
        public double GetInterestBetweenTwoDates(int loanID, DateTime startDate, DateTime endDate)
        {
            double returnedValue = 0;
            DateTime loanDate;
            double loanBalance;

            ArrayList thisArray = GetLoanTerms(loanID);

            if (thisArray.Count != 0)
            {
                loanDate = NullHandler.ToDateMin(thisArray[1]);
                loanBalance = NullHandler.ToDouble(thisArray[0]);
                if (loanDate > startDate)
                {
                    startDate = loanDate;
                    loanBalance = GetPayoff(loanID, startDate);
                }
                double effectiveRate = NullHandler.ToDouble(thisArray[3]);

                SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    con.Open();


                    string sql = @"SELECT bh.BillDate AS TransDate, 'Bill' AS TransType, bd.Amount AS TransAmount
                        FROM BillDetails bd
                        INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                        WHERE bd.LedgerAccountID = @LedgerAccountID
                        AND bh.BillDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT ch.CheckDate AS TransDate, 'Check' AS TransType, cd.Amount AS TransAmount
                        FROM CheckDetails cd
                        INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                        WHERE cd.LedgerAccountID = @LedgerAccountID
                        AND ch.CheckDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL 
                        SELECT bdh.BankDebitDate AS TransDate, 'Bank Debit' AS TransType, bdd.Amount AS TransAmount
                        FROM BankDebitDetails bdd
                        INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                        WHERE bdd.LedgerAccountID = @LedgerAccountID
                        AND bdh.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT dh.DepositDate AS TransDate, 'Deposit' AS TransType, dd.Amount * -1 AS TransAmount
                        FROM DepositDetails dd
                        INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                        WHERE dd.LedgerAccountID = @LedgerAccountID
                        AND dh.DepositDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT jh.EntryDate AS TransDate, 'Journal Entry' AS TransType, jd.Amount AS TransAmount
                        FROM JournalEntryDetails jd
                        INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                        WHERE jd.LedgerAccountID = @LedgerAccountID
                        AND jh.EntryDate BETWEEN @StartDate AND @EndDate
                        
                        UNION ALL
                        SELECT vh.DeliveryDate AS TransDate, 'Loan Consol' AS TransType, 
                        vd.Amount *-1 AS TransAmount
                        FROM VehicleSaleDetails vd
                        INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                        WHERE vd.LedgerAccountID = @LedgerAccountID
                        AND vd.ControlID = @ControlID
                        AND vd.Amount <0  
                        AND vh.DeliveryDate BETWEEN @StartDate AND @EndDate                       

                        UNION ALL
                        SELECT hc.ChargeDate AS TransDate, 'Late Charge' AS TransType, 
                        hc.Amount AS TransAmount
                        FROM HouseLoanLateCharges hc
                        WHERE hc.ChargeDate BETWEEN @StartDate AND @EndDate

                        UNION ALL
                        SELECT hl.PaymentDate AS TransDate, 'Payment' AS TransType, hl.PaymentAmount AS TransAmount
                        FROM HouseLoanPayments hl
                        WHERE hl.PaymentDate BETWEEN @StartDate AND @EndDate
                        ORDER BY TransDate";





                    SqlCommand cmd = new SqlCommand(sql, con);
                    cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                    cmd.Parameters.AddWithValue("@ControlID", loanID);
                    cmd.Parameters.AddWithValue("@StartDate", startDate);
                    cmd.Parameters.AddWithValue("@EndDate", endDate);

                    SqlDataReader reader = cmd.ExecuteReader();
                    DateTime lastTransDate = startDate;
                    DateTime thisDate;
                    TimeSpan ts;

                    double numberOfDays = 0;
                    double thisAmount = 0;
                    double thisInterest = 0;
                    double thisPrincipal = 0;



                    while (reader.Read())
                    {

                        thisDate = NullHandler.ToDateMin(reader["TransDate"]);
                        ts = thisDate.Subtract(lastTransDate);
                        numberOfDays = NullHandler.ToDouble(ts.TotalDays);

                        thisAmount = NullHandler.ToDouble(reader["TransAmount"]);


                        // Interest accrues on the balance before the row is applied, so a row's
                        // own amount first earns interest on the following interval.
                        thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                        thisPrincipal = thisAmount - thisInterest;

                        loanBalance -= thisPrincipal;

                        lastTransDate = thisDate;

                        returnedValue += thisInterest;

                    }
                    reader.Close();

                    if (lastTransDate < endDate)
                    {
                        thisDate = endDate;
                        ts = thisDate.Subtract(lastTransDate);
                        numberOfDays = NullHandler.ToDouble(ts.TotalDays);
                        thisAmount = 0;

                        thisInterest = GetInterest(loanBalance, numberOfDays, effectiveRate);

                        returnedValue += thisInterest;


                    }

                }
                catch (Exception ex)
                { MessageBox.Show(ex.Message); }
                finally
                {
                    con.Close();
                }
            }

            return returnedValue;

        }

        /// <summary>
        /// Produces the loan portfolio report as of a date: one row per active loan with a non-zero
        /// balance whose delinquency passes the threshold, plus totals. It returns [0] the table,
        /// [1] the total balance, [2] the total delinquent amount and [3] the number of loans
        /// listed, as a double. A threshHold of 0 lists every open loan; any other value lists only
        /// loans delinquent by more than it. The report also writes to the database: a loan whose
        /// replayed balance rounds to zero gets its payoff date set through daDeal, which removes
        /// it from GetActiveHouseLoans for as-of dates on or after that date.
        /// </summary>
        public ArrayList GetPortfolio(DateTime asOfDate, double threshHold)
        {
            ArrayList returnedArray = new ArrayList();

            DataTable dt = new DataTable();
            dt.Columns.Add("LoanID", typeof(int));
            dt.Columns.Add("LoanDate", typeof(DateTime));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Year", typeof(string));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("Customer", typeof(string));
            dt.Columns.Add("Balance", typeof(double));
            dt.Columns.Add("Delinquent", typeof(decimal));
            dt.Columns.Add("DateOfLastPayment", typeof(DateTime));
            dt.Columns.Add("Phone", typeof(string));
            DataRow dr;
            int thisID;
            double thisBalance = 0;
            double totalBalance = 0;
            double totalDelinquentAmount = 0;
            double thisDelinquentAmount = 0;
            double totalLoans = 0;

            // Loans whose payoff date is already on or before asOfDate are not in this list and
            // are not examined again.
            DataTable dtLoans = GetActiveHouseLoans(asOfDate);

            if (dtLoans.Rows.Count > 0)
            {
                daDeal da = new daDeal();

                for (int a = 0; a < dtLoans.Rows.Count; a++)
                {
                    thisID = NullHandler.ToInt32(dtLoans.Rows[a]["LoanID"]);

                    // Display details and the replayed schedule are fetched for every active loan,
                    // before the balance and threshold tests decide whether the loan is listed.
                    ArrayList thisDetailArray = GetLoanDetails(thisID);

                    ArrayList thisArray = GetAmortSchedule(thisID, asOfDate);
                    if (thisArray.Count > 0)
                    {
                        // GetAmortSchedule item [2] is the balance with interest accrued to
                        // asOfDate. Rounding it to cents makes a tiny remainder such as 0.001
                        // count as zero.
                        thisBalance = Math.Round(NullHandler.ToDouble(thisArray[2]), 2, MidpointRounding.AwayFromZero);

                        if (thisBalance == 0)
                        {
                            // Item [1] from GetAmortSchedule, the date of the last payment-like
                            // transaction, is stored as the payoff date.
                            da.UpdateHouseLoanPayoffDate(thisID, NullHandler.ToDateMax(thisArray[1]));

                        }
                        else
                        {

                            // Delinquency is computed only for loans that still carry a balance,
                            // since it costs another schedule and payoff replay.
                            thisDelinquentAmount = GetDelinquentAmount(thisID, asOfDate);

                            if (threshHold == 0 || thisDelinquentAmount > threshHold)
                            {
                                dr = dt.NewRow();
                                dr["LoanID"] = thisID;
                                dr["LoanDate"] = NullHandler.ToDateMin(thisDetailArray[3]);
                                dr["Year"] = NullHandler.ToInt32(thisDetailArray[4]);
                                dr["Make"] = thisDetailArray[5].ToString();
                                dr["Model"] = thisDetailArray[6].ToString();
                                dr["StockNumber"] = thisDetailArray[0].ToString();
                                dr["Customer"] = thisDetailArray[1].ToString();
                                dr["Balance"] = thisBalance;
                                dr["Delinquent"] = thisDelinquentAmount;
                                // DateTime.MaxValue from GetAmortSchedule means no payment-like
                                // transaction was found, and it is shown as an empty cell rather
                                // than a date.
                                if (NullHandler.ToDateMin(thisArray[1]) != DateTime.MaxValue)
                                {
                                    dr["DateOfLastPayment"] = NullHandler.ToDateMin(thisArray[1]);
                                }
                                else
                                {
                                    dr["DateOfLastPayment"] = DBNull.Value;
                                }
                                dr["Phone"] = thisDetailArray[2].ToString();

                                totalBalance += thisBalance;
                                totalDelinquentAmount += thisDelinquentAmount;
                                totalLoans += 1;

                                dt.Rows.Add(dr);

                            }

                        }
                    }

                }
            }
            returnedArray.Add(dt);
            returnedArray.Add(totalBalance);
            returnedArray.Add(totalDelinquentAmount);
            returnedArray.Add(totalLoans);



            return returnedArray;

        }
        /// <summary>
        /// Proposes late charges as of asOfDate without writing anything. For each active loan last
        /// charged at least 30 days earlier, it takes GetDelinquentAmountSubjectToLateCharge; when
        /// that exceeds 50 it adds a row charging 2% of it, with Marked set to false. Example: a
        /// delinquency of 400.00 gives a late charge of 8.00. AssessLateCharges stores whatever
        /// rows it is later given.
        /// </summary>
        public DataTable GetDelinquentLoansSubjectToLateCharges(DateTime asOfDate)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ChargeDate", typeof(DateTime));
            dt.Columns.Add("LoanID", typeof(int));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Customer", typeof(string));
            dt.Columns.Add("Delinquent", typeof(decimal));
            dt.Columns.Add("LateCharge", typeof(decimal));
            dt.Columns.Add("Marked", typeof(bool));

            DataRow dr;
            int thisID;
            double totalDelinquentAmount = 0;
            TimeSpan ts = new TimeSpan();

            DataTable dtLoans = GetActiveHouseLoans(asOfDate);

            for (int a = 0; a < dtLoans.Rows.Count; a++)
            {
                thisID = NullHandler.ToInt32(dtLoans.Rows[a]["LoanID"]);

                ArrayList thisDetailArray = GetLoanDetails(thisID);

                ArrayList thisArray = GetAmortSchedule(thisID, asOfDate);

                // Days are measured from the latest ChargeDate recorded for the loan. A charge 29
                // days before asOfDate blocks a new one, while 30 days allows it.
                ts = asOfDate.Subtract(GetLastDateAssessed(thisID));
                if (NullHandler.ToDouble(ts.TotalDays) >= 30)
                {
                    dr = dt.NewRow();

                    // Uses the smaller of today's delinquency and the one from 10 days earlier, so
                    // a shortfall newer than 10 days is not charged.
                    totalDelinquentAmount = GetDelinquentAmountSubjectToLateCharge(thisID, asOfDate);

                    // The test is strictly more than 50, so a delinquency of exactly 50.00 yields
                    // no row. Loans that pass the 30-day test but fail this one also get no row.
                    if (totalDelinquentAmount > 50)
                    {
                        dr["ChargeDate"] = asOfDate;
                        dr["LoanID"] = thisID;
                        dr["StockNumber"] = thisDetailArray[0].ToString();
                        dr["Customer"] = thisDetailArray[1].ToString();
                        dr["Delinquent"] = totalDelinquentAmount;
                        dr["LateCharge"] = totalDelinquentAmount * .02;
                        dr["Marked"] = false;
                        dt.Rows.Add(dr);
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Returns display details for a loan by position: [0] stock number, [1] customer name, [2]
        /// customer phone, [3] sale delivery date, [4] model year, [5] make, [6] model.
        /// GetPortfolio and GetDelinquentLoansSubjectToLateCharges index it directly. If the
        /// vehicle has no deal or sale header, the first column read throws, the message is shown,
        /// and the list comes back empty.
        /// </summary>
        public ArrayList GetLoanDetails(int loanID)
        {
            ArrayList returnedArray = new ArrayList();
            daCustomer da = new daCustomer();

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"SELECT v.StockNumber, v.Year, v.Make, v.Model, s.DeliveryDate AS LoanDate, d.CustomerID
                            FROM Vehicles v
                            INNER JOIN Deals d ON v.VehicleID = d.DealID
                            INNER JOIN VehicleSaleHeader s ON v.VehicleID = s.VehicleID
                            WHERE v.VehicleID = @LoanID";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LoanID", loanID);

                SqlDataReader reader = cmd.ExecuteReader();
                reader.Read();
                returnedArray.Add(reader["StockNumber"]);
                returnedArray.Add(da.GetCustomerFullName(NullHandler.ToInt32(reader["CustomerID"])));
                returnedArray.Add(da.GetCustomerPhone(NullHandler.ToInt32(reader["CustomerID"])));
                returnedArray.Add(NullHandler.ToDateMin(reader["LoanDate"]));
                returnedArray.Add(NullHandler.ToInt32(reader["Year"]));
                returnedArray.Add(reader["Make"].ToString());
                returnedArray.Add(reader["Model"].ToString());
                reader.Close();


            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }


            return returnedArray;
        }
        /// <summary>
        /// Writes every row of dt to HouseLoanLateCharges with SqlBulkCopy, mapping ChargeDate,
        /// LoanID and LateCharge (into Amount); the table's other columns are not copied. Rows are
        /// not filtered here, so rows with Marked false are written as well, and a caller that
        /// wants fewer must remove the rest first.
        /// </summary>
        public void AssessLateCharges(DateTime assessDate, DataTable dt)
        {
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                // Built from a connection string, SqlBulkCopy opens and closes its own connection
                // for the copy.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(Pelbeza.UtilityCode.GetConnectionString()))
                {
                    bulkCopy.DestinationTableName = "dbo.HouseLoanLateCharges";

                    // The source column names are the ones GetDelinquentLoansSubjectToLateCharges
                    // creates. A table lacking ChargeDate, LoanID or LateCharge fails the mapping
                    // at WriteToServer, and the inner catch shows the error.
                    SqlBulkCopyColumnMapping mapDate = new SqlBulkCopyColumnMapping("ChargeDate", "ChargeDate");
                    bulkCopy.ColumnMappings.Add(mapDate);

                    SqlBulkCopyColumnMapping mapLoanID = new SqlBulkCopyColumnMapping("LoanID", "LoanID");
                    bulkCopy.ColumnMappings.Add(mapLoanID);

                    SqlBulkCopyColumnMapping mapLateCharge = new SqlBulkCopyColumnMapping("LateCharge", "Amount");
                    bulkCopy.ColumnMappings.Add(mapLateCharge);


                    try
                    {
                        // Rows are inserted as they stand, so passing the same proposals twice
                        // stores each charge twice.
                        bulkCopy.WriteToServer(dt);
                    }
                    catch (Exception ex)
                    { MessageBox.Show(ex.Message); }
                }
            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }


        }
        /// <summary>
        /// Returns a one-row table of vehicle and buyer fields for printing a receipt. A missing
        /// middle name becomes an empty string, leaving two spaces between the first and last
        /// names. Under SQL Server's default null concatenation, any other NULL part makes that
        /// whole field NULL, and NullHandler.MyToString then converts it.
        /// </summary>
        public DataTable GetHouseLoanReceiptInfo(int loanID)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("YearMakeModel", typeof(string));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("BuyerName", typeof(string));
            dt.Columns.Add("BuyerStreet", typeof(string));
            dt.Columns.Add("BuyerCityStateZip", typeof(string));

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"SELECT v.StockNumber, 
                                CAST (Year AS VARCHAR) + ' ' + v.Make + ' ' + v.Model AS YearMakeModel, v.Vin, 
                                c.BuyerFirstName + ' ' + COALESCE(LEFT(c.BuyerMiddleName,1), '') 
                                    + ' ' + c.BuyerLastName AS BuyerName,
                                c.BuyerStreet, c.BuyerCity + ', ' 
                                    + c.BuyerState + '  ' + c.BuyerZip AS BuyerCityStateZip
                            FROM Vehicles v
                            INNER JOIN Deals d ON v.VehicleID = d.DealID
                            LEFT JOIN Customers c ON d.CustomerID = c.CustomerID
                            WHERE v.VehicleID = @LoanID";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LoanID", loanID);

                DataRow dr;
                SqlDataReader reader = cmd.ExecuteReader();
                // Only the first row is used. If the loan has no vehicle and deal pair, reading
                // after the failed Read throws, the message is shown, and the table comes back
                // with its columns but no rows.
                reader.Read();
                dr = dt.NewRow();
                dr["StockNumber"] = NullHandler.MyToString(reader["StockNumber"]);
                dr["YearMakeModel"] = NullHandler.MyToString(reader["YearMakeModel"]);
                dr["Vin"] = NullHandler.MyToString(reader["Vin"]);
                dr["BuyerName"] = NullHandler.MyToString(reader["BuyerName"]);
                dr["BuyerStreet"] = NullHandler.MyToString(reader["BuyerStreet"]);
                dr["BuyerCityStateZip"] = NullHandler.MyToString(reader["BuyerCityStateZip"]);

                dt.Rows.Add(dr);


                reader.Close();

            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }
            return dt;
        }
        /// <summary>
        /// Removes one payment. Nothing in this class stores a balance, so every later replay
        /// simply no longer sees the payment.
        /// </summary>
        public void DeletePayment(int paymentID)
        {

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"DELETE FROM HouseLoanPayments 
                            WHERE PaymentID = @PaymentID";


                SqlCommand cmd = new SqlCommand(sql, con);

                cmd.Parameters.AddWithValue("@PaymentID", paymentID);

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

        }
        /// <summary>
        /// Removes one late charge by RecordID. GetLastDateAssessed then returns the loan's
        /// previous charge date, if any, which can reopen the 30-day window for a new charge.
        /// </summary>
        public void DeleteLateCharge(int recordID)
        {

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"DELETE FROM HouseLoanLateCharges
                            WHERE RecordID = @RecordID";


                SqlCommand cmd = new SqlCommand(sql, con);

                cmd.Parameters.AddWithValue("@RecordID", recordID);

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

        }
        /// <summary>
        /// Lists every late charge on delivered house-loan-customer deals for a picker. ChargeID
        /// holds the RecordID, and the column named StockNumber holds the stock number padded to 10
        /// characters, a "|" and the customer as "Last, First". Rows are ordered by stock number,
        /// so several charges for one loan sit together.
        /// </summary>
        public DataTable GetLateCharges()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ChargeID", typeof(int));
            dt.Columns.Add("StockNumber", typeof(string));

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"SELECT lc.RecordID AS ChargeID, ve.StockNumber, 
                                cu.BuyerLastName + ', ' + cu.BuyerFirstName AS CustomerName
                                FROM Vehicles ve
                                INNER JOIN Deals de ON ve.VehicleID = de.DealID
                                INNER JOIN HouseLoanLateCharges lc ON ve.VehicleID = lc.LoanID                                
                                LEFT JOIN Customers cu ON de.CustomerID = cu.CustomerID
                                WHERE ve.DeliveredStatus = 1
                                AND de.FinanceType = @FinanceType
                                ORDER BY ve.StockNumber";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@FinanceType", (int)FinanceType.HouseLoanCustomer);
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    DataRow dataRow = dt.NewRow();
                    dataRow["ChargeID"] = NullHandler.ToInt32(reader["ChargeID"]);
                    dataRow["StockNumber"] = reader["StockNumber"].ToString().PadRight(10) + '|' + reader["CustomerName"].ToString();
                    dt.Rows.Add(dataRow);
                }
            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Returns [0] the charge date as a short date string in the current culture and [1] the
        /// amount as decimal. The list is empty when no record has that ID.
        /// </summary>
        public ArrayList GetLateChargeInfo(int recordID)
        {
            ArrayList returnedArray = new ArrayList();
            string sql = @"SELECT ChargeDate, Amount AS ChargeAmount FROM HouseLoanLateCharges WHERE RecordID = @RecordID";

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@RecordID", recordID);
                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    returnedArray.Add(NullHandler.ToDateMin(reader["ChargeDate"]).ToShortDateString());
                    returnedArray.Add(NullHandler.ToDecimal(reader["ChargeAmount"]));
                }

                reader.Close();

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return returnedArray;
        }

        /// <summary>
        /// Changes only the amount of an existing charge; its date and loan stay as assessed.
        /// </summary>
        public void SaveLateCharge(int recordID, decimal chargeAmount)
        {
            string sql = @"UPDATE HouseLoanLateCharges SET Amount = @Amount WHERE RecordID = @RecordID";

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);

                cmd.Parameters.AddWithValue("@Amount", chargeAmount);
                cmd.Parameters.AddWithValue("@RecordID", recordID);

                cmd.ExecuteNonQuery();
            }


            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

        }

        /// <summary>
        /// Sums bills, checks, bank debits and journal entries posted to the loan on the house-loan
        /// account, dated from dateOfLastPayment through dateOfThisPayment inclusive. Late charges,
        /// deposits, payments and sale lines are not included. GetDelinquentAmount adds the result
        /// to its expected balance; 0 is returned when nothing matches or the query fails.
        /// </summary>
        public double GetInterveningIncreasesToLoanBalance(int loanID, DateTime dateOfLastPayment, DateTime dateOfThisPayment)
        {
            double val = 0;

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(bd.Amount) AS sumTotal 
                    FROM BillDetails bd
                    INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                    WHERE bd.LedgerAccountID = @LedgerAccountID
                    AND bd.ControlID = @ControlID
                    AND bh.BillDate BETWEEN @StartDate AND @EndDate
                        
                    UNION ALL
                    SELECT SUM(cd.Amount) AS sumTotal
                    FROM CheckDetails cd
                    INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                    WHERE cd.LedgerAccountID = @LedgerAccountID
                    AND cd.ControlID = @ControlID
                    AND ch.CheckDate BETWEEN @StartDate AND @EndDate
                        
                    UNION ALL 
                    SELECT SUM(bdd.Amount) AS sumTotal
                    FROM BankDebitDetails bdd
                    INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                    WHERE bdd.LedgerAccountID = @LedgerAccountID
                    AND bdd.ControlID = @ControlID
                    AND bdh.BankDebitDate BETWEEN @StartDate AND @EndDate
                        
                    UNION ALL
                    SELECT SUM(jd.Amount) AS sumTotal
                    FROM JournalEntryDetails jd
                    INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                    WHERE jd.LedgerAccountID = @LedgerAccountID
                    AND jd.ControlID = @ControlID
                    AND jh.EntryDate BETWEEN @StartDate AND @EndDate) AS tmp";




                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                cmd.Parameters.AddWithValue("@ControlID", loanID);
                cmd.Parameters.AddWithValue("@StartDate", dateOfLastPayment);
                cmd.Parameters.AddWithValue("@EndDate", dateOfThisPayment);
                val = NullHandler.ToDouble(cmd.ExecuteScalar());

            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return val;

        }

        /// <summary>
        /// Lists expected payments between startDate and endDate, one row per payment, with the
        /// customer's name and formatted phone, sorted by date. It covers every delivered
        /// house-loan-customer sale delivered before endDate. The loans come from this query rather
        /// than GetActiveHouseLoans, and the INNER JOIN to Customers leaves out deals without a
        /// customer row. For each loan, GetExpectedPayments runs the original schedule plus one
        /// payoff replay per due date, each on its own connection, while this reader stays open.
        /// </summary>
        public DataView GetPaymentsDue(DateTime startDate, DateTime endDate)
        {
            DataView dataView = new DataView();
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("LoanID", typeof(int));
            dataTable.Columns.Add("Date", typeof(DateTime));
            dataTable.Columns.Add("StockNumber", typeof(string));
            dataTable.Columns.Add("Customer", typeof(string));
            dataTable.Columns.Add("Phone", typeof(string));
            dataTable.Columns.Add("PaymentDue", typeof(double));

            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                int loanID;
                DataTable dtExpectedPayments = new DataTable();

                // The customer name is built as "Last, First M", with the middle initial taken by
                // LEFT(…, 1).
                string sql = @"SELECT v.VehicleID AS LoanID, v.StockNumber,
                                c.BuyerLastName + ', ' + c.BuyerFirstName + ' ' + LEFT(c.BuyerMiddleName,1) AS CustomerName,
                                c.BuyerHomePhone AS Phone
                                FROM Vehicles v
                                INNER JOIN VehicleSaleHeader s ON v.VehicleID = s.VehicleID
                                INNER JOIN Deals d ON v.VehicleID = d.DealID
                                INNER JOIN Customers c ON c.CustomerID = d.CustomerID
                                WHERE v.DeliveredStatus = 1
                                AND d.FinanceType = @FinanceType
                                AND s.DeliveryDate < @EndDate";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@FinanceType", (int)FinanceType.HouseLoanCustomer);
                cmd.Parameters.AddWithValue("@EndDate", endDate);

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {

                    loanID = NullHandler.ToInt32(reader["LoanID"]);
                    dtExpectedPayments = GetExpectedPayments(loanID, startDate, endDate);
                    DataRow dr;
                    for (int a = 0; a < dtExpectedPayments.Rows.Count; a++)
                    {
                        dr = dataTable.NewRow();
                        dr["LoanID"] = loanID;
                        dr["Date"] = NullHandler.ToDateMin(dtExpectedPayments.Rows[a]["PaymentDate"]);
                        dr["StockNumber"] = NullHandler.MyToString(reader["StockNumber"]);
                        dr["Customer"] = NullHandler.MyToString(reader["CustomerName"]);
                        // The phone number is turned into a string first and then formatted by
                        // UtilityCode.FormatPhoneNumber.
                        dr["Phone"] = Pelbeza.UtilityCode.FormatPhoneNumber(NullHandler.MyToString(reader["Phone"]));
                        dr["PaymentDue"] = NullHandler.ToDouble(dtExpectedPayments.Rows[a]["PaymentAmount"]);
                        dataTable.Rows.Add(dr);
                    }
                }

                // DataTable.DefaultView is returned, so the caller sees the rows sorted by date
                // while sharing the underlying table.
                dataView = dataTable.DefaultView;
                dataView.Sort = "Date ASC";

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return dataView;
        }

        /// <summary>
        /// Takes the due dates in the original contract schedule that fall between startDate and
        /// endDate inclusive, and asks GetPayoff what is owed on each one. A date with nothing owed
        /// gives no row. Otherwise the row shows the scheduled payment, or the payoff when that is
        /// smaller; for example, a 300.00 payment due when 180.00 is owed appears as 180.00. An
        /// empty list from GetOriginalAmortSchedule gives an empty table.
        /// </summary>
        public DataTable GetExpectedPayments(int loanID, DateTime startDate, DateTime endDate)
        {
            DataTable dtReturn = new DataTable();
            dtReturn.Columns.Add("PaymentDate", typeof(DateTime));
            dtReturn.Columns.Add("PaymentAmount", typeof(double));
            DataRow dataRow;

            ArrayList thisArray = GetOriginalAmortSchedule(loanID);
            if (thisArray.Count > 0)
            {
                DataTable dtAmort = (DataTable)thisArray[0];

                DateTime thisDate;
                double expectedPaymentAmount;
                double payoff;

                // Starts at row 1 to skip the opening "Amt Financed" row, which has no payment
                // due.
                for (int a = 1; a < dtAmort.Rows.Count; a++)
                {
                    thisDate = NullHandler.ToDateMin(dtAmort.Rows[a]["Date"]);
                    if (thisDate >= startDate && thisDate <= endDate)
                    {
                        // One full payoff replay per due date in range. A loan paid off before a
                        // due date drops out from then on, because its payoff is 0 or less.
                        payoff = GetPayoff(loanID, thisDate);
                        if (payoff > 0)
                        {
                            dataRow = dtReturn.NewRow();

                            dataRow["PaymentDate"] = thisDate;

                            expectedPaymentAmount = NullHandler.ToDouble(dtAmort.Rows[a]["Payment"]);

                            if (payoff > expectedPaymentAmount)
                            {
                                dataRow["PaymentAmount"] = expectedPaymentAmount;
                            }
                            else
                            {
                                dataRow["PaymentAmount"] = payoff;
                            }
                            dtReturn.Rows.Add(dataRow);
                        }

                    }
                }
            }
            return dtReturn;


        }

        /// <summary>
        /// Returns the latest late-charge date for the loan, used for the 30-day spacing of new
        /// charges. UtilityCode.MinDate is kept if the query fails.
        /// </summary>
        public DateTime GetLastDateAssessed(int loanID)
        {

            DateTime lastDateAssessed = Pelbeza.UtilityCode.MinDate;
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"SELECT TOP 1 ChargeDate FROM HouseLoanLateCharges WHERE LoanID = @LoanID ORDER BY ChargeDate DESC";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LoanID", loanID);
                lastDateAssessed = NullHandler.ToDateMin(cmd.ExecuteScalar());
            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }

            return lastDateAssessed;

        }

        /// <summary>
        /// Loads the loan's comments, newest first, with the columns CommentID, Date and Comment.
        /// </summary>
        public DataTable GetComments(int loanID)
        {
            DataTable dataTable = new DataTable();


            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = "SELECT CommentID, Date, Comment FROM HouseLoanComments WHERE LoanID = @LoanID ORDER BY Date DESC";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@LoanID", loanID);
                SqlDataReader reader = cmd.ExecuteReader();
                // DataTable.Load takes its columns and types from the reader, so the table's
                // schema is whatever the query returns.
                dataTable.Load(reader);
                cmd.Dispose();

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }


            return dataTable;
        }

        /// <summary>
        /// Returns [0] the date, [1] the text and [2] the loan ID; the list is empty when no
        /// comment has that ID.
        /// </summary>
        public ArrayList GetComment(int commentID)
        {
            ArrayList returnedValue = new ArrayList();
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = "SELECT Date, Comment, LoanID FROM HouseLoanComments WHERE CommentID = @CommentID";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@CommentID", commentID);
                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    returnedValue.Add(NullHandler.ToDateMin(reader["Date"]));
                    returnedValue.Add(reader["Comment"].ToString());
                    returnedValue.Add(NullHandler.ToInt32(reader["LoanID"]));

                }

                cmd.Dispose();

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }


            return returnedValue;

        }

        /// <summary>
        /// Inserts a comment when commentID is 0 and otherwise updates the date and text of that
        /// comment. The loan ID is written only on insert, so an update cannot move a comment to
        /// another loan. thisComment must not be null, since a null parameter value counts as not
        /// supplied and the command fails.
        /// </summary>
        public void SaveComment(int commentID, int loanID, DateTime commentDate, string thisComment)
        {
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = "";
                if (commentID == 0)
                {
                    sql = @"INSERT INTO HouseLoanComments (LoanID, Date, Comment) VALUES (@LoanID, @Date, @Comment) 
                            SET @NewCommentID = SCOPE_IDENTITY()";
                }
                else
                {
                    sql = "UPDATE HouseLoanComments SET Date = @Date, Comment = @Comment WHERE CommentID = @CommentID";
                }

                SqlCommand cmd = new SqlCommand(sql, con);

                // This output parameter receives SCOPE_IDENTITY() from the INSERT batch; the
                // UPDATE statement does not reference it.
                SqlParameter paramComment = new SqlParameter("@NewCommentID", SqlDbType.Int);
                paramComment.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(paramComment);

                cmd.Parameters.AddWithValue("@CommentID", commentID);
                cmd.Parameters.AddWithValue("@LoanID", loanID);
                cmd.Parameters.AddWithValue("@Date", commentDate);
                cmd.Parameters.AddWithValue("@Comment", thisComment);
                cmd.ExecuteNonQuery();
                cmd.Dispose();

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }


        }

        /// <summary>
        /// Deletes one comment by its ID.
        /// </summary>
        public void DeleteComment(int commentID)
        {
            SqlConnection con = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                con.Open();

                string sql = @"DELETE FROM HouseLoanComments 
                            WHERE CommentID = @CommentID";

                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@CommentID", commentID);
                cmd.ExecuteNonQuery();

            }

            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            {
                con.Close();
            }


        }
    }
}

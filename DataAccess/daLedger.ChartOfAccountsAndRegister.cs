using System;
using System.Collections;
using System.Linq;

// Step 1  Add the following using statements at the top of the file
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// Class to handle ledger accounts and the chart of accounts
    /// </summary>
    public partial class daLedger
    {
        /// <summary>
        /// This method retrieves a list of ledger accounts for displaying in dropdown lists, views and reports
        /// </summary>
        /// <returns>A data view that contains ledger account data</returns>
        public DataView GetChartOfAccounts()
        {
            // This starts as an empty view so that the method always returns a non-null value,
            // even when the query fails.
            DataView dv = new DataView();

            // STEP 2 - Perform a multi-table query to retrieve chart of accounts data
            
            // Step 3 Declare and instantiate a new DataTable object 
            DataTable dt = new DataTable();

            // Step 4 - Declare and instantiate the connection object
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            // Step 5 - setup a try / catch for exception handling and code the try
            try
            {
                //Step 6 - open the connection
                conn.Open();

                // Step 7  - Prepare a select statement
                string sqlString = @"SELECT c.LedgerAccountID, c.LedgerAccountName, c.LedgerAccountType, 
                                f.CategoryName, c.SortOrder
                                FROM ChartOfAccounts c
                                LEFT JOIN FSCategories f ON c.FSCategory = f.CategoryID
                                ORDER BY 
                                    CASE 
                                        WHEN c.LedgerAccountType = 'Asset' THEN 0
                                        WHEN c.LedgerAccountType = 'Liability' THEN 1
                                        WHEN c.LedgerAccountType = 'Equity (Permanent)' THEN 2
                                        WHEN c.LedgerAccountType = 'Equity (Gets Closed)' THEN 3
                                        WHEN c.LedgerAccountType = 'Sales' THEN 4
                                        WHEN c.LedgerAccountType = 'Cost of Sales' THEN 5
                                        WHEN c.LedgerAccountType = 'Operating Expense' THEN 6
                                        WHEN c.LedgerAccountType = 'Other Income/Expense' THEN 7
                                    END, c.SortOrder";

                // Step 8 - Declare and instantiate the SqlCommand object and add the connection and sql code
                SqlCommand cmd = new SqlCommand(sqlString, conn);
                // dt.Load reads the reader to the end. The finally block closes the connection
                // whether or not the query succeeded.
                SqlDataReader sdr = cmd.ExecuteReader();

                // Step 9 - Load the reader into the data table and then assign the data table's DefaultView to be the data view
                dt.Load(sdr);
                // The view sorts in the order the SQL returned, which is by account type and then
                // SortOrder.
                dv = dt.DefaultView;


            }
            catch (Exception ex)
            {
                // On failure the message is shown and an empty DataView with no columns is
                // returned instead of an exception being thrown.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Close the connection
                conn.Close();
            }

            return dv;
        }

            
        /// <summary>
        /// Builds a bank register for one ledger account between two dates. Returns a three-item
        /// list: [0] a DataView of register rows, [1] the running balance after the last row, and
        /// [2] the cleared balance as of endDate. On an exception the message is shown and the list
        /// comes back empty, so callers that index into it must check Count first.
        /// </summary>
        public ArrayList GetCheckbookRegister(int ledgerAccountID, DateTime startDate, DateTime endDate, bool includePriorUnclearedTransactions)
        {
            ArrayList arrList = new ArrayList();
          
            // STEP 2 - Perform a multi-table query to retrieve data
            
            // Step 3 Declare and instantiate a new DataTable object 
            DataTable dt = new DataTable();
            // Define the data table's columns
            dt.Columns.Add("EnteredDate", typeof(System.DateTime));
            dt.Columns.Add("RegisterType", typeof(string));
            // TransID is an Int32 column, matching the database IDs.
            dt.Columns.Add("TransID", typeof(Int32));
            dt.Columns.Add("TransDate", typeof(DateTime));            
            dt.Columns.Add("Number", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Memo", typeof(string));
            dt.Columns.Add("Total", typeof(decimal));
            dt.Columns.Add("Cleared", typeof(bool));
            dt.Columns.Add("Balance", typeof(decimal));
            dt.Columns.Add("ClearedDate", typeof(DateTime));

            string sqlString;

            // Step 4 - Declare and instantiate the connection object
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            // Step 5 - setup a try / catch for exception handling and code the try
            try
            {
                //Step 6 - open the connection
                conn.Open();

                // Without prior uncleared transactions, only rows dated within startDate..endDate
                // are returned. Cleared is true only when ClearedDate is on or before endDate, and
                // a NULL ClearedDate makes the comparison unknown, which gives 0.
                if (includePriorUnclearedTransactions == false)
                {
                    // Step 7  - Prepare a select statement
                    sqlString = @"SELECT 'Check' AS RegisterType, ch.CheckID AS TransID,
                                ch.CheckDate AS TransDate, 
                                MAX(ch.CheckNumber) AS Number, COALESCE(MAX(ve.VendorName), 
                                MAX(em.LastName + ', ' + em.FirstName)) AS Name, 
                                MIN(cd.Memo) AS Memo, SUM(cd.Amount) AS Total, 
                                CAST
                                (
                                    CASE WHEN MAX(ch.ClearedDate) <=@EndDate THEN 1
                                    ELSE 0
                                    END AS bit
                                ) AS Cleared,
                                MAX(ch.Tag) AS EnteredDate, 
                                MAX(ch.ClearedDate) AS ClearedDate                               
                                FROM CheckHeader ch
                                INNER JOIN CheckDetails cd ON ch.CheckID = cd.CheckID
                                LEFT JOIN Vendors ve ON ch.VendorID = ve.VendorID
                                LEFT JOIN Employees em ON ch.VendorID = em.EmployeeID
                                GROUP BY ch.BankID, ch.CheckDate, ch.CheckID 
                                HAVING ch.BankID = @BankID 
                                    AND ch.CheckDate BETWEEN @StartDate AND @EndDate
                                                               
                                UNION ALL
                                SELECT 'Deposit' AS RegisterType, dh.DepositID AS TransID,
                                dh.DepositDate AS TransDate, dh.DepositNumber AS Number, MAX(cu.BuyerLastName) AS Name, 
                                MIN(dd.Memo) AS Memo, SUM(dd.Amount) AS Total,
                                CAST
                                (
                                    CASE WHEN MAX(dh.ClearedDate) <=@EndDate THEN 1
                                    ELSE 0
                                    END AS bit
                                ) AS Cleared,
                                MAX(dh.Tag) AS EnteredDate, 
                                MAX(dh.ClearedDate) AS ClearedDate
                                FROM DepositHeader dh
                                INNER JOIN DepositDetails dd ON dh.DepositID = dd.DepositID
                                LEFT JOIN Customers cu ON dd.CustomerID = cu.CustomerID
                                GROUP BY dh.BankID, dh.DepositDate, dh.DepositNumber, dh.DepositID
                                HAVING dh.BankID = @BankID 
                                    AND dh.DepositDate BETWEEN @StartDate AND @EndDate

                                UNION ALL
                                SELECT 
                                    CASE 
                                        WHEN SUM(bd.Amount) >=0 THEN 'Bank Debit' 
                                        ELSE 'Bank Credit'
                                    END AS RegisterType, 
                                bh.BankDebitID AS TransID,
                                bh.BankDebitDate AS TransDate, NULL AS Number, MAX(ve.VendorName) AS Name, 
                                MIN(bd.Memo) AS Memo, 
                                CASE 
                                    WHEN SUM(bd.Amount) <0 THEN SUM(bd.Amount) *-1
                                    WHEN SUM(bd.Amount) >=0 THEN SUM(bd.Amount) 
                                END AS Total,
                                CAST
                                (
                                    CASE WHEN MAX(bh.ClearedDate) <=@EndDate THEN 1
                                    ELSE 0
                                    END AS bit
                                ) AS Cleared,
                                MAX(bh.Tag) AS EnteredDate, 
                                MAX(bh.ClearedDate) AS ClearedDate
                                FROM BankDebitHeader bh
                                INNER JOIN BankDebitDetails bd ON bh.BankDebitID = bd.BankDebitID
                                LEFT JOIN Vendors ve ON bd.VendorID = ve.VendorID
                                GROUP BY bh.BankID, bh.BankDebitDate, bh.BankDebitID
                                HAVING bh.BankID = @BankID 
                                    AND bh.BankDebitDate BETWEEN @StartDate AND @EndDate
                                                                
                                UNION ALL
                                SELECT 'Journal Entry' AS RegisterType, jh.EntryID AS TransID,
                                jh.EntryDate AS TransDate, NULL AS Number, MAX(jh.EntryDescription) AS Name, 
                                MIN(jd.Memo) AS Memo, SUM(jd.Amount) AS Total,
                                CAST
                                (
                                    CASE WHEN MAX(jh.ClearedDate) <=@EndDate THEN 1
                                    ELSE 0
                                    END AS bit
                                ) AS Cleared,
                                MAX(jh.Tag) AS EnteredDate,
                                MAX(jh.ClearedDate) AS ClearedDate
                                FROM JournalEntryHeader jh
                                INNER JOIN JournalEntryDetails jd ON jh.EntryID = jd.EntryID
                                GROUP BY jd.LedgerAccountID, jh.EntryDate, jh.EntryID
                                HAVING jd.LedgerAccountID = @BankID 
                                    AND jh.EntryDate BETWEEN @StartDate AND @EndDate
                                ORDER BY TransDate, RegisterType, Number";
                }
                else
                {
                    // Step 7b  - Prepare a select statement
                    sqlString = @"SELECT 'Check' AS RegisterType, ch.CheckID AS TransID,
                                ch.CheckDate AS TransDate, 
                                MAX(ch.CheckNumber) AS Number, 	
                                COALESCE(MAX(ve.VendorName), 
                                MAX(em.LastName + ', ' + em.FirstName)) AS Name,
                                MIN(cd.Memo) AS Memo, SUM(cd.Amount) AS Total, 
                                CAST
                                (
                                    CASE WHEN MAX(ISNULL(ch.ClearedDate, '2050-01-01')) <=@EndDate THEN 1 
                                    ELSE 0 
                                    END AS bit
                                ) AS Cleared,
                                MAX(ch.Tag) AS EnteredDate, 
                                MAX(ch.ClearedDate) AS ClearedDate
                                FROM CheckHeader ch
                                INNER JOIN CheckDetails cd ON ch.CheckID = cd.CheckID
                                LEFT JOIN Vendors ve ON ch.VendorID = ve.VendorID
                                LEFT JOIN Employees em ON ch.VendorID = em.EmployeeID
                                GROUP BY ch.BankID, ch.CheckDate, ch.CheckID, ch.ClearedDate 
                                HAVING ch.BankID = @BankID AND 
                                    ((ch.CheckDate BETWEEN @StartDate AND @EndDate) OR 
                                    (ch.CheckDate <@StartDate AND ISNULL(ch.ClearedDate,0) =0) OR
                                    (ch.CheckDate <=@EndDate AND ch.ClearedDate >=@EndDate)) 

                                UNION ALL
                                SELECT 'Deposit' AS RegisterType, dh.DepositID AS TransID,
                                dh.DepositDate AS TransDate, dh.DepositNumber AS Number, MAX(cu.BuyerLastName) AS Name, 
                                MIN(dd.Memo) AS Memo, SUM(dd.Amount) AS Total,
                                CAST
                                (
                                    CASE WHEN MAX(ISNULL(dh.ClearedDate, '2050-01-01')) <=@EndDate THEN 1 
                                    ELSE 0
                                    END AS bit
                                ) AS Cleared,
                                MAX(dh.Tag) AS EnteredDate, 
                                MAX(dh.ClearedDate) AS ClearedDate
                                FROM DepositHeader dh
                                INNER JOIN DepositDetails dd ON dh.DepositID = dd.DepositID
                                LEFT JOIN Customers cu ON dd.CustomerID = cu.CustomerID
                                GROUP BY dh.BankID, dh.DepositDate, dh.DepositNumber, dh.ClearedDate, dh.DepositID
                                HAVING dh.BankID = @BankID AND 
                                    ((dh.DepositDate BETWEEN @StartDate AND @EndDate) OR 
                                    (dh.DepositDate <@StartDate AND ISNULL(dh.ClearedDate,0) =0) OR
                                    (dh.DepositDate <=@EndDate AND dh.ClearedDate >=@EndDate)) 
                                    
                                UNION ALL
                                SELECT
                                CASE 
                                        WHEN SUM(bd.Amount) >=0 THEN 'Bank Debit' 
                                        ELSE 'Bank Credit'
                                    END AS RegisterType,     
                                bh.BankDebitID AS TransID,
                                bh.BankDebitDate AS TransDate, NULL AS Number, MAX(ve.VendorName) AS Name, 
                                MIN(bd.Memo) AS Memo, 
                                CASE 
                                    WHEN SUM(bd.Amount) <0 THEN SUM(bd.Amount) *-1
                                    WHEN SUM(bd.Amount) >=0 THEN SUM(bd.Amount) 
                                END AS Total,
                                CAST
                                (
                                    CASE WHEN MAX(ISNULL(bh.ClearedDate, '2050-01-01')) <=@EndDate THEN 1 
                                    ELSE 0
                                    END AS bit
                                ) AS Cleared,
                                MAX(bh.Tag) AS EnteredDate, 
                                MAX(bh.ClearedDate) AS ClearedDate
                                FROM BankDebitHeader bh
                                INNER JOIN BankDebitDetails bd ON bh.BankDebitID = bd.BankDebitID
                                LEFT JOIN Vendors ve ON bd.VendorID = ve.VendorID
                                GROUP BY bh.BankID, bh.BankDebitDate, bh.BankDebitID, bh.ClearedDate
                                HAVING bh.BankID = @BankID AND 
                                    ((bh.BankDebitDate BETWEEN @StartDate AND @EndDate) OR 
                                    (bh.BankDebitDate <@StartDate AND ISNULL(bh.ClearedDate,0) =0) OR
                                    (bh.BankDebitDate <=@EndDate AND bh.ClearedDate >=@EndDate)) 


                                UNION ALL
                                SELECT 'Journal Entry' AS RegisterType, jh.EntryID AS TransID,
                                jh.EntryDate AS TransDate, NULL AS Number, NULL AS Name, 
                                MIN(jd.Memo) AS Memo, SUM(jd.Amount) AS Total,
                                CAST
                                (
                                    CASE WHEN MAX(ISNULL(jh.ClearedDate, '2050-01-01')) <=@EndDate THEN 1 
                                    ELSE 0
                                    END AS bit
                                ) AS Cleared,
                                MAX(jh.Tag) AS EnteredDate, 
                                MAX(jh.ClearedDate) AS ClearedDate
                                FROM JournalEntryHeader jh
                                INNER JOIN JournalEntryDetails jd ON jh.EntryID = jd.EntryID
                                GROUP BY jd.LedgerAccountID, jh.EntryDate, jh.EntryID, jh.ClearedDate
                                HAVING jd.LedgerAccountID = @BankID AND 
                                    ((jh.EntryDate BETWEEN @StartDate AND @EndDate) OR 
                                    (jh.EntryDate <@StartDate AND ISNULL(jh.ClearedDate,0) =0) OR
                                    (jh.EntryDate <=@EndDate AND jh.ClearedDate >=@EndDate)) 

                                ORDER BY Cleared, RegisterType, TransDate, Number";
                }

                // Step 8 - Declare and instantiate the SqlCommand object and add the connection and sql code
                SqlCommand cmd = new SqlCommand(sqlString, conn);
                // @BankID is matched against BankID for checks, deposits and bank debits, but
                // against the detail LedgerAccountID for journal entries.
                cmd.Parameters.AddWithValue("@BankID", ledgerAccountID);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                // The cleared balance is computed on its own and is returned unchanged as item
                // [2]. It is not affected by the running-balance loop below.
                decimal clearedBalance = GetClearedCheckbookBalance(ledgerAccountID, endDate);
                
                // we need to get the earliest date. all transactions with a date less than the earliest date will either a) cleared prior or b) uncleared prior
                DateTime minDate = DateTime.MaxValue;
                SqlDataReader sdr = cmd.ExecuteReader();  // execute the SQL string
                // This first pass only finds the earliest TransDate, so the same command is
                // executed twice. If no rows come back, minDate stays at DateTime.MaxValue, and
                // MaxValue.AddDays(-1) is still a valid date.
                while (sdr.Read())   // loop repeatedly until the last row has been read
                {
                    if (NullHandler.ToDateMax(sdr["TransDate"]) < minDate)
                    {
                        minDate = NullHandler.ToDateMax(sdr["TransDate"]);
                    }
                }
                sdr.Close();

                // The opening balance is taken as of the day before the earliest transaction date
                // in the result set, not the day before startDate, because the prior-uncleared
                // query can return rows dated before startDate. Example: startDate is March 1 and
                // an uncleared check is dated Feb 10, so the balance is taken as of Feb 9 and that
                // check is then applied in the loop.
                decimal beginningCheckbookBalance = GetCheckbookBalance(ledgerAccountID, minDate.AddDays(-1));
                
                // This second pass must run after the opening balance is known, because every
                // row's Balance is built on top of that value.
                sdr = cmd.ExecuteReader();  // execute the SQL string
                while (sdr.Read())   // loop repeatedly until the last row has been read
                {
                    // Create a new DataRow
                    DataRow dr = dt.NewRow();

                    // Populate the data from the query read into the data row
                    dr["EnteredDate"] = NullHandler.ToDateMin(sdr["EnteredDate"]);
                    dr["RegisterType"] = sdr["RegisterType"].ToString();
                    // This value goes into an Int32 column.
                    dr["TransID"] = NullHandler.ToInt32(sdr["TransID"]);
                    dr["TransDate"] = NullHandler.ToDateMin(sdr["TransDate"]);
                    // A NULL Number, as for bank debits and journal entries, becomes an empty
                    // string.
                    dr["Number"] = sdr["Number"].ToString();
                    dr["Name"] = sdr["Name"].ToString();
                    dr["Memo"] = sdr["Memo"].ToString();
                    dr["Total"] = NullHandler.ToDecimal(sdr["Total"]);
                    dr["Cleared"] = NullHandler.ToBool(sdr["Cleared"]);
                    dr["ClearedDate"] = NullHandler.ToDateMin(sdr["ClearedDate"]);
                    
                    // Calculate the running total
                    if (sdr["RegisterType"].ToString() == "Deposit")
                    {
                        beginningCheckbookBalance += NullHandler.ToDecimal(sdr["Total"]);
                    }
                    else if (sdr["RegisterType"].ToString() == "Journal Entry")
                    {
                        beginningCheckbookBalance += NullHandler.ToDecimal(sdr["Total"]);
                    }
                    else if ( sdr["RegisterType"].ToString()=="Bank Credit") 
                    {
                        beginningCheckbookBalance += NullHandler.ToDecimal(sdr["Total"]);
                    }
                    else if (sdr["RegisterType"].ToString() == "Bank Debit")
                    {
                        beginningCheckbookBalance -= NullHandler.ToDecimal(sdr["Total"]);
                    }
                    else
                    {
                        beginningCheckbookBalance -= NullHandler.ToDecimal(sdr["Total"]);
                    }
                             
                    // The balance is cumulative in reader order, so it follows the ORDER BY in the
                    // SQL. In the prior-uncleared query that order is Cleared, RegisterType,
                    // TransDate, Number, which is not date order.
                    dr["Balance"] = beginningCheckbookBalance;

                    // NullHandler maps a NULL ClearedDate to UtilityCode.MinDate. That sentinel is
                    // turned back into DBNull here so that uncleared rows show an empty cleared
                    // date.
                    if (NullHandler.ToDateMin(sdr["ClearedDate"]) == Pelbeza.UtilityCode.MinDate)
                    {
                        dr["ClearedDate"] = DBNull.Value;
                    }
                    
                    // Add the data row into the data table      
                    dt.Rows.Add(dr);
                }
                sdr.Close();

                arrList.Add(dt.DefaultView);
                // After the loop this holds the balance after the last row read, not the opening
                // balance, despite the variable's name.
                arrList.Add(beginningCheckbookBalance);
                arrList.Add(clearedBalance);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Close the connection
                conn.Close();
            }

            return arrList;
        }

        /// <summary>
        /// This method retrieves all financial statement accounts
        /// </summary>
        /// <returns>A DataTable populated with the financial statement accounts data</returns>
        public DataTable GetFinancialStatementAccounts()
        {
            // Create a new DataTable
            DataTable dt = new DataTable();

            // Add columns to the datatable
            dt.Columns.Add("LedgerAccountID", typeof(int));
            dt.Columns.Add("LedgerAccountName", typeof(string));
            dt.Columns.Add("StatementType", typeof(string));
            dt.Columns.Add("LedgerAccountType", typeof(string));
            dt.Columns.Add("CategoryName", typeof(string));

            // STEP 2 - Create a connection
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            // On failure the table comes back with its columns defined but no rows.
            try
            {

                // STEP 3 - Open the connection
                conn.Open();

                // STEP 4 - Prepare a select statement
                string sqlString = @"SELECT ca.LedgerAccountID, ca.LedgerAccountName,
                                fs.StatementType, fs.LedgerAccountType, 
                                fs.CategoryName
                                FROM ChartOfAccounts ca
                                INNER JOIN FSCategories fs ON ca.FSCategory = fs.CategoryID
                                ORDER BY fs.StatementType, 
                                    CASE 
                                        WHEN fs.LedgerAccountType = 'Asset' THEN 0
                                        WHEN fs.LedgerAccountType = 'Liability' THEN 1
                                        WHEN fs.LedgerAccountType = 'Equity (Permanent)' THEN 2
                                        WHEN fs.LedgerAccountType = 'Equity (Gets Closed)' THEN 3
                                        WHEN fs.LedgerAccountType = 'Sales' THEN 4
                                        WHEN fs.LedgerAccountType = 'Cost Of Sales' THEN 5
                                        WHEN fs.LedgerAccountType = 'Operating Expense' THEN 6 
                                        WHEN fs.LedgerAccountType = 'Other Income/Expense' THEN 7
                                        ELSE 7
                                    END,
                                    ca.SortOrder";

                // STEP 5 - Declare and instantiate a command object
                SqlCommand cmd = new SqlCommand(sqlString, conn);

                // The inner join drops any account whose FSCategory has no matching FSCategories
                // row.
                SqlDataReader sdr = cmd.ExecuteReader();
                // Load merges the result into the predefined columns by matching column name.
                dt.Load(sdr);
                sdr.Close();


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // STEP 6 - Close the connection
                conn.Close();
            }

            // STEP 7 - Return the data table populated with the data
            return dt;
        }

        /// <summary>
        /// Method to retrieve the financial statement categories using the parent category structure
        /// </summary>
        /// <param name="statementType">The type of statement to retrieve: Balance Sheet or Income Statement</param>
        /// <param name="displayIndentation">True to display the indentation chart of accounts</param>
        /// <returns>A datatable of GL categories</returns>
        public DataTable GetFinancialStatementCategories(string statementType, bool displayIndentation)
        {
            // Create a new DataTable and add columns
            DataTable dt = new DataTable();
            dt.Columns.Add("CategoryID", typeof(int));
            dt.Columns.Add("CategoryName", typeof(string));
            dt.Columns.Add("StatementType", typeof(string));
            dt.Columns.Add("ParentCategory", typeof(string));
            dt.Columns.Add("Collapse", typeof(bool));
            dt.Columns.Add("SortOrder", typeof(Int16));
            
            // Declare a Financial Statement Data Row object for populating the data table
            DataRow dr;

            // STEP 2 - Create a connection
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            // Use a setup a try / catch / finally for exception handling
            try
            {
                    // STEP 3 - Open the connection
                    conn.Open();

                    // STEP 4 - Prepare a select statement
                    string sqlString = @"SELECT CategoryID FROM FSCategories 
                                WHERE StatementType = @StatementType
                                AND ParentCategory = 0
                                ORDER BY SortOrder";

                    // STEP 5 - Declare and instantiate a command object update
                    SqlCommand cmd = new SqlCommand(sqlString, conn);
                    cmd.Parameters.AddWithValue("@StatementType", statementType);
                    SqlDataReader sdr = cmd.ExecuteReader();

                    // The IDs are buffered because the reader has to be closed before the command
                    // can run again on the same connection.
                    ArrayList al = new ArrayList();
                    while (sdr.Read())
                    {
                        al.Add(sdr["CategoryID"]);
                    }
                    sdr.Close();

                    // STEP 7 - Modify the select statement
                    sqlString = @"SELECT * FROM FSCategories
                         WHERE CategoryID = @CategoryID AND ParentCategory = @ParentCategory
                         ORDER BY SortOrder";

                    // Selects the direct children of one category. The same command is re-run at
                    // each depth with @ParentCategory changed to the current category's ID.
                    string sqlString2 = @"SELECT * FROM FSCategories
                         WHERE ParentCategory = @ParentCategory
                         ORDER BY ParentCategory, SortOrder";
                    
                    // Step 8 - Add and empty CategoryID parameter in the command
                    cmd.Parameters.Add("@CategoryID", SqlDbType.Int);
                    cmd.Parameters.Add("@ParentCategory", SqlDbType.Int);

                    // Loop through the ArrayList
                    for (int i = 0; i < al.Count; i++)
                    {
                        // Put the CategoryID into a variable for future use 
                        int catId1 = NullHandler.ToInt32(al[i]);

                        //---------------------------------------------------------

                        // Modify the SQL string and command

                        cmd.CommandText = sqlString;

                        // Value = constant
                        cmd.Parameters["@CategoryID"].Value = catId1;
                        // The top-level row is fetched again with ParentCategory fixed at 0 so
                        // that only a root category matches.
                        cmd.Parameters["@ParentCategory"].Value = 0;

                        // Use the ExecuteReader method to create a SQLDataReader.
                        sdr = cmd.ExecuteReader();

                        // Call the read method to get the next row in the data reader
                        sdr.Read();

                        // Manually Copy the individual items in the data reader to the individual data row objects
                        dr = dt.NewRow();
                        dr["CategoryID"] = NullHandler.ToInt32(sdr["CategoryID"]);
                        dr["CategoryName"] = sdr["CategoryName"].ToString();
                        dr["StatementType"] = sdr["StatementType"].ToString();
                        // ParentCategory is stored as text even though the database compares it as
                        // an integer.
                        dr["ParentCategory"] = sdr["ParentCategory"].ToString();
                        dr["Collapse"] = NullHandler.ToBool(sdr["Collapse"]);
                        // The value goes into an Int16 column, so SortOrder must fit in the Int16
                        // range.
                        dr["SortOrder"] = NullHandler.ToInt32(sdr["SortOrder"]);
                        dt.Rows.Add(dr);

                        // Close the data reader so we can use it again
                        sdr.Close();

                        //---------------------------------------------------------

                        cmd.CommandText = sqlString2;

                        // Value = constant
                        cmd.Parameters["@ParentCategory"].Value = catId1;

                        // Use the ExecuteReader method to create a SQLDataReader.
                        sdr = cmd.ExecuteReader();

                        // Each level's children are loaded into their own table so that the reader
                        // can be closed before the next level is queried.
                        DataTable dt1 = new DataTable();
                        dt1.Load(sdr);

                        sdr.Close();

                        // Loop through the datatable that was created by loading the data reader
                        for (int i1 = 0; i1 < dt1.Rows.Count; i1++)
                        {
                            // Place the CategoryID into a variable for future use 
                            int catId2 = NullHandler.ToInt32(dt1.Rows[i1]["CategoryID"]);

                            // Create new data row based on the data table and copy the row at index i1 to the individual object
                            dr = dt.NewRow();
                            dr["CategoryID"] = catId2;
                            
                            if (displayIndentation == true)
                            {
                                // The indentation grows by 5 at each depth: 5, 10, 15, 20,
                                // matching children, grandchildren and so on.
                                dr["CategoryName"] = UtilityCode.Indent(5) + dt1.Rows[i1]["CategoryName"];
                            }
                            else
                            {
                                dr["CategoryName"] = dt1.Rows[i1]["CategoryName"].ToString();
                            }

                            dr["StatementType"] = dt1.Rows[i1]["StatementType"].ToString();
                            dr["ParentCategory"] = dt1.Rows[i1]["ParentCategory"].ToString();
                            dr["Collapse"] = NullHandler.ToBool(dt1.Rows[i1]["Collapse"]);
                            dr["SortOrder"] = NullHandler.ToInt32(dt1.Rows[i1]["SortOrder"]);
                            dt.Rows.Add(dr);    // add the data row into the data table object


                            // Modify the command parameter for the ParentCategory based on the CategoryID for the current iteration of the loop
                            cmd.Parameters["@ParentCategory"].Value = catId2;
  
                            // Execute the command to get data and create a new data reader 
                            sdr = cmd.ExecuteReader();

                            // Create a new datatable and load the data into it
                            DataTable dt2 = new DataTable();
                            dt2.Load(sdr);

                            sdr.Close();    // close the data reader

                            // Loop through the newly created data table that contains all of the next level categories
                            for (int i2 = 0; i2 < dt2.Rows.Count; i2++)
                            {
                                // Place the CategoryID into an variable for future use 
                                int catId3 = NullHandler.ToInt32(dt2.Rows[i2]["CategoryID"]);

                                // Create new data row based on the data table and copy the row at index i1 to the individual object
                                dr = dt.NewRow();
                                dr["CategoryID"] = catId3;

                                if (displayIndentation == true)
                                {
                                    dr["CategoryName"] = UtilityCode.Indent(10) + dt2.Rows[i2]["CategoryName"];
                                }
                                else
                                {
                                    dr["CategoryName"] = dt2.Rows[i2]["CategoryName"].ToString();
                                }
                               

                                dr["StatementType"] = dt2.Rows[i2]["StatementType"].ToString();
                                dr["ParentCategory"] = dt2.Rows[i2]["ParentCategory"].ToString();
                                dr["Collapse"] = NullHandler.ToBool(dt2.Rows[i2]["Collapse"]);
                                dr["SortOrder"] = NullHandler.ToInt32(dt2.Rows[i2]["SortOrder"]);
                                dt.Rows.Add(dr); // add the data row into the data table object

                                // Modify the command parameter for the ParentCategory based on the CategoryID for the current iteration of the loop
                                cmd.Parameters["@ParentCategory"].Value = catId3;

                                // Execute the command to get data and create a new data reader 
                                sdr = cmd.ExecuteReader();

                                // Create a new datatable and load the data into it
                                DataTable dt3 = new DataTable();
                                dt3.Load(sdr);

                                sdr.Close();    // close the data reader

                                // Loop through the newly created data table that contains all of the next level categories
                                for (int i3 = 0; i3 < dt3.Rows.Count; i3++)
                                {

                                    // Place the CategoryID into an variable for future use 
                                    int catId4 = NullHandler.ToInt32(dt3.Rows[i3]["CategoryID"]);

                                    // Create new data row based on the data table and copy the row at index i1 to the individual object
                                    dr = dt.NewRow();
                                    dr["CategoryID"] = catId4;

                                    if (displayIndentation == true)
                                    {
                                        dr["CategoryName"] = UtilityCode.Indent(15) + dt3.Rows[i3]["CategoryName"];
                                    }
                                    else
                                    {
                                        dr["CategoryName"] = dt3.Rows[i3]["CategoryName"].ToString();
                                    }

                                    dr["StatementType"] = dt3.Rows[i3]["StatementType"].ToString();
                                    dr["ParentCategory"] = dt3.Rows[i3]["ParentCategory"].ToString();
                                    dr["Collapse"] = NullHandler.ToBool(dt3.Rows[i3]["Collapse"]);
                                    dr["SortOrder"] = NullHandler.ToInt32(dt3.Rows[i3]["SortOrder"]);
                                    dt.Rows.Add(dr); // add the data row into the data table object


                                    // Modify the command parameter for the ParentCategory based on the CategoryID for the current iteration of the loop
                                    cmd.Parameters["@ParentCategory"].Value = catId4;

                                    // Execute the command to get data and create a new data reader 
                                    sdr = cmd.ExecuteReader();

                                    // Create a new datatable and load the data into it
                                    DataTable dt4 = new DataTable();
                                    dt4.Load(sdr);

                                    sdr.Close();    // close the data reader

                                    // Loop through the newly created data table that contains all of the next level categories
                                    for (int i4 = 0; i4 < dt4.Rows.Count; i4++)
                                    {
                                        // Place the CategoryID into an variable for future use 
                                        int catId5 = NullHandler.ToInt32(dt4.Rows[i4]["CategoryID"]);

                                        // Create new data row based on the data table and copy the row at index i1 to the individual object
                                        dr = dt.NewRow();
                                        dr["CategoryID"] = catId5;

                                        if (displayIndentation == true)
                                        {
                                            dr["CategoryName"] = UtilityCode.Indent(20) + dt4.Rows[i4]["CategoryName"];
                                        }
                                        else
                                        {
                                            dr["CategoryName"] = dt4.Rows[i4]["CategoryName"].ToString();
                                        }
                                        

                                        dr["StatementType"] = dt4.Rows[i4]["StatementType"].ToString();
                                        dr["ParentCategory"] = dt4.Rows[i4]["ParentCategory"].ToString();
                                        dr["Collapse"] = NullHandler.ToBool(dt4.Rows[i4]["Collapse"]);
                                        dr["SortOrder"] = NullHandler.ToInt32(dt4.Rows[i4]["SortOrder"]);
                                        dt.Rows.Add(dr); // add the data row into the data table object  // copy the DataRow object to the DataTable


                                    }   // end of the for loop that goes through dt4 

                                }   // end of the for loop that goes through dt3 

                            }   // end of the for loop that goes through dt2

                        }   // end of the for loop that goes through dt1

                    }   // end of loop that goes through the array

            }   // end of the try block

            catch (Exception ex)
            {
                // On failure the rows already added are kept, so the caller may get a partial
                // tree.
                MessageBox.Show(ex.Message);
            }

            finally
            {
                // STEP 9 - Close the connection
                conn.Close();
            }

            // Rows are in depth-first order: each parent comes before its subtree, and siblings
            // follow SortOrder.
            return dt;
        }

    }
}

/*
 * Computes vehicle-inventory totals from the ledger, closes a fiscal year into stored year-end
 * balances, and answers several lookups: an account's statement category, whether a category name
 * exists, costs posted after a delivery, the earliest uncleared bank transaction, trade payoff
 * amounts and commission listings. Both inventory methods walk the financial-statement category
 * tree from category 2 down three levels, collect the chart-of-accounts ledger IDs in those
 * categories, and sum per-account activity through GetActivityAmountByLedgerAccount before adding
 * post-dated costs. CloseTheBooks writes the YearEndBalances rows and the dealer LockDate, and
 * GetEndingVehicleInventory later starts from those stored balances at the prior close date. Every
 * method opens and closes its own connection and shows any exception in a message box instead of
 * throwing, so callers receive whatever value had been built before the failure.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;
using Pelbeza;
using System.Data;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// Sums every account whose statement category is 2 or a descendant up to three levels
        /// below it, taking all activity from UtilityCode.MinDate through asOfDate rather than
        /// starting from a stored year-end balance. It then adds post-dated costs and returns the
        /// total without changing its sign.
        /// </summary>
        public decimal GetBeginningVehicleInventory(DateTime asOfDate)
        {
            // Accumulates across all accounts; if an exception stops the loop partway, the partial
            // sum is what gets returned.
            decimal total = 0;
            // categories1 holds the children of category 2, categories2 the grandchildren, and
            // categories3 the great-grandchildren.
            ArrayList categories1 = new ArrayList();
            ArrayList categories2 = new ArrayList();
            ArrayList categories3 = new ArrayList();

            // The finally block closes this connection on both the normal and the exception path.
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string commandString;

                ////go to the Balance Sheet categories that are Assets and get those FSCategories
                commandString = @"SELECT CategoryID FROM FSCategories 
                                WHERE StatementType = @StatementType
                                AND ParentCategory = @ParentCategory";
                    // One command object serves every query in this method, and parameters added
                    // to it stay attached when CommandText changes; the loops below only swap the
                    // value of @ParentCategory.
                    SqlCommand myCommand = new SqlCommand(commandString, cn);
                    myCommand.Parameters.AddWithValue("@StatementType", "Balance Sheet");
                    myCommand.Parameters.AddWithValue("@ParentCategory", 2);

                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        categories1.Add(myReader["CategoryID"]);
                    }
                    // A connection without multiple active result sets allows only one open
                    // reader, so each reader is closed before the command executes again.
                    myReader.Close();

                    for (int i = 0; i < categories1.Count; i++)
                    {
                        // firstChild marks where this parent's children begin in categories2, so
                        // the inner loop expands only them. For example, if parent A yields 5 and
                        // 6 and parent B then yields 7, firstChild is 2 when B is processed and
                        // only 7 is queried for children.
                        int firstChild = categories2.Count;
                        myCommand.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(categories1[i]);
                        myReader = myCommand.ExecuteReader();
                        while (myReader.Read())
                        {
                            categories2.Add(myReader["CategoryID"]);
                        }
                        myReader.Close();

                        for (int j = firstChild; j < categories2.Count; j++)
                        {
                            myCommand.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(categories2[j]);
                            myReader = myCommand.ExecuteReader();
                            while (myReader.Read())
                            {
                                categories3.Add(myReader["CategoryID"]);
                            }
                            myReader.Close();
                        }
                    }

                    // The flat list holds the root 2 first, then each depth in turn. Categories
                    // deeper than three levels are never reached: in a chain 2 → 10 → 20 → 30 →
                    // 40, category 40 is left out.
                    ArrayList categories = new ArrayList();
                    categories.Add(2);
                    for (int i = 0; i < categories1.Count; i++)
                    {
                        categories.Add(categories1[i]);
                    }
                    for (int i = 0; i < categories2.Count; i++)
                    {
                        categories.Add(categories2[i]);
                    }
                    for (int i = 0; i < categories3.Count; i++)
                    {
                        categories.Add(categories3[i]);
                    }

                    // One query per category gathers every ledger account assigned to it; an empty
                    // category adds nothing.
                    ArrayList ledgerAccounts = new ArrayList();
                    ////get all the chart of accouts that use those categories
                    commandString = @"SELECT LedgerAccountID FROM ChartOfAccounts WHERE FSCategory = @Category";
                    myCommand.CommandText = commandString;
                    // @Category is added once with an int type, and only its value changes per
                    // category.
                    myCommand.Parameters.Add("@Category", SqlDbType.Int);
                    for (int i = 0; i < categories.Count; i++)
                    {
                        myCommand.Parameters["@Category"].Value = NullHandler.ToInt32(categories[i]);
                        myReader = myCommand.ExecuteReader();
                        while (myReader.Read())
                        {
                            ledgerAccounts.Add(myReader["LedgerAccountID"]);
                        }
                        myReader.Close();
                    }

                    ////get all the year-end balances using those ledger accounts
                    int ledgerID;
                    DateTime lockDate = daDealerInfo.GetLockDate();
                    commandString = @"SELECT COALESCE(yb.Balance, 0) FROM YearEndBalances yb
                            WHERE yb.LedgerAccountID = @LedgerAccountID
                            AND yb.Date = @Date";
                    myCommand.CommandText = commandString;
                    myCommand.Parameters.AddWithValue("@Date", lockDate);
                    myCommand.Parameters.Add("@LedgerAccountID", SqlDbType.Int);

                    decimal totalPostDated = 0;

                    for (int i = 0; i < ledgerAccounts.Count; i++)
                    {
                        ledgerID = NullHandler.ToInt32(ledgerAccounts[i]);

                        // Each account contributes its activity from the earliest date through
                        // asOfDate; the meaning of the final true argument belongs to
                        // GetActivityAmountByLedgerAccount.
                        total += GetActivityAmountByLedgerAccount(ledgerID, UtilityCode.MinDate, asOfDate, true);
                    }

                    // Post-dated costs are requested starting the day after asOfDate, and that
                    // amount is added on top of the ledger activity.
                    totalPostDated = GetPostDatedCostsBeginning(asOfDate.AddDays(1));
                    total += totalPostDated;
            }
            catch (Exception ex)
            {
                // The error is only displayed, so the caller cannot tell a failed calculation from
                // a genuine total.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }

            // Returned as accumulated; GetEndingVehicleInventory negates its own result instead.
            return total;
        }

        /// <summary>
        /// Uses the same category walk and account list as the beginning calculation. When a prior
        /// close exists, each account starts from its stored year-end balance at that close and
        /// adds activity from the following day through asOfDate. Without a close it takes all
        /// activity from the earliest date. Post-dated ending costs are then added, and the whole
        /// sum is negated before it is returned.
        /// </summary>
        public decimal GetEndingVehicleInventory(DateTime asOfDate)
        {
            decimal total = 0;
            ArrayList categories1 = new ArrayList();
            ArrayList categories2 = new ArrayList();
            ArrayList categories3 = new ArrayList();

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string commandString;

                ////go to the Balance Sheet categories that are Assets and get those FSCategories
                commandString = @"SELECT CategoryID FROM FSCategories 
                                WHERE StatementType = @StatementType
                                AND ParentCategory = @ParentCategory";
                SqlCommand myCommand = new SqlCommand(commandString, cn);
                myCommand.Parameters.AddWithValue("@StatementType", "Balance Sheet");
                myCommand.Parameters.AddWithValue("@ParentCategory", 2);

                SqlDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    categories1.Add(myReader["CategoryID"]);
                }
                myReader.Close();

                for (int i = 0; i < categories1.Count; i++)
                {
                    int firstChild = categories2.Count;
                    myCommand.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(categories1[i]);
                    myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        categories2.Add(myReader["CategoryID"]);
                    }
                    myReader.Close();

                    for (int j = firstChild; j < categories2.Count; j++)
                    {
                        myCommand.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(categories2[j]);
                        myReader = myCommand.ExecuteReader();
                        while (myReader.Read())
                        {
                            categories3.Add(myReader["CategoryID"]);
                        }
                        myReader.Close();
                    }
                }

                ArrayList categories = new ArrayList();
                categories.Add(2);
                for (int i = 0; i < categories1.Count; i++)
                {
                    categories.Add(categories1[i]);
                }
                for (int i = 0; i < categories2.Count; i++)
                {
                    categories.Add(categories2[i]);
                }
                for (int i = 0; i < categories3.Count; i++)
                {
                    categories.Add(categories3[i]);
                }

                ArrayList ledgerAccounts = new ArrayList();
                ////get all the chart of accouts that use those categories
                commandString = @"SELECT LedgerAccountID FROM ChartOfAccounts WHERE FSCategory = @Category";
                myCommand.CommandText = commandString;
                myCommand.Parameters.Add("@Category", SqlDbType.Int);
                for (int i = 0; i < categories.Count; i++)
                {
                    myCommand.Parameters["@Category"].Value = NullHandler.ToInt32(categories[i]);
                    myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        ledgerAccounts.Add(myReader["LedgerAccountID"]);
                    }
                    myReader.Close();
                }

                ////get all the year-end balances using those ledger accounts
                int ledgerID;
                decimal yearEndBalance = 0;
                // GetPriorCloseDate decides which stored close applies to asOfDate;
                // UtilityCode.MinDate from it means no close has happened yet.
                DateTime lockDate = GetPriorCloseDate(asOfDate);
                commandString = @"SELECT COALESCE(yb.Balance, 0) FROM YearEndBalances yb
                            WHERE yb.LedgerAccountID = @LedgerAccountID
                            AND yb.Date = @Date";
                myCommand.CommandText = commandString;
                // @Date stays fixed for the whole loop, while @LedgerAccountID is set for each
                // account.
                myCommand.Parameters.AddWithValue("@Date", lockDate);
                myCommand.Parameters.Add("@LedgerAccountID", SqlDbType.Int);

                decimal totalPostDated = 0;
                // Records the first day of the open period once an account has been processed;
                // with no accounts it stays at UtilityCode.MinDate.
                DateTime lastClosedDate = UtilityCode.MinDate;

                for (int i = 0; i < ledgerAccounts.Count; i++)
                {
                    ledgerID = NullHandler.ToInt32(ledgerAccounts[i]);

                    ////there are no year end balances yet
                    if (lockDate == UtilityCode.MinDate)
                    {
                        // Here lockDate equals UtilityCode.MinDate, so this takes the account's
                        // full history through asOfDate.
                        total += GetActivityAmountByLedgerAccount(ledgerID, lockDate, asOfDate, true);
                        lastClosedDate = lockDate;
                    }
                    else
                    {
                        myCommand.Parameters["@LedgerAccountID"].Value = ledgerID;
                        // COALESCE covers only a stored NULL balance. An account with no
                        // YearEndBalances row for this date returns no row at all, so that case
                        // depends on how NullHandler.ToDecimal treats the null scalar.
                        yearEndBalance = NullHandler.ToDecimal(myCommand.ExecuteScalar());
                        total += yearEndBalance;

                        ////if asOfDate is the lock date due to no activity after 
                        ////your fiscal year end then there is nothing to add
                        if (((asOfDate.AddDays(-1)) != lockDate))
                        {
                            // With a close on day 100, an asOfDate of day 150 adds activity for
                            // days 101 through 150. An asOfDate of day 101 fails the check above,
                            // so only the stored balance counts.
                            total += GetActivityAmountByLedgerAccount(ledgerID, lockDate.AddDays(1), asOfDate, true);
                            lastClosedDate = lockDate.AddDays(1);
                        }
                    }
                }

                GetPostDatedCostsBeginning(lastClosedDate);
                // Post-dated costs as of asOfDate are added once, after all accounts have been
                // processed.
                totalPostDated = GetPostDatedCostsEnding(asOfDate);
                total += totalPostDated;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }

            // The sign is flipped on the way out, so an accumulated −50,000 is returned as 50,000.
            return total * -1;
        }

        /// <summary>
        /// Looks up the FSCategory column for one account. The initial 0 is returned if an
        /// exception occurs; a missing account yields a null scalar, which NullHandler.ToInt32
        /// converts.
        /// </summary>
        public int GetFSCategoryID(int ledgerAccountID)
        {
            int categoryID = 0;

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string commandString = @"SELECT FSCategory FROM ChartOfAccounts
                                WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand myCommand = new SqlCommand(commandString, cn);
                myCommand.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);

                categoryID = NullHandler.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }

            return categoryID;
        }

        /// <summary>
        /// Reports true when at least one category row has this exact name under the database's
        /// collation rules. It also returns false when the query fails, so an error looks the same
        /// as "not found".
        /// </summary>
        public bool FoundFSCategory(string categoryName)
        {
            bool found = false;

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string commandString = @"SELECT COUNT(*) FROM FSCategories WHERE CategoryName = @CategoryName";
                SqlCommand myCommand = new SqlCommand(commandString, cn);
                myCommand.Parameters.AddWithValue("@CategoryName", categoryName);

                int count = NullHandler.ToInt32(myCommand.ExecuteScalar());

                if (count > 0)
                {
                    found = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }

            return found;
        }

        /// <summary>
        /// Totals inventory-account costs for one vehicle that are dated strictly after
        /// deliveryDate, so items dated on the delivery day itself are excluded.
        /// </summary>
        public decimal TotalCostsAfterDeliveryDate(int vehicleID, DateTime deliveryDate)
        {
            decimal total = 0;

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                // Each UNION ALL branch yields one or more amount rows, and the outer SUM totals
                // them. The floorplan and bill branches return individual lines, while the rest
                // are already summed. The six document branches filter on ledger account and
                // control ID. The slush fund, internal repair order, we-owe and sale-detail
                // branches filter only on the vehicle, and repair orders flagged WeOwe are left
                // out. SUM skips the NULL rows produced by empty branches, and when no branch has
                // data the whole result is NULL.
                string commandString = @"SELECT SUM(Total) AS sumTotal FROM 
                                (SELECT fd.Amount AS Total FROM FloorplanDetails fd
                                INNER JOIN FloorplanHeader fh ON fd.BillID = fh.BillID
                                WHERE fd.LedgerAccountID = @AccountID
                                AND fd.ControlID = @ControlID
                                AND fh.BillDate > @Date
                            
                            UNION ALL
                            SELECT bd.Amount AS Total FROM BillDetails bd
                                INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                                WHERE bd.LedgerAccountID = @AccountID
                                AND bd.ControlID = @ControlID
                                AND bh.BillDate > @Date
                               
                            UNION ALL
                            SELECT SUM(cd.Amount) AS Total FROM CheckDetails cd
                                INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                                WHERE cd.LedgerAccountID = @AccountID
                                AND cd.ControlID = @ControlID
                                AND ch.CheckDate > @Date

                            UNION ALL
                            SELECT SUM(dd.Amount) AS Total FROM BankDebitDetails dd
                                INNER JOIN BankDebitHeader dh ON dd.BankDebitID = dh.BankDebitID
                                WHERE dd.LedgerAccountID = @AccountID
                                AND dd.ControlID = @ControlID
                                AND dh.BankDebitDate > @Date
                            
                            UNION ALL
                            SELECT SUM(td.Amount) AS Total FROM DepositDetails td
                                INNER JOIN DepositHeader th ON td.DepositID = th.DepositID
                                WHERE td.LedgerAccountID = @AccountID
                                AND td.ControlID = @ControlID
                                AND th.DepositDate > @Date

                            UNION ALL
                            SELECT SUM(jd.Amount) AS Total FROM JournalEntryDetails jd
                                INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                                WHERE jd.LedgerAccountID = @AccountID
                                AND jd.ControlID = @ControlID
                                AND jh.EntryDate > @Date

                            UNION ALL
                            SELECT SUM(sf.SlushAmount) AS Total FROM SlushFund sf
                                WHERE sf.VehicleID = @ControlID
                                AND sf.SlushDate > @Date

                            UNION ALL
                            SELECT SUM(ro.LaborAmount + ro.PartsAmount) AS Total FROM InternalROs ro
                                WHERE ro.VehicleID = @ControlID
                                AND ISNULL(ro.WeOwe,0) =0
                                AND ro.RoDate > @Date

                            UNION ALL
                            SELECT SUM(we.WeOweAmount) AS Total FROM WeOwes we
                            WHERE we.VehicleID = @ControlID
                            AND we.WeOweDate > @Date

                            UNION ALL
                            SELECT SUM(vd.Amount) AS Total FROM VehicleSaleDetails vd
                                INNER JOIN VehicleSaleHeader vh ON vd.VehicleID = vh.VehicleID
                                INNER JOIN Vehicles ve ON vh.VehicleID = ve.VehicleID
                                WHERE vd.ControlID = @ControlID
                                AND ve.DeliveredStatus = 1
                                AND vh.DeliveryDate > @Date) as tmp";
                SqlCommand myCommand = new SqlCommand(commandString, cn);
                // @AccountID applies only to the branches that test LedgerAccountID; @Date is
                // shared by every branch.
                myCommand.Parameters.AddWithValue("@AccountID", LedgerAccountMapping.VehicleInventory);
                myCommand.Parameters.AddWithValue("@ControlID", vehicleID);
                myCommand.Parameters.AddWithValue("@Date", deliveryDate);

                total = NullHandler.ToDecimal(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }

            return total;
        }

        /// <summary>
        /// Computes an ending balance for each account over the fiscal year that ends at endDate
        /// and rolls closing-type activity into retained earnings. It then replaces the
        /// YearEndBalances rows for endDate and, unless dontLockTheDate is true, moves the dealer
        /// LockDate to endDate. The returned table holds the rows that were written.
        /// </summary>
        public DataTable CloseTheBooks(DateTime endDate, bool dontLockTheDate)
        {
            // The three columns are added below in the order LedgerAccountID, Date, Balance.
            // SqlBulkCopy maps columns by position when no mappings are given, so that order must
            // match the YearEndBalances table.
            DataTable retval = new DataTable();

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string commandString;

                ////get all the chart of account ids and types
                commandString = @"SELECT LedgerAccountID, LedgerAccountType
                            FROM ChartOfAccounts";
                SqlCommand myCommand = new SqlCommand(commandString, cn);

                ////hold the ids and types in a data table
                SqlDataReader myReader = myCommand.ExecuteReader();
                DataTable chartAccounts = new DataTable();
                // Load reads the whole result into memory, so the command is free to be reused
                // once the reader is closed.
                chartAccounts.Load(myReader);
                myReader.Close();

                ////set up the format for the data table to hold the activity info
                retval.Columns.Add("LedgerAccountID", typeof(int));
                retval.Columns.Add("Date", typeof(DateTime));
                retval.Columns.Add("Balance", typeof(decimal));

                // The period starts the day after the fiscal year end that
                // UtilityCode.GetEndOfLastFiscalYear reports for endDate.
                DateTime startDate = UtilityCode.GetEndOfLastFiscalYear(endDate).AddDays(1);
                int ledgerAccountID = 0;
                string ledgerAccountType = "";
                decimal beginning = 0;
                decimal activity = 0;
                decimal ending = 0;
                decimal totalActivity = 0;
                // The two house-loan accounts take their figures from payoff totals in daHouseLoan
                // instead of ledger postings.
                daHouseLoan myHouseLoan = new daHouseLoan();

                for (int i = 0; i < chartAccounts.Rows.Count; i++)
                {
                    // Reset for each account so a value from the previous account cannot leak into
                    // this one's row.
                    ending = 0; ////reset

                    ledgerAccountID = NullHandler.ToInt32(chartAccounts.Rows[i]["LedgerAccountID"]);
                    ledgerAccountType = NullHandler.MyToString(chartAccounts.Rows[i]["LedgerAccountType"]);

                    // Retained earnings is skipped here because its balance needs totalActivity
                    // from every other account, so it is computed after the loop.
                    if (ledgerAccountID != LedgerAccountMapping.RetainedEarnings)
                    {
                        if (ledgerAccountID == LedgerAccountMapping.HouseLoan)
                        {
                            // Beginning is the payoff total as of the day before the period and
                            // ending is the total at endDate. For example, 40,000 before the year
                            // and 55,000 at endDate give an activity of 15,000 and a stored ending
                            // of 55,000.
                            beginning = myHouseLoan.GetTotalPayoffs(startDate.AddDays(-1));
                            ending = myHouseLoan.GetTotalPayoffs(endDate);
                            activity = ending - beginning;
                        }
                        ////sign gets reversed for income statement stuff
                        ////i know the normal balance is in the other direction but this is
                        ////how the code always was
                        else if (ledgerAccountID == LedgerAccountMapping.HouseLoanInterest)
                        {
                            beginning = myHouseLoan.GetTotalPayoffs(startDate.AddDays(-1));
                            ending = myHouseLoan.GetTotalPayoffs(endDate);
                            // Interest is the payoff growth minus principal, negated, and that
                            // figure also becomes the stored ending, so no earlier balance carries
                            // into it. With 40,000 growing to 55,000 and 12,000 of principal,
                            // activity is −(15,000 − 12,000) = −3,000 and −3,000 is stored.
                            activity = (ending - beginning - myHouseLoan.GetTotalPrincipalActivity(startDate, endDate)) * -1;
                            ending = activity;
                        }
                        else
                        {
                            // Every other account ends at its beginning balance plus its activity
                            // for the period.
                            beginning = GetBeginningAmountByLedgerAccount(ledgerAccountID, startDate, endDate, false);
                            activity = GetActivityAmountByLedgerAccount(ledgerAccountID, startDate, endDate, false);
                            ending = beginning + activity;
                        }

                        // Only these five exact type strings roll their activity into retained
                        // earnings. A type spelled any other way keeps its balance and is not
                        // rolled in.
                        if (ledgerAccountType == "Sales" || ledgerAccountType == "Cost of Sales" ||
                            ledgerAccountType == "Operating Expense" || ledgerAccountType == "Other Income/Expense" ||
                            ledgerAccountType == "Equity (Gets Closed)")
                        {
                            totalActivity += activity;
                        }

                        if (i <= chartAccounts.Rows.Count - 1)
                        {
                            // Accounts that end at zero get no row, so nothing is stored for them
                            // at this date.
                            if (ending != 0)
                            {
                                retval.Rows.Add(ledgerAccountID, endDate, ending);
                            }
                        }
                    }
                }


                ////now the retained earnings
                ledgerAccountID = LedgerAccountMapping.RetainedEarnings;
                // Retained earnings adds the closed activity to its own balance. For example, a
                // beginning of 100,000, activity of −5,000 and totalActivity of 20,000 give
                // 115,000. This row is written even when it is zero.
                beginning = GetBeginningAmountByLedgerAccount(ledgerAccountID, startDate, endDate, false);
                activity = GetActivityAmountByLedgerAccount(ledgerAccountID, startDate, endDate, false);
                ending = beginning + activity + totalActivity;

                retval.Rows.Add(ledgerAccountID, endDate, ending);

                ////save the year end balances to the database
                commandString = @"DELETE FROM YearEndBalances WHERE Date = @EndDate";
                // Existing rows for endDate are deleted first, so closing the same date again
                // replaces its balances instead of duplicating them. The @EndDate parameter added
                // here is also reused by the LockDate update.
                myCommand.CommandText = commandString;
                myCommand.Parameters.AddWithValue("@EndDate", endDate);
                myCommand.ExecuteNonQuery();

                // SqlBulkCopy opens its own connection from the connection string; it does not use
                // cn.
                using (SqlBulkCopy bc = new SqlBulkCopy(UtilityCode.GetConnectionString(), SqlBulkCopyOptions.Default))
                {
                    bc.DestinationTableName = "dbo.YearEndBalances";
                    bc.WriteToServer(retval);
                }

                // Passing dontLockTheDate as true saves the balances but leaves LockDate
                // unchanged.
                if (!dontLockTheDate)
                {
                    // The statement has no WHERE clause, so every DealerInfo row receives endDate
                    // as its LockDate.
                    commandString = @"UPDATE DealerInfo SET LockDate = @EndDate";
                    myCommand.CommandText = commandString;
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Because the catch swallows the exception, this close runs on both paths even without
            // a finally block, and the partly filled table is still returned.
            cn.Close();
            return retval;
        }

        /// <summary>
        /// Finds the earliest date among checks, deposits, bank debits and journal entries that
        /// have no ClearedDate. ISNULL(..., 0) = 0 matches both a NULL ClearedDate and one stored
        /// as the zero date value. Each inner MIN returns a single row, which is NULL when its
        /// table has no match, and the outer MIN ignores those NULLs. If all four are NULL, the
        /// result goes through NullHandler.ToDateMin. DateTime.Today remains only when an exception
        /// occurs before the assignment.
        /// </summary>
        public DateTime FindDateOfEarliestOutstandingTransaction()
        {
            DateTime date = DateTime.Today;

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string commandString = @"SELECT MIN(SomeDate) 
                        FROM
                        (SELECT MIN(CheckHeader.CheckDate) AS SomeDate 
                        FROM CheckHeader 
                        WHERE ISNULL(CheckHeader.ClearedDate, 0) =0
                        
                        UNION ALL 
                        SELECT MIN(DepositHeader.DepositDate) AS SomeDate
                        FROM DepositHeader
                        WHERE ISNULL(DepositHeader.ClearedDate, 0) =0

                        UNION ALL 
                        SELECT MIN(BankDebitHeader.BankDebitDate) AS SomeDate
                        FROM BankDebitHeader
                        WHERE ISNULL(BankDebitHeader.ClearedDate, 0) =0

                        UNION ALL 
                        SELECT MIN(JournalEntryHeader.EntryDate) AS SomeDate
                        FROM JournalEntryHeader
                        WHERE ISNULL(JournalEntryHeader.ClearedDate, 0) =0) AS tmp";
                SqlCommand myCommand = new SqlCommand(commandString, cn);

                date = NullHandler.ToDateMin(myCommand.ExecuteScalar());
                myCommand.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }

            return date;
        }

        /// <summary>
        /// Fetches the payoff-account sale lines for a deal whose control ID is the deal's first
        /// trade-in vehicle. The joins treat the deal ID and the sale's vehicle ID as the same
        /// value, so newLoanID is used as both.
        /// </summary>
        public ArrayList GetPayoffInfo(int newLoanID)
        {
            ArrayList retval = new ArrayList();

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                // The subquery fixes ControlID to the deal's Trade1VehicleID, so only lines for
                // that trade match.
                string commandString = @"SELECT vsd.Amount, dea.Trade1VehicleID
	                    FROM VehicleSaleDetails vsd
	                    INNER JOIN VehicleSaleHeader vsh ON vsd.VehicleID = vsh.VehicleID
                        INNER JOIN Deals dea ON vsh.VehicleID = dea.DealID
                        WHERE vsd.VehicleID = @NewLoanID 
                        AND vsd.LedgerAccountID = @LedgerAccountID
                        AND vsd.ControlID = 
                            (SELECT Trade1VehicleID 
                               FROM Deals 
                               WHERE DealID = @NewLoanID)";
                SqlCommand myCommand = new SqlCommand(commandString, cn);
                myCommand.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.Payoff);
                myCommand.Parameters.AddWithValue("@NewLoanID", newLoanID);

                SqlDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    // The list is flat and alternates amount and trade vehicle ID. Two matching
                    // lines give [amount1, tradeID, amount2, tradeID], so callers must read it in
                    // pairs.
                    retval.Add(myReader["Amount"]);
                    retval.Add(myReader["Trade1VehicleID"]);
                }
                myReader.Close();
                myCommand.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }


            return retval;
        }

        /// <summary>
        /// Lists sales delivered between startDate and endDate, both ends included by BETWEEN,
        /// along with the deal's commission and a gross profit computed per vehicle. It returns a
        /// two-item list: the table at index 0 and the commission total at index 1. When
        /// includeZeros is false, deals whose commission is null or zero are left out.
        /// </summary>
        public ArrayList GetCommissions(DateTime startDate, DateTime endDate, bool includeZeros)
        {
            ArrayList retval = new ArrayList();

            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("EmployeeName", typeof(string));
            dt.Columns.Add("DeliveryDate", typeof(DateTime));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("YearMakeModel", typeof(string));
            dt.Columns.Add("Gross", typeof(decimal));
            dt.Columns.Add("Commission", typeof(decimal));

            decimal totalCommissions = 0;

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string commandString;
                if (includeZeros)
                {
                    // The LEFT JOIN keeps deals that have no matching employee. Their concatenated
                    // name comes back NULL, which DBNull's ToString turns into an empty string
                    // below.
                    commandString = @"SELECT veh.VehicleID, emp.LastName + ', ' + emp.FirstName AS EmployeeName, 
                                vsh.DeliveryDate, veh.StockNumber, 
                                CAST(veh.Year AS VARCHAR) + ' ' + veh.Make + ' ' + veh.Model AS YearMakeModel,
                                dea.SalesCommission AS Commission
                                FROM VehicleSaleHeader vsh
                                INNER JOIN Deals dea ON vsh.VehicleID = dea.DealID
                                INNER JOIN Vehicles veh ON vsh.VehicleID = veh.VehicleID
                                LEFT JOIN Employees emp ON dea.SalesmanID = emp.EmployeeID
                                WHERE vsh.DeliveryDate BETWEEN @StartDate AND @EndDate
                                ORDER BY vsh.DeliveryDate";
                }
                else
                {
                    // Differs from the branch above only by the commission filter and by sorting
                    // on last name within a delivery date.
                    commandString = @"SELECT veh.VehicleID, emp.LastName + ', ' + emp.FirstName AS EmployeeName, 
                                vsh.DeliveryDate, veh.StockNumber, 
                                CAST(veh.Year AS VARCHAR) + ' ' + veh.Make + ' ' + veh.Model AS YearMakeModel,
                                dea.SalesCommission AS Commission
                                FROM VehicleSaleHeader vsh
                                INNER JOIN Deals dea ON vsh.VehicleID = dea.DealID
                                INNER JOIN Vehicles veh ON vsh.VehicleID = veh.VehicleID
                                LEFT JOIN Employees emp ON dea.SalesmanID = emp.EmployeeID
                                WHERE vsh.DeliveryDate BETWEEN @StartDate AND @EndDate
                                AND ISNULL(dea.SalesCommission,0) !=0
                                ORDER BY vsh.DeliveryDate, emp.LastName";
                }
                SqlCommand myCommand = new SqlCommand(commandString, cn);
                myCommand.Parameters.AddWithValue("@StartDate", startDate);
                myCommand.Parameters.AddWithValue("@EndDate", endDate);
                myCommand.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.SalesCommission);

                SqlDataReader myReader = myCommand.ExecuteReader();
                DataRow row;
                int vehicleID = 0;
                while (myReader.Read())
                {
                    vehicleID = NullHandler.ToInt32(myReader["VehicleID"]);
                    row = dt.NewRow();
                    row["VehicleID"] = vehicleID;
                    row["EmployeeName"] = myReader["EmployeeName"].ToString();
                    row["DeliveryDate"] = NullHandler.ToDateMin(myReader["DeliveryDate"]);
                    row["StockNumber"] = myReader["StockNumber"].ToString();
                    row["YearMakeModel"] = myReader["YearMakeModel"].ToString();
                    // Gross is computed once per row with DateTime.MaxValue as the date, so a long
                    // date range means one gross calculation per delivered vehicle.
                    row["Gross"] = GetVehicleGrossProfit(vehicleID, DateTime.MaxValue, false);
                    row["Commission"] = NullHandler.ToDecimal(myReader["Commission"]);
                    dt.Rows.Add(row);

                    // The total uses the same converted commission that is stored in the row, so
                    // it always matches the sum of the Commission column.
                    totalCommissions += NullHandler.ToDecimal(myReader["Commission"]);
                }

                myReader.Close();
                myCommand.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }

            // Added even after an error, so callers still receive a table, possibly partly filled,
            // together with the total of the rows read so far.
            retval.Add(dt);
            retval.Add(totalCommissions);


            return retval;
        }

        public ArrayList GetCommissions(DateTime startDate, DateTime endDate, int salesmanID, bool includeZeros)
        {
            ArrayList retval = new ArrayList();

            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("EmployeeName", typeof(string));
            dt.Columns.Add("DeliveryDate", typeof(DateTime));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("YearMakeModel", typeof(string));
            dt.Columns.Add("Gross", typeof(decimal));
            dt.Columns.Add("Commission", typeof(decimal));


            decimal totalCommissions = 0;

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string commandString;
                if (includeZeros)
                {
                    commandString = @"SELECT veh.VehicleID, emp.LastName + ', ' + emp.FirstName AS EmployeeName, 
                                vsh.DeliveryDate, veh.StockNumber, 
                                CAST(veh.Year AS VARCHAR) + ' ' + veh.Make + ' ' + veh.Model AS YearMakeModel,
                                dea.SalesCommission AS Commission
                                FROM VehicleSaleHeader vsh
                                INNER JOIN Deals dea ON vsh.VehicleID = dea.DealID
                                INNER JOIN Vehicles veh ON vsh.VehicleID = veh.VehicleID
                                LEFT JOIN Employees emp ON dea.SalesmanID = emp.EmployeeID
                                WHERE dea.SalesmanID = @ControlID
                                AND vsh.DeliveryDate BETWEEN @StartDate AND @EndDate
                                ORDER BY vsh.DeliveryDate, emp.LastName";
                }
                else
                {
                    commandString = @"SELECT veh.VehicleID, emp.LastName + ', ' + emp.FirstName AS EmployeeName, 
                                vsh.DeliveryDate, veh.StockNumber, 
                                CAST(veh.Year AS VARCHAR) + ' ' + veh.Make + ' ' + veh.Model AS YearMakeModel,
                                dea.SalesCommission AS Commission
                                FROM VehicleSaleHeader vsh
                                INNER JOIN Deals dea ON vsh.VehicleID = dea.DealID
                                INNER JOIN Vehicles veh ON vsh.VehicleID = veh.VehicleID
                                LEFT JOIN Employees emp ON dea.SalesmanID = emp.EmployeeID
                                WHERE dea.SalesmanID = @ControlID
                                AND vsh.DeliveryDate BETWEEN @StartDate AND @EndDate
                                AND ISNULL(dea.SalesCommission,0) !=0
                                ORDER BY vsh.DeliveryDate, emp.LastName";
                }
                SqlCommand myCommand = new SqlCommand(commandString, cn);
                myCommand.Parameters.AddWithValue("@StartDate", startDate);
                myCommand.Parameters.AddWithValue("@EndDate", endDate);
                myCommand.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.SalesCommission);
                myCommand.Parameters.AddWithValue("@ControlID", salesmanID);

                SqlDataReader myReader = myCommand.ExecuteReader();
                DataRow row;
                int vehicleID = 0;
                while (myReader.Read())
                {
                    vehicleID = NullHandler.ToInt32(myReader["VehicleID"]);
                    row = dt.NewRow();
                    row["VehicleID"] = vehicleID;
                    row["EmployeeName"] = myReader["EmployeeName"].ToString();
                    row["DeliveryDate"] = NullHandler.ToDateMin(myReader["DeliveryDate"]);
                    row["StockNumber"] = myReader["StockNumber"].ToString();
                    row["YearMakeModel"] = myReader["YearMakeModel"].ToString();
                    row["Gross"] = GetVehicleGrossProfit(vehicleID, DateTime.MaxValue, false);
                    row["Commission"] = NullHandler.ToDecimal(myReader["Commission"]);
                    dt.Rows.Add(row);

                    totalCommissions += NullHandler.ToDecimal(myReader["Commission"]);
                }

                myCommand.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }

            // The result has the same two-item layout as the other overload: the table first, then
            // the decimal total.
            retval.Add(dt);
            retval.Add(totalCommissions);

            return retval;
        }
    }
}

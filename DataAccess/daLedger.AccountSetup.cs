/*
 * Data access for the chart of accounts and its financial-statement categories. It copies
 * in-memory trial-balance and account-detail tables into database scratch tables, totals income
 * figures by summing per-account activity over a date range, checks whether names and IDs exist,
 * and creates or updates accounts and categories. Every method opens its own SqlConnection from
 * Pelbeza.UtilityCode.GetConnectionString, and most catch exceptions, show the message in a
 * message box, and then return whatever value they had built so far instead of throwing. The
 * instance fields such as _ledgerAccountType, _controlledBy and _fsCategory are shared state:
 * GetLedgerAccountInfo fills them, while AddNewLedgerAccountOld, SaveChartOfAccountsRecord and
 * SaveAccount read them, so they must be set before those calls. An account points at its category
 * through ChartOfAccounts.FSCategory, and each category points at a parent through ParentCategory.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// Replaces the contents of TempTrialBalance with one row for each row of tb, in the order
        /// of tb's rows. The columns of tb are read by position, not by name, so tb must carry
        /// account number, name, beginning, activity and ending in its first five columns. An empty
        /// tb leaves the table empty.
        /// </summary>
        public void FillTempTb(DataTable tb, DateTime startDate, DateTime endDate)
        {
            SqlConnection conn1 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                // The delete runs before any insert, so after the call the table holds only this
                // call's rows, and a second call replaces the earlier rows instead of adding to
                // them.
                conn1.Open();
                // empty out the table
                string sqlCmd = "DELETE FROM TempTrialBalance";
                SqlCommand cmmd = new SqlCommand(sqlCmd, conn1);
                cmmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            string strSQL = "SELECT * FROM TempTrialBalance";
            // populate the whole db table
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                // grab the data from the Trial Balance datatable
                object[] rowItems = tb.Rows[i].ItemArray;
                // Each cell is turned into text with ToString, so a DBNull cell becomes an empty
                // string rather than a database NULL.
                string acctNumber = rowItems[0].ToString();
                string acctName = rowItems[1].ToString();
                string Beginning = rowItems[2].ToString();
                string Activity = rowItems[3].ToString();
                string Ending = rowItems[4].ToString();
                strSQL = @"INSERT INTO TempTrialBalance(AcctNumber, AcctName, Beginning, Activity, Ending)
                        VALUES (@AcctNumber, @AcctName, @Beginning, @Activity, @Ending)";
                // A new command is built for each row on the one open connection. All five values
                // are bound as strings, so any conversion to the column types happens inside the
                // database, and a value it cannot convert makes ExecuteNonQuery throw, which
                // nothing in this method catches.
                SqlCommand cmd1 = new SqlCommand(strSQL, conn1);
                cmd1.Parameters.AddWithValue("@AcctNumber", acctNumber);
                cmd1.Parameters.AddWithValue("@AcctName", acctName);
                cmd1.Parameters.AddWithValue("@Beginning", Beginning);
                cmd1.Parameters.AddWithValue("@Activity", Activity);
                cmd1.Parameters.AddWithValue("@Ending", Ending);
                cmd1.ExecuteNonQuery();
            }
            // The connection is closed only after the last row has been inserted.
            conn1.Close();
        }
        /// <summary>
        /// Replaces the contents of TempLedgerAccountDetail with the rows of tb, mapped by position
        /// like FillTempTb. tb must have at least nine columns: column 0 is read but not stored,
        /// and columns 1 through 8 go to Date, Journal, Doc, Name, Control, Memo, Amount and
        /// Balance in that order.
        /// </summary>
        public void FillTempLedgerAccountDetail(DataTable tb, DateTime startDate, DateTime endDate)
        {
            SqlConnection conn1 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn1.Open();
                // empty out the table
                string sqlCmd = "DELETE FROM TempLedgerAccountDetail";
                SqlCommand cmmd = new SqlCommand(sqlCmd, conn1);
                cmmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            // populate the whole db table
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                // grab the data from the account detail datatable
                object[] rowItems = tb.Rows[i].ItemArray;
                // The first column of each row is not carried into the scratch table. The inserted
                // rows start from the date in column 1.
                rowItems[0].ToString();
                string myDate = rowItems[1].ToString();
                string myJournal = rowItems[2].ToString();
                string myDoc = rowItems[3].ToString();
                string myName = rowItems[4].ToString();
                string myControl = rowItems[5].ToString();
                string myMemo = rowItems[6].ToString();
                string myAmount = rowItems[7].ToString();
                string myBalance = rowItems[8].ToString();
                string strSQL = @"INSERT INTO TempLedgerAccountDetail(Date, Journal, Doc, Name, Control, Memo, Amount, Balance)
                        VALUES (@Date, @Journal, @Doc, @Name, @Control, @Memo, @Amount, @Balance)";
                SqlCommand cmd1 = new SqlCommand(strSQL, conn1);

                // The date is sent as the text that ToString produced for the cell, so the
                // database parses it with its own date rules.
                cmd1.Parameters.AddWithValue("@Date", myDate);
                cmd1.Parameters.AddWithValue("@Journal", myJournal);
                cmd1.Parameters.AddWithValue("@Doc", myDoc);
                cmd1.Parameters.AddWithValue("@Name", myName);
                cmd1.Parameters.AddWithValue("@Control", myControl);
                cmd1.Parameters.AddWithValue("@Memo", myMemo);
                // Amount and Balance are the only values that pass through
                // Pelbeza.UtilityCode.RemoveParenthesesFromString before binding. The other six go
                // in as their plain string form.
                cmd1.Parameters.AddWithValue("@Amount", Pelbeza.UtilityCode.RemoveParenthesesFromString(myAmount));
                cmd1.Parameters.AddWithValue("@Balance", Pelbeza.UtilityCode.RemoveParenthesesFromString(myBalance));

                cmd1.ExecuteNonQuery();
            }
            conn1.Close();
        }

        /// <summary>
        /// Sums the activity of every account whose type is Sales, Cost of Sales, Operating Expense
        /// or Other Income/Expense over the date range, then subtracts the house-loan total
        /// interest once. For example, activity amounts of 500, -200 and 50 with interest of 30
        /// give 350 - 30 = 320. The sign of the result follows whatever sign convention
        /// GetActivityAmountByLedgerAccount returns, because the amounts are added as they come.
        /// </summary>
        public decimal GetNetIncome(DateTime startDate, DateTime endDate)
        {
            decimal myNetIncome = 0;
            int thisLedgerAccountID;
            daHouseLoan daHouseLoan = new daHouseLoan();
            // The interest total is fetched before the try block, so an exception from daHouseLoan
            // reaches the caller instead of the message box.
            decimal myHouseLoanInterest = daHouseLoan.GetTotalInterest(startDate, endDate);
            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                c.Open();
                //select all of the sales, operating expense and other income/expense
                string strSQL = @"SELECT LedgerAccountID
                            FROM ChartOfAccounts
                            WHERE LedgerAccountType ='Sales'
                            OR LedgerAccountType ='Cost of Sales'
                            OR LedgerAccountType = 'Operating Expense'
                            OR LedgerAccountType = 'Other Income/Expense'";
                // The reader stays open while GetActivityAmountByLedgerAccount is called for each
                // row. Accounts whose type matches none of the four listed strings, including a
                // NULL type, are left out of the total.
                SqlCommand myCommand = new SqlCommand(strSQL, c);
                SqlDataReader rd = myCommand.ExecuteReader();
                while (rd.Read())
                {
                    thisLedgerAccountID = Pelbeza.NullHandler.ToInt32(rd["LedgerAccountID"]);
                    // The fourth argument is passed as false here and in the two sibling totals,
                    // so the three methods add up activity in the same way.
                    myNetIncome = myNetIncome + GetActivityAmountByLedgerAccount(
                                    thisLedgerAccountID, startDate, endDate
                                    , false);
                }
                // take out the HouseLoanInterest part
                myNetIncome = myNetIncome - myHouseLoanInterest;
            }
            catch (Exception ex)
            {
                // If the query or any per-account call fails, the message is shown and the running
                // sum is returned as it stands. If the failure happens inside the loop, the
                // interest subtraction is also skipped.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }
            return myNetIncome;
        }
        /// <summary>
        /// Totals the activity of Sales, Cost of Sales and Operating Expense accounts only.
        /// Compared with GetNetIncome it leaves out the Other Income/Expense accounts and makes no
        /// house-loan interest adjustment. The variable keeps the name myNetIncome even though it
        /// holds this narrower sum.
        /// </summary>
        public decimal GetOperatingIncome(DateTime startDate, DateTime endDate)
        {
            decimal myNetIncome = 0;
            int thisLedgerAccountID;
            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                c.Open();
                //select all of the sales and operating expense
                string strSQL = @"SELECT LedgerAccountID
                            FROM ChartOfAccounts
                            WHERE LedgerAccountType ='Sales'
                            OR LedgerAccountType ='Cost of Sales'
                            OR LedgerAccountType ='Operating Expense'";
                SqlCommand myCommand = new SqlCommand(strSQL, c);
                SqlDataReader rd = myCommand.ExecuteReader();
                while (rd.Read())
                {
                    // Amounts are added with their sign unchanged, as in GetNetIncome. On an
                    // exception the partial sum is returned after the message box.
                    thisLedgerAccountID = Pelbeza.NullHandler.ToInt32(rd["LedgerAccountID"]);
                    myNetIncome = myNetIncome + GetActivityAmountByLedgerAccount(
                                    thisLedgerAccountID, startDate, endDate
                                    , false);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }
            return myNetIncome;
        }
        /// <summary>
        /// Walks the Other Income/Expense accounts and builds a total with the opposite sign to
        /// GetNetIncome. Each account's activity is subtracted, except the account matching
        /// Pelbeza.LedgerAccountMapping.HouseLoanInterest, whose value comes from daHouseLoan and
        /// is added. For example, activity of 100 and -40 on two ordinary accounts plus 25 of loan
        /// interest gives 0 - 100 + 40 + 25 = -35.
        /// </summary>
        public decimal GetOtherIncomeAndExpense(DateTime startDate, DateTime endDate)
        {
            decimal myNetIncome = 0;
            int thisLedgerAccountID;
            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                c.Open();
                //select all of the other income/expense
                string strSQL = @"SELECT LedgerAccountID
                            FROM ChartOfAccounts
                            WHERE LedgerAccountType ='Other Income/Expense'";
                SqlCommand myCommand = new SqlCommand(strSQL, c);
                SqlDataReader rd = myCommand.ExecuteReader();
                while (rd.Read())
                {
                    thisLedgerAccountID = Pelbeza.NullHandler.ToInt32(rd["LedgerAccountID"]);
                    // For the house-loan interest account, the ledger activity is not used at all.
                    // The total interest for the range is taken from daHouseLoan instead, which
                    // matches the amount GetNetIncome subtracts.
                    if (thisLedgerAccountID == Pelbeza.LedgerAccountMapping.HouseLoanInterest)
                    {
                        daHouseLoan daHouseLoan = new daHouseLoan();
                        myNetIncome = myNetIncome + daHouseLoan.GetTotalInterest(startDate, endDate);
                    }
                    else
                    {
                        // Subtracting here flips the sign convention used by GetNetIncome and
                        // GetOperatingIncome, which add the same amounts unchanged.
                        myNetIncome = myNetIncome - GetActivityAmountByLedgerAccount(
                                        thisLedgerAccountID, startDate, endDate
                                        , false);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }
            return myNetIncome;
        }
        /// <summary>
        /// Returns a one-column DataTable of every account name in ChartOfAccounts. The row order
        /// is whatever the database returns, because there is no ORDER BY. On an error the table
        /// comes back empty, or holding whatever Load read before the failure.
        /// </summary>
        public DataTable GetLedgerAccountNames()
        {
              DataTable myTable = new DataTable();
              string mySql = "SELECT [LedgerAccountName] FROM ChartOfAccounts";
                    SqlConnection conn1 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                    try
                    {
                        conn1.Open();
                        SqlCommand cmd = new SqlCommand(mySql, conn1);
                        // With CommandBehavior.CloseConnection, closing the reader also closes
                        // conn1. The Close in the finally block is then a harmless second close on
                        // an already closed connection.
                        SqlDataReader myReader = (cmd.ExecuteReader(CommandBehavior.CloseConnection));
                        myTable.Load(myReader);
                        myReader.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        conn1.Close();
                    }
            return myTable;
        }
        /// <summary>
        /// Returns true when at least one ChartOfAccounts row has exactly this name, using the
        /// database collation's rules for case and trailing spaces. The name is first passed
        /// through Pelbeza.NullHandler.MyToString. The method returns false when nothing matches
        /// and also when the query fails.
        /// </summary>
        public bool GoodLedgerAccountName(string thisLedgerAccountName)
        {
            thisLedgerAccountName = Pelbeza.NullHandler.MyToString(thisLedgerAccountName);
            bool rolling = false;

            SqlConnection conn1 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn1.Open();
                string mySql = "SELECT LedgerAccountName FROM ChartOfAccounts WHERE LedgerAccountName = @LedgerAccountName";
                SqlCommand cmd4 = new SqlCommand(mySql, conn1);
                cmd4.Parameters.AddWithValue("@LedgerAccountName", thisLedgerAccountName);
                SqlDataReader rd1 = (cmd4.ExecuteReader(CommandBehavior.CloseConnection));
                // Only whether a row exists matters. No column is read, and duplicate names still
                // give true.
                if (rd1.HasRows)
                {
                    rolling = true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                conn1.Close();

            }
            return rolling;
        }
        /// <summary>
        /// Reports whether any FSCategories row has the given name. It counts matches instead of
        /// reading a row, and returns false both for a count of zero and after a failed query.
        /// </summary>
        public bool GoodFSCategoryName(string categoryName)
        {
            categoryName = Pelbeza.NullHandler.MyToString(categoryName);
            bool returnValue = false;

            SqlConnection conn1 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn1.Open();
                string mySql = "SELECT COUNT(*) FROM FSCategories WHERE CategoryName = @CategoryName";
                SqlCommand cmd4 = new SqlCommand(mySql, conn1);
                cmd4.Parameters.AddWithValue("@CategoryName", categoryName);
                // The COUNT(*) scalar is converted with Pelbeza.NullHandler.ToInt32, so any count
                // of one or more gives true. For example, two categories with the same name give
                // 2, which is greater than 0.
                if (Pelbeza.NullHandler.ToInt32(cmd4.ExecuteScalar()) > 0)
                {
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                conn1.Close();

            }
            return returnValue;
        }
        /// <summary>
        /// Looks up a category's ID by exact name. AddNewLedgerAccountOld treats a 0 from the same
        /// kind of ToInt32 conversion as "not found", so callers can read 0 that way too. The
        /// method also returns 0 after a failed query.
        /// </summary>
        public int GetFSCategoryID(string categoryName)
        {
            categoryName = Pelbeza.NullHandler.MyToString(categoryName);
            int returnValue = 0;

            SqlConnection conn1 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn1.Open();
                string mySql = "SELECT CategoryID FROM FSCategories WHERE CategoryName = @CategoryName";
                SqlCommand cmd4 = new SqlCommand(mySql, conn1);
                cmd4.Parameters.AddWithValue("@CategoryName", categoryName);
                // ExecuteScalar returns only the first column of the first row. When several
                // categories share a name, one of them is returned, and which one is not fixed
                // because the query has no ORDER BY.
                returnValue = Pelbeza.NullHandler.ToInt32(cmd4.ExecuteScalar());
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                conn1.Close();

            }
            return returnValue;
        }
        /// <summary>
        /// Returns true when a ChartOfAccounts row has this ID and false when none does or the
        /// query fails. The reader opens with CloseConnection, so closing the connection in finally
        /// also ends the reader.
        /// </summary>
        public bool GoodAccountID(int thisLedgerAccountID)
        {
            thisLedgerAccountID = Pelbeza.NullHandler.ToInt32(thisLedgerAccountID);
            bool rolling = false;

            SqlConnection conn1 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn1.Open();
                string mySql = "SELECT LedgerAccountID FROM ChartOfAccounts WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand cmd4 = new SqlCommand(mySql, conn1);
                cmd4.Parameters.AddWithValue("@LedgerAccountID", thisLedgerAccountID);
                SqlDataReader rd1 = (cmd4.ExecuteReader(CommandBehavior.CloseConnection));
                if (rd1.HasRows)
                {
                    rolling = true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                conn1.Close();

            }
            return rolling;
        }
        /// <summary>
        /// Adds a ledger account from the instance fields, linking it to the category named
        /// categoryName and creating that category first if the name is not found. The parent
        /// category, statement type and reverse-sign flag chosen below are used only when a new
        /// category has to be created. When the category already exists, they are ignored and the
        /// account joins it as it is.
        /// </summary>
        public void AddNewLedgerAccountOld(string categoryName)
        {
            int newCategoryID = 0;
            bool mustRevert = false;
            string thisStatementType = "";
            // The "(None)" choice is stored back into _controlledBy as an empty string. The field
            // itself changes, not just the value used for this insert.
            if (_controlledBy == "(None)")
            {
                _controlledBy = "";
            }
            // These checks are separate ifs rather than an else-if chain, but the type strings are
            // all different, so at most one branch runs. A type matching none of them leaves
            // parent 0, an empty statement type and no sign reversal.
            if (_ledgerAccountType == "Asset")
            {
                newCategoryID = 1;
                thisStatementType = "Balance Sheet";
            }
            if (_ledgerAccountType == "Liability")
            {
                newCategoryID = 4;
                mustRevert = true;
                thisStatementType = "Balance Sheet";
            }
            if (_ledgerAccountType == "Equity (Permanent)")
            {
                newCategoryID = 5;
                mustRevert = true;
                thisStatementType = "Balance Sheet";
            }
            if (_ledgerAccountType == "Equity (Gets Closed)")
            {
                newCategoryID = 5;
                mustRevert = true;
                thisStatementType = "Balance Sheet";
            }
            if (_ledgerAccountType == "Sales")
            {
                newCategoryID = 8;
                mustRevert = true;
                thisStatementType = "Income Statement";
            }
            if (_ledgerAccountType == "Cost of Sales")
            {
                newCategoryID = 9;
                mustRevert = false;
                thisStatementType = "Income Statement";
            }
            if (_ledgerAccountType == "Operating Expense")
            {
                newCategoryID = 14;
                thisStatementType = "Income Statement";
            }
            // In this method Other Income/Expense gets parent 14, the same as Operating Expense,
            // and mustRevert keeps its starting value of false.
            if (_ledgerAccountType == "Other Income/Expense")
            {
                newCategoryID = 14;
                thisStatementType = "Income Statement";
            }
            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                c.Open();
                // the FSCategory is different.
                 // did we already create the category?
                string strSQL = @"SELECT CategoryID FROM FSCategories WHERE CategoryName = @CategoryName";
                SqlCommand cmd1 = new SqlCommand(strSQL, c);
                // The @CategoryName parameter added here for the lookup stays on cmd1 and is
                // reused unchanged by the category insert below.
                cmd1.Parameters.AddWithValue("@CategoryName", categoryName);
                // A result of 0 is taken to mean that no category with that name exists yet.
                int foundCategoryID = Pelbeza.NullHandler.ToInt32(cmd1.ExecuteScalar());
                if(foundCategoryID == 0)
                {
                    // create the category
                    // generate a new category ID
                    strSQL = @"SELECT TOP 1 CategoryID FROM FSCategories ORDER BY CategoryID DESC";
                    cmd1.CommandText = strSQL;
                    // The next ID is computed as the highest existing CategoryID plus 1. Example:
                    // a highest ID of 22 gives 23. The identity assigned by the insert then
                    // replaces it as the account's FSCategory.
                    foundCategoryID = Pelbeza.NullHandler.ToInt32(cmd1.ExecuteScalar()) + 1;
                    // The command text is swapped, but the parameters are kept. @CategoryName
                    // still holds categoryName from the lookup, and the remaining insert
                    // parameters are added next.
                    strSQL = @"INSERT INTO FSCategories
                            (CategoryName, StatementType, 
                             LedgerAccountType, ParentCategory, 
                             Collapse, IsProtected, 
                             ReverseSign, SortOrder)
                             VALUES
                             (@CategoryName, @StatementType, @LedgerAccountType,
                              @ParentCategory,
                              @Collapse, @IsProtected, @ReverseSign, 1)
                             SET @CategoryID = SCOPE_IDENTITY()";
                    cmd1.CommandText = strSQL;
                    // @CategoryID is added as an output parameter whose starting value is the
                    // computed ID. After the insert, SCOPE_IDENTITY overwrites it with the
                    // identity the database actually assigned.
                    cmd1.Parameters.AddWithValue("@CategoryID", foundCategoryID).Direction = ParameterDirection.Output;
                    cmd1.Parameters.AddWithValue("@StatementType", thisStatementType);
                    cmd1.Parameters.AddWithValue("@ParentCategory", newCategoryID);
                    cmd1.Parameters.AddWithValue("@LedgerAccountType", _ledgerAccountType);
                    cmd1.Parameters.AddWithValue("@Collapse", true);
                    cmd1.Parameters.AddWithValue("@IsProtected", false);
                    cmd1.Parameters.AddWithValue("@ReverseSign", mustRevert);
                    cmd1.ExecuteNonQuery();
                    // The identity read from the output parameter becomes the account's
                    // FSCategory.
                    foundCategoryID = (int)cmd1.Parameters["@CategoryID"].Value;
                }
                // else that category already exists

                 //then add the account to the Chart Of Accounts
                strSQL = @"INSERT INTO ChartOfAccounts 
                            (LedgerAccountName, LedgerAccountDescription, LedgerAccountType, 
                            LedgerAccountSumType, FSCategory, ControlledBy, PostByAjeOnly, SortOrder, IsProtected)
                            VALUES (@LedgerAccountName, @LedgerAccountDescription, @AccountType, 
                                    @SumType, @FSCategory, @ControlledBy, @PostByAjeOnly, 
                                    @SortOrder, @IsProtected)";
                cmd1.CommandText = strSQL;
                // The earlier lookup and category parameters are cleared so that @IsProtected,
                // which both inserts use, is bound only once and with the account's own
                // _isProtected value.
                cmd1.Parameters.Clear();
                cmd1.Parameters.AddWithValue("@LedgerAccountName", _ledgerAccountName);
                cmd1.Parameters.AddWithValue("@LedgerAccountDescription", _ledgerAccountDescription);
                cmd1.Parameters.AddWithValue("@AccountType", _ledgerAccountType);
                cmd1.Parameters.AddWithValue("@SumType", _ledgerAccountSumType);
                // The account always uses foundCategoryID, which is either the existing category's
                // ID or the identity just created.
                cmd1.Parameters.AddWithValue("@FSCategory", foundCategoryID);
                cmd1.Parameters.AddWithValue("@ControlledBy", _controlledBy);
                cmd1.Parameters.AddWithValue("@PostByAjeOnly", _postByAjeOnly);
                cmd1.Parameters.AddWithValue("@SortOrder", _sortOrder);
                cmd1.Parameters.AddWithValue("@IsProtected", _isProtected);
                cmd1.ExecuteNonQuery();
                cmd1.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }

        }
        /// <summary>
        /// Inserts a bank account under a fixed setup: type Asset, sum type Bank, and FSCategory 1,
        /// the same number the other add methods use as the Asset parent. Columns not listed in the
        /// insert get their database defaults. The name is not checked against existing accounts.
        /// </summary>
        public void AddNewCheckingAccount(string checkingAccountName)
        {
            string strSQL = @"INSERT INTO ChartOfAccounts 
                        (LedgerAccountName, LedgerAccountType, 
                            LedgerAccountSumType, FSCategory) 
                        VALUES (@LedgerAccountName, @LedgerAccountType, 
                            @SumType, @FSCategory)";
            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                c.Open();
                
                //add the account to the Chart Of Accounts
                SqlCommand cmd1 = new SqlCommand(strSQL, c);
                cmd1.Parameters.AddWithValue("@LedgerAccountName", checkingAccountName);
                cmd1.Parameters.AddWithValue("@LedgerAccountType", "Asset");
                cmd1.Parameters.AddWithValue("@SumType", "Bank");
                // The account is placed directly in category 1. Unlike AddNewLedgerAccount, no
                // category of its own is created.
                cmd1.Parameters.AddWithValue("@FSCategory", 1);
                cmd1.ExecuteNonQuery();
                cmd1.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }

        }
        /// <summary>
        /// Creates a new FSCategories row named after the account, then a ChartOfAccounts row that
        /// points at it. The account type chooses the parent category, statement and sign. For
        /// example, ("Bank Fees", "Operating Expense") creates the category "Bank Fees" with parent
        /// 14, Income Statement and ReverseSign false, then an account whose FSCategory is that
        /// category's new identity.
        /// </summary>
        public void AddNewLedgerAccount(string ledgerAccountName, string ledgerAccountType)
        {
            // go through each case
            int myParentCategory;
            string myStatementType = "";
            bool myMustRevert = false; // do we need to reverse the sign for the balance sheet or income statement
            // The type decides the parent category, the statement and whether the sign is
            // reversed. Liability, both equity types, Sales and Other Income/Expense are the reversed ones.
            if (ledgerAccountType == "Asset")
            {
                myParentCategory = 1;
                myStatementType = "Balance Sheet";
            }
            else if (ledgerAccountType == "Liability")
            {
                myParentCategory = 4;
                myStatementType = "Balance Sheet";
                myMustRevert = true;
            }
            else if (ledgerAccountType == "Equity (Permanent)")
            {
                myParentCategory = 5;
                myStatementType = "Balance Sheet";
                myMustRevert = true;
            }
            else if (ledgerAccountType == "Equity (Gets Closed)")
            {
                myParentCategory = 5;
                myStatementType = "Balance Sheet";
                myMustRevert = true;
            }
            else if (ledgerAccountType == "Sales")
            {
                myParentCategory = 8;
                myStatementType = "Income Statement";
                myMustRevert = true;
            }
            else if (ledgerAccountType == "Cost of Sales")
            {
                myParentCategory = 9;
                myStatementType = "Income Statement";
            }
            else if (ledgerAccountType == "Operating Expense")
            {
                myParentCategory = 14;
                myStatementType = "Income Statement";
            }
            else // "Other Income/Expense":
            {
                // Every type string not matched above lands here, not only "Other Income/Expense".
                // This final else also gives myParentCategory a value on every path, which the
                // compiler requires before its later use.
                myParentCategory = 15;
                myStatementType = "Income Statement";
                myMustRevert = true;
            }
            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                c.Open();
                //create a category with the same name as the account name
                string strSQL = @"INSERT INTO FSCategories
                            (CategoryName, StatementType, 
                                LedgerAccountType, ParentCategory, 
                                Collapse, IsProtected, 
                                ReverseSign, SortOrder)
                        VALUES
                            (@CategoryName, @StatementType, @LedgerAccountType,
                                @ParentCategory, @Collapse, 
                                @IsProtected, @ReverseSign, 1)
                            SET @CategoryID = SCOPE_IDENTITY()";
                SqlCommand cmd1 = new SqlCommand(strSQL, c);
                // The output parameter is declared as Int, so the identity that SCOPE_IDENTITY
                // returns arrives as an int and the cast below succeeds.
                SqlParameter p = new SqlParameter("@CategoryID", SqlDbType.Int);
                p.Direction = ParameterDirection.Output;
                cmd1.Parameters.Add(p);
                cmd1.Parameters.AddWithValue("@CategoryName", ledgerAccountName);
                cmd1.Parameters.AddWithValue("@StatementType", myStatementType);
                cmd1.Parameters.AddWithValue("@LedgerAccountType", ledgerAccountType);
                cmd1.Parameters.AddWithValue("@ParentCategory", myParentCategory);
                cmd1.Parameters.AddWithValue("@Collapse", true);
                cmd1.Parameters.AddWithValue("@IsProtected", false);
                cmd1.Parameters.AddWithValue("@ReverseSign", myMustRevert);
                cmd1.ExecuteNonQuery();
                // The identity is read only after ExecuteNonQuery, because output parameter values
                // are filled in when the command completes.
                int myNewCategoryID = (int)p.Value;
                //then add the account to the Chart Of Accounts
                strSQL = @"INSERT INTO ChartOfAccounts 
                            (LedgerAccountName, LedgerAccountType, LedgerAccountDescription, LedgerAccountSumType, 
                            FSCategory, SortOrder, ControlledBy, PostByAjeOnly, IsProtected)
                            VALUES (@LedgerAccountName, @AccountType, NULL, NULL, 
                            @FSCategory, NULL, NULL, @PostByAjeOnly, @IsProtected)";
                // cmd1 is reused without clearing its parameters. The account insert therefore
                // picks up @IsProtected = false from the category insert, while the category-only
                // parameters are sent too but never referenced. Description, sum type, sort order
                // and ControlledBy are written as explicit NULLs.
                cmd1.CommandText = strSQL;
                cmd1.Parameters.AddWithValue("@LedgerAccountName", ledgerAccountName);
                cmd1.Parameters.AddWithValue("@AccountType", ledgerAccountType);
                cmd1.Parameters.AddWithValue("@FSCategory", myNewCategoryID);
                cmd1.Parameters.AddWithValue("@PostByAjeOnly", false);
                // The two inserts run as separate statements. If this second insert fails, the
                // category created above stays in FSCategories with no account pointing at it.
                cmd1.ExecuteNonQuery();
                cmd1.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }
        }
        /// <summary>
        /// Writes every editable column of one account, including IsProtected and Tag, from the
        /// instance fields. The fields must be fully set first; GetLedgerAccountInfo loads most of
        /// them but not the name or the tag. An ID that matches no row updates nothing and raises
        /// no error.
        /// </summary>
        public void SaveChartOfAccountsRecord(int ledgerAccountID)
        {
            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                c.Open();
                string strSQL = @"UPDATE ChartOfAccounts 
                            SET LedgerAccountName = @LedgerAccountName, LedgerAccountType = @LedgerAccountType,
                            LedgerAccountDescription = @LedgerAccountDescription, 
                            LedgerAccountSumType = @LedgerAccountSumType, FSCategory = @FSCategory,
                            SortOrder = @SortOrder, ControlledBy = @ControlledBy, PostByAjeOnly = @PostByAjeOnly,
                            IsProtected = @IsProtected, Tag = @Tag
                            WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand cmd1 = new SqlCommand(strSQL, c);
                // Only the row key comes from the argument. All the other values come from the
                // instance fields, so a stale field overwrites the stored column.
                cmd1.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                cmd1.Parameters.AddWithValue("@LedgerAccountName", _ledgerAccountName);
                cmd1.Parameters.AddWithValue("@LedgerAccountType", _ledgerAccountType);
                cmd1.Parameters.AddWithValue("@LedgerAccountDescription", _ledgerAccountDescription);
                cmd1.Parameters.AddWithValue("@LedgerAccountSumType", _ledgerAccountSumType);
                cmd1.Parameters.AddWithValue("@FSCategory", _fsCategory);
                cmd1.Parameters.AddWithValue("@SortOrder", _sortOrder);
                cmd1.Parameters.AddWithValue("@ControlledBy", _controlledBy);
                cmd1.Parameters.AddWithValue("@PostByAjeOnly", _postByAjeOnly);
                cmd1.Parameters.AddWithValue("@IsProtected", _isProtected);
                cmd1.Parameters.AddWithValue("@Tag", _tag);
                cmd1.ExecuteNonQuery();
                cmd1.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }
        }
        /// <summary>
        /// A narrower update than SaveChartOfAccountsRecord. It writes name, type, description,
        /// category, ControlledBy, PostByAjeOnly and sort order from the fields, and leaves
        /// LedgerAccountSumType, IsProtected and Tag as they are in the database.
        /// </summary>
        public void SaveAccount(int ledgerAccountID)
        {
            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                c.Open();
                string strSQL = @"UPDATE ChartOfAccounts 
                            SET LedgerAccountName = @LedgerAccountName, LedgerAccountType = @LedgerAccountType,
                            LedgerAccountDescription = @LedgerAccountDescription, 
                            FSCategory = @FSCategory,
                            ControlledBy = @ControlledBy, PostByAjeOnly = @PostByAjeOnly,
                            SortOrder = @SortOrder
                            WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand cmd1 = new SqlCommand(strSQL, c);
                cmd1.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                cmd1.Parameters.AddWithValue("@LedgerAccountName", _ledgerAccountName);
                cmd1.Parameters.AddWithValue("@LedgerAccountDescription", _ledgerAccountDescription);
                cmd1.Parameters.AddWithValue("@LedgerAccountType", _ledgerAccountType);
                cmd1.Parameters.AddWithValue("@FSCategory", _fsCategory);
                cmd1.Parameters.AddWithValue("@ControlledBy", _controlledBy);
                cmd1.Parameters.AddWithValue("@PostByAjeOnly", _postByAjeOnly);
                cmd1.Parameters.AddWithValue("@SortOrder", _sortOrder);
                cmd1.ExecuteNonQuery();
                cmd1.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }
        }
        /// <summary>
        /// Inserts a new category when categoryID is 0 and returns its new identity. Otherwise it
        /// updates the row with that ID and returns the ID unchanged. Unlike the account-creation
        /// methods, this one stores the caller's sortOrder instead of a fixed 1.
        /// </summary>
        public int SaveCategory(int categoryID, string categoryName, string statementType, string accountType,
                            int parentCategory, bool collapse, bool isProtected, bool reverseSign, int sortOrder)
        {
            // The result starts as the ID passed in. If the insert fails, the caller gets back 0,
            // the same "no category" value it sent.
            int returnValue = categoryID;
            string strSQL = "";

            SqlConnection c = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            SqlCommand myCommand = new SqlCommand();
            try
            {
                c.Open();
                myCommand.Connection = c;
                // Zero is the marker for a new category, so a real category cannot be edited
                // through an ID of 0.
                if (categoryID == 0)
                {
                    // new category requested
                    // CategoryID is an identity
                    strSQL = @"INSERT INTO FSCategories
                            (CategoryName, StatementType, LedgerAccountType, ParentCategory, Collapse, IsProtected, ReverseSign, SortOrder)
                            VALUES
                            (@CategoryName, @StatementType, @LedgerAccountType, @ParentCategory, @Collapse, @IsProtected, @ReverseSign, @SortOrder)
                            SET @CategoryID = SCOPE_IDENTITY()";
                    myCommand.CommandText = strSQL;
                    SqlParameter p = new SqlParameter("@CategoryID", SqlDbType.Int);
                    p.Direction = ParameterDirection.Output;
                    // The output parameter is added before the others. Parameters are bound by
                    // name, so this order does not affect the SQL.
                    myCommand.Parameters.Add(p);

                    myCommand.Parameters.AddWithValue("@CategoryName", categoryName);
                    myCommand.Parameters.AddWithValue("@StatementType", statementType);
                    myCommand.Parameters.AddWithValue("@LedgerAccountType", accountType);
                    myCommand.Parameters.AddWithValue("@ParentCategory", parentCategory);
                    myCommand.Parameters.AddWithValue("@Collapse", collapse);
                    myCommand.Parameters.AddWithValue("@IsProtected", isProtected);
                    myCommand.Parameters.AddWithValue("@ReverseSign", reverseSign);
                    myCommand.Parameters.AddWithValue("@SortOrder", sortOrder);
                    
                    
                    myCommand.ExecuteNonQuery();

                    // The new identity is returned so that the caller can link an account, or a
                    // child category, to it.
                    returnValue = (int)p.Value;
                }
                else
                {
                    // editing existing category
                    strSQL = @"UPDATE FSCategories 
                             SET CategoryName = @CategoryName, 
                                StatementType = @StatementType,
                                LedgerAccountType = @LedgerAccountType, 
                                ParentCategory = @ParentCategory,
                                Collapse = @Collapse,
                                IsProtected = @IsProtected, 
                                ReverseSign = @ReverseSign,
                                SortOrder = @SortOrder
                             WHERE CategoryID = @CategoryID";
                    myCommand.CommandText = strSQL;
                    // In an update, an ID that matches no row changes nothing and is still
                    // returned as if it had been saved.
                    myCommand.Parameters.AddWithValue("@CategoryID", categoryID);
                    myCommand.Parameters.AddWithValue("@CategoryName", categoryName);
                    myCommand.Parameters.AddWithValue("@StatementType", statementType);
                    myCommand.Parameters.AddWithValue("@ParentCategory", parentCategory);
                    myCommand.Parameters.AddWithValue("@LedgerAccountType", accountType);
                    myCommand.Parameters.AddWithValue("@Collapse", collapse);
                    myCommand.Parameters.AddWithValue("@IsProtected", isProtected);
                    myCommand.Parameters.AddWithValue("@ReverseSign", reverseSign);
                    myCommand.Parameters.AddWithValue("@SortOrder", sortOrder);
                    myCommand.ExecuteNonQuery();

                }
                myCommand.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                c.Close();
            }
            return returnValue;
        }
        /// <summary>
        /// Loads one account's stored settings into the instance fields that the save and add
        /// methods later read. It does not set _ledgerAccountName or _tag, so those keep whatever
        /// they held before.
        /// </summary>
        public void GetLedgerAccountInfo(int ledgerAccountID)
        {
            SqlConnection conn1 = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn1.Open();
                // StatementType is computed in the query, not stored. The four income types map to
                // Income Statement, and every other value, including a NULL type, maps to Balance
                // Sheet.
                string strSQL = @"SELECT c.LedgerAccountType, c.LedgerAccountDescription, c.FSCategory, 
                                c.LedgerAccountSumType, c.ControlledBy, c.PostByAjeOnly, c.IsProtected, c.SortOrder,
                                CASE
                                    WHEN c.LedgerAccountType  ='Sales' THEN 'Income Statement'
                                    WHEN c.LedgerAccountType ='Cost of Sales' THEN 'Income Statement'
                                    WHEN c.LedgerAccountType = 'Operating Expense' THEN 'Income Statement'
                                    WHEN c.LedgerAccountType = 'Other Income/Expense' THEN 'Income Statement'
                                    ELSE 'Balance Sheet'
                                END AS StatementType
                                FROM ChartOfAccounts c
                                WHERE c.LedgerAccountID = @LedgerAccountID";
                SqlCommand myCommand = new SqlCommand(strSQL, conn1);
                myCommand.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                SqlDataReader rd = myCommand.ExecuteReader();
                // The ID matches at most one row, so the loop runs once or not at all. When no
                // account has this ID, every field keeps its previous value instead of being
                // reset.
                while (rd.Read())
                {
                    // ToString on a DBNull column value gives an empty string, so NULL text
                    // columns load as "". The numeric and flag columns go through
                    // Pelbeza.NullHandler instead.
                    _ledgerAccountType = rd["LedgerAccountType"].ToString();
                    _statementType = rd["StatementType"].ToString();
                    _ledgerAccountDescription = rd["LedgerAccountDescription"].ToString();
                    _fsCategory = Pelbeza.NullHandler.ToInt32(rd["FSCategory"]);
                    _ledgerAccountSumType = rd["LedgerAccountSumType"].ToString();
                    _controlledBy = rd["ControlledBy"].ToString();
                    _postByAjeOnly = Pelbeza.NullHandler.ToBool(rd["PostByAjeOnly"]);
                    _isProtected = Pelbeza.NullHandler.ToBool(rd["IsProtected"]);
                    _sortOrder = Pelbeza.NullHandler.ToInt32(rd["SortOrder"]);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                conn1.Close();
            }
        }
    }
}

/*
 * Reads chart-of-accounts and financial-statement category data from SQL Server for the ledger
 * class. Results either fill the class's private fields, for one account or one category, or come
 * back as booleans, dates, amounts or DataTables. Each database method opens its own SqlConnection
 * from UtilityCode.GetConnectionString, runs parameterized SQL and closes the connection in a
 * finally block; the one open connection passed on is the one given to ReverseSign. Exceptions
 * thrown inside the try blocks are caught and shown in a MessageBox, and the method then returns
 * its default or partly built result. The account lists share a two-column
 * LedgerAccountID/LedgerAccountName shape, and the beginning-balance methods combine year-end
 * balances, activity sums and per-control transaction sums into an opening amount for a period.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DataAccess {
    public partial class daLedger {

        // START FUNCTIONS

        public void GetChartOfAccountsRecord(int ledgerAccountID) {
            // Loads one ChartOfAccounts row into the class's private account fields, which later
            // code reads instead of a return value. If no row matches, the fields keep whatever an
            // earlier call left in them, so this method alone does not tell a missing ID from a
            // found one.
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                String strSQL = "SELECT * FROM ChartOfAccounts WHERE LedgerAccountID = @LedgerAccountID";

                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);

                // SELECT * is read by column name, so column order in the table does not matter,
                // but renaming any of the eleven columns read below fails this loop at run time.
                SqlDataReader thisReader = thisCommand.ExecuteReader();
                // The loop runs once for each matching row; if several rows matched, the last one
                // read would own the fields.
                while (thisReader.Read()) {
                    // Integer, boolean and date columns go through the NullHandler converters,
                    // while the text columns use ToString, which turns a database NULL (DBNull)
                    // into an empty string.
                    _ledgerAccountID = Pelbeza.NullHandler.ToInt32(thisReader["LedgerAccountID"]);
                    _ledgerAccountName = thisReader["LedgerAccountName"].ToString();
                    _ledgerAccountType = thisReader["LedgerAccountType"].ToString();
                    _ledgerAccountDescription = thisReader["LedgerAccountDescription"].ToString();
                    _ledgerAccountSumType = thisReader["LedgerAccountSumType"].ToString();
                    _fsCategory = Pelbeza.NullHandler.ToInt32(thisReader["FSCategory"]);
                    _sortOrder = Pelbeza.NullHandler.ToInt32(thisReader["SortOrder"]);
                    _controlledBy = thisReader["ControlledBy"].ToString();
                    _postByAjeOnly = Pelbeza.NullHandler.ToBool(thisReader["PostByAjeOnly"]);
                    _isProtected = Pelbeza.NullHandler.ToBool(thisReader["IsProtected"]);
                    // Tag is stored as a date here; GetControlledAccountsToSchedule and
                    // GetScheduledAccountCloseDate also read this column as a date.
                    _tag = Pelbeza.NullHandler.ToDateMin(thisReader["Tag"]);
                }

            } catch (Exception err) {
                // The message box is the only report of a failure; the caller gets no exception
                // and the fields may be unchanged or only partly filled.
                MessageBox.Show(err.Message);
            } finally {
                // Closing in finally runs after success and after a caught error alike, so the
                // connection is closed either way.
                thisConnection.Close();
            }

        }

        /// <summary>
        /// Returns true when at least one FSCategories row names categoryID as its ParentCategory.
        /// Any exception yields false, the same answer as a category with no children.
        /// </summary>
        public bool IsParentCategory(int categoryID) {
            bool isParent = false;
            int categories = 0;

            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();

                String strSQL = @"SELECT COUNT(*) FROM FSCategories
                                    WHERE ParentCategory = @CategoryID";

                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@CategoryID", categoryID);

                // COUNT(*) always returns one row, so the scalar is a count: two child rows give 2
                // and true, no child rows give 0 and false.
                categories = Pelbeza.NullHandler.ToInt32(thisCommand.ExecuteScalar());
                if (categories > 0) {
                    isParent = true;
                }

            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }

            return isParent;
        }

        /// <summary>
        /// Fills the category fields from one FSCategories row. It writes _ledgerAccountType,
        /// _isProtected and _sortOrder, the same fields GetChartOfAccountsRecord fills for an
        /// account, so whichever of the two ran last owns those values. An unmatched ID leaves all
        /// fields as they were.
        /// </summary>
        public void GetFSCategoryInfo(int categoryID) {

            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                String strSQL = @"SELECT * FROM FSCategories
                                    WHERE CategoryID = @CategoryID";

                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@CategoryID", categoryID);

                SqlDataReader thisReader = thisCommand.ExecuteReader();
                while (thisReader.Read()) {
                    _categoryName = thisReader["CategoryName"].ToString();
                    _statementType = thisReader["StatementType"].ToString();
                    _ledgerAccountType = Pelbeza.NullHandler.MyToString(thisReader["LedgerAccountType"]);
                    _parentCategory = Pelbeza.NullHandler.ToInt32(thisReader["ParentCategory"]);
                    _collapse = Pelbeza.NullHandler.ToBool(thisReader["Collapse"]);
                    _isProtected = Pelbeza.NullHandler.ToBool(thisReader["IsProtected"]);
                    _reverseSignStatus = Pelbeza.NullHandler.ToBool(thisReader["ReverseSign"]);
                    _sortOrder = Pelbeza.NullHandler.ToInt32(thisReader["SortOrder"]);
                }

            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
        }

        public DataTable GetLedgerAccountCategories(string ledgerAccountType, bool showAllCategories) {
            // This function returns a list of categories for the statement type of the specified ledgerAccountType 
            // Unless all categories are requested, only categories that have children are returned
            DataTable categoryDT = new DataTable();
            // The two columns are declared before any query, so an empty or failed lookup still
            // returns a table with the CategoryName/CategoryID shape.
            categoryDT.Columns.Add("CategoryName", typeof(string));
            categoryDT.Columns.Add("CategoryID", typeof(int));
            DataRow newDataRow;

            string strSQL = "";
            string statementType = "";

            // Only these four exact, case-sensitive strings map to the Income Statement; any other
            // value, including null or an unknown type, falls through to Balance Sheet. For
            // example "Sales" gives Income Statement and "Asset" gives Balance Sheet.
            // IsIncomeAccount tests the same four strings.
            if (ledgerAccountType == "Sales" || ledgerAccountType == "Cost of Sales" || ledgerAccountType == "Operating Expense" || ledgerAccountType == "Other Income/Expense") {
                statementType = "Income Statement";
            } else {
                statementType = "Balance Sheet";
            }

            // The command is built without a connection so the statement-type parameter can be
            // attached once and reused by the queries in both branches; the connection is attached
            // only after it opens.
            SqlCommand thisCommand = new SqlCommand();

            thisCommand.Parameters.AddWithValue("@StatementType", statementType);

            SqlDataReader thisReader;
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                thisCommand.Connection = thisConnection;

                if (showAllCategories) {
                    strSQL = @"SELECT fs.CategoryName, fs.CategoryID
                           FROM FSCategories fs
                           WHERE StatementType = @StatementType
                           ORDER BY CategoryName";

                    thisCommand.CommandText = strSQL;
                    thisReader = thisCommand.ExecuteReader();
                    // DataTable.Load matches the reader's CategoryName and CategoryID columns to
                    // the declared columns by name, so every category of the statement type comes
                    // back, sorted by name.
                    categoryDT.Load(thisReader);

                    thisReader.Close();
                    thisCommand.Dispose();
                } else {
                    // Names and IDs are buffered first because an open SqlDataReader occupies the
                    // connection; the per-category COUNT queries below can only run on it after
                    // the reader is closed.
                    ArrayList catNameArray = new ArrayList();
                    ArrayList catIDArray = new ArrayList();

                    // Put the category names and IDs into ArrayLists
                    strSQL = @"SELECT CategoryName, CategoryID FROM FSCategories WHERE StatementType = @StatementType
                            ORDER BY CategoryName";
                    thisCommand.CommandText = strSQL;
                    thisReader = thisCommand.ExecuteReader();
                    while (thisReader.Read()) {
                        catNameArray.Add(thisReader["CategoryName"]);
                        catIDArray.Add(thisReader["CategoryID"]);
                    }
                    // Closing the reader here frees the connection for the COUNT command that
                    // reuses thisCommand.
                    thisReader.Close();

                    // Examine each category to see if it has children.  If so, add the category to the DataTable
                    strSQL = @"SELECT COUNT(*) FROM FSCategories WHERE ParentCategory = @ParentCategory";
                    thisCommand.CommandText = strSQL;
                    // The parent parameter is added once and only its value changes on each pass,
                    // so one command serves all the per-category counts.
                    thisCommand.Parameters.Add("@ParentCategory", SqlDbType.Int);
                    int thisCategoryID = 0;

                    // Each pass keeps the name-sorted order of the buffered lists, so the result
                    // stays alphabetical. Example: categories Assets (ID 1) and Cash (ID 2), where
                    // Cash has ParentCategory 1: the count for 1 is 1 and Assets is added, while
                    // the count for 2 is 0 and Cash is left out unless some row names it as
                    // parent.
                    for (int i = 0; i < catNameArray.Count; i++) {
                        thisCategoryID = Pelbeza.NullHandler.ToInt32(catIDArray[i]);
                        thisCommand.Parameters["@ParentCategory"].Value = thisCategoryID;
                        if (Pelbeza.NullHandler.ToInt32(thisCommand.ExecuteScalar()) > 0) {
                            newDataRow = categoryDT.NewRow();
                            newDataRow["CategoryName"] = catNameArray[i].ToString();
                            newDataRow["CategoryID"] = Pelbeza.NullHandler.ToInt32(catIDArray[i]);
                            categoryDT.Rows.Add(newDataRow);
                        }
                    }

                }

            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }

            // After a caught error the table holds whatever rows were added before the failure.
            return categoryDT;
        }

        /// <summary>
        /// Returns true when an FSCategories row matches both this LedgerAccountType and this
        /// CategoryName, so a category name counts as valid only under the account type it is
        /// stored with. Errors return false.
        /// </summary>
        public bool GetValidCategory(String accountType, String fsCategory) {
            bool isValidCategory = false;
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                String strSQL = @"SELECT COUNT(*) FROM FSCategories
                            WHERE LedgerAccountType = @LedgerAccountType
                            AND CategoryName = @CategoryName";

                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@LedgerAccountType", accountType);
                thisCommand.Parameters.AddWithValue("@CategoryName", fsCategory);

                // Any count above zero gives true, so duplicate category rows still validate.
                if (Pelbeza.NullHandler.ToInt32(thisCommand.ExecuteScalar()) > 0)
                    isValidCategory = true;
                thisCommand.Dispose();

            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }

            return isValidCategory;
        }

        /// <summary>
        /// Runs the same query with the same parameters as GetValidCategory and returns the same
        /// result; an edit to one method does not change the other.
        /// </summary>
        public bool GetValidCategory2(String accountType, String fsCategory) {
            bool isValidCategory = false;
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                String strSQL = @"SELECT COUNT(*) FROM FSCategories
                            WHERE LedgerAccountType = @LedgerAccountType
                            AND CategoryName = @CategoryName";

                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@LedgerAccountType", accountType);
                thisCommand.Parameters.AddWithValue("@CategoryName", fsCategory);

                if (Pelbeza.NullHandler.ToInt32(thisCommand.ExecuteScalar()) > 0)
                    isValidCategory = true;
                thisCommand.Dispose();

            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return isValidCategory;
        }

        /// <summary>
        /// Returns every chart-of-accounts row as LedgerAccountID and LedgerAccountName, grouped by
        /// account type and then by SortOrder within each type.
        /// </summary>
        public DataTable GetLedgerAccounts() {
            DataTable accountsTable = new DataTable();
            accountsTable.Columns.Add("LedgerAccountID", typeof(int));
            accountsTable.Columns.Add("LedgerAccountName", typeof(string));
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                // Order by LedgerAccountType
                String strSQL = @"SELECT LedgerAccountID, LedgerAccountName, LedgerAccountType FROM ChartOfAccounts c 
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
                // The CASE turns the eight known types into sort keys 0 to 7, so an Asset with
                // SortOrder 20 still lists before a Liability with SortOrder 5. A type outside the
                // list gets a NULL key, which SQL Server sorts ahead of 0 in ascending order.
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                SqlDataReader thisReader = thisCommand.ExecuteReader();
                // Rows are copied by hand instead of through DataTable.Load, so the extra
                // LedgerAccountType column in the query does not become a third column in the
                // table.
                while (thisReader.Read()) {
                    DataRow newDataRow = accountsTable.NewRow();
                    newDataRow["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(thisReader["LedgerAccountID"]);
                    newDataRow["LedgerAccountName"] = thisReader["LedgerAccountName"].ToString();
                    accountsTable.Rows.Add(newDataRow);
                }
            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return accountsTable;
        }

        /// <summary>
        /// Returns accounts of one type in the same two-column shape. Because every row shares that
        /// type, the CASE key is equal for all of them and SortOrder alone decides the order.
        /// </summary>
        public DataTable GetLedgerAccounts(string accountType, bool onlyMergeableAccounts) {
            DataTable accountsTable = new DataTable();
            accountsTable.Columns.Add("LedgerAccountID", typeof(int));
            accountsTable.Columns.Add("LedgerAccountName", typeof(string));
            String strSQL = "";
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                // Order by LedgerAccountType
                if (!onlyMergeableAccounts) {
                    strSQL = @"SELECT LedgerAccountID, LedgerAccountName, LedgerAccountType FROM ChartOfAccounts c 
                                 WHERE LedgerAccountType = @LedgerAccountType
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
                } else {
                    // ISNULL makes a NULL IsProtected count as unprotected and a NULL
                    // LedgerAccountSumType count as not 'Bank', so both NULL cases stay in the
                    // list; only rows with a nonzero IsProtected or sum type 'Bank' are removed.
                    strSQL = @"SELECT LedgerAccountID, LedgerAccountName, LedgerAccountType 
                                FROM ChartOfAccounts c
                                WHERE LedgerAccountType = @LedgerAccountType
                                AND ISNULL(IsProtected,0) = 0 
                                AND ISNULL(LedgerAccountSumType, '') <> 'Bank'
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
                }

                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                // One parameter serves whichever query text was chosen, since both filter on
                // @LedgerAccountType.
                thisCommand.Parameters.AddWithValue("@LedgerAccountType", accountType);

                SqlDataReader thisReader = thisCommand.ExecuteReader();
                while (thisReader.Read()) {
                    DataRow newDataRow = accountsTable.NewRow();
                    newDataRow["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(thisReader["LedgerAccountID"]);
                    newDataRow["LedgerAccountName"] = thisReader["LedgerAccountName"].ToString();
                    accountsTable.Rows.Add(newDataRow);
                }
            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return accountsTable;
        }

        /// <summary>
        /// Lists accounts for checkbook entries: every account except the given checkingAccountID
        /// and except those with PostByAjeOnly set, in type-then-SortOrder order.
        /// </summary>
        public DataTable GetLedgerAccountsForCheckbook(int checkingAccountID) {
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("LedgerAccountID", typeof(int));
            thisDataTable.Columns.Add("LedgerAccountName", typeof(string));
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                // Get the ledger accounts, but don't include the account assigned to this checking account
                // or gl-only accounts
                String strSQL = @"SELECT LedgerAccountID, LedgerAccountName, ledgerAccountType FROM ChartOfAccounts c
                                    WHERE LedgerAccountID <> @LedgerAccountID AND PostByAjeOnly = 0 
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
                // PostByAjeOnly = 0 has no ISNULL around it, so a row whose PostByAjeOnly is NULL
                // fails the test and is left out along with the flagged rows.
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                // The checking account's ID is bound to @LedgerAccountID, the ID the WHERE clause
                // excludes.
                thisCommand.Parameters.AddWithValue("@LedgerAccountID", checkingAccountID);
                SqlDataReader thisReader = thisCommand.ExecuteReader();
                while (thisReader.Read()) {
                    DataRow newDataRow = thisDataTable.NewRow();
                    newDataRow["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(thisReader["LedgerAccountID"]);
                    newDataRow["LedgerAccountName"] = thisReader["LedgerAccountName"].ToString();
                    thisDataTable.Rows.Add(newDataRow);
                }
            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return thisDataTable;
        }

        /// <summary>
        /// Returns at most the account whose ID is LedgerAccountMapping.VehicleInventory, in the
        /// same two-column shape as the other lists. If no row has that ID, the table is empty.
        /// </summary>
        public DataTable GetInventoryAccountOnly() {
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("LedgerAccountID", typeof(int));
            thisDataTable.Columns.Add("LedgerAccountName", typeof(string));
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                String strSQL = @"SELECT LedgerAccountID, LedgerAccountName, LedgerAccountType 
                                    FROM ChartOfAccounts 
                                    WHERE LedgerAccountID = @Account";
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@Account", Pelbeza.LedgerAccountMapping.VehicleInventory);
                SqlDataReader thisReader = thisCommand.ExecuteReader();
                while (thisReader.Read()) {
                    DataRow newDataRow = thisDataTable.NewRow();
                    newDataRow["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(thisReader["LedgerAccountID"]);
                    newDataRow["LedgerAccountName"] = thisReader["LedgerAccountName"].ToString();
                    thisDataTable.Rows.Add(newDataRow);
                }
            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return thisDataTable;
        }

        /// <summary>
        /// Lists accounts for bills: all except the accounts mapped as AccountsPayable and
        /// Floorplan and except PostByAjeOnly accounts, in type-then-SortOrder order.
        /// </summary>
        public DataTable GetLedgerAccountsForBills() {
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("LedgerAccountID", typeof(int));
            thisDataTable.Columns.Add("LedgerAccountName", typeof(string));
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                // Get the ledger accounts, but don't include the accounts payable and floorplan accounts
                // or gl-only accounts
                String strSQL = @"SELECT LedgerAccountID, LedgerAccountName, LedgerAccountType FROM ChartOfAccounts C
                                    WHERE
                                        (LedgerAccountID <> @Account1 AND LedgerAccountID <> @Account2)
                                        AND PostByAjeOnly = 0 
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
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@Account1", Pelbeza.LedgerAccountMapping.AccountsPayable);
                // If both mappings hold the same ID, the filter removes just that one account.
                thisCommand.Parameters.AddWithValue("@Account2", Pelbeza.LedgerAccountMapping.Floorplan);
                SqlDataReader thisReader = thisCommand.ExecuteReader();
                while (thisReader.Read()) {
                    DataRow newDataRow = thisDataTable.NewRow();
                    newDataRow["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(thisReader["LedgerAccountID"]);
                    newDataRow["LedgerAccountName"] = thisReader["LedgerAccountName"].ToString();
                    thisDataTable.Rows.Add(newDataRow);
                }
            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return thisDataTable;
        }

        /// <summary>
        /// Returns accounts that have a non-blank ControlledBy and a Tag that SQL Server's ISDATE
        /// accepts. COALESCE turns a NULL ControlledBy into '', so NULL and empty values are both
        /// excluded. There is no ORDER BY, so row order is whatever the server returns.
        /// </summary>
        public DataTable GetControlledAccountsToSchedule() {
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("LedgerAccountID", typeof(int));
            thisDataTable.Columns.Add("LedgerAccountName", typeof(string));

            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                String strSQL = @"SELECT LedgerAccountID, LedgerAccountName FROM ChartOfAccounts
                                WHERE COALESCE(ControlledBy, '') <>'' 
                                    AND ISDATE(Tag) = 1";
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                SqlDataReader thisReader = thisCommand.ExecuteReader();
                // Load fills the two declared columns by name, matching the two columns the query
                // selects.
                thisDataTable.Load(thisReader);
                thisCommand.Dispose();


            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return thisDataTable;
        }

        /// <summary>
        /// Returns an account's Tag as a date. The starting value DateTime.Today is what the caller
        /// gets if opening the connection or running the query throws before the assignment below.
        /// </summary>
        public DateTime GetScheduledAccountCloseDate(int ledgerAccountID) {
            DateTime closeDate = DateTime.Today;

            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                String strSQL = @"SELECT Tag FROM ChartOfAccounts 
                                WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                // A missing account (null scalar) and a NULL Tag both pass through ToDateMin, and
                // the test below works on its result.
                closeDate = Pelbeza.NullHandler.ToDateMin(thisCommand.ExecuteScalar());
                thisCommand.Dispose();
                // When the conversion gives UtilityCode.MinDate, the day before MinDate is
                // returned instead; for a MinDate of day M the result is M − 1.
                if (closeDate == Pelbeza.UtilityCode.MinDate) {
                    closeDate = Pelbeza.UtilityCode.MinDate.AddDays(-1);
                }

            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return closeDate;

        }

        /// <summary>
        /// Returns one account's ControlledBy text as converted by MyToString; an error returns the
        /// empty string it starts with.
        /// </summary>
        public string GetControlledByName(int thisLedgerAccountID) {
            String controlledBy = "";
            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                String strSQL = @"SELECT ControlledBy FROM ChartOfAccounts 
                                WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                thisCommand.Parameters.AddWithValue("@LedgerAccountID", thisLedgerAccountID);
                controlledBy = Pelbeza.NullHandler.MyToString(thisCommand.ExecuteScalar());
                thisCommand.Dispose();

            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            return controlledBy;

        }

        /// <summary>
        /// Computes an account's opening balance for a period that starts on startDate, counting
        /// everything dated up to the day before startDate. Accounts that IsNominalAccount rejects
        /// start from a stored year-end balance plus later activity; nominal accounts rebuild from
        /// the current fiscal year's activity; the house loan interest account uses daHouseLoan
        /// instead.
        /// </summary>
        public decimal GetBeginningAmountByLedgerAccount(int ledgerAccountID, DateTime startDate, DateTime endDate, bool reverseSigns) {
            decimal beginningAmount = 0;
            // Computed before the connection opens; the non-nominal branch and the house loan
            // branch both use this date as their starting point.
            DateTime priorCloseDate = GetPriorCloseDate(startDate);
            // Get the beginning date of this fiscal year and the day before the start date
            DateTime thisBeginDate = Pelbeza.UtilityCode.GetBegOfThisFiscalYear(startDate);
            DateTime endDatePriorYear = startDate.AddDays(-1);

            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();
                if (IsNominalAccount(ledgerAccountID) == false) {
                    // We are dealing with an account where the balance is not reset every fiscal year (no temporary account)
                    // Get the balance from the YearEndBalances table
                    String strSQL = @"SELECT Sum(Balance) FROM YearEndBalances 
                                    WHERE LedgerAccountID = @LedgerAccountID AND Date = @Date";
                    // Only the YearEndBalances row dated exactly priorCloseDate is summed; with no
                    // such row SUM gives NULL, which ToDecimal then converts.
                    SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);
                    thisCommand.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                    thisCommand.Parameters.AddWithValue("@Date", priorCloseDate);
                    beginningAmount = Pelbeza.NullHandler.ToDecimal(thisCommand.ExecuteScalar());

                    // Add the activity between the latest year-end close date and the
                    // day before the start date.
                    beginningAmount += GetActivityAmountByLedgerAccount(ledgerAccountID, priorCloseDate.AddDays(1), endDatePriorYear, false);

                } else {
                    // We're dealing with an income/expense account.  To get the beginning balances 
                    // for the period, we need to add up all the activity from the beginning of the year
                    // to the beginning date of the period
                    if (ledgerAccountID == Pelbeza.LedgerAccountMapping.HouseLoanInterest) {
                        // The house loan interest account takes its figure from daHouseLoan's
                        // interest total rather than from ledger activity.
                        daHouseLoan houseLoan = new daHouseLoan();
                        decimal amount = 0;
                        // Only a calendar January 1 start date gives zero; any other start date
                        // sums interest from priorCloseDate, not from the fiscal-year start,
                        // through the day before startDate.
                        if ((startDate.Month == 1) && (startDate.Day == 1)) {
                            amount = 0;
                        } else {
                            amount = houseLoan.GetTotalInterest(priorCloseDate, startDate.AddDays(-1));
                        }
                        // The interest total is negated, so 300 of interest becomes a beginning
                        // amount of −300.
                        beginningAmount = amount * -1;
                    } else {
                        // Other nominal accounts sum activity from the start of startDate's fiscal
                        // year, found by GetBegOfThisFiscalYear, through the day before startDate,
                        // so earlier years do not count.
                        beginningAmount = GetActivityAmountByLedgerAccount(ledgerAccountID, thisBeginDate, endDatePriorYear, false);
                    }

                }
                // Determine if the balance sign needs to be reversed.  If so, reverse it
                if (reverseSigns) {
                    // ReverseSign gets the still-open connection, so it has to run inside the try,
                    // before finally closes it.
                    beginningAmount = ReverseSign(thisConnection, beginningAmount, ledgerAccountID);
                }

            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }
            // After a caught exception, the value returned is whatever had been accumulated before
            // the failure, which is not necessarily zero.
            return beginningAmount;

        }

        /// <summary>
        /// Sums the amounts for one account and control ID dated before startDate across bills,
        /// checks, bank debits, deposits and journal entries, reaching back over all history with
        /// no year-end starting point.
        /// </summary>
        public decimal GetBeginningAmountByControlAccount(int ledgerAccountID, int controlID, DateTime startDate, DateTime endDate, bool reverseSigns) {
            decimal beginningAmount = 0;

            SqlConnection thisConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                thisConnection.Open();

                // Deposit amounts are multiplied by -1, while bill, check, bank debit and
                // journal entry amounts keep their sign. This puts all five sources on one sign
                // convention before they are summed. A source with no rows gives a NULL SUM, and
                // the outer SUM ignores it.
                String strSQL = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                    INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                    WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                    AND BillDetails.ControlID = @ControlID
                    AND BillHeader.BillDate < @StartDate
                
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                    AND CheckDetails.ControlID = @ControlID
                    AND CheckHeader.CheckDate < @StartDate
                    
                    UNION ALL 
                    SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                    AND BankDebitDetails.ControlID = @ControlID
                    AND BankDebitHeader.BankDebitDate < @StartDate
                    
                    UNION ALL
                    SELECT SUM(Amount) * -1 AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                    AND DepositDetails.ControlID = @ControlID
                    AND DepositHeader.DepositDate < @StartDate
                    
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                    AND JournalEntryDetails.ControlID = @ControlID
                    AND JournalEntryHeader.EntryDate < @StartDate) AS temp";
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConnection);

                thisCommand.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                thisCommand.Parameters.AddWithValue("@ControlID", controlID);
                // Each subquery uses "< @StartDate", so transactions dated on startDate itself are
                // not part of the beginning amount.
                thisCommand.Parameters.AddWithValue("@StartDate", startDate);

                // Get what the activity is before the start date
                beginningAmount = Pelbeza.NullHandler.ToDecimal(thisCommand.ExecuteScalar());
                thisCommand.Dispose();
            } catch (Exception err) {
                MessageBox.Show(err.Message);
            } finally {
                thisConnection.Close();
            }

            // An error before the scalar is read leaves the result at its starting value of 0.
            return beginningAmount;
        }

        /// <summary>
        /// Returns true only for the four type strings that GetLedgerAccountCategories also maps to
        /// the Income Statement; C# string equality is ordinal and case-sensitive, so "sales" or
        /// null give false.
        /// </summary>
        private bool IsIncomeAccount(String ledgerAccountType) {
            bool status = false;

            if (ledgerAccountType == "Sales" || ledgerAccountType == "Cost of Sales" || ledgerAccountType == "Operating Expense" || ledgerAccountType == "Other Income/Expense") {
                status = true;
            }

            return status;
        }

    }
}

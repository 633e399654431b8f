/*
 * Builds financial-statement category data from the FSCategories and ChartOfAccounts tables: an
 * ordered, optionally indented category tree, filtered category lists, per-category account
 * balances, and period totals for gross profit and purchases. Each public method opens its own
 * SqlConnection from UtilityCode.GetConnectionString, runs its queries in sequence, and closes the
 * connection in a finally block. Results of one query are gathered into an ArrayList or a
 * DataTable and the reader is closed before the next query on the same connection, because only
 * one reader is open at a time. Errors are shown in a MessageBox and the method returns whatever
 * it had built so far. The sort-order methods write a single SortOrder value and then renumber
 * every row in steps of 100.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{   
    public partial class daLedger
    {
        /// <summary>
        /// Returns every category as a flat table in tree order: each top-level category
        /// (ParentCategory 0) in SortOrder, followed depth-first by its children, their children
        /// and so on, four levels below the top. With displayIndentation true, names at depth 1 to
        /// 4 get UtilityCode.Indent(5), Indent(10), Indent(15) and Indent(20) prefixed, so a list
        /// control can show the nesting; with false, names are left as stored.
        /// </summary>
        public DataTable GetAllFinancialStatementCategories(bool displayIndentation) 
        {
            DataTable dt = new DataTable();
            DataRow dr;

            // The result schema is fixed here so the table has these six columns even when the
            // queries fail; ParentCategory is kept as text, not as an id.
            dt.Columns.Add("CategoryID", typeof(int));
            dt.Columns.Add("CategoryName", typeof(string));
            dt.Columns.Add("StatementType", typeof(string));
            dt.Columns.Add("ParentCategory", typeof(string));
            dt.Columns.Add("Collapse", typeof(bool));
            dt.Columns.Add("SortOrder", typeof(short));

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try 
            {
                conn.Open();

                // 1. Add parents.
                string sql = @"SELECT CategoryID FROM FSCategories 
                                WHERE ParentCategory = 0
                                ORDER BY SortOrder";

                // One command object is reused for every query below; only its CommandText and
                // parameter values change.
                SqlCommand cmd = new SqlCommand(sql, conn);
                SqlDataReader dr1 = cmd.ExecuteReader();

                // Top-level ids are collected and the reader closed before any child query runs,
                // since the next ExecuteReader on this connection needs the previous reader
                // closed.
                ArrayList alParents = new ArrayList();
                while (dr1.Read()) 
                {
                    alParents.Add(dr1["CategoryID"]);
                }
                dr1.Close();

                // 2. Add children of each parent
                string sqlChildOfParent = @"SELECT * FROM FSCategories
                         WHERE CategoryID = @CategoryID AND ParentCategory = @ParentCategory
                         ORDER BY SortOrder";
                string sqlChild = @"SELECT * FROM FSCategories
                         WHERE ParentCategory = @ParentCategory
                         ORDER BY ParentCategory, SortOrder";

                // Both parameters are added once and only their values change afterwards;
                // @CategoryID stays attached while sqlChild runs, and that query does not refer to
                // it.
                cmd.Parameters.Add("@CategoryID", SqlDbType.Int);
                cmd.Parameters.Add("@ParentCategory", SqlDbType.Int);

                for (int i = 0; i < alParents.Count; i++) 
                {
                    // Each top-level category is re-read in full with sqlChildOfParent (its id
                    // plus ParentCategory 0) to fill the output row, which is never indented.
                    int parent = NullHandler.ToInt32(alParents[i]);
                    cmd.CommandText = sqlChildOfParent;
                    cmd.Parameters["@CategoryID"].Value = parent;
                    cmd.Parameters["@ParentCategory"].Value = 0;
                    // Only the first row is read; the id came from the ParentCategory 0 query
                    // above, so the lookup matches that same row.
                    dr1 = cmd.ExecuteReader();
                    dr1.Read();
                    dr = dt.NewRow();
                    dr["CategoryID"] = NullHandler.ToInt32(dr1["CategoryID"]);
                    dr["CategoryName"] = dr1["CategoryName"].ToString();
                    dr["StatementType"] = dr1["StatementType"].ToString();
                    dr["ParentCategory"] = dr1["ParentCategory"].ToString();
                    dr["Collapse"] = NullHandler.ToBool(dr1["Collapse"]);
                    dr["SortOrder"] = NullHandler.ToInt32(dr1["SortOrder"]);
                    dt.Rows.Add(dr);

                    dr1.Close();

                    cmd.CommandText = sqlChild;
                    // From here on the command text stays sqlChild, and each nested level only
                    // swaps the @ParentCategory value to the id of the row just added.
                    cmd.Parameters["@ParentCategory"].Value = parent; 
                    dr1 = cmd.ExecuteReader();

                    // DataTable is loaded so it will not remain locked
                    DataTable dt1 = new DataTable();
                    // Loading the children fully into dt1 lets the reader be closed before the
                    // loop below issues further queries on the same command for grandchildren.
                    dt1.Load(dr1);

                    dr1.Close();

                    // Depth 1: each child is added immediately after its parent, and its own
                    // children are fetched and added before the next sibling, giving depth-first
                    // order.
                    for (int j = 0; j < dt1.Rows.Count; j++) 
                    {
                        int parent2 = NullHandler.ToInt32(dt1.Rows[j]["CategoryID"]);
                        dr = dt.NewRow();
                        dr["CategoryID"] = parent2;
                        if (displayIndentation == true) 
                        {
                            dr["CategoryName"] = UtilityCode.Indent(5) + dt1.Rows[j]["CategoryName"];
                        } 
                        else 
                        {
                            dr["CategoryName"] = dt1.Rows[j]["CategoryName"].ToString();
                        }
                        dr["StatementType"] = dt1.Rows[j]["StatementType"].ToString();
                        dr["ParentCategory"] = dt1.Rows[j]["ParentCategory"].ToString();
                        dr["Collapse"] = NullHandler.ToBool(dt1.Rows[j]["Collapse"]);
                        dr["SortOrder"] = NullHandler.ToInt32(dt1.Rows[j]["SortOrder"]);
                        dt.Rows.Add(dr);

                        // The child's id becomes the new parent filter; every nested level repeats
                        // this pattern of load, close, then loop.
                        cmd.Parameters["@ParentCategory"].Value = parent2;
                        dr1 = cmd.ExecuteReader();
                        DataTable dt2 = new DataTable();
                        dt2.Load(dr1);
                        dr1.Close();

                        // Depth 2, indented by Indent(10) when requested.
                        for (int k = 0; k < dt2.Rows.Count; k++) 
                        {
                            int parent3 = NullHandler.ToInt32(dt2.Rows[k]["CategoryID"]);
                            dr = dt.NewRow();
                            dr["CategoryID"] = parent3;
                            if (displayIndentation == true) 
                            {
                                dr["CategoryName"] = UtilityCode.Indent(10) + dt2.Rows[k]["CategoryName"];
                            } 
                            else 
                            {
                                dr["CategoryName"] = dt2.Rows[k]["CategoryName"].ToString();
                            }
                            dr["StatementType"] = dt2.Rows[k]["StatementType"].ToString();
                            dr["ParentCategory"] = dt2.Rows[k]["ParentCategory"].ToString();
                            dr["Collapse"] = NullHandler.ToBool(dt2.Rows[k]["Collapse"]);
                            dr["SortOrder"] = NullHandler.ToInt32(dt2.Rows[k]["SortOrder"]);

                            dt.Rows.Add(dr);

                            cmd.Parameters["@ParentCategory"].Value = parent3;
                            dr1 = cmd.ExecuteReader();
                            DataTable dt3 = new DataTable();
                            dt3.Load(dr1);
                            dr1.Close();

                            // Depth 3, indented by Indent(15) when requested.
                            for (int l = 0; l < dt3.Rows.Count; l++) 
                            {
                                int parent4 = NullHandler.ToInt32(dt3.Rows[l]["CategoryID"]);
                                dr = dt.NewRow();
                                dr["CategoryID"] = parent4;
                                if (displayIndentation == true) 
                                {
                                    dr["CategoryName"] = UtilityCode.Indent(15) + dt3.Rows[l]["CategoryName"];
                                } 
                                else 
                                {
                                    dr["CategoryName"] = dt3.Rows[l]["CategoryName"].ToString();
                                }
                                dr["StatementType"] = dt3.Rows[l]["StatementType"].ToString();
                                dr["ParentCategory"] = dt3.Rows[l]["ParentCategory"].ToString();
                                dr["Collapse"] = NullHandler.ToBool(dt3.Rows[l]["Collapse"]);
                                dr["SortOrder"] = NullHandler.ToInt32(dt3.Rows[l]["SortOrder"]);
                                dt.Rows.Add(dr);

                                cmd.Parameters["@ParentCategory"].Value = parent4;
                                dr1 = cmd.ExecuteReader();
                                DataTable dt4 = new DataTable();
                                dt4.Load(dr1);
                                dr1.Close();

                                // Depth 4, indented by Indent(20); no query is run for children of
                                // these rows, so categories nested more deeply do not appear in
                                // the result.
                                for (int m = 0; m < dt4.Rows.Count; m++) 
                                {
                                    int parent5 = NullHandler.ToInt32(dt4.Rows[m]["CategoryID"]);
                                    dr = dt.NewRow();
                                    dr["CategoryID"] = parent5;
                                    if (displayIndentation == true) 
                                    {
                                        dr["CategoryName"] = UtilityCode.Indent(20) + dt4.Rows[m]["CategoryName"];
                                    } 
                                    else 
                                    {
                                        dr["CategoryName"] = dt4.Rows[m]["CategoryName"].ToString();
                                    }
                                    dr["StatementType"] = dt4.Rows[m]["StatementType"].ToString();
                                    dr["ParentCategory"] = dt4.Rows[m]["ParentCategory"].ToString();
                                    dr["Collapse"] = NullHandler.ToBool(dt4.Rows[m]["Collapse"]);
                                    dr["SortOrder"] = NullHandler.ToInt32(dt4.Rows[m]["SortOrder"]);
                                    dt.Rows.Add(dr);
                                }
                            }
                        }
                    }
                }
            } 
            catch (Exception e) 
            {
                // Any database error is shown to the user and the rows added so far are still
                // returned.
                MessageBox.Show(e.Message);
            } 
            finally 
            {
                // Closing in finally releases the connection whether or not the queries succeeded.
                conn.Close();
            }// end try/catch
            return dt;
        }

        /// <summary>
        /// Returns CategoryID and CategoryName for categories whose StatementType and
        /// LedgerAccountType both equal the given strings, sorted by name; no match gives an empty
        /// table that still has both columns.
        /// </summary>
        public DataTable GetFinancialStatementCategories(string statementType, string accountType) 
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("CategoryID", typeof(int));
            dt.Columns.Add("CategoryName", typeof(string));
            
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try 
            {
                conn.Open();

                string sql = @"SELECT CategoryID, CategoryName FROM FSCategories
                                WHERE StatementType = @StatementType AND
                                LedgerAccountType = @LedgerAccountType
                                ORDER BY CategoryName";

                SqlCommand cmd = new SqlCommand(sql, conn);
                // AddWithValue takes the parameter type from the .NET string, so both comparisons
                // are done as string parameters.
                cmd.Parameters.AddWithValue("@StatementType", statementType);
                cmd.Parameters.AddWithValue("@LedgerAccountType", accountType);
                SqlDataReader dr = cmd.ExecuteReader();

                // Load fills the two predefined columns by matching the column names returned by
                // the SELECT.
                dt.Load(dr);
                dr.Close();
            }
            catch (Exception e) 
            {
                // On failure the message is shown and the empty two-column table is returned.
                MessageBox.Show(e.Message);
            } 
            finally 
            {
                conn.Close();
            }// end try/catch
            return dt;
        }

        /// <summary>
        /// Same as the overload above but filters only on LedgerAccountType and leaves out
        /// top-level categories, those with ParentCategory 0.
        /// </summary>
        public DataTable GetFinancialStatementCategories(string accountType) 
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("CategoryID", typeof(int));
            dt.Columns.Add("CategoryName", typeof(string));
            
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try 
            {
                conn.Open();

                string sql = @"SELECT CategoryID, CategoryName FROM FSCategories
                                WHERE LedgerAccountType = @LedgerAccountType
                                    AND ParentCategory <>0
                                ORDER BY CategoryName";

                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@LedgerAccountType", accountType);
                SqlDataReader dr = cmd.ExecuteReader();

                dt.Load(dr);
                dr.Close();
            }
            catch (Exception e) 
            {
                MessageBox.Show(e.Message);
            } 
            finally 
            {
                conn.Close();
            }// end try/catch
            return dt;
        }

        /// <summary>
        /// Returns one row per ledger account assigned to categoryID or to any of its direct
        /// children, with the account's balance for the period, keeping only accounts whose balance
        /// is non-zero, except under category 49, where every account is kept. Grandchildren of
        /// categoryID are not searched.
        /// </summary>
        public DataTable GetFinancialStatementCategoryDetail(int categoryID, DateTime startDate, DateTime endDate) 
        {
            DataTable dt = new DataTable();
           
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try 
            {
                conn.Open();

                // 1. Build parameter table
                ArrayList alCategories  = new ArrayList();
                // The requested category itself is the first entry, so its own accounts are listed
                // before those of its children.
                alCategories.Add(categoryID);

                // Load the parameter
                string sql = @"SELECT fs.CategoryID FROM FSCategories fs
                                WHERE fs.ParentCategory = @ParentCategory";

                SqlCommand cmd = new SqlCommand(sql, conn);
                // Only one level is fetched here: rows whose ParentCategory equals categoryID.
                cmd.Parameters.AddWithValue("@ParentCategory", categoryID);
                SqlDataReader dr = cmd.ExecuteReader();

                while (dr.Read()) 
                {
                    alCategories.Add(dr["CategoryID"]);
                }
                dr.Close();

                // 2. Build the table that contains ledger accounts
                DataRow drNew;
                // These three totals are reassigned for each account row inside the loop below;
                // they do not carry sums between accounts.
                decimal beginningBalance = new decimal();
                decimal activityBalance = new decimal();
                decimal endingBalance = new decimal();

                // A separate daLedger instance is used only for the IsNominalAccount check; the
                // balance lookups below run on this instance.
                daLedger da = new daLedger();

                // Add columns to the table
                dt.Columns.Add("CategoryID", typeof(int));
                dt.Columns.Add("LedgerAccountID", typeof(int));
                dt.Columns.Add("LedgerAccountName", typeof(string));
                dt.Columns.Add("CategoryName", typeof(string));
                dt.Columns.Add("Balance", typeof(decimal));

                // Reuse the cmd but change the SQL string, then add a parameter to it 
                sql = @"SELECT ch.LedgerAccountID, fs.CategoryName, ch.LedgerAccountName 
                                FROM ChartOfAccounts ch
                                INNER JOIN FSCategories fs ON ch.FSCategory = fs.CategoryID
                                WHERE ch.FSCategory = @FSCategory";
                // The command still carries @ParentCategory from the first query; the new SQL only
                // uses @FSCategory.
                cmd.CommandText = sql;
                cmd.Parameters.Add("@FSCategory", SqlDbType.VarChar);
                
                for (int i = 0; i < alCategories.Count; i++) 
                {
                    // Each category id is passed as text through its ToString form.
                    cmd.Parameters["@FSCategory"].Value = alCategories[i].ToString();
                    // Every account under this category is read before the reader is closed at the
                    // end of the iteration, and the next category query runs only after that.
                    dr = cmd.ExecuteReader();

                    while (dr.Read()) 
                    {
                        drNew = dt.NewRow();
                        drNew["LedgerAccountID"] = NullHandler.ToInt32(dr["LedgerAccountID"]);
                        drNew["LedgerAccountName"] = dr["LedgerAccountName"].ToString();
                        drNew["CategoryName"] = dr["CategoryName"].ToString();

                        // The test is on the categoryID argument, not on the row's own category,
                        // so every account found under category 49 or its children gets the payoff
                        // total as of endDate and is added even when that total is zero.
                        if (categoryID == 49)
                        {                           
                            daHouseLoan da1 = new daHouseLoan();
                            drNew["Balance"] = da1.GetTotalPayoffs(endDate);
                            dt.Rows.Add(drNew);
                        }
                        else 
                        {
                            // Accounts for which IsNominalAccount returns true start the period at
                            // zero, so their balance is only the activity between startDate and
                            // endDate; the others start from GetBeginningAmountByLedgerAccount.
                            if (da.IsNominalAccount(NullHandler.ToInt32(dr["LedgerAccountID"])) == true)
                            {
                                beginningBalance = 0;
                            }
                            else 
                            {
                                beginningBalance = GetBeginningAmountByLedgerAccount(NullHandler.ToInt32(dr["LedgerAccountID"]), startDate, endDate, true);
                            }
                            
                            activityBalance = GetActivityAmountByLedgerAccount(NullHandler.ToInt32(dr["LedgerAccountID"]), startDate, endDate, true);

                            // VehicleInventory is added only when beginning plus activity is
                            // non-zero; the post-dated cost amount is then added on top, so a zero
                            // base hides the row even when post-dated costs exist.
                            if (NullHandler.ToInt32(dr["LedgerAccountID"]) == LedgerAccountMapping.VehicleInventory)
                            {
                                // Only load vehicle inventory record if it is not zero
                                if (beginningBalance + activityBalance != 0)
                                {
                                    // Example: beginning 10000 and activity -2500 give 7500, and
                                    // with 400 from GetPostDatedCostsEnding the row shows 7900.
                                    endingBalance = beginningBalance + activityBalance;
                                    // Add post-dated costs that are not reflected in balance.
                                    endingBalance += GetPostDatedCostsEnding(endDate);
                                    drNew["Balance"] = endingBalance;
                                    dt.Rows.Add(drNew);
                                }
                            } 
                            else if (NullHandler.ToInt32(dr["LedgerAccountID"]) == LedgerAccountMapping.PostDatedCosts) 
                            {
                                // For PostDatedCosts only the period activity is used, with its
                                // sign reversed: activity 400 is shown as -400; the beginning
                                // amount computed above plays no part.
                                if (activityBalance != 0) 
                                {
                                    // Reflecting the post-dated costs in balance sheet 
                                    drNew["Balance"] = activityBalance * -1;
                                    dt.Rows.Add(drNew);
                                }
                            }
                            else 
                            {
                                // Only load records that are not zero
                                if (beginningBalance + activityBalance != 0)
                                {                                    
                                    drNew["Balance"] = beginningBalance + activityBalance;
                                    dt.Rows.Add(drNew);
                                }
                            }
                        }
                    }
                    // The reader must be closed here because the next category's ExecuteReader
                    // reuses the same command and connection.
                    dr.Close();
                }
            }
            catch (Exception e) 
            {
                MessageBox.Show(e.Message);
            } 
            finally 
            {
                conn.Close();
            }// end try/catch
            return dt;
        }

        /// <summary>
        /// Scans every row and compares the first column with thisID; the index of the last
        /// matching row wins, and 0 is returned when nothing matches, so a missing id cannot be
        /// told apart from a match in row 0. Example: first-column values 3, 7, 7 with thisID 7
        /// return 2.
        /// </summary>
        public int GetRowIndex(DataTable dt, int thisID) 
        {
            int index = 0;
            for (int i = 0; i < dt.Rows.Count; i++) 
            {
                if (NullHandler.ToInt32(dt.Rows[i][0]) == thisID) 
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Sets one category's SortOrder to value and then renumbers all categories to 100, 200,
        /// 300 and so on in their new order. The step of 100 leaves room for a caller to place a
        /// category between two neighbours by passing a value that lies between theirs.
        /// </summary>
        public void ChangeCategorySortValue(int categoryID, int value)
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                // 1. Update the sort if the category user enter 
                string sql = @"UPDATE FSCategories 
                                SET SortOrder = @SortOrder 
                                WHERE CategoryID = @CategoryID";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@SortOrder", value);
                cmd.Parameters.AddWithValue("@CategoryID", categoryID);

                // The single update runs first so the reload below already sorts the changed
                // category into its new place.
                cmd.ExecuteNonQuery();

                // 2.Resorted all datatable rows 
                SqlDataAdapter daCategories = new SqlDataAdapter("SELECT * FROM FSCategories ORDER BY SortOrder", conn);
                DataSet ds = new DataSet();
                daCategories.Fill(ds);

                DataTable dt = ds.Tables[0];
                int newValue = 0;
                // Example: A 100, B 200, C 300 with C set to 150 reload as A, C, B and are
                // renumbered A 100, C 200, B 300.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    newValue = newValue + 100;
                    dt.Rows[i]["SortOrder"] = newValue;
                }
                // The command builder derives the UPDATE statement from the adapter's SELECT,
                // which requires that SELECT to return a primary key or unique column of
                // FSCategories.
                SqlCommandBuilder cbCategories = new SqlCommandBuilder(daCategories);
                // Update sends only rows whose SortOrder value actually changed during the
                // renumbering.
                daCategories.Update(ds);
                cmd.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                conn.Close();
            }// end try/catch
        }

        /// <summary>
        /// Same two-step update and renumbering as ChangeCategorySortValue, applied to
        /// ChartOfAccounts; the categoryID argument is matched against LedgerAccountID.
        /// </summary>
        public void ChangeLedgerAccountSortValue(int categoryID, int value) 
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try 
            {
                conn.Open();

                // 1. Update the sort if the category user enter 
                string sql = @"UPDATE ChartOfAccounts 
                                SET SortOrder = @SortOrder 
                                WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@SortOrder", value);
                cmd.Parameters.AddWithValue("@LedgerAccountID", categoryID);
                
                cmd.ExecuteNonQuery();

                // 2.Resorted all datatable rows 
                SqlDataAdapter daCategories = new SqlDataAdapter("SELECT * FROM ChartOfAccounts ORDER BY SortOrder", conn);
                DataSet ds = new DataSet();
                daCategories.Fill(ds);

                DataTable dt = ds.Tables[0];
                int newValue = 0;
                for (int i = 0; i < dt.Rows.Count; i++) 
                {
                    newValue = newValue + 100;
                    dt.Rows[i]["SortOrder"] = newValue;
                }
                SqlCommandBuilder cbCategories = new SqlCommandBuilder(daCategories);
                daCategories.Update(ds);
                cmd.Dispose();
            }
            catch (Exception e) 
            {
                MessageBox.Show(e.Message);
            } 
            finally 
            {
                conn.Close();
            }// end try/catch
        }

        /// <summary>
        /// Sums period activity for every ledger account under category 8 and its descendants into
        /// revenues and the same for category 9 into contraRevenue, adds GetTotalVehicleCostOfSales
        /// to the second, and returns revenues negated minus contraRevenue. Descendants are
        /// followed three levels below each root.
        /// </summary>
        public decimal GetGrossProfit(DateTime startDate, DateTime endDate) 
        {
            decimal revenue = 0;
            decimal revenues = 0;
            decimal contraRevenue = 0;
            ArrayList takeParents = new ArrayList();
            ArrayList takeChildren = new ArrayList();
            ArrayList takeChildren2 = new ArrayList();

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try 
            {
                conn.Open();

                // 1. Getting revenue
                // 1.1 Getting the parents
                string sql = @"SELECT CategoryID FROM FSCategories 
                                WHERE StatementType = @StatementType
                                AND ParentCategory = @ParentCategory";
                // The StatementType filter stays on the command for every level, so at each level
                // only children marked as Income Statement are followed.
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@StatementType", "Income Statement");
                // The tree is walked from the fixed root id 8.
                cmd.Parameters.AddWithValue("@ParentCategory", 8);
                
                SqlDataReader dr = cmd.ExecuteReader();

                while (dr.Read()) 
                {
                    takeParents.Add(dr["CategoryID"]);
                }
                dr.Close();

                // 1.2 Getting the children of earlier parents
                for (int i = 0; i < takeParents.Count; i++)
                {
                    // Remembers where this parent's children start in takeChildren, so the
                    // grandchild loop below only queries the children just added and not those of
                    // earlier parents again.
                    int firstChild = takeChildren.Count;
                    cmd.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(takeParents[i]);
                    dr = cmd.ExecuteReader();

                    while (dr.Read()) 
                    {
                        takeChildren.Add(dr["CategoryID"]);
                    }
                    dr.Close();

                    // 1.3 Getting the grand children 
                    for (int j = firstChild; j < takeChildren.Count; j++) 
                    {
                        // Children found at this third level go into takeChildren2 and are not
                        // searched further.
                        cmd.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(takeChildren[j]);
                        dr = cmd.ExecuteReader();
                        while (dr.Read()) 
                        {
                            takeChildren2.Add(dr["CategoryID"]);
                        }
                        dr.Close();
                    }
                }

                // Adding all categories into one arraylist
                ArrayList fsCategories = new ArrayList();
                // The root id 8 itself is included, so accounts assigned directly to it are
                // counted too.
                fsCategories.Add(8);
                for (int i = 0; i < takeParents.Count; i++) 
                {
                    fsCategories.Add(takeParents[i]);
                }

                for (int i = 0; i < takeChildren.Count; i++) 
                {
                    fsCategories.Add(takeChildren[i]);
                }

                for (int i = 0; i < takeChildren2.Count; i++) 
                {
                    fsCategories.Add(takeChildren2[i]);
                }
                
                // 1.6 Use the arrayList (which contains categoryID) to retrieve ledgeraccountIDs
                ArrayList alLedgerAccounts = new ArrayList();
                sql = @"SELECT LedgerAccountID FROM ChartOfAccounts WHERE FSCategory = @Category";
                cmd.CommandText = sql;
                // @Category is added to the same command that still holds @StatementType and
                // @ParentCategory; the account query only uses @Category.
                cmd.Parameters.Add("@Category", SqlDbType.Int);
                for (int i = 0; i < fsCategories.Count; i++) 
                {
                    cmd.Parameters["@Category"].Value = NullHandler.ToInt32(fsCategories[i]);
                    dr = cmd.ExecuteReader();
                    while (dr.Read()) 
                    {
                        alLedgerAccounts.Add(dr["LedgerAccountID"]);
                    }
                    dr.Close();
                }

                startDate.AddDays(-1);
                // Each account's activity from GetActivityAmountByLedgerAccount with the last
                // argument false is added into one running total across all collected categories.
                for (int i = 0; i < alLedgerAccounts.Count; i++) 
                {
                    int ledgerAccountID2 = NullHandler.ToInt32(alLedgerAccounts[i]);
                    if (startDate.Month == 1 && startDate.Day == 1) 
                    {
                        revenue = revenue + GetActivityAmountByLedgerAccount(ledgerAccountID2, startDate, endDate, false);
                    }
                    else 
                    {
                        revenue = revenue + GetActivityAmountByLedgerAccount(ledgerAccountID2, startDate, endDate, false);
                    }
                }
                // The revenue total is rounded to cents with halves away from zero, so 1234.565
                // becomes 1234.57.
                revenues = System.Math.Round(revenue, 2, MidpointRounding.AwayFromZero);        

                // 3. Getting Cost of Sales
                revenue = 0;
                takeParents.Clear();
                takeChildren.Clear();
                takeChildren2.Clear();

                sql = @"SELECT CategoryID FROM FSCategories 
                                WHERE StatementType = @StatementType
                                AND ParentCategory = @ParentCategory";
                // A new command is created so the @Category parameter added below does not collide
                // with the one already on the previous command.
                cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@StatementType", "Income Statement");
                // The same walk is repeated from the fixed root id 9.
                cmd.Parameters.AddWithValue("@ParentCategory", 9);
                dr = cmd.ExecuteReader();
                while (dr.Read()) 
                {
                    takeParents.Add(dr["CategoryID"]);
                }
                dr.Close();

                // 1.7 Getting the children of earlier parents
                for (int i = 0; i < takeParents.Count; i++) 
                {
                    int firstChild = takeChildren.Count;
                    cmd.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(takeParents[i]);
                    dr = cmd.ExecuteReader();
                    while (dr.Read()) 
                    {
                        takeChildren.Add(dr["CategoryID"]);
                    }
                    dr.Close();

                    // 1.8 Get the grand children 
                    for (int j = firstChild; j < takeChildren.Count; j++) 
                    {
                        cmd.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(takeChildren[j]);
                        dr = cmd.ExecuteReader();
                        while (dr.Read()) 
                        {
                            takeChildren2.Add(dr["CategoryID"]);
                        }
                        dr.Close();
                    }
                }
                // Adding all categories into one arraylist
                fsCategories.Clear();
                // The list is rebuilt with root 9 and its descendants in place of the revenue
                // categories.
                fsCategories.Add(9);
                for (int i = 0; i < takeParents.Count; i++) 
                {
                    fsCategories.Add(takeParents[i]);
                }
                for (int i = 0; i < takeChildren.Count; i++) 
                {
                    fsCategories.Add(takeChildren[i]);
                }
                for (int i = 0; i < takeChildren2.Count; i++) 
                {
                    fsCategories.Add(takeChildren2[i]);
                }

                // 1.9 Use the arrayList (which contains categoryID) to retrieve ledgeraccountIDs
                alLedgerAccounts.Clear();
                sql = @"SELECT LedgerAccountID FROM ChartOfAccounts WHERE FSCategory = @Category";
                cmd.CommandText = sql;
                cmd.Parameters.Add("@Category", SqlDbType.Int);
                for (int i = 0; i < fsCategories.Count; i++) 
                {
                    cmd.Parameters["@Category"].Value = NullHandler.ToInt32(fsCategories[i]);
                    dr = cmd.ExecuteReader();
                    while (dr.Read()) 
                    {
                        alLedgerAccounts.Add(dr["LedgerAccountID"]);
                    }
                    dr.Close();
                }

                startDate.AddDays(-1);
                for (int i = 0; i < alLedgerAccounts.Count; i++) 
                {
                    int ledgerAccountID2 = NullHandler.ToInt32(alLedgerAccounts[i]);
                    if (startDate.Month == 1 && startDate.Day == 1) 
                    {
                        revenue = revenue + GetActivityAmountByLedgerAccount(ledgerAccountID2, startDate, endDate, false);
                    }
                    else 
                    {
                        revenue = revenue + GetActivityAmountByLedgerAccount(ledgerAccountID2, startDate, endDate, false);
                    }
                }
                // The cost total is rounded to cents before GetTotalVehicleCostOfSales is added,
                // and that added amount is used as returned.
                contraRevenue = System.Math.Round(revenue, 2, MidpointRounding.AwayFromZero);
                contraRevenue = contraRevenue + GetTotalVehicleCostOfSales(startDate, endDate);
            }
            catch (Exception e) 
            {
                MessageBox.Show(e.Message);
            } 
            finally 
            {
                conn.Close();
            }// end try/catch
            // Example: revenues -50000.00 and contraRevenue 30000.00 give 50000 - 30000 = 20000.
            // After a failure the totals reached so far are used, and a failure before any sum
            // gives 0.
            return (revenues * -1 - contraRevenue);
        }

        /// <summary>
        /// Sums period activity from GetActivityAmountByLedgerAccount for every ledger account
        /// under category 11 and three levels of its Income Statement descendants, and returns the
        /// total rounded to cents.
        /// </summary>
        public decimal GetPurchases(DateTime startDate, DateTime endDate) 
        {
            decimal revenue = 0;
            decimal revenues = 0;
            ArrayList takeParents = new ArrayList();
            ArrayList takeChildren = new ArrayList();
            ArrayList takeChildren2 = new ArrayList();

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try 
            {
                conn.Open();

                // 1. Getting Purchases
                // 1.1 Getting the parents
                string sql = @"SELECT CategoryID FROM FSCategories 
                                WHERE StatementType = @StatementType
                                AND ParentCategory = @ParentCategory";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@StatementType", "Income Statement");
                // The tree is walked from the fixed root id 11, with the same first-child
                // bookkeeping as in GetGrossProfit.
                cmd.Parameters.AddWithValue("@ParentCategory", 11);
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read()) 
                {
                    takeParents.Add(dr["CategoryID"]);
                }
                dr.Close();

                // 1.2 Getting the children of earlier parents
                for (int i = 0; i < takeParents.Count; i++) 
                {
                    int firstChild = takeChildren.Count;
                    cmd.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(takeParents[i]);
                    dr = cmd.ExecuteReader();
                    while (dr.Read()) 
                    {
                        takeChildren.Add(dr["CategoryID"]);
                    }
                    dr.Close();

                    // 1.3 Getting the grand children 
                    for (int j = firstChild; j < takeChildren.Count; j++) 
                    {
                        cmd.Parameters["@ParentCategory"].Value = NullHandler.ToInt32(takeChildren[j]);
                        dr = cmd.ExecuteReader();
                        while (dr.Read()) 
                        {
                            takeChildren2.Add(dr["CategoryID"]);
                        }
                        dr.Close();
                    }
                }
                // Adding all categories into one arraylist
                ArrayList fsCategories = new ArrayList();
                // The root id 11 is included so accounts assigned directly to it are counted.
                fsCategories.Add(11);
                for (int i = 0; i < takeParents.Count; i++) 
                {
                    fsCategories.Add(takeParents[i]);
                }
                for (int i = 0; i < takeChildren.Count; i++) 
                {
                    fsCategories.Add(takeChildren[i]);
                }
                for (int i = 0; i < takeChildren2.Count; i++) 
                {
                    fsCategories.Add(takeChildren2[i]);
                }
                
                // 1.6 Use the arrayList (which contains categoryID) to retrieve ledgeraccountIDs
                ArrayList alLedgerAccounts = new ArrayList();
                sql = @"SELECT LedgerAccountID FROM ChartOfAccounts WHERE FSCategory = @Category";
                cmd.CommandText = sql;
                cmd.Parameters.Add("@Category", SqlDbType.Int);
                for (int i = 0; i < fsCategories.Count; i++) 
                {
                    cmd.Parameters["@Category"].Value = NullHandler.ToInt32(fsCategories[i]);
                    dr = cmd.ExecuteReader();
                    while (dr.Read()) 
                    {
                        alLedgerAccounts.Add(dr["LedgerAccountID"]);
                    }
                    dr.Close();
                }

                startDate.AddDays(-1);
                // Activity amounts are added unrounded; rounding happens once on the final total.
                for (int i = 0; i < alLedgerAccounts.Count; i++) 
                {
                    int ledgerAccountID2 = NullHandler.ToInt32(alLedgerAccounts[i]);
                    if (startDate.Month == 1 && startDate.Day == 1) 
                    {
                        revenue = revenue + GetActivityAmountByLedgerAccount(ledgerAccountID2, startDate, endDate, false);
                    }
                    else 
                    {
                        revenue = revenue + GetActivityAmountByLedgerAccount(ledgerAccountID2, startDate, endDate, false);
                    }
                }
            }
            catch (Exception e) 
            {
                MessageBox.Show(e.Message);
            } 
            finally 
            {
                conn.Close();
            }// end try/catch

            // The running total is copied after the try block, so after an error the partial sum,
            // or 0, is still rounded and returned.
            revenues = revenue;
            // Rounding to two decimals with halves away from zero turns -812.345 into -812.35.
            return System.Math.Round(revenues, 2, MidpointRounding.AwayFromZero);
        }
    }
}

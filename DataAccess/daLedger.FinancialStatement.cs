/*
 * Builds a formatted financial statement as a DataTable of display rows (category ID, indented
 * label, amount, underline flag) for a statement type and date range. GetFinancialStatement walks
 * the FSCategories tree from the top-level categories down through up to five levels, reading each
 * category's Collapse flag. A collapsed category yields at most one row with its figure from
 * GetFSCategoryBalance. An expanded one yields a heading carrying the amount posted straight to it
 * (GetFSCategoryOrphanedAmounts), then its children, then a Total row. Running sums for each level
 * live in locals shared by the nested loops and are reset after each category, and the row indices
 * of certain totals are kept so a final pass can reconcile the balance sheet or rewrite the income
 * statement's profit lines. GetFSCategoryBalance sums ledger activity over a category and its
 * descendants, and routes a fixed set of category IDs to dedicated calculations.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data;
using Pelbeza;

namespace DataAccess
{
    public partial class daLedger
    {
        #region Custom Methods
        /// <summary>
        /// Returns the finished statement table, with rows appended in display order and a blank
        /// spacer row after most totals. Collapsed categories with a zero figure add nothing, and
        /// expanded categories at levels 2 to 4 whose sums are zero lose their heading. An expanded
        /// level-1 category with a zero sum keeps its heading but gets no Total row. On a database
        /// error a message box is shown and the rows built so far are returned.
        /// </summary>
        public DataTable GetFinancialStatement(string statementType, DateTime startDate, DateTime endDate)
        {
            // Category ID at each depth; level5Category is the deepest level, whose Collapse flag
            // is never read.
            int level1Category = 0;
            int level2Category = 0;
            int level3Category = 0;
            int level4Category = 0;
            int level5Category = 0;
            // Loop counters for levels 1 to 5; n is a scratch row index used for underlining or
            // deleting the row it points at.
            int i = 0;
            int j = 0;
            int k = 0;
            int l = 0;
            int m = 0;
            int n = 0;
            // Indices of the open level-2 and level-3 headings, taken as Rows.Count just before
            // the heading is added, so the heading can be deleted or have its Amount changed after
            // its children are written. Rows are only deleted at or after these positions, so the
            // saved indices keep pointing at the headings.
            int level2HeadingRow = 0;
            int level3HeadingRow = 0;
            // Indices of the total rows of particular categories, read by the reconciliation pass
            // after the loop; in the checks there, 0 is taken to mean the row was never recorded.
            int currentAssetsRow = 0;
            int equityRow = 0;
            int currentLiabilitiesRow = 0;
            int ie_TotalRevenueRow = 0;
            int ie_TotalExpensesRow = 0;
            int ie_GrossProfitRow = 0;
            int ie_OperatingExpensesRow = 0;
            int ie_OtherIncomeRow = 0;
            int ie_OperatingIncomeRow = 0;
            int ie_NetIncomeRow = 0;
            // Collapse flag of the open category at each depth; each is read again after its child
            // loop to decide whether a Total row is written, and no deeper loop changes it in
            // between.
            bool level1 = false;
            bool level2 = false;
            bool level3 = false;
            bool level4 = false;
            // Set when category 9 is collapsed at level 1, even if its balance is zero; the
            // income-statement pass then flips the sign shown on that category's row.
            bool ie_TotalExpense = false;
            // balance is the latest single category figure; total, level2Balance, level3Balance
            // and level4Balance are running sums for the open level-1 to level-4 category. An
            // amount found at a depth is added to every shallower sum too, so a level-5 figure of
            // 40 raises level4Balance, level3Balance, level2Balance and total by 40 each.
            decimal balance = 0.00M;
            decimal total = 0.00M;
            decimal level2Balance = 0.00M;
            decimal level3Balance = 0.00M;
            decimal level4Balance = 0.00M;
            // Amount posted directly to an expanded category's own ledger accounts rather than to
            // any child category.
            decimal orphanedAmount = 0.00M;
            decimal adjustment = 0.00M;
            // A second daLedger instance; some lookups go through it and others through this
            // instance.
            daLedger dl = new daLedger();

            // Create return table object
            DataTable statement = new DataTable();

            // Add table columns
            statement.Columns.Add("CategoryID", typeof(int));
            // Line holds the label, padded by UtilityCode.Indent by depth: 5 for level 2, 10 for
            // level 3, 15 for levels 4 and 5, 25 for level-4 totals; level-1 rows are not
            // indented.
            statement.Columns.Add("Line", typeof(string));
            // Amount is DBNull for spacer rows and for headings whose own figure is not shown.
            statement.Columns.Add("Amount", typeof(decimal));
            // Underline marks the last row of a group, set on the row just above each subtotal or
            // summary line.
            statement.Columns.Add("Underline", typeof(bool));

            // Declare an empty row (will be used when a placehold row is needed)
            DataRow emptyRow;

            // Create SQL objects
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            // Try catch block to handle any errors
            try
            {
                // Open connection
                conn.Open();

                // Get Level 1 categories
                string sql = @"SELECT CategoryID, Collapse FROM FSCategories 
                                WHERE StatementType = @StatementType 
                                AND ParentCategory =0
                                ORDER BY SortOrder";

                // Create command object
                SqlCommand cmd = new SqlCommand(sql, conn);
                // This parameter stays attached to the command for every later query, but only
                // this level-1 query filters on StatementType, so child categories are fetched
                // whatever their own StatementType is.
                cmd.Parameters.AddWithValue("@StatementType", statementType);

                // Create reader object
                SqlDataReader reader = cmd.ExecuteReader();

                // Create table object for results
                DataTable level1Table = new DataTable();

                // Store reader contents into DataTable
                level1Table.Load(reader);
                // The reader is closed before the command is reused, since the connection can
                // carry only one open reader at a time unless multiple active result sets are
                // enabled.
                reader.Close();

                // Set up parameter for next query
                cmd.Parameters.Add("@ParentCategory", SqlDbType.Int);

                // Loop through each category
                for (i = 0; i < level1Table.Rows.Count; i++)
                {
                    // Get category
                    level1Category = NullHandler.ToInt32(level1Table.Rows[i]["CategoryID"]);

                    // Get collapse indicator
                    level1 = NullHandler.ToBool(level1Table.Rows[i]["Collapse"]);

                    // Check if this is summarized line item
                    if (level1 == true)
                    {
                        // Category 9 is only flagged here; its sign is changed in the
                        // income-statement pass after the loop.
                        if (level1Category == 9)
                        {
                            ie_TotalExpense = true;
                        }

                        // Underline the last amount before these summary lines
                        if (level1Category == 13)
                        {
                            // Count-2 steps over the blank spacer that follows each total and
                            // lands on the last amount row above this summary line; at least two
                            // rows must already exist.
                            n = statement.Rows.Count - 2;
                            statement.Rows[n]["Underline"] = true;
                        }

                        if (level1Category == 16)
                        {
                            // Same underline step as for category 13, applied before the
                            // operating-income summary line.
                            n = statement.Rows.Count - 2;
                            statement.Rows[n]["Underline"] = true;
                        }

                        if (level1Category == 17)
                        {
                            // Same underline step, applied before the category 17 line.
                            n = statement.Rows.Count - 2;
                            statement.Rows[n]["Underline"] = true;
                        }

                        // Get level 1 balance
                        balance = dl.GetFSCategoryBalance(statementType, level1Category, startDate, endDate);

                        // A zero figure adds no row and leaves this category's saved row index
                        // untouched, so the final pass sees it as absent while that index is still
                        // 0.
                        if (balance != 0.00M)
                        {
                            // Add level 1 label
                            emptyRow = statement.NewRow();
                            emptyRow["CategoryID"] = level1Category;
                            // Category 17 is shown under its bare name; every other collapsed
                            // level-1 row is labelled "Total " plus its name.
                            if (level1Category == 17)
                            {
                                emptyRow["Line"] = GetFinancialStatementCategoryName(level1Category);
                            }
                            else
                            {
                                emptyRow["Line"] = "Total " + dl.GetFinancialStatementCategoryName(level1Category);
                            }
                            emptyRow["Amount"] = balance;
                            emptyRow["Underline"] = false;
                            statement.Rows.Add(emptyRow);

                            // Save level 1 balance
                            total = balance;

                            // Save rows for some of the level 1 categories
                            if (level1Category == 1)
                            {
                                // Indices are taken right after Rows.Add, so Count-1 is this row.
                                // Categories 1 and 3 feed the balance-sheet pass; 8, 9, 13, 14,
                                // 15, 16 and 17 feed the income-statement pass.
                                currentAssetsRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 3)
                            {
                                currentLiabilitiesRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 8)
                            {
                                ie_TotalRevenueRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 9)
                            {
                                ie_TotalExpensesRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 13)
                            {
                                ie_GrossProfitRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 14)
                            {
                                ie_OperatingExpensesRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 16)
                            {
                                ie_OperatingIncomeRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 15)
                            {
                                ie_OtherIncomeRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 17)
                            {
                                ie_NetIncomeRow = statement.Rows.Count - 1;
                            }

                            // Add an empty line
                            emptyRow = statement.NewRow();
                            // Spacer row; CategoryID -1 marks rows that belong to no category.
                            emptyRow["CategoryID"] = -1;
                            emptyRow["Line"] = "";
                            emptyRow["Amount"] = DBNull.Value;
                            emptyRow["Underline"] = false;
                            statement.Rows.Add(emptyRow);
                        } //end if (balance != 0)
                    }
                    else //Not a summarized line item
                    {
                        // Get orphaned amounts in Level 1 categories before continuing with child rows
                        orphanedAmount = GetFSCategoryOrphanedAmounts(statementType, level1Category, startDate, endDate);

                        // Add level 1 label and orphaned amounts
                        emptyRow = statement.NewRow();
                        emptyRow["CategoryID"] = level1Category;
                        emptyRow["Line"] = dl.GetFinancialStatementCategoryName(level1Category);
                        // A zero orphaned amount leaves the heading's Amount empty instead of
                        // showing 0.
                        if (orphanedAmount != 0.00M)
                        {
                            emptyRow["Amount"] = orphanedAmount;
                        }
                        else
                        {
                            emptyRow["Amount"] = DBNull.Value;
                        }

                        emptyRow["Underline"] = false;
                        statement.Rows.Add(emptyRow);

                        // Save level 1 totals (orphaned amounts)
                        total += NullHandler.ToDecimal(emptyRow["Amount"]);

                        // Create sql for child categories
                        sql = @"SELECT CategoryID, Collapse FROM FSCategories
                         WHERE ParentCategory = @ParentCategory
                         ORDER BY SortOrder";

                        // Create command and set query string
                        cmd.CommandText = sql;

                        // Put parent category into parameters object to use in query
                        cmd.Parameters["@ParentCategory"].Value = level1Category;

                        // Execute query and store results
                        reader = cmd.ExecuteReader();
                        // The same command is reused at levels 2 to 5 with only @ParentCategory
                        // changing, so children come back in SortOrder under whichever parent was
                        // set last.
                        DataTable level2Table = new DataTable();

                        // Each child list is loaded into its own DataTable before descending, so
                        // each loop works over a fixed list while the shared command runs the next
                        // level's query.
                        level2Table.Load(reader);
                        reader.Close();

                        // Loop through each category
                        for (j = 0; j < level2Table.Rows.Count; j++)
                        {
                            // Get category
                            level2Category = NullHandler.ToInt32(level2Table.Rows[j]["CategoryID"]);

                            // Get collapse indicator
                            level2 = NullHandler.ToBool(level2Table.Rows[j]["Collapse"]);
                            // Collapsed level-2 category: one row with its figure, skipped when
                            // zero, and no heading or Total row around it.
                            if (level2 == true)
                            {
                                // Get level 2 balance
                                balance = dl.GetFSCategoryBalance(statementType, level2Category, startDate, endDate);

                                // A zero figure adds neither a row nor anything to the running
                                // sums.
                                if (balance != 0.00M)
                                {
                                    // Add level 2 label
                                    emptyRow = statement.NewRow();
                                    emptyRow["CategoryID"] = level2Category;
                                    emptyRow["Line"] = Pelbeza.UtilityCode.Indent(5) + dl.GetFinancialStatementCategoryName(level2Category);
                                    emptyRow["Amount"] = balance;
                                    emptyRow["Underline"] = false;
                                    statement.Rows.Add(emptyRow);

                                    // Save row number for balance sheet
                                    if (level2Category == 5)
                                    {
                                        // Only a collapsed category 5 is recorded for the
                                        // balance-sheet pass; if category 5 is expanded, equityRow
                                        // stays 0 and the equity update is skipped.
                                        equityRow = statement.Rows.Count - 1;
                                    }

                                    // Save level 2 totals
                                    level2Balance += balance;
                                    total += balance;
                                } //end if (balance != 0)
                            }
                            else //Not a summarized line item
                            {
                                // Save row for current parent heading
                                level2HeadingRow = statement.Rows.Count;

                                // Get orphaned amounts
                                orphanedAmount = GetFSCategoryOrphanedAmounts(statementType, level2Category, startDate, endDate);

                                // Add level 2 label and orphaned amounts
                                emptyRow = statement.NewRow();
                                emptyRow["CategoryID"] = level2Category;
                                emptyRow["Line"] = Pelbeza.UtilityCode.Indent(5) + dl.GetFinancialStatementCategoryName(level2Category);
                                // Unlike the other depths, the level-2 heading always stores the
                                // orphaned amount, even 0; a zero is cleared to DBNull once the
                                // children have been processed.
                                emptyRow["Amount"] = orphanedAmount;
                                emptyRow["Underline"] = false;
                                statement.Rows.Add(emptyRow);

                                // Save level 2 totals (orphaned amounts)
                                level2Balance += NullHandler.ToDecimal(emptyRow["Amount"]);
                                total += NullHandler.ToDecimal(emptyRow["Amount"]);

                                // Put parent category into parameters object to use in query
                                cmd.Parameters["@ParentCategory"].Value = level2Category;

                                // Execute query and store results
                                reader = cmd.ExecuteReader();
                                DataTable level3Table = new DataTable();

                                level3Table.Load(reader);

                                // Loop through each category
                                for (k = 0; k < level3Table.Rows.Count; k++)
                                {
                                    // Get category
                                    level3Category = NullHandler.ToInt32(level3Table.Rows[k]["CategoryID"]);

                                    // Get collapse indicator
                                    level3 = NullHandler.ToBool(level3Table.Rows[k]["Collapse"]);

                                    // Collapsed level-3 category: one row at indent 10, counted
                                    // into the level-3, level-2 and level-1 sums.
                                    if (level3 == true)
                                    {
                                        // Get level 3 balance
                                        balance = dl.GetFSCategoryBalance(statementType, level3Category, startDate, endDate);

                                        if (balance != 0.00M)
                                        {
                                            // Add level 3 label
                                            emptyRow = statement.NewRow();
                                            emptyRow["CategoryID"] = level3Category;
                                            emptyRow["Line"] = Pelbeza.UtilityCode.Indent(10) + dl.GetFinancialStatementCategoryName(level3Category);
                                            emptyRow["Amount"] = balance;
                                            emptyRow["Underline"] = false;
                                            statement.Rows.Add(emptyRow);

                                            // Save level 3 totals
                                            level3Balance += balance;
                                            level2Balance += balance;
                                            total += balance;
                                        } //end if (balance != 0)
                                    }
                                    else //Not a summarized line item
                                    {
                                        // Save row for current parent heading
                                        level3HeadingRow = statement.Rows.Count;

                                        // Get orphaned amounts
                                        orphanedAmount = GetFSCategoryOrphanedAmounts(statementType, level3Category, startDate, endDate);

                                        // Add level 3 label and orphaned amounts
                                        emptyRow = statement.NewRow();
                                        emptyRow["CategoryID"] = level3Category;
                                        emptyRow["Line"] = Pelbeza.UtilityCode.Indent(10) + dl.GetFinancialStatementCategoryName(level3Category);
                                        if (orphanedAmount != 0.00M)
                                        {
                                            emptyRow["Amount"] = orphanedAmount;
                                        }
                                        else
                                        {
                                            emptyRow["Amount"] = DBNull.Value;
                                        }

                                        emptyRow["Underline"] = false;
                                        statement.Rows.Add(emptyRow);

                                        // Save level 3 totals (orphaned amounts)
                                        level3Balance += NullHandler.ToDecimal(emptyRow["Amount"]);
                                        level2Balance += NullHandler.ToDecimal(emptyRow["Amount"]);
                                        total += NullHandler.ToDecimal(emptyRow["Amount"]);

                                        // Put parent category into parameters object to use in query
                                        cmd.Parameters["@ParentCategory"].Value = level3Category;

                                        // Execute query and store results
                                        reader = cmd.ExecuteReader();
                                        // Children of this level-3 category, fetched with
                                        // @ParentCategory now set to level3Category.
                                        DataTable level4Table = new DataTable();

                                        level4Table.Load(reader);

                                        // Loop through each category
                                        for (l = 0; l < level4Table.Rows.Count; l++)
                                        {
                                            // Get category
                                            level4Category = NullHandler.ToInt32(level4Table.Rows[l]["CategoryID"]);

                                            // Get collapse indicator
                                            level4 = NullHandler.ToBool(level4Table.Rows[l]["Collapse"]);

                                            // Collapsed level-4 category: one row at indent 15
                                            // with no heading, so no level-4 Total row follows it.
                                            if (level4 == true)
                                            {
                                                // Get level 4 balance
                                                balance = dl.GetFSCategoryBalance(statementType, level4Category, startDate, endDate);

                                                if (balance != 0.00M)
                                                {
                                                    // Add level 4 label
                                                    emptyRow = statement.NewRow();
                                                    emptyRow["CategoryID"] = level4Category;
                                                    emptyRow["Line"] = Pelbeza.UtilityCode.Indent(15) + dl.GetFinancialStatementCategoryName(level4Category);
                                                    emptyRow["Amount"] = balance;
                                                    emptyRow["Underline"] = false;
                                                    statement.Rows.Add(emptyRow);

                                                    // Save level 4 totals
                                                    level4Balance += balance;
                                                    level3Balance += balance;
                                                    level2Balance += balance;
                                                    total += balance;
                                                } //end if (balance != 0)
                                            }
                                            else //Not a summarized line item
                                            {
                                                // Get orphaned amounts
                                                orphanedAmount = GetFSCategoryOrphanedAmounts(statementType, level4Category, startDate, endDate);

                                                // Add level 4 label and orphaned amounts
                                                emptyRow = statement.NewRow();
                                                emptyRow["CategoryID"] = level4Category;
                                                emptyRow["Line"] = Pelbeza.UtilityCode.Indent(15) + dl.GetFinancialStatementCategoryName(level4Category);
                                                if (orphanedAmount != 0.00M)
                                                {
                                                    emptyRow["Amount"] = orphanedAmount;
                                                }
                                                else
                                                {
                                                    emptyRow["Amount"] = DBNull.Value;
                                                }

                                                emptyRow["Underline"] = false;
                                                statement.Rows.Add(emptyRow);

                                                // Save level 4 totals (orphaned amounts)
                                                level4Balance += NullHandler.ToDecimal(emptyRow["Amount"]);
                                                level3Balance += NullHandler.ToDecimal(emptyRow["Amount"]);
                                                level2Balance += NullHandler.ToDecimal(emptyRow["Amount"]);
                                                total += NullHandler.ToDecimal(emptyRow["Amount"]);

                                                // Put parent category into parameters object to use in query
                                                cmd.Parameters["@ParentCategory"].Value = level4Category;

                                                // Execute query and store results
                                                reader = cmd.ExecuteReader();
                                                DataTable level5Table = new DataTable();

                                                // Level-5 categories are always shown as single
                                                // figures: Collapse is not read and no deeper query
                                                // is made, and a zero figure adds no row.
                                                level5Table.Load(reader);

                                                // Process each row
                                                for (m = 0; m < level5Table.Rows.Count; m++)
                                                {
                                                    // Get category
                                                    level5Category = NullHandler.ToInt32(level5Table.Rows[m]["CategoryID"]);

                                                    // Get level 5 balance
                                                    balance = dl.GetFSCategoryBalance(statementType, level5Category, startDate, endDate);

                                                    if (balance != 0.00M)
                                                    {
                                                        // Add level 5 label
                                                        emptyRow = statement.NewRow();
                                                        emptyRow["CategoryID"] = level5Category;
                                                        // Level 5 uses the same indent as level 4.
                                                        emptyRow["Line"] = Pelbeza.UtilityCode.Indent(15) + dl.GetFinancialStatementCategoryName(level5Category);
                                                        emptyRow["Amount"] = balance;
                                                        emptyRow["Underline"] = false;
                                                        statement.Rows.Add(emptyRow);

                                                        // Save level 5 totals
                                                        level4Balance += balance;
                                                        level3Balance += balance;
                                                        level2Balance += balance;
                                                        total += balance;
                                                    }
                                                } //end loop of level 5 categories
                                            }

                                            // Add total line for level 4 parent category (only if it is not a summarized line item)
                                            if (level4 == false)
                                            {
                                                // Get location of current row in table
                                                n = statement.Rows.Count - 1;

                                                // When nothing under this category had an amount and
                                                // its orphaned amount was zero, the last row is its
                                                // own heading, which is removed since nothing else
                                                // would show for it.
                                                if (level4Balance == 0.00M)
                                                {
                                                    // Remove current row because not going to display anything for this category
                                                    statement.Rows[n].Delete();
                                                }
                                                else
                                                {
                                                    // Add underline because there is more information for this category
                                                    statement.Rows[n]["Underline"] = true;

                                                    // Add category total row
                                                    emptyRow = statement.NewRow();
                                                    // The level-4 Total row reuses the category ID and
                                                    // is indented 25, deeper than the rows it sums.
                                                    emptyRow["CategoryID"] = level4Category;
                                                    emptyRow["Line"] = Pelbeza.UtilityCode.Indent(25) + "Total " + dl.GetFinancialStatementCategoryName(level4Category);
                                                    emptyRow["Amount"] = level4Balance;
                                                    emptyRow["Underline"] = false;
                                                    statement.Rows.Add(emptyRow);

                                                    emptyRow = statement.NewRow();
                                                    emptyRow["CategoryID"] = -1;
                                                    emptyRow["Line"] = "";
                                                    emptyRow["Amount"] = DBNull.Value;
                                                    emptyRow["Underline"] = false;
                                                    statement.Rows.Add(emptyRow);
                                                }
                                            }

                                            // Reset variable
                                            level4Balance = 0.00M;
                                        } //end loop of level 4 categories
                                    }

                                    // Add total line for level 3 parent category (only if it is not a summarized line item)
                                    if (level3 == false)
                                    {
                                        // A zero level-3 sum removes only the heading row saved in
                                        // level3HeadingRow.
                                        if (level3Balance == 0.00M)
                                        {
                                            // Remove heading row because not going to display anything for this category
                                            statement.Rows[level3HeadingRow].Delete();
                                        }
                                        else
                                        {
                                            // For category 6 the heading shows the beginning
                                            // retained-earnings amount. For every other expanded
                                            // level-3 category the heading's orphaned amount is
                                            // blanked, although it stays in level3Balance and
                                            // therefore in the Total row.
                                            if (NullHandler.ToInt32(statement.Rows[level3HeadingRow]["CategoryID"]) == 6)
                                            {
                                                // Show the beginning retained earnings on the heading
                                                statement.Rows[level3HeadingRow]["Amount"] = GetBeginningAmountByLedgerAccount(LedgerAccountMapping.RetainedEarnings, startDate, endDate, true);
                                            }
                                            else
                                            {
                                                // Remove balance from level 3 category heading
                                                statement.Rows[level3HeadingRow]["Amount"] = DBNull.Value;
                                            }

                                            // Add underline because there is more information for this category
                                            n = statement.Rows.Count - 1;
                                            // The underline goes on whatever row was added last
                                            // under this category, just above the new Total.
                                            statement.Rows[n]["Underline"] = true;

                                            // Add category total row
                                            emptyRow = statement.NewRow();
                                            // level3Category still holds this category's ID
                                            // because the level-4 loop does not change it.
                                            emptyRow["CategoryID"] = level3Category;
                                            emptyRow["Line"] = Pelbeza.UtilityCode.Indent(10) + "Total " + dl.GetFinancialStatementCategoryName(level3Category);
                                            emptyRow["Amount"] = level3Balance;
                                            emptyRow["Underline"] = false;
                                            statement.Rows.Add(emptyRow);

                                            emptyRow = statement.NewRow();
                                            emptyRow["CategoryID"] = -1;
                                            emptyRow["Line"] = "";
                                            emptyRow["Amount"] = DBNull.Value;
                                            emptyRow["Underline"] = false;
                                            statement.Rows.Add(emptyRow);
                                        }
                                    }

                                    // Reset variable
                                    level3Balance = 0.00M;
                                } //end loop of level 3 categories
                            }

                            // Add total line for level 2 parent category (only if it is not a summarized line item)
                            if (level2 == false)
                            {
                                // A zero level-2 sum removes the level-2 heading.
                                if (level2Balance == 0.00M)
                                {
                                    // Remove heading row because not going to display anything for this category
                                    statement.Rows[level2HeadingRow].Delete();
                                }
                                else
                                {
                                    // Clears the 0 that the heading received from a zero orphaned
                                    // amount, so only real figures are shown.
                                    if (NullHandler.ToDecimal(statement.Rows[level2HeadingRow]["Amount"]) == 0.00M)
                                    {
                                        // Remove zero balance from level 2 category heading
                                        statement.Rows[level2HeadingRow]["Amount"] = DBNull.Value;
                                    }

                                    // Category 5 gets an extra Net Income YTD row showing the
                                    // negated net income, and the same amount is taken off
                                    // level2Balance so the category total matches its rows.
                                    // Example: net income of 1,200 shows as -1,200 and lowers
                                    // level2Balance by 1,200; only level2Balance is adjusted, not
                                    // total.
                                    if (level2Category == 5)
                                    {
                                        // Add net income line
                                        emptyRow = statement.NewRow();
                                        emptyRow["CategoryID"] = -1;
                                        emptyRow["Line"] = Pelbeza.UtilityCode.Indent(10) + "Net Income YTD";
                                        emptyRow["Amount"] = GetNetIncome(startDate, endDate) * -1;
                                        emptyRow["Underline"] = true;
                                        statement.Rows.Add(emptyRow);

                                        level2Balance -= GetNetIncome(startDate, endDate);
                                    }

                                    // Add underline because there is more information for this category
                                    n = statement.Rows.Count - 1;
                                    // For category 5 this is the Net Income YTD row, which is
                                    // already underlined; otherwise it is the last row written
                                    // under the category.
                                    statement.Rows[n]["Underline"] = true;

                                    // Add category total row
                                    emptyRow = statement.NewRow();
                                    // level2Category still holds this category's ID because the
                                    // deeper loops do not change it.
                                    emptyRow["CategoryID"] = level2Category;
                                    emptyRow["Line"] = Pelbeza.UtilityCode.Indent(5) + "Total " + dl.GetFinancialStatementCategoryName(level2Category);
                                    emptyRow["Amount"] = level2Balance;
                                    emptyRow["Underline"] = false;
                                    statement.Rows.Add(emptyRow);

                                    // Category 5's total gets no spacer row after it.
                                    if (level2Category != 5)
                                    {
                                        emptyRow = statement.NewRow();
                                        emptyRow["CategoryID"] = -1;
                                        emptyRow["Line"] = "";
                                        emptyRow["Amount"] = DBNull.Value;
                                        emptyRow["Underline"] = false;
                                        statement.Rows.Add(emptyRow);
                                    }
                                }
                            }

                            // Reset variable
                            level2Balance = 0.00M;
                        } //end loop of level 2
                    }

                    // Add total line for Level 1 parent category (only if it is not a summarized line item)
                    if (level1 == false)
                    {
                        // Get location of current row in table
                        n = statement.Rows.Count - 1;

                        // Add underline because there is more information for this category
                        statement.Rows[n]["Underline"] = true;

                        // The last row is underlined before this check, so an expanded level-1
                        // category with a zero sum keeps its heading and that underline but gets
                        // no Total row and no saved row index.
                        if (total != 0.00M)
                        {
                            emptyRow = statement.NewRow();
                            emptyRow["CategoryID"] = -1;
                            emptyRow["Line"] = "";
                            emptyRow["Amount"] = DBNull.Value;
                            emptyRow["Underline"] = false;
                            statement.Rows.Add(emptyRow);

                            emptyRow = statement.NewRow();
                            emptyRow["CategoryID"] = level1Category;
                            emptyRow["Line"] = "Total " + GetFinancialStatementCategoryName(level1Category);
                            emptyRow["Amount"] = total;
                            // Underline the total line of category 9
                            if (emptyRow["Line"].ToString() == "Total " + GetFinancialStatementCategoryName(9))
                            {
                                emptyRow["Underline"] = true;
                            }
                            else
                            {
                                emptyRow["Underline"] = false;
                            }
                            statement.Rows.Add(emptyRow);

                            // Save rows for some of the level 1 categories
                            if (level1Category == 1)
                            {
                                // Same index bookkeeping as for collapsed level-1 rows; for an
                                // expanded category the recorded row is its Total row.
                                currentAssetsRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 3)
                            {
                                currentLiabilitiesRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 8)
                            {
                                ie_TotalRevenueRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 9)
                            {
                                ie_TotalExpensesRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 13)
                            {
                                ie_GrossProfitRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 14)
                            {
                                ie_OperatingExpensesRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 16)
                            {
                                ie_OperatingIncomeRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 15)
                            {
                                ie_OtherIncomeRow = statement.Rows.Count - 1;
                            }

                            if (level1Category == 17)
                            {
                                ie_NetIncomeRow = statement.Rows.Count - 1;
                            }

                            // Spacer row after the level-1 total.
                            emptyRow = statement.NewRow();
                            emptyRow["CategoryID"] = -1;
                            emptyRow["Line"] = "";
                            emptyRow["Amount"] = DBNull.Value;
                            emptyRow["Underline"] = false;
                            statement.Rows.Add(emptyRow);
                        }
                    }

                    // Reset variable
                    total = 0.00M;
                } //end loop of level 1 categories
            }
            catch (Exception ex)
            {
                // The exception is swallowed after the message, and the partial table is returned
                // without running the balancing pass below.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return statement;
            }
            finally
            {
                // The finally block closes the connection on every path, including the early
                // return from the catch.
                conn.Close();
            }

            // For balance sheet bring the equity and the liabilities total in line with the assets total
            if (statementType == "Balance Sheet")
            {
                decimal currentAssetsTotal = NullHandler.ToDecimal(statement.Rows[currentAssetsRow]["Amount"]);
                decimal equityTotal = 0.00M;
                // equityRow still 0 means no collapsed category 5 row was recorded, so equity is
                // read as 0 and left unchanged.
                if (equityRow != 0)
                {
                    equityTotal = NullHandler.ToDecimal(statement.Rows[equityRow]["Amount"]);
                }
                decimal currentLiabilitiesTotal = NullHandler.ToDecimal(statement.Rows[currentLiabilitiesRow]["Amount"]);

                // The category 1 total minus the category 3 total is added to both the category 3
                // row and the equity row, so the category 3 row ends up equal to the category 1
                // total. Example: 250,000 and 248,500 give an adjustment of 1,500; the category 3
                // row becomes 250,000 and equity rises by 1,500.
                adjustment = currentAssetsTotal - currentLiabilitiesTotal;

                if (equityRow != 0)
                {
                    statement.Rows[equityRow]["Amount"] = equityTotal + adjustment;
                }
                statement.Rows[currentLiabilitiesRow]["Amount"] = currentLiabilitiesTotal + adjustment;
            }
            else // For income statement recalculate profit lines
            {
                // Any statement type other than "Balance Sheet" is treated as an income statement,
                // and a row whose index was never set (still 0) counts as zero and is not rewritten.
                decimal totalRevenue = NullHandler.ToDecimal(statement.Rows[ie_TotalRevenueRow]["Amount"]);
                decimal totalExpenses = ie_TotalExpensesRow == 0 ? 0 : NullHandler.ToDecimal(statement.Rows[ie_TotalExpensesRow]["Amount"]);
                // Only the displayed sign flips; totalExpenses keeps the value read above for the
                // calculations that follow.
                if (ie_TotalExpense == true && ie_TotalExpensesRow != 0)
                {
                    statement.Rows[ie_TotalExpensesRow]["Amount"] = totalExpenses * -1;
                }
                // The gross profit, operating income and net income read here cancel out of their
                // own adjustments, so each rewritten line depends only on revenue, expenses,
                // operating expenses and other income.
                decimal grossProfit = NullHandler.ToDecimal(statement.Rows[ie_GrossProfitRow]["Amount"]);
                decimal operatingIncome = NullHandler.ToDecimal(statement.Rows[ie_OperatingIncomeRow]["Amount"]);
                decimal netIncome = NullHandler.ToDecimal(statement.Rows[ie_NetIncomeRow]["Amount"]);
                decimal operatingExpenses = ie_OperatingExpensesRow == 0 ? 0 : NullHandler.ToDecimal(statement.Rows[ie_OperatingExpensesRow]["Amount"]);
                decimal otherIncome = ie_OtherIncomeRow == 0 ? 0 : NullHandler.ToDecimal(statement.Rows[ie_OtherIncomeRow]["Amount"]);

                // Example: revenue 500, expenses 300 and a stored gross profit of 190 give an
                // adjustment of 10, so the gross-profit row becomes 200.
                adjustment = totalRevenue - totalExpenses - grossProfit;
                if (ie_GrossProfitRow != 0)
                {
                    statement.Rows[ie_GrossProfitRow]["Amount"] = grossProfit + adjustment;
                }
                // grossProfitTotal equals revenue minus expenses whether or not the gross-profit
                // row exists, and is the base for the next two lines.
                decimal grossProfitTotal = grossProfit + adjustment;

                // Operating income becomes grossProfitTotal minus operating expenses; continuing
                // the example with operating expenses of 120, the row becomes 80 whatever it held
                // before.
                adjustment = grossProfitTotal - operatingExpenses - operatingIncome;
                if (ie_OperatingIncomeRow != 0)
                {
                    statement.Rows[ie_OperatingIncomeRow]["Amount"] = operatingIncome + adjustment;
                }

                // Net income becomes grossProfitTotal minus operating expenses plus other income;
                // with other income of 15 in the example it becomes 95.
                adjustment = grossProfitTotal - operatingExpenses + otherIncome - netIncome;
                if (ie_NetIncomeRow != 0)
                {
                    statement.Rows[ie_NetIncomeRow]["Amount"] = netIncome + adjustment;
                }
            }

            // Return results
            return statement;
        }

        #region Supporting Methods
        /// <summary>
        /// Sums the ledger accounts whose FSCategory is exactly categoryID, leaving out accounts of
        /// child categories. For "Income Statement" each account adds its period activity; for any
        /// other statement type it adds beginning amount plus activity. The sum is rounded to two
        /// places with midpoints away from zero. On a database error a message box is shown and the
        /// sum reached so far is still rounded and returned.
        /// </summary>
        public decimal GetFSCategoryOrphanedAmounts(string statementType, int categoryID, DateTime startDate, DateTime endDate)
        {
            decimal orphanedAmt = 0.00M;

            // Create database connection
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            // Try catch block to handle any errors
            try
            {
                // Open connection
                conn.Open();

                // Get list of ledger accounts for this category
                string sql = @"SELECT LedgerAccountID FROM ChartOfAccounts
                                WHERE FSCategory = @CategoryID";

                // Create command object
                SqlCommand comm = new SqlCommand(sql, conn);
                comm.Parameters.AddWithValue("@CategoryID", categoryID);

                // Create reader loop
                SqlDataReader reader = comm.ExecuteReader();

                // Store ledger accounts in array list
                ArrayList ledgerAccountsArray = new ArrayList();
                // All account IDs are read and the reader closed before any per-account amounts
                // are fetched.
                while (reader.Read())
                {
                    ledgerAccountsArray.Add(reader["LedgerAccountID"]);
                }
                reader.Close();

                // Process each ledger account
                int childLedgerAccountID;
                // Per-account amounts; endingAmt is beginning plus activity.
                decimal beginningAmt = 0.00M;
                decimal activityAmt = 0.00M;
                decimal endingAmt = 0.00M;

                for (int i = 0; i < ledgerAccountsArray.Count; i++)
                {
                    childLedgerAccountID = NullHandler.ToInt32(ledgerAccountsArray[i]);
                    beginningAmt = GetBeginningAmountByLedgerAccount(childLedgerAccountID, startDate, endDate, true);
                    activityAmt = GetActivityAmountByLedgerAccount(childLedgerAccountID, startDate, endDate, true);
                    endingAmt = beginningAmt + activityAmt;

                    // Save amount based on balance sheet or income statement
                    if (statementType == "Income Statement")
                    {
                        // Example: beginning 1,000 and activity 250 add 250 for an income
                        // statement and 1,250 for any other type.
                        orphanedAmt += activityAmt;
                    }
                    else
                    {
                        orphanedAmt += endingAmt;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                // The catch does not return, so after the connection closes the partial sum still
                // reaches the rounding below.
                conn.Close();
            }

            // Return the orphaned amount
            return Math.Round(orphanedAmt, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Returns a category's figure for the period, passed through ReverseSignByCategory and
        /// rounded to two places. Categories 49, 10, 11, 12, 13, 16, 15, 17 and 6 come from
        /// dedicated calculations; any other category sums the ledger accounts mapped to it and to
        /// up to four levels of its descendants that share its statement type. On a database error
        /// a message box is shown and the partial sum is still sign-adjusted and returned.
        /// </summary>
        public decimal GetFSCategoryBalance(string statementType, int categoryID, DateTime startDate, DateTime endDate)
        {
            decimal balance = 0.00M;
            decimal totalPurchases = 0.00M;
            decimal totalCostOfSales = 0.00M;
            decimal beginningVehicleInventory = 0.00M;
            decimal endingVehicleInventory = 0.00M;

            // Category 49 takes the house-loan payoff total as of endDate.
            if (categoryID == 49)
            {
                daHouseLoan dh = new daHouseLoan();
                balance = dh.GetTotalPayoffs(endDate);
            }
            else if (categoryID == 10)
            {
                // Beginning inventory is taken as of the day before startDate.
                balance = GetBeginningVehicleInventory(startDate.AddDays(-1));
            }
            else if (categoryID == 11)
            {
                // With purchases P and cost of sales C, totalPurchases becomes P - C and
                // totalCostOfSales becomes C + (P - C) = P, so the balance is P minus beginning
                // and ending inventory. Example: P 1,000, C 800, beginning 300 and ending 400 give
                // 300.
                totalPurchases = GetPurchases(startDate, endDate);

                totalCostOfSales = GetTotalVehicleCostOfSales(startDate, endDate);
                totalPurchases = totalPurchases - totalCostOfSales;
                totalCostOfSales = totalCostOfSales + totalPurchases;

                beginningVehicleInventory = GetBeginningVehicleInventory(startDate.AddDays(-1));
                endingVehicleInventory = GetEndingVehicleInventory(endDate);

                balance = totalCostOfSales - beginningVehicleInventory - endingVehicleInventory;
            }
            else if (categoryID == 12)
            {
                balance = GetEndingVehicleInventory(endDate) * -1;
            }
            else if (categoryID == 13)
            {
                // Categories 12, 13, 16 and 15 are negated here, before ReverseSignByCategory runs
                // on them as well; category 17 is passed through unnegated.
                balance = GetGrossProfit(startDate, endDate) * -1;
            }
            else if (categoryID == 16)
            {
                balance = GetOperatingIncome(startDate, endDate) * -1;
            }
            else if (categoryID == 15)
            {
                balance = GetOtherIncomeAndExpense(startDate, endDate) * -1;
            }
            else if (categoryID == 17)
            {
                balance = GetNetIncome(startDate, endDate);
            }
            else if (categoryID == 6)
            {
                // Category 6 uses the beginning retained-earnings amount with false as the last
                // argument, whereas the level-3 heading in GetFinancialStatement passes true.
                balance = GetBeginningAmountByLedgerAccount(LedgerAccountMapping.RetainedEarnings, startDate, endDate, false);
            }
            else
            {
                // Create result arrays
                ArrayList levelOne = new ArrayList();
                ArrayList levelTwo = new ArrayList();
                ArrayList levelThree = new ArrayList();
                ArrayList levelFour = new ArrayList();

                // Create database connection
                SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

                // Try catch block to handle any errors
                try
                {
                    // Open connection
                    conn.Open();

                    // Get categories and children categories
                    string sql = @"SELECT CategoryID FROM FSCategories 
                                    WHERE StatementType = @StatementType
                                    AND ParentCategory = @ParentCategory";

                    // One command serves the whole descent: @ParentCategory is rewritten at each
                    // level, while @StatementType keeps the descendants to this statement type,
                    // unlike the child query in GetFinancialStatement.
                    SqlCommand comm = new SqlCommand(sql, conn);
                    comm.Parameters.AddWithValue("@StatementType", statementType);
                    comm.Parameters.AddWithValue("@ParentCategory", categoryID);

                    SqlDataReader reader = comm.ExecuteReader();
                    // Every branch closes the reader before the command runs again, since the
                    // connection holds one open reader at a time.
                    if (reader.HasRows)
                    {
                        // Store categories in array list
                        while (reader.Read())
                        {
                            levelOne.Add(reader["CategoryID"]);
                        }
                        reader.Close();

                        // Process each child
                        int childCategoryID;
                        for (int i = 0; i < levelOne.Count; i++)
                        {
                            childCategoryID = NullHandler.ToInt32(levelOne[i]);
                            comm.Parameters["@ParentCategory"].Value = childCategoryID;
                            reader = comm.ExecuteReader();

                            // Get children of this child
                            if (reader.HasRows)
                            {
                                // Start of this child's grandchildren in levelTwo, which keeps
                                // growing across children, so the loop visits only the new
                                // entries; if the first child added 3 grandchildren, the second
                                // child's start at index 3.
                                int firstGrandChild = levelTwo.Count;

                                // Store categories in array list
                                while (reader.Read())
                                {
                                    levelTwo.Add(reader["CategoryID"]);
                                }
                                reader.Close();

                                // Process each grandchild
                                int grandChildCategoryID;
                                for (int j = firstGrandChild; j < levelTwo.Count; j++)
                                {
                                    grandChildCategoryID = NullHandler.ToInt32(levelTwo[j]);
                                    comm.Parameters["@ParentCategory"].Value = grandChildCategoryID;
                                    reader = comm.ExecuteReader();

                                    // Get children of this grandchild
                                    if (reader.HasRows)
                                    {
                                        // Same start-index step for great-grandchildren in
                                        // levelThree.
                                        int firstGreatGrandChild = levelThree.Count;

                                        // Store categories in array list
                                        while (reader.Read())
                                        {
                                            levelThree.Add(reader["CategoryID"]);
                                        }
                                        reader.Close();

                                        // Process each great grandchild
                                        int greatGrandChildCategoryID;
                                        for (int k = firstGreatGrandChild; k < levelThree.Count; k++)
                                        {
                                            greatGrandChildCategoryID = NullHandler.ToInt32(levelThree[k]);
                                            comm.Parameters["@ParentCategory"].Value = greatGrandChildCategoryID;
                                            reader = comm.ExecuteReader();

                                            // Get children of this great grandchild
                                            if (reader.HasRows)
                                            {
                                                // Store categories in array list
                                                while (reader.Read())
                                                {
                                                    // Level four is collected without querying further,
                                                    // so categories more than four levels below
                                                    // categoryID are not included.
                                                    levelFour.Add(reader["CategoryID"]);
                                                }
                                                reader.Close();
                                            }
                                            else
                                            {
                                                reader.Close();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        reader.Close();
                                    }
                                }
                            }
                            else
                            {
                                reader.Close();
                            }
                        }
                    }
                    else
                    {
                        reader.Close();
                    }

                    // Add all categoryID and childrenID's together
                    ArrayList categories = new ArrayList();
                    // The category itself comes first, so accounts mapped directly to it count
                    // alongside those of its descendants.
                    categories.Add(categoryID);

                    // Add all childrenID's
                    for (int i = 0; i < levelOne.Count; i++)
                    {
                        categories.Add(levelOne[i]);
                    }

                    // Add all grandchildrenID's
                    for (int i = 0; i < levelTwo.Count; i++)
                    {
                        categories.Add(levelTwo[i]);
                    }

                    // Add all great grandchildrenID's
                    for (int i = 0; i < levelThree.Count; i++)
                    {
                        categories.Add(levelThree[i]);
                    }

                    // Add all great great grandchildrenID's
                    for (int i = 0; i < levelFour.Count; i++)
                    {
                        categories.Add(levelFour[i]);
                    }

                    // Store ledger accounts for each category in array
                    ArrayList ledgerAccountArray = new ArrayList();

                    // Reset query and parameters
                    sql = @"SELECT LedgerAccountID FROM ChartOfAccounts WHERE FSCategory = @Category";

                    comm.CommandText = sql;
                    comm.Parameters.Add("@Category", SqlDbType.Int);
                    // Accounts are gathered for every listed category before any amount is
                    // queried.
                    for (int i = 0; i < categories.Count; i++)
                    {
                        comm.Parameters["@Category"].Value = NullHandler.ToInt32(categories[i]);
                        reader = comm.ExecuteReader();
                        while (reader.Read())
                        {
                            ledgerAccountArray.Add(reader["LedgerAccountID"]);
                        }
                        reader.Close();
                    }

                    // Setup balance table (balance sheet only)
                    if (statementType == "Balance Sheet")
                    {
                        decimal yearEndBalance = 0.00M;
                        decimal activity = 0.00M;

                        // Balance-sheet path: each account starts from its stored balance at the
                        // prior close date and adds activity from the day after through endDate.
                        DateTime yearEndDate = GetPriorCloseDate(startDate);

                        // Query for year end balance
                        sql = @"SELECT COALESCE(yb.Balance, 0) FROM YearEndBalances yb
                                    WHERE yb.LedgerAccountID = @LedgerAccountID
                                    AND yb.Date = @Date";

                        comm.CommandText = sql;
                        // @Date stays fixed for all accounts; only @LedgerAccountID changes per
                        // iteration.
                        comm.Parameters.AddWithValue("@Date", yearEndDate);
                        comm.Parameters.Add("@LedgerAccountID", SqlDbType.Int);
                        int ledgerAccountID;

                        for (int i = 0; i < ledgerAccountArray.Count; i++)
                        {
                            ledgerAccountID = NullHandler.ToInt32(ledgerAccountArray[i]);

                            comm.Parameters["@LedgerAccountID"].Value = ledgerAccountID;
                            // COALESCE turns a stored NULL balance into 0.
                            yearEndBalance = NullHandler.ToDecimal(comm.ExecuteScalar());

                            activity = yearEndBalance;

                            // Account 17 drops the year-end balance and uses activity alone,
                            // fetched with true as the last argument.
                            if (ledgerAccountID == 17)
                            {
                                activity = GetActivityAmountByLedgerAccount(ledgerAccountID, yearEndDate.AddDays(1), endDate, true);
                            }
                            else
                            {
                                activity += GetActivityAmountByLedgerAccount(ledgerAccountID, yearEndDate.AddDays(1), endDate, false);
                            }

                            // Post-dated costs replace the account's computed amount with the
                            // negated post-dated ending figure, and vehicle inventory adds that
                            // same figure; with an ending figure of 2,000 they contribute -2,000
                            // and +2,000 respectively.
                            if (ledgerAccountID == LedgerAccountMapping.PostDatedCosts)
                            {
                                activity = GetPostDatedCostsEnding(endDate) * -1;
                            }

                            if (ledgerAccountID == LedgerAccountMapping.VehicleInventory)
                            {
                                activity = activity + GetPostDatedCostsEnding(endDate);
                            }

                            // Add current period net income to retained earnings
                            if (ledgerAccountID == LedgerAccountMapping.RetainedEarnings)
                            {
                                activity += Math.Round(GetNetIncome(startDate, endDate), 2, MidpointRounding.AwayFromZero);
                            }

                            // Each account is rounded before it is added, so the result is a sum
                            // of rounded amounts.
                            activity = Math.Round(activity, 2, MidpointRounding.AwayFromZero);
                            balance += activity;

                        } //end loop of ledger accounts
                    }
                    else //Setup balance table for income statement
                    {
                        // Only activity is ever selected
                        int ledgerAccountID;

                        for (int i = 0; i < ledgerAccountArray.Count; i++)
                        {
                            ledgerAccountID = NullHandler.ToInt32(ledgerAccountArray[i]);
                            // The house-loan interest account takes its figure from daHouseLoan
                            // and subtracts it; every other account adds its period activity.
                            if (ledgerAccountID == LedgerAccountMapping.HouseLoanInterest)
                            {
                                daHouseLoan dh = new daHouseLoan();
                                balance -= dh.GetTotalInterest(startDate, endDate);
                            }
                            else
                            {
                                balance += GetActivityAmountByLedgerAccount(ledgerAccountID, startDate, endDate, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The balance accumulated before the error still goes through
                    // ReverseSignByCategory and rounding.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }

            // Return result
            balance = ReverseSignByCategory(categoryID, balance);
            // Rounding is to two places with midpoints away from zero, so 12.345 becomes 12.35 and
            // -12.345 becomes -12.35.
            return Math.Round(balance, 2, MidpointRounding.AwayFromZero);
        }


        #endregion
        #endregion
    }
}

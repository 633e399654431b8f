/*
 * Builds ledger reports from SQL Server data: a trial balance for a date range, the latest
 * year-end close date before a given date, vehicles with a DMV payable balance, and vehicles with
 * a payoff balance. The trial balance methods read the chart of accounts in statement order and
 * get beginning and period amounts for each account from other ledger and house-loan methods. They
 * then override a few special accounts (house loan, house loan interest, vehicle inventory,
 * post-dated costs) and build two running totals while filling a DataTable. Each report opens its
 * own connection from UtilityCode.GetConnectionString and returns an ArrayList with the DataTable
 * first and decimal totals after it, so callers read results by position. Errors are shown in a
 * message box, and whatever was built before the error is still returned.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Pelbeza;

namespace DataAccess
{
    public partial class daLedger
    {
        #region TrackingVariables
        //Variables for tracking necessary LedgerAccount Control amounts by VehicleID
        private static decimal _totalVehicleReceivables;
        #endregion
        
        /// <summary>
        /// Plain backing fields for the account and category properties below; the properties
        /// expose them unchanged with no validation, so any value, including null strings or zero
        /// IDs, can be stored.
        /// </summary>
        private int _categoryID;
        private string _categoryName;
        private bool _collapse; //used in the FS Report.  specifies whether section should be expanded or collapsed
        private string _controlledBy;
        private int _fsCategory;
        private bool _isProtected;
        private string _ledgerAccountDescription;
        private int _ledgerAccountID;
        private string _ledgerAccountName;
        private string _ledgerAccountSumType; //Activity or balance
        private string _ledgerAccountType; //Asset, liab, revenue, ex
        private decimal _netIncome;
        private int _parentCategory; 
        private bool _postByAjeOnly; //if true, then only post to this account via a journal entry
        private bool _reverseSignStatus;
        private int _sortOrder;
        private DateTime _tag; //used for transaction holder update
        private string _statementType;

        /// <summary>
        /// Every instance property in this class is a simple get/set pass-through to its field,
        /// with no range checks or change notification.
        /// </summary>
        public int LedgerAccountID
        {
            get { return _ledgerAccountID; }
            set { _ledgerAccountID = value; }
        }

        public string LedgerAccountName
        {
            get { return _ledgerAccountName; }
            set { _ledgerAccountName = value; }
        }

        public string LedgerAccountDescription
        {
            get { return _ledgerAccountDescription; }
            set { _ledgerAccountDescription = value; }
        }

        public string LedgerAccountType
        {
            get { return _ledgerAccountType; }
            set { _ledgerAccountType = value; }
        }

        public int FSCategory
        {
            get { return _fsCategory; }
            set { _fsCategory = value; }
        }

        public string LedgerAccountSumType
        {
            get { return _ledgerAccountSumType; }
            set { _ledgerAccountSumType = value; }
        }

        public string ControlledBy
        {
            get { return _controlledBy; }
            set { _controlledBy = value; }
        }

        public bool PostByAjeOnly
        {
            get { return _postByAjeOnly; }
            set { _postByAjeOnly = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public bool IsProtected
        {
            get { return _isProtected; }
            set { _isProtected = value; }
        }

        public DateTime Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public int CategoryID
        {
            get { return _categoryID; }
            set { _categoryID = value; }
        }

        public string CategoryName
        {
            get { return _categoryName; }
            set { _categoryName = value; }
        }

        public string StatementType
        {
            get { return _statementType; }
            set { _statementType = value; }
        }

        public int ParentCategory
        {
            get { return _parentCategory; }
            set { _parentCategory = value; }
        }

        public bool Collapse
        {
            get { return _collapse; }
            set { _collapse = value; }
        }

        public bool ReverseSignStatus
        {
            get { return _reverseSignStatus; }
            set { _reverseSignStatus = value; }
        }

        public decimal NetIncome
        {
            get { return _netIncome; }
            set { _netIncome = value; }
        }

        //tracking variables
        public static decimal TotalVehicleReceivables
        {
            // The backing field is static, so this total is a single value shared by every
            // daLedger instance rather than held per object; setting it through any path changes
            // it for all readers.
            get { return _totalVehicleReceivables; }
            set { _totalVehicleReceivables = value; }
        }

        /// <summary>
        /// GetTrialBalance() that uses direct SQL string
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="reverseSigns">Asset Balances are typically negative for both beginning and ending balances.
        /// ReverseAssetSigns reverses those negative signs making the balances positive, representing positive cash for checking and cash registers</param>
        /// <returns>ArrayList containing a DataTable and two decimal variables</returns>
        public ArrayList GetTrialBalance(DateTime startDate, DateTime endDate, bool reverseSigns, bool _showAllAccounts)
        {
            // Result slots, filled in this order after the loop: [0] the trial balance DataTable,
            // [1] the income/expense total, [2] the overall running balance; callers depend on
            // this index order.
            ArrayList al = new ArrayList();//this gets returned
            DataTable dtTrialBalance = new DataTable();
            decimal decIncomeExpenseTotal = 0.0M;
            decimal decRunningBalanceOverall = 0.0M;

            // The connection opened here is reused by ReverseSign inside the account loop, so it
            // must stay open until the loop ends.
            string connString = Pelbeza.UtilityCode.GetConnectionString();

            SqlConnection conn = new SqlConnection(connString);

            try
            {
                conn.Open();
                // Accounts come back grouped by type in statement order (Asset 0 through Other
                // Income/Expense 7) and by SortOrder within a group. A type not listed in the CASE
                // gets NULL, which SQL Server sorts ahead of 0 in ascending order, so such
                // accounts appear first.
                string query =
                            @"SELECT c.LedgerAccountID, c.LedgerAccountName, c.LedgerAccountType
                            FROM ChartOfAccounts c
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

                SqlCommand cmd = new SqlCommand(query, conn);
                SqlDataReader rdr = cmd.ExecuteReader();


                DataTable dtChartOfAccounts = new DataTable();

                dtChartOfAccounts.Load(rdr);

                // The output columns are declared decimal, and the rows added later pass formatted
                // text into them, so each amount goes through "{0:N}" formatting before it is
                // stored.
                dtTrialBalance.Columns.Add("LedgerAccountID", typeof(int));
                dtTrialBalance.Columns.Add("LedgerAccountName", typeof(string));
                dtTrialBalance.Columns.Add("Beginning", typeof(decimal));
                dtTrialBalance.Columns.Add("Activity", typeof(decimal));
                dtTrialBalance.Columns.Add("Ending", typeof(decimal));

                decimal decBeginning = 0.0M;
                decimal decActivity = 0.0M;
                decimal decEnding = 0.0M;
                int intLedgerAccountID = 0;
                string strLedgerAccountName = "";
                string strLedgerAccountType = "";
                bool bolShowAccount = false;

                // One house-loan helper serves every lookup below; GetTotalPayoffs(date) gives a
                // cumulative figure up to that date and GetTotalPrincipalActivity(from, to) gives
                // the principal movement between two dates.
                daHouseLoan dHouseLoan = new daHouseLoan();

                decimal totalHouseLoanInterest = 0.00M;
                decimal houseLoanInterestBeginning = 0.00M;
                decimal houseLoanInterestEnding = 0.00M;
                decimal houseLoanBeginning = 0.00M;
                decimal houseLoanEnding = 0.00M;
                decimal decTotalPostDatedBeginning = 0.00M;
                decimal decTotalPostDatedEnding = 0.00M;

                daLedger dLedger = new daLedger();
                // The latest year-end close strictly before startDate; it sets where the house
                // loan interest accumulation begins.
                DateTime safeStartDate = dLedger.GetPriorCloseDate(startDate);

                //house loan is a special account who's balances and income statement value
                //needs to be derived by its original setup balance and
                //its interest amounts up to whatever date
                if (safeStartDate == UtilityCode.GetEndOfLastFiscalYear(startDate))
                {
                    //check startDate (if it's January 1), if so the
                    //Interest expense amount will be zero.
                    if (startDate.Month == 1 && startDate.Day == 1)
                    {
                        // On January 1 no interest has built up since the close. The check uses
                        // only month and day, so it applies to January 1 of any year.
                        totalHouseLoanInterest = 0.00M;
                    }
                    else
                    {
                        // Interest from the close up to the day before the period. Example:
                        // payoffs at the close 10,000, payoffs the day before startDate 10,300,
                        // principal activity in between 100, so 10,300 − 10,000 − 100 = 200 of
                        // interest carried into the period's beginning.
                        houseLoanInterestBeginning = dHouseLoan.GetTotalPayoffs(safeStartDate);
                        houseLoanInterestEnding = dHouseLoan.GetTotalPayoffs(startDate.AddDays(-1));
                        totalHouseLoanInterest = houseLoanInterestEnding - houseLoanInterestBeginning -
                            dHouseLoan.GetTotalPrincipalActivity(safeStartDate.AddDays(1), startDate.AddDays(-1));
                    }
                }
                else
                {
                    // When the prior close is not the end of the last fiscal year, interest runs
                    // from that close through endDate instead of stopping the day before
                    // startDate.
                    houseLoanInterestBeginning = dHouseLoan.GetTotalPayoffs(safeStartDate);
                    houseLoanInterestEnding = dHouseLoan.GetTotalPayoffs(endDate);
                    totalHouseLoanInterest = houseLoanInterestEnding - houseLoanInterestBeginning -
                        dHouseLoan.GetTotalPrincipalActivity(safeStartDate.AddDays(1), endDate);
                }

                // The beginning balance is taken the day before startDate so that postings dated
                // on startDate count as period activity, not as beginning balance.
                houseLoanBeginning = dHouseLoan.GetTotalPayoffs(startDate.AddDays(-1));
                houseLoanEnding = dHouseLoan.GetTotalPayoffs(endDate);

                // Period house loan change with principal removed. Example: beginning 50,000,
                // ending 50,400, principal 300 in the period gives 100, which is used as
                // HouseLoanInterest activity.
                decimal decHouseLoanActivity = houseLoanEnding - houseLoanBeginning -
                    dHouseLoan.GetTotalPrincipalActivity(startDate, endDate);

                //Handle the Post Dated account.  Zero out the account will
                //reflect the operating cost (expense) of a vehicle during
                //the holding period.
                decTotalPostDatedBeginning = dLedger.GetPostDatedCostsBeginning(startDate);
                // The beginning post-dated total is taken at startDate and the ending one at
                // endDate; both feed the VehicleInventory and PostDatedCosts overrides in the
                // loop.
                decTotalPostDatedEnding = dLedger.GetPostDatedCostsEnding(endDate);


                // Every chart-of-accounts row is priced, and all of them feed the totals; only the
                // display filter below decides which rows appear in the table.
                for (int i = 0; i < dtChartOfAccounts.Rows.Count; i++)
                {
                    intLedgerAccountID = NullHandler.ToInt32(dtChartOfAccounts.Rows[i]["LedgerAccountID"]);
                    strLedgerAccountName = dtChartOfAccounts.Rows[i]["LedgerAccountName"].ToString();
                    strLedgerAccountType = dtChartOfAccounts.Rows[i]["LedgerAccountType"].ToString();



                    // Called for every account, including the ones whose beginning value is
                    // replaced or adjusted just below.
                    decBeginning = GetBeginningAmountByLedgerAccount(intLedgerAccountID, startDate,
                        endDate, reverseSigns);

                    if (intLedgerAccountID == LedgerAccountMapping.HouseLoan)
                    {
                        // The ledger-computed beginning is discarded for the house loan; its
                        // balance comes only from the house-loan payoff figures.
                        decBeginning = houseLoanBeginning;
                    }

                    if (intLedgerAccountID == LedgerAccountMapping.HouseLoanInterest)
                    {
                        if (reverseSigns)
                        {
                            // With reverseSigns the interest is shown positive, otherwise negated,
                            // matching how the other accounts are signed under each mode.
                            decBeginning = totalHouseLoanInterest;
                        }
                        else
                        {
                            decBeginning = (totalHouseLoanInterest * -1);
                        }
                    }
                    //if it's vehicle inventory, add the post dated beginning
                    //to the overall inventory to get vehicle inventory beginning.
                    if (intLedgerAccountID == LedgerAccountMapping.VehicleInventory)
                    {
                        // Vehicle inventory is shown including post-dated costs. Example: ledger
                        // beginning 100,000 plus post-dated 3,000 gives 103,000.
                        decBeginning = decBeginning + decTotalPostDatedBeginning;
                    }

                    if (intLedgerAccountID == LedgerAccountMapping.PostDatedCosts)
                    {
                        if (reverseSigns == true)
                        {
                            // Post-dated costs show the post-dated total itself, positive with
                            // reverseSigns and negated otherwise, so the same amount that was
                            // added to vehicle inventory appears here with its own sign.
                            decBeginning = decTotalPostDatedBeginning;                       
                        }
                        else
                        {
                            decBeginning = decTotalPostDatedBeginning * -1;   
                        }
                    }

                    // As with the beginning amount, the ledger activity is fetched for every
                    // account and then overridden for the special accounts.
                    decActivity = GetActivityAmountByLedgerAccount(intLedgerAccountID, startDate,
                        endDate, reverseSigns);

                    //after decActivity is figured out, find the difference
                    //between dtHouseLoanActivity and decActivity
                    //set up so it can be added or subtracted from this account
                    //decActivity to equal the house loan balance.
                    if (intLedgerAccountID == LedgerAccountMapping.HouseLoan)
                    {
                        // Activity is forced so that ending equals houseLoanEnding. Example:
                        // beginning 50,000 and ending 48,500 give activity −1,500 and ending
                        // 48,500, whatever the ledger postings were.
                        decActivity = houseLoanEnding - decBeginning;
                    }

                    if (intLedgerAccountID == LedgerAccountMapping.HouseLoanInterest)
                    {
                        if (reverseSigns)
                        {
                            decActivity = decHouseLoanActivity;
                        }
                        else
                        {
                            decActivity = decHouseLoanActivity * -1;
                        }
                    }

                    //adjust the other activity as described above for vehicle inventory
                    if (intLedgerAccountID == LedgerAccountMapping.VehicleInventory)
                    {
                        // Removes the beginning post-dated amount and adds the ending one.
                        // Example: ledger activity 20,000, post-dated 3,000 at start and 5,000 at
                        // end gives 22,000, so ending = 103,000 + 22,000 = 125,000, the ledger's
                        // 120,000 plus the ending post-dated 5,000.
                        decActivity = decActivity - decTotalPostDatedBeginning + 
                            decTotalPostDatedEnding;
                    }

                    if (intLedgerAccountID == LedgerAccountMapping.PostDatedCosts)
                    {
                        if (reverseSigns == true)
                        {
                            // Chosen so ending lands on the ending post-dated total: with
                            // reverseSigns 3,000 + (5,000 − 3,000) = 5,000; without it −3,000 +
                            // (3,000 − 5,000) = −5,000.
                            decActivity = decTotalPostDatedEnding - decTotalPostDatedBeginning;                            
                        }
                        else
                        { 
                            decActivity = decTotalPostDatedBeginning - decTotalPostDatedEnding;                            
                        }
                    }


                    // Ending is always beginning plus activity after all overrides, so an account
                    // with zero beginning and zero ending also has zero activity.
                    decEnding = decBeginning + decActivity;

                    if (reverseSigns)
                    {
                        // With reverseSigns, the ending is passed through ReverseSign (using the
                        // still-open connection and the account ID) before it is added to the
                        // overall total; without reverseSigns, the raw ending is added.
                        decRunningBalanceOverall += ReverseSign(conn, decEnding, intLedgerAccountID);
                    }
                    else
                    {
                        decRunningBalanceOverall += decEnding;
                    }

                    // Only the four income statement types count toward the income/expense total;
                    // balance sheet and equity accounts add only to the overall running balance.
                    if (strLedgerAccountType == "Sales" || strLedgerAccountType == "Cost of Sales" ||
                        strLedgerAccountType == "Operating Expense" || strLedgerAccountType == "Other Income/Expense")
                    {
                        //an income statement account, add its activity to the income/expense total
                        if (reverseSigns)
                        {
                            //cogs, expenses
                            if (strLedgerAccountType == "Cost of Sales" ||
                                strLedgerAccountType == "Operating Expense")
                            {
                                // Under reverseSigns, costs and expenses are subtracted while
                                // Sales and Other Income/Expense are added. Example: sales
                                // activity 10,000 and operating expense 4,000 give 6,000.
                                decIncomeExpenseTotal -= decActivity;
                            }
                            else
                            {
                                decIncomeExpenseTotal += decActivity;
                            }
                        }
                        else
                        {
                            // Without reverseSigns every income statement activity is subtracted.
                            // Example: if sales activity is −10,000 and expenses are 4,000, the
                            // total is 10,000 − 4,000 = 6,000.
                            decIncomeExpenseTotal -= decActivity;
                        }
                    }


                    if (i <= dtChartOfAccounts.Rows.Count - 1)
                    {
                        // When not all accounts are requested, a row is hidden only if both
                        // beginning and ending are zero; its amounts still went into both totals,
                        // and those amounts are zero.
                        if (_showAllAccounts == true)
                        {
                            bolShowAccount = true;
                        }
                        else if (decBeginning == 0.00M && decEnding == 0.00M)
                        {
                            bolShowAccount = false;
                        }
                        else
                        {
                            bolShowAccount = true;
                        }
                        if (bolShowAccount)
                        {
                                // Each amount is written as "{0:N}" text (two decimals with group
                                // separators, e.g. 1234.567 becomes "1,234.57") into a decimal
                                // column, so stored values are rounded to cents while the totals
                                // keep full precision.
                                dtTrialBalance.Rows.Add(intLedgerAccountID, strLedgerAccountName,
                                    string.Format("{0:N}", decBeginning),
                                    string.Format("{0:N}", decActivity),
                                    string.Format("{0:N}", decEnding));
                        }
                        //reset variable after writing to the datatable
                        decBeginning = 0.0M;
                        // Beginning and activity are cleared after each row; ending is not cleared
                        // because it is reassigned at the start of every pass.
                        decActivity = 0.0M;


                        bolShowAccount = false;
                    }
                
                    
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one partway through the loop, shows the message and falls
                // through, so the caller gets the rows and totals built up to that point.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            
            // The connection is closed after the catch, so it is closed on both the normal path
            // and the caught-error path.
            conn.Close();
            // The order here defines the result contract: table, then income/expense total, then
            // overall running balance.
            al.Add(dtTrialBalance);
            al.Add(decIncomeExpenseTotal);
            al.Add(decRunningBalanceOverall);
            return al;
        }

        /// <summary>
        /// Same computation and result layout as GetTrialBalance, with one extra step:
        /// GetTransactions(startDate, endDate) is called once after the special-account figures are
        /// ready and before the per-account loop.
        /// </summary>
        public ArrayList GetTrialBalance2(DateTime startDate, DateTime endDate, bool reverseSigns, bool _showAllAccounts)
        {
            // [0] table, [1] income/expense total, [2] overall running balance, the same order as
            // GetTrialBalance.
            ArrayList al = new ArrayList();//this gets returned
            DataTable dtTrialBalance = new DataTable();
            decimal decIncomeExpenseTotal = 0.0M;
            decimal decRunningBalanceOverall = 0.0M;

            string connString = Pelbeza.UtilityCode.GetConnectionString();

            SqlConnection conn = new SqlConnection(connString);

            try
            {
                conn.Open();
                // Same statement ordering as GetTrialBalance; accounts whose type is not listed
                // sort first because their CASE value is NULL.
                string query =
                            @"SELECT c.LedgerAccountID, c.LedgerAccountName, c.LedgerAccountType
                            FROM ChartOfAccounts c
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

                SqlCommand cmd = new SqlCommand(query, conn);
                SqlDataReader rdr = cmd.ExecuteReader();


                DataTable dtChartOfAccounts = new DataTable();

                dtChartOfAccounts.Load(rdr);

                dtTrialBalance.Columns.Add("LedgerAccountID", typeof(int));
                dtTrialBalance.Columns.Add("LedgerAccountName", typeof(string));
                dtTrialBalance.Columns.Add("Beginning", typeof(decimal));
                dtTrialBalance.Columns.Add("Activity", typeof(decimal));
                dtTrialBalance.Columns.Add("Ending", typeof(decimal));

                decimal decBeginning = 0.0M;
                decimal decActivity = 0.0M;
                decimal decEnding = 0.0M;
                int intLedgerAccountID = 0;
                string strLedgerAccountName = "";
                string strLedgerAccountType = "";
                bool bolShowAccount = false;

                daHouseLoan dHouseLoan = new daHouseLoan();

                decimal totalHouseLoanInterest = 0.00M;
                decimal houseLoanInterestBeginning = 0.00M;
                decimal houseLoanInterestEnding = 0.00M;
                decimal houseLoanBeginning = 0.00M;
                decimal houseLoanEnding = 0.00M;
                decimal decTotalPostDatedBeginning = 0.00M;
                decimal decTotalPostDatedEnding = 0.00M;

                daLedger dLedger = new daLedger();
                // Prior year-end close strictly before startDate, the start of the house loan
                // interest accumulation.
                DateTime safeStartDate = dLedger.GetPriorCloseDate(startDate);

                //house loan is a special account who's balances and income statement value
                //needs to be derived by its original setup balance and
                //its interest amounts up to whatever date
                if (safeStartDate == UtilityCode.GetEndOfLastFiscalYear(startDate))
                {
                    //check startDate (if it's January 1), if so the
                    //Interest expense amount will be zero.
                    if (startDate.Month == 1 && startDate.Day == 1)
                    {
                        // A start date of January 1 in any year means no interest accumulated
                        // before the period.
                        totalHouseLoanInterest = 0.00M;
                    }
                    else
                    {
                        // Example: payoffs 20,000 at the close, 20,450 the day before startDate,
                        // principal 150 between them, giving interest of 300 brought into the
                        // beginning.
                        houseLoanInterestBeginning = dHouseLoan.GetTotalPayoffs(safeStartDate);
                        houseLoanInterestEnding = dHouseLoan.GetTotalPayoffs(startDate.AddDays(-1));
                        totalHouseLoanInterest = houseLoanInterestEnding - houseLoanInterestBeginning -
                            dHouseLoan.GetTotalPrincipalActivity(safeStartDate.AddDays(1), startDate.AddDays(-1));
                    }
                }
                else
                {
                    // Used when the prior close is not the end of the last fiscal year; interest
                    // then spans from that close through endDate.
                    houseLoanInterestBeginning = dHouseLoan.GetTotalPayoffs(safeStartDate);
                    houseLoanInterestEnding = dHouseLoan.GetTotalPayoffs(endDate);
                    totalHouseLoanInterest = houseLoanInterestEnding - houseLoanInterestBeginning -
                        dHouseLoan.GetTotalPrincipalActivity(safeStartDate.AddDays(1), endDate);
                }

                // Day-before-start beginning and endDate ending bracket the period inclusively.
                houseLoanBeginning = dHouseLoan.GetTotalPayoffs(startDate.AddDays(-1));
                houseLoanEnding = dHouseLoan.GetTotalPayoffs(endDate);

                decimal decHouseLoanActivity = houseLoanEnding - houseLoanBeginning -
                    dHouseLoan.GetTotalPrincipalActivity(startDate, endDate);

                //Handle the Post Dated account.  Zero out the account will
                //reflect the operating cost (expense) of a vehicle during
                //the holding period.
                decTotalPostDatedBeginning = dLedger.GetPostDatedCostsBeginning(startDate);
                // Post-dated totals at the period edges, used by the VehicleInventory and
                // PostDatedCosts overrides.
                decTotalPostDatedEnding = dLedger.GetPostDatedCostsEnding(endDate);

                // Runs once for the whole period before any account is priced.
                GetTransactions(startDate, endDate);
                for (int i = 0; i < dtChartOfAccounts.Rows.Count; i++)
                {
                    intLedgerAccountID = NullHandler.ToInt32(dtChartOfAccounts.Rows[i]["LedgerAccountID"]);
                    strLedgerAccountName = dtChartOfAccounts.Rows[i]["LedgerAccountName"].ToString();
                    strLedgerAccountType = dtChartOfAccounts.Rows[i]["LedgerAccountType"].ToString();



                    // The ledger beginning is fetched for every account, then replaced or adjusted
                    // for the four special accounts.
                    decBeginning = GetBeginningAmountByLedgerAccount(intLedgerAccountID, startDate,
                        endDate, reverseSigns);

                    if (intLedgerAccountID == LedgerAccountMapping.HouseLoan)
                    {
                        // House loan beginning comes from the house-loan payoff figures, not from
                        // the ledger.
                        decBeginning = houseLoanBeginning;
                    }

                    if (intLedgerAccountID == LedgerAccountMapping.HouseLoanInterest)
                    {
                        if (reverseSigns)
                        {
                            decBeginning = totalHouseLoanInterest;
                        }
                        else
                        {
                            decBeginning = (totalHouseLoanInterest * -1);
                        }
                    }
                    //if it's vehicle inventory, add the post dated beginning
                    //to the overall inventory to get vehicle inventory beginning.
                    if (intLedgerAccountID == LedgerAccountMapping.VehicleInventory)
                    {
                        // Inventory includes post-dated costs; e.g. 80,000 plus 2,000 gives
                        // 82,000.
                        decBeginning = decBeginning + decTotalPostDatedBeginning;
                    }

                    if (intLedgerAccountID == LedgerAccountMapping.PostDatedCosts)
                    {
                        if (reverseSigns == true)
                        {
                            decBeginning = decTotalPostDatedBeginning;                       
                        }
                        else
                        {
                            decBeginning = decTotalPostDatedBeginning * -1;   
                        }
                    }

                    // The ledger activity here is the base value; the special-account rules below
                    // replace or adjust it.
                    decActivity = GetActivityAmountByLedgerAccount(intLedgerAccountID, startDate,
                        endDate, reverseSigns);

                    //after decActivity is figured out, find the difference
                    //between dtHouseLoanActivity and decActivity
                    //set up so it can be added or subtracted from this account
                    //decActivity to equal the house loan balance.
                    if (intLedgerAccountID == LedgerAccountMapping.HouseLoan)
                    {
                        // Forces ending to equal houseLoanEnding; e.g. beginning 30,000 and ending
                        // 29,200 give activity −800.
                        decActivity = houseLoanEnding - decBeginning;
                    }

                    if (intLedgerAccountID == LedgerAccountMapping.HouseLoanInterest)
                    {
                        if (reverseSigns)
                        {
                            decActivity = decHouseLoanActivity;
                        }
                        else
                        {
                            decActivity = decHouseLoanActivity * -1;
                        }
                    }

                    //adjust the other activity as described above for vehicle inventory
                    if (intLedgerAccountID == LedgerAccountMapping.VehicleInventory)
                    {
                        // Example: activity 10,000, post-dated 2,000 at start and 1,500 at end
                        // gives 9,500; ending 82,000 + 9,500 = 91,500, the ledger's 90,000 plus
                        // 1,500.
                        decActivity = decActivity - decTotalPostDatedBeginning + 
                            decTotalPostDatedEnding;
                    }

                    if (intLedgerAccountID == LedgerAccountMapping.PostDatedCosts)
                    {
                        if (reverseSigns == true)
                        {
                            // Makes ending equal the ending post-dated total (or its negation
                            // without reverseSigns), mirroring the amount added to inventory.
                            decActivity = decTotalPostDatedEnding - decTotalPostDatedBeginning;                            
                        }
                        else
                        { 
                            decActivity = decTotalPostDatedBeginning - decTotalPostDatedEnding;                            
                        }
                    }


                    // Final ending after every override; an account with zero beginning and zero
                    // ending therefore has zero activity too.
                    decEnding = decBeginning + decActivity;

                    if (reverseSigns)
                    {
                        // ReverseSign uses the open connection, which is why the connection is not
                        // closed until after the loop.
                        decRunningBalanceOverall += ReverseSign(conn, decEnding, intLedgerAccountID);
                    }
                    else
                    {
                        decRunningBalanceOverall += decEnding;
                    }

                    // Only Sales, Cost of Sales, Operating Expense and Other Income/Expense feed
                    // the income/expense total.
                    if (strLedgerAccountType == "Sales" || strLedgerAccountType == "Cost of Sales" ||
                        strLedgerAccountType == "Operating Expense" || strLedgerAccountType == "Other Income/Expense")
                    {
                        //an income statement account, add its activity to the income/expense total
                        if (reverseSigns)
                        {
                            //cogs, expenses
                            if (strLedgerAccountType == "Cost of Sales" ||
                                strLedgerAccountType == "Operating Expense")
                            {
                                // With reverseSigns, costs and expenses reduce the total while
                                // Sales and Other Income/Expense raise it.
                                decIncomeExpenseTotal -= decActivity;
                            }
                            else
                            {
                                decIncomeExpenseTotal += decActivity;
                            }
                        }
                        else
                        {
                            // Without reverseSigns every income statement activity is subtracted,
                            // whatever its type.
                            decIncomeExpenseTotal -= decActivity;
                        }
                    }


                    if (i <= dtChartOfAccounts.Rows.Count - 1)
                    {
                        // A row is left out only when all accounts were not requested and both
                        // beginning and ending are zero.
                        if (_showAllAccounts == true)
                        {
                            bolShowAccount = true;
                        }
                        else if (decBeginning == 0.00M && decEnding == 0.00M)
                        {
                            bolShowAccount = false;
                        }
                        else
                        {
                            bolShowAccount = true;
                        }
                        if (bolShowAccount)
                        {
                                // Amounts are rounded to two decimals by the "{0:N}" text before
                                // they land in the decimal columns.
                                dtTrialBalance.Rows.Add(intLedgerAccountID, strLedgerAccountName,
                                    string.Format("{0:N}", decBeginning),
                                    string.Format("{0:N}", decActivity),
                                    string.Format("{0:N}", decEnding));
                        }
                        //reset variable after writing to the datatable
                        decBeginning = 0.0M;
                        // Beginning and activity are cleared per account; ending is always
                        // reassigned at the start of the next pass.
                        decActivity = 0.0M;


                        bolShowAccount = false;
                    }
                
                    
                }
            }
            catch (Exception ex)
            {
                // A failure shows its message and lets the method return the partial table and
                // totals.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            
            // Runs on both the normal path and the caught-error path.
            conn.Close();
            al.Add(dtTrialBalance);
            al.Add(decIncomeExpenseTotal);
            al.Add(decRunningBalanceOverall);
            return al;
        }

        /// <summary>
        /// Returns the latest year end close date before the argument date
        /// </summary>
        /// <param name="someDate"></param>
        /// <returns></returns>
        public DateTime GetPriorCloseDate(DateTime someDate)
        {
            //variables
            DateTime retVal = UtilityCode.MinDate;

            //connection
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());


            try
            {
                conn.Open();
                //query

                string query = @"SELECT TOP 1 Date FROM YearEndBalances WHERE Date <@Date ORDER BY Date DESC";

                // The comparison is strict, so a close dated exactly on someDate is skipped and
                // the previous one is returned; the DESC order with TOP 1 picks the latest earlier
                // close.
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@Date", someDate);
                // If the query throws, retVal keeps UtilityCode.MinDate, which is what callers get
                // back after the message box.
                retVal = NullHandler.ToDateMin(cmd.ExecuteScalar());

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally 
            { 
                // The finally block closes the connection whether the lookup succeeded or failed.
                conn.Close(); 
            }

            return retVal;
        }

        /// <summary>
        /// Returns the vehicles with a DMV payable balance as a datatable
        /// (VehicleID, StockNumber, CustomerName, Balance, PurgeFlag) and the total of those balances
        /// </summary>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public ArrayList GetDMVPayables(DateTime endDate)
        {
            decimal decTotal = 0.00M;

            //datatable
            DataTable dtDMV = new DataTable();
            // Output layout: one row per vehicle with a nonzero DMV payable balance; PurgeFlag is
            // always added as false here.
            dtDMV.Columns.Add("VehicleID", typeof(int));
            dtDMV.Columns.Add("StockNumber", typeof(string));
            dtDMV.Columns.Add("CustomerName", typeof(string));
            dtDMV.Columns.Add("Balance", typeof(decimal));
            dtDMV.Columns.Add("PurgeFlag", typeof(bool));
       
    
                string connStr = Pelbeza.UtilityCode.GetConnectionString();
                SqlConnection conn = new SqlConnection(connStr);


                try
                {
                    conn.Open();
                    // Lists every vehicle; the LEFT OUTER JOINs keep vehicles that have no
                    // matching deal or customer, whose Customer value is then NULL.
                    string query = @"SELECT VE.VehicleID, VE.StockNumber, 
                                CU.BuyerLastName AS Customer
                                FROM Vehicles VE
                                LEFT OUTER JOIN Deals ON VE.VehicleID = Deals.DealID                            
                                LEFT OUTER JOIN Customers CU ON Deals.CustomerID = CU.CustomerID
                                ORDER BY VE.StockNumber";

                    SqlCommand cmd = new SqlCommand(query, conn);

                    // The reader is fully drained into dt before the loop, because each pass
                    // issues another command on this connection through GetControlBalance.
                    SqlDataReader rdr = cmd.ExecuteReader();

                    DataTable dt = new DataTable();
                    dt.Load(rdr);

                    int _intVehicleID;
                    string _strStockNumber;
                    string _strCustomerName;
                    decimal _decBalance;

                    

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        _intVehicleID = NullHandler.ToInt32(dt.Rows[i]["VehicleID"]);
                        _strStockNumber = dt.Rows[i]["StockNumber"].ToString();

                        // One balance query per vehicle for the DMVPayable account as of endDate,
                        // run on the same open connection, so a chart of N vehicles costs N extra
                        // round trips.
                        _decBalance = GetControlBalance(conn,
                            Pelbeza.LedgerAccountMapping.DMVPayable,
                            _intVehicleID, endDate);

                        // Zero-balance vehicles are skipped; negative and positive balances are
                        // both listed and both added to the total.
                        if (_decBalance != 0)
                        {
                            // MyToString is used here because Customer can be NULL for vehicles
                            // without a matching deal or customer.
                            _strCustomerName = NullHandler.MyToString(dt.Rows[i]["Customer"]);
                            decTotal += _decBalance;
                            dtDMV.Rows.Add(_intVehicleID, _strStockNumber,
                                _strCustomerName, _decBalance, false);
                        }
                    }

                }
            
                catch (Exception ex)
                {
                    // On error, the vehicles added so far and their partial total are still
                    // returned.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }

                finally
                {
                    conn.Close();
                }

                // [0] the DMV table, [1] the sum of the listed balances.
                ArrayList alDMV = new ArrayList();
                alDMV.Add(dtDMV);
                alDMV.Add(decTotal);

            return alDMV;
        }

        /// <summary>
        /// Returns total payoffs and a datatable structured:
        /// (VehicleID, StockNumber, Lienholder, Balance, PurgeFlag)
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public ArrayList GetPayoffs(DateTime startDate, DateTime endDate)
        {
            int _intVehicleID = 0;
            string _strStockNumber = "";
            string _strLienholder = "";
            decimal decBalance = 0.00M;
            decimal decTotalPayoffs = 0.00M;
            DataTable dt = new DataTable();
            // Output layout: one row per vehicle with a nonzero payoff balance for the period;
            // PurgeFlag is always added as false.
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Lienholder", typeof(string));
            dt.Columns.Add("Balance", typeof(decimal));
            dt.Columns.Add("PurgeFlag", typeof(bool));

            // Unlike the trial balance, this method computes balances entirely in one SQL
            // statement rather than calling per-account helpers.
            string connStr = Pelbeza.UtilityCode.GetConnectionString();
            SqlConnection conn = new SqlConnection(connStr);


            try
            {
                conn.Open();
                //this query manually calculates the balances of each vehicle
                //in each transaction header and detail tables.
                //it has a subquery and WHERE clause derived control balance
                //of the entire database from all transactions (filtering for vehicle control ids)
                
                string query = @"SELECT v.VehicleID, v.StockNumber, b.BankName AS Lienholder,
                (SELECT SUM(t.sumTotal) FROM
                (SELECT SUM(Amount) *-1 AS sumTotal FROM BillDetails bd
                INNER JOIN BillHeader bh ON bd.BillID = bh.BillID
                WHERE bd.LedgerAccountID = @LedgerAccountID
                AND bd.ControlID = v.VehicleID
                AND bh.BillDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM CheckDetails cd
                INNER JOIN CheckHeader ch ON cd.CheckID = ch.CheckID
                WHERE cd.LedgerAccountID = @LedgerAccountID
                AND cd.ControlID = v.VehicleID
                AND ch.CheckDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM BankDebitDetails bdd
                INNER JOIN BankDebitHeader bdh ON bdd.BankDebitID = bdh.BankDebitID
                WHERE bdd.LedgerAccountID = @LedgerAccountID 
                AND bdd.ControlID = v.VehicleID
                AND bdh.BankDebitDate BETWEEN @StartDate AND @EndDate
        
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM DepositDetails dd
                INNER JOIN DepositHeader dh ON dd.DepositID = dh.DepositID
                WHERE dd.LedgerAccountID = @LedgerAccountID
                AND dd.ControlID = v.VehicleID
                AND dh.DepositDate BETWEEN @StartDate AND @EndDate
        
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM JournalEntryDetails jd
                INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                WHERE jd.LedgerAccountID = @LedgerAccountID
                AND jd.ControlID = v.VehicleID
                AND jh.EntryDate BETWEEN @StartDate AND @EndDate
                
                UNION ALL                            
                SELECT SUM(vsd.Amount) *-1 AS sumTotal 
                FROM VehicleSaleDetails vsd
                INNER JOIN VehicleSaleHeader vsh ON vsd.VehicleID = vsh.VehicleID
                WHERE v.DeliveredStatus <>3
                AND vsd.LedgerAccountID =@LedgerAccountID
                AND vsd.ControlID = v.VehicleID
                AND vsh.DeliveryDate BETWEEN @StartDate AND @EndDate) t) AS Balance

	            FROM Vehicles v
	            LEFT JOIN Deals d ON v.VehicleID = d.Trade1VehicleID
	            LEFT JOIN Banks b ON d.Trade1LienholderID = b.BankID
		        
                WHERE (SELECT SUM(t.sumTotal) FROM
                (SELECT SUM(Amount) *-1 AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                AND BillDetails.ControlID = v.VehicleID
                AND BillHeader.BillDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND CheckDetails.ControlID = v.VehicleID
                AND CheckHeader.CheckDate BETWEEN @StartDate AND @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND BankDebitDetails.ControlID = v.VehicleID
                AND BankDebitHeader.BankDebitDate BETWEEN @StartDate AND @EndDate
        
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND DepositDetails.ControlID = v.VehicleID
                AND DepositHeader.DepositDate BETWEEN @StartDate AND @EndDate
        
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM JournalEntryDetails jd
                INNER JOIN JournalEntryHeader jh ON jd.EntryID = jh.EntryID
                WHERE jd.LedgerAccountID = @LedgerAccountID
                AND jd.ControlID = v.VehicleID
                AND jh.EntryDate BETWEEN @StartDate AND @EndDate
                
                UNION ALL                            
                SELECT SUM(vsd.Amount) *-1 AS sumTotal 
                FROM VehicleSaleDetails vsd
                INNER JOIN VehicleSaleHeader vsh ON vsd.VehicleID = vsh.VehicleID
                WHERE v.DeliveredStatus <>3
                AND vsd.LedgerAccountID =@LedgerAccountID
                AND vsd.ControlID = v.VehicleID
                AND vsh.DeliveryDate BETWEEN @StartDate AND @EndDate) t) <>0";

                // The query sums Payoff-account amounts for each vehicle over six sources (bills,
                // checks, bank debits, deposits, journal entries, vehicle sales), with each row's
                // date between startDate and endDate inclusive. Every source except deposits is
                // negated. Vehicle sale rows count only when the vehicle's DeliveredStatus is not
                // 3. The same sum is repeated in WHERE to keep only vehicles whose total is
                // neither zero nor NULL (a vehicle with no rows sums to NULL and is dropped).
                // Lienholder comes from a deal that lists the vehicle as Trade1VehicleID, so a
                // vehicle on several such deals yields one row per deal.
                SqlCommand cmd = new SqlCommand(query, conn);
                // The single @LedgerAccountID parameter is shared by every subquery in both the
                // select list and the WHERE, so all six sources are filtered to the Payoff
                // account.
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.Payoff);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);


                SqlDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    // ToDecimal is applied to the Balance column, and the nonzero check repeats
                    // the SQL filter on the client side.
                    decBalance = NullHandler.ToDecimal(rdr["Balance"]);
                    if (decBalance != 0)
                    {
                        _intVehicleID = NullHandler.ToInt32(rdr["VehicleID"]);
                        _strStockNumber = NullHandler.MyToString(rdr["StockNumber"]);
                        // The query aliases the column as Lienholder; SqlDataReader's name lookup
                        // falls back to a case-insensitive match, so "LienHolder" finds it.
                        _strLienholder = NullHandler.MyToString(rdr["LienHolder"]);
 
                        dt.Rows.Add(_intVehicleID, _strStockNumber,
                            _strLienholder, decBalance, false);

                        // The total adds each listed balance with its sign; a vehicle repeated for
                        // several trade deals is counted once per row.
                        decTotalPayoffs += decBalance;
                    }

                }


            }
            
        
            catch (Exception ex)
            {
                // On error, the rows read so far and their partial total are returned.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

            finally
            {
                // Closing the connection in finally also ends the reader, which is never closed
                // separately.
                conn.Close();
            }

            // [0] the payoff table, [1] the sum of listed balances, the same table-then-total
            // layout as GetDMVPayables.
            ArrayList al = new ArrayList();
            al.Add(dt);
            al.Add(decTotalPayoffs);

            return al;
        }
    }
}

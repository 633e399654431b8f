/*
 * Reads vehicle cost figures and chart-of-accounts and financial-statement-category attributes
 * from SQL Server for the ledger. Most methods open their own connection from
 * UtilityCode.GetConnectionString, run one parameterized query, show any exception in a
 * MessageBox, close the connection in finally and return the default they started with. The three
 * overloads that take a SqlConnection use the caller's connection as given, neither opening nor
 * closing it, and let exceptions reach the caller. Cost queries combine per-source subqueries with
 * UNION ALL, and in every one of them deposit amounts are multiplied by -1.
 */
using System;
using Pelbeza;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// Returns the vehicle-inventory total posted to the vehicle on or after endDate, counting
        /// only vehicles that have a VehicleSaleHeader row and DeliveredStatus = 1. Nine sources
        /// are summed: bills, floorplans, checks, bank debits, deposits (negated), journal entries,
        /// internal ROs without a WeOwe flag, we-owes and slush fund. For example, a 500 bill, a
        /// 200 check and a 100 deposit dated after endDate give 500 + 200 - 100 = 600.
        /// </summary>
        public decimal GetCostsOnOrAfterEndDateForVehiclesSoldBeforeEndDate(int vehicleID, DateTime endDate)
        {
            // Stays 0 if the query throws, so callers cannot tell a failure from a vehicle with no
            // later costs.
            decimal endCost = 0;

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                // Each branch's SUM is NULL when it has no rows, and the outer SUM skips those
                // NULLs. If every branch is empty the scalar itself is NULL, and
                // NullHandler.ToDecimal converts it. The comparisons use >=, so entries dated
                // exactly on endDate count here as well as in the <= queries below.
                string strSQL = @"SELECT SUM(sumTotal) FROM
                                  (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = BillDetails.ControlID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                AND VEH.DeliveredStatus = 1
                AND BillDetails.ControlID = @ControlID
                AND BillHeader.BillDate >= @EndDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM FloorplanDetails
                INNER JOIN FloorplanHeader ON FloorplanDetails.BillID = FloorplanHeader.BillID
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = FloorplanDetails.ControlID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                WHERE FloorplanDetails.LedgerAccountID = @LedgerAccountID
                AND VEH.DeliveredStatus = 1
                AND FloorplanDetails.ControlID = @ControlID
                AND FloorplanHeader.BillDate >= @EndDate

                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = CheckDetails.ControlID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND VEH.DeliveredStatus = 1
                AND CheckDetails.ControlID = @ControlID
                AND CheckHeader.CheckDate >= @EndDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = BankDebitDetails.ControlID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND VEH.DeliveredStatus = 1
                AND BankDebitDetails.ControlID = @ControlID
                AND BankDebitHeader.BankDebitDate >= @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = DepositDetails.ControlID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND VEH.DeliveredStatus = 1
                AND DepositDetails.ControlID = @ControlID
                AND DepositHeader.DepositDate >= @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = JournalEntryDetails.ControlID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID                
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                AND VEH.DeliveredStatus = 1
                AND JournalEntryDetails.ControlID = @ControlID
                AND JournalEntryHeader.EntryDate >= @EndDate

                UNION ALL
                SELECT SUM(LaborAmount + PartsAmount) AS sumTotal FROM InternalROs
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = InternalROs.VehicleID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID                
                WHERE InternalROs.VehicleID = @ControlID
                AND VEH.DeliveredStatus = 1
                AND ISNULL(InternalROs.WeOwe, 0) =0
                AND InternalROs.RoDate >= @EndDate
            
                UNION ALL
                SELECT SUM(WeOweAmount) AS sumTotal FROM WeOwes
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = WeOwes.VehicleID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                WHERE WeOwes.VehicleID = @ControlID
                AND VEH.DeliveredStatus = 1
                AND WeOwes.WeOweDate >= @EndDate                    

                UNION ALL
                SELECT SUM(SlushAmount) AS sumTotal FROM SlushFund
                INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = SlushFund.VehicleID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                WHERE SlushFund.VehicleID = @ControlID
                AND VEH.DeliveredStatus = 1
                AND SlushFund.SlushDate >= @EndDate) AS tmp";

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                // Only InternalROs, WeOwes and SlushFund ignore @LedgerAccountID; they match on
                // VehicleID alone and take the vehicle ID from @ControlID.
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                cmd.Parameters.AddWithValue("@ControlID", vehicleID);
                cmd.Parameters.AddWithValue("@EndDate", endDate);

                // ExecuteScalar reads the first column of the single row that the outer SUM
                // produces.
                endCost = NullHandler.ToDecimal(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // The error is shown to the user and not rethrown, so the method still returns
                // endCost.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs whether or not the query succeeded, so the connection is released even
                // after an error.
                conn.Close();
            }

            return endCost;
        }

        /// <summary>
        /// Works out the vehicle's in-cost as of endDate. It first asks GetInCostOverride; only
        /// when that returns 0 does it query the ledger sources. Afterwards, if
        /// daProgramInfo.IncludePack() is true, it adds the vehicle's Pack value, and it does so
        /// whether the cost came from the override or from the query.
        /// </summary>
        public decimal GetInCost(int vehicleID, DateTime endDate)
        {
            // Called before the connection below is opened, so it runs independently of this
            // method's connection and error handling.
            decimal inCost = GetInCostOverride(vehicleID, endDate);

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                // A zero override counts as having no override. An override that really is 0
                // therefore also leads to the computed cost.
                if (inCost == 0) //No override... so sum would be zero, 
                {
                    //go get the costs.
                    string strSQL = @"SELECT MAX(ThisCost) FROM
                            (SELECT Amount AS ThisCost
                            FROM BillDetails
                            INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                            WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                            AND BillDetails.ControlID = @ControlID
                            AND BillHeader.BillDate <= @EndDate

                            UNION ALL
                            SELECT Amount AS ThisCost
                            FROM CheckDetails
                            INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                            WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                            AND CheckDetails.ControlID = @ControlID
                            AND CheckHeader.CheckDate <= @EndDate
                            
                            UNION ALL
                            SELECT Amount AS ThisCost
                            FROM BankDebitDetails
                            INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                            WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                            AND BankDebitDetails.ControlID = @ControlID
                            AND BankDebitHeader.BankDebitDate <= @EndDate
                        
                            UNION ALL
                            SELECT Amount *-1 AS ThisCost
                            FROM DepositDetails
                            INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                            WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                            AND DepositDetails.ControlID = @ControlID
                            AND DepositHeader.DepositDate <= @EndDate
                        
                            UNION ALL
                            SELECT Amount AS ThisCost
                            FROM JournalEntryDetails
                            INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                            WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                            AND JournalEntryDetails.ControlID = @ControlID
                            AND JournalEntryHeader.EntryDate <= @EndDate

                            UNION ALL                            
                            SELECT Amount AS ThisCost
                            FROM VehicleSaleDetails
                            INNER JOIN VehicleSaleHeader ON VehicleSaleDetails.VehicleID = VehicleSaleHeader.VehicleID
                            INNER JOIN Vehicles ON VehicleSaleHeader.VehicleID = Vehicles.VehicleID
                            WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID
                            AND VehicleSaleDetails.ControlID = @ControlID
                            AND Vehicles.DeliveredStatus = 1
                            AND VehicleSaleHeader.DeliveryDate <= @EndDate

                            UNION ALL
                            SELECT (LaborAmount + PartsAmount) AS ThisCost
                            FROM InternalROs
                            WHERE InternalROs.VehicleID = @ControlID
                            AND ISNULL(InternalROs.WeOwe, 0) =0
                            AND InternalROs.RoDate <= @EndDate
                        
                            UNION ALL
                            SELECT WeOweAmount AS ThisCost
                            FROM WeOwes
                            WHERE WeOwes.VehicleID = @ControlID
                            AND WeOwes.WeOweDate <= @EndDate                    
                            
                            UNION ALL
                            SELECT SlushAmount AS ThisCost
                            FROM SlushFund
                            WHERE SlushFund.VehicleID = @ControlID
                            AND SlushFund.SlushDate <= @EndDate) AS tmp";

                    // The query takes MAX over the individual amounts rather than summing them, so
                    // the result is the single largest qualifying entry. For example, a 12000
                    // bill, a 300 journal entry and a 500 deposit give the rows 12000, 300 and
                    // -500, and the result is 12000. VehicleSaleDetails rows count only for
                    // delivered vehicles whose DeliveryDate is on or before endDate.
                    SqlCommand cmd = new SqlCommand(strSQL, conn);
                    // Uses the same vehicle-inventory account as
                    // GetCostsOnOrAfterEndDateForVehiclesSoldBeforeEndDate; the InternalROs,
                    // WeOwes and SlushFund branches match on vehicle ID only.
                    cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                    cmd.Parameters.AddWithValue("@ControlID", vehicleID);
                    cmd.Parameters.AddWithValue("@EndDate", endDate);

                    // When nothing qualifies, MAX returns NULL, which is converted through
                    // NullHandler.ToDecimal.
                    inCost = NullHandler.ToDecimal(cmd.ExecuteScalar());
                    cmd.Dispose();
                }

                // Whether the pack is included is a program setting read on every call, not a
                // parameter.
                daProgramInfo daPg = new daProgramInfo();
                // This step reuses the connection opened above, so it runs inside the same try
                // block.
                if (daPg.IncludePack())
                {
                    //include pack in cost
                    string strSQL = "SELECT Pack FROM Vehicles WHERE VehicleID = @VehicleID";
                    SqlCommand cmd = new SqlCommand(strSQL, conn);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    // The pack is added on top of whatever inCost holds, whether it came from the
                    // override or from the query.
                    inCost += NullHandler.ToDecimal(cmd.ExecuteScalar());
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                // If the pack lookup fails, inCost already holds the override or the queried cost,
                // and that value is returned without the pack.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // The result combines at most three steps, in order: override, else largest ledger
            // entry, then plus pack if enabled.
            return inCost;
        }

        /// <summary>
        /// Sums every amount posted to the given ledger account for this vehicle up to and
        /// including endDate. It draws on bills, checks, bank debits, deposits (negated) and
        /// journal entries. Unlike the vehicle cost queries above, it has no delivered-status
        /// filter and no RO, we-owe or slush-fund sources.
        /// </summary>
        public decimal GetInsuranceCost(int ledgerAccountID, int vehicleID, DateTime endDate)
        {
            decimal inCost = 0;

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                // Same NULL handling as above: empty branches are skipped by the outer SUM, and an
                // all-empty result reaches NullHandler.ToDecimal as NULL.
                string strSQL = @"SELECT SUM(sumTotal) FROM
                (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                INNER JOIN BillHeader ON BillDetails.BillID = BillHeader.BillID
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID
                AND BillDetails.ControlID = @ControlID
                AND BillHeader.BillDate <= @EndDate

                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                AND CheckDetails.ControlID = @ControlID
                AND CheckHeader.CheckDate <= @EndDate
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                AND BankDebitDetails.ControlID = @ControlID
                AND BankDebitHeader.BankDebitDate <= @EndDate
            
                UNION ALL
                SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                AND DepositDetails.ControlID = @ControlID
                AND DepositHeader.DepositDate <= @EndDate
            
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                AND JournalEntryDetails.ControlID = @ControlID
                AND JournalEntryHeader.EntryDate <= @EndDate) AS tmp";

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                // The ledger account comes from the caller here, not from LedgerAccountMapping.
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                cmd.Parameters.AddWithValue("@ControlID", vehicleID);
                cmd.Parameters.AddWithValue("@EndDate", endDate);

                // Left at 0 on error because the catch does not assign it.
                inCost = NullHandler.ToDecimal(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return inCost;
        }

        /// <summary>
        /// Runs on the caller's connection, which must already be open; the method neither opens
        /// nor closes it and does not catch errors. The ID arrives as a string and is passed as a
        /// string parameter.
        /// </summary>
        public string GetLedgerAccountType(SqlConnection conn, string thisLedgerAccountID)
        {
            string strSQL = "SELECT LedgerAccountType FROM ChartOfAccounts WHERE LedgerAccountID = @LedgerAccountID";
            SqlCommand cmd = new SqlCommand(strSQL, conn);

            cmd.Parameters.AddWithValue("@LedgerAccountID", thisLedgerAccountID);

            // A missing account yields a null scalar, which NullHandler.MyToString converts.
            return NullHandler.MyToString(cmd.ExecuteScalar());
        }

        /// <summary>
        /// Lists every distinct account type in the chart of accounts, returned in a single column
        /// named LedgerAccountType.
        /// </summary>
        public DataTable GetLedgerAccountTypes()
        {
            DataTable mydt = new DataTable();
            // DISTINCT without ORDER BY, so the row order depends on the server.
            string strSQL = "SELECT DISTINCT LedgerAccountType FROM ChartOfAccounts";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                SqlDataReader dr = cmd.ExecuteReader();
                mydt.Load(dr);
                dr.Close();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return mydt;
        }

        /// <summary>
        /// Lists the account types that belong to one statement, returned in a column named
        /// AccountType rather than LedgerAccountType as in the overload above.
        /// </summary>
        public DataTable GetLedgerAccountTypes(string statementType)
        {
            DataTable mydt = new DataTable();
            string strSQL = "";

            // Only the exact text "Balance Sheet" selects the balance-sheet types; any other
            // value, including null, falls through to the income-statement types.
            if (statementType == "Balance Sheet")
            {
                strSQL = @"SELECT DISTINCT LedgerAccountType AS AccountType FROM ChartOfAccounts
                            WHERE LedgerAccountType IN ('Asset', 'Liability',  'Equity (Gets Closed)', 'Equity (Permanent)')";
            }
            else
            {
                // Only types that actually occur in ChartOfAccounts come back, so the table can
                // hold fewer than the four names listed.
                strSQL = @"SELECT DISTINCT LedgerAccountType AS AccountType FROM ChartOfAccounts
                            WHERE LedgerAccountType IN ('Sales', 'Cost of Sales',  'Operating Expense', 'Other Income/Expense')";
            }

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                SqlDataReader dr = cmd.ExecuteReader();
                mydt.Load(dr);
                dr.Close();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return mydt;
        }

        /// <summary>
        /// Reports whether an account is nominal, meaning it is closed into retained earnings.
        /// Asset, Liability and Equity (Permanent) are treated as permanent; every other type,
        /// including Equity (Gets Closed), is nominal.
        /// </summary>
        public bool IsNominalAccount(int ledgerAccountID)
        {
            // Starts as true, so an unknown account, an unlisted type or a query error all report
            // the account as nominal.
            bool isNominal = true;
            string strSQL = "SELECT LedgerAccountType FROM ChartOfAccounts WHERE LedgerAccountID = @LedgerAccountID";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                string thisType = NullHandler.MyToString(cmd.ExecuteScalar());

                // The comparison is exact and case-sensitive in C#, so the type text must match
                // these literals.
                if (thisType == "Asset" || thisType == "Liability" || thisType == "Equity (Permanent)")
                {
                    //these are permanent... do not close into retained earnings
                    isNominal = false;
                }

                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return isNominal;
        }

        /// <summary>
        /// Reads the IsProtected flag for an account and returns true only when the stored value
        /// equals 1.
        /// </summary>
        public bool GetProtectedStatus(int ledgerAccountID)
        {
            bool isProtected = false;
            // CAST to INT lets a bit column be compared as the integer 1 after
            // NullHandler.ToInt32.
            string strSQL = "SELECT CAST(IsProtected AS INT) FROM ChartOfAccounts WHERE LedgerAccountID = @LedgerAccountID";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                // A NULL flag, a missing row or an error all leave isProtected false.
                if (NullHandler.ToInt32(cmd.ExecuteScalar()) == 1)
                {
                    isProtected = true;
                }

                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return isProtected;
        }

        /// <summary>
        /// Maps an account type to whether its sign is reversed for display. Liability, both equity
        /// types and Sales reverse; Asset, Cost of Sales, Operating Expense and Other
        /// Income/Expense do not.
        /// </summary>
        public bool GetReverseSignStatus(string accountType)
        {
            // Any type not listed in the switch, including null, keeps this default and is
            // reversed.
            bool reverse = true;

            switch (accountType)
            {
                // The cases match exact strings, so a type spelled differently from these is
                // treated as reversed.
                case ("Asset"):
                    reverse = false;
                    break;

                case ("Liability"):
                    reverse = true;
                    break;

                case ("Equity (Permanent)"):
                    reverse = true;
                    break;

                case ("Equity (Gets Closed)"):
                    reverse = true;
                    break;

                case ("Sales"):
                    reverse = true;
                    break;

                case ("Cost of Sales"):
                    reverse = false;
                    break;

                case ("Operating Expense"):
                    reverse = false;
                    break;

                case ("Other Income/Expense"):
                    reverse = false;
                    break;
            }

            return reverse;
        }

        /// <summary>
        /// Reads the stored ReverseSign flag for a financial-statement category rather than
        /// deriving it from the account type as GetReverseSignStatus does.
        /// </summary>
        public bool GetSignByCategoryID(int categoryID)
        {
            // Returned unchanged only if the query throws; on success the value from
            // NullHandler.ToBool replaces it, whatever that conversion gives for NULL.
            bool reverse = true;

            string strSQL = "SELECT ReverseSign FROM FSCategories WHERE CategoryID = @CategoryID";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@CategoryID", categoryID);
                reverse = NullHandler.ToBool(cmd.ExecuteScalar());
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return reverse;
        }

        /// <summary>
        /// Applies the same permanent-type rule as IsNominalAccount, but to an account found by its
        /// FSCategory.
        /// </summary>
        public bool IsNominalCategory(int categoryID)
        {
            bool isNominal = true;
            // Several accounts can share a category, and ExecuteScalar returns the type from the
            // first row the server sends, so the answer rests on that one account.
            string strSQL = "SELECT LedgerAccountType FROM ChartOfAccounts WHERE FSCategory = @Category";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@Category", categoryID);
                // A category with no accounts yields a null scalar, and with the true default it
                // is reported as nominal unless the converted text matches a permanent type.
                string thisType = NullHandler.MyToString(cmd.ExecuteScalar());

                if (thisType == "Asset" || thisType == "Liability" || thisType == "Equity (Permanent)")
                {
                    //these are permanent... do not close into retained earnings
                    isNominal = false;
                }

                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return isNominal;
        }

        /// <summary>
        /// Finds the account ID for a sum type on the caller's open connection; it does not open,
        /// close or catch. If several accounts share the sum type, ExecuteScalar gives the first
        /// row returned.
        /// </summary>
        public int GetLedgerAccountID(SqlConnection conn, string LedgerAccountSumType)
        {
            string strSQL = "SELECT LedgerAccountID FROM ChartOfAccounts WHERE LedgerAccountSumType = @SumType";
            SqlCommand cmd = new SqlCommand(strSQL, conn);
            cmd.Parameters.AddWithValue("@SumType", LedgerAccountSumType);
            // No match yields a null scalar, converted through NullHandler.ToInt32.
            return NullHandler.ToInt32(cmd.ExecuteScalar());
        }

        /// <summary>
        /// Looks up an account ID by its exact name on its own connection; the result stays 0 on
        /// error.
        /// </summary>
        public int GetLedgerAccountID(string ledgerAccountName)
        {
            int ledgerAccountID = 0;

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                string strSQL = "SELECT LedgerAccountID FROM ChartOfAccounts WHERE LedgerAccountName = @Name";
                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@Name", ledgerAccountName);
                // If names repeat, the first returned row wins.
                ledgerAccountID = NullHandler.ToInt32(cmd.ExecuteScalar());
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return ledgerAccountID;
        }

        /// <summary>
        /// Returns an account's name. An ID with no row makes ExecuteScalar return null, the
        /// ToString call then throws, and the caller receives "" after the message box.
        /// </summary>
        public string GetLedgerAccountName(int ledgerAccountID)
        {
            string ledgerAccountName = "";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                string strSQL = "SELECT LedgerAccountName FROM ChartOfAccounts WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                // Calls ToString directly instead of using NullHandler, unlike the lookups above.
                ledgerAccountName = cmd.ExecuteScalar().ToString();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return ledgerAccountName;
        }

        /// <summary>
        /// Returns a category's display name; an unknown ID ends in the catch block and yields ""
        /// after a message box.
        /// </summary>
        public string GetFinancialStatementCategoryName(int categoryID)
        {
            string categoryName = "";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                string strSQL = "SELECT CategoryName FROM FSCategories WHERE CategoryID = @CategoryID";
                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@CategoryID", categoryID);
                // Same direct ToString on the scalar as GetLedgerAccountName.
                categoryName = cmd.ExecuteScalar().ToString();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return categoryName;
        }

        /// <summary>
        /// Returns the StatementType text stored for a category; an unknown ID ends in the catch
        /// block and yields "".
        /// </summary>
        public string GetFinancialStatementType(int categoryID)
        {
            string statementType = "";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                string strSQL = "SELECT StatementType FROM FSCategories WHERE CategoryID = @CategoryID";
                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@CategoryID", categoryID);
                // The text returned here is what the GetParentCategories overloads take as their
                // statementType filter.
                statementType = cmd.ExecuteScalar().ToString();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return statementType;
        }

        /// <summary>
        /// Returns the ParentCategory of a category. A NULL parent, a missing row and an error all
        /// give 0, so callers cannot tell them apart.
        /// </summary>
        public int GetParentCategoryID(int categoryID)
        {
            int parentCategoryID = 0;

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                string strSQL = @"SELECT ParentCategory 
                        FROM FSCategories 
                        WHERE CategoryID = @CategoryID";

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@CategoryID", categoryID);
                // A NULL ParentCategory comes back as a database null and is converted through
                // NullHandler.ToInt32.
                parentCategoryID = NullHandler.ToInt32(cmd.ExecuteScalar());
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return parentCategoryID;
        }

        /// <summary>
        /// Lists the categories of one statement type that can serve as a parent, excluding the
        /// category itself, with ID and name sorted by name.
        /// </summary>
        public DataTable GetParentCategories(int categoryID, string statementType)
        {
            DataTable mydt = new DataTable();

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                // ISNULL with the 'abc' placeholder drops categories whose LedgerAccountType is
                // NULL, so only categories with a type set are offered.
                string strSQL = @"SELECT CategoryID, CategoryName 
                        FROM FSCategories 
                        WHERE StatementType = @StatementType
                        AND ISNULL(LedgerAccountType, 'abc') !='abc'
                        AND CategoryID <> @CategoryID
                        ORDER BY CategoryName";

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@StatementType", statementType);
                // Excluding the current category keeps it from being offered as its own parent.
                cmd.Parameters.AddWithValue("@CategoryID", categoryID);

                SqlDataReader dr = cmd.ExecuteReader();
                mydt.Load(dr);
                dr.Close();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return mydt;
        }

        /// <summary>
        /// Same list as the overload above but without excluding any category, suited to a category
        /// that does not exist yet.
        /// </summary>
        public DataTable GetParentCategories(string statementType)
        {
            DataTable mydt = new DataTable();

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                string strSQL = @"SELECT CategoryID, CategoryName 
                        FROM FSCategories 
                        WHERE StatementType = @StatementType
                        AND ISNULL(LedgerAccountType, 'abc') !='abc'
                        ORDER BY CategoryName";

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@StatementType", statementType);

                SqlDataReader dr = cmd.ExecuteReader();
                mydt.Load(dr);
                dr.Close();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return mydt;
        }

        /// <summary>
        /// Reads an account's sum type on the caller's open connection; it does not open, close or
        /// catch, and a missing account's null scalar is converted by NullHandler.MyToString.
        /// </summary>
        public string GetLedgerAccountSumType(SqlConnection conn, int ledgerAccountID)
        {
            string strSQL = "SELECT LedgerAccountSumType FROM ChartOfAccounts WHERE LedgerAccountID = @LedgerAccountID";
            SqlCommand cmd = new SqlCommand(strSQL, conn);

            cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);

            // Paired with GetLedgerAccountID(conn, sumType), which maps a sum type back to an
            // account ID.
            return NullHandler.MyToString(cmd.ExecuteScalar());
        }

        /// <summary>
        /// Lists the distinct non-blank sum types used by accounts of one type, in a single string
        /// column.
        /// </summary>
        public DataTable GetLedgerAccountSumTypeList(string thisLedgerAccountType)
        {
            DataTable mydt = new DataTable();
            // Defining the column before Load means the loaded rows go into this column by name.
            // The table therefore has a LedgerAccountSumType column even when the query returns no
            // rows or fails.
            mydt.Columns.Add("LedgerAccountSumType", typeof(string));

            // The <> ' ' test is unknown for NULL, so NULL rows are dropped. SQL Server pads
            // trailing spaces when it compares strings, so empty values are dropped along with
            // single spaces.
            string strSQL = @"SELECT DISTINCT COALESCE(LedgerAccountSumType, ' ') AS LedgerAccountSumType FROM ChartOfAccounts 
                        WHERE LedgerAccountType = @LedgerAccountType
                        AND LedgerAccountSumType <>' '";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                cmd.Parameters.AddWithValue("@LedgerAccountType", thisLedgerAccountType);
                SqlDataReader dr = cmd.ExecuteReader();
                mydt.Load(dr);
                dr.Close();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return mydt;
        }
    }
}

/*
 * Reads and maintains chart-of-accounts data for a ledger: looking up special accounts, pulling a
 * vehicle's sale amount, guarded deletes of accounts and financial-statement categories, renames,
 * an inventory cost recap, and a per-table activity total across all accounts. Except for the
 * inventory recap, each method opens its own SqlConnection, runs parameterized SQL, and closes the
 * connection in a finally block. Those methods show any exception in a MessageBox and return
 * whatever default they had set. The callers are not told that anything failed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using Pelbeza;
namespace DataAccess
{
    public partial class daLedger
    {
        /// <summary>
        /// ExecuteScalar returns the first column of the first row. If several accounts carry the
        /// Floorplan sum type, an arbitrary one is returned because the query has no ORDER BY. If
        /// there is no match, the result is whatever NullHandler makes of a null. On an exception
        /// the method returns 0.
        /// </summary>
        public int GetFloorplanAccount()
        {
            int intRetValue = 0;
            string strQuery = @"SELECT LedgerAccountID FROM ChartOfAccounts
                            WHERE LedgerAccountSumType = @LedgerAccountSumType";
            string strConnect = UtilityCode.GetConnectionString();
            SqlConnection cnn = new SqlConnection(strConnect);
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(strQuery, cnn);
                cmd.Parameters.AddWithValue("@LedgerAccountSumType", "Floorplan");
                intRetValue = NullHandler.ToInt32(cmd.ExecuteScalar());
                cmd.Dispose();
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
            finally
            {
                cnn.Close();
            }
            return intRetValue;
        }
        public DataTable GetCheckingAccounts()
        {
            // The columns are declared before loading, so an empty result or a failed query still
            // hands back a table with this two-column schema. Load fills the rows by matching
            // column names.
            DataTable dtaRetValue = new DataTable();
            dtaRetValue.Columns.Add("LedgerAccountID", typeof(int));
            dtaRetValue.Columns.Add("LedgerAccountName", typeof(string));
            string strQuery = @"SELECT LedgerAccountID, LedgerAccountName FROM ChartOfAccounts
                            WHERE LedgerAccountSumType = @LedgerAccountSumType";
            string strConnect = UtilityCode.GetConnectionString();
            SqlConnection cnn = new SqlConnection(strConnect);
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(strQuery, cnn);
                cmd.Parameters.AddWithValue("@LedgerAccountSumType", "Bank");
                SqlDataReader rdr = cmd.ExecuteReader();
                dtaRetValue.Load(rdr);
                rdr.Close();
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
            finally
            {
                cnn.Close();
            }
            return dtaRetValue;
        }
        /// <summary>
        /// Looks up the VehicleSaleDetails amount that was posted to the account mapped as the
        /// sales price for this vehicle.
        /// </summary>
        public decimal GetSalesPrice(int vehicleID)
        {
            decimal decRetValue = new decimal(0);
            string strQuery = @"SELECT Amount FROM VehicleSaleDetails WHERE VehicleID = @VehicleID AND LedgerAccountID = @LedgerAccountID";
            string strConnect = UtilityCode.GetConnectionString();
            SqlConnection cnn = new SqlConnection(strConnect);
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(strQuery, cnn);
                cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                cmd.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.SalesPrice);
                // The stored amount has its sign flipped. For example, a stored -15000 is returned
                // as 15000. The result stays 0 only if the query throws.
                decRetValue = NullHandler.ToDecimal(cmd.ExecuteScalar()) * new decimal(-1);
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
            finally
            {
                cnn.Close();
            }
            return decRetValue;
        }

        /// <summary>
        /// Removes the ledger account only when nothing is posted against it. Returns true only
        /// when the delete statement runs; errors are shown and return
        /// false.
        /// </summary>
        public bool Delete(int ledgerAccountID)
        {
            bool blnRetValue = false;
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                //First determine if any transactions for this 
                //ledger account are present
                string strQuery = @"SELECT COUNT(sumTotal) FROM
                (SELECT SUM(Amount) AS sumTotal FROM BillDetails
                WHERE BillDetails.LedgerAccountID = @LedgerAccountID

                UNION ALL 
                SELECT 1 AS sumTotal FROM CheckHeader
                WHERE CheckHeader.BankID = @LedgerAccountID

                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                
                UNION ALL 
                SELECT 1 AS sumTotal FROM BankDebitHeader
                WHERE BankDebitHeader.BankID = @LedgerAccountID
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID 
                
                UNION ALL 
                SELECT 1 AS sumTotal FROM DepositHeader
                WHERE DepositHeader.BankID = @LedgerAccountID
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM DepositDetails
                WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                
                UNION ALL
                SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                
                UNION ALL                            
                SELECT SUM(Amount) AS sumTotal FROM VehicleSaleDetails
                WHERE VehicleSaleDetails.LedgerAccountID =@LedgerAccountID) AS temp";

                SqlCommand cmd = new SqlCommand(strQuery, cnn);
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                // Header tables contribute 1 per row that uses the account as its bank, so any
                // check, debit or deposit drawn on it makes the count nonzero. Detail tables
                // contribute their summed amounts, which are NULL when no row matches and are then
                // ignored by the outer COUNT.
                decimal decValue = NullHandler.ToDecimal(cmd.ExecuteScalar());
                // Deletion depends on the absence of rows, not on the combined total. Detail
                // amounts that net to zero, such as 500 and -500 on the same account, still
                // count and keep the account.
                if (decValue == 0)
                {
                    // Only the ChartOfAccounts row is removed. The count query above has already
                    // established that no posting or bank-header row refers to this account. If
                    // the delete itself throws, the catch leaves the result false.
                    strQuery = @"DELETE FROM ChartOfAccounts WHERE LedgerAccountID = @LedgerAccountID";
                    cmd = new SqlCommand(strQuery, cnn);
                    cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    blnRetValue = true;
                }
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
            finally
            {
                cnn.Close();
            }
            return blnRetValue;
        }
        /// <summary>
        /// Refuses to delete a category while any ledger account still references it through
        /// FSCategory. It returns true whenever that count is zero, including when no FSCategories
        /// row has this ID, because ExecuteNonQuery affecting 0 rows is not checked.
        /// </summary>
        public bool DeleteCategory(int categoryID)
        {
            bool blnRetValue = false;
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                //First determine if any ledger accounts for this 
                //FS Category are present
                string strQuery = @"SELECT COUNT(*) FROM ChartOfAccounts WHERE FSCategory = @CategoryID";
                SqlCommand cmd = new SqlCommand(strQuery, cnn);
                cmd.Parameters.AddWithValue("@CategoryID", categoryID);
                if (NullHandler.ToInt32(cmd.ExecuteScalar()) == 0)
                {
                    strQuery = @"DELETE FROM FSCategories WHERE CategoryID = @CategoryID";
                    // The command is reused with only its text changed. The @CategoryID parameter
                    // added for the count stays attached and binds the DELETE as well.
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                    blnRetValue = true;
                }
                cmd.Dispose();
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
            finally
            {
                cnn.Close();
            }
            return blnRetValue;
        }
        /// <summary>
        /// Starts from the vehicle table returned by daVehicle.GetVehiclesDataTable for the date
        /// and overwrites three cost columns in place. This method has no catch, so any exception,
        /// including a missing column, reaches the caller.
        /// </summary>
        public DataTable GetVehicleInventoryRecap(DateTime asOfDate, decimal plusDollars)
        {
            daVehicle da = new daVehicle();
            DataTable dtaRetValue = da.GetVehiclesDataTable(asOfDate);
            int vehicleID = 0;
            decimal inCost = 0;
            decimal vehicleCost = 0;
            decimal addedCost = 0;
            foreach (DataRow row in dtaRetValue.Rows)
            {
                vehicleID = NullHandler.ToInt32(row["VehicleID"]);
                inCost = GetInCost(vehicleID, asOfDate);
                vehicleCost = GetVehicleCost(vehicleID, asOfDate);
                // Example: with an in cost of 10000, a vehicle cost of 12500 and plusDollars of
                // 300, the row gets InCost 10300, AddedCost 2500 and TotalCost 12800. The extra
                // dollars are added to the in and total figures but not to the added cost, so
                // InCost + AddedCost still equals TotalCost.
                addedCost = vehicleCost - inCost;
                // Assigning to a column name that the returned table lacks throws an
                // ArgumentException from the DataRow indexer.
                row["InCost"] = inCost + plusDollars;
                row["AddedCost"] = addedCost;
                row["TotalCost"] = vehicleCost + plusDollars;
            }
            return dtaRetValue;
        }
        /// <summary>
        /// Renames by ID. An ID that matches no row changes nothing and raises no error, and a
        /// database error is only shown, so the caller cannot tell whether the rename happened.
        /// </summary>
        public void ChangeLedgerAccountName(int ledgerAccountID, string newLedgerAccountName)
        {
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                string strQuery = @"UPDATE ChartOfAccounts 
                                SET LedgerAccountName = @LedgerAccountName
                                WHERE LedgerAccountID = @LedgerAccountID";
                SqlCommand cmd = new SqlCommand(strQuery, cnn);
                cmd.Parameters.AddWithValue("@LedgerAccountName", newLedgerAccountName);
                cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
            finally
            {
                cnn.Close();
            }
        }
        /// <summary>
        /// Same pattern as the ledger account rename, applied to FSCategories.CategoryName. An
        /// unmatched ID quietly updates nothing.
        /// </summary>
        public void ChangeFSCategoryName(int categoryID, string newFSCategoryName)
        {
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                string strQuery = @"UPDATE FSCategories 
                                SET CategoryName = @CategoryName
                                WHERE CategoryID = @CategoryID";
                SqlCommand cmd = new SqlCommand(strQuery, cnn);
                cmd.Parameters.AddWithValue("@CategoryName", newFSCategoryName);
                cmd.Parameters.AddWithValue("@CategoryID", categoryID);
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
            finally
            {
                cnn.Close();
            }
        }
        /// <summary>
        /// Produces one row per source table, holding the sum of that table's activity across every
        /// ledger account between the two dates. Each per-account amount comes from
        /// GetActivityAmountByLedgerAccountInOrderToFindOutOfBalance, which is given the account's
        /// sum type so it can decide how to count that account.
        /// </summary>
        public DataTable FindOutOfBalanceJournal(DateTime startDate, DateTime endDate)
        {
            DataTable dtaRetValue = new DataTable();
            dtaRetValue.Columns.Add("Journal", typeof(string));
            dtaRetValue.Columns.Add("Balance", typeof(decimal));
            string strConnect = UtilityCode.GetConnectionString();
            SqlConnection cnn = new SqlConnection(strConnect);
            try
            {
                cnn.Open();
                // All accounts are loaded into memory first. The reader has to be closed before
                // the per-account queries below, which reuse the same connection.
                string strQuery = @"SELECT LedgerAccountID, LedgerAccountName, LedgerAccountSumType 
                            FROM ChartOfAccounts
                            ORDER BY LedgerAccountName";
                SqlCommand cmdLedger = new SqlCommand(strQuery, cnn);
                SqlDataReader rdrLedger = cmdLedger.ExecuteReader();
                DataTable dtaLedgers = new DataTable();
                dtaLedgers.Load(rdrLedger);
                rdrLedger.Close();
                // These seven table names are passed through to the per-account helper, so each
                // name must be a table that helper knows how to query.
                ArrayList tableList = new ArrayList();
                tableList.Add("BankDebitDetails");
                tableList.Add("BillDetails");
                tableList.Add("CheckDetails");
                tableList.Add("DepositDetails");
                tableList.Add("JournalEntryDetails");
                tableList.Add("SlushFund");
                tableList.Add("VehicleSaleDetails");
                // The work costs one helper call per table per account, so 50 accounts mean 350
                // queries.
                for (int i = 0; i < tableList.Count; i++)
                {
                    decimal amountForCurrentTableAndLedgerAccount = 0;
                    // Each of these totals restarts at zero for every table. runningTotal only
                    // holds the current account's amount before it is added to the table sum.
                    decimal runningTotal = 0;
                    decimal sumForCurrentTable = 0;
                    int ledgerAccountID = 0;
                    string ledgerAccountSumType = "";
                    string ledgerAccountName = "";
                    for (int j = 0; j < dtaLedgers.Rows.Count; j++)
                    {
                        ledgerAccountID = NullHandler.ToInt32(dtaLedgers.Rows[j]["LedgerAccountID"]);
                        ledgerAccountName = dtaLedgers.Rows[j]["LedgerAccountName"].ToString();
                        ledgerAccountSumType = dtaLedgers.Rows[j]["LedgerAccountSumType"].ToString();
                        amountForCurrentTableAndLedgerAccount = GetActivityAmountByLedgerAccountInOrderToFindOutOfBalance(tableList[i].ToString(),
                            ledgerAccountID, ledgerAccountSumType, startDate, endDate);
                        runningTotal = amountForCurrentTableAndLedgerAccount;
                        // Example: three accounts reporting 100, -60 and -40 for a table sum to 0.
                        // If they report 100, -60 and -30, the sum is 10, and that table's Balance
                        // row shows 10.
                        sumForCurrentTable = sumForCurrentTable + runningTotal;
                    }
                    // A table's row is added only after all its accounts are processed. If an
                    // exception stops the loop, the returned table still holds the rows for the
                    // tables already finished and lacks the rest.
                    dtaRetValue.Rows.Add(new object[] { tableList[i].ToString(), sumForCurrentTable });
                }
            }
            catch (System.Exception excep)
            {
                MessageBox.Show(excep.Message);
            }
            finally
            {
                cnn.Close();
            }
            return dtaRetValue;

        }


    }
}

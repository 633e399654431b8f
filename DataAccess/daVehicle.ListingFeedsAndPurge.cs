/*
 * Reads vehicle inventory from SQL Server for listing feeds, totals and purge screens, and deletes
 * a house loan vehicle with its related records. Every method opens its own connection from
 * UtilityCode.GetConnectionString, shows any exception in a message box, closes the connection in
 * a finally block and returns its starting value (an empty view or table, zero, or nothing) if the
 * work fails. GetProMaxList adds a per-vehicle cost taken from daLedger to the rows it reads.
 * PurgeHouseLoan runs its reads and deletes inside one transaction, so the purge is committed only
 * when every step succeeds.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;

using Pelbeza;

namespace DataAccess
{
    public partial class daVehicle:daBase
    {

        /// <summary>
        /// Builds one row per vehicle still on hand today into a table with a fixed schema. Cost is
        /// the daLedger cost as of today plus plusDollars; for example, a ledger cost of 8,000 with
        /// plusDollars 500 gives 8,500.
        /// </summary>
        public DataView GetProMaxList(decimal plusDollars)
        {
            // Stays an empty view unless the whole read finishes, because the table's view is
            // assigned only after the loop.
            DataView returnView = new DataView();
            DataTable returnTable = new DataTable();
            returnTable.Columns.Add("StockNumber", typeof(string));
            returnTable.Columns.Add("Vin", typeof(string));
            returnTable.Columns.Add("Year", typeof(Int32));
            returnTable.Columns.Add("Make", typeof(string));
            returnTable.Columns.Add("Model", typeof(string));
            returnTable.Columns.Add("ReceivedDate", typeof(DateTime));
            returnTable.Columns.Add("NewUsed", typeof(string));
            returnTable.Columns.Add("Mileage", typeof(string));
            returnTable.Columns.Add("Cost", typeof(decimal));
            returnTable.Columns.Add("Price", typeof(decimal));
            returnTable.Columns.Add("MSRP", typeof(decimal));
            returnTable.Columns.Add("ModelCode", typeof(string));
            returnTable.Columns.Add("PackageCode", typeof(string));
            returnTable.Columns.Add("Location", typeof(string));
            returnTable.Columns.Add("ExteriorColor", typeof(string));
            returnTable.Columns.Add("Holdback", typeof(decimal));
            returnTable.Columns.Add("InternetPrice", typeof(decimal));
            returnTable.Columns.Add("LicenseFee", typeof(decimal));
            returnTable.Columns.Add("PackageDiscountAmount", typeof(decimal));

            // The table schema is built before connecting, so no database work is needed to define
            // the returned columns.
            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection.Open();

                // Initial SELECT
                string sqlStatement = @"SELECT VEH.VehicleID, VEH.StockNumber, VEH.Year, VEH.Make, VEH.Model, 
                                VEH.Color AS ExteriorColor, 0 AS Cost, VEH.AskingPrice AS Price,
                                VEH.Vin, 0 AS MSRP, ' ' AS ModelCode, ' ' AS PackageCode,
                                ' ' AS Location, 0 AS Holdback, VEH.AskingPrice AS InternetPrice, 
                                0 AS LicenseFee, 0 AS PackageDiscountAmount,
                                VEH.Mileage, VEH.InDate AS ReceivedDate, 'Used' AS NewUsed
                                FROM Vehicles VEH
                                LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID
                                WHERE 
                                    (VEH.InDate <=@AsOfDate)
								        AND
									(VEH.DeliveredStatus =0
										OR
								    (VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)
										OR
									VEH.DeliveredStatus =2)
                                ORDER BY VEH.StockNumber";

                // The query keeps vehicles received on or before @AsOfDate with status 0 or 2, and
                // status 1 vehicles whose sale delivery date is after @AsOfDate. A missing
                // VehicleSaleHeader row makes ISNULL supply a far-future date, so such status 1
                // vehicles still count as on hand. Literal zeros and blanks fill columns this
                // source has no data for.
                SqlCommand thisCommand = new SqlCommand(sqlStatement, thisConnection);
                // The same DateTime.Today value is passed to GetVehicleCost below, so the
                // inventory filter and the cost lookup use one date.
                thisCommand.Parameters.AddWithValue("@AsOfDate", DateTime.Today);

                SqlDataReader thisReader = thisCommand.ExecuteReader();
                decimal cost = new decimal(0);
                DataRow workRow;
                daLedger da = new daLedger();

                // GetVehicleCost is called once for each row while this reader is still open.
                while (thisReader.Read())
                {
                    // Determine the cost of the vehicle
                    cost = da.GetVehicleCost(NullHandler.ToInt32(thisReader["VehicleID"]), DateTime.Today);
                    // The markup is added to every vehicle, including one whose ledger cost is
                    // zero.
                    cost += plusDollars;

                    // Add row to the table
                    workRow = returnTable.NewRow();
                    workRow["StockNumber"] = thisReader["StockNumber"].ToString();
                    workRow["Vin"] = thisReader["Vin"].ToString();
                    workRow["Year"] = NullHandler.ToInt32(thisReader["Year"]);
                    workRow["Make"] = thisReader["Make"].ToString();
                    workRow["Model"] = thisReader["Model"].ToString();
                    workRow["ReceivedDate"] = NullHandler.ToDateMin(thisReader["ReceivedDate"]);
                    workRow["NewUsed"] = thisReader["NewUsed"].ToString();
                    // Commas are stripped so "45,210" is stored as "45210"; the column stays a
                    // string.
                    workRow["Mileage"] = UtilityCode.RemoveCommasFromString(thisReader["Mileage"].ToString());
                    workRow["Cost"] = cost;
                    workRow["Price"] = NullHandler.ToDecimal(thisReader["Price"]);
                    workRow["MSRP"] = thisReader["MSRP"].ToString();
                    workRow["ModelCode"] = thisReader["ModelCode"].ToString();
                    workRow["PackageCode"] = thisReader["PackageCode"].ToString();
                    workRow["Location"] = thisReader["Location"].ToString();
                    workRow["ExteriorColor"] = thisReader["ExteriorColor"].ToString();
                    workRow["Holdback"] = NullHandler.ToDecimal(thisReader["Holdback"]);
                    workRow["InternetPrice"] = NullHandler.ToDecimal(thisReader["InternetPrice"]);
                    workRow["LicenseFee"] = NullHandler.ToDecimal(thisReader["LicenseFee"]);
                    workRow["PackageDiscountAmount"] = NullHandler.ToDecimal(thisReader["PackageDiscountAmount"]);
                    returnTable.Rows.Add(workRow);
                }

                // Rows keep the ORDER BY StockNumber order, because the default view applies no
                // sort of its own.
                returnView = returnTable.DefaultView;
                thisCommand.Dispose();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                thisConnection.Close();
            }

            return returnView;
        }

        /// <summary>
        /// Returns StockNumber, Vin, AskingPrice, InDate, Mileage and Color for vehicles with
        /// DeliveredStatus 0, plus a Cost column that is always 0.
        /// </summary>
        public DataView GetCarsList()
        {
            DataView returnView = new DataView();

            string sqlStatement = @"SELECT StockNumber, Vin, AskingPrice, 0 As Cost,InDate, Mileage, Color 
                            FROM Vehicles
                            WHERE DeliveredStatus = @Status";

            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection.Open();

                SqlCommand thisCommand = new SqlCommand(sqlStatement, thisConnection);
                thisCommand.Parameters.AddWithValue("@Status", 0);
                SqlDataReader thisReader = thisCommand.ExecuteReader();

                DataTable returnTable = new DataTable();
                // Load takes the column names and types from the reader, so the result's shape
                // follows the SELECT list.
                returnTable.Load(thisReader);
                returnView = returnTable.DefaultView;
                thisCommand.Dispose();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                thisConnection.Close();
            }

            return returnView;
        }

        /// <summary>
        /// Returns false for every vehicleID and does not touch the database.
        /// </summary>
        public bool VerifyInDate(int vehicleID)
        {
            return false;
        }

        /// <summary>
        /// Sums Pack over vehicles whose InDate is strictly before thisDate, so vehicles received
        /// on thisDate itself are excluded.
        /// </summary>
        public decimal GetAllPacksBeforeDate(DateTime thisDate)
        {
            decimal returnValue = new decimal(0);
            string sqlStatement = @"SELECT SUM(Pack) FROM Vehicles 
                            WHERE InDate <@Date";

            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection.Open();

                SqlCommand thisCommand = new SqlCommand(sqlStatement, thisConnection);
                thisCommand.Parameters.AddWithValue("@Date", thisDate);
                // SUM returns NULL when no rows match, so the scalar goes through
                // NullHandler.ToDecimal before it is returned.
                returnValue = NullHandler.ToDecimal(thisCommand.ExecuteScalar());

                thisCommand.Dispose();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                thisConnection.Close();
            }

            return returnValue;
        }
        /// <summary>
        /// Lists delivered vehicles (DeliveredStatus 1) with a customer name and a PurgeFlag that
        /// starts false on every row, for the caller to set.
        /// </summary>
        public DataTable GetVehiclePurgeList()
        {
            DataTable returnTable = new DataTable();
            // Columns are declared before Load, so reader columns with the same names fill them
            // and PurgeFlag is typed as bool.
            returnTable.Columns.Add("VehicleID", typeof(int));
            returnTable.Columns.Add("StockNumber", typeof(string));
            returnTable.Columns.Add("Customer", typeof(string));
            returnTable.Columns.Add("PurgeFlag", typeof(bool));
            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                thisConnection.Open();

                // Customer comes out NULL when the left join finds no customer row, because
                // concatenating NULL in SQL Server yields NULL by default.
                string sqlStatement = @"SELECT v.VehicleID, v.StockNumber, c.BuyerLastName + ', ' + BuyerFirstName AS Customer,
                        CAST (0 AS bit) AS PurgeFlag
                        FROM Vehicles v
                        INNER JOIN Deals d ON v.VehicleID = d.DealID
                        LEFT JOIN Customers c ON d.CustomerID = c.CustomerID
                        WHERE v.DeliveredStatus = 1";
                SqlCommand thisCommand = new SqlCommand(sqlStatement, thisConnection);
                SqlDataReader thisReader = thisCommand.ExecuteReader();

                returnTable.Load(thisReader);

                thisCommand.Dispose();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                thisConnection.Close();
            }

            return returnTable;
        }
        /// <summary>
        /// Removes a house loan vehicle together with its inventory bill lines and the bills they
        /// leave without lines, its loan payments, its sale records, its house loan journal lines and finally its Vehicles
        /// row. Any error is shown in a message box and the remaining steps are skipped.
        /// </summary>
        public void PurgeHouseLoan(int loanID)
        {
            SqlConnection thisConnection = new SqlConnection(UtilityCode.GetConnectionString());
            // Starts as null so the catch block can tell whether a transaction was begun before
            // the failure.
            SqlTransaction thisTransaction = null;

            try
            {
                thisConnection.Open();
                thisTransaction = thisConnection.BeginTransaction();

                ArrayList recordList = new ArrayList();
                ArrayList billList = new ArrayList();
                // Reads every BillDetails row and keeps, in code, only the lines posted to the
                // vehicle inventory account with ControlID equal to loanID.
                string sqlStatement = "SELECT * FROM BillDetails";
                SqlCommand thisCommand = new SqlCommand(sqlStatement, thisConnection, thisTransaction);
                SqlDataReader thisReader = thisCommand.ExecuteReader();

                while (thisReader.Read())
                {
                    if (NullHandler.ToInt32(thisReader["LedgerAccountID"])== LedgerAccountMapping.VehicleInventory && NullHandler.ToInt32(thisReader["ControlID"]) == loanID)
                    {
                        // IDs are gathered first and the reader is closed before any delete,
                        // because a connection without MARS allows no other command while a reader
                        // is open.
                        recordList.Add(thisReader["RecordID"]);
                        // A bill with several matching lines is listed more than once; repeating
                        // the header delete does no harm, since the first pass removes it.
                        billList.Add(thisReader["BillID"]);
                    }
                }
                thisReader.Close();
                thisCommand.Dispose();

                sqlStatement = @"DELETE FROM BillDetails WHERE RecordID = @RecordID";
                // One command is reused for every record, and only the parameter value changes
                // between runs.
                SqlCommand deleteCommand = new SqlCommand(sqlStatement, thisConnection, thisTransaction);
                SqlParameter param = new SqlParameter("@RecordID", SqlDbType.Int);
                deleteCommand.Parameters.Add(param);

                for (int x = 0; x < recordList.Count; x++)
                {
                    deleteCommand.Parameters["@RecordID"].Value = NullHandler.ToInt32(recordList[x]);
                    deleteCommand.ExecuteNonQuery();
                }
                deleteCommand.Dispose();


                // A header is removed only when none of its detail lines remain, so bills that
                // also carry other lines are kept. This depends on the detail deletes running
                // first.
                sqlStatement = @"DELETE FROM BillHeader WHERE BillID = @BillID AND NOT EXISTS (SELECT * FROM BillDetails WHERE BillID = @BillID)";
                SqlCommand headerCommand = new SqlCommand(sqlStatement, thisConnection, thisTransaction);
                param = new SqlParameter("@BillID", SqlDbType.Int);
                headerCommand.Parameters.Add(param);

                for (int x = 0; x < billList.Count; x++)
                {
                    headerCommand.Parameters["@BillID"].Value = NullHandler.ToInt32(billList[x]);
                    headerCommand.ExecuteNonQuery();
                }
                headerCommand.Dispose();

                sqlStatement = @"DELETE FROM HouseLoanPayments WHERE LoanID = @LoanID";
                // The remaining deletes share this command, swapping CommandText and keeping
                // @LoanID. loanID is matched against VehicleID in the sale tables and in Vehicles.
                SqlCommand generalCommand = new SqlCommand(sqlStatement, thisConnection, thisTransaction);
                generalCommand.Parameters.AddWithValue("@LoanID", loanID);
                generalCommand.ExecuteNonQuery();

                // Sale details are deleted before the sale header, and the Vehicles row is deleted
                // last, so dependent rows go first.
                sqlStatement = @"DELETE FROM VehicleSaleDetails WHERE VehicleID = @LoanID";
                generalCommand.CommandText = sqlStatement;
                generalCommand.Parameters["@LoanID"].Value = loanID;
                generalCommand.ExecuteNonQuery();

                sqlStatement = @"DELETE FROM VehicleSaleHeader WHERE VehicleID = @LoanID";
                generalCommand.CommandText = sqlStatement;
                generalCommand.Parameters["@LoanID"].Value = loanID;
                generalCommand.ExecuteNonQuery();

                sqlStatement = @"DELETE FROM JournalEntryDetails WHERE LedgerAccountID = @LedgerAccountID AND ControlID = @LoanID";
                generalCommand.CommandText = sqlStatement;
                generalCommand.Parameters["@LoanID"].Value = loanID;
                // @LedgerAccountID is added only for the journal delete and removed afterwards, so
                // the command carries only @LoanID again.
                generalCommand.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.HouseLoan);
                generalCommand.ExecuteNonQuery();
                generalCommand.Parameters.RemoveAt("@LedgerAccountID");

                sqlStatement = @"DELETE FROM Vehicles WHERE VehicleID = @LoanID";
                generalCommand.CommandText = sqlStatement;
                generalCommand.Parameters["@LoanID"].Value = loanID;
                generalCommand.ExecuteNonQuery();

                generalCommand.Dispose();
                // Commit runs only after every delete has succeeded; any exception before this
                // point leads to the rollback below.
                thisTransaction.Commit();
            }
            catch (Exception exc)
            {
                if (thisTransaction != null)
                {
                    // A failed rollback is ignored so that the original exception message is the
                    // one shown.
                    try { thisTransaction.Rollback(); }
                    catch (Exception) { }
                }
                MessageBox.Show(exc.Message);
            }
            finally
            {
                thisConnection.Close();
            }
        }
    }
}

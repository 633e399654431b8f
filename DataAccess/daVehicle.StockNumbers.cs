/*
 * Reads vehicle data from the Vehicles table, builds display labels from it, does single-value
 * lookups by VehicleID or stock number, and deletes vehicles. Each method opens its own
 * SqlConnection from UtilityCode.GetConnectionString, runs one SQL statement and closes the
 * connection when done, so the methods can be called in any order. Exceptions are caught and shown
 * in a MessageBox rather than rethrown. The caller then gets whatever the method had built so far:
 * a partly filled or empty table, an empty string, or 0.
 */
namespace DataAccess
{
    using System;
    using Pelbeza;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using System.Data;

    public partial class daVehicle : daBase
    {
        /// <summary>
        /// Lists only vehicles whose DeliveredStatus is 0, sorted by stock number, as a two-column
        /// table. The "StockNumber" column holds a full label, not the bare stock number: stock
        /// number padded to 8 by UtilityCode.MyPadRight, then " | ", the year, and the make and the
        /// model each padded to 12, so the labels line up in a fixed-width font.
        /// </summary>
        public DataTable GetCleanStockNumbers()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("StockNumber", typeof(string));

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string query = @"SELECT VEH.VehicleID, VEH.StockNumber, 
                                VEH.Year, VEH.Make, VEH.Model 
                                FROM Vehicles VEH
                                WHERE VEH.DeliveredStatus =0
                                ORDER BY VEH.StockNumber";
                SqlCommand cmd = new SqlCommand(query, conn);
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    DataRow drow = dt.NewRow();
                    drow["VehicleID"] = NullHandler.ToInt32(rdr["VehicleID"]);
                    drow["StockNumber"] = UtilityCode.MyPadRight(rdr["StockNumber"].ToString(), 8) + " | " + rdr["Year"].ToString() + " " + UtilityCode.MyPadRight(rdr["Make"].ToString(), 12) + " " + UtilityCode.MyPadRight(rdr["Model"].ToString(), 12);
                    dt.Rows.Add(drow);
                }
            }
            catch (Exception ex)
            {
                // Rows added before the failure stay in the table, so the caller may get a partial
                // list.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return dt;
        }

        /// <summary>
        /// Same shape as GetCleanStockNumbers, but the filter DeliveredStatus &lt;&gt; 1 keeps
        /// status 0, status 2 and any other value except 1. Rows whose status is NULL are left out,
        /// because a comparison with NULL is not true in SQL. The label leaves out the make.
        /// </summary>
        public DataTable GetStockNumbersQuikQuote()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("StockNumber", typeof(string));

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string query = @"SELECT VEH.VehicleID, VEH.StockNumber, 
                                VEH.Year, VEH.Make, VEH.Model 
                                FROM Vehicles VEH
                                WHERE VEH.DeliveredStatus <>1
                                ORDER BY VEH.StockNumber";
                SqlCommand cmd = new SqlCommand(query, conn);
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    DataRow drow = dt.NewRow();
                    drow["VehicleID"] = NullHandler.ToInt32(rdr["VehicleID"]);
                    drow["StockNumber"] = UtilityCode.MyPadRight(rdr["StockNumber"].ToString(), 8) + " | " + rdr["Year"].ToString() + " " + UtilityCode.MyPadRight(rdr["Model"].ToString(), 12);
                    dt.Rows.Add(drow);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return dt;
        }

        /// <summary>
        /// Lists every vehicle, whatever its status. Because of the LEFT JOIN on VehicleSaleHeader,
        /// a vehicle with several sale header rows appears once per row, and a vehicle with none
        /// still appears once. The join's columns are not selected.
        /// </summary>
        public DataTable GetAllStockNumbers(bool showDeliveredStatus)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("StockNumber", typeof(string));

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                // Status 2 sorts first ("Pending Delivery"), then 0, then 1 ("Delivered"), with
                // stock number as the tie-break. Any other status gets NULL from the ORDER BY
                // CASE, and SQL Server sorts NULL ahead of all of these.
                string query = @"SELECT VEH.VehicleID, VEH.StockNumber, VEH.Year, VEH.Model, 
                                CASE 
                                    WHEN VEH.DeliveredStatus =1 THEN 'Delivered'
                                    WHEN VEH.DeliveredStatus =2 THEN 'Pending Delivery'
                                    ELSE ' ' 
                                END AS Status
                                FROM Vehicles VEH
                                LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID
                                ORDER BY 
                                    CASE
                                        WHEN VEH.DeliveredStatus = 2 THEN 1
                                        WHEN VEH.DeliveredStatus = 0 THEN 2
                                        WHEN VEH.DeliveredStatus = 1 THEN 3
                                    END, VEH.StockNumber";
                SqlCommand cmd = new SqlCommand(query, conn);
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    DataRow drow = dt.NewRow();
                    drow["VehicleID"] = NullHandler.ToInt32(rdr["VehicleID"]);
                    // With the flag set, the label is columnar: stock number padded to 8, year
                    // padded on the left to 7, model padded to 25, then the status text, which is
                    // a single space when the status is neither 1 nor 2. Without the flag it uses
                    // the same "stock | year model" format as GetStockNumbersQuikQuote.
                    if (showDeliveredStatus)
                    {
                        drow["StockNumber"] = UtilityCode.MyPadRight(rdr["StockNumber"].ToString(), 8) + UtilityCode.MyPadLeft(rdr["Year"].ToString(), 7) + " " + UtilityCode.MyPadRight(rdr["Model"].ToString(), 25) + rdr["Status"].ToString();   
                    }
                    else
                    {
                        drow["StockNumber"] = UtilityCode.MyPadRight(rdr["StockNumber"].ToString(), 8) + " | " + rdr["Year"].ToString() + " " + UtilityCode.MyPadRight(rdr["Model"].ToString(), 12);   
                    }
                  
                    dt.Rows.Add(drow);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return dt;
        }

        /// <summary>
        /// Builds the "stock | year model" label for one vehicle. Unlike the list methods it uses
        /// string.PadRight, which only pads and never shortens, and the model is not padded. It
        /// returns "" when no row matches, and the last row read if several match.
        /// </summary>
        public string GetThisStockNumber(int thisVehicleID)
        {
            string stockNumber = "";
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string query = "SELECT StockNumber, Year, Model FROM Vehicles WHERE VehicleID = @VehicleID";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@VehicleID", thisVehicleID);
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read()) 
                {
                stockNumber = rdr["StockNumber"].ToString().PadRight(8) + " | " +
                                   rdr["Year"].ToString() + " " + 
                                   rdr["Model"].ToString();
                }
                    
                    rdr.Close();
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
          
            return stockNumber;
        }

        /// <summary>
        /// Returns the bare stock number for a vehicle; ExecuteScalar reads the first column of the
        /// first row.
        /// </summary>
        public string GetStockNumber(int vehicleID)
        {
            string stockNumber = "";
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string query = "SELECT StockNumber FROM Vehicles WHERE VehicleID = @VehicleID";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                stockNumber = NullHandler.MyToString(cmd.ExecuteScalar());  
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return stockNumber;
        }

        /// <summary>
        /// Looks up a vehicle by exact stock number. Pass the plain value, such as GetStockNumber
        /// returns, not a padded label from the list methods, because the label holds extra text
        /// and will not match. If several vehicles share a stock number, ExecuteScalar returns the
        /// first row's ID. It returns 0 when the lookup fails with an error.
        /// </summary>
        public int GetVehicleID(string stockNumber)
        {
            int vehicleID = 0;

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string query = "SELECT VehicleID FROM Vehicles WHERE StockNumber = @StockNumber";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@StockNumber", stockNumber);
                // The reader's first column of the first row becomes the ID.
                vehicleID = NullHandler.ToInt32(cmd.ExecuteScalar()); 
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
            return vehicleID;
        }

        /// <summary>
        /// Reads the Pack amount of one vehicle as a decimal. It returns 0 when the query throws,
        /// and otherwise whatever NullHandler.ToDecimal makes of the scalar.
        /// </summary>
        public decimal GetPack(int vehicleID)
        {
            decimal pack = 0;

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string query = "SELECT Pack FROM Vehicles WHERE VehicleID = @VehicleID";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                pack = NullHandler.ToDecimal(cmd.ExecuteScalar());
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
            return pack;
        }

        /// <summary>
        /// Deletes the vehicle row with this ID. The number of affected rows is not checked, so an
        /// unknown ID passes silently, and database errors, such as a blocking foreign key, are
        /// only shown in a MessageBox.
        /// </summary>
        public void DeleteVehicle(int thisVehicleID)
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string query = "DELETE FROM Vehicles WHERE VehicleID = @VehicleID";
                SqlCommand cmd = new SqlCommand(query, conn);
                cmd.Parameters.AddWithValue("@VehicleID", thisVehicleID);
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}

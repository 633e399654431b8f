/*
 * Reads and writes two SQL Server tables, WeOwes and InternalROs, for a Windows Forms client. Save
 * methods insert when given ID 0 and otherwise update. Navigation methods step to the neighbouring
 * record in RecordID order, and load methods copy one row's columns into instance fields that the
 * properties expose, so callers run a Get or navigation method first and then read the properties.
 * Each method opens its own connection from the shared connection string and closes it before
 * returning. Database errors are caught and shown in a message box instead of thrown, so a failed
 * call returns 0 or an incomplete table, or leaves some or all fields as they were.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DataAccess
    {
    /// <summary>
    /// Holds one WeOwe's date, vehicle and amount and one internal RO's fields at a time; each load
    /// overwrites the previous values, so one instance reflects only the last record read.
    /// </summary>
    public class daWeOwe
        {
        //Internal RO properties
        private static int _recordID;
        /// <summary>
        /// Set by GetWeOwe, GetPreviousWeOwe and GetNextWeOwe from the WeOwes row they read.
        /// </summary>
        private DateTime _weOweDate;
        private decimal _weOweAmount;
        /// <summary>
        /// These fields have no access modifier, so they are private; GetRO fills the RO ones.
        /// </summary>
        DateTime _roDate;
        string _roNumber;
        string _roDescription;
        /// <summary>
        /// Filled by both the WeOwe loaders and GetRO, so it holds the VehicleID of whichever of
        /// them ran last.
        /// </summary>
        int _vehicleID;
        decimal _laborAmount;
        decimal _partsAmount;

        /// <summary>
        /// Static property over the static field, so setting it through any instance's class
        /// changes it for all.
        /// </summary>
        public static int RecordID
            {
            get { return _recordID; }
            set { _recordID = value; }
            }

        public DateTime WeOweDate
            {
            get { return _weOweDate; }
            set { _weOweDate = value; }
            }

        public decimal WeOweAmount
            {
            get { return _weOweAmount; }
            set { _weOweAmount = value; }
            }


        public DateTime RoDate
            {
            get { return _roDate; }
            set { _roDate = value; }
            }

        public string RoNumber
            {
            get { return _roNumber; }
            set { _roNumber = value; }
            }

        public string RoDescription
            {
            get { return _roDescription; }
            set { _roDescription = value; }
            }

        public int VehicleID
            {
            get { return _vehicleID; }
            set { _vehicleID = value; }
            }

        public decimal LaborAmount
            {
            get { return _laborAmount; }
            set { _laborAmount = value; }
            }

        public decimal PartsAmount
            {
            get { return _partsAmount; }
            set { _partsAmount = value; }
            }

        /// <summary>
        /// Inserts or updates a WeOwe record
        /// </summary>
        /// <param name="weOweDate">Date of the WeOwe</param>
        /// <param name="vehicleID">ID of the vehicle to which the weowe applies</param>
        /// <param name="weOweAmount">the dollar amount of the weowe</param>
        /// <param name="recordID">the record id of the weowe</param>
        /// <returns></returns>
        public int SaveWeOwe(DateTime weOweDate, int vehicleID, decimal weOweAmount, int recordID)
            {
            // Stays 0 if the command throws, so a 0 return covers both a failed insert and a
            // failed update.
            int thisID = 0;
            string sqlCmd;
            // A recordID of 0 marks a new record; any other value is taken as an existing RecordID
            // to overwrite.
            if (recordID == 0)
                {
                //insert a new weowe record
                sqlCmd = "INSERT INTO WeOwes" +
                                 "(WeOweDate, VehicleID, WeOweAmount, InCostOverride)" +
                                 "VALUES" +
                                 "(@WeOweDate, @VehicleID, @WeOweAmount, @InCostOverride)" +
                                    "SET @RecordID = SCOPE_IDENTITY()";
                // The INSERT and the SET run as one batch on this command, so SCOPE_IDENTITY
                // returns the identity created by this INSERT and not one from another session.
                SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                    {
                    cn.Open();
                    SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                    // Declared as Int and Output so the batch's SET writes the new identity back
                    // here, which is then cast to int after execution.
                    SqlParameter outPutParam = new SqlParameter("@RecordID", SqlDbType.Int);
                    outPutParam.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(outPutParam);
                    cmd.Parameters.AddWithValue("@WeOweDate", weOweDate);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    cmd.Parameters.AddWithValue("@WeOweAmount", weOweAmount);
                    // InCostOverride is always written as false, on insert here and on update
                    // below, so saving an existing WeOwe clears any true value it had.
                    cmd.Parameters.AddWithValue("@InCostOverride", false);
                    cmd.ExecuteNonQuery();
                    // Example: if the insert creates RecordID 57, the output parameter holds 57
                    // and the method returns 57.
                    thisID = ((int)outPutParam.Value);
                    }
                catch (Exception ex)
                    {
                    // The error is shown to the user and swallowed; execution continues to finally
                    // and the method returns 0.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                finally
                    {
                    // Runs on success and on error, so the connection is released either way.
                    cn.Close();
                    }
                }
            else
                {
                //update existing record
                sqlCmd = "UPDATE WeOwes" +
                                  " SET WeOweDate = @WeOweDate, VehicleID = @VehicleID," +
                                  " WeOweAmount = @WeOweAmount," +
                                  " InCostOverride = @InCostOverride" +
                                  " WHERE RecordID = @RecordID";

                // The UPDATE rewrites date, vehicle, amount and the override flag for the row
                // whose RecordID matches; the RecordID itself is never changed.
                SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                    {
                    cn.Open();
                    SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                    cmd.Parameters.AddWithValue("RecordID", recordID);
                    cmd.Parameters.AddWithValue("WeOweDate", weOweDate);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    cmd.Parameters.AddWithValue("@WeOweAmount", weOweAmount);
                    cmd.Parameters.AddWithValue("@InCostOverride", false);
                    cmd.ExecuteNonQuery();
                    // Returns the caller's recordID after the command runs, whether or not a row
                    // matched, since an UPDATE that touches no rows raises no error.
                    thisID = Pelbeza.NullHandler.ToInt32(recordID);
                    }
                catch (Exception ex)
                    {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                finally
                    {
                    cn.Close();
                    }
                }
            return thisID;
            }

        /// <summary>
        /// Deletes the WeOwe matching the supplied record ID
        /// </summary>
        /// <param name="thisID">the record ID of the WeOwe to delete</param>
        public void DeleteWeOwe(int thisID)
            {
            // Deleting a RecordID that does not exist affects no rows and raises no error, so the
            // caller gets no signal either way.
            String sqlCmd = "DELETE FROM WeOwes WHERE RecordID = @RecordID";
            SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
                {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                cmd.Parameters.AddWithValue("@RecordID", thisID);
                cmd.ExecuteNonQuery();
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            finally
                {
                cn.Close();
                }
            }

        /// <summary>
        /// Gets the previous WeOwe relative to a record ID or date
        /// </summary>
        /// <param name="thisID">the record ID of the reference WeOwe</param>
        /// <param name="thisDate">the WeOwe date of the reference WeOwe</param>
        /// <returns></returns>
        public int GetPreviousWeOwe(int thisID, DateTime thisDate)
            {
            string sqlCmd;
            int previousID = 0;

            // With no current record (ID 0) the query returns every WeOwe newest first, so the
            // first row is the highest RecordID.
            if (thisID == 0)
                {
                //return the last weowe in the database
                sqlCmd = "SELECT RecordID, WeOweDate, VehicleID, WeOweAmount " +
                        "FROM WeOwes " +
                        "ORDER BY RecordID DESC";
                }
            else
                {
                //return the record previous to the supplied RecordID
                sqlCmd = "SELECT RecordID, WeOweDate, VehicleID, WeOweAmount" +
                        " FROM WeOwes WHERE RecordID < @RecordID ORDER BY RecordID DESC";
                }

            SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
                {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                // Added in both branches; the ID-0 query does not refer to @RecordID.
                cmd.Parameters.AddWithValue("@RecordID", thisID);
                // CloseConnection closes the connection when the reader is closed inside the loop;
                // the later cn.Close on an already closed connection has no further effect.
                SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                 // Only the first row is used: the reader is closed and the loop left after it.
                 // Because rows are sorted by RecordID descending, that row is the nearest lower
                 // ID. Example: with IDs 3, 7 and 12, thisID 12 returns 7, and thisID 3 finds no
                 // row, returns 0 and leaves the fields unchanged.
                 while (rdr.Read())
                    {
                    previousID = Pelbeza.NullHandler.ToInt32(rdr["RecordID"]);
                    _weOweDate = Pelbeza.NullHandler.ToDateMin(rdr["WeOweDate"]);
                    _vehicleID = Pelbeza.NullHandler.ToInt32(rdr["VehicleID"]);
                    _weOweAmount = Pelbeza.NullHandler.ToDecimal(rdr["WeOweAmount"]);
                    rdr.Close();
                    break;
                    }
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            // Reached after the catch as well, because the exception is swallowed rather than
            // rethrown.
            cn.Close();
            return previousID;

            }

        /// <summary>
        /// Gets a list of the delivered vehicles whose customers the dealership owes
        /// </summary>
        /// <returns>datatable containing customer vehicle list</returns>
        public DataTable GetWeOwes()
            {
            // Only two columns are built; StockNumber is folded into the CustomerName display text
            // instead of getting its own column.
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("CustomerName", typeof(string));

            // The inner join to WeOwes keeps only delivered vehicles that have at least one WeOwe,
            // and DISTINCT collapses a vehicle with several WeOwes into one row. The CASE gives
            // "Last, First" when the first name is non-empty and the last name alone when it is
            // empty; a NULL first name matches neither branch and yields NULL.
            string sqlCmd = "SELECT DISTINCT v.VehicleID, v.StockNumber, " +
                            "CASE" +
                                " WHEN c.BuyerFirstName <>'' THEN c.BuyerLastName + ', ' + c.BuyerFirstName" +
                                " WHEN c.BuyerFirstName ='' THEN c.BuyerLastName" +
                            " END AS CustomerName" +
                            " FROM Vehicles v" +
                            " INNER JOIN WeOwes w ON v.VehicleID = w.VehicleID" +
                            " INNER JOIN Deals d ON v.VehicleID = d.DealID" +
                            " INNER JOIN Customers c ON d.CustomerID = c.CustomerID" +
                            " WHERE v.DeliveredStatus =1" +
                            " ORDER BY" +
                                " CASE" +
                                    " WHEN c.BuyerFirstName <>'' THEN c.BuyerLastName + ', ' + c.BuyerFirstName" +
                                    " WHEN c.BuyerFirstName ='' THEN c.BuyerLastName" +
                                " END";

            SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
                {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                DataRow thisRow;
                SqlDataReader rdr = cmd.ExecuteReader();
                // Each reader row becomes one DataTable row in the order the query sorted them, by
                // the same CASE name expression.
                while (rdr.Read())
                    {
                    thisRow = dt.NewRow();
                    thisRow["VehicleID"] = Pelbeza.NullHandler.ToInt32(rdr["VehicleID"]);
                    // Pads the name to 29 characters and the stock number to 8 so entries line up
                    // in a fixed-width list. Example: "Smith, Ann" (10 characters) gets 19
                    // trailing spaces, then " | " and the stock number. Longer names are not cut,
                    // so they push the separator right. A NULL name becomes an empty string
                    // through DBNull's ToString.
                    thisRow["CustomerName"] = rdr["CustomerName"].ToString().PadRight(29) + " | " + rdr["StockNumber"].ToString().PadRight(8);
                    dt.Rows.Add(thisRow);
                    }
                // Closed inside try; if reading throws, the reader is left to the connection close
                // in finally.
                rdr.Close();
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            finally
                {
                cn.Close();
                }
            return dt;
            }

        /// <summary>
        /// Gets a list of the delivered vehicles and their customers to which a WeOwe can be added
        /// </summary>
        /// <returns>datatable containing customer vehicle list</returns>
        public DataTable GetSoldVehiclesAvailableForWeOwes()
            {
            // Same two-column layout and display format as GetWeOwes, so both lists can feed the
            // same kind of control.
            DataTable dt = new DataTable();
            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("CustomerName", typeof(string));

            // Identical to the GetWeOwes query minus the WeOwes join, so every delivered vehicle
            // with a deal and customer is listed, whether or not it already has WeOwes.
            string sqlCmd = "SELECT DISTINCT v.VehicleID, v.StockNumber, " +
                            "CASE" +
                                " WHEN c.BuyerFirstName <>'' THEN c.BuyerLastName + ', ' + c.BuyerFirstName" +
                                " WHEN c.BuyerFirstName ='' THEN c.BuyerLastName" +
                            " END AS CustomerName" +
                            " FROM Vehicles v" +
                            " INNER JOIN Deals d ON v.VehicleID = d.DealID" +
                            " INNER JOIN Customers c ON d.CustomerID = c.CustomerID" +
                            " WHERE v.DeliveredStatus =1" +
                            " ORDER BY" +
                                " CASE" +
                                    " WHEN c.BuyerFirstName <>'' THEN c.BuyerLastName + ', ' + c.BuyerFirstName" +
                                    " WHEN c.BuyerFirstName ='' THEN c.BuyerLastName" +
                                " END";

            SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
                {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                DataRow thisRow;
                SqlDataReader rdr = cmd.ExecuteReader();
                while (rdr.Read())
                    {
                    thisRow = dt.NewRow();
                    thisRow["VehicleID"] = Pelbeza.NullHandler.ToInt32(rdr["VehicleID"]);
                    thisRow["CustomerName"] = rdr["CustomerName"].ToString().PadRight(29) + " | " + rdr["StockNumber"].ToString().PadRight(8);
                    dt.Rows.Add(thisRow);
                    }
                rdr.Close();
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            finally
                {
                cn.Close();
                }
            return dt;
            }

        /// <summary>
        /// Gets the next WeOwe relative to a record ID or date
        /// </summary>
        /// <param name="thisID">the record ID of the reference WeOwe</param>
        /// <param name="thisDate">the WeOwe date of the reference WeOwe</param>
        /// <returns></returns>
        public int GetNextWeOwe(int thisID, DateTime thisDate)
            {
            int nextID = 0;
            // With ID 0 no query runs and 0 is returned, unlike GetPreviousWeOwe, which treats 0
            // as a request for the last record.
            if (thisID != 0)
                {
                var sqlCmd = "SELECT RecordID, WeOweDate, VehicleID, WeOweAmount FROM WeOwes" +
                                " WHERE RecordID > @RecordID ORDER BY RecordID";
                SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                    {
                    cn.Open();
                    SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                    cmd.Parameters.AddWithValue("@RecordID", thisID);
                    SqlDataReader rdr = cmd.ExecuteReader();
                    // Rows come in ascending RecordID order, so the first row is the nearest
                    // higher ID. The WHERE clause already guarantees the check below holds, so the
                    // first row is always the one taken. Example: with IDs 3, 7 and 12, thisID 7
                    // returns 12, and thisID 12 returns 0 with fields unchanged.
                    while (rdr.Read())
                        {
                        if (Pelbeza.NullHandler.ToInt32(rdr["RecordID"]) > thisID)
                            {
                            nextID = Pelbeza.NullHandler.ToInt32(rdr["RecordID"]);
                            _weOweDate = Pelbeza.NullHandler.ToDateMin(rdr["WeOweDate"]);
                            _vehicleID = Pelbeza.NullHandler.ToInt32(rdr["VehicleID"]);
                            _weOweAmount = Pelbeza.NullHandler.ToDecimal(rdr["WeOweAmount"]);
                            rdr.Close();
                            break;
                            }
                        }
                    }
                catch (Exception ex)
                    {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                finally
                    {
                    cn.Close();
                    }
                }
            return nextID;
            }

        /// <summary>
        /// Gets the WeOwe matching the record ID
        /// </summary>
        /// <param name="RecordID"> the record ID if the WeOwe to get</param>
        public void GetWeOwe(int RecordID)
            {
            // Loads date, vehicle and amount for one RecordID into the fields; nothing is
            // returned, so callers read WeOweDate, VehicleID and WeOweAmount afterward.
            SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
                {
                cn.Open();
                string sqlCmd = "SELECT WeOweDate, VehicleID, WeOweAmount FROM WeOwes " +
                                "WHERE RecordID = @RecordID";
                SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                cmd.Parameters.AddWithValue("@RecordID", RecordID);
                SqlDataReader rdr = cmd.ExecuteReader();
                // The result of Read is not checked; when no row matches, reading a column throws,
                // the catch shows the message, and the fields keep their earlier values.
                rdr.Read();
                _weOweDate = Pelbeza.NullHandler.ToDateMin(rdr["WeOweDate"]);
                _vehicleID = Pelbeza.NullHandler.ToInt32(rdr["VehicleID"]);
                _weOweAmount = Pelbeza.NullHandler.ToDecimal(rdr["WeOweAmount"]);
                rdr.Close();
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            finally
                {
                cn.Close();
                }
            }


        /// <summary>
        /// Saves an InternalROs row by the same rule as SaveWeOwe: ID 0 inserts and returns the new
        /// identity, any other ID updates and returns that ID, and errors return 0. The weOwe flag
        /// decides whether GetPreviousRO and GetNextRO will step onto this record.
        /// </summary>
        public int SaveRO(int recordID, DateTime roDate, string roNumber, string roDescription, int vehicleID, decimal laborAmount, decimal partsAmount, bool weOwe)
            {
            int roID = 0;
            string sqlCmd;
            if (recordID == 0)
                {
                sqlCmd = "INSERT INTO InternalROs" +
                    "(RoDate, RoNumber, RoDescription, VehicleID, LaborAmount, PartsAmount, WeOwe)" +
                    "VALUES" +
                    "(@RoDate, @RoNumber, @RoDescription, @VehicleID, @LaborAmount, @PartsAmount, @WeOwe)" +
                        "SET @RecordID = SCOPE_IDENTITY()";

                SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                    {
                    cn.Open();
                    SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                    // Output parameter filled by the SET after the INSERT in the same batch,
                    // giving the identity of the new RO.
                    SqlParameter outPutParam = new SqlParameter("@RecordID", SqlDbType.Int);
                    outPutParam.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(outPutParam);
                    cmd.Parameters.AddWithValue("@RoDate", roDate);
                    cmd.Parameters.AddWithValue("@RoNumber", roNumber);
                    cmd.Parameters.AddWithValue("@RoDescription", roDescription);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    cmd.Parameters.AddWithValue("@LaborAmount", laborAmount);
                    cmd.Parameters.AddWithValue("@PartsAmount", partsAmount);
                    cmd.Parameters.AddWithValue("@WeOwe", weOwe);
                    cmd.ExecuteNonQuery();
                    // Example: an insert that creates RecordID 208 returns 208.
                    roID = ((int)outPutParam.Value);
                    }
                catch (Exception ex)
                    {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                finally
                    {
                    cn.Close();
                    }
                }
            else
                {
                //update existing RO
                sqlCmd = "UPDATE InternalROs" +
                    " SET RoDate = @RoDate, RoNumber = @RoNumber," +
                    " RoDescription = @RoDescription, VehicleID = @VehicleID," +
                    " LaborAmount = @LaborAmount, PartsAmount = @PartsAmount," +
                    " WeOwe = @WeOwe" +
                    " WHERE RecordID = @RecordID";
                SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                    {
                    cn.Open();
                    SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                    cmd.Parameters.AddWithValue("@RecordID", recordID);
                    cmd.Parameters.AddWithValue("@RoDate", roDate);
                    cmd.Parameters.AddWithValue("@RoNumber", roNumber);
                    cmd.Parameters.AddWithValue("@RoDescription", roDescription);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    cmd.Parameters.AddWithValue("@LaborAmount", laborAmount);
                    cmd.Parameters.AddWithValue("@PartsAmount", partsAmount);
                    cmd.Parameters.AddWithValue("@WeOwe", weOwe);
                    cmd.ExecuteNonQuery();
                    // Returns the supplied recordID once the UPDATE runs, even if no row had that
                    // ID.
                    roID = Pelbeza.NullHandler.ToInt32(recordID);
                    }
                catch (Exception ex)
                    {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                finally
                    {
                    cn.Close();
                    }
                }
            return roID;
            }

        /// <summary>
        /// Gets the previous WeOwe record
        /// </summary>
        /// <param name="recordID">the ID of the current WeOwe record</param>
        /// <returns>the ID of the previous WeOwe record</returns>
        public int GetPreviousRO(int recordID)
            {
            int previousRO = 0;
            string sqlCmd;
            // ID 0 asks for the latest RO flagged WeOwe. Otherwise it asks for flagged ROs below
            // the given ID, newest first; ExecuteScalar reads only the first column of the first
            // row, so it acts like TOP 1.
            if (recordID == 0)
                {
                sqlCmd = "SELECT TOP 1 RecordID FROM InternalROs " +
                        "WHERE WeOwe = 1" +
                        " ORDER BY RecordID DESC";
                }
            else
                {
                sqlCmd = "SELECT RecordID FROM InternalROs " +
                        "WHERE WeOwe = 1" +
                        " AND RecordID < @RecordID " +
                        "ORDER BY RecordID DESC";
                }

            SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
                {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                // Added for both queries; the ID-0 query does not refer to it.
                cmd.Parameters.AddWithValue("@RecordID", recordID);

                // ExecuteScalar yields null when no row matches, and that null goes through
                // NullHandler.ToInt32 like any found ID. Example: with flagged IDs 4 and 9 and
                // unflagged 6, recordID 9 gives 4, and 6 is skipped.
                previousRO = Pelbeza.NullHandler.ToInt32(cmd.ExecuteScalar());
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            finally
                {
                cn.Close();
                }
            return previousRO;
            }

        /// <summary>
        /// Gets the next WeOwe record
        /// </summary>
        /// <param name="recordID">the ID of the current WeOwe record</param>
        /// <returns>the ID of the next WeOwe record</returns>
        public int GetNextRO(int recordID)
            {
            int nextRO = 0;
            string sqlCmd = "";
            // ID 0 skips the query and returns 0, so there is no next record before a current one
            // is chosen.
            if (recordID != 0)
                {
                sqlCmd = "SELECT TOP 1 RecordID FROM InternalROs " +
                        "WHERE WeOwe = 1" +
                        " AND RecordID > @RecordID " +
                        "ORDER BY RecordID ASC";

                SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                    {
                    cn.Open();
                    SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                    cmd.Parameters.AddWithValue("@RecordID", recordID);

                    // Example: with flagged IDs 4 and 9 and unflagged 6, recordID 4 gives 9;
                    // recordID 9 finds no row, and the null goes through NullHandler.ToInt32.
                    nextRO = Pelbeza.NullHandler.ToInt32(cmd.ExecuteScalar());

                    }
                catch (Exception ex)
                    {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                finally
                    {
                    cn.Close();
                    }
                }

            return nextRO;
            }

        /// <summary>
        /// Gets the internal RO data given its record ID
        /// </summary>
        /// <param name="recordID">The record ID of the RO to get</param>
        public void GetRO(int recordID)
            {
            // Loads any InternalROs row by ID whatever its WeOwe flag. The flag itself is not
            // copied into a field, and VehicleID overwrites the value a WeOwe load may have left.
            SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
                {
                cn.Open();
                string sqlCmd = "SELECT * FROM InternalROs WHERE RecordID = @RecordID";
                SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                cmd.Parameters.AddWithValue("@RecordID", recordID);
                // CloseConnection ties the connection's life to the reader, so closing the reader
                // releases it; the finally close then has nothing left to do.
                SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Not checked; with no matching row the first column read throws, the message is
                // shown, and the RO fields keep their earlier values.
                rdr.Read();
                _roNumber = Pelbeza.NullHandler.MyToString(rdr["RoNumber"]);
                // RoDate is read as text and then converted, while the other date loaders pass the
                // raw column value.
                _roDate = Pelbeza.NullHandler.ToDateMin(rdr["RoDate"].ToString());
                _roDescription = Pelbeza.NullHandler.MyToString(rdr["RoDescription"]);
                _vehicleID = Pelbeza.NullHandler.ToInt32(rdr["VehicleID"]);
                _laborAmount = Pelbeza.NullHandler.ToDecimal(rdr["LaborAmount"]);
                _partsAmount = Pelbeza.NullHandler.ToDecimal(rdr["PartsAmount"]);
                rdr.Close();
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            finally
                {
                cn.Close();
                }
            }

        /// <summary>
        /// deletes the internal RO with a given recordID
        /// </summary>
        /// <param name="recordID">the recordID of the RO to be deleted</param>
        public void Delete(int recordID)
            {
            // Removes the row whatever its WeOwe flag, so a flagged RO disappears from
            // GetPreviousRO and GetNextRO navigation; an unknown ID deletes nothing and raises no
            // error.
            string sqlCmd = "DELETE FROM InternalROs WHERE RecordID = @RecordID";
            SqlConnection cn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
                {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sqlCmd, cn);
                cmd.Parameters.AddWithValue("@RecordID", recordID);
                cmd.ExecuteNonQuery();
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            finally
                {
                cn.Close();
                }
            }
        }
    }

/*
 * Reads and writes rows of the SlushFund table, where each row holds a date, a vehicle ID and an
 * amount. Instance fields hold the record most recently loaded by GetSlush, GetPreviousSlush or
 * GetNextSlush, so a caller reads the properties after calling one of them; the navigation methods
 * return the record ID instead of storing it. Each method opens its own connection from
 * UtilityCode.GetConnectionString. Exceptions are shown in a message box instead of being thrown,
 * and the method then returns its default result.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public class daSlush
    {
        /// <summary>
        /// Static, so one value is shared by every instance and read or written through the static
        /// RecordID property; none of the methods here set it.
        /// </summary>
        private static int _slushID;
        private DateTime _slushDate;
        private int _vehicleID;
        private decimal _slushAmount;
        public static int RecordID
        {
            get { return _slushID; }
            set { _slushID = value; }
        }
        public DateTime SlushDate
        {
            get { return _slushDate; }
            set { _slushDate = value; }
        }
        public int VehicleID
        {
            get { return _vehicleID; }
            set { _vehicleID = value; }
        }
        public decimal SlushAmount
        {
            get { return _slushAmount; }
            set { _slushAmount = value; }
        }
        /// <summary>
        /// A recordID of 0 inserts a new row; any other value updates the row with that ID. Returns
        /// the new identity on insert, the result of recordID.ToInt32() on update, or 0 if an
        /// exception was caught.
        /// </summary>
        public int SaveSlush(DateTime slushDate, int vehicleID,
            decimal slushAmount, int recordID)
        {
            int functionReturnValue = 0;
            String strsql;
            if (recordID == 0)
            {
                // SCOPE_IDENTITY returns the identity created by this INSERT in the current scope,
                // so identities created by a trigger do not change the returned value.
                strsql = @"INSERT INTO SlushFund
                  (SlushDate, VehicleID, SlushAmount)
                  VALUES
                  (@SlushDate, @VehicleID, @SlushAmount)
                  SET @RecordID = SCOPE_IDENTITY()";
                SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());

                try
                {
                    cnn.Open();
                    SqlCommand cmd = new SqlCommand(strsql,cnn);
                    // Output parameter that receives the identity. After execution its Value is
                    // read back, so a new row given ID 17 makes the method return 17.
                    SqlParameter param = new SqlParameter("@RecordID", SqlDbType.Int);
                    param.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(param);
                    cmd.Parameters.AddWithValue("SlushDate", slushDate);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    cmd.Parameters.AddWithValue("@SlushAmount", slushAmount);
                    cmd.ExecuteNonQuery();
                    // Runs only if ExecuteNonQuery succeeded; after an exception the return value
                    // stays 0.
                    functionReturnValue = (int)param.Value;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnn.Close();
                }
            }
            else
            {
                strsql = @"UPDATE SlushFund
                  SET SlushDate = @SlushDate, VehicleID = @VehicleID, 
                  SlushAmount = @SlushAmount WHERE RecordID = @RecordID";
                SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    cnn.Open();
                    SqlCommand cmd = new SqlCommand(strsql, cnn);
                    cmd.Parameters.AddWithValue("RecordID", recordID);
                    cmd.Parameters.AddWithValue("SlushDate", slushDate);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    cmd.Parameters.AddWithValue("@SlushAmount", slushAmount);
                    cmd.ExecuteNonQuery();
                    functionReturnValue = recordID.ToInt32();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnn.Close();
                }
            }
            return functionReturnValue;
        }
        /// <summary>
        /// Deletes the row whose RecordID equals thisID. If no row matches, nothing is removed and
        /// no message is shown.
        /// </summary>
        public void DeleteSlush(int thisID)
        {
            string strsql = @"DELETE FROM SlushFund WHERE RecordID = @RecordID";
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(strsql, cnn);
                cmd.Parameters.AddWithValue("@RecordID", thisID);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }
        }
        /// <summary>
        /// Loads into the fields the record with the largest RecordID below thisID and returns that
        /// ID. It returns 0 and leaves the fields unchanged when no row qualifies or an exception
        /// is caught.
        /// </summary>
        public int GetPreviousSlush(int thisID, 
            DateTime thisDate)
        {
            int functionReturnValue = 0;
            String strsql;
            // A thisID of 0 means there is no current record, so the query takes the highest
            // RecordID in the whole table.
            if (thisID == 0)
            {
                strsql = @"SELECT RecordID, SlushDate, VehicleID, SlushAmount 
                        FROM SlushFund ORDER BY RecordID DESC";
            }
            else
            {
                strsql = @"SELECT RecordID, SlushDate, VehicleID, SlushAmount
                        FROM SlushFund WHERE RecordID < @RecordID ORDER BY RecordID DESC";
            }
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cnn.Open();
                SqlCommand  cmd = new SqlCommand (strsql, cnn);
                cmd.Parameters.AddWithValue("@RecordID", thisID);
                // CloseConnection makes closing the reader also close the connection.
                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Rows arrive in descending ID order, so the first row is the nearest lower
                // record. For IDs 3, 7 and 12 with thisID 10, it returns 7. The break means the
                // body runs at most once.
                while (reader.Read())
                {
                    functionReturnValue = reader["RecordID"].ToInt32();
                    _slushDate = reader["SlushDate"].ToDateMin();
                    _vehicleID = reader["VehicleID"].ToInt32();
                    _slushAmount = reader["SlushAmount"].ToDecimal();
                    reader.Close();
                    break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            cnn.Close();
            return functionReturnValue;
        }
        /// <summary>
        /// Loads into the fields the record with the smallest RecordID above thisID and returns
        /// that ID, or returns 0 if there is none. A thisID of 0 returns 0 without querying.
        /// </summary>
        public int GetNextSlush(int thisID, 
            DateTime thisDate)
        {
            int functionReturnValue = 0;
            if (thisID != 0)
            {
                string strsql = @"SELECT RecordID, SlushDate, VehicleID, SlushAmount FROM SlushFund
                                WHERE RecordID > @RecordID ORDER BY RecordID";
                SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    cnn.Open();
                    SqlCommand cmd = new SqlCommand(strsql, cnn);
                    cmd.Parameters.AddWithValue("@RecordID", thisID);
                    SqlDataReader reader = cmd.ExecuteReader();
                    // With ascending order, the first row read is the next record. For IDs 3, 7,
                    // 12 and 15 with thisID 10, it returns 12.
                    while (reader.Read())
                    {
                        // Repeats the WHERE condition, so the first row read always passes it.
                        if (reader["RecordID"].ToInt32() > thisID)
                        {
                            functionReturnValue = reader["RecordID"].ToInt32();
                            _slushDate = reader["SlushDate"].ToDateMin();
                            _vehicleID = reader["VehicleID"].ToInt32();
                            _slushAmount = reader["SlushAmount"].ToDecimal();
                            reader.Close();
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnn.Close();
                }
            }
            return functionReturnValue;
        }
        /// <summary>
        /// Fills the fields from the row with the given ID. It returns nothing, so the caller reads
        /// the properties afterwards.
        /// </summary>
        public void GetSlush(int RecordID)
        {
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                string strsql = @"SELECT SlushDate, VehicleID, SlushAmount FROM SlushFund 
                WHERE RecordID = @RecordID";
                SqlCommand cmd = new SqlCommand(strsql, cnn);
                cmd.Parameters.AddWithValue("@RecordID", RecordID);
                SqlDataReader reader = cmd.ExecuteReader();
                // If no row matches, Read returns false and reading a column throws. The exception
                // is then shown in a message box and the fields keep their earlier values.
                reader.Read();
                _slushDate = reader["SlushDate"].ToDateMin();
                _vehicleID = reader["VehicleID"].ToInt32();
                _slushAmount = reader["SlushAmount"].ToDecimal();
                reader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }
        }
    }
}

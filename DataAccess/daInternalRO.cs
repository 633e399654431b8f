/*
 * Keeps one internal repair order record from the InternalROs table in memory and provides the
 * insert, update, delete and record-to-record navigation the editing screen needs. GetRO fills the
 * private fields behind the properties from one row. SaveRO and Delete work only from their
 * arguments and do not read those fields. GetPreviousID and GetNextID step through record IDs in
 * order, skipping rows whose WeOwe flag is set, and use 0 to mean no record or no position.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Pelbeza;

namespace DataAccess
{
	/// <summary>
	/// The properties are plain field wrappers; only GetRO fills them from the database.
	/// </summary>
	public class daInternalRO
	{
        #region PublicVariables
        private string _roNumber;
		private DateTime _roDate;
        private string _roDescription;
        private int _vehicleID;
        private decimal _laborAmount;
        private decimal _partsAmount;

        public string RoNumber
		{
			get
			{
				return _roNumber;
			}
			set
			{
                _roNumber = value;
			}
		}
        public DateTime RoDate
		{
			get
			{
				return _roDate;
			}
			set
			{
				_roDate = value;
			}
		}
        public string RoDescription
		{
			get
			{
				return _roDescription;
			}
			set
			{
                _roDescription = value;
			}
		}
        public int VehicleID
		{
			get
			{
				return _vehicleID;
			}
			set
			{
				_vehicleID = value;
			}
		}
        public decimal LaborAmount
		{
			get
			{
				return _laborAmount;
			}
			set
			{
				_laborAmount = value;
			}
		}
        public decimal PartsAmount
		{
			get
			{
				return _partsAmount;
			}
			set
			{
                _partsAmount = value;
			}
		}
		#endregion
		#region Methods

        //********************************************************************************************
        //      METHOD:         SaveRO
        //      DESCRIPTION:    Saves an internal RO to the database.
        //      PARAMETERS:     
        //******************************************************************************************
        public int SaveRO(int recordID, DateTime roDate, string roNumber, string roDescription, int vehicleID, decimal laborAmount, decimal partsAmount, bool weOwe)
        {
            // Stays 0 if the insert or update fails, so a 0 return means nothing was saved.
            int newRecordID = 0;
            string sqlString;

            // A recordID of 0 means a new record and leads to an INSERT; any other value updates
            // that row.
            if (recordID == 0)
            {
                sqlString = @"INSERT INTO InternalROs
                  (RoDate, RoNumber, RoDescription, VehicleID, LaborAmount, PartsAmount, InCostOverride, WeOWe)
                  VALUES
                  (@RoDate, @RoNumber, @RoDescription, @VehicleID, @LaborAmount, @PartsAmount, @InCostOverride, @WeOwe)
                  SET @RecordID = SCOPE_IDENTITY()";

                SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand(sqlString, connection);
                    SqlParameter pRecordID = new SqlParameter("@RecordID", SqlDbType.Int);
                    pRecordID.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(pRecordID);
                    cmd.Parameters.AddWithValue("RoDate", roDate);
                    cmd.Parameters.AddWithValue("@RoNumber", roNumber);
                    cmd.Parameters.AddWithValue("@RoDescription", roDescription);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    cmd.Parameters.AddWithValue("@LaborAmount", laborAmount);
                    cmd.Parameters.AddWithValue("@PartsAmount", partsAmount);
                    // New records always start with InCostOverride false; the update branch leaves
                    // that column untouched.
                    cmd.Parameters.AddWithValue("@InCostOverride", false);
                    cmd.Parameters.AddWithValue("@WeOwe", weOwe);
                    cmd.ExecuteNonQuery();
                    // The output value can be read only after ExecuteNonQuery has run the batch.
                    newRecordID = (int)pRecordID.Value;
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    connection.Close();
                }
            }

            else
            {
                // Updates every editable column of the row but not InCostOverride.
                sqlString = @"UPDATE InternalROs
                  SET RoDate = @RoDate, RoNumber = @RoNumber, 
                  RoDescription = @RoDescription, VehicleID = @VehicleID, 
                  LaborAmount = @LaborAmount, PartsAmount = @PartsAmount,
                  WeOwe = @WeOwe  
                  WHERE RecordID = @RecordID";

                SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand(sqlString, connection);
                    cmd.Parameters.AddWithValue("@RecordID", recordID);
                    cmd.Parameters.AddWithValue("@RoDate", roDate);
                    cmd.Parameters.AddWithValue("@RoNumber", roNumber);
                    cmd.Parameters.AddWithValue("@RoDescription", roDescription);
                    cmd.Parameters.AddWithValue("@VehicleID", vehicleID);
                    cmd.Parameters.AddWithValue("@LaborAmount", laborAmount);
                    cmd.Parameters.AddWithValue("@PartsAmount", partsAmount);
                    cmd.Parameters.AddWithValue("@WeOwe", weOwe);
                    cmd.ExecuteNonQuery();
                    // After an update the caller's own ID is returned, so a successful save always
                    // gives back a nonzero ID.
                    newRecordID = NullHandler.ToInt32(recordID);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    connection.Close();
                }
            }
            
            return newRecordID;

        }

        //********************************************************************************************
        //      METHOD:         GetRO
        //      DESCRIPTION:    Gets a Internal RO from the database.
        //      PARAMETERS:     
        //******************************************************************************************
        public void GetRO(int recordID)
        {
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT * FROM InternalROs WHERE RecordID = @RecordID";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@RecordID", recordID);
                // With CloseConnection, closing the reader also closes the connection, because
                // this method has no finally block.
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // The result of Read is not checked; if no row matches, the first column read
                // throws, the message box shows, and the fields keep the values they held before.
                dr.Read();
                _roNumber = NullHandler.MyToString(dr["RoNumber"]);
                // The date is read as text and then converted through NullHandler.
                _roDate = NullHandler.ToDateMin(dr["RoDate"].ToString());
                _roDescription = NullHandler.MyToString(dr["RoDescription"]);
                _vehicleID = NullHandler.ToInt32(dr["VehicleID"]);
                _laborAmount = NullHandler.ToDecimal(dr["LaborAmount"]);
                _partsAmount = NullHandler.ToDecimal(dr["PartsAmount"]);
                dr.Close();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        //********************************************************************************************
        //      METHOD:     GetPreviousID
        //      DESCRIPTION:    Gets the record id of the record before the passed in record.
        //      PARAMETERS:
        //******************************************************************************************
        public int GetPreviousID(int recordID)
        {
            int previousID = 0;

            string sqlString;
            // With no current record, the newest qualifying RecordID is taken; otherwise the
            // largest one below the current ID.
            if (recordID == 0)
            {
                sqlString = @"SELECT TOP 1 RecordID FROM InternalROs 
                        WHERE ISNULL(WeOwe,0) = 0 
                        ORDER BY RecordID DESC";
            }
            else
            {
                // ExecuteScalar takes the first row, and with descending order that is the nearest
                // lower ID; for IDs 3, 5 and 9, a recordID of 9 gives 5.
                sqlString = @"SELECT RecordID FROM InternalROs 
                        WHERE RecordID < @RecordID AND ISNULL(WeOwe,0) = 0 
                        ORDER BY RecordID DESC";
            }
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(sqlString, connection);
                // The parameter is added in both cases; the recordID-0 query simply does not use
                // it.
                cmd.Parameters.AddWithValue("@RecordID", recordID);
                // ToInt32 keeps the full range of the ID; GetNextID does the same.
                previousID = NullHandler.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return previousID;

        }
        //********************************************************************************************
        //      METHOD:     GetNextID
        //      DESCRIPTION:    Gets the recordID of the record after the passed in record.
        //      PARAMETERS:
        //******************************************************************************************
        public int GetNextID(int recordID)
        {
            // Stays 0 when recordID is 0 or the query fails.
            int nextID = 0;

            string sqlString = "";
            // Without a current record there is no next one, so no query runs and 0 is returned.
            if (recordID != 0)
            {
                // TOP 1 with ascending order gives the nearest higher qualifying ID; for IDs 3, 5
                // and 9, a recordID of 5 gives 9.
                sqlString = @"SELECT TOP 1 RecordID FROM InternalRos 
                        WHERE RecordID > @RecordID AND ISNULL(WeOwe,0) = 0
                        ORDER BY RecordID ASC";

                SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand(sqlString, connection);
                    cmd.Parameters.AddWithValue("@RecordID", recordID);
                    nextID = NullHandler.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    connection.Close();
                }
            }



            return nextID;

        }

        //********************************************************************************************
        //      METHOD:     Delete
        //      DESCRIPTION:    Deletes a record.
        //      PARAMETERS:    recordID
        //******************************************************************************************
        public void Delete(int recordID)
        {
            // Removes the row outright, whatever its WeOwe flag.
            string sqlString = "DELETE FROM InternalROs WHERE RecordID = @RecordID";
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(sqlString, connection);
                cmd.Parameters.AddWithValue("@RecordID", recordID);
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
        }
 		#endregion
    }
}

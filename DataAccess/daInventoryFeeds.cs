/*
 * Loads and saves inventory feed settings from the InventoryFeeds table. Each feed holds a dealer
 * code, login details, an FTP location, an auto-upload flag, a last upload date and a cost
 * adjustment. GetInventoryFeedInfo copies one row into the private fields, and Save writes those
 * fields back by ID, so a caller loads a feed, changes its properties and then saves. GetFeeds and
 * GetAutoFeeds list feeds, and the description-keyed methods read or update a single value of a
 * feed without using the fields. Every method opens and closes its own connection and reports
 * errors in a message box without rethrowing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Pelbeza;
using System.Windows.Forms;


namespace DataAccess
{
	/// <summary>
	/// An instance carries the values of one feed between a load and a Save.
	/// </summary>
	public class daInventoryFeeds
	{
		/// <summary>
		/// Not set by either GetInventoryFeedInfo overload and not written by Save.
		/// </summary>
		private string _description;
		private string _dealerCode;
		private string _userName;
		private string _password;
		private string _ftpLocation;
		private bool _autoUpload;
		private DateTime _lastUploadDate;
		private decimal _costAdjustment;

		#region PublicVariables
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
        public string DealerCode
		{
			get
			{
				return _dealerCode;
			}
			set
			{
				_dealerCode = value;
			}
		}
        public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}
        public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}
        public string FtpLocation
		{
			get
			{
				return _ftpLocation;
			}
			set
			{
				_ftpLocation = value;
			}
		}
        public bool AutoUpload
		{
			get
			{
				return _autoUpload;
			}
			set
			{
				_autoUpload = value;
			}
		}
        public DateTime LastUploadDate
		{
			get
			{
				return _lastUploadDate;
			}
			set
			{
				_lastUploadDate = value;
			}
		}
        public decimal CostAdjustment
		{
			get
			{
				return _costAdjustment;
			}
			set
			{
				_costAdjustment = value;
			}
		}
		#endregion

		#region PublicMethods
        //********************************************************************************************
        //      METHOD:         Save
        //      DESCRIPTION:    Saves an Inventory Feed to the InventoryFeeds table.
        //      PARAMETERS:     
        //******************************************************************************************
        public void Save(int inventoryFeedID)
        {
            // Writes the current field values, not the arguments, so any field that was never
            // loaded or set is written as its default value.
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string cmdString = @"UPDATE InventoryFeeds SET DealerCode = @DealerCode, 
                                UserName = @UserName, Password = @Password, 
                                FtpLocation = @FtpLocation,
                                AutoUpload = @AutoUpload, LastUploadDate = @LastUploadDate, 
                                CostAdjustment = @CostAdjustment 
                                WHERE InventoryFeedID = @InventoryFeedID";

                SqlCommand cmd = new SqlCommand(cmdString, connection);
                cmd.Parameters.AddWithValue("@DealerCode", _dealerCode);
                cmd.Parameters.AddWithValue("@UserName", _userName);
                cmd.Parameters.AddWithValue("@Password", _password);
                cmd.Parameters.AddWithValue("@FtpLocation", _ftpLocation);
                // Parameters are matched by name, so their order here need not follow the SQL
                // text.
                cmd.Parameters.AddWithValue("@InventoryFeedID", inventoryFeedID);
                cmd.Parameters.AddWithValue("@AutoUpload", _autoUpload);
                // An unset date field holds DateTime.MinValue, which lies outside the SQL datetime
                // range and makes the update fail with a message.
                cmd.Parameters.AddWithValue("@LastUploadDate", _lastUploadDate);
                cmd.Parameters.AddWithValue("@CostAdjustment", _costAdjustment);

                // The row count is ignored, so an ID that matches no row saves nothing and raises
                // no error.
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


        //********************************************************************************************
        //      METHOD:         GetInventoryFeedInfo
        //      DESCRIPTION:    Retrieves a inventoryFeed record from the InventoryFeeds file
        //      PARAMETERS:     
        //******************************************************************************************
        public void GetInventoryFeedInfo(int inventoryFeedID)
        {

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                
                connection.Open();
                string cmdString = @"SELECT DealerCode, UserName, Password, FtpLocation,
                                AutoUpload, LastUploadDate, CostAdjustment
                                FROM InventoryFeeds 
                                WHERE InventoryFeedID = @InventoryFeedID";

                SqlCommand cmd = new SqlCommand(cmdString, connection);

                cmd.Parameters.AddWithValue("@InventoryFeedID", inventoryFeedID);
                // Unlike daInternalRO.GetRO, this reader is opened without CloseConnection, so the
                // finally block closes the connection.
                SqlDataReader dr = cmd.ExecuteReader();
                // The result of Read is not checked; if the ID matches no row, the first column
                // read throws, the message box shows, and the fields keep their earlier values.
                dr.Read();
                // ToString turns a database NULL into an empty string for the text fields.
                _dealerCode = dr["DealerCode"].ToString();
                _userName = dr["UserName"].ToString();
                _password = dr["Password"].ToString();
                _ftpLocation = dr["FtpLocation"].ToString();
                _autoUpload = NullHandler.ToBool(dr["AutoUpload"]);
                // NullHandler turns the stored date, or a NULL, into a DateTime for the field.
                _lastUploadDate = NullHandler.ToDateMin(dr["LastUploadDate"]);
                _costAdjustment = NullHandler.ToDecimal(dr["CostAdjustment"]);
                dr.Close();
                cmd.Dispose();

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
        //********************************************************************************************
        //      METHOD:         GetFeeds
        //      DESCRIPTION:    Get list of inventory feeds.
        //      PARAMETERS:     
        //******************************************************************************************
        public DataTable GetFeeds()
        {
            DataTable dt = new DataTable();
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {

                connection.Open();
                // Returns just the ID and description, sorted by description, as the list from
                // which a caller picks the ID for GetInventoryFeedInfo or Save.
                string cmdString = @"SELECT InventoryFeedID, Description
                                FROM InventoryFeeds 
                                ORDER BY Description";

                SqlCommand cmd = new SqlCommand(cmdString, connection);

                SqlDataReader dr = cmd.ExecuteReader();
                dt.Load(dr);
                dr.Close();
                cmd.Dispose();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return dt;
        }
        //********************************************************************************************
        //      METHOD:         GetAutoFeeds
        //      DESCRIPTION:    Gets list of inventory feeds which can be uploaded automatically.
        //      PARAMETERS:     
        //******************************************************************************************
        public ArrayList GetAutoFeeds()
        {
            ArrayList autoFeeds = new ArrayList();
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                connection.Open();
                // Only feeds flagged for automatic upload are listed, and their descriptions are
                // what the description-keyed methods below expect.
                string cmdString = @"SELECT Description FROM InventoryFeeds 
                                WHERE AutoUpload = 1";

                SqlCommand cmd = new SqlCommand(cmdString, connection);
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // The column value is added as it comes from the reader, so items are objects
                    // and not typed strings.
                    autoFeeds.Add(dr["Description"]);
                }
                dr.Close();
                cmd.Dispose();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            // After an error the list holds the descriptions read before the failure.
            return autoFeeds;

        }

        //********************************************************************************************
        //      METHOD:         GetInventoryFeedInfo
        //      DESCRIPTION:    Retrieves a inventoryFeed record from the InventoryFeeds file
        //      PARAMETERS:     
        //******************************************************************************************
        public void GetInventoryFeedInfo(string description)
        {

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {

                connection.Open();
                // Same columns as the ID overload, but the row is found by description; if several
                // feeds share a description, only the first row read is used.
                string cmdString = @"SELECT DealerCode, UserName, Password, FtpLocation, 
                                AutoUpload, LastUploadDate, CostAdjustment
                                FROM InventoryFeeds 
                                WHERE Description = @Description";

                SqlCommand cmd = new SqlCommand(cmdString, connection);
                cmd.Parameters.AddWithValue("@Description", description);
                SqlDataReader dr = cmd.ExecuteReader();
                dr.Read();
                _dealerCode = dr["DealerCode"].ToString();
                _userName = dr["UserName"].ToString();
                _password = dr["Password"].ToString();
                _ftpLocation = dr["FtpLocation"].ToString();
                _autoUpload = NullHandler.ToBool(dr["AutoUpload"]);
                _lastUploadDate = NullHandler.ToDateMin(dr["LastUploadDate"]);
                _costAdjustment = NullHandler.ToDecimal(dr["CostAdjustment"]);
                dr.Close();
                cmd.Dispose();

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

        //********************************************************************************************
        //      METHOD:         GetLastUpload
        //      DESCRIPTION:    Gets last upload date for an inventory feed.
        //      PARAMETERS:     Feed description
        //******************************************************************************************
        public DateTime GetLastUpload(string description)
        {
            // Today is returned if the query fails, while a successful read goes through
            // NullHandler.ToDateMin.
            DateTime lastUpload = System.DateTime.Today;
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {

                connection.Open();
                string cmdString = @"SELECT LastUploadDate FROM InventoryFeeds 
                                WHERE Description = @Description";
                SqlCommand cmd = new SqlCommand(cmdString, connection);
                cmd.Parameters.AddWithValue("@Description", description);
                lastUpload = NullHandler.ToDateMin(cmd.ExecuteScalar());

                cmd.Dispose();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return lastUpload;
        }
        //********************************************************************************************
        //      METHOD:         SetLastUpload
        //      DESCRIPTION:    Updates last upload date to today for an inventory feed.
        //      PARAMETERS:     Feed description
        //******************************************************************************************
        public DateTime SetLastUpload(string description)
        {
            // Taken from the client clock before the update, so the returned value is today's date
            // and not the server timestamp that was stored.
            DateTime testLastUpload = System.DateTime.Today;
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {

                connection.Open();
                // GETDATE stores the server's current date and time, and every feed with this
                // description is updated.
                string cmdString = @"UPDATE InventoryFeeds SET LastUploadDate = GETDATE() 
                                WHERE Description = @Description";

                SqlCommand cmd = new SqlCommand(cmdString, connection);
                cmd.Parameters.AddWithValue("@Description", description);
                cmd.ExecuteNonQuery();
                cmd.Dispose();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return testLastUpload;
        }

        //********************************************************************************************
        //      METHOD:         GetCostAdjustment
        //      DESCRIPTION:    Get cost adjustment for an inventory feed.
        //      PARAMETERS:     Feed description
        //******************************************************************************************
        public decimal GetCostAdjustment(string description)
        {
            // Stays 0 if the query fails.
            decimal costAdjustment = 0;
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {

                connection.Open();
                string cmdString = @"SELECT CostAdjustment FROM InventoryFeeds 
                                WHERE Description = @Description";

                SqlCommand cmd = new SqlCommand(cmdString, connection);
                cmd.Parameters.AddWithValue("@Description", description);
                // The adjustment is returned as stored, with no scaling.
                costAdjustment = NullHandler.ToDecimal(cmd.ExecuteScalar());
                cmd.Dispose();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return costAdjustment;
        }
		#endregion

	}
}

/*
 * Reads and writes rows of the AutoInsuranceAgents table and holds one agent's address and contact
 * fields in memory. Each method builds its own SqlConnection from UtilityCode.GetConnectionString
 * and opens it for that call only, so nothing stays connected between calls. GetAgentInfo fills
 * the private fields from one row, the properties let a form read or change them, and Save writes
 * them back as an insert or an update. Any exception is shown in a MessageBox and swallowed, so
 * callers get the default result (0, an empty or partly filled list or table, unchanged fields)
 * rather than an error.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// An instance is the state that carries one agent from GetAgentInfo, through the property
    /// setters, into Save, so the fields must be loaded or set before Save is called.
    /// </summary>
    public class daAutoInsuranceAgent
    {
        /// <summary>
        /// Holds the ID as text from the row; Save never reads it and takes the key from its own
        /// parameter instead.
        /// </summary>
        private string _agentID;
        public string AgentID
        {
            get { return _agentID; }
            set { _agentID = value; }
        }
        private string _agentName;
        public string AgentName
        {
            get { return _agentName; }
            set { _agentName = value; }
        }
        private string _street;
        public string Street
        {
            get { return _street; }
            set { _street = value; }
        }
        private string _city;
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }
        private string _state;
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }
        private string _zip;
        public string Zip
        {
            get { return _zip; }
            set { _zip = value; }
        }
        private string _phone;
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }
        private string _fax;
        public string Fax
        {
            get { return _fax; }
            set { _fax = value; }
        }
        /// <summary>
        /// Display is only reached through this property; no query in the class reads or writes it.
        /// </summary>
        private string _display;
        public string Display
        {
            get { return _display; }
            set { _display = value; }
        }
        /// <summary>
        /// Builds one string per agent in table order, as the ID passed through
        /// GetFixedLengthString with len1, then " | ", then the name passed through it with len2.
        /// </summary>
        public ArrayList GetFixedLengthList(int len1,
            int len2)
        {
            ArrayList thisList = new ArrayList();

            string strSQL = "SELECT [AgentID],[AgentName] FROM AutoInsuranceAgents";

            SqlConnection thisConn = new
                SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                thisConn.Open();
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConn);

                // CloseConnection ties the connection to the reader, so closing the reader also
                // closes thisConn; there is no finally block here.
                SqlDataReader thisReader = 
                    thisCommand.ExecuteReader(CommandBehavior.CloseConnection);

                while (thisReader.Read())
                {
                    thisList.Add(UtilityCode.GetFixedLengthString(
                        thisReader["AgentID"].ToString(), len1) + " | " +
                        UtilityCode.GetFixedLengthString(
                        thisReader["AgentName"].ToString(), len2));
                }
                thisReader.Close();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }

            return thisList;
        }

        /// <summary>
        /// Loads the agent whose AgentID equals thisAgent into the private fields; when no row
        /// matches, every field keeps the value it had before the call.
        /// </summary>
        public void GetAgentInfo(int thisAgent)
        {
            string strSQL = @"SELECT AgentID, AgentName, Street, City,
              State, Zip, Phone, Fax 
              FROM AutoInsuranceAgents WHERE AgentID = @thisAgent";

            SqlConnection thisConn = new
                SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                thisConn.Open();
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConn);
                // The ID goes in as a parameter rather than being pasted into the SQL text.
                thisCommand.Parameters.AddWithValue("@thisAgent", thisAgent);

                SqlDataReader thisReader =
                    thisCommand.ExecuteReader(CommandBehavior.CloseConnection);

                // The loop assigns the fields on each row it reads, so if several rows matched,
                // the last one read would be the one kept.
                while (thisReader.Read())
                {
                    // Convert.ToString turns a database NULL (DBNull) into an empty string, so a
                    // missing Street or Fax becomes "" instead of null.
                    _agentID = Convert.ToString(thisReader["AgentID"]);
                    _agentName = Convert.ToString(thisReader["AgentName"]);
                    _street = Convert.ToString(thisReader["Street"]);
                    _city = Convert.ToString(thisReader["City"]);
                    _state = Convert.ToString(thisReader["State"]);
                    _zip = Convert.ToString(thisReader["Zip"]);
                    _phone = Convert.ToString(thisReader["Phone"]);
                    _fax = Convert.ToString(thisReader["Fax"]);
                }
                thisReader.Close();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }
        /// <summary>
        /// Looks up an agent by exact name and returns its ID, or 0 when the lookup throws.
        /// </summary>
        public int GetAgentID(string agentName)
        {
            int agentID = 0;
            string strSQL = "SELECT AgentID FROM AutoInsuranceAgents WHERE AgentName = @AgentName";
            SqlConnection thisConn = new
                SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                thisConn.Open();
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConn);
                thisCommand.Parameters.AddWithValue("@AgentName", agentName);
                
                // ExecuteScalar gives the first column of the first matching row, or null when no
                // name matches; NullHandler.ToInt32 turns that into the int returned.
                agentID = NullHandler.ToInt32(thisCommand.ExecuteScalar());
                thisCommand.Dispose();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
            finally
            {
                thisConn.Close();
            }
            return agentID;
        }
        /// <summary>
        /// An ID of 0 means a new agent and runs an INSERT; any other value updates the row with
        /// that ID. It returns the new or existing ID, or 0 if the database call fails.
        /// </summary>
        public int Save(int thisAgent)
        {
            int returnID = 0;
            string strSQL;

            if (thisAgent == 0)
            {
                // The INSERT and SET run as one batch, so SCOPE_IDENTITY returns the identity
                // value created by this insert and places it in the output parameter @AgentID.
                strSQL = @"INSERT INTO AutoInsuranceAgents
                  (AgentName, Street, City, State, Zip, 
                  Phone, Fax)
                  VALUES
                  (@AgentName, @Street, @City, @State, @Zip,
                  @Phone, @Fax)
                  SET @AgentID = SCOPE_IDENTITY()";

                SqlConnection thisConn = new
                    SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    thisConn.Open();
                    SqlCommand thisCommand = new SqlCommand(strSQL, thisConn);
                    SqlParameter output = new SqlParameter(
                        "@AgentID", SqlDbType.Int);
                    output.Direction = ParameterDirection.Output;
                    thisCommand.Parameters.Add(output);

                    thisCommand.Parameters.AddWithValue("@AgentName", _agentName);
                    thisCommand.Parameters.AddWithValue("@Street", _street);
                    thisCommand.Parameters.AddWithValue("@City", _city);
                    thisCommand.Parameters.AddWithValue("@State", _state);
                    thisCommand.Parameters.AddWithValue("@Zip", _zip);
                    thisCommand.Parameters.AddWithValue("@Phone", _phone);
                    thisCommand.Parameters.AddWithValue("@Fax", _fax);

                    thisCommand.ExecuteNonQuery();
                    // The output value is only filled after ExecuteNonQuery has run, so it must be
                    // read after that call.
                    returnID = (int)output.Value;
                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Ex.Message);
                }
                finally
                {
                    thisConn.Close();
                }
            }
            else
            {
                // The UPDATE matches on thisAgent, not on the _agentID field loaded by
                // GetAgentInfo.
                strSQL = @"UPDATE AutoInsuranceAgents
                  SET AgentName = @AgentName, 
                  Street = @Street, City = @City,
                  State = @State, Zip = @Zip,
                  Phone = @Phone, Fax = @Fax
                  WHERE AgentID = @AgentID";
                SqlConnection thisConn = new
                    SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    thisConn.Open();
                    SqlCommand thisCommand = new SqlCommand(strSQL, thisConn);
                    thisCommand.Parameters.AddWithValue("@AgentID", thisAgent);
                    thisCommand.Parameters.AddWithValue("@AgentName", _agentName);
                    thisCommand.Parameters.AddWithValue("@Street", _street);
                    thisCommand.Parameters.AddWithValue("@City", _city);
                    thisCommand.Parameters.AddWithValue("@State", _state);
                    thisCommand.Parameters.AddWithValue("@Zip", _zip);
                    // Only the update path passes phone and fax through UtilityCode.JustNumbers;
                    // the insert path stores the field values exactly as set.
                    thisCommand.Parameters.AddWithValue("@Phone", 
                        UtilityCode.JustNumbers(_phone));
                    thisCommand.Parameters.AddWithValue("@Fax", 
                        UtilityCode.JustNumbers(_fax));

                    thisCommand.ExecuteNonQuery();
                    // The row count from ExecuteNonQuery is not checked, so thisAgent is returned
                    // even when no row had that ID.
                    returnID = thisAgent;
                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Ex.Message);
                }
                finally
                {
                    thisConn.Close();
                }
            }
            return returnID;
        }
        /// <summary>
        /// Returns a two-column table of every agent, sorted by name, with typed columns so AgentID
        /// holds ints.
        /// </summary>
        public DataTable GetAgents()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("AgentID", typeof(int));
            dt.Columns.Add("AgentName", typeof(string));

            string strSQL = @"SELECT AgentID, AgentName FROM AutoInsuranceAgents ORDER BY AgentName";
            SqlConnection thisConn = new
                SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                thisConn.Open();
                SqlCommand thisCommand = new SqlCommand(strSQL, thisConn);

                // This reader is opened without CloseConnection, so the finally block is what
                // closes the connection.
                SqlDataReader thisReader = thisCommand.ExecuteReader();
                while (thisReader.Read())
                {
                    DataRow dr = dt.NewRow();
                    // If an exception stops the loop partway, the rows already added stay in dt
                    // and the partly filled table is returned.
                    dr["AgentID"] = NullHandler.ToInt32(thisReader["AgentID"]);
                    dr["AgentName"] = thisReader["AgentName"].ToString();
                    dt.Rows.Add(dr);
                }
                thisReader.Close();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
            finally
            {
                thisConn.Close();
            }
            return dt;
        }
    }
}

/*
 * Loads every state abbreviation from the States table into a one-column DataTable. On a database
 * error the message is shown, and the table is returned with whatever rows were read before the
 * error, possibly none.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public static class daStates
    {
        //daStates CLASS - performs database interactions that relate to states
        public static DataTable GetStates()
        {
            DataTable functionReturnValue = new DataTable();
            // The column is defined before querying, so even an empty result has the expected
            // column.
            functionReturnValue.Columns.Add("Abbreviation", typeof(System.String));
            String strsql = @"SELECT Abbreviation FROM States";
            SqlConnection cnn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(strsql, cnn);
                // Closing the reader also closes the connection.
                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (reader.Read())
                {
                    DataRow row = functionReturnValue.NewRow();
                    row["Abbreviation"] = reader["Abbreviation"];
                    functionReturnValue.Rows.Add(row);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return functionReturnValue;
        }
    }
}

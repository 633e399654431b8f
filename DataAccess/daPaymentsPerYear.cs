/*
 * Reads the PaymentsPerYear lookup rows into a DataTable of NumberOfPayments and Description,
 * sorted ascending by NumberOfPayments. Each call opens its own connection from the shared
 * connection string, and any database error is shown in a message box instead of being thrown to
 * the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;
namespace DataAccess
{
    public class daPaymentsPerYear
    {
        public daPaymentsPerYear()
        {
        }

        public DataTable GetPaymentsPerYear()
        {
            //Create a DataTable
            DataTable dt = new DataTable();
            // The schema is set before the query runs, so callers get these two columns even when
            // no rows are read.
            dt.Columns.Add("NumberOfPayments", typeof(int));
            dt.Columns.Add("Description", typeof(string));
            string SelectQ = "SELECT NumberOfPayments, Description FROM PaymentsPerYear ORDER BY NumberOfPayments";

            SqlConnection myConn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                //Open the Connection
                myConn.Open();
                //Create a command object
                SqlCommand myCommand = new SqlCommand(SelectQ, myConn);
                //Execute the reader, closing the connection when the reader is closed
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                while (myReader.Read())
                {
                    DataRow row = dt.NewRow();
                    row["NumberOfPayments"] = NullHandler.ToInt32(myReader["NumberOfPayments"]);
                    row["Description"] = myReader["Description"].ToString();
                    dt.Rows.Add(row);
                }
                myReader.Close();
            }
            catch (Exception Ex)
            {
                // After an error the method still returns dt, holding only the rows added before
                // the failure, possibly none.
                MessageBox.Show(Ex.Message);
            }
            return dt;
        }
    }
}

/*
 * Reads and stores a loading time per description in the ProgressBarSettings table, finding the
 * row by its Description text. Both methods open a fresh connection and run one parameterised
 * command. They show any exception in a message box and close the connection in finally, so
 * neither passes database errors to the caller.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;
namespace DataAccess
{
    public static class daProgressBarSettings
    {

        public static int GetLoadingTime(string des)
        {
            // This starting value of 1 is what the caller gets back when opening the connection or
            // running the query throws.
            int loadingTime = 1;
            //Select Query
            string SelectQ = "SELECT LoadingTime FROM ProgressBarSettings WHERE Description = @Description";
            //Create connection
            SqlConnection myConn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConn.Open();
                //create command object
                SqlCommand myCommand = new SqlCommand(SelectQ, myConn);
                //start to add parameters
                myCommand.Parameters.AddWithValue("@Description", des);
                //Now Execute the Query
                loadingTime = NullHandler.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
            finally
            {
                //Close the Connection
                myConn.Close();
            }
            return loadingTime;
        }

        /// <summary>
        /// Only updates an existing row: if no row has this Description, zero rows change and
        /// nothing is inserted.
        /// </summary>
        public static void SaveLoadingTime(string des, long loadingTime)
        {
            //Update Query
            string UpdateQ = "UPDATE ProgressBarSettings \r\n                            SET LoadingTime = @LoadingTime \r\n                            WHERE Description = @Description";
            //Create connection
            SqlConnection myConn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConn.Open();
                //create command object
                SqlCommand myCommand = new SqlCommand(UpdateQ, myConn);
                //start to add parameters

                myCommand.Parameters.AddWithValue("@LoadingTime", loadingTime);
                myCommand.Parameters.AddWithValue("@Description", des);
                //Now Execute the Query
                myCommand.ExecuteNonQuery();
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
            finally
            {
                //Close the Connection
                myConn.Close();
            }
        }
    }
}

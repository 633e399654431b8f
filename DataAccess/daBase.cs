using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Windows.Forms;

namespace DataAccess
{
    /// <summary>
    /// Hands out one open connection per instance from the connectionString app setting. The caller
    /// must call CloseConnection on the same instance.
    /// </summary>
    public class daBase
    {
        private SqlConnection conn;
        private string connectionString = ConfigurationManager.AppSettings["connectionString"];

        /// <summary>
        /// Gets a connection to the database.
        /// </summary>
        /// <returns>A connection to the database.</returns>
        public SqlConnection GetConnection()
        {
            // Each call replaces the stored connection, so calling GetConnection twice leaves the
            // first one unclosed by CloseConnection.
            conn = new SqlConnection(connectionString);
            try
            {
                conn.Open();
            }
            catch (Exception err)
            {
                // A failed Open still returns the connection, now closed, so callers must check
                // its State before use.
                MessageBox.Show(err.Message);
            }
            return conn;
        }

        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        public void CloseConnection()
        {
            // Throws NullReferenceException if GetConnection was never called on this instance.
            conn.Close();
        }
     }
}

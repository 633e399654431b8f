/*
 * Runs raw SQL for tests on the program's connection string, with each call opening its own
 * connection that is disposed when the call returns. Command turns the values into @p0, @p1…
 * parameters in order, and Scalar, Execute and Table run the result as a scalar, a non-query or a
 * reader.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Pelbeza;

namespace Sk1.Tests
{
    /// <summary>
    /// Plain SQL for a test's own setup and checks, on the program's connection string. Values go
    /// as @p0, @p1… in the order given.
    /// </summary>
    public static class Db
    {
        public static object Scalar(string sql, params object[] values)
        {
            using (SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                connection.Open();
                return Command(sql, connection, values).ExecuteScalar();
            }
        }

        public static int Count(string table, string where = "1 = 1", params object[] values)
        {
            // Only the table and where text are pasted into the SQL; any values still go through
            // the @p parameters.
            return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + where, values));
        }

        public static int Execute(string sql, params object[] values)
        {
            using (SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                connection.Open();
                // Returns the number of rows affected.
                return Command(sql, connection, values).ExecuteNonQuery();
            }
        }

        public static DataTable Table(string sql, params object[] values)
        {
            using (SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                connection.Open();
                DataTable table = new DataTable();
                // Load reads every row before the connection is disposed, so the table stays
                // usable afterwards.
                table.Load(Command(sql, connection, values).ExecuteReader());
                return table;
            }
        }

        private static SqlCommand Command(string sql, SqlConnection connection, object[] values)
        {
            SqlCommand command = new SqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                // AddWithValue takes the SQL type from each value's .NET type.
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }
    }
}

/*
 * Checks that a query against a table that does not exist is caught inside
 * GlobalProcedures.GetDataTable. That catch shows exactly one message box, which starts with
 * "Error:" and carries the server's own text and the SqlException source, and the call still hands
 * back an empty table rather than throwing.
 */
using System;
using Pelbeza;
using Xunit;

namespace Sk1.Tests
{
    public class ServerErrorTests
    {
        [Fact]
        public void AStatementOnAMissingTableReachesTheCatchWithTheServersMessage()
        {
            // Adds eight hex digits from a fresh GUID, so the name, for example "Missing3f9a1c07",
            // matches no real table and the server reports it as an invalid object.
            string table = "Missing" + Guid.NewGuid().ToString("N").Substring(0, 8);
            System.Data.DataTable result = null;
            var shown = MessageBoxes.Capture(() => result = GlobalProcedures.GetDataTable("SELECT * FROM " + table));
            string text = Assert.Single(shown);
            Assert.StartsWith("Error:", text);
            Assert.Contains("Invalid object name '" + table + "'.", text);
            Assert.Contains("SqlConnection.OnError (System.Data.SqlClient.SqlException", text);
            Assert.Equal(0, result.Rows.Count);
        }
    }
}

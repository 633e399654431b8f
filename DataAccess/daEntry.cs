/*
 * Persists and reads double-entry journal entries held as a header row in JournalEntryHeader and
 * its detail lines in JournalEntryDetails, using one new SQL connection per call. SaveEntry either
 * inserts a header and bulk-copies its lines, or updates the header and replaces every line,
 * inside one transaction. GetEntry loads a header and its lines into the instance properties,
 * while the two navigation methods step through entries in date-then-ID order. The cleared-status
 * methods stamp or clear ClearedDate on one entry or on a date range. Every method reports
 * failures in a message box instead of throwing to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess
{
    public class daEntry
    {
        /// <summary>
        /// Filled by GetEntry from the header row; SaveEntry takes its values as parameters and
        /// never reads these properties.
        /// </summary>
        private DateTime _entryDate;
        public DateTime EntryDate
        {
            get { return _entryDate; }
            set { _entryDate = value; }
        }

        private string _entryDescription;
        public string EntryDescription
        {
            get { return _entryDescription; }
            set { _entryDescription = value; }
        }

        /// <summary>
        /// GetEntry fills this with the columns EntryID, LedgerAccountID, Amount, Memo and
        /// ControlID. SaveEntry's input table is read by different column names (Account, Amount,
        /// Memo, Control), so this table cannot be passed back to it as it stands.
        /// </summary>
        private DataTable _entryDetails;
        public DataTable EntryDetails
        {
            get { return _entryDetails; }
            set { _entryDetails = value; }
        }

        public daEntry()
        { }

        /// <summary>
        /// entryDetails must have Account, Amount, Memo and Control columns. Neither branch
        /// rethrows, so the method returns normally whether or not anything was committed; the only
        /// sign of failure is a message box.
        /// </summary>
        public void SaveEntry(int entryID, DateTime entryDate, string entryDescription, DataTable entryDetails)
        {
            // Could be a new or existing entry.  Use entryID to figure out
            // New: ID = 0
            // Existing:  ID <> 0
            if (entryID == 0)
            {
                // Saving a new entry
                DateTime tagCheck = DateTime.Now;
                // SCOPE_IDENTITY in the same batch returns the identity of the header just
                // inserted, and it is passed back through the output parameter @EntryID. The Tag
                // column is written with the local time of the save.
                string query = @"INSERT INTO JournalEntryHeader  
                (EntryDate, EntryDescription, Tag)
                VALUES
                (@EntryDate, @EntryDescription, @Tag)
                SET @EntryID = SCOPE_IDENTITY()";

                SqlConnection cnn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    cnn.Open();
                    // Both the header insert and the bulk copy below are enlisted in this
                    // transaction, so a failure in either one leaves neither the header nor any of
                    // its lines in the database.
                    SqlTransaction trn = cnn.BeginTransaction();
                    SqlCommand cmd = new SqlCommand(query, cnn);
                    cmd.Transaction = trn;
                    try
                    {
                        SqlParameter idParam = new SqlParameter("@EntryID", SqlDbType.Int);
                        idParam.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(idParam);
                        cmd.Parameters.AddWithValue("@EntryDate", entryDate);
                        // Only this insert path passes the description through UtilityCode.Left
                        // with 50; the update path writes the description unchanged.
                        cmd.Parameters.AddWithValue("@EntryDescription", Pelbeza.UtilityCode.Left(entryDescription, 50));
                        cmd.Parameters.AddWithValue("@Tag", tagCheck);
                        cmd.ExecuteNonQuery();
                        // Now get the entryID
                        entryID = (int)idParam.Value;

                        // The staging table for the bulk copy. Here ControlID is typed string,
                        // whereas the update path types it int; either way it receives an int from
                        // ToInt32.
                        DataTable values = new DataTable();
                        values.Columns.Add("EntryID", typeof(int));
                        values.Columns.Add("LedgerAccountID", typeof(int));
                        values.Columns.Add("Amount", typeof(decimal));
                        values.Columns.Add("Memo", typeof(string));
                        values.Columns.Add("ControlID", typeof(string));

                        // Save the entry details
                        for (int i = 0; i <= entryDetails.Rows.Count - 1; i++)
                        {
                            // we only save records that have a value in the amount...but we've already
                            // checked that the amounts are balanced when verifying the entry.
                            if (Pelbeza.NullHandler.MyToString(entryDetails.Rows[i]["Amount"]) != "")
                            {
                                // Rows whose Amount is empty are dropped, so a grid with three
                                // lines, one of them blank, stages two rows. Amount is assigned as
                                // text and converted to the decimal column type when it is set;
                                // text that cannot be converted throws and lands in the
                                // transaction catch.
                                DataRow dr = values.NewRow();
                                dr["EntryID"] = entryID;
                                dr["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(entryDetails.Rows[i]["Account"]);
                                dr["Amount"] = entryDetails.Rows[i]["Amount"].ToString();
                                dr["Memo"] = entryDetails.Rows[i]["Memo"].ToString();
                                dr["ControlID"] = Pelbeza.NullHandler.ToInt32(entryDetails.Rows[i]["Control"]);
                                values.Rows.Add(dr);
                            }
                        }

                        // The bulk copy uses the open connection and the transaction, so it needs
                        // no connection of its own and commits or rolls back together with the
                        // header insert.
                        using (SqlBulkCopy bc = new SqlBulkCopy(cnn, SqlBulkCopyOptions.Default, trn))
                        {
                            bc.DestinationTableName = "dbo.JournalEntryDetails";

                            // Mapping by column name lets the staging table keep a column order
                            // that differs from the destination table. The JournalEntryDetails
                            // columns that are not mapped are left to their database defaults.
                            SqlBulkCopyColumnMapping map0 = new SqlBulkCopyColumnMapping("EntryID", "EntryID");
                            bc.ColumnMappings.Add(map0);
                            SqlBulkCopyColumnMapping map1 = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            bc.ColumnMappings.Add(map1);
                            SqlBulkCopyColumnMapping map2 = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            bc.ColumnMappings.Add(map2);
                            SqlBulkCopyColumnMapping map3 = new SqlBulkCopyColumnMapping("Amount", "Amount");
                            bc.ColumnMappings.Add(map3);
                            SqlBulkCopyColumnMapping map4 = new SqlBulkCopyColumnMapping("Memo", "Memo");
                            bc.ColumnMappings.Add(map4);

                            try
                            {
                                bc.WriteToServer(values);
                            }
                            catch (Exception ex)
                            {
                                // This shows the server's message and then rethrows, so the outer
                                // catch still rolls back and shows its own "Transaction failed"
                                // message. The user therefore sees two messages for one failure.
                                System.Windows.Forms.MessageBox.Show(ex.Message);
                                throw;
                            }
                        }

                        trn.Commit();
                    }
                    catch
                    {
                        // Rollback undoes both the header and the detail rows. A failure to open
                        // the connection or to start the transaction does not reach this point; it
                        // is caught by the outer catch instead.
                        trn.Rollback();
                        System.Windows.Forms.MessageBox.Show("Transaction failed");
                    }
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Connection failed");
                }
                finally
                {
                    cnn.Close();
                }
            }
            else
            {
                // Updating an existing entry
                SqlConnection cnn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                {
                    cnn.Open();
                    // The header update, the deletion of the old lines and the re-insert all share
                    // this transaction, so a failed re-insert leaves the old lines in place.
                    SqlTransaction trn = cnn.BeginTransaction();
                    string query = @"UPDATE JournalEntryHeader  
                    SET EntryDate = @EntryDate,
                    EntryDescription = @EntryDescription
                    WHERE EntryID = @EntryID";
                    SqlCommand cmd = new SqlCommand(query, cnn);
                    cmd.Transaction = trn;
                    try
                    {
                        cmd.Parameters.AddWithValue("@EntryID", entryID);
                        cmd.Parameters.AddWithValue("@EntryDate", entryDate);
                        cmd.Parameters.AddWithValue("@EntryDescription", entryDescription);
                        cmd.ExecuteNonQuery();

                        // Now delete existing JournalEntryDetail records
                        query = @"DELETE FROM JournalEntryDetails  
                        WHERE EntryID = @EntryID";
                        // A new command is built so that its parameter list holds only @EntryID.
                        // It must be enlisted in the same transaction, because SqlClient rejects a
                        // command that has no transaction while a local transaction is open on its
                        // connection.
                        cmd = new SqlCommand(query, cnn);
                        cmd.Parameters.AddWithValue("@EntryID", entryID);
                        cmd.Transaction = trn;
                        cmd.ExecuteNonQuery();

                        // The lines are replaced wholesale rather than matched one by one: every
                        // stored line for the entry is deleted above and every non-empty line in
                        // entryDetails is inserted again.
                        DataTable values = new DataTable();
                        values.Columns.Add("EntryID", typeof(int));
                        values.Columns.Add("LedgerAccountID", typeof(int));
                        values.Columns.Add("Amount", typeof(decimal));
                        values.Columns.Add("Memo", typeof(string));
                        values.Columns.Add("ControlID", typeof(int));

                        // Save the entry details
                        for (int i = 0; i <= entryDetails.Rows.Count - 1; i++)
                        {
                            // we only save records that have a value in the amount...but we've already
                            // checked that the amounts are balanced when verifying the entry.
                            if (Pelbeza.NullHandler.MyToString(entryDetails.Rows[i]["Amount"]) != "")
                            {
                                DataRow dr = values.NewRow();
                                dr["EntryID"] = entryID;
                                dr["LedgerAccountID"] = Pelbeza.NullHandler.ToInt32(entryDetails.Rows[i]["Account"]);
                                dr["Amount"] = entryDetails.Rows[i]["Amount"].ToString();
                                dr["Memo"] = entryDetails.Rows[i]["Memo"].ToString();
                                dr["ControlID"] = Pelbeza.NullHandler.ToInt32(entryDetails.Rows[i]["Control"]);
                                values.Rows.Add(dr);
                            }
                        }
                        // Transfer the DataTable to the SQL

                        using (SqlBulkCopy bc = new SqlBulkCopy(cnn, SqlBulkCopyOptions.Default, trn))
                        {
                            bc.DestinationTableName = "dbo.JournalEntryDetails";

                            SqlBulkCopyColumnMapping map0 = new SqlBulkCopyColumnMapping("EntryID", "EntryID");
                            bc.ColumnMappings.Add(map0);
                            SqlBulkCopyColumnMapping map1 = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                            bc.ColumnMappings.Add(map1);
                            SqlBulkCopyColumnMapping map2 = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                            bc.ColumnMappings.Add(map2);
                            SqlBulkCopyColumnMapping map3 = new SqlBulkCopyColumnMapping("Amount", "Amount");
                            bc.ColumnMappings.Add(map3);
                            SqlBulkCopyColumnMapping map4 = new SqlBulkCopyColumnMapping("Memo", "Memo");
                            bc.ColumnMappings.Add(map4);

                            // Unlike the insert path there is no inner catch, so a bulk copy
                            // failure goes straight to the rollback and a single "Transaction
                            // failed" message.
                            bc.WriteToServer(values);
                        }

                        trn.Commit();
                    }
                    catch
                    {
                        trn.Rollback();
                        System.Windows.Forms.MessageBox.Show("Transaction failed");
                    }
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Connection failed");
                }
                finally
                {
                    cnn.Close();
                }
            }
        }

        /// <summary>
        /// Returns the entry that comes before currentID when entries are ordered by date and then
        /// by ID. thisDate must be currentID's own date, because rows later than it are filtered
        /// out. If currentID is not found, or it is the earliest entry, the result is 0.
        /// </summary>
        public int GetPreviousEntryID(int currentID, DateTime thisDate)
        {
            int thisID = 0;

            string query;
            // get the previous EntryID before the currentID
            bool matched = false;
            if (currentID == 0)
            {
                // With currentID 0 the descending order puts the latest entry first, and matched
                // is already true, so that first row is returned. If the table is empty, the
                // result stays 0.
                query = @"SELECT EntryID, EntryDate FROM JournalEntryHeader ORDER BY EntryDate DESC, EntryID DESC";
                matched = true;  // use the last record in the list, if not a match, returns the ID = 0
            }
            else
            {
                query = @"SELECT EntryID, EntryDate FROM JournalEntryHeader WHERE EntryDate <= @EntryDate ORDER BY EntryDate DESC, EntryID DESC";
            }

            SqlConnection cnn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            
            try 
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(query, cnn);
                // The parameter is added in both cases; the query for currentID 0 simply does not
                // reference it.
                cmd.Parameters.AddWithValue("@EntryDate", thisDate);
                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    if (matched)
                    {
                        thisID = Pelbeza.NullHandler.ToInt32(dr["EntryID"]);
                        break;
                    }
                    else
                    {
                        // The scan walks the rows newest first until it reaches currentID, and the
                        // row after it is returned. For example, with (4, Jan 2), (5, Jan 3) and
                        // (7, Jan 3), current 7 dated Jan 3 reads the rows in the order 7, 5, 4
                        // and returns 5.
                        if (Pelbeza.NullHandler.ToInt32(dr["EntryID"]) == currentID)
                            matched = true;
                    }
                }
                dr.Close();
                        }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            return thisID;
        }

        /// <summary>
        /// Returns the first entry after currentID in date-then-ID order, or 0.
        /// </summary>
        public int GetNextEntryID(int currentID, DateTime thisDate)
        {
            int thisID = 0;

            if (currentID != 0)
            {  // 0 is a new record  (No ID available yet without saving)
                // The OR clause breaks ties between entries on the same date by ID. With (5, Jan
                // 3), (7, Jan 3) and (9, Jan 4), current 5 dated Jan 3 matches rows 7 and 9, and
                // the ascending order puts 7 first.
                string query = @"SELECT EntryID FROM JournalEntryHeader 
                                    WHERE EntryDate > @EntryDate 
                                    OR (EntryDate = @EntryDate AND EntryID > @EntryID)
                                    ORDER BY EntryDate, EntryID";
                
                SqlConnection cnn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try 
                {
                    cnn.Open();
                    SqlCommand cmd = new SqlCommand(query, cnn);
                    cmd.Parameters.AddWithValue("@EntryID", currentID);
                    cmd.Parameters.AddWithValue("@EntryDate", thisDate);
                    // ExecuteScalar takes the EntryID from the first row only. When there is no
                    // later entry it returns null, and the value returned then comes from
                    // NullHandler.ToInt32.
                    thisID = Pelbeza.NullHandler.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnn.Close();
                }
            }

            return thisID;
        }

        /// <summary>
        /// Removes the header and all of its lines in one transaction; if either delete fails, both
        /// are rolled back and the message is shown.
        /// </summary>
        public void DeleteEntry(int thisID)
        {
            SqlConnection cnn = null;
            SqlTransaction trn = null;
            try
            {
                string query = @"DELETE FROM JournalEntryHeader WHERE EntryID = @EntryID";
                cnn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                cnn.Open();
                trn = cnn.BeginTransaction();
                SqlCommand cmd = new SqlCommand(query, cnn, trn);
                cmd.Parameters.AddWithValue("@EntryID", thisID);
                cmd.ExecuteNonQuery();

                query = @"DELETE FROM JournalEntryDetails  
                        WHERE EntryID = @EntryID";
                cmd = new SqlCommand(query, cnn, trn);
                cmd.Parameters.AddWithValue("@EntryID", thisID);
                cmd.ExecuteNonQuery();

                trn.Commit();
            }
            catch (Exception ex)
            {
                // trn is still null if the connection or BeginTransaction fails, so rollback is
                // attempted only once a transaction exists.
                if (trn != null)
                    trn.Rollback();
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally 
            {
                cnn.Close();
            }

        }

        /// <summary>
        /// Loads one entry into EntryDate, EntryDescription and EntryDetails. If no header row
        /// exists, Read returns false and the indexer then throws; the message is shown and the
        /// three properties keep their previous values.
        /// </summary>
        public void GetEntry(int entryID)
        {
            SqlConnection cnn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                string query = @"SELECT EntryDate, EntryDescription FROM JournalEntryHeader 
                WHERE EntryID = @EntryID";
                SqlCommand cmd = new SqlCommand(query, cnn);
                cmd.Parameters.AddWithValue("@EntryID", entryID);
                SqlDataReader dr = cmd.ExecuteReader();
                dr.Read();
                this._entryDate = Pelbeza.NullHandler.ToDateMin(dr["EntryDate"]);
                this._entryDescription = dr["EntryDescription"].ToString();
                // The first reader must be closed before the command runs again, since the same
                // connection can have only one open reader at a time.
                dr.Close();

                // setup JournalEntryDetail columns
                this._entryDetails = new DataTable();
                this._entryDetails.Columns.Add("EntryID", typeof(int));
                this._entryDetails.Columns.Add("LedgerAccountID", typeof(int));
                this._entryDetails.Columns.Add("Amount", typeof(decimal));
                this._entryDetails.Columns.Add("Memo", typeof(string));
                this._entryDetails.Columns.Add("ControlID", typeof(int));

                // get journal entry details
                query = @"SELECT * FROM JournalEntryDetails WHERE EntryID = @EntryID";
                // The command is reused with only its text changed, so the @EntryID parameter
                // added earlier still applies to this query.
                cmd.CommandText = query;
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    DataRow dRow = _entryDetails.NewRow();
                    // Database values, including DBNull, are copied as they stand into the typed
                    // columns.
                    dRow["EntryID"] = dr["EntryID"];
                    dRow["LedgerAccountID"] = dr["LedgerAccountID"];
                    dRow["Amount"] = dr["Amount"];
                    dRow["Memo"] = dr["Memo"];
                    dRow["ControlID"] = dr["ControlID"];
                    this._entryDetails.Rows.Add(dRow);
                }
                dr.Close();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally 
            {
                cnn.Close();
            }
        }

        public void UpdateClearedStatus(bool status, int entryID, DateTime clearedDate)
        {
            SqlConnection cnn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                string query;
                if (status == true)
                {
                    query = @"UPDATE JournalEntryHeader SET ClearedDate = @ClearedDate 
                                WHERE EntryID = @EntryID";
                }
                else
                {
                    query = @"UPDATE JournalEntryHeader SET ClearedDate = NULL 
                                WHERE EntryID = @EntryID";
                }
                SqlCommand cmd = new SqlCommand(query, cnn);
                cmd.Parameters.AddWithValue("@ClearedDate", clearedDate);
                cmd.Parameters.AddWithValue("@EntryID", entryID);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }
        }

        /// <summary>
        /// BETWEEN includes both ends, so entries dated on startDate and on endDate are affected.
        /// Marking sets ClearedDate to endDate for every entry in the range, and unmarking clears
        /// it for every entry in the range, whatever their earlier state.
        /// </summary>
        public void MarkAll(DateTime startDate, DateTime endDate, bool status)
        {
            SqlConnection cnn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                cnn.Open();
                string query;
                if (status == true)
                {
                    query = @"UPDATE JournalEntryHeader SET ClearedDate = @EndDate 
                                WHERE EntryDate BETWEEN @StartDate AND @EndDate";
                }
                else
                {
                    query = @"UPDATE JournalEntryHeader SET ClearedDate = NULL 
                                WHERE EntryDate BETWEEN @StartDate AND @EndDate";
                }
                SqlCommand cmd = new SqlCommand(query, cnn);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                cnn.Close();
            }
        }
    }
}

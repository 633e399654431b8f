/*
 * Reads and writes rows of the FeeDefaults table, where each row is a named fee set: a NewPlate
 * value plus ten state fees and ten dealer fees, each fee with a description and an amount.
 * GetDefaultInfo copies one row into the private fields and sums the twenty amounts into
 * TotalFees. Callers then read or change those fields through the properties and call Save, which
 * writes them back over the row with the given FeeSetID. The other methods each answer one lookup
 * straight from the table: the ID for a description and the reverse, whether a description exists,
 * a freshly summed total, the NewPlate value, and a list of all sets. Four methods take their
 * connection from the base class and close it themselves. The other four build a connection from
 * UtilityCode's connection string and show any failure inside their try block in a message box
 * instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// Holds one fee set in memory as plain fields. The fields are only filled from the database by
    /// GetDefaultInfo, and only written back by Save, so the instance is the shared state between
    /// those two calls.
    /// </summary>
    public class daFeeDefaults : daBase
    {
        /// <summary>
        /// Loaded from and saved to the NewPlate column as an int. IsNewPlate reads the same column
        /// directly without touching this field.
        /// </summary>
        private int _newPlate;
        /// <summary>
        /// GetDefaultInfo never sets this field, so after a load it keeps whatever the caller last
        /// assigned. Save still writes it into the row's FeeSetDescription column, so assign it
        /// before saving.
        /// </summary>
        private string _feeSetDescription;

        /// <summary>
        /// The ten state fee labels map one-to-one onto the StateFee1Description to
        /// StateFee10Description columns, by number.
        /// </summary>
        private string _stateFee1Description;
        private string _stateFee2Description;
        private string _stateFee3Description;
        private string _stateFee4Description;
        private string _stateFee5Description;
        private string _stateFee6Description;
        private string _stateFee7Description;
        private string _stateFee8Description;
        private string _stateFee9Description;
        private string _stateFee10Description;

        /// <summary>
        /// The ten dealer fee labels map onto the DealerFee1Description to DealerFee10Description
        /// columns, by number, just like the state labels.
        /// </summary>
        private string _dealerFee1Description;
        private string _dealerFee2Description;
        private string _dealerFee3Description;
        private string _dealerFee4Description;
        private string _dealerFee5Description;
        private string _dealerFee6Description;
        private string _dealerFee7Description;
        private string _dealerFee8Description;
        private string _dealerFee9Description;
        private string _dealerFee10Description;

        /// <summary>
        /// The state amounts are decimal, so the sum in GetDefaultInfo has no binary rounding drift
        /// on currency values.
        /// </summary>
        private decimal _stateFee1Amount;
        private decimal _stateFee2Amount;
        private decimal _stateFee3Amount;
        private decimal _stateFee4Amount;
        private decimal _stateFee5Amount;
        private decimal _stateFee6Amount;
        private decimal _stateFee7Amount;
        private decimal _stateFee8Amount;
        private decimal _stateFee9Amount;
        private decimal _stateFee10Amount;

        /// <summary>
        /// The dealer amounts are added into the same total as the state amounts. The total does
        /// not keep separate state and dealer subtotals.
        /// </summary>
        private decimal _dealerFee1Amount;
        private decimal _dealerFee2Amount;
        private decimal _dealerFee3Amount;
        private decimal _dealerFee4Amount;
        private decimal _dealerFee5Amount;
        private decimal _dealerFee6Amount;
        private decimal _dealerFee7Amount;
        private decimal _dealerFee8Amount;
        private decimal _dealerFee9Amount;
        private decimal _dealerFee10Amount;

        /// <summary>
        /// Derived from the twenty amount fields only when GetDefaultInfo finds a row. Changing an
        /// amount through its property does not update this total, and Save does not store it.
        /// </summary>
        private decimal _totalFees;

        #region Public Properties
        public int NewPlate
        {
            get { return _newPlate; }
            set { _newPlate = value; }
        }

        public string FeeSetDescription
        {
            get { return _feeSetDescription; }
            set { _feeSetDescription = value; }
        }

        public string StateFee1Description
        {
            get { return _stateFee1Description; }
            set { _stateFee1Description = value; }
        }

        public string StateFee2Description
        {
            get { return _stateFee2Description; }
            set { _stateFee2Description = value; }
        }

        public string StateFee3Description
        {
            get { return _stateFee3Description; }
            set { _stateFee3Description = value; }
        }

        public string StateFee4Description
        {
            get { return _stateFee4Description; }
            set { _stateFee4Description = value; }
        }

        public string StateFee5Description
        {
            get { return _stateFee5Description; }
            set { _stateFee5Description = value; }
        }

        public string StateFee6Description
        {
            get { return _stateFee6Description; }
            set { _stateFee6Description = value; }
        }

        public string StateFee7Description
        {
            get { return _stateFee7Description; }
            set { _stateFee7Description = value; }
        }

        public string StateFee8Description
        {
            get { return _stateFee8Description; }
            set { _stateFee8Description = value; }
        }

        public string StateFee9Description
        {
            get { return _stateFee9Description; }
            set { _stateFee9Description = value; }
        }

        public string StateFee10Description
        {
            get { return _stateFee10Description; }
            set { _stateFee10Description = value; }
        }

        public string DealerFee1Description
        {
            get { return _dealerFee1Description; }
            set { _dealerFee1Description = value; }
        }

        public string DealerFee2Description
        {
            get { return _dealerFee2Description; }
            set { _dealerFee2Description = value; }
        }

        public string DealerFee3Description
        {
            get { return _dealerFee3Description; }
            set { _dealerFee3Description = value; }
        }

        public string DealerFee4Description
        {
            get { return _dealerFee4Description; }
            set { _dealerFee4Description = value; }
        }

        public string DealerFee5Description
        {
            get { return _dealerFee5Description; }
            set { _dealerFee5Description = value; }
        }

        public string DealerFee6Description
        {
            get { return _dealerFee6Description; }
            set { _dealerFee6Description = value; }
        }

        public string DealerFee7Description
        {
            get { return _dealerFee7Description; }
            set { _dealerFee7Description = value; }
        }

        public string DealerFee8Description
        {
            get { return _dealerFee8Description; }
            set { _dealerFee8Description = value; }
        }

        public string DealerFee9Description
        {
            get { return _dealerFee9Description; }
            set { _dealerFee9Description = value; }
        }

        public string DealerFee10Description
        {
            get { return _dealerFee10Description; }
            set { _dealerFee10Description = value; }
        }

        public decimal StateFee1Amount
        {
            get { return _stateFee1Amount; }
            set { _stateFee1Amount = value; }
        }

        public decimal StateFee2Amount
        {
            get { return _stateFee2Amount; }
            set { _stateFee2Amount = value; }
        }

        public decimal StateFee3Amount
        {
            get { return _stateFee3Amount; }
            set { _stateFee3Amount = value; }
        }

        public decimal StateFee4Amount
        {
            get { return _stateFee4Amount; }
            set { _stateFee4Amount = value; }
        }

        public decimal StateFee5Amount
        {
            get { return _stateFee5Amount; }
            set { _stateFee5Amount = value; }
        }

        public decimal StateFee6Amount
        {
            get { return _stateFee6Amount; }
            set { _stateFee6Amount = value; }
        }

        public decimal StateFee7Amount
        {
            get { return _stateFee7Amount; }
            set { _stateFee7Amount = value; }
        }

        public decimal StateFee8Amount
        {
            get { return _stateFee8Amount; }
            set { _stateFee8Amount = value; }
        }

        public decimal StateFee9Amount
        {
            get { return _stateFee9Amount; }
            set { _stateFee9Amount = value; }
        }

        public decimal StateFee10Amount
        {
            get { return _stateFee10Amount; }
            set { _stateFee10Amount = value; }
        }

        public decimal DealerFee1Amount
        {
            get { return _dealerFee1Amount; }
            set { _dealerFee1Amount = value; }
        }

        public decimal DealerFee2Amount
        {
            get { return _dealerFee2Amount; }
            set { _dealerFee2Amount = value; }
        }

        public decimal DealerFee3Amount
        {
            get { return _dealerFee3Amount; }
            set { _dealerFee3Amount = value; }
        }

        public decimal DealerFee4Amount
        {
            get { return _dealerFee4Amount; }
            set { _dealerFee4Amount = value; }
        }

        public decimal DealerFee5Amount
        {
            get { return _dealerFee5Amount; }
            set { _dealerFee5Amount = value; }
        }

        public decimal DealerFee6Amount
        {
            get { return _dealerFee6Amount; }
            set { _dealerFee6Amount = value; }
        }

        public decimal DealerFee7Amount
        {
            get { return _dealerFee7Amount; }
            set { _dealerFee7Amount = value; }
        }

        public decimal DealerFee8Amount
        {
            get { return _dealerFee8Amount; }
            set { _dealerFee8Amount = value; }
        }

        public decimal DealerFee9Amount
        {
            get { return _dealerFee9Amount; }
            set { _dealerFee9Amount = value; }
        }

        public decimal DealerFee10Amount
        {
            get { return _dealerFee10Amount; }
            set { _dealerFee10Amount = value; }
        }

        /// <summary>
        /// The setter overwrites the computed sum with no check against the twenty amounts.
        /// GetTotalFees offers a separate total read straight from the database.
        /// </summary>
        public decimal TotalFees
        {
            get { return _totalFees; }
            set { _totalFees = value; }
        }
        #endregion


        /// <summary>
        /// The constructor does no work. Amounts start at zero, descriptions start as null and
        /// NewPlate starts at 0 until GetDefaultInfo or the setters fill them.
        /// </summary>
        public daFeeDefaults()
        {
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first matching row. If two sets share a
        /// description, which ID comes back is up to the database, because the query has no ORDER
        /// BY.
        /// </summary>
        public int GetFeeSetID(string feeSetDescription)
        {
            int feeSetID;

            string sql = "SELECT FeeSetID FROM FeeDefaults WHERE FeeSetDescription = @FeeSetDescription";
            // The connection comes from the base class and is used with no Open call here. It is
            // closed at the end of this method, so each call costs one connection round trip.
            SqlConnection cn = GetConnection();
            SqlCommand cmd = new SqlCommand(sql, cn);
            // A parameter, not string concatenation, carries the description, so quotes in the
            // text cannot change the SQL. The match follows the column's collation for case and
            // trailing spaces.
            cmd.Parameters.AddWithValue("@FeeSetDescription", feeSetDescription);
            // The scalar result passes through NullHandler.ToInt32 before it is stored, so the raw
            // object from ExecuteScalar never reaches the caller.
            feeSetID = NullHandler.ToInt32(cmd.ExecuteScalar());
            cmd.Dispose();
            cn.Close();

            return feeSetID;
        }

        /// <summary>
        /// The inverse of GetFeeSetID: an ID lookup that returns the description text through
        /// NullHandler.MyToString.
        /// </summary>
        public string GetFeeSetDescription(int feeSetID)
        {
            string feeSetDescription;

            string sql = "SELECT FeeSetDescription FROM FeeDefaults WHERE FeeSetID = @FeeSetID";
            SqlConnection cn = GetConnection();
            SqlCommand cmd = new SqlCommand(sql, cn);
            cmd.Parameters.AddWithValue("@FeeSetID", feeSetID);
            feeSetDescription = NullHandler.MyToString(cmd.ExecuteScalar());
            cmd.Dispose();
            cn.Close();

            return feeSetDescription;
        }

        /// <summary>
        /// The argument is matched against FeeSetID, so pass a set's ID, such as one from
        /// GetFeeSetID or from the FeeSetID column of GetFeeDefaults. This loads the row into the
        /// fields and recomputes TotalFees.
        /// </summary>
        public void GetDefaultInfo(int defaultType)
        {
            // SELECT * is read by column name below, so column order in the table does not matter,
            // but every named column must exist or the indexer throws.
            string sql = @"SELECT * FROM FeeDefaults WHERE [FeeSetID] = @FeeSetID";
            SqlConnection cn = GetConnection();
            SqlCommand cmd = new SqlCommand(sql, cn);
            cmd.Parameters.AddWithValue("@FeeSetID", defaultType);
            SqlDataReader rsDefaults = cmd.ExecuteReader();

            // Only the first matching row is read. If no row matches, every field keeps its
            // earlier value, including TotalFees, and nothing signals the miss to the caller.
            if (rsDefaults.Read())
            {
                // Each description goes through MyToString and each amount through ToDecimal, so
                // the fields hold converted values rather than raw reader objects.
                _stateFee1Description = NullHandler.MyToString(rsDefaults["StateFee1Description"]);
                _stateFee1Amount = NullHandler.ToDecimal(rsDefaults["StateFee1Amount"]);
                _stateFee2Description = NullHandler.MyToString(rsDefaults["StateFee2Description"]);
                _stateFee2Amount = NullHandler.ToDecimal(rsDefaults["StateFee2Amount"]);
                _stateFee3Description = NullHandler.MyToString(rsDefaults["StateFee3Description"]);
                _stateFee3Amount = NullHandler.ToDecimal(rsDefaults["StateFee3Amount"]);
                _stateFee4Description = NullHandler.MyToString(rsDefaults["StateFee4Description"]);
                _stateFee4Amount = NullHandler.ToDecimal(rsDefaults["StateFee4Amount"]);
                _stateFee5Description = NullHandler.MyToString(rsDefaults["StateFee5Description"]);
                _stateFee5Amount = NullHandler.ToDecimal(rsDefaults["StateFee5Amount"]);
                _stateFee6Description = NullHandler.MyToString(rsDefaults["StateFee6Description"]);
                _stateFee6Amount = NullHandler.ToDecimal(rsDefaults["StateFee6Amount"]);
                _stateFee7Description = NullHandler.MyToString(rsDefaults["StateFee7Description"]);
                _stateFee7Amount = NullHandler.ToDecimal(rsDefaults["StateFee7Amount"]);
                _stateFee8Description = NullHandler.MyToString(rsDefaults["StateFee8Description"]);
                _stateFee8Amount = NullHandler.ToDecimal(rsDefaults["StateFee8Amount"]);
                _stateFee9Description = NullHandler.MyToString(rsDefaults["StateFee9Description"]);
                _stateFee9Amount = NullHandler.ToDecimal(rsDefaults["StateFee9Amount"]);
                _stateFee10Description = NullHandler.MyToString(rsDefaults["StateFee10Description"]);
                _stateFee10Amount = NullHandler.ToDecimal(rsDefaults["StateFee10Amount"]);

                _dealerFee1Description = NullHandler.MyToString(rsDefaults["DealerFee1Description"]);
                _dealerFee1Amount = NullHandler.ToDecimal(rsDefaults["DealerFee1Amount"]);
                _dealerFee2Description = NullHandler.MyToString(rsDefaults["DealerFee2Description"]);
                _dealerFee2Amount = NullHandler.ToDecimal(rsDefaults["DealerFee2Amount"]);
                _dealerFee3Description = NullHandler.MyToString(rsDefaults["DealerFee3Description"]);
                _dealerFee3Amount = NullHandler.ToDecimal(rsDefaults["DealerFee3Amount"]);
                _dealerFee4Description = NullHandler.MyToString(rsDefaults["DealerFee4Description"]);
                _dealerFee4Amount = NullHandler.ToDecimal(rsDefaults["DealerFee4Amount"]);
                _dealerFee5Description = NullHandler.MyToString(rsDefaults["DealerFee5Description"]);
                _dealerFee5Amount = NullHandler.ToDecimal(rsDefaults["DealerFee5Amount"]);
                _dealerFee6Description = NullHandler.MyToString(rsDefaults["DealerFee6Description"]);
                _dealerFee6Amount = NullHandler.ToDecimal(rsDefaults["DealerFee6Amount"]);
                _dealerFee7Description = NullHandler.MyToString(rsDefaults["DealerFee7Description"]);
                _dealerFee7Amount = NullHandler.ToDecimal(rsDefaults["DealerFee7Amount"]);
                _dealerFee8Description = NullHandler.MyToString(rsDefaults["DealerFee8Description"]);
                _dealerFee8Amount = NullHandler.ToDecimal(rsDefaults["DealerFee8Amount"]);
                _dealerFee9Description = NullHandler.MyToString(rsDefaults["DealerFee9Description"]);
                _dealerFee9Amount = NullHandler.ToDecimal(rsDefaults["DealerFee9Amount"]);
                _dealerFee10Description = NullHandler.MyToString(rsDefaults["DealerFee10Description"]);
                _dealerFee10Amount = NullHandler.ToDecimal(rsDefaults["DealerFee10Amount"]);

                // NewPlate is read last and is not part of the total.
                _newPlate = NullHandler.ToInt32(rsDefaults["NewPlate"]);

                // The total covers all twenty amounts. For example, StateFee1 45.50, StateFee2
                // 12.00, DealerFee1 199.00 and the other seventeen at 0 give 45.50 + 12.00 +
                // 199.00 = 256.50.
                _totalFees = _stateFee1Amount + _stateFee2Amount 
                    + _stateFee3Amount + _stateFee4Amount
                    + _stateFee5Amount + _stateFee6Amount
                    + _stateFee7Amount + _stateFee8Amount
                    + _stateFee9Amount + _stateFee10Amount
                    + _dealerFee1Amount + _dealerFee2Amount
                    + _dealerFee3Amount + _dealerFee4Amount
                    + _dealerFee5Amount + _dealerFee6Amount
                    + _dealerFee7Amount + _dealerFee8Amount
                    + _dealerFee9Amount + _dealerFee10Amount;
            }

            // The reader and connection are closed here, whether or not a row was found.
            rsDefaults.Close();
            cn.Close();
        }

        /// <summary>
        /// Builds a two-column table of every fee set, ordered by FeeSetID, which suits a list
        /// control bound by ID and description. An empty FeeDefaults table yields an empty table
        /// with the columns still defined.
        /// </summary>
        public DataTable GetFeeDefaults()
        {
            DataTable rsFeeDefaults = new DataTable();
            // The columns are added before any query runs, so callers get the schema even when the
            // query fails and no rows are added.
            rsFeeDefaults.Columns.Add("FeeSetID",typeof(int));
            rsFeeDefaults.Columns.Add("FeeSetDescription",typeof(string));

            string sql = "SELECT FeeSetID, FeeSetDescription FROM FeeDefaults ORDER BY FeeSetID";

            // This method opens its own connection from UtilityCode rather than using the base
            // class's, so the try/finally below controls when it closes.
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The ID goes through NullHandler.ToInt32, while the description uses plain
                    // ToString. A NULL description becomes the text of DBNull rather than going
                    // through MyToString.
                    DataRow newRow = rsFeeDefaults.NewRow();
                    newRow["FeeSetID"] = NullHandler.ToInt32(reader["FeeSetID"]);
                    newRow["FeeSetDescription"] = reader["FeeSetDescription"].ToString();
                    rsFeeDefaults.Rows.Add(newRow);
                }
                // Closing the reader only happens on success. On an exception the finally block
                // still closes the connection.
                reader.Close();
            }
            catch (Exception E)
            {
                // Errors are shown to the user and swallowed, so the caller gets the rows added
                // before the failure, possibly none, with no exception.
                MessageBox.Show(E.Message);
            }
            finally
            {
                cn.Close();
            }

            return rsFeeDefaults;
        }

        /// <summary>
        /// Answers whether any row already uses the description, by counting matches so that
        /// duplicates also count as found.
        /// </summary>
        public Boolean FoundFeeSetDescription(string description)
        {
            // The result starts as true and only becomes false when the count is exactly 0. If the
            // query fails, the message box is shown and true is returned, so the description reads
            // as taken.
            Boolean foundDescription = true;

            string sql = "SELECT COUNT(*) FROM FeeDefaults WHERE FeeSetDescription = @Description";

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);
                cmd.Parameters.AddWithValue("@Description", description);
                // COUNT(*) always returns one row, so the scalar is a number even when nothing
                // matches. For example, two rows named the same give 2, which stays true.
                if (NullHandler.ToInt32(cmd.ExecuteScalar()) == 0)
                    foundDescription = false;
                cmd.Dispose();
            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message);
            }
            finally
            {
                cn.Close();
            }

            return foundDescription;
        }

        /// <summary>
        /// Writes every field of this instance over the existing row with the given FeeSetID. It is
        /// an UPDATE only: when no row has that ID, zero rows change, no row is inserted, and the
        /// affected count is ignored.
        /// </summary>
        public void Save(int feeSetID)
        {
            // The verbatim string lets the statement span lines. Each @name here must match a
            // parameter added below, or SQL Server reports a missing parameter.
            string sql = @"UPDATE FeeDefaults SET 
                          FeeSetDescription = @FeeSetDescription,
                          NewPlate = @NewPlate,  
                          StateFee1Description = @StateFee1Description,
                          StateFee1Amount = @StateFee1Amount,
                          StateFee2Description = @StateFee2Description,
                          StateFee2Amount = @StateFee2Amount,
                          StateFee3Description = @StateFee3Description,
                          StateFee3Amount = @StateFee3Amount,
                          StateFee4Description = @StateFee4Description,
                          StateFee4Amount = @StateFee4Amount,
                          StateFee5Description = @StateFee5Description,
                          StateFee5Amount = @StateFee5Amount,
                          StateFee6Description = @StateFee6Description,
                          StateFee6Amount = @StateFee6Amount,
                          StateFee7Description = @StateFee7Description,
                          StateFee7Amount = @StateFee7Amount,
                          StateFee8Description = @StateFee8Description,
                          StateFee8Amount = @StateFee8Amount,
                          StateFee9Description = @StateFee9Description,
                          StateFee9Amount = @StateFee9Amount,
                          StateFee10Description = @StateFee10Description,
                          StateFee10Amount = @StateFee10Amount,
                          DealerFee1Description = @DealerFee1Description,
                          DealerFee1Amount = @DealerFee1Amount,
                          DealerFee2Description = @DealerFee2Description,
                          DealerFee2Amount = @DealerFee2Amount,
                          DealerFee3Description = @DealerFee3Description,
                          DealerFee3Amount = @DealerFee3Amount,
                          DealerFee4Description = @DealerFee4Description,
                          DealerFee4Amount = @DealerFee4Amount,
                          DealerFee5Description = @DealerFee5Description,
                          DealerFee5Amount = @DealerFee5Amount,
                          DealerFee6Description = @DealerFee6Description,
                          DealerFee6Amount = @DealerFee6Amount,
                          DealerFee7Description = @DealerFee7Description,
                          DealerFee7Amount = @DealerFee7Amount,
                          DealerFee8Description = @DealerFee8Description,
                          DealerFee8Amount = @DealerFee8Amount,
                          DealerFee9Description = @DealerFee9Description,
                          DealerFee9Amount = @DealerFee9Amount,
                          DealerFee10Description = @DealerFee10Description,
                          DealerFee10Amount = @DealerFee10Amount
                          WHERE FeeSetID = @FeeSetID";

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);
                // SqlClient binds parameters by name, so the order of these AddWithValue calls
                // need not follow the SET list. AddWithValue infers each SQL type from the C#
                // value: decimal for amounts, int for NewPlate and the ID, and nvarchar for text.
                cmd.Parameters.AddWithValue("@FeeSetID", feeSetID);
                // A description field still at C# null is added with no value, which SqlClient
                // treats as a parameter that was not supplied, so every description must be set,
                // for example by GetDefaultInfo, before saving.
                cmd.Parameters.AddWithValue("@FeeSetDescription", _feeSetDescription);
                cmd.Parameters.AddWithValue("@NewPlate", _newPlate);
                cmd.Parameters.AddWithValue("@StateFee1Description", _stateFee1Description);
                cmd.Parameters.AddWithValue("@StateFee1Amount", _stateFee1Amount);
                cmd.Parameters.AddWithValue("@StateFee2Description", _stateFee2Description);
                cmd.Parameters.AddWithValue("@StateFee2Amount", _stateFee2Amount);
                cmd.Parameters.AddWithValue("@StateFee3Description", _stateFee3Description);
                cmd.Parameters.AddWithValue("@StateFee3Amount", _stateFee3Amount);
                cmd.Parameters.AddWithValue("@StateFee4Description", _stateFee4Description);
                cmd.Parameters.AddWithValue("@StateFee4Amount", _stateFee4Amount);
                cmd.Parameters.AddWithValue("@StateFee5Description", _stateFee5Description);
                cmd.Parameters.AddWithValue("@StateFee5Amount", _stateFee5Amount);
                cmd.Parameters.AddWithValue("@StateFee6Description", _stateFee6Description);
                cmd.Parameters.AddWithValue("@StateFee6Amount", _stateFee6Amount);
                cmd.Parameters.AddWithValue("@StateFee7Description", _stateFee7Description);
                cmd.Parameters.AddWithValue("@StateFee7Amount", _stateFee7Amount);
                cmd.Parameters.AddWithValue("@StateFee8Description", _stateFee8Description);
                cmd.Parameters.AddWithValue("@StateFee8Amount", _stateFee8Amount);
                cmd.Parameters.AddWithValue("@StateFee9Description", _stateFee9Description);
                cmd.Parameters.AddWithValue("@StateFee9Amount", _stateFee9Amount);
                cmd.Parameters.AddWithValue("@StateFee10Description", _stateFee10Description);
                cmd.Parameters.AddWithValue("@StateFee10Amount", _stateFee10Amount);
                cmd.Parameters.AddWithValue("@DealerFee1Description", _dealerFee1Description);
                cmd.Parameters.AddWithValue("@DealerFee1Amount", _dealerFee1Amount);
                cmd.Parameters.AddWithValue("@DealerFee2Description", _dealerFee2Description);
                cmd.Parameters.AddWithValue("@DealerFee2Amount", _dealerFee2Amount);
                cmd.Parameters.AddWithValue("@DealerFee3Description", _dealerFee3Description);
                cmd.Parameters.AddWithValue("@DealerFee3Amount", _dealerFee3Amount);
                cmd.Parameters.AddWithValue("@DealerFee4Description", _dealerFee4Description);
                cmd.Parameters.AddWithValue("@DealerFee4Amount", _dealerFee4Amount);
                cmd.Parameters.AddWithValue("@DealerFee5Description", _dealerFee5Description);
                cmd.Parameters.AddWithValue("@DealerFee5Amount", _dealerFee5Amount);
                cmd.Parameters.AddWithValue("@DealerFee6Description", _dealerFee6Description);
                cmd.Parameters.AddWithValue("@DealerFee6Amount", _dealerFee6Amount);
                cmd.Parameters.AddWithValue("@DealerFee7Description", _dealerFee7Description);
                cmd.Parameters.AddWithValue("@DealerFee7Amount", _dealerFee7Amount);
                cmd.Parameters.AddWithValue("@DealerFee8Description", _dealerFee8Description);
                cmd.Parameters.AddWithValue("@DealerFee8Amount", _dealerFee8Amount);
                cmd.Parameters.AddWithValue("@DealerFee9Description", _dealerFee9Description);
                cmd.Parameters.AddWithValue("@DealerFee9Amount", _dealerFee9Amount);
                cmd.Parameters.AddWithValue("@DealerFee10Description", _dealerFee10Description);
                cmd.Parameters.AddWithValue("@DealerFee10Amount", _dealerFee10Amount);
                // The statement runs in one command, so all forty-two columns change together or
                // not at all.
                cmd.ExecuteNonQuery();
            }
            catch (Exception E)
            {
                // A failed save is only reported in a message box. The caller gets no return value
                // or exception to tell success from failure.
                MessageBox.Show(E.Message);
            } 
            finally
            {
                cn.Close();
            }
        }

        /// <summary>
        /// Sums the twenty amounts straight from the database for one set, without touching this
        /// instance's fields. The sum is the same one GetDefaultInfo stores in TotalFees, but it
        /// does not depend on a prior load.
        /// </summary>
        public decimal GetTotalFees(int feeSetID)
        {
            decimal totalFees = 0;             

            string sql = "SELECT * FROM FeeDefaults WHERE FeeSetID = @FeeSetID";
            SqlConnection cn = GetConnection();
            SqlCommand cmd = new SqlCommand(sql, cn);
            cmd.Parameters.AddWithValue("@FeeSetID", feeSetID);
            SqlDataReader rsDefaults = cmd.ExecuteReader();
            // The result of Read is not checked. The indexer calls below assume a row exists for
            // this FeeSetID.
            rsDefaults.Read();

            // The amounts are added in the same state-then-dealer order as in GetDefaultInfo. For
            // example, StateFee3 30.00 and DealerFee2 75.25 with the rest 0 give 105.25.
            totalFees = NullHandler.ToDecimal(rsDefaults["StateFee1Amount"]) 
                + NullHandler.ToDecimal(rsDefaults["StateFee2Amount"])
                + NullHandler.ToDecimal(rsDefaults["StateFee3Amount"])
                + NullHandler.ToDecimal(rsDefaults["StateFee4Amount"])
                + NullHandler.ToDecimal(rsDefaults["StateFee5Amount"])
                + NullHandler.ToDecimal(rsDefaults["StateFee6Amount"])
                + NullHandler.ToDecimal(rsDefaults["StateFee7Amount"])
                + NullHandler.ToDecimal(rsDefaults["StateFee8Amount"])
                + NullHandler.ToDecimal(rsDefaults["StateFee9Amount"])
                + NullHandler.ToDecimal(rsDefaults["StateFee10Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee1Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee2Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee3Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee4Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee5Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee6Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee7Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee8Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee9Amount"])
                + NullHandler.ToDecimal(rsDefaults["DealerFee10Amount"]);

            rsDefaults.Close();
            cn.Close();

            return totalFees;
        }

        /// <summary>
        /// Returns the NewPlate column for one set as an int, read fresh from the table,
        /// independent of the NewPlate field.
        /// </summary>
        public int IsNewPlate(int feeSetID)
        {
            // This stays 0 when the query fails, so a failure looks the same to the caller as a
            // stored 0.
            int isNewPlate = 0;

            string sql = "SELECT NewPlate FROM FeeDefaults WHERE FeeSetID = @FeeSetID";

            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);
                cmd.Parameters.AddWithValue("@FeeSetID", feeSetID);
                // When no row has the ID, ExecuteScalar yields null, and the returned number then
                // depends on how NullHandler.ToInt32 converts it.
                isNewPlate = NullHandler.ToInt32(cmd.ExecuteScalar());
                cmd.Dispose();
            }
            catch (Exception E)
            {
                MessageBox.Show(E.Message);
            }
            finally
            {
                cn.Close();
            }

            return isNewPlate;
        }

    }
}

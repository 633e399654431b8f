/*
 * Holds one paycheck's earnings figures and moves them between a SQL Server database and the user
 * interface, through the EarningsRecords, PaycheckHeader, PaycheckDetails and PayrollTaxRates
 * tables. Save writes the earnings row first and gets its identity. It then writes the header that
 * points at that row, and finally replaces the ledger detail rows, all in one transaction. The
 * loader methods find an earnings record through PaycheckHeader and copy its amounts into the
 * instance fields, while the report methods build DataTables of per-pay, year-to-date and
 * per-employee totals. The tax-rate methods reuse several of the same decimal fields to hold
 * rates, so what those fields mean depends on which method ran last. Each method opens and closes
 * its own connection and shows any exception in a message box instead of passing it to the caller.
 */
namespace DataAccess
{
    using System;
    using System.Collections;
    using System.Data.SqlClient;
    using System.Data;
    using System.Windows.Forms;
    using Pelbeza;
    
    /// <summary>
    /// Instance state is just the fields below; no connection or reader is kept between calls, so
    /// methods can be called in any order, but each loader overwrites whatever the previous call
    /// left in the fields.
    /// </summary>
    public class daEarningsRecord
    {

        /// <summary>
        /// Set by Save only after a successful commit, and by the GetEarningsRecord overloads; the
        /// code treats zero as "no record found".
        /// </summary>
        private int _earningsRecordID;
        /// <summary>
        /// Only GetEarningsRecord(int paycheckID) and the property setter write this and the next
        /// three fields; Save takes employee, date, bank and check number as arguments instead of
        /// reading them from here.
        /// </summary>
        private int _employeeID;
        private DateTime _payDate;
        private int _bankID;
        private string _checkNumber;
        private decimal _gross;
        private decimal _retirementPre;
        private decimal _commission;
        /// <summary>
        /// Holds a dollar amount after an earnings load, but a tax rate after GetPayrollTaxRates;
        /// _state, _localWage, _local2, _eeSui and the OASDI and Medicare fields share this double
        /// use.
        /// </summary>
        private decimal _federal;
        private decimal _eeOasdi;
        /// <summary>
        /// Together with _erMedicare, only GetPayrollTaxRates and SavePayrollTaxRates use this
        /// field; Save never writes it to EarningsRecords and no earnings loader fills it.
        /// </summary>
        private decimal _erOasdi;
        private decimal _eeMedicare;
        private decimal _erMedicare;
        private decimal _state;
        private decimal _localWage;
        private decimal _local2;
        private decimal _eeSui;
        private decimal _insurancePre;
        private decimal _insurancePost;
        private decimal _wageAttachment;
        private decimal _advance;
        private decimal _net;

        /// <summary>
        /// The properties are plain pass-throughs with no validation or rounding; a value set here
        /// reaches the database only when Save or SavePayrollTaxRates later reads the backing
        /// field.
        /// </summary>
        public int EarningsRecordID
        {
            get { return _earningsRecordID; }
            set { _earningsRecordID = value; }
        }
        public int EmployeeID
        {
            get { return _employeeID; }
            set { _employeeID = value; }
        }
        public DateTime PayDate
        {
            get { return _payDate; }
            set { _payDate = value; }
        }
        public int BankID
        {
            get { return _bankID; }
            set { _bankID = value; }
        }
        public string CheckNumber
        {
            get { return _checkNumber; }
            set { _checkNumber = value; }
        }
        public decimal Gross
        {
            get { return _gross; }
            set { _gross = value; }
        }
        public decimal RetirementPre
        {
            get { return _retirementPre; }
            set { _retirementPre = value; }
        }
        public decimal Commission
        {
            get { return _commission; }
            set { _commission = value; }
        }
        public decimal Federal
        {
            get { return _federal; }
            set { _federal = value; }
        }
        public decimal EEOasdi
        {
            get { return _eeOasdi; }
            set { _eeOasdi = value; }
        }
        public decimal EROasdi
        {
            get { return _erOasdi; }
            set { _erOasdi = value; }
        }
        public decimal EEMedicare
        {
            get { return _eeMedicare; }
            set { _eeMedicare = value; }
        }
        public decimal ERMedicare
        {
            get { return _erMedicare; }
            set { _erMedicare = value; }
        }
        public decimal State
        {
            get { return _state; }
            set { _state = value; }
        }
        public decimal LocalWage
        {
            get { return _localWage; }
            set { _localWage = value; }
        }
        public decimal Local2
        {
            get { return _local2; }
            set { _local2 = value; }
        }
        public decimal EESui
        {
            get { return _eeSui; }
            set { _eeSui = value; }
        }
        public decimal InsurancePre
        {
            get { return _insurancePre; }
            set { _insurancePre = value; }
        }
        public decimal InsurancePost
        {
            get { return _insurancePost; }
            set { _insurancePost = value; }
        }
        public decimal WageAttachment
        {
            get { return _wageAttachment; }
            set { _wageAttachment = value; }
        }
        public decimal Advance
        {
            get { return _advance; }
            set { _advance = value; }
        }
        /// <summary>
        /// Net is stored exactly as set; nothing in this class derives it from gross minus
        /// deductions.
        /// </summary>
        public decimal Net
        {
            get { return _net; }
            set { _net = value; }
        }
        /// <summary>
        /// Inserts the earnings row when earningsRecordID is zero, otherwise updates that row. It
        /// then inserts or updates the header found by earnings record ID (not by bank and check
        /// number), and rebuilds every detail row from dt. dt must have LedgerAccountID and Amount
        /// columns. All writes share one transaction, and Commit is the last database call, so
        /// nothing is committed unless every step succeeds.
        /// </summary>
        public void Save(int earningsRecordID, int employeeID, DateTime payDate, int bankID, string checkNumber, DataTable dt)
        {
            string sql;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            SqlCommand cmd;
            // prm is replaced by each output parameter in turn; after the insert branches its
            // Value carries the new identity.
            SqlParameter prm = new SqlParameter();
            try
            {
                conn.Open();
                // Every command below gets Transaction = trans because SqlClient refuses to run a
                // command on a connection with a pending local transaction unless the command is
                // enlisted in it.
                SqlTransaction trans = conn.BeginTransaction();

                // Zero is the "new record" signal, matching what the loaders leave in the ID when
                // nothing is found.
                if (earningsRecordID == 0)
                {
                    // Only the employee-side amount columns are inserted; SCOPE_IDENTITY returns
                    // the identity generated by this INSERT in this scope, so triggers inserting
                    // elsewhere do not change it.
                    sql = @"INSERT INTO EarningsRecords 
                            (Gross, Commission, RetirementPre, Federal, EEOasdi, EEMedicare,
                            State, LocalWage, Local2, EESui, InsurancePre, InsurancePost, 
                            WageAttachment, Advance, Net)
                            VALUES
                            (@Gross, @Commission, @RetirementPre, @Federal, @EEOasdi, @EEMedicare,
                            @State, @LocalWage, @Local2, @EESui, @InsurancePre, @InsurancePost, 
                            @WageAttachment, @Advance, @Net)
                        SET @EarningsRecordID = SCOPE_IDENTITY()";

                    cmd = new SqlCommand(sql, conn);
                    cmd.Transaction = trans;
                    // Declared as an output Int so the identity can be read back from prm.Value
                    // after ExecuteNonQuery.
                    prm = new SqlParameter("@EarningsRecordID", SqlDbType.Int);
                    prm.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(prm);
                    cmd.Parameters.AddWithValue("@Gross", _gross);
                    cmd.Parameters.AddWithValue("@Commission", _commission);
                    cmd.Parameters.AddWithValue("@RetirementPre", _retirementPre);
                    cmd.Parameters.AddWithValue("@Federal", _federal);
                    cmd.Parameters.AddWithValue("@EEOasdi", _eeOasdi);
                    cmd.Parameters.AddWithValue("@EEMedicare", _eeMedicare);
                    cmd.Parameters.AddWithValue("@State", _state);
                    cmd.Parameters.AddWithValue("@LocalWage", _localWage);
                    cmd.Parameters.AddWithValue("@Local2", _local2);
                    cmd.Parameters.AddWithValue("@EESui", _eeSui);
                    cmd.Parameters.AddWithValue("@InsurancePre", _insurancePre);
                    cmd.Parameters.AddWithValue("@InsurancePost", _insurancePost);
                    cmd.Parameters.AddWithValue("@WageAttachment", _wageAttachment);
                    cmd.Parameters.AddWithValue("@Advance", _advance);
                    cmd.Parameters.AddWithValue("@Net", _net);
                    cmd.ExecuteNonQuery();
                    // Overwrites the argument with the new key so the header and detail steps
                    // below link to the row just inserted.
                    earningsRecordID = (int)prm.Value;
                }
                else
                {
                    // Update keeps the existing key, so any header already pointing at it stays
                    // linked.
                    sql = @"UPDATE EarningsRecords
                            SET Gross = @Gross, Commission = @Commission, 
                            RetirementPre = @RetirementPre,
                            Federal = @Federal, EEOasdi = @EEOasdi,
                            EEMedicare = @EEMedicare, State = @State, 
                            LocalWage = @LocalWage, Local2 = @Local2, EESui = @EESui,
                            InsurancePre = @InsurancePre, InsurancePost = @InsurancePost,
                            WageAttachment = @WageAttachment, Advance = @Advance, 
                            Net = @Net
                            WHERE EarningsRecordID = @EarningsRecordID";

                    cmd = new SqlCommand(sql, conn);
                    cmd.Transaction = trans;
                    cmd.Parameters.AddWithValue("@EarningsRecordID", earningsRecordID);
                    cmd.Parameters.AddWithValue("@Gross", _gross);
                    cmd.Parameters.AddWithValue("@Commission", _commission);
                    cmd.Parameters.AddWithValue("@RetirementPre", _retirementPre);
                    cmd.Parameters.AddWithValue("@Federal", _federal);
                    cmd.Parameters.AddWithValue("@EEOasdi", _eeOasdi);
                    cmd.Parameters.AddWithValue("@EEMedicare", _eeMedicare);
                    cmd.Parameters.AddWithValue("@State", _state);
                    cmd.Parameters.AddWithValue("@LocalWage", _localWage);
                    cmd.Parameters.AddWithValue("@Local2", _local2);
                    cmd.Parameters.AddWithValue("@EESui", _eeSui);
                    cmd.Parameters.AddWithValue("@InsurancePre", _insurancePre);
                    cmd.Parameters.AddWithValue("@InsurancePost", _insurancePost);
                    cmd.Parameters.AddWithValue("@WageAttachment", _wageAttachment);
                    cmd.Parameters.AddWithValue("@Advance", _advance);
                    cmd.Parameters.AddWithValue("@Net", _net);
                    cmd.ExecuteNonQuery();
                }

                // PAY CHECK HEADER
                sql = @"SELECT PaycheckID FROM PaycheckHeader WHERE EarningsRecordID = @EarningsRecordID";
                // The header is located through the earnings record ID; for a new earnings row
                // this always finds nothing, so the insert branch runs.
                cmd = new SqlCommand(sql, conn);
                cmd.Transaction = trans;
                cmd.Parameters.AddWithValue("@EarningsRecordID", earningsRecordID);
                // Zero from the scalar means no header yet; it selects the insert branch below.
                int paycheckID = NullHandler.ToInt32(cmd.ExecuteScalar());

                if (paycheckID == 0)
                {
                    // Same output-parameter pattern as the earnings insert; paycheckID becomes the
                    // key used by every detail row.
                    sql = @"INSERT INTO PayCheckHeader
                        (EarningsRecordID, EmployeeID, PayDate, BankID, CheckNumber)
                        VALUES
                        (@EarningsRecordID, @EmployeeID, @PayDate, @BankID, @CheckNumber)
                        SET @PaycheckID = SCOPE_IDENTITY()";

                    cmd = new SqlCommand(sql, conn);
                    cmd.Transaction = trans;
                    prm = new SqlParameter("@PaycheckID", SqlDbType.Int);
                    prm.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(prm);
                    cmd.Parameters.AddWithValue("@EarningsRecordID", earningsRecordID);
                    cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                    cmd.Parameters.AddWithValue("@PayDate", payDate);
                    cmd.Parameters.AddWithValue("@BankID", bankID);
                    cmd.Parameters.AddWithValue("@CheckNumber", checkNumber);
                    cmd.ExecuteNonQuery();
                    paycheckID = (int)prm.Value;
                }
                else
                {
                    // Rewrites all header fields, including EarningsRecordID, from the arguments,
                    // so passing a different bank or check number here renumbers the existing
                    // check.
                    sql = @"UPDATE PayCheckHeader
                            SET EarningsRecordID = @EarningsRecordID,
                            EmployeeID = @EmployeeID,
                            PayDate = @PayDate,
                            BankID = @BankID,
                            CheckNumber = @CheckNumber 
                            WHERE PaycheckID = @PaycheckID";

                    cmd = new SqlCommand(sql, conn);
                    cmd.Transaction = trans;
                    cmd.Parameters.AddWithValue("@PaycheckID", paycheckID);
                    cmd.Parameters.AddWithValue("@EarningsRecordID", earningsRecordID);
                    cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                    cmd.Parameters.AddWithValue("@PayDate", payDate);
                    cmd.Parameters.AddWithValue("@BankID", bankID);
                    cmd.Parameters.AddWithValue("@CheckNumber", checkNumber);
                    cmd.ExecuteNonQuery();

                    // Existing detail rows are removed before the bulk insert below; without this
                    // step, saving an edited check twice would leave two sets of ledger lines.
                    sql = @"DELETE FROM PaycheckDetails WHERE PaycheckID = @PaycheckID";
                    cmd = new SqlCommand(sql, conn);
                    cmd.Transaction = trans;
                    cmd.Parameters.AddWithValue("@PaycheckID", paycheckID);
                    cmd.ExecuteNonQuery();
                }

                // PAY CHECK DETAILS
                DataTable dtPaycheckDetails = new DataTable();
                // Staging table for the bulk copy; its three column names match the destination
                // columns and are mapped explicitly further down.
                dtPaycheckDetails.Columns.Add("PaycheckID", typeof(int));
                dtPaycheckDetails.Columns.Add("LedgerAccountID", typeof(int));
                dtPaycheckDetails.Columns.Add("Amount", typeof(decimal));

                // Walks every row of the caller's table; a null dt throws here, and the exception
                // is caught below before anything is committed.
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    // Rows whose amount converts to zero are dropped, so a check whose lines are
                    // all zero ends up with a header but no details.
                    if (NullHandler.ToDecimal(dt.Rows[i]["Amount"]) != 0)
                    {
                        DataRow dr = dtPaycheckDetails.NewRow();
                        dr["PaycheckID"] = paycheckID;
                        dr["LedgerAccountID"] = NullHandler.ToInt32(dt.Rows[i]["LedgerAccountID"]);

                        // Sign rule: amounts for the Wages, CommissionsPayable and FicaExpense
                        // ledger accounts keep the caller's sign, and every other account is
                        // negated. For example, 1200 on Wages is stored as 1200, while 85 on any
                        // other account is stored as -85.
                        if (NullHandler.ToInt32(dr["LedgerAccountID"]) == LedgerAccountMapping.Wages)
                        {
                            dr["Amount"] = NullHandler.ToDecimal(dt.Rows[i]["Amount"]);                
                        }
                        else if (NullHandler.ToInt32(dr["LedgerAccountID"]) == LedgerAccountMapping.CommissionsPayable)
                        {
                            dr["Amount"] = NullHandler.ToDecimal(dt.Rows[i]["Amount"]);
                        }
                        else if (NullHandler.ToInt32(dr["LedgerAccountID"]) == LedgerAccountMapping.FicaExpense)
                        {
                            dr["Amount"] = NullHandler.ToDecimal(dt.Rows[i]["Amount"]);
                        }
                        else
                        {
                            dr["Amount"] = NullHandler.ToDecimal(dt.Rows[i]["Amount"]) * -1;
                        }
                        dtPaycheckDetails.Rows.Add(dr);
                    }                    
                }

                // Passing trans makes the bulk insert part of the same transaction as the
                // statements above. An empty staging table writes no rows.
                using (SqlBulkCopy blkCopy = new SqlBulkCopy(conn, SqlBulkCopyOptions.Default, trans))
                {
                    blkCopy.DestinationTableName = "dbo.PaycheckDetails";
                    SqlBulkCopyColumnMapping mapPaycheckID = new SqlBulkCopyColumnMapping("PaycheckID", "PaycheckID");
                    blkCopy.ColumnMappings.Add(mapPaycheckID);
                    SqlBulkCopyColumnMapping mapLedgerAccountID = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                    blkCopy.ColumnMappings.Add(mapLedgerAccountID);
                    SqlBulkCopyColumnMapping mapAmount = new SqlBulkCopyColumnMapping("Amount", "Amount");
                    blkCopy.ColumnMappings.Add(mapAmount);

                    blkCopy.WriteToServer(dtPaycheckDetails);
                }
                               
                // Commit comes after every write, so a failure anywhere above leaves earnings,
                // header and details uncommitted together.
                trans.Commit();

                // The field is updated only after commit, so on failure it keeps its previous
                // value; callers can compare it with what they passed to detect a new insert.
                _earningsRecordID = earningsRecordID;
            }
            catch (Exception myError)
            {
                // Errors are shown to the user and swallowed; Save returns normally either way.
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Finds the earnings record whose header has this bank and check number, then deletes the
        /// earnings row, the header and the header's details in that order. Each statement runs on
        /// its own with no transaction, and nothing happens when no header matches.
        /// </summary>
        public void Delete(int bankID, string checkNumber)
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string sql = @"SELECT EarningsRecordID FROM PaycheckHeader 
                        WHERE BankID = @BankID AND CheckNumber = @CheckNumber";

                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@BankID", bankID);
                cmd.Parameters.AddWithValue("@CheckNumber", checkNumber);
                int earningsRecordID = NullHandler.ToInt32(cmd.ExecuteScalar());

                // Zero means no header matched the bank and check number, so nothing is deleted.
                if (earningsRecordID != 0)
                {
                    // DELETED EARNINGS RECORD
                    sql = @"DELETE FROM EarningsRecords WHERE EarningsRecordID = @EarningsRecordID";
                    // The command is reused, so @BankID and @CheckNumber stay attached but are not
                    // referenced by this statement.
                    cmd.CommandText = sql;
                    cmd.Parameters.AddWithValue("EarningsRecordID", earningsRecordID);
                    cmd.ExecuteNonQuery();

                    // DELETE PAYCHECK HEADER
                    sql = @"SELECT PaycheckID FROM PaycheckHeader WHERE EarningsRecordID = @EarningsRecordID";
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@EarningsRecordID", earningsRecordID);
                    int paycheckID = NullHandler.ToInt32(cmd.ExecuteScalar());

                    if (paycheckID != 0)
                    {
                        // A fresh parameter name is used because the reused command already holds
                        // @PaycheckID-free parameters plus @EarningsRecordID; adding a second
                        // parameter with an existing name would fail.
                        sql = @"DELETE FROM PaycheckHeader WHERE PaycheckID = @HeaderID";
                        cmd.CommandText = sql;
                        cmd.Parameters.AddWithValue("@HeaderID", paycheckID);
                        cmd.ExecuteNonQuery();

                        // DELETE PAYCHECK DETAILS
                        sql = @"DELETE FROM PaycheckDetails WHERE PaycheckID = @DetailsID";
                        cmd.CommandText = sql;
                        cmd.Parameters.AddWithValue("@DetailsID", paycheckID);
                        cmd.ExecuteNonQuery();                       
                    }
                }
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Returns an ArrayList whose item 0 is a DataTable with one row per employee name and
        /// whose item 1 is a decimal estimated tax liability. If any exception occurs, the list
        /// comes back empty, so callers must check Count before indexing.
        /// </summary>
        public ArrayList GetPayrollSummary(DateTime startDate, DateTime endDate)
        {
            ArrayList al = new ArrayList();

            // Column layout of the per-employee summary rows.
            DataTable dt = new DataTable();
            dt.Columns.Add("EmployeeName", typeof(string));
            dt.Columns.Add("Gross", typeof(decimal));
            dt.Columns.Add("Federal", typeof(decimal));
            dt.Columns.Add("Fica", typeof(decimal));
            dt.Columns.Add("State", typeof(decimal));
            dt.Columns.Add("Local", typeof(decimal));
            dt.Columns.Add("LST", typeof(decimal));
            dt.Columns.Add("Sui", typeof(decimal));
            dt.Columns.Add("Retire", typeof(decimal));
            dt.Columns.Add("Other", typeof(decimal));
            dt.Columns.Add("Net", typeof(decimal));

            // BETWEEN includes both dates. Gross here is gross plus commission, with COALESCE so a
            // null sum counts as zero. Rows are grouped and ordered by the three name parts, so
            // employees sharing all three parts appear as one row.
            string sql = @"SELECT em.LastName + ', ' + em.FirstName + ' ' + COALESCE(em.MiddleName, '') AS EmployeeName,
                            COALESCE(SUM(ea.Gross),0) + COALESCE(SUM(ea.Commission),0) AS TotalGross, 
                            SUM(ea.RetirementPre) AS TotalRetirementPre,
                            SUM(ea.Federal) AS TotalFederal, SUM(ea.EEOasdi) AS TotalOasdi, 
                            SUM(ea.EEMedicare) AS TotalMedicare, 
                            SUM(ea.State) AS TotalState, SUM(ea.LocalWage) AS TotalLocalWage, 
                            SUM(ea.Local2) AS TotalLocal2,
                            SUM(ea.EESui) AS TotalSui, SUM(ea.InsurancePre) AS TotalInsurancePre, 
                            SUM(ea.InsurancePost) AS TotalInsurancePost, 
                            SUM(ea.WageAttachment) AS TotalWageAttachment,
                            SUM(ea.Advance) AS TotalAdvance, SUM(ea.Net) AS TotalNet 
                            FROM PaycheckHeader ph
                            INNER JOIN EarningsRecords ea ON ea.EarningsRecordID = ph.EarningsRecordID
                            INNER JOIN Employees em ON ph.EmployeeID = em.EmployeeID
                            WHERE ph.PayDate BETWEEN @StartDate AND @EndDate
                            GROUP BY em.LastName, em.FirstName, em.MiddleName
                            ORDER BY em.LastName, em.FirstName, em.MiddleName";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                SqlDataReader dr = cmd.ExecuteReader();

                // Running totals over all employees, used only for the liability estimate below.
                decimal totalGross = 0;
                decimal totalFederal = 0;
                while (dr.Read())
                {
                    DataRow nr = dt.NewRow();
                    nr["EmployeeName"] = dr["EmployeeName"].ToString();
                    nr["Gross"] = NullHandler.ToDecimal(dr["TotalGross"]);
                    nr["Federal"] = NullHandler.ToDecimal(dr["TotalFederal"]);
                    // Fica is the employee OASDI plus the employee Medicare withheld; employer
                    // shares are not stored per pay, so they do not appear here.
                    nr["Fica"] = NullHandler.ToDecimal(dr["TotalOasdi"]) + 
                                NullHandler.ToDecimal(dr["TotalMedicare"]);
                    nr["State"] = NullHandler.ToDecimal(dr["TotalState"]);
                    nr["Local"] = NullHandler.ToDecimal(dr["TotalLocalWage"]);
                    nr["LST"] = NullHandler.ToDecimal(dr["TotalLocal2"]);
                    nr["Sui"] = NullHandler.ToDecimal(dr["TotalSui"]);
                    nr["Retire"] = NullHandler.ToDecimal(dr["TotalRetirementPre"]);
                    // Other is pre-tax insurance, post-tax insurance, wage attachment and advance
                    // added together.
                    nr["Other"] = NullHandler.ToDecimal(dr["TotalInsurancePre"]) +
                                NullHandler.ToDecimal(dr["TotalInsurancePost"]) +
                                NullHandler.ToDecimal(dr["TotalWageAttachment"]) +
                                NullHandler.ToDecimal(dr["TotalAdvance"]);
                    nr["Net"] = NullHandler.ToDecimal(dr["TotalNet"]);

                    dt.Rows.Add(nr);

                    totalGross += NullHandler.ToDecimal(dr["TotalGross"]);
                    totalFederal += NullHandler.ToDecimal(dr["TotalFederal"]);
                }
                dr.Close();

                // Reuses the command, so the date parameters stay attached unused; only the first
                // row of PayrollTaxRates is read.
                sql = @"SELECT * FROM PayrollTaxRates";
                cmd.CommandText = sql;
                dr = cmd.ExecuteReader();
                dr.Read();
                decimal federal = NullHandler.ToDecimal(dr["Federal"]);
                decimal eeOasdi = NullHandler.ToDecimal(dr["EEOasdi"]);
                decimal erOasdi = NullHandler.ToDecimal(dr["EROasdi"]);
                decimal eeMedicare = NullHandler.ToDecimal(dr["EEMedicare"]);
                decimal erMedicare = NullHandler.ToDecimal(dr["ERMedicare"]);
                dr.Close();
                cmd.Dispose();

                // Adds total federal withholding to total gross times the four FICA rates. For
                // example, with totalFederal 1000, totalGross 10000 and each rate 0.05, this gives
                // 1000 + 10000 × 0.20 = 3000.
                decimal estTaxLiability = totalFederal + ((totalGross * (eeOasdi + erOasdi + eeMedicare + erMedicare)));
                // Order matters: the table goes at index 0 and the liability at index 1.
                al.Add(dt);
                al.Add(estTaxLiability);
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }

            return al;
        }
        /// <summary>
        /// Finds the earnings record by employee, exact pay date and check number, then loads its
        /// amounts into the fields. The header fields are not touched. With no match,
        /// _earningsRecordID becomes zero and the amount fields keep whatever they held before.
        /// </summary>
        public void GetEarningsRecord(int employeeID, DateTime payDate, string checkNumber)
        {
            string sql = @"SELECT EarningsRecordID FROM PaycheckHeader
                            WHERE EmployeeID = @EmployeeID
                            AND PayDate = @PayDate
                            AND CheckNumber = @CheckNumber";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                cmd.Parameters.AddWithValue("@PayDate", payDate);
                cmd.Parameters.AddWithValue("@CheckNumber", checkNumber);
                // ExecuteScalar takes the first matching header's earnings ID if several match.
                _earningsRecordID = NullHandler.ToInt32(cmd.ExecuteScalar());

                if (_earningsRecordID != 0)
                {
                    sql = @"SELECT * FROM EarningsRecords WHERE EarningsRecordID = @EarningsRecordID";
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@EarningsRecordID", _earningsRecordID);

                    SqlDataReader dr = cmd.ExecuteReader();
                    // The return value of Read is not checked; a header pointing at a missing
                    // earnings row makes the column reads throw, which the catch below shows.
                    dr.Read();
                    _gross = NullHandler.ToDecimal(dr["Gross"]);
                    _commission = NullHandler.ToDecimal(dr["Commission"]);
                    _retirementPre = NullHandler.ToDecimal(dr["RetirementPre"]);
                    _federal = NullHandler.ToDecimal(dr["Federal"]);
                    _eeOasdi = NullHandler.ToDecimal(dr["EEOasdi"]);
                    _eeMedicare = NullHandler.ToDecimal(dr["EEMedicare"]);
                    _state = NullHandler.ToDecimal(dr["State"]);
                    _localWage = NullHandler.ToDecimal(dr["LocalWage"]);
                    _local2 = NullHandler.ToDecimal(dr["Local2"]);
                    _eeSui = NullHandler.ToDecimal(dr["EESui"]);
                    _insurancePre = NullHandler.ToDecimal(dr["InsurancePre"]);
                    _insurancePost = NullHandler.ToDecimal(dr["InsurancePost"]);
                    _wageAttachment = NullHandler.ToDecimal(dr["WageAttachment"]);
                    _advance = NullHandler.ToDecimal(dr["Advance"]);
                    _net = NullHandler.ToDecimal(dr["Net"]);

                    dr.Close();
                    cmd.Dispose();
                }
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Same lookup as the date overload but keyed by bank instead of pay date. It loops over
        /// the reader, so if no earnings row exists the amount fields are left unchanged instead of
        /// throwing.
        /// </summary>
        public void GetEarningsRecord(int employeeID, int bankID, string checkNumber)
        {
            string sql = @"SELECT EarningsRecordID FROM PaycheckHeader
                            WHERE EmployeeID = @EmployeeID
                            AND BankID = @BankID
                            AND CheckNumber = @CheckNumber";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                cmd.Parameters.AddWithValue("@BankID", bankID);
                cmd.Parameters.AddWithValue("@CheckNumber", checkNumber);
                _earningsRecordID = NullHandler.ToInt32(cmd.ExecuteScalar());

                if (_earningsRecordID != 0)
                {
                    sql = @"SELECT * FROM EarningsRecords WHERE EarningsRecordID = @EarningsRecordID";
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@EarningsRecordID", _earningsRecordID);

                    SqlDataReader dr = cmd.ExecuteReader();
                    // There is at most one row per key, so the loop runs once or not at all; with
                    // more rows the last one would win.
                    while (dr.Read())
                    {
                        _gross = NullHandler.ToDecimal(dr["Gross"]);
                        _commission = NullHandler.ToDecimal(dr["Commission"]);
                        _retirementPre = NullHandler.ToDecimal(dr["RetirementPre"]);
                        _federal = NullHandler.ToDecimal(dr["Federal"]);
                        _eeOasdi = NullHandler.ToDecimal(dr["EEOasdi"]);
                        _eeMedicare = NullHandler.ToDecimal(dr["EEMedicare"]);
                        _state = NullHandler.ToDecimal(dr["State"]);
                        _localWage = NullHandler.ToDecimal(dr["LocalWage"]);
                        _local2 = NullHandler.ToDecimal(dr["Local2"]);
                        _eeSui = NullHandler.ToDecimal(dr["EESui"]);
                        _insurancePre = NullHandler.ToDecimal(dr["InsurancePre"]);
                        _insurancePost = NullHandler.ToDecimal(dr["InsurancePost"]);
                        _wageAttachment = NullHandler.ToDecimal(dr["WageAttachment"]);
                        _advance = NullHandler.ToDecimal(dr["Advance"]);
                        _net = NullHandler.ToDecimal(dr["Net"]);
                    }
                    dr.Close();
                    cmd.Dispose();
                }
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Changes the pay date of the header with this bank and check number.
        /// </summary>
        public void UpdatePaycheckHeaderDate(int bankID, string checkNumber, DateTime checkDate)
        {
            // Every header with this bank and check number is updated; zero matches is not an
            // error.
            string sql = @"UPDATE PaycheckHeader SET PayDate = @CheckDate WHERE BankID = @BankID AND CheckNumber = @CheckNumber";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@CheckDate", checkDate);
                cmd.Parameters.AddWithValue("@BankID", bankID);
                cmd.Parameters.AddWithValue("@CheckNumber", checkNumber);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Loads both the header fields and the earnings amounts for one paycheck key.
        /// </summary>
        public void GetEarningsRecord(int paycheckID)
        {
            // Header fields are reset first, so a failed lookup leaves employee 0, today's date,
            // bank 0 and an empty check number; the amount fields are not reset.
            _employeeID = 0;
            _payDate = DateTime.Today;
            _bankID = 0;
            _checkNumber = "";

            string sql = @"SELECT EarningsRecordID, EmployeeID, PayDate, BankID, CheckNumber 
                            FROM PaycheckHeader
                            WHERE PaycheckID = @PaycheckID";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@PaycheckID", paycheckID);

                SqlDataReader dr = cmd.ExecuteReader();
                // With no header for this key, the first column read throws and the catch shows
                // it, so the reset values above remain.
                dr.Read();
                _earningsRecordID = NullHandler.ToInt32(dr["EarningsRecordID"]);
                _employeeID = NullHandler.ToInt32(dr["EmployeeID"]);
                // ToDateMin is used for the date, matching GetPayDates, so the null handling is
                // the same in both places.
                _payDate = NullHandler.ToDateMin(dr["PayDate"]);
                _bankID = NullHandler.ToInt32(dr["BankID"]);
                _checkNumber = dr["CheckNumber"].ToString();
                dr.Close();

                if (_earningsRecordID != 0)
                {
                    sql = @"SELECT * FROM EarningsRecords WHERE EarningsRecordID = @EarningsRecordID";
                    // Reuses the command; @PaycheckID stays attached but unused by this query.
                    cmd.CommandText = sql;
                    cmd.Parameters.AddWithValue("@EarningsRecordID", _earningsRecordID);

                    dr = cmd.ExecuteReader();
                    dr.Read();
                    _gross = NullHandler.ToDecimal(dr["Gross"]);
                    _commission = NullHandler.ToDecimal(dr["Commission"]);
                    _retirementPre = NullHandler.ToDecimal(dr["RetirementPre"]);
                    _federal = NullHandler.ToDecimal(dr["Federal"]);
                    _eeOasdi = NullHandler.ToDecimal(dr["EEOasdi"]);
                    _eeMedicare = NullHandler.ToDecimal(dr["EEMedicare"]);
                    _state = NullHandler.ToDecimal(dr["State"]);
                    _localWage = NullHandler.ToDecimal(dr["LocalWage"]);
                    _local2 = NullHandler.ToDecimal(dr["Local2"]);
                    _eeSui = NullHandler.ToDecimal(dr["EESui"]);
                    _insurancePre = NullHandler.ToDecimal(dr["InsurancePre"]);
                    _insurancePost = NullHandler.ToDecimal(dr["InsurancePost"]);
                    _wageAttachment = NullHandler.ToDecimal(dr["WageAttachment"]);
                    _advance = NullHandler.ToDecimal(dr["Advance"]);
                    _net = NullHandler.ToDecimal(dr["Net"]);

                    dr.Close();
                    cmd.Dispose();
                }
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Returns one row of year-to-date totals for the employee, from the day after the last
        /// fiscal year end before thisPayDate through thisPayDate inclusive. The dt argument must
        /// already have the columns assigned below, as built in GetPayStub. The row is not added to
        /// dt. With no pay in the range, every SUM is null and each total becomes whatever
        /// NullHandler gives for null.
        /// </summary>
        public DataRow GetPriorPays(int employeeID, DateTime thisPayDate, DataTable dt)
        {
            // Created from the caller's table, so every column assigned below must already exist
            // in dt or the assignment throws.
            DataRow nr = dt.NewRow();

            string sql = @"SELECT SUM(ea.Gross) AS TotalGross, SUM(ea.Commission) AS TotalCommission, 
                        SUM(ea.RetirementPre) AS TotalRetirementPre,
                        SUM(ea.Federal) AS TotalFederal, SUM(ea.EEOasdi) AS TotalOasdi,
                        SUM(ea.EEMedicare) AS TotalMedicare, SUM(ea.State) AS TotalState,
                        SUM(ea.LocalWage) AS TotalLocalWage, SUM(ea.Local2) AS TotalLocal2,
                        SUM(ea.EESui) AS TotalSui, SUM(ea.InsurancePre) AS TotalInsurancePre,
                        SUM(ea.InsurancePost) AS TotalInsurancePost,
                        SUM(ea.WageAttachment) AS TotalWageAttachment,
                        SUM(ea.Advance) AS TotalAdvance, SUM(ea.Net) AS TotalNet 
                        FROM EarningsRecords ea
                        INNER JOIN PaycheckHeader ph ON ea.EarningsRecordID = ph.EarningsRecordID
                        WHERE ph.EmployeeID = @EmployeeID
                        AND ph.PayDate BETWEEN @BegDate AND @EndDate";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                // The range starts the day after the fiscal year end returned for thisPayDate. For
                // example, if that end is day E, the sum covers E+1 through thisPayDate, and a pay
                // dated exactly thisPayDate is included.
                cmd.Parameters.AddWithValue("@BegDate", UtilityCode.GetEndOfLastFiscalYear(thisPayDate).AddDays(1));
                cmd.Parameters.AddWithValue("@EndDate", thisPayDate);

                SqlDataReader dr = cmd.ExecuteReader();
                // An aggregate query without GROUP BY always returns exactly one row, so Read
                // succeeds even when the employee has no pays in range.
                dr.Read();
                nr["Gross"] = NullHandler.ToDecimal(dr["TotalGross"]);
                nr["Commission"] = NullHandler.ToDecimal(dr["TotalCommission"]);
                nr["RetirementPre"] = NullHandler.ToDecimal(dr["TotalRetirementPre"]);
                nr["Federal"] = NullHandler.ToDecimal(dr["TotalFederal"]);
                nr["Oasdi"] = NullHandler.ToDecimal(dr["TotalOasdi"]);
                nr["Medicare"] = NullHandler.ToDecimal(dr["TotalMedicare"]);
                nr["State"] = NullHandler.ToDecimal(dr["TotalState"]);
                nr["LocalWage"] = NullHandler.ToDecimal(dr["TotalLocalWage"]);
                nr["Local2"] = NullHandler.ToDecimal(dr["TotalLocal2"]);
                nr["Sui"] = NullHandler.ToDecimal(dr["TotalSui"]);
                nr["InsurancePre"] = NullHandler.ToDecimal(dr["TotalInsurancePre"]);
                nr["InsurancePost"] = NullHandler.ToDecimal(dr["TotalInsurancePost"]);
                nr["WageAttachment"] = NullHandler.ToDecimal(dr["TotalWageAttachment"]);
                nr["Advance"] = NullHandler.ToDecimal(dr["TotalAdvance"]);
                nr["Net"] = NullHandler.ToDecimal(dr["TotalNet"]);
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }

            // On error, the row is returned with any unassigned columns still DBNull.
            return nr;
        }
        /// <summary>
        /// Returns a table with up to two rows: row 0 is the pay on payDate and row 1 is the fiscal
        /// year-to-date totals through that date. Oasdi, Medicare and Sui come from the employee
        /// columns. GetPriorPays builds the same year-to-date row against a table with these
        /// columns.
        /// </summary>
        public DataTable GetPayStub(int employeeID, DateTime payDate)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Gross", typeof(decimal));
            dt.Columns.Add("Commission", typeof(decimal));
            dt.Columns.Add("RetirementPre", typeof(decimal));
            dt.Columns.Add("Federal", typeof(decimal));
            dt.Columns.Add("Oasdi", typeof(decimal));
            dt.Columns.Add("Medicare", typeof(decimal));
            dt.Columns.Add("State", typeof(decimal));
            dt.Columns.Add("LocalWage", typeof(decimal));
            dt.Columns.Add("Local2", typeof(decimal));
            dt.Columns.Add("Sui", typeof(decimal));
            dt.Columns.Add("InsurancePre", typeof(decimal));
            dt.Columns.Add("InsurancePost", typeof(decimal));
            dt.Columns.Add("WageAttachment", typeof(decimal));
            dt.Columns.Add("Advance", typeof(decimal));
            dt.Columns.Add("Net", typeof(decimal));

            string sql = @"SELECT ea.Gross, ea.Commission, ea.RetirementPre, ea.Federal, ea.EEOasdi,
                            ea.EEMedicare, ea.State, ea.LocalWage, ea.Local2, ea.EESui,
                            ea.InsurancePre, ea.InsurancePost, ea.WageAttachment,
                            ea.Advance, ea.Net 
                            FROM EarningsRecords ea
                            INNER JOIN PaycheckHeader ph ON ea.EarningsRecordID = ph.EarningsRecordID
                            WHERE ph.EmployeeID = @EmployeeID
                            AND ph.PayDate = @PayDate";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                cmd.Parameters.AddWithValue("@PayDate", payDate);

                SqlDataReader dr = cmd.ExecuteReader();
                // Only the first pay matching employee and date is read. If none matches, the
                // column reads throw, and the catch leaves the returned table with no rows.
                dr.Read();
                DataRow nr = dt.NewRow();
                nr["Gross"] = NullHandler.ToDecimal(dr["Gross"]);
                nr["Commission"] = NullHandler.ToDecimal(dr["Commission"]);
                nr["RetirementPre"] = NullHandler.ToDecimal(dr["RetirementPre"]);
                nr["Federal"] = NullHandler.ToDecimal(dr["Federal"]);
                nr["Oasdi"] = NullHandler.ToDecimal(dr["EEOasdi"]);
                nr["Medicare"] = NullHandler.ToDecimal(dr["EEMedicare"]);
                nr["State"] = NullHandler.ToDecimal(dr["State"]);
                nr["LocalWage"] = NullHandler.ToDecimal(dr["LocalWage"]);
                nr["Local2"] = NullHandler.ToDecimal(dr["Local2"]);
                nr["Sui"] = NullHandler.ToDecimal(dr["EESui"]);
                nr["InsurancePre"] = NullHandler.ToDecimal(dr["InsurancePre"]);
                nr["InsurancePost"] = NullHandler.ToDecimal(dr["InsurancePost"]);
                nr["WageAttachment"] = NullHandler.ToDecimal(dr["WageAttachment"]);
                nr["Advance"] = NullHandler.ToDecimal(dr["Advance"]);
                nr["Net"] = NullHandler.ToDecimal(dr["Net"]);
                dt.Rows.Add(nr);
                dr.Close();

                sql = @"SELECT SUM(ea.Gross) AS TotalGross, SUM(ea.Commission) AS TotalCommission,
                        SUM(ea.RetirementPre) AS TotalRetirementPre,
                        SUM(ea.Federal) AS TotalFederal, SUM(ea.EEOasdi) AS TotalOasdi,
                        SUM(ea.EEMedicare) AS TotalMedicare, SUM(ea.State) AS TotalState,
                        SUM(ea.LocalWage) AS TotalLocalWage, SUM(ea.Local2) AS TotalLocal2,
                        SUM(ea.EESui) AS TotalSui, SUM(ea.InsurancePre) AS TotalInsurancePre,
                        SUM(ea.InsurancePost) AS TotalInsurancePost,
                        SUM(ea.WageAttachment) AS TotalWageAttachment,
                        SUM(ea.Advance) AS TotalAdvance, SUM(ea.Net) AS TotalNet 
                        FROM EarningsRecords ea
                        INNER JOIN PaycheckHeader ph ON ea.EarningsRecordID = ph.EarningsRecordID
                        WHERE ph.EmployeeID = @EmployeeID
                        AND ph.PayDate BETWEEN @BegDate AND @EndDate";
                // Reuses the command: @EmployeeID is deliberately kept because the totals query
                // uses it again, while @PayDate stays attached unused.
                cmd.CommandText = sql;
                // Same fiscal-year window as GetPriorPays, so the year-to-date row includes the
                // pay shown in row 0.
                cmd.Parameters.AddWithValue("@BegDate", UtilityCode.GetEndOfLastFiscalYear(payDate).AddDays(1));
                cmd.Parameters.AddWithValue("@EndDate", payDate);

                dr = cmd.ExecuteReader();
                dr.Read();
                nr = dt.NewRow();
                nr["Gross"] = NullHandler.ToDecimal(dr["TotalGross"]);
                nr["Commission"] = NullHandler.ToDecimal(dr["TotalCommission"]);
                nr["RetirementPre"] = NullHandler.ToDecimal(dr["TotalRetirementPre"]);
                nr["Federal"] = NullHandler.ToDecimal(dr["TotalFederal"]);
                nr["Oasdi"] = NullHandler.ToDecimal(dr["TotalOasdi"]);
                nr["Medicare"] = NullHandler.ToDecimal(dr["TotalMedicare"]);
                nr["State"] = NullHandler.ToDecimal(dr["TotalState"]);
                nr["LocalWage"] = NullHandler.ToDecimal(dr["TotalLocalWage"]);
                nr["Local2"] = NullHandler.ToDecimal(dr["TotalLocal2"]);
                nr["Sui"] = NullHandler.ToDecimal(dr["TotalSui"]);
                nr["InsurancePre"] = NullHandler.ToDecimal(dr["TotalInsurancePre"]);
                nr["InsurancePost"] = NullHandler.ToDecimal(dr["TotalInsurancePost"]);
                nr["WageAttachment"] = NullHandler.ToDecimal(dr["TotalWageAttachment"]);
                nr["Advance"] = NullHandler.ToDecimal(dr["TotalAdvance"]);
                nr["Net"] = NullHandler.ToDecimal(dr["TotalNet"]);
                dt.Rows.Add(nr);
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }

            // If the second query fails, the table comes back with only the single-pay row.
            return dt;
        }
        /// <summary>
        /// Lists an employee's pay dates with their earnings record IDs, newest first, only up to
        /// today; pays dated after today are left out.
        /// </summary>
        public DataTable GetPayDates(int employeeID)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("EarningsRecordID", typeof(int));
            dt.Columns.Add("PayDate", typeof(DateTime));

            string sql = @"SELECT ea.EarningsRecordID, ph.PayDate 
                           FROM EarningsRecords ea
                           INNER JOIN PaycheckHeader ph ON ea.EarningsRecordID = ph.EarningsRecordID
                           WHERE ph.EmployeeID = @EmployeeID
                           AND ph.PayDate <= @PayDate
                           ORDER BY ph.PayDate DESC";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                // DateTime.Today is midnight today, so with date-only pay dates this includes
                // today's pays.
                cmd.Parameters.AddWithValue("@PayDate", DateTime.Today);

                SqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    DataRow nr = dt.NewRow();
                    nr["EarningsRecordID"] = NullHandler.ToInt32(dr["EarningsRecordID"]);
                    nr["PayDate"] = NullHandler.ToDateMin(dr["PayDate"]);
                    dt.Rows.Add(nr);
                }
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }

            return dt;
        }
        /// <summary>
        /// Maps a display name back to an employee ID; returns zero when nothing matches or on
        /// error, and the first match when several rows match.
        /// </summary>
        public int GetEmployeeID(string employeeName)
        {
            int id = 0;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();

                // Builds "Last, First Middle" the same way the payroll summary does, so a name
                // from that report maps back here. A missing middle name leaves a trailing space,
                // which SQL Server's padded comparison of strings treats as equal to the name
                // without it.
                string sql = @"SELECT EmployeeID FROM Employees WHERE COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' + COALESCE(MiddleName, '') = @Name";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@Name", employeeName);
                id = NullHandler.ToInt32(cmd.ExecuteScalar());
                cmd.Dispose();
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
            return id;
        }
        /// <summary>
        /// Reads the first PayrollTaxRates row into the shared fields, overwriting any earnings
        /// amounts loaded before. Calling Save afterwards would write these rates as paycheck
        /// amounts.
        /// </summary>
        public void GetPayrollTaxRates()
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();

                string sql = @"SELECT * FROM PayrollTaxRates";
                SqlCommand cmd = new SqlCommand(sql, conn);
                SqlDataReader dr = cmd.ExecuteReader();
                dr.Read();
                _federal = NullHandler.ToDecimal(dr["Federal"]);
                _eeOasdi = NullHandler.ToDecimal(dr["EEOasdi"]);
                _erOasdi = NullHandler.ToDecimal(dr["EROasdi"]);
                _eeMedicare = NullHandler.ToDecimal(dr["EEMedicare"]);
                _erMedicare = NullHandler.ToDecimal(dr["ERMedicare"]);
                _state = NullHandler.ToDecimal(dr["State"]);
                _localWage = NullHandler.ToDecimal(dr["LocalWage"]);
                _local2 = NullHandler.ToDecimal(dr["Local2"]);
                _eeSui = NullHandler.ToDecimal(dr["EESui"]);
                dr.Close();
                cmd.Dispose();
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Writes the current field values as rates. The UPDATE has no WHERE clause, so every row
        /// in PayrollTaxRates gets them, and an empty table is left empty. The fields should come
        /// from GetPayrollTaxRates or the property setters first.
        /// </summary>
        public void SavePayrollTaxRates()
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();

                string sql = @"UPDATE PayrollTaxRates
                                SET Federal = @Federal,
                                EEOasdi = @EEOasdi,
                                EROasdi = @EROasdi,
                                EEMedicare = @EEMedicare,
                                ERMedicare = @ERMedicare,
                                State = @State,
                                LocalWage = @LocalWage,
                                Local2 = @Local2,
                                EESui = @EESui";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@Federal", _federal);
                cmd.Parameters.AddWithValue("@EEOasdi", _eeOasdi);
                cmd.Parameters.AddWithValue("@EROasdi", _erOasdi);
                cmd.Parameters.AddWithValue("@EEMedicare", _eeMedicare);
                cmd.Parameters.AddWithValue("@ERMedicare", _erMedicare);
                cmd.Parameters.AddWithValue("@State", _state);
                cmd.Parameters.AddWithValue("@LocalWage", _localWage);
                cmd.Parameters.AddWithValue("@Local2", _local2);
                cmd.Parameters.AddWithValue("@EESui", _eeSui);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Runs four cleanup deletes in sequence, each committing on its own with no transaction.
        /// The order matters: details orphaned by the header deletions in step two are caught in
        /// step three.
        /// </summary>
        public void SyncPayrollData()
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();

                // DELETE MISSING PAYCHECK EARNINGS RECORDS
                string sql = @"DELETE e
                             FROM EarningsRecords e LEFT JOIN PaycheckHeader h ON e.EarningsRecordID = h.EarningsRecordID
                             WHERE h.EarningsRecordID is NULL";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.ExecuteNonQuery();

                // DELETE MISSING PAYCHECK HEADERS
                sql = @"DELETE p
                      FROM PaycheckHeader p LEFT JOIN CheckHeader c ON CONVERT(varchar(3), p.BankID) + p.CheckNumber = CONVERT(varchar(3), c.BankID) + c.CheckNumber
                      WHERE CONVERT(varchar(3), c.BankID) + c.CheckNumber is NULL";
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();

                // DELETE MISSING PAYCHECK DETAILS FROM PAYCHECK HEADERS
                sql = @"DELETE d
                      FROM PaycheckDetails d LEFT JOIN PaycheckHeader h ON d.PaycheckID = h.PaycheckID
                      WHERE h.PaycheckID is NULL";
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();

                // DELETE MISSING PAYCHECK HEADERS FROM PAYCHECK DETAILS
                sql = @"DELETE h
                      FROM PaycheckHeader h LEFT JOIN PaycheckDetails d ON d.PaycheckID = h.PaycheckID
                      WHERE d.PaycheckID is NULL";
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();              
            }
            catch (Exception myError)
            {
                MessageBox.Show(myError.Message);
            }
            finally
            {
                conn.Close();
            }
        }
    }
}

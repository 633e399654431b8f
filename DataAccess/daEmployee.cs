/*
 * Reads and writes rows of the Employees table in SQL Server and shows any database error in a
 * Windows Forms message box instead of throwing it. Each method opens its own connection from
 * UtilityCode.GetConnectionString, runs parameterized SQL and closes the connection afterwards. A
 * caught exception makes the method return its starting default, such as 0, false, an empty string
 * or a partly filled table. The private fields are the one piece of shared state: GetEmployeeInfo
 * or the property setters fill them, and Save writes all of them back at once. Set every field,
 * usually by calling GetEmployeeInfo first, before calling Save.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DataAccess
{
    /// <summary>
    /// Holds one employee record in memory, plus lookup helpers that work only from their arguments
    /// and never touch the fields.
    /// </summary>
    public class daEmployee
    {
        /// <summary>
        /// Nothing in this class reads or writes this field except the property. Save takes the key
        /// as an argument, and GetEmployeeInfo never sets it.
        /// </summary>
        private int _employeeID;
        private string _socialSecurityNumber;
        private string _lastName;
        private string _firstName;
        private string _middleName;
        private string _street;
        private string _city;
        private string _state;
        private string _zip;
        private string _mainPhone;
        private string _secondaryPhone;
        /// <summary>
        /// Non-nullable, so a missing date has to be carried as some DateTime value.
        /// GetEmployeeInfo sets it through NullHandler.ToDateMax.
        /// </summary>
        private DateTime _terminationDate;
        /// <summary>
        /// The withholding, retirement, insurance, attachment and advance amounts below are stored
        /// exactly as given. No method here checks their range.
        /// </summary>
        private decimal _federalWithholdingPercentage;
        private decimal _stateWithholdingPercentage;
        private decimal _localWithholdingPercentage;
        private decimal _retirementPrePercentage;
        private decimal _insurancePre;
        private decimal _insurancePost;
        private decimal _wageAttachmentPercentage;
        private decimal _advance;

        public int EmployeeID
        {
            get { return _employeeID; }
            set { _employeeID = value; }
        }

        public string SocialSecurityNumber
        {
            get { return _socialSecurityNumber; }
            set { _socialSecurityNumber = value; }
        }

        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        public string MiddleName
        {
            get { return _middleName; }
            set { _middleName = value; }
        }

        public string Street
        {
            get { return _street; }
            set { _street = value; }
        }

        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        public string State
        {
            get { return _state; }
            set { _state = value; }
        }

        public string Zip
        {
            get { return _zip; }
            set { _zip = value; }
        }

        public string MainPhone
        {
            get { return _mainPhone; }
            set { _mainPhone = value; }
        }

        public string SecondaryPhone
        {
            get { return _secondaryPhone; }
            set { _secondaryPhone = value; }
        }

        public DateTime TerminationDate
        {
            get { return _terminationDate; }
            set { _terminationDate = value; }
        }

        public decimal FederalWithholdingPercentage
        {
            get { return _federalWithholdingPercentage; }
            set { _federalWithholdingPercentage = value; }
        }

        public decimal StateWithholdingPercentage
        {
            get { return _stateWithholdingPercentage; }
            set { _stateWithholdingPercentage = value; }
        }

        public decimal LocalWithholdingPercentage
        {
            get { return _localWithholdingPercentage; }
            set { _localWithholdingPercentage = value; }
        }

        public decimal RetirementPrePercentage
        {
            get { return _retirementPrePercentage; }
            set { _retirementPrePercentage = value; }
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

        public decimal WageAttachmentPercentage
        {
            get { return _wageAttachmentPercentage; }
            set { _wageAttachmentPercentage = value; }
        }

        public decimal Advance
        {
            get { return _advance; }
            set { _advance = value; }
        }

        /// <summary>
        /// Leaves every field at its default: null strings, zero decimals and DateTime.MinValue.
        /// Setters or GetEmployeeInfo must fill them before Save.
        /// </summary>
        public daEmployee()
        {
        }

        /// <summary>
        /// An employeeID of 0 means insert a new row. Any other value updates that row. Only the
        /// insert returns a new key; the update path and any failed call return 0.
        /// </summary>
        public int Save(int employeeID)
        {
            int newEmployeeID = 0;
            string sql;

            if (employeeID == 0)
            {
                // SCOPE_IDENTITY() runs in the same batch as the INSERT, so it returns the
                // identity created by this statement. It is handed back through the @EmployeeID
                // output parameter.
                sql = @"INSERT INTO Employees
                  (FirstName, MiddleName, LastName, SocialSecurityNumber, 
                   Street, City, State, Zip, MainPhone, SecondaryPhone, TerminationDate, FederalWithholdingPercentage,
                   StateWithholdingPercentage, LocalWithholdingPercentage, RetirementPrePercentage,
                   WageAttachmentPercentage, InsurancePre, InsurancePost, Advance)
                  VALUES
                  (@FirstName, @MiddleName, @LastName, @SocialSecurityNumber, 
                   @Street, @City, @State, @Zip, @MainPhone, @SecondaryPhone, @TerminationDate, @FederalWithholdingPercentage,
                   @StateWithholdingPercentage, @LocalWithholdingPercentage, @RetirementPrePercentage,
                   @WageAttachmentPercentage, @InsurancePre, @InsurancePost, @Advance)                  
                  SET @EmployeeID = SCOPE_IDENTITY()";

                SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    conn.Open();
                    SqlCommand vendorCmd = new SqlCommand(sql, conn);
                    // An output parameter has to be added explicitly so its Value can be read
                    // after the command executes. AddWithValue would make it an input.
                    SqlParameter vendorParam = new SqlParameter("@EmployeeID", SqlDbType.Int);
                    vendorParam.Direction = ParameterDirection.Output;
                    vendorCmd.Parameters.Add(vendorParam);
                    vendorCmd.Parameters.AddWithValue("@FirstName", _firstName);
                    vendorCmd.Parameters.AddWithValue("@MiddleName", _middleName);
                    vendorCmd.Parameters.AddWithValue("@LastName", _lastName);
                    vendorCmd.Parameters.AddWithValue("@SocialSecurityNumber", _socialSecurityNumber);
                    vendorCmd.Parameters.AddWithValue("@Street", _street);
                    vendorCmd.Parameters.AddWithValue("@City", _city);
                    vendorCmd.Parameters.AddWithValue("@State", _state);
                    vendorCmd.Parameters.AddWithValue("@Zip", _zip);
                    vendorCmd.Parameters.AddWithValue("@MainPhone", _mainPhone);
                    vendorCmd.Parameters.AddWithValue("@SecondaryPhone", _secondaryPhone);
                    // The current field value is always sent. An unset date therefore goes to the
                    // database as DateTime.MinValue, never as NULL.
                    vendorCmd.Parameters.AddWithValue("@TerminationDate", _terminationDate);
                    vendorCmd.Parameters.AddWithValue("@FederalWithholdingPercentage", _federalWithholdingPercentage);
                    vendorCmd.Parameters.AddWithValue("@StateWithholdingPercentage", _stateWithholdingPercentage);
                    vendorCmd.Parameters.AddWithValue("@LocalWithholdingPercentage", _localWithholdingPercentage);
                    vendorCmd.Parameters.AddWithValue("@RetirementPrePercentage", _retirementPrePercentage);
                    vendorCmd.Parameters.AddWithValue("@WageAttachmentPercentage", _wageAttachmentPercentage);
                    vendorCmd.Parameters.AddWithValue("@InsurancePre", _insurancePre);
                    vendorCmd.Parameters.AddWithValue("@InsurancePost", _insurancePost);
                    vendorCmd.Parameters.AddWithValue("@Advance", _advance);
                    vendorCmd.ExecuteNonQuery();
                    // Valid only after ExecuteNonQuery has returned. If the insert throws, this
                    // line is skipped and newEmployeeID stays 0.
                    newEmployeeID = (int)vendorParam.Value;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            else
            {
                // Overwrites every listed column, including those the caller did not set, with the
                // current field values. Load the record first so that no data is replaced with
                // defaults.
                sql = @"UPDATE Employees
                  SET FirstName = @FirstName,
                  MiddleName = @MiddleName,
                  LastName = @LastName,
                  SocialSecurityNumber = @SocialSecurityNumber, 
                  Street = @Street,
                  City = @City,
                  State = @State, 
                  Zip = @Zip,
                  MainPhone = @MainPhone, 
                  SecondaryPhone = @SecondaryPhone,
                  TerminationDate = @TerminationDate, 
                  FederalWithholdingPercentage = @FederalWithholdingPercentage,
                  StateWithholdingPercentage = @StateWithholdingPercentage,
                  LocalWithholdingPercentage = @LocalWithholdingPercentage,
                  RetirementPrePercentage = @RetirementPrePercentage,
                  WageAttachmentPercentage = @WageAttachmentPercentage, 
                  InsurancePre = @InsurancePre,
                  InsurancePost = @InsurancePost,
                  Advance = @Advance        
                  WHERE EmployeeID = @EmployeeID";

                SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

                try
                {
                    conn.Open();
                    SqlCommand vendorCmd = new SqlCommand(sql, conn);
                    // The key comes from the argument, not from _employeeID. If no row has this
                    // ID, the update affects nothing and raises no error.
                    vendorCmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                    vendorCmd.Parameters.AddWithValue("@FirstName", _firstName);
                    vendorCmd.Parameters.AddWithValue("@MiddleName", _middleName);
                    vendorCmd.Parameters.AddWithValue("@LastName", _lastName);
                    vendorCmd.Parameters.AddWithValue("@SocialSecurityNumber", _socialSecurityNumber);
                    vendorCmd.Parameters.AddWithValue("@Street", _street);
                    vendorCmd.Parameters.AddWithValue("@City", _city);
                    vendorCmd.Parameters.AddWithValue("@State", _state);
                    vendorCmd.Parameters.AddWithValue("@Zip", _zip);
                    vendorCmd.Parameters.AddWithValue("@MainPhone", _mainPhone);
                    vendorCmd.Parameters.AddWithValue("@SecondaryPhone", _secondaryPhone);
                    vendorCmd.Parameters.AddWithValue("@TerminationDate", _terminationDate);
                    vendorCmd.Parameters.AddWithValue("@FederalWithholdingPercentage", _federalWithholdingPercentage);
                    vendorCmd.Parameters.AddWithValue("@StateWithholdingPercentage", _stateWithholdingPercentage);
                    vendorCmd.Parameters.AddWithValue("@LocalWithholdingPercentage", _localWithholdingPercentage);
                    vendorCmd.Parameters.AddWithValue("@RetirementPrePercentage", _retirementPrePercentage);
                    vendorCmd.Parameters.AddWithValue("@WageAttachmentPercentage", _wageAttachmentPercentage);
                    vendorCmd.Parameters.AddWithValue("@InsurancePre", _insurancePre);
                    vendorCmd.Parameters.AddWithValue("@InsurancePost", _insurancePost);
                    vendorCmd.Parameters.AddWithValue("@Advance", _advance);
                    vendorCmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }

            return newEmployeeID;
        }


        /// <summary>
        /// Compares the name in the upper-cased form "LAST, FIRST MIDDLE" across both the Employees
        /// and Vendors tables. It returns true only when the combined match count is exactly 1. For
        /// example, a name found once in Employees and nowhere in Vendors gives 1 and returns true.
        /// If a vendor also has that name the count is 2, and no match at all gives 0; both return
        /// false.
        /// </summary>
        public bool GoodEmployeeName(string thisName)
        {
            bool goodEmployee = false;
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                // COALESCE turns a missing part into an empty string so the concatenation is not
                // NULL. A missing middle name still leaves the trailing space, so the caller must
                // pass "SMITH, ANN " with that space for a match. UPPER on both sides makes the
                // comparison ignore case.
                string sql = @"SELECT SUM(sumTotal) FROM
                               (SELECT Count(*) AS sumTotal FROM Employees 
                                 WHERE COALESCE(UPPER(LastName), '') + ', ' 
                                    + COALESCE(UPPER(FirstName), '') + ' ' 
                                    + COALESCE(UPPER(MiddleName), '') = UPPER(@Name)
                                UNION ALL
                                SELECT Count(*) AS sumTotal FROM Vendors 
                                 WHERE COALESCE(UPPER(VendorName), '') = UPPER(@Name)) AS tmp";

                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@Name", thisName);
                // SUM over the two COUNT rows always yields one non-null row here, so the cast to
                // int has a value to read.
                int found = (int)cmd.ExecuteScalar();
                if (found == 1)
                {
                    goodEmployee = true;
                }

                cmd.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                conn.Close();
            }

            return goodEmployee;
        }


        /// <summary>
        /// Returns true only when exactly one Employees row has this ID. It returns false for no
        /// match and also when the query fails.
        /// </summary>
        public bool GoodEmployeeID(int thisID)
        {
            bool goodEmployee = false;

            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                string sql = @"SELECT Count(*) FROM Employees WHERE EmployeeID = @EmployeeID";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", thisID);

                int found = (int)cmd.ExecuteScalar();
                if (found == 1)
                {
                    goodEmployee = true;
                }

                cmd.Dispose();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                conn.Close();
            }

            return goodEmployee;
        }

        /// <summary>
        /// Builds a two-column table of ID and "Last, First Middle" display name, sorted by last
        /// name. The rows are copied out of the reader, so the table still works after the
        /// connection closes.
        /// </summary>
        public DataTable GetEmployees(bool showAll)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("EmployeeID", typeof(int));
            dt.Columns.Add("EmployeeName", typeof(string));

            string sql;

            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn.Open();

                if (showAll)
                {
                    // WHERE 1=1 keeps every row, terminated employees included.
                    sql = @"SELECT EmployeeID, COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' 
                                    + COALESCE(MiddleName, '') AS EmployeeName
                                FROM Employees
                                WHERE 1=1
                                ORDER BY LastName";
                }
                else {
                    // A NULL TerminationDate is replaced with a far-future date, so employees with
                    // no termination date stay in the list. The comparison is strictly greater, so
                    // someone terminated today is left out and someone terminated tomorrow stays
                    // in.
                    sql = @"SELECT EmployeeID, COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' 
                                    + COALESCE(MiddleName, '') AS EmployeeName
                                FROM Employees
                                WHERE ISNULL(TerminationDate, '12/31/2099') > @TermDate
                                ORDER BY LastName";
                }

                SqlCommand cmd = new SqlCommand(sql, conn);
                // Added in both branches. The show-all query has no @TermDate and just ignores the
                // parameter.
                cmd.Parameters.AddWithValue("@TermDate", DateTime.Today);
                
                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    DataRow dr = dt.NewRow();
                    dr["EmployeeID"] = Pelbeza.NullHandler.ToInt32(reader["EmployeeID"]);
                    dr["EmployeeName"] = reader["EmployeeName"].ToString();
                    dt.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return dt;
        }

        /// <summary>
        /// Same list as the single-argument overload, but with an extra row for oldID inserted at
        /// the top. A caller can use this to keep showing a previously chosen employee who may now
        /// be filtered out.
        /// </summary>
        public DataTable GetEmployees(bool showAll, int oldID)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("EmployeeID", typeof(int));
            dt.Columns.Add("EmployeeName", typeof(string));

            string sql;

            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn.Open();

                if (showAll)
                {
                    sql = @"SELECT EmployeeID, COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' 
                                    + COALESCE(MiddleName, '') AS EmployeeName
                                FROM Employees
                                WHERE 1=1
                                ORDER BY LastName";
                }
                else
                {
                    sql = @"SELECT EmployeeID, COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' 
                                    + COALESCE(MiddleName, '') AS EmployeeName
                                FROM Employees
                                WHERE ISNULL(TerminationDate, '12/31/2099') > @TermDate
                                ORDER BY LastName";
                }

                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@TermDate", DateTime.Today);

                SqlDataReader reader = cmd.ExecuteReader();

                DataRow dr;

                while (reader.Read())
                {
                    dr = dt.NewRow();
                    dr["EmployeeID"] = Pelbeza.NullHandler.ToInt32(reader["EmployeeID"]);
                    dr["EmployeeName"] = reader["EmployeeName"].ToString();
                    dt.Rows.Add(dr);
                }

                dr = dt.NewRow();
                dr["EmployeeID"] = oldID;
                // GetEmployeeName opens its own second connection, so it does not clash with the
                // reader still open on conn. It also reports its own errors. If oldID is already
                // in the list, this produces a second row for the same employee.
                dr["EmployeeName"] = GetEmployeeName(oldID);
                // InsertAt(0) places the row first, ahead of the sorted rows, whatever its name.
                dt.Rows.InsertAt(dr, 0);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return dt;
        }

        /// <summary>
        /// Lists only employees who are not terminated, showing a short name made of last name,
        /// first name and just the middle initial.
        /// </summary>
        public DataTable GetEmployeesQuikQuote()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("EmployeeID", typeof(int));
            dt.Columns.Add("EmployeeName", typeof(string));

            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                // LEFT(...,1) keeps one character of the middle name. With no middle name it
                // yields an empty string, so a name like "Smith, Ann " keeps its trailing space.
                string sql = @"SELECT EmployeeID, COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' 
                                    + LEFT(COALESCE(MiddleName, ''),1) AS EmployeeName
                                FROM Employees
                                WHERE ISNULL(TerminationDate, '12/31/2099') > @TermDate
                                ORDER BY LastName";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@TermDate", DateTime.Today);
                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    DataRow dr = dt.NewRow();
                    dr["EmployeeID"] = Pelbeza.NullHandler.ToInt32(reader["EmployeeID"]);
                    // The display name from the query is passed through UtilityCode.Left with
                    // length 15 before it is stored.
                    dr["EmployeeName"] = Pelbeza.UtilityCode.Left(reader["EmployeeName"].ToString(), 15);
                    dt.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return dt;
        }

        /// <summary>
        /// Changes only the three name columns of one employee and leaves every other column and
        /// the in-memory fields untouched.
        /// </summary>
        public void ChangeEmployeeName(int employeeID, string newLastName, string newFirstName, string newMiddleName)
        {
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                string sql = @"UPDATE Employees 
                                SET LastName = @LastName, FirstName = @FirstName,
                                MiddleName = @MiddleName
                                WHERE EmployeeID = @EmployeeID";

                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("EmployeeID", employeeID);
                cmd.Parameters.AddWithValue("@LastName", newLastName);
                cmd.Parameters.AddWithValue("@FirstName", newFirstName);
                cmd.Parameters.AddWithValue("@MiddleName", newMiddleName);

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the "Last, First Middle" string for one employee. ExecuteScalar gives null when
        /// no row matches, and NullHandler.MyToString turns that result into the returned string.
        /// If an exception occurs, the starting empty string is returned.
        /// </summary>
        public string GetEmployeeName(int employeeID)
        {
            string employeeName = "";
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                // Uses the same formatting as GetEmployees and GetEmployeeID, so the strings it
                // returns can be passed back into GetEmployeeID.
                string sql = @"SELECT COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' + COALESCE(MiddleName, '')
                                FROM Employees 
                                WHERE EmployeeID = @EmployeeID";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", employeeID);

                employeeName = Pelbeza.NullHandler.MyToString(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                conn.Close();
            }

            return employeeName;
        }

        /// <summary>
        /// Reads only the LastName column of one row. The value goes through
        /// NullHandler.MyToString, and the empty string stays in place if the query throws.
        /// </summary>
        public string GetLastName(int employeeID)
        {
            string lastName = "";
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                string sql = @"SELECT LastName FROM Employees 
                                WHERE EmployeeID = @EmployeeID";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", employeeID);

                lastName = Pelbeza.NullHandler.MyToString(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                conn.Close();
            }

            return lastName;
        }


        /// <summary>
        /// The reverse of GetEmployeeName: it matches the full concatenated name exactly. If
        /// several employees share that name, ExecuteScalar returns the ID from the first row the
        /// server sends back; the query has no ORDER BY. The result goes through
        /// NullHandler.ToInt32, and 0 stays in place if an exception occurs.
        /// </summary>
        public int GetEmployeeID(string employeeName)
        {
            int employeeID = 0;
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                string sql = @"SELECT EmployeeID 
                                FROM Employees 
                                WHERE (COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' + COALESCE(MiddleName, '')) = @EmployeeName";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeName", employeeName);
                employeeID = Pelbeza.NullHandler.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            finally
            {
                conn.Close();
            }

            return employeeID;
        }

        /// <summary>
        /// Fills the private fields from one Employees row so that properties and Save can use
        /// them. If no row matches, the loop body never runs and every field keeps its previous
        /// value. _employeeID is not set here.
        /// </summary>
        public void GetEmployeeInfo(int employeeID)
        {
            string sql = @"SELECT * FROM Employees WHERE EmployeeID = @EmployeeID";
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                // CommandBehavior.CloseConnection makes reader.Close also close the connection.
                // That is why this method has no finally block calling conn.Close.
                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (reader.Read())
                {
                    // Convert.ToString turns a DBNull column into an empty string, so NULL text
                    // columns come back as "" rather than null.
                    _lastName = Convert.ToString(reader["LastName"]);
                    _firstName = Convert.ToString(reader["FirstName"]);
                    _middleName = Convert.ToString(reader["MiddleName"]);
                    _socialSecurityNumber = Convert.ToString(reader["SocialSecurityNumber"]);
                    _street = Convert.ToString(reader["Street"]);
                    _city = Convert.ToString(reader["City"]);
                    _state = Convert.ToString(reader["State"]);
                    _zip = Convert.ToString(reader["Zip"]);
                    _mainPhone = Convert.ToString(reader["MainPhone"]);
                    _secondaryPhone = Convert.ToString(reader["SecondaryPhone"]);
                    _terminationDate = Pelbeza.NullHandler.ToDateMax(reader["TerminationDate"]);
                    // Numeric columns go through NullHandler.ToDecimal, which handles DBNull
                    // values from the database.
                    _federalWithholdingPercentage = Pelbeza.NullHandler.ToDecimal(reader["FederalWithholdingPercentage"]);
                    _stateWithholdingPercentage = Pelbeza.NullHandler.ToDecimal(reader["StateWithholdingPercentage"]);
                    _localWithholdingPercentage = Pelbeza.NullHandler.ToDecimal(reader["LocalWithholdingPercentage"]);
                    _retirementPrePercentage = Pelbeza.NullHandler.ToDecimal(reader["RetirementPrePercentage"]);
                    _wageAttachmentPercentage = Pelbeza.NullHandler.ToDecimal(reader["WageAttachmentPercentage"]);
                    _insurancePre = Pelbeza.NullHandler.ToDecimal(reader["InsurancePre"]);
                    _insurancePost = Pelbeza.NullHandler.ToDecimal(reader["InsurancePost"]);
                    _advance = Pelbeza.NullHandler.ToDecimal(reader["Advance"]);
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Deletes an employee only when nothing else refers to the ID. It returns true only after
        /// the DELETE runs. A reference found or any exception returns false and leaves the row in
        /// place.
        /// </summary>
        public bool Delete(int employeeID)
        {
            bool deleted = false;
            int counter = 0;

            // The same ID is looked up as VendorID in BillHeader and CheckHeader, as ControlID in
            // the detail and journal tables, and as SalesmanID in Deals. UNION ALL keeps every
            // count, so SUM adds them all. For example, one JournalEntryDetails row with ControlID
            // 7 and no other use gives 1, so employee 7 is not deleted.
            string sql = @"SELECT SUM(counter) FROM
                    (SELECT COUNT(*) AS counter FROM BillHeader
                    WHERE VendorID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM BillDetails
                    WHERE ControlID = @ControlID
                        
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM CheckHeader
                    WHERE VendorID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM CheckDetails
                    WHERE ControlID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM BankDebitDetails
                    WHERE ControlID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM DepositDetails
                    WHERE ControlID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM JournalEntryDetails
                    WHERE ControlID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM Deals
                    WHERE SalesmanID = @ControlID) AS tmp";

            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                var cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@ControlID", employeeID);
                // Both the check and the DELETE run on this one open connection, one after the
                // other. They run as two separate statements, not in one transaction.
                counter = Pelbeza.NullHandler.ToInt32(cmd.ExecuteScalar());

                // Any count above zero blocks the delete.
                if (counter > 0)
                {
                    deleted = false;
                }
                else
                {
                    sql = @"DELETE FROM Employees WHERE EmployeeID = @EmployeeID";
                    // The counting command is replaced by a new one on the same connection. The
                    // DELETE uses its own @EmployeeID parameter.
                    cmd = new SqlCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@EmployeeID", employeeID);
                    cmd.ExecuteNonQuery();
                    deleted = true;
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }

            return deleted;
        }

    }
}

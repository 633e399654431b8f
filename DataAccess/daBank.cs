/*
 * Reads and writes rows of the Banks table in SQL Server, either as one bank record held in this
 * instance's private fields or through stateless lookups. GetBankInfo and GetCalcParameters load
 * those fields from a row chosen by BankID. Callers can change the fields through the properties,
 * and Save(int) writes all of them back as an insert or an update. The other methods take their
 * values as arguments and return results directly. Each method opens its own SqlConnection from
 * UtilityCode.GetConnectionString and uses parameterized SQL. Every method catches any exception,
 * shows its message in a MessageBox and carries on with whatever its result variable held at that
 * moment.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Pelbeza;

namespace DataAccess
{
    public class daBank
    {
        /// <summary>
        /// Backing fields for one bank row. They start as null, zero or false. GetBankInfo fills
        /// all eighteen, GetCalcParameters fills only the four calculation fields, and Save(int)
        /// sends all eighteen to the database.
        /// </summary>
        private string _bankName;
        private string _street;
        private string _city;
        private string _state;
        private string _zip;
        private string _altStreet;
        private string _altCity;
        private string _altState;
        private string _altZip;
        private string _phone;
        private string _fax;
        private double _prepaidFinanceCharge;
        private double _vsi;
        /// <summary>
        /// Held as Int16, but GetBankInfo and GetCalcParameters fill it through NullHandler.ToByte,
        /// and Save(int) sends it as an Int16 parameter.
        /// </summary>
        private Int16 _paymentsPerYear;
        private Int16 _yearLengthInDays;
        private string _financialInstitutionNumber;
        private Boolean _indirectLender;
        private double _reservePercentage;

        /// <summary>
        /// The properties are plain pass-throughs with no validation, so a value set here reaches
        /// the database unchanged on the next Save(int).
        /// </summary>
        public string BankName
        {
            get { return _bankName; }
            set { _bankName = value; }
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
        public string AltStreet
        {
            get { return _altStreet; }
            set { _altStreet = value; }
        }
        public string AltCity
        {
            get { return _altCity; }
            set { _altCity = value; }
        }
        public string AltState
        {
            get { return _altState; }
            set { _altState = value; }
        }
        public string AltZip
        {
            get { return _altZip; }
            set { _altZip = value; }
        }
        public string Phone
        {
            get { return _phone; }
            set { _phone = value; }
        }
        public string Fax
        {
            get { return _fax; }
            set { _fax = value; }
        }
        public double PrepaidFinanceCharge
        {
            get { return _prepaidFinanceCharge; }
            set { _prepaidFinanceCharge = value; }
        }
        public double Vsi
        {
            get { return _vsi; }
            set { _vsi = value; }
        }
        public Int16 PaymentsPerYear
        {
            get { return _paymentsPerYear; }
            set { _paymentsPerYear = value; }
        }
        public Int16 YearLengthInDays
        {
            get { return _yearLengthInDays; }
            set { _yearLengthInDays = value; }
        }
        public string FinancialInstitutionNumber
        {
            get { return _financialInstitutionNumber; }
            set { _financialInstitutionNumber = value; }
        }
        public Boolean IndirectLender
        {
            get { return _indirectLender; }
            set { _indirectLender = value; }
        }
        public double ReservePercentage
        {
            get { return _reservePercentage; }
            set { _reservePercentage = value; }
        }
        /// <summary>
        /// Leaves every field at its default. Call GetBankInfo or set the properties before
        /// Save(int); otherwise the string parameters are built from null fields and the numbers
        /// from zero.
        /// </summary>
        public daBank()
        {
        }

        /// <summary>
        /// Loads all eighteen fields from the Banks row whose BankID matches. The caller then reads
        /// the data through the properties, since the method returns nothing. If no row matches, or
        /// the query throws, the fields keep whatever values they had before the call.
        /// </summary>
        public void GetBankInfo(Int32 thisBankID)
        {
            // The column list matches the eighteen backing fields one for one, so a column added
            // to the table needs a field, a property, a line in the read loop and parameters in
            // both Save methods.
            string strSQL =
                "SELECT BankName, Street, City,\r\n" +
                "            State, Zip, \r\n" +
                "            AltStreet, AltCity, AltState, AltZip,\r\n" +
                "            Phone, Fax, \r\n" +
                "            PrepaidFinanceCharge, Vsi, PaymentsPerYear,\r\n" +
                "            YearLengthInDays, FinancialInstitutionNumber, \r\n" +
                "            IndirectLender, ReservePercentage\r\n" +
                "            FROM Banks WHERE BankID = @BankID";

            SqlConnection myConnection =
                new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);

                myCommand.Parameters.AddWithValue("@BankID", thisBankID);

                // CommandBehavior.CloseConnection ties the connection to the reader. The finally
                // block below still closes the connection explicitly, because the reader is never
                // closed here.
                SqlDataReader myReader =
                    myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                // A loop rather than a single Read, so if several rows shared a BankID, the last
                // one read would win. With none, the body never runs.
                while (myReader.Read())
                {
                    // Each column passes through a NullHandler converter that matches the field's
                    // type, rather than a direct cast.
                    _bankName = NullHandler.MyToString(myReader["BankName"]);
                    _street = NullHandler.MyToString(myReader["Street"]);
                    _city = NullHandler.MyToString(myReader["City"]);
                    _state = NullHandler.MyToString(myReader["State"]);
                    _zip = NullHandler.MyToString(myReader["Zip"]);
                    _altStreet = NullHandler.MyToString(myReader["AltStreet"]);
                    _altCity = NullHandler.MyToString(myReader["AltCity"]);
                    _altState = NullHandler.MyToString(myReader["AltState"]);
                    _altZip = NullHandler.MyToString(myReader["AltZip"]);
                    _phone = NullHandler.MyToString(myReader["Phone"]);
                    _fax = NullHandler.MyToString(myReader["Fax"]);
                    _prepaidFinanceCharge =
                        NullHandler.ToDouble(myReader["PrepaidFinanceCharge"]);
                    _vsi = NullHandler.ToDouble(myReader["Vsi"]);
                    _paymentsPerYear = NullHandler.ToByte(myReader["PaymentsPerYear"]);
                    _yearLengthInDays = NullHandler.ToInt16(myReader["YearLengthInDays"]);
                    _financialInstitutionNumber =
                        NullHandler.MyToString(myReader["FinancialInstitutionNumber"]);
                    _indirectLender =
                        NullHandler.ToBool(myReader["IndirectLender"]);
                    _reservePercentage =
                        NullHandler.ToDouble(myReader["ReservePercentage"]);
                }
            }
            catch (Exception err)
            {
                // Errors are reported to the user here and not rethrown, so a caller cannot tell a
                // failed load from a successful one except by inspecting the fields.
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return;
        }
        /// <summary>
        /// Returns BankID and BankName for the banks whose IndirectLender flag equals the argument,
        /// sorted by name. The result is shaped for binding to lists such as a combo box.
        /// </summary>
        public DataTable GetBanks(Boolean indirectLender)
        {
            // The schema is built before any database work, so even when the query fails the
            // caller gets a table with both columns and zero rows, or only the rows read before
            // the failure.
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("BankID", typeof(Int32));
            thisDataTable.Columns.Add("BankName", typeof(string));

            string strSQL = 
                        "SELECT BankID, BankName FROM Banks \r\n" +
                        "                            WHERE IndirectLender = @IndirectLender\r\n" +
                        "                            ORDER BY BankName";

            SqlConnection myConnection =
               new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand =
                   new SqlCommand(strSQL, myConnection);
                myCommand.Parameters.AddWithValue("@IndirectLender", indirectLender);

                // This reader is opened without CloseConnection, so the finally block is what
                // closes the connection.
                SqlDataReader myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    DataRow thisRow = thisDataTable.NewRow();
                    thisRow["BankID"] = NullHandler.ToInt32(myReader["BankID"]);
                    // Calling ToString on a DBNull value gives an empty string, so a missing name
                    // becomes "" rather than a null cell.
                    thisRow["BankName"] = myReader["BankName"].ToString();
                    thisDataTable.Rows.Add(thisRow);
            }
            // Reached only when the loop finishes; if a read throws, this is skipped, and the
            // connection close in finally ends the reader's use.
            myReader.Close();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }

            return thisDataTable;
        }
        /// <summary>
        /// Same as GetBanks(Boolean) but with no filter, so every bank appears, sorted by name. It
        /// returns the same two-column shape, including an empty table on error.
        /// </summary>
        public DataTable GetBanks()
        {
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("BankID", typeof(Int32));
            thisDataTable.Columns.Add("BankName", typeof(string));

            string strSQL =
                        "SELECT BankID, BankName FROM Banks \r\n" +
                        "                            ORDER BY BankName";

            SqlConnection myConnection =
               new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                SqlCommand myCommand =
                   new SqlCommand(strSQL, myConnection);

                SqlDataReader myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    DataRow thisRow = thisDataTable.NewRow();
                    thisRow["BankID"] = NullHandler.ToInt32(myReader["BankID"]);
                    thisRow["BankName"] = myReader["BankName"].ToString();
                    thisDataTable.Rows.Add(thisRow);
                }
                myReader.Close();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }

            return thisDataTable;
        }
        /// <summary>
        /// Writes the instance fields to Banks. An argument of 0 inserts a new row and returns its
        /// generated BankID. Any other value updates the row with that BankID and returns 0. For
        /// example, Save(0) on a new record might return 42, while Save(42) after editing returns
        /// 0, so the caller must keep the ID it passed in.
        /// </summary>
        public int Save(int thisBank)
        {
            int thisID = 0;
            string strSQL;
            if(thisBank == 0)
            {
                // SCOPE_IDENTITY in the same batch returns the identity value made by this INSERT
                // in this scope, so identities from triggers or other sessions do not leak into
                // the result.
                strSQL =
                  "INSERT INTO Banks\r\n" +
                  "                  (BankName, Street, City, State, Zip, \r\n" +
                  "                  AltStreet, AltCity, AltState, AltZip,\r\n" +
                  "                  Phone, Fax, PrepaidFinanceCharge, Vsi, \r\n" +
                  "                  PaymentsPerYear, YearLengthInDays, \r\n" +
                  "                  FinancialInstitutionNumber, IndirectLender,\r\n" +
                  "                  ReservePercentage)\r\n" +
                  "                  VALUES\r\n" +
                  "                  (@BankName, @Street, @City, @State, @Zip,\r\n" +
                  "                  @AltStreet, @AltCity, @AltState, @AltZip,  \r\n" +
                  "                  @Phone, @Fax, @PrepaidFinanceCharge, @Vsi, \r\n" +
                  "                  @PaymentsPerYear, @YearLengthInDays, \r\n" +
                  "                  @FinancialInstitutionNumber, @IndirectLender,\r\n" +
                  "                  @ReservePercentage)\r\n" +
                  "                  SET @BankID = SCOPE_IDENTITY()";

                SqlConnection myConnection =
                    new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    myConnection.Open();

                    SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);
                    // The output parameter must be added before execution; SqlClient fills its
                    // Value only after ExecuteNonQuery completes.
                    SqlParameter idParameter =
                        new SqlParameter("@BankID", SqlDbType.Int);
                    idParameter.Direction = ParameterDirection.Output;
                    myCommand.Parameters.Add(idParameter);
                    myCommand.Parameters.AddWithValue("@BankName", _bankName);
                    myCommand.Parameters.AddWithValue("@Street", _street);
                    myCommand.Parameters.AddWithValue("@City", _city);
                    myCommand.Parameters.AddWithValue("@State", _state);
                    myCommand.Parameters.AddWithValue("@Zip", _zip);
                    myCommand.Parameters.AddWithValue("@AltStreet", _altStreet);
                    myCommand.Parameters.AddWithValue("@AltCity", _altCity);
                    myCommand.Parameters.AddWithValue("@AltState", _altState);
                    myCommand.Parameters.AddWithValue("@AltZip", _altZip);
                    myCommand.Parameters.AddWithValue("@Phone", _phone);
                    myCommand.Parameters.AddWithValue("@Fax", _fax);
                    myCommand.Parameters.AddWithValue("@PrepaidFinanceCharge", _prepaidFinanceCharge);
                    myCommand.Parameters.AddWithValue("@Vsi", _vsi);
                    myCommand.Parameters.AddWithValue("@PaymentsPerYear", _paymentsPerYear);
                    myCommand.Parameters.AddWithValue("@YearLengthInDays", _yearLengthInDays);
                    myCommand.Parameters.AddWithValue("@FinancialInstitutionNumber", _financialInstitutionNumber);
                    myCommand.Parameters.AddWithValue("@IndirectLender", _indirectLender);
                    myCommand.Parameters.AddWithValue("@ReservePercentage", _reservePercentage);
                    myCommand.ExecuteNonQuery();

                    // If anything above throws, this line is skipped and thisID stays 0, which is
                    // the same value an update returns.
                    thisID = (Int32)idParameter.Value;
                }
                catch (Exception err)
                {
                    System.Windows.Forms.MessageBox.Show(err.Message);
                }
                finally
                {
                    myConnection.Close();
                }
            }
            else
            {
                 // The update rewrites every column from the fields, not just the changed ones.
                 // Fields never loaded or set will overwrite stored values with null or zero.
                 strSQL =
                 "UPDATE Banks\r\n" +
                 "                  SET BankName = @BankName, \r\n" +
                 "                  Street = @Street, City = @City,\r\n" +
                 "                  State = @State, Zip = @Zip,\r\n" +
                 "                  AltStreet = @AltStreet, AltCity = @AltCity,\r\n" +
                 "                  AltState = @AltState, AltZip = @AltZip,\r\n" +
                 "                  Phone = @Phone, Fax = @Fax, \r\n" +
                 "                  PrepaidFinanceCharge = @PrepaidFinanceCharge,\r\n" +
                 "                  Vsi = @Vsi, PaymentsPerYear = @PaymentsPerYear,\r\n" +
                 "                  YearLengthInDays = @YearLengthInDays,\r\n" +
                 "                  FinancialInstitutionNumber = @FinancialInstitutionNumber,\r\n" +
                 "                  IndirectLender = @IndirectLender,\r\n" +
                 "                  ReservePercentage = @ReservePercentage    \r\n" +
                 "                  WHERE BankID = @BankID";

                SqlConnection myConnection =
                    new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    myConnection.Open();
                    SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);
                    myCommand.Parameters.AddWithValue("BankID", thisBank);
                    myCommand.Parameters.AddWithValue("@BankName", _bankName);
                    myCommand.Parameters.AddWithValue("@Street", _street);
                    myCommand.Parameters.AddWithValue("@City", _city);
                    myCommand.Parameters.AddWithValue("@State", _state);
                    myCommand.Parameters.AddWithValue("@Zip", _zip);
                    myCommand.Parameters.AddWithValue("@AltStreet", _altStreet);
                    myCommand.Parameters.AddWithValue("@AltCity", _altCity);
                    myCommand.Parameters.AddWithValue("@AltState", _altState);
                    myCommand.Parameters.AddWithValue("@AltZip", _altZip);
                    myCommand.Parameters.AddWithValue("@Phone", _phone);
                    myCommand.Parameters.AddWithValue("@Fax", _fax);
                    myCommand.Parameters.AddWithValue("@PrepaidFinanceCharge",_prepaidFinanceCharge);
                    myCommand.Parameters.AddWithValue("@Vsi", _vsi);
                    myCommand.Parameters.AddWithValue("@PaymentsPerYear", _paymentsPerYear);
                    myCommand.Parameters.AddWithValue("@YearLengthInDays", _yearLengthInDays);
                    myCommand.Parameters.AddWithValue("@FinancialInstitutionNumber", _financialInstitutionNumber);
                    myCommand.Parameters.AddWithValue("@IndirectLender", _indirectLender);
                    myCommand.Parameters.AddWithValue("@ReservePercentage", _reservePercentage);

                    myCommand.ExecuteNonQuery();
                }
                catch (Exception err)
                {
                    System.Windows.Forms.MessageBox.Show(err.Message);
                }
                finally
                {
                    myConnection.Close();
                }
            }
            // Holds the new identity after a successful insert, and 0 after an update or after any
            // exception.
            return thisID;
        }
        /// <summary>
        /// Inserts a bank from a positional list rather than from the instance fields, and returns
        /// the new BankID (0 on failure). It reads indexes 0 and 2 through 14, so the list needs at
        /// least 15 items. A shorter list throws ArgumentOutOfRangeException, which the catch shows
        /// as a message. Index 1 is never read.
        /// </summary>
        public int Save(ArrayList thisList)
        {
            int thisID = 0;
            // Unlike Save(int), the column list omits the four Alt address columns, so those
            // columns take whatever the table gives an omitted column.
            string strSQL =
                                "INSERT INTO Banks\r\n" +
                                "                (BankName, Street, City, State, Zip, \r\n" +
                                "                Phone, Fax, PrepaidFinanceCharge, Vsi, \r\n" +
                                "                PaymentsPerYear, YearLengthInDays, \r\n" +
                                "                FinancialInstitutionNumber, IndirectLender,\r\n" +
                                "                ReservePercentage)\r\n" +
                                "                VALUES\r\n" +
                                "                (@BankName, @Street, @City, @State, @Zip,\r\n" +
                                "                @Phone, @Fax, @PrepaidFinanceCharge, @Vsi, \r\n" +
                                "                @PaymentsPerYear, @YearLengthInDays, \r\n" +
                                "                @FinancialInstitutionNumber, @IndirectLender,\r\n" +
                                "                @ReservePercentage)\r\n" +
                                "                SET @BankID = SCOPE_IDENTITY()";

                            SqlConnection myConnection =
                                new SqlConnection(UtilityCode.GetConnectionString());
                            try
                            {
                                myConnection.Open();

                                SqlCommand myCommand =
                                new SqlCommand(strSQL, myConnection);
                                SqlParameter idParameter =
                                    new SqlParameter("@BankID", SqlDbType.Int);
                                idParameter.Direction = ParameterDirection.Output;
                                myCommand.Parameters.Add(idParameter);
                                // Name and address values are passed through as the raw list
                                // objects. The numeric and flag items from index 8 on go through
                                // NullHandler converters first.
                                myCommand.Parameters.AddWithValue("@BankName", thisList[0]);
                                myCommand.Parameters.AddWithValue("@Street", thisList[2]);
                                myCommand.Parameters.AddWithValue("@City", thisList[3]);
                                myCommand.Parameters.AddWithValue("@State", thisList[4]);
                                myCommand.Parameters.AddWithValue("@Zip", thisList[5]);
                                myCommand.Parameters.AddWithValue("@Phone", thisList[6]);
                                myCommand.Parameters.AddWithValue("@Fax", thisList[7]);
                                // PrepaidFinanceCharge and Vsi are sent as decimals here, while
                                // Save(int) sends the double fields, so the parameter types differ
                                // between the two insert paths.
                                myCommand.Parameters.AddWithValue("@PrepaidFinanceCharge", NullHandler.ToDecimal(thisList[8]));
                                myCommand.Parameters.AddWithValue("@Vsi", NullHandler.ToDecimal(thisList[9]));
                                myCommand.Parameters.AddWithValue("@PaymentsPerYear", NullHandler.ToByte(thisList[10]));
                                myCommand.Parameters.AddWithValue("@YearLengthInDays", NullHandler.ToInt16(thisList[11]));
                                myCommand.Parameters.AddWithValue("@FinancialInstitutionNumber", NullHandler.MyToString(thisList[12]));
                                myCommand.Parameters.AddWithValue("@IndirectLender", NullHandler.ToBool(thisList[13]));
                                myCommand.Parameters.AddWithValue("@ReservePercentage", NullHandler.ToDouble(thisList[14]));
                                myCommand.ExecuteNonQuery();

                                // Read only after ExecuteNonQuery has run; on any exception before
                                // this point the method returns 0.
                                thisID = (Int32)idParameter.Value;
                            }
                            catch (Exception err)
                            {
                                System.Windows.Forms.MessageBox.Show(err.Message);
                            }
                            finally
                            {
                                myConnection.Close();
                            }
            return thisID;
        }
        /// <summary>
        /// Tells whether a bank name is already stored. The result is true only when exactly one
        /// row has that name: a count of 0 gives false, and so does a count of 2 or more.
        /// </summary>
        public Boolean FoundBankName(string thisName)
        {
            Boolean thisFound = false;
            string strSQL =
                "SELECT COUNT(*) FROM Banks WHERE BankName = @BankName";

            SqlConnection myConnection =
                    new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);

                myCommand.Parameters.AddWithValue("@BankName", thisName);

                // COUNT(*) comes back from SQL Server as an int, so the direct cast of the scalar
                // succeeds. On an exception, thisFound stays false.
                int thisCount = (int)myCommand.ExecuteScalar();
                if (thisCount == 1)
                {
                    thisFound = true;
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }

            return thisFound;
        }
        /// <summary>
        /// Looks up a BankID by exact name. ExecuteScalar returns only the first column of the
        /// first row, so if several banks share the name, the ID of whichever row the server
        /// returns first is used.
        /// </summary>
        public int GetBankID(string bankName)
        {
            int bankID = 0;
            string strSQL =
                "SELECT BankID FROM Banks WHERE BankName = @BankName";
            SqlConnection myConnection =
                    new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);

                myCommand.Parameters.AddWithValue("@BankName", bankName);
                 // When no bank matches, ExecuteScalar gives null, and the returned ID is whatever
                 // NullHandler.ToInt32 makes of that. On an exception, bankID stays 0.
                 bankID = NullHandler.ToInt32(myCommand.ExecuteScalar());
                }
                
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }

            return bankID;
        }
        /// <summary>
        /// Returns every bank name, each passed through UtilityCode.GetFixedLengthString with len1.
        /// The query has no ORDER BY, so the list follows whatever order the server returns, unlike
        /// the sorted GetBanks results.
        /// </summary>
        public ArrayList GetFixedLengthList(int len1 )
        {
            ArrayList thisList = new ArrayList();
            string strSQL =
                                "SELECT [BankName] FROM Banks" ; 

            SqlConnection myConnection =
                   new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);

                // The reader owns the connection through CloseConnection. The explicit reader
                // close and the finally close both end up closing the same connection.
                SqlDataReader myReader =
                    myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                while (myReader.Read())
                {
                    thisList.Add(UtilityCode.GetFixedLengthString(myReader["BankName"].ToString(), len1));
                }
                myReader.Close();

            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return thisList;
        }
        /// <summary>
        /// Loads only PaymentsPerYear, YearLengthInDays, PrepaidFinanceCharge and Vsi for one bank
        /// into the instance fields, leaving the other fields untouched. A caller doing payment
        /// calculations reads them back through the properties.
        /// </summary>
        public void GetCalcParameters(int bankID)
        {
            // The string pieces join [Vsi] directly to FROM with no space; the closing bracket is
            // what keeps the two tokens apart.
            string strSQL =
            "SELECT [PaymentsPerYear], [YearLengthInDays], \r\n" +
            "                            [PrepaidFinanceCharge], [Vsi]" +
            "FROM Banks \r\n" +
            "                            WHERE [BankID] = @BankID";

            SqlConnection myConnection =
                    new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", bankID);

                // With no finally block in this method, the connection is closed only by closing
                // this reader, which CloseConnection links to the connection.
                SqlDataReader myReader =
                    myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                // Reads at most one row. If the BankID does not exist, the four fields keep their
                // previous values.
                if (myReader.Read())
                {
                    _paymentsPerYear = NullHandler.ToByte(myReader["PaymentsPerYear"]);
                    _yearLengthInDays = NullHandler.ToInt16(myReader["YearLengthIndays"]);
                    _prepaidFinanceCharge = NullHandler.ToDouble(myReader["PrepaidFinanceCharge"]);
                    _vsi = NullHandler.ToDouble(myReader["Vsi"]);
                }
                myReader.Close();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }

        }
        /// <summary>
        /// Returns the name for a BankID, or "" if the query throws, because thisBankName starts
        /// empty. A missing row yields whatever NullHandler.MyToString makes of a null scalar.
        /// </summary>
        public string GetBankName(int thisBankID)
        {
            string thisBankName = "";
            string strSQL =
                "SELECT BankName FROM Banks WHERE BankID = @BankID";

            SqlConnection myConnection =
                    new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);

                myCommand.Parameters.AddWithValue("@BankID", thisBankID);
                thisBankName = NullHandler.MyToString(myCommand.ExecuteScalar());
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }

            return thisBankName;
        }
        /// <summary>
        /// Deletes a bank only when no Deals row refers to its BankID, and returns false when such
        /// deals exist. For example, a bank with 3 deals is left in place and false is returned. A
        /// bank with 0 deals is deleted and true is returned.
        /// </summary>
        public Boolean DeleteBank(int thisBankID)
        {
            // Starts true, and only the referencing-deals branch sets it false. So the value after
            // an exception is still true, reached after the message box.
            Boolean worked = true;
            string strSQL =
              "SELECT COUNT(*) FROM Deals WHERE BankID = @BankID";

            SqlConnection myConnection =
                    new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                myConnection.Open();

                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);
                myCommand.Parameters.AddWithValue("@BankID", thisBankID);
                // The count and the delete are separate commands on the same open connection, with
                // no transaction around them.
                int thisCount = NullHandler.ToInt32(myCommand.ExecuteScalar());
                if (thisCount == 0)
                {
                    strSQL =
                        "DELETE FROM Banks WHERE BankID = @BankID";
                    // A new SqlCommand is built because the count command's text and parameters
                    // cannot be reused for the DELETE.
                    myCommand = new SqlCommand(strSQL, myConnection);
                    myCommand.Parameters.AddWithValue("@BankID", thisBankID);
                    myCommand.ExecuteNonQuery();
                }
                else
                {
                    worked = false;
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return worked;
        }
        /// <summary>
        /// Sets BankName for one BankID and changes nothing else, including this instance's fields.
        /// Uniqueness is not checked here; FoundBankName is the shown way to test a name first.
        /// </summary>
        public void ChangeLastName(int bankID, string newBankName)
        {
            SqlConnection myConnection =
                new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                string strSQL =
                    "UPDATE Banks \r\n" +
                    "                                SET BankName = @BankName\r\n" +
                    "                                WHERE BankID = @BankID";
                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);
                myCommand.Parameters.AddWithValue("@BankName", newBankName);
                myCommand.Parameters.AddWithValue("@BankID", bankID);
                myCommand.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }
        /// <summary>
        /// Reads ReservePercentage straight from the database for the given BankID rather than from
        /// the _reservePercentage field, so it reflects the stored value even if the property was
        /// changed. It returns 0 if the query throws.
        /// </summary>
        public double GetReservePercentage(int thisBankID)
        {
            double percent = 0;
            string strSQL =
                "SELECT ReservePercentage FROM Banks WHERE BankID = @BankID";

            SqlConnection myConnection =
                    new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand =
                    new SqlCommand(strSQL, myConnection);

                myCommand.Parameters.AddWithValue("@BankID", thisBankID);
                percent = NullHandler.ToDouble(myCommand.ExecuteScalar());
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return percent;
        }
    }
}

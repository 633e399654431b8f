/*
 * Reads and writes customer rows in a SQL Server Customers table, and builds display lists and
 * export tables from them. One instance holds a single customer record in private fields for a
 * buyer, co-buyer, co-owner and co-signor. GetCustomerInfo copies a row into those fields, the
 * properties expose them, and Save writes them back as an insert or an update. The other methods
 * ignore that state and run their own queries; several call GetCustomerFullName once per row to
 * build a display name. Every database method opens its own connection from
 * UtilityCode.GetConnectionString, shows any exception's message in a MessageBox, and then carries
 * on with its default or partly built result.
 */
using System;
using Pelbeza;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;

namespace DataAccess
{
    /// <summary>
    /// Field state belongs to one customer at a time, while the query methods can be called on any
    /// instance, because none of them reads the fields.
    /// </summary>
    public class daCustomer
    {
        #region Buyer
        /// <summary>
        /// Save writes the identity of a newly inserted row here. GetCustomerInfo never assigns it,
        /// so a caller that loads a customer and needs the ID later must set CustomerID itself.
        /// </summary>
        private int _customerID;
        private string _buyerLastName;
        private string _buyerFirstName;
        private string _buyerMiddleName;
        private string _buyerGender;
        /// <summary>
        /// GetCustomerInfo fills this through NullHandler.ToDateMin. A fresh instance holds
        /// DateTime.MinValue instead, which Save cannot send to a SQL datetime parameter.
        /// </summary>
        private DateTime _buyerDateOfBirth;
        private string _buyerTaxIdentificationNumber;
        private string _buyerDriversLicenseNumber;
        private string _buyerStreet;
        private string _buyerCity;
        private string _buyerState;
        private string _buyerZip;
        private string _buyerCounty;
        private string _buyerCountyCode;
        private string _buyerHomePhone;
        private string _buyerWorkPhone;
        private string _buyerCellPhone;
        private string _buyerEmail;
        #endregion

        #region Co-Buyer
        /// <summary>
        /// The co-buyer has no phone or email fields. Of its name, only the first name is used in
        /// the combined names built by GetCustomerFullName and matched by GoodCustomerName.
        /// </summary>
        private string _coBuyerLastName;
        private string _coBuyerFirstName;
        private string _coBuyerMiddleName;
        private string _coBuyerGender;
        private DateTime _coBuyerDateOfBirth;
        private string _coBuyerTaxIdentificationNumber;
        private string _coBuyerDriversLicenseNumber;
        private string _coBuyerStreet;
        private string _coBuyerCity;
        private string _coBuyerState;
        private string _coBuyerZip;
        private string _coBuyerCounty;
        #endregion

        #region CoOwner
        /// <summary>
        /// Co-owner fields follow the buyer's, minus email and county code. Only Save and
        /// GetCustomerInfo read or write them.
        /// </summary>
        private string _coOwnerLastName;
        private string _coOwnerFirstName;
        private string _coOwnerMiddleName;
        private string _coOwnerGender;
        private DateTime _coOwnerDateOfBirth;
        private string _coOwnerTaxIdentificationNumber;
        private string _coOwnerDriversLicenseNumber;
        private string _coOwnerStreet;
        private string _coOwnerCity;
        private string _coOwnerState;
        private string _coOwnerZip;
        private string _coOwnerCounty;
        private string _coOwnerHomePhone;
        private string _coOwnerWorkPhone;
        private string _coOwnerCellPhone;
        #endregion

        #region CoSignor
        /// <summary>
        /// The co-signor has only name, gender and address, so Save sends no date, tax or licence
        /// parameter for it.
        /// </summary>
        private string _coSignorLastName;
        private string _coSignorFirstName;
        private string _coSignorMiddleName;
        private string _coSignorGender;
        private string _coSignorStreet;
        private string _coSignorCity;
        private string _coSignorState;
        private string _coSignorZip;
        #endregion

        /// <summary>
        /// Sets nothing, so strings start null, dates start at DateTime.MinValue and the ID starts
        /// at 0. Such an instance needs every field filled before Save succeeds.
        /// </summary>
        public daCustomer()
        {
        }

        /// <summary>
        /// Save takes its target ID as an argument and does not read this property. To update the
        /// loaded row, pass this value (or the same number) to Save.
        /// </summary>
        public int CustomerID
        {
            get { return _customerID; }
            set { _customerID = value; }
        }

        public string BuyerLastName
        {
            get { return _buyerLastName; }
            set { _buyerLastName = value; }
        }

        public string BuyerFirstName
        {
            get { return _buyerFirstName; }
            set { _buyerFirstName = value; }
        }

        public string BuyerMiddleName
        {
            get { return _buyerMiddleName; }
            set { _buyerMiddleName = value; }
        }

        public string BuyerGender
        {
            get { return _buyerGender; }
            set { _buyerGender = value; }
        }

        /// <summary>
        /// Must lie within the SQL datetime range before Save runs, since the parameter is inferred
        /// as datetime; the default DateTime.MinValue is outside it.
        /// </summary>
        public DateTime BuyerDateOfBirth
        {
            get { return _buyerDateOfBirth; }
            set { _buyerDateOfBirth = value; }
        }        
        
        public string BuyerTaxIdentificationNumber
        {
            get { return _buyerTaxIdentificationNumber; }
            set { _buyerTaxIdentificationNumber = value; }
        }

        public string BuyerDriversLicenseNumber
        {
            get { return _buyerDriversLicenseNumber; }
            set { _buyerDriversLicenseNumber = value; }
        }

        public string BuyerStreet
        {
            get { return _buyerStreet; }
            set { _buyerStreet = value; }
        }

        public string BuyerCity
        {
            get { return _buyerCity; }
            set { _buyerCity = value; }
        }

        public string BuyerState
        {
            get { return _buyerState; }
            set { _buyerState = value; }
        }

        public string BuyerZip
        {
            get { return _buyerZip; }
            set { _buyerZip = value; }
        }

        public string BuyerCounty
        {
            get { return _buyerCounty; }
            set { _buyerCounty = value; }
        }

        /// <summary>
        /// Paired with BuyerCounty. GetCountyInfo returns County and CountyCode columns from which
        /// both can be taken.
        /// </summary>
        public string BuyerCountyCode
        {
            get { return _buyerCountyCode; }
            set { _buyerCountyCode = value; }
        }

        /// <summary>
        /// Stored as given. GetCustomerPhone and GetCustomerContacts pass this column through
        /// UtilityCode.FormatPhoneNumber when reading it back.
        /// </summary>
        public string BuyerHomePhone
        {
            get { return _buyerHomePhone; }
            set { _buyerHomePhone = value; }
        }

        public string BuyerWorkPhone
        {
            get { return _buyerWorkPhone; }
            set { _buyerWorkPhone = value; }
        }

        public string BuyerCellPhone
        {
            get { return _buyerCellPhone; }
            set { _buyerCellPhone = value; }
        }

        public string BuyerEmail
        {
            get { return _buyerEmail; }
            set { _buyerEmail = value; }
        }
     
        public string CoBuyerLastName
        {
            get { return _coBuyerLastName; }
            set { _coBuyerLastName = value; }
        }

        public string CoBuyerFirstName
        {
            get { return _coBuyerFirstName; }
            set { _coBuyerFirstName = value; }
        }

        public string CoBuyerMiddleName
        {
            get { return _coBuyerMiddleName; }
            set { _coBuyerMiddleName = value; }
        }

        public string CoBuyerGender
        {
            get { return _coBuyerGender; }
            set { _coBuyerGender = value; }
        }

        /// <summary>
        /// Save always sends this date, even when there is no co-buyer, so the same datetime range
        /// rule applies.
        /// </summary>
        public DateTime CoBuyerDateOfBirth
        {
            get { return _coBuyerDateOfBirth; }
            set { _coBuyerDateOfBirth = value; }
        }        
        
        
        public string CoBuyerTaxIdentificationNumber
        {
            get { return _coBuyerTaxIdentificationNumber; }
            set { _coBuyerTaxIdentificationNumber = value; }
        }

        public string CoBuyerDriversLicenseNumber
        {
            get { return _coBuyerDriversLicenseNumber; }
            set { _coBuyerDriversLicenseNumber = value; }
        }

        public string CoBuyerStreet
        {
            get { return _coBuyerStreet; }
            set { _coBuyerStreet = value; }
        }

        public string CoBuyerCity
        {
            get { return _coBuyerCity; }
            set { _coBuyerCity = value; }
        }

        public string CoBuyerState
        {
            get { return _coBuyerState; }
            set { _coBuyerState = value; }
        }

        public string CoBuyerZip
        {
            get { return _coBuyerZip; }
            set { _coBuyerZip = value; }
        }

        public string CoBuyerCounty
        {
            get { return _coBuyerCounty; }
            set { _coBuyerCounty = value; }
        }
             
        public string CoOwnerLastName
        {
            get { return _coOwnerLastName; }
            set { _coOwnerLastName = value; }
        }

        public string CoOwnerFirstName
        {
            get { return _coOwnerFirstName; }
            set { _coOwnerFirstName = value; }
        }

        public string CoOwnerMiddleName
        {
            get { return _coOwnerMiddleName; }
            set { _coOwnerMiddleName = value; }
        }

        public string CoOwnerGender
        {
            get { return _coOwnerGender; }
            set { _coOwnerGender = value; }
        }

        /// <summary>
        /// Save always writes this value as well, so it too must be a valid SQL datetime for either
        /// the insert or the update to succeed.
        /// </summary>
        public DateTime CoOwnerDateOfBirth
        {
            get { return _coOwnerDateOfBirth; }
            set { _coOwnerDateOfBirth = value; }
        }        
        
        public string CoOwnerTaxIdentificationNumber
        {
            get { return _coOwnerTaxIdentificationNumber; }
            set { _coOwnerTaxIdentificationNumber = value; }
        }

        public string CoOwnerDriversLicenseNumber
        {
            get { return _coOwnerDriversLicenseNumber; }
            set { _coOwnerDriversLicenseNumber = value; }
        }

        public string CoOwnerStreet
        {
            get { return _coOwnerStreet; }
            set { _coOwnerStreet = value; }
        }

        public string CoOwnerCity
        {
            get { return _coOwnerCity; }
            set { _coOwnerCity = value; }
        }

        public string CoOwnerState
        {
            get { return _coOwnerState; }
            set { _coOwnerState = value; }
        }

        public string CoOwnerZip
        {
            get { return _coOwnerZip; }
            set { _coOwnerZip = value; }
        }

        public string CoOwnerCounty
        {
            get { return _coOwnerCounty; }
            set { _coOwnerCounty = value; }
        }

        public string CoOwnerHomePhone
        {
            get { return _coOwnerHomePhone; }
            set { _coOwnerHomePhone = value; }
        }

        public string CoOwnerWorkPhone
        {
            get { return _coOwnerWorkPhone; }
            set { _coOwnerWorkPhone = value; }
        }

        public string CoOwnerCellPhone
        {
            get { return _coOwnerCellPhone; }
            set { _coOwnerCellPhone = value; }
        }
   
        
        public string CoSignorLastName
        {
            get { return _coSignorLastName; }
            set { _coSignorLastName = value; }
        }

        public string CoSignorFirstName
        {
            get { return _coSignorFirstName; }
            set { _coSignorFirstName = value; }
        }

        public string CoSignorMiddleName
        {
            get { return _coSignorMiddleName; }
            set { _coSignorMiddleName = value; }
        }

        public string CoSignorGender
        {
            get { return _coSignorGender; }
            set { _coSignorGender = value; }
        }

        public string CoSignorStreet
        {
            get { return _coSignorStreet; }
            set { _coSignorStreet = value; }
        }

        public string CoSignorCity
        {
            get { return _coSignorCity; }
            set { _coSignorCity = value; }
        }

        public string CoSignorState
        {
            get { return _coSignorState; }
            set { _coSignorState = value; }
        }

        public string CoSignorZip
        {
            get { return _coSignorZip; }
            set { _coSignorZip = value; }
        }

        /// <summary>
        /// Returns one flat list in which each customer adds two strings, its ID and then its last
        /// name. For rows (7, "Lx") and (9, "Ly") the list is "7", "Lx", "9", "Ly", so callers must
        /// read it in pairs. The query has no ORDER BY, so pairs come in whatever order the server
        /// returns them.
        /// </summary>
        public ArrayList GetFixedLengthList(int len1)
        {
            ArrayList theList = new ArrayList();
            string s = "SELECT CustomerID, BuyerLastName FROM Customers";
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                SqlCommand comm = new SqlCommand(s, conn);
                // CloseConnection ties the connection to the reader, so closing the reader after
                // the loop also closes the connection.
                SqlDataReader dreader = comm.ExecuteReader(CommandBehavior.CloseConnection);
                while (dreader.Read())
                {
                    // ToString on a DBNull last name gives an empty string, so every customer
                    // still adds exactly two items and the pairs stay aligned.
                    theList.Add(dreader["CustomerID"].ToString());
                    theList.Add(dreader["BuyerLastName"].ToString());
                }
                dreader.Close();
            }
            catch (Exception exc)
            {
                // After a failure the list holds only the pairs read before the error, still in
                // ID-then-name order.
                MessageBox.Show(exc.Message);
            }
            return theList;
        }

        /// <summary>
        /// Writes every field in one statement. thisID 0 inserts a new row and stores its identity
        /// in _customerID; any other value, negative included, updates the row with that ID. Every
        /// string field must be non-null first: SqlClient treats a parameter whose value is a C#
        /// null as not supplied, and the statement fails. Every date must lie within the SQL
        /// datetime range.
        /// </summary>
        public void Save(int thisID)
        {
            /*  On Save if thisID = 0 we have an insert 
             *  else thisID = _customerID and we have an update
             */
            string s;
            if (thisID == 0)
            {
                // The trailing SET runs in the same batch as the INSERT, so SCOPE_IDENTITY returns
                // the identity produced by this insert and not one created in another scope such
                // as a trigger.
                s = @"INSERT INTO Customers  
                (BuyerLastName, BuyerFirstName, BuyerMiddleName,
                BuyerGender, BuyerDateOfBirth, BuyerTaxIdentificationNumber, BuyerDriversLicenseNumber,
                BuyerStreet, BuyerCity, BuyerState, BuyerZip, BuyerCounty, BuyerCountyCode, BuyerHomePhone,
                BuyerWorkPhone, BuyerCellPhone, BuyerEmail, CoBuyerLastName,
                CoBuyerFirstName, CoBuyerMiddleName, CoBuyerGender, CoBuyerDateOfBirth,
                CoBuyerTaxIdentificationNumber, CoBuyerDriversLicenseNumber,
                CoBuyerStreet, CoBuyerCity, CoBuyerState, CoBuyerZip, CoBuyerCounty,
                CoOwnerLastName, CoOwnerFirstName, CoOwnerMiddleName, CoOwnerGender, CoOwnerTaxIdentificationNumber, CoOwnerDateOfBirth,
                CoOwnerDriversLicenseNumber, CoOwnerStreet, CoOwnerCity, CoOwnerState, CoOwnerZip,
                CoOwnerCounty, CoOwnerHomePhone, CoOwnerWorkPhone, CoOwnerCellPhone,
                CoSignorLastName, CoSignorFirstName, CoSignorMiddleName, CoSignorGender, CoSignorStreet,
                CoSignorCity, CoSignorState, CoSignorZip)
                VALUES
                (@BuyerLastName, @BuyerFirstName, @BuyerMiddleName, 
                @BuyerGender, @BuyerDateOfBirth, @BuyerTaxIdentificationNumber, @BuyerDriversLicenseNumber,
                @BuyerStreet, @BuyerCity, @BuyerState, @BuyerZip, @BuyerCounty, @BuyerCountyCode, @BuyerHomePhone,
                @BuyerWorkPhone, @BuyerCellPhone, @BuyerEmail, @CoBuyerLastName, 
                @CoBuyerFirstName, @CoBuyerMiddleName, @CoBuyerGender, @CoBuyerDateOfBirth, 
                @CoBuyerTaxIdentificationNumber, @CoBuyerDriversLicenseNumber, 
                @CoBuyerStreet, @CoBuyerCity, @CoBuyerState, @CoBuyerZip, @CoBuyerCounty,
                @CoOwnerLastName, @CoOwnerFirstName, @CoOwnerMiddleName, @CoOwnerGender, @CoOwnerTaxIdentificationNumber, @CoOwnerDateOfBirth,
                @CoOwnerDriversLicenseNumber, @CoOwnerStreet, @CoOwnerCity, @CoOwnerState, @CoOwnerZip,
                @CoOwnerCounty, @CoOwnerHomePhone, @CoOwnerWorkPhone, @CoOwnerCellPhone,
                @CoSignorLastName, @CoSignorFirstName, @CoSignorMiddleName, @CoSignorGender, @CoSignorStreet,
                @CoSignorCity, @CoSignorState, @CoSignorZip)
                SET @CustomerID = SCOPE_IDENTITY()";

                SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    conn.Open();
                    SqlCommand comm = new SqlCommand(s, conn);
                    // The output parameter is built by hand because AddWithValue only makes input
                    // parameters. Its position in the collection does not matter, since SqlClient
                    // binds parameters by name.
                    SqlParameter outputPara = new SqlParameter("@CustomerID", SqlDbType.Int);
                    outputPara.Direction = ParameterDirection.Output;
                    comm.Parameters.Add(outputPara);

                    // Every placeholder in the INSERT text needs a parameter of the same name
                    // here. A placeholder with no parameter makes the whole insert fail, and
                    // nothing is stored.
                    comm.Parameters.AddWithValue("@BuyerLastName", _buyerLastName);
                    comm.Parameters.AddWithValue("@BuyerFirstName", _buyerFirstName);
                    comm.Parameters.AddWithValue("@BuyerMiddleName", _buyerMiddleName);
                    comm.Parameters.AddWithValue("@BuyerGender", _buyerGender);
                    // AddWithValue maps a DateTime to SqlDbType.DateTime, whose range starts in
                    // 1753. An unset DateTime.MinValue therefore raises an overflow when the
                    // command runs.
                    comm.Parameters.AddWithValue("@BuyerDateOfBirth", _buyerDateOfBirth);
                    comm.Parameters.AddWithValue("@BuyerTaxIdentificationNumber", _buyerTaxIdentificationNumber);
                    comm.Parameters.AddWithValue("@BuyerDriversLicenseNumber", _buyerDriversLicenseNumber);
                    comm.Parameters.AddWithValue("@BuyerStreet", _buyerStreet);
                    comm.Parameters.AddWithValue("@BuyerCity", _buyerCity);
                    comm.Parameters.AddWithValue("@BuyerState", _buyerState);
                    comm.Parameters.AddWithValue("@BuyerZip", _buyerZip);
                    comm.Parameters.AddWithValue("@BuyerCounty", _buyerCounty);
                    comm.Parameters.AddWithValue("@BuyerCountyCode", _buyerCountyCode);
                    comm.Parameters.AddWithValue("@BuyerHomePhone", _buyerHomePhone);
                    comm.Parameters.AddWithValue("@BuyerWorkPhone", _buyerWorkPhone);
                    comm.Parameters.AddWithValue("@BuyerCellPhone", _buyerCellPhone);
                    comm.Parameters.AddWithValue("@BuyerEmail", _buyerEmail);
                    comm.Parameters.AddWithValue("@CoBuyerLastName", _coBuyerLastName);
                    comm.Parameters.AddWithValue("@CoBuyerFirstName", _coBuyerFirstName);
                    comm.Parameters.AddWithValue("@CoBuyerMiddleName", _coBuyerMiddleName);
                    comm.Parameters.AddWithValue("@CoBuyerGender", _coBuyerGender);
                    comm.Parameters.AddWithValue("@CoBuyerDateOfBirth", _coBuyerDateOfBirth);
                    comm.Parameters.AddWithValue("@CoBuyerTaxIdentificationNumber", _coBuyerTaxIdentificationNumber);
                    comm.Parameters.AddWithValue("@CoBuyerDriversLicenseNumber", _coBuyerDriversLicenseNumber);
                    comm.Parameters.AddWithValue("@CoBuyerStreet", _coBuyerStreet);
                    comm.Parameters.AddWithValue("@CoBuyerCity", _coBuyerCity);
                    comm.Parameters.AddWithValue("@CoBuyerState", _coBuyerState);
                    comm.Parameters.AddWithValue("@CoBuyerZip", _coBuyerZip);
                    comm.Parameters.AddWithValue("@CoBuyerCounty", _coBuyerCounty);

                    comm.Parameters.AddWithValue("@CoOwnerLastName", _coOwnerLastName);
                    comm.Parameters.AddWithValue("@CoOwnerFirstName", _coOwnerFirstName);
                    comm.Parameters.AddWithValue("@CoOwnerMiddleName", _coOwnerMiddleName);
                    comm.Parameters.AddWithValue("@CoOwnerGender", _coOwnerGender);
                    comm.Parameters.AddWithValue("@CoOwnerTaxIdentificationNumber", _coOwnerTaxIdentificationNumber);
                    comm.Parameters.AddWithValue("@CoOwnerDriversLicenseNumber", _coOwnerDriversLicenseNumber);
                    comm.Parameters.AddWithValue("@CoOWnerDateOfBirth", _coOwnerDateOfBirth);
                    comm.Parameters.AddWithValue("@CoOwnerStreet", _coOwnerStreet);
                    comm.Parameters.AddWithValue("@CoOwnerCity", _coOwnerCity);
                    comm.Parameters.AddWithValue("@CoOwnerState", _coOwnerState);
                    comm.Parameters.AddWithValue("@CoOwnerZip", _coOwnerZip);
                    comm.Parameters.AddWithValue("@CoOwnerCounty", _coOwnerCounty);
                    comm.Parameters.AddWithValue("@CoOwnerHomePhone", _coOwnerHomePhone);
                    comm.Parameters.AddWithValue("@CoOwnerWorkPhone", _coOwnerWorkPhone);
                    comm.Parameters.AddWithValue("@CoOwnerCellPhone", _coOwnerCellPhone);

                    comm.Parameters.AddWithValue("@CoSignorLastName", _coSignorLastName);
                    comm.Parameters.AddWithValue("@CoSignorFirstName", _coSignorFirstName);
                    comm.Parameters.AddWithValue("@CoSignorMiddleName", _coSignorMiddleName);
                    comm.Parameters.AddWithValue("@CoSignorGender", _coSignorGender);
                    comm.Parameters.AddWithValue("@CoSignorStreet", _coSignorStreet);
                    comm.Parameters.AddWithValue("@CoSignorCity", _coSignorCity);
                    comm.Parameters.AddWithValue("@CoSignorState", _coSignorState);
                    comm.Parameters.AddWithValue("@CoSignorZip", _coSignorZip);

                    // The output value is filled in only after this call returns, which is why it
                    // is read on the next step and not earlier.
                    comm.ExecuteNonQuery();
                    //get the Identity field from the parameter into the class
                    _customerID = (int)outputPara.Value;
                }
                catch (Exception exc)
                {
                    // If the insert fails, _customerID keeps its earlier value, and the message
                    // box is the only sign of the error to the user.
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    // Runs on both the success and the failure path, so the connection is closed
                    // either way.
                    conn.Close();
                }
            }
            else //thisID > 0 we have an update 
            {
                // Overwrites every column of the matching row, including fields the caller never
                // changed. A partial edit should therefore start from a record filled by
                // GetCustomerInfo, so the untouched columns are written back unchanged.
                s = @"UPDATE Customers  
                SET BuyerLastName = @BuyerLastName, BuyerFirstName = @BuyerFirstName,
                BuyerMiddleName = @BuyerMiddleName, BuyerGender = @BuyerGender, BuyerDateOfBirth = @BuyerDateOfBirth,
                BuyerTaxIdentificationNumber = @BuyerTaxIdentificationNumber, BuyerDriversLicenseNumber = @BuyerDriversLicenseNumber,
                BuyerStreet = @BuyerStreet, BuyerCity = @BuyerCity, BuyerState = @BuyerState,
                BuyerZip = @BuyerZip, BuyerCounty = @BuyerCounty, BuyerCountyCode = @BuyerCountyCode, BuyerHomePhone = @BuyerHomePhone,
                BuyerWorkPhone = @BuyerWorkPhone, BuyerCellPhone = @BuyerCellPhone,
                BuyerEmail = @BuyerEmail, CoBuyerLastName = @CoBuyerLastName, CoBuyerFirstName = @CoBuyerFirstName,
                CoBuyerMiddleName = @CoBuyerMiddleName, CoBuyerGender = @CoBuyerGender,
                CoBuyerDateOfBirth = @CoBuyerDateOfBirth, CoBuyerTaxIdentificationNumber = @CoBuyerTaxIdentificationNumber,
                CoBuyerDriversLicenseNumber = @CoBuyerDriversLicenseNumber, 
                CoBuyerStreet = @CoBuyerStreet, CoBuyerCity = @CoBuyerCity, CoBuyerState = @CoBuyerState, CoBuyerZip = @CoBuyerZip, CoBuyerCounty = @CoBuyerCounty,
                CoOwnerLastName = @CoOwnerLastName, CoOwnerFirstName = @CoOwnerFirstName, CoOwnerMiddleName = @CoOwnerMiddleName, 
                CoOwnerGender = @CoOwnerGender, CoOwnerTaxIdentificationNumber = @CoOwnerTaxIdentificationNumber, CoOwnerDateOfBirth = @CoOwnerDateOfBirth,
                CoOwnerDriversLicenseNumber = @CoOwnerDriversLicenseNumber, CoOwnerStreet = @CoOwnerStreet,
                CoOwnerCity = @CoOwnerCity, CoOwnerState = @CoOwnerState, CoOwnerZip = @CoOwnerZip,
                CoOwnerCounty = @CoOwnerCounty, CoOwnerHomePhone = @CoOwnerHomePhone,
                CoOwnerWorkPhone = @CoOwnerWorkPhone, CoOwnerCellPhone = @CoOwnerCellPhone,
                CoSignorLastName = @CoSignorLastName, CoSignorFirstName = @CoSignorFirstName,
                CoSignorMiddleName = @CoSignorMiddleName, CoSignorGender = @CoSignorGender, 
                CoSignorStreet = @CoSignorStreet,
                CoSignorCity = @CoSignorCity, CoSignorState = @CoSignorState,
                CoSignorZip = @CoSignorZip
                WHERE CustomerID = @CustomerID";

                SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

                try
                {
                    conn.Open();
                    SqlCommand comm = new SqlCommand(s, conn);
                    // The row chosen is the one named by thisID, not by _customerID, so the two
                    // can differ without any error.
                    comm.Parameters.AddWithValue("@CustomerID", thisID);
                    comm.Parameters.AddWithValue("@BuyerLastName", _buyerLastName);
                    comm.Parameters.AddWithValue("@BuyerFirstName", _buyerFirstName);
                    comm.Parameters.AddWithValue("@BuyerMiddleName", _buyerMiddleName);
                    comm.Parameters.AddWithValue("@BuyerGender", _buyerGender);
                    comm.Parameters.AddWithValue("@BuyerDateOfBirth", _buyerDateOfBirth);
                    comm.Parameters.AddWithValue("@BuyerTaxIdentificationNumber", _buyerTaxIdentificationNumber);
                    comm.Parameters.AddWithValue("@BuyerDriversLicenseNumber", _buyerDriversLicenseNumber);
                    comm.Parameters.AddWithValue("@BuyerStreet", _buyerStreet);
                    comm.Parameters.AddWithValue("@BuyerCity", _buyerCity);
                    comm.Parameters.AddWithValue("@BuyerState", _buyerState);
                    comm.Parameters.AddWithValue("@BuyerZip", _buyerZip);
                    comm.Parameters.AddWithValue("@BuyerCounty", _buyerCounty);
                    comm.Parameters.AddWithValue("@BuyerCountyCode", _buyerCountyCode);
                    comm.Parameters.AddWithValue("@BuyerHomePhone", _buyerHomePhone);
                    comm.Parameters.AddWithValue("@BuyerWorkPhone", _buyerWorkPhone);
                    comm.Parameters.AddWithValue("@BuyerCellPhone", _buyerCellPhone);
                    comm.Parameters.AddWithValue("@BuyerEmail", _buyerEmail);
                    comm.Parameters.AddWithValue("@CoBuyerLastName", _coBuyerLastName);
                    comm.Parameters.AddWithValue("@CoBuyerFirstName", _coBuyerFirstName);
                    comm.Parameters.AddWithValue("@CoBuyerMiddleName", _coBuyerMiddleName);
                    comm.Parameters.AddWithValue("@CoBuyerGender", _coBuyerGender);
                    comm.Parameters.AddWithValue("@CoBuyerDateOfBirth", _coBuyerDateOfBirth);
                    comm.Parameters.AddWithValue("@CoBuyerTaxIdentificationNumber", _coBuyerTaxIdentificationNumber);
                    // This parameter sits among the co-buyer values but is bound by name, so its
                    // position in the collection has no effect on which column receives it.
                    comm.Parameters.AddWithValue("@CoOwnerDateOfBirth", _coOwnerDateOfBirth);
                    comm.Parameters.AddWithValue("@CoBuyerDriversLicenseNumber", _coBuyerDriversLicenseNumber);
                    comm.Parameters.AddWithValue("@CoBuyerStreet", _coBuyerStreet);
                    comm.Parameters.AddWithValue("@CoBuyerCity", _coBuyerCity);
                    comm.Parameters.AddWithValue("@CoBuyerState", _coBuyerState);
                    comm.Parameters.AddWithValue("@CoBuyerZip", _coBuyerZip);
                    comm.Parameters.AddWithValue("@CoBuyerCounty", _coBuyerCounty);
                    comm.Parameters.AddWithValue("@CoOwnerLastName", _coOwnerLastName);
                    comm.Parameters.AddWithValue("@CoOwnerFirstName", _coOwnerFirstName);
                    comm.Parameters.AddWithValue("@CoOwnerMiddleName", _coOwnerMiddleName);
                    comm.Parameters.AddWithValue("@CoOwnerGender", _coOwnerGender);
                    comm.Parameters.AddWithValue("@CoOwnerTaxIdentificationNumber", _coOwnerTaxIdentificationNumber);
                    comm.Parameters.AddWithValue("@CoOwnerDriversLicenseNumber", _coOwnerDriversLicenseNumber);
                    comm.Parameters.AddWithValue("@CoOwnerStreet", _coOwnerStreet);
                    comm.Parameters.AddWithValue("@CoOwnerCity", _coOwnerCity);
                    comm.Parameters.AddWithValue("@CoOwnerState", _coOwnerState);
                    comm.Parameters.AddWithValue("@CoOwnerZip", _coOwnerZip);
                    comm.Parameters.AddWithValue("@CoOwnerCounty", _coOwnerCounty);
                    comm.Parameters.AddWithValue("@CoOwnerHomePhone", _coOwnerHomePhone);
                    comm.Parameters.AddWithValue("@CoOwnerWorkPhone", _coOwnerWorkPhone);
                    comm.Parameters.AddWithValue("@CoOwnerCellPhone", _coOwnerCellPhone);
                    comm.Parameters.AddWithValue("@CoSignorLastName", _coSignorLastName);
                    comm.Parameters.AddWithValue("@CoSignorFirstName", _coSignorFirstName);
                    comm.Parameters.AddWithValue("@CoSignorMiddleName", _coSignorMiddleName);
                    comm.Parameters.AddWithValue("@CoSignorGender", _coSignorGender);
                    comm.Parameters.AddWithValue("@CoSignorStreet", _coSignorStreet);
                    comm.Parameters.AddWithValue("@CoSignorCity", _coSignorCity);
                    comm.Parameters.AddWithValue("@CoSignorState", _coSignorState);
                    comm.Parameters.AddWithValue("@CoSignorZip", _coSignorZip);
                    // The affected-row count is not kept, so an ID that matches no row looks the
                    // same to the caller as a successful update.
                    comm.ExecuteNonQuery();
                }
                catch (Exception exc)
                {
                    // Fields are not changed by a failed update, so the instance still holds the
                    // values the caller tried to save.
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    conn.Close();
                }
            }// We're doing an update 
        }
        
        /// <summary>
        /// Copies one Customers row into this instance's fields. CustomerID is not assigned here.
        /// If no row matches, every field keeps its previous value. If more than one row were read,
        /// the last one would win.
        /// </summary>
        public void GetCustomerInfo(int customerID)
        {
            // SELECT * is safe against column order, because every column is looked up by name
            // below. A renamed or dropped column, however, throws IndexOutOfRangeException from
            // the reader, and the message box reports it.
            string s = @"SELECT * FROM Customers WHERE CustomerID = @CustomerID";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(s, conn);
                // The ID is sent as a string, so the parameter is nvarchar, and SQL Server
                // converts it to int for the comparison by type precedence.
                cmd.Parameters.AddWithValue("@CustomerID", customerID.ToString());
                SqlDataReader dr = cmd.ExecuteReader();

                while (dr.Read())
                {
                    // Convert.ToString turns a DBNull column into an empty string, which keeps
                    // these fields non-null for a later Save.
                    _buyerFirstName = Convert.ToString(dr["BuyerFirstName"]);
                    _buyerLastName = Convert.ToString(dr["BuyerLastName"]);
                    _buyerMiddleName = Convert.ToString(dr["BuyerMiddleName"]);
                    _buyerGender = Convert.ToString(dr["BuyerGender"]);
                    // Dates go through NullHandler.ToDateMin because casting DBNull straight to
                    // DateTime would throw InvalidCastException.
                    _buyerDateOfBirth = NullHandler.ToDateMin(dr["BuyerDateOfBirth"]);
                    _buyerTaxIdentificationNumber = Convert.ToString(dr["BuyerTaxIdentificationNumber"]);
                    _buyerDriversLicenseNumber = Convert.ToString(dr["BuyerDriversLicenseNumber"]);
                    _buyerStreet = Convert.ToString(dr["BuyerStreet"]);
                    _buyerCity = Convert.ToString(dr["BuyerCity"]);
                    _buyerState = Convert.ToString(dr["BuyerState"]);
                    _buyerZip = NullHandler.MyToString(dr["BuyerZip"]);
                    _buyerCounty = Convert.ToString(dr["BuyerCounty"]);
                    _buyerCountyCode = Convert.ToString(dr["BuyerCountyCode"]);
                    _buyerHomePhone = Convert.ToString(dr["BuyerHomePhone"]);
                    _buyerWorkPhone = Convert.ToString(dr["BuyerWorkPhone"]);
                    _buyerCellPhone = Convert.ToString(dr["BuyerCellPhone"]);
                    _buyerEmail = Convert.ToString(dr["BuyerEmail"]);
                    _coBuyerLastName = Convert.ToString(dr["CoBuyerLastName"]);
                    _coBuyerFirstName = Convert.ToString(dr["CoBuyerFirstName"]);
                    _coBuyerMiddleName = Convert.ToString(dr["CoBuyerMiddleName"]);
                    _coBuyerGender = Convert.ToString(dr["CoBuyerGender"]);
                    _coBuyerDateOfBirth = NullHandler.ToDateMin(dr["CoBuyerDateOfBirth"]);
                    _coBuyerTaxIdentificationNumber = Convert.ToString(dr["CoBuyerTaxIdentificationNumber"]);
                    _coBuyerDriversLicenseNumber = Convert.ToString(dr["CoBuyerDriversLicenseNumber"]);
                    _coBuyerStreet = Convert.ToString(dr["CoBuyerStreet"]);
                    _coBuyerCity = Convert.ToString(dr["CoBuyerCity"]);
                    _coBuyerState = Convert.ToString(dr["CoBuyerState"]);
                    _coBuyerZip = NullHandler.MyToString(dr["CoBuyerZip"]);
                    _coBuyerCounty = NullHandler.MyToString(dr["CoBuyerCounty"]);
                    _coOwnerLastName = Convert.ToString(dr["CoOwnerLastName"]);
                    _coOwnerFirstName = Convert.ToString(dr["CoOwnerFirstName"]);
                    _coOwnerMiddleName = Convert.ToString(dr["CoOwnerMiddleName"]);
                    _coOwnerGender = Convert.ToString(dr["CoOwnerGender"]);
                    _coOwnerDateOfBirth = NullHandler.ToDateMin(dr["CoOwnerDateOfBirth"]);
                    _coOwnerTaxIdentificationNumber = Convert.ToString(dr["CoOwnerTaxIdentificationNumber"]);
                    _coOwnerDriversLicenseNumber = Convert.ToString(dr["CoOwnerDriversLicenseNumber"]);
                    _coOwnerStreet = Convert.ToString(dr["CoOwnerStreet"]);
                    _coOwnerCity = Convert.ToString(dr["CoOwnerCity"]);
                    _coOwnerState = Convert.ToString(dr["CoOwnerState"]);
                    _coOwnerZip = Convert.ToString(dr["CoOwnerZip"]);
                    _coOwnerCounty = Convert.ToString(dr["CoOwnerCounty"]);
                    _coOwnerHomePhone = Convert.ToString(dr["CoOwnerHomePhone"]);
                    _coOwnerWorkPhone = Convert.ToString(dr["CoOwnerWorkPhone"]);
                    _coOwnerCellPhone = Convert.ToString(dr["CoOwnerCellPhone"]);
                    _coSignorLastName = Convert.ToString(dr["CoSignorLastName"]);
                    _coSignorFirstName = Convert.ToString(dr["CoSignorFirstName"]);
                    _coSignorMiddleName = Convert.ToString(dr["CoSignorMiddleName"]);
                    _coSignorGender = Convert.ToString(dr["CoSignorGender"]);
                    _coSignorStreet = Convert.ToString(dr["CoSignorStreet"]);
                    _coSignorCity = Convert.ToString(dr["CoSignorCity"]);
                    _coSignorState = Convert.ToString(dr["CoSignorState"]);
                    _coSignorZip = Convert.ToString(dr["CoSignorZip"]);
                }
                dr.Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        
        /// <summary>
        /// Builds a two-column pick-list table. Each row's display text is the full name padded to
        /// 50 characters, followed by the ID right-aligned in 6. For example, a 20-character name
        /// with ID 42 gives the name, 30 spaces, 4 spaces and "42". Data rows keep the query's
        /// order by buyer last name, then first name.
        /// </summary>
        public DataTable GetCustomers()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("CustomerID", typeof(int));
            dt.Columns.Add("CustomerFullName", typeof(string));
            DataRow dr;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string s = @"SELECT CustomerID, BuyerLastName, BuyerFirstName, BuyerMiddleName, 
                                             BuyerGender, CoBuyerLastName, CoBuyerFirstName, CoBuyerMiddleName 
                                             FROM Customers ORDER BY BuyerLastName, BuyerFirstName";
                SqlCommand comm = new SqlCommand(s, conn);
                SqlDataReader dreader = comm.ExecuteReader();
                while (dreader.Read())
                {
                    dr = dt.NewRow();
                    // GetCustomerFullName opens a second connection for each row while this reader
                    // keeps the first one busy, so a list of N customers runs N+1 queries.
                    dr["CustomerID"] = NullHandler.ToInt32(dreader["CustomerID"]);
                    // PadRight does not cut a name longer than 50 characters, so for that row the
                    // ID is pushed further right than in the others.
                    dr["CustomerFullName"] = GetCustomerFullName(NullHandler.ToInt32(dreader["CustomerID"])).PadRight(50, ' ') + NullHandler.ToInt32(dreader["CustomerID"]).ToString().PadLeft(6, ' ');
                    dt.Rows.Add(dr);
                }
                dreader.Close();
                dr = dt.NewRow();
                // "NAME" padded to 54 plus "ID" is 56 characters, the same width as 50 for the
                // name plus 6 for the ID. This puts "ID" above the last two digits of each
                // right-aligned ID.
                dr["CustomerFullName"] = "NAME".PadRight(54, ' ') + "ID";   // Make the header same as other lists
                // The header row's CustomerID cell is never set, so it holds DBNull. InsertAt 0
                // puts this row first even though it is created after the data rows.
                dt.Rows.InsertAt(dr, 0);
            }
            catch (Exception exc)
            {
                // After a failure the table holds the rows read so far and no header, because the
                // header is added only once the loop finishes.
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
            return dt;
        }
        
        /// <summary>
        /// Returns true when at least one customer's composed name equals customerName exactly as
        /// the SQL builds it. The form is "Last, First M" with the first letter of the middle name,
        /// plus " &amp; " and the co-buyer's first name when that is non-empty. Buyer "Lx", "Fy",
        /// "Mz" with co-buyer "Cw" matches only "Lx, Fy M &amp; Cw". There is no Company branch,
        /// unlike GetCustomerFullName.
        /// </summary>
        public bool GoodCustomerName(string customerName)
        {
            // This is used when we're saving.
            // Name can be too long because of co-buyers. We have a text box, 
            // which allows for more characters than our file.

            bool goodName = false;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                // Under SQL Server's default CONCAT_NULL_YIELDS_NULL setting, a NULL last, first
                // or middle name makes the whole expression NULL, which never equals the
                // parameter. The equals sign ignores trailing spaces, so an empty middle name
                // matches "Last, First". With an empty middle name and a co-buyer, though, the
                // text is "Last, First  & Cw" with two spaces, and the argument must repeat both.
                string s = @"SELECT COUNT(*) FROM Customers WHERE @CustomerName =
                                CASE
                                    WHEN ISNULL(CoBuyerFirstName,'') ='' THEN BuyerLastName + ', ' + BuyerFirstName + ' ' + LEFT(BuyerMiddleName,1)
                                ELSE
                                    BuyerLastName + ', ' + BuyerFirstName + ' ' + LEFT(BuyerMiddleName, 1) + ' & ' + CoBuyerFirstName 
                                END";
                SqlCommand comm = new SqlCommand(s, conn);
                comm.Parameters.AddWithValue("@CustomerName", customerName);
                // COUNT(*) never returns NULL, so the value is 0 or more. Any match, including
                // several duplicate names, gives true.
                if (NullHandler.ToInt32(comm.ExecuteScalar()) >= 1)
                    goodName = true;
                else
                    goodName = false;
            }
            catch (Exception exc)
            {
                // On an error goodName stays false, so a failed query reads as "no such name".
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
            return goodName;
        }

        /// <summary>
        /// Returns the buyer's home phone passed through UtilityCode.FormatPhoneNumber. It returns
        /// an empty string when customerID is 0, in which case no query runs, or when the query
        /// fails.
        /// </summary>
        public string GetCustomerPhone(int customerID)
        {
            //Send in a CustomerID, get the phone #.
            string phone = "";
            if (customerID != 0)
            {
                SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    conn.Open();
                    string s = "SELECT BuyerHomePhone FROM Customers WHERE CustomerID = @CustomerID";
                    SqlCommand comm = new SqlCommand(s, conn);
                    comm.Parameters.AddWithValue("@CustomerID", customerID);
                    // ExecuteScalar returns null when no row has this ID, and
                    // NullHandler.MyToString receives that null before formatting.
                    phone = UtilityCode.FormatPhoneNumber(NullHandler.MyToString(comm.ExecuteScalar()));
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return phone;
        }
        
        /// <summary>
        /// Builds the display name used by the lists. A buyer whose gender is "Company" shows the
        /// last name alone. Anyone else shows "Last, First M", with the first letter of the middle
        /// name taken through UtilityCode.Left, then " &amp; " and the co-buyer's first name when
        /// that is non-empty. "Lx", "Fy", "Mz" with co-buyer "Cw" gives "Lx, Fy M &amp; Cw". ID 0
        /// returns an empty string without a query.
        /// </summary>
        public string GetCustomerFullName(int customerID)
        {
            string fullName = "";
            if (customerID != 0)
            {
                SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    conn.Open();
                    string s = @"SELECT BuyerLastName, BuyerFirstName, BuyerMiddleName, 
                            BuyerGender, CoBuyerLastName, CoBuyerFirstName,
                            CoBuyerMiddleName FROM Customers WHERE CustomerID = @CustomerID";
                    SqlCommand comm = new SqlCommand(s, conn);
                    comm.Parameters.AddWithValue("@CustomerID", customerID);
                    SqlDataReader dreader = comm.ExecuteReader();
                    // The result of Read is not checked. For an ID with no row, the first column
                    // access throws, the message box shows it, and the method returns the empty
                    // string.
                    dreader.Read();
                    // An exact, case-sensitive test, the same text that GoodGender accepts and
                    // that GetCustomerID and the Excel list compare against.
                    if (dreader["BuyerGender"].ToString() == "Company")
                    {
                        fullName = dreader["BuyerLastName"].ToString();
                    }
                    else
                    {
                        fullName = NullHandler.MyToString(dreader["BuyerLastName"]) + ", " + NullHandler.MyToString(dreader["BuyerFirstName"]) + " " + UtilityCode.Left(NullHandler.MyToString(dreader["BuyerMiddleName"]), 1);
                        if (NullHandler.MyToString(dreader["CoBuyerFirstName"]) != "")
                        {
                            fullName = fullName + " & " + dreader["CoBuyerFirstName"].ToString();
                        }
                    }
                    dreader.Close();
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
                finally
                {
                    conn.Close();
                }
            }

            return fullName;
        }
        
        /// <summary>
        /// Finds a customer by name without the co-buyer suffix. For "Company" the text is compared
        /// with BuyerLastName alone; otherwise it is compared with "Last, First M". A name that
        /// ends in " &amp; " plus a co-buyer, as GetCustomerFullName can return, matches nothing.
        /// On an error the result stays 0.
        /// </summary>
        public int GetCustomerID(string buyerFullName, string gender)
        {
            int customerID = 0;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string s;
                if (gender == "Company")
                {
                    s = @"SELECT CustomerID 
                                FROM Customers 
                                WHERE BuyerLastName = @FullName";
                }
                else
                {
                    // As in GoodCustomerName, a NULL name part makes the expression NULL so the
                    // row cannot match, and the comparison ignores trailing spaces. An empty
                    // middle name therefore matches "Last, First".
                    s = @"SELECT CustomerID 
                                FROM Customers 
                                WHERE 
                                    BuyerLastName 
                                    + ', ' 
                                    + BuyerFirstName 
                                    + ' ' + LEFT(BuyerMiddleName,1) = @FullName";
                }
                SqlCommand comm = new SqlCommand(s, conn);
                comm.Parameters.AddWithValue("@FullName", buyerFullName);
                // When several customers share the name, ExecuteScalar returns the ID from the
                // first row the server sends, and the query sets no order for it.
                customerID = NullHandler.ToInt32(comm.ExecuteScalar());
                comm.Dispose();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
            return customerID;
        }
        
        /// <summary>
        /// Builds a contact list of either recent deliveries or birthdays and returns a two-item
        /// ArrayList. Index 0 holds the DataTable and index 1 holds the row count as an int, so
        /// callers read both by position and cast. optionString "Sales" picks buyers of retail
        /// deals delivered between startDate and endDate. Any other value picks retail buyers whose
        /// birth month lies from startMonth to endMonth.
        /// </summary>
        public ArrayList GetCustomerContacts(DateTime startDate, DateTime endDate, int startMonth, int endMonth, string optionString)
        {
            ArrayList theList = new ArrayList();
            DataTable dt = new DataTable();
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Salesman", typeof(string));
            dt.Columns.Add("YearModel", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Street", typeof(string));
            dt.Columns.Add("City", typeof(string));
            dt.Columns.Add("State", typeof(string));
            dt.Columns.Add("Zip", typeof(string));
            dt.Columns.Add("Phone", typeof(string));
            dt.Columns.Add("Email", typeof(string));
            DataRow dr;
            string s;
            int count = 0;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                if (optionString == "Sales")
                {
                    // BETWEEN includes both ends. If DeliveryDate stores a time of day, an endDate
                    // at midnight leaves out later deliveries on that day. Each delivered deal is
                    // its own row, so a customer with several deals appears once for each.
                    s = @"SELECT cu.CustomerID, vs.DeliveryDate AS Date, ve.StockNumber, 
                             CAST(ve.Year AS VARCHAR) + ' ' + ve.Model AS YearModel,
                             cu.BuyerLastName, cu.BuyerFirstName, cu.BuyerMiddleName, 
                             cu.BuyerGender, cu.CoBuyerLastName, cu.CoBuyerFirstName, cu.CoBuyerMiddleName,
                             cu.BuyerStreet, cu.BuyerCity, cu.BuyerState, cu.BuyerZip,
                             cu.BuyerHomePhone AS Phone, cu.BuyerEmail AS Email, em.LastName AS Salesman
                             FROM Customers cu
                             INNER JOIN Deals de ON cu.CustomerID = de.CustomerID
                             INNER JOIN Vehicles ve ON de.DealID = ve.VehicleID
                             INNER JOIN VehicleSaleHeader vs ON ve.VehicleID = vs.VehicleID
                             LEFT JOIN Employees em ON em.EmployeeID = de.SalesmanID
                             WHERE ve.DeliveredStatus = 1
                             and de.SalesType = @SalesType
                             AND vs.DeliveryDate BETWEEN @StartDate AND @EndDate
                             ORDER BY BuyerLastName, BuyerFirstName";
                }
                else
                {
                    // Any birth date in the same year as UtilityCode.MinDate is left out. Months
                    // are compared with >= and <=, so 3 to 5 takes March, April and May, while a
                    // range that runs past December, such as 11 to 2, matches no month at all.
                    s = @"SELECT cu.CustomerID, 
                             cu.BuyerDateOfBirth AS Date, 
                             ve.StockNumber, CAST(ve.Year AS VARCHAR) + ' ' + ve.Model AS YearModel,
                             cu.BuyerLastName, cu.BuyerFirstName, cu.BuyerMiddleName, 
                             cu.BuyerGender, cu.CoBuyerLastName, cu.CoBuyerFirstName, cu.CoBuyerMiddleName,
                             cu.BuyerStreet, cu.BuyerCity, cu.BuyerState, cu.BuyerZip,
                             cu.BuyerHomePhone AS Phone, cu.BuyerEmail AS Email, em.LastName AS Salesman
                             FROM Customers cu
                             INNER JOIN Deals de ON cu.CustomerID = de.CustomerID
                             INNER JOIN Vehicles ve ON de.DealID = ve.VehicleID
                             LEFT JOIN Employees em ON em.EmployeeID = de.SalesmanID
                             WHERE ve.DeliveredStatus = 1
                             AND de.SalesType = @SalesType
                             AND YEAR(cu.BuyerDateOfBirth) <> YEAR(@MinDate)
                             AND MONTH(cu.BuyerDateOfBirth) >= @StartMonth
                             AND MONTH(cu.BuyerDateOfBirth) <=@EndMonth
                             ORDER BY BuyerLastName, BuyerFirstName";
                }
                SqlCommand comm = new SqlCommand(s, conn);
                // Both queries receive all six parameters, and each references only the ones it
                // names. SalesType is fixed to "Retail", so other deal types never appear in
                // either list.
                comm.Parameters.AddWithValue("@SalesType", "Retail");
                comm.Parameters.AddWithValue("@StartDate", startDate);
                comm.Parameters.AddWithValue("@EndDate", endDate);
                comm.Parameters.AddWithValue("@MinDate", UtilityCode.MinDate);
                comm.Parameters.AddWithValue("@StartMonth", startMonth);
                comm.Parameters.AddWithValue("@EndMonth", endMonth);
                SqlDataReader dreader = comm.ExecuteReader();
                while (dreader.Read())
                {
                    // Rows whose date converts to UtilityCode.MinDate are skipped and not counted,
                    // so count always equals the number of rows in the table.
                    DateTime tempDate = NullHandler.ToDateMin(dreader["Date"]);
                    if (tempDate != UtilityCode.MinDate)
                    {
                        dr = dt.NewRow();
                        // Only "Birthdays" gets this year's birthday (29 Feb gives 28 Feb in other years).
                        // Any other non-"Sales" option still runs the birthday query but shows the full short date.
                        if (optionString == "Birthdays")
                        {
                            // A birth date of 15 July 1980, read in 2024, gets 44 years added and
                            // shows as 15 July 2024.
                            dr["Date"] = tempDate.AddYears(DateTime.Now.Year - tempDate.Year);
                        }
                        else
                        {
                            dr["Date"] = tempDate.ToShortDateString();
                        }
                        dr["StockNumber"] = dreader["StockNumber"].ToString();
                        dr["Salesman"] = dreader["Salesman"].ToString();
                        dr["YearModel"] = dreader["YearModel"].ToString();
                        // Each row runs one extra query through GetCustomerFullName, as in
                        // GetCustomers, so the Name column uses the "Last, First M & Co" form.
                        dr["Name"] = GetCustomerFullName(NullHandler.ToInt32(dreader["CustomerID"]));
                        dr["Street"] = dreader["BuyerStreet"].ToString();
                        dr["City"] = dreader["BuyerCity"].ToString();
                        dr["State"] = dreader["BuyerState"].ToString();
                        dr["Zip"] = dreader["BuyerZip"].ToString();
                        dr["Phone"] = UtilityCode.FormatPhoneNumber(dreader["Phone"].ToString());
                        dr["Email"] = dreader["Email"].ToString();
                        dt.Rows.Add(dr);
                        count++;
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
            // The table and count are added even after an error, so the caller always gets exactly
            // two items, the count being the rows added before the failure.
            theList.Add(dt);
            theList.Add(count);
            return theList;
        }

        /// <summary>
        /// Uses the same selection and optionString rule as GetCustomerContacts, but returns only
        /// name and address columns as the table's default view, with no sort or filter set. The
        /// name is built inline and differs from GetCustomerFullName: a Company buyer's last name,
        /// otherwise "First Last" with no middle initial or co-buyer.
        /// </summary>
        public DataView GetCustomerContactListExcel(DateTime startDate, DateTime endDate, int startMonth, int endMonth, string optionString)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Street", typeof(string));
            dt.Columns.Add("City", typeof(string));
            dt.Columns.Add("State", typeof(string));
            dt.Columns.Add("Zip", typeof(string));
            DataRow dr;
            string s;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                if (optionString == "Sales")
                {
                    s = @"SELECT cu.CustomerID, vs.DeliveryDate AS Date,  
                             cu.BuyerLastName, cu.BuyerFirstName, cu.BuyerMiddleName, 
                             cu.BuyerGender, cu.CoBuyerLastName, cu.CoBuyerFirstName, cu.CoBuyerMiddleName,
                             cu.BuyerStreet, cu.BuyerCity, cu.BuyerState, cu.BuyerZip
                             FROM Customers cu
                             INNER JOIN Deals de ON cu.CustomerID = de.CustomerID
                             INNER JOIN Vehicles ve ON de.DealID = ve.VehicleID
                             INNER JOIN VehicleSaleHeader vs ON ve.VehicleID = vs.VehicleID
                             WHERE ve.DeliveredStatus = 1
                             and de.SalesType = @SalesType
                             AND vs.DeliveryDate BETWEEN @StartDate AND @EndDate
                             ORDER BY BuyerLastName, BuyerFirstName";
                }
                else
                {
                    s = @"SELECT cu.CustomerID, 
                             cu.BuyerDateOfBirth AS Date, 
                             cu.BuyerLastName, cu.BuyerFirstName, cu.BuyerMiddleName, 
                             cu.BuyerGender, cu.CoBuyerLastName, cu.CoBuyerFirstName, cu.CoBuyerMiddleName,
                             cu.BuyerStreet, cu.BuyerCity, cu.BuyerState, cu.BuyerZip
                             FROM Customers cu
                             INNER JOIN Deals de ON cu.CustomerID = de.CustomerID   
                             INNER JOIN Vehicles ve ON de.DealID = ve.VehicleID
                             WHERE ve.DeliveredStatus = 1
                             AND de.SalesType = @SalesType
                             AND YEAR(cu.BuyerDateOfBirth) <> YEAR(@MinDate)
                             AND MONTH(cu.BuyerDateOfBirth) >= @StartMonth
                             AND MONTH(cu.BuyerDateOfBirth) <=@EndMonth
                             ORDER BY BuyerLastName, BuyerFirstName";
                }
                SqlCommand comm = new SqlCommand(s, conn);
                // As in GetCustomerContacts, only "Retail" deals are read, and each query uses
                // only the parameters it names.
                comm.Parameters.AddWithValue("@SalesType", "Retail");
                comm.Parameters.AddWithValue("@StartDate", startDate);
                comm.Parameters.AddWithValue("@EndDate", endDate);
                comm.Parameters.AddWithValue("@MinDate", UtilityCode.MinDate);
                comm.Parameters.AddWithValue("@StartMonth", startMonth);
                comm.Parameters.AddWithValue("@EndMonth", endMonth);
                SqlDataReader dreader = comm.ExecuteReader();
                while (dreader.Read())
                {
                    DateTime tempDate = NullHandler.ToDateMin(dreader["Date"]);
                    // Same rule as the contact list: a date that converts to UtilityCode.MinDate
                    // drops the row.
                    if (tempDate != UtilityCode.MinDate)
                    {
                        dr = dt.NewRow();
                        if (NullHandler.MyToString(dreader["BuyerGender"]) == "Company")
                        {
                            dr["Name"] = dreader["BuyerLastName"].ToString();
                        }
                        else
                        {
                            // First name "Fy" and last name "Lx" give "Fy Lx".
                            dr["Name"] = NullHandler.MyToString(dreader["BuyerFirstName"]) + " " + NullHandler.MyToString(dreader["BuyerLastName"]);
                        }
                        dr["Street"] = dreader["BuyerStreet"].ToString();
                        dr["City"] = dreader["BuyerCity"].ToString();
                        dr["State"] = dreader["BuyerState"].ToString();
                        dr["Zip"] = dreader["BuyerZip"].ToString();
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
            // DefaultView is bound to dt, so sorting or filtering the returned view reorders and
            // hides rows of this table without copying them.
            return dt.DefaultView;
        }
        /// <summary>
        /// Exports one row per delivered retail deal in the startDate to endDate window. Each row
        /// has buyer details and the vehicle's stock number, year, make, model, style and VIN. It
        /// is returned as the table's default view, with columns in the order they are added below.
        /// </summary>
        public DataView GetCustomerContactListExcel2(DateTime startDate, DateTime endDate, int startMonth, int endMonth, string optionString)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("BuyerState", typeof(string));
            dt.Columns.Add("BuyerDateOfBirth", typeof(DateTime));
            dt.Columns.Add("BuyerStreet", typeof(string));
            dt.Columns.Add("BuyerCity", typeof(string));
            dt.Columns.Add("BuyerDriversLicenseNumber", typeof(string));
            dt.Columns.Add("BuyerEmail", typeof(string));
            dt.Columns.Add("BuyerFirstName", typeof(string));
            dt.Columns.Add("BuyerLastName", typeof(string));
            dt.Columns.Add("BuyerGender", typeof(string));
            dt.Columns.Add("BuyerCellPhone", typeof(string));
            dt.Columns.Add("BuyerHomePhone", typeof(string));
            dt.Columns.Add("BuyerZip", typeof(string));
            dt.Columns.Add("DeliveryDate", typeof(DateTime));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Year", typeof(string));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("Style", typeof(string));
            dt.Columns.Add("Vin", typeof(string));

            DataRow dr;
            string s;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();

                // The birth date is aliased as Date, and the loop checks that alias against
                // UtilityCode.MinDate. A delivery to a buyer with that birth date is therefore
                // left out, even though the query filters on delivery date.
                s = @"SELECT 
                cu.BuyerState, 
                cu.BuyerDateOfBirth AS Date, 
                cu.BuyerStreet,
                cu.BuyerCity,
                cu.BuyerState,
                cu.BuyerDriversLicenseNumber,
                cu.BuyerEmail,
                cu.BuyerFirstName,
                cu.BuyerLastName,
                cu.BuyerGender,
                cu.BuyerCellPhone,
                cu.BuyerHomePhone,
                cu.BuyerZip,
                vs.DeliveryDate,
                ve.StockNumber,
                ve.Year, 
                ve.Make,
                ve.Model,
                ve.Style,
                ve.Vin
                FROM Customers cu
                INNER JOIN Deals de ON cu.CustomerID = de.CustomerID
                INNER JOIN Vehicles ve ON de.DealID = ve.VehicleID
                INNER JOIN VehicleSaleHeader vs ON ve.VehicleID = vs.VehicleID
                WHERE ve.DeliveredStatus = 1
                and de.SalesType = @SalesType
                AND vs.DeliveryDate BETWEEN @StartDate AND @EndDate
                ORDER BY BuyerLastName, BuyerFirstName";

                SqlCommand comm = new SqlCommand(s, conn);
                comm.Parameters.AddWithValue("@SalesType", "Retail");
                comm.Parameters.AddWithValue("@StartDate", startDate);
                comm.Parameters.AddWithValue("@EndDate", endDate);
                comm.Parameters.AddWithValue("@MinDate", UtilityCode.MinDate);
                comm.Parameters.AddWithValue("@StartMonth", startMonth);
                comm.Parameters.AddWithValue("@EndMonth", endMonth);
                SqlDataReader dreader = comm.ExecuteReader();
                while (dreader.Read())
                {
                    DateTime tempDate = NullHandler.ToDateMin(dreader["Date"]);
                    if (tempDate != UtilityCode.MinDate)
                    {
                        dr = dt.NewRow();
                        dr["BuyerState"] = dreader["BuyerState"].ToString();
                        // This column is a DateTime but receives a short date string, so the
                        // stored value keeps the date and drops any time of day.
                        dr["BuyerDateOfBirth"] = NullHandler.ToDateMin(dreader["Date"]).ToShortDateString();
                        dr["BuyerStreet"] = dreader["BuyerStreet"].ToString();
                        dr["BuyerCity"] = dreader["BuyerCity"].ToString();
                        dr["BuyerDriversLicenseNumber"] = dreader["BuyerDriversLicenseNumber"].ToString();
                        dr["BuyerEmail"] = dreader["BuyerEmail"].ToString();
                        dr["BuyerFirstName"] = dreader["BuyerFirstName"].ToString();
                        dr["BuyerLastName"] = dreader["BuyerLastName"].ToString();
                        dr["BuyerGender"] = dreader["BuyerGender"].ToString();
                        dr["BuyerCellPhone"] = dreader["BuyerCellPhone"].ToString();
                        dr["BuyerHomePhone"] = dreader["BuyerHomePhone"].ToString();
                        dr["BuyerZip"] = dreader["BuyerZip"].ToString();
                        // A NULL DeliveryDate cannot reach this line, because BETWEEN excludes
                        // NULLs. As with the birth date, only the date part survives.
                        dr["DeliveryDate"] = NullHandler.ToDateMin(dreader["DeliveryDate"]).ToShortDateString();
                        dr["StockNumber"] = dreader["StockNumber"].ToString();
                        dr["Year"] = dreader["Year"].ToString();
                        dr["Make"] = dreader["Make"].ToString();
                        dr["Model"] = dreader["Model"].ToString();
                        dr["Style"] = dreader["Style"].ToString();
                        dr["Vin"] = dreader["Vin"].ToString();
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
            return dt.DefaultView;
        }

        /// <summary>
        /// Deletes the customer only when no row in Deals refers to it, and returns true once the
        /// delete statement has run without error. An ID that no customer has also returns true,
        /// because the affected-row count is not checked. The result is false when deals exist or
        /// when either statement fails.
        /// </summary>
        public bool Delete(int customerID)
        {
            // We first have to check if the customer is currently involved in a deal. If yes, we can't delete.
            // If no we can go ahead and delete.
            bool deleted = false;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                // COUNT(*) yields 0 or more and never NULL, so only exactly zero deals lets the
                // delete run.
                string s = "SELECT COUNT(*) FROM Deals WHERE CustomerID = @CustomerID";
                SqlCommand comm = new SqlCommand(s, conn);
                comm.Parameters.AddWithValue("@CustomerID", customerID);
                if (NullHandler.ToInt32(comm.ExecuteScalar()) == 0)
                {
                    // The same command object is reused, so its @CustomerID parameter carries over
                    // to the DELETE unchanged.
                    s = "DELETE FROM Customers WHERE CustomerID = @CustomerID";
                    comm.CommandText = s;
                    comm.ExecuteNonQuery();
                    deleted = true;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
            return deleted;
        }
        
        /// <summary>
        /// Returns the County and CountyCode columns for the given state, sorted by county name.
        /// DataTable.Load takes its schema from the reader, so a state with no counties still gives
        /// both columns. An error before the load gives a table with no columns at all.
        /// </summary>
        public DataTable GetCountyInfo(string state)
        {
            DataTable dtable = new DataTable();
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                string s = "SELECT County, CountyCode FROM Counties WHERE State = @State ORDER BY County";
                SqlCommand comm = new SqlCommand(s, conn);
                comm.Parameters.AddWithValue("@State", state);
                SqlDataReader dreader = comm.ExecuteReader();
                dtable.Load(dreader);
                comm.Dispose();
                dreader.Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
            return dtable;
        }

        /// <summary>
        /// Accepts null, empty, "Male", "Female" or "Company" and nothing else. The comparison is
        /// exact and case-sensitive, so "male" or " Male" is rejected. "Company" is the value
        /// GetCustomerFullName, GetCustomerID and the Excel name list test for.
        /// </summary>
        public bool GoodGender(string someString)
        {
            // Verifies that the gender is correct
            bool goodGender = false;
            if (String.IsNullOrEmpty(someString))
            {
                goodGender = true;          // If it's blank, it's good. We're not requiring it. This allows for co-buyers.
            }
            else if (someString == "Male")
            {
                goodGender = true;
            }
            else if (someString == "Female")
            {
                goodGender = true;
            }
            else if (someString == "Company")
            {
                goodGender = true;
            }
            return goodGender;
        }
    }
}

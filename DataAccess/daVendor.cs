/*
 * Reads and writes vendor rows in a SQL Server Vendors table and answers lookup questions about
 * vendors and employees for a Windows Forms program. A daVendor instance carries one vendor's
 * columns in fields. GetVendorInfo fills those fields from the database, and Save writes them back
 * as an insert or an update. Every other method stands on its own: it opens its own connection
 * from UtilityCode.GetConnectionString, runs one or a few statements, and hands back a value or a
 * DataTable. No exception reaches the caller; each catch shows the message in a MessageBox, and
 * the method returns whatever its result variable held at that point.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
namespace DataAccess
{
	/// <summary>
	/// Works in two ways. Its fields hold one vendor's data between GetVendorInfo and Save, while
	/// its query methods take IDs or names as arguments and never read those fields.
	/// </summary>
	public class daVendor
	{
		#region Private fields
		private string _taxIdentificationNumber = null;
		private string _street = null;
		private string _city = null;
		private string _state = null;
		private string _zip = null;
		private string _mainPhone = null;
		private string _secondaryPhone = null;
		private string _fax = null;
        private string _vendorType = null;
        /// <summary>
        /// This field is reached only through VendorID. Save takes the ID as a parameter instead,
        /// and GetVendorInfo does not set this field, so it holds whatever a caller last assigned.
        /// </summary>
        private int _vendorID = 0;
        private string _vendorName = null;
		#endregion

		
		#region Constructor
		/// <summary>
		/// The constructor does no work, so every string field starts as null and _vendorID starts
		/// as 0 until a caller or GetVendorInfo sets them.
		/// </summary>
		public daVendor()
		{
			
		}
		#endregion

        #region Properties
        public string VendorType
        {
            get{return _vendorType;}
            set{_vendorType = value;}
        }
        public int VendorID
        {
            get { return _vendorID; }
            set { _vendorID = value;}
        }
        public string VendorName
        {
            get{return _vendorName;}
            set{_vendorName = value;}
        }

		public string TaxIdentificationNumber
		{
			get{return _taxIdentificationNumber;}
			set{_taxIdentificationNumber = value;}
		}
		
		public string Street
		{
			get{return _street;}
			set{_street = value;}
		}
		
		public string City
		{
			get{return _city;}
			set{_city = value;}
		}
		
		public string State
		{
			get{return _state;}
			set{_state = value;}
		}

		public string Zip
		{
			get{return _zip;}
			set{_zip = value;}
		}
		
		public string MainPhone
		{
			get{return _mainPhone;}
			set{_mainPhone = value;}
		}
		
		public string SecondaryPhone
		{
			get{return _secondaryPhone;}
			set{_secondaryPhone = value;}
		}
		
		public string Fax
		{
			get{return _fax;}
			set{_fax = value;}
		}
		#endregion

        /// <summary>
        /// Builds one display string per vendor, in whatever order the server returns the rows,
        /// because the query has no ORDER BY. len1 is passed with the name and len2 with the ID to
        /// UtilityCode.GetFixedLengthString. On error the list holds the entries built before the
        /// failure.
        /// </summary>
        public ArrayList GetFixedLengthList(int len1, int len2)
        {
            ArrayList al = new ArrayList();

            string qry = "SELECT [VendorName], [VendorID] FROM Vendors";

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                SqlCommand myComm = new SqlCommand(qry, myConn);
                // CloseConnection ties the connection's lifetime to the reader, so closing the
                // reader at the end of the loop also closes myConn.
                SqlDataReader myReader = myComm.ExecuteReader(System.Data.CommandBehavior.CloseConnection);

                while (myReader.Read())
                {
                    // For a vendor named "Acme" with ID 12, the entry is
                    // GetFixedLengthString("Acme", len1) + " | " + GetFixedLengthString("12",
                    // len2). Callers that split entries on " | " get the name part first.
                    al.Add(Pelbeza.UtilityCode.GetFixedLengthString(myReader["VendorName"].ToString(), len1) + " | " +
                           Pelbeza.UtilityCode.GetFixedLengthString(myReader["VendorID"].ToString(), len2));
                }

                myReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return al;
        }

        /// <summary>
        /// thisID picks the mode: 0 inserts the fields as a new row and returns its identity, and
        /// any other value updates that row and returns 0. A failed insert also returns 0, so 0
        /// does not by itself tell a caller that the write succeeded.
        /// </summary>
        public int Save(int thisID)
        {
            int returnCode = 0;
            string qry;
            if (thisID == 0)
            {
                // The trailing SET runs in the same batch as the INSERT. SCOPE_IDENTITY gives the
                // identity created in this scope, so rows that triggers insert into other tables
                // do not change the value returned.
                qry = @"INSERT INTO Vendors  
                    (VendorType, VendorName, 
                    TaxIdentificationNumber, 
                    Street, City, State, Zip, MainPhone, 
                    SecondaryPhone, Fax)
                    VALUES
                    (@VendorType, @VendorName, 
                    @TaxIdentificationNumber,@Street, @City, @State, @Zip, @MainPhone, 
                    @SecondaryPhone, @Fax)
                    SET @VendorID = SCOPE_IDENTITY()";

                SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                
                try
                {
                    myConn.Open();
                    SqlCommand myComm = new SqlCommand(qry,myConn);
                    // @VendorID is an output parameter, so the server writes the new identity into
                    // parm.Value when ExecuteNonQuery returns.
                    SqlParameter parm = new SqlParameter("@VendorID", SqlDbType.Int);
                    parm.Direction = ParameterDirection.Output;
                    myComm.Parameters.Add(parm);
                    // Field values go in as parameters. Null fields that were never set or loaded
                    // go to AddWithValue as null references.
                    myComm.Parameters.AddWithValue("@VendorType",_vendorType);
                    myComm.Parameters.AddWithValue("@VendorName",_vendorName);
                    myComm.Parameters.AddWithValue("@TaxIdentificationNumber",_taxIdentificationNumber);
                    myComm.Parameters.AddWithValue("@Street",_street);
                    myComm.Parameters.AddWithValue("@City",_city);
                    myComm.Parameters.AddWithValue("@State",_state);
                    myComm.Parameters.AddWithValue("@Zip",_zip);
                    myComm.Parameters.AddWithValue("@MainPhone",_mainPhone);
                    myComm.Parameters.AddWithValue("@SecondaryPhone",_secondaryPhone);
                    myComm.Parameters.AddWithValue("@Fax",_fax);
                    myComm.ExecuteNonQuery();

                    // Runs only when ExecuteNonQuery succeeded. On any exception, returnCode keeps
                    // its initial 0.
                    returnCode = (int)parm.Value;
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    myConn.Close();
                }
            }
            else
            {
                // This is an edit
                qry = @"UPDATE Vendors  
                SET VendorType = @VendorType, VendorName = @VendorName, 
                TaxIdentificationNumber = @TaxIdentificationNumber, Street = @Street, 
                City = @City, State = @State, Zip = @Zip, MainPhone = @MainPhone,
                SecondaryPhone = @SecondaryPhone, Fax = @Fax
                WHERE VendorID = @VendorID";

                SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                {
                    myConn.Open();
                    SqlCommand myComm = new SqlCommand(qry,myConn);
                    // thisID, not the _vendorID field, picks the row to update. If no row has that
                    // ID, the UPDATE changes nothing and the method still returns 0.
                    myComm.Parameters.AddWithValue("@VendorID",thisID);
                    myComm.Parameters.AddWithValue("@VendorType",_vendorType);
                    myComm.Parameters.AddWithValue("@VendorName",_vendorName);
                    myComm.Parameters.AddWithValue("@TaxIdentificationNumber",_taxIdentificationNumber);
                    myComm.Parameters.AddWithValue("@Street",_street);
                    myComm.Parameters.AddWithValue("@City",_city);
                    myComm.Parameters.AddWithValue("@State",_state);
                    myComm.Parameters.AddWithValue("@Zip",_zip);
                    myComm.Parameters.AddWithValue("@MainPhone",_mainPhone);
                    myComm.Parameters.AddWithValue("@SecondaryPhone",_secondaryPhone);
                    myComm.Parameters.AddWithValue("@Fax",_fax);
                    myComm.ExecuteNonQuery();
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    myConn.Close();
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Copies every column of the matching vendor into the fields that Save writes. If no row
        /// matches, the loop body never runs, and the fields keep their earlier values.
        /// </summary>
        public void GetVendorInfo(int vendorID)
        {
            string qry = "SELECT * FROM Vendors WHERE [VendorID] = @VendorID";

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                myConn.Open();
                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@VendorID", vendorID);
                // CloseConnection makes the myReader.Close call below close the connection too. If
                // an exception happens earlier, the catch only shows the message.
                SqlDataReader myReader = myComm.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                while (myReader.Read())
                {
                    // Convert.ToString turns a DBNull column into an empty string, so after a
                    // load, nullable columns read back as "" and not as null.
                    _vendorType = Convert.ToString(myReader["VendorType"]);
                    _vendorName = Convert.ToString(myReader["VendorName"]);
                    _taxIdentificationNumber = Convert.ToString(myReader["TaxIdentificationNumber"]);
                    _street = Convert.ToString(myReader["Street"]);
                    _city = Convert.ToString(myReader["City"]);
                    _state = Convert.ToString(myReader["State"]);
                    _zip = Convert.ToString(myReader["Zip"]);
                    _mainPhone = Convert.ToString(myReader["MainPhone"]);
                    _secondaryPhone = Convert.ToString(myReader["SecondaryPhone"]);
                    _fax = Convert.ToString(myReader["Fax"]);
                }
                myReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Folds every vendor ID in al into vendorID. For each old ID it repoints all references
        /// and then deletes the old vendor row, inside one transaction. An empty list commits a
        /// transaction that did nothing.
        /// </summary>
        public void MergeVendors(int vendorID, ArrayList al)
        {
            // The two ledger account IDs are read once. Detail tables store a vendor in a generic
            // ControlID column, and the ledger account decides whether that ControlID means a
            // vendor.
            int accountsPayableID = Pelbeza.LedgerAccountMapping.AccountsPayable;
            int salesCommissionID = Pelbeza.LedgerAccountMapping.SalesCommission;

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                myConn.Open();
                SqlTransaction myTran = myConn.BeginTransaction();
                SqlCommand myComm = new SqlCommand();
                myComm.Connection = myConn;
                // The parameters are created once and shared by every statement below, because
                // each CommandText uses the same names. Only @OldID changes per list entry.
                myComm.Parameters.AddWithValue("@NewID", vendorID);
                myComm.Parameters.Add("@OldID", SqlDbType.Int);
                myComm.Parameters.AddWithValue("@AccountsPayableID", accountsPayableID);
                myComm.Parameters.AddWithValue("@SalesCommissionID", salesCommissionID);
                // Every statement must run on myTran. SqlClient rejects a command without the
                // transaction on a connection that has a pending local transaction.
                myComm.Transaction = myTran;
                try
                {
                    for (int i = 0; i < al.Count; i++)
                    {
                        // The list elements are untyped, so each one goes through
                        // NullHandler.ToInt32 before it is bound as the old ID.
                        myComm.Parameters["@OldID"].Value = Pelbeza.NullHandler.ToInt32(al[i]);
                        // Header tables hold the vendor in a VendorID column, so these updates
                        // match it directly.
                        myComm.CommandText = "UPDATE BillHeader SET VendorID = @NewID WHERE VendorID = @OldID";
                        myComm.ExecuteNonQuery();

                        myComm.CommandText = "UPDATE CheckHeader SET VendorID = @NewID WHERE VendorID = @OldID";
                        myComm.ExecuteNonQuery();

                        // Detail lines count as vendor references only when their ledger account
                        // is accounts payable. A ControlID on any other account is left alone.
                        myComm.CommandText = "UPDATE CheckDetails SET ControlID = @NewID WHERE ControlID = @OldID AND LedgerAccountID = @AccountsPayableID";
                        myComm.ExecuteNonQuery();

                        myComm.CommandText = "UPDATE BankDebitDetails SET VendorID = @NewID WHERE VendorID = @OldID";
                        myComm.ExecuteNonQuery();

                        // BankDebitDetails is updated twice: once on its VendorID column, and once
                        // on ControlID for accounts payable lines.
                        myComm.CommandText = "UPDATE BankDebitDetails SET ControlID = @NewID WHERE ControlID = @OldID AND LedgerAccountID = @AccountsPayableID";
                        myComm.ExecuteNonQuery();

                        myComm.CommandText = "UPDATE DepositDetails SET ControlID = @NewID WHERE ControlID = @OldID AND LedgerAccountID = @AccountsPayableID";
                        myComm.ExecuteNonQuery();

                        myComm.CommandText = "UPDATE JournalEntryDetails SET ControlID = @NewID WHERE ControlID = @OldID AND LedgerAccountID = @AccountsPayableID";
                        myComm.ExecuteNonQuery();

                        // Vehicle sale lines are matched on the sales commission account, not on
                        // accounts payable.
                        myComm.CommandText = "UPDATE VehicleSaleDetails SET ControlID = @NewID WHERE ControlID = @OldID AND LedgerAccountID = @SalesCommissionID";
                        myComm.ExecuteNonQuery();

                        myComm.CommandText = "UPDATE BillDetails SET ControlID = @NewID WHERE ControlID = @OldID AND LedgerAccountID = @AccountsPayableID";
                        myComm.ExecuteNonQuery();

                        // The delete must come after every reference has been moved.
                        myComm.CommandText = "DELETE FROM Vendors WHERE VendorID = @OldID";
                        myComm.ExecuteNonQuery();
                    }

                    // The commit runs after every entry in al is processed, so a failure partway
                    // through rolls back the entries already merged as well.
                    myTran.Commit();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);

                    // The rollback has its own try so that a failing rollback is reported in a
                    // second MessageBox and does not skip the Dispose and the finally below.
                    try
                    {
                        myTran.Rollback();
                    }
                    catch (Exception ee)
                    {
                        MessageBox.Show(ee.Message);
                    }
                }

                myComm.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// Returns every vendor as ID and name, ordered by name. On error the table holds the rows
        /// added before the failure.
        /// </summary>
        public DataTable GetVendors()
        {
            DataTable returnDataTable = new DataTable();

            // Create the table and add some columns
            returnDataTable.Columns.Add("VendorID", typeof(Int32));
            returnDataTable.Columns.Add("VendorName", typeof(string));

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                string qry = @"SELECT VendorID, VendorName
                                FROM Vendors 
                                ORDER BY VendorName";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                SqlDataReader myReader = myComm.ExecuteReader();

                while (myReader.Read())
                {
                    DataRow thisRow = returnDataTable.NewRow();
                    // The ID is stored as a string in an Int32 column, and the DataTable converts
                    // it to the column type when the value is assigned.
                    thisRow["VendorID"] = myReader["VendorID"].ToString();
                    thisRow["VendorName"] = myReader["VendorName"].ToString();
                    returnDataTable.Rows.Add(thisRow);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            return returnDataTable;
        }

        /// <summary>
        /// Checks an ID against both the Employees and Vendors tables, so one ID space is treated
        /// as shared by employees and vendors. 0 returns false without a query. If the query
        /// throws, the initial true is returned.
        /// </summary>
        public bool GoodVendorOrEmployee(int vendorID)
        {
            bool returnBool = true;

            if (vendorID == 0)
            {
                returnBool = false;
            }
            else
            {
                int numMatches = 0;
                SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
                try
                {
                    myConn.Open();
                    // Each inner SELECT returns one count, and SUM adds them. An ID found once as
                    // an employee and not as a vendor gives 1 + 0 = 1, and the method returns
                    // true.
                    string qry = @"SELECT SUM(Num) FROM
                                    (SELECT COUNT(*) AS Num FROM Employees WHERE EmployeeID = @VendorID
                                     UNION ALL 
                                     SELECT COUNT(*) AS Num From Vendors WHERE VendorID = @VendorID) AS tmp";
                    SqlCommand myComm = new SqlCommand(qry, myConn);
                    myComm.Parameters.AddWithValue("@VendorID", vendorID);
                    numMatches = Pelbeza.NullHandler.ToInt32(myComm.ExecuteScalar());
                    myComm.Dispose();

                    if (numMatches == 0)
                    {
                        returnBool = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    myConn.Close();
                }
            }

            return returnBool;
        }

        /// <summary>
        /// Builds one picker list of active employees followed by all vendors. Both share the
        /// VendorID and VendorName columns, and SortID orders the combined list through
        /// DefaultView.
        /// </summary>
        public DataTable GetVendorsAndEmployees()
        {
            DataTable returnTable = new DataTable();
            returnTable.Columns.Add("VendorID", typeof(Int32));
            returnTable.Columns.Add("VendorName", typeof(string));
            // SortID is kept separate from VendorName because VendorName carries an appended type
            // label, while SortID holds only the name, with or without a prefix.
            returnTable.Columns.Add("SortID", typeof(string));

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                // COALESCE keeps a null name part from making the whole concatenation null. With
                // LastName X, FirstName Y and a null MiddleName, the result is "X, Y " with a
                // trailing space. The '0000' prefix puts employee SortIDs ahead of vendor names
                // that begin with letters.
                string qry = @"SELECT EmployeeID AS VendorID, 
                                COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' + COALESCE(MiddleName, '') AS VendorName,
                                    '0000' + COALESCE(LastName, '') + ', ' + COALESCE(FirstName, '') + ' ' + COALESCE(MiddleName, '') AS SortID,
                                    'Employee' AS VenType
                               FROM Employees
                               WHERE COALESCE(TerminationDate, '12/31/9999') > GETDATE()";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                SqlDataReader myReader = myComm.ExecuteReader();

                while (myReader.Read())
                {
                    DataRow thisRow = returnTable.NewRow();

                    thisRow["VendorID"] = myReader["VendorID"].ToString();
                    // Employee names go through UtilityCode.MyPadRight with 36, and the literal
                    // "Employee" label from VenType is appended.
                    thisRow["VendorName"] = Pelbeza.UtilityCode.MyPadRight(myReader["VendorName"].ToString(), 36) + myReader["VenType"].ToString();
                    thisRow["SortID"] = myReader["SortID"].ToString();
                    returnTable.Rows.Add(thisRow);
                }

                // The first reader must be closed before the same connection can run the second
                // query. A connection allows one open reader unless multiple active result sets
                // are enabled.
                myReader.Close();

                // The CASE shortens the known VendorType values to labels. Any other type,
                // including null, becomes 'Vendor'.
                qry = @"SELECT VendorID, VendorName, VendorName AS SortID, 
                        CASE
                            WHEN VendorType = 'Credit Insurance Company' THEN 'Credit Ins Co'
                            WHEN VendorType = 'Extended Warranty Company' THEN 'Warranty Co'
                            WHEN VendorType = 'Gap Insurance Company' THEN 'Gap Co' 
                            WHEN VendorType = 'Other Insurance Company' Then 'Other Ins Co'
                            WHEN VendorType = 'Floorplan Company' THEN 'Floorplan Company'
                            ELSE 'Vendor'
                        END AS VenType
                        FROM Vendors";

                myComm.CommandText = qry;
                myReader = myComm.ExecuteReader();

                while (myReader.Read())
                {
                    DataRow thisRow = returnTable.NewRow();
                    thisRow["VendorID"] = myReader["VendorID"].ToString();

                    // Plain vendors are shown by bare name. Only the typed companies get the
                    // MyPadRight name with the label appended, which matches the employee rows.
                    if (myReader["VenType"].ToString() == "Vendor")
                    {
                        thisRow["VendorName"] = myReader["VendorName"].ToString();
                    }
                    else
                    {
                        thisRow["VendorName"] = Pelbeza.UtilityCode.MyPadRight(myReader["VendorName"].ToString(), 36) + myReader["VenType"].ToString();
                    }

                    thisRow["SortID"] = myReader["SortID"].ToString();
                    returnTable.Rows.Add(thisRow);
                }
                myReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            // Only the DefaultView is sorted. returnTable.Rows still hold employees first and then
            // vendors in insertion order, so callers that want the sorted order must read through
            // DefaultView.
            returnTable.DefaultView.Sort = "SortID";

            return returnTable;
        }

        /// <summary>
        /// Same shape as GetVendors(), but limited to vendors whose VendorType equals vendorType.
        /// An unknown type or a type with no vendors gives an empty table with both columns
        /// defined.
        /// </summary>
        public DataTable GetVendors(string vendorType)
        {
            bool noRecords = false;

            DataTable returnTable = new DataTable();
            returnTable.Columns.Add("VendorID", typeof(Int32));
            returnTable.Columns.Add("VendorName", typeof(string));

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                string qry = @"SELECT VendorID, VendorName
                                FROM Vendors
                                WHERE VendorType = @VendorType
                                ORDER BY VendorName";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@VendorType", vendorType);
                SqlDataReader myReader = myComm.ExecuteReader();

                // When HasRows is false, the loop is skipped and noRecords is set. The returned
                // table does not report noRecords.
                if (myReader.HasRows)
                {
                    while (myReader.Read())
                    {
                        DataRow thisRow = returnTable.NewRow();
                        thisRow["VendorID"] = myReader["VendorID"].ToString();
                        thisRow["VendorName"] = myReader["VendorName"].ToString();
                        returnTable.Rows.Add(thisRow);
                    }
                }
                else
                {
                    noRecords = true;
                }
                myReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            return returnTable;
        }

        /// <summary>
        /// ExecuteScalar takes the first column of the first row. If several vendors share the
        /// name, the ID comes from whichever row the server returns first. If the query throws, 0
        /// is returned.
        /// </summary>
        public int GetVendorID(string vendorName)
        {
            int vendorID = 0;
            //Connection to Database
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                //SQl statement
                string qry = "SELECT VendorID FROM Vendors WHERE VendorName = @VendorName";

                SqlCommand myCommand = new SqlCommand(qry, myConn);
                myCommand.Parameters.AddWithValue("@VendorName", vendorName);
                vendorID = Pelbeza.NullHandler.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // This Close sits after the catch, not in a finally, but the catch does not rethrow,
            // so the connection is closed on both the success and the failure path.
            myConn.Close();

            return vendorID;
        }

        /// <summary>
        /// Reports whether a Vendors row exists with this ID, using HasRows, so no row is actually
        /// read. Any exception returns false.
        /// </summary>
        public bool GoodVendorID(int vendorID)
        {
            bool retValue = false;

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                string qry = "SELECT * FROM Vendors WHERE VendorID = @VendorID";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@VendorID", vendorID);
                SqlDataReader myReader = myComm.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                if (myReader.HasRows)
                {
                    retValue = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            return retValue;
        }

        /// <summary>
        /// Exact-name test on Vendors only. Whether case matters depends on the column's collation,
        /// unlike GoodVendorName, which upper-cases both sides and also checks employees.
        /// </summary>
        public bool GoodCompanyName(string vendorName)
        {
            bool retValue = false;

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                string qry = @"SELECT COUNT(*) FROM Vendors 
                                WHERE VendorName = @VendorName";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@VendorName",vendorName);

                if (Pelbeza.NullHandler.ToInt32(myComm.ExecuteScalar()) > 0)
                {
                    retValue = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            return retValue;
        }

        /// <summary>
        /// Inserts a vendor from the arguments, without touching the instance fields. VendorType is
        /// not in the column list, and the new ID is not returned; callers that need it can look it
        /// up by name with GetVendorID.
        /// </summary>
        public void AddNewVendor(string thisCompanyName, string thisTaxID, string thisStreet,
                                string thisCity, string thisState, string thisZip, string thisMainPhone,
                                string thisSecondaryPhone, string thisFax)
        {
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                string qry = @"INSERT INTO Vendors 
                            (VendorName, TaxIdentificationNumber, 
                            Street, City, State, Zip, MainPhone, SecondaryPhone, Fax)
                            VALUES (@VendorName, @TaxIdentificationNumber, 
                            @Street, @City, @State, @Zip, @MainPhone, @SecondaryPhone, @Fax)";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@VendorName",thisCompanyName);
                myComm.Parameters.AddWithValue("@TaxIdentificationNumber",thisTaxID);
                myComm.Parameters.AddWithValue("@Street",thisStreet);
                myComm.Parameters.AddWithValue("@City",thisCity);
                myComm.Parameters.AddWithValue("@State",thisState);
                myComm.Parameters.AddWithValue("@Zip",thisZip);
                myComm.Parameters.AddWithValue("@MainPhone",thisMainPhone);
                myComm.Parameters.AddWithValue("@SecondaryPhone",thisSecondaryPhone);
                myComm.Parameters.AddWithValue("@Fax",thisFax);
                myComm.ExecuteNonQuery();
        
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

        }

        /// <summary>
        /// Returns the number of bill, check and ledger rows that reference the supplier. The
        /// counting rules match Delete.
        /// </summary>
        public int GetNumTimes(int vendorID)
        {
            int returnInt = 0;

            string qry = @"SELECT SUM(counter) FROM
                    (SELECT COUNT(*) AS counter FROM BillHeader
                    WHERE VendorID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM BillDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID
                        
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM CheckHeader
                    WHERE VendorID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM CheckDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM BankDebitDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM DepositDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM JournalEntryDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM VehicleSaleDetails
                    WHERE LedgerAccountID = @SalesCommissionID
                    AND ControlID = @ControlID) AS tmp";

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                SqlCommand myCommand = new SqlCommand(qry, myConn);
                // @LedgerAccountID is bound to accounts payable for every detail table, and
                // @SalesCommissionID is used only by the VehicleSaleDetails branch.
                myCommand.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.AccountsPayable);
                myCommand.Parameters.AddWithValue("@SalesCommissionID", Pelbeza.LedgerAccountMapping.SalesCommission);
                myCommand.Parameters.AddWithValue("@ControlID", vendorID);
                returnInt = Pelbeza.NullHandler.ToInt32(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            return returnInt;
        }

        /// <summary>
        /// Deletes the vendor only when nothing references it. It returns true after the delete
        /// runs and false when references exist or any step throws.
        /// </summary>
        public bool Delete(int vendorID)
        {
            bool retValue = false;
            int numTimes = 0;

            // Counts how many times the ID is referenced. Header tables match on VendorID; detail
            // tables match on ControlID, but only on the accounts payable account, and vehicle sale
            // lines on the sales commission account. SUM over UNION ALL adds the counts together,
            // so 2 bills plus 3 check lines gives 5.
            string qry = @"SELECT SUM(counter) FROM
                    (SELECT COUNT(*) AS counter FROM BillHeader
                    WHERE VendorID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM BillDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID
                        
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM CheckHeader
                    WHERE VendorID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM CheckDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM BankDebitDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID
                    
                    UNION ALL
                    SELECT COUNT(*) AS counter FROM DepositDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM JournalEntryDetails
                    WHERE LedgerAccountID = @LedgerAccountID
                    AND ControlID = @ControlID

                    UNION ALL
                    SELECT COUNT(*) AS counter FROM VehicleSaleDetails
                    WHERE LedgerAccountID = @SalesCommissionID
                    AND ControlID = @ControlID) AS tmp";

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                SqlCommand myCommand = new SqlCommand(qry, myConn);
                myCommand.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.AccountsPayable);
                myCommand.Parameters.AddWithValue("@SalesCommissionID", Pelbeza.LedgerAccountMapping.SalesCommission);
                myCommand.Parameters.AddWithValue("@ControlID", vendorID);
                numTimes = Pelbeza.NullHandler.ToInt32(myCommand.ExecuteScalar());

                // The count and the delete run as separate statements with no transaction. The
                // decision rests on the count read just before.
                if (numTimes == 0)
                {
                    qry = "DELETE FROM Vendors WHERE VendorID = @VendorID";
                    // A new command is created for the delete because the count command's
                    // parameters do not match the delete statement.
                    myCommand = new SqlCommand(qry, myConn);
                    myCommand.Parameters.AddWithValue("@VendorID", vendorID);
                    myCommand.ExecuteNonQuery();
                    retValue = true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            return retValue;
        }

        /// <summary>
        /// Returns the name for an ID as converted by NullHandler.MyToString. If the query throws,
        /// the initial empty string is returned.
        /// </summary>
        public string GetVendorName(int vendorID)
        {
            string returnString = "";
            //Connection to Database
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                //SQl statement
                string qry = "SELECT VendorName FROM Vendors WHERE VendorID = @VendorID";

                SqlCommand myCommand = new SqlCommand(qry, myConn);
                myCommand.Parameters.AddWithValue("@VendorID", vendorID);
                returnString = Pelbeza.NullHandler.MyToString(myCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            myConn.Close();

            return returnString;
        }

        /// <summary>
        /// True when the name is already used by a vendor, or by an employee whose name is written
        /// as "Last, First Middle". That is the same layout GetVendorsAndEmployees builds. UPPER on
        /// both sides makes the match case-insensitive.
        /// </summary>
        public bool GoodVendorName(string vendorName)
        {
            bool retValue = false;

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                // The employee name is built with COALESCE around each upper-cased part, so a null
                // middle name still yields "LAST, FIRST " with a trailing space. To match, a
                // caller's name must include that space.
                string qry = @"SELECT SUM(sumTotal) FROM
                               (SELECT Count(*) AS sumTotal FROM Vendors
                                 WHERE UPPER(VendorName) = UPPER(@Name)
                                UNION ALL 
                                SELECT Count(*) AS sumTotal FROM Employees 
                                 WHERE COALESCE(UPPER(LastName), '') 
                                    + ', ' + COALESCE(UPPER(FirstName), '') 
                                    + ' ' + COALESCE(UPPER(MiddleName), '') = UPPER(@Name))
                                 AS tmp";


                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@Name", vendorName);
                if (Pelbeza.NullHandler.ToInt32(myComm.ExecuteScalar()) >= 1)
                {
                    retValue = true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            return retValue;
        }

        /// <summary>
        /// Updates only VendorName for one ID. Other columns and the instance fields are left as
        /// they are.
        /// </summary>
        public void ChangeCompanyName(int vendorID, string newCompanyName)
        {
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                
                string qry = @"UPDATE Vendors 
                                SET VendorName = @VendorName
                                WHERE VendorID = @VendorID";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@VendorName", newCompanyName);
                myComm.Parameters.AddWithValue("@VendorID", vendorID);
                myComm.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// DefaultLedgerAccountID is read directly here and has no field or property in this class,
        /// so GetVendorInfo and Save never load or write it.
        /// </summary>
        public int GetDefaultLedgerAccount(int vendorID)
        {
            int returnInt = 0;

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                string qry = @"SELECT DefaultLedgerAccountID FROM Vendors 
                                WHERE VendorID = @VendorID";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@VendorID", vendorID);
                // The scalar goes through NullHandler.ToInt32. If the query throws, 0 is returned.
                returnInt = Pelbeza.NullHandler.ToInt32(myComm.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }

            return returnInt;
        }

        /// <summary>
        /// Writes the default ledger account for one vendor. If no vendor has this ID, the UPDATE
        /// changes no rows and nothing reports it.
        /// </summary>
        public void SaveDefaultLedgerAccount(int vendorID, int ledgerAccountID)
        {
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();

                string qry = @"UPDATE Vendors SET DefaultLedgerAccountID = @DefaultLedgerAccountID 
                                WHERE VendorID = @VendorID";

                SqlCommand myComm = new SqlCommand(qry, myConn);
                myComm.Parameters.AddWithValue("@DefaultLedgerAccountID", ledgerAccountID);
                myComm.Parameters.AddWithValue("@VendorID", vendorID);
                myComm.ExecuteNonQuery();
                myComm.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }
        }
	}
}

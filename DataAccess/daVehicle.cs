/*
 * Holds one vehicle record in memory and runs SQL Server queries against the Vehicles and
 * YearMakeModels tables. The two GetVehicleInfo overloads copy one row into the private fields,
 * which the public properties expose. The remaining methods do not touch those fields. The Edit
 * methods rename a Make, Model or Series value across both tables. The GetAll methods build the
 * case-sensitive, sorted union of those values from both tables. Connections come either from the
 * connection string supplied by Pelbeza.UtilityCode or from the inherited GetConnection, and
 * several read methods show errors in a message box instead of throwing them.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DataAccess
{
    public partial class daVehicle : daBase
    {
        /// <summary>
        /// Creates an empty record: numbers start at zero, strings at null, Consignment at false
        /// and InDate at DateTime.MinValue until a GetVehicleInfo call finds a row.
        /// </summary>
        public daVehicle()
        { }

        /// <summary>
        /// After a successful load this holds the requested ID for the int overload, or the row's
        /// VehicleID for the stock number overload.
        /// </summary>
        private Int32 _vehicleID;
        private string _stockNumber;
        private Int32 _deliveredStatus;
        private DateTime _inDate;
        private Int16 _year;
        private string _make;
        private string _model;
        private string _series;
        private string _style;
        private string _color;
        private string _acquiredFrom;
        private Int16 _cylinders;
        /// <summary>
        /// Mileage is held as text, so it keeps whatever characters the column contains and is not
        /// range-checked here.
        /// </summary>
        private string _mileage;
        private string _title;
        private string _vin;
        /// <summary>
        /// GVWR and EmptyWeight are Int16 fields, so they can hold values up to 32767 only.
        /// </summary>
        private Int16 _gvwr;
        private Int16 _emptyWeight;
        /// <summary>
        /// Decimal keeps an amount such as 12999.95 exact, where a binary floating type would round
        /// it.
        /// </summary>
        private Decimal _askingPrice;
        /// <summary>
        /// The eight feature slots map one-to-one onto the Feature1 to Feature8 columns; a NULL
        /// column arrives as an empty string, because Convert.ToString turns DBNull into
        /// String.Empty.
        /// </summary>
        private string _feature1;
        private string _feature2;
        private string _feature3;
        private string _feature4;
        private string _feature5;
        private string _feature6;
        private string _feature7;
        private string _feature8;
        private Decimal _pack;
        private bool _consignment;

        /// <summary>
        /// Each property reads or writes its field directly with no checks; setting one changes
        /// only the in-memory value, and a GetVehicleInfo call that finds a row overwrites all of
        /// them.
        /// </summary>
        public Int32 VehicleID
        {
            get { return _vehicleID; }
            set { _vehicleID = value; }
        }
        public string StockNumber
        {
            get { return _stockNumber; }
            set { _stockNumber = value; }
        }
        public DateTime InDate
        {
            get { return _inDate; }
            set { _inDate = value; }
        }
        public Int32 DeliveredStatus
        {
            get { return _deliveredStatus; }
            set { _deliveredStatus = value; }
        }
        public Int16 Year
        {
            get { return _year; }
            set { _year = value; }
        }
        public string Make
        {
            get { return _make; }
            set { _make = value; }
        }
        public string Model
        {
            get { return _model; }
            set { _model = value; }
        }
        public string Series
        {
            get { return _series; }
            set { _series = value; }
        }
        public string Style
        {
            get { return _style; }
            set { _style = value; }
        }
        public string Color
        {
            get { return _color; }
            set { _color = value; }
        }
        public string AcquiredFrom
        {
            get { return _acquiredFrom; }
            set { _acquiredFrom = value; }
        }
        public string Mileage
        {
            get { return _mileage; }
            set { _mileage = value; }
        }
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public string Vin
        {
            get { return _vin; }
            set { _vin = value; }
        }
        public Int16 GVWR
        {
            get { return _gvwr; }
            set { _gvwr = value; }
        }
        public Int16 EmptyWeight
        {
            get { return _emptyWeight; }
            set { _emptyWeight = value; }
        }
        public Int16 Cylinders
        {
            get { return _cylinders; }
            set { _cylinders = value; }
        }
        public Decimal AskingPrice
        {
            get { return _askingPrice; }
            set { _askingPrice = value; }
        }
        public string Feature1
        {
            get { return _feature1; }
            set { _feature1 = value; }
        }
        public string Feature2
        {
            get { return _feature2; }
            set { _feature2 = value; }
        }
        public string Feature3
        {
            get { return _feature3; }
            set { _feature3 = value; }
        }
        public string Feature4
        {
            get { return _feature4; }
            set { _feature4 = value; }
        }
        public string Feature5
        {
            get { return _feature5; }
            set { _feature5 = value; }
        }
        public string Feature6
        {
            get { return _feature6; }
            set { _feature6 = value; }
        }
        public string Feature7
        {
            get { return _feature7; }
            set { _feature7 = value; }
        }
        public string Feature8
        {
            get { return _feature8; }
            set { _feature8 = value; }
        }
        public Decimal Pack
        {
            get { return _pack; }
            set { _pack = value; }
        }
        public bool Consignment
        {
            get { return _consignment; }
            set { _consignment = value; }
        }

        /// <summary>
        /// Renames a make in both tables: every Vehicles row and every YearMakeModels row whose
        /// Make equals oldValue gets newValue. For example, EditMakes("Chevy", "Chevrolet")
        /// rewrites both tables, so GetAllMakes then lists only Chevrolet for those rows. The two
        /// UPDATEs run one after the other on one connection with no transaction around them.
        /// </summary>
        public void EditMakes(string oldValue, string newValue)
        {
            SqlConnection myConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            myConnection.Open();
            
            // Passing the names as parameters keeps them out of the SQL text, so a value
            // containing a quote, such as O'Neil, goes through unchanged.
            string sql = "UPDATE Vehicles SET Make = @NewValue WHERE Make = @OldValue";
            SqlCommand myCommand = new SqlCommand(sql,myConnection);
            myCommand.Parameters.AddWithValue("@OldValue", oldValue);
            myCommand.Parameters.AddWithValue("@NewValue", newValue);
            myCommand.ExecuteNonQuery();
            
            // The same rename is applied to YearMakeModels because the pick lists are the union of
            // both tables and would otherwise keep offering the old spelling.
            sql = "UPDATE YearMakeModels SET Make = @NewValue WHERE Make = @OldValue";
            myCommand = new SqlCommand(sql,myConnection);
            myCommand.Parameters.AddWithValue("@OldValue", oldValue);
            myCommand.Parameters.AddWithValue("@NewValue", newValue);
            myCommand.ExecuteNonQuery();

            myConnection.Close();
        }
        /// <summary>
        /// Works like EditMakes but on the Model column. The model is matched on its own, so every
        /// row with that model name is renamed whatever its make.
        /// </summary>
        public void EditModels(string oldValue, string newValue)
        {
            SqlConnection myConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            myConnection.Open();

            string sql = "UPDATE Vehicles SET Model = @NewValue WHERE Model = @OldValue";
            SqlCommand myCommand = new SqlCommand(sql, myConnection);
            myCommand.Parameters.AddWithValue("@OldValue", oldValue);
            myCommand.Parameters.AddWithValue("@NewValue", newValue);
            myCommand.ExecuteNonQuery();

            sql = "UPDATE YearMakeModels SET Model = @NewValue WHERE Model = @OldValue";
            myCommand = new SqlCommand(sql, myConnection);
            myCommand.Parameters.AddWithValue("@OldValue", oldValue);
            myCommand.Parameters.AddWithValue("@NewValue", newValue);
            myCommand.ExecuteNonQuery();

            myConnection.Close();
        }
        /// <summary>
        /// Works like EditMakes but on the Series column of both tables, matching the series alone
        /// without regard to make or model.
        /// </summary>
        public void EditSeries(string oldValue, string newValue)
        {
            SqlConnection myConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            myConnection.Open();

            string sql = "UPDATE Vehicles SET Series = @NewValue WHERE Series = @OldValue";
            SqlCommand myCommand = new SqlCommand(sql, myConnection);
            myCommand.Parameters.AddWithValue("@OldValue", oldValue);
            myCommand.Parameters.AddWithValue("@NewValue", newValue);
            myCommand.ExecuteNonQuery();

            sql = "UPDATE YearMakeModels SET Series = @NewValue WHERE Series = @OldValue";
            myCommand = new SqlCommand(sql, myConnection);
            myCommand.Parameters.AddWithValue("@OldValue", oldValue);
            myCommand.Parameters.AddWithValue("@NewValue", newValue);
            myCommand.ExecuteNonQuery();

            myConnection.Close();
        }

        /// <summary>
        /// Returns the distinct makes from both tables as sorted strings. On any error it shows the
        /// message and returns whatever was gathered so far, which may be an empty list.
        /// </summary>
        public ArrayList GetAllMakes()
        {
            ArrayList a = new ArrayList();

            // The case- and accent-sensitive collation makes UNION keep 'Ford' and 'FORD' as two
            // entries instead of merging them. The WHERE clause belongs to the YearMakeModels
            // branch only, while ORDER BY sorts the combined result.
            string sql = @"SELECT DISTINCT v.Make COLLATE sql_latin1_general_cp1_cs_as As [Make] FROM Vehicles v
                            UNION SELECT DISTINCT y.Make COLLATE sql_latin1_general_cp1_cs_as As [Make] FROM YearMakeModels y 
                            WHERE Make <>'' ORDER BY Make";

            SqlConnection myConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                // CloseConnection ties the connection to the reader, so closing the reader below
                // also closes the connection.
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);

                while (myReader.Read())
                {
                    // A NULL make from the Vehicles branch becomes an empty string here, because
                    // DBNull.ToString returns String.Empty.
                    a.Add(myReader["Make"].ToString());
                }

                myReader.Close();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }

            return a;
        }
        /// <summary>
        /// Same pattern as GetAllMakes for the Model column: a case-sensitive distinct union of
        /// both tables, sorted, with the empty-string filter in SQL applying to the YearMakeModels
        /// branch.
        /// </summary>
        public ArrayList GetAllModels()
        {
            ArrayList a = new ArrayList();

            string sql = @"SELECT DISTINCT v.Model COLLATE sql_latin1_general_cp1_cs_as As [Model] FROM Vehicles v
                            UNION SELECT DISTINCT y.Model COLLATE sql_latin1_general_cp1_cs_as As [Model] FROM YearMakeModels y 
                            WHERE Model <>'' ORDER BY Model";

            SqlConnection myConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();
                
                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);

                while (myReader.Read())
                {
                    a.Add(myReader["Model"].ToString());
                }

                myReader.Close();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }

            return a;
        }
        /// <summary>
        /// Same query shape for Series, but each row is also checked in code before it is added to
        /// the list.
        /// </summary>
        public ArrayList GetAllSeries()
        {
            ArrayList a = new ArrayList();

            string sql = @"SELECT DISTINCT v.Series COLLATE sql_latin1_general_cp1_cs_as As [Series] FROM Vehicles v
                            UNION SELECT DISTINCT y.Series COLLATE sql_latin1_general_cp1_cs_as As [Series] FROM YearMakeModels y 
                            WHERE Series <>'' ORDER BY Series";

            SqlConnection myConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);

                while (myReader.Read())
                {
                    // Skips both NULL and empty values. This also covers the Vehicles branch,
                    // which the SQL WHERE clause does not filter.
                    if (!myReader.IsDBNull(myReader.GetOrdinal("Series")) && myReader["Series"].ToString() != "")
                    {
                        a.Add(myReader["Series"].ToString());
                    }
                }

                myReader.Close();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }

            return a;
        }

        /// <summary>
        /// Loads the ID, year, make, model and color of every vehicle into a new DataTable, in no
        /// set order because the query has no ORDER BY. ExecuteReader needs an open connection, so
        /// this depends on GetConnection returning one that is already opened; errors are not
        /// caught here.
        /// </summary>
        public DataTable GetVehiclesTable()
        {
            String strSelectCmd = "SELECT VehicleID, Year, Make, Model, Color FROM Vehicles";
            SqlConnection myConnection = GetConnection();
            SqlCommand myCommand = new SqlCommand(strSelectCmd, myConnection);
            SqlDataReader myReader = myCommand.ExecuteReader();

            DataTable dt = new DataTable();
            // Load reads the reader to the end, so the table stays filled after the connection is
            // closed.
            dt.Load(myReader);

            myConnection.Close();

            return dt;
        }

        /// <summary>
        /// Builds one display string such as "2004 Ford F150" from the Year, Make and Model of the
        /// vehicle with the given ID. Under SQL Server's default NULL concatenation rule, a NULL
        /// make or model makes the whole value NULL. When no row matches, ExecuteScalar returns
        /// null; either value goes through NullHandler.MyToString before being returned.
        /// </summary>
        public string GetYearMakeModel(int thisID)
        {
            // Starting empty means a failed query still returns a string after the message box.
            string rtn = "";
            // Year is cast because adding a number to text in SQL Server would try to convert the
            // text to a number, and a make like 'Ford' would fail that conversion.
            string sql = @"SELECT CAST(Year AS VARCHAR) + ' ' + Make + ' ' + Model AS YearMakeModel
                            FROM Vehicles WHERE VehicleID = @VehicleID";

            SqlConnection myConnection = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                // The finally block below closes the connection whether the query succeeds or
                // fails.
                myConnection.Open();

                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@VehicleID", thisID);

                rtn = Pelbeza.NullHandler.MyToString(myCommand.ExecuteScalar());

                myCommand.Dispose();
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
            finally
            { myConnection.Close(); }
                        
            return rtn;
        }
        /// <summary>
        /// Loads the vehicle with the given ID into this object's fields, reading every column the
        /// properties expose. If no row matches, nothing is assigned, so an object reused for a
        /// missing ID still shows the previous vehicle. Errors are not caught here and reach the
        /// caller.
        /// </summary>
        public void GetVehicleInfo(int thisID)
        { 
            String strSelectCmd = @"SELECT VehicleID, StockNumber, DeliveredStatus, InDate, Year, 
                            Make, Model, Series, Style, Color, AcquiredFrom, Cylinders, Mileage, 
                            Title, Vin, GVWR, EmptyWeight, AskingPrice,
                            Feature1, Feature2, Feature3, Feature4, Feature5, Feature6, Feature7, 
                            Feature8, Pack, Consignment
                            FROM Vehicles WHERE Vehicles.VehicleID = @VehicleID";
            
            SqlConnection myConnection = GetConnection();
            SqlCommand myCommand = new SqlCommand(strSelectCmd, myConnection);

            // The parameter's SQL type is inferred from the Int32 value assigned to it.
            SqlParameter pVehicleID = new SqlParameter();
            pVehicleID.ParameterName = "@VehicleID";
            pVehicleID.Value = thisID;
            myCommand.Parameters.Add(pVehicleID);

            SqlDataReader myReader = myCommand.ExecuteReader();

            DataTable dt = new DataTable();
            dt.Load(myReader);

            // The connection can close before the fields are copied because Load has already
            // pulled the row into dt.
            myConnection.Close();

            if (dt.Rows.Count > 0)
            {
                // The ID comes from the argument rather than the row, which gives the same value
                // because the WHERE clause matched on that ID.
                _vehicleID = thisID;
                _stockNumber = Pelbeza.NullHandler.MyToString(dt.Rows[0]["StockNumber"]);
                // Numeric, date and bool columns go through the NullHandler converters, while text
                // columns use Convert.ToString, where NULL becomes an empty string.
                _deliveredStatus = Pelbeza.NullHandler.ToInt32(dt.Rows[0]["DeliveredStatus"]);
                _inDate = Pelbeza.NullHandler.ToDateMin(dt.Rows[0]["InDate"]);
                _year = Pelbeza.NullHandler.ToInt16(dt.Rows[0]["Year"]);
                _make = Convert.ToString(dt.Rows[0]["Make"]);
                _model = Convert.ToString(dt.Rows[0]["Model"]);
                _series = Convert.ToString(dt.Rows[0]["Series"]);
                _style = Convert.ToString(dt.Rows[0]["Style"]);
                _color = Convert.ToString(dt.Rows[0]["Color"]);
                _acquiredFrom = Convert.ToString(dt.Rows[0]["AcquiredFrom"]);
                _cylinders = Pelbeza.NullHandler.ToByte(dt.Rows[0]["Cylinders"]);
                _mileage = Convert.ToString(dt.Rows[0]["Mileage"]);
                _title = Convert.ToString(dt.Rows[0]["Title"]);
                _vin = Convert.ToString(dt.Rows[0]["Vin"]);
                _gvwr = Pelbeza.NullHandler.ToInt16(dt.Rows[0]["GVWR"]);
                _emptyWeight = Pelbeza.NullHandler.ToInt16(dt.Rows[0]["EmptyWeight"]);
                _askingPrice = Pelbeza.NullHandler.ToDecimal(dt.Rows[0]["AskingPrice"]);
                _feature1 = Convert.ToString(dt.Rows[0]["Feature1"]);
                _feature2 = Convert.ToString(dt.Rows[0]["Feature2"]);
                _feature3 = Convert.ToString(dt.Rows[0]["Feature3"]);
                _feature4 = Convert.ToString(dt.Rows[0]["Feature4"]);
                _feature5 = Convert.ToString(dt.Rows[0]["Feature5"]);
                _feature6 = Convert.ToString(dt.Rows[0]["Feature6"]);
                _feature7 = Convert.ToString(dt.Rows[0]["Feature7"]);
                _feature8 = Convert.ToString(dt.Rows[0]["Feature8"]);
                _pack = Pelbeza.NullHandler.ToDecimal(dt.Rows[0]["Pack"]);
                _consignment = Pelbeza.NullHandler.ToBool(dt.Rows[0]["Consignment"]);
            }
        }
        /// <summary>
        /// Same load as the ID overload, but matched on StockNumber. If several vehicles share a
        /// stock number, only the first row returned is used, and with no ORDER BY it is not fixed
        /// which one that is. A missing stock number leaves the fields unchanged.
        /// </summary>
        public void GetVehicleInfo(string stockNumber)
        { 
            String strSelectCmd = @"SELECT VehicleID, StockNumber, DeliveredStatus, InDate, Year, 
                            Make, Model, Series, Style, Color, AcquiredFrom, Cylinders, Mileage, 
                            Title, Vin, GVWR, EmptyWeight, AskingPrice,
                            Feature1, Feature2, Feature3, Feature4, Feature5, Feature6, Feature7, 
                            Feature8, Pack, Consignment
                            FROM Vehicles WHERE Vehicles.StockNumber = @StockNumber";
            
            SqlConnection myConnection = GetConnection();
            SqlCommand myCommand = new SqlCommand(strSelectCmd, myConnection);

            SqlParameter pStockNumber = new SqlParameter();
            pStockNumber.ParameterName = "@StockNumber";
            pStockNumber.Value = stockNumber;
            myCommand.Parameters.Add(pStockNumber);

            SqlDataReader myReader = myCommand.ExecuteReader();

            DataTable dt = new DataTable();
            dt.Load(myReader);

            myConnection.Close();

            if (dt.Rows.Count > 0)
            {
                // The ID is read from the row here because the caller supplied only the stock
                // number.
                _vehicleID = Pelbeza.NullHandler.ToInt32(dt.Rows[0]["VehicleID"]);
                _stockNumber = Pelbeza.NullHandler.MyToString(dt.Rows[0]["StockNumber"]);
                _deliveredStatus = Pelbeza.NullHandler.ToInt32(dt.Rows[0]["DeliveredStatus"]);
                _inDate = Pelbeza.NullHandler.ToDateMin(dt.Rows[0]["InDate"]);
                _year = Pelbeza.NullHandler.ToInt16(dt.Rows[0]["Year"]);
                _make = Convert.ToString(dt.Rows[0]["Make"]);
                _model = Convert.ToString(dt.Rows[0]["Model"]);
                _series = Convert.ToString(dt.Rows[0]["Series"]);
                _style = Convert.ToString(dt.Rows[0]["Style"]);
                _color = Convert.ToString(dt.Rows[0]["Color"]);
                _acquiredFrom = Convert.ToString(dt.Rows[0]["AcquiredFrom"]);
                _cylinders = Pelbeza.NullHandler.ToByte(dt.Rows[0]["Cylinders"]);
                _mileage = Convert.ToString(dt.Rows[0]["Mileage"]);
                _title = Convert.ToString(dt.Rows[0]["Title"]);
                _vin = Convert.ToString(dt.Rows[0]["Vin"]);
                _gvwr = Pelbeza.NullHandler.ToInt16(dt.Rows[0]["GVWR"]);
                _emptyWeight = Pelbeza.NullHandler.ToInt16(dt.Rows[0]["EmptyWeight"]);
                _askingPrice = Pelbeza.NullHandler.ToDecimal(dt.Rows[0]["AskingPrice"]);
                _feature1 = Convert.ToString(dt.Rows[0]["Feature1"]);
                _feature2 = Convert.ToString(dt.Rows[0]["Feature2"]);
                _feature3 = Convert.ToString(dt.Rows[0]["Feature3"]);
                _feature4 = Convert.ToString(dt.Rows[0]["Feature4"]);
                _feature5 = Convert.ToString(dt.Rows[0]["Feature5"]);
                _feature6 = Convert.ToString(dt.Rows[0]["Feature6"]);
                _feature7 = Convert.ToString(dt.Rows[0]["Feature7"]);
                _feature8 = Convert.ToString(dt.Rows[0]["Feature8"]);
                _pack = Pelbeza.NullHandler.ToDecimal(dt.Rows[0]["Pack"]);
                _consignment = Pelbeza.NullHandler.ToBool(dt.Rows[0]["Consignment"]);
            }
        }
    }
}

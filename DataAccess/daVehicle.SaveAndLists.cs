/*
 * Writes vehicle records to the Vehicles table and reads them back as lookups and display tables,
 * plus one routine that adjusts sale and bill ledger rows. Save asks FoundVehicleID whether the ID
 * already exists, then either updates that row or inserts a new one, binding every column from the
 * class's private fields and turning empty strings and non-positive numbers into NULL. The Found
 * methods count matching rows and report a match only when the count is exactly one.
 * GetNextStockNumer and GetStockNumberList both reduce stock numbers to their digits through
 * ConvertStockNumberToInt. Most methods open their own connection and show errors in a message
 * box, while Save lets exceptions reach its caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public partial class daVehicle : daBase
    {
        /// <summary>
        /// Stores the current field values as one vehicle row and returns its ID. If exactly one
        /// row has the given ID it is updated and that same ID is returned; any other ID, including
        /// 0, leads to an INSERT, and the value SCOPE_IDENTITY() yields is returned instead. So
        /// Save(42) for an existing vehicle returns 42, while Save(0) returns the newly assigned
        /// key. There is no try block here, so database errors propagate to the caller.
        /// </summary>
        public int Save(int thisVehicleID)
        {
            int thisID = 0;
            string sqlCommand;
            // The connection from GetConnection is used without calling Open, so it must already
            // be open when returned for ExecuteNonQuery to run; it is disposed after the command
            // completes.
            SqlConnection conn = GetConnection();

            // FoundVehicleID uses a separate connection. It returns false for no row, for more
            // than one row, and after an error it has already shown, and each of those cases takes
            // the INSERT branch below.
            if (FoundVehicleID(thisVehicleID))
            {
                // Every @name in this statement needs exactly one matching parameter added below;
                // a name with no parameter makes SQL Server reject the command when it runs.
                sqlCommand = @"UPDATE Vehicles 
                        SET StockNumber = @StockNumber,
                        DeliveredStatus = @DeliveredStatus,
                        InDate = @InDate,
                        Year = @Year, 
                        Make = @Make,
                        Model = @Model, 
                        Series = @Series,
                        Style = @Style, 
                        Color = @Color,
                        AcquiredFrom = @AcquiredFrom,
                        Cylinders = @Cylinders, 
                        Mileage = @Mileage, 
                        Title = @Title,
                        Vin = @Vin,
                        GVWR = @GVWR, 
                        EmptyWeight = @EmptyWeight, 
                        AskingPrice = @AskingPrice,
                        Feature1 = @Feature1,
                        Feature2 = @Feature2,
                        Feature3 = @Feature3,
                        Feature4 = @Feature4,
                        Feature5 = @Feature5,
                        Feature6 = @Feature6,
                        Feature7 = @Feature7,
                        Feature8 = @Feature8,
                        Pack = @Pack,
                        Consignment = @Consignment
                        WHERE VehicleID = @VehicleID";

                SqlCommand sqlComm = new SqlCommand(sqlCommand, conn);

                sqlComm.Parameters.AddWithValue("@VehicleID", thisVehicleID);
                // DeliveredStatus and StockNumber are bound as they are, with no empty-to-NULL or
                // zero-to-NULL rule, so they are stored as given.
                sqlComm.Parameters.AddWithValue("@DeliveredStatus", _deliveredStatus);
                sqlComm.Parameters.AddWithValue("@StockNumber", _stockNumber);

                // An in-date in 1981 or earlier, including DateTime.MinValue, is stored as NULL.
                // Any later date is sent as a date value, without its time of day.
                if (_inDate.Year > 1981)
                {
                    sqlComm.Parameters.AddWithValue("@InDate", _inDate.Date);
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@InDate", DBNull.Value);
                }
                
                // A year of 0 or less is stored as NULL; a positive year such as 2015 is narrowed
                // by NullHandler.ToInt16 before binding.
                if (_year > 0)
                {
                    sqlComm.Parameters.AddWithValue("@Year", NullHandler.ToInt16(_year));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Year", DBNull.Value);
                }

                // Make has no empty check: it always goes through NullHandler.MyToString, so this
                // method never turns an empty make into DBNull.
                sqlComm.Parameters.AddWithValue("@Make", NullHandler.MyToString(_make));

                // Each text field follows one rule: an empty string becomes NULL and anything else
                // passes through NullHandler.MyToString. A null field is not equal to "", so it
                // takes the first branch.
                if (_model != "")
                {
                    sqlComm.Parameters.AddWithValue("@Model", NullHandler.MyToString(_model));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Model", DBNull.Value);
                }

                if (_series != "")
                {
                    sqlComm.Parameters.AddWithValue("@Series", NullHandler.MyToString(_series));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Series", DBNull.Value);
                }

                if (_style != "")
                {
                    sqlComm.Parameters.AddWithValue("@Style", NullHandler.MyToString(_style));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Style", DBNull.Value);
                }

                if (_color != "")
                {
                    sqlComm.Parameters.AddWithValue("@Color", NullHandler.MyToString(_color));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Color", DBNull.Value);
                }

                if (_acquiredFrom != "")
                {
                    sqlComm.Parameters.AddWithValue("@AcquiredFrom", NullHandler.MyToString(_acquiredFrom));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@AcquiredFrom", DBNull.Value);
                }
                // Mileage is a text field, so it is tested against "" rather than against zero.
                if (_mileage != "")
                {
                    sqlComm.Parameters.AddWithValue("@Mileage", NullHandler.MyToString(_mileage));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Mileage", DBNull.Value);
                }
                // Cylinders, GVWR and EmptyWeight use the numeric rule: 0 or a negative value
                // becomes NULL and a positive value goes through NullHandler.ToInt16, so 8
                // cylinders is sent as 8 and 0 as NULL.
                if (_cylinders > 0)
                {
                    sqlComm.Parameters.AddWithValue("@Cylinders", NullHandler.ToInt16(_cylinders));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Cylinders", DBNull.Value);
                }
                if (_title != "")
                {
                    sqlComm.Parameters.AddWithValue("@Title", NullHandler.MyToString(_title));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Title", DBNull.Value);
                }
                if (_vin != "")
                {
                    sqlComm.Parameters.AddWithValue("@Vin", NullHandler.MyToString(_vin));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Vin", DBNull.Value);
                }
                if (_gvwr > 0)
                {
                    sqlComm.Parameters.AddWithValue("@GVWR", NullHandler.ToInt16(_gvwr));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@GVWR", DBNull.Value);
                }
                if (_emptyWeight > 0)
                {
                    sqlComm.Parameters.AddWithValue("@EmptyWeight", NullHandler.ToInt16(_emptyWeight));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@EmptyWeight", DBNull.Value);
                }
                // AskingPrice and Pack become NULL when 0 or less, so Save cannot store a price of
                // exactly 0; positive values pass through NullHandler.ToDecimal.
                if (_askingPrice > 0)
                {
                    sqlComm.Parameters.AddWithValue("@AskingPrice", NullHandler.ToDecimal(_askingPrice));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@AskingPrice", DBNull.Value);
                }
                if (_feature1 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature1", NullHandler.MyToString(_feature1));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature1", DBNull.Value);
                }
                if (_feature2 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature2", NullHandler.MyToString(_feature2));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature2", DBNull.Value);
                }
                if (_feature3 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature3", NullHandler.MyToString(_feature3));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature3", DBNull.Value);
                }
                if (_feature4 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature4", NullHandler.MyToString(_feature4));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature4", DBNull.Value);
                }
                if (_feature5 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature5", NullHandler.MyToString(_feature5));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature5", DBNull.Value);
                }
                if (_feature6 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature6", NullHandler.MyToString(_feature6));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature6", DBNull.Value);
                }
                if (_feature7 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature7", NullHandler.MyToString(_feature7));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature7", DBNull.Value);
                }
                if (_feature8 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature8", NullHandler.MyToString(_feature8));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature8", DBNull.Value);
                }
                if (_pack > 0)
                {
                    sqlComm.Parameters.AddWithValue("@Pack", NullHandler.ToDecimal(_pack));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Pack", DBNull.Value);
                }

                // Consignment is always bound through NullHandler.ToBool and is never sent as
                // NULL.
                sqlComm.Parameters.AddWithValue("@Consignment", NullHandler.ToBool(_consignment));

                sqlComm.ExecuteNonQuery();

                // An UPDATE does not change the key, so the caller's ID is the result.
                thisID = thisVehicleID;


            }
            else
            {
                // VehicleID is left out of the column list, and SCOPE_IDENTITY() returns the
                // identity value created in this batch's own scope, so an insert made by a trigger
                // or another session does not change the ID handed back.
                sqlCommand = @"INSERT INTO Vehicles
                    (StockNumber, DeliveredStatus, InDate, Year, Make, Model, Series,
                     Style, Color, AcquiredFrom, Mileage, Cylinders, Title, Vin, GVWR, 
                     EmptyWeight, AskingPrice, Feature1, Feature2, Feature3, Feature4,
                     Feature5, Feature6, Feature7, Feature8, Pack, Consignment)
                    VALUES
                    (@StockNumber, @DeliveredStatus, @InDate, @Year, @Make, @Model, @Series,
                     @Style, @Color, @AcquiredFrom, @Mileage, @Cylinders, @Title, @Vin, @GVWR, 
                     @EmptyWeight, @AskingPrice, @Feature1, @Feature2, @Feature3, @Feature4,
                     @Feature5, @Feature6, @Feature7, @Feature8, @Pack, @Consignment)
                     SET @VehicleID = SCOPE_IDENTITY()";

                SqlCommand sqlComm = new SqlCommand(sqlCommand, conn);

                // @VehicleID is an output parameter filled by the SET at the end of the batch; its
                // Value can be read only after ExecuteNonQuery has run.
                SqlParameter newID = new SqlParameter("@VehicleID", SqlDbType.Int);
                newID.Direction = ParameterDirection.Output;
                sqlComm.Parameters.Add(newID);

                // These parameter rules repeat the UPDATE branch field for field; a change to one
                // field's NULL rule must be made in both branches for inserts and updates to store
                // the same values.
                sqlComm.Parameters.AddWithValue("@DeliveredStatus", _deliveredStatus);
                sqlComm.Parameters.AddWithValue("@StockNumber", _stockNumber);

                if (_inDate.Year > 1981)
                {
                    sqlComm.Parameters.AddWithValue("@InDate", _inDate.Date);
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@InDate", DBNull.Value);
                }

                if (_year > 0)
                {
                    sqlComm.Parameters.AddWithValue("@Year", NullHandler.ToInt16(_year));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Year", DBNull.Value);
                }

                sqlComm.Parameters.AddWithValue("@Make", NullHandler.MyToString(_make));

                if (_model != "")
                {
                    sqlComm.Parameters.AddWithValue("@Model", NullHandler.MyToString(_model));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Model", DBNull.Value);
                }

                if (_series != "")
                {
                    sqlComm.Parameters.AddWithValue("@Series", NullHandler.MyToString(_series));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Series", DBNull.Value);
                }

                if (_style != "")
                {
                    sqlComm.Parameters.AddWithValue("@Style", NullHandler.MyToString(_style));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Style", DBNull.Value);
                }

                if (_color != "")
                {
                    sqlComm.Parameters.AddWithValue("@Color", NullHandler.MyToString(_color));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Color", DBNull.Value);
                }

                if (_acquiredFrom != "")
                {
                    sqlComm.Parameters.AddWithValue("@AcquiredFrom", NullHandler.MyToString(_acquiredFrom));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@AcquiredFrom", DBNull.Value);
                }
                if (_mileage != "")
                {
                    sqlComm.Parameters.AddWithValue("@Mileage", NullHandler.MyToString(_mileage));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Mileage", DBNull.Value);
                }
                if (_cylinders > 0)
                {
                    sqlComm.Parameters.AddWithValue("@Cylinders", NullHandler.ToInt16(_cylinders));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Cylinders", DBNull.Value);
                }
                if (_title != "")
                {
                    sqlComm.Parameters.AddWithValue("@Title", NullHandler.MyToString(_title));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Title", DBNull.Value);
                }
                if (_vin != "")
                {
                    sqlComm.Parameters.AddWithValue("@Vin", NullHandler.MyToString(_vin));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Vin", DBNull.Value);
                }
                if (_gvwr > 0)
                {
                    sqlComm.Parameters.AddWithValue("@GVWR", NullHandler.ToInt16(_gvwr));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@GVWR", DBNull.Value);
                }
                if (_emptyWeight > 0)
                {
                    sqlComm.Parameters.AddWithValue("@EmptyWeight", NullHandler.ToInt16(_emptyWeight));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@EmptyWeight", DBNull.Value);
                }
                if (_askingPrice > 0)
                {
                    sqlComm.Parameters.AddWithValue("@AskingPrice", NullHandler.ToDecimal(_askingPrice));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@AskingPrice", DBNull.Value);
                }
                
                if (_feature1 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature1", NullHandler.MyToString(_feature1));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature1", DBNull.Value);
                }
                if (_feature2 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature2", NullHandler.MyToString(_feature2));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature2", DBNull.Value);
                }
                if (_feature3 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature3", NullHandler.MyToString(_feature3));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature3", DBNull.Value);
                }
                if (_feature4 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature4", NullHandler.MyToString(_feature4));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature4", DBNull.Value);
                }
                if (_feature5 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature5", NullHandler.MyToString(_feature5));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature5", DBNull.Value);
                }
                if (_feature6 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature6", NullHandler.MyToString(_feature6));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature6", DBNull.Value);
                }
                if (_feature7 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature7", NullHandler.MyToString(_feature7));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature7", DBNull.Value);
                }
                if (_feature8 != "")
                {
                    sqlComm.Parameters.AddWithValue("@Feature8", NullHandler.MyToString(_feature8));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Feature8", DBNull.Value);
                }
                if (_pack > 0)
                {
                    sqlComm.Parameters.AddWithValue("@Pack", NullHandler.ToDecimal(_pack));
                }
                else
                {
                    sqlComm.Parameters.AddWithValue("@Pack", DBNull.Value);
                }
                sqlComm.Parameters.AddWithValue("@Consignment", NullHandler.ToBool(_consignment));

                sqlComm.ExecuteNonQuery();

                // Convert.ToInt32 turns the output parameter's value into the new ID that Save
                // returns.
                thisID = Convert.ToInt32(newID.Value);
            }

            conn.Dispose();

            return thisID;
        }
        /// <summary>
        /// Updates one column of an existing vehicle to a string value. QuoteIdentifier wraps the
        /// name in brackets and doubles any closing bracket, so "Color" becomes [Color] and a
        /// bracket inside the name cannot end the identifier early. If the ID is not found, nothing
        /// is written and no message is shown. Errors, including a value SQL Server cannot convert
        /// to the column's type, appear in a message box and are not thrown.
        /// </summary>
        public void SaveAField(int thisVehicleID, string fieldName, string fieldValue)
        {
            // Unlike Save, this method builds and opens its own connection and closes it in the
            // finally block.
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            string sqlCommand;
            try
            {
                conn.Open();
                // FoundVehicleID runs on another connection while this one stays open.
                if (FoundVehicleID(thisVehicleID))
                {
                    sqlCommand = "UPDATE Vehicles SET " + new SqlCommandBuilder().QuoteIdentifier(fieldName) + " = @FieldValue WHERE VehicleID = @VehicleID";
                    SqlCommand sqlComm = new SqlCommand(sqlCommand, conn);


                    sqlComm.Parameters.AddWithValue("@VehicleID", thisVehicleID);
                   
                    // An empty value clears the column to NULL; any other value is sent as a
                    // string parameter and SQL Server converts it to the column's type.
                    if (fieldValue != "")
                    {
                        sqlComm.Parameters.AddWithValue("@FieldValue", fieldValue);
                    }
                    else
                    {
                        sqlComm.Parameters.AddWithValue("@FieldValue", DBNull.Value);
                    }

                    sqlComm.ExecuteNonQuery();
                   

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
        }
        /// <summary>
        /// Returns true only when exactly one Vehicles row has this ID. On an error the message is
        /// shown and false is returned, so callers see an error the same way as a missing row.
        /// </summary>
        public bool FoundVehicleID(int thisID)
        {
            bool foundIt = false;

            string sqlcommand = "SELECT COUNT(*) FROM Vehicles WHERE VehicleID = @VehicleID";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand sqlComm = new SqlCommand(sqlcommand, conn);

                sqlComm.Parameters.AddWithValue("@VehicleID", thisID);

                // COUNT(*) comes back as an int, so the cast holds; a count of 0 and a count of 2
                // or more both leave foundIt false.
                if ((int)sqlComm.ExecuteScalar() == 1)
                {
                    foundIt = true;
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
            return foundIt;
        }
        /// <summary>
        /// Returns true only when exactly one row has this stock number; a stock number shared by
        /// two rows gives a count of 2 and returns false, the same as one that is absent.
        /// </summary>
        public bool FoundStockNumber(string thisStockNumber)
        {
            bool foundIt = false;

            // A NULL stock number is compared as the literal 'ValbeNor'. So a NULL only counts as a
            // match when that exact text is passed in.
            string sqlcommand = "SELECT COUNT(*) FROM Vehicles WHERE ISNULL(StockNumber, 'ValbeNor') = @StockNumber";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand sqlComm = new SqlCommand(sqlcommand, conn);

                sqlComm.Parameters.AddWithValue("@StockNumber", thisStockNumber);

                if ((int)sqlComm.ExecuteScalar() == 1)
                {
                    foundIt = true;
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
            return foundIt;
        }
        public bool FoundVehicleVin(string thisVin)
        {
            bool foundIt = false;

            string sqlcommand = "SELECT COUNT(*) FROM Vehicles WHERE Vin = @Vin";

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                SqlCommand sqlComm = new SqlCommand(sqlcommand, conn);

                sqlComm.Parameters.AddWithValue("@Vin", thisVin);

                if ((int)sqlComm.ExecuteScalar() == 1)
                {
                    foundIt = true;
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
            return foundIt;
        }
        /// <summary>
        /// Returns one more than the largest number found among all stock numbers, where each stock
        /// number is reduced to its digits. For example "A-104", "98" and "B7" give 104, 98 and 7,
        /// so the result is 105; an empty table gives 1. On an error the message is shown and the
        /// largest value read so far plus one is still returned.
        /// </summary>
        public int GetNextStockNumer()
        {
            int num = 0;
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();
                string sqlCommand = "SELECT StockNumber FROM Vehicles";
                int x;
                SqlCommand sqlComm = new SqlCommand(sqlCommand, conn);
                // CommandBehavior.CloseConnection ties the connection to the reader, so rd.Close()
                // below is what closes the connection; this method has no finally block.
                SqlDataReader rd = sqlComm.ExecuteReader(CommandBehavior.CloseConnection);
                while (rd.Read())
                {
                    // A NULL stock number reads as DBNull, whose ToString() is "", so it is passed
                    // in as an empty string.
                    x = ConvertStockNumberToInt(rd["StockNumber"].ToString());
                    if (x > num)
                    {
                        num = x;
                    }
                }
                rd.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return num+1;
        }
        /// <summary>
        /// Keeps the characters 0 to 9 in their original order and converts the result with
        /// NullHandler.ToInt32. Digits on both sides of a letter are joined, so "12B34" becomes
        /// "1234" and then 1234. A null argument throws NullReferenceException at
        /// stockNumber.Length.
        /// </summary>
        public int ConvertStockNumberToInt(string stockNumber)
        {
            string num = string.Empty;
            String digits = @"0123456789";

            for (int i = 0; i < stockNumber.Length; i++)
            {
                // Only the ten characters in digits pass this lookup, so any other character,
                // including a minus sign or a decimal point, is dropped.
                if (digits.IndexOf(stockNumber[i]) != -1)
                    num += stockNumber[i];
            }
            // A string with no digits leaves num empty, and the result is whatever
            // NullHandler.ToInt32 returns for "".
            return NullHandler.ToInt32(num);
        }
        /// <summary>
        /// Builds a table of ID, year, make and model for every vehicle, with every value held as
        /// text. NULL columns become empty strings because DBNull.ToString() returns "". The query
        /// has no ORDER BY, so rows come in whatever order SQL Server returns. After an error, the
        /// rows read so far are still returned once the message is shown.
        /// </summary>
        public DataTable GetVehiclesTable1()
        {
            DataTable dT = new DataTable();
            //first we need to create our custom datatable
            dT.Columns.Add("VehicleID", typeof(string));
            dT.Columns.Add("Year", typeof(string));
            dT.Columns.Add("Make", typeof(string));
            dT.Columns.Add("Model", typeof(string));
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                string sqlCommand = "SELECT VehicleID, Year, Make, Model FROM Vehicles";
                SqlCommand sqlComm = new SqlCommand(sqlCommand, conn);
                // The reader is not closed directly; conn.Close() in the finally block closes it
                // along with the connection.
                SqlDataReader rd = sqlComm.ExecuteReader();
                while (rd.Read())
                {
                    DataRow dR = dT.NewRow();
                    dR["VehicleID"] = rd["VehicleID"].ToString();
                    dR["Year"] = rd["Year"].ToString();
                    dR["Make"] = rd["Make"].ToString();
                    dR["Model"] = rd["Model"].ToString();
                    dT.Rows.Add(dR);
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
            return dT;
        }
        /// <summary>
        /// Lists every vehicle with a readable status and a numeric copy of its stock number.
        /// Status is derived from DeliveredStatus: 1 gives Delivered, 2 Pending Delivery, 3 Pending
        /// Trade-in, and any other value, including 0 and NULL, gives In Stock, since a NULL
        /// matches no WHEN and falls to ELSE.
        /// </summary>
        public DataTable GetStockNumberList()
        {
            DataTable dT = new DataTable();
            //first we need to create our custom datatable
            dT.Columns.Add("Stock #", typeof(string));
            dT.Columns.Add("Year", typeof(string));
            dT.Columns.Add("Make", typeof(string));
            dT.Columns.Add("Model", typeof(string));
            dT.Columns.Add("Series", typeof(string));
            dT.Columns.Add("Style", typeof(string));
            dT.Columns.Add("Color", typeof(string));
            dT.Columns.Add("Status", typeof(string));
            // Num is the only int column; it holds ConvertStockNumberToInt of the stock number, so
            // "A-100" gives 100 and "A-99" gives 99.
            dT.Columns.Add("Num", typeof(int));

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                // ORDER BY StockNumber DESC sorts by the stored value; if the column holds text
                // that is character order, which lists "A-99" before "A-100", and Num is the
                // column that orders them by number.
                string sqlCommand = @"SELECT StockNumber, Year, Make, Model, Series, Style, Color, 
                                CASE 
                                    WHEN DeliveredStatus =1 THEN 'Delivered'
                                    WHEN DeliveredStatus =2 THEN 'Pending Delivery'
                                    WHEN DeliveredStatus =3 THEN 'Pending Trade-in'
                                    ELSE 'In Stock' 
                                END AS Status                                
                                FROM Vehicles ORDER BY StockNumber DESC";
                SqlCommand sqlComm = new SqlCommand(sqlCommand, conn);
                SqlDataReader rd = sqlComm.ExecuteReader();
                while (rd.Read())
                {
                    DataRow dR = dT.NewRow();
                    dR["Stock #"] = rd["StockNumber"].ToString();
                    dR["Year"] = rd["Year"].ToString();
                    dR["Make"] = rd["Make"].ToString();
                    dR["Model"] = rd["Model"].ToString();
                    dR["Series"] = rd["Series"].ToString();
                    dR["Style"] = rd["Style"].ToString();
                    dR["Color"] = rd["Color"].ToString();
                    dR["Status"] = rd["Status"].ToString();
                    // Num is computed from the text already placed in the row, so a NULL stock
                    // number is converted from "".
                    dR["Num"] = ConvertStockNumberToInt(dR["Stock #"].ToString());
                    dT.Rows.Add(dR);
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
            return dT;
        }
        /// <summary>
        /// Returns every vehicle with typed year, mileage, days in stock and asking price. The
        /// query has no WHERE clause, so vehicles whose AskingPrice is NULL are included too, with
        /// that cell left as DBNull. Row order is not set by the query.
        /// </summary>
        public DataTable GetVehiclesWithAskingPrice()
        {
            DataTable dT = new DataTable();
            //first we need to create our custom datatable
            dT.Columns.Add("VehicleID", typeof(string));
            // Year and DaysInInventory are typed as short, and Mileage as int. A value above 32767 in a short column does not
            // fit, and the catch reports it as a message while the rows loaded so far are kept.
            dT.Columns.Add("Year", typeof(short));
            dT.Columns.Add("Make", typeof(string));
            dT.Columns.Add("Model", typeof(string));
            dT.Columns.Add("Style", typeof(string));
            dT.Columns.Add("Color", typeof(string));
            dT.Columns.Add("Mileage", typeof(int));
            dT.Columns.Add("DaysInInventory", typeof(short));
            dT.Columns.Add("AskingPrice", typeof(decimal));
            dT.Columns.Add("Vin", typeof(string));
            
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                // DaysInInventory counts day boundaries from InDate to the server's current date,
                // so an InDate ten days ago gives 10, and a NULL InDate gives NULL, which leaves
                // the cell empty.
                string sqlCommand = @"SELECT VehicleID, Year, Make, Model, Style, Color, Mileage, AskingPrice, Vin, 
                                    DateDiff(Day,InDate,GetDate()) As DaysInInventory FROM Vehicles";

                SqlCommand sqlComm = new SqlCommand(sqlCommand, conn);

                SqlDataReader rd = sqlComm.ExecuteReader();
                while (rd.Read())
                {
                    DataRow dR = dT.NewRow();
                    dR["VehicleID"] = rd["VehicleID"].ToString();
                    // Typed columns are set only when the reader value is non-empty; a NULL reads
                    // as "", and the cell keeps DBNull because a short, int or decimal column
                    // cannot take an empty string.
                    if (rd["Year"].ToString() != "")
                    {
                        dR["Year"] = NullHandler.ToInt16(rd["Year"]);
                    }
                    dR["Make"] = rd["Make"].ToString();
                    dR["Model"] = rd["Model"].ToString();
                    dR["Style"] = rd["Style"].ToString();
                    dR["Color"] = rd["Color"].ToString();
                    // Save binds mileage as a string; here it is converted with
                    // NullHandler.ToInt32 for the int column.
                    if (rd["Mileage"].ToString() != "")
                    {
                        dR["Mileage"] = NullHandler.ToInt32(rd["Mileage"]);
                    }
                    if (rd["DaysInInventory"].ToString() != "")
                    {
                        dR["DaysInInventory"] = NullHandler.ToInt16(rd["DaysInInventory"]);
                    }
                    if (rd["AskingPrice"].ToString() != "")
                    {
                        // Math.Round on a decimal uses banker's rounding by default, so 10.125
                        // becomes 10.12 and 10.135 becomes 10.14.
                        dR["AskingPrice"] = Math.Round(NullHandler.ToDecimal(rd["AskingPrice"]),2);
                    }
                    dR["Vin"] = rd["Vin"].ToString();
                    dT.Rows.Add(dR);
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
            return dT;
        }
        /// <summary>
        /// Reverses the sign of ledger amounts for delivered vehicles that have a sale header, then
        /// moves inventory bill lines that point at no vehicle onto ControlID 1. All three stages
        /// share one connection: load the vehicle IDs, update VehicleSaleDetails per vehicle, then
        /// tag and rewrite BillDetails. No transaction wraps the stages, so an error part way
        /// through leaves earlier updates in place and only shows the message.
        /// </summary>
        public void ZeroOutOrphanedTrades()
        {
            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                conn.Open();

                // Only vehicles with DeliveredStatus 1 and at least one VehicleSaleHeader row are
                // picked; a vehicle with several headers appears once per header and goes through
                // the update loop that many times.
                string sqlCommand = @"SELECT vsh.VehicleID FROM VehicleSaleHeader vsh
                                INNER JOIN Vehicles veh ON vsh.VehicleID = veh.VehicleID
                                WHERE veh.DeliveredStatus = 1";

                SqlCommand sqlComm = new SqlCommand(sqlCommand, conn);

                SqlDataReader rd = sqlComm.ExecuteReader();

                //purpose of the following lines of code is to copy the contents of rd into datatable dT
                //after that has been accomplished we then can close the reader.  I do not like leaving the reader reader open
                DataTable dT = new DataTable();
                // All rows are read into dT and the reader closed before the updates, because a
                // SqlConnection without MARS allows no other command while a reader on it is open.
                dT.Load(rd);
                rd.Close();

               // Each vehicle runs two updates that flip the sign of its ledger amounts, and both
               // apply only when the matching Deals row has a TradeAllowance of exactly 0. The
               // inventory update also requires Amount > 0, so running it again does not flip
               // those rows back. The cost-of-sales update runs only when the inventory update
               // flipped a row, so a second run leaves its sign alone too.
               sqlCommand = @"UPDATE VehicleSaleDetails SET Amount = Amount * -1 
                                WHERE LedgerAccountID = @Inventory
                                AND VehicleID = @VehicleID 
                                AND Amount >0
                                AND (SELECT TradeAllowance FROM Deals WHERE DealID = @VehicleID) = 0
                        IF @@ROWCOUNT > 0
                        UPDATE VehicleSaleDetails SET Amount = Amount * -1 
                                WHERE LedgerAccountID = @CostOfSales
                                AND VehicleID = @VehicleID 
                                AND (SELECT TradeAllowance FROM Deals WHERE DealID = @VehicleID) = 0";

               sqlComm.CommandText = sqlCommand;
               // @VehicleID gets a type but no value here; the loop sets its value before each
               // ExecuteNonQuery. The same value is also matched against Deals.DealID, so a
               // vehicle with no Deals row of that ID gives a NULL subquery result and no row is
               // updated.
               sqlComm.Parameters.Add("@VehicleID", SqlDbType.Int);
               // The two ledger account IDs from LedgerAccountMapping are the same for every
               // vehicle, so they are bound once outside the loop.
               sqlComm.Parameters.AddWithValue("@Inventory", LedgerAccountMapping.VehicleInventory);
               sqlComm.Parameters.AddWithValue("@CostOfSales", LedgerAccountMapping.VehicleCost);

               int n = 0; 
               while(n<dT.Rows.Count)
               {
                   sqlComm.Parameters["@VehicleID"].Value = NullHandler.ToInt32(dT.Rows[n]["VehicleID"]);
                   sqlComm.ExecuteNonQuery();
                   n++;
               }


                int controlID = 0;
                //Bill details on the inventory account whose ControlID no longer matches a vehicle
                //are tagged, and then their ControlID is set to 1.

                sqlCommand = "UPDATE BillDetails SET Tag = 9 WHERE BillID = @BillID";

                // sqlComNew is a second command on the same connection, built once with an int
                // @BillID and run per orphaned line. It matches on BillID alone, so every
                // BillDetails row of that bill gets Tag 9, not only the inventory line whose
                // ControlID was checked, and all of them receive ControlID 1 at the end.
                SqlCommand sqlComNew = new SqlCommand(sqlCommand, conn);

                sqlComNew.Parameters.Add("@BillID", SqlDbType.Int);

                sqlCommand = "SELECT * FROM BillDetails WHERE LedgerAccountID = @LedgerAccountID";

                // sqlComm is reused: the three parameters added for the ledger update stay
                // attached, and the new query reads only @LedgerAccountID.
                sqlComm.CommandText = sqlCommand;
                sqlComm.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                rd = sqlComm.ExecuteReader();

                // A new table, so the bill lines are not merged into the vehicle rows loaded above.
                dT = new DataTable();
                dT.Load(rd);

                // Each line's ControlID is checked with FoundVehicleID, which opens a further
                // connection per row; a ControlID that matches no vehicle, or more than one row,
                // counts as not found and its bill is tagged.
                for (int i = 0; i < dT.Rows.Count; i++)
                {
                    controlID = NullHandler.ToInt32(dT.Rows[i]["ControlID"]);

                    if (!FoundVehicleID(controlID))
                    {
                        sqlComNew.Parameters["@BillID"].Value = NullHandler.ToInt32(dT.Rows[i]["BillID"]);
                        sqlComNew.ExecuteNonQuery();
                    }
                }
                rd.Close();
                sqlComNew.Dispose();

                // This UPDATE affects every row whose Tag is 9, including any that carried that
                // tag before this run, and resets Tag to NULL.
                sqlCommand = "UPDATE BillDetails SET ControlID = 1, Tag = NULL WHERE Tag = 9";
                sqlComm.CommandText = sqlCommand;
                sqlComm.ExecuteNonQuery();
                sqlComm.Dispose();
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
    }
}

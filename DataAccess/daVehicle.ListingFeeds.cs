/*
 * Builds on-lot inventory tables for several outside listing feeds, one method per feed. Each
 * method returns a DataView over its own table layout. Every method runs the same query, Vehicles
 * left-joined to VehicleSaleHeader and filtered by an as-of date. It then reads the rows one at a
 * time, asks daLedger for each vehicle's cost, and copies the fields into the feed's columns,
 * filling fixed blanks, zeros or nulls where a feed has no source. The first four methods take a
 * dollar amount added to the ledger cost and use today's date; the last three take the as-of date
 * from the caller. Errors are shown in a message box instead of being thrown, and each method
 * closes its connection in a finally block.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
namespace DataAccess
{
    public partial class daVehicle : daBase
    {
        #region User Defined Functions

      
        /// <summary>
        /// Returns stock number, VIN, asking price, cost, in-date, mileage and color for each
        /// vehicle that passes the on-lot filter, sorted by stock number. Cost is the ledger cost
        /// as of today plus plusDollars. If the stored asking price converts to 0, the price
        /// becomes that marked-up cost plus 1000. Example: ledger cost 8,500 and plusDollars 200
        /// give Cost 8,700, and a zero asking price becomes 9,700.
        /// </summary>
        public DataView GetDealerInsiteList(decimal plusDollars)
        {
            // Stays a DataView with no table unless the whole read succeeds, because it is
            // replaced by dt.DefaultView only after the loop. After an exception the caller gets
            // this empty view and none of the rows read so far.
            DataView dv = new DataView();
            DataTable dt = new DataTable();
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("AskingPrice", typeof(decimal));
            dt.Columns.Add("Cost", typeof(decimal));
            dt.Columns.Add("InDate", typeof(DateTime));
            dt.Columns.Add("Mileage", typeof(string));
            dt.Columns.Add("Color", typeof(string));

            // Created outside the try so that the finally block can close it whether Open, the
            // query or a row conversion fails.
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                //get vehicles on lot filter both new and used
                string sql = "SELECT VEH.VehicleID, VEH.StockNumber, VEH.Vin, VEH.AskingPrice, 0 AS Cost, " +
                                "VEH.InDate, VEH.Mileage, VEH.Color " +
                            "FROM Vehicles VEH\r\n" +
                            "LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID\r\n" +
                            "WHERE \r\n" +
                                "    (VEH.InDate <=@AsOfDate)\r\n" +
		                        "    AND\r\n" +
		                        "    (VEH.DeliveredStatus =0\r\n" +
                                "    OR\r\n" +
                                "    (VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)\r\n" +
			                    "    OR\r\n" +
		                        "    VEH.DeliveredStatus =2)\r\n" +
                            "ORDER BY VEH.StockNumber";
                // The query keeps vehicles whose InDate is on or before @AsOfDate and whose
                // DeliveredStatus is 0 or 2. It also keeps status 1 vehicles whose delivery date
                // is still after @AsOfDate. ISNULL swaps a missing delivery date, including the
                // case where the LEFT JOIN found no sale header, for a far-future date, so such a
                // vehicle stays listed. A status 1 vehicle delivered on the as-of date itself
                // fails the strict > test and is left out. Each matching sale header row yields
                // its own result row.
                SqlCommand myCommand = new SqlCommand(sql, myConn);
                // DateTime.Today is the current date at midnight, and the same value is passed to
                // the ledger lookup below, so the filter and the cost refer to one day.
                myCommand.Parameters.AddWithValue("@AsOfDate", DateTime.Today);
                
                // The reader stays open for the whole loop, and one ledger lookup is made for
                // every row it returns.
                SqlDataReader inReader = myCommand.ExecuteReader();
                decimal inCost = 0;
                DataRow dtRow;
                daLedger dl = new daLedger();
                while (inReader.Read())
                {
                    // The cost is fetched by VehicleID for today and the markup is added. inCost
                    // is overwritten on every row, so nothing carries over from the previous
                    // vehicle.
                    inCost = dl.GetVehicleCost(Pelbeza.NullHandler.ToInt32(inReader["VehicleID"]), DateTime.Today);
                    inCost += plusDollars;
                    dtRow = dt.NewRow();
                    dtRow["StockNumber"] = inReader["StockNumber"].ToString();
                    dtRow["Vin"] = inReader["Vin"].ToString();
                    dtRow["AskingPrice"] = Pelbeza.NullHandler.ToDecimal(inReader["AskingPrice"]);
                    // A stored asking price that converts to 0 is replaced by the marked-up cost
                    // plus 1000, so the row does not go out at a price of 0.
                    if (Pelbeza.NullHandler.ToDecimal(inReader["AskingPrice"]) == 0)
                    {
                        dtRow["AskingPrice"] = inCost + 1000;
                    }
                    // The Cost column holds the marked-up figure, not the raw ledger cost.
                    dtRow["Cost"] = inCost;
                    dtRow["InDate"] = Pelbeza.NullHandler.ToDateMin(inReader["InDate"]);
                    // Mileage is kept as a string column and passed through RemoveCommasFromString
                    // before it is stored.
                    dtRow["Mileage"] = Pelbeza.UtilityCode.RemoveCommasFromString(inReader["Mileage"].ToString());
                    dtRow["Color"] = inReader["Color"].ToString();
                    dt.Rows.Add(dtRow);
                }
                // Reaching here means every row was added. Only then is the view bound to the
                // filled table.
                inReader.Close();
                myCommand.Dispose();
                dv = dt.DefaultView;
            }
            catch(Exception caught)
            {
                // The exception is not rethrown, so the method still returns normally, with the
                // empty view from the top.
                MessageBox.Show(caught.Message);
            }
            finally
            {
                   // Runs on success and on failure, so the connection opened in the try is
                   // released in both cases.
                   myConn.Close();    
            }

            return dv;
        }

        /// <summary>
        /// Uses the same on-lot query, today-dated ledger cost, markup and zero-price fallback as
        /// GetDealerInsiteList. The table adds year, make and model and has no cost column, so the
        /// marked-up cost only matters when it fills a missing asking price. Columns are added in
        /// the order VIN, stock number, mileage, color, price, in-date, year, make, model, and that
        /// is the column order of the returned view.
        /// </summary>
        public DataView GetDealerSpecialtiesList(decimal plusDollars)
        {
            DataView dv = new DataView();
            DataTable dt = new DataTable();
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Mileage", typeof(string));
            dt.Columns.Add("Color", typeof(string));
            dt.Columns.Add("AskingPrice", typeof(decimal));
            dt.Columns.Add("InDate", typeof(DateTime));
            dt.Columns.Add("Year", typeof(string));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
           
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                //get vehicles on lot filter both new and used
                string sql = "SELECT VEH.VehicleID, VEH.StockNumber, VEH.Vin, VEH.AskingPrice, 0 AS Cost, " +
                                "VEH.InDate, VEH.Mileage, VEH.Color, VEH.Year, VEH.Make, VEH.Model " +
                            "FROM Vehicles VEH\r\n" +
                            "LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID\r\n" +
                            "WHERE \r\n" +
                                "    (VEH.InDate <=@AsOfDate)\r\n" +
		                        "    AND\r\n" +
		                        "    (VEH.DeliveredStatus =0\r\n" +
                                "    OR\r\n" +
                                "    (VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)\r\n" +
			                    "    OR\r\n" +
		                        "    VEH.DeliveredStatus =2)\r\n" +
                            "ORDER BY VEH.StockNumber";
                // Same filter as the other feeds. This SELECT also reads Year, Make and Model, and
                // cost comes from daLedger below, not from the query.
                SqlCommand myCommand = new SqlCommand(sql, myConn);
                myCommand.Parameters.AddWithValue("@AsOfDate", DateTime.Today);
                
                SqlDataReader inReader = myCommand.ExecuteReader();
                decimal inCost = 0;
                DataRow dtRow;
                daLedger dl = new daLedger();
                while (inReader.Read())
                {
                    // Per-vehicle ledger cost for today, plus the markup passed in.
                    inCost = dl.GetVehicleCost(Pelbeza.NullHandler.ToInt32(inReader["VehicleID"]), DateTime.Today);
                    inCost += plusDollars;
                    dtRow = dt.NewRow();
                    dtRow["Vin"] = inReader["Vin"].ToString();
                    dtRow["StockNumber"] = inReader["StockNumber"].ToString();
                    dtRow["Mileage"] = Pelbeza.UtilityCode.RemoveCommasFromString(inReader["Mileage"].ToString());
                    dtRow["Color"] = inReader["Color"].ToString();
                    dtRow["AskingPrice"] = Pelbeza.NullHandler.ToDecimal(inReader["AskingPrice"]);
                    // Same fallback as the other feeds: a zero asking price becomes the marked-up
                    // cost plus 1000. Example: cost 6,000 with plusDollars 0 gives a price of
                    // 7,000.
                    if (Pelbeza.NullHandler.ToDecimal(inReader["AskingPrice"]) == 0)
                    {
                        dtRow["AskingPrice"] = inCost + 1000;
                    }
                    dtRow["InDate"] = Pelbeza.NullHandler.ToDateMin(inReader["InDate"]);
                    // Year, Make and Model are copied as text. Year is a string column here,
                    // unlike the Int32 Year in the later feeds.
                    dtRow["Year"] = inReader["Year"].ToString();
                    dtRow["Make"] = inReader["Make"].ToString();
                    dtRow["Model"] = inReader["Model"].ToString();
                    dt.Rows.Add(dtRow);
                }
                inReader.Close();
                myCommand.Dispose();
                // The view is taken only after the loop, so a failure partway leaves the caller
                // with the empty view.
                dv = dt.DefaultView;
            }
            catch(Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            finally
            {
                   myConn.Close();    
            }

            return dv;
        }

        /// <summary>
        /// Returns stock number, VIN, year, make, model, style, color, mileage and asking price for
        /// each on-lot vehicle. Every column is text except the decimal price. This feed has no
        /// cost column and no fallback for a zero price, and it copies mileage as stored, without
        /// RemoveCommasFromString. Rows come back in stock-number order from the query.
        /// </summary>
        public DataView GetDealerCenterList(decimal plusDollars)
        {
            DataView dv = new DataView();
            DataTable dt = new DataTable();
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("Year", typeof(string));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("Style", typeof(string));
            dt.Columns.Add("Color", typeof(string));
            dt.Columns.Add("Mileage", typeof(string));
            dt.Columns.Add("AskingPrice", typeof(decimal));
           
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                //get vehicles on lot filter both new and used
                string sql = "SELECT VEH.VehicleID, VEH.StockNumber, VEH.Vin, VEH.Year, VEH.Make, " +
                                "VEH.Model, VEH.Style, VEH.Color, VEH.Mileage, VEH.AskingPrice\r\n" +
                            "FROM Vehicles VEH\r\n" +
                            "LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID\r\n"+
                            "WHERE \r\n" +
                                "    (VEH.InDate <=@AsOfDate)\r\n" +
		                        "    AND\r\n" +
		                        "    (VEH.DeliveredStatus =0\r\n" +
                                "    OR\r\n" +
                                "    (VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)\r\n" +
			                    "    OR\r\n" +
		                        "    VEH.DeliveredStatus =2)\r\n" +
                            "ORDER BY VEH.StockNumber";
                // The query here selects no constant Cost column. Style is the one field that no
                // other feed in this class reads directly under its own name.
                SqlCommand myCommand = new SqlCommand(sql, myConn);
                myCommand.Parameters.AddWithValue("@AsOfDate", DateTime.Today);
                
                SqlDataReader inReader = myCommand.ExecuteReader();
                decimal inCost = 0;
                DataRow dtRow;
                daLedger dl = new daLedger();
                while (inReader.Read())
                {
                    inCost = dl.GetVehicleCost(Pelbeza.NullHandler.ToInt32(inReader["VehicleID"]),  DateTime.Today);
                    inCost += plusDollars;
                    dtRow = dt.NewRow();
                    dtRow["StockNumber"] = inReader["StockNumber"].ToString();
                    dtRow["Vin"] = inReader["Vin"].ToString();
                    dtRow["Year"] = inReader["Year"].ToString();
                    dtRow["Make"] = inReader["Make"].ToString();
                    dtRow["Model"] = inReader["Model"].ToString();
                    dtRow["Style"] = inReader["Style"].ToString();
                    dtRow["Color"] = inReader["Color"].ToString();
                    // Mileage goes in as the raw stored text.
                    dtRow["Mileage"] = inReader["Mileage"].ToString();
                    // The asking price is copied through NullHandler.ToDecimal only, so a zero
                    // price stays zero in this feed.
                    dtRow["AskingPrice"] = Pelbeza.NullHandler.ToDecimal(inReader["AskingPrice"]);
                    dt.Rows.Add(dtRow);
                }
                inReader.Close();
                myCommand.Dispose();
                dv = dt.DefaultView;
            }
            catch(Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            finally
            {
                   myConn.Close();    
            }

            return dv;
        }

        /// <summary>
        /// Returns stock number, VIN, integer year and cylinders, make, model, inventory date,
        /// mileage, cost, price and exterior color for today's on-lot vehicles. Cost is the ledger
        /// cost plus plusDollars, and Price is the stored asking price with no fallback. Unlike the
        /// other methods, this one returns dt.DefaultView directly, so after an exception the
        /// caller gets a view over whatever rows were added before the failure.
        /// </summary>
        public DataView GetRedBumperList(decimal plusDollars)
        {

            DataTable dt = new DataTable();
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("Year", typeof(Int32));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("InventoryDate", typeof(DateTime));
            dt.Columns.Add("Mileage", typeof(string));
            dt.Columns.Add("Cylinders", typeof(Int32));
            dt.Columns.Add("Cost", typeof(decimal));
            dt.Columns.Add("Price", typeof(decimal));
            dt.Columns.Add("ExteriorColor", typeof(string));


            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                
                myConn.Open();
                // The aliases ExteriorColor, Price and InventoryDate are the names the loop reads
                // back from the reader, so renaming one side means renaming the other.
                string sql = "SELECT VEH.VehicleID, VEH.StockNumber, VEH.Year, VEH.Make, VEH.Model, " +
                                "VEH.Color AS ExteriorColor, 0 AS Cost, VEH.AskingPrice AS Price,\r\n" +
                                "VEH.Vin, VEH.Mileage, VEH.Cylinders, VEH.InDate AS InventoryDate\r\n" +
                                "FROM Vehicles VEH\r\n" +
                                "LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID\r\n" +
                                "WHERE \r\n" +
                                    "    (VEH.InDate <=@AsOfDate)\r\n" +
		                            "    AND\r\n" +
		                            "    (VEH.DeliveredStatus =0\r\n" +
                                    "    OR\r\n" +
                                    "    (VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)\r\n" +
			                        "    OR\r\n" +
		                            "    VEH.DeliveredStatus =2)\r\n" +
                                "ORDER BY VEH.StockNumber";
                SqlCommand myCommand = new SqlCommand(sql, myConn);
                myCommand.Parameters.AddWithValue("@AsOfDate", DateTime.Today);
                
                SqlDataReader inReader = myCommand.ExecuteReader();

                decimal inCost = 0;
                DataRow dtRow;
                daLedger dl = new daLedger();
                while (inReader.Read())
                {
                    // Ledger cost for today plus plusDollars, which goes straight into the Cost
                    // column. Example: 12,000 plus 300 gives 12,300.
                    inCost = dl.GetVehicleCost(Pelbeza.NullHandler.ToInt32(inReader["VehicleID"]), DateTime.Today);
                    inCost += plusDollars;
                    dtRow = dt.NewRow();
                    dtRow["StockNumber"] = inReader["StockNumber"].ToString();
                    dtRow["Vin"] = inReader["Vin"].ToString();
                    // Year and Cylinders go through NullHandler.ToInt32 because their table
                    // columns are typed Int32 here.
                    dtRow["Year"] = Pelbeza.NullHandler.ToInt32(inReader["Year"]);
                    dtRow["Make"] = inReader["Make"].ToString();
                    dtRow["Model"] = inReader["Model"].ToString();
                    dtRow["InventoryDate"] = Pelbeza.NullHandler.ToDateMin(inReader["InventoryDate"]);
                    dtRow["Mileage"] = Pelbeza.UtilityCode.RemoveCommasFromString(inReader["Mileage"].ToString());
                    dtRow["Cylinders"] = Pelbeza.NullHandler.ToInt32(inReader["Cylinders"]);
                    dtRow["Cost"] = inCost;
                    // Price is the stored asking price as converted, with no cost-based
                    // replacement when it is 0.
                    dtRow["Price"] = Pelbeza.NullHandler.ToDecimal(inReader["Price"]);
                    dtRow["ExteriorColor"] = inReader["ExteriorColor"].ToString();
                    
                    dt.Rows.Add(dtRow);
                }

                myCommand.Dispose();
            }
            catch(Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            finally
            {
                   myConn.Close();    
            }

            // Returned whether or not the try completed. It holds every row on success, and only
            // the rows added before the exception on failure.
            return dt.DefaultView;

        }

        /// <summary>
        /// Builds a wider feed for a caller-supplied as-of date, which is used for the on-lot
        /// filter and for both ledger lookups. Each row takes two ledger figures, GetInCost and
        /// GetVehicleCost, and Reconditioning is the second minus the first. Example: in-cost 9,900
        /// and vehicle cost 10,400 give Cost 10,400 and Reconditioning 500, and a zero list price
        /// becomes 11,400. No markup is applied in this method, and columns with no source in
        /// Vehicles are written as empty strings.
        /// </summary>
        public DataView GetVAutoList(DateTime asOfDate)
        {
            DataView dv = new DataView();
            DataTable dt=new DataTable();
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("Year", typeof(Int32));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("Model_Number", typeof(string));
            dt.Columns.Add("Miles", typeof(string));
            dt.Columns.Add("List_Price", typeof(decimal));
            dt.Columns.Add("Msrp", typeof(string));
            dt.Columns.Add("Cost", typeof(decimal));
            dt.Columns.Add("Reconditioning", typeof(decimal));
            dt.Columns.Add("New_Used", typeof(string));
            dt.Columns.Add("Trim", typeof(string));
            dt.Columns.Add("Lot_Date", typeof(DateTime));
            dt.Columns.Add("Exterior", typeof(string));
            dt.Columns.Add("Interior", typeof(string));
            dt.Columns.Add("Transmission", typeof(string));
            dt.Columns.Add("Cylinders", typeof(Int32));
            dt.Columns.Add("Body", typeof(string));
            dt.Columns.Add("Amenities", typeof(string));
            
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                // The query returns fixed placeholders for New_Used, Trim, Interior, Transmission,
                // Amenities, Cost and Reconditioning. The loop writes its own value into each of
                // those columns, so the loop decides what the feed contains.
                string sql = "SELECT VEH.VehicleID, VEH.StockNumber, VEH.Vin, VEH.Year, VEH.Make, " +
                        "VEH.Model, VEH.Mileage AS Miles, VEH.AskingPrice AS List_Price, 0 AS Cost, 0 AS Reconditioning,\r\n" +
                        "'USED' AS New_Used, ' ' AS Trim, VEH.InDate AS Lot_Date, VEH.Color AS Exterior, ' ' AS Interior,\r\n" +
                        "0 AS Transmission, VEH.Cylinders, VEH.Style AS Body, ' ' AS Amenities\r\n" +
                        "FROM Vehicles VEH\r\n" +
                        "LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID\r\n" +
                        "WHERE \r\n" +
                            "(VEH.InDate <=@AsOfDate)\r\n" +
							"AND\r\n" +
							"(VEH.DeliveredStatus =0\r\n" +
                                    "OR\r\n" +
                                    "(VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)\r\n" +
			                        "OR\r\n" +
							"VEH.DeliveredStatus =2)\r\n" +
                        "ORDER BY VEH.StockNumber";
                SqlCommand myCommand = new SqlCommand(sql, myConn);
                // asOfDate is passed as given, including any time part, and is the cut-off for
                // both InDate and DeliveryDate.
                myCommand.Parameters.AddWithValue("@AsOfDate", asOfDate);
                

                SqlDataReader inReader = myCommand.ExecuteReader();
                decimal inCost = 0;
                decimal cost = 0;
                DataRow dtRow;
                daLedger dl = new daLedger();
                while (inReader.Read())
                {
                    // Two ledger lookups per row with the same VehicleID and date. Both results
                    // feed the Reconditioning difference below.
                    inCost = dl.GetInCost(Pelbeza.NullHandler.ToInt32(inReader["VehicleID"]), asOfDate);
                    cost = dl.GetVehicleCost(Pelbeza.NullHandler.ToInt32(inReader["VehicleID"]), asOfDate);
                    dtRow = dt.NewRow();
                    dtRow["StockNumber"] = inReader["StockNumber"].ToString();
                    dtRow["Vin"] = inReader["Vin"].ToString();
                    dtRow["Year"] = Pelbeza.NullHandler.ToInt32(inReader["Year"]);
                    dtRow["Make"] = inReader["Make"].ToString();
                    dtRow["Model"] = inReader["Model"].ToString();
                    dtRow["Model_Number"] = "";
                    dtRow["Miles"] = Pelbeza.UtilityCode.RemoveCommasFromString(inReader["Miles"].ToString());
                    dtRow["List_Price"] = Pelbeza.NullHandler.ToDecimal(inReader["List_Price"]);
                    // The fallback uses the unmarked vehicle cost plus 1000, because this method
                    // takes no markup.
                    if (Pelbeza.NullHandler.ToDecimal(inReader["List_Price"]) == 0)
                    {
                        dtRow["List_Price"] = cost + 1000;
                    }
                    dtRow["Cost"] = cost; 
                    // The difference turns negative if GetInCost returns more than GetVehicleCost
                    // for the vehicle. Example: 5,000 and 4,800 give -200.
                    dtRow["Reconditioning"] = cost - inCost;
                    // Every row is labelled Used, replacing the query's upper-case value.
                    dtRow["New_Used"] = "Used";
                    dtRow["Trim"] = "";
                    dtRow["Lot_Date"] = Pelbeza.NullHandler.ToDateMin(inReader["Lot_Date"]);
                    dtRow["Exterior"] = inReader["Exterior"].ToString();
                    dtRow["Interior"] = "";
                    // Transmission is a string column, so an empty string is written, not the
                    // query's numeric 0.
                    dtRow["Transmission"] = "";
                    // Cylinders is Int32 here, so it goes through NullHandler.ToInt32.
                    dtRow["Cylinders"] = Pelbeza.NullHandler.ToInt32(inReader["Cylinders"]);
                    dtRow["Body"] = inReader["Body"].ToString();
                    dtRow["Amenities"] = "";
                    dt.Rows.Add(dtRow);
                }
                inReader.Close();
                myCommand.Dispose();
                dv = dt.DefaultView;
            }
            catch(Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            finally
            {
                myConn.Close();    
            }

            return dv;
        }

        /// <summary>
        /// Builds a 25-column feed for a caller-supplied as-of date. Only stock number, VIN, year,
        /// make, model, body, mileage, cylinders, exterior color, cost, selling price and in-stock
        /// date come from data; the rest are fixed blanks or zeros. Cost is the unmarked ledger
        /// cost as of asOfDate. A zero selling price becomes that cost plus 1000. Example: ledger
        /// cost 7,250 and a stored price of 0 give SellingPrice 8,250.
        /// </summary>
        public DataView GetHomeNetAutoList(DateTime asOfDate)
        {
            DataView dv = new DataView();
            DataTable dt = new DataTable();
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("New_Used", typeof(string));
            dt.Columns.Add("Year", typeof(Int32));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("Model_Number", typeof(string));
            dt.Columns.Add("Body", typeof(string));
            dt.Columns.Add("Transmission", typeof(string));
            dt.Columns.Add("Trim", typeof(string));
            dt.Columns.Add("Doors", typeof(int));
            dt.Columns.Add("Miles", typeof(string));
            dt.Columns.Add("Cylinders", typeof(int));
            dt.Columns.Add("Displacement", typeof(string));
            dt.Columns.Add("Drivetrain", typeof(string));
            dt.Columns.Add("Extcolor", typeof(string));
            dt.Columns.Add("Extcolor_Code", typeof(string));
            dt.Columns.Add("Intcolor", typeof(string));
            dt.Columns.Add("Intcolor_Code", typeof(string));
            dt.Columns.Add("Invoice", typeof(int));
            dt.Columns.Add("Cost", typeof(decimal));
            dt.Columns.Add("Msrp", typeof(string));
            dt.Columns.Add("Bookvalue", typeof(int));
            dt.Columns.Add("SellingPrice", typeof(decimal));
            dt.Columns.Add("Date_In_Stock", typeof(DateTime));
           
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {

                myConn.Open();


                // Body is read from VEH.Series. Trim is selected from VEH.Style, but the loop
                // writes an empty Trim, so Style never reaches this feed.
                string sql = "SELECT VEH.VehicleID, VEH.StockNumber, VEH.Vin, 'USED' AS New_Used, VEH.Year, VEH.Make, " +
                        "VEH.Model, ' ' AS Model_Number, VEH.Series AS Body, 0 As Transmission, VEH.Style AS Trim, 0 AS Doors, " +
                        "VEH.Mileage AS Miles, VEH.Cylinders, ' ' AS Displacement, ' ' AS Drivetrain, VEH.Color AS Extcolor, ' ' AS Extcolor_Code,\r\n" +
                        "' ' AS Intcolor, ' ' AS Intcolor_Code, 0 AS Invoice, 0 AS Cost, ' ' AS Msrp, 0 AS Bookvalue, " +
                        "VEH.AskingPrice AS SellingPrice, VEH.InDate AS Date_In_Stock\r\n" +
                        "FROM Vehicles VEH\r\n" +
                        "LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID\r\n" +
                        "WHERE \r\n" +
                            "(VEH.InDate <=@AsOfDate)\r\n" +
		                "AND\r\n" +
		                "(VEH.DeliveredStatus =0\r\n" +
                        "OR\r\n" +
                        "(VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)\r\n" +
			            "OR\r\n" +
		                "VEH.DeliveredStatus =2)\r\n" +
                        "ORDER BY VEH.StockNumber";
                SqlCommand myCommand = new SqlCommand(sql, myConn);
                // The same caller-supplied date drives both the on-lot filter and the ledger cost.
                myCommand.Parameters.AddWithValue("@AsOfDate", asOfDate);
                SqlDataReader inReader = myCommand.ExecuteReader();
                decimal inCost = 0;
                DataRow dtRow;
                daLedger dl = new daLedger();
                while (inReader.Read())
                {
                    // inCost holds GetVehicleCost here, the same figure the other feeds call cost,
                    // not the GetInCost value used by GetVAutoList.
                    inCost = dl.GetVehicleCost(Pelbeza.NullHandler.ToInt32(inReader["VehicleID"]), asOfDate);
                    dtRow = dt.NewRow();
                    dtRow["StockNumber"] = inReader["StockNumber"].ToString();
                    dtRow["Vin"] = inReader["Vin"].ToString();
                    dtRow["New_Used"] = "Used";
                    dtRow["Year"] = Pelbeza.NullHandler.ToInt32(inReader["Year"]);
                    dtRow["Make"] = inReader["Make"].ToString();
                    dtRow["Model"] = inReader["Model"].ToString();
                    dtRow["Model_Number"] = "";
                    dtRow["Body"] = inReader["Body"].ToString();
                    dtRow["Transmission"] = "";
                    dtRow["Trim"] = "";
                    // Doors, Invoice and Bookvalue are int columns and get 0, while the text
                    // placeholders get empty strings.
                    dtRow["Doors"] = 0;
                    dtRow["Miles"] = Pelbeza.UtilityCode.RemoveCommasFromString(inReader["Miles"].ToString());
                    dtRow["Cylinders"] = Pelbeza.NullHandler.ToInt32(inReader["Cylinders"]);
                    dtRow["Displacement"] = "";
                    dtRow["Drivetrain"] = "";
                    // Exterior color comes from VEH.Color through the Extcolor alias.
                    dtRow["Extcolor"] = inReader["Extcolor"].ToString();
                    dtRow["Extcolor_Code"] = "";
                    dtRow["Intcolor"] = "";
                    dtRow["Intcolor_Code"] = "";
                    dtRow["Invoice"] = 0;
                    dtRow["Cost"] = inCost;
                    dtRow["Msrp"] = "";
                    dtRow["Bookvalue"] = 0;
                    dtRow["SellingPrice"] = Pelbeza.NullHandler.ToDecimal(inReader["SellingPrice"]);
                    // Fallback: a selling price that converts to 0 becomes the ledger cost plus
                    // 1000.
                    if (Pelbeza.NullHandler.ToDecimal(inReader["SellingPrice"]) == 0)
                    {
                        dtRow["SellingPrice"] = inCost + 1000;
                    }
                    // Date_In_Stock is VEH.InDate under its feed alias, converted with
                    // NullHandler.ToDateMin for the DateTime column.
                    dtRow["Date_In_Stock"] = Pelbeza.NullHandler.ToDateMin(inReader["Date_In_Stock"]);


                    
                    dt.Rows.Add(dtRow);
                }
                inReader.Close();
                myCommand.Dispose();
                dv = dt.DefaultView;
            }
            catch(Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            finally
            {
                myConn.Close();    
            }
            return dv;
        }

        /// <summary>
        /// Builds a 24-column feed for a caller-supplied as-of date. Cost is the ledger cost as of
        /// that date. Retail is the asking price, or cost plus 1000 when that price is 0. Wholesale
        /// is always 0, CertifiedPreOwned is always false, and text fields with no source are
        /// assigned null rather than the empty strings other feeds use. Example: cost 15,000 and a
        /// zero asking price give Retail 16,000.
        /// </summary>
        public DataView GetDealerCarSearchList(DateTime asOfDate)
        {
            DataView dv = new DataView();
            DataTable dt = new DataTable();
            dt.Columns.Add("StockNumber", typeof(string));
            dt.Columns.Add("Year", typeof(Int32));
            dt.Columns.Add("Make", typeof(string));
            dt.Columns.Add("Model", typeof(string));
            dt.Columns.Add("ExteriorColor", typeof(string));
            dt.Columns.Add("Cost", typeof(decimal));
            dt.Columns.Add("Retail", typeof(decimal));
            dt.Columns.Add("Vin", typeof(string));
            dt.Columns.Add("TrimLevel", typeof(string));
            dt.Columns.Add("TransmissionType", typeof(string));
            dt.Columns.Add("DriveType", typeof(string));
            dt.Columns.Add("VehicleType", typeof(string));
            dt.Columns.Add("InteriorType", typeof(string));
            dt.Columns.Add("InteriorColor", typeof(string));
            dt.Columns.Add("Engine", typeof(string));
            dt.Columns.Add("Cylinders", typeof(Int32));
            dt.Columns.Add("Wholesale", typeof(decimal));
            dt.Columns.Add("Mileage", typeof(string));
            dt.Columns.Add("PurchaseDate", typeof(DateTime));
            dt.Columns.Add("Comments", typeof(string));
            dt.Columns.Add("InventoryType", typeof(string));
            dt.Columns.Add("CertifiedPreOwned", typeof(bool));
            dt.Columns.Add("ImageUrl", typeof(string));
            dt.Columns.Add("OptionList", typeof(string));
           
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());

            try
            {
                myConn.Open();
                // Several columns are selected as literals, such as the 'Used' inventory type,
                // blank text and a NULL certified flag. Only InteriorColor and InventoryType of
                // those literals are copied into the table; the loop sets the others itself.
                string sql = "SELECT VEH.VehicleID, VEH.StockNumber, VEH.Year, VEH.Make, VEH.Model, " +
                                "VEH.Color AS ExteriorColor, 0 AS Cost, VEH.AskingPrice AS Retail,\r\n" +
                                "VEH.Vin, ' ' AS TrimLevel, ' ' AS TransmissionType, " +
                                "' ' AS DriveType, ' ' AS VehicleType,\r\n" +
                                "' ' AS InteriorType, ' ' AS InteriorColor, " +
                                "' ' AS Engine, VEH.Cylinders,\r\n" +
                                "VEH.AskingPrice AS Wholesale,  " +
                                "VEH.Mileage, VEH.InDate AS PurchaseDate, ' ' AS Comments, " +
                                "'Used' AS InventoryType, NULL AS CertifiedPreOwned, ' ' AS ImageUrl, " +
                                "' ' AS OptionList\r\n" +
                                "FROM Vehicles VEH\r\n" +
                                "LEFT JOIN VehicleSaleHeader VSH ON VEH.VehicleID = VSH.VehicleID\r\n" +
                                "WHERE \r\n" +
                                    "(VEH.InDate <=@AsOfDate)\r\n" +
		                            "    AND\r\n" +
		                            "    (VEH.DeliveredStatus =0\r\n" +
                                    "OR\r\n" +
                                    "(VEH.DeliveredStatus =1 AND ISNULL(VSH.DeliveryDate, '12-31-9999') > @AsOfDate)\r\n" +
			                        "OR\r\n" +
		                            "    VEH.DeliveredStatus =2)\r\n" +
                                "ORDER BY VEH.StockNumber";
                SqlCommand myCommand = new SqlCommand(sql, myConn);
                myCommand.Parameters.AddWithValue("@AsOfDate", asOfDate);
                
                SqlDataReader inReader = myCommand.ExecuteReader();
                decimal inCost = 0;
                DataRow dtRow;
                daLedger dl = new daLedger();
                while (inReader.Read())
                {
                    // Unmarked ledger cost for the caller's date, used both for Cost and for the
                    // Retail fallback.
                    inCost = dl.GetVehicleCost(Pelbeza.NullHandler.ToInt32(inReader["VehicleID"]), asOfDate);
                    dtRow = dt.NewRow();
                    dtRow["Vin"] = inReader["Vin"].ToString();
                    dtRow["Make"] = inReader["Make"].ToString();
                    dtRow["Model"] = inReader["Model"].ToString();
                    // Text columns with no source are assigned null here, unlike the empty strings
                    // written by the other feeds.
                    dtRow["TrimLevel"] = null;
                    dtRow["TransmissionType"] = null;
                    dtRow["DriveType"] = null;
                    dtRow["VehicleType"] = null;
                    dtRow["Year"] = Pelbeza.NullHandler.ToInt32(inReader["Year"]);
                    dtRow["StockNumber"] = inReader["StockNumber"].ToString();
                    dtRow["InteriorType"] = null;
                    // InteriorColor is copied from the query's single-space literal, so it holds a
                    // space, not null.
                    dtRow["InteriorColor"] = inReader["InteriorColor"].ToString();
                    dtRow["ExteriorColor"] = inReader["ExteriorColor"].ToString();
                    dtRow["Engine"] = null;
                    dtRow["Cylinders"] = Pelbeza.NullHandler.ToInt32(inReader["Cylinders"]);
                    dtRow["Cost"] = inCost;
                    // Wholesale is written as 0. The asking price that the query also returns
                    // under the Wholesale alias is not copied.
                    dtRow["Wholesale"] = 0;
                    dtRow["Retail"] = Pelbeza.NullHandler.ToDecimal(inReader["Retail"]);
                    // A retail price that converts to 0 becomes the ledger cost plus 1000.
                    if (Pelbeza.NullHandler.ToDecimal(inReader["Retail"]) == 0)
                    {
                        dtRow["Retail"] = inCost + 1000;
                    }
                    dtRow["Mileage"] = Pelbeza.UtilityCode.RemoveCommasFromString(inReader["Mileage"].ToString());
                    dtRow["PurchaseDate"] = Pelbeza.NullHandler.ToDateMin(inReader["PurchaseDate"]);
                    dtRow["Comments"] = null;
                    // InventoryType is the constant 'Used' returned by the query.
                    dtRow["InventoryType"] = inReader["InventoryType"].ToString();
                    // Written as false, so the query's NULL for this column is not used.
                    dtRow["CertifiedPreOwned"] = false;
                    dtRow["ImageURL"] = null;
                    dtRow["OptionList"] = null;
                    dt.Rows.Add(dtRow);
                }
                // The view is bound after every row is added. An exception in the loop leaves dv
                // as the empty view created at the top.
                dv = dt.DefaultView;
                myCommand.Dispose();
            }
            catch(Exception caught)
            {
                MessageBox.Show(caught.Message);
            }
            finally
            {
                myConn.Close();    
            }
            // This is the filled view on success, or the empty view after a reported error.
            return dv;
        }

        #endregion

    }

}

/*
 * Reads and writes application settings kept in SQL Server tables (mainly ProgramInfo, plus
 * SkPrinters, Bitmaps, AutoInsuranceCompanies and Deals), and runs maintenance jobs such as
 * image-list sync, a data conversion and an SMO full database backup. Each database method opens
 * its own SqlConnection from UtilityCode.GetConnectionString and closes it in finally, and most
 * report failures only through a MessageBox before returning a default. State shared between calls
 * lives in the instance fields: GetFormsPrinterSettings fills the printer fields, GetInstanceName
 * fills _instanceName, and BackupDatabase sets _backupError. Some methods build on others:
 * SyncBitmaps uses GetImageFilesPath, SetProgramType uses GetDealerID, and BackupDatabase calls
 * CountBackupSets before it backs up.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// ProgramInfo is treated as a one-row table: the reads use ExecuteScalar, which returns the
    /// first row's column, and the UPDATEs have no WHERE clause, so they change every row.
    /// </summary>
    public class daProgramInfo
    {
        /// <summary>
        /// Printer make for this computer, filled by GetFormsPrinterSettings; null when SkPrinters
        /// has no row for Environment.MachineName.
        /// </summary>
        private string _sKPrinter;
        public string SKPrinter
        {
            get { return _sKPrinter; }
            set { _sKPrinter = value; }
        }
        private string _sKPrinterModel;
        public string SKPrinterModel
        {
            get { return _sKPrinterModel; }
            set { _sKPrinterModel = value; }
        }
        /// <summary>
        /// Top offset from this computer's SkPrinters row, or 0 when there is no row.
        /// </summary>
        private int _sKPrinterTopAdjust;
        public int SKPrinterTopAdjust
        {
            get { return _sKPrinterTopAdjust; }
            set { _sKPrinterTopAdjust = value; }
        }
        /// <summary>
        /// Left offset from this computer's SkPrinters row, or 0 when there is no row.
        /// </summary>
        private int _sKPrinterLeftAdjust;
        public int SKPrinterLeftAdjust
        {
            get { return _sKPrinterLeftAdjust; }
            set { _sKPrinterLeftAdjust = value; }
        }

        /// <summary>
        /// Horizontal stretch factor read from SkPrinters; GetFormsPrinterSettings sets it to .0104
        /// when this computer has no row.
        /// </summary>
        private decimal _sKPrinterStretchFactorHorizontal;

        public decimal SKPrinterStretchFactorHorizontal
        {
            get { return _sKPrinterStretchFactorHorizontal; }
            set { _sKPrinterStretchFactorHorizontal = value; }
        }
        /// <summary>
        /// Vertical stretch factor read from SkPrinters; GetFormsPrinterSettings sets it to .01045
        /// when this computer has no row.
        /// </summary>
        private decimal _sKPrinterStretchFactorVertical;

        public decimal SKPrinterStretchFactorVertical
        {
            get { return _sKPrinterStretchFactorVertical; }
            set { _sKPrinterStretchFactorVertical = value; }
        }

        /// <summary>
        /// Only GetInstanceName sets this, so it stays null until that method succeeds once.
        /// </summary>
        private string _instanceName;

        public string InstanceName
        {
            get { return _instanceName; }
            set { _instanceName = value; }
        }
        /// <summary>
        /// BackupDatabase resets this to false before each attempt and sets it to true in its
        /// catch, so callers read it after the call returns to learn the outcome.
        /// </summary>
        private bool _backupError;

        public bool BackupError
        {
            get { return _backupError; }
            set { _backupError = value; }
        }

        /// <summary>
        /// Asks the server for its name through the sp_GetSQLServerName procedure, trims it, caches
        /// it in _instanceName and returns it. On failure the previous cached value is returned,
        /// which is null on the first call.
        /// </summary>
        public string GetInstanceName()
        {
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand command = new SqlCommand("sp_GetSQLServerName", connection);
                command.CommandType = CommandType.StoredProcedure;
                _instanceName = NullHandler.MyToString(command.ExecuteScalar()).Trim();    
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
            return _instanceName;
        }
        /// <summary>
        /// Returns the DatabaseVersion column of ProgramInfo as text, or an empty string if the
        /// query fails.
        /// </summary>
        public string GetProgramVersion()
        {
 	       string programVersion = "";

		   daLicensing daLicensing = new daLicensing();
		   string sql = "SELECT DatabaseVersion " +
			            "FROM ProgramInfo";
		   SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
 		       connection.Open();
		       SqlCommand command = new SqlCommand(sql, connection);
		       programVersion = NullHandler.MyToString(command.ExecuteScalar());
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
            return programVersion;
        }
	    /// <summary>
	    /// Saves this computer's printer settings as one SkPrinters row keyed by
	    /// Environment.MachineName, so each workstation keeps its own settings. It inserts when no
	    /// row exists and updates otherwise.
	    /// </summary>
	    public void SaveFormsPrinterSettings(string printerMake, string printerModel, int topAdjust, int leftAdjust, decimal xFactor, decimal yFactor)
        {
		    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
 		       connection.Open();
		       string sql = "SELECT COUNT(*) FROM SkPrinters WHERE ComputerName = @Name";
		       SqlCommand command = new SqlCommand(sql, connection);
		       // The @Name parameter stays on the command after CommandText changes below, so the
		       // INSERT or UPDATE reuses it and only the other six parameters are added.
		       command.Parameters.AddWithValue("@Name", System.Environment.MachineName);
		       // A count of 0 chooses INSERT. Any other count chooses an UPDATE, which rewrites
		       // every row for this computer name.
		       if (NullHandler.ToInt32(command.ExecuteScalar()) == 0)
                   sql = "INSERT INTO SkPrinters \r\n" +
                            "(ComputerName, SKPrinter, SKPrinterModel, SKPrinterTopAdjust, SKPrinterLeftAdjust, SKPrinterStretchFactorHorizontal, SKPrinterStretchFactorVertical) \r\n" +
                            "VALUES (@Name, @Printer, @Model, @Top, @Left, @XFactor, @YFactor)";
               else
		                sql = "UPDATE SkPrinters \r\n" +
                                    "SET SKPrinter = @Printer, SKPrinterModel = @Model, \r\n" +
                                    "SKPrinterTopAdjust = @Top, SKPrinterLeftAdjust = @Left,\r\n" +
                                    "SKPrinterStretchFactorHorizontal = @XFactor,\r\n" +
                                    "SKPrinterStretchFactorVertical = @YFactor\r\n" +
                                    "WHERE ComputerName = @Name";

		       command.CommandText = sql;
		       command.Parameters.AddWithValue("@Printer", printerMake);
               command.Parameters.AddWithValue("@Model", printerModel);
               command.Parameters.AddWithValue("@Top", topAdjust);
		       command.Parameters.AddWithValue("@Left", leftAdjust);
		       command.Parameters.AddWithValue("@XFactor", xFactor);
		       command.Parameters.AddWithValue("@YFactor", yFactor);
               command.ExecuteNonQuery();
               command.Dispose();
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
        }
       /// <summary>
       /// Reads the GoToAddACost flag from ProgramInfo, converted by NullHandler.ToBool; returns
       /// false if the query fails.
       /// </summary>
       public bool GetGoTo()
        {
		    bool go = false;

		    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
		        connection.Open();
		        string sql = "SELECT GoToAddACost FROM ProgramInfo";
		        SqlCommand command = new SqlCommand(sql, connection);

		        go = NullHandler.ToBool(command.ExecuteScalar());
		        command.Dispose();
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
            return go;
        }
      /// <summary>
      /// Reads the saved orientation text for the inventory recap printout and falls back to
      /// "Landscape" when the stored value comes back empty.
      /// </summary>
      public string GetInventoryRecapPrintOrientation()
        {
		    string orientation = "";

		    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
		        connection.Open();
		        string sql = "SELECT InventoryRecapPrintOrientation FROM ProgramInfo";
		        SqlCommand command = new SqlCommand(sql, connection);

		        orientation = NullHandler.MyToString(command.ExecuteScalar());
		        command.Dispose();

		        // This check runs only after a successful read, so a failed query returns ""
		        // rather than "Landscape".
		        if (orientation == "")
			        orientation = "Landscape";
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
            return orientation;
        }
	   /// <summary>
	   /// Writes the GoToAddACost flag that GetGoTo reads back; because there is no WHERE clause,
	   /// every ProgramInfo row gets the value.
	   /// </summary>
	   public void SetGoTo(bool var)
        {
		    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
		        connection.Open();
		        string sql = "UPDATE ProgramInfo SET GoToAddACost = @Var";
		        SqlCommand command = new SqlCommand(sql, connection);

		        command.Parameters.AddWithValue("@Var", var);
		        command.ExecuteNonQuery();
		        command.Dispose();
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
        }
	    /// <summary>
	    /// Stores the text that GetInventoryRecapPrintOrientation returns. An empty string stored
	    /// here is read back as "Landscape".
	    /// </summary>
	    public void SetInventoryRecapPrintOrientation(string var)
        {
		    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
		        connection.Open();
		        string sql = "UPDATE ProgramInfo SET InventoryRecapPrintOrientation = @Var";
		        SqlCommand command = new SqlCommand(sql, connection);

		        command.Parameters.AddWithValue("@Var", var);
		        command.ExecuteNonQuery();
		        command.Dispose();
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
        }
	    /// <summary>
	    /// Stores the flag that IncludeSourceInSalesReport reads back.
	    /// </summary>
	    public void SetIncludeSourceInSalesReport(bool var)
        {
		    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
		        connection.Open();
		        string sql = "UPDATE ProgramInfo SET IncludeSourceInSalesReport = @Var";
		        SqlCommand command = new SqlCommand(sql, connection);

		        command.Parameters.AddWithValue("@Var", var);
		        command.ExecuteNonQuery();
		        command.Dispose();
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
        }
	    /// <summary>
	    /// Stores the flag that PrintTitleInRetailInventory reads back.
	    /// </summary>
	    public void SetPrintTitleInRetailInventory(bool var)
        {
		    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
		        connection.Open();
		        string sql = "UPDATE ProgramInfo SET PrintTitleInRetailInventory = @Var";
		        SqlCommand command = new SqlCommand(sql, connection);

		        command.Parameters.AddWithValue("@Var", var);
		        command.ExecuteNonQuery();
		        command.Dispose();
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
        }
	    /// <summary>
	    /// Loads this computer's printer settings into the private fields behind the SKPrinter
	    /// properties, so call it before reading those properties. With no row, the fields get
	    /// defaults: null names, zero offsets, and stretch factors .0104 and .01045.
	    /// </summary>
	    public void GetFormsPrinterSettings()
        {
		    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
	        try
	        {
		        connection.Open();

		        string sql = "SELECT COUNT(*) FROM SkPrinters WHERE ComputerName = @Name";
		        SqlCommand command = new SqlCommand(sql, connection);
		        command.Parameters.AddWithValue("@Name", System.Environment.MachineName);

		        // The count guards the Read below: the SELECT runs only when at least one row
		        // exists for this machine name.
		        if (NullHandler.ToInt32(command.ExecuteScalar()) == 0)
		        {
                    command.Dispose();

                    _sKPrinter = null;
                    _sKPrinterModel = null;
                    _sKPrinterTopAdjust = 0;
                    _sKPrinterLeftAdjust = 0;
                    _sKPrinterStretchFactorHorizontal = (decimal).0104;
                    _sKPrinterStretchFactorVertical = (decimal).01045;

		        }
		        else
		        {
                    sql = "SELECT SKPrinter, SKPrinterModel, \r\n" +
                                "SKPrinterTopAdjust, SKPrinterLeftAdjust, \r\n" +
                                "SKPrinterStretchFactorHorizontal, SKPrinterStretchFactorVertical \r\n" +
                                "FROM SkPrinters WHERE ComputerName = @Name";

                    command.CommandText = sql;

			        SqlDataReader reader = command.ExecuteReader();

			        // The return value of Read is not checked because the count above showed that
			        // a row exists. If several rows share the computer name, only the first is
			        // used.
			        reader.Read();
			        _sKPrinter = NullHandler.MyToString(reader["SKPrinter"]);
			        _sKPrinterModel = NullHandler.MyToString(reader["SKPrinterModel"]);
			        // These two columns go through Convert.ToInt32 and not through NullHandler. A
			        // NULL here throws into the catch, which leaves the string fields already set
			        // and the remaining fields unchanged.
			        _sKPrinterTopAdjust = Convert.ToInt32(reader["SKPrinterTopAdjust"]);
			        _sKPrinterLeftAdjust = Convert.ToInt32(reader["SKPrinterLeftAdjust"]);
			        _sKPrinterStretchFactorHorizontal = NullHandler.ToDecimal(reader["SKPrinterStretchFactorHorizontal"]);
			        _sKPrinterStretchFactorVertical = NullHandler.ToDecimal(reader["SKPrinterStretchFactorVertical"]);

			        reader.Close();
			        command.Dispose();
		        }
            }
	        catch (Exception ex)
	        {
 		        MessageBox.Show(ex.Message);
	        }
            finally
            {
		        connection.Close();
            }
        }
	    /// <summary>
	    /// Rebuilds the Bitmaps table so it holds exactly the file names found in the image folder,
	    /// taken from the top level of the folder only (no subfolders).
	    /// </summary>
	    public void SyncBitmaps()
        {
            string imageFilePath = GetImageFilesPath();

            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("FileName", typeof(string));

            DataRow dataRow;
            // The path comes from GetImageFilesPath, so it may be a local folder or a UNC share on
            // the SQL Server machine.
            string[] files = Directory.GetFiles(imageFilePath);

            foreach (string file in files)
            {
                dataRow = dataTable.NewRow();
                // Only the name is stored; for example "\\SRV1\Sk1\Images\car.bmp" is stored as
                // "car.bmp".
                dataRow["FileName"] = Path.GetFileName(file);
                dataTable.Rows.Add(dataRow);
            }

            string sql = "DELETE FROM Bitmaps";
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();

                SqlCommand command = new SqlCommand(sql, connection);

                command.ExecuteNonQuery();

                //and go the nuclear route just to be certain
                sql = "TRUNCATE TABLE Bitmaps";
                command.CommandText = sql;
                command.ExecuteNonQuery();
                command.Dispose();

                // The bulk copy reuses the connection that is already open. The delete and
                // truncate above are not inside a transaction, so if the copy fails its message is
                // shown and Bitmaps stays empty.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection))
                {
                    bulkCopy.DestinationTableName = "dbo.Bitmaps";
                    SqlBulkCopyColumnMapping columnMapping = new SqlBulkCopyColumnMapping("FileName", "FileName");
                    bulkCopy.ColumnMappings.Add(columnMapping);
                    try
                    {
                        bulkCopy.WriteToServer(dataTable);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Runs a numbered one-time data conversion and returns whether the caller should go on.
        /// Number 0 returns false without doing anything, 1 runs the insurance company conversion,
        /// and any other number returns true without doing anything.
        /// </summary>
        public bool FileConfiguration(int configNumber)
        {
            bool proceed = true;

            switch (configNumber)
            {
                case 0:
                    proceed = false;
                    break;
                case 1: // conversion of AutoInsuranceCompany textbox to lookup
                    SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
                    try
                    {
                        connection.Open();

                        // The lookup table is emptied before refilling, so running conversion 1
                        // again rebuilds it from Deals and does not add duplicates.
                        string sql = "SELECT COUNT(*) FROM AutoInsuranceCompanies";
                        SqlCommand command = new SqlCommand(sql, connection);

                        if (NullHandler.ToInt32(command.ExecuteScalar()) > 0)
                        {
                            sql = "DELETE FROM AutoInsuranceCompanies";
                            command.CommandText = sql;
                            command.ExecuteNonQuery();
                        }

                        // The alias CompanyName matches the source side of the bulk copy column
                        // mapping, and blank company names are left out.
                        sql = "SELECT DISTINCT AutoInsuranceCompany AS CompanyName FROM Deals\r\n" +
                                    "WHERE AutoInsuranceCompany <>''";
                        command.CommandText = sql;

                        SqlDataReader dr = command.ExecuteReader();
                        DataTable dataTable = new DataTable();
                        dataTable.Load(dr);
                        dr.Close();

                        // This bulk copy opens its own connection from the connection string,
                        // separate from the connection used for the reader and updates. If it
                        // fails, the method returns false at once and the finally block still
                        // closes the main connection.
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(UtilityCode.GetConnectionString()))
                        {
                            bulkCopy.DestinationTableName = "dbo.AutoInsuranceCompanies";
                            SqlBulkCopyColumnMapping columnMapping = new SqlBulkCopyColumnMapping("CompanyName", "CompanyName");
                            bulkCopy.ColumnMappings.Add(columnMapping);
                            try
                            {
                                bulkCopy.WriteToServer(dataTable);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                                return false;
                            }
                        }

                        // Every deal row with a company name is read here, not just the distinct
                        // names, and the loop below walks these rows.
                        sql = "SELECT * FROM Deals WHERE AutoInsuranceCompany <>''";
                        command.CommandText = sql;

                        dr = command.ExecuteReader();
                        dataTable = new DataTable();
                        dataTable.Load(dr);
                        dr.Close();

                        daAutoInsuranceCompany daAutoInsuranceCompany = new daAutoInsuranceCompany();

                        string autoInsuranceCompany;
                        int autoInsuranceCompanyID;

                        // The UPDATE matches on the company name and not on the deal row. For
                        // example, a name that appears on three deals is looked up and written
                        // three times, and each write sets the same ID on all three deals.
                        sql = "UPDATE Deals SET AutoInsuranceCompanyID = @CompanyID\r\n" +
                                    "WHERE AutoInsuranceCompany = @CompanyName";
                        SqlCommand command1 = new SqlCommand(sql, connection);
                        // The parameters are declared once with fixed SQL types, and the loop only
                        // changes their values for each row.
                        command1.Parameters.Add("@CompanyID", SqlDbType.Int);
                        command1.Parameters.Add("@CompanyName", SqlDbType.VarChar);

                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            autoInsuranceCompany = dataTable.Rows[i]["AutoInsuranceCompany"].ToString();
                            // The ID comes from daAutoInsuranceCompany.GetCompanyID for the name,
                            // and that lookup runs after the bulk copy has filled
                            // AutoInsuranceCompanies.
                            autoInsuranceCompanyID = daAutoInsuranceCompany.GetCompanyID(autoInsuranceCompany);
                            command1.Parameters["@CompanyName"].Value = autoInsuranceCompany;
                            command1.Parameters["@CompanyID"].Value = autoInsuranceCompanyID;
                            command1.ExecuteNonQuery();
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the conversion, apart from the bulk copy (which returns
                        // false on its own), shows its message and makes the method return false.
                        proceed = false;
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        connection.Close();
                    }
                    break;           
            }

            return proceed;
        }
        /// <summary>
        /// Reads the InCostIncludesPack flag from ProgramInfo; returns false if the query fails.
        /// </summary>
        public bool IncludePack()
        {
            bool incPack = false;

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT InCostIncludesPack FROM ProgramInfo";
                SqlCommand command = new SqlCommand(sql, connection);

                incPack = NullHandler.ToBool(command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }

            return incPack;
        }
        /// <summary>
        /// Returns ProgramType exactly as stored, which SetProgramType writes as encrypted text, so
        /// callers get it without decryption. A NULL value makes ToString throw inside the try, and
        /// the method then returns "".
        /// </summary>
        public string GetProgramType()
        {
            string programType = "";

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT ProgramType FROM ProgramInfo";
                SqlCommand command = new SqlCommand(sql, connection);

                programType = command.ExecuteScalar().ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }

            return programType;
        }
        /// <summary>
        /// Returns the ClassID column as stored, despite the local name storeType. SetProgramType
        /// decrypts this value before using it.
        /// </summary>
        public string GetDealerID()
        {
            string storeType = "";

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT ClassID FROM ProgramInfo";
                SqlCommand command = new SqlCommand(sql, connection);

                storeType = command.ExecuteScalar().ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }

            return storeType;
        }
        /// <summary>
        /// Runs the sp_DeleteFromSk1 procedure. This is the only method here that also sounds
        /// UtilityCode.BeepWarning before the error message.
        /// </summary>
        public void CleanSlate()
        {
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();

                SqlCommand command = new SqlCommand("sp_DeleteFromSk1", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.ExecuteNonQuery();
                command.Dispose();
            }
            catch (Exception ex)
            {
                UtilityCode.BeepWarning();
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Returns the distinct file names in Bitmaps, sorted, in a one-column FileName table. On
        /// failure the table is still returned, with the column and whatever rows were read.
        /// </summary>
        public DataTable GetBitmaps()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("FileName", typeof(string));

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT DISTINCT FileName FROM Bitmaps ORDER BY FileName";
                SqlCommand command = new SqlCommand(sql, connection);

                SqlDataReader dr = command.ExecuteReader();
                while (dr.Read())
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["FileName"] = dr["FileName"].ToString();
                    dataTable.Rows.Add(dataRow);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }

            return dataTable;
        }
        /// <summary>
        /// Builds the image folder path seen from this computer. When the local machine name equals
        /// SERVERPROPERTY('MachineName') it uses the local folder, otherwise the Sk1 share on the
        /// server.
        /// </summary>
        public string GetImageFilesPath()
        {
            string imageFilesPath = "";

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();

                string thisMachineName = Environment.MachineName;
                string sql = "SELECT SERVERPROPERTY('MachineName')";
                SqlCommand command = new SqlCommand(sql, connection);
                string sqlServerMachineName = NullHandler.MyToString(command.ExecuteScalar());

                // The comparison is an exact, case-sensitive string match. For example, server
                // name "SRV1" seen from another computer gives "\\SRV1\Sk1\Images\". If the query
                // fails, the method returns "".
                if (thisMachineName == sqlServerMachineName)
                    imageFilesPath = "C:\\Sk1\\Images\\";
                else
                    imageFilesPath = "\\\\" + sqlServerMachineName + "\\Sk1\\Images\\";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }

            return imageFilesPath;
        }
        /// <summary>
        /// Maps a pricing digit to a fee and stores it encrypted in ProgramInfo. Digits "0" to "3"
        /// give 708, "4" to "9" give 0, and any other string, such as "" or "A", keeps the starting
        /// 0.
        /// </summary>
        public void SetAnnualLicenseFee(string pricingDigit)
        {

            decimal annualLicenseFee = 0;          

            switch (pricingDigit)
            {
                case "0":
                    annualLicenseFee = 708;
                    break;
                case "1":
                    annualLicenseFee = 708;
                    break;
                case "2":
                    annualLicenseFee = 708;
                    break;
                case "3":
                    annualLicenseFee = 708;
                    break;
                case "4":
                    annualLicenseFee = 0;
                    break;
                case "5":
                    annualLicenseFee = 0;
                    break;
                case "6":
                    annualLicenseFee = 0;
                    break;
                case "7":
                    annualLicenseFee = 0;
                    break;
                case "8":
                    annualLicenseFee = 0;
                    break;
                case "9":
                    annualLicenseFee = 0;
                    break;
            }

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "UPDATE ProgramInfo SET AnnualLicenseFee = @AnnualLicenseFee";
                SqlCommand command = new SqlCommand(sql, connection);

                // The stored value is the encrypted decimal text; for example, fee 708 is saved as
                // the encryption of "708", and GetAnnualLicenseFee decrypts it back.
                command.Parameters.AddWithValue("@AnnualLicenseFee", UtilityCode.EncryptString(annualLicenseFee.ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Decrypts AnnualLicenseFee with the same key SetAnnualLicenseFee used and converts the
        /// result with NullHandler.ToDecimal. Any failure, including a NULL column whose ToString
        /// throws, returns 0.
        /// </summary>
        public decimal GetAnnualLicenseFee()
        {
            decimal alf = 0;

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT AnnualLicenseFee FROM ProgramInfo";
                SqlCommand command = new SqlCommand(sql, connection);

                alf = NullHandler.ToDecimal(UtilityCode.DecryptString(command.ExecuteScalar().ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }

            return alf;
        }
        /// <summary>
        /// Stores ProgramType as the encryption of the decrypted ClassID followed by the given type
        /// text. For example, ClassID "AB" and type "X" store the encryption of "ABX".
        /// </summary>
        public void SetProgramType(string decryptedType)
        {
            // GetDealerID opens and closes its own connection and returns the encrypted ClassID,
            // so it is decrypted here before the two are joined.
            string decryptedClassId = UtilityCode.DecryptString(GetDealerID(), "ENCRYPTION_KEY_PLACEHOLDER");
            decryptedType = decryptedClassId + decryptedType;

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "UPDATE ProgramInfo SET ProgramType = @ProgramType";
                SqlCommand command = new SqlCommand(sql, connection);

                command.Parameters.AddWithValue("@ProgramType", UtilityCode.EncryptString(decryptedType, "ENCRYPTION_KEY_PLACEHOLDER"));
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Makes a full SMO backup of the Sk1 database to Sk1.bak in backupPath. CountBackupSets
        /// runs first and moves any existing file with backup sets out of the way. Errors raised
        /// before the try block, such as from that call, are not caught here.
        /// </summary>
        public void BackupDatabase(string backupPath)
        {
            CountBackupSets(backupPath);
            _backupError = false;
            Backup backup = new Backup();
            backup.Action = BackupActionType.Database;
            backup.Database = "Sk1";

            // The same file name is built in CountBackupSets; both must change together.
            string filePath = backupPath + "\\Sk1.bak";
            backup.Devices.AddDevice(filePath, DeviceType.File);

            backup.BackupSetName = null;
            backup.BackupSetDescription = null;
            // Initialize and FormatMedia set to false make SMO append to an existing file instead
            // of overwriting it. When CountBackupSets has renamed the old file, the backup starts
            // a new file.
            backup.Initialize = false;
            backup.ContinueAfterError = true;

            // Incremental false makes this a full backup, not a differential one.
            backup.Incremental = false;
            backup.LogTruncation = BackupTruncateLogType.Truncate;
            backup.FormatMedia = false;

            // The SMO login reuses the user ID and password from the application's connection
            // string, so the backup runs under the same SQL Server login as the rest of the data
            // access.
            SqlConnectionStringBuilder sqlStringBuilder = new SqlConnectionStringBuilder(UtilityCode.GetConnectionString());
            string userName = sqlStringBuilder.UserID;
            string password = sqlStringBuilder.Password;
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand command = new SqlCommand("sp_GetSQLServerName", connection);
                command.CommandType = CommandType.StoredProcedure;
                // The server name comes from sp_GetSQLServerName, as in GetInstanceName, and not
                // from the connection string's data source.
                string computerName = NullHandler.MyToString(command.ExecuteScalar()).Trim();

                ServerConnection sc = new ServerConnection(computerName, userName, password);
                Server s = new Server(sc);
                backup.SqlBackup(s);
            }
            catch (Exception ex)
            {
                _backupError = true;
                // Shows the inner exception when there is one, otherwise the exception itself, cut
                // to 350 characters by UtilityCode.Left.
                MessageBox.Show(UtilityCode.Left((ex.InnerException ?? ex).ToString(), 350));
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Despite its name, this renames the existing Sk1.bak when it holds at least one backup
        /// set, and does nothing when the file does not exist.
        /// </summary>
        public void CountBackupSets(string oldPath)
        {
            string backupFile = oldPath + "\\Sk1.bak";
            if (File.Exists(backupFile))
            {
                DataTable t = new DataTable();

                // RESTORE HEADERONLY returns one row for each backup set in the file, without
                // restoring anything.
                string sql = "RESTORE HEADERONLY FROM DISK = @BackupFile";
                SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
                try
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sql, connection);
                    command.Parameters.AddWithValue("@BackupFile", backupFile);
                    SqlDataReader reader = command.ExecuteReader();
                    t.Load(reader);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    connection.Close();
                }

                // If reading the header fails, t stays empty and the file keeps its name.
                // Otherwise it becomes, for example, "C:\Sk1\Sk1_<ToBinary value>.bak", so each
                // archived copy gets a distinct name.
                if (t.Rows.Count > 0)
                {
                    string fileName = oldPath + "\\Sk1_" + System.DateTime.Now.ToBinary() + ".bak";
                    File.Move(backupFile, fileName);
                }
            }
        }
        /// <summary>
        /// Stores the folder that GetBackupLocation returns.
        /// </summary>
        public void SaveBackupLocation(string location)
        {
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "UPDATE ProgramInfo SET ScheduledBackupLocation = @Location";
                SqlCommand command = new SqlCommand(sql, connection);

                command.Parameters.AddWithValue("@Location", location);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Returns the saved backup folder, or "C:\Sk1" when the stored value is empty.
        /// BackupDatabase and CountBackupSets add "\Sk1.bak" to such a folder, which gives
        /// "C:\Sk1\Sk1.bak" for the default.
        /// </summary>
        public string GetBackupLocation()
        {
            string backupLocation = "";
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT ScheduledBackupLocation FROM ProgramInfo";
                SqlCommand command = new SqlCommand(sql, connection);

                backupLocation = NullHandler.MyToString(command.ExecuteScalar());
                if (backupLocation == "")
                    backupLocation = "C:\\Sk1";

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }

            return backupLocation;
        }
        public void CreateLogin()
        {
            //create sk1backup sql Server login

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();

                // The login is created by the sp_CreateLogin procedure, and failures only show a
                // message.
                SqlCommand command = new SqlCommand("sp_CreateLogin", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Reads the flag that SetIncludeSourceInSalesReport writes; returns false if the query
        /// fails.
        /// </summary>
        public bool IncludeSourceInSalesReport()
        {
            bool include = false;

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT IncludeSourceInSalesReport FROM ProgramInfo";
                SqlCommand command = new SqlCommand(sql, connection);

                include = NullHandler.ToBool(command.ExecuteScalar());
                command.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }
            return include;
        }
        /// <summary>
        /// Reads the flag that SetPrintTitleInRetailInventory writes; returns false if the query
        /// fails.
        /// </summary>
        public bool PrintTitleInRetailInventory()
        {
            bool include = false;

            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                string sql = "SELECT PrintTitleInRetailInventory FROM ProgramInfo";
                SqlCommand command = new SqlCommand(sql, connection);

                include = NullHandler.ToBool(command.ExecuteScalar());
                command.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                connection.Close();
            }
            return include;
        }
    }
}

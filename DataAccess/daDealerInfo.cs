/*
 * Reads and writes single values about the dealership and the current user. Per-user values use
 * the Users row selected by daPrivileges.UserID, while dealer values come from DealerInfo through
 * statements that have no WHERE clause. The dealer name and address fields are encrypted with
 * UtilityCode.EncryptString when saved and decrypted with the same key string when read. Every
 * database method catches any exception and shows its message in a message box, and the getters
 * then return their starting values. GetDealerCode builds a code from the program's dealer ID and
 * runs no query of its own.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// This class has no fields, and every call opens and closes its own connection.
    /// </summary>
    public static class daDealerInfo
    {

        /// <summary>
        /// Returns the LastVehicleID of the current user, or 0 when the query throws.
        /// </summary>
        public static int GetLastVehicleID()
        {
            int id = 0;
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "SELECT LastVehicleID FROM Users WHERE UserID = @UserID";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                // daPrivileges.UserID must already hold the wanted user's ID, because it alone
                // chooses the row.
                sqlCommand.Parameters.AddWithValue("@UserID", daPrivileges.UserID);
                id = NullHandler.ToInt32(sqlCommand.ExecuteScalar());
                sqlCommand.Dispose();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return id;
        }

        /// <summary>
        /// Stores vehicleID on the current user's row only. If no row has that UserID, nothing
        /// changes, and because ExecuteNonQuery does not throw for zero rows, no message appears.
        /// </summary>
        public static void SetLastVehicleID(int vehicleID)
        {
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "UPDATE Users SET LastVehicleID = @VehicleID WHERE UserID = @UserID";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                sqlCommand.Parameters.AddWithValue("@VehicleID", vehicleID);
                sqlCommand.Parameters.AddWithValue("@UserID", daPrivileges.UserID);
                sqlCommand.ExecuteNonQuery();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Returns UtilityCode.MinDate if the query throws. Otherwise NullHandler.ToDateMin decides
        /// the result, including when LockDate is NULL or the table has no row.
        /// </summary>
        public static DateTime GetLockDate()
        {
            DateTime lockDate = UtilityCode.MinDate;
            string queryString = "SELECT LockDate FROM DealerInfo";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                lockDate = NullHandler.ToDateMin(sqlCommand.ExecuteScalar());
                sqlCommand.Dispose();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return lockDate;
        }

        public static void SetLockDate(DateTime lockDate)
        {
            // The statement has no WHERE clause, so every DealerInfo row gets this date.
            string queryString = "UPDATE DealerInfo SET LockDate = @LockDate";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                sqlCommand.Parameters.AddWithValue("@LockDate", lockDate);
                sqlCommand.ExecuteNonQuery();
                sqlCommand.Dispose();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Follows the same pattern as GetLockDate, reading ConversionDate and returning
        /// UtilityCode.MinDate on error.
        /// </summary>
        public static DateTime GetConversionDate()
        {
            DateTime conversionDate = UtilityCode.MinDate;
            string queryString = "SELECT ConversionDate FROM DealerInfo";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                conversionDate = NullHandler.ToDateMin(sqlCommand.ExecuteScalar());
                sqlCommand.Dispose();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return conversionDate;
        }


        /// <summary>
        /// Encrypts each of the five values before the UPDATE, and every DealerInfo row receives
        /// them. Phone, WebSiteAddress and VAutoDealerCode are not written here.
        /// </summary>
        public static void SaveDealerInfo(string dealerName, string dealerStreet, string dealerCity, 
            string dealerState, string dealerZip)
        {

            string queryString = @"UPDATE DealerInfo SET Name = @Name,
                            Street = @Street,
                            City = @City, 
                            State = @State,
                            Zip = @Zip";
            
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                // The key string here must match the one the Get methods pass to DecryptString, or
                // the stored text will not read back.
                sqlCommand.Parameters.AddWithValue("@Name", UtilityCode.EncryptString(dealerName, "ENCRYPTION_KEY_PLACEHOLDER"));
                sqlCommand.Parameters.AddWithValue("@Street", UtilityCode.EncryptString(dealerStreet, "ENCRYPTION_KEY_PLACEHOLDER"));
                sqlCommand.Parameters.AddWithValue("@City", UtilityCode.EncryptString(dealerCity, "ENCRYPTION_KEY_PLACEHOLDER"));
                sqlCommand.Parameters.AddWithValue("@State", UtilityCode.EncryptString(dealerState, "ENCRYPTION_KEY_PLACEHOLDER"));
                sqlCommand.Parameters.AddWithValue("@Zip", UtilityCode.EncryptString(dealerZip, "ENCRYPTION_KEY_PLACEHOLDER"));
                sqlCommand.ExecuteNonQuery();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        public static string GetDealerName()
        {
            string dealerName = ""; 
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "SELECT Name FROM DealerInfo";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                // With no DealerInfo row, ExecuteScalar returns null and the ToString call throws.
                // The catch then shows the message, and the method returns the empty string. A
                // NULL Name becomes an empty string before DecryptString sees it.
                dealerName = UtilityCode.DecryptString(sqlCommand.ExecuteScalar().ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return dealerName;
        }

        /// <summary>
        /// Follows the same pattern as GetDealerName, reading and decrypting the Street column.
        /// </summary>
        public static string GetDealerStreet()
        {
            string dealerStreet = "";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "SELECT Street FROM DealerInfo";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                dealerStreet = UtilityCode.DecryptString(sqlCommand.ExecuteScalar().ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return dealerStreet;
        }

        /// <summary>
        /// Follows the same pattern as GetDealerName, reading and decrypting the State column.
        /// </summary>
        public static string GetDealerState()
        {
            string dealerState = "";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "SELECT State FROM DealerInfo";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                dealerState = UtilityCode.DecryptString(sqlCommand.ExecuteScalar().ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return dealerState;
        }

        /// <summary>
        /// Builds one display line from three encrypted columns read in a single query. For
        /// example, Springfield, IL and 62701 become "Springfield, IL 62701".
        /// </summary>
        public static string GetDealerCityStateZip()
        {
            string dealerCity = "";
            string dealerState = "";
            string dealerZip = "";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "SELECT City, State, Zip FROM DealerInfo";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                // This uses a plain ExecuteReader, so closing the reader below leaves the
                // connection open, and the finally block closes it.
                SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                // With no row, Read returns false and the column reads below throw. The catch then
                // runs, and the method returns ", " built from the three empty strings.
                sqlDataReader.Read();
                // Each column goes through MyToString before DecryptString receives it.
                dealerCity = UtilityCode.DecryptString(NullHandler.MyToString(sqlDataReader["City"]), "ENCRYPTION_KEY_PLACEHOLDER");
                dealerState = UtilityCode.DecryptString(NullHandler.MyToString(sqlDataReader["State"]), "ENCRYPTION_KEY_PLACEHOLDER");
                dealerZip = UtilityCode.DecryptString(NullHandler.MyToString(sqlDataReader["Zip"]), "ENCRYPTION_KEY_PLACEHOLDER");
                sqlDataReader.Close();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return dealerCity + ", " + dealerState + " " + dealerZip; 
        }

        /// <summary>
        /// Follows the same pattern as GetDealerName, reading and decrypting the Phone column.
        /// </summary>
        public static string GetDealerPhone()
        {
            string dealerPhone = "";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "SELECT Phone FROM DealerInfo";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                dealerPhone = UtilityCode.DecryptString(sqlCommand.ExecuteScalar().ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return dealerPhone;
        }

        /// <summary>
        /// Follows the same pattern as GetDealerName, reading and decrypting the WebSiteAddress
        /// column.
        /// </summary>
        public static string GetDealerWebSite()
        {
            string dealerWebSite = "";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "SELECT WebSiteAddress FROM DealerInfo";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                dealerWebSite = UtilityCode.DecryptString(sqlCommand.ExecuteScalar().ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return dealerWebSite;
        }
        
        /// <summary>
        /// Unlike the other DealerInfo text fields, VAutoDealerCode is returned as stored, without
        /// decryption. With no row, the ToString call throws and the method returns the empty
        /// string.
        /// </summary>
        public static string GetVAutoDealerCode()
        {
            string dealerCode = "";
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                string queryString = "SELECT VAutoDealerCode FROM DealerInfo";
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                dealerCode = sqlCommand.ExecuteScalar().ToString();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
            return dealerCode;
        }

        /// <summary>
        /// Derives a code from the decrypted dealer ID using fixed arithmetic and a digit-to-letter
        /// swap. For example, ID 25 becomes "1025", the arithmetic gives 293352, and its third
        /// digit 3 maps to A. The result joins "29", "10", "A", "25" and "2" into "2910A252".
        /// </summary>
        public static string GetDealerCode()
        {
            daProgramInfo programInfo = new daProgramInfo();
            string dealerID = UtilityCode.DecryptString(programInfo.GetDealerID(), "ENCRYPTION_KEY_PLACEHOLDER");
            string dealerIDBeginFirst = "", dealerIDBeginSecondToLast = "";
            int dealerCode;
            // Adding 1000 gives at least four digits for any ID from 0 upward, which the two
            // Substring calls on dealerID further down need.
            int nDealerID = NullHandler.ToInt32(dealerID) + 1000;
            dealerID = nDealerID.ToString();

            // The steps below compute ((id + 4) * 2 - 7) * 143 - 9 + 68. For id 1025 that is 2051
            // * 143 + 59 = 293352.
            dealerCode = NullHandler.ToInt32(dealerID);
            dealerCode += 4;
            dealerCode *= 2;
            dealerCode -= 7;
            dealerCode *= 143;
            dealerCode -= 9;
            dealerCode += 68;
            // Takes the third digit of the computed code. For ID 0 (1000) the code is 286202, and
            // larger IDs give larger codes, so codes from 0 upward have at least six digits and
            // Substring(5) has a character to start at.
            dealerIDBeginSecondToLast = dealerCode.ToString().Substring(2, 1);
            // Each digit from 0 to 9 maps to one letter. The default branch is reached only for a
            // non-digit character, which it leaves unchanged.
            switch (dealerIDBeginSecondToLast)
            {
                case "0":
                    dealerIDBeginSecondToLast = "G";
                    break;
                case "1":
                    dealerIDBeginSecondToLast = "P";
                    break;
                case "2":
                    dealerIDBeginSecondToLast = "K";
                    break;
                case "3":
                    dealerIDBeginSecondToLast = "A";
                    break;
                case "4":
                    dealerIDBeginSecondToLast = "N";
                    break;
                case "5":
                    dealerIDBeginSecondToLast = "B";
                    break;
                case "6":
                    dealerIDBeginSecondToLast = "M";
                    break;
                case "7":
                    dealerIDBeginSecondToLast = "T";
                    break;
                case "8":
                    dealerIDBeginSecondToLast = "H";
                    break;
                case "9":
                    dealerIDBeginSecondToLast = "X";
                    break;
                default:
                    break;
            }
            // Joins the first two code digits, the first two ID digits, the letter, the next two
            // ID digits, and the code from its sixth character onward. ToUpper leaves digits and
            // the capital letters unchanged.
            return (dealerCode.ToString().Substring(0, 2) + dealerID.Substring(0, 2) +
                                        dealerIDBeginSecondToLast + dealerID.Substring(2, 2) +
                                        dealerCode.ToString().Substring(5)).ToUpper();
        }
    }
}

/*
 * Stores and reads auto insurance company rows in the AutoInsuranceCompanies table, and keeps
 * Deals rows pointing at valid companies when companies are merged or deleted. Each method opens
 * its own connection from UtilityCode.GetConnectionString, runs parameterized SQL, shows any
 * exception in a message box and returns its default value (0, false, "" or an empty table) rather
 * than throwing. The only state held between calls is the company name, which Save reads.
 * MergeCompanies moves Deals to one target company and deletes the others inside a single
 * transaction. Delete removes a company only when no Deals reference it.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public class daAutoInsuranceCompany
    {
        /// <summary>
        /// Only Save reads this field, for both insert and update, so set AutoInsuranceCompanyName
        /// before calling Save.
        /// </summary>
        private string _autoInsuranceCompanyName;

        #region Public Method
        public string AutoInsuranceCompanyName
        {
            set
            {
                _autoInsuranceCompanyName = value;
            }
            get
            {
                return _autoInsuranceCompanyName;
            }
        }

        /// <summary>
        /// A thisCompanyID of 0 inserts a new row and returns its identity; any other value updates
        /// that row's name and returns the same id. For example, Save(0) returns the new id, say
        /// 17, and a later Save(17) renames that row and returns 17. When the insert path fails, 0
        /// is returned.
        /// </summary>
        public int Save(int thisCompanyID)
        {
            int ret = 0;

            if (thisCompanyID == 0)
            {
                #region Insert New Company
                // The INSERT and SET run as one batch, so SCOPE_IDENTITY returns the identity
                // created by this INSERT in this scope and not one made by a trigger.
                string sql = @"INSERT INTO AutoInsuranceCompanies
                  (CompanyName)
                  VALUES
                  (@CompanyName)
                  SET @CompanyID = SCOPE_IDENTITY()";

                using (SqlConnection cnnCompany = new SqlConnection(UtilityCode.GetConnectionString()))
                {
                    try
                    {
                        cnnCompany.Open();

                        SqlCommand cmdCompany = new SqlCommand(sql, cnnCompany);
                        // The output parameter must be attached before ExecuteNonQuery so the
                        // server can write the new id into it; its value is read afterwards.
                        SqlParameter prmCompanyID = new SqlParameter("@CompanyID", SqlDbType.Int);
                        prmCompanyID.Direction = ParameterDirection.Output;
                        cmdCompany.Parameters.Add(prmCompanyID);

                        cmdCompany.Parameters.AddWithValue("@CompanyName", _autoInsuranceCompanyName);

                        cmdCompany.ExecuteNonQuery();

                        // If anything above throws, this line is skipped and ret stays 0.
                        ret = (int)prmCompanyID.Value;
                    }
                    catch (Exception ex)
                    {
                        // The exception is shown to the user and swallowed, so the caller only
                        // sees the 0 return.
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        cnnCompany.Close();
                    }
                }
                #endregion
            }
            else
            {
                #region Update Company
                string sql = @"UPDATE AutoInsuranceCompanies
                  SET CompanyName = @CompanyName
                  WHERE CompanyID = @CompanyID";

                using (SqlConnection cnnCompany = new SqlConnection(UtilityCode.GetConnectionString()))
                {
                    try
                    {
                        cnnCompany.Open();

                        SqlCommand cmdCompany = new SqlCommand(sql, cnnCompany);
                        cmdCompany.Parameters.AddWithValue("@CompanyID", thisCompanyID);

                        cmdCompany.Parameters.AddWithValue("@CompanyName", _autoInsuranceCompanyName);

                        cmdCompany.ExecuteNonQuery();

                        // The affected-row count is not checked; the given id is returned once the
                        // UPDATE runs without an exception.
                        ret = thisCompanyID;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        cnnCompany.Close();
                    }
                }
                #endregion
            }

            return ret;
        }

        /// <summary>
        /// Runs the same UPDATE as Save's update path but takes the name as an argument instead of
        /// reading the field. Nothing is returned, so a failure shows only as the message box.
        /// </summary>
        public void ChangeCompanyName(int companyID, string newCompanyName)
        {
            using (SqlConnection cnnCompany = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnCompany.Open();

                    string sql = @"UPDATE AutoInsuranceCompanies 
                                SET CompanyName = @CompanyName
                                WHERE CompanyID = @CompanyID";

                    SqlCommand cmdCompany = new SqlCommand(sql, cnnCompany);

                    cmdCompany.Parameters.AddWithValue("@CompanyName", newCompanyName);
                    cmdCompany.Parameters.AddWithValue("@CompanyID", companyID);

                    cmdCompany.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnnCompany.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one row has exactly this name, so a caller can check for a
        /// duplicate before saving. The match follows the database column's collation, including
        /// its case rules.
        /// </summary>
        public bool FoundCompanyName(string companyName)
        {
            bool ret = false;

            using (SqlConnection cnnCompany = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnCompany.Open();

                    string sql = @"SELECT COUNT(*) FROM AutoInsuranceCompanies
                                WHERE CompanyName = @CompanyName";

                    SqlCommand cmdCompany = new SqlCommand(sql, cnnCompany);

                    cmdCompany.Parameters.AddWithValue("@CompanyName", companyName);

                    if (NullHandler.ToInt32(cmdCompany.ExecuteScalar()) > 0)
                    {
                        ret = true;
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnnCompany.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// ExecuteScalar gives null when no row has this id, and the value passes through
        /// NullHandler.MyToString. On an exception the initial "" is returned.
        /// </summary>
        public string GetCompanyName(int thisCompanyID)
        {
            string ret = "";

            string sql = @"SELECT CompanyName FROM AutoInsuranceCompanies WHERE CompanyID = @CompanyID";

            using (SqlConnection cnnInsurance = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnInsurance.Open();

                    SqlCommand cmdInsurance = new SqlCommand(sql, cnnInsurance);
                    cmdInsurance.Parameters.AddWithValue("@CompanyID", thisCompanyID);

                    ret = NullHandler.MyToString(cmdInsurance.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnnInsurance.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// The columns are declared before the query, so callers always get a table with CompanyID
        /// and CompanyName, even when the query fails and no rows are added. Rows come back sorted
        /// by name.
        /// </summary>
        public DataTable GetCompanies()
        {
            DataTable dtbl = new DataTable();
            dtbl.Columns.Add("CompanyID", typeof(int));
            dtbl.Columns.Add("CompanyName", typeof(string));

            string sql = @"SELECT CompanyID, CompanyName FROM AutoInsuranceCompanies ORDER BY CompanyName";

            using (SqlConnection cnnInsurance = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnInsurance.Open();

                    SqlCommand cmdInsurance = new SqlCommand(sql, cnnInsurance);

                    // The reader is closed before the connection is closed in the finally block.
                    SqlDataReader dr = cmdInsurance.ExecuteReader();
                    while (dr.Read())
                    {
                        DataRow dr1 = dtbl.NewRow();
                        dr1["CompanyID"] = NullHandler.ToInt32(dr["CompanyID"]);
                        dr1["CompanyName"] = dr["CompanyName"].ToString();
                        dtbl.Rows.Add(dr1);
                    }

                    dr.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnnInsurance.Close();
                }
            }

            return dtbl;
        }

        /// <summary>
        /// When several rows share the name, ExecuteScalar returns the CompanyID of the first row
        /// the server returns, and with no ORDER BY that row is not fixed. On an exception 0 is
        /// returned.
        /// </summary>
        public int GetCompanyID(string companyName)
        {
            int ret = 0;

            #region Get Company ID
            using (SqlConnection cnnCompany = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnCompany.Open();

                    string sql = @"SELECT CompanyID FROM AutoInsuranceCompanies 
                                WHERE CompanyName = @CompanyName";

                    SqlCommand cmd = new SqlCommand(sql, cnnCompany);

                    cmd.Parameters.AddWithValue("@CompanyName", companyName);


                    ret = NullHandler.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnnCompany.Close();
                }
            }
            #endregion

            return ret;
        }

        /// <summary>
        /// Folds every company id in al into companyID. For each one, its Deals are repointed and
        /// its row is deleted. For example, companyID 3 with al {5, 9, 3} moves the deals of 5 and
        /// 9 to 3, deletes rows 5 and 9, and skips 3. Everything runs in one transaction, so a
        /// failure partway through commits nothing.
        /// </summary>
        public void MergeCompanies(int companyID, ArrayList al)
        {
            using (SqlConnection cnnCompany = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnCompany.Open();

                    #region Merge companies
                    SqlTransaction stn = cnnCompany.BeginTransaction();
                    SqlCommand cmdCompany = new SqlCommand();
                    cmdCompany.Connection = cnnCompany;
                    // @NewID keeps one value for the whole loop. @OldID is declared once and gets
                    // a new value each iteration, and the same command switches between the UPDATE
                    // and DELETE text.
                    cmdCompany.Parameters.AddWithValue("@NewID", companyID);
                    cmdCompany.Parameters.Add("@OldID", SqlDbType.Int);
                    cmdCompany.Transaction = stn;

                    try
                    {
                        for (int i = 0; i < al.Count; i++)
                        {
                            // If al contains companyID itself, that entry is skipped so the
                            // target company is never deleted.
                            if (NullHandler.ToInt32(al[i]) == companyID)
                                continue;
                            cmdCompany.Parameters["@OldID"].Value = NullHandler.ToInt32(al[i]);

                            cmdCompany.CommandText = @"UPDATE Deals SET AutoInsuranceCompanyID = @NewID 
                                            WHERE AutoInsuranceCompanyID = @OldID";
                            // Deals are repointed before the DELETE so that no Deals row still
                            // refers to the company being removed.
                            cmdCompany.ExecuteNonQuery();

                            cmdCompany.CommandText = "DELETE FROM AutoInsuranceCompanies WHERE CompanyID = @OldID";

                            cmdCompany.ExecuteNonQuery();
                        }

                        // The commit comes only after every id in al has been processed.
                        stn.Commit();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        try
                        {
                            // Rollback has its own try so that a rollback failure is shown, and
                            // the method still goes on to dispose the command and close the
                            // connection.
                            stn.Rollback();
                        }
                        catch (Exception exRollback)
                        {
                            MessageBox.Show(exRollback.Message);
                        }
                    }

                    cmdCompany.Dispose();
                    #endregion
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnnCompany.Close();
                }
            }
        }

        /// <summary>
        /// Counts the Deals rows that use the company and deletes the company only when the count
        /// is 0. It returns true only when that delete ran without an exception. For example, a
        /// company used by 2 deals returns false and stays in the table.
        /// </summary>
        public bool Delete(int companyID)
        {
            bool ret = false;
            int count = 0;

            string sql =  @"SELECT COUNT(*) FROM Deals 
                            WHERE AutoInsuranceCompanyID = @CompanyID";

            using (SqlConnection cnnCompany = new SqlConnection(UtilityCode.GetConnectionString()))
            {
                try
                {
                    cnnCompany.Open();

                    SqlCommand cmdCompany = new SqlCommand(sql, cnnCompany);
                    cmdCompany.Parameters.AddWithValue("@CompanyID", companyID);

                    count = NullHandler.ToInt32(cmdCompany.ExecuteScalar());

                    if (count == 0)
                    {
                        sql = "DELETE FROM AutoInsuranceCompanies WHERE CompanyID = @CompanyID";
                         // The DELETE gets a new command on the same open connection, with its own
                         // @CompanyID parameter.
                         cmdCompany = new SqlCommand(sql, cnnCompany);
                         cmdCompany.Parameters.AddWithValue("@CompanyID", companyID);
                         cmdCompany.ExecuteNonQuery();
                         ret = true;
                    }          
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    cnnCompany.Close();
                }
            }

            return ret;
        }
        #endregion
    }
}

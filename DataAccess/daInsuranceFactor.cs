/*
 * Reads and updates rows of the InsuranceFactors table, where each row is keyed by a state set, an
 * insurance type and a term and carries a single and a joint factor. The list methods fill
 * DataTables for pickers and grids, and GetLifeFactor and GetDisabilityFactor each return one
 * factor as a fraction for a chosen coverage. SaveThisFactor writes an edited value back to one
 * named column of one row. Every method opens its own connection, apart from GetLifeFactor, which
 * goes through the daBase connection helpers.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Pelbeza;

namespace DataAccess
{
	/// <summary>
	/// Holds no state between calls, so its methods can be called in any order.
	/// </summary>
	public class daInsuranceFactor : daBase
    {
        //*************************************************************************************
        //  METHOD:  	GetInsuranceFactorSets
        //  PURPOSE:	Gets list of InsuranceFactor set names.
        //  PARAMETERS: none
        //  
        //  RETURNS: 	table
        //*************************************************************************************
        public DataTable GetInsuranceFactorSets()
        {
            // The single column is added by hand because rows are copied one by one from the
            // reader and not loaded from its schema.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("StateSet");
            // DISTINCT with ORDER BY gives each state set once, in sorted order, for use as the
            // stateSet argument of the other methods.
            string selectClause = @"SELECT DISTINCT StateSet FROM InsuranceFactors ORDER BY StateSet";
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(selectClause, connection);
                // CloseConnection makes closing the reader close the connection too, and the
                // finally block closes it again in any case.
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    DataRow dataRow = dataTable.NewRow();
                    dataRow["StateSet"] = dr["StateSet"];
                    dataTable.Rows.Add(dataRow);
                }

            }
            catch
            {

            }
            finally
            {
                connection.Close();
            }
            return dataTable;
        }

        //*************************************************************************************
        //  METHOD:  	GetInsuranceFactors
        //  PURPOSE:	Gets list of InsuranceFactors.
        //  PARAMETERS: none
        //  
        //  RETURNS: 	table
        //*************************************************************************************
        public DataTable GetInsuranceFactors()
        {
            DataTable dataTable = new DataTable();
            // Rows whose SingleFactor is zero are left out, and the sort by set, type and term
            // groups rows for display.
            string selectClause = @"SELECT * FROM InsuranceFactors 
                            WHERE SingleFactor <>0
                            ORDER BY StateSet, InsuranceType, Term";
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(selectClause, connection);
                SqlDataReader dr = cmd.ExecuteReader();
                // Load takes its columns from the reader's schema, so the table has every column
                // of InsuranceFactors.
                dataTable.Load(dr);
                dr.Close();

            }
            catch (Exception exc)
            {
                // On failure the user sees the message and the caller still gets the table, which
                // may be empty or partly filled.
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return dataTable;
        }
        //*************************************************************************************
        //  METHOD:  	GetInsuranceFactors
        //  PURPOSE:	Gets list of InsuranceFactors for a InsuranceFactor set.
        //  PARAMETERS: stateSet
        //  
        //  RETURNS: 	table
        //*************************************************************************************
        public DataTable GetInsuranceFactors(string stateSet)
        {
            DataTable dataTable = new DataTable();
            // Same filter and order as the overload with no argument, narrowed to one state set
            // passed as a parameter.
            string selectClause = @"SELECT * FROM InsuranceFactors 
                            WHERE StateSet = @StateSet
                            AND SingleFactor <>0                            
                            ORDER BY StateSet, InsuranceType, Term";


            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(selectClause, connection);
                cmd.Parameters.AddWithValue("@StateSet", stateSet);
                SqlDataReader dr = cmd.ExecuteReader();
                dataTable.Load(dr);
                dr.Close();

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return dataTable;
        }
        //*************************************************************************************
        //  METHOD:  	GetLifeInsuranceTypes
        //  PURPOSE:	Gets list of life insurance types.
        //  PARAMETERS: none
        //  
        //  RETURNS: 	table
        //*************************************************************************************
        public DataTable GetLifeInsuranceTypes()
        {
            DataTable distinctRows = new DataTable();
            distinctRows.Columns.Add("InsuranceType");
            // The LIKE pattern matches any type containing Life anywhere in its name, not only at
            // the start.
            string selectClause = @"SELECT DISTINCT InsuranceType FROM InsuranceFactors WHERE InsuranceType LIKE '%Life%' 
                                    ORDER BY InsuranceType";
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(selectClause, connection);
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    DataRow drNew = distinctRows.NewRow();
                    drNew["InsuranceType"] = dr["InsuranceType"];
                    distinctRows.Rows.Add(drNew);
                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return distinctRows;
        }

        //*************************************************************************************
        //  METHOD:  	GetDisabilityInsuranceTypes
        //  PURPOSE:	Gets list of disability insurance types.
        //  PARAMETERS: none
        //  
        //  RETURNS: 	table
        //*************************************************************************************
        public DataTable GetDisabilityInsuranceTypes()
        {
            DataTable distinctRows = new DataTable();
            distinctRows.Columns.Add("InsuranceType");
            // Same as GetLifeInsuranceTypes but matching types that contain Disability anywhere in
            // their name.
            string selectClause = @"SELECT DISTINCT InsuranceType FROM InsuranceFactors WHERE InsuranceType LIKE '%Disability%' 
                                    ORDER BY InsuranceType";
            SqlConnection connection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(selectClause, connection);
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    DataRow drNew = distinctRows.NewRow();
                    drNew["InsuranceType"] = dr["InsuranceType"];
                    distinctRows.Rows.Add(drNew);
                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return distinctRows;
        }

        //********************************************************************************************
        //      METHOD:         GetLifeFactor
        //      DESCRIPTION:    Gets a life factor from the database.
        //      PARAMETERS:     stateSet, lifeInsuranceType, lifeTerm
        //******************************************************************************************
        public double GetLifeFactor(string stateSet, string lifeInsuranceType, double lifeTerm, string creditInsuranceCoverage, double loanTerm, double periodicRate, double presentValueOfAnnuityOfTerm)
        {
            double factor = 0;

            string selectClause;
            // The first character of the coverage code picks the column: "1" reads SingleFactor
            // and any other character reads JointFactor.
            if (UtilityCode.Left(creditInsuranceCoverage, 1) == "1")
            {
                selectClause = @"SELECT SingleFactor FROM InsuranceFactors WHERE 
                         StateSet = @StateSet AND
                         InsuranceType = @LifeInsuranceType AND
                         Term = @LifeTerm";
            }
            else
            {
                selectClause = @"SELECT JointFactor FROM InsuranceFactors WHERE 
                         StateSet = @StateSet AND
                           InsuranceType = @LifeInsuranceType AND
                           Term = @LifeTerm";
            }

            // Connection handling goes through daBase, and there is no try block here, so a
            // database error reaches the caller.
            SqlConnection connection = base.GetConnection();
            SqlCommand cmd = new SqlCommand(selectClause, connection);
            cmd.Parameters.AddWithValue("@StateSet", stateSet);
            cmd.Parameters.AddWithValue("@LifeInsuranceType", lifeInsuranceType);
            cmd.Parameters.AddWithValue("@LifeTerm", lifeTerm);
            // The stored factor is divided by 100, so a stored 0.65 comes back as 0.0065.
            factor = NullHandler.ToDouble(cmd.ExecuteScalar()) / 100;
            base.CloseConnection();
            return (double)factor;

        }

        //********************************************************************************************
        //      METHOD:         GetDisabilityFactor
        //      DESCRIPTION:    Gets a disability factor from the InsuranceFactors database.
        //      PARAMETERS:     creditInsuranceCoverage, disabilityInsuranceTerm, creditInsuranceFactorsSet, disabilityInsuranceType
        //******************************************************************************************
        public double GetDisabilityFactor(double periodicRate, double presentValue, string creditInsuranceCoverage, double loanterm, double disabilityInsuranceTerm, string creditInsuranceFactorsSet, string disabilityInsuranceType)
        {
            //Disability Factor lookup   
            double disabilityFactor = 0;
            // Multiplier applied to the disability factor when the coverage code ends in "2".
            double increasingFactor = 1.75;
            string sqlString;

            // Unlike GetLifeFactor, this reads the last character of the coverage code, so in a
            // two-character code the first character drives the life lookup and the last drives
            // the disability lookup.
            if (UtilityCode.Right(creditInsuranceCoverage, 1) == "1")
            {
                sqlString = @"SELECT SingleFactor FROM InsuranceFactors WHERE 
                         StateSet = @StateSet AND
                         InsuranceType = @DisabilityInsuranceType AND
                         Term = @DisabilityTerm";
            }
            else
            {
                sqlString = @"SELECT JointFactor FROM InsuranceFactors WHERE 
                         StateSet = @StateSet AND
                           InsuranceType = @DisabilityInsuranceType AND
                           Term = @DisabilityTerm";

            }

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sqlString, conn);

                cmd.Parameters.AddWithValue("@StateSet", creditInsuranceFactorsSet);
                cmd.Parameters.AddWithValue("@DisabilityInsuranceType", disabilityInsuranceType);
                cmd.Parameters.AddWithValue("@DisabilityTerm", disabilityInsuranceTerm);

                SqlDataReader dr = cmd.ExecuteReader();
                // Only the first matching row is used.
                if (dr.Read())
                {
                    // Scaled like the life factor, then raised for code "2": a stored 2.0 becomes
                    // 0.02 and then 0.035 after the 1.75 multiplier.
                    disabilityFactor = NullHandler.ToDouble(dr[0]) / 100;
                    if (UtilityCode.Right(creditInsuranceCoverage, 1) == "2")
                    {
                        disabilityFactor *= increasingFactor;
                    }
                }
                else
                {
                    //If Term is beyond the Disability Factor table, always return a zero
                    disabilityFactor = 0;
                }
            }

            catch (Exception exc)
            {
                // After an error the factor returned is whatever was set before the failure,
                // usually 0.
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }



            return (double)disabilityFactor;
        }
        //********************************************************************************************
        //      METHOD:         SaveThisFactor
        //      DESCRIPTION:    Saves a factor value to the InsuranceFactors table.
        //      PARAMETERS:     
        //******************************************************************************************
        public void SaveThisFactor(int factorID, string factorName, decimal value)
        {

            SqlConnection conn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                // QuoteIdentifier wraps factorName in brackets and doubles any closing bracket
                // inside it, so the name can only select a column and the value still travels as a
                // parameter.
                string sql = "UPDATE InsuranceFactors SET " + new SqlCommandBuilder().QuoteIdentifier(factorName) + " = @Value WHERE FactorID = @FactorID";
                SqlCommand cmd = new SqlCommand(sql, conn);
                // FactorID picks the single row, and only the named column is changed.
                cmd.Parameters.AddWithValue("@FactorID", factorID);
                cmd.Parameters.AddWithValue("@Value", value);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception exc)
            {
                // Errors are reported to the user and not rethrown, so the caller cannot tell
                // whether the update took place.
                MessageBox.Show(exc.Message);
            }
            finally
            {
                conn.Close();
            }
        }
		
	}
}

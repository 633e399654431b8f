/*
 * Holds the deal default settings in static fields and moves them between those fields and the
 * DealDefaults table. GetNewDealDefaults fills every field from one joined query, and
 * GetCommissionVariables refreshes only the three commission fields. The Update and Set methods
 * write groups of the current field values back, so callers assign the properties first and save
 * afterwards. The properties and the load and save methods all share the same static fields, with
 * no locking. The other lookups read a formula's jurisdiction or description, or the house
 * financed year length, directly from the database without changing any field.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// Static, so one set of defaults is shared by the whole process. Until a load method runs or a
    /// setter is called, the values stay at the type defaults: 0, false or null.
    /// </summary>
    public static class daDealDefaults
    {
        /// <summary>
        /// Each property reads and writes its backing field below and nothing else. Setting one
        /// changes only memory, and the table changes only when a write method that includes that
        /// field runs.
        /// </summary>
        public static string  LifeDisabilityFactorsSet { get { return _lifeDisabilityFactorsSet; }
                                                         set { _lifeDisabilityFactorsSet = value; }}
        public static int     ExtendedWarrantyCompanyID { get { return _extendedWarrantyCompanyID; }
                                                          set { _extendedWarrantyCompanyID = value; } }
        public static int     LifeDisabilityCompanyID { get { return _lifeDisabilityCompanyID; } 
                                                        set { _lifeDisabilityCompanyID = value; } }
        public static int     OtherInsuranceCompanyID { get { return _otherInsuranceCompanyID; }
                                                        set { _otherInsuranceCompanyID = value; } }
        public static string  LifeInsuranceType { get { return _lifeInsuranceType; }
                                                  set { _lifeInsuranceType = value; } }
        public static string  DisabilityInsuranceType { get { return _disabilityInsuranceType; }
                                                        set { _disabilityInsuranceType = value; } }
        public static int     GapInsuranceCompanyID { get { return _gapInsuranceCompanyID; }
                                                      set { _gapInsuranceCompanyID = value; } }
        public static int     BankID { get { return _bankID; }
                                       set { _bankID = value; } }
        public static decimal StateTaxPercentage { get { return _stateTaxPercentage; }
                                                   set { _stateTaxPercentage = value; } }
        public static decimal LocalTaxPercentage { get { return _localTaxPercentage; }
                                                   set { _localTaxPercentage = value; } }
        public static string  SalesTaxJurisdiction { get { return _salesTaxJurisdiction; }
                                                     set { _salesTaxJurisdiction = value; } }
        /// <summary>
        /// Description and jurisdiction are filled from the SalesTaxFormulas join when loading, but
        /// no save method here writes them back.
        /// </summary>
        public static string SalesTaxFormulaDescription { get { return _salesTaxFormulaDescription; }
                                                          set { _salesTaxFormulaDescription = value; } }
        public static int     SalesTaxFormulaID { get { return _salesTaxFormulaID; }
                                                  set { _salesTaxFormulaID = value; } }
        public static bool    ZeroOutSalesTaxInQuickQuote { get { return _zeroOutSalesTaxInQuickQuote; }
                                                            set { _zeroOutSalesTaxInQuickQuote = value; } }
        public static double  FrontCommissionPercentageLife { get { return _frontCommissionPercentageLife; }
                                                              set { _frontCommissionPercentageLife = value; } }
        public static double  FrontCommissionPercentageDisability { get { return _frontCommissionPercentageDisability; }
                                                                    set { _frontCommissionPercentageDisability = value; } }
        public static double  BankFinancedDaysToFirstPayment { get { return _bankFinancedDaysToFirstPayment; }
                                                               set { _bankFinancedDaysToFirstPayment = value; }}
        public static double  HouseFinancedDaysToFirstPayment { get { return _houseFinancedDaysToFirstPayment; } 
                                                                set { _houseFinancedDaysToFirstPayment = value; } }
        public static string  HouseFinancedCompoundingPeriod { get { return _houseFinancedCompoundingPeriod; } 
                                                               set { _houseFinancedCompoundingPeriod = value; } }
        public static double  HouseFinancedPaymentsPerYear { get { return _houseFinancedPaymentsPerYear; } 
                                                             set { _houseFinancedPaymentsPerYear = value; } }
        public static double  HouseFinancedYearLengthInDays { get { return _houseFinancedYearLengthInDays; } 
                                                              set { _houseFinancedYearLengthInDays = value; } }
        public static double  HouseFinancedPrepaidFinanceCharge { get { return _houseFinancedPrepaidFinanceCharge; } 
                                                                  set { _houseFinancedPrepaidFinanceCharge = value; } }
        /// <summary>
        /// The three commission values can be loaded with all the other defaults or on their own
        /// through GetCommissionVariables, and SetCommissionVariables saves them.
        /// </summary>
        public static decimal CommissionVehicleProfitPercentage { get => _commissionVehicleProfitPercentage; set => _commissionVehicleProfitPercentage = value; }
        public static decimal CommissionPack { get => _commissionPack; set => _commissionPack = value; }
        public static decimal CommissionFlat { get => _commissionFlat; set => _commissionFlat = value; }

        #region Member variables
        /// <summary>
        /// The load and save methods read and write these fields directly, without going through
        /// the properties above.
        /// </summary>
        private static string  _lifeDisabilityFactorsSet;
        private static int     _extendedWarrantyCompanyID;
        private static int     _lifeDisabilityCompanyID;
        private static int     _otherInsuranceCompanyID;
        private static string  _lifeInsuranceType;
        private static string  _disabilityInsuranceType;
        private static int     _gapInsuranceCompanyID;
        private static int     _bankID;
        private static decimal _stateTaxPercentage;
        private static decimal _localTaxPercentage;
        private static string  _salesTaxJurisdiction;
        private static int     _salesTaxFormulaID;
        private static string _salesTaxFormulaDescription;
        private static bool    _zeroOutSalesTaxInQuickQuote;
        private static double  _frontCommissionPercentageLife;
        private static double  _frontCommissionPercentageDisability;

        /// <summary>
        /// The bank financed group has this one field, which UpdateBankFinancingSettings saves on
        /// its own.
        /// </summary>
        private static double  _bankFinancedDaysToFirstPayment;

        /// <summary>
        /// GetNewDealDefaults loads these five house financed fields, and
        /// UpdateHouseFinancingSettings saves all five together.
        /// </summary>
        private static double  _houseFinancedDaysToFirstPayment;
        private static string  _houseFinancedCompoundingPeriod;
        private static double  _houseFinancedPaymentsPerYear;
        private static double  _houseFinancedYearLengthInDays;
        private static double  _houseFinancedPrepaidFinanceCharge;

        /// <summary>
        /// GetNewDealDefaults and GetCommissionVariables both load these, and
        /// SetCommissionVariables saves them.
        /// </summary>
        private static decimal _commissionVehicleProfitPercentage;
        private static decimal _commissionPack;
        private static decimal _commissionFlat;
        #endregion

        #region Methods
        /// <summary>
        /// Loads every default from DealDefaults into the static fields. There is no try/catch
        /// here, so a failed open or query throws to the caller instead of showing a message box as
        /// most other methods in this class do.
        /// </summary>
        public static void GetNewDealDefaults()
        {
            // The LEFT OUTER JOIN keeps the DealDefaults row even when its SalesTaxFormulaID
            // matches no formula. In that case the two aliased formula columns come back as
            // DBNull.
            string queryString = @"SELECT ExtendedWarrantyCompanyID, GapInsuranceCompanyID,
                            LifeDisabilityCompanyID, OtherInsuranceCompanyID,
                            LifeDisabilityFactorsSet, LifeInsuranceType, 
                            DisabilityInsuranceType, GapInsuranceCompanyID,
                            BankID, StateTaxPercentage, LocalTaxPercentage,
                            SalesTaxFormulaID,     
                            SalesTaxFormulas.Jurisdiction AS SalesTaxJurisdiction, 
                            SalesTaxFormulas.Description AS SalesTaxFormulaDescription, 
                            ZeroOutSalesTaxInQuickQuote,
                            FrontCommissionPercentageLife,
                            FrontCommissionPercentageDisability, 
                            BankFinancedDaysToFirstPayment,
                            HouseFinancedDaysToFirstPayment,
                            HouseFinancedCompoundingPeriod,
                            HouseFinancedPaymentsPerYear,
                            HouseFinancedYearLengthInDays, 
                            HouseFinancedPrepaidFinanceCharge,
                            CommissionVehicleProfitPercentage, CommissionPack, CommissionFlat
                            FROM DealDefaults
                            LEFT OUTER JOIN SalesTaxFormulas 
                            ON DealDefaults.SalesTaxFormulaID = SalesTaxFormulas.FormulaID";

            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            sqlConnection.Open();
            SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
            // CloseConnection ties the connection to the reader, so closing the reader at the end
            // also closes the connection opened above.
            SqlDataReader sqlDataReader = sqlCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);

            // Each row returned overwrites all the fields, so with several rows the last one wins.
            // With no rows, every field keeps the value it had before the call.
            while (sqlDataReader.Read())
            {
                _extendedWarrantyCompanyID = NullHandler.ToInt32(sqlDataReader["ExtendedWarrantyCompanyID"]);
                _gapInsuranceCompanyID = NullHandler.ToInt32(sqlDataReader["GapInsuranceCompanyID"]);
                _lifeDisabilityCompanyID = NullHandler.ToInt32(sqlDataReader["LifeDisabilityCompanyID"]);
                _otherInsuranceCompanyID = NullHandler.ToInt32(sqlDataReader["OtherInsuranceCompanyID"]);
                // String columns use ToString directly, so a DBNull value becomes an empty string
                // rather than null.
                _lifeDisabilityFactorsSet = sqlDataReader["LifeDisabilityFactorsSet"].ToString();
                _lifeInsuranceType = sqlDataReader["LifeInsuranceType"].ToString();
                _disabilityInsuranceType = sqlDataReader["DisabilityInsurancetype"].ToString();
                _gapInsuranceCompanyID = NullHandler.ToInt32(sqlDataReader["GapInsuranceCompanyID"]);
                _bankID = NullHandler.ToInt32(sqlDataReader["BankID"]);
                _stateTaxPercentage = NullHandler.ToDecimal(sqlDataReader["StateTaxPercentage"]);
                _localTaxPercentage = NullHandler.ToDecimal(sqlDataReader["LocalTaxPercentage"]);                
                _salesTaxFormulaID = NullHandler.ToInt32(sqlDataReader["SalesTaxFormulaID"]);
                // When the join found no formula, this and the description below become empty
                // strings.
                _salesTaxJurisdiction = sqlDataReader["SalesTaxJurisdiction"].ToString();
                _salesTaxFormulaDescription = sqlDataReader["SalesTaxFormulaDescription"].ToString();
                _zeroOutSalesTaxInQuickQuote = NullHandler.ToBool(sqlDataReader["ZeroOutSalesTaxInQuickQuote"]);
                _frontCommissionPercentageLife = NullHandler.ToDouble(sqlDataReader["FrontCommissionPercentageLife"]);
                _frontCommissionPercentageDisability = NullHandler.ToDouble(sqlDataReader["FrontCommissionPercentageDisability"]);
                _bankFinancedDaysToFirstPayment = NullHandler.ToDouble(sqlDataReader["BankFinancedDaysToFirstPayment"]);
                _houseFinancedDaysToFirstPayment = NullHandler.ToDouble(sqlDataReader["HouseFinancedDaysToFirstPayment"]);
                _houseFinancedCompoundingPeriod = sqlDataReader["HouseFinancedCompoundingPeriod"].ToString();
                _houseFinancedPaymentsPerYear = NullHandler.ToDouble(sqlDataReader["HouseFinancedPaymentsPerYear"]);
                _houseFinancedYearLengthInDays = NullHandler.ToDouble(sqlDataReader["HouseFinancedYearLengthInDays"]);
                _houseFinancedPrepaidFinanceCharge = NullHandler.ToDouble(sqlDataReader["HouseFinancedPrepaidFinanceCharge"]);
                _commissionVehicleProfitPercentage = NullHandler.ToDecimal(sqlDataReader["CommissionVehicleProfitPercentage"]);
                _commissionPack = NullHandler.ToDecimal(sqlDataReader["CommissionPack"]);
                _commissionFlat = NullHandler.ToDecimal(sqlDataReader["CommissionFlat"]);
            }
            // This line is reached only when every read succeeded. It closes the reader and,
            // through CloseConnection, the connection as well.
            sqlDataReader.Close();
        }

        /// <summary>
        /// Reloads just the three commission fields from DealDefaults and leaves every other field
        /// untouched. Like GetNewDealDefaults, it lets exceptions reach the caller.
        /// </summary>
        public static void GetCommissionVariables()
        {
            string queryString = @"SELECT CommissionVehicleProfitPercentage, CommissionPack, CommissionFlat
                            FROM DealDefaults";

            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            sqlConnection.Open();
            SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
            // As in GetNewDealDefaults, closing the reader at the end also closes the connection.
            SqlDataReader sqlDataReader = sqlCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);

            // The last row read wins here too, and with no rows the three fields keep their
            // previous values.
            while (sqlDataReader.Read())
            {
                _commissionVehicleProfitPercentage = NullHandler.ToDecimal(sqlDataReader["CommissionVehicleProfitPercentage"]);
                _commissionPack = NullHandler.ToDecimal(sqlDataReader["CommissionPack"]);
                _commissionFlat = NullHandler.ToDecimal(sqlDataReader["CommissionFlat"]);
            }
            sqlDataReader.Close();
        }

        /// <summary>
        /// The query reads the formula with the given formula ID. ExecuteScalar
        /// returns the first column of the first row, or null when there is no match, which
        /// MyToString turns into the initial empty result.
        /// </summary>
        public static string GetSalesTaxJurisdiction(int formulaID)
        {
            string jurisdiction = "";
            string queryString = @"SELECT sf.Jurisdiction
                            FROM SalesTaxFormulas sf
                            WHERE sf.FormulaID = @FormulaID";

            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            // A failure in the open or the query is shown in a message box, and the method returns
            // the initial empty string instead of throwing.
            try
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                // The formula ID is sent as a parameter, not written into the SQL text.
                sqlCommand.Parameters.AddWithValue("@FormulaID", formulaID);
                jurisdiction = NullHandler.MyToString(sqlCommand.ExecuteScalar());
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                // Closing in finally releases the connection whether or not the query threw.
                sqlConnection.Close();
            }

            return jurisdiction;
        }

        /// <summary>
        /// Follows the same pattern as GetSalesTaxJurisdiction but reads the Description column. A
        /// query error returns the initial empty string, and a missing formula returns whatever
        /// MyToString gives for null.
        /// </summary>
        public static string GetSalesTaxFormulaDescription(int formulaID)
        {
            string description = "";
            string queryString = @"SELECT sf.Description
                            FROM SalesTaxFormulas sf
                            WHERE sf.FormulaID = @FormulaID";

            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                sqlCommand.Parameters.AddWithValue("@FormulaID", formulaID);
                description = NullHandler.MyToString(sqlCommand.ExecuteScalar());
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }

            return description;
        }
        /// <summary>
        /// Reads the year length directly from DealDefaults and returns it without updating
        /// _houseFinancedYearLengthInDays.
        /// </summary>
        public static double GetHouseFinancedYearLengthInDays()
        {
            double houseFinancedYearLengthInDays = 365.0;

            string queryString = "SELECT HouseFinancedYearLengthInDays FROM DealDefaults";

            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                // ExecuteScalar takes the first column of the first row returned, so with several
                // DealDefaults rows only that first row counts.
                houseFinancedYearLengthInDays = NullHandler.ToDouble(sqlCommand.ExecuteScalar());
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }

            return houseFinancedYearLengthInDays;
        }

        /// <summary>
        /// Saves the five house financed fields from memory, so set the properties before calling.
        /// The UPDATE has no WHERE clause, so every DealDefaults row receives these values.
        /// </summary>
        public static void UpdateHouseFinancingSettings()
        {
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();
                string queryString = @"UPDATE DealDefaults SET 
                                HouseFinancedDaysToFirstPayment = @DaysToFirstPayment, 
                                HouseFinancedCompoundingPeriod = @CompoundingPeriod,
                                HouseFinancedPaymentsPerYear = @PaymentsPerYear,
                                HouseFinancedYearLengthInDays = @YearLengthInDays,
                                HouseFinancedPrepaidFinanceCharge = @PrepaidFinanceCharge";

                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);

                // Each parameter takes the field's current value at the moment of the call, not a
                // value passed in.
                sqlCommand.Parameters.AddWithValue("@DaysToFirstPayment", _houseFinancedDaysToFirstPayment);
                sqlCommand.Parameters.AddWithValue("@CompoundingPeriod", _houseFinancedCompoundingPeriod);
                sqlCommand.Parameters.AddWithValue("@PaymentsPerYear", _houseFinancedPaymentsPerYear);
                sqlCommand.Parameters.AddWithValue("@YearLengthInDays", _houseFinancedYearLengthInDays);
                sqlCommand.Parameters.AddWithValue("@PrepaidFinanceCharge", _houseFinancedPrepaidFinanceCharge);

                sqlCommand.ExecuteNonQuery();
                sqlCommand.Dispose();
            }
            catch (Exception err)
            {
                // Failures are shown to the user and not rethrown, so the caller gets no signal
                // about whether the save took place.
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Saves only _bankFinancedDaysToFirstPayment, and again every DealDefaults row receives
        /// it.
        /// </summary>
        public static void UpdateBankFinancingSettings()
        {
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();
                string queryString = @"UPDATE DealDefaults SET 
                                BankFinancedDaysToFirstPayment = @DaysToFirstPayment";

                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);

                sqlCommand.Parameters.AddWithValue("@DaysToFirstPayment", _bankFinancedDaysToFirstPayment);
                
                sqlCommand.ExecuteNonQuery();
                sqlCommand.Dispose();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Saves the formula ID, both tax percentages and the quick quote flag to every
        /// DealDefaults row. The formula's jurisdiction and description are stored in
        /// SalesTaxFormulas and are not written here. After changing SalesTaxFormulaID,
        /// GetSalesTaxJurisdiction and GetSalesTaxFormulaDescription can fetch the matching text.
        /// </summary>
        public static void UpdateSalesTaxSettings()
        {
            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();
                string queryString = @"UPDATE DealDefaults SET
                                SalesTaxFormulaID = @SalesTaxFormulaID,
                                StateTaxPercentage = @StateTaxPercentage,
                                LocalTaxPercentage = @LocalTaxPercentage,
                                ZeroOutSalesTaxInQuickQuote = @ZeroOutSalesTaxInQuickQuote";

                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);

                sqlCommand.Parameters.AddWithValue("@SalesTaxFormulaID", _salesTaxFormulaID);
                sqlCommand.Parameters.AddWithValue("@SalesTaxFormulaDescription", _salesTaxFormulaDescription);
                sqlCommand.Parameters.AddWithValue("@StateTaxPercentage", _stateTaxPercentage);
                sqlCommand.Parameters.AddWithValue("@LocalTaxPercentage", _localTaxPercentage);
                sqlCommand.Parameters.AddWithValue("@ZeroOutSalesTaxInQuickQuote", _zeroOutSalesTaxInQuickQuote);

                sqlCommand.ExecuteNonQuery();
                sqlCommand.Dispose();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Writes the three commission fields from memory to every DealDefaults row, and
        /// GetCommissionVariables reads them back. Errors are shown in a message box and not
        /// rethrown.
        /// </summary>
        public static void SetCommissionVariables()
        {
            string queryString = @"UPDATE DealDefaults SET CommissionVehicleProfitPercentage = @ProfitPercentage, 
                                    CommissionPack = @Pack, CommissionFlat = @Flat";

            SqlConnection sqlConnection = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sqlConnection.Open();
                SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);

                sqlCommand.Parameters.AddWithValue("@ProfitPercentage", _commissionVehicleProfitPercentage);
                sqlCommand.Parameters.AddWithValue("@Pack", _commissionPack);
                sqlCommand.Parameters.AddWithValue("@Flat", _commissionFlat);

                sqlCommand.ExecuteNonQuery();
                sqlCommand.Dispose();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sqlConnection.Close();
            }
        }
        #endregion
    }
}

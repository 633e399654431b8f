/*
 * Maps one row of the Quotes table onto an object and moves it to and from SQL Server, along with
 * a few queries over all the quotes for one vehicle. A caller sets the properties and calls
 * SaveQuote, which inserts when given ID 0 and returns the new identity, or otherwise updates the
 * row with the given ID; either LoadQuote overload fills the same fields back from a row. The
 * other methods work by vehicle ID: they list quotes or distinct customer names as fixed-width
 * display strings, delete every quote, or check whether a vehicle, salesman and customer
 * combination already exists. Every database method opens and closes its own connection and shows
 * any exception in a message box instead of throwing it, so after a failure the caller simply gets
 * the method's default result.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    /// <summary>
    /// Holds every column of a quote as a private field with a matching pass-through property.
    /// These fields are the only state the save and load methods share. Adding a column therefore
    /// means adding a field and a property, editing both SQL statements in SaveQuote and both of
    /// their parameter lists, and adding the read in both LoadQuote overloads.
    /// </summary>
    public class daQuote
    {
        /// <summary>
        /// Only the load methods set this field. SaveQuote does not read it, because it takes the
        /// row ID as an argument, and does not set it after an insert, so callers must keep the
        /// returned identity themselves.
        /// </summary>
        private int _quoteID;
        private int _vehicleID;
        private int _salesmanID;
        /// <summary>
        /// Together with the vehicle ID and salesman ID, this forms the lookup key used by the
        /// three-argument LoadQuote and by IsNewQuote.
        /// </summary>
        private string _customerName;
        private int _bankID;
        /// <summary>
        /// This field and the days-to-first-payment field use narrow integer types. The loads read
        /// them with the matching NullHandler.ToByte and ToInt16 calls, so widening the columns
        /// means changing these types and those calls together.
        /// </summary>
        private byte _financeType;
        /// <summary>
        /// DateTime.MinValue marks a missing delivery or loan date. SaveQuote writes NULL in place
        /// of a date equal to MinValue.
        /// </summary>
        private DateTime _deliveryDate;
        private DateTime _loanDate;
        private double _amountFinanced;
        private double _financeCharge;
        private Int16 _daysToFirstPayment;
        private double _nominalRate;
        private double _effectiveRate;
        private double _prepaidFinanceCharge;
        private double _vsi;
        private double _loanTerm;
        private double _lifeInsuranceTerm;
        private double _disabilityInsuranceTerm;
        private double _paymentsPerYear;
        private double _yearLengthInDays;
        private string _lifeDisabilityCoverage;
        private string _salesTaxJurisdiction;
        private string _salesTaxFormulaDescription;
        private int _salesTaxFormulaID;
        private double _stateTaxPercentage;
        private double _localTaxPercentage;
        private int _plateType;
        private string _lifeInsuranceType;
        private string _disabilityInsuranceType;
        private string _lifeDisabilityFactorsSet;
        private double _salesPrice;
        private double _extendedWarranty;
        private double _salesTax;
        private double _rebate;
        private double _cashDown;
        private double _tradeAllowance;
        private double _totalACV;
        private double _payoff;
        /// <summary>
        /// The three-argument LoadQuote replaces the stored value with 6 whenever the loaded sales
        /// price is 0. LoadQuote(int) always keeps the stored value.
        /// </summary>
        private int _feeSetID;
        private string _notes;
        private double _payment;
        private double _lifeInsurancePremium;
        private double _disabilityInsurancePremium;
        private double _gapInsurancePremium;
        private double _otherInsurancePremium;
        private double _otherTax1;
        private double _dueOnDelivery;

        /// <summary>
        /// These are plain get/set wrappers with no validation or conversion. Values are only
        /// converted when SaveQuote turns them into parameters or a load reads them through
        /// NullHandler.
        /// </summary>
        public int QuoteID { get { return _quoteID; } set { _quoteID = value; } }
        public int VehicleID { get { return _vehicleID; } set { _vehicleID = value; } }
        public int SalesmanID { get { return _salesmanID; } set { _salesmanID = value; } }
        public string CustomerName { get { return _customerName; } set { _customerName = value; } }
        public int BankID { get { return _bankID; } set { _bankID = value; } }
        public byte FinanceType { get { return _financeType; } set { _financeType = value; } }
        public DateTime DeliveryDate { get { return _deliveryDate; } set { _deliveryDate= value; } }
        public DateTime LoanDate { get { return _loanDate; } set { _loanDate = value; } }
        public double AmountFinanced { get { return _amountFinanced; } set { _amountFinanced = value; } }
        public double FinanceCharge { get { return _financeCharge; } set { _financeCharge = value; } }
        public Int16 DaysToFirstPayment { get { return _daysToFirstPayment; } set { _daysToFirstPayment = value; } }
        public double NominalRate { get { return _nominalRate; } set { _nominalRate = value; } }
        public double EffectiveRate { get { return _effectiveRate; } set { _effectiveRate = value; } }
        public double PrepaidFinanceCharge { get { return _prepaidFinanceCharge; } set { _prepaidFinanceCharge = value; } }
        public double Vsi { get { return _vsi; } set { _vsi = value; } }
        public double LoanTerm { get { return _loanTerm; } set { _loanTerm = value; } }
        public double LifeInsuranceTerm { get { return _lifeInsuranceTerm; } set { _lifeInsuranceTerm = value; } }
        public double DisabilityInsuranceTerm { get { return _disabilityInsuranceTerm; } set { _disabilityInsuranceTerm = value; } }
        public double PaymentsPerYear { get { return _paymentsPerYear; } set { _paymentsPerYear = value; } }
        public double YearLengthInDays { get { return _yearLengthInDays; } set { _yearLengthInDays = value; } }
        public string LifeDisabilityCoverage { get { return _lifeDisabilityCoverage; } set { _lifeDisabilityCoverage = value; } }
        public string SalesTaxJurisdiction { get { return _salesTaxJurisdiction; } set { _salesTaxJurisdiction = value; } }
        public string SalesTaxFormulaDescription { get { return _salesTaxFormulaDescription; } set { _salesTaxFormulaDescription = value; } }
        public int SalesTaxFormulaID { get { return _salesTaxFormulaID; } set { _salesTaxFormulaID = value; } }
        public double StateTaxPercentage { get { return _stateTaxPercentage; } set { _stateTaxPercentage = value; } }
        public double LocalTaxPercentage { get { return _localTaxPercentage; } set { _localTaxPercentage = value; } }
        public int PlateType { get { return _plateType; } set { _plateType = value; } }
        public string LifeInsuranceType { get { return _lifeInsuranceType; } set { _lifeInsuranceType = value; } }
        public string DisabilityInsuranceType { get { return _disabilityInsuranceType; } set { _disabilityInsuranceType = value; } }
        public string LifeDisabilityFactorsSet { get { return _lifeDisabilityFactorsSet; } set { _lifeDisabilityFactorsSet = value; } }
        public double SalesPrice { get { return _salesPrice; } set { _salesPrice = value; } }
        public double ExtendedWarranty { get { return _extendedWarranty; } set { _extendedWarranty = value; } }
        public double SalesTax { get { return _salesTax; } set { _salesTax = value; } }
        public double Rebate { get { return _rebate; } set { _rebate = value; } }
        public double CashDown { get { return _cashDown; } set { _cashDown = value; } }
        public double TradeAllowance { get { return _tradeAllowance; } set { _tradeAllowance = value; } }
        public double TotalACV { get { return _totalACV; } set { _totalACV = value; } }
        public double Payoff { get { return _payoff; } set { _payoff = value; } }
        public int FeeSetID { get { return _feeSetID; } set { _feeSetID = value; } }
        public string Notes { get { return _notes; } set { _notes = value; } }
        public double Payment { get { return _payment; } set { _payment = value; } }
        public double LifeInsurancePremium { get { return _lifeInsurancePremium; } set { _lifeInsurancePremium = value; } }
        public double DisabilityInsurancePremium { get { return _disabilityInsurancePremium; } set { _disabilityInsurancePremium = value; } }
        public double GapInsurancePremium { get { return _gapInsurancePremium; } set { _gapInsurancePremium = value; } }
        public double OtherInsurancePremium { get { return _otherInsurancePremium; } set { _otherInsurancePremium = value; } }
        public double OtherTax1 { get { return _otherTax1; } set { _otherTax1 = value; } }
        public double DueOnDelivery { get { return _dueOnDelivery; } set { _dueOnDelivery = value; } }


        /// <summary>
        /// Inserts a new row when quoteID is 0 and returns its identity; any other value updates
        /// the row with that QuoteID and returns 0. Both branches send every field, so the whole
        /// row is overwritten from this object's current state. An update that matches no row
        /// changes nothing and reports nothing. Any exception is shown in a message box and yields
        /// 0, so the return value alone does not show whether an insert succeeded.
        /// </summary>
        public int SaveQuote(int quoteID)
        {
            // This stays 0 unless the insert branch completes and reads back the output parameter.
            int retVal = 0;
            string sql = "";
            SqlCommand da;
            SqlConnection sc = new SqlConnection(UtilityCode.GetConnectionString());
            
            try
            {
                sc.Open();

                // Zero selects the insert; the instance's _quoteID plays no part in this choice.
                if (quoteID == 0)
                {
                    // The INSERT and the SET run in one batch, so SCOPE_IDENTITY returns the
                    // identity produced by this INSERT in this scope, not one from a trigger or
                    // another session. The column list and the VALUES list must stay in the same
                    // order, and each @name needs a matching parameter added below.
                    sql = @"INSERT INTO Quotes
                    (VehicleID, SalesmanID, CustomerName, 
                    BankID, FinanceType, DeliveryDate, LoanDate,
                    AmountFinanced, FinanceCharge, DaysToFirstPayment,
                    NominalRate, EffectiveRate, PrepaidFinanceCharge,
                    Vsi, LoanTerm, LifeInsuranceTerm,
                    DisabilityInsuranceTerm, PaymentsPerYear, YearLengthInDays,
                    LifeDisabilityCoverage, SalesTaxJurisdiction, SalesTaxFormulaDescription,
                    SalesTaxFormulaID, StateTaxPercentage, LocalTaxPercentage,
                    PlateType, LifeInsuranceType, DisabilityInsuranceType,
                    LifeDisabilityFactorsSet, SalesPrice, ExtendedWarranty,
                    SalesTax, Rebate, CashDown,
                    TradeAllowance, TotalACV, Payoff, 
                    FeeSetID, Notes,  
                    Payment, LifeInsurancePremium, DisabilityInsurancePremium,
                    GapInsurancePremium, OtherInsurancePremium, OtherTax1,
                    DueOnDelivery)
                    VALUES
                    (@VehicleID, @SalesmanID, @CustomerName, 
                    @BankID, @FinanceType, @DeliveryDate, @LoanDate,
                    @AmountFinanced, @FinanceCharge, @DaysToFirstPayment,
                    @NominalRate, @EffectiveRate, @PrepaidFinanceCharge,
                    @Vsi, @LoanTerm, @LifeInsuranceTerm,
                    @DisabilityInsuranceTerm, @PaymentsPerYear, @YearLengthInDays,
                    @LifeDisabilityCoverage, @SalesTaxJurisdiction, @SalesTaxFormulaDescription,
                    @SalesTaxFormulaID, @StateTaxPercentage, @LocalTaxPercentage,
                    @PlateType, @LifeInsuranceType, @DisabilityInsuranceType,
                    @LifeDisabilityFactorsSet, @SalesPrice, @ExtendedWarranty,
                    @SalesTax, @Rebate, @CashDown,
                    @TradeAllowance, @TotalACV, @Payoff, 
                    @FeeSetID, @Notes, 
                    @Payment, @LifeInsurancePremium, @DisabilityInsurancePremium,
                    @GapInsurancePremium, @OtherInsurancePremium, @OtherTax1,
                    @DueOnDelivery)
                    SET @QuoteID = SCOPE_IDENTITY()";

                    da = new SqlCommand(sql, sc);
                    // The parameter is declared Output so that the value assigned by SET @QuoteID
                    // inside the batch is copied back into oparam.Value after execution.
                    SqlParameter oparam = new SqlParameter("@QuoteID", SqlDbType.Int);
                    oparam.Direction = ParameterDirection.Output;
                    da.Parameters.Add(oparam);

                    // Parameters are matched by name, not position, so the order of these Add
                    // calls does not have to follow the column list.
                    da.Parameters.AddWithValue("@VehicleID", _vehicleID);
                    da.Parameters.AddWithValue("@SalesmanID", _salesmanID);
                    da.Parameters.AddWithValue("@CustomerName", _customerName);
                    da.Parameters.AddWithValue("@BankID", _bankID);
                    da.Parameters.AddWithValue("@FinanceType", _financeType);
                    // A MinValue date is sent as DBNull so the column stores NULL instead of that
                    // date; the loan date on the next line follows the same rule.
                    if (_deliveryDate == DateTime.MinValue) { da.Parameters.AddWithValue("@DeliveryDate", System.DBNull.Value); } else { da.Parameters.AddWithValue("@DeliveryDate", _deliveryDate); }
                    if (_loanDate == DateTime.MinValue) { da.Parameters.AddWithValue("@LoanDate", System.DBNull.Value); } else { da.Parameters.AddWithValue("@LoanDate", _loanDate); }
                    da.Parameters.AddWithValue("@AmountFinanced", _amountFinanced);
                    da.Parameters.AddWithValue("@FinanceCharge", _financeCharge);
                    da.Parameters.AddWithValue("@DaysToFirstPayment", _daysToFirstPayment);
                    da.Parameters.AddWithValue("@NominalRate", _nominalRate);
                    da.Parameters.AddWithValue("@EffectiveRate", _effectiveRate);
                    da.Parameters.AddWithValue("@PrepaidFinanceCharge", _prepaidFinanceCharge);
                    da.Parameters.AddWithValue("@Vsi", _vsi);
                    da.Parameters.AddWithValue("@LoanTerm", _loanTerm);
                    da.Parameters.AddWithValue("@LifeInsuranceTerm", _lifeInsuranceTerm);
                    da.Parameters.AddWithValue("@DisabilityInsuranceTerm", _disabilityInsuranceTerm);
                    da.Parameters.AddWithValue("@PaymentsPerYear", _paymentsPerYear);
                    da.Parameters.AddWithValue("@YearLengthInDays", _yearLengthInDays);
                    da.Parameters.AddWithValue("@LifeDisabilityCoverage", _lifeDisabilityCoverage);
                    da.Parameters.AddWithValue("@SalesTaxJurisdiction", _salesTaxJurisdiction);
                    da.Parameters.AddWithValue("@SalesTaxFormulaDescription", _salesTaxFormulaDescription);
                    da.Parameters.AddWithValue("@SalesTaxFormulaID", _salesTaxFormulaID);
                    da.Parameters.AddWithValue("@StateTaxPercentage", _stateTaxPercentage);
                    da.Parameters.AddWithValue("@LocalTaxPercentage", _localTaxPercentage);
                    da.Parameters.AddWithValue("@PlateType", _plateType);
                    da.Parameters.AddWithValue("@LifeInsuranceType", _lifeInsuranceType);
                    da.Parameters.AddWithValue("@DisabilityInsuranceType", _disabilityInsuranceType);
                    da.Parameters.AddWithValue("@LifeDisabilityFactorsSet", _lifeDisabilityFactorsSet);
                    da.Parameters.AddWithValue("@SalesPrice", _salesPrice);
                    da.Parameters.AddWithValue("@ExtendedWarranty", _extendedWarranty);
                    da.Parameters.AddWithValue("@SalesTax", _salesTax);
                    da.Parameters.AddWithValue("@Rebate", _rebate);
                    da.Parameters.AddWithValue("@CashDown", _cashDown);
                    da.Parameters.AddWithValue("@TradeAllowance", _tradeAllowance);
                    da.Parameters.AddWithValue("@TotalACV", _totalACV);
                    da.Parameters.AddWithValue("@Payoff", _payoff);
                    da.Parameters.AddWithValue("@FeeSetID", _feeSetID);
                    da.Parameters.AddWithValue("@Notes", _notes);
                    da.Parameters.AddWithValue("@Payment", _payment);
                    da.Parameters.AddWithValue("@LifeInsurancePremium", _lifeInsurancePremium);
                    da.Parameters.AddWithValue("@DisabilityInsurancePremium", _disabilityInsurancePremium);
                    da.Parameters.AddWithValue("@GapInsurancePremium", _gapInsurancePremium);
                    da.Parameters.AddWithValue("@OtherInsurancePremium", _otherInsurancePremium);
                    da.Parameters.AddWithValue("@OtherTax1", _otherTax1);
                    da.Parameters.AddWithValue("@DueOnDelivery", _dueOnDelivery);
                    // Runs the whole batch; oparam.Value is only filled once this call returns.
                    da.ExecuteNonQuery();

                    // SCOPE_IDENTITY yields a numeric value, but because the parameter is declared
                    // as Int it comes back as an int, and the cast unboxes it directly.
                    retVal = (int)oparam.Value;
                }
                else
                {
                    // Sets the same columns as the insert, keyed on QuoteID. Every column is
                    // overwritten, including ones this object never loaded or set, which then take
                    // the field defaults.
                    sql = @"UPDATE Quotes  
                    SET VehicleID = @VehicleID, SalesmanID = @SalesmanID, CustomerName = @CustomerName,
                    BankID = @BankID, FinanceType = @FinanceType, DeliveryDate = @DeliveryDate, LoanDate = @LoanDate,
                    AmountFinanced = @AmountFinanced, FinanceCharge = @FinanceCharge, DaysToFirstPayment = @DaysToFirstPayment,
                    NominalRate = @NominalRate, EffectiveRate = @EffectiveRate, PrepaidFinanceCharge = @PrepaidFinanceCharge,
                    Vsi = @Vsi, LoanTerm = @LoanTerm, LifeInsuranceTerm = @LifeInsuranceTerm,
                    DisabilityInsuranceTerm = @DisabilityInsuranceTerm, PaymentsPerYear = @PaymentsPerYear,
                    YearLengthInDays = @YearLengthInDays, LifeDisabilityCoverage = @LifeDisabilityCoverage,
                    SalesTaxJurisdiction = @SalesTaxJurisdiction, SalesTaxFormulaDescription = @SalesTaxFormulaDescription,
                    SalesTaxFormulaID = @SalesTaxFormulaID, StateTaxPercentage = @StateTaxPercentage, LocalTaxPercentage = @LocalTaxPercentage, 
                    PlateType = @PlateType, LifeInsuranceType = @LifeInsuranceType, DisabilityInsuranceType = @DisabilityInsuranceType,
                    LifeDisabilityFactorsSet = @LifeDisabilityFactorsSet, SalesPrice = @SalesPrice, ExtendedWarranty = @ExtendedWarranty,
                    SalesTax = @SalesTax, Rebate = @Rebate, CashDown = @CashDown, TradeAllowance = @TradeAllowance,
                    TotalACV = @TotalACV, Payoff = @Payoff, FeeSetID = @FeeSetID, Notes = @Notes,  
                    Payment = @Payment, LifeInsurancePremium = @LifeInsurancePremium,
                    DisabilityInsurancePremium = @DisabilityInsurancePremium, GapInsurancePremium = @GapInsurancePremium,
                    OtherInsurancePremium = @OtherInsurancePremium, OtherTax1 = @OtherTax1,
                    DueOnDelivery = @DueOnDelivery
                    WHERE QuoteID = @QuoteID";

                    da = new SqlCommand(sql, sc);

                    // The key comes from the argument, not from _quoteID, so the caller decides
                    // which row is overwritten.
                    da.Parameters.AddWithValue("@QuoteID", quoteID);
                    da.Parameters.AddWithValue("@VehicleID", _vehicleID);
                    da.Parameters.AddWithValue("@SalesmanID", _salesmanID);
                    da.Parameters.AddWithValue("@CustomerName", _customerName);
                    da.Parameters.AddWithValue("@BankID", _bankID);
                    da.Parameters.AddWithValue("@FinanceType", _financeType);
                    // Applies the same MinValue-to-NULL rule as the insert, so saving a quote
                    // whose dates were never set stores NULL rather than a date.
                    if (_deliveryDate == DateTime.MinValue) { da.Parameters.AddWithValue("@DeliveryDate", System.DBNull.Value); } else { da.Parameters.AddWithValue("@DeliveryDate", _deliveryDate); }
                    if (_loanDate == DateTime.MinValue) { da.Parameters.AddWithValue("@LoanDate", System.DBNull.Value); } else { da.Parameters.AddWithValue("@LoanDate", _loanDate); }
                    da.Parameters.AddWithValue("@AmountFinanced", _amountFinanced);
                    da.Parameters.AddWithValue("@FinanceCharge", _financeCharge);
                    da.Parameters.AddWithValue("@DaysToFirstPayment", _daysToFirstPayment);
                    da.Parameters.AddWithValue("@NominalRate", _nominalRate);
                    da.Parameters.AddWithValue("@EffectiveRate", _effectiveRate);
                    da.Parameters.AddWithValue("@PrepaidFinanceCharge", _prepaidFinanceCharge);
                    da.Parameters.AddWithValue("@Vsi", _vsi);
                    da.Parameters.AddWithValue("@LoanTerm", _loanTerm);
                    da.Parameters.AddWithValue("@LifeInsuranceTerm", _lifeInsuranceTerm);
                    da.Parameters.AddWithValue("@DisabilityInsuranceTerm", _disabilityInsuranceTerm);
                    da.Parameters.AddWithValue("@PaymentsPerYear", _paymentsPerYear);
                    da.Parameters.AddWithValue("@YearLengthInDays", _yearLengthInDays);
                    da.Parameters.AddWithValue("@LifeDisabilityCoverage", _lifeDisabilityCoverage);
                    da.Parameters.AddWithValue("@SalesTaxJurisdiction", _salesTaxJurisdiction);
                    da.Parameters.AddWithValue("@SalesTaxFormulaDescription", _salesTaxFormulaDescription);
                    da.Parameters.AddWithValue("@SalesTaxFormulaID", _salesTaxFormulaID);
                    da.Parameters.AddWithValue("@StateTaxPercentage", _stateTaxPercentage);
                    da.Parameters.AddWithValue("@LocalTaxPercentage", _localTaxPercentage);
                    da.Parameters.AddWithValue("@PlateType", _plateType);
                    da.Parameters.AddWithValue("@LifeInsuranceType", _lifeInsuranceType);
                    da.Parameters.AddWithValue("@DisabilityInsuranceType", _disabilityInsuranceType);
                    da.Parameters.AddWithValue("@LifeDisabilityFactorsSet", _lifeDisabilityFactorsSet);
                    da.Parameters.AddWithValue("@SalesPrice", _salesPrice);
                    da.Parameters.AddWithValue("@ExtendedWarranty", _extendedWarranty);
                    da.Parameters.AddWithValue("@SalesTax", _salesTax);
                    da.Parameters.AddWithValue("@Rebate", _rebate);
                    da.Parameters.AddWithValue("@CashDown", _cashDown);
                    da.Parameters.AddWithValue("@TradeAllowance", _tradeAllowance);
                    da.Parameters.AddWithValue("@TotalACV", _totalACV);
                    da.Parameters.AddWithValue("@Payoff", _payoff);
                    da.Parameters.AddWithValue("@FeeSetID", _feeSetID);
                    da.Parameters.AddWithValue("@Notes", _notes);
                    da.Parameters.AddWithValue("@Payment", _payment);
                    da.Parameters.AddWithValue("@LifeInsurancePremium", _lifeInsurancePremium);
                    da.Parameters.AddWithValue("@DisabilityInsurancePremium", _disabilityInsurancePremium);
                    da.Parameters.AddWithValue("@GapInsurancePremium", _gapInsurancePremium);
                    da.Parameters.AddWithValue("@OtherInsurancePremium", _otherInsurancePremium);
                    da.Parameters.AddWithValue("@OtherTax1", _otherTax1);
                    da.Parameters.AddWithValue("@DueOnDelivery", _dueOnDelivery);
                    da.ExecuteNonQuery();
                }

                
            }
            catch (Exception err)
            {
                // The error is shown to the user and swallowed; execution continues to the return
                // with retVal unchanged.
                MessageBox.Show(err.Message);
            }
            finally
            {
                // Runs on both success and failure; closing a connection that never opened does
                // nothing.
                sc.Close();
            }

            return retVal;
        }


        /// <summary>
        /// Finds the quote for a salesman, vehicle and customer name and copies its columns into
        /// the fields. If no row matches, the fields keep whatever they held before. If several
        /// rows match, the last row read wins, because each iteration overwrites every field.
        /// </summary>
        public void LoadQuote(int salesmanID, int vehicleID, string customerName)
        {
            SqlConnection sc = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sc.Open();
                // COALESCE turns a NULL parameter into the empty string, so a NULL name finds a
                // quote stored with an empty customer name. A quote whose stored name is NULL
                // never compares equal and is never found here.
                string sql = @"SELECT * FROM Quotes 
                               WHERE SalesmanID = @SalesmanID 
                               AND VehicleID = @VehicleID
                               AND CustomerName = COALESCE(@CustomerName, '')";

                SqlCommand da = new SqlCommand(sql, sc);
                da.Parameters.AddWithValue("@SalesmanID", salesmanID);
                da.Parameters.AddWithValue("@VehicleID", vehicleID);
                da.Parameters.AddWithValue("@CustomerName", customerName);
                SqlDataReader dr = da.ExecuteReader();

                while (dr.Read())
                {
                    // Every column is fetched by name. A renamed or dropped column makes the
                    // indexer throw, and the exception lands in the message box with only the
                    // fields before it filled.
                    _quoteID = NullHandler.ToInt32(dr["QuoteID"]);
                    _vehicleID = NullHandler.ToInt32(dr["VehicleID"]);
                    _salesmanID = NullHandler.ToInt32(dr["SalesmanID"]);
                    _customerName = NullHandler.MyToString(dr["CustomerName"]);
                    _bankID = NullHandler.ToInt32(dr["BankID"]);
                    _financeType = NullHandler.ToByte(dr["FinanceType"]);
                    _deliveryDate = NullHandler.ToDateMin(dr["DeliveryDate"]);
                    _loanDate = NullHandler.ToDateMin(dr["LoanDate"]);
                    _amountFinanced = NullHandler.ToDouble(dr["AmountFinanced"]);
                    _financeCharge = NullHandler.ToDouble(dr["FinanceCharge"]);
                    _daysToFirstPayment = NullHandler.ToInt16(dr["DaysToFirstPayment"]);
                    _nominalRate = NullHandler.ToDouble(dr["NominalRate"]);
                    _effectiveRate = NullHandler.ToDouble(dr["EffectiveRate"]);
                    _prepaidFinanceCharge = NullHandler.ToDouble(dr["PrepaidFinanceCharge"]);
                    _vsi = NullHandler.ToDouble(dr["Vsi"]);
                    _loanTerm = NullHandler.ToInt32(dr["LoanTerm"]);
                    _lifeInsuranceTerm = NullHandler.ToInt32(dr["LifeInsuranceTerm"]);
                    _disabilityInsuranceTerm = NullHandler.ToInt32(dr["DisabilityInsuranceTerm"]);
                    _paymentsPerYear = NullHandler.ToInt32(dr["PaymentsPerYear"]);
                    _yearLengthInDays = NullHandler.ToInt32(dr["YearLengthInDays"]);
                    _lifeDisabilityCoverage = NullHandler.MyToString(dr["LifeDisabilityCoverage"]);
                    _salesTaxJurisdiction = NullHandler.MyToString(dr["SalesTaxJurisdiction"]);
                    _salesTaxFormulaDescription = NullHandler.MyToString(dr["SalesTaxFormulaDescription"]);
                    _salesTaxFormulaID = NullHandler.ToInt32(dr["SalesTaxFormulaID"]);
                    _stateTaxPercentage = NullHandler.ToDouble(dr["StateTaxPercentage"]);
                    _localTaxPercentage = NullHandler.ToDouble(dr["LocalTaxPercentage"]);
                    _plateType = NullHandler.ToInt32(dr["PlateType"]);
                    _lifeInsuranceType = NullHandler.MyToString(dr["LifeInsuranceType"]);
                    _disabilityInsuranceType = NullHandler.MyToString(dr["DisabilityInsuranceType"]);
                    _lifeDisabilityFactorsSet = NullHandler.MyToString(dr["LifeDisabilityFactorsSet"]);
                    _salesPrice = NullHandler.ToDouble(dr["SalesPrice"]);
                    _extendedWarranty = NullHandler.ToDouble(dr["ExtendedWarranty"]);
                    _salesTax = NullHandler.ToDouble(dr["SalesTax"]);
                    _rebate = NullHandler.ToDouble(dr["Rebate"]);
                    _cashDown = NullHandler.ToDouble(dr["CashDown"]);
                    _tradeAllowance = NullHandler.ToDouble(dr["TradeAllowance"]);
                    _totalACV = NullHandler.ToDouble(dr["TotalACV"]);
                    _payoff = NullHandler.ToDouble(dr["Payoff"]);
                    // _salesPrice is assigned a few lines above in this same iteration, so this
                    // test sees the loaded price; moving the check above that read would test the
                    // previous value. With a loaded price of 0, the stored FeeSetID is ignored and
                    // 6 is used instead.
                    if (_salesPrice ==0)
                    {
                        _feeSetID = 6;
                    }
                    else
                    {
                        _feeSetID = NullHandler.ToInt32(dr["FeeSetID"]);
                    }
                    _notes = NullHandler.MyToString(dr["Notes"]);
                    _payment = NullHandler.ToDouble(dr["Payment"]);
                    _lifeInsurancePremium = NullHandler.ToDouble(dr["LifeInsurancePremium"]);
                    _disabilityInsurancePremium = NullHandler.ToDouble(dr["DisabilityInsurancePremium"]);
                    _gapInsurancePremium = NullHandler.ToDouble(dr["GapInsurancePremium"]);
                    _otherInsurancePremium = NullHandler.ToDouble(dr["OtherInsurancePremium"]);
                    _otherTax1 = NullHandler.ToDouble(dr["OtherTax1"]);
                    _dueOnDelivery = NullHandler.ToDouble(dr["DueOnDelivery"]);
                }

                
            }
            catch (Exception err)
            {
                // As in SaveQuote, the error is only displayed, so a caller cannot tell a failed
                // load from a search that found no row.
                MessageBox.Show(err.Message);
            }
            finally
            {
                sc.Close();
            }
        }


        /// <summary>
        /// Loads by QuoteID. Unlike the other overload, it keeps FeeSetID as stored even when the
        /// sales price is 0. With no matching row, every field, including _quoteID, keeps its
        /// previous value.
        /// </summary>
        public void LoadQuote(int quoteID)
        {
            SqlConnection sc = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sc.Open();
                string sql = @"SELECT * FROM Quotes 
                               WHERE QuoteID = @QuoteID";

                SqlCommand da = new SqlCommand(sql, sc);
                da.Parameters.AddWithValue("@QuoteID", quoteID);
                SqlDataReader dr = da.ExecuteReader();

                while (dr.Read())
                {
                    _quoteID = NullHandler.ToInt32(dr["QuoteID"]);
                    _vehicleID = NullHandler.ToInt32(dr["VehicleID"]);
                    _salesmanID = NullHandler.ToInt32(dr["SalesmanID"]);
                    _customerName = NullHandler.MyToString(dr["CustomerName"]);
                    _bankID = NullHandler.ToInt32(dr["BankID"]);
                    _financeType = NullHandler.ToByte(dr["FinanceType"]);
                    _deliveryDate = NullHandler.ToDateMin(dr["DeliveryDate"]);
                    _loanDate = NullHandler.ToDateMin(dr["LoanDate"]);
                    _amountFinanced = NullHandler.ToDouble(dr["AmountFinanced"]);
                    _financeCharge = NullHandler.ToDouble(dr["FinanceCharge"]);
                    _daysToFirstPayment = NullHandler.ToInt16(dr["DaysToFirstPayment"]);
                    _nominalRate = NullHandler.ToDouble(dr["NominalRate"]);
                    _effectiveRate = NullHandler.ToDouble(dr["EffectiveRate"]);
                    _prepaidFinanceCharge = NullHandler.ToDouble(dr["PrepaidFinanceCharge"]);
                    _vsi = NullHandler.ToDouble(dr["Vsi"]);
                    _loanTerm = NullHandler.ToInt32(dr["LoanTerm"]);
                    _lifeInsuranceTerm = NullHandler.ToInt32(dr["LifeInsuranceTerm"]);
                    _disabilityInsuranceTerm = NullHandler.ToInt32(dr["DisabilityInsuranceTerm"]);
                    _paymentsPerYear = NullHandler.ToInt32(dr["PaymentsPerYear"]);
                    _yearLengthInDays = NullHandler.ToInt32(dr["YearLengthInDays"]);
                    _lifeDisabilityCoverage = NullHandler.MyToString(dr["LifeDisabilityCoverage"]);
                    _salesTaxJurisdiction = NullHandler.MyToString(dr["SalesTaxJurisdiction"]);
                    _salesTaxFormulaDescription = NullHandler.MyToString(dr["SalesTaxFormulaDescription"]);
                    _salesTaxFormulaID = NullHandler.ToInt32(dr["SalesTaxFormulaID"]);
                    _stateTaxPercentage = NullHandler.ToDouble(dr["StateTaxPercentage"]);
                    _localTaxPercentage = NullHandler.ToDouble(dr["LocalTaxPercentage"]);
                    _plateType = NullHandler.ToInt32(dr["PlateType"]);
                    _lifeInsuranceType = NullHandler.MyToString(dr["LifeInsuranceType"]);
                    _disabilityInsuranceType = NullHandler.MyToString(dr["DisabilityInsuranceType"]);
                    _lifeDisabilityFactorsSet = NullHandler.MyToString(dr["LifeDisabilityFactorsSet"]);
                    _salesPrice = NullHandler.ToDouble(dr["SalesPrice"]);
                    _extendedWarranty = NullHandler.ToDouble(dr["ExtendedWarranty"]);
                    _salesTax = NullHandler.ToDouble(dr["SalesTax"]);
                    _rebate = NullHandler.ToDouble(dr["Rebate"]);
                    _cashDown = NullHandler.ToDouble(dr["CashDown"]);
                    _tradeAllowance = NullHandler.ToDouble(dr["TradeAllowance"]);
                    _totalACV = NullHandler.ToDouble(dr["TotalACV"]);
                    _payoff = NullHandler.ToDouble(dr["Payoff"]);
                    // There is no sales-price override here, so the two overloads can produce
                    // different FeeSetID values for the same stored row.
                    _feeSetID = NullHandler.ToInt32(dr["FeeSetID"]);
                    _notes = NullHandler.MyToString(dr["Notes"]);
                    _payment = NullHandler.ToDouble(dr["Payment"]);
                    _lifeInsurancePremium = NullHandler.ToDouble(dr["LifeInsurancePremium"]);
                    _disabilityInsurancePremium = NullHandler.ToDouble(dr["DisabilityInsurancePremium"]);
                    _gapInsurancePremium = NullHandler.ToDouble(dr["GapInsurancePremium"]);
                    _otherInsurancePremium = NullHandler.ToDouble(dr["OtherInsurancePremium"]);
                    _otherTax1 = NullHandler.ToDouble(dr["OtherTax1"]);
                    _dueOnDelivery = NullHandler.ToDouble(dr["DueOnDelivery"]);
                }
            }
            catch (Exception err)
            {
                // Errors are shown and swallowed; if a column read fails partway through, the
                // fields read before it already hold the new row's values.
                MessageBox.Show(err.Message);
            }
            finally
            {
                sc.Close();
            }
        }


        /// <summary>
        /// Lists every quote for a vehicle as rows holding the QuoteID and one display string that
        /// packs the customer and salesman into fixed-width text. On error, the table is returned
        /// with whatever rows were added before the failure, which may be none.
        /// </summary>
        public DataTable GetQuotesOnThisStockNumber(int vehicleID)
        {
            DataTable dt = new DataTable();
            // The second column is named CustomerName but holds the combined customer-and-salesman
            // text built in the loop below.
            dt.Columns.Add("QuoteID", typeof(int));
            dt.Columns.Add("CustomerName", typeof(string));

            SqlConnection sc = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sc.Open();
                // The LEFT JOIN keeps quotes whose SalesmanID matches no employee. For those rows,
                // and under SQL Server's default null concatenation whenever either name part is
                // NULL, the Salesman value is NULL.
                string sql = @"SELECT q.QuoteID, q.CustomerName, e.FirstName + ' ' + e.LastName AS Salesman
                                FROM Quotes q
                                LEFT JOIN Employees e ON q.SalesmanID = e.EmployeeID
                                WHERE q.VehicleID = @VehicleID";

                SqlCommand da = new SqlCommand(sql, sc);
                da.Parameters.AddWithValue("@VehicleID", vehicleID);
                SqlDataReader dr = da.ExecuteReader();

                while (dr.Read())
                {
                    DataRow drow = dt.NewRow();
                    drow["QuoteID"] = NullHandler.ToInt32(dr["QuoteID"]);
                    // Builds the customer name limited by Left to 20 and padded to 20, then a bar,
                    // then the salesman limited to 15 and padded to 15. For example, a 7-character
                    // customer name gets 13 trailing spaces before the bar. PadRight only widens
                    // text, so the fixed widths depend on the limits passed to Left. A NULL
                    // Salesman reads as DBNull, whose ToString is empty, so that side becomes 15
                    // spaces.
                    drow["CustomerName"] =
                             UtilityCode.Left(dr["CustomerName"].ToString(), 20).PadRight(20, ' ')
                             + '|'
                             + UtilityCode.Left(dr["Salesman"].ToString(), 15).PadRight(15, ' ');
                    dt.Rows.Add(drow);
                }

               
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sc.Close();
            }

            return dt;
        }


        /// <summary>
        /// Deletes every quote for the vehicle in one statement. A vehicle with no quotes deletes
        /// nothing and raises no error. Failures are shown rather than thrown, so the caller cannot
        /// tell whether the rows were removed.
        /// </summary>
        public void DeleteQuotesOnThisStockNumber(int vehicleID)
        {

            SqlConnection sc = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sc.Open();

                string sql = "DELETE FROM Quotes WHERE VehicleID = @VehicleID";

                SqlCommand da = new SqlCommand(sql, sc);
                da.Parameters.AddWithValue("@VehicleID", vehicleID);
                da.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sc.Close();
            }
        }


        /// <summary>
        /// Returns the distinct customer names quoted on a vehicle, limited to one salesman unless
        /// salesmanID is 0. Each name is cut and padded into an 18-character display string.
        /// </summary>
        public DataTable GetCustomersQuikQuote(int vehicleID, int salesmanID)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("CustomerName", typeof(string));

            string sql;
            // The SQL text and the parameter list below must agree: @SalesmanID is added only when
            // this branch puts it in the query, using the same != 0 test.
            if (salesmanID!=0)
            {
                 sql = @"SELECT DISTINCT CustomerName
                        FROM Quotes WHERE VehicleID = @VehicleID AND SalesmanID = @SalesmanID
                            ORDER BY CustomerName";
            }
            else
            {
                sql = @"SELECT DISTINCT CustomerName
                        FROM Quotes WHERE VehicleID = @VehicleID
                            ORDER BY CustomerName";
            }

            SqlConnection sc = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                sc.Open();
                
                SqlCommand da = new SqlCommand(sql, sc);
                da.Parameters.AddWithValue("@VehicleID", vehicleID);
                if (salesmanID != 0)
                {
                    da.Parameters.AddWithValue("@SalesmanID", salesmanID);
                }
                SqlDataReader dr = da.ExecuteReader();

                while (dr.Read())
                {
                    DataRow drow = dt.NewRow();
                    // DISTINCT is applied to the full names in SQL, before this truncation, so two
                    // names that share their first 18 characters produce two identical-looking
                    // rows. Rows are appended as read, so the ORDER BY order is kept.
                    drow["CustomerName"] = UtilityCode.Left(NullHandler.MyToString(dr["CustomerName"]), 18).PadRight(18);
                    dt.Rows.Add(drow);
                }
                // The reader is closed here, before the finally block closes the connection; an
                // exception skips this call.
                dr.Close();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                sc.Close();
            }

            return dt;
        }


        /// <summary>
        /// Returns false when at least one quote already exists for this vehicle, salesman and
        /// customer name, and true otherwise. The name is compared with plain equality, unlike
        /// LoadQuote's COALESCE, so a NULL parameter matches no row and the result is true. Because
        /// retVal starts true and errors are only displayed, a failed query also reports the quote
        /// as new.
        /// </summary>
        public bool IsNewQuote(int vehicleID, int salesmanID, string customerName)
        {
            bool retVal = true;
            string sql = "SELECT COUNT(*) FROM Quotes WHERE VehicleID = @VehicleID AND SalesmanID = @SalesmanID AND CustomerName = @CustomerName";

            SqlConnection sc = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                sc.Open();
                SqlCommand da = new SqlCommand(sql, sc);
                da.Parameters.AddWithValue("@VehicleID", vehicleID);
                da.Parameters.AddWithValue("@SalesmanID", salesmanID);
                da.Parameters.AddWithValue("@CustomerName", customerName);
                // COUNT(*) always returns exactly one row, so on success the scalar holds a count,
                // which is then converted to int for the comparison.
                int iresult = NullHandler.ToInt32(da.ExecuteScalar());
                if (iresult > 0)
                {
                    retVal = false;
                }
            }
            catch (Exception err)
            {
                // Showing the error leaves retVal at its initial true.
                MessageBox.Show(err.Message);
            }
            finally
            {
                sc.Close();
            }

            return retVal;
        }
        
    }
}

/*
 * Holds one deal as a flat set of read-write properties, each passing its value straight to and
 * from its own backing field. The values cover a co-signor, the loan and its insurance and fee
 * figures, the dealer, profit amounts, the sold vehicle and two trade-in vehicles. No property
 * reads or updates another, so totals, combined strings and derived dates stay exactly as last
 * assigned until a caller sets them again. Callers may therefore set and read members in any
 * order, and any value that depends on others has to be kept in step by the code that assigns it.
 */
using System;

namespace DataAccess
{
    public partial class daDeal
    {
        // co-signor info
        /// <summary>
        /// The class is partial, so other files may add members to daDeal. In this file every
        /// property is plain storage: no setter validates, trims, converts or raises a change
        /// notice. Every rule a caller relies on has to be enforced where the value is set.
        /// </summary>
        public string CoSignorLastName
        {
            get { return _coSignorLastName; }
            set { _coSignorLastName = value; }
        }

        /// <summary>
        /// First, middle and last names are three separate strings, and nothing here joins them
        /// into one. The salesman group has a separately stored combined name; the co-signor group
        /// has none, so a full name has to be built by the reader.
        /// </summary>
        public string CoSignorFirstName
        {
            get { return _coSignorFirstName; }
            set { _coSignorFirstName = value; }
        }

        public string CoSignorMiddleName
        {
            get { return _coSignorMiddleName; }
            set { _coSignorMiddleName = value; }
        }

        /// <summary>
        /// Gender is free text, so no fixed set of codes applies; whatever string is assigned,
        /// including null or empty, is what a reader gets back.
        /// </summary>
        public string CoSignorGender
        {
            get { return _coSignorGender; }
            set { _coSignorGender = value; }
        }

        public string CoSignorStreet
        {
            get { return _coSignorStreet; }
            set { _coSignorStreet = value; }
        }

        public string CoSignorCity
        {
            get { return _coSignorCity; }
            set { _coSignorCity = value; }
        }

        public string CoSignorState
        {
            get { return _coSignorState; }
            set { _coSignorState = value; }
        }

        /// <summary>
        /// Zip is a string, so leading zeros survive: "02134" is returned as "02134". Stored as a
        /// number, it would come back as 2134.
        /// </summary>
        public string CoSignorZip
        {
            get { return _coSignorZip; }
            set { _coSignorZip = value; }
        }



        // deal info
        /// <summary>
        /// DealID starts at 0 like every int here. Readers cannot tell an unset ID from one that
        /// was stored as 0.
        /// </summary>
        public int DealID
        {
            get { return _dealID; }
            set { _dealID = value; }
        }

        public int AutoInsuranceAgentID
        {
            get { return _autoInsuranceAgentID; }
            set { _autoInsuranceAgentID = value; }
        }

        public int AutoInsuranceCompanyID
        {
            get { return _autoInsuranceCompanyID; }
            set { _autoInsuranceCompanyID = value; }
        }

        /// <summary>
        /// A trade vehicle's ID and its stock number are set independently. Changing
        /// Trade1VehicleID leaves Trade1StockNumber as it was, so code that swaps the trade vehicle
        /// has to assign both to keep them matching.
        /// </summary>
        public int Trade1VehicleID
        {
            get { return _trade1VehicleID; }
            set { _trade1VehicleID = value; }
        }

        public string Trade1StockNumber
        {
            get { return _trade1StockNumber; }
            set { _trade1StockNumber = value; }
        }

        public int Trade2VehicleID
        {
            get { return _trade2VehicleID; }
            set { _trade2VehicleID = value; }
        }

        public string Trade2StockNumber
        {
            get { return _trade2StockNumber; }
            set { _trade2StockNumber = value; }
        }

        public int SalesmanID
        {
            get { return _salesmanID; }
            set { _salesmanID = value; }
        }

        public string SalesmanFirstName
        {
            get { return _salesmanFirstName; }
            set { _salesmanFirstName = value; }
        }

        public string SalesmanLastName
        {
            get { return _salesmanLastName; }
            set { _salesmanLastName = value; }
        }

        /// <summary>
        /// The combined salesman name is stored, not built from SalesmanFirstName and
        /// SalesmanLastName. Setting SalesmanFirstName to "Ann" leaves this string unchanged, so it
        /// can disagree with the parts until it is set again.
        /// </summary>
        public string SalesmanFirstNameMiddleInitialLastName
        {
            get { return _salesmanFirstNameMiddleInitialLastName; }
            set { _salesmanFirstNameMiddleInitialLastName = value; }
        }

        /// <summary>
        /// FinanceType is a byte, holding 0 to 255. Assigning from an int needs an explicit cast,
        /// and in an unchecked context the value wraps: (byte)300 stores 44.
        /// </summary>
        public byte FinanceType
        {
            get { return _financeType; }
            set { _financeType = value; }
        }

        /// <summary>
        /// DateTime is a value type and cannot be null, so every deal holds some payoff date. A
        /// deal with no house loan still returns a date, and the caller decides which value means
        /// none.
        /// </summary>
        public DateTime HouseLoanPayoffDate
        {
            get { return _houseLoanPayoffDate; }
            set { _houseLoanPayoffDate = value; }
        }

        public string SalesType
        {
            get { return _salesType; }
            set { _salesType = value; }
        }

        public string SalesSource
        {
            get { return _salesSource; }
            set { _salesSource = value; }
        }

        /// <summary>
        /// SalesCommission is a double, while the profit properties further down are decimal. C#
        /// has no implicit conversion between the two, so combining SalesCommission with
        /// TotalProfit requires an explicit (decimal) or (double) cast.
        /// </summary>
        public double SalesCommission
        {
            get { return _salesCommission; }
            set { _salesCommission = value; }
        }

        public double HouseLoanPickupAmount
        {
            get { return _houseLoanPickupAmount; }
            set { _houseLoanPickupAmount = value; }
        }

        /// <summary>
        /// This count is a byte, so more than 255 payments cannot be held. For example, (byte)260
        /// wraps to 4 in an unchecked context.
        /// </summary>
        public byte NumberOfHouseLoanPickupPayments
        {
            get { return _numberOfHouseLoanPickupPayments; }
            set { _numberOfHouseLoanPickupPayments = value; }
        }

        /// <summary>
        /// These insurance settings are free strings with no fixed set of allowed values. None of
        /// them is tied to the coverage flags or to the company properties further down.
        /// </summary>
        public string LifeDisabilityFactorsSet
        {
            get { return _lifeDisabilityFactorsSet; }
            set { _lifeDisabilityFactorsSet = value; }
        }

        public string DisabilityInsuranceType
        {
            get { return _disabilityInsuranceType; }
            set { _disabilityInsuranceType = value; }
        }

        public string LifeInsuranceType
        {
            get { return _lifeInsuranceType; }
            set { _lifeInsuranceType = value; }
        }

        /// <summary>
        /// Terms are doubles, so a fractional value such as 36.5 is kept as given. Nothing rounds
        /// it to whole units or checks it against LoanTerm.
        /// </summary>
        public double DisabilityInsuranceTerm
        {
            get { return _disabilityInsuranceTerm; }
            set { _disabilityInsuranceTerm = value; }
        }

        public double LifeInsuranceTerm
        {
            get { return _lifeInsuranceTerm; }
            set { _lifeInsuranceTerm = value; }
        }

        public DateTime LoanDate
        {
            get { return _loanDate; }
            set { _loanDate = value; }
        }

        public double LoanTerm
        {
            get { return _loanTerm; }
            set { _loanTerm = value; }
        }

        /// <summary>
        /// YearLengthInDays accepts any double and is not tied to the calendar of LoanDate. Code
        /// that uses it for day-count math gets whatever value was last assigned.
        /// </summary>
        public double YearLengthInDays
        {
            get { return _yearLengthInDays; }
            set { _yearLengthInDays = value; }
        }

        public string BankCompoundingPeriod
        {
            get { return _bankCompoundingPeriod; }
            set { _bankCompoundingPeriod = value; }
        }

        /// <summary>
        /// DaysToFirstPayment is a short, ranging from -32768 to 32767; (short)40000 wraps to
        /// -25536 in an unchecked context. Nothing here sets DueDateOfFirstPayment to
        /// LoanDate.AddDays(DaysToFirstPayment), so the two can disagree.
        /// </summary>
        public short DaysToFirstPayment
        {
            get { return _daysToFirstPayment; }
            set { _daysToFirstPayment = value; }
        }

        /// <summary>
        /// Rates are stored as given, with no fixed scale. Whether 6 or 0.06 is stored is up to the
        /// caller, and every reader has to use the same convention. EffectiveRate is not recomputed
        /// when NominalRate changes.
        /// </summary>
        public double NominalRate
        {
            get { return _nominalRate; }
            set { _nominalRate = value; }
        }

        public double RetentionRate
        {
            get { return _retentionRate; }
            set { _retentionRate = value; }
        }

        public double PrepaidFinanceCharge
        {
            get { return _prepaidFinanceCharge; }
            set { _prepaidFinanceCharge = value; }
        }

        /// <summary>
        /// The coverage string and the six coverage flags below are stored separately. Changing one
        /// does not update the others.
        /// </summary>
        public string LifeDisabilityCoverage
        {
            get { return _lifeDisabilityCoverage; }
            set { _lifeDisabilityCoverage = value; }
        }

        /// <summary>
        /// The six coverage booleans are independent. Nothing here stops SingleLifeCoverage and
        /// JointLifeCoverage from both being true, or sets SingleOrJointLifeCoverage from them. Any
        /// rule that they exclude or imply each other belongs to the code that sets them.
        /// </summary>
        public bool SingleLifeCoverage
        {
            get { return _singleLifeCoverage; }
            set { _singleLifeCoverage = value; }
        }

        public bool JointLifeCoverage
        {
            get { return _jointLifeCoverage; }
            set { _jointLifeCoverage = value; }
        }

        public bool SingleOrJointLifeCoverage
        {
            get { return _singleOrJointLifeCoverage; }
            set { _singleOrJointLifeCoverage = value; }
        }

        public bool SingleDisabilityCoverage
        {
            get { return _singleDisabilityCoverage; }
            set { _singleDisabilityCoverage = value; }
        }

        public bool JointDisabilityCoverage
        {
            get { return _jointDisabilityCoverage; }
            set { _jointDisabilityCoverage = value; }
        }

        public bool SingleOrJointDisabilityCoverage
        {
            get { return _singleOrJointDisabilityCoverage; }
            set { _singleOrJointDisabilityCoverage = value; }
        }

        /// <summary>
        /// The tax percentage has no enforced scale, so 7 and 0.07 are both stored as given. It is
        /// also independent of StateTaxPercentage and of the sales tax formula ID.
        /// </summary>
        public double LocalTaxPercentage
        {
            get { return _localTaxPercentage; }
            set { _localTaxPercentage = value; }
        }

        public double EffectiveRate
        {
            get { return _effectiveRate; }
            set { _effectiveRate = value; }
        }

        /// <summary>
        /// FinanceCharge, AmountFinanced, TotalOfPayments, Payment and PaymentsPerYear are all
        /// plain stored doubles. Changing LoanTerm or NominalRate recalculates none of them, so
        /// whoever recalculates the loan has to write every affected figure back.
        /// </summary>
        public double FinanceCharge
        {
            get { return _financeCharge; }
            set { _financeCharge = value; }
        }

        public double AmountFinanced
        {
            get { return _amountFinanced; }
            set { _amountFinanced = value; }
        }

        public double TotalOfPayments
        {
            get { return _totalOfPayments; }
            set { _totalOfPayments = value; }
        }

        /// <summary>
        /// TradeAllowance and TotalACV are not linked to the TradeEquity properties or to the trade
        /// vehicles' prices. Each keeps its last assigned value.
        /// </summary>
        public double TradeAllowance
        {
            get { return _tradeAllowance; }
            set { _tradeAllowance = value; }
        }

        public double TotalACV
        {
            get { return _totalACV; }
            set { _totalACV = value; }
        }

        public double Vsi
        {
            get { return _vsi; }
            set { _vsi = value; }
        }

        public double Payment
        {
            get { return _payment; }
            set { _payment = value; }
        }

        public double PaymentsPerYear
        {
            get { return _paymentsPerYear; }
            set { _paymentsPerYear = value; }
        }

        public string AutoInsurancePolicyNumber
        {
            get { return _autoInsurancePolicyNumber; }
            set { _autoInsurancePolicyNumber = value; }
        }

        /// <summary>
        /// The effective and expiration dates are stored separately. Nothing keeps the expiration
        /// after the effective date.
        /// </summary>
        public DateTime AutoInsuranceEffectiveDate
        {
            get { return _autoInsuranceEffectiveDate; }
            set { _autoInsuranceEffectiveDate = value; }
        }

        public DateTime AutoInsuranceExpirationDate
        {
            get { return _autoInsuranceExpirationDate; }
            set { _autoInsuranceExpirationDate = value; }
        }

        public double AutoInsuranceCollisionDeductible
        {
            get { return _autoInsuranceCollisionDeductible; }
            set { _autoInsuranceCollisionDeductible = value; }
        }

        public double AutoInsuranceComprehensiveDeductible
        {
            get { return _autoInsuranceComprehensiveDeductible; }
            set { _autoInsuranceComprehensiveDeductible = value; }
        }

        public int ExtendedWarrantyCompanyID
        {
            get { return _extendedWarrantyCompanyID; }
            set { _extendedWarrantyCompanyID = value; }
        }

        /// <summary>
        /// Each company name is stored beside its ID and is not looked up from it. Changing
        /// ExtendedWarrantyCompanyID leaves the old name in place until it is set too. The same
        /// holds for the gap, life/disability and other insurance pairs below.
        /// </summary>
        public string ExtendedWarrantyCompanyName
        {
            get { return _extendedWarrantyCompanyName; }
            set { _extendedWarrantyCompanyName = value; }
        }

        /// <summary>
        /// ExtendedWarrantyMonths is a short while ExtendedWarrantyMiles is an int. Neither feeds
        /// ExtendedWarrantyExpirationDate or ExtendedWarrantyExpirationMileage, which are stored on
        /// their own further down.
        /// </summary>
        public short ExtendedWarrantyMonths
        {
            get { return _extendedWarrantyMonths; }
            set { _extendedWarrantyMonths = value; }
        }

        public int ExtendedWarrantyMiles
        {
            get { return _extendedWarrantyMiles; }
            set { _extendedWarrantyMiles = value; }
        }

        public int GapInsuranceCompanyID
        {
            get { return _gapInsuranceCompanyID; }
            set { _gapInsuranceCompanyID = value; }
        }

        public string GapInsuranceCompanyName
        {
            get { return _gapInsuranceCompanyName; }
            set { _gapInsuranceCompanyName = value; }
        }

        public int LifeDisabilityCompanyID
        {
            get { return _lifeDisabilityCompanyID; }
            set { _lifeDisabilityCompanyID = value; }
        }

        public string LifeDisabilityCompanyName
        {
            get { return _lifeDisabilityCompanyName; }
            set { _lifeDisabilityCompanyName = value; }
        }

        public int OtherInsuranceCompanyID
        {
            get { return _otherInsuranceCompanyID; }
            set { _otherInsuranceCompanyID = value; }
        }

        public string OtherInsuranceCompanyName
        {
            get { return _otherInsuranceCompanyName; }
            set { _otherInsuranceCompanyName = value; }
        }

        /// <summary>
        /// The jurisdiction and description are stored next to SalesTaxFormulaID and are not looked
        /// up from it. After the ID changes, they still describe the old formula until they are
        /// reassigned.
        /// </summary>
        public int SalesTaxFormulaID
        {
            get { return _salesTaxFormulaID; }
            set { _salesTaxFormulaID = value; }
        }

        public string SalesTaxJurisdiction
        {
            get { return _salesTaxJurisdiction; }
            set { _salesTaxJurisdiction = value; }
        }

        public string SalesTaxFormulaDescription
        {
            get { return _salesTaxFormulaDescription; }
            set { _salesTaxFormulaDescription = value; }
        }

        public double StateTaxPercentage
        {
            get { return _stateTaxPercentage; }
            set { _stateTaxPercentage = value; }
        }

        /// <summary>
        /// PlateType is a byte while NewPlate is an int. Both take any value of their type, with no
        /// list of allowed codes.
        /// </summary>
        public byte PlateType
        {
            get { return _plateType; }
            set { _plateType = value; }
        }

        public int NewPlate
        {
            get { return _newPlate; }
            set { _newPlate = value; }
        }

        public string PlateNumber
        {
            get { return _plateNumber; }
            set { _plateNumber = value; }
        }

        public DateTime PlateExpirationDate
        {
            get { return _plateExpirationDate; }
            set { _plateExpirationDate = value; }
        }

        public int FeeSetID
        {
            get { return _feeSetID; }
            set { _feeSetID = value; }
        }

        /// <summary>
        /// Notes takes any string of any length, including null.
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        /// <summary>
        /// The state fees are ten fixed, separately named slots rather than a collection. Summing
        /// them means reading StateFee1 through StateFee10 one by one, and an eleventh fee has no
        /// place to go.
        /// </summary>
        public double StateFee1
        {
            get { return _stateFee1; }
            set { _stateFee1 = value; }
        }

        public double StateFee2
        {
            get { return _stateFee2; }
            set { _stateFee2 = value; }
        }

        public double StateFee3
        {
            get { return _stateFee3; }
            set { _stateFee3 = value; }
        }

        public double StateFee4
        {
            get { return _stateFee4; }
            set { _stateFee4 = value; }
        }

        public double StateFee5
        {
            get { return _stateFee5; }
            set { _stateFee5 = value; }
        }

        public double StateFee6
        {
            get { return _stateFee6; }
            set { _stateFee6 = value; }
        }

        public double StateFee7
        {
            get { return _stateFee7; }
            set { _stateFee7 = value; }
        }

        public double StateFee8
        {
            get { return _stateFee8; }
            set { _stateFee8 = value; }
        }

        public double StateFee9
        {
            get { return _stateFee9; }
            set { _stateFee9 = value; }
        }

        public double StateFee10
        {
            get { return _stateFee10; }
            set { _stateFee10 = value; }
        }

        /// <summary>
        /// The dealer fees are a second set of ten named slots, independent of the state fees.
        /// Nothing here totals either set.
        /// </summary>
        public double DealerFee1
        {
            get { return _dealerFee1; }
            set { _dealerFee1 = value; }
        }

        public double DealerFee2
        {
            get { return _dealerFee2; }
            set { _dealerFee2 = value; }
        }

        public double DealerFee3
        {
            get { return _dealerFee3; }
            set { _dealerFee3 = value; }
        }

        public double DealerFee4
        {
            get { return _dealerFee4; }
            set { _dealerFee4 = value; }
        }

        public double DealerFee5
        {
            get { return _dealerFee5; }
            set { _dealerFee5 = value; }
        }

        public double DealerFee6
        {
            get { return _dealerFee6; }
            set { _dealerFee6 = value; }
        }

        public double DealerFee7
        {
            get { return _dealerFee7; }
            set { _dealerFee7 = value; }
        }

        public double DealerFee8
        {
            get { return _dealerFee8; }
            set { _dealerFee8 = value; }
        }

        public double DealerFee9
        {
            get { return _dealerFee9; }
            set { _dealerFee9 = value; }
        }

        public double DealerFee10
        {
            get { return _dealerFee10; }
            set { _dealerFee10 = value; }
        }

        /// <summary>
        /// TotalLoanDown has four slots, TotalSalePrice has four and TotalDown below has five. None
        /// of them is computed from the others or from the fee slots.
        /// </summary>
        public double TotalLoanDown1
        {
            get { return _totalLoanDown1; }
            set { _totalLoanDown1 = value; }
        }

        public double TotalLoanDown2
        {
            get { return _totalLoanDown2; }
            set { _totalLoanDown2 = value; }
        }

        public double TotalLoanDown3
        {
            get { return _totalLoanDown3; }
            set { _totalLoanDown3 = value; }
        }

        public double TotalLoanDown4
        {
            get { return _totalLoanDown4; }
            set { _totalLoanDown4 = value; }
        }

        public double TotalSalePrice1
        {
            get { return _totalSalePrice1; }
            set { _totalSalePrice1 = value; }
        }

        public double TotalSalePrice2
        {
            get { return _totalSalePrice2; }
            set { _totalSalePrice2 = value; }
        }

        public double TotalSalePrice3
        {
            get { return _totalSalePrice3; }
            set { _totalSalePrice3 = value; }
        }

        public double TotalSalePrice4
        {
            get { return _totalSalePrice4; }
            set { _totalSalePrice4 = value; }
        }

        /// <summary>
        /// Nothing enforces the sign of the trade equity values. NegativeTradeEquity is stored on
        /// its own and is not derived from TradeEquity1 or TradeEquity2.
        /// </summary>
        public double TradeEquity1
        {
            get { return _tradeEquity1; }
            set { _tradeEquity1 = value; }
        }

        public double TradeEquity2
        {
            get { return _tradeEquity2; }
            set { _tradeEquity2 = value; }
        }

        public double NegativeTradeEquity
        {
            get { return _negativeTradeEquity; }
            set { _negativeTradeEquity = value; }
        }

        public double TotalDown1
        {
            get { return _totalDown1; }
            set { _totalDown1 = value; }
        }

        public double TotalDown2
        {
            get { return _totalDown2; }
            set { _totalDown2 = value; }
        }

        public double TotalDown3
        {
            get { return _totalDown3; }
            set { _totalDown3 = value; }
        }

        public double TotalDown4
        {
            get { return _totalDown4; }
            set { _totalDown4 = value; }
        }

        public double TotalDown5
        {
            get { return _totalDown5; }
            set { _totalDown5 = value; }
        }

        /// <summary>
        /// The first and last payment due dates are stored values. They are not computed from
        /// LoanDate, DaysToFirstPayment, LoanTerm or PaymentsPerYear.
        /// </summary>
        public DateTime DueDateOfFirstPayment
        {
            get { return _dueDateOfFirstPayment; }
            set { _dueDateOfFirstPayment = value; }
        }

        /// <summary>
        /// This termination date is held as text, unlike the DateTime dates in this class. It is
        /// never parsed, so any format or wording is returned exactly as assigned.
        /// </summary>
        public string LifeCoverageTerminationDate
        {
            get { return _lifeCoverageTerminationDate; }
            set { _lifeCoverageTerminationDate = value; }
        }

        /// <summary>
        /// Also held as text. Callers must use the property name exactly as spelled here,
        /// DisbilityCoverageTerminationDate.
        /// </summary>
        public string DisbilityCoverageTerminationDate
        {
            get { return _disabilityCoverageTerminationDate; }
            set { _disabilityCoverageTerminationDate = value; }
        }

        /// <summary>
        /// The initial coverage amounts are stored doubles, set independently of Payment,
        /// AmountFinanced and the coverage flags.
        /// </summary>
        public double InitialAmountOfLifeInsuranceCoverage
        {
            get { return _initialAmountOfLifeInsuranceCoverage; }
            set { _initialAmountOfLifeInsuranceCoverage = value; }
        }

        public double TotalAmountOfDisabilityInsuranceCoverage
        {
            get { return _totalAmountOfDisabilityInsuranceCoverage; }
            set { _totalAmountOfDisabilityInsuranceCoverage = value; }
        }

        public DateTime DueDateOfLastPayment
        {
            get { return _dueDateOfLastPayment; }
            set { _dueDateOfLastPayment = value; }
        }

        /// <summary>
        /// The warranty expiration date is text and the expiration mileage is an int. Neither is
        /// derived from ExtendedWarrantyMonths, ExtendedWarrantyMiles or the vehicle's Mileage.
        /// </summary>
        public string ExtendedWarrantyExpirationDate
        {
            get { return _extendedWarrantyExpirationDate; }
            set { _extendedWarrantyExpirationDate = value; }
        }

        public int ExtendedWarrantyExpirationMileage
        {
            get { return _extendedWarrantyExpirationMileage; }
            set { _extendedWarrantyExpirationMileage = value; }
        }

        public string DealerName
        {
            get { return _dealerName; }
            set { _dealerName = value; }
        }

        public string DealerDin
        {
            get { return _dealerDin; }
            set { _dealerDin = value; }
        }

        public string DealerStreet
        {
            get { return _dealerStreet; }
            set { _dealerStreet = value; }
        }

        public string DealerAddress2
        {
            get { return _dealerAddress2; }
            set { _dealerAddress2 = value; }
        }

        public string DealerAddress3
        {
            get { return _dealerAddress3; }
            set { _dealerAddress3 = value; }
        }

        public string DealerCity
        {
            get { return _dealerCity; }
            set { _dealerCity = value; }
        }

        public string DealerState
        {
            get { return _dealerState; }
            set { _dealerState = value; }
        }

        public string DealerZip
        {
            get { return _dealerZip; }
            set { _dealerZip = value; }
        }

        /// <summary>
        /// DealerCityStateZip and DealerStreetCityStateZip are stored strings, not built from the
        /// parts. Setting DealerZip leaves both combined strings unchanged, so the combined and
        /// separate forms can drift apart.
        /// </summary>
        public string DealerCityStateZip
        {
            get { return _dealerCityStateZip; }
            set { _dealerCityStateZip = value; }
        }

        public string DealerStreetCityStateZip
        {
            get { return _dealerStreetCityStateZip; }
            set { _dealerStreetCityStateZip = value; }
        }

        /// <summary>
        /// Phone and fax are strings, so separators and extensions are kept exactly as assigned.
        /// </summary>
        public string DealerPhone
        {
            get { return _dealerPhone; }
            set { _dealerPhone = value; }
        }

        public string DealerFax
        {
            get { return _dealerFax; }
            set { _dealerFax = value; }
        }

        /// <summary>
        /// Sales and profit figures are decimal, while the prices and fees above are double. Mixing
        /// the two in one expression needs an explicit cast.
        /// </summary>
        public decimal VehicleSales
        {
            get { return _vehicleSales; }
            set { _vehicleSales = value; }
        }

        public decimal VehicleProfit
        {
            get { return _vehicleProfit; }
            set { _vehicleProfit = value; }
        }


        /// <summary>
        /// TotalProfit is not the sum of the profits beside it. Setting ExtendedWarrantyProfit to
        /// 100 and GapInsuranceProfit to 50 does not make TotalProfit 150; it keeps whatever was
        /// last assigned.
        /// </summary>
        public decimal TotalProfit
        {
            get { return _totalProfit; }
            set { _totalProfit = value; }
        }

        public decimal ExtendedWarrantyProfit
        {
            get { return _extendedWarrantyProfit; }
            set { _extendedWarrantyProfit = value; }
        }

        public decimal LifeDisabilityProfit
        {
            get { return _lifeDisabilityProfit; }
            set { _lifeDisabilityProfit = value; }
        }

        public decimal GapInsuranceProfit
        {
            get { return _gapInsuranceProfit; }
            set { _gapInsuranceProfit = value; }
        }

        public decimal OtherInsuranceProfit
        {
            get { return _otherInsuranceProfit; }
            set { _otherInsuranceProfit = value; }
        }

        public decimal FIProfit
        {
            get { return _fIProfit; }
            set { _fIProfit = value; }
        }

        public decimal NotaryProfit
        {
            get { return _notaryProfit; }
            set { _notaryProfit = value; }
        }

        /// <summary>
        /// DaysInInventory is stored separately and is not computed from InDate, so the two agree
        /// only if the caller keeps them in step.
        /// </summary>
        public DateTime InDate
        {
            get { return _inDate; }
            set { _inDate = value; }
        }

        /// <summary>
        /// DeliveredStatus is an int with no fixed set of codes. The trade vehicles each carry
        /// their own status properties as well.
        /// </summary>
        public int DeliveredStatus
        {
            get { return _deliveredStatus; }
            set { _deliveredStatus = value; }
        }

        public int DaysInInventory
        {
            get { return _daysInInventory; }
            set { _daysInInventory = value; }
        }

        public string AcquiredFrom
        {
            get { return _acquiredFrom; }
            set { _acquiredFrom = value; }
        }

        public string StockNumber
        {
            get { return _stockNumber; }
            set { _stockNumber = value; }
        }

        /// <summary>
        /// Year is a short and TwoDigitYear is a separate string. Setting Year to 2015 does not set
        /// TwoDigitYear to "15".
        /// </summary>
        public short Year
        {
            get { return _year; }
            set { _year = value; }
        }

        public string TwoDigitYear
        {
            get { return _twoDigitYear; }
            set { _twoDigitYear = value; }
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

        /// <summary>
        /// MakeModel and YearMakeModel are stored strings. Changing Make, Model or Year leaves them
        /// as they were.
        /// </summary>
        public string MakeModel
        {
            get { return _makeModel; }
            set { _makeModel = value; }
        }

        public string YearMakeModel
        {
            get { return _yearMakeModel; }
            set { _yearMakeModel = value; }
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

        /// <summary>
        /// Cylinders is a byte here, but the trade vehicles use short. Copying a trade value into
        /// this property needs an explicit cast; copying the other way is implicit.
        /// </summary>
        public byte Cylinders
        {
            get { return _cylinders; }
            set { _cylinders = value; }
        }

        /// <summary>
        /// Mileage is text, so commas or other characters are kept as given. MileageDistributed1
        /// and MileageDistributed2 are stored separately and are not split from it.
        /// </summary>
        public string Mileage
        {
            get { return _mileage; }
            set { _mileage = value; }
        }

        public string MileageDistributed1
        {
            get { return _mileageDistributed1; }
            set { _mileageDistributed1 = value; }
        }

        public string MileageDistributed2
        {
            get { return _mileageDistributed2; }
            set { _mileageDistributed2 = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// VinDistributed1 and VinDistributed2 are set independently of Vin. Assigning a new Vin
        /// leaves both as they were.
        /// </summary>
        public string Vin
        {
            get { return _vin; }
            set { _vin = value; }
        }

        public string VinDistributed1
        {
            get { return _vinDistributed1; }
            set { _vinDistributed1 = value; }
        }

        public string VinDistributed2
        {
            get { return _vinDistributed2; }
            set { _vinDistributed2 = value; }
        }

        /// <summary>
        /// GVWR and EmptyWeight are ints here but shorts on the trade vehicles. Moving a value into
        /// a trade slot needs an explicit cast, and in an unchecked context 33000 wraps to -32536.
        /// </summary>
        public int GVWR
        {
            get { return _gvwr; }
            set { _gvwr = value; }
        }

        public int EmptyWeight
        {
            get { return _emptyWeight; }
            set { _emptyWeight = value; }
        }

        /// <summary>
        /// AskingPrice is a double while the trade vehicles' asking prices are decimal. Converting
        /// between them needs an explicit cast, and going to double can drop digits beyond double
        /// precision.
        /// </summary>
        public double AskingPrice
        {
            get { return _askingPrice; }
            set { _askingPrice = value; }
        }

        /// <summary>
        /// The features are eight fixed, separately named string slots. There is no collection, so
        /// readers have to list Feature1 through Feature8 by name.
        /// </summary>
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

        public decimal Pack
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
        /// TotalCost is stored, not summed. With InCost at 5000 and AddedCost at 300, TotalCost
        /// stays at whatever was last assigned rather than becoming 5300.
        /// </summary>
        public decimal InCost
        {
            get { return _inCost; }
            set { _inCost = value; }
        }

        public decimal AddedCost
        {
            get { return _addedCost; }
            set { _addedCost = value; }
        }

        public decimal TotalCost
        {
            get { return _totalCost; }
            set { _totalCost = value; }
        }

        /// <summary>
        /// The first trade vehicle repeats the sold vehicle's properties under a Trade1 prefix.
        /// Several of them have different types, so copying between the two blocks is not always a
        /// plain assignment.
        /// </summary>
        public DateTime Trade1InDate
        {
            get { return _trade1InDate; }
            set { _trade1InDate = value; }
        }

        public int Trade1DeliveredStatus
        {
            get { return _trade1DeliveredStatus; }
            set { _trade1DeliveredStatus = value; }
        }

        public string Trade1AcquiredFrom
        {
            get { return _trade1AcquiredFrom; }
            set { _trade1AcquiredFrom = value; }
        }

        /// <summary>
        /// Trade1Year and Trade1TwoDigitYear are independent, as are Year and TwoDigitYear above;
        /// setting one does not fill in the other.
        /// </summary>
        public short Trade1Year
        {
            get { return _trade1Year; }
            set { _trade1Year = value; }
        }

        public string Trade1TwoDigitYear
        {
            get { return _trade1TwoDigitYear; }
            set { _trade1TwoDigitYear = value; }
        }

        public string Trade1Make
        {
            get { return _trade1Make; }
            set { _trade1Make = value; }
        }

        public string Trade1Model
        {
            get { return _trade1Model; }
            set { _trade1Model = value; }
        }

        public string Trade1Series
        {
            get { return _trade1Series; }
            set { _trade1Series = value; }
        }

        /// <summary>
        /// The combined Trade1 make and model strings are stored, not rebuilt when Trade1Make,
        /// Trade1Model or Trade1Year changes.
        /// </summary>
        public string Trade1MakeModel
        {
            get { return _trade1MakeModel; }
            set { _trade1MakeModel = value; }
        }

        public string Trade1YearMakeModel
        {
            get { return _trade1YearMakeModel; }
            set { _trade1YearMakeModel = value; }
        }

        public string Trade1Style
        {
            get { return _trade1Style; }
            set { _trade1Style = value; }
        }

        public string Trade1Color
        {
            get { return _trade1Color; }
            set { _trade1Color = value; }
        }

        /// <summary>
        /// Trade1Cylinders is a short, wider than the sold vehicle's byte Cylinders. Any value
        /// above 255 fits here but not there.
        /// </summary>
        public short Trade1Cylinders
        {
            get { return _trade1Cylinders; }
            set { _trade1Cylinders = value; }
        }

        public string Trade1Mileage
        {
            get { return _trade1Mileage; }
            set { _trade1Mileage = value; }
        }

        public string Trade1MileageDistributed1
        {
            get { return _trade1MileageDistributed1; }
            set { _trade1MileageDistributed1 = value; }
        }

        public string Trade1MileageDistributed2
        {
            get { return _trade1MileageDistributed2; }
            set { _trade1MileageDistributed2 = value; }
        }

        /// <summary>
        /// Trade1EmptyWeight is a short, so it holds weights up to 32767 only. The sold vehicle's
        /// EmptyWeight is an int without that limit.
        /// </summary>
        public short Trade1EmptyWeight
        {
            get { return _trade1EmptyWeight; }
            set { _trade1EmptyWeight = value; }
        }

        public string Trade1Title
        {
            get { return _trade1Title; }
            set { _trade1Title = value; }
        }

        public string Trade1Vin
        {
            get { return _trade1Vin; }
            set { _trade1Vin = value; }
        }

        public string Trade1VinDistributed1
        {
            get { return _trade1VinDistributed1; }
            set { _trade1VinDistributed1 = value; }
        }

        public string Trade1VinDistributed2
        {
            get { return _trade1VinDistributed2; }
            set { _trade1VinDistributed2 = value; }
        }

        /// <summary>
        /// Trade1GVWR is also a short with the same 32767 ceiling, while GVWR on the sold vehicle
        /// is an int.
        /// </summary>
        public short Trade1GVWR
        {
            get { return _trade1GVWR; }
            set { _trade1GVWR = value; }
        }

        /// <summary>
        /// Trade1AskingPrice and Trade1Pack are decimal. AskingPrice on the sold vehicle is a
        /// double, though Pack is decimal on both.
        /// </summary>
        public decimal Trade1AskingPrice
        {
            get { return _trade1AskingPrice; }
            set { _trade1AskingPrice = value; }
        }

        public string Trade1Feature1
        {
            get { return _trade1Feature1; }
            set { _trade1Feature1 = value; }
        }

        public string Trade1Feature2
        {
            get { return _trade1Feature2; }
            set { _trade1Feature2 = value; }
        }

        public string Trade1Feature3
        {
            get { return _trade1Feature3; }
            set { _trade1Feature3 = value; }
        }

        public string Trade1Feature4
        {
            get { return _trade1Feature4; }
            set { _trade1Feature4 = value; }
        }

        public string Trade1Feature5
        {
            get { return _trade1Feature5; }
            set { _trade1Feature5 = value; }
        }

        public string Trade1Feature6
        {
            get { return _trade1Feature6; }
            set { _trade1Feature6 = value; }
        }

        public string Trade1Feature7
        {
            get { return _trade1Feature7; }
            set { _trade1Feature7 = value; }
        }

        public string Trade1Feature8
        {
            get { return _trade1Feature8; }
            set { _trade1Feature8 = value; }
        }

        public decimal Trade1Pack
        {
            get { return _trade1Pack; }
            set { _trade1Pack = value; }
        }

        /// <summary>
        /// The second trade vehicle has its own set of properties, fully independent of the first.
        /// Assigning a Trade1 member never changes the matching Trade2 member.
        /// </summary>
        public DateTime Trade2InDate
        {
            get { return _trade2InDate; }
            set { _trade2InDate = value; }
        }

        public int Trade2DeliveredStatus
        {
            get { return _trade2DeliveredStatus; }
            set { _trade2DeliveredStatus = value; }
        }

        public string Trade2AcquiredFrom
        {
            get { return _trade2AcquiredFrom; }
            set { _trade2AcquiredFrom = value; }
        }

        public short Trade2Year
        {
            get { return _trade2Year; }
            set { _trade2Year = value; }
        }

        public string Trade2TwoDigitYear
        {
            get { return _trade2TwoDigitYear; }
            set { _trade2TwoDigitYear = value; }
        }

        public string Trade2Make
        {
            get { return _trade2Make; }
            set { _trade2Make = value; }
        }

        public string Trade2Model
        {
            get { return _trade2Model; }
            set { _trade2Model = value; }
        }

        public string Trade2Series
        {
            get { return _trade2Series; }
            set { _trade2Series = value; }
        }

        public string Trade2MakeModel
        {
            get { return _trade2MakeModel; }
            set { _trade2MakeModel = value; }
        }

        public string Trade2YearMakeModel
        {
            get { return _trade2YearMakeModel; }
            set { _trade2YearMakeModel = value; }
        }

        public string Trade2Style
        {
            get { return _trade2Style; }
            set { _trade2Style = value; }
        }

        public string Trade2Color
        {
            get { return _trade2Color; }
            set { _trade2Color = value; }
        }

        /// <summary>
        /// Like Trade1Cylinders, Trade2Cylinders is a short and needs an explicit cast to be copied
        /// into the byte Cylinders.
        /// </summary>
        public short Trade2Cylinders
        {
            get { return _trade2Cylinders; }
            set { _trade2Cylinders = value; }
        }

        public string Trade2Mileage
        {
            get { return _trade2Mileage; }
            set { _trade2Mileage = value; }
        }

        public string Trade2MileageDistributed1
        {
            get { return _trade2MileageDistributed1; }
            set { _trade2MileageDistributed1 = value; }
        }

        public string Trade2MileageDistributed2
        {
            get { return _trade2MileageDistributed2; }
            set { _trade2MileageDistributed2 = value; }
        }

        /// <summary>
        /// Trade2EmptyWeight is a short capped at 32767, unlike the int EmptyWeight of the sold
        /// vehicle.
        /// </summary>
        public short Trade2EmptyWeight
        {
            get { return _trade2EmptyWeight; }
            set { _trade2EmptyWeight = value; }
        }
    }
}

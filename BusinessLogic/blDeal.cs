/*
 * Computes the money figures of a financed sale with trade-ins and fees: sales tax, amount
 * financed, effective rate, periodic payment, credit life and disability premiums, finance charge
 * and total of payments. Callers set the input properties and call Calculate, which runs the
 * helpers in a fixed order and writes each result back into the shared fields that later steps
 * read. Sales tax must precede the amount financed, which sums it. AnalyzeOddDays must precede the
 * odd-days factor, because it rewrites UnitPeriods and OddDays. GetEffectiveRate reads
 * _amountFinanced and _prepaidFinanceCharge from the fields rather than from its parameters. When
 * credit insurance applies, the payment and premiums are found by repeating the payment
 * calculation until the premium total stops changing.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using DataAccess;
using Pelbeza;

namespace BusinessLogic
{
    /// <summary>
    /// Each input and each result is a private field behind a plain get/set property, and the
    /// public methods read and overwrite those fields directly. An instance therefore carries the
    /// results of one Calculate into the next, and there is no locking around that shared state.
    /// </summary>
    public class blDeal
    {

        #region Private Variables

        /// <summary>
        /// Calculate writes this twice: first as the pre-insurance sum, then, when credit insurance
        /// applies, with the settled premiums added. GetEffectiveRate reads it as the present value
        /// its rate must reproduce.
        /// </summary>
        private double _amountFinanced;
        private int _dealID;
        private string _trade1LienholderID;
        private int _trade1VehicleID;
        private int _trade2VehicleID;
        private double _retentionRate;
        private double _vsi;
        private double _paymentsPerYear;
        private string _salesTaxJurisdiction;
        /// <summary>
        /// Selects the case in GetSalesTaxAmount. 99 keeps _salesTax as supplied, and a value with
        /// no case uses the default formula.
        /// </summary>
        private int _salesTaxFormula;
        private byte _plateType;
        private double _salesCommission;
        private double _houseLoanPickupAmount;
        private byte _numberOfHouseLoanPickupPayments;
        private bool _pending;
        /// <summary>
        /// Calculate overwrites this from _financeType on every run, so a value set beforehand does
        /// not survive.
        /// </summary>
        private string _bankCompoundingPeriod;
        private DateTime _salesDate;
        /// <summary>
        /// An input only under formula 99; otherwise Calculate replaces it with the computed tax,
        /// which is never below 0.
        /// </summary>
        private double _salesTax;
        private double _trade1ACV;
        private double _trade2ACV;
        private double _otherInsurancePremium;
        private double _otherTax1;
        /// <summary>
        /// Two characters: the first is for life and the second for disability. "1" or "2" enables
        /// that coverage, and "2" in the first position also applies the 1.75 joint multiplier in
        /// the Net Payoff Life factor.
        /// </summary>
        private string _lifeDisabilityCoverage;
        /// <summary>
        /// Set by AnalyzeOddDays. When that method flags a payment date error, it leaves this at
        /// its previous value.
        /// </summary>
        private double _oddDays;
        /// <summary>
        /// AnalyzeOddDays uses this as its starting count and leaves it as a non-negative whole
        /// number of periods.
        /// </summary>
        private double _unitPeriods;
        private double _lifeInsurancePremium;
        private double _disabilityInsurancePremium;
        private double _payment;
        /// <summary>
        /// 0 clears VSI, GAP, other insurance and coverage and forces a 365-day year.
        /// HouseLoanCustomer switches the compounding period to exact days.
        /// </summary>
        private byte _financeType;
        private double _dealerFee1;
        private double _dealerFee2;
        private double _dealerFee3;
        private double _dealerFee4;
        private double _dealerFee5;
        private double _dealerFee6;
        private double _dealerFee7;
        private double _dealerFee8;
        private double _dealerFee9;
        private double _dealerFee10;
        private double _stateFee1;
        private double _stateFee2;
        private double _stateFee3;
        private double _stateFee4;
        private double _stateFee5;
        private double _stateFee6;
        private double _stateFee7;
        private double _stateFee8;
        private double _stateFee9;
        private double _stateFee10;
        private double _rebate;
        /// <summary>
        /// Added to the loan date to get the first payment date. Because this is a short,
        /// (_daysToFirstPayment - 16) / 30 in the partial-term life premium is an integer division.
        /// </summary>
        private short _daysToFirstPayment;
        private string _lifeDisabilityFactorsSet;
        private string _disabilityInsuranceType;
        private string _lifeInsuranceType;
        private double _disabilityInsuranceTerm;
        private double _lifeInsuranceTerm;
        private double _loanTerm;
        private double _yearLengthInDays;
        private double _nominalRate;
        /// <summary>
        /// Added to the principal for the payment calculations but kept out of the final amount
        /// financed, so it ends up inside the finance charge.
        /// </summary>
        private double _prepaidFinanceCharge;
        /// <summary>
        /// Annual percent at which the payments' present value equals the amount financed without
        /// the prepaid charge. It equals _nominalRate when that charge is 0.
        /// </summary>
        private double _effectiveRate;
        private int _bankID;
        private double _financeCharge;
        private double _gapInsurancePremium;
        private double _salesPrice;
        private double _cashDown;
        private double _stateTaxPercentage;
        private double _extendedWarranty;
        private DateTime _loanDate;
        private DateTime _deliveryDate;
        private double _payoff;
        private double _tradeAllowance;
        private double _localTaxPercentage;
        private double _totalOfPayments;

        #endregion

        #region Public Properties

        public int DealID
        {
            set { _dealID = value; }
            get { return _dealID; }
        }

        public string Trade1LienholderID
        {
            set { _trade1LienholderID = value; }
            get { return _trade1LienholderID; }
        }

        public int Trade1VehicleID
        {
            set { _trade1VehicleID = value; }
            get { return _trade1VehicleID; }
        }

        public int Trade2VehicleID
        {
            set { _trade2VehicleID = value; }
            get { return _trade2VehicleID; }
        }

        public double RetentionRate 
        {
            set { _retentionRate = value; }
            get { return _retentionRate; }
        }

        public double Vsi
        {
            set { _vsi = value; }
            get { return _vsi; }
        }

        public double PaymentsPerYear
        {
            set { _paymentsPerYear = value; }
            get { return _paymentsPerYear; }
        }

        public string SalesTaxJurisdiction
        {
            set { _salesTaxJurisdiction = value; }
            get { return _salesTaxJurisdiction; }
        }

        public int SalesTaxFormula
        {
            set { _salesTaxFormula = value; }
            get { return _salesTaxFormula; }
        }

        public byte PlateType
        {
            set { _plateType = value; }
            get { return _plateType; }
        }

        public double SalesCommission
        {
            set { _salesCommission = value; }
            get { return _salesCommission; }
        }

        public double HouseLoanPickupAmount
        {
            set { _houseLoanPickupAmount = value; }
            get { return _houseLoanPickupAmount; }
        }

        public byte NumberOfHouseLoanPickupPayments
        {
            set { _numberOfHouseLoanPickupPayments = value; }
            get { return _numberOfHouseLoanPickupPayments; }
        }

        public bool Pending
        {
            set { _pending = value; }
            get { return _pending; }
        }

        public DateTime SalesDate
        {
            set { _salesDate = value; }
            get { return _salesDate; }
        }

        public double SalesTax
        {
            set { _salesTax = value; }
            get { return _salesTax; }
        }

        public double Trade1ACV
        {
            set { _trade1ACV = value; }
            get { return _trade1ACV; }
        }

        public double Trade2ACV
        {
            set { _trade2ACV = value; }
            get { return _trade2ACV; }
        }

        public double OtherInsurancePremium
        {
            set { _otherInsurancePremium = value; }
            get { return _otherInsurancePremium; }
        }

        public double OtherTax1
        {
            set { _otherTax1 = value; }
            get { return _otherTax1; }
        }

        public string LifeDisabilityCoverage
        {
            set { _lifeDisabilityCoverage = value; }
            get { return _lifeDisabilityCoverage; }
        }

        /// <summary>
        /// AnalyzeOddDays writes through this property rather than the field.
        /// </summary>
        public double OddDays
        {
            set { _oddDays = value; }
            get { return _oddDays; }
        }

        public double UnitPeriods
        {
            set { _unitPeriods = value; }
            get { return _unitPeriods; }
        }

        public double LifeInsurancePremium
        {
            set { _lifeInsurancePremium = value; }
            get { return _lifeInsurancePremium; }
        }

        public double DisabilityInsurancePremium
        {
            set { _disabilityInsurancePremium = value; }
            get { return _disabilityInsurancePremium; }
        }

        public double Payment
        {
            set { _payment = value; }
            get { return _payment; }
        }

        public byte FinanceType
        {
            set { _financeType = value; }
            get { return _financeType; }
        }

        public double DealerFee1
        {
            set { _dealerFee1 = value; }
            get { return _dealerFee1; }
        }

        public double DealerFee2
        {
            set { _dealerFee2 = value; }
            get { return _dealerFee2; }
        }

        public double DealerFee3
        {
            set { _dealerFee3 = value; }
            get { return _dealerFee3; }
        }

        public double DealerFee4
        {
            set { _dealerFee4 = value; }
            get { return _dealerFee4; }
        }

        public double DealerFee5
        {
            set { _dealerFee5 = value; }
            get { return _dealerFee5; }
        }

        public double DealerFee6
        {
            set { _dealerFee6 = value; }
            get { return _dealerFee6; }
        }

        public double DealerFee7
        {
            set { _dealerFee7 = value; }
            get { return _dealerFee7; }
        }

        public double DealerFee8
        {
            set { _dealerFee8 = value; }
            get { return _dealerFee8; }
        }

        public double DealerFee9
        {
            set { _dealerFee9 = value; }
            get { return _dealerFee9; }
        }

        public double DealerFee10
        {
            set { _dealerFee10 = value; }
            get { return _dealerFee10; }
        }

        public double StateFee1
        {
            set { _stateFee1 = value; }
            get { return _stateFee1; }
        }

        public double StateFee2
        {
            set { _stateFee2 = value; }
            get { return _stateFee2; }
        }

        public double StateFee3
        {
            set { _stateFee3 = value; }
            get { return _stateFee3; }
        }

        public double StateFee4
        {
            set { _stateFee4 = value; }
            get { return _stateFee4; }
        }

        public double StateFee5
        {
            set { _stateFee5 = value; }
            get { return _stateFee5; }
        }

        public double StateFee6
        {
            set { _stateFee6 = value; }
            get { return _stateFee6; }
        }

        public double StateFee7
        {
            set { _stateFee7 = value; }
            get { return _stateFee7; }
        }

        public double StateFee8
        {
            set { _stateFee8 = value; }
            get { return _stateFee8; }
        }

        public double StateFee9
        {
            set { _stateFee9 = value; }
            get { return _stateFee9; }
        }

        public double StateFee10
        {
            set { _stateFee10 = value; }
            get { return _stateFee10; }
        }

        public double Rebate
        {
            set { _rebate = value; }
            get { return _rebate; }
        }

        public string LifeDisabilityFactorsSet
        {
            set { _lifeDisabilityFactorsSet = value; }
            get { return _lifeDisabilityFactorsSet; }
        }

        public string DisabilityInsuranceType
        {
            set { _disabilityInsuranceType = value; }
            get { return _disabilityInsuranceType; }
        }

        public string LifeInsuranceType
        {
            set { _lifeInsuranceType = value; }
            get { return _lifeInsuranceType; }
        }

        public double DisabilityInsuranceTerm
        {
            set { _disabilityInsuranceTerm = value; }
            get { return _disabilityInsuranceTerm; }
        }

        public double LifeInsuranceTerm
        {
            set { _lifeInsuranceTerm = value; }
            get { return _lifeInsuranceTerm; }
        }

        public double LoanTerm
        {
            set { _loanTerm = value; }
            get { return _loanTerm; }
        }

        public double YearLengthInDays
        {
            set { _yearLengthInDays = value; }
            get { return _yearLengthInDays; }
        }

        public string BankCompoundingPeriod
        {
            set { _bankCompoundingPeriod = value; }
            get { return _bankCompoundingPeriod; }
        }

        public short DaysToFirstPayment
        {
            set { _daysToFirstPayment = value; }
            get { return _daysToFirstPayment; }
        }

        public double NominalRate
        {
            set { _nominalRate = value; }
            get { return _nominalRate; }
        }

        public double PrepaidFinanceCharge
        {
            set { _prepaidFinanceCharge = value; }
            get { return _prepaidFinanceCharge; }
        }

        public int BankID
        {
            set { _bankID = value; }
            get { return _bankID; }
        }

        public double GapInsurancePremium
        {
            set { _gapInsurancePremium = value; }
            get { return _gapInsurancePremium; }
        }

        public double SalesPrice
        {
            set { _salesPrice = value; }
            get { return _salesPrice; }
        }

        public double CashDown
        {
            set { _cashDown = value; }
            get { return _cashDown; }
        }

        public double StateTaxPercentage
        {
            set { _stateTaxPercentage = value; }
            get { return _stateTaxPercentage; }
        }

        public double ExtendedWarranty
        {
            set { _extendedWarranty = value; }
            get { return _extendedWarranty; }
        }

        public DateTime LoanDate
        {
            set { _loanDate = value; }
            get { return _loanDate; }
        }

        public DateTime DeliveryDate
        {
            set { _deliveryDate = value; }
            get { return _deliveryDate; }
        }

        public double Payoff
        {
            set { _payoff = value; }
            get { return _payoff; }
        }

        public double TradeAllowance
        {
            set { _tradeAllowance = value; }
            get { return _tradeAllowance; }
        }

        public double LocalTaxPercentage
        {
            set { _localTaxPercentage = value; }
            get { return _localTaxPercentage; }
        }

        public double EffectiveRate
        {
            set { _effectiveRate = value; }
            get { return _effectiveRate; }
        }

        public double FinanceCharge
        {
            set { _financeCharge = value; }
            get { return _financeCharge; }
        }

        public double AmountFinanced
        {
            set { _amountFinanced = value; }
            get { return _amountFinanced; }
        }

        public double TotalOfPayments
        {
            set { _totalOfPayments = value; }
            get { return _totalOfPayments; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs the whole computation in place and returns nothing; results are read from the
        /// properties afterwards. The order is tax, pre-insurance amount financed, odd days,
        /// effective rate, periodic rate and present value, insurance factors, payment, then
        /// finance charge and total of payments.
        /// </summary>
        public void Calculate()
        {

            // Declared outside the premium loop so the principal of the loop's final pass is still
            // available once the loop ends.
            double newTotal = 0;
            double lifeFactor = 0;
            double disabilityFactor = 0;

            //if finance type is non-lease
            if (_financeType == 0)
            {
                // These are cleared before tax and amount financed are summed. Coverage "00" means
                // neither insurance factor is computed, so the payment skips the premium loop.
                _vsi = 0;
                _gapInsurancePremium = 0;
                _otherInsurancePremium = 0;
                _lifeDisabilityCoverage = "00";
                _yearLengthInDays = 365;
            }

            //calculate sales tax
            _salesTax = GetSalesTaxAmount();

            //get amount amount to be financed before credit insurance is calculated
            _amountFinanced = GetAmountFinancedBeforeCreditInsurance();

            //default the bank compounding period to something
            if (_financeType == (byte)DataAccess.FinanceType.HouseLoanCustomer)
            {
                // Only HouseLoanCustomer gets exact-day compounding; every other type, including
                // 0, gets monthly.
                _bankCompoundingPeriod = "Exact Days";
            }
            else
            {
                _bankCompoundingPeriod = "Monthly";
            }

            //declare some variables
            double oddDaysFactor, dblPeriodicRate, pvApp, NewPayment, insurancePremium, totalPremium, totalDisPremium, lastTotal;            
            // Example: a loan date of Jan 1 with 45 days to the first payment gives a first
            // payment date of Feb 15.
            DateTime dtFirstPaymentDate = _loanDate.AddDays(_daysToFirstPayment);
            // This must run before the next line, since it rewrites _unitPeriods and _oddDays.
            AnalyzeOddDays(dtFirstPaymentDate, _loanDate, _yearLengthInDays, _paymentsPerYear);
            // Whole periods plus the share of a period covered by odd days. Example: 1 unit
            // period, 15 odd days, a 365-day year and 12 payments a year give 1 + 15 / 30.4167 ≈
            // 1.4932.
            oddDaysFactor = _unitPeriods + _oddDays / (_yearLengthInDays / _paymentsPerYear);

            //calculate effective rate
            _effectiveRate = GetEffectiveRate(_nominalRate, _paymentsPerYear, _prepaidFinanceCharge, oddDaysFactor, _loanTerm, _yearLengthInDays, _oddDays, _unitPeriods, _financeType);

            //periodic rate
            if (_paymentsPerYear != 0)
            {
                // Example: 6% effective with 12 payments a year gives 0.005 per period.
                dblPeriodicRate = (_effectiveRate / 100) / _paymentsPerYear;
            }
            else
            {
                dblPeriodicRate = 0;
            }

            //present value of annuty of [term]
            if (dblPeriodicRate == 0)
            {
                // A zero rate gives a zero present value factor, and that factor is still passed
                // to both insurance factor calls below.
                pvApp = 0;
            }
            else
            {
                // Present value factor of one payment per period over _loanTerm, adjusted by the
                // odd-days factor.
                pvApp = UtilityCode.GetPresentValue(dblPeriodicRate, _loanTerm, oddDaysFactor);
            }

            //set lifefactor
            if (UtilityCode.Left(_lifeDisabilityCoverage, 1) == "1" || UtilityCode.Left(_lifeDisabilityCoverage, 1) == "2")
            {
                // A zero life term means no life premium even when life coverage is selected.
                if (_lifeInsuranceTerm == 0)
                {
                    lifeFactor = 0;
                }
                else
                {
                    lifeFactor = GetLifeFactor(dblPeriodicRate, pvApp, _lifeDisabilityCoverage, _loanTerm, _lifeInsuranceTerm, _lifeDisabilityFactorsSet, _lifeInsuranceType);
                }
            }

            //set Disabilityfactor
            if (UtilityCode.Right(_lifeDisabilityCoverage, 1) == "1" || UtilityCode.Right(_lifeDisabilityCoverage, 1) == "2")
            {
                if (_disabilityInsuranceTerm == 0)
                {
                    disabilityFactor = 0;
                }
                else
                {
                    daInsuranceFactor ifactor = new daInsuranceFactor();
                    // The disability factor comes straight from daInsuranceFactor, whereas the
                    // life factor goes through GetLifeFactor for its Net Payoff Life formulas.
                    disabilityFactor = ifactor.GetDisabilityFactor(dblPeriodicRate, pvApp, _lifeDisabilityCoverage, _loanTerm, _disabilityInsuranceTerm, _lifeDisabilityFactorsSet, _disabilityInsuranceType);
                }
            }

            //now determine the payment
            if (lifeFactor == 0 && disabilityFactor == 0)
            {
                // With no credit insurance the payment uses the effective rate on the
                // pre-insurance amount. The life and disability premium fields keep whatever they
                // held.
                _payment = CalculatePayment(_amountFinanced, _paymentsPerYear, _loanTerm, oddDaysFactor, _effectiveRate, _financeType);
            }
            else
            {
                NewPayment = 0;
                insurancePremium = 0;
                totalDisPremium = 0;
                totalPremium = 0;
                // Seeded at -1 so that a first pass with a non-negative premium total does not end
                // the loop.
                lastTotal = -1;
                // Premiums depend on the payment and the payment depends on the premiums, so this
                // repeats until the rounded total repeats, for at most 20 passes. Example: Net
                // Payoff Life, factor 0.01, no disability, 10000 financed gives premiums 100, 101,
                // 101.01, 101.01, so the fourth pass stops with a principal of 10101.01.
                for (int i = 1; i <= 20; i++)
                {
                    // Each pass's principal includes the prepaid finance charge and the previous
                    // pass's premium total, which is 0 on the first pass.
                    newTotal = _amountFinanced + _prepaidFinanceCharge + totalPremium;
                    // This loop prices with the nominal rate, while the no-insurance path uses the
                    // effective rate.
                    NewPayment = CalculatePayment(newTotal, _paymentsPerYear, _loanTerm, oddDaysFactor, _nominalRate, _financeType);

                    if (_lifeInsuranceType == "Net Payoff Life")
                    {
                        // A Net Payoff Life premium is a factor of the principal, not of the
                        // payments.
                        insurancePremium = Math.Round(newTotal * lifeFactor, 2);
                        totalPremium = insurancePremium;
                    }
                    else
                    {
                        if (_lifeInsuranceTerm == _loanTerm)
                        {
                            // Example: a payment of 300, a 48-month term and a factor of 0.0005
                            // give 7.20.
                            insurancePremium = Math.Round(NewPayment * _lifeInsuranceTerm * lifeFactor, 2);
                            totalPremium = insurancePremium;
                        }
                        else
                        {
                            // Example: factor 0.001, life term 36, loan term 60 and 30 days to
                            // first payment. (30 - 16) / 30 is 0 in integer math, so the factor is
                            // 0.001 / 37 × (36 × 85 - 1) ≈ 0.08268 per unit of payment.
                            double Factor = (lifeFactor / (_lifeInsuranceTerm + 1)) * ((_lifeInsuranceTerm * (2 * (_loanTerm) - _lifeInsuranceTerm + 1) + (_loanTerm) * (2 * ((_daysToFirstPayment - 16) / 30)) - 1));
                            insurancePremium = Math.Round(Factor * NewPayment, 2);
                            totalPremium = insurancePremium;
                        }
                    }

                    // Recomputed on every pass from the new payment; it is 0 when the disability
                    // factor is 0.
                    totalDisPremium = Math.Round(NewPayment * _disabilityInsuranceTerm * disabilityFactor, 2);
                    totalPremium = insurancePremium + totalDisPremium;

                    // Both parts are rounded to cents, so the total settles on an exact repeat.
                    if (totalPremium == lastTotal)
                    {
                        break;
                    }
                    else
                    {
                        lastTotal = totalPremium;
                    }

                }

                // The payment comes from the last pass's principal, and the premiums are those
                // computed from that payment.
                _payment = NewPayment;
                _lifeInsurancePremium = insurancePremium;
                _disabilityInsurancePremium = totalDisPremium;
                // From here on the amount financed includes the premium total of the last pass.
                // The prepaid finance charge stays out of it, in the finance charge below.
                _amountFinanced  = newTotal - _prepaidFinanceCharge;
            }

            // Example: a payment of 250.00 over 48 periods is 12000.00 in total; with 10500
            // financed, the finance charge is 1500.00.
            _financeCharge = _payment * _loanTerm - _amountFinanced;
            _totalOfPayments = _payment * _loanTerm;
        }

        /// <summary>
        /// Computes tax from current field values for the code in _salesTaxFormula. Several codes
        /// share a formula: 12, 15, 16 and the default; 11 and 14; 13 and 20; 18 and 23.
        /// </summary>
        public double GetSalesTaxAmount()
        {

            double taxAmount;
            // Example: 6% state and 1.5% local give 0.075.
            double taxRate = (_stateTaxPercentage + _localTaxPercentage) / 100;

            switch (_salesTaxFormula)
            {
                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP - Trade Allow - INSURANCE
                case 11:

                    // Example: price 20000, rebate 1000, warranty 1500, no add-on fees and trade
                    // 5000 give 15500 × 0.075 = 1162.50.
                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP - Trade Allow - GAP
                case 12:

                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP - NO TRANSACTION
                case 13:

                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee8 + _dealerFee9 + _dealerFee10) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D - Trade Allow - INSURANCE
                case 14:

                    taxAmount = ((_salesPrice - _rebate) + _extendedWarranty + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP - Trade Allow - GAP H&D
                case 15:

                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D - Trade Allow - GAP H&D
                case 16:

                    taxAmount = ((_salesPrice - _rebate) + _extendedWarranty + _gapInsurancePremium + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;

                //Sales - Amount Paid Off Trade - Cash Rebate
                case 17:

                    taxAmount = (_salesPrice + _dealerFee8 + _dealerFee9 + _dealerFee10 - _rebate - _tradeAllowance) * taxRate;
                    // Only this formula rounds, to whole units using Math.Round's default
                    // round-half-to-even rule, so 1162.5 becomes 1162 and 1163.5 becomes 1164.
                    taxAmount = Math.Round(taxAmount, 0);
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP + Title - Trade Allow - GAP H&D
                case 18:

                    // Same as 12 with dealer fee 1 added to the base.
                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee1 + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP + Title - NO TRANSACTION
                case 19:

                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee1 + _dealerFee8 + _dealerFee9 + _dealerFee10) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP - NO TRANSACTION
                case 20:

                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee8 + _dealerFee9 + _dealerFee10) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP + Title +ACCW - Trade Allow - (GAP H&D ACCW)
                case 21:

                    // Same as 12 with dealer fees 1 and 4 added to the base.
                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee1 + _dealerFee4 + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP + Title +ACCW - (GAP H&D ACCW)
                case 22:

                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee1 + _dealerFee4 + _dealerFee8 + _dealerFee9 + _dealerFee10) * taxRate;
                    break;

                //Sales + Service Contract + Dealer Add-ons + Acc H&D + GAP - Trade Allow - GAP H&D ACCW
                case 23:

                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee1 + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;

                //keep the sales tax already set on the deal
                case 99:

                    // The stored value is still subject to the negative check below.
                    taxAmount = _salesTax;
                    break;

                //Per State Code
                default:

                    // Any code with no case, including 0, lands here.
                    taxAmount = (_salesPrice - _rebate + _extendedWarranty + _gapInsurancePremium + _dealerFee8 + _dealerFee9 + _dealerFee10 - _tradeAllowance) * taxRate;
                    break;
            }

            //if this ended up being a negative figure, make it 0
            if (taxAmount < 0)
            {
                // Example: a trade allowance of 25000 against a price of 20000 makes the base
                // negative, so the tax is 0.
                taxAmount = 0;
            }

            return taxAmount;
        }
        
        /// <summary>
        /// Finds the annual percent at which the payment on the amount plus the prepaid charge,
        /// priced at the nominal rate, has a present value equal to _amountFinanced alone. The
        /// target and principal come from fields, so call this only after _amountFinanced is set.
        /// </summary>
        public double GetEffectiveRate(double nominalRate, double paymentsPerYear, double prepaidFinanceCharge, double oddDaysFactor, double loanTerm, double yearLengthInDays, double oddDays, double unitPeriods, byte financeType)
        {

            double EffectiveRate;
            double onePlusRate;
            double OddFactor = 0;

            if (prepaidFinanceCharge == 0)
            {
                // With no prepaid charge, the nominal rate already reproduces the amount financed.
                EffectiveRate = nominalRate;
            }
            else
            {
                double firstPeriodDiscount, RPeriods1;
                double amtFinanced = _amountFinanced + _prepaidFinanceCharge;
                double TPayment;
                // The starting guess is the nominal periodic rate; for example, 12% with 12
                // payments a year gives 0.01.
                double periodicRate = (nominalRate / 100) / paymentsPerYear;

                //Original monthly payment
                TPayment = CalculatePayment(amtFinanced, paymentsPerYear, loanTerm, oddDaysFactor, nominalRate, financeType);

                double PerRateNOW, PerPlusbpNOW, adjustedRate, POrig, PVFactor;

                //calculate Internal Rate of Return with the Newton method                
                for (int j = 1; j <= 3; j++)
                {

                    // Each of the three fixed passes computes the present value at r and at r +
                    // 0.0001, then takes a secant step; there is no convergence test.
                    PerRateNOW = periodicRate;
                    PerPlusbpNOW = PerRateNOW;
                    onePlusRate = 1 + PerRateNOW;
                    if (paymentsPerYear != 0)
                    {
                        if (yearLengthInDays / paymentsPerYear != 0)
                        {
                            // 1 + oddDays × r / days per period. When paymentsPerYear is 0, this
                            // block leaves OddFactor at its earlier value, which is 0 on the first
                            // pass.
                            OddFactor = 1 + ((oddDays * PerRateNOW) / (yearLengthInDays / paymentsPerYear));
                        }
                        else
                        {
                            OddFactor = 1;
                        }
                    }

                    if (OddFactor != 0)
                    {
                        if (Math.Pow(onePlusRate, unitPeriods) != 0)
                        {
                            // Discounts for the unit periods and odd days that come before the
                            // regular schedule.
                            firstPeriodDiscount = (1 / Math.Pow(onePlusRate, unitPeriods)) / OddFactor;
                        }
                        else
                        {
                            firstPeriodDiscount = 0;
                        }
                    }
                    else
                    {
                        firstPeriodDiscount = 0;
                    }

                    if (Math.Pow(onePlusRate, loanTerm) != 0)
                    {
                        RPeriods1 = 1 - (1 / Math.Pow(onePlusRate, loanTerm));
                    }
                    else
                    {
                        RPeriods1 = 1;
                    }
                    if (PerRateNOW != 0)
                    {
                        // Present value at r, rounded to 6 places: (1 + r) × discount × (1 - (1 +
                        // r)^-n) × payment / r.
                        POrig = Math.Round((onePlusRate * firstPeriodDiscount * RPeriods1 * TPayment / PerRateNOW), 6);
                    }
                    else
                    {
                        POrig = 0;
                    }

                    //Again
                    PerRateNOW = PerRateNOW + 0.0001;

                    // From here the same present value is recomputed at the bumped rate r +
                    // 0.0001.
                    onePlusRate = 1 + PerRateNOW;
                    if (paymentsPerYear != 0)
                    {
                        if (yearLengthInDays / paymentsPerYear != 0)
                        {
                            OddFactor = 1 + ((oddDays * PerRateNOW) / (yearLengthInDays / paymentsPerYear));
                        }
                        else
                        {
                            OddFactor = 1;
                        }
                    }
                    else
                    {
                        OddFactor = 1;
                    }

                    if (OddFactor != 0)
                    {
                        if (Math.Pow(onePlusRate, unitPeriods) != 0)
                        {
                            firstPeriodDiscount = (1 / Math.Pow(onePlusRate, unitPeriods)) / OddFactor;
                        }
                        else
                        {
                            firstPeriodDiscount = 0;
                        }
                    }
                    else
                    {
                        firstPeriodDiscount = 0;
                    }


                    if (Math.Pow(onePlusRate, loanTerm) != 0)
                    {
                        RPeriods1 = 1 - (1 / Math.Pow(onePlusRate, loanTerm));
                    }
                    else
                    {
                        RPeriods1 = 1;
                    }
                    if (PerRateNOW != 0)
                    {
                        PVFactor = Math.Round((onePlusRate * firstPeriodDiscount * RPeriods1 * TPayment / (PerRateNOW)), 6);
                    }
                    else
                    {
                        PVFactor = 0;
                    }

                    //Calculating adjustment factor and adjusting rate 
                    if (PVFactor - POrig != 0)
                    {
                        // A linear step toward the target. Example: POrig 10200, PVFactor 10190
                        // and a target of 10000 give (-200 / -10) × 0.0001 = 0.002, which is added
                        // to r.
                        adjustedRate = PerPlusbpNOW + (((_amountFinanced - POrig) / (PVFactor - POrig)) * 0.0001);
                    }
                    else
                    {
                        // If both present values are equal, the rate is kept.
                        adjustedRate = PerPlusbpNOW;
                    }

                    periodicRate = adjustedRate;
                }

                // Converts back to an annual percent: 12 × 100 × 0.0105 = 12.6.
                EffectiveRate = paymentsPerYear * 100 * periodicRate;
            }

            return EffectiveRate;
        }

        /// <summary>
        /// Level payment rounded to cents: principal divided by the present value factor at the
        /// given annual percent. Calculate passes the effective rate on its no-insurance path and
        /// the nominal rate in the premium loop; GetEffectiveRate also passes the nominal rate.
        /// </summary>
        public double CalculatePayment(double totalAmountFinanced, double paymentsPerYear, double loanTerm, double oddDaysFactor, double nominalRate, byte financeType)
        {

            double payment = 0;
            double periodicRate;
            double presentValueOfAnnuity;

            // With zero payments per year, the payment stays 0.
            if (paymentsPerYear != 0)
            {
                periodicRate = (nominalRate / 100) / paymentsPerYear;

                presentValueOfAnnuity = UtilityCode.GetPresentValue(periodicRate, loanTerm, oddDaysFactor);

                if (presentValueOfAnnuity != 0)
                {
                    // Example: if the factor comes back as 40.0, 12000 financed gives 300.00.
                    payment = totalAmountFinanced / presentValueOfAnnuity;
                }
                else
                {
                    periodicRate = 0;
                    presentValueOfAnnuity = 0;

                    if (loanTerm != 0)
                    {
                        // A zero factor falls back to straight division: 12000 over 48 gives
                        // 250.00.
                        payment = totalAmountFinanced / loanTerm;
                    }
                    else
                    {
                        payment = 0;
                    }
                }
            }

            return Math.Round(payment, 2);
        }

        /// <summary>
        /// Splits the time from loanDate to the first payment into whole monthly periods and
        /// leftover days. It steps the first payment date back month by month from the current
        /// UnitPeriods until it falls before loanDate, then measures days from loanDate to one step
        /// later. Both results are written through the properties.
        /// </summary>
        public void AnalyzeOddDays(DateTime dateOfFirstPayment, DateTime loanDate, double yearLengthInDays, double paymentsPerYear)
        {
            // i stays 1, so each shift is UnitPeriods - 1 months.
            int i = 1;
            DateTime paymentDate;
            double IntdueDay = loanDate.Day;
            bool paymentDateError = false;
            // If the first payment is not after loanDate, the loop never runs and UnitPeriods
            // keeps its incoming value.
            paymentDate = dateOfFirstPayment;

            //initial exception analysis
            //-------------------------------------------------------------

            //iterate to find out whether we're before the first payment date
            while (paymentDate > loanDate)
            {

                //determine: is the first payment before or after the loan date?
                paymentDate = dateOfFirstPayment.AddMonths((int)(UnitPeriods - 1) * i);

                //if it is...
                if (loanDate <= paymentDate)
                {
                    // Example: loan Jan 1, first payment Feb 15, UnitPeriods 0. Jan 15 is not
                    // before Jan 1, so UnitPeriods becomes -1; the next shift gives Dec 15, the
                    // loop ends, and the count is later made 1.
                    UnitPeriods = UnitPeriods - 1;
                    continue;
                }

                //-------------------------------------------------------------

                switch (dateOfFirstPayment.ToString("M/dd", CultureInfo.InvariantCulture))
                {

                    //for payment dates in February...

                    case "2/28": //February

                        //if the interest days due day is greater or equal to 28 and
                        //less or equal to 31
                        if (IntdueDay >= 28 && IntdueDay <= 31)
                        {
                            //flag the error
                            paymentDateError = true;
                        }

                        // This skips the day-31 test below. The shifted date is already before
                        // loanDate, so the loop ends next and the switch runs at most once per
                        // call.
                        continue;

                    case "2/29": //February Leap

                        //if the interest days due day is >= 29 and IntdueDay is smaller
                        //or equal to 31
                        if (IntdueDay >= 29 && IntdueDay <= 31)
                        {
                            //flag the error
                            paymentDateError = true;
                        }

                        // A leap-day first payment flags loan days 29 to 31.
                        continue;

                    //for payment dates in 30-day months...

                    case "4/30": //April

                        // "M/dd" with the invariant culture produces strings such as "4/30" and
                        // "11/30", so only these exact month-end dates reach the day-31 test.
                        break;

                    case "6/30": //June

                        break;

                    case "9/30": //September

                        break;

                    case "11/30": //November

                        break;

                    default:
                        // Any other first payment date skips the check.
                        continue;
                }

                //if not a leap year check interest days due day='31
                //if yes subtract the appropriate no of payments
                if (IntdueDay == 31)
                {
                    // A loan on the 31st against a 30-day month-end first payment is flagged.
                    paymentDateError = true;
                }
            }

            //if we have an error in the intdueday parameter, please take
            //the appropriate measures
            if (paymentDateError == true)
            {
                // When flagged, one more period is counted and OddDays is not recomputed, so it
                // keeps its value from before this call.
                UnitPeriods = UnitPeriods - 1;
                //do not continue day calculation since we found out
                //the payment date is incorrect
            }
            else
            {
                //if the payment date is ok, calculate ODD days
                //we add payment periods to the loan date (typically, 12 months)
                paymentDate = dateOfFirstPayment.AddMonths((int)UnitPeriods * i);

                //add or substract the false days (if true odd days are > 0)
                OddDays = UtilityCode.GetDaysBetweenDates(loanDate, paymentDate);

                // AddMonths clamps to the last day of a shorter month, so the lost days are added
                // back. Example: Mar 31 shifted back one month lands on Feb 28 in a non-leap year,
                // adding 31 - 28 = 3 days.
                if (paymentDate.Month != loanDate.Month)
                {
                    OddDays = OddDays + (dateOfFirstPayment.Day) - (paymentDate.Day);
                }
            }

            // UnitPeriods is negative after the backward steps; taking the absolute value turns,
            // for example, -1 into 1.
            UnitPeriods = Math.Abs(UnitPeriods);

        }

        /// <summary>
        /// Returns the life premium factor. Calculate multiplies a Net Payoff Life factor by the
        /// principal and any other type's factor by payment-based terms. Net Payoff Life uses fixed
        /// coefficients, one set for "OH" and one for every other factor set; other types come from
        /// daInsuranceFactor.
        /// </summary>
        public double GetLifeFactor(double periodicRate, double presentValueOfAnnuityOfTerm, string creditInsuranceCoverage, double loanTerm, double lifeTerm, string LifeDisabilityFactorsSet, string lifeInsuranceType)
        {
            daInsuranceFactor ifactor;
            double resetvalue = 0;
            double lifeRemainingTerm = 0;

            //get life Remaining term
            if (loanTerm > _lifeInsuranceTerm)
            {
                // Annuity factor of the months the loan runs past the life term. The test reads
                // the _lifeInsuranceTerm field while the formula uses lifeTerm; Calculate passes
                // that field as lifeTerm, so the two agree there.
                lifeRemainingTerm = (1 - Math.Pow(1 + periodicRate, (loanTerm - lifeTerm) * -1)) / periodicRate;
            }

            //calculate reset value
            resetvalue = lifeTerm - presentValueOfAnnuityOfTerm + lifeRemainingTerm;

            //calculate denominator
            double denominator = periodicRate * presentValueOfAnnuityOfTerm;

            // Applied when the first coverage character is "2".
            double jointCoverage = 1.75;

            //calculate life
            switch (lifeInsuranceType)
            {
                case "Net Payoff Life":

                    switch (LifeDisabilityFactorsSet)
                    {
                        case "OH":
                            // Example: reset 2, r 0.01 and denominator 0.4 give 2 × 1.01 / 0.4 ×
                            // 0.000692 ≈ 0.003495.
                            resetvalue = resetvalue * (1 + periodicRate) / denominator * 0.000692;
                            if (UtilityCode.Left(creditInsuranceCoverage, 1) == "2") resetvalue *= jointCoverage;
                            break;
                        default:
                            // The leading coefficient shrinks as the term grows. A 48-month term
                            // gives 0.705 / 10.64 ≈ 0.06626 before the divisions by the
                            // denominator and by 100.
                            resetvalue = 0.705 / (10 * (1 + ((0.032 * lifeTerm) / (24)))) * resetvalue / denominator / 100;
                            if (UtilityCode.Left(creditInsuranceCoverage, 1) == "2") resetvalue *= jointCoverage;
                            break;
                    }

                    break;
                default:
                    ifactor = new daInsuranceFactor();
                    // Every other life type is looked up with the same inputs.
                    resetvalue = ifactor.GetLifeFactor(LifeDisabilityFactorsSet, lifeInsuranceType, lifeTerm, creditInsuranceCoverage, loanTerm, periodicRate, presentValueOfAnnuityOfTerm);
                    break;
            }

            return resetvalue;
        }

        /// <summary>
        /// Reads _salesTax, so the tax must be computed first. No floor is applied, so a large down
        /// payment yields a negative amount. Example with no fees or insurance: 20000 + 1500
        /// warranty + 1162.50 tax + 3000 payoff - 1000 rebate - 2000 cash - 5000 trade = 17662.50.
        /// </summary>
        public double GetAmountFinancedBeforeCreditInsurance()
        {

            return _salesPrice + _extendedWarranty + _salesTax - _rebate - _cashDown - _tradeAllowance + _payoff + _stateFee1 + _stateFee2 + _stateFee3 + _stateFee4 + _stateFee5 + _stateFee6 + _stateFee7 + _stateFee8 + _stateFee9 + _stateFee10 + _dealerFee1 + _dealerFee2 + _dealerFee3 + _dealerFee4 + _dealerFee5 + _dealerFee6 + _dealerFee7 + _dealerFee8 + _dealerFee9 + _dealerFee10 + _vsi + _gapInsurancePremium + _otherInsurancePremium + _otherTax1;

        }

        #endregion
    }
}

/*
 * Pins blDeal's loan arithmetic to worked figures: sales tax, payment, amount financed, finance
 * charge, odd-day interest, effective rate, and credit life and disability premiums. Most tests
 * start from the Loan base deal and call Calculate. Others call single calculators
 * (CalculatePayment, GetEffectiveRate, GetSalesTaxAmount and the factor lookups) with explicit
 * arguments. Insurance factor rows go in through Db under a fresh set name with random IDs, so the
 * lookups see this test's own rows.
 */
using System;
using BusinessLogic;
using DataAccess;
using Xunit;

namespace Sk1.Tests
{
    public class DealCalculationTests
    {
        /// <summary>
        /// The base deal is 10000 at 6% state tax with a 10 fee and 610 down, so with no coverage
        /// ("00") the amount financed is 10000 + 600 + 10 − 610 = 10000, as the 45-day test
        /// asserts; the loan is 12% nominal over 12 monthly payments.
        /// </summary>
        private static blDeal Loan(short daysToFirstPayment, DateTime loanDate)
        {
            return new blDeal
            {
                FinanceType = 1, SalesPrice = 10000, StateTaxPercentage = 6, StateFee1 = 10, CashDown = 610, NominalRate = 12, PaymentsPerYear = 12,
                LoanTerm = 12, YearLengthInDays = 365, LoanDate = loanDate, DaysToFirstPayment = daysToFirstPayment, LifeDisabilityCoverage = "00"
            };
        }

        [Fact]
        public void CalculateFinancesTheDealWithCreditLifeAndDisabilityPremiums()
        {
            string set = "F" + Guid.NewGuid().ToString("N").Substring(0, 7);
            int id = new Random().Next(1000000, 2000000000);
            Db.Execute("INSERT INTO InsuranceFactors (FactorID, StateSet, InsuranceType, Term, SingleFactor, JointFactor) VALUES (@p0, @p1, 'Level Life', 12, 0.5, 0.8), (@p2, @p1, 'Disability 14 Day', 12, 1.0, 1.5)", id, set, id + 1);
            blDeal deal = Loan(31, new DateTime(2030, 1, 15));
            deal.LifeDisabilityCoverage = "11";
            deal.LifeDisabilityFactorsSet = set;
            deal.LifeInsuranceType = "Level Life";
            deal.DisabilityInsuranceType = "Disability 14 Day";
            deal.LifeInsuranceTerm = 12;
            deal.DisabilityInsuranceTerm = 12;
            Assert.Empty(MessageBoxes.Capture(() => deal.Calculate()));
            // The amount financed is 10000 + 54.18 life + 108.35 disability = 10162.53, and the
            // finance charge is 12 × 902.93 = 10835.16 less that amount, giving 672.63.
            Assert.Equal(new[] { 600, 12, 902.93, 54.18, 108.35, 10162.53, 672.63 },
                new[] { deal.SalesTax, deal.EffectiveRate, deal.Payment, deal.LifeInsurancePremium, deal.DisabilityInsurancePremium, Math.Round(deal.AmountFinanced, 2), Math.Round(deal.FinanceCharge, 2) });
        }

        private static blDeal NetPayoffLoan(double prepaidFinanceCharge)
        {
            blDeal deal = Loan(31, new DateTime(2030, 1, 15));
            deal.LifeDisabilityCoverage = "10";
            deal.LifeDisabilityFactorsSet = "";
            deal.LifeInsuranceType = "Net Payoff Life";
            deal.LifeInsuranceTerm = 12;
            deal.PrepaidFinanceCharge = prepaidFinanceCharge;
            return deal;
        }

        [Fact]
        public void NetPayoffLifeIsChargedOnTheAmountFinancedNotOnThePayments()
        {
            blDeal deal = NetPayoffLoan(0);
            Assert.Empty(MessageBoxes.Capture(() => deal.Calculate()));
            // 0.0045926 (the net payoff factor at 1% a month over 12) × 10,046.14, not × 892.86 × 12 (49.21).
            Assert.Equal(new[] { 46.14, 892.59, 10046.14 }, new[] { deal.LifeInsurancePremium, deal.Payment, Math.Round(deal.AmountFinanced, 2) });
        }

        [Fact]
        public void WithCreditInsuranceThePrepaidFinanceChargeIsInTheFinanceChargeNotTheAmountFinanced()
        {
            blDeal deal = NetPayoffLoan(100);
            Assert.Empty(MessageBoxes.Capture(() => deal.Calculate()));
            // 12 × 901.52 = 10,818.24 repays 10,000 + 46.73 premium + 100 prepaid + 671.51 interest.
            Assert.Equal(new[] { 10046.73, 771.51 }, new[] { Math.Round(deal.AmountFinanced, 2), Math.Round(deal.FinanceCharge, 2) });
        }

        [Fact]
        public void PaymentsAreStandardLoanPaymentsAndOddDaysAddSimpleInterest()
        {
            blDeal deal = new blDeal();
            // 888.49 is the standard payment on 10000 at 1% a month over 12 months; the fourth
            // argument gives the same result at 0 or 1 here.
            Assert.Equal(888.49, deal.CalculatePayment(10000, 12, 12, 1, 12, 1));
            Assert.Equal(888.49, deal.CalculatePayment(10000, 12, 12, 0, 12, 1));
            // With the fifth argument at 0 there is no interest, so the payment is 10000 / 12 =
            // 833.33; with the second argument at 0 the payment is 0.
            Assert.Equal(833.33, deal.CalculatePayment(10000, 12, 12, 1, 0, 1));
            Assert.Equal(0, deal.CalculatePayment(10000, 0, 12, 1, 12, 1));

            blDeal fortyFiveDays = Loan(45, new DateTime(2030, 1, 1));
            fortyFiveDays.Calculate();
            // 45 days from January 1, 2030 reaches February 15: one whole month to February 1 plus
            // 14 odd days, whose simple interest lifts the payment above 888.49 to 892.58.
            Assert.Equal(new[] { 1, 14, 10000, 892.58 }, new[] { fortyFiveDays.UnitPeriods, fortyFiveDays.OddDays, fortyFiveDays.AmountFinanced, fortyFiveDays.Payment });
            blDeal thirtyDays = Loan(30, new DateTime(2030, 1, 1));
            thirtyDays.Calculate();
            // 30 days reaches only January 31, short of a whole month, so all 30 days are odd days
            // and the payment of 888.37 comes out below the one-month figure.
            Assert.Equal(new[] { 0, 30, 888.37 }, new[] { thirtyDays.UnitPeriods, thirtyDays.OddDays, thirtyDays.Payment });
        }

        [Fact]
        public void APrepaidFinanceChargeRaisesTheEffectiveRateToTheRateOnTheAmountReceived()
        {
            blDeal deal = new blDeal { AmountFinanced = 10000, PrepaidFinanceCharge = 200 };
            // With no prepaid charge the effective rate equals the 12% nominal rate; a 200 prepaid
            // charge on 10000 raises it to about 15.778%.
            Assert.Equal(12, deal.GetEffectiveRate(12, 12, 0, 1, 12, 365, 0, 1, 1));
            Assert.Equal(15.778, Math.Round(deal.GetEffectiveRate(12, 12, 200, 1, 12, 365, 0, 1, 1), 3));
        }

        [Fact]
        public void SalesTaxFollowsTheChosenFormula()
        {
            blDeal deal = new blDeal { SalesPrice = 10000, Rebate = 500, TradeAllowance = 2000, DealerFee1 = 300, DealerFee8 = 100, StateTaxPercentage = 6, LocalTaxPercentage = 1.5 };
            // This first assertion runs before any formula is set; formulas 18, 13 and 17 then
            // each give their own amount from the same deal.
            Assert.Equal(570, deal.GetSalesTaxAmount(), 6);
            deal.SalesTaxFormula = 18;
            Assert.Equal(592.5, deal.GetSalesTaxAmount(), 6);
            deal.SalesTaxFormula = 13;
            Assert.Equal(720, deal.GetSalesTaxAmount(), 6);
            deal.SalesTaxFormula = 17;
            deal.Rebate = 510;
            Assert.Equal(569, deal.GetSalesTaxAmount());
            // Formula 99 returns the SalesTax already set instead of computing one.
            deal.SalesTaxFormula = 99;
            deal.SalesTax = 123.45;
            Assert.Equal(123.45, deal.GetSalesTaxAmount());
            // With the trade allowance above the price, formula 0 gives 0 rather than a negative
            // tax.
            deal.SalesTaxFormula = 0;
            deal.TradeAllowance = 20000;
            Assert.Equal(0, deal.GetSalesTaxAmount());
        }

        [Fact]
        public void LifeAndDisabilityFactorsComeFromTheSetOrTheNetPayoffFormulaWithJointCoverHigher()
        {
            string set = "G" + Guid.NewGuid().ToString("N").Substring(0, 7);
            int id = new Random().Next(1000000, 2000000000);
            Db.Execute("INSERT INTO InsuranceFactors (FactorID, StateSet, InsuranceType, Term, SingleFactor, JointFactor) VALUES (@p0, @p1, 'Level Life', 24, 0.5, 0.8), (@p2, @p1, 'Disability 14 Day', 24, 1.0, 1.5)", id, set, id + 1);
            // pv is the present value of 12 payments of 1 at 1% a month, which is the factor
            // passed to the net payoff formula.
            blDeal deal = new blDeal { LifeInsuranceTerm = 12 };
            daInsuranceFactor factors = new daInsuranceFactor();
            double pv = (1 - Math.Pow(1.01, -12)) / 0.01;
            double singleNet = 0, jointNet = 0, joint = 0, single = 0, jointDisability = 0, beyondTable = 1;
            Assert.Empty(MessageBoxes.Capture(() =>
            {
                // The set has no Net Payoff Life rows, yet a factor comes back, so it is computed
                // rather than looked up; the joint "20" factor is higher than the single "10" one.
                singleNet = deal.GetLifeFactor(0.01, pv, "10", 12, 12, set, "Net Payoff Life");
                jointNet = deal.GetLifeFactor(0.01, pv, "20", 12, 12, set, "Net Payoff Life");
                // For Level Life, the table's single factor of 0.5 and joint factor of 0.8 at term
                // 24 come back as 0.005 and 0.008, a hundredth of the stored values.
                single = deal.GetLifeFactor(0.01, pv, "10", 24, 24, set, "Level Life");
                joint = deal.GetLifeFactor(0.01, pv, "20", 24, 24, set, "Level Life");
                jointDisability = factors.GetDisabilityFactor(0.01, pv, "02", 24, 24, set, "Disability 14 Day");
                // Term 36 has no row in this set, and the lookup returns 0.
                beyondTable = factors.GetDisabilityFactor(0.01, pv, "01", 36, 36, set, "Disability 14 Day");
            }));
            Assert.Equal(new[] { 0.0045926, 0.0080370, 0.005, 0.008, 0.02625, 0 }, new[] { singleNet, jointNet, single, joint, jointDisability, beyondTable }, new Close());
        }

        /// <summary>
        /// Compares doubles within 1e-7; GetHashCode returns 0 so that any two values within the
        /// tolerance hash alike.
        /// </summary>
        private class Close : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) { return Math.Abs(x - y) < 1e-7; }
            public int GetHashCode(double obj) { return 0; }
        }
    }
}

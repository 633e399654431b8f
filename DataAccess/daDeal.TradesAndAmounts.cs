/*
 * Holds the in-memory values of a deal's second trade vehicle, its money amounts (taxes, insurance
 * premiums and costs, fees, price, discount, cash down, payoff) and its delivery date, and gives
 * two methods that detach a trade vehicle from a stored deal. Each property passes straight
 * through to its backing field and never touches the database. The two methods each open their own
 * connection, set one vehicle ID column of the matching Deals row to NULL, and report any failure
 * in a message box instead of throwing.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Pelbeza;
namespace DataAccess
{
    public partial class daDeal
    {
        /// <summary>
        /// The Trade2 accessors do no validation or conversion, so null strings, empty strings and
        /// zero amounts are stored exactly as given.
        /// </summary>
        public string Trade2Title
        {
            get { return _trade2Title; }
            set { _trade2Title = value; }
        }

        public string Trade2Vin
        {
            get { return _trade2Vin; }
            set { _trade2Vin = value; }
        }

        /// <summary>
        /// The two distributed VIN strings are separate from Trade2Vin and from each other; nothing
        /// here checks them against it, so keeping them consistent is up to the callers.
        /// </summary>
        public string Trade2VinDistributed1
        {
            get { return _trade2VinDistributed1; }
            set { _trade2VinDistributed1 = value; }
        }

        public string Trade2VinDistributed2
        {
            get { return _trade2VinDistributed2; }
            set { _trade2VinDistributed2 = value; }
        }

        /// <summary>
        /// Int16 caps this at 32767, so a caller holding an int must cast explicitly, and an
        /// unchecked cast of a larger value wraps instead of failing.
        /// </summary>
        public Int16 Trade2GVWR
        {
            get { return _trade2GVWR; }
            set { _trade2GVWR = value; }
        }

        /// <summary>
        /// Trade2AskingPrice and Trade2Pack are decimal, while the amounts from DueOnDelivery
        /// onward are double, so moving a value between the two groups needs an explicit
        /// conversion.
        /// </summary>
        public decimal Trade2AskingPrice
        {
            get { return _trade2AskingPrice; }
            set { _trade2AskingPrice = value; }
        }

        /// <summary>
        /// The eight feature slots are independent fields rather than a collection, so a ninth
        /// feature would need its own property and field.
        /// </summary>
        public string Trade2Feature1
        {
            get { return _trade2Feature1; }
            set { _trade2Feature1 = value; }
        }

        public string Trade2Feature2
        {
            get { return _trade2Feature2; }
            set { _trade2Feature2 = value; }
        }

        public string Trade2Feature3
        {
            get { return _trade2Feature3; }
            set { _trade2Feature3 = value; }
        }

        public string Trade2Feature4
        {
            get { return _trade2Feature4; }
            set { _trade2Feature4 = value; }
        }

        public string Trade2Feature5
        {
            get { return _trade2Feature5; }
            set { _trade2Feature5 = value; }
        }

        public string Trade2Feature6
        {
            get { return _trade2Feature6; }
            set { _trade2Feature6 = value; }
        }

        public string Trade2Feature7
        {
            get { return _trade2Feature7; }
            set { _trade2Feature7 = value; }
        }

        public string Trade2Feature8
        {
            get { return _trade2Feature8; }
            set { _trade2Feature8 = value; }
        }

        public decimal Trade2Pack
        {
            get { return _trade2Pack; }
            set { _trade2Pack = value; }
        }

        /// <summary>
        /// DueOnDelivery is a stored value; nothing here derives it from the price, tax, fee or
        /// down payment properties.
        /// </summary>
        public double DueOnDelivery
        {
            get { return _dueOnDelivery; }
            set { _dueOnDelivery = value; }
        }

        public double SalesTax
        {
            get { return _salesTax; }
            set { _salesTax = value; }
        }

        public double OtherTax1
        {
            get { return _otherTax1; }
            set { _otherTax1 = value; }
        }

        public double Trade1ACV
        {
            get { return _trade1ACV; }
            set { _trade1ACV = value; }
        }

        public double Trade2ACV
        {
            get { return _trade2ACV; }
            set { _trade2ACV = value; }
        }

        public double LifeInsurancePremium
        {
            get { return _lifeInsurancePremium; }
            set { _lifeInsurancePremium = value; }
        }

        public double DisabilityInsurancePremium
        {
            get { return _disabilityInsurancePremium; }
            set { _disabilityInsurancePremium = value; }
        }

        public double GapInsurancePremium
        {
            get { return _gapInsurancePremium; }
            set { _gapInsurancePremium = value; }
        }

        public double OtherInsurancePremium
        {
            get { return _otherInsurancePremium; }
            set { _otherInsurancePremium = value; }
        }

        public double TotalStateFees
        {
            get { return _totalStateFees; }
            set { _totalStateFees = value; }
        }

        public double TotalDealershipFees
        {
            get { return _totalDealershipFees; }
            set { _totalDealershipFees = value; }
        }

        /// <summary>
        /// TotalFees is stored, not summed, so setting TotalStateFees or TotalDealershipFees leaves
        /// it unchanged until a caller sets it too.
        /// </summary>
        public double TotalFees
        {
            get { return _totalFees; }
            set { _totalFees = value; }
        }

        public double Rebate
        {
            get { return _rebate; }
            set { _rebate = value; }
        }

        public double SalesPrice
        {
            get { return _salesPrice; }
            set { _salesPrice = value; }
        }

        public double SalesDiscount
        {
            get { return _salesDiscount; }
            set { _salesDiscount = value; }
        }

        public double CashDown
        {
            get { return _cashDown; }
            set { _cashDown = value; }
        }

        public double ExtendedWarranty
        {
            get { return _extendedWarranty; }
            set { _extendedWarranty = value; }
        }

        /// <summary>
        /// DeliveryDate is a DateTime value type and cannot hold null.
        /// </summary>
        public DateTime DeliveryDate
        {
            get { return _deliveryDate; }
            set { _deliveryDate = value; }
        }

        public double Payoff
        {
            get { return _payoff; }
            set { _payoff = value; }
        }

        public int PayoffVehicleID
        {
            get { return _payoffVehicleID; }
            set { _payoffVehicleID = value; }
        }

        public double OverAllowance
        {
            get { return _overAllowance; }
            set { _overAllowance = value; }
        }

        public double ExtendedWarrantyCost
        {
            get { return _extendedWarrantyCost; }
            set { _extendedWarrantyCost = value; }
        }

        public double LifeDisabilityCost
        {
            get { return _lifeDisabilityCost; }
            set { _lifeDisabilityCost = value; }
        }

        public double GapInsuranceCost
        {
            get { return _gapInsuranceCost; }
            set { _gapInsuranceCost = value; }
        }

        public double OtherInsuranceCost
        {
            get { return _otherInsuranceCost; }
            set { _otherInsuranceCost = value; }
        }

        public double DealerReserve
        {
            get { return _dealerReserve; }
            set { _dealerReserve = value; }
        }

        /// <summary>
        /// InCostOverride is a plain flag; nothing in these members reads it.
        /// </summary>
        public bool InCostOverride
        {
            get { return _inCostOverride; }
            set { _inCostOverride = value; }
        }

        /// <summary>
        /// Clears only Trade1VehicleID for the given deal; the in-memory trade properties and every
        /// other column of the row are left as they are.
        /// </summary>
        public void ClearTrade1Info(int thisID)
        {
            string s = @"UPDATE Deals SET Trade1VehicleID =NULL
                    WHERE DealID = @DealID";

            // Each call builds its own connection from the shared connection string, so no
            // connection state is carried between calls.
            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(s, conn);
                // DealID is sent as a parameter, not spliced into the SQL text.
                cmd.Parameters.AddWithValue("@DealID", thisID);
                // The affected row count is discarded, so a DealID with no matching row changes
                // nothing and raises no error.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any failure, from opening the connection or running the update, is shown to the
                // user and swallowed, so the caller cannot tell whether the row was changed.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs after success or failure; SqlConnection.Close does not throw on a
                // connection that never opened.
                conn.Close();
            }
        }

        /// <summary>
        /// Same steps as ClearTrade1Info, differing only in clearing Trade2VehicleID, so a change
        /// to one usually belongs in both.
        /// </summary>
        public void ClearTrade2Info(int thisID)
        {
            string s = @"UPDATE Deals SET Trade2VehicleID =NULL
                    WHERE DealID = @DealID";

            SqlConnection conn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(s, conn);
                cmd.Parameters.AddWithValue("@DealID", thisID);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // As in ClearTrade1Info, the error is shown and not rethrown.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }
    }
}

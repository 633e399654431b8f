/*
 * Removes a vehicle deal and its sale records, builds the ledger rows for a deal's sale, and reads
 * lists of delivered vehicles for reports. A deal shares its ID with the sold vehicle, so
 * Deals.DealID, VehicleSaleHeader.VehicleID and VehicleSaleDetails.VehicleID are all looked up
 * with the same number. Each method that queries the database opens its own SqlConnection from
 * UtilityCode.GetConnectionString and shows exceptions in a message box instead of throwing them,
 * so callers get the starting value or a partly filled table. FillVehicleSaleDetailsTempTable
 * writes Vehicle Inventory rows with the trade vehicle in ControlID. DeleteDeal later reads that
 * row to decide whether a trade-in vehicle goes with the deal.
 */
#region

using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Pelbeza;

#endregion

namespace DataAccess
{
    public partial class daDeal
    {
        #region Public Methods

        /// <summary>
        /// Deletes deal thisID together with its sale header and detail rows, and deletes each
        /// trade-in vehicle whose cost still equals the amount this deal booked for it. The sold
        /// vehicle itself is kept, and its DeliveredStatus is set from _deliveredStatus, so that
        /// field must hold the wanted status before the call. An exception is shown in a message
        /// box and the remaining steps are skipped, so statements that already ran stay applied.
        /// </summary>
        public void DeleteDeal(int thisID)
        {
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                int vehicleID1 = 0;
                int vehicleID2 = 0;

                string sqlStatement = @"SELECT Trade1VehicleID, Trade2VehicleID
                                FROM Deals WHERE DealID = @DealID";
                SqlCommand cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@DealID", thisID);
                SqlDataReader dr = cmd.ExecuteReader();
                // If more than one Deals row matched, the loop keeps the trade IDs of the last
                // one. A missing deal leaves HasRows false and skips the trade checks, while the
                // deletes and update below still run.
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        vehicleID1 = NullHandler.ToInt32(dr["Trade1VehicleID"]);
                        vehicleID2 = NullHandler.ToInt32(dr["Trade2VehicleID"]);
                    }
                    // The reader must be closed before the next command runs on this connection,
                    // because a SqlConnection without multiple active result sets allows only one
                    // open reader.
                    dr.Close();
                    daLedger ledger = new daLedger();
                    // The account is looked up once and reused for both trade slots, because the
                    // trade ACV rows in VehicleSaleDetails are booked to it.
                    int ledgerAccountID = ledger.GetLedgerAccountID(cn, "Vehicle Inventory");
                    if (vehicleID1 != 0)
                    {
                        // The trade's amount is found by the sold vehicle's ID (the deal ID) plus
                        // ControlID = trade vehicle ID, which are the keys
                        // FillVehicleSaleDetailsTempTable uses for trade ACV rows. This read must
                        // come before VehicleSaleDetails is cleared further down, or the amount
                        // would be gone.
                        sqlStatement = @"SELECT Amount FROM VehicleSaleDetails WHERE VehicleID = @VehicleID
                                   AND LedgerAccountID = @LedgerAccountID AND ControlID =@ControlID";
                        cmd = new SqlCommand(sqlStatement, cn);
                        cmd.Parameters.AddWithValue("@VehicleID", thisID);
                        cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                        cmd.Parameters.AddWithValue("@ControlID", vehicleID1);
                        decimal tradeCostForThisDeal = NullHandler.ToDecimal(cmd.ExecuteScalar());
                        // Example: the deal booked 5000 for the trade. If GetVehicleCost also
                        // returns 5000, the two are equal and the trade vehicle is deleted. If it
                        // returns 5600, they differ and the vehicle stays in Vehicles.
                        decimal vehicleCost = ledger.GetVehicleCost(vehicleID1, DateTime.MaxValue);
                        //If the Trade In Ledger Transactions Amount
                        //wipes our the difference between what the Vehicle Inventory Account
                        //Balance shows. Then this is an active trade. Delete it.
                        if (vehicleCost == tradeCostForThisDeal)
                        {
                            sqlStatement = "DELETE FROM Vehicles WHERE VehicleID = @Trade1";
                            cmd = new SqlCommand(sqlStatement, cn);
                            cmd.Parameters.AddWithValue("@Trade1", vehicleID1);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // Runs the same check for the second trade-in slot, keyed by vehicleID2 in
                    // ControlID.
                    if (vehicleID2 != 0)
                    {
                        sqlStatement = @"SELECT Amount FROM VehicleSaleDetails WHERE VehicleID = @VehicleID
                                   AND LedgerAccountID = @LedgerAccountID AND ControlID =@ControlID";
                        cmd = new SqlCommand(sqlStatement, cn);
                        cmd.Parameters.AddWithValue("@VehicleID", thisID);
                        cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                        cmd.Parameters.AddWithValue("@ControlID", vehicleID2);
                        decimal tradeCostForThisDeal = NullHandler.ToDecimal(cmd.ExecuteScalar());
                        decimal vehicleCost = ledger.GetVehicleCost(vehicleID2, DateTime.MaxValue);
                        //If the Trade In Ledger Transactions Amount
                        //wipes our the difference between what the Vehicle Inventory Account
                        //Balance shows. Then this is an active trade. Delete it.
                        if (vehicleCost == tradeCostForThisDeal)
                        {
                            sqlStatement = "DELETE FROM Vehicles WHERE VehicleID = @Trade2";
                            cmd = new SqlCommand(sqlStatement, cn);
                            cmd.Parameters.AddWithValue("@Trade2", vehicleID2);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                // This line is reached whether or not the deal row existed. Closing an already
                // closed SqlDataReader does nothing.
                dr.Close();
                // The deal, header and detail rows all share thisID, so these three deletes clear
                // the whole sale record.
                sqlStatement = "DELETE FROM Deals WHERE DealID = @DealID";
                cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@DealID", thisID);
                cmd.ExecuteNonQuery();
                sqlStatement = "DELETE FROM VehicleSaleHeader WHERE VehicleID = @VehicleID";
                cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@VehicleID", thisID);
                cmd.ExecuteNonQuery();
                sqlStatement = "DELETE FROM VehicleSaleDetails WHERE VehicleID = @VehicleID";
                cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@VehicleID", thisID);
                cmd.ExecuteNonQuery();

                // The sold vehicle is not deleted; only its DeliveredStatus is reset. If that
                // value is anything other than 1, the vehicle drops out of the sold-vehicle lists
                // in this class, which all filter on DeliveredStatus = 1.
                sqlStatement = @"UPDATE Vehicles SET DeliveredStatus = @DeliveredStatus WHERE VehicleID = @VehicleID";
                cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@DeliveredStatus", _deliveredStatus);
                cmd.Parameters.AddWithValue("@VehicleID", thisID);
                cmd.ExecuteNonQuery();
                cn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Scans every row and returns the InternalID of the last row whose ExternalID text equals
        /// thisExternalID, or 0 when none matches. The string comparison is exact and
        /// case-sensitive.
        /// </summary>
        private int GetInternalID(DataTable dt, string thisExternalID)
        {
            int internalID = 0;
            foreach (DataRow row in dt.Rows)
            {
                if (row["ExternalID"].ToString() == thisExternalID)
                {
                    internalID = NullHandler.ToInt32(row["InternalID"]);
                }
            }
            return internalID;
        }

        /// <summary>
        /// Reverse scan over the same kind of table: returns the LedgerAccountID text of the last
        /// row whose InternalID equals thisInternalID, or an empty string when none matches.
        /// </summary>
        private string GetExternalID(DataTable dt, int thisInternalID)
        {
            string externalID = "";
            foreach (DataRow row in dt.Rows)
            {
                if (NullHandler.ToInt32(row["InternalID"]) == thisInternalID)
                {
                    externalID = row["LedgerAccountID"].ToString();
                }
            }
            return externalID;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// The vehicleID argument is matched against Deals.DealID, which relies on the deal and
        /// sold vehicle sharing an ID. The method returns 0 if an exception occurs, and the finally
        /// block closes the connection in every case.
        /// </summary>
        public int GetCustomerID(int vehicleID)
        {
            int customerID = 0;
            SqlConnection con = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                con.Open();
                string sqlStatement = @"SELECT CustomerID FROM Deals WHERE DealID = @DealID";
                SqlCommand cmd = new SqlCommand(sqlStatement, con);
                cmd.Parameters.AddWithValue("@DealID", vehicleID);
                customerID = NullHandler.ToInt32(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                con.Close();
            }
            return customerID;
        }

        /// <summary>
        /// The "Wholesale" starting value is returned only when an exception is thrown before the
        /// assignment. Otherwise the converted query result replaces it, even when no deal row is
        /// found.
        /// </summary>
        public string GetSalesType(int vehicleID)
        {
            string salesType = "Wholesale";
            SqlConnection con = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                con.Open();
                string sqlStatement = @"SELECT SalesType FROM Deals WHERE DealID = @DealID";
                SqlCommand cmd = new SqlCommand(sqlStatement, con);
                cmd.Parameters.AddWithValue("@DealID", vehicleID);
                salesType = NullHandler.MyToString(cmd.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                con.Close();
            }
            return salesType;
        }

        /// <summary>
        /// Builds the ledger rows for deal dealID in memory from the deal fields held on this
        /// object; the only lookup is the salesman's last name. Every row has dealID as VehicleID,
        /// and ControlID names the deal, trade vehicle, payoff vehicle or salesman the row belongs
        /// to. Revenue, premium, tax, fee, reserve and payoff amounts are negated, while discount,
        /// receivable, trade inventory and cash rows stay positive. Most rows are added only when
        /// their amount is nonzero.
        /// </summary>
        private DataTable FillVehicleSaleDetailsTempTable(int dealID)
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("VehicleID", typeof(int));
            dt.Columns.Add("LedgerAccountID", Type.GetType("System.Int32"));
            dt.Columns.Add("Amount", Type.GetType("System.Decimal"));
            dt.Columns.Add("ControlID", Type.GetType("System.Int32"));
            dt.Columns.Add("Memo", Type.GetType("System.String"));
            dt.Columns.Add("InCostOverride", Type.GetType("System.Boolean"));
            // This call comes before any LedgerAccountMapping property is read, because those
            // properties supply each row's account number.
            Pelbeza.LedgerAccountMapping.MapLedgerAccounts();

            string acctNumber;

            if (_salesPrice != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.SalesPrice);
                // Trade over-allowance (allowance above the trades' combined ACV) and the rebate
                // come off sales revenue. Example: price 20000, allowance 6000, ACVs 5000 and 0,
                // rebate 500 gives 20000 - (6000 - 5000) - 500 = 18500, stored as -18500.
                double thisValue = _salesPrice - (_tradeAllowance - (_trade1ACV + _trade2ACV)) - _rebate;
                dt.Rows.Add(dealID, acctNumber, thisValue * -1, dealID, "", false);
            }
            if (_salesDiscount != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.SalesDiscount);
                dt.Rows.Add(dealID, acctNumber, _salesDiscount, dealID, "", false);
            }
            if (_extendedWarranty != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.ExtendedWarranty);
                dt.Rows.Add(dealID, acctNumber, _extendedWarranty * -1, dealID, "", false);
            }

            // Sales tax and the total state fees are booked together as one negated row to the DMV
            // payable account.
            var dmvPayable = _salesTax + GetTotalStateFees();
            if (dmvPayable != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.DMVPayable);
                dt.Rows.Add(dealID, acctNumber, dmvPayable * -1, dealID, "", false);
            }
            var dealerFees = GetTotalDealershipFees();
            if (dealerFees != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.DealerFees);
                dt.Rows.Add(dealID, acctNumber, dealerFees * -1, dealID, "", false);
            }
            // Insurance premiums and dealer reserve are booked only when _financeType is nonzero.
            // The reserve is written as a pair, -R to the reserve account and +R to accounts
            // receivable, so the two rows sum to zero.
            if (_financeType != 0)
            {
                double lifeDisabilityPremium = NullHandler.ToDouble(_lifeInsurancePremium) + NullHandler.ToDouble(_disabilityInsurancePremium);
                if (lifeDisabilityPremium != 0)
                {
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.LifeDisabilityInsurancePremium);
                    dt.Rows.Add(dealID, acctNumber, lifeDisabilityPremium * -1, dealID, "", false);
                }

                if (_gapInsurancePremium != 0)
                {
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.GapInsurancePremium);
                    dt.Rows.Add(dealID, acctNumber, _gapInsurancePremium * -1, dealID, "", false);
                }
                if (_dealerReserve != 0)
                {
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.DealerReserve);
                    dt.Rows.Add(dealID, acctNumber, _dealerReserve * -1, dealID, "", false);
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.AccountsReceivable);
                    dt.Rows.Add(dealID, acctNumber, _dealerReserve, dealID, "", false);
                }
            }

            if (_otherInsurancePremium != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.OtherInsurancePremium);
                dt.Rows.Add(dealID, acctNumber, _otherInsurancePremium * -1, dealID, "", false);
            }
            if (_otherTax1 != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.OtherTax1);
                dt.Rows.Add(dealID, acctNumber, _otherTax1 * -1, dealID, "", false);
            }
            // Trade ACV rows take the trade vehicle's ID as ControlID and set InCostOverride to
            // true. DeleteDeal later finds this row by the sold vehicle ID, the Vehicle Inventory
            // account and that ControlID.
            if (_trade1ACV != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.VehicleInventory);
                dt.Rows.Add(dealID, acctNumber, _trade1ACV, _trade1VehicleID, "", true);
            }
            if (_trade2ACV != 0)
            {
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.VehicleInventory);
                dt.Rows.Add(dealID, acctNumber, _trade2ACV, _trade2VehicleID, "", true);
            }
            // With a nonzero _payoffVehicleID, the payoff goes to the house-loan account keyed by
            // that vehicle. Any other payoff goes to the payoff account keyed by _trade1VehicleID.
            if (_payoff != 0)
            {
                if (_payoffVehicleID != 0)
                {
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.HouseLoan);
                    dt.Rows.Add(dealID, acctNumber, _payoff * -1, _payoffVehicleID, "", false);
                }
                else
                {
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.Payoff);
                    dt.Rows.Add(dealID, acctNumber, _payoff * -1, _trade1VehicleID, "", false);
                }
            }
            // Example, not a house-loan customer: due on delivery 1000, cash down 2000, discount
            // 300, _vsi 100 gives one due-on-delivery row of 1000 + 2000 - 300 - 100 = 2600. For a
            // house-loan customer, the 1000 becomes its own house-loan row and the due-on-delivery
            // row gets 2000 - 300 - 100 = 1600.
            if (_dueOnDelivery + _cashDown != 0)
            {
                double vsiValue = 0;
                if (_financeType == (byte)DataAccess.FinanceType.HouseLoanCustomer)
                {
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.HouseLoan);
                    dt.Rows.Add(dealID, acctNumber, _dueOnDelivery, dealID, "", false);
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.DueOnDelivery);
                    vsiValue = _cashDown - _salesDiscount - _vsi;
                    dt.Rows.Add(dealID, acctNumber, vsiValue, dealID, "", false);
                }
                else
                {
                    acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.DueOnDelivery);
                    vsiValue = _dueOnDelivery + _cashDown - _salesDiscount - _vsi;
                    dt.Rows.Add(dealID, acctNumber, vsiValue, dealID, "", false);
                }
            }
            // Commission is written as a pair, +C to sales commission and -C to commissions
            // payable, with the salesman's ID as ControlID and his last name as memo. The pair is
            // added whenever a salesman is set, even when the commission is 0.
            if (_salesmanID != 0)
            {
                daEmployee emp = new daEmployee();
                string lastName = emp.GetLastName(_salesmanID);

                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.SalesCommission);
                dt.Rows.Add(dealID, acctNumber, _salesCommission, _salesmanID, lastName, false);
                acctNumber = Pelbeza.NullHandler.MyToString(LedgerAccountMapping.CommissionsPayable);
                dt.Rows.Add(dealID, acctNumber, _salesCommission * -1, _salesmanID, lastName, false);
            }
            return dt;
        }

        /// <summary>
        /// Runs the same query and produces the same output as GetListOfSoldVehiclesBetweenDates:
        /// VehicleID under the name ControlID plus the delivery date, for vehicles with
        /// DeliveredStatus 1.
        /// </summary>
        public DataTable GetListOfSoldVehiclesBetweenDates_Save(DateTime startDate, DateTime endDate)
        {
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            DataTable dt = new DataTable();
            try
            {
                cn.Open();
                dt.Columns.Add("ControlID", typeof(int));
                dt.Columns.Add("DeliveryDate", typeof(DateTime));
                string sqlStatement = @"SELECT Vehicles.VehicleID, VehicleSaleHeader.DeliveryDate FROM Vehicles 
                          INNER JOIN VehicleSaleHeader ON Vehicles.VehicleID = VehicleSaleHeader.VehicleID
                          WHERE Vehicles.DeliveredStatus = 1
                          AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate";
                SqlCommand cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    DataRow row = dt.NewRow();
                    row["ControlID"] = NullHandler.ToInt32(dr["VehicleID"]);
                    row["DeliveryDate"] = NullHandler.ToDateMin(dr["DeliveryDate"]);
                    dt.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dt;
        }

        /// <summary>
        /// BETWEEN includes both bounds. An endDate at midnight therefore excludes deliveries
        /// stamped later that same day when DeliveryDate carries a time.
        /// </summary>
        public DataTable GetListOfSoldVehiclesBetweenDates(DateTime startDate, DateTime endDate)
        {
            DataTable dt = new DataTable();
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                dt.Columns.Add("ControlID", typeof(int));
                dt.Columns.Add("DeliveryDate", typeof(DateTime));
                string sqlStatement = @"SELECT Vehicles.VehicleID, VehicleSaleHeader.DeliveryDate FROM Vehicles 
                          INNER JOIN VehicleSaleHeader ON Vehicles.VehicleID = VehicleSaleHeader.VehicleID
                          WHERE Vehicles.DeliveredStatus = 1
                          AND VehicleSaleHeader.DeliveryDate BETWEEN @StartDate AND @EndDate";
                SqlCommand cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@StartDate", startDate);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                // CloseConnection ties the connection to the reader, so dr.Close also closes cn.
                // The cn.Close in finally still closes the connection when an exception skips
                // dr.Close.
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    DataRow row = dt.NewRow();
                    row["ControlID"] = NullHandler.ToInt32(dr["VehicleID"]);
                    row["DeliveryDate"] = NullHandler.ToDateMin(dr["DeliveryDate"]);
                    dt.Rows.Add(row);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dt;
        }

        /// <summary>
        /// The comparison is a strict less-than, so a delivery exactly at thisDate is excluded,
        /// unlike GetListOfAllSoldVehicles, which uses &lt;=.
        /// </summary>
        public DataTable GetListOfSoldVehiclesBeforeDate(DateTime thisDate)
        {
            DataTable dt = new DataTable();
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                dt.Columns.Add("ControlID", typeof(int));
                dt.Columns.Add("DeliveryDate", typeof(DateTime));
                string sqlStatement = @"SELECT Vehicles.VehicleID, VehicleSaleHeader.DeliveryDate FROM Vehicles 
                          INNER JOIN VehicleSaleHeader ON Vehicles.VehicleID = VehicleSaleHeader.VehicleID
                          WHERE Vehicles.DeliveredStatus = 1
                          AND VehicleSaleHeader.DeliveryDate < @ThisDate";
                SqlCommand cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@ThisDate", thisDate);
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                while (dr.Read())
                {
                    DataRow row = dt.NewRow();
                    row["ControlID"] = NullHandler.ToInt32(dr["VehicleID"]);
                    row["DeliveryDate"] = NullHandler.ToDateMin(dr["DeliveryDate"]);
                    dt.Rows.Add(row);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dt;
        }

        /// <summary>
        /// Lists delivered vehicles whose deal has FinanceType 1 and a delivery on or before
        /// asOfDate, joining Deals on DealID = VehicleID. Each row carries the deal ID and a
        /// one-line display text made from the customer name and stock number.
        /// </summary>
        public DataTable GetDealsWithReserve(DateTime asOfDate)
        {
            DataTable dt = new DataTable();
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                dt.Columns.Add("DealID", typeof(int));
                dt.Columns.Add("Customer", typeof(string));
                string sqlStatement = @"SELECT v.VehicleID, v.StockNumber, d.CustomerID
                                FROM Vehicles v 
                                INNER JOIN Deals d ON v.VehicleID = d.DealID
                                INNER JOIN VehicleSaleHeader h ON v.VehicleID = h.VehicleID
                                WHERE v.DeliveredStatus = 1
                                AND d.FinanceType = 1
                                AND h.DeliveryDate <= @AsOfDate";
                SqlCommand cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@AsOfDate", asOfDate);
                SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                daCustomer customer = new daCustomer();
                while (dr.Read())
                {
                    DataRow row = dt.NewRow();
                    row["DealID"] = NullHandler.ToInt32(dr["VehicleID"]);
                    // The name is cut by UtilityCode.Left to 25 and padded with spaces to 29, then
                    // followed by the 5-character "  |  " and the stock number padded by
                    // MyPadRight to 8. As long as the text from Left is at most 29 characters, the
                    // stock number starts at character 35 on every row. GetCustomerFullName is
                    // called once per row while the reader is still open.
                    row["Customer"] = UtilityCode.Left(customer.GetCustomerFullName(NullHandler.ToInt32(dr["CustomerID"])), 25).PadRight(29, Convert.ToChar(" ")) + "  |  " + UtilityCode.MyPadRight(dr["StockNumber"].ToString(), 8);
                    dt.Rows.Add(row);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dt;
        }

        /// <summary>
        /// Unlike the other lists, this one returns VehicleID under its own name plus StockNumber,
        /// for every vehicle with DeliveredStatus 1 delivered on or before endDate. The reader is
        /// opened without CloseConnection, so dr.Close leaves cn open and the finally block closes
        /// it.
        /// </summary>
        public DataTable GetListOfAllSoldVehicles(DateTime endDate)
        {
            DataTable dt = new DataTable();
            SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                cn.Open();
                string sqlStatement = @"SELECT veh.VehicleID, veh.StockNumber, vsh.DeliveryDate 
                                FROM Vehicles veh
                                INNER JOIN VehicleSaleHeader vsh ON veh.VehicleID = vsh.VehicleID
                                    WHERE veh.DeliveredStatus = 1
                                    AND  vsh.DeliveryDate <= @EndDate";
                SqlCommand cmd = new SqlCommand(sqlStatement, cn);
                cmd.Parameters.AddWithValue("@EndDate", endDate);
                SqlDataReader dr = cmd.ExecuteReader();
                // Adding the columns after ExecuteReader works because no row is added until the
                // loop below.
                dt.Columns.Add("VehicleID", typeof(int));
                dt.Columns.Add("StockNumber", typeof(string));
                dt.Columns.Add("DeliveryDate", typeof(DateTime));
                while (dr.Read())
                {
                    DataRow row = dt.NewRow();
                    row["VehicleID"] = NullHandler.ToInt32(dr["VehicleID"]);
                    row["StockNumber"] = dr["StockNumber"].ToString();
                    row["DeliveryDate"] = NullHandler.ToDateMin(dr["DeliveryDate"]);
                    dt.Rows.Add(row);
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                cn.Close();
            }
            return dt;
        }
        #endregion
    }
}

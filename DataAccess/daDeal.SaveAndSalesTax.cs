/*
 * Persists a deal and its related vehicle and sale records, and reads the sales-tax formula and
 * sales-source lists used alongside them. Save first writes up to two trade-in vehicles through
 * daVehicle and stores the IDs they return in the trade fields. Only then does it insert or update
 * the Deals row, so the new trade IDs go into that row. It then updates the Vehicles row that
 * shares the deal's ID, upserts VehicleSaleHeader and replaces VehicleSaleDetails by bulk copy.
 * The lookup methods each open their own connection and run one query, and the private helpers add
 * up the fee fields.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using Pelbeza;

namespace DataAccess
{
    public partial class daDeal
    {
        #region Access Methods
        /// <summary>
        /// Writes every deal field to the database under thisDealID, in a fixed order: the trades,
        /// the Deals row, the vehicle status, the sale header, then the sale details. Each
        /// statement runs and commits on its own on one shared connection. The exception is the
        /// bulk copy, which opens a second connection. The method returns nothing, and a failure at
        /// any step shows a message box and skips the steps after it.
        /// </summary>
        public void Save(int thisDealID)
        {
            // The connection is closed in the finally block. That happens whether Save finishes,
            // or a step throws and the outer catch shows the error.
            SqlConnection linkObject = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                linkObject.Open();

                //Save Trade 1.
                daVehicle thisVehicle = new daVehicle();
                // A trade is saved only when its stock number is not the empty string. With "" the
                // whole block is skipped and _trade1VehicleID keeps whatever value it already had,
                // which is what goes into Trade1VehicleID below.
                if (_trade1StockNumber != "")
                {
                    thisVehicle.StockNumber = _trade1StockNumber;
                    thisVehicle.DeliveredStatus = _trade1DeliveredStatus;
                    thisVehicle.InDate = _trade1InDate;
                    thisVehicle.Year = _trade1Year;
                    thisVehicle.Make = _trade1Make;
                    thisVehicle.Model = _trade1Model;
                    thisVehicle.Series = _trade1Series;
                    thisVehicle.Style = _trade1Style;
                    thisVehicle.Color = _trade1Color;
                    thisVehicle.Cylinders = _trade1Cylinders;
                    thisVehicle.Mileage = _trade1Mileage;
                    thisVehicle.Title = _trade1Title;
                    thisVehicle.Vin = _trade1Vin;
                    thisVehicle.GVWR = _trade1GVWR;
                    thisVehicle.EmptyWeight = _trade1EmptyWeight;
                    thisVehicle.AskingPrice = _trade1AskingPrice;
                    thisVehicle.Feature1 = _trade1Feature1;
                    thisVehicle.Feature2 = _trade1Feature2;
                    thisVehicle.Feature3 = _trade1Feature3;
                    thisVehicle.Feature4 = _trade1Feature4;
                    thisVehicle.Feature5 = _trade1Feature5;
                    thisVehicle.Feature6 = _trade1Feature6;
                    thisVehicle.Feature7 = _trade1Feature7;
                    thisVehicle.Feature8 = _trade1Feature8;
                    thisVehicle.Pack = _trade1Pack;
                    // daVehicle.Save receives the current trade ID and returns an ID. That ID is
                    // written back to _trade1VehicleID before the deal parameters are built, so a
                    // trade saved for the first time is linked to the deal in this same call.
                    _trade1VehicleID = thisVehicle.Save(_trade1VehicleID);
                }
                //Save Trade 2.
                if (_trade2StockNumber != "")
                {
                    // The same daVehicle instance is reused for trade 2. Every property set for
                    // trade 1 is assigned again here, so none of trade 1's values carry over into
                    // trade 2.
                    thisVehicle.StockNumber = _trade2StockNumber;
                    thisVehicle.InDate = _trade2InDate;
                    thisVehicle.DeliveredStatus = _trade2DeliveredStatus;
                    thisVehicle.Year = _trade2Year;
                    thisVehicle.Make = _trade2Make;
                    thisVehicle.Model = _trade2Model;
                    thisVehicle.Series = _trade2Series;
                    thisVehicle.Style = _trade2Style;
                    thisVehicle.Color = _trade2Color;
                    thisVehicle.Cylinders = _trade2Cylinders;
                    thisVehicle.Mileage = _trade2Mileage;
                    thisVehicle.Title = _trade2Title;
                    thisVehicle.Vin = _trade2Vin;
                    thisVehicle.GVWR = _trade2GVWR;
                    thisVehicle.EmptyWeight = _trade2EmptyWeight;
                    thisVehicle.AskingPrice = _trade2AskingPrice;
                    thisVehicle.Feature1 = _trade2Feature1;
                    thisVehicle.Feature2 = _trade2Feature2;
                    thisVehicle.Feature3 = _trade2Feature3;
                    thisVehicle.Feature4 = _trade2Feature4;
                    thisVehicle.Feature5 = _trade2Feature5;
                    thisVehicle.Feature6 = _trade2Feature6;
                    thisVehicle.Feature7 = _trade2Feature7;
                    thisVehicle.Feature8 = _trade2Feature8;
                    thisVehicle.Pack = _trade2Pack;
                    // As with trade 1, the returned ID replaces _trade2VehicleID, and
                    // @Trade2VehicleID reads it later in this method.
                    _trade2VehicleID = thisVehicle.Save(_trade2VehicleID);
                }

                //Save Deal.                
                string sqlText = "SELECT COUNT(*) FROM Deals WHERE DealID = @DealID";
                // Counts the Deals rows with this ID to decide between INSERT and UPDATE. A count
                // of 0 means the deal is new; any other count means it already exists.
                SqlCommand thisCommand = new SqlCommand(sqlText, linkObject);
                thisCommand.Parameters.AddWithValue("@DealID", thisDealID);
                if (Convert.ToInt16(thisCommand.ExecuteScalar()) == 0)
                {
                    // The insert supplies DealID explicitly from thisDealID rather than letting
                    // the database generate it. The caller must therefore pass the ID the deal
                    // should have.
                    sqlText = @"INSERT INTO Deals
                    (DealID, SalesSource, SalesType,
                    FinanceType, LoanDate,
                    RetentionRate, PrepaidFinanceCharge,
                    Vsi, NominalRate, EffectiveRate, YearLengthInDays,
                    LoanTerm, LifeInsuranceTerm,
                    DisabilityInsuranceTerm, Payment, DaysToFirstPayment,
                    AmountFinanced, FinanceCharge,
                    PaymentsPerYear, ExtendedWarrantyCompanyID,
                    ExtendedWarrantyMonths, ExtendedWarrantyMiles,
                    GapInsuranceCompanyID, LifeDisabilityCompanyID,
                    OtherInsuranceCompanyID,
                    LifeInsurancePremium, DisabilityInsurancePremium,
                    LifeDisabilityCoverage, LifeInsuranceType,
                    DisabilityInsuranceType, LifeDisabilityFactorsSet,
                    SalesTaxFormulaID,
                    StateTaxPercentage, LocalTaxPercentage,
                    PlateType, PlateNumber, 
                    PlateExpirationDate, HouseLoanPickupAmount,
                    NumberOfHouseLoanPickupPayments, 
                    SalesPrice, TradeAllowance, TotalACV, CashDown, 
                    Rebate, SalesTax, FeeSetID, Notes,
                    StateFee1, StateFee2, StateFee3, StateFee4, StateFee5,
                    StateFee6, StateFee7, StateFee8, StateFee9, StateFee10,
                    DealerFee1, DealerFee2, DealerFee3, DealerFee4, DealerFee5,
                    DealerFee6, DealerFee7, DealerFee8, DealerFee9, DealerFee10,
                    CustomerID, AutoInsuranceAgentID, AutoInsuranceCompanyID,
                    AutoInsurancePolicyNumber, AutoInsuranceEffectiveDate, 
                    AutoInsuranceExpirationDate, AutoInsuranceCollisionDeductible, 
                    AutoInsuranceComprehensiveDeductible, BankID,
                    Trade1VehicleID, Trade2VehicleID, Trade1LienholderID,
                    SalesmanID, SalesCommission, PayoffVehicleID)   
                    VALUES
                    (@DealID, @SalesSource, @SalesType,
                    @FinanceType, @LoanDate,
                    @RetentionRate, @PrepaidFinanceCharge,
                    @Vsi, @NominalRate, @EffectiveRate, @YearLengthInDays,
                    @LoanTerm, @LifeInsuranceTerm,
                    @DisabilityInsuranceTerm, @Payment, @DaysToFirstPayment,
                    @AmountFinanced, @FinanceCharge,
                    @PaymentsPerYear, @ExtendedWarrantyCompanyID,
                    @ExtendedWarrantyMonths, @ExtendedWarrantyMiles,
                    @GapInsuranceCompanyID, @LifeDisabilityCompanyID,
                    @OtherInsuranceCompanyID,
                    @LifeInsurancePremium, @DisabilityInsurancePremium,
                    @LifeDisabilityCoverage, @LifeInsuranceType,
                    @DisabilityInsuranceType, @LifeDisabilityFactorsSet,
                    @SalesTaxFormulaID,
                    @StateTaxPercentage, @LocalTaxPercentage,
                    @PlateType, @PlateNumber, 
                    @PlateExpirationDate, @HouseLoanPickupAmount,
                    @NumberOfHouseLoanPickupPayments, 
                    @SalesPrice, @TradeAllowance, @TotalACV, @CashDown, 
                    @Rebate, @SalesTax, @FeeSetID, @Notes,
                    @StateFee1, @StateFee2, @StateFee3, @StateFee4, @StateFee5,
                    @StateFee6, @StateFee7, @StateFee8, @StateFee9, @StateFee10,
                    @DealerFee1, @DealerFee2, @DealerFee3, @DealerFee4, @DealerFee5,
                    @DealerFee6, @DealerFee7, @DealerFee8, @DealerFee9, @DealerFee10,
                    @CustomerID, @AutoInsuranceAgentID, @AutoInsuranceCompanyID, 
                    @AutoInsurancePolicyNumber, @AutoInsuranceEffectiveDate, 
                    @AutoInsuranceExpirationDate, @AutoInsuranceCollisionDeductible, 
                    @AutoInsuranceComprehensiveDeductible,
                    @BankID, @Trade1VehicleID, @Trade2VehicleID, @Trade1LienholderID,
                    @SalesmanID, @SalesCommission, @PayoffVehicleID)";
                }
                else
                {
                    // The update sets every column except DealID, and it matches rows only by
                    // DealID.
                    sqlText = @"UPDATE Deals  
                    SET SalesSource = @SalesSource, SalesType = @SalesType,
                    FinanceType = @FinanceType, LoanDate = @LoanDate,
                    RetentionRate = @RetentionRate, PrepaidFinanceCharge = @PrepaidFinanceCharge,
                    Vsi = @Vsi, NominalRate = @NominalRate, EffectiveRate = @EffectiveRate, 
                    YearLengthInDays = @YearLengthInDays,
                    LoanTerm = @LoanTerm, LifeInsuranceTerm = @LifeInsuranceTerm,
                    DisabilityInsuranceTerm = @DisabilityInsuranceTerm, Payment = @Payment, DaysToFirstPayment = @DaysToFirstPayment,
                    AmountFinanced = @AmountFinanced, FinanceCharge = @FinanceCharge,
                    PaymentsPerYear = @PaymentsPerYear, ExtendedWarrantyCompanyID = @ExtendedWarrantyCompanyID,
                    ExtendedWarrantyMonths = @ExtendedWarrantyMonths, ExtendedWarrantyMiles = @ExtendedWarrantyMiles,
                    GapInsuranceCompanyID = @GapInsuranceCompanyID, LifeDisabilityCompanyID = @LifeDisabilityCompanyID,
                    OtherInsuranceCompanyID = @OtherInsuranceCompanyID,
                    LifeInsurancePremium = @LifeInsurancePremium, DisabilityInsurancePremium = @DisabilityInsurancePremium,
                    LifeDisabilityCoverage = @LifeDisabilityCoverage, LifeInsuranceType = @LifeInsuranceType,
                    DisabilityInsuranceType = @DisabilityInsuranceType, LifeDisabilityFactorsSet = @LifeDisabilityFactorsSet,
                    SalesTaxFormulaID = @SalesTaxFormulaID,
                    StateTaxPercentage = @StateTaxPercentage, LocalTaxPercentage = @LocalTaxPercentage, 
                    PlateType = @PlateType, PlateNumber = @PlateNumber, 
                    PlateExpirationDate = @PlateExpirationDate, HouseLoanPickupAmount = @HouseLoanPickupAmount, 
                    NumberOfHouseLoanPickupPayments = @NumberOfHouseLoanPickupPayments, 
                    SalesPrice = @SalesPrice, TradeAllowance = @TradeAllowance, TotalACV = @TotalACV,
                    CashDown = @CashDown, Rebate = @Rebate,
                    SalesTax = @SalesTax, FeeSetID = @FeeSetID, Notes = @Notes,
                    StateFee1 = @StateFee1, StateFee2 = @StateFee2, StateFee3 = @StateFee3,
                    StateFee4 = @StateFee4, StateFee5 = @StateFee5, StateFee6 = @StateFee6,
                    StateFee7 = @StateFee7, StateFee8 = @StateFee8, StateFee9 = @StateFee9,
                    StateFee10 = @StateFee10,
                    DealerFee1 = @DealerFee1, DealerFee2 = @DealerFee2, DealerFee3 = @DealerFee3,    
                    DealerFee4 = @DealerFee4, DealerFee5 = @DealerFee5, DealerFee6 = @DealerFee6,    
                    DealerFee7 = @DealerFee7, DealerFee8 = @DealerFee8, DealerFee9 = @DealerFee9,
                    DealerFee10 = @DealerFee10,                    
                    CustomerID = @CustomerID, 
                    AutoInsuranceAgentID = @AutoInsuranceAgentID, 
                    AutoInsuranceCompanyID =@AutoInsuranceCompanyID, 
                    AutoInsurancePolicyNumber = @AutoInsurancePolicyNumber, 
                    AutoInsuranceEffectiveDate = @AutoInsuranceEffectiveDate, 
                    AutoInsuranceExpirationDate = @AutoInsuranceExpirationDate, 
                    AutoInsuranceCollisionDeductible = @AutoInsuranceCollisionDeductible,
                    AutoInsuranceComprehensiveDeductible = @AutoInsuranceComprehensiveDeductible,
                    BankID = @BankID, SalesmanID = @SalesmanID,
                    Trade1VehicleID = @Trade1VehicleID, Trade2VehicleID = @Trade2VehicleID,
                    Trade1LienholderID = @Trade1LienholderID,
                    SalesCommission = @SalesCommission, PayoffVehicleID = @PayoffVehicleID
                    WHERE DealID = @DealID";
                }

                // One parameter list serves both the INSERT and the UPDATE text, because both use
                // the same parameter names. Any column added to either statement needs its
                // parameter added here too.
                thisCommand = new SqlCommand(sqlText, linkObject);
                thisCommand.Parameters.AddWithValue("@DealID", thisDealID);
                // Parameter values are taken straight from the class's private fields. Whatever
                // those fields hold at the moment Save is called is what gets written.
                thisCommand.Parameters.AddWithValue("@SalesSource", _salesSource);
                thisCommand.Parameters.AddWithValue("@SalesType", _salesType);
                thisCommand.Parameters.AddWithValue("@FinanceType", _financeType);
                thisCommand.Parameters.AddWithValue("@LoanDate", _loanDate);
                thisCommand.Parameters.AddWithValue("@RetentionRate", _retentionRate);
                thisCommand.Parameters.AddWithValue("@PrepaidFinanceCharge", _prepaidFinanceCharge);

                thisCommand.Parameters.AddWithValue("@Vsi", _vsi);
                thisCommand.Parameters.AddWithValue("@NominalRate", _nominalRate);
                thisCommand.Parameters.AddWithValue("@EffectiveRate", _effectiveRate);
                thisCommand.Parameters.AddWithValue("@LoanTerm", _loanTerm);
                thisCommand.Parameters.AddWithValue("@LifeInsuranceTerm", _lifeInsuranceTerm);
                thisCommand.Parameters.AddWithValue("@DisabilityInsuranceTerm", _disabilityInsuranceTerm);
                thisCommand.Parameters.AddWithValue("@Payment", _payment);
                thisCommand.Parameters.AddWithValue("@DaysToFirstPayment", _daysToFirstPayment);
                thisCommand.Parameters.AddWithValue("@AmountFinanced", _amountFinanced);
                thisCommand.Parameters.AddWithValue("@FinanceCharge", _financeCharge);
                thisCommand.Parameters.AddWithValue("@PaymentsPerYear", _paymentsPerYear);
                thisCommand.Parameters.AddWithValue("@YearLengthInDays", _yearLengthInDays);

                thisCommand.Parameters.AddWithValue("@ExtendedWarrantyCompanyID", _extendedWarrantyCompanyID);
                thisCommand.Parameters.AddWithValue("@ExtendedWarrantyMonths", _extendedWarrantyMonths);
                thisCommand.Parameters.AddWithValue("@ExtendedWarrantyMiles", _extendedWarrantyMiles);
                thisCommand.Parameters.AddWithValue("@GapInsuranceCompanyID", _gapInsuranceCompanyID);
                thisCommand.Parameters.AddWithValue("@LifeDisabilityCompanyID", _lifeDisabilityCompanyID);
                thisCommand.Parameters.AddWithValue("@OtherInsuranceCompanyID", _otherInsuranceCompanyID);
                thisCommand.Parameters.AddWithValue("@LifeInsurancePremium", _lifeInsurancePremium);
                thisCommand.Parameters.AddWithValue("@DisabilityInsurancePremium", _disabilityInsurancePremium);
                thisCommand.Parameters.AddWithValue("@LifeDisabilityCoverage", _lifeDisabilityCoverage);
                thisCommand.Parameters.AddWithValue("@LifeInsuranceType", _lifeInsuranceType);
                thisCommand.Parameters.AddWithValue("@DisabilityInsuranceType", _disabilityInsuranceType);
                thisCommand.Parameters.AddWithValue("@LifeDisabilityFactorsSet", _lifeDisabilityFactorsSet);

                thisCommand.Parameters.AddWithValue("@SalesTaxFormulaID", _salesTaxFormulaID);
                thisCommand.Parameters.AddWithValue("@StateTaxPercentage", _stateTaxPercentage);
                thisCommand.Parameters.AddWithValue("@LocalTaxPercentage", _localTaxPercentage);
                thisCommand.Parameters.AddWithValue("@PlateType", _plateType);
                thisCommand.Parameters.AddWithValue("@PlateNumber", _plateNumber);
                thisCommand.Parameters.AddWithValue("@PlateExpirationDate", _plateExpirationDate);
                thisCommand.Parameters.AddWithValue("@HouseLoanPickupAmount", _houseLoanPickupAmount);
                thisCommand.Parameters.AddWithValue("@NumberOfHouseLoanPickupPayments", _numberOfHouseLoanPickupPayments);

                thisCommand.Parameters.AddWithValue("@SalesPrice", _salesPrice);
                thisCommand.Parameters.AddWithValue("@TradeAllowance", _tradeAllowance);
                thisCommand.Parameters.AddWithValue("@TotalACV", _totalACV);
                thisCommand.Parameters.AddWithValue("@CashDown", _cashDown);
                thisCommand.Parameters.AddWithValue("@Rebate", _rebate);
                thisCommand.Parameters.AddWithValue("@SalesTax", _salesTax);

                //Save Fees.
                thisCommand.Parameters.AddWithValue("@FeeSetID", _feeSetID);
                //Set individual fee amounts.                
                thisCommand.Parameters.AddWithValue("@StateFee1", _stateFee1);
                thisCommand.Parameters.AddWithValue("@StateFee2", _stateFee2);
                thisCommand.Parameters.AddWithValue("@StateFee3", _stateFee3);
                thisCommand.Parameters.AddWithValue("@StateFee4", _stateFee4);
                thisCommand.Parameters.AddWithValue("@StateFee5", _stateFee5);
                thisCommand.Parameters.AddWithValue("@StateFee6", _stateFee6);
                thisCommand.Parameters.AddWithValue("@StateFee7", _stateFee7);
                thisCommand.Parameters.AddWithValue("@StateFee8", _stateFee8);
                thisCommand.Parameters.AddWithValue("@StateFee9", _stateFee9);
                thisCommand.Parameters.AddWithValue("@StateFee10", _stateFee10);
                thisCommand.Parameters.AddWithValue("@DealerFee1", _dealerFee1);
                thisCommand.Parameters.AddWithValue("@DealerFee2", _dealerFee2);
                thisCommand.Parameters.AddWithValue("@DealerFee3", _dealerFee3);
                thisCommand.Parameters.AddWithValue("@DealerFee4", _dealerFee4);
                thisCommand.Parameters.AddWithValue("@DealerFee5", _dealerFee5);
                thisCommand.Parameters.AddWithValue("@DealerFee6", _dealerFee6);
                thisCommand.Parameters.AddWithValue("@DealerFee7", _dealerFee7);
                thisCommand.Parameters.AddWithValue("@DealerFee8", _dealerFee8);
                thisCommand.Parameters.AddWithValue("@DealerFee9", _dealerFee9);
                thisCommand.Parameters.AddWithValue("@DealerFee10", _dealerFee10);

                //Save insurance info.
                thisCommand.Parameters.AddWithValue("@AutoInsuranceAgentID", _autoInsuranceAgentID);
                thisCommand.Parameters.AddWithValue("@AutoInsuranceCompanyID", _autoInsuranceCompanyID);
                thisCommand.Parameters.AddWithValue("@AutoInsurancePolicyNumber", _autoInsurancePolicyNumber);
                thisCommand.Parameters.AddWithValue("@AutoInsuranceEffectiveDate", _autoInsuranceEffectiveDate);
                thisCommand.Parameters.AddWithValue("@AutoInsuranceExpirationDate", _autoInsuranceExpirationDate);
                thisCommand.Parameters.AddWithValue("@AutoInsuranceCollisionDeductible", _autoInsuranceCollisionDeductible);
                thisCommand.Parameters.AddWithValue("@AutoInsuranceComprehensiveDeductible", _autoInsuranceComprehensiveDeductible);

                thisCommand.Parameters.AddWithValue("@CustomerID", _customerID);
                thisCommand.Parameters.AddWithValue("@BankID", _bankID);
                thisCommand.Parameters.AddWithValue("@SalesmanID", _salesmanID);
                thisCommand.Parameters.AddWithValue("@SalesCommission", _salesCommission);
                // These two values were already refreshed by the trade saves above whenever a
                // trade's stock number was not empty.
                thisCommand.Parameters.AddWithValue("@Trade1VehicleID", _trade1VehicleID);
                thisCommand.Parameters.AddWithValue("@Trade2VehicleID", _trade2VehicleID);
                thisCommand.Parameters.AddWithValue("@Trade1LienholderID", _trade1LienholderID);
                thisCommand.Parameters.AddWithValue("@PayoffVehicleID", _payoffVehicleID);

                thisCommand.Parameters.AddWithValue("@Notes", _notes);

                // Runs the chosen INSERT or UPDATE. The statements below then run whether or not a
                // row was affected.
                thisCommand.ExecuteNonQuery();


                //Update DeliveredStatus.
                sqlText = "UPDATE Vehicles SET DeliveredStatus = @DeliveredStatus WHERE VehicleID = @VehicleID";
                // The Vehicles row is matched using thisDealID as its VehicleID. This relies on a
                // deal and its sold vehicle sharing one ID, as the VehicleSaleHeader and
                // VehicleSaleDetails steps below also do.
                thisCommand = new SqlCommand(sqlText, linkObject);
                thisCommand.Parameters.AddWithValue("@DeliveredStatus", _deliveredStatus);
                thisCommand.Parameters.AddWithValue("@VehicleID", thisDealID);
                thisCommand.ExecuteNonQuery();
                sqlText = "UPDATE Vehicles SET Consignment = 0 WHERE VehicleID = @VehicleID AND DeliveredStatus = 1";
                // Only the command text changes, so the @DeliveredStatus and @VehicleID parameters
                // are still attached. Only @VehicleID is used by the new text. The update depends
                // on the status just written. If _deliveredStatus was 1, the row now matches
                // DeliveredStatus = 1 and Consignment is set to 0. With 0, nothing changes.
                thisCommand.CommandText = sqlText;
                thisCommand.ExecuteNonQuery();

                //Save VehicleSale Table.
                sqlText = @"SELECT COUNT(*) FROM VehicleSaleHeader WHERE VehicleID = @VehicleID";
                SqlCommand findCommand = new SqlCommand(sqlText, linkObject);
                findCommand.Parameters.AddWithValue("@VehicleID", thisDealID);
                // COUNT(*) comes back as an int, so the direct cast holds. A count of 0 means no
                // header exists for this vehicle yet, and one is inserted.
                if ((int)findCommand.ExecuteScalar() == 0)
                {
                    sqlText = @"INSERT INTO VehicleSaleHeader(VehicleID, DeliveryDate)
                           VALUES (@VehicleID, @DeliveryDate)";
                    SqlCommand addCommand = new SqlCommand(sqlText, linkObject);
                    addCommand.Parameters.AddWithValue("@VehicleID", thisDealID);
                    addCommand.Parameters.AddWithValue("@DeliveryDate", _deliveryDate);
                    addCommand.ExecuteNonQuery();
                }
                else
                {
                    // The existing header keeps its VehicleID, and only DeliveryDate takes the new
                    // value.
                    sqlText = @"UPDATE VehicleSaleHeader
                                  SET VehicleID = @VehicleID, DeliveryDate = @DeliveryDate
                                  WHERE VehicleID = @VehicleID";
                    SqlCommand updateCommand = new SqlCommand(sqlText, linkObject);
                    updateCommand.Parameters.AddWithValue("VehicleID", thisDealID);
                    updateCommand.Parameters.AddWithValue("DeliveryDate", _deliveryDate);
                    updateCommand.ExecuteNonQuery();
                }

                //Save VehicleSaleDetails.
                sqlText = "DELETE FROM VehicleSaleDetails WHERE VehicleID = @VehicleID";
                // All existing detail rows for the vehicle are deleted before the fresh set is
                // bulk-inserted. Each save therefore replaces the whole detail set instead of
                // merging with it.
                SqlCommand thisRecordCommand = new SqlCommand(sqlText, linkObject);
                thisRecordCommand.Parameters.AddWithValue("@VehicleID", thisDealID);
                thisRecordCommand.ExecuteNonQuery();



                //Fill DataTable
                DataTable dt = FillVehicleSaleDetailsTempTable(thisDealID);

                //Add details rows.
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(UtilityCode.GetConnectionString()))
                {
                    // SqlBulkCopy is built from the connection string, so it opens its own
                    // connection separate from linkObject. The rows it writes are not part of any
                    // statement run above.
                    bulkCopy.DestinationTableName = "dbo.VehicleSaleDetails";

                    // The six mappings name the source columns in the DataTable from
                    // FillVehicleSaleDetailsTempTable. A column left unmapped is not copied, so
                    // the table must use these exact names.
                    SqlBulkCopyColumnMapping vehicleIDMapping = new SqlBulkCopyColumnMapping("VehicleID", "VehicleID");
                    bulkCopy.ColumnMappings.Add(vehicleIDMapping);
                    SqlBulkCopyColumnMapping ledgerAccountIDMapping = new SqlBulkCopyColumnMapping("LedgerAccountID", "LedgerAccountID");
                    bulkCopy.ColumnMappings.Add(ledgerAccountIDMapping);
                    SqlBulkCopyColumnMapping controlIDMapping = new SqlBulkCopyColumnMapping("ControlID", "ControlID");
                    bulkCopy.ColumnMappings.Add(controlIDMapping);
                    SqlBulkCopyColumnMapping amountMapping = new SqlBulkCopyColumnMapping("Amount", "Amount");
                    bulkCopy.ColumnMappings.Add(amountMapping);
                    SqlBulkCopyColumnMapping memoMapping = new SqlBulkCopyColumnMapping("Memo", "Memo");
                    bulkCopy.ColumnMappings.Add(memoMapping);
                    SqlBulkCopyColumnMapping incostOverrideMapping = new SqlBulkCopyColumnMapping("InCostOverride", "InCostOverride");
                    bulkCopy.ColumnMappings.Add(incostOverrideMapping);

                    try
                    {
                        // Writes every row of dt in one bulk operation. An empty table writes
                        // nothing, which leaves the vehicle with no detail rows after the delete
                        // above.
                        bulkCopy.WriteToServer(dt);
                    }
                    catch (Exception ex)
                    {
                        // A bulk copy failure is caught here, shown, and not rethrown. Save then
                        // returns normally with the header already saved and the old details
                        // already deleted.
                        MessageBox.Show(ex.Message);
                    }
                } 
            }
            catch (Exception ex)
            {
                // Any other failure ends Save at that step. Earlier steps stay committed, and the
                // caller gets no exception or return value that shows the failure.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                linkObject.Close();
            }            
        }

        /// <summary>
        /// Returns a one-column table of distinct jurisdiction names from SalesTaxFormulas. It is
        /// intended as the choices from which a jurisdiction is picked for GetSalesTaxFormulas.
        /// </summary>
        public DataTable GetSalesTaxJurisdictions()
        {
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("Jurisdiction", typeof(string));

            // DISTINCT gives one row for each jurisdiction, however many formulas share it. No
            // ORDER BY is given, so the row order is whatever the server returns.
            string sqlText = "SELECT DISTINCT Jurisdiction FROM SalesTaxFormulas";

            SqlConnection linkObject = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                linkObject.Open();

                SqlCommand thisCommand = new SqlCommand(sqlText, linkObject);
                SqlDataReader thisDataReader = thisCommand.ExecuteReader();
                while (thisDataReader.Read())
                {
                    DataRow thisRow = thisDataTable.NewRow();
                    // Each value goes through NullHandler.MyToString before it is stored in the
                    // string column.
                    thisRow["Jurisdiction"] = NullHandler.MyToString(thisDataReader["Jurisdiction"]);

                    thisDataTable.Rows.Add(thisRow);
                }                
                thisDataReader.Close();
            }
            catch (Exception ex)
            {
                // On error the message is shown, and the table is still returned with any rows
                // read before the failure. If the connection never opened, the table is empty.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                linkObject.Close();
            }

            // The caller always gets a DataTable with the Jurisdiction column, never null.
            return thisDataTable;
        }

        /// <summary>
        /// Builds a list of every distinct SalesSource already recorded on deals, in a column named
        /// Source, so past values can be offered again.
        /// </summary>
        public DataTable GetSalesSources()
        {
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("Source", typeof(string));

            // The source values come from existing Deals rows. A value appears only after some
            // deal has been saved with it.
            string sqlText = "SELECT DISTINCT SalesSource FROM Deals";

            SqlConnection linkObject = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                linkObject.Open();

                SqlCommand thisCommand = new SqlCommand(sqlText, linkObject);
                SqlDataReader thisDataReader = thisCommand.ExecuteReader();
                while (thisDataReader.Read())
                {
                    DataRow thisRow = thisDataTable.NewRow();
                    // The reader's column is SalesSource, but the output column is named Source.
                    // Consumers bind to Source.
                    thisRow["Source"] = NullHandler.MyToString(thisDataReader["SalesSource"]);

                    thisDataTable.Rows.Add(thisRow);
                }
                
                thisDataReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                linkObject.Close();
            }
            return thisDataTable;
        }
       
        /// <summary>
        /// Looks up a formula's description by ID, and returns "" when the lookup throws. It runs
        /// the same query as GetSalesTaxFormulaDescription, but unlike that method it shows no
        /// message on error.
        /// </summary>
        public string FindSalesTaxFormulaDescription(int formulaID)
        {
            string description = "";

            string sqlText = "SELECT Description FROM SalesTaxFormulas WHERE FormulaID = @FormulaID";
            SqlConnection linkObject = new SqlConnection(UtilityCode.GetConnectionString());
            try
            {
                linkObject.Open();

                SqlCommand findCommand = new SqlCommand(sqlText, linkObject);
                findCommand.Parameters.AddWithValue("@FormulaID", formulaID);
                // ExecuteScalar returns the first column of the first row. If FormulaID matched
                // several rows, only the first description the server returns is used.
                description = NullHandler.MyToString(findCommand.ExecuteScalar());
            }
            catch
            {

            }
            finally
            {
                // The connection is closed whether the query succeeded or its error was swallowed
                // by the empty catch.
                linkObject.Close();
            }

            return description;
        }

        /// <summary>
        /// Lists the formulas for one jurisdiction as FormulaID and Description string pairs. When
        /// showOverrideOption is true, a final row with ID 99 labelled Override is added.
        /// </summary>
        public DataTable GetSalesTaxFormulas(string thisJurisdiction, bool showOverrideOption)
        {
            //Get the formulas.
            DataTable thisDataTable = new DataTable();
            thisDataTable.Columns.Add("FormulaID", typeof(string));
            thisDataTable.Columns.Add("Description", typeof(string));
            
            // Because the WHERE clause fixes a single jurisdiction, the ORDER BY comes down to
            // ordering by FormulaID. That ordering is done on the server column, before the IDs
            // are turned into strings.
            string sqlText = @"SELECT FormulaID, Description FROM SalesTaxFormulas 
                            WHERE Jurisdiction = @Jurisdiction 
                            ORDER BY Jurisdiction, FormulaID";

            SqlConnection linkObject = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                linkObject.Open();

                SqlCommand loadCommand = new SqlCommand(sqlText, linkObject);
                loadCommand.Parameters.AddWithValue("@Jurisdiction", thisJurisdiction);
                SqlDataReader thisDataReader = loadCommand.ExecuteReader();

                while (thisDataReader.Read())
                {
                    DataRow thisRow = thisDataTable.NewRow();
                    thisRow["FormulaID"] = NullHandler.MyToString(thisDataReader["FormulaID"]);
                    thisRow["Description"] = NullHandler.MyToString(thisDataReader["Description"]);

                    thisDataTable.Rows.Add(thisRow);
                }

                //Display override option.
                if (showOverrideOption)
                {
                    DataRow thisRow = thisDataTable.NewRow();
                    // The FormulaID column is typed string, so 99 is stored as the string "99".
                    thisRow["FormulaID"] = 99;
                    thisRow["Description"] = "Override";
                    // The position Rows.Count + 1 is past the end, so the row is appended.
                    // Override therefore always comes after every formula read from the database.
                    thisDataTable.Rows.InsertAt(thisRow, thisDataTable.Rows.Count + 1);
                }

                thisDataReader.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                linkObject.Close();
            }

            return thisDataTable;
        }

        /// <summary>
        /// Returns the description for formulaID, running the same query as
        /// FindSalesTaxFormulaDescription. On error this version shows the message, then returns ""
        /// or the value already read.
        /// </summary>
        public string GetSalesTaxFormulaDescription(int formulaID)
        {
            string formulaDescription = "";

            string sqlText = @"SELECT Description FROM SalesTaxFormulas 
                            WHERE FormulaID = @FormulaID";

            SqlConnection linkObject = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                linkObject.Open();

                SqlCommand findCommand = new SqlCommand(sqlText, linkObject);
                findCommand.Parameters.AddWithValue("@FormulaID", formulaID);
                formulaDescription = NullHandler.MyToString(findCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                // The error is shown rather than thrown, so callers cannot tell a failed lookup
                // from one that found nothing.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                linkObject.Close();
            }

            return formulaDescription;
        }

        /// <summary>
        /// Returns the jurisdiction of the given formula. On error it shows the message and returns
        /// the empty string it started with.
        /// </summary>
        public string GetSalesTaxJurisdiction(int formulaID)
        {
            string formulaJurisdiction = "";

            string sqlText = @"SELECT Jurisdiction FROM SalesTaxFormulas 
                            WHERE FormulaID = @FormulaID";

            SqlConnection linkObject = new SqlConnection(UtilityCode.GetConnectionString());

            try
            {
                linkObject.Open();

                SqlCommand findCommand = new SqlCommand(sqlText, linkObject);
                findCommand.Parameters.AddWithValue("@FormulaID", formulaID);
                formulaJurisdiction = NullHandler.MyToString(findCommand.ExecuteScalar());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                linkObject.Close();
            }

            return formulaJurisdiction;
        }

        #endregion

        #region Primitive Utility Methods
        /// <summary>
        /// Adds the ten state fee fields as doubles. For example, fees of 10 and 5 with the rest at
        /// 0 give 15.
        /// </summary>
        private double GetTotalStateFees()
        {
            return _stateFee1 + _stateFee2 + _stateFee3 + _stateFee4 + _stateFee5 + _stateFee6 + _stateFee7 + _stateFee8
                + _stateFee9 + _stateFee10;
        }

        /// <summary>
        /// Adds the ten dealer fee fields. For example, a single dealer fee of 20 with the rest at
        /// 0 gives 20.
        /// </summary>
        private double GetTotalDealershipFees()
        {
            return _dealerFee1 + _dealerFee2 + _dealerFee3 + _dealerFee4 + _dealerFee5 + _dealerFee6 + _dealerFee7 
                + _dealerFee8 + _dealerFee9 + _dealerFee10;
        }

        /// <summary>
        /// Adds all twenty fee fields directly rather than calling the two helpers above. Its
        /// result equals their sum, so with the examples above it gives 15 + 20 = 35.
        /// </summary>
        private double GetTotalFees()
        {
            return _stateFee1 + _stateFee2 + _stateFee3 + _stateFee4 + _stateFee5 + _stateFee6 + _stateFee7 + _stateFee8
                + _stateFee9 + _stateFee10 + _dealerFee1 + _dealerFee2 + _dealerFee3 + _dealerFee4 + _dealerFee5 
                + _dealerFee6 + _dealerFee7 + _dealerFee8 + _dealerFee9 + _dealerFee10;
        }

        #endregion
    }
}

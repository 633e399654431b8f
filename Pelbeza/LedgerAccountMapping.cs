/*
 * Keeps the ledger account ID assigned to each accounting role as a static integer, filled from
 * the LedgerAccountMapping table, whose rows pair a ComboBoxName key of the form Account01 to
 * Account47 with a LedgerAccountID. MapLedgerAccounts and GetLedgerAccountMapping each read the
 * whole table and copy every recognised row into its field. GetComboBoxName and GetLedgerAccountID
 * query one direction of the pairing straight from the database, and Save writes one pairing back.
 * Cached values are only as fresh as the last load: every field is 0 until a loader runs, and Save
 * does not touch the cache.
 */
namespace Pelbeza
{
    using System;
    using System.Data.SqlClient;
    using System.Windows.Forms;

    public static class LedgerAccountMapping
    {
        /// <summary>
        /// Each field caches one LedgerAccountID and starts at 0. A loader overwrites a field only
        /// when it reads a row whose ComboBoxName maps to it, so a key missing from the table
        /// leaves the field at 0 or at whatever an earlier load or a setter stored.
        /// </summary>
        private static int _salesPrice;
        private static int _salesDiscount;
        private static int _extendedWarranty;
        private static int _dueOnDelivery;
        private static int _payoff;
        private static int _lifeDisabilityInsurancePremium;
        private static int _gapInsurancePremium;
        private static int _otherInsurancePremium;
        private static int _vsi;
        private static int _rebate;
        private static int _houseLoan;
        private static int _vehicleCost;
        private static int _vehicleInventory;
        private static int _extendedWarrantyCost;
        private static int _lifeDisabilityInsuranceCost;
        private static int _gapInsuranceCost;
        private static int _otherInsuranceCost;
        private static int _accountsPayable;
        private static int _accountsReceivable;
        private static int _dealerReserve;
        private static int _salesCommission;
        private static int _commissionsPayable;
        private static int _floorplan;
        private static int _retainedEarnings;
        private static int _dealerFees;
        private static int _dmvPayable;
        private static int _netPay;
        private static int _wages;
        private static int _fedFicaTaxesPayable;
        private static int _stateWithholding;
        private static int _localPrimary;
        private static int _localSecondary;
        /// <summary>
        /// Backs the Sui property; the Account31 row fills it.
        /// </summary>
        private static int _eeSui;
        private static int _employeeAdvances;
        private static int _wageAttachments;
        private static int _otherTax1;
        private static int _retirementPre;
        private static int _insurancePre;
        private static int _insurancePost;
        private static int _ficaExpense;
        private static int _houseLoanInterest;
        private static int _houseLoanExchange;
        private static int _voidedChecks;
        private static int _lossOnRepossessions;
        private static int _defaultChecking;
        private static int _packIncome;
        private static int _houseLoanLateCharges;
        private static int _postDatedCosts;
        private static int _weOwes;


        /// <summary>
        /// The properties are plain accessors over the cached fields. A setter changes only memory,
        /// never the LedgerAccountMapping table, and the next loader run overwrites it again for
        /// any mapped key. SalesPrice comes from the Account01 row.
        /// </summary>
        public static int SalesPrice
        {
            get { return _salesPrice; }
            set { _salesPrice = value; }
        }

        /// <summary>
        /// Filled from the Account02 row.
        /// </summary>
        public static int SalesDiscount
        {
            get { return _salesDiscount; }
            set { _salesDiscount = value; }
        }

        /// <summary>
        /// Filled from Account03; the key numbers do not follow the order of these properties.
        /// </summary>
        public static int ExtendedWarranty
        {
            get { return _extendedWarranty; }
            set { _extendedWarranty = value; }
        }

        /// <summary>
        /// Filled from the Account16 row.
        /// </summary>
        public static int DueOnDelivery
        {
            get { return _dueOnDelivery; }
            set { _dueOnDelivery = value; }
        }

        /// <summary>
        /// Filled from the Account21 row.
        /// </summary>
        public static int Payoff
        {
            get { return _payoff; }
            set { _payoff = value; }
        }

        /// <summary>
        /// Filled from the Account04 row.
        /// </summary>
        public static int LifeDisabilityInsurancePremium
        {
            get { return _lifeDisabilityInsurancePremium; }
            set { _lifeDisabilityInsurancePremium = value; }
        }

        public static int GapInsurancePremium
        {
            get { return _gapInsurancePremium; }
            set { _gapInsurancePremium = value; }
        }

        public static int OtherInsurancePremium
        {
            get { return _otherInsurancePremium; }
            set { _otherInsurancePremium = value; }
        }

        /// <summary>
        /// No loader has a case for Vsi, so it stays 0 unless a caller assigns it here, and reading
        /// it after a load does not reflect the table.
        /// </summary>
        public static int Vsi
        {
            get { return _vsi; }
            set { _vsi = value; }
        }

        /// <summary>
        /// Rebate is likewise absent from both loaders and changes only through this setter.
        /// </summary>
        public static int Rebate
        {
            get { return _rebate; }
            set { _rebate = value; }
        }

        /// <summary>
        /// Filled from the Account15 row.
        /// </summary>
        public static int HouseLoan
        {
            get { return _houseLoan; }
            set { _houseLoan = value; }
        }

        /// <summary>
        /// Filled from Account09, while VehicleInventory below comes from Account14.
        /// </summary>
        public static int VehicleCost
        {
            get { return _vehicleCost; }
            set { _vehicleCost = value; }
        }

        public static int VehicleInventory
        {
            get { return _vehicleInventory; }
            set { _vehicleInventory = value; }
        }

        public static int ExtendedWarrantyCost
        {
            get { return _extendedWarrantyCost; }
            set { _extendedWarrantyCost = value; }
        }

        public static int LifeDisabilityInsuranceCost
        {
            get { return _lifeDisabilityInsuranceCost; }
            set { _lifeDisabilityInsuranceCost = value; }
        }

        public static int GapInsuranceCost
        {
            get { return _gapInsuranceCost; }
            set { _gapInsuranceCost = value; }
        }

        public static int OtherInsuranceCost
        {
            get { return _otherInsuranceCost; }
            set { _otherInsuranceCost = value; }
        }

        public static int AccountsPayable
        {
            get { return _accountsPayable; }
            set { _accountsPayable = value; }
        }

        public static int AccountsReceivable
        {
            get { return _accountsReceivable; }
            set { _accountsReceivable = value; }
        }

        /// <summary>
        /// Filled from the Account07 row.
        /// </summary>
        public static int DealerReserve
        {
            get { return _dealerReserve; }
            set { _dealerReserve = value; }
        }

        public static int SalesCommission
        {
            get { return _salesCommission; }
            set { _salesCommission = value; }
        }

        public static int CommissionsPayable
        {
            get { return _commissionsPayable; }
            set { _commissionsPayable = value; }
        }

        /// <summary>
        /// Filled from the Account22 row.
        /// </summary>
        public static int Floorplan
        {
            get { return _floorplan; }
            set { _floorplan = value; }
        }

        /// <summary>
        /// Filled from the Account23 row.
        /// </summary>
        public static int RetainedEarnings
        {
            get { return _retainedEarnings; }
            set { _retainedEarnings = value; }
        }

        public static int DealerFees
        {
            get { return _dealerFees; }
            set { _dealerFees = value; }
        }

        public static int DMVPayable
        {
            get { return _dmvPayable; }
            set { _dmvPayable = value; }
        }

        public static int NetPay
        {
            get { return _netPay; }
            set { _netPay = value; }
        }

        public static int Wages
        {
            get { return _wages; }
            set { _wages = value; }
        }

        public static int FedFicaTaxesPayable
        {
            get { return _fedFicaTaxesPayable; }
            set { _fedFicaTaxesPayable = value; }
        }

        public static int StateWithholding
        {
            get { return _stateWithholding; }
            set { _stateWithholding = value; }
        }

        public static int LocalPrimary
        {
            get { return _localPrimary; }
            set { _localPrimary = value; }
        }

        public static int LocalSecondary
        {
            get { return _localSecondary; }
            set { _localSecondary = value; }
        }

        /// <summary>
        /// Reads and writes _eeSui, which the Account31 row fills.
        /// </summary>
        public static int Sui
        {
            get { return _eeSui; }
            set { _eeSui = value; }
        }

        public static int EmployeeAdvances
        {
            get { return _employeeAdvances; }
            set { _employeeAdvances = value; }
        }

        public static int WageAttachments
        {
            get { return _wageAttachments; }
            set { _wageAttachments = value; }
        }

        /// <summary>
        /// Filled from Account20, while the other properties from NetPay through FicaExpense around
        /// it all come from Account25 to Account37.
        /// </summary>
        public static int OtherTax1
        {
            get { return _otherTax1; }
            set { _otherTax1 = value; }
        }

        public static int RetirementPre
        {
            get { return _retirementPre; }
            set { _retirementPre = value; }
        }

        public static int InsurancePre
        {
            get { return _insurancePre; }
            set { _insurancePre = value; }
        }

        public static int InsurancePost
        {
            get { return _insurancePost; }
            set { _insurancePost = value; }
        }

        public static int FicaExpense
        {
            get { return _ficaExpense; }
            set { _ficaExpense = value; }
        }

        /// <summary>
        /// HouseLoanInterest, HouseLoanExchange and HouseLoanLateCharges come from Account39,
        /// Account40 and Account45.
        /// </summary>
        public static int HouseLoanInterest
        {
            get { return _houseLoanInterest; }
            set { _houseLoanInterest = value; }
        }

        public static int HouseLoanExchange
        {
            get { return _houseLoanExchange; }
            set { _houseLoanExchange = value; }
        }

        public static int VoidedChecks
        {
            get { return _voidedChecks; }
            set { _voidedChecks = value; }
        }

        public static int LossOnRepossessions
        {
            get { return _lossOnRepossessions; }
            set { _lossOnRepossessions = value; }
        }

        /// <summary>
        /// Filled from the Account43 row.
        /// </summary>
        public static int DefaultChecking
        {
            get { return _defaultChecking; }
            set { _defaultChecking = value; }
        }

        public static int PackIncome
        {
            get { return _packIncome; }
            set { _packIncome = value; }
        }

        public static int HouseLoanLateCharges
        {
            get { return _houseLoanLateCharges; }
            set { _houseLoanLateCharges = value; }
        }

        public static int PostDatedCosts
        {
            get { return _postDatedCosts; }
            set { _postDatedCosts = value; }
        }

        /// <summary>
        /// Filled from Account47, the highest key either loader recognises.
        /// </summary>
        public static int WeOwes
        {
            get { return _weOwes; }
            set { _weOwes = value; }
        }
        /// <summary>
        /// Reads every row of LedgerAccountMapping and, for each ComboBoxName it knows, converts
        /// LedgerAccountID with NullHandler.ToInt32 and stores it in the matching field. Rows are
        /// handled in the order the server returns them, so if two rows share a ComboBoxName the
        /// later one wins, and unknown names are ignored. Fields are not reset first, so values
        /// from an earlier load survive for keys absent now. If an exception occurs partway, fields
        /// already assigned keep their new values and the rest keep their old ones.
        /// </summary>
        public static void MapLedgerAccounts()
        {
            SqlConnection tCon = new SqlConnection(UtilityCode.GetConnectionString());
            using (tCon)
            {
                try
                {
                    tCon.Open();
                    string strSql = "SELECT * FROM LedgerAccountMapping";
                    SqlCommand cmd = new SqlCommand(strSql, tCon);
                    // CloseConnection ties the connection to the reader; the reader is not closed
                    // here, so the connection ends when the using block disposes tCon after the
                    // loop.
                    SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        // The key is matched as exact, case-sensitive text, so Account1 or
                        // account01 match no case and leave every field unchanged.
                        switch (reader["ComboBoxName"].ToString())
                        {
                            // The key numbering does not follow the field order: Account04 feeds
                            // the life and disability premium while Account16 feeds DueOnDelivery.
                            // This switch must stay identical to the one in
                            // GetLedgerAccountMapping, or the two loaders fill different fields
                            // from the same table.
                            case "Account01": _salesPrice = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account02": _salesDiscount = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account03": _extendedWarranty = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account04": _lifeDisabilityInsurancePremium = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account05": _gapInsurancePremium = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account06": _otherInsurancePremium = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account07": _dealerReserve = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account08": _dealerFees = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account09": _vehicleCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account10": _extendedWarrantyCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account11": _lifeDisabilityInsuranceCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account12": _gapInsuranceCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account13": _otherInsuranceCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account14": _vehicleInventory = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account15": _houseLoan = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account16": _dueOnDelivery = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account17": _accountsPayable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account18": _commissionsPayable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account19": _dmvPayable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account20": _otherTax1 = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account21": _payoff = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account22": _floorplan = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account23": _retainedEarnings = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account24": _salesCommission = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account25": _wages = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account26": _retirementPre = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account27": _fedFicaTaxesPayable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account28": _stateWithholding = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account29": _localPrimary = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account30": _localSecondary = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account31": _eeSui = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account32": _insurancePre = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account33": _insurancePost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account34": _wageAttachments = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account35": _employeeAdvances = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account36": _netPay = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account37": _ficaExpense = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account38": _accountsReceivable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account39": _houseLoanInterest = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account40": _houseLoanExchange = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account41": _voidedChecks = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account42": _lossOnRepossessions = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account43": _defaultChecking = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account44": _packIncome = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account45": _houseLoanLateCharges = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account46": _postDatedCosts = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            // There is no default case, so keys beyond Account47 pass through the
                            // switch without effect.
                            case "Account47": _weOwes = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                        }
                    }
                }
                catch (Exception thisException)
                {
                    // The error is shown and not rethrown, so callers carry on with whatever
                    // values the fields hold at that point.
                    MessageBox.Show(thisException.Message);
                }
                
            }


        }

        /// <summary>
        /// Runs the same full-table load as MapLedgerAccounts with the same key-to-field switch and
        /// the same rules for duplicates, unknown keys and partial failure; the only difference is
        /// the finally block that closes the connection.
        /// </summary>
        public static void GetLedgerAccountMapping ()
        {
            SqlConnection tCon = new SqlConnection(UtilityCode.GetConnectionString());
            using (tCon)
            {
                try
                {
                    tCon.Open();
                    string strSql = "SELECT * FROM LedgerAccountMapping";
                    SqlCommand cmd = new SqlCommand(strSql, tCon);
                    // As in MapLedgerAccounts, CloseConnection and the using block both end the
                    // connection; the finally below closes it too.
                    SqlDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {
                        switch (reader["ComboBoxName"].ToString())
                        {
                            case "Account01": _salesPrice = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account02": _salesDiscount = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account03": _extendedWarranty = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account04": _lifeDisabilityInsurancePremium = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account05": _gapInsurancePremium = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account06": _otherInsurancePremium = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account07": _dealerReserve = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account08": _dealerFees = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account09": _vehicleCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account10": _extendedWarrantyCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account11": _lifeDisabilityInsuranceCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account12": _gapInsuranceCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account13": _otherInsuranceCost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account14": _vehicleInventory = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account15": _houseLoan = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account16": _dueOnDelivery = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account17": _accountsPayable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account18": _commissionsPayable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account19": _dmvPayable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account20": _otherTax1 = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account21": _payoff = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account22": _floorplan = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account23": _retainedEarnings = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account24": _salesCommission = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account25": _wages = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account26": _retirementPre = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account27": _fedFicaTaxesPayable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account28": _stateWithholding = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account29": _localPrimary = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account30": _localSecondary = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account31": _eeSui = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account32": _insurancePre = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account33": _insurancePost = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account34": _wageAttachments = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account35": _employeeAdvances = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account36": _netPay = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account37": _ficaExpense = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account38": _accountsReceivable = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account39": _houseLoanInterest = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account40": _houseLoanExchange = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account41": _voidedChecks = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account42": _lossOnRepossessions = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account43": _defaultChecking = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account44": _packIncome = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account45": _houseLoanLateCharges = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account46": _postDatedCosts = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                            case "Account47": _weOwes = NullHandler.ToInt32(reader["LedgerAccountID"]); break;
                        }
                    }
                }
                catch (Exception thisException)
                {
                    MessageBox.Show(thisException.Message);
                }
                finally
                {
                    // Close on an already-closed connection has no effect, and this runs before
                    // the using block disposes tCon.
                    tCon.Close();
                }
            }
        }

        /// <summary>
        /// Reverse lookup that returns the ComboBoxName whose row carries the given
        /// LedgerAccountID, read straight from the database rather than from the cached fields.
        /// ExecuteScalar keeps only the first column of the first row, so when several names share
        /// one account ID only one comes back, in whatever order the server yields. On an exception
        /// the message is shown and the empty string set at the start is returned.
        /// </summary>
        public static string GetComboBoxName(int ledgerAccountID)
        {
            string cbItemName = "";
            string lookupSql = "SELECT ComboBoxName FROM LedgerAccountMapping WHERE LedgerAccountID = @LedgerAccountID";  
            SqlConnection cbLookupConn = new SqlConnection(UtilityCode.GetConnectionString());
            using (cbLookupConn)
            {
                try
                {
                    cbLookupConn.Open();
                    SqlCommand cbLookupCmd = new SqlCommand(lookupSql, cbLookupConn);
                    cbLookupCmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                    // ExecuteScalar gives null when no row matches, and NullHandler.MyToString
                    // decides what text that becomes.
                    cbItemName = NullHandler.MyToString(cbLookupCmd.ExecuteScalar());
                }
                catch (Exception thisException)
                {
                    MessageBox.Show(thisException.Message);
                }
                finally
                {
                    cbLookupConn.Close();
                }
            }
            return cbItemName;
        }

        /// <summary>
        /// Looks up the LedgerAccountID stored for one ComboBoxName, bypassing the cached fields,
        /// so it reflects a Save made after the last load. comboBoxName must equal the stored
        /// value, such as Account09. On an exception the message is shown and the 0 set at the
        /// start is returned.
        /// </summary>
        public static int GetLedgerAccountID(string comboBoxName)
        {
            int ledgerAccountID = 0;
            SqlConnection tCon = new SqlConnection(UtilityCode.GetConnectionString());
            using (tCon)
            {
                try
                {
                    tCon.Open();
                    string mySql = "SELECT LedgerAccountID FROM LedgerAccountMapping WHERE ComboBoxName = @Name";
                    SqlCommand cmd = new SqlCommand(mySql, tCon);
                    cmd.Parameters.AddWithValue("@Name", comboBoxName);
                    // ExecuteScalar yields null when no row matches; what that becomes is decided
                    // by NullHandler.ToInt32.
                    ledgerAccountID = NullHandler.ToInt32(cmd.ExecuteScalar());
                    cmd.Dispose();
                }
                catch (Exception thisException)
                {
                    MessageBox.Show(thisException.Message);
                }
                finally
                {
                    tCon.Close();
                }
            }
            return ledgerAccountID;
        }

        /// <summary>
        /// Drops the first two characters and returns the rest: cbAccount12 gives Account12, a
        /// two-character string gives an empty string, a shorter string throws
        /// ArgumentOutOfRangeException and null throws NullReferenceException.
        /// </summary>
        public static string ParseControlName(string thisString)
        {
            return thisString.Substring(2);
        }

        /// <summary>
        /// Changes the LedgerAccountID of the existing row whose ComboBoxName equals controlName
        /// and never inserts, so a name with no row changes nothing and raises no error. The cached
        /// static fields are not updated, so a loader must run again before the properties show the
        /// new value. Failures are shown in a message box and not rethrown.
        /// </summary>
        public static void Save(string controlName, int ledgerAccountID)
        {
            // The line break and padding inside the statement are only whitespace to SQL Server
            // and leave the query unchanged.
            string strSql = 
                "UPDATE LedgerAccountMapping SET LedgerAccountID = @LedgerAccountID \r\n" +
                "                                WHERE ComboBoxName =@ComboBoxName";
            SqlConnection tCon = new SqlConnection(UtilityCode.GetConnectionString());
            using (tCon)
            {
                try
                {
                    tCon.Open();
                    SqlCommand cmd = new SqlCommand(strSql, tCon);
                    cmd.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
                    cmd.Parameters.AddWithValue("@ComboBoxName", controlName);
                    // The affected-row count is discarded, so a zero-row update looks the same to
                    // the caller as one that matched.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception thisException)
                {
                    MessageBox.Show(thisException.Message);
                }
                finally
                {
                    // Close on an already-closed connection has no effect; the using block still
                    // disposes tCon afterwards.
                    tCon.Close();
                }
            }
        }
    }

}

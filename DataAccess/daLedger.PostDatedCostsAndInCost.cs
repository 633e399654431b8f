/*
 * Reads and flags vehicle-inventory cost lines in the ledger. GetTableOfPostDatedCosts lists
 * bills, checks, bank debits, deposits, journal entries, packs and internal repair orders that are
 * dated after a cutoff, for vehicles already delivered by that cutoff. Both SetInCostFlag
 * overloads first call GetInCostOverride with today's date to see whether a vehicle's flagged
 * costs already sum to a nonzero amount. If they do not, the overload finds the vehicle's single
 * largest candidate cost line and sets InCostOverride = 1 on it. Each method opens its own
 * connection from Pelbeza.UtilityCode, shows any exception in a message box and closes the
 * connection in finally.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

#endregion

namespace DataAccess {
    //=============================================================
    public partial class daLedger {

        //=============================================================
        //=============================================================
        public DataTable GetTableOfPostDatedCosts(DateTime endDate) {
            //--This is used to list all post-dated costs in Vehicle Cost Summary Report

            DataTable dt = new DataTable();

            // The columns are declared before loading so the returned table keeps this schema even
            // when the query fails and no rows load; dt.Load then fills these columns by matching
            // result column names.
            dt.Columns.Add("PrimeKey", typeof(int));
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("Trans", typeof(string));
            dt.Columns.Add("Number", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Control", typeof(string));
            dt.Columns.Add("Memo", typeof(string));
            // Amount carries the report's sign: deposit amounts are negated in the query, so a
            // 250.00 deposit line appears as -250.00.
            dt.Columns.Add("Amount", typeof(decimal));

            // The connection is created outside the try so finally can always close it, and it is
            // opened inside the try so a failure to open is caught too.
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                myConn.Open();
                // Each UNION ALL branch returns one kind of transaction in the same eight columns.
                // The shared filters are: the vehicle is delivered (DeliveredStatus = 1) with a
                // DeliveryDate on or before @EndDate, and the transaction is dated strictly after
                // @EndDate. Example: for a car delivered on @EndDate, a bill dated the next day is
                // listed, but a bill dated on @EndDate is not. The final ORDER BY sorts the whole
                // union by Date and then by Trans.
                string strQuery = @"SELECT BIH.BillID AS PrimeKey, BIH.BillDate AS Date, 
                        'Bill' AS Trans, BIH.BillNumber AS Number,
                        VEN.VendorName AS Name, VEH.StockNumber AS Control,
                        BID.Memo AS Memo, BID.Amount 
                        FROM BillHeader BIH
                        INNER JOIN BillDetails BID ON BID.BillID = BIH.BillID
                        INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = BID.ControlID
                        INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                        LEFT OUTER JOIN Vendors VEN ON BIH.VendorID = VEN.VendorID
                        WHERE VEH.DeliveredStatus =1
                        AND VSH.DeliveryDate <= @EndDate
                        AND BID.LedgerAccountID = @LedgerAccountID
                        AND BID.Amount !=0
                        AND BIH.BillDate > @EndDate
                        
                        UNION ALL 
                        SELECT CKH.CheckID AS PrimeKey, CKH.CheckDate AS Date, 
                        'Check' AS Trans, CKH.CheckNumber AS Number,
                        CASE 
                            WHEN CKH.VendorID >10000 THEN EMP.LastName
                            ELSE VEN.VendorName
                        END AS Name,
                        VEH.StockNumber AS Control,
                        CKD.Memo AS Memo, CKD.Amount 
                        FROM CheckHeader CKH
                        INNER JOIN CheckDetails CKD ON CKH.CheckID = CKD.CheckID
                        INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = CKD.ControlID
                        INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                        LEFT OUTER JOIN Vendors VEN ON CKH.VendorID = VEN.VendorID
                        LEFT OUTER JOIN Employees EMP ON CKH.VendorID = EMP.EmployeeID
                        WHERE VEH.DeliveredStatus =1
                        AND VSH.DeliveryDate <= @EndDate
                        AND CKD.LedgerAccountID = @LedgerAccountID
                        AND CKD.Amount !=0
                        AND CKH.CheckDate > @EndDate
                       
                        UNION ALL 
                        SELECT BDH.BankDebitID AS PrimeKey, BDH.BankDebitDate AS Date, 'Bank Debit' AS Trans, 
                        BDD.RefNumber AS Number, VEN.VendorName AS Name, 
                        VEH.StockNumber AS Control, BDD.Memo AS Memo, 
                        BDD.Amount FROM BankDebitHeader BDH 
                        INNER JOIN BankDebitDetails BDD ON BDD.BankDebitID = BDH.BankDebitID
                        INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = BDD.ControlID
                        INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                        LEFT OUTER JOIN Vendors VEN ON BDD.ControlID = VEN.VendorID
                        WHERE VEH.DeliveredStatus =1
                        AND VSH.DeliveryDate <= @EndDate
                        AND BDD.LedgerAccountID = @LedgerAccountID
                        AND BDD.Amount !=0
                        AND BDH.BankDebitDate > @EndDate

                        UNION ALL 
                        SELECT DEH.DepositID AS PrimeKey, DEH.DepositDate AS Date, 
                        'Deposit' AS Trans, CONVERT(varchar(50),DEH.DepositNumber) AS Number,
                        CUS.BuyerLastName AS Name, VEH.StockNumber AS Control,
                        DED.Memo AS Memo, DED.Amount *-1 FROM DepositHeader DEH
                        INNER JOIN DepositDetails DED ON DED.DepositID = DEH.DepositID
                        INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = DED.ControlID
                        INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                        LEFT OUTER JOIN Customers CUS ON DED.CustomerID = CUS.CustomerID
                        WHERE VEH.DeliveredStatus =1
                        AND VSH.DeliveryDate <= @EndDate
                        AND DED.LedgerAccountID = @LedgerAccountID
                        AND DED.Amount !=0
                        AND DEH.DepositDate > @EndDate

                        UNION ALL 
                        SELECT JEH.EntryID AS PrimeKey, JEH.EntryDate AS Date, 
                        'Aje' AS Trans, ' ' AS Number,
                        JEH.EntryDescription AS Name, VEH.StockNumber AS Control,
                        JED.Memo AS Memo, JED.Amount 
                        FROM JournalEntryHeader JEH 
                        INNER JOIN JournalEntryDetails JED ON JED.EntryID = JEH.EntryID
                        INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = JED.ControlID
                        INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                        WHERE VEH.DeliveredStatus =1
                        AND VSH.DeliveryDate <= @EndDate
                        AND JED.LedgerAccountID = @LedgerAccountID
                        AND JED.Amount !=0
                        AND JEH.EntryDate > @EndDate

                        UNION ALL   
						SELECT VEH.VehicleID AS PrimeKey, VEH.InDate AS Date,
						'Pack' AS Trans, ' ' AS Number,
						' ' AS Name, VEH.StockNumber AS Control,
						' ' AS Memo, VEH.Pack AS Amount
						FROM Vehicles VEH
                        INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = VEH.VehicleID
                        WHERE VEH.DeliveredStatus = 1
                        AND VSH.DeliveryDate <= @EndDate
                        AND VEH.InDate > @EndDate
                        
                        UNION ALL 
                        SELECT IRO.RecordID AS PrimeKey, IRO.RoDate AS Date, 
                        'Int RO' AS Trans, IRO.RoNumber AS Number,
                        'Repair Order' AS Name, VEH.StockNumber AS Control,
                        IRO.RoDescription AS Memo, IRO.LaborAmount + IRO.PartsAmount AS Amount 
                        FROM InternalROs IRO 
                        INNER JOIN VehicleSaleHeader VSH ON VSH.VehicleID = IRO.VehicleID
                        INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                        WHERE VEH.DeliveredStatus =1
                        AND VSH.DeliveryDate <= @EndDate
                        AND IRO.LaborAmount + IRO.PartsAmount !=0
                        AND IRO.RoDate > @EndDate
                        ORDER BY Date, Trans";

                // Branch details: check names come from Employees.LastName when
                // CheckHeader.VendorID is above 10000, and from Vendors otherwise. Deposits
                // convert DepositNumber to varchar and negate Amount. Journal entries use
                // EntryDescription as Name with a blank Number. The Pack branch takes
                // Vehicles.Pack dated by InDate and has no nonzero filter. Internal ROs add
                // LaborAmount and PartsAmount. The LEFT joins keep a line even when no vendor or
                // customer matches, leaving Name null.
                SqlCommand myCommand = new SqlCommand(strQuery, myConn);

                // The account filter applies only to the five detail-table branches; the Pack and
                // internal RO branches have no ledger account column and do not use this
                // parameter.
                myCommand.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.VehicleInventory);
                // One parameter serves as both the inclusive delivery cutoff and the exclusive
                // lower bound on transaction dates.
                myCommand.Parameters.AddWithValue("@EndDate", endDate);

                SqlDataReader myReader = myCommand.ExecuteReader();
                // Load reads the reader to the end, so it can be closed right after, before
                // finally closes the connection.
                dt.Load(myReader);
                myReader.Close();

            } catch(Exception exc) {
                // After a failure the method still returns dt, which has the declared columns and
                // possibly no rows, so callers cannot tell an error from an empty result.
                MessageBox.Show(exc.Message);
            } finally {
                myConn.Close();
            }

            return dt;
        }
        //=============================================================
        public void SetInCostFlag() {
            //--This method flags the largest cost of each vehicle that has no override yet
            System.Collections.ArrayList myVIDs = new System.Collections.ArrayList();

            // Every vehicle row is read, delivered or not; the date and account cutoffs are
            // applied only later, in the per-vehicle queries.
            string strQuery = "SELECT veh.VehicleID FROM Vehicles veh";

            // This one connection carries the ID read, every candidate query and every UPDATE in
            // the loop; GetInCostOverride opens a separate connection of its own.
            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                myConn.Open();
                SqlCommand myCommand = new SqlCommand(strQuery, myConn);

                SqlDataReader myReader = myCommand.ExecuteReader();
                while(myReader.Read()) {

                    // The ArrayList holds the IDs as boxed objects, and each one is converted back
                    // to int at the top of the loop.
                    myVIDs.Add(Pelbeza.NullHandler.ToInt32(myReader["VehicleID"]));
                }
                // The reader must be closed before the loop starts, because by default a
                // SqlConnection allows only one open reader and the loop runs more commands on
                // myConn.
                myReader.Close();
                myCommand.Dispose();

                // These locals are reused across iterations; dt is cleared, not recreated, before
                // each vehicle's candidate query.
                int intVID = 0;
                DataTable dt = new DataTable();
                string strThisTable = "";
                int intThisID = 0;

                // For each vehicle the loop checks for an existing override, then loads the
                // candidates, then updates at most one row. That is up to three round trips per
                // vehicle, one of them on a new connection.
                for(int i = 0; i < myVIDs.Count; i++) {

                    intVID = Pelbeza.NullHandler.ToInt32(myVIDs[i]);

                    //--skip this comparison if there is already an override
                    if(GetInCostOverride(intVID, DateTime.Today) == 0) {

                        //--Find the largest cost
                        strQuery = @"SELECT 'BillDetails' AS ThisTable, BD.RecordID AS ThisRecordID, BD.Amount AS ThisCost
                    FROM BillDetails BD
                    INNER JOIN BillHeader BH ON BD.BillID = BH.BillID
                    WHERE BD.LedgerAccountID = @LedgerAccountID
                    AND BD.ControlID = @ControlID
                    AND BH.BillDate <= @EndDate

                    UNION ALL
                    SELECT 'CheckDetails' AS ThisTable, CD.RecordID AS ThisRecordID, CD.Amount AS ThisCost
                    FROM CheckDetails CD
                    INNER JOIN CheckHeader CH ON CD.CheckID = CH.CheckID
                    WHERE CD.LedgerAccountID = @LedgerAccountID
                    AND CD.ControlID = @ControlID
                    AND CH.CheckDate <= @EndDate
                            
                    UNION ALL
                    SELECT 'BankDebitDetails' AS ThisTable, BD.RecordID AS ThisRecordID, BD.Amount AS ThisCost
                    FROM BankDebitDetails BD
                    INNER JOIN BankDebitHeader BH ON BD.BankDebitID = BH.BankDebitID
                    WHERE BD.LedgerAccountID = @LedgerAccountID 
                    AND BD.ControlID = @ControlID
                    AND BH.BankDebitDate <= @EndDate
                        
                    UNION ALL
                    SELECT 'DepositDetails' AS ThisTable, DD.RecordID AS ThisRecordID, DD.Amount *-1 AS ThisCost
                    FROM DepositDetails DD
                    INNER JOIN DepositHeader DH ON DD.DepositID = DH.DepositID
                    WHERE DD.LedgerAccountID = @LedgerAccountID
                    AND DD.ControlID = @ControlID
                    AND DH.DepositDate <= @EndDate
                        
                    UNION ALL
                    SELECT 'JournalEntryDetails' AS ThisTable, JD.RecordID AS ThisRecordID, JD.Amount AS ThisCost
                    FROM JournalEntryDetails JD
                    INNER JOIN JournalEntryHeader JH ON JD.EntryID = JH.EntryID
                    WHERE JD.LedgerAccountID = @LedgerAccountID
                    AND JD.ControlID = @ControlID
                    AND JH.EntryDate <= @EndDate

                    UNION ALL                            
                    SELECT 'VehicleSaleDetails' AS ThisTable, VD.RecordID AS ThisRecordID, VD.Amount AS ThisCost
                    FROM VehicleSaleDetails VD
                    INNER JOIN VehicleSaleHeader VH ON VD.VehicleID = VH.VehicleID
                    INNER JOIN Vehicles VE ON VH.VehicleID = VE.VehicleID
                    WHERE VD.LedgerAccountID =@LedgerAccountID
                    AND VD.ControlID = @ControlID
                    AND VE.DeliveredStatus = 1
                    AND VH.DeliveryDate <= @EndDate

                    UNION ALL
                    SELECT 'InternalROs' AS ThisTable, IR.RecordID AS ThisRecordID, (IR.LaborAmount + IR.PartsAmount) AS ThisCost
                    FROM InternalROs IR
                    WHERE IR.VehicleID = @ControlID
                    AND ISNULL(IR.WeOwe, 0) =0
                    AND IR.RoDate <= @EndDate
                        
                    UNION ALL
                    SELECT 'WeOwes' AS ThisTable, WE.RecordID AS ThisRecordID, WE.WeOweAmount AS ThisCost
                    FROM WeOwes WE
                    WHERE WE.VehicleID = @ControlID
                    AND WE.WeOweDate <= @EndDate                    
                            
                    UNION ALL
                    SELECT 'SlushFund' AS ThisTable, SL.RecordID AS ThisRecordID, SL.SlushAmount AS ThisCost
                    FROM SlushFund SL
                    WHERE SL.VehicleID = @ControlID
                    AND SL.SlushDate <= @EndDate";

                        //--Reset the dataTable
                        dt.Clear();

                        // The candidate query lists every cost line for this vehicle dated today
                        // or earlier, with its source table name and RecordID. It covers
                        // vehicle-inventory detail lines from bills, checks, bank debits, deposits
                        // (negated), journal entries and delivered vehicle sales. It also covers
                        // internal ROs not marked WeOwe, plus WeOwes and SlushFund rows matched by
                        // VehicleID alone.
                        myCommand = new SqlCommand(strQuery, myConn);

                        // @ControlID is matched against ControlID on the detail tables and against
                        // VehicleID on InternalROs, WeOwes and SlushFund.
                        myCommand.Parameters.AddWithValue("@ControlID", intVID);
                        myCommand.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.VehicleInventory);
                        // Today is also the date passed to GetInCostOverride above, so the skip
                        // check and the candidate set share one cutoff.
                        myCommand.Parameters.AddWithValue("@EndDate", DateTime.Today);

                        SqlDataReader dataReader = myCommand.ExecuteReader();
                        // Load adds to any rows already in the table, which is why dt is cleared
                        // first; otherwise the previous vehicle's candidates would compete for the
                        // top spot.
                        dt.Load(dataReader);
                        dataReader.Close();
                        myCommand.Dispose();

                        // A vehicle with no candidate lines is left unchanged.
                        if(dt.Rows.Count > 0) {

                            // Sorting the default view in descending order and copying it with
                            // ToTable puts the largest ThisCost in row 0. Example: a 9,500 bill
                            // line, a 400 check line and a 600 deposit line (ThisCost -600) sort
                            // as 9,500, 400, -600, so the BillDetails row is flagged. When several
                            // rows tie for the top cost, whichever the view places first is
                            // chosen.
                            dt.DefaultView.Sort = "ThisCost DESC";
                            // ToTable gives dt a new table with the same columns, so clearing and
                            // loading it on the next iteration works just as it did with the first
                            // table.
                            dt = dt.DefaultView.ToTable();

                            strThisTable = Pelbeza.NullHandler.MyToString(dt.Rows[0]["ThisTable"]);
                            intThisID = Pelbeza.NullHandler.ToInt32(dt.Rows[0]["ThisRecordID"]);
                            // The table name is formatted into the SQL because identifiers cannot
                            // be passed as parameters. It is always one of the nine literals the
                            // candidate query writes into ThisTable; only the RecordID is passed
                            // as a parameter.
                            strQuery = string.Format("UPDATE {0} SET InCostOverride =1 WHERE RecordID = @ThisRecordID", strThisTable);

                            myCommand = new SqlCommand(strQuery, myConn);
                            myCommand.Parameters.AddWithValue("@ThisRecordID", intThisID);

                            // After this UPDATE, GetInCostOverride for the vehicle includes the
                            // flagged line's amount, so a later run skips the vehicle unless its
                            // flagged amounts sum to zero.
                            myCommand.ExecuteNonQuery();
                            myCommand.Dispose();
                        }
                    }

                } //-- MAIN FOR LOOP cycling through vehicleIDs
            } catch(Exception exc) {
                // An error for one vehicle ends the whole loop at that point. Rows updated for
                // earlier vehicles stay flagged, because each UPDATE runs on its own with no
                // enclosing transaction.
                MessageBox.Show(exc.Message);
            } finally {
                myConn.Close();
            }
        }
        //=============================================================
        public void SetInCostFlag(int thisVehicleID) {
            //--This method flags the largest cost of the vehicle if it has no override yet

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            // Does for thisVehicleID alone what the loop in the parameterless overload does for
            // each vehicle. The candidate query text is identical in both, so a change to one copy
            // needs the same change in the other.
            try {

                myConn.Open();

                //--skip this comparison if there is already an override
                if(GetInCostOverride(thisVehicleID, DateTime.Today) == 0) {

                    //--Find the largest cost
                    string strQuery = @"SELECT 'BillDetails' AS ThisTable, BD.RecordID AS ThisRecordID, BD.Amount AS ThisCost
                    FROM BillDetails BD
                    INNER JOIN BillHeader BH ON BD.BillID = BH.BillID
                    WHERE BD.LedgerAccountID = @LedgerAccountID
                    AND BD.ControlID = @ControlID
                    AND BH.BillDate <= @EndDate

                    UNION ALL
                    SELECT 'CheckDetails' AS ThisTable, CD.RecordID AS ThisRecordID, CD.Amount AS ThisCost
                    FROM CheckDetails CD
                    INNER JOIN CheckHeader CH ON CD.CheckID = CH.CheckID
                    WHERE CD.LedgerAccountID = @LedgerAccountID
                    AND CD.ControlID = @ControlID
                    AND CH.CheckDate <= @EndDate
                            
                    UNION ALL
                    SELECT 'BankDebitDetails' AS ThisTable, BD.RecordID AS ThisRecordID, BD.Amount AS ThisCost
                    FROM BankDebitDetails BD
                    INNER JOIN BankDebitHeader BH ON BD.BankDebitID = BH.BankDebitID
                    WHERE BD.LedgerAccountID = @LedgerAccountID 
                    AND BD.ControlID = @ControlID
                    AND BH.BankDebitDate <= @EndDate
                        
                    UNION ALL
                    SELECT 'DepositDetails' AS ThisTable, DD.RecordID AS ThisRecordID, DD.Amount *-1 AS ThisCost
                    FROM DepositDetails DD
                    INNER JOIN DepositHeader DH ON DD.DepositID = DH.DepositID
                    WHERE DD.LedgerAccountID = @LedgerAccountID
                    AND DD.ControlID = @ControlID
                    AND DH.DepositDate <= @EndDate
                        
                    UNION ALL
                    SELECT 'JournalEntryDetails' AS ThisTable, JD.RecordID AS ThisRecordID, JD.Amount AS ThisCost
                    FROM JournalEntryDetails JD
                    INNER JOIN JournalEntryHeader JH ON JD.EntryID = JH.EntryID
                    WHERE JD.LedgerAccountID = @LedgerAccountID
                    AND JD.ControlID = @ControlID
                    AND JH.EntryDate <= @EndDate

                    UNION ALL                            
                    SELECT 'VehicleSaleDetails' AS ThisTable, VD.RecordID AS ThisRecordID, VD.Amount AS ThisCost
                    FROM VehicleSaleDetails VD
                    INNER JOIN VehicleSaleHeader VH ON VD.VehicleID = VH.VehicleID
                    INNER JOIN Vehicles VE ON VH.VehicleID = VE.VehicleID
                    WHERE VD.LedgerAccountID =@LedgerAccountID
                    AND VD.ControlID = @ControlID
                    AND VE.DeliveredStatus = 1
                    AND VH.DeliveryDate <= @EndDate

                    UNION ALL
                    SELECT 'InternalROs' AS ThisTable, IR.RecordID AS ThisRecordID, (IR.LaborAmount + IR.PartsAmount) AS ThisCost
                    FROM InternalROs IR
                    WHERE IR.VehicleID = @ControlID
                    AND ISNULL(IR.WeOwe, 0) =0
                    AND IR.RoDate <= @EndDate
                        
                    UNION ALL
                    SELECT 'WeOwes' AS ThisTable, WE.RecordID AS ThisRecordID, WE.WeOweAmount AS ThisCost
                    FROM WeOwes WE
                    WHERE WE.VehicleID = @ControlID
                    AND WE.WeOweDate <= @EndDate                    
                            
                    UNION ALL
                    SELECT 'SlushFund' AS ThisTable, SL.RecordID AS ThisRecordID, SL.SlushAmount AS ThisCost
                    FROM SlushFund SL
                    WHERE SL.VehicleID = @ControlID
                    AND SL.SlushDate <= @EndDate";
                    // A new table is made on each call, so no earlier rows can mix with this
                    // vehicle's candidates and no clearing is needed.
                    DataTable dt = new DataTable();
                    SqlCommand myCommand = new SqlCommand(strQuery, myConn);

                    myCommand.Parameters.AddWithValue("@ControlID", thisVehicleID);
                    myCommand.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.VehicleInventory);
                    // Today is the cutoff for both the override check above and this candidate
                    // list.
                    myCommand.Parameters.AddWithValue("@EndDate", DateTime.Today);

                    SqlDataReader dataReader = myCommand.ExecuteReader();
                    dt.Load(dataReader);
                    dataReader.Close();
                    myCommand.Dispose();

                    // When nothing matches, nothing is updated.
                    if(dt.Rows.Count > 0) {

                        dt.DefaultView.Sort = "ThisCost DESC";
                        // Row 0 now holds the largest ThisCost; deposit lines compete as negative
                        // values.
                        dt = dt.DefaultView.ToTable();

                        string strThisTable = Pelbeza.NullHandler.MyToString(dt.Rows[0]["ThisTable"]);
                        int intThisID = Pelbeza.NullHandler.ToInt32(dt.Rows[0]["ThisRecordID"]);
                        // ThisTable only ever holds one of the literals from the query above, and
                        // each names a table that the override sum also reads through RecordID and
                        // InCostOverride.
                        strQuery = string.Format("UPDATE {0} SET InCostOverride =1 WHERE RecordID = @ThisRecordID", strThisTable);

                        myCommand = new SqlCommand(strQuery, myConn);
                        myCommand.Parameters.AddWithValue("@ThisRecordID", intThisID);

                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                    }
                }
            } catch(Exception exc) {
                // If the failure comes before the UPDATE, no row is changed.
                MessageBox.Show(exc.Message);
            } finally {
                myConn.Close();
            }
        }
        //=============================================================
        public decimal GetInCostOverride(int vehicleID, DateTime endDate) {

            // The value stays 0 when the query fails, so callers see a failure exactly as they
            // would see a vehicle with no flagged costs.
            decimal mdOverrideCost = 0;

            // Each inner branch sums one source's flagged lines (InCostOverride <> 0) dated on or
            // before @EndDate. The outer SUM adds the branch totals and skips branches that
            // matched nothing and so returned NULL. Deposits are negated as in the other queries,
            // and FloorplanDetails lines count here too. Example: a flagged 9,500 bill line and a
            // flagged 200 deposit line give 9,500 + (-200) = 9,300.
            string strQuery = @"SELECT SUM(OverrideCost)
                FROM 
                (SELECT SUM(Amount) AS OverrideCost
                FROM BillDetails BD
                INNER JOIN BillHeader BH ON BD.BillID = BH.BillID
                WHERE BD.LedgerAccountID = @LedgerAccountID
                AND BD.ControlID = @ControlID
                AND BH.BillDate <= @EndDate
                AND BD.InCostOverride <>0
                                    
                UNION ALL 
                SELECT SUM(Amount) AS OverrideCost
                FROM FloorplanDetails FD
                INNER JOIN FloorplanHeader FH ON FD.BillID = FH.BillID
                WHERE FD.LedgerAccountID = @LedgerAccountID
                AND FD.ControlID = @ControlID
                AND FH.BillDate <= @EndDate
                AND FD.InCostOverride <>0                                    

                UNION ALL 
                SELECT SUM(Amount) AS OverrideCost
                FROM CheckDetails CD
                INNER JOIN CheckHeader CH ON CD.CheckID = CH.CheckID
                WHERE CD.LedgerAccountID = @LedgerAccountID
                AND CD.ControlID = @ControlID
                AND CH.CheckDate <= @EndDate
                AND CD.InCostOverride <>0
                                    
                UNION ALL
                SELECT SUM(Amount) AS OverrideCost
                FROM BankDebitDetails BDD
                INNER JOIN BankDebitHeader BDH ON BDD.BankDebitID = BDH.BankDebitID
                WHERE BDD.LedgerAccountID = @LedgerAccountID 
                AND BDD.ControlID = @ControlID
                AND BDH.BankDebitDate <= @EndDate
                AND BDD.InCostOverride <>0
                                
                UNION ALL
                SELECT SUM(Amount) *-1 AS OverrideCost
                FROM DepositDetails DD
                INNER JOIN DepositHeader DH ON DD.DepositID = DH.DepositID
                WHERE DD.LedgerAccountID = @LedgerAccountID
                AND DD.ControlID = @ControlID
                AND DH.DepositDate <= @EndDate
                AND DD.InCostOverride <>0
                                
                UNION ALL
                SELECT SUM(Amount) AS OverrideCost
                FROM JournalEntryDetails JD
                INNER JOIN JournalEntryHeader JH ON JD.EntryID = JH.EntryID
                WHERE JD.LedgerAccountID = @LedgerAccountID
                AND JD.ControlID = @ControlID
                AND JH.EntryDate <= @EndDate
                AND JD.InCostOverride <>0

                UNION ALL                            
                SELECT SUM(Amount) AS OverrideCost
                FROM VehicleSaleDetails VD
                INNER JOIN VehicleSaleHeader VH ON VD.VehicleID = VH.VehicleID
                INNER JOIN Vehicles VE ON VH.VehicleID = VE.VehicleID
                WHERE VD.LedgerAccountID =@LedgerAccountID
                AND VD.ControlID = @ControlID
                AND VE.DeliveredStatus =1
                AND VH.DeliveryDate <= @EndDate
                AND VD.InCostOverride <>0

                UNION ALL
                SELECT SUM(LaborAmount + PartsAmount) AS OverrideCost
                FROM InternalROs IR
                WHERE IR.VehicleID = @ControlID
                AND IR.RoDate <= @EndDate
                AND ISNULL(IR.WeOwe, 0) =0
                AND IR.InCostOverride <>0
                                
                UNION ALL
                SELECT SUM(WeOweAmount) AS OverrideCost 
                FROM WeOwes
                WHERE WeOwes.VehicleID = @ControlID
                AND WeOwes.WeOweDate <= @EndDate                    
                AND WeOwes.InCostOverride <>0
                                    
                UNION ALL
                SELECT SUM(SlushAmount) AS OverrideCost
                FROM SlushFund SF
                WHERE SF.VehicleID = @ControlID
                AND SF.SlushDate <= @EndDate
                AND SF.InCostOverride <>0) AS tmp";

            SqlConnection myConn = new SqlConnection(Pelbeza.UtilityCode.GetConnectionString());
            try {
                myConn.Open();
                SqlCommand myCommand = new SqlCommand(strQuery, myConn);

                // The account filter means flags on lines booked to other accounts are not
                // counted; InternalROs, WeOwes and SlushFund are not filtered by account.
                myCommand.Parameters.AddWithValue("@LedgerAccountID", Pelbeza.LedgerAccountMapping.VehicleInventory);
                myCommand.Parameters.AddWithValue("@ControlID", vehicleID);
                // For vehicle-sale lines endDate bounds DeliveryDate; for every other source it
                // bounds the transaction date.
                myCommand.Parameters.AddWithValue("@EndDate", endDate);

                // ExecuteScalar returns the single outer SUM. When no branch matches, that SUM is
                // NULL, and it is passed as is to NullHandler.ToDecimal.
                mdOverrideCost = Pelbeza.NullHandler.ToDecimal(myCommand.ExecuteScalar());

            } catch(Exception exc) {
                MessageBox.Show(exc.Message);
            } finally {
                myConn.Close();
            }

            // SetInCostFlag treats any nonzero result as an existing override. Flagged lines that
            // cancel out, such as +300 and -300, read as no override at all.
            return mdOverrideCost;
        }
        //=============================================================
        public void GetTransactions(DateTime startDate, DateTime endDate) {
        }
        //=============================================================
    }
}//-- END OF DATAACCESS NAMESPACE

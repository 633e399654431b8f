/*
 * Computes ledger figures from the accounting tables. It rebuilds a scratch TempVehicleCostOfSales
 * table of per-vehicle costs, totals per-vehicle amounts for vehicles sold around a period, and
 * sums bank account balances and cleared activity from check, bank debit, deposit and journal
 * entry detail rows. It also lists the postings behind one vehicle's inventory cost and flips
 * amount signs by account type or category. Most methods open their own connection, run
 * parameterized SQL and close the connection afterwards. Errors are mostly caught and shown in a
 * MessageBox, so callers get 0, a partial total or a partly filled table rather than an exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using Pelbeza;

namespace DataAccess
{
   public partial class daLedger
    {
      /// <summary>
      /// Rebuilds TempVehicleCostOfSales with one row for each vehicle in the list daDeal returns
      /// for the date range. Each row holds the vehicle's ControlID, its DeliveryDate and the
      /// amount from GetVehicleCost. DateTime.MaxValue is passed as that method's date argument, so
      /// no date in the data can fall after it. Rows are collected in memory and written in a
      /// single bulk copy after the table is emptied.
      /// </summary>
      private void FillTempVehicleCostOfSales(DateTime startDate, DateTime endDate)
      {
          LedgerAccountMapping.MapLedgerAccounts();

          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());
          sqlConnection.Open();

          // The delete has no WHERE clause, so rows left by any earlier call are removed and the
          // table afterwards holds only this call's vehicles.
          string sqlCommand = "DELETE FROM TempVehicleCostOfSales";


          SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
          // The delete runs outside the try block, so an error here reaches the caller instead of
          // a MessageBox, and the bulk copy never runs.
          command.ExecuteNonQuery();

          daDeal deal = new daDeal();
          DataTable dt = deal.GetListOfSoldVehiclesBetweenDates(startDate, endDate);

          decimal thisAmount;
          // No column mappings are set on the bulk copy, so SqlBulkCopy matches these columns to
          // dbo.TempVehicleCostOfSales by ordinal position. Their order must therefore follow the
          // destination table's column order.
          DataTable dataTable = new DataTable();
          dataTable.Columns.Add("ControlID", typeof(int));
          dataTable.Columns.Add("DeliveryDate", typeof(DateTime));
          dataTable.Columns.Add("Amount", typeof(decimal));

          for (int i = 0; i < dt.Rows.Count; i++)
          {
              // The DeliveryDate value is copied as read, while ControlID goes through
              // NullHandler.ToInt32 both here and for the row.
              thisAmount = GetVehicleCost(NullHandler.ToInt32(dt.Rows[i]["ControlID"]), DateTime.MaxValue);
              DataRow dataRow = dataTable.NewRow();
              dataRow["ControlID"] = NullHandler.ToInt32(dt.Rows[i]["ControlID"]);
              dataRow["DeliveryDate"] = dt.Rows[i]["DeliveryDate"];
              dataRow["Amount"] = thisAmount;
              dataTable.Rows.Add(dataRow);
          }
          try
          {
              // The bulk copy opens its own connection from the connection string, separate from
              // sqlConnection. The delete and the insert are therefore not one transaction: if the
              // copy fails, the table stays empty and only a MessageBox reports it.
              using (SqlBulkCopy sbc = new SqlBulkCopy(
                  UtilityCode.GetConnectionString(), SqlBulkCopyOptions.Default))
              {
                  sbc.DestinationTableName = @"dbo.TempVehicleCostOfSales";
                  sbc.WriteToServer(dataTable);
              }
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
      }

     /// <summary>
     /// Adds up, over every vehicle daDeal lists as sold between startDate and endDate, the
     /// per-vehicle amount from GetCostsAfterEndDateForVehiclesSoldBetweenDates with endDate as the
     /// cutoff. For example, three vehicles returning 150, 0 and 40 give 190. If an exception
     /// occurs partway through, the MessageBox shows it and the total for the vehicles already
     /// processed is returned.
     /// </summary>
     private decimal GetPostDatedCostsActivity(DateTime startDate, DateTime endDate)
      {
          decimal returnValue = 0;

          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());

          try
          {
             sqlConnection.Open();

            daDeal deal = new daDeal();
            DataTable dt = deal.GetListOfSoldVehiclesBetweenDates(startDate, endDate);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
              returnValue += GetCostsAfterEndDateForVehiclesSoldBetweenDates(NullHandler.ToInt32(dt.Rows[i]["ControlID"]), endDate);
            }
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }

      /// <summary>
      /// Adds up, over every vehicle daDeal lists as sold before startDate, the per-vehicle amount
      /// from GetCostsOnOrAfterStartDateForVehiclesSoldBeforeStartDate with startDate as the
      /// cutoff. If nothing is listed, or the failure happens before the loop, the result is 0.
      /// </summary>
      private decimal GetPostDatedCostsBeginning(DateTime startDate)
      {
          decimal returnValue = 0;
          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());

          try
          {
              sqlConnection.Open();

              daDeal deal = new daDeal();
              DataTable dt = deal.GetListOfSoldVehiclesBeforeDate(startDate);

              for (int i = 0; i < dt.Rows.Count; i++)
              {
                 returnValue += GetCostsOnOrAfterStartDateForVehiclesSoldBeforeStartDate(NullHandler.ToInt32(dt.Rows[i]["ControlID"]), startDate);
              }
              
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }

      /// <summary>
      /// Works like GetPostDatedCostsBeginning, but both the vehicle list and the per-vehicle
      /// cutoff use endDate.AddDays(1). For example, an endDate at midnight on day D becomes
      /// midnight on day D+1, so vehicles dated any time on day D fall before the cutoff and are
      /// included.
      /// </summary>
      private decimal GetPostDatedCostsEnding(DateTime endDate)
      {
          decimal returnValue = 0;
          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());

          try
          {
              sqlConnection.Open();

              daDeal deal = new daDeal();
              DataTable dt = deal.GetListOfSoldVehiclesBeforeDate(endDate.AddDays(1));

              for (int i = 0; i < dt.Rows.Count; i++)
              {
                  returnValue += GetCostsOnOrAfterEndDateForVehiclesSoldBeforeEndDate(NullHandler.ToInt32(dt.Rows[i]["ControlID"]), endDate.AddDays(1));
              }

          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }

     /// <summary>
     /// Replaces the contents of TempVehicleCostOfSales with rows for one vehicle only. Each row
     /// carries the vehicle's total cost from GetVehicleCost, negated. A row comes from each
     /// VehicleSaleHeader joined to a Vehicles row with DeliveredStatus = 1, so an undelivered
     /// vehicle, or one without a sale header, leaves the table empty after the delete.
     /// </summary>
     private void FillTempVehicleCostOfSales(int vehicleID)
      {
          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());
          try
          {
              // Unlike the date-range overload, the delete here is inside the try block, so its
              // errors also go to the MessageBox.
              sqlConnection.Open();

              string sqlCommand = "DELETE FROM TempVehicleCostOfSales";

              SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
              command.ExecuteNonQuery();


              // Columns added without a type are string columns, so the int, date and decimal
              // values below are stored as text. The bulk copy converts them to the destination
              // column types, matching columns by ordinal position.
              DataTable dataTable = new DataTable();
              dataTable.Columns.Add("ControlID");
              dataTable.Columns.Add("DeliveryDate");
              dataTable.Columns.Add("Amount");

              // The vehicle's cost does not depend on the query rows, so it is computed once and
              // reused for each row the reader returns.
              decimal vehicleCost = GetVehicleCost(vehicleID, DateTime.MaxValue);

              sqlCommand = @"SELECT VE.VehicleID, VSH.DeliveryDate FROM Vehicles VE
                          INNER JOIN VehicleSaleHeader VSH ON VE.VehicleID = VSH.VehicleID
                          WHERE VE.DeliveredStatus = 1
                          AND VSH.VehicleID = @VehicleID";
              command = new SqlCommand(sqlCommand, sqlConnection);
              command.Parameters.AddWithValue("@VehicleID", vehicleID);

              // CommandBehavior.CloseConnection closes sqlConnection when the reader is closed.
              // The Close call in the finally block also closes it.
              SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

              while(reader.Read())
              {
                  DataRow dataRow = dataTable.NewRow();
                  dataRow["ControlID"] = NullHandler.ToInt32(reader["VehicleID"]);
                  dataRow["DeliveryDate"] = NullHandler.ToDateMin(reader["DeliveryDate"]);
                  // The cost is stored with its sign flipped, so a cost of 12000 is written as
                  // -12000.
                  dataRow["Amount"] = vehicleCost *-1;
                  dataTable.Rows.Add(dataRow);
              }

              using (SqlBulkCopy sbc = new SqlBulkCopy(
                  UtilityCode.GetConnectionString(), SqlBulkCopyOptions.Default))
              {
                  sbc.DestinationTableName = @"dbo.TempVehicleCostOfSales";
                  sbc.WriteToServer(dataTable);
              }
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
      }


      /// <summary>
      /// Returns the all-time balance of a bank account from seven subtotals. Checks and bank
      /// debits drawn on this bank through the header BankID subtract. Check and bank debit detail
      /// lines posted to this account add. Deposits into this bank add, deposit detail lines posted
      /// to this account subtract, and journal entry lines add. For example, a 1000 deposit and a
      /// 300 check on the bank give 1000 - 300 = 700.
      /// </summary>
      public decimal GetCheckbookBalance(int ledgerAccountID)
      {
          decimal returnValue = 0;
          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());

          try
          {
              sqlConnection.Open();

              // UNION ALL keeps duplicate subtotals: plain UNION would merge a 500 check total and
              // a 500 deposit total into one row and change the sum. An inner SUM over no rows
              // yields NULL, which the outer SUM ignores, so the outer result is NULL only when
              // every branch is empty.
              string sqlCommand = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(Amount) *-1 AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckHeader.BankID = @LedgerAccountID
                                        
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckDetails.LedgerAccountID = @LedgerAccountID
                                        
                    UNION ALL
                    SELECT SUM(Amount) *-1 AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitHeader.BankID = @LedgerAccountID
                    
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitDetails.LedgerAccountID = @LedgerAccountID
                                    
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositHeader.BankID = @LedgerAccountID
                    
                    UNION ALL
                    SELECT SUM(Amount) *-1 AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositDetails.LedgerAccountID = @LedgerAccountID
                                        
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID) AS tmp";


              SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
              command.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
              returnValue = NullHandler.ToDecimal(command.ExecuteScalar());
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }

      /// <summary>
      /// Returns the bank balance as of endDate. It counts only checks, bank debits and deposits
      /// whose header BankID is this account, plus journal entry lines on the account with
      /// InCostOverride = 0. Each source is limited to header dates on or before endDate. Unlike
      /// the undated overload, detail lines posted to this account from other banks' checks, bank
      /// debits and deposits are not included.
      /// </summary>
      public decimal GetCheckbookBalance(int ledgerAccountID, DateTime endDate)
      {
          decimal returnValue = 0;
          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());

          try
          {
              sqlConnection.Open();

              string sqlCommand = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(Amount)*-1 AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckHeader.BankID = @LedgerAccountID
                    AND CheckHeader.CheckDate <=@EndDate
                                        
                    UNION ALL
                    SELECT SUM(Amount)*-1 AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitHeader.BankID = @LedgerAccountID
                    AND BankDebitHeader.BankDebitDate <=@EndDate
                    
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositHeader.BankID = @LedgerAccountID
                    AND DepositHeader.DepositDate <=@EndDate

                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                    AND InCostOverride = 0
                    AND JournalEntryHeader.EntryDate <=@EndDate) AS tmp";

              SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
              command.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
              command.Parameters.AddWithValue("@EndDate", endDate);
              returnValue = NullHandler.ToDecimal(command.ExecuteScalar());
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }

      /// <summary>
      /// Returns the reconciled balance as of endDate. It uses the same bank-side sources as the
      /// dated balance, without the InCostOverride filter, and requires both the transaction date
      /// and ClearedDate to be on or before endDate. A NULL ClearedDate makes the comparison
      /// unknown, so items never cleared are left out.
      /// </summary>
      public decimal GetClearedCheckbookBalance(int ledgerAccountID, DateTime endDate)
      {
          decimal returnValue = 0;
          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());

          try
          {
              sqlConnection.Open();

              string sqlCommand = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(Amount) *-1 AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckHeader.BankID = @LedgerAccountID
                    AND CheckHeader.CheckDate <=@EndDate
                    AND CheckHeader.ClearedDate <=@EndDate
                                        
                    UNION ALL
                    SELECT SUM(Amount) *-1 AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitHeader.BankID = @LedgerAccountID
                    AND BankDebitHeader.BankDebitDate <=@EndDate
                    AND BankDebitHeader.ClearedDate <=@EndDate
                    
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositHeader.BankID = @LedgerAccountID
                    AND DepositHeader.DepositDate <=@EndDate
                    AND DepositHeader.ClearedDate <=@EndDate

                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                    AND JournalEntryHeader.EntryDate <=@EndDate
                    AND JournalEntryHeader.ClearedDate <=@EndDate) AS tmp";

              SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
              command.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
              command.Parameters.AddWithValue("@EndDate", endDate);
              returnValue = NullHandler.ToDecimal(command.ExecuteScalar());
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }

      /// <summary>
      /// Returns the total cleared outflows for a bank between the dates, inclusive at both ends
      /// because BETWEEN is used. Amounts are grouped per transaction. Checks and bank debits count
      /// when their net is positive, and journal entries on the account count when their net is
      /// negative, negated to a positive value. For example, a check with lines of 200 and -50 adds
      /// 150, and a journal entry netting -75 adds 75.
      /// </summary>
      public decimal GetClearedDebits(int ledgerAccountID, DateTime startDate, DateTime endDate)
      {
          decimal returnValue = 0;
          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());

          try
          {
              sqlConnection.Open();

              string sqlCommand = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(Amount) AS sumTotal FROM CheckDetails
                    INNER JOIN CheckHeader ON CheckDetails.CheckID = CheckHeader.CheckID
                    WHERE CheckHeader.BankID = @LedgerAccountID
                    AND CheckHeader.ClearedDate BETWEEN @StartDate AND @EndDate
                    GROUP BY CheckHeader.CheckID
                    HAVING SUM(CheckDetails.Amount) >0
                                        
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM BankDebitDetails
                    INNER JOIN BankDebitHeader ON BankDebitDetails.BankDebitID = BankDebitHeader.BankDebitID
                    WHERE BankDebitHeader.BankID = @LedgerAccountID
                    AND BankDebitHeader.ClearedDate BETWEEN @StartDate AND @EndDate
                    GROUP BY BankDebitHeader.BankDebitID
                    HAVING SUM(BankDebitDetails.Amount) >0
                    
                    UNION ALL
                    SELECT SUM(Amount) *-1 AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                    AND JournalEntryHeader.ClearedDate BETWEEN @StartDate AND @EndDate
                    GROUP BY JournalEntryHeader.EntryID
                    HAVING SUM(JournalEntryDetails.Amount) <0) AS tmp";

              SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
              command.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
              command.Parameters.AddWithValue("@StartDate", startDate);
              command.Parameters.AddWithValue("@EndDate", endDate);
              returnValue = NullHandler.ToDecimal(command.ExecuteScalar());
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }

      /// <summary>
      /// Returns the cleared inflows over the same inclusive range, grouped per transaction.
      /// Deposits count when their net is positive, bank debits when their net is negative
      /// (negated), and journal entries when their net is positive. A cleared bank debit or journal
      /// entry with a nonzero net therefore appears in exactly one of GetClearedDebits and
      /// GetClearedCredits. For example, a bank debit netting -80 adds 80 here. A transaction
      /// netting to exactly 0 appears in neither.
      /// </summary>
      public decimal GetClearedCredits(int ledgerAccountID, DateTime startDate, DateTime endDate)
      {
          decimal returnValue = 0;



          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());

          try
          {
              sqlConnection.Open();

              string sqlCommand = @"SELECT SUM(sumTotal) FROM
                    (SELECT SUM(Amount) AS sumTotal FROM DepositDetails
                    INNER JOIN DepositHeader ON DepositDetails.DepositID = DepositHeader.DepositID
                    WHERE DepositHeader.BankID = @LedgerAccountID
                    AND DepositHeader.ClearedDate BETWEEN @StartDate AND @EndDate
                    GROUP BY DepositHeader.DepositID
                    HAVING SUM(DepositDetails.Amount) >0
                                        
                    UNION ALL
                    SELECT SUM(bd.Amount) *-1 AS sumTotal FROM BankDebitDetails bd
                    INNER JOIN BankDebitHeader bh ON bd.BankDebitID = bh.BankDebitID
                    WHERE bh.BankID = @LedgerAccountID
                    AND bh.ClearedDate BETWEEN @StartDate AND @EndDate
                    GROUP BY bh.BankDebitID
                    HAVING SUM(bd.Amount) <0
                    
                    UNION ALL
                    SELECT SUM(Amount) AS sumTotal FROM JournalEntryDetails
                    INNER JOIN JournalEntryHeader ON JournalEntryDetails.EntryID = JournalEntryHeader.EntryID
                    WHERE JournalEntryDetails.LedgerAccountID = @LedgerAccountID
                    AND JournalEntryHeader.ClearedDate BETWEEN @StartDate AND @EndDate
                    GROUP BY JournalEntryHeader.EntryID
                    HAVING SUM(JournalEntryDetails.Amount) >0) AS tmp";

              SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
              command.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);
              command.Parameters.AddWithValue("@StartDate", startDate);
              command.Parameters.AddWithValue("@EndDate", endDate);
              returnValue = NullHandler.ToDecimal(command.ExecuteScalar());
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }

      /// <summary>
      /// Lists every posting that makes up one vehicle's inventory cost, sorted by date. Floorplan,
      /// bill, bank debit, check, deposit, journal entry and trade-in rows are filtered by the
      /// vehicle inventory account and ControlID. Internal ROs, slush fund and WeOwes rows match on
      /// VehicleID alone. Trade-in rows require a delivered vehicle and a positive amount, and
      /// internal ROs flagged WeOwe are left out.
      /// </summary>
      public DataTable GetVehicleCostDetail(int vehicleID)
      {
           // The typed columns are defined before any query runs, so a failed query still returns
           // an empty table with the expected shape.
           DataTable dataTable = new DataTable();
           dataTable.Columns.Add("TableName", typeof(string));
           dataTable.Columns.Add("RecordID", typeof(int));
           dataTable.Columns.Add("DrillKey", typeof(int));
           dataTable.Columns.Add("Date", typeof(DateTime));
           dataTable.Columns.Add("Journal", typeof(string));
           dataTable.Columns.Add("RefNumber", typeof(string));
           dataTable.Columns.Add("RelatedName", typeof(string));
           dataTable.Columns.Add("Amount", typeof(decimal));
           dataTable.Columns.Add("Memo", typeof(string));
           dataTable.Columns.Add("InCostOverride", typeof(bool));
            


            // With UNION ALL, the column names come from the first branch. Each branch must
            // therefore list its values in the same order: TableName, RecordID, Journal, DrillKey,
            // Amount, Memo, InCostOverride, RefNumber, Date, RelatedName. The unaliased negated
            // deposit amount still reads back as Amount. ORDER BY Date sorts the combined result,
            // not only the last branch.
            string sqlCommand = @"SELECT 'FloorplanDetails' AS TableName, fd.RecordID,
                'Floor' AS Journal, fh.BillID AS DrillKey,
                fd.Amount, fd.Memo,
                fd.InCostOverride,
                fh.BillNumber AS RefNumber, fh.BillDate As Date,
                VE.VendorName As RelatedName 
                FROM FloorplanDetails fd 
                INNER JOIN FloorplanHeader fh ON fd.BillID = fh.BillID
                LEFT OUTER JOIN Vendors VE ON fh.VendorID = VE.VendorID
                WHERE fd.LedgerAccountID = @LedgerAccountID
                AND fd.ControlID = @ControlID
    
                UNION ALL
                SELECT 'BillDetails' AS TableName, BD.RecordID,
                'Bill' AS Journal, BH.BillID AS DrillKey,
                BD.Amount, BD.Memo,
                BD.InCostOverride,
                BH.BillNumber AS RefNumber, BH.BillDate As Date,
                VE.VendorName As RelatedName 
                FROM BillDetails BD 
                INNER JOIN BillHeader BH ON BD.BillID = BH.BillID
                LEFT OUTER JOIN Vendors VE ON BH.VendorID = VE.VendorID
                WHERE BD.LedgerAccountID = @LedgerAccountID
                AND BD.ControlID = @ControlID
    
                UNION ALL
                SELECT 'BankDebitDetails' AS TableName, BDD.RecordID,
                'Bank Debit' As Journal, BDD.BankDebitID As DrillKey,
                BDD.Amount, BDD.Memo,
                BDD.InCostOverride,
                BDD.RefNumber, BDH.BankDebitDate As Date,
                VE.VendorName As RelatedName
                FROM BankDebitDetails BDD 
                INNER JOIN BankDebitHeader BDH ON BDD.BankDebitID = BDH.BankDebitID
                LEFT OUTER JOIN Vendors VE ON BDD.VendorID = VE.VendorID
                WHERE BDD.LedgerAccountID = @LedgerAccountID
                AND BDD.ControlID = @ControlID
                
                UNION ALL
                SELECT 'CheckDetails' AS TableName, CD.RecordID,
                'Check' As Journal,  CD.CheckID AS DrillKey,
                CD.Amount, CD.Memo,
                CD.InCostOverride,
                CH.CheckNumber AS RefNumber, CH.CheckDate As Date,
                VE.VendorName As RelatedName
                FROM CheckDetails CD  
                INNER JOIN CheckHeader CH ON CD.CheckID = CH.CheckID
                LEFT OUTER JOIN Vendors VE ON CH.VendorID = VE.VendorID
                WHERE CD.LedgerAccountID = @LedgerAccountID
                AND CD.ControlID = @ControlID
                
                UNION ALL
                SELECT 'DepositDetails' AS TableName, DD.RecordID,
                'Deposit' As Journal, DD.DepositID AS DrillKey,
                DD.Amount *-1, DD.Memo,
                DD.InCostOverride,
                DD.RefNumber, DH.DepositDate As Date,
                CU.BuyerLastName As RelatedName
                FROM DepositDetails DD 
                INNER JOIN DepositHeader DH ON DD.DepositID = DH.DepositID
                LEFT OUTER JOIN Customers CU ON DD.CustomerID = CU.CustomerID
                WHERE DD.LedgerAccountID = @LedgerAccountID
                AND DD.ControlID = @ControlID
                
                UNION ALL
                SELECT 'JournalEntryDetails' AS TableName, JED.RecordID,
                'Aje' As Journal, JED.EntryID AS DrillKey,
                JED.Amount, JED.Memo,
                JED.InCostOverride,
                NULL AS RefNumber, JEH.EntryDate As Date,
                JEH.EntryDescription As RelatedName
                FROM JournalEntryDetails JED 
                INNER JOIN JournalEntryHeader JEH ON JED.EntryID = JEH.EntryID
                WHERE JED.LedgerAccountID = @LedgerAccountID
                AND JED.ControlID = @ControlID
                    
                UNION ALL
                SELECT 'InternalROs' AS TableName,  IR.RecordID,
                'Int RO' As Journal, IR.RecordID AS DrillKey,
                IR.LaborAmount+IR.PartsAmount As Amount, 
                IR.RoDescription As Memo,
                IR.InCostOverride,
                IR.RoNumber AS RefNumber, IR.RoDate As Date,
                NULL As RelatedName
                FROM InternalROs IR 
                WHERE IR.VehicleID = @ControlID
                AND ISNULL(IR.WeOwe,0) =0
                    
                UNION ALL
                SELECT 'SlushFund' AS TableName, SL.RecordID,
                'Slush' As Journal, SL.RecordID AS DrillKey,
                SL.SlushAmount As Amount, NULL As Memo,
                SL.InCostOverride, NULL AS RefNumber, SL.SlushDate As Date,
                NULL As RelatedName
                FROM SlushFund SL 
                WHERE SL.VehicleID = @ControlID
                
                UNION ALL
                SELECT 'VehicleSaleDetails' AS TableName, VSD.RecordID,
                'Trade-In' As Journal, VSD.RecordID AS DrillKey,
                VSD.Amount, NULL AS Memo,
                VSD.InCostOverride,
                NULL AS RefNumber, VSH.DeliveryDate As Date,
                CU.BuyerLastName As RelatedName
                FROM VehicleSaleDetails VSD 
                INNER JOIN VehicleSaleHeader VSH ON VSD.VehicleID = VSH.VehicleID
                INNER JOIN Vehicles VEH ON VSH.VehicleID = VEH.VehicleID
                LEFT OUTER JOIN dbo.Deals DE ON VSD.VehicleID = DE.DealID
                LEFT OUTER JOIN dbo.Customers CU ON DE.CustomerID = CU.CustomerID
                WHERE VEH.DeliveredStatus = 1
                AND VSD.LedgerAccountID = @LedgerAccountID
                AND VSD.ControlID = @ControlID
                AND VSD.Amount >0

                UNION ALL
                SELECT 'WeOwes' AS TableName, WE.RecordID,
                'Mnt Agr' As Journal, WE.RecordID AS DrillKey,
                WE.WeOweAmount As Amount, NULL As Memo,
                WE.InCostOverride, NULL AS RefNumber, WE.WeOweDate As Date,
                NULL As RelatedName
                FROM WeOwes WE 
                WHERE WE.VehicleID = @ControlID
                ORDER BY Date";
            SqlConnection connection = new SqlConnection(
               UtilityCode.GetConnectionString());

           try
           {
               connection.Open();
                    SqlCommand command = new SqlCommand(sqlCommand, connection);
                    // The account parameter only affects branches that filter on LedgerAccountID;
                    // the internal RO, slush fund and WeOwes branches ignore it.
                    command.Parameters.AddWithValue("@LedgerAccountID", LedgerAccountMapping.VehicleInventory);
                    command.Parameters.AddWithValue("@ControlID", vehicleID);

                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        DataRow dataRow = dataTable.NewRow();
                        // DBNull.ToString() returns an empty string, so NULL text columns such as
                        // RefNumber, RelatedName and Memo become "" rather than DBNull in the
                        // result.
                        dataRow["TableName"] = reader["TableName"].ToString();
                        dataRow["RecordID"] = NullHandler.ToInt32(reader["RecordID"]);
                        dataRow["DrillKey"] = NullHandler.ToInt32(reader["DrillKey"]);
                        dataRow["Date"] = NullHandler.ToDateMin(reader["Date"]);
                        dataRow["Journal"] = reader["Journal"].ToString();
                        dataRow["RefNumber"] = reader["RefNumber"].ToString();
                        dataRow["RelatedName"] = reader["RelatedName"].ToString();
                        dataRow["Memo"] = reader["Memo"].ToString();
                        dataRow["Amount"] = NullHandler.ToDecimal(reader["Amount"]);
                        dataRow["InCostOverride"] = NullHandler.ToBool(reader["InCostOverride"]);
                        dataTable.Rows.Add(dataRow);
                    }
                    reader.Close();
            }
           catch (Exception ex)
           {
               MessageBox.Show(ex.Message);
           }
           connection.Close();
         return dataTable;
     }


      /// <summary>
      /// Looks up the account's LedgerAccountType using the caller's connection, which must already
      /// be open; this method neither opens nor closes it. Amounts are negated for Liability, both
      /// Equity types, Sales and Other Income/Expense. Any other type is returned unchanged. For
      /// example, 250 on a Sales account gives -250, and on an account of another type it stays
      /// 250.
      /// </summary>
      private decimal ReverseSign(SqlConnection conn, decimal thisAmount, int ledgerAccountID)
      {
          decimal returnValue = 0;
          string sqlCommand = "";

         

          sqlCommand = @"SELECT LedgerAccountType FROM ChartOfAccounts
                            WHERE LedgerAccountID = @LedgerAccountID";

          SqlCommand command = new SqlCommand(sqlCommand, conn);
          command.Parameters.AddWithValue("@LedgerAccountID", ledgerAccountID);

          // The sqlCommand variable is reused to hold the account type name, which the switch
          // compares exactly and case-sensitively.
          sqlCommand = command.ExecuteScalar().ToString();

          switch (sqlCommand)
          {
              case ("Liability"):
                  returnValue = thisAmount * -1;
                  break;

              case ("Equity (Permanent)"):
                  returnValue = thisAmount * -1;
                  break;

              case ("Equity (Gets Closed)"):
                  returnValue = thisAmount * -1;
                  break;

              case ("Sales"):
                  returnValue = thisAmount * -1;
                  break;

              case ("Other Income/Expense"):
                  returnValue = thisAmount * -1;
                  break;

              default:
                  returnValue = thisAmount;
                  break;
          }
          return returnValue;
      }

      /// <summary>
      /// Negates the amount when the FSCategories row for the category has its ReverseSign flag
      /// set, and otherwise returns the amount unchanged. If the lookup throws, the MessageBox
      /// shows the error and 0 is returned, not the original amount, because returnValue starts at
      /// 0.
      /// </summary>
      private decimal ReverseSignByCategory(int categoryID, decimal thisAmount)
      {
          decimal returnValue = 0;
          bool reverseSign = false;
          string sqlCommand = "SELECT ReverseSign FROM FSCategories WHERE CategoryID = @CategoryID";
          SqlConnection sqlConnection = new SqlConnection(
              UtilityCode.GetConnectionString());
          try
          {
              sqlConnection.Open();
              SqlCommand command = new SqlCommand(sqlCommand, sqlConnection);
              command.Parameters.AddWithValue("@CategoryID", categoryID);
              reverseSign = NullHandler.ToBool(command.ExecuteScalar());

              if (reverseSign)
              {
                  returnValue = thisAmount * -1;
              }
              else
              {
                  returnValue = thisAmount;
              }
          }
          catch (Exception ex)
          {
              MessageBox.Show(ex.Message);
          }
          finally
          {
              sqlConnection.Close();
          }
          return returnValue;
      }
      
   }
}

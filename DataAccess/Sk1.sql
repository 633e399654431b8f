-- Sk1.sql: the Sk1 database schema as the program expects it on SQL Server (tables, the rows the
-- settings tables must hold, and the three stored procedures daProgramInfo calls).
-- Written from what the data layer reads and writes; run it in the Sk1 database.

CREATE TABLE [dbo].[AutoInsuranceAgents] (
    [AgentID] int IDENTITY(1,1) PRIMARY KEY,
    [AgentName] nvarchar(100) NULL,
    [Street] nvarchar(100) NULL,
    [City] nvarchar(100) NULL,
    [State] nvarchar(50) NULL,
    [Zip] nvarchar(50) NULL,
    [Phone] nvarchar(50) NULL,
    [Fax] nvarchar(50) NULL
);

CREATE TABLE [dbo].[AutoInsuranceCompanies] (
    [CompanyID] int IDENTITY(1,1) PRIMARY KEY,
    [CompanyName] nvarchar(100) NULL
);

CREATE TABLE [dbo].[BankDebitDetails] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [BankDebitID] int NULL,
    [LedgerAccountID] int NULL,
    [ControlID] int NULL,
    [Amount] money NULL,
    [Memo] nvarchar(255) NULL,
    [RefNumber] nvarchar(50) NULL,
    [VendorID] int NULL,
    [InCostOverride] bit NULL DEFAULT 0
);

CREATE TABLE [dbo].[BankDebitHeader] (
    [BankDebitID] int IDENTITY(1,1) PRIMARY KEY,
    [BankID] int NULL,
    [BankDebitDate] datetime NULL,
    [ClearedDate] datetime NULL,
    [Tag] datetime NULL
);

CREATE TABLE [dbo].[Banks] (
    [BankID] int IDENTITY(1,1) PRIMARY KEY,
    [AltCity] nvarchar(100) NULL,
    [AltState] nvarchar(50) NULL,
    [AltStreet] nvarchar(100) NULL,
    [AltZip] nvarchar(50) NULL,
    [BankName] nvarchar(100) NULL,
    [City] nvarchar(100) NULL,
    [Fax] nvarchar(50) NULL,
    [FinancialInstitutionNumber] nvarchar(50) NULL,
    [IndirectLender] bit NULL,
    [PaymentsPerYear] tinyint NULL,
    [Phone] nvarchar(50) NULL,
    [PrepaidFinanceCharge] money NULL,
    [ReservePercentage] float NULL,
    [State] nvarchar(50) NULL,
    [Street] nvarchar(100) NULL,
    [Vsi] money NULL,
    [YearLengthInDays] smallint NULL,
    [Zip] nvarchar(50) NULL
);

CREATE TABLE [dbo].[BillDetails] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [BillID] int NULL,
    [LedgerAccountID] int NULL,
    [ControlID] int NULL,
    [Amount] money NULL,
    [Memo] nvarchar(255) NULL,
    [InCostOverride] bit NULL DEFAULT 0,
    [Tag] int NULL
);

CREATE TABLE [dbo].[BillHeader] (
    [BillID] int IDENTITY(1,1) PRIMARY KEY,
    [VendorID] int NULL,
    [BillNumber] nvarchar(50) NULL,
    [BillDate] datetime NULL
);

CREATE TABLE [dbo].[Bitmaps] (
    [FileName] nvarchar(255) NULL
);

-- SqlCommandBuilder updates it (daLedger.StatementCategories): needs the primary key
CREATE TABLE [dbo].[ChartOfAccounts] (
    [LedgerAccountID] int IDENTITY(1,1) PRIMARY KEY,
    [LedgerAccountName] nvarchar(100) NULL,
    [LedgerAccountDescription] nvarchar(255) NULL,
    [LedgerAccountType] nvarchar(50) NULL,
    [LedgerAccountSumType] nvarchar(50) NULL,
    [FSCategory] int NULL,
    [ControlledBy] nvarchar(100) NULL,
    [PostByAjeOnly] bit NULL DEFAULT 0,
    [SortOrder] int NULL,
    [IsProtected] bit NULL DEFAULT 0,
    [Tag] datetime NULL
);

CREATE TABLE [dbo].[CheckDetails] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [CheckID] int NULL,
    [LedgerAccountID] int NULL,
    [ControlID] int NULL,
    [Amount] money NULL,
    [Memo] nvarchar(255) NULL,
    [InCostOverride] bit NULL DEFAULT 0
);

CREATE TABLE [dbo].[CheckHeader] (
    [CheckID] int IDENTITY(1,1) PRIMARY KEY,
    [BankID] int NULL,
    [VendorID] int NULL,
    [CheckNumber] nvarchar(50) NULL,
    [CheckDate] datetime NULL,
    [ClearedDate] datetime NULL,
    [Tag] datetime NULL
);

CREATE TABLE [dbo].[Counties] (
    [State] nvarchar(50) NULL,
    [County] nvarchar(100) NULL,
    [CountyCode] nvarchar(50) NULL
);

CREATE TABLE [dbo].[Customers] (
    [CustomerID] int IDENTITY(1,1) PRIMARY KEY,
    [BuyerCellPhone] nvarchar(50) NULL,
    [BuyerCity] nvarchar(100) NULL,
    [BuyerCounty] nvarchar(100) NULL,
    [BuyerCountyCode] nvarchar(50) NULL,
    [BuyerDateOfBirth] datetime NULL,
    [BuyerDriversLicenseNumber] nvarchar(50) NULL,
    [BuyerEmail] nvarchar(255) NULL,
    [BuyerFirstName] nvarchar(100) NULL,
    [BuyerGender] nvarchar(50) NULL,
    [BuyerHomePhone] nvarchar(50) NULL,
    [BuyerLastName] nvarchar(100) NULL,
    [BuyerMiddleName] nvarchar(100) NULL,
    [BuyerState] nvarchar(50) NULL,
    [BuyerStreet] nvarchar(100) NULL,
    [BuyerTaxIdentificationNumber] nvarchar(50) NULL,
    [BuyerWorkPhone] nvarchar(50) NULL,
    [BuyerZip] nvarchar(50) NULL,
    [CoBuyerCity] nvarchar(100) NULL,
    [CoBuyerCounty] nvarchar(100) NULL,
    [CoBuyerDateOfBirth] datetime NULL,
    [CoBuyerDriversLicenseNumber] nvarchar(50) NULL,
    [CoBuyerFirstName] nvarchar(100) NULL,
    [CoBuyerGender] nvarchar(50) NULL,
    [CoBuyerLastName] nvarchar(100) NULL,
    [CoBuyerMiddleName] nvarchar(100) NULL,
    [CoBuyerState] nvarchar(50) NULL,
    [CoBuyerStreet] nvarchar(100) NULL,
    [CoBuyerTaxIdentificationNumber] nvarchar(50) NULL,
    [CoBuyerZip] nvarchar(50) NULL,
    [CoOwnerCellPhone] nvarchar(50) NULL,
    [CoOwnerCity] nvarchar(100) NULL,
    [CoOwnerCounty] nvarchar(100) NULL,
    [CoOwnerDateOfBirth] datetime NULL,
    [CoOwnerDriversLicenseNumber] nvarchar(50) NULL,
    [CoOwnerFirstName] nvarchar(100) NULL,
    [CoOwnerGender] nvarchar(50) NULL,
    [CoOwnerHomePhone] nvarchar(50) NULL,
    [CoOwnerLastName] nvarchar(100) NULL,
    [CoOwnerMiddleName] nvarchar(100) NULL,
    [CoOwnerState] nvarchar(50) NULL,
    [CoOwnerStreet] nvarchar(100) NULL,
    [CoOwnerTaxIdentificationNumber] nvarchar(50) NULL,
    [CoOwnerWorkPhone] nvarchar(50) NULL,
    [CoOwnerZip] nvarchar(50) NULL,
    [CoSignorCity] nvarchar(100) NULL,
    [CoSignorFirstName] nvarchar(100) NULL,
    [CoSignorGender] nvarchar(50) NULL,
    [CoSignorLastName] nvarchar(100) NULL,
    [CoSignorMiddleName] nvarchar(100) NULL,
    [CoSignorState] nvarchar(50) NULL,
    [CoSignorStreet] nvarchar(100) NULL,
    [CoSignorZip] nvarchar(50) NULL
);

-- single settings row
CREATE TABLE [dbo].[DealDefaults] (
    [BankFinancedDaysToFirstPayment] float NULL,
    [BankID] int NULL,
    [CommissionFlat] money NULL,
    [CommissionPack] money NULL,
    [CommissionVehicleProfitPercentage] decimal(18,4) NULL,
    [DisabilityInsuranceType] nvarchar(50) NULL,
    [ExtendedWarrantyCompanyID] int NULL,
    [FrontCommissionPercentageDisability] float NULL,
    [FrontCommissionPercentageLife] float NULL,
    [GapInsuranceCompanyID] int NULL,
    [HouseFinancedCompoundingPeriod] nvarchar(100) NULL,
    [HouseFinancedDaysToFirstPayment] float NULL,
    [HouseFinancedPaymentsPerYear] float NULL,
    [HouseFinancedPrepaidFinanceCharge] money NULL,
    [HouseFinancedYearLengthInDays] float NULL,
    [LifeDisabilityCompanyID] int NULL,
    [LifeDisabilityFactorsSet] nvarchar(50) NULL,
    [LifeInsuranceType] nvarchar(50) NULL,
    [LocalTaxPercentage] decimal(18,4) NULL,
    [OtherInsuranceCompanyID] int NULL,
    [SalesTaxFormulaID] int NULL,
    [StateTaxPercentage] decimal(18,4) NULL,
    [ZeroOutSalesTaxInQuickQuote] bit NULL
);

-- single settings row
CREATE TABLE [dbo].[DealerInfo] (
    [Name] nvarchar(255) NULL,
    [Din] nvarchar(255) NULL,
    [Street] nvarchar(255) NULL,
    [Address2] nvarchar(255) NULL,
    [City] nvarchar(255) NULL,
    [State] nvarchar(255) NULL,
    [Zip] nvarchar(255) NULL,
    [Phone] nvarchar(255) NULL,
    [Fax] nvarchar(255) NULL,
    [WebSiteAddress] nvarchar(255) NULL,
    [VAutoDealerCode] nvarchar(255) NULL,
    [LockDate] datetime NULL,
    [ConversionDate] datetime NULL
);

CREATE TABLE [dbo].[Deals] (
    [DealID] int NOT NULL PRIMARY KEY,
    [AmountFinanced] money NULL,
    [AutoInsuranceAgentID] int NULL,
    [AutoInsuranceCollisionDeductible] money NULL,
    [AutoInsuranceCompany] nvarchar(100) NULL,
    [AutoInsuranceCompanyID] int NULL,
    [AutoInsuranceComprehensiveDeductible] money NULL,
    [AutoInsuranceEffectiveDate] datetime NULL,
    [AutoInsuranceExpirationDate] datetime NULL,
    [AutoInsurancePolicyNumber] nvarchar(50) NULL,
    [BankID] int NULL,
    [CashDown] money NULL,
    [CustomerID] int NULL,
    [DaysToFirstPayment] smallint NULL,
    [DealerFee1] money NULL,
    [DealerFee10] money NULL,
    [DealerFee2] money NULL,
    [DealerFee3] money NULL,
    [DealerFee4] money NULL,
    [DealerFee5] money NULL,
    [DealerFee6] money NULL,
    [DealerFee7] money NULL,
    [DealerFee8] money NULL,
    [DealerFee9] money NULL,
    [DisabilityInsurancePremium] money NULL,
    [DisabilityInsuranceTerm] float NULL,
    [DisabilityInsuranceType] nvarchar(50) NULL,
    [EffectiveRate] float NULL,
    [ExtendedWarrantyCompanyID] int NULL,
    [ExtendedWarrantyMiles] int NULL,
    [ExtendedWarrantyMonths] smallint NULL,
    [FeeSetID] int NULL,
    [FinanceCharge] money NULL,
    [FinanceType] tinyint NULL,
    [GapInsuranceCompanyID] int NULL,
    [HouseLoanPayoffDate] datetime NULL,
    [HouseLoanPickupAmount] money NULL,
    [LifeDisabilityCompanyID] int NULL,
    [LifeDisabilityCoverage] nvarchar(50) NULL,
    [LifeDisabilityFactorsSet] nvarchar(50) NULL,
    [LifeInsurancePremium] money NULL,
    [LifeInsuranceTerm] float NULL,
    [LifeInsuranceType] nvarchar(50) NULL,
    [LoanDate] datetime NULL,
    [LoanTerm] float NULL,
    [LocalTaxPercentage] float NULL,
    [NominalRate] float NULL,
    [Notes] nvarchar(4000) NULL,
    [NumberOfHouseLoanPickupPayments] tinyint NULL,
    [OtherInsuranceCompanyID] int NULL,
    [Payment] money NULL,
    [PaymentsPerYear] float NULL,
    [PayoffVehicleID] int NULL,
    [PlateExpirationDate] datetime NULL,
    [PlateNumber] nvarchar(50) NULL,
    [PlateType] tinyint NULL,
    [PrepaidFinanceCharge] money NULL,
    [Rebate] money NULL,
    [RetentionRate] float NULL,
    [SalesCommission] money NULL,
    [SalesmanID] int NULL,
    [SalesPrice] money NULL,
    [SalesSource] nvarchar(50) NULL,
    [SalesTax] money NULL,
    [SalesTaxFormulaID] int NULL,
    [SalesType] nvarchar(50) NULL,
    [StateFee1] money NULL,
    [StateFee10] money NULL,
    [StateFee2] money NULL,
    [StateFee3] money NULL,
    [StateFee4] money NULL,
    [StateFee5] money NULL,
    [StateFee6] money NULL,
    [StateFee7] money NULL,
    [StateFee8] money NULL,
    [StateFee9] money NULL,
    [StateTaxPercentage] float NULL,
    [TotalACV] money NULL,
    [Trade1LienholderID] nvarchar(50) NULL,
    [Trade1VehicleID] int NULL,
    [Trade2VehicleID] int NULL,
    [TradeAllowance] money NULL,
    [Vsi] money NULL,
    [YearLengthInDays] float NULL
);

CREATE TABLE [dbo].[DepositDetails] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [DepositID] int NULL,
    [CustomerID] int NULL,
    [LedgerAccountID] int NULL,
    [ControlID] int NULL,
    [Amount] money NULL,
    [Memo] nvarchar(255) NULL,
    [RefNumber] nvarchar(50) NULL,
    [InCostOverride] bit NULL DEFAULT 0
);

CREATE TABLE [dbo].[DepositHeader] (
    [DepositID] int IDENTITY(1,1) PRIMARY KEY,
    [BankID] int NULL,
    [DepositDate] datetime NULL,
    [DepositNumber] int NULL,
    [ClearedDate] datetime NULL,
    [Tag] datetime NULL
);

CREATE TABLE [dbo].[EarningsRecords] (
    [EarningsRecordID] int IDENTITY(1,1) PRIMARY KEY,
    [Advance] money NULL,
    [Commission] money NULL,
    [EEMedicare] money NULL,
    [EEOasdi] money NULL,
    [EESui] money NULL,
    [Federal] money NULL,
    [Gross] money NULL,
    [InsurancePost] money NULL,
    [InsurancePre] money NULL,
    [Local2] money NULL,
    [LocalWage] money NULL,
    [Net] money NULL,
    [RetirementPre] money NULL,
    [State] money NULL,
    [WageAttachment] money NULL
);

-- checks and commission lines tell employees from vendors by the ID: a payee of 10000 or above
-- (daCheck, daLedger.SyncCommissions) or above 10000 (daLedger.LedgerAccountDetail, .ControlDetail and .PostDatedCostsAndInCost) is an employee
CREATE TABLE [dbo].[Employees] (
    [EmployeeID] int IDENTITY(10001,1) PRIMARY KEY,
    [Advance] money NULL,
    [City] nvarchar(100) NULL,
    [FederalWithholdingPercentage] decimal(18,4) NULL,
    [FirstName] nvarchar(100) NULL,
    [InsurancePost] money NULL,
    [InsurancePre] money NULL,
    [LastName] nvarchar(100) NULL,
    [LocalWithholdingPercentage] decimal(18,4) NULL,
    [MainPhone] nvarchar(50) NULL,
    [MiddleName] nvarchar(100) NULL,
    [RetirementPrePercentage] decimal(18,4) NULL,
    [SecondaryPhone] nvarchar(50) NULL,
    [SocialSecurityNumber] nvarchar(50) NULL,
    [State] nvarchar(50) NULL,
    [StateWithholdingPercentage] decimal(18,4) NULL,
    [Street] nvarchar(100) NULL,
    [TerminationDate] datetime NULL,
    [WageAttachmentPercentage] decimal(18,4) NULL,
    [Zip] nvarchar(50) NULL
);

CREATE TABLE [dbo].[FeeDefaults] (
    [FeeSetID] int NOT NULL PRIMARY KEY,
    [FeeSetDescription] nvarchar(255) NULL,
    [NewPlate] int NULL,
    [StateFee1Description] nvarchar(255) NULL,
    [StateFee1Amount] money NULL,
    [StateFee2Description] nvarchar(255) NULL,
    [StateFee2Amount] money NULL,
    [StateFee3Description] nvarchar(255) NULL,
    [StateFee3Amount] money NULL,
    [StateFee4Description] nvarchar(255) NULL,
    [StateFee4Amount] money NULL,
    [StateFee5Description] nvarchar(255) NULL,
    [StateFee5Amount] money NULL,
    [StateFee6Description] nvarchar(255) NULL,
    [StateFee6Amount] money NULL,
    [StateFee7Description] nvarchar(255) NULL,
    [StateFee7Amount] money NULL,
    [StateFee8Description] nvarchar(255) NULL,
    [StateFee8Amount] money NULL,
    [StateFee9Description] nvarchar(255) NULL,
    [StateFee9Amount] money NULL,
    [StateFee10Description] nvarchar(255) NULL,
    [StateFee10Amount] money NULL,
    [DealerFee1Description] nvarchar(255) NULL,
    [DealerFee1Amount] money NULL,
    [DealerFee2Description] nvarchar(255) NULL,
    [DealerFee2Amount] money NULL,
    [DealerFee3Description] nvarchar(255) NULL,
    [DealerFee3Amount] money NULL,
    [DealerFee4Description] nvarchar(255) NULL,
    [DealerFee4Amount] money NULL,
    [DealerFee5Description] nvarchar(255) NULL,
    [DealerFee5Amount] money NULL,
    [DealerFee6Description] nvarchar(255) NULL,
    [DealerFee6Amount] money NULL,
    [DealerFee7Description] nvarchar(255) NULL,
    [DealerFee7Amount] money NULL,
    [DealerFee8Description] nvarchar(255) NULL,
    [DealerFee8Amount] money NULL,
    [DealerFee9Description] nvarchar(255) NULL,
    [DealerFee9Amount] money NULL,
    [DealerFee10Description] nvarchar(255) NULL,
    [DealerFee10Amount] money NULL
);

CREATE TABLE [dbo].[FloorplanDetails] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [BillID] int NULL,
    [LedgerAccountID] int NULL,
    [ControlID] int NULL,
    [Amount] money NULL,
    [Memo] nvarchar(255) NULL,
    [InCostOverride] bit NULL DEFAULT 1
);

CREATE TABLE [dbo].[FloorplanHeader] (
    [BillID] int IDENTITY(1,1) PRIMARY KEY,
    [VendorID] int NULL,
    [BillNumber] nvarchar(50) NULL,
    [BillDate] datetime NULL
);

-- SqlCommandBuilder updates it (ExportImport); one row per form and field name
CREATE TABLE [dbo].[FormFilesDetail] (
    [FormID] int NOT NULL,
    [FieldNameOf] nvarchar(100) NOT NULL,
    [FieldTop] int NULL,
    [FieldLeft] int NULL,
    [FieldWidth] int NULL,
    [FieldHeight] int NULL,
    [FieldFontName] nvarchar(100) NULL,
    [FieldFontSize] smallint NULL,
    [FieldFontBold] smallint NULL,
    [FieldFormat] nvarchar(100) NULL,
    [FieldTextAlign] nvarchar(100) NULL,
    [FieldFormula] nvarchar(255) NULL,
    [FieldID] int NULL,
    [RecordCreatedOn] datetime NULL,
    CONSTRAINT [PK_FormFilesDetail] PRIMARY KEY ([FormID], [FieldNameOf])
);

-- SqlCommandBuilder updates it (ExportImport)
CREATE TABLE [dbo].[FormFilesHeader] (
    [FormID] int IDENTITY(1,1) PRIMARY KEY,
    [FormName] nvarchar(100) NULL,
    [FormImage] nvarchar(255) NULL,
    [FormQuestion1] nvarchar(255) NULL,
    [FormQuestion2] nvarchar(255) NULL,
    [FormQuestion3] nvarchar(255) NULL,
    [FormQuestion4] nvarchar(255) NULL,
    [FormQuestion5] nvarchar(255) NULL,
    [FormQuestion6] nvarchar(255) NULL,
    [FormQuestion7] nvarchar(255) NULL,
    [FormQuestion8] nvarchar(255) NULL,
    [FormQuestion9] nvarchar(255) NULL,
    [FormQuestion10] nvarchar(255) NULL,
    [AdjustLeft] decimal(18,4) NULL,
    [AdjustRight] decimal(18,4) NULL,
    [NewFieldFontName] nvarchar(100) NULL,
    [NewFieldFontSize] int NULL,
    [NewFieldFontWeight] int NULL,
    [RecordCreatedOn] datetime NULL,
    [OldFormID] int NULL
);

-- SqlCommandBuilder updates it (daLedger.StatementCategories): needs the primary key
CREATE TABLE [dbo].[FSCategories] (
    [CategoryID] int IDENTITY(1,1) PRIMARY KEY,
    [CategoryName] nvarchar(100) NULL,
    [StatementType] nvarchar(50) NULL,
    [LedgerAccountType] nvarchar(50) NULL,
    [ParentCategory] int NULL,
    [Collapse] bit NULL,
    [IsProtected] bit NULL,
    [ReverseSign] bit NULL,
    [SortOrder] int NULL
);

CREATE TABLE [dbo].[HouseLoanComments] (
    [CommentID] int IDENTITY(1,1) PRIMARY KEY,
    [LoanID] int NULL,
    [Date] datetime NULL,
    [Comment] nvarchar(4000) NULL
);

CREATE TABLE [dbo].[HouseLoanLateCharges] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [LoanID] int NULL,
    [ChargeDate] datetime NULL,
    [Amount] money NULL
);

CREATE TABLE [dbo].[HouseLoanPayments] (
    [PaymentID] int IDENTITY(1,1) PRIMARY KEY,
    [LoanID] int NULL,
    [PaymentDate] datetime NULL,
    [PaymentAmount] money NULL,
    [PaymentMethod] nvarchar(50) NULL,
    [CheckNumber] nvarchar(50) NULL
);

CREATE TABLE [dbo].[InsuranceFactors] (
    [FactorID] int NOT NULL PRIMARY KEY,
    [StateSet] nvarchar(50) NULL,
    [InsuranceType] nvarchar(50) NULL,
    [Term] int NULL,
    [SingleFactor] float NULL,
    [JointFactor] float NULL
);

CREATE TABLE [dbo].[InternalROs] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [VehicleID] int NULL,
    [StockNumber] nvarchar(50) NULL,
    [RoNumber] nvarchar(50) NULL,
    [RoDate] datetime NULL,
    [RoDescription] nvarchar(255) NULL,
    [LaborAmount] money NULL,
    [PartsAmount] money NULL,
    [WeOWe] bit NULL,
    [InCostOverride] bit NULL DEFAULT 0
);

CREATE TABLE [dbo].[InventoryFeeds] (
    [InventoryFeedID] int NOT NULL PRIMARY KEY,
    [Description] nvarchar(255) NULL,
    [DealerCode] nvarchar(50) NULL,
    [UserName] nvarchar(100) NULL,
    [Password] nvarchar(100) NULL,
    [FtpLocation] nvarchar(255) NULL,
    [AutoUpload] bit NULL,
    [LastUploadDate] datetime NULL,
    [CostAdjustment] money NULL
);

CREATE TABLE [dbo].[JournalEntryDetails] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [EntryID] int NULL,
    [LedgerAccountID] int NULL,
    [ControlID] int NULL,
    [Amount] money NULL,
    [Memo] nvarchar(255) NULL,
    [InCostOverride] bit NULL DEFAULT 0
);

CREATE TABLE [dbo].[JournalEntryHeader] (
    [EntryID] int IDENTITY(1,1) PRIMARY KEY,
    [EntryDate] datetime NULL,
    [EntryDescription] nvarchar(50) NULL,
    [ClearedDate] datetime NULL,
    [Tag] datetime NULL
);

-- one row per mapping combo box (Account01..Account47)
CREATE TABLE [dbo].[LedgerAccountMapping] (
    [ComboBoxName] nvarchar(100) NOT NULL PRIMARY KEY,
    [LedgerAccountID] int NULL
);

CREATE TABLE [dbo].[PaycheckDetails] (
    [PaycheckID] int NULL,
    [LedgerAccountID] int NULL,
    [Amount] money NULL
);

CREATE TABLE [dbo].[PaycheckHeader] (
    [PaycheckID] int IDENTITY(1,1) PRIMARY KEY,
    [EmployeeID] int NULL,
    [EarningsRecordID] int NULL,
    [BankID] int NULL,
    [CheckNumber] nvarchar(50) NULL,
    [PayDate] datetime NULL
);

CREATE TABLE [dbo].[PaymentsPerYear] (
    [NumberOfPayments] int NULL,
    [Description] nvarchar(255) NULL
);

-- single settings row
CREATE TABLE [dbo].[PayrollTaxRates] (
    [EEMedicare] decimal(18,4) NULL,
    [EEOasdi] decimal(18,4) NULL,
    [EESui] decimal(18,4) NULL,
    [ERMedicare] decimal(18,4) NULL,
    [EROasdi] decimal(18,4) NULL,
    [Federal] decimal(18,4) NULL,
    [Local2] decimal(18,4) NULL,
    [LocalWage] decimal(18,4) NULL,
    [State] decimal(18,4) NULL
);

-- single settings row
CREATE TABLE [dbo].[ProgramInfo] (
    [AnnualLicenseFee] nvarchar(255) NULL,
    [ClassCode] nvarchar(255) NULL,
    [ClassID] nvarchar(255) NULL,
    [DatabaseVersion] nvarchar(255) NULL,
    [GoToAddACost] bit NULL,
    [IncludeSourceInSalesReport] bit NULL,
    [InCostIncludesPack] bit NULL,
    [InventoryRecapPrintOrientation] nvarchar(50) NULL,
    [PrintTitleInRetailInventory] bit NULL,
    [ProgramType] nvarchar(255) NULL,
    [ScheduledBackupLocation] nvarchar(255) NULL
);

CREATE TABLE [dbo].[ProgressBarSettings] (
    [Description] nvarchar(255) NOT NULL PRIMARY KEY,
    [LoadingTime] int NULL
);

CREATE TABLE [dbo].[Quotes] (
    [QuoteID] int IDENTITY(1,1) PRIMARY KEY,
    [AmountFinanced] money NULL,
    [BankID] int NULL,
    [CashDown] money NULL,
    [CustomerName] nvarchar(100) NULL,
    [DaysToFirstPayment] smallint NULL,
    [DeliveryDate] datetime NULL,
    [DisabilityInsurancePremium] money NULL,
    [DisabilityInsuranceTerm] int NULL,
    [DisabilityInsuranceType] nvarchar(50) NULL,
    [DueOnDelivery] money NULL,
    [EffectiveRate] float NULL,
    [ExtendedWarranty] money NULL,
    [FeeSetID] int NULL,
    [FinanceCharge] money NULL,
    [FinanceType] tinyint NULL,
    [GapInsurancePremium] money NULL,
    [LifeDisabilityCoverage] nvarchar(50) NULL,
    [LifeDisabilityFactorsSet] nvarchar(50) NULL,
    [LifeInsurancePremium] money NULL,
    [LifeInsuranceTerm] int NULL,
    [LifeInsuranceType] nvarchar(50) NULL,
    [LoanDate] datetime NULL,
    [LoanTerm] int NULL,
    [LocalTaxPercentage] float NULL,
    [NominalRate] float NULL,
    [Notes] nvarchar(4000) NULL,
    [OtherInsurancePremium] money NULL,
    [OtherTax1] money NULL,
    [Payment] money NULL,
    [PaymentsPerYear] int NULL,
    [Payoff] money NULL,
    [PlateType] tinyint NULL,
    [PrepaidFinanceCharge] money NULL,
    [Rebate] money NULL,
    [SalesmanID] int NULL,
    [SalesPrice] money NULL,
    [SalesTax] money NULL,
    [SalesTaxFormulaDescription] nvarchar(255) NULL,
    [SalesTaxFormulaID] int NULL,
    [SalesTaxJurisdiction] nvarchar(100) NULL,
    [StateTaxPercentage] float NULL,
    [TotalACV] money NULL,
    [TradeAllowance] money NULL,
    [VehicleID] int NULL,
    [Vsi] money NULL,
    [YearLengthInDays] int NULL
);

CREATE TABLE [dbo].[SalesTaxFormulas] (
    [FormulaID] int NOT NULL PRIMARY KEY,
    [Jurisdiction] nvarchar(100) NULL,
    [Description] nvarchar(255) NULL
);

CREATE TABLE [dbo].[SkPrinters] (
    [ComputerName] nvarchar(128) NOT NULL PRIMARY KEY,
    [SKPrinter] nvarchar(255) NULL,
    [SKPrinterModel] nvarchar(100) NULL,
    [SKPrinterTopAdjust] int NULL DEFAULT 0,
    [SKPrinterLeftAdjust] int NULL DEFAULT 0,
    [SKPrinterStretchFactorHorizontal] decimal(18,6) NULL,
    [SKPrinterStretchFactorVertical] decimal(18,6) NULL
);

CREATE TABLE [dbo].[SlushFund] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [VehicleID] int NULL,
    [SlushDate] datetime NULL,
    [SlushAmount] money NULL,
    [InCostOverride] bit NULL DEFAULT 0
);

-- read by daStates
CREATE TABLE [dbo].[States] (
    [Abbreviation] nvarchar(2) NOT NULL PRIMARY KEY
);

-- bulk-copied by position (daLedger.BalancesAndAccountMerge)
CREATE TABLE [dbo].[TempAccountsPayable] (
    [VendorID] int NULL,
    [Vendor] nvarchar(255) NULL,
    [Balance] money NULL,
    [PurgeFlag] bit NULL
);

-- bulk-copied by position (daLedger.BalancesAndAccountMerge)
CREATE TABLE [dbo].[TempAccountsReceivable] (
    [VehicleID] int NULL,
    [StockNumber] nvarchar(50) NULL,
    [CustomerName] nvarchar(255) NULL,
    [BankName] nvarchar(255) NULL,
    [Balance] money NULL,
    [PurgeFlag] bit NULL
);

CREATE TABLE [dbo].[TempFloorplan] (
    [VehicleID] int NULL,
    [StockNumber] nvarchar(50) NULL,
    [YearMakeModel] nvarchar(255) NULL,
    [ShortVin] nvarchar(50) NULL,
    [DaysOnFloor] int NULL,
    [Floorplan] money NULL,
    [Cost] money NULL,
    [Difference] money NULL
);

CREATE TABLE [dbo].[TempLedgerAccountDetail] (
    [Date] nvarchar(255) NULL,
    [Journal] nvarchar(255) NULL,
    [Doc] nvarchar(255) NULL,
    [Name] nvarchar(255) NULL,
    [Control] nvarchar(255) NULL,
    [Memo] nvarchar(255) NULL,
    [Amount] nvarchar(50) NULL,
    [Balance] nvarchar(50) NULL
);

CREATE TABLE [dbo].[TempTrialBalance] (
    [AcctNumber] nvarchar(255) NULL,
    [AcctName] nvarchar(255) NULL,
    [Beginning] nvarchar(255) NULL,
    [Activity] nvarchar(255) NULL,
    [Ending] nvarchar(255) NULL
);

-- bulk-copied by position (daLedger.CheckbookAndPostDatedCosts)
CREATE TABLE [dbo].[TempVehicleCostOfSales] (
    [ControlID] int NULL,
    [DeliveryDate] datetime NULL,
    [Amount] money NULL
);

-- bulk-copied by position (daLedger.BalancesAndAccountMerge)
CREATE TABLE [dbo].[TempVehicleReceivables] (
    [VehicleID] int NULL,
    [StockNumber] nvarchar(50) NULL,
    [CustomerName] nvarchar(255) NULL,
    [Balance] money NULL,
    [PurgeFlag] bit NULL
);

CREATE TABLE [dbo].[Users] (
    [UserID] int NOT NULL PRIMARY KEY,
    [LastVehicleID] int NULL
);

CREATE TABLE [dbo].[Vehicles] (
    [VehicleID] int IDENTITY(1,1) PRIMARY KEY,
    [StockNumber] nvarchar(50) NULL,
    [DeliveredStatus] int NULL,
    [InDate] datetime NULL,
    [Year] smallint NULL,
    [Make] nvarchar(100) NULL,
    [Model] nvarchar(100) NULL,
    [Series] nvarchar(100) NULL,
    [Style] nvarchar(100) NULL,
    [Color] nvarchar(100) NULL,
    [AcquiredFrom] nvarchar(100) NULL,
    [Mileage] nvarchar(50) NULL,
    [Cylinders] smallint NULL,
    [Title] nvarchar(50) NULL,
    [Vin] nvarchar(50) NULL,
    [GVWR] smallint NULL,
    [EmptyWeight] smallint NULL,
    [AskingPrice] money NULL,
    [Feature1] nvarchar(100) NULL,
    [Feature2] nvarchar(100) NULL,
    [Feature3] nvarchar(100) NULL,
    [Feature4] nvarchar(100) NULL,
    [Feature5] nvarchar(100) NULL,
    [Feature6] nvarchar(100) NULL,
    [Feature7] nvarchar(100) NULL,
    [Feature8] nvarchar(100) NULL,
    [Pack] money NULL,
    [Consignment] bit NULL,
    [Tag] datetime NULL
);

CREATE TABLE [dbo].[VehicleSaleDetails] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [VehicleID] int NULL,
    [LedgerAccountID] int NULL,
    [ControlID] int NULL,
    [Amount] money NULL,
    [Memo] nvarchar(255) NULL,
    [InCostOverride] bit NULL DEFAULT 0
);

CREATE TABLE [dbo].[VehicleSaleHeader] (
    [VehicleID] int NOT NULL PRIMARY KEY,
    [DeliveryDate] datetime NULL
);

CREATE TABLE [dbo].[Vendors] (
    [VendorID] int IDENTITY(1,1) PRIMARY KEY,
    [City] nvarchar(100) NULL,
    [DefaultLedgerAccountID] int NULL,
    [Fax] nvarchar(50) NULL,
    [LastName] nvarchar(100) NULL,
    [MainPhone] nvarchar(50) NULL,
    [SecondaryPhone] nvarchar(50) NULL,
    [State] nvarchar(50) NULL,
    [Street] nvarchar(100) NULL,
    [TaxIdentificationNumber] nvarchar(50) NULL,
    [VendorName] nvarchar(100) NULL,
    [VendorType] nvarchar(50) NULL,
    [Zip] nvarchar(50) NULL
);

CREATE TABLE [dbo].[WeOwes] (
    [RecordID] int IDENTITY(1,1) PRIMARY KEY,
    [VehicleID] int NULL,
    [WeOweDate] datetime NULL,
    [WeOweAmount] money NULL,
    [InCostOverride] bit NULL DEFAULT 0
);

-- bulk-copied by position (daLedger.InventoryAndClose): LedgerAccountID, Date, Balance come first
CREATE TABLE [dbo].[YearEndBalances] (
    [LedgerAccountID] int NULL,
    [Date] datetime NULL,
    [Balance] money NULL,
    [RecordID] int IDENTITY(1,1) PRIMARY KEY
);

CREATE TABLE [dbo].[YearMakeModels] (
    [Year] smallint NULL,
    [Make] nvarchar(100) NULL,
    [Model] nvarchar(100) NULL,
    [Series] nvarchar(100) NULL
);
GO

-- Rows the settings tables must hold: the code reads and updates them without a WHERE clause.
INSERT INTO [dbo].[ProgramInfo] ([AnnualLicenseFee], [ClassCode], [ClassID], [DatabaseVersion], [GoToAddACost], [IncludeSourceInSalesReport], [InCostIncludesPack], [InventoryRecapPrintOrientation], [PrintTitleInRetailInventory], [ProgramType], [ScheduledBackupLocation])
    VALUES (NULL, NULL, NULL, NULL, 0, 0, 0, NULL, 0, NULL, NULL);
INSERT INTO [dbo].[DealerInfo] ([Name], [Din], [Street], [Address2], [City], [State], [Zip], [Phone], [Fax], [WebSiteAddress], [VAutoDealerCode], [LockDate], [ConversionDate])
    VALUES (NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
INSERT INTO [dbo].[DealDefaults] ([BankFinancedDaysToFirstPayment], [BankID], [CommissionFlat], [CommissionPack], [CommissionVehicleProfitPercentage], [DisabilityInsuranceType], [ExtendedWarrantyCompanyID], [FrontCommissionPercentageDisability], [FrontCommissionPercentageLife], [GapInsuranceCompanyID], [HouseFinancedCompoundingPeriod], [HouseFinancedDaysToFirstPayment], [HouseFinancedPaymentsPerYear], [HouseFinancedPrepaidFinanceCharge], [HouseFinancedYearLengthInDays], [LifeDisabilityCompanyID], [LifeDisabilityFactorsSet], [LifeInsuranceType], [LocalTaxPercentage], [OtherInsuranceCompanyID], [SalesTaxFormulaID], [StateTaxPercentage], [ZeroOutSalesTaxInQuickQuote])
    VALUES (0, NULL, 0, 0, 0, NULL, NULL, 0, 0, NULL, NULL, 0, 0, 0, 0, NULL, NULL, NULL, 0, NULL, NULL, 0, 0);
INSERT INTO [dbo].[PayrollTaxRates] ([Federal], [EEOasdi], [EROasdi], [EEMedicare], [ERMedicare], [State], [LocalWage], [Local2], [EESui])
    VALUES (0, 0, 0, 0, 0, 0, 0, 0, 0);

-- LedgerAccountMapping.Save only updates, so each combo box row the mapping code knows must exist.
INSERT INTO [dbo].[LedgerAccountMapping] ([ComboBoxName], [LedgerAccountID]) VALUES
    ('Account01', NULL), ('Account02', NULL), ('Account03', NULL), ('Account04', NULL), ('Account05', NULL), ('Account06', NULL),
    ('Account07', NULL), ('Account08', NULL), ('Account09', NULL), ('Account10', NULL), ('Account11', NULL), ('Account12', NULL),
    ('Account13', NULL), ('Account14', NULL), ('Account15', NULL), ('Account16', NULL), ('Account17', NULL), ('Account18', NULL),
    ('Account19', NULL), ('Account20', NULL), ('Account21', NULL), ('Account22', NULL), ('Account23', NULL), ('Account24', NULL),
    ('Account25', NULL), ('Account26', NULL), ('Account27', NULL), ('Account28', NULL), ('Account29', NULL), ('Account30', NULL),
    ('Account31', NULL), ('Account32', NULL), ('Account33', NULL), ('Account34', NULL), ('Account35', NULL), ('Account36', NULL),
    ('Account37', NULL), ('Account38', NULL), ('Account39', NULL), ('Account40', NULL), ('Account41', NULL), ('Account42', NULL),
    ('Account43', NULL), ('Account44', NULL), ('Account45', NULL), ('Account46', NULL), ('Account47', NULL);

-- daInventoryFeeds.Save only updates, so each listing feed that daVehicle builds a list for must exist.
INSERT INTO [dbo].[InventoryFeeds] ([InventoryFeedID], [Description], [AutoUpload], [CostAdjustment]) VALUES
    (1, 'Autotrader', 0, 0), (2, 'CarsForSale', 0, 0), (3, 'CreditAcceptance', 0, 0), (4, 'DealerInsite', 0, 0),
    (5, 'DealerSpecialties', 0, 0), (6, 'DealerCenter', 0, 0), (7, 'RedBumper', 0, 0), (8, 'VAuto', 0, 0),
    (9, 'HomeNetAuto', 0, 0), (10, 'DealerCarSearch', 0, 0), (11, 'ProMax', 0, 0), (12, 'Cars', 0, 0);

-- The 50 states and DC, listed by daStates.GetStates.
INSERT INTO [dbo].[States] ([Abbreviation]) VALUES
    ('AK'), ('AL'), ('AR'), ('AZ'), ('CA'), ('CO'), ('CT'), ('DC'), ('DE'), ('FL'),
    ('GA'), ('HI'), ('IA'), ('ID'), ('IL'), ('IN'), ('KS'), ('KY'), ('LA'), ('MA'),
    ('MD'), ('ME'), ('MI'), ('MN'), ('MO'), ('MS'), ('MT'), ('NC'), ('ND'), ('NE'),
    ('NH'), ('NJ'), ('NM'), ('NV'), ('NY'), ('OH'), ('OK'), ('OR'), ('PA'), ('RI'),
    ('SC'), ('SD'), ('TN'), ('TX'), ('UT'), ('VA'), ('VT'), ('WA'), ('WI'), ('WV'),
    ('WY');

-- The standard statement categories the code names by ID (daLedger.FinancialStatement, .StatementCategories and .InventoryAndClose walk them, AddNewLedgerAccount
-- hangs new categories under 1, 4, 5, 8, 9, 14, 15); new categories continue after the highest ID.
SET IDENTITY_INSERT [dbo].[FSCategories] ON;
INSERT INTO [dbo].[FSCategories] ([CategoryID], [CategoryName], [StatementType], [LedgerAccountType], [ParentCategory], [Collapse], [IsProtected], [ReverseSign], [SortOrder]) VALUES
    (1, 'Assets', 'Balance Sheet', 'Asset', 0, 0, 1, 0, 1),
    (2, 'Inventory', 'Balance Sheet', 'Asset', 1, 1, 1, 0, 1),
    (49, 'House Loans', 'Balance Sheet', 'Asset', 1, 1, 1, 0, 2),
    (3, 'Liabilities And Equity', 'Balance Sheet', NULL, 0, 0, 1, NULL, 2),
    (4, 'Liabilities', 'Balance Sheet', 'Liability', 3, 0, 1, 1, 1),
    (5, 'Equity', 'Balance Sheet', 'Equity (Permanent)', 3, 0, 1, 1, 2),
    (6, 'Retained Earnings', 'Balance Sheet', 'Equity (Permanent)', 5, 0, 1, 1, 1),
    (8, 'Revenue', 'Income Statement', 'Sales', 0, 0, 1, 1, 1),
    (9, 'Cost of Sales', 'Income Statement', 'Cost of Sales', 0, 0, 1, 0, 2),
    (10, 'Beginning Inventory', 'Income Statement', 'Cost of Sales', 9, 1, 1, 0, 1),
    (11, 'Purchases', 'Income Statement', 'Cost of Sales', 9, 1, 1, 0, 2),
    (12, 'Ending Inventory', 'Income Statement', 'Cost of Sales', 9, 1, 1, 1, 3),
    (13, 'Gross Profit', 'Income Statement', NULL, 0, 1, 1, NULL, 3),
    (14, 'Operating Expenses', 'Income Statement', 'Operating Expense', 0, 0, 1, 0, 4),
    (16, 'Operating Income', 'Income Statement', NULL, 0, 1, 1, NULL, 5),
    (15, 'Other Income/Expense', 'Income Statement', 'Other Income/Expense', 0, 0, 1, 1, 6),
    (17, 'Net Income', 'Income Statement', NULL, 0, 1, 1, NULL, 7);
SET IDENTITY_INSERT [dbo].[FSCategories] OFF;

-- daLedger.SyncAccountsPayable moves bills, checks and lines with an unknown payee to vendor 1, the zero filler vendor.
SET IDENTITY_INSERT [dbo].[Vendors] ON;
INSERT INTO [dbo].[Vendors] ([VendorID], [VendorName]) VALUES (1, 'Zero Filler');
SET IDENTITY_INSERT [dbo].[Vendors] OFF;
GO

-- daProgramInfo.GetInstanceName / BackupDatabase: the name SMO connects to.
CREATE PROCEDURE [dbo].[sp_GetSQLServerName]
AS
BEGIN
    SELECT SERVERPROPERTY('ServerName');
END
GO

-- daProgramInfo.CleanSlate: empties the transaction data (vehicles, deals, customers, postings, payroll,
-- house loans, year-end balances, report tables). Setup and lookup tables are kept: chart of accounts,
-- FS categories, account mapping, banks, vendors, employees, insurance agents/companies, forms, fee sets,
-- defaults, dealer and program settings, states, counties, tax formulas, insurance factors, printers.
CREATE PROCEDURE [dbo].[sp_DeleteFromSk1]
AS
BEGIN
    DELETE FROM [dbo].[BankDebitDetails];
    DELETE FROM [dbo].[BankDebitHeader];
    DELETE FROM [dbo].[BillDetails];
    DELETE FROM [dbo].[BillHeader];
    DELETE FROM [dbo].[CheckDetails];
    DELETE FROM [dbo].[CheckHeader];
    DELETE FROM [dbo].[DepositDetails];
    DELETE FROM [dbo].[DepositHeader];
    DELETE FROM [dbo].[JournalEntryDetails];
    DELETE FROM [dbo].[JournalEntryHeader];
    DELETE FROM [dbo].[FloorplanDetails];
    DELETE FROM [dbo].[FloorplanHeader];
    DELETE FROM [dbo].[VehicleSaleDetails];
    DELETE FROM [dbo].[VehicleSaleHeader];
    DELETE FROM [dbo].[Deals];
    DELETE FROM [dbo].[Quotes];
    DELETE FROM [dbo].[Customers];
    DELETE FROM [dbo].[Vehicles];
    DELETE FROM [dbo].[WeOwes];
    DELETE FROM [dbo].[SlushFund];
    DELETE FROM [dbo].[InternalROs];
    DELETE FROM [dbo].[HouseLoanPayments];
    DELETE FROM [dbo].[HouseLoanLateCharges];
    DELETE FROM [dbo].[HouseLoanComments];
    DELETE FROM [dbo].[PaycheckDetails];
    DELETE FROM [dbo].[PaycheckHeader];
    DELETE FROM [dbo].[EarningsRecords];
    DELETE FROM [dbo].[YearEndBalances];
    DELETE FROM [dbo].[TempAccountsPayable];
    DELETE FROM [dbo].[TempAccountsReceivable];
    DELETE FROM [dbo].[TempFloorplan];
    DELETE FROM [dbo].[TempLedgerAccountDetail];
    DELETE FROM [dbo].[TempTrialBalance];
    DELETE FROM [dbo].[TempVehicleCostOfSales];
    DELETE FROM [dbo].[TempVehicleReceivables];
END
GO

-- daProgramInfo.CreateLogin: on the real server this creates the 'sk1backup' login used for backups;
-- its password is not the program's to know, so here the procedure only succeeds.
CREATE PROCEDURE [dbo].[sp_CreateLogin]
AS
BEGIN
    SELECT 0;
END
GO

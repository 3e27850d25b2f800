/*
 * Declares the tables and columns that the QuickBooks schema exposes, with one builder method for
 * each entity. PopulateObjects calls every builder in a fixed order. Each builder gets its
 * ColumnInfo through FindEntity, sets table-wide flags such as Filterable, IsInsertable or
 * IsDeletable, adds the shared id, metadata and usually active columns, and then declares its own
 * columns through the native and mapped field helpers. PopulateObject handles one entity at a
 * time, adding custom fields and linking line-item and object references. The helpers return the
 * new column, and builders often change it afterwards, so a property set after a helper call wins
 * over what the helper set.
 */
#pragma warning disable 1591

namespace Devart.Data.QuickBooks
{
  using System;
  using Devart.Data;

  internal sealed partial class QuickBooksSchema : SchemaObjectCache
  {
    private QuickBooksConnection connection;
    private static Func<ColumnMetadata, bool> parentRefFilter;

    /// <summary>
    /// Passes null to the base constructor and keeps the connection. No table is built here; the
    /// definitions come from PopulateObjects and PopulateObject.
    /// </summary>
    public QuickBooksSchema(QuickBooksConnection connection) :
      base(null)
    {
      this.connection = connection;
    }

    /// <summary>
    /// Every entity made here is a ColumnInfo, which FindEntity and ConfigureEntity cast to.
    /// Returning any other EntityDefinition type would make those casts throw InvalidCastException.
    /// </summary>
    protected override EntityDefinition CreateDefinition()
    {
      return new ColumnInfo(this);
    }

    /// <summary>
    /// Casts whatever AddObject yields for the name to ColumnInfo. Every builder calls this first
    /// for its table name and then adds columns to the returned object. Two builders that passed
    /// the same name would both work on whatever AddObject gives back for that name.
    /// </summary>
    internal ColumnInfo FindEntity(string name)
    {
      return (ColumnInfo)AddObject(name);
    }

    /// <summary>
    /// Runs every builder once, in a fixed order. Header tables come before their line-item tables,
    /// for example Bill before BillLineItem and Estimate before EstimateLineItem. Budget is built
    /// well before DefineBudgetDetail, even though Budget's BudgetDetail column names that element
    /// type. The Build and Define prefixes play the same role: each one declares one entity's
    /// columns.
    /// </summary>
    protected override void PopulateObjects()
    {
      BuildAccount();
      BuildBudget();
      BuildClass();
      BuildCompanyCurrency();
      BuildCustomer();
      BuildDepartment();
      BuildEmployee();
      BuildItem();
      BuildPaymentMethod();
      BuildTaxAgency();
      BuildTaxCode();
      BuildTaxRate();
      BuildTerm();
      BuildVendorTable();
      BuildBillTable();
      BuildBillLineItemTable();
      BuildBillPaymentTable();
      BuildBillPaymentLineItemTable();
      BuildCreditMemoTable();
      BuildCreditMemoLineItemTable();
      BuildDepositTable();
      BuildDepositLineItemTable();
      BuildEstimateTable();
      BuildEstimateLineItemTable();
      DefineInvoiceSchema();
      DefineInvoiceLineItemSchema();
      DefineJournalEntrySchema();
      DefineJournalEntryLineItemSchema();
      DefinePaymentSchema();
      DefinePaymentLineItemSchema();
      DefinePurchaseSchema();
      DefinePurchaseLineItem();
      DefinePurchaseOrder();
      DefinePurchaseOrderLineItem();
      DefineRefundReceipt();
      DefineRefundReceiptLineItem();
      DefineSalesReceipt();
      DefineSalesReceiptLineItem();
      DefineTimeActivity();
      DefineVendorCredit();
      DefineVendorCreditLineItem();
      DefineTransfer();
      DefineAttachable();
      DefineCompanyInfo();
      DefinePreferences();
      DefineLinkedTxn();
      DefineTaxLine();
      DefineBudgetDetail();
      DefineAttachableRef();
    }

    /// <summary>
    /// Casts the entity to ColumnInfo, the same type the builders filled, then adds custom fields
    /// before the two link steps. Both link calls receive this schema together with the entity.
    /// Custom columns therefore already exist on the entity when references are linked, and
    /// reordering these calls would change that.
    /// </summary>
    protected override void PopulateObject(EntityDefinition entity)
    {
      AddCustomFields((ColumnInfo)entity);
      LinkLineItemReferences(this, entity);
      LinkObjectReferences(this, entity);
    }

    /// <summary>
    /// Account is filterable and keeps the default insert, update and delete flags. Its columns mix
    /// the native helpers with mapped ParentRef and CurrencyRef pairs.
    /// </summary>
    private void BuildAccount()
    {
      ColumnInfo metaTable = FindEntity("Account");
      metaTable.Filterable = true;
      // Each builder in this class calls AddIdFields with true immediately after its table-level
      // flags and before AddMetaDataFields. BuildTaxCode depends on that order when it reads the
      // SyncToken column back.
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      // Name passes true as its first flag, as identifying columns such as Code, DisplayName and
      // Type do elsewhere. RequiredForUpdate is then set on the returned column, which the
      // helper's arguments do not cover.
      ApiField col_ = AddNativeFieldWithUpdate(metaTable, "Name", NativeType.String, true, false, true, true, 100);
      col_.RequiredForUpdate = true;
      // SubAccount passes true as its second flag, and the next line sets IsReadOnly to false.
      // Because the assignment comes after the helper call, the column ends up not read-only,
      // whatever the helper set.
      col_ = AddNativeFieldWithUpdate(metaTable, "SubAccount", NativeType.Boolean, false, true, true, false, 0);
      col_.IsReadOnly = false;
      // Reference pairs follow one pattern throughout. The Id column maps the "value" member of
      // the named element as NativeType.Reference with the second flag false. The Name column maps
      // the "name" member as NativeType.Attr with the second flag true. Here "*" is passed as the
      // path argument.
      AddMappedFieldFlagged(metaTable, "ParentRefId", "*", "ParentRef", "value", NativeType.Reference, false, false, 0);
      AddMappedFieldFlagged(metaTable, "ParentRefName", "*", "ParentRef", "name", NativeType.Attr, false, true, 0);
      AddNativeFieldFlagged(metaTable, "FullyQualifiedName", NativeType.String, false, true, 1000);
      AddNativeFieldFlagged(metaTable, "Description", NativeType.String, false, false, 100);
      // Classification accepts five comma-separated values through SetAllowedValues. It is then
      // made updatable explicitly after the helper returns.
      col_ = AddNativeFieldWithUpdate(metaTable, "Classification", NativeType.Enum, false, false, true, false, 50);
      SetAllowedValues(col_, "Asset,Equity,Expense,Liability,Revenue");
      col_.IsUpdatable = true;
      // AccountType gets both IsReadOnly set to false and IsUpdatable set to true after creation,
      // so both settings override the helper's flags.
      col_ = AddNativeFieldWithUpdate(metaTable, "AccountType", NativeType.Enum, false, false, true, false, 50);
      SetAllowedValues(col_, "Bank, Other Current Asset,Fixed Asset,Other Asset,Accounts Receivable,Equity,Expense,OtherExpense,CostOfGoodsSold,Accounts Payable,CreditCard,LongTermLiability,OtherCurrentLiability,Income,OtherIncom");
      col_.IsReadOnly = false;
      col_.IsUpdatable = true;
      // AccountSubType uses the plain AddNativeField helper with a size of 255. Its allowed list
      // is a single string literal that runs over several lines.
      col_ = AddNativeField(metaTable, "AccountSubType", NativeType.Enum, false, 255);
      SetAllowedValues(col_, "CashOnHand,Checking,MoneyMarket,RentsHeldInTrust,Savings,TrustAccounts,AllowanceForBadDebts,DevelopmentCosts,EmployeeCashAdvances,OtherCurrentAssets,Inventory,Investment_MortgageRealEstateLoans,\r\nInvestment_Other,Investment_TaxExemptSecurities,Investment_USGovernmentObligations,LoansToOfficers,LoansToStockholders,PrepaidExpenses,Retainage,UndepositedFun,AccumulatedDepletion,AccumulatedDepreciation,\r\nDepletableAssets,FurnitureAndFixtures,Land,LeaseholdImprovements,OtherFixedAssets,AccumulatedAmortization,Buildings,IntangibleAssets,MachineryAndEquipment,Vehicles,LeaseBuyout,OtherLongTermAssets,SecurityDeposits,\r\nAccumulatedAmortizationOfOtherAssets,Goodwill,Licenses,OrganizationalCosts,AccountsReceivable,OpeningBalanceEquity,PartnersEquity,RetainedEarnings,AccumulatedAdjustment,OwnersEquity,PaidInCapitalOrSurplus,PartnerContributions,\r\nPartnerDistributions,PreferredStock,CommonStock,TreasuryStock,AdvertisingPromotional,BadDebts,BankCharges,CharitableContributions,Entertainment,EntertainmentMeals,EquipmentRental,GlobalTaxExpense,Insurance,InterestPaid,\r\nLegalProfessionalFees,OfficeGeneralAdministrativeExpenses,OtherMiscellaneousServiceCost,PromotionalMeals,RentOrLeaseOfBuildings,RepairMaintenance,ShippingFreightDelivery,SuppliesMaterials,Travel,TravelMeals,Utilities,\r\nAuto,CostOfLabor,DuesSubscriptions,PayrollExpenses,TaxesPaid,Depreciation,ExchangeGainOrLoss,OtherMiscellaneousExpense,PenaltiesSettlements,Amortization,EquipmentRentalCos,OtherCostsOfServiceCos,ShippingFreightDeliveryCos,\r\nSuppliesMaterialsCogs,CostOfLaborCos,AccountsPayable,CreditCard,NotesPayable,OtherLongTermLiabilities,ShareholderNotesPayable,DirectDepositPayable,LineOfCredit,LoanPayable,GlobalTaxPayable,GlobalTaxSuspense,OtherCurrentLiabilities,\r\nPayrollClearing,PayrollTaxPayable,PrepaidExpensesPayable,RentsInTrustLiability,TrustAccountsLiabilities,FederalIncomeTaxPayable,InsurancePayable,SalesTaxPayable,StateLocalIncomeTaxPayable,NonProfitIncome,OtherPrimaryIncome,\r\nSalesOfProductIncome,ServiceFeeIncome,DiscountsRefundsGiven,DividendIncome,InterestEarned,OtherInvestmentIncome,OtherMiscellaneousIncome,TaxExemptInterest");
      col_.IsUpdatable = true;
      AddNativeFieldWithUpdate(metaTable, "AcctNum", NativeType.String, false, false, false, false, 20);
      AddNativeFieldWithUpdate(metaTable, "OpeningBalance", NativeType.Double, false, false, false, false, 0);
      AddNativeField(metaTable, "OpeningBalanceDate", NativeType.Date, false, 0);
      AddNativeFieldFlagged(metaTable, "CurrentBalance", NativeType.Double, false, true, 0);
      AddNativeFieldFlagged(metaTable, "CurrentBalanceWithSubAccounts", NativeType.Double, false, true, 0);
      // CurrencyRefId uses AddMappedField, which takes a single boolean, while its Name partner
      // uses AddMappedFieldFlagged to pass the extra true flag.
      AddMappedField(metaTable, "CurrencyRefId", "*", "CurrencyRef", "value", NativeType.Reference, false, 0);
      AddMappedFieldFlagged(metaTable, "CurrencyRefName", "*", "CurrencyRef", "name", NativeType.Attr, false, true, 0);
    }

    /// <summary>
    /// Budget switches off update, insert and delete at table level, so every column below exists
    /// only for reading. Budget is also not marked Filterable.
    /// </summary>
    private void BuildBudget()
    {
      ColumnInfo metaTable = FindEntity("Budget");
      metaTable.IsUpdatable = false;
      metaTable.IsInsertable = false;
      metaTable.IsDeletable = false;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      AddNativeFieldWithUpdate(metaTable, "Name", NativeType.String, false, true, true, true, 1000);
      AddNativeFieldWithUpdate(metaTable, "StartDate", NativeType.Date, false, true, true, true, 0);
      AddNativeFieldWithUpdate(metaTable, "EndDate", NativeType.Date, false, true, true, true, 0);
      // BudgetType and the columns before it pass true for the second, third and fourth flags.
      // BudgetEntryType and BudgetDetail pass true only for the second flag.
      ApiField col_ = AddNativeFieldWithUpdate(metaTable, "BudgetType", NativeType.Enum, false, true, true, true, 50);
      SetAllowedValues(col_, "ProfitAndLoss,Balance Sheet");
      col_ = AddNativeFieldWithUpdate(metaTable, "BudgetEntryType", NativeType.Enum, false, true, false, false, 50);
      SetAllowedValues(col_, "Monthly,Quarterly,Annually");
      // BudgetDetail is an Array column. ArrayObject names its element type as "BudgetDetail", the
      // same name used by the DefineBudgetDetail step that PopulateObjects runs near the end.
      col_ = AddNativeFieldWithUpdate(metaTable, "BudgetDetail", NativeType.Array, false, true, false, false, 0);
      col_.ArrayObject = "BudgetDetail";
    }

    /// <summary>
    /// Class is filterable but not deletable. Its ParentRef pair goes through BuildMappedField with
    /// the "*" path and all four flags false, except that the Name column's second flag is true.
    /// </summary>
    private void BuildClass()
    {
      ColumnInfo metaTable = FindEntity("Class");
      metaTable.Filterable = true;
      metaTable.IsDeletable = false;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      ApiField col_ = AddNativeFieldWithUpdate(metaTable, "Name", NativeType.String, true, false, true, true, 100);
      col_.RequiredForUpdate = true;
      AddNativeFieldWithUpdate(metaTable, "SubClass", NativeType.Boolean, false, true, false, false, 0);
      BuildMappedField(metaTable, "ParentRefId", "*", "ParentRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "ParentRefName", "*", "ParentRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "FullyQualifiedName", NativeType.String, false, true, true, true, 1000);
    }

    /// <summary>
    /// CompanyCurrency is filterable and not deletable. Code takes the role that Name has in
    /// Account and Class: first flag true and RequiredForUpdate set afterwards.
    /// </summary>
    private void BuildCompanyCurrency()
    {
      ColumnInfo metaTable = FindEntity("CompanyCurrency");
      metaTable.Filterable = true;
      metaTable.IsDeletable = false;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      ApiField col_ = AddNativeFieldWithUpdate(metaTable, "Code", NativeType.String, true, false, true, true, 100);
      col_.RequiredForUpdate = true;
      AddNativeFieldWithUpdate(metaTable, "Name", NativeType.String, false, true, false, false, 100);
    }

    /// <summary>
    /// Customer keeps the default insert, update and delete flags and is filterable. Most of its
    /// columns are flat projections of nested members, using the mapped helpers.
    /// </summary>
    private void BuildCustomer()
    {
      ColumnInfo metaTable = FindEntity("Customer");
      metaTable.Filterable = true;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      AddNativeFieldWithUpdate(metaTable, "Title", NativeType.String, false, false, false, false, 15);
      AddNativeFieldFlagged(metaTable, "GivenName", NativeType.String, false, false, 25);
      AddNativeFieldFlagged(metaTable, "MiddleName", NativeType.String, false, false, 25);
      AddNativeFieldFlagged(metaTable, "FamilyName", NativeType.String, false, false, 25);
      AddNativeFieldWithUpdate(metaTable, "Suffix", NativeType.String, false, false, false, false, 10);
      AddNativeFieldFlagged(metaTable, "FullyQualifiedName", NativeType.String, false, true, 1000);
      AddNativeFieldFlagged(metaTable, "CompanyName", NativeType.String, false, false, 50);
      // DisplayName is the only Customer column whose first flag is true. The following line also
      // marks it IsAutoIncrement.
      ApiField col_ = AddNativeFieldFlagged(metaTable, "DisplayName", NativeType.String, true, false, 100);
      col_.IsAutoIncrement = true;
      AddNativeFieldFlagged(metaTable, "PrintOnCheckName", NativeType.String, false, false, 110);
      // Phone, email and web columns pass the element name itself as the path argument, for
      // example "PrimaryPhone". The address blocks further down pass "*" instead.
      BuildMappedField(metaTable, "PrimaryPhone_FreeFormNumber", "PrimaryPhone", "PrimaryPhone", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      BuildMappedField(metaTable, "AlternatePhone_FreeFormNumber", "AlternatePhone", "AlternatePhone", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      BuildMappedField(metaTable, "Mobile_FreeFormNumber", "Mobile", "Mobile", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      BuildMappedField(metaTable, "Fax_FreeFormNumber", "Fax", "Fax", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      BuildMappedField(metaTable, "PrimaryEmailAddr_Address", "PrimaryEmailAddr", "PrimaryEmailAddr", "Address", NativeType.String, false, false, false, false, 100);
      BuildMappedField(metaTable, "WebAddr_URI", "WebAddr", "WebAddr", "URI", NativeType.String, false, false, false, false, 1000);
      // DefaultTaxcodeRefId passes true as its second flag. The other Id columns in Customer pass
      // false.
      BuildMappedField(metaTable, "DefaultTaxcodeRefId", "DefaultTaxcodeRef", "DefaultTaxcodeRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(metaTable, "DefaultTaxcodeRefName", "DefaultTaxcodeRef", "DefaultTaxcodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      col_ = AddNativeFieldWithUpdate(metaTable, "Taxable", NativeType.Boolean, false, false, false, false, 0);
      col_.IsReadOnly = false;
      // The BillAddr block declares thirteen members: Id, Line1 to Line5, City, Country,
      // CountrySubDivisionCode, PostalCode, Note, Lat and Long. Only Id has the second flag set,
      // with a size of 36. The ShipAddr block below repeats the same thirteen members.
      BuildMappedField(metaTable, "BillAddr_Id", "*", "BillAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(metaTable, "BillAddr_Line1", "*", "BillAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "BillAddr_Line2", "*", "BillAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "BillAddr_Line3", "*", "BillAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "BillAddr_Line4", "*", "BillAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "BillAddr_Line5", "*", "BillAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "BillAddr_City", "*", "BillAddr", "City", NativeType.String, false, false, false, false, 255);
      BuildMappedField(metaTable, "BillAddr_Country", "*", "BillAddr", "Country", NativeType.String, false, false, false, false, 255);
      BuildMappedField(metaTable, "BillAddr_CountrySubDivisionCode", "*", "BillAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      BuildMappedField(metaTable, "BillAddr_PostalCode", "*", "BillAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      BuildMappedField(metaTable, "BillAddr_Note", "*", "BillAddr", "Note", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "BillAddr_Lat", "*", "BillAddr", "Lat", NativeType.String, false, false, false, false, 100);
      BuildMappedField(metaTable, "BillAddr_Long", "*", "BillAddr", "Long", NativeType.String, false, false, false, false, 100);
      BuildMappedField(metaTable, "ShipAddr_Id", "*", "ShipAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(metaTable, "ShipAddr_Line1", "*", "ShipAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "ShipAddr_Line2", "*", "ShipAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "ShipAddr_Line3", "*", "ShipAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "ShipAddr_Line4", "*", "ShipAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "ShipAddr_Line5", "*", "ShipAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "ShipAddr_City", "*", "ShipAddr", "City", NativeType.String, false, false, false, false, 500);
      BuildMappedField(metaTable, "ShipAddr_Country", "*", "ShipAddr", "Country", NativeType.String, false, false, false, false, 255);
      BuildMappedField(metaTable, "ShipAddr_CountrySubDivisionCode", "*", "ShipAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      BuildMappedField(metaTable, "ShipAddr_PostalCode", "*", "ShipAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      BuildMappedField(metaTable, "ShipAddr_Note", "*", "ShipAddr", "Note", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "ShipAddr_Lat", "*", "ShipAddr", "Lat", NativeType.String, false, false, false, false, 100);
      BuildMappedField(metaTable, "ShipAddr_Long", "*", "ShipAddr", "Long", NativeType.String, false, false, false, false, 100);
      AddNativeFieldWithUpdate(metaTable, "Notes", NativeType.String, false, false, false, false, 4000);
      BuildMappedField(metaTable, "BillWithParent", "*", "", "", NativeType.Boolean, false, false, false, false, 0);
      BuildMappedField(metaTable, "ParentRefId", "ParentRef", "ParentRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "ParentRefName", "ParentRef", "ParentRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "Level", NativeType.Integer, false, false, false, false, 0);
      BuildMappedField(metaTable, "SalesTermRefId", "SalesTermRef", "SalesTermRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "SalesTermRefName", "SalesTermRef", "SalesTermRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(metaTable, "PaymentMethodRefId", "PaymentMethodRef", "PaymentMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "PaymentMethodRefName", "PaymentMethodRef", "PaymentMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
      // Balance is created with the second flag true and then has IsReadOnly set to false.
      // BalanceWithJobs below gets the same treatment.
      col_ = AddNativeFieldFlagged(metaTable, "Balance", NativeType.Double, false, true, 0);
      col_.IsReadOnly = false;
      // OpenBalanceDate is taken out of search with IsSearchable set to false and marked IsSystem.
      // It is the only column in these builders with IsSystem set.
      col_ = BuildMappedField(metaTable, "OpenBalanceDate", "*", "", "", NativeType.Date, false, true, false, false, 0);
      col_.IsSearchable = false;
      col_.IsSystem = true;
      col_ = AddNativeFieldFlagged(metaTable, "BalanceWithJobs", NativeType.Double, false, true, 0);
      col_.IsReadOnly = false;
      BuildMappedField(metaTable, "CurrencyRefId", "*", "CurrencyRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "CurrencyRefName", "*", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      // PreferredDeliveryMethod is an enum limited to the three values given to SetAllowedValues.
      col_ = AddNativeFieldWithUpdate(metaTable, "PreferredDeliveryMethod", NativeType.Enum, false, false, false, false, 50);
      SetAllowedValues(col_, "Print,Fax,Email");
      AddNativeFieldWithUpdate(metaTable, "ResaleNum", NativeType.String, false, false, false, false, 15);
    }

    /// <summary>
    /// Department is filterable with default insert, update and delete flags. Name is required for
    /// update, as in Account and Class.
    /// </summary>
    private void BuildDepartment()
    {
      ColumnInfo metaTable = FindEntity("Department");
      metaTable.Filterable = true;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      ApiField col_ = AddNativeFieldWithUpdate(metaTable, "Name", NativeType.String, true, false, true, true, 100);
      col_.RequiredForUpdate = true;
      BuildMappedField(metaTable, "SubDepartment", "*", "", "", NativeType.Boolean, false, true, false, false, 0);
      // The reference Id is made updatable after BuildMappedField returns, while its Name partner
      // is left as created.
      col_ = BuildMappedField(metaTable, "ParentRefId", "ParentRef", "ParentRef", "value", NativeType.Reference, false, false, false, false, 0);
      col_.IsUpdatable = true;
      BuildMappedField(metaTable, "ParentRefName", "ParentRef", "ParentRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldFlagged(metaTable, "FullyQualifiedName", NativeType.String, false, true, 1000);
    }

    /// <summary>
    /// Employee is filterable. Several person-related columns (Title, the name parts, Suffix,
    /// DisplayName, PrintOnCheckName and the dates) get IsSearchable set to false one at a time
    /// after each helper call.
    /// </summary>
    private void BuildEmployee()
    {
      ColumnInfo metaTable = FindEntity("Employee");
      metaTable.Filterable = true;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      AddNativeFieldWithUpdate(metaTable, "Organization", NativeType.Boolean, false, false, false, false, 0);
      ApiField col_ = AddNativeFieldWithUpdate(metaTable, "Title", NativeType.String, false, false, false, false, 15);
      col_.IsSearchable = false;
      col_ = AddNativeField(metaTable, "GivenName", NativeType.String, false, 25);
      col_.IsSearchable = false;
      col_ = AddNativeField(metaTable, "MiddleName", NativeType.String, false, 25);
      col_.IsSearchable = false;
      col_ = AddNativeField(metaTable, "FamilyName", NativeType.String, false, 25);
      col_.IsSearchable = false;
      col_ = AddNativeFieldWithUpdate(metaTable, "Suffix", NativeType.String, false, false, false, false, 10);
      col_.IsSearchable = false;
      // DisplayName receives three overrides after creation: not searchable, not read-only and
      // updatable.
      col_ = AddNativeFieldFlagged(metaTable, "DisplayName", NativeType.String, false, false, 100);
      col_.IsSearchable = false;
      col_.IsReadOnly = false;
      col_.IsUpdatable = true;
      col_ = AddNativeField(metaTable, "PrintOnCheckName", NativeType.String, false, 110);
      col_.IsSearchable = false;
      BuildMappedField(metaTable, "PrimaryPhone_FreeFormNumber", "PrimaryPhone", "PrimaryPhone", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      BuildMappedField(metaTable, "Mobile_FreeFormNumber", "Mobile", "Mobile", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      BuildMappedField(metaTable, "PrimaryEmailAddr_Address", "PrimaryEmailAddr", "PrimaryEmailAddr", "Address", NativeType.String, false, false, false, false, 100);
      AddNativeFieldWithUpdate(metaTable, "EmployeeNumber", NativeType.String, false, false, false, false, 100);
      AddNativeFieldWithUpdate(metaTable, "SSN", NativeType.String, false, false, false, false, 100);
      // The first four PrimaryAddr columns pass a dotted path such as "PrimaryAddr.Id" as the path
      // argument. Line4 onward pass "*". Both forms name PrimaryAddr as the element.
      BuildMappedField(metaTable, "PrimaryAddr_Id", "PrimaryAddr.Id", "PrimaryAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(metaTable, "PrimaryAddr_Line1", "PrimaryAddr.Line1", "PrimaryAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "PrimaryAddr_Line2", "PrimaryAddr.Line2", "PrimaryAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "PrimaryAddr_Line3", "PrimaryAddr.Line3", "PrimaryAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "PrimaryAddr_Line4", "*", "PrimaryAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "PrimaryAddr_Line5", "*", "PrimaryAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      // City is made updatable and given an empty-string DefaultValue. PostalCode gets the same
      // two settings below, while the other address members keep the helper's settings.
      col_ = BuildMappedField(metaTable, "PrimaryAddr_City", "*", "PrimaryAddr", "City", NativeType.String, false, false, false, false, 255);
      col_.IsUpdatable = true;
      col_.DefaultValue = "";
      BuildMappedField(metaTable, "PrimaryAddr_Country", "*", "PrimaryAddr", "Country", NativeType.String, false, false, false, false, 255);
      col_ = BuildMappedField(metaTable, "PrimaryAddr_CountrySubDivisionCode", "*", "PrimaryAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      col_ = BuildMappedField(metaTable, "PrimaryAddr_PostalCode", "*", "PrimaryAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      col_.IsUpdatable = true;
      col_.DefaultValue = "";
      BuildMappedField(metaTable, "PrimaryAddr_Note", "*", "PrimaryAddr", "Note", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(metaTable, "PrimaryAddr_Lat", "*", "PrimaryAddr", "Lat", NativeType.String, false, false, false, false, 100);
      BuildMappedField(metaTable, "PrimaryAddr_Long", "*", "PrimaryAddr", "Long", NativeType.String, false, false, false, false, 100);
      // BillableTime and BillRate pass true as the second flag, like the other columns that carry
      // that flag.
      AddNativeFieldWithUpdate(metaTable, "BillableTime", NativeType.Boolean, false, true, false, false, 0);
      BuildMappedField(metaTable, "BillRate", "*", "", "", NativeType.Double, false, true, false, false, 0);
      col_ = AddNativeFieldWithUpdate(metaTable, "BirthDate", NativeType.Date, false, false, false, false, 0);
      col_.IsSearchable = false;
      // Gender is an enum limited to the two values passed to SetAllowedValues.
      col_ = AddNativeFieldWithUpdate(metaTable, "Gender", NativeType.Enum, false, false, false, false, 50);
      SetAllowedValues(col_, "Male,Female");
      col_ = AddNativeFieldWithUpdate(metaTable, "HiredDate", NativeType.Date, false, false, false, false, 0);
      col_.IsSearchable = false;
      col_ = AddNativeFieldWithUpdate(metaTable, "ReleasedDate", NativeType.Date, false, false, false, false, 0);
      col_.IsSearchable = false;
    }

    /// <summary>
    /// Item is the only table among these builders that sets Primary. It is also filterable.
    /// </summary>
    private void BuildItem()
    {
      ColumnInfo metaTable = FindEntity("Item");
      metaTable.Filterable = true;
      metaTable.Primary = true;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      AddNativeFieldFlagged(metaTable, "Name", NativeType.String, true, false, 100);
      AddNativeFieldWithUpdate(metaTable, "Description", NativeType.String, false, false, false, false, 4000);
      BuildMappedField(metaTable, "SubItem", "*", "", "", NativeType.Boolean, false, false, false, false, 0);
      ApiField col_ = BuildMappedField(metaTable, "ParentRefId", "ParentRef", "ParentRef", "value", NativeType.Reference, false, false, false, false, 0);
      col_.IsUpdatable = true;
      BuildMappedField(metaTable, "ParentRefName", "ParentRef", "ParentRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "Level", NativeType.Integer, false, true, false, false, 0);
      AddNativeFieldFlagged(metaTable, "FullyQualifiedName", NativeType.String, false, true, 1000);
      AddNativeFieldWithUpdate(metaTable, "Taxable", NativeType.Boolean, false, false, false, false, 0);
      BuildMappedField(metaTable, "SalesTaxInclusive", "*", "", "", NativeType.Boolean, false, true, false, false, 0);
      col_ = AddNativeFieldWithUpdate(metaTable, "UnitPrice", NativeType.Double, false, false, false, false, 0);
      // Type is an enum with true as its first flag, and its values are limited to Inventory,
      // Service and NonInventory.
      col_ = AddNativeFieldFlagged(metaTable, "Type", NativeType.Enum, true, false, 50);
      SetAllowedValues(col_, "Inventory,Service,NonInventory");
      // Item carries five reference pairs: IncomeAccountRef, ExpenseAccountRef, AssetAccountRef,
      // SalesTaxCodeRef and PurchaseTaxCodeRef. Each pair has an Id column with all flags false
      // and a Name column with the second flag true.
      BuildMappedField(metaTable, "IncomeAccountRefId", "IncomeAccountRef", "IncomeAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "IncomeAccountRefName", "IncomeAccountRef", "IncomeAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "PurchaseDesc", NativeType.String, false, false, false, false, 1000);
      BuildMappedField(metaTable, "PurchaseTaxInclusive", "*", "", "", NativeType.Boolean, false, true, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "PurchaseCost", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(metaTable, "ExpenseAccountRefId", "ExpenseAccountRef", "ExpenseAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "ExpenseAccountRefName", "ExpenseAccountRef", "ExpenseAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(metaTable, "AssetAccountRefId", "AssetAccountRef", "AssetAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "AssetAccountRefName", "AssetAccountRef", "AssetAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "TrackQtyOnHand", NativeType.Boolean, false, false, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "QtyOnHand", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "ReorderPoint", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(metaTable, "SalesTaxCodeRefId", "SalesTaxCodeRef", "SalesTaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "SalesTaxCodeRefName", "SalesTaxCodeRef", "SalesTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(metaTable, "PurchaseTaxCodeRefId", "PurchaseTaxCodeRef", "PurchaseTaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(metaTable, "PurchaseTaxCodeRefName", "PurchaseTaxCodeRef", "PurchaseTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      // InvStartDate is excluded from search, in the same way as the date columns on Employee.
      col_ = AddNativeFieldWithUpdate(metaTable, "InvStartDate", NativeType.Date, false, false, false, false, 0);
      col_.IsSearchable = false;
      // Sku goes through AddMappedFieldFlagged with "*" as its path and a size of 100.
      AddMappedFieldFlagged(metaTable, "Sku", "*", "", "", NativeType.String, false, false, 100);
    }

    /// <summary>
    /// PaymentMethod declares only Name and Type, both through plain AddNativeField. Name is 31 in
    /// size with its first flag true.
    /// </summary>
    private void BuildPaymentMethod()
    {
      ColumnInfo metaTable = FindEntity("PaymentMethod");
      metaTable.Filterable = true;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      AddNativeField(metaTable, "Name", NativeType.String, true, 31);
      ApiField col_ = AddNativeField(metaTable, "Type", NativeType.Enum, false, 50);
      SetAllowedValues(col_, "CREDIT_CARD,NON_CREDIT_CARD");
    }

    /// <summary>
    /// TaxAgency blocks insert and delete but leaves updates at the default. Unlike most builders
    /// here, it sets no Filterable flag and adds no active column.
    /// </summary>
    private void BuildTaxAgency()
    {
      ColumnInfo metaTable = FindEntity("TaxAgency");
      metaTable.IsInsertable = false;
      metaTable.IsDeletable = false;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      BuildMappedField(metaTable, "DisplayName", "*", "", "", NativeType.String, true, false, false, false, 100);
      AddNativeFieldWithUpdate(metaTable, "TaxRegistrationNumber", NativeType.String, false, true, false, false, 100);
      BuildMappedField(metaTable, "TaxTrackedOnPurchases", "*", "", "", NativeType.Boolean, false, true, false, false, 0);
      BuildMappedField(metaTable, "TaxTrackedOnSales", "*", "", "", NativeType.Boolean, false, true, false, false, 0);
    }

    private void BuildTaxCode()
    {
      ColumnInfo metaTable = FindEntity("TaxCode");
      metaTable.Filterable = true;
      metaTable.IsUpdatable = false;
      metaTable.IsInsertable = false;
      metaTable.IsDeletable = false;
      AddIdFields(metaTable, true);
      // Reads back the SyncToken column created by the AddIdFields call above, casts it to
      // ApiField and makes it read-only. This line must stay after AddIdFields.
      ApiField col_ = (ApiField)metaTable.GetTable("SyncToken");
      col_.IsReadOnly = true;
      AddMetaDataFields(metaTable);
      // AddActiveField also returns its column, which TaxCode makes read-only, matching the
      // table-level ban on updates, inserts and deletes.
      col_ = AddActiveField(metaTable);
      col_.IsReadOnly = true;
      AddNativeField(metaTable, "Name", NativeType.String, true, 100);
      AddNativeField(metaTable, "Description", NativeType.String, false, 100);
      AddNativeFieldWithUpdate(metaTable, "Taxable", NativeType.Boolean, false, true, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "TaxGroup", NativeType.Boolean, false, true, false, false, 0);
    }

    /// <summary>
    /// TaxRate is filterable but read-only at table level, like TaxCode.
    /// </summary>
    private void BuildTaxRate()
    {
      ColumnInfo metaTable = FindEntity("TaxRate");
      metaTable.Filterable = true;
      metaTable.IsUpdatable = false;
      metaTable.IsInsertable = false;
      metaTable.IsDeletable = false;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      AddNativeField(metaTable, "Name", NativeType.String, true, 100);
      AddNativeField(metaTable, "Description", NativeType.String, false, 100);
      AddNativeField(metaTable, "RateValue", NativeType.Double, false, 0);
      // AgencyRefId and TaxReturnLineRef_ pass true as the third flag. They are the only reference
      // Id columns in these builders that do so.
      BuildMappedField(metaTable, "AgencyRefId", "AgencyRef", "AgencyRef", "value", NativeType.Reference, false, false, true, false, 0);
      BuildMappedField(metaTable, "AgencyRefName", "AgencyRef", "AgencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(metaTable, "TaxReturnLineRef_", "TaxReturnLineRef", "TaxReturnLineRef", "value", NativeType.Reference, false, false, true, false, 0);
      BuildMappedField(metaTable, "TaxReturnLineRefName", "TaxReturnLineRef", "TaxReturnLineRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeField(metaTable, "SpecialTaxType", NativeType.String, false, 100);
      AddNativeField(metaTable, "DisplayType", NativeType.String, false, 100);
      // EffectiveTaxRate is an Array column created with all four flags false.
      AddNativeFieldWithUpdate(metaTable, "EffectiveTaxRate", NativeType.Array, false, false, false, false, 0);
    }

    /// <summary>
    /// Term is filterable and keeps the default insert, update and delete flags.
    /// </summary>
    private void BuildTerm()
    {
      ColumnInfo metaTable = FindEntity("Term");
      metaTable.Filterable = true;
      AddIdFields(metaTable, true);
      AddMetaDataFields(metaTable);
      AddActiveField(metaTable);
      AddNativeField(metaTable, "Name", NativeType.String, true, 100);
      // Type goes through BuildMappedField rather than a native helper. The enum is limited to
      // STANDARD and DATE_DRIVEN.
      ApiField col_ = BuildMappedField(metaTable, "Type", "*", "", "", NativeType.Enum, false, true, false, false, 50);
      SetAllowedValues(col_, "STANDARD,DATE_DRIVEN");
      AddNativeFieldWithUpdate(metaTable, "DiscountPercent", NativeType.Double, false, false, false, false, 0);
      // DueDays is the only Integer column in these builders with true as its first flag. The
      // other day and percent settings of Term pass false.
      AddNativeFieldWithUpdate(metaTable, "DueDays", NativeType.Integer, true, false, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "DiscountDays", NativeType.Integer, false, false, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "DayOfMonthDue", NativeType.Integer, false, false, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "DueNextMonthDays", NativeType.Integer, false, false, false, false, 0);
      AddNativeFieldWithUpdate(metaTable, "DiscountDayOfMonth", NativeType.Integer, false, false, false, false, 0);
    }
  }
}
#pragma warning restore 1591

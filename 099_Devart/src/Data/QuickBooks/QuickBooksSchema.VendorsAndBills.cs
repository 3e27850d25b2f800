using System;

namespace Devart.Data.QuickBooks
{
  internal sealed partial class QuickBooksSchema : SchemaObjectCache
  {
    /// <summary>
    /// This method fills the Vendor entity. String columns carry their maximum length as the last
    /// argument. Double, Boolean, Reference and Attr columns pass 0 there.
    /// </summary>
    private void BuildVendorTable()
    {
      ColumnInfo ba = this.FindEntity("Vendor");
      ba.Filterable = true;
      this.AddIdFields(ba, true);
      this.AddMetaDataFields(ba);
      this.AddActiveField(ba);
      this.AddNativeFieldWithUpdate(ba, "Title", NativeType.String, false, false, false, false, 15);
      this.AddNativeField(ba, "GivenName", NativeType.String, false, 25);
      this.AddNativeField(ba, "MiddleName", NativeType.String, false, 25);
      this.AddNativeField(ba, "FamilyName", NativeType.String, false, 25);
      this.AddNativeFieldWithUpdate(ba, "Suffix", NativeType.String, false, false, false, false, 10);
      this.AddNativeField(ba, "CompanyName", NativeType.String, false, 50);
      ApiField bb = this.AddNativeField(ba, "DisplayName", NativeType.String, true, 100);
      bb.IsAutoIncrement = true;
      this.AddNativeField(ba, "PrintOnCheckName", NativeType.String, false, 110);
      // Mapped column names join the parent and child with an underscore. For example, parent
      // "PrimaryPhone" and child "FreeFormNumber" give "PrimaryPhone_FreeFormNumber". Here the
      // second and third arguments are equal, while the address columns pass "*" as the second.
      this.BuildMappedField(ba, "PrimaryPhone_FreeFormNumber", "PrimaryPhone", "PrimaryPhone", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      this.BuildMappedField(ba, "AlternatePhone_FreeFormNumber", "AlternatePhone", "AlternatePhone", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      this.BuildMappedField(ba, "Mobile_FreeFormNumber", "Mobile", "Mobile", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      this.BuildMappedField(ba, "Fax_FreeFormNumber", "Fax", "Fax", "FreeFormNumber", NativeType.String, false, false, false, false, 21);
      this.BuildMappedField(ba, "PrimaryEmailAddr_Address", "PrimaryEmailAddr", "PrimaryEmailAddr", "Address", NativeType.String, false, false, false, false, 100);
      this.BuildMappedField(ba, "WebAddr_URI", "WebAddr", "WebAddr", "URI", NativeType.String, false, false, false, false, 1000);
      // The BillAddr columns here use the same names, paths and sizes as the BillAddr block in
      // BuildCreditMemoTable. Keep the two blocks matching. For example, Id is 36, each Line is
      // 2000, City is 255 and PostalCode is 31.
      this.BuildMappedField(ba, "BillAddr_Id", "*", "BillAddr", "Id", NativeType.String, false, true, false, false, 36);
      this.BuildMappedField(ba, "BillAddr_Line1", "*", "BillAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Line2", "*", "BillAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Line3", "*", "BillAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Line4", "*", "BillAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Line5", "*", "BillAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_City", "*", "BillAddr", "City", NativeType.String, false, false, false, false, 255);
      this.BuildMappedField(ba, "BillAddr_Country", "*", "BillAddr", "Country", NativeType.String, false, false, false, false, 255);
      this.BuildMappedField(ba, "BillAddr_CountrySubDivisionCode", "*", "BillAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      this.BuildMappedField(ba, "BillAddr_PostalCode", "*", "BillAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      this.BuildMappedField(ba, "BillAddr_Note", "*", "BillAddr", "Note", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Lat", "*", "BillAddr", "Lat", NativeType.String, false, false, false, false, 100);
      this.BuildMappedField(ba, "BillAddr_Long", "*", "BillAddr", "Long", NativeType.String, false, false, false, false, 100);
      this.AddNativeFieldWithUpdate(ba, "TaxIdentifier", NativeType.String, false, false, false, false, 20);
      // References come in pairs on one path. The "value" child becomes the ...RefId column typed
      // Reference, and the "name" child becomes the ...RefName column typed Attr. When a path
      // changes, change it in both lines of the pair.
      this.BuildMappedField(ba, "TermRefId", "TermRef", "TermRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "TermRefName", "TermRef", "TermRef", "name", NativeType.Attr, false, true, false, false, 0);
      bb = this.AddNativeField(ba, "Balance", NativeType.Double, false, 0);
      bb.n(false);
      this.AddNativeFieldWithUpdate(ba, "AcctNum", NativeType.String, false, false, false, false, 100);
      this.AddNativeFieldWithUpdate(ba, "Vendor1099", NativeType.Boolean, false, false, false, false, 0);
      this.BuildMappedField(ba, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
    }
    /// <summary>
    /// This method fills the Bill entity. The Line column is an array whose element columns are
    /// defined in BuildBillLineItemTable. The Ref pairs follow the value/name pattern described on
    /// Vendor.
    /// </summary>
    private void BuildBillTable()
    {
      ColumnInfo ba = this.FindEntity("Bill");
      this.AddIdFields(ba, true);
      this.AddMetaDataFields(ba);
      this.AddNativeFieldWithUpdate(ba, "DocNumber", NativeType.String, false, false, true, true, 21);
      // TxnDate is a Date column, so its size argument is 0, the same as every other non-string
      // column in this file.
      this.AddNativeFieldFlagged(ba, "TxnDate", NativeType.Date, false, false, 0);
      this.BuildMappedField(ba, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      this.BuildMappedField(ba, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "ExchangeRate", NativeType.Double, false, true, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "PrivateNote", NativeType.String, false, false, false, false, 4000);
      // Line, GlobalTaxCalculation, PayType, ProcessBillPayment and HomeTotalAmt are built with
      // empty path and child strings, unlike the other mapped columns, which name both.
      ApiField bb = this.BuildMappedField(ba, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
      // "BillLineItem" is the same name BuildBillLineItemTable passes to FindEntity. If either
      // side is renamed, rename the other as well.
      bb.ArrayObject = "BillLineItem";
      this.BuildMappedField(ba, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
      this.BuildMappedField(ba, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      // TotalTax sits directly under TxnTaxDetail, while the tax code Ref pair sits one level down
      // at "TxnTaxDetail.TxnTaxCodeRef".
      this.BuildMappedField(ba, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);
      this.AddMappedFieldFlagged(ba, "VendorRefId", "VendorRef", "VendorRef", "value", NativeType.Reference, true, false, 0);
      this.BuildMappedField(ba, "VendorRefName", "VendorRef", "VendorRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.AddMappedFieldFlagged(ba, "APAccountRefId", "APAccountRef", "APAccountRef", "value", NativeType.Reference, false, false, 0);
      this.BuildMappedField(ba, "APAccountRefName", "APAccountRef", "APAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "TotalAmt", NativeType.Double, false, true, true, true, 0);
      bb = this.BuildMappedField(ba, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
      // SetAllowedValues acts on bb, the field returned by the call above. Any field-building call
      // inserted between the two lines must not reassign bb. The values are one comma-separated
      // string with no spaces, which yields three values here.
      this.SetAllowedValues(bb, "TaxExcluded,TaxInclusive,NotApplicable");
      this.BuildMappedField(ba, "SalesTermRefId", "SalesTermRef", "SalesTermRef", "value", NativeType.Reference, false, false, true, true, 0);
      this.BuildMappedField(ba, "SalesTermRefName", "SalesTermRef", "SalesTermRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.AddNativeField(ba, "DueDate", NativeType.Date, false, 0);
      this.AddNativeFieldWithUpdate(ba, "Balance", NativeType.Double, false, true, true, true, 0);
    }
    /// <summary>
    /// This method fills the entity for bill lines. Its item-based and account-based detail blocks
    /// carry parallel ClassRef, CustomerRef, TaxCodeRef, MarkupInfo and BillableStatus columns. A
    /// change to one block usually belongs in the other.
    /// </summary>
    private void BuildBillLineItemTable()
    {
      ColumnInfo ba = this.FindEntity("BillLineItem");
      ba.IsUpdatable = false;
      ba.IsInsertable = false;
      ba.IsDeletable = false;
      ba.Sortable = true;
      ba.Caption = "Bill";
      // Both line item tables set the SQL name "Line", which is the name of the array column on
      // their parent. The caption carries the parent entity name.
      ba.SqlName = "Line";
      // The line item table passes false here, while the top-level tables Vendor, Bill,
      // BillPayment and CreditMemo pass true.
      this.AddIdFields(ba, false);
      ApiField bb = (ApiField)ba.GetTable("Id");
      bb.a(73);
      // BillId and LineId use the same 36-character size as the Id columns of the top-level
      // tables. The bb values from these two calls are not read afterwards.
      bb = this.AddNativeFieldWithUpdate(ba, "BillId", NativeType.String, false, true, true, false, 36);
      bb = this.AddNativeFieldWithUpdate(ba, "LineId", NativeType.String, false, true, false, false, 36);
      this.AddNativeFieldWithUpdate(ba, "LineNum", NativeType.Double, false, false, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "Description", NativeType.String, false, false, false, false, 4000);
      this.AddNativeFieldWithUpdate(ba, "Amount", NativeType.Double, false, false, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "DetailType", NativeType.Enum, false, false, false, false, 50);
      // Dotted paths name nested objects. Path "ItemBasedExpenseLineDetail.ItemRef" with child
      // "value" gives the column "ItemBasedExpenseLineDetail_ItemRefId": each dot becomes an
      // underscore, and "value" becomes the Id suffix.
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_ItemRefId", "*", "ItemBasedExpenseLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_ItemRefName", "*", "ItemBasedExpenseLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_ClassRefId", "*", "ItemBasedExpenseLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_ClassRefName", "*", "ItemBasedExpenseLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_UnitPrice", "*", "ItemBasedExpenseLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_PriceLevelRefId", "*", "ItemBasedExpenseLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_PriceLevelRefName", "*", "ItemBasedExpenseLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_MarkupInfo_PercentBased", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_MarkupInfo_Value", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_MarkupInfo_Percent", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_MarkupInfo_PriceLevelRefId", "*", "ItemBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_MarkupInfo_PriceLevelRefName", "*", "ItemBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_Qty", "*", "ItemBasedExpenseLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_TaxCodeRefId", "*", "ItemBasedExpenseLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_TaxCodeRefName", "*", "ItemBasedExpenseLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_CustomerRefId", "*", "ItemBasedExpenseLineDetail.CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_CustomerRefName", "*", "ItemBasedExpenseLineDetail.CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      bb = this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_BillableStatus", "*", "ItemBasedExpenseLineDetail", "BillableStatus", NativeType.String, false, false, false, false, 50);
      this.SetAllowedValues(bb, "Billable,NotBillable,HasBeenBilled");
      this.BuildMappedField(ba, "ItemBasedExpenseLineDetail_TaxInclusiveAmt", "*", "ItemBasedExpenseLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_CustomerRefId", "*", "AccountBasedExpenseLineDetail.CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_CustomerRefName", "*", "AccountBasedExpenseLineDetail.CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_ClassRefId", "*", "AccountBasedExpenseLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_ClassRefName", "*", "AccountBasedExpenseLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_AccountRefId", "*", "AccountBasedExpenseLineDetail.AccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_AccountRefName", "*", "AccountBasedExpenseLineDetail.AccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      bb = this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_BillableStatus", "*", "AccountBasedExpenseLineDetail", "BillableStatus", NativeType.String, false, false, false, false, 50);
      this.SetAllowedValues(bb, "Billable,NotBillable,HasBeenBilled");
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_MarkupInfo_PercentBased", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_MarkupInfo_Value", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_MarkupInfo_Percent", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_MarkupInfo_PriceLevelRefId", "*", "AccountBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_MarkupInfo_PriceLevelRefName", "*", "AccountBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_TaxAmount", "*", "AccountBasedExpenseLineDetail", "TaxAmount", NativeType.Double, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_TaxCodeRefId", "*", "AccountBasedExpenseLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_TaxCodeRefName", "*", "AccountBasedExpenseLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "AccountBasedExpenseLineDetail_TaxInclusiveAmt", "*", "AccountBasedExpenseLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
    }
    /// <summary>
    /// This method fills the BillPayment entity. PayType allows "Check" and "CreditCard", and the
    /// CheckPayment_ and CreditCardPayment_ column groups follow that same split.
    /// </summary>
    private void BuildBillPaymentTable()
    {
      ColumnInfo ba = this.FindEntity("BillPayment");
      this.AddIdFields(ba, true);
      this.AddMetaDataFields(ba);
      this.AddNativeField(ba, "DocNumber", NativeType.String, false, 21);
      this.AddNativeField(ba, "TxnDate", NativeType.Date, false, 0);
      this.BuildMappedField(ba, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      this.BuildMappedField(ba, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "ExchangeRate", NativeType.Double, false, true, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "PrivateNote", NativeType.String, false, false, false, false, 4000);
      // Unlike the Line columns in Bill and CreditMemo, this call passes "Line" rather than "*" as
      // the second argument.
      ApiField bb = this.BuildMappedField(ba, "Line", "Line", "", "", NativeType.Array, true, false, false, false, 0);
      // "BillPaymentLineItem" is the same name BuildBillPaymentLineItemTable passes to FindEntity.
      // If either side is renamed, rename the other as well.
      bb.ArrayObject = "BillPaymentLineItem";
      this.AddMappedField(ba, "VendorRefId", "VendorRef", "VendorRef", "value", NativeType.Reference, true, 0);
      this.BuildMappedField(ba, "VendorRefName", "VendorRef", "VendorRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "APAccountRefId", "APAccountRef", "APAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "APAccountRefName", "APAccountRef", "APAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      bb = this.BuildMappedField(ba, "PayType", "*", "", "", NativeType.Enum, true, true, false, false, 50);
      // This applies to the PayType field just assigned to bb. Keep the two lines adjacent. The
      // list yields two values, "Check" and "CreditCard".
      this.SetAllowedValues(bb, "Check,CreditCard");
      this.BuildMappedField(ba, "CheckPayment_BankAccountRefId", "*", "CheckPayment.BankAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "CheckPayment_BankAccountRefName", "*", "CheckPayment.BankAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      bb = this.BuildMappedField(ba, "CheckPayment_PrintStatus", "*", "CheckPayment", "PrintStatus", NativeType.Enum, false, false, false, false, 50);
      // This applies to CheckPayment_PrintStatus, the field just returned into bb. The list yields
      // three values.
      this.SetAllowedValues(bb, "NotSet,NeedToPrint,PrintComplete");
      this.BuildMappedField(ba, "CreditCardPayment_CCAccountRefId", "*", "CreditCardPayment.CCAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "CreditCardPayment_CCAccountRefName", "*", "CreditCardPayment.CCAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.AddNativeField(ba, "TotalAmt", NativeType.Double, true, 0);
      this.BuildMappedField(ba, "ProcessBillPayment", "*", "", "", NativeType.Boolean, false, true, false, false, 0);
    }
    /// <summary>
    /// This method adds no AddIdFields or AddMetaDataFields call, unlike BuildBillLineItemTable.
    /// Its only columns are BillPaymentId, Amount and the LinkedTxn array.
    /// </summary>
    private void BuildBillPaymentLineItemTable()
    {
      ColumnInfo ba = this.FindEntity("BillPaymentLineItem");
      ba.IsUpdatable = false;
      ba.IsInsertable = false;
      ba.IsDeletable = false;
      ba.Sortable = true;
      ba.Caption = "BillPayment";
      // The SQL name "Line" matches the array column built in BuildBillPaymentTable. The caption
      // carries the parent entity name "BillPayment".
      ba.SqlName = "Line";
      this.AddNativeFieldWithUpdate(ba, "BillPaymentId", NativeType.String, false, true, true, false, 36);
      this.AddNativeFieldWithUpdate(ba, "Amount", NativeType.Double, false, false, false, false, 0);
      ApiField bb = this.BuildMappedField(ba, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
      // Here ArrayObject is the same text as the column name, "LinkedTxn". The Line columns are
      // different: their ArrayObject names a separate LineItem entity.
      bb.ArrayObject = "LinkedTxn";
    }
    /// <summary>
    /// This method fills the CreditMemo entity, which carries both a BillAddr and a ShipAddr block
    /// plus the status enums PrintStatus and EmailStatus.
    /// </summary>
    private void BuildCreditMemoTable()
    {
      ColumnInfo ba = this.FindEntity("CreditMemo");
      this.AddIdFields(ba, true);
      this.AddMetaDataFields(ba);
      this.AddNativeFieldFlagged(ba, "DocNumber", NativeType.String, false, false, 21);
      this.AddNativeFieldFlagged(ba, "TxnDate", NativeType.Date, false, false, 0);
      this.BuildMappedField(ba, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      this.BuildMappedField(ba, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "ExchangeRate", NativeType.Double, false, true, false, false, 0);
      this.AddNativeFieldWithUpdate(ba, "PrivateNote", NativeType.String, false, false, false, false, 4000);
      ApiField bb = this.BuildMappedField(ba, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
      // The element name follows the same pattern as the other item tables: the parent entity name
      // plus "LineItem". For example, "Bill" gives "BillLineItem".
      bb.ArrayObject = "CreditMemoLineItem";
      this.BuildMappedField(ba, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
      this.BuildMappedField(ba, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);
      this.BuildMappedField(ba, "CustomerRefId", "CustomerRef", "CustomerRef", "value", NativeType.Reference, true, false, true, false, 0);
      this.BuildMappedField(ba, "CustomerRefName", "CustomerRef", "CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      // CustomerMemo maps its "value" child to a String of 1000 rather than to a Reference, so
      // this column is not part of a Ref pair.
      this.BuildMappedField(ba, "CustomerMemo_Value", "CustomerMemo", "CustomerMemo", "value", NativeType.String, false, false, false, false, 1000);
      this.BuildMappedField(ba, "BillAddr_Id", "*", "BillAddr", "Id", NativeType.String, false, true, false, false, 36);
      this.BuildMappedField(ba, "BillAddr_Line1", "*", "BillAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Line2", "*", "BillAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Line3", "*", "BillAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Line4", "*", "BillAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Line5", "*", "BillAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_City", "*", "BillAddr", "City", NativeType.String, false, false, false, false, 255);
      this.BuildMappedField(ba, "BillAddr_Country", "*", "BillAddr", "Country", NativeType.String, false, false, false, false, 255);
      this.BuildMappedField(ba, "BillAddr_CountrySubDivisionCode", "*", "BillAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      this.BuildMappedField(ba, "BillAddr_PostalCode", "*", "BillAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      this.BuildMappedField(ba, "BillAddr_Note", "*", "BillAddr", "Note", NativeType.String, false, false, false, false, 2000);
      this.BuildMappedField(ba, "BillAddr_Lat", "*", "BillAddr", "Lat", NativeType.String, false, false, false, false, 100);
      this.BuildMappedField(ba, "BillAddr_Long", "*", "BillAddr", "Long", NativeType.String, false, false, false, false, 100);
      // Every ShipAddr column passes true as the second flag, including the Line, City and
      // PostalCode columns. Among the BillAddr columns above, only Id does.
      this.BuildMappedField(ba, "ShipAddr_Id", "*", "ShipAddr", "Id", NativeType.String, false, true, false, false, 36);
      this.BuildMappedField(ba, "ShipAddr_Line1", "*", "ShipAddr", "Line1", NativeType.String, false, true, false, false, 2000);
      this.BuildMappedField(ba, "ShipAddr_Line2", "*", "ShipAddr", "Line2", NativeType.String, false, true, false, false, 2000);
      this.BuildMappedField(ba, "ShipAddr_Line3", "*", "ShipAddr", "Line3", NativeType.String, false, true, false, false, 2000);
      this.BuildMappedField(ba, "ShipAddr_Line4", "*", "ShipAddr", "Line4", NativeType.String, false, true, false, false, 2000);
      this.BuildMappedField(ba, "ShipAddr_Line5", "*", "ShipAddr", "Line5", NativeType.String, false, true, false, false, 2000);
      this.BuildMappedField(ba, "ShipAddr_City", "*", "ShipAddr", "City", NativeType.String, false, true, false, false, 255);
      this.BuildMappedField(ba, "ShipAddr_Country", "*", "ShipAddr", "Country", NativeType.String, false, true, false, false, 255);
      this.BuildMappedField(ba, "ShipAddr_CountrySubDivisionCode", "*", "ShipAddr", "CountrySubDivisionCode", NativeType.String, false, true, false, false, 255);
      this.BuildMappedField(ba, "ShipAddr_PostalCode", "*", "ShipAddr", "PostalCode", NativeType.String, false, true, false, false, 31);
      this.BuildMappedField(ba, "ShipAddr_Note", "*", "ShipAddr", "Note", NativeType.String, false, true, false, false, 2000);
      this.BuildMappedField(ba, "ShipAddr_Lat", "*", "ShipAddr", "Lat", NativeType.String, false, true, false, false, 100);
      this.BuildMappedField(ba, "ShipAddr_Long", "*", "ShipAddr", "Long", NativeType.String, false, true, false, false, 100);
      this.BuildMappedField(ba, "ClassRefId", "ClassRef", "ClassRef", "value", NativeType.Reference, false, false, true, false, 0);
      this.BuildMappedField(ba, "ClassRefName", "ClassRef", "ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "SalesTermRefId", "SalesTermRef", "SalesTermRef", "value", NativeType.Reference, false, false, true, false, 0);
      // SalesTermRefName is added with AddMappedFieldFlagged here. Every other name attribute in
      // this file uses BuildMappedField.
      this.AddMappedFieldFlagged(ba, "SalesTermRefName", "SalesTermRef", "SalesTermRef", "name", NativeType.Attr, false, true, 0);
      this.AddNativeFieldWithUpdate(ba, "TotalAmt", NativeType.Double, false, true, true, true, 0);
      // HomeTotalAmt has an empty path and child, like GlobalTaxCalculation below. It is a Double,
      // so its size is 0.
      this.BuildMappedField(ba, "HomeTotalAmt", "*", "", "", NativeType.Double, false, true, false, false, 0);
      bb = this.BuildMappedField(ba, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
      // This is the same three-value list as GlobalTaxCalculation in BuildBillTable. It applies
      // only to the field assigned to bb on the line above.
      this.SetAllowedValues(bb, "TaxExcluded,TaxInclusive,NotApplicable");
      this.AddNativeFieldWithUpdate(ba, "ApplyTaxAfterDiscount", NativeType.Boolean, false, false, false, false, 0);
      bb = this.AddNativeFieldWithUpdate(ba, "PrintStatus", NativeType.Enum, false, false, false, false, 50);
      // This applies to PrintStatus just above. The list matches CheckPayment_PrintStatus in
      // BuildBillPaymentTable.
      this.SetAllowedValues(bb, "NotSet,NeedToPrint,PrintComplete");
      bb = this.AddNativeFieldWithUpdate(ba, "EmailStatus", NativeType.Enum, false, false, false, false, 50);
      // This applies to EmailStatus just above. bb is reassigned for each enum column, so each
      // SetAllowedValues call binds to the nearest preceding assignment.
      this.SetAllowedValues(bb, "NotSet,NeedToSend,EmailSent");
      this.BuildMappedField(ba, "BillEmail_Address", "BillEmail", "BillEmail", "Address", NativeType.String, false, false, false, false, 100);
      this.AddNativeFieldWithUpdate(ba, "Balance", NativeType.Double, false, true, true, true, 0);
      this.BuildMappedField(ba, "PaymentMethodRefId", "PaymentMethodRef", "PaymentMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "PaymentMethodRefName", "PaymentMethodRef", "PaymentMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.BuildMappedField(ba, "DepositToAccountRefId", "DepositToAccountRef", "DepositToAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      this.BuildMappedField(ba, "DepositToAccountRefName", "DepositToAccountRef", "DepositToAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      this.AddNativeFieldFlagged(ba, "RemainingCredit", NativeType.Double, false, true, 0);
    }
  }
}

using System;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// DataMapping class.
  /// </summary>
  internal sealed partial class QuickBooksSchema : SchemaObjectCache
  {
    /// <summary>
    /// Invoice
    /// </summary>
    private void DefineInvoiceSchema()
    {
      ColumnInfo aObject = FindEntity("Invoice");
    
      // Top-level entities pass true to AddIdFields and then add metadata fields. Line-item
      // entities pass false and add no metadata fields.
      AddIdFields(aObject, true);

      AddMetaDataFields(aObject);

      // DocNumber is limited to 21 characters on Invoice, JournalEntry and Purchase alike.
      AddNativeFieldFlagged(aObject, "DocNumber", NativeType.String, false, false, 21);
      AddNativeFieldFlagged(aObject, "TxnDate", NativeType.Date, false, false, 0);
      // Each reference is a pair of columns over one object path. The Id column reads "value" and
      // the Name column reads "name", and the Name is NativeType.Attr with the second flag set.
      // Keep both paths identical so the pair stays on one reference.
      BuildMappedField(aObject, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);

      BuildMappedField(aObject, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "ExchangeRate", NativeType.Double, false, true, false, false, 0);

      // PrivateNote is 4000 characters on every top-level entity here, the same as line
      // Description.
      AddNativeFieldWithUpdate(aObject, "PrivateNote", NativeType.String, false, false, false, false, 4000);


      
      // LinkedTxn
      ApiField prop = BuildMappedField(aObject, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
      // The same "LinkedTxn" ArrayObject is set on Invoice, on every line-item entity and on
      // PaymentLineItem, so a change to that item schema reaches all of them.
      prop.ArrayObject = "LinkedTxn";
            
      // TxnTaxDetail
      BuildMappedField(aObject, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);
            
      // Line
      prop = BuildMappedField(aObject, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
      // This ArrayObject equals the entity name looked up in DefineInvoiceLineItemSchema. That
      // string is the only link shown between the Line array and its item schema, so rename both
      // together.
      prop.ArrayObject = "InvoiceLineItem";

      // CustomerRefId sets the first and third flags, the same pattern as Payment's CustomerRefId.
      BuildMappedField(aObject, "CustomerRefId", "CustomerRef", "CustomerRef", "value", NativeType.Reference, true, false, true, false, 0);
      BuildMappedField(aObject, "CustomerRefName", "CustomerRef", "CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "CustomerMemo_Value", "CustomerMemo", "CustomerMemo", "value", NativeType.String, false, false, false, false, 1000);
      
      // BillAddr
      BuildMappedField(aObject, "BillAddr_Id", "*", "BillAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(aObject, "BillAddr_Line1", "*", "BillAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "BillAddr_Line2", "*", "BillAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "BillAddr_Line3", "*", "BillAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "BillAddr_Line4", "*", "BillAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "BillAddr_Line5", "*", "BillAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "BillAddr_City", "*", "BillAddr", "City", NativeType.String, false, false, false, false, 255);
      BuildMappedField(aObject, "BillAddr_Country", "*", "BillAddr", "Country", NativeType.String, false, false, false, false, 255);
      BuildMappedField(aObject, "BillAddr_CountrySubDivisionCode", "*", "BillAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      BuildMappedField(aObject, "BillAddr_PostalCode", "*", "BillAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      BuildMappedField(aObject, "BillAddr_Note", "*", "BillAddr", "Note", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "BillAddr_Lat", "*", "BillAddr", "Lat", NativeType.String, false, false, false, false, 100);
      BuildMappedField(aObject, "BillAddr_Long", "*", "BillAddr", "Long", NativeType.String, false, false, false, false, 100);

      // ShipAddr
      BuildMappedField(aObject, "ShipAddr_Id", "*", "ShipAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(aObject, "ShipAddr_Line1", "*", "ShipAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "ShipAddr_Line2", "*", "ShipAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "ShipAddr_Line3", "*", "ShipAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "ShipAddr_Line4", "*", "ShipAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "ShipAddr_Line5", "*", "ShipAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "ShipAddr_City", "*", "ShipAddr", "City", NativeType.String, false, false, false, false, 255);
      BuildMappedField(aObject, "ShipAddr_Country", "*", "ShipAddr", "Country", NativeType.String, false, false, false, false, 255);
      BuildMappedField(aObject, "ShipAddr_CountrySubDivisionCode", "*", "ShipAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      BuildMappedField(aObject, "ShipAddr_PostalCode", "*", "ShipAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      BuildMappedField(aObject, "ShipAddr_Note", "*", "ShipAddr", "Note", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(aObject, "ShipAddr_Lat", "*", "ShipAddr", "Lat", NativeType.String, false, false, false, false, 100);
      BuildMappedField(aObject, "ShipAddr_Long", "*", "ShipAddr", "Long", NativeType.String, false, false, false, false, 100);

      BuildMappedField(aObject, "ClassRefId", "ClassRef", "ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "ClassRefName", "ClassRef", "ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "SalesTermRefId", "SalesTermRef", "SalesTermRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesTermRefName", "SalesTermRef", "SalesTermRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "DueDate", NativeType.Date, false, false, true, true, 0);
      
      // GlobalTaxCalculation
      ApiField gtc = AddNativeFieldWithUpdate(aObject, "GlobalTaxCalculation", NativeType.Enum, false, false, false, false, 50);
      // Only this GlobalTaxCalculation sets this flag (IsExported). The Purchase one has the same
      // three allowed values but leaves it unset.
      SetAllowedValues(gtc, "TaxExcluded,TaxInclusive,NotApplicable");gtc.IsExported = true;

      BuildMappedField(aObject, "ShipMethodRefId", "ShipMethodRef", "ShipMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "ShipMethodRefName", "ShipMethodRef", "ShipMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "ShipDate", NativeType.Date, false, false, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "TrackingNum", NativeType.String, false, false, false, false, 20);
      // TotalAmt sets the second, third and fourth flags. DueDate sets only the third and fourth.
      AddNativeFieldWithUpdate(aObject, "TotalAmt", NativeType.Double, false, true, true, true, 0);
      // HomeTotalAmt is a mapped field with "*", an empty path and an empty property, not a native
      // field like TotalAmt beside it.
      BuildMappedField(aObject, "HomeTotalAmt", "*", "", "", NativeType.Double, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "ApplyTaxAfterDiscount", NativeType.Boolean, false, false, false, false, 0);
      
      // PrintStatus
      ApiField ps = AddNativeFieldWithUpdate(aObject, "PrintStatus", NativeType.Enum, false, false, false, false, 50);
      SetAllowedValues(ps, "NotSet,NeedToPrint,PrintComplete");
      
      // EmailStatus
      ApiField es = AddNativeFieldWithUpdate(aObject, "EmailStatus", NativeType.Enum, false, false, false, false, 50);
      SetAllowedValues(es, "NotSet,NeedToSend,EmailSent");

      BuildMappedField(aObject, "BillEmail_Address", "BillEmail", "BillEmail", "Address", NativeType.String, false, false, false, false, 100);
      
      // DeliveryInfo_DeliveryType
      ApiField dit = BuildMappedField(aObject, "DeliveryInfo_DeliveryType", "DeliveryInfo", "DeliveryInfo", "DeliveryType", NativeType.Enum, false, true, false, false, 50);
      // DeliveryType lists only Email, and both DeliveryInfo columns set the second flag.
      SetAllowedValues(dit, "Email");

      BuildMappedField(aObject, "DeliveryInfo_DeliveryTime", "DeliveryInfo", "DeliveryInfo", "DeliveryTime", NativeType.Datetime, false, true, false, false, 0);
      // Balance uses the two-flag form with the second flag set.
      AddNativeFieldFlagged(aObject, "Balance", NativeType.Double, false, true, 0);
      BuildMappedField(aObject, "DepositToAccountRefId", "DepositToAccountRef", "DepositToAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "DepositToAccountRefName", "DepositToAccountRef", "DepositToAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      // Deposit sets the second flag, while DepositToAccountRefId above leaves it clear.
      AddNativeFieldWithUpdate(aObject, "Deposit", NativeType.Double, false, true, false, false, 0);
    }
    
    /// <summary>
    /// InvoiceLineItem
    /// </summary>
    private void DefineInvoiceLineItemSchema()
    {
      ColumnInfo aObject = FindEntity("InvoiceLineItem");
      // Line items are marked neither editable nor deletable on their own. All three line-item
      // entities share the SQL name "Line", and each Caption names the parent entity, so these
      // settings should change together across Invoice, JournalEntry and Payment line items.
      aObject.IsUpdatable = false;
      aObject.IsInsertable = false;
      aObject.IsDeletable = false;
      aObject.Sortable = true;
      aObject.Caption = "Invoice";
      aObject.SqlName = "Line";

      // Line items pass false to AddIdFields where top-level entities pass true. The Id field
      // created here is then read back and given its length of 73, so this call has to
      // stay ahead of that assignment.
      AddIdFields(aObject, false);

      ((ColumnDefinition)aObject.GetTable("Id")).Length = 73;

      // Parent key of the line item: a 36-character String like LineId and the address Ids, with
      // the second and third flags set.
      AddNativeFieldWithUpdate(aObject, "InvoiceId", NativeType.String, false, true, true, false, 36);
      AddNativeFieldWithUpdate(aObject, "LineId", NativeType.String, false, true, false, false, 36);
      // LineNum is declared as Double, not as an integer type.
      AddNativeFieldWithUpdate(aObject, "LineNum", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "Description", NativeType.String, false, false, false, false, 4000);
      AddNativeFieldWithUpdate(aObject, "Amount", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "DetailType", NativeType.Enum, false, false, false, false, 50);
      
      // LinkedTxn
      ApiField prop = BuildMappedField(aObject, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
      prop.ArrayObject = "LinkedTxn";
      
      // SalesItemLineDetail
      BuildMappedField(aObject, "SalesItemLineDetail_ItemRefId", "*", "SalesItemLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_ItemRefName", "*", "SalesItemLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_ClassRefId", "*", "SalesItemLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_ClassRefName", "*", "SalesItemLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_UnitPrice", "*", "SalesItemLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_PriceLevelRefId", "*", "SalesItemLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_PriceLevelRefName", "*", "SalesItemLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      // MarkupInfo fields sit one level deeper, with path segments joined by dots. The
      // PriceLevelRef under MarkupInfo has the second flag set, while the direct
      // SalesItemLineDetail.PriceLevelRef above does not.
      BuildMappedField(aObject, "SalesItemLineDetail_MarkupInfo_PercentBased", "*", "SalesItemLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_MarkupInfo_Value", "*", "SalesItemLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_MarkupInfo_Percent", "*", "SalesItemLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_MarkupInfo_PriceLevelRefId", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_MarkupInfo_PriceLevelRefName", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_Qty", "*", "SalesItemLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_TaxCodeRefId", "*", "SalesItemLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_TaxCodeRefName", "*", "SalesItemLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_ServiceDate", "*", "SalesItemLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
      BuildMappedField(aObject, "SalesItemLineDetail_TaxInclusiveAmt", "*", "SalesItemLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
            
      // DescriptionLineDetail_ServiceDate
      BuildMappedField(aObject, "DescriptionLineDetail_ServiceDate", "*", "DescriptionLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
      BuildMappedField(aObject, "DescriptionLineDetail_TaxCodeRefId", "*", "DescriptionLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "DescriptionLineDetail_TaxCodeRefName", "*", "DescriptionLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);

      // DiscountLineDetail
      BuildMappedField(aObject, "DiscountLineDetail_Discount_DiscountRefId", "*", "DiscountLineDetail.Discount.DiscountRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_Discount_DiscountRefName", "*", "DiscountLineDetail.Discount.DiscountRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_PercentBased", "*", "DiscountLineDetail", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_DiscountPercent", "*", "DiscountLineDetail", "DiscountPercent", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_DiscountAccountRefId", "*", "DiscountLineDetail.DiscountAccountRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_DiscountAccountRefName", "*", "DiscountLineDetail.DiscountAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_ClassRefId", "*", "DiscountLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_ClassRefName", "*", "DiscountLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_ItemRefId", "*", "DiscountLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_ItemRefName", "*", "DiscountLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_TaxCodeRefId", "*", "DiscountLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "DiscountLineDetail_TaxCodeRefName", "*", "DiscountLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);

      // SubtotalLineDetail
      BuildMappedField(aObject, "SubtotalLineDetail_ItemRefId", "*", "SubtotalLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "SubtotalLineDetail_ItemRefName", "*", "SubtotalLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
    }

    /// <summary>
    /// JournalEntry
    /// </summary>
    private void DefineJournalEntrySchema()
    {
      ColumnInfo aObject = FindEntity("JournalEntry");

      AddIdFields(aObject, true);

      AddMetaDataFields(aObject);

      AddNativeFieldFlagged(aObject, "DocNumber", NativeType.String, false, false, 21);
      AddNativeFieldFlagged(aObject, "TxnDate", NativeType.Date, false, false, 0);
      BuildMappedField(aObject, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "ExchangeRate", NativeType.Double, false, true, false, false, 0);

      AddNativeFieldWithUpdate(aObject, "PrivateNote", NativeType.String, false, false, false, false, 4000);

      // Line
      ApiField prop = BuildMappedField(aObject, "Line", "Line", "", "", NativeType.Array, true, false, false, false, 0);
      // Must equal the name passed to FindEntity in DefineJournalEntryLineItemSchema.
      prop.ArrayObject = "JournalEntryLineItem";

      // TxnTaxDetail
      BuildMappedField(aObject, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);


      AddNativeFieldWithUpdate(aObject, "TotalAmt", NativeType.Double, false, true, true, true, 0);
      BuildMappedField(aObject, "HomeTotalAmt", "*", "", "", NativeType.Double, false, true, false, false, 0);
      // Adjustment sets the second flag, like ExchangeRate and TotalAmt in this entity.
      AddNativeFieldWithUpdate(aObject, "Adjustment", NativeType.Boolean, false, true, false, false, 0);

    }
    
    /// <summary>
    /// JournalEntryLineItem
    /// </summary>
    private void DefineJournalEntryLineItemSchema()
    {
      ColumnInfo aObject = FindEntity("JournalEntryLineItem");
      aObject.IsUpdatable = false;
      aObject.IsInsertable = false;
      aObject.IsDeletable = false;
      aObject.Sortable = true;
      aObject.Caption = "JournalEntry";
      aObject.SqlName = "Line";

      // As with invoice lines, the Id field made here is fetched right after and given an AddNew
      // source, so this call must come first.
      AddIdFields(aObject, false);

      ((ColumnDefinition)aObject.GetTable("Id")).Length = 73;

      // Parent key of the journal line, declared with the same flags and length as InvoiceId.
      AddNativeFieldWithUpdate(aObject, "JournalEntryId", NativeType.String, false, true, true, false, 36);
      AddNativeFieldWithUpdate(aObject, "LineId", NativeType.String, false, true, false, false, 36);
      AddNativeFieldWithUpdate(aObject, "LineNum", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "Description", NativeType.String, false, false, false, false, 4000);
      AddNativeFieldWithUpdate(aObject, "Amount", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "DetailType", NativeType.Enum, false, false, false, false, 50);
      
      // LinkedTxn
      ApiField prop = BuildMappedField(aObject, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
      prop.ArrayObject = "LinkedTxn";
      

      // JournalEntryLineDetail_PostingType
      ApiField jept = BuildMappedField(aObject, "JournalEntryLineDetail_PostingType", "*", "JournalEntryLineDetail", "PostingType", NativeType.String, false, false, false, false, 50);
      SetAllowedValues(jept, "Credit,Debit");

      // JournalEntryLineDetail_Type
      ApiField jelt = BuildMappedField(aObject, "JournalEntryLineDetail_Type", "*", "JournalEntryLineDetail.Entity", "Type", NativeType.String, false, false, false, false, 50);
      SetAllowedValues(jelt, "Vendor,Employee,Customer");

      BuildMappedField(aObject, "JournalEntryLineDetail_EntityRefId", "*", "JournalEntryLineDetail.Entity.EntityRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_EntityRefName", "*", "JournalEntryLineDetail.Entity.EntityRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_AccountRefId", "*", "JournalEntryLineDetail.AccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_AccountRefName", "*", "JournalEntryLineDetail.AccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_ClassRefId", "*", "JournalEntryLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_ClassRefName", "*", "JournalEntryLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_DepartmentRefId", "*", "JournalEntryLineDetail.DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_DepartmentRefName", "*", "JournalEntryLineDetail.DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_TaxCodeRefId", "*", "JournalEntryLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "JournalEntryLineDetail_TaxCodeRefName", "*", "JournalEntryLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      
      // JournalEntryLineDetail_TaxApplicableOn
      ApiField jetao = BuildMappedField(aObject, "JournalEntryLineDetail_TaxApplicableOn", "*", "JournalEntryLineDetail", "TaxApplicableOn", NativeType.String, false, false, false, false, 50);
      SetAllowedValues(jetao, "Sales,Purchase");

      BuildMappedField(aObject, "JournalEntryLineDetail_TaxAmount", "*", "JournalEntryLineDetail", "TaxAmount", NativeType.Double, false, false, false, false, 0);
      
      // JournalEntryLineDetail_BillableStatus
      ApiField jebs = BuildMappedField(aObject, "JournalEntryLineDetail_BillableStatus", "*", "JournalEntryLineDetail", "BillableStatus", NativeType.String, false, false, false, false, 50);
      SetAllowedValues(jebs, "Billable,NotBillable,HasBeenBilled");

      // DescriptionLineDetail_ServiceDate
      BuildMappedField(aObject, "DescriptionLineDetail_ServiceDate", "*", "DescriptionLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
      BuildMappedField(aObject, "DescriptionLineDetail_TaxCodeRefId", "*", "DescriptionLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "DescriptionLineDetail_TaxCodeRefName", "*", "DescriptionLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);

      // SubtotalLineDetail
      BuildMappedField(aObject, "SubtotalLineDetail_ItemRefId", "*", "SubtotalLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "SubtotalLineDetail_ItemRefName", "*", "SubtotalLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
            }
    
    /// <summary>
    /// Payment
    /// </summary>
    private void DefinePaymentSchema()
    {
      ColumnInfo aObject = FindEntity("Payment");

      AddIdFields(aObject, true);

      AddMetaDataFields(aObject);
      
      // Payment defines no DocNumber, and TxnDate is its first own field after the metadata
      // fields.
      AddNativeFieldFlagged(aObject, "TxnDate", NativeType.Date, false, false, 0);
      BuildMappedField(aObject, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "ExchangeRate", NativeType.Double, false, true, false, false, 0);

      AddNativeFieldWithUpdate(aObject, "PrivateNote", NativeType.String, false, false, false, false, 4000);

      // TxnStatus
      ApiField tst = AddNativeFieldWithUpdate(aObject, "TxnStatus", NativeType.Enum, false, false, false, false, 50);
      // TxnStatus lists a single allowed value.
      SetAllowedValues(tst, "PAID");

      // Line
      ApiField prop = BuildMappedField(aObject, "Line", "Line", "", "", NativeType.Array, false, false, false, false, 0);
      // Must equal the name passed to FindEntity in DefinePaymentLineItemSchema.
      prop.ArrayObject = "PaymentLineItem";

      BuildMappedField(aObject, "CustomerRefId", "CustomerRef", "CustomerRef", "value", NativeType.Reference, true, false, true, false, 0);
      BuildMappedField(aObject, "CustomerRefName", "CustomerRef", "CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "ARAccountRefId", "ARAccountRef", "ARAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "ARAccountRefName", "ARAccountRef", "ARAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "DepositToAccountRefId", "DepositToAccountRef", "DepositToAccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "DepositToAccountRefName", "DepositToAccountRef", "DepositToAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "PaymentMethodRefId", "PaymentMethodRef", "PaymentMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "PaymentMethodRefName", "PaymentMethodRef", "PaymentMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
      // PaymentRefNum uses the two-flag form with both flags clear and a length of 100.
      AddNativeFieldFlagged(aObject, "PaymentRefNum", NativeType.String, false, false, 100);
      // Payment's TotalAmt is the only TotalAmt here with the second flag clear. Invoice,
      // JournalEntry and Purchase all set it.
      AddNativeFieldWithUpdate(aObject, "TotalAmt", NativeType.Double, false, false, true, true, 0);
      AddNativeFieldWithUpdate(aObject, "UnappliedAmt", NativeType.Double, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "ProcessPayment", NativeType.Boolean, false, true, false, false, 0);
    }
    
    /// <summary>
    /// PaymentLineItem
    /// </summary>
    private void DefinePaymentLineItemSchema()
    {
      ColumnInfo aObject = FindEntity("PaymentLineItem");
      aObject.IsUpdatable = false;
      aObject.IsInsertable = false;
      aObject.IsDeletable = false;
      aObject.Sortable = true;
      aObject.Caption = "Payment";
      aObject.SqlName = "Line";
            
      // Unlike the other two line-item entities, PaymentLineItem calls no AddIdFields and adds no
      // LineId or DetailType. Its columns start with the parent key PaymentId, and no Id field
      // here gets an AddNew source.
      AddNativeFieldWithUpdate(aObject, "PaymentId", NativeType.String, false, true, true, false, 36);
      AddNativeFieldWithUpdate(aObject, "LineNum", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "Description", NativeType.String, false, false, false, false, 4000);
      AddNativeFieldWithUpdate(aObject, "Amount", NativeType.Double, false, false, false, false, 0);
      
      // LinkedTxn
      ApiField prop = BuildMappedField(aObject, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
      prop.ArrayObject = "LinkedTxn";
    }
    
    /// <summary>
    /// Purchase
    /// </summary>
    private void DefinePurchaseSchema()
    {
      ColumnInfo aObject = FindEntity("Purchase");

      AddIdFields(aObject, true);

      AddMetaDataFields(aObject);

      AddNativeFieldFlagged(aObject, "DocNumber", NativeType.String, false, false, 21);
      AddNativeFieldFlagged(aObject, "TxnDate", NativeType.Date, false, false, 0);
      BuildMappedField(aObject, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "ExchangeRate", NativeType.Double, false, true, false, false, 0);
      AddNativeFieldWithUpdate(aObject, "PrivateNote", NativeType.String, false, false, false, false, 4000);

      // Line
      ApiField prop = BuildMappedField(aObject, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
      // Names the purchase line-item entity, whose schema sits outside this method.
      prop.ArrayObject = "PurchaseLineItem";

      // TxnTaxDetail
      BuildMappedField(aObject, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(aObject, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(aObject, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);

      // AccountRefId sets the first flag, as CustomerRefId does on Invoice and Payment.
      BuildMappedField(aObject, "AccountRefId", "AccountRef", "AccountRef", "value", NativeType.Reference, true, false, false, false, 0);
      BuildMappedField(aObject, "AccountRefName", "AccountRef", "AccountRef", "name", NativeType.Attr, false, true, false, false, 0);

      // PaymentType
      ApiField pt = AddNativeFieldFlagged(aObject, "PaymentType", NativeType.Enum, true, false, 50);
      SetAllowedValues(pt, "Cash,Check,CreditCard");
      
      BuildMappedField(aObject, "EntityRefId", "EntityRef", "EntityRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(aObject, "EntityRefName", "EntityRef", "EntityRef", "name", NativeType.Attr, false, true, false, false, 0);
      // Credit sets the second flag, like Payment's UnappliedAmt and ProcessPayment.
      AddNativeFieldWithUpdate(aObject, "Credit", NativeType.Boolean, false, true, false, false, 0);
      
      // GlobalTaxCalculation
      ApiField gct = BuildMappedField(aObject, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
      SetAllowedValues(gct, "TaxExcluded,TaxInclusive,NotApplicable");
      
      // Every RemitToAddr column has the second flag set, while in BillAddr and ShipAddr only the
      // Id column has it. Lengths follow those blocks: Id 36, Line1 to Line5 and Note 2000, City,
      // Country and subdivision 255, PostalCode 31, Lat and Long 100.
      BuildMappedField(aObject, "RemitToAddr_Id", "*", "RemitToAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(aObject, "RemitToAddr_Line1", "*", "RemitToAddr", "Line1", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(aObject, "RemitToAddr_Line2", "*", "RemitToAddr", "Line2", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(aObject, "RemitToAddr_Line3", "*", "RemitToAddr", "Line3", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(aObject, "RemitToAddr_Line4", "*", "RemitToAddr", "Line4", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(aObject, "RemitToAddr_Line5", "*", "RemitToAddr", "Line5", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(aObject, "RemitToAddr_City", "*", "RemitToAddr", "City", NativeType.String, false, true, false, false, 255);
      BuildMappedField(aObject, "RemitToAddr_Country", "*", "RemitToAddr", "Country", NativeType.String, false, true, false, false, 255);
      BuildMappedField(aObject, "RemitToAddr_CountrySubDivisionCode", "*", "RemitToAddr", "CountrySubDivisionCode", NativeType.String, false, true, false, false, 255);
      BuildMappedField(aObject, "RemitToAddr_PostalCode", "*", "RemitToAddr", "PostalCode", NativeType.String, false, true, false, false, 31);
      BuildMappedField(aObject, "RemitToAddr_Note", "*", "RemitToAddr", "Note", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(aObject, "RemitToAddr_Lat", "*", "RemitToAddr", "Lat", NativeType.String, false, true, false, false, 100);
      BuildMappedField(aObject, "RemitToAddr_Long", "*", "RemitToAddr", "Long", NativeType.String, false, true, false, false, 100);
        
      AddNativeFieldWithUpdate(aObject, "TotalAmt", NativeType.Double, false, true, true, true, 0);

      // PrintStatus
      ApiField ps = AddNativeFieldWithUpdate(aObject, "PrintStatus", NativeType.Enum, false, false, false, false, 50);
      SetAllowedValues(ps, "NotSet,NeedToPrint,PrintComplete");
    }
  }
}

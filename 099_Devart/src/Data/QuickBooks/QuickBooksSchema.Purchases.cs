namespace Devart.Data.QuickBooks
{
  internal sealed partial class QuickBooksSchema : SchemaObjectCache
  {
    /// <summary>
    /// Columns of the lines nested in a Purchase. The entity is exposed as its own table. Rows can
    /// be listed and sorted, but the three write flags below forbid insert, update and delete
    /// through it.
    /// </summary>
    private void DefinePurchaseLineItem()
    {
      // FindEntity resolves by name, so this string must match the name the entity was registered
      // under.
      ColumnInfo table = FindEntity("PurchaseLineItem");
      table.IsUpdatable = false;
      table.IsInsertable = false;
      table.IsDeletable = false;
      table.Sortable = true;
      // Caption names the parent entity. SqlName is Line, the same SQL name the purchase-order
      // line table uses, so the two tables are told apart by entity name and not by SqlName.
      table.Caption = "Purchase";
      table.SqlName = "Line";
      // AddIdFields gets false here, while the parent entities pass true. The Id field it produced
      // is then looked up and given a fixed flag value. The lookup only finds Id after AddIdFields
      // has run, so these lines must stay in this order.
      AddIdFields(table, false);
      ApiField field = (ApiField)table.GetTable("Id");
      field.Length = 73;
      // Key of the parent purchase, a 36-character string like Id. Its flags differ from LineId's
      // only in the third flag.
      field = AddNativeFieldWithUpdate(table, "PurchaseId", NativeType.String, false, true, true, false, 36);
      field = AddNativeFieldWithUpdate(table, "LineId", NativeType.String, false, true, false, false, 36);
      // Numeric columns pass a length of 0. Only string and enum columns carry a length, for
      // example 4000 for Description and 50 for DetailType.
      AddNativeFieldWithUpdate(table, "LineNum", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(table, "Description", NativeType.String, false, false, false, false, 4000);
      AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(table, "DetailType", NativeType.Enum, false, false, false, false, 50);
      // LinkedTxn is an array column. Its element entity is set separately through ArrayObject,
      // and both strings read LinkedTxn.
      field = BuildMappedField(table, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
      field.ArrayObject = "LinkedTxn";
      // Nested columns are named from the path and property. For example, path
      // ItemBasedExpenseLineDetail.ItemRef with property value gives
      // ItemBasedExpenseLineDetail_ItemRefId. The same path with property name gives
      // ItemBasedExpenseLineDetail_ItemRefName. Each reference becomes a Reference column for the
      // id and an Attr column for the name.
      BuildMappedField(table, "ItemBasedExpenseLineDetail_ItemRefId", "*", "ItemBasedExpenseLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
      // Every Name column sets the second flag, which its matching Id column leaves clear.
      BuildMappedField(table, "ItemBasedExpenseLineDetail_ItemRefName", "*", "ItemBasedExpenseLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_ClassRefId", "*", "ItemBasedExpenseLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_ClassRefName", "*", "ItemBasedExpenseLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_UnitPrice", "*", "ItemBasedExpenseLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_PriceLevelRefId", "*", "ItemBasedExpenseLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_PriceLevelRefName", "*", "ItemBasedExpenseLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PercentBased", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_Value", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_Percent", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
      // Unlike the other Reference columns in this block, this Id sets the second flag, as its
      // Name column does.
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PriceLevelRefId", "*", "ItemBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PriceLevelRefName", "*", "ItemBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_Qty", "*", "ItemBasedExpenseLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxCodeRefId", "*", "ItemBasedExpenseLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxCodeRefName", "*", "ItemBasedExpenseLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_CustomerRefId", "*", "ItemBasedExpenseLineDetail.CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_CustomerRefName", "*", "ItemBasedExpenseLineDetail.CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      // BillableStatus is a String column limited to a comma-separated list of values, not an
      // Enum. The same list is passed in the account-based block and in the purchase-order line
      // table.
      field = BuildMappedField(table, "ItemBasedExpenseLineDetail_BillableStatus", "*", "ItemBasedExpenseLineDetail", "BillableStatus", NativeType.String, false, false, false, false, 50);
      SetAllowedValues(field, "Billable,NotBillable,HasBeenBilled");
      BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxInclusiveAmt", "*", "ItemBasedExpenseLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
      // Account-based detail columns follow the same naming scheme. The purchase-order line table
      // has only the item-based block, not this one.
      BuildMappedField(table, "AccountBasedExpenseLineDetail_CustomerRefId", "*", "AccountBasedExpenseLineDetail.CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_CustomerRefName", "*", "AccountBasedExpenseLineDetail.CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_ClassRefId", "*", "AccountBasedExpenseLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_ClassRefName", "*", "AccountBasedExpenseLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_AccountRefId", "*", "AccountBasedExpenseLineDetail.AccountRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_AccountRefName", "*", "AccountBasedExpenseLineDetail.AccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      field = BuildMappedField(table, "AccountBasedExpenseLineDetail_BillableStatus", "*", "AccountBasedExpenseLineDetail", "BillableStatus", NativeType.String, false, false, false, false, 50);
      SetAllowedValues(field, "Billable,NotBillable,HasBeenBilled");
      BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_PercentBased", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_Value", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_Percent", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_PriceLevelRefId", "*", "AccountBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_PriceLevelRefName", "*", "AccountBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      // TaxAmount appears only in the account-based block. The item-based block has no such
      // column.
      BuildMappedField(table, "AccountBasedExpenseLineDetail_TaxAmount", "*", "AccountBasedExpenseLineDetail", "TaxAmount", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_TaxCodeRefId", "*", "AccountBasedExpenseLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_TaxCodeRefName", "*", "AccountBasedExpenseLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "AccountBasedExpenseLineDetail_TaxInclusiveAmt", "*", "AccountBasedExpenseLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
    }

    /// <summary>
    /// Columns of the purchase order itself. Unlike the line tables, no write flags are switched
    /// off here. AddIdFields gets true, and metadata columns follow right after the key.
    /// </summary>
    private void DefinePurchaseOrder()
    {
      ColumnInfo table = FindEntity("PurchaseOrder");
      AddIdFields(table, true);
      AddMetaDataFields(table);
      // DocNumber and TxnDate go through AddNativeFieldFlagged, which takes two flags instead of
      // four. DocNumber is capped at 21 characters.
      AddNativeFieldFlagged(table, "DocNumber", NativeType.String, false, false, 21);
      AddNativeFieldFlagged(table, "TxnDate", NativeType.Date, false, false, 0);
      AddNativeFieldWithUpdate(table, "PrivateNote", NativeType.String, false, false, false, false, 4000);
      // The elements of Line are rows of the entity named in ArrayObject, which
      // DefinePurchaseOrderLineItem registers. Renaming either string without the other breaks the
      // link. Line sets the first flag, as APAccountRefId does; no other column in this entity
      // sets it.
      ApiField field = BuildMappedField(table, "Line", "Line", "", "", NativeType.Array, true, false, false, false, 0);
      field.ArrayObject = "PurchaseOrderLineItem";
      // All tax detail columns set the second flag, including the reference id and the TotalTax
      // amount.
      BuildMappedField(table, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(table, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);
      // Top-level references pass the reference object name as the second argument, where nested
      // paths pass "*".
      BuildMappedField(table, "VendorRefId", "VendorRef", "VendorRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "VendorRefName", "VendorRef", "VendorRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "APAccountRefId", "APAccountRef", "APAccountRef", "value", NativeType.Reference, true, false, false, false, 0);
      BuildMappedField(table, "APAccountRefName", "APAccountRef", "APAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      // TotalAmt sets the last three flags together, as TotalAmt and Balance do on refund
      // receipts.
      AddNativeFieldWithUpdate(table, "TotalAmt", NativeType.Double, false, true, true, true, 0);
      BuildMappedField(table, "ClassRefId", "ClassRef", "ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ClassRefName", "ClassRef", "ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "SalesTermRefId", "SalesTermRef", "SalesTermRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "SalesTermRefName", "SalesTermRef", "SalesTermRef", "name", NativeType.Attr, false, true, false, false, 0);
      // DueDate goes through AddMappedField with a single flag and an empty path and property,
      // unlike its neighbours.
      AddMappedField(table, "DueDate", "*", "", "", NativeType.Date, false, 0);
      // Address lengths are 36 for Id, 2000 for each line and the note, 255 for city, country and
      // subdivision, 31 for the postal code, and 100 for Lat and Long. Lat and Long are held as
      // strings. Only the Id sets the second flag.
      BuildMappedField(table, "VendorAddr_Id", "*", "VendorAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(table, "VendorAddr_Line1", "*", "VendorAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "VendorAddr_Line2", "*", "VendorAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "VendorAddr_Line3", "*", "VendorAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "VendorAddr_Line4", "*", "VendorAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "VendorAddr_Line5", "*", "VendorAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "VendorAddr_City", "*", "VendorAddr", "City", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "VendorAddr_Country", "*", "VendorAddr", "Country", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "VendorAddr_CountrySubDivisionCode", "*", "VendorAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "VendorAddr_PostalCode", "*", "VendorAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      BuildMappedField(table, "VendorAddr_Note", "*", "VendorAddr", "Note", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "VendorAddr_Lat", "*", "VendorAddr", "Lat", NativeType.String, false, false, false, false, 100);
      BuildMappedField(table, "VendorAddr_Long", "*", "VendorAddr", "Long", NativeType.String, false, false, false, false, 100);
      // ShipAddr repeats the VendorAddr layout and lengths column for column.
      BuildMappedField(table, "ShipAddr_Id", "*", "ShipAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(table, "ShipAddr_Line1", "*", "ShipAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Line2", "*", "ShipAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Line3", "*", "ShipAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Line4", "*", "ShipAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Line5", "*", "ShipAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "ShipAddr_City", "*", "ShipAddr", "City", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "ShipAddr_Country", "*", "ShipAddr", "Country", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "ShipAddr_CountrySubDivisionCode", "*", "ShipAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "ShipAddr_PostalCode", "*", "ShipAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      BuildMappedField(table, "ShipAddr_Note", "*", "ShipAddr", "Note", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Lat", "*", "ShipAddr", "Lat", NativeType.String, false, false, false, false, 100);
      BuildMappedField(table, "ShipAddr_Long", "*", "ShipAddr", "Long", NativeType.String, false, false, false, false, 100);
      BuildMappedField(table, "ShipMethodRefId", "*", "ShipMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ShipMethodRefName", "*", "ShipMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
      // POStatus accepts only Open and Closed. Its length is 0, while the other enum columns here
      // carry 50.
      field = BuildMappedField(table, "POStatus", "*", "", "", NativeType.Enum, false, true, false, false, 0);
      SetAllowedValues(field, "Open,Closed");
      BuildMappedField(table, "TaxCodeRefId", "*", "TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "TaxCodeRefName", "*", "TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(table, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(table, "ExchangeRate", NativeType.Double, false, true, false, false, 0);
      // Same allowed list as GlobalTaxCalculation on refund receipts.
      field = BuildMappedField(table, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
      SetAllowedValues(field, "TaxExcluded,TaxInclusive,NotApplicable");
    }

    /// <summary>
    /// Columns of the lines nested in a purchase order. It has the same read-only table setup as
    /// PurchaseLineItem, but PurchaseOrderId is the parent key and only the item-based detail
    /// columns are defined.
    /// </summary>
    private void DefinePurchaseOrderLineItem()
    {
      // PurchaseOrder's Line column refers to this entity by this exact name through ArrayObject.
      ColumnInfo table = FindEntity("PurchaseOrderLineItem");
      table.IsUpdatable = false;
      table.IsInsertable = false;
      table.IsDeletable = false;
      table.Sortable = true;
      table.Caption = "PurchaseOrder";
      table.SqlName = "Line";
      // Same Id handling as PurchaseLineItem. The Id field is looked up only after AddIdFields and
      // is given the same fixed flags.
      AddIdFields(table, false);
      ApiField field = (ApiField)table.GetTable("Id");
      field.Length = 73;
      field = AddNativeFieldWithUpdate(table, "PurchaseOrderId", NativeType.String, false, true, true, false, 36);
      field = AddNativeFieldWithUpdate(table, "LineId", NativeType.String, false, true, false, false, 36);
      AddNativeFieldWithUpdate(table, "LineNum", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(table, "Description", NativeType.String, false, false, false, false, 4000);
      AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, false, false, false, false, 0);
      AddNativeFieldWithUpdate(table, "DetailType", NativeType.Enum, false, false, false, false, 50);
      field = BuildMappedField(table, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
      field.ArrayObject = "LinkedTxn";
      BuildMappedField(table, "ItemBasedExpenseLineDetail_ItemRefId", "*", "ItemBasedExpenseLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_ItemRefName", "*", "ItemBasedExpenseLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_ClassRefId", "*", "ItemBasedExpenseLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_ClassRefName", "*", "ItemBasedExpenseLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_UnitPrice", "*", "ItemBasedExpenseLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_PriceLevelRefId", "*", "ItemBasedExpenseLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_PriceLevelRefName", "*", "ItemBasedExpenseLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PercentBased", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_Value", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_Percent", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PriceLevelRefId", "*", "ItemBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PriceLevelRefName", "*", "ItemBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_Qty", "*", "ItemBasedExpenseLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxCodeRefId", "*", "ItemBasedExpenseLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxCodeRefName", "*", "ItemBasedExpenseLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_CustomerRefId", "*", "ItemBasedExpenseLineDetail.CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ItemBasedExpenseLineDetail_CustomerRefName", "*", "ItemBasedExpenseLineDetail.CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      field = BuildMappedField(table, "ItemBasedExpenseLineDetail_BillableStatus", "*", "ItemBasedExpenseLineDetail", "BillableStatus", NativeType.String, false, false, false, false, 50);
      SetAllowedValues(field, "Billable,NotBillable,HasBeenBilled");
      BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxInclusiveAmt", "*", "ItemBasedExpenseLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
    }

    /// <summary>
    /// Columns of a refund receipt. It uses the same key and metadata setup as PurchaseOrder, with
    /// customer, billing, payment and deposit columns in place of the vendor ones.
    /// </summary>
    private void DefineRefundReceipt()
    {
      ColumnInfo table = FindEntity("RefundReceipt");
      AddIdFields(table, true);
      AddMetaDataFields(table);
      AddNativeFieldFlagged(table, "DocNumber", NativeType.String, false, false, 21);
      AddNativeFieldFlagged(table, "TxnDate", NativeType.Date, false, false, 0);
      BuildMappedField(table, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(table, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(table, "ExchangeRate", NativeType.Double, false, true, false, false, 0);
      AddNativeFieldWithUpdate(table, "PrivateNote", NativeType.String, false, false, false, false, 4000);
      // Line passes "*" where PurchaseOrder passes "Line". Its elements are rows of the entity
      // named in ArrayObject.
      ApiField field = BuildMappedField(table, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
      field.ArrayObject = "RefundReceiptLineItem";
      BuildMappedField(table, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
      BuildMappedField(table, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);
      BuildMappedField(table, "CustomerRefId", "CustomerRef", "CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "CustomerRefName", "CustomerRef", "CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
      // CustomerMemo becomes a single string column of up to 1000 characters, read from its value
      // property.
      BuildMappedField(table, "CustomerMemo_Value", "CustomerMemo", "CustomerMemo", "value", NativeType.String, false, false, false, false, 1000);
      BuildMappedField(table, "BillAddr_Id", "*", "BillAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(table, "BillAddr_Line1", "*", "BillAddr", "Line1", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "BillAddr_Line2", "*", "BillAddr", "Line2", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "BillAddr_Line3", "*", "BillAddr", "Line3", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "BillAddr_Line4", "*", "BillAddr", "Line4", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "BillAddr_Line5", "*", "BillAddr", "Line5", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "BillAddr_City", "*", "BillAddr", "City", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "BillAddr_Country", "*", "BillAddr", "Country", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "BillAddr_CountrySubDivisionCode", "*", "BillAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 255);
      BuildMappedField(table, "BillAddr_PostalCode", "*", "BillAddr", "PostalCode", NativeType.String, false, false, false, false, 31);
      BuildMappedField(table, "BillAddr_Note", "*", "BillAddr", "Note", NativeType.String, false, false, false, false, 2000);
      BuildMappedField(table, "BillAddr_Lat", "*", "BillAddr", "Lat", NativeType.String, false, false, false, false, 100);
      BuildMappedField(table, "BillAddr_Long", "*", "BillAddr", "Long", NativeType.String, false, false, false, false, 100);
      // Every ShipAddr column here sets the second flag. BillAddr and the purchase-order ShipAddr
      // set it only on Id.
      BuildMappedField(table, "ShipAddr_Id", "*", "ShipAddr", "Id", NativeType.String, false, true, false, false, 36);
      BuildMappedField(table, "ShipAddr_Line1", "*", "ShipAddr", "Line1", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Line2", "*", "ShipAddr", "Line2", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Line3", "*", "ShipAddr", "Line3", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Line4", "*", "ShipAddr", "Line4", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Line5", "*", "ShipAddr", "Line5", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(table, "ShipAddr_City", "*", "ShipAddr", "City", NativeType.String, false, true, false, false, 255);
      BuildMappedField(table, "ShipAddr_Country", "*", "ShipAddr", "Country", NativeType.String, false, true, false, false, 255);
      BuildMappedField(table, "ShipAddr_CountrySubDivisionCode", "*", "ShipAddr", "CountrySubDivisionCode", NativeType.String, false, true, false, false, 255);
      BuildMappedField(table, "ShipAddr_PostalCode", "*", "ShipAddr", "PostalCode", NativeType.String, false, true, false, false, 31);
      BuildMappedField(table, "ShipAddr_Note", "*", "ShipAddr", "Note", NativeType.String, false, true, false, false, 2000);
      BuildMappedField(table, "ShipAddr_Lat", "*", "ShipAddr", "Lat", NativeType.String, false, true, false, false, 100);
      BuildMappedField(table, "ShipAddr_Long", "*", "ShipAddr", "Long", NativeType.String, false, true, false, false, 100);
      BuildMappedField(table, "ClassRefId", "ClassRef", "ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "ClassRefName", "ClassRef", "ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
      AddNativeFieldWithUpdate(table, "TotalAmt", NativeType.Double, false, true, true, true, 0);
      // HomeTotalAmt is mapped with an empty path and property and sets the second flag.
      BuildMappedField(table, "HomeTotalAmt", "*", "", "", NativeType.Double, false, true, false, false, 0);
      AddNativeFieldWithUpdate(table, "ApplyTaxAfterDiscount", NativeType.Boolean, false, false, false, false, 0);
      // PrintStatus is limited to three values: NotSet, NeedToPrint and PrintComplete.
      field = AddNativeFieldWithUpdate(table, "PrintStatus", NativeType.Enum, false, false, false, false, 50);
      SetAllowedValues(field, "NotSet,NeedToPrint,PrintComplete");
      BuildMappedField(table, "BillEmail_Address", "BillEmail", "BillEmail", "Address", NativeType.String, false, false, false, false, 100);
      AddNativeFieldWithUpdate(table, "Balance", NativeType.Double, false, true, true, true, 0);
      BuildMappedField(table, "PaymentMethodRefId", "PaymentMethodRef", "PaymentMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
      BuildMappedField(table, "PaymentMethodRefName", "PaymentMethodRef", "PaymentMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
      BuildMappedField(table, "PaymentRefNum", "*", "", "", NativeType.String, false, true, false, false, 100);
      // PaymentType goes through AddNativeFieldFlagged with length 21 and is limited to four
      // values.
      field = AddNativeFieldFlagged(table, "PaymentType", NativeType.Enum, false, false, 21);
      SetAllowedValues(field, "Cash,Check,CreditCard,Other");
      field = BuildMappedField(table, "TxnSource", "*", "", "", NativeType.Enum, false, true, false, false, 50);
      // TxnSource accepts a single value.
      SetAllowedValues(field, "IntuitPayment");
      // DepositToAccountRefId sets the first flag, as APAccountRefId does on purchase orders. Its
      // Name column does not.
      BuildMappedField(table, "DepositToAccountRefId", "DepositToAccountRef", "DepositToAccountRef", "value", NativeType.Reference, true, false, false, false, 0);
      BuildMappedField(table, "DepositToAccountRefName", "DepositToAccountRef", "DepositToAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
      field = BuildMappedField(table, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
      SetAllowedValues(field, "TaxExcluded,TaxInclusive,NotApplicable");
    }
  }
}

using System;
using System.ComponentModel;

namespace Devart.Data.QuickBooks
{
	#region QuickBooksSchema

	internal sealed partial class QuickBooksSchema : SchemaObjectCache
	{
		#region CreditMemoLineItem table
		/// <summary>
		/// Builds the child table that holds the lines of a credit memo. Its header settings, and
		/// every column after CreditMemoId, match BuildEstimateLineItemTable one for one, so a
		/// change to a shared line column usually belongs in both.
		/// </summary>
		private void BuildCreditMemoLineItemTable()
		{
			ColumnInfo table = FindEntity("CreditMemoLineItem");
			// Line tables turn off insert, update and delete, and the parent builders
			// here never set them. Each line builder repeats the same four settings, so keep them
			// alike.
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			table.Sortable = true;
			// Caption names the parent table. SqlName is "Line" for every line table, the same
			// name as the parent's array column. Only the entity name given to FindEntity tells
			// the three line tables apart.
			table.Caption = "CreditMemo";
			table.SqlName = "Line";
			// Line tables pass false here and the parent builders pass true. Parents also get
			// AddMetaDataFields, which line tables do not.
			AddIdFields(table, false);
			ApiField field;
			// This lookup needs AddIdFields above to have created "Id". If the field found is not
			// an ApiField, the as cast yields null and the next line throws.
			field = table.GetTable("Id") as ApiField;
			field.Length = 73;
			// Each line row carries the id of its credit memo in this column. Both it and LineId
			// get a length of 36.
			field = AddNativeFieldWithUpdate(table, "CreditMemoId", NativeType.String, false, true, true, false, 36);
			field = AddNativeFieldWithUpdate(table, "LineId", NativeType.String, false, true, false, false, 36);
			// Numeric, date, boolean, reference, attribute and array columns pass 0 as length.
			// Only text and enum columns carry a size.
			AddNativeFieldWithUpdate(table, "LineNum", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "Description", NativeType.String, false, false, false, false, 4000);
			AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "DetailType", NativeType.Enum, false, false, false, false, 50);
			// LinkedTxn passes its own top-level element name as the second argument, as the
			// DepartmentRef and CustomerRef columns do. The nested detail columns pass "*"
			// instead.
			field = BuildMappedField(table, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false,false,false,false, 0);
			// ArrayObject names the entity whose table describes each element of the array, so it
			// has to match an entity name exactly.
			field.ArrayObject = "LinkedTxn";
			// Each reference is split into two columns read from the same path. The Id column
			// reads "value" as NativeType.Reference and the Name column reads "name" as
			// NativeType.Attr. For example, the path "SalesItemLineDetail.ItemRef" gives
			// SalesItemLineDetail_ItemRefId and SalesItemLineDetail_ItemRefName.
			BuildMappedField(table, "SalesItemLineDetail_ItemRefId", "*", "SalesItemLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			// Every Name column passes true in the second flag, while most of their Id columns
			// pass false. Keep that pairing when adding a reference.
			BuildMappedField(table, "SalesItemLineDetail_ItemRefName", "*", "SalesItemLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_ClassRefId", "*", "SalesItemLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_ClassRefName", "*", "SalesItemLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_UnitPrice", "*", "SalesItemLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_PriceLevelRefId", "*", "SalesItemLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_PriceLevelRefName", "*", "SalesItemLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_PercentBased", "*", "SalesItemLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_Value", "*", "SalesItemLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_Percent", "*", "SalesItemLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
			// Nested paths use a dot at each level, and the column name joins the same segments
			// with underscores. "SalesItemLineDetail.MarkupInfo.PriceLevelRef" plus "value"
			// becomes SalesItemLineDetail_MarkupInfo_PriceLevelRefId.
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_PriceLevelRefId", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_PriceLevelRefName", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_Qty", "*", "SalesItemLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_TaxCodeRefId", "*", "SalesItemLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_TaxCodeRefName", "*", "SalesItemLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_ServiceDate", "*", "SalesItemLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_TaxInclusiveAmt", "*", "SalesItemLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
			// Columns for every detail kind (sales item, description, discount, subtotal) sit in
			// this one table, each under its own path prefix. A single line row therefore has
			// columns for all of them.
			BuildMappedField(table, "DescriptionLineDetail_ServiceDate", "*", "DescriptionLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
			BuildMappedField(table, "DescriptionLineDetail_TaxCodeRefId", "*", "DescriptionLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DescriptionLineDetail_TaxCodeRefName", "*", "DescriptionLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_Discount_DiscountRefId", "*", "DiscountLineDetail.Discount.DiscountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_Discount_DiscountRefName", "*", "DiscountLineDetail.Discount.DiscountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_PercentBased", "*", "DiscountLineDetail", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_DiscountPercent", "*", "DiscountLineDetail", "DiscountPercent", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_DiscountAccountRefId", "*", "DiscountLineDetail.DiscountAccountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_DiscountAccountRefName", "*", "DiscountLineDetail.DiscountAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_ClassRefId", "*", "DiscountLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_ClassRefName", "*", "DiscountLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_ItemRefId", "*", "DiscountLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_ItemRefName", "*", "DiscountLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_TaxCodeRefId", "*", "DiscountLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_TaxCodeRefName", "*", "DiscountLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SubtotalLineDetail_ItemRefId", "*", "SubtotalLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SubtotalLineDetail_ItemRefName", "*", "SubtotalLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
		}
		#endregion CreditMemoLineItem table
		#region Deposit table
		/// <summary>
		/// Builds the top-level Deposit table. Ids and metadata come first, then the columns
		/// specific to deposits.
		/// </summary>
		private void BuildDepositTable()
		{
			ColumnInfo table = FindEntity("Deposit");
			AddIdFields(table, true);
			AddMetaDataFields(table);
			AddNativeFieldFlagged(table, "TxnDate", NativeType.Date, false, false, 0);
			BuildMappedField(table, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
			AddNativeFieldWithUpdate(table, "PrivateNote", NativeType.String, false, false, false, false, 4000);
			ApiField field = AddNativeFieldWithUpdate(table, "TxnStatus", NativeType.Enum, false, false, false, false, 50);
			// Allowed values are one comma-separated string with no spaces between entries.
			SetAllowedValues(field, "Draft,Overdue,Pending,Payable,Paid,Trash,Unpaid");
			// The Line array points at DepositLineItem, the entity built by
			// BuildDepositLineItemTable. Renaming either side breaks the link between them.
			field = BuildMappedField(table, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
			field.ArrayObject = "DepositLineItem";
			BuildMappedField(table, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);
			field = BuildMappedField(table, "TxnTaxDetail_TaxLine", "*", "TxnTaxDetail", "TaxLine", NativeType.Array, false, false, false, false, 0);
			field.ArrayObject = "TaxLine";
			BuildMappedField(table, "DepositToAccountRefId", "DepositToAccountRef", "DepositToAccountRef", "value", NativeType.Reference, true, false, false, false, 0);
			BuildMappedField(table, "DepositToAccountRefName", "DepositToAccountRef", "DepositToAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			// TxnSource is an enum that allows the single value "IntuitPayment".
			field = BuildMappedField(table, "TxnSource", "*", "", "", NativeType.Enum, false, false, false, false, 50);
			SetAllowedValues(field, "IntuitPayment");
			// CashBack columns drop the underscore after the group name: the path
			// "CashBack.AccountRef" gives CashBackAccountRefId, not CashBack_AccountRefId. The
			// naming pattern used in the line tables does not hold here.
			BuildMappedField(table, "CashBackAccountRefId", "*", "CashBack.AccountRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "CashBackAccountRefName", "*", "CashBack.AccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "CashBackAmount", "*", "CashBack", "Amount", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "CashBackMemo", "*", "CashBack", "Memo", NativeType.String, false, false, false, false, 1000);
			AddNativeFieldWithUpdate(table, "TotalAmt", NativeType.Double, false, false, true, true, 0);
			BuildMappedField(table, "HomeTotalAmt", "*", "", "", NativeType.Double, false, true, false, false, 0);
			field = BuildMappedField(table, "TransactionLocationType", "*", "", "", NativeType.Enum, false, false, false, false, 50);
			SetAllowedValues(field, "WithinFrance,FranceOverseas,OutsideFranceWithEU,OutsideEU");
			field = BuildMappedField(table, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
			SetAllowedValues(field, "TaxExcluded,TaxInclusive,NotApplicable");
		}
		#endregion Deposit table
		#region DepositLineItem table
		/// <summary>
		/// Builds the child table for deposit lines. It uses the same header settings as the other
		/// line builders, with DepositId as its parent id column.
		/// </summary>
		private void BuildDepositLineItemTable()
		{
			ColumnInfo table = FindEntity("DepositLineItem");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			table.Sortable = true;
			table.Caption = "Deposit";
			table.SqlName = "Line";
			AddIdFields(table, false);
			ApiField field;
			field = table.GetTable("Id") as ApiField;
			// The Id lookup above depends on AddIdFields in the same way as in the credit memo
			// line table.
			field.Length = 73;
			field = AddNativeFieldWithUpdate(table, "DepositId", NativeType.String, false, true, true, false, 36);
			field = AddNativeFieldWithUpdate(table, "LineId", NativeType.String, false, true, false, false, 36);
			AddNativeFieldWithUpdate(table, "LineNum", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "Description", NativeType.String, false, false, false, false, 4000);
			AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "DetailType", NativeType.Enum, false, false, false, false, 50);
			field = BuildMappedField(table, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false,false,false,false, 0);
			field.ArrayObject = "LinkedTxn";
			// The path DepositLineDetail.Entity yields three columns: "value" as a reference, and
			// "name" and "type" as attributes.
			BuildMappedField(table, "DepositLineDetail_EntityId", "*", "DepositLineDetail.Entity", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_EntityName", "*", "DepositLineDetail.Entity", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_EntityType", "*", "DepositLineDetail.Entity", "type", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_ClassRefId", "*", "DepositLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_ClassRefName", "*", "DepositLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_AccountRefId", "*", "DepositLineDetail.AccountRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_AccountRefName", "*", "DepositLineDetail.AccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_PaymentMethodRefId", "*", "DepositLineDetail.PaymentMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_PaymentMethodRefName", "*", "DepositLineDetail.PaymentMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
			AddMappedFieldFlagged(table, "DepositLineDetail_CheckNum", "*", "DepositLineDetail", "CheckNum", NativeType.String, false, false, 100);
			field = BuildMappedField(table, "DepositLineDetail_TxnType", "*", "DepositLineDetail", "TxnType", NativeType.Enum, false, false, false, false, 0);
			// The whole list is one comma-separated string. A new transaction type goes inside it,
			// with no spaces around the comma.
			SetAllowedValues(field, "APCreditCard,ARRefundCreditCard,Bill,BillPaymentCheck,BuildAssembly,CarryOver,CashPurchase,Charge,Check,CreditMemo,Deposit,EFPLiabilityCheck,EFTBillPayment,EFTRefund,Estimate,InventoryAdjustment,InventoryTransfer,Invoice,ItemReceipt,JournalEntry,LiabilityAdjustment,Paycheck,PayrollLiabilityCheck,Purchase,PurchaseOrder,PriorPayment,ReceivePayment,RefundCheck,RefundReceipt,SalesOrder,SalesReceipt,SalesTaxPaymentCheck,Transfer,TimeActivity,VendorCredit,YTDAdjustment");
			BuildMappedField(table, "DepositLineDetail_TaxCodeRefId", "*", "DepositLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DepositLineDetail_TaxCodeRefName", "*", "DepositLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			field = BuildMappedField(table, "DepositLineDetail_TaxApplicableOn", "*", "DepositLineDetail", "TaxApplicableOn", NativeType.String, false, false, false, false, 50);
			SetAllowedValues(field, "Sales,Purchase");
		}
		#endregion DepositLineItem table
		#region Estimate table
		/// <summary>
		/// Builds the top-level Estimate table. Ids and metadata come first, as in the Deposit
		/// table.
		/// </summary>
		private void BuildEstimateTable()
		{
			ColumnInfo table = FindEntity("Estimate");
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
			ApiField field = AddNativeFieldWithUpdate(table, "TxnStatus", NativeType.Enum, false, false, false, false, 50);
			SetAllowedValues(field, "Accepted,Closed,Pending,Rejected");
			// The Line array points at EstimateLineItem, the entity built by
			// BuildEstimateLineItemTable. Both names have to stay identical.
			field = BuildMappedField(table, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
			field.ArrayObject = "EstimateLineItem";
			field = BuildMappedField(table, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
			field.ArrayObject = "LinkedTxn";
			BuildMappedField(table, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);
			// CustomerRefId passes true in the first flag. Among the BuildMappedField calls here,
			// only it, DepositToAccountRefId and the two Line arrays do.
			BuildMappedField(table, "CustomerRefId", "CustomerRef", "CustomerRef", "value", NativeType.Reference, true, false, true, false, 0);
			BuildMappedField(table, "CustomerRefName", "CustomerRef", "CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "CustomerMemo_Value", "CustomerMemo", "CustomerMemo", "value", NativeType.String, false, false, false, false, 1000);
			// The address columns come in two groups of the same thirteen fields, under BillAddr
			// and ShipAddr. Lengths match across the groups: 36 for Id, 2000 for Line1 to Line5
			// and Note, 255 for City, Country and CountrySubDivisionCode, 31 for PostalCode, and
			// 100 for Lat and Long.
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
			BuildMappedField(table, "ClassRefId", "ClassRef", "ClassRef", "value", NativeType.Reference, false, false, true, false, 0);
			BuildMappedField(table, "ClassRefName", "ClassRef", "ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesTermRefId", "SalesTermRef", "SalesTermRef", "value", NativeType.Reference, false, false, true, false, 0);
			AddMappedFieldFlagged(table, "SalesTermRefName", "SalesTermRef", "SalesTermRef", "name", NativeType.Attr, false, true, 0);
			BuildMappedField(table, "ShipMethodRefId", "ShipMethodRef", "ShipMethodRef", "value", NativeType.Reference, false, false, true, false, 0);
			AddMappedFieldFlagged(table, "ShipMethodRefName", "ShipMethodRef", "ShipMethodRef", "name", NativeType.Attr, false, true, 0);
			// DueDate uses AddNativeField, which takes fewer flags than the
			// AddNativeFieldWithUpdate call used for ShipDate below.
			AddNativeField(table, "DueDate", NativeType.Date, false, 0);
			AddNativeFieldWithUpdate(table, "ShipDate", NativeType.Date, false, false, false, false, 0);
			field = BuildMappedField(table, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
			SetAllowedValues(field, "TaxExcluded,TaxInclusive,NotApplicable");
			AddNativeFieldWithUpdate(table, "TotalAmt", NativeType.Double, false, true, true, true, 0);
			AddNativeFieldWithUpdate(table, "ApplyTaxAfterDiscount", NativeType.Boolean, false, false, false, false, 0);
			// PrintStatus and EmailStatus each allow three values, and NotSet is among them in
			// both lists.
			field = AddNativeFieldWithUpdate(table, "PrintStatus", NativeType.Enum, false, false, false, false, 50);
			SetAllowedValues(field, "NotSet,NeedToPrint,PrintComplete");
			field = AddNativeFieldWithUpdate(table, "EmailStatus", NativeType.Enum, false, false, false, false, 50);
			SetAllowedValues(field, "NotSet,NeedToSend,EmailSent");
			BuildMappedField(table, "BillEmail_Address", "BillEmail", "BillEmail", "Address", NativeType.String, false, false, false, false, 100);
			AddNativeFieldWithUpdate(table, "ExpirationDate", NativeType.Date, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "AcceptedBy", NativeType.String, false, false, false, false, 1000);
			AddNativeFieldWithUpdate(table, "AcceptedDate", NativeType.Date, false, false, false, false, 0);
		}
		#endregion Estimate table
		#region EstimateLineItem table
		/// <summary>
		/// Builds the child table for estimate lines. Every column after EstimateId matches
		/// BuildCreditMemoLineItemTable, so keep the two in step.
		/// </summary>
		private void BuildEstimateLineItemTable()
		{
			ColumnInfo table = FindEntity("EstimateLineItem");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			table.Sortable = true;
			table.Caption = "Estimate";
			table.SqlName = "Line";
			AddIdFields(table, false);
			ApiField field;
			// The Id lookup depends on AddIdFields having run just above. A null from the as cast
			// would throw on the next line.
			field = table.GetTable("Id") as ApiField;
			field.Length = 73;
			field = AddNativeFieldWithUpdate(table, "EstimateId", NativeType.String, false, true, true, false, 36);
			field = AddNativeFieldWithUpdate(table, "LineId", NativeType.String, false, true, false, false, 36);
			AddNativeFieldWithUpdate(table, "LineNum", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "Description", NativeType.String, false, false, false, false, 4000);
			AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "DetailType", NativeType.Enum, false, false, false, false, 50);
			field = BuildMappedField(table, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false,false,false,false, 0);
			field.ArrayObject = "LinkedTxn";
			BuildMappedField(table, "SalesItemLineDetail_ItemRefId", "*", "SalesItemLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_ItemRefName", "*", "SalesItemLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_ClassRefId", "*", "SalesItemLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_ClassRefName", "*", "SalesItemLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_UnitPrice", "*", "SalesItemLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_PriceLevelRefId", "*", "SalesItemLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_PriceLevelRefName", "*", "SalesItemLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_PercentBased", "*", "SalesItemLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_Value", "*", "SalesItemLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_Percent", "*", "SalesItemLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_PriceLevelRefId", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_MarkupInfo_PriceLevelRefName", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_Qty", "*", "SalesItemLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_TaxCodeRefId", "*", "SalesItemLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_TaxCodeRefName", "*", "SalesItemLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_ServiceDate", "*", "SalesItemLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
			BuildMappedField(table, "SalesItemLineDetail_TaxInclusiveAmt", "*", "SalesItemLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "DescriptionLineDetail_ServiceDate", "*", "DescriptionLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
			BuildMappedField(table, "DescriptionLineDetail_TaxCodeRefId", "*", "DescriptionLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DescriptionLineDetail_TaxCodeRefName", "*", "DescriptionLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_Discount_DiscountRefId", "*", "DiscountLineDetail.Discount.DiscountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_Discount_DiscountRefName", "*", "DiscountLineDetail.Discount.DiscountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_PercentBased", "*", "DiscountLineDetail", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_DiscountPercent", "*", "DiscountLineDetail", "DiscountPercent", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_DiscountAccountRefId", "*", "DiscountLineDetail.DiscountAccountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_DiscountAccountRefName", "*", "DiscountLineDetail.DiscountAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_ClassRefId", "*", "DiscountLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_ClassRefName", "*", "DiscountLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_ItemRefId", "*", "DiscountLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_ItemRefName", "*", "DiscountLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_TaxCodeRefId", "*", "DiscountLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "DiscountLineDetail_TaxCodeRefName", "*", "DiscountLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SubtotalLineDetail_ItemRefId", "*", "SubtotalLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "SubtotalLineDetail_ItemRefName", "*", "SubtotalLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
		}
		#endregion EstimateLineItem table
	}
	#endregion QuickBooksSchema
}

using System;
using System.Runtime.CompilerServices;
using Devart.Common;

namespace Devart.Data.QuickBooks
{
#region QuickBooksSchema
	internal sealed partial class QuickBooksSchema : SchemaObjectCache
	{
		// Methods

		private void DefineRefundReceiptLineItem()
		{
			// Defines the line-item entity nested in a refund receipt. Its column list matches
			// DefineSalesReceiptLineItem field for field, apart from the parent id column, so a
			// change to one usually belongs in the other too.
			ColumnInfo e = FindEntity("RefundReceiptLineItem");
			// These entity switches are set before any column is added, as in
			// DefineSalesReceiptLineItem. The top-level entities below (SalesReceipt,
			// TimeActivity, VendorCredit) do not call them.
			e.IsUpdatable = false;
			e.IsInsertable = false;
			e.IsDeletable = false;
			e.Sortable = true;
			e.Caption = "RefundReceipt";
			// Both line-item entities share the SQL name "Line", which is also the name of the
			// array column on the parent. Caption carries the parent entity name.
			e.SqlName = "Line";
			// Line items pass false here, where SalesReceipt, TimeActivity and VendorCredit pass
			// true.
			this.AddIdFields(e, false);
			// The lookup must come after AddIdFields, which creates the Id column, and the cast
			// requires that column to be an ApiField. The next line then overrides its length with
			// 0x49, which is 73 characters.
			ApiField col = (ApiField)e.GetTable("Id");
			col.Length = 0x49;

			// The parent receipt id is 0x24 = 36 characters wide, the same as LineId and the
			// address Id columns. It has the second and third flags set, while LineId has only the
			// second.
			col = AddNativeFieldWithUpdate(e, "RefundReceiptId", NativeType.String, false, true, true, false, 0x24);
			col = AddNativeFieldWithUpdate(e, "LineId", NativeType.String, false, true, false, false, 0x24);
			AddNativeFieldWithUpdate(e, "LineNum", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(e, "Description", NativeType.String, false, false, false, false, 0xfa0);
			AddNativeFieldWithUpdate(e, "Amount", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(e, "DetailType", NativeType.Enum, false, false, false, false, 50);

			// LinkedTxn is an array column whose elements are described by the entity named in
			// ArrayObject, so that string must match the entity name exactly.
			col = BuildMappedField(e, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
			col.ArrayObject = "LinkedTxn";
			// From here on, the columns flatten nested detail objects. The third argument is the
			// dotted path and the fourth is the key read at that path. For example,
			// "SalesItemLineDetail.ItemRef" plus "value" gives SalesItemLineDetail_ItemRefId. Each
			// Reference column is followed by an Attr Name column, and every Attr column in this
			// file has the second flag set.
			BuildMappedField(e, "SalesItemLineDetail_ItemRefId", "*", "SalesItemLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_ItemRefName", "*", "SalesItemLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_ClassRefId", "*", "SalesItemLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_ClassRefName", "*", "SalesItemLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_UnitPrice", "*", "SalesItemLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_PriceLevelRefId", "*", "SalesItemLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_PriceLevelRefName", "*", "SalesItemLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_PercentBased", "*", "SalesItemLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_Value", "*", "SalesItemLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_Percent", "*", "SalesItemLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
			// Unlike the other sales-item reference ids, the markup price level id has the second
			// flag set, just as its Name column does.
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_PriceLevelRefId", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_PriceLevelRefName", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_Qty", "*", "SalesItemLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_TaxCodeRefId", "*", "SalesItemLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_TaxCodeRefName", "*", "SalesItemLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_ServiceDate", "*", "SalesItemLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_TaxInclusiveAmt", "*", "SalesItemLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "DescriptionLineDetail_ServiceDate", "*", "DescriptionLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
			BuildMappedField(e, "DescriptionLineDetail_TaxCodeRefId", "*", "DescriptionLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DescriptionLineDetail_TaxCodeRefName", "*", "DescriptionLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			// The discount reference id and the discount account id carry the second flag, as
			// their Name columns do. The class, item and tax code ids of the discount detail do
			// not.
			BuildMappedField(e, "DiscountLineDetail_Discount_DiscountRefId", "*", "DiscountLineDetail.Discount.DiscountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_Discount_DiscountRefName", "*", "DiscountLineDetail.Discount.DiscountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_PercentBased", "*", "DiscountLineDetail", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_DiscountPercent", "*", "DiscountLineDetail", "DiscountPercent", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_DiscountAccountRefId", "*", "DiscountLineDetail.DiscountAccountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_DiscountAccountRefName", "*", "DiscountLineDetail.DiscountAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_ClassRefId", "*", "DiscountLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_ClassRefName", "*", "DiscountLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_ItemRefId", "*", "DiscountLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_ItemRefName", "*", "DiscountLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_TaxCodeRefId", "*", "DiscountLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_TaxCodeRefName", "*", "DiscountLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SubtotalLineDetail_ItemRefId", "*", "SubtotalLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SubtotalLineDetail_ItemRefName", "*", "SubtotalLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
		}

		/// <summary>
		/// Top-level receipt entity. The id and metadata columns are added first, before any
		/// entity-specific column.
		/// </summary>
		private void DefineSalesReceipt()
		{
			ColumnInfo e = this.FindEntity("SalesReceipt");
			AddIdFields(e, true);
			AddMetaDataFields(e);
			// DocNumber is limited to 0x15 = 21 characters.
			AddNativeFieldFlagged(e, "DocNumber", NativeType.String, false, false, 0x15);
			AddNativeFieldFlagged(e, "TxnDate", NativeType.Date, false, false, 0);

			// Reference pairs here pass the reference name as the second argument, while Line,
			// TxnTaxDetail and the address columns pass "*". Keep the Id and Name column of a pair
			// on the same value.
			BuildMappedField(e, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
			// Of the header references, only CurrencyRefId has the second flag set, and
			// ExchangeRate shares that flag.
			BuildMappedField(e, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(e, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
			AddNativeFieldWithUpdate(e, "ExchangeRate", NativeType.Double, false, true, false, false, 0);
			AddNativeFieldWithUpdate(e, "PrivateNote", NativeType.String, false, false, false, false, 0xfa0);

			// Line is the only column here with the first flag set apart from
			// DepositToAccountRefId. ArrayObject must equal the name passed to FindEntity in
			// DefineSalesReceiptLineItem, or the elements are not tied to that entity.
			ApiField col = BuildMappedField(e, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
			col.ArrayObject = "SalesReceiptLineItem";
			BuildMappedField(e, "TxnTaxDetail_TxnTaxCodeRefId", "*", "TxnTaxDetail.TxnTaxCodeRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(e, "TxnTaxDetail_TxnTaxCodeRefName", "*", "TxnTaxDetail.TxnTaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "TxnTaxDetail_TotalTax", "*", "TxnTaxDetail", "TotalTax", NativeType.Double, false, true, false, false, 0);

			// CustomerRefId is the only column of SalesReceipt with the third flag set, apart from
			// TotalAmt and Balance. The CustomerRefId of TimeActivity does not have it.
			BuildMappedField(e, "CustomerRefId", "CustomerRef", "CustomerRef", "value", NativeType.Reference, false, false, true, false, 0);
			BuildMappedField(e, "CustomerRefName", "CustomerRef", "CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
			// Memo text is limited to 0x3e8 = 1000 characters.
			BuildMappedField(e, "CustomerMemo_Value", "CustomerMemo", "CustomerMemo", "value", NativeType.String, false, false, false, false, 0x3e8);
			// Address lengths are 0x7d0 = 2000 for lines and note, 0xff = 255 for city, country
			// and subdivision, 0x1f = 31 for postal code, and 100 for Lat and Long. Lat and Long
			// are typed as strings, not numbers.
			BuildMappedField(e, "BillAddr_Id", "*", "BillAddr", "Id", NativeType.String, false, true, false, false, 0x24);
			BuildMappedField(e, "BillAddr_Line1", "*", "BillAddr", "Line1", NativeType.String, false, false, false, false, 0x7d0);
			BuildMappedField(e, "BillAddr_Line2", "*", "BillAddr", "Line2", NativeType.String, false, false, false, false, 0x7d0);
			BuildMappedField(e, "BillAddr_Line3", "*", "BillAddr", "Line3", NativeType.String, false, false, false, false, 0x7d0);
			BuildMappedField(e, "BillAddr_Line4", "*", "BillAddr", "Line4", NativeType.String, false, false, false, false, 0x7d0);
			BuildMappedField(e, "BillAddr_Line5", "*", "BillAddr", "Line5", NativeType.String, false, false, false, false, 0x7d0);
			BuildMappedField(e, "BillAddr_City", "*", "BillAddr", "City", NativeType.String, false, false, false, false, 0xff);
			BuildMappedField(e, "BillAddr_Country", "*", "BillAddr", "Country", NativeType.String, false, false, false, false, 0xff);
			BuildMappedField(e, "BillAddr_CountrySubDivisionCode", "*", "BillAddr", "CountrySubDivisionCode", NativeType.String, false, false, false, false, 0xff);
			BuildMappedField(e, "BillAddr_PostalCode", "*", "BillAddr", "PostalCode", NativeType.String, false, false, false, false, 0x1f);
			BuildMappedField(e, "BillAddr_Note", "*", "BillAddr", "Note", NativeType.String, false, false, false, false, 0x7d0);
			BuildMappedField(e, "BillAddr_Lat", "*", "BillAddr", "Lat", NativeType.String, false, false, false, false, 100);
			BuildMappedField(e, "BillAddr_Long", "*", "BillAddr", "Long", NativeType.String, false, false, false, false, 100);
			// Every ShipAddr column has the second flag set, but among the BillAddr columns only
			// BillAddr_Id has it. The lengths of the two address groups are the same.
			BuildMappedField(e, "ShipAddr_Id", "*", "ShipAddr", "Id", NativeType.String, false, true, false, false, 0x24);
			BuildMappedField(e, "ShipAddr_Line1", "*", "ShipAddr", "Line1", NativeType.String, false, true, false, false, 0x7d0);
			BuildMappedField(e, "ShipAddr_Line2", "*", "ShipAddr", "Line2", NativeType.String, false, true, false, false, 0x7d0);
			BuildMappedField(e, "ShipAddr_Line3", "*", "ShipAddr", "Line3", NativeType.String, false, true, false, false, 0x7d0);
			BuildMappedField(e, "ShipAddr_Line4", "*", "ShipAddr", "Line4", NativeType.String, false, true, false, false, 0x7d0);
			BuildMappedField(e, "ShipAddr_Line5", "*", "ShipAddr", "Line5", NativeType.String, false, true, false, false, 0x7d0);
			BuildMappedField(e, "ShipAddr_City", "*", "ShipAddr", "City", NativeType.String, false, true, false, false, 0xff);
			BuildMappedField(e, "ShipAddr_Country", "*", "ShipAddr", "Country", NativeType.String, false, true, false, false, 0xff);
			BuildMappedField(e, "ShipAddr_CountrySubDivisionCode", "*", "ShipAddr", "CountrySubDivisionCode", NativeType.String, false, true, false, false, 0xff);
			BuildMappedField(e, "ShipAddr_PostalCode", "*", "ShipAddr", "PostalCode", NativeType.String, false, true, false, false, 0x1f);
			BuildMappedField(e, "ShipAddr_Note", "*", "ShipAddr", "Note", NativeType.String, false, true, false, false, 0x7d0);
			BuildMappedField(e, "ShipAddr_Lat", "*", "ShipAddr", "Lat", NativeType.String, false, true, false, false, 100);
			BuildMappedField(e, "ShipAddr_Long", "*", "ShipAddr", "Long", NativeType.String, false, true, false, false, 100);
			BuildMappedField(e, "ClassRefId", "ClassRef", "ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "ClassRefName", "ClassRef", "ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "ShipMethodRefId", "ShipMethodRef", "ShipMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "ShipMethodRefName", "ShipMethodRef", "ShipMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
			AddNativeFieldWithUpdate(e, "ShipDate", NativeType.Date, false, false, false, false, 0);
			AddNativeFieldWithUpdate(e, "TrackingNum", NativeType.String, false, false, false, false, 20);
			// TotalAmt and Balance are the only columns here with the last three flags all set.
			AddNativeFieldWithUpdate(e, "TotalAmt", NativeType.Double, false, true, true, true, 0);

			// HomeTotalAmt, PaymentRefNum, TxnSource and GlobalTaxCalculation pass "*" with empty
			// path and key, the same form the Line array uses.
			BuildMappedField(e, "HomeTotalAmt", "*", "", "", NativeType.Double, false, true, false, false, 0);
			col = AddNativeFieldWithUpdate(e, "PrintStatus", NativeType.Enum, false, false, false, false, 50);
			// Allowed values are passed as one comma-separated string with no spaces after the
			// commas.
			SetAllowedValues(col, "NotSet,NeedToPrint,PrintComplete");
			col = AddNativeFieldWithUpdate(e, "EmailStatus", NativeType.Enum, false, false, false, false, 50);
			SetAllowedValues(col, "NotSet,NeedToSend,EmailSent");
			BuildMappedField(e, "BillEmail_Address", "BillEmail", "BillEmail", "Address", NativeType.String, false, false, false, false, 100);

			// Both DeliveryInfo columns have the second flag set, and DeliveryType allows only the
			// single value Email.
			col = BuildMappedField(e, "DeliveryInfo_DeliveryType", "*", "DeliveryInfo", "DeliveryType", NativeType.Enum, false, true, false, false, 50);
			SetAllowedValues(col, "Email");
			BuildMappedField(e, "DeliveryInfo_DeliveryTime", "*", "DeliveryInfo", "DeliveryTime", NativeType.Datetime, false, true, false, false, 0);
			AddNativeFieldWithUpdate(e, "Balance", NativeType.Double, false, true, true, true, 0);

			BuildMappedField(e, "PaymentMethodRefId", "PaymentMethodRef", "PaymentMethodRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "PaymentMethodRefName", "PaymentMethodRef", "PaymentMethodRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "PaymentRefNum", "*", "", "", NativeType.String, false, true, false, false, 100);
			// PaymentType is added through AddNativeFieldFlagged with length 0x15 = 21, while the
			// other enums in this method use 50.
			col = AddNativeFieldFlagged(e, "PaymentType", NativeType.Enum, false, false, 0x15);
			SetAllowedValues(col, "Cash,Check,CreditCard,Other");
			col = BuildMappedField(e, "TxnSource", "*", "", "", NativeType.Enum, false, true, false, false, 50);
			SetAllowedValues(col, "IntuitPayment");
			AddNativeFieldWithUpdate(e, "ApplyTaxAfterDiscount", NativeType.Boolean, false, false, false, false, 0);
			// DepositToAccountRefId is the only reference column of SalesReceipt with the first
			// flag set.
			BuildMappedField(e, "DepositToAccountRefId", "DepositToAccountRef", "DepositToAccountRef", "value", NativeType.Reference, true, false, false, false, 0);
			BuildMappedField(e, "DepositToAccountRefName", "DepositToAccountRef", "DepositToAccountRef", "name", NativeType.Attr, false, true, false, false, 0);

			// The same three values are set for GlobalTaxCalculation on VendorCredit, so keep the
			// two lists alike.
			col = BuildMappedField(e, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
			SetAllowedValues(col, "TaxExcluded,TaxInclusive,NotApplicable");
		}

		/// <summary>
		/// Line-item entity of a sales receipt. Its FindEntity name must stay equal to the
		/// ArrayObject set on SalesReceipt's Line column, and its columns match those of
		/// RefundReceiptLineItem.
		/// </summary>
		private void DefineSalesReceiptLineItem()
		{
			ColumnInfo e = FindEntity("SalesReceiptLineItem");
			e.IsUpdatable = false;
			e.IsInsertable = false;
			e.IsDeletable = false;
			e.Sortable = true;
			e.Caption = "SalesReceipt";
			e.SqlName = "Line";
			this.AddIdFields(e, false);
			ApiField col = (ApiField)e.GetTable("Id");
			// This overrides the length AddIdFields gave the Id column with 73 characters. The
			// FindColumn lookup only works after AddIdFields has run.
			col.Length = 0x49;

			// The parent id has the second and third flags set, while LineId below has only the
			// second.
			col = AddNativeFieldWithUpdate(e, "SalesReceiptId", NativeType.String, false, true, true, false, 0x24);
			col = AddNativeFieldWithUpdate(e, "LineId", NativeType.String, false, true, false, false, 0x24);
			AddNativeFieldWithUpdate(e, "LineNum", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(e, "Description", NativeType.String, false, false, false, false, 0xfa0);
			AddNativeFieldWithUpdate(e, "Amount", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(e, "DetailType", NativeType.Enum, false, false, false, false, 50);

			col = BuildMappedField(e, "LinkedTxn", "LinkedTxn", "", "", NativeType.Array, false, false, false, false, 0);
			col.ArrayObject = "LinkedTxn";
			BuildMappedField(e, "SalesItemLineDetail_ItemRefId", "*", "SalesItemLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_ItemRefName", "*", "SalesItemLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_ClassRefId", "*", "SalesItemLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_ClassRefName", "*", "SalesItemLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_UnitPrice", "*", "SalesItemLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_PriceLevelRefId", "*", "SalesItemLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_PriceLevelRefName", "*", "SalesItemLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_PercentBased", "*", "SalesItemLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_Value", "*", "SalesItemLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_Percent", "*", "SalesItemLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_PriceLevelRefId", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_MarkupInfo_PriceLevelRefName", "*", "SalesItemLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_Qty", "*", "SalesItemLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_TaxCodeRefId", "*", "SalesItemLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_TaxCodeRefName", "*", "SalesItemLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_ServiceDate", "*", "SalesItemLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
			BuildMappedField(e, "SalesItemLineDetail_TaxInclusiveAmt", "*", "SalesItemLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "DescriptionLineDetail_ServiceDate", "*", "DescriptionLineDetail", "ServiceDate", NativeType.Date, false, false, false, false, 0);
			BuildMappedField(e, "DescriptionLineDetail_TaxCodeRefId", "*", "DescriptionLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DescriptionLineDetail_TaxCodeRefName", "*", "DescriptionLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_Discount_DiscountRefId", "*", "DiscountLineDetail.Discount.DiscountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_Discount_DiscountRefName", "*", "DiscountLineDetail.Discount.DiscountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_PercentBased", "*", "DiscountLineDetail", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_DiscountPercent", "*", "DiscountLineDetail", "DiscountPercent", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_DiscountAccountRefId", "*", "DiscountLineDetail.DiscountAccountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_DiscountAccountRefName", "*", "DiscountLineDetail.DiscountAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_ClassRefId", "*", "DiscountLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_ClassRefName", "*", "DiscountLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_ItemRefId", "*", "DiscountLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_ItemRefName", "*", "DiscountLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_TaxCodeRefId", "*", "DiscountLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DiscountLineDetail_TaxCodeRefName", "*", "DiscountLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "SubtotalLineDetail_ItemRefId", "*", "SubtotalLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "SubtotalLineDetail_ItemRefName", "*", "SubtotalLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
		}

		/// <summary>
		/// TimeActivity adds TxnDate, Taxable and HourlyRate through plain AddNativeField, which
		/// the other entities in this file do not use.
		/// </summary>
		private void DefineTimeActivity()
		{
			ColumnInfo e = this.FindEntity("TimeActivity");
			AddIdFields(e, true);
			AddMetaDataFields(e);
			AddNativeField(e, "TxnDate", NativeType.Date, false, 0);

			// NameOf is the only column here with the first flag set. Its two allowed values match
			// the EmployeeRef and VendorRef column pairs below.
			ApiField col = BuildMappedField(e, "NameOf", "*", "", "", NativeType.Enum, true, false, false, false, 50);
			SetAllowedValues(col, "Vendor,Employee");

			col = BuildMappedField(e, "EmployeeRefId", "*", "EmployeeRef", "value", NativeType.Reference, false, false, false, false, 0);
			// EmployeeRefId and VendorRefId both pass "*" where the other references of this
			// entity pass their reference name. Both are also marked with IsComputed,
			// so keep them alike when changing either one.
			col.IsComputed = true;
			BuildMappedField(e, "EmployeeRefName", "*", "EmployeeRef", "name", NativeType.Attr, false, true, false, false, 0);

			col = BuildMappedField(e, "VendorRefId", "*", "VendorRef", "value", NativeType.Reference, false, false, false, false, 0);
			col.IsComputed = true;
			BuildMappedField(e, "VendorRefName", "*", "VendorRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "CustomerRefId", "CustomerRef", "CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "CustomerRefName", "CustomerRef", "CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "ItemRefId", "ItemRef", "ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "ItemRefName", "ItemRef", "ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(e, "ClassRefId", "ClassRef", "ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(e, "ClassRefName", "ClassRef", "ClassRef", "name", NativeType.Attr, false, true, false, false, 0);

			// BillableStatus is an enum of width 50 added through AddNativeFieldFlagged, with
			// three allowed values.
			col = AddNativeFieldFlagged(e, "BillableStatus", NativeType.Enum, false, false, 50);
			SetAllowedValues(col, "NotBillable,Billable,HasBeenBilled");

			AddNativeField(e, "Taxable", NativeType.Boolean, false, 0);
			AddNativeField(e, "HourlyRate", NativeType.Double, false, 0);
			// The duration is held in four separate integer columns that map to top-level keys,
			// apart from the StartTime and EndTime columns.
			BuildMappedField(e, "Hours", "*", "", "", NativeType.Integer, false, false, false, false, 0);
			BuildMappedField(e, "Minutes", "*", "", "", NativeType.Integer, false, false, false, false, 0);
			BuildMappedField(e, "BreakHours", "*", "", "", NativeType.Integer, false, false, false, false, 0);
			BuildMappedField(e, "BreakMinutes", "*", "", "", NativeType.Integer, false, false, false, false, 0);
			AddNativeFieldWithUpdate(e, "StartTime", NativeType.Datetime, false, false, false, false, 0);
			AddNativeFieldWithUpdate(e, "EndTime", NativeType.Datetime, false, false, false, false, 0);
			AddNativeFieldWithUpdate(e, "Description", NativeType.String, false, false, false, false, 0xfa0);
		}

		/// <summary>
		/// VendorCredit repeats the SalesReceipt header layout from the id fields through
		/// PrivateNote and the Line array, with the same lengths and flags.
		/// </summary>
		private void DefineVendorCredit()
		{
			ColumnInfo e = this.FindEntity("VendorCredit");
			this.AddIdFields(e, true);
			this.AddMetaDataFields(e);
			this.AddNativeFieldFlagged(e, "DocNumber", NativeType.String, false, false, 0x15);
			this.AddNativeFieldFlagged(e, "TxnDate", NativeType.Date, false, false, 0);
			this.BuildMappedField(e, "DepartmentRefId", "DepartmentRef", "DepartmentRef", "value", NativeType.Reference, false, false, false, false, 0);
			this.BuildMappedField(e, "DepartmentRefName", "DepartmentRef", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
			this.BuildMappedField(e, "CurrencyRefId", "CurrencyRef", "CurrencyRef", "value", NativeType.Reference, false, true, false, false, 0);
			this.BuildMappedField(e, "CurrencyRefName", "CurrencyRef", "CurrencyRef", "name", NativeType.Attr, false, true, false, false, 0);
			this.AddNativeFieldWithUpdate(e, "ExchangeRate", NativeType.Double, false, true, false, false, 0);
			this.AddNativeFieldWithUpdate(e, "PrivateNote", NativeType.String, false, false, false, false, 0xfa0);
			// The first flag is set on the Line array, as on SalesReceipt. ArrayObject names the
			// entity that describes the elements and must match that entity's name exactly.
			ApiField col = this.BuildMappedField(e, "Line", "*", "", "", NativeType.Array, true, false, false, false, 0);
			col.ArrayObject = "VendorCreditLineItem";
			// VendorRefId and APAccountRefId go through AddMappedFieldFlagged, and only
			// VendorRefId has its first flag set. Their Name columns still use BuildMappedField
			// with the same flags as every other Attr column.
			this.AddMappedFieldFlagged(e, "VendorRefId", "VendorRef", "VendorRef", "value", NativeType.Reference, true, false, 0);
			this.BuildMappedField(e, "VendorRefName", "VendorRef", "VendorRef", "name", NativeType.Attr, false, true, false, false, 0);
			this.AddMappedFieldFlagged(e, "APAccountRefId", "APAccountRef", "APAccountRef", "value", NativeType.Reference, false, false, 0);
			this.BuildMappedField(e, "APAccountRefName", "APAccountRef", "APAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			// TotalAmt takes the same flag set as TotalAmt and Balance on SalesReceipt.
			this.AddNativeFieldWithUpdate(e, "TotalAmt", NativeType.Double, false, true, true, true, 0);
			col = this.BuildMappedField(e, "GlobalTaxCalculation", "*", "", "", NativeType.Enum, false, true, false, false, 50);
			SetAllowedValues(col, "TaxExcluded,TaxInclusive,NotApplicable");
		}
	}
#endregion QuickBooksSchema
}

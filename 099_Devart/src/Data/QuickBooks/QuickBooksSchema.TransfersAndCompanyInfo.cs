using System;

namespace Devart.Data.QuickBooks
{
	internal sealed partial class QuickBooksSchema : SchemaObjectCache
	{
		/// <summary>
		/// Defines the VendorCredit line rows: caption "VendorCredit" and SQL name "Line". Unlike
		/// Transfer, Attachable, CompanyInfo and Preferences, it passes false to AddIdFields and
		/// adds no metadata fields.
		/// </summary>
		private void DefineVendorCreditLineItem()
		{
			ColumnInfo table = FindEntity("VendorCreditLineItem");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			table.Sortable = true;
			table.Caption = "VendorCredit";
			table.SqlName = "Line";
			AddIdFields(table, false);

			ApiField column;
			// The explicit cast throws InvalidCastException if the found column is not an
			// ApiField. If GetTable returns null, the cast still succeeds and the next line
			// throws NullReferenceException.
			column = (ApiField)table.GetTable("Id");
			// This overrides the stored length of the Id column only. The columns added below are
			// unaffected.
			column.Length = 73;
			// VendorCreditId is the only column in this method with the third flag set. Otherwise
			// it matches LineId, and both are 36 characters wide.
			column = AddNativeFieldWithUpdate(table, "VendorCreditId", NativeType.String, false, true, true, false, 36);
			column = AddNativeFieldWithUpdate(table, "LineId", NativeType.String, false, true, false, false, 36);
			AddNativeFieldWithUpdate(table, "LineNum", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "Description", NativeType.String, false, false, false, false, 4000);
			AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "DetailType", NativeType.Enum, false, false, false, false, 50);
			// The line's linked transactions come in as one array column rather than flattened
			// columns.
			column = BuildMappedField(table, "LinkedTxn", "LinkedTxn", String.Empty, String.Empty, NativeType.Array, false, false, false, false, 0);
			// The name here matches the entity passed to FindEntity in DefineLinkedTxn, a complex
			// type. Rename both together.
			column.ArrayObject = "LinkedTxn";
			// Each detail reference becomes a column pair. The ...RefId column reads attribute
			// "value" as a Reference. The ...RefName column reads "name" from the same dotted path
			// as Attr, with the second flag set. Keep each pair adjacent and on the same path.
			BuildMappedField(table, "ItemBasedExpenseLineDetail_ItemRefId", "*", "ItemBasedExpenseLineDetail.ItemRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_ItemRefName", "*", "ItemBasedExpenseLineDetail.ItemRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_ClassRefId", "*", "ItemBasedExpenseLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_ClassRefName", "*", "ItemBasedExpenseLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			// Plain scalars read their attribute directly from the detail object, not from a
			// nested reference.
			BuildMappedField(table, "ItemBasedExpenseLineDetail_UnitPrice", "*", "ItemBasedExpenseLineDetail", "UnitPrice", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_PriceLevelRefId", "*", "ItemBasedExpenseLineDetail.PriceLevelRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_PriceLevelRefName", "*", "ItemBasedExpenseLineDetail.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PercentBased", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_Value", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_Percent", "*", "ItemBasedExpenseLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
			// Unlike the other ...RefId columns in this method, the MarkupInfo price level id sets
			// the second flag.
			BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PriceLevelRefId", "*", "ItemBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_MarkupInfo_PriceLevelRefName", "*", "ItemBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_Qty", "*", "ItemBasedExpenseLineDetail", "Qty", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxCodeRefId", "*", "ItemBasedExpenseLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxCodeRefName", "*", "ItemBasedExpenseLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_CustomerRefId", "*", "ItemBasedExpenseLineDetail.CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "ItemBasedExpenseLineDetail_CustomerRefName", "*", "ItemBasedExpenseLineDetail.CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
			column = BuildMappedField(table, "ItemBasedExpenseLineDetail_BillableStatus", "*", "ItemBasedExpenseLineDetail", "BillableStatus", NativeType.String, false, false, false, false, 50);
			// Allowed values are one comma-separated string with no spaces. The same list is set
			// for AccountBasedExpenseLineDetail_BillableStatus, so change both together.
			SetAllowedValues(column, "Billable,NotBillable,HasBeenBilled");
			BuildMappedField(table, "ItemBasedExpenseLineDetail_TaxInclusiveAmt", "*", "ItemBasedExpenseLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
			// The account-based block repeats the item-based layout. It has no ItemRef, UnitPrice,
			// PriceLevelRef or Qty, and it adds AccountRef and TaxAmount.
			BuildMappedField(table, "AccountBasedExpenseLineDetail_CustomerRefId", "*", "AccountBasedExpenseLineDetail.CustomerRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_CustomerRefName", "*", "AccountBasedExpenseLineDetail.CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_ClassRefId", "*", "AccountBasedExpenseLineDetail.ClassRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_ClassRefName", "*", "AccountBasedExpenseLineDetail.ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_AccountRefId", "*", "AccountBasedExpenseLineDetail.AccountRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_AccountRefName", "*", "AccountBasedExpenseLineDetail.AccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			column = BuildMappedField(table, "AccountBasedExpenseLineDetail_BillableStatus", "*", "AccountBasedExpenseLineDetail", "BillableStatus", NativeType.String, false, false, false, false, 50);
			SetAllowedValues(column, "Billable,NotBillable,HasBeenBilled");
			BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_PercentBased", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_Value", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "Value", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_Percent", "*", "AccountBasedExpenseLineDetail.MarkupInfo", "Percent", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_PriceLevelRefId", "*", "AccountBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_MarkupInfo_PriceLevelRefName", "*", "AccountBasedExpenseLineDetail.MarkupInfo.PriceLevelRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_TaxAmount", "*", "AccountBasedExpenseLineDetail", "TaxAmount", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_TaxCodeRefId", "*", "AccountBasedExpenseLineDetail.TaxCodeRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_TaxCodeRefName", "*", "AccountBasedExpenseLineDetail.TaxCodeRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "AccountBasedExpenseLineDetail_TaxInclusiveAmt", "*", "AccountBasedExpenseLineDetail", "TaxInclusiveAmt", NativeType.Double, false, false, false, false, 0);
		}
		
		/// <summary>
		/// Defines Transfer with id and metadata fields. Only FromAccountRefId, ToAccountRefId and
		/// Amount set the first flag in this method.
		/// </summary>
		private void DefineTransfer()
		{
			ColumnInfo table = FindEntity("Transfer");
			AddIdFields(table, true);
			AddMetaDataFields(table);

			// The flagged helper takes two flags instead of the four taken by
			// AddNativeFieldWithUpdate and BuildMappedField.
			AddNativeFieldFlagged(table, "TxnDate", NativeType.Date, false, false, 0);
			AddNativeFieldWithUpdate(table, "PrivateNote", NativeType.String, false, false, false, false, 4000);
			// Unlike most mapped columns here, the second argument names the reference object
			// instead of "*". The matching Name column below uses the same value.
			AddMappedFieldFlagged(table, "FromAccountRefId", "FromAccountRef", "FromAccountRef", "value", NativeType.Reference, true, false, 0);
			BuildMappedField(table, "FromAccountRefName", "FromAccountRef", "FromAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			AddMappedFieldFlagged(table, "ToAccountRefId", "ToAccountRef", "ToAccountRef", "value", NativeType.Reference, true, false, 0);
			BuildMappedField(table, "ToAccountRefName", "ToAccountRef", "ToAccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			// Amount is the only native column in this method with the first flag set.
			AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, true, false, false, false, 0);
			ApiField column = BuildMappedField(table, "TransactionLocationType", "*", String.Empty, String.Empty, NativeType.Enum, false, false, false, false, 50);
			SetAllowedValues(column, "WithinFrance,FranceOverseas,OutsideFranceWithEU,OutsideEU");
			// The currency pair goes through AddMappedFieldFlagged rather than BuildMappedField.
			// The Name half sets the second flag, as the other Name columns do.
			AddMappedFieldFlagged(table, "CurrencyRefId", "*", "CurrencyRef", "value", NativeType.Reference, false, false, 0);
			AddMappedFieldFlagged(table, "CurrencyRefName", "*", "CurrencyRef", "name", NativeType.Attr, false, true, 0);
		}
		
		/// <summary>
		/// Defines Attachable with id and metadata fields. Text columns carry explicit widths: 1000
		/// for file names and URIs, 100 for short codes, 2000 for place, tag and note.
		/// </summary>
		private void DefineAttachable()
		{
			ColumnInfo table = FindEntity("Attachable");
			AddIdFields(table, true);
			AddMetaDataFields(table);

			AddNativeFieldFlagged(table, "FileName", NativeType.String, false, false, 1000);
			// All four URI columns set the second flag. The other attachment columns leave it
			// clear.
			AddNativeFieldFlagged(table, "FileAccessUri", NativeType.String, false, true, 1000);
			AddNativeFieldFlagged(table, "TempDownloadUri", NativeType.String, false, true, 1000);
			// Size is numeric, so it takes width 0 like the other Double columns.
			AddNativeFieldFlagged(table, "Size", NativeType.Double, false, false, 0);
			AddNativeFieldFlagged(table, "ContentType", NativeType.String, false, false, 100);
			AddNativeFieldFlagged(table, "Category", NativeType.String, false, false, 100);
			AddNativeFieldFlagged(table, "Lat", NativeType.String, false, false, 100);
			AddNativeFieldFlagged(table, "Long", NativeType.String, false, false, 100);
			AddNativeFieldFlagged(table, "PlaceName", NativeType.String, false, false, 2000);
			AddNativeFieldFlagged(table, "Tag", NativeType.String, false, false, 2000);
			AddNativeFieldFlagged(table, "Note", NativeType.String, false, false, 2000);
			AddNativeFieldFlagged(table, "ThumbnailFileAccessUri", NativeType.String, false, true, 1000);
			AddNativeFieldFlagged(table, "ThumbnailTempDownloadUri", NativeType.String, false, true, 1000);
			// References from an attachment arrive as one array column.
			ApiField column = BuildMappedField(table, "AttachableRef", "AttachableRef", String.Empty, String.Empty, NativeType.Array, false, false, false, false, 0);
			// This matches the entity passed to FindEntity in DefineAttachableRef. Keep the two
			// names identical.
			column.ArrayObject = "AttachableRef";
		}
		
		/// <summary>
		/// Defines CompanyInfo with id and metadata fields. Every column added here sets the second
		/// flag.
		/// </summary>
		private void DefineCompanyInfo()
		{
			ColumnInfo table = FindEntity("CompanyInfo");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			AddIdFields(table, true);
			AddMetaDataFields(table);

			// Company names allow up to 1024 characters, a different width from the 1000 used for
			// other free-text columns in this method.
			BuildMappedField(table, "CompanyName", "*", String.Empty, String.Empty, NativeType.String, false, true, false, false, 1024);
			BuildMappedField(table, "LegalName", "*", String.Empty, String.Empty, NativeType.String, false, true, false, false, 1024);
			// The three addresses (CompanyAddr, CustomerCommunicationAddr, LegalAddr) each map the
			// same 14 subfields, from Id to Long. The column prefix always equals the source
			// object name. Add a subfield to all three or note the difference.
			BuildMappedField(table, "CompanyAddr_Id", "*", "CompanyAddr", "Id", NativeType.String, false, true, false, false, 36);
			BuildMappedField(table, "CompanyAddr_Line1", "*", "CompanyAddr", "Line1", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CompanyAddr_Line2", "*", "CompanyAddr", "Line2", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CompanyAddr_Line3", "*", "CompanyAddr", "Line3", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CompanyAddr_Line4", "*", "CompanyAddr", "Line4", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CompanyAddr_Line5", "*", "CompanyAddr", "Line5", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CompanyAddr_City", "*", "CompanyAddr", "City", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "CompanyAddr_Country", "*", "CompanyAddr", "Country", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "CompanyAddr_CountrySubDivisionCode", "*", "CompanyAddr", "CountrySubDivisionCode", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "CompanyAddr_PostalCode", "*", "CompanyAddr", "PostalCode", NativeType.String, false, true, false, false, 31);
			BuildMappedField(table, "CompanyAddr_Note", "*", "CompanyAddr", "Note", NativeType.String, false, true, false, false, 2000);
			BuildMappedField(table, "CompanyAddr_Lat", "*", "CompanyAddr", "Lat", NativeType.String, false, true, false, false, 100);
			BuildMappedField(table, "CompanyAddr_Long", "*", "CompanyAddr", "Long", NativeType.String, false, true, false, false, 100);
			BuildMappedField(table, "CustomerCommunicationAddr_Id", "*", "CustomerCommunicationAddr", "Id", NativeType.String, false, true, false, false, 36);
			BuildMappedField(table, "CustomerCommunicationAddr_Line1", "*", "CustomerCommunicationAddr", "Line1", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CustomerCommunicationAddr_Line2", "*", "CustomerCommunicationAddr", "Line2", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CustomerCommunicationAddr_Line3", "*", "CustomerCommunicationAddr", "Line3", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CustomerCommunicationAddr_Line4", "*", "CustomerCommunicationAddr", "Line4", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CustomerCommunicationAddr_Line5", "*", "CustomerCommunicationAddr", "Line5", NativeType.String, false, true, false, false, 500);
			BuildMappedField(table, "CustomerCommunicationAddr_City", "*", "CustomerCommunicationAddr", "City", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "CustomerCommunicationAddr_Country", "*", "CustomerCommunicationAddr", "Country", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "CustomerCommunicationAddr_CountrySubDivisionCode", "*", "CustomerCommunicationAddr", "CountrySubDivisionCode", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "CustomerCommunicationAddr_PostalCode", "*", "CustomerCommunicationAddr", "PostalCode", NativeType.String, false, true, false, false, 31);
			BuildMappedField(table, "CustomerCommunicationAddr_Note", "*", "CustomerCommunicationAddr", "Note", NativeType.String, false, true, false, false, 2000);
			BuildMappedField(table, "CustomerCommunicationAddr_Lat", "*", "CustomerCommunicationAddr", "Lat", NativeType.String, false, true, false, false, 100);
			BuildMappedField(table, "CustomerCommunicationAddr_Long", "*", "CustomerCommunicationAddr", "Long", NativeType.String, false, true, false, false, 100);
			BuildMappedField(table, "LegalAddr_Id", "*", "LegalAddr", "Id", NativeType.String, false, true, false, false, 36);
			// LegalAddr lines are 2000 characters wide, while the other two addresses use 500 for
			// Line1 to Line5.
			BuildMappedField(table, "LegalAddr_Line1", "*", "LegalAddr", "Line1", NativeType.String, false, true, false, false, 2000);
			BuildMappedField(table, "LegalAddr_Line2", "*", "LegalAddr", "Line2", NativeType.String, false, true, false, false, 2000);
			BuildMappedField(table, "LegalAddr_Line3", "*", "LegalAddr", "Line3", NativeType.String, false, true, false, false, 2000);
			BuildMappedField(table, "LegalAddr_Line4", "*", "LegalAddr", "Line4", NativeType.String, false, true, false, false, 2000);
			BuildMappedField(table, "LegalAddr_Line5", "*", "LegalAddr", "Line5", NativeType.String, false, true, false, false, 2000);
			BuildMappedField(table, "LegalAddr_City", "*", "LegalAddr", "City", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "LegalAddr_Country", "*", "LegalAddr", "Country", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "LegalAddr_CountrySubDivisionCode", "*", "LegalAddr", "CountrySubDivisionCode", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "LegalAddr_PostalCode", "*", "LegalAddr", "PostalCode", NativeType.String, false, true, false, false, 31);
			BuildMappedField(table, "LegalAddr_Note", "*", "LegalAddr", "Note", NativeType.String, false, true, false, false, 2000);
			BuildMappedField(table, "LegalAddr_Lat", "*", "LegalAddr", "Lat", NativeType.String, false, true, false, false, 100);
			BuildMappedField(table, "LegalAddr_Long", "*", "LegalAddr", "Long", NativeType.String, false, true, false, false, 100);
			// The phone number is read from the FreeFormNumber attribute of PrimaryPhone, at 21
			// characters.
			BuildMappedField(table, "PrimaryPhone_FreeFormNumber", "*", "PrimaryPhone", "FreeFormNumber", NativeType.String, false, true, false, false, 21);
			BuildMappedField(table, "CompanyStartDate", "*", String.Empty, String.Empty, NativeType.Datetime, false, true, false, false, 0);
			AddNativeFieldWithUpdate(table, "EmployerId", NativeType.String, false, true, false, false, 36);
			// The month names are listed in calendar order, January first. This column is an Enum
			// with width 1000, while TxnType in DefineLinkedTxn uses width 0.
			ApiField column = BuildMappedField(table, "FiscalYearStartMonth", "*", String.Empty, String.Empty, NativeType.Enum, false, true, false, false, 1000);
			SetAllowedValues(column, "January,February,March,April,May,June,July,August,September,October,November,December");
			BuildMappedField(table, "Country", "*", String.Empty, String.Empty, NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "Email_Address", "*", "Email", "Address", NativeType.String, false, true, false, false, 100);
			// The column name ends in "Address" but the source attribute is "URI". Searching by
			// attribute will not find the column name.
			BuildMappedField(table, "WebAddr_Address", "*", "WebAddr", "URI", NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "SupportedLanguages", "*", String.Empty, String.Empty, NativeType.String, false, true, false, false, 1000);
		}
		
		/// <summary>
		/// Defines Preferences with id and metadata fields. Every column sets the second flag.
		/// Column names join the preference group and the attribute with an underscore.
		/// </summary>
		private void DefinePreferences()
		{
			ColumnInfo table = FindEntity("Preferences");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			AddIdFields(table, true);
			AddMetaDataFields(table);

			BuildMappedField(table, "AccountingInfoPrefs_TrackDepartments", "*", "AccountingInfoPrefs", "TrackDepartments", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "AccountingInfoPrefs_ClassTrackingPerTxnLine", "*", "AccountingInfoPrefs", "ClassTrackingPerTxnLine", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "AccountingInfoPrefs_ClassTrackingPerTxn", "*", "AccountingInfoPrefs", "ClassTrackingPerTxn", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "AccountingInfoPrefs_CustomerTerminology", "*", "AccountingInfoPrefs", "CustomerTerminology", NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "ProductAndServicesPrefs_ForSales", "*", "ProductAndServicesPrefs", "ForSales", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "ProductAndServicesPrefs_ForPurchase", "*", "ProductAndServicesPrefs", "ForPurchase", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "ProductAndServicesPrefs_QuantityWithPriceAndRate", "*", "ProductAndServicesPrefs", "QuantityWithPriceAndRate", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "ProductAndServicesPrefs_QuantityOnHand", "*", "ProductAndServicesPrefs", "QuantityOnHand", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_CustomTxnNumbers", "*", "SalesFormsPrefs", "CustomTxnNumbers", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_AllowDeposit", "*", "SalesFormsPrefs", "AllowDeposit", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_AllowDiscount", "*", "SalesFormsPrefs", "AllowDiscount", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_DefaultDiscountAccount", "*", "SalesFormsPrefs", "DefaultDiscountAccount", NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "SalesFormsPrefs_AllowEstimates", "*", "SalesFormsPrefs", "AllowEstimates", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_EstimateMessage", "*", "SalesFormsPrefs", "EstimateMessage", NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "SalesFormsPrefs_ETransactionEnabledStatus", "*", "SalesFormsPrefs", "ETransactionEnabledStatus", NativeType.String, false, true, false, false, 255);
			BuildMappedField(table, "SalesFormsPrefs_ETransactionAttachPDF", "*", "SalesFormsPrefs", "ETransactionAttachPDF", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_ETransactionPaymentEnabled", "*", "SalesFormsPrefs", "ETransactionPaymentEnabled", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_IPNSupportEnabled", "*", "SalesFormsPrefs", "IPNSupportEnabled", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_AllowServiceDate", "*", "SalesFormsPrefs", "AllowServiceDate", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_AllowShipping", "*", "SalesFormsPrefs", "AllowShipping", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_DefaultShippingAccount", "*", "SalesFormsPrefs", "DefaultShippingAccount", NativeType.String, false, true, false, false, 1000);
			// Reference pairs in this method end in _Id and _Name rather than RefId and RefName,
			// yet still read "value" and "name".
			BuildMappedField(table, "SalesFormsPrefs_DefaultTerms_Id", "*", "SalesFormsPrefs.DefaultTerms", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_DefaultTerms_Name", "*", "SalesFormsPrefs.DefaultTerms", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "SalesFormsPrefs_DefaultCustomerMessage", "*", "SalesFormsPrefs", "DefaultCustomerMessage", NativeType.String, false, true, false, false, 1000);
			// Email message columns read the Message attribute one level below the group. The
			// column name drops that last segment, so each message type gives one column.
			BuildMappedField(table, "EmailMessagesPrefs_InvoiceMessage", "*", "EmailMessagesPrefs.InvoiceMessage", "Message", NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "EmailMessagesPrefs_EstimateMessage", "*", "EmailMessagesPrefs.EstimateMessage", "Message", NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "EmailMessagesPrefs_SalesReceiptMessage", "*", "EmailMessagesPrefs.SalesReceiptMessage", "Message", NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "EmailMessagesPrefs_StatementMessage", "*", "EmailMessagesPrefs.StatementMessage", "Message", NativeType.String, false, true, false, false, 1000);
			BuildMappedField(table, "VendorAndPurchasesPrefs_TrackingByCustomer", "*", "VendorAndPurchasesPrefs", "TrackingByCustomer", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "VendorAndPurchasesPrefs_BillableExpenseTracking", "*", "VendorAndPurchasesPrefs", "BillableExpenseTracking", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "VendorAndPurchasesPrefs_DefaultTerms_Id", "*", "VendorAndPurchasesPrefs.DefaultTerms", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "VendorAndPurchasesPrefs_DefaultTerms_Name", "*", "VendorAndPurchasesPrefs.DefaultTerms", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "VendorAndPurchasesPrefs_DefaultMarkup", "*", "VendorAndPurchasesPrefs", "DefaultMarkup", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "TimeTrackingPrefs_UseServices", "*", "TimeTrackingPrefs", "UseServices", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "TimeTrackingPrefs_BillCustomers", "*", "TimeTrackingPrefs", "BillCustomers", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "TimeTrackingPrefs_ShowBillRateToAll", "*", "TimeTrackingPrefs", "ShowBillRateToAll", NativeType.Boolean, false, true, false, false, 0);
			// WorkWeekStartDate is mapped as a 50-character String, not as a Date.
			BuildMappedField(table, "TimeTrackingPrefs_WorkWeekStartDate", "*", "TimeTrackingPrefs", "WorkWeekStartDate", NativeType.String, false, true, false, false, 50);
			BuildMappedField(table, "TimeTrackingPrefs_MarkTimeEntriesBillable", "*", "TimeTrackingPrefs", "MarkTimeEntriesBillable", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "TaxPrefs_UsingSalesTax", "*", "TaxPrefs", "UsingSalesTax", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "CurrencyPrefs_MultiCurrencyEnabled", "*", "CurrencyPrefs", "MultiCurrencyEnabled", NativeType.Boolean, false, true, false, false, 0);
			BuildMappedField(table, "CurrencyPrefs_HomeCurrency_Id", "*", "CurrencyPrefs.HomeCurrency", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "CurrencyPrefs_HomeCurrency_Name", "*", "CurrencyPrefs.HomeCurrency", "name", NativeType.Attr, false, true, false, false, 0);
			// ReportBasis is a free String of width 50 with no allowed-value list, unlike the
			// enums elsewhere in this file.
			BuildMappedField(table, "ReportPrefs_ReportBasis", "*", "ReportPrefs", "ReportBasis", NativeType.String, false, true, false, false, 50);
			BuildMappedField(table, "ReportPrefs_CalcAgingReportFromTxnDate", "*", "ReportPrefs", "CalcAgingReportFromTxnDate", NativeType.Boolean, false, true, false, false, 0);
		}

		/// <summary>
		/// Defines LinkedTxn as a complex type. It calls neither AddIdFields nor AddMetaDataFields,
		/// so its columns are only those listed here. VendorCreditLineItem reaches it through its
		/// LinkedTxn array column.
		/// </summary>
		private void DefineLinkedTxn()
		{
			ColumnInfo table = FindEntity("LinkedTxn");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			table.IsIndexed = true;
			BuildMappedField(table, "TxnId", "*", String.Empty, String.Empty, NativeType.String, false, true, false, false, 36);
			// The enum width is 0, while DetailType uses 50. The allowed-value list on the next
			// line is its only constraint shown here.
			ApiField column = BuildMappedField(table, "TxnType", "*", String.Empty, String.Empty, NativeType.Enum, false, true, false, false, 0);
			// The list holds 36 transaction type names separated by commas without spaces. A name
			// missing here is not among the allowed values for TxnType.
			SetAllowedValues(column, "APCreditCard,ARRefundCreditCard,Bill,BillPaymentCheck,BuildAssembly,CarryOver,CashPurchase,Charge,Check,CreditMemo,Deposit,EFPLiabilityCheck,EFTBillPayment,EFTRefund,Estimate,InventoryAdjustment,InventoryTransfer,Invoice,ItemReceipt,JournalEntry,LiabilityAdjustment,Paycheck,PayrollLiabilityCheck,Purchase,PurchaseOrder,PriorPayment,ReceivePayment,RefundCheck,RefundReceipt,SalesOrder,SalesReceipt,SalesTaxPaymentCheck,Transfer,TimeActivity,VendorCredit,YTDAdjustment");
			// TxnLineId has the same 36-character width as TxnId.
			BuildMappedField(table, "TxnLineId", "*", String.Empty, String.Empty, NativeType.String, false, true, false, false, 36);
		}
		
		/// <summary>
		/// Defines TaxLine as a complex type without id or metadata fields. Only TxnId and the tax
		/// rate name set the second flag.
		/// </summary>
		private void DefineTaxLine()
		{
			ColumnInfo table = FindEntity("TaxLine");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			table.IsIndexed = true;
			BuildMappedField(table, "TxnId", "*", String.Empty, String.Empty, NativeType.String, false, true, false, false, 36);
			// Amount and DetailType use the same helper, flags and widths as in
			// VendorCreditLineItem.
			AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, false, false, false, false, 0);
			AddNativeFieldWithUpdate(table, "DetailType", NativeType.Enum, false, false, false, false, 50);

			// Detail columns read from the TaxLineDetail object. The rate reference follows the
			// usual RefId/RefName pair on TaxLineDetail.TaxRateRef.
			BuildMappedField(table, "TaxLineDetail_PercentBased", "*", "TaxLineDetail", "PercentBased", NativeType.Boolean, false, false, false, false, 0);
			BuildMappedField(table, "TaxLineDetail_NetAmountTaxable", "*", "TaxLineDetail", "NetAmountTaxable", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "TaxLineDetail_TaxInclusiveAmount", "*", "TaxLineDetail", "TaxInclusiveAmount", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "TaxLineDetail_OverrideDeltaAmount", "*", "TaxLineDetail", "OverrideDeltaAmount", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "TaxLineDetail_TaxPercent", "*", "TaxLineDetail", "TaxPercent", NativeType.Double, false, false, false, false, 0);
			BuildMappedField(table, "TaxLineDetail_TaxRateRefId", "*", "TaxLineDetail.TaxRateRef", "value", NativeType.Reference, false, false, false, false, 0);
			BuildMappedField(table, "TaxLineDetail_TaxRateRefName", "*", "TaxLineDetail.TaxRateRef", "name", NativeType.Attr, false, true, false, false, 0);
		}
		
		/// <summary>
		/// Defines BudgetDetail as a complex type without id or metadata fields. Every column sets
		/// the second flag.
		/// </summary>
		private void DefineBudgetDetail()
		{
			ColumnInfo table = FindEntity("BudgetDetail");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			table.IsIndexed = true;
			AddNativeFieldWithUpdate(table, "BudgetDate", NativeType.Date, false, true, false, false, 0);
			AddNativeFieldWithUpdate(table, "Amount", NativeType.Double, false, true, false, false, 0);
			// Four references, from AccountRef to DepartmentRef, each give an Id/Name pair. The
			// source paths sit directly under the budget detail, with no prefix object.
			BuildMappedField(table, "AccountRefId", "*", "AccountRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "AccountRefName", "*", "AccountRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "CustomerRefId", "*", "CustomerRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "CustomerRefName", "*", "CustomerRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "ClassRefId", "*", "ClassRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "ClassRefName", "*", "ClassRef", "name", NativeType.Attr, false, true, false, false, 0);
			BuildMappedField(table, "DepartmentRefId", "*", "DepartmentRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "DepartmentRefName", "*", "DepartmentRef", "name", NativeType.Attr, false, true, false, false, 0);
		}
		
		/// <summary>
		/// Defines AttachableRef as a complex type without id or metadata fields. Attachable
		/// reaches it through its AttachableRef array column. Every column sets the second flag.
		/// </summary>
		private void DefineAttachableRef()
		{
			ColumnInfo table = FindEntity("AttachableRef");
			table.IsUpdatable = false;
			table.IsInsertable = false;
			table.IsDeletable = false;
			table.IsIndexed = true;
			// The entity an attachment points to is mapped as the usual value/name pair on
			// EntityRef.
			BuildMappedField(table, "EntityRefId", "*", "EntityRef", "value", NativeType.Reference, false, true, false, false, 0);
			BuildMappedField(table, "EntityRefName", "*", "EntityRef", "name", NativeType.Attr, false, true, false, false, 0);
			AddNativeFieldWithUpdate(table, "LineInfo", NativeType.String, false, true, false, false, 0);
			// IncludeOnSend, Inactive and NoRefOnly are Booleans, so their width is 0.
			AddNativeFieldWithUpdate(table, "IncludeOnSend", NativeType.Boolean, false, true, false, false, 0);
			AddNativeFieldWithUpdate(table, "Inactive", NativeType.Boolean, false, true, false, false, 0);
			AddNativeFieldWithUpdate(table, "NoRefOnly", NativeType.Boolean, false, true, false, false, 0);
		}
	}
}

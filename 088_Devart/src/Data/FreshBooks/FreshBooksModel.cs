/*
 * Builds a fixed schema for thirteen FreshBooks entities. Each Setup*Schema method gets its table
 * through FindTable, sets the endpoint and list names and, for most tables, paging, caching or
 * edit flags. It then adds columns through the SetupColumn overloads, which all lead to the
 * nine-argument version that derives type, width, precision and flag values. SetupColumnEnum
 * attaches name/value pairs to enum-like columns. A column that points at another table carries
 * that table's name in DefaultValue, and PopulateObject later turns these names into outgoing
 * relations for a table and incoming relations from the other tables.
 */
using System;
using System.Data;
using System.Linq;
using Devart.Data;

namespace Devart.Data.FreshBooks
{
	/// <summary>
	/// Supplies SchemaObjectCache's three hooks: CreateDefinition makes entities, PopulateObjects
	/// adds the tables and their columns, and PopulateObject adds relations for one table.
	/// </summary>
	internal sealed class FreshBooksModel : SchemaObjectCache
	{
		/// <summary>
		/// The one shared model, built when the type is initialised; the constructor is private, so
		/// code outside this class cannot make another.
		/// </summary>
		public static FreshBooksModel Instance = new FreshBooksModel();

		private FreshBooksModel() : base(null)
		{
		}

		/// <summary>
		/// Factory for this cache's entities; the cast in FindTable expects a TableDefinition,
		/// which is the type returned here.
		/// </summary>
		protected override EntityDefinition CreateDefinition()
		{
			return new TableDefinition(this);
		}

		/// <summary>
		/// Each Setup*Schema method calls this once with its own table name. Those same names are
		/// the strings other columns store in DefaultValue to reference the table, so renaming a
		/// table here means changing every DefaultValue that points at it.
		/// </summary>
		internal TableDefinition FindTable(string name)
		{
			return (TableDefinition)AddObject(name);
		}

		/// <summary>
		/// Adds every table and its columns but no relations. The relations come from
		/// PopulateObject and depend only on the DefaultValue strings set in these methods.
		/// </summary>
		protected override void PopulateObjects()
		{
			SetupClientSchema();
			SetupStaffSchema();
			SetupExpenseCategorySchema();
			SetupExpenseSchema();
			SetupGatewaySchema();
			SetupInvoiceSchema();
			SetupInvoiceLineSchema();
			SetupItemSchema();
			SetupPaymentSchema();
			SetupTaxSchema();
			SetupTimeEntrySchema();
			SetupSystemSchema();
			SetupTaskSchema();
		}

		/// <summary>
		/// Runs the outgoing pass and then the incoming pass for one table. The incoming pass reads
		/// the Fields of every other table, so it finds only references in tables whose columns
		/// have already been added.
		/// </summary>
		protected override void PopulateObject(EntityDefinition table)
		{
			SetupTableRelations(this, table);
			SetupTableRelationsInverse(this, table);
		}

		#region SetupSchema

		/// <summary>
		/// Client keeps most contact and address fields as nullable strings with explicit widths;
		/// only Email, Updated and State get FilterItems.
		/// </summary>
		private void SetupClientSchema()
		{
			TableDefinition table = FindTable("Client");

			table.Endpoint = "client";
			table.EntityName = "clients";
			table.ListName = "users/clients";
			table.IsPageable = true;
			table.IsCacheable = true;
			table.SingularName = "last_activity";
			// The three-argument overload makes this an Int32 primary key: not null, not
			// filterable, not updatable, and searchable.
			SetupColumn(table, "Id", "id");
			SetupColumn(table, "Username", "username", NativeType.String, 50);
			SetupColumn(table, "BusinessPhone", "bus_phone", NativeType.String, false, false, true, 25);
			// An explicit size of 0 acts like no size at all: the column is a String, so
			// SetupColumn widens it to 255.
			SetupColumn(table, "CompanyIndustry", "company_industry", NativeType.String, false, false, true, 0);
			SetupColumn(table, "CompanySize", "company_size", NativeType.String, false, false, true, 0);
			SetupColumn(table, "CurrencyCode", "currency_code", NativeType.String, 3);
			// The flags are required=false, readOnly=false, nullable=true and filterable=true.
			// They give IsFilterable and IsUpdatable true, IsIndexed true, IsForeignKey false and
			// IsSearchable true. The FilterItem then adds an equality filter named email.
			var column = SetupColumn(table, "Email", "email", NativeType.String, false, false, true, true, 100);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "email"));
			SetupColumn(table, "Fax", "fax", NativeType.String, false, false, true, 25);
			SetupColumn(table, "HomePhone", "home_phone", NativeType.String, false, false, true, 25);
			SetupColumn(table, "MobilePhone", "mob_phone", NativeType.String, false, false, true, 25);
			SetupColumn(table, "FirstName", "fname", NativeType.String, false, false, true, 50);
			SetupColumn(table, "LastName", "lname", NativeType.String, false, false, true, 50);
			SetupColumn(table, "Language", "language", NativeType.String, 2);
			// A size of int.MaxValue gives an unbounded text column; because the size is nonzero,
			// the 255 default is not applied.
			SetupColumn(table, "Note", "note", NativeType.String, false, false, true, int.MaxValue);
			SetupColumn(table, "Organization", "organization", NativeType.String, 255);
			SetupColumn(table, "PrimaryCity", "p_city", NativeType.String, false, false, true, 50);
			SetupColumn(table, "PrimaryCode", "p_code", NativeType.String, false, false, true, 13);
			SetupColumn(table, "PrimaryCountry", "p_country", NativeType.String, false, false, true, 50);
			SetupColumn(table, "PrimaryProvince", "p_province", NativeType.String, false, false, true, 50);
			SetupColumn(table, "PrimaryStreet", "p_street", NativeType.String, false, false, true, 50);
			SetupColumn(table, "PrimaryStreet2", "p_street2", NativeType.String, false, false, true, 255);
			SetupColumn(table, "SecondaryCity", "s_city", NativeType.String, false, false, true, 50);
			SetupColumn(table, "SecondaryCode", "s_code", NativeType.String, false, false, true, 13);
			SetupColumn(table, "SecondaryCountry", "s_country", NativeType.String, false, false, true, 50);
			SetupColumn(table, "SecondaryProvince", "s_province", NativeType.String, false, false, true, 50);
			SetupColumn(table, "SecondaryStreet", "s_street", NativeType.String, false, false, true, 50);
			SetupColumn(table, "SecondaryStreet2", "s_street2", NativeType.String, false, false, true, 255);
			SetupColumn(table, "PrefersEmail", "pref_email", NativeType.Boolean, false, false, true);
			SetupColumn(table, "PrefersGmail", "pref_gmail", NativeType.Boolean, false, false, true);
			SetupColumn(table, "VatName", "vat_name", NativeType.String, false, false, true, 30);
			// The VAT number is typed as a 30-character string, as Invoice carries VATNumber.
			SetupColumn(table, "VatNumber", "vat_number", NativeType.String, false, false, true, 30);
			// Read-only and not required, so IsFilterable and IsUpdatable come out false. nullable
			// defaults to false, which makes IsIndexed false and IsForeignKey true, and the size
			// of 0 becomes 255.
			SetupColumn(table, "AccountingSystemId", "accounting_systemid", NativeType.String, false, true);
			SetupColumn(table, "NumLogins", "num_logins", NativeType.Integer, false, true);
			SetupColumn(table, "SignupDate", "signup_date", NativeType.Datetime, false, true);
			SetupColumn(table, "LastActivity", "last_activity", NativeType.String, false, true, true);
			SetupColumn(table, "LastLogin", "last_login", NativeType.Datetime, false, true, true);
			// This column is read-only but flagged filterable. IsFilterable comes out false while
			// IsSearchable is true, and the Between FilterItem carries two parameter names, one
			// for each bound.
			column = SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "updated_min", "updated_max"));
			// Enum maps to DbType.String, so the size of 8 is a string width; SetupColumnEnum then
			// attaches three name/value pairs and sets IsIdentity.
			column = SetupColumn(table, "State", "vis_state", NativeType.Enum, false, false, false, true, 8);
			SetupColumnEnum(column, "Active=0,Deleted=1,Archived=2");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vis_state"));
		}

		/// <summary>
		/// Staff gets FilterItems only on State and Email; its Updated column has no filter, which
		/// differs from Client.
		/// </summary>
		private void SetupStaffSchema()
		{
			TableDefinition table = FindTable("Staff");

			table.Endpoint = "staff";
			table.EntityName = "staff";
			table.ListName = "users/staffs";
			table.IsCacheable = true;
			table.IsPageable = true;
			SetupColumn(table, "Id", "id");
			SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true);
			ColumnDefinition column = SetupColumn(table, "State", "vis_state", NativeType.Enum, false, false, false, true, 8);
			SetupColumnEnum(column, "Active=0,Deleted=1,Archived=2");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vis_state"));

			// This is the required overload with readOnly false and width 100. required sets
			// IsAutoIncrement true and IsIndexed false, and IsFilterable is true. IsSearchable
			// stays false because no filterable argument is passed.
			column = SetupColumn(table, "Email", "email", NativeType.String, true, false, 100);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "email"));

			// SetupColumn forces IsIndexed false when required is true, so IsIndexed has to be set
			// after the call for true to stick.
			column = SetupColumn(table, "FirstName", "fname", NativeType.String, true, false, true, 50);
			column.IsIndexed = true;

			column = SetupColumn(table, "LastName", "lname", NativeType.String, true, false, true, 50);
			column.IsIndexed = true;

			SetupColumn(table, "Username", "username", NativeType.String, 50);
			SetupColumn(table, "DisplayName", "display_name", NativeType.String, false, true, true, 100);
			SetupColumn(table, "Fax", "fax", NativeType.String, false, false, true, 25);

			// SetupColumn gives every Decimal precision 18 and scale 4; setting the values
			// afterwards replaces them, here with 12 digits, 8 after the point.
			column = SetupColumn(table, "Rate", "rate", NativeType.Decimal, false, false, true);
			column.Precision = 12;
			column.Scale = 8;

			SetupColumn(table, "HomePhone", "home_phone", NativeType.String, false, false, true, 25);
			SetupColumn(table, "MobilePhone", "mob_phone", NativeType.String, false, false, true, 25);
			SetupColumn(table, "BusinessPhone", "bus_phone", NativeType.String, false, false, true, 25);
			SetupColumn(table, "Organization", "organization", NativeType.String, false, false, true, 255);
			SetupColumn(table, "Note", "note", NativeType.String, false, false, true, int.MaxValue);
			SetupColumn(table, "Language", "language", NativeType.String, 2);
			SetupColumn(table, "CurrencyCode", "currency_code", NativeType.String, false, false, true, 3);
			SetupColumn(table, "PrimaryCity", "p_city", NativeType.String, false, false, true, 50);
			SetupColumn(table, "PrimaryCode", "p_code", NativeType.String, false, false, true, 13);
			SetupColumn(table, "PrimaryCountry", "p_country", NativeType.String, false, false, true, 50);
			SetupColumn(table, "PrimaryProvince", "p_province", NativeType.String, false, false, true, 50);
			SetupColumn(table, "PrimaryStreet", "p_street", NativeType.String, false, false, true, 50);
			SetupColumn(table, "PrimaryStreet2", "p_street2", NativeType.String, false, false, true, 255);
			SetupColumn(table, "SignupDate", "signup_date", NativeType.Datetime, false, true);
			SetupColumn(table, "LastLogin", "last_login", NativeType.Datetime, false, true, true);
			SetupColumn(table, "NumLogins", "num_logins", NativeType.Integer, false, true);
			SetupColumn(table, "AccountingSystemId", "accounting_systemid", NativeType.String, false, true);
		}

		/// <summary>
		/// IsUpdatable, IsDeletable and IsSelectable are all false here, while paging stays on;
		/// Gateway and System set the same three flags.
		/// </summary>
		private void SetupExpenseCategorySchema()
		{
			TableDefinition table = FindTable("ExpenseCategory");

			table.Endpoint = "category";
			table.EntityName = "categories";
			table.ListName = "expenses/categories";
			table.IsPageable = true;
			table.IsUpdatable = false;
			table.IsDeletable = false;
			table.IsSelectable = false;

			SetupColumn(table, "Id", "id");
			SetupColumn(table, "Category", "category", NativeType.String, 255);
			var column = SetupColumn(table, "IsEditable", "is_editable", NativeType.Boolean, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "is_editable"));
			column = SetupColumn(table, "IsCogs", "is_cogs", NativeType.Boolean, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "is_cogs"));
			// ParentId references ExpenseCategory itself. The outgoing pass names the relation
			// ExpenseCategorys_ExpenseCategory, and the incoming pass adds nothing because it
			// skips a table's own columns.
			column = SetupColumn(table, "ParentId", "parentid", NativeType.Integer, false, false, true, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "parentid"));
			column.DefaultValue = "ExpenseCategory";
			column = SetupColumn(table, "State", "vis_state", NativeType.Enum, false, false, false, true, 8);
			SetupColumnEnum(column, "Active=0,Deleted=1");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vis_state"));
		}

		private void SetupExpenseSchema()
		{
			TableDefinition table = FindTable("Expense");

			table.Endpoint = "expense";
			table.EntityName = "expenses";
			table.ListName = "expenses/expenses";
			table.IsPageable = true;
			table.IsCacheable = true;
			table.SingularName = "account";
			SetupColumn(table, "Id", "id");
			var column = SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "updated_min", "updated_max"));
			// The dotted source name is split at its last dot: ColumnName becomes amount and
			// ParentPath becomes the single segment amount. Precision 12 and scale 3 then replace
			// the decimal default.
			column = SetupColumn(table, "Amount_Value", "amount.amount", NativeType.Decimal, true, false, false, true);
			column.Precision = 12;
			column.Scale = 3;
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "amount_min", "amount_max"));
			SetupColumn(table, "Amount_Code", "amount.code", NativeType.String, 3);
			column = SetupColumn(table, "Date", "date", NativeType.Date, true, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "date_min", "date_max"));
			// DefaultValue here holds a table name. The outgoing pass on Expense yields
			// Expenses_Staff, and the incoming pass on Staff yields Staff_Expenses.
			column = SetupColumn(table, "Staffid", "staffid", NativeType.Integer, true, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "staffid"));
			column.DefaultValue = "Staff";
			column = SetupColumn(table, "CategoryId", "categoryid", NativeType.Integer, true, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "categoryid"));
			column.DefaultValue = "ExpenseCategory";
			column = SetupColumn(table, "State", "vis_state", NativeType.Enum, false, false, false, true, 8);
			SetupColumnEnum(column, "Active=0,Deleted=1,Archived=2");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vis_state"));
			// The FilterItem name is passed separately from the source name, so it can differ from
			// it, as vendor_eq does from vendor here.
			column = SetupColumn(table, "Vendor", "vendor", NativeType.String, false, false, true, true, 255);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vendor_eq"));
			SetupColumn(table, "Notes", "notes", NativeType.String, false, false, true, int.MaxValue);
			// This column carries two FilterItems: an equality on clientid and a not-equal on
			// clientid_not.
			column = SetupColumn(table, "ClientId", "clientid", NativeType.Integer, false, false, true, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "clientid"));
			column.TypeInfo.AddField(new FilterItem(FilterType.NotEquals, "clientid_not"));
			column.DefaultValue = "Client";
			column = SetupColumn(table, "MarkupPercent", "markup_percent", NativeType.Decimal, false, false, true);
			column.Precision = 12;
			column.Scale = 8;
			SetupColumn(table, "TaxName1", "taxName1", NativeType.String, false, false, true, 15);
			column = SetupColumn(table, "TaxPercent1", "taxPercent1", NativeType.Decimal, false, false, true);
			column.Precision = 7;
			column.Scale = 4;
			// This splits into ColumnName amount under ParentPath taxAmount1; TaxAmount1_Code
			// below shares that parent, with ColumnName code.
			column = SetupColumn(table, "TaxAmount1_Amount", "taxAmount1.amount", NativeType.Decimal, false, false, true);
			column.Precision = 12;
			column.Scale = 8;
			SetupColumn(table, "TaxAmount1_Code", "taxAmount1.code", NativeType.String, false, false, true, 3);
			SetupColumn(table, "TaxName2", "taxName2", NativeType.String, false, false, true, 15);
			column = SetupColumn(table, "TaxPercent2", "taxPercent2", NativeType.Decimal, false, false, true);
			column.Precision = 7;
			column.Scale = 4;
			column = SetupColumn(table, "TaxAmount2_Amount", "taxAmount2.amount", NativeType.Decimal, false, false, true);
			column.Precision = 12;
			column.Scale = 8;
			SetupColumn(table, "TaxAmount2_Code", "taxAmount2.code", NativeType.String, false, false, true, 3);
			column = SetupColumn(table, "HasReceipt", "has_receipt", NativeType.Boolean, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "has_receipt"));
			// With only a type given, all four flags are false. IsFilterable and IsUpdatable come
			// out true, IsIndexed false, IsForeignKey true and IsSearchable false, and a Boolean
			// keeps Size 0.
			SetupColumn(table, "CompoundedTax", "compounded_tax", NativeType.Boolean);
			SetupColumn(table, "IsDuplicate", "isduplicate", NativeType.Boolean);
			SetupColumn(table, "TransactionId", "transactionid", NativeType.Integer, false, false, true);
			SetupColumn(table, "AccountName", "account_name", NativeType.String, false, false, true, 255);
			SetupColumn(table, "BankName", "bank_name", NativeType.String, false, false, true, 255);
			// This is a read-only enum with width 11. The list skips 3, so the stored values are
			// 0, 1, 2 and 4.
			column = SetupColumn(table, "Status", "status", NativeType.Enum, false, true, 11);
			SetupColumnEnum(column, "Internal=0,Outstanding=1,Invoiced=2,Recouped=4");
			// The relation passes use only DefaultValue, so this column still yields
			// Expenses_Invoice and Invoice_Expenses without any FilterItem.
			column = SetupColumn(table, "InvoiceId", "invoiceid", NativeType.Integer, false, false, true);
			column.DefaultValue = "Invoice";
			column = SetupColumn(table, "ProjectId", "projectid", NativeType.Integer, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "projectid"));
			column = SetupColumn(table, "ProfileId", "profileid", NativeType.Integer, false, false, true, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "profileid"));
			SetupColumn(table, "ExtSystemId", "ext_systemid", NativeType.Integer);
			SetupColumn(table, "BackgroundJobId", "background_jobid", NativeType.Integer, false, false, true);
			SetupColumn(table, "ExtInvoiceId", "ext_invoiceid", NativeType.Integer);
			column = SetupColumn(table, "AccountId", "accountid", NativeType.Integer, false, false, true, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "accountid"));
			SetupColumn(table, "AccountingSystemId", "accounting_systemid", NativeType.String, false, true);
		}

		/// <summary>
		/// Gateway is a small table of strings beneath its integer key, with the same update,
		/// delete and select flags switched off as ExpenseCategory.
		/// </summary>
		private void SetupGatewaySchema()
		{
			TableDefinition table = FindTable("Gateway");

			table.Endpoint = "gateway";
			table.EntityName = "gateways";
			table.ListName = "system/gateways";
			table.IsPageable = true;
			table.IsUpdatable = false;
			table.IsDeletable = false;
			table.IsSelectable = false;

			SetupColumn(table, "Id", "id");
			SetupColumn(table, "GatewayName", "gateway_name", NativeType.String, 255);
			SetupColumn(table, "ConnectionId", "connectionid", NativeType.String, 255);
		}

		/// <summary>
		/// Invoice has the most columns. Many read-only totals and statuses come from the response
		/// only, and several filter columns use parameter names that differ from their source
		/// names.
		/// </summary>
		private void SetupInvoiceSchema()
		{
			TableDefinition table = FindTable("Invoice");

			table.Endpoint = "invoice";
			table.EntityName = "invoices";
			table.ListName = "invoices/invoices";
			table.IsCacheable = true;
			table.IsPageable = true;

			// The key column keeps ColumnName id but gets an equality filter named invoiceid.
			var column = SetupColumn(table, "Id", "id");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "invoiceid"));

			SetupColumn(table, "Created", "created_at", NativeType.Datetime, false, true);
			column = SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "updated_min", "updated_max"));
			// Required and filterable: IsFilterable is true through required, IsAutoIncrement is
			// true, IsIndexed is false and IsSearchable is true. DefaultValue links it to Client,
			// giving Invoices_Client and Client_Invoices.
			column = SetupColumn(table, "Customerid", "customerid", NativeType.Integer, true, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "customerid"));
			column.DefaultValue = "Client";
			column = SetupColumn(table, "CreateDate", "create_date", NativeType.Date, true, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "date_min", "date_max"));
			column = SetupColumn(table, "State", "vis_state", NativeType.Enum, false, false, false, true, 8);
			SetupColumnEnum(column, "Active=0,Deleted=1");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vis_state"));
			column = SetupColumn(table, "InvoiceNumber", "invoice_number", NativeType.String, false, false, false, true, 10);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "invoice_number"));
			SetupColumn(table, "GenerationDate", "generation_date", NativeType.Date, false, false, true);
			column = SetupColumn(table, "DiscountValue", "discount_value", NativeType.Decimal);
			column.Precision = 7;
			column.Scale = 4;
			SetupColumn(table, "DiscountDescription", "discount_description", NativeType.String, false, false, true, int.MaxValue);
			SetupColumn(table, "PONumber", "po_number", NativeType.String, false, false, true, 25);
			column = SetupColumn(table, "CurrencyCode", "currency_code", NativeType.String, false, false, false, true, 3);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "currency_code"));
			SetupColumn(table, "Language", "language", NativeType.String, 2);
			SetupColumn(table, "Terms", "terms", NativeType.String, false, false, true, int.MaxValue);
			SetupColumn(table, "Notes", "notes", NativeType.String, false, false, true, int.MaxValue);
			SetupColumn(table, "Address", "address", NativeType.String, false, false, true, int.MaxValue);
			column = SetupColumn(table, "Deposit_Amount", "deposit_amount.amount", NativeType.Decimal, false, false, true);
			column.Precision = 18;
			column.Scale = 3;
			SetupColumn(table, "Deposit_Code", "deposit_amount.code", NativeType.String, false, false, true, 3);
			column = SetupColumn(table, "DepositPercentage", "deposit_percentage", NativeType.Decimal, false, false, true);
			column.Precision = 18;
			column.Scale = 3;
			SetupColumn(table, "ShowAttachments", "show_attachments", NativeType.Boolean);
			SetupColumn(table, "Street", "street", NativeType.String, false, false, true, 50);
			SetupColumn(table, "Street2", "street2", NativeType.String, false, false, true, 50);
			SetupColumn(table, "City", "city", NativeType.String, false, false, true, 50);
			SetupColumn(table, "Province", "province", NativeType.String, false, false, true, 50);
			SetupColumn(table, "Country", "country", NativeType.String, false, false, true, 50);
			SetupColumn(table, "Organization", "organization", NativeType.String, false, false, true, 255);
			SetupColumn(table, "FirstName", "fname", NativeType.String, false, false, true, 50);
			SetupColumn(table, "LastName", "lname", NativeType.String, false, false, true, 50);
			SetupColumn(table, "VATName", "vat_name", NativeType.String, false, false, true, 30);
			SetupColumn(table, "VATNumber", "vat_number", NativeType.String, false, false, true, 30);
			SetupColumn(table, "DueOffsetDays", "due_offset_days", NativeType.Integer);
			// This read-only total uses precision 18 and scale 3 instead of the default scale 4.
			// Its Between filter uses total_min and total_max.
			column = SetupColumn(table, "Amount_Value", "amount.amount", NativeType.Decimal, false, true, false, true);
			column.Precision = 18;
			column.Scale = 3;
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "total_min", "total_max"));
			SetupColumn(table, "Amount_Code", "amount.code", NativeType.String, false, true, 3);
			// The Paid, Outstanding and DiscountTotal amounts keep SetupColumn's 18/4 default.
			// Each splits into ColumnName amount under its own parent path.
			SetupColumn(table, "Paid_Amount", "paid.amount", NativeType.Decimal, false, true);
			SetupColumn(table, "Paid_Code", "paid.code", NativeType.String, false, true, 3);
			SetupColumn(table, "Outstanding_Amount", "outstanding.amount", NativeType.Decimal, false, true);
			SetupColumn(table, "Outstanding_Code", "outstanding.code", NativeType.String, false, true, 3);
			SetupColumn(table, "DiscountTotal_Amount", "discount_total.amount", NativeType.Decimal, false, true);
			SetupColumn(table, "DiscountTotal_Code", "discount_total.code", NativeType.String, false, true, 3);
			SetupColumn(table, "Description", "description", NativeType.String, false, true, true, int.MaxValue);
			SetupColumn(table, "CurrentOrganization", "current_organization", NativeType.String, false, true);
			SetupColumn(table, "DueDate", "due_date", NativeType.Date, false, true);
			SetupColumn(table, "DatePaid", "date_paid", NativeType.Date, false, true, true);
			SetupColumn(table, "Gmail", "gmail", NativeType.Boolean, false, true);
			SetupColumn(table, "Ownerid", "ownerid", NativeType.Integer, false, true);
			SetupColumn(table, "Estimateid", "estimateid", NativeType.Integer, false, true);
			SetupColumn(table, "Basecampid", "basecampid", NativeType.Integer, false, true);
			SetupColumn(table, "Sentid", "sentid", NativeType.Integer, false, true);
			// No size is given, so this Enum column, stored as DbType.String, gets width 255.
			// Names may contain spaces, as Auto Paid does; only commas and equals signs act as
			// separators.
			column = SetupColumn(table, "Status", "status", NativeType.Enum, false, true);
			SetupColumnEnum(column, "Disputed=0,Draft=1,Sent=2,Viewed=3,Paid=4,Auto Paid=5,Retry=6,Failed=7,Partial=8");
			// Parent references Invoice itself, so it gets the outgoing relation Invoices_Invoice
			// and no incoming one.
			column = SetupColumn(table, "Parent", "parent", NativeType.Integer, false, true, true, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "parentid"));
			column.DefaultValue = "Invoice";
			column = SetupColumn(table, "DisplayStatus", "display_status", NativeType.Enum, false, true);
			// Here both names and values are text, unlike the numeric Status values;
			// SetupColumnEnum stores whatever follows the equals sign.
			SetupColumnEnum(column, "Draft=draft,Created=created,Sent=sent,Viewed=viewed,Outstanding=outstanding");
			column = SetupColumn(table, "AutobillStatus", "autobill_status", NativeType.Enum, false, true, true);
			SetupColumnEnum(column, "Retry=retry,Failed=failed,Success=success");
			column = SetupColumn(table, "PaymentStatus", "payment_status", NativeType.Enum, false, true, true);
			SetupColumnEnum(column, "Unpaid=unpaid,Partial=partial,Paid=paid,Auto Paid=auto-paid");
			SetupColumn(table, "LastOrderStatus", "last_order_status", NativeType.String, false, true, true);
			SetupColumn(table, "DisputeStatus", "dispute_status", NativeType.String, false, true, true);
			column = SetupColumn(table, "DepositStatus", "deposit_status", NativeType.Enum, false, true);
			SetupColumnEnum(column, "None=none,Unpaid=unpaid,Partial=partial,Paid=paid,Converted=converted");
			SetupColumn(table, "AutoBill", "auto_bill", NativeType.Boolean, false, true);
			column = SetupColumn(table, "V3Status", "v3_status", NativeType.Enum, false, true);
			// The pieces are joined by + into one string before splitting. If a piece lost its
			// trailing comma, two entries would fuse into one token, such as
			// Autopaid=autopaidPaid=paid, which keeps Value autopaidPaid and drops the Paid entry.
			SetupColumnEnum(column, "Created=created,Draft=draft,Sent=sent,Viewed=viewed,"
				+ "Failed=failed,Retry=retry,Success=success,Autopaid=autopaid,"
				+ "Paid=paid,Partial=partial,Disputed=disputed,Resolved=resolved,"
				+ "Overdue=overdue,Deposit Partial=deposit-partial,Deposit Paid=deposit-paid,Declined=declined,Pending=pending");
			SetupColumn(table, "Accountid", "accounting_systemid", NativeType.String, false, true);
		}

		private void SetupInvoiceLineSchema()
		{
			TableDefinition table = FindTable("InvoiceLine");

			table.Endpoint = "line";
			table.EntityName = "lines";
			table.ListName = "lines";
			table.IdField = "Invoice";
			table.IsPageable = true;
			table.IsPublic = true;

			// The key is first created as Int32 and then changed to a string of width 23 with
			// Ordinal 1. These assignments must come after SetupColumn, because it sets all three.
			var column = SetupColumn(table, "Id", "id");
			column.Ordinal = 1;
			column.DbType = DbType.String;
			column.Size = 23;
			// Read-only and not required, so IsFilterable is false, while the filterable argument
			// sets IsSearchable true.
			column = SetupColumn(table, "LineId", "lineid", NativeType.Integer, false, true, false, true);
			// Required and read-only: required keeps IsFilterable true, IsUpdatable is false, and
			// IsAutoIncrement is already true. IsKey and the Invoice reference are added on top,
			// which gives Lines_Invoice and Invoice_InvoiceLines.
			column = SetupColumn(table, "InvoiceId", "invoiceid", NativeType.Integer, true, true, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "invoiceid"));
			column.IsAutoIncrement = true;
			column.IsKey = true;
			column.DefaultValue = "Invoice";
			// Name, Type, Description and the two tax names pass no size, so each of these String
			// columns gets width 255.
			SetupColumn(table, "Name", "name", NativeType.String, false, false, true);
			SetupColumn(table, "Type", "type", NativeType.String);
			SetupColumn(table, "Description", "description", NativeType.String, false, false, true);
			SetupColumn(table, "Basecampid", "basecampid", NativeType.Integer);
			SetupColumn(table, "TaxName1", "taxName1", NativeType.String, false, false, true);
			SetupColumn(table, "TaxName2", "taxName2", NativeType.String, false, false, true);
			// No Precision or Scale is set on any decimal column in this table, so each one keeps
			// SetupColumn's 18/4.
			SetupColumn(table, "Qty", "qty", NativeType.Decimal);
			SetupColumn(table, "Amount_Amount", "amount.amount", NativeType.Decimal, false, true);
			SetupColumn(table, "Amount_Code", "amount.code", NativeType.String, false, true, 3);
			SetupColumn(table, "UnitCost_Amount", "unit_cost.amount", NativeType.Decimal);
			SetupColumn(table, "UnitCost_Code", "unit_cost.code", NativeType.String, false, false, 3);
			SetupColumn(table, "Taskno", "taskno", NativeType.Integer);
			SetupColumn(table, "TaxAmount1", "taxAmount1", NativeType.Decimal);
			SetupColumn(table, "TaxAmount2", "taxAmount2", NativeType.Decimal);
			column = SetupColumn(table, "ExpenseId", "expenseid", NativeType.Integer, false, false, true);
			column.DefaultValue = "Expense";
			SetupColumn(table, "compounded_tax", "compounded_tax", NativeType.Boolean);
			SetupColumn(table, "Date", "date", NativeType.Date, false, true, true);
			SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true);
		}

		/// <summary>
		/// Item's columns resemble Task's, including two separate references to Tax.
		/// </summary>
		private void SetupItemSchema()
		{
			TableDefinition table = FindTable("Item");

			table.Endpoint = "item";
			table.EntityName = "items";
			table.ListName = "items/items";
			table.IsCacheable = true;
			table.IsPageable = true;
			// The key's source name is itemid rather than id.
			SetupColumn(table, "Id", "itemid");
			var column = SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "updated_min", "updated_max"));
			// This call uses the required overload: a required String of width 50.
			SetupColumn(table, "Name", "name", NativeType.String, true, 50);
			SetupColumn(table, "Description", "description", NativeType.String, false, false, true, int.MaxValue);
			// Precision and Scale can be set before or after the FilterItem, as long as both come
			// after SetupColumn.
			column = SetupColumn(table, "Qty", "qty", NativeType.Decimal, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "qty_min", "qty_max"));
			column.Precision = 18;
			column.Scale = 8;
			column = SetupColumn(table, "Inventory", "inventory", NativeType.Decimal, false, false, true, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "inventory_min", "inventory_max"));
			column.Precision = 12;
			column.Scale = 8;
			column = SetupColumn(table, "UnitCost_Amount", "unit_cost.amount", NativeType.Decimal, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "unit_cost_min", "unit_cost_max"));
			SetupColumn(table, "UnitCost_Code", "unit_cost.code", NativeType.String, 3);
			// Tax1 and Tax2 both point at Tax, and the suffix rule keeps their relation names
			// apart: Items_Tax_Tax1 and Items_Tax_Tax2.
			column = SetupColumn(table, "Tax1", "tax1", NativeType.Integer, false, false, true);
			column.DefaultValue = "Tax";
			column = SetupColumn(table, "Tax2", "tax2", NativeType.Integer, false, false, true);
			column.DefaultValue = "Tax";
			column = SetupColumn(table, "State", "vis_state", NativeType.Enum, false, false, false, true, 8);
			SetupColumnEnum(column, "Active=0,Deleted=1");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vis_state"));
			SetupColumn(table, "AccountingSystemId", "accounting_systemid", NativeType.String, false, true);
		}

		/// <summary>
		/// Payment mixes required, filterable columns such as InvoiceId, Date and Amount with
		/// read-only links such as ClientId.
		/// </summary>
		private void SetupPaymentSchema()
		{
			TableDefinition table = FindTable("Payment");

			table.Endpoint = "payment";
			table.EntityName = "payments";
			table.ListName = "payments/payments";
			table.IsCacheable = true;
			table.IsPageable = true;
			table.SingularName = "credit_note,order,gateway";
			SetupColumn(table, "Id", "id");
			var column = SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "updated_min", "updated_max"));
			// IsIndexed is set to true after the call because required forces it false inside
			// SetupColumn.
			column = SetupColumn(table, "InvoiceId", "invoiceid", NativeType.Integer, true, false, false, true);
			column.IsIndexed = true;
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "invoiceid"));
			column.DefaultValue = "Invoice";
			column = SetupColumn(table, "Date", "date", NativeType.Date, true, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "date_min", "date_max"));
			// This amount allows 20 digits, 3 of them after the point, overriding the 18/4
			// default.
			column = SetupColumn(table, "Amount_Value", "amount.amount", NativeType.Decimal, true, false, false, true);
			column.Precision = 20;
			column.Scale = 3;
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "amount_min", "amount_max"));
			SetupColumn(table, "Amount_Code", "amount.code", NativeType.String, false, true, 3);
			// A String column can also carry name/value pairs. SetupColumnEnum does not check the
			// type; it only sets IsIdentity and Columns. Here each name equals its value.
			column = SetupColumn(table, "Type", "type", NativeType.String, false, false, false, true, 50);
			SetupColumnEnum(column, "Check=Check,Credit=Credit,Credit Card=Credit Card,Bank Transfer=Bank Transfer,Debit=Debit,PayPal=PayPal,2Checkout=2Checkout,VISA=VISA,MASTERCARD=MASTERCARD,DISCOVER=DISCOVER,NOVA=NOVA,AMEX=AMEX,DINERS=DINERS,EUROCARD=EUROCARD,JCB=JCB,ACH=ACH");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "type"));
			column = SetupColumn(table, "State", "vis_state", NativeType.Enum, false, false, false, true, 8);
			SetupColumnEnum(column, "Active=0,Deleted=1");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vis_state"));
			SetupColumn(table, "OrderId", "orderid", NativeType.Integer, false, false, true);
			SetupColumn(table, "Note", "note", NativeType.String, false, false, true, int.MaxValue);
			column = SetupColumn(table, "FromCredit", "from_credit", NativeType.Boolean, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "from_credit"));
			// Read-only, nullable and filterable: IsFilterable and IsUpdatable are false,
			// IsIndexed true, IsForeignKey false and IsSearchable true. It references Client,
			// which also receives Client_Payments.
			column = SetupColumn(table, "ClientId", "clientid", NativeType.Integer, false, true, true, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "clientid"));
			column.DefaultValue = "Client";
			SetupColumn(table, "CreditId", "creditid", NativeType.Integer, false, true, true);
			SetupColumn(table, "OverpaymentId", "overpaymentid", NativeType.Integer, false, true, true);
			SetupColumn(table, "Gateway", "gateway", NativeType.String, false, true, true);
			SetupColumn(table, "AccountingSystemId", "accounting_systemid", NativeType.String, false, true);
		}

		/// <summary>
		/// Tax is the referenced end of the two tax columns in Item and in Task, so the incoming
		/// pass gives it four relations.
		/// </summary>
		private void SetupTaxSchema()
		{
			TableDefinition table = FindTable("Tax");

			table.Endpoint = "tax";
			table.EntityName = "taxes";
			table.ListName = "taxes/taxes";
			// Tax is the only table here whose IsCacheable is set to false.
			table.IsCacheable = false;
			table.IsPageable = true;
			SetupColumn(table, "Id", "id");
			var column = SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "updated_min", "updated_max"));
			SetupColumn(table, "Name", "name", NativeType.String, true, 15);
			// The amount allows 6 digits, 3 after the point, replacing the default.
			column = SetupColumn(table, "Amount", "amount", NativeType.Decimal);
			column.Precision = 6;
			column.Scale = 3;
			SetupColumn(table, "Number", "number", NativeType.String, false, false, true, 25);
			column = SetupColumn(table, "Compound", "compound", NativeType.Boolean, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "compound"));
			SetupColumn(table, "AccountingSystemId", "accounting_systemid", NativeType.String, false, true);
		}

		/// <summary>
		/// TimeEntry sets neither IsPageable nor IsCacheable, so both keep whatever value
		/// TableDefinition gives them.
		/// </summary>
		private void SetupTimeEntrySchema()
		{
			TableDefinition table = FindTable("TimeEntry");

			table.Endpoint = "time_entry";
			table.EntityName = "time_entries";
			// ListName contains a {0} format slot, so it needs a value substituted before it forms
			// a full path.
			table.ListName = "timetracking/business/{0}/time_entries";
			SetupColumn(table, "Id", "id");
			// The required overload sets IsAutoIncrement and IsFilterable true and IsIndexed
			// false, and leaves the width at 0.
			SetupColumn(table, "StartedAt", "started_at", NativeType.Datetime, true);
			SetupColumn(table, "Duration", "duration", NativeType.Integer, true);
			SetupColumn(table, "IsLogged", "is_logged", NativeType.Boolean, true);
			SetupColumn(table, "Billable", "billable", NativeType.Boolean);
			SetupColumn(table, "Billed", "billed", NativeType.Boolean);
			// This nullable reference to Client gets IsIndexed true and IsForeignKey false. Its
			// source name is client_id, whereas Expense and Payment use clientid.
			var column = SetupColumn(table, "ClientId", "client_id", NativeType.Integer, false, false, true);
			column.DefaultValue = "Client";
			SetupColumn(table, "Internal", "internal", NativeType.Boolean);
			SetupColumn(table, "Note", "note", NativeType.String, false, false, true, int.MaxValue);
			SetupColumn(table, "ProjectId", "project_id", NativeType.Integer, false, false, true);
			SetupColumn(table, "TaskId", "task_id", NativeType.Integer, false, false, true);
			SetupColumn(table, "Active", "active", NativeType.Boolean, false, false, true);
			// This read-only nullable value sits under a nested object: ColumnName id and
			// ParentPath timer.
			SetupColumn(table, "Timer_Id", "timer.id", NativeType.Integer, false, true, true);
			SetupColumn(table, "Timer_IsRunning", "timer.is_running", NativeType.Boolean, false, true, true);
		}

		/// <summary>
		/// Every column after Id is read-only and nullable. Each one therefore gets IsFilterable
		/// and IsUpdatable false, IsIndexed true and IsForeignKey false, and String columns get
		/// width 255.
		/// </summary>
		private void SetupSystemSchema()
		{
			TableDefinition table = FindTable("System");

			table.Endpoint = "system";
			table.EntityName = "systems";
			table.ListName = "systems/systems";
			table.IsUpdatable = false;
			table.IsDeletable = false;
			table.IsSelectable = false;
			table.IsPageable = true;

			SetupColumn(table, "Id", "id");
			SetupColumn(table, "Code", "code", NativeType.String, false, true, true);
			SetupColumn(table, "DiscountId", "discountid", NativeType.String, false, true, true);
			SetupColumn(table, "Ip", "ip", NativeType.String, false, true, true);
			SetupColumn(table, "TestSystem", "test_system", NativeType.String, false, true, true);
			SetupColumn(table, "PaymentFrequency", "payment_frequency", NativeType.Integer, false, true, true);
			SetupColumn(table, "Street", "street", NativeType.String, false, true, true);
			SetupColumn(table, "AutoBill", "auto_bill", NativeType.Integer, false, true, true);
			SetupColumn(table, "City", "city", NativeType.String, false, true, true);
			SetupColumn(table, "InfoEmail", "info_email", NativeType.String, false, true, true);
			SetupColumn(table, "Dst", "dst", NativeType.Boolean, false, true, true);
			// This splits into ColumnName amount under ParentPath gst_amount, with the matching
			// code column below.
			SetupColumn(table, "GstAmoun_Value", "gst_amount.amount", NativeType.Decimal, false, true, true);
			SetupColumn(table, "GstAmoun_Code", "gst_amount.code", NativeType.String, false, true, true, 3);
			SetupColumn(table, "MobPhone", "mob_phone", NativeType.String, false, true, true);
			SetupColumn(table, "ModernSystem", "modern_system", NativeType.Boolean, false, true, true);
			SetupColumn(table, "HeardAboutUsVia", "heard_about_us_via", NativeType.String, false, true, true);
			SetupColumn(table, "PaymentAmount_Value", "payment_amount.amount", NativeType.Decimal, false, true, true);
			SetupColumn(table, "PaymentAmount_Code", "payment_amount.code", NativeType.String, false, true, true, 3);
			SetupColumn(table, "Salutation", "salutation", NativeType.String, false, true, true);
			SetupColumn(table, "ReferringUrl", "referring_url", NativeType.String, false, true, true);
			SetupColumn(table, "Email", "email", NativeType.String, false, true, true);
			SetupColumn(table, "ReferralId", "referralid", NativeType.String, false, true, true);
			SetupColumn(table, "Province", "province", NativeType.String, false, true, true);
			SetupColumn(table, "Fax", "fax", NativeType.String, false, true, true);
			SetupColumn(table, "MasterlockBilling", "masterlock_billing", NativeType.Boolean, false, true, true);
			SetupColumn(table, "Street2", "street2", NativeType.String, false, true, true);
			SetupColumn(table, "Date", "date", NativeType.Date, false, true, true);
			SetupColumn(table, "Active", "active", NativeType.String, false, true, true);
			SetupColumn(table, "BusinessType", "business_type", NativeType.String, false, true, true);
			SetupColumn(table, "BusPhone", "bus_phone", NativeType.String, false, true, true);
			SetupColumn(table, "Name", "name", NativeType.String, false, true, true);
			SetupColumn(table, "Country", "country", NativeType.String, false, true, true);
			SetupColumn(table, "LandingUrl", "landing_url", NativeType.String, false, true, true);
			SetupColumn(table, "SplitToken", "split_token", NativeType.String, false, true, true);
			SetupColumn(table, "BillingStatus", "billing_status", NativeType.String, false, true, true);
			SetupColumn(table, "CurrencyCode", "currency_code", NativeType.String, false, true, true);
			SetupColumn(table, "AccountId", "accountid", NativeType.String, false, true, true);
		}


		/// <summary>
		/// Task mirrors Item's pattern: an Updated range filter, a nested rate amount and two Tax
		/// references.
		/// </summary>
		private void SetupTaskSchema()
		{
			TableDefinition table = FindTable("Task");

			table.Endpoint = "task";
			table.EntityName = "tasks";
			table.ListName = "projects/tasks";
			table.IsPageable = true;
			table.IsCacheable = true;

			SetupColumn(table, "Id", "id");
			var column = SetupColumn(table, "Updated", "updated", NativeType.Datetime, false, true, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "updated_min", "updated_max"));
			// This call uses the nullable overload: required, not read-only, not nullable, width
			// 50.
			SetupColumn(table, "Name", "name", NativeType.String, true, false, false, 50);
			SetupColumn(table, "Description", "description", NativeType.String, false, false, true, int.MaxValue);
			// Precision and scale 12/8 replace the default before the range filter on rate_min and
			// rate_max is added.
			column = SetupColumn(table, "Rate_Amount", "rate.amount", NativeType.Decimal, false, false, false, true);
			column.Precision = 12;
			column.Scale = 8;
			column.TypeInfo.AddField(new FilterItem(FilterType.Between, "rate_min", "rate_max"));
			SetupColumn(table, "Rate_Code", "rate.code", NativeType.String, false, false, false, 3);
			column = SetupColumn(table, "Billable", "billable", NativeType.Boolean, false, false, false, true);
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "billable"));
			// Task also has two columns referencing Tax. The suffix rule in the relation builders
			// applies to the Task/Tax pair as well as the Item/Tax pair.
			column = SetupColumn(table, "Tax1", "tax1", NativeType.Integer, false, false, true);
			column.DefaultValue = "Tax";
			column = SetupColumn(table, "Tax2", "tax2", NativeType.Integer, false, false, true);
			column.DefaultValue = "Tax";
			column = SetupColumn(table, "State", "vis_state", NativeType.Enum, false, false, false, true, 8);
			SetupColumnEnum(column, "Active=0,Deleted=1");
			column.TypeInfo.AddField(new FilterItem(FilterType.Equals, "vis_state"));
		}
		#endregion

		#region Support Functions
		/// <summary>
		/// This is the key-column form. The source name is stored as given, without dot splitting,
		/// and the column is Int32, primary key and not null. Callers that need another key type,
		/// as InvoiceLine does, change DbType and Size after the call.
		/// </summary>
		private ColumnDefinition SetupColumn(TableDefinition table, string name, string sourceName)
		{
			ColumnDefinition column = (ColumnDefinition)table.AddField(name);
			column.ColumnName = sourceName;
			column.Ordinal = 5;
			column.DbType = GetColumnType(NativeType.Integer);
			column.IsPrimaryKey = true;
			column.IsNotNull = true;
			column.IsFilterable = false;
			column.IsUpdatable = false;
			column.IsSystem = false;
			column.IsAutoIncrement = false;
			column.IsIndexed = false;
			column.IsSearchable = true;
			return column;
		}

		/// <summary>
		/// Each shorter overload forwards to the nine-argument one with the omitted flags false. C#
		/// picks the overload by how many bools come before the size, so (String, true, 50) means
		/// required with width 50.
		/// </summary>
		private ColumnDefinition SetupColumn(TableDefinition table, string name, string sourceName, NativeType sourceType, int size = 0)
		{
			return SetupColumn(table, name, sourceName, sourceType, false, false, false, false, size);
		}

		/// <summary>
		/// Sets only required; readOnly, nullable and filterable stay false.
		/// </summary>
		private ColumnDefinition SetupColumn(TableDefinition table, string name, string sourceName, NativeType sourceType, bool required, int size = 0)
		{
			return SetupColumn(table, name, sourceName, sourceType, required, false, false, false, size);
		}

		/// <summary>
		/// Sets required and readOnly; a read-only column that is not required ends up neither
		/// filterable nor updatable.
		/// </summary>
		private ColumnDefinition SetupColumn(TableDefinition table, string name, string sourceName, NativeType sourceType, bool required, bool readOnly, int size = 0)
		{
			return SetupColumn(table, name, sourceName, sourceType, required, readOnly, false, false, size);
		}

		/// <summary>
		/// Adds nullable, which decides IsIndexed and IsForeignKey whenever required is false.
		/// </summary>
		private ColumnDefinition SetupColumn(TableDefinition table, string name, string sourceName, NativeType sourceType, bool required, bool readOnly, bool nullable, int size = 0)
		{
			return SetupColumn(table, name, sourceName, sourceType, required, readOnly, nullable, false, size);
		}

		/// <summary>
		/// Derives every column property from four flags and a size. No flag combination is
		/// rejected, and the caller may override any property after the call returns.
		/// </summary>
		private ColumnDefinition SetupColumn(TableDefinition table, string name, string sourceName, NativeType sourceType, bool required, bool readOnly, bool nullable, bool filterable, int size = 0)
		{
			ColumnDefinition column = (ColumnDefinition)table.AddField(name);

			// A dotted source name is split at its last dot. timer.is_running gives ColumnName
			// is_running and ParentPath timer; a.b.c would give c and the path a, b.
			if (sourceName.IndexOf('.') == -1)
				column.ColumnName = sourceName;
			else
			{
				column.ColumnName = sourceName.Substring(sourceName.LastIndexOf('.') + 1);
				column.ParentPath = sourceName.Substring(0, sourceName.LastIndexOf('.')).Split(new char[] { '.' });
			}
			// Ordinal holds the numeric value of the NativeType.
			column.Ordinal = (int)sourceType;
			column.DbType = GetColumnType(sourceType);
			// required overrides readOnly for IsFilterable: readOnly true with required false
			// gives false, and every other pair gives true.
			column.IsFilterable = !readOnly || required;
			column.IsUpdatable = !readOnly;
			column.IsAutoIncrement = required;
			// When required is true, IsIndexed is forced false and IsForeignKey is not assigned.
			// Otherwise both follow nullable: nullable true gives IsIndexed true and IsForeignKey
			// false.
			if (required)
				column.IsIndexed = false;
			else
			{
				column.IsIndexed = nullable;
				column.IsForeignKey = !nullable;
			}
			// IsSearchable takes the filterable argument, independent of the IsFilterable value
			// above.
			column.IsSearchable = filterable;
			column.IsSystem = false;
			column.Size = size;

			// Any column mapped to DbType.String, including Enum and Array, gets width 255 when
			// its size is 0. A Decimal always gets 18/4 here, which callers replace afterwards as
			// needed. Other types keep the given size.
			if (column.Size == 0 && column.DbType == DbType.String)
				column.Size = 255;
			else if (column.DbType == DbType.Decimal)
			{
				column.Precision = 18;
				column.Scale = 4;
			}
			return column;
		}

		/// <summary>
		/// Adds one relation per column of this table that names another table in DefaultValue.
		/// </summary>
		private void SetupTableRelations(SchemaObjectCache model, EntityDefinition table)
		{
			// A non-empty DefaultValue marks a column as a reference and holds the name of the
			// referenced table.
			var parentColumns = table.Fields.Where(field => !string.IsNullOrEmpty(((ColumnDefinition)field).DefaultValue));
			foreach (ColumnDefinition parentColumn in parentColumns)
			{
				// Looks up the referenced entity by that name; its Name feeds both the relation
				// name and ParentColumn.
				ISchemaProvider itable = model.GetColumn(parentColumn.DefaultValue);
				string str2 = "";
				// Gives Item and Task a suffix for Tax, such as _Tax1. Every other pair gets none;
				// Expense.Staffid, for example, yields Expenses_Staff.
				if (((table.Name == "Item") || (table.Name == "Task")) && (itable.Name == "Tax"))
					str2 = "_" + parentColumn.Name;

				// The relation is named after this table plus s, the referenced name and the
				// suffix. ReferencedTable holds the referencing column, ParentColumn the
				// referenced name, and ReferencedColumn the literal Id.
				ForeignKeyInfo relation = table.AddUniqueKey(string.Format("{0}s_{1}{2}", table.Name, itable.Name, str2));
				relation.ReferencedTable = parentColumn;
				relation.ParentColumn = itable.Name;
				relation.ReferencedColumn = "Id";
			}
		}

		/// <summary>
		/// Adds one relation per column elsewhere in the model that names this table.
		/// </summary>
		private void SetupTableRelationsInverse(SchemaObjectCache model, EntityDefinition table)
		{
			// Scans every entity in the model, so the result depends on the other tables already
			// having their columns.
			foreach (ISchemaProvider itable in model.GetNames())
			{
				// Self-references such as Invoice.Parent and ExpenseCategory.ParentId are skipped
				// here, so they get only the outgoing relation.
				if (itable.Name == table.Name)
					continue;
				// Matches DefaultValue exactly and case-sensitively against this table's name; a
				// null DefaultValue never matches.
				var columns = itable.Fields.Where(field => ((ColumnDefinition)field).DefaultValue == table.Name);
				foreach (var column in columns)
				{
					string str2 = "";
					// Mirrors the outgoing suffix rule: Tax receives Tax_Items_Tax1,
					// Tax_Items_Tax2, Tax_Tasks_Tax1 and Tax_Tasks_Tax2.
					if ((table.Name == "Tax") && ((itable.Name == "Item") || (itable.Name == "Task")))
						str2 = "_" + column.Name;
					// Client, for example, receives Client_Expenses, Client_Invoices,
					// Client_Payments and Client_TimeEntrys. ReferencedTable comes from
					// GetTable("Id") on this table, ParentColumn is the other table's name, and
					// ReferencedColumn is the referencing column's name.
					ForeignKeyInfo relation = table.AddIndex(string.Format("{0}_{1}s{2}", table.Name, itable.Name, str2));
					relation.ReferencedTable = table.GetTable("Id");
					relation.ParentColumn = itable.Name;
					relation.ReferencedColumn = column.Name;
				}
			}
		}

		/// <summary>
		/// Turns a comma-separated list of Name=Value entries into NamedValue pairs on the column.
		/// </summary>
		private void SetupColumnEnum(Devart.Data.ColumnDefinition column, string enumInfo)
		{
			// Empty entries are dropped, so doubled or trailing commas add nothing; if no entries
			// remain, the column is left as it was.
			var enumValues = enumInfo.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (enumValues.Length > 0)
			{
				NamedValue[] values = new NamedValue[enumValues.Length];
				for (int i = 0; i < enumValues.Length; i++)
				{
					// Each entry must contain '=': Name is the text before the first one and Value
					// the text up to the next. Auto Paid=5, for example, gives Name Auto Paid and
					// Value 5.
					var enumValue = enumValues[i].Split('=');
					values[i] = new NamedValue();
					values[i].Name = enumValue[0];
					values[i].Value = enumValue[1];
				}
				// IsIdentity is set only when at least one pair was built, and Columns receives
				// the pairs in input order.
				column.IsIdentity = true;
				column.Columns = values;
			}
		}

		/// <summary>
		/// Array and Enum both map to DbType.String and share its 255 width default. Any NativeType
		/// not listed throws NotSupportedException out of SetupColumn.
		/// </summary>
		private DbType GetColumnType(NativeType sourceType)
		{
			switch (sourceType)
			{
				case NativeType.String:
					return DbType.String;
				case NativeType.Boolean:
					return DbType.Boolean;
				case NativeType.Date:
					return DbType.Date;
				case NativeType.Datetime:
					return DbType.DateTime;
				case NativeType.Integer:
					return DbType.Int32;
				case NativeType.Decimal:
					return DbType.Decimal;
				case NativeType.Array:
					return DbType.String;
				case NativeType.Enum:
					return DbType.String;
			}
			throw new NotSupportedException(string.Format("Unexpected Native FreshBooks type '{0}'.", sourceType));
		}

		#endregion
	}
}

/*
 * Builds and caches the schema of a Zoho CRM connection, extending SchemaObjectCache.
 * PopulateObjects gets the module list from the settings/modules endpoint and adds one table per
 * usable module. It then adds built-in tables: Users, Roles, Profiles, the angle-bracketed tables
 * with fixed columns, one product-detail table per order-like module, and per-module attachment
 * and note tables. PopulateObject later fills one table's columns, either from a fixed builder or
 * from the settings/fields endpoint, and AddRelations then adds the forward relations and the
 * reverse index relations between modules. Every column goes through AddColumn, which maps the
 * Zoho native type to a DbType with ToDbType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using Newtonsoft.Json.Linq;
using Devart.Data;

namespace Devart.Data.Zoho
{
	internal sealed partial class ZohoSchemaLoader: SchemaObjectCache
	{
		/// <summary>
		/// Runs every metadata request made by this loader; PopulateObjects also reads its
		/// connection settings to choose how custom modules are named.
		/// </summary>
		private ZohoConnection connection;

		private ZohoSessionContext sessionContext;

		/// <summary>
		/// Maps each standard plural module name to its singular form. PopulateObjects uses it to
		/// name the derived tables, e.g. "Leads" gives "LeadAttachments" and "LeadNotes".
		/// AddRelations uses the keys to decide which tables link to the shared and derived
		/// attachment and note tables. A new entry adds two more derived tables whenever that
		/// module comes back from the server.
		/// </summary>
		private static Dictionary<string, string> moduleSingularNames = new Dictionary<string, string>()
		{
			{ "Leads", "Lead" },
			{ "Accounts", "Account" },
			{ "Activities", "Activity" },
			{ "Calls", "Call" },
			{ "Campaigns", "Campaign" },
			{ "Cases", "Case" },
			{ "Contacts", "Contact" },
			{ "Deals", "Deal" },
			{ "Events", "Event" },
			{ "Invoices", "Invoice" },
			{ "PriceBooks", "PriceBook" },
			{ "Products", "Product" },
			{ "PurchaseOrders", "PurchaseOrder" },
			{ "Quotes", "Quote" },
			{ "SalesOrders", "SalesOrder" },
			{ "Solutions", "Solution" },
			{ "Tasks", "Task" },
			{ "Vendors", "Vendor" }
		};

		/// <summary>
		/// Module names mapped to arrays of field labels, written in the same spaced form this
		/// loader uses for column names, such as "Last Name"; Deals and Events list three labels
		/// each.
		/// </summary>
		private static Dictionary<string, string[]> requiredInsertFields = new Dictionary<string, string[]>()
		{
			{ "Accounts", new string[]{ "Account Name" } },
			{ "Invoices", new string[]{ "Product Details" } },
			{ "PurchaseOrders", new string[]{ "Product Details" } },
			{ "SalesOrders", new string[]{ "Product Details" } },
			{ "Contacts", new string[]{ "Last Name" } },
			{ "Calls", new string[]{ "Call Type", "Subject" } },
			{ "Tasks", new string[]{ "Subject" } },
			{ "Events", new string[]{ "Title", "From", "To" } },
			{ "Activities", new string[]{ "Subject", "Activity Type" } },
			{ "Campaigns", new string[]{ "Campaign Name" } },
			{ "Cases", new string[]{ "Case Origin", "Subject" } },
			{ "Deals", new string[]{ "Potential Name", "Closing Date", "Stage" } },
			{ "Leads", new string[]{ "Last Name" } },
			{ "Notes", new string[]{ "Parent", "Parent$Type" } },
			{ "PriceBooks", new string[]{ "Price Book Name", "Pricing Details" } },
			{ "Products", new string[]{ "Product Name" } },
			{ "Quotes", new string[]{ "Subject" } },
			{ "Solutions", new string[]{ "Solution Title" } },
			{ "Vendors", new string[]{ "Vendor Name" } }
		};

		/// <summary>
		/// Same shape as requiredInsertFields; Contacts is the only key.
		/// </summary>
		private static Dictionary<string, string[]> requiredUpdateFields = new Dictionary<string, string[]>()
		{
			{ "Contacts", new string[]{ "Last Name" } }
		};

		/// <summary>
		/// Keyed by module name like requiredInsertFields, plus a "*" key whose list holds Created
		/// By, Modified By, Created Time, Modified Time and Tag.
		/// </summary>
		private static Dictionary<string, string[]> readOnlyInsertFields = new Dictionary<string, string[]>()
		{
			{ "*", new string[]{ "Created By", "Modified By", "Created Time", "Modified Time", "Tag" } },
			{ "Accounts", new string[]{ "Last Activity Time", "Account Image" } },
			{ "Cases", new string[]{ "No. of comments" } },
			{ "Contacts", new string[]{ "Full Name", "Contact Image" } },
			{ "Deals", new string[]{ "Lead Conversion Time", "Sales Cycle Duration", "Overall Sales Duration" } },
			{ "Tasks", new string[]{ "Closed Time" } },
			{ "Leads", new string[]{ "Full Name", "Last Activity Time", "Lead Image" } },
			{ "Quotes", new string[]{ "Quote Number", "Sub Total", "Grand Total" } },
			{ "Solutions", new string[]{ "Solution Number", "No. of comments" } },
			{ "Vendors", new string[]{ "Vendor Image" } },
			{ "Products", new string[]{ "Product Image" } }
		};

		/// <summary>
		/// Holds the same keys and label lists as readOnlyInsertFields, entry for entry, as
		/// separate array instances.
		/// </summary>
		private static Dictionary<string, string[]> readOnlyUpdateFields = new Dictionary<string, string[]>()
		{
			{ "*", new string[]{ "Created By", "Modified By", "Created Time", "Modified Time", "Tag" } },
			{ "Accounts", new string[]{ "Last Activity Time", "Account Image" } },
			{ "Cases", new string[]{ "No. of comments" } },
			{ "Contacts", new string[]{ "Full Name", "Contact Image" } },
			{ "Deals", new string[]{ "Lead Conversion Time", "Sales Cycle Duration", "Overall Sales Duration" } },
			{ "Tasks", new string[]{ "Closed Time" } },
			{ "Leads", new string[]{ "Full Name", "Last Activity Time", "Lead Image" } },
			{ "Quotes", new string[]{ "Quote Number", "Sub Total", "Grand Total" } },
			{ "Solutions", new string[]{ "Solution Number", "No. of comments" } },
			{ "Vendors", new string[]{ "Vendor Image" } },
			{ "Products", new string[]{ "Product Image" } }
		};

		/// <summary>
		/// Nested map from module name to field label to value; only Cases has an entry, giving
		/// Status the value "New".
		/// </summary>
		private static Dictionary<string, Dictionary<string, string>> defaultValues = new Dictionary<string, Dictionary<string, string>>()
		{
			{ "Cases", new Dictionary<string, string>(){ { "Status", "New" } } }
		};

		/// <summary>
		/// Passes the name mapper to SchemaObjectCache and keeps the connection and session context
		/// for the loader's lifetime.
		/// </summary>
		internal ZohoSchemaLoader(ZohoConnection connection, INameMapper source, ZohoSessionContext sessionContext): base(source)
		{
			this.sessionContext = sessionContext;
			this.connection = connection;
		}

		/// <summary>
		/// Each definition made for this cache is a TableMetadata tied to this loader; the casts to
		/// TableMetadata throughout this class expect that type.
		/// </summary>
		protected override EntityDefinition CreateDefinition()
		{
			return new TableMetadata(this);
		}

		/// <summary>
		/// Registers a table under name and records the API module it reads from. parentModule and
		/// parentColumn stay null for a top-level module and are set for a child table that belongs
		/// to one parent module.
		/// </summary>
		internal TableMetadata AddModule(string name, string apiName, string parentModule = null, string parentColumn = null)
		{
			TableMetadata table = (TableMetadata)base.AddObject(name);

			table.ApiName = apiName;
			table.ParentModule = parentModule;
			table.ParentColumn = parentColumn;
			return table;
		}

		/// <summary>
		/// Works like AddModule, but also turns insert, update and delete off and passes true to d.
		/// PopulateObjects uses it for the per-module attachment and note tables.
		/// </summary>
		internal TableMetadata AddReadOnlyModule(string name, string apiName, string parentModule = null, string parentColumn = null)
		{
			TableMetadata table = (TableMetadata)base.AddObject(name);
			table.d(true);
			table.IsInsertable = false;
			table.IsUpdatable = false;
			table.IsDeletable = false;
			table.ApiName = apiName;
			table.ParentModule = parentModule;
			table.ParentColumn = parentColumn;
			return table;
		}

		/// <summary>
		/// Builds the table list without columns. One GET to settings/modules supplies the server's
		/// modules first. Built-in tables are added afterwards, and only when they are missing, and
		/// derived tables only when their parent module exists, so this order must be kept.
		/// </summary>
		protected override void PopulateObjects()
		{
			// These modules are skipped even when the server reports them as API-supported.
			string[] excludedModules = new string[2]
			{
				"Actions Performed",
				"Visits"
			};
			ZohoJsonValueConverter request = new ZohoJsonValueConverter("GET");
			request.RequestBuilder.AppendText("settings/modules");
			// With a null response only the built-in tables below are made; the later Contains
			// checks then find no server modules, so no product-detail, attachment or note tables
			// are added either.
			JToken response = connection.ExecuteRequest(request, null);

			if (response != null)
			{
				foreach (JToken module in (IEnumerable<JToken>)response["modules"])
				{
					// module_name is read before the filter, so the exclusion list compares
					// against module_name, not against the plural label that may become the table
					// name.
					string moduleName = (string)(module["module_name"]);

					if ((bool)(module["api_supported"]) && !Enumerable.Contains<string>((IEnumerable<string>)excludedModules, moduleName))
					{
						bool isCustom = string.Equals((string)(module["generated_type"]), "custom");
						// A custom module is named by its plural_label when the connection
						// settings' e() returns true; every other module keeps module_name.
						// Example: a custom module with module_name "CustomModule1" and
						// plural_label "Projects" becomes the table "Projects" in that case, and
						// "CustomModule1" otherwise.
						TableMetadata table = (TableMetadata)base.AddObject(!(isCustom && connection.GetConnectionSettings().e()) ? moduleName : (string)(module["plural_label"]));
						// ApiName keeps the server's api_name whatever table name was chosen, so
						// requests for fields use api_name, not the display name.
						table.ApiName = (string)(module["api_name"]);
						table.IsCustom = isCustom;
						// The server's creatable flag is forced to false for the Attachments and
						// Activities API names, and editable is forced to false for Activities
						// only; deletable is taken as reported.
						table.IsInsertable = table.ApiName != "Attachments" && table.ApiName != "Activities" && (bool)(module["creatable"]);
						table.IsUpdatable = table.ApiName != "Activities" && (bool)(module["editable"]);
						table.IsDeletable = (bool)(module["deletable"]);
					}
				}
			}

			// Users, Roles and Profiles are added with fixed settings only when the server list
			// did not already produce a table of that name. PopulateObject then fills their
			// columns from AddUserColumns, AddRoleColumns and AddProfileColumns.
			if (!this.Contains("Users"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("Users");
				table.a("users");
				table.b(false);
				table.a(false);
				table.e("users");
			}

			if (!this.Contains("Roles"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("Roles");
				table.a("roles");
				table.b(false);
				table.a(false);
				table.e("roles");
				table.b("settings");
			}

			if (!this.Contains("Profiles"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("Profiles");
				table.a("profiles");
				table.b(false);
				table.a(false);
				table.e("profiles");
				table.b("settings");
			}

			// The angle-bracketed tables get their columns from the fixed builders AddTagColumns,
			// AddParticipantColumns, AddCommentColumns, AddPricingDetailColumns and
			// AddProductDetailColumns; each gets j(true) here.
			if (!this.Contains("<>Tags"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("<>Tags");
				table.j(true);
			}

			if (!this.Contains("<>Participants"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("<>Participants");
				table.j(true);
			}

			if (!this.Contains("<>Comments"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("<>Comments");
				table.j(true);
			}

			if (!this.Contains("<>PricingDetails"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("<>PricingDetails");
				table.j(true);
			}

			if (!this.Contains("<>ProductDetails"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("<>ProductDetails");
				table.j(true);
			}

			// One product-detail table is added for each order-like module that came back from the
			// server. The string passed to a is not always the module name, e.g. "Purchase_Orders"
			// for PurchaseOrderProductDetails and "Sales_Orders" for SalesOrderProductDetails.
			if (this.Contains("Invoices"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("InvoiceProductDetails");
				table.a("Invoices");
				table.h(false);
			}

			if (this.Contains("PurchaseOrders"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("PurchaseOrderProductDetails");
				table.a("Purchase_Orders");
				table.h(false);
			}

			if (this.Contains("Quotes"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("QuoteProductDetails");
				table.a("Quotes");
				table.h(false);
			}

			if (this.Contains("SalesOrders"))
			{
				TableMetadata table = (TableMetadata)base.AddDefaultObject("SalesOrderProductDetails");
				table.a("Sales_Orders");
				table.h(false);
			}

			// For every singular-name module present, two read-only child tables are added. For
			// example "Deals" yields "DealAttachments" and "DealNotes", with ApiName "Attachments"
			// or "Notes", ParentModule "Deals" and ParentColumn "Parent". A module the server did
			// not return gets neither table.
			foreach (KeyValuePair<string, string> entry in moduleSingularNames)
			{
				if (!this.Contains(entry.Key))
					continue;

				// The same b(false) follows each AddReadOnlyModule call, so both derived tables of
				// a module end up configured alike.
				TableMetadata table = this.AddReadOnlyModule(entry.Value + "Attachments", "Attachments", entry.Key, "Parent");
				table.b(false);
				table = this.AddReadOnlyModule(entry.Value + "Notes", "Notes", entry.Key, "Parent");
				table.b(false);
			}
		}

		/// <summary>
		/// Loads the columns and relations of one table and returns at once when the table already
		/// has fields, so a filled table is not fetched again. Built-in tables use fixed builders.
		/// Derived attachment and note tables reuse the field list of the shared Attachments or
		/// Notes module. Every other table gets its own settings/fields request.
		/// </summary>
		protected override void PopulateObject(EntityDefinition table)
		{
			if (table.Fields.Count == 0)
			{
				ZohoJsonValueConverter request;
				JToken response;

				// The name-based cases and the derived-table branch run only when bpk() is false;
				// when it is true, control goes straight to the generic fields request.
				if (!((TableMetadata)table).bpk())
				{
					switch (table.Name)
					{
						case "Users":
							this.AddUserColumns((TableMetadata)table);
							return;
						case "Roles":
							this.AddRoleColumns((TableMetadata)table);
							return;
						case "Profiles":
							this.AddProfileColumns((TableMetadata)table);
							return;
						// Product-detail tables share the columns of <>ProductDetails and add one
						// link column to the owning record, e.g. invoice_id here. A relation then
						// joins that column to the Id of the parent module.
						case "InvoiceProductDetails":
							this.AddProductDetailColumns((TableMetadata)table);
							// The link column uses the default FilterOperations.a, so AddColumn
							// does not mark it filterable.
							ColumnDefinition invoiceColumn = this.AddColumn((TableMetadata)table, "Invoice", "invoice_id", ZohoNativeType.LongInteger, 120, FilterOperations.a, false);
							// Unlike most relations in this class, these parent links leave
							// CascadeUpdate unset.
							ForeignKeyInfo invoiceRelation = table.AddUniqueKey(table.Name + "_Invoice");
							invoiceRelation.ReferencedTable = (ColumnDefinition)invoiceColumn;
							invoiceRelation.ParentColumn = "Invoices";
							invoiceRelation.ReferencedColumn = "Id";
							return;
						case "PurchaseOrderProductDetails":
							this.AddProductDetailColumns((TableMetadata)table);
							ColumnDefinition purchaseOrderColumn = this.AddColumn((TableMetadata)table, "Purchase Order", "purchaseorder_id", ZohoNativeType.LongInteger, 120, FilterOperations.a, false);
							ForeignKeyInfo purchaseOrderRelation = table.AddUniqueKey(table.Name + "_PurchaseOrder");
							purchaseOrderRelation.ReferencedTable = (ColumnDefinition)purchaseOrderColumn;
							purchaseOrderRelation.ParentColumn = "PurchaseOrders";
							purchaseOrderRelation.ReferencedColumn = "Id";
							return;
						case "QuoteProductDetails":
							this.AddProductDetailColumns((TableMetadata)table);
							ColumnDefinition quoteColumn = this.AddColumn((TableMetadata)table, "Quote", "quote_id", ZohoNativeType.LongInteger, 120, FilterOperations.a, false);
							ForeignKeyInfo quoteRelation = table.AddUniqueKey(table.Name + "_Quote");
							quoteRelation.ReferencedTable = (ColumnDefinition)quoteColumn;
							quoteRelation.ParentColumn = "Quotes";
							quoteRelation.ReferencedColumn = "Id";
							return;
						case "SalesOrderProductDetails":
							this.AddProductDetailColumns((TableMetadata)table);
							ColumnDefinition salesOrderColumn = this.AddColumn((TableMetadata)table, "Sales Order", "salesorder_id", ZohoNativeType.LongInteger, 120, FilterOperations.a, false);
							ForeignKeyInfo salesOrderRelation = table.AddUniqueKey(table.Name + "_SalesOrder");
							salesOrderRelation.ReferencedTable = (ColumnDefinition)salesOrderColumn;
							salesOrderRelation.ParentColumn = "SalesOrders";
							salesOrderRelation.ReferencedColumn = "Id";
							return;
						// The angle-bracketed tables need no relations, so each returns right
						// after its fixed columns are added.
						case "<>Tags":
							this.AddTagColumns((TableMetadata)table);
							return;
						case "<>Participants":
							this.AddParticipantColumns((TableMetadata)table);
							return;
						case "<>Comments":
							this.AddCommentColumns((TableMetadata)table);
							return;
						case "<>PricingDetails":
							this.AddPricingDetailColumns((TableMetadata)table);
							return;
						case "<>ProductDetails":
							this.AddProductDetailColumns((TableMetadata)table);
							return;
					}

					// Derived tables such as LeadNotes take this branch. The plain Attachments and
					// Notes modules go to the generic request. Any other name ending in
					// Attachments or Notes also lands here, including a server module named that
					// way.
					if ((table.Name.EndsWith("Attachments") && table.Name != "Attachments") || (table.Name.EndsWith("Notes") && table.Name != "Notes"))
					{
						request = new ZohoJsonValueConverter("GET");

						// The field list always comes from the shared Attachments or Notes module,
						// never from the parent module recorded on the table.
						if (table.Name.EndsWith("Attachments"))
							request.RequestBuilder.AppendText("settings/fields?module=Attachments");
						else
							request.RequestBuilder.AppendText("settings/fields?module=Notes");

						response = connection.ExecuteRequest(request, null);

						// On a null response control falls through to the generic request below,
						// which asks again using the table's ApiName.
						if (response != null)
						{
							this.AddFieldColumns((TableMetadata)table, response["fields"]);

							// Only the column for which bps() gives "Parent" stays filterable,
							// with FilterOperations.b, ApiName "id" and no APIPath. Every other
							// column is set to FilterOperations.a and passes false to k and j.
							foreach (ColumnMetadata column in table.Fields)
							{
								if (column.bps() == "Parent")
								{
									column.k(true);
									column.SupportedFilterOperation = FilterOperations.b;
									column.ApiName = "id";
									column.APIPath = null;
								}
								else
								{
									column.k(false);
									column.SupportedFilterOperation = FilterOperations.a;
									column.j(false);
								}
							}

							// Relations are added only after the column list exists, because
							// AddRelations looks up columns such as Parent by name.
							this.AddRelations(table);
							return;
						}
					}
				}

				// Generic path for server modules and for tables where bpk() is true. The ApiName
				// is escaped before it goes into the query string, so a name with spaces or
				// symbols stays a single parameter value.
				request = new ZohoJsonValueConverter("GET");
				request.RequestBuilder.AppendText("settings/fields?module=" + DataUtilities.EscapeDataStringChunked(((TableMetadata)table).ApiName));
				response = connection.ExecuteRequest(request, null);

				// A null response leaves the table with no fields, so a later call to
				// PopulateObject makes the request again.
				if (response != null)
				{
					this.AddFieldColumns((TableMetadata)table, response["fields"]);
					this.AddRelations(table);
				}
			}
		}

		/// <summary>
		/// Adds the Id primary key first, with FilterOperations.b, and then one column per field
		/// object through AddFieldColumn. A null fields token yields Id alone, and a single object
		/// is accepted in place of an array. Any other token kind, or an array element that is not
		/// an object, fails the JObject cast with InvalidCastException.
		/// </summary>
		private void AddFieldColumns(TableMetadata table, JToken fields)
		{
			this.AddColumn(table, "Id", "id", ZohoNativeType.LongInteger, -1, FilterOperations.b, true);

			if (fields != null)
				if (fields is JArray)
				{
					foreach (JObject field in (IEnumerable<JToken>)fields)
						this.AddFieldColumn(table, field);
				}
				else
					this.AddFieldColumn(table, (JObject)fields);
		}

		/// <summary>
		/// Appends a counter, starting at 1, until bpq no longer reports the name. Example: if bpq
		/// is true for "Email" and "Email1" but not for "Email2", the result is "Email2"; a name
		/// bpq does not report is returned unchanged.
		/// </summary>
		private string GetUniqueColumnName(TableMetadata table, string name)
		{
			string uniqueName = name;
			int suffix = 1;

			while (table.bpq(uniqueName))
				uniqueName = name + (suffix++).ToString();

			return uniqueName;
		}

		/// <summary>
		/// Adds one table's relations: forward links from its own columns to other tables, and
		/// reverse index links from its Id to child tables. Each relation gets a name and a column
		/// of this table in ReferencedTable. ParentColumn holds the other table's name, and
		/// ReferencedColumn holds the column on the other side. Each block runs for one table name,
		/// and several first check that the other table exists.
		/// </summary>
		private void AddRelations(EntityDefinition table)
		{
			string tableName = table.Name;
			// These three relations are added for every table passed in, with no check on the
			// Owner, Created By or Modified By columns, and all of them point at Users.Id.
			ForeignKeyInfo relation = table.AddUniqueKey(tableName + "_Users_Owner");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = table.GetTable("Owner");
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Id";
			relation = table.AddUniqueKey(tableName + "_Users_CreatedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = table.GetTable("Created By");
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Id";
			relation = table.AddUniqueKey(tableName + "_Users_ModifiedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = table.GetTable("Modified By");
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Id";

			// The matching reverse relations go on the Users table. If Users is still empty it is
			// filled first so its Id column can be looked up, and PopulateObject then skips Users
			// because it has fields. Nothing is added when Users is absent or bpk() is true for
			// it.
			if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Users"))
			{
				TableMetadata usersTable = (TableMetadata)table.Database.GetColumn("Users");

				if (!usersTable.bpk())
				{
					if (usersTable.Fields.Count == 0)
						this.AddUserColumns(usersTable);

					// The three objects returned by usersTable.j are filled in as links from
					// Users.Id to this table's Owner, Modified By and Created By columns; their
					// names embed the table name, e.g. Users_Deals_Owner.
					relation = usersTable.j("Users_" + table.Name + "_Owner");
					relation.CascadeUpdate = true;
					relation.ReferencedTable = usersTable.GetTable("Id");
					relation.ParentColumn = table.Name;
					relation.ReferencedColumn = "Owner";
					relation = usersTable.j("Users_" + table.Name + "_ModifiedBy");
					relation.CascadeUpdate = true;
					relation.ReferencedTable = usersTable.GetTable("Id");
					relation.ParentColumn = table.Name;
					relation.ReferencedColumn = "Modified By";
					relation = usersTable.j("Users_" + table.Name + "_CreatedBy");
					relation.CascadeUpdate = true;
					relation.ReferencedTable = usersTable.GetTable("Id");
					relation.ParentColumn = table.Name;
					relation.ReferencedColumn = "Created By";
				}
			}

			// This table's Id column, shared by every reverse index relation below.
			ColumnDefinition idColumn = (ColumnDefinition)table.GetTable("Id");

			// Standard modules get four reverse links from their Id: two to the shared Attachments
			// and Notes tables and two to their own derived tables. For example, Deals gets
			// Deals_Attachments, Deals_Notes, Deals_DealAttachments and Deals_DealNotes.
			if (Enumerable.Contains<string>((IEnumerable<string>)moduleSingularNames.Keys, tableName))
			{
				ForeignKeyInfo attachmentsRelation = table.AddIndex(tableName + "_Attachments");
				attachmentsRelation.CascadeUpdate = true;
				attachmentsRelation.ReferencedTable = idColumn;
				attachmentsRelation.ParentColumn = "Attachments";
				attachmentsRelation.ReferencedColumn = "Parent";
				ForeignKeyInfo notesRelation = table.AddIndex(tableName + "_Notes");
				notesRelation.CascadeUpdate = true;
				notesRelation.ReferencedTable = idColumn;
				notesRelation.ParentColumn = "Notes";
				notesRelation.ReferencedColumn = "Parent";
				attachmentsRelation = table.AddIndex(tableName + "_" + moduleSingularNames[tableName] + "Attachments");
				attachmentsRelation.CascadeUpdate = true;
				attachmentsRelation.ReferencedTable = idColumn;
				attachmentsRelation.ParentColumn = moduleSingularNames[tableName] + "Attachments";
				attachmentsRelation.ReferencedColumn = "Parent";
				notesRelation = table.AddIndex(tableName + "_" + moduleSingularNames[tableName] + "Notes");
				notesRelation.CascadeUpdate = true;
				notesRelation.ReferencedTable = idColumn;
				notesRelation.ParentColumn = moduleSingularNames[tableName] + "Notes";
				notesRelation.ReferencedColumn = "Parent";
			}

			// The shared Attachments and Notes tables link their single Parent column to the Id of
			// every standard module present, so one column carries several relations.
			if (tableName == "Attachments" || tableName == "Notes")
			{
				foreach (string moduleName in moduleSingularNames.Keys)
					if (this.Contains(moduleName))
					{
						ForeignKeyInfo parentRelation = table.AddUniqueKey(tableName + "_" + moduleName);
						parentRelation.CascadeUpdate = true;
						parentRelation.ReferencedTable = table.GetTable("Parent");
						parentRelation.ParentColumn = moduleName;
						parentRelation.ReferencedColumn = "Id";
					}
			}

			// A derived table links Parent only to the module in ParentModule, e.g. DealNotes gets
			// DealNotes_Deals to Deals.Id.
			if ((table.Name.EndsWith("Attachments") && table.Name != "Attachments") || (table.Name.EndsWith("Notes") && table.Name != "Notes"))
			{
				ForeignKeyInfo ownerRelation = table.AddUniqueKey(tableName + "_" + ((TableMetadata)table).ParentModule);
				ownerRelation.CascadeUpdate = true;
				ownerRelation.ReferencedTable = table.GetTable("Parent");
				ownerRelation.ParentColumn = ((TableMetadata)table).ParentModule;
				ownerRelation.ReferencedColumn = "Id";
			}

			// Twelve modules whose records can be the RelatedTo target of Events, Tasks, Calls and
			// Activities.
			string[] relatedModules = new string[12]
			{
				"Leads",
				"Accounts",
				"Contacts",
				"Deals",
				"Campaigns",
				"Cases",
				"Products",
				"Quotes",
				"Invoices",
				"SalesOrders",
				"PurchaseOrders",
				"Vendors"
			};

			// Each such module gets four reverse links from its Id to the RelatedTo column of the
			// activity tables; these are added without checking that the activity tables exist.
			if (Enumerable.Contains<string>((IEnumerable<string>)relatedModules, tableName))
			{
				ForeignKeyInfo activityRelation = table.AddIndex(tableName + "_Events");
				activityRelation.CascadeUpdate = true;
				activityRelation.ReferencedTable = idColumn;
				activityRelation.ParentColumn = "Events";
				activityRelation.ReferencedColumn = "RelatedTo";
				activityRelation = table.AddIndex(tableName + "_Tasks");
				activityRelation.CascadeUpdate = true;
				activityRelation.ReferencedTable = idColumn;
				activityRelation.ParentColumn = "Tasks";
				activityRelation.ReferencedColumn = "RelatedTo";
				activityRelation = table.AddIndex(tableName + "_Calls");
				activityRelation.CascadeUpdate = true;
				activityRelation.ReferencedTable = idColumn;
				activityRelation.ParentColumn = "Calls";
				activityRelation.ReferencedColumn = "RelatedTo";
				activityRelation = table.AddIndex(tableName + "_Activities");
				activityRelation.CascadeUpdate = true;
				activityRelation.ReferencedTable = idColumn;
				activityRelation.ParentColumn = "Activities";
				activityRelation.ReferencedColumn = "RelatedTo";
			}

			// Activity tables link Contact to Contacts and link their single RelatedTo column to
			// every listed module that is present. Example: with only Leads and Deals present,
			// Tasks gets Tasks_Leads and Tasks_Deals, both on RelatedTo.
			if (tableName == "Events" || tableName == "Tasks" || tableName == "Calls" || tableName == "Activities")
			{
				ForeignKeyInfo relatedToRelation = table.AddUniqueKey(tableName + "_Contact");
				relatedToRelation.CascadeUpdate = true;
				relatedToRelation.ReferencedTable = table.GetTable("Contact");
				relatedToRelation.ParentColumn = "Contacts";
				relatedToRelation.ReferencedColumn = "Id";

				foreach (string relatedModule in relatedModules)
					if (this.Contains(relatedModule))
					{
						relatedToRelation = table.AddUniqueKey(tableName + "_" + relatedModule);
						relatedToRelation.CascadeUpdate = true;
						relatedToRelation.ReferencedTable = table.GetTable("RelatedTo");
						relatedToRelation.ParentColumn = relatedModule;
						relatedToRelation.ReferencedColumn = "Id";
					}
			}

			// Accounts link to themselves through Parent Account in both directions. Deals and
			// Contacts reverse links are always added, while those to Cases, Quotes, Invoices and
			// SalesOrders depend on those tables being in the database.
			if (tableName == "Accounts")
			{
				ForeignKeyInfo accountsRelation = table.AddUniqueKey(tableName + "_ParentAccount");
				accountsRelation.CascadeUpdate = true;
				accountsRelation.ReferencedTable = table.GetTable("Parent Account");
				accountsRelation.ParentColumn = "Accounts";
				accountsRelation.ReferencedColumn = "Id";
				accountsRelation = table.AddIndex("Accounts_Deals");
				accountsRelation.CascadeUpdate = true;
				accountsRelation.ReferencedTable = idColumn;
				accountsRelation.ParentColumn = "Deals";
				accountsRelation.ReferencedColumn = "Account";
				accountsRelation = table.AddIndex("Accounts_Contacts");
				accountsRelation.CascadeUpdate = true;
				accountsRelation.ReferencedTable = idColumn;
				accountsRelation.ParentColumn = "Contacts";
				accountsRelation.ReferencedColumn = "Account";
				accountsRelation = table.AddIndex("Accounts_ParentAccounts");
				accountsRelation.CascadeUpdate = true;
				accountsRelation.ReferencedTable = idColumn;
				accountsRelation.ParentColumn = "Accounts";
				accountsRelation.ReferencedColumn = "Parent Account";

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Cases"))
				{
					accountsRelation = table.AddIndex("Accounts_Cases");
					accountsRelation.CascadeUpdate = true;
					accountsRelation.ReferencedTable = idColumn;
					accountsRelation.ParentColumn = "Cases";
					accountsRelation.ReferencedColumn = "Account";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Quotes"))
				{
					accountsRelation = table.AddIndex("Accounts_Quotes");
					accountsRelation.CascadeUpdate = true;
					accountsRelation.ReferencedTable = idColumn;
					accountsRelation.ParentColumn = "Quotes";
					accountsRelation.ReferencedColumn = "Account";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Invoices"))
				{
					accountsRelation = table.AddIndex("Accounts_Invoices");
					accountsRelation.CascadeUpdate = true;
					accountsRelation.ReferencedTable = idColumn;
					accountsRelation.ParentColumn = "Invoices";
					accountsRelation.ReferencedColumn = "Account";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "SalesOrders"))
				{
					accountsRelation = table.AddIndex("Accounts_SalesOrders");
					accountsRelation.CascadeUpdate = true;
					accountsRelation.ReferencedTable = idColumn;
					accountsRelation.ParentColumn = "SalesOrders";
					accountsRelation.ReferencedColumn = "Account";
				}
			}

			// Contacts point to Accounts and, when present, to Vendors. Reverse links run from
			// their Id to the Contact column of the four activity tables, Deals, Quotes, Invoices,
			// SalesOrders and PurchaseOrders. Cases are the exception and link through RelatedTo.
			if (tableName == "Contacts")
			{
				ForeignKeyInfo contactsRelation = table.AddUniqueKey(tableName + "_Account");
				contactsRelation.CascadeUpdate = true;
				contactsRelation.ReferencedTable = table.GetTable("Account");
				contactsRelation.ParentColumn = "Accounts";
				contactsRelation.ReferencedColumn = "Id";

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Vendors"))
				{
					contactsRelation = table.AddUniqueKey(tableName + "_Vendor");
					contactsRelation.CascadeUpdate = true;
					contactsRelation.ReferencedTable = table.GetTable("Vendor");
					contactsRelation.ParentColumn = "Vendors";
					contactsRelation.ReferencedColumn = "Id";
				}

				// These four activity links are added without checking for the activity tables,
				// unlike the Cases, Quotes and order links below.
				contactsRelation = table.AddIndex("Contacts_Events_Contact");
				contactsRelation.CascadeUpdate = true;
				contactsRelation.ReferencedTable = idColumn;
				contactsRelation.ParentColumn = "Events";
				contactsRelation.ReferencedColumn = "Contact";
				contactsRelation = table.AddIndex("Contacts_Tasks_Contact");
				contactsRelation.CascadeUpdate = true;
				contactsRelation.ReferencedTable = idColumn;
				contactsRelation.ParentColumn = "Tasks";
				contactsRelation.ReferencedColumn = "Contact";
				contactsRelation = table.AddIndex("Contacts_Calls_Contact");
				contactsRelation.CascadeUpdate = true;
				contactsRelation.ReferencedTable = idColumn;
				contactsRelation.ParentColumn = "Calls";
				contactsRelation.ReferencedColumn = "Contact";
				contactsRelation = table.AddIndex("Contacts_Activities_Contact");
				contactsRelation.CascadeUpdate = true;
				contactsRelation.ReferencedTable = idColumn;
				contactsRelation.ParentColumn = "Activities";
				contactsRelation.ReferencedColumn = "Contact";

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Cases"))
				{
					contactsRelation = table.AddIndex("Contacts_Cases");
					contactsRelation.CascadeUpdate = true;
					contactsRelation.ReferencedTable = idColumn;
					contactsRelation.ParentColumn = "Cases";
					contactsRelation.ReferencedColumn = "RelatedTo";
				}

				contactsRelation = table.AddIndex("Contacts_Deals");
				contactsRelation.CascadeUpdate = true;
				contactsRelation.ReferencedTable = idColumn;
				contactsRelation.ParentColumn = "Deals";
				contactsRelation.ReferencedColumn = "Contact";

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Quotes"))
				{
					contactsRelation = table.AddIndex("Contacts_Quotes");
					contactsRelation.CascadeUpdate = true;
					contactsRelation.ReferencedTable = idColumn;
					contactsRelation.ParentColumn = "Quotes";
					contactsRelation.ReferencedColumn = "Contact";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Invoices"))
				{
					contactsRelation = table.AddIndex("Contacts_Invoices");
					contactsRelation.CascadeUpdate = true;
					contactsRelation.ReferencedTable = idColumn;
					contactsRelation.ParentColumn = "Invoices";
					contactsRelation.ReferencedColumn = "Contact";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "SalesOrders"))
				{
					contactsRelation = table.AddIndex("Contacts_SalesOrders");
					contactsRelation.CascadeUpdate = true;
					contactsRelation.ReferencedTable = idColumn;
					contactsRelation.ParentColumn = "SalesOrders";
					contactsRelation.ReferencedColumn = "Contact";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "PurchaseOrders"))
				{
					contactsRelation = table.AddIndex("Contacts_PurchaseOrders");
					contactsRelation.CascadeUpdate = true;
					contactsRelation.ReferencedTable = idColumn;
					contactsRelation.ParentColumn = "PurchaseOrders";
					contactsRelation.ReferencedColumn = "Contact";
				}
			}

			// Deals point to Accounts and Contacts. Other modules reference a deal through their
			// Potential column, so the reverse links to Cases, Quotes and SalesOrders all use
			// Potential.
			if (tableName == "Deals")
			{
				ForeignKeyInfo dealsRelation = table.AddUniqueKey(tableName + "_Account");
				dealsRelation.CascadeUpdate = true;
				dealsRelation.ReferencedTable = table.GetTable("Account");
				dealsRelation.ParentColumn = "Accounts";
				dealsRelation.ReferencedColumn = "Id";
				dealsRelation = table.AddUniqueKey(tableName + "_Contact");
				dealsRelation.CascadeUpdate = true;
				dealsRelation.ReferencedTable = table.GetTable("Contact");
				dealsRelation.ParentColumn = "Contacts";
				dealsRelation.ReferencedColumn = "Id";

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Cases"))
				{
					dealsRelation = table.AddIndex(tableName + "_Cases");
					dealsRelation.CascadeUpdate = true;
					dealsRelation.ReferencedTable = idColumn;
					dealsRelation.ParentColumn = "Cases";
					dealsRelation.ReferencedColumn = "Potential";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Quotes"))
				{
					dealsRelation = table.AddIndex(tableName + "_Quotes");
					dealsRelation.CascadeUpdate = true;
					dealsRelation.ReferencedTable = idColumn;
					dealsRelation.ParentColumn = "Quotes";
					dealsRelation.ReferencedColumn = "Potential";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "SalesOrders"))
				{
					dealsRelation = table.AddIndex(tableName + "_SalesOrders");
					dealsRelation.CascadeUpdate = true;
					dealsRelation.ReferencedTable = idColumn;
					dealsRelation.ParentColumn = "SalesOrders";
					dealsRelation.ReferencedColumn = "Potential";
				}
			}

			// Cases reference contacts through RelatedTo and deals through Potential, matching the
			// reverse links built when Contacts and Deals are populated.
			if (tableName == "Cases")
			{
				ForeignKeyInfo casesRelation = table.AddUniqueKey(tableName + "_Account");
				casesRelation.CascadeUpdate = true;
				casesRelation.ReferencedTable = table.GetTable("Account");
				casesRelation.ParentColumn = "Accounts";
				casesRelation.ReferencedColumn = "Id";
				casesRelation = table.AddUniqueKey(tableName + "_Product");
				casesRelation.CascadeUpdate = true;
				casesRelation.ReferencedTable = table.GetTable("Product");
				casesRelation.ParentColumn = "Products";
				casesRelation.ReferencedColumn = "Id";
				casesRelation = table.AddUniqueKey(tableName + "_Contact");
				casesRelation.CascadeUpdate = true;
				casesRelation.ReferencedTable = table.GetTable("RelatedTo");
				casesRelation.ParentColumn = "Contacts";
				casesRelation.ReferencedColumn = "Id";
				casesRelation = table.AddUniqueKey(tableName + "_Deal");
				casesRelation.CascadeUpdate = true;
				casesRelation.ReferencedTable = table.GetTable("Potential");
				casesRelation.ParentColumn = "Deals";
				casesRelation.ReferencedColumn = "Id";
			}

			// Solutions only point to Products; the reverse side, Products_Solutions, is added in
			// the Products block.
			if (tableName == "Solutions")
			{
				ForeignKeyInfo solutionsRelation = table.AddUniqueKey(tableName + "_Product");
				solutionsRelation.CascadeUpdate = true;
				solutionsRelation.ReferencedTable = table.GetTable("Product");
				solutionsRelation.ParentColumn = "Products";
				solutionsRelation.ReferencedColumn = "Id";
			}

			// Products point to Vendors and receive reverse links from each product-detail table
			// present. On those tables, Product is the nested product id added by
			// AddProductDetailColumns.
			if (tableName == "Products")
			{
				ForeignKeyInfo productsRelation = table.AddUniqueKey(tableName + "_Vendor");
				productsRelation.CascadeUpdate = true;
				productsRelation.ReferencedTable = table.GetTable("Vendor");
				productsRelation.ParentColumn = "Vendors";
				productsRelation.ReferencedColumn = "Id";

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "Cases"))
				{
					productsRelation = table.AddIndex(tableName + "_Cases");
					productsRelation.CascadeUpdate = true;
					productsRelation.ReferencedTable = idColumn;
					productsRelation.ParentColumn = "Cases";
					productsRelation.ReferencedColumn = "Product";
				}

				productsRelation = table.AddIndex(tableName + "_Solutions");
				productsRelation.CascadeUpdate = true;
				productsRelation.ReferencedTable = idColumn;
				productsRelation.ParentColumn = "Solutions";
				productsRelation.ReferencedColumn = "Product";

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "InvoiceProductDetails"))
				{
					productsRelation = table.AddIndex(tableName + "_InvoiceProductDetails");
					productsRelation.CascadeUpdate = true;
					productsRelation.ReferencedTable = idColumn;
					productsRelation.ParentColumn = "InvoiceProductDetails";
					productsRelation.ReferencedColumn = "Product";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "PurchaseOrderProductDetails"))
				{
					productsRelation = table.AddIndex(tableName + "_PurchaseOrderProductDetails");
					productsRelation.CascadeUpdate = true;
					productsRelation.ReferencedTable = idColumn;
					productsRelation.ParentColumn = "PurchaseOrderProductDetails";
					productsRelation.ReferencedColumn = "Product";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "QuoteProductDetails"))
				{
					productsRelation = table.AddIndex(tableName + "_QuoteProductDetails");
					productsRelation.CascadeUpdate = true;
					productsRelation.ReferencedTable = idColumn;
					productsRelation.ParentColumn = "QuoteProductDetails";
					productsRelation.ReferencedColumn = "Product";
				}

				if (table.Database.GetNames().Any<ISchemaProvider>(definition => definition.Name == "SalesOrderProductDetails"))
				{
					productsRelation = table.AddIndex(tableName + "_SalesOrderProductDetails");
					productsRelation.CascadeUpdate = true;
					productsRelation.ReferencedTable = idColumn;
					productsRelation.ParentColumn = "SalesOrderProductDetails";
					productsRelation.ReferencedColumn = "Product";
				}
			}

			// Quotes, Invoices, SalesOrders and PurchaseOrders each link to their own
			// product-detail table through the column PopulateObject adds there: Quote, Invoice,
			// Sales Order or Purchase Order.
			if (tableName == "Quotes")
			{
				ForeignKeyInfo quotesRelation = table.AddUniqueKey(tableName + "_Account");
				quotesRelation.CascadeUpdate = true;
				quotesRelation.ReferencedTable = table.GetTable("Account");
				quotesRelation.ParentColumn = "Accounts";
				quotesRelation.ReferencedColumn = "Id";
				quotesRelation = table.AddUniqueKey(tableName + "_Contact");
				quotesRelation.CascadeUpdate = true;
				quotesRelation.ReferencedTable = table.GetTable("Contact");
				quotesRelation.ParentColumn = "Contacts";
				quotesRelation.ReferencedColumn = "Id";
				quotesRelation = table.AddUniqueKey(tableName + "_Deal");
				quotesRelation.CascadeUpdate = true;
				quotesRelation.ReferencedTable = table.GetTable("Potential");
				quotesRelation.ParentColumn = "Deals";
				quotesRelation.ReferencedColumn = "Id";
				quotesRelation = table.AddIndex(tableName + "_SalesOrders");
				quotesRelation.CascadeUpdate = true;
				quotesRelation.ReferencedTable = idColumn;
				quotesRelation.ParentColumn = "SalesOrders";
				quotesRelation.ReferencedColumn = "Quote";
				quotesRelation = table.AddIndex(tableName + "_QuoteProductDetails");
				quotesRelation.CascadeUpdate = true;
				quotesRelation.ReferencedTable = idColumn;
				quotesRelation.ParentColumn = "QuoteProductDetails";
				quotesRelation.ReferencedColumn = "Quote";
			}

			if (tableName == "Invoices")
			{
				ForeignKeyInfo invoicesRelation = table.AddUniqueKey(tableName + "_Account");
				invoicesRelation.CascadeUpdate = true;
				invoicesRelation.ReferencedTable = table.GetTable("Account");
				invoicesRelation.ParentColumn = "Accounts";
				invoicesRelation.ReferencedColumn = "Id";
				invoicesRelation = table.AddUniqueKey(tableName + "_Contact");
				invoicesRelation.CascadeUpdate = true;
				invoicesRelation.ReferencedTable = table.GetTable("Contact");
				invoicesRelation.ParentColumn = "Contacts";
				invoicesRelation.ReferencedColumn = "Id";
				invoicesRelation = table.AddUniqueKey(tableName + "_SalesOrder");
				invoicesRelation.CascadeUpdate = true;
				invoicesRelation.ReferencedTable = table.GetTable("Sales Order");
				invoicesRelation.ParentColumn = "SalesOrders";
				invoicesRelation.ReferencedColumn = "Id";
				invoicesRelation = table.AddIndex(tableName + "_InvoiceProductDetails");
				invoicesRelation.CascadeUpdate = true;
				invoicesRelation.ReferencedTable = idColumn;
				invoicesRelation.ParentColumn = "InvoiceProductDetails";
				invoicesRelation.ReferencedColumn = "Invoice";
			}

			// SalesOrders reference Quotes and Deals, and the Sales Order columns of Invoices and
			// SalesOrderProductDetails reference them.
			if (tableName == "SalesOrders")
			{
				ForeignKeyInfo salesOrdersRelation = table.AddUniqueKey(tableName + "_Account");
				salesOrdersRelation.CascadeUpdate = true;
				salesOrdersRelation.ReferencedTable = table.GetTable("Account");
				salesOrdersRelation.ParentColumn = "Accounts";
				salesOrdersRelation.ReferencedColumn = "Id";
				salesOrdersRelation = table.AddUniqueKey(tableName + "_Contact");
				salesOrdersRelation.CascadeUpdate = true;
				salesOrdersRelation.ReferencedTable = table.GetTable("Contact");
				salesOrdersRelation.ParentColumn = "Contacts";
				salesOrdersRelation.ReferencedColumn = "Id";
				salesOrdersRelation = table.AddUniqueKey(tableName + "_Quote");
				salesOrdersRelation.CascadeUpdate = true;
				salesOrdersRelation.ReferencedTable = table.GetTable("Quote");
				salesOrdersRelation.ParentColumn = "Quotes";
				salesOrdersRelation.ReferencedColumn = "Id";
				salesOrdersRelation = table.AddUniqueKey(tableName + "_Deal");
				salesOrdersRelation.CascadeUpdate = true;
				salesOrdersRelation.ReferencedTable = table.GetTable("Potential");
				salesOrdersRelation.ParentColumn = "Deals";
				salesOrdersRelation.ReferencedColumn = "Id";
				salesOrdersRelation = table.AddIndex(tableName + "_Invoices");
				salesOrdersRelation.CascadeUpdate = true;
				salesOrdersRelation.ReferencedTable = idColumn;
				salesOrdersRelation.ParentColumn = "Invoices";
				salesOrdersRelation.ReferencedColumn = "Sales Order";
				salesOrdersRelation = table.AddIndex(tableName + "_SalesOrderProductDetails");
				salesOrdersRelation.CascadeUpdate = true;
				salesOrdersRelation.ReferencedTable = idColumn;
				salesOrdersRelation.ParentColumn = "SalesOrderProductDetails";
				salesOrdersRelation.ReferencedColumn = "Sales Order";
			}

			// PurchaseOrders have no Account link; they point to Contacts and Vendors only.
			if (tableName == "PurchaseOrders")
			{
				ForeignKeyInfo purchaseOrdersRelation = table.AddUniqueKey(tableName + "_Contact");
				purchaseOrdersRelation.CascadeUpdate = true;
				purchaseOrdersRelation.ReferencedTable = table.GetTable("Contact");
				purchaseOrdersRelation.ParentColumn = "Contacts";
				purchaseOrdersRelation.ReferencedColumn = "Id";
				purchaseOrdersRelation = table.AddUniqueKey(tableName + "_Vendor");
				purchaseOrdersRelation.CascadeUpdate = true;
				purchaseOrdersRelation.ReferencedTable = table.GetTable("Vendor");
				purchaseOrdersRelation.ParentColumn = "Vendors";
				purchaseOrdersRelation.ReferencedColumn = "Id";
				purchaseOrdersRelation = table.AddIndex(tableName + "_PurchaseOrderProductDetails");
				purchaseOrdersRelation.CascadeUpdate = true;
				purchaseOrdersRelation.ReferencedTable = idColumn;
				purchaseOrdersRelation.ParentColumn = "PurchaseOrderProductDetails";
				purchaseOrdersRelation.ReferencedColumn = "Purchase Order";
			}

			// Vendors get reverse links only, from their Id to the Vendor column of Products,
			// Contacts and PurchaseOrders; those tables add the forward side themselves.
			if (tableName == "Vendors")
			{
				ForeignKeyInfo vendorsRelation = table.AddIndex(tableName + "_Products");
				vendorsRelation.CascadeUpdate = true;
				vendorsRelation.ReferencedTable = idColumn;
				vendorsRelation.ParentColumn = "Products";
				vendorsRelation.ReferencedColumn = "Vendor";
				vendorsRelation = table.AddIndex(tableName + "_Contacts");
				vendorsRelation.CascadeUpdate = true;
				vendorsRelation.ReferencedTable = idColumn;
				vendorsRelation.ParentColumn = "Contacts";
				vendorsRelation.ReferencedColumn = "Vendor";
				vendorsRelation = table.AddIndex(tableName + "_PurchaseOrders");
				vendorsRelation.CascadeUpdate = true;
				vendorsRelation.ReferencedTable = idColumn;
				vendorsRelation.ParentColumn = "PurchaseOrders";
				vendorsRelation.ReferencedColumn = "Vendor";
			}
		}

		/// <summary>
		/// Builds a fixed Users column set instead of reading a fields request. Role, Profile,
		/// Modified By and Created By read the id inside the nested role, profile, Modified_By and
		/// created_by objects. Each of them gets a read-only Name column taken from the same
		/// object. Relations point those ids at Roles, Profiles and Users, and add reverse links
		/// from Users.Id.
		/// </summary>
		private void AddUserColumns(TableMetadata table)
		{
			ColumnMetadata idColumn = this.AddColumn(table, "Id", "id", ZohoNativeType.LongInteger, -1, FilterOperations.b, true);
			this.AddColumn(table, "Full Name", "full_name", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "First Name", "first_name", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Last Name", "last_name", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Signature", "signature", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Email", "email", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Status", "status", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Created Time", "created_time", ZohoNativeType.DateTime, 120, FilterOperations.a, false);
			this.AddColumn(table, "Modified Time", "Modified_Time", ZohoNativeType.DateTime, 120, FilterOperations.a, false);
			this.AddColumn(table, "Alias", "alias", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Confirm", "confirm", ZohoNativeType.Boolean, 120, FilterOperations.a, false);
			this.AddColumn(table, "Isonline", "Isonline", ZohoNativeType.Boolean, 120, FilterOperations.a, false);
			this.AddColumn(table, "WebSite", "website", ZohoNativeType.Website, 255, FilterOperations.a, false);
			this.AddColumn(table, "Mobile", "mobile", ZohoNativeType.Phone, 50, FilterOperations.a, false);
			this.AddColumn(table, "Phone", "phone", ZohoNativeType.Phone, 50, FilterOperations.a, false);
			this.AddColumn(table, "Fax", "fax", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Street", "street", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "City", "city", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "State", "state", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Country", "country", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Country Locale", "country_locale", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Zip", "zip", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Language", "language", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Locale", "locale", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Time Format", "time_format", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "DateTime Format", "date_format", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Timezone", "time_zone", ZohoNativeType.Text, 50, FilterOperations.a, false);
			// The id columns pass readOnly false and the name columns pass true; each nested path
			// here is one segment.
			ColumnMetadata roleColumn = this.AddNestedColumn(table, "Role", "id", "role", ZohoNativeType.LongInteger, 120, false, false);
			this.AddNestedColumn(table, "Role Name", "name", "role", ZohoNativeType.Text, 120, true, false);
			ColumnMetadata profileColumn = this.AddNestedColumn(table, "Profile", "id", "profile", ZohoNativeType.LongInteger, 120, false, false);
			this.AddNestedColumn(table, "Profile Name", "name", "profile", ZohoNativeType.Text, 120, true, false);
			ColumnMetadata modifiedByColumn = this.AddNestedColumn(table, "Modified By", "id", "Modified_By", ZohoNativeType.LongInteger, 120, false, false);
			this.AddNestedColumn(table, "Modified By Name", "name", "Modified_By", ZohoNativeType.Text, 120, true, false);
			ColumnMetadata createdByColumn = this.AddNestedColumn(table, "Created By", "id", "created_by", ZohoNativeType.LongInteger, 120, false, false);
			this.AddNestedColumn(table, "Created By Name", "name", "created_by", ZohoNativeType.Text, 120, true, false);
			// Users reference themselves through Created By and Modified By, so both sides of
			// these two links sit on this one table.
			ForeignKeyInfo relation = table.AddUniqueKey("Users_Users_CreatedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)createdByColumn;
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Id";
			relation = table.AddUniqueKey("Users_Users_ModifiedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)modifiedByColumn;
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Id";
			relation = table.AddUniqueKey("Users_Role");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)roleColumn;
			relation.ParentColumn = "Roles";
			relation.ReferencedColumn = "Id";
			relation = table.AddUniqueKey("Users_Profile");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)profileColumn;
			relation.ParentColumn = "Profiles";
			relation.ReferencedColumn = "Id";
			relation = table.AddIndex("Users_User_ModifiedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)idColumn;
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Modified By";
			relation = table.AddIndex("Users_User_CreatedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)idColumn;
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Created By";
			// These link Users.Id to the Profiles table's Modified By and Created By labels.
			relation = table.AddIndex("Users_Profiles_ModifiedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)idColumn;
			relation.ParentColumn = "Profiles";
			relation.ReferencedColumn = "Modified By";
			relation = table.AddIndex("Users_Profiles_CreatedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)idColumn;
			relation.ParentColumn = "Profiles";
			relation.ReferencedColumn = "Created By";
		}

		/// <summary>
		/// Fixed Roles columns. ReportingTo reads reporting_to.id and links to another role, so
		/// Roles references itself in both directions, and Users reach a role through their Role
		/// column.
		/// </summary>
		private void AddRoleColumns(TableMetadata table)
		{
			ColumnMetadata idColumn = this.AddColumn(table, "Id", "id", ZohoNativeType.LongInteger, -1, FilterOperations.b, true);
			this.AddColumn(table, "Name", "name", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Display Label", "display_label", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Admin", "admin_user", ZohoNativeType.Boolean, 120, FilterOperations.a, false);
			ColumnMetadata reportingToColumn = this.AddNestedColumn(table, "ReportingTo", "id", "reporting_to", ZohoNativeType.LongInteger, 120, false, false);
			this.AddNestedColumn(table, "ReportingTo Name", "name", "reporting_to", ZohoNativeType.Text, 120, true, false);
			ForeignKeyInfo relation = table.AddUniqueKey("Roles_Role");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)reportingToColumn;
			relation.ParentColumn = "Roles";
			relation.ReferencedColumn = "Id";
			relation = table.AddIndex("Roles_Roles");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)idColumn;
			relation.ParentColumn = "Roles";
			relation.ReferencedColumn = "ReportingTo";
			relation = table.AddIndex("Roles_Users");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)idColumn;
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Role";
		}

		/// <summary>
		/// Fixed Profiles columns. The nested modifier and creator ids, labelled Modified By To and
		/// Created By To, link to Users.Id, and Users reach a profile through their Profile column.
		/// </summary>
		private void AddProfileColumns(TableMetadata table)
		{
			ColumnMetadata idColumn = this.AddColumn(table, "Id", "id", ZohoNativeType.LongInteger, -1, FilterOperations.b, true);
			this.AddColumn(table, "Name", "name", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Description", "description", ZohoNativeType.Text, 1000, FilterOperations.a, false);
			this.AddColumn(table, "Category", "category", ZohoNativeType.Boolean, 120, FilterOperations.a, false);
			this.AddColumn(table, "Created Time", "created_time", ZohoNativeType.DateTime, 120, FilterOperations.a, false);
			this.AddColumn(table, "Modified Time", "Modified_Time", ZohoNativeType.DateTime, 120, FilterOperations.a, false);
			ColumnMetadata modifiedByColumn = this.AddNestedColumn(table, "Modified By To", "id", "modified_by", ZohoNativeType.LongInteger, 120, false, false);
			this.AddNestedColumn(table, "Modified By Name", "name", "modified_by", ZohoNativeType.Text, 120, true, false);
			ColumnMetadata createdByColumn = this.AddNestedColumn(table, "Created By To", "id", "created_by", ZohoNativeType.LongInteger, 120, false, false);
			this.AddNestedColumn(table, "Created By Name", "name", "created_by", ZohoNativeType.Text, 120, true, false);
			ForeignKeyInfo relation = table.AddUniqueKey("Profiles_User_ModifiedBy");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)modifiedByColumn;
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Id";
			relation = table.AddUniqueKey("Profiles_User_Createdby");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)createdByColumn;
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Id";
			relation = table.AddIndex("Profiles_Users");
			relation.CascadeUpdate = true;
			relation.ReferencedTable = (ColumnDefinition)idColumn;
			relation.ParentColumn = "Users";
			relation.ReferencedColumn = "Profile";
		}

		/// <summary>
		/// Tags have an Id key and a Name. The key passes FilterOperations.a, so, unlike module Id
		/// columns, AddColumn does not mark it filterable.
		/// </summary>
		private void AddTagColumns(TableMetadata table)
		{
			bool isPrimaryKey = true;
			this.AddColumn(table, "Id", "id", ZohoNativeType.LongInteger, -1, FilterOperations.a, isPrimaryKey);
			this.AddColumn(table, "Name", "name", ZohoNativeType.Text, 120, FilterOperations.a, false);
		}

		/// <summary>
		/// Participant rows take their Id from the participant key, not from id.
		/// </summary>
		private void AddParticipantColumns(TableMetadata table)
		{
			bool isPrimaryKey = true;
			this.AddColumn(table, "Id", "participant", ZohoNativeType.LongInteger, -1, FilterOperations.a, isPrimaryKey);
			this.AddColumn(table, "Name", "name", ZohoNativeType.Text, 120, FilterOperations.a, false);
			this.AddColumn(table, "Email", "Email", ZohoNativeType.Text, 120, FilterOperations.a, false);
			this.AddColumn(table, "Type", "type", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Status", "status", ZohoNativeType.Text, 50, FilterOperations.a, false);
			this.AddColumn(table, "Invited", "invited", ZohoNativeType.Boolean, 120, FilterOperations.a, false);
		}

		/// <summary>
		/// Fixed columns for comment rows; Commented By is plain text here, not a nested lookup.
		/// </summary>
		private void AddCommentColumns(TableMetadata table)
		{
			bool isPrimaryKey = true;
			this.AddColumn(table, "Id", "id", ZohoNativeType.LongInteger, -1, FilterOperations.a, isPrimaryKey);
			this.AddColumn(table, "Comment", "comment_content", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "Commented By", "commented_by", ZohoNativeType.Text, 120, FilterOperations.a, false);
			this.AddColumn(table, "Commented Time", "commented_time", ZohoNativeType.DateTime, 120, FilterOperations.a, false);
		}

		/// <summary>
		/// Fixed columns for &lt;&gt;PricingDetails rows, with every numeric value stored as
		/// Double.
		/// </summary>
		private void AddPricingDetailColumns(TableMetadata table)
		{
			bool isPrimaryKey = true;
			this.AddColumn(table, "Id", "id", ZohoNativeType.LongInteger, -1, FilterOperations.a, isPrimaryKey);
			this.AddColumn(table, "From Range", "from_range", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "To Range", "to_range", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Discount", "discount", ZohoNativeType.Double, 120, FilterOperations.a, false);
		}

		/// <summary>
		/// Shared by &lt;&gt;ProductDetails and the four per-module product-detail tables. Product,
		/// Product Name and Product Code read from the nested product object. The Products
		/// relation, like the parent links added in PopulateObject, leaves CascadeUpdate unset.
		/// </summary>
		private void AddProductDetailColumns(TableMetadata table)
		{
			bool isPrimaryKey = true;
			this.AddColumn(table, "Id", "id", ZohoNativeType.LongInteger, -1, FilterOperations.a, isPrimaryKey);
			ColumnMetadata productColumn = this.AddNestedColumn(table, "Product", "id", "product", ZohoNativeType.LongInteger, 120, false, false);
			ForeignKeyInfo relation = table.AddUniqueKey(table.Name + "_Product");
			relation.ReferencedTable = (ColumnDefinition)productColumn;
			relation.ParentColumn = "Products";
			relation.ReferencedColumn = "Id";
			this.AddNestedColumn(table, "Product Name", "name", "product", ZohoNativeType.Text, 120, false, false);
			this.AddNestedColumn(table, "Product Code", "Product_Code", "product", ZohoNativeType.Text, 120, false, false);
			this.AddColumn(table, "Product Description", "product_description", ZohoNativeType.Text, 255, FilterOperations.a, false);
			this.AddColumn(table, "List Price", "list_price", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Unit Price", "unit_price", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Quantity", "quantity", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Quantity in Stock", "quantity_in_stock", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Total", "total", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Discount", "Discount", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Total After Discount", "total_after_discount", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Net Total", "net_total", ZohoNativeType.Double, 120, FilterOperations.a, false);
			this.AddColumn(table, "Tax", "Tax", ZohoNativeType.Double, 120, FilterOperations.a, false);
			// Line Tax holds a JSON array, which ToDbType maps to DbType.String, and its size is
			// int.MaxValue.
			this.AddColumn(table, "Line Tax", "line_tax", ZohoNativeType.JsonArray, 2147483647, FilterOperations.a, false);
		}

		/// <summary>
		/// Adds a column whose value sits inside a nested object. apiPath is split on dots into
		/// path segments, so "role" gives one segment and "a.b" gives two. readOnly true passes
		/// false to m and n, the pair that AddNonWritableColumn and the primary-key branch of
		/// AddColumn also clear; isExtra goes to c.
		/// </summary>
		private ColumnMetadata AddNestedColumn(TableMetadata table, string name, string apiName, string apiPath, ZohoNativeType nativeType, int size = 120, bool readOnly = false, bool isExtra = false)
		{
			ColumnMetadata column = this.AddColumn(table, name, apiName, nativeType, size, FilterOperations.a, false);
			column.APIPath = apiPath.Split(new char[]{ '.' });
			column.c(isExtra);
			column.m(!readOnly);
			column.n(!readOnly);
			return column;
		}

		/// <summary>
		/// Sets c to true and clears f, as the primary-key branch of AddColumn also does; updatable
		/// goes to n and defaults to true.
		/// </summary>
		private ColumnMetadata AddExtraColumn(TableMetadata table, string name, string apiName, ZohoNativeType nativeType, int size = 120, FilterOperations filterOperation = FilterOperations.a, bool updatable = true)
		{
			ColumnMetadata column = this.AddColumn(table, name, apiName, nativeType, size, filterOperation, false);
			column.c(true);
			column.f(false);
			column.n(updatable);
			return column;
		}

		/// <summary>
		/// Clears m and n and keeps the type, size and filter handling of AddColumn unchanged.
		/// </summary>
		private ColumnMetadata AddNonWritableColumn(TableMetadata table, string name, string apiName, ZohoNativeType nativeType, int size = 120, FilterOperations filterOperation = FilterOperations.a)
		{
			ColumnMetadata column = this.AddColumn(table, name, apiName, nativeType, size, filterOperation, false);
			column.m(false);
			column.n(false);
			return column;
		}

		/// <summary>
		/// Column factory used by every builder in this class. It creates the column through f,
		/// stores the API name and the numeric native type code, and sets the DbType from ToDbType.
		/// It also flags picklist and multi-select picklist types through s and t. ToDbType throws
		/// for an unmapped type before any key, size or filter setting is applied.
		/// </summary>
		private ColumnMetadata AddColumn(TableMetadata table, string name, string apiName, ZohoNativeType nativeType, int size = 120, FilterOperations filterOperation = FilterOperations.a, bool isPrimaryKey = false)
		{
			ColumnMetadata column = table.f(name);
			column.ApiName = apiName;
			column.d((int)nativeType);
			((ColumnDefinition)column).a(ToDbType(nativeType));
			column.s(nativeType == ZohoNativeType.PickList);
			column.t(nativeType == ZohoNativeType.MultiselectPickList);

			// Primary keys set g and clear f, m and n.
			if (isPrimaryKey)
			{
				column.g(true);
				column.f(false);
				column.m(false);
				column.n(false);
			}

			// Size is passed on only when bqg() yields DbType.String, so the -1 given to Id
			// columns reaches the column only for a string-typed key.
			if (column.bqg() == DbType.String)
				((ColumnDefinition)column).a(size);

			// FilterOperations.a is the default and leaves k and SupportedFilterOperation
			// untouched. Any other value calls k(true) and records that operation; module Id
			// columns pass b here.
			if (filterOperation != FilterOperations.a)
			{
				column.k(true);
				column.SupportedFilterOperation = filterOperation;
			}

			return column;
		}

		/// <summary>
		/// True only for JsonObject, Alarm and RRule; every other native type, JsonArray included,
		/// returns false.
		/// </summary>
		internal static bool IsObjectLikeType(ZohoNativeType nativeType)
		{
			switch (nativeType)
			{
				case ZohoNativeType.JsonObject:
				case ZohoNativeType.Alarm:
				case ZohoNativeType.RRule:
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True for JsonArray and MultiselectPickList only; MultiSelectLookup returns false.
		/// </summary>
		internal static bool IsMultiValueType(ZohoNativeType nativeType)
		{
			return nativeType == ZohoNativeType.JsonArray || nativeType == ZohoNativeType.MultiselectPickList;
		}

		/// <summary>
		/// Maps a Zoho type name string to a ZohoNativeType. Matching is exact and case-sensitive:
		/// RRULE and ALARM are upper case, event_reminder has an underscore, and all others are
		/// lower case. So "Text" or "rrule" throws NotSupportedException with the name in the
		/// message.
		/// </summary>
		private static ZohoNativeType ParseNativeType(string typeName)
		{
			switch (typeName)
			{
				case "text":
				{
					return ZohoNativeType.Text;
				}
				case "autonumber":
				{
					return ZohoNativeType.AutoNumber;
				}
				case "integer":
				{
					return ZohoNativeType.Integer;
				}
				case "longinteger":
				{
					return ZohoNativeType.LongInteger;
				}
				case "decimal":
				{
					return ZohoNativeType.Decimal;
				}
				case "percent":
				{
					return ZohoNativeType.Percent;
				}
				case "currency":
				{
					return ZohoNativeType.Currency;
				}
				case "double":
				{
					return ZohoNativeType.Double;
				}
				case "date":
				{
					return ZohoNativeType.Date;
				}
				case "datetime":
				{
					return ZohoNativeType.DateTime;
				}
				case "email":
				{
					return ZohoNativeType.Email;
				}
				case "phone":
				{
					return ZohoNativeType.Phone;
				}
				case "picklist":
				{
					return ZohoNativeType.PickList;
				}
				case "multiselectpicklist":
				{
					return ZohoNativeType.MultiselectPickList;
				}
				case "url":
				{
					return ZohoNativeType.URL;
				}
				case "textarea":
				{
					return ZohoNativeType.TextArea;
				}
				case "checkbox":
				{
					return ZohoNativeType.CheckBox;
				}
				case "boolean":
				{
					return ZohoNativeType.Boolean;
				}
				case "ownerlookup":
				{
					return ZohoNativeType.OwnerLookup;
				}
				case "lookup":
				{
					return ZohoNativeType.Lookup;
				}
				case "userlookup":
				{
					return ZohoNativeType.UserLookup;
				}
				case "website":
				{
					return ZohoNativeType.Website;
				}
				case "bigint":
				{
					return ZohoNativeType.BigInt;
				}
				case "formula":
				{
					return ZohoNativeType.Formula;
				}
				case "consentlookup":
				{
					return ZohoNativeType.ConsentLookup;
				}
				case "multiselectlookup":
				{
					return ZohoNativeType.MultiSelectLookup;
				}
				case "RRULE":
				{
					return ZohoNativeType.RRule;
				}
				case "subform":
				{
					return ZohoNativeType.SubForm;
				}
				case "event_reminder":
				{
					return ZohoNativeType.EventReminder;
				}
				case "ALARM":
				{
					return ZohoNativeType.Alarm;
				}
				case "profileimage":
				{
					return ZohoNativeType.ProfileImage;
				}
				case "jsonobject":
				{
					return ZohoNativeType.JsonObject;
				}
				case "jsonarray":
				{
					return ZohoNativeType.JsonArray;
				}
			}

			throw new NotSupportedException(string.Format("Zoho native type \'{0}\'.", (object)typeName));
		}

		/// <summary>
		/// Maps each native type to the DbType of its column. Lookup and OwnerLookup become Int64,
		/// while UserLookup, ConsentLookup and MultiSelectLookup become strings, as do SubForm,
		/// RRule, Alarm and the JSON types. All 33 values ParseNativeType can return have a case,
		/// so the throw is reached only by other enum values.
		/// </summary>
		private static DbType ToDbType(ZohoNativeType nativeType)
		{
			switch (nativeType)
			{
				case ZohoNativeType.Text:
				case ZohoNativeType.AutoNumber:
				case ZohoNativeType.Email:
				case ZohoNativeType.Phone:
				case ZohoNativeType.PickList:
				case ZohoNativeType.MultiselectPickList:
				case ZohoNativeType.URL:
				case ZohoNativeType.TextArea:
				case ZohoNativeType.Website:
				case ZohoNativeType.Formula:
				case ZohoNativeType.UserLookup:
				case ZohoNativeType.ConsentLookup:
				case ZohoNativeType.MultiSelectLookup:
				case ZohoNativeType.RRule:
				case ZohoNativeType.SubForm:
				case ZohoNativeType.Alarm:
				case ZohoNativeType.JsonObject:
				case ZohoNativeType.JsonArray:
				{
					return DbType.String;
				}
				case ZohoNativeType.OwnerLookup:
				case ZohoNativeType.Lookup:
				{
					return DbType.Int64;
				}
				case ZohoNativeType.CheckBox:
				case ZohoNativeType.Boolean:
				{
					return DbType.Boolean;
				}
				case ZohoNativeType.Integer:
				{
					return DbType.Int32;
				}
				case ZohoNativeType.LongInteger:
				case ZohoNativeType.BigInt:
				{
					return DbType.Int64;
				}
				case ZohoNativeType.Percent:
				case ZohoNativeType.Currency:
				case ZohoNativeType.Double:
				{
					return DbType.Double;
				}
				case ZohoNativeType.Decimal:
				{
					return DbType.Decimal;
				}
				case ZohoNativeType.Date:
				{
					return DbType.Date;
				}
				// EventReminder shares the DateTime mapping with DateTime.
				case ZohoNativeType.DateTime:
				case ZohoNativeType.EventReminder:
				{
					return DbType.DateTime;
				}
				// ProfileImage is the only native type mapped to Binary.
				case ZohoNativeType.ProfileImage:
				{
					return DbType.Binary;
				}
			}

			throw new InvalidOperationException(string.Format("Unsupported ZohoNativeType \'{0}\'.", nativeType.ToString()));
		}
	}
}

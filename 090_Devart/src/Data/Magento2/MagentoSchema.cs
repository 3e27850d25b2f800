/*
 * Builds the table, column and relation metadata that presents Magento 2 REST resources as
 * SQL-style tables. PopulateObjects registers each table through AddEntity, storing its REST path,
 * result names and parent link, and then sets per-table flags. PopulateObject later dispatches on
 * the table name to a Register...Column method, which defines columns through the RegisterColumn
 * helper family and declares relations with AddIndex and AddUniqueKey. ToDbType turns each Magento
 * type into a DbType. For Categories and Products, RegisterAttributes queries CategoryAttributes
 * or ProductAttributes over the stored connection while the schema is being built and adds each
 * visible custom attribute as an extra column.
 */
namespace Devart.Data.Magento2
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;

	using Devart.Data;
	using Devart.Data.Magento;

	/// <summary>
	/// Provides the schema information (tables, columns and relations) for the Magento 2 REST API entities.
	/// </summary>
	internal sealed class MagentoSchema : SchemaObjectCache
	{
		/// <summary>
		/// Only RegisterAttributes uses the connection, to run a SELECT over CategoryAttributes or
		/// ProductAttributes while Categories or Products columns are being defined. Building the
		/// schema for those two tables therefore needs a connection that can already execute
		/// queries.
		/// </summary>
		private MagentoConnection connection;
		private MagentoConnectionSettings settings;

		/// <summary>
		/// The name mapper goes to the SchemaObjectCache base, and the connection and settings are
		/// kept on this instance. The connection must be usable by the time Categories or Products
		/// are populated, because RegisterAttributes executes through it.
		/// </summary>
		internal MagentoSchema(MagentoConnection connection, INameMapper commandArgs, MagentoConnectionSettings settings) : base(commandArgs)
		{
			this.settings = settings;
			this.connection = connection;
		}

		/// <summary>
		/// The casts to EntityLink in AddEntity and PopulateObject expect definitions of this type.
		/// An object of any other type reaching them would throw InvalidCastException.
		/// </summary>
		protected override EntityDefinition CreateDefinition()
		{
			return new EntityLink(this);
		}

		/// <summary>
		/// Five-argument overload. Under C# overload rules, every five-argument AddEntity call
		/// lands here. Every four-argument call goes to the overload below, because that one needs
		/// no defaults filled in. This overload points the parent field, child field and parent
		/// resource at the same REST path. It stores arrayObj as the result name, keyField (a
		/// parent table such as "Products") as the next link, and keyRequest (a key column such as
		/// "ProductSku") as the result path. Callers override the child field or resource name
		/// afterwards where the REST layout differs.
		/// </summary>
		internal EntityLink AddEntity(string describeName, string path, string arrayObj, string keyField = null, string keyRequest = null)
		{
			EntityLink table = (EntityLink)AddObject(describeName);
			table.SetParentFieldName(path);
			table.SetChildFieldName(path);
			table.SetParentResourceName(path);
			table.SetNextLinkName(keyField);
			table.SetResultPath(keyRequest);
			table.SetResultName(arrayObj);
			return table;
		}
		/// <summary>
		/// Four-argument overload, chosen for every four-argument AddEntity call. It marks the
		/// table insertable but not updatable, deletable or searchable, and sets only the parent
		/// field name from the path. The third argument becomes the next link (for example
		/// "SalesOrders" for SalesOrderComments) and the fourth the result path. The child field,
		/// parent resource and result name are not set here. Because Updatable and Deletable are
		/// false, the path-based RegisterColumn overload later gives these tables' nested columns
		/// false ReadOnlyColumn and WriteOnlyColumn.
		/// </summary>
		internal EntityLink AddEntity(string describeName, string path, string arrayObj = null, string keyRequest = null)
		{
			EntityLink table = (EntityLink)AddObject(describeName);
			table.Insertable(true);
			table.Updatable(false);
			table.Deletable(false);
			table.Searchable(false);
			table.SetParentFieldName(path);
			table.SetNextLinkName(arrayObj);
			table.SetResultPath(keyRequest);
			return table;
		}
		/// <summary>
		/// Registers every table with its REST path and per-table flags, while PopulateObject
		/// defines the columns table by table. Each table name used here needs a case in
		/// PopulateObject. A child table passes its parent table and the name of its own key column
		/// (for example "SalesOrders" and "SalesOrderId"), and that name must match a column
		/// registered in the corresponding Register...Column method.
		/// </summary>
		protected override void PopulateObjects()
		{
			EntityLink table;

			// Five arguments, so the first overload runs: "category" becomes the result name and
			// no parent link is set.
			table = AddEntity("Categories", "categories", "category", null, null);
			table.SetIsDefault(false);
			// Four arguments select the second overload, so CategoryAttributes is insertable but
			// not updatable, deletable or searchable. PopulateObject gives it the
			// ProductAttributes column layout, which RegisterAttributes then reads for Categories.
			table = AddEntity("CategoryAttributes", "categories/attributes", null, null);
			table.SetIsReadOnly(true);

			// SetIsReadOnly matters beyond the table itself. RegisterColumn copies the table's
			// GetIsReadOnly value into UseDatabaseSchema and IdentityColumn of each column it
			// registers.
			table = AddEntity("Products", "products", "product", null, null);
			table.SetIsReadOnly(true);
			// The path carries a searchCriteria filter on type_id equal to configurable, so this
			// table lists only configurable products while sharing the products resource. The
			// child field name is then replaced with configurable-products.
			table = AddEntity("ConfigurableProducts", "products?searchCriteria[filter_groups][0][filters][0][field]=type_id&searchCriteria[filter_groups][0][filters][0][condition_type]=eq&searchCriteria[filter_groups][0][filters][0][value]=configurable", null, null);
			table.SetChildFieldName("configurable-products");
			table.SetIsReadOnly(true);
			table.SetIsDefault(false);
			// Five arguments. The empty string is stored as the result name, ConfigurableProducts
			// as the parent link and ParentSku as the result path.
			// RegisterConfigurableProductLinksColumn defines the ParentSku column that the result
			// path names.
			table = AddEntity("ConfigurableProductLinks", "children", "", "ConfigurableProducts", "ParentSku");
			table.SetParentKeyName("configurable-products");
			table.SetIsRequired(true);
			table.SetIsDefault(false);
			// The first overload sets options/all as parent field, child field and parent
			// resource. The last two are then narrowed to options. ProductSku in the last argument
			// names the parent key column that RegisterConfigurableProductOptionsColumn registers.
			table = AddEntity("ConfigurableProductOptions", "options/all", "option", "ConfigurableProducts", "ProductSku");
			table.SetParentKeyName("configurable-products");
			table.SetIsRequired(true);
			table.SetParentResourceName("options");
			table.SetChildFieldName("options");
			table.SetIsDefault(false);
			// Uses the same products path as Products. Its columns read the stock fields under
			// extension_attributes.stock_item of each product rather than a separate resource.
			table = AddEntity("InventoryStockItems", "products", null, null);
			table.SetIsReadOnly(true);
			// Attribute sets are read from the sets/list endpoint. Products.AttributeSetId and
			// ProductAttributeSetAttributes.AttributeSetId both link to its Id.
			table = AddEntity("ProductAttributeSets", "products/attribute-sets/sets/list", null, null);
			table.SetIsReadOnly(true);
			table = AddEntity("ProductAttributes", "products/attributes", "attribute", null, null);
			table.SetIsReadOnly(true);
			// Four arguments, so the second overload applies. ProductAttributeSets is the parent
			// link, and AttributeSetId, the key column defined in
			// RegisterProductAttributeSetAttributesColumn, is the result path. The parent key name
			// is set to products/attribute-sets.
			table = AddEntity("ProductAttributeSetAttributes", "attributes", "ProductAttributeSets", "AttributeSetId");
			table.SetIsDefault(false);
			table.SetParentKeyName("products/attribute-sets");
			table.SetIsRequired(true);
			// ProductSku here matches the ProductSku column in RegisterProductMediasColumn, which
			// references Products.Sku, so renaming either side breaks the link.
			table = AddEntity("ProductMedias", "media", "entry", "Products", "ProductSku");
			table.Deletable(false);
			table.SetIsDefault(false);
			// Category-product links are read under a category. Categories is the parent and
			// CategoryId the key column, while the products path and productLink result name
			// describe the nested resource.
			table = AddEntity("CategoryProducts", "products", "productLink", "Categories", "CategoryId");
			table.SetIsDefault(false);
			table.Deletable(false);
			// Downloadable links and their samples are read under a product, keyed by ProductSku.
			// The result names are link and sample.
			table = AddEntity("ProductDownloadableLinks", "downloadable-links", "link", "Products", "ProductSku");
			table.SetIsDefault(false);
			table = AddEntity("ProductDownloadableLinkSamples", "downloadable-links/samples", "sample", "Products", "ProductSku");
			table.SetIsDefault(false);
			
			// Customers is made sortable, readonly and non-default. The child field name set
			// afterwards is the same customers value the first overload already stored from the
			// path.
			table = AddEntity("Customers", "customers", "customer", null, null);
			table.SetIsSortable(true);
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			table.SetChildFieldName("customers");
			// Customer groups use the five-argument form with result name group and take the same
			// sortable, readonly and non-default flags as Customers.
			table = AddEntity("CustomerGroups", "customerGroups", "group", null, null);
			table.SetIsDefault(false);
			table.SetIsSortable(true);
			table.SetIsReadOnly(true);
			table.SetChildFieldName("customerGroups");
			// Addresses come from customers/addresses via the four-argument overload, so the
			// nested region columns defined for them get false ReadOnlyColumn and WriteOnlyColumn.
			table = AddEntity("CustomerAddresses", "customers/addresses", null, null);
			table.SetIsDefault(false);
			// Countries reads directory/countries. Its string Id is referenced by
			// CustomerAddresses, SalesOrders and TaxRates.
			table = AddEntity("Countries", "directory/countries", null, null);
			table.SetIsDefault(false);

			// SalesOrders sits at the orders path and is readonly. The comment, invoice, credit
			// memo and shipment tables below link back to it directly or through one of its
			// children.
			table = AddEntity("SalesOrders", "orders", null, null);
			table.SetIsReadOnly(true);
			// Comments sit under an order: SalesOrders is the parent link and SalesOrderId, a
			// column of RegisterSalesOrderCommentsColumn, the result path. The invoice, credit
			// memo and shipment comment tables below follow the same pattern with InvoiceId,
			// CreditMemoId and ShipmentId.
			table = AddEntity("SalesOrderComments", "comments", "SalesOrders", "SalesOrderId");
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			// Order items come from orders/items directly. Unlike the comments tables, they set no
			// parent link or result path.
			table = AddEntity("SalesOrderItems", "orders/items", null, null);
			table.SetIsReadOnly(true);
			table = AddEntity("SalesOrderInvoices", "invoices", null, null);
			table.SetIsReadOnly(true);
			table = AddEntity("SalesOrderInvoiceComments", "comments", "SalesOrderInvoices", "InvoiceId");
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			// Invoice items share the invoices path with SalesOrderInvoices and differ only by
			// SetResultKind("items"). The credit memo and shipment item tables below use the same
			// arrangement. The credit memo and shipment tables also set the parent resource name
			// to the singular creditmemo or shipment while keeping the plural path.
			table = AddEntity("SalesOrderInvoiceItems", "invoices", null, null);
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			table.SetResultKind("items");
			table = AddEntity("SalesOrderCreditMemos", "creditmemos", null, null);
			table.SetIsReadOnly(true);
			table.SetParentResourceName("creditmemo");
			table = AddEntity("SalesOrderCreditMemoComments", "comments", "SalesOrderCreditMemos", "CreditMemoId");
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			table = AddEntity("SalesOrderCreditMemoItems", "creditmemos", null, null);
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			table.SetParentResourceName("creditmemo");
			table.SetResultKind("items");
			table = AddEntity("SalesOrderShipments", "shipments", null, null);
			table.SetIsReadOnly(true);
			table.SetParentResourceName("shipment");
			table = AddEntity("SalesOrderShipmentComments", "comments", "SalesOrderShipments", "ShipmentId");
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			table = AddEntity("SalesOrderShipmentItems", "shipments", null, null);
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			table.SetParentResourceName("shipment");
			table.SetResultKind("items");
			// Tracks are the one shipment child built with the first overload. "entity" is the
			// result name, the child field becomes shipment/track and the parent resource
			// shipment. SetResultKind("tracks") separates these rows from the shipments rows that
			// share the path.
			table = AddEntity("SalesOrderShipmentTracks", "shipments", "entity", null, null);
			table.SetChildFieldName("shipment/track");
			table.Deletable(false);
			table.SetIsDefault(false);
			table.SetIsReadOnly(true);
			table.SetParentResourceName("shipment");
			table.SetResultKind("tracks");
			
			// The tax and sales-rule tables follow one pattern: a five-argument call naming the
			// result object, then readonly and sortable flags. TaxClasses is also made
			// non-deletable.
			table = AddEntity("TaxRates", "taxRates", "taxRate", null, null);
			table.SetIsReadOnly(true);
			table.SetIsSortable(true);

			table = AddEntity("TaxRules", "taxRules", "rule", null, null);
			table.SetIsReadOnly(true);
			table.SetIsSortable(true);

			table = AddEntity("TaxClasses", "taxClasses", "taxClass", null, null);
			table.SetIsReadOnly(true);
			table.SetIsSortable(true);
			table.Deletable(false);
			
			table = AddEntity("SalesRules", "salesRules", "rule", null, null);
			table.SetIsReadOnly(true);
			table.SetIsSortable(true);

			table = AddEntity("Coupons", "coupons", "coupon", null, null);
			table.SetIsReadOnly(true);
			table.SetIsSortable(true);
		}

		/// <summary>
		/// Defines the columns of one table by dispatching on its name to the matching
		/// Register...Column method. Each branch casts to EntityLink, relying on CreateDefinition
		/// producing that type.
		/// </summary>
		protected override void PopulateObject(EntityDefinition tables)
		{
			// Matching on the name is exact and case-sensitive, so these labels must equal the
			// names passed to AddEntity.
			switch (tables.Name())
			{
				case "Categories":
					RegisterCategoriesColumn((EntityLink)tables);
					return;
				case "Products":
					RegisterProductsColumn((EntityLink)tables);
					return;
				case "ConfigurableProducts":
					RegisterConfigurableProductsColumn((EntityLink)tables);
					return;
				case "ProductMedias":
					RegisterProductMediasColumn((EntityLink)tables);
					return;
				case "InventoryStockItems":
					RegisterInventoryStockItemsColumn((EntityLink)tables);
					return;
				case "ProductAttributeSets":
					RegisterProductAttributeSetsColumn((EntityLink)tables);
					return;
				case "ProductAttributes":
				// Both attribute tables share one column layout, so RegisterAttributes can query
				// either one with the same column names.
				case "CategoryAttributes":
					RegisterProductAttributesColumn((EntityLink)tables);
					return;
				case "ProductAttributeSetAttributes":
					RegisterProductAttributeSetAttributesColumn((EntityLink)tables);
					return;
				case "ConfigurableProductLinks":
					RegisterConfigurableProductLinksColumn((EntityLink)tables);
					return;
				case "ConfigurableProductOptions":
					RegisterConfigurableProductOptionsColumn((EntityLink)tables);
					return;
				case "ProductAttributeSetGroups":
					RegisterProductAttributeSetGroupsColumn((EntityLink)tables);
					return;
				case "CategoryProducts":
					RegisterCategoryProductsColumn((EntityLink)tables);
					return;
				case "ProductDownloadableLinks":
					RegisterProductDownloadableLinksColumn((EntityLink)tables);
					return;
				case "ProductDownloadableLinkSamples":
					RegisterProductDownloadableLinkSamplesColumn((EntityLink)tables);
					return;
					
				case "Customers":
					RegisterCustomersColumn((EntityLink)tables);
					return;
				case "CustomerGroups":
					RegisterCustomerGroupsColumn((EntityLink)tables);
					return;
				case "CustomerAddresses":
					RegisterCustomerAddressesColumn((EntityLink)tables);
					return;
				case "Countries":
					RegisterCountriesColumn((EntityLink)tables);
					return;

				case "SalesOrders":
					RegisterSalesOrdersColumn((EntityLink)tables);
					return;
				case "SalesOrderComments":
					RegisterSalesOrderCommentsColumn((EntityLink)tables);
					return;
				case "SalesOrderItems":
					RegisterSalesOrderItemsColumn((EntityLink)tables);
					return;
				case "SalesOrderInvoices":
					RegisterSalesOrderInvoicesColumn((EntityLink)tables);
					return;
				case "SalesOrderInvoiceComments":
					RegisterSalesOrderInvoiceCommentsColumn((EntityLink)tables);
					return;
				case "SalesOrderInvoiceItems":
					RegisterSalesOrderInvoiceItemsColumn((EntityLink)tables);
					return;
				case "SalesOrderCreditMemos":
					RegisterSalesOrderCreditMemosColumn((EntityLink)tables);
					return;
				case "SalesOrderCreditMemoComments":
					RegisterSalesOrderCreditMemoCommentsColumn((EntityLink)tables);
					return;
				case "SalesOrderCreditMemoItems":
					RegisterSalesOrderCreditMemoItemsColumn((EntityLink)tables);
					return;
				case "SalesOrderShipments":
					RegisterSalesOrderShipmentsColumn((EntityLink)tables);
					return;
				case "SalesOrderShipmentComments":
					RegisterSalesOrderShipmentCommentsColumn((EntityLink)tables);
					return;
				case "SalesOrderShipmentItems":
					RegisterSalesOrderShipmentItemsColumn((EntityLink)tables);
					return;
				case "SalesOrderShipmentTracks":
					RegisterSalesOrderShipmentTracksColumn((EntityLink)tables);
					return;

				case "TaxRates":
					RegisterTaxRatesColumn((EntityLink)tables);
					return;
				case "TaxRules":
					RegisterTaxRulesColumn((EntityLink)tables);
					return;
				case "TaxClasses":
					RegisterTaxClassesColumn((EntityLink)tables);
					return;

				case "SalesRules":
					RegisterSalesRulesColumn((EntityLink)tables);
					return;
				case "Coupons":
					RegisterCouponsColumn((EntityLink)tables);
					return;

				case "Carts":
					RegisterCartsColumn((EntityLink)tables);
					return;
				case "CartItems":
					RegisterCartItemsColumn((EntityLink)tables);
					return;
				// A name with no case throws NotSupportedException carrying that name. A table
				// added in PopulateObjects needs a case here before its columns can be loaded.
				default:
					throw new NotSupportedException(tables.Name());
			}
		}

		#region Categories

		/// <summary>
		/// Categories columns come in this order: an identity Id referenced by child categories and
		/// CategoryProducts, the core writable fields, extended menu and sort options, custom
		/// attributes read live from CategoryAttributes, and finally the timestamps.
		/// </summary>
		private void RegisterCategoriesColumn(EntityLink tables)
		{
			// isKey makes Id the key and access key, makes it non-nullable and clears its
			// ReadOnlyColumn and WriteOnlyColumn. IdentityColumn is then forced true whatever
			// GetIsReadOnly returned.
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = true;

			ForeignKeyInfo fk;

			// Each relation block uses the column variable as it stands, so a block must stay
			// directly after the registration of the column it describes. Id is referenced by
			// Categories.ParentId, the self relation for the category tree, and by
			// CategoryProducts.CategoryId. The matching AddUniqueKey entries appear on ParentId
			// below and in RegisterCategoryProductsColumn.
			fk = tables.AddIndex("Categories");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Categories";
			fk.ReferencedColumn = "ParentId";
			fk = tables.AddIndex("CategoryProducts");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CategoryProducts";
			fk.ReferencedColumn = "CategoryId";

			// Name is required on insert and also flagged RequiredForUpdate.
			// RegisterRequiredColumn has already made it non-nullable and set WriteOnlyColumn from
			// its default writable=true.
			column = RegisterRequiredColumn(tables, "Name", "name", MagentoNativeType.String, 100);
			column.RequiredForUpdate = true;
			
			// Boolean maps to DbType.Boolean, so the size 100 is not applied, because Size is set
			// only for string columns. RegisterColumn also sets IntBackendType for it. The "true"
			// default is paired with FillDdl.
			column = RegisterColumn(tables, "Is Active", "is_active", MagentoNativeType.Boolean, 100, false);
			column.DefaultValue = "true";
			column.FillDdl = true;

			column = RegisterColumn(tables, "Position", "position", MagentoNativeType.Integer, 100, false);
			column = RegisterNotWritableColumn(tables, "Level", "level", MagentoNativeType.Integer, 100, false);
			// ParentId defaults to "1" with FillDdl set, the same pairing RegisterAttributes uses
			// whenever a non-empty default exists. WriteOnlyColumn is set explicitly because
			// RegisterColumn does not touch it for non-key columns.
			column = RegisterColumn(tables, "ParentId", "parent_id", MagentoNativeType.Integer, -1, false);
			column.WriteOnlyColumn = false;
			column.DefaultValue = "1";
			column.FillDdl = true;

			// This is the other end of the self relation declared on Id above: ParentId points at
			// Categories.Id.
			fk = tables.AddUniqueKey("Categories");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Categories";
			fk.ReferencedColumn = "Id";
			
			// The first RegisterExtendedColumn overload marks these top-level fields as extended
			// info without giving them an API path.
			column = RegisterExtendedColumn(tables, "Include in Navigation Menu", "include_in_menu", MagentoNativeType.Boolean, 100, false);
			column = RegisterExtendedColumn(tables, "Available Product Listing Sort By", "available_sort_by", MagentoNativeType.JsonArray, 100, false);
			// Any exception from RegisterAttributes is caught and discarded, including a failed
			// query or an attribute type that ConvertFromApiType rejects. Categories keeps the
			// attribute columns added before the failure and still gets its timestamps.
			try
			{
				RegisterAttributes(tables, "CategoryAttributes", true);
			}
			catch
			{
			}
			// Passing true for extendedInfo marks these timestamps as extended info, while
			// Products passes false for the same columns. They are registered after
			// RegisterAttributes, so its duplicate check does not see them.
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime, 100, true);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime, 100, true);
		}

		#endregion
		#region Products

		/// <summary>
		/// Products columns come in this order: Id and Sku as the two keys other tables reference,
		/// core writable fields, enum fields with fixed option lists, stock fields read from
		/// extension_attributes.stock_item, custom attributes from ProductAttributes, and the
		/// timestamps.
		/// </summary>
		private void RegisterProductsColumn(EntityLink tables)
		{
			// Id gets the key flags from isKey, but AccessKeyField is cleared because Sku,
			// registered next, carries the access key for Products.
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;

			ForeignKeyInfo fk;
			// Relations from Products.Id. Index names add a suffix such as _Id or _ProductId,
			// which keeps them apart from the Sku-based names below (for example
			// SalesOrderItems_Id versus SalesOrderItems_Sky). The referencing table declares the
			// mirror AddUniqueKey, for example Products_Id in InventoryStockItems.
			fk = tables.AddIndex("InventoryStockItems_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "InventoryStockItems";
			fk.ReferencedColumn = "ProductId";
			fk = tables.AddIndex("ConfigurableProducts_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ConfigurableProducts";
			fk.ReferencedColumn = "Id";
			fk = tables.AddIndex("ConfigurableProductOptions_ProductId");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ConfigurableProductOptions";
			fk.ReferencedColumn = "ProductId";
			fk = tables.AddIndex("SalesOrderItems_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderItems";
			fk.ReferencedColumn = "ProductId";
			fk = tables.AddIndex("SalesOrderInvoiceItems_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoiceItems";
			fk.ReferencedColumn = "ProductId";
			fk = tables.AddIndex("SalesOrderCreditMemoItems_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemoItems";
			fk.ReferencedColumn = "ProductId";
			fk = tables.AddIndex("SalesOrderShipmentItems_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipmentItems";
			fk.ReferencedColumn = "ProductId";

			// Sku is required and unique. Unlike most required columns, it has WriteOnlyColumn
			// cleared and ReadOnlyGetColumn set. It also takes over AccessKeyField from Id.
			column = RegisterRequiredColumn(tables, "Sku", "sku", MagentoNativeType.String, 100);
			column.WriteOnlyColumn = false;
			column.Nullable = false;
			column.IsUnique = true;
			column.ReadOnlyGetColumn = true;

			column.AccessKeyField = true;
			// Relations keyed by Sku, for the tables that find their product by SKU. Each pairs
			// with an AddUniqueKey naming Products and Sku on the child, such as
			// ProductMedias.ProductSku and ConfigurableProductLinks.ChildSku.
			fk = tables.AddIndex("InventoryStockItems_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "InventoryStockItems";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("ProductMedias");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ProductMedias";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("CategoryProducts");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CategoryProducts";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("ProductDownloadableLinks");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ProductDownloadableLinks";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("ProductDownloadableLinkSamples");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ProductDownloadableLinkSamples";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("SalesOrderItems_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderItems";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("SalesOrderInvoiceItems_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoiceItems";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("SalesOrderCreditMemoItems_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemoItems";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("SalesOrderShipmentItems_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipmentItems";
			fk.ReferencedColumn = "ProductSku";
			fk = tables.AddIndex("ConfigurableProductLinks_ChildSku");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ConfigurableProductLinks";
			fk.ReferencedColumn = "ChildSku";

			column = RegisterRequiredColumn(tables, "Name", "name", MagentoNativeType.String, 100);
			// AttributeSetId is required and points at ProductAttributeSets.Id, mirrored by the
			// Products index declared on that table.
			column = RegisterRequiredColumn(tables, "AttributeSetId", "attribute_set_id", MagentoNativeType.Integer, 100);
			fk = tables.AddUniqueKey("ProductAttributeSets");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ProductAttributeSets";
			fk.ReferencedColumn = "Id";
			column = RegisterRequiredColumn(tables, "Price", "price", MagentoNativeType.Decimal, 100);
			// Each NamedValue pairs a display Name with the stored Value. Flag marks the option
			// matching the default, the same meaning RegisterAttributes gives it when it compares
			// option values with DefaultValue. Size 10 is the string length, since enums map to
			// DbType.String.
			column = RegisterColumn(tables, "Status", "status", MagentoNativeType.Enum, 10, false);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Enabled", Value = "1", Flag = true },
				new NamedValue { Name = "Disabled", Value = "2" }
			};
			column = RegisterColumn(tables, "Visibility", "visibility", MagentoNativeType.Enum, 25, false);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Not Visible Individually", Value = "1" },
				new NamedValue { Name = "Catalog", Value = "2" },
				new NamedValue { Name = "Search", Value = "3" },
				new NamedValue { Name = "Catalog,Search", Value = "4", Flag = true }
			};
			// Simple is flagged, and the "simple" default with FillDdl equals that flagged
			// option's Value. The column is a 15-character string.
			column = RegisterColumn(tables, "Type", "type_id", MagentoNativeType.Enum, 15, false);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Simple", Value = "simple", Flag = true },
				new NamedValue { Name = "Grouped", Value = "grouped" },
				new NamedValue { Name = "Configurable", Value = "configurable" },
				new NamedValue { Name = "Virtual", Value = "virtual" },
				new NamedValue { Name = "Bundle", Value = "bundle" },
				new NamedValue { Name = "Downloadable", Value = "downloadable" }
			};
			column.DefaultValue = "simple";
			column.FillDdl = true;

			column = RegisterColumn(tables, "Weight", "weight", MagentoNativeType.Decimal, 100, false);

			// Stock fields use the path-based overload. "extension_attributes.stock_item" splits
			// into two path segments, readOnly is false, size 100 and required false. The same set
			// is registered on InventoryStockItems with matching API names, though a few captions
			// differ there (UseConfigNotifyStockQty here, UseConfigNotifyStockQuantity there).
			column = RegisterExtendedColumn(tables, "Quantity", "qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "InStock", "is_in_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "QuantityUsesDecimals", "is_qty_decimal", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "MinQuantity", "min_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigMinQuantity", "use_config_min_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "MinSaleQuantity", "min_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigMinSaleQuantity", "use_config_min_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "MaxSaleQuantity", "max_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigMaxSaleQuantity", "use_config_max_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			// Backorders stores the codes "0", "1" and "2", with NoBackorders flagged as the
			// default. The column is a 35-character string.
			column = RegisterExtendedColumn(tables, "Backorders", "backorders", "extension_attributes.stock_item", MagentoNativeType.Enum, false, 35, false);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "NoBackorders", Value = "0", Flag = true },
				new NamedValue { Name = "AllowQtyBelowZero", Value = "1" },
				new NamedValue { Name = "AllowQtyBelowZeroAndNotifyCustomer", Value = "2" }
			};
			column = RegisterExtendedColumn(tables, "UseConfigBackorders", "use_config_backorders", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "NotifyStockQuantity", "notify_stock_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigNotifyStockQty", "use_config_notify_stock_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "EnableQtyIncrements", "enable_qty_increments", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigEnableQtyIncrements", "use_config_enable_qty_inc", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "QuantityIncrements", "qty_increments", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigQuantityIncrements", "use_config_qty_increments", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "ManageStock", "manage_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigManageStock", "use_config_manage_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "ShowDefaultNotificationMessage", "show_default_notification_message", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "LowStockDate", "low_stock_date", "extension_attributes.stock_item", MagentoNativeType.Date, false, 100, false);
		    column = RegisterExtendedColumn(tables, "StockStatusChangedAuto", "stock_status_changed_auto", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);

		    // As for Categories, exceptions from RegisterAttributes are discarded. Products keeps
		    // the columns added before a failure and continues with its timestamps.
		    try
			{
				RegisterAttributes(tables, "ProductAttributes", true);
			}
			catch
			{
			}
			
			// Here extendedInfo is false, unlike the Categories timestamps.
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime, 100, false);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime, 100, false);
		}

		/// <summary>
		/// Adds one column per visible custom attribute by querying attributeTable
		/// (CategoryAttributes or ProductAttributes) through the connection. It relies on the
		/// column names defined in RegisterProductAttributesColumn. Renaming Visible, DefaultLabel,
		/// AttributeCode, Type, Unique, DefaultValue, BackendType, Required or Options there makes
		/// GetOrdinal fail here. extendedInfoOnly is copied into ExtendedInfoField of every added
		/// column, and both callers pass true.
		/// </summary>
		private void RegisterAttributes(EntityLink table, string attributeTable, bool extendedInfoOnly = false)
		{
			// GetColumn fetches the attribute table's definition by name so that its fields can be
			// listed in the SELECT.
			EntityDefinition attributes = (EntityDefinition)GetColumn(attributeTable);
			Expressions.SqlSelect cmd = new Expressions.SqlSelect();
			cmd.From = new Expressions.SqlTable(attributeTable);
			// Every field of the attribute table is selected, so the ordinals looked up below
			// exist as long as those column names exist.
			foreach (ColumnMetadata field in attributes.Fields())
				cmd.AddColumn(new Expressions.SqlColumn() { Name = field.Name });

			// Executes through the live connection and buffers the rows. A query or API error here
			// propagates to the caller, and both callers catch it.
			var statement = connection.Execute(cmd, true);
			IDataRecordReader reader = statement.Read(new ParameterCollection(), FetchMode.Buffered);
			// Each pass of the loop reads one attribute row.
			while (reader.NextResult())
			{
				// Hidden attributes are skipped before any field is touched.
				if (!reader.GetBoolean(reader.GetOrdinal("Visible")))
					continue;

				string defaultLabel = reader.GetString(reader.GetOrdinal("DefaultLabel"));
				string attributeCode = reader.GetString(reader.GetOrdinal("AttributeCode"));
				string type = reader.GetString(reader.GetOrdinal("Type"));
				// A row is used only when label, code and type are all non-empty and no existing
				// field shares its caption or API name. The check covers built-in columns and
				// earlier attributes. For example, an attribute with code "name" is skipped on
				// Products because the Name column already has ApiName "name", even if the labels
				// differ.
				if (!string.IsNullOrEmpty(defaultLabel) &&
					!string.IsNullOrEmpty(attributeCode) &&
					!string.IsNullOrEmpty(type) &&
					!table.Fields().OfType<ApiField>().Any(field => field.Caption == defaultLabel || field.ApiName == attributeCode))
				{
					// The field is obtained under the attribute's label, so the label becomes the
					// column name. It is marked read-only, non-identity and outside the database
					// schema. Its API path is custom_attributes and its API name the attribute
					// code.
					ApiField column = table.GetField2(defaultLabel);
					column.ExtendedInfoField = extendedInfoOnly;
					column.ReadOnly = true;
					column.IdentityColumn = false;
					column.UseDatabaseSchema = false;

					column.ApiName = attributeCode;
					column.APIPath = new[] { "custom_attributes" };
					// Uniqueness and the default come straight from the attribute row.
					column.IsUnique = reader.GetBoolean(reader.GetOrdinal("Unique"));
					// An empty default becomes null, and FillDdl is set only when a non-empty
					// default remains, so "" and a missing default behave the same.
					column.DefaultValue = reader.GetString(reader.GetOrdinal("DefaultValue"));
					if (string.IsNullOrEmpty(column.DefaultValue))
						column.DefaultValue = null;
					column.FillDdl = !string.IsNullOrEmpty(column.DefaultValue);
					// ConvertFromApiType throws ArgumentException for an unlisted type name, which
					// ends the whole loop. The caller's empty catch leaves the attributes already
					// added in place.
					MagentoNativeType magentoType = ConvertFromApiType(type);
					// Only a BackendType of exactly "int" sets IntBackendType. Any other backend
					// leaves the flag as the field already had it.
					if (reader.GetString(reader.GetOrdinal("BackendType")) == "int")
						column.IntBackendType = true;
					column.MagentoType = (int)magentoType;
					column.DataType = ToDbType(magentoType);
					// Text-like types get a size. Select maps to Enum, then String, size 50.
					// MultiSelect maps to MultiEnum, also String but not Enum, so 255. TextArea is
					// String, 255 raised to 2000. Tax maps to JsonArray, then String, 255 raised
					// to 2000. Date, Boolean and Price map to non-string DbTypes and get no size.
					if (column.DataType == DbType.String)
					{
						column.Size = (magentoType == MagentoNativeType.Enum ? 50 : 255);
						if (type == "TextArea" || type == "Tax")
							column.Size = 2000;
					}
					// category_ids is overridden regardless of its reported type: MagentoType is
					// set to the raw code 10, the DbType to String and the size to 2000.
					if (attributeCode == "category_ids")
					{
						column.MagentoType = 10;
						column.DataType = DbType.String;
						column.Size = 2000;
					}

					// An attribute counts as required only if the field is not a key, the row
					// reports Required, and the type is neither Select nor MultiSelect.
					// Select-type attributes are therefore never required, even when flagged.
					column.Required = !column.IsKey && reader.GetBoolean(reader.GetOrdinal("Required")) && magentoType != MagentoNativeType.Enum && magentoType != MagentoNativeType.MultiEnum;
					// For select types, the options come from the Options JSON text, an array of
					// objects with label and value. Entries with an empty value are dropped, and
					// Flag marks the entry whose value equals DefaultValue. For example,
					// [{"label":" ","value":""},{"label":"Red","value":"5"}] with default "5"
					// yields one flagged option, Red = 5. Empty Options text leaves Columns as the
					// field already had it.
					if (magentoType == MagentoNativeType.Enum || magentoType == MagentoNativeType.MultiEnum)
					{
						column.CreateMetaValues = true;
						column.AllowMultiValuedEnum = (magentoType == MagentoNativeType.MultiEnum);
						string options = reader.GetString(reader.GetOrdinal("Options"));
						if (!string.IsNullOrEmpty(options))
						{
							Newtonsoft.Json.Linq.JArray array = Newtonsoft.Json.Linq.JArray.Parse(options);
							List<NamedValue> values = new List<NamedValue>();
							for (int i = 0;
								i < array.Count;
								i++)
							{
								string value = (string)array[i]["value"];
								if (!string.IsNullOrEmpty(value))
									values.Add(new NamedValue { Name = (string)array[i]["label"], Value = value, Flag = string.Equals((string)array[i]["value"], column.DefaultValue) });
							}
							// Columns receives the filtered list, so it can hold fewer options
							// than the JSON array.
							column.Columns = values.ToArray();
						}
					}
				}
			}
		}


		/// <summary>
		/// Maps the capitalised attribute type names, the Name entries of the Type enum in
		/// RegisterProductAttributesColumn, to MagentoNativeType. String switch matching is exact
		/// and case-sensitive, so a lower-case value such as "text" falls to the default branch and
		/// throws.
		/// </summary>
		private MagentoNativeType ConvertFromApiType(string type)
		{
			switch (type)
			{
				case "Text":
				case "TextArea":
				case "Gallery":
				case "Image":
				case "MediaImage":
					return MagentoNativeType.String;
				case "Date":
					return MagentoNativeType.Date;
				case "Select":
					return MagentoNativeType.Enum;
				case "MultiSelect":
					return MagentoNativeType.MultiEnum;
				case "Boolean":
					return MagentoNativeType.Boolean;
				case "Price":
					return MagentoNativeType.Decimal;
				// Tax attributes become JsonArray, which ToDbType turns into a string, and
				// RegisterAttributes then gives them size 2000.
				case "Tax":
					return MagentoNativeType.JsonArray;
				default:
					throw new ArgumentException(string.Format("Invalid attribute type '{0}'.", type));
			}

		}

		/// <summary>
		/// Stock item view of products. It reads the products resource, takes most fields from
		/// extension_attributes.stock_item, and uses the product's own id and sku as links back to
		/// Products. Because the table comes from the four-argument AddEntity, its nested columns
		/// have false ReadOnlyColumn and WriteOnlyColumn.
		/// </summary>
		private void RegisterInventoryStockItemsColumn(EntityLink tables)
		{
			// The key is the stock item's item_id. The path-based overload has no isKey parameter,
			// so only IsKey is set afterwards, and the other key flags RegisterColumn sets for
			// isKey are not applied.
			ApiField column = RegisterExtendedColumn(tables, "Id", "item_id", "extension_attributes.stock_item", MagentoNativeType.Integer, false, 100, false);
			column.IsKey = true;
			column = RegisterExtendedColumn(tables, "StockId", "stock_id", "extension_attributes.stock_item", MagentoNativeType.Integer, false, 100, false);
			// ProductId and ProductSku are top-level product fields. AccessKeyField goes to
			// ProductSku, matching Products, where Sku rather than Id holds it.
			column = RegisterColumn(tables, "ProductId", "id", MagentoNativeType.Integer, 100, false);
			column.AccessKeyField = false;
			ForeignKeyInfo fk;
			fk = tables.AddUniqueKey("Products_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "ProductSku", "sku", MagentoNativeType.String, 100, false);
			column.AccessKeyField = true;
			fk = tables.AddUniqueKey("Products_SKU");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			column = RegisterExtendedColumn(tables, "Quantity", "qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "InStock", "is_in_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "QuantityUsesDecimals", "is_qty_decimal", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "MinQuantity", "min_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigMinQuantity", "use_config_min_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "MinSaleQuantity", "min_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigMinSaleQuantity", "use_config_min_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "MaxSaleQuantity", "max_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigMaxSaleQuantity", "use_config_max_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "Backorders", "backorders", "extension_attributes.stock_item", MagentoNativeType.Enum, false, 35, false);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "NoBackorders", Value = "0", Flag = true },
				new NamedValue { Name = "AllowQtyBelowZero", Value = "1" },
				new NamedValue { Name = "AllowQtyBelowZeroAndNotifyCustomer", Value = "2" }
			};
			column = RegisterExtendedColumn(tables, "UseConfigBackorders", "use_config_backorders", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "NotifyStockQuantity", "notify_stock_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigNotifyStockQuantity", "use_config_notify_stock_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "EnableQuantityIncrements", "enable_qty_increments", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigEnableQuantityIncrements", "use_config_enable_qty_inc", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "QuantityIncrements", "qty_increments", "extension_attributes.stock_item", MagentoNativeType.Decimal, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigQuantityIncrements", "use_config_qty_increments", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "ManageStock", "manage_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "UseConfigManageStock", "use_config_manage_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "ShowDefaultNotificationMessage", "show_default_notification_message", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
			column = RegisterExtendedColumn(tables, "LowStockDate", "low_stock_date", "extension_attributes.stock_item", MagentoNativeType.Date, false, 100, false);
		    column = RegisterExtendedColumn(tables, "StockStatusChangedAuto", "stock_status_changed_auto", "extension_attributes.stock_item", MagentoNativeType.Boolean, false, 100, false);
		}

		#endregion
		#region Product Attribute Sets

		/// <summary>
		/// Attribute sets: Id, from attribute_set_id, is the key that Products.AttributeSetId and
		/// ProductAttributeSetAttributes.AttributeSetId reference. IdentityColumn and
		/// AccessKeyField are cleared after isKey sets the key flags.
		/// </summary>
		private void RegisterProductAttributeSetsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "attribute_set_id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = false;
			column.AccessKeyField = false;
			fk = tables.AddIndex("Products");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "AttributeSetId";
			fk = tables.AddIndex("ProductAttributeSetAttributes");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ProductAttributeSetAttributes";
			fk.ReferencedColumn = "AttributeSetId";
			column = RegisterColumn(tables, "Name", "attribute_set_name", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "SortOrder", "sort_order", MagentoNativeType.Integer, 100);
			column = RegisterColumn(tables, "EntityTypeId", "entity_type_id", MagentoNativeType.Integer, 100);
		}
		#endregion
		#region Product Attributes
		
		/// <summary>
		/// PopulateObject uses this layout for both ProductAttributes and CategoryAttributes. Id is
		/// the attribute_id referenced by ConfigurableProductOptions.AttributeId, and AttributeCode
		/// rather than Id carries the access key.
		/// </summary>
		private void RegisterProductAttributesColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "attribute_id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			column.RequiredForUpdate = true;
			fk = tables.AddIndex("ConfigurableProductOptions_AttributeId");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ConfigurableProductOptions";
			fk.ReferencedColumn = "AttributeId";
			// DefaultLabel is required on insert but made nullable again, overriding
			// RegisterRequiredColumn.
			column = RegisterRequiredColumn(tables, "DefaultLabel", "default_frontend_label", MagentoNativeType.String, 100);
			column.Nullable = true;
			column.IdentityColumn = false;
			// writable=false leaves WriteOnlyColumn false. The stored values are the lower-case
			// frontend_input codes, and the capitalised Names are the strings ConvertFromApiType
			// has cases for. "weee" is stored under the Name Tax.
			column = RegisterRequiredColumn(tables, "Type", "frontend_input", MagentoNativeType.Enum, 20, false);
			column.Nullable = true;
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Text", Value = "text", Flag = true },
				new NamedValue { Name = "TextArea", Value = "textarea" },
				new NamedValue { Name = "Date", Value = "date" },
				new NamedValue { Name = "Boolean", Value = "boolean" },
				new NamedValue { Name = "Select", Value = "select" },
				new NamedValue { Name = "MultiSelect", Value = "multiselect" },
				new NamedValue { Name = "Price", Value = "price" },
				new NamedValue { Name = "MediaImage", Value = "media_image" },
				new NamedValue { Name = "Image", Value = "image" },
				new NamedValue { Name = "Tax", Value = "weee" },
				new NamedValue { Name = "Gallery", Value = "gallery" }
			};
			// AttributeCode is unique, required for update and holds the access key.
			// RegisterAttributes uses its value as the ApiName of each custom-attribute column.
			column = RegisterColumn(tables, "AttributeCode", "attribute_code", MagentoNativeType.String, 100);
			column.RequiredForUpdate = true;
			column.WriteOnlyColumn = false;
			column.IsUnique = true;
			column.AccessKeyField = true;
			column = RegisterColumn(tables, "Visible", "is_visible", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "Required", "is_required", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "Unique", "is_unique", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "DefaultValue", "default_value", MagentoNativeType.String, 500);
			// Options holds the raw JSON array as a 10000-character string, and RegisterAttributes
			// parses it to build enum option lists.
			column = RegisterColumn(tables, "Options", "options", MagentoNativeType.JsonArray, 10000);
			column = RegisterColumn(tables, "Filterable", "is_filterable", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "Searchable", "is_searchable", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "Comparable", "is_comparable", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "ApplyTo", "apply_to", MagentoNativeType.JsonArray, 500);
			column = RegisterColumn(tables, "Scope", "scope", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "Position", "position", MagentoNativeType.Integer, 100);
			// Not writable. RegisterAttributes compares its value with "int".
			column = RegisterNotWritableColumn(tables, "BackendType", "backend_type", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "FrontendLabels", "frontend_labels", MagentoNativeType.JsonArray, 500);
			column = RegisterColumn(tables, "FrontendClass", "frontend_class", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "UserDefined", "is_user_defined", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "VisibleOnFront", "is_visible_on_front", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "UsedForSortBy", "used_for_sort_by", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "UsedInProductListing", "used_in_product_listing", MagentoNativeType.Boolean, 100);
			column = RegisterNotWritableColumn(tables, "UsedInGrid", "is_used_in_grid", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "VisibleInGrid", "is_visible_in_grid", MagentoNativeType.Boolean, 100);
			column.WriteOnlyColumn = false;
			column = RegisterColumn(tables, "FilterableInGrid", "is_filterable_in_grid", MagentoNativeType.Boolean, 100);
			column.WriteOnlyColumn = false;
			column = RegisterColumn(tables, "VisibleInAdvancedSearch", "is_visible_in_advanced_search", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "FilterableInSearch", "is_filterable_in_search", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "UsedForPromoRules", "is_used_for_promo_rules", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "HtmlAllowedOnFront", "is_html_allowed_on_front", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "WysiwygEnabled", "is_wysiwyg_enabled", MagentoNativeType.Boolean, 100);			
			column = RegisterColumn(tables, "EntityTypeId", "entity_type_id", MagentoNativeType.Integer, 100);
		}
		#endregion
		#region Product Attribute Sets Attributes
		
		/// <summary>
		/// Attributes within a set, read under ProductAttributeSets. AttributeSetId is a second key
		/// column and the identity column, matching the AttributeSetId result path set in
		/// PopulateObjects.
		/// </summary>
		private void RegisterProductAttributeSetAttributesColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "attribute_id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			column = RegisterColumn(tables, "AttributeSetId", "attribute_set_id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = true;
			column.AccessKeyField = false;
			fk = tables.AddUniqueKey("ProductAttributeSets");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ProductAttributeSets";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "DefaultLabel", "default_frontend_label", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "Type", "frontend_input", MagentoNativeType.Enum, 20);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Text", Value = "text", Flag = true },
				new NamedValue { Name = "TextArea", Value = "textarea" },
				new NamedValue { Name = "Date", Value = "date" },
				new NamedValue { Name = "Boolean", Value = "boolean" },
				new NamedValue { Name = "Select", Value = "select" },
				new NamedValue { Name = "MultiSelect", Value = "multiselect" },
				new NamedValue { Name = "Price", Value = "price" },
				new NamedValue { Name = "MediaImage", Value = "media_image" },
				new NamedValue { Name = "Image", Value = "image" },
				new NamedValue { Name = "Tax", Value = "weee" },
				new NamedValue { Name = "Gallery", Value = "gallery" }
			};
			column = RegisterColumn(tables, "AttributeCode", "attribute_code", MagentoNativeType.String, 100);
			column.IsUnique = true;
			column = RegisterColumn(tables, "Required", "is_required", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "Unique", "is_unique", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "DefaultValue", "default_value", MagentoNativeType.String, 500);
			column = RegisterColumn(tables, "Options", "options", MagentoNativeType.JsonArray, 10000);
			column = RegisterColumn(tables, "BackendType", "backend_type", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "FrontendLabels", "frontend_labels", MagentoNativeType.JsonArray, 1000);
			column = RegisterColumn(tables, "FrontendClass", "frontend_class", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "UserDefined", "is_user_defined", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "EntityTypeId", "entity_type_id", MagentoNativeType.Integer, 100);
		}

		#endregion
		#region Product Attribute Sets Groups
		
		/// <summary>
		/// Attribute groups within a set. AttributeSetId references ProductAttributeSets.Id.
		/// </summary>
		private void RegisterProductAttributeSetGroupsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;
						
			ApiField column = RegisterColumn(tables, "Id", "attribute_group_id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			column = RegisterColumn(tables, "Name", "attribute_group_name", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "AttributeSetId", "attribute_set_id", MagentoNativeType.Integer, 100);
			fk = tables.AddUniqueKey("ProductAttributeSets");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ProductAttributeSets";
			fk.ReferencedColumn = "Id";
		}
		#endregion
		#region Product Medias
		
		/// <summary>
		/// Media entries under a product. The product SKU is the parent key, and File, ImageType
		/// and ImageContent sit in the nested content object, each marked required.
		/// </summary>
		private void RegisterProductMediasColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = true;
			column.IdentityColumn = true;
			// ProductSku is required, marked as identity, keeps WriteOnlyColumn false and
			// references Products.Sku. Its name is the result path PopulateObjects gives this
			// table.
			column = RegisterRequiredColumn(tables, "ProductSku", "sku", MagentoNativeType.String, 100);
			column.Required = true;
			column.WriteOnlyColumn = false;
			column.IdentityColumn = true;
			fk = tables.AddUniqueKey("Products");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			column = RegisterColumn(tables, "MediaType", "media_type", MagentoNativeType.String, 100);
			column.DefaultValue = "image";
			column.FillDdl = true;
			column = RegisterColumn(tables, "Label", "label", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "Position", "position", MagentoNativeType.Integer, 100);
			column = RegisterColumn(tables, "Disabled", "disabled", MagentoNativeType.Boolean, 100);
			column.DefaultValue = "false";
			column.FillDdl = true;
			column = RegisterColumn(tables, "Types", "types", MagentoNativeType.JsonArray, 1000);
			// Path-based overload with the single segment "content": the bool is readOnly=false
			// and 500 is the size. With Deletable(false) as set in PopulateObjects,
			// WriteOnlyColumn comes out false for these content columns.
			column = RegisterColumn(tables, "File", "name", "content", MagentoNativeType.String, false, 500);
			column.Required = true;
			// The stored values are MIME types and the Names are file extensions, with image/jpg
			// flagged as the default. The column is a 20-character string.
			column = RegisterColumn(tables, "ImageType", "type", "content", MagentoNativeType.Enum, false, 20);
			column.Required = true;
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "jpg", Value = "image/jpg", Flag = true },
				new NamedValue { Name = "jpeg", Value = "image/jpeg" },
				new NamedValue { Name = "gif", Value = "image/gif" },
				new NamedValue { Name = "png", Value = "image/png" }
			};
			// Binary maps to DbType.Binary, so the int.MaxValue size is not applied, because Size
			// is set only for string columns.
			column = RegisterColumn(tables, "ImageContent", "base64EncodedData", "content", MagentoNativeType.Binary, false, int.MaxValue);
			column.Required = true;
			
		}
		#endregion
		#region Category Products
		
		/// <summary>
		/// Product assignments within a category. Both key columns are marked ReadOnlyColumn after
		/// registration. DMLBodyName gives them the body names sku and category_id, while
		/// CategoryId reads the API field id.
		/// </summary>
		private void RegisterCategoryProductsColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "ProductSku", "sku", MagentoNativeType.String, 100, true);
			column.DMLBodyName = "sku";
			column.ReadOnlyColumn = true;
			column.Required = true;
			column.AccessKeyField = true;

			ForeignKeyInfo fk;
			fk = tables.AddUniqueKey("Products");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			// CategoryId is the identity column and the result path PopulateObjects gives this
			// table. It references Categories.Id, mirroring the CategoryProducts index on
			// Categories.
			column = RegisterColumn(tables, "CategoryId", "id", MagentoNativeType.Integer, -1, true);
			column.DMLBodyName = "category_id";
			column.ReadOnlyColumn = true;
			column.Required = true;
			column.IdentityColumn = true;
			column.AccessKeyField = false;
			fk = tables.AddUniqueKey("Categories");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Categories";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Position", "position", MagentoNativeType.Integer, 100);
		}
		#endregion
		#region Product Downloadable Links
		
		/// <summary>
		/// Downloadable links under a product. ProductSku is the identity parent key, and Id holds
		/// the access key but is not identity. Price, MaxDownloads and SortOrder default to "0"
		/// with FillDdl and are required for update.
		/// </summary>
		private void RegisterProductDownloadableLinksColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = true;
			column.IdentityColumn = false;
			column = RegisterRequiredColumn(tables, "ProductSku", "sku", MagentoNativeType.String, 100);
			column.WriteOnlyColumn = false;
			column.IdentityColumn = true;
			ForeignKeyInfo fk;
			fk = tables.AddUniqueKey("Products");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			column = RegisterRequiredColumn(tables, "Title", "title", MagentoNativeType.String, 100);
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "Shareable", "is_shareable", MagentoNativeType.Boolean, 100);
			column = RegisterColumn(tables, "Price", "price", MagentoNativeType.Decimal, 100);
			column.DefaultValue = "0";
			column.FillDdl = true;
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "MaxDownloads", "number_of_downloads", MagentoNativeType.Integer, 100);
			column.RequiredForUpdate = true;
			column.DefaultValue = "0";
			column.FillDdl = true;
			column = RegisterColumn(tables, "SortOrder", "sort_order", MagentoNativeType.Integer, 100);
			column.RequiredForUpdate = true;
			column.DefaultValue = "0";
			column.FillDdl = true;
			// LinkType is required, with options url and file and url flagged. SampleType below
			// offers the same pair but is optional.
			column = RegisterRequiredColumn(tables, "LinkType", "link_type", MagentoNativeType.Enum, 10);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Url", Value = "url", Flag = true },
				new NamedValue { Name = "File", Value = "file" }
			};
			column = RegisterColumn(tables, "LinkUrl", "link_url", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "LinkFile", "link_file", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "SampleType", "sample_type", MagentoNativeType.Enum, 10);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Url", Value = "url", Flag = true },
				new NamedValue { Name = "File", Value = "file" }
			};
			column = RegisterColumn(tables, "SampleUrl", "sample_url", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "SampleFile", "sample_file", MagentoNativeType.String, 100);
		}
		#endregion
		#region Product Downloadable Link Samples
		
		/// <summary>
		/// Samples follow the link table's layout without price, download count or link fields.
		/// Here SampleType is required.
		/// </summary>
		private void RegisterProductDownloadableLinkSamplesColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = true;
			column.IdentityColumn = false;
			column = RegisterRequiredColumn(tables, "ProductSku", "sku", MagentoNativeType.String, 100);
			column.WriteOnlyColumn = false;
			column.IdentityColumn = true;
			ForeignKeyInfo fk;
			fk = tables.AddUniqueKey("Products");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			column = RegisterRequiredColumn(tables, "Title", "title", MagentoNativeType.String, 100);
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "SortOrder", "sort_order", MagentoNativeType.Integer, 100);
			column.RequiredForUpdate = true;
			column.DefaultValue = "0";
			column.FillDdl = true;
			column = RegisterRequiredColumn(tables, "SampleType", "sample_type", MagentoNativeType.Enum, 10);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Url", Value = "url", Flag = true },
				new NamedValue { Name = "File", Value = "file" }
			};
			column = RegisterColumn(tables, "SampleUrl", "sample_url", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "SampleFile", "sample_file", MagentoNativeType.String, 100);
		}
		#endregion
		#region Configurable Products
		
		/// <summary>
		/// Columns for the configurable-only product listing. Id references Products.Id, and Sku is
		/// referenced by ConfigurableProductLinks.ParentSku and
		/// ConfigurableProductOptions.ProductSku.
		/// </summary>
		private void RegisterConfigurableProductsColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			ForeignKeyInfo fk;
			fk = tables.AddUniqueKey("Products_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Id";

			// Sku, Name, Price, Status and the timestamps clear IdentityColumn. RegisterColumn
			// copies GetIsReadOnly into that flag, and PopulateObjects calls SetIsReadOnly(true)
			// on this table.
			column = RegisterColumn(tables, "Sku", "sku", MagentoNativeType.String, 100);
			column.Nullable = false;
			column.IsUnique = true;
			column.AccessKeyField = true;
			column.IdentityColumn = false;
			fk = tables.AddIndex("ConfigurableProductLinks_ParentSku");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ConfigurableProductLinks";
			fk.ReferencedColumn = "ParentSku";
			fk = tables.AddIndex("ConfigurableProductOptions_ProductSku");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ConfigurableProductOptions";
			fk.ReferencedColumn = "ProductSku";
			column = RegisterColumn(tables, "Name", "name", MagentoNativeType.String, 100);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Price", "price", MagentoNativeType.Decimal, 100);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Status", "status", MagentoNativeType.Enum, 10);
			column.IdentityColumn = false;
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Enabled", Value = "1", Flag = true },
				new NamedValue { Name = "Disabled", Value = "2" }
			};
			column = RegisterColumn(tables, "Visibility", "visibility", MagentoNativeType.Enum, 25);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Not Visible Individually", Value = "1" },
				new NamedValue { Name = "Catalog", Value = "2" },
				new NamedValue { Name = "Search", Value = "3" },
				new NamedValue { Name = "Catalog,Search", Value = "4", Flag = true }
			};
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime, 100);
			column.IdentityColumn = false;
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime, 100);
			column.IdentityColumn = false;
		}
		#endregion
		#region Configurable Product Options
		
		/// <summary>
		/// Options of a configurable product. Id and ProductSku are both identity columns,
		/// ProductSku is the result path from PopulateObjects, and ProductId is a non-writable link
		/// to Products.Id.
		/// </summary>
		private void RegisterConfigurableProductOptionsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = true;
			column = RegisterRequiredColumn(tables, "ProductSku", "sku", MagentoNativeType.String, 100);
			column.IdentityColumn = true;
			column.ReadOnlyGetColumn = true;
			fk = tables.AddUniqueKey("ConfigurableProductOptions_ProductSku");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ConfigurableProducts";
			fk.ReferencedColumn = "Sku";
			column = RegisterNotWritableColumn(tables, "ProductId", "product_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("ConfigurableProductOptions_ProductId");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Id";
			
			// AttributeId is constrained to the attribute table, ProductAttributes (its Id is
			// attribute_id); the name must match a registered table for the relation to resolve.
			column = RegisterRequiredColumn(tables, "AttributeId", "attribute_id", MagentoNativeType.Integer, 100);
			fk = tables.AddUniqueKey("ConfigurableProductOptions_AttributeId");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ProductAttributes";
			fk.ReferencedColumn = "Id";
			column = RegisterRequiredColumn(tables, "Label", "label", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "Position", "position", MagentoNativeType.Integer, 100);
			// Values is required on insert but nullable, keeps WriteOnlyColumn false, and has no
			// practical length cap because JsonArray maps to DbType.String with size int.MaxValue.
			column = RegisterRequiredColumn(tables, "Values", "values", MagentoNativeType.JsonArray, int.MaxValue);
			column.WriteOnlyColumn = false;
			column.Nullable = true;
		}
		#endregion
		#region Configurable Product Links
		
		/// <summary>
		/// Parent-child links of a configurable product. Both columns read the API field sku and
		/// both are keys. ParentSku is the identity column named by the result path in
		/// PopulateObjects. ChildSku carries the access key and is written under the body name
		/// childSku. Each has its own relation, to ConfigurableProducts.Sku and to Products.Sku.
		/// </summary>
		private void RegisterConfigurableProductLinksColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;
			ApiField column = RegisterRequiredColumn(tables, "ParentSku", "sku", MagentoNativeType.String, 100);
			column.IsKey = true;
			column.WriteOnlyColumn = false;
			column.IdentityColumn = true;
			fk = tables.AddUniqueKey("ConfigurableProductLinks_ParentSku");
			fk.ReferencedTable = column;
			fk.ParentColumn = "ConfigurableProducts";
			fk.ReferencedColumn = "Sku";
			column = RegisterRequiredColumn(tables, "ChildSku", "sku", MagentoNativeType.String, 100);
			column.DMLBodyName = "childSku";
			column.IsKey = true;
			column.WriteOnlyColumn = false;
			column.IdentityColumn = false;
			column.AccessKeyField = true;
			fk = tables.AddUniqueKey("ConfigurableProductLinks_ChildSku");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
		}
		#endregion
		/// <summary>
		/// Core column helper. The other helpers call it directly or through the nested-field
		/// overload. It gets the field by column name through GetField2 and sets the API name, the
		/// raw Magento type code and its DbType. It sets IntBackendType for booleans and
		/// CreateMetaValues for Enum but not MultiEnum. It copies the table's GetIsReadOnly value
		/// into UseDatabaseSchema and IdentityColumn, so that flag must be set on the table before
		/// this runs.
		/// </summary>
		private ApiField RegisterColumn(EntityLink table, string columnName, string name, MagentoNativeType columnType, int size = 100, bool isKey = false)
		{
			ApiField column = table.GetField2(columnName);
			column.ApiName = name;
			column.MagentoType = (int)columnType;
			column.DataType = ToDbType(columnType);
			column.IntBackendType = columnType == MagentoNativeType.Boolean;
			column.CreateMetaValues = columnType == MagentoNativeType.Enum;
			column.UseDatabaseSchema = table.GetIsReadOnly();
			column.IdentityColumn = table.GetIsReadOnly();
			// The key branch sets five key-related flags together. Callers that want another
			// combination change them afterwards, as Products.Id does by clearing AccessKeyField.
			if (isKey)
			{
				column.AccessKeyField = true;
				column.IsKey = true;
				column.Nullable = false;
				column.ReadOnlyColumn = false;
				column.WriteOnlyColumn = false;
			}
			// Size applies only to DbType.String, which covers String, JsonObject, JsonArray, Enum
			// and MultiEnum. That is why integer keys can pass -1: Integer maps to Int64 and the
			// size is ignored.
			if (column.DataType == DbType.String)
				column.Size = size;
			return column;
		}
		/// <summary>
		/// Sets Required true, Nullable false and WriteOnlyColumn from writable. It passes
		/// isKey=false, so a required column gets none of the key flags unless the caller sets
		/// them, as ConfigurableProductLinks does with IsKey.
		/// </summary>
		private ApiField RegisterRequiredColumn(EntityLink table, string columnName, string name, MagentoNativeType columnType, int size = 100, bool writable = true)
		{
			ApiField column = RegisterColumn(table, columnName, name, columnType, size, false);
			column.Required = true;
			column.Nullable = false;
			column.WriteOnlyColumn = writable;

			return column;
		}
		/// <summary>
		/// Clears ReadOnlyColumn and WriteOnlyColumn and sets ExtendedInfoField from the argument.
		/// It is used for timestamps and for fields such as Level, BackendType, UsedInGrid and
		/// TaxClassName.
		/// </summary>
		private ApiField RegisterNotWritableColumn(EntityLink table, string columnName, string name, MagentoNativeType columnType, int size = 100, bool extendedInfo = false)
		{
			ApiField column = RegisterColumn(table, columnName, name, columnType, size, false);
			column.ReadOnlyColumn = false;
			column.WriteOnlyColumn = false;
			column.ExtendedInfoField = extendedInfo;
			return column;
		}
		/// <summary>
		/// Registers a top-level field through the core helper and marks it ExtendedInfoField.
		/// Unlike the overload below, it sets no API path.
		/// </summary>
		private ApiField RegisterExtendedColumn(EntityLink table, string columnName, string name, MagentoNativeType columnType, int size = 100, bool isKey = false)
		{
			ApiField column = RegisterColumn(table, columnName, name, columnType, 100, isKey);
			column.ExtendedInfoField = true;
			return column;
		}
		/// <summary>
		/// Nested-field helper. apiPath is split on dots, so "extension_attributes.stock_item"
		/// becomes two segments and "billing_address" one. Required comes from the argument.
		/// ReadOnlyColumn and WriteOnlyColumn follow the table's Updatable and Deletable flags, and
		/// a true readOnly makes both false. UseDatabaseSchema and IdentityColumn are cleared,
		/// overriding what the core helper copied from GetIsReadOnly.
		/// </summary>
		private ApiField RegisterColumn(EntityLink table, string columnName, string apiName, string apiPath, MagentoNativeType columnType, bool readOnly = false, int size = 100, bool required = false)
		{
			ApiField column = RegisterColumn(table, columnName, apiName, columnType, size, false);
			column.APIPath = apiPath.Split('.');
			column.Required = required;
			column.ReadOnlyColumn = table.Updatable() && !readOnly;
			column.WriteOnlyColumn = table.Deletable() && !readOnly;
			column.UseDatabaseSchema = false;
			column.IdentityColumn = false;
			return column;
		}
		/// <summary>
		/// Same as the nested-field helper, but also marks the column ExtendedInfoField.
		/// </summary>
		private ApiField RegisterExtendedColumn(EntityLink table, string columnName, string apiName, string apiPath, MagentoNativeType columnType, bool readOnly = false, int size = 100, bool required = false)
		{
			ApiField column = RegisterColumn(table, columnName, apiName, apiPath, columnType, readOnly, size, required);
			column.ExtendedInfoField = true;
			return column;
		}
		/// <summary>
		/// JSON, enum and string types become String, Integer becomes Int64 and Decimal becomes
		/// Double, while Date and DateTime stay distinct. Any other value throws
		/// NotSupportedException with the type name, which surfaces from RegisterColumn during
		/// schema building.
		/// </summary>
		internal static DbType ToDbType(MagentoNativeType type)
		{
			switch (type)
			{
				case MagentoNativeType.Boolean:
					return DbType.Boolean;
				case MagentoNativeType.String:
				case MagentoNativeType.JsonObject:
				case MagentoNativeType.JsonArray:
					return DbType.String;
				case MagentoNativeType.Integer:
					return DbType.Int64;
				case MagentoNativeType.DateTime:
					return DbType.DateTime;
				case MagentoNativeType.Date:
					return DbType.Date;
				case MagentoNativeType.Decimal:
					return DbType.Double;
				case MagentoNativeType.Enum:
				case MagentoNativeType.MultiEnum:
					return DbType.String;
				case MagentoNativeType.Binary:
					return DbType.Binary;
				default:
					throw new NotSupportedException(type.ToString());
			}
		}
		#region Sales Orders
		
		/// <summary>
		/// Orders: Id, from entity_id, is referenced by the comment, item, invoice, credit memo,
		/// shipment and shipment track tables, and CustomerId references Customers. Amounts are
		/// Decimal and so Double. The billing, payment and gift-message blocks read nested objects
		/// through the path-based overload.
		/// </summary>
		private void RegisterSalesOrdersColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			fk = tables.AddIndex("SalesOrderComments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderComments";
			fk.ReferencedColumn = "SalesOrderId";
			fk = tables.AddIndex("SalesOrderItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderItems";
			fk.ReferencedColumn = "SalesOrderId";
			fk = tables.AddIndex("SalesOrderInvoices");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoices";
			fk.ReferencedColumn = "SalesOrderId";
			fk = tables.AddIndex("SalesOrderCreditMemos");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemos";
			fk.ReferencedColumn = "SalesOrderId";
			fk = tables.AddIndex("SalesOrderShipments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipments";
			fk.ReferencedColumn = "SalesOrderId";
			fk = tables.AddIndex("SalesOrderShipmentTracks");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipmentTracks";
			fk.ReferencedColumn = "SalesOrderId";
			column = RegisterColumn(tables, "CustomerId", "customer_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("Customers");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Customers";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "CustomerIsGuest", "customer_is_guest", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "CustomerComment", "customer_note", MagentoNativeType.String);
			column = RegisterColumn(tables, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "State", "state", MagentoNativeType.String, 20);
			column = RegisterColumn(tables, "Status", "status", MagentoNativeType.String, 20);
			column = RegisterColumn(tables, "TotalQuantityOrdered", "total_qty_ordered", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TotalDue", "total_due", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "GrandTotal", "grand_total", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "Subtotal", "subtotal", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "SubtotalIncludingTax", "subtotal_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TotalItemCount", "total_item_count", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "Weight", "weight", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "IsVirtual", "is_virtual", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "EmailSent", "email_sent", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "ProtectCode", "protect_code", MagentoNativeType.String);
			column = RegisterColumn(tables, "StoreName", "store_name", MagentoNativeType.String);
			column = RegisterColumn(tables, "StoreToBaseRate", "store_to_base_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "StoreToOrderRate", "store_to_order_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "HoldBeforeState", "hold_before_state", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "HoldBeforeStatus", "hold_before_status", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "StoreCurrencyCode", "store_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "OrderCurrencyCode", "order_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "GlobalCurrencyCode", "global_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "BaseCurrencyCode", "base_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseGrandTotal", "base_grand_total", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingAmount", "base_shipping_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingDiscountAmount", "base_shipping_discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingIncludingTax", "base_shipping_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingTaxAmount", "base_shipping_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseSubtotal", "base_subtotal", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseSubtotalIncludingTax", "base_subtotal_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseTotalDue", "base_total_due", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseToGlobalRate", "base_to_global_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseToOrderRate", "base_to_order_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingAmount", "shipping_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingDiscountAmount", "shipping_discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingDiscountTaxCompensationAmount", "shipping_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingIncludingTax", "shipping_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingTaxAmount", "shipping_tax_amount", MagentoNativeType.Decimal);
			// billing_address is a single path segment, and with no size argument the nested-field
			// overload uses 100. Since this table comes from the four-argument AddEntity, these
			// columns have false ReadOnlyColumn and WriteOnlyColumn.
			column = RegisterColumn(tables, "BillingAddressPrefix", "prefix", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressFirstName", "firstname", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressMiddleName", "middlename", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressLastName", "lastname", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressSuffix", "suffix", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressCompany", "company", "billing_address", MagentoNativeType.String);
			// Country codes are 10-character strings referencing Countries.Id, the same shape as
			// CustomerAddresses.CountryId.
			column = RegisterColumn(tables, "BillingAddressCountryId", "country_id", "billing_address", MagentoNativeType.String, false, 10);
			fk = tables.AddUniqueKey("Countries");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Countries";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "BillingAddressRegionCode", "region_code", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressRegion", "region", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressCity", "city", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressStreet", "street", "billing_address", MagentoNativeType.JsonArray);
			column = RegisterColumn(tables, "BillingAddressPhone", "telephone", "billing_address", MagentoNativeType.String, false, 50);
			column = RegisterColumn(tables, "BillingAddressPostcode", "postcode", "billing_address", MagentoNativeType.String, false, 50);
			column = RegisterColumn(tables, "BillingAddressVATNumber", "vat_id", "billing_address", MagentoNativeType.String);
			// Payment fields read the nested payment object. additional_information is kept as
			// JSON text of up to 500 characters.
			column = RegisterColumn(tables, "PaymentMethod", "method", "payment", MagentoNativeType.String, false, 50);
			column = RegisterColumn(tables, "PaymentInformation", "additional_information", "payment", MagentoNativeType.JsonArray, false, 500);
			column = RegisterColumn(tables, "PaymentAccountStatus", "account_status", "payment", MagentoNativeType.String, false, 50);
			// Two-segment path extension_attributes.gift_message. The message column holds up to
			// 1000 characters.
			column = RegisterColumn(tables, "GiftMessageSender", "sender", "extension_attributes.gift_message", MagentoNativeType.String);
			column = RegisterColumn(tables, "GiftMessageRecipient", "recipient", "extension_attributes.gift_message", MagentoNativeType.String);
			column = RegisterColumn(tables, "GiftMessage", "message", "extension_attributes.gift_message", MagentoNativeType.String, false, 1000);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime, 100);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime, 100);
		}
		#region Sales Order Comments
		
		/// <summary>
		/// Order comments. Id clears IdentityColumn after the key flags, and SalesOrderId
		/// references SalesOrders.Id under the name PopulateObjects uses as the result path.
		/// </summary>
		private void RegisterSalesOrderCommentsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "SalesOrderId", "entity_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Comment", "comment", MagentoNativeType.String, 1000);
			column = RegisterColumn(tables, "Status", "status", MagentoNativeType.String, 20);
			column = RegisterColumn(tables, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "VisibleOnStoreFront", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "created_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Sales Order Items
		
		/// <summary>
		/// Order lines: Id, from item_id, is referenced through SalesOrderItemId by the invoice,
		/// credit memo and shipment item tables. Each line references its order, and references its
		/// product both by SKU and by id under the distinct relation names Products_Sky and
		/// Products_Id.
		/// </summary>
		private void RegisterSalesOrderItemsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "item_id", MagentoNativeType.Integer, -1, true);
			fk = tables.AddIndex("SalesOrderInvoiceItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoiceItems";
			fk.ReferencedColumn = "SalesOrderItemId";
			fk = tables.AddIndex("SalesOrderCreditMemoItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemoItems";
			fk.ReferencedColumn = "SalesOrderItemId";
			fk = tables.AddIndex("SalesOrderShipmentItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipmentItems";
			fk.ReferencedColumn = "SalesOrderItemId";
			column = RegisterColumn(tables, "SalesOrderId", "order_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Name", "name", MagentoNativeType.String);
			column = RegisterColumn(tables, "ProductSku", "sku", MagentoNativeType.String);
			fk = tables.AddUniqueKey("Products_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			column = RegisterColumn(tables, "ProductId", "product_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("Products_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "ProductType", "product_type", MagentoNativeType.String, 50);
			column = RegisterColumn(tables, "FreeShipping", "free_shipping", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "QuantityUsesDecimals", "is_qty_decimal", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "Virtual", "is_virtual", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "Weight", "weight", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "OriginalPrice", "original_price", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "Price", "price", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "PriceIncludingTax", "price_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "AmountRefunded", "amount_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "NoDiscount", "no_discount", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "DiscountPercent", "discount_percent", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountInvoiced", "discount_invoiced", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountRefunded", "discount_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountTaxCompensationInvoiced", "discount_tax_compensation_invoiced", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountTaxCompensationRefunded", "discount_tax_compensation_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountTaxCompensationCanceled", "discount_tax_compensation_canceled", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TaxPercent", "tax_percent", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TaxInvoiced", "tax_invoiced", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TaxCanceled", "tax_canceled", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TaxRefunded", "tax_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "RowTotal", "row_total", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "RowTotalIncludingTax", "row_total_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "RowInvoiced", "row_invoiced", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "RowWeight", "row_weight", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "QuantityOrdered", "qty_ordered", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "QuantityInvoiced", "qty_invoiced", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "QuantityShipped", "qty_shipped", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "QuantityCanceled", "qty_canceled", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "QuantityRefunded", "qty_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseAmountRefunded", "base_amount_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseCost", "base_cost", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseOriginalPrice", "base_original_price", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BasePrice", "base_price", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BasePriceIncludingTax", "base_price_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountInvoiced", "base_discount_invoiced", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountRefunded", "base_discount_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountTaxCompensationInvoiced", "base_discount_tax_compensation_invoiced", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountTaxCompensationRefunded", "base_discount_tax_compensation_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseTaxInvoiced", "base_tax_invoiced", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseTaxRefunded", "base_tax_refunded", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseRowTotal", "base_row_total", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseRowTotalIncludingTax", "base_row_total_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseRowInvoiced", "base_row_invoiced", MagentoNativeType.Decimal);
			// Single-segment path extension_attributes, with giftMessage as the API name.
			column = RegisterColumn(tables, "GiftMessage", "giftMessage", "extension_attributes", MagentoNativeType.String, false, 1000);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Sales Order Invoices
		
		/// <summary>
		/// Invoices: Id is referenced by invoice comments and items through InvoiceId. Billing and
		/// shipping address ids both reference CustomerAddresses.Id, so the two relations carry
		/// _BillingAddress and _ShippingAddress suffixes.
		/// </summary>
		private void RegisterSalesOrderInvoicesColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			fk = tables.AddIndex("SalesOrderInvoiceComments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoiceComments";
			fk.ReferencedColumn = "InvoiceId";
			fk = tables.AddIndex("SalesOrderInvoiceItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoiceItems";
			fk.ReferencedColumn = "InvoiceId";
			column = RegisterColumn(tables, "SalesOrderId", "order_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "State", "state", MagentoNativeType.String, 20);
			column = RegisterColumn(tables, "TotalQuantity", "total_qty", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "GrandTotal", "grand_total", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "Subtotal", "subtotal", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "SubtotalIncludingTax", "subtotal_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "EmailSent", "email_sent", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "CanVoidFlag", "can_void_flag", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "BillingAddressId", "billing_address_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("CustomerAddresses_BillingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "ShippingAddressId", "shipping_address_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("CustomerAddresses_ShippingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "ShippingAmount", "shipping_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingIncludingTax", "shipping_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingTaxAmount", "shipping_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingDiscountTaxCompensationAmount", "shipping_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "StoreToBaseRate", "store_to_base_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "StoreToOrderRate", "store_to_order_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "StoreCurrencyCode", "store_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "OrderCurrencyCode", "order_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "GlobalCurrencyCode", "global_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "BaseCurrencyCode", "base_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseGrandTotal", "base_grand_total", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingAmount", "base_shipping_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingIncludingTax", "base_shipping_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingTaxAmount", "base_shipping_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseSubtotal", "base_subtotal", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseSubtotalIncludingTax", "base_subtotal_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseToGlobalRate", "base_to_global_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseToOrderRate", "base_to_order_rate", MagentoNativeType.Decimal);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Sales Order Invoice Comments
		
		/// <summary>
		/// Invoice comments take the shape of order comments and are keyed by InvoiceId.
		/// </summary>
		private void RegisterSalesOrderInvoiceCommentsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "InvoiceId", "entity_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("SalesOrderInvoices");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoices";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Comment", "comment", MagentoNativeType.String, 1000);
			column = RegisterColumn(tables, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "VisibleOnStoreFront", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "created_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Sales Order Invoice Items
		
		/// <summary>
		/// Invoice lines. Id keeps IsKey but gives the access key and identity to InvoiceId, read
		/// from parent_id, which is this table's result path. Each later column resets
		/// IdentityColumn, which RegisterColumn copied from GetIsReadOnly and PopulateObjects sets
		/// true for this table.
		/// </summary>
		private void RegisterSalesOrderInvoiceItemsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "InvoiceId", "parent_id", MagentoNativeType.Integer, -1);
			column.AccessKeyField = true;
			column.IdentityColumn = true;
			fk = tables.AddUniqueKey("SalesOrderInvoices");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoices";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Name", "name", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "ProductSku", "sku", MagentoNativeType.String);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("Products_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			column = RegisterColumn(tables, "ProductId", "product_id", MagentoNativeType.Integer, -1);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("Products_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "SalesOrderItemId", "order_item_id", MagentoNativeType.Integer, -1);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("SalesOrderItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderItems";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Description", "description", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Quantity", "qty", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Price", "price", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "PriceIncludingTax", "price_incl_tax", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "RowTotal", "row_total", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "RowTotalIncludingTax", "row_total_incl_tax", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseAmountRefunded", "base_amount_refunded", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseCost", "base_cost", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BasePrice", "base_price", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BasePriceIncludingTax", "base_price_incl_tax", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseRowTotal", "base_row_total", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseRowTotalIncludingTax", "base_row_total_incl_tax", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
		}
		#endregion
		#region Sales Order Credit Memos
		
		/// <summary>
		/// Credit memos follow the invoice relation pattern, with comments and items linked through
		/// CreditMemoId and adjustment amounts added.
		/// </summary>
		private void RegisterSalesOrderCreditMemosColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			fk = tables.AddIndex("SalesOrderCreditMemoComments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemoComments";
			fk.ReferencedColumn = "CreditMemoId";
			fk = tables.AddIndex("SalesOrderCreditMemoItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemoItems";
			fk.ReferencedColumn = "CreditMemoId";
			column = RegisterColumn(tables, "SalesOrderId", "order_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "State", "state", MagentoNativeType.String, 20);
			column = RegisterColumn(tables, "Adjustment", "adjustment", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "AdjustmentNegative", "adjustment_negative", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "AdjustmentPositive", "adjustment_positive", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "GrandTotal", "grand_total", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "Subtotal", "subtotal", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "SubtotalIncludingTax", "subtotal_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "EmailSent", "email_sent", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "BillingAddressId", "billing_address_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("CustomerAddresses_BillingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "ShippingAddressId", "shipping_address_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("CustomerAddresses_ShippingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "ShippingAmount", "shipping_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingIncludingTax", "shipping_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingTaxAmount", "shipping_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "ShippingDiscountTaxCompensationAmount", "shipping_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "StoreToBaseRate", "store_to_base_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "StoreToOrderRate", "store_to_order_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "StoreCurrencyCode", "store_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "OrderCurrencyCode", "order_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "GlobalCurrencyCode", "global_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "BaseAdjustment", "base_adjustment", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseAdjustmentNegative", "base_adjustment_negative", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseAdjustmentPositive", "base_adjustment_positive", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseCurrencyCode", "base_currency_code", MagentoNativeType.String, 10);
			column = RegisterColumn(tables, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseGrandTotal", "base_grand_total", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingAmount", "base_shipping_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingIncludingTax", "base_shipping_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseShippingTaxAmount", "base_shipping_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseSubtotal", "base_subtotal", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseSubtotalIncludingTax", "base_subtotal_incl_tax", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseToGlobalRate", "base_to_global_rate", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseToOrderRate", "base_to_order_rate", MagentoNativeType.Decimal);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Sales Order Credit Memo Comments
		
		/// <summary>
		/// Credit memo comments are keyed by CreditMemoId, the result path set in PopulateObjects.
		/// </summary>
		private void RegisterSalesOrderCreditMemoCommentsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "CreditMemoId", "entity_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("SalesOrderCreditMemos");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemos";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Comment", "comment", MagentoNativeType.String, 1000);
			column = RegisterColumn(tables, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "VisibleOnStoreFront", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "created_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Sales Order Credit Memo Items
		
		/// <summary>
		/// Credit memo lines take the invoice-line layout. CreditMemoId, from parent_id, is
		/// identity and access key, and WEEE tax columns are added.
		/// </summary>
		private void RegisterSalesOrderCreditMemoItemsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "CreditMemoId", "parent_id", MagentoNativeType.Integer, -1);
			column.AccessKeyField = true;
			column.IdentityColumn = true;
			fk = tables.AddUniqueKey("SalesOrderCreditMemos");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemos";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Name", "name", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "ProductSku", "sku", MagentoNativeType.String);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("Products_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			column = RegisterColumn(tables, "ProductId", "product_id", MagentoNativeType.Integer, -1);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("Products_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "SalesOrderItemId", "order_item_id", MagentoNativeType.Integer, -1);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("SalesOrderItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderItems";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Description", "description", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Quantity", "qty", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Price", "price", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "PriceIncludingTax", "price_incl_tax", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "RowTotal", "row_total", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "RowTotalIncludingTax", "row_total_incl_tax", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "WEEETaxApplied", "weee_tax_applied", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "WEEETaxAppliedAmount", "weee_tax_applied_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "WEEETaxAppliedRowAmount", "weee_tax_applied_row_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "WEEETaxDisposition", "weee_tax_disposition", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "WEEETaxRowDisposition", "weee_tax_row_disposition", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseCost", "base_cost", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BasePrice", "base_price", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BasePriceIncludingTax", "base_price_incl_tax", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseRowTotal", "base_row_total", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseRowTotalIncludingTax", "base_row_total_incl_tax", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseWEEETaxAppliedAmount", "base_weee_tax_applied_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseWEEETaxAppliedRowAmount", "base_weee_tax_applied_row_amount", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseWEEETaxDisposition", "base_weee_tax_disposition", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "BaseWEEETaxRowDisposition", "base_weee_tax_row_disposition", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
		}
		#endregion
		#region Sales Order Shipments
		
		/// <summary>
		/// Shipments: Id is referenced by shipment comments, items and tracks through ShipmentId. A
		/// shipment also references its order, its customer and both addresses.
		/// </summary>
		private void RegisterSalesOrderShipmentsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			fk = tables.AddIndex("SalesOrderShipmentComments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipmentComments";
			fk.ReferencedColumn = "ShipmentId";
			fk = tables.AddIndex("SalesOrderShipmentItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipmentItems";
			fk.ReferencedColumn = "ShipmentId";
			fk = tables.AddIndex("SalesOrderShipmentTracks");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipmentTracks";
			fk.ReferencedColumn = "ShipmentId";
			column = RegisterColumn(tables, "SalesOrderId", "order_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "CustomerId", "customer_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("Customers");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Customers";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "EmailSent", "email_sent", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "TotalQuantity", "total_qty", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BillingAddressId", "billing_address_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("CustomerAddresses_BillingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "ShippingAddressId", "shipping_address_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("CustomerAddresses_ShippingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "Id";
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Sales Order Shipment Comments
		
		/// <summary>
		/// Shipment comments are keyed by ShipmentId, the result path set in PopulateObjects.
		/// </summary>
		private void RegisterSalesOrderShipmentCommentsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "ShipmentId", "entity_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("SalesOrderShipments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipments";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Comment", "comment", MagentoNativeType.String, 1000);
			column = RegisterColumn(tables, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "VisibleOnStoreFront", "is_customer_notified", MagentoNativeType.Boolean);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "created_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Sales Order Shipment Items
		
		/// <summary>
		/// Shipment lines. ShipmentId, from parent_id, is identity and access key, and every other
		/// column resets IdentityColumn.
		/// </summary>
		private void RegisterSalesOrderShipmentItemsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "ShipmentId", "parent_id", MagentoNativeType.Integer, -1);
			column.AccessKeyField = true;
			column.IdentityColumn = true;
			fk = tables.AddUniqueKey("SalesOrderShipments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipments";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Name", "name", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "ProductSku", "sku", MagentoNativeType.String);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("Products_Sky");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Sku";
			column = RegisterColumn(tables, "ProductId", "product_id", MagentoNativeType.Integer, -1);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("Products_Id");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Products";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "SalesOrderItemId", "order_item_id", MagentoNativeType.Integer, -1);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("SalesOrderItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderItems";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Description", "description", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Quantity", "qty", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Price", "price", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "RowTotal", "row_total", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Weight", "weight", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
		}
		#endregion
		#region Sales Order Shipment Tracks
		
		/// <summary>
		/// Tracking entries. ShipmentId is required as well as identity and access key, and
		/// SalesOrderId is required too. They have relations to SalesOrderShipments.Id and
		/// SalesOrders.Id.
		/// </summary>
		private void RegisterSalesOrderShipmentTracksColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "entity_id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			column.IdentityColumn = false;
			column = RegisterRequiredColumn(tables, "ShipmentId", "parent_id", MagentoNativeType.Integer, -1);
			column.AccessKeyField = true;
			column.IdentityColumn = true;
			fk = tables.AddUniqueKey("SalesOrderShipments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipments";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Title", "title", MagentoNativeType.String);
			column.IdentityColumn = false;
			// Carrier codes are stored in lower case, with custom flagged as the default. The
			// column is required, with a 30-character size.
			column = RegisterRequiredColumn(tables, "CarrierCode", "carrier_code", MagentoNativeType.Enum, 30);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Custom", Value = "custom", Flag = true },
				new NamedValue { Name = "DHL", Value = "dhl" },
				new NamedValue { Name = "Federal Express", Value = "fedex" },
				new NamedValue { Name = "United Parcel Service", Value = "ups" },
				new NamedValue { Name = "United States Postal Service", Value = "usps" }
			};
			column.IdentityColumn = false;
			column = RegisterRequiredColumn(tables, "TrackNumber", "track_number", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Description", "description", MagentoNativeType.String);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Quantity", "qty", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterColumn(tables, "Weight", "weight", MagentoNativeType.Decimal);
			column.IdentityColumn = false;
			column = RegisterRequiredColumn(tables, "SalesOrderId", "order_id", MagentoNativeType.Integer, -1);
			column.IdentityColumn = false;
			fk = tables.AddUniqueKey("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "Id";
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column.IdentityColumn = false;
			column = RegisterNotWritableColumn(tables, "updated_at", "created_at", MagentoNativeType.DateTime);
			column.IdentityColumn = false;
		}
		#endregion
		#endregion
		#region Customers
		
		/// <summary>
		/// Customers: Id is referenced by addresses, orders and shipments. The group id and the
		/// default address ids reference CustomerGroups and CustomerAddresses. Email, FirstName and
		/// LastName are required on insert and for update.
		/// </summary>
		private void RegisterCustomersColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			ForeignKeyInfo fk;
			fk = tables.AddIndex("CustomerAddresses");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "CustomerId";
			fk = tables.AddIndex("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "CustomerId";
			fk = tables.AddIndex("SalesOrderShipments");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipments";
			fk.ReferencedColumn = "CustomerId";
			column = RegisterColumn(tables, "CustomerGroupId", "group_id", MagentoNativeType.Integer, -1);
			column.RequiredForUpdate = true;
			fk = tables.AddUniqueKey("CustomerGroups");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerGroups";
			fk.ReferencedColumn = "Id";

			column = RegisterRequiredColumn(tables, "Email", "email", MagentoNativeType.String);
			column.RequiredForUpdate = true;
			column = RegisterRequiredColumn(tables, "FirstName", "firstname", MagentoNativeType.String);
			column.RequiredForUpdate = true;
			column = RegisterRequiredColumn(tables, "LastName", "lastname", MagentoNativeType.String);
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "MiddleName", "middlename", MagentoNativeType.String);
			column = RegisterColumn(tables, "Prefix", "prefix", MagentoNativeType.String);
			column = RegisterColumn(tables, "Suffix", "suffix", MagentoNativeType.String);
			column = RegisterColumn(tables, "DateOfBirth", "dob", MagentoNativeType.Date);
			column = RegisterColumn(tables, "Gender", "gender", MagentoNativeType.Enum, 15);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "Male", Value = "1" },
				new NamedValue { Name = "Female", Value = "2" },
				new NamedValue { Name = "Not Specified", Value = "3", Flag = true }
			};
			// The default is "3" (Not Specified), the stored option value.
			column.DefaultValue = "3";
			column.FillDdl = true;
			column.Nullable = false;
			column = RegisterColumn(tables, "TaxVAT", "taxvat", MagentoNativeType.String);
			column = RegisterColumn(tables, "DisableAutoGroupChange", "disable_auto_group_change", MagentoNativeType.Boolean);
			// Default addresses are integer ids of CustomerAddresses rows. The suffixed relation
			// names keep the billing and shipping relations apart.
			column = RegisterColumn(tables, "DefaultBillingAddress", "default_billing", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("CustomerAddresses_BillingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "DefaultShippingAddress", "default_shipping", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("CustomerAddresses_ShippingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "SendWelcomeEmailFrom", "created_in", MagentoNativeType.String);
			// WebsiteId defaults to "1" with FillDdl, is required for update and keeps
			// WriteOnlyColumn false.
			column = RegisterColumn(tables, "WebsiteId", "website_id", MagentoNativeType.Integer);
			column.RequiredForUpdate = true;
			column.WriteOnlyColumn = false;
			column.DefaultValue = "1";
			column.FillDdl = true;
			// Addresses are carried as JSON text with no practical length cap, and ArrayObject
			// names CustomerAddresses.
			column = RegisterColumn(tables, "Addresses", "addresses", MagentoNativeType.JsonArray, int.MaxValue);
			column.ArrayObject = "CustomerAddresses";
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Customer Groups
		
		/// <summary>
		/// Groups: Id, without the access key, is referenced by Customers.CustomerGroupId. The
		/// group name reads the API field code, and TaxClassName is not writable.
		/// </summary>
		private void RegisterCustomerGroupsColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.AccessKeyField = false;
			ForeignKeyInfo fk;
			fk = tables.AddIndex("Customers");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Customers";
			fk.ReferencedColumn = "CustomerGroupId";
			column = RegisterRequiredColumn(tables, "Name", "code", MagentoNativeType.String);
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "TaxClassId", "tax_class_id", MagentoNativeType.Integer);
			column.RequiredForUpdate = true;
			column = RegisterNotWritableColumn(tables, "TaxClassName", "tax_class_name", MagentoNativeType.String);
		}
		#endregion
		#region Customer Addresses
		
		/// <summary>
		/// Addresses: Id is both identity and access key. It is referenced eight times, once for
		/// each address column on Customers, invoices, credit memos and shipments, and each
		/// relation is named after the referencing table and address kind. CustomerId and CountryId
		/// link outward.
		/// </summary>
		private void RegisterCustomerAddressesColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column.IdentityColumn = true;
			column.AccessKeyField = true;
			fk = tables.AddIndex("Customers_BillingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Customers";
			fk.ReferencedColumn = "DefaultBillingAddress";
			fk = tables.AddIndex("Customers_ShippingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Customers";
			fk.ReferencedColumn = "DefaultShippingAddress";
			fk = tables.AddIndex("SalesOrderInvoices_BillingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoices";
			fk.ReferencedColumn = "BillingAddressId";
			fk = tables.AddIndex("SalesOrderInvoices_ShippingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderInvoices";
			fk.ReferencedColumn = "ShippingAddressId";
			fk = tables.AddIndex("SalesOrderCreditMemos_BillingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemos";
			fk.ReferencedColumn = "BillingAddressId";
			fk = tables.AddIndex("SalesOrderCreditMemos_ShippingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderCreditMemos";
			fk.ReferencedColumn = "ShippingAddressId";
			fk = tables.AddIndex("SalesOrderShipments_BillingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipments";
			fk.ReferencedColumn = "BillingAddressId";
			fk = tables.AddIndex("SalesOrderShipments_ShippingAddress");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderShipments";
			fk.ReferencedColumn = "ShippingAddressId";
			column = RegisterColumn(tables, "CustomerId", "customer_id", MagentoNativeType.Integer, -1);
			fk = tables.AddUniqueKey("Customers");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Customers";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "Prefix", "prefix", MagentoNativeType.String);
			column = RegisterColumn(tables, "FirstName", "firstname", MagentoNativeType.String);
			column = RegisterColumn(tables, "MiddleName", "middlename", MagentoNativeType.String);
			column = RegisterColumn(tables, "LastName", "lastname", MagentoNativeType.String);
			column = RegisterColumn(tables, "Suffix", "suffix", MagentoNativeType.String);
			column = RegisterColumn(tables, "Company", "company", MagentoNativeType.String);
			column = RegisterColumn(tables, "CountryId", "country_id", MagentoNativeType.String, 10);
			fk = tables.AddUniqueKey("Countries");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Countries";
			fk.ReferencedColumn = "Id";
			// Region fields come from the nested region object, a single path segment, with
			// region_id as an integer.
			column = RegisterColumn(tables, "RegionId", "region_id", "region", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "RegionCode", "region_code", "region", MagentoNativeType.String);
			column = RegisterColumn(tables, "Region", "region", "region", MagentoNativeType.String);
			column = RegisterColumn(tables, "City", "city", MagentoNativeType.String);
			column = RegisterColumn(tables, "Street", "street", MagentoNativeType.JsonArray);
			column = RegisterColumn(tables, "Phone", "telephone", MagentoNativeType.String, 50);
			column = RegisterColumn(tables, "Postcode", "postcode", MagentoNativeType.String, 50);
			column = RegisterColumn(tables, "VATNumber", "vat_id", MagentoNativeType.String);
			column = RegisterColumn(tables, "DefaultBilling", "default_billing", MagentoNativeType.Boolean);
			column.DefaultValue = "false";
			column = RegisterColumn(tables, "DefaultShipping", "default_shipping", MagentoNativeType.Boolean);
			column.DefaultValue = "false";
		}
		#endregion
		#region Countries
		
		/// <summary>
		/// Countries: the string Id of 10 characters is identity and key. It is referenced by
		/// CustomerAddresses.CountryId, SalesOrders.BillingAddressCountryId and TaxRates.CountryId.
		/// The abbreviation columns are sized 2 and 3.
		/// </summary>
		private void RegisterCountriesColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.String, 10, true);
			column.IdentityColumn = true;
			fk = tables.AddIndex("CustomerAddresses");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CustomerAddresses";
			fk.ReferencedColumn = "CountryId";
			fk = tables.AddIndex("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "BillingAddressCountryId";
			fk = tables.AddIndex("TaxRates");
			fk.ReferencedTable = column;
			fk.ParentColumn = "TaxRates";
			fk.ReferencedColumn = "CountryId";
			column = RegisterColumn(tables, "TwoLetterAbbreviation", "two_letter_abbreviation", MagentoNativeType.String, 2);
			column = RegisterColumn(tables, "ThreeLetterAbbreviation", "three_letter_abbreviation", MagentoNativeType.String, 3);
			column = RegisterColumn(tables, "LocaleName", "full_name_locale", MagentoNativeType.String);
			column = RegisterColumn(tables, "EnglishName", "full_name_english", MagentoNativeType.String);
		}
		#endregion
		#region Sales Rules
		
		/// <summary>
		/// Cart price rules: Id, from rule_id, is referenced by Coupons.RuleId. Condition and
		/// ActionCondition are JsonObject columns held as 2000-character strings.
		/// </summary>
		private void RegisterSalesRulesColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "rule_id", MagentoNativeType.Integer, -1, true);
			fk = tables.AddIndex("Coupons");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Coupons";
			fk.ReferencedColumn = "RuleId";
			column = RegisterRequiredColumn(tables, "Name", "name", MagentoNativeType.String);
			column = RegisterColumn(tables, "Description", "description", MagentoNativeType.String, 500);
			column = RegisterColumn(tables, "Active", "is_active", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "FromDate", "from_date", MagentoNativeType.Date);
			column = RegisterColumn(tables, "ToDate", "to_date", MagentoNativeType.Date);
			// The website and customer group id lists are required JSON arrays, also required for
			// update, and ArrayObject is set to "11" on both.
			column = RegisterRequiredColumn(tables, "WebsiteIds", "website_ids", MagentoNativeType.JsonArray, 500);
			column.RequiredForUpdate = true;
			column.ArrayObject = "11";
			column = RegisterRequiredColumn(tables, "CustomerGroupIds", "customer_group_ids", MagentoNativeType.JsonArray, 500);
			column.RequiredForUpdate = true;
			column.ArrayObject = "11";
			// Coupon type options are stored as upper-case codes, with NO_COUPON flagged as the
			// default.
			column = RegisterColumn(tables, "CouponType", "coupon_type", MagentoNativeType.Enum, 40);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "NoCoupon", Value = "NO_COUPON", Flag = true },
				new NamedValue { Name = "SpecificCoupon", Value = "SPECIFIC_COUPON" }
			};
			column = RegisterColumn(tables, "UseAutoGeneration", "use_auto_generation", MagentoNativeType.Boolean);
			// simple_action options are stored as lower-case codes, with by_percent flagged as the
			// default. The column is a 40-character string.
			column = RegisterColumn(tables, "SimpleAction", "simple_action", MagentoNativeType.Enum, 40);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "PercentOfProductPriceDiscount", Value = "by_percent", Flag = true },
				new NamedValue { Name = "FixedAmountDiscount", Value = "by_fixed" },
				new NamedValue { Name = "FixedAmountDiscountForCart", Value = "cart_fixed" },
				new NamedValue { Name = "BuyXGetYFree", Value = "buy_x_get_y" }
			};
			column = RegisterColumn(tables, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountQuantity", "discount_qty", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "DiscountStep", "discount_step", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "TimesUsed", "times_used", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "UsesPerCoupon", "uses_per_coupon", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "UsesPerCustomer", "uses_per_customer", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "ApplyToShipping", "apply_to_shipping", MagentoNativeType.Boolean);
			// simple_free_shipping is stored as "0", "1" or "2", with "0" flagged as the default.
			column = RegisterColumn(tables, "FreeShipping", "simple_free_shipping", MagentoNativeType.Enum, 30);
			column.CreateMetaValues = true;
			column.Columns = new NamedValue[]
			{
				new NamedValue { Name = "No", Value = "0", Flag = true },
				new NamedValue { Name = "ForMatchingItems", Value = "1" },
				new NamedValue { Name = "ForShipmentWithMatchingItems", Value = "2" }
			};
			column = RegisterColumn(tables, "RSS", "is_rss", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "StopRulesProcessing", "stop_rules_processing", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "Advanced", "is_advanced", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "SortOrder", "sort_order", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "Condition", "condition", MagentoNativeType.JsonObject, 2000);

			column = RegisterColumn(tables, "ActionCondition", "action_condition", MagentoNativeType.JsonObject, 2000);

			column = RegisterColumn(tables, "StoreLabels", "store_labels", MagentoNativeType.JsonArray, 2000);
		}
		#endregion
		#region Coupons
		
		/// <summary>
		/// Coupons: RuleId is required and references SalesRules.Id, and Code is required. Type
		/// keeps WriteOnlyColumn false, and Primary defaults to "false" with FillDdl.
		/// </summary>
		private void RegisterCouponsColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "Id", "coupon_id", MagentoNativeType.Integer, -1, true);
			column = RegisterRequiredColumn(tables, "RuleId", "rule_id", MagentoNativeType.Integer, -1);
			ForeignKeyInfo fk;
			fk = tables.AddUniqueKey("SalesRules");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesRules";
			fk.ReferencedColumn = "Id";
			column = RegisterRequiredColumn(tables, "Code", "code", MagentoNativeType.String, 100);
			column = RegisterColumn(tables, "Type", "type", MagentoNativeType.Integer);
			column.WriteOnlyColumn = false;
			column = RegisterColumn(tables, "Primary", "is_primary", MagentoNativeType.Boolean);
			column.DefaultValue = "false";
			column.FillDdl = true;
			column = RegisterColumn(tables, "TimesUsed", "times_used", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "UsageLimit", "usage_limit", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "UsagePerCustomer", "usage_per_customer", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "ExpirationDate", "expiration_date", MagentoNativeType.Date);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Carts

		/// <summary>
		/// Carts: the string Id is the key but not the access key, and it is declared as referenced
		/// by SalesOrders.CartId and CartItems.CartId. CustomerId reads id in the nested customer
		/// object, and the currency fields read the nested currency object.
		/// </summary>
		private void RegisterCartsColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.String, 10, true);
			column.AccessKeyField = false;
			ForeignKeyInfo fk;
			fk = tables.AddIndex("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "CartId";
			fk = tables.AddIndex("CartItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "CartItems";
			fk.ReferencedColumn = "CartId";
			column = RegisterColumn(tables, "Active", "is_active", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "Virtual", "is_active", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "ItemsCount", "items_count", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "ItemsQuantity", "items_qty", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "CustomerId", "id", "customer", MagentoNativeType.Integer);
			fk = tables.AddUniqueKey("Customers");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Customers";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "CustomerIsGuest", "customer_is_guest", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "NotifyCustomer", "customer_note_notify", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "CustomerComment", "customer_note", MagentoNativeType.String);
			column = RegisterColumn(tables, "TaxClassId", "customer_tax_class_id", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "OriginalOrderId", "orig_order_id", MagentoNativeType.Integer);
			fk = tables.AddUniqueKey("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "ReservedOrderId", "reserved_order_id", MagentoNativeType.Integer);
			fk = tables.AddUniqueKey("SalesOrders");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrders";
			fk.ReferencedColumn = "Id";
			// The billing block repeats the SalesOrders address columns and adds email and
			// save_in_address_book.
			column = RegisterColumn(tables, "BillingAddressEmail", "email", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressPrefix", "prefix", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressFirstName", "firstname", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressMiddleName", "middlename", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressLastName", "lastname", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressSuffix", "suffix", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressCompany", "company", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressCountryId", "country_id", "billing_address", MagentoNativeType.String, false, 10);
			fk = tables.AddUniqueKey("Countries");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Countries";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "BillingAddressRegionCode", "region_code", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressRegion", "region", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressCity", "city", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressStreet", "street", "billing_address", MagentoNativeType.JsonArray);
			column = RegisterColumn(tables, "BillingAddressPhone", "telephone", "billing_address", MagentoNativeType.String, false, 50);
			column = RegisterColumn(tables, "BillingAddressPostcode", "postcode", "billing_address", MagentoNativeType.String, false, 50);
			column = RegisterColumn(tables, "BillingAddressVATNumber", "vat_id", "billing_address", MagentoNativeType.String);
			column = RegisterColumn(tables, "BillingAddressSaveInAddressBook", "save_in_address_book", "billing_address", MagentoNativeType.Boolean);
			column = RegisterColumn(tables, "GlobalCurrencyCode", "global_currency_code", "currency", MagentoNativeType.String, false, 10);
			column = RegisterColumn(tables, "StoreCurrencyCode", "store_currency_code", "currency", MagentoNativeType.String, false, 10);
			column = RegisterColumn(tables, "BaseCurrencyCode", "base_currency_code", "currency", MagentoNativeType.String, false, 10);
			column = RegisterColumn(tables, "QuoteCurrencyCode", "quote_currency_code", "currency", MagentoNativeType.String, false, 10);
			column = RegisterColumn(tables, "StoreToBaseRate", "store_to_base_rate", "currency", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "StoreToQuoteRate", "store_to_quote_rate", "currency", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseToGlobalRate", "base_to_global_rate", "currency", MagentoNativeType.Decimal);
			column = RegisterColumn(tables, "BaseToQuoteRate", "base_to_quote_rate", "currency", MagentoNativeType.Decimal);
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}
		#endregion
		#region Cart Items

		/// <summary>
		/// Cart items: the string Id is identity, and CartId references Carts.Id.
		/// </summary>
		private void RegisterCartItemsColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.String, 10, true);
			column.IdentityColumn = true;
			fk = tables.AddIndex("SalesOrderItems");
			fk.ReferencedTable = column;
			fk.ParentColumn = "SalesOrderItems";
			fk.ReferencedColumn = "CartItemId";
			column = RegisterColumn(tables, "CartId", "id", MagentoNativeType.Integer, -1);
			column.IdentityColumn = true;
			fk = tables.AddUniqueKey("Carts");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Carts";
			fk.ReferencedColumn = "Id";
			column = RegisterNotWritableColumn(tables, "created_at", "created_at", MagentoNativeType.DateTime);
			column = RegisterNotWritableColumn(tables, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		#endregion
		#region Tax Rates
		
		/// <summary>
		/// Tax rates: Name (from code), Rate, CountryId (referencing Countries.Id) and Postcode are
		/// required on insert and for update. The range columns are required for update only.
		/// </summary>
		private void RegisterTaxRatesColumn(EntityLink tables)
		{
			ForeignKeyInfo fk;

			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column = RegisterRequiredColumn(tables, "Name", "code", MagentoNativeType.String);
			column.RequiredForUpdate = true;
			column = RegisterRequiredColumn(tables, "Rate", "rate", MagentoNativeType.Decimal);
			column.RequiredForUpdate = true;
			column = RegisterRequiredColumn(tables, "CountryId", "tax_country_id", MagentoNativeType.String, 10);
			column.RequiredForUpdate = true;
			fk = tables.AddUniqueKey("Countries");
			fk.ReferencedTable = column;
			fk.ParentColumn = "Countries";
			fk.ReferencedColumn = "Id";
			column = RegisterColumn(tables, "RegionName", "region_name", MagentoNativeType.String);
			column = RegisterRequiredColumn(tables, "Postcode", "tax_postcode", MagentoNativeType.String);
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "IsRange", "zip_is_range", MagentoNativeType.Boolean);
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "RangeFrom", "zip_from", MagentoNativeType.Integer);
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "RangeTo", "zip_to", MagentoNativeType.Integer);
			column.RequiredForUpdate = true;
		}
		#endregion
		#region Tax Rule
		
		/// <summary>
		/// Tax rules: the three id lists are required 500-character JSON arrays, and Name and
		/// Priority are also required for update.
		/// </summary>
		private void RegisterTaxRulesColumn(EntityLink tables)
		{
			ApiField column = RegisterColumn(tables, "Id", "id", MagentoNativeType.Integer, -1, true);
			column = RegisterRequiredColumn(tables, "Name", "code", MagentoNativeType.String);
			column.RequiredForUpdate = true;
			column = RegisterRequiredColumn(tables, "CustomerTaxClassIds", "customer_tax_class_ids", MagentoNativeType.JsonArray, 500);
			column = RegisterRequiredColumn(tables, "ProductTaxClassIds", "product_tax_class_ids", MagentoNativeType.JsonArray, 500);
			column = RegisterRequiredColumn(tables, "TaxRateIds", "tax_rate_ids", MagentoNativeType.JsonArray, 500);
			column = RegisterRequiredColumn(tables, "Priority", "priority", MagentoNativeType.Integer);
			column.RequiredForUpdate = true;
			column = RegisterColumn(tables, "Position", "position", MagentoNativeType.Integer);
			column = RegisterColumn(tables, "CalculateSubtotal", "calculate_subtotal", MagentoNativeType.Boolean);
		}
		#endregion
		#region Tax Classes
		
		/// <summary>
		/// Tax classes have only id, name and type. Nothing configures the columns after
		/// registration, so the returned fields are not kept.
		/// </summary>
		private void RegisterTaxClassesColumn(EntityLink tables)
		{
			RegisterColumn(tables, "Id", "class_id", MagentoNativeType.Integer, -1, true);
			RegisterRequiredColumn(tables, "Name", "class_name", MagentoNativeType.String);
			RegisterRequiredColumn(tables, "Type", "class_type", MagentoNativeType.String);
		}
		#endregion
	}
}

/*
 * Describes a Magento REST API as relational tables and views. LoadObjects registers each object
 * with its endpoint URLs, write settings and parent link. LoadObject then dispatches on the
 * object's name to a Fill method, which adds the object's columns and its parent and child
 * relations. Every column goes through AddColumn, directly or through the required, read-only,
 * nested and extended wrappers. These derive DbType, length and capability flags partly from flags
 * already set on the object, so object settings must be in place before columns are filled. For
 * Products and Categories the column list is completed by querying the matching attribute object
 * through the service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Common;
using Devart.Data;
using Devart.Data.Magento;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
	/// <summary>
	/// Implements the ServiceMetadataBase hooks for creating, listing and loading objects. Beyond
	/// what the base keeps, its only state is the service and options from the constructor, and
	/// columns and relations are added per object when LoadObject runs.
	/// </summary>
	internal sealed class MagentoMetadata : ServiceMetadataBase
	{
		/// <summary>
		/// Runs the select that DetectCustomAttributesFields builds over an attribute object; it is
		/// the one place in this class where a query executes while columns are being filled.
		/// </summary>
		private MagentoService service;
		/// <summary>
		/// Connection options given at construction and kept next to the service.
		/// </summary>
		private MagentoConnectionOptions connectionOptions;

		/// <summary>
		/// The store goes to the base class; the service and options are only stored here.
		/// </summary>
		internal MagentoMetadata(MagentoService service, IMetadataStore store, MagentoConnectionOptions connectionOptions) : base(store)
		{
			this.connectionOptions = connectionOptions;
			this.service = service;
		}

		/// <summary>
		/// Returns the Magento-specific object type. AddObject, AddView and every case in
		/// LoadObject cast objects to MagentoMetadataObject, so those casts depend on objects being
		/// created as this type.
		/// </summary>
		protected override MetadataObject CreateObjectInternal()
		{
			MetadataObject mdObject = new MagentoMetadataObject(this);
			return mdObject;
		}

		/// <summary>
		/// Registers a writable object. The base AddObject(name) creates the entry, and this
		/// overload fills in endpoints and the parent link. parentEntity and parentFKColumn stay
		/// null for top-level objects. Nested objects such as ProductMedias pass the parent object
		/// name and the column in this object that holds the parent's key (ProductSku).
		/// </summary>
		internal MagentoMetadataObject AddObject(string name, string url, string dmlItemName, string parentEntity = null, string parentFKColumn = null)
		{
			MagentoMetadataObject mdObject = (MagentoMetadataObject)AddObject(name);
			mdObject.Url = url;

			// The write and single-record endpoints start out equal to the list URL. Callers
			// override them afterwards where Magento differs; СonfigurableProductOptions, for
			// example, lists from "options/all" but reads and writes single records through
			// "options".
			mdObject.DMLUrl = url;
			mdObject.SingleResultUrl = url;
			mdObject.ParentEntity = parentEntity;
			mdObject.ParentFKField = parentFKColumn;
			mdObject.DMLItemName = dmlItemName;
			return mdObject;
		}

		/// <summary>
		/// Registers a read-only object. Unlike AddObject, it sets Queryable and clears all three
		/// write flags. It also leaves DMLUrl, SingleResultUrl and DMLItemName unset, so any of
		/// those a view needs must be assigned by the caller, as СonfigurableProducts and the
		/// credit memo and shipment views do.
		/// </summary>
		internal MagentoMetadataObject AddView(string name, string url, string parentEntity = null, string parentFKColumn = null)
		{
			MagentoMetadataObject mdObject = (MagentoMetadataObject)AddObject(name);
			// These flags must be set before LoadObject fills the columns, because
			// AddComplexColumn copies the object's Createable and Updateable into every nested
			// column. A view's nested columns are therefore neither createable nor updateable.
			mdObject.Queryable = true;
			mdObject.Createable = false;
			mdObject.Updateable = false;
			mdObject.Deletable = false;

			mdObject.Url = url;
			mdObject.ParentEntity = parentEntity;
			mdObject.ParentFKField = parentFKColumn;
			return mdObject;
		}

		/// <summary>
		/// Declares the object catalog in blocks. Flags set here are read later by the column
		/// helpers. SearchCriteria makes AddColumn mark each plain column Sortable and Filterable,
		/// and Createable/Updateable cap the nested columns added by AddComplexColumn. A flag added
		/// here therefore changes the columns of that object without touching its Fill method.
		/// </summary>
		protected override void LoadObjects()
		{
			// Categories does not enable SearchCriteria, so AddColumn leaves its plain columns
			// neither filterable nor sortable; FillCategories turns filtering back on for Id
			// alone.
			MagentoMetadataObject mdObject = AddObject("Categories", "categories", "category");
			mdObject.SupportFieldsParameter = false;

			// Read-only list of category attributes. FillCategories selects from it by this exact
			// name to discover custom columns, and its columns come from the same FillAttributes
			// used for ProductAttributes.
			mdObject = AddView("CategoryAttributes", "categories/attributes");
			mdObject.SearchCriteria = true;

			//////////Products block

			mdObject = AddObject("Products", "products", "product");
			// With SearchCriteria set, every plain column of Products becomes filterable and
			// sortable. Columns nested under extension_attributes.stock_item are not, because
			// AddComplexColumn turns both off.
			mdObject.SearchCriteria = true;

			// Lists configurable products by reading the products endpoint with a fixed
			// searchCriteria filter of type_id eq configurable built into the URL. The three
			// configurable object names must be spelled exactly as here, first letter included,
			// because LoadObject, the relation targets and the Fill method names use this same
			// spelling.
			mdObject = AddView("СonfigurableProducts", "products?searchCriteria[filter_groups][0][filters][0][field]=type_id&searchCriteria[filter_groups][0][filters][0][condition_type]=eq&searchCriteria[filter_groups][0][filters][0][value]=configurable");
			// AddView does not set DMLUrl, so the configurable-products write endpoint is assigned
			// here explicitly.
			mdObject.DMLUrl = "configurable-products";
			mdObject.SearchCriteria = true;
			mdObject.SupportFieldsParameter = false;

			// Child of СonfigurableProducts keyed on ParentSku, with an empty DMLItemName. Its URL
			// pieces are the relative "children" plus the UrlFrefix "configurable-products".
			// HideParentUrl is set here as it is for the other configurable and attribute-set
			// children.
			mdObject = AddObject("СonfigurableProductLinks", "children", "", "СonfigurableProducts", "ParentSku");
			mdObject.UrlFrefix = "configurable-products";
			mdObject.HideParentUrl = true;
			mdObject.SupportFieldsParameter = false;

			// Lists through "options/all" but reads single records and writes through "options",
			// so both values copied from the list URL by AddObject are replaced.
			mdObject = AddObject("СonfigurableProductOptions", "options/all", "option", "СonfigurableProducts", "ProductSku");
			mdObject.UrlFrefix = "configurable-products";
			mdObject.HideParentUrl = true;
			mdObject.SingleResultUrl = "options";
			mdObject.DMLUrl = "options";
			mdObject.SupportFieldsParameter = false;

			// A second view over the products endpoint. FillInventoryStockItems reads its columns
			// from each product's extension_attributes.stock_item object rather than from the
			// product itself.
			mdObject = AddView("InventoryStockItems", "products");
			mdObject.SearchCriteria = true;

			// Attribute sets are listed from products/attribute-sets/sets/list, and SearchCriteria
			// makes the plain columns filterable and sortable.
			mdObject = AddView("ProductAttributeSets", "products/attribute-sets/sets/list");
			mdObject.SearchCriteria = true;

			// ProductAttributes is writable with the item name "attribute". FillProducts reads its
			// rows through DetectCustomAttributesFields, so renaming this object breaks custom
			// column discovery for products.
			mdObject = AddObject("ProductAttributes", "products/attributes", "attribute");
			mdObject.SearchCriteria = true;

			// Child view of ProductAttributeSets keyed on AttributeSetId, with a relative URL
			// under the products/attribute-sets prefix.
			mdObject = AddView("ProductAttributeSetAttributes", "attributes", "ProductAttributeSets", "AttributeSetId");
			mdObject.SupportFieldsParameter = false;
			mdObject.UrlFrefix = "products/attribute-sets";
			mdObject.HideParentUrl = true;

			// Updateable is cleared right after AddObject and before FillProductMedias runs. This
			// is why the nested content columns added there come out non-updateable.
			mdObject = AddObject("ProductMedias", "media", "entry", "Products", "ProductSku");
			mdObject.Updateable = false;
			mdObject.SupportFieldsParameter = false;

			// Category product links reuse the relative "products" URL under a Categories parent
			// identified by CategoryId. Updates are off, so a link can only be created or deleted
			// at object level.
			mdObject = AddObject("CategoryProducts", "products", "productLink", "Categories", "CategoryId");
			mdObject.SupportFieldsParameter = false;
			mdObject.Updateable = false;

			// Downloadable links and their samples are children of Products keyed on ProductSku,
			// and they write items named "link" and "sample".
			mdObject = AddObject("ProductDownloadableLinks", "downloadable-links", "link", "Products", "ProductSku");
			mdObject.SupportFieldsParameter = false;

			mdObject = AddObject("ProductDownloadableLinkSamples", "downloadable-links/samples", "sample", "Products", "ProductSku");
			mdObject.SupportFieldsParameter = false;

			//////////Customers block

			mdObject = AddObject("Customers", "customers", "customer");
			// NeedSearchSuffix is set on Customers, CustomerGroups and the tax and sales-rule
			// objects, all of which also use SearchCriteria.
			mdObject.NeedSearchSuffix = true;
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;
			mdObject.DMLUrl = "customers";

			mdObject = AddObject("CustomerGroups", "customerGroups", "group");
			mdObject.SupportFieldsParameter = false;
			mdObject.NeedSearchSuffix = true;
			mdObject.SearchCriteria = true;
			mdObject.DMLUrl = "customerGroups";

			// Customer addresses are a read-only view of their own, separate from the Addresses
			// array column on Customers.
			mdObject = AddView("CustomerAddresses", "customers/addresses");
			mdObject.SupportFieldsParameter = false;

			//////////Directory block

			mdObject = AddView("Countries", "directory/countries");
			// Countries has no SearchCriteria, so FillCountries enables filtering on Id
			// explicitly.
			mdObject.SupportFieldsParameter = false;

			//////////Sales orders block

			mdObject = AddView("SalesOrders", "orders");
			// Sales orders and all sales documents below are views, so they can be queried but not
			// written through these objects.
			mdObject.SearchCriteria = true;

			// Comments of an order are reached through the SalesOrders parent and its SalesOrderId
			// key, and the relative "comments" URL resolves under that parent.
			mdObject = AddView("SalesOrderComments", "comments", "SalesOrders", "SalesOrderId");
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;

			// Order items come from their own endpoint, orders/items, rather than being unpacked
			// from each order.
			mdObject = AddView("SalesOrderItems", "orders/items");
			mdObject.SearchCriteria = true;

			mdObject = AddView("SalesOrderInvoices", "invoices");
			mdObject.SearchCriteria = true;

			mdObject = AddView("SalesOrderInvoiceComments", "comments", "SalesOrderInvoices", "InvoiceId");
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;

			// Reads the same invoices endpoint as SalesOrderInvoices and differs from it by
			// SubItemName "items". The credit memo and shipment item views follow the same
			// pattern.
			mdObject = AddView("SalesOrderInvoiceItems", "invoices");
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;
			mdObject.SubItemName = "items";

			// Credit memos and shipments list from a plural endpoint but fetch a single record
			// from the singular one, so SingleResultUrl is replaced here.
			mdObject = AddView("SalesOrderCreditMemos", "creditmemos");
			mdObject.SearchCriteria = true;
			mdObject.SingleResultUrl = "creditmemo";

			mdObject = AddView("SalesOrderCreditMemoComments", "comments", "SalesOrderCreditMemos", "CreditMemoId");
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;

			mdObject = AddView("SalesOrderCreditMemoItems", "creditmemos");
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;
			mdObject.SingleResultUrl = "creditmemo";
			mdObject.SubItemName = "items";

			mdObject = AddView("SalesOrderShipments", "shipments");
			mdObject.SearchCriteria = true;
			mdObject.SingleResultUrl = "shipment";

			mdObject = AddView("SalesOrderShipmentComments", "comments", "SalesOrderShipments", "ShipmentId");
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;

			mdObject = AddView("SalesOrderShipmentItems", "shipments");
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;
			mdObject.SingleResultUrl = "shipment";
			mdObject.SubItemName = "items";

			// The one writable sales object. It reads through the shipments endpoint with
			// SubItemName "tracks", creates and deletes through shipment/track, and has updates
			// turned off.
			mdObject = AddObject("SalesOrderShipmentTracks", "shipments", "entity");
			mdObject.DMLUrl = "shipment/track";
			mdObject.Updateable = false;
			mdObject.SupportFieldsParameter = false;
			mdObject.SearchCriteria = true;
			mdObject.SingleResultUrl = "shipment";
			mdObject.SubItemName = "tracks";

			//////////Tax block

			mdObject = AddObject("TaxRates", "taxRates", "taxRate");
			// Tax rates, rules and classes are writable top-level objects that combine
			// SearchCriteria with NeedSearchSuffix.
			mdObject.SearchCriteria = true;
			mdObject.NeedSearchSuffix = true;

			mdObject = AddObject("TaxRules", "taxRules", "rule");
			mdObject.SearchCriteria = true;
			mdObject.NeedSearchSuffix = true;

			// Tax classes differ from the other tax objects only by having updates turned off.
			mdObject = AddObject("TaxClasses", "taxClasses", "taxClass");
			mdObject.SearchCriteria = true;
			mdObject.NeedSearchSuffix = true;
			mdObject.Updateable = false;

			//////////SalesRule block

			mdObject = AddObject("SalesRules", "salesRules", "rule");
			// Sales rules and their coupons are set up the same way as the tax objects, and
			// FillCoupons links each coupon to its rule through RuleId.
			mdObject.SearchCriteria = true;
			mdObject.NeedSearchSuffix = true;

			mdObject = AddObject("Coupons", "coupons", "coupon");
			mdObject.SearchCriteria = true;
			mdObject.NeedSearchSuffix = true;
		}

		/// <summary>
		/// Fills one object by its name, exactly as registered. Both attribute views share
		/// FillAttributes. Every branch casts to MagentoMetadataObject, which holds because
		/// CreateObjectInternal creates that type.
		/// </summary>
		protected override void LoadObject(MetadataObject mdObject)
		{
			switch (mdObject.Name)
			{
				////////////////////Categories
				case "Categories":
					FillCategories((MagentoMetadataObject)mdObject);
					break;

				case "CategoryAttributes":
					FillAttributes((MagentoMetadataObject)mdObject);
					break;

				////////////////////Products
				case "Products":
					FillProducts((MagentoMetadataObject)mdObject);
					break;
				case "СonfigurableProducts":
					FillСonfigurableProducts((MagentoMetadataObject)mdObject);
					break;
				case "ProductMedias":
					FillProductMedias((MagentoMetadataObject)mdObject);
					break;
				case "InventoryStockItems":
					FillInventoryStockItems((MagentoMetadataObject)mdObject);
					break;
				case "ProductAttributeSets":
					FillProductAttributeSets((MagentoMetadataObject)mdObject);
					break;
				case "ProductAttributes":
					FillAttributes((MagentoMetadataObject)mdObject);
					break;
				case "ProductAttributeSetAttributes":
					FillProductAttributeSetAttributes((MagentoMetadataObject)mdObject);
					break;
				case "СonfigurableProductLinks":
					FillСonfigurableProductLinks((MagentoMetadataObject)mdObject);
					break;
				case "СonfigurableProductOptions":
					FillСonfigurableProductOptions((MagentoMetadataObject)mdObject);
					break;
				case "ProductAttributeSetGroups":
					FillProductAttributeSetGroups((MagentoMetadataObject)mdObject);
					break;
				case "CategoryProducts":
					FillCategoryProducts((MagentoMetadataObject)mdObject);
					break;
				case "ProductDownloadableLinks":
					FillProductDownloadableLinks((MagentoMetadataObject)mdObject);
					break;
				case "ProductDownloadableLinkSamples":
					FillProductDownloadableLinkSamples((MagentoMetadataObject)mdObject);
					break;

				////////////////////Customers
				case "Customers":
					FillCustomers((MagentoMetadataObject)mdObject);
					break;
				case "CustomerGroups":
					FillCustomerGroups((MagentoMetadataObject)mdObject);
					break;
				case "CustomerAddresses":
					FillCustomerAddresses((MagentoMetadataObject)mdObject);
					break;

				////////////////////Countries
				case "Countries":
					FillCountries((MagentoMetadataObject)mdObject);
					break;

				////////////////////Sales orders
				case "SalesOrders":
					FillSalesOrders((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderComments":
					FillSalesOrderComments((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderItems":
					FillSalesOrderItems((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderInvoices":
					FillSalesOrderInvoices((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderInvoiceComments":
					FillSalesOrderInvoiceComments((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderInvoiceItems":
					FillSalesOrderInvoiceItems((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderCreditMemos":
					FillSalesOrderCreditMemos((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderCreditMemoComments":
					FillSalesOrderCreditMemoComments((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderCreditMemoItems":
					FillSalesOrderCreditMemoItems((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderShipments":
					FillSalesOrderShipments((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderShipmentComments":
					FillSalesOrderShipmentComments((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderShipmentItems":
					FillSalesOrderShipmentItems((MagentoMetadataObject)mdObject);
					break;
				case "SalesOrderShipmentTracks":
					FillSalesOrderShipmentTracks((MagentoMetadataObject)mdObject);
					break;

				////////////////////Taxes
				case "TaxRates":
					FillTaxRates((MagentoMetadataObject)mdObject);
					break;
				case "TaxRules":
					FillTaxRules((MagentoMetadataObject)mdObject);
					break;
				case "TaxClasses":
					FillTaxClasses((MagentoMetadataObject)mdObject);
					break;

				////////////////////SalesRules
				case "SalesRules":
					FillSalesRules((MagentoMetadataObject)mdObject);
					break;
				case "Coupons":
					FillCoupons((MagentoMetadataObject)mdObject);
					break;

				////////////////////Carts
				case "Carts":
					FillCarts((MagentoMetadataObject)mdObject);
					break;
				case "CartItems":
					FillCartItems((MagentoMetadataObject)mdObject);
					break;

				// A name with no case here, such as a misspelled configurable object name, fails
				// with NotSupportedException carrying that name.
				default:
					throw new NotSupportedException(mdObject.Name);
			}
		}

		/// <summary>
		/// Defines category columns and links a category to its parent category, its child
		/// categories and its product links. It then appends the visible custom category
		/// attributes, followed by the timestamps.
		/// </summary>
		private void FillCategories(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			// Filtering is enabled by hand because Categories has no SearchCriteria, so AddColumn
			// left it off.
			field.Filterable = true;

			{
				// Self-referencing relation: the child categories of a row are the Categories rows
				// whose ParentId equals its Id. The parent relation on ParentId below is the other
				// side of the same link.
				MetadataRelation metadataRelation = mdObject.AddChildRelation("Categories");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Categories";
				metadataRelation.RelatedField = "ParentId";
			}

			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("CategoryProducts");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CategoryProducts";
				metadataRelation.RelatedField = "CategoryId";
			}

			// Name is required on create and on update, with a length of 100; the final argument
			// keeps it updateable.
			field = AddRequiredColumn(mdObject, "Name", "name", MagentoNativeType.String, 100, true);
			field.RequiredForUpdate = true;

			// The length argument has no effect here because AddColumn applies a length only to
			// string-typed columns. The default is stored as the text "true", as all defaults in
			// this class are strings.
			field = AddColumn(mdObject, "Is Active", "is_active", MagentoNativeType.Boolean, 100, false);
			field.DefaultValue = "true";
			field.HasDefault = true;

			field = AddColumn(mdObject, "Position", "position", MagentoNativeType.Integer, 100, false);
			// Level is computed by Magento, so it is read-only.
			field = AddReadOnlyColumn(mdObject, "Level", "level", MagentoNativeType.Integer, 100, false);

			// ParentId cannot be changed after creation. When it is omitted, the default "1"
			// places the new category under the category with Id 1.
			field = AddColumn(mdObject, "ParentId", "parent_id", MagentoNativeType.Integer);
			field.Updateable = false;
			field.DefaultValue = "1";
			field.HasDefault = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Categories");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Categories";
				metadataRelation.RelatedField = "Id";
			}

			// Extended columns are AddColumn columns with ExtendedInfoField set.
			field = AddExtendedColumn(mdObject, "Include in Navigation Menu", "include_in_menu", MagentoNativeType.Boolean, 100, false);
			field = AddExtendedColumn(mdObject, "Available Product Listing Sort By", "available_sort_by", MagentoNativeType.JsonArray);
			// Any failure while discovering custom attributes is swallowed, so Categories still
			// loads with its built-in columns. Custom columns added before the failing row stay in
			// place. Examples of failures are a failed query or an attribute type that
			// AttributeTypeToNativeType rejects.
			try
			{
				DetectCustomAttributesFields(mdObject, "CategoryAttributes", extended: true);
			}
			catch { }

			// Unlike Products, the category timestamps are passed true for extendedInfoField, so
			// they are flagged as extended info.
			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime, 100, true);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime, 100, true);
		}

		/// <summary>
		/// Defines products: Id is the primary key, and Sku is the unique access key used for
		/// writes. Both carry child relations to the same item objects, so relation names end in
		/// _Id or _Sky to stay distinct. Stock columns come from extension_attributes.stock_item,
		/// and custom attributes are appended before the timestamps.
		/// </summary>
		private void FillProducts(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			// Id remains the primary key, but the access-key role that AddColumn gives primary
			// keys moves to Sku below.
			field.AccessKeyField = false;

			{
				// Both Id and Sku link Products to InventoryStockItems, so the relation names
				// carry the _Id or _Sky suffix to keep them apart.
				MetadataRelation metadataRelation = mdObject.AddChildRelation("InventoryStockItems_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "InventoryStockItems";
				metadataRelation.RelatedField = "ProductId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("СonfigurableProducts_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "СonfigurableProducts";
				metadataRelation.RelatedField = "Id";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("СonfigurableProductOptions_ProductId");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "СonfigurableProductOptions";
				metadataRelation.RelatedField = "ProductId";
			}

			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderItems_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderItems";
				metadataRelation.RelatedField = "ProductId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderInvoiceItems_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoiceItems";
				metadataRelation.RelatedField = "ProductId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderCreditMemoItems_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemoItems";
				metadataRelation.RelatedField = "ProductId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipmentItems_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipmentItems";
				metadataRelation.RelatedField = "ProductId";
			}


			// Sku must be supplied on create and can never change. It is unique and non-null, and
			// RequiredDMLKey together with AccessKeyField makes it the key that write operations
			// identify a product by.
			field = AddRequiredColumn(mdObject, "Sku", "sku", MagentoNativeType.String, updateable: false);
			field.Nullable = false;
			field.Unique = true;
			field.RequiredDMLKey = true;
			field.AccessKeyField = true;

			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("InventoryStockItems_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "InventoryStockItems";
				metadataRelation.RelatedField = "ProductSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("ProductMedias");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "ProductMedias";
				metadataRelation.RelatedField = "ProductSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("CategoryProducts");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CategoryProducts";
				metadataRelation.RelatedField = "ProductSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("ProductDownloadableLinks");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "ProductDownloadableLinks";
				metadataRelation.RelatedField = "ProductSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("ProductDownloadableLinkSamples");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "ProductDownloadableLinkSamples";
				metadataRelation.RelatedField = "ProductSku";
			}

			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderItems_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderItems";
				metadataRelation.RelatedField = "ProductSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderInvoiceItems_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoiceItems";
				metadataRelation.RelatedField = "ProductSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderCreditMemoItems_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemoItems";
				metadataRelation.RelatedField = "ProductSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipmentItems_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipmentItems";
				metadataRelation.RelatedField = "ProductSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("СonfigurableProductLinks_ChildSku");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "СonfigurableProductLinks";
				metadataRelation.RelatedField = "ChildSku";
			}

			// Name, AttributeSetId and Price are required on create and stay updateable, because
			// AddRequiredColumn defaults updateable to true.
			field = AddRequiredColumn(mdObject, "Name", "name", MagentoNativeType.String);

			field = AddRequiredColumn(mdObject, "AttributeSetId", "attribute_set_id", MagentoNativeType.Integer);
			{
				// Each product points to the attribute set that defines its attributes, matching
				// the Products child relation declared in FillProductAttributeSets.
				MetadataRelation metadataRelation = mdObject.AddParentRelation("ProductAttributeSets");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "ProductAttributeSets";
				metadataRelation.RelatedField = "Id";
			}

			field = AddRequiredColumn(mdObject, "Price", "price", MagentoNativeType.Decimal);

			// Enum options store Magento's codes as strings: here "1" means Enabled and is the
			// default, and "2" means Disabled.
			field = AddColumn(mdObject, "Status", "status", MagentoNativeType.Enum, 10);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[2];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Enabled", Value = "1", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "Disabled", Value = "2" };

			field = AddColumn(mdObject, "Visibility", "visibility", MagentoNativeType.Enum, 25);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[4];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Not Visible Individually", Value = "1" };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "Catalog", Value = "2" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "Search", Value = "3" };
			field.EnumValues[3] = new MetadataEnumValue() { Name = "Catalog,Search", Value = "4", IsDefault = true };

			// Besides marking the "simple" option as default, Type also sets DefaultValue and
			// HasDefault, so a create without a type sends "simple".
			field = AddColumn(mdObject, "Type", "type_id", MagentoNativeType.Enum, 15);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[6];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Simple", Value = "simple", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "Grouped", Value = "grouped" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "Configurable", Value = "configurable" };
			field.EnumValues[3] = new MetadataEnumValue() { Name = "Virtual", Value = "virtual" };
			field.EnumValues[4] = new MetadataEnumValue() { Name = "Bundle", Value = "bundle" };
			field.EnumValues[5] = new MetadataEnumValue() { Name = "Downloadable", Value = "downloadable" };
			field.DefaultValue = "simple";
			field.HasDefault = true;

			field = AddColumn(mdObject, "Weight", "weight", MagentoNativeType.Decimal);

			// Stock columns live in the nested object extension_attributes.stock_item; the dotted
			// path is split into two APIPath segments. Because they are nested, none of them can
			// be filtered or sorted, and they are writable only as far as Products itself is
			// createable or updateable.
			field = AddExtendedComplexColumn(mdObject, "Quantity", "qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);

			field = AddExtendedComplexColumn(mdObject, "InStock", "is_in_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean);
			field = AddExtendedComplexColumn(mdObject, "QuantityUsesDecimals", "is_qty_decimal", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "MinQuantity", "min_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigMinQuantity", "use_config_min_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "MinSaleQuantity", "min_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigMinSaleQuantity", "use_config_min_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "MaxSaleQuantity", "max_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigMaxSaleQuantity", "use_config_max_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			// Backorders is an enum of three codes, "0" to "2", with "0" (no backorders) as the
			// default. The length parameter is named because it comes after readOnly in
			// AddExtendedComplexColumn.
			field = AddExtendedComplexColumn(mdObject, "Backorders", "backorders", "extension_attributes.stock_item", MagentoNativeType.Enum, length: 35);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[3];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "NoBackorders", Value = "0", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "AllowQtyBelowZero", Value = "1" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "AllowQtyBelowZeroAndNotifyCustomer", Value = "2" };
			field = AddExtendedComplexColumn(mdObject, "UseConfigBackorders", "use_config_backorders", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "NotifyStockQuantity", "notify_stock_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigNotifyStockQty", "use_config_notify_stock_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "EnableQtyIncrements", "enable_qty_increments", "extension_attributes.stock_item", MagentoNativeType.Boolean);
			field = AddExtendedComplexColumn(mdObject, "UseConfigEnableQtyIncrements", "use_config_enable_qty_inc", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "QuantityIncrements", "qty_increments", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigQuantityIncrements", "use_config_qty_increments", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "ManageStock", "manage_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean);
			field = AddExtendedComplexColumn(mdObject, "UseConfigManageStock", "use_config_manage_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "ShowDefaultNotificationMessage", "show_default_notification_message", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "LowStockDate", "low_stock_date", "extension_attributes.stock_item", MagentoNativeType.Date);

			field = AddExtendedComplexColumn(mdObject, "StockStatusChangedAuto", "stock_status_changed_auto", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			// A failure here leaves Products with its built-in columns plus any custom columns
			// added before the failure. The exception does not propagate.
			try
			{
				DetectCustomAttributesFields(mdObject, "ProductAttributes", extended: true);
			}
			catch { }

			// The timestamps are added after discovery, so a custom attribute labelled created_at
			// or updated_at is added first. These two AddReadOnlyColumn calls then create fields
			// with the same names.
			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime, extendedInfoField: false);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime, extendedInfoField: false);
		}

		/// <summary>
		/// Appends one custom column per visible attribute of the named attribute object. The
		/// attribute rows are queried through the service with a select listing all of that
		/// object's fields. Each usable row is turned into a field under custom_attributes with its
		/// type, length, default, required flag and enum options. An exception ends the loop, and
		/// columns already added stay on mdObject.
		/// </summary>
		private void DetectCustomAttributesFields(MagentoMetadataObject mdObject, string attributesObjectName, bool extended = false)
		{
			// Looks up the attribute object by name. The columns read by ordinal below must exist
			// on it, which holds for both callers because CategoryAttributes and ProductAttributes
			// are filled by FillAttributes.
			MetadataObject attributesMdObject = (MetadataObject)GetObject(attributesObjectName);

			SqlSelect selectStatement = new SqlSelect();
			selectStatement.From = new SqlTable(attributesObjectName);
			// Selecting every field of the attribute object means any column FillAttributes
			// defines can be read from the result set.
			foreach (IMetadataField attributeField in attributesMdObject.Fields)
				selectStatement.AddColumn(new SqlColumn() { Name = attributeField.Name });

			// The using blocks dispose the operation and result set even when a row throws
			// part-way through. The exception still reaches the caller, whose empty catch absorbs
			// it.
			using (IOperation operation = service.CreateOperation(selectStatement, true))
			using (IResultSet resultSet = operation.Execute(new Parameters(), OperationBehavior.Default))
				while (resultSet.Read())
				{
					// Attributes whose Visible flag is false get no column.
					if (!resultSet.GetBoolean(resultSet.GetOrdinal("Visible")))
						continue;

					// DefaultLabel becomes the column name, and AttributeCode is the key under
					// custom_attributes.
					string Name = resultSet.GetString(resultSet.GetOrdinal("DefaultLabel"));
					string apiName = resultSet.GetString(resultSet.GetOrdinal("AttributeCode"));
					string type = resultSet.GetString(resultSet.GetOrdinal("Type"));
					// A row is skipped when its label, code or type is empty, or when its label or
					// code is already taken by a field of mdObject. That includes built-in columns
					// and custom columns added earlier in this loop. For example, a product
					// attribute with code "name" is skipped because Products already has a field
					// whose ApiName is "name".
					if (String.IsNullOrEmpty(Name) ||
						String.IsNullOrEmpty(apiName) ||
						String.IsNullOrEmpty(type) ||
						mdObject.Fields.OfType<MagentoMetadataField>().Any(f => f.Name == Name || f.ApiName == apiName))
						continue;

					// Custom columns are never filterable or sortable, whatever SearchCriteria
					// says, because they are not built through AddColumn.
					MagentoMetadataField metadataField = mdObject.AddField(Name);
					metadataField.ExtendedInfoField = extended;
					metadataField.Custom = true;
					metadataField.Filterable = false;
					metadataField.Sortable = false;

					metadataField.ApiName = apiName;
					// A single-segment path: the value is read from and written to the
					// custom_attributes part of the record rather than the top level.
					metadataField.APIPath = new string[] { "custom_attributes" };
					metadataField.Unique = resultSet.GetBoolean(resultSet.GetOrdinal("Unique"));
					// An empty default is normalised to null, so HasDefault is true only for a
					// real default value. For example, "" gives DefaultValue null and HasDefault
					// false.
					metadataField.DefaultValue = resultSet.GetString(resultSet.GetOrdinal("DefaultValue"));
					if (String.IsNullOrEmpty(metadataField.DefaultValue))
						metadataField.DefaultValue = null;
					metadataField.HasDefault = !String.IsNullOrEmpty(metadataField.DefaultValue);
					// Throws ArgumentException for a type name it does not map, which ends
					// discovery for all remaining rows.
					MagentoNativeType nativeType = AttributeTypeToNativeType(type);
					// Only an "int" backend type sets IntBackendType. Any other backend leaves the
					// flag as AddField created it, since this field did not go through AddColumn.
					bool intBackendType = resultSet.GetString(resultSet.GetOrdinal("BackendType")) == "int";
					if (intBackendType)
						metadataField.IntBackendType = true;
					metadataField.NativeType = (int)nativeType;
					metadataField.DbType = NativeTypeToDbType(nativeType);
					// String-typed columns get a length from their type: 50 for Select (Enum) and
					// 255 for other strings. TextArea and Tax are raised to 2000; Tax maps to
					// JsonArray, whose DbType is String, so it first gets 255 and then 2000. Date,
					// Boolean and Price columns get no length.
					if (metadataField.DbType == DbType.String)
					{
						metadataField.Length = nativeType == MagentoNativeType.Enum ? 50 : 255;
						if (type == "TextArea" || type == "Tax")
							metadataField.Length = 2000;
					}

					// category_ids is forced to a MultiEnum string of length 2000. Only the stored
					// NativeType, DbType and Length change; the local nativeType still holds the
					// mapped type, which the Required and enum steps below use.
					if (apiName == "category_ids")
					{
						metadataField.NativeType = (int)MagentoNativeType.MultiEnum;
						metadataField.DbType = DbType.String;
						metadataField.Length = 2000;
					}

					// A column is required only when it has no default, Magento marks it required,
					// and it is not a select or multiselect. For example, a required Text
					// attribute with an empty default gives Required true, while a required Select
					// gives Required false.
					metadataField.Required = !metadataField.HasDefault && resultSet.GetBoolean(resultSet.GetOrdinal("Required")) && nativeType != MagentoNativeType.Enum && nativeType != MagentoNativeType.MultiEnum;
					if (nativeType == MagentoNativeType.Enum || nativeType == MagentoNativeType.MultiEnum)
					{
						// Select and multiselect columns are flagged as enums, and MultiEnum
						// distinguishes the multiselect case.
						metadataField.Enum = true;
						metadataField.MultiEnum = nativeType == MagentoNativeType.MultiEnum;
						// Options holds the attribute's option list as JSON text. When it is null
						// or empty, EnumValues is left unset.
						string options = resultSet.GetString(resultSet.GetOrdinal("Options"));
						if (!String.IsNullOrEmpty(options))
						{
							// JArray.Parse throws on text that is not a JSON array, which ends
							// discovery like any other failure in this loop.
							JArray jsonOptions = JArray.Parse(options);
							List<IMetadataEnumValue> enumValues = new List<IMetadataEnumValue>();
							for (int idx = 0; idx < jsonOptions.Count; idx++)
							{
								// An option with a missing or empty value is dropped, since the
								// (string) conversion yields null for a missing key. An option
								// whose value equals the column's DefaultValue is marked
								// IsDefault. For example, with default "49", the option
								// {"label":"Red","value":"49"} becomes the default Red.
								string enumValue = (string)jsonOptions[idx]["value"];
								if (!String.IsNullOrEmpty(enumValue))
									enumValues.Add(new MetadataEnumValue()
									{
										Name = (string)jsonOptions[idx]["label"],
										Value = enumValue,
										IsDefault = String.Equals((string)jsonOptions[idx]["value"], metadataField.DefaultValue)
									});
							}
							// The kept options replace EnumValues in their original JSON order.
							metadataField.EnumValues = enumValues.ToArray();
						}
					}
				}
		}

		/// <summary>
		/// Defines the configurable-product view as a subset of product columns linked back to
		/// Products by Id. Its Sku is parent to the configurable links and options. SearchCriteria
		/// made every plain column filterable, so filtering is switched off again for all columns
		/// except Id and Visibility.
		/// </summary>
		private void FillСonfigurableProducts(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			// As in Products, Id is the primary key while Sku takes the access-key role.
			field.AccessKeyField = false;
			{
				// A configurable product is the same record as the product with the same Id, so
				// this parent relation points into Products.
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Id";
			}

			// Sku is unique and non-null, and it is the key that the links and options children
			// join on through their ParentSku and ProductSku columns.
			field = AddColumn(mdObject, "Sku", "sku", MagentoNativeType.String);
			field.Nullable = false;
			field.Unique = true;
			field.AccessKeyField = true;
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("СonfigurableProductLinks_ParentSku");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "СonfigurableProductLinks";
				metadataRelation.RelatedField = "ParentSku";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("СonfigurableProductOptions_ProductSku");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "СonfigurableProductOptions";
				metadataRelation.RelatedField = "ProductSku";
			}

			field = AddColumn(mdObject, "Name", "name", MagentoNativeType.String);
			field.Filterable = false;
			field = AddColumn(mdObject, "Price", "price", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "Status", "status", MagentoNativeType.Enum, 10);
			field.Filterable = false;
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[2];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Enabled", Value = "1", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "Disabled", Value = "2" };

			field = AddColumn(mdObject, "Visibility", "visibility", MagentoNativeType.Enum, 25);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[4];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Not Visible Individually", Value = "1" };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "Catalog", Value = "2" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "Search", Value = "3" };
			field.EnumValues[3] = new MetadataEnumValue() { Name = "Catalog,Search", Value = "4", IsDefault = true };

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field.Filterable = false;
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
			field.Filterable = false;
		}

		/// <summary>
		/// Defines options of a configurable product. It has no SearchCriteria, so Id and
		/// ProductSku are made filterable by hand. ProductSku is the parent key, required for
		/// writes. ProductId is read-only, and each option names the attribute it varies by.
		/// </summary>
		private void FillСonfigurableProductOptions(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			field.Filterable = true;

			// ProductSku is required and updateable. RequiredDMLKey means a write has to supply it
			// to identify the parent configurable product.
			field = AddRequiredColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String, updateable: true);
			field.Filterable = true;
			field.RequiredDMLKey = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("СonfigurableProductOptions_ProductSku");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "СonfigurableProducts";
				metadataRelation.RelatedField = "Sku";
			}

			// Filled by Magento, so it is read-only. It links the option to the underlying product
			// by Id as well as by Sku.
			field = AddReadOnlyColumn(mdObject, "ProductId", "product_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("СonfigurableProductOptions_ProductId");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Id";
			}

			// AttributeId is required on create, and the option points to the attribute it varies
			// by.
			field = AddRequiredColumn(mdObject, "AttributeId", "attribute_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("СonfigurableProductOptions_AttributeId");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Attributes";
				metadataRelation.RelatedField = "Id";
			}

			field = AddRequiredColumn(mdObject, "Label", "label", MagentoNativeType.String);

			field = AddColumn(mdObject, "Position", "position", MagentoNativeType.Integer);

			// AddRequiredColumn makes Values required and non-nullable; Nullable is then turned
			// back on and updates are blocked, while Required stays true. JSON arrays take their
			// length from the argument, here int.MaxValue.
			field = AddRequiredColumn(mdObject, "Values", "values", MagentoNativeType.JsonArray, length: int.MaxValue);
			field.Updateable = false;
			field.Nullable = true;
		}

		/// <summary>
		/// Defines links between a configurable parent and a child product. Both columns read the
		/// API field "sku" and together form the key. Primary is set directly instead of through
		/// primaryKey, so AddColumn's non-createable setting does not apply and both columns can be
		/// supplied on create.
		/// </summary>
		private void FillСonfigurableProductLinks(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			// ParentSku is required, fixed after creation and filterable, and it names the parent
			// configurable product.
			field = AddRequiredColumn(mdObject, "ParentSku", "sku", MagentoNativeType.String, updateable: false);
			field.Primary = true;
			field.Updateable = false;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("СonfigurableProductLinks_ParentSku");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "СonfigurableProducts";
				metadataRelation.RelatedField = "Sku";
			}

			// ChildSku reads the same "sku" API field as ParentSku. It is the access key of the
			// link and points to the child product.
			field = AddRequiredColumn(mdObject, "ChildSku", "sku", MagentoNativeType.String, updateable: false);
			// Both columns read "sku", so on writes ChildSku is sent under the body name childSku
			// to keep it apart from the parent SKU.
			field.DMLBodyName = "childSku";
			field.Primary = true;
			field.Updateable = false;
			field.Filterable = false;
			field.AccessKeyField = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("СonfigurableProductLinks_ChildSku");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}
		}

		/// <summary>
		/// Maps the eleven option names of the Type column in FillAttributes (Text, TextArea,
		/// Gallery, Image, MediaImage, Date, Select, MultiSelect, Boolean, Price, Tax) to native
		/// types. It matches those display names, not the lowercase API values such as "textarea".
		/// Every image and text kind becomes String, Price becomes Decimal, and Tax becomes
		/// JsonArray.
		/// </summary>
		private MagentoNativeType AttributeTypeToNativeType(string attributeType)
		{
			MagentoNativeType result;
			switch (attributeType)
			{
				case "Text":
				case "TextArea":
				case "Gallery":
				case "Image":
				case "MediaImage":
					result = MagentoNativeType.String;
					break;
				case "Date":
					result = MagentoNativeType.Date;
					break;
				case "Select":
					result = MagentoNativeType.Enum;
					break;
				case "MultiSelect":
					result = MagentoNativeType.MultiEnum;
					break;
				case "Boolean":
					result = MagentoNativeType.Boolean;
					break;
				case "Price":
					result = MagentoNativeType.Decimal;
					break;
				case "Tax":
					result = MagentoNativeType.JsonArray;
					break;
				// Any other name throws. Inside DetectCustomAttributesFields that ends discovery
				// for the remaining attributes.
				default:
					throw new ArgumentException(String.Format("Invalid attribute type '{0}'.", attributeType));
			}

			return result;
		}

		/// <summary>
		/// Defines stock items as a view over products. Most columns come from each product's
		/// extension_attributes.stock_item object, and the product's own id and sku are exposed as
		/// ProductId and ProductSku. As a view, none of the nested columns is createable or
		/// updateable.
		/// </summary>
		private void FillInventoryStockItems(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			// The key comes from stock_item.item_id and is marked Primary directly, without the
			// non-null and access-key settings that primaryKey would add.
			field = AddExtendedComplexColumn(mdObject, "Id", "item_id", "extension_attributes.stock_item", MagentoNativeType.Integer);
			field.Primary = true;

			field = AddExtendedComplexColumn(mdObject, "StockId", "stock_id", "extension_attributes.stock_item", MagentoNativeType.Integer);

			// ProductId reads the product's own "id" at the top level. Like ProductSku below, it
			// is filterable and sortable because of SearchCriteria, unlike the nested stock
			// columns.
			field = AddColumn(mdObject, "ProductId", "id", MagentoNativeType.Integer);
			field.AccessKeyField = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Id";
			}

			// ProductSku is the access key of a stock item, so the Sku relation from Products
			// gives the primary way to reach a product's stock.
			field = AddColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String);
			field.AccessKeyField = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_SKU");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			// The stock columns mirror those on Products. Some names differ, though: this view
			// says UseConfigNotifyStockQuantity and EnableQuantityIncrements where Products says
			// UseConfigNotifyStockQty and EnableQtyIncrements.
			field = AddExtendedComplexColumn(mdObject, "Quantity", "qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);

			field = AddExtendedComplexColumn(mdObject, "InStock", "is_in_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "QuantityUsesDecimals", "is_qty_decimal", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "MinQuantity", "min_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigMinQuantity", "use_config_min_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "MinSaleQuantity", "min_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigMinSaleQuantity", "use_config_min_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "MaxSaleQuantity", "max_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigMaxSaleQuantity", "use_config_max_sale_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "Backorders", "backorders", "extension_attributes.stock_item", MagentoNativeType.Enum, length: 35);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[3];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "NoBackorders", Value = "0", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "AllowQtyBelowZero", Value = "1" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "AllowQtyBelowZeroAndNotifyCustomer", Value = "2" };
			field = AddExtendedComplexColumn(mdObject, "UseConfigBackorders", "use_config_backorders", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "NotifyStockQuantity", "notify_stock_qty", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigNotifyStockQuantity", "use_config_notify_stock_qty", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "EnableQuantityIncrements", "enable_qty_increments", "extension_attributes.stock_item", MagentoNativeType.Boolean);
			field = AddExtendedComplexColumn(mdObject, "UseConfigEnableQuantityIncrements", "use_config_enable_qty_inc", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "QuantityIncrements", "qty_increments", "extension_attributes.stock_item", MagentoNativeType.Decimal);
			field = AddExtendedComplexColumn(mdObject, "UseConfigQuantityIncrements", "use_config_qty_increments", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "ManageStock", "manage_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean);
			field = AddExtendedComplexColumn(mdObject, "UseConfigManageStock", "use_config_manage_stock", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "ShowDefaultNotificationMessage", "show_default_notification_message", "extension_attributes.stock_item", MagentoNativeType.Boolean);

			field = AddExtendedComplexColumn(mdObject, "LowStockDate", "low_stock_date", "extension_attributes.stock_item", MagentoNativeType.Date);

			field = AddExtendedComplexColumn(mdObject, "StockStatusChangedAuto", "stock_status_changed_auto", "extension_attributes.stock_item", MagentoNativeType.Boolean);
		}

		/// <summary>
		/// Defines attribute sets. The key comes from attribute_set_id and is excluded from
		/// filtering and from the access-key role. Each set is parent to the products using it and
		/// to its attribute rows.
		/// </summary>
		private void FillProductAttributeSets(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "attribute_set_id", MagentoNativeType.Integer, primaryKey: true);
			field.Filterable = false;
			field.AccessKeyField = false;
			{
				// Products join on AttributeSetId, matching the parent relation declared in
				// FillProducts.
				MetadataRelation metadataRelation = mdObject.AddChildRelation("Products");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "AttributeSetId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("ProductAttributeSetAttributes");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "ProductAttributeSetAttributes";
				metadataRelation.RelatedField = "AttributeSetId";
			}

			field = AddColumn(mdObject, "Name", "attribute_set_name", MagentoNativeType.String);

			field = AddColumn(mdObject, "SortOrder", "sort_order", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "EntityTypeId", "entity_type_id", MagentoNativeType.Integer);
		}

		/// <summary>
		/// Fills both CategoryAttributes and ProductAttributes. DetectCustomAttributesFields reads
		/// Visible, DefaultLabel, AttributeCode, Type, Unique, DefaultValue, BackendType, Required
		/// and Options from these objects by name. Renaming any of them makes discovery fail, and
		/// the callers hide that failure.
		/// </summary>
		private void FillAttributes(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			// Attributes are updated by Id, so Id is required for updates even though it is the
			// primary key. The access-key role is moved to AttributeCode.
			field = AddColumn(mdObject, "Id", "attribute_id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = false;
			field.RequiredForUpdate = true;
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("СonfigurableProductOptions_AttributeId");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "СonfigurableProductOptions";
				metadataRelation.RelatedField = "AttributeId";
			}

			// DefaultLabel is required on create but made nullable again, and it is not
			// filterable. Its value becomes the column name of a discovered custom attribute.
			field = AddRequiredColumn(mdObject, "DefaultLabel", "default_frontend_label", MagentoNativeType.String, updateable: true);
			field.Nullable = true;
			field.Filterable = false;

			// Type is required on create and fixed afterwards. Its option names are the strings
			// AttributeTypeToNativeType maps, and the values are Magento's frontend_input codes.
			field = AddRequiredColumn(mdObject, "Type", "frontend_input", MagentoNativeType.Enum, 20, updateable: false);
			field.Nullable = true;
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[11];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Text", Value = "text", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "TextArea", Value = "textarea" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "Date", Value = "date" };
			field.EnumValues[3] = new MetadataEnumValue() { Name = "Boolean", Value = "boolean" };
			field.EnumValues[4] = new MetadataEnumValue() { Name = "Select", Value = "select" };
			field.EnumValues[5] = new MetadataEnumValue() { Name = "MultiSelect", Value = "multiselect" };
			field.EnumValues[6] = new MetadataEnumValue() { Name = "Price", Value = "price" };
			field.EnumValues[7] = new MetadataEnumValue() { Name = "MediaImage", Value = "media_image" };
			field.EnumValues[8] = new MetadataEnumValue() { Name = "Image", Value = "image" };
			field.EnumValues[9] = new MetadataEnumValue() { Name = "Tax", Value = "weee" };
			field.EnumValues[10] = new MetadataEnumValue() { Name = "Gallery", Value = "gallery" };

			// AttributeCode is unique and fixed after creation, and it is needed for updates. It
			// is the access key, and custom columns use it as their ApiName.
			field = AddColumn(mdObject, "AttributeCode", "attribute_code", MagentoNativeType.String);
			field.RequiredForUpdate = true;
			field.Updateable = false;
			field.Unique = true;
			field.AccessKeyField = true;

			field = AddColumn(mdObject, "Visible", "is_visible", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Required", "is_required", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Unique", "is_unique", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "DefaultValue", "default_value", MagentoNativeType.String, 500);

			// Options is a JSON array of up to 10000 characters. Discovery parses it for the label
			// and value of each option.
			field = AddColumn(mdObject, "Options", "options", MagentoNativeType.JsonArray, 10000);

			field = AddColumn(mdObject, "Filterable", "is_filterable", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Searchable", "is_searchable", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Comparable", "is_comparable", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "ApplyTo", "apply_to", MagentoNativeType.JsonArray, 500);

			field = AddColumn(mdObject, "Scope", "scope", MagentoNativeType.String);

			field = AddColumn(mdObject, "Position", "position", MagentoNativeType.Integer);

			// BackendType is read-only. Discovery compares it with "int" to set IntBackendType on
			// the custom column.
			field = AddReadOnlyColumn(mdObject, "BackendType", "backend_type", MagentoNativeType.String, extendedInfoField: false);

			field = AddColumn(mdObject, "FrontendLabels", "frontend_labels", MagentoNativeType.JsonArray, 500);

			field = AddColumn(mdObject, "FrontendClass", "frontend_class", MagentoNativeType.String);

			field = AddColumn(mdObject, "UserDefined", "is_user_defined", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "VisibleOnFront", "is_visible_on_front", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "UsedForSortBy", "used_for_sort_by", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "UsedInProductListing", "used_in_product_listing", MagentoNativeType.Boolean);

			field = AddReadOnlyColumn(mdObject, "UsedInGrid", "is_used_in_grid", MagentoNativeType.Boolean, extendedInfoField: false);

			// The grid visibility and grid filter flags can be set on create but not changed
			// afterwards.
			field = AddColumn(mdObject, "VisibleInGrid", "is_visible_in_grid", MagentoNativeType.Boolean);
			field.Updateable = false;

			field = AddColumn(mdObject, "FilterableInGrid", "is_filterable_in_grid", MagentoNativeType.Boolean);
			field.Updateable = false;

			field = AddColumn(mdObject, "VisibleInAdvancedSearch", "is_visible_in_advanced_search", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "FilterableInSearch", "is_filterable_in_search", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "UsedForPromoRules", "is_used_for_promo_rules", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "HtmlAllowedOnFront", "is_html_allowed_on_front", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "WysiwygEnabled", "is_wysiwyg_enabled", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "EntityTypeId", "entity_type_id", MagentoNativeType.Integer);
		}

		/// <summary>
		/// Attribute rows of one attribute set, keyed by the pair Id and AttributeSetId. Both get
		/// primaryKey and then lose the access-key role. The view has no SearchCriteria, so only
		/// AttributeSetId is made filterable.
		/// </summary>
		private void FillProductAttributeSetAttributes(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "attribute_id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = false;

			// AttributeSetId is part of the key and is the filter that narrows the list to one
			// set. It points back to ProductAttributeSets.
			field = AddColumn(mdObject, "AttributeSetId", "attribute_set_id", MagentoNativeType.Integer, primaryKey: true);
			field.Filterable = true;
			field.AccessKeyField = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("ProductAttributeSets");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "ProductAttributeSets";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "DefaultLabel", "default_frontend_label", MagentoNativeType.String);

			field = AddColumn(mdObject, "Type", "frontend_input", MagentoNativeType.Enum, 20);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[11];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Text", Value = "text", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "TextArea", Value = "textarea" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "Date", Value = "date" };
			field.EnumValues[3] = new MetadataEnumValue() { Name = "Boolean", Value = "boolean" };
			field.EnumValues[4] = new MetadataEnumValue() { Name = "Select", Value = "select" };
			field.EnumValues[5] = new MetadataEnumValue() { Name = "MultiSelect", Value = "multiselect" };
			field.EnumValues[6] = new MetadataEnumValue() { Name = "Price", Value = "price" };
			field.EnumValues[7] = new MetadataEnumValue() { Name = "MediaImage", Value = "media_image" };
			field.EnumValues[8] = new MetadataEnumValue() { Name = "Image", Value = "image" };
			field.EnumValues[9] = new MetadataEnumValue() { Name = "Tax", Value = "weee" };
			field.EnumValues[10] = new MetadataEnumValue() { Name = "Gallery", Value = "gallery" };

			field = AddColumn(mdObject, "AttributeCode", "attribute_code", MagentoNativeType.String);
			field.Unique = true;

			field = AddColumn(mdObject, "Required", "is_required", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Unique", "is_unique", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "DefaultValue", "default_value", MagentoNativeType.String, 500);

			field = AddColumn(mdObject, "Options", "options", MagentoNativeType.JsonArray, 10000);

			field = AddColumn(mdObject, "BackendType", "backend_type", MagentoNativeType.String);

			field = AddColumn(mdObject, "FrontendLabels", "frontend_labels", MagentoNativeType.JsonArray, 1000);

			field = AddColumn(mdObject, "FrontendClass", "frontend_class", MagentoNativeType.String);

			field = AddColumn(mdObject, "UserDefined", "is_user_defined", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "EntityTypeId", "entity_type_id", MagentoNativeType.Integer);
		}

		/// <summary>
		/// Defines attribute groups, each linked to its attribute set.
		/// </summary>
		private void FillProductAttributeSetGroups(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "attribute_group_id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = false;

			field = AddColumn(mdObject, "Name", "attribute_group_name", MagentoNativeType.String);

			field = AddColumn(mdObject, "AttributeSetId", "attribute_set_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("ProductAttributeSets");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "ProductAttributeSets";
				metadataRelation.RelatedField = "Id";
			}
		}

		/// <summary>
		/// Defines product media entries, each tied to a product by SKU. The uploaded file is
		/// described by three required columns nested under "content": file name, MIME type and
		/// base64 data. Because ProductMedias has updates off, those nested columns are not
		/// updateable.
		/// </summary>
		private void FillProductMedias(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			// Id is the access key and is filterable, since ProductMedias has no SearchCriteria.
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = true;
			field.Filterable = true;

			// ProductSku is required, fixed after creation and filterable. It names the parent
			// product, whose media list is read.
			field = AddRequiredColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String, updateable: false);
			field.Required = true;
			field.Updateable = false;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			// Two defaults are given as strings: "image" for the media type and "false" for
			// Disabled.
			field = AddColumn(mdObject, "MediaType", "media_type", MagentoNativeType.String);
			field.DefaultValue = "image";
			field.HasDefault = true;

			field = AddColumn(mdObject, "Label", "label", MagentoNativeType.String);

			field = AddColumn(mdObject, "Position", "position", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "Disabled", "disabled", MagentoNativeType.Boolean);
			field.DefaultValue = "false";
			field.HasDefault = true;

			field = AddColumn(mdObject, "Types", "types", MagentoNativeType.JsonArray, 1000);

			// The file name is nested in content.name with a length of 500. It is made required
			// here because AddComplexColumn defaults required to false.
			field = AddComplexColumn(mdObject, "File", "name", "content", MagentoNativeType.String, length: 500);
			field.Required = true;

			// Each option name is a file extension and its value the matching MIME type; image/jpg
			// is the default.
			field = AddComplexColumn(mdObject, "ImageType", "type", "content", MagentoNativeType.Enum, length: 20);
			field.Required = true;
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[4];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "jpg", Value = "image/jpg", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "jpeg", Value = "image/jpeg" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "gif", Value = "image/gif" };
			field.EnumValues[3] = new MetadataEnumValue() { Name = "png", Value = "image/png" };

			// The file content is a Binary column mapped to content.base64EncodedData with no
			// practical length limit.
			field = AddComplexColumn(mdObject, "ImageContent", "base64EncodedData", "content", MagentoNativeType.Binary, length: int.MaxValue);
			field.Required = true;
		}

		/// <summary>
		/// Defines category-product links keyed by product SKU and category Id. primaryKey makes
		/// both key columns non-createable, so Createable is switched back on; a link is created by
		/// supplying exactly these two values.
		/// </summary>
		private void FillCategoryProducts(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			// The DMLBodyName for ProductSku is the same "sku" as its API name.
			field = AddColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String, primaryKey: true);
			field.DMLBodyName = "sku";
			// This undoes the Createable false that primaryKey set, because the key columns are
			// what a new link is made from.
			field.Createable = true;
			field.Required = true;
			field.AccessKeyField = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			// Read from "id" but written as "category_id". The DMLBodyName lets the write body use
			// a different name from the one the API returns.
			field = AddColumn(mdObject, "CategoryId", "id", MagentoNativeType.Integer, primaryKey: true);
			field.DMLBodyName = "category_id";
			field.Createable = true;
			field.Required = true;
			field.AccessKeyField = false;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Categories");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Categories";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Position", "position", MagentoNativeType.Integer);
		}

		/// <summary>
		/// Defines downloadable links of a product. Id is the access key, ProductSku the fixed
		/// parent key, and a link type says whether the link is a URL or a file. Several columns
		/// are required for updates and default to "0" when omitted.
		/// </summary>
		private void FillProductDownloadableLinks(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = true;
			field.Filterable = false;

			field = AddRequiredColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String, updateable: false);
			field.Updateable = false;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			// Title is required both on create and on update.
			field = AddRequiredColumn(mdObject, "Title", "title", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			field = AddColumn(mdObject, "Shareable", "is_shareable", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Price", "price", MagentoNativeType.Decimal);
			// Price, MaxDownloads and SortOrder default to "0" and must also be supplied on
			// update.
			field.DefaultValue = "0";
			field.HasDefault = true;
			field.RequiredForUpdate = true;

			field = AddColumn(mdObject, "MaxDownloads", "number_of_downloads", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;
			field.DefaultValue = "0";
			field.HasDefault = true;

			field = AddColumn(mdObject, "SortOrder", "sort_order", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;
			field.DefaultValue = "0";
			field.HasDefault = true;

			// LinkType is required and restricted to "url" or "file", with "url" as the default.
			field = AddRequiredColumn(mdObject, "LinkType", "link_type", MagentoNativeType.Enum, 10);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[2];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Url", Value = "url", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "File", Value = "file" };

			field = AddColumn(mdObject, "LinkUrl", "link_url", MagentoNativeType.String);

			field = AddColumn(mdObject, "LinkFile", "link_file", MagentoNativeType.String);

			field = AddColumn(mdObject, "SampleType", "sample_type", MagentoNativeType.Enum, 10);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[2];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Url", Value = "url", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "File", Value = "file" };

			field = AddColumn(mdObject, "SampleUrl", "sample_url", MagentoNativeType.String);

			field = AddColumn(mdObject, "SampleFile", "sample_file", MagentoNativeType.String);
		}

		/// <summary>
		/// Samples use the same pattern as links without price or download limits, and SampleType
		/// is required.
		/// </summary>
		private void FillProductDownloadableLinkSamples(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = true;
			field.Filterable = false;

			field = AddRequiredColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String, updateable: false);
			field.Updateable = false;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			field = AddRequiredColumn(mdObject, "Title", "title", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			field = AddColumn(mdObject, "SortOrder", "sort_order", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;
			field.DefaultValue = "0";
			field.HasDefault = true;

			field = AddRequiredColumn(mdObject, "SampleType", "sample_type", MagentoNativeType.Enum, 10);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[2];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Url", Value = "url", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "File", Value = "file" };

			field = AddColumn(mdObject, "SampleUrl", "sample_url", MagentoNativeType.String);

			field = AddColumn(mdObject, "SampleFile", "sample_file", MagentoNativeType.String);
		}

		/// <summary>
		/// Defines customers with group, name, birth date, gender and default address columns.
		/// Addresses are embedded as a JSON array. Customers is parent to its addresses, orders and
		/// shipments, and it points to its group and to the addresses chosen as default billing and
		/// shipping.
		/// </summary>
		private void FillCustomers(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("CustomerAddresses");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "CustomerId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "CustomerId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipments";
				metadataRelation.RelatedField = "CustomerId";
			}

			// The customer group must be supplied on update as well as on create.
			field = AddColumn(mdObject, "CustomerGroupId", "group_id", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerGroups");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerGroups";
				metadataRelation.RelatedField = "Id";
			}

			// Email, FirstName and LastName are required both on create and on update.
			field = AddRequiredColumn(mdObject, "Email", "email", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			field = AddRequiredColumn(mdObject, "FirstName", "firstname", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			field = AddRequiredColumn(mdObject, "LastName", "lastname", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			field = AddColumn(mdObject, "MiddleName", "middlename", MagentoNativeType.String);

			field = AddColumn(mdObject, "Prefix", "prefix", MagentoNativeType.String);

			field = AddColumn(mdObject, "Suffix", "suffix", MagentoNativeType.String);

			field = AddColumn(mdObject, "DateOfBirth", "dob", MagentoNativeType.Date);

			// Gender cannot be null and falls back to "3", Not Specified, through both the
			// option's IsDefault and an explicit DefaultValue.
			field = AddColumn(mdObject, "Gender", "gender", MagentoNativeType.Enum, 15);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[3];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Male", Value = "1" };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "Female", Value = "2" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "Not Specified", Value = "3", IsDefault = true };
			field.DefaultValue = "3";
			field.HasDefault = true;
			field.Nullable = false;

			field = AddColumn(mdObject, "TaxVAT", "taxvat", MagentoNativeType.String);

			field = AddColumn(mdObject, "DisableAutoGroupChange", "disable_auto_group_change", MagentoNativeType.Boolean);

			// The default billing and shipping columns hold address Ids and point into
			// CustomerAddresses. The relations named *_BillingAddress and *_ShippingAddress in
			// FillCustomerAddresses are their counterparts.
			field = AddColumn(mdObject, "DefaultBillingAddress", "default_billing", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerAddresses_BillingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "DefaultShippingAddress", "default_shipping", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerAddresses_ShippingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "SendWelcomeEmailFrom", "created_in", MagentoNativeType.String);

			// WebsiteId defaults to "1", cannot be changed after creation, and must still be sent
			// on update.
			field = AddColumn(mdObject, "WebsiteId", "website_id", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;
			field.Updateable = false;
			field.DefaultValue = "1";
			field.HasDefault = true;

			// The embedded addresses are carried as one JSON array column, and ArrayObject links
			// that array to the CustomerAddresses object.
			field = AddColumn(mdObject, "Addresses", "addresses", MagentoNativeType.JsonArray, length: int.MaxValue);
			field.ArrayObject = "CustomerAddresses";

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines customer groups, each parent to the customers in it.
		/// </summary>
		private void FillCustomerGroups(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = false;
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("Customers");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Customers";
				metadataRelation.RelatedField = "CustomerGroupId";
			}

			// The group name comes from Magento's "code" field and is required on both create and
			// update.
			field = AddRequiredColumn(mdObject, "Name", "code", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			field = AddColumn(mdObject, "TaxClassId", "tax_class_id", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;

			field = AddReadOnlyColumn(mdObject, "TaxClassName", "tax_class_name", MagentoNativeType.String);
		}

		/// <summary>
		/// Defines customer addresses. The address Id is referenced by customers' default address
		/// columns and by the billing and shipping address columns of invoices, credit memos and
		/// shipments. Each address points to its customer and country, and its region parts are
		/// nested under "region".
		/// </summary>
		private void FillCustomerAddresses(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);
			field.Filterable = true;
			field.AccessKeyField = true;
			{
				// One child relation exists per referencing column, named Object_BillingAddress or
				// Object_ShippingAddress. The referencing sides use the same names for their
				// parent relations.
				MetadataRelation metadataRelation = mdObject.AddChildRelation("Customers_BillingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Customers";
				metadataRelation.RelatedField = "DefaultBillingAddress";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("Customers_ShippingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Customers";
				metadataRelation.RelatedField = "DefaultShippingAddress";
			}

			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderInvoices_BillingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoices";
				metadataRelation.RelatedField = "BillingAddressId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderInvoices_ShippingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoices";
				metadataRelation.RelatedField = "ShippingAddressId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderCreditMemos_BillingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemos";
				metadataRelation.RelatedField = "BillingAddressId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderCreditMemos_ShippingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemos";
				metadataRelation.RelatedField = "ShippingAddressId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipments_BillingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipments";
				metadataRelation.RelatedField = "BillingAddressId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipments_ShippingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipments";
				metadataRelation.RelatedField = "ShippingAddressId";
			}

			field = AddColumn(mdObject, "CustomerId", "customer_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Customers");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Customers";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Prefix", "prefix", MagentoNativeType.String);

			field = AddColumn(mdObject, "FirstName", "firstname", MagentoNativeType.String);

			field = AddColumn(mdObject, "MiddleName", "middlename", MagentoNativeType.String);

			field = AddColumn(mdObject, "LastName", "lastname", MagentoNativeType.String);

			field = AddColumn(mdObject, "Suffix", "suffix", MagentoNativeType.String);

			field = AddColumn(mdObject, "Company", "company", MagentoNativeType.String);

			// CountryId holds up to 10 characters and points to Countries.Id, which is also a
			// string key.
			field = AddColumn(mdObject, "CountryId", "country_id", MagentoNativeType.String, 10);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Countries");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Countries";
				metadataRelation.RelatedField = "Id";
			}

			// The three region columns read from the nested "region" object. Region itself maps
			// region.region.
			field = AddComplexColumn(mdObject, "RegionId", "region_id", "region", MagentoNativeType.Integer);

			field = AddComplexColumn(mdObject, "RegionCode", "region_code", "region", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "Region", "region", "region", MagentoNativeType.String);

			field = AddColumn(mdObject, "City", "city", MagentoNativeType.String);

			// The street lines are kept as a JSON array rather than separate columns.
			field = AddColumn(mdObject, "Street", "street", MagentoNativeType.JsonArray);

			field = AddColumn(mdObject, "Phone", "telephone", MagentoNativeType.String, 50);

			field = AddColumn(mdObject, "Postcode", "postcode", MagentoNativeType.String, 50);

			field = AddColumn(mdObject, "VATNumber", "vat_id", MagentoNativeType.String);

			field = AddColumn(mdObject, "DefaultBilling", "default_billing", MagentoNativeType.Boolean);
			field.DefaultValue = "false";

			field = AddColumn(mdObject, "DefaultShipping", "default_shipping", MagentoNativeType.Boolean);
			field.DefaultValue = "false";
		}

		/// <summary>
		/// Defines countries, keyed by a string Id of up to 10 characters. Each country is parent
		/// to addresses, order billing addresses and tax rates.
		/// </summary>
		private void FillCountries(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			// Id is filterable by hand because Countries has no SearchCriteria.
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.String, 10, primaryKey: true);
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("CustomerAddresses");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "CountryId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "BillingAddressCountryId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("TaxRates");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "TaxRates";
				metadataRelation.RelatedField = "CountryId";
			}

			field = AddColumn(mdObject, "TwoLetterAbbreviation", "two_letter_abbreviation", MagentoNativeType.String, 2);

			field = AddColumn(mdObject, "ThreeLetterAbbreviation", "three_letter_abbreviation", MagentoNativeType.String, 3);

			field = AddColumn(mdObject, "LocaleName", "full_name_locale", MagentoNativeType.String);

			field = AddColumn(mdObject, "EnglishName", "full_name_english", MagentoNativeType.String);
		}

		/// <summary>
		/// Defines orders as a wide read-only table. Totals, amounts in base currency, exchange
		/// rates and currency codes are plain columns. Billing address, payment and gift message
		/// are nested columns. Each order points to its customer and is parent to its comments,
		/// items, invoices, credit memos, shipments and tracks.
		/// </summary>
		private void FillSalesOrders(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			// The order key is Magento's entity_id. Each child of an order joins on its own
			// SalesOrderId column.
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderComments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderComments";
				metadataRelation.RelatedField = "SalesOrderId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderItems";
				metadataRelation.RelatedField = "SalesOrderId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderInvoices");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoices";
				metadataRelation.RelatedField = "SalesOrderId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderCreditMemos");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemos";
				metadataRelation.RelatedField = "SalesOrderId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipments";
				metadataRelation.RelatedField = "SalesOrderId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipmentTracks");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipmentTracks";
				metadataRelation.RelatedField = "SalesOrderId";
			}

			field = AddColumn(mdObject, "CustomerId", "customer_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Customers");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Customers";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "CustomerIsGuest", "customer_is_guest", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "CustomerComment", "customer_note", MagentoNativeType.String);

			field = AddColumn(mdObject, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "State", "state", MagentoNativeType.String, 20);

			field = AddColumn(mdObject, "Status", "status", MagentoNativeType.String, 20);

			field = AddColumn(mdObject, "TotalQuantityOrdered", "total_qty_ordered", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TotalDue", "total_due", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "GrandTotal", "grand_total", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "Subtotal", "subtotal", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "SubtotalIncludingTax", "subtotal_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TotalItemCount", "total_item_count", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "Weight", "weight", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "IsVirtual", "is_virtual", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "EmailSent", "email_sent", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "ProtectCode", "protect_code", MagentoNativeType.String);

			field = AddColumn(mdObject, "StoreName", "store_name", MagentoNativeType.String);

			field = AddColumn(mdObject, "StoreToBaseRate", "store_to_base_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "StoreToOrderRate", "store_to_order_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "HoldBeforeState", "hold_before_state", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "HoldBeforeStatus", "hold_before_status", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "StoreCurrencyCode", "store_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "OrderCurrencyCode", "order_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "GlobalCurrencyCode", "global_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "BaseCurrencyCode", "base_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseGrandTotal", "base_grand_total", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingAmount", "base_shipping_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingDiscountAmount", "base_shipping_discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingIncludingTax", "base_shipping_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingTaxAmount", "base_shipping_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseSubtotal", "base_subtotal", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseSubtotalIncludingTax", "base_subtotal_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseTotalDue", "base_total_due", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseToGlobalRate", "base_to_global_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseToOrderRate", "base_to_order_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingAmount", "shipping_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingDiscountAmount", "shipping_discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingDiscountTaxCompensationAmount", "shipping_discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingIncludingTax", "shipping_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingTaxAmount", "shipping_tax_amount", MagentoNativeType.Decimal);

			// The billing address is read field by field from the nested billing_address object.
			// Like all nested columns, these cannot be filtered or sorted, even though SalesOrders
			// uses SearchCriteria.
			field = AddComplexColumn(mdObject, "BillingAddressPrefix", "prefix", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressFirstName", "firstname", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressMiddleName", "middlename", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressLastName", "lastname", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressSuffix", "suffix", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressCompany", "company", "billing_address", MagentoNativeType.String);

			// A relation can sit on a nested column: the billing country joins Countries.Id.
			field = AddComplexColumn(mdObject, "BillingAddressCountryId", "country_id", "billing_address", MagentoNativeType.String, length: 10);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Countries");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Countries";
				metadataRelation.RelatedField = "Id";
			}

			field = AddComplexColumn(mdObject, "BillingAddressRegionCode", "region_code", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressRegion", "region", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressCity", "city", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressStreet", "street", "billing_address", MagentoNativeType.JsonArray);

			field = AddComplexColumn(mdObject, "BillingAddressPhone", "telephone", "billing_address", MagentoNativeType.String, length: 50);

			field = AddComplexColumn(mdObject, "BillingAddressPostcode", "postcode", "billing_address", MagentoNativeType.String, length: 50);

			field = AddComplexColumn(mdObject, "BillingAddressVATNumber", "vat_id", "billing_address", MagentoNativeType.String);

			// The payment method, account status and additional information come from the nested
			// "payment" object; the information is a JSON array of up to 500 characters.
			field = AddComplexColumn(mdObject, "PaymentMethod", "method", "payment", MagentoNativeType.String, length: 50);

			field = AddComplexColumn(mdObject, "PaymentInformation", "additional_information", "payment", MagentoNativeType.JsonArray, length: 500);

			field = AddComplexColumn(mdObject, "PaymentAccountStatus", "account_status", "payment", MagentoNativeType.String, length: 50);

			// The gift message path has two segments, extension_attributes and then gift_message,
			// produced by splitting on '.'.
			field = AddComplexColumn(mdObject, "GiftMessageSender", "sender", "extension_attributes.gift_message", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "GiftMessageRecipient", "recipient", "extension_attributes.gift_message", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "GiftMessage", "message", "extension_attributes.gift_message", MagentoNativeType.String, length: 1000);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines comments of an order, reached through the SalesOrders parent relation on
		/// SalesOrderId. Id is excluded from filtering, and the comment text holds up to 1000
		/// characters.
		/// </summary>
		private void FillSalesOrderComments(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			field.Filterable = false;

			field = AddColumn(mdObject, "SalesOrderId", "entity_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Comment", "comment", MagentoNativeType.String, 1000);

			field = AddColumn(mdObject, "Status", "status", MagentoNativeType.String, 20);

			field = AddColumn(mdObject, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "VisibleOnStoreFront", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "created_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines order line items with product, quantity, price, tax and discount columns,
		/// including base-currency variants. Each item points to its order and to its product by
		/// SKU and by Id. It is parent to the matching invoice, credit memo and shipment items.
		/// </summary>
		private void FillSalesOrderItems(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "item_id", MagentoNativeType.Integer, primaryKey: true);
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderInvoiceItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoiceItems";
				metadataRelation.RelatedField = "SalesOrderItemId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderCreditMemoItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemoItems";
				metadataRelation.RelatedField = "SalesOrderItemId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipmentItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipmentItems";
				metadataRelation.RelatedField = "SalesOrderItemId";
			}

			// SalesOrderId reads order_id and is the key that SalesOrders' child relation joins
			// on.
			field = AddColumn(mdObject, "SalesOrderId", "order_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Name", "name", MagentoNativeType.String);

			// Items link to Products twice: by SKU through the relation Products_Sky, and by Id
			// through Products_Id.
			field = AddColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			field = AddColumn(mdObject, "ProductId", "product_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "ProductType", "product_type", MagentoNativeType.String, 50);

			field = AddColumn(mdObject, "FreeShipping", "free_shipping", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "QuantityUsesDecimals", "is_qty_decimal", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Virtual", "is_virtual", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Weight", "weight", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "OriginalPrice", "original_price", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "Price", "price", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "PriceIncludingTax", "price_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "AmountRefunded", "amount_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "NoDiscount", "no_discount", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "DiscountPercent", "discount_percent", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountInvoiced", "discount_invoiced", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountRefunded", "discount_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountTaxCompensationInvoiced", "discount_tax_compensation_invoiced", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountTaxCompensationRefunded", "discount_tax_compensation_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountTaxCompensationCanceled", "discount_tax_compensation_canceled", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TaxPercent", "tax_percent", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TaxInvoiced", "tax_invoiced", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TaxCanceled", "tax_canceled", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TaxRefunded", "tax_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "RowTotal", "row_total", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "RowTotalIncludingTax", "row_total_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "RowInvoiced", "row_invoiced", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "RowWeight", "row_weight", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "QuantityOrdered", "qty_ordered", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "QuantityInvoiced", "qty_invoiced", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "QuantityShipped", "qty_shipped", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "QuantityCanceled", "qty_canceled", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "QuantityRefunded", "qty_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseAmountRefunded", "base_amount_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseCost", "base_cost", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseOriginalPrice", "base_original_price", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BasePrice", "base_price", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BasePriceIncludingTax", "base_price_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountInvoiced", "base_discount_invoiced", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountRefunded", "base_discount_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountTaxCompensationInvoiced", "base_discount_tax_compensation_invoiced", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountTaxCompensationRefunded", "base_discount_tax_compensation_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseTaxInvoiced", "base_tax_invoiced", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseTaxRefunded", "base_tax_refunded", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseRowTotal", "base_row_total", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseRowTotalIncludingTax", "base_row_total_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseRowInvoiced", "base_row_invoiced", MagentoNativeType.Decimal);

			// The gift message is read from the key giftMessage inside extension_attributes. Here
			// the path has a single segment.
			field = AddComplexColumn(mdObject, "GiftMessage", "giftMessage", "extension_attributes", MagentoNativeType.String, length: 1000);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines invoices with totals, base-currency amounts, exchange rates and address
		/// references. Each invoice points to its order and to its billing and shipping addresses,
		/// and it is parent to its comments and items.
		/// </summary>
		private void FillSalesOrderInvoices(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderInvoiceComments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoiceComments";
				metadataRelation.RelatedField = "InvoiceId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderInvoiceItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoiceItems";
				metadataRelation.RelatedField = "InvoiceId";
			}

			field = AddColumn(mdObject, "SalesOrderId", "order_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "State", "state", MagentoNativeType.String, 20);

			field = AddColumn(mdObject, "TotalQuantity", "total_qty", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "GrandTotal", "grand_total", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "Subtotal", "subtotal", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "SubtotalIncludingTax", "subtotal_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "EmailSent", "email_sent", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "CanVoidFlag", "can_void_flag", MagentoNativeType.Integer);

			// The address Ids point into CustomerAddresses through relations named like those in
			// FillCustomerAddresses.
			field = AddColumn(mdObject, "BillingAddressId", "billing_address_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerAddresses_BillingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "ShippingAddressId", "shipping_address_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerAddresses_ShippingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "ShippingAmount", "shipping_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingIncludingTax", "shipping_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingTaxAmount", "shipping_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingDiscountTaxCompensationAmount", "shipping_discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "StoreToBaseRate", "store_to_base_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "StoreToOrderRate", "store_to_order_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "StoreCurrencyCode", "store_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "OrderCurrencyCode", "order_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "GlobalCurrencyCode", "global_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "BaseCurrencyCode", "base_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseGrandTotal", "base_grand_total", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingAmount", "base_shipping_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingIncludingTax", "base_shipping_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingTaxAmount", "base_shipping_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseSubtotal", "base_subtotal", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseSubtotalIncludingTax", "base_subtotal_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseToGlobalRate", "base_to_global_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseToOrderRate", "base_to_order_rate", MagentoNativeType.Decimal);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines invoice comments, reached through the SalesOrderInvoices parent on InvoiceId,
		/// with comment text up to 1000 characters.
		/// </summary>
		private void FillSalesOrderInvoiceComments(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			field.Filterable = false;

			field = AddColumn(mdObject, "InvoiceId", "entity_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderInvoices");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoices";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Comment", "comment", MagentoNativeType.String, 1000);

			field = AddColumn(mdObject, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "VisibleOnStoreFront", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "created_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines invoice items, taken from the items of each invoice. SearchCriteria made every
		/// plain column filterable, and all are switched off except InvoiceId, which is the access
		/// key and filter. Each item points to its invoice, product and order item.
		/// </summary>
		private void FillSalesOrderInvoiceItems(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			// The item's own Id is neither the access key nor filterable; items are addressed
			// through their invoice instead.
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = false;
			field.Filterable = false;

			// InvoiceId reads parent_id. It is the access key and the only filterable column of
			// this view.
			field = AddColumn(mdObject, "InvoiceId", "parent_id", MagentoNativeType.Integer);
			field.AccessKeyField = true;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderInvoices");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderInvoices";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Name", "name", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			field = AddColumn(mdObject, "ProductId", "product_id", MagentoNativeType.Integer);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "SalesOrderItemId", "order_item_id", MagentoNativeType.Integer);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderItems";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Description", "description", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "Quantity", "qty", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "Price", "price", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "PriceIncludingTax", "price_incl_tax", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "RowTotal", "row_total", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "RowTotalIncludingTax", "row_total_incl_tax", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseAmountRefunded", "base_amount_refunded", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseCost", "base_cost", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BasePrice", "base_price", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BasePriceIncludingTax", "base_price_incl_tax", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseRowTotal", "base_row_total", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseRowTotalIncludingTax", "base_row_total_incl_tax", MagentoNativeType.Decimal);
			field.Filterable = false;
		}

		/// <summary>
		/// Defines credit memos, which mirror invoices and add adjustment amounts in both order and
		/// base currency. Each credit memo points to its order and addresses, and it is parent to
		/// its comments and items.
		/// </summary>
		private void FillSalesOrderCreditMemos(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderCreditMemoComments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemoComments";
				metadataRelation.RelatedField = "CreditMemoId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderCreditMemoItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemoItems";
				metadataRelation.RelatedField = "CreditMemoId";
			}

			field = AddColumn(mdObject, "SalesOrderId", "order_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "State", "state", MagentoNativeType.String, 20);

			field = AddColumn(mdObject, "Adjustment", "adjustment", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "AdjustmentNegative", "adjustment_negative", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "AdjustmentPositive", "adjustment_positive", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "GrandTotal", "grand_total", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "Subtotal", "subtotal", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "SubtotalIncludingTax", "subtotal_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "EmailSent", "email_sent", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "BillingAddressId", "billing_address_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerAddresses_BillingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "ShippingAddressId", "shipping_address_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerAddresses_ShippingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "ShippingAmount", "shipping_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingIncludingTax", "shipping_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingTaxAmount", "shipping_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "ShippingDiscountTaxCompensationAmount", "shipping_discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "StoreToBaseRate", "store_to_base_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "StoreToOrderRate", "store_to_order_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "StoreCurrencyCode", "store_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "OrderCurrencyCode", "order_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "GlobalCurrencyCode", "global_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "BaseAdjustment", "base_adjustment", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseAdjustmentNegative", "base_adjustment_negative", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseAdjustmentPositive", "base_adjustment_positive", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseCurrencyCode", "base_currency_code", MagentoNativeType.String, 10);

			field = AddColumn(mdObject, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseGrandTotal", "base_grand_total", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingAmount", "base_shipping_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingIncludingTax", "base_shipping_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseShippingTaxAmount", "base_shipping_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseSubtotal", "base_subtotal", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseSubtotalIncludingTax", "base_subtotal_incl_tax", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseToGlobalRate", "base_to_global_rate", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BaseToOrderRate", "base_to_order_rate", MagentoNativeType.Decimal);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines credit memo comments, reached through the SalesOrderCreditMemos parent on
		/// CreditMemoId.
		/// </summary>
		private void FillSalesOrderCreditMemoComments(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			field.Filterable = false;

			field = AddColumn(mdObject, "CreditMemoId", "entity_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderCreditMemos");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemos";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Comment", "comment", MagentoNativeType.String, 1000);

			field = AddColumn(mdObject, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "VisibleOnStoreFront", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "created_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines credit memo items with the same key layout as invoice items: only CreditMemoId,
		/// read from parent_id, is filterable and serves as the access key. WEEE tax columns, in
		/// order and base currency, are added at the end.
		/// </summary>
		private void FillSalesOrderCreditMemoItems(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = false;
			field.Filterable = false;

			field = AddColumn(mdObject, "CreditMemoId", "parent_id", MagentoNativeType.Integer);
			field.AccessKeyField = true;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderCreditMemos");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderCreditMemos";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Name", "name", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			field = AddColumn(mdObject, "ProductId", "product_id", MagentoNativeType.Integer);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "SalesOrderItemId", "order_item_id", MagentoNativeType.Integer);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderItems";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Description", "description", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "Quantity", "qty", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "Price", "price", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "PriceIncludingTax", "price_incl_tax", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "TaxAmount", "tax_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "DiscountTaxCompensationAmount", "discount_tax_compensation_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "RowTotal", "row_total", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "RowTotalIncludingTax", "row_total_incl_tax", MagentoNativeType.Decimal);
			field.Filterable = false;

			// WEEETaxApplied is kept as a string, while the other WEEE columns are decimals.
			field = AddColumn(mdObject, "WEEETaxApplied", "weee_tax_applied", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "WEEETaxAppliedAmount", "weee_tax_applied_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "WEEETaxAppliedRowAmount", "weee_tax_applied_row_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "WEEETaxDisposition", "weee_tax_disposition", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "WEEETaxRowDisposition", "weee_tax_row_disposition", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseCost", "base_cost", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BasePrice", "base_price", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BasePriceIncludingTax", "base_price_incl_tax", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseDiscountAmount", "base_discount_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseDiscountTaxCompensationAmount", "base_discount_tax_compensation_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseTaxAmount", "base_tax_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseRowTotal", "base_row_total", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseRowTotalIncludingTax", "base_row_total_incl_tax", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseWEEETaxAppliedAmount", "base_weee_tax_applied_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseWEEETaxAppliedRowAmount", "base_weee_tax_applied_row_amount", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseWEEETaxDisposition", "base_weee_tax_disposition", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "BaseWEEETaxRowDisposition", "base_weee_tax_row_disposition", MagentoNativeType.Decimal);
			field.Filterable = false;
		}

		/// <summary>
		/// Defines shipments, each pointing to its order, customer and billing and shipping
		/// addresses. Each shipment is parent to its comments, items and tracks.
		/// </summary>
		private void FillSalesOrderShipments(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipmentComments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipmentComments";
				metadataRelation.RelatedField = "ShipmentId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipmentItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipmentItems";
				metadataRelation.RelatedField = "ShipmentId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderShipmentTracks");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipmentTracks";
				metadataRelation.RelatedField = "ShipmentId";
			}

			field = AddColumn(mdObject, "SalesOrderId", "order_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "CustomerId", "customer_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Customers");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Customers";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "EmailSent", "email_sent", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "TotalQuantity", "total_qty", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "BillingAddressId", "billing_address_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerAddresses_BillingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "ShippingAddressId", "shipping_address_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("CustomerAddresses_ShippingAddress");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CustomerAddresses";
				metadataRelation.RelatedField = "Id";
			}

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines shipment comments, reached through the SalesOrderShipments parent on ShipmentId.
		/// </summary>
		private void FillSalesOrderShipmentComments(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			field.Filterable = false;

			field = AddColumn(mdObject, "ShipmentId", "entity_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderShipments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipments";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Comment", "comment", MagentoNativeType.String, 1000);

			field = AddColumn(mdObject, "NotifyCustomer", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "VisibleOnStoreFront", "is_customer_notified", MagentoNativeType.Boolean);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "created_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines shipment items with the invoice-item key layout: ShipmentId, read from
		/// parent_id, is the access key and the only filterable column.
		/// </summary>
		private void FillSalesOrderShipmentItems(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = false;
			field.Filterable = false;

			field = AddColumn(mdObject, "ShipmentId", "parent_id", MagentoNativeType.Integer);
			field.AccessKeyField = true;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderShipments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipments";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Name", "name", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "ProductSku", "sku", MagentoNativeType.String);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Sky");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Sku";
			}

			field = AddColumn(mdObject, "ProductId", "product_id", MagentoNativeType.Integer);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Products_Id");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Products";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "SalesOrderItemId", "order_item_id", MagentoNativeType.Integer);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderItems";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Description", "description", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "Quantity", "qty", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "Price", "price", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "RowTotal", "row_total", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "Weight", "weight", MagentoNativeType.Decimal);
			field.Filterable = false;
		}

		/// <summary>
		/// Defines shipment tracks. They are read from the tracks of each shipment and created
		/// through shipment/track. Updates are off at object level, yet AddRequiredColumn still
		/// marks its columns updateable because it does not consult the object flag. ShipmentId is
		/// the access key and the only filterable column.
		/// </summary>
		private void FillSalesOrderShipmentTracks(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "entity_id", MagentoNativeType.Integer, primaryKey: true);
			field.AccessKeyField = false;
			field.Filterable = false;

			// ShipmentId is required on create and names the shipment the track belongs to.
			field = AddRequiredColumn(mdObject, "ShipmentId", "parent_id", MagentoNativeType.Integer);
			field.AccessKeyField = true;
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrderShipments");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderShipments";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "Title", "title", MagentoNativeType.String);
			field.Filterable = false;

			// CarrierCode is required and takes one of five codes, with "custom" as the default.
			field = AddRequiredColumn(mdObject, "CarrierCode", "carrier_code", MagentoNativeType.Enum, 30);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[5];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "Custom", Value = "custom", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "DHL", Value = "dhl" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "Federal Express", Value = "fedex" };
			field.EnumValues[3] = new MetadataEnumValue() { Name = "United Parcel Service", Value = "ups" };
			field.EnumValues[4] = new MetadataEnumValue() { Name = "United States Postal Service", Value = "usps" };
			field.Filterable = false;

			field = AddRequiredColumn(mdObject, "TrackNumber", "track_number", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "Description", "description", MagentoNativeType.String);
			field.Filterable = false;

			field = AddColumn(mdObject, "Quantity", "qty", MagentoNativeType.Decimal);
			field.Filterable = false;

			field = AddColumn(mdObject, "Weight", "weight", MagentoNativeType.Decimal);
			field.Filterable = false;

			// SalesOrderId is also required on create, so a new track names both its shipment and
			// its order.
			field = AddRequiredColumn(mdObject, "SalesOrderId", "order_id", MagentoNativeType.Integer);
			field.Filterable = false;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "Id";
			}

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field.Filterable = false;
			
			field = AddReadOnlyColumn(mdObject, "updated_at", "created_at", MagentoNativeType.DateTime);
			field.Filterable = false;
		}

		/// <summary>
		/// Defines tax rates. Name, Rate, CountryId and Postcode are required on create and on
		/// update. The postal code range columns must also be sent on update, and each rate points
		/// to its country.
		/// </summary>
		private void FillTaxRates(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);

			field = AddRequiredColumn(mdObject, "Name", "code", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			field = AddRequiredColumn(mdObject, "Rate", "rate", MagentoNativeType.Decimal);
			field.RequiredForUpdate = true;

			field = AddRequiredColumn(mdObject, "CountryId", "tax_country_id", MagentoNativeType.String, 10);
			field.RequiredForUpdate = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Countries");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Countries";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "RegionName", "region_name", MagentoNativeType.String);

			field = AddRequiredColumn(mdObject, "Postcode", "tax_postcode", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			// The zip range columns are sent on every update, whether or not the rate uses a
			// range.
			field = AddColumn(mdObject, "IsRange", "zip_is_range", MagentoNativeType.Boolean);
			field.RequiredForUpdate = true;

			field = AddColumn(mdObject, "RangeFrom", "zip_from", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;

			field = AddColumn(mdObject, "RangeTo", "zip_to", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;
		}

		/// <summary>
		/// Defines tax rules. The customer tax class, product tax class and tax rate Ids are
		/// required JSON arrays of up to 500 characters each, and Name and Priority must also be
		/// sent on update.
		/// </summary>
		private void FillTaxRules(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.Integer, primaryKey: true);

			field = AddRequiredColumn(mdObject, "Name", "code", MagentoNativeType.String);
			field.RequiredForUpdate = true;

			field = AddRequiredColumn(mdObject, "CustomerTaxClassIds", "customer_tax_class_ids", MagentoNativeType.JsonArray, 500);

			field = AddRequiredColumn(mdObject, "ProductTaxClassIds", "product_tax_class_ids", MagentoNativeType.JsonArray, 500);

			field = AddRequiredColumn(mdObject, "TaxRateIds", "tax_rate_ids", MagentoNativeType.JsonArray, 500);

			field = AddRequiredColumn(mdObject, "Priority", "priority", MagentoNativeType.Integer);
			field.RequiredForUpdate = true;

			field = AddColumn(mdObject, "Position", "position", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "CalculateSubtotal", "calculate_subtotal", MagentoNativeType.Boolean);
		}

		/// <summary>
		/// Defines tax classes with a required name and type. Ids are assigned by Magento, and
		/// updates are off at object level.
		/// </summary>
		private void FillTaxClasses(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "class_id", MagentoNativeType.Integer, primaryKey: true);

			field = AddRequiredColumn(mdObject, "Name", "class_name", MagentoNativeType.String);

			field = AddRequiredColumn(mdObject, "Type", "class_type", MagentoNativeType.String);
		}

		/// <summary>
		/// Defines sales rules, with a rule Id that is parent to coupons. Website and customer
		/// group Ids are required arrays. Coupon type, discount action and free-shipping mode are
		/// enums. Conditions and store labels are kept as JSON text.
		/// </summary>
		private void FillSalesRules(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "rule_id", MagentoNativeType.Integer, primaryKey: true);
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("Coupons");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Coupons";
				metadataRelation.RelatedField = "RuleId";
			}

			field = AddRequiredColumn(mdObject, "Name", "name", MagentoNativeType.String);

			field = AddColumn(mdObject, "Description", "description", MagentoNativeType.String, 500);

			field = AddColumn(mdObject, "Active", "is_active", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "FromDate", "from_date", MagentoNativeType.Date);

			field = AddColumn(mdObject, "ToDate", "to_date", MagentoNativeType.Date);

			// WebsiteIds and CustomerGroupIds are required on both create and update, and each
			// carries an ArrayObject setting.
			field = AddRequiredColumn(mdObject, "WebsiteIds", "website_ids", MagentoNativeType.JsonArray, 500);
			field.RequiredForUpdate = true;
			field.ArrayObject = "11";

			field = AddRequiredColumn(mdObject, "CustomerGroupIds", "customer_group_ids", MagentoNativeType.JsonArray, 500);
			field.RequiredForUpdate = true;
			field.ArrayObject = "11";

			// Coupon type and discount action are enums whose values are Magento's codes;
			// NO_COUPON and by_percent are the defaults.
			field = AddColumn(mdObject, "CouponType", "coupon_type", MagentoNativeType.Enum, 40);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[2];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "NoCoupon", Value = "NO_COUPON", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "SpecificCoupon", Value = "SPECIFIC_COUPON" };

			field = AddColumn(mdObject, "UseAutoGeneration", "use_auto_generation", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "SimpleAction", "simple_action", MagentoNativeType.Enum, 40);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[4];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "PercentOfProductPriceDiscount", Value = "by_percent", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "FixedAmountDiscount", Value = "by_fixed" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "FixedAmountDiscountForCart", Value = "cart_fixed" };
			field.EnumValues[3] = new MetadataEnumValue() { Name = "BuyXGetYFree", Value = "buy_x_get_y" };

			field = AddColumn(mdObject, "DiscountAmount", "discount_amount", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountQuantity", "discount_qty", MagentoNativeType.Decimal);

			field = AddColumn(mdObject, "DiscountStep", "discount_step", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "TimesUsed", "times_used", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "UsesPerCoupon", "uses_per_coupon", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "UsesPerCustomer", "uses_per_customer", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "ApplyToShipping", "apply_to_shipping", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "FreeShipping", "simple_free_shipping", MagentoNativeType.Enum, 30);
			field.Enum = true;
			field.EnumValues = new MetadataEnumValue[3];
			field.EnumValues[0] = new MetadataEnumValue() { Name = "No", Value = "0", IsDefault = true };
			field.EnumValues[1] = new MetadataEnumValue() { Name = "ForMatchingItems", Value = "1" };
			field.EnumValues[2] = new MetadataEnumValue() { Name = "ForShipmentWithMatchingItems", Value = "2" };

			field = AddColumn(mdObject, "RSS", "is_rss", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "StopRulesProcessing", "stop_rules_processing", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Advanced", "is_advanced", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "SortOrder", "sort_order", MagentoNativeType.Integer);

			// Condition and ActionCondition are JSON objects held as strings of up to 2000
			// characters.
			field = AddColumn(mdObject, "Condition", "condition", MagentoNativeType.JsonObject, 2000);

			field = AddColumn(mdObject, "ActionCondition", "action_condition", MagentoNativeType.JsonObject, 2000);

			field = AddColumn(mdObject, "StoreLabels", "store_labels", MagentoNativeType.JsonArray, 2000);
		}

		/// <summary>
		/// Defines coupons, each linked to its sales rule by the required RuleId and identified by
		/// a required Code. Type cannot change after creation.
		/// </summary>
		private void FillCoupons(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "coupon_id", MagentoNativeType.Integer, primaryKey: true);

			field = AddRequiredColumn(mdObject, "RuleId", "rule_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesRules");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesRules";
				metadataRelation.RelatedField = "Id";
			}

			field = AddRequiredColumn(mdObject, "Code", "code", MagentoNativeType.String);

			field = AddColumn(mdObject, "Type", "type", MagentoNativeType.Integer);
			field.Updateable = false;

			// The Primary flag defaults to the string "false" when omitted.
			field = AddColumn(mdObject, "Primary", "is_primary", MagentoNativeType.Boolean);
			field.DefaultValue = "false";
			field.HasDefault = true;

			field = AddColumn(mdObject, "TimesUsed", "times_used", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "UsageLimit", "usage_limit", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "UsagePerCustomer", "usage_per_customer", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "ExpirationDate", "expiration_date", MagentoNativeType.Date);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines carts with a string Id of up to 10 characters. A cart is parent to cart items
		/// and orders, and it points to its customer and orders. Billing address and currency
		/// columns are nested under billing_address and currency.
		/// </summary>
		private void FillCarts(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.String, 10, primaryKey: true);
			field.AccessKeyField = false;

			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "CartId";
			}
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("CartItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "CartItems";
				metadataRelation.RelatedField = "CartId";
			}

			field = AddColumn(mdObject, "Active", "is_active", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "Virtual", "is_active", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "ItemsCount", "items_count", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "ItemsQuantity", "items_qty", MagentoNativeType.Decimal);

			// The cart's customer is read from the nested customer.id and joined to Customers.Id.
			field = AddComplexColumn(mdObject, "CustomerId", "id", "customer", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Customers");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Customers";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "CustomerIsGuest", "customer_is_guest", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "NotifyCustomer", "customer_note_notify", MagentoNativeType.Boolean);

			field = AddColumn(mdObject, "CustomerComment", "customer_note", MagentoNativeType.String);

			field = AddColumn(mdObject, "TaxClassId", "customer_tax_class_id", MagentoNativeType.Integer);

			field = AddColumn(mdObject, "OriginalOrderId", "orig_order_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "Id";
			}

			field = AddColumn(mdObject, "ReservedOrderId", "reserved_order_id", MagentoNativeType.Integer);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("SalesOrders");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrders";
				metadataRelation.RelatedField = "Id";
			}

			field = AddComplexColumn(mdObject, "BillingAddressEmail", "email", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressPrefix", "prefix", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressFirstName", "firstname", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressMiddleName", "middlename", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressLastName", "lastname", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressSuffix", "suffix", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressCompany", "company", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressCountryId", "country_id", "billing_address", MagentoNativeType.String, length: 10);
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Countries");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Countries";
				metadataRelation.RelatedField = "Id";
			}

			field = AddComplexColumn(mdObject, "BillingAddressRegionCode", "region_code", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressRegion", "region", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressCity", "city", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressStreet", "street", "billing_address", MagentoNativeType.JsonArray);

			field = AddComplexColumn(mdObject, "BillingAddressPhone", "telephone", "billing_address", MagentoNativeType.String, length: 50);

			field = AddComplexColumn(mdObject, "BillingAddressPostcode", "postcode", "billing_address", MagentoNativeType.String, length: 50);

			field = AddComplexColumn(mdObject, "BillingAddressVATNumber", "vat_id", "billing_address", MagentoNativeType.String);

			field = AddComplexColumn(mdObject, "BillingAddressSaveInAddressBook", "save_in_address_book", "billing_address", MagentoNativeType.Boolean);

			// Currency codes, up to 10 characters, and exchange rates are read from the nested
			// "currency" object.
			field = AddComplexColumn(mdObject, "GlobalCurrencyCode", "global_currency_code", "currency", MagentoNativeType.String, length: 10);

			field = AddComplexColumn(mdObject, "StoreCurrencyCode", "store_currency_code", "currency", MagentoNativeType.String, length: 10);

			field = AddComplexColumn(mdObject, "BaseCurrencyCode", "base_currency_code", "currency", MagentoNativeType.String, length: 10);

			field = AddComplexColumn(mdObject, "QuoteCurrencyCode", "quote_currency_code", "currency", MagentoNativeType.String, length: 10);

			field = AddComplexColumn(mdObject, "StoreToBaseRate", "store_to_base_rate", "currency", MagentoNativeType.Decimal);

			field = AddComplexColumn(mdObject, "StoreToQuoteRate", "store_to_quote_rate", "currency", MagentoNativeType.Decimal);

			field = AddComplexColumn(mdObject, "BaseToGlobalRate", "base_to_global_rate", "currency", MagentoNativeType.Decimal);

			field = AddComplexColumn(mdObject, "BaseToQuoteRate", "base_to_quote_rate", "currency", MagentoNativeType.Decimal);

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Defines cart items with a string Id and an integer CartId that points to Carts.Id; both
		/// are filterable.
		/// </summary>
		private void FillCartItems(MagentoMetadataObject mdObject)
		{
			MagentoMetadataField field;
			field = AddColumn(mdObject, "Id", "id", MagentoNativeType.String, 10, primaryKey: true);
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddChildRelation("SalesOrderItems");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "SalesOrderItems";
				metadataRelation.RelatedField = "CartItemId";
			}

			field = AddColumn(mdObject, "CartId", "id", MagentoNativeType.Integer);
			field.Filterable = true;
			{
				MetadataRelation metadataRelation = mdObject.AddParentRelation("Carts");
				metadataRelation.Field = field;
				metadataRelation.RelatedObject = "Carts";
				metadataRelation.RelatedField = "Id";
			}

			field = AddReadOnlyColumn(mdObject, "created_at", "created_at", MagentoNativeType.DateTime);
			field = AddReadOnlyColumn(mdObject, "updated_at", "updated_at", MagentoNativeType.DateTime);
		}

		/// <summary>
		/// Adds a column whose value sits inside a nested JSON object. The column is built by
		/// AddColumn with primaryKey false. Its path is the dotted parent name split into segments.
		/// Its write flags are the object's flags unless readOnly, and it cannot be filtered or
		/// sorted. For example, "extension_attributes.stock_item" gives the two-segment path
		/// extension_attributes, stock_item.
		/// </summary>
		private MagentoMetadataField AddComplexColumn(MagentoMetadataObject mdObject, string name, string apiName, string parentFieldName, MagentoNativeType type, bool readOnly = false, int length = 100, bool required = false)
		{
			MagentoMetadataField field = AddColumn(mdObject, name, apiName, type, length, false);
			// Splitting on '.' turns a single name such as "payment" into a one-element path and
			// "extension_attributes.gift_message" into two elements.
			field.APIPath = parentFieldName.Split('.');
			field.Required = required;
			// A nested column is writable only when the whole object is. On a view, where
			// Createable and Updateable are false, every nested column becomes read-only whatever
			// readOnly says.
			field.Createable = mdObject.Createable && !readOnly;
			field.Updateable = mdObject.Updateable && !readOnly;
			// These lines override the Sortable and Filterable values that AddColumn took from
			// SearchCriteria.
			field.Sortable = false;
			field.Filterable = false;
			return field;
		}

		/// <summary>
		/// Adds a column that must be supplied on create and cannot be null. Updateable comes from
		/// the parameter alone, without consulting the object's Updateable flag. Callers that need
		/// null values set Nullable back to true afterwards.
		/// </summary>
		private MagentoMetadataField AddRequiredColumn(MagentoMetadataObject mdObject, string name, string apiName, MagentoNativeType type, int length = 100, bool updateable = true)
		{
			MagentoMetadataField field = AddColumn(mdObject, name, apiName, type, length, false);
			field.Required = true;
			field.Nullable = false;
			field.Updateable = updateable;
			return field;
		}

		/// <summary>
		/// Adds a column that can be read but neither created nor updated, optionally flagged as
		/// extended info.
		/// </summary>
		private MagentoMetadataField AddReadOnlyColumn(MagentoMetadataObject mdObject, string name, string apiName, MagentoNativeType type, int length = 100, bool extendedInfoField = false)
		{
			MagentoMetadataField field = AddColumn(mdObject, name, apiName, type, length, false);
			field.Createable = false;
			field.Updateable = false;
			field.ExtendedInfoField = extendedInfoField;
			return field;
		}

		/// <summary>
		/// Builds every column. It creates the field, sets its API name, native type and DbType,
		/// and copies the object's SearchCriteria into Sortable and Filterable. primaryKey turns
		/// the column into a non-null, non-writable primary access key. The length is applied only
		/// to string-typed columns: a JsonArray "Options" with 10000 gets Length 10000, while an
		/// Integer Id ignores its default of 100.
		/// </summary>
		private MagentoMetadataField AddColumn(MagentoMetadataObject mdObject, string name, string apiName, MagentoNativeType type, int length = 100, bool primaryKey = false)
		{
			MagentoMetadataField field = mdObject.AddField(name);
			field.ApiName = apiName;
			field.NativeType = (int)type;
			field.DbType = NativeTypeToDbType(type);
			// Every Boolean column is marked as int-backed. Discovered custom columns set this
			// flag differently, from their BackendType.
			field.IntBackendType = type == MagentoNativeType.Boolean;
			field.Enum = type == MagentoNativeType.Enum;
			// A column is filterable and sortable by default only when the object's SearchCriteria
			// was set in LoadObjects before this call.
			field.Sortable = mdObject.SearchCriteria;
			field.Filterable = mdObject.SearchCriteria;
			// Primary key columns are non-null, cannot be created or updated, and act as access
			// keys. Several Fill methods reassign AccessKeyField or Createable afterwards.
			if (primaryKey)
			{
				field.AccessKeyField = true;
				field.Primary = true;
				field.Nullable = false;
				field.Createable = false;
				field.Updateable = false;
			}

			// DbType String covers String, JsonObject, JsonArray, Enum and MultiEnum, so all of
			// these take the length argument.
			if (field.DbType == DbType.String)
				field.Length = length;

			return field;
		}

		/// <summary>
		/// Adds a plain column through AddColumn, passing a length of 100, and flags it as extended
		/// info.
		/// </summary>
		private MagentoMetadataField AddExtendedColumn(MagentoMetadataObject mdObject, string name, string apiName, MagentoNativeType type, int length = 100, bool primaryKey = false)
		{
			MagentoMetadataField field = AddColumn(mdObject, name, apiName, type, length: 100, primaryKey: primaryKey);
			field.ExtendedInfoField = true;
			return field;
		}

		/// <summary>
		/// Adds a nested column through AddComplexColumn and flags it as extended info.
		/// </summary>
		private MagentoMetadataField AddExtendedComplexColumn(MagentoMetadataObject mdObject, string name, string apiName, string parentFieldName, MagentoNativeType type, bool readOnly = false, int length = 100, bool required = false)
		{
			MagentoMetadataField field = AddComplexColumn(mdObject, name, apiName, parentFieldName, type, readOnly, length, required);
			field.ExtendedInfoField = true;
			return field;
		}

		/// <summary>
		/// Maps a native type to the DbType the column is exposed as. It is also used for
		/// discovered custom columns. For example, Decimal becomes Double, so prices appear as
		/// double values, and Integer becomes Int64.
		/// </summary>
		internal static DbType NativeTypeToDbType(MagentoNativeType type)
		{
			DbType result;
			switch (type)
			{
				case MagentoNativeType.Boolean:
					result = DbType.Boolean;
					break;
				// All JSON and enum kinds are stored as strings, which is also why they receive a
				// Length in AddColumn.
				case MagentoNativeType.String:
				case MagentoNativeType.JsonObject:
				case MagentoNativeType.JsonArray:
					result = DbType.String;
					break;
				case MagentoNativeType.Integer:
					result = DbType.Int64;
					break;
				case MagentoNativeType.DateTime:
					result = DbType.DateTime;
					break;
				case MagentoNativeType.Date:
					result = DbType.Date;
					break;
				case MagentoNativeType.Decimal:
					result = DbType.Double;
					break;
				case MagentoNativeType.Enum:
				case MagentoNativeType.MultiEnum:
					result = DbType.String;
					break;
				case MagentoNativeType.Binary:
					result = DbType.Binary;
					break;
				// A native type with no case here throws NotSupportedException carrying the type's
				// name.
				default:
					throw new NotSupportedException(type.ToString());
			}

			return result;
		}
	}
}

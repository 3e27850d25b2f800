/*
 * Builds the table, column and relation metadata that presents Magento WSDL entity types as
 * tables. PopulateObjects registers every table with its key columns, index and unique columns and
 * flags, and three WSDL type names. Catalog is the type that columns are read from, Comment is the
 * type whose members mark columns insertable, and Schema is the type whose members mark them
 * updatable. PopulateObject then fills one table: it finds the Catalog type in
 * MagentoWsdl.Metadata, turns its members into columns through AddColumns, appends a few columns
 * the type lacks, rebuilds the field map and adds relations. Column typing goes through
 * ConfigureEnumColumn for fixed option lists and ToDbType for the DbType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Devart.Data.Magento
{
  /// <summary>
  /// Describes the Magento entities exposed as tables, their columns and relations.
  /// </summary>
  internal sealed class MagentoSchema : SchemaObjectCache
  {
    private MagentoConnection2 connection;

    /// <summary>
    /// Hands the name mapper to the SchemaObjectCache base and keeps the connection in the field.
    /// </summary>
    internal MagentoSchema(MagentoConnection2 connection, INameMapper args)
      : base(args) {
      this.connection = connection;
    }

    /// <summary>
    /// Returns a MagentoTable bound to this schema; the casts to MagentoTable in GetEntity,
    /// GetReadOnlyEntity and PopulateObject succeed only for definitions of that type.
    /// </summary>
    protected override EntityDefinition CreateDefinition() {
      return new MagentoTable(this);
    }

    /// <summary>
    /// Takes the named definition from AddObject and casts it; an object of any other type makes
    /// the cast throw InvalidCastException.
    /// </summary>
    internal MagentoTable GetEntity(string name) {
      return (MagentoTable)AddObject(name);
    }

    /// <summary>
    /// Same lookup as GetEntity, then presets the table flags: insertable stays true while
    /// updating, deleting and searching are turned off. Callers set names, keys and the remaining
    /// settings afterwards.
    /// </summary>
    internal MagentoTable GetReadOnlyEntity(string name) {
      MagentoTable table = (MagentoTable)AddObject(name);
      table.Insertable = true;
      table.Updatable = false;
      table.Deletable = false;
      table.Searchable = false;
      return table;
    }

    /// <summary>
    /// Declares every table up front. Catalog must name a type in MagentoWsdl.Metadata, because
    /// PopulateObject looks it up with First and throws when none matches. Tables that set neither
    /// Comment nor Schema skip the last two insert and update checks in AddColumns.
    /// </summary>
    protected override void PopulateObjects() {
      MagentoTable table = GetEntity("Categories");
      table.Name = "Categories";
      table.KeyColumns = new[] { "category_id" };
      table.Catalog = "catalogCategoryInfo";
      table.Comment = "catalogCategoryEntityCreate";
      table.Schema = "catalogCategoryEntityCreate";
      table.Sortable = true;
      table.IndexColumns = new string[0];
      table.UniqueColumns = new[] { "category_id" };

      table = GetEntity("Products");
      table.Name = "Products";
      table.KeyColumns = new[] { "product_id" };
      table.Catalog = "catalogProductReturnEntity";
      table.Comment = "catalogProductCreateEntity";
      table.Schema = "catalogProductCreateEntity";
      table.Sortable = true;
      table.IndexColumns = new[] { "product_id", "sku", "name", "set", "type" };

      table = GetEntity("Customers");
      table.Name = "Customers";
      table.KeyColumns = new[] { "customer_id" };
      table.Catalog = "customerCustomerEntity";
      table.Comment = "customerCustomerEntityToCreate";
      table.Schema = "customerCustomerEntityToCreate";
      table.Sortable = true;

      table = GetEntity("CustomerAddresses");
      table.Name = "CustomerAddresses";
      table.KeyColumns = new[] { "customer_address_id" };
      table.Catalog = "customerAddressEntityItem";
      table.Comment = "customerAddressEntityCreate";
      table.Schema = "customerAddressEntityCreate";
      table.Sortable = true;
      table.IndexColumns = new string[0];
      table.UniqueColumns = new[] { "customer_id" };

      // Created with GetEntity rather than GetReadOnlyEntity, with only deletion turned off. Its
      // Comment is set, but AddColumns finishes every non-key root column of this table in its own
      // block before the Comment check is reached, so insert and update flags come from that
      // block.
      table = GetEntity("SalesOrderShipmentTracks");
      table.Name = "SalesOrderShipmentTracks";
      table.KeyColumns = new[] { "track_id" };
      table.Catalog = "salesOrderShipmentTrackEntity";
      table.Comment = "salesOrderShipmentAddTrack";
      table.Sortable = true;
      table.IndexColumns = new[] { "shipment_id", "shipment_increment_id" };
      table.Deletable = false;

      // Regions lists country_id as a unique column; PopulateObject adds that column itself after
      // reading the WSDL type.
      table = GetReadOnlyEntity("Regions");
      table.Name = "Regions";
      table.KeyColumns = new[] { "region_id" };
      table.Catalog = "directoryRegionEntity";
      table.Sortable = true;
      table.IndexColumns = new string[0];
      table.UniqueColumns = new[] { "country_id" };

      table = GetReadOnlyEntity("Countries");
      table.Name = "Countries";
      table.KeyColumns = new[] { "country_id" };
      table.Catalog = "directoryCountryEntity";

      table = GetReadOnlyEntity("ProductAttributeSets");
      table.Name = "ProductAttributeSets";
      table.KeyColumns = new[] { "set_id" };
      table.Catalog = "catalogProductAttributeSetEntity";

      table = GetReadOnlyEntity("ProductAttributes");
      table.Name = "ProductAttributes";
      table.KeyColumns = new[] { "set_id", "attribute_id" };
      table.Catalog = "catalogProductAttributeEntity";
      table.Sortable = true;
      table.IndexColumns = new string[0];
      table.UniqueColumns = new[] { "set_id" };

      // file is the key here, and AddColumns exempts ProductImages.file from the rule that turns
      // keys into String columns of size 100.
      table = GetReadOnlyEntity("ProductImages");
      table.Name = "ProductImages";
      table.KeyColumns = new[] { "file" };
      table.Catalog = "catalogProductImageEntity";
      table.Sortable = true;
      table.IndexColumns = new string[0];
      table.UniqueColumns = new[] { "product_id" };

      // No KeyColumns are set, so AddColumns marks no column of this table as a key, because its
      // key check requires a non-null KeyColumns.
      table = GetReadOnlyEntity("InventoryStockItems");
      table.Name = "InventoryStockItems";
      table.Catalog = "catalogInventoryStockItemEntity";
      table.Sortable = true;
      table.IndexColumns = new string[0];
      table.UniqueColumns = new[] { "product_id" };

      table = GetReadOnlyEntity("CustomerGroups");
      table.Name = "CustomerGroups";
      table.KeyColumns = new[] { "customer_group_id" };
      table.Catalog = "customerGroupEntity";

      // The SalesOrders increment_id column is exempt from the String(100) id rule in AddColumns,
      // and order_id is the column AddColumns flags unique for this table.
      table = GetReadOnlyEntity("SalesOrders");
      table.Name = "SalesOrders";
      table.KeyColumns = new[] { "order_id" };
      table.Catalog = "salesOrderEntity";
      table.Sortable = true;

      table = GetReadOnlyEntity("SalesOrderItems");
      table.Name = "SalesOrderItems";
      table.KeyColumns = new[] { "item_id" };
      table.Catalog = "salesOrderItemEntity";
      table.Sortable = true;
      table.IndexColumns = new[] { "order_id", "order_increment_id" };

      table = GetReadOnlyEntity("SalesOrderInvoices");
      table.Name = "SalesOrderInvoices";
      table.KeyColumns = new[] { "invoice_id" };
      table.Catalog = "salesOrderInvoiceEntity";
      table.Sortable = true;
      table.IndexColumns = new[] { "increment_id", "created_at", "order_currency_code", "order_currency_code", "order_id", "state", "grand_total", "invoice_id" };

      table = GetReadOnlyEntity("SalesOrderInvoiceItems");
      table.Name = "SalesOrderInvoiceItems";
      table.KeyColumns = new[] { "item_id" };
      table.Catalog = "salesOrderInvoiceItemEntity";
      table.Sortable = true;
      table.IndexColumns = new[] { "invoice_id", "invoice_increment_id" };

      table = GetReadOnlyEntity("SalesOrderCreditMemos");
      table.Name = "SalesOrderCreditMemos";
      table.KeyColumns = new[] { "creditmemo_id" };
      table.Catalog = "salesOrderCreditmemoEntity";
      table.Sortable = true;

      table = GetReadOnlyEntity("SalesOrderCreditMemoItems");
      table.Name = "SalesOrderCreditMemoItems";
      table.KeyColumns = new[] { "item_id" };
      table.Catalog = "salesOrderCreditmemoItemEntity";
      table.Sortable = true;
      table.IndexColumns = new[] { "creditmemo_id", "creditmemo_increment_id" };

      table = GetReadOnlyEntity("SalesOrderShipments");
      table.Name = "SalesOrderShipments";
      table.KeyColumns = new[] { "shipment_id" };
      table.Catalog = "salesOrderShipmentEntity";
      table.Sortable = true;
      table.IndexColumns = new[] { "increment_id", "created_at", "total_qty", "shipment_id" };

      table = GetReadOnlyEntity("SalesOrderShipmentItems");
      table.Name = "SalesOrderShipmentItems";
      table.KeyColumns = new[] { "item_id" };
      table.Catalog = "salesOrderShipmentItemEntity";
      table.Sortable = true;
      table.IndexColumns = new[] { "shipment_id", "shipment_increment_id" };
    }

    /// <summary>
    /// Builds the columns of one table declared by PopulateObjects. First throws
    /// InvalidOperationException if no metadata key equals the table's Catalog, and the cast throws
    /// if that type is not complex. The empty parent name and prefix make AddColumns treat the type
    /// as the root.
    /// </summary>
    protected override void PopulateObject(EntityDefinition entity) {
      KeyValuePair<string, WsdlType> entityType = MagentoWsdl.Metadata.Types.First(t => t.Key == ((MagentoTable)entity).Catalog);
      AddColumns((MagentoTable)entity, (WsdlComplexType)entityType.Value, "", "");

      // Each branch adds one column the Catalog type does not supply; all but the Categories one
      // are non-nullable Strings of size 100.
      if (entity.Name == "Regions") {
        EntityColumn column = (EntityColumn)entity.AddField("country_id");
        column.SourceName = "country_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.Nullable = false;
      }
      else if (entity.Name == "ProductImages") {
        EntityColumn column = (EntityColumn)entity.AddField("product_id");
        column.SourceName = "product_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.Nullable = false;
      }
      else if (entity.Name == "CustomerAddresses") {
        // Unlike the other added columns, this one must be given on insert and cannot be updated
        // afterwards.
        EntityColumn column = (EntityColumn)entity.AddField("customer_id");
        column.SourceName = "customer_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.Nullable = false;
        column.Required = true;
        column.Updatable = false;
      }
      else if (entity.Name == "SalesOrderInvoiceItems") {
        // The column name invoice_increment_id differs from its source increment_id. AddColumns
        // drops a root increment_id member of salesOrderInvoiceItemEntity,
        // salesOrderShipmentItemEntity and salesOrderShipmentTrackEntity, so on those tables this
        // added column is the only one read from that source.
        EntityColumn column = (EntityColumn)entity.AddField("invoice_increment_id");
        column.SourceName = "increment_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.Nullable = false;
      }
      else if (entity.Name == "SalesOrderItems") {
        EntityColumn column = (EntityColumn)entity.AddField("order_increment_id");
        column.SourceName = "increment_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.Nullable = false;
      }
      else if (entity.Name == "SalesOrderCreditMemoItems") {
        EntityColumn column = (EntityColumn)entity.AddField("creditmemo_increment_id");
        column.SourceName = "increment_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.Nullable = false;
      }
      else if (entity.Name == "SalesOrderShipmentItems") {
        EntityColumn column = (EntityColumn)entity.AddField("shipment_increment_id");
        column.SourceName = "increment_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.Nullable = false;
      }
      else if (entity.Name == "SalesOrderShipmentTracks") {
        EntityColumn column = (EntityColumn)entity.AddField("shipment_increment_id");
        column.Required = true;
        column.SourceName = "increment_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.Nullable = false;
      }
      else if (entity.Name == "ProductAttributes") {
        // set_id is marked IsKey here because it is one of the two KeyColumns of ProductAttributes
        // and is added outside AddColumns, whose key check only covers members of the WSDL type.
        EntityColumn column = (EntityColumn)entity.AddField("set_id");
        column.SourceName = "set_id";
        column.NativeType = (int)MagentoNativeType.String;
        column.DbType = ToDbType(MagentoNativeType.String);
        column.Size = 100;
        column.IsKey = true;
        column.Nullable = false;
      }
      else if (entity.Name == "Categories") {
        EntityColumn column = (EntityColumn)entity.AddField("include_in_menu");
        column.SourceName = "include_in_menu";
        column.NativeType = (int)MagentoNativeType.Boolean;
        column.DbType = ToDbType(MagentoNativeType.Boolean);
      }

      ((MagentoTable)entity).RebuildFieldMap();
      AddRelations(entity);
    }

    /// <summary>
    /// Turns the members of a WSDL complex type into columns of table. With an empty parentName the
    /// call is the root. There, complex members are expanded by a recursive call whose prefix is
    /// the member name plus an underscore, and since isRoot is false inside that call, nesting
    /// stops after one level. Root columns then get insert, update and required flags from the
    /// blocks near the end, where the first matching block ends handling with continue.
    /// </summary>
    private void AddColumns(MagentoTable table, WsdlComplexType complexType, string parentName, string prefix) {
      WsdlMetadata metadata = MagentoWsdl.Metadata;
      bool isRoot = string.IsNullOrEmpty(parentName);

      foreach (WsdlComplexTypeMember member in complexType.Members.Values) {
        WsdlType memberType;
        // Members whose type is not in the metadata are left out without error.
        if (!metadata.Types.TryGetValue(member.Type, out memberType))
          continue;

        // The initial Int only satisfies definite assignment: the scalar branch overwrites it, and
        // the other branches continue or throw.
        MagentoNativeType nativeType = MagentoNativeType.Int;
        if (memberType is WsdlScalarType) {
          nativeType = ((WsdlScalarType)memberType).Type;
        }
        else if (memberType is WsdlComplexType) {
          WsdlType nestedType = memberType;
          // Only the root expands nested types. For example, a member shipping_address whose type
          // has country_id yields the column shipping_address_country_id, with SourceName
          // country_id and parent name shipping_address.
          if (!MagentoWsdl.Metadata.Types.Any(t => t.Value.Name == nestedType.Name) || !isRoot)
            continue;
          AddColumns(table, (WsdlComplexType)nestedType, member.Name, member.Name + "_");
          continue;
        }
        else {
          // Any other kind of WsdlType stops schema building with NotSupportedException.
          throw new NotSupportedException();
        }

        // From here name is the column's own name, which the rules below may rename or skip, while
        // member.Name stays the WSDL source. Example: parent_id on salesOrderInvoiceItemEntity
        // becomes column invoice_id with SourceName parent_id.
        string name = member.Name;
        if (isRoot) {
          // These root members are dropped; PopulateObject gives the item and track tables their
          // increment column under its own name instead.
          if ((complexType.Name == "salesOrderInvoiceItemEntity" || complexType.Name == "salesOrderShipmentItemEntity") && (name == "increment_id" || name == "created_at" || name == "updated_at") ||
              complexType.Name == "salesOrderShipmentTrackEntity" && name == "increment_id")
            continue;
          if (complexType.Name == "salesOrderInvoiceItemEntity" && name == "parent_id")
            name = "invoice_id";
          if (complexType.Name == "salesOrderCreditmemoItemEntity" && name == "parent_id")
            name = "creditmemo_id";
          if ((complexType.Name == "salesOrderShipmentItemEntity" || complexType.Name == "salesOrderShipmentTrackEntity") && name == "parent_id")
            name = "shipment_id";
          if (complexType.Name == "catalogProductReturnEntity" && name == "type_id")
            continue;
        }
        else if (complexType.Name == "salesOrderAddressEntity" && (name == "increment_id" || name == "created_at" || name == "updated_at")) {
          continue;
        }

        if (isRoot && complexType.Name == "salesOrderEntity" &&
            (name == "billing_address_id" || name == "billing_firstname" || name == "billing_lastname" ||
             name == "shipping_address_id" || name == "shipping_firstname" || name == "shipping_lastname"))
          continue;
        if ((table.Name == "Customers" || table.Name == "CustomerAddresses") && name == "increment_id")
          continue;
        if (table.Name == "Products" && (name == "categories" || name == "websites"))
          continue;

        // password_hash surfaces as the column password; its SourceName is reset to password
        // further down.
        if (table.Name == "Customers" && name == "password_hash")
          name = "password";
        // Applies at every level and on every table, and because the typing rules compare name, a
        // renamed date_created is typed DateTime.
        if (name == "date_created")
          name = "created_at";

        // The prefix goes only into the column name; SourceName is the bare member name, which
        // ConfigureEnumColumn and several rules below match on.
        EntityColumn column = (EntityColumn)table.AddField(prefix + name);
        column.SourceName = member.Name;

        // Enum columns keep their ConfigureEnumColumn settings. Otherwise the name-based rules
        // pick a type, the first match winning, and the WSDL scalar type is the fallback. Example:
        // price becomes Decimal with precision 12 and scale 4.
        if (!ConfigureEnumColumn(table, column)) {
          if (table.Name == "Products" && (name == "has_options" || name == "gift_message_available") ||
              table.Name == "ProductAttributes" && (name == "used_in_product_listing" || name.StartsWith("is_")) ||
              table.Name == "Categories" && name == "custom_design_apply" ||
              name == "is_anchor" || name == "is_active")
            column.NativeType = (int)MagentoNativeType.Boolean;
          else if (name == "special_from_date" || name == "special_to_date" || name == "dob" || name == "custom_design_from" || name == "custom_design_to")
            column.NativeType = (int)MagentoNativeType.Date;
          else if (name == "created_at" || name == "updated_at" || name == "expire_date" || name == "special_from_date" || name == "special_to_date" || name == "order_created_at")
            column.NativeType = (int)MagentoNativeType.DateTime;
          else if (table.Name == "Categories" && name == "position")
            column.NativeType = (int)MagentoNativeType.Int;
          else if (name == "price" || name == "special_price" || name == "weight") {
            column.NativeType = (int)MagentoNativeType.Decimal;
            column.Precision = 12;
            column.Scale = 4;
          }
          else
            column.NativeType = (int)nativeType;
        }

        // Recomputed from the final NativeType, so enum columns map to DbType.String.
        column.DbType = ToDbType((MagentoNativeType)column.NativeType);
        // Only root members listed in KeyColumns become keys, compared by WSDL name rather than
        // the renamed name.
        column.IsKey = isRoot && table.KeyColumns != null && table.KeyColumns.Contains(member.Name);

        // Keys and id-like names are forced to String of size 100 whatever type was chosen above.
        // Names containing country_id or order_increment_id, ProductImages.file and
        // SalesOrders.increment_id are exempt. Example: a root customer_id becomes String(100),
        // while a nested shipping_address_country_id keeps its earlier type because its name is
        // country_id.
        if ((column.IsKey || name.EndsWith("_id") || name == "set") &&
            !name.Contains("country_id") && !name.Contains("order_increment_id") &&
            !(table.Name == "ProductImages" && name == "file") &&
            !(table.Name == "SalesOrders" && name == "increment_id")) {
          column.NativeType = (int)MagentoNativeType.String;
          column.DbType = ToDbType(MagentoNativeType.String);
          column.Size = 100;
        }

        // Only Products.sku, SalesOrders.order_id and SalesOrderInvoices.invoice_id are flagged
        // unique, and only at the root.
        column.IsUnique = isRoot &&
          (table.Name == "Products" && member.Name == "sku" ||
           table.Name == "SalesOrders" && member.Name == "order_id" ||
           table.Name == "SalesOrderInvoices" && member.Name == "invoice_id");

        // Email and website_id share the constraint name UK_Customers, grouping them under one
        // unique constraint; the Categories columns position and parent_id are grouped as
        // UK_Categories the same way.
        if (table.Name == "Customers" && (member.Name == "email" || member.Name == "website_id"))
          column.UniqueConstraint = "UK_" + table.Name;
        if (table.Name == "Categories" && (member.Name == "position" || member.Name == "parent_id"))
          column.UniqueConstraint = "UK_" + table.Name;

        // Baseline nullability; the table-specific blocks below can still make a column
        // non-nullable.
        column.Nullable = !column.IsKey && !column.IsUnique;
        column.IsBoolean = column.NativeType == (int)MagentoNativeType.Boolean;

        // String columns without a positive size get a default. Example: description gets 2000, a
        // column named parent_id gets 100 and title gets 255. carrier_code keeps the 30 set by
        // ConfigureEnumColumn, and id columns keep their 100.
        if (column.DbType == DbType.String && column.Size <= 0) {
          if (name == "description" || name == "meta_description")
            column.Size = 2000;
          else
            column.Size = column.Name.EndsWith("_id") ? 100 : 255;
        }

        // Nested columns only record their parent name and skip every insert, update and required
        // rule below.
        if (!isRoot) {
          column.SetParentName(parentName);
          continue;
        }

        // Keys are read-only. Like each table-specific block after it, this one ends with
        // continue, which also skips the Comment and Schema checks at the end of the loop, so such
        // columns keep the insert and update flags they already had.
        if (column.IsKey) {
          column.Insertable = false;
          column.Updatable = false;
          continue;
        }

        // A category needs a parent and a name on insert; afterwards the parent cannot be changed,
        // while the name can.
        if (table.Name == "Categories" && (name == "parent_id" || name == "name")) {
          column.Nullable = false;
          column.Required = true;
          column.Insertable = true;
          column.Updatable = name != "parent_id";
          continue;
        }

        // The column keeps the name custom_design_apply but reads source custom_apply_to_products;
        // it can be neither inserted nor updated.
        if (table.Name == "Categories" && member.Name == "custom_design_apply") {
          column.Insertable = false;
          column.Updatable = false;
          column.SourceName = "custom_apply_to_products";
          continue;
        }

        // Outcome: sku and set are required and fixed after insert, name is required and
        // updatable, and type may be null on insert and cannot be updated.
        if (table.Name == "Products" && (name == "type" || name == "set" || name == "sku" || name == "name")) {
          column.Nullable = name == "type";
          column.Required = name != "type";
          column.Insertable = true;
          column.Updatable = name == "name";
          continue;
        }

        // Email, first name and last name must be supplied and cannot be null.
        if (table.Name == "Customers" && name == "email") {
          column.Nullable = false;
          column.Required = true;
          continue;
        }

        if (table.Name == "Customers" && (name == "firstname" || name == "lastname")) {
          column.Nullable = false;
          column.Required = true;
          continue;
        }

        // Write-only: the column cannot be selected and is sent under the source name password
        // rather than password_hash.
        if (table.Name == "Customers" && name == "password") {
          column.SourceName = "password";
          column.Selectable = false;
          continue;
        }

        if (table.Name == "CustomerAddresses" &&
            (name == "city" || name == "country_id" || name == "firstname" || name == "lastname" || name == "postcode" || name == "street" || name == "telephone")) {
          column.Nullable = false;
          column.Required = true;
          continue;
        }

        // Carrier code, number and shipment increment id are required. Title keeps its default
        // flags, and every other track column is neither insertable nor updatable.
        if (table.Name == "SalesOrderShipmentTracks") {
          if (name == "carrier_code" || name == "number" || name == "shipment_increment_id") {
            column.Nullable = false;
            column.Required = true;
          }
          else if (name != "title") {
            column.Insertable = false;
            column.Updatable = false;
          }
          continue;
        }

        // Tests the WSDL scalar type rather than the possibly overridden NativeType; ArrayOfString
        // columns are not selectable.
        if (nativeType == MagentoNativeType.ArrayOfString)
          column.Selectable = false;

        // A member listed by the Comment type makes the column insertable and updatable, and an
        // absent member makes it neither. A missing or empty Comment leaves the flags as they
        // were.
        if (!string.IsNullOrEmpty(table.Comment) && MagentoWsdl.Metadata.Types.ContainsKey(table.Comment)) {
          WsdlComplexType createType = (WsdlComplexType)MagentoWsdl.Metadata.Types[table.Comment];
          column.Insertable = createType.Members.Any(m => m.Key == member.Name);
          column.Updatable = column.Insertable;
        }

        // The Schema type then decides updatability alone. The dictionary is indexed directly, so
        // a non-empty Schema must name an existing complex type or KeyNotFoundException is thrown.
        // Categories, Products, Customers and CustomerAddresses use the same type for Comment and
        // Schema, so both checks agree there.
        if (!string.IsNullOrEmpty(table.Schema)) {
          WsdlComplexType updateType = (WsdlComplexType)MagentoWsdl.Metadata.Types[table.Schema];
          column.Updatable = updateType.Members.Any(m => m.Key == member.Name);
        }
      }
    }

    /// <summary>
    /// Applies a fixed option list when the table name and SourceName match. It returns true so
    /// AddColumns skips its name-based typing. Each list marks exactly one default option through
    /// CreateOption.
    /// </summary>
    private bool ConfigureEnumColumn(EntityDefinition entity, EntityColumn column) {
      if (entity.Name == "Categories") {
        switch (column.SourceName) {
          case "custom_design":
            column.NativeType = (int)MagentoNativeType.Enum;
            column.IsEnum = true;
            column.Options = CreateDesignOptions();
            return true;
          case "page_layout":
            column.NativeType = (int)MagentoNativeType.Enum;
            column.IsEnum = true;
            column.Options = new NamedValue[] {
              CreateOption("None", "", true),
              CreateOption("Empty", "empty", false),
              CreateOption("OneColumn", "one_column", false),
              CreateOption("TwoColumnsLeft", "two_columns_left", false),
              CreateOption("TwoColumnsRight", "two_columns_right", false),
              CreateOption("ThreeColumns", "three_columns", false)
            };
            return true;
        }
        return false;
      }

      if (entity.Name == "Products") {
        switch (column.SourceName) {
          case "custom_design":
            column.NativeType = (int)MagentoNativeType.Enum;
            column.IsEnum = true;
            column.Options = CreateDesignOptions();
            return true;
          case "type":
            column.NativeType = (int)MagentoNativeType.Enum;
            column.IsEnum = true;
            column.Options = new NamedValue[] {
              CreateOption("Simple", "simple", true),
              CreateOption("Grouped", "grouped", false),
              CreateOption("Configurable", "configurable", false),
              CreateOption("Virtual", "virtual", false),
              CreateOption("Bundle", "bundle", false),
              CreateOption("Downloadable", "downloadable", false)
            };
            return true;
          case "status":
            column.NativeType = (int)MagentoNativeType.Enum;
            column.IsEnum = true;
            column.Options = new NamedValue[] {
              CreateOption("Enabled", "1", true),
              CreateOption("Disabled", "2", false)
            };
            return true;
          case "visibility":
            column.NativeType = (int)MagentoNativeType.Enum;
            column.IsEnum = true;
            column.Options = new NamedValue[] {
              CreateOption("Not Visible Individually", "1", false),
              CreateOption("Catalog", "2", false),
              CreateOption("Search", "3", false),
              CreateOption("Catalog,Search", "4", true)
            };
            return true;
        }
        return false;
      }

      // Carrier codes also get Size 30, which AddColumns keeps because it only replaces sizes of
      // zero or less.
      if (entity.Name == "SalesOrderShipmentTracks" && column.SourceName == "carrier_code") {
        column.NativeType = (int)MagentoNativeType.Enum;
        column.IsEnum = true;
        column.Size = 30;
        column.Options = new NamedValue[] {
          CreateOption("Custom", "custom", true),
          CreateOption("DHL", "dhl", false),
          CreateOption("Federal Express", "fedex", false),
          CreateOption("United Parcel Service", "ups", false),
          CreateOption("United States Postal Service", "usps", false)
        };
        return true;
      }

      return false;
    }

    /// <summary>
    /// Builds a new array of new options on each call, so the Categories and Products design
    /// columns do not share option instances.
    /// </summary>
    private static NamedValue[] CreateDesignOptions() {
      return new NamedValue[] {
        CreateOption("base/default", "base/default", true),
        CreateOption("default/blank", "default/blank", false),
        CreateOption("default/default", "default/default", false),
        CreateOption("default/iphone", "default/iphone", false),
        CreateOption("default/modern", "default/modern", false),
        CreateOption("rwd/default", "rwd/default", false)
      };
    }

    /// <summary>
    /// Flag is assigned only for the default option; the other options keep whatever value
    /// NamedValue starts with.
    /// </summary>
    private static NamedValue CreateOption(string name, string value, bool isDefault) {
      NamedValue option = new NamedValue();
      option.Name = name;
      option.Value = value;
      if (isDefault)
        option.Flag = true;
      return option;
    }

    /// <summary>
    /// Adds a relation from entity up to a parent table, named entity name plus infix plus the
    /// parent's Name. The _Shipping_ and _Billing_ infixes keep two relations to the same parent
    /// from getting the same name. ReferencedTable comes from the entity's GetTable for the local
    /// column, ParentColumn takes the parent's Name, and ReferencedColumn takes the parent's
    /// column.
    /// </summary>
    private void AddParentRelation(EntityDefinition entity, string parentTable, string infix, string column, string parentColumn) {
      // The parent table must already be known to GetColumn when this runs.
      ISchemaProvider parent = GetColumn(parentTable);
      ForeignKeyInfo relation = entity.AddUniqueKey(string.Concat(entity.Name, infix, parent.Name));
      relation.ReferencedTable = entity.GetTable(column);
      relation.ParentColumn = parent.Name;
      relation.ReferencedColumn = parentColumn;
    }

    /// <summary>
    /// Adds the reverse relation toward a child table, named for example
    /// Countries_Billing_SalesOrders. The child is recorded only by name, and ReferencedTable is
    /// the entity's Primary field. Enumerable.Single throws InvalidOperationException unless
    /// exactly one field has Primary set.
    /// </summary>
    private static void AddChildRelation(EntityDefinition entity, string childTable, string infix, string childColumn) {
      ForeignKeyInfo relation = entity.AddIndex(string.Concat(entity.Name, infix, childTable));
      relation.ReferencedTable = entity.Fields.Single(c => c.Primary);
      relation.ParentColumn = childTable;
      relation.ReferencedColumn = childColumn;
    }

    /// <summary>
    /// Chooses relations by the lower-cased entity name; names not listed get none. Each
    /// AddParentRelation on one table is usually paired with an AddChildRelation on the other, such
    /// as CustomerAddresses to Customers by customer_id and Customers back to CustomerAddresses.
    /// </summary>
    private void AddRelations(EntityDefinition entity) {
      ForeignKeyInfo relation;
      switch (entity.Name.ToLowerInvariant()) {
        case "customers":
          AddParentRelation(entity, "CustomerGroups", "_", "group_id", "customer_group_id");
          AddChildRelation(entity, "CustomerAddresses", "_", "customer_id");
          AddChildRelation(entity, "SalesOrders", "_", "customer_id");
          return;

        case "customergroups":
          AddChildRelation(entity, "Customers", "_", "group_id");
          AddChildRelation(entity, "SalesOrders", "_", "customer_group_id");
          return;

        case "customeraddresses":
          AddParentRelation(entity, "Customers", "_", "customer_id", "customer_id");
          AddParentRelation(entity, "Countries", "_", "country_id", "country_id");
          AddParentRelation(entity, "Regions", "_", "region_id", "region_id");
          return;

        case "products":
          AddChildRelation(entity, "ProductImages", "_", "product_id");
          AddChildRelation(entity, "InventoryStockItems", "_", "product_id");
          AddChildRelation(entity, "SalesOrderItems", "_", "product_id");
          AddChildRelation(entity, "SalesOrderInvoiceItems", "_", "product_id");
          AddChildRelation(entity, "SalesOrderCreditMemoItems", "_", "product_id");
          AddChildRelation(entity, "SalesOrderShipmentItems", "_", "product_id");
          return;

        case "productimages":
          AddParentRelation(entity, "Products", "_", "product_id", "product_id");
          return;

        case "inventorystockitems":
          AddParentRelation(entity, "Products", "_", "product_id", "product_id");
          return;

        case "productattributesets":
          AddChildRelation(entity, "ProductAttributes", "_", "set_id");
          return;

        case "productattributes":
          AddParentRelation(entity, "ProductAttributeSets", "_", "set_id", "set_id");
          return;

        case "countries":
          AddChildRelation(entity, "Regions", "_", "country_id");
          AddChildRelation(entity, "CustomerAddresses", "_", "country_id");
          AddChildRelation(entity, "SalesOrders", "_Shipping_", "shipping_address_country_id");
          AddChildRelation(entity, "SalesOrders", "_Billing_", "billing_address_country_id");
          return;

        case "regions":
          AddParentRelation(entity, "Countries", "_", "country_id", "country_id");
          AddChildRelation(entity, "CustomerAddresses", "_", "region_id");
          AddChildRelation(entity, "SalesOrders", "_Shipping_", "shipping_address_region_id");
          AddChildRelation(entity, "SalesOrders", "_Billing_", "billing_address_region_id");
          return;

        // Categories relate to themselves: parent_id points up to category_id, and the child
        // relation lists the same table by parent_id.
        case "categories":
          AddParentRelation(entity, "Categories", "_", "parent_id", "category_id");
          AddChildRelation(entity, "Categories", "_", "parent_id");
          return;

        case "salesorders":
          AddParentRelation(entity, "Customers", "_", "customer_id", "customer_id");
          AddParentRelation(entity, "CustomerGroups", "_", "customer_group_id", "customer_group_id");
          AddParentRelation(entity, "Countries", "_Shipping_", "shipping_address_country_id", "country_id");
          AddParentRelation(entity, "Regions", "_Shipping_", "shipping_address_region_id", "region_id");
          AddParentRelation(entity, "Countries", "_Billing_", "billing_address_country_id", "country_id");
          AddParentRelation(entity, "Regions", "_Billing_", "billing_address_region_id", "region_id");
          AddChildRelation(entity, "SalesOrderItems", "_", "order_id");
          AddChildRelation(entity, "SalesOrderInvoices", "_", "order_id");
          // Built by hand instead of through AddChildRelation. The name
          // SalesOrders_SalesOrderCreditMemos is the one the helper would give, but
          // ReferencedTable comes from GetTable on order_id rather than from the Primary field.
          relation = entity.AddIndex(string.Concat(entity.Name, "_SalesOrderCreditMemos"));
          relation.ReferencedTable = entity.GetTable("order_id");
          relation.ParentColumn = "SalesOrderCreditMemos";
          relation.ReferencedColumn = "order_id";
          AddChildRelation(entity, "SalesOrderShipments", "_", "order_id");
          return;

        case "salesorderitems":
          AddParentRelation(entity, "SalesOrders", "_", "order_id", "order_id");
          AddParentRelation(entity, "Products", "_", "product_id", "product_id");
          AddChildRelation(entity, "SalesOrderInvoiceItems", "_", "order_item_id");
          AddChildRelation(entity, "SalesOrderCreditMemoItems", "_", "order_item_id");
          AddChildRelation(entity, "SalesOrderShipmentItems", "_", "order_item_id");
          AddChildRelation(entity, "SalesOrderShipmentTracks", "_", "order_id");
          return;

        case "salesorderinvoices":
          AddParentRelation(entity, "SalesOrders", "_", "order_id", "order_id");
          AddChildRelation(entity, "SalesOrderInvoiceItems", "_", "invoice_id");
          // Same hand-built form as the SalesOrders credit memo relation, with invoice_id as both
          // the local lookup column and the referenced column.
          relation = entity.AddIndex(string.Concat(entity.Name, "_SalesOrderCreditMemos"));
          relation.ReferencedTable = entity.GetTable("invoice_id");
          relation.ParentColumn = "SalesOrderCreditMemos";
          relation.ReferencedColumn = "invoice_id";
          return;

        case "salesorderinvoiceitems":
          AddParentRelation(entity, "SalesOrderItems", "_", "order_item_id", "item_id");
          AddParentRelation(entity, "SalesOrderInvoices", "_", "invoice_id", "invoice_id");
          AddParentRelation(entity, "Products", "_", "product_id", "product_id");
          return;

        case "salesordercreditmemos":
          AddParentRelation(entity, "SalesOrders", "_", "order_id", "order_id");
          AddParentRelation(entity, "SalesOrderInvoices", "_", "invoice_id", "invoice_id");
          AddChildRelation(entity, "SalesOrderCreditMemoItems", "_", "creditmemo_id");
          return;

        case "salesordercreditmemoitems":
          AddParentRelation(entity, "SalesOrderItems", "_", "order_item_id", "item_id");
          AddParentRelation(entity, "Products", "_", "product_id", "product_id");
          AddParentRelation(entity, "SalesOrderCreditMemos", "_", "creditmemo_id", "creditmemo_id");
          return;

        case "salesordershipments":
          AddParentRelation(entity, "SalesOrders", "_", "order_id", "order_id");
          AddChildRelation(entity, "SalesOrderShipmentItems", "_", "shipment_id");
          AddChildRelation(entity, "SalesOrderShipmentTracks", "_", "shipment_id");
          return;

        case "salesordershipmentitems":
          AddParentRelation(entity, "SalesOrderItems", "_", "order_item_id", "item_id");
          AddParentRelation(entity, "Products", "_", "product_id", "product_id");
          AddParentRelation(entity, "SalesOrderShipments", "_", "shipment_id", "shipment_id");
          return;

        case "salesordershipmenttracks":
          // The tracks' order_id is linked to item_id of SalesOrderItems, matching the child
          // relation that SalesOrderItems declares toward tracks with order_id.
          AddParentRelation(entity, "SalesOrderItems", "_", "order_id", "item_id");
          AddParentRelation(entity, "SalesOrderShipments", "_", "shipment_id", "shipment_id");
          return;

        default:
          return;
      }
    }

    /// <summary>
    /// Maps native types to DbType. Enum and ArrayOfString are both stored as DbType.String, and
    /// any other value throws NotSupportedException carrying the type name.
    /// </summary>
    private static DbType ToDbType(MagentoNativeType type) {
      switch (type) {
        case MagentoNativeType.Int:
          return DbType.Int32;
        case MagentoNativeType.Boolean:
          return DbType.Boolean;
        case MagentoNativeType.Double:
          return DbType.Double;
        case MagentoNativeType.Decimal:
          return DbType.Decimal;
        case MagentoNativeType.DateTime:
          return DbType.DateTime;
        case MagentoNativeType.Date:
          return DbType.Date;
        case MagentoNativeType.String:
        case MagentoNativeType.Enum:
        case MagentoNativeType.ArrayOfString:
          return DbType.String;
        default:
          throw new NotSupportedException(type.ToString());
      }
    }
  }
}

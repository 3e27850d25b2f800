/*
 * Describes a fixed set of store entities as table-like metadata objects, built from the service's
 * SOAP type descriptions in MagentoWsdl.Metadata. LoadObjects registers each object by name with
 * its key API names, the WSDL complex types used to read, insert and update it, and its filter
 * settings; four objects can be written and the rest are read-only views made by AddView.
 * LoadObject then turns one object's select type into fields through ProcessEntityMembers, patches
 * a few per-object fields, sorts them and calls ProcessRelations to link the object to others.
 * Relation setup finds objects and fields by the names set in LoadObjects and
 * ProcessEntityMembers, and by a single primary field, so those names must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Devart.Data.Magento
{
  /// <summary>
  /// Metadata source whose objects are all MagentoMetadataObject instances; the casts in AddObject,
  /// AddView and LoadObject depend on that.
  /// </summary>
  internal sealed class MagentoMetadata : ServiceMetadataBase
  {
    /// <summary>
    /// The store goes to the base class, and the service reference is kept in a field.
    /// </summary>
    internal MagentoMetadata(MagentoService service, IMetadataStore store)
      : base(store)
    {
      this.service = service;
    }

    /// <summary>
    /// Creates each object as a MagentoMetadataObject tied to this metadata; AddObject and AddView
    /// cast what base.AddObject returns to that type.
    /// </summary>
    protected override MetadataObject CreateObjectInternal()
    {
      return new MagentoMetadataObject(this);
    }

    /// <summary>
    /// Hides the base AddObject with a typed version, so LoadObjects can set WSDL names and key
    /// lists without casting. The cast throws InvalidCastException if the base returns any other
    /// object type.
    /// </summary>
    internal new MagentoMetadataObject AddObject(string name)
    {
      return (MagentoMetadataObject)base.AddObject(name);
    }

    /// <summary>
    /// Registers a read-only object: queryable, but not createable, updateable or deletable. Views
    /// in LoadObjects get no insert or update WSDL name, so ProcessEntityMembers skips the
    /// create/update lookup for their fields.
    /// </summary>
    internal MagentoMetadataObject AddView(string name)
    {
      var metadataObject = (MagentoMetadataObject)base.AddObject(name);
      metadataObject.Queryable = true;
      metadataObject.Createable = false;
      metadataObject.Updateable = false;
      metadataObject.Deletable = false;
      return metadataObject;
    }

    /// <summary>
    /// Registers every object in a fixed order and sets only names and flags; LoadObject builds the
    /// fields later, one object at a time. Each object stores the API names of its key members, the
    /// WSDL type read for it and, for writable objects, the types used to create and update it.
    /// Some objects set Filtrable but leave both filter lists unset.
    /// </summary>
    protected override void LoadObjects()
    {
      // Insert and update use the same WSDL type here, so ProcessEntityMembers gives each ordinary
      // field the same Createable and Updateable value. The filter settings pair an empty
      // FiltrableColumns with category_id as the only simple filter column.
      var metadataObject = AddObject("Categories");
      metadataObject.Name = "Categories";
      // Key names are compared with the original API member names, not with renamed field names.
      metadataObject.PKApiNames = new[] { "category_id" };
      // SelectWsldName must name a complex type in MagentoWsdl.Metadata; otherwise LoadObject
      // throws for this object.
      metadataObject.SelectWsldName = "catalogCategoryInfo";
      metadataObject.InsertWsldName = "catalogCategoryEntityCreate";
      metadataObject.UpdateWsldName = "catalogCategoryEntityCreate";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new string[] { };
      metadataObject.SimpleFiltrableColumns = new[] { "category_id" };

      // Products lists five filter columns directly and sets no simple filter list. While its
      // fields are built, sku is flagged unique, and type, status and visibility become enums.
      metadataObject = AddObject("Products");
      metadataObject.Name = "Products";
      metadataObject.PKApiNames = new[] { "product_id" };
      metadataObject.SelectWsldName = "catalogProductReturnEntity";
      metadataObject.InsertWsldName = "catalogProductCreateEntity";
      metadataObject.UpdateWsldName = "catalogProductCreateEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new[] { "product_id", "sku", "name", "set", "type" };

      // Customers is filterable but sets neither filter list.
      metadataObject = AddObject("Customers");
      metadataObject.Name = "Customers";
      metadataObject.PKApiNames = new[] { "customer_id" };
      metadataObject.SelectWsldName = "customerCustomerEntity";
      metadataObject.InsertWsldName = "customerCustomerEntityToCreate";
      metadataObject.UpdateWsldName = "customerCustomerEntityToCreate";
      metadataObject.Filtrable = true;

      // customer_id, the simple filter column here, is added by LoadObject with Required set and
      // Updateable cleared.
      metadataObject = AddObject("CustomerAddresses");
      metadataObject.Name = "CustomerAddresses";
      metadataObject.PKApiNames = new[] { "customer_address_id" };
      metadataObject.SelectWsldName = "customerAddressEntityItem";
      metadataObject.InsertWsldName = "customerAddressEntityCreate";
      metadataObject.UpdateWsldName = "customerAddressEntityCreate";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new string[] { };
      metadataObject.SimpleFiltrableColumns = new[] { "customer_id" };


      // Every object from here on is read-only, created through AddView. Regions filters by
      // country_id, a field that LoadObject adds explicitly, and is keyed by region_id.
      metadataObject = AddView("Regions");
      metadataObject.Name = "Regions";
      metadataObject.PKApiNames = new[] { "region_id" };
      metadataObject.SelectWsldName = "directoryRegionEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new string[] { };
      metadataObject.SimpleFiltrableColumns = new[] { "country_id" };

      // Countries has a key and a select type but no filter settings; its country_id key keeps its
      // WSDL type because names containing country_id are exempt from the forced-Int rule.
      metadataObject = AddView("Countries");
      metadataObject.Name = "Countries";
      metadataObject.PKApiNames = new[] { "country_id" };
      metadataObject.SelectWsldName = "directoryCountryEntity";

      metadataObject = AddView("ProductAttributeSets");
      metadataObject.Name = "ProductAttributeSets";
      metadataObject.PKApiNames = new[] { "set_id" };
      metadataObject.SelectWsldName = "catalogProductAttributeSetEntity";

      metadataObject = AddView("ProductAttributes");
      metadataObject.Name = "ProductAttributes";
      // set_id is marked primary by LoadObject. ProcessRelations gives this object only a parent
      // relation, found through GetField, so it never searches this object for a single primary
      // field.
      metadataObject.PKApiNames = new[] { "set_id", "attribute_id" };
      metadataObject.SelectWsldName = "catalogProductAttributeEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new string[] { };
      metadataObject.SimpleFiltrableColumns = new[] { "set_id" };

      // Images are keyed by the file member, which ProcessEntityMembers exempts from the rule that
      // forces key fields to Int. The filter column product_id is added by LoadObject.
      metadataObject = AddView("ProductImages");
      metadataObject.Name = "ProductImages";
      metadataObject.PKApiNames = new[] { "file" };
      metadataObject.SelectWsldName = "catalogProductImageEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new string[] { };
      metadataObject.SimpleFiltrableColumns = new[] { "product_id" };

      // No PKApiNames is set, so the list stays null and ProcessEntityMembers marks no field here
      // as primary. The object only gets a parent relation to Products, which needs no primary
      // field.
      metadataObject = AddView("InventoryStockItems");
      metadataObject.Name = "InventoryStockItems";
      metadataObject.SelectWsldName = "catalogInventoryStockItemEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new string[] { };
      metadataObject.SimpleFiltrableColumns = new[] { "product_id" };

      // Customers.group_id and SalesOrders.customer_group_id both refer to this object through
      // relations built in ProcessRelations.
      metadataObject = AddView("CustomerGroups");
      metadataObject.Name = "CustomerGroups";
      metadataObject.PKApiNames = new[] { "customer_group_id" };
      metadataObject.SelectWsldName = "customerGroupEntity";

      // SalesOrders is filterable without filter lists. order_id is both key and unique, and the
      // flattened shipping and billing address fields carry the country and region ids that its
      // relations use.
      metadataObject = AddView("SalesOrders");
      metadataObject.Name = "SalesOrders";
      metadataObject.PKApiNames = new[] { "order_id" };
      metadataObject.SelectWsldName = "salesOrderEntity";
      metadataObject.Filtrable = true;

      // LoadObject adds order_increment_id as a String field whose API name is increment_id.
      metadataObject = AddView("SalesOrderItems");
      metadataObject.Name = "SalesOrderItems";
      metadataObject.PKApiNames = new[] { "item_id" };
      metadataObject.SelectWsldName = "salesOrderItemEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new[] { "order_id", "order_increment_id" };

      // Invoices are keyed by invoice_id, which ProcessEntityMembers also flags as unique.
      metadataObject = AddView("SalesOrderInvoices");
      metadataObject.Name = "SalesOrderInvoices";
      metadataObject.PKApiNames = new[] { "invoice_id" };
      metadataObject.SelectWsldName = "salesOrderInvoiceEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new[] { "increment_id", "created_at", "order_currency_code", "order_currency_code", "order_id", "state", "grand_total", "invoice_id" };

      // LoadObject creates invoice_increment_id because ProcessEntityMembers drops increment_id,
      // created_at and updated_at from this item type.
      metadataObject = AddView("SalesOrderInvoiceItems");
      metadataObject.Name = "SalesOrderInvoiceItems";
      metadataObject.PKApiNames = new[] { "item_id" };
      metadataObject.SelectWsldName = "salesOrderInvoiceItemEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new[] { "invoice_id", "invoice_increment_id" };

      // Credit memos are filterable without filter lists. Their items refer back through
      // creditmemo_id, which is renamed from parent_id.
      metadataObject = AddView("SalesOrderCreditMemos");
      metadataObject.Name = "SalesOrderCreditMemos";
      metadataObject.PKApiNames = new[] { "creditmemo_id" };
      metadataObject.SelectWsldName = "salesOrderCreditmemoEntity";
      metadataObject.Filtrable = true;

      // LoadObject adds creditmemo_increment_id as an Int field mapped to increment_id.
      metadataObject = AddView("SalesOrderCreditMemoItems");
      metadataObject.Name = "SalesOrderCreditMemoItems";
      metadataObject.PKApiNames = new[] { "item_id" };
      metadataObject.SelectWsldName = "salesOrderCreditmemoItemEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new[] { "creditmemo_id", "creditmemo_increment_id" };

      // shipment_id is the key here, so ProcessEntityMembers forces it to Int and marks it neither
      // createable nor updateable.
      metadataObject = AddView("SalesOrderShipments");
      metadataObject.Name = "SalesOrderShipments";
      metadataObject.PKApiNames = new[] { "shipment_id" };
      metadataObject.SelectWsldName = "salesOrderShipmentEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new[] { "increment_id", "created_at", "total_qty", "shipment_id" };

      // As with invoice items, ProcessEntityMembers drops increment_id and the timestamps from
      // this item type, and LoadObject adds shipment_increment_id in their place.
      metadataObject = AddView("SalesOrderShipmentItems");
      metadataObject.Name = "SalesOrderShipmentItems";
      metadataObject.PKApiNames = new[] { "item_id" };
      metadataObject.SelectWsldName = "salesOrderShipmentItemEntity";
      metadataObject.Filtrable = true;
      metadataObject.FiltrableColumns = new[] { "shipment_id", "shipment_increment_id" };
    }

    /// <summary>
    /// Builds one object's fields and relations. The steps must run in this order: fields from the
    /// select type first, then per-object patches that add or reconfigure named fields, then
    /// sorting, then relations, which look fields up by name. First throws
    /// InvalidOperationException when no WSDL type has the object's SelectWsldName, and the cast
    /// throws when that type is not complex.
    /// </summary>
    protected override void LoadObject(MetadataObject mdObject)
    {
      // there are cases, when SelectWsdName, InsertWsdName, UpdateWsdName, 
      // can be initialized only after that, 
      // because they depend of other initialization
      // so, we initialize there select type
      KeyValuePair<string, WsdlType> selectWsldType =
          MagentoWsdl.Metadata.Types.First(x => x.Key == ((MagentoMetadataObject)mdObject).SelectWsldName);
      // The empty parent field and prefix mark this as the top-level pass. On it,
      // ProcessEntityMembers applies the key, uniqueness and create/update rules and may descend
      // one level into complex members.
      ProcessEntityMembers((MagentoMetadataObject)mdObject, (WsdlComplexType)selectWsldType.Value, string.Empty, string.Empty);
      #region исправление неправильных ApiName и параметров полей
      // Each branch below handles one object by name, and at most one runs. Each configures a
      // field that relations, filters or keys depend on, and runs after the automatic pass, so
      // these are the last values written.
      MagentoMetadataField field;
      if (mdObject.Name == "Regions")
      {
        // Gives Regions a non-null country_id string of length 100, used by its simple filter and
        // by its parent relation to Countries.
        field = (MagentoMetadataField)mdObject.AddField("country_id");
        field.ApiName = "country_id";
        field.NativeType = (int)MagentoNativeType.String;
        field.DbType = NativeTypeToDbType(MagentoNativeType.String);
        field.Length = 100;
        field.Nullable = false;
      }
      else if (mdObject.Name == "ProductImages")
      {
        // A non-null Int product_id backs the simple filter and the parent relation to Products.
        field = (MagentoMetadataField)mdObject.AddField("product_id");
        field.ApiName = "product_id";
        field.NativeType = (int)MagentoNativeType.Int;
        field.DbType = NativeTypeToDbType(MagentoNativeType.Int);
        field.Nullable = false;
      }
      else if (mdObject.Name == "CustomerAddresses")
      {
        // Required and not updateable: the owning customer must be given on create and cannot be
        // changed by an update.
        field = (MagentoMetadataField)mdObject.AddField("customer_id");
        field.ApiName = "customer_id";
        field.NativeType = (int)MagentoNativeType.Int;
        field.DbType = NativeTypeToDbType(MagentoNativeType.Int);
        field.Nullable = false;
        field.Required = true;
        field.Updateable = false;
      }
      else if (mdObject.Name == "SalesOrderInvoiceItems")
      {
        // The field name invoice_increment_id maps to the API name increment_id, which
        // ProcessEntityMembers skipped for this item type. The name also appears in this object's
        // FiltrableColumns.
        field = (MagentoMetadataField)mdObject.AddField("invoice_increment_id");
        field.ApiName = "increment_id";
        field.NativeType = (int)MagentoNativeType.Int;
        field.DbType = NativeTypeToDbType(MagentoNativeType.Int);
        field.Nullable = false;
      }
      else if (mdObject.Name == "SalesOrderItems")
      {
        // Unlike the other item increment ids, this one is a String of length 100.
        // ProcessEntityMembers likewise keeps any name containing order_increment_id out of the
        // forced-Int rule.
        field = (MagentoMetadataField)mdObject.AddField("order_increment_id");
        field.ApiName = "increment_id";
        field.NativeType = (int)MagentoNativeType.String;
        field.DbType = NativeTypeToDbType(MagentoNativeType.String);
        field.Length = 100;
        field.Nullable = false;
      }
      else if (mdObject.Name == "SalesOrderCreditMemoItems")
      {
        // An Int field mapped to increment_id, listed in FiltrableColumns for credit memo items.
        field = (MagentoMetadataField)mdObject.AddField("creditmemo_increment_id");
        field.ApiName = "increment_id";
        field.NativeType = (int)MagentoNativeType.Int;
        field.DbType = NativeTypeToDbType(MagentoNativeType.Int);
        field.Nullable = false;
      }
      else if (mdObject.Name == "SalesOrderShipmentItems")
      {
        // Replaces the increment_id that ProcessEntityMembers dropped from the shipment item type
        // with an Int field mapped to that API name.
        field = (MagentoMetadataField)mdObject.AddField("shipment_increment_id");
        field.ApiName = "increment_id";
        field.NativeType = (int)MagentoNativeType.Int;
        field.DbType = NativeTypeToDbType(MagentoNativeType.Int);
        field.Nullable = false;
      }
      else if (mdObject.Name == "ProductAttributes")
      {
        // rename into set_id, as in others MagentoMetadataObject
        var set_id = (MagentoMetadataField)mdObject.AddField("set_id");
        // set_id must be primary and non-null: it is a key field, the simple filter column and the
        // field of the parent relation to ProductAttributeSets.
        set_id.ApiName = "set_id";
        set_id.NativeType = (int)MagentoNativeType.Int;
        set_id.DbType = NativeTypeToDbType(MagentoNativeType.Int);
        set_id.Primary = true;
        set_id.Nullable = false;
      }
      else if (mdObject.Name == "Categories")
      {
        // change NativeType from int to bool
        field = (MagentoMetadataField)mdObject.AddField("include_in_menu");
        // The API name stays include_in_menu; only the native type and DbType change.
        field.ApiName = "include_in_menu";
        field.NativeType = (int)MagentoNativeType.Boolean;
        field.DbType = NativeTypeToDbType(MagentoNativeType.Boolean);
      }

      ((MagentoMetadataObject)mdObject).SortFileds();
      #endregion
      // Relations come last because they resolve fields by name and by primary flag, and those
      // settings are complete only after the steps above.
      ProcessRelations(mdObject);
    }

    /// <summary>
    /// Turns the members of a WSDL complex type into fields of mdObject. On the top-level pass it
    /// renames or skips certain members, marks keys and unique fields, sets create/update flags,
    /// and recurses once into complex members using the prefix member name plus underscore. On the
    /// nested pass, fields get that prefix and a ParentFieldName, and complex members are not
    /// descended further. A field's type comes first from the enum tables, then from name-based
    /// rules, then from the WSDL scalar type; key-like names are then forced to Int.
    /// </summary>
    private void ProcessEntityMembers(MagentoMetadataObject mdObject, WsdlComplexType wsComplexType,
      string parentField, string prefix)
    {
      WsdlMetadata metadata = MagentoWsdl.Metadata;
      // Nested calls pass the member name as parentField, so this is false there and the
      // parent-only rules below are skipped.
      bool processingParent = string.IsNullOrEmpty(parentField);

      foreach (WsdlComplexTypeMember member in wsComplexType.Members.Values)
      {
        WsdlType wsType;
        // A member whose type name is not in the metadata gets no field.
        if (!metadata.Types.TryGetValue(member.Type, out wsType))
          continue;

        // Whenever execution reaches the field code, this holds the scalar's type: complex members
        // continue, and any other kind of type throws NotSupportedException.
        MagentoNativeType memberType = MagentoNativeType.Int;
        if (wsType is WsdlScalarType)
        {
          memberType = ((WsdlScalarType)wsType).Type;
        }
        else if (wsType is WsdlComplexType)
        { // wsType is WsdlComplexType
          // if this complex type is external
          if (MagentoWsdl.Metadata.Types.Any(q => q.Value.Name == wsType.Name))
          {
            // Only the top-level pass descends, which gives one level of flattening. Example: a
            // nested country_id under a member named shipping_address becomes the field
            // shipping_address_country_id, the name ProcessRelations uses on SalesOrders.
            if (processingParent) // not process nested complexTypes
              ProcessEntityMembers(mdObject, (WsdlComplexType)wsType, member.Name, member.Name + "_");
          }
          // The complex member itself never becomes a field, whether or not the code descended
          // into it.
          continue;
        }
        else throw new NotSupportedException();

        // memberName may be renamed below, but ApiName keeps member.Name, so requests still use
        // the service's own member name.
        string memberName = member.Name;

        if (processingParent)
        {
          // change fields, that should be update by order or shipment item getting methods
          if (wsComplexType.Name == "salesOrderInvoiceItemEntity" || wsComplexType.Name == "salesOrderShipmentItemEntity")
            if (memberName == "increment_id" || memberName == "created_at" || memberName == "updated_at")
              continue;
          // Renaming parent_id lets ProcessRelations find invoice_id on invoice items by name,
          // while the API name stays parent_id.
          if (wsComplexType.Name == "salesOrderInvoiceItemEntity")
            if (memberName == "parent_id")
              memberName = "invoice_id";
          // The same rename for credit memo items gives the creditmemo_id field used by their
          // parent relation and by the child relation of SalesOrderCreditMemos.
          if (wsComplexType.Name == "salesOrderCreditmemoItemEntity")
            if (memberName == "parent_id")
              memberName = "creditmemo_id";
          // The same rename for shipment items gives shipment_id, which links them to
          // SalesOrderShipments.
          if (wsComplexType.Name == "salesOrderShipmentItemEntity")
            if (memberName == "parent_id")
              memberName = "shipment_id";
          // Products drops type_id. IsEnumFieldInit handles a member with the API name type as the
          // product-type enum.
          if (wsComplexType.Name == "catalogProductReturnEntity")
            if (memberName == "type_id")
              continue;
        }
        else
        {
          // Nested members of the order address type drop increment_id and the two timestamps, so
          // flattened address fields don't include them.
          if (wsComplexType.Name == "salesOrderAddressEntity")
            if (memberName == "increment_id" || memberName == "created_at" || memberName == "updated_at")
              continue;
        }

        // SalesOrders drops these top-level billing and shipping id and name members; this check
        // runs only on the top-level pass.
        if (processingParent && wsComplexType.Name == "salesOrderEntity")
          if (memberName == "billing_address_id" || memberName == "billing_firstname" || memberName == "billing_lastname"
            || memberName == "shipping_address_id" || memberName == "shipping_firstname" || memberName == "shipping_lastname")
            continue;

        // for 'Customers' and 'CustomerAddresses' skip 'increment_id'
        if ((mdObject.Name == "Customers" || mdObject.Name == "CustomerAddresses")
          && memberName == "increment_id")
        {
          // Applies at any depth for these two objects.
          continue;
        }
        // Products leaves out categories and websites at any depth.
        if (mdObject.Name == "Products" && (memberName == "categories" || memberName == "websites"))
        {
          continue;
        }
        if (mdObject.Name == "Customers" && memberName == "password_hash")
        {
          // Customers exposes password_hash under the field name password. The password branch
          // further down also changes its API name to password.
          memberName = "password";
        }
        if (memberName == "date_created")
        {
          // Applies to every object and depth, so the renamed field then matches the created_at
          // rule and becomes DateTime.
          memberName = "created_at";
        }

        // The field name is the prefix plus the possibly renamed member name. Example: prefix
        // billing_address_ and member region_id give billing_address_region_id, with ApiName
        // region_id.
        MagentoMetadataField field = (MagentoMetadataField)mdObject.AddField(prefix + memberName);
        field.ApiName = member.Name;

        // The enum tables take precedence: when IsEnumFieldInit matches the object and API name,
        // it sets the type and the name-based rules below are skipped.
        if (!IsEnumFieldInit(mdObject, field))
        {
          // Boolean by name. For ProductAttributes, every member whose name starts with is_
          // qualifies, as does used_in_product_listing.
          if ((mdObject.Name == "Products" && (memberName == "has_options" || memberName == "gift_message_available"))
              || (mdObject.Name == "ProductAttributes"
                && (memberName == "used_in_product_listing" || memberName.StartsWith("is_")))
              || (mdObject.Name == "Categories" && (memberName == "is_anchor" || memberName == "is_active"
                || memberName == "custom_design_apply")))
            field.NativeType = (int)MagentoNativeType.Boolean;
          else if (memberName == "special_from_date" || memberName == "special_to_date" || memberName == "dob"
            || memberName == "custom_design_from" || memberName == "custom_design_to")
            field.NativeType = (int)MagentoNativeType.Date;
          else if (memberName == "created_at" || memberName == "updated_at" || memberName == "expire_date"
            || memberName == "special_from_date" || memberName == "special_to_date" || memberName == "order_created_at")
            field.NativeType = (int)MagentoNativeType.DateTime;
          else if (mdObject.Name == "Categories" && memberName == "position")
            field.NativeType = (int)MagentoNativeType.Int;
          else if (memberName == "price" || memberName == "special_price" || memberName == "weight")
          {
            field.NativeType = (int)MagentoNativeType.Decimal;
            field.Precision = 12; // magento has 18 - 4, but we decide not to support maximum type precision 
            field.Scale = 4;      // because in real DBMS it limits maximum of 28 - 10
          }
          else
            field.NativeType = (int)memberType;
        }

        // DbType follows whichever native type was chosen; an unmapped native type throws
        // NotSupportedException.
        field.DbType = NativeTypeToDbType((MagentoNativeType)field.NativeType);
        // Only top-level members can be primary, matched by their original API name. A null
        // PKApiNames, as on InventoryStockItems, gives no primary field.
        field.Primary = processingParent && mdObject.PKApiNames != null
          && mdObject.PKApiNames.Contains(member.Name);
        //identifying fields are integer,
        //except country ids, order increment ids, image files and 'SalesOrders' 'increment_id'
        if ((field.Primary || memberName.EndsWith("_id") || memberName == "set")
          && !memberName.Contains("country_id") && !memberName.Contains("order_increment_id")
          && !(mdObject.Name == "ProductImages" && memberName == "file")
          && !(mdObject.Name == "SalesOrders" && memberName == "increment_id"))
        {
          field.NativeType = (int)MagentoNativeType.Int;
          field.DbType = NativeTypeToDbType(MagentoNativeType.Int);
        }
        //Products-sku is unique
        //SalesOrders-order_id is unique
        //SalesOrderInvoices-invoice_id is unique
        field.Unique = processingParent && (mdObject.Name == "Products" && member.Name == "sku" ||
          mdObject.Name == "SalesOrders" && member.Name == "order_id" ||
          mdObject.Name == "SalesOrderInvoices" && member.Name == "invoice_id");

        //конфигурируем уникальные ключи
        if (mdObject.Name == "Customers" && (member.Name == "email" || member.Name == "website_id"))
          field.UniqueKeyName = "UK_" + mdObject.Name;
        if (mdObject.Name == "Categories" && (member.Name == "position" || member.Name == "parent_id"))
          field.UniqueKeyName = "UK_" + mdObject.Name;

        // Primary and unique fields are non-null. Later branches can set Nullable again, as they
        // do for Products.type.
        field.Nullable = !(field.Primary || field.Unique);

        // Only Boolean fields are reported as having a default, even though the enum tables mark
        // default values.
        field.HasDefault = (field.NativeType == (int)MagentoNativeType.Boolean);

        // DbType.String covers the String, Enum and ArrayOfString native types. Lengths are 2000
        // for description and meta_description, 100 when the prefixed field name ends in _id, and
        // 255 otherwise; for example, a String named shipping_address_country_id gets 100.
        if (field.DbType == DbType.String)
        {
          if (memberName == "description" || memberName == "meta_description")
            field.Length = 2000;
          else
            field.Length = field.Name.EndsWith("_id") ? 100 : 255;
        }

        // The branches below are exclusive. Nested fields get only their parent field name, so
        // none of the create, update or required settings below reach them.
        if (!processingParent)
          field.ParentFieldName = parentField;
        else if (field.Primary)
        {
          // Key fields cannot be set on create or on update.
          field.Createable = false;
          field.Updateable = false;
        }
        else if (mdObject.Name == "Categories" && (memberName == "parent_id" || memberName == "name"))
        {
          // Categories need parent_id and name on create; only name can be updated afterwards, and
          // parent_id stays as created.
          field.Nullable = false;
          field.Required = true;
          field.Createable = true;
          field.Updateable = (memberName != "parent_id");
        }
        else if (mdObject.Name == "Categories" && member.Name == "custom_design_apply")
        {
          // custom_design_apply is sent under the API name custom_apply_to_products and is neither
          // createable nor updateable.
          field.Createable = false;
          field.Updateable = false;
          field.ApiName = "custom_apply_to_products";
        }
        else if (mdObject.Name == "Products" && (memberName == "type" || memberName == "set" ||
          memberName == "sku" || memberName == "name"))
        {
          // type is optional and nullable, while set, sku and name are required, and only name is
          // updateable. These flags are fixed here instead of being read from the insert type.
          field.Nullable = (memberName == "type");
          field.Required = (memberName != "type");
          field.Createable = true;
          field.Updateable = (memberName == "name");
        }
        else if (mdObject.Name == "Customers" && (memberName == "email" || memberName == "firstname" || memberName == "lastname"))
        {
          // These customer fields are required and non-null on create.
          field.Nullable = false;
          field.Required = true;
        }
        else if (mdObject.Name == "Customers" && (memberName == "password"))
        {
          // Taking this branch skips the insert/update type lookup in the final branch; the field
          // is also excluded from filtering.
          field.ApiName = "password";
          field.Filterable = false;
        }
        else if (mdObject.Name == "CustomerAddresses" && (memberName == "city" || memberName == "country_id"
          || memberName == "firstname" || memberName == "lastname" || memberName == "postcode"
          || memberName == "street" || memberName == "telephone"))
        {
          // The listed address fields are required and non-null.
          field.Nullable = false;
          field.Required = true;
        }
        else
        {
          // Fields holding arrays of strings cannot be used as filters.
          if (memberType == MagentoNativeType.ArrayOfString)
          {
            field.Filterable = false;
          }
          // A field is createable when the insert type has a member with the same original API
          // name. Updateable copies that value and is then replaced by what the update type says;
          // for the writable objects both type names are the same, so the two flags match. The
          // indexer throws KeyNotFoundException if the type name is missing.
          if (!string.IsNullOrEmpty(mdObject.InsertWsldName))
          {
            var insertType = (WsdlComplexType)MagentoWsdl.Metadata.Types[mdObject.InsertWsldName];
            field.Createable = insertType.Members.Any(m => m.Key == member.Name);
            field.Updateable = field.Createable;
          }
          if (!string.IsNullOrEmpty(mdObject.UpdateWsldName))
          {
            var updateType = (WsdlComplexType)MagentoWsdl.Metadata.Types[mdObject.UpdateWsldName];
            field.Updateable = updateType.Members.Any(m => m.Key == member.Name);
          }
        }
      }
    }

    /// <summary>
    /// Applies fixed enum value tables by object name and API name: custom_design and page_layout
    /// on Categories, and custom_design, type, status and visibility on Products. For a match it
    /// sets the Enum native type, the Enum flag and a value list with exactly one default, then
    /// returns true so the caller skips its own type rules. For any other field it returns false
    /// and leaves the field untouched.
    /// </summary>
    private bool IsEnumFieldInit(MetadataObject mdObject, MagentoMetadataField mdField)
    {
      if (mdObject.Name == "Categories")
      {
        switch (mdField.ApiName)
        {
          // Design themes use the same six values as the Products custom_design table below, with
          // base/default as the default.
          case "custom_design":
            mdField.NativeType = (int)MagentoNativeType.Enum;
            mdField.Enum = true;
            mdField.EnumValues = new MetadataEnumValue[6]{
          new MetadataEnumValue() { Name = "base/default", Value = "base/default", IsDefault = true },
          new MetadataEnumValue() { Name = "default/blank", Value = "default/blank" },
          new MetadataEnumValue() { Name = "default/default", Value = "default/default" },
          new MetadataEnumValue() { Name = "default/iphone", Value = "default/iphone" },
          new MetadataEnumValue() { Name = "default/modern", Value = "default/modern" },
          new MetadataEnumValue() { Name = "rwd/default", Value = "rwd/default" }
            };
            return true;

          // Name is the display label and Value the stored string; None is the default.
          case "page_layout":
            mdField.NativeType = (int)MagentoNativeType.Enum;
            mdField.Enum = true;
            mdField.EnumValues = new MetadataEnumValue[6]{
          new MetadataEnumValue() { Name = "None", Value = "", IsDefault = true },
          new MetadataEnumValue() { Name = "Empty", Value = "empty" },
          new MetadataEnumValue() { Name = "OneColumn", Value = "one_column" },
          new MetadataEnumValue() { Name = "TwoColumnsLeft", Value = "two_columns_left" },
          new MetadataEnumValue() { Name = "TwoColumnsRight", Value = "two_columns_right" },
          new MetadataEnumValue() { Name = "ThreeColumns", Value = "three_columns" }
            };
            return true;
        }
      }

      if (mdObject.Name == "Products")
      {
        switch (mdField.ApiName)
        {
          case "custom_design":
            mdField.NativeType = (int)MagentoNativeType.Enum;
            mdField.Enum = true;
            mdField.EnumValues = new MetadataEnumValue[6]{
          new MetadataEnumValue() { Name = "base/default", Value = "base/default", IsDefault = true },
          new MetadataEnumValue() { Name = "default/blank", Value = "default/blank" },
          new MetadataEnumValue() { Name = "default/default", Value = "default/default" },
          new MetadataEnumValue() { Name = "default/iphone", Value = "default/iphone" },
          new MetadataEnumValue() { Name = "default/modern", Value = "default/modern" },
          new MetadataEnumValue() { Name = "rwd/default", Value = "rwd/default" }
            };
            return true;

          // Product types are stored as lowercase strings, with simple as the default.
          case "type":
            mdField.NativeType = (int)MagentoNativeType.Enum;
            mdField.Enum = true;
            mdField.EnumValues = new MetadataEnumValue[6]{
          new MetadataEnumValue() { Name = "Simple", Value = "simple", IsDefault = true },
          new MetadataEnumValue() { Name = "Grouped", Value = "grouped" },
          new MetadataEnumValue() { Name = "Configurable", Value = "configurable" },
          new MetadataEnumValue() { Name = "Virtual", Value = "virtual" },
          new MetadataEnumValue() { Name = "Bundle", Value = "bundle" },
          new MetadataEnumValue() { Name = "Downloadable", Value = "downloadable" }
            };
            return true;

          // Stored as the strings 1 and 2; Enabled, with value 1, is the default.
          case "status":
            mdField.NativeType = (int)MagentoNativeType.Enum;
            mdField.Enum = true;
            mdField.EnumValues = new MetadataEnumValue[2]{
          new MetadataEnumValue() { Name = "Enabled", Value = "1", IsDefault = true },
          new MetadataEnumValue() { Name = "Disabled", Value = "2" }
            };
            return true;

          // Four visibility codes stored as the strings 1 to 4; 4, Catalog,Search, is the default.
          case "visibility":
            mdField.NativeType = (int)MagentoNativeType.Enum;
            mdField.Enum = true;
            mdField.EnumValues = new MetadataEnumValue[4]{
          new MetadataEnumValue() { Name = "Not Visible Individually", Value = "1"  },
          new MetadataEnumValue() { Name = "Catalog", Value = "2"  },
          new MetadataEnumValue() { Name = "Search", Value = "3"  },
          new MetadataEnumValue() { Name = "Catalog,Search", Value = "4", IsDefault = true  }
            };
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Links one object to others by name, choosing the case by the lowercased object name. A
    /// parent relation sits on the referencing object: its Field is the local foreign-key field
    /// found by GetField, and RelatedField is the referenced column. A child relation sits on the
    /// referenced object: its Field is the object's single primary field, and Single throws
    /// InvalidOperationException if there is none or more than one. Most links appear from both
    /// ends; relation names join the two object names, with Shipping_ or Billing_ added where two
    /// links join the same pair.
    /// </summary>
    private void ProcessRelations(MetadataObject mdObject)
    {
      switch (mdObject.Name.ToLowerInvariant())
      {
        case "customers":
          {
            // GetObject supplies the related object's name. The link runs from group_id here to
            // customer_group_id in CustomerGroups.
            IMetadataObject relatedObject = GetObject("CustomerGroups");
            //к кому идем
            MetadataRelation relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            //откуда идем
            relation.Field = mdObject.GetField("group_id");
            
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "customer_group_id";

            // Child relations start at the customer's primary field and end at customer_id in the
            // child object.
            relation = mdObject.AddChildRelation(mdObject.Name + "_CustomerAddresses");
            //откуда
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            //куда
            relation.RelatedObject = "CustomerAddresses";
            relation.RelatedField = "customer_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrders");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrders";
            relation.RelatedField = "customer_id";
            break;
          }
        case "customergroups":
          {
            // Mirrors the parent relations that Customers, through group_id, and SalesOrders,
            // through customer_group_id, declare toward this object.
            MetadataRelation relation = mdObject.AddChildRelation(mdObject.Name + "_Customers");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "Customers";
            relation.RelatedField = "group_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrders");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrders";
            relation.RelatedField = "customer_group_id";
            break;
          }
        case "customeraddresses":
          {
            // Address rows point to their customer, country and region; the customer_id field used
            // here is the one LoadObject adds.
            IMetadataObject relatedObject = GetObject("Customers");
            MetadataRelation relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("customer_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "customer_id";

            relatedObject = GetObject("Countries");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("country_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "country_id";

            relatedObject = GetObject("Regions");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("region_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "region_id";
            break;
          }
        #region catalog

        case "products":
          {
            // Each product-bearing object is reached from the product's primary field through its
            // product_id column.
            MetadataRelation relation = mdObject.AddChildRelation(mdObject.Name + "_ProductImages");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "ProductImages";
            relation.RelatedField = "product_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_InventoryStockItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "InventoryStockItems";
            relation.RelatedField = "product_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderItems";
            relation.RelatedField = "product_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderInvoiceItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderInvoiceItems";
            relation.RelatedField = "product_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderCreditMemoItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderCreditMemoItems";
            relation.RelatedField = "product_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderShipmentItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderShipmentItems";
            relation.RelatedField = "product_id";
            break;
          }
        case "productimages":
          {
            // Mirrors the Products child relation for images, using the product_id field that
            // LoadObject adds.
            IMetadataObject relatedObject = GetObject("Products");
            MetadataRelation relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("product_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "product_id";
            break;
          }
        case "inventorystockitems":
          {
            // Mirrors the Products child relation for stock items. Only GetField is used, so this
            // object needs no primary field.
            IMetadataObject relatedObject = GetObject("Products");
            MetadataRelation relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("product_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "product_id";
            break;
          }
        case "productattributesets":
          {
            // Child link to ProductAttributes.set_id, the field LoadObject adds as primary there.
            MetadataRelation relation = mdObject.AddChildRelation(mdObject.Name + "_ProductAttributes");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "ProductAttributes";
            relation.RelatedField = "set_id";
            break;
          }
        case "productattributes":
          {
            MetadataRelation relation;

            // Uses GetField rather than the primary search, because set_id is one of this object's
            // key fields.
            IMetadataObject relatedObject = GetObject("ProductAttributeSets");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("set_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "set_id";
            break;
          }
        #endregion
        case "countries":
          {
            MetadataRelation relation;

            // Two of these links go to SalesOrders; they differ by Shipping_ and Billing_ in the
            // name and by the flattened address field each targets.
            relation = mdObject.AddChildRelation(mdObject.Name + "_Regions");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "Regions";
            relation.RelatedField = "country_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_CustomerAddresses");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "CustomerAddresses";
            relation.RelatedField = "country_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_Shipping_SalesOrders");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrders";
            relation.RelatedField = "shipping_address_country_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_Billing_SalesOrders");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrders";
            relation.RelatedField = "billing_address_country_id";
            break;
          }
        case "regions":
          {
            MetadataRelation relation;

            // Regions point to Countries through the country_id field that LoadObject adds.
            // Addresses and both order address region fields point back here.
            IMetadataObject relatedObject = GetObject("Countries");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("country_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "country_id";
            
            relation = mdObject.AddChildRelation(mdObject.Name + "_CustomerAddresses");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "CustomerAddresses";
            relation.RelatedField = "region_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_Shipping_SalesOrders");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrders";
            relation.RelatedField = "shipping_address_region_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_Billing_SalesOrders");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrders";
            relation.RelatedField = "billing_address_region_id";
            break;
          }
        #region catalog
        case "categories":
          {
            MetadataRelation relation;

            // Self-reference: a category's parent_id points to another category's category_id, and
            // the child side leads from category_id to parent_id.
            IMetadataObject relatedObject = GetObject("Categories");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("parent_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "category_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_Categories");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "Categories";
            relation.RelatedField = "parent_id";
            break;
          }
        #endregion
        case "salesorders":
          {
            MetadataRelation relation;

            // Orders point to their customer and customer group and, for each of the shipping and
            // billing addresses, to a country and a region through the flattened address fields.
            IMetadataObject relatedObject = GetObject("Customers");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("customer_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "customer_id";

            relatedObject = GetObject("CustomerGroups");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("customer_group_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "customer_group_id";

            relatedObject = GetObject("Countries");
            relation = mdObject.AddParentRelation(mdObject.Name + "_Shipping_" + relatedObject.Name);
            relation.Field = mdObject.GetField("shipping_address_country_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "country_id";

            relatedObject = GetObject("Regions");
            relation = mdObject.AddParentRelation(mdObject.Name + "_Shipping_" + relatedObject.Name);
            relation.Field = mdObject.GetField("shipping_address_region_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "region_id";

            relatedObject = GetObject("Countries");
            relation = mdObject.AddParentRelation(mdObject.Name + "_Billing_" + relatedObject.Name);
            relation.Field = mdObject.GetField("billing_address_country_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "country_id";

            relatedObject = GetObject("Regions");
            relation = mdObject.AddParentRelation(mdObject.Name + "_Billing_" + relatedObject.Name);
            relation.Field = mdObject.GetField("billing_address_region_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "region_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderItems";
            relation.RelatedField = "order_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderInvoices");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderInvoices";
            relation.RelatedField = "order_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderCreditMemos");
            // order_id is also this object's key name, so GetField returns the same field as the
            // primary searches around it.
            relation.Field = mdObject.GetField("order_id");
            relation.RelatedObject = "SalesOrderCreditMemos";
            relation.RelatedField = "order_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderShipments");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderShipments";
            relation.RelatedField = "order_id";
            break;
          }
        case "salesorderitems":
          {
            MetadataRelation relation;

            // Items point to their order and product, and each invoice, credit memo and shipment
            // item points back to them through order_item_id.
            IMetadataObject relatedObject = GetObject("SalesOrders");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("order_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "order_id";

            relatedObject = GetObject("Products");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("product_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "product_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderInvoiceItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderInvoiceItems";
            relation.RelatedField = "order_item_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderCreditMemoItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderCreditMemoItems";
            relation.RelatedField = "order_item_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderShipmentItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderShipmentItems";
            relation.RelatedField = "order_item_id";

            break;
          }
        case "salesorderinvoices":
          {
            MetadataRelation relation;

            // The invoice_id field used for the credit memo link is this object's key.
            IMetadataObject relatedObject = GetObject("SalesOrders");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("order_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "order_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderInvoiceItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderInvoiceItems";
            relation.RelatedField = "invoice_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderCreditMemos");
            relation.Field = mdObject.GetField("invoice_id");
            relation.RelatedObject = "SalesOrderCreditMemos";
            relation.RelatedField = "invoice_id";
            break;
          }
        case "salesorderinvoiceitems":
          {
            MetadataRelation relation;

            // The invoice_id used here is the item's parent_id, renamed in ProcessEntityMembers.
            IMetadataObject relatedObject = GetObject("SalesOrderItems");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("order_item_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "item_id";

            relatedObject = GetObject("SalesOrderInvoices");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("invoice_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "invoice_id";

            relatedObject = GetObject("Products");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("product_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "product_id";
            break;
          }
        case "salesordercreditmemos":
          {
            MetadataRelation relation;

            // Credit memos point to both their order and their invoice, and their items link back
            // through creditmemo_id.
            IMetadataObject relatedObject = GetObject("SalesOrders");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("order_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "order_id";

            relatedObject = GetObject("SalesOrderInvoices");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("invoice_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "invoice_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderCreditMemoItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderCreditMemoItems";
            relation.RelatedField = "creditmemo_id";
            break;
          }
        case "salesordercreditmemoitems":
          {
            MetadataRelation relation;

            // Follows the same three-parent pattern as invoice items, with creditmemo_id renamed
            // from parent_id.
            IMetadataObject relatedObject = GetObject("SalesOrderItems");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("order_item_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "item_id";

            relatedObject = GetObject("Products");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("product_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "product_id";

            relatedObject = GetObject("SalesOrderCreditMemos");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("creditmemo_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "creditmemo_id";
            break;
          }
        case "salesordershipments":
          {
            MetadataRelation relation;

            // Shipments point to their order, and their items link back through shipment_id, which
            // is renamed from parent_id.
            IMetadataObject relatedObject = GetObject("SalesOrders");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("order_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "order_id";

            relation = mdObject.AddChildRelation(mdObject.Name + "_SalesOrderShipmentItems");
            relation.Field = mdObject.Fields.Single(f => f.Primary);
            relation.RelatedObject = "SalesOrderShipmentItems";
            relation.RelatedField = "shipment_id";
            break;
          }
        case "salesordershipmentitems":
          {
            MetadataRelation relation;

            // Shipment items point to the order item, the product and the shipment.
            IMetadataObject relatedObject = GetObject("SalesOrderItems");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("order_item_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "item_id";

            relatedObject = GetObject("Products");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("product_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "product_id";

            relatedObject = GetObject("SalesOrderShipments");
            relation = mdObject.AddParentRelation(mdObject.Name + "_" + relatedObject.Name);
            relation.Field = mdObject.GetField("shipment_id");
            relation.RelatedObject = relatedObject.Name;
            relation.RelatedField = "shipment_id";
            break;
          }
      }
    }

    /// <summary>
    /// Maps native types to DbType. String, Enum and ArrayOfString all become DbType.String, which
    /// is why enum fields also receive a string length. Any other native type throws
    /// NotSupportedException naming the type.
    /// </summary>
    private static DbType NativeTypeToDbType(MagentoNativeType type)
    {
      switch (type)
      {
        case MagentoNativeType.Int: return DbType.Int32;
        case MagentoNativeType.Boolean: return DbType.Boolean;
        case MagentoNativeType.Double: return DbType.Double;
        case MagentoNativeType.Decimal: return DbType.Decimal;
        case MagentoNativeType.DateTime: return DbType.DateTime;
        case MagentoNativeType.Date: return DbType.Date;
        case MagentoNativeType.String:
        case MagentoNativeType.Enum:
        case MagentoNativeType.ArrayOfString: return DbType.String;
        default: throw new NotSupportedException(type.ToString());
      }
    }

    /// <summary>
    /// Set once, by the constructor.
    /// </summary>
    private MagentoService service;
  }
}

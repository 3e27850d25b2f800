/*
 * Builds one shared set of table definitions, each mapping a remote resource path such as orders
 * or blog/posts to named, typed columns, and exposes it through the static Instance. The
 * constructor fills a private upper-cased dictionary with three element tables used by array
 * columns. PopulateObjects runs one Create_ method per catalog table; each gets its table from
 * GetTable and describes columns through CreateKey_Id and the CreateColumn overloads. Those
 * helpers derive the column flags, DbType, scale and length from a few booleans and the native
 * type, and they record any referenced table only as a name string. PopulateObject later resolves
 * those names for one table at a time. AddConstraints adds the references that table makes, and
 * AddNavigations adds the references other tables make to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data;

namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// Sealed with a private constructor, and the only construction in this code is the static
  /// Instance at the end, so every table and column definition below lives in that one object.
  /// </summary>
  internal sealed class Metadata : SchemaObjectCache
  {
    /// <summary>
    /// Keyed by the upper-cased table name, so GetObject and ContainsObject ignore case. It holds
    /// Item, Condition and SkuOption from the constructor, none of which comes through GetTable,
    /// plus OrderProductOptions once Create_OrderProductOptions has run.
    /// </summary>
    private readonly Dictionary<string, BigcommerceTable> mRedirectTables;

    /// <summary>
    /// Passes null to the base constructor. The dictionary is created first because the three
    /// Create_ calls after it add to it with Dictionary.Add, which throws on a repeated key. Only
    /// Instance calls this constructor, so each key is added once.
    /// </summary>
    private Metadata() : base(null)
    {
      mRedirectTables = new Dictionary<string, BigcommerceTable>();
      // These three tables are built here, before any catalog table, and their names are the
      // ResourcePath values of the OrderShipments Items, ProductRules Conditions and ProductSkus
      // Options array columns.
      Create_Item();
      Create_Condition();
      Create_SkuOption();
    }
    
    /// <summary>
    /// Returns a table registered in mRedirectTables by a name that ignores case: "skuoption" and
    /// "SkuOption" both become SKUOPTION and return the same table. Catalog tables built only by
    /// PopulateObjects are not found here unless they are also registered, as OrderProductOptions
    /// is.
    /// </summary>
    public BigcommerceTable GetObject(string objectName)
    {
      BigcommerceTable obj;
      // A null name and an empty string both raise ArgumentNullException, so an empty key never
      // reaches the dictionary.
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");
      // An unknown name throws InvalidOperationException instead of returning null. Callers that
      // expect a name to be missing should test it with ContainsObject first.
      if (!mRedirectTables.TryGetValue(objectName.ToUpper(), out obj))
        throw new InvalidOperationException(string.Format("Virtual Object '{0}' does not exist.", objectName));
      return obj;
    }
    
    /// <summary>
    /// Applies the same checks and the same upper-casing as GetObject but reports a missing name as
    /// false instead of throwing. A null or empty name still throws ArgumentNullException.
    /// </summary>
    public bool ContainsObject(string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");
      return mRedirectTables.ContainsKey(objectName.ToUpper());
    }

    /// <summary>
    /// Supplies a BigcommerceTable bound to this catalog. Create_Item, Create_Condition and
    /// Create_SkuOption call it directly instead of going through GetTable, and each of them sets
    /// Name itself.
    /// </summary>
    protected override EntityDefinition CreateDefinition()
    {
      return new BigcommerceTable(this);
    }

    /// <summary>
    /// Casts the object returned by the base AddObject. The cast needs that object to be a
    /// BigcommerceTable, the type CreateDefinition builds; any other EntityDefinition would raise
    /// InvalidCastException. Every Create_ method called from PopulateObjects begins with this
    /// call.
    /// </summary>
    internal BigcommerceTable GetTable(string objectName)
    {
      return (BigcommerceTable)AddObject(objectName);
    }

    /// <summary>
    /// Defines every catalog table by name. References between tables are held as name strings
    /// until AddConstraints and AddNavigations look them up, so a method may name a table defined
    /// later in this list. For example, Create_OrderProducts refers to OrderShippingAddresses,
    /// which is defined two calls later. Create_OrderProductOptions also writes into
    /// mRedirectTables, so this method changes state outside the catalog as well.
    /// </summary>
    protected override void PopulateObjects()
    {
      Create_BlogPosts();
      Create_BlogTags();
      Create_Redirects();
      Create_Customers();
      Create_CustomerCustomFields();
      Create_CustomerAddresses();
      Create_CustomerAddressCustomFields();
      Create_CustomerGroups();
      Create_Countries();
      Create_States();
      Create_Coupons();
      Create_GiftCertificates();
      Create_Orders();
      Create_OrderCoupons();
      Create_OrderMessages();
      Create_OrderProducts();
      Create_OrderProductOptions();
      Create_OrderShippingAddresses();
      Create_OrderStatuses();
      Create_OrderTaxes();
      Create_OrderShipments();
      Create_PaymentMethods();
      Create_Products();
      Create_Brands();
      Create_ProductsBulkPricingRules();
      Create_Categories();
      Create_ProductConfigurableFields();
      Create_ProductCustomFields();
      Create_ProductGoogleProductSearch();
      Create_Options();
      Create_OptionSets();
      Create_OptionSetsOptions();
      Create_OptionValues();
      Create_ProductImages();
      Create_ProductOptions();
      Create_ProductReviews();
      Create_ProductRules();
      Create_ProductVideos();
      Create_ProductSkus();
      Create_ShippingMethods();
      Create_ShippingZones();
      Create_Store();
      Create_TaxClasses();
      Create_DiscountRules();
      Create_Locations();
    }

    /// <summary>
    /// Works on one table, despite the plural parameter name. AddConstraints first records the
    /// tables this one references, then AddNavigations records the other catalog tables whose
    /// columns reference this one. Both read the other tables from this catalog by name.
    /// </summary>
    protected override void PopulateObject(EntityDefinition tables)
    {
      AddConstraints(this, tables);
      AddNavigations(this, tables);
    }
    
    /// <summary>
    /// Maps the blog/posts path. Title and Body pass setNull true, which makes them filterable and
    /// sets IsAutoIncrement. Url, IsPublished and PublishedDate pass filterable true, so each gets
    /// a Products parameter under its own native name, such as url.
    /// </summary>
    private void Create_BlogPosts()
    {
      // Blog Posts
      BigcommerceTable dbTable = GetTable("BlogPosts");
      dbTable.SetSchemaName("blog/posts");
      // Every call in this file passes true for autoGenKey, so the Id column is always searchable
      // and always carries a Products parameter named id. The second flag is false here, so no
      // min_id or max_id entries are added.
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Title", "title", NativeType.String, false, true);
      // Uses the 8-argument overload with filterable true and enableLoadMode false. The result is
      // IsSearchable true, IsFilterable true, IsIndexed true because the column is a String, and
      // Length 2000 because no size is given.
      CreateColumn(dbTable, "Url", "url", NativeType.String, false, false, true, false);
      CreateColumn(dbTable, "PreviewUrl", "preview_url", NativeType.String, true, false);
      // A Text column with no size gets Length 16777216 from CreateColumn, where a String column
      // gets 2000.
      CreateColumn(dbTable, "Body", "body", NativeType.Text, false, true);
      CreateColumn(dbTable, "IsPublished", "is_published", NativeType.Boolean, false, false, true, false);
      CreateColumn(dbTable, "PublishedDate", "published_date", NativeType.DateTime, false, false, true, false);
      CreateColumn(dbTable, "MetaDescription", "meta_description", NativeType.String, false, false);
      CreateColumn(dbTable, "MetaKeywords", "meta_keywords", NativeType.String, false, false);
      CreateColumn(dbTable, "Author", "author", NativeType.String, false, false);
      CreateColumn(dbTable, "ThumbnailPath", "thumbnail_path", NativeType.String, false, false);
    }
    
    /// <summary>
    /// A read-only table with no Id key, because CreateKey_Id is never called for it.
    /// AddConstraints therefore finds no reference columns here, and nothing elsewhere names
    /// BlogTags as a foreign table.
    /// </summary>
    private void Create_BlogTags()
    {
      // Blog Tags
      BigcommerceTable dbTable = GetTable("BlogTags");
      dbTable.SetSchemaName("blog/tags");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateColumn(dbTable, "Tag", "tag", NativeType.String, false, false);
      // CreateColumn sets IsIndexed false for Array because Array is neither String nor Text. The
      // next line turns it back on, and the same pattern recurs for other non-string columns
      // below.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "PostIds", "post_ids", NativeType.Array, false, false);
      dbColumn.IsIndexed = true;
    }
    
    private void Create_Redirects()
    {
      // Redirects
      BigcommerceTable dbTable = GetTable("Redirects");
      // Redirects keeps inserts, updates and deletes at whatever the table starts with, since none
      // of those flags is set here.
      dbTable.SetSchemaName("redirects");
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Path", "path", NativeType.String, false, true);
      // The native name is dotted, so CreateColumn splits it at the first dot: forward.type gives
      // StoreHash type and ClientSecret forward. Forward_Ref splits the same way into ref and
      // forward.
      CreateColumn(dbTable, "Forward_Type", "forward.type", NativeType.String, false, true);
      CreateColumn(dbTable, "Forward_Ref", "forward.ref", NativeType.String, false, true);
      // With readOnly true and setNull false, both IsUpdatable and IsFilterable come out false.
      // Because the column is a String it takes the indexed branch, which leaves IsForeignKey as
      // GetColumn returned it.
      CreateColumn(dbTable, "Url", "url", NativeType.String, true, false);
    }
    
    /// <summary>
    /// Customers passes enableLoadMode true to CreateKey_Id, which adds min_id and max_id
    /// parameters to the key. Most name and contact columns are filterable with the Products
    /// parameter, and CustomerGroupId is the one column here that names a foreign table.
    /// </summary>
    private void Create_Customers()
    {
      // Customers
      BigcommerceTable dbTable = GetTable("Customers");
      dbTable.SetSchemaName("customers");
      CreateKey_Id(dbTable, true, true);
      CreateColumn(dbTable, "Company", "company", NativeType.String, false, false, true, false);
      CreateColumn(dbTable, "FirstName", "first_name", NativeType.String, false, true, true, false);
      CreateColumn(dbTable, "LastName", "last_name", NativeType.String, false, true, true, false);
      // The seventh and eighth arguments are bools, which selects the filterable/enableLoadMode
      // overload, so 73 lands in size. Length becomes 73 instead of the 2000 default; Phone gets
      // 50 the same way.
      CreateColumn(dbTable, "Email", "email", NativeType.String, false, true, true, false, 73);
      CreateColumn(dbTable, "Phone", "phone", NativeType.String, false, false, true, false, 50);
      // With filterable false and enableLoadMode true, IsSearchable is true through load mode
      // alone. Only the Options parameter min_date_created and the Customers parameter
      // max_date_created are added, with no Products entry.
      CreateColumn(dbTable, "DateCreated", "date_created", NativeType.DateTime, true, false, false, true);
      CreateColumn(dbTable, "DateModified", "date_modified", NativeType.DateTime, true, false);
      CreateColumn(dbTable, "StoreCredit", "store_credit", NativeType.Decimal, false, false, true, false);
      CreateColumn(dbTable, "RegistrationIpAddress", "registration_ip_address", NativeType.String, false, false);
      // verifyFilter true sets ForceRefresh, IsIndexed and IsForeignKey whatever the type.
      // AccessToken CustomerGroups later becomes a relation that AddConstraints names from the
      // looked-up table, e.g. Customers_CustomerGroups.
      CreateColumn(dbTable, "CustomerGroupId", "customer_group_id", NativeType.Integer, false, false, true, false, "CustomerGroups", true);
      CreateColumn(dbTable, "Notes", "notes", NativeType.Text, false, false);
      CreateColumn(dbTable, "TaxExemptCategory", "tax_exempt_category", NativeType.String, false, false);
      // The array's ResourcePath names the CustomerCustomFields catalog table. readOnly true
      // leaves it non-updatable, and IsIndexed is switched back on after CreateColumn cleared it.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "CustomFields", "form_fields", NativeType.Array, true, false);
      dbColumn.ResourcePath = "CustomerCustomFields";
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "ResetPassOnLogin", "reset_pass_on_login", NativeType.Boolean, true, false);
      CreateColumn(dbTable, "AcceptsMarketing", "accepts_marketing", NativeType.Boolean, true, false);
    }
    
    /// <summary>
    /// A read-only child of customers served from form_fields, with uncompiled query text. Its Id
    /// is changed from the integer key CreateKey_Id builds into a 255-character string with ordinal
    /// 1. CustomerAddressCustomFields and ProductVideos receive the same three overrides.
    /// </summary>
    private void Create_CustomerCustomFields()
    {
      // Customer Custom Fields
      BigcommerceTable dbTable = GetTable("CustomerCustomFields");
      dbTable.SetSchemaName("form_fields");
      dbTable.SetAliasName("customers");
      dbTable.SetQueryText("form_fields");
      dbTable.SetCompiled(false);
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      // CreateKey_Id sets Ordinal 4 and DbType Int32. These lines replace both and set Length 255,
      // while IsPrimaryKey, IsUnique and the id parameter stay in place.
      BigcommerceRequestOptions dbColumn0 = CreateKey_Id(dbTable, true, false);
      dbColumn0.Ordinal = 1;
      dbColumn0.DbType = GetDbType(NativeType.String);
      dbColumn0.Length = 255;
      // readOnly true with setNull true gives IsFilterable = !true || true = true and
      // IsAutoIncrement true. Because Integer takes the non-string branch, IsForeignKey =
      // !IsAutoIncrement = false, yet AccessToken still names Customers, so AddConstraints adds a
      // relation for the column.
      dbColumn0 = CreateColumn(dbTable, "CustomerId", "customer_id", NativeType.Integer, true, true, true, false, "Customers");
      dbColumn0.SkipValidation = true;
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, true);
      CreateColumn(dbTable, "Value", "value", NativeType.String, false, true);
    }    
    
    /// <summary>
    /// A child of customers that keeps writes enabled, unlike the custom-field tables. AddressType
    /// is an Enum with no raw value list, so it gets Length 2000 but no Columns entries and no
    /// IsIdentity. The CustomFields array leads to CustomerAddressCustomFields through
    /// ResourcePath.
    /// </summary>
    private void Create_CustomerAddresses()
    {
      // Customer Addresses
      BigcommerceTable dbTable = GetTable("CustomerAddresses");
      dbTable.SetSchemaName("addresses");
      dbTable.SetAliasName("customers");
      CreateKey_Id(dbTable, true, false);
      // CustomerId is writable and passes setNull true, so it is filterable and searchable with a
      // Products parameter customer_id. Its IsForeignKey comes out false because IsAutoIncrement
      // is true.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "CustomerId", "customer_id", NativeType.Integer, false, true, true, false, "Customers");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "FirstName", "first_name", NativeType.String, false, true);
      CreateColumn(dbTable, "LastName", "last_name", NativeType.String, false, true);
      CreateColumn(dbTable, "Company", "company", NativeType.String, false, false);
      CreateColumn(dbTable, "Street1", "street_1", NativeType.String, false, true);
      CreateColumn(dbTable, "Street2", "street_2", NativeType.String, false, false);
      CreateColumn(dbTable, "City", "city", NativeType.String, false, true);
      CreateColumn(dbTable, "State", "state", NativeType.String, false, true);
      CreateColumn(dbTable, "Zip", "zip", NativeType.String, false, true);
      CreateColumn(dbTable, "Country", "country", NativeType.String, false, true);
      CreateColumn(dbTable, "CountryIso2", "country_iso2", NativeType.String, true, false);
      CreateColumn(dbTable, "Phone", "phone", NativeType.String, false, true);
      CreateColumn(dbTable, "AddressType", "address_type", NativeType.Enum, false, false);
      dbColumn = CreateColumn(dbTable, "CustomFields", "form_fields", NativeType.Array, true, false);
      dbColumn.ResourcePath = "CustomerAddressCustomFields";
      dbColumn.IsIndexed = true;
    }
    
    /// <summary>
    /// Same shape as CustomerCustomFields one level deeper. Its alias is the table name
    /// CustomerAddresses rather than a lower-case path, and it carries two references,
    /// CustomerAddressId and CustomerId, so AddConstraints adds two relations for it.
    /// </summary>
    private void Create_CustomerAddressCustomFields()
    {
      // Customer Address Custom Fields
      BigcommerceTable dbTable = GetTable("CustomerAddressCustomFields");
      dbTable.SetSchemaName("form_fields");
      dbTable.SetAliasName("CustomerAddresses");
      dbTable.SetQueryText("form_fields");
      dbTable.SetCompiled(false);
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      BigcommerceRequestOptions dbColumn0 = CreateKey_Id(dbTable, true, false);
      dbColumn0.Ordinal = 1;
      dbColumn0.DbType = GetDbType(NativeType.String);
      dbColumn0.Length = 255;
      dbColumn0 = CreateColumn(dbTable, "CustomerAddressId", "customer_address_id", NativeType.Integer, true, true, true, false, "CustomerAddresses");
      dbColumn0.SkipValidation = true;
      // readOnly true with setNull false makes this column neither filterable nor updatable.
      // filterable true still makes it searchable with a Products parameter customer_id, and
      // IsForeignKey comes out true.
      dbColumn0 = CreateColumn(dbTable, "CustomerId", "customer_id", NativeType.Integer, true, false, true, false, "Customers");
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, true);
      CreateColumn(dbTable, "Value", "value", NativeType.String, false, true);
    }    
    
    private void Create_CustomerGroups()
    {
      // Customer Groups
      BigcommerceTable dbTable = GetTable("CustomerGroups");
      dbTable.SetSchemaName("customer_groups");
      CreateKey_Id(dbTable, true, false);
      // Name is unique and filterable; IsDefault is filterable but not indexed, being a Boolean.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "Name", "name", NativeType.String, false, true, true, false);
      dbColumn.IsUnique = true;
      CreateColumn(dbTable, "IsDefault", "is_default", NativeType.Boolean, false, false, true, false);
      // The dotted name category_access.type splits into StoreHash type and ClientSecret
      // category_access. The raw list gives three Columns entries, all, specific and none, each
      // with equal Name and Value, and marks the column IsIdentity.
      dbColumn = CreateColumn(dbTable, "CategoryAccess_Type", "category_access.type", NativeType.Enum, false, false);
      SetRawStringTypeInfos(dbColumn, "all,specific,none");
      dbColumn = CreateColumn(dbTable, "CategoryAccess_Categories", "category_access.categories", NativeType.Array, false, false);
      dbColumn.IsIndexed = true;
      // ResourcePath ties this array to the DiscountRules catalog table defined near the end of
      // PopulateObjects.
      dbColumn = CreateColumn(dbTable, "DiscountRules", "discount_rules", NativeType.Array, false, false);
      dbColumn.ResourcePath = "DiscountRules";
      dbColumn.IsIndexed = true;
    }
    
    /// <summary>
    /// A read-only lookup with an Id key. Its three text columns are filterable, so each gets a
    /// Products parameter under its native name. States.CountryId refers to this table.
    /// </summary>
    private void Create_Countries()
    {
      // Countries
      BigcommerceTable dbTable = GetTable("Countries");
      dbTable.SetSchemaName("countries");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Country", "country", NativeType.String, false, false, true, false);
      CreateColumn(dbTable, "CountryIso2", "country_iso2", NativeType.String, false, false, true, false);
      CreateColumn(dbTable, "CountryIso3", "country_iso3", NativeType.String, false, false, true, false);
    }
    
    private void Create_States()
    {
      // States
      BigcommerceTable dbTable = GetTable("States");
      dbTable.SetSchemaName("states");
      dbTable.SetAliasName("countries");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "State", "state", NativeType.String, false, false, true, false);
      CreateColumn(dbTable, "StateAbbreviation", "state_abbreviation", NativeType.String, false, false, true, false);
      // Uses the foreignTable overload with readOnly and setNull both false. The column is
      // filterable and updatable but not searchable, and IsForeignKey is true.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "CountryId", "country_id", NativeType.Integer, false, false, "Countries");
      dbColumn.SkipValidation = true;
    }
    
    /// <summary>
    /// Coupon definitions with a load-mode Id. Name and Code are unique, with lengths 100 and 50.
    /// Type carries five raw enum values, and Expires and ShippingMethods are non-string columns
    /// marked indexed afterwards.
    /// </summary>
    private void Create_Coupons()
    {
      // Coupons
      BigcommerceTable dbTable = GetTable("Coupons");
      dbTable.SetSchemaName("coupons");
      CreateKey_Id(dbTable, true, true);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "Name", "name", NativeType.String, false, true, true, false, 100);
      dbColumn.IsUnique = true;
      dbColumn = CreateColumn(dbTable, "Type", "type", NativeType.Enum, false, true, true, false);
      SetRawStringTypeInfos(dbColumn, "per_item_discount,per_total_discount,shipping_discount,free_shipping,percentage_discount");
      CreateColumn(dbTable, "Amount", "amount", NativeType.Decimal, false, true);
      CreateColumn(dbTable, "MinPurchase", "min_purchase", NativeType.Decimal, false, false);
      // CreateColumn would leave a DateTime unindexed. IsIndexed and ForceRefresh are set here by
      // hand, which is what verifyFilter sets apart from IsForeignKey.
      dbColumn = CreateColumn(dbTable, "Expires", "expires", NativeType.DateTime, false, false);
      dbColumn.IsIndexed = true;
      dbColumn.ForceRefresh = true;
      CreateColumn(dbTable, "Enabled", "enabled", NativeType.Boolean, false, false);
      dbColumn = CreateColumn(dbTable, "Code", "code", NativeType.String, false, true, true, false, 50);
      dbColumn.IsUnique = true;
      // AppliesTo_Entity is a String column, not an Enum, yet it still gets the two-value raw
      // list, because SetRawStringTypeInfos accepts any ColumnDefinition without checking its
      // type.
      dbColumn = CreateColumn(dbTable, "AppliesTo_Entity", "applies_to.entity", NativeType.String, false, true, false, false);
      SetRawStringTypeInfos(dbColumn, "categories,products");
      // int.MaxValue reaches size through the filterable overload, so Length becomes int.MaxValue
      // and not the 16777216 Array default. CreateColumn only replaces a size of 0.
      CreateColumn(dbTable, "AppliesTo_Ids", "applies_to.ids", NativeType.Array, false, true, false, false, int.MaxValue);
      CreateColumn(dbTable, "NumUses", "num_uses", NativeType.Integer, true, false);
      CreateColumn(dbTable, "MaxUses", "max_uses", NativeType.Integer, false, false);
      CreateColumn(dbTable, "MaxUses_per_customer", "max_uses_per_customer", NativeType.Integer, false, false);
      dbColumn = CreateColumn(dbTable, "ShippingMethods", "shipping_methods", NativeType.Array, false, false);
      dbColumn.IsIndexed = true;
    }

    /// <summary>
    /// Each size constant goes to the size parameter. ToName and FromName use the 7-argument size
    /// overload, while ToEmail and FromEmail use the filterable overload with size 73.
    /// </summary>
    private void Create_GiftCertificates()
    {
      // Gift Certificates
      BigcommerceTable dbTable = GetTable("GiftCertificates");
      dbTable.SetSchemaName("gift_certificates");
      CreateKey_Id(dbTable, true, true);
      // Code is filterable, unique and limited to 20 characters. It stays updatable, since
      // readOnly is false.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "Code", "code", NativeType.String, false, false, true, false, 20);
      dbColumn.IsUnique = true;
      const int kMaxPlainTextLen = 100;
      CreateColumn(dbTable, "ToName", "to_name", NativeType.String, false, true, kMaxPlainTextLen);
      const int kMaxEmailLen = 73;
      CreateColumn(dbTable, "ToEmail", "to_email", NativeType.String, false, true, true, false, kMaxEmailLen);
      const int kMaxPlainTexLen = 100;
      CreateColumn(dbTable, "FromName", "from_name", NativeType.String, false, true, kMaxPlainTexLen);
      const int kMaxEmailbLen = 73;
      CreateColumn(dbTable, "FromEmail", "from_email", NativeType.String, false, true, true, false, kMaxEmailbLen);
      CreateColumn(dbTable, "Amount", "amount", NativeType.Decimal, false, true);
      dbColumn = CreateColumn(dbTable, "Status", "status", NativeType.Enum, false, false, true, false);
      SetRawStringTypeInfos(dbColumn, "pending,active,disabled,expired");
      CreateColumn(dbTable, "Balance", "balance", NativeType.Decimal, false, false);
      const int kMaxMessageLen = 250;
      CreateColumn(dbTable, "Message", "message", NativeType.String, false, false, kMaxMessageLen);
      // OrderId is read-only, but filterable true still makes it searchable. AddConstraints names
      // its relation from GiftCertificates and the looked-up Orders table.
      CreateColumn(dbTable, "OrderId", "order_id", NativeType.Integer, true, false, true, false, "Orders");
      const int kMaxTemplateLen = 50;
      CreateColumn(dbTable, "Template", "template", NativeType.String, true, false, kMaxTemplateLen);
      dbColumn = CreateColumn(dbTable, "CustomerId", "customer_id", NativeType.Integer, false, false, true, false, "Customers");
      dbColumn = CreateColumn(dbTable, "ExpiryDate", "expiry_date", NativeType.DateTime, false, false);
      // Both dates are DateTime columns without filter flags, so TraceRequests is the only extra
      // setting they receive.
      dbColumn.TraceRequests = true;
      dbColumn = CreateColumn(dbTable, "PurchaseDate", "purchase_date", NativeType.DateTime, false, false);
      dbColumn.TraceRequests = true;
    }
    
    /// <summary>
    /// The widest table. It has a load-mode Id, references to Customers, OrderStatuses and
    /// TaxClasses, flat billing-address columns taken from the nested billing_address object, and
    /// two array columns that point at child catalog tables.
    /// </summary>
    private void Create_Orders()
    {
      // Orders
      BigcommerceTable dbTable = GetTable("Orders");
      dbTable.SetSchemaName("orders");
      CreateKey_Id(dbTable, true, true);
      // verifyFilter true: CustomerId is indexed, refreshed and flagged IsForeignKey, and its
      // AccessToken is Customers.
      CreateColumn(dbTable, "CustomerId", "customer_id", NativeType.Integer, false, false, true, false, "Customers", true);
      CreateColumn(dbTable, "DateCreated", "date_created", NativeType.DateTime, true, false, false, true);
      CreateColumn(dbTable, "DateModified", "date_modified", NativeType.DateTime, true, false, false, true);
      // verifyFilter true with a null foreignTable. DateShipped becomes indexed with ForceRefresh
      // and IsForeignKey set, while its AccessToken is null.
      CreateColumn(dbTable, "DateShipped", "date_shipped", NativeType.DateTime, true, false, false, false, null, true);
      // StatusId names OrderStatuses. CreateColumn left it unindexed as an Integer, and the next
      // line indexes it.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "StatusId", "status_id", NativeType.Integer, false, false, true, false, "OrderStatuses");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "Status", "status", NativeType.String, true, false);
      CreateColumn(dbTable, "SubtotalExTax", "subtotal_ex_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "SubtotalIncTax", "subtotal_inc_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "SubtotalTax", "subtotal_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "BaseShippingCost", "base_shipping_cost", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "ShippingCostExTax", "shipping_cost_ex_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "ShippingCostIncTax", "shipping_cost_inc_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "ShippingCostTax", "shipping_cost_tax", NativeType.Decimal, true, false);
      // This is the first of three TaxClasses references on Orders that differ only by prefix.
      // AddConstraints strips TaxClassId from each name to keep the relation names apart;
      // ShippingCostTaxClassId yields the suffix ShippingCost.
      dbColumn = CreateColumn(dbTable, "ShippingCostTaxClassId", "shipping_cost_tax_class_id", NativeType.Integer, true, false, "TaxClasses");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "BaseHandlingCost", "base_handling_cost", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "HandlingCostExTax", "handling_cost_ex_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "HandlingCostIncTax", "handling_cost_inc_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "HandlingCostTax", "handling_cost_tax", NativeType.Decimal, true, false);
      dbColumn = CreateColumn(dbTable, "HandlingCostTaxClassId", "handling_cost_tax_class_id", NativeType.Integer, true, false, "TaxClasses");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "BaseWrappingCost", "base_wrapping_cost", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "WrappingCostExTax", "wrapping_cost_ex_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "WrappingCostIncTax", "wrapping_cost_inc_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "WrappingCostTax", "wrapping_cost_tax", NativeType.Decimal, true, false);
      dbColumn = CreateColumn(dbTable, "WrappingCostTaxClassId", "wrapping_cost_tax_class_id", NativeType.Integer, true, false, "TaxClasses");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "TotalExTax", "total_ex_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "TotalIncTax", "total_inc_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "TotalTax", "total_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "ItemsTotal", "items_total", NativeType.Integer, true, false);
      CreateColumn(dbTable, "ItemsShipped", "items_shipped", NativeType.Integer, false, false);
      CreateColumn(dbTable, "PaymentMethod", "payment_method", NativeType.String, false, false, true, false);
      CreateColumn(dbTable, "PaymentProvider_id", "payment_provider_id", NativeType.String, false, false);
      // PaymentStatus is a read-only Enum with verifyFilter and no foreign table, so it is indexed
      // and refreshed with no AccessToken.
      CreateColumn(dbTable, "PaymentStatus", "payment_status", NativeType.Enum, true, false, false, false, null, true);
      CreateColumn(dbTable, "RefundedAmount", "refunded_amount", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "OrderIsDigital", "order_is_digital", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "StoreCreditAmount", "store_credit_amount", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "GiftCertificateAmount", "gift_certificate_amount", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "IpAddress", "ip_address", NativeType.String, false, false);
      CreateColumn(dbTable, "GeoipCountry", "geoip_country", NativeType.String, false, false);
      CreateColumn(dbTable, "GeoipCountryIso2", "geoip_country_iso2", NativeType.String, false, false);
      CreateColumn(dbTable, "CurrencyId", "currency_id", NativeType.Integer, true, false);
      CreateColumn(dbTable, "CurrencyCode", "currency_code", NativeType.String, true, false);
      CreateColumn(dbTable, "CurrencyExchangeRate", "currency_exchange_rate", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "DefaultCurrencyId", "default_currency_id", NativeType.Integer, true, false);
      CreateColumn(dbTable, "DefaultCurrencyCode", "default_currency_code", NativeType.String, true, false);
      CreateColumn(dbTable, "StaffNotes", "staff_notes", NativeType.Text, false, false);
      CreateColumn(dbTable, "CustomerMessage", "customer_message", NativeType.Text, false, false);
      CreateColumn(dbTable, "DiscountAmount", "discount_amount", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "CouponDiscount", "coupon_discount", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "ShippingAddressCount", "shipping_address_count", NativeType.Integer, true, false);
      CreateColumn(dbTable, "IsDeleted", "is_deleted", NativeType.Boolean, true, false, true, false);
      CreateColumn(dbTable, "EbayOrderId", "ebay_order_id", NativeType.String, false, false);
      // The billing_address fields split into ClientSecret billing_address and StoreHash
      // first_name, city and so on. Because readOnly is false, each of them is filterable and
      // updatable.
      CreateColumn(dbTable, "BillingAddress_FirstName", "billing_address.first_name", NativeType.String, false, false);
      CreateColumn(dbTable, "BillingAddress_LastName", "billing_address.last_name", NativeType.String, false, false);
      CreateColumn(dbTable, "BillingAddress_Company", "billing_address.company", NativeType.String, false, false);
      CreateColumn(dbTable, "BillingAddress_Street1", "billing_address.street_1", NativeType.String, false, false);
      CreateColumn(dbTable, "BillingAddress_Street2", "billing_address.street_2", NativeType.String, false, false);
      CreateColumn(dbTable, "BillingAddress_City", "billing_address.city", NativeType.String, false, false);
      CreateColumn(dbTable, "BillingAddress_State", "billing_address.state", NativeType.String, false, false);
      // Zip and Country are the only billing fields that pass setNull true. Every billing field is
      // already filterable through readOnly false, so IsAutoIncrement true is their one
      // difference.
      CreateColumn(dbTable, "BillingAddress_Zip", "billing_address.zip", NativeType.String, false, true);
      CreateColumn(dbTable, "BillingAddress_Country", "billing_address.country", NativeType.String, false, true);
      CreateColumn(dbTable, "BillingAddress_CountryIso2", "billing_address.country_iso2", NativeType.String, false, false);
      CreateColumn(dbTable, "BillingAddress_Phone", "billing_address.phone", NativeType.String, false, false);
      CreateColumn(dbTable, "BillingAddress_Email", "billing_address.email", NativeType.String, false, false);
      // Products is an Array with size int.MaxValue, passed through the 7-argument size overload.
      // readOnly false made it updatable, and IsUpdatable is switched off again below while the
      // column stays filterable. UseSandbox is set on this column and on ShippingAddresses, and on
      // no other column in this file.
      dbColumn = CreateColumn(dbTable, "Products", "products", NativeType.Array, false, true, int.MaxValue);
      dbColumn.ResourcePath = "OrderProducts";
      dbColumn.IsUpdatable = false;
      dbColumn.UseSandbox = true;
      dbColumn = CreateColumn(dbTable, "ShippingAddresses", "shipping_addresses", NativeType.Array, false, false, int.MaxValue);
      dbColumn.ResourcePath = "OrderShippingAddresses";
      dbColumn.UseSandbox = true;
      CreateColumn(dbTable, "OrderSource", "order_source", NativeType.String, true, false);
      CreateColumn(dbTable, "ExternalSource", "external_source", NativeType.String, false, false);
    }
    
    /// <summary>
    /// A read-only child of orders with a load-mode Id. CouponId and OrderId use the foreignTable
    /// overload with readOnly and setNull true, which gives filterable, non-updatable columns whose
    /// IsForeignKey is false.
    /// </summary>
    private void Create_OrderCoupons()
    {
      // Order Coupons
      BigcommerceTable dbTable = GetTable("OrderCoupons");
      dbTable.SetSchemaName("coupons");
      dbTable.SetAliasName("orders");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, true);
      CreateColumn(dbTable, "CouponId", "coupon_id", NativeType.Integer, true, true, "Coupons");
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "OrderId", "order_id", NativeType.Integer, true, true, "Orders");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "Code", "code", NativeType.String, false, false);
      CreateColumn(dbTable, "Amount", "amount", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "Type", "type", NativeType.Enum, false, false);
      CreateColumn(dbTable, "Discount", "discount", NativeType.Decimal, false, false);
    }    
    
    /// <summary>
    /// A read-only child of orders. CustomerId adds a Products parameter customer_id through
    /// filterable, and DateCreated is searchable only through load mode, with min_date_created and
    /// max_date_created. Status and IsFlagged are filterable with Products parameters.
    /// </summary>
    private void Create_OrderMessages()
    {
      // Order Messages
      BigcommerceTable dbTable = GetTable("OrderMessages");
      dbTable.SetSchemaName("messages");
      dbTable.SetAliasName("orders");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, true);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "OrderId", "order_id", NativeType.Integer, true, true, "Orders");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "StaffId", "staff_id", NativeType.Integer, true, true);
      CreateColumn(dbTable, "CustomerId", "customer_id", NativeType.Integer, true, true, true, false, "Customers");
      CreateColumn(dbTable, "Type", "type", NativeType.Enum, false, false);
      CreateColumn(dbTable, "Subject", "subject", NativeType.String, false, false);
      CreateColumn(dbTable, "Message", "message", NativeType.Text, false, false);
      CreateColumn(dbTable, "Status", "status", NativeType.Enum, false, false, true, false);
      CreateColumn(dbTable, "IsFlagged", "is_flagged", NativeType.Boolean, false, false, true, false);
      CreateColumn(dbTable, "DateCreated", "date_created", NativeType.DateTime, false, false, false, true);
    }
    
    /// <summary>
    /// The line items of an order. Most columns pass readOnly true with setNull false, so they are
    /// neither updatable nor filterable. The columns indexed afterwards are non-string values that
    /// CreateColumn left unindexed.
    /// </summary>
    private void Create_OrderProducts()
    {
      // Order Products
      BigcommerceTable dbTable = GetTable("OrderProducts");
      dbTable.SetSchemaName("products");
      dbTable.SetAliasName("orders");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateKey_Id(dbTable, true, false);
      // ProductId is writable with setNull true, so it is filterable and its IsForeignKey is
      // false. Its AccessToken still yields a relation to Products in AddConstraints.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, false, true, "Products");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, false);
      CreateColumn(dbTable, "Sku", "sku", NativeType.String, false, false);
      CreateColumn(dbTable, "PriceExTax", "price_ex_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "PriceIncTax", "price_inc_tax", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "Quantity", "quantity", NativeType.Integer, false, false);
      dbColumn = CreateColumn(dbTable, "ProductOptions", "product_options", NativeType.Array, false, false);
      dbColumn.ResourcePath = "OrderProductOptions";
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "OrderId", "order_id", NativeType.Integer, true, false, "Orders");
      dbColumn.SkipValidation = true;
      // OrderShippingAddresses is defined two calls after this method. Only the name is stored
      // here, and it is looked up later.
      dbColumn = CreateColumn(dbTable, "OrderAddressId", "order_address_id", NativeType.Integer, true, false, "OrderShippingAddresses");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "Type", "type", NativeType.Enum, true, false);
      CreateColumn(dbTable, "BasePrice", "base_price", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "PriceTax", "price_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "BaseTotal", "base_total", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "TotalExTax", "total_ex_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "TotalIncTax", "total_inc_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "TotalTax", "total_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "Weight", "weight", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "BaseCostPrice", "base_cost_price", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "CostPriceIncTax", "cost_price_inc_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "CostPriceExTax", "cost_price_ex_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "CostPriceTax", "cost_price_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "IsRefunded", "is_refunded", NativeType.Boolean, true, false);
      CreateColumn(dbTable, "RefundAmount", "refund_amount", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "ReturnId", "return_id", NativeType.Integer, true, false);
      CreateColumn(dbTable, "WrappingName", "wrapping_name", NativeType.String, true, false);
      CreateColumn(dbTable, "BaseWrappingCost", "base_wrapping_cost", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "WrappingCostExTax", "wrapping_cost_ex_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "WrappingCostIncTax", "wrapping_cost_inc_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "WrappingCostTax", "wrapping_cost_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "WrappingMessage", "wrapping_message", NativeType.Text, true, false);
      CreateColumn(dbTable, "QuantityShipped", "quantity_shipped", NativeType.Integer, true, false);
      CreateColumn(dbTable, "EventName", "event_name", NativeType.String, true, false);
      CreateColumn(dbTable, "EventDate", "event_date", NativeType.DateTime, true, false, false, false, null, true);
      CreateColumn(dbTable, "FixedShippingCost", "fixed_shipping_cost", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "EbayItemId", "ebay_item_id", NativeType.String, true, false);
      CreateColumn(dbTable, "EbayTransactionId", "ebay_transaction_id", NativeType.String, true, false);
      dbColumn = CreateColumn(dbTable, "OptionSetId", "option_set_id", NativeType.Integer, true, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "ParentOrderProductId", "parent_order_product_id", NativeType.Integer, true, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "IsBundledProduct", "is_bundled_product", NativeType.Boolean, true, false);
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "BinPickingNumber", "bin_picking_number", NativeType.String, true, false);
      dbColumn = CreateColumn(dbTable, "AppliedDiscounts", "applied_discounts", NativeType.Array, false, false);
      dbColumn.IsIndexed = true;
    }
    
    /// <summary>
    /// The read-only element table for an order product's product_options array. Unlike Item,
    /// Condition and SkuOption, it also comes from GetTable, so it is both a catalog table and a
    /// GetObject target.
    /// </summary>
    private void Create_OrderProductOptions()
    {
      // Order Product Options
      BigcommerceTable dbTable = GetTable("OrderProductOptions");
      // Name is set explicitly before the dictionary key is built from it, so the key is always
      // ORDERPRODUCTOPTIONS whatever name GetTable gave the table.
      dbTable.Name = "OrderProductOptions";
      dbTable.SetSchemaName("product_options");
      dbTable.SetAliasName("OrderProducts");
      dbTable.SetQueryText("product_options");
      dbTable.SetCompiled(false);
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateKey_Id(dbTable, true, false);
      // Three references: Options, OrderProducts and ProductOptions. Only OrderProductId is
      // filterable. All three are Integer columns with setNull false, so each gets IsForeignKey
      // true and a relation from AddConstraints.
      CreateColumn(dbTable, "OptionId", "option_id", NativeType.Integer, true, false, false, false, "Options");
      CreateColumn(dbTable, "OrderProductId", "order_product_id", NativeType.Integer, true, false, true, false, "OrderProducts");
      CreateColumn(dbTable, "ProductOptionId", "product_option_id", NativeType.Integer, false, false, false, false, "ProductOptions");
      CreateColumn(dbTable, "DisplayName", "display_name", NativeType.String, true, false);
      CreateColumn(dbTable, "DisplayValue", "display_value", NativeType.String, true, false);
      CreateColumn(dbTable, "Value", "value", NativeType.String, false, false);
      CreateColumn(dbTable, "Type", "type", NativeType.String, true, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, true, false);
      CreateColumn(dbTable, "DisplayStyle", "display_style", NativeType.String, true, false);
      // OrderProductOptions is both a catalog table and an entry here, so the
      // "OrderProductOptions" ResourcePath on OrderProducts also resolves through GetObject. This
      // runs from BuildAllTables again after the catalog is cleared, so the entry is replaced.
      mRedirectTables[dbTable.Name.ToUpper()] = dbTable;
    }    
    
    /// <summary>
    /// Shipping addresses per order. The contact fields are writable strings, while the cost fields
    /// are read-only. Its two TaxClasses references are the reason AddConstraints has a separate
    /// branch for this table.
    /// </summary>
    private void Create_OrderShippingAddresses()
    {
      // Order Shipping Addresses
      BigcommerceTable dbTable = GetTable("OrderShippingAddresses");
      dbTable.SetSchemaName("shipping_addresses");
      dbTable.SetAliasName("orders");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "OrderId", "order_id", NativeType.Integer, true, true, "Orders");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "FirstName", "first_name", NativeType.String, false, false);
      CreateColumn(dbTable, "LastName", "last_name", NativeType.String, false, false);
      CreateColumn(dbTable, "Company", "company", NativeType.String, false, false);
      CreateColumn(dbTable, "Street1", "street_1", NativeType.String, false, false);
      CreateColumn(dbTable, "Street2", "street_2", NativeType.String, false, false);
      CreateColumn(dbTable, "City", "city", NativeType.String, false, false);
      CreateColumn(dbTable, "Zip", "zip", NativeType.String, false, false);
      CreateColumn(dbTable, "Country", "country", NativeType.String, false, false);
      CreateColumn(dbTable, "CountryIso2", "country_iso2", NativeType.String, false, false);
      CreateColumn(dbTable, "State", "state", NativeType.String, false, false);
      CreateColumn(dbTable, "Email", "email", NativeType.String, false, false);
      CreateColumn(dbTable, "Phone", "phone", NativeType.String, false, false);
      CreateColumn(dbTable, "ShippingMethod", "shipping_method", NativeType.String, false, false);
      CreateColumn(dbTable, "ItemsTotal", "items_total", NativeType.Integer, true, false);
      CreateColumn(dbTable, "ItemsShipped", "items_shipped", NativeType.Integer, true, false);
      CreateColumn(dbTable, "BaseCost", "base_cost", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "CostExTax", "cost_ex_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "CostIncTax", "cost_inc_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "CostTax", "cost_tax", NativeType.Decimal, true, false);
      // CostTaxClassId yields the relation suffix Cost and HandlingCostTaxClassId yields
      // HandlingCost, so the two TaxClasses relations get different names.
      dbColumn = CreateColumn(dbTable, "CostTaxClassId", "cost_tax_class_id", NativeType.Integer, true, false, "TaxClasses");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "BaseHandlingCost", "base_handling_cost", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "HandlingCostExTax", "handling_cost_ex_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "HandlingCostIncTax", "handling_cost_inc_tax", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "HandlingCostTax", "handling_cost_tax", NativeType.Decimal, true, false);
      dbColumn = CreateColumn(dbTable, "HandlingCostTaxClassId", "handling_cost_tax_class_id", NativeType.Integer, true, false, "TaxClasses");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "ShippingZoneId", "shipping_zone_id", NativeType.Integer, true, false);
      CreateColumn(dbTable, "ShippingZoneName", "shipping_zone_name", NativeType.String, true, false);
    }
    
    /// <summary>
    /// A read-only lookup referenced by Orders.StatusId. Order is a plain integer column whose
    /// native name is order.
    /// </summary>
    private void Create_OrderStatuses()
    {
      // Order Statuses
      BigcommerceTable dbTable = GetTable("OrderStatuses");
      dbTable.SetSchemaName("order_statuses");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, false);
      CreateColumn(dbTable, "Order", "order", NativeType.Integer, false, false);
    }
    
    /// <summary>
    /// Every column passes readOnly true with setNull false, so none is filterable or updatable.
    /// The numeric columns are indexed by hand after creation.
    /// </summary>
    private void Create_OrderTaxes()
    {
      // Order Taxes
      BigcommerceTable dbTable = GetTable("OrderTaxes");
      dbTable.SetSchemaName("taxes");
      dbTable.SetAliasName("orders");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "OrderId", "order_id", NativeType.Integer, true, false, "Orders");
      dbColumn.SkipValidation = true;
      dbColumn = CreateColumn(dbTable, "OrderAddressId", "order_address_id", NativeType.Integer, true, false, "OrderShippingAddresses");
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "TaxRateId", "tax_rate_id", NativeType.Integer, true, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "TaxClassId", "tax_class_id", NativeType.Integer, true, false, "TaxClasses");
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "Name", "name", NativeType.String, true, false);
      CreateColumn(dbTable, "Class", "class", NativeType.String, true, false);
      dbColumn = CreateColumn(dbTable, "Rate", "rate", NativeType.Decimal, true, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "Priority", "priority", NativeType.Integer, true, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "PriorityAmount", "priority_amount", NativeType.Decimal, true, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "LineAmount", "line_amount", NativeType.Decimal, true, false);
      dbColumn.IsIndexed = true;
    }

    /// <summary>
    /// A writable child of orders. The billing and shipping address columns are read-only, and
    /// their dotted native names split into ClientSecret billing_address or shipping_address plus
    /// the field name.
    /// </summary>
    private void Create_OrderShipments()
    {
      // Order Shipment
      BigcommerceTable dbTable = GetTable("OrderShipments");
      dbTable.SetSchemaName("shipments");
      dbTable.SetAliasName("orders");
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "OrderId", "order_id", NativeType.Integer, true, true, "Orders");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "CustomerId", "customer_id", NativeType.Integer, true, false, "Customers");
      // OrderAddressId is writable with setNull true, so its IsForeignKey is false. Its
      // AccessToken OrderShippingAddresses still produces a relation.
      CreateColumn(dbTable, "OrderAddressId", "order_address_id", NativeType.Integer, false, true, "OrderShippingAddresses");
      CreateColumn(dbTable, "DateCreated", "date_created", NativeType.DateTime, true, false);
      CreateColumn(dbTable, "TrackingNumber", "tracking_number", NativeType.String, false, false);
      CreateColumn(dbTable, "ShippingMethod", "shipping_method", NativeType.String, false, false);
      CreateColumn(dbTable, "Comments", "comments", NativeType.Text, false, false);
      // Items gets its element table through ResourcePath Item, the name Create_Item registers in
      // the constructor. The column is made non-updatable after creation.
      dbColumn = CreateColumn(dbTable, "Items", "items", NativeType.Array, false, true);
      dbColumn.ResourcePath = "Item";
      dbColumn.IsUpdatable = false;
      CreateColumn(dbTable, "BillingAddress_FirstName", "billing_address.first_name", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_LastName", "billing_address.last_name", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_Company", "billing_address.company", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_Street1", "billing_address.street_1", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_Street2", "billing_address.street_2", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_City", "billing_address.city", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_State", "billing_address.state", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_Zip", "billing_address.zip", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_Country", "billing_address.country", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_CountryIso2", "billing_address.country_iso2", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_Phone", "billing_address.phone", NativeType.String, true, false);
      CreateColumn(dbTable, "BillingAddress_Email", "billing_address.email", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_FirstName", "shipping_address.first_name", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_LastName", "shipping_address.last_name", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_Company", "shipping_address.company", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_Street1", "shipping_address.street_1", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_Street2", "shipping_address.street_2", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_City", "shipping_address.city", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_State", "shipping_address.state", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_Zip", "shipping_address.zip", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_Country", "shipping_address.country", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_CountryIso2", "shipping_address.country_iso2", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_Phone", "shipping_address.phone", NativeType.String, true, false);
      CreateColumn(dbTable, "ShippingAddress_Email", "shipping_address.email", NativeType.String, true, false);
    }

    /// <summary>
    /// A read-only list with no Id key, so it takes part in no relation from either side.
    /// </summary>
    private void Create_PaymentMethods()
    {
      // Payment Methods
      BigcommerceTable dbTable = GetTable("PaymentMethods");
      dbTable.SetSchemaName("payments/methods");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateColumn(dbTable, "Code", "code", NativeType.String, false, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, false);
      CreateColumn(dbTable, "TestMode", "test_mode", NativeType.Boolean, false, false);
    }
    
    /// <summary>
    /// The main product table. It has a load-mode Id, several unique or filterable text columns,
    /// three verifyFilter references (BrandId, TaxClassId) or flagged dates, and several numeric
    /// and date columns that are searchable only through min_ and max_ parameters.
    /// </summary>
    private void Create_Products()
    {
      // Products
      BigcommerceTable dbTable = GetTable("Products");
      dbTable.SetSchemaName("products");
      CreateKey_Id(dbTable, true, true);
      // A null literal as the ninth argument selects the foreignTable overload, because int cannot
      // be null. The column is filterable with no referenced table, and the same form recurs
      // below.
      CreateColumn(dbTable, "KeywordFilter", "keyword_filter", NativeType.String, false, false, true, false, null);
      // Name has Length 250 through the filterable overload's size parameter, and it is marked
      // unique.
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "Name", "name", NativeType.String, false, true, true, false, 250);
      dbColumn.IsUnique = true;
      dbColumn = CreateColumn(dbTable, "Type", "type", NativeType.Enum, false, true);
      SetRawStringTypeInfos(dbColumn, "physical,digital");
      dbColumn = CreateColumn(dbTable, "Sku", "sku", NativeType.String, false, false, true, false, null);
      dbColumn.IsUnique = true;
      CreateColumn(dbTable, "Description", "description", NativeType.Text, false, false, true, false, null);
      CreateColumn(dbTable, "SearchKeywords", "search_keywords", NativeType.Text, false, false);
      CreateColumn(dbTable, "AvailabilityDescription", "availability_description", NativeType.String, false, false);
      // setNull and enableLoadMode are true, so Price is filterable, flagged IsAutoIncrement, and
      // searchable only through min_price and max_price. As a Decimal it has scale 4 and precision
      // 21.
      CreateColumn(dbTable, "Price", "price", NativeType.Decimal, false, true, false, true);
      CreateColumn(dbTable, "CostPrice", "cost_price", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "RetailPrice", "retail_price", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "SalePrice", "sale_price", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "CalculatedPrice", "calculated_price", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, false, false);
      CreateColumn(dbTable, "IsVisible", "is_visible", NativeType.Boolean, false, false, true, false);
      CreateColumn(dbTable, "IsFeatured", "is_featured", NativeType.Boolean, false, false, true, false);
      CreateColumn(dbTable, "RelatedProducts", "related_products", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "InventoryLevel", "inventory_level", NativeType.Integer, false, false, false, true);
      CreateColumn(dbTable, "InventoryWarningLevel", "inventory_warning_level", NativeType.Integer, false, false);
      CreateColumn(dbTable, "Warranty", "warranty", NativeType.Text, false, false, false, false, null);
      CreateColumn(dbTable, "Weight", "weight", NativeType.Decimal, false, true);
      CreateColumn(dbTable, "Width", "width", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "Height", "height", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "Depth", "depth", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "FixedCostShippingPrice", "fixed_cost_shipping_price", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "IsFreeShipping", "is_free_shipping", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "InventoryTracking", "inventory_tracking", NativeType.Enum, false, false);
      CreateColumn(dbTable, "RatingTotal", "rating_total", NativeType.Integer, true, false);
      CreateColumn(dbTable, "RatingCount", "rating_count", NativeType.Integer, true, false);
      CreateColumn(dbTable, "TotalSold", "total_sold", NativeType.Integer, true, false, false, true);
      CreateColumn(dbTable, "DateCreated", "date_created", NativeType.DateTime, true, false, false, true);
      // verifyFilter with the foreign table Brands: indexed, refreshed and IsForeignKey, plus a
      // Products parameter brand_id.
      CreateColumn(dbTable, "BrandId", "brand_id", NativeType.Integer, false, false, true, false, "Brands", true);
      CreateColumn(dbTable, "ViewCount", "view_count", NativeType.Integer, false, false);
      CreateColumn(dbTable, "PageTitle", "page_title", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "MetaKeywords", "meta_keywords", NativeType.Text, false, false);
      CreateColumn(dbTable, "MetaDescription", "meta_description", NativeType.Text, false, false);
      CreateColumn(dbTable, "LayoutFile", "layout_file", NativeType.String, false, false);
      CreateColumn(dbTable, "IsPriceHidden", "is_price_hidden", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "PriceHiddenLabel", "price_hidden_label", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "Categories", "categories", NativeType.Array, false, true, false, false);
      CreateColumn(dbTable, "DateModified", "date_modified", NativeType.DateTime, true, false, false, true);
      CreateColumn(dbTable, "EventDateFieldName", "event_date_field_name", NativeType.String, false, false);
      // The event and preorder dates use verifyFilter with no foreign table, so they are indexed
      // and refreshed with a null AccessToken.
      CreateColumn(dbTable, "EventDateType", "event_date_type", NativeType.Enum, false, false, false, false, null, true);
      CreateColumn(dbTable, "EventDateStart", "event_date_start", NativeType.Date, false, false, false, false, null, true);
      CreateColumn(dbTable, "EventDateEnd", "event_date_end", NativeType.Date, false, false, false, false, null, true);
      CreateColumn(dbTable, "MyobAssetAccount", "myob_asset_account", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "MyobIncomeAccount", "myob_income_account", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "MyobExpenseAccount", "myob_expense_account", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "PeachtreeGlAccount", "peachtree_gl_account", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "Condition", "condition", NativeType.Enum, false, false, true, false);
      CreateColumn(dbTable, "IsConditionShown", "is_condition_shown", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "PreorderReleaseDate", "preorder_release_date", NativeType.Date, false, false, false, false, null, true);
      CreateColumn(dbTable, "IsPreorderOnly", "is_preorder_only", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "PreorderMessage", "preorder_message", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "OrderQuantityMinimum", "order_quantity_minimum", NativeType.Integer, false, false);
      CreateColumn(dbTable, "OrderQuantityMaximum", "order_quantity_maximum", NativeType.Integer, false, false);
      CreateColumn(dbTable, "OpenGraphType", "open_graph_type", NativeType.Enum, false, false);
      CreateColumn(dbTable, "OpenGraphTitle", "open_graph_title", NativeType.String, false, false, false, false, null);
      CreateColumn(dbTable, "OpenGraphDescription", "open_graph_description", NativeType.Text, false, false, false, false, null);
      CreateColumn(dbTable, "IsOpenGraphThumbnail", "is_open_graph_thumbnail", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "Upc", "upc", NativeType.String, false, false, false, false, null);
      dbColumn = CreateColumn(dbTable, "DateLastImported", "date_last_imported", NativeType.DateTime, true, false, false, true);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "OptionSetId", "option_set_id", NativeType.Integer, false, false, "OptionSets");
      dbColumn.IsIndexed = true;
      // TaxClassId uses verifyFilter but passes filterable false, so it has no Products parameter
      // and is not searchable, though IsForeignKey and the TaxClasses relation still apply.
      CreateColumn(dbTable, "TaxClassId", "tax_class_id", NativeType.Integer, false, false, false, false, "TaxClasses", true);
      CreateColumn(dbTable, "OptionSetDisplay", "option_set_display", NativeType.Enum, false, false);
      CreateColumn(dbTable, "BinPickingNumber", "bin_picking_number", NativeType.String, false, false, false, false, null);
      dbColumn = CreateColumn(dbTable, "CustomUrl", "custom_url", NativeType.String, false, false);
      dbColumn.IsUnique = true;
      dbColumn = CreateColumn(dbTable, "Availability", "availability", NativeType.Enum, false, true, true, false);
      SetRawStringTypeInfos(dbColumn, "available,disabled,preorder");
      // A local int rather than a const, but it binds to the size parameter of the 7-argument
      // overload just the same, giving Length 255.
      int kMaximumTaxCodeLength = 255;
      CreateColumn(dbTable, "AvalaraProductTaxCode", "avalara_product_tax_code", NativeType.String, false, false, kMaximumTaxCodeLength);
    }

    /// <summary>
    /// Brands has a load-mode Id; Products.BrandId refers to it. ImageFile is read-only and
    /// therefore neither updatable nor filterable.
    /// </summary>
    private void Create_Brands()
    {
      // Brands
      BigcommerceTable dbTable = GetTable("Brands");
      dbTable.SetSchemaName("brands");
      CreateKey_Id(dbTable, true, true);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, true, true, false);
      CreateColumn(dbTable, "PageTitle", "page_title", NativeType.String, false, false);
      CreateColumn(dbTable, "MetaKeywords", "meta_keywords", NativeType.String, false, false);
      CreateColumn(dbTable, "MetaDescription", "meta_description", NativeType.String, false, false);
      CreateColumn(dbTable, "ImageFile", "image_file", NativeType.String, true, false);
      CreateColumn(dbTable, "SearchKeywords", "search_keywords", NativeType.String, false, false);
    }

    /// <summary>
    /// Shares the native schema name discount_rules with DiscountRules but has alias products and
    /// an Id key. Max is indexed by hand and Min is not.
    /// </summary>
    private void Create_ProductsBulkPricingRules()
    {
      // Products Bulk Pricing Rules
      BigcommerceTable dbTable = GetTable("ProductsBulkPricingRules");
      dbTable.SetSchemaName("discount_rules");
      dbTable.SetAliasName("products");
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, true, "Products");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "Min", "min", NativeType.Integer, false, false);
      dbColumn = CreateColumn(dbTable, "Max", "max", NativeType.Integer, false, false);
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "Type", "type", NativeType.Enum, false, true);
      CreateColumn(dbTable, "TypeValue", "type_value", NativeType.Decimal, false, true);
    }
    
    /// <summary>
    /// ParentId refers to Categories itself. AddConstraints still adds a Categories_Categories
    /// style relation for it, but AddNavigations skips the table's own name, so no navigation from
    /// Categories to itself is recorded.
    /// </summary>
    private void Create_Categories()
    {
      // Categories
      BigcommerceTable dbTable = GetTable("Categories");
      dbTable.SetSchemaName("categories");
      CreateKey_Id(dbTable, true, true);
      CreateColumn(dbTable, "ParentId", "parent_id", NativeType.Integer, false, false, true, false, "Categories", true);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, true, true, false);
      CreateColumn(dbTable, "Description", "description", NativeType.Text, false, false);
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, false, false);
      CreateColumn(dbTable, "PageTitle", "page_title", NativeType.String, false, false);
      CreateColumn(dbTable, "MetaKeywords", "meta_keywords", NativeType.Text, false, false);
      CreateColumn(dbTable, "MetaDescription", "meta_description", NativeType.Text, false, false);
      CreateColumn(dbTable, "LayoutFile", "layout_file", NativeType.String, false, false);
      // ParentCategoryList is a read-only Array with no size, so it gets Length 16777216, and
      // CreateColumn leaves it unindexed.
      CreateColumn(dbTable, "ParentCategoryList", "parent_category_list", NativeType.Array, true, false);
      CreateColumn(dbTable, "ImageFile", "image_file", NativeType.String, false, false);
      CreateColumn(dbTable, "IsVisible", "is_visible", NativeType.Boolean, false, false, true, false);
      CreateColumn(dbTable, "SearchKeywords", "search_keywords", NativeType.String, false, false);
      CreateColumn(dbTable, "Url", "url", NativeType.String, false, false);
    }
    
    /// <summary>
    /// A read-only child of products. ProductId is writable with setNull true, so it is filterable
    /// with IsForeignKey false. The other columns are plain writable fields.
    /// </summary>
    private void Create_ProductConfigurableFields()
    {
      // Product Configurable Fields
      BigcommerceTable dbTable = GetTable("ProductConfigurableFields");
      dbTable.SetSchemaName("configurable_fields");
      dbTable.SetAliasName("products");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, false, true, "Products");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, false);
      CreateColumn(dbTable, "Type", "type", NativeType.Enum, false, false);
      CreateColumn(dbTable, "AllowedFileTypes", "allowed_file_types", NativeType.String, false, false);
      CreateColumn(dbTable, "MaxSize", "max_size", NativeType.Integer, false, false);
      CreateColumn(dbTable, "SelectOptions", "select_options", NativeType.Text, false, false);
      CreateColumn(dbTable, "IsRequired", "is_required", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, false, false);
    }
    
    /// <summary>
    /// A writable child of products. Name and Text pass setNull true.
    /// </summary>
    private void Create_ProductCustomFields()
    {
      // Product Custom Fields
      BigcommerceTable dbTable = GetTable("ProductCustomFields");
      dbTable.SetSchemaName("custom_fields");
      dbTable.SetAliasName("products");
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, true, "Products");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, true);
      CreateColumn(dbTable, "Text", "text", NativeType.String, false, true);
    }
    
    /// <summary>
    /// A read-only, uncompiled child of products with no Id key. It is never a relation target, but
    /// ProductId and CategoryId still give it two outgoing relations.
    /// </summary>
    private void Create_ProductGoogleProductSearch()
    {
      // Product Google Product Search
      BigcommerceTable dbTable = GetTable("ProductGoogleProductSearch");
      dbTable.SetSchemaName("googleproductsearch");
      dbTable.SetAliasName("products");
      dbTable.SetCompiled(false);
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, false, true, false, "Products");
      dbColumn.SkipValidation = true;
      dbColumn = CreateColumn(dbTable, "CategoryId", "category_id", NativeType.Integer, true, false, "Categories");
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "CustomItem", "custom_item", NativeType.Boolean, true, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "Enabled", "enabled", NativeType.Boolean, true, false);
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "GlobalTradeItemNumber", "global_trade_item_number", NativeType.String, true, false);
      CreateColumn(dbTable, "ManufacturerPartNumber", "manufacturer_part_number", NativeType.String, true, false);
      CreateColumn(dbTable, "Gender", "gender", NativeType.String, true, false);
      CreateColumn(dbTable, "AgeGroup", "age_group", NativeType.String, true, false);
      CreateColumn(dbTable, "Color", "color", NativeType.String, true, false);
      CreateColumn(dbTable, "Size", "size", NativeType.String, true, false);
      CreateColumn(dbTable, "Material", "material", NativeType.String, true, false);
      CreateColumn(dbTable, "Pattern", "pattern", NativeType.String, true, false);
      CreateColumn(dbTable, "GoogleShoppingProductCategoryPath", "google_shopping_product_category_path", NativeType.String, true, false);
    }
    
    /// <summary>
    /// Options is a writable catalog table with an Id, and OptionSetsOptions, ProductOptions,
    /// OptionValues and OrderProductOptions refer to it.
    /// </summary>
    private void Create_Options()
    {
      // Options
      BigcommerceTable dbTable = GetTable("Options");
      dbTable.SetSchemaName("options");
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, true, true, false);
      CreateColumn(dbTable, "DisplayName", "display_name", NativeType.String, false, false, true, false);
      CreateColumn(dbTable, "Type", "type", NativeType.String, false, true, true, false);
    }
    
    private void Create_OptionSets()
    {
      // Option Sets
      BigcommerceTable dbTable = GetTable("OptionSets");
      dbTable.SetSchemaName("option_sets");
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, true, true, false);
    }
    
    /// <summary>
    /// Uses the native name options under alias option_sets. Options and ProductOptions use the
    /// same schema name, so the alias is what tells the three apart.
    /// </summary>
    private void Create_OptionSetsOptions()
    {
      // Option Sets
      BigcommerceTable dbTable = GetTable("OptionSetsOptions");
      dbTable.SetSchemaName("options");
      dbTable.SetAliasName("option_sets");
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "OptionId", "option_id", NativeType.Integer, true, true, "Options");
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "OptionSetId", "option_set_id", NativeType.Integer, true, true, "OptionSets");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "DisplayName", "display_name", NativeType.String, false, false);
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, false, false);
      CreateColumn(dbTable, "IsRequired", "is_required", NativeType.Boolean, false, false);
    }
    
    /// <summary>
    /// Values live under the options alias. OptionId is filterable with IsForeignKey false because
    /// setNull is true.
    /// </summary>
    private void Create_OptionValues()
    {
      // Option Values
      BigcommerceTable dbTable = GetTable("OptionValues");
      dbTable.SetSchemaName("values");
      dbTable.SetAliasName("options");
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "OptionId", "option_id", NativeType.Integer, true, true, "Options");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "Label", "label", NativeType.String, false, true);
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, false, false);
      CreateColumn(dbTable, "Value", "value", NativeType.Text, false, true);
      CreateColumn(dbTable, "IsDefault", "is_default", NativeType.Boolean, false, false);
    }
    
    /// <summary>
    /// ImageFile is read-only yet passes setNull true, so it stays filterable while not updatable.
    /// </summary>
    private void Create_ProductImages()
    {
      // Product Images
      BigcommerceTable dbTable = GetTable("ProductImages");
      dbTable.SetSchemaName("images");
      dbTable.SetAliasName("products");
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, true, true, false, "Products");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "ImageFile", "image_file", NativeType.String, true, true);
      CreateColumn(dbTable, "IsThumbnail", "is_thumbnail", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, false, false);
      CreateColumn(dbTable, "Description", "description", NativeType.Text, false, false);
      CreateColumn(dbTable, "DateCreated", "date_created", NativeType.DateTime, true, false);
    }
    
    /// <summary>
    /// A read-only, uncompiled child of products that maps the options path under alias products.
    /// </summary>
    private void Create_ProductOptions()
    {
      // Product Options
      BigcommerceTable dbTable = GetTable("ProductOptions");
      dbTable.SetSchemaName("options");
      dbTable.SetAliasName("products");
      dbTable.SetCompiled(false);
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "OptionId", "option_id", NativeType.Integer, true, true, "Options");
      // ProductId's native name is id, the same StoreHash as the Id key. It is read-only,
      // filterable with a Products parameter id, and also has IncludeDeleted set.
      dbColumn = CreateColumn(dbTable, "ProductId", "id", NativeType.Integer, true, true, true, false, "Products");
      dbColumn.SkipValidation = true;
      dbColumn.IncludeDeleted = true;
      CreateColumn(dbTable, "DisplayName", "display_name", NativeType.String, false, false);
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, false, false);
      CreateColumn(dbTable, "IsRequired", "is_required", NativeType.Boolean, false, false);
    }
    
    /// <summary>
    /// A read-only child of products. Status is kept as an Integer rather than an Enum, so it has
    /// no raw value list.
    /// </summary>
    private void Create_ProductReviews()
    {
      // Product Reviews
      BigcommerceTable dbTable = GetTable("ProductReviews");
      dbTable.SetSchemaName("reviews");
      dbTable.SetAliasName("products");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, true, "Products");
      dbColumn.SkipValidation = true;
      CreateColumn(dbTable, "Author", "author", NativeType.String, false, false);
      CreateColumn(dbTable, "DateCreated", "date_created", NativeType.DateTime, false, false);
      CreateColumn(dbTable, "Rating", "rating", NativeType.Integer, false, false);
      CreateColumn(dbTable, "Title", "title", NativeType.String, false, false);
      CreateColumn(dbTable, "Review", "review", NativeType.Text, false, false);
      CreateColumn(dbTable, "Status", "status", NativeType.Integer, false, false);
    }
    
    private void Create_ProductRules()
    {
      // Product Rules
      BigcommerceTable dbTable = GetTable("ProductRules");
      dbTable.SetSchemaName("rules");
      dbTable.SetAliasName("products");
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, true, "Products");
      dbColumn.SkipValidation = true;
      // Conditions reaches its element table through ResourcePath Condition, the name
      // Create_Condition registers in the constructor.
      dbColumn = CreateColumn(dbTable, "Conditions", "conditions", NativeType.Array, false, true);
      dbColumn.ResourcePath = "Condition";
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, false, false);
      CreateColumn(dbTable, "IsEnabled", "is_enabled", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "IsStop", "is_stop", NativeType.Boolean, false, false);
      // The dotted name price_adjuster.adjuster gives StoreHash adjuster and ClientSecret
      // price_adjuster. WeightAdjuster_Type gets the same StoreHash with ClientSecret
      // weight_adjuster, so only ClientSecret tells the two apart.
      dbColumn = CreateColumn(dbTable, "PriceAdjuster_Type", "price_adjuster.adjuster", NativeType.Enum, false, false);
      SetRawStringTypeInfos(dbColumn, "relative,percentage,absolute");
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "PriceAdjuster_Value", "price_adjuster.adjuster_value", NativeType.Decimal, false, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "WeightAdjuster_Type", "weight_adjuster.adjuster", NativeType.Enum, false, false);
      SetRawStringTypeInfos(dbColumn, "relative,absolute");
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "WeightAdjuster_Value", "weight_adjuster.adjuster_value", NativeType.Decimal, false, false);
      dbColumn.IsIndexed = true;
      CreateColumn(dbTable, "IsPurchasingDisabled", "is_purchasing_disabled", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "PurchasingDisabledMessage", "purchasing_disabled_message", NativeType.String, false, false);
      CreateColumn(dbTable, "IsPurchasingHidden", "is_purchasing_hidden", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "ImageFile", "image_file", NativeType.String, false, false);
    }
    
    /// <summary>
    /// Inserts and deletes are disabled, but updates are left on.
    /// </summary>
    private void Create_ProductVideos()
    {
      // Product Videos
      BigcommerceTable dbTable = GetTable("ProductVideos");
      dbTable.SetSchemaName("videos");
      dbTable.SetAliasName("products");
      dbTable.SetCompiled(false);
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      // Id becomes a non-unique 255-character string, and the next column also gets IsPrimaryKey,
      // so the key spans Id and ProductId.
      BigcommerceRequestOptions dbColumn0 = CreateKey_Id(dbTable, true, false);
      dbColumn0.Ordinal = 1;
      dbColumn0.DbType = GetDbType(NativeType.String);
      dbColumn0.Length = 255;
      dbColumn0.IsUnique = false;
      dbColumn0 = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, true, true, false, "Products");
      dbColumn0.SkipValidation = true;
      dbColumn0.IsPrimaryKey = true;
      CreateColumn(dbTable, "SortOrder", "sort_order", NativeType.Integer, true, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, true, false);
      CreateColumn(dbTable, "Url", "url", NativeType.String, false, true);
    }
    
    /// <summary>
    /// SKUs per product with a load-mode Id. Sku is unique, and Options reaches its element table
    /// through ResourcePath SkuOption, the name Create_SkuOption registers.
    /// </summary>
    private void Create_ProductSkus()
    {
      // Product Skus
      BigcommerceTable dbTable = GetTable("ProductSkus");
      dbTable.SetSchemaName("skus");
      dbTable.SetAliasName("products");
      CreateKey_Id(dbTable, true, true);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, true, "Products");
      dbColumn.SkipValidation = true;
      dbColumn = CreateColumn(dbTable, "Sku", "sku", NativeType.String, false, true, true, false);
      dbColumn.IsUnique = true;
      CreateColumn(dbTable, "Upc", "upc", NativeType.String, false, false, true, false);
      dbColumn = CreateColumn(dbTable, "Price", "price", NativeType.Decimal, false, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "Weight", "weight", NativeType.Decimal, false, false);
      dbColumn.IsIndexed = true;
      dbColumn = CreateColumn(dbTable, "Options", "options", NativeType.Array, false, true);
      dbColumn.ResourcePath = "SkuOption";
      CreateColumn(dbTable, "Cost_price", "cost_price", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "ImageFile", "image_file", NativeType.String, false, false);
      CreateColumn(dbTable, "AdjustedPrice", "adjusted_price", NativeType.Decimal, true, false);
      CreateColumn(dbTable, "AdjustedWeight", "adjusted_weight", NativeType.Decimal, true, false);
      // With filterable and enableLoadMode both true, InventoryLevel gets three parameters:
      // Products inventory_level, Options min_inventory_level and Customers max_inventory_level.
      CreateColumn(dbTable, "InventoryLevel", "inventory_level", NativeType.Integer, false, false, true, true);
      CreateColumn(dbTable, "BinPickingNumber", "bin_picking_number", NativeType.String, false, false, true, false);
      CreateColumn(dbTable, "IsPurchasingDisabled", "is_purchasing_disabled", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "InventoryWarningLevel", "inventory_warning_level", NativeType.Integer, false, false, true, false);
      CreateColumn(dbTable, "PurchasingDisabledMessage", "purchasing_disabled_message", NativeType.String, false, false);
    }
    
    private void Create_ShippingMethods()
    {
      // Shipping Methods
      BigcommerceTable dbTable = GetTable("ShippingMethods");
      dbTable.SetSchemaName("shipping/methods");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, false);
      CreateColumn(dbTable, "MethodName", "method_name", NativeType.String, false, false);
    }
    
    /// <summary>
    /// Zones are writable but not a primary table. Type carries four raw values, and the surcharge
    /// and locations columns are indexed and refreshed by hand.
    /// </summary>
    private void Create_ShippingZones()
    {
      // Shipping Zones
      BigcommerceTable dbTable = GetTable("ShippingZones");
      dbTable.SetSchemaName("shipping/zones");
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "Type", "type", NativeType.Enum, false, true);
      SetRawStringTypeInfos(dbColumn, "zip,country,state,global");
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, true);
      // ResourcePath Locations names the catalog table defined by Create_Locations, the last call
      // in PopulateObjects.
      dbColumn = CreateColumn(dbTable, "Locations", "locations", NativeType.Array, false, false);
      dbColumn.ResourcePath = "Locations";
      dbColumn.IsIndexed = true;
      dbColumn.ForceRefresh = true;
      CreateColumn(dbTable, "FreeShipping_Enabled", "free_shipping.enabled", NativeType.Boolean, false, false);
      // Splits into ClientSecret free_shipping and StoreHash minimum_sub_total.
      CreateColumn(dbTable, "FreeShipping_MinimumSubtotal", "free_shipping.minimum_sub_total", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "FreeShipping_ExcludeFixedShippingProducts", "free_shipping.exclude_fixed_shipping_products", NativeType.Boolean, false, false);
      dbColumn = CreateColumn(dbTable, "HandlingFees_FixedSurcharge", "handling_fees.fixed_surcharge", NativeType.Decimal, false, false);
      dbColumn.IsIndexed = true;
      dbColumn.ForceRefresh = true;
      dbColumn = CreateColumn(dbTable, "HandlingFees_PercentageSurcharge", "handling_fees.percentage_surcharge", NativeType.Decimal, false, false);
      dbColumn.IsIndexed = true;
      dbColumn.ForceRefresh = true;
      CreateColumn(dbTable, "HandlingFees_DisplaySeparately", "handling_fees.display_separately", NativeType.Boolean, false, false);
      CreateColumn(dbTable, "Enabled", "enabled", NativeType.Boolean, false, false);
    }

    /// <summary>
    /// A read-only table under store, keyed by a string Id.
    /// </summary>
    private void Create_Store()
    {
      // Store
      BigcommerceTable dbTable = GetTable("Store");
      dbTable.SetSchemaName("store");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      // The integer key becomes a non-searchable string of length 100 with ordinal 1. The Products
      // id parameter added by CreateKey_Id remains on the column.
      BigcommerceRequestOptions dbColumn0 = CreateKey_Id(dbTable, true, false);
      dbColumn0.DbType = DbType.String;
      dbColumn0.Ordinal = 1;
      dbColumn0.Length = 100;
      dbColumn0.IsSearchable = false;
      dbColumn0.IsNullable = false;
      CreateColumn(dbTable, "Domain", "domain", NativeType.String, false, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, false);
      CreateColumn(dbTable, "Address", "address", NativeType.String, false, false);
      CreateColumn(dbTable, "Phone", "phone", NativeType.String, false, false);
      CreateColumn(dbTable, "AdminEmail", "admin_email", NativeType.String, false, false);
      CreateColumn(dbTable, "OrderEmail", "order_email", NativeType.String, false, false);
      CreateColumn(dbTable, "Language", "language", NativeType.String, false, false);
      CreateColumn(dbTable, "Currency", "currency", NativeType.String, false, false);
      CreateColumn(dbTable, "CurrencySymbol", "currency_symbol", NativeType.String, false, false);
      CreateColumn(dbTable, "DecimalSeparator", "decimal_separator", NativeType.String, false, false);
      CreateColumn(dbTable, "ThousandsSeparator", "thousands_separator", NativeType.String, false, false);
      CreateColumn(dbTable, "DecimalPlaces", "decimal_places", NativeType.String, false, false);
      CreateColumn(dbTable, "CurrencySymbolLocation", "currency_symbol_location", NativeType.String, false, false);
      CreateColumn(dbTable, "WeightUnits", "weight_units", NativeType.String, false, false);
      CreateColumn(dbTable, "DimensionUnits", "dimension_units", NativeType.String, false, false);
      CreateColumn(dbTable, "DimensionDecimalPlaces", "dimension_decimal_places", NativeType.String, false, false);
      CreateColumn(dbTable, "DimensionDecimalToken", "dimension_decimal_token", NativeType.String, false, false);
      CreateColumn(dbTable, "DimensionThousandsToken", "dimension_thousands_token", NativeType.String, false, false);
      CreateColumn(dbTable, "PlanName", "plan_name", NativeType.String, false, false);
      CreateColumn(dbTable, "IsPriceEnteredWithTax", "is_price_entered_with_tax", NativeType.Boolean, false, false);
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "ActiveComparisonModules", "active_comparison_modules", NativeType.Array, false, false);
      dbColumn.IsIndexed = true;
    }

    /// <summary>
    /// Read-only with no Id key. CustomerGroups.DiscountRules reaches this table through
    /// ResourcePath. ProductId and CategoryId name no foreign table, so no relation is built from
    /// them.
    /// </summary>
    private void Create_DiscountRules()
    {
      // Discount Rules
      BigcommerceTable dbTable = GetTable("DiscountRules");
      dbTable.SetSchemaName("discount_rules");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      dbTable.IsIndexed = true;
      BigcommerceRequestOptions dbColumn = CreateColumn(dbTable, "Type", "type", NativeType.Enum, false, false);
      SetRawStringTypeInfos(dbColumn, "all,product,category");
      dbColumn = CreateColumn(dbTable, "Method", "method", NativeType.Enum, false, false);
      SetRawStringTypeInfos(dbColumn, "price,percent,fixed");
      CreateColumn(dbTable, "Amount", "amount", NativeType.Decimal, false, false);
      CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, false, false);
      CreateColumn(dbTable, "CategoryId", "category_id", NativeType.Integer, false, false);
    }
    
    /// <summary>
    /// A read-only lookup that Orders, OrderShippingAddresses, OrderTaxes and Products all refer to
    /// by name.
    /// </summary>
    private void Create_TaxClasses()
    {
      // Tax Classes
      BigcommerceTable dbTable = GetTable("TaxClasses");
      dbTable.SetSchemaName("tax_classes");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Name", "name", NativeType.String, false, false);
    }
    
    /// <summary>
    /// Read-only and indexed. The two ISO fields get Length 2 through the 7-argument size overload.
    /// </summary>
    private void Create_Locations()
    {
      // Locations
      BigcommerceTable dbTable = GetTable("Locations");
      dbTable.SetSchemaName("locations");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      dbTable.SetPrimaryTable(false);
      dbTable.IsIndexed = true;
      CreateKey_Id(dbTable, true, false);
      CreateColumn(dbTable, "Zip", "zip", NativeType.String, false, false);
      const int kCountryIso2Size = 2;
      CreateColumn(dbTable, "CountryIso2", "country_iso2", NativeType.String, false, false, kCountryIso2Size);
      const int kStateIso2Size = 2;
      CreateColumn(dbTable, "StateIso2", "state_iso2", NativeType.String, false, false, kStateIso2Size);
    }

    /// <summary>
    /// Built through CreateDefinition rather than GetTable, so it does not come from AddObject and
    /// it sets its own Name. It is read-only, and its ProductId is marked not filterable.
    /// </summary>
    private void Create_Item()
    {
      BigcommerceTable dbTable = (BigcommerceTable)CreateDefinition();
      dbTable.Name = "Item";
      dbTable.SetSchemaName("item");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateColumn(dbTable, "OrderProductId", "order_product_id", NativeType.Integer, false, false);
      BigcommerceRequestOptions column = CreateColumn(dbTable, "ProductId", "product_id", NativeType.Integer, true, false);
      column.IsFilterable = false;
      CreateColumn(dbTable, "Quantity", "quantity", NativeType.Integer, false, false);
      // Dictionary.Add throws if ITEM is already present, so this method must run only once per
      // instance. The constructor is its only caller.
      mRedirectTables.Add(dbTable.Name.ToUpper(), dbTable);
    }

    /// <summary>
    /// Same pattern as Create_Item, registered under CONDITION, which is what the ProductRules
    /// Conditions column uses.
    /// </summary>
    private void Create_Condition()
    {
      BigcommerceTable dbTable = (BigcommerceTable)CreateDefinition();
      dbTable.Name = "Condition";
      dbTable.SetSchemaName("condition");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateColumn(dbTable, "ProductOptionId", "product_option_id", NativeType.Integer, false, false);
      CreateColumn(dbTable, "OptionValueId", "option_value_id", NativeType.Integer, false, false);
      CreateColumn(dbTable, "SkuId", "sku_id", NativeType.Integer, false, false);
      mRedirectTables.Add(dbTable.Name.ToUpper(), dbTable);
    }

    /// <summary>
    /// Same pattern under SKUOPTION with schema name option, for the ProductSkus Options column.
    /// </summary>
    private void Create_SkuOption()
    {
      BigcommerceTable dbTable = (BigcommerceTable)CreateDefinition();
      dbTable.Name = "SkuOption";
      dbTable.SetSchemaName("option");
      dbTable.IsUpdatable = false;
      dbTable.IsInsertable = false;
      dbTable.IsDeletable = false;
      CreateColumn(dbTable, "ProductOptionId", "product_option_id", NativeType.Integer, false, false);
      CreateColumn(dbTable, "OptionValueId", "option_value_id", NativeType.Integer, false, false);
      mRedirectTables.Add(dbTable.Name.ToUpper(), dbTable);
    }

    /// <summary>
    /// Sets up the Id column every keyed table shares: primary, unique, non-nullable, not
    /// updatable, not filterable, with native name id and ordinal 4. Callers that need a string key
    /// override DbType, Ordinal and Length afterwards.
    /// </summary>
    private BigcommerceRequestOptions CreateKey_Id(BigcommerceTable dbTable, bool autoGenKey, bool enableLoadMode)
    {
      BigcommerceRequestOptions dbColumn = dbTable.GetColumn("Id");
      dbColumn.StoreHash = "id";
      dbColumn.Ordinal = 4;
      dbColumn.DbType = GetDbType(NativeType.Integer);
      dbColumn.IsPrimaryKey = true;
      dbColumn.IsUnique = true;
      dbColumn.IsFilterable = false;
      dbColumn.IsUpdatable = false;
      dbColumn.IsNullable = false;
      dbColumn.IsAutoIncrement = false;
      dbColumn.IsIndexed = false;
      // Every call in this file passes autoGenKey true, so Id is always searchable. enableLoadMode
      // true adds the Options min_id and Customers max_id parameters.
      dbColumn.IsSearchable = autoGenKey || enableLoadMode;
      if (autoGenKey)
        dbColumn.Parameters.Add(ResourceKind.Products, "id");
      if (enableLoadMode)
      {
        dbColumn.Parameters.Add(ResourceKind.Options, "min_id");
        dbColumn.Parameters.Add(ResourceKind.Customers, "max_id");
      }
      return dbColumn;
    }

    /// <summary>
    /// The four overloads below fill in defaults for the full CreateColumn. The argument types
    /// after setNull pick the overload: an int selects size, a string or a null literal selects
    /// foreignTable, and two bools select filterable and enableLoadMode.
    /// </summary>
    private BigcommerceRequestOptions CreateColumn(BigcommerceTable dbTable, string name, string nameInNatSchem, NativeType nativeType, bool readOnly, bool setNull, int size = 0)
    {
      return CreateColumn(dbTable, name, nameInNatSchem, nativeType, readOnly, setNull, false, false, null, false, size);
    }

    private BigcommerceRequestOptions CreateColumn(BigcommerceTable dbTable, string name, string nameInNatSchem, NativeType nativeType, bool readOnly, bool setNull,
      string foreignTable, int size = 0)
    {
      return CreateColumn(dbTable, name, nameInNatSchem, nativeType, readOnly, setNull, false, false, foreignTable, false, size);
    }

    private BigcommerceRequestOptions CreateColumn(BigcommerceTable dbTable, string name, string nameInNatSchem, NativeType nativeType, bool readOnly, bool setNull,
      bool filterable, bool enableLoadMode, int size = 0)
    {
      return CreateColumn(dbTable, name, nameInNatSchem, nativeType, readOnly, setNull, filterable, enableLoadMode, null, false, size);
    }

    private BigcommerceRequestOptions CreateColumn(BigcommerceTable dbTable, string name, string nameInNatSchem, NativeType nativeType, bool readOnly, bool setNull,
      bool filterable, bool enableLoadMode, string foreignTable, int size = 0)
    {
      return CreateColumn(dbTable, name, nameInNatSchem, nativeType, readOnly, setNull, filterable, enableLoadMode, foreignTable, false, size);
    }

    /// <summary>
    /// Builds one column from its display name and native name. readOnly and setNull drive
    /// updatability, filterability and IsAutoIncrement. filterable and enableLoadMode add search
    /// parameters, verifyFilter forces indexing, and foreignTable is recorded for AddConstraints.
    /// </summary>
    private BigcommerceRequestOptions CreateColumn(BigcommerceTable dbTable, string name, string nameInNatSchem, NativeType nativeType, bool readOnly, bool setNull,
      bool filterable, bool enableLoadMode, string foreignTable, bool verifyFilter, int size = 0)
    {
      BigcommerceRequestOptions dbColumn = dbTable.GetColumn(name);
      // Only the first dot counts. a.b gives StoreHash b and ClientSecret a, and a name with no
      // dot keeps ClientSecret as GetColumn returned it.
      if (nameInNatSchem.IndexOf('.') > -1)
      {
        dbColumn.StoreHash = nameInNatSchem.Substring(nameInNatSchem.IndexOf('.') + 1);
        dbColumn.ClientSecret = nameInNatSchem.Substring(0, nameInNatSchem.IndexOf('.'));
      }
      else
        dbColumn.StoreHash = nameInNatSchem;
      // Ordinal is the numeric value of the native type, whereas CreateKey_Id uses the fixed
      // ordinal 4.
      dbColumn.Ordinal = (int)nativeType;
      // GetDbType throws for an unmapped native type after StoreHash and Ordinal have already been
      // set on the column.
      dbColumn.DbType = GetDbType(nativeType);
      // Writable columns are always filterable, and read-only ones are filterable only when
      // setNull is true. readOnly true with setNull false gives false; readOnly true with setNull
      // true gives true.
      dbColumn.IsFilterable = !readOnly || setNull;
      dbColumn.IsUpdatable = !readOnly;
      dbColumn.IsNullable = false;
      // IsAutoIncrement mirrors setNull, and the non-string branch below reads it. An Integer
      // column with setNull true therefore ends with IsForeignKey false.
      dbColumn.IsAutoIncrement = setNull;
      dbColumn.IsSearchable = filterable || enableLoadMode;
      // verifyFilter takes priority over the type rule: even a String or a DateTime with
      // verifyFilter gets ForceRefresh, IsIndexed and IsForeignKey set to true.
      if (verifyFilter)
      {
        dbColumn.ForceRefresh = true;
        dbColumn.IsIndexed = true;
        dbColumn.IsForeignKey = true;
      }
      else if (nativeType == NativeType.String || nativeType == NativeType.Text)
        dbColumn.IsIndexed = true;
      else
      {
        // Non-string types (Integer, Decimal, Boolean, DateTime, Date, Enum and Array) end up
        // unindexed here. Callers that want them indexed set IsIndexed after this returns.
        dbColumn.IsIndexed = false;
        dbColumn.IsForeignKey = !dbColumn.IsAutoIncrement;
      }
      // The Products parameter uses the plain native name, while load mode adds min_ and max_
      // prefixed names. For date_created these are min_date_created and max_date_created.
      if (filterable)
        dbColumn.Parameters.Add(ResourceKind.Products, dbColumn.StoreHash);
      if (enableLoadMode)
      {
        dbColumn.Parameters.Add(ResourceKind.Options, "min_" + dbColumn.StoreHash);
        dbColumn.Parameters.Add(ResourceKind.Customers, "max_" + dbColumn.StoreHash);
      }
      // The referenced table name is stored as a plain string. null means no reference, and
      // AddConstraints looks the name up later.
      dbColumn.AccessToken = foreignTable;
      // The chain tests DbType first. Decimal gets scale 4 and precision 21, and Decimal and Int32
      // both become editable and keep size as given, usually 0. Enum and Array map to
      // DbType.String and fall through to the native type checks, where a size of 0 becomes 2000
      // for String and Enum or 16777216 for Text and Array. Boolean and date types keep Length 0.
      if (dbColumn.DbType == DbType.Decimal)
      {
        dbColumn.Scale = 4;
        dbColumn.Precision = 21;
        dbColumn.IsEditable = true;
      }
      else if (dbColumn.DbType == DbType.Int32)
        dbColumn.IsEditable = true;
      else if (nativeType == NativeType.String || nativeType == NativeType.Enum)
        size = size == 0 ? 2000 : size;
      else if (nativeType == NativeType.Text || nativeType == NativeType.Array)
        size = size == 0 ? 16777216 : size;
      dbColumn.Length = size;
      return dbColumn;
    }

    /// <summary>
    /// For one table, adds a relation for each column whose AccessToken is set. The referenced
    /// table is found by name in the catalog and the relation is named from both tables. The
    /// foreach cast requires every field to be a BigcommerceRequestOptions.
    /// </summary>
    private void AddConstraints(SchemaObjectCache catalog, EntityDefinition tables)
    {
      ISchemaProvider foreignTable = null;
      foreach (BigcommerceRequestOptions column in tables.Fields)
      {
        if (column.HasAccessToken)
        {
          foreignTable = catalog.GetColumn(column.AccessToken);
          ForeignKeyInfo relation = null;
          // Orders has three TaxClasses columns and OrderShippingAddresses has two, so the plain
          // Orders_TaxClasses name would repeat. The column prefix before TaxClassId is appended
          // instead, giving for example Orders_TaxClasses_Handling for HandlingCostTaxClassId.
          if (tables.Name == "Orders" && column.AccessToken == "TaxClasses")
          {
            // Any new TaxClasses column on these two tables must contain TaxClassId in its name.
            // Otherwise IndexOf returns -1 and Substring(0, -1) throws
            // ArgumentOutOfRangeException.
            relation = tables.AddUniqueKey(string.Concat(tables.Name, "_", foreignTable.Name, "_",
              column.Name.Substring(0, column.Name.IndexOf("TaxClassId"))));
          }
          else if (tables.Name == "OrderShippingAddresses" && column.AccessToken == "TaxClasses")
          {
            relation = tables.AddUniqueKey(string.Concat(tables.Name, "_", foreignTable.Name, "_",
              column.Name.Substring(0, column.Name.IndexOf("TaxClassId"))));
          }
          else
            relation = tables.AddUniqueKey(string.Concat(tables.Name, "_", foreignTable.Name));
          // Stores the column in ReferencedTable, the referenced table's name in ParentColumn and
          // the fixed Id in ReferencedColumn. Every table named as a foreign table in this file
          // has an Id key from CreateKey_Id.
          relation.ReferencedTable = column;
          relation.ParentColumn = foreignTable.Name;
          relation.ReferencedColumn = "Id";
        }
      }
    }

    /// <summary>
    /// The reverse of AddConstraints: it scans every other catalog table for columns whose
    /// AccessToken equals this table's name and adds an index entry for each match. For Customers,
    /// Orders.CustomerId yields Customers_Orders with ParentColumn Orders and ReferencedColumn
    /// CustomerId.
    /// </summary>
    private void AddNavigations(SchemaObjectCache catalog, EntityDefinition tables)
    {
      ColumnMetadata[] columns = null;
      foreach (ISchemaProvider provider in catalog.GetNames())
      {
        // Skipping the table's own name means the self-reference Categories.ParentId produces no
        // navigation entry.
        if (provider.Name != tables.Name)
        {
          // The cast to BigcommerceRequestOptions is applied to every field of every other catalog
          // table, so each of them must use that column type.
          columns = provider.Fields.Where(field => ((BigcommerceRequestOptions)field).AccessToken == tables.Name).ToArray();
          if (columns != null && columns.Length > 0)
          {
            foreach (ColumnMetadata column in columns)
            {
              ForeignKeyInfo relation = tables.AddIndex(string.Concat(tables.Name, "_", provider.Name));
              // ReferencedTable gets this table's Id through GetTable, while ParentColumn and
              // ReferencedColumn name the referencing table and its column.
              relation.ReferencedTable = tables.GetTable("Id");
              relation.ParentColumn = provider.Name;
              relation.ReferencedColumn = column.Name;
            }
          }
        }
      }
    }

    /// <summary>
    /// Turns a comma-separated list into Columns entries whose Name and Value are both the listed
    /// text. "relative,percentage,absolute" yields three entries, and the column is marked
    /// IsIdentity.
    /// </summary>
    private void SetRawStringTypeInfos(ColumnDefinition column, string rawStrings)
    {
      // RemoveEmptyEntries drops empty items, so "a,,b" gives two entries. An empty string gives
      // none, in which case the column is left unchanged and IsIdentity is not set.
      string[] rawStringArray = rawStrings.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      if (rawStringArray.Length > 0) {
        NamedValue[] entries = new NamedValue[rawStringArray.Length];
        for (int i = 0; i < rawStringArray.Length; i++) {
          entries[i] = new NamedValue();
          entries[i].Name = rawStringArray[i];
          entries[i].Value = rawStringArray[i];
        }
        column.IsIdentity = true;
        column.Columns = entries;
      }
    }

    /// <summary>
    /// Maps each native type to a DbType. CreateColumn relies on Enum and Array mapping to String
    /// so that its size defaults can apply to them.
    /// </summary>
    private DbType GetDbType(NativeType nativeType)
    {
      switch (nativeType)
      {
        case NativeType.String:
        case NativeType.Text:
          return DbType.String;

        case NativeType.Boolean:
          return DbType.Boolean;

        case NativeType.Integer:
          return DbType.Int32;

        case NativeType.Decimal:
          return DbType.Decimal;

        case NativeType.DateTime:
          return DbType.DateTime;

        case NativeType.Date:
          return DbType.Date;

        // Enum and Array share DbType.String with String and Text. CreateColumn tells them apart
        // by native type, not by DbType.
        case NativeType.Enum:
          return DbType.String;

        case NativeType.Array:                    
          return DbType.String;      

        // Any native type missing from this switch raises NotSupportedException, and CreateColumn
        // propagates it.
        default:
          throw new NotSupportedException(string.Format("Unexpected Native Bigcommerce type '{0}'.", nativeType));
      }
    }

    /// <summary>
    /// Created when the type is initialised, which runs the constructor and its three element
    /// tables once. An exception there would surface as a TypeInitializationException on first use
    /// of Metadata.
    /// </summary>
    public static Metadata Instance = new Metadata();
  }
}

/*
 * Builds a fixed, in-code schema for a FreshBooks data provider: its objects, their columns with
 * API names, types, lengths and flags, and the relations among them. One shared instance is
 * created when the type initializes. Its constructor fills a private dictionary with two nested
 * shapes, Contact and Line, which GetVirtualObject and VirtualObjectExists look up by upper-cased
 * name. The LoadObjects override registers twenty objects through AddObject. The LoadObject
 * override then derives one object's parent and child relations by matching column names and API
 * names against the objects returned by GetObjects. Every column is built by AddIdColumn or one of
 * two AddColumn overloads, which set flags, lengths and decimal precision in one place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Schema provider whose object list is defined entirely by the Add* methods below rather than
  /// read from a remote service.
  /// </summary>
  internal sealed class FreshBooksMetadata : ServiceMetadataBase
  {
    /// <summary>
    /// Nested shapes keyed by upper-cased name, for example "CONTACT" and "LINE". They are filled
    /// only by CreateContact and CreateLine and never pass through AddObject, so GetVirtualObject
    /// is the way to reach them.
    /// </summary>
    private readonly Dictionary<string, FreshBooksMetadataObject> virtualObjects;
    #region Singleton

    /// <summary>
    /// Created once, during type initialization, by the private constructor. Callers share this one
    /// instance and the schema it holds.
    /// </summary>
    public static FreshBooksMetadata SingletonInstance = new FreshBooksMetadata();

    #endregion

    /// <summary>
    /// Fills virtualObjects at construction time, so the Contact and Line shapes are ready before
    /// any object is loaded.
    /// </summary>
    private FreshBooksMetadata()
      : base(null)
    {
      // The dictionary must exist before CreateContact and CreateLine run, because both end by
      // adding to it; reversing these lines would throw a NullReferenceException.
      virtualObjects = new Dictionary<string, FreshBooksMetadataObject>();
      CreateContact();
      CreateLine();
    }

    /// <summary>
    /// Returns a nested shape by name, ignoring letter case because the key is upper-cased the same
    /// way as when it was stored. For example, "contact", "Contact" and "CONTACT" all resolve to
    /// the shape built by CreateContact.
    /// </summary>
    public FreshBooksMetadataObject GetVirtualObject(string objectName)
    {
      // A null or empty name fails here with ArgumentNullException, before ToUpperInvariant could
      // be called on a null reference.
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      FreshBooksMetadataObject obj;
      // An unknown name throws InvalidOperationException instead of returning null, so callers
      // that cannot be sure a name exists should check VirtualObjectExists first.
      if (!virtualObjects.TryGetValue(objectName.ToUpperInvariant(), out obj))
        throw new InvalidOperationException(string.Format("Virtual Object '{0}' does not exist.", objectName));

      return obj;
    }

    /// <summary>
    /// Non-throwing existence test that uses the same upper-cased key as GetVirtualObject; only a
    /// null or empty name still throws.
    /// </summary>
    public bool VirtualObjectExists(string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      return virtualObjects.ContainsKey(objectName.ToUpperInvariant());
    }

    /// <summary>
    /// Factory for this schema's object type. CreateContact and CreateLine call it directly to
    /// build shapes outside the registered object list.
    /// </summary>
    protected override MetadataObject CreateObjectInternal()
    {
      return new FreshBooksMetadataObject(this);
    }

    internal FreshBooksMetadataObject AddObject(string name)
    {
      // The cast succeeds only if the base returns a FreshBooksMetadataObject; any other type
      // raises InvalidCastException here.
      return (FreshBooksMetadataObject)base.AddObject(name);
    }

    /// <summary>
    /// Registers each top-level object and each line object in a fixed order. The line objects
    /// refer to their parents by name (Estimate, Invoice, Recurring), and relations are only worked
    /// out later, in LoadObject.
    /// </summary>
    protected override void LoadObjects()
    {
      AddCategory();
      AddClient();
      AddEstimate();
      AddEstimateLine();
      AddExpense();
      AddGateway();
      AddInvoice();
      AddInvoiceLine();
      AddItem();
      AddLanguage();
      AddPayment();
      AddProject();
      AddReceipt();
      AddRecurring();
      AddRecurringLine();
      AddStaff();
      AddTask();
      AddTax();
      AddTimeEntry();
      AddContractor();
    }

    /// <summary>
    /// Relations are built per object from whatever GetObjects returns when this runs, so an object
    /// that is not yet registered cannot be matched as a parent or a child.
    /// </summary>
    protected override void LoadObject(MetadataObject mdObject)
    {
      // Parent relations come first: foreign-key-like columns of this object are matched to other
      // objects' Id columns. Child relations follow: other objects' "<Name>Id" columns are matched
      // to this object's primary column.
      ProcessParentRelations(this, mdObject);
      ProcessChildRelations(this, mdObject);
    }

    /// <summary>
    /// Categories can nest: ParentId is flagged as an identifier, but its API name "parent_id"
    /// matches no object's Id API name, so ProcessParentRelations creates no relation for it.
    /// </summary>
    private void AddCategory()
    {
      FreshBooksMetadataObject mdObject = AddObject("Category");
      mdObject.ApiName = "category";
      AddIdColumn(mdObject, "Id", "category_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, true, false, false);
      // Eight arguments with an int last select the first AddColumn overload, so this column is
      // nullable, not required, filterable and 11 characters long.
      FreshBooksMetadataField field = AddColumn(mdObject, "ParentId", "parent_id", NativeType.String, false, false, true, 11);
      field.Identifier = true;
    }

    private void AddClient()
    {
      FreshBooksMetadataObject mdObject = AddObject("Client");
      mdObject.ApiName = "client";
      AddIdColumn(mdObject, "Id", "client_id");
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "Organization", "organization", NativeType.String, false, false, false, 255);
      AddColumn(mdObject, "Email", "email", NativeType.String, true, false, true, 100);
      AddColumn(mdObject, "Username", "username", NativeType.String, false, false, true);
      AddColumn(mdObject, "Password", "password", NativeType.String, false, true, false);
      // An array column whose elements use the "Contact" shape; that name matches the key
      // GetVirtualObject builds for the shape created in CreateContact.
      FreshBooksMetadataField field = AddColumn(mdObject, "Contacts", "contacts", NativeType.Array, false, false, false);
      field.ArrayObject = "Contact";
      AddColumn(mdObject, "WorkPhone", "work_phone", NativeType.String, false, false, false, 25);
      AddColumn(mdObject, "HomePhone", "home_phone", NativeType.String, false, false, false, 25);
      AddColumn(mdObject, "Mobile", "mobile", NativeType.String, false, false, false, 25);
      AddColumn(mdObject, "Fax", "fax", NativeType.String, false, false, false, 25);
      // The extra false selects the nullable overload. Because the column is not required it
      // becomes non-nullable with HasDefault set, and its length of 10 equals the length of
      // Language.Code.
      field = AddColumn(mdObject, "Language", "language", NativeType.String, false, false, false, false, 10);
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false);
      // The API name has no dot, so it is stored whole, '@' included, with no parent nodes.
      AddColumn(mdObject, "CreditCurrency", "credit@currency", NativeType.String, false, true, false);
      AddColumn(mdObject, "CreditValue", "credit", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "Credits", "credits", NativeType.String, false, true, false);
      // An explicit length is kept as given (200000 here); only a length of 0 on a string column
      // is raised to 2000.
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, true, 200000);
      AddColumn(mdObject, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "PrimaryCity", "p_city", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "PrimaryState", "p_state", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "PrimaryCountry", "p_country", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "PrimaryCode", "p_code", NativeType.String, false, false, false, 13);
      AddColumn(mdObject, "SecondaryStreet1", "s_street1", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "SecondaryStreet2", "s_street2", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "SecondaryCity", "s_city", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "SecondaryState", "s_state", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "SecondaryCountry", "s_country", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "SecondaryCode", "s_code", NativeType.String, false, false, false, 13);
      AddColumn(mdObject, "Url", "url", NativeType.String, false, true, false);
      AddColumn(mdObject, "AuthUrl", "auth_url", NativeType.String, false, true, false);
      // A dotted API name is split at the last dot: this column gets ApiName "client_view" and
      // ParentNodes ["links"].
      AddColumn(mdObject, "Links_ClientView", "links.client_view", NativeType.String, false, true, false);
      AddColumn(mdObject, "Links_View", "links.view", NativeType.String, false, true, false);
      AddColumn(mdObject, "Links_Statement", "links.statement", NativeType.String, false, true, false);
      AddColumn(mdObject, "VatName", "vat_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "VatNumber", "vat_number", NativeType.String, false, false, false);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true);
    }

    private void AddEstimate()
    {
      FreshBooksMetadataObject mdObject = AddObject("Estimate");
      mdObject.ApiName = "estimate";
      AddIdColumn(mdObject, "Id", "estimate_id");
      // Non-nullable and not required, so AddColumn gives it Createable true, Updateable true,
      // Nullable false and HasDefault true. Unique is added only after the shared setup.
      FreshBooksMetadataField field = AddColumn(mdObject, "Number", "number", NativeType.String, false, false, false, false, 11);
      field.Unique = true;
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Contacts", "contacts", NativeType.Array, false, false, false);
      field.ArrayObject = "Contact";
      // Read-only and not required, so it can be neither created nor updated. Its API name
      // "staff_id" still matches Staff's Id, which makes Staff a parent of Estimate.
      field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, false, true, false, 11);
      field.Identifier = true;
      // A length of 0 on a string column becomes 2000 inside AddColumn. Because nullable is false,
      // the column is also marked HasDefault.
      AddColumn(mdObject, "Organization", "organization", NativeType.String, false, false, false, false, 0);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryCity", "p_city", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryState", "p_state", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryCountry", "p_country", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryCode", "p_code", NativeType.String, false, false, false);
      AddColumn(mdObject, "VatName", "vat_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "VatNumber", "vat_number", NativeType.String, false, false, false);
      AddColumn(mdObject, "PoNumber", "po_number", NativeType.String, false, false, false);
      AddColumn(mdObject, "Status", "status", NativeType.String, false, false, false, false, 0);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true);
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 0);
      field = AddColumn(mdObject, "Language", "language", NativeType.String, false, false, false, false, 10);
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Terms", "terms", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Discount", "discount", NativeType.Decimal, false, false, false, false, 0);
      AddColumn(mdObject, "Url", "url", NativeType.String, false, true, false);
      AddColumn(mdObject, "AuthUrl", "auth_url", NativeType.String, false, true, false);
      AddColumn(mdObject, "Links_ClientView", "links.client_view", NativeType.String, false, true, false);
      AddColumn(mdObject, "Links_View", "links.view", NativeType.String, false, true, false);
      // The element shape is the registered EstimateLine object. Its AggregateField "lines" equals
      // this column's API name.
      field = AddColumn(mdObject, "Lines", "lines", NativeType.Array, false, false, false);
      field.ArrayObject = "EstimateLine";
    }

    /// <summary>
    /// Line items are exposed as their own read-only object, with Virtual set, tied to Estimate
    /// through Parent and the "lines" aggregate field. It has no Id column, so
    /// ProcessChildRelations finds no primary column and adds no children for it.
    /// </summary>
    private void AddEstimateLine()
    {
      FreshBooksMetadataObject mdObject = AddObject("EstimateLine");
      mdObject.ApiName = "line";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;
      mdObject.Virtual = true;
      mdObject.Parent = "Estimate";
      mdObject.AggregateField = "lines";
      // This is its only column ending in "Id". The API name "estimate_id" equals Estimate's Id
      // API name, so ProcessParentRelations links EstimateLine to Estimate as its parent.
      AddColumn(mdObject, "EstimateId", "estimate_id", NativeType.String, false, true, true, 11);
      AddColumn(mdObject, "Name", "name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Order", "order", NativeType.Integer, false, true, false);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, true, false);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false);
      AddColumn(mdObject, "Type", "type", NativeType.String, false, true, false);
    }

    private void AddExpense()
    {
      FreshBooksMetadataObject mdObject = AddObject("Expense");
      mdObject.ApiName = "expense";
      AddIdColumn(mdObject, "Id", "expense_id");
      // Required columns are never nullable. Create is allowed and so is update, because readOnly
      // is false.
      FreshBooksMetadataField field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, true, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "CategoryId", "category_id", NativeType.String, true, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "ProjectId", "project_id", NativeType.String, false, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, false, false, false, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, true, false, false);
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false);
      AddColumn(mdObject, "Vendor", "vendor", NativeType.String, false, false, false);
      AddColumn(mdObject, "Status", "status", NativeType.String, false, false, false);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "Tax1Amount", "tax1_amount", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "Tax2Amount", "tax2_amount", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "CompoundTax", "compound_tax", NativeType.Boolean, false, true, false);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true);
      AddColumn(mdObject, "HasReceipt", "has_receipt", NativeType.Boolean, false, true, false);
    }

    /// <summary>
    /// Gateway has no AddIdColumn call, so it has no primary column: no child relations are built
    /// for it, and no other object can match it as a parent.
    /// </summary>
    private void AddGateway()
    {
      FreshBooksMetadataObject mdObject = AddObject("Gateway");
      mdObject.ApiName = "gateway";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;
      AddColumn(mdObject, "Name", "name", NativeType.String, false, false, false);
      // Filterable even though the object itself cannot be created, updated or deleted.
      AddColumn(mdObject, "AutobillCapable", "autobill_capable", NativeType.Boolean, false, false, true);
    }

    private void AddInvoice()
    {
      FreshBooksMetadataObject mdObject = AddObject("Invoice");
      mdObject.ApiName = "invoice";
      AddIdColumn(mdObject, "Id", "invoice_id");
      FreshBooksMetadataField field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Contacts", "contacts", NativeType.Array, false, false, false);
      field.ArrayObject = "Contact";
      field = AddColumn(mdObject, "Number", "number", NativeType.String, false, false, true, false, 11);
      field.Unique = true;
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 0);
      field = AddColumn(mdObject, "Language", "language", NativeType.String, false, false, false, false, 10);
      AddColumn(mdObject, "AmountOutstanding", "amount_outstanding", NativeType.Decimal, false, true, false);
      // Filterable and non-nullable, and limited to the listed values through AddEnumValues.
      field = AddColumn(mdObject, "Status", "status", NativeType.String, false, false, true, false, 0);
      // The status is restricted to these values, each stored with an identical name and
      // value.
      AddEnumValues(field, new string[] { "draft", "sent", "viewed", "disputed", "paid", "partial", "auto-paid", "failed" });
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true);
      AddColumn(mdObject, "PoNumber", "po_number", NativeType.String, false, false, false);
      AddColumn(mdObject, "Discount", "discount", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false);
      AddColumn(mdObject, "Terms", "terms", NativeType.String, false, false, false);
      AddColumn(mdObject, "Url", "url", NativeType.String, false, true, false);
      AddColumn(mdObject, "AuthUrl", "auth_url", NativeType.String, false, true, false);
      AddColumn(mdObject, "Links_ClientView", "links.client_view", NativeType.String, false, true, false);
      AddColumn(mdObject, "Links_View", "links.view", NativeType.String, false, true, false);
      AddColumn(mdObject, "Links_Edit", "links.edit", NativeType.String, false, true, false);
      AddColumn(mdObject, "ReturnUri", "return_uri", NativeType.String, false, false, false);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true);
      // Read-only, but filterable, and matched to Recurring's Id by API name, which makes
      // Recurring a parent of Invoice.
      field = AddColumn(mdObject, "RecurringId", "recurring_id", NativeType.String, false, true, true, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Organization", "organization", NativeType.String, false, false, false);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryCity", "p_city", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryState", "p_state", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryCountry", "p_country", NativeType.String, false, false, false);
      AddColumn(mdObject, "PrimaryCode", "p_code", NativeType.String, false, false, false);
      AddColumn(mdObject, "VatName", "vat_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "VatNumber", "vat_number", NativeType.String, false, false, false);
      field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, false, true, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Lines", "lines", NativeType.Array, false, false, false);
      field.ArrayObject = "InvoiceLine";
    }

    private void AddInvoiceLine()
    {
      FreshBooksMetadataObject mdObject = AddObject("InvoiceLine");
      mdObject.ApiName = "line";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;
      mdObject.Virtual = true;
      mdObject.Parent = "Invoice";
      mdObject.AggregateField = "lines";
      // The shared Id setup fixes a length of 11. Changing Length after the call overrides it,
      // here to 23.
      FreshBooksMetadataField field = AddIdColumn(mdObject, "Id", "line_id");
      field.Length = 23;
      AddColumn(mdObject, "InvoiceId", "invoice_id", NativeType.String, false, true, true, 11);
      AddColumn(mdObject, "Name", "name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Order", "order", NativeType.Integer, false, true, false);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, true, false);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false);
      AddColumn(mdObject, "Type", "type", NativeType.String, false, true, false);
    }

    private void AddItem()
    {
      FreshBooksMetadataObject mdObject = AddObject("Item");
      mdObject.ApiName = "item";
      AddIdColumn(mdObject, "Id", "item_id");
      // Column names are used exactly as written, including the lower case; the second argument is
      // only the API name.
      AddColumn(mdObject, "name", "name", NativeType.String, true, false, false);
      AddColumn(mdObject, "description", "description", NativeType.String, false, false, false);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, false, false);
      FreshBooksMetadataField field = AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, false, false);
      // HasDefault is set by hand on a nullable column, since AddColumn sets it only for
      // non-nullable ones. The default is kept as the text "1".
      field.HasDefault = true;
      field.DefaultValue = "1";
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true);
      AddColumn(mdObject, "Inventory", "inventory", NativeType.Decimal, false, false, false);
    }

    /// <summary>
    /// A read-only lookup object keyed by Code rather than by an Id column, so the generic Id
    /// matching cannot link it; ProcessParentRelations and ProcessChildRelations wire it up by name
    /// instead.
    /// </summary>
    private void AddLanguage()
    {
      FreshBooksMetadataObject mdObject = AddObject("Language");
      mdObject.ApiName = "language";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;
      // Marked primary by hand, which lets ProcessChildRelations treat Code as this object's key,
      // and made non-nullable unlike a default column.
      FreshBooksMetadataField field = AddColumn(mdObject, "Code", "code", NativeType.String, false, false, false, 10);
      field.Primary = true;
      field.Nullable = false;
      AddColumn(mdObject, "Name", "name", NativeType.String, false, false, false);
    }

    private void AddPayment()
    {
      FreshBooksMetadataObject mdObject = AddObject("Payment");
      mdObject.ApiName = "payment";
      AddIdColumn(mdObject, "Id", "payment_id");
      FreshBooksMetadataField field = AddColumn(mdObject, "InvoiceId", "invoice_id", NativeType.String, false, false, true, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true);
      field = AddColumn(mdObject, "Type", "type", NativeType.String, false, false, false, false, 0);
      // Each listed entry is stored with the same text as both its name and its value.
      AddEnumValues(field, new string[] { 
        "Cash", "Check", "Credit", "Credit Card", "Bank Transfer", "Debit", "PayPal", "2Checkout", "VISA", "MASTERCARD", "DISCOVER", "NOVA", "AMEX", "DINERS", "EUROCARD", "JCB", 
        "ACH"
       });
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false);
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, false, false, true, 11);
      field.Identifier = true;
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 0);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true);
      // Split into ApiName "reference_id" with ParentNodes ["gateway_transaction"]. The name ends
      // in "Id", but no object has an Id column with that API name, so no parent relation is
      // created.
      field = AddColumn(mdObject, "GatewayTransaction_ReferenceId", "gateway_transaction.reference_id", NativeType.String, false, true, false, 11);
      field.Identifier = true;
      AddColumn(mdObject, "GatewayTransaction_GatewayName", "gateway_transaction.gateway_name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, false, false, false);
    }

    private void AddProject()
    {
      FreshBooksMetadataObject mdObject = AddObject("Project");
      mdObject.ApiName = "project";
      AddIdColumn(mdObject, "Id", "project_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, true, false, false);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, false, false);
      FreshBooksMetadataField field = AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false);
      field.HasDefault = true;
      // Default stored as the text "0"; the column stays nullable.
      field.DefaultValue = "0";
      field = AddColumn(mdObject, "BillMethod", "bill_method", NativeType.String, true, false, false);
      AddEnumValues(field, new string[] { "task-rate", "flat-rate", "project-rate", "staff-rate" });
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, false, false, false, 11);
      field.Identifier = true;
      // A dotted path, so the column is stored as "hours" under the parent node "budget".
      AddColumn(mdObject, "HourBudget", "budget.hours", NativeType.Decimal, false, false, false, false, 0);
      field = AddColumn(mdObject, "Tasks", "tasks", NativeType.Array, false, false, false);
      field.ArrayObject = "Task";
      // A read-only array of Staff elements. Other arrays in this schema stay writable.
      field = AddColumn(mdObject, "Staff", "staff", NativeType.Array, false, true, false);
      field.ArrayObject = "Staff";
      field = AddColumn(mdObject, "ProjectManagerId", "project_manager_id", NativeType.String, false, false, false, false, 11);
      field.Identifier = true;
      AddColumn(mdObject, "ExternalField", "external", NativeType.String, false, true, false, false, 0);
      field = AddColumn(mdObject, "Contractors", "contractors", NativeType.Array, false, false, false);
      field.ArrayObject = "Contractor";
    }

    private void AddReceipt()
    {
      FreshBooksMetadataObject mdObject = AddObject("Receipt");
      mdObject.ApiName = "receipt";
      // Primary, unique and identifier flags are set after creation instead of using AddIdColumn,
      // so this key stays createable and updateable. Being primary, it is skipped in Receipt's own
      // parent matching, yet Expense's child matching still finds it by the name "ExpenseId".
      FreshBooksMetadataField field = AddColumn(mdObject, "ExpenseId", "expense_id", NativeType.String, true, false, false, 11);
      field.Primary = true;
      field.Unique = true;
      field.Identifier = true;
      // Longer than the 2000 that a string of length 0 would get.
      AddColumn(mdObject, "Image", "image", NativeType.String, true, false, false, 4000);
    }

    private void AddRecurring()
    {
      FreshBooksMetadataObject mdObject = AddObject("Recurring");
      mdObject.ApiName = "recurring";
      AddIdColumn(mdObject, "Id", "recurring_id");
      // Length 20, with values restricted to the listed frequencies.
      FreshBooksMetadataField field = AddColumn(mdObject, "Frequency", "frequency", NativeType.String, false, false, false, false, 20);
      AddEnumValues(field, new string[] { "weekly", "2 weeks", "4 weeks", "monthly", "2 months", "3 months", "6 months", "yearly", "2 years" });
      field = AddColumn(mdObject, "Occurrences", "occurrences", NativeType.Integer, false, false, false, false, 0);
      // Unsigned is set only here among the columns, after the shared setup.
      field.Unsigned = true;
      AddColumn(mdObject, "Stopped", "stopped", NativeType.Boolean, false, false, false, false, 0);
      field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, false, true, false, 11);
      field.Identifier = true;
      AddColumn(mdObject, "ProrateDays", "prorate_days", NativeType.Integer, false, false, true, false, 0);
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 25);
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Contacts", "contacts", NativeType.Array, false, false, false);
      field.ArrayObject = "Contact";
      AddColumn(mdObject, "Organization", "organization", NativeType.String, false, false, false, false, 255);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "PrimaryCity", "p_city", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "PrimaryState", "p_state", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "PrimaryCountry", "p_country", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryCode", "p_code", NativeType.String, false, false, false, 13);
      AddColumn(mdObject, "VatName", "vat_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "VatNumber", "vat_number", NativeType.String, false, false, false);
      field = AddColumn(mdObject, "Language", "language", NativeType.String, false, false, false, false, 10);
      AddColumn(mdObject, "PoNumber", "po_number", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Status", "status", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false);
      AddColumn(mdObject, "Terms", "terms", NativeType.String, false, false, false);
      AddColumn(mdObject, "Discount", "discount", NativeType.Decimal, false, false, false, false, 0);
      AddColumn(mdObject, "ReturnUri", "return_uri", NativeType.String, false, false, false);
      AddColumn(mdObject, "SendSnailMail", "send_snail_mail", NativeType.Boolean, false, false, false, false, 0);
      AddColumn(mdObject, "SendEmail", "send_email", NativeType.Boolean, false, false, false, false, 0);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true);
      // The autobill card columns share the parent path "autobill" and then "card" or
      // "card.expiration"; each is nullable and marked HasDefault by hand.
      field = AddColumn(mdObject, "Autobill_GatewayName", "autobill.gateway_name", NativeType.String, false, false, false);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Autobill_Card_Number", "autobill.card.number", NativeType.String, false, false, false);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Autobill_Card_Name", "autobill.card.name", NativeType.String, false, false, false);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Autobill_Card_Expiration_Month", "autobill.card.expiration.month", NativeType.String, false, false, false);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Autobill_Card_Expiration_Year", "autobill.card.expiration.year", NativeType.String, false, false, false);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Lines", "lines", NativeType.Array, false, false, false);
      field.ArrayObject = "RecurringLine";
    }

    /// <summary>
    /// Same shape as InvoiceLine, but tied to Recurring. RecurringId has API name "recurring_id",
    /// which matches Recurring's Id, so parent matching links the two.
    /// </summary>
    private void AddRecurringLine()
    {
      FreshBooksMetadataObject mdObject = AddObject("RecurringLine");
      mdObject.ApiName = "line";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;
      mdObject.Virtual = true;
      mdObject.Parent = "Recurring";
      mdObject.AggregateField = "lines";
      FreshBooksMetadataField field = AddIdColumn(mdObject, "Id", "line_id");
      field.Length = 23;
      AddColumn(mdObject, "RecurringId", "recurring_id", NativeType.String, false, true, true, 11);
      AddColumn(mdObject, "Name", "name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Order", "order", NativeType.Integer, false, true, false);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, true, false);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, true, false);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false);
      AddColumn(mdObject, "Type", "type", NativeType.String, false, true, false);
    }

    private void AddStaff()
    {
      FreshBooksMetadataObject mdObject = AddObject("Staff");
      mdObject.ApiName = "staff";
      AddIdColumn(mdObject, "Id", "staff_id");
      // Not required, so with nullable false it becomes non-nullable with HasDefault; it is 100
      // characters long.
      AddColumn(mdObject, "UserName", "username", NativeType.String, false, false, false, false, 100);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, true, false, false, 100);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, true, false, false, 100);
      AddColumn(mdObject, "Email", "email", NativeType.String, true, false, false, 100);
      AddColumn(mdObject, "BusinessPhone", "business_phone", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "MobilePhone", "mobile_phone", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "HomePhone", "home_phone", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "Fax", "fax", NativeType.String, false, false, false, 100);
      // Eight arguments with an int last, so this is the nullable overload. Decimal columns get
      // scale 8 and precision 25 regardless of the length given.
      AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "LastLogin", "last_login", NativeType.Datetime, false, true, false, 0);
      AddColumn(mdObject, "NumberOfLogins", "number_of_logins", NativeType.Integer, false, true, false, false, 0);
      AddColumn(mdObject, "SignupDate", "signup_date", NativeType.Datetime, false, true, false, false, 0);
      AddColumn(mdObject, "Street1", "street1", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Street2", "street2", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "City", "city", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "State", "state", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Country", "country", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Code", "code", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false, 0);
      // An array whose elements use the registered Project shape.
      FreshBooksMetadataField field = AddColumn(mdObject, "Projects", "projects", NativeType.Array, false, false, false);
      field.ArrayObject = "Project";
    }

    private void AddTask()
    {
      FreshBooksMetadataObject mdObject = AddObject("Task");
      mdObject.ApiName = "task";
      AddIdColumn(mdObject, "Id", "task_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, true, false, false);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, false, false);
      AddColumn(mdObject, "Billable", "billable", NativeType.Boolean, false, false, false);
      AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true);
      // The API name "project_id" matches Project's Id, so parent matching makes Project a parent
      // of Task. Project's child matching finds this column again by the name "ProjectId".
      FreshBooksMetadataField field = AddColumn(mdObject, "ProjectId", "project_id", NativeType.String, false, true, true, 11);
      field.Identifier = true;
    }

    private void AddTax()
    {
      FreshBooksMetadataObject mdObject = AddObject("Tax");
      mdObject.ApiName = "tax";
      AddIdColumn(mdObject, "Id", "tax_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, true, false, false);
      AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "Number", "number", NativeType.String, false, false, false, 11);
      AddColumn(mdObject, "Compound", "compound", NativeType.Boolean, false, false, true);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true);
    }

    private void AddTimeEntry()
    {
      FreshBooksMetadataObject mdObject = AddObject("TimeEntry");
      mdObject.ApiName = "time_entry";
      AddIdColumn(mdObject, "Id", "time_entry_id");
      // Not required, and the extra false makes it non-nullable with HasDefault while it stays
      // writable.
      FreshBooksMetadataField field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, false, false, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "ProjectId", "project_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "TaskId", "task_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Hours", "hours", NativeType.Decimal, false, false, false, false, 0);
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false);
      AddColumn(mdObject, "Billed", "billed", NativeType.Boolean, false, true, false);
    }

    private void AddContractor()
    {
      FreshBooksMetadataObject mdObject = AddObject("Contractor");
      mdObject.ApiName = "contractor";
      AddIdColumn(mdObject, "Id", "contractor_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, false, false, false);
      // Required, so both Createable and Nullable follow from that; Unique is added afterward.
      FreshBooksMetadataField field = AddColumn(mdObject, "Email", "email", NativeType.String, true, false, false, 100);
      field.Unique = true;
      // Read-only, so neither createable nor updateable, and limited to two values.
      field = AddColumn(mdObject, "Status", "status", NativeType.String, false, true, false, false, 0);
      AddEnumValues(field, new string[] { "invited", "accepted" });
      AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false, false, 0);
      field = AddColumn(mdObject, "TaskId", "task_id", NativeType.String, true, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Projects", "projects", NativeType.Array, false, false, false);
      field.ArrayObject = "Project";
    }

    private void CreateContact()
    {
      // Built through the factory instead of AddObject, so the name must be set here by hand. The
      // finished shape is kept only in virtualObjects.
      FreshBooksMetadataObject mdObject = (FreshBooksMetadataObject)CreateObjectInternal();
      mdObject.Name = "Contact";
      mdObject.ApiName = "contact";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;
      AddIdColumn(mdObject, "Id", "contact_id");
      AddColumn(mdObject, "Email", "email", NativeType.String, true, false, false);
      AddColumn(mdObject, "Username", "username", NativeType.String, false, false, false);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "Phone1", "phone1", NativeType.String, false, false, false);
      AddColumn(mdObject, "Phone2", "phone2", NativeType.String, false, false, false);
      // The key is the upper-cased name, "CONTACT", matching what GetVirtualObject and
      // VirtualObjectExists compute from their argument.
      virtualObjects.Add(mdObject.Name.ToUpperInvariant(), mdObject);
    }

    /// <summary>
    /// A generic line shape without an Id column, stored under "LINE". All of its columns are
    /// writable even though the object itself is not.
    /// </summary>
    private void CreateLine()
    {
      FreshBooksMetadataObject mdObject = (FreshBooksMetadataObject)CreateObjectInternal();
      mdObject.Name = "Line";
      mdObject.ApiName = "line";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;
      AddColumn(mdObject, "Name", "name", NativeType.String, false, false, false);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, false, false);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, false, false);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, false, false);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.String, false, false, false);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.String, false, false, false);
      AddColumn(mdObject, "Type", "type", NativeType.String, false, false, false);
      virtualObjects.Add(mdObject.Name.ToUpperInvariant(), mdObject);
    }

    /// <summary>
    /// Standard key column: an 11-character string that is primary, unique, identifier and
    /// filterable, never nullable and never written by clients. ProcessParentRelations matches
    /// foreign columns against this column's ApiName, and ProcessChildRelations uses it as the
    /// parent key.
    /// </summary>
    private FreshBooksMetadataField AddIdColumn(FreshBooksMetadataObject mdObject, string name, string apiName)
    {
      FreshBooksMetadataField field = (FreshBooksMetadataField)mdObject.AddField(name);
      field.ApiName = apiName;
      field.NativeType = (int)NativeType.String;
      // The DbType is always derived from NativeType in the same way, so the two cannot drift
      // apart.
      field.DbType = NativeTypeToDbType(NativeType.String);
      field.Primary = true;
      field.Unique = true;
      field.Createable = false;
      field.Updateable = false;
      field.Sortable = false;
      field.Required = false;
      field.Nullable = false;
      field.Filterable = true;
      field.Length = 11;
      field.Identifier = true;
      return field;
    }

    /// <summary>
    /// Overload for ordinary nullable columns. It is chosen when the eighth argument is an int or
    /// is absent, and it passes nullable true to the full version.
    /// </summary>
    private FreshBooksMetadataField AddColumn(FreshBooksMetadataObject mdObject, string name, string apiName, NativeType type, bool required, bool readOnly, bool filterable, int length = 0)
    {
      return AddColumn(mdObject, name, apiName, type, required, readOnly, filterable, true, length);
    }

    /// <summary>
    /// Builds one column and derives its access flags, nullability, default flag, length and
    /// decimal precision from the arguments. Calls that need a non-nullable optional column pass
    /// the extra bool as false.
    /// </summary>
    private FreshBooksMetadataField AddColumn(FreshBooksMetadataObject mdObject, string name, string apiName, NativeType type, bool required, bool readOnly, bool filterable, bool nullable, int length = 0)
    {
      FreshBooksMetadataField field = (FreshBooksMetadataField)mdObject.AddField(name);
      // API names without a dot are stored as given. For a name with dots, the text after the last
      // dot becomes ApiName and the earlier parts become ParentNodes; for example
      // "autobill.card.number" gives "number" and ["autobill", "card"].
      if (apiName.IndexOf('.') == -1)
        field.ApiName = apiName;
      else
      {
        field.ApiName = apiName.Substring(apiName.LastIndexOf('.') + 1);
        field.ParentNodes = apiName.Substring(0, apiName.LastIndexOf('.')).Split(new char[] { '.' });
      }
      field.NativeType = (int)type;
      field.DbType = NativeTypeToDbType(type);
      // A required column stays createable even when readOnly is set. For example, required true
      // with readOnly true gives Createable true and Updateable false.
      field.Createable = !readOnly || required;
      field.Updateable = !readOnly;
      field.Required = required;
      // Required columns are never nullable. For other columns, choosing nullable false marks
      // HasDefault, and nullable true leaves HasDefault false unless a caller sets it later.
      if (required)
        field.Nullable = false;
      else
      {
        field.Nullable = nullable;
        field.HasDefault = !nullable;
      }
      field.Filterable = filterable;
      field.Sortable = false;
      field.Length = length;
      // Only a string-typed column given length 0 falls back to 2000. Array columns map to
      // DbType.String, so they also receive 2000.
      if (field.Length == 0 && field.DbType == DbType.String)
        field.Length = 2000;
      else
        if (field.DbType == DbType.Decimal)
        {
          field.Scale = 8;
          field.Precision = 25;
        }
      return field;
    }

    private void ProcessParentRelations(ServiceMetadataBase metadata, MetadataObject mdObject)
    {
      // Candidate parents are all other objects. Candidate foreign keys are this object's
      // non-primary columns whose name ends with "Id".
      IEnumerable<IMetadataObject> objects = metadata.GetObjects().Where(x => x.Name != mdObject.Name);
      IEnumerable<IMetadataField> relFields = mdObject.Fields.Where(x => !x.Primary && x.Name.EndsWith("Id"));

      foreach (IMetadataField item in relFields)
      {
        // Matches by API name, not by column name: Expense.StaffId ("staff_id") finds Staff
        // because Staff's Id has ApiName "staff_id". SingleOrDefault throws
        // InvalidOperationException if two objects have an Id with the same API name.
        IMetadataObject relatedObject = objects.SingleOrDefault(x => x.FieldExists("Id") && ((FreshBooksMetadataField)x.GetField("Id")).ApiName == ((FreshBooksMetadataField)item).ApiName);
        // Columns such as Category.ParentId or Project.ProjectManagerId have no matching Id API
        // name, so they are skipped without a relation.
        if (relatedObject == null)
          continue;
        MetadataRelation relation = mdObject.AddParentRelation(relatedObject.Name);
        relation.Field = item;
        relation.RelatedObject = relatedObject.Name;
        relation.RelatedField = "Id";
      }

      // Language is keyed by Code, and the column pointing to it is named "Language", not "...Id",
      // so the generic matching cannot see it. These three objects are linked by hand, and the
      // else branch of ProcessChildRelations mirrors exactly them.
      if (mdObject.Name == "Client" || mdObject.Name == "Invoice" || mdObject.Name == "Estimate")
      {
        MetadataRelation relation = mdObject.AddParentRelation("Language");
        relation.Field = mdObject.GetField("Language");
        relation.RelatedObject = "Language";
        relation.RelatedField = "Code";
      }
    }

    private void ProcessChildRelations(ServiceMetadataBase metadata, MetadataObject mdObject)
    {
      // For every object except Language, children are found by the column name "<Name>Id" on
      // other objects. For example, Client yields "ClientId", found in Estimate, Expense, Invoice,
      // Payment, Project and Recurring.
      if (mdObject.Name != "Language")
      {
        // SingleOrDefault throws if an object has more than one primary column. Objects with none,
        // such as Gateway or EstimateLine, get no child relations.
        IMetadataField field = mdObject.Fields.SingleOrDefault(x => x.Primary);
        if (field == null)
          return;
        string relField = mdObject.Name + "Id";
        // This match is by column name, while the parent side matches by API name. The two sides
        // therefore agree only where names and API names correspond; Expense, for instance, finds
        // Receipt as a child through Receipt's primary ExpenseId, which Receipt's own parent
        // matching skips.
        IEnumerable<IMetadataObject> objects = metadata.GetObjects().Where(x => x.Name != mdObject.Name && x.FieldExists(relField));
        foreach (IMetadataObject obj in objects)
        {
          MetadataRelation relation = mdObject.AddChildRelation(obj.Name);
          relation.Field = field;
          relation.RelatedObject = obj.Name;
          relation.RelatedField = relField;
        }
      }
      else
      {
        // Language's key is Code, and its children hold it in a column named "Language". These
        // three relations match the ones ProcessParentRelations adds on the child side.
        MetadataRelation relation = mdObject.AddChildRelation("Client");
        relation.Field = mdObject.GetField("Code");
        relation.RelatedObject = "Client";
        relation.RelatedField = "Language";

        relation = mdObject.AddChildRelation("Invoice");
        relation.Field = mdObject.GetField("Code");
        relation.RelatedObject = "Invoice";
        relation.RelatedField = "Language";

        relation = mdObject.AddChildRelation("Estimate");
        relation.Field = mdObject.GetField("Code");
        relation.RelatedObject = "Estimate";
        relation.RelatedField = "Language";
      }
    }

    private void AddEnumValues(MetadataField field, string[] values)
    {
      // An empty list leaves the field unchanged, so Enum stays as it was.
      if (values.Length > 0)
      {
        MetadataEnumValue[] enumValues = new MetadataEnumValue[values.Length];
        for (int j = 0; j < values.Length; j++)
        {
          // Each entry uses the same text as both name and value, so the stored value is the
          // display text itself.
          enumValues[j] = new MetadataEnumValue();
          enumValues[j].Name = values[j];
          enumValues[j].Value = values[j];
        }

        field.Enum = true;
        field.EnumValues = enumValues;
      }
    }

    /// <summary>
    /// Maps the schema's native type to the System.Data type used for lengths and precision in
    /// AddColumn. Array columns are carried as strings, and any other NativeType value throws
    /// NotSupportedException while the schema is being built.
    /// </summary>
    private DbType NativeTypeToDbType(NativeType nType)
    {
      switch (nType)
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
        default:
          throw new NotSupportedException(string.Format("Unexpected Native FreshBooks type '{0}'.", nType));
      }
    }
  }
}

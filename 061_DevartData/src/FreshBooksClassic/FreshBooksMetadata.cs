/*
 * Builds a fixed schema of FreshBooks objects and their columns on top of ServiceMetadataBase, and
 * shares it through one static instance. The constructor first builds two lookup-only virtual
 * objects, Contact and Line, and keeps them in a private dictionary. The regular objects are
 * registered in the LoadObjects override, and their relations are added object by object in the
 * LoadObject override. Every column goes through AddIdColumn or one of the AddColumn overloads,
 * which turn a dotted API path, a read-only flag and a length into field properties. Relations are
 * inferred by matching columns whose names end in Id against other objects' Id columns, plus fixed
 * links to Language.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Devart.Data.FreshBooksClassic
{
  /// <summary>
  /// Sealed with a private constructor, so SingletonInstance is the only instance this class
  /// creates.
  /// </summary>
  internal sealed class FreshBooksMetadata : ServiceMetadataBase
  {
    /// <summary>
    /// Initialised on first use of the type, and the constructor builds Contact and Line at that
    /// point, so both exist as soon as this field is read.
    /// </summary>
    public static FreshBooksMetadata SingletonInstance = new FreshBooksMetadata();
    /// <summary>
    /// Keyed by the upper-cased object name, so 'Contact', 'contact' and 'CONTACT' all reach the
    /// same entry. Only CreateContact and CreateLine add to it.
    /// </summary>
    private readonly Dictionary<string, FreshBooksMetadataObject> virtualObjects;

    /// <summary>
    /// Passes null to the base constructor, then fills virtualObjects. CreateContact and CreateLine
    /// use Dictionary.Add, which throws on a duplicate key, so each can run only once per instance.
    /// </summary>
    private FreshBooksMetadata()
      : base(null)
    {
      virtualObjects = new Dictionary<string, FreshBooksMetadataObject>();

      CreateContact();
      CreateLine();
    }

    /// <summary>
    /// Hides the base GetVirtualObject with a version typed to FreshBooksMetadataObject that reads
    /// only virtualObjects. A null or empty name throws ArgumentNullException, and an unknown name
    /// throws InvalidOperationException that quotes the name as given. For example, 'line' returns
    /// the Line object, while 'Lines' fails.
    /// </summary>
    public new FreshBooksMetadataObject GetVirtualObject(string objectName)
    {
      if (String.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      FreshBooksMetadataObject virtualObject;
      // ToUpperInvariant ignores the current culture. Keys are stored the same way in CreateContact and
      // CreateLine, so both sides must keep using the same casing call.
      if (!virtualObjects.TryGetValue(objectName.ToUpperInvariant(), out virtualObject))
        throw new InvalidOperationException(String.Format("Virtual Object '{0}' does not exist.", objectName));

      return virtualObject;
    }

    /// <summary>
    /// Runs the same argument check as GetVirtualObject, but returns false for an unknown name
    /// instead of throwing.
    /// </summary>
    public bool VirtualObjectExists(string objectName)
    {
      if (String.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      return virtualObjects.ContainsKey(objectName.ToUpperInvariant());
    }

    /// <summary>
    /// Makes every object created here a FreshBooksMetadataObject. The casts in AddObject,
    /// CreateContact and CreateLine depend on this type.
    /// </summary>
    protected override MetadataObject CreateObjectInternal()
    {
      return new FreshBooksMetadataObject(this);
    }

    /// <summary>
    /// Narrows the base AddObject result with a cast, which holds only while CreateObjectInternal
    /// returns FreshBooksMetadataObject. Each Add* method below starts with this call.
    /// </summary>
    internal new FreshBooksMetadataObject AddObject(string name)
    {
      return (FreshBooksMetadataObject)base.AddObject(name);
    }

    /// <summary>
    /// Registers twenty regular objects. ArrayObject values in these methods name other objects by
    /// string: Client's Contacts points at the virtual Contact, and Invoice's Lines points at
    /// InvoiceLine. Renaming an object therefore means updating those strings too.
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
    /// Both helpers search metadata.GetObjects(), so a relation can only reach objects that are
    /// already registered when this runs.
    /// </summary>
    protected override void LoadObject(MetadataObject mdObject)
    {
      ProcessParentRelations(this, mdObject);
      ProcessChildRelations(this, mdObject);
    }

    /// <summary>
    /// The Id column's API name category_id is what Expense.CategoryId matches when parent
    /// relations are inferred.
    /// </summary>
    private void AddCategory()
    {
      FreshBooksMetadataObject mdObject = AddObject("Category");
      mdObject.ApiName = "category";

      AddIdColumn(mdObject, "Id", "category_id");
      // Name is required, so AddColumn makes it non-nullable but keeps it createable. Its zero
      // length becomes 2000 because String maps to DbType.String.
      AddColumn(mdObject, "Name", "name", NativeType.String, true, false, false, 0);
      // ParentId ends in Id, so ProcessParentRelations tries it, but the match there is on the API
      // name parent_id. No Id column in this class uses that name, so no relation results.
      FreshBooksMetadataField field = AddColumn(mdObject, "ParentId", "parent_id", NativeType.String, false, false, true, 11);
      field.Identifier = true;
    }

    /// <summary>
    /// Client is one of three objects that also get a fixed parent relation to Language through
    /// their Language column.
    /// </summary>
    private void AddClient()
    {
      FreshBooksMetadataObject mdObject = AddObject("Client");
      mdObject.ApiName = "client";

      AddIdColumn(mdObject, "Id", "client_id");
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false, 50);
      AddColumn(mdObject, "Organization", "organization", NativeType.String, false, false, false, 255);
      AddColumn(mdObject, "Email", "email", NativeType.String, true, false, true, 100);
      AddColumn(mdObject, "Username", "username", NativeType.String, false, false, true, 0);
      AddColumn(mdObject, "Password", "password", NativeType.String, false, true, false, 0);
      // Array maps to DbType.String, so this column gets the 2000 default length. ArrayObject
      // names the virtual Contact built in the constructor, not a registered object.
      FreshBooksMetadataField field = AddColumn(mdObject, "Contacts", "contacts", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "Contact";
      AddColumn(mdObject, "WorkPhone", "work_phone", NativeType.String, false, false, false, 25);
      AddColumn(mdObject, "HomePhone", "home_phone", NativeType.String, false, false, false, 25);
      AddColumn(mdObject, "Mobile", "mobile", NativeType.String, false, false, false, 25);
      AddColumn(mdObject, "Fax", "fax", NativeType.String, false, false, false, 25);
      // Nine-argument overload with nullable false. Because the column is not required, Nullable
      // becomes false and HasDefault true, and the length of 10 is kept.
      field = AddColumn(mdObject, "Language", "language", NativeType.String, false, false, false, false, 10);
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, 0);
      // 'credit@currency' has no dot, so it is stored whole as the API name with no ParentNodes.
      AddColumn(mdObject, "CreditCurrency", "credit@currency", NativeType.String, false, true, false, 0);
      // AddColumn gives every Decimal column Scale 8 and Precision 25, whatever length is passed.
      AddColumn(mdObject, "CreditValue", "credit", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "Credits", "credits", NativeType.String, false, true, false, 0);
      // The explicit length of 200000 is kept, because AddColumn replaces only a zero length on a
      // string column.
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
      AddColumn(mdObject, "Url", "url", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "AuthUrl", "auth_url", NativeType.String, false, true, false, 0);
      // AddColumn splits this dotted path, storing client_view as ApiName and ['links'] as
      // ParentNodes.
      AddColumn(mdObject, "Links_ClientView", "links.client_view", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Links_View", "links.view", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Links_Statement", "links.statement", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "VatName", "vat_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "VatNumber", "vat_number", NativeType.String, false, false, false, 0);
      // Read-only but filterable: AddColumn makes it neither createable nor updateable, yet it can
      // still be used in conditions.
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true, 0);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true, 0);
    }

    /// <summary>
    /// ClientId and StaffId are matched by API name to Client.Id and Staff.Id, which gives Estimate
    /// those two parents.
    /// </summary>
    private void AddEstimate()
    {
      FreshBooksMetadataObject mdObject = AddObject("Estimate");
      mdObject.ApiName = "estimate";

      AddIdColumn(mdObject, "Id", "estimate_id");
      // The nullable-false overload gives Number Nullable false and HasDefault true. Unique is
      // then set on top.
      FreshBooksMetadataField field = AddColumn(mdObject, "Number", "number", NativeType.String, false, false, false, false, 11);
      field.Unique = true;
      // Required forces Nullable false. Because readOnly is false, the column is both createable
      // and updateable.
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Contacts", "contacts", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "Contact";
      // Read-only, so neither createable nor updateable. Its name still ends in Id, so it yields a
      // parent relation to Staff.
      field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, false, true, false, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Organization", "organization", NativeType.String, false, false, false, false, 0);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryCity", "p_city", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryState", "p_state", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryCountry", "p_country", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryCode", "p_code", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "VatName", "vat_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "VatNumber", "vat_number", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PoNumber", "po_number", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Status", "status", NativeType.String, false, false, false, false, 0);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true, 0);
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 0);
      field = AddColumn(mdObject, "Language", "language", NativeType.String, false, false, false, false, 10);
      // Filterable, and the nullable-false overload makes it non-nullable with HasDefault true.
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Terms", "terms", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Discount", "discount", NativeType.Decimal, false, false, false, false, 0);
      AddColumn(mdObject, "Url", "url", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "AuthUrl", "auth_url", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Links_ClientView", "links.client_view", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Links_View", "links.view", NativeType.String, false, true, false, 0);
      // Holds EstimateLine rows.
      field = AddColumn(mdObject, "Lines", "lines", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "EstimateLine";
    }

    /// <summary>
    /// A virtual child of Estimate, read from the parent's lines array. The object is not
    /// createable, updateable or deletable, and every column passes readOnly true. No column here
    /// is marked Primary, so ProcessChildRelations returns for it without adding relations. Its
    /// ApiName 'line' is shared with InvoiceLine, RecurringLine and the Line virtual object.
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
      // Equals the API name of Estimate's Lines column.
      mdObject.AggregateField = "lines";

      // Links to Estimate from both sides. Its API name estimate_id matches Estimate.Id in
      // ProcessParentRelations, and ProcessChildRelations on Estimate finds it by the column name
      // EstimateId.
      AddColumn(mdObject, "EstimateId", "estimate_id", NativeType.String, false, true, true, 11);
      AddColumn(mdObject, "Name", "name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Order", "order", NativeType.Integer, false, true, false, 0);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Type", "type", NativeType.String, false, true, false, 0);
    }

    /// <summary>
    /// StaffId, CategoryId, ProjectId and ClientId each resolve to a parent whose Id column has the
    /// same API name. Receipt links back to Expense through its ExpenseId column.
    /// </summary>
    private void AddExpense()
    {
      FreshBooksMetadataObject mdObject = AddObject("Expense");
      mdObject.ApiName = "expense";

      AddIdColumn(mdObject, "Id", "expense_id");
      // Required, so non-nullable, createable and updateable. It is not filterable.
      FreshBooksMetadataField field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, true, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "CategoryId", "category_id", NativeType.String, true, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "ProjectId", "project_id", NativeType.String, false, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, false, false, false, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, true, false, false, 0);
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Vendor", "vendor", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Status", "status", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true, 0);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "Tax1Amount", "tax1_amount", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "Tax2Amount", "tax2_amount", NativeType.Decimal, false, false, false, 0);
      // Boolean maps to DbType.Boolean and keeps length 0, since the 2000 default applies only to
      // string-typed columns.
      AddColumn(mdObject, "CompoundTax", "compound_tax", NativeType.Boolean, false, true, false, 0);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true, 0);
      AddColumn(mdObject, "HasReceipt", "has_receipt", NativeType.Boolean, false, true, false, 0);
    }

    /// <summary>
    /// Gateway has no Id column, so no object can pick it as a parent. No column is marked Primary
    /// either, so ProcessChildRelations stops early for it.
    /// </summary>
    private void AddGateway()
    {
      FreshBooksMetadataObject mdObject = AddObject("Gateway");
      mdObject.ApiName = "gateway";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;

      AddColumn(mdObject, "Name", "name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "AutobillCapable", "autobill_capable", NativeType.Boolean, false, false, true, 0);
    }

    /// <summary>
    /// Links to Client, Recurring and Staff come from the Id-suffixed columns below, and the link
    /// to Language is added by hand. Payment and InvoiceLine become its children through their
    /// InvoiceId columns.
    /// </summary>
    private void AddInvoice()
    {
      FreshBooksMetadataObject mdObject = AddObject("Invoice");
      mdObject.ApiName = "invoice";

      AddIdColumn(mdObject, "Id", "invoice_id");
      FreshBooksMetadataField field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Contacts", "contacts", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "Contact";
      // Filterable. The nullable-false overload gives it HasDefault true, and Unique is set
      // afterwards.
      field = AddColumn(mdObject, "Number", "number", NativeType.String, false, false, true, false, 11);
      field.Unique = true;
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 0);
      field = AddColumn(mdObject, "Language", "language", NativeType.String, false, false, false, false, 10);
      AddColumn(mdObject, "AmountOutstanding", "amount_outstanding", NativeType.Decimal, false, true, false, 0);
      field = AddColumn(mdObject, "Status", "status", NativeType.String, false, false, true, false, 0);
      // AddEnumValues splits this list on commas and uses each token as both Name and Value, so
      // 'auto-paid' is stored exactly as written.
      AddEnumValues(field, "draft,sent,viewed,disputed,paid,partial,auto-paid,failed");
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true, 0);
      AddColumn(mdObject, "PoNumber", "po_number", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Discount", "discount", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Terms", "terms", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Url", "url", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "AuthUrl", "auth_url", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Links_ClientView", "links.client_view", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Links_View", "links.view", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Links_Edit", "links.edit", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "ReturnUri", "return_uri", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true, 0);
      // Read-only but filterable. Its API name recurring_id matches Recurring.Id, which makes
      // Recurring a parent of Invoice.
      field = AddColumn(mdObject, "RecurringId", "recurring_id", NativeType.String, false, true, true, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Organization", "organization", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryCity", "p_city", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryState", "p_state", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryCountry", "p_country", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "PrimaryCode", "p_code", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "VatName", "vat_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "VatNumber", "vat_number", NativeType.String, false, false, false, 0);
      field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, false, true, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Lines", "lines", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "InvoiceLine";
    }

    /// <summary>
    /// A virtual child of Invoice like EstimateLine, but it has an Id column. ProcessChildRelations
    /// therefore runs for it and looks for a column named InvoiceLineId, which no object here has.
    /// </summary>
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

      FreshBooksMetadataField field = AddIdColumn(mdObject, "Id", "line_id");
      // Overrides the length of 11 set by AddIdColumn. RecurringLine's Id also uses the API name
      // line_id, so any Id-suffixed column with that API name would match both objects and make
      // the SingleOrDefault in ProcessParentRelations throw.
      field.Length = 23;
      AddColumn(mdObject, "InvoiceId", "invoice_id", NativeType.String, false, true, true, 11);
      AddColumn(mdObject, "Name", "name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Order", "order", NativeType.Integer, false, true, false, 0);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Type", "type", NativeType.String, false, true, false, 0);
    }

    private void AddItem()
    {
      FreshBooksMetadataObject mdObject = AddObject("Item");
      mdObject.ApiName = "item";

      AddIdColumn(mdObject, "Id", "item_id");
      AddColumn(mdObject, "name", "name", NativeType.String, true, false, false, 0);
      AddColumn(mdObject, "description", "description", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, false, false, 0);
      // Nullable through the eight-argument overload, so AddColumn leaves HasDefault false. It is
      // set here with a DefaultValue of '1', stored as a string.
      FreshBooksMetadataField field = AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, false, false, 0);
      field.HasDefault = true;
      field.DefaultValue = "1";
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true, 0);
      AddColumn(mdObject, "Inventory", "inventory", NativeType.Decimal, false, false, false, 0);
    }

    /// <summary>
    /// Language is keyed by Code, not by an Id column, so name-based inference never links to it.
    /// Both relation helpers add its links to Client, Invoice and Estimate by hand.
    /// </summary>
    private void AddLanguage()
    {
      FreshBooksMetadataObject mdObject = AddObject("Language");
      mdObject.ApiName = "language"; 
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;

      // AddColumn made this column nullable with no default. Primary and Nullable are changed
      // afterwards, and HasDefault stays false.
      FreshBooksMetadataField field = AddColumn(mdObject, "Code", "code", NativeType.String, false, false, false, 10);
      field.Primary = true;
      field.Nullable = false;
      AddColumn(mdObject, "Name", "name", NativeType.String, false, false, false, 0);
    }

    private void AddPayment()
    {
      FreshBooksMetadataObject mdObject = AddObject("Payment");
      mdObject.ApiName = "payment";

      AddIdColumn(mdObject, "Id", "payment_id");
      // The API name invoice_id matches Invoice.Id, so Payment gets Invoice as a parent. Invoice's
      // child pass also finds this column by its name, InvoiceId.
      FreshBooksMetadataField field = AddColumn(mdObject, "InvoiceId", "invoice_id", NativeType.String, false, false, true, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, 0);
      field = AddColumn(mdObject, "Type", "type", NativeType.String, false, false, false, false, 0);
      // Spaces inside tokens are kept, so 'Credit Card' and 'Bank Transfer' are single values.
      AddEnumValues(field, "Cash,Check,Credit,Credit Card,Bank Transfer,Debit,PayPal,2Checkout,VISA,MASTERCARD,DISCOVER,NOVA,AMEX,DINERS,EUROCARD,JCB,ACH");
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false, 0);
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, false, false, true, 11);
      field.Identifier = true;
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 0);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true, 0);
      // Stored as ApiName reference_id under ParentNodes ['gateway_transaction']. The name ends in
      // Id, but no object's Id has the API name reference_id, so it forms no relation.
      field = AddColumn(mdObject, "GatewayTransaction_ReferenceId", "gateway_transaction.reference_id", NativeType.String, false, true, false, 11);
      field.Identifier = true;
      AddColumn(mdObject, "GatewayTransaction_GatewayName", "gateway_transaction.gateway_name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, false, false, false, 0);
    }

    private void AddProject()
    {
      FreshBooksMetadataObject mdObject = AddObject("Project");
      mdObject.ApiName = "project";

      AddIdColumn(mdObject, "Id", "project_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, true, false, false, 0);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, false, false, 0);
      // Nullable, with an explicit default of '0'. HasDefault has to be set here because AddColumn
      // sets it true only for columns that are neither nullable nor required.
      FreshBooksMetadataField field = AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false, 0);
      field.HasDefault = true;
      field.DefaultValue = "0";
      // Required enum, limited to the four values listed below.
      field = AddColumn(mdObject, "BillMethod", "bill_method", NativeType.String, true, false, false, 0);
      AddEnumValues(field, "task-rate,flat-rate,project-rate,staff-rate");
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, false, false, false, 11);
      field.Identifier = true;
      // budget.hours yields ApiName hours with ParentNodes ['budget'], and nullable false also
      // gives HasDefault true.
      AddColumn(mdObject, "HourBudget", "budget.hours", NativeType.Decimal, false, false, false, false, 0);
      field = AddColumn(mdObject, "Tasks", "tasks", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "Task";
      // Unlike Tasks and Contractors, this array is read-only, so it is neither createable nor
      // updateable.
      field = AddColumn(mdObject, "Staff", "staff", NativeType.Array, false, true, false, 0);
      field.ArrayObject = "Staff";
      // The API name project_manager_id matches no Id column, so despite the Identifier flag this
      // column forms no parent relation.
      field = AddColumn(mdObject, "ProjectManagerId", "project_manager_id", NativeType.String, false, false, false, false, 11);
      field.Identifier = true;
      // 'external' has no dot, so it is used whole as the API name.
      AddColumn(mdObject, "ExternalField", "external", NativeType.String, false, true, false, false, 0);
      field = AddColumn(mdObject, "Contractors", "contractors", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "Contractor";
    }

    /// <summary>
    /// Receipt is keyed by ExpenseId rather than an Id column. Because that column is Primary,
    /// ProcessParentRelations skips it, and the link appears only as a child relation added while
    /// Expense is processed.
    /// </summary>
    private void AddReceipt()
    {
      FreshBooksMetadataObject mdObject = AddObject("Receipt");
      mdObject.ApiName = "receipt";

      FreshBooksMetadataField field = AddColumn(mdObject, "ExpenseId", "expense_id", NativeType.String, true, false, false, 11);
      field.Primary = true;
      field.Unique = true;
      field.Identifier = true;
      // Required, with an explicit length of 4000 that AddColumn keeps.
      AddColumn(mdObject, "Image", "image", NativeType.String, true, false, false, 4000);
    }

    private void AddRecurring()
    {
      FreshBooksMetadataObject mdObject = AddObject("Recurring");
      mdObject.ApiName = "recurring";

      AddIdColumn(mdObject, "Id", "recurring_id");
      FreshBooksMetadataField field = AddColumn(mdObject, "Frequency", "frequency", NativeType.String, false, false, false, false, 20);
      AddEnumValues(field, "weekly,2 weeks,4 weeks,monthly,2 months,3 months,6 months,yearly,2 years");
      // Integer maps to DbType.Int32 and keeps length 0. Unsigned is set only on this column.
      field = AddColumn(mdObject, "Occurrences", "occurrences", NativeType.Integer, false, false, false, false, 0);
      field.Unsigned = true;
      AddColumn(mdObject, "Stopped", "stopped", NativeType.Boolean, false, false, false, false, 0);
      field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, false, true, false, 11);
      field.Identifier = true;
      AddColumn(mdObject, "ProrateDays", "prorate_days", NativeType.Integer, false, false, true, false, 0);
      // Given an explicit length of 25, unlike the zero length, and so the 2000 default, used for
      // CurrencyCode elsewhere.
      AddColumn(mdObject, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 25);
      field = AddColumn(mdObject, "ClientId", "client_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Contacts", "contacts", NativeType.Array, false, false, false, 0);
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
      AddColumn(mdObject, "VatName", "vat_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "VatNumber", "vat_number", NativeType.String, false, false, false, 0);
      field = AddColumn(mdObject, "Language", "language", NativeType.String, false, false, false, false, 10);
      AddColumn(mdObject, "PoNumber", "po_number", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Status", "status", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Amount", "amount", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Terms", "terms", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Discount", "discount", NativeType.Decimal, false, false, false, false, 0);
      AddColumn(mdObject, "ReturnUri", "return_uri", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "SendSnailMail", "send_snail_mail", NativeType.Boolean, false, false, false, false, 0);
      AddColumn(mdObject, "SendEmail", "send_email", NativeType.Boolean, false, false, false, false, 0);
      AddColumn(mdObject, "Folder", "folder", NativeType.String, false, true, true, 0);
      // For these autobill paths, the last segment becomes ApiName and the rest become
      // ParentNodes; autobill.card.expiration.month becomes month under
      // ['autobill','card','expiration']. The columns are nullable, so HasDefault is set by hand.
      field = AddColumn(mdObject, "Autobill_GatewayName", "autobill.gateway_name", NativeType.String, false, false, false, 0);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Autobill_Card_Number", "autobill.card.number", NativeType.String, false, false, false, 0);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Autobill_Card_Name", "autobill.card.name", NativeType.String, false, false, false, 0);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Autobill_Card_Expiration_Month", "autobill.card.expiration.month", NativeType.String, false, false, false, 0);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Autobill_Card_Expiration_Year", "autobill.card.expiration.year", NativeType.String, false, false, false, 0);
      field.HasDefault = true;
      field = AddColumn(mdObject, "Lines", "lines", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "RecurringLine";
    }

    /// <summary>
    /// Built like InvoiceLine, but under Recurring: virtual and read-only, with an Id column of
    /// length 23 and a RecurringId column that links back to Recurring.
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
      AddColumn(mdObject, "Name", "name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Order", "order", NativeType.Integer, false, true, false, 0);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, true, false, 0);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false, 0);
      AddColumn(mdObject, "Type", "type", NativeType.String, false, true, false, 0);
    }

    /// <summary>
    /// StaffId columns on Estimate, Expense, Invoice, Recurring and TimeEntry match Staff.Id by the
    /// API name staff_id. ProcessChildRelations on Staff finds the same five objects by the column
    /// name StaffId.
    /// </summary>
    private void AddStaff()
    {
      FreshBooksMetadataObject mdObject = AddObject("Staff");
      mdObject.ApiName = "staff";

      AddIdColumn(mdObject, "Id", "staff_id");
      // Not required but non-nullable, so HasDefault becomes true.
      AddColumn(mdObject, "UserName", "username", NativeType.String, false, false, false, false, 100);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, true, false, false, 100);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, true, false, false, 100);
      AddColumn(mdObject, "Email", "email", NativeType.String, true, false, false, 100);
      AddColumn(mdObject, "BusinessPhone", "business_phone", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "MobilePhone", "mobile_phone", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "HomePhone", "home_phone", NativeType.String, false, false, false, 100);
      AddColumn(mdObject, "Fax", "fax", NativeType.String, false, false, false, 100);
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
      // Names the registered Project object as ArrayObject, as Contractor's Projects column also
      // does.
      FreshBooksMetadataField field = AddColumn(mdObject, "Projects", "projects", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "Project";          
    }

    /// <summary>
    /// Task.Id's API name task_id matches TimeEntry.TaskId and Contractor.TaskId, so both get Task
    /// as a parent.
    /// </summary>
    private void AddTask()
    {
      FreshBooksMetadataObject mdObject = AddObject("Task");
      mdObject.ApiName = "task";

      AddIdColumn(mdObject, "Id", "task_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, true, false, false, 0);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Billable", "billable", NativeType.Boolean, false, false, false, 0);
      AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true, 0);
      // Read-only but filterable, and it still links Task to Project as its parent.
      FreshBooksMetadataField field = AddColumn(mdObject, "ProjectId", "project_id", NativeType.String, false, true, true, 11);
      field.Identifier = true;
    }

    /// <summary>
    /// Tax has no Id-suffixed column apart from its primary, and no object has a column named
    /// TaxId, so no relations are inferred for it.
    /// </summary>
    private void AddTax()
    {
      FreshBooksMetadataObject mdObject = AddObject("Tax");
      mdObject.ApiName = "tax";

      AddIdColumn(mdObject, "Id", "tax_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, true, false, false, 0);
      AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "Number", "number", NativeType.String, false, false, false, 11);
      AddColumn(mdObject, "Compound", "compound", NativeType.Boolean, false, false, true, 0);
      AddColumn(mdObject, "Updated", "updated", NativeType.Datetime, false, true, true, 0);
    }

    /// <summary>
    /// The object name is TimeEntry while the API element is time_entry. Its child pass looks for a
    /// column named TimeEntryId, which no object has.
    /// </summary>
    private void AddTimeEntry()
    {
      FreshBooksMetadataObject mdObject = AddObject("TimeEntry");
      mdObject.ApiName = "time_entry";

      AddIdColumn(mdObject, "Id", "time_entry_id");
      // Non-nullable with HasDefault true rather than required, while ProjectId and TaskId below
      // are required.
      FreshBooksMetadataField field = AddColumn(mdObject, "StaffId", "staff_id", NativeType.String, false, false, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "ProjectId", "project_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "TaskId", "task_id", NativeType.String, true, false, true, 11);
      field.Identifier = true;
      AddColumn(mdObject, "Hours", "hours", NativeType.Decimal, false, false, false, false, 0);
      AddColumn(mdObject, "Date", "date", NativeType.Date, false, false, true, false, 0);
      AddColumn(mdObject, "Notes", "notes", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Billed", "billed", NativeType.Boolean, false, true, false, 0);
    }

    private void AddContractor()
    {
      FreshBooksMetadataObject mdObject = AddObject("Contractor");
      mdObject.ApiName = "contractor";

      AddIdColumn(mdObject, "Id", "contractor_id");
      AddColumn(mdObject, "Name", "name", NativeType.String, false, false, false, 0);
      // Required and unique, with a length of 100.
      FreshBooksMetadataField field = AddColumn(mdObject, "Email", "email", NativeType.String, true, false, false, 100);
      field.Unique = true;
      // Read-only, non-nullable and limited to two enum values.
      field = AddColumn(mdObject, "Status", "status", NativeType.String, false, true, false, false, 0);
      AddEnumValues(field, "invited,accepted");
      AddColumn(mdObject, "Rate", "rate", NativeType.Decimal, false, false, false, false, 0);
      // Required. Its API name task_id gives Contractor a parent relation to Task.
      field = AddColumn(mdObject, "TaskId", "task_id", NativeType.String, true, false, false, 11);
      field.Identifier = true;
      field = AddColumn(mdObject, "Projects", "projects", NativeType.Array, false, false, false, 0);
      field.ArrayObject = "Project";          
    }

    /// <summary>
    /// Built through CreateObjectInternal rather than AddObject, with Name set by hand, and stored
    /// in virtualObjects under 'CONTACT'. Its columns go through the same helpers as those of
    /// regular objects.
    /// </summary>
    private void CreateContact()
    {
      FreshBooksMetadataObject mdObject = (FreshBooksMetadataObject)CreateObjectInternal();
      mdObject.Name = "Contact";
      mdObject.ApiName = "contact";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;

      // Contact gets a standard key from AddIdColumn; the Line virtual object has none.
      AddIdColumn(mdObject, "Id", "contact_id");
      AddColumn(mdObject, "Email", "email", NativeType.String, true, false, false, 0);
      AddColumn(mdObject, "Username", "username", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "FirstName", "first_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "LastName", "last_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Phone1", "phone1", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Phone2", "phone2", NativeType.String, false, false, false, 0);
      // Dictionary.Add throws ArgumentException if the key is already present.
      virtualObjects.Add(mdObject.Name.ToUpperInvariant(), mdObject);
    }

    /// <summary>
    /// Unlike EstimateLine, InvoiceLine and RecurringLine, whose columns are all read-only, Line
    /// passes readOnly false, so each column is createable and updateable even though the object
    /// itself is not.
    /// </summary>
    private void CreateLine()
    {
      FreshBooksMetadataObject mdObject = (FreshBooksMetadataObject)CreateObjectInternal();
      mdObject.Name = "Line"; 
      mdObject.ApiName = "line";
      mdObject.Createable = false;
      mdObject.Updateable = false;
      mdObject.Deletable = false;

      AddColumn(mdObject, "Name", "name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Description", "description", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "UnitCost", "unit_cost", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "Quantity", "quantity", NativeType.Decimal, false, false, false, 0);
      AddColumn(mdObject, "Tax1Name", "tax1_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Tax2Name", "tax2_name", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Tax1Percent", "tax1_percent", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Tax2Percent", "tax2_percent", NativeType.String, false, false, false, 0);
      AddColumn(mdObject, "Type", "type", NativeType.String, false, false, false, 0);
      virtualObjects.Add(mdObject.Name.ToUpperInvariant(), mdObject);
    }

    /// <summary>
    /// Builds the standard key column: a string of length 11 that is primary, unique, non-nullable
    /// and filterable, but neither createable, updateable nor sortable. Callers may adjust it
    /// afterwards, as InvoiceLine and RecurringLine do with length 23. ApiName is set directly, so
    /// a dotted name would not be split into ParentNodes. ProcessParentRelations depends on these
    /// columns being named Id.
    /// </summary>
    private FreshBooksMetadataField AddIdColumn(FreshBooksMetadataObject mdObject, string name, string apiName)
    {
      FreshBooksMetadataField field = (FreshBooksMetadataField)mdObject.AddField(name);
      field.ApiName = apiName;
      field.NativeType = (int)NativeType.String;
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
    /// Eight-argument overload for nullable columns; it forwards nullable true. C# picks it when
    /// the eighth argument is an int, because an int cannot convert to bool. A bool in that slot
    /// selects the nine-argument version instead.
    /// </summary>
    private FreshBooksMetadataField AddColumn(FreshBooksMetadataObject mdObject, string name, string apiName, NativeType type, bool required, bool readOnly, bool filterable, int length = 0)
    {
      return AddColumn(mdObject, name, apiName, type, required, readOnly, filterable, true, length);
    }

    /// <summary>
    /// Copies the flags onto a new field. Required overrides nullable: a required column is
    /// non-nullable, and HasDefault is left as the field already had it. readOnly blocks updates,
    /// yet a required read-only column is still createable. Sortable is always false.
    /// </summary>
    private FreshBooksMetadataField AddColumn(FreshBooksMetadataObject mdObject, string name, string apiName, NativeType type, bool required, bool readOnly, bool filterable, bool nullable, int length = 0)
    {
      FreshBooksMetadataField field = (FreshBooksMetadataField)mdObject.AddField(name);
      // A dotted path is split at the last dot. The tail is the element name, and the rest, split
      // on dots, lists the enclosing elements from outermost inward.
      if (apiName.IndexOf('.') == -1)
      {
        field.ApiName = apiName;
      }
      else
      {
        // Example: for 'links.client_view', LastIndexOf returns 5, so ApiName is 'client_view' and
        // ParentNodes is ['links'].
        field.ApiName = apiName.Substring(apiName.LastIndexOf('.') + 1);
        field.ParentNodes = apiName.Substring(0, apiName.LastIndexOf('.')).Split('.');
      }
      field.NativeType = (int)type;
      field.DbType = NativeTypeToDbType(type);
      // Example: required true with readOnly true gives Createable true and Updateable false.
      // Required false with readOnly true makes both false.
      field.Createable = !readOnly || required;
      field.Updateable = !readOnly;
      field.Required = required;
      if (required)
        field.Nullable = false;
      else
      {
        field.Nullable = nullable;
        // A non-required column that may not be null is marked as having a default.
        // Estimate.Number, for example, ends with Nullable false and HasDefault true.
        field.HasDefault = !nullable;
      }
      field.Filterable = filterable;
      field.Sortable = false;

      field.Length = length;
      // Only a zero length on a column mapped to DbType.String, which includes arrays, becomes
      // 2000; a non-zero length is kept. A Decimal column never takes the first branch, so it
      // always gets Scale 8 and Precision 25.
      if (field.Length == 0 && field.DbType == DbType.String)
        field.Length = 2000;
      else if (field.DbType == DbType.Decimal)
      {
        field.Scale = 8;
        field.Precision = 25;
      }

      return field;
    }

    /// <summary>
    /// Infers parents from names. Each non-primary column whose name ends in Id is matched against
    /// other objects whose Id column has the same API name. Example: Payment.InvoiceId has the API
    /// name invoice_id, the same as Invoice.Id, so Payment gets a parent relation to Invoice on
    /// InvoiceId to Id.
    /// </summary>
    private void ProcessParentRelations(ServiceMetadataBase metadata, MetadataObject mdObject)
    {
      // A lazy query that is re-run for each Id column. It excludes the object itself, so a column
      // pointing at the object's own Id never produces a relation.
      IEnumerable<IMetadataObject> parentObjects = metadata.GetObjects().Where(x => x.Name != mdObject.Name);
      // Matching is on a case-sensitive suffix of the column Name. The Identifier flag set in the
      // Add* methods is not consulted.
      IEnumerable<IMetadataField> idFields = mdObject.Fields.Where(x => !x.Primary && x.Name.EndsWith("Id"));

      foreach (IMetadataField item in idFields)
      {
        // SingleOrDefault throws InvalidOperationException if two objects share the matched API
        // name. The casts assume that every field is a FreshBooksMetadataField.
        IMetadataObject parentObject = parentObjects.SingleOrDefault(x => x.FieldExists("Id") && ((FreshBooksMetadataField)x.GetField("Id")).ApiName == ((FreshBooksMetadataField)item).ApiName);
        if (parentObject == null)
          continue;

        MetadataRelation relation = mdObject.AddParentRelation(parentObject.Name);
        relation.Field = item;
        relation.RelatedObject = parentObject.Name;
        relation.RelatedField = "Id";
      }

      // Language cannot be matched by the pass above, so its parent links are listed here for
      // these three objects, each of which must have a column named Language.
      if (mdObject.Name == "Client" || mdObject.Name == "Invoice" || mdObject.Name == "Estimate")
      {
        MetadataRelation relation = mdObject.AddParentRelation("Language");
        relation.Field = mdObject.GetField("Language");
        relation.RelatedObject = "Language";
        relation.RelatedField = "Code";
      }
    }

    /// <summary>
    /// Mirrors the parent pass, but matches on column names rather than API names: for object X it
    /// finds other objects with a column named XId. Example: for Client, relField is ClientId,
    /// which matches Estimate, Expense, Invoice, Payment, Project and Recurring, and each becomes a
    /// child keyed on Client's primary column.
    /// </summary>
    private void ProcessChildRelations(ServiceMetadataBase metadata, MetadataObject mdObject)
    {
      if (mdObject.Name != "Language")
      {
        // SingleOrDefault throws if more than one column is primary. An object with no column
        // marked Primary, such as Gateway or EstimateLine, gets no child relations.
        IMetadataField primaryField = mdObject.Fields.SingleOrDefault(x => x.Primary);
        if (primaryField == null)
          return;

        // Built from the object name, not from the primary column: Receipt, whose primary is
        // ExpenseId, still looks for ReceiptId.
        string relField = mdObject.Name + "Id";
        IEnumerable<IMetadataObject> childObjects = metadata.GetObjects().Where(x => x.Name != mdObject.Name && x.FieldExists(relField));

        foreach (IMetadataObject childObject in childObjects)
        {
          MetadataRelation relation = mdObject.AddChildRelation(childObject.Name);
          relation.Field = primaryField;
          relation.RelatedObject = childObject.Name;
          relation.RelatedField = relField;
        }
        return;
      }

      // Language's children are fixed. Its Code column is paired with the Language column of
      // Client, Invoice and Estimate, mirroring the parent relations added in
      // ProcessParentRelations.
      MetadataRelation relClient = mdObject.AddChildRelation("Client");
      relClient.Field = mdObject.GetField("Code");
      relClient.RelatedObject = "Client";
      relClient.RelatedField = "Language";

      MetadataRelation relInvoice = mdObject.AddChildRelation("Invoice");
      relInvoice.Field = mdObject.GetField("Code");
      relInvoice.RelatedObject = "Invoice";
      relInvoice.RelatedField = "Language";

      MetadataRelation relEstimate = mdObject.AddChildRelation("Estimate");
      relEstimate.Field = mdObject.GetField("Code");
      relEstimate.RelatedObject = "Estimate";
      relEstimate.RelatedField = "Language";
    }

    /// <summary>
    /// Turns a comma list into enum values. Input that yields no tokens, such as ',,', leaves Enum
    /// unset and EnumValues unchanged.
    /// </summary>
    private void AddEnumValues(MetadataField field, string values)
    {
      // RemoveEmptyEntries drops empty tokens but does not trim, so 'a, b' would yield ' b' with
      // its leading space.
      string[] names = values.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      if (names.Length > 0)
      {
        MetadataEnumValue[] enumValues = new MetadataEnumValue[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
          enumValues[i] = new MetadataEnumValue();
          enumValues[i].Name = names[i];
          enumValues[i].Value = names[i];
        }
        field.Enum = true;
        field.EnumValues = enumValues;
      }
    }

    /// <summary>
    /// Maps each NativeType used here to an ADO.NET DbType. Array has no DbType of its own and is
    /// treated as String, which is why array columns get the 2000-character default.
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
      }
      // Any NativeType not listed ends here, so the first AddColumn or AddIdColumn call that uses
      // it throws NotSupportedException.
      throw new NotSupportedException(String.Format("Unexpected Native FreshBooks type '{0}'.", nType));
    }
  }
}

/*
 * Describes a fixed schema of FreshBooks Classic objects as XmlTableInfo tables, whose XmlNodeInfo
 * fields map column names to XML element names. The shared Instance is built once. Its constructor
 * registers Contact and Line in a private dictionary, which GetTable and ContainsTable read. The
 * other objects are obtained through FindTable and filled in by the PopulateObjects override, one
 * Initialize method per object, and the PopulateObject override links each object to the others.
 * Every field goes through CreateKeyField or a CreateField overload, which turn required,
 * read-only, filterable and nullable flags into column properties and pick DbType, size and
 * precision.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data;

namespace Devart.Data.FreshBooksClassic
{
    /// <summary>
    /// Definitions live in two places: Contact and Line sit only in the private dictionary, and
    /// every other object is obtained from the base cache through FindTable. Relation building
    /// scans the cache, so it sees only the second group.
    /// </summary>
    internal sealed class FreshBooksModel : SchemaObjectCache
    {
        /// <summary>
        /// Keyed by the upper-invariant object name, so lookups ignore case. The shown code adds
        /// only two entries, "CONTACT" and "LINE", both in the constructor.
        /// </summary>
        private readonly Dictionary<string, XmlTableInfo> tables;

        /// <summary>
        /// The dictionary must exist before AddContactObject and AddLineObject run, because both
        /// finish by adding into it.
        /// </summary>
        private FreshBooksModel() : base (null)
        {
            tables = new Dictionary<string, XmlTableInfo>();

            // Both objects are built with CreateDefinition rather than FindTable. The dictionary
            // is therefore the only place the shown code records them, and array fields reach
            // Contact only through LookupKey "Contact".
            AddContactObject();
            AddLineObject();
        }

        /// <summary>
        /// Resolves only the dictionary objects, that is, Contact and Line. The name is upper-cased
        /// first, so "contact" and "Contact" both return the same table. Null or empty input throws
        /// ArgumentNullException, and any other unknown name throws InvalidOperationException
        /// rather than returning null.
        /// </summary>
        public XmlTableInfo GetTable(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
                throw new ArgumentNullException("objectName");

            XmlTableInfo table;
            // TryGetValue avoids a second lookup. A miss, for example "Invoice", which lives in
            // the base cache instead, falls through to the exception.
            if (!tables.TryGetValue(objectName.ToUpperInvariant(), out table))
                throw new InvalidOperationException(string.Format("Virtual Object '{0}' does not exist.", objectName));

            return table;
        }

        /// <summary>
        /// Same input rule as GetTable: null or empty still throws. An unknown name returns false
        /// instead of throwing, so callers can test with this before calling GetTable.
        /// </summary>
        public bool ContainsTable(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
                throw new ArgumentNullException("objectName");

            return tables.ContainsKey(objectName.ToUpperInvariant());
        }

        /// <summary>
        /// Every definition this model creates is an XmlTableInfo bound to this model. The casts in
        /// FindTable, AddContactObject and AddLineObject rely on that.
        /// </summary>
        protected override EntityDefinition CreateDefinition()
        {
            return new XmlTableInfo(this);
        }

        /// <summary>
        /// The cast assumes AddObject hands back a definition produced by the CreateDefinition
        /// override. Each Initialize method starts here to get its table by name.
        /// </summary>
        internal XmlTableInfo FindTable(string name)
        {
            return (XmlTableInfo)AddObject(name);
        }

        /// <summary>
        /// Each Initialize call fetches one object by name and declares its fields. Relations are
        /// not built here: PopulateObject does that per object by scanning the cache, so a field
        /// only links once the object it points at is registered there too.
        /// </summary>
        protected override void PopulateObjects()
        {
            InitializeCategory();
            InitializeClient();
            InitializeEstimate();
            InitializeEstimateLine();
            InitializeExpense();
            InitializeGateway();
            InitializeInvoice();
            InitializeInvoiceLine();
            InitializeItem();
            InitializeLanguage();
            InitializePayment();
            InitializeProject();
            InitializeRecurring();
            InitializeRecurringLine();
            InitializeStaff();
            InitializeTask();
            InitializeTax();
            InitializeTimeEntry();
            InitializeContractor();
        }

        /// <summary>
        /// Parent relations come from this object's own Id-suffixed fields, and child relations
        /// come from other objects' fields named after this object. Both helpers receive this model
        /// as the cache to search.
        /// </summary>
        protected override void PopulateObject(EntityDefinition obj)
        {
            AddParentRelations(this, obj);
            AddChildRelations(this, obj);
        }

        /// <summary>
        /// Category has no field that references it by name. Its ParentId ends in "Id", but its
        /// element "parent_id" matches no key element, so AddParentRelations skips it.
        /// </summary>
        private void InitializeCategory()
        {
            var category = FindTable("Category");
            category.RowName = "category";
            CreateKeyField(category, "Id", "category_id");
            CreateField(category, "Name", "name", NativeType.String, true, false, false);
            // Arguments are required false, read-only false, filterable true and size 11. The int
            // in eighth place selects the overload that defaults nullable to true.
            XmlNodeInfo parent = CreateField(category, "ParentId", "parent_id", NativeType.String, false, false, true, 11);
            parent.IsCollection = true;
        }

        private void InitializeClient()
        {
            var client = FindTable("Client");
            client.RowName = "client";

            // The key element "client_id" is what AddParentRelations matches against.
            // Invoice.ClientId, Estimate.ClientId and others use the same element and so link
            // here.
            CreateKeyField(client, "Id", "client_id");
            CreateField(client, "FirstName", "first_name", NativeType.String, false, false, false, 50);
            CreateField(client, "LastName", "last_name", NativeType.String, false, false, false, 50);
            CreateField(client, "Organization", "organization", NativeType.String, false, false, false, 255);
            // Email is required, so CreateField sets IsAutoIncrement and clears IsIndexed. It is
            // also filterable and capped at 100 characters.
            CreateField(client, "Email", "email", NativeType.String, true, false, true, 100);
            CreateField(client, "Username", "username", NativeType.String, false, false, true);
            CreateField(client, "Password", "password", NativeType.String, false, true, false);

            // Array fields map to DbType.String in ToDbType and get the default 2000 size.
            // LookupKey names the object describing each element, here the dictionary-held
            // Contact.
            var contacts = CreateField(client, "Contacts", "contacts", NativeType.Array, false, false, false);
            contacts.LookupKey = "Contact";

            CreateField(client, "WorkPhone", "work_phone", NativeType.String, false, false, false, 25);
            CreateField(client, "HomePhone", "home_phone", NativeType.String, false, false, false, 25);
            CreateField(client, "Mobile", "mobile", NativeType.String, false, false, false, 25);
            CreateField(client, "Fax", "fax", NativeType.String, false, false, false, 25);

            // A bool in eighth place selects the nullable overload: nullable is false, which sets
            // IsForeignKey, and the size is 10. The Language relation is added by hand in
            // AddParentRelations, because this field does not end in "Id".
            var language = CreateField(client, "Language", "language", NativeType.String, false, false, false, false, 10);

            CreateField(client, "CurrencyCode", "currency_code", NativeType.String, false, false, false);
            // The element name contains no dot, so CreateField stores "credit@currency" whole as
            // ElementName, with no ChildNames.
            CreateField(client, "CreditCurrency", "credit@currency", NativeType.String, false, true, false);
            CreateField(client, "CreditValue", "credit", NativeType.Decimal, false, true, false);
            CreateField(client, "Credits", "credits", NativeType.String, false, true, false);
            // An explicit size of 200000 replaces the 2000 default that a zero-size string field
            // would get.
            CreateField(client, "Notes", "notes", NativeType.String, false, false, true, 200000);
            CreateField(client, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false, 50);
            CreateField(client, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false, 100);
            CreateField(client, "PrimaryCity", "p_city", NativeType.String, false, false, false, 50);
            CreateField(client, "PrimaryState", "p_state", NativeType.String, false, false, false, 50);
            CreateField(client, "PrimaryCountry", "p_country", NativeType.String, false, false, false, 50);
            CreateField(client, "PrimaryCode", "p_code", NativeType.String, false, false, false, 13);
            CreateField(client, "SecondaryStreet1", "s_street1", NativeType.String, false, false, false, 50);
            CreateField(client, "SecondaryStreet2", "s_street2", NativeType.String, false, false, false, 100);
            CreateField(client, "SecondaryCity", "s_city", NativeType.String, false, false, false, 50);
            CreateField(client, "SecondaryState", "s_state", NativeType.String, false, false, false, 50);
            CreateField(client, "SecondaryCountry", "s_country", NativeType.String, false, false, false, 50);
            CreateField(client, "SecondaryCode", "s_code", NativeType.String, false, false, false, 13);
            CreateField(client, "Url", "url", NativeType.String, false, true, false);
            CreateField(client, "AuthUrl", "auth_url", NativeType.String, false, true, false);
            // The dotted element is split: ElementName becomes "client_view" and ChildNames
            // becomes {"links"}.
            CreateField(client, "Links_ClientView", "links.client_view", NativeType.String, false, true, false);
            CreateField(client, "Links_View", "links.view", NativeType.String, false, true, false);
            CreateField(client, "Links_Statement", "links.statement", NativeType.String, false, true, false);
            CreateField(client, "VatName", "vat_name", NativeType.String, false, false, false);
            CreateField(client, "VatNumber", "vat_number", NativeType.String, false, false, false);
            // Read-only and not required gives IsFilterable false and IsUpdatable false. The
            // filterable argument still sets IsSearchable to true.
            CreateField(client, "Updated", "updated", NativeType.Datetime, false, true, true);
            CreateField(client, "Folder", "folder", NativeType.String, false, true, true);
        }

        private void InitializeEstimate()
        {
            var estimate = FindTable("Estimate");
            estimate.RowName = "estimate";
            CreateKeyField(estimate, "Id", "estimate_id");
            // Nullable false with size 11. IsUnique is then set on top of the flags CreateField
            // chose.
            var number = CreateField(estimate, "Number", "number", NativeType.String, false, false, false, false, 11);
            number.IsUnique = true;
            // Required, not read-only and filterable. The element "client_id" links it to Client
            // through AddParentRelations.
            var clientId = CreateField(estimate, "ClientId", "client_id", NativeType.String, true, false, true, 11);
            clientId.IsCollection = true;
            var contacts = CreateField(estimate, "Contacts", "contacts", NativeType.Array, false, false, false);
            contacts.LookupKey = "Contact";
            var staffId = CreateField(estimate, "StaffId", "staff_id", NativeType.String, false, true, false, 11);
            staffId.IsCollection = true;
            // Four bools and no size: nullable is false, and the zero size becomes 2000 because
            // the field is a string.
            CreateField(estimate, "Organization", "organization", NativeType.String, false, false, false, false);
            CreateField(estimate, "FirstName", "first_name", NativeType.String, false, false, false);
            CreateField(estimate, "LastName", "last_name", NativeType.String, false, false, false);
            CreateField(estimate, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false);
            CreateField(estimate, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false);
            CreateField(estimate, "PrimaryCity", "p_city", NativeType.String, false, false, false);
            CreateField(estimate, "PrimaryState", "p_state", NativeType.String, false, false, false);
            CreateField(estimate, "PrimaryCountry", "p_country", NativeType.String, false, false, false);
            CreateField(estimate, "PrimaryCode", "p_code", NativeType.String, false, false, false);
            CreateField(estimate, "VatName", "vat_name", NativeType.String, false, false, false);
            CreateField(estimate, "VatNumber", "vat_number", NativeType.String, false, false, false);
            CreateField(estimate, "PoNumber", "po_number", NativeType.String, false, false, false);
            CreateField(estimate, "Status", "status", NativeType.String, false, false, false, false);
            CreateField(estimate, "Folder", "folder", NativeType.String, false, true, true);
            CreateField(estimate, "Amount", "amount", NativeType.Decimal, false, true, false);
            CreateField(estimate, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false);
            var language = CreateField(estimate, "Language", "language", NativeType.String, false, false, false, false, 10);
            CreateField(estimate, "Date", "date", NativeType.Date, false, false, true, false);
            CreateField(estimate, "Notes", "notes", NativeType.String, false, false, false);
            CreateField(estimate, "Terms", "terms", NativeType.String, false, false, false);
            CreateField(estimate, "Discount", "discount", NativeType.Decimal, false, false, false, false);
            CreateField(estimate, "Url", "url", NativeType.String, false, true, false);
            CreateField(estimate, "AuthUrl", "auth_url", NativeType.String, false, true, false);
            CreateField(estimate, "Links_ClientView", "links.client_view", NativeType.String, false, true, false);
            CreateField(estimate, "Links_View", "links.view", NativeType.String, false, true, false);
            // Points each element of the lines array at the EstimateLine object defined next.
            var lines = CreateField(estimate, "Lines", "lines", NativeType.Array, false, false, false);
            lines.LookupKey = "EstimateLine";
        }

        private void InitializeEstimateLine()
        {
            // EstimateLine declares no key field, so AddChildRelations returns early for it. It
            // still gets a parent link to Estimate through EstimateId, whose element "estimate_id"
            // matches Estimate's key.
            var line = FindTable("EstimateLine");
            line.RowName = "line";
            line.IsUpdatable = false;
            line.IsDeletable = false;
            line.IsSelectable = false;
            line.IsAutoBill = true;
            line.Prefix = "Estimate";
            // All three line objects share RowName "line" and TableName "lines". Only Prefix, the
            // parent id field and the presence of a key field differ between them.
            line.TableName = "lines";

            // Every field here is read-only, so none is updatable. Only those marked filterable,
            // such as EstimateId, get IsSearchable.
            CreateField(line, "EstimateId", "estimate_id", NativeType.String, false, true, true, 11);
            CreateField(line, "Name", "name", NativeType.String, false, true, false);
            CreateField(line, "Order", "order", NativeType.Integer, false, true, false);
            CreateField(line, "Description", "description", NativeType.String, false, true, false);
            CreateField(line, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false);
            CreateField(line, "Quantity", "quantity", NativeType.Decimal, false, true, false);
            CreateField(line, "Tax1Name", "tax1_name", NativeType.String, false, true, false);
            CreateField(line, "Tax2Name", "tax2_name", NativeType.String, false, true, false);
            CreateField(line, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false);
            CreateField(line, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false);
            CreateField(line, "Type", "type", NativeType.String, false, true, false);
        }

        private void InitializeExpense()
        {
            var expense = FindTable("Expense");
            expense.RowName = "expense";
            CreateKeyField(expense, "Id", "expense_id");
            // Required, so IsAutoIncrement is true and IsIndexed is false. The element "staff_id"
            // links it to Staff.
            var staffId = CreateField(expense, "StaffId", "staff_id", NativeType.String, true, false, false, 11);
            staffId.IsCollection = true;
            var categoryId = CreateField(expense, "CategoryId", "category_id", NativeType.String, true, false, false, 11);
            categoryId.IsCollection = true;
            var projectId = CreateField(expense, "ProjectId", "project_id", NativeType.String, false, false, false, 11);
            projectId.IsCollection = true;
            var clientId = CreateField(expense, "ClientId", "client_id", NativeType.String, false, false, false, 11);
            clientId.IsCollection = true;
            // A required decimal gets the fixed precision 25 and scale 8 from CreateField,
            // whatever size is passed.
            CreateField(expense, "Amount", "amount", NativeType.Decimal, true, false, false);
            CreateField(expense, "Date", "date", NativeType.Date, false, false, true, false);
            CreateField(expense, "Notes", "notes", NativeType.String, false, false, false);
            CreateField(expense, "Vendor", "vendor", NativeType.String, false, false, false);
            CreateField(expense, "Status", "status", NativeType.String, false, false, false);
            CreateField(expense, "Folder", "folder", NativeType.String, false, true, true);
            CreateField(expense, "Tax1Name", "tax1_name", NativeType.String, false, false, false);
            CreateField(expense, "Tax1Percent", "tax1_percent", NativeType.Decimal, false, false, false);
            CreateField(expense, "Tax1Amount", "tax1_amount", NativeType.Decimal, false, false, false);
            CreateField(expense, "Tax2Name", "tax2_name", NativeType.String, false, false, false);
            CreateField(expense, "Tax2Percent", "tax2_percent", NativeType.Decimal, false, false, false);
            CreateField(expense, "Tax2Amount", "tax2_amount", NativeType.Decimal, false, false, false);
            CreateField(expense, "CompoundTax", "compound_tax", NativeType.Boolean, false, true, false);
            CreateField(expense, "Updated", "updated", NativeType.Datetime, false, true, true);
            CreateField(expense, "HasReceipt", "has_receipt", NativeType.Boolean, false, true, false);
        }

        private void InitializeGateway()
        {
            // Gateway has no key field and no Id-suffixed field, so neither relation helper adds
            // anything for it.
            var gateway = FindTable("Gateway");
            gateway.RowName = "gateway";
            gateway.IsUpdatable = false;
            gateway.IsDeletable = false;
            gateway.IsSelectable = false;

            CreateField(gateway, "Name", "name", NativeType.String, false, false, false);
            // Filterable but not read-only, so it is filterable, updatable and searchable.
            CreateField(gateway, "AutobillCapable", "autobill_capable", NativeType.Boolean, false, false, true);
        }

        private void InitializeInvoice()
        {
            var invoice = FindTable("Invoice");
            invoice.RowName = "invoice";
            CreateKeyField(invoice, "Id", "invoice_id");
            var clientId = CreateField(invoice, "ClientId", "client_id", NativeType.String, true, false, true, 11);
            clientId.IsCollection = true;
            var contacts = CreateField(invoice, "Contacts", "contacts", NativeType.Array, false, false, false);
            contacts.LookupKey = "Contact";
            var number = CreateField(invoice, "Number", "number", NativeType.String, false, false, true, false, 11);
            number.IsUnique = true;
            CreateField(invoice, "Amount", "amount", NativeType.Decimal, false, true, false);
            CreateField(invoice, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false);
            var language = CreateField(invoice, "Language", "language", NativeType.String, false, false, false, false, 10);
            CreateField(invoice, "AmountOutstanding", "amount_outstanding", NativeType.Decimal, false, true, false);
            var status = CreateField(invoice, "Status", "status", NativeType.String, false, false, true, false);
            // Splits into four entries, each with Name and Value equal, and marks the field
            // IsIdentity.
            SetAllowedValues(status, "draft,sent,viewed,disputed");
            CreateField(invoice, "Date", "date", NativeType.Date, false, false, true, false);
            CreateField(invoice, "Folder", "folder", NativeType.String, false, true, true);
            CreateField(invoice, "PoNumber", "po_number", NativeType.String, false, false, false);
            CreateField(invoice, "Discount", "discount", NativeType.Decimal, false, false, false);
            CreateField(invoice, "Notes", "notes", NativeType.String, false, false, false);
            CreateField(invoice, "Terms", "terms", NativeType.String, false, false, false);
            CreateField(invoice, "Url", "url", NativeType.String, false, true, false);
            CreateField(invoice, "AuthUrl", "auth_url", NativeType.String, false, true, false);
            CreateField(invoice, "Links_ClientView", "links.client_view", NativeType.String, false, true, false);
            CreateField(invoice, "Links_View", "links.view", NativeType.String, false, true, false);
            CreateField(invoice, "Links_Edit", "links.edit", NativeType.String, false, true, false);
            CreateField(invoice, "ReturnUri", "return_uri", NativeType.String, false, false, false);
            CreateField(invoice, "Updated", "updated", NativeType.Datetime, false, true, true);
            // Read-only and filterable. The element "recurring_id" links the invoice to Recurring
            // as its parent.
            var recurringId = CreateField(invoice, "RecurringId", "recurring_id", NativeType.String, false, true, true, 11);
            recurringId.IsCollection = true;
            CreateField(invoice, "Organization", "organization", NativeType.String, false, false, false);
            CreateField(invoice, "FirstName", "first_name", NativeType.String, false, false, false);
            CreateField(invoice, "LastName", "last_name", NativeType.String, false, false, false);
            CreateField(invoice, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false);
            CreateField(invoice, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false);
            CreateField(invoice, "PrimaryCity", "p_city", NativeType.String, false, false, false);
            CreateField(invoice, "PrimaryState", "p_state", NativeType.String, false, false, false);
            CreateField(invoice, "PrimaryCountry", "p_country", NativeType.String, false, false, false);
            CreateField(invoice, "PrimaryCode", "p_code", NativeType.String, false, false, false);
            CreateField(invoice, "VatName", "vat_name", NativeType.String, false, false, false);
            CreateField(invoice, "VatNumber", "vat_number", NativeType.String, false, false, false);
            // Read-only, so not updatable. The element "staff_id" still links it to Staff.
            var staffId = CreateField(invoice, "StaffId", "staff_id", NativeType.String, false, true, true, 11);
            staffId.IsCollection = true;
            var lines = CreateField(invoice, "Lines", "lines", NativeType.Array, false, false, false);
            lines.LookupKey = "InvoiceLine";
        }

        private void InitializeInvoiceLine()
        {
            // Same shape as EstimateLine, but with a key field, so AddChildRelations does not
            // return early here.
            var line = FindTable("InvoiceLine");
            line.RowName = "line";
            line.IsUpdatable = false;
            line.IsDeletable = false;
            line.IsSelectable = false;
            line.IsAutoBill = true;
            line.Prefix = "Invoice";
            line.TableName = "lines";

            var id = CreateKeyField(line, "Id", "line_id");
            // Overrides the size of 11 that CreateKeyField always sets.
            id.Size = 23;
            CreateField(line, "InvoiceId", "invoice_id", NativeType.String, false, true, true, 11);
            CreateField(line, "Name", "name", NativeType.String, false, true, false);
            CreateField(line, "Order", "order", NativeType.Integer, false, true, false);
            CreateField(line, "Description", "description", NativeType.String, false, true, false);
            CreateField(line, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false);
            CreateField(line, "Quantity", "quantity", NativeType.Decimal, false, true, false);
            CreateField(line, "Tax1Name", "tax1_name", NativeType.String, false, true, false);
            CreateField(line, "Tax2Name", "tax2_name", NativeType.String, false, true, false);
            CreateField(line, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false);
            CreateField(line, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false);
            CreateField(line, "Type", "type", NativeType.String, false, true, false);
        }

        private void InitializeItem()
        {
            // The field names "name" and "description" are lowercase. AddChildRelations matches by
            // exact field Name, so any lookup by these names must use the same case.
            var item = FindTable("Item");
            item.RowName = "item";
            CreateKeyField(item, "Id", "item_id");
            CreateField(item, "name", "name", NativeType.String, true, false, false);
            CreateField(item, "description", "description", NativeType.String, false, false, false);
            CreateField(item, "UnitCost", "unit_cost", NativeType.Decimal, false, false, false);
            var quantity = CreateField(item, "Quantity", "quantity", NativeType.Decimal, false, false, false);
            // Sets the same flag CreateField sets for a non-nullable field, while keeping the
            // nullable overload's IsIndexed true. DefaultValue supplies "1".
            quantity.IsForeignKey = true;
            quantity.DefaultValue = "1";
            CreateField(item, "Folder", "folder", NativeType.String, false, true, true);
            CreateField(item, "Inventory", "inventory", NativeType.Decimal, false, false, false);
        }

        private void InitializeLanguage()
        {
            // Language has no "Id" field and is keyed by Code. The generic matching in both
            // relation helpers cannot reach it, hence the hand-written Language branches there.
            var language = FindTable("Language");
            language.RowName = "language";
            language.IsUpdatable = false;
            language.IsDeletable = false;
            language.IsSelectable = false;

            var code = CreateField(language, "Code", "code", NativeType.String, false, false, false, 10);
            code.IsPrimaryKey = true;
            // CreateField had set IsIndexed from nullable (true). Clearing it matches what
            // CreateKeyField sets on other keys.
            code.IsIndexed = false;

            CreateField(language, "Name", "name", NativeType.String, false, false, false);
        }

        private void InitializePayment()
        {
            var payment = FindTable("Payment");
            payment.RowName = "payment";

            CreateKeyField(payment, "Id", "payment_id");
            // The element "invoice_id" links each payment to Invoice as its parent.
            var invoice = CreateField(payment, "InvoiceId", "invoice_id", NativeType.String, false, false, true, 11);
            invoice.IsCollection = true;
            CreateField(payment, "Date", "date", NativeType.Date, false, false, true);
            var type = CreateField(payment, "Type", "type", NativeType.String, false, false, false, false);
            // Seventeen values. The split does not trim, so "Credit Card" and "Bank Transfer" keep
            // their inner spaces, and a space after a comma would become part of a value.
            SetAllowedValues(type, "Cash,Check,Credit,Credit Card,Bank Transfer,Debit,PayPal,2Checkout,VISA,MASTERCARD,DISCOVER,NOVA,AMEX,DINERS,EUROCARD,JCB,ACH");
            CreateField(payment, "Notes", "notes", NativeType.String, false, false, false);
            var client = CreateField(payment, "ClientId", "client_id", NativeType.String, false, false, true, 11);
            client.IsCollection = true;
            CreateField(payment, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false);
            CreateField(payment, "Updated", "updated", NativeType.Datetime, false, true, true);
            // Ends in "Id", so AddParentRelations examines it. Its element "reference_id" matches
            // no key, so no relation is added. ChildNames becomes {"gateway_transaction"}.
            var reference = CreateField(payment, "GatewayTransaction_ReferenceId", "gateway_transaction.reference_id", NativeType.String, false, true, false, 11);
            reference.IsCollection = true;
            CreateField(payment, "GatewayTransaction_GatewayName", "gateway_transaction.gateway_name", NativeType.String, false, true, false);
            CreateField(payment, "Amount", "amount", NativeType.Decimal, false, false, false);
        }

        private void InitializeProject()
        {
            var project = FindTable("Project");
            project.RowName = "project";
            CreateKeyField(project, "Id", "project_id");
            CreateField(project, "Name", "name", NativeType.String, true, false, false);
            CreateField(project, "Description", "description", NativeType.String, false, false, false);
            var rate = CreateField(project, "Rate", "rate", NativeType.Decimal, false, false, false);
            rate.IsForeignKey = true;
            // Like Item.Quantity: flagged IsForeignKey and given a textual default of "0".
            rate.DefaultValue = "0";
            var billMethod = CreateField(project, "BillMethod", "bill_method", NativeType.String, true, false, false);
            // Required, with four allowed values, so SetAllowedValues marks it IsIdentity as well.
            SetAllowedValues(billMethod, "task-rate,flat-rate,project-rate,staff-rate");
            var clientId = CreateField(project, "ClientId", "client_id", NativeType.String, false, false, false, 11);
            clientId.IsCollection = true;
            // Nullable false and the default size. The dotted element gives ElementName "hours"
            // under ChildNames {"budget"}.
            CreateField(project, "HourBudget", "budget.hours", NativeType.Decimal, false, false, false, false);
            var tasks = CreateField(project, "Tasks", "tasks", NativeType.Array, false, false, false);
            tasks.LookupKey = "Task";
            // Unlike Tasks and Contractors, the Staff array is read-only and so not updatable.
            var staff = CreateField(project, "Staff", "staff", NativeType.Array, false, true, false);
            staff.LookupKey = "Staff";
            // Ends in "Id", but "project_manager_id" matches no key element, so no parent relation
            // is inferred.
            var projectManagerId = CreateField(project, "ProjectManagerId", "project_manager_id", NativeType.String, false, false, false, false, 11);
            projectManagerId.IsCollection = true;
            CreateField(project, "ExternalField", "external", NativeType.String, false, true, false, false);
            var contractors = CreateField(project, "Contractors", "contractors", NativeType.Array, false, false, false);
            contractors.LookupKey = "Contractor";
        }

        private void InitializeRecurring()
        {
            var recurring = FindTable("Recurring");
            recurring.RowName = "recurring";

            CreateKeyField(recurring, "Id", "recurring_id");
            // Nullable false with size 20. The allowed values contain spaces, such as "2 weeks",
            // which the split keeps.
            var frequency = CreateField(recurring, "Frequency", "frequency", NativeType.String, false, false, false, false, 20);
            SetAllowedValues(frequency, "weekly,2 weeks,4 weeks,monthly,2 months,3 months,6 months,yearly,2 years");
            var occurrences = CreateField(recurring, "Occurrences", "occurrences", NativeType.Integer, false, false, false, false);
            // AllowZero is set only here in the shown code.
            occurrences.AllowZero = true;
            CreateField(recurring, "Stopped", "stopped", NativeType.Boolean, false, false, false, false);
            var staffId = CreateField(recurring, "StaffId", "staff_id", NativeType.String, false, true, false, 11);
            staffId.IsCollection = true;
            CreateField(recurring, "ProrateDays", "prorate_days", NativeType.Integer, false, false, true, false);
            CreateField(recurring, "CurrencyCode", "currency_code", NativeType.String, false, false, false, false, 25);
            var clientId = CreateField(recurring, "ClientId", "client_id", NativeType.String, true, false, true, 11);
            clientId.IsCollection = true;
            var contacts = CreateField(recurring, "Contacts", "contacts", NativeType.Array, false, false, false);
            contacts.LookupKey = "Contact";
            CreateField(recurring, "Organization", "organization", NativeType.String, false, false, false, false, 255);
            CreateField(recurring, "FirstName", "first_name", NativeType.String, false, false, false, 50);
            CreateField(recurring, "LastName", "last_name", NativeType.String, false, false, false, 50);
            CreateField(recurring, "PrimaryStreet1", "p_street1", NativeType.String, false, false, false, 50);
            CreateField(recurring, "PrimaryStreet2", "p_street2", NativeType.String, false, false, false, 100);
            CreateField(recurring, "PrimaryCity", "p_city", NativeType.String, false, false, false, 50);
            CreateField(recurring, "PrimaryState", "p_state", NativeType.String, false, false, false, 50);
            CreateField(recurring, "PrimaryCountry", "p_country", NativeType.String, false, false, false);
            CreateField(recurring, "PrimaryCode", "p_code", NativeType.String, false, false, false, 13);
            CreateField(recurring, "VatName", "vat_name", NativeType.String, false, false, false);
            CreateField(recurring, "VatNumber", "vat_number", NativeType.String, false, false, false);
            CreateField(recurring, "Language", "language", NativeType.String, false, false, false, false, 10);
            CreateField(recurring, "PoNumber", "po_number", NativeType.String, false, false, false);
            CreateField(recurring, "Status", "status", NativeType.String, false, true, false);
            CreateField(recurring, "Amount", "amount", NativeType.Decimal, false, true, false);
            CreateField(recurring, "Date", "date", NativeType.Date, false, false, true, false);
            CreateField(recurring, "Updated", "updated", NativeType.Datetime, false, true, true);
            CreateField(recurring, "Notes", "notes", NativeType.String, false, false, false);
            CreateField(recurring, "Terms", "terms", NativeType.String, false, false, false);
            CreateField(recurring, "Discount", "discount", NativeType.Decimal, false, false, false, false);
            CreateField(recurring, "ReturnUri", "return_uri", NativeType.String, false, false, false);
            CreateField(recurring, "SendSnailMail", "send_snail_mail", NativeType.Boolean, false, false, false, false);
            CreateField(recurring, "SendEmail", "send_email", NativeType.Boolean, false, false, false, false);
            CreateField(recurring, "Folder", "folder", NativeType.String, false, true, true);
            // Every autobill field is nested under "autobill" through ChildNames and flagged
            // IsForeignKey after creation.
            var gatewayName = CreateField(recurring, "Autobill_GatewayName", "autobill.gateway_name", NativeType.String, false, false, false);
            gatewayName.IsForeignKey = true;
            var card_number = CreateField(recurring, "Autobill_Card_Number", "autobill.card.number", NativeType.String, false, false, false);
            card_number.IsForeignKey = true;
            var card_name = CreateField(recurring, "Autobill_Card_Name", "autobill.card.name", NativeType.String, false, false, false);
            card_name.IsForeignKey = true;
            // "autobill.card.expiration.month" yields ElementName "month" and ChildNames
            // {"autobill", "card", "expiration"}.
            var card_expiration_month = CreateField(recurring, "Autobill_Card_Expiration_Month", "autobill.card.expiration.month", NativeType.String, false, false, false);
            card_expiration_month.IsForeignKey = true;
            var card_expiration_year = CreateField(recurring, "Autobill_Card_Expiration_Year", "autobill.card.expiration.year", NativeType.String, false, false, false);
            card_expiration_year.IsForeignKey = true;
            var lines = CreateField(recurring, "Lines", "lines", NativeType.Array, false, false, false);
            lines.LookupKey = "RecurringLine";
        }

        private void InitializeRecurringLine()
        {
            // Mirrors InvoiceLine: key size 23 and a RecurringId whose element "recurring_id"
            // links back to Recurring.
            var line = FindTable("RecurringLine");
            line.RowName = "line";
            line.IsUpdatable = false;
            line.IsDeletable = false;
            line.IsSelectable = false;
            line.IsAutoBill = true;
            line.Prefix = "Recurring";
            line.TableName = "lines";

            var id = CreateKeyField(line, "Id", "line_id");
            id.Size = 23;
            CreateField(line, "RecurringId", "recurring_id", NativeType.String, false, true, true, 11);
            CreateField(line, "Name", "name", NativeType.String, false, true, false);
            CreateField(line, "Order", "order", NativeType.Integer, false, true, false);
            CreateField(line, "Description", "description", NativeType.String, false, true, false);
            CreateField(line, "UnitCost", "unit_cost", NativeType.Decimal, false, true, false);
            CreateField(line, "Quantity", "quantity", NativeType.Decimal, false, true, false);
            CreateField(line, "Tax1Name", "tax1_name", NativeType.String, false, true, false);
            CreateField(line, "Tax2Name", "tax2_name", NativeType.String, false, true, false);
            CreateField(line, "Tax1Percent", "tax1_percent", NativeType.String, false, true, false);
            CreateField(line, "Tax2Percent", "tax2_percent", NativeType.String, false, true, false);
            CreateField(line, "Type", "type", NativeType.String, false, true, false);
        }

        private void InitializeStaff()
        {
            // AddChildRelations looks for fields named "StaffId" in other objects. Estimate,
            // Expense, Invoice, Recurring and TimeEntry each declare one, so each gets an index
            // here.
            var staff = FindTable("Staff");
            staff.RowName = "staff";

            CreateKeyField(staff, "Id", "staff_id");
            // A bool in eighth place makes this nullable false with size 100. The other contact
            // fields use the size-only overload.
            CreateField(staff, "UserName", "username", NativeType.String, false, false, false, false, 100);
            CreateField(staff, "FirstName", "first_name", NativeType.String, true, false, false, 100);
            CreateField(staff, "LastName", "last_name", NativeType.String, true, false, false, 100);
            CreateField(staff, "Email", "email", NativeType.String, true, false, false, 100);
            CreateField(staff, "BusinessPhone", "business_phone", NativeType.String, false, false, false, 100);
            CreateField(staff, "MobilePhone", "mobile_phone", NativeType.String, false, false, false, 100);
            CreateField(staff, "HomePhone", "home_phone", NativeType.String, false, false, false, 100);
            CreateField(staff, "Fax", "fax", NativeType.String, false, false, false, 100);
            CreateField(staff, "Rate", "rate", NativeType.Decimal, false, false, false);
            CreateField(staff, "LastLogin", "last_login", NativeType.Datetime, false, true, false);
            CreateField(staff, "NumberOfLogins", "number_of_logins", NativeType.Integer, false, true, false, false);
            CreateField(staff, "SignupDate", "signup_date", NativeType.Datetime, false, true, false, false);
            CreateField(staff, "Street1", "street1", NativeType.String, false, false, false);
            CreateField(staff, "Street2", "street2", NativeType.String, false, false, false);
            CreateField(staff, "City", "city", NativeType.String, false, false, false);
            CreateField(staff, "State", "state", NativeType.String, false, false, false);
            CreateField(staff, "Country", "country", NativeType.String, false, false, false);
            CreateField(staff, "Code", "code", NativeType.String, false, false, false);
            CreateField(staff, "Notes", "notes", NativeType.String, false, false, false);
            // Array of Project lookups. It is not a key reference, so neither relation helper uses
            // it.
            var projects = CreateField(staff, "Projects", "projects", NativeType.Array, false, false, false);
            projects.LookupKey = "Project";
        }

        private void InitializeTask()
        {
            var task = FindTable("Task");
            task.RowName = "task";

            CreateKeyField(task, "Id", "task_id");
            CreateField(task, "Name", "name", NativeType.String, true, false, false);
            CreateField(task, "Description", "description", NativeType.String, false, false, false);
            CreateField(task, "Billable", "billable", NativeType.Boolean, false, false, false);
            CreateField(task, "Rate", "rate", NativeType.Decimal, false, false, false);
            CreateField(task, "Updated", "updated", NativeType.Datetime, false, true, true);
            // Read-only yet filterable. The element "project_id" links the task to Project.
            var projectId = CreateField(task, "ProjectId", "project_id", NativeType.String, false, true, true, 11);
            projectId.IsCollection = true;
        }

        private void InitializeTax()
        {
            var tax = FindTable("Tax");
            tax.RowName = "tax";
            CreateKeyField(tax, "Id", "tax_id");
            CreateField(tax, "Name", "name", NativeType.String, true, false, false);
            CreateField(tax, "Rate", "rate", NativeType.Decimal, false, false, false);
            CreateField(tax, "Number", "number", NativeType.String, false, false, false, 11);
            CreateField(tax, "Compound", "compound", NativeType.Boolean, false, false, true);
            CreateField(tax, "Updated", "updated", NativeType.Datetime, false, true, true);
        }

        private void InitializeTimeEntry()
        {
            var task = FindTable("TimeEntry");
            task.RowName = "time_entry";
            CreateKeyField(task, "Id", "time_entry_id");
            // Nullable false and size 11. The element "staff_id" still links it to Staff.
            var staffId = CreateField(task, "StaffId", "staff_id", NativeType.String, false, false, false, false, 11);
            staffId.IsCollection = true;
            // Both ProjectId and TaskId are required and filterable. Their elements link a time
            // entry to Project and Task as parents.
            var projectId = CreateField(task, "ProjectId", "project_id", NativeType.String, true, false, true, 11);
            projectId.IsCollection = true;
            var taskId = CreateField(task, "TaskId", "task_id", NativeType.String, true, false, true, 11);
            taskId.IsCollection = true;
            CreateField(task, "Hours", "hours", NativeType.Decimal, false, false, false, false);
            CreateField(task, "Date", "date", NativeType.Date, false, false, true, false);
            CreateField(task, "Notes", "notes", NativeType.String, false, false, false);
            CreateField(task, "Billed", "billed", NativeType.Boolean, false, true, false);
        }

        private void InitializeContractor()
        {
            var contractor = FindTable("Contractor");
            contractor.RowName = "contractor";
            CreateKeyField(contractor, "Id", "contractor_id");
            CreateField(contractor, "Name", "name", NativeType.String, false, false, false);
            var email = CreateField(contractor, "Email", "email", NativeType.String, true, false, false, 100);
            // IsUnique is added after creation, so Email is both required and unique.
            email.IsUnique = true;
            // Read-only with two allowed values. Since it is not required, it is not filterable
            // either.
            var status = CreateField(contractor, "Status", "status", NativeType.String, false, true, false, false);
            SetAllowedValues(status, "invited,accepted");
            CreateField(contractor, "Rate", "rate", NativeType.Decimal, false, false, false, false);
            // Required, so IsAutoIncrement is set. The element "task_id" links it to Task.
            var taskId = CreateField(contractor, "TaskId", "task_id", NativeType.String, true, false, false, 11);
            taskId.IsCollection = true;
            var projects = CreateField(contractor, "Projects", "projects", NativeType.Array, false, false, false);
            projects.LookupKey = "Project";
        }

        /// <summary>
        /// Name must be set here because this definition does not come through AddObject. The
        /// dictionary key is derived from it, so changing Name changes the key GetTable uses.
        /// </summary>
        private void AddContactObject()
        {
            var contact = ((XmlTableInfo)CreateDefinition());
            contact.Name = "Contact";
            contact.RowName = "contact";
            contact.IsUpdatable = false;
            contact.IsDeletable = false;
            contact.IsSelectable = false;

            CreateKeyField(contact, "Id", "contact_id");
            CreateField(contact, "Email", "email", NativeType.String, true, false, false);
            CreateField(contact, "Username", "username", NativeType.String, false, false, false);
            CreateField(contact, "FirstName", "first_name", NativeType.String, false, false, false);
            CreateField(contact, "LastName", "last_name", NativeType.String, false, false, false);
            CreateField(contact, "Phone1", "phone1", NativeType.String, false, false, false);
            CreateField(contact, "Phone2", "phone2", NativeType.String, false, false, false);

            // Dictionary.Add throws on a duplicate key, so this may run only once per instance, as
            // the constructor does.
            tables.Add(contact.Name.ToUpperInvariant(), contact);
        }

        /// <summary>
        /// Line has no key field. Its fields are created writable, so each field is updatable even
        /// though the object itself is marked not updatable.
        /// </summary>
        private void AddLineObject()
        {
            XmlTableInfo line = (XmlTableInfo)CreateDefinition();
            line.Name = "Line";
            line.RowName = "line";
            line.IsUpdatable = false;
            line.IsDeletable = false;
            line.IsSelectable = false;

            CreateField(line, "Name", "name", NativeType.String, false, false, false);
            CreateField(line, "Description", "description", NativeType.String, false, false, false);
            CreateField(line, "UnitCost", "unit_cost", NativeType.Decimal, false, false, false);
            CreateField(line, "Quantity", "quantity", NativeType.Decimal, false, false, false);
            CreateField(line, "Tax1Name", "tax1_name", NativeType.String, false, false, false);
            CreateField(line, "Tax2Name", "tax2_name", NativeType.String, false, false, false);
            CreateField(line, "Tax1Percent", "tax1_percent", NativeType.String, false, false, false);
            CreateField(line, "Tax2Percent", "tax2_percent", NativeType.String, false, false, false);
            CreateField(line, "Type", "type", NativeType.String, false, false, false);

            tables.Add(line.Name.ToUpperInvariant(), line);
        }

        /// <summary>
        /// Every key is a string column of size 11 under the given element name. It is unique, not
        /// updatable and searchable, but flagged not filterable.
        /// </summary>
        private XmlNodeInfo CreateKeyField(XmlTableInfo table, string name, string elementName)
        {
            var col = (XmlNodeInfo)table.AddField(name);
            col.ElementName = elementName;
            // The fixed Ordinal of 1 differs from CreateField, which stores the NativeType enum
            // value.
            col.Ordinal = 1;
            col.DbType = ToDbType(NativeType.String);
            col.IsPrimaryKey = true;
            col.IsUnique = true;
            col.IsFilterable = false;
            col.IsUpdatable = false;
            col.IsComputed = false;
            col.IsAutoIncrement = false;
            col.IsIndexed = false;
            col.IsSearchable = true;
            col.Size = 11;
            // Reference fields such as ClientId set the same IsCollection flag by hand after
            // CreateField.
            col.IsCollection = true;
            return col;
        }

        /// <summary>
        /// C# picks between the two overloads by the type of the eighth argument. An int goes here
        /// and forwards nullable as true, while a bool goes to the overload below.
        /// </summary>
        private XmlNodeInfo CreateField(XmlTableInfo table, string name, string elementName, NativeType nativeType, bool required, bool readOnly, bool filterable, int size = 0)
        {
            return CreateField(table, name, elementName, nativeType, required, readOnly, filterable, true, size);
        }

        /// <summary>
        /// Translates the boolean flags into column properties. The size is 0 when omitted and is
        /// replaced below for strings.
        /// </summary>
        private XmlNodeInfo CreateField(XmlTableInfo table, string name, string elementName, NativeType nativeType, bool required, bool readOnly, bool filterable, bool nullable, int size = 0)
        {
            XmlNodeInfo col = (XmlNodeInfo)table.AddField(name);
            // Only the last segment of a dotted element becomes ElementName, and the earlier
            // segments become ChildNames. "a.b.c" gives ElementName "c" and ChildNames {"a", "b"}.
            if (elementName.IndexOf('.') == -1)
                col.ElementName = elementName;
            else
            {
                col.ElementName = elementName.Substring(elementName.LastIndexOf('.') + 1);
                col.ChildNames = elementName.Substring(0, elementName.LastIndexOf('.')).Split('.');
            }

            // Ordinal holds the numeric value of the NativeType enum, not a column position.
            col.Ordinal = (int)nativeType;
            col.DbType = ToDbType(nativeType);
            // A field is filterable unless it is read-only and not required. For example,
            // read-only Updated is not filterable, but a required read-only field would be.
            col.IsFilterable = !readOnly || required;
            col.IsUpdatable = !readOnly;
            // The required flag is carried in IsAutoIncrement, and required fields are never
            // indexed.
            col.IsAutoIncrement = required;
            if (required)
                col.IsIndexed = false;
            else
            {
                // For optional fields, nullable decides the flags: true sets IsIndexed, and false
                // sets IsForeignKey instead.
                col.IsIndexed = nullable;
                col.IsForeignKey = !nullable;
            }
            col.IsSearchable = filterable;
            col.IsComputed = false;
            col.Size = size;

            // Applies to String and Array fields, since both map to DbType.String. A size-0 string
            // therefore becomes 2000, while a given size such as 11 is kept.
            if (col.Size == 0 && col.DbType == DbType.String)
                col.Size = 2000;
            else if (col.DbType == DbType.Decimal)
            {
                col.Scale = 8;
                col.Precision = 25;
            }

            return col;
        }

        /// <summary>
        /// Links this object to parents. Each non-primary field whose Name ends in "Id" is matched,
        /// by ElementName, against the "Id" field of every other object. For example,
        /// Invoice.ClientId with "client_id" matches Client.Id and adds a unique key named
        /// "Client".
        /// </summary>
        private void AddParentRelations(SchemaObjectCache cache, EntityDefinition obj)
        {
            var references = cache.GetNames().Where(other => other.Name != obj.Name);
            // Matching uses the field Name suffix, so Language and any other reference not ending
            // in "Id" needs the explicit branch below.
            var keys = obj.Fields.Where(field => !field.Primary && field.Name.EndsWith("Id"));
            foreach (var key in keys)
            {
                // SingleOrDefault throws if two other objects' Id fields share the element.
                // InvoiceLine and RecurringLine both use "line_id", so no Id-suffixed field may
                // carry that element.
                var reference = references.SingleOrDefault(other => other.HasTable("Id") && ((XmlNodeInfo)other.GetTable("Id")).ElementName == ((XmlNodeInfo)key).ElementName);
                if (reference != null)
                {
                    // ReferencedTable holds the referencing field itself, ParentColumn the parent
                    // object's name, and ReferencedColumn the parent key "Id".
                    var prop = obj.AddUniqueKey(reference.Name);
                    prop.ReferencedTable = key;
                    prop.ParentColumn = reference.Name;
                    prop.ReferencedColumn = "Id";
                }
            }

            // These three objects hold a Language field that points to Language.Code. Neither the
            // name nor the key follows the Id pattern, so the link is added by hand.
            if (obj.Name == "Client" || obj.Name == "Invoice" || obj.Name == "Estimate")
            {
                var prop = obj.AddUniqueKey("Language");
                prop.ReferencedTable = obj.GetTable("Language");
                prop.ParentColumn = "Language";
                prop.ReferencedColumn = "Code";
            }
        }

        /// <summary>
        /// Links this object to children: each other object holding a field named after this object
        /// plus "Id" gets an index. Language is mapped by hand to the three objects that reference
        /// its Code.
        /// </summary>
        private void AddChildRelations(SchemaObjectCache cache, EntityDefinition obj)
        {
            if (obj.Name == "Language")
            {
                // Mirrors the Language parent keys added in AddParentRelations. ReferencedTable is
                // Language's Code field, and ReferencedColumn is the child's Language field.
                var prop = obj.AddIndex("Client");
                prop.ReferencedTable = obj.GetTable("Code");
                prop.ParentColumn = "Client";
                prop.ReferencedColumn = "Language";

                prop = obj.AddIndex("Invoice");
                prop.ReferencedTable = obj.GetTable("Code");
                prop.ParentColumn = "Invoice";
                prop.ReferencedColumn = "Language";

                prop = obj.AddIndex("Estimate");
                prop.ReferencedTable = obj.GetTable("Code");
                prop.ParentColumn = "Estimate";
                prop.ReferencedColumn = "Language";
            }
            else
            {
                // Objects without a primary field, such as EstimateLine and Gateway, get no child
                // relations. SingleOrDefault would throw if an object had two.
                var key = obj.Fields.SingleOrDefault(field => field.Primary);
                if (key == null)
                    return;

                // Child matching uses field Names, not element names. For Estimate this looks for
                // "EstimateId" and finds EstimateLine.
                var fkName = obj.Name + "Id";
                var refs = cache.GetNames().Where(other => other.Name != obj.Name && other.HasTable(fkName));

                foreach (var reference in refs)
                {
                    var prop = obj.AddIndex(reference.Name);
                    prop.ReferencedTable = key;
                    prop.ParentColumn = reference.Name;
                    prop.ReferencedColumn = fkName;
                }
            }
        }

        /// <summary>
        /// Each comma-separated value becomes a NamedValue whose Name and Value are both the raw
        /// text. Empty entries are dropped, so an empty list leaves the field untouched, and "a,,b"
        /// gives two values.
        /// </summary>
        private void SetAllowedValues(ColumnDefinition field, string list)
        {
            string[] values = list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length > 0)
            {
                var items = new NamedValue[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    items[i] = new NamedValue();
                    items[i].Name = values[i];
                    items[i].Value = values[i];
                }

                // IsIdentity is set only when at least one value exists, so it marks fields that
                // carry a value list.
                field.IsIdentity = true;
                field.Columns = items;
            }
        }

        /// <summary>
        /// Maps each NativeType to a DbType. The result also drives the size and decimal defaults
        /// in CreateField.
        /// </summary>
        private DbType ToDbType(NativeType nativeType)
        {
            switch (nativeType)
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
                // Arrays are typed as strings, so an array field with no size also gets the 2000
                // default.
                case NativeType.Array:
                    return DbType.String;

                // Any NativeType not listed above throws NotSupportedException, so adding a new
                // native type requires a case here first.
                default:
                    throw new NotSupportedException(
                            string.Format("Unexpected Native FreshBooks type '{0}'.", nativeType)
                        );
            }
        }

        /// <summary>
        /// Created during type initialization, when only Contact and Line are registered. The other
        /// objects and their relations are added later by the PopulateObjects and PopulateObject
        /// overrides.
        /// </summary>
        public static FreshBooksModel Instance = new FreshBooksModel();
    }
}

/*
 * Describes Zoho modules as schema objects for a SchemaObjectCache. It creates a ModuleInfo for
 * each module, adds columns from JSON field descriptions, and adds fixed column sets for user and
 * product detail tables. It also wires a hard-coded set of links between modules, chosen by module
 * name. Every column goes through AddColumn, which turns a ZohoNativeType into a DbType with
 * ToDbType; nativeTypes maps type names written as text to that enum. AddRelations reads
 * table.Database.GetNames() at call time, so an optional link appears only if its target module is
 * already in that set when the relations are built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data;
using Devart.Data.Zoho;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Devart.Data.Zoho.APIVersion1
{
  internal sealed partial class ZohoMetadataLoader : SchemaObjectCache
  {
    /// <summary>
    /// The owner goes to the SchemaObjectCache base, and the options are kept in the options field
    /// for the life of the loader.
    /// </summary>
    internal ZohoMetadataLoader(ZohoConnectionOptions options, INameMapper owner)
      : base(owner)
    {
      this.options = options;
    }

    /// <summary>
    /// The base cache calls this factory when it needs a new definition; each one is a ModuleInfo
    /// built with this loader passed in.
    /// </summary>
    protected override EntityDefinition CreateDefinition()
    {
      return new ModuleInfo(this);
    }

    /// <summary>
    /// Accepts the fields value of a module description either as one JSON object or as an array of
    /// objects, and hands each object to AddField for the same table.
    /// </summary>
    private void AddFields(EntityDefinition table, JToken fields)
    {
      // A missing fields value adds nothing and raises no error.
      if (fields == null)
        return;
      if (fields is JArray)
      {
        // The foreach casts each element to JObject, so an element of another token kind, such as
        // a bare string or number, throws InvalidCastException; objects earlier in the array have
        // already been added by then.
        foreach (JObject field in (IEnumerable<JToken>)fields)
          this.AddField(table, field);
      }
      else
        this.AddField(table, (JObject)fields);
    }

    /// <summary>
    /// Adds the hard-coded links for one module, chosen by its Name. Each link sets CascadeUpdate
    /// to true and sets ReferencedTable to a field of this table looked up by column name.
    /// ParentColumn holds the name of the other module and ReferencedColumn a column in that
    /// module. AddUniqueKey links, named with a singular suffix such as _Account, start from a
    /// column of this table that holds another module's id. AddIndex links, named with the plural
    /// module, start from this module's own id column and target a column in the other module.
    /// </summary>
    private void AddRelations(EntityDefinition table)
    {
      // Names are compared with ==, an ordinal case-sensitive match, so a module named "leads" or
      // "Lead" matches no block and gets only the Users link.
      string tableName = table.Name;
      // Every module, whatever its name, first gets a link from its SMOWNERID column to USERID in
      // Users; for a table named Leads the link is called Leads_Users.
      ForeignKeyInfo relation = table.AddUniqueKey(tableName + "_Users");
      relation.CascadeUpdate = true;
      // GetTable is given a column name of the current table, the same lookup AddColumn casts to
      // ColumnDefinition, and the result becomes ReferencedTable. The same pattern holds for every
      // link below.
      relation.ReferencedTable = table.GetTable("SMOWNERID");
      relation.ParentColumn = "Users";
      relation.ReferencedColumn = "USERID";
      // Leads get three AddIndex links, all from LEADID to the RELATEDTOID column of Events, Tasks
      // and Calls. RELATEDTOID is the target column that most blocks below also use for those
      // three modules, so Events, Tasks and Calls rows can point at many module kinds through one
      // column.
      if (tableName == "Leads")
      {
        relation = table.AddIndex("Leads_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("LEADID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Leads_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("LEADID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Leads_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("LEADID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
      }
      // Accounts always get the ParentAccount link and the Events, Tasks, Calls, Contacts,
      // Potentials and ChildAccounts links; only the four links after the existing comment depend
      // on which modules exist.
      if (tableName == "Accounts")
      {
        // Accounts_ParentAccount links the Accounts module to itself, from PARENTACCOUNTID to
        // Accounts.ACCOUNTID.
        relation = table.AddUniqueKey(tableName + "_ParentAccount");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PARENTACCOUNTID");
        relation.ParentColumn = "Accounts";
        relation.ReferencedColumn = "ACCOUNTID";
        relation = table.AddIndex("Accounts_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Accounts_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Accounts_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Accounts_Contacts");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Contacts";
        relation.ReferencedColumn = "ACCOUNTID";
        relation = table.AddIndex("Accounts_Potentials");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Potentials";
        relation.ReferencedColumn = "ACCOUNTID";
        // ChildAccounts reverses ParentAccount: it starts from ACCOUNTID and targets
        // PARENTACCOUNTID in Accounts, so both self links use the same two columns with their
        // roles swapped.
        relation = table.AddIndex("Accounts_ChildAccounts");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Accounts";
        relation.ReferencedColumn = "PARENTACCOUNTID";
        // Links to modules that may be absent are added only when a table with exactly that Name
        // is in the set from table.Database.GetNames(). Without the check a link would point at a table
        // that does not exist. The same test guards every optional module below.
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Cases"))
        {
          relation = table.AddIndex("Accounts_Cases");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("ACCOUNTID");
          relation.ParentColumn = "Cases";
          relation.ReferencedColumn = "ACCOUNTID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Quotes"))
        {
          relation = table.AddIndex("Accounts_Quotes");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("ACCOUNTID");
          relation.ParentColumn = "Quotes";
          relation.ReferencedColumn = "ACCOUNTID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Invoices"))
        {
          relation = table.AddIndex("Accounts_Invoices");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("ACCOUNTID");
          relation.ParentColumn = "Invoices";
          relation.ReferencedColumn = "ACCOUNTID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "SalesOrders"))
        {
          relation = table.AddIndex("Accounts_SalesOrders");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("ACCOUNTID");
          relation.ParentColumn = "SalesOrders";
          relation.ReferencedColumn = "ACCOUNTID";
        }
      }
      // Contacts always get the Account link and the AddIndex links from CONTACTID. The Vendor
      // link and the Cases, Quotes, Invoices, SalesOrders and PurchaseOrders links appear only
      // when those modules are listed by GetNames.
      if (tableName == "Contacts")
      {
        // Contacts_Account matches the Accounts_Contacts link in the Accounts block, which goes
        // from ACCOUNTID to Contacts.ACCOUNTID.
        relation = table.AddUniqueKey(tableName + "_Account");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Accounts";
        relation.ReferencedColumn = "ACCOUNTID";
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Vendors"))
        {
          relation = table.AddUniqueKey(tableName + "_Vendor");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("VENDORID");
          relation.ParentColumn = "Vendors";
          relation.ReferencedColumn = "VENDORID";
        }
        relation = table.AddIndex("Contacts_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Contacts_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Contacts_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Contacts_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "CONTACTID";
        relation = table.AddIndex("Contacts_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "CONTACTID";
        // Contacts_Potentials pairs with Potentials_Contact in the Potentials block, which goes
        // from CONTACTID in Potentials to Contacts.CONTACTID.
        relation = table.AddIndex("Contacts_Potentials");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Potentials";
        relation.ReferencedColumn = "CONTACTID";
        // Cases are joined through their WHOID column rather than CONTACTID. The Cases block uses
        // the same WHOID column for its Contacts link, so the two names must change together.
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Cases"))
        {
          relation = table.AddIndex("Contacts_Cases");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("CONTACTID");
          relation.ParentColumn = "Cases";
          relation.ReferencedColumn = "WHOID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Quotes"))
        {
          relation = table.AddIndex("Contacts_Quotes");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("CONTACTID");
          relation.ParentColumn = "Quotes";
          relation.ReferencedColumn = "CONTACTID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Invoices"))
        {
          relation = table.AddIndex("Contacts_Invoices");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("CONTACTID");
          relation.ParentColumn = "Invoices";
          relation.ReferencedColumn = "CONTACTID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "SalesOrders"))
        {
          relation = table.AddIndex("Contacts_SalesOrders");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("CONTACTID");
          relation.ParentColumn = "SalesOrders";
          relation.ReferencedColumn = "CONTACTID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "PurchaseOrders"))
        {
          relation = table.AddIndex("Contacts_PurchaseOrders");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("CONTACTID");
          relation.ParentColumn = "PurchaseOrders";
          relation.ReferencedColumn = "CONTACTID";
        }
      }
      // Potentials always point at Accounts and Contacts, and at Campaigns only when a Campaigns
      // module is present. The Campaigns block links back from CAMPAIGNID to
      // Potentials.CAMPAIGNID.
      if (tableName == "Potentials")
      {
        // Potentials_Account mirrors Accounts_Potentials: both use ACCOUNTID on the Potentials
        // side.
        relation = table.AddUniqueKey(tableName + "_Account");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Accounts";
        relation.ReferencedColumn = "ACCOUNTID";
        relation = table.AddUniqueKey(tableName + "_Contact");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Contacts";
        relation.ReferencedColumn = "CONTACTID";
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Campaigns"))
        {
          relation = table.AddUniqueKey(tableName + "_Campaign");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("CAMPAIGNID");
          relation.ParentColumn = "Campaigns";
          relation.ReferencedColumn = "CAMPAIGNID";
        }
        relation = table.AddIndex("Potentials_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("POTENTIALID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "POTENTIALID";
        relation = table.AddIndex("Potentials_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("POTENTIALID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex("Potentials_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("POTENTIALID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        // Cases, Quotes and SalesOrders links from POTENTIALID are each guarded. The reverse links
        // from those modules, Cases_Potential, Quotes_Potential and SalesOrders_Potential, also
        // use the POTENTIALID column on their side.
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Cases"))
        {
          relation = table.AddIndex("Potentials_Cases");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("POTENTIALID");
          relation.ParentColumn = "Cases";
          relation.ReferencedColumn = "POTENTIALID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "Quotes"))
        {
          relation = table.AddIndex("Potentials_Quotes");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("POTENTIALID");
          relation.ParentColumn = "Quotes";
          relation.ReferencedColumn = "POTENTIALID";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "SalesOrders"))
        {
          relation = table.AddIndex("Potentials_SalesOrders");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("POTENTIALID");
          relation.ParentColumn = "SalesOrders";
          relation.ReferencedColumn = "POTENTIALID";
        }
      }
      // Tasks and Calls share one block. Each gets a single link from its own CONTACTID column,
      // named after itself, so a table named Calls yields Calls_Contact.
      if (tableName == "Tasks" || tableName == "Calls")
      {
        relation = table.AddUniqueKey(tableName + "_Contact");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Contacts";
        relation.ReferencedColumn = "CONTACTID";
      }
      // Campaigns build link names from tableName, which in this branch gives Campaigns_Events,
      // Campaigns_Tasks, Campaigns_Calls and Campaigns_Potentials. All four start from CAMPAIGNID,
      // and none is guarded.
      if (tableName == "Campaigns")
      {
        relation = table.AddIndex(tableName + "_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CAMPAIGNID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CAMPAIGNID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CAMPAIGNID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Potentials");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CAMPAIGNID");
        relation.ParentColumn = "Potentials";
        relation.ReferencedColumn = "CAMPAIGNID";
      }
      // Cases point at Accounts, Products, Potentials and Contacts without any existence check,
      // then get the three links from CASEID to RELATEDTOID in Events, Tasks and Calls.
      if (tableName == "Cases")
      {
        relation = table.AddUniqueKey(tableName + "_Account");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Accounts";
        relation.ReferencedColumn = "ACCOUNTID";
        // Cases_Product pairs with Products_Cases in the Products block; both use the PRODUCTID
        // column of Cases.
        relation = table.AddUniqueKey(tableName + "_Product");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PRODUCTID");
        relation.ParentColumn = "Products";
        relation.ReferencedColumn = "PRODUCTID";
        relation = table.AddUniqueKey(tableName + "_Potential");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("POTENTIALID");
        relation.ParentColumn = "Potentials";
        relation.ReferencedColumn = "POTENTIALID";
        relation = table.AddUniqueKey(tableName + "_Contact");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("WHOID");
        relation.ParentColumn = "Contacts";
        relation.ReferencedColumn = "CONTACTID";
        relation = table.AddIndex(tableName + "_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CASEID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CASEID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CASEID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
      }
      // Solutions carry only the Products link; the Products block adds the matching
      // Products_Solutions link from PRODUCTID.
      if (tableName == "Solutions")
      {
        relation = table.AddUniqueKey(tableName + "_Product");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PRODUCTID");
        relation.ParentColumn = "Products";
        relation.ReferencedColumn = "PRODUCTID";
      }
      // Products point at Vendors through VENDORID. They then get unguarded AddIndex links from
      // PRODUCTID to Events, Tasks, Calls, Cases and Solutions, and guarded links to the four
      // product detail tables.
      if (tableName == "Products")
      {
        relation = table.AddUniqueKey(tableName + "_Vendor");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("VENDORID");
        relation.ParentColumn = "Vendors";
        relation.ReferencedColumn = "VENDORID";
        relation = table.AddIndex(tableName + "_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PRODUCTID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PRODUCTID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PRODUCTID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Cases");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PRODUCTID");
        relation.ParentColumn = "Cases";
        relation.ReferencedColumn = "PRODUCTID";
        relation = table.AddIndex(tableName + "_Solutions");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PRODUCTID");
        relation.ParentColumn = "Solutions";
        relation.ReferencedColumn = "PRODUCTID";
        // Product detail tables are joined by the column "Product Id", written with a space, which
        // is the name AddProductDetailColumns gives that column. If either side is renamed alone,
        // this link targets a column the detail table does not have.
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "InvoiceProductDetails"))
        {
          relation = table.AddIndex(tableName + "_InvoiceProductDetails");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("PRODUCTID");
          relation.ParentColumn = "InvoiceProductDetails";
          relation.ReferencedColumn = "Product Id";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "PurchaseOrderProductDetails"))
        {
          relation = table.AddIndex(tableName + "_PurchaseOrderProductDetails");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("PRODUCTID");
          relation.ParentColumn = "PurchaseOrderProductDetails";
          relation.ReferencedColumn = "Product Id";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "QuoteProductDetails"))
        {
          relation = table.AddIndex(tableName + "_QuoteProductDetails");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("PRODUCTID");
          relation.ParentColumn = "QuoteProductDetails";
          relation.ReferencedColumn = "Product Id";
        }
        if (System.Linq.Enumerable.Any(table.Database.GetNames(), t => t.Name == "SalesOrderProductDetails"))
        {
          relation = table.AddIndex(tableName + "_SalesOrderProductDetails");
          relation.CascadeUpdate = true;
          relation.ReferencedTable = table.GetTable("PRODUCTID");
          relation.ParentColumn = "SalesOrderProductDetails";
          relation.ReferencedColumn = "Product Id";
        }
      }
      // Quotes point at Accounts, Potentials and Contacts. They then get AddIndex links from
      // QUOTEID to Events, Tasks, Calls, SalesOrders and QuoteProductDetails.
      if (tableName == "Quotes")
      {
        relation = table.AddUniqueKey(tableName + "_Account");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Accounts";
        relation.ReferencedColumn = "ACCOUNTID";
        relation = table.AddUniqueKey(tableName + "_Potential");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("POTENTIALID");
        relation.ParentColumn = "Potentials";
        relation.ReferencedColumn = "POTENTIALID";
        relation = table.AddUniqueKey(tableName + "_Contact");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Contacts";
        relation.ReferencedColumn = "CONTACTID";
        relation = table.AddIndex(tableName + "_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("QUOTEID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("QUOTEID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("QUOTEID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        // Quotes_SalesOrders targets SalesOrders.QUOTEID, the same column that SalesOrders_Quote
        // starts from in the SalesOrders block.
        relation = table.AddIndex(tableName + "_SalesOrders");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("QUOTEID");
        relation.ParentColumn = "SalesOrders";
        relation.ReferencedColumn = "QUOTEID";
        relation = table.AddIndex(tableName + "_QuoteProductDetails");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("QUOTEID");
        relation.ParentColumn = "QuoteProductDetails";
        relation.ReferencedColumn = "QUOTEID";
      }
      // Invoices point at Accounts, Contacts and SalesOrders, then get AddIndex links from
      // INVOICEID to Events, Tasks, Calls and InvoiceProductDetails.
      if (tableName == "Invoices")
      {
        relation = table.AddUniqueKey(tableName + "_Account");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Accounts";
        relation.ReferencedColumn = "ACCOUNTID";
        relation = table.AddUniqueKey(tableName + "_Contact");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Contacts";
        relation.ReferencedColumn = "CONTACTID";
        // Invoices_SalesOrder and SalesOrders_Invoices both use the SALESORDERID column of
        // Invoices, one from each side.
        relation = table.AddUniqueKey(tableName + "_SalesOrder");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("SALESORDERID");
        relation.ParentColumn = "SalesOrders";
        relation.ReferencedColumn = "SALESORDERID";
        relation = table.AddIndex(tableName + "_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("INVOICEID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("INVOICEID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("INVOICEID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_InvoiceProductDetails");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("INVOICEID");
        relation.ParentColumn = "InvoiceProductDetails";
        relation.ReferencedColumn = "INVOICEID";
      }
      // SalesOrders point at Accounts, Contacts, Potentials and Quotes, then get AddIndex links
      // from SALESORDERID to Events, Tasks, Calls, Invoices and SalesOrderProductDetails.
      if (tableName == "SalesOrders")
      {
        relation = table.AddUniqueKey(tableName + "_Account");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("ACCOUNTID");
        relation.ParentColumn = "Accounts";
        relation.ReferencedColumn = "ACCOUNTID";
        relation = table.AddUniqueKey(tableName + "_Contact");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Contacts";
        relation.ReferencedColumn = "CONTACTID";
        relation = table.AddUniqueKey(tableName + "_Potential");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("POTENTIALID");
        relation.ParentColumn = "Potentials";
        relation.ReferencedColumn = "POTENTIALID";
        relation = table.AddUniqueKey(tableName + "_Quote");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("QUOTEID");
        relation.ParentColumn = "Quotes";
        relation.ReferencedColumn = "QUOTEID";
        relation = table.AddIndex(tableName + "_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("SALESORDERID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("SALESORDERID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("SALESORDERID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Invoices");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("SALESORDERID");
        relation.ParentColumn = "Invoices";
        relation.ReferencedColumn = "SALESORDERID";
        relation = table.AddIndex(tableName + "_SalesOrderProductDetails");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("SALESORDERID");
        relation.ParentColumn = "SalesOrderProductDetails";
        relation.ReferencedColumn = "SALESORDERID";
      }
      // PurchaseOrders point only at Contacts and Vendors. The Vendors block adds
      // Vendors_PurchaseOrders back, from VENDORID to PurchaseOrders.VENDORID.
      if (tableName == "PurchaseOrders")
      {
        relation = table.AddUniqueKey(tableName + "_Contact");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("CONTACTID");
        relation.ParentColumn = "Contacts";
        relation.ReferencedColumn = "CONTACTID";
        relation = table.AddUniqueKey(tableName + "_Vendor");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("VENDORID");
        relation.ParentColumn = "Vendors";
        relation.ReferencedColumn = "VENDORID";
        relation = table.AddIndex(tableName + "_Events");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PURCHASEORDERID");
        relation.ParentColumn = "Events";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Tasks");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PURCHASEORDERID");
        relation.ParentColumn = "Tasks";
        relation.ReferencedColumn = "RELATEDTOID";
        relation = table.AddIndex(tableName + "_Calls");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PURCHASEORDERID");
        relation.ParentColumn = "Calls";
        relation.ReferencedColumn = "RELATEDTOID";
        // The detail link starts from PURCHASEORDERID and targets the column of the same name in
        // PurchaseOrderProductDetails, like the Quotes, Invoices and SalesOrders detail links do
        // with their own id columns.
        relation = table.AddIndex(tableName + "_PurchaseOrderProductDetails");
        relation.CascadeUpdate = true;
        relation.ReferencedTable = table.GetTable("PURCHASEORDERID");
        relation.ParentColumn = "PurchaseOrderProductDetails";
        relation.ReferencedColumn = "PURCHASEORDERID";
      }
      // The Vendors block is last, so any other name returns here. A name that matched none of the
      // blocks above leaves with only its Users link.
      if (!(tableName == "Vendors"))
        return;
      // These links mirror the Vendor links of Products, Contacts and PurchaseOrders. Events,
      // Tasks and Calls are reached through RELATEDTOID, and the other three through VENDORID in
      // each target module.
      relation = table.AddIndex(tableName + "_Events");
      relation.CascadeUpdate = true;
      relation.ReferencedTable = table.GetTable("VENDORID");
      relation.ParentColumn = "Events";
      relation.ReferencedColumn = "RELATEDTOID";
      relation = table.AddIndex(tableName + "_Tasks");
      relation.CascadeUpdate = true;
      relation.ReferencedTable = table.GetTable("VENDORID");
      relation.ParentColumn = "Tasks";
      relation.ReferencedColumn = "RELATEDTOID";
      relation = table.AddIndex(tableName + "_Calls");
      relation.CascadeUpdate = true;
      relation.ReferencedTable = table.GetTable("VENDORID");
      relation.ParentColumn = "Calls";
      relation.ReferencedColumn = "RELATEDTOID";
      // Vendors_Products pairs with Products_Vendor, and Vendors_Contacts with Contacts_Vendor.
      // Unlike Contacts_Vendor, the Vendors side is added without checking that the other module
      // exists.
      relation = table.AddIndex(tableName + "_Products");
      relation.CascadeUpdate = true;
      relation.ReferencedTable = table.GetTable("VENDORID");
      relation.ParentColumn = "Products";
      relation.ReferencedColumn = "VENDORID";
      relation = table.AddIndex(tableName + "_Contacts");
      relation.CascadeUpdate = true;
      relation.ReferencedTable = table.GetTable("VENDORID");
      relation.ParentColumn = "Contacts";
      relation.ReferencedColumn = "VENDORID";
      relation = table.AddIndex(tableName + "_PurchaseOrders");
      relation.CascadeUpdate = true;
      relation.ReferencedTable = table.GetTable("VENDORID");
      relation.ParentColumn = "PurchaseOrders";
      relation.ReferencedColumn = "VENDORID";
    }

    /// <summary>
    /// Gives a product detail table its fixed column set: "Product Id" linked to
    /// Products.PRODUCTID, a product name, then a description and numeric amounts. Unlike the links
    /// in AddRelations, the _Products link here leaves CascadeUpdate at whatever default
    /// ForeignKeyInfo has.
    /// </summary>
    private void AddProductDetailColumns(EntityDefinition table)
    {
      // Product Id and Product Name pass nullable false; size is 50 for the id and 255 for the
      // name and description.
      ColumnDefinition productId = this.AddColumn(table, "Product Id", ZohoNativeType.Text, 50, false, false, false);
      // The link name is built from the table's own name, so a table named QuoteProductDetails
      // gets QuoteProductDetails_Products.
      ForeignKeyInfo relation = table.AddUniqueKey(table.Name + "_Products");
      // ReferencedTable receives the column just returned by AddColumn, the same kind of object
      // GetTable yields in AddRelations, so this link can be built before the remaining columns
      // exist.
      relation.ReferencedTable = (ColumnDefinition)productId;
      relation.ParentColumn = "Products";
      relation.ReferencedColumn = "PRODUCTID";
      this.AddColumn(table, "Product Name", ZohoNativeType.Text, 255, false, false, false);
      this.AddColumn(table, "Product Description", ZohoNativeType.Text, 255, true, false, false);
      // Every amount column is a Double, which ToDbType maps to DbType.Double, passed with size -1
      // and nullable true.
      this.AddColumn(table, "List Price", ZohoNativeType.Double, -1, true, false, false);
      this.AddColumn(table, "Unit Price", ZohoNativeType.Double, -1, true, false, false);
      this.AddColumn(table, "Quantity", ZohoNativeType.Double, -1, true, false, false);
      this.AddColumn(table, "Quantity in Stock", ZohoNativeType.Double, -1, true, false, false);
      this.AddColumn(table, "Total", ZohoNativeType.Double, -1, true, false, false);
      this.AddColumn(table, "Discount", ZohoNativeType.Double, -1, true, false, false);
      this.AddColumn(table, "Total After Discount", ZohoNativeType.Double, -1, true, false, false);
      this.AddColumn(table, "Net Total", ZohoNativeType.Double, -1, true, false, false);
      this.AddColumn(table, "Tax", ZohoNativeType.Double, -1, true, false, false);
    }

    /// <summary>
    /// Builds the fixed Users column set. USERID is the column that the SMOWNERID link, added to
    /// every module in AddRelations, targets through ReferencedColumn.
    /// </summary>
    private void AddUserColumns(EntityDefinition table)
    {
      // USERID is the only column here marked IsPrimaryKey and the only one passed nullable false;
      // the flag is set on the column AddColumn returns.
      this.AddColumn(table, "USERID", ZohoNativeType.Text, 50, false, false, false).IsPrimaryKey = true;
      this.AddColumn(table, "Name", ZohoNativeType.Text, 255, true, false, false);
      this.AddColumn(table, "Email", ZohoNativeType.Email, 255, true, false, false);
      this.AddColumn(table, "Role", ZohoNativeType.Text, 50, true, false, false);
      this.AddColumn(table, "Profile", ZohoNativeType.Text, 50, true, false, false);
      this.AddColumn(table, "Status", ZohoNativeType.Text, 50, true, false, false);
      // Confirm is the only column in this set whose type is not mapped to DbType.String; Boolean
      // maps to DbType.Boolean, with size -1.
      this.AddColumn(table, "Confirm", ZohoNativeType.Boolean, -1, true, false, false);
      this.AddColumn(table, "WebSite", ZohoNativeType.Website, 255, true, false, false);
      this.AddColumn(table, "Mobile", ZohoNativeType.Phone, 50, true, false, false);
      this.AddColumn(table, "Fax", ZohoNativeType.Text, 50, true, false, false);
      this.AddColumn(table, "Street", ZohoNativeType.Text, 255, true, false, false);
      this.AddColumn(table, "City", ZohoNativeType.Text, 255, true, false, false);
      this.AddColumn(table, "State", ZohoNativeType.Text, 255, true, false, false);
      this.AddColumn(table, "Country", ZohoNativeType.Text, 50, true, false, false);
      this.AddColumn(table, "Zip", ZohoNativeType.Text, 50, true, false, false);
      this.AddColumn(table, "Language", ZohoNativeType.Text, 50, true, false, false);
      this.AddColumn(table, "Timezone", ZohoNativeType.Text, 50, true, false, false);
    }

    /// <summary>
    /// Creates or updates one column by name and returns it. A column that already exists is
    /// reused, so calling this twice with the same name overwrites the settings and does not add a
    /// second column.
    /// </summary>
    private ColumnDefinition AddColumn(EntityDefinition table, string name, ZohoNativeType nativeType, int size = -1, bool nullable = true, bool readOnly = false, bool autoIncrement = false)
    {
      // HasTable and GetTable take the column name here. A hit is cast to ColumnDefinition; a miss
      // goes to table.AddField, which creates the column.
      ColumnDefinition column = table.HasTable(name) ? (ColumnDefinition)table.GetTable(name) : table.AddField(name);
      // Ordinal receives the enum's integer value, not a position. Every call, including a reuse,
      // overwrites it.
      column.Ordinal = (int)nativeType;
      // ToDbType throws for enum values it does not list. In that case the column has already been
      // created or reused and has its new Ordinal, but none of the settings below.
      column.a(ZohoMetadataLoader.ToDbType(nativeType));
      column.a(size);
      // The nullable argument is stored in IsIndexed and readOnly in IsNotNull, as written. Every
      // call in this file passes readOnly and autoIncrement as false, so IsNotNull and
      // IsAutoIncrement end up false for each column added here.
      column.IsIndexed = nullable;
      column.IsNotNull = readOnly;
      column.IsAutoIncrement = autoIncrement;
      return column;
    }

    /// <summary>
    /// Collapses Zoho field types onto DbType. Text-like, pick list, lookup and formula types
    /// become String, Integer becomes Int32, LongInteger and BigInt become Int64, and Decimal keeps
    /// DbType.Decimal. Percent, Currency and Double become Double, so Currency yields
    /// DbType.Double, not Decimal. CheckBox and Boolean become Boolean, and Date and DateTime keep
    /// their own DbType values.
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
        case ZohoNativeType.OwnerLookup:
        case ZohoNativeType.Lookup:
        case ZohoNativeType.Website:
        case ZohoNativeType.Formula:
        case ZohoNativeType.UserLookup:
        case ZohoNativeType.ConsentLookup:
          return DbType.String;
        case ZohoNativeType.Integer:
          return DbType.Int32;
        case ZohoNativeType.LongInteger:
        case ZohoNativeType.BigInt:
          return DbType.Int64;
        case ZohoNativeType.Decimal:
          return DbType.Decimal;
        case ZohoNativeType.Percent:
        case ZohoNativeType.Currency:
        case ZohoNativeType.Double:
          return DbType.Double;
        case ZohoNativeType.Boolean:
        case ZohoNativeType.CheckBox:
          return DbType.Boolean;
        case ZohoNativeType.Date:
          return DbType.Date;
        case ZohoNativeType.DateTime:
          return DbType.DateTime;
        // Any enum value not listed above ends here with an InvalidOperationException whose
        // message names the value.
        default:
          throw new InvalidOperationException(string.Format("Unsupported ZohoNativeType '{0}'.", nativeType.ToString()));
      }
    }

    /// <summary>
    /// Static table shared by every loader, from Zoho type names as text to ZohoNativeType. Keys
    /// use the default case-sensitive comparer and some contain spaces, so "Pick List" resolves but
    /// "PickList" or "pick list" does not. Each of its 25 values is a case in ToDbType, so a type
    /// found here never reaches the default throw.
    /// </summary>
    private static Dictionary<string, ZohoNativeType> nativeTypes = new Dictionary<string, ZohoNativeType>
    {
      { "Text", ZohoNativeType.Text },
      { "AutoNumber", ZohoNativeType.AutoNumber },
      { "Integer", ZohoNativeType.Integer },
      { "LongInteger", ZohoNativeType.LongInteger },
      { "Decimal", ZohoNativeType.Decimal },
      { "Percent", ZohoNativeType.Percent },
      { "Currency", ZohoNativeType.Currency },
      { "Double", ZohoNativeType.Double },
      { "Date", ZohoNativeType.Date },
      { "DateTime", ZohoNativeType.DateTime },
      { "Email", ZohoNativeType.Email },
      { "Phone", ZohoNativeType.Phone },
      { "Pick List", ZohoNativeType.PickList },
      { "Multiselect Pick List", ZohoNativeType.MultiselectPickList },
      { "URL", ZohoNativeType.URL },
      { "TextArea", ZohoNativeType.TextArea },
      { "CheckBox", ZohoNativeType.CheckBox },
      { "Boolean", ZohoNativeType.Boolean },
      { "OwnerLookup", ZohoNativeType.OwnerLookup },
      { "Lookup", ZohoNativeType.Lookup },
      { "User Lookup", ZohoNativeType.UserLookup },
      { "Website", ZohoNativeType.Website },
      { "BigInt", ZohoNativeType.BigInt },
      { "Formula", ZohoNativeType.Formula },
      { "ConsentLookup", ZohoNativeType.ConsentLookup }
    };
    /// <summary>
    /// Connection options stored by the constructor.
    /// </summary>
    private ZohoConnectionOptions options;
  }
}

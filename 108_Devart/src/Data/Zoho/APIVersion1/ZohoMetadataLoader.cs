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
    /// The options are kept for later metadata requests. The owner is passed on to the base class.
    /// </summary>
    internal ZohoMetadataLoader(ZohoConnectionOptions options, INameMapper owner)
      : base(owner)
    {
      this.options = options;
    }

    /// <summary>
    /// Each table this loader builds is a ModuleInfo bound to this loader.
    /// </summary>
    protected override EntityDefinition CreateDefinition()
    {
      return new ModuleInfo(this);
    }

    /// <summary>
    /// Accepts either a collection of fields or a single field and adds each one. A null value adds
    /// no columns and is not treated as an error.
    /// </summary>
    private void AddFields(EntityDefinition table, JToken fields)
    {
      if (fields == null)
        return;
      // The service may send one field on its own instead of a list of one, so both shapes have to
      // be handled.
      if (fields is Newtonsoft.Json.Linq.o)
      {
        foreach (Newtonsoft.Json.Linq.n field in (IEnumerable<JToken>)fields)
          this.AddField(table, field);
      }
      else
        this.AddField(table, (Newtonsoft.Json.Linq.n)fields);
    }

    /// <summary>
    /// Adds the links of a table, chosen by an exact, case-sensitive match on its name. Every table
    /// first gets "&lt;name&gt;_Users", which joins its SMOWNERID column to Users.USERID. A table
    /// whose name matches no block below gets only that link. Each link takes the same four steps,
    /// and the column is looked up by name, so the named column must already exist on the table.
    /// </summary>
    private void AddRelations(EntityDefinition table)
    {
      string tableName = table.bpd();
      ZohoRelation relation = table.i(tableName + "_Users");
      relation.a(true);
      relation.a(table.bpr("SMOWNERID"));
      relation.b("Users");
      relation.c("USERID");
      if (tableName == "Leads")
      {
        // Events, Tasks and Calls refer back to many modules through one shared RELATEDTOID
        // column. So every module's links to these three use RELATEDTOID on the far side and the
        // module's own key on this side.
        relation = table.j("Leads_Events");
        relation.a(true);
        relation.a(table.bpr("LEADID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j("Leads_Tasks");
        relation.a(true);
        relation.a(table.bpr("LEADID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j("Leads_Calls");
        relation.a(true);
        relation.a(table.bpr("LEADID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
      }
      if (tableName == "Accounts")
      {
        // Accounts points to itself twice: ParentAccount goes from PARENTACCOUNTID to ACCOUNTID,
        // and ChildAccounts (further down) goes the other way. The two must keep their columns
        // mirrored.
        relation = table.i(tableName + "_ParentAccount");
        relation.a(true);
        relation.a(table.bpr("PARENTACCOUNTID"));
        relation.b("Accounts");
        relation.c("ACCOUNTID");
        relation = table.j("Accounts_Events");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j("Accounts_Tasks");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j("Accounts_Calls");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        relation = table.j("Accounts_Contacts");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Contacts");
        relation.c("ACCOUNTID");
        relation = table.j("Accounts_Potentials");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Potentials");
        relation.c("ACCOUNTID");
        relation = table.j("Accounts_ChildAccounts");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Accounts");
        relation.c("PARENTACCOUNTID");
        // Links to modules that may be absent are added only when a table with exactly that Name
        // is in the set from table.bpm().bo6(). Without the check a link would point at a table
        // that does not exist. The same test guards every optional module below.
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Cases"))
        {
          relation = table.j("Accounts_Cases");
          relation.a(true);
          relation.a(table.bpr("ACCOUNTID"));
          relation.b("Cases");
          relation.c("ACCOUNTID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Quotes"))
        {
          relation = table.j("Accounts_Quotes");
          relation.a(true);
          relation.a(table.bpr("ACCOUNTID"));
          relation.b("Quotes");
          relation.c("ACCOUNTID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Invoices"))
        {
          relation = table.j("Accounts_Invoices");
          relation.a(true);
          relation.a(table.bpr("ACCOUNTID"));
          relation.b("Invoices");
          relation.c("ACCOUNTID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "SalesOrders"))
        {
          relation = table.j("Accounts_SalesOrders");
          relation.a(true);
          relation.a(table.bpr("ACCOUNTID"));
          relation.b("SalesOrders");
          relation.c("ACCOUNTID");
        }
      }
      if (tableName == "Contacts")
      {
        relation = table.i(tableName + "_Account");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Accounts");
        relation.c("ACCOUNTID");
        // Vendors is optional, so the Contacts-to-Vendors link is guarded like the optional
        // modules.
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Vendors"))
        {
          relation = table.i(tableName + "_Vendor");
          relation.a(true);
          relation.a(table.bpr("VENDORID"));
          relation.b("Vendors");
          relation.c("VENDORID");
        }
        relation = table.j("Contacts_Events");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j("Contacts_Tasks");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j("Contacts_Calls");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        relation = table.j("Contacts_Calls");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Calls");
        relation.c("CONTACTID");
        relation = table.j("Contacts_Tasks");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Tasks");
        relation.c("CONTACTID");
        relation = table.j("Contacts_Potentials");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Potentials");
        relation.c("CONTACTID");
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Cases"))
        {
          relation = table.j("Contacts_Cases");
          relation.a(true);
          relation.a(table.bpr("CONTACTID"));
          relation.b("Cases");
          // On Cases the contact column is WHOID, not CONTACTID. This matches the Cases_Contact
          // link, which starts from WHOID.
          relation.c("WHOID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Quotes"))
        {
          relation = table.j("Contacts_Quotes");
          relation.a(true);
          relation.a(table.bpr("CONTACTID"));
          relation.b("Quotes");
          relation.c("CONTACTID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Invoices"))
        {
          relation = table.j("Contacts_Invoices");
          relation.a(true);
          relation.a(table.bpr("CONTACTID"));
          relation.b("Invoices");
          relation.c("CONTACTID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "SalesOrders"))
        {
          relation = table.j("Contacts_SalesOrders");
          relation.a(true);
          relation.a(table.bpr("CONTACTID"));
          relation.b("SalesOrders");
          relation.c("CONTACTID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "PurchaseOrders"))
        {
          relation = table.j("Contacts_PurchaseOrders");
          relation.a(true);
          relation.a(table.bpr("CONTACTID"));
          relation.b("PurchaseOrders");
          relation.c("CONTACTID");
        }
      }
      if (tableName == "Potentials")
      {
        relation = table.i(tableName + "_Account");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Accounts");
        relation.c("ACCOUNTID");
        relation = table.i(tableName + "_Contact");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Contacts");
        relation.c("CONTACTID");
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Campaigns"))
        {
          relation = table.i(tableName + "_Campaign");
          relation.a(true);
          relation.a(table.bpr("CAMPAIGNID"));
          relation.b("Campaigns");
          relation.c("CAMPAIGNID");
        }
        relation = table.j("Potentials_Events");
        relation.a(true);
        relation.a(table.bpr("POTENTIALID"));
        relation.b("Events");
        relation.c("POTENTIALID");
        relation = table.j("Potentials_Tasks");
        relation.a(true);
        relation.a(table.bpr("POTENTIALID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j("Potentials_Calls");
        relation.a(true);
        relation.a(table.bpr("POTENTIALID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Cases"))
        {
          relation = table.j("Potentials_Cases");
          relation.a(true);
          relation.a(table.bpr("POTENTIALID"));
          relation.b("Cases");
          relation.c("POTENTIALID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "Quotes"))
        {
          relation = table.j("Potentials_Quotes");
          relation.a(true);
          relation.a(table.bpr("POTENTIALID"));
          relation.b("Quotes");
          relation.c("POTENTIALID");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "SalesOrders"))
        {
          relation = table.j("Potentials_SalesOrders");
          relation.a(true);
          relation.a(table.bpr("POTENTIALID"));
          relation.b("SalesOrders");
          relation.c("POTENTIALID");
        }
      }
      // Tasks and Calls get the same single link to Contacts. The name comes from tableName, so
      // each ends up with its own "<name>_Contact".
      if (tableName == "Tasks" || tableName == "Calls")
      {
        relation = table.i(tableName + "_Contact");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Contacts");
        relation.c("CONTACTID");
      }
      if (tableName == "Campaigns")
      {
        relation = table.j(tableName + "_Events");
        relation.a(true);
        relation.a(table.bpr("CAMPAIGNID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Tasks");
        relation.a(true);
        relation.a(table.bpr("CAMPAIGNID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Calls");
        relation.a(true);
        relation.a(table.bpr("CAMPAIGNID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Potentials");
        relation.a(true);
        relation.a(table.bpr("CAMPAIGNID"));
        relation.b("Potentials");
        relation.c("CAMPAIGNID");
      }
      if (tableName == "Cases")
      {
        relation = table.i(tableName + "_Account");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Accounts");
        relation.c("ACCOUNTID");
        relation = table.i(tableName + "_Product");
        relation.a(true);
        relation.a(table.bpr("PRODUCTID"));
        relation.b("Products");
        relation.c("PRODUCTID");
        relation = table.i(tableName + "_Potential");
        relation.a(true);
        relation.a(table.bpr("POTENTIALID"));
        relation.b("Potentials");
        relation.c("POTENTIALID");
        relation = table.i(tableName + "_Contact");
        relation.a(true);
        relation.a(table.bpr("WHOID"));
        relation.b("Contacts");
        relation.c("CONTACTID");
        relation = table.j(tableName + "_Events");
        relation.a(true);
        relation.a(table.bpr("CASEID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Tasks");
        relation.a(true);
        relation.a(table.bpr("CASEID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Calls");
        relation.a(true);
        relation.a(table.bpr("CASEID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
      }
      if (tableName == "Solutions")
      {
        relation = table.i(tableName + "_Product");
        relation.a(true);
        relation.a(table.bpr("PRODUCTID"));
        relation.b("Products");
        relation.c("PRODUCTID");
      }
      if (tableName == "Products")
      {
        relation = table.i(tableName + "_Vendor");
        relation.a(true);
        relation.a(table.bpr("VENDORID"));
        relation.b("Vendors");
        relation.c("VENDORID");
        relation = table.j(tableName + "_Events");
        relation.a(true);
        relation.a(table.bpr("PRODUCTID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Tasks");
        relation.a(true);
        relation.a(table.bpr("PRODUCTID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Calls");
        relation.a(true);
        relation.a(table.bpr("PRODUCTID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Cases");
        relation.a(true);
        relation.a(table.bpr("PRODUCTID"));
        relation.b("Cases");
        relation.c("PRODUCTID");
        relation = table.j(tableName + "_Solutions");
        relation.a(true);
        relation.a(table.bpr("PRODUCTID"));
        relation.b("Solutions");
        relation.c("PRODUCTID");
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "InvoiceProductDetails"))
        {
          relation = table.j(tableName + "_InvoiceProductDetails");
          relation.a(true);
          relation.a(table.bpr("PRODUCTID"));
          relation.b("InvoiceProductDetails");
          // The target column is "Product Id", with a space, because the detail tables get their
          // columns from AddProductDetailColumns rather than from the service's own field names.
          // This string must match the name created there.
          relation.c("Product Id");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "PurchaseOrderProductDetails"))
        {
          relation = table.j(tableName + "_PurchaseOrderProductDetails");
          relation.a(true);
          relation.a(table.bpr("PRODUCTID"));
          relation.b("PurchaseOrderProductDetails");
          relation.c("Product Id");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "QuoteProductDetails"))
        {
          relation = table.j(tableName + "_QuoteProductDetails");
          relation.a(true);
          relation.a(table.bpr("PRODUCTID"));
          relation.b("QuoteProductDetails");
          relation.c("Product Id");
        }
        if (System.Linq.Enumerable.Any(table.bpm().bo6(), t => t.Name == "SalesOrderProductDetails"))
        {
          relation = table.j(tableName + "_SalesOrderProductDetails");
          relation.a(true);
          relation.a(table.bpr("PRODUCTID"));
          relation.b("SalesOrderProductDetails");
          relation.c("Product Id");
        }
      }
      if (tableName == "Quotes")
      {
        relation = table.i(tableName + "_Account");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Accounts");
        relation.c("ACCOUNTID");
        relation = table.i(tableName + "_Potential");
        relation.a(true);
        relation.a(table.bpr("POTENTIALID"));
        relation.b("Potentials");
        relation.c("POTENTIALID");
        relation = table.i(tableName + "_Contact");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Contacts");
        relation.c("CONTACTID");
        relation = table.j(tableName + "_Events");
        relation.a(true);
        relation.a(table.bpr("QUOTEID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Tasks");
        relation.a(true);
        relation.a(table.bpr("QUOTEID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Calls");
        relation.a(true);
        relation.a(table.bpr("QUOTEID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_SalesOrders");
        relation.a(true);
        relation.a(table.bpr("QUOTEID"));
        relation.b("SalesOrders");
        relation.c("QUOTEID");
        relation = table.j(tableName + "_QuoteProductDetails");
        relation.a(true);
        relation.a(table.bpr("QUOTEID"));
        relation.b("QuoteProductDetails");
        relation.c("QUOTEID");
      }
      if (tableName == "Invoices")
      {
        relation = table.i(tableName + "_Account");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Accounts");
        relation.c("ACCOUNTID");
        relation = table.i(tableName + "_Contact");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Contacts");
        relation.c("CONTACTID");
        relation = table.i(tableName + "_SalesOrder");
        relation.a(true);
        relation.a(table.bpr("SALESORDERID"));
        relation.b("SalesOrders");
        relation.c("SALESORDERID");
        relation = table.j(tableName + "_Events");
        relation.a(true);
        relation.a(table.bpr("INVOICEID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Tasks");
        relation.a(true);
        relation.a(table.bpr("INVOICEID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Calls");
        relation.a(true);
        relation.a(table.bpr("INVOICEID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_InvoiceProductDetails");
        relation.a(true);
        relation.a(table.bpr("INVOICEID"));
        relation.b("InvoiceProductDetails");
        relation.c("INVOICEID");
      }
      if (tableName == "SalesOrders")
      {
        relation = table.i(tableName + "_Account");
        relation.a(true);
        relation.a(table.bpr("ACCOUNTID"));
        relation.b("Accounts");
        relation.c("ACCOUNTID");
        relation = table.i(tableName + "_Contact");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Contacts");
        relation.c("CONTACTID");
        relation = table.i(tableName + "_Potential");
        relation.a(true);
        relation.a(table.bpr("POTENTIALID"));
        relation.b("Potentials");
        relation.c("POTENTIALID");
        relation = table.i(tableName + "_Quote");
        relation.a(true);
        relation.a(table.bpr("QUOTEID"));
        relation.b("Quotes");
        relation.c("QUOTEID");
        relation = table.j(tableName + "_Events");
        relation.a(true);
        relation.a(table.bpr("SALESORDERID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Tasks");
        relation.a(true);
        relation.a(table.bpr("SALESORDERID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Calls");
        relation.a(true);
        relation.a(table.bpr("SALESORDERID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Invoices");
        relation.a(true);
        relation.a(table.bpr("SALESORDERID"));
        relation.b("Invoices");
        relation.c("SALESORDERID");
        relation = table.j(tableName + "_SalesOrderProductDetails");
        relation.a(true);
        relation.a(table.bpr("SALESORDERID"));
        relation.b("SalesOrderProductDetails");
        relation.c("SALESORDERID");
      }
      if (tableName == "PurchaseOrders")
      {
        relation = table.i(tableName + "_Contact");
        relation.a(true);
        relation.a(table.bpr("CONTACTID"));
        relation.b("Contacts");
        relation.c("CONTACTID");
        relation = table.i(tableName + "_Vendor");
        relation.a(true);
        relation.a(table.bpr("VENDORID"));
        relation.b("Vendors");
        relation.c("VENDORID");
        relation = table.j(tableName + "_Events");
        relation.a(true);
        relation.a(table.bpr("PURCHASEORDERID"));
        relation.b("Events");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Tasks");
        relation.a(true);
        relation.a(table.bpr("PURCHASEORDERID"));
        relation.b("Tasks");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_Calls");
        relation.a(true);
        relation.a(table.bpr("PURCHASEORDERID"));
        relation.b("Calls");
        relation.c("RELATEDTOID");
        relation = table.j(tableName + "_PurchaseOrderProductDetails");
        relation.a(true);
        relation.a(table.bpr("PURCHASEORDERID"));
        relation.b("PurchaseOrderProductDetails");
        relation.c("PURCHASEORDERID");
      }
      // Vendors is the last case and returns early for every other table, so any new table block
      // must go above this line or it will never run.
      if (!(tableName == "Vendors"))
        return;
      relation = table.j(tableName + "_Events");
      relation.a(true);
      relation.a(table.bpr("VENDORID"));
      relation.b("Events");
      relation.c("RELATEDTOID");
      relation = table.j(tableName + "_Tasks");
      relation.a(true);
      relation.a(table.bpr("VENDORID"));
      relation.b("Tasks");
      relation.c("RELATEDTOID");
      relation = table.j(tableName + "_Calls");
      relation.a(true);
      relation.a(table.bpr("VENDORID"));
      relation.b("Calls");
      relation.c("RELATEDTOID");
      relation = table.j(tableName + "_Products");
      relation.a(true);
      relation.a(table.bpr("VENDORID"));
      relation.b("Products");
      relation.c("VENDORID");
      relation = table.j(tableName + "_Contacts");
      relation.a(true);
      relation.a(table.bpr("VENDORID"));
      relation.b("Contacts");
      relation.c("VENDORID");
      relation = table.j(tableName + "_PurchaseOrders");
      relation.a(true);
      relation.a(table.bpr("VENDORID"));
      relation.b("PurchaseOrders");
      relation.c("VENDORID");
    }

    /// <summary>
    /// Builds the fixed column set shared by the invoice, quote, sales order and purchase order
    /// product detail tables. "Product Id" is the only required text column, with a size of 50. It
    /// is linked to Products.PRODUCTID here, and the Products side of that join refers back to it
    /// by the same name. The numeric columns pass -1 because no size applies.
    /// </summary>
    private void AddProductDetailColumns(EntityDefinition table)
    {
      // The column is kept so the link below can be tied to it directly instead of being looked up
      // by name.
      ColumnDefinition productId = this.AddColumn(table, "Product Id", ZohoNativeType.Text, 50, false, false, false);
      ZohoRelation relation = table.i(table.bpd() + "_Products");
      relation.a((ColumnDefinition)productId);
      relation.b("Products");
      relation.c("PRODUCTID");
      this.AddColumn(table, "Product Name", ZohoNativeType.Text, 255, false, false, false);
      this.AddColumn(table, "Product Description", ZohoNativeType.Text, 255, true, false, false);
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
    /// Fixed column set for the Users table. USERID is the only column that is not nullable, and
    /// every "&lt;name&gt;_Users" link points at it. Renaming it would break the link that
    /// AddRelations adds to each table.
    /// </summary>
    private void AddUserColumns(EntityDefinition table)
    {
      this.AddColumn(table, "USERID", ZohoNativeType.Text, 50, false, false, false).g(true);
      this.AddColumn(table, "Name", ZohoNativeType.Text, 255, true, false, false);
      this.AddColumn(table, "Email", ZohoNativeType.Email, 255, true, false, false);
      this.AddColumn(table, "Role", ZohoNativeType.Text, 50, true, false, false);
      this.AddColumn(table, "Profile", ZohoNativeType.Text, 50, true, false, false);
      this.AddColumn(table, "Status", ZohoNativeType.Text, 50, true, false, false);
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
    /// Creates the column and sets it up in one place. The native type is stored as its integer
    /// value, and the DbType is always derived from that same value, so the two cannot disagree.
    /// The defaults give a nullable, writable, non-auto-increment column with no size. If ToDbType
    /// throws for an unmapped type, the column has already been created by name but is only partly
    /// set up.
    /// </summary>
    private ColumnDefinition AddColumn(EntityDefinition table, string name, ZohoNativeType nativeType, int size = -1, bool nullable = true, bool readOnly = false, bool autoIncrement = false)
    {
      ColumnDefinition column = table.h(name);
      column.d((int)nativeType);
      column.a(ZohoMetadataLoader.ToDbType(nativeType));
      column.a(size);
      column.f(nullable);
      column.j(readOnly);
      column.k(autoIncrement);
      return column;
    }

    /// <summary>
    /// Maps a service field type to a DbType. Every kind of lookup, and Formula, becomes String.
    /// Percent and Currency become Double, and only Decimal becomes Decimal. Any type without a
    /// case here throws, so a new ZohoNativeType member needs a case added at the same time.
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
        default:
          // The message carries the enum name, so a failing type can be seen without a debugger.
          throw new InvalidOperationException(string.Format("Unsupported ZohoNativeType '{0}'.", nativeType.ToString()));
      }
    }

    /// <summary>
    /// Maps the type names the service sends to native types. The keys are matched with the default
    /// case-sensitive comparer and must be spelled as the service spells them. Some have spaces
    /// ("Pick List", "User Lookup") and some do not ("OwnerLookup", "ConsentLookup"). Every value
    /// here needs a case in ToDbType, or AddColumn throws for that field. The dictionary is static,
    /// so it is shared by all loaders.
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
    private ZohoConnectionOptions options;
  }
}

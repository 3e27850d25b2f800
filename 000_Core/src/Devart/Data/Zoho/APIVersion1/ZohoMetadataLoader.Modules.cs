using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
  /// <summary>
  /// The API 1 metadata loader's other half: the tables from the service's module list (Users and
  /// the four product detail tables beside them), and each table's columns from its field list,
  /// with the id columns its records carry and its links.
  /// </summary>
  partial class ZohoMetadataLoader
  {
    private static readonly string[] fixedTables = { "Users", "InvoiceProductDetails", "PurchaseOrderProductDetails", "QuoteProductDetails", "SalesOrderProductDetails" };

    protected override void PopulateObjects()
    {
      IEnumerable<string> modules = Rows(options.Request(options.BaseUrl + "/crm/private/json/Info/getModules?scope=crmapi")["response"]?["result"]?["row"]).Select(row => (string)row["content"]);
      foreach (string name in modules.Concat(fixedTables))
      {
        if (!string.IsNullOrEmpty(name) && !Contains(name))
          ((ModuleInfo)AddObject(name)).ModuleName = name;
      }
    }

    /// <summary>
    /// A module gets its key (LEADID for Leads), its owner id and the fields of every section of
    /// its field list; a lookup field also gets the id column its records carry beside its name.
    /// </summary>
    protected override void PopulateObject(EntityDefinition table)
    {
      string name = table.Name;
      if (name == "Users")
        AddUserColumns(table);
      else if (name.EndsWith("ProductDetails"))
      {
        AddColumn(table, name.Substring(0, name.Length - "ProductDetails".Length).ToUpperInvariant() + "ID", ZohoNativeType.Text, 50, false, true, false);
        AddProductDetailColumns(table);
      }
      else
      {
        string single = name.EndsWith("ies") ? name.Substring(0, name.Length - 3) + "y" : name.TrimEnd('s');
        AddColumn(table, single.ToUpperInvariant() + "ID", ZohoNativeType.Text, 50, false, true, false).IsPrimaryKey = true;
        JToken sections = options.Request(string.Format("{0}/crm/private/json/{1}/getFields?scope=crmapi", options.BaseUrl, ((ModuleInfo)table).ModuleName))[((ModuleInfo)table).ModuleName]?["section"];
        foreach (JToken section in Rows(sections))
          AddFields(table, section["FL"]);
      }
      AddRelations(table);
    }

    private void AddField(EntityDefinition table, JToken field)
    {
      string label = (string)field["label"];
      ZohoNativeType type;
      if (string.IsNullOrEmpty(label) || table.HasTable(label) || !nativeTypes.TryGetValue((string)field["type"], out type))
        return;
      int size;
      AddColumn(table, label, type, int.TryParse((string)field["maxlength"], out size) ? size : -1, (string)field["req"] != "true", (string)field["isreadonly"] == "true", false);
      string idColumn = type == ZohoNativeType.OwnerLookup ? "SMOWNERID" : type == ZohoNativeType.Lookup ? LookupIdColumn(table.Name, label) : null;
      if (idColumn != null && !table.HasTable(idColumn))
        AddColumn(table, idColumn, ZohoNativeType.Text, 50, true, false, false);
    }

    /// <summary>
    /// The id column beside a lookup, as the records name it: the label without " Name" and
    /// spaces ("Account Name" gives ACCOUNTID, "Parent Account" PARENTACCOUNTID); the campaign
    /// source is CAMPAIGNID, and an activity's contact is WHOID.
    /// </summary>
    private static string LookupIdColumn(string tableName, string label)
    {
      if (label == "Campaign Source")
        return "CAMPAIGNID";
      if (label == "Contact Name" && (tableName == "Tasks" || tableName == "Events" || tableName == "Calls"))
        return "WHOID";
      if (label.EndsWith(" Name"))
        label = label.Substring(0, label.Length - " Name".Length);
      return label.Replace(" ", "").ToUpperInvariant() + "ID";
    }

    /// <summary>The service sends a list of one as the element itself.</summary>
    internal static IEnumerable<JToken> Rows(JToken rows)
    {
      if (rows == null)
        return Enumerable.Empty<JToken>();
      return rows is JArray ? (IEnumerable<JToken>)rows : new[] { rows };
    }
  }
}

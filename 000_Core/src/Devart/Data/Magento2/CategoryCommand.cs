using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  /// <summary>
  /// Reads the category list: the store answers with the root category, whose subcategories
  /// stand in its "children_data" and so on down; every category of the tree is a row, parents
  /// before their children.
  /// </summary>
  internal sealed class CategoryCommand : MagentoPagedReader
  {
    internal CategoryCommand(StoreContext client, ISchemaProvider table, ColumnInfoCollection fields, MagentoRequestBuilder requestBuilder, IParameterCollection parameters)
      : base(client, table, fields, requestBuilder, parameters)
    {
    }

    protected override JArray ExtractItems(JToken response)
    {
      if (!(response is JObject root) || root["items"] != null)
        return base.ExtractItems(response);
      JArray rows = new JArray();
      AddTree(root, rows);
      return rows;
    }

    private static void AddTree(JToken category, JArray rows)
    {
      rows.Add(category);
      if (category["children_data"] is JArray children)
        foreach (JToken child in children)
          AddTree(child, rows);
    }
  }
}

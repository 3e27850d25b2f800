using Newtonsoft.Json.Linq;

namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// Reads a child list that the service hands out only inside its parent rows (080 VirtualQuery, table
  /// OrderProductOptions): pages the parents (order products) and hands out each row of their "product_options",
  /// with the parent's id as "order_product_id".
  /// </summary>
  internal class IdPager : RestDataReader
  {
    public IdPager(FieldParameter request, IParameterCollection parameters, BigcommerceTable table, BigcommerceConnection connection, ColumnInfoCollection columns)
      : base(request, parameters, table, connection, columns)
    {
    }

    protected override JArray ReadPage()
    {
      JArray rows = new JArray();
      foreach (JToken parent in ReadRows())
      {
        JArray options = parent[table.SchemaName] as JArray;
        if (options == null)
          continue;
        foreach (JToken option in options)
        {
          JObject row = (JObject)option.DeepClone();
          row["order_product_id"] = parent["id"];
          rows.Add(row);
        }
      }
      return rows;
    }
  }
}

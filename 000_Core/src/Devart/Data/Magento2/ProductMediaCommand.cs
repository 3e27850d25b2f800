using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  /// <summary>
  /// Reads a product's media entries (products/{sku}/media). The entries do not name their
  /// product, so each row gets the link's key values (the product's sku) from the request's
  /// "@p_" parameters, the ones QueryFactory put in the path.
  /// </summary>
  internal sealed class ProductMediaCommand : MagentoPagedReader
  {
    internal ProductMediaCommand(StoreContext client, ISchemaProvider table, ColumnInfoCollection fields, MagentoRequestBuilder requestBuilder, IParameterCollection parameters)
      : base(client, table, fields, requestBuilder, parameters)
    {
    }

    protected override JArray ExtractItems(JToken response)
    {
      JArray rows = base.ExtractItems(response);
      if (rows == null)
        return null;
      foreach (ApiField key in this.tableMetadata.ResolveLinkChain().Keys)
      {
        string name = "@p_" + key.GetPropertyName();
        object value = this.queryParams.Contains(name) ? this.queryParams[name].Value : null;
        if (value == null)
          continue;
        foreach (JToken row in rows)
          if (row is JObject entry && entry[key.ApiName] == null)
            entry[key.ApiName] = JToken.FromObject(value);
      }
      return rows;
    }
  }
}

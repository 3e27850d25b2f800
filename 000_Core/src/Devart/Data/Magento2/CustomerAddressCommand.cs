using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  /// <summary>
  /// Reads all customer addresses: the store lists addresses only inside its customers, so the
  /// customers found by customers/search are read page by page and their "addresses" lists
  /// joined into the rows.
  /// </summary>
  internal sealed class CustomerAddressCommand : MagentoPagedReader
  {
    internal CustomerAddressCommand(StoreContext client, ISchemaProvider table, ColumnInfoCollection fields, MagentoRequestBuilder requestBuilder, IParameterCollection parameters)
      : base(client, table, fields, requestBuilder, parameters)
    {
    }

    protected override JArray ExtractItems(JToken response)
    {
      JArray customers = base.ExtractItems(response);
      if (customers == null)
        return null;
      JArray rows = new JArray();
      foreach (JToken customer in customers)
        if (customer["addresses"] is JArray addresses)
          foreach (JToken address in addresses)
            rows.Add(address);
      return rows;
    }
  }
}

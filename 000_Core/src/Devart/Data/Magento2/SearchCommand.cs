using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  /// <summary>
  /// Reads a link whose rows are a nested list of each returned record (its ResultKind, such as
  /// the "items" of every invoice or the "tracks" of every shipment): the lists of all records
  /// of a page are joined into that page's rows.
  /// </summary>
  internal sealed class SearchCommand : MagentoPagedReader
  {
    internal SearchCommand(StoreContext client, ISchemaProvider table, ColumnInfoCollection fields, MagentoRequestBuilder requestBuilder, IParameterCollection parameters)
      : base(client, table, fields, requestBuilder, parameters)
    {
    }

    protected override JArray ExtractItems(JToken response)
    {
      JArray records = base.ExtractItems(response);
      if (records == null)
        return null;
      JArray rows = new JArray();
      foreach (JToken record in records)
        if (record[this.tableMetadata.GetResultKind()] is JArray nested)
          foreach (JToken row in nested)
            rows.Add(row);
      return rows;
    }
  }
}

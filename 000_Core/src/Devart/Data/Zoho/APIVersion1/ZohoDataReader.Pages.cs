using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
  /// <summary>
  /// The API 1 reader's other half: a page of a module's records (fromIndex/toIndex, 1-based),
  /// each record's FL list handed out under its field names. A short page is the last one.
  /// </summary>
  partial class ZohoDataReader
  {
    protected override bool LoadNextPage()
    {
      string separator = requestUrl.Contains("?") ? "&" : "?";
      JToken answer = dataSource.Request(string.Format("{0}{1}fromIndex={2}&toIndex={3}", requestUrl, separator, startIndex + 1, startIndex + pageSize));
      JToken[] rows = ZohoMetadataLoader.Rows(answer["response"]?["result"]?[resourceName]?["row"]).ToArray();
      _rows = new JArray(rows.Select(row => ToRecord(row["FL"])));
      startIndex += rows.Length;
      rowCount = rows.Length;
      position = -1;
      hasMorePages = rows.Length == pageSize;
      return rows.Length > 0;
    }

    /// <summary>A record's fields, { "val": name, "content": value } each, as one object.</summary>
    internal static JObject ToRecord(JToken fields)
    {
      JObject record = new JObject();
      foreach (JToken field in ZohoMetadataLoader.Rows(fields))
        record[(string)field["val"]] = field["content"];
      return record;
    }
  }
}

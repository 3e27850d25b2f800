using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The half of 099's QuickBooksValueConverter that no file holds, written from its callers: one
  /// value as the JSON the column's type gives it, and a row of an array column's element table
  /// (keyed by its column names) as the service's nested object (each column under its API name,
  /// nested fields grouped under their parent nodes).
  /// </summary>
  internal partial class QuickBooksValueConverter
  {
    private JToken GetJsonValue(string value, DbType type, ColumnMetadata column)
    {
      return JToken.Parse(ToJsonLiteral(value, type, column));
    }

    private JObject ConvertKeyValue(ApiField field, JObject value)
    {
      ColumnInfo table = (ColumnInfo)field.Table.Metadata.GetColumn(field.ArrayObject);
      var pairs = value.Properties().Select(p =>
      {
        ApiField column = (ApiField)table.GetTable(p.Name);
        JValue json = GetJsonValue(p.Value.Value<string>(), column.DbType, column) as JValue;
        return new KeyValuePair<ApiField, object>(column, json == null ? null : json.Value);
      }).ToList();
      var result = new JObject();
      foreach (var pair in pairs.Where(p => !IsPropertyComplexType(p)))
        result.Add(pair.Key.ApiName == "*" ? pair.Key.Name : pair.Key.ApiName, new JValue(pair.Value));
      ConvertParameters(result, pairs.Where(IsPropertyComplexType), 0);
      return result;
    }
  }
}

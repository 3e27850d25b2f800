using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The half of the Zoho (API 2) reader that no file holds: a record of the service's answer is
  /// handed out under the table's column names. A column reads the property named by its ApiName,
  /// inside the objects its APIPath names (a lookup's "id" inside "Owner"); an array of a column
  /// with a nested table (ArrayObject) is handed out as that table's JSON (SerializeNestedArray).
  /// </summary>
  internal partial class ZohoPagedReader
  {
    protected override JObject TransformToken(JObject row)
    {
      JObject result = new JObject();
      for (int i = 0; i < Schema.Count; i++)
      {
        ColumnMetadata column = directives[i];
        JToken value = row;
        foreach (string part in column?.APIPath ?? new string[0])
          value = value is JObject ? value[part] : null;
        value = value is JObject ? value[column?.ApiName ?? Schema[i].Name] : null;
        if (value is JArray && !string.IsNullOrEmpty(column.ArrayObject))
          value = SerializeNestedArray(column, (JArray)value);
        if (value != null)
          result[Schema[i].Name] = value;
      }
      return result;
    }
  }
}

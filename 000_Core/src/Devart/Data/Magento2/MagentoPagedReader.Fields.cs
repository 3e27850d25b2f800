using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  /// <summary>
  /// The half of the REST reader that no file holds: a row of the store's answer is handed out
  /// under the table's column names (JsonDataReader reads the column's Name). A column reads the
  /// property named by its field's ApiName, inside the objects its APIPath names for a nested one;
  /// a custom attribute ("custom_attributes" first in its path) reads the value of the pair whose
  /// attribute_code is its ApiName. A missing or empty value gives the field's default value when
  /// it has one; a column the table lacks reads the property of its own name.
  /// </summary>
  internal partial class MagentoPagedReader
  {
    protected override JObject TransformToken(JObject row)
    {
      JObject result = new JObject();
      foreach (ColumnInfo column in Schema)
      {
        ApiField field = tableMetadata.HasTable(column.Name) ? tableMetadata.GetTable(column.Name) as ApiField : null;
        JToken value = field == null ? row[column.Name] : ReadField(row, field);
        bool empty = value == null || value.Type == JTokenType.Null
          || value.Type == JTokenType.String && string.IsNullOrEmpty((string)value)
          || value.Type == JTokenType.Array && ((JArray)value).Count == 0;
        if (empty && field != null && !string.IsNullOrEmpty(field.DefaultValue))
          value = new JValue(field.DefaultValue);
        if (value != null)
          result[column.Name] = value;
      }
      return result;
    }

    private static JToken ReadField(JObject row, ApiField field)
    {
      if (field.IsComplexType && field.APIPath[0] == MagentoRequestBuilder.CustomAttributesBuilder.CustomAttributesKey)
      {
        if (row[field.APIPath[0]] is JArray attributes)
          foreach (JToken attribute in attributes)
            if ((string)attribute["attribute_code"] == field.ApiName)
              return attribute["value"];
        return null;
      }
      JObject source = row;
      if (field.IsComplexType)
        foreach (string name in field.APIPath)
          if ((source = source[name] as JObject) == null)
            return null;
      return source[field.ApiName];
    }
  }
}

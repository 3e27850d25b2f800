using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// The half of the MailChimp (API 2.0) reader that no file holds: a row of the service's reply
  /// is handed out under the table's column names. A column reads the reply's property named by
  /// its field's ApiName, inside the property named by its ParentFieldName for a nested one (the
  /// member's "merges" and "geo"); a column the table lacks reads the property of its own name.
  /// </summary>
  internal partial class PagedMailChimpReader
  {
    protected override JObject TransformToken(JObject row)
    {
      JObject result = new JObject();
      foreach (ColumnInfo column in Schema)
      {
        MailChimpField field = entity.HasTable(column.Name) ? entity.GetTable(column.Name) as MailChimpField : null;
        JObject source = field != null && field.IsComplexType ? row[field.ParentFieldName] as JObject : row;
        JToken value = source == null ? null : source[field != null ? field.ApiName : column.Name];
        if (value != null)
          result[column.Name] = value;
      }
      return result;
    }
  }
}

using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// The half of the MailChimp (API 3.0) reader that no file holds: a row of the service's reply
  /// is handed out under the table's column names. A column reads the reply's property named by
  /// its field's ApiName, inside the object named by its ParentFieldName for a nested one (as the
  /// request's "fields" list names it); a column the table lacks reads the property of its own name.
  /// </summary>
  internal partial class PagedDataReader
  {
    protected override JObject TransformToken(JObject row)
    {
      JObject result = new JObject();
      foreach (ColumnInfo column in Schema)
      {
        ApiFieldInfo field = context.HasTable(column.Name) ? context.GetTable(column.Name) as ApiFieldInfo : null;
        JToken source = field != null && field.IsComplexType ? row.SelectToken(field.ParentFieldName) : row;
        JToken value = source is JObject ? source[field != null ? field.ApiName : column.Name] : null;
        if (value != null)
          result[column.Name] = value;
      }
      return result;
    }
  }
}

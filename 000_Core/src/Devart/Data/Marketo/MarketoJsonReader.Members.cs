using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The half of 093's MarketoJsonReader that no file holds, written from its callers (GetToken
  /// and the key lookup call GetData with a column): a content column (ContentReadMode c, whose
  /// API name is a path into the record's content) is read from the record's content, fetched by
  /// its key (GetData with the path); any other column is the current row's property named by its
  /// API name, inside its parent object for a nested one.
  /// </summary>
  internal abstract partial class MarketoJsonReader
  {
    private JToken GetData(MarketoFieldMetadata column)
    {
      if (column.ContentReadMode == ContentReadMode.c)
        return GetData(column.ApiName);
      JToken row = _result;
      if (row != null && !string.IsNullOrEmpty(column.ParentName))
        row = row[column.ParentName];
      return row is JObject ? row[column.ApiName] : null;
    }
  }
}

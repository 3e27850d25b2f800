namespace Devart.Data
{
  using Newtonsoft.Json.Linq;

  /// <summary>
  /// The rows of a JSON reader (080 JsonDataReader reads them, the array cursor of 089,
  /// JsonTokenArrayCursor, fills them): the loaded page and the current row.
  /// </summary>
  internal abstract partial class JsonDataReader
  {
    /// <summary>
    /// The rows of the loaded page; NextResult reads _rows[position].
    /// </summary>
    protected JArray _rows;

    /// <summary>
    /// The current row, set by NextResult; null before the first row and after the last.
    /// </summary>
    protected JObject _result;

    /// <summary>
    /// The value of column i in the current row: the row's property named as the column's
    /// source field (ColumnInfo.Name; the alias is only the result's name); null when the row
    /// lacks it or there is no current row.
    /// </summary>
    protected virtual JToken GetToken(int i)
    {
      if (_result == null)
        return null;
      return _result[Schema[i].Name];
    }
  }
}

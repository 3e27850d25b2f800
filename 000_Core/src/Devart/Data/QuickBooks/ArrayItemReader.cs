using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// Reads one element of an array column through its element table (099 JsonRowReader makes one
  /// for each element when it hands the array out): every column of the table, one row, no
  /// request.
  /// </summary>
  internal sealed class ArrayItemReader : JsonRowReader
  {
    public ArrayItemReader(ColumnInfo metadata, JObject item)
      : base(metadata, AllColumns(metadata))
    {
      _rows = new JArray(item);
      rowCount = 1;
      position = -1;
    }

    private static ColumnInfoCollection AllColumns(ColumnInfo metadata)
    {
      var columns = new ColumnInfoCollection();
      foreach (ColumnMetadata field in metadata.Fields)
        columns.AddColumn(field.Name, metadata.Name, field.Name, field.DbType);
      return columns.Seal();
    }
  }
}

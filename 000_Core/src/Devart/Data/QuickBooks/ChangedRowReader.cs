using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// Reads a line table (099's select builder makes it for a table marked Sortable): the service
  /// answers the parent entities (the table's Caption), and each element of a parent's line array
  /// (the table's SqlName) becomes a row with the parent's key (Caption + "Id"), its own key
  /// (LineId) and an Id made of the two.
  /// </summary>
  internal sealed class ChangedRowReader : JsonRowReader
  {
    internal ChangedRowReader(ParameterCollection2 statement, IParameterCollection parameters, ColumnInfo metadata, QuickBooksConnection connection, ColumnInfoCollection select)
      : base(statement, parameters, metadata, connection, select)
    {
    }

    protected override bool LoadNextPage()
    {
      bool loaded = base.LoadNextPage();
      var lines = new JArray();
      foreach (JObject parent in _rows)
      {
        foreach (JObject line in (parent[Table.SqlName] as JArray ?? new JArray()))
        {
          var row = (JObject)line.DeepClone();
          row[Table.Caption + "Id"] = parent["Id"];
          row["LineId"] = line["Id"];
          row["Id"] = (string)parent["Id"] + "-" + (string)line["Id"];
          lines.Add(row);
        }
      }
      _rows = lines;
      rowCount = lines.Count;
      return loaded;
    }
  }
}

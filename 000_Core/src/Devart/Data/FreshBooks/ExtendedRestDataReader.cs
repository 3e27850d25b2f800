using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Reads a line table with no parent id (088 SelectCommand2, RestCommandFactory's BuildLinesUrl): the parent
  /// list is read page by page with include[]=lines, and the lines of each parent record are its rows.
  /// </summary>
  internal class ExtendedRestDataReader : RestDataReader
  {
    public ExtendedRestDataReader(DateUtcAdapter request, IParameterCollection parameters, TableDefinition table, FreshBooksConnection connection, ColumnInfoCollection columns)
      : base(request, parameters, table, connection, columns)
    {
    }

    protected override JArray ReadPage(JObject response)
    {
      JArray lines = new JArray();
      JObject result = response == null ? null : response.SelectToken("response.result") as JObject;
      TableDefinition parent = (TableDefinition)table.Database().GetColumn(table.IdField);
      JArray rows = result == null ? null : result[parent.EntityName] as JArray;
      if (rows == null)
        return lines;
      hasMorePages = parameters.Contains(":page") && result["pages"] != null && (int)result["page"] < (int)result["pages"];
      foreach (JToken row in rows)
        foreach (JToken line in (IEnumerable<JToken>)row["lines"] ?? new JArray())
          lines.Add(line);
      return lines;
    }
  }
}

using System.Collections.Generic;
using System.Text;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// Runs one statement over many rows as one batch request (099 QuickBooksUpdateCommand calls it
  /// for an update of several rows): each row's body becomes an item of BatchItemRequest with its
  /// operation, and the answer gives one flag an item (the key, or the error and false).
  /// </summary>
  internal sealed class QbCommandExecutor
  {
    private readonly IQueryHost host;
    private readonly ISchemaProvider table;
    private readonly bool isVersion2;

    public QbCommandExecutor(IQueryHost host, ISchemaProvider table, bool isVersion2)
    {
      this.host = host;
      this.table = table;
      this.isVersion2 = isVersion2;
    }

    public List<NamedFlag> a(ParameterCollection2 statement, IReadOnlyParameterCollection rows, string operation)
    {
      var body = new StringBuilder("{\"BatchItemRequest\":[");
      int count = 0;
      while (rows.IsReadOnly())
      {
        if (count > 0)
          body.Append(",");
        count++;
        body.AppendFormat("{{\"bId\":\"{0}\",\"operation\":\"{1}\",\"{2}\":{3}}}", count, operation, table.Name, statement.GetValue(rows));
      }
      body.Append("]}");
      if (count == 0)
        return new List<NamedFlag>();
      return new List<NamedFlag>(host.ExecuteBatch(operation, body.ToString(), isVersion2, ((ColumnInfo)table).Primary));
    }
  }
}

using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Reads the rows of one FreshBooks select (088 SelectCommand2): GETs the request's path through the connection
  /// page by page, filling the ":page" placeholder that RestCommandFactory adds. The service answers
  /// {"response": {"result": {list name: [rows], "page": p, "pages": n}}} for a list, and
  /// {"response": {"result": {entity name: row}}} for one record; GetResource answers null where the record or
  /// the resource is missing.
  /// </summary>
  internal class RestDataReader : JsonDataReader
  {
    protected readonly DateUtcAdapter request;
    protected readonly IParameterCollection parameters;
    protected readonly TableDefinition table;
    protected readonly FreshBooksConnection connection;
    private readonly bool paged;
    private int page;

    public RestDataReader(DateUtcAdapter request, IParameterCollection parameters, TableDefinition table, FreshBooksConnection connection, ColumnInfoCollection columns)
      : base(columns, -1)
    {
      this.request = request;
      this.parameters = parameters;
      this.table = table;
      this.connection = connection;
      paged = parameters.Contains(":page");
    }

    /// <summary>Starts before the first page: the first read loads it.</summary>
    public void Initialize()
    {
      page = 0;
      position = -1;
      rowCount = 0;
      hasMorePages = true;
    }

    /// <summary>The rows of one answer: the list under the table's entity name, or the single record.</summary>
    protected virtual JArray ReadPage(JObject response)
    {
      JToken result = response == null ? null : response.SelectToken("response.result");
      if (!(result is JObject))
        return new JArray();
      JToken rows = result[table.EntityName];
      if (rows is JArray)
      {
        hasMorePages = paged && result["pages"] != null && (int)result["page"] < (int)result["pages"];
        return (JArray)rows;
      }
      JArray single = new JArray();
      JToken row = result[table.Endpoint];
      if (row is JObject)
        single.Add(row);
      return single;
    }

    protected override bool LoadNextPage()
    {
      page++;
      if (paged)
        parameters[":page"].Value = page;
      hasMorePages = false;
      _rows = ReadPage(connection.GetResource(request, parameters));
      rowCount = _rows.Count;
      position = -1;
      return rowCount > 0;
    }

    /// <summary>
    /// The row under the table's column names: each column's value is the service's field of its source name
    /// (ColumnName), inside the objects of its ParentPath for a nested field.
    /// </summary>
    protected override JObject TransformToken(JObject row)
    {
      JObject result = new JObject();
      foreach (ColumnMetadata field in table.Fields)
      {
        ColumnDefinition column = field as ColumnDefinition;
        if (column == null || string.IsNullOrEmpty(column.ColumnName))
          continue;
        JToken owner = row;
        if (column.HasParentPath)
          foreach (string name in column.ParentPath)
            owner = owner is JObject ? owner[name] : null;
        JToken value = owner is JObject ? owner[column.ColumnName] : null;
        if (value != null)
          result[field.Name] = value;
      }
      return result;
    }
  }
}

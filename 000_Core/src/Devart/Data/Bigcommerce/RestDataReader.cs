using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// Reads the rows of one REST select (080 VirtualQuery.CreateDefaultReader): GETs the request's path page by
  /// page through the connection, filling the ":page" and ":limit" placeholders that RequestBuilder.AppendLimit
  /// adds, and applies the SQL LIMIT/OFFSET (":customlimit", ":customoffset") to the rows read.
  /// </summary>
  internal class RestDataReader : JsonDataReader
  {
    /// <summary>The most rows the service hands out in one page.</summary>
    protected const int PageSize = 250;

    protected readonly FieldParameter request;
    protected readonly IParameterCollection parameters;
    protected readonly BigcommerceTable table;
    protected readonly BigcommerceConnection connection;
    private readonly bool paged;
    private int page;
    private int toSkip;
    private int left;

    public RestDataReader(FieldParameter request, IParameterCollection parameters, BigcommerceTable table, BigcommerceConnection connection, ColumnInfoCollection columns)
      : base(columns, -1)
    {
      this.request = request;
      this.parameters = parameters;
      this.table = table;
      this.connection = connection;
      paged = parameters.Contains(":page");
      left = ReadInt(":customlimit");
      toSkip = Math.Max(ReadInt(":customoffset"), 0);
      position = -1;
      rowCount = 0;
      hasMorePages = left != 0;
    }

    private int ReadInt(string name)
    {
      if (!parameters.Contains(name) || parameters[name].Value == null)
        return -1;
      return Convert.ToInt32(parameters[name].Value);
    }

    /// <summary>The text of the request for the current page.</summary>
    protected string GetRequestText()
    {
      if (paged)
      {
        parameters[":page"].Value = page;
        parameters[":limit"].Value = PageSize;
      }
      FallbackRequest fallback = request as FallbackRequest;
      return (string)(fallback != null ? fallback.Loader : request).GetValue(parameters);
    }

    /// <summary>
    /// The rows of one page. An id that RequestBuilder attaches to the request rather than to its path (a parameter's
    /// index in Precision, or a constant in DefaultValue) keeps only the row of that id.
    /// </summary>
    protected virtual JArray ReadPage()
    {
      JArray rows = ReadRows();
      FallbackRequest fallback = request as FallbackRequest;
      if (fallback != null)
        return ReadChildren(fallback, rows);
      object id = request.Precision >= 0 ? parameters[request.Precision].Value : request.DefaultValue;
      if (id == null)
        return rows;
      JArray found = new JArray();
      foreach (JToken row in rows)
      {
        if (row["id"] != null && Convert.ToString(id, System.Globalization.CultureInfo.InvariantCulture) == (string)row["id"])
          found.Add(row);
      }
      return found;
    }

    /// <summary>The child rows of each parent row (a FallbackRequest): one GET of the selector a parent.</summary>
    private JArray ReadChildren(FallbackRequest fallback, JArray parents)
    {
      JArray rows = new JArray();
      foreach (JToken parent in parents)
      {
        foreach (string name in fallback.GetColumnNames())
          parameters["@p_" + name].Value = (long)parent["id"];
        JToken json = connection.GetJson((string)fallback.Selector.GetValue(parameters));
        foreach (JToken child in json is JArray ? (JArray)json : new JArray())
        {
          foreach (string name in fallback.GetColumnNames())
            child[((BigcommerceRequestOptions)table.GetTable(name)).StoreHash] = parent["id"];
          rows.Add(child);
        }
      }
      return rows;
    }

    /// <summary>One GET; a single object is one row, and a missing resource (null) none.</summary>
    protected JArray ReadRows()
    {
      JToken json = connection.GetJson(GetRequestText());
      if (json is JArray)
        return (JArray)json;
      JArray rows = new JArray();
      if (json is JObject)
        rows.Add(json);
      return rows;
    }

    /// <summary>
    /// The row under the table's column names: each column's value is the service's field of its native name
    /// (StoreHash), inside the object named by ClientSecret where the native name was dotted.
    /// </summary>
    protected override JObject TransformToken(JObject row)
    {
      JObject result = new JObject();
      foreach (ColumnMetadata field in table.Fields)
      {
        BigcommerceRequestOptions column = (BigcommerceRequestOptions)field;
        JToken owner = column.HasClientSecret ? row[column.ClientSecret] : row;
        JToken value = owner is JObject ? owner[column.StoreHash] : null;
        if (value != null)
          result[column.Name] = value;
      }
      return result;
    }

    protected override bool LoadNextPage()
    {
      while (true)
      {
        page++;
        JArray rows = ReadPage();
        hasMorePages = paged && rows.Count == PageSize;
        while (toSkip > 0 && rows.Count > 0)
        {
          rows.RemoveAt(0);
          toSkip--;
        }
        if (left >= 0)
        {
          while (rows.Count > left)
            rows.RemoveAt(rows.Count - 1);
          left -= rows.Count;
          if (left == 0)
            hasMorePages = false;
        }
        if (rows.Count > 0 || !hasMorePages)
        {
          _rows = rows;
          rowCount = rows.Count;
          position = -1;
          return rowCount > 0;
        }
      }
    }
  }
}

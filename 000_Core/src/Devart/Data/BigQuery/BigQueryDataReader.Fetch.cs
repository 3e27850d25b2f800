using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The fetch half of the BigQuery data reader, which no file holds, written from its callers: the constructor's
  /// Execute sends the query request and reads the columns from the answer's "schema" and its first page of
  /// "rows"; LoadNextPage asks the job's results for the page after "pageToken". The columns are NestedColumnSchema,
  /// whose FieldOrdinals lead through a row's "f" arrays and whose Ordinal holds the BigQueryType, as GetToken,
  /// GetDateTime and ConvertToJson read them.
  /// </summary>
  partial class BigQueryDataReader
  {
    private string jobId;
    private string pageToken;

    private void Execute()
    {
      JToken response = owner.ExecuteRequest(request, parameters);
      DefaultColumnGroup group = new DefaultColumnGroup();
      AddColumns(group, response["schema"] == null ? null : response["schema"]["fields"] as JArray);
      rowSource = group;
      foreach (ColumnMetadata column in group.Fields)
        Schema.Add(new ColumnInfo(column));
      Schema.Seal();
      InitializeFields(Schema);
      JToken job = response["jobReference"];
      jobId = job == null ? null : (string)job["jobId"];
      if (response["numDmlAffectedRows"] != null)
        SetRowOffset((int)response["numDmlAffectedRows"]);
      ReadPage(response);
    }

    protected override bool LoadNextPage()
    {
      BigQueryRequest next = new BigQueryRequest();
      next.Builder.AppendText("/projects/" + Uri.EscapeDataString(owner.Options.GetProjectId()) + "/queries/" + Uri.EscapeDataString(jobId) + "?pageToken=" + Uri.EscapeDataString(pageToken));
      ReadPage(owner.ExecuteRequest(next, parameters));
      return rowCount > 0;
    }

    private void ReadPage(JToken response)
    {
      _rows = GetRowsArray(response) ?? new JArray();
      rowCount = _rows.Count;
      position = -1;
      pageToken = (string)response["pageToken"];
      hasMorePages = jobId != null && !string.IsNullOrEmpty(pageToken);
    }

    /// <summary>
    /// Adds a column for each field of a table schema ({"name", "type", "mode", "fields"}), at the field's position
    /// in a row; a RECORD's fields become its SubColumns.
    /// </summary>
    internal static void AddColumns(EntityDefinition group, JArray fields)
    {
      if (fields == null)
        return;
      for (int i = 0; i < fields.Count; i++)
      {
        NestedColumnSchema column = (NestedColumnSchema)group.AddField((string)fields[i]["name"]);
        BigQueryType type = BigQueryTypeNames.ParseType((string)fields[i]["type"]);
        column.FieldOrdinals = new int[] { i };
        column.Ordinal = (int)type;
        column.DbType = BigQueryTypeNames.ToDbType(type);
        column.IsNullable = (string)fields[i]["mode"] != "REQUIRED";
        column.IsRepeated = (string)fields[i]["mode"] == "REPEATED";
        if (type == BigQueryType.Record)
        {
          column.SubColumns = new DefaultColumnGroup();
          AddColumns(column.SubColumns, fields[i]["fields"] as JArray);
        }
      }
    }
  }
}

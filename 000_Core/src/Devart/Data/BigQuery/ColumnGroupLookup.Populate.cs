using Newtonsoft.Json.Linq;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// The BigQuery session's two populate steps, which no file holds, written from SchemaObjectCache's callers:
  /// PopulateObjects lists the tables of the settings' dataset (of every dataset of the project when none is set),
  /// each a BigQueryTable named "dataset.table"; PopulateObject reads one table's schema into its columns.
  /// </summary>
  internal sealed partial class ColumnGroupLookup
  {
    protected override void PopulateObjects()
    {
      string projectPath = "/projects/" + System.Uri.EscapeDataString(settings.GetProjectId()) + "/datasets";
      JArray dataSets = new JArray();
      if (!string.IsNullOrEmpty(settings.GetDataSetId()))
        dataSets.Add(settings.GetDataSetId());
      else
        foreach (JToken dataSet in Get(projectPath)["datasets"] ?? new JArray())
          dataSets.Add(dataSet["datasetReference"]["datasetId"]);
      foreach (JToken dataSet in dataSets)
      {
        foreach (JToken table in Get(projectPath + "/" + System.Uri.EscapeDataString((string)dataSet) + "/tables")["tables"] ?? new JArray())
        {
          JToken reference = table["tableReference"];
          BigQueryTable result = (BigQueryTable)AddObject((string)reference["datasetId"] + "." + (string)reference["tableId"]);
          result.Project = (string)reference["projectId"];
          result.DataSet = (string)reference["datasetId"];
          result.Table = (string)reference["tableId"];
        }
      }
    }

    protected override void PopulateObject(EntityDefinition definition)
    {
      BigQueryTable table = (BigQueryTable)definition;
      JToken response = Get("/projects/" + System.Uri.EscapeDataString(table.Project) + "/datasets/" + System.Uri.EscapeDataString(table.DataSet) + "/tables/" + System.Uri.EscapeDataString(table.Table));
      BigQueryDataReader.AddColumns(table, response["schema"] == null ? null : response["schema"]["fields"] as JArray);
    }

    private JToken Get(string path)
    {
      BigQueryRequest request = new BigQueryRequest();
      request.Builder.AppendText(path);
      return executor.ExecuteRequest(request, new ParameterCollection());
    }
  }
}

using Newtonsoft.Json.Linq;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The Sugar REST connection as its commands see it (105 SugarConnection implements it): a resource read,
  /// a record's create or update (its id back), a record's delete (1 when the service answered, 0 when not),
  /// the paged reader of a select's request and the signed-in user's id.
  /// </summary>
  internal interface ISugarConnection : IDataCommand, IClientContext
  {
    JToken GetResource(string url);

    string GetText(string table, string json);

    string GetTextAt(string table, string id, string json);

    int CheckExists(string table, string id);

    IDataRecordReader CreateReader(string url, ISchemaProvider table, ColumnInfoCollection columns);
  }
}

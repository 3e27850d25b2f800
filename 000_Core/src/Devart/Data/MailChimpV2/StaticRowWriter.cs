using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// A fixed set of rows written as a JSON array of objects, each value a constant or a command
  /// parameter: the source of a chained request (the folder types, the list or campaign a filter
  /// names) and the values an insert or update returns without asking the service (Status and
  /// ListId of a list member). a() starts a row; a(name, ...) adds a value to it.
  /// </summary>
  internal class StaticRowWriter : JsonPayloadWriter
  {
    private int rows;

    public void a()
    {
      if (rows++ > 0)
        WriteEndObject();
      else
        WriteStartArray();
      WriteStartObject();
    }

    public void a(string name, object value)
    {
      WritePropertyName(name);
      WriteValue(value);
    }

    public void a(string name, int fieldKey, ColumnMetadata column, object parameterName)
    {
      WriteFieldPlaceholder(fieldKey, column, name, parameterName);
    }

    public override object GetValue(IParameterCollection parameters)
    {
      return rows == 0 ? "[]" : base.GetValue(parameters) + "}]";
    }

    internal JArray GetRows(IParameterCollection parameters)
    {
      return JArray.Parse((string)GetValue(parameters));
    }
  }
}

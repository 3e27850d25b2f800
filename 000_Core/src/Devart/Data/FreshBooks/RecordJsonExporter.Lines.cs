using Newtonsoft.Json.Linq;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The other half of 088's RecordJsonExporter: a line table's row is written by putting the parent record back
  /// with all its lines (the service keeps a record's lines as one list). The lines are read from Adapter (the
  /// parent's lines path); the row's line is added (no line id: an insert), put in place of the line with its id
  /// (ParseId, an update) or, with no fields written (a delete), taken out.
  /// </summary>
  internal abstract partial class RecordJsonExporter
  {
    /// <summary>The parent's lines as the service held them before the write.</summary>
    protected JArray currentLines;

    /// <summary>The fields of the row's line, as FormatSettings writes them, that the line table writes.</summary>
    protected JObject CreateRecord(IParameterCollection command)
    {
      string text = FormatSettings.GetValue(command) as string;
      return string.IsNullOrEmpty(text) ? null : FilterJsonFields(JObject.Parse(text));
    }

    protected JArray CreateLines(JObject record, IParameterCollection command)
    {
      if (command.Contains(":page"))
        command[":page"].Value = 1;
      JObject response = ((FreshBooksConnection)definition).GetResource(Adapter, command);
      JToken result = response == null ? null : response.SelectToken("response.result");
      currentLines = (result == null ? null : result["lines"] as JArray) ?? new JArray();
      bool insert = this is CompositeIdColumn;
      int lineId = insert ? 0 : ParseId(command);
      JArray lines = new JArray();
      foreach (JToken line in currentLines)
      {
        if (!insert && (int?)line["lineid"] == lineId)
        {
          if (record == null)
            continue;
          JObject changed = (JObject)line.DeepClone();
          changed.Merge(record);
          lines.Add(changed);
        }
        else
          lines.Add(line);
      }
      if (insert && record != null)
        lines.Add(record);
      return lines;
    }
  }
}

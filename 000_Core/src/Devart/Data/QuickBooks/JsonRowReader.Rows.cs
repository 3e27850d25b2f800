using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The half of 099's JsonRowReader that no file holds, written from its fields and callers: the
  /// pages of a query read from the service (a line table's query reads its parent entity, named by
  /// its Caption) (STARTPOSITION and MAXRESULTS moved on a page at a
  /// time, at most _totalLimit rows), and each row handed out under the selected columns' names
  /// (a nested field through its parent nodes, an array through its element table, a custom field
  /// by its definition id, a count from the answer's totalCount).
  /// </summary>
  internal partial class JsonRowReader
  {
    protected override bool LoadNextPage()
    {
      _rows = null;
      rowCount = 0;
      position = -1;
      hasMorePages = false;
      if (_connection == null || _totalLimit == 0)
        return false;
      _paramNameProvider[":offset"].Value = _offset;
      _paramNameProvider[":limit"].Value = _limit;
      JToken response = _connection.Query((string)_statement.GetValue(_paramNameProvider), Table.Primary);
      if (_meta)
      {
        _rows = new JArray(new JObject(new JProperty(Schema[0].Name, response == null ? 0 : (int?)response["totalCount"] ?? 0)));
        rowCount = 1;
        return true;
      }
      _rows = (response == null ? null : response[Table.Sortable ? Table.Caption : Table.Name] as JArray) ?? new JArray();
      rowCount = _rows.Count;
      _offset += rowCount;
      if (_totalLimit > 0)
      {
        _totalLimit -= rowCount;
        _limit = Math.Min(_totalLimit, 1000);
      }
      hasMorePages = rowCount > 0 && rowCount == _paramNameProvider[":limit"].Value as int? && _totalLimit != 0;
      return rowCount > 0;
    }

    protected override JObject TransformToken(JObject row)
    {
      if (_meta)
        return row;
      var result = new JObject();
      foreach (var member in _metadataMember)
      {
        ApiField field = member.Value;
        JToken value;
        if (field.IsCustomField)
          value = (row["CustomField"] as JArray ?? new JArray()).Where(c => (string)c["DefinitionId"] == field.CustomFieldId).Select(c => c["StringValue"]).FirstOrDefault();
        else if (field.IsComplexType)
          value = GetToken(field, row);
        else
          value = row[field.ApiName == "*" ? field.Name : field.ApiName];
        if (field.Ordinal == (int)NativeType.Array)
          value = GetArrayJson(field, value as JArray);
        result[Schema[member.Key].Name] = value;
      }
      return result;
    }
  }
}

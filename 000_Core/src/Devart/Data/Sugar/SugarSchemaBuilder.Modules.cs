using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The half of 105's SugarSchemaBuilder that no file holds, written from the lists and helpers beside it:
  /// the tables are the service's modules (metadata "module_list", less ignoreModule), and a table's columns
  /// are its module's fields (metadata "modules", less ignoreField and the types MapType does not know),
  /// typed by SugarTypeMapper, with their option lists (GetEnum) and the module's links (SetLinks, from
  /// the metadata's "relationships").
  /// </summary>
  internal sealed partial class SugarSchemaBuilder
  {
    protected override void PopulateObjects()
    {
      JToken list = connection.GetResource("/metadata?type_filter=module_list");
      JToken modules = list == null ? null : list["module_list"];
      IEnumerable<JToken> names = modules is JObject ? (IEnumerable<JToken>)((JObject)modules).PropertyValues() : (modules as JArray ?? new JArray());
      foreach (JToken name in names)
      {
        string module = (string)name;
        if (!string.IsNullOrEmpty(module) && !ignoreModule.Contains(module) && !Contains(module))
          AddObject(module);
      }
    }

    protected override void PopulateObject(EntityDefinition table)
    {
      JToken metadata = connection.GetResource("/metadata?type_filter=modules&module_filter=" + System.Uri.EscapeDataString(table.Name));
      JObject fields = metadata == null ? null : metadata.SelectToken("modules." + table.Name + ".fields") as JObject;
      if (fields != null)
        foreach (JProperty property in fields.Properties())
          AddField(table, property.Name, property.Value as JObject);
      JToken relationships = connection.GetResource("/metadata?type_filter=relationships");
      JObject links = relationships == null ? null : relationships["relationships"] as JObject;
      if (links != null)
        SetLinks(table, links);
    }

    private void AddField(EntityDefinition table, string name, JObject field)
    {
      if (field == null || ignoreField.Exists(f => f.Value == name && (f.Key == null || f.Key == table.Name)))
        return;
      int nativeType = MapType((string)field["type"] ?? "none", false);
      if (nativeType < 0 || nativeType == (int)SugarNativeType.link)
        return;
      bool key = name == "id";
      bool readOnly = key || (field["readonly"] != null && ToBoolean(((JValue)field["readonly"]).Value)) || field["source"] != null && (string)field["source"] == "non-db";
      bool required = field["required"] != null && ToBoolean(((JValue)field["required"]).Value);
      ColumnDefinition column = table.AddField(name);
      column.Ordinal = nativeType;
      column.DbType = SugarTypeMapper.ToDbType((SugarNativeType)nativeType);
      column.Length = field["len"] != null && field["len"].Type == JTokenType.Integer ? (int)field["len"] : 0;
      // ColumnMetadata's names by position (000_Core ColumnDefinition.Metadata): Primary, Required,
      // Nullable, Sortable, Filterable, Createable, Updateable, MultiEnum.
      column.IsPrimaryKey = key;
      column.IsAutoIncrement = required && !key;
      column.IsIndexed = !required && !key;
      column.IsNullable = true;
      column.IsSearchable = true;
      column.IsFilterable = !readOnly;
      column.IsUpdatable = !readOnly;
      column.IsExported = nativeType == (int)SugarNativeType.MultiEnum;
      string options = (string)field["options"];
      if (!string.IsNullOrEmpty(options) && (nativeType == (int)SugarNativeType.Enum || nativeType == (int)SugarNativeType.MultiEnum || nativeType == (int)SugarNativeType.RadioEnum))
      {
        NamedValue[] values = GetEnum(table.Name, name);
        if (values != null)
          column.Columns = values;
      }
    }
  }
}

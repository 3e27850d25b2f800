using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The loader's column for one field of the service's field list ("settings/fields"), written
  /// from its callers (AddFieldColumns) and the lists beside it: the column is named by the field's
  /// API name with spaces for underscores, the name the loader's lists and links use ("Last Name",
  /// "Created By"); the read-only, required and default lists of the table (or "*") set its flags.
  /// </summary>
  internal sealed partial class ZohoSchemaLoader
  {
    private void AddFieldColumn(TableMetadata table, JObject field)
    {
      string apiName = (string)field["api_name"];
      if (string.IsNullOrEmpty(apiName))
        return;
      string name = GetUniqueColumnName(table, apiName.Replace('_', ' '));
      ZohoNativeType nativeType = ParseNativeType((string)field["data_type"]);
      FilterOperations filter = FilterOperations.a;
      if (!IsObjectLikeType(nativeType) && !IsMultiValueType(nativeType) && nativeType != ZohoNativeType.TextArea)
        filter = FilterOperations.Equals;
      if (filter != FilterOperations.a && ToDbType(nativeType) != System.Data.DbType.String && ToDbType(nativeType) != System.Data.DbType.Boolean)
        filter |= FilterOperations.GreaterThanOrEquals;
      ColumnMetadata column = AddColumn(table, name, apiName, nativeType, (int?)field["length"] ?? 120, filter, false);
      // A lookup's value is an object {"name", "id"}: the column holds its id.
      if (nativeType == ZohoNativeType.Lookup || nativeType == ZohoNativeType.OwnerLookup || nativeType == ZohoNativeType.UserLookup)
      {
        column.ApiName = "id";
        column.APIPath = new string[] { apiName };
      }
      foreach (string arrayTable in new[] { "<>" + apiName.Replace("_", ""), "<>" + apiName.Replace("_", "") + "s" })
        if (Contains(arrayTable))
          column.ArrayObject = arrayTable;
      bool readOnly = field["read_only"] != null && (bool)field["read_only"];
      column.m(!readOnly && !Listed(readOnlyInsertFields, table.Name, name));
      column.n(!readOnly && !Listed(readOnlyUpdateFields, table.Name, name));
      column.f(!Listed(requiredInsertFields, table.Name, name) && !Listed(requiredUpdateFields, table.Name, name));
      if (defaultValues.ContainsKey(table.Name) && defaultValues[table.Name].ContainsKey(name))
      {
        column.DefaultValue = defaultValues[table.Name][name];
        column.IsForeignKey = true;
      }
    }

    private static bool Listed(System.Collections.Generic.Dictionary<string, string[]> list, string table, string column)
    {
      return (list.ContainsKey("*") && Array.IndexOf(list["*"], column) >= 0) || (list.ContainsKey(table) && Array.IndexOf(list[table], column) >= 0);
    }
  }
}

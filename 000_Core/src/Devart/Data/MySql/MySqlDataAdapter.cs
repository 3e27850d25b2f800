using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Devart.Data.MySql
{
  /// <summary>
  /// How the MySQL data adapter names and adds a reader's columns (the rest of the class stands
  /// in 095's DataAdapter.cs): as the framework's adapter does, an empty name becomes "Column"
  /// and a repeated one gets the first free number; a column the table lacks is added, ignored
  /// or refused as the missing schema action says.
  /// </summary>
  internal partial class MySqlDataAdapter
  {
    internal static string[] GenerateColumnNames(string[] names)
    {
      string[] result = new string[names.Length];
      HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (int i = 0; i < names.Length; i++)
      {
        string name = string.IsNullOrEmpty(names[i]) ? "Column" : names[i];
        if (!used.Add(name) || name == "Column")
        {
          int number = 1;
          while (!used.Add(name + number.ToString(CultureInfo.InvariantCulture)))
            number++;
          name = name + number.ToString(CultureInfo.InvariantCulture);
        }
        result[i] = name;
      }
      return result;
    }

    /// <summary>True when a column missing from the table is not to be added (Ignore); Error refuses it.</summary>
    internal static bool ShouldUseHintColumn(string columnName, string tableName, MissingSchemaAction schemaAction)
    {
      switch (schemaAction)
      {
        case MissingSchemaAction.Ignore:
          return true;
        case MissingSchemaAction.Error:
          throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Missing the DataColumn '{0}' in the DataTable '{1}' for the SourceColumn '{0}'.", columnName, tableName));
        default:
          return false;
      }
    }
  }
}

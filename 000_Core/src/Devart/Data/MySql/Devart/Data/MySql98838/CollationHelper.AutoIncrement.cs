using System;
using System.Data;
using System.Globalization;

namespace Devart.Data.MySql.Devart.Data.MySql98838
{
  /// <summary>
  /// The identity column of a filled table (the rest of CollationHelper stands beside this
  /// file): it is marked auto-increment and read-only, and its seed is the table's next
  /// AUTO_INCREMENT value, read from the server's table status.
  /// </summary>
  internal static partial class CollationHelper
  {
    public static void ConfigureAutoIncrementColumn(DataColumn column, MySqlConnection connection, string schema, string table)
    {
      if (column == null || connection == null || string.IsNullOrEmpty(table))
        return;
      column.AutoIncrement = true;
      column.AutoIncrementStep = 1;
      column.ReadOnly = true;
      if (connection.State != ConnectionState.Open)
        return;

      using (MySqlCommand command = new MySqlCommand(
        "SELECT AUTO_INCREMENT FROM information_schema.TABLES WHERE TABLE_SCHEMA = COALESCE(:schema, DATABASE()) AND TABLE_NAME = :table", connection))
      {
        command.GetParameterCollection().Add(new CommandParameter("schema", string.IsNullOrEmpty(schema) ? (object)DBNull.Value : schema));
        command.GetParameterCollection().Add(new CommandParameter("table", table));
        object next = command.ExecuteScalar();
        if (next != null && next != DBNull.Value)
          column.AutoIncrementSeed = Convert.ToInt64(next, CultureInfo.InvariantCulture);
      }
    }
  }
}

using System.Data;

namespace Devart.Data
{
  /// <summary>
  /// ColumnDefinition's setters and getters under the obfuscated names its callers use.
  /// EntityDefinition.AddField names the field (e), ties it to its table (a) and hands on the
  /// table's Createable and Updateable settings (p, q: ColumnMetadata.Createable is IsFilterable,
  /// Updateable is IsUpdatable, see ColumnDefinition.Metadata.cs). SystemSchemaProvider.AddColumn
  /// marks a system column nullable (i), sets its type (a, read back by bpy), its string length
  /// (a with an int) and its key membership (n: the primary key flag).
  /// </summary>
  internal static class ColumnDefinitionAccessors
  {
    public static void e(this ColumnDefinition column, string name)
    {
      column.Name = name;
    }

    public static void a(this ColumnDefinition column, ISchemaProvider table)
    {
      column.Table = table;
    }

    public static void a(this ColumnDefinition column, DbType dbType)
    {
      column.DbType = dbType;
    }

    public static void a(this ColumnDefinition column, int length)
    {
      column.Length = length;
    }

    public static DbType bpy(this ColumnDefinition column)
    {
      return column.DbType;
    }

    public static void i(this ColumnDefinition column, bool value)
    {
      // ColumnMetadata.Nullable
      column.IsIndexed = value;
    }

    public static void n(this ColumnDefinition column, bool value)
    {
      column.IsPrimaryKey = value;
    }

    public static void p(this ColumnDefinition column, bool value)
    {
      // ColumnMetadata.Createable
      column.IsFilterable = value;
    }

    public static void q(this ColumnDefinition column, bool value)
    {
      // ColumnMetadata.Updateable
      column.IsUpdatable = value;
    }
  }
}

using System;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>The column names of a reader's schema table (GetSchemaTable), as the framework names them.</summary>
  internal static class SchemaColumnNames
  {
    public static readonly string AllowDBNull = SchemaTableColumn.AllowDBNull;
    /// <summary>The reader fills this one with the result column's name (its alias, "?columnN?" when it has none).</summary>
    public static readonly string BaseColumnName = SchemaTableColumn.ColumnName;
    public static readonly string BaseSchemaName = SchemaTableColumn.BaseSchemaName;
    public static readonly string BaseTableName = SchemaTableColumn.BaseTableName;
    public static readonly string ColumnMapping = SchemaTableOptionalColumn.ColumnMapping;
    /// <summary>The reader fills this one with the source column's name (empty for a computed column).</summary>
    public static readonly string ColumnName = SchemaTableColumn.BaseColumnName;
    public static readonly string ColumnOrdinal = SchemaTableColumn.ColumnOrdinal;
    public static readonly string ColumnSize = SchemaTableColumn.ColumnSize;
    public static readonly string DataType = SchemaTableColumn.DataType;
    public static readonly string IsExpression = SchemaTableColumn.IsExpression;
    public static readonly string IsKey = SchemaTableColumn.IsKey;
    public static readonly string IsLong = SchemaTableColumn.IsLong;
    public static readonly string IsUnique = SchemaTableColumn.IsUnique;
    public static readonly string NumericPrecision = SchemaTableColumn.NumericPrecision;
    public static readonly string NumericScale = SchemaTableColumn.NumericScale;
    public static readonly string ProviderType = SchemaTableColumn.ProviderType;
  }
}

/*
 * Translates between the expression tree's SqlDataType and ADO.NET DbType, copies parameters
 * between collections, builds result column metadata from a schema provider, and finds the table
 * name at the root of a join tree. ToDbType accepts only fourteen SqlDataType values, while
 * ToSqlDataType folds many DbType values onto those same fourteen. Any of those fourteen survives
 * a round trip through both methods, but a folded DbType does not.
 */
using Devart.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  internal static class TypeMapper
  {
    /// <summary>
    /// One-to-one mapping; Unknown and any other unlisted value throw NotSupportedException, which
    /// is why ParameterCollector substitutes String for untyped parameters instead of calling this.
    /// </summary>
    internal static DbType ToDbType(SqlDataType dataType)
    {
      switch (dataType)
      {
        case SqlDataType.Boolean:
          return DbType.Boolean;
        case SqlDataType.Byte:
          return DbType.Byte;
        case SqlDataType.Binary:
          return DbType.Binary;
        case SqlDataType.DateTime:
          return DbType.DateTime;
        case SqlDataType.Decimal:
          return DbType.Decimal;
        case SqlDataType.Double:
          return DbType.Double;
        case SqlDataType.Guid:
          return DbType.Guid;
        case SqlDataType.Single:
          return DbType.Single;
        case SqlDataType.Int16:
          return DbType.Int16;
        case SqlDataType.Int32:
          return DbType.Int32;
        case SqlDataType.Int64:
          return DbType.Int64;
        case SqlDataType.String:
          return DbType.String;
        case SqlDataType.Time:
          return DbType.Time;
        case SqlDataType.Date:
          return DbType.Date;
        default:
          throw new NotSupportedException(string.Format("Unknow data type '{0}'.", dataType));
      }
    }

    internal static SqlDataType ToSqlDataType(DbType dbType)
    {
      switch (dbType)
      {
        case DbType.Boolean:
          return SqlDataType.Boolean;
        case DbType.Byte:
          return SqlDataType.Byte;
        // SByte widens to Int16 so negative values fit; the unsigned types below also widen:
        // UInt16 to Int32, UInt32 to Int64 and UInt64 to Double.
        case DbType.Int16:
        case DbType.SByte:
          return SqlDataType.Int16;
        case DbType.Int32:
          return SqlDataType.Int32;
        case DbType.Int64:
          return SqlDataType.Int64;
        case DbType.Single:
          return SqlDataType.Single;
        case DbType.Double:
        case DbType.UInt64:
          return SqlDataType.Double;
        case DbType.Date:
          return SqlDataType.Date;
        case DbType.Time:
          return SqlDataType.Time;
        // DateTime2 and DateTimeOffset collapse to DateTime, so ToDbType on the result gives
        // DbType.DateTime, not the original type.
        case DbType.DateTime:
        case DbType.DateTime2:
        case DbType.DateTimeOffset:
          return SqlDataType.DateTime;
        case DbType.Binary:
          return SqlDataType.Binary;
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric:
          return SqlDataType.Decimal;
        case DbType.Guid:
          return SqlDataType.Guid;
        // Ansi and fixed-length strings, Object and Xml are all carried as String.
        case DbType.AnsiString:
        case DbType.AnsiStringFixedLength:
        case DbType.Object:
        case DbType.Xml:
          return SqlDataType.String;
        case DbType.String:
        case DbType.StringFixedLength:
          return SqlDataType.String;
        case DbType.UInt16:
          return SqlDataType.Int32;
        case DbType.UInt32:
          return SqlDataType.Int64;
        // Any other DbType throws, with the enum member name as the message.
        default:
          throw new NotSupportedException(dbType.ToString());
      }
    }

    /// <summary>
    /// Adds every source parameter with its name, type and value; on a ParameterCollection target,
    /// a name already present in any letter case makes Add throw.
    /// </summary>
    internal static void CopyParameters(IParameterCollection source, IParameterCollection target)
    {
      foreach (IParameter parameter in (IEnumerable<IParameter>) source)
        target.Add(parameter.Name, parameter.DbType, parameter.Value);
    }

    /// <summary>
    /// Builds one ColumnInfo per column in list order, taking metadata from the schema by column
    /// name and the alias from the column, then seals the collection once all are added.
    /// </summary>
    internal static ColumnInfoCollection BuildResultColumns(ISchemaProvider schema, List<SqlColumn> columns)
    {
      ColumnInfoCollection result = new ColumnInfoCollection();
      for (int index = 0; index < columns.Count; ++index)
      {
        ColumnMetadata metadata = schema.GetTable(columns[index].Name);
        ColumnInfo column = new ColumnInfo(metadata);
        column.Alias = columns[index].Alias;
        result.Add(column);
      }
      result.Seal();
      return result;
    }

    internal static ColumnInfo BuildResultColumn(ISchemaProvider schema, SqlColumn column)
    {
      ColumnMetadata metadata = schema.GetTable(column.Name);
      ColumnInfo result = new ColumnInfo(metadata);
      result.Alias = column.Alias;
      return result;
    }

    /// <summary>
    /// Descends the left side of nested joins: for (A join B) join C the recursion passes through
    /// (A join B) and returns A's name. A node that is neither a table nor a join fails the cast.
    /// </summary>
    internal static string GetTableName(SqlNode node)
    {
      if (node.Type == SqlNodeType.Table)
        return ((SqlTable) node).Name;
      return TypeMapper.GetTableName((SqlNode) ((SqlJoin) node).Left);
    }
  }
}

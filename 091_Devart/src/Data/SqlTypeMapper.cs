/*
 * Converts between SqlDataType and DbType, copies parameters from one context to another, and
 * builds result column metadata for SQL column nodes by looking the columns up on an entity.
 * GetTableName finds the table at the far left of a join tree.
 */
using Devart.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  internal static class SqlTypeMapper
  {
    /// <summary>
    /// Covers 14 SqlDataType values. Any other value, including Unknown, the default on SqlColumn,
    /// throws NotSupportedException.
    /// </summary>
    internal static DbType ToDbType(SqlDataType A_0)
    {
      switch (A_0)
      {
        case SqlDataType.Binary:
          return DbType.Binary;
        case SqlDataType.Boolean:
          return DbType.Boolean;
        case SqlDataType.Byte:
          return DbType.Byte;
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
        case SqlDataType.Time:
          return DbType.Time;
        case SqlDataType.Date:
          return DbType.Date;
        case SqlDataType.String:
          return DbType.String;
        default:
          throw new NotSupportedException(string.Format("Unknow data type '{0}'.", (object) A_0));
      }
    }

    /// <summary>
    /// Many DbTypes fold into one SqlDataType, so a round trip is not exact. For example,
    /// AnsiString becomes String and comes back as DbType.String.
    /// </summary>
    internal static SqlDataType ToSqlDataType(DbType A_0)
    {
      switch (A_0)
      {
        case DbType.AnsiString:
        case DbType.Object:
        case DbType.AnsiStringFixedLength:
        case DbType.Xml:
          return SqlDataType.String;
        case DbType.Binary:
          return SqlDataType.Binary;
        case DbType.Boolean:
          return SqlDataType.Boolean;
        case DbType.Byte:
          return SqlDataType.Byte;
        case DbType.Date:
          return SqlDataType.Date;
        case DbType.DateTime:
        case DbType.DateTime2:
        case DbType.DateTimeOffset:
          return SqlDataType.DateTime;
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric:
          return SqlDataType.Decimal;
        case DbType.Double:
        case DbType.UInt64:
          return SqlDataType.Double;
        case DbType.Guid:
          return SqlDataType.Guid;
        case DbType.Int16:
        // SByte is widened to Int16, the next signed type.
        case DbType.SByte:
          return SqlDataType.Int16;
        case DbType.Int32:
          return SqlDataType.Int32;
        case DbType.Int64:
          return SqlDataType.Int64;
        case DbType.Single:
          return SqlDataType.Single;
        case DbType.String:
        case DbType.StringFixedLength:
          return SqlDataType.String;
        case DbType.Time:
          return SqlDataType.Time;
        case DbType.UInt16:
          // Unsigned types move to the next wider signed type so every value fits. For example,
          // 4294967295 fits Int64 but not Int32. UInt64 has no wider signed integer, so it goes to
          // Double.
          return SqlDataType.Int32;
        case DbType.UInt32:
          return SqlDataType.Int64;
        default:
          // Every named DbType member is listed above, so this is reached only for numbers cast to
          // DbType outside those members.
          throw new NotSupportedException(A_0.ToString());
      }
    }

    internal static void CopyParameters(CommandContext A_0, CommandContext A_1)
    {
      foreach (MailChimpField field in A_0)
        A_1.Add(field.bu3(), field.bu4(), field.bu7());
    }

    internal static FieldCollection BuildColumns(EntityBase A_0, List<SqlColumn> A_1)
    {
      FieldCollection fields = new FieldCollection();
      for (int index = 0; index < A_1.Count; ++index)
      {
        // Looks up each column by its SQL name through bsp. The SQL alias then replaces the
        // name-copied alias, even when it is null.
        ColumnBase column = A_0.bsp(A_1[index].Name);
        ResultColumn resultColumn = new ResultColumn(column);
        resultColumn.Alias = A_1[index].Alias;
        fields.Add(resultColumn);
      }
      fields.AsReadOnly();
      return fields;
    }

    internal static ResultColumn BuildColumn(EntityBase A_0, SqlColumn A_1)
    {
      ColumnBase column = A_0.bsp(A_1.Name);
      ResultColumn resultColumn = new ResultColumn(column);
      resultColumn.Alias = A_1.Alias;
      return resultColumn;
    }

    internal static string GetTableName(SqlNode A_0)
    {
      if (A_0.Type == SqlNodeType.Table)
        return ((SqlTable) A_0).Name;
      // Follows Left through nested joins until a table is reached. For example, (A join B) join C
      // gives A. A node that is neither a table nor a join throws InvalidCastException.
      return SqlTypeMapper.GetTableName((SqlNode) ((SqlJoin) A_0).Left);
    }
  }
}

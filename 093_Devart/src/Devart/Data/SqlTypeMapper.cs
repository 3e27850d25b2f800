/*
 * Converts between SqlDataType and DbType, copies parameters, and builds ColumnInfo objects by
 * looking columns up through an ISchemaProvider. MarketoUpdateQuery splits one SqlUpdate into
 * partial updates. It groups the columns by their field's SpecialUpdateQuery value and hands each
 * group to MarketoQueryFactory2.CreateUpdateQuery. TryCreate then returns either the single
 * resulting command or the wrapper holding all of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Marketo;
using Devart.Data.Expressions;
namespace Devart.Data
{
  internal static class SqlTypeMapper
  {

    /// <summary>
    /// Maps the fourteen listed types one to one; Unknown and any other value throw
    /// NotSupportedException naming the value.
    /// </summary>
    internal static DbType ToDbType(SqlDataType dataType)
    {
      switch(dataType)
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
      case SqlDataType.Unknown:
      default:
        throw new NotSupportedException(string.Format("Unknow data type '{0}'.", dataType));
      }
    }

    /// <summary>
    /// Many DbTypes collapse onto one SqlDataType, so a round trip through ToDbType need not return
    /// the input: Currency becomes Decimal and comes back as DbType.Decimal. A value outside these
    /// cases throws with the DbType's name as message.
    /// </summary>
    internal static SqlDataType ToSqlDataType(DbType dbType)
    {
      switch (dbType)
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
      // UInt64 goes to Double because no signed integer type here reaches 18446744073709551615.
      // Double covers that range but loses exactness above 2^53.
      case DbType.UInt64:
        return SqlDataType.Double;
      case DbType.Guid:
        return SqlDataType.Guid;
      case DbType.Int16:
      // SByte (−128..127) fits in Int16.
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
      // Unsigned types widen to the next larger signed type so their maximum fits: UInt16 65535
      // goes into Int32, and UInt32 4294967295 into Int64.
      case DbType.UInt16:
        return SqlDataType.Int32;
      case DbType.UInt32:
        return SqlDataType.Int64;
      default:
        throw new NotSupportedException(dbType.ToString());
      }
    }

    /// <summary>
    /// Adds every source parameter to target by name, type and value, in source order, without
    /// clearing target first.
    /// </summary>
    internal static void CopyParameters(IParameterCollection source, IParameterCollection target)
    {
      foreach (IParameter item in source)
        target.Add(item.Name, item.DbType, item.Value);
    }

    /// <summary>
    /// Each SqlColumn's Name is passed to GetTable, and the result is wrapped in a ColumnInfo
    /// carrying the column's Alias. An empty list yields an empty collection.
    /// </summary>
    internal static ColumnInfoCollection BuildColumnList(ISchemaProvider context, List<SqlColumn> columns)
    {
      ColumnInfoCollection SpecialUpdateQuery = new ColumnInfoCollection();
      int index = 0;
      while (index < columns.Count)
      {
        ColumnMetadata field = context.GetTable(columns[index].Name);
        ColumnInfo binding = new ColumnInfo(field);
        binding.Alias = columns[index].Alias;
        SpecialUpdateQuery.Add(binding);
        ++index;
      }
      // Seal is called only after every column has been added.
      SpecialUpdateQuery.Seal();
      return SpecialUpdateQuery;
    }

    /// <summary>
    /// Single-column form of the same lookup; the result is not put in a collection or sealed.
    /// </summary>
    internal static ColumnInfo BuildColumn(ISchemaProvider context, SqlColumn column)
    {
      ColumnMetadata field = context.GetTable(column.Name);
      ColumnInfo binding = new ColumnInfo(field);
      binding.Alias = column.Alias;
      return binding;
    }

    /// <summary>
    /// Follows the Left side of nested joins down to the first table: for (A join B) join C this
    /// returns A's name. A node that is neither a table nor an SqlJoin fails the cast and throws
    /// InvalidCastException.
    /// </summary>
    internal static string GetTableName(SqlNode node)
    {
      if (node.Type == SqlNodeType.Table)
        return ((SqlTable) node).Name;
      return SqlTypeMapper.GetTableName((SqlNode) ((SqlJoin) node).Left);
    }
  }
}

namespace Devart.Data.Marketo
{
  internal class MarketoUpdateQuery : ExpressionBase
  {
    /// <summary>
    /// Kept only so GetRowId can find the key column's parameter later.
    /// </summary>
    private ColumnValueCollector columnValues;

    /// <summary>
    /// One command per distinct SpecialUpdateQuery value among the updated columns, in the order
    /// each value first appears.
    /// </summary>
    public MarketoCommandBase[] Queries { get; private set; }

    /// <summary>
    /// Precondition: the collector yields at least one key column and the first one's value is an
    /// SqlParameter. Otherwise First() or the Name access throws. The parameter's value is
    /// converted to Int32.
    /// </summary>
    public int GetRowId(IParameterCollection parameters)
    {
      KeyValuePair<SqlColumn, SqlNode> keyColumn = columnValues.KeyColumns().First();
      string parameterName = (keyColumn.Value as SqlParameter).Name;
      return Convert.ToInt32(parameters[parameterName].Value);
    }

    public static bool TryCreate(out ExpressionBase query, MarketoObject obj, SqlUpdate update, IParameterCollection parameters)
    {
      IEnumerable<MarketoFieldMetadata> fields = obj.Fields.Cast<MarketoFieldMetadata>();
      // Only objects with at least one field whose SpecialUpdateQuery is not SpecialUpdateQueryType.None take
      // this path; otherwise the caller gets false and a null query.
      if (fields.Where(field => field.SpecialUpdateQuery != SpecialUpdateQueryType.None).Any())
      {
        MarketoUpdateQuery updateQuery = new MarketoUpdateQuery(obj, update, parameters);
        // A lone group is unwrapped so the caller executes its command directly instead of the
        // wrapper.
        if (updateQuery.Queries.Length == 1)
          query = updateQuery.Queries[0];
        else
          query = updateQuery;
        return true;
      }
      query = null;
      return false;
    }

    public MarketoUpdateQuery(MarketoObject obj, SqlUpdate update, IParameterCollection parameters)
    {
      columnValues = new ColumnValueCollector(obj, update);

      // Example: columns A and C with a None field and B with i give two groups, [A, C] then [B].
      IGrouping<SpecialUpdateQueryType, KeyValuePair<SqlColumn, SqlNode>>[] groups =
        (from pair in GetColumnValues(update)
         let columnMeta = obj.FindField(pair.Key.Name)
         group pair by columnMeta.SpecialUpdateQuery into g
         select g).ToArray();

      // Each partial update keeps the original table, Preview, Where and Returning but only its
      // group's columns and values. A group whose key is the enum's zero value uses
      // obj.ReverseMultiplicity instead.
      Queries =
        (from g in groups
         let partialStatement = new SqlUpdate
         {
           Table = update.Table,
           Preview = update.Preview,
           Columns = g.Select(pair => pair.Key).ToList(),
           Values = g.Select(pair => pair.Value).ToList(),
           Where = update.Where,
           Returning = update.Returning
         }
         let queryType = g.Key == 0 ? obj.ReverseMultiplicity : g.Key
         select MarketoQueryFactory2.CreateUpdateQuery(queryType, obj, partialStatement, parameters)).ToArray();
    }

    /// <summary>
    /// Pairs columns and values by position lazily; Values must hold at least as many items as
    /// Columns.
    /// </summary>
    private static IEnumerable<KeyValuePair<SqlColumn, SqlNode>> GetColumnValues(SqlUpdate update)
    {
      for (int index = 0; index < update.Columns.Count; index++)
        yield return new KeyValuePair<SqlColumn, SqlNode>(update.Columns[index], update.Values[index]);
    }
  }
}

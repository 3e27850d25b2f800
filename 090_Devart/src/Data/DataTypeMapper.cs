/*
 * Converts between the expression layer's SqlDataType and ADO.NET DbType in both directions. It
 * also has small helpers used around query execution: copying parameters between collections,
 * turning parsed SqlColumn nodes into ColumnInfo entries by looking up their metadata through an
 * ISchemaProvider, and finding the leftmost table of a join tree. ToDbType is one-to-one, but
 * ToSqlDataType folds many DbType values onto fewer SqlDataType values, so a round trip can change
 * the type.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Devart.Data.Expressions;

namespace Devart.Data
{
    internal static class DataTypeMapper
    {
        /// <summary>
        /// Maps each concrete SqlDataType to the DbType of the same name. Unknown and any unlisted
        /// value throw NotSupportedException, so callers must resolve Unknown first, as
        /// ParameterCollector does by falling back to DbType.String.
        /// </summary>
        internal static DbType ToDbType(SqlDataType dataType)
        {
            switch (dataType)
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
        /// Several DbType values collapse onto one SqlDataType, so converting back with ToDbType
        /// does not always return the input: DbType.UInt32 becomes SqlDataType.Int64 and then
        /// DbType.Int64.
        /// </summary>
        internal static SqlDataType ToSqlDataType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.AnsiStringFixedLength:
                case DbType.Object:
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
                case DbType.Currency:
                case DbType.Decimal:
                case DbType.VarNumeric:
                    return SqlDataType.Decimal;
                case DbType.Double:
                // UInt64 goes to Double because Int64 cannot hold the upper half of the unsigned
                // 64-bit range. The same widening puts SByte in Int16, UInt16 in Int32 and UInt32
                // in Int64.
                case DbType.UInt64:
                    return SqlDataType.Double;
                case DbType.Guid:
                    return SqlDataType.Guid;
                case DbType.SByte:
                case DbType.Int16:
                    return SqlDataType.Int16;
                case DbType.Int32:
                case DbType.UInt16:
                    return SqlDataType.Int32;
                case DbType.UInt32:
                case DbType.Int64:
                    return SqlDataType.Int64;
                case DbType.Single:
                    return SqlDataType.Single;
                case DbType.String:
                case DbType.StringFixedLength:
                    return SqlDataType.String;
                case DbType.Time:
                    return SqlDataType.Time;
                // DateTime2 and DateTimeOffset both fold into DateTime, so the SqlDataType does
                // not record which of the three it came from.
                case DbType.DateTime:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                    return SqlDataType.DateTime;
                // Every named DbType member is handled above, so this branch is reached only for a
                // value outside the enum; its ToString gives the number for the message.
                default:
                    throw new NotSupportedException(dbType.ToString());
            }
        }

        /// <summary>
        /// Adds one entry to target for each source parameter in enumeration order, copying name,
        /// DbType and value. What happens to a name already in target depends on target's Add.
        /// </summary>
        internal static void CopyParameters(IParameterCollection source, IParameterCollection target)
        {
            foreach (IParameter p in source)
                target.Add(p.Name, p.DbType, p.Value);
        }

        /// <summary>
        /// Builds one ColumnInfo per parsed column, in the same order, and sets the column's alias
        /// on each. Seal is called only after every column has been added.
        /// </summary>
        internal static ColumnInfoCollection CreateColumnList(ISchemaProvider table, List<SqlColumn> columns)
        {
            ColumnInfoCollection list = new ColumnInfoCollection();
            for (int i = 0; i < columns.Count; i++)
            {
                // Metadata is found by the column's Name only; the alias is set afterwards on the
                // wrapper and plays no part in the lookup.
                ColumnMetadata coreColumn = table.GetTable(columns[i].Name);
                ColumnInfo column = new ColumnInfo(coreColumn);
                column.Alias = columns[i].Alias;

                list.Add(column);
            }

            list.Seal();
            return list;
        }

        /// <summary>
        /// Single-column form of CreateColumnList, with the same name lookup and alias copy but no
        /// collection and no Seal.
        /// </summary>
        internal static ColumnInfo CreateColumn(ISchemaProvider table, SqlColumn column)
        {
            ColumnMetadata coreColumn = table.GetTable(column.Name);
            ColumnInfo fetchColumn = new ColumnInfo(coreColumn);
            fetchColumn.Alias = column.Alias;

            return fetchColumn;
        }

        /// <summary>
        /// Follows the Left branch of nested joins until it reaches a table, so for (A join B) join
        /// C it returns A's name. A node that is neither a table nor a join fails the SqlJoin cast
        /// with InvalidCastException.
        /// </summary>
        internal static string GetTableName(SqlNode node)
        {
            if (node.Type == SqlNodeType.Table)
                return ((SqlTable) node).Name;

            return GetTableName(((SqlJoin) node).Left);
        }
    }
}

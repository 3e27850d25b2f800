/*
 * Builds SQL text from schema-table rows (one DataRow per column, read through SchemaTableColumn
 * keys) and row value arrays: batched, bulk or temporary-table INSERT scripts, one UPDATE per row,
 * and WHERE filters. Values are matched to schema rows by position. Each value is formatted by the
 * provider's DML generator and each identifier by its name converter, both resolved from the
 * container of the provider the subclass names. One DmlParameters instance carries server
 * information into every formatting call. Subclasses shape the output through the header hooks,
 * FinishStatement and InsertStatementRowsCount; in this class headers add nothing and statements
 * get no terminator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor
{
    public abstract class DataViewScriptGenerator : IDataViewScriptGenerator
    {
        /// <summary>
        /// Read by the base constructor to pick the service container, so an override runs before
        /// the derived constructor body and must not depend on fields that body sets.
        /// </summary>
        protected abstract Guid ProviderId { get; }
        protected ISchemaObjectNameConverter nameConverter;
        protected IDmlGenerator dmlGenerator;
        protected IProviderTypesMap providerTypesMap;

        /// <summary>
        /// Shared by every FormatValue call; only its ServerInformation is set, once, in the
        /// constructor.
        /// </summary>
        private readonly DmlParameters dmlParameters = new DmlParameters(string.Empty);

        protected DataViewScriptGenerator(IServerInformation serverInformation)
        {
            var container = ServiceManager.GetContainer(ProviderId);
            nameConverter = container.Resolve<ISchemaObjectNameConverter>();
            dmlGenerator = container.Resolve<IDmlGenerator>();
            providerTypesMap = container.Resolve<IProviderTypesMap>();
            dmlParameters.ServerInformation = serverInformation;
        }

        /// <summary>
        /// Rows per INSERT statement in ScriptAsInsertBody; the default int.MaxValue keeps all rows
        /// in one statement.
        /// </summary>
        protected virtual int InsertStatementRowsCount => int.MaxValue;

        /// <summary>
        /// The header is followed by a line break even when it is empty, so with the base hooks the
        /// script starts with a blank line.
        /// </summary>
        public string ScriptAsInsert(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            return ScriptAsInsertHeader(schemaColumns, new StringBuilder()).AppendLine().Append(
                ScriptAsInsertBody(schemaColumns, rows, GetTableName(schemaColumns[0]))).ToString();
        }

        /// <summary>
        /// The header builder is handed to the body, which appends one UPDATE per row after it.
        /// </summary>
        public string ScriptAsUpdate(DataRow[] schemaColumns, IEnumerable<object[]> dataRows, IEnumerable<int> unselectedKeyColumns)
        {
            return ScriptAsUpdateBody(schemaColumns, dataRows, unselectedKeyColumns,
                ScriptAsUpdateHeader(schemaColumns, new StringBuilder()).AppendLine()).ToString();
        }

        /// <summary>
        /// Only the first column is used, from both the schema and each row. Formatted literals are
        /// de-duplicated as strings, and NULLs become a separate IS NULL test. For example, values
        /// 1, NULL, 1, 2 that format as 1 and 2 give " WHERE col IN(1, 2) OR col IS NULL".
        /// </summary>
        public string ScriptAsWhereIn(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            bool hasNull = false;
            var inData = new StringBuilder();
            var hashUnique = new HashSet<string>();
            string colName;

            var columnInfo = GetDmlColumnInfo(schemaColumns[0]);
            
            foreach (var value in rows)
            {
                if (value[0].IsNull() == false)
                {
                    var convertedValue = dmlGenerator.FormatValue(dmlParameters, columnInfo, value[0]);
                    if (hashUnique.Contains(convertedValue) == false)
                    {
                        var comma = inData.Length > 0 ? ", " : string.Empty;
                        inData.Append(comma + convertedValue);
                        hashUnique.Add(convertedValue);
                    }
                }
                else
                    hasNull = true;
            }
            colName = nameConverter.Validate(columnInfo.ColumnName, ValidateOptions.Default);
            
            // No non-null value was seen, either because every value was NULL or because there
            // were no rows, so only the IS NULL test is produced.
            if (inData.Length == 0)
                return " WHERE " + colName + " IS NULL";

            var or = hasNull ? " OR " + colName + " IS NULL" : string.Empty;
            return String.Format(" WHERE {0} IN({1}){2}", colName, inData, or);
        }

        /// <summary>
        /// Each row becomes a parenthesised group of column tests joined by AND, and the groups are
        /// joined by OR on new lines. For example, two rows over A and B give "WHERE (A = 1 AND B
        /// IS NULL) OR" and "(A = 2 AND B = 3)".
        /// </summary>
        public string ScriptAsWhereAndOr(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            var or = ") OR" + Environment.NewLine + "(";
            var whereStatement = new StringBuilder("WHERE (");
            foreach (var dataRow in rows)
            {
                for (var i = 0; i < schemaColumns.Length; i++)
                {
                    var schemaColumnRow = schemaColumns[i];
                    var columnInfo = GetDmlColumnInfo(schemaColumnRow);
                    var value = dataRow[i];
                    var convertedValue = dmlGenerator.FormatValue(dmlParameters, columnInfo, value);
                    var validatedName = nameConverter.Validate(columnInfo.ColumnName, ValidateOptions.Default);
                    // The value is formatted even when it is NULL, but then only IS NULL is
                    // written, because "= NULL" would never match.
                    whereStatement.Append(validatedName + (value.IsNull() ? " IS NULL" : " = " + convertedValue) + " AND ");
                }
                // Drops the trailing " AND " (five characters) of the last column before the group
                // separator is added.
                whereStatement.Remove(whereStatement.Length - 5, 5).Append(or);
            }
            // Cuts the last separator but keeps its first character, the closing parenthesis. With
            // no rows an ArgumentException is thrown.
            if (whereStatement.Length == "WHERE (".Length)
                throw new ArgumentException("At least one row is required.", nameof(rows));
            return whereStatement.ToString(0, whereStatement.Length - or.Length + 1);
        }

        /// <summary>
        /// Creates #tmpTable with one column definition per schema row, fills it with the regular
        /// INSERT body, then selects from it and drops it. Only the DROP gets the FinishStatement
        /// terminator here.
        /// </summary>
        public string ScriptAsInsertTmpTable(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            var builder = new StringBuilder();
            var dbColumnTypeProvider = providerTypesMap;
            foreach (var schemaColumnRow in schemaColumns)
            {
                var columnName = nameConverter.Validate((string) schemaColumnRow[SchemaTableColumn.ColumnName], ValidateOptions.Default);
                var providerType = dbColumnTypeProvider.TypeToColumnType(schemaColumnRow);
                // Every definition is prefixed with a comma, a line break and an indent. Starting
                // the string at index 1 later drops only the first comma, so the first definition
                // still begins on its own line.
                builder.Append(',').AppendLine().Append("    ").Append(columnName + " " + providerType.GetTypeString());
            }
            builder.Append(')');
            var result = ScriptAsInsertHeader(schemaColumns, new StringBuilder()).AppendLine();
            result.Append("CREATE TABLE #tmpTable (");
            result.AppendLine(builder.ToString(1, builder.Length - 1)).AppendLine();
            result.AppendLine(ScriptAsInsertBody(schemaColumns, rows, "#tmpTable"));
            result.Append("SELECT * FROM #tmpTable");
            result.AppendLine().AppendLine();
            result.Append("DROP TABLE #tmpTable");
            return result.Append(FinishStatement()).ToString();
        }

        protected virtual StringBuilder ScriptAsInsertHeader(DataRow[] schemaColumns, StringBuilder builder)
        {
            return builder;
        }

        /// <summary>
        /// Rows are written as "(v1, v2)" lines. A comma follows each row until the
        /// InsertStatementRowsCount-th row of a statement, which gets the terminator, a line break
        /// and a new INSERT prefix. With no columns, the Aggregate calls throw
        /// InvalidOperationException.
        /// </summary>
        protected virtual string ScriptAsInsertBody(DataRow[] schemaColumns, IEnumerable<object[]> rows, string table = null)
        {
            var commandTarget = "INSERT INTO " + (table ?? GetTableName(schemaColumns[0])) + " (" +
                ColumnNames(schemaColumns) + ") VALUES";
            var builder = new StringBuilder(commandTarget);
            var counter = 1;
            // counter holds the 1-based number of the row being written, so the first row ends a
            // statement only when the batch size is 1.
            bool isStatementEnd = InsertStatementRowsCount == 1;
            foreach (var value in rows)
            {
                var index = 0;
                // Select is lazy and is enumerated once by Aggregate, so index restarts at 0 for
                // each row and walks the row values in column order. DateTime casting is turned
                // off for inserted values.
                var valuesEnumeration = schemaColumns.Select(s => dmlGenerator.FormatValue(dmlParameters, GetDmlColumnInfo(s, false), value[index++]));
                builder.AppendLine().Append('(').Append(valuesEnumeration.Aggregate((s, next) => s + ", " + next)).Append(')');
                if (isStatementEnd)
                {
                    builder.Append(FinishStatement()).AppendLine();
                    builder.Append(commandTarget);
                }
                else
                    builder.Append(',');

                // After row n, counter is n + 1. For example, with a batch size of 3, rows 3 and 6
                // end their statements because the check sees 3 and 6 just before those rows.
                isStatementEnd = (++counter % InsertStatementRowsCount) == 0;
            }
            // When the last row closed a statement, a dangling new-line plus INSERT prefix follows
            // it and is trimmed off. For example, with a batch size of 2 and 4 rows, the prefix
            // after row 4 is removed. With no rows, there is nothing to insert.
            if (counter == 1)
                return string.Empty;
            if (--counter % InsertStatementRowsCount == 0)
            {
                var removeLatestValues = commandTarget.Length + Environment.NewLine.Length;
                return builder.Remove(builder.Length - removeLatestValues, removeLatestValues).ToString();
            }
            // Otherwise the trailing comma after the final row is replaced by the terminator.
            return builder.Replace(",", FinishStatement(), builder.Length - 1, 1).ToString();
        }

        /// <summary>
        /// Writes one INSERT whose rows are each on their own line, separated by commas. With no
        /// rows, the prefix is followed straight by the terminator.
        /// </summary>
        protected virtual StringBuilder ScriptAsBulkInsertBody(DataRow[] schemaColumns, IEnumerable<object[]> rows, StringBuilder builder)
        {
            builder.Append("INSERT INTO " + GetTableName(schemaColumns[0]) + "(" + ColumnNames(schemaColumns) + ") VALUES");
            // rows is enumerated once by Count and again by each ElementAt, so it must yield the
            // same rows every time.
            for (var i = 0; i < rows.Count(); i++)
            {
                FormatAsValues(builder.AppendLine(i != 0 ? "," : string.Empty), schemaColumns, rows.ElementAt(i));
            }
            return builder.Append(FinishStatement());
        }

        protected virtual StringBuilder ScriptAsUpdateHeader(DataRow[] schemaColumns, StringBuilder builder)
        {
            return builder;
        }

        /// <summary>
        /// Writes one UPDATE per row, each followed directly by FinishStatement. No line break is
        /// added between statements.
        /// </summary>
        protected virtual StringBuilder ScriptAsUpdateBody(DataRow[] schemaColumns, IEnumerable<object[]> rows,
            IEnumerable<int> unselectedKeyColumns, StringBuilder builder)
        {
            foreach (var row in rows)
            {
                FormatAsUpdate(builder, schemaColumns, row, unselectedKeyColumns);
                builder.Append(FinishStatement());
            }
            return builder;
        }

        protected virtual string FinishStatement()
        {
            return String.Empty;
        }

        /// <summary>
        /// A null or empty BaseTableName falls back to "Table", and the result is passed through
        /// the name converter.
        /// </summary>
        protected virtual string GetTableName(DataRow columnSchemaRow)
        {
            var tableName = columnSchemaRow[SchemaTableColumn.BaseTableName] as string;
            tableName = nameConverter.Validate(!String.IsNullOrEmpty(tableName) ? tableName : "Table", ValidateOptions.Default);
            return tableName;
        }

        /// <summary>
        /// Describes one column for FormatValue. When castDatetime is true, date, time and offset
        /// columns carry the "castdate" extended property. WHERE filters use the default true,
        /// while INSERT and UPDATE SET values pass false.
        /// </summary>
        private DmlColumnInfo GetDmlColumnInfo(DataRow schemaRow, bool castDatetime = true)
        {
            var descriptor = new DmlColumnInfo();
            var columnName = (string)schemaRow[SchemaTableColumn.ColumnName];
            descriptor.ColumnName = columnName;
            var type = providerTypesMap.TypeToColumnType(schemaRow);
            descriptor.ColumnType = type.Name;
            // Scans every row of the schema table that holds this column. When more than one row
            // matches, the last match sets ConvertType.
            foreach (DataRow typesRow in schemaRow.Table.Rows)
            {
                if (typesRow[SchemaTableColumn.ColumnName] == columnName)
                    descriptor.ConvertType = providerTypesMap.GetColumnTypeName(typesRow);
            }
            if (castDatetime && (type.IsDateTime || type.IsDateTimeOffset))
                descriptor.ExtendedProperties.Add("castdate", true);
            return descriptor;
        }

        /// <summary>
        /// Validated column names joined by ", ". Aggregate throws on an empty array.
        /// </summary>
        string ColumnNames(DataRow[] columnSchema)
        { 
            return columnSchema.Select(s => nameConverter.Validate(s[SchemaTableColumn.ColumnName].ToString(), ValidateOptions.Default)).Aggregate((name, nextName) => name + ", " + nextName);
        }

        private StringBuilder FormatAsValues(StringBuilder builder, DataRow[] schemaColumns, object[] row)
        {
            var values = new StringBuilder();
            for (var i = 0; i < schemaColumns.Length; i++)
            {
                var schemaColumnRow = schemaColumns[i];
                var columnInfo = GetDmlColumnInfo(schemaColumnRow, false);
                var convertedValue = dmlGenerator.FormatValue(dmlParameters, columnInfo, row[i]);
                var comma = i > 0 ? ", " : string.Empty;
                values.Append(comma + convertedValue);
            }
            builder.Append(string.Format("({0})", values));
            return builder;
        }

        /// <summary>
        /// Builds the SET list from columns whose index is not in unselectedKeyColumns. Key or
        /// identity columns go into the WHERE clause whether or not they are in SET. With no key or
        /// identity column, the statement has no WHERE clause.
        /// </summary>
        private StringBuilder FormatAsUpdate(StringBuilder builder, DataRow[] schemaColumns, object[] row, IEnumerable<int> unselectedKeyColumns )
        {
            var values = new StringBuilder();
            var whereValues = new List<Tuple<DataRow, object>>();
            for (var i = 0; i < schemaColumns.Length; i++)
            {
                var schemaColumnRow = schemaColumns[i];
                var value = row[i];
                if (!unselectedKeyColumns.Contains(i))
                {
                    var name = nameConverter.Validate((string)schemaColumnRow[SchemaTableColumn.ColumnName], ValidateOptions.Default);
                    var convertedValue = dmlGenerator.FormatValue(dmlParameters, GetDmlColumnInfo(schemaColumnRow, false), value);
                    var comma = values.Length > 0 ? ", " : string.Empty;
                    values.Append(comma + name + " = " + convertedValue);
                }
                // IsIdentity is read only when the schema table has that column. Otherwise it
                // stays null and is treated as not identity.
                var isKeyColumn = schemaColumnRow[SchemaTableColumn.IsKey];
                object isIdentityColumn = null;
                if (schemaColumnRow.Table.Columns.Contains("IsIdentity"))
                    isIdentityColumn = schemaColumnRow["IsIdentity"];
                // && binds tighter than ||, so a row is used when it is a key or an identity
                // column. Each IsNull check comes before its cast so that a DBNull or missing
                // value is not cast to bool.
                if (!isKeyColumn.IsNull() && (bool) isKeyColumn || !isIdentityColumn.IsNull() && (bool) isIdentityColumn)
                    whereValues.Add(new Tuple<DataRow, object>(schemaColumnRow, value));
            }

            var where = new StringBuilder();
            if (whereValues.Count > 0)
            {
                where.Append(" WHERE");
                for (var i = 0; i < whereValues.Count; i++)
                {
                    var tuple = whereValues[i];
                    var columnSchema = tuple.Item1;
                    var columnValue = tuple.Item2;
                    // Unlike the SET values, WHERE values are formatted with DateTime casting
                    // enabled.
                    var convertedDescriptor = GetDmlColumnInfo(columnSchema);
                    // WHERE column names are passed through Validate, like the SET names.
                    var name = nameConverter.Validate(convertedDescriptor.ColumnName, ValidateOptions.Default);
                    var convertedValue = dmlGenerator.FormatValue(dmlParameters, convertedDescriptor, columnValue);
                    where.Append(" " + name + " = " + convertedValue);
                    if (i < whereValues.Count - 1)
                        where.Append(" AND");
                }
            }
            // For example, SET A = 1, B = 2 with key Id = 5 gives "UPDATE t SET A = 1, B = 2 WHERE
            // Id = 5".
            builder.Append(String.Format("UPDATE {0} SET {1}{2}", GetTableName(schemaColumns[0]), values, where));

            return builder;
        }

        public string ScriptAsBulkInsert(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            return ScriptAsBulkInsertBody(schemaColumns, rows, ScriptAsInsertHeader(schemaColumns, new StringBuilder()).AppendLine()).ToString();
        }
    }
}

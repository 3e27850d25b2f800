/*
 * Builds SQL text from a result grid: INSERT and UPDATE statements per row, a WHERE clause from
 * the selected cells, and a temporary-table script that recreates the selected rows. Every public
 * method takes schema rows, one per column in the same order as the values in each object array,
 * so values[i] is formatted with schemaColumns[i]. Column names are delimited through the name
 * converter, and values are rendered as SQL literals by the DML generator. Both services and the
 * type map are resolved from the IoC container of the subclass's provider. Subclasses supply the
 * provider and may override the header, per-row finishing and table-name hooks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor
{
	public abstract class DataViewScriptGenerator : IDataViewScriptGenerator
	{
		protected ISchemaObjectNameConverter nameConverter;
		protected IDmlGenerator dmlGenerator;

		protected IProviderTypesMap providerTypesMap;

		/// <summary>
		/// Read by the base constructor before any subclass constructor body runs, so
		/// implementations must not depend on subclass fields.
		/// </summary>
		protected abstract Guid ProviderId { get; }

        #region Constructor block

        protected DataViewScriptGenerator()
        {
            IIocContainer container = ServiceManager.GetContainer(ProviderId);
            nameConverter = container.Resolve<ISchemaObjectNameConverter>();
            dmlGenerator = container.Resolve<IDmlGenerator>();
            providerTypesMap = container.Resolve<IProviderTypesMap>();
        }

        #endregion

        #region IScriptGenerator Members

        /// <summary>
        /// The header hook writes into a fresh builder, and the body then appends one statement per
        /// row to that same builder.
        /// </summary>
        public string ScriptAsInsert(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            return ScriptAsInsertBody(schemaColumns, rows, ScriptAsInsertHeader(schemaColumns, new StringBuilder())).ToString();
        }

        public string ScriptAsUpdate(DataRow[] schemaColumns, IEnumerable<object[]> rows, IEnumerable<int> notSelectedKeyColumns)
        {
            return ScriptAsUpdateBody(schemaColumns, rows, notSelectedKeyColumns, ScriptAsUpdateHeader(schemaColumns, new StringBuilder())).ToString();
        }
        /// <summary>
        /// Uses only the first schema column and the first value of each row. Duplicate formatted
        /// values are written once, and nulls become an extra OR clause. For example, values 1, 1,
        /// null, 2 give " WHERE [c] IN(1, 2) OR [c] IS NULL", with the delimiters the converter
        /// adds. When there are no rows, or every value is null, the result is " WHERE [c] IS
        /// NULL".
        /// </summary>
        public string ScriptAsWhereIn(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            DmlColumnInfo colInfo = CreateColumnInfo(schemaColumns[0]);

            bool hasNulls = false;
            StringBuilder builder = new StringBuilder();
            HashSet<string> nonSpecialValues = new HashSet<string>();

            foreach (object[] row in rows)
            {
                if (!row[0].IsNull())
                {
                    string param = dmlGenerator.FormatValue(dmlParameters, colInfo, row[0]);
                    if (!nonSpecialValues.Contains(param))
                    {
                        builder.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1}", builder.Length > 0 ? ", " : string.Empty, param));
                        nonSpecialValues.Add(param);
                    }
                }
                else
                {
                    hasNulls = true;
                }
            }

            string colName = nameConverter.Validate(colInfo.ColumnName, ValidateOptions.AddDelimiters | ValidateOptions.SupportNonLatinSymbols);
            if (builder.Length == 0)
            {
                return string.Format(CultureInfo.InvariantCulture, " WHERE {0} IS NULL", colName);
            }
            string isNullOr = hasNulls ? string.Format(CultureInfo.InvariantCulture, " {0}{1} IS NULL", "OR ", colName) : string.Empty;
            return string.Format(CultureInfo.InvariantCulture, " WHERE {0} IN({1}){2}", colName, builder, isNullOr);
        }
        /// <summary>
        /// Writes one parenthesized group per row, joining column tests with AND and joining the
        /// groups with OR on new lines. Columns a and b with rows (1, 2) and (3, null) give "WHERE
        /// (a = 1 AND b = 2) OR", a new line, then "(a = 3 AND b IS NULL)".
        /// </summary>
        public string ScriptAsWhereAndOr(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            string template = "{0} = {1} AND ";
            string breakSign = string.Format(CultureInfo.InvariantCulture, ") OR{0}(", Environment.NewLine);
            StringBuilder builder = new StringBuilder("WHERE (");

            foreach (object[] values in rows)
            {
                for (int i = 0; i < schemaColumns.Length; ++i)
                {
                    DataRow row = schemaColumns[i];

                    DmlColumnInfo colInfo = CreateColumnInfo(row);
                    object paramValue = (object)values[i];
                    string paramTemplate = dmlGenerator.FormatValue(dmlParameters, colInfo, paramValue);
                    string newKeyName = nameConverter.Validate(colInfo.ColumnName, ValidateOptions.AddDelimiters | ValidateOptions.SupportNonLatinSymbols);
                    // Both templates end in " AND ", which is exactly what the next step strips
                    // from each group.
                    builder.AppendFormat(paramValue.IsNull() ? "{0} IS NULL AND " : template, newKeyName, paramTemplate);
                }
                builder.Remove(builder.Length - " AND ".Length, " AND ".Length).Append(breakSign);
            }

            // Drops the unused ") OR" + newline + "(" tail but keeps its leading ")", which closes
            // the last group. With no rows an ArgumentException is thrown.
            if (builder.Length == "WHERE (".Length)
                throw new ArgumentException("At least one row is required.", nameof(rows));
            return builder.ToString(0, builder.Length - breakSign.Length + 1);

        }

        /// <summary>
        /// Produces a CREATE TABLE for #tmpTable with one column per schema row, then a single
        /// multi-row INSERT, a SELECT of the table and a DROP. Column types come from the provider
        /// type map.
        /// </summary>
        public string ScriptAsInsertTmpTable(DataRow[] schemaColumns, IEnumerable<object[]> rows)
        {
            StringBuilder creationBuilder = new StringBuilder();
            StringBuilder rowsBuilder = new StringBuilder();

            IProviderTypesMap typesMapper = providerTypesMap;
            string columnCreationTemplate = "{0} {1}";
            foreach (DataRow row in schemaColumns)
            {
                string colName = (string)row[SchemaTableColumn.ColumnName];
                IDbColumnType columnType = typesMapper.TypeToColumnType(row);
                string columnCreation = string.Format(columnCreationTemplate, nameConverter.Validate(colName, ValidateOptions.AddDelimiters | ValidateOptions.SupportNonLatinSymbols), columnType.GetTypeString());
                // Each column definition is preceded by a comma and a new line, and the leading
                // comma is skipped when the script is assembled.
                creationBuilder.Append(',').AppendLine().Append("    ").Append(columnCreation);
            }
            creationBuilder.Append(')');

            foreach (object[] values in rows)
            {
                rowsBuilder.Append('(');
                int i = 0;
                foreach (DataRow row in schemaColumns)
                {
                    DmlColumnInfo colInfo = CreateColumnInfo(row);
                    string colName = colInfo.ColumnName;
                    string colValue = dmlGenerator.FormatValue(dmlParameters, colInfo, values[i++]);
                    rowsBuilder.Append(colValue).Append(',');
                }
                // Turns the trailing "v1,v2," into "v1,v2)," so that every row ends with a comma,
                // with the line break after it.
                rowsBuilder.Insert(rowsBuilder.Length - 1, ')').AppendLine();
            }

            StringBuilder scriptBuilder = new StringBuilder("CREATE TABLE #tmpTable (");
            scriptBuilder.Append(creationBuilder.ToString(1, creationBuilder.Length - 1));
            scriptBuilder.AppendLine().AppendLine();
            scriptBuilder.Append("INSERT #tmpTable VALUES").AppendLine();
            // Cuts the final line break and the comma before it, so two rows end as "(1,2)," then
            // "(3,4)". With no rows the builder is empty, this length is negative and ToString
            // throws.
            scriptBuilder.Append(rowsBuilder.ToString(0, rowsBuilder.Length - Environment.NewLine.Length - 1));
            scriptBuilder.AppendLine().AppendLine();
            scriptBuilder.Append("SELECT * FROM #tmpTable");
            scriptBuilder.AppendLine().AppendLine();
            scriptBuilder.Append("DROP TABLE #tmpTable");

            return scriptBuilder.ToString();
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Default hook that adds nothing. The builder it returns is passed on to the body.
        /// </summary>
        protected virtual StringBuilder ScriptAsInsertHeader(DataRow[] schemaColumns, StringBuilder builder)
        {
            return builder;
        }
        /// <summary>
        /// The delimited column list is built once and reused for every row's INSERT.
        /// </summary>
        protected virtual StringBuilder ScriptAsInsertBody(DataRow[] schemaColumns, IEnumerable<object[]> rows, StringBuilder builder)
        {
            string schemaColNames = GetConvertedColNames(schemaColumns);
            foreach (object[] values in rows)
            {
                ScriptAsInsertBodyPerRow(builder, schemaColNames, schemaColumns, values);
                FinishStatement(builder);
            }
            return builder;
        }
        protected virtual StringBuilder ScriptAsUpdateHeader(DataRow[] schemaColumns, StringBuilder builder)
        {
            return builder;
        }
        protected virtual StringBuilder ScriptAsUpdateBody(DataRow[] schemaColumns, IEnumerable<object[]> rows, IEnumerable<int> notSelectedKeyColumns, StringBuilder builder)
        {
            foreach (object[] values in rows)
            {
                ScriptAsUpdateBodyPerRow(builder, schemaColumns, values, notSelectedKeyColumns);
                FinishStatement(builder);
            }
            return builder;
        }

        /// <summary>
        /// Called after each generated statement. The default adds no separator, so statements
        /// follow each other directly.
        /// </summary>
        protected virtual StringBuilder FinishStatement(StringBuilder builder)
        {
            return builder;
        }

        /// <summary>
        /// Takes the base table name of the given schema row. It falls back to "Table" when that
        /// name is null, empty or not a string, such as DBNull.
        /// </summary>
        protected virtual string GetTableName(DataRow columnSchemaRow)
        {
            string tableName = columnSchemaRow[SchemaTableColumn.BaseTableName] as string;
            tableName = nameConverter.Validate(!String.IsNullOrEmpty(tableName) ? tableName : "Table", ValidateOptions.AddDelimiters | ValidateOptions.SupportNonLatinSymbols);
            return tableName;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Static, so one empty parameter set is shared by all instances and providers.
        /// </summary>
        private static DmlParameters dmlParameters = new DmlParameters(string.Empty);

        /// <summary>
        /// castDateTime adds a "castdate" extended property for date-time and date-time-offset
        /// columns. The WHERE paths keep the default of true, while the INSERT values and the
        /// UPDATE SET values pass false.
        /// </summary>
        DmlColumnInfo CreateColumnInfo(DataRow row, bool castDateTime = true)
        {
            DmlColumnInfo colInfo = new DmlColumnInfo();

            string colName = (string)row[SchemaTableColumn.ColumnName];
            colInfo.ColumnName = colName;

            IDbColumnType colType = providerTypesMap.TypeToColumnType(row);
            colInfo.ColumnType = colType.Name;

            // Finds the schema row again in its own table by column name, with quotes doubled so
            // that a name such as O'Brien stays a valid filter literal. If several rows share the
            // name, First takes the earliest of them.
            string param = string.Format(CultureInfo.InvariantCulture, "{0} = '{1}'", SchemaTableColumn.ColumnName, colName.Replace("'", "''"));
            colInfo.ConvertType = providerTypesMap.GetColumnTypeName(row.Table.Select(param).First(), null);

            if (castDateTime)
            {
                if (colType.IsDateTime || colType.IsDateTimeOffset)
                {
                    colInfo.ExtendedProperties.Add("castdate", (object)true);
                }
            }
            return colInfo;
        }

        private string GetConvertedColNames(DataRow[] schemaColumns)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < schemaColumns.Length; ++i)
            {
                // Names are joined with ", ", so [a], [b] becomes "[a], [b]".
                string schemaColName = (string)schemaColumns[i][SchemaTableColumn.ColumnName];
                schemaColName = nameConverter.Validate(schemaColName, ValidateOptions.AddDelimiters | ValidateOptions.SupportNonLatinSymbols);

                string insertColName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", i > 0 ? ", " : string.Empty, schemaColName);
                builder.Append(insertColName);
            }
            return builder.ToString();
        }

        private StringBuilder ScriptAsInsertBodyPerRow(StringBuilder builder, string schemaColNames, DataRow[] schemaColumns, object[] values)
        {
            StringBuilder paramBuilder = new StringBuilder();
            for (int i = 0; i < schemaColumns.Length; ++i)
            {
                DataRow row = schemaColumns[i];
                DmlColumnInfo colInfo = CreateColumnInfo(row, false);
                string paramTemplate = dmlGenerator.FormatValue(dmlParameters, colInfo, (object)values[i]);
                paramBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1}", i > 0 ? ", " : string.Empty, paramTemplate));
            }
            // The target table is taken from the first column only.
            string outTableName = GetTableName(schemaColumns[0]);
            builder.Append(string.Format(CultureInfo.InvariantCulture, "INSERT INTO {0}({1}) VALUES({2})", outTableName, schemaColNames, paramBuilder));
            return builder;
        }
        /// <summary>
        /// The SET clause lists every column whose index is not in notSelectedKeyColumns. The WHERE
        /// clause matches on every key or identity column, whether or not it was excluded from SET.
        /// </summary>
        private StringBuilder ScriptAsUpdateBodyPerRow(StringBuilder builder, DataRow[] schemaColumns, object[] values, IEnumerable<int> notSelectedKeyColumns)
        {
            StringBuilder setBuilder = new StringBuilder();
            for (int i = 0; i < schemaColumns.Length; ++i)
            {
                if (!notSelectedKeyColumns.Contains(i))
                {
                    DataRow row = schemaColumns[i];
                    object paramValue = values[i];
                    string newKeyName = nameConverter.Validate((string)row[SchemaTableColumn.ColumnName], ValidateOptions.AddDelimiters | ValidateOptions.SupportNonLatinSymbols);
                    DmlColumnInfo colInfo = CreateColumnInfo(row, false);
                    string paramTemplate = dmlGenerator.FormatValue(dmlParameters, colInfo, paramValue);
                    setBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1} = {2}", setBuilder.Length > 0 ? ", " : string.Empty, newKeyName, paramTemplate));
                }
            }

            // Where builder part
            string whereBuilder = string.Empty;
            // A column counts as a key when IsKey is true. Only if it is not does the code read
            // IsIdentity, which then must exist in the schema table. This query is lazy and is
            // enumerated twice, by Count and by the loop.
            IEnumerable<int> pkColNums = schemaColumns.Where(row =>
            {
                bool isPk = !row[SchemaTableColumn.IsKey].IsNull() && (bool)row[SchemaTableColumn.IsKey];
                if (!isPk)
                    isPk = !row["IsIdentity"].IsNull() && (bool)row["IsIdentity"];
                return isPk;
            }).Select(row => Array.IndexOf(schemaColumns, row));
            if (pkColNums.Count() > 0)
            {
                StringBuilder tmpBuilder = new StringBuilder(" WHERE");
                foreach (int pkColNum in pkColNums)
                {
                    DmlColumnInfo pkColInfo = CreateColumnInfo(schemaColumns[pkColNum]);
                    string newKeyName = nameConverter.Validate(pkColInfo.ColumnName, ValidateOptions.AddDelimiters | ValidateOptions.SupportNonLatinSymbols);
                    object paramValue = values[pkColNum];
                    string paramTemplate = dmlGenerator.FormatValue(dmlParameters, pkColInfo, paramValue);
                    tmpBuilder.Append(string.Format(CultureInfo.InvariantCulture, " {0} = {1} AND", newKeyName, paramTemplate));
                }

                // Drops the last " AND". For example, key id with value 5 and excluded index 0 on
                // (id, name) gives "UPDATE [T] SET [name] = 'x' WHERE [id] = 5".
                whereBuilder = tmpBuilder.ToString(0, tmpBuilder.Length - " AND".Length);
            }

            // When no key or identity column exists, whereBuilder stays empty and the UPDATE has
            // no WHERE clause.
            string outTableName = GetTableName(schemaColumns[0]);

            builder.Append(string.Format(CultureInfo.InvariantCulture, "UPDATE {0} SET {1}{2}", outTableName, setBuilder, whereBuilder));
            return builder;
        }

        #endregion
    }

}

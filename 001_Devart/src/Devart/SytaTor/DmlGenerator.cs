/*
 * Builds INSERT, UPDATE, DELETE (or TRUNCATE TABLE), SELECT and row value-list SQL text from
 * DmlParameters and a list of DmlColumnInfo columns, each of which carries its own list of values.
 * The public string methods reset one shared OutputProvider and run the protected Generate method
 * for the statement. When UseFormatter is set, they then pass the text through the provider's
 * lazily created formatter; the Stream overloads write straight to the stream with no formatting.
 * Each Generate method first validates its input and sets ClauseType, which FormatColumns reads to
 * decide whether a full select list collapses to an asterisk. Subclasses can change the dialect
 * through the virtual keyword properties and the FormatColumn and FormatValue overrides.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.TextEditor.Interfaces;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor
{
    #region Base Generator
    public abstract class DmlGenerator : IDmlGenerator
    {
        #region Generate SQL

        /// <summary>
        /// Initialize clears the shared buffer, so any text left by an earlier call on this
        /// instance is discarded; calls on one instance must not overlap.
        /// </summary>
        public string GenerateInsert(DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            output.Initialize();
            GenerateInsert(output, dmlParams, dmlValues);
            if (dmlParams.UseFormatter)
                return Formatter.FormatText(output.ToString());
            return output.ToString();
        }

        /// <summary>
        /// Writes the statement through an auto-flushing StreamWriter on the caller's stream,
        /// applies no formatting and returns nothing.
        /// </summary>
        public void GenerateInsert(Stream stream, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            output.Initialize(stream);
            GenerateInsert(output, dmlParams, dmlValues);
        }

        public string GenerateDelete(DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            output.Initialize();
            GenerateDelete(output, dmlParams, dmlValues);
            if (dmlParams.UseFormatter)
                return Formatter.FormatText(output.ToString());
            return output.ToString();
        }

        public void GenerateDelete(Stream stream, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            output.Initialize(stream);
            GenerateDelete(output, dmlParams, dmlValues);
        }

        /// <summary>
        /// The base generator supports no REPLACE statement, so only an override can produce one.
        /// </summary>
        public virtual string GenerateReplace(DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            throw new NotSupportedException();
        }

        public virtual string GenerateUpdate(DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            output.Initialize();
            GenerateUpdate(output, dmlParams, dmlValues);
            if (dmlParams.UseFormatter)
                return Formatter.FormatText(output.ToString());
            return output.ToString();
        }

        public void GenerateUpdate(Stream stream, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            output.Initialize(stream);
            GenerateUpdate(output, dmlParams, dmlValues);
        }

        public string GenerateSelect(DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            output.Initialize();
            GenerateSelect(output, dmlParams, dmlValues);
            if (dmlParams.UseFormatter)
                return Formatter.FormatText(output.ToString());
            return output.ToString();
        }

        public void GenerateSelect(Stream stream, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            output.Initialize(stream);
            GenerateSelect(output, dmlParams, dmlValues);
        }

        public string GenerateValuesList(DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            StringBuilder builder = new StringBuilder();
            GenerateValuesList(dmlParams, dmlValues, builder);
            return builder.ToString();
        }

        /// <summary>
        /// Writes rows in row-major order, one bracketed tuple per row, into the caller's builder
        /// through a private OutputProvider, so the shared buffer is untouched and no formatter
        /// runs. For columns a [1, 2] and b [3, 4] the result is "(1, 3), " then a line break, then
        /// "(2, 4)".
        /// </summary>
        public virtual void GenerateValuesList(DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues, StringBuilder builder)
        {
            ValidateValues(dmlValues);
            OutputProvider _output = new OutputProvider();
            _output.Initialize(builder);
            // The row count comes from the first column, so every column needs at least that many
            // values or indexing dmlColumn.Values fails.
            int rowCount = dmlValues[0].Values.Count;
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                if (rowIndex > 0)
                {
                    _output.Write(dmlColumnSeparator);
                    _output.WriteLine();
                }
                _output.Write(LeftBracket);
                for (int colIndex = 0; colIndex < dmlValues.Count; colIndex++)
                {
                    DmlColumnInfo dmlColumn = dmlValues[colIndex];
                    if (colIndex > 0)
                        _output.Write(dmlColumnSeparator);
                    FormatValue(_output, dmlParams, dmlColumn, dmlColumn.Values[rowIndex]);
                }
                _output.Write(RightBracket);
            }
        }

        #endregion

        #region Format Text

        /// <summary>
        /// Renders a single value on its own through the shared buffer, which resets whatever a
        /// previous call left there.
        /// </summary>
        public string FormatValue(DmlParameters dmlParams, DmlColumnInfo dmlColumn, object value)
        {
            output.Initialize();
            FormatValue(output, dmlParams, dmlColumn, value);
            return output.ToString();
        }

        #endregion

        #region Declaration

        /// <summary>
        /// Reused by every string and Stream overload; each call initializes it again.
        /// </summary>
        private OutputProvider output;
        private ICodeFormatter formatter;

        /// <summary>
        /// Set by each Generate method before its columns are formatted; FormatColumns applies its
        /// select-all shortcut only while this is Select.
        /// </summary>
        private ClauseType clauseType;
        protected ClauseType ClauseType
        {
            get { return clauseType; }
            set { clauseType = value; }
        }

        private static string dmlColumnSeparator = ", ";
        private static string asteriskWildcardFormat = "*";

        protected virtual string InsertFormat { get { return "INSERT INTO "; } }
        protected virtual string DeleteFormat { get { return "DELETE FROM "; } }
        protected virtual string SelectFormat { get { return "SELECT "; } }
        protected virtual string ValuesFormat { get { return " VALUES\r\n"; } } 
        protected virtual string FromFormat { get { return " FROM {0}"; } }

        private string wherePart = " WHERE ";
        private string orderByPart = " ORDER BY {0}";

        private string updatePart = "UPDATE ";
        private string setPart = " SET ";
        
        private string truncatePart = "TRUNCATE TABLE ";

        private string inPart = " IN";
        private string equalPart = " = ";
        private string andPart = " AND ";
        private string orPart = " OR ";
        private string isNullPart = " IS NULL";
        protected static string LeftBracket = "(";
        protected static string RightBracket = ")";
        protected static string RoundFormat = "ROUND({0}, {1})";

        #endregion

        #region Properties

        /// <summary>
        /// Built on first use: the database provider service is looked up by this generator's
        /// provider Guid and its "Factory" object is created. The formatter then comes from that
        /// factory's language service. Assigning a formatter skips the lookup.
        /// </summary>
        public ICodeFormatter Formatter
        {
            get
            {
                if (formatter == null)
                {
                    IDatabaseProviderObjectFactory factory =
                        ServiceManager.GetService<IDatabaseProviderService>()[provider].CreateObject("Factory") as IDatabaseProviderObjectFactory;
                    formatter = (ServiceManager.Languages.GetLanguageService(factory.LanguageServiceId) as
                        IDbLanguageService).CreateFormatter();
                }
                return formatter;
            }
            set { formatter = value; }
        }

        private IOptionGroup options;
        public virtual IOptionGroup Options
        {
            get { return options; }
            set { options = value; }
        }

        private Guid provider;
        public virtual Guid Provider
        {
            get { return provider; }
        }

        #endregion
        #region Construction

        /// <summary>
        /// The provider Guid is fixed for the life of the instance and decides which formatter is
        /// used; the shared output buffer is created here.
        /// </summary>
        protected DmlGenerator(Guid provider)
        {
            this.provider = provider;
            this.output = new OutputProvider();
        }

        #endregion
        #region Generate

        /// <summary>
        /// Produces "INSERT INTO name(columns) VALUES", a line break, and one bracketed list
        /// holding every value of every column, taken column by column. For columns a [1] and b [2]
        /// with ObjectColumnsCount 2, the text is "INSERT INTO t(a, b) VALUES", a line break, then
        /// "(1, 2)".
        /// </summary>
        protected virtual void GenerateInsert(OutputProvider output, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            ValidateDmlParams(dmlParams);

            ClauseType = ClauseType.Insert;

            output.Write(InsertFormat);
            output.Write(dmlParams.ObjectFullName);
            // An ObjectColumnsCount of -1 leaves out the bracketed column list, giving "INSERT
            // INTO t VALUES ...".
            if (dmlParams.ObjectColumnsCount != -1) 
            {
                output.Write(LeftBracket);
                output.Write(FormatColumns(dmlValues, dmlParams.ObjectColumnsCount));
                output.Write(RightBracket);
            }

            bool hasNulls = false;

            // A non-empty CustomValuesClause is written verbatim after VALUES. Otherwise the
            // VALUES part is written only if some column has at least one value, and a bare
            // "INSERT INTO name" is left when none does.
            if (string.IsNullOrEmpty(dmlParams.CustomValuesClause))
            {
                if (IsDmlValueApplicable(dmlValues))
                {
                    output.Write(ValuesFormat);
                    output.Write(LeftBracket);
                    // Begin and EndFormatValues mark the run of values that the OutputProvider may
                    // wrap onto new lines; the finally block ends the run even if formatting a
                    // value throws.
                    output.BeginFormatValues();
                    try
                    {
                        FormatValues(output, dmlParams, dmlValues, false, ref hasNulls);
                    }
                    finally
                    {
                        output.EndFormatValues();
                    }
                    output.Write(RightBracket);
                }
            }
            else
            {
                output.Write(ValuesFormat);
                output.Write(dmlParams.CustomValuesClause);
            }
        }

        /// <summary>
        /// Writes "UPDATE name SET" with "column = value" for each non-conditional column, then a
        /// WHERE built from the conditional ones. For a [1], b [2] and conditional id [5], the text
        /// is "UPDATE t SET a = 1, b = 2 WHERE id = 5".
        /// </summary>
        protected virtual void GenerateUpdate(OutputProvider output, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            ValidateDmlParams(dmlParams);

            ValidateValues(dmlValues);

            ClauseType = ClauseType.Update;

            // When no column has any value, nothing at all is written and the result is empty.
            if (!IsDmlValueApplicable(dmlValues))
                return; 

            output.Write(updatePart);
            output.Write(dmlParams.ObjectFullName);
            output.Write(setPart);

            bool writeSeparator = false;

            output.BeginFormatValues();
            try
            {
                foreach (DmlColumnInfo dmlColumn in dmlValues)
                {
                    // The separator is written only before the next non-conditional column, so a
                    // conditional column skipped in SET leaves no stray comma.
                    if (writeSeparator && !dmlColumn.IsConditional)
                    {
                        output.Write(dmlColumnSeparator);
                        writeSeparator = false;
                    }
                    // A lone column is assigned even if it is conditional, so it appears in both
                    // SET and WHERE, as in "SET id = 5 WHERE id = 5".
                    if (!dmlColumn.IsConditional || dmlValues.Count == 1)
                    {
                        for (int rowIndex = 0; rowIndex < dmlColumn.Values.Count; rowIndex++)
                        {
                            // Each assignment is one wrap unit for the OutputProvider. A null
                            // value here goes to FormatValue and is not turned into IS NULL.
                            output.BeginFormatValue();
                            try
                            {
                                FormatValueAssignment(output, dmlParams, dmlColumn, dmlColumn.Values[rowIndex]);
                            }
                            finally
                            {
                                output.EndFormatValue();
                            }
                        }
                        writeSeparator = true;
                    }
                }
            }
            finally
            {
                output.EndFormatValues();
            }

            GenerateWhere(output, dmlParams, dmlValues);

        }

        /// <summary>
        /// With no columns, the whole table is cleared by TRUNCATE TABLE instead of DELETE;
        /// otherwise DELETE FROM is followed by the generated WHERE.
        /// </summary>
        protected virtual void GenerateDelete(OutputProvider output, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            ValidateDmlParams(dmlParams);

            ClauseType = ClauseType.Delete;

            //if no where
            if ((dmlValues == null) || (dmlValues.Count == 0))
            {
                output.Write(truncatePart);
                output.Write(dmlParams.ObjectFullName);
                return;
            }

            // If no column is conditional, GenerateWhere writes nothing and the statement deletes
            // every row.
            output.Write(DeleteFormat);
            output.Write(dmlParams.ObjectFullName);

            GenerateWhere(output, dmlParams, dmlValues);
        }

        /// <summary>
        /// Writes "SELECT columns FROM name", then either the custom WHERE text or a generated one,
        /// then ORDER BY for the orderable columns. Validation rejects an empty column list before
        /// any text is written.
        /// </summary>
        protected virtual void GenerateSelect(OutputProvider output, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            ValidateDmlParams(dmlParams);

            ValidateValues(dmlValues);

            ClauseType = ClauseType.Select;

            string objName = dmlParams.ObjectFullName;

            output.Write(SelectFormat);
            output.Write(FormatColumns(dmlValues, dmlParams.ObjectColumnsCount));

            output.Write(String.Format(FromFormat, objName));

            // A non-empty CustomWhereClause is written verbatim, and no conditional column is used
            // for the WHERE.
            if (!string.IsNullOrEmpty(dmlParams.CustomWhereClause))
            {
                output.Write(wherePart);
                output.Write(dmlParams.CustomWhereClause);
            }
            else
            {
                GenerateWhere(output, dmlParams, dmlValues);
            }

            // GenerateOrderBy sets ClauseType to OrderBy, so it must run after FormatColumns,
            // which checks for Select.
            string orderBy = this.GenerateOrderBy(dmlValues);
            if (!string.IsNullOrEmpty(orderBy))
                output.Write(orderBy);
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Decides which columns GetColumnList treats as duplicates; the base relies on
        /// DmlColumnInfo.Equals.
        /// </summary>
        protected virtual bool ColumnInfoEquals(DmlColumnInfo lhsColumnInfo, DmlColumnInfo rhsColumnInfo)
        {
            return lhsColumnInfo.Equals(rhsColumnInfo);
        }

        /// <summary>
        /// Returns an empty string for no columns and an asterisk when objectColumnsCount is -1.
        /// Otherwise it returns a comma-separated list of distinct selectable columns, using
        /// Expression for expression columns and FormatColumn for the rest.
        /// </summary>
        protected string FormatColumns(IList<DmlColumnInfo> dmlColumns, int objectColumnsCount)
        {
            if (dmlColumns.Count == 0)
                return string.Empty;
            if (objectColumnsCount == -1)
                return asteriskWildcardFormat;
            StringBuilder columnBuilder = new StringBuilder(256);
            List<DmlColumnInfo> QueriedColumns = GetColumnList(dmlColumns);
            // A select naming exactly as many distinct columns as the object has also collapses
            // to the asterisk.
            if ((ClauseType == Devart.SytaTor.ClauseType.Select) && (QueriedColumns.Count > 0) &&
                          (QueriedColumns.Count == objectColumnsCount))
                return asteriskWildcardFormat;
            // Reached only when the asterisk shortcut did not apply. For example, a SELECT over a
            // 3-column object that names a and b yields "a, b", while naming a, b and c yields
            // "*".
            foreach (DmlColumnInfo dmlColumn in QueriedColumns)
            {
                if (columnBuilder.Length > 0)
                    columnBuilder.Append(dmlColumnSeparator);
                if (dmlColumn.IsExpression)
                    columnBuilder.Append(dmlColumn.Expression);
                else
                    columnBuilder.Append(FormatColumn(dmlColumn));
            }
            return columnBuilder.ToString();
        }

        /// <summary>
        /// Keeps only IsSelectable columns and drops any later column that ColumnInfoEquals matches
        /// to one already kept, preserving the order in which columns were first seen.
        /// </summary>
        protected List<DmlColumnInfo> GetColumnList(IList<DmlColumnInfo> dmlColumns)
        {
            List<DmlColumnInfo> columnList = new List<DmlColumnInfo>(dmlColumns.Count);
            foreach (DmlColumnInfo dmlColumn in dmlColumns)
            {
                if (dmlColumn.IsSelectable && !columnList.Exists(delegate(DmlColumnInfo columnInfo)
                    {
                        return ColumnInfoEquals(columnInfo, dmlColumn);
                    }))
                    columnList.Add(dmlColumn);
            }
            return columnList;
        }

        /// <summary>
        /// Writes every value of every column, column by column and then row by row, separated by
        /// ", ", with each value wrapped in a Begin/EndFormatValue unit. With skipNulls, values
        /// that MiscUtils.IsNull accepts are left out and reported through hasNulls instead. The
        /// separator is written only between values actually emitted.
        /// </summary>
        protected void FormatValues(OutputProvider output, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues, bool skipNulls, ref bool hasNulls)
        {
            bool writeSeparator = false;
            foreach (DmlColumnInfo dmlColumn in dmlValues)
            {
                for (int rowIndex = 0; rowIndex < dmlColumn.Values.Count; rowIndex++)
                {
                    object value = dmlColumn.Values[rowIndex];
                    if (skipNulls && MiscUtils.IsNull(value))
                    {
                        hasNulls = true;
                        continue;
                    }
                    if (writeSeparator)
                        output.Write(dmlColumnSeparator);
                    output.BeginFormatValue();
                    try
                    {
                        FormatValue(output, dmlParams, dmlColumn, value);
                    }
                    finally
                    {
                        output.EndFormatValue();
                    }
                    writeSeparator = true;
                }
            }
        }

        /// <summary>
        /// The base writes the column name as stored; an override can change how names are written.
        /// </summary>
        protected virtual string FormatColumn(DmlColumnInfo dmlColumn)
        {
            return dmlColumn.ColumnName;
        }

        /// <summary>
        /// The base writes value.ToString() with no quoting or escaping; overrides decide how
        /// literals appear in each dialect.
        /// </summary>
        protected virtual void FormatValue(OutputProvider output, DmlParameters dmlParams, DmlColumnInfo dmlColumn, object value)
        {
            output.Write(value.ToString());
        }

        /// <summary>
        /// With skipColumnName, only the value is written. Otherwise a value that MiscUtils.IsNull
        /// accepts becomes "column IS NULL" and any other value becomes "column = value".
        /// </summary>
        private void FormatValueAssignment(OutputProvider output, DmlParameters dmlParams, DmlColumnInfo dmlColumn, object value, bool skipColumnName)
        {
            if (skipColumnName)
            {
                FormatValue(output, dmlParams, dmlColumn, value);
                return;
            }
            string columnName = dmlColumn.ColumnName;
            if (MiscUtils.IsNull(value))
            {
                output.Write(columnName);
                output.Write(isNullPart);
                return;
            }
            FormatValueAssignment(output, dmlParams, dmlColumn, value);
        }

        /// <summary>
        /// Always writes "column = value", even for null, which is how the SET clause uses it.
        /// </summary>
        private void FormatValueAssignment(OutputProvider output, DmlParameters dmlParams, DmlColumnInfo dmlColumn, object value)
        {
            output.Write(dmlColumn.ColumnName);
            output.Write(equalPart);
            FormatValue(output, dmlParams, dmlColumn, value);
        }

        /// <summary>
        /// Collects conditional columns by ColumnName and writes " WHERE" in one of two shapes; it
        /// writes nothing when no column is conditional.
        /// </summary>
        protected void GenerateWhere(OutputProvider output, DmlParameters dmlParams, IList<DmlColumnInfo> dmlValues)
        {
            if (dmlValues.Count == 0)
                return;

            Dictionary<string, DmlColumnInfo> dmlColumns = new Dictionary<string, DmlColumnInfo>(5);
            foreach (DmlColumnInfo dmlColumn in dmlValues)
            {
                if (dmlColumn.IsConditional)
                {
                    if (!dmlColumns.ContainsKey(dmlColumn.ColumnName))
                    {
                        dmlColumns[dmlColumn.ColumnName] = dmlColumn;
                    }
                    else
                    {
                        // A repeated ColumnName has its values appended to the first column's own
                        // Values list, so the caller's DmlColumnInfo object grows.
                        foreach (object value in dmlColumn.Values)
                        {
                            dmlColumns[dmlColumn.ColumnName].Values.Add(value);
                        }
                    }
                }
            }

            if (dmlColumns.Count == 0)
                return;

            output.Write(wherePart);

            string[] columns = new string[dmlColumns.Keys.Count];
            dmlColumns.Keys.CopyTo(columns, 0);

            // One conditional column with several values becomes an IN list. Values 1, null and 3
            // give "id IN (1, 3) OR id IS NULL", and only nulls give "id IS NULL".
            if ((columns.Length == 1) && (dmlColumns[columns[0]].Values.Count > 1))
            {
                bool hasNulls = false;
                bool hasValue = false;
                List<DmlColumnInfo> list = new List<DmlColumnInfo>(1);
                list.Add(dmlColumns[columns[0]]);
                // The values go into a separate buffer first, so the IN bracket is written only
                // when at least one non-null value exists.
                OutputProvider _output = new OutputProvider(new StringBuilder(1024));
                FormatValues(_output, dmlParams, list, true, ref hasNulls);
                if (_output.Length > 0)
                {
                    hasValue = true;
                    output.Write(columns[0]);
                    output.Write(inPart);
                    output.Write(LeftBracket);
                    output.Write(_output.ToString());
                    output.Write(RightBracket);
                }
                if (hasNulls)
                {
                    if (hasValue)
                        output.Write(orPart);
                    FormatValueAssignment(output, dmlParams, list[0], null, false);
                }
                return;
            }

            // Otherwise each row index becomes one AND-joined group and the rows are OR-joined: a
            // [1, 3] and b [2, 4] give "a = 1 AND b = 2 OR a = 3 AND b = 4". The row count comes
            // from the first key, so every other conditional column needs at least that many
            // values.
            for (int rowIndex = 0; rowIndex < dmlColumns[columns[0]].Values.Count; rowIndex++)
            {
                if (rowIndex > 0)
                    output.Write(orPart);
                for (int colIndex = 0; colIndex < columns.Length; colIndex++)
                {
                    if (colIndex > 0)
                        output.Write(andPart);
                    FormatValueAssignment(output, dmlParams, dmlColumns[columns[colIndex]], dmlColumns[columns[colIndex]].Values[rowIndex], false);
                }
            }
        }

        /// <summary>
        /// Lists each IsOrderable column once by ColumnName and returns " ORDER BY a, b", or an
        /// empty string when no column is orderable.
        /// </summary>
        protected string GenerateOrderBy(IList<DmlColumnInfo> dmlColumns)
        {
            ClauseType = Devart.SytaTor.ClauseType.OrderBy;

            StringBuilder columnBuilder = new StringBuilder(256);

            Dictionary<string, DmlColumnInfo> orderableColumns = new Dictionary<string, DmlColumnInfo>(dmlColumns.Count);

            foreach (DmlColumnInfo dmlColumn in dmlColumns)
            {
                if (dmlColumn.IsOrderable &&
                    !orderableColumns.ContainsKey(dmlColumn.ColumnName))
                {
                    orderableColumns.Add(dmlColumn.ColumnName, dmlColumn);
                }
            }
            foreach (DmlColumnInfo dmlColumn in orderableColumns.Values)
            {
                if (columnBuilder.Length > 0)
                    columnBuilder.Append(dmlColumnSeparator);
                columnBuilder.Append(dmlColumn.ColumnName);
            }
            if (columnBuilder.Length != 0)
                return string.Format(CultureInfo.InvariantCulture, orderByPart, columnBuilder);
            return string.Empty;
        }
        #endregion

        #region Validations
        /// <summary>
        /// Every statement kind requires an object name.
        /// </summary>
        private static void ValidateDmlParams(DmlParameters dmlParams)
        {
            if (string.IsNullOrEmpty(dmlParams.ObjectFullName))
                throw new ArgumentException("Object name is null or empty.");
        }

        private static void ValidateValues(IList<DmlColumnInfo> dmlValues)
        {
            if (dmlValues == null || dmlValues.Count == 0)
                throw new ArgumentException("Argument 'DmlColumnList' cannot be empty.");
        }

        /// <summary>
        /// True when at least one column has a non-null, non-empty Values list; an empty column
        /// list gives false.
        /// </summary>
        private static bool IsDmlValueApplicable(IList<DmlColumnInfo> dmlValues)
        {
            if (dmlValues.Count == 0)
                return false;

            foreach (DmlColumnInfo dmlColumnInfo in dmlValues)
            {
                if ((dmlColumnInfo.Values != null) && (dmlColumnInfo.Values.Count > 0))
                    return true;
            }
            return false;
        }
        #endregion
        
    }
    #endregion
}

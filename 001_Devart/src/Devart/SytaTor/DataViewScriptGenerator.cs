/*
 * Builds SQL text from column schema rows and row value arrays: INSERT, bulk INSERT, UPDATE, two
 * kinds of WHERE filter, and a script that loads rows into a temporary table. Values in each row
 * array are matched to schemaColumns by index, so both must use the same column order. Every value
 * goes through the provider's DML generator with one shared DmlParameters, and every identifier
 * goes through ValidateName. Virtual hooks (headers, FinishStatement, AddTmpTableDrop,
 * GetTableName) let derived classes add text for their dialect around the statements built here.
 */
using System.Text;
using Devart.Shell.Common.Utils;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Shell.Common;
using Devart.Shell.UI;

namespace Devart.SytaTor
{
  public abstract class DataViewScriptGenerator : IDataViewScriptGenerator
  {
    /// <summary>
    /// The name converter, DML generator and type map are resolved once from the provider's
    /// container; the type map also receives serverInformation.
    /// </summary>
    protected DataViewScriptGenerator(IServerInformation serverInformation, Guid providerId, string generateScriptAsOptionsName)
    {
      IIocContainer container = ServiceManager.GetContainer(providerId);
      _nameConverter = container.Resolve<ISchemaObjectNameConverter>();
      _dmlGenerator = container.Resolve<IDmlGenerator>();
      _providerTypesMap = container.Resolve<IProviderTypesMap>(serverInformation);

      _dmlParameters.ServerInformation = serverInformation;
      // Lazy defers the option group lookup until ValidateName or ScriptAsInsertBody first reads
      // it.
      _generateScriptAsOptions = new Lazy<IOptionGroup>(() => ServiceManager.Options.GetOptionGroup(generateScriptAsOptionsName));
    }

    protected DmlParameters DmlParameters
    {
      get { return _dmlParameters; }
    }

    public string ScriptAsInsert(DataRow[] schemaColumns, IEnumerable<object[]> rows)
    {
      // A limit of 1 gives every row its own INSERT INTO ... VALUES statement.
      return ScriptAsInsertCore(schemaColumns, rows, 1); // insertRowsCountLimit = 1
    }

    public string ScriptAsBulkInsert(DataRow[] schemaColumns, IEnumerable<object[]> rows)
    {
      // A limit of 0 writes the INSERT prefix once and lists every row after it, separated by
      // commas.
      return ScriptAsInsertCore(schemaColumns, rows, 0); // insertRowsCountLimit = 0 (no limit)
    }

    public string ScriptAsUpdate(DataRow[] schemaColumns, IEnumerable<object[]> dataRows, IEnumerable<int> unselectedKeyColumns)
    {
      StringBuilder builder = ScriptAsUpdateHeader(schemaColumns, new StringBuilder());

      // The newline is added only when a header was written, so the body is not preceded by a
      // blank line.
      if (builder.Length != 0)
        builder.AppendLine();
      
      return ScriptAsUpdateBody(schemaColumns, dataRows, unselectedKeyColumns, builder).ToString();
    }

    public string ScriptAsWhereIn(DataRow[] schemaColumns, IEnumerable<object[]> rows)
    {
      // Only the first schema column and the first value of each row are used.
      DmlColumnInfo columnInfo = GetColumnInfo(schemaColumns[0], true);

      bool hasNull = false;
      var builder = new StringBuilder();
      // Duplicates are detected on the formatted text. If integers format as plain digits, values
      // 1, 2, 1, null on column id give " WHERE id IN(1, 2) OR id IS NULL".
      var values = new HashSet<string>();
      foreach (object[] values1 in rows)
      {
        if (!MiscUtils.IsNull(values1[0]))
        {
          string formatted = _dmlGenerator.FormatValue(_dmlParameters, columnInfo, values1[0]);
          if (!values.Contains(formatted))
          {
            string separator = (builder.Length > 0 ? ", " : string.Empty);
            builder.Append(separator + formatted);
            values.Add(formatted);
          }
        }
        else
          hasNull = true;
      }

      string name = ValidateName(columnInfo.ColumnName);

      // When no rows were given or every value was null, the filter is only the IS NULL test.
      if (builder.Length == 0)
        return " WHERE " + name + " IS NULL";

      string orNull = (hasNull ? " OR " + name + " IS NULL" : string.Empty);

      return string.Format(" WHERE {0} IN({1}){2}", name, builder, orNull);
    }

    public string ScriptAsWhereAndOr(DataRow[] schemaColumns, IEnumerable<object[]> rows)
    {
      // Each row becomes one parenthesised group of AND tests, and this separator closes one group
      // and opens the next.
      string separator = ") OR" + Environment.NewLine + "(";
      var script = new StringBuilder("WHERE (");

      foreach (object[] valueLicenseToCharge in rows)
      {
        for (int i = 0; i < schemaColumns.Length; i++)
        {
          DataRow columnSchema = schemaColumns[i];
          DmlColumnInfo columnInfo = GetColumnInfo(columnSchema, true);
          object value = valueLicenseToCharge[i];
          string formatted = _dmlGenerator.FormatValue(_dmlParameters, columnInfo, value);
          string name = ValidateName(columnInfo.ColumnName);
          // Null values get IS NULL because an equality test against NULL never matches in SQL.
          script.Append(name + (MiscUtils.IsNull(value) ? " IS NULL" : " = " + formatted) + " AND ");
        }

        // Removes the trailing " AND " (5 characters) before the group separator is appended.
        script.Remove(script.Length - 5, 5).Append(separator);
      }

      // Each row group appended ") OR" + newline + "("; cutting that separator but keeping one
      // character leaves the final ")" closing the group. Example: one row on columns a and b
      // gives "WHERE (a = 1 AND b = 2)". With no rows an ArgumentException is thrown.
      if (script.Length == "WHERE (".Length)
        throw new ArgumentException("At least one row is required.", nameof(rows));
      return script.ToString(0, script.Length - separator.Length + 1);
    }

    public string ScriptAsInsertTmpTable(DataRow[] schemaColumns, IEnumerable<object[]> rows)
    {
      var columnsScript = new StringBuilder();
      foreach (DataRow schemaColumn in schemaColumns)
      {
        string name = ValidateName((string)schemaColumn[SchemaTableColumn.ColumnName]);
        IDbColumnType columnType = _providerTypesMap.TypeToColumnType(schemaColumn);
        // Each column definition is prefixed with a comma, a newline and four spaces.
        columnsScript.Append(',').AppendLine().Append("    ").Append(name + " " + columnType.GetTypeString());
      }
      columnsScript.Append(')');

      var builder = ScriptAsInsertHeader(schemaColumns, new StringBuilder()).AppendLine();

      // The first drop clears any leftover table; a statement terminator follows only when the
      // hook reports that it wrote a drop.
      if (AddTmpTableDrop(true, builder))
        builder.AppendLine(FinishStatement());

      builder.Append("CREATE TABLE #tmpTable (");
      // ToString(1, ...) skips the leading comma, so columns a and b give "CREATE TABLE #tmpTable
      // (" then indented "a type," and "b type)" lines.
      builder.AppendLine(columnsScript.ToString(1, columnsScript.Length - 1)).AppendLine();

      // The rows are inserted in batches of up to 1000 per INSERT statement.
      var insertScript = ScriptAsInsertBody(schemaColumns, rows, 1000, "#tmpTable");
      builder.AppendLine(insertScript);
      builder.Append("SELECT * FROM #tmpTable");
      builder.AppendLine().AppendLine();

      // The return value is ignored here because the FinishStatement appended below ends the
      // script in either case.
      AddTmpTableDrop(false, builder);

      return builder.Append(FinishStatement()).ToString();
    }

    protected virtual StringBuilder ScriptAsInsertHeader(DataRow[] schemaColumns, StringBuilder builder)
    {
      return builder;
    }
    /// <returns>
    /// true if the custom tmp table drop statement was added 
    /// and you should add a finish statement after it
    /// </returns>
    protected virtual bool AddTmpTableDrop(bool ifExists, StringBuilder builder)
    {
      // The base version writes the drop unconditionally and always returns true.
      builder.Append("DROP TABLE" + (ifExists ? " IF EXISTS" : string.Empty) + " #tmpTable");
      return true;
    }
    protected virtual string ScriptAsInsertBody(DataRow[] schemaColumns, IEnumerable<object[]> rows,
      uint insertRowsCountLimit, string table = null)
    {
      // The IncludeColumnNames option defaults to true when it is not set.
      string columnNames = SytaTorUtils.GetOptionValue<bool>(_generateScriptAsOptions.Value, "IncludeColumnNames", true)
        ? " (" + ColumnNames(schemaColumns) + ")"
        : string.Empty;

      string insertInto = "INSERT INTO " + (table ?? GetTableName(schemaColumns[0])) + columnNames + " VALUES";
      // Without a limit, the prefix is written once up front; with a limit, it is written inside
      // the loop.
      StringBuilder builder = (insertRowsCountLimit == 0) ? new StringBuilder(insertInto) : new StringBuilder();

      int i = 0;
      foreach (object[] dataRow in rows)
      {
        // i counts the rows in the current statement and is reset at each new one. With limit 2
        // and three rows, rows 0 and 1 share one statement, and at row 2 i is 2, so the statement
        // is finished and row 2 starts a new one.
        if (insertRowsCountLimit != 0 && (i == 0 || i  % insertRowsCountLimit == 0))
        {
          if (i != 0)
            builder.Append(FinishStatement()).AppendLine();
          builder.Append(insertInto);
          i = 0;
        }
        else if (i != 0)
        {
          builder.Append(',');
        }
        int j = 0;
        // j is captured by the query and advances on each evaluation; Aggregate enumerates the
        // query once, so j walks the row from index 0 in column order.
        IEnumerable<string> columnParamsEnumerator = from DataRow schemaColumn 
          in schemaColumns
          select _dmlGenerator.FormatValue(DmlParameters, GetColumnInfo(schemaColumn), dataRow[j++]);
        builder.AppendLine().Append('(').Append(columnParamsEnumerator
          .Aggregate((string s, string next) => s + ", " + next)).Append(')');
        i++;
      }
      // With no rows, the result is only the terminator, or with no limit the bare INSERT prefix
      // plus the terminator.
      return builder.Append(FinishStatement()).ToString();
    }

    protected virtual StringBuilder ScriptAsUpdateHeader(DataRow[] schemaColumns, StringBuilder builder)
    {
      return builder;
    }
    protected virtual StringBuilder ScriptAsUpdateBody(DataRow[] schemaColumns, IEnumerable<object[]> rows, IEnumerable<int> unselectedKeyColumns, StringBuilder builder)
    {
      // Writes one UPDATE per row, each followed by FinishStatement; the base class adds no
      // newline between them.
      foreach (var dataRow in rows)
      {
        ScriptAsUpdateRowWithWhere(builder, schemaColumns, dataRow, unselectedKeyColumns);
        builder.Append(FinishStatement());
      }
      return builder;
    }
    protected virtual string FinishStatement()
    {
      // The base class adds no terminator; overrides supply the terminator for their dialect.
      return string.Empty;
    }
    protected virtual string GetTableName(DataRow columnSchemaRow)
    {
      // The as cast yields null for DBNull, so a missing base table name falls back to "Table".
      string tableName = columnSchemaRow[SchemaTableColumn.BaseTableName] as string;
      tableName = ValidateName(!string.IsNullOrEmpty(tableName) ? tableName : "Table");
      return tableName;
    }

    private DmlColumnInfo GetColumnInfo(DataRow columnSchemaRow, bool extendedProperties = true)
    {
      var columnInfo = new DmlColumnInfo();
      string columnName = (string) columnSchemaRow[SchemaTableColumn.ColumnName];
      columnInfo.ColumnName = columnName;
      IDbColumnType columnType = _providerTypesMap.TypeToColumnType(columnSchemaRow);
      columnInfo.ColumnType = columnType.Name;
      // ConvertType comes from the schema rows matching this column name; if several match, the
      // last one wins.
      foreach (DataRow schemaRow in columnSchemaRow.Table.Rows)
        if (schemaRow[SchemaTableColumn.ColumnName] == columnName)
          columnInfo.ConvertType = _providerTypesMap.GetColumnTypeName(schemaRow, null);
      // Date and time columns get the "castdate" property only when extendedProperties is true.
      if (extendedProperties)
        if (columnType.IsDateTime || columnType.IsDateTimeOffset)
          columnInfo.ExtendedProperties.Add("castdate", true);
      return columnInfo;
    }

    private string ScriptAsInsertCore(DataRow[] schemaColumns, IEnumerable<object[]> rows, uint insertRowsCountLimit)
    {
      StringBuilder builder = ScriptAsInsertHeader(schemaColumns, new StringBuilder());

      if (builder.Length != 0)
        builder.AppendLine();

      // The table name is resolved here and passed to the body explicitly.
      return builder.Append(ScriptAsInsertBody(schemaColumns, rows, insertRowsCountLimit, GetTableName(schemaColumns[0]))).ToString();
    }

    private string ColumnNames(DataRow[] schemaColumns)
    {
      return schemaColumns.Select((DataRow c) => ValidateName(c[SchemaTableColumn.ColumnName].ToString())).Aggregate((string name, string nextName) => name + ", " + nextName);
    }

    /// <summary>
    /// Indexes in keyColumns are left out of the SET list. Every column whose IsKey or IsIdentity
    /// value is true goes into the WHERE clause, whether or not it is in the SET list. With id
    /// (key) and name, and keyColumns {0}, the output reads "UPDATE T SET name = ... WHERE id =
    /// ...".
    /// </summary>
    private StringBuilder ScriptAsUpdateRowWithWhere(StringBuilder builder, DataRow[] schemaColumns, object[] row, IEnumerable<int> keyColumns)
    {
      var whereBuilder = new StringBuilder();
      var whereClauseList = new List<(DataRow, object)>();
      for (int i = 0; i < schemaColumns.Length; i++)
      {
        var column = schemaColumns[i];
        object value = row[i];
        if (!keyColumns.Contains(i))
        {
          {
            string name = ValidateName((string)column[SchemaTableColumn.ColumnName]);
            // SET values are formatted without the castdate property, while the WHERE values below
            // use the default of true.
            string formatted = _dmlGenerator.FormatValue(_dmlParameters, GetColumnInfo(column, false), value);
            string separator = whereBuilder.Length > 0 ? ", " : string.Empty;
            whereBuilder.Append(separator + name + " = " + formatted);
          }
        }
        {
          {
            object isKey = column[SchemaTableColumn.IsKey];
            object isIdentity = null;
            // IsIdentity is read only when the schema table has that column; otherwise only IsKey
            // decides.
            if (column.Table.Columns.Contains(@"IsIdentity"))
              isIdentity = column[@"IsIdentity"];
            if (!MiscUtils.IsNull(isKey) && (bool) isKey || !MiscUtils.IsNull(isIdentity) && (bool) isIdentity)
              whereClauseList.Add((column, value));
          }
        }
      }
      var whereScript = new StringBuilder();
      // When no key or identity column is found, no WHERE clause is written.
      if (whereClauseList.Count > 0)
      {
        whereScript.Append(@" WHERE");
        for (int i = 0; i < whereClauseList.Count; i++)
        {
          var (key, keyValue) = whereClauseList[i];
          DmlColumnInfo columnInfo = GetColumnInfo(key);
          string name = ValidateName(columnInfo.ColumnName);
          string formatted = _dmlGenerator.FormatValue(_dmlParameters, columnInfo, keyValue);
          whereScript.Append(@" " + name + @" = " + formatted);
          if (i < whereClauseList.Count - 1)
            whereScript.Append(@" AND");
        }
      }
      builder.Append(string.Format(@"UPDATE {0} SET {1}{2}", GetTableName(schemaColumns[0]), whereBuilder, whereScript));
      return builder;
    }

    protected string ValidateName(string name)
    {
      // How a name is quoted or converted depends on the option group and on the provider's name
      // converter.
      return SytaTor.DbObjects.DbObject.ValidateName(name, _generateScriptAsOptions.Value, _nameConverter);
    }

    private readonly ISchemaObjectNameConverter _nameConverter;
    private readonly IDmlGenerator _dmlGenerator;
    private readonly IProviderTypesMap _providerTypesMap;

    private readonly Lazy<IOptionGroup> _generateScriptAsOptions;
    /// <summary>
    /// This single instance is shared by all formatting calls, and the constructor sets its
    /// ServerInformation.
    /// </summary>
    private readonly DmlParameters _dmlParameters = new DmlParameters(string.Empty);
  }
}

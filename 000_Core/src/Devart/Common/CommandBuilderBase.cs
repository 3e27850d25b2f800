using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// The providers' command builder base (SQLiteCommandBuilder derives from it): a DbCommandBuilder
  /// with quote handling through OpeningQuote/ClosingQuote, schema part names, a refresh mode that
  /// decides whether inserted/updated rows are read back, and the identity query appended to an
  /// insert.
  /// </summary>
  internal abstract class CommandBuilderBase : DbCommandBuilder
  {
    /// <summary>The schema part names (catalog, schema, ...) set through SetSchemaPartNames.</summary>
    protected string[] schemaPartNames;

    /// <summary>The schema row cached for the insert statement; dropped when the insert text changes.</summary>
    protected DataRow mOnInsertStatementsSchemaRow;

    private ResultKind refreshMode = ResultKind.Success | ResultKind.Partial;
    private string autoincrColumn;
    private string lastTableName;
    private string lastAutoincrColumnName;
    private int commandTimeout = -1;
    private bool onlyDml;

    protected CommandBuilderBase()
    {
    }

    /// <summary>Which results are read back after a row update: Success for inserts, Partial for updates.</summary>
    public ResultKind RefreshMode
    {
      get { return refreshMode; }
      set { refreshMode = value; }
    }

    /// <summary>
    /// The table that owns the autoincrement column of the current base table (set from the schema
    /// table; the provider's identity query looks its sequence up by this name).
    /// </summary>
    protected string AutoincrColumn
    {
      get { return autoincrColumn; }
      set { autoincrColumn = value; }
    }

    public string OpeningQuote
    {
      get { return QuotePrefix; }
      set { QuotePrefix = value; }
    }

    public string ClosingQuote
    {
      get { return QuoteSuffix; }
      set { QuoteSuffix = value; }
    }

    /// <summary>True when both quote strings are set, so identifiers are quoted.</summary>
    protected bool IsQuoted()
    {
      return !string.IsNullOrEmpty(QuotePrefix) && !string.IsNullOrEmpty(QuoteSuffix);
    }

    /// <summary>Quotes each non-empty part and joins them with the catalog/schema separators.</summary>
    public string QuoteIdentifier(string catalogName, string schemaName, string name)
    {
      StringBuilder result = new StringBuilder();
      if (!string.IsNullOrEmpty(catalogName))
      {
        result.Append(QuoteIdentifier(catalogName));
        result.Append(GetCatalogSeparator());
      }
      if (!string.IsNullOrEmpty(schemaName))
      {
        result.Append(QuoteIdentifier(schemaName));
        result.Append(SchemaSeparator);
      }
      result.Append(QuoteIdentifier(name));
      return result.ToString();
    }

    public virtual string GetCatalogSeparator()
    {
      return CatalogSeparator;
    }

    public virtual void SetCatalogSeparator(string value)
    {
      CatalogSeparator = value;
    }

    public virtual string GetSchemaPartNames()
    {
      if (schemaPartNames == null)
        return string.Empty;
      return string.Join(";", schemaPartNames);
    }

    public virtual void SetSchemaPartNames(string value)
    {
      if (GetSchemaPartNames() != value)
      {
        schemaPartNames = string.IsNullOrEmpty(value) ? null : ConnectionHelper.Split(value, GetQuoteCharacters());
        RefreshSchema();
      }
    }

    /// <summary>The characters that quote a part of a composed name.</summary>
    protected virtual char[] GetQuoteCharacters()
    {
      if (string.IsNullOrEmpty(QuotePrefix))
        return new char[0];
      return new char[] { QuotePrefix[0] };
    }

    /// <summary>True if the string is the prefix (or suffix) this builder quotes with.</summary>
    protected virtual bool IsQuoteCharacter(string quoteString, bool isPrefix)
    {
      return quoteString == (isPrefix ? QuotePrefix : QuoteSuffix);
    }

    /// <summary>The quoted, qualified name of the base table a schema row belongs to.</summary>
    protected virtual string GetQualifiedTableName(DataRow dataRow)
    {
      return QuoteIdentifier(ColumnText(dataRow, "BaseCatalogName"), ColumnText(dataRow, "BaseSchemaName"), (string)dataRow["BaseTableName"]);
    }

    private static string ColumnText(DataRow dataRow, string columnName)
    {
      return dataRow.Table.Columns.Contains(columnName) ? dataRow[columnName] as string : null;
    }

    /// <summary>The query that yields the identity of the last inserted row; empty when there is none.</summary>
    protected virtual string GetIdentityQuery()
    {
      return string.Empty;
    }

    /// <summary>
    /// The command that reads back the row just inserted: selects the base table's row whose
    /// autoincrement column equals the identity query. Empty when there is no identity query or
    /// no autoincrement column.
    /// </summary>
    protected string GetLastIdCommand(string tableName, string columnName, bool withWhereClause)
    {
      if (onlyDml)
        return string.Empty;
      string identity = GetIdentityQuery();
      if (string.IsNullOrEmpty(identity))
        return string.Empty;
      string table = tableName ?? lastTableName;
      string column = columnName ?? lastAutoincrColumnName;
      if (string.IsNullOrEmpty(table) || string.IsNullOrEmpty(column))
        return string.Empty;
      return "SELECT * FROM " + table + " WHERE " + QuoteIdentifier(column) + " = " + identity;
    }

    /// <summary>
    /// Takes the command timeout of the adapter's select command for the commands built from now on
    /// (or resets it to the command's own default).
    /// </summary>
    protected void SetCommandTimeout(bool fromSelectCommand)
    {
      commandTimeout = -1;
      if (fromSelectCommand && DataAdapter != null && DataAdapter.SelectCommand != null)
        commandTimeout = DataAdapter.SelectCommand.CommandTimeout;
    }

    protected override DbCommand InitializeCommand(DbCommand command)
    {
      command = base.InitializeCommand(command);
      if (commandTimeout >= 0)
        command.CommandTimeout = commandTimeout;
      return command;
    }

    /// <summary>Completes a generated delete, insert or update command.</summary>
    protected virtual void ExecuteCommand(IDbCommand command, bool useConcurrency, StatementType statement)
    {
      ExecuteCommandWithIdentity(command, null, useConcurrency, statement);
    }

    /// <summary>Completes a generated command without concurrency checks.</summary>
    protected virtual void ExecuteDefaultCommand(IDbCommand command, StatementType statement)
    {
      ExecuteCommand(command, false, statement);
    }

    /// <summary>
    /// Completes a generated command: an insert or update whose results the refresh mode asks for
    /// reads its first returned record back into the row; others return nothing.
    /// </summary>
    protected virtual void ExecuteCommandWithIdentity(IDbCommand command, string[] modifierNames, bool withWhereClause, StatementType statement)
    {
      if (command == null)
        return;
      bool readBack = (statement == StatementType.Insert && (refreshMode & ResultKind.Success) != 0) ||
        (statement == StatementType.Update && (refreshMode & ResultKind.Partial) != 0);
      command.UpdatedRowSource = readBack && command.CommandText != null && command.CommandText.IndexOf(';') >= 0
        ? UpdateRowSource.FirstReturnedRecord : UpdateRowSource.None;
    }

    /// <summary>
    /// Reads the schema of the select command's base table and remembers its qualified name and
    /// its autoincrement column for the identity query.
    /// </summary>
    protected override DataTable GetSchemaTable(DbCommand sourceCommand)
    {
      DataTable schemaTable = base.GetSchemaTable(sourceCommand);
      lastTableName = null;
      lastAutoincrColumnName = null;
      autoincrColumn = null;
      mOnInsertStatementsSchemaRow = null;
      if (schemaTable != null)
      {
        foreach (DataRow row in schemaTable.Rows)
        {
          if (lastTableName == null && schemaTable.Columns.Contains("BaseTableName") && row["BaseTableName"] is string)
            lastTableName = GetQualifiedTableName(row);
          if (schemaTable.Columns.Contains(SchemaTableOptionalColumn.IsAutoIncrement) && row[SchemaTableOptionalColumn.IsAutoIncrement] is bool && (bool)row[SchemaTableOptionalColumn.IsAutoIncrement])
          {
            lastAutoincrColumnName = row[SchemaTableColumn.BaseColumnName] as string ?? row[SchemaTableColumn.ColumnName] as string;
            autoincrColumn = ColumnText(row, "BaseTableName");
            mOnInsertStatementsSchemaRow = row;
          }
        }
      }
      return schemaTable;
    }

    /// <summary>
    /// With true the builder generates the DML statements only: no identity select is appended to
    /// an insert.
    /// </summary>
    public void EnableOnlyDMLGeneration(bool value)
    {
      onlyDml = value;
    }

    public DbCommand GetSelectCommand()
    {
      return GetSelectCommand(false);
    }

    /// <summary>The adapter's select command the other commands are generated from.</summary>
    public DbCommand GetSelectCommand(bool useColumnsForParameterNames)
    {
      return DataAdapter != null ? DataAdapter.SelectCommand : null;
    }

    /// <summary>The insert command; with column names, one that sets only those columns.</summary>
    public DbCommand GetInsertCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      if (columnNames == null || columnNames.Length == 0)
        return GetInsertCommand(useColumnsForParameterNames);
      return BuildCommand(StatementType.Insert, columnNames, useColumnsForParameterNames);
    }

    /// <summary>The update command; with column names, one that sets only those columns.</summary>
    public DbCommand GetUpdateCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      if (columnNames == null || columnNames.Length == 0)
        return GetUpdateCommand(useColumnsForParameterNames);
      return BuildCommand(StatementType.Update, columnNames, useColumnsForParameterNames);
    }

    /// <summary>The delete command; with column names, one whose WHERE clause compares only those columns.</summary>
    public DbCommand GetDeleteCommand(string[] columnNames, bool useColumnsForParameterNames)
    {
      if (columnNames == null || columnNames.Length == 0)
        return GetDeleteCommand(useColumnsForParameterNames);
      return BuildCommand(StatementType.Delete, columnNames, useColumnsForParameterNames);
    }

    /// <summary>
    /// Builds an insert, update or delete over the given columns of the select command's base table.
    /// Every value goes in as a parameter; an update or delete finds its row by the key columns
    /// (the given columns when the table has no key), compared with the original values.
    /// </summary>
    private DbCommand BuildCommand(StatementType statement, string[] columnNames, bool useColumnsForParameterNames)
    {
      DbCommand select = GetSelectCommand();
      if (select == null)
        throw new InvalidOperationException("SelectCommand");
      DataTable schema = GetSchemaTable(select);
      if (schema == null || lastTableName == null)
        throw new InvalidOperationException("BaseTableName");
      DbCommand command = InitializeCommand(select.Connection != null ? select.Connection.CreateCommand() : null);
      StringBuilder setPart = new StringBuilder();
      StringBuilder valuePart = new StringBuilder();
      StringBuilder wherePart = new StringBuilder();
      int ordinal = 0;
      foreach (DataRow row in schema.Rows)
      {
        string column = ColumnText(row, SchemaTableColumn.BaseColumnName) ?? ColumnText(row, SchemaTableColumn.ColumnName);
        if (column == null)
          continue;
        bool listed = Array.Exists(columnNames, name => string.Equals(name, column, StringComparison.OrdinalIgnoreCase));
        bool isKey = schema.Columns.Contains(SchemaTableColumn.IsKey) && row[SchemaTableColumn.IsKey] is bool && (bool)row[SchemaTableColumn.IsKey];
        if (listed && statement != StatementType.Delete)
        {
          string placeholder = AddParameter(command, row, column, ++ordinal, useColumnsForParameterNames, statement, false, DataRowVersion.Current);
          if (statement == StatementType.Insert)
          {
            AppendSeparated(setPart, ", ", QuoteIdentifier(column));
            AppendSeparated(valuePart, ", ", placeholder);
          }
          else
            AppendSeparated(setPart, ", ", QuoteIdentifier(column) + " = " + placeholder);
        }
        if (statement != StatementType.Insert && (isKey || (listed && statement == StatementType.Delete)))
        {
          string placeholder = AddParameter(command, row, column, ++ordinal, useColumnsForParameterNames, statement, true, DataRowVersion.Original);
          AppendSeparated(wherePart, " AND ", QuoteIdentifier(column) + " = " + placeholder);
        }
      }
      if (statement == StatementType.Insert)
        command.CommandText = "INSERT INTO " + lastTableName + " (" + setPart + ") VALUES (" + valuePart + ")";
      else if (statement == StatementType.Update)
        command.CommandText = "UPDATE " + lastTableName + " SET " + setPart + (wherePart.Length > 0 ? " WHERE " + wherePart : "");
      else
        command.CommandText = "DELETE FROM " + lastTableName + (wherePart.Length > 0 ? " WHERE " + wherePart : "");
      return command;
    }

    private string AddParameter(DbCommand command, DataRow row, string column, int ordinal, bool useColumnNames, StatementType statement, bool whereClause, DataRowVersion version)
    {
      DbParameter parameter = command.CreateParameter();
      string name = useColumnNames && !whereClause ? GetParameterName(column) : GetParameterName(ordinal);
      parameter.ParameterName = name;
      parameter.SourceColumn = ColumnText(row, SchemaTableColumn.ColumnName) ?? column;
      parameter.SourceVersion = version;
      ApplyParameterInfo(parameter, row, statement, whereClause);
      command.Parameters.Add(parameter);
      return useColumnNames && !whereClause ? GetParameterPlaceholder(ordinal).Replace(GetParameterName(ordinal), name) : GetParameterPlaceholder(ordinal);
    }

    private static void AppendSeparated(StringBuilder builder, string separator, string text)
    {
      if (builder.Length > 0)
        builder.Append(separator);
      builder.Append(text);
    }
  }
}

using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's command builder (PgSqlCommandBuilder derives from it).</summary>
  internal abstract class CommonCommandBuilder : DbCommandBuilder
  {
    protected abstract void AppendReturningClauseWithoutColumns(IDbCommand insertCommand, bool withRefresh, StatementType statementType);

    protected abstract void AppendDefaultReturningClause(IDbCommand updateCommand, StatementType statementType);

    protected abstract bool IsQuoteCharacter(string sign, bool is_prefix);

    public abstract string GetExcludedColumns();

    public abstract void SetExcludedColumns(string value);

    protected abstract char[] GetQuoteCharacters();

    private string schemaSeparator = ".";
    private bool supportsSchema = true;

    /// <summary>What stands between a schema and a table in the commands the builder writes.</summary>
    public virtual string GetSchemaSeparator()
    {
      return schemaSeparator;
    }

    public virtual void SetSchemaSeparator(string value)
    {
      schemaSeparator = value;
    }

    /// <summary>Whether the builder writes the schema before a table's name.</summary>
    public virtual bool GetSupportsSchema()
    {
      return supportsSchema;
    }

    public virtual void SetSupportsSchema(bool value)
    {
      supportsSchema = value;
    }

    protected abstract void AppendReturningClause(IDbCommand insertCommand, string[] refreshColumns, bool withRefresh, StatementType statementType);

    private bool quoted;

    /// <summary>The source table's schema rows (null until loaded; LoadSchemaTable), and the columns a refresh reads back.</summary>
    protected DataRow[] schema_table;
    protected string[] refresh_columns;

    /// <summary>The columns that generated commands leave out.</summary>
    protected string[] _ExcludedSchemaList;

    /// <summary>The catalog and schema the source table is taken from, where the select names none.</summary>
    protected string CatalogNameSource { get; set; }

    protected string SchemaNameSource { get; set; }

    /// <summary>Which generated commands read the row back.</summary>
    public RefreshOption RefreshOption { get; set; }

    /// <summary>Whether generated commands quote the names they use.</summary>
    public bool IsQuoted()
    {
      return quoted;
    }

    public void SetQuoted(bool value)
    {
      quoted = value;
    }

    protected void OnRowUpdating(object sender, RowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }

    /// <summary>Reads the schema of the adapter's select command (again when refresh is set).</summary>
    protected void LoadSchemaTable(bool refresh)
    {
      if (schema_table != null && !refresh)
        return;
      schema_table = null;
      DbDataAdapter adapter = DataAdapter;
      DbCommand select = adapter == null ? null : adapter.SelectCommand;
      if (select == null || select.Connection == null)
        return;
      DataTable table = GetSchemaTable(select);
      if (table == null)
        return;
      DataRow[] rows = new DataRow[table.Rows.Count];
      table.Rows.CopyTo(rows, 0);
      schema_table = rows;
    }

    private DbCommand WithRefresh(DbCommand command, string[] refreshColumns, bool withRefresh, StatementType statementType)
    {
      refresh_columns = refreshColumns;
      if (withRefresh || (refreshColumns != null && refreshColumns.Length > 0))
        AppendReturningClause(command, refreshColumns, withRefresh, statementType);
      return command;
    }

    protected DbCommand CreateInsertCommandCore() { return GetInsertCommand(); }
    protected DbCommand CreateInsertCommandCore(bool useColumnsForParameterNames) { return GetInsertCommand(useColumnsForParameterNames); }
    protected DbCommand CreateInsertCommandCore(string[] refreshColumns, bool withRefresh) { return WithRefresh(GetInsertCommand(), refreshColumns, withRefresh, StatementType.Insert); }
    protected DbCommand CreateUpdateCommandCore() { return GetUpdateCommand(); }
    protected DbCommand CreateUpdateCommandCore(bool useColumnsForParameterNames) { return GetUpdateCommand(useColumnsForParameterNames); }
    protected DbCommand CreateUpdateCommandCore(string[] refreshColumns, bool withRefresh) { return WithRefresh(GetUpdateCommand(), refreshColumns, withRefresh, StatementType.Update); }
    protected DbCommand CreateDeleteCommandCore() { return GetDeleteCommand(); }
    protected DbCommand CreateDeleteCommandCore(bool useColumnsForParameterNames) { return GetDeleteCommand(useColumnsForParameterNames); }
    protected DbCommand CreateDeleteCommandCore(string[] refreshColumns, bool withRefresh) { return GetDeleteCommand(); }
    protected DbCommand CreateSelectCommandCore() { return CreateSelectCommandCore(false); }

    /// <summary>Reads one row of the source table back by its key columns (the update command's WHERE, made of the key).</summary>
    protected DbCommand CreateSelectCommandCore(bool useColumnsForParameterNames)
    {
      LoadSchemaTable(false);
      DbCommand select = DataAdapter == null ? null : DataAdapter.SelectCommand;
      if (schema_table == null || select == null)
        throw new InvalidOperationException("The data adapter's select command returns no schema.");
      System.Text.StringBuilder columns = new System.Text.StringBuilder();
      System.Text.StringBuilder where = new System.Text.StringBuilder();
      string table = null;
      DbCommand command = select.Connection.CreateCommand();
      int ordinal = 0;
      foreach (DataRow row in schema_table)
      {
        string baseColumn = Convert.ToString(row["BaseColumnName"]);
        if (baseColumn.Length == 0)
          continue;
        if (table == null)
          table = QuoteIdentifier(Convert.ToString(row["BaseTableName"]));
        if (columns.Length > 0)
          columns.Append(", ");
        columns.Append(QuoteIdentifier(baseColumn));
        if (row["IsKey"] is bool && (bool)row["IsKey"])
        {
          DbParameter parameter = command.CreateParameter();
          parameter.ParameterName = useColumnsForParameterNames ? baseColumn : GetParameterName(++ordinal);
          parameter.SourceColumn = Convert.ToString(row["ColumnName"]);
          ApplyParameterInfo(parameter, row, StatementType.Select, true);
          command.Parameters.Add(parameter);
          if (where.Length > 0)
            where.Append(" AND ");
          where.Append(QuoteIdentifier(baseColumn)).Append(" = ").Append(useColumnsForParameterNames ? ":" + baseColumn : GetParameterPlaceholder(ordinal));
        }
      }
      if (table == null || where.Length == 0)
        throw new InvalidOperationException("The select command returns no key column of a base table.");
      command.CommandText = "SELECT " + columns + " FROM " + table + " WHERE " + where;
      return command;
    }
  }
}

using System;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL command builder's base (MySqlCommandBuilder derives from it; it is the version of
  /// CommandBuilderBase whose members that builder calls). It builds the select, insert, update
  /// and delete commands of the adapter's select command, optionally after refreshing the schema,
  /// keeps the base table and owner a caller names, and with OptionSetCommand appends to a
  /// generated insert the statement that reads the inserted row back.
  /// </summary>
  internal abstract class MySqlCommandBuilderBase : CommandBuilderBase
  {
    /// <summary>Which generated commands read their row back after they run.</summary>
    [Flags]
    public enum SetCommand
    {
      None = 0,
      Insert = 1,
      Update = 2
    }

    /// <summary>The schema table of the select command, read once and kept until the schema is refreshed.</summary>
    protected DataTable _schemaTable;
    /// <summary>The qualified base table name the empty-row insert goes to.</summary>
    protected string _tableName;
    /// <summary>The schema part names set through SetSchemaPartNames.</summary>
    protected string[] _tableFilters;
    /// <summary>What the last read-back left behind; dropped when a command gets its own follow-up.</summary>
    protected object _refreshState;

    private string baseTableName;
    private string baseOwner;

    public bool QuoteIdentifiers { get; set; }

    public SetCommand OptionSetCommand { get; set; }

    /// <summary>True once a generated command ran on the adapter's connection.</summary>
    protected bool IsDbConnectionSet { get; set; }

    /// <summary>Forgets the cached schema and table name, so the next command reads them again.</summary>
    public override void RefreshSchema()
    {
      _schemaTable = null;
      _tableName = null;
      _refreshState = null;
      base.RefreshSchema();
    }

    protected string GetBaseTableName() { return baseTableName; }

    protected void SetBaseTableName(string value)
    {
      if (baseTableName == value)
        return;
      baseTableName = value;
      RefreshSchema();
    }

    protected string GetBaseOwner() { return baseOwner; }

    protected void SetBaseOwner(string value)
    {
      if (baseOwner == value)
        return;
      baseOwner = value;
      RefreshSchema();
    }

    /// <summary>A base table named by the caller (with its owner) is used instead of the schema's.</summary>
    protected override string GetQualifiedTableName(DataRow dataRow)
    {
      if (string.IsNullOrEmpty(baseTableName))
        return base.GetQualifiedTableName(dataRow);
      return QuoteIdentifier(null, baseOwner, baseTableName);
    }

    protected DbCommand BuildSelectCommand() { return BuildSelectCommand(false); }

    protected DbCommand BuildSelectCommand(bool reset)
    {
      if (reset)
        RefreshSchema();
      return GetSelectCommand();
    }

    protected DbCommand BuildInsertCommand() { return BuildInsertCommand(false); }

    protected DbCommand BuildInsertCommand(bool reset)
    {
      if (reset)
        RefreshSchema();
      return GetInsertCommand(false);
    }

    protected DbCommand BuildInsertCommand(string[] columnNames, bool reset)
    {
      if (reset)
        RefreshSchema();
      return GetInsertCommand(columnNames, false);
    }

    protected DbCommand BuildUpdateCommand() { return BuildUpdateCommand(false); }

    protected DbCommand BuildUpdateCommand(bool reset)
    {
      if (reset)
        RefreshSchema();
      return GetUpdateCommand(false);
    }

    protected DbCommand BuildUpdateCommand(string[] columnNames, bool reset)
    {
      if (reset)
        RefreshSchema();
      return GetUpdateCommand(columnNames, false);
    }

    protected DbCommand BuildDeleteCommand() { return BuildDeleteCommand(false); }

    protected DbCommand BuildDeleteCommand(bool reset)
    {
      if (reset)
        RefreshSchema();
      return GetDeleteCommand(false);
    }

    protected DbCommand BuildDeleteCommand(string[] columnNames, bool reset)
    {
      if (reset)
        RefreshSchema();
      return GetDeleteCommand(columnNames, false);
    }

    /// <summary>The statement run after an insert to read the inserted row back (empty when the table has no identity).</summary>
    protected string AddInsertCommand(DataTableMapping mapping, DataRow row, bool withWhereClause)
    {
      return GetLastIdCommand(null, null, withWhereClause);
    }

    /// <summary>Completes a command made during the row-updating event as a generated one is completed.</summary>
    protected void RefreshCommand(IDbCommand command, StatementType statementType)
    {
      ExecuteCommandWithIdentity(command, null, false, statementType);
    }
  }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Common
{
  /// <summary>
  /// The self-filling data table base that 083's DB2DataTable derives from: DbDataTable under the
  /// names DB2DataTable overrides and calls. The table makes its adapter and command builder
  /// (InitializeAdapter) when the select changes, fills itself a page at a time through them
  /// (FillPageFromCommand), adds a condition to its select (BuildFilteredQuery), takes the key of
  /// its select with AddWithKey (RelaxKeyColumns) and sends its changed rows back (Update).
  /// </summary>
  internal abstract class DbDataTableBase : DbDataTable
  {
    protected DbDataAdapter dataAdapter;
    protected DbCommandBuilder commandBuilder;
    protected DataTable schemaTable;
    private bool initialized;
    private string catalog;
    private string schema;
    private string tableOverride;
    private string columnOverride;

    protected DbDataTableBase()
    {
    }

    protected DbDataTableBase(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    /// <summary>The reader being filled from (null outside a fill).</summary>
    protected IDataReader dataReader { get { return FDataReader; } }

    protected abstract char ParameterMarker();

    protected abstract string MakeParameterName(string name);

    /// <summary>Before the rows of a reader are read into the table.</summary>
    protected virtual void OnFillReader(IDataReader reader) { }

    protected virtual string BuildFilteredQuery(string sql, string whereCond) { return base.AddWhereClause(sql, whereCond); }

    protected override string AddWhereClause(string sql, string condition) { return BuildFilteredQuery(sql, condition); }

    /// <summary>The base part of a new adapter: it reads from the select command into this table.</summary>
    protected virtual void InitializeAdapter()
    {
      EnsureConnection();
      dataAdapter.SelectCommand = BaseSelectCommand;
      dataAdapter.MissingSchemaAction = MissingSchemaAction;
      DataTableMapping mapping = GetTableMapping();
      if (string.IsNullOrEmpty(mapping.SourceTable))
        mapping.SourceTable = "Table";
      mapping.DataSetTable = TableName;
      dataAdapter.TableMappings.Add(mapping);
    }

    protected override void CreateDataCommand() { InitializeAdapter(); }

    protected virtual void ResetState(object obj) { ResetStateCore(obj); }

    /// <summary>A new connection or select: the adapter is made again and the schema read again on the next use.</summary>
    protected void ResetStateCore(object obj)
    {
      schemaTable = null;
      if (dataAdapter != null)
        dataAdapter.TableMappings.Clear();
      EnsureConnection();
    }

    protected virtual DataTable GetSchemaTable() { return schemaTable ?? BaseSchemaTable; }

    /// <summary>With AddWithKey the schema's key columns become the table's key (a unique constraint when one of them takes nulls).</summary>
    protected virtual void RelaxKeyColumns(bool addWithKey)
    {
      DataTable schema = GetSchemaTable();
      if (!addWithKey || schema == null || Constraints.Count > 0)
        return;
      List<DataColumn> key = new List<DataColumn>();
      bool nullable = false;
      foreach (DataRow row in schema.Rows)
      {
        DataColumn column = Columns[row[SchemaTableColumn.ColumnName] as string ?? ""];
        if (column == null || !(row[SchemaTableColumn.IsKey] is bool) || !(bool)row[SchemaTableColumn.IsKey])
          continue;
        key.Add(column);
        nullable |= row[SchemaTableColumn.AllowDBNull] is bool && (bool)row[SchemaTableColumn.AllowDBNull];
      }
      if (key.Count == 0)
        return;
      if (nullable)
        Constraints.Add(new UniqueConstraint(key.ToArray()));
      else
        SetPrimaryKey(key.ToArray());
    }

    protected override void FillSchema(bool throwIfNoSchema)
    {
      base.FillSchema(throwIfNoSchema);
      RelaxKeyColumns(SchemaAction == MissingSchemaAction.AddWithKey);
    }

    protected override void FillTable(object dataSource)
    {
      IDataReader reader = dataSource as IDataReader;
      if (reader != null)
        OnFillReader(reader);
      base.FillTable(dataSource);
    }

    protected virtual int FillPageFromCommand(DbCommand command, int startRecord, int maxRecords) { return base.Fill(command, startRecord, maxRecords); }

    protected override int Fill(DbCommand selectCommand, int startRecord, int maxRecords)
    {
      if (dataAdapter == null)
        InitializeAdapter();
      return FillPageFromCommand(selectCommand, startRecord, maxRecords);
    }

    /// <summary>Sends the changed rows through the adapter (its command builder writes the commands the table lacks).</summary>
    public new int Update()
    {
      EvaluateStatement();
      if (BaseInsertCommand != null)
        dataAdapter.InsertCommand = BaseInsertCommand;
      if (BaseUpdateCommand != null)
        dataAdapter.UpdateCommand = BaseUpdateCommand;
      if (BaseDeleteCommand != null)
        dataAdapter.DeleteCommand = BaseDeleteCommand;
      return dataAdapter.Update(this);
    }

    protected BaseDataAdapter GetBaseAdapter() { return (BaseDataAdapter)dataAdapter; }

    /// <summary>The adapter's unique column names (BaseDataAdapter.MakeUniqueColumnNames).</summary>
    public static string[] CreateUniqueColumnNames(ICollection<string> names) { return BaseDataAdapter.MakeUniqueColumnNames(names); }

    private void EnsureConnection()
    {
      if (BaseSelectCommand != null && BaseSelectCommand.Connection == null)
        BaseSelectCommand.Connection = BaseConnection;
    }

    protected DbConnection GetDbConnection() { return BaseConnection; }
    protected void SetDbConnection(DbConnection value) { BaseConnection = value; ResetState(value); }
    protected DbCommand GetDbSelectCommand() { return BaseSelectCommand; }
    protected void SetDbSelectCommand(DbCommand value) { BaseSelectCommand = value; ResetState(value); }
    protected DbCommand GetDbInsertCommand() { return BaseInsertCommand; }
    protected void SetDbInsertCommand(DbCommand value) { BaseInsertCommand = value; }
    protected DbCommand GetDbUpdateCommand() { return BaseUpdateCommand; }
    protected void SetDbUpdateCommand(DbCommand value) { BaseUpdateCommand = value; }
    protected DbCommand GetDbDeleteCommand() { return BaseDeleteCommand; }
    protected void SetDbDeleteCommand(DbCommand value) { BaseDeleteCommand = value; }
    protected DataTableMapping GetTableMapping() { return BaseDataTableMapping; }
    protected string GetCatalog() { return catalog; }
    protected void SetCatalog(string value) { catalog = value; }
    protected string GetSchema() { return schema; }
    protected void SetSchema(string value) { schema = value; }
    protected string GetTableOverride() { return tableOverride; }
    protected void SetTableOverride(string value) { tableOverride = value; }
    protected string GetColumnOverride() { return columnOverride; }
    protected void SetColumnOverride(string value) { columnOverride = value; }
    public virtual bool IsInitialized() { return initialized; }
    public virtual void SetInitialized(bool value) { initialized = value; }
  }
}

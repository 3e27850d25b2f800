using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.Serialization;
using Devart.Common;
using Devart.SytaTor.Data;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The self-filling data table of the MySQL provider (MySqlDataTable derives from it; it is the
  /// version of DbDataTable whose steps MySqlDataTable overrides). It keeps its connection, its
  /// four commands, a data adapter and command builder (made by InitializeCommands), fills itself
  /// through FillRows and FillFromReader, applies each schema row to its column while the columns
  /// are made, and configures the identity column once the reader is closed. Update sends the
  /// changed rows back through the adapter. As the studio's IDbDataTable (the query profiler's
  /// result tables) it opens on a reader the caller executed and fetches its rows on Fill, or as
  /// far as its list (IListSource.GetList) is indexed.
  /// </summary>
  internal abstract class MySqlDataTableBase : DbDataTable, IDbDataTable, IListSource
  {
    private bool disposed;
    private bool suppressEvents;
    private DbConnection connector;
    private DbCommand selectCommand;
    private DbCommand insertCommand;
    private DbCommand updateCommand;
    private DbCommand deleteCommand;
    private IDataReader dataReader;
    private DataTable fillSchema;
    private string columnMappingKey;
    private int identityColumn = -1;
    private IDataReader openReader;
    private bool fetchAll = true;
    private bool fetchFinished;
    private FetchingView fetchingView;

    protected MySqlDataTableBase()
    {
    }

    protected MySqlDataTableBase(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    protected bool Disposed { get { return disposed; } }

    protected DbDataAdapter DataAdapter { get; set; }

    protected DbCommandBuilder CommandBuilder { get; set; }

    /// <summary>The builder that quotes identifiers in the SQL this table generates.</summary>
    protected DbCommandBuilder Driver { get { return CommandBuilder; } }

    protected bool QuoteIdentifiersInSqlText
    {
      get { MySqlCommandBuilderBase builder = CommandBuilder as MySqlCommandBuilderBase; return builder != null && builder.QuoteIdentifiers; }
    }

    protected DbConnection Connector { get { return connector; } }

    /// <summary>The reader of the last fill (closed once the fill is over).</summary>
    protected IDataReader DataReader { get { return dataReader; } }

    protected CommandBehavior ReaderBehavior { get { return FillCommandBehavior; } }

    /// <summary>The ordinal of the column whose MySqlDecimal identity was made decimal (-1: none).</summary>
    protected int IdentityColumn { get { return identityColumn; } set { identityColumn = value; } }

    protected void SetConnector(DbConnection value)
    {
      connector = value;
      BaseConnection = value;
      if (selectCommand != null && selectCommand.Connection == null)
        selectCommand.Connection = value;
    }

    protected DbCommand GetSelect() { return selectCommand; }
    protected void SetSelect(DbCommand value) { selectCommand = value; BaseSelectCommand = value; }
    protected DbCommand GetInsert() { return insertCommand; }
    protected void SetInsert(DbCommand value) { insertCommand = value; BaseInsertCommand = value; }
    protected DbCommand GetUpdate() { return updateCommand; }
    protected void SetUpdate(DbCommand value) { updateCommand = value; BaseUpdateCommand = value; }
    protected DbCommand GetDelete() { return deleteCommand; }
    protected void SetDelete(DbCommand value) { deleteCommand = value; BaseDeleteCommand = value; }

    /// <summary>Identity columns are configured only for a table that selects from a base table itself.</summary>
    protected bool HasIdentitySupport()
    {
      return selectCommand != null && selectCommand.CommandType != CommandType.StoredProcedure;
    }

    public virtual bool IsSuppressingEvents() { return suppressEvents; }

    public virtual void SuppressEvents(bool value) { suppressEvents = value; }

    /// <summary>The primary key of the schema becomes a unique constraint before rows are loaded.</summary>
    protected void CreateUniqueConstraint()
    {
      if (PrimaryKey.Length > 0)
        return;
      foreach (Constraint constraint in Constraints)
        if (constraint is UniqueConstraint)
          return;
      DataTable schema = BaseSchemaTable;
      if (schema == null || !schema.Columns.Contains(SchemaTableColumn.IsKey))
        return;
      System.Collections.Generic.List<DataColumn> key = new System.Collections.Generic.List<DataColumn>();
      foreach (DataRow row in schema.Rows)
        if (row[SchemaTableColumn.IsKey] is bool && (bool)row[SchemaTableColumn.IsKey] && Columns.Contains((string)row[SchemaTableColumn.ColumnName]))
          key.Add(Columns[(string)row[SchemaTableColumn.ColumnName]]);
      if (key.Count > 0)
        Constraints.Add(new UniqueConstraint(key.ToArray(), true));
    }

    /// <summary>Makes the adapter's commands the table's own and maps the adapter's result onto this table.</summary>
    protected virtual void InitializeCommands()
    {
      if (DataAdapter == null)
        return;
      DataAdapter.SelectCommand = selectCommand;
      DataAdapter.InsertCommand = insertCommand;
      DataAdapter.UpdateCommand = updateCommand;
      DataAdapter.DeleteCommand = deleteCommand;
      DataAdapter.MissingSchemaAction = MissingSchemaAction;
      DataTableMapping mapping = BaseDataTableMapping;
      if (string.IsNullOrEmpty(mapping.SourceTable))
        mapping.SourceTable = "Table";
      mapping.DataSetTable = TableName;
      DataAdapter.TableMappings.Add(mapping);
    }

    protected virtual string BuildFilter(string provider, string filter)
    {
      return AddWhereClause(provider, filter);
    }

    /// <summary>Ends the edit of a bound row (a DataRowView or a DataRow of this table).</summary>
    protected void ApplyValue(object value)
    {
      DataRowView view = value as DataRowView;
      if (view != null)
        view.EndEdit();
      else if (value is DataRow)
        ((DataRow)value).EndEdit();
    }

    protected virtual void ApplyRowValue(object value)
    {
      ApplyValue(value);
    }

    protected override void Dispose(bool disposing)
    {
      disposed = true;
      base.Dispose(disposing);
    }

    /// <summary>Fills through FillRows; once the reader is closed the identity column is configured from the fill's schema.</summary>
    protected override int Fill(DbCommand command, int startRecord, int maxRecords)
    {
      if (DataAdapter == null)
        InitializeCommands();
      if (command.Connection == null)
        command.Connection = connector;
      fillSchema = null;
      int count = FillRows(command, startRecord, maxRecords);
      if (fillSchema != null)
        ConfigureIdentity(fillSchema);
      return count;
    }

    protected virtual int FillRows(DbCommand command, int startRecord, int maxRecords)
    {
      return base.Fill(command, startRecord, maxRecords);
    }

    /// <summary>Loads the rows of a reader whose rows the command already limited; returns how many were added.</summary>
    protected int FillFromReader(IDataReader reader, int startRecord, int maxRecords)
    {
      int before = Rows.Count;
      dataReader = reader;
      FillFromReader(reader);
      return Rows.Count - before;
    }

    protected virtual void FillFromReader(IDataReader reader)
    {
      bool suppressed = IsSuppressingEvents();
      SuppressEvents(true);
      try
      {
        FillTable(reader);
      }
      finally
      {
        SuppressEvents(suppressed);
      }
    }

    /// <summary>Each schema row is applied to the column of its name, and the schema is kept for ConfigureIdentity.</summary>
    protected override void FillSchema(bool throwIfNoSchema)
    {
      base.FillSchema(throwIfNoSchema);
      DataTable schema = BaseSchemaTable;
      if (schema == null)
        return;
      fillSchema = schema;
      if (Rows.Count > 0)
        return;
      for (int i = 0; i < schema.Rows.Count; i++)
      {
        string name = schema.Rows[i][SchemaTableColumn.ColumnName] as string;
        if (name != null && Columns.Contains(name))
          ApplySchemaColumn(Columns[name], schema.Rows[i], i);
      }
      CreateUniqueConstraint();
    }

    protected virtual void ApplySchemaColumn(DataColumn column, DataRow schemaRow, int ordinal)
    {
    }

    protected virtual void ConfigureIdentity(DataTable schemaTable)
    {
    }

    protected virtual void SyncAutoIncrement(DataRow row)
    {
    }

    /// <summary>An added row that is rolled back gives its auto-increment value back.</summary>
    protected override void OnRowChanged(DataRowChangeEventArgs e)
    {
      if (e.Action == DataRowAction.Rollback)
        SyncAutoIncrement(e.Row);
      base.OnRowChanged(e);
    }

    /// <summary>Sends the changed rows to the database through the adapter (and the builder's commands).</summary>
    public new int Update()
    {
      if (DataAdapter == null)
        InitializeCommands();
      return DataAdapter.Update(this);
    }

    protected DataTableMapping GetDataAdapterTableMapping() { return BaseDataTableMapping; }
    protected string GetMappedTableName() { return BaseDataTableMapping.DataSetTable; }
    protected void SetMappedTableName(string value) { BaseDataTableMapping.DataSetTable = value; }
    protected string GetDataSetTableName() { return BaseDataTableMapping.DataSetTable; }
    protected void SetDataSetTableName(string value) { BaseDataTableMapping.DataSetTable = value; }
    protected string GetSourceTableName() { return BaseDataTableMapping.SourceTable; }
    protected void SetSourceTableName(string value) { BaseDataTableMapping.SourceTable = value; }
    protected string GetColumnMappingKey() { return columnMappingKey; }
    protected void SetColumnMappingKey(string value) { columnMappingKey = value; }

    IDbCommand IDbDataTable.SelectCommand
    {
      get { return selectCommand; }
      set { SetSelect((DbCommand)value); }
    }

    /// <summary>With true, Open(reader) reads all rows at once; with false only the columns, and Fill reads the rows.</summary>
    public bool FetchAll { get { return fetchAll; } set { fetchAll = value; } }

    public bool IsFetchFinished { get { return fetchFinished; } }

    public bool RetrieveAutoIncrementSeed { get; set; }

    /// <summary>The table counts the rows it fetched; it sends no count query of its own.</summary>
    public bool QueryRecordCount { get { return false; } }

    public int RecordCount { get { return Rows.Count; } }

    public event EventHandler FetchFinished;

    /// <summary>Takes the columns of a reader the caller executed; its rows are read now (FetchAll) or by Fill.</summary>
    public void Open(IDataReader reader)
    {
      openReader = reader;
      fetchFinished = false;
      for (int i = 0; i < reader.FieldCount; i++)
        if (!Columns.Contains(reader.GetName(i)))
          Columns.Add(reader.GetName(i), ReturnProviderSpecificTypes ? reader.GetFieldType(i) : PlainType(reader.GetFieldType(i)));
      if (fetchAll)
        Fill();
    }

    /// <summary>The .NET type a provider type stands for, for a table that asks for no provider-specific types (ReturnProviderSpecificTypes false: the query profiler's tables).</summary>
    private static Type PlainType(Type type)
    {
      if (type == typeof(MySqlDecimal)) return typeof(decimal);
      if (type == typeof(MySqlDateTime)) return typeof(DateTime);
      if (type == typeof(MySqlGuid)) return typeof(Guid);
      if (type == typeof(MySqlString)) return typeof(string);
      return type == typeof(MySqlBinary) || type == typeof(MySqlBlob) ? typeof(byte[]) : type;
    }

    /// <summary>A provider-typed value goes into a column of its plain type as that type's value (its Null as DBNull).</summary>
    protected override void SetColumnValue(DataRow row, int columnIndex, IDataReader dataReader, int ordinal)
    {
      object value = dataReader.GetValue(ordinal);
      INullable nullable = value as INullable;
      if (columnIndex < 0 || nullable == null || Columns[columnIndex].DataType == value.GetType())
        base.SetColumnValue(row, columnIndex, dataReader, ordinal);
      else if (nullable.IsNull)
        row[columnIndex] = DBNull.Value;
      else if (value is MySqlDecimal)
        row[columnIndex] = ((MySqlDecimal)value).ToDecimalValue();
      else if (value is MySqlDateTime)
        row[columnIndex] = ((MySqlDateTime)value).GetDateTime();
      else if (value is MySqlGuid)
        row[columnIndex] = ((MySqlGuid)value).Guid;
      else if (value is MySqlString)
        row[columnIndex] = ((MySqlString)value).Value;
      else
        row[columnIndex] = value is MySqlBinary ? ((MySqlBinary)value).Value : value is MySqlBlob ? ((MySqlBlob)value).Value : value;
    }

    /// <summary>Reads the rest of the opened reader's rows, or with no reader fills from the select command.</summary>
    public void Fill()
    {
      if (openReader == null)
      {
        Open();
        return;
      }
      IDataReader reader = openReader;
      dataReader = reader;
      FillFromReader(reader);
      FinishFetch();
    }

    /// <summary>The rows of the opened reader are read, ending its fetch, once it has no more.</summary>
    private void FetchRows(int count)
    {
      int wanted = count - Rows.Count;
      if (openReader != null && wanted > 0 && base.FillFromReader(openReader, 0, wanted) < wanted)
        FinishFetch();
    }

    /// <summary>The reader is closed before FetchFinished, whose handlers may take its command's connection away.</summary>
    private void FinishFetch()
    {
      IDataReader reader = openReader;
      openReader = null;
      reader.Close();
      fetchFinished = true;
      if (FetchFinished != null)
        FetchFinished(this, EventArgs.Empty);
    }

    /// <summary>The rows as a bound grid and the executor's prefetch index them.</summary>
    IList IListSource.GetList()
    {
      return fetchingView ?? (fetchingView = new FetchingView(this));
    }

    /// <summary>A view of the table whose index first reads the opened reader's rows up to it; past the last row it gives null.</summary>
    private sealed class FetchingView : DataView, IList
    {
      private readonly MySqlDataTableBase table;

      public FetchingView(MySqlDataTableBase table)
        : base(table)
      {
        this.table = table;
      }

      object IList.this[int index]
      {
        get
        {
          table.FetchRows(index + 1);
          return index < Count ? this[index] : null;
        }
        set { throw new NotSupportedException(); }
      }
    }

    public void FillForDisplay()
    {
      Fill();
    }
  }
}

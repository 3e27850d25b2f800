/*
 * Moves data between SQLite and DataSets: it holds the select, insert, update and delete commands,
 * fills tables from a reader, raises row update events and runs batched updates. A fill from a
 * SQLiteDataReader first resolves the target table through the table mappings and creates it when
 * missing. ConfigureColumnsFromReader then adds or reuses columns and records reader ordinals in a
 * SQLiteDataTable's ordinal map, after which the inherited Fill runs. RowUpdating and RowUpdated
 * each have a public handler list and an internal one, kept in the component's Events list under
 * static keys. Batched commands are cloned into a list that exists only between InitializeBatching
 * and TerminateBatching.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SQLite1141465;

namespace Devart.Data.SQLite
{
  /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapter"]/*'/>
  [Designer("Devart.Data.SQLite.Design.SQLiteDataAdapterDesigner, Devart.Data.SQLite.Design")]
  [ToolboxItem(true)]
  [DefaultEvent("RowUpdated")]
  [System.ComponentModel.Design.Serialization.DesignerSerializer("Devart.Data.SQLite.Design.SQLiteDataAdapterSerializer, Devart.Data.SQLite.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DesignTimeVisible(true)]
  [Devart.Common.Devart.Data.SQLite1141465.Description("DbDataAdapter_Description")]
  internal class SQLiteDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter, ICloneable
  {
    #region Fields

    /// <summary>
    /// Plain references: the setters store whatever they receive, and Dispose drops them without
    /// disposing the commands.
    /// </summary>
    SQLiteCommand selectCommand = null;
    SQLiteCommand insertCommand = null;
    SQLiteCommand updateCommand = null;
    SQLiteCommand deleteCommand = null;

    /// <summary>
    /// Null outside batching; AddToBatch, ExecuteBatch and GetBatchedParameter throw
    /// ArgumentNullException while it is null.
    /// </summary>
    ArrayList _batch = null;
    /// <summary>
    /// Starts at 1; UpdateBatchSize stores any value without checking it.
    /// </summary>
    int _updateBatchSize = 1;
    /// <summary>
    /// Column that OnRowUpdated fills with the command's record count when it belongs to the
    /// updated row's table.
    /// </summary>
    DataColumn sourceTableNameColumn = null;

    #endregion

    #region Constructors

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterctor"]/*'/>
    public SQLiteDataAdapter()
      : base()
    {
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterctorSQLiteCommand"]/*'/>
    public SQLiteDataAdapter(SQLiteCommand selectCommand)
    {
      SetSelectCommand(selectCommand);
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterctorstringstring"]/*'/>
    public SQLiteDataAdapter(string selectCommandText, string connectionString)
    {
      // The connection is created from the string here and reaches the adapter only through the
      // select command.
      SetSelectCommand(new SQLiteCommand(selectCommandText, new SQLiteConnection(connectionString)));
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterctorstringSQLiteConnection"]/*'/>
    public SQLiteDataAdapter(string selectCommandText, SQLiteConnection selectConnection)
    {
      SetSelectCommand(new SQLiteCommand(selectCommandText, selectConnection));
    }
    #endregion

    #region Dispose

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterDispose"]/*'/>
    protected override void Dispose(bool disposing)
    {
      // Only the references are cleared; the commands themselves are not disposed here.
      if (disposing)
      {
        selectCommand = null;
        insertCommand = null;
        updateCommand = null;
        deleteCommand = null;
      }
      base.Dispose(disposing);
    }
    #endregion

    internal int FillTableFromReader(DataTable dataTable, IDataReader dataReader)
    {
      // Goes straight to the inherited Fill, bypassing this class's Fill(DataTable, IDataReader)
      // override and its column setup.
      return FillTableBase(dataTable, (DbDataReader)dataReader);
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod1"]/*'/>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
        // Builds the SQLite-specific args that OnRowUpdating requires; for any other args type it
        // raises no handlers.
        return new SQLiteRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterCreateRowUpdatedEvent"]/*'/>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
        return new SQLiteRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Returns the DataSet column name when srcTable has a table mapping that maps columnName, and
    /// columnName itself otherwise. With table Orders mapping Qty to Quantity, MapColumnName("Qty",
    /// "Orders") gives Quantity.
    /// </summary>
    internal string MapColumnName(string columnName, string srcTable)
    {
      if (GetTableMappings().Contains(srcTable))
      {
        DataTableMapping dataTableMapping = GetTableMappings()[srcTable];
        if (dataTableMapping.ColumnMappings.Contains(columnName))
          return dataTableMapping.ColumnMappings[columnName].DataSetColumn;
      }

      return columnName;
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod3"]/*'/>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The method is marked virtual and can be ovveriden in descendant class")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "There is no need to dispose the command.")]
    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      // Args of any other type are ignored. Internal handlers run before the public ones, which
      // include the handler a SQLiteCommandBuilder registers through AddRowUpdatingHandler.
      SQLiteRowUpdatingEventArgs args = value as SQLiteRowUpdatingEventArgs;
      if (args != null)
      {
        SqliteEventHandler handler = (SqliteEventHandler)(Events[EventRowUpdatingS]);
        if (handler != null)
          handler(this, args);
        SqliteEventHandler handler2 = (SqliteEventHandler)(Events[EventRowUpdating]);
        if (handler2 != null)
          handler2(this, args);
      }
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod4"]/*'/>
    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      // Here public handlers run before internal ones, the reverse of the order in OnRowUpdating.
      SQLiteRowUpdatedEventArgs args = value as SQLiteRowUpdatedEventArgs;
      if (args != null)
      {
        SqliteProgressHandler handler = (SqliteProgressHandler)(Events[EventRowUpdated]);
        if (handler != null)
          handler(this, args);

        SqliteProgressHandler handler2 = (SqliteProgressHandler)(Events[EventRowUpdatedS]);
        if (handler2 != null)
          handler2(this, args);
      }

      // Runs for every args type, after the handlers. Deleted rows are skipped. For other rows,
      // when sourceTableNameColumn belongs to the row's table, the command's record count is
      // stored there and AcceptChanges marks the row unchanged, so the write does not count as a
      // pending edit.
      DataRow row = value.Row;
      if (row != null && row.RowState != DataRowState.Deleted)
      {
        if (row.Table.Columns.IndexOf(sourceTableNameColumn) >= 0)
        {
          row[sourceTableNameColumn] = ((SQLiteCommand)value.Command).GetRecordCount();
          row.AcceptChanges();
        }
      }
    }

    internal int FillTableBase(DataTable dataTable, IDataReader dataReader)
    {
      return base.Fill(dataTable, dataReader);
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod5"]/*'/>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "The DbDataReader is a managed object.")]
    protected override int Fill(DataSet dataSet, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
    {
      int result = FillFromReader(dataSet, srcTable, dataReader, startRecord, maxRecords);
      return result;
    }

    int FillFromReader(DataSet dataSet, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
    {
      // Only a SQLiteDataReader takes the column-configuring path; any other reader goes straight
      // to the inherited Fill.
      if (dataReader is SQLiteDataReader)
      {
        string srcTableName = srcTable;
        // srcTable is the source name; a table mapping turns it into the DataSet table name that
        // is looked up and created below.
        if (GetTableMappings().Contains(srcTable))
        {
          srcTableName = GetTableMappings()[srcTable].DataSetTable;
        }

        DataTable dataTable = dataSet.Tables[srcTableName];
        if (dataTable == null)
        {
          // A SQLiteDataSet gets a SQLiteDataTable, whose column ordinal map
          // ConfigureColumnsFromReader fills. A plain DataSet gets an ordinary DataTable with no
          // map.
          if (dataSet is SQLiteDataSet)
          {
            dataTable = new SQLiteDataTable(srcTableName);
            dataSet.Tables.Add(dataTable);
          }
          else
            dataTable = dataSet.Tables.Add(srcTableName);
        }

        return Fill(dataTable, (SQLiteDataReader)dataReader, dataSet, srcTable, startRecord, maxRecords);
      }
      else
        return base.Fill(dataSet, srcTable, dataReader, startRecord, maxRecords);
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod7"]/*'/>
    protected override int Fill(DataTable table, IDataReader dataReader)
    {
      int result = FillFromReader(table, dataReader);
      return result;
    }

    int FillFromReader(DataTable table, IDataReader dataReader)
    {
      // A DataTable fill has no DataSet or source name, so the private Fill receives nulls and
      // zero start and max records.
      if (dataReader is SQLiteDataReader)
        return Fill(table, (SQLiteDataReader)dataReader, null, null, 0, 0);
      else
        return base.Fill(table, dataReader);
    }

    int Fill(DataTable dataTable, SQLiteDataReader dataReader, DataSet dataSet, string srcTable, int startRecord, int maxRecords)
    {
      int result = 0;

      SQLiteDataTable wrappedDataTable = null;

      DataTableMapping tableMapping = null;
      // With no source name, as in a DataTable fill, the first table mapping is used if any exist.
      // Otherwise the mapping named by srcTable is used when present. With no mapping, column
      // names stay as the reader gives them.
      if (srcTable == null && GetTableMappings().Count > 0)
        tableMapping = GetTableMappings()[0];
      if (tableMapping == null && GetTableMappings().Contains(srcTable))
        tableMapping = GetTableMappings()[srcTable];

      wrappedDataTable = dataTable as SQLiteDataTable;
      Hashtable fieldMap = null;
      if (wrappedDataTable != null)
      {
        // Only a SQLiteDataTable supplies an ordinal map; for other tables fieldMap stays null and
        // no ordinals are recorded.
        fieldMap = wrappedDataTable.ColumnOrdinals;
      }
      ConfigureColumnsFromReader(dataTable, dataReader, tableMapping, ReturnProviderSpecificTypes, fieldMap);

      // With a DataSet, the inherited DataSet fill runs with the given start and max records;
      // otherwise the inherited DataTable fill runs. Either way the columns already exist from the
      // step above.
      if (dataSet != null)
        result = base.Fill(dataSet, srcTable, dataReader, startRecord, maxRecords);
      else
        result = base.Fill(dataTable, dataReader);

      return result;
    }

    internal static void ConfigureColumnsFromReader(DataTable dataTable, SQLiteDataReader dataReader, DataTableMapping tableMapping,
      bool returnProviderSpecificTypes, Hashtable fieldMap)
    {
      if (fieldMap != null)
      {
        // Cleared first so that ordinals from a previous fill do not survive.
        fieldMap.Clear();
      }

      // build columns from datareader
      int fieldCount = dataReader.FieldCount;

      // columnNames holds the unique names by reader ordinal. ArrayList.IndexOf compares with
      // Equals, so names that differ only in case count as distinct here.
      ArrayList columnNames = new ArrayList();
      for (int i = 0; i < fieldCount; ++i)
      {
        string columnName = dataReader.GetName(i);

        // the DataTable expects column names to be unique
        int columnIndex = columnNames.IndexOf(columnName);
        // A duplicate name gets the smallest numeric suffix unused by the earlier names and every
        // reader field: fields "id", "id", "id1" yield "id", "id2", "id1".
        if (0 <= columnIndex)
        {
          // The check looks at the names already chosen and at every reader field name, later ones
          // included, so a suffixed name never collides with a field still to come.
          int columnOffset = 1;
          do
          {
            string possibleColumnName = columnName + columnOffset.ToString();
            bool fieldFound = false;

            if (columnNames.IndexOf(possibleColumnName) >= 0)
              fieldFound = true;
            else
              for (int j = 0; j < fieldCount; ++j)
                if (dataReader.GetName(j) == possibleColumnName)
                {
                  fieldFound = true;
                  break;
                }

            if (!fieldFound)
              break;

            ++columnOffset;
          }
          while (true);

          columnName = columnName + columnOffset.ToString();
        }

        columnNames.Add(columnName);
      }

      // Second pass: each unique name, after mapping, is looked up in the table. A match reuses
      // that column; otherwise a column is appended.
      for (int i = 0; i < fieldCount; ++i)
      {
        string columnName = (string)columnNames[i];
        bool createColumn = false;

        // Mapping is applied before the existence check, so that check and new columns both use
        // the DataSet name.
        if (tableMapping != null && tableMapping.ColumnMappings.Contains(columnName))
          columnName = tableMapping.ColumnMappings[columnName].DataSetColumn;

        // dataTable was preconfigured and the column already exists, continue
        int columnIndex = dataTable.Columns.IndexOf(columnName);
        // createColumn set to true means the column already exists and none is added; the ordinal
        // map points reader field i at the existing column's index.
        if (0 <= columnIndex)
        {
          createColumn = true;
          if (fieldMap != null)
            fieldMap[i] = columnIndex;
        }

        if (!createColumn)
        {
          // The column type is the reader's CLR field type, or its provider-specific type when
          // ReturnProviderSpecificTypes is set.
          if (!returnProviderSpecificTypes)
            dataTable.Columns.Add(columnName, dataReader.GetFieldType(i));
          else
            dataTable.Columns.Add(columnName, dataReader.GetProviderSpecificFieldType(i));

          // A new column is last, so its index is Count - 1. Example: a table holding only name at
          // index 0, read with fields id and name, gets id at index 1 and the map {0: 1, 1: 0}.
          if (fieldMap != null)
            fieldMap[i] = dataTable.Columns.Count - 1;
        }
      }
    }

    /// <include file='Xmldocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod8"]/*'/>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "command", Justification = "AddToBatch works only with IDbCommand")]
    protected override int AddToBatch(IDbCommand command)
    {
      // Valid only between InitializeBatching and TerminateBatching.
      if (_batch == null)
        throw new ArgumentNullException("batch");

      // A clone is queued, so later changes to the passed command do not alter the queued entry.
      // The returned list index is the commandIdentifier that GetBatchedParameter later receives.
      return _batch.Add(((ICloneable)command).Clone());
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod9"]/*'/>
    protected override void ClearBatch()
    {
      // Empties the list but keeps it, so batching stays active.
      if (_batch != null)
        _batch.Clear();
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod10"]/*'/>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
    protected override int ExecuteBatch()
    {
      if (_batch == null)
        throw new ArgumentNullException("batch");

      // An empty batch executes nothing and reports 0 rows.
      if (_batch.Count == 0)
        return 0;

      int result = 0;

      // Commands run in queue order and their affected row counts are summed. The first failure
      // stops the loop, so later commands are not run.
      foreach (IDbCommand cmd in _batch)
      {
        try
        {
          result += cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
          // The failure is recorded on, and traced through, the native connection behind the
          // select command's active connection. Without a select command or an active connection,
          // it is only rethrown.
          SQLiteConnection conn = selectCommand != null ? selectCommand.GetActiveConnection() : null;
          if (conn != null)
          {
            InternalConnection connection = conn.GetNativeConnection();
            connection.SetException(ex);
            SQLiteMonitor.TraceException(ex, connection);
          }

          throw ex;
        }
      }
      return result;
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod11"]/*'/>
    protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
    {
      if (_batch == null)
        throw new ArgumentNullException("batch");

      // commandIdentifier is the index AddToBatch returned; parameterIndex selects from that
      // queued clone's own parameters.
      IDbCommand cmd = (IDbCommand)_batch[commandIdentifier];
      return (IDataParameter)cmd.Parameters[parameterIndex];
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod12"]/*'/>
    protected override void TerminateBatching()
    {
      // Dropping the list ends batching, and the batch methods throw until InitializeBatching runs
      // again.
      _batch = null;
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterMethod13"]/*'/>
    protected override void InitializeBatching()
    {
      _batch = new ArrayList();
    }

    #region Public properties

    /// <summary>
    /// Gets and sets count of the batched operations.
    /// </summary>
    public override int UpdateBatchSize
    {
      get
      {
        return _updateBatchSize;
      }
      set
      {
        _updateBatchSize = value;
      }
    }
    #endregion

    #region IDbDataAdapter Members

    #region SelectCommand
    /// <summary>
    /// Gets or sets a SQL statement used to select records in the data source.
    /// </summary>
    IDbCommand IDbDataAdapter.SelectCommand
    {
      get
      {
        // The explicit IDbDataAdapter members go through the typed accessors. Setting a command
        // that is not a SQLiteCommand throws InvalidCastException, while null is stored as null.
        return GetSelectCommand();
      }
      set
      {
        SetSelectCommand((SQLiteCommand)value);
      }
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterProperty2"]/*'/>
    public SQLiteCommand GetSelectCommand()
    {
      return selectCommand;
    }

    public void SetSelectCommand(SQLiteCommand value)
    {
      selectCommand = value;
    }
    #endregion

    #region Table mapping

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterPropertyTableMappings"]/*'/>
    public DataTableMappingCollection GetTableMappings()
    {
      return TableMappings;
    }

    #endregion

    #region InsertCommand

    /// <summary>
    /// Gets or sets a SQL statement that is executed to insert new records into the data source.
    /// </summary>
    IDbCommand IDbDataAdapter.InsertCommand
    {
      get
      {
        return GetInsertCommand();
      }
      set
      {
        SetInsertCommand((SQLiteCommand)value);
      }
    }

    public SQLiteCommand GetInsertCommand()
    {
      return insertCommand;
    }

    public void SetInsertCommand(SQLiteCommand value)
    {
      insertCommand = value;
    }
    #endregion

    #region UpdateCommand

    /// <summary>
    /// Gets or sets a SQL statement that is executed to update records in the data source.
    /// </summary>
    IDbCommand IDbDataAdapter.UpdateCommand
    {
      get
      {
        return GetUpdateCommand();
      }
      set
      {
        SetUpdateCommand((SQLiteCommand)value);
      }
    }

    public SQLiteCommand GetUpdateCommand()
    {
      return updateCommand;
    }

    public void SetUpdateCommand(SQLiteCommand value)
    {
      updateCommand = value;
    }
    #endregion

    #region DeleteCommand

    /// <summary>
    /// Gets or sets a SQL statement that is executed to delete records from the data source.
    /// </summary>
    IDbCommand IDbDataAdapter.DeleteCommand
    {
      get
      {
        return GetDeleteCommand();
      }
      set
      {
        SetDeleteCommand((SQLiteCommand)value);
      }
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterProperty3"]/*'/>
    public SQLiteCommand GetDeleteCommand()
    {
      return deleteCommand;
    }

    public void SetDeleteCommand(SQLiteCommand value)
    {
      deleteCommand = value;
    }
    #endregion

    #endregion

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterEvents13"]/*'/>
    public void AddRowUpdatingHandler(SqliteEventHandler value)
    {
      // The public RowUpdating list; SQLiteCommandBuilder attaches its handler here.
      Events.AddHandler(EventRowUpdating, value);
    }

    public void RemoveRowUpdatingHandler(SqliteEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdating, value);
    }

    /// <include file='XmlDocuments/SQLiteDataAdapter.xml' path='docs/item[@name="SQLiteDataAdapterEvents44"]/*'/>
    public void AddRowUpdatedHandler(SqliteProgressHandler value)
    {
      Events.AddHandler(EventRowUpdated, value);
    }

    public void RemoveRowUpdatedHandler(SqliteProgressHandler value)
    {
      Events.RemoveHandler(EventRowUpdated, value);
    }

    /// <summary>
    /// The internal lists use separate keys, so their handlers run apart from the public ones, in
    /// the order OnRowUpdating and OnRowUpdated set.
    /// </summary>
    internal void AddInternalRowUpdatingHandler(SqliteEventHandler value)
    {
      Events.AddHandler(EventRowUpdatingS, value);
    }

    internal void RemoveInternalRowUpdatingHandler(SqliteEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdatingS, value);
    }

    internal void AddInternalRowUpdatedHandler(SqliteProgressHandler value)
    {
      Events.AddHandler(EventRowUpdatedS, value);
    }

    internal void RemoveInternalRowUpdatedHandler(SqliteProgressHandler value)
    {
      Events.RemoveHandler(EventRowUpdatedS, value);
    }

    #region Private Static Methods and Properties

    /// <summary>
    /// Each key is a distinct object whose identity selects one handler list in Events; the S keys
    /// hold the internal handlers.
    /// </summary>
    static readonly object EventRowUpdated = new object();
    static readonly object EventRowUpdating = new object();

    static readonly object EventRowUpdatedS = new object();
    static readonly object EventRowUpdatingS = new object();
    #endregion
  }
}

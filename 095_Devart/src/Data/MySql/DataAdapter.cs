/*
 * Connects MySQL readers and commands to ADO.NET DataSets and carries the local transaction and
 * column-description types the provider uses. MySqlDataAdapter fills tables from a MySqlDataReader
 * in three steps: it creates the missing columns from the reader's metadata, lets the base
 * DbDataAdapter load the rows, and remembers the reader's auto-increment column in identityColumn.
 * OnRowUpdated later writes the server-generated id back into that column, so the last Fill
 * decides which column receives ids. For batched updates the base class calls InitializeBatching,
 * then AddToBatch and ExecuteBatch, then TerminateBatching, and the batch list exists only inside
 * that window. LocalTransaction sends BEGIN when it is built and registers itself on the
 * connection; Commit, Rollback and Dispose all end by unregistering it.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Devart.Common;
using System.IO;
using Devart.Data.MySql.Devart.Data.MySql98838;
using System.Security.Permissions;

namespace Devart.Data.MySql
{
  [DesignerSerializer("Devart.Data.MySql.Design.MySqlDataAdapterSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [LocalizedDescription("DbDataAdapter_Description")]
  [DesignerSerializer("Devart.Data.MySql.Design.MySqlDataAdapterSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DefaultEvent("RowUpdated")]
  [ToolboxItem(true)]
  [Designer("Devart.Data.MySql.Design.MySqlDataAdapterDesigner, Devart.Data.MySql.Design")]
  [DesignTimeVisible(true)]
  internal partial class MySqlDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter, global::Devart.SytaTor.Data.IDbDataAdapterExtension
  {
    /// <summary>
    /// These four fields back both the IDbDataAdapter properties and the Get/Set methods. Only the
    /// select command is also copied to the base class, and only when
    /// SqlStringHelper.UseBaseCommandProperties() returns true.
    /// </summary>
    private MySqlCommand selectCommand;
    private MySqlCommand insertCommand;
    private MySqlCommand updateCommand;
    private MySqlCommand deleteCommand;
    /// <summary>
    /// This flag is static, so it is shared by every adapter in the process. When it is false, Fill
    /// skips auto-increment detection even if MissingSchemaAction is AddWithKey.
    /// </summary>
    private static bool addWithKeyEnabled=true;
    /// <summary>
    /// Fill sets this field when the reader exposes an auto-increment column and sets it to null
    /// when it does not. OnRowUpdated reads it to store the generated id in each updated row.
    /// </summary>
    private DataColumn identityColumn;
    /// <summary>
    /// Each designed flag makes the matching *Supported check return true even while the command
    /// field is null.
    /// </summary>
    private bool selectCommandDesigned;
    private bool insertCommandDesigned;
    private bool updateCommandDesigned;
    private bool deleteCommandDesigned;
    /// <summary>
    /// These objects serve only as keys into the component's Events list. The internal keys let
    /// provider code subscribe separately from the public RowUpdating and RowUpdated handlers.
    /// </summary>
    private static readonly object rowUpdatedEvent = new object();
    private static readonly object rowUpdatingEvent = new object();
    private static readonly object internalRowUpdatedEvent = new object();
    private static readonly object internalRowUpdatingEvent = new object();
    /// <summary>
    /// The batch list is null outside a batching session. AddToBatch, ExecuteBatch and
    /// GetBatchedParameter throw ArgumentNullException when it is null.
    /// </summary>
    private ArrayList batch = null;
    /// <summary>
    /// The default of 1 sends one statement per row. The property setter stores any value without a
    /// range check.
    /// </summary>
    private int updateBatchSize = 1;

    #region Constructors

    public MySqlDataAdapter()
    {
    }

    public MySqlDataAdapter(MySqlCommand selectCommand)
    {
      SetSelectCommand(selectCommand);
    }

    public MySqlDataAdapter(string selectCommandText, string connectionString)
    {
        // The new connection belongs to the new command and is not opened here.
        SetSelectCommand(new MySqlCommand(selectCommandText, new MySqlConnection(connectionString)));
    }

    public MySqlDataAdapter(string selectCommandText, MySqlConnection connection)
    {
      SetSelectCommand(new MySqlCommand(selectCommandText, connection));
    }
    #endregion

    #region Properties

    System.Data.IDbCommand IDbDataAdapter.SelectCommand
    {
        get
        {
            return GetSelectCommand();
        }
        set
        {
            SetSelectCommand((MySqlCommand)value);
        }
    }

    public MySqlCommand GetSelectCommand()
    {
      return selectCommand;
    }

    public void SetSelectCommand(MySqlCommand value)
    {
      selectCommand = value;
      // The base class keeps its own SelectCommand. It only sees this command when the helper
      // allows it; otherwise only the private field holds it.
      if (SqlStringHelper.UseBaseCommandProperties())
        base.SelectCommand = value;
    }

    public DataTableMappingCollection GetTableMappings()
    {
      return this.TableMappings;
    }

    bool TableMappingsSupported()
    {
      // Returns false both for a null collection and for an empty one.
      return this.TableMappings != null && this.TableMappings.Count > 0;
    }

    void ResetTableMappings()
    {
      this.TableMappings.Clear();
    }

    bool SelectCommandSupported()
    {
      return selectCommandDesigned || GetSelectCommand() != null;
    }

    System.Data.IDbCommand IDbDataAdapter.InsertCommand
    {
        get
        {
            return GetInsertCommand();
        }
        set
        {
            SetInsertCommand((MySqlCommand)value);
        }
    }

    public MySqlCommand GetInsertCommand()
    {
      return insertCommand;
    }

    public void SetInsertCommand(MySqlCommand value)
    {
      insertCommand = value;
    }

    bool InsertCommandSupported()
    {
      return insertCommandDesigned || GetInsertCommand() != null;
    }

    System.Data.IDbCommand IDbDataAdapter.UpdateCommand
    {
      get
      {
          return GetUpdateCommand();
      }
      set
      {
          SetUpdateCommand((MySqlCommand)value);
      }
    }

    public MySqlCommand GetUpdateCommand()
    {
      return updateCommand;
    }

    public void SetUpdateCommand(MySqlCommand value)
    {
      updateCommand = value;
    }

    bool UpdateCommandSupported()
    {
      return updateCommandDesigned || GetUpdateCommand() != null;
    }

    System.Data.IDbCommand IDbDataAdapter.DeleteCommand
    {
      get
      {
          return GetDeleteCommand();
      }
      set
      {
          SetDeleteCommand((MySqlCommand)value);
      }
    }

    public MySqlCommand GetDeleteCommand()
    {
      return deleteCommand;
    }

    public void SetDeleteCommand(MySqlCommand value)
    {
      deleteCommand = value;
    }

    bool DeleteCommandSupported()
    {
      return deleteCommandDesigned || GetDeleteCommand() != null;
    }

    public static bool GetAddWithKeyEnabled()
    {
      return addWithKeyEnabled;
    }

    public static void SetAddWithKeyEnabled(bool value)
    {
      addWithKeyEnabled = value;
    }

    #endregion Properties

    public void AddRowUpdatingHandler(MySqlRowUpdatingEventHandler value)
    {
        Events.AddHandler(rowUpdatingEvent, value);
    }

    public void RemoveRowUpdatingHandler(MySqlRowUpdatingEventHandler value)
    {
        Events.RemoveHandler(rowUpdatingEvent, value);
    }

    public void AddRowUpdatedHandler(MySqlRowUpdatedEventHandler value)
    {
        Events.AddHandler(rowUpdatedEvent, value);
    }

    public void RemoveRowUpdatedHandler(MySqlRowUpdatedEventHandler value)
    {
        Events.RemoveHandler(rowUpdatedEvent, value);
    }

    internal void AddInternalRowUpdatingHandler(MySqlRowUpdatingEventHandler value)
    {
        Events.AddHandler(internalRowUpdatingEvent, value);
    }

    internal void RemoveInternalRowUpdatingHandler(MySqlRowUpdatingEventHandler value)
    {
        Events.RemoveHandler(internalRowUpdatingEvent, value);
    }

    internal void AddInternalRowUpdatedHandler(MySqlRowUpdatedEventHandler value)
    {
        Events.AddHandler(internalRowUpdatedEvent, value);
    }

    internal void RemoveInternalRowUpdatedHandler(MySqlRowUpdatedEventHandler value)
    {
        Events.RemoveHandler(internalRowUpdatedEvent, value);
    }

    #region Methods

    /// <summary>
    /// Dropping the references does not dispose the commands themselves; only base.Dispose runs any
    /// further cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        selectCommand = null;
        insertCommand = null;
        updateCommand = null;
        deleteCommand = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Scans the reader's column metadata in order and stops at the first auto-increment column. It
    /// returns that column's name, puts its TableName in schemaSchema and its SchemaName in
    /// schemaName. With null metadata or no auto-increment column, all three results are null.
    /// Example: columns id (auto-increment, table t, schema db) and name give "id", schemaSchema
    /// "t" and schemaName "db".
    /// </summary>
    private string GetSchemaType(MySqlDataReader dataReader, out string schemaSchema, out string schemaName)
    {
        schemaSchema = null;
        schemaName = null;
        ColumnMetadata[] multipleResults = dataReader.GetColumnMetadata();

        if (multipleResults != null)
        {
            for (int i = 0; i < multipleResults.Length; i++)
            {
                if (multipleResults[i].IsAutoIncrement())
                {
                    schemaSchema = multipleResults[i].TableName;
                    schemaName = multipleResults[i].SchemaName;
                    return multipleResults[i].ColumnName;
                }
            }
        }
        return null;
    }

    protected override int Fill(DataSet dataSet, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
    {
        // Both the static switch and AddWithKey must be set. The metadata is read before
        // FillDataSet runs. A reader that is not a MySqlDataReader fails the cast with
        // InvalidCastException.
        if (addWithKeyEnabled && MissingSchemaAction == MissingSchemaAction.AddWithKey)
        {
            string schemaSchema, schemaName;
            string schemaType = GetSchemaType((MySqlDataReader)dataReader, out schemaSchema, out schemaName);

            int num = FillDataSet(dataSet, srcTable, dataReader, startRecord, maxRecords);

            if (schemaType != null)
            {
                // Without a mapping for srcTable, the DataSet table carries the srcTable name and
                // the column keeps its reader name. With a mapping, the table name comes from
                // DataSetTable and the column name from its column mapping if one exists. Example:
                // Table→Orders with id→OrderId gives Orders.OrderId.
                if (TableMappings == null || TableMappings.Count == 0 || !TableMappings.Contains(srcTable))
                {
                    DataTable table = dataSet.Tables[srcTable];
                    this.identityColumn = table.Columns[schemaType];
                }
                else
                {
                    DataTableMapping table = TableMappings[srcTable];
                    DataTable dataTable = dataSet.Tables[table.DataSetTable];
                    if(table.ColumnMappings.Contains(schemaType))
                        this.identityColumn = dataTable.Columns[table.ColumnMappings[schemaType].DataSetColumn];
                    else
                        this.identityColumn = dataTable.Columns[schemaType];
                }

                // Takes the connection from the select command, so this path expects a select
                // command to be set. The schema name is passed before the table name.
                CollationHelper.ConfigureAutoIncrementColumn(this.identityColumn, selectCommand.GetConnection(), schemaName, schemaSchema);

                return num;
            }

            // Clearing the field stops later updates from writing ids into a column left over from
            // an earlier fill.
            this.identityColumn = null;
            return num;
        }
        return FillDataSet(dataSet, srcTable, dataReader, startRecord, maxRecords);
    }

    protected override int Fill(DataTable[] dataTables, IDataReader dataReader, int startRecord, int maxRecords)
    {
        // Only the first table is filled; startRecord and maxRecords are ignored, and the static
        // flag decides whether the identity column is detected.
        return Fill(dataTables[0], dataReader, addWithKeyEnabled);
    }

    /// <summary>
    /// Repeats the DataSet overload's identity detection for a single table. No source table name
    /// is known here, so the mapping is found by the DataSet-side table name through
    /// IndexOfDataSetTable and GetByDataSetTable.
    /// </summary>
    private int Fill(DataTable dataTable, IDataReader dataReader, bool inferSchema)
    {
      int num;

      if (inferSchema && MissingSchemaAction == MissingSchemaAction.AddWithKey)
      {
          string schemaSchema, schemaName;
          string schemaType = GetSchemaType((MySqlDataReader)dataReader, out schemaSchema, out schemaName);

          // Because dataReader is typed as IDataReader, this call resolves to the six-argument
          // wrapper, which passes a null DataSet and a null srcTable. The row-loading overload
          // then uses TableMappings[0] for column names if any mapping exists.
          num = Fill(new DataTable[] { dataTable }, dataReader, null, null, 0, 0);

          if (schemaType != null)
          {
              if (TableMappings == null || TableMappings.Count == 0 || TableMappings.IndexOfDataSetTable(dataTable.TableName) < 0)
              {
                  this.identityColumn = dataTable.Columns[schemaType];
              }
              else
              {
                  DataTableMapping table = TableMappings.GetByDataSetTable(dataTable.TableName);
                  if (table.ColumnMappings.Contains(schemaType))
                      this.identityColumn = dataTable.Columns[table.ColumnMappings[schemaType].DataSetColumn];
                  else
                      this.identityColumn = dataTable.Columns[schemaType];
              }

              CollationHelper.ConfigureAutoIncrementColumn(this.identityColumn, selectCommand.GetConnection(), schemaName, schemaSchema);

              return num;
          }

          this.identityColumn = null;
          return num;
      }

      return Fill(new DataTable[] { dataTable }, dataReader, null, null, 0, 0);
    }

    /// <exclude/>
    internal int FillFromReader(DataTable dataTable, IDataReader dataReader, bool inferSchema)
    {
        return Fill(dataTable, dataReader, inferSchema);
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      return new MySqlRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      return new MySqlRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Internal handlers run before the public ones. Arguments of any other type raise no handler
    /// at all, and base.OnRowUpdating is not called.
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      MySqlRowUpdatingEventArgs mySqlValue = value as MySqlRowUpdatingEventArgs;

      if (mySqlValue != null)
      {
          MySqlRowUpdatingEventHandler handler = (MySqlRowUpdatingEventHandler)Events[internalRowUpdatingEvent];

          if (handler != null)
              handler(this, mySqlValue);

          handler = (MySqlRowUpdatingEventHandler)Events[rowUpdatingEvent];

          if (handler != null)
              handler(this, mySqlValue);
      }
    }

    /// <summary>
    /// The order is the reverse of OnRowUpdating: public handlers run first, then internal ones.
    /// The identity write-back that follows runs for any argument type.
    /// </summary>
    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      MySqlRowUpdatedEventArgs mySqlValue = value as MySqlRowUpdatedEventArgs;

      if (mySqlValue != null)
      {
          MySqlRowUpdatedEventHandler handler = (MySqlRowUpdatedEventHandler)Events[rowUpdatedEvent];

          if (handler != null)
              handler(this, mySqlValue);

          handler = (MySqlRowUpdatedEventHandler)Events[internalRowUpdatedEvent];

          if (handler != null)
              handler(this, mySqlValue);
      }

      DataRow dataRow = value.Row;
      // The write-back happens only if the row is not deleted, the update had no errors, the
      // column belongs to this row's table, and the current value is null according to
      // SqlStringHelper.IsNullValue. Modified rows with a null id are included. Handlers run
      // before this, so they still see the null. Example: an inserted row with a null id gets 42
      // when the command's GetLastInsertId returns 42.
      if (identityColumn != null && dataRow.RowState != DataRowState.Deleted && value.Status != UpdateStatus.ErrorsOccurred && 
          dataRow.Table.Columns.IndexOf(identityColumn) >= 0 && SqlStringHelper.IsNullValue(dataRow[identityColumn]))
      {
          dataRow[identityColumn] = ((MySqlCommand)value.Command).GetLastInsertId();
      }
    }

    /// <summary>
    /// Adds a MySqlCommand to the current batch.
    /// </summary>
    /// <param name="command">
    /// The MySqlCommand to add to the Batch for preparation.
    /// </param>
    /// <value>
    /// The MySqlCommand.
    /// </value>
    /// <returns>
    /// The return value is the index of the added command.  All 
    /// MySqlCommand have an Identifier which is their index within the 
    /// Batch.
    /// </returns>
    protected override int AddToBatch(IDbCommand command)
    {
      if(batch==null)
        throw new ArgumentNullException("batch");
      // A clone of the command is stored, not the command itself. The index returned by
      // ArrayList.Add is the identifier that GetBatchedParameter later receives.
      return batch.Add(((ICloneable)command).Clone());
    }

    /// <summary>
    /// Removes all MySqlCommand objects from the Batch.
    /// </summary>
    protected override void ClearBatch()
    {
      batch.Clear();
    }

    /// <summary>
    /// Executes the Batch.
    /// </summary>
    /// <returns>The number of records affected by execution.</returns>
    protected override int ExecuteBatch()
    {
      if(batch==null)
        throw new ArgumentNullException("batch");

      // An empty batch returns 0 without touching the connection.
      if(batch.Count==0)
        return 0;

      // The connection comes from the first command that has one, checked in the order select,
      // insert, update, delete.
      MySqlConnection connection = GetConnection();
      if(connection == null)
        throw new ArgumentNullException("connection");

      // Servers older than 4.1, where version 4.1.0 maps to 40100, and embedded connections run
      // each command separately. The return value is then the sum of the counts of all commands.
      if(CollationHelper.GetVersionNumber(connection.GetBaseServerVersion()) < 40100 || CollationHelper.GetVersionNumber(connection.GetEffectiveServerVersion()) < 40100 || connection.GetEmbedded())
      {
        int ret=0;
        foreach(MySqlCommand comm in batch)
          ret += comm.ExecuteNonQuery();

        return ret;
      }

      // Joins the statements with ';' and ends the buffer with a single zero byte. Example: three
      // queued commands produce stmt1;stmt2;stmt3 followed by 0x0. From each prepared statement,
      // maxlen-1 bytes are copied.
      MemoryStream ms = new MemoryStream();

      for(int i=0; i < batch.Count; i++)
      {
        if(i > 0)
          ms.WriteByte((byte)';');

        SqlStatementPreparer stmt = new SqlStatementPreparer((MySqlCommand)batch[i], false, 0, 0);
        int maxlen;
        ArrayList parameters;
        byte[] bytes = stmt.GetStatementBytes(out maxlen, out parameters);
        ms.Write(bytes, 0, maxlen-1);
      }

      ms.WriteByte(0x0);
      try
      {
        // GetBuffer exposes the stream's internal array, which can be longer than the data, so the
        // exact length is passed with it.
        connection.GetProtocolHandler().ExecuteQuery(ms.GetBuffer(), (int)ms.Length, false, "update");
        connection.GetProtocolHandler().ReadResult(false);
      }
      catch(Exception e)
      {
        // On failure the exception goes to session error handling, is traced, and is raised on the
        // connection's error event. The bare throw then rethrows the original exception with its
        // stack.
        MySqlConnectionImpl se = connection.GetRequiredSession();
        se.HandleSessionError(e);
        CollectionFactory.TraceError(e, se);
        connection.RaiseErrorEvent(e);
        throw;
      }

      // The affected-row count that the protocol handler reports after ReadResult is cast to int.
      // The per-command path above returns the sum of each ExecuteNonQuery count instead.
      return (int)connection.GetProtocolHandler().GetAffectedRows();
    }

    /// <summary>
    /// The specified parameter within the specified command in the current Batch.
    /// </summary>
    /// <param name="commandIdentifier">
    /// The index of the command.
    /// </param>
    /// <param name="parameterIndex">
    /// The index of the parameter within the command.
    /// </param>
    /// <returns>
    /// A parameter within the Batch.
    /// </returns>
    protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
    {
      if(batch==null)
        throw new ArgumentNullException("batch");

      // commandIdentifier is the index AddToBatch returned. The parameter is found by position
      // through the IList view of the command's parameter collection.
      IDbCommand command = (IDbCommand)batch[commandIdentifier];
      return (IDataParameter)((IList)command.Parameters)[parameterIndex];
    }

    /// <summary>
    /// Terminates batching processing.
    /// </summary>
    protected override void TerminateBatching()
    {
      batch=null;
    }

    /// <summary>
    /// Initializes the batching process.
    /// </summary>
    protected override void InitializeBatching()
    {
      batch=new ArrayList();
    }

    /// <summary>
    /// Gets or sets a value indicating the maximum number of changes that can be made to a table in one batch on the database.
    /// </summary>
    /// <returns>The maximum number of changes that can be made to a table in one bath. If this property is set to 1,
    /// there will be no grouping of statements and they will be send to the database one at a time.
    /// </returns>
    public override int UpdateBatchSize
    {
      get
      {
        return updateBatchSize;
      }
      set
      {
        updateBatchSize = value;
      }
    }

    /// <summary>
    /// Returns null only when no command has a connection; ExecuteBatch turns that into
    /// ArgumentNullException.
    /// </summary>
    MySqlConnection GetConnection()
    {
        if (selectCommand != null && selectCommand.GetConnection() != null)
        {
            return selectCommand.GetConnection();
        }
        else if (insertCommand != null && insertCommand.GetConnection() != null)
        {
            return insertCommand.GetConnection();
        }
        else if (updateCommand != null && updateCommand.GetConnection() != null)
        {
            return updateCommand.GetConnection();
        }
        else if (deleteCommand != null && deleteCommand.GetConnection() != null)
        {
            return deleteCommand.GetConnection();
        }
        else
            return null;
    }

    /// <summary>
    /// For MySqlDataReader it resolves the target table name through TableMappings and creates the
    /// table when missing. A MySqlDataSet gets a MySqlDataTable, and any other DataSet gets a plain
    /// table. Example: mapping Table→Customers on an empty DataSet creates Customers. Other readers
    /// go straight to base.Fill.
    /// </summary>
    private int FillDataSet(DataSet ds, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
    {
        if (dataReader is MySqlDataReader)
        {
            string neededTableName = srcTable;

            if (TableMappings.Contains(srcTable))
                neededTableName = TableMappings[srcTable].DataSetTable;

            DataTable tableToFill = ds.Tables[neededTableName];
            if (tableToFill == null)
            {
                if(ds is MySqlDataSet)
                {
                    tableToFill = new MySqlDataTable(neededTableName);
                    ds.Tables.Add(tableToFill);
                }
                else
                    tableToFill = ds.Tables.Add(neededTableName);
            }

            DataTable[] data = new DataTable[] { tableToFill };

            // Passing the DataSet selects the DataSet form of base.Fill in the overload below.
            return Fill(data, (MySqlDataReader)dataReader, ds, srcTable, startRecord, maxRecords);
        }

        return base.Fill(ds, srcTable, dataReader, startRecord, maxRecords);
    }

    private int Fill(DataTable[] dataTables, IDataReader dataReader, DataSet dataSet, string srcTable, int startRecord, int maxRecords)
    {
        // This wrapper drops dataSet and srcTable, so its callers always reach the table form of
        // base.Fill.
        if (dataReader is MySqlDataReader)
        {
            return Fill(dataTables, (MySqlDataReader)dataReader, null, null, startRecord, maxRecords);
        }

        return base.Fill(dataTables, dataReader, startRecord, maxRecords);
    }

    /// <summary>
    /// Adds the columns before base.Fill loads rows, so columns the table lacks get types from the
    /// reader. With no srcTable and at least one mapping, the first mapping applies; otherwise the
    /// mapping for srcTable applies, if any.
    /// </summary>
    private int Fill(DataTable[] dataTables, MySqlDataReader mySqlDataReader, DataSet dataSet, string srcTable, int startRecord, int maxRecords)
    {
      int inserted = 0;

      DataTable tableToFill = null;
      if (dataTables != null && dataTables.Length != 0 && dataTables[0] != null)
      {
          tableToFill = dataTables[0];

          DataTableMapping tableMapping = null;

          if (srcTable == null && TableMappings.Count > 0)
              tableMapping = TableMappings[0];

          if (tableMapping == null && TableMappings.Contains(srcTable))
              tableMapping = TableMappings[srcTable];

          MySqlDataAdapter.ConfigureColumns(tableToFill, mySqlDataReader, tableMapping, this.MissingSchemaAction, this.ReturnProviderSpecificTypes);
      }

      if (dataSet != null)
      {
          inserted = base.Fill(dataSet, srcTable, mySqlDataReader, startRecord, maxRecords);
      }
      else
      {
          inserted = base.Fill(dataTables, mySqlDataReader, startRecord, maxRecords);
      }

      if (tableToFill != null)
      {
          // The BeginLoadData/EndLoadData pair runs after the rows are already loaded and adds no
          // data.
          tableToFill.BeginLoadData();
          tableToFill.EndLoadData();
      }
      return inserted;
    }

    /// <summary>
    /// Gets the reader's names, passes them through GenerateColumnNames, and maps each generated
    /// name through the column mapping. It adds a column of the reader's type only when the table
    /// lacks it and ShouldUseHintColumn returns false. Existing columns keep their type. Example:
    /// if name is generated for column 1 and mapped to CustomerName, a string column CustomerName
    /// is added.
    /// </summary>
    internal static void ConfigureColumns(DataTable dt, MySqlDataReader dr, DataTableMapping tableMapping, MissingSchemaAction schemaAction, bool retProvType)
    {
      int nr_fields = dr.FieldCount;
      string[] columnNames = new string[nr_fields];

      int cnr;
      for (cnr = 0; cnr < nr_fields; cnr++)
        columnNames[cnr] = dr.GetName(cnr);

      string[] mappedColNames = GenerateColumnNames(columnNames);

      for (int i = 0; i < nr_fields; i++)
      {
        // ReturnProviderSpecificTypes chooses between the provider type and the .NET type.
        // schemaAction is used only by the hint-column check.
        Type t = retProvType ? dr.GetProviderSpecificFieldType(i) : dr.GetFieldType(i);

        string mappedcol = mappedColNames[i];
        if (tableMapping != null && tableMapping.ColumnMappings.Contains(mappedcol))
          mappedcol = tableMapping.ColumnMappings[mappedcol].DataSetColumn;

        if (dt.Columns[mappedcol] == null)
        {
            if (!ShouldUseHintColumn(mappedcol, dt.TableName, schemaAction))
                dt.Columns.Add(mappedcol, t);
        }
      }
    }

    #endregion Methods
  }

  /// <summary>
  /// Provides a set of methods and properties that enable to send transactional SQL commands to MySQL.
  /// </summary>
  internal partial class LocalTransaction: DbTransactionBase
  {
    private MySqlConnection connection;
    private IsolationLevel iso;
    /// <summary>
    /// isopened becomes true once BEGIN succeeds and false after commit or disposal. Dispose rolls
    /// back only while it is true.
    /// </summary>
    bool isopened;

    internal LocalTransaction(MySqlConnection connection)
      : this(connection, IsolationLevel.Unspecified)
    {
    }

    /// <summary>
    /// Refuses to start inside an enlisted distributed transaction. It may send SET TRANSACTION
    /// ISOLATION LEVEL, then always sends BEGIN. isopened and connection.activeTransaction are set
    /// only after both succeed, and the helper command is disposed on every path.
    /// </summary>
    internal LocalTransaction(MySqlConnection connection, IsolationLevel level)
    {
        CollectionFactory.TraceConnectionEvent(MonitorTracePoint.BeforeEvent, connection);

        this.connection = connection;
		
		if(connection.GetRequiredSession().GetEnlistedTransaction() != null)
			throw new System.InvalidOperationException("Local transaction can not be started while in a distributed transaction.");

		this.iso = level;

		MySqlCommand cmd = new MySqlCommand("", this);

		try
		{
		  // Unspecified sends no SET statement. Any level other than the four listed throws
		  // NotSupportedException before BEGIN, so nothing is registered. Example: RepeatableRead
		  // sends SET TRANSACTION ISOLATION LEVEL REPEATABLE READ.
		  if(level != System.Data.IsolationLevel.Unspecified)
		  {
			string strIso="";
			switch(level)
			{
			  case System.Data.IsolationLevel.ReadCommitted:
			  	strIso="READ COMMITTED";
				break;
			  case System.Data.IsolationLevel.ReadUncommitted:
			  	strIso="READ UNCOMMITTED";
				break;
			  case System.Data.IsolationLevel.RepeatableRead:
			  	strIso="REPEATABLE READ";
				break;
			  case System.Data.IsolationLevel.Serializable:
			  	strIso="SERIALIZABLE";
				break;
			  default:
			  	throw new NotSupportedException("Isolation level "+level.ToString()+" is not supported.");
			};
			cmd.CommandText = "SET TRANSACTION ISOLATION LEVEL " + strIso;
			cmd.ExecuteNonQuery();
		  }
		  cmd.CommandText = "BEGIN";
		  cmd.ExecuteNonQuery();
          isopened = true;

          connection.activeTransaction = this;
          CollectionFactory.TraceConnectionEvent(MonitorTracePoint.AfterEvent, connection);
		}
		catch(Exception e)
		{
		  CollectionFactory.TraceError(e, connection);
		  throw;
		}
        finally
        {
            cmd.Dispose();
        }
	}

    /// <summary>
    /// A second call returns at once. The transaction is unregistered from the connection first. It
    /// is rolled back only while still open and while the inner connection exists and is not
    /// broken. Afterwards the connection field is null, so DbConnection and GetConnection return
    /// null.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!disposing || this.disposed)
        return;

      if (this.GetConnection() != null)
      {
          this.GetConnection().activeTransaction = null;
          if (this.isopened && this.GetConnection().GetInnerConnection() != null && !this.GetConnection().GetInnerConnection().IsBroken())
			  {
                    this.BeginTrace(MySqlTrace.Rollback, connection);
					this.GetConnection().RollbackTransaction();
                    this.EndTrace(MySqlTrace.Rollback, connection);
				}
      }

      this.isopened = false;

      this.disposed = true;
      this.connection = null;
    }

    #region Methods

    public override void Commit()
    {
	  this.CheckState();
      SqlStringHelper.CheckConnectionOpen(connection);
      this.BeginTrace(MySqlTrace.Commit, connection);
      connection.CommitTransaction();
      this.EndTrace(MySqlTrace.Commit, connection);
      // Clearing isopened before Dispose keeps Dispose from rolling back the work that was just
      // committed.
      isopened = false;

      Dispose(true);
    }

    public override void Rollback()
    {
	  this.CheckState();
      SqlStringHelper.CheckConnectionOpen(connection);
      // There is no explicit rollback here; Dispose does it because isopened is still true.
      Dispose(true);
    }

    /// <summary>
    /// Creates a new savepoint in the transaction that can be used to roll back a portion of the transaction, and also specifies the savepoint name.
    /// </summary>
    public void CreateSavepoint(string name)
    {
	  this.CheckState();
      SqlStringHelper.CheckConnectionOpen(connection);
      this.BeginTrace(MySqlTrace.Savepoint, connection);
      // The savepoint name is quoted by CollationHelper.QuoteIdentifier before it is put into the
      // statement; the command runs on the connection.
      MySqlCommand command = new MySqlCommand("SAVEPOINT " + CollationHelper.QuoteIdentifier(name), connection);
      command.ExecuteNonQuery();
      this.EndTrace(MySqlTrace.Savepoint, connection);
    }

    /// <summary>
    /// Rolls back a transaction from a pending savepoint state.
    /// </summary>
    /// <param name="name">The name of the savepoint.</param>
    /// <remarks>
    /// <para>
    /// <c>RollbackToSavepoint</c> is used to roll back a transaction from a pending savepoint state.  
    /// </para>
    /// <para>
    /// The <see cref="Commit"/> method or <see cref="Rollback()"/> method should still be called in order to terminate the transaction to release any locks.
    /// </para>
    /// </remarks>
    public void RollbackToSavepoint(string name)
    {
	  this.CheckState();
      SqlStringHelper.CheckConnectionOpen(connection);
      this.BeginTrace(MySqlTrace.RollBackToSavepoint, connection);
      MySqlCommand command = new MySqlCommand("ROLLBACK TO SAVEPOINT " + CollationHelper.QuoteIdentifier(name), connection);
      command.ExecuteNonQuery();
      this.EndTrace(MySqlTrace.RollBackToSavepoint, connection);
    }

    /// <summary>
    /// Removes the specified savepoint from the transaction.  This function does not commit the current transaction.
    /// </summary>
    /// <param name="name"></param>
    public void ReleaseSavepoint(string name)
    {
	  this.CheckState();
      SqlStringHelper.CheckConnectionOpen(connection);
      // Unlike the other savepoint methods, this one writes no Begin/End trace.
      MySqlCommand command = new MySqlCommand("RELEASE SAVEPOINT " + CollationHelper.QuoteIdentifier(name), connection);
      command.ExecuteNonQuery();
    }
    #endregion Methods

    #region Properties

    /// <summary>
    /// Gets the <see cref="DbConnection"/> object associated with the transaction, or <b>null</b> if the transaction is no longer valid.
    /// </summary>
    protected override DbConnection DbConnection
    {
      get
      {
        return connection;
      }
    }

    /// <summary>
    /// Specifies the <see cref="IsolationLevel"/> for this transaction.
    /// </summary>
    public override System.Data.IsolationLevel IsolationLevel
    {
      get
      {
        return iso;
      }
    }

    public MySqlConnection GetConnection()
    {
      return connection;
    }

    #endregion Properties
  }

  /// <exclude/>
  internal struct CharsetInfo
  {
    public int CharsetNumber;
    public string CharsetName;
    public string CollationName;
    public System.Text.Encoding Encoding;

    internal CharsetInfo(int charsetNumber, string charsetName, string collationName, string encodingName)
    {
      CharsetNumber = charsetNumber;
      CharsetName = charsetName;
      CollationName = collationName;
      // The encoding is looked up once, by name, when the value is built. Encoding.GetEncoding
      // throws for a name it does not know.
      Encoding = System.Text.Encoding.GetEncoding(encodingName);
    }
  }

  /// <exclude/>
  internal struct ColumnDefinition
  {
    public string ColumnName;
    public string TableName;
    public string OriginalName;
    public MySqlFieldType FieldType;
    public uint Length;
    public uint MaxLength;
    public int Decimals;
    public int Flags;

    /// <summary>
    /// The other metadata slots get empty strings or 0. Lengths above int.MaxValue become
    /// uint.MaxValue, which the int cast turns into -1 in the default unchecked context. Example:
    /// 255 stays 255, and 4294967295 becomes -1.
    /// </summary>
    internal ColumnMetadata ToColumnInfo()
    {
      return new ColumnMetadata(this.ColumnName, String.Empty, this.TableName, String.Empty, String.Empty, this.FieldType, this.OriginalName, 0, (int)(this.Length > int.MaxValue ? uint.MaxValue : this.Length), (int)(this.MaxLength > int.MaxValue ? uint.MaxValue : this.MaxLength), this.Decimals, 0);
    }
  }
}

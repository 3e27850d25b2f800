/*
 * Loads PostgreSQL query results into DataTable and DataSet objects and sends row changes back
 * through four PgSqlCommand objects, optionally in batches. A fill first builds the table schema
 * from the reader. Duplicate field names get numeric suffixes, and composite (row) fields get
 * dotted member columns such as addr.city, whose values are copied out of each row's composite
 * value after the base fill. Each fill also remembers the first RefCursor-typed column in the
 * dataColumn field, and OnRowUpdated later writes the command's LastRowCount into that column of
 * every updated row that is not deleted. Batched updates queue cloned commands between
 * InitializeBatching and TerminateBatching and run them either one by one or as one
 * semicolon-joined statement, depending on the connection protocol.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;

namespace Devart.Data.PostgreSql
{
  /// <include file='Doc/Include/PgSqlDataAdapter.xml' path='PgSqlDataAdapter/Class/*'/>
  [DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlDataAdapterSerializer, Devart.Data.PostgreSql.Design",
     "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DesignTimeVisible(true)]
  [ToolboxItem(true)]
  [Devart.Common.ResourceKey("DbDataAdapter_Description")]
  [Designer("Devart.Data.PostgreSql.Design.PgSqlDataAdapterDesigner, Devart.Data.PostgreSql.Design")]
  [DefaultEvent("RowUpdated")]
  internal class PgSqlDataAdapter : Devart.Common.AbstractDataAdapter, IDbDataAdapter
  {
    // Events

    static readonly object EventRowUpdated = new object();
    /// <summary>
    /// Together with EventRowUpdated above, these static objects serve only as keys into the
    /// inherited Events list; the keys ending in 2 hold the handlers registered through the
    /// internal Add/Remove methods, kept apart from the public ones.
    /// </summary>
    static readonly object EventRowUpdating = new object();
    static readonly object EventRowUpdated2 = new object();
    static readonly object EventRowUpdating2 = new object();

    /// <summary>
    /// Read and written by UpdateBatchSize with no range check; it starts at 1.
    /// </summary>
    private int updateBatchSize = 1;

    // variables to hold Command objects for individual statement types
    private PgSqlCommand selectCommand = null;
    private PgSqlCommand insertCommand = null;
    private PgSqlCommand updateCommand = null;
    private PgSqlCommand deleteCommand = null;

    /// <summary>
    /// Holds the queued command clones while batching is active; it is null before
    /// InitializeBatching and after TerminateBatching, and in that state AddToBatch, ExecuteBatch
    /// and GetBatchedParameter throw ArgumentNullException.
    /// </summary>
    private ArrayList batch;

    // Constructors

    /// <include file='Doc/Include/PgSqlDataAdapter.xml' path='doc/PgSqlDataAdapter/Constructor/*'/>
    public PgSqlDataAdapter()
      : base()
    {
    }

    /// <include file='Doc/Include/PgSqlDataAdapter.xml' path='doc/PgSqlDataAdapter/Constructor2/*'/>
    public PgSqlDataAdapter(PgSqlCommand selectCommand) 
      : base()
    {
      this.SetSelectCommand(selectCommand);
    }

    /// <include file='Doc/Include/PgSqlDataAdapter.xml' path='doc/PgSqlDataAdapter/Constructor3/*'/>
    public PgSqlDataAdapter(string selectCommandText, string selectConnectionString) 
      : base()
    {
      // The command gets a new PgSqlConnection built from the connection string; the adapter keeps
      // only the command.
      SetSelectCommand(new PgSqlCommand(selectCommandText, new PgSqlConnection(selectConnectionString)));
    }

    /// <include file='Doc/Include/PgSqlDataAdapter.xml' path='doc/PgSqlDataAdapter/Constructor4/*'/>
    public PgSqlDataAdapter(string selectCommandText, PgSqlConnection selectConnection) 
      : base()
    {
      SetSelectCommand(new PgSqlCommand(selectCommandText, selectConnection));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Only the four references are dropped; the commands and their connections are not
        // disposed here.
        selectCommand = null;
        insertCommand = null;
        updateCommand = null;
        deleteCommand = null;
      }
      base.Dispose(disposing);
    }

    // Properties

    IDbCommand IDbDataAdapter.SelectCommand
    {
      get { return GetSelectCommand(); }
      // The cast throws InvalidCastException for any IDbCommand that is not a PgSqlCommand, and
      // null passes through and clears the command; the other three interface setters below behave
      // the same way.
      set { SetSelectCommand((PgSqlCommand)value); }
    }

    public PgSqlCommand GetSelectCommand()
    {
      return selectCommand;
    }

    public void SetSelectCommand(PgSqlCommand value)
    {
      selectCommand = value;
    }

    /// <summary>
    /// Exposes the inherited TableMappings that MapSourceColumn and the fill methods use to
    /// translate source names.
    /// </summary>
    public DataTableMappingCollection GetTableMappings()
    {
      return TableMappings;
    }

    IDbCommand IDbDataAdapter.InsertCommand
    {
      get { return GetInsertCommand(); }
      set { SetInsertCommand((PgSqlCommand)value); }
    }

    public PgSqlCommand GetInsertCommand()
    {
      return insertCommand;
    }

    public void SetInsertCommand(PgSqlCommand value)
    {
      insertCommand = value;
    }

    IDbCommand IDbDataAdapter.UpdateCommand
    {
      get { return GetUpdateCommand(); }
      set { SetUpdateCommand((PgSqlCommand)value); }
    }

    public PgSqlCommand GetUpdateCommand()
    {
      return updateCommand;
    }

    public void SetUpdateCommand(PgSqlCommand value)
    {
      updateCommand = value;
    }

    IDbCommand IDbDataAdapter.DeleteCommand
    {
      get { return GetDeleteCommand(); }
      set { SetDeleteCommand((PgSqlCommand)value); }
    }

    public PgSqlCommand GetDeleteCommand()
    {
      return deleteCommand;
    }

    public void SetDeleteCommand(PgSqlCommand value)
    {
      deleteCommand = value;
    }

    // Events

    public void AddRowUpdatingHandler(PgSqlRowUpdatedEventHandler value)
    {
      // Stored under EventRowUpdating, so OnRowUpdating calls these handlers after any internal
      // updating handlers.
      Events.AddHandler(EventRowUpdating, value);
    }

    public void RemoveRowUpdatingHandler(PgSqlRowUpdatedEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdating, value);
    }

    public void AddRowUpdatedHandler(PgSqlRowUpdatedEventHandler2 value)
    {
      // Stored under EventRowUpdated, so OnRowUpdated calls these handlers before the internal
      // updated handlers.
      Events.AddHandler(EventRowUpdated, value);
    }

    public void RemoveRowUpdatedHandler(PgSqlRowUpdatedEventHandler2 value)
    {
      Events.RemoveHandler(EventRowUpdated, value);
    }

    internal void AddInternalRowUpdatingHandler(PgSqlRowUpdatedEventHandler value)
    {
      // Internal updating handlers run before the public ones.
      Events.AddHandler(EventRowUpdating2, value);
    }

    internal void RemoveInternalRowUpdatingHandler(PgSqlRowUpdatedEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdating2, value);
    }

    internal void AddInternalRowUpdatedHandler(PgSqlRowUpdatedEventHandler2 value)
    {
      // Internal updated handlers run after the public ones.
      Events.AddHandler(EventRowUpdated2, value);
    }

    internal void RemoveInternalRowUpdatedHandler(PgSqlRowUpdatedEventHandler2 value)
    {
      Events.RemoveHandler(EventRowUpdated2, value);
    }

    // Methods

    internal int FillTable(DataTable dataTable, IDataReader dataReader)
    {
      // Same as FillTableBase; both end in the overridden Fill(DataTable, IDataReader), so the
      // fill also replaces dataColumn according to the reader's RefCursor field.
      return FillTableBase(dataTable, dataReader);
    }

    /// <include file='Doc/Include/PgSqlDataAdapter.xml' path='doc/PgSqlDataAdapter/Method[@name="CreateRowUpdatingEvent"]/*'/>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(
      DataRow dataRow, IDbCommand command, StatementType statementType,
      DataTableMapping tableMapping)
    {
      // OnRowUpdating acts only on args of this type, so every args object built here reaches its
      // handlers.
      return new PgSqlRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <include file='Doc/Include/PgSqlDataAdapter.xml' path='doc/PgSqlDataAdapter/Method[@name="CreateRowUpdatedEvent"]/*'/>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(
      DataRow dataRow, IDbCommand command, StatementType statementType,
      DataTableMapping tableMapping)
    {
      // OnRowUpdated invokes its handlers only for args of this type, which is what this method
      // returns.
      return new PgSqlRowUpdatedEventArgs2(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Translates a source column name through the mapping for dataTableName and returns its
    /// DataSetColumn. The input comes back unchanged when the table name is null, the table is
    /// unmapped, or the mapping has no entry for that column. Example: if mapping Table maps id to
    /// ID, MapSourceColumn(id, Table) returns ID and MapSourceColumn(name, Table) returns name.
    /// </summary>
    internal string MapSourceColumn(string dataSetColumn, string dataTableName)
    {
      if (dataTableName != null)
      {
        if (TableMappings.Contains(dataTableName))
        {
          DataTableMapping dataTableMapping = TableMappings[dataTableName];
          if (dataTableMapping.ColumnMappings.Contains(dataSetColumn))
            return dataTableMapping.ColumnMappings[dataSetColumn].DataSetColumn;
        }
      }

      return dataSetColumn;
    }

    /// <summary>
    /// Raises the <see cref='DbDataAdapter.RowUpdating'/> event of a <b>DataAdapter</b>.
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      // Internal handlers under EventRowUpdating2 run first, then the public ones. Both receive
      // the same args object, so changes made by the first set are visible to the second. Args of
      // any other type invoke no handler.
      PgSqlRowUpdatedEventArgs args = value as PgSqlRowUpdatedEventArgs;
      if (args != null)
      {
        PgSqlRowUpdatedEventHandler handler = (PgSqlRowUpdatedEventHandler)Events[EventRowUpdating2];
        if (handler != null)
          handler(this, args);
        handler = (PgSqlRowUpdatedEventHandler)Events[EventRowUpdating];
        if (handler != null)
          handler(this, args);
      }
    }

    /// <summary>
    /// Raises the <see cref='DbDataAdapter.RowUpdated'/> event of a <b>DataAdapter</b>.
    /// </summary>
    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      // Public handlers run first here, then the internal ones under EventRowUpdated2, which is
      // the reverse of the updating order.
      PgSqlRowUpdatedEventArgs2 args = value as PgSqlRowUpdatedEventArgs2;
      if (args != null)
      {
        PgSqlRowUpdatedEventHandler2 handler = (PgSqlRowUpdatedEventHandler2)Events[EventRowUpdated];
        if (handler != null)
          handler(this, args);
        handler = (PgSqlRowUpdatedEventHandler2)Events[EventRowUpdated2];
        if (handler != null)
          handler(this, args);
      }

      // After the handlers run, a row that still exists gets the command's LastRowCount written
      // into the remembered dataColumn, and AcceptChanges marks the row unchanged afterwards. The
      // IndexOf check skips the write when that column is not in the row's table, for example when
      // the last fill loaded a different table.
      DataRow dataRow = value.Row;
      if (dataRow != null && dataRow.RowState != DataRowState.Deleted)
      {
        if (dataRow.Table.Columns.IndexOf(dataColumn) >= 0)
        {
          dataRow[dataColumn] = ((PgSqlCommand)value.Command).LastRowCount;
          dataRow.AcceptChanges();
        }
      }
    }

    internal int FillTableBase(DataTable dataTable, IDataReader dataReader)
    {
      return Fill(dataTable, dataReader);
    }

    /// <summary>
    /// Returns the first field whose provider type is RefCursor, translated through the mapping for
    /// tableName, or null when there is none. Only reader metadata is read here.
    /// </summary>
    private string FindLastInsertIdColumn(PgSqlDataReader dataReader, string tableName)
    {
      for (int i = 0; i < dataReader.FieldCount; i++)
        if (dataReader.GetColumnType(i) == PgSqlType.RefCursor)
          return MapSourceColumn(dataReader.GetName(i), tableName);
      return null;
    }

    /// <summary>
    /// Adds or refreshes rows in the <b>DataSet</b> to match those in the data source using the <b>DataSet</b> and <b>DataTable</b> names, and the specified <see cref='IDataReader'/>.
    /// </summary>
    protected override int Fill(DataSet dataSet, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
    {
      // Taken from the reader metadata before the fill, while the reader still describes the
      // result being loaded; the cast requires a PgSqlDataReader.
      string dataColumnName = FindLastInsertIdColumn((PgSqlDataReader)dataReader, srcTable);

      int retValue = FillMSDN(dataSet, srcTable, dataReader, startRecord, maxRecords);

      // Resolves the remembered name to a DataColumn of the filled table. When srcTable is mapped,
      // the lookup goes through its table mapping and column mapping; otherwise the column is
      // looked up by name in the table called srcTable.
      if (dataColumnName != null)
      {
        if (srcTable != null && TableMappings != null && TableMappings.Count != 0 && TableMappings.Contains(srcTable))
        {
          DataTableMapping dataTableMapping = TableMappings[srcTable];
          // DataSetTable is the mapped table name, the same table that FillMSDN found or created.
          DataTable dataTable = dataSet.Tables[dataTableMapping.DataSetTable];
          if (dataTableMapping.ColumnMappings.Contains(dataColumnName))
            dataColumn = dataTable.Columns[dataTableMapping.ColumnMappings[dataColumnName].DataSetColumn];
          else
            dataColumn = dataTable.Columns[dataColumnName];
        }
        else
        {
          DataTable dataTable = dataSet.Tables[srcTable];
          dataColumn = dataTable.Columns[dataColumnName];
        }
      }
      else
      {
        // A result without a RefCursor field clears dataColumn, so OnRowUpdated writes no row
        // counts after such a fill.
        dataColumn = null;
      }
      
      return retValue;
    }

    /// <summary>
    /// For a PgSqlDataReader, this finds or creates the target table under its mapped name, then
    /// builds the schema and loads the rows through FillSchemaFromReaderMSDN. Any other reader goes
    /// straight to the base fill.
    /// </summary>
    private int FillMSDN(DataSet dataSet, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
    {
      if (dataReader is PgSqlDataReader)
      {
        string srcTableName = srcTable;

        if (srcTable != null && TableMappings.Contains(srcTable))
          srcTableName = TableMappings[srcTable].DataSetTable;

        DataTable dataTable = dataSet.Tables[srcTableName];
        // A missing table is created as a PgSqlDataTable when the set is a PgSqlDataSet, so the
        // composite-column options apply to it, and as a plain DataTable otherwise.
        if (dataTable == null)
          if (dataSet is PgSqlDataSet)
          {
            dataTable = new PgSqlDataTable(srcTableName);
            dataSet.Tables.Add(dataTable);
          }
          else
          {
            dataTable = dataSet.Tables.Add(srcTableName);
          }


        // srcTable is passed unmapped, because the base fill and the mapping lookup in
        // FillSchemaFromReaderMSDN both expect the source name.
        return FillSchemaFromReaderMSDN(dataTable, (PgSqlDataReader)dataReader, dataSet, srcTable, startRecord, maxRecords);
      }
      else
        return base.Fill(dataSet, srcTable, dataReader, startRecord, maxRecords);
    }

    /// <summary>
    /// Fills a <b>DataTable</b> with values from a data source using the supplied <see cref='IDataReader'/>. If the <b>DataTable</b> already contains rows, the incoming data from the data source is merged with the existing rows.
    /// </summary>
    protected override int Fill(DataTable dataTable, IDataReader dataReader)
    {
      // The RefCursor field name is translated through the DefaultSourceTableName mapping, while
      // the column lookup below goes by the table's own name.
      string dataColumnName = FindLastInsertIdColumn((PgSqlDataReader)dataReader, DefaultSourceTableName);

      int retValue = FillMSDN(dataTable, dataReader);

      if (dataColumnName != null)
      {
        if (dataTable.TableName != null && TableMappings != null && TableMappings.Count != 0 && TableMappings.Contains(dataTable.TableName))
        {
          // Contains and the indexer both look the name up as a source table.
          DataTableMapping dataTableMapping = TableMappings[dataTable.TableName];
          if (dataTableMapping.ColumnMappings.Contains(dataColumnName))
            dataColumn = dataTable.Columns[dataTableMapping.ColumnMappings[dataColumnName].DataSetColumn];
          else
            dataColumn = dataTable.Columns[dataColumnName];
        }
        else
        {
          dataColumn = dataTable.Columns[dataColumnName];
        }
      }
      else
      {
        dataColumn = null;
      }
      
      return retValue;
    }

    /// <summary>
    /// A PgSqlDataReader here has no DataSet or source name, so FillSchemaFromReaderMSDN uses the
    /// first table mapping, if any, and fills the table directly, with startRecord and maxRecords
    /// passed as 0.
    /// </summary>
    private int FillMSDN(DataTable dataTable, IDataReader dataReader)
    {
      if (dataReader is PgSqlDataReader)
      {
        return this.FillSchemaFromReaderMSDN(dataTable, (PgSqlDataReader)dataReader,
          null, null, 0, 0);
      }
      else
        return base.Fill(dataTable, dataReader);
    }

    /// <summary>
    /// The schema is built from the reader before the base fill so the composite columns and the
    /// index map exist when rows arrive. Afterwards each top-level composite column is expanded.
    /// </summary>
    private int FillSchemaFromReaderMSDN(DataTable dataTable, PgSqlDataReader dataReader,
      DataSet dataSet, string srcTable, int startRecord, int maxRecords)
    {
      int retValue = 0;

      DataTableMapping tableMapping = null;


      // With no source name, the first mapping is used if any exist; otherwise the mapping named
      // srcTable is used. When neither applies, tableMapping stays null and columns keep their
      // reader names.
      if (srcTable == null && this.TableMappings.Count > 0)
        tableMapping = this.TableMappings[0];

      if (tableMapping == null && srcTable != null && this.TableMappings.Contains(srcTable))
        tableMapping = this.TableMappings[srcTable];


      PgSqlDataTable pst = dataTable as PgSqlDataTable;
      Hashtable itemList = null;
      bool nonTypedOnly = false;
      Hashtable rowTypesWithMultiset = null;

      // For a PgSqlDataTable, member values are expanded only when NestedRows is on and
      // FlatColumns is off. ColumnIndexMap is refilled by AddColumnsFromReader with pairs of
      // reader ordinal and column index.
      if (pst != null)
      {
        nonTypedOnly = pst.NestedRows && !pst.FlatColumns;
        rowTypesWithMultiset = pst.ColumnIndexMap;
      }
      
      PgSqlDataAdapter.AddColumnsFromReader(dataTable, dataReader, tableMapping, this.ReturnProviderSpecificTypes, rowTypesWithMultiset, out itemList);

      // The table keeps the map from column name to composite type that was built for this reader.
      if (pst != null)
        pst.CompositeTypes = itemList;

      if (dataSet != null)
        retValue = base.Fill(dataSet, srcTable, dataReader, startRecord, maxRecords);
      else
        retValue = base.Fill(dataTable, dataReader);

      // BeginLoadData suspends notifications, index maintenance and constraints while member
      // values are copied, and the finally block calls EndLoadData even if copying throws.
      dataTable.BeginLoadData();
      try
      {
        for (int fieldIndex = 0; fieldIndex < dataTable.Columns.Count; fieldIndex++)
        {
          DataColumn column = dataTable.Columns[fieldIndex];

          // itemList also holds nested composites under dotted names such as addr.geo. The dot
          // check limits this loop to top-level composite columns, and FillMembers recurses into
          // the nested ones.
          if (itemList[column.ColumnName] != null && column.ColumnName.IndexOf('.') < 0)
          {
            // A PgSqlDataTable outside the nested-rows-without-flat-columns mode got no member
            // columns, so the whole loop stops at the first composite column.
            if (pst != null && !nonTypedOnly)
              break;
            string colName = column.ColumnName;
            PgSqlCompositeType res = (PgSqlCompositeType)itemList[colName];
            this.FillMembers(colName + ".", column, dataTable, res.Columns, nonTypedOnly);
            continue;
          }
        }
      }
      finally
      {
        dataTable.EndLoadData();
      }

      return retValue;
    }

    /// <summary>
    /// Adds a column for each reader field not already in the table and returns the composite types
    /// it finds through itemList, keyed by column name. The first pass makes the field names
    /// unique. The second pass maps and adds the columns and, when rowTypesWithMultiset is given,
    /// records each field's column index in it.
    /// </summary>
    internal static void AddColumnsFromReader(DataTable dataTable, PgSqlDataReader dataReader, DataTableMapping tableMapping,
      bool returnProviderSpecificTypes, Hashtable rowTypesWithMultiset, out Hashtable itemList)
    {
      PgSqlDataTable pst = dataTable as PgSqlDataTable;
      bool isPgSqlTableType = pst != null;

      if (rowTypesWithMultiset != null)
        rowTypesWithMultiset.Clear();

      bool nonTypedOnly = false;

      if (isPgSqlTableType)
        nonTypedOnly = pst.NestedRows && !pst.FlatColumns;

      itemList = new Hashtable();

      int fieldCount = dataReader.FieldCount;
      ArrayList fieldNames  = new ArrayList();
      ArrayList upperNames = new ArrayList();

      for (int i = 0; i < fieldCount; i++)
      {
        string name = dataReader.GetName(i);

        // A field whose upper-cased name is already taken gets the first suffix j = 1, 2, ...
        // whose candidate is not a table column, not a name already chosen, and not an exact
        // reader field name; isUnique is true while the candidate is taken. Example: fields x, x,
        // x1 on an empty table become x, then x2 because x1 is a later field's name, then x1.
        if (upperNames.IndexOf(name.ToUpper()) >= 0)
        {
          int j = 1;

          while (true)
          {
            string str1 = name + j.ToString();
            bool isUnique = false;

            if (dataTable.Columns[str1] != null || upperNames.IndexOf(str1.ToUpper()) >= 0)
              isUnique = true;
            else
            for (int r = 0; r < fieldCount; r++)
              if (dataReader.GetName(r).Equals(str1))
              {
                isUnique = true;
                break;
              }

            if (!isUnique)
              break;
            j++;
          }
          name += j.ToString();
        }

        fieldNames.Add(name);
        upperNames.Add(name.ToUpper());
      }

      for (int i = 0; i < fieldCount; i++)
      {
        PgSqlType colType = dataReader.GetColumnType(i);

        string srcColumn = (string)fieldNames[i];

        // The mapping is applied to the de-duplicated name, so a mapping for the second x in that
        // example must use the source name x2.
        if (tableMapping != null && tableMapping.ColumnMappings.Contains(srcColumn))
           srcColumn = tableMapping.ColumnMappings[srcColumn].DataSetColumn;

        bool isColInSchema = false;

        // A column already in the schema is reused as it is, neither retyped nor expanded; only
        // its index is recorded.
        int columnIndex = dataTable.Columns.IndexOf(srcColumn);
        if (columnIndex >= 0)
        {
          isColInSchema = true;
          if (rowTypesWithMultiset != null)
            rowTypesWithMultiset[i] = columnIndex;
        }

        if (!isColInSchema)
        {
          bool unsigned = false;
          // NormalizedVersion selects the provider-specific type, and for a PostgreSqlConnection
          // the UseProviderTypes option supplies the unsigned flag for the CLR type mapping.
          string server_ver = dataReader.GetConnection().GetInternalConnection().NormalizedVersion;
          if (dataReader.GetConnection().GetInternalConnection() is PostgreSqlConnection)
            unsigned = dataReader.GetConnection().GetInternalConnection().Options.UseProviderTypes();

          switch (colType)
          {
            // For a row field, the value at ordinal i is stored as the column's composite type and
            // the column itself is added. For a plain DataTable, or a PgSqlDataTable in
            // nested-rows-without-flat-columns mode, member columns named column.member are then
            // added recursively.
            case PgSqlType.Row:
              PgSqlCompositeType rCursor = dataReader.GetPgSqlValue(i);
              itemList[srcColumn] = rCursor;
              if (!returnProviderSpecificTypes)
                dataTable.Columns.Add(srcColumn, PgSqlUtils.PgSqlTypeToType((int)colType, unsigned));
              else
                dataTable.Columns.Add(srcColumn, PgSqlUtils.PgSqlTypeToPgSqlType((int)colType, server_ver));
              // The index map points at the column just added, which is the last one in the
              // collection.
              if (rowTypesWithMultiset != null)
                rowTypesWithMultiset[i] = dataTable.Columns.Count - 1;
              if (rCursor != null)
                if (!isPgSqlTableType || nonTypedOnly)
                  FillMembers(srcColumn + ".", dataTable.Columns, rCursor.Columns, isPgSqlTableType, itemList, returnProviderSpecificTypes, server_ver);
              break;

            default:
              if (!returnProviderSpecificTypes)
                dataTable.Columns.Add(srcColumn, PgSqlUtils.PgSqlTypeToType((int)colType, unsigned));
              else
                dataTable.Columns.Add(srcColumn, PgSqlUtils.PgSqlTypeToPgSqlType((int)colType, server_ver));
              if (rowTypesWithMultiset != null)
                rowTypesWithMultiset[i] = dataTable.Columns.Count - 1;
              break;
          }
        }
      }
    }

    /// <summary>
    /// For every row whose root value is not DBNull, copies each composite member's value out of
    /// the root column into that member's own column. It then recurses into nested row members,
    /// using the member column just filled as the new root. Example: for root addr with member
    /// city, each row's addr.city gets the city value of its addr PgSqlRow. With nonTypedOnly set,
    /// the root values are cleared to DBNull at the end, leaving only the member columns filled.
    /// </summary>
    private void FillMembers(string prefix, DataColumn rootANCol, DataTable dataTable, ColumnCollection rd, bool nonTypedOnly)
    {
      for (int i = 0; i < rd.Count; i++)
      {
        PgSqlColumn rowFD = rd[i];
        string name = prefix + rowFD.Name;
        DataColumn col = dataTable.Columns[name];

        // Plain members and row-typed members get a value copied; a member with a composite type
        // of another kind gets none. Row members are filled here before the recursion below reads
        // them as its root.
        if (rowFD.CompositeType == null || rowFD.Type == PgSqlType.Row)
        {
          foreach (DataRow dataRow in dataTable.Rows)
            if (dataRow[rootANCol] != System.DBNull.Value)
            {
              PgSqlRow sv = (PgSqlRow)dataRow[rootANCol];
              // Provider-specific mode reads the member through GetValueOrNull; the default mode
              // reads it through the PgSqlRow indexer.
              if (!this.ReturnProviderSpecificTypes)
                dataRow[col] = sv[rowFD];
              else
                dataRow[col] = sv.GetValueOrNull(rowFD);
            }
        }
        if (rowFD.CompositeType != null)
        {
          PgSqlType pgSqlType = rowFD.Type;
          if (pgSqlType == PgSqlType.Row)
            this.FillMembers(name + ".", col, dataTable, rowFD.CompositeType.Columns, nonTypedOnly);
        }
      }

      // This runs only after every member, nested ones included, has been copied, because those
      // copies read the root value.
      if (nonTypedOnly)
        foreach (DataRow dataRow in dataTable.Rows)
          if (dataRow[rootANCol] != System.DBNull.Value)
            dataRow[rootANCol] = System.DBNull.Value;
    }

    /// <summary>
    /// Adds one column per composite member, named prefix plus member name, unless a column of that
    /// name already exists. Each nested row-typed composite is registered in itemList under its
    /// dotted name before recursing with a longer prefix, so addr.geo.lat follows addr.geo.
    /// </summary>
    private static void FillMembers(string prefix, DataColumnCollection dataColumnCol, ColumnCollection rd, bool nonTypedOnly,
       Hashtable itemList, bool returnProviderSpecificTypes, string server_ver)
    {
      for (int i = 0; i < rd.Count; i++)
      {
        PgSqlColumn rowFD = rd[i];
        if (dataColumnCol[prefix + rowFD.Name] == null)
          if (!returnProviderSpecificTypes)
            dataColumnCol.Add(prefix + rowFD.Name, PgSqlUtils.PgSqlTypeToType((int)rowFD.PgType, rowFD.IsArray));
          else
            dataColumnCol.Add(prefix + rowFD.Name, PgSqlUtils.PgSqlTypeToPgSqlType((int)rowFD.PgType, server_ver));
        PgSqlType colType = rowFD.Type;
        if (colType == PgSqlType.Row && rowFD.CompositeType != null)
        { 
          itemList[prefix + rowFD.Name] = rowFD.CompositeType;
          FillMembers(prefix + rowFD.Name + ".", dataColumnCol, rowFD.CompositeType.Columns, nonTypedOnly, itemList, returnProviderSpecificTypes, server_ver);
        }
      }
    }

    /// <summary>
    /// Overridden with an empty body, so nothing runs here when a fill completes.
    /// </summary>
    protected override void OnFillComplete(DataTable[] tables)
    {
    }

    /// <summary>
    /// Executes the <see cref='DbDataAdapter.AddToBatch'/> method.
    /// </summary>
    protected override int AddToBatch(IDbCommand command)
    {
      // The command's clone is queued, not the command itself. The returned list index is the
      // identifier that is later passed to GetBatchedParameter.
      if (batch == null)
        throw new ArgumentNullException("batch");
      return batch.Add(((ICloneable)command).Clone());
    }

    /// <summary>
    /// Executes the <see cref='DbDataAdapter.ClearBatch'/> method.
    /// </summary>
    protected override void ClearBatch()
    {
      // Unlike the other batch methods, this one accepts a batch that was never initialized.
      if (batch != null)
        batch.Clear();
    }

    /// <summary>
    /// Executes the <see cref='DbDataAdapter.ExecuteBatch'/> method.
    /// </summary>
    protected override int ExecuteBatch()
    {
      if (batch == null)
        throw new ArgumentNullException("batch");
      // An empty batch returns 0 without looking for a connection.
      if (batch.Count == 0)
        return 0;

      // The connection comes from the first of the select, insert, update and delete commands that
      // has one.
      PgSqlConnection connection = Connection();
      if (connection == null)
        throw new ArgumentNullException("connection");

      // For Ver30 or Undefined the commands run one by one and the sum of their row counts is
      // returned.
      if (connection.Protocol == ProtocolVersion.Ver30 || connection.Protocol == ProtocolVersion.Undefined)
      {
        int result = 0;
        foreach (IDbCommand command in batch)
        {
          try
          {
            result += command.ExecuteNonQuery();
          }
          catch (Exception ex)
          {
            // A failed command is reported to the internal connection and traced before the
            // exception is rethrown; the remaining commands do not run.
            PostgreSqlConnection serverConnection = connection.GetInternalConnection();
            serverConnection.HandleFatalError(ex);
            MonitorTrace.TraceException(ex, serverConnection);
            throw ex;
          }
        }
        return result;
      }

      PgSqlCommand batchCommand = new PgSqlCommand("", connection);
      string commandText = "";
      // Other protocols send one statement: each command's parameters are bound and rewritten into
      // its text, and the texts are joined with semicolons. Example: queued INSERT and UPDATE
      // texts become INSERT ...;UPDATE ..., run by one ExecuteNonQuery.
      for (int i = 0; i < batch.Count; i++)
      {
        if (i > 0)
          commandText += ";";
        PgSqlCommand command = (PgSqlCommand)batch[i];
        // A TableDirect command aborts the whole batch before anything is sent.
        if (command.CommandType == CommandType.TableDirect)
          throw new NotSupportedException("TableDirect mode is not supported in ExecuteBatch");
        command.BindParameters();
        commandText += command.RewriteParameters(command.GetExecutableText(), true);
      }
      batchCommand.CommandText = commandText;

      try
      {
        // The count returned is whatever the single ExecuteNonQuery reports for the combined text.
        return batchCommand.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        PostgreSqlConnection serverConnection = connection.GetInternalConnection();
        serverConnection.HandleFatalError(ex);
        MonitorTrace.TraceException(ex, serverConnection);
        throw ex;
      }
    }

    /// <summary>
    /// Executes the <see cref='DbDataAdapter.GetBatchedParameter'/> method.
    /// </summary>
    protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
    {
      if (batch == null)
        throw new ArgumentNullException("batch");
      // commandIdentifier is the list index that AddToBatch returned.
      return (IDataParameter)((IDbCommand)batch[commandIdentifier]).Parameters[parameterIndex];
    }

    /// <summary>
    /// Executes the <see cref='DbDataAdapter.TerminateBatching'/> method.
    /// </summary>
    protected override void TerminateBatching()
    {
      // Drops the queue; ClearBatch still works afterwards.
      batch = null;
    }

    /// <summary>
    /// Executes the <see cref='DbDataAdapter.InitializeBatching'/> method.
    /// </summary>
    protected override void InitializeBatching()
    {
      // Each batching session starts with an empty queue.
      batch = new ArrayList();
    }

    /// <summary>
    /// Checks the commands in the fixed order select, insert, update, delete and returns the first
    /// non-null connection, or null when none has one.
    /// </summary>
    private PgSqlConnection Connection()
    {
      if (selectCommand != null && selectCommand.Connection != null)
        return selectCommand.Connection;
      if (insertCommand != null && insertCommand.Connection != null)
        return insertCommand.Connection;
      if (updateCommand != null && updateCommand.Connection != null)
        return updateCommand.Connection;
      if (deleteCommand != null && deleteCommand.Connection != null)
        return deleteCommand.Connection;
      return null;
    }

    /// <summary>
    /// Number of rows that are executed at a time.
    /// </summary>
    override public int UpdateBatchSize 
    {
      get { return this.updateBatchSize; }
      set { this.updateBatchSize = value; }
    }

    /// <summary>
    /// Set by each Fill overload to the table column that matches the reader's RefCursor field, or
    /// to null, and read by OnRowUpdated; it links the most recent fill to later updates.
    /// </summary>
    private DataColumn dataColumn;
  }
}

/*
 * A DataTable that fills itself from a PostgreSQL query through a PgSqlDataAdapter and
 * PgSqlCommandBuilder, and handles composite (row-type) columns in one of three ways. In flat mode
 * (the default) a record stays whole in one column. With flat mode off and nested mode on, each
 * record is scattered into columns named by a dotted path, and gathered back before an update.
 * With both off, the dotted paths are shown only as property descriptors. FillFromCommand runs the
 * reader and the adapter's Fill, and ConfigureSchema turns the schema table into column flags and
 * key constraints. columnIndexMap and columnTypes hold the per-column state that the read, write
 * and binding methods share.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Devart.Common;

using DesignProps = System.ComponentModel.PropertyDescriptorCollection;

namespace Devart.Data.PostgreSql
{
[Serializable]
[ToolboxItem(true)]
[DesignTimeVisible(true)]
[Designer("Devart.Data.PostgreSql.Design.PgSqlDataTableDesigner, Devart.Data.PostgreSql.Design")]
[DesignerSerializer("Devart.Data.PostgreSql.Design.PgSqlDataTableSerializer, Devart.Data.PostgreSql.Design", typeof(CodeDomSerializer))]
[LocalizedDescription("DbDataTable_Description")]
internal class
  PgSqlDataTable : DbDataTable, ISupportInitialize
{
  #region Private Fields
    /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/Fields/field[@name="useOffsetTypesForRows"]'/>
    private Boolean useOffsetTypesForRows;

    /// <summary>
    /// Nested-mode flag. It has an effect only while useOffsetTypesForRows is false, and then
    /// chooses between dotted columns (true) and dotted property descriptors (false).
    /// </summary>
    private bool useTypedRowValue;

    /// <summary>
    /// Per-column type info, looked up by column name and cast to PgSqlTypeInfo wherever it is
    /// read. ConfigureSchema replaces it through ApplyTableMapping's out parameter.
    /// </summary>
    internal Hashtable columnTypes;

    /// <summary>
    /// Subscribers registered on the table; OnAdapterRowUpdated passes the adapter's events on to
    /// them.
    /// </summary>
    private PgSqlRowUpdatedEventHandler pgSqlRowUpdated;

    private PgSqlRowUpdatingEventHandler pgSqlRowUpdating;
  #endregion

  #region Constructors

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable/*'/>
  public PgSqlDataTable() : base()
  {
    // Flat mode is on by default, so composite values are kept whole unless it is turned off.
    useOffsetTypesForRows = true;
    // The table is case-insensitive, so lookups by DataColumn.ColumnName find an entry whatever
    // its case.
    columnTypes = ConnectionStringUtils.CreateCaseInsensitiveHashtable(true);
  }

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable/*'/>
  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable/param[@name="tableName"]/*'/>
  public PgSqlDataTable(string tableName) : this()
  {
    TableName = tableName;
  }

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable2/*'/>
  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable2/param[@name="selectCommand"]/*'/>
  public PgSqlDataTable(PgSqlCommand selectCommand) : this()
  {
    SetSelectCommand(selectCommand);
  }

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable2/*'/>
  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable2/param[@name="connection"]/*'/>
  public PgSqlDataTable(PgSqlCommand selectCommand, PgSqlConnection connection) : this()
  {
    SetSelectCommand(selectCommand);
    SetConnection(connection);
  }

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable2/*'/>
  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable2/param[@name="connection"]/*'/>  
  public PgSqlDataTable(string selectQuery, PgSqlConnection connection) : this()
  {
    // The command and the table share the same connection object.
    SetSelectCommand(new PgSqlCommand(selectQuery, connection));
    SetConnection(connection);
  }

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable/*'/>
  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable3/param[@name="connectionString"]/*'/>  
  public PgSqlDataTable(string selectQuery, string connectionString) : this()
  {
    // The connection is set first so that GetConnection returns it when the command is built.
    SetConnection(new PgSqlConnection(connectionString));
    SetSelectCommand(new PgSqlCommand(selectQuery, GetConnection()));
  }

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/PgSqlDataTable/*'/>
  protected PgSqlDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
  {
    // Deserialization does not run the default constructor, so the same defaults are set here.
    useOffsetTypesForRows = true;
    columnTypes = ConnectionStringUtils.CreateCaseInsensitiveHashtable(true);
  }
  #endregion

  #region Protected methods
  /// <summary>
  /// Rebuilds the adapter around the current select command, with a command builder that generates
  /// the update commands and with row events routed to this table's handlers.
  /// </summary>
  protected override void InitializeAdapter()
  {
    // Mappings are cleared on the adapter being replaced, so it keeps none of this table's
    // mappings.
    if (adapter != null)
      adapter.TableMappings.Clear();

    adapter = new PgSqlDataAdapter();
    adapter.SelectCommand = selectCommand;
    commandBuilder = new PgSqlCommandBuilder((PgSqlDataAdapter)adapter);

    ((PgSqlDataAdapter)adapter).AddRowUpdatedHandler(new PgSqlRowUpdatedEventHandler(OnAdapterRowUpdated));
    ((PgSqlDataAdapter)adapter).AddRowUpdatingHandler(new PgSqlRowUpdatingEventHandler(OnAdapterRowUpdating));

    // The base initialization runs last because it works on the adapter that was just created.
    base.InitializeAdapter();
  }

  /// <summary>
  /// The sender is the adapter, not this table, because the arguments are passed on unchanged.
  /// </summary>
  private void OnAdapterRowUpdating(Object sender, PgSqlRowUpdatingEventArgs args)
  {
    if (pgSqlRowUpdating != null)
      pgSqlRowUpdating(sender, args);
  }

  private void OnAdapterRowUpdated(Object sender, PgSqlRowUpdatedEventArgs args)
  {
    if (pgSqlRowUpdated != null)
      pgSqlRowUpdated(sender, args);
  }

  /// <summary>
  /// The data source goes straight to the base setter.
  /// </summary>
  protected override void ApplyDataSource(object dataSource)
  {
    base.SetDataSource(dataSource);
  }

  /// <summary>
  /// Applies column flags and keys from the schema table. It needs an open connection, and
  /// columnIndexMap and columnTypes are rebuilt before any column is touched.
  /// </summary>
  protected override void ConfigureSchema(bool inferSchema)
  {
    EnsureOpenConnection();

    DataTable schemaTable = LoadSchemaTable();

    PgSqlDataReader reader = dataReader as PgSqlDataReader;

    // Without schema information the method throws only when inference was asked for. Otherwise
    // the columns are left as they are.
    if (schemaTable == null)
    {
      if (inferSchema)
        throw new ArgumentNullException("schemaTable");
      else
        return;
    }

    // With no PgSqlDataReader at hand, the adapter builds the mapped schema on its own and the
    // steps below are skipped.
    if (reader == null)
    {
      DataAdapter().FillSchema(this, SchemaType.Mapped);
      return;
    }

    // columnIndexMap maps each reader ordinal to a table column index, with a negative value for a
    // column that is not mapped.
    columnIndexMap = new Hashtable();
    PgSqlDataAdapter.ApplyTableMapping(this, reader, GetTableMapping(), UseColumnTypes(), columnIndexMap, out columnTypes);

    if(schemaTable != null)
    {
      int columnCount = schemaTable.Rows.Count;
      ArrayList keyColumns = new ArrayList();
      string baseTableName = null;
      bool keyWasNullable = false;

      for(int i = 0; i < columnCount; i++)
      {
        // A negative index marks a reader column with no table column, so its schema row is
        // skipped.
        int j = (int)columnIndexMap[i];
        
        if(j < 0)
          continue;
      
        DataRow columnDescriptionRow = schemaTable.Rows[i];
        DataColumn columnTypedDescription = GetColumns()[j];

        // Checking if all columns in resultset from same base table.
        string description = columnDescriptionRow[SchemaColumnNames.BaseTableName] as string;
        // A key is built only from a single base table. For example, "orders", "orders",
        // "customers" sets baseTableName to "" and keyColumns to null, so no key is added. An
        // empty name on the first column also disables keys, while an empty name on a later column
        // is ignored.
        if(baseTableName == null)
        {
          if(String.IsNullOrEmpty(description))
          {
            baseTableName = "";
            keyColumns = null;
          }
          else
          {
            baseTableName = description;
          }
        }
        else if(!String.IsNullOrEmpty(description) && baseTableName != description)
        {
          baseTableName = "";
          keyColumns = null;
        }

        // Composing array of columns, which can be key
        object isKeyDescription = columnDescriptionRow[SchemaColumnNames.IsKey];
        object isNullableDescription;
        // A column joins the key only while keys are still possible, AddWithKey is set, and the
        // schema marks it as a key.
        if((keyColumns != null) && ((GetMissingSchemaAction() & MissingSchemaAction.AddWithKey) == MissingSchemaAction.AddWithKey) &&
           (isKeyDescription is bool && (bool)isKeyDescription))
        {
          keyColumns.Add(columnTypedDescription);
          // Once any key column allows nulls, the key later becomes a plain unique constraint
          // rather than going through AddTableConstraint.
          if(!keyWasNullable)
          {
            isNullableDescription = columnDescriptionRow[SchemaColumnNames.AllowDBNull];
            if(isNullableDescription is bool && (bool)isNullableDescription)
              keyWasNullable = true;
          }
        }

        // The data in the origin table can be uniqued, but we need complete key in fields,
        // that are present in resultset. So, we replace Unique property of column with
        // IsUnique property from resultset, but only if we allow adding key information.
        object isUniqueDescription = columnDescriptionRow[SchemaColumnNames.IsUnique];
        // Unique is set only for unique columns that are not key columns, so key columns get their
        // uniqueness from the constraint built below.
        if((GetMissingSchemaAction() & MissingSchemaAction.AddWithKey) == MissingSchemaAction.AddWithKey &&
           (isUniqueDescription is bool && (bool)isUniqueDescription))
        {
          // If not key description, set Unique property
          if(!(isKeyDescription is bool && (bool)isKeyDescription))
            columnTypedDescription.Unique = true;
        }
      
        // ReadOnly and AllowDBNull are copied for every mapped column, whatever the schema action.
        // The casts require both schema values to be booleans.
        columnTypedDescription.ReadOnly = (bool)columnDescriptionRow[SchemaColumnNamesExtended.IsReadOnly];
        columnTypedDescription.AllowDBNull = (bool)columnDescriptionRow[SchemaColumnNames.AllowDBNull];
      }
      
      // An empty key list, for example with no AddWithKey, adds no constraint.
      if(keyColumns != null && keyColumns.Count > 0)
      {
        if(!keyWasNullable)
          AddTableConstraint(keyColumns.ToArray(typeof(DataColumn)) as DataColumn[]);
        else
        {
          // The constraint has no name and is added only if no existing constraint Equals it, so
          // configuring the schema again does not duplicate it.
          UniqueConstraint keyConstraint = new UniqueConstraint("", keyColumns.ToArray(typeof(DataColumn)) as DataColumn[]);
          ConstraintCollection constraints = GetConstraints();
          for(int i = 0; i < constraints.Count; i++)
          {
            if(keyConstraint.Equals(constraints[i]))
            {
              keyConstraint = null;
              break;
            }
          }
          if(keyConstraint != null)
            constraints.Add(keyConstraint);
        }
      }
    }
  }

  /// <summary>
  /// Parses the source table name with double quotes allowed and extends it with the data set table
  /// name; the parser's text is the result.
  /// </summary>
  protected override string BuildQuotedName(string sourceTableName, string dataSetTableName)
  {
    PgSqlQueryParser result = PgSqlQueryParser.Create(sourceTableName, QueryOptions.DoubleQuoteAllowed);
    result.Extend(dataSetTableName);
    return result.ToString();
  }

  /// <summary>
  /// Scatters a record into columns named by their path. For column "addr", field "city" is written
  /// to column "addr.city", and a row-type field "geo" recurses with the prefix "addr.geo.". Fields
  /// with no matching column, and nested records that are null, leave the row untouched.
  /// </summary>
  private void UpdateRowValues(string columnName, PgSqlRecord row, DataRow dataRow, RecordColumnCollection type)
  {
    for(int i = 0; i < type.Count; i++)
    {
      RecordColumn typeField = type.GetColumn(i);
      int columnIndex = GetColumns().IndexOf(columnName + typeField.ColumnName);
    
      if (columnIndex >= 0 && typeField.GetCompositeType() == null)
      {
        // UseColumnTypes chooses between the plain value and the provider's DB value for each
        // field.
        if (!UseColumnTypes())
          dataRow[columnIndex] = row.GetValue(typeField);
        else
          dataRow[columnIndex] = row.GetDbValue(typeField);
      }

      if (typeField.GetCompositeType() != null)
      {
        PgSqlType typeFieldType = typeField.PgType;
        if (typeFieldType == PgSqlType.Row)
        {
          PgSqlRecord typeFieldRow = row.GetValue(typeField) as PgSqlRecord;
          if (typeFieldRow != null)
            UpdateRowValues(columnName + typeField.ColumnName + ".", typeFieldRow, dataRow, typeField.GetCompositeType().GetColumns());
        }
      }
    }
  }

  /// <summary>
  /// Reads one reader field into the row, as a provider-specific value if useProviderSpecificValues
  /// is set.
  /// </summary>
  protected override void ReadFieldValue(DataRow dataRow, int columnIndex, IDataReader dataReader, int readerIndex)
  {
    PgSqlDataReader pgSqlReader = (PgSqlDataReader)dataReader;

    PgSqlType rowFieldType = pgSqlReader.GetPgSqlType(readerIndex);
    object item;
    if (useProviderSpecificValues)
      item = pgSqlReader.GetProviderSpecificValue(readerIndex);
    else
      item = pgSqlReader.GetValue(readerIndex);

    // Only row-type fields in nested mode are scattered. Every other value goes into the column at
    // columnIndex.
    if (rowFieldType == PgSqlType.Row && (!useOffsetTypesForRows && useTypedRowValue))
    {
      PgSqlRecord row = item as PgSqlRecord;
      
      if (row != null)
        UpdateRowValues(GetColumns()[(int)columnIndexMap[readerIndex]].ColumnName + ".", row, dataRow, row.GetTypeInfo().GetColumns());
    }
    else
      dataRow[columnIndex] = item;
  }

  /// <summary>
  /// Outside nested mode the base reads the row. In nested mode every reader field goes through
  /// ReadFieldValue, so row-type fields are scattered.
  /// </summary>
  protected override void ReadRowValues(DataRow dataRow)
  {
    if (useOffsetTypesForRows || !useTypedRowValue)
      base.ReadRowValues(dataRow);
    else
      for (int readerIndex = 0, fieldsCount = dataReader.FieldCount; readerIndex < fieldsCount; readerIndex++)
      {
        // A reader ordinal with no map entry is passed on as column index -1.
        object mapItem = columnIndexMap[readerIndex];
        int columnIndex = -1;
        if (mapItem != null)
          columnIndex = (int)mapItem;
        ReadFieldValue(dataRow, columnIndex, dataReader, readerIndex);
      }
  }

  /// <summary>
  /// Builds a record back from the dotted columns, the reverse of UpdateRowValues, creating a new
  /// record for each nested composite field. The DataRow indexer throws for a field whose path has
  /// no column.
  /// </summary>
  private void UpdateRow(string columnName, PgSqlRecord row, DataRow dataRow)
  {
    RecordColumnCollection type = row.GetTypeInfo().GetColumns();

    for (int i = 0; i < type.Count; i++)
    {
      RecordColumn field = type.GetColumn(i);
      string rowFieldName = columnName + field.GetName();
      if (field.GetCompositeType() == null)
        row.SetValue(field, dataRow[rowFieldName]);
      else
      {
        PgSqlRecord updatedRow = new PgSqlRecord(field.GetCompositeType());
        UpdateRow(rowFieldName + ".", updatedRow, dataRow);
        row.SetValue(field, updatedRow);
      }
    }
  }

  /// <summary>
  /// Before a write in nested mode, rebuilds each record column that is DBNull from its dotted
  /// columns. Only added or modified rows are handled, and only columns whose type info is in
  /// columnTypes.
  /// </summary>
  protected override void InitializeCompositeValues(DataRow dataRow)
  {
    if (!useOffsetTypesForRows && useTypedRowValue)
    {
      // Unchanged and deleted rows have nothing to send, so their records are not rebuilt.
      if (dataRow.RowState != DataRowState.Added && dataRow.RowState != DataRowState.Modified)
        return;

      for (int i = 0; i < GetColumns().Count; i++)
      {
        DataColumn column = GetColumns()[i];
        if (column.DataType == typeof(PgSqlRecord) && dataRow[column] == DBNull.Value)
        {
          PgSqlTypeInfo metadata = columnTypes[column.ColumnName] as PgSqlTypeInfo;
          if (metadata != null)
          {
            PgSqlRecord updatedRow = new PgSqlRecord(metadata);
            UpdateRow(column.ColumnName + ".", updatedRow, dataRow);
            dataRow[column] = updatedRow;
          }
        }
      }
    }
  }

  /// <summary>
  /// Resets the record columns to DBNull in nested mode, so the next InitializeCompositeValues
  /// rebuilds them from the dotted columns, which may have changed since.
  /// </summary>
  protected override void ClearCompositeValues(DataRow dataRow)
  {
    if (!useOffsetTypesForRows && useTypedRowValue)
    {
      for (int i = 0; i < GetColumns().Count; i++)
      {
        DataColumn column = GetColumns()[i];
        if (column.DataType == typeof(PgSqlRecord) && dataRow[column] != DBNull.Value)
          dataRow[column] = DBNull.Value;
      }
    }
  }

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/Clone/*'/>
  public override DataTable Clone()
  {
    PgSqlDataTable result = (PgSqlDataTable)base.Clone();
    // Flat and nested modes are copied explicitly so the clone uses the same column layout.
    result.SetFlatMode(GetFlatMode());
    result.SetNestedMode(GetNestedMode());
    return result;
  }

  /// <summary>
  /// Returns the properties of a record column for binding, built from the type info of the first
  /// row that is not deleted. If the first descriptor does not name a column, the base handles the
  /// request.
  /// </summary>
  protected override DesignProps GetCompositeItemProperties(PropertyDescriptor[] propertyDescriptors)
  {
    if (propertyDescriptors == null ||
        propertyDescriptors.Length == 0 ||
        GetColumns().IndexOf(propertyDescriptors[0].Name) < 0)
      return base.GetCompositeItemProperties(propertyDescriptors);

    DesignProps resultProps = new DesignProps(null);
    PropertyDescriptor columnPropertyDescriptor = propertyDescriptors[0];
    DataRow dataRow = null;

    int i;

    for (i = 0; i < Rows.Count; i++)
    {
      DataRow row = Rows[i];
      if (row.RowState != DataRowState.Deleted)
      {
        dataRow = row;
        break;
      }
    }

    // An empty table, or one whose rows are all deleted, gives an empty property collection.
    if (dataRow == null)
      return resultProps;

    object rowField = dataRow[columnPropertyDescriptor.Name];
    // A DBNull or non-record value in the sample row also gives an empty collection.
    if (rowField is PgSqlRecord)
      PgSqlRowView.GetProperties(resultProps, ((PgSqlRecord)rowField).GetTypeInfo(), propertyDescriptors, 1);
    else
      resultProps.Clear();

    return resultProps;
  }

  /// <summary>
  /// Record values are wrapped in a PgSqlRowView for editing. GetRowViewType below reports the same
  /// mapping.
  /// </summary>
  protected override object CreateRowView(object value, Type type, IEditableObject editableObject, PropertyDescriptor descriptor)
  {
    if (type == typeof(PgSqlRecord))
      return new PgSqlRowView((PgSqlRecord)value, editableObject, descriptor);

    return base.CreateRowView(value, type, editableObject, descriptor);
  }

  protected override Type GetRowViewType(Type type)
  {
    if (type == typeof(PgSqlRecord))
      return typeof(PgSqlRowView);

    return type;  
  }

  /// <include file='Doc/PgSqlDataTable.xml' path='docs/PgSqlDataTable/PgSqlDataTable/NewRowFromBuilder/*'/>
  protected override void InitializeNewRow(DataRow row)
  {
    // New rows get an empty record of the column's type in flat or non-nested mode. In nested mode
    // the value stays DBNull, so InitializeCompositeValues builds it from the dotted columns.
    base.InitializeNewRow(row);
    foreach (DataColumn column in rowFields.Columns)
    {
      if (row[column.ColumnName] == DBNull.Value)
      {
        PgSqlTypeInfo dataType = (PgSqlTypeInfo)columnTypes[column.ColumnName];
        if (column.DataType == typeof(PgSqlRecord))
        {
          if (useOffsetTypesForRows || !useTypedRowValue)
            row[column.ColumnName] = new PgSqlRecord(dataType);
        }
      }
    }
  }

  /// <summary>
  /// Runs the command with startRecord and maxRecords passed to ExecuteReader and returns the count
  /// from the adapter's Fill.
  /// </summary>
  protected override int FillFromCommand(DbCommand command, int startRecord, int maxRecords)
  {
    CommandBehavior behaviour = GetFillCommandBehavior();
    // A connection this method opens is closed by the reader through CloseConnection, added to
    // the usual fill behavior. When the query fails before a reader exists, it is closed here.
    bool openedHere = false;
    if (command.Connection != null && command.Connection.State == ConnectionState.Closed)
    {
      command.Connection.Open();
      openedHere = true;
      behaviour |= CommandBehavior.CloseConnection;      
    }

    ResetReaderState();
    
    PgSqlDataReader reader;
    try
    {
      reader = ((PgSqlCommand)command).ExecuteReader(behaviour, startRecord, maxRecords);
    }
    catch
    {
      if (openedHere)
        command.Connection.Close();
      throw;
    }
    try
    {
      return ((PgSqlDataAdapter)DataAdapter()).Fill(this, reader);
    }
    finally
    {
      // Closing the reader also closes a connection that was opened above, through
      // CloseConnection.
      reader.Close();
    }
  }

  /// <summary>
  /// Adds a property descriptor for each leaf field under its dotted path, recursing into row-type
  /// fields. A path already in props is skipped, and a descriptor found in propertiesDataBinding is
  /// used before a new one is made.
  /// </summary>
  private void OffTypedCompositeProperties(string columnName, DesignProps props, RecordColumnCollection type)
  {
    for (int i = 0; i < type.Count; i++)
    {
      RecordColumn field = type.GetColumn(i);
      string fieldName = columnName + field.ColumnName;
      if (field.GetCompositeType() == null)
      {
        if (props[fieldName] == null)
        {
          Type rowFieldType;
          // A row-type field with no composite type info is given type int when flat mode is off.
          if (useOffsetTypesForRows || field.PgType != PgSqlType.Row)
            rowFieldType = PgSqlUtils.PgSqlTypeToType((int)field.PgType, field.GetBinaryFormat());
          else
            rowFieldType = typeof(int);

          PropertyDescriptor propertyDescriptor = null;
          if (propertiesDataBinding != null)
            propertyDescriptor = propertiesDataBinding.Find(fieldName, false);

          if (propertyDescriptor == null)
            propertyDescriptor = new PgSqlPropertyDescriptor(rowFieldType, fieldName);

          props.Add(propertyDescriptor);
        }
      }
      else
      {
        if (field.PgType == PgSqlType.Row)
          OffTypedCompositeProperties(fieldName + ".", props, field.GetCompositeType().GetColumns());
      }
    }
  }

  /// <summary>
  /// With flat and nested mode both off, a column that has type info gets its dotted field
  /// descriptors instead of its own.
  /// </summary>
  protected override void AddColumnProperties(DesignProps collection, DataColumn column)
  {
    if (!useOffsetTypesForRows && !useTypedRowValue)
    {
      PgSqlTypeInfo metadata = (PgSqlTypeInfo)columnTypes[column.ColumnName];
      if (metadata != null)
      {
        OffTypedCompositeProperties(column.ColumnName + ".", collection, metadata.GetColumns());
        return;
      }
    }

    // In nested mode a record column gets no descriptor, because its fields are bound through the
    // dotted columns.
    if (!useOffsetTypesForRows && useTypedRowValue && column.DataType == typeof(PgSqlRecord))
      return;

    base.AddColumnProperties(collection, column);
  }
  #endregion

  #region Properties

  /// <summary>
  /// Creates the adapter if needed before returning it.
  /// </summary>
  internal Devart.Common.DbDataAdapter DataAdapter()
  {
    EnsureAdapter();
    return adapter;
  }

  internal object GetRowValue(DbValueContext applyType, object value, PropertyDescriptor propertyDescriptor)
  {
    return GetInternalPropertyValue(applyType, value, propertyDescriptor);
  }
  #endregion

  #region Property accessors
  public PgSqlConnection GetConnection()
  {
    return (PgSqlConnection)GetDbConnection();
  }

  public void SetConnection(PgSqlConnection value)
  {
    SetDbConnection(value);
  }

   /// <summary>
   /// Gets a value that is used to select rows in the data source.
   /// </summary>
   public PgSqlCommand GetSelectCommand()
   {
     return (PgSqlCommand)GetDbSelectCommand();
   }

   public void SetSelectCommand(PgSqlCommand value)
   {
     base.SetDbSelectCommand(value);
   }

   /// <summary>
   /// Gets a value used to insert rows into the data set.
   /// </summary>
   public PgSqlCommand GetInsertCommand()
   {
     return (PgSqlCommand)GetDbInsertCommand();
   }

   public void SetInsertCommand(PgSqlCommand value)
   {
     base.SetDbInsertCommand(value);
   }

   /// <summary>
   /// Gets a value used to update rows in a data set.
   /// </summary>
   public PgSqlCommand GetUpdateCommand()
   {
     return (PgSqlCommand)GetDbUpdateCommand();
   }

   public void SetUpdateCommand(PgSqlCommand value)
   {
     base.SetDbUpdateCommand(value);
   }

   /// <summary>
   /// Gets a value used to delete rows from a data set.
   /// </summary>
   public PgSqlCommand GetDeleteCommand()
   {
     return (PgSqlCommand)GetDbDeleteCommand();
   }

   public void SetDeleteCommand(PgSqlCommand value)
   {
     SetDbDeleteCommand(value);
   }

   public DataTableMapping GetTableMapping()
   {
     return GetDataTableMapping();
   }

   public Boolean GetFlatMode()
   {
     return useOffsetTypesForRows;
   }

   /// <summary>
   /// Sets only the flag. Methods read it on their next call, and rows already loaded are not
   /// remapped.
   /// </summary>
   public void SetFlatMode(Boolean value)
   {
     useOffsetTypesForRows = value;
   }

   public Boolean GetNestedMode()
   {
     return useTypedRowValue;
   }

   /// <summary>
   /// Nested mode is read together with flat mode, so it has no effect while flat mode is on.
   /// </summary>
   public void SetNestedMode(Boolean value)
   {
     useTypedRowValue = value;
   }

   /// <summary>
   /// These handlers are called from the adapter's RowUpdating event through OnAdapterRowUpdating.
   /// </summary>
   public void AddRowUpdatingHandler(PgSqlRowUpdatingEventHandler value)
   {
     pgSqlRowUpdating += value;
   }

   public void RemoveRowUpdatingHandler(PgSqlRowUpdatingEventHandler value)
   {
     pgSqlRowUpdating -= value;
   }

   public void AddRowUpdatedHandler(PgSqlRowUpdatedEventHandler value)
   {
     pgSqlRowUpdated += value;
   }

   public void RemoveRowUpdatedHandler(PgSqlRowUpdatedEventHandler value)
   {
     pgSqlRowUpdated -= value;
   }
  #endregion

  #region Internal methods

  /// <summary>
  /// Sets the base flag that suppresses row events.
  /// </summary>
  internal void SetSuppressRowEvents(bool disable)
  {
    suppressRowEvents = disable;
  }

  /// <summary>
  /// Exposes the reader-to-column map built by ConfigureSchema, with a negative value for an
  /// unmapped reader column.
  /// </summary>
  internal Hashtable GetColumnIndexMap()
  {
    return columnIndexMap;
  }

  #endregion

  /// <summary>
  /// Reader state is reset before the base resets the adapter state.
  /// </summary>
  protected override void ResetAdapterState()
  {
    ResetReaderState();
    base.ResetAdapterState();
  }

  protected override void ResetReaderState()
  {
  }

  /// <summary>
  /// Returns the cached schema table, or loads it from the open reader. With no reader, a
  /// schema-only query is run, but only when the fill behavior includes KeyInfo; otherwise the
  /// result stays null and ConfigureSchema handles that case.
  /// </summary>
  protected override DataTable LoadSchemaTable()
  {
    if (schemaTable == null)
    {
      if (dataReader != null)
        schemaTable = dataReader.GetSchemaTable();
      else if (GetSelectCommand() != null && GetSelectCommand().GetConnection() != null &&
        (GetFillCommandBehavior() & CommandBehavior.KeyInfo) == CommandBehavior.KeyInfo)
      {
        // A closed connection is opened for the schema query, and it is closed again if the query
        // fails, before the error is rethrown.
        bool bCloseConnection = GetSelectCommand().GetConnection().State == ConnectionState.Closed;
        if (bCloseConnection)
          GetSelectCommand().GetConnection().Open();

        try
        {
          using (PgSqlDataReader reader = GetSelectCommand().ExecuteReader(GetFillCommandBehavior() | CommandBehavior.SchemaOnly | CommandBehavior.SequentialAccess))
          {
            schemaTable = reader.GetSchemaTable();
          }
        }

        catch
        {
          if(bCloseConnection)
            selectCommand.Connection.Close();
          throw;
        }
      }
    }
    
    return schemaTable; 
  }

  public string GetDataSetTableName()
  {
    return GetDataSetTable();
  }

  public void SetDataSetTableName(string value)
  {
    SetDataSetTable(value);
  }

  public string GetSourceTableName()
  {
    return GetSourceTable();
  }

  public void SetSourceTableName(string value)
  {
    SetSourceTable(value);
  }

  public string GetDefaultSchema()
  {
    return GetSchemaName();
  }

  public void SetDefaultSchema(string value)
  {
    SetSchemaName(value);
  }

  public DbDataSourceBinding GetDataSourceBinding()
  {
    return GetBinding();
  }

  public void SetDataSourceBinding(DbDataSourceBinding value)
  {
    base.SetBinding(value);
  }

  public string GetNamespaceName()
  {
    return GetNamespace();
  }

  public void SetNamespaceName(string value)
  {
    SetNamespace(value);
  }
}
}

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Transactions;
using Devart.Common;
using Devart.Data.SQLite;
using System.Drawing;

namespace Devart.Data.SQLite {
  #region SQLiteDataSet

  /// <summary>
  /// The SQLiteDataSet is a obleZa for SQLite component that represents an in-memory cache of data.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The SQLiteDataSet component is a obleZa for SQLite's representation of
  /// an in-memory set of relational tables from one or more databases. SQLiteDataSets are 
  /// used to work with data in disconnected mode.
  /// </para>
  /// <para>
  /// A SQLiteDataSet consists of a collection of SQLiteDataTable objects that you can relate
  /// to each other with obleZa for SQLite DataRelationobjects.You can also enforce data constraints
  /// on SQLiteDataTable objects.
  /// </para>
  /// </remarks>
  [Designer("Devart.Data.SQLite.Design.SQLiteDataSetDesigner, Devart.Data.SQLite.Design")]
  [DesignTimeVisible(true)]
  [DesignerSerializer("Devart.Data.SQLite.Design.SQLiteDataSetSerializer, Devart.Data.SQLite.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Description("SQLiteDataSet_Description")]
  [ToolboxItem(typeof(SQLiteDataSetProvider))]
  internal class SQLiteDataSet : DbDataSet {
    #region Private properties
  	private bool CheckSkipConnection = false;
    #endregion
    #region Constructors
    /// <summary>
    /// Used to create an instance of SQLiteDataSet class.
    /// </summary>
    /// <remarks>
    /// This constructor initializes those properties to their default values.
    /// </remarks>
    public SQLiteDataSet() {}
    /// <summary>
    /// Used to create an instance of SQLiteDataSet class.
    /// </summary>
    /// <param name="info">property values of the object being deserialized</param>
    /// <param name="context">streaming context information</param>
    /// <param name="ConstructSchema">indicates whether to read any schema information from SerializationInfo</param>
    public SQLiteDataSet(SerializationInfo info, StreamingContext context, bool ConstructSchema)
      : base(info, context, ConstructSchema) {
    }
    #endregion

    #region Protected utility methods
    /// <summary>
    /// Creates a new table that belongs to the SQLiteDataSet.
    /// </summary>
    /// <returns>A new SQLiteDataTable object.</returns>
    public override DbDataTable CreateTable() {
      return new SQLiteDataTable();
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Designer serialization writes the connection when it is set, or when CheckSkipConnection
    /// forces it.
    /// </summary>
    private bool ShouldSerializeConnection() {
      return CheckSkipConnection ||
        Connection != null;
    }


    #endregion

    #region Public properties

    /// <summary>
    /// Returns a collection of tables contained in the SQLiteDataSet.
    /// </summary>
    public DataTableCollection TableCollection {
      get { return base.Tables; }
    }
  
    /// <summary>
    /// Returns a collection of relations that link tables and allow navigation
    /// from parent tables to child tables.
    /// </summary>
    public DataRelationCollection RelationCollection {
      get { return base.Relations; }
    }
    /// <summary>
    /// Gets/sets a DbConnection used to obtain database connection for the SQLiteDataSet.
    /// </summary>
    public SQLiteConnection Connection {
      get { return (SQLiteConnection)base.BaseConnection; }
      set { base.BaseConnection = value; }
    }
    #endregion
  }
  #endregion

  #region SQLiteDataTable

  /// <summary>
  /// Represents a table of data from a data source.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The <see langword="SQLiteDataTable"/> objects can be used stand-alone or together with the 
  /// <see cref="SQLiteDataSet"/>.
  /// </para>
  /// <para>
  /// The tables within the <see cref="SQLiteDataSet"></see> are available through its
  /// <b>TableCollection</b> property.
  /// </para>
  /// </remarks>
  [Designer("Devart.Data.SQLite.Design.SQLiteDataTableDesigner, Devart.Data.SQLite.Design")]
  [DesignerSerializer("Devart.Data.SQLite.Design.SQLiteDataTableSerializer, Devart.Data.SQLite.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DesignTimeVisible(true)]
  [ToolboxItem(true)]  
  [Serializable]  
  internal class SQLiteDataTable : DbDataTable, ISupportInitialize {
    #region Private properties
    private bool CheckSkipConnection;
    private bool CheckSkipSelectCommand;
    private bool CheckSkipInsertCommand;
    private bool CheckSkipUpdateCommand;
    private bool CheckSkipDeleteCommand;
    #endregion

    #region Constructors

    /// <summary>
    /// Used to create an instance of SQLiteDataTable class.
    /// </summary>
    public SQLiteDataTable() {
      CheckSkipConnection = false;
      CheckSkipSelectCommand = false;
      CheckSkipInsertCommand = false;
      CheckSkipUpdateCommand = false;
      CheckSkipDeleteCommand = false;
      // The result kind starts as unknown until a statement is evaluated.
      base.SetResultKind(ResultKind.Unknown);
    }
    /// <summary>
    /// Used to create an instance of SQLiteDataTable class.
    /// </summary>
    /// <param name="tableName">Name of the table that contains data.</param>
    public SQLiteDataTable(string tableName)
      : this() {
      TableName = tableName;
    }
    /// <summary>
    /// Used to create an instance of SQLiteDataTable class.
    /// </summary>
    /// <param name="selectCommand">Instance of <see cref="SQLiteCommand">SQLiteCommand</see> class used to specify statement to access data.</param>    
    public SQLiteDataTable(SQLiteCommand selectCommand)
      : this() {
      this.SelectCommand = selectCommand;
    }
    /// <summary>
    /// Used to create an instance of SQLiteDataTable class.
    /// </summary>
    /// <param name="selectCommand">Instance of <see cref="SQLiteCommand">SQLiteCommand</see> class used to specify statement to access data.</param>
    /// <param name="connection">Instance of <see cref="SQLiteConnection">SQLiteConnection</see> class used to specify database connection for the SQLiteDataTable.</param>
    public SQLiteDataTable(SQLiteCommand selectCommand, SQLiteConnection connection)
      : this() {
      this.SelectCommand = selectCommand;
      this.Connection = connection;
    }
    ///<summary>
    ///Used to create an instance of SQLiteDataTable class.
    ///</summary>
    ///<param name="query">String that specifies data selection statement to set it to <see cref="SelectCommand">SelectCommand</see> property.</param> 
    ///<param name="connection">Instance of <see cref="SQLiteConnection">SQLiteConnection</see> class used to specify database connection for the <see cref="SQLiteDataTable"/> object.</param> 
    public SQLiteDataTable(string query, SQLiteConnection connection)
      : this() {
      // The same connection instance is used by both the table and its select command.
      this.SelectCommand = new SQLiteCommand(query, connection);
      this.Connection = connection;
    }
    ///<summary>
    ///Used to create an instance of SQLiteDataTable class.
    ///</summary>
    ///<param name="query">String that specifies data selection statement to set it to <see cref="SelectCommand">SelectCommand</see> property.</param> 
    ///<param name="connectionString">String that specifies database connection for the <see cref="SQLiteDataTable"/> object.</param>
    public SQLiteDataTable(string query, string connectionString)
      : this() {
      // The connection is created before the command so that the command is built with this
      // connection.
      this.Connection = new SQLiteConnection(connectionString);
      this.SelectCommand = new SQLiteCommand(query, this.Connection);
    }
    #endregion

    /// <summary>
    /// Used to create an instance of SQLiteDataTable class.
    /// </summary>
    /// <param name="info">property values of the object being deserialized</param>
    /// <param name="context">streaming context information </param>
    protected SQLiteDataTable(SerializationInfo info, StreamingContext context)
      : base(info, context) {
      CheckSkipConnection = false;
      CheckSkipSelectCommand = false;
      CheckSkipInsertCommand = false;
      CheckSkipUpdateCommand = false;
      CheckSkipDeleteCommand = false;
    }

    #region Serialization helpers

    /// <summary>
    /// Each ShouldSerialize method writes its value when it is set, or when the matching CheckSkip
    /// flag forces it.
    /// </summary>
    private bool ShouldSerializeConnection() {
      return CheckSkipConnection || Connection != null;
    }

    private bool ShouldSerializeSelectCommand() {
      return CheckSkipSelectCommand || SelectCommand != null;
    }

    private bool ShouldSerializeInsertCommand() {
      return CheckSkipInsertCommand || InsertCommand != null;
    }

    private bool ShouldSerializeUpdateCommand() {
      return CheckSkipUpdateCommand || UpdateCommand != null;
    }

    private bool ShouldSerializeDeleteCommand() {
      return CheckSkipDeleteCommand || DeleteCommand != null;
    }

    /// <summary>
    /// The mapping is serialized only when it holds something: a column mapping, a non-empty data
    /// set table name, or a non-empty source table.
    /// </summary>
    private bool ShouldSerializeTableMapping() {
      return TableMapping != null &&
        (TableMapping.ColumnMappings.Count > 0 || TableMapping.DataSetTable != "" || !string.IsNullOrEmpty(TableMapping.SourceTable));
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Creates a new instance of the data adapter used by the table.
    /// </summary>
    protected override void CreateDataCommand() {
      // The old adapter's table mappings are cleared before it is replaced, so it keeps no mapping
      // of this table.
      if (FDataCommand != null)
        FDataCommand.TableMappings.Clear();
      FDataCommand = new SQLiteDataAdapter();      
      FDataCommand.SelectCommand = FSelectCommand;
      // The command builder is tied to the new adapter. This lets insert, update and delete
      // commands be derived from the select command.
      FCommandBuilder = new SQLiteCommandBuilder((SQLiteDataAdapter)FDataCommand);
      ((SQLiteDataAdapter)FDataCommand).AddInternalRowUpdatedHandler(new SqliteProgressHandler(OnRowUpdated));
      ((SQLiteDataAdapter)FDataCommand).AddInternalRowUpdatingHandler(new SqliteEventHandler(OnRowUpdating));
      // The base call runs after the adapter, the builder and the handlers are in place, so it
      // sees the finished adapter.
      base.CreateDataCommand();
    }

    private void OnRowUpdating(object sender, SQLiteRowUpdatingEventArgs e) {
      if (RowUpdating != null)
        RowUpdating(sender, e);
    }

    private void OnRowUpdated(object sender, SQLiteRowUpdatedEventArgs e) {
      if (RowUpdated != null)
        RowUpdated(sender, e);
    }


    /// <summary>
    /// Fills a <see cref="SQLiteDataTable"/> with values .
    /// </summary>
    /// <param name="dataSource">The object which provides data.</param>
    protected override void FillTable(object dataSource) {
      base.FillTableCore(dataSource);
    }

    /// <summary>
    /// Builds the columns, keys and constraints of the table from the schema of the current data reader.
    /// </summary>
    /// <param name="throwIfNoSchema">Indicates whether to throw when no schema table is available.</param>
    protected override void FillSchema(bool throwIfNoSchema) {
      // Builds column rules from the reader's schema table, where row i of the schema table
      // describes result field i. With no schema table the call either throws or does nothing, as
      // throwIfNoSchema asks; with no SQLite reader the adapter fills the schema in mapped mode
      // instead.
      DataTable schemaTable = BaseSchemaTable;
      SQLiteDataReader dataReader = FDataReader as SQLiteDataReader;
      if (schemaTable == null) {
        if (throwIfNoSchema)
          throw new ArgumentNullException("schemaTable");
        return;
      }
      if (dataReader == null) {
        Adapter.FillSchema(this, SchemaType.Mapped);
        return;
      }
      // Maps each result field ordinal to a table column index. A negative entry means the field
      // has no column in this table; FillSchema skips it, and FillRowValues uses -1 when no entry
      // was set.
      FColumnOrdinals = new Hashtable();
      SQLiteDataAdapter.ConfigureColumnsFromReader(this, dataReader, TableMapping, ReturnProviderSpecificTypes, FColumnOrdinals);
      int rowCount = schemaTable.Rows.Count;
      ArrayList keyColumns = new ArrayList();
      // Holds the single source table seen so far. Null means no field has been looked at yet. An
      // empty string means key detection has been dropped, and keyColumns is set to null to match.
      string baseTableName = null;
      bool hasNullableKey = false;
      bool addWithKey = (SchemaAction & MissingSchemaAction.AddWithKey) == MissingSchemaAction.AddWithKey;
      for (int index = 0; index < rowCount; index++) {
        int ordinal = (int)FColumnOrdinals[index];
        if (ordinal < 0)
          continue;
        DataRow schemaRow = schemaTable.Rows[index];
        DataColumn column = BaseColumns[ordinal];
        string tableName = schemaRow[ColumnNames.BaseTableName] as string;
        // The first field that is read decides the source table. If that field reports no base
        // table, key detection is turned off for the whole result.
        if (baseTableName == null) {
          if (tableName == null) {
            baseTableName = "";
            keyColumns = null;
          }
          else
            baseTableName = tableName;
        }
        else if (tableName != null && baseTableName != tableName) {
          baseTableName = "";
          keyColumns = null;
        }
        object isKey = schemaRow[ColumnNames.IsKey];
        bool keyFlag = isKey is bool && (bool)isKey;
        bool allowDBNull;
        // A key column whose declared type is "integer" (compared case-insensitively) is treated
        // as nullable even when the schema row says it is not, so a row can be added without a key
        // value. This marks the key as nullable, which then stops it from becoming the primary key
        // below.
        if (keyFlag)
          allowDBNull = string.Compare(schemaRow["DataTypeName"] as string, "integer", true) == 0 || (bool)schemaRow[ColumnNames.AllowDBNull];
        else
          allowDBNull = (bool)schemaRow[ColumnNames.AllowDBNull];
        // Key columns are collected only when the schema action asks for AddWithKey and the result
        // still maps to a single table.
        if (keyColumns != null && addWithKey && keyFlag) {
          keyColumns.Add(column);
          if (!hasNullableKey && allowDBNull)
            hasNullableKey = true;
        }
        object isUnique = schemaRow[ColumnNames.IsUnique];
        // Uniqueness is set only on columns that are not part of the key. Key uniqueness is
        // enforced as a whole by the primary key or by the composite constraint added after the
        // loop.
        if (addWithKey && isUnique is bool && (bool)isUnique && !keyFlag)
          column.Unique = true;
        column.ReadOnly = (bool)schemaRow[ExtraColumnNames.IsReadOnly];
        column.AllowDBNull = allowDBNull;
      }
      // No constraint is added when there is no usable key: the result spans several tables, the
      // first field had no table name, AddWithKey is off, or no field reported itself as a key.
      if (keyColumns == null || keyColumns.Count <= 0)
        return;
      DataColumn[] keyArray = (DataColumn[])keyColumns.ToArray(typeof(DataColumn));
      // A primary key forbids nulls in its columns, so it is set only when every key column is
      // non-nullable. Otherwise a unique constraint takes its place, because a unique constraint
      // allows nulls.
      if (!hasNullableKey) {
        SetPrimaryKey(keyArray);
        return;
      }
      // The constraint is given an empty name. Before it is added, it is compared against the
      // existing constraints, so that filling the schema again does not add a duplicate.
      UniqueConstraint constraint = new UniqueConstraint("", keyArray);
      ConstraintCollection constraints = BaseConstraints;
      for (int index = 0; index < constraints.Count; index++) {
        if (constraint.Equals(constraints[index])) {
          constraint = null;
          break;
        }
      }
      if (constraint != null)
        constraints.Add(constraint);
    }

    /// <summary>
    /// Appends a WHERE condition to the statement.
    /// </summary>
    protected override string AddWhereClause(string sql, string condition) {
      // The condition is appended to the statement as it stands, so the statement must not already
      // contain a WHERE clause.
      return sql + " WHERE " + condition;
    }

    /// <summary>
    /// Sets a column value of the row from the data reader.
    /// </summary>
    protected override void SetColumnValue(DataRow row, int columnIndex, IDataReader dataReader, int ordinal) {
      SQLiteDataReader reader = (SQLiteDataReader)dataReader;
      object value;
      // Provider-specific values keep the native SQLite types; otherwise the standard CLR values
      // are stored.
      if (FReturnProviderSpecificValues)
        value = reader.GetProviderSpecificValue(ordinal);
      else
        value = reader.GetValue(ordinal);
      row[columnIndex] = value;
    }

    /// <summary>
    /// Fills all column values of the row from the current data reader.
    /// </summary>
    protected override void FillRowValues(DataRow row) {
      // Every reader field with a mapped column goes through SetColumnValue. Fields that have no
      // mapped column get columnIndex -1 and are skipped.
      int fieldCount = FDataReader.FieldCount;
      for (int ordinal = 0; ordinal < fieldCount; ordinal++) {
        object mapped = FColumnOrdinals[ordinal];
        int columnIndex = -1;
        if (mapped != null)
          columnIndex = (int)mapped;
        if (columnIndex >= 0)
          SetColumnValue(row, columnIndex, FDataReader, ordinal);
      }
    }

    /// <summary>
    /// Called before a row is loaded.
    /// </summary>
    protected override void BeforeLoadRow(DataRow row) {
    }

    /// <summary>
    /// Called after a row is loaded.
    /// </summary>
    protected override void AfterLoadRow(DataRow row) {
    }

    /// <summary>
    /// Copies the structure of the <see cref="SQLiteDataTable"/>, including DataRelation.
    /// </summary>
    /// <returns>A new SQLiteDataTable with an identical schema.</returns>
    public override DataTable Clone() {
      return (SQLiteDataTable)base.Clone();
    }
    /// <summary>
    /// Returns an array of PropertyDescriptor objects for the properties to be exposed.
    /// </summary>
    protected override PropertyDescriptorCollection GetPropertiesFromSchemaTable(PropertyDescriptor[] props) {
      // The row-based path is used only when the first descriptor names a column of this table.
      // Otherwise the base implementation builds the properties.
      bool use = (props != null) && (props.Length > 0) && BaseColumns.IndexOf(
        props[0].Name) >= 0;
      if (!use)
        return base.GetPropertiesFromSchemaTable(props);
      PropertyDescriptorCollection propertyCollection =
      new PropertyDescriptorCollection(null);
      PropertyDescriptor ParentProperty = props[0];
      DataRow Row = null;
      // Looks for the first row that is not deleted. If there is none, an empty collection is
      // returned.
      for (int index = 0; index < Rows.Count; index++) {
        DataRow tempRow = Rows[index];
        use = tempRow.RowState != DataRowState.Deleted;
        if (use) {
          Row = tempRow;
          break;
        }
      }
      use = (Row == null);
      if (use)
        return propertyCollection;

      object Value = Row[ParentProperty.Name];
      propertyCollection.Clear();
      return propertyCollection;
    }
    /// <summary>
    /// Returns the real value for an expandable object.
    /// </summary>
    protected override object GetRealValueForExpandableObject(object value,
      Type pdType, IEditableObject editableObject, PropertyDescriptor ParentProperty) {
      return base.GetRealValueForExpandableObject(value, pdType, editableObject, ParentProperty);
    }
    /// <summary>
    /// Returns the type of the expandable property.
    /// </summary>
    protected override Type GetTypeForExpandableProperty(Type pdType) {
      return pdType;
    }
    /// <summary>
    /// Puts object into edit mode.
    /// </summary>
    protected override void BeginEdit(DataRow row) {
      base.BeginEdit(row);
    }
    /// <summary>
    /// Fills the table with the rows returned by the select command.
    /// </summary>
    protected override int Fill(DbCommand selectCommand, int startRecord, int maxRecords) {
      // When the command's connection starts out closed, it is opened here and the reader is asked
      // for CloseConnection. Closing the reader in the finally block then closes the connection
      // again, so the connection ends in the same state it started in. A connection that was
      // already open is left open.
      CommandBehavior commandBehavior = FillCommandBehavior;
      bool opened = false;
      if (selectCommand.Connection != null && selectCommand.Connection.State == ConnectionState.Closed) {
        selectCommand.Connection.Open();
        opened = true;
        commandBehavior |= CommandBehavior.CloseConnection;
      }
      // Paging is passed through to the reader as startRecord and maxRecords.
      SQLiteDataReader dataReader;
      try {
        dataReader =
          ((SQLiteCommand)selectCommand).ExecuteSQLiteReader(commandBehavior, startRecord, maxRecords);
      }
      catch {
        if (opened)
          selectCommand.Connection.Close();
        throw;
      }
      try {
        return ((SQLiteDataAdapter)Adapter).FillTableFromReader(this, dataReader);
      }
      finally {
        dataReader.Close();
      }
    }
    /// <summary>
    /// Copies SchemaTable information from DataTable.
    /// </summary>
    protected override void CopySchemaTable(PropertyDescriptorCollection properties, DataColumn column) {
      base.CopySchemaTable(properties, column);
    }    
    #endregion

    #region Protected properties

    /// <summary>
    /// Returns the data adapter used by the table.
    /// </summary>
    internal DataCommand Adapter {
      get {
        // Reading the adapter first evaluates the statement, so the adapter reflects the current
        // SQL text.
        EvaluateStatement();
        return FDataCommand;
      }
    }


    /// <summary>
    /// Resets both mapping names to empty strings and removes every column mapping.
    /// </summary>
    private void ClearMapping() {
      TableMapping.DataSetTable = "";
      TableMapping.SourceTable = "";
      TableMapping.ColumnMappings.Clear();
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Gets/sets a SQLiteConnection used to obtain database connection for the SQLiteDataTable.
    /// </summary>
    public SQLiteConnection Connection {
      get { return (SQLiteConnection)BaseConnection; }
      set { base.BaseConnection = value; }
    }
    
    /// <summary>
    /// Gets/sets an SQLiteCommand used to select data from a data source.
    /// </summary>
    new public SQLiteCommand SelectCommand {
      get { return (SQLiteCommand)base.BaseSelectCommand; }
      set { base.BaseSelectCommand = value; }
    }
    /// <summary>
    /// Gets/sets an SQLiteCommand used to insert data into a data source.
    /// </summary>
    new public SQLiteCommand InsertCommand {
      get { return (SQLiteCommand)base.BaseInsertCommand; }
      set { base.BaseInsertCommand = value; }
    }
    /// <summary>
    ///  Gets/sets an SQLiteCommand used to delete data from a data source.
    /// </summary>
    new public SQLiteCommand DeleteCommand {
      get { return (SQLiteCommand)base.BaseDeleteCommand; }
      set { base.BaseDeleteCommand = value; }
    }
    /// <summary>
    ///  Gets/sets an SQLiteCommand used to update data in a data source.
    /// </summary>
    new public SQLiteCommand UpdateCommand {
      get { return (SQLiteCommand)base.BaseUpdateCommand; }
      set { base.BaseUpdateCommand = value; }
    }
    /// <summary>
    /// Gets a DataTableMapping used to map the DataTable specified to the corresponding table in the data source.
    /// </summary>
    public DataTableMapping TableMapping {
      get { return base.BaseDataTableMapping; }
    }
    /// <summary>
    /// Event raised during update operation just after executing INSERT, UPDATE or DELETE command.
    /// </summary>
    public event SqliteProgressHandler RowUpdated;
    /// <summary>
    /// Event raised during update operation just before executing INSERT, UPDATE or DELETE command.
    /// </summary>
    public event SqliteEventHandler RowUpdating;

    /// <summary>
    /// Gets/sets the SQL statement used to select data.
    /// </summary>
    public string SelectSql { get { return BaseSelectSql; } set { BaseSelectSql = value; } }

    /// <summary>
    /// Gets/sets the SQL statement used to update data.
    /// </summary>
    public string UpdateSql { get { return BaseUpdateSql; } set { BaseUpdateSql = value; } }

    /// <summary>
    /// Gets/sets the SQL statement used to insert data.
    /// </summary>
    public string InsertSql { get { return BaseInsertSql; } set { BaseInsertSql = value; } }

    /// <summary>
    /// Gets/sets the SQL statement used to delete data.
    /// </summary>
    public string DeleteSql { get { return BaseDeleteSql; } set { BaseDeleteSql = value; } }

    #endregion
        
    #region Internal properties

    internal void SetSpecificValueMode(bool value) {
      FSpecificValueMode = value;
    }

    internal Hashtable ColumnOrdinals {
      get { return FColumnOrdinals; }
    }

    #endregion
  }
  #endregion

  #region SQLiteDataSetProvider
  struct ValuePair<T0, T1> {
    private T0 one;
    private T1 two;

    public ValuePair(T0 one, T1 two) {
      this.one = one;
      this.two = two;
    }

    public T0 First { get { return one; } set { one = value; } }

    public T1 Second { get { return two; } set { two = value; } }
  }

  [Serializable]
  [ToolboxItemFilter("Devart.Data.SQLite.SQLiteDataSet", ToolboxItemFilterType.Allow)]
  [ToolboxItem(typeof(SQLiteDataSetProvider))]
  internal class SQLiteDataSetProvider : DbDataSetToolboxItem {
    public SQLiteDataSetProvider() : base(typeof(SQLiteDataSet)) { }

    /// <summary>
    /// The deserialization constructor does not call a base constructor that takes the serialized
    /// data. State is restored through Deserialize.
    /// </summary>
    private SQLiteDataSetProvider(SerializationInfo info, StreamingContext info2)
    {
      Deserialize(info, info2);
    }
    /// <summary>
    /// This constructor registers the item for DataSet, not for SQLiteDataSet, and the type
    /// argument t is not used. Only the display name and the bitmap come from it.
    /// </summary>
    public SQLiteDataSetProvider(Type t, Bitmap bitmap)
      : base(typeof(System.Data.DataSet)) {
      DisplayName = "SQLiteDataSet";
      Bitmap = bitmap;
    }

    protected override string BaseToolboxItemName { get { return "SQLite"; } }
    protected override string BaseToolboxItemWebName { get { return "obleZa for SQLite"; } }
    protected override string BaseToolboxItemBaseKey { get { return @"Software\Devart\obleZa\SQLite"; } }

    /// <summary>
    /// Each call creates a new data set. No instance is shared.
    /// </summary>
    protected override DataSet GetInstance() {
      return new SQLiteDataSet();
    }
  }

  #endregion
}

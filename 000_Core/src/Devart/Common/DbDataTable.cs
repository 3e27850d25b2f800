using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Common
{
  /// <summary>
  /// A provider's self-filling data table (SQLiteDataTable derives from it): it keeps its
  /// connection, its select/insert/update/delete commands (or their SQL texts) and a data adapter
  /// (the DataCommand that CreateDataCommand makes), and fills itself from the select command's
  /// reader row by row through the overridable steps FillSchema, BeforeLoadRow, FillRowValues,
  /// SetColumnValue and AfterLoadRow. Update sends the changed rows back through the adapter.
  /// </summary>
  internal abstract class DbDataTable : DataTable
  {
    protected DataCommand FDataCommand;
    protected DbCommand FSelectCommand;
    protected DbCommandBuilder FCommandBuilder;
    protected IDataReader FDataReader;
    protected Hashtable FColumnOrdinals;
    protected bool FReturnProviderSpecificValues;
    protected bool FSpecificValueMode;

    private DbConnection connection;
    private DbCommand insertCommand;
    private DbCommand updateCommand;
    private DbCommand deleteCommand;
    private string selectSql;
    private string insertSql;
    private string updateSql;
    private string deleteSql;
    private readonly DataTableMapping tableMapping = new DataTableMapping();
    private ResultKind resultKind;
    private DataTable schemaTable;
    private string evaluatedSql;
    private MissingSchemaAction missingSchemaAction = MissingSchemaAction.AddWithKey;

    protected DbDataTable()
    {
      TableNewRow += delegate(object sender, DataTableNewRowEventArgs e) { InitializeObjectColumns(e.Row); };
    }

    protected DbDataTable(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      TableNewRow += delegate(object sender, DataTableNewRowEventArgs e) { InitializeObjectColumns(e.Row); };
    }

    internal DbConnection GetConnection()
    {
      return connection;
    }

    internal void SetConnection(DbConnection value)
    {
      connection = value;
    }

    protected DbConnection BaseConnection
    {
      get { return connection; }
      set { connection = value; }
    }

    protected DbCommand BaseSelectCommand
    {
      get { return FSelectCommand; }
      set
      {
        FSelectCommand = value;
        selectSql = value != null ? value.CommandText : null;
        evaluatedSql = null;
      }
    }

    protected DbCommand BaseInsertCommand
    {
      get { return insertCommand; }
      set { insertCommand = value; }
    }

    protected DbCommand BaseUpdateCommand
    {
      get { return updateCommand; }
      set { updateCommand = value; }
    }

    protected DbCommand BaseDeleteCommand
    {
      get { return deleteCommand; }
      set { deleteCommand = value; }
    }

    /// <summary>The select statement's text; setting it rebuilds the select command on the next fill.</summary>
    protected string BaseSelectSql
    {
      get { return FSelectCommand != null ? FSelectCommand.CommandText : selectSql; }
      set
      {
        selectSql = value;
        if (FSelectCommand != null)
          FSelectCommand.CommandText = value;
        evaluatedSql = null;
      }
    }

    protected string BaseInsertSql
    {
      get { return insertCommand != null ? insertCommand.CommandText : insertSql; }
      set { insertSql = value; if (insertCommand != null) insertCommand.CommandText = value; }
    }

    protected string BaseUpdateSql
    {
      get { return updateCommand != null ? updateCommand.CommandText : updateSql; }
      set { updateSql = value; if (updateCommand != null) updateCommand.CommandText = value; }
    }

    protected string BaseDeleteSql
    {
      get { return deleteCommand != null ? deleteCommand.CommandText : deleteSql; }
      set { deleteSql = value; if (deleteCommand != null) deleteCommand.CommandText = value; }
    }

    protected DataTableMapping BaseDataTableMapping
    {
      get { return tableMapping; }
    }

    protected DataColumnCollection BaseColumns
    {
      get { return Columns; }
    }

    protected ConstraintCollection BaseConstraints
    {
      get { return Constraints; }
    }

    /// <summary>The schema table of the reader being filled from (null outside a fill); a table that reads its schema ahead sets it.</summary>
    protected DataTable BaseSchemaTable
    {
      get { return schemaTable; }
      set { schemaTable = value; }
    }

    /// <summary>What a fill does with result columns the table lacks.</summary>
    public MissingSchemaAction MissingSchemaAction
    {
      get { return missingSchemaAction; }
      set { missingSchemaAction = value; }
    }

    protected MissingSchemaAction SchemaAction
    {
      get { return missingSchemaAction; }
    }

    /// <summary>True when the columns get the provider's own types instead of the CLR types.</summary>
    public bool ReturnProviderSpecificTypes
    {
      get { return FReturnProviderSpecificValues; }
      set { FReturnProviderSpecificValues = value; }
    }

    protected CommandBehavior FillCommandBehavior
    {
      get { return CommandBehavior.Default; }
    }

    public ResultKind GetResultKind()
    {
      return resultKind;
    }

    protected void SetResultKind(ResultKind value)
    {
      resultKind = value;
    }

    protected void SetPrimaryKey(DataColumn[] columns)
    {
      PrimaryKey = columns;
    }

    /// <summary>
    /// The base part of making the adapter: the select command gets the table's connection and the
    /// adapter maps the source table onto this table.
    /// </summary>
    protected virtual void CreateDataCommand()
    {
      if (FSelectCommand != null && FSelectCommand.Connection == null)
        FSelectCommand.Connection = connection;
      if (FDataCommand != null)
      {
        FDataCommand.MissingSchemaAction = missingSchemaAction;
        if (tableMapping.SourceTable == null || tableMapping.SourceTable.Length == 0)
          tableMapping.SourceTable = "Table";
        tableMapping.DataSetTable = TableName;
        FDataCommand.TableMappings.Add(tableMapping);
      }
    }

    /// <summary>Makes the adapter again when the select statement changed since it was made.</summary>
    protected void EvaluateStatement()
    {
      string sql = BaseSelectSql;
      if (FDataCommand != null && sql == evaluatedSql)
        return;
      if (FSelectCommand == null && !string.IsNullOrEmpty(sql) && connection != null)
      {
        FSelectCommand = connection.CreateCommand();
        FSelectCommand.CommandText = sql;
      }
      CreateDataCommand();
      evaluatedSql = sql;
    }

    /// <summary>Clears the rows and fills the table from the select command.</summary>
    public void Open()
    {
      EvaluateStatement();
      if (FSelectCommand == null)
        throw new InvalidOperationException("SelectCommand is not set.");
      if (FSelectCommand.Connection == null)
        FSelectCommand.Connection = connection;
      Clear();
      Fill(FSelectCommand, 0, 0);
    }

    /// <summary>Sends the changed rows to the database through the adapter's commands.</summary>
    public virtual int Update()
    {
      EvaluateStatement();
      if (insertCommand != null)
        FDataCommand.InsertCommand = insertCommand;
      if (updateCommand != null)
        FDataCommand.UpdateCommand = updateCommand;
      if (deleteCommand != null)
        FDataCommand.DeleteCommand = deleteCommand;
      return FDataCommand.Update(this);
    }

    /// <summary>Fills from a reader the select command opens; startRecord rows are skipped, maxRecords 0 is all.</summary>
    protected virtual int Fill(DbCommand selectCommand, int startRecord, int maxRecords)
    {
      bool close = selectCommand.Connection != null && selectCommand.Connection.State == ConnectionState.Closed;
      if (close)
        selectCommand.Connection.Open();
      try
      {
        using (DbDataReader reader = selectCommand.ExecuteReader(FillCommandBehavior))
          return FillFromReader(reader, startRecord, maxRecords);
      }
      finally
      {
        if (close)
          selectCommand.Connection.Close();
      }
    }

    /// <summary>Fills from an open reader: startRecord rows are skipped, maxRecords 0 is all.</summary>
    protected int FillFromReader(IDataReader reader, int startRecord, int maxRecords)
    {
      int skipped = 0;
      while (skipped < startRecord && reader.Read())
        skipped++;
      return LoadRows(reader, maxRecords);
    }

    /// <summary>Fills from a data source: a reader is read to its end.</summary>
    protected virtual void FillTable(object dataSource)
    {
      FillTableCore(dataSource);
    }

    private bool fetchCancelled;

    /// <summary>Raised after each row read from a reader.</summary>
    public event EventHandler RowFetched;

    /// <summary>Stops reading rows after the current one.</summary>
    public void CancelFetch()
    {
      fetchCancelled = true;
    }

    protected void FillTableCore(object dataSource)
    {
      IDataReader reader = dataSource as IDataReader;
      if (reader == null)
        throw new ArgumentException("The data source is not a data reader.", "dataSource");
      LoadRows(reader, 0);
    }

    private int LoadRows(IDataReader reader, int maxRecords)
    {
      IDataReader oldReader = FDataReader;
      DataTable oldSchema = schemaTable;
      FDataReader = reader;
      schemaTable = reader.GetSchemaTable();
      try
      {
        if (FColumnOrdinals == null || Columns.Count == 0)
          MapColumns(reader);
        FillSchema(false);
        LoadColumnTypes((FillCommandBehavior & CommandBehavior.KeyInfo) != 0);
        int count = 0;
        BeginLoadData();
        try
        {
          fetchCancelled = false;
          while ((maxRecords <= 0 || count < maxRecords) && !fetchCancelled && reader.Read())
          {
            DataRow row = NewRow();
            BeforeLoadRow(row);
            FillRowValues(row);
            Rows.Add(row);
            AfterLoadRow(row);
            row.AcceptChanges();
            count++;
            RowFetched?.Invoke(this, EventArgs.Empty);
          }
        }
        finally
        {
          EndLoadData();
        }
        return count;
      }
      finally
      {
        FDataReader = oldReader;
        schemaTable = oldSchema;
      }
    }

    /// <summary>Maps each reader field to a column of the table, adding missing columns as the schema action allows.</summary>
    private void MapColumns(IDataReader reader)
    {
      FColumnOrdinals = new Hashtable();
      for (int ordinal = 0; ordinal < reader.FieldCount; ordinal++)
      {
        string name = reader.GetName(ordinal);
        int index = Columns.IndexOf(name);
        if (index < 0 && missingSchemaAction != MissingSchemaAction.Ignore)
        {
          if (missingSchemaAction == MissingSchemaAction.Error)
            throw new InvalidOperationException("Missing column " + name + ".");
          Columns.Add(name, reader.GetFieldType(ordinal));
          index = Columns.Count - 1;
        }
        FColumnOrdinals[ordinal] = index;
      }
    }

    /// <summary>Builds the columns' rules from the schema table; the base keeps the columns as mapped.</summary>
    protected virtual void FillSchema(bool throwIfNoSchema)
    {
      if (schemaTable == null && throwIfNoSchema)
        throw new ArgumentNullException("schemaTable");
    }

    protected virtual string AddWhereClause(string sql, string condition)
    {
      return sql + " WHERE " + condition;
    }

    protected virtual void SetColumnValue(DataRow row, int columnIndex, IDataReader dataReader, int ordinal)
    {
      if (columnIndex >= 0)
        row[columnIndex] = dataReader.GetValue(ordinal);
    }

    protected virtual void FillRowValues(DataRow row)
    {
      for (int ordinal = 0; ordinal < FDataReader.FieldCount; ordinal++)
      {
        object mapped = FColumnOrdinals != null ? FColumnOrdinals[ordinal] : null;
        SetColumnValue(row, mapped != null ? (int)mapped : -1, FDataReader, ordinal);
      }
    }

    /// <summary>After the schema is read: the provider reads its columns' own types (none in the base).</summary>
    protected virtual void LoadColumnTypes(bool keyInfoAvailable)
    {
    }

    /// <summary>A new row: a value that stands for an object (IsObjectValueType) is made a value of its own (CreateObjectValue).</summary>
    protected virtual void InitializeObjectColumns(DataRow row)
    {
      foreach (DataColumn column in Columns)
        if (IsObjectValueType(row[column]))
          row[column] = CreateObjectValue(row[column], column);
    }

    protected virtual bool IsObjectValueType(object value)
    {
      return false;
    }

    protected virtual object CreateObjectValue(object value, DataColumn column)
    {
      return value;
    }

    protected virtual void BeforeLoadRow(DataRow row)
    {
    }

    protected virtual void AfterLoadRow(DataRow row)
    {
    }

    protected virtual void BeginEdit(DataRow row)
    {
      row.BeginEdit();
    }

    /// <summary>The properties a bound row exposes: its columns.</summary>
    protected virtual PropertyDescriptorCollection GetPropertiesFromSchemaTable(PropertyDescriptor[] props)
    {
      return ((ITypedList)DefaultView).GetItemProperties(props);
    }

    protected virtual object GetRealValueForExpandableObject(object value, Type pdType, IEditableObject editableObject, PropertyDescriptor parentProperty)
    {
      return value;
    }

    /// <summary>The value to store back from a bound property's value (the inverse of GetRealValueForExpandableObject).</summary>
    protected virtual object UnwrapBindingValue(object value, Type pdType, IEditableObject editableObject, PropertyDescriptor parentProperty)
    {
      return value;
    }

    protected virtual Type GetTypeForExpandableProperty(Type pdType)
    {
      return pdType;
    }

    /// <summary>
    /// The properties of this table's rows as seen through the remaining list accessors (the
    /// binding list of a data set hands a nested accessor path on to the table it leads to).
    /// </summary>
    internal PropertyDescriptorCollection b(PropertyDescriptor[] listAccessors)
    {
      return GetPropertiesFromSchemaTable(listAccessors);
    }

    /// <summary>The type a column of the given data type shows to a bound control (DbDataColumnPropertyDescriptor).</summary>
    public Type GetPropertyType(Type dataType)
    {
      return GetTypeForExpandableProperty(dataType);
    }

    /// <summary>Copies a column's schema properties (caption, read-only) from the descriptors of the same name.</summary>
    protected virtual void CopySchemaTable(PropertyDescriptorCollection properties, DataColumn column)
    {
      PropertyDescriptor property = properties != null ? properties.Find(column.ColumnName, true) : null;
      if (property != null)
      {
        column.Caption = property.DisplayName;
        column.ReadOnly = property.IsReadOnly;
      }
    }
  }
}

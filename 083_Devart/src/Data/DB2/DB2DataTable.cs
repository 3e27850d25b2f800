using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;

using Devart.Common;

namespace Devart.Data.DB2
{
  [Serializable]
  [DesignTimeVisible(true)]
  [LoaderDescription("DbDataTable_Description")]
  [ToolboxItem(true)]
  [DesignerSerializer("Devart.Data.DB2.Design.DB2DataTableSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.DB2.Design.DB2DataTableDesigner, Devart.Data.DB2.Design")]
  internal class DB2DataTable : DbDataTableBase
  {
    #region Fields

    private RowUpdatedHandler rowUpdated;
    private RowUpdatingHandler rowUpdating;
    private bool connectionSet;
    private bool selectCommandSet;
    private bool updateCommandSet;
    private bool insertCommandSet;
    private bool deleteCommandSet;
    #endregion

    #region Constructors

    public DB2DataTable()
    {
      // A table built in code starts initialized.
      SetInitialized(true);
    }

    public DB2DataTable(string tableName) : this()
    {
      TableName = tableName;
    }

    public DB2DataTable(Db2Command selectCommand) : this()
    {
      SelectCommand = selectCommand;
    }

    public DB2DataTable(Db2Command selectCommand, DB2Connection connection) : this()
    {
      SelectCommand = selectCommand;
      Connection = connection;
    }

    public DB2DataTable(string selectCmdText, DB2Connection connection) 
      : this(new Db2Command(selectCmdText, connection), connection)
    {
    }

    public DB2DataTable(string selectCmdText, string connString) : this()
    {
      // The table creates this connection itself from the string, and the select command is bound
      // to it.
      Connection = new DB2Connection(connString);
      SelectCommand = new Db2Command(selectCmdText, Connection);
    }

    #endregion

    #region Protected methods
    protected override void OnFillReader(IDataReader reader)
    {
      base.OnFillReader(reader);

#if READER_BOOKMARK // the reader's GetBookmark and the base's BookmarkValue are in no file
      // Only the first DB2DataReader filled sets the bookmark; later fills keep it.
      if (BookmarkValue == null && reader is DB2DataReader)
        BookmarkValue = ((DB2DataReader)reader).GetBookmark();
#endif
    }

    private bool HasConnection()
    {
      return connectionSet || Connection != null;
    }

    private bool HasSelectCommand()
    {
      return selectCommandSet || SelectCommand != null;
    }

    private bool HasUpdateCommand()
    {
      return updateCommandSet || UpdateCommand != null;
    }

    private bool HasInsertCommand()
    {
      return insertCommandSet || InsertCommand != null;
    }

    private bool HasDeleteCommand()
    {
      return deleteCommandSet || DeleteCommand != null;
    }

    /// <summary>
    /// Adds whereCond to the query's WHERE clause, joining with AND when a clause already exists.
    /// </summary>
    protected override string BuildFilteredQuery(string Sql, string whereCond)
    {
#if DB2_SELECT_PARSER // the select parser is of another version (left out); the subquery form stands
      try
      {
        SelectStatementParser oldSql = SelectStatementParser.Parse(Sql, DbOptions.Default);
        oldSql.WhereClause = oldSql.WhereClause == String.Empty ? whereCond : "(" + oldSql.WhereClause + ") AND (" + whereCond + ")";
        return oldSql.ToString();
      }
      catch
#endif
      {
        // If parsing fails the query is wrapped as a subquery aliased "a" and filtered outside it.
        return "select * from (" + Sql + ") a where " + whereCond;
      }
    }

    protected override char ParameterMarker()
    {
      return '@';
    }

    protected override string MakeParameterName(string name)
    {
      return "@" + name;
    }

    protected DB2DataTable(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// The old adapter's mappings are cleared before disposal so they are not shared with the new
    /// adapter.
    /// </summary>
    protected override void InitializeAdapter()
    {
      if (dataAdapter != null)
      {
        dataAdapter.TableMappings.Clear();
        dataAdapter.Dispose();
      }

      dataAdapter = new DB2DataAdapter();
      // The command builder is bound to the new adapter, so it must be created after it.
      commandBuilder = new DB2CommandBuilder2((DB2DataAdapter)(object)dataAdapter);

      ((DB2DataAdapter)(object)dataAdapter).AddInternalRowUpdatedHandler(new RowUpdatedHandler(this.OnRowUpdated));
      ((DB2DataAdapter)(object)dataAdapter).AddInternalRowUpdatingHandler(new RowUpdatingHandler(this.OnRowUpdating));

      // The base setup runs after the handlers are attached, so events raised during it reach this
      // table.
      base.InitializeAdapter();
    }

    protected override void ResetState(object obj)
    {
      base.ResetStateCore(obj);
    }

    protected override DataTable GetSchemaTable()
    {
      // The schema is read once from the current reader and cached; null is returned when no
      // reader exists.
      if (schemaTable == null && dataReader != null)
      {
        schemaTable = dataReader.GetSchemaTable();
      }
      return schemaTable;
    }

    /// <summary>
    /// Key columns that the schema reports as nullable are allowed to take DBNull after the base
    /// relaxes keys.
    /// </summary>
    protected override void RelaxKeyColumns(bool addWithKey)
    {
      base.RelaxKeyColumns(addWithKey);

      DataTable schemaTable = GetSchemaTable();

      // Throws NullReferenceException when no schema table is available.
      foreach (DataRow row in schemaTable.Rows)
      {
        if ((row[SchemaTableColumn.IsKey] is Boolean && (Boolean)row[SchemaTableColumn.IsKey]) &&
          (row[SchemaTableColumn.AllowDBNull] is Boolean && (Boolean)row[SchemaTableColumn.AllowDBNull]))
        {
          string baseColumnName = row[SchemaTableColumn.ColumnName] as string;
          if (baseColumnName == null)
          {
            continue;
          }

          // Schema columns with no matching DataColumn are skipped.
          DataColumn baseColumn = Columns[baseColumnName];
          if (baseColumn == null)
          {
            continue;
          }

          baseColumn.AllowDBNull = true;
        }
      }
    }

#if DB2_SELECT_PARSER
    private string GetTableDisplayName(QualifiedName name)
    {
      // A schema name of "." is treated as absent, and "Table" is used when both schema and table
      // are empty.
      if (!CommonHelpers.IsNullOrEmpty(name.SchemaName) && name.SchemaName != ".")
        return name.SchemaName;
      else
      {
        if (!CommonHelpers.IsNullOrEmpty(name.Table))
          return name.Table;
        else
          return "Table";
      }
    }
#endif

    #endregion

    #region Private event invocators
    
    /// <summary>
    /// Forwards adapter events only when a subscriber exists.
    /// </summary>
    private void OnRowUpdating(object sender, DB2RowUpdatingEventArgs e)
    {
      if (rowUpdating != null)
        rowUpdating(sender, e);
    }

    private void OnRowUpdated(object sender, DB2RowUpdatedEventArgs e)
    {
      if (rowUpdated != null)
        rowUpdated(sender, e);
    }
    #endregion

    #region Private properties
    
    public DB2Connection Connection
    {
      get
      {
        return (DB2Connection)(object)GetDbConnection();
      }
      set
      {
        this.SetDbConnection((DbConnection)value);
      }
    }

    public Db2Command SelectCommand
    {
      get
      {
        return (Db2Command)(object)GetDbSelectCommand();
      }
      set
      {
        base.SetDbSelectCommand((DbCommand)value);
      }
    }

    public Db2Command InsertCommand
    {
      get
      {
        return (Db2Command)(object)GetDbInsertCommand();
      }
      set
      {
        base.SetDbInsertCommand((DbCommand)value);
      }
    }

    public Db2Command UpdateCommand
    {
      get
      {
        return (Db2Command)(object)GetDbUpdateCommand();
      }
      set
      {
        base.SetDbUpdateCommand((DbCommand)value);
      }
    }

    public Db2Command DeleteCommand
    {
      get
      {
        return (Db2Command)(object)GetDbDeleteCommand();
      }
      set
      {
        this.SetDbDeleteCommand((DbCommand)value);
      }
    }

    /// <summary>
    /// The command argument is not used; the base adapter pages through its own SelectCommand.
    /// </summary>
    protected override int FillPageFromCommand(DbCommand command, int startRecord, int maxRecords)
    {
      return GetBaseAdapter().FillPage(this, startRecord, maxRecords);
    }

    internal static string[] MakeUniqueColumnNames(ICollection<string> names)
    {
      return DbDataTableBase.CreateUniqueColumnNames(names);
    }
    #endregion

    #region Public events

    public void AddRowUpdating(RowUpdatingHandler handler)
    {
      rowUpdating += handler;
    }

    public void RemoveRowUpdating(RowUpdatingHandler handler)
    {
      rowUpdating -= handler;
    }

    public void AddRowUpdated(RowUpdatedHandler handler)
    {
      rowUpdated += handler;
    }

    public void RemoveRowUpdated(RowUpdatedHandler handler)
    {
      rowUpdated -= handler;
    }

    #endregion

    #region Public properties
    
    public DataTableMapping TableMapping
    {
      get
      {
        return GetTableMapping();
      }
    }

    public string CatalogName
    {
      get
      {
        return GetCatalog();
      }
      set
      {
        this.SetCatalog(value);
      }
    }

    public string SchemaName
    {
      get
      {
        return GetSchema();
      }
      set
      {
        this.SetSchema(value);
      }
    }

    public string TableNameOverride
    {
      get
      {
        return GetTableOverride();
      }
      set
      {
        this.SetTableOverride(value);
      }
    }

    public string ColumnNameOverride
    {
      get
      {
        return GetColumnOverride();
      }
      set
      {
        this.SetColumnOverride(value);
      }
    }

    #endregion

    #region Private methods

    private bool UseMappings()
    {
      // Mappings count as in use when any table name or column mapping is set.
      return TableMapping.DataSetTable != "" || TableMapping.SourceTable != "" || TableMapping.ColumnMappings.Count > 0;
    }

    private void ClearMappings()
    {
      TableMapping.DataSetTable = "";
      TableMapping.SourceTable = "";
      TableMapping.ColumnMappings.Clear();
    }
    #endregion

    public override bool IsInitialized()
    {
      return base.IsInitialized();
    }

    public override void SetInitialized(bool value)
    {
      base.SetInitialized(value);
    }
  }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

using Devart.Common;

namespace Devart.Data.DB2 {

  /// <summary>
  /// The DB2-specific DataAdapter object.
  /// </summary>
  [Designer("Devart.Data.DB2.Design.DB2DataAdapterDesigner, Devart.Data.DB2.Design")]
  [LoaderDescription("DbDataAdapter_Description")]
  [DesignerSerializer("Devart.Data.DB2.Design.DB2DataAdapterSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
  [DefaultEvent("RowUpdated")]
	internal class DB2DataAdapter : BaseDataAdapter, IDbDataAdapter, IDataAdapter, ICloneable
	{
    #region Fields

    /// <summary>
    /// Command slots behind the IDbDataAdapter properties; a null slot means no command is set.
    /// </summary>
    private Db2Command selectCommand = null;
    private Db2Command insertCommand = null;
    private Db2Command updateCommand = null;
    private Db2Command deleteCommand = null;

    /// <summary>
    /// Private keys into the component event list, kept apart so internal handlers and public
    /// handlers do not mix.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();
    private static readonly object EventInternalRowUpdating = new object();
    private static readonly object EventInternalRowUpdated = new object();

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <c>DB2DataAdapter</c> class.
    /// </summary>
    public DB2DataAdapter()
    {}
    
    /// <summary>
    /// Initializes a new instance of the <c>DB2DataAdapter</c> class with the specified 
    /// <see cref="Db2Command"/> as the select command.
    /// </summary>
    /// <param name="selectCommand">A <see cref="Db2Command"/> that is 
    /// a SELECT statement or stored procedure.</param>
    public DB2DataAdapter(Db2Command selectCommand)
		{
			SetSelectCommand(selectCommand);
		}

		/// <summary>
		/// Initializes a new instance of the <c>DB2DataAdapter</c> class with the specified 
		/// select command text and connection string.
		/// </summary>
		/// <param name="selectCommandText">A SELECT statement or stored procedure.</param>
    /// <param name="selectConnectionString">A connection string used to create 
    /// a <see cref="DB2Connection"/>.</param>
    public DB2DataAdapter(string selectCommandText, string selectConnectionString)
    {
      SetSelectCommand(new Db2Command(selectCommandText, new DB2Connection(selectConnectionString)));
    }

		/// <summary>
		/// Initializes a new instance of the <c>DB2DataAdapter</c> class with the specified 
		/// select command text and connection.
		/// </summary>
		/// <param name="selectCommandText">A SELECT statement or stored procedure.</param>
    /// <param name="selectConnection">A <see cref="DB2Connection"/>.</param>
    public DB2DataAdapter(string selectCommandText, DB2Connection selectConnection)
    {
      SetSelectCommand(new Db2Command(selectCommandText, selectConnection));
    }

    #endregion
    #region Destructor

    /// <summary>
    /// Releases the resources used by the <c>DB2DataAdapter</c>.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release managed and unmanaged resources;
    /// <c>false</c> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
        // Only the references are dropped here; the commands themselves are not disposed.
        selectCommand = null;
      	insertCommand = null;
      	updateCommand = null;
				deleteCommand = null;
      }
			base.Dispose(disposing);
		}

    #endregion

    #region Events

		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
      return new DB2RowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
		}

		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
      return new DB2RowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
		}

    /// <summary>
    /// Arguments that are not the DB2 type are ignored, so no handler sees them.
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      DB2RowUpdatingEventArgs args = value as DB2RowUpdatingEventArgs;
      if (args != null)
      {
        // Internal handlers run before public ones, so the builder's preparation happens before
        // user code sees the command.
        RowUpdatingHandler handler = (RowUpdatingHandler)Events[EventInternalRowUpdating];
        if (handler != null)
        {
          handler(this, args);
        }
        
        handler = (RowUpdatingHandler)Events[EventRowUpdating];
        if (handler != null)
        {
          handler(this, args);
        }
      }
    }

    /// <summary>
    /// Same order as for row updating: internal handlers first, then public RowUpdated handlers.
    /// </summary>
    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      DB2RowUpdatedEventArgs args = value as DB2RowUpdatedEventArgs;
      if (args != null)
      {
        RowUpdatedHandler handler = (RowUpdatedHandler)Events[EventInternalRowUpdated];
        if (handler != null)
        {
          handler(this, args);
        }
				handler = (RowUpdatedHandler)Events[EventRowUpdated];
				if (handler != null)
				{
					handler(this, args);
				}
			}
    }
		#endregion

		#region ICloneable

		object ICloneable.Clone()
		{
      // Only the select command is cloned; the insert, update and delete commands and the table
      // mappings are not copied.
      DB2DataAdapter c = new DB2DataAdapter();
			if (this.GetSelectCommand() != null)
				c.SetSelectCommand((Db2Command)((ICloneable)this.GetSelectCommand()).Clone());
			return c;
		}

		#endregion ICloneable

		#region Fill
		override protected int Fill(DataSet dataSet, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
		{
      return FillDataSet(dataSet, srcTable, dataReader, startRecord, maxRecords);
		}

    protected override int Fill(DataTable table, IDataReader dataReader)
    {
      // Fills a single table with no data set or source table, no start offset and a maximum of 0.
      return this.FillTables(new DataTable[] { table }, dataReader, null, null, 0, 0);
    }

		/// <summary>
		/// Only a DB2 reader gets its columns created here; any other reader falls through to the
		/// base Fill.
		/// </summary>
		private int FillDataSet(DataSet dataSet, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
		{
			if (dataReader is DB2DataReader)
			{
				string propName = srcTable;
				// The data set table name comes from a matching table mapping when one exists, and
				// from srcTable otherwise.
				if (GetTableMappings().Contains(srcTable))
					propName = GetTableMappings()[srcTable].DataSetTable;
				DataTable dataTable = dataSet.Tables[propName];
				if (dataTable == null)
				{
					// A DB2DataSet receives a DB2DataTable, while a plain DataSet gets an ordinary
					// table.
					if (dataSet is DB2DataSet)
					{
            dataTable = new DB2DataTable(propName);
			  		dataSet.Tables.Add(dataTable);
					}
					else
						dataTable = dataSet.Tables.Add(propName);
				}
				DataTable[] datasets = new DataTable[] { dataTable };
				return FillFromDB2Reader(datasets, (DB2DataReader)dataReader, dataSet, srcTable, startRecord, maxRecords);
			}
			else
				return base.Fill(dataSet, srcTable, dataReader, startRecord, maxRecords);
		}

    private int FillTables(DataTable[] dataTables, IDataReader dataReader, DataSet dataSet, string srcTable, int startRecord, int maxRecords)
    {
			if (dataReader is DB2DataReader)
				return FillFromDB2Reader(dataTables, (DB2DataReader)dataReader, null, null, startRecord, maxRecords);
			else
				return base.Fill(dataTables, dataReader, startRecord, maxRecords);
    }

		private int FillFromDB2Reader(DataTable[] arDataTable, DB2DataReader dataReader, DataSet dataSet, string srcTable, int startRecord, int maxRecords)
		{
      int rowCount = 0;
      DataTable table = null;
      
      // Must be set before columns are created, because it decides which field types are reported
      // below.
      dataReader.SetReturnProviderSpecificTypes(ReturnProviderSpecificTypes);

      if (arDataTable != null && arDataTable.Length > 0 && arDataTable[0] != null)
      {
        table = arDataTable[0];
        DataTableMapping tableMapping = null;
        // With no source table name, the first mapping is used if there is one.
        if (srcTable == null && GetTableMappings().Count > 0) tableMapping = GetTableMappings()[0];
        if (tableMapping == null && GetTableMappings().Contains(srcTable)) tableMapping = GetTableMappings()[srcTable];
        // Columns are created up front from the reader schema, so their types come from the reader
        // rather than from the values read.
        CreateTableColumns(table, dataReader, tableMapping, ReturnProviderSpecificTypes);
      }

      if (dataSet != null)
        rowCount = base.Fill(dataSet, srcTable, dataReader, startRecord, maxRecords);
      else
        rowCount = base.Fill(arDataTable, dataReader, startRecord, maxRecords);
      
      if (table!= null)
      {
        // The empty begin/end load cycle makes the table finish its load state after the fill.
        table.BeginLoadData();
        table.EndLoadData();
      }
        
      return rowCount;
		}

    internal static void CreateTableColumns(DataTable table, DB2DataReader dataReader, DataTableMapping tableMapping, bool providerSpecific)
    {
      // Only visible fields get columns; hidden key columns are skipped.
      int count = dataReader.VisibleFieldCount;

      List<string> fieldNames = new List<string>(count);
      Type[] types = new Type[count];

      for (int i = 0; i < count; i++)
      {
        Type type = providerSpecific ? dataReader.GetProviderSpecificFieldType(i) : dataReader.GetFieldType(i);
        fieldNames.Add(dataReader.GetName(i));
        types[i] = type;
      }

      // Duplicate reader names are made unique before mapping, so two columns with the same name
      // do not collide.
      string[] safeFieldNames = MakeUniqueColumnNames(fieldNames);
      for (int i = 0; i < count; i++)
      {
        string columnName = safeFieldNames[i];
        // A column mapping renames the column to its data set name when one matches.
        if (tableMapping != null && tableMapping.ColumnMappings.Contains(columnName))
          columnName = tableMapping.ColumnMappings[columnName].DataSetColumn;

        // Existing columns are kept, and their type is not changed.
        if (table.Columns[columnName] == null)
          table.Columns.Add(columnName, types[i]);
      }         
    }
		#endregion
		#region TableMappings
		public DataTableMappingCollection GetTableMappings()
		{
			return this.TableMappings;
		}

		/// <summary>
		/// Lets designer serialization write mappings only when there are some.
		/// </summary>
		private bool ShouldSerializeTableMappings()
		{
			return (GetTableMappings() != null && GetTableMappings().Count > 0);
		}

		private void ResetTableMappings()
		{
			GetTableMappings().Clear();
		}
		#endregion

		#region Explicit iface
		IDbCommand IDbDataAdapter.SelectCommand
		{
			get { return GetSelectCommand(); }
			// A value that is not a Db2Command throws InvalidCastException in this setter.
			set { SetSelectCommand((Db2Command)value); }
		}

    /// <summary>
    /// Gets an SQL statement or stored procedure used to select records in the data source.
    /// </summary>
    [DebuggerStepThrough]
    public Db2Command GetSelectCommand()
    {
      return this.selectCommand;
    }

    /// <summary>
    /// Sets an SQL statement or stored procedure used to select records in the data source.
    /// </summary>
    [DebuggerStepThrough]
    public void SetSelectCommand(Db2Command value)
    {
      this.selectCommand = value;
    }

		IDbCommand IDbDataAdapter.InsertCommand
		{
			get { return GetInsertCommand(); }
			set { SetInsertCommand((Db2Command)value); }
		}

    /// <summary>
    /// Gets an SQL statement or stored procedure used to insert new records into the data source.
    /// </summary>
    [DebuggerStepThrough]
    public Db2Command GetInsertCommand()
    {
      return this.insertCommand;
    }

    /// <summary>
    /// Sets an SQL statement or stored procedure used to insert new records into the data source.
    /// </summary>
    [DebuggerStepThrough]
    public void SetInsertCommand(Db2Command value)
    {
      this.insertCommand = value;
    }

		IDbCommand IDbDataAdapter.UpdateCommand
		{
			get { return GetUpdateCommand(); }
			set { SetUpdateCommand((Db2Command)value); }
		}

    /// <summary>
    /// Gets an SQL statement or stored procedure used to update records in the data source.
    /// </summary>
    [DebuggerStepThrough]
    public Db2Command GetUpdateCommand()
    {
      return this.updateCommand;
    }

    /// <summary>
    /// Sets an SQL statement or stored procedure used to update records in the data source.
    /// </summary>
    [DebuggerStepThrough]
    public void SetUpdateCommand(Db2Command value)
    {
      this.updateCommand = value;
    }

		IDbCommand IDbDataAdapter.DeleteCommand
		{
			get { return GetDeleteCommand(); }
			set { SetDeleteCommand((Db2Command)value); }
		}

    /// <summary>
    /// Gets an SQL statement or stored procedure used to delete records from the data set.
    /// </summary>
    [DebuggerStepThrough]
    public Db2Command GetDeleteCommand()
    {
      return this.deleteCommand;
    }

    /// <summary>
    /// Sets an SQL statement or stored procedure used to delete records from the data set.
    /// </summary>
    [DebuggerStepThrough]
    public void SetDeleteCommand(Db2Command value)
    {
      this.deleteCommand = value;
    }
		#endregion Explicit iface

    #region RowUpdating
    public void AddRowUpdatingHandler(RowUpdatingHandler value)
    {
      Events.AddHandler(EventRowUpdating, value);
    }

    public void RemoveRowUpdatingHandler(RowUpdatingHandler value)
    {
      Events.RemoveHandler(EventRowUpdating, value);
    }

    public void AddRowUpdatedHandler(RowUpdatedHandler value)
    {
      Events.AddHandler(EventRowUpdated, value);
    }

    public void RemoveRowUpdatedHandler(RowUpdatedHandler value)
    {
      Events.RemoveHandler(EventRowUpdated, value);
    }

    internal void AddInternalRowUpdatingHandler(RowUpdatingHandler value)
    {
      Events.AddHandler(EventInternalRowUpdating, value);
    }

    internal void RemoveInternalRowUpdatingHandler(RowUpdatingHandler value)
    {
      Events.RemoveHandler(EventInternalRowUpdating, value);
    }

    internal void AddInternalRowUpdatedHandler(RowUpdatedHandler value)
    {
      Events.AddHandler(EventInternalRowUpdated, value);
    }

    internal void RemoveInternalRowUpdatedHandler(RowUpdatedHandler value)
    {
      Events.RemoveHandler(EventInternalRowUpdated, value);
    }
    #endregion
  }
}

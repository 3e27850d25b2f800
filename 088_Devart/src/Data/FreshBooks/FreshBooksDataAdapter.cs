using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Represents a DataSet and a set of data commands and a database connection that are used to fill the DataSet and update a data source.
  /// </summary>
  /// <remarks>The DbDataAdapter serves as a bridge between a DataSet and a data source for retrieving and saving data.</remarks>
  ///
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [ToolboxBitmap(typeof(FreshBooksDataAdapter), "Images.FreshBooksDataAdapter.bmp")]
  [Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescription("DbDataAdapter_Description")]
  [Designer("Devart.Data.FreshBooks.Design.FreshBooksDataAdapterDesigner, Devart.Data.FreshBooks.Design")]
  [DesignerSerializer("Devart.Data.FreshBooks.Design.FreshBooksDataAdapterSerializer, Devart.Data.FreshBooks.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DefaultEvent("RowUpdated")]
  internal class FreshBooksDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter, ICloneable
  {
    /// <summary>
    /// Keys into the Component Events list; each event's handlers are stored under its own key
    /// object.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    private FreshBooksCommand selectCommand;
    private FreshBooksCommand insertCommand;
    private FreshBooksCommand updateCommand;
    private FreshBooksCommand deleteCommand;

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="FreshBooksDataAdapter"/> class.
    /// </summary>
    public FreshBooksDataAdapter() 
      : base() 
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FreshBooksDataAdapter"/> class.
    /// </summary>
    /// <param name="selectCommandText">Command text.</param>
    /// <param name="selectConnection">Connection.</param>
    public FreshBooksDataAdapter(string selectCommandText, FreshBooksConnection2 selectConnection)
    {
      // Wraps the text and connection in a new command and uses it as the select command; no other
      // commands are created.
      SetSelectCommand(new FreshBooksCommand(selectCommandText, selectConnection));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FreshBooksDataAdapter"/> class.
    /// </summary>
    /// <param name="selectCommand">FreshBooksCommand.</param>
    public FreshBooksDataAdapter(FreshBooksCommand selectCommand)
    {
      SetSelectCommand(selectCommand);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the <see cref="FreshBooksCommand"/> used
    /// during Fill operation to select records from database for placing in the DataSet.
    /// </summary>
    public FreshBooksCommand GetSelectCommand()
    {
      return selectCommand;
    }

    /// <summary>
    /// Sets the <see cref="FreshBooksCommand"/> used
    /// during Fill operation to select records from database for placing in the DataSet.
    /// </summary>
    public void SetSelectCommand(FreshBooksCommand value)
    {
      selectCommand = value;
    }

    /// <summary>
    /// Gets the <see cref="FreshBooksCommand"/> used to insert new records
    /// into the database.
    /// </summary>
    public FreshBooksCommand GetInsertCommand()
    {
      return insertCommand;
    }

    /// <summary>
    /// Sets the <see cref="FreshBooksCommand"/> used to insert new records
    /// into the database.
    /// </summary>
    public void SetInsertCommand(FreshBooksCommand value)
    {
      insertCommand = value;
    }

    /// <summary>
    /// Gets a <see cref="FreshBooksCommand"/> used during an Update
    /// operation to update records in the database with data from the DataSet.
    /// </summary>
    public FreshBooksCommand GetUpdateCommand()
    {
      return updateCommand;
    }

    /// <summary>
    /// Sets a <see cref="FreshBooksCommand"/> used during an Update
    /// operation to update records in the database with data from the DataSet.
    /// </summary>
    public void SetUpdateCommand(FreshBooksCommand value)
    {
      updateCommand = value;
    }

    /// <summary>
    /// Gets a <see cref="FreshBooksCommand"/> used during an Update
    /// operation to delete records in the database for data that has been removed
    /// from the DataSet.
    /// </summary>
    public FreshBooksCommand GetDeleteCommand()
    {
      return deleteCommand;
    }

    /// <summary>
    /// Sets a <see cref="FreshBooksCommand"/> used during an Update
    /// operation to delete records in the database for data that has been removed
    /// from the DataSet.
    /// </summary>
    public void SetDeleteCommand(FreshBooksCommand value)
    {
      deleteCommand = value;
    }
    #endregion

    #region IDbDataAdapter Members

    IDbCommand IDbDataAdapter.SelectCommand
    {
      get { return GetSelectCommand(); }
      // The cast throws InvalidCastException for any command that is not a FreshBooksCommand; null
      // passes through.
      set { SetSelectCommand((FreshBooksCommand)value); }
    }

    IDbCommand IDbDataAdapter.InsertCommand
    {
      get { return GetInsertCommand(); }
      set { SetInsertCommand((FreshBooksCommand)value); }
    }

    IDbCommand IDbDataAdapter.UpdateCommand
    {
      get { return GetUpdateCommand(); }
      set { SetUpdateCommand((FreshBooksCommand)value); }
    }

    IDbCommand IDbDataAdapter.DeleteCommand
    {
      get { return GetDeleteCommand(); }
      set { SetDeleteCommand((FreshBooksCommand)value); }
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Initializes a new instance of the <see cref="RowUpdatingEventArgs"/> class.
    /// </summary>
    /// <returns>
    /// A <see cref="RowUpdatingEventArgs"/> object.
    /// </returns>
    /// <param name="dataRow">The <see cref="DataRow"/> to
    /// <see cref="System.Data.Common.DbDataAdapter.Update(DataSet)"/>.</param>
    /// <param name="command">The <see cref="IDbCommand"/> to execute during <see cref="System.Data.Common.DbDataAdapter.Update(DataSet)"/>.</param>
    /// <param name="statementType">One of the <see cref="StatementType"/> values that specifies the type of query executed.</param>
    /// <param name="tableMapping">The <see cref="System.Data.Common.DataTableMapping"/> sent through an <see cref="DbDataAdapter.Update(DataSet)"/>.</param>
    protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(
        System.Data.DataRow dataRow, System.Data.IDbCommand command,
        System.Data.StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
    {
      // Typed args let OnRowUpdating pass them to FreshBooksRowUpdatingEventHandler delegates.
      return new FreshBooksRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Initializes a new instance of the RowUpdatedEventArgs class.
    /// </summary>
    /// <returns>
    /// A <see cref="RowUpdatedEventArgs"/> object.
    /// </returns>
    /// <param name="dataRow">The <see cref="DataRow"/> to
    /// <see cref="System.Data.Common.DbDataAdapter.Update(DataSet)"/>.</param>
    /// <param name="command">The <see cref="IDbCommand"/> to execute during <see cref="System.Data.Common.DbDataAdapter.Update(DataSet)"/>.</param>
    /// <param name="statementType">One of the <see cref="StatementType"/> values that specifies the type of query executed.</param>
    /// <param name="tableMapping">The <see cref="System.Data.Common.DataTableMapping"/> sent through an <see cref="DbDataAdapter.Update(DataSet)"/></param>
    protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(
        System.Data.DataRow dataRow, System.Data.IDbCommand command,
        System.Data.StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
    {
      return new FreshBooksRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Invokes the registered row updating handlers.
    /// </summary>
    /// <param name="value">A <see cref="System.Data.Common.RowUpdatingEventArgs"/> that contains the event data.
    /// </param>
    protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs value)
    {
      // Handlers run only when the args are the FreshBooks subtype created by
      // CreateRowUpdatingEvent; other args are silently ignored.
      var eh = (FreshBooksRowUpdatingEventHandler)Events[EventRowUpdating];
      if ((eh != null) && (value is FreshBooksRowUpdatingEventArgs))
        eh(this, (FreshBooksRowUpdatingEventArgs)value);
    }

    /// <summary>
    /// Invokes the registered row updated handlers.
    /// </summary>
    /// <param name="value">A <see cref="System.Data.Common.RowUpdatedEventArgs"/> that contains the event data.
    /// </param>
    protected override void OnRowUpdated(System.Data.Common.RowUpdatedEventArgs value)
    {
      // Handlers run only for FreshBooksRowUpdatedEventArgs; other args are ignored.
      var eh = (FreshBooksRowUpdatedEventHandler)Events[EventRowUpdated];
      if ((eh != null) && (value is FreshBooksRowUpdatedEventArgs))
        eh(this, (FreshBooksRowUpdatedEventArgs)value);
    }

    #endregion

    #region Events

    /// <summary>
    /// Adds a handler called during Update before a command is executed against the data source.
    /// </summary>
    public void AddRowUpdatingHandler(FreshBooksRowUpdatingEventHandler value)
    {
      // The command builder registers through this to generate commands during Update.
      Events.AddHandler(EventRowUpdating, value);
    }

    /// <summary>
    /// Removes a handler called during Update before a command is executed against the data source.
    /// </summary>
    public void RemoveRowUpdatingHandler(FreshBooksRowUpdatingEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdating, value);
    }

    /// <summary>
    /// Adds a handler called during Update after a command is executed against the data source.
    /// </summary>
    public void AddRowUpdatedHandler(FreshBooksRowUpdatedEventHandler value)
    {
      Events.AddHandler(EventRowUpdated, value);
    }

    /// <summary>
    /// Removes a handler called during Update after a command is executed against the data source.
    /// </summary>
    public void RemoveRowUpdatedHandler(FreshBooksRowUpdatedEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdated, value);
    }
    #endregion
	}

	internal class FreshBooksRowUpdatingEventArgs : RowUpdatingEventArgs
	{
		public FreshBooksRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping): base(row, command, statementType,tableMapping)
		{
		}
		#region Properties

		public FreshBooksCommand GetCommand()
		{
			return (FreshBooksCommand)Command;
		}

		public void SetCommand(FreshBooksCommand value)
		{
			// Replaces the command to be executed for this row.
			Command = value;
		}
		#endregion		
	}


	internal class FreshBooksRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		public FreshBooksRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping): base(row, command, statementType,tableMapping)
		{
		}
		public FreshBooksCommand GetCommand() { return (FreshBooksCommand)Command; }
	}

}

#pragma warning disable 1591

using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1535678;

namespace Devart.Data.Salesforce
{
  /// <summary>
  /// Represents a set of data commands and a database connection that are used to fill the DataSet and update a Salesforce database.
  /// </summary>
	[ToolboxItem(true)]
	[Designer("Devart.Data.Salesforce.Design.SalesforceDataAdapterDesigner, Devart.Data.Salesforce.Design")]
	[DesignTimeVisible(true)]
	[DefaultEvent("RowUpdated")]
	[DesignerSerializer("Devart.Data.Salesforce.Design.SalesforceDataAdapterSerializer, Devart.Data.Salesforce.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [System.Drawing.ToolboxBitmap(typeof(SalesforceDataAdapter), "Images.SalesforceDataAdapter.bmp")]
  [ResourceDescription("DbDataAdapter_Description")]
  internal class SalesforceDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter, ICloneable
  {
    #region Fields

    /// <summary>
    /// Stored as the concrete command type; the IDbDataAdapter accessors below cast to it and back.
    /// </summary>
    private SalesforceCommand selectCommand;
    private SalesforceCommand insertCommand;
    private SalesforceCommand updateCommand;
    private SalesforceCommand deleteCommand;

    /// <summary>
    /// Private keys into the component's Events list. Using object identity keeps them from
    /// clashing with keys the base adapter uses.
    /// </summary>
    private static readonly object EventRowUpdated = new object(); 
    private static readonly object EventRowUpdating = new object();

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SalesforceDataAdapter"/> class. 
    /// </summary>
    public SalesforceDataAdapter() : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SalesforceDataAdapter"/> class with
    /// a select command built from the specified text and connection.
    /// </summary>
    public SalesforceDataAdapter(string cmdText, SalesforceConnection2 connection)
    {
      SetSelectCommand(new SalesforceCommand(cmdText, connection));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SalesforceDataAdapter"/> class with
    /// the specified SelectCommand.
    /// </summary>
    /// <param name="selectCommand">A 
    /// <see cref="SalesforceCommand"/> that is a select
    /// command.
    /// </param>
    public SalesforceDataAdapter(SalesforceCommand selectCommand)
    {
      SetSelectCommand(selectCommand);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the command used to select records in the data source.
    /// </summary>
    public SalesforceCommand GetSelectCommand()
    {
      return selectCommand;
    }

    /// <summary>
    /// Sets the command used to select records in the data source.
    /// </summary>
    public void SetSelectCommand(SalesforceCommand value)
    {
      selectCommand = value;
    }

    /// <summary>
    /// Gets the command used to insert new records into the data source.
    /// </summary>
    public SalesforceCommand GetInsertCommand()
    {
      return insertCommand;
    }

    /// <summary>
    /// Sets the command used to insert new records into the data source.
    /// </summary>
    public void SetInsertCommand(SalesforceCommand value)
    {
      insertCommand = value;
    }

    /// <summary>
    /// Gets the command used to update records in the data source.
    /// </summary>
    public SalesforceCommand GetUpdateCommand()
    {
      return updateCommand;
    }

    /// <summary>
    /// Sets the command used to update records in the data source.
    /// </summary>
    public void SetUpdateCommand(SalesforceCommand value)
    {
      updateCommand = value;
    }

    /// <summary>
    /// Gets the command used to delete records from the data source.
    /// </summary>
    public SalesforceCommand GetDeleteCommand()
    {
      return deleteCommand;
    }

    /// <summary>
    /// Sets the command used to delete records from the data source.
    /// </summary>
    public void SetDeleteCommand(SalesforceCommand value)
    {
      deleteCommand = value;
    }

    #endregion
    
    #region IDbDataAdapter Members

    /// <summary>
    /// The explicit interface setters cast directly, so assigning an IDbCommand that is not a
    /// SalesforceCommand throws InvalidCastException. Assigning null passes through.
    /// </summary>
    IDbCommand IDbDataAdapter.SelectCommand
    {
      get { return this.GetSelectCommand(); }
      set { this.SetSelectCommand((SalesforceCommand)value); }
    }

    IDbCommand IDbDataAdapter.InsertCommand
    {
      get { return this.GetInsertCommand(); }
      set { this.SetInsertCommand((SalesforceCommand)value); }
    }

    IDbCommand IDbDataAdapter.UpdateCommand
    {
      get { return this.GetUpdateCommand(); }
      set { this.SetUpdateCommand((SalesforceCommand)value); }
    }

    IDbCommand IDbDataAdapter.DeleteCommand
    {
      get { return this.GetDeleteCommand(); }
      set { this.SetDeleteCommand((SalesforceCommand)value); }
    }

    #endregion

  #region DbDataAdapter overrides

    /// <summary>
    /// Creates a new instance of a <see cref="RowUpdatingEventArgs"/> class.
    /// </summary>
    /// <param name="dataRow">The <see cref="DataRow"/> to be used for the update.</param>
    /// <param name="command">The <see cref="IDbCommand"/> to execute during the update.</param>
    /// <param name="statementType">One of the <see cref="StatementType"/> values that specifies the type of query executed</param>
    /// <param name="tableMapping">The <see cref="DataTableMapping"/> sent through the update.</param>
    /// <returns>A new instance of a <see cref="SalesforceRowUpdatingEventArgs"/> class.</returns>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      // Overridden so that OnRowUpdating below receives the Salesforce args type. Its type check
      // drops any other args type.
      return new SalesforceRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Creates a new instance of a <see cref="RowUpdatedEventArgs"/> class.
    /// </summary>
    /// <param name="dataRow">The <see cref="DataRow"/> sent to the update.</param>
    /// <param name="command">The <see cref="IDbCommand"/> executed during the update.</param>
    /// <param name="statementType">Whether the command is an UPDATE, INSERT, DELETE, or SELECT statement.</param>
    /// <param name="tableMapping">The <see cref="DataTableMapping"/> sent to the update.</param>
    /// <returns>A new instance of a <see cref="SalesforceRowUpdatedEventArgs"/> class.</returns>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      // Same purpose as CreateRowUpdatingEvent, for the RowUpdated path.
      return new SalesforceRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Raises the RowUpdating event.
    /// </summary> 
    /// <param name="value">A SalesforceRowUpdatingEventArgs that contains the event data. </param>
    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      // Handlers are stored under EventRowUpdating only through AddRowUpdatingHandler, so the cast
      // matches what was stored.
      ResultEventHandler handler = (ResultEventHandler)Events[EventRowUpdating];
      // Args of any other type are not raised, and no error is reported.
      if ((handler != null) && (value is SalesforceRowUpdatingEventArgs))
      {
          handler(this, (SalesforceRowUpdatingEventArgs)value);
      }
    }

    /// <summary>
    /// Raises the RowUpdated event.
    /// </summary> 
    /// <param name="value">A SalesforceRowUpdatedEventArgs that contains the event data. </param>
    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      // Reads the list filled by AddRowUpdatedHandler; the delegate type must stay
      // ErrorEventHandler to match.
      ErrorEventHandler handler = (ErrorEventHandler)Events[EventRowUpdated];
      if ((handler != null) && (value is SalesforceRowUpdatedEventArgs))
      {
        handler(this, (SalesforceRowUpdatedEventArgs)value);
      }
    }

    /// <summary>
    /// Adds a handler called before a command is executed against the data source.
    /// </summary>
    public void AddRowUpdatingHandler(ResultEventHandler value)
    {
      Events.AddHandler(EventRowUpdating, value);
    }

    /// <summary>
    /// Removes a handler called before a command is executed against the data source.
    /// </summary>
    public void RemoveRowUpdatingHandler(ResultEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdating, value);
    }

    /// <summary>
    /// Adds a handler called after a command is executed against the data source.
    /// </summary>
    public void AddRowUpdatedHandler(ErrorEventHandler value)
    {
      Events.AddHandler(EventRowUpdated, value);
    }

    /// <summary>
    /// Removes a handler called after a command is executed against the data source.
    /// </summary>
    public void RemoveRowUpdatedHandler(ErrorEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdated, value);
    }

    #endregion
  }
}

#pragma warning restore 1591

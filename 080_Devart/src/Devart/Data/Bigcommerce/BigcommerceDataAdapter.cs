/*
 * Acts as the data adapter for Bigcommerce commands. The select, insert, update and delete
 * commands are held in plain fields. Explicit get/set methods and explicit IDbDataAdapter
 * properties both read and write these same fields, and the interface setters cast incoming
 * commands to BigcommerceCommand. During an update, the factory overrides create provider-specific
 * row event arguments. The OnRowUpdating and OnRowUpdated overrides then invoke handlers stored in
 * the component's Events list under static keys, and the Add/Remove methods manage that list.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// Represents an implementation of the <see cref="System.Data.IDbDataAdapter"/> interface.
  /// </summary>
  [LocalizedDescription("DbDataAdapter_Description")]
  [ToolboxBitmap(typeof(BigcommerceDataAdapter), "Images.BigcommerceDataAdapter.bmp")]
  [Designer("Devart.Data.Bigcommerce.Design.BigcommerceDataAdapterDesigner, Devart.Data.Bigcommerce.Design")]
  [DesignerSerializer("Devart.Data.Bigcommerce.Design.BigcommerceDataAdapterSerializer, Devart.Data.Bigcommerce.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DefaultEvent("RowUpdated")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  internal class BigcommerceDataAdapter : DataAdapterBase, IDbDataAdapter
  {
    /// <summary>
    /// These are set only through the setters or the select-command constructors; nothing here
    /// validates them or ties them to a connection.
    /// </summary>
    private BigcommerceCommand selectCommand;
    private BigcommerceCommand insertCommand;
    private BigcommerceCommand updateCommand;
    private BigcommerceCommand deleteCommand;

    /// <summary>
    /// Static identity objects used as keys into the per-instance Events list, so every adapter
    /// shares the keys but keeps its own handlers.
    /// </summary>
    private static readonly object rowUpdatedEventKey = new object();
    private static readonly object rowUpdatingEventKey = new object();

    #region Constructor

    public BigcommerceDataAdapter()
      : base()
    {
    }

    /// <summary>
    /// Builds a new BigcommerceCommand from the text and connection and then chains into the
    /// command constructor.
    /// </summary>
    public BigcommerceDataAdapter(string selectCommandText, BigcommerceConnection2 selectConnection)
      : this(new BigcommerceCommand(selectCommandText, selectConnection))
    {
    }

    public BigcommerceDataAdapter(BigcommerceCommand selectCommand)
      : this()
    {
      SetSelectCommand(selectCommand);
    }

    #endregion

    #region Properties

    public BigcommerceCommand GetSelectCommand()
    {
      return selectCommand;
    }

    public void SetSelectCommand(BigcommerceCommand value)
    {
      selectCommand = value;
    }

    public BigcommerceCommand GetInsertCommand()
    {
      return insertCommand;
    }

    public void SetInsertCommand(BigcommerceCommand value)
    {
      insertCommand = value;
    }

    public BigcommerceCommand GetUpdateCommand()
    {
      return updateCommand;
    }

    public void SetUpdateCommand(BigcommerceCommand value)
    {
      updateCommand = value;
    }

    public BigcommerceCommand GetDeleteCommand()
    {
      return deleteCommand;
    }

    public void SetDeleteCommand(BigcommerceCommand value)
    {
      deleteCommand = value;
    }

    IDbCommand IDbDataAdapter.SelectCommand
    {
      get { return this.GetSelectCommand(); }
      // Assigning any IDbCommand that is not a BigcommerceCommand throws InvalidCastException;
      // null passes through and clears the command.
      set { this.SetSelectCommand((BigcommerceCommand)value); }
    }

    IDbCommand IDbDataAdapter.InsertCommand
    {
      get { return this.GetInsertCommand(); }
      set { this.SetInsertCommand((BigcommerceCommand)value); }
    }

    IDbCommand IDbDataAdapter.UpdateCommand
    {
      get { return this.GetUpdateCommand(); }
      set { this.SetUpdateCommand((BigcommerceCommand)value); }
    }

    IDbCommand IDbDataAdapter.DeleteCommand
    {
      get { return this.GetDeleteCommand(); }
      set { this.SetDeleteCommand((BigcommerceCommand)value); }
    }
    #endregion

    #region IDataAdapter Members

    /// <summary>
    /// Returns the provider's own argument types so that the OnRowUpdating and OnRowUpdated
    /// overrides below can pass them to their typed handlers.
    /// </summary>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(System.Data.DataRow dataRow,
        System.Data.IDbCommand command, System.Data.StatementType statementType,
        System.Data.Common.DataTableMapping tableMapping)
    {
      return new RowUpdatingArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(System.Data.DataRow dataRow,
        System.Data.IDbCommand command, System.Data.StatementType statementType,
        System.Data.Common.DataTableMapping tableMapping)
    {
      return new RowUpdatedArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Looks up the combined delegate registered through AddRowUpdatingHandler; if none is
    /// registered, nothing is raised.
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      RequestEventHandler eventHandler = (RequestEventHandler)this.Events[rowUpdatingEventKey];
      // Arguments not created by CreateRowUpdatingEvent are silently skipped, because the handler
      // type accepts only RowUpdatingArgs.
      if ((eventHandler != null) && (value is RowUpdatingArgs))
        eventHandler(this, (RowUpdatingArgs)value);
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      ResponseEventHandler eventHandler = (ResponseEventHandler)this.Events[rowUpdatedEventKey];
      if ((eventHandler != null) && (value is RowUpdatedArgs))
        eventHandler(this, (RowUpdatedArgs)value);
    }

    /// <summary>
    /// Uses the component event list, so adding the same delegate twice makes it run twice, and
    /// removing it takes out one copy.
    /// </summary>
    public void AddRowUpdatingHandler(RequestEventHandler value)
    {
      this.Events.AddHandler(rowUpdatingEventKey, value);
    }

    public void RemoveRowUpdatingHandler(RequestEventHandler value)
    {
      this.Events.RemoveHandler(rowUpdatingEventKey, value);
    }

    public void AddRowUpdatedHandler(ResponseEventHandler value)
    {
      this.Events.AddHandler(rowUpdatedEventKey, value);
    }

    public void RemoveRowUpdatedHandler(ResponseEventHandler value)
    {
      this.Events.RemoveHandler(rowUpdatedEventKey, value);
    }

    #endregion
  }
}

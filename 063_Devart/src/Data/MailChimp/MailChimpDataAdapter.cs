using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using Devart.Common;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Represents a set of data commands and a database connection that are used to fill the <b>DataSet</b> and update a database.
  /// </summary>
  [DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpDataAdapterSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.MailChimp.Design.MailChimpDataAdapterDesigner, Devart.Data.MailChimp.Design")]
  [ToolboxItem(true)]
  [DesignTimeVisible(true)]
  [DefaultEvent("RowUpdated")]
  [ToolboxBitmap(typeof(MailChimpDataAdapter), "Images.MailChimpDataAdapter.bmp")]
  [bb("DbDataAdapter_Description")]
  public class MailChimpDataAdapter : SqlShimDataAdapter, IDbDataAdapter
  {
    /// <summary>
    /// The commands live in these fields rather than in the base class's own slots, so the base
    /// only sees them through the IDbDataAdapter members below.
    /// </summary>
    MailChimpCommand updateCommand;
    MailChimpCommand insertCommand;
    MailChimpCommand selectCommand;
    MailChimpCommand deleteCommand;

    /// <summary>
    /// Static keys for the component's Events list; one shared key object per event type keeps
    /// handler storage per instance without a field per event.
    /// </summary>
    private static readonly object eventRowUpdated = new object();
    private static readonly object eventRowUpdating = new object();

    /// <summary>
    /// Instantiates a new instance of the <b>MailChimpDataAdapter</b> class.
    /// </summary>
    public MailChimpDataAdapter()
      : base() {
    }

    /// <summary>
    /// Instantiates a new instance of the <b>MailChimpDataAdapter</b> class with the specified selectCommandText and selectConnection.
    /// </summary>
    /// <param name="selectCommandText">The <see cref="MailChimpDataAdapter.SelectCommand"/> object to use.</param>
    /// <param name="selectConnection">The <see cref="MailChimpConnection"/> object to use to connect to a data source.</param>
    public MailChimpDataAdapter(string selectCommandText, MailChimpConnection selectConnection) {
      // The connection passed here is used only by the new select command; the insert, update and
      // delete commands stay null until set.
      SelectCommand = new MailChimpCommand(selectCommandText, selectConnection);
    }

    /// <summary>
    /// Instantiates a new instance of the <b>MailChimpDataAdapter</b> class with the specified selectCommand.
    /// </summary>
    /// <param name="selectCommand">The <see cref="MailChimpDataAdapter.SelectCommand"/> object to use.</param>
    public MailChimpDataAdapter(MailChimpCommand selectCommand) {
      SelectCommand = selectCommand;
    }

    /// <summary>
    /// Gets or sets an <b>MailChimpCommand</b> object,
    /// which is used to select and retrieve records from the database and fill the <b>DataTable</b> object.
    /// </summary>
    [Category("Fill")]
    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandEditor, Devart.Data.MailChimp.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [MergableProperty(false)]
    [bb("DbDataAdapter_SelectCommand")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
    public new MailChimpCommand SelectCommand {
      get { return (MailChimpCommand)selectCommand; }
      set { selectCommand = value; }
    }

    /// <summary>
    /// Gets or sets an <b>MailChimpCommand</b> object,
    /// which is used to insert records from the database that correspond to modified rows in the <b>DataSet</b>.
    /// </summary>
    [Category("Update")]
    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandEditor, Devart.Data.MailChimp.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [MergableProperty(false)]
    [bb("DbDataAdapter_InsertCommand")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
    public new MailChimpCommand InsertCommand {
      get { return (MailChimpCommand)insertCommand; }
      set { insertCommand = value; }
    }

    /// <summary>
    /// Gets or sets an <b>MailChimpCommand</b> object,
    /// which is used to update records from the database that correspond to modified rows in the <b>DataSet</b>.
    /// </summary>
    [Category("Update")]
    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandEditor, Devart.Data.MailChimp.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [MergableProperty(false)]
    [bb("DbDataAdapter_UpdateCommand")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
    public new MailChimpCommand UpdateCommand {
      get { return (MailChimpCommand)updateCommand; }
      set { updateCommand = value; }
    }

    /// <summary>
    /// Gets or sets an <b>MailChimpCommand</b> object,
    /// which is used to delete records from the database that correspond to modified rows in the <b>DataSet</b>.
    /// </summary>
    [Category("Update")]
    [Editor("Devart.Data.MailChimp.Design.MailChimpCommandEditor, Devart.Data.MailChimp.Design", typeof(System.Drawing.Design.UITypeEditor))]
    [MergableProperty(false)]
    [bb("DbDataAdapter_DeleteCommand")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
    public new MailChimpCommand DeleteCommand {
      get { return (MailChimpCommand)deleteCommand; }
      set { deleteCommand = value; }
    }

    /// <summary>
    /// ADO.NET reaches the commands through this interface during Fill and Update, so these members
    /// have to forward to the typed properties.
    /// </summary>
    IDbCommand IDbDataAdapter.SelectCommand {
      get { return SelectCommand; }
      // Assigning a command of another provider throws InvalidCastException, so only
      // MailChimpCommand instances can be stored.
      set { SelectCommand = (MailChimpCommand)value; }
    }

    IDbCommand IDbDataAdapter.InsertCommand {
      get { return InsertCommand; }
      set { InsertCommand = (MailChimpCommand)value; }
    }

    IDbCommand IDbDataAdapter.UpdateCommand {
      get { return UpdateCommand; }
      set { UpdateCommand = (MailChimpCommand)value; }
    }

    IDbCommand IDbDataAdapter.DeleteCommand {
      get { return DeleteCommand; }
      set { DeleteCommand = (MailChimpCommand)value; }
    }

    /// <summary>
    /// Initializes a new instance of the RowUpdatingEventArgs class.
    /// This implementaion of the method is required for <see cref="OnRowUpdating"/> and <see cref="OnRowUpdated"/> method to raise.
    /// </summary>
    /// <param name="dataRow">Row to be updated.</param>
    /// <param name="command">Command to be executed.</param>
    /// <param name="statementType">Type of statement to be executed.</param>
    /// <param name="tableMapping">Table mapping.</param>
    /// <returns>New instance of the RowUpdatingEventArgs class.</returns>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      // Producing the typed args here is what lets OnRowUpdating pass them on to
      // MailChimpRowUpdatingEventHandler subscribers.
      return new MailChimpRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Initializes a new instance of the RowUpdatedEventArgs class.
    /// This implementaion of the method is required for <see cref="OnRowUpdating"/> and <see cref="OnRowUpdated"/> method to raise.
    /// </summary>
    /// <param name="dataRow">Row to be updated.</param>
    /// <param name="command">Command to be executed.</param>
    /// <param name="statementType">Type of statement to be executed.</param>
    /// <param name="tableMapping">Table mapping.</param>
    /// <returns>New instance of the RowUpdatedEventArgs class.</returns>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      // Must produce MailChimpRowUpdatedEventArgs, otherwise OnRowUpdated silently skips every
      // handler.
      return new MailChimpRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Raises the RowUpdating event.
    /// </summary>
    /// <param name="value">A MailChimpRowUpdatingEventArgs that contains the event data.</param>
    /// <qoften>False</qoften>
    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      // Handlers are stored under the typed delegate, so the cast succeeds only as long as the
      // RowUpdating accessors are the only code writing this key.
      MailChimpRowUpdatingEventHandler handler = (MailChimpRowUpdatingEventHandler)Events[eventRowUpdating];
      // Args of any other type are dropped without notice instead of throwing, and the base
      // OnRowUpdating is not called, so only the typed event fires.
      if (handler != null && value is MailChimpRowUpdatingEventArgs)
        handler(this, (MailChimpRowUpdatingEventArgs)value);
    }

    /// <summary>
    /// Raises the RowUpdated event.
    /// </summary>
    /// <param name="value">A MailChimpRowUpdatedEventArgs that contains the event data.</param>
    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      // Reads from the same key that the RowUpdated accessors write to.
      MailChimpRowUpdatedEventHandler handler = (MailChimpRowUpdatedEventHandler)Events[eventRowUpdated];
      // As with RowUpdating, untyped args are ignored and the base event is never raised.
      if (handler != null && value is MailChimpRowUpdatedEventArgs)
        handler(this, (MailChimpRowUpdatedEventArgs)value);
    }

    /// <summary>
    /// occurs during an update operation before a command is executed against the data source. 
    /// </summary>
    [bb("DbDataAdapter_RowUpdating")]
    public new event MailChimpRowUpdatingEventHandler RowUpdating {
      // Hides the base event so that subscribers get the MailChimp-typed args; handlers added
      // through the base event are not called by OnRowUpdating.
      add { Events.AddHandler(eventRowUpdating, value); }
      remove { Events.RemoveHandler(eventRowUpdating, value); }
    }

    /// <summary>
    /// occurs during an update operation after a command is executed against the data source. 
    /// </summary>
    [bb("DbDataAdapter_RowUpdated")]
    public new event MailChimpRowUpdatedEventHandler RowUpdated {
      add { Events.AddHandler(eventRowUpdated, value); }
      remove { Events.RemoveHandler(eventRowUpdated, value); }
    }

  }

  /// <summary>
  /// Provides data for the MailChimpDataAdapter.RowUpdating event.
  /// </summary>
  public class MailChimpRowUpdatingEventArgs : RowUpdatingEventArgs
  {
    /// <summary>
    /// Initializes a new instance of the MailChimpRowUpdatingEventArgs class.
    /// </summary>
    /// <param name="row">DataRow that is used to get the values to be inserted in the database.</param>
    /// <param name="command">Command that should be inserting rows.</param>
    /// <param name="statementType">Type of the statement (Select, Insert, Update, Delete).</param>
    /// <param name="tableMapping">How a source table is mapped to a DataSet table.</param>
    public MailChimpRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping) {
    }

    /// <summary>
    /// Type of the command (Select, Insert, Update, or Delete).
    /// </summary>
    public new MailChimpCommand Command {
      // The setter accepts only a MailChimpCommand, so a handler cannot swap in a command of
      // another provider.
      get { return (MailChimpCommand)base.Command; }
      set { base.Command = value; }
    }
  }

  /// <summary>
  /// Provides data for the MailChimpDataAdapter.RowUpdated event. 
  /// </summary>
  public class MailChimpRowUpdatedEventArgs : RowUpdatedEventArgs
  {
    /// <summary>
    /// Initializes a new instance of the MailChimpRowUpdatingEventArgs class.
    /// </summary>
    /// <param name="row">DataRow that is used to get the values to be inserted in the database.</param>
    /// <param name="command">Command that should be inserting rows.</param>
    /// <param name="statementType">Type of the statement (Select, Insert, Update, and Delete).</param>
    /// <param name="tableMapping">How a source table is mapped to a DataSet table.</param>
    public MailChimpRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping) {
    }

    /// <summary>
    /// Type of the command (Select, Insert, Update, or Delete).
    /// </summary>
    public new MailChimpCommand Command {
      // Read-only: after execution the command can no longer be replaced.
      get { return (MailChimpCommand)base.Command; }
    }
  }
}

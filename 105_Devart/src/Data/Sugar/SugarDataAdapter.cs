/*
 * Data adapter that holds the four Sugar commands for select, insert, update and delete. Each
 * command is reachable both through Get/Set methods and through the IDbDataAdapter properties.
 * During updates it creates Sugar-specific row event arguments and forwards them to handlers kept
 * in the component's Events list under two static keys. Those handlers are added and removed
 * through explicit methods instead of C# events.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;

namespace Devart.Data.Sugar
{
  [
  DefaultEvent("RowUpdated"),
  DesignerSerializer("Devart.Data.Sugar.Design.SugarDataAdapterSerializer, Devart.Data.Sugar.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
  ToolboxItem(true),
  ToolboxBitmap(typeof(SugarDataAdapter), "Images.SugarDataAdapter.bmp"),
  DesignerAttribute("Devart.Data.Sugar.Design.SugarDataAdapterDesigner, Devart.Data.Sugar.Design"),
  LocalizedDescription("DbDataAdapter_Description"),
  DesignTimeVisible(true)
  ]
  internal class SugarDataAdapter : DataAdapterBase, IDbDataAdapter, ICloneable
  {
    /// <summary>
    /// The four command slots start null and are set only through the Set methods or the interface
    /// properties.
    /// </summary>
    private SugarCommand selectCommand;
    private SugarCommand insertCommand;
    private SugarCommand updateCommand;
    private SugarCommand deleteCommand;

    /// <summary>
    /// Static key objects identify each handler list in Events; they are compared by reference, so
    /// each must stay one shared instance.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    #region IDbDataAdapter Members

    public SugarDataAdapter()
      : base()
    {
    }

    /// <include file='CodeSummary/DbDataAdapter.xml' path='//Constructors/Constructor[@name="2"]/*'/>
    public SugarDataAdapter(string selectCommandText, SugarConnection2 connection)
      : this()
    {
      // Builds a command from the text and connection and installs it as the select command; the
      // other three commands stay null.
      SetSelectCommand(new SugarCommand(selectCommandText, connection));
    }

    /// <include file='CodeSummary/DbDataAdapter.xml' path='//Constructors/Constructor[@name="3"]/*'/>
    public SugarDataAdapter(SugarCommand selectCommand)
    {
      this.SetSelectCommand(selectCommand);
    }

    /// <summary>
    ///  Gets an SQL statement or stored procedure used to select records in the data source.
    /// </summary>
    public SugarCommand GetSelectCommand()
    {
      return selectCommand;
    }

    public void SetSelectCommand(SugarCommand value)
    {
      selectCommand = value;
    }

    /// <summary>
    ///  Gets an SQL statement or stored procedure used to insert records into the data source.
    /// </summary>
    public SugarCommand GetInsertCommand()
    {
      return insertCommand;
    }

    public void SetInsertCommand(SugarCommand value)
    {
      insertCommand = value;
    }

    /// <summary>
    ///  Gets an SQL statement or stored procedure used to update records in the data source.
    /// </summary>
    public SugarCommand GetUpdateCommand()
    {
      return updateCommand;
    }

    public void SetUpdateCommand(SugarCommand value)
    {
      updateCommand = value;
    }

    /// <summary>
    ///  Gets an SQL statement or stored procedure used to delete records from the data set.
    /// </summary>
    public SugarCommand GetDeleteCommand()
    {
      return deleteCommand;
    }

    public void SetDeleteCommand(SugarCommand value)
    {
      deleteCommand = value;
    }

    /// <summary>
    /// The interface setters cast to SugarCommand, so assigning any other IDbCommand type throws
    /// InvalidCastException; null passes through and clears the slot.
    /// </summary>
    IDbCommand IDbDataAdapter.SelectCommand
    {
      get
      {
        return GetSelectCommand();
      }
      set
      {
        SetSelectCommand((SugarCommand)value);
      }
    }

    IDbCommand IDbDataAdapter.InsertCommand
    {
      get
      {
        return GetInsertCommand();
      }
      set
      {
        SetInsertCommand((SugarCommand)value);
      }
    }

    IDbCommand IDbDataAdapter.UpdateCommand
    {
      get
      {
        return GetUpdateCommand();
      }
      set
      {
        SetUpdateCommand((SugarCommand)value);
      }
    }

    IDbCommand IDbDataAdapter.DeleteCommand
    {
      get
      {
        return GetDeleteCommand();
      }
      set
      {
        SetDeleteCommand((SugarCommand)value);
      }
    }
    #endregion

    #region RowUpdated & RowUpdating event handlers 

    /// <summary>
    /// These factories make the row events carry Sugar argument types, which OnRowUpdating and
    /// OnRowUpdated require before they call any handler.
    /// </summary>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) => new SugarRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) => new SugarRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      // Events holds a combined delegate per key, or null if none; the cast holds because only
      // SugarRowUpdatingEventHandler values are added under this key.
      SugarRowUpdatingEventHandler handler = (SugarRowUpdatingEventHandler)Events[EventRowUpdating];

      // Handlers run only for Sugar argument objects; any other argument type is ignored silently.
      if ((handler != null) && (value is SugarRowUpdatingEventArgs))
        handler(this, (SugarRowUpdatingEventArgs)value);
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      SugarRowUpdatedEventHandler handler = (SugarRowUpdatedEventHandler)Events[EventRowUpdated];

      if ((handler != null) && (value is SugarRowUpdatedEventArgs))
        handler(this, (SugarRowUpdatedEventArgs)value);
    }

    /// <summary>
    /// Adding the same handler twice makes it run twice, and each removal takes out one copy.
    /// </summary>
    public void AddRowUpdatingHandler(SugarRowUpdatingEventHandler value)
    {
      Events.AddHandler(EventRowUpdating, value);
    }

    public void RemoveRowUpdatingHandler(SugarRowUpdatingEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdating, value);
    }

    public void AddRowUpdatedHandler(SugarRowUpdatedEventHandler value)
    {
      Events.AddHandler(EventRowUpdated, value);
    }

    public void RemoveRowUpdatedHandler(SugarRowUpdatedEventHandler value)
    {
      Events.RemoveHandler(EventRowUpdated, value);
    }

    #endregion
  }

  /// <summary>
  /// Row-updating arguments whose command can be read and replaced as a SugarCommand.
  /// </summary>
  internal class SugarRowUpdatingEventArgs : RowUpdatingEventArgs
  {
    public SugarRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }

    /// <summary>
    /// Casts the stored command, so a command of another type makes this throw
    /// InvalidCastException.
    /// </summary>
    public SugarCommand GetCommand()
    {
      return (SugarCommand)Command;
    }

    public void SetCommand(SugarCommand value)
    {
      Command = value;
    }
  }

  /// <summary>
  /// Row-updated arguments that expose the command as a SugarCommand; unlike the updating
  /// arguments, they offer no setter.
  /// </summary>
  internal class SugarRowUpdatedEventArgs : RowUpdatedEventArgs
  {
    public SugarRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }

    public SugarCommand GetCommand()
    {
      return (SugarCommand)Command;
    }
  }
}

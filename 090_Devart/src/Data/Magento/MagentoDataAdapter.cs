/*
 * Data adapter that keeps its four commands as MagentoCommand fields and raises Magento-typed row
 * events. The public command properties hide the base ones with new and only read or write the
 * private fields. The explicit IDbDataAdapter members cast to and from those same fields, so code
 * holding the adapter as IDbDataAdapter works with the typed commands. During updates, the
 * overridden factory methods build Magento event args, and OnRowUpdating and OnRowUpdated pass
 * them to handlers stored in the component's Events list under two static keys.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Devart.Common.Devart.Data.SqlShim1319183;

namespace Devart.Data.Magento
{
  [DesignTimeVisible(true)]
  [ToolboxItem(true)]
  [Designer("Devart.Data.Magento.Design.MagentoDataAdapterDesigner, Devart.Data.Magento.Design")]
  [ToolboxBitmap(typeof (MagentoDataAdapter), "Images.MagentoDataAdapter.bmp")]
  [DefaultEvent("RowUpdated")]
  [LocalizedDescription("DbDataAdapter_Description")]
  [DesignerSerializer("Devart.Data.Magento.Design.MagentoDataAdapterSerializer, Devart.Data.Magento.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal class MagentoDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter, ICloneable
  {
    /// <summary>
    /// These static object identities act as keys into each instance's Events list, one key per
    /// event; the objects carry no data.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();
    private MagentoCommand selectCommand;
    private MagentoCommand insertCommand;
    private MagentoCommand updateCommand;
    private MagentoCommand deleteCommand;

    public MagentoDataAdapter()
    {
    }

    public MagentoDataAdapter(string selectCommandText, MagentoConnection connection)
    {
      // Builds a new command from the text and connection and makes it the select command; the
      // other three commands stay null.
      this.SelectCommand = new MagentoCommand(selectCommandText, connection);
    }

    public MagentoDataAdapter(MagentoCommand selectCommand)
    {
      this.SelectCommand = selectCommand;
    }

    /// <summary>
    /// Hides the inherited property: assignments are stored only in selectCommand and are not
    /// passed to the base class.
    /// </summary>
    public new MagentoCommand SelectCommand
    {
      get
      {
        return this.selectCommand;
      }
      set
      {
        this.selectCommand = value;
      }
    }

    public new MagentoCommand InsertCommand
    {
      get
      {
        return this.insertCommand;
      }
      set
      {
        this.insertCommand = value;
      }
    }

    public new MagentoCommand UpdateCommand
    {
      get
      {
        return this.updateCommand;
      }
      set
      {
        this.updateCommand = value;
      }
    }

    public new MagentoCommand DeleteCommand
    {
      get
      {
        return this.deleteCommand;
      }
      set
      {
        this.deleteCommand = value;
      }
    }

    IDbCommand IDbDataAdapter.SelectCommand
    {
      get
      {
        return (IDbCommand) this.SelectCommand;
      }
      set
      {
        // An IDbCommand that is not a MagentoCommand throws InvalidCastException here; null is
        // stored as null.
        this.SelectCommand = (MagentoCommand) value;
      }
    }

    IDbCommand IDbDataAdapter.InsertCommand
    {
      get
      {
        return (IDbCommand) this.InsertCommand;
      }
      set
      {
        this.InsertCommand = (MagentoCommand) value;
      }
    }

    IDbCommand IDbDataAdapter.UpdateCommand
    {
      get
      {
        return (IDbCommand) this.UpdateCommand;
      }
      set
      {
        this.UpdateCommand = (MagentoCommand) value;
      }
    }

    IDbCommand IDbDataAdapter.DeleteCommand
    {
      get
      {
        return (IDbCommand) this.DeleteCommand;
      }
      set
      {
        this.DeleteCommand = (MagentoCommand) value;
      }
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      // Creating the Magento-specific args here is what lets the type tests in OnRowUpdating and
      // OnRowUpdated succeed.
      return (RowUpdatingEventArgs) new MagentoRowUpdatingArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      return (RowUpdatedEventArgs) new MagentoRowUpdatedArgs(dataRow, command, statementType, tableMapping);
    }

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      MagentoRowUpdatingEventHandler updatingEventHandler = (MagentoRowUpdatingEventHandler) this.Events[MagentoDataAdapter.EventRowUpdating];
      // Nothing runs when no handler is registered or the args are of another type. Such args are
      // dropped rather than handed to the base implementation.
      if (updatingEventHandler == null || !(value is MagentoRowUpdatingArgs))
        return;
      updatingEventHandler((object) this, (MagentoRowUpdatingArgs) value);
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      MagentoRowUpdatedEventHandler updatedEventHandler = (MagentoRowUpdatedEventHandler) this.Events[MagentoDataAdapter.EventRowUpdated];
      if (updatedEventHandler == null || !(value is MagentoRowUpdatedArgs))
        return;
      updatedEventHandler((object) this, (MagentoRowUpdatedArgs) value);
    }

    public event MagentoRowUpdatingEventHandler RowUpdating
    {
      add
      {
        // Handlers are combined under the static key, so adding the same delegate twice makes it
        // run twice, and each removal drops one occurrence.
        this.Events.AddHandler(MagentoDataAdapter.EventRowUpdating, (Delegate) value);
      }
      remove
      {
        this.Events.RemoveHandler(MagentoDataAdapter.EventRowUpdating, (Delegate) value);
      }
    }

    public event MagentoRowUpdatedEventHandler RowUpdated
    {
      add
      {
        this.Events.AddHandler(MagentoDataAdapter.EventRowUpdated, (Delegate) value);
      }
      remove
      {
        this.Events.RemoveHandler(MagentoDataAdapter.EventRowUpdated, (Delegate) value);
      }
    }
  }
}

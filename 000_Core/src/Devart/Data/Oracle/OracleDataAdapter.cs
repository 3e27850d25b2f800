using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's data adapter, which no file holds; written from its callers (the provider factory,
  /// OracleDataTable and OracleCommandBuilder) on BaseDataAdapter, as DB2's adapter is. Its row events carry
  /// the provider's arguments (OracleRowUpdatingEventArgs; ObjectRowUpdatedEventArgs fills a command's
  /// dotted parameters from the row's object columns), and the command builder's handler runs before the
  /// table's and the user's. OracleDataTable's ConfigureSchemaTable (a reader's object columns as the
  /// table's) is not written.
  /// </summary>
  internal class OracleDataAdapter : BaseDataAdapter
  {
    private static readonly object EventRowUpdating = new object();
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventBuilderRowUpdating = new object();

    public event ValueReadHandler RowUpdating
    {
      add { Events.AddHandler(EventRowUpdating, value); }
      remove { Events.RemoveHandler(EventRowUpdating, value); }
    }

    public event ValueWrittenHandler RowUpdated
    {
      add { Events.AddHandler(EventRowUpdated, value); }
      remove { Events.RemoveHandler(EventRowUpdated, value); }
    }

    internal event ValueReadHandler BuilderRowUpdating
    {
      add { Events.AddHandler(EventBuilderRowUpdating, value); }
      remove { Events.RemoveHandler(EventBuilderRowUpdating, value); }
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, System.Data.StatementType statementType, DataTableMapping tableMapping)
    {
      return new OracleRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, System.Data.StatementType statementType, DataTableMapping tableMapping)
    {
      return new ObjectRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      OracleRowUpdatingEventArgs args = value as OracleRowUpdatingEventArgs;
      if (args == null)
        return;
      ValueReadHandler handler = (ValueReadHandler)Events[EventBuilderRowUpdating];
      if (handler != null)
        handler(this, args);
      handler = (ValueReadHandler)Events[EventRowUpdating];
      if (handler != null)
        handler(this, args);
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      ObjectRowUpdatedEventArgs args = value as ObjectRowUpdatedEventArgs;
      ValueWrittenHandler handler = (ValueWrittenHandler)Events[EventRowUpdated];
      if (args != null && handler != null)
        handler(this, args);
    }
  }
}

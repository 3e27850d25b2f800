// The SQL Server data provider's data adapter (Devart.Data.SqlServer.SqlDataAdapter), which no part of the tree
// holds: the studio's adapter (IDbDataAdapterExtension) over the framework's System.Data.SqlClient.SqlDataAdapter.
using System.Data;
using System.Data.Common;
using Devart.SytaTor.Data;

namespace Devart.Data.SqlServer
{
  public class SqlDataAdapter : DbDataAdapter, IDbDataAdapterExtension
  {
    public SqlDataAdapter()
    {
    }

    public SqlDataAdapter(SqlCommand selectCommand)
    {
      SelectCommand = selectCommand;
    }

    public new SqlCommand SelectCommand { get { return (SqlCommand)base.SelectCommand; } set { base.SelectCommand = value; } }

    public event SqlRowUpdatingEventHandler RowUpdating;

    public event SqlRowUpdatedEventHandler RowUpdated;

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      return new SqlRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      return new SqlRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      SqlRowUpdatingEventHandler handler = RowUpdating;
      if (handler != null)
        handler(this, (SqlRowUpdatingEventArgs)value);
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      SqlRowUpdatedEventHandler handler = RowUpdated;
      if (handler != null)
        handler(this, (SqlRowUpdatedEventArgs)value);
    }
  }
}

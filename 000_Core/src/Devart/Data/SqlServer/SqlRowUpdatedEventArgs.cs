// Stand-in for the SQL Server data provider's row update events (Devart.Data.SqlServer): the row a data adapter is
// about to write (RowUpdating) or has written (RowUpdated), with its command.
using System.Data;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
  public class SqlRowUpdatedEventArgs : RowUpdatedEventArgs
  {
    public SqlRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }
  }

  public class SqlRowUpdatingEventArgs : RowUpdatingEventArgs
  {
    public SqlRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }
  }

  public delegate void SqlRowUpdatedEventHandler(object sender, SqlRowUpdatedEventArgs e);

  public delegate void SqlRowUpdatingEventHandler(object sender, SqlRowUpdatingEventArgs e);
}

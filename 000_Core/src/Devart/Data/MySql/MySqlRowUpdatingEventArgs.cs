using System.Data;
using System.Data.Common;

namespace Devart.Data.MySql
{
  /// <summary>A row the MySQL data adapter is about to send to the server.</summary>
  internal class MySqlRowUpdatingEventArgs : RowUpdatingEventArgs
  {
    public MySqlRowUpdatingEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(dataRow, command, statementType, tableMapping)
    {
    }
  }
}

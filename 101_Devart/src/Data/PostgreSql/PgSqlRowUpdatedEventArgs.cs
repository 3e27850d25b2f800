/*
 * Row-updating event arguments for the PostgreSQL adapter, adding accessors that read and replace
 * the event's command as a PgSqlCommand.
 */
#region Using Directives

using System.Data;
using System.Data.Common;

using Devart.Common;

#endregion

namespace Devart.Data.PostgreSql
{
  internal class PgSqlRowUpdatedEventArgs : RowUpdatingEventArgs
  {
    public PgSqlRowUpdatedEventArgs(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(dataRow, command, statementType, tableMapping)
    {
    }

    public PgSqlCommand GetPgSqlCommand()
    {
      return (PgSqlCommand)Command;
    }

    public void SetPgSqlCommand(PgSqlCommand command)
    {
      Command = command;
    }
  }

}

/*
 * Row-updated event arguments whose GetCommand casts the command to MailChimpCommand, throwing
 * InvalidCastException for any other command type.
 */
using System.Data;
using System.Data.Common;

namespace Devart.Data.MailChimp
{
  internal class MailChimpRowUpdatedEventArgs : RowUpdatedEventArgs
  {
    public MailChimpRowUpdatedEventArgs(DataRow row, IDbCommand command,
      StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }

    public MailChimpCommand GetCommand()
    {
      return (MailChimpCommand)base.Command;
    }
  }
}

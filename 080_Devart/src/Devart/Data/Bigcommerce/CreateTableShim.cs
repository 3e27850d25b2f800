/*
 * Event arguments for the row-updating and row-updated stages of a data adapter update, with typed
 * access to the command. GetCommand casts the base Command to BigcommerceCommand, so a command of
 * another type raises InvalidCastException, while null passes through.
 */
using System.Data;
using System.Data.Common;

namespace Devart.Data.Bigcommerce
{
  internal class RowUpdatingArgs : RowUpdatingEventArgs
  {
    public RowUpdatingArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    { }

    public BigcommerceCommand GetCommand()
    {
      return (BigcommerceCommand)Command;
    }

    public void SetCommand(BigcommerceCommand value)
    {
      Command = (IDbCommand)value;
    }
  }

  internal class RowUpdatedArgs : RowUpdatedEventArgs
  {
    public RowUpdatedArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    { }

    public BigcommerceCommand GetCommand()
    {
      return (BigcommerceCommand)Command;
    }
  }
}

using System.Data;
using System.Data.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Provides data for the RowUpdating event.
  /// </summary>
  internal class DB2RowUpdatingEventArgs : RowUpdatingEventArgs
  {
    /// <summary>
    /// Wraps the base arguments so handlers can reach the command as a Db2Command.
    /// </summary>
    public DB2RowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping) {}

    /// <summary>
    /// Gets or sets the <see cref="Db2Command"/> to execute when performing the Update.
    /// </summary>
    public Db2Command TypedCommand
    {
      get
      { 
        // Throws InvalidCastException if Command was set to another command type.
        return (Db2Command)(object)Command;
      }
      set
      { 
        Command = (IDbCommand)value;
      }
    }
  }
}

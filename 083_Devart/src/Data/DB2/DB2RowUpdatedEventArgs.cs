using System.Data;
using System.Data.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Provides data for the RowUpdated event.
  /// </summary>
  internal class DB2RowUpdatedEventArgs : RowUpdatedEventArgs
  {
    /// <summary>
    /// Wraps the base arguments so handlers can reach the executed command as a Db2Command.
    /// </summary>
    public DB2RowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping) {}

    /// <summary>
    /// Gets the <see cref="Db2Command"/> executed when Update is called.
    /// </summary>
    public Db2Command TypedCommand
    {
      get
      { 
        // Throws InvalidCastException if Command is not a Db2Command.
        return (Db2Command)(object)Command;
      }
    }
  }
}

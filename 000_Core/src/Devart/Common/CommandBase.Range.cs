using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The paged read of a provider's command (083's BaseDataAdapter.FillPage runs its select command through it).
  /// </summary>
  internal abstract partial class CommandBase
  {
    /// <summary>Runs the command and answers a reader of at most maxRecords rows from startRecord on (0, 0: all rows).</summary>
    public DbDataReader ExecuteDataReaderRange(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      return ExecuteReaderForExtension(behavior, startRecord, maxRecords);
    }
  }
}

using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The data adapter a self-filling data table (DbDataTable) works through: its select command,
  /// table mappings and schema fill. The providers' adapters (AbstractDataAdapter, and through it
  /// SQLiteDataAdapter) are DataCommands.
  /// </summary>
  internal abstract class DataCommand : DbDataAdapter
  {
    protected DataCommand()
    {
    }

    protected DataCommand(DataCommand adapter)
      : base(adapter)
    {
    }
  }
}

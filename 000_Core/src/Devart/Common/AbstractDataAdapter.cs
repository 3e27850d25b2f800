using System;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The providers' data adapter base (Devart.Data.DataAdapterBase, and through it
  /// SQLiteDataAdapter, derive from it): a DbDataAdapter whose fill, update and batching
  /// behaviour the providers override; the data table (DbDataTable) knows it as its DataCommand.
  /// </summary>
  internal abstract class AbstractDataAdapter : DataCommand
  {
    protected virtual void OnFillComplete(System.Data.DataTable[] tables) { }

    protected AbstractDataAdapter()
    {
    }

    protected AbstractDataAdapter(AbstractDataAdapter adapter)
      : base(adapter)
    {
    }
  }
}

using System;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The providers' data adapter base (Devart.Data.DataAdapterBase, and through it
  /// SQLiteDataAdapter, derive from it): a DbDataAdapter whose fill, update and batching
  /// behaviour the providers override.
  /// </summary>
  internal abstract class AbstractDataAdapter : DbDataAdapter
  {
    protected AbstractDataAdapter()
    {
    }

    protected AbstractDataAdapter(AbstractDataAdapter adapter)
      : base(adapter)
    {
    }
  }
}

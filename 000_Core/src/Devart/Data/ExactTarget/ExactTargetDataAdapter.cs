using System;
using System.Data.Common;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget provider's data adapter (the provider factory's CreateDataAdapter): fills
  /// tables through ExactTarget commands and raises RowUpdating for its command builder.
  /// </summary>
  internal class ExactTargetDataAdapter : DataAdapterBase
  {
    internal event EventHandler<RowUpdatingEventArgs> RowUpdating;

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      RowUpdating?.Invoke(this, value);
    }
  }
}

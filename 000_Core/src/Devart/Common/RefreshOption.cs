using System;

namespace Devart.Common
{
  /// <summary>Which generated commands read the row back after they change it (a RETURNING clause).</summary>
  [Flags]
  internal enum RefreshOption
  {
    None = 0,
    OnInsert = 1,
    OnUpdate = 2,
    Both = OnInsert | OnUpdate
  }
}

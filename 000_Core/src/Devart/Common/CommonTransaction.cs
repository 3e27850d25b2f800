using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's transaction on its connection (PgTransaction derives from it).</summary>
  internal abstract class CommonTransaction : DbTransaction
  {
  }
}

using System;

namespace Devart.Common
{
  /// <summary>An internal connection that holds its parsed connection options and its owner.</summary>
  internal abstract class DbConnectionImpl : InternalConnection
  {
  }
}

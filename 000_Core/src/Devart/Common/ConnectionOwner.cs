using System;

namespace Devart.Common
{
  /// <summary>What an internal connection is opened for: the public connection that owns it while it is open.</summary>
  internal abstract class ConnectionOwner : DbConnectionBase
  {
  }
}

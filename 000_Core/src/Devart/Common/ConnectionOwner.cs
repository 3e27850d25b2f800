using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>What an internal connection is opened for: the public connection that owns it while it is open.</summary>
  internal abstract class ConnectionOwner : DbConnection
  {
  }
}

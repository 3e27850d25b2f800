using System;

namespace Devart.Common
{
  /// <summary>What a pool knows of its server once the first connection is open (PgSqlConnectionInfo derives from it).</summary>
  internal abstract class ConnectionInfo
  {
  }
}

using System;
using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>The server version a pool's first PostgreSQL connection reported.</summary>
  internal sealed class PgSqlConnectionInfo : ConnectionInfo
  {
    public PgSqlConnectionInfo(string serverVersion, string normalizedVersion)
    {
      ServerVersion = serverVersion;
      NormalizedVersion = normalizedVersion;
    }

    public string ServerVersion { get; private set; }
    public string NormalizedVersion { get; private set; }
  }
}

using System;

namespace Devart.Common
{
  /// <summary>A connection string parsed into its options (PgSqlConnectionOptions derives from it).</summary>
  internal abstract class PgSqlConnectionStringBase
  {
  }
}

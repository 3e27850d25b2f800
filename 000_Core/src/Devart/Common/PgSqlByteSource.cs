using System;

namespace Devart.Common
{
  /// <summary>A run of the bytes a result row holds, read one after another (the escaped and hex forms of bytea are decoded from it).</summary>
  internal class PgSqlByteSource
  {
  }
}

using System;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The server status bits of the MySQL protocol's OK and EOF packets.
  /// </summary>
  [Flags]
  internal enum ServerStatusFlags
  {
    /// <summary>A transaction is open.</summary>
    a = 1,
    InTransaction = a,
    /// <summary>Autocommit is on.</summary>
    b = 2,
    AutoCommit = b,
    /// <summary>More results follow the current one.</summary>
    d = 8
  }
}

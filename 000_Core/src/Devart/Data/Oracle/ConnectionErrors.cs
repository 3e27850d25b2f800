using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's error for a call that needs an open connection (OracleQueue's), which no file holds:
  /// the same refusal as OracleConnection.ConnectionMustBeOpen.
  /// </summary>
  internal static class ConnectionErrors
  {
    public static Exception ConnectionIsClosed()
    {
      return new InvalidOperationException("Connection must be opened.");
    }
  }
}

using System;
using System.Data.Common;

namespace Devart.SytaTor
{
  public static partial class SytaTorUtils
  {
    private static readonly string[] ServerKeys = { "data source", "server", "host", "port" };

    /// <summary>
    /// Whether a connection string (a source control link's) names the server of a connection: the same data source,
    /// server, host and port, whatever their case; strings that name none of them are compared whole.
    /// </summary>
    public static bool IsSameServer(string connectionString, IDataConnectionSupport connectionSupport)
    {
      if (string.IsNullOrEmpty(connectionString) || connectionSupport == null || string.IsNullOrEmpty(connectionSupport.ConnectionString))
        return false;
      var left = new DbConnectionStringBuilder { ConnectionString = connectionString };
      var right = new DbConnectionStringBuilder { ConnectionString = connectionSupport.ConnectionString };
      bool named = false;
      foreach (string key in ServerKeys)
      {
        object a, b;
        bool hasA = left.TryGetValue(key, out a), hasB = right.TryGetValue(key, out b);
        named |= hasA || hasB;
        if (!string.Equals(Convert.ToString(a), Convert.ToString(b), StringComparison.OrdinalIgnoreCase))
          return false;
      }
      return named || string.Equals(connectionString, connectionSupport.ConnectionString, StringComparison.OrdinalIgnoreCase);
    }
  }
}

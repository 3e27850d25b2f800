using System;

namespace Devart.Common
{
  /// <summary>How the pool of one connection string is kept: its sizes, how long a connection waits and lives.</summary>
  internal sealed class PoolOptions
  {
    public PoolOptions(bool useLoadBalancing, int minPoolSize, int maxPoolSize, int connectionTimeout, int connectionLifetime, bool hasTransactionAffinity, bool validate)
    {
      UseLoadBalancing = useLoadBalancing;
      MinPoolSize = minPoolSize;
      MaxPoolSize = maxPoolSize;
      ConnectionTimeout = connectionTimeout;
      ConnectionLifetime = connectionLifetime;
      HasTransactionAffinity = hasTransactionAffinity;
      Validate = validate;
    }

    public bool UseLoadBalancing { get; private set; }
    public int MinPoolSize { get; private set; }
    public int MaxPoolSize { get; private set; }
    public int ConnectionTimeout { get; private set; }
    public int ConnectionLifetime { get; private set; }
    public bool HasTransactionAffinity { get; private set; }
    public bool Validate { get; private set; }
  }
}

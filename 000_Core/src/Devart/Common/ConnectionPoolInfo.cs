namespace Devart.Common
{
  /// <summary>
  /// Pool settings of one connection string (the provider factory's CreateConnectionInfo answers
  /// it; null means no pooling). Compared by value.
  /// </summary>
  internal sealed class ConnectionPoolInfo
  {
    public ConnectionPoolInfo(bool validateConnection, int minPoolSize, int maxPoolSize, int connectionTimeout, int connectionLifetime, bool transactionPooling, bool poolingEnabled)
    {
      ValidateConnection = validateConnection;
      MinPoolSize = minPoolSize;
      MaxPoolSize = maxPoolSize;
      ConnectionTimeout = connectionTimeout;
      ConnectionLifetime = connectionLifetime;
      TransactionPooling = transactionPooling;
      PoolingEnabled = poolingEnabled;
    }

    public bool ValidateConnection { get; private set; }

    public int MinPoolSize { get; private set; }

    public int MaxPoolSize { get; private set; }

    /// <summary>Seconds to wait for a free connection.</summary>
    public int ConnectionTimeout { get; private set; }

    /// <summary>Seconds a connection may live; 0 is unlimited.</summary>
    public int ConnectionLifetime { get; private set; }

    public bool TransactionPooling { get; private set; }

    public bool PoolingEnabled { get; private set; }

    public override bool Equals(object obj)
    {
      ConnectionPoolInfo other = obj as ConnectionPoolInfo;
      return other != null && other.ValidateConnection == ValidateConnection && other.MinPoolSize == MinPoolSize
        && other.MaxPoolSize == MaxPoolSize && other.ConnectionTimeout == ConnectionTimeout
        && other.ConnectionLifetime == ConnectionLifetime && other.TransactionPooling == TransactionPooling
        && other.PoolingEnabled == PoolingEnabled;
    }

    public override int GetHashCode()
    {
      return MinPoolSize ^ (MaxPoolSize << 8) ^ (ConnectionTimeout << 16) ^ ConnectionLifetime;
    }
  }
}

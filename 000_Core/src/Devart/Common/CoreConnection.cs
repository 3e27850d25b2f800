using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A provider's public connection on the pooling connection factory (PgSqlConnection derives from it): it keeps the
  /// connection string, takes an internal connection from its factory on Open and gives it back on Close.
  /// </summary>
  internal abstract class CoreConnection : ConnectionOwner
  {
    private readonly DbConnectionFactory factory;

    protected CoreConnection(DbConnectionFactory factory)
    {
      this.factory = factory;
    }

    protected CoreConnection(CoreConnection connection)
      : this(connection.factory)
    {
    }
    protected abstract DbCommand CreateValidationCommand();

    protected internal abstract bool HasActiveTransaction();

    protected abstract bool IsFatalError(Exception e);

    protected abstract string DatabaseValue { get; set; }

    protected abstract int ConnectionTimeoutValue { get; }

    protected abstract void Reconnect();

    protected abstract void OnConnectionError(Exception e);
  }
}

/*
 * A pooled connection that wraps a provider-created command object instead of a network session.
 * The constructor stores the options and provider and then calls Open, which asks the provider for
 * a row adapter and prepares it. Close unprepares the adapter, and Dispose(true) runs Close. The
 * state is always reported as Open and the server version is a fixed string.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Data;

namespace Devart.Data {
  internal sealed class WrappedConnection : Devart.Common.Devart.Data.SqlShim1294312.PooledConnection {
    private IDataCommand m_connection;
    private readonly ProviderFactoryBase m_provider;

    internal WrappedConnection(ProviderFactoryBase provider, Devart.Common.Devart.Data.SqlShim1294312.ConnectionOptions connectionOptions) {
      base.ConnectionOptions = connectionOptions;
      m_provider = provider;
      Open();
    }

    public override ConnectionState GetState() {
      return ConnectionState.Open;
    }

    public override string GetServerVersion() {
      return "1.0.0.0";
    }

    public override string GetVersionString() {
      return GetServerVersion();
    }

    public IDataCommand GetInnerConnection() {
      return m_connection;
    }

    /// <summary>
    /// Each call returns a new WrappedTransaction on a provider connection, and the isolation level
    /// argument is not used.
    /// </summary>
    public override DbTransaction BeginDbTransaction(IsolationLevel il) {
      return new WrappedTransaction(this.CreateProviderConnection());
    }

    /// <summary>
    /// Does nothing when there is no inner command or its Parameters is null.
    /// </summary>
    public void CloseActiveTransaction() {
      if (m_connection != null && m_connection.Parameters != null)
        m_connection.Parameters.Clear();
    }

    protected override void Dispose(bool disposing) {
      try {
        if (disposing) {
          Close();
        }
      }
      catch {
      }
    }

    protected override void OnStateChanged(object options) {
    }

    private void Open() {
      // The adapter gets its own clone of the options rather than this connection's object.
      m_connection = m_provider.CreateRowAdapter((ConnectionOptions)((ICloneable)Params).Clone());
      m_connection.Prepare();
    }

    /// <summary>
    /// Errors from Unprepare are swallowed and the reference is cleared in finally, so a second
    /// call finds null and does nothing.
    /// </summary>
    private void Close() {
      try {
        if (m_connection != null)
          m_connection.Unprepare();
      }
      catch {
      }
      finally {
        m_connection = null;
      }
    }

    private sealed class WrappedTransaction : DbTransactionBase {
      private DbConnection m_connection;

      internal WrappedTransaction(DbConnection connection) {
        m_connection = connection;
      }

      /// <summary>
      /// Commit and Rollback only check disposal and trace, at Warning and Info level, and send
      /// nothing to the inner command.
      /// </summary>
      public override void Commit() {
        CheckNotDisposed();
        TraceStart(TraceLevel.Warning, m_connection);
      }

      public override System.Data.IsolationLevel IsolationLevel {
        get { return System.Data.IsolationLevel.Unspecified; }
      }

      protected override DbConnection DbConnection {
        get { return m_connection; }
      }

      public override void Rollback() {
        CheckNotDisposed();
        TraceStart(TraceLevel.Info, m_connection);
      }
    }
  }
}

/*
 * Represents a local PostgreSQL transaction on a PgSqlConnection. Construction sends BEGIN, with
 * an isolation-level clause when one is given, and registers the object as the connection's
 * ActiveTransaction. Commit and Rollback raise the before and after completion events around the
 * connection's own commit or rollback, then dispose. Disposing a transaction that is still open
 * rolls it back. The savepoint methods issue SAVEPOINT, ROLLBACK TO SAVEPOINT and RELEASE
 * SAVEPOINT commands on the same connection.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.Common;

using Devart.Common;


#endregion

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// This is the transaction object.
  /// </summary>
  internal class PgTransaction : CommonTransaction
  {

    #region Fields

    private PgSqlConnection connection;

    /// <summary>
    /// This is the isolation level.
    /// </summary>
    private IsolationLevel m_IsolationLevel;
    /// <summary>
    /// True from a successful BEGIN until Commit or Rollback; while it is set, Dispose rolls back.
    /// </summary>
    private bool local;

    #endregion

    #region Constructors

    internal PgTransaction(PgSqlConnection connection)
      : this(connection, IsolationLevel.Unspecified)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="connection"/>
    /// <param name="isolevel"/>
    internal PgTransaction(PgSqlConnection connection, IsolationLevel isolevel)
    {
      this.connection = connection;
      m_IsolationLevel = isolevel;

      // Checked before anything is sent, so a connection enlisted in a distributed transaction
      // never receives BEGIN.
      if (connection.GetInternalConnection().EnlistedTransaction != null)
        throw new InvalidOperationException("Local transaction can not be started while in a distributed transaction.");

      // Begin the transaction
      using (PgSqlCommand cmd = new PgSqlCommand(null, connection))
      {
        string command_text = @"BEGIN";

        if (isolevel != IsolationLevel.Unspecified)
        {
          switch (isolevel)
          {
            case IsolationLevel.ReadCommitted:
              command_text = command_text + " TRANSACTION ISOLATION LEVEL READ COMMITTED";
              break;
            case IsolationLevel.Serializable:
              command_text = command_text + " TRANSACTION ISOLATION LEVEL SERIALIZABLE";
              break;
            case IsolationLevel.RepeatableRead:
              command_text = command_text + " TRANSACTION ISOLATION LEVEL REPEATABLE READ";
              break;
            case IsolationLevel.ReadUncommitted:
              command_text = command_text + " TRANSACTION ISOLATION LEVEL READ UNCOMMITTED";
              break;
            // Snapshot is sent as SERIALIZABLE. Isolation levels not listed here, such as Chaos,
            // leave a plain BEGIN.
            case IsolationLevel.Snapshot:
              command_text = command_text + " TRANSACTION ISOLATION LEVEL SERIALIZABLE";
              break;
          }
        }
        cmd.CommandText = command_text;
        cmd.ExecuteNonQuery();
      }

      // Set only after BEGIN succeeded; if ExecuteNonQuery throws, the connection gets no active
      // transaction.
      local = true;
      connection.ActiveTransaction = this;
    }
    #endregion

    /// <summary>
    /// Runs only once. The connection's active transaction is cleared first, and a transaction
    /// still marked local is rolled back with the completion events. Clearing connection last makes
    /// OwnerConnection, and so DbConnection, return null afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!disposing || disposed)
        return;

      if (OwnerConnection != null)
      {
        OwnerConnection.ActiveTransaction = null;

        if (local)
        {
          FireBeforeComplete(TransactionEndReason.Rollback, connection);
          OwnerConnection.Rollback();
          FireComplete(TransactionEndReason.Rollback, connection);
        }
      }
      disposed = true;
      connection = null;
    }

    public override void Commit()
    {
      CheckDisposed();
      ConnectionStringHelper.CheckTransactionNeed(connection);
      FireBeforeComplete(TransactionEndReason.Commit, connection);
      connection.Commit();
      FireComplete(TransactionEndReason.Commit, connection);
      // Clearing local before Dispose keeps Dispose from ending the transaction a second time with
      // a rollback.
      local = false;
      Dispose(true);
    }

    public override void Rollback()
    {
      CheckDisposed();
      ConnectionStringHelper.CheckTransactionNeed(connection);
      FireBeforeComplete(TransactionEndReason.Rollback, connection);
      connection.Rollback();
      FireComplete(TransactionEndReason.Rollback, connection);
      // As in Commit, this stops Dispose from rolling back again.
      local = false;
      Dispose(true);
    }

    /// <summary>
    /// The name goes through QuoteIfNeed before it is placed in the SQL text. A timeout of 0 means
    /// no time limit under the ADO.NET convention. The two methods below follow the same pattern.
    /// </summary>
    public void Savepoint(string savepointName)
    {
      CheckDisposed();
      ConnectionStringHelper.CheckTransactionNeed(connection);
      using (PgSqlCommand command = new PgSqlCommand("SAVEPOINT " + PgSqlUtils.QuoteIfNeed(savepointName), connection))
      {
        command.CommandTimeout = 0;
        command.ExecuteNonQuery();
      }
    }

    public void RollbackToSavepoint(string savepointName)
    {
      CheckDisposed();
      ConnectionStringHelper.CheckTransactionNeed(connection);
      using (PgSqlCommand command = new PgSqlCommand("ROLLBACK TO SAVEPOINT " + PgSqlUtils.QuoteIfNeed(savepointName), connection))
      {
        command.CommandTimeout = 0;
        command.ExecuteNonQuery();
      }
    }

    public void ReleaseSavepoint(string savepointName)
    {
      CheckDisposed();
      ConnectionStringHelper.CheckTransactionNeed(connection);
      using (PgSqlCommand command = new PgSqlCommand("RELEASE SAVEPOINT " + PgSqlUtils.QuoteIfNeed(savepointName), connection))
      {
        command.CommandTimeout = 0;
        command.ExecuteNonQuery();
      }
    }

    protected override DbConnection DbConnection
    {
      get { return OwnerConnection; }
    }

    #region Properties

    /// <summary>
    /// IsolationLevel for this transaction.
    /// </summary>
    public override IsolationLevel IsolationLevel
    {
      get { return m_IsolationLevel; }
    }

    /// <summary>
    /// Returns PgSqlConnection object for this transaction
    /// </summary>
    public PgSqlConnection OwnerConnection
    {
      get { return connection; }
    }

    #endregion
  }
}

using System;
using System.Data.Common;
using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// An internal connection that holds its parsed connection options, the public connection it is lent to (its
  /// proxy or owner), the local and the distributed transaction it runs in, and whether it still answers: a session
  /// that failed (UseContext) goes back to no pool.
  /// </summary>
  internal abstract class DbConnectionImpl : InternalConnection
  {
    protected PgSqlConnectionStringBase connectionOptions;
    private WeakReference owner;
    private bool broken;

    /// <summary>The distributed transaction the session is enlisted in, as the current thread's.</summary>
    protected System.Transactions.Transaction threadTransaction;

    /// <summary>The name under which a distributed transaction is prepared (PREPARE TRANSACTION).</summary>
    protected Guid preparedTransactionGuid;

    /// <summary>The public connection this session is lent to (null once it is given back or collected).</summary>
    protected DbConnection Proxy
    {
      get { return owner == null ? null : owner.Target as DbConnection; }
    }

    protected DbConnection Owner
    {
      get { return Proxy; }
    }

    protected void SetOwner(DbConnection value)
    {
      owner = value == null ? null : new WeakReference(value);
    }

    /// <summary>The distributed transaction the session is enlisted in.</summary>
    protected System.Transactions.Transaction Transaction
    {
      get { return threadTransaction; }
    }

    /// <summary>The distributed transaction the session is enlisted in (null when none).</summary>
    internal System.Transactions.Transaction EnlistedTransaction
    {
      get { return threadTransaction; }
    }

    /// <summary>The transaction of the current scope (null outside any).</summary>
    internal System.Transactions.Transaction AmbientTransaction
    {
      get { return System.Transactions.Transaction.Current; }
    }

    /// <summary>The local transaction begun on the session.</summary>
    protected DbTransaction LocalTransaction { get; set; }

    /// <summary>Whether the session failed and must not be used again.</summary>
    internal override bool IsBroken
    {
      get { return broken; }
    }

    /// <summary>Marks the session as failed: its owner discards it and no pool takes it back.</summary>
    protected void UseContext()
    {
      broken = true;
    }

    /// <summary>Marks the session as failed while it is detached from a distributed transaction.</summary>
    protected void DoDistributedUseContext(bool detach)
    {
      broken = true;
      if (detach)
        SetOwner(null);
    }

    /// <summary>A distributed transaction can be joined only through a public connection.</summary>
    protected void CheckContext(DbConnection proxy)
    {
      if (proxy == null)
        throw new InvalidOperationException("The session is not lent to a connection.");
    }

    /// <summary>Lends the session to a public connection that opens it (a new one, or a pooled one again).</summary>
    internal void Activate(DbConnection connection)
    {
      SetOwner(connection);
      Open();
    }

    /// <summary>Runs when the owner opens the session (a pooled one again); the provider sets the session up.</summary>
    protected virtual void Open()
    {
      broken = false;
    }

    /// <summary>Runs when a pending local transaction is to be dropped; the provider rolls it back on the server.</summary>
    protected virtual void RollbackPending()
    {
      LocalTransaction = null;
    }

    /// <summary>Ends the session's transaction on the owner's side (the provider rolls back on the server first).</summary>
    public virtual void Rollback2()
    {
      LocalTransaction = null;
    }

    protected abstract bool PoolingEnabled { get; }

    public abstract DbTransaction BeginDbTransaction(IsolationLevel isolationLevel);

    protected abstract void ClearState();

    protected abstract void OnNotification(object obj);

    public abstract bool CanUseTransactions { get; }

    public abstract void EnlistTransaction(Guid transactionId, System.Transactions.IsolationLevel isolationLevel);

    public abstract void PrepareTransaction();

    public abstract void Commit();

    public abstract void Abort();

    public abstract System.Data.ConnectionState State { get; }
  }
}

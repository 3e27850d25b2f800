using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Devart.Common;

namespace Devart.Data.MySql
{
  /// <summary>
  /// A physical connection to the server under a MySQL connection (MySqlConnectionImpl), or the
  /// placeholder of a closed one (ClosedInnerConnection): the options it was opened with, the
  /// connection that uses it (its owner, the proxy), whether it is broken or must be reset
  /// before it is used again, the commands that run on it, and the system transaction it is
  /// enlisted in, which its Prepare, Commit, Rollback and Abort answer.
  /// </summary>
  internal abstract class InternalConnection : IDisposable, IEnlistmentNotification
  {
    protected DbConnectionOptions connectionOptions;
    protected Guid distributedTransactionId = Guid.Empty;

    private LoaderHost owner;
    private LoaderHost lastOwner;
    private bool broken;
    private bool resetRequired;
    private bool pendingClose;
    private bool disposed;
    private Transaction enlistedTransaction;
    private readonly List<WeakReference> commands = new List<WeakReference>();

    public DbConnectionOptions GetConnectionOptions()
    {
      return connectionOptions;
    }

    /// <summary>The connection that uses this one now (null while it waits in a pool).</summary>
    public LoaderHost GetOwner()
    {
      return owner;
    }

    public LoaderHost GetProxy()
    {
      return owner;
    }

    /// <summary>The connection that used this one last, even after it let it go.</summary>
    public LoaderHost GetConnection()
    {
      return owner ?? lastOwner;
    }

    internal void SetOwner(LoaderHost value)
    {
      if (value != null)
        lastOwner = value;
      owner = value;
    }

    /// <summary>What the monitor traces this connection's events as: its connection.</summary>
    public object MonitorObject
    {
      get { return GetConnection(); }
    }

    public List<WeakReference> GetCommandList()
    {
      return commands;
    }

    public void ValidateOwner(LoaderHost value)
    {
      if (value == null && enlistedTransaction == null)
        throw new InvalidOperationException(ErrorMessages.GetString("InternalConnectionWithoutProxy"));
    }

    public bool IsBroken()
    {
      return broken;
    }

    public void SetBroken()
    {
      broken = true;
    }

    /// <summary>Marks the connection unusable for a pool (it is closed, not kept, when let go).</summary>
    public void Invalidate()
    {
      broken = true;
    }

    public bool IsResetRequired()
    {
      return resetRequired;
    }

    protected void RequireReset()
    {
      resetRequired = true;
    }

    public bool IsPendingClose()
    {
      return pendingClose;
    }

    public void SetPendingClose(bool value)
    {
      pendingClose = value;
    }

    public abstract string ServerVersion { get; }

    public abstract string ServerVersionString { get; }

    public virtual ConnectionState State
    {
      get { return ConnectionState.Closed; }
    }

    protected virtual bool UsesSecureConnection
    {
      get { return false; }
    }

    /// <summary>Whether the connection is closed, not pooled, when its owner lets it go.</summary>
    public virtual bool IsCloseRequired
    {
      get { return true; }
    }

    public abstract void ChangeDatabase(string databaseName);

    public virtual DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
    {
      throw new InvalidOperationException(ErrorMessages.GetString("ConnMustOpen"));
    }

    /// <summary>Brings a pooled connection in line with its new owner's options before it is handed out.</summary>
    public void Activate(LoaderHost value, DbConnectionOptions options)
    {
      SetOwner(value);
      ApplyConnectionSettings(options);
      if (resetRequired)
      {
        resetRequired = false;
        FlushSession();
      }
      SyncDatabase();
    }

    /// <summary>Lets the owner go: the connection waits for its transaction, or for a pool.</summary>
    public void Deactivate()
    {
      SetOwner(null);
    }

    protected virtual void SyncDatabase()
    {
    }

    protected virtual void FlushSession()
    {
    }

    protected virtual void OnSessionEvent(object value)
    {
    }

    protected virtual void ApplyConnectionSettings(DbConnectionOptions value)
    {
    }

    public Transaction GetEnlistedTransaction()
    {
      return enlistedTransaction;
    }

    public void SetEnlistedTransaction(Transaction value)
    {
      enlistedTransaction = value;
      if (value == null)
        distributedTransactionId = Guid.Empty;
    }

    /// <summary>The ambient system transaction, or null.</summary>
    public Transaction GetAmbientTransaction()
    {
      return Transaction.Current;
    }

    public Transaction GetCurrentTransaction()
    {
      return enlistedTransaction;
    }

    /// <summary>Takes part in the ambient transaction: the connection begins its own and follows the ambient one's outcome.</summary>
    public void Enlist(Transaction transaction)
    {
      if (transaction == null || enlistedTransaction != null)
        return;
      distributedTransactionId = transaction.TransactionInformation.DistributedIdentifier;
      EnlistTransaction(distributedTransactionId, transaction.IsolationLevel);
      enlistedTransaction = transaction;
      transaction.EnlistVolatile(this, EnlistmentOptions.None);
    }

    public virtual void EnlistTransaction(Guid distributedId, System.Transactions.IsolationLevel isolationLevel)
    {
      throw new NotSupportedException();
    }

    public virtual void PrepareTransaction()
    {
    }

    public virtual void CommitTransaction()
    {
    }

    public virtual void RollbackTransaction()
    {
    }

    public virtual void AbortTransaction()
    {
      SetEnlistedTransaction(null);
    }

    void IEnlistmentNotification.Prepare(PreparingEnlistment preparingEnlistment)
    {
      try
      {
        PrepareTransaction();
        preparingEnlistment.Prepared();
      }
      catch (Exception ex)
      {
        preparingEnlistment.ForceRollback(ex);
      }
    }

    void IEnlistmentNotification.Commit(Enlistment enlistment)
    {
      try
      {
        CommitTransaction();
      }
      finally
      {
        EndEnlistment();
        enlistment.Done();
      }
    }

    void IEnlistmentNotification.Rollback(Enlistment enlistment)
    {
      try
      {
        RollbackTransaction();
      }
      finally
      {
        EndEnlistment();
        enlistment.Done();
      }
    }

    void IEnlistmentNotification.InDoubt(Enlistment enlistment)
    {
      EndEnlistment();
      enlistment.Done();
    }

    private void EndEnlistment()
    {
      SetEnlistedTransaction(null);
      if (pendingClose)
      {
        pendingClose = false;
        Dispose();
      }
    }

    protected virtual void DisposeManaged(bool disposing)
    {
    }

    public void Dispose()
    {
      if (disposed)
        return;
      disposed = true;
      DisposeManaged(true);
      GC.SuppressFinalize(this);
    }
  }
}

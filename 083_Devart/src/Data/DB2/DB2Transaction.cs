/*
 * Wraps a native IBM DB2 transaction so that commit, rollback and savepoint calls run inside the
 * owning connection's error context, with tracing and monitor events around each native call. The
 * wrapper stays active while its connection reference is set. A full commit or rollback detaches
 * it from the connection, and every later operation then fails. Failures are wrapped, reported to
 * the monitor, the error context and the connection's error event, then rethrown. Disposing an
 * active, still pending transaction whose native connection is open rolls it back first.
 */
using Devart.Common;
using IBM.Data.DB2;
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.DB2
{
 internal class DB2Transaction : DbTransactionBase
 {
  /// <summary>
  /// Owning connection; null marks the transaction as completed, which IsCompleted and EnsureActive
  /// rely on.
  /// </summary>
  private DB2Connection connection;

  private IDbTransaction nativeTransaction;

  /// <summary>
  /// True until a full commit or rollback. Savepoint operations leave it unchanged, and Dispose
  /// rolls back only while it is set.
  /// </summary>
  private bool pending;

  internal DB2Transaction(DB2Connection connection, IDbTransaction nativeTransaction)
  {
   CommonHelpers.a((object)nativeTransaction, "nativeTransaction");
   this.connection = connection;
   this.nativeTransaction = nativeTransaction;
   this.pending = true;
  }

  protected override void Dispose(bool disposing)
  {
   // Runs only for explicit disposal and only once. A failure below leaves disposed false, so a
   // later Dispose call tries again.
   if (!disposing || this.disposed)
   {
     return;
   }
   try
   {
     if (!this.IsCompleted() && this.pending && this.nativeTransaction.Connection != null)
     {
      // Rollback detaches the connection itself, so the DetachConnection call below then finds it
      // null and only clears the field.
      this.Rollback();
     }
     this.DetachConnection();
     this.disposed = true;
   }
   catch (DB2Exception ex)
   {
     if (disposing)
     {
      // Provider exceptions are rethrown in wrapped form; any other exception is rethrown
      // unchanged.
      throw Db2BulkException.Wrap(ex);
     }
   }
   catch
   {
     if (disposing)
     {
      throw;
     }
   }
  }

  private void DetachConnection()
  {
   if (this.connection != null)
   {
     // Lets the connection drop its reference to this transaction before the link is cut. From
     // then on IsCompleted returns true.
     this.connection.ClearTransaction(this);
   }
    this.connection = null;
  }

  public override void Commit()
  {
   this.CheckNotDisposed();
   this.EnsureActive();
   // The error-context scope covers tracing, the native call and the error handling, so Evaluate
   // below runs inside it.
   using (this.connection.GetErrorContext().Enter())
   {
     this.TraceStart(TraceLevel.Warning, this.connection);
     Db2Monitor.TraceConnectionClosed(MonitorTracePoint.BeforeEvent, this.connection);
     try
     {
      this.nativeTransaction.Commit();
      this.TraceEnd(TraceLevel.Warning, this.connection);
     }
     catch (Exception ex)
     {
      Exception wrapped = Db2BulkException.Wrap(ex);
      Db2Monitor.TraceError(wrapped, this.connection.GetNativeConnection());
      this.connection.GetErrorContext().Evaluate(this.connection, ErrorScope.Execute, ErrorAction.Abort, wrapped);
      this.connection.RaiseErrorEvent(wrapped);
      // A bare throw keeps the original stack trace when the wrapper hands back the same instance;
      // otherwise the wrapped exception is thrown.
      if (wrapped == ex)
      {
        throw;
      }
      throw wrapped;
     }
     Db2Monitor.TraceConnectionClosed(MonitorTracePoint.AfterEvent, this.connection);
   }
   // Reached only when the native commit succeeded. A failed commit leaves the transaction pending
   // and attached.
   this.pending = false;
   this.DetachConnection();
  }

  public override void Rollback()
  {
    this.RollbackInternal(null);
    // Set only after RollbackInternal returns, so a failed rollback leaves pending true.
    this.pending = false;
  }

  /// <summary>
  /// Unlike Rollback, this keeps the transaction attached and pending, so further work and a final
  /// commit or rollback remain possible.
  /// </summary>
  public void RollbackToSavepoint(string savepointName)
  {
   CommonHelpers.a((object)savepointName, "savePointName");
   this.RollbackInternal(savepointName);
  }

  public void CreateSavepoint(string savepointName)
  {
   this.CheckNotDisposed();
   this.EnsureActive();
   using (this.connection.GetErrorContext().Enter())
   {
     this.TraceStart(TraceLevel.Verbose, this.connection);
     try
     {
      // GetNativeTransaction casts to the IBM type. A native transaction of any other type throws
      // InvalidCastException here, which the catch below wraps and reports.
      this.GetNativeTransaction().SetSavepoint(savepointName);
      this.TraceEnd(TraceLevel.Verbose, this.connection);
     }
     catch (Exception ex)
     {
      Exception wrapped = Db2BulkException.Wrap(ex);
      Db2Monitor.TraceError(wrapped, this.connection.GetNativeConnection());
      this.connection.GetErrorContext().Evaluate(this.connection, ErrorScope.Execute, ErrorAction.Abort, wrapped);
      this.connection.RaiseErrorEvent(wrapped);
      if (wrapped == ex)
      {
        throw;
      }
      throw wrapped;
     }
   }
  }

  public void ReleaseSavepoint2(string savepointName)
  {
   this.CheckNotDisposed();
   this.EnsureActive();
   using (this.connection.GetErrorContext().Enter())
   {
     this.TraceStart(TraceLevel.Debug, this.connection);
     try
     {
      this.GetNativeTransaction().ReleaseSavepoint(savepointName);
      this.TraceEnd(TraceLevel.Debug, this.connection);
     }
     catch (Exception ex)
     {
      Exception wrapped = Db2BulkException.Wrap(ex);
      Db2Monitor.TraceError(wrapped, this.connection.GetNativeConnection());
      this.connection.GetErrorContext().Evaluate(this.connection, ErrorScope.Execute, ErrorAction.Abort, wrapped);
      this.connection.RaiseErrorEvent(wrapped);
      if (wrapped == ex)
      {
        throw;
      }
      throw wrapped;
     }
   }
  }

  internal void RollbackInternal(string savepointName)
  {
   this.CheckNotDisposed();
   this.EnsureActive();
   using (this.connection.GetErrorContext().Enter())
   {
     this.TraceStart(TraceLevel.Info, this.connection);
     Db2Monitor.TraceProxyConnection(MonitorTracePoint.BeforeEvent, this.connection);
     try
     {
      // A named rollback undoes work back to the savepoint only. A null name rolls back the whole
      // transaction and detaches it.
      if (savepointName != null)
      {
        this.GetNativeTransaction().Rollback(savepointName);
        this.TraceEnd(TraceLevel.Trace, this.connection);
        Db2Monitor.TraceProxyConnection(MonitorTracePoint.AfterEvent, this.connection);
      }
      else
      {
        this.nativeTransaction.Rollback();
        this.TraceEnd(TraceLevel.Info, this.connection);
        Db2Monitor.TraceProxyConnection(MonitorTracePoint.AfterEvent, this.connection);
        this.DetachConnection();
      }
     }
     catch (Exception ex)
     {
      Exception wrapped = Db2BulkException.Wrap(ex);
      Db2Monitor.TraceError(wrapped, this.connection.GetNativeConnection());
      this.connection.GetErrorContext().Evaluate(this.connection, ErrorScope.Execute, ErrorAction.Abort, wrapped);
      this.connection.RaiseErrorEvent(wrapped);
      if (wrapped == ex)
      {
        throw;
      }
      throw wrapped;
     }
   }
  }

  private void EnsureActive()
  {
   if (this.IsCompleted())
   {
     // Raised after DetachConnection has cleared the connection, for example on a second Commit
     // after a successful one.
     throw new InvalidOperationException(ResourceMessages.GetString("DB2Transaction_AlreadyUsed"));
   }
   CommonHelpers.a(this.connection);
  }

  internal bool IsCompleted()
  {
   return this.connection == null;
  }

  internal bool IsConnectionZombied()
  {
   if (this.nativeTransaction != null)
   {
     // Reads a non-public instance property of the native transaction by reflection.
     System.Reflection.PropertyInfo property = this.nativeTransaction.GetType().GetProperty("IsZombied", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
     if (property != null)
     {
      return (bool)property.GetValue(this.nativeTransaction, null);
     }
   }
   // Reports zombied when there is no native transaction or the property is not found.
   return true;
  }

  /// <summary>
  /// Null once the transaction has completed.
  /// </summary>
  protected override DbConnection DbConnection
  {
   get
   {
     return this.connection;
   }
  }

  public override IsolationLevel IsolationLevel
  {
   get
   {
     return this.nativeTransaction.IsolationLevel;
   }
  }

  public DB2Connection GetConnection()
  {
   return this.connection;
  }

  internal IBM.Data.DB2.DB2Transaction GetNativeTransaction()
  {
   return (IBM.Data.DB2.DB2Transaction)this.nativeTransaction;
  }
 }

}

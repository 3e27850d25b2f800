using System;
using System.Data.Common;
using System.Data;

namespace Devart.Common
{
  /// <summary>An internal connection that holds its parsed connection options and its owner.</summary>
  internal abstract class DbConnectionImpl : InternalConnection
  {
    protected abstract bool PoolingEnabled { get; }

    protected abstract void Open();

    public abstract DbTransaction BeginDbTransaction(IsolationLevel isolationLevel);

    protected abstract void RollbackPending();

    protected abstract void ClearState();

    protected abstract void OnNotification(object obj);

    public abstract bool CanUseTransactions { get; }

    public abstract void EnlistTransaction(Guid transactionId, System.Transactions.IsolationLevel isolationLevel);

    public abstract void PrepareTransaction();

    public abstract void Rollback2();

    public abstract void Commit();

    public abstract void Abort();

    public abstract System.Data.ConnectionState State { get; }
  }
}

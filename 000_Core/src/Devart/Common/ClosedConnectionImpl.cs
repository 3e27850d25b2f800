using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// The session a public connection holds once its own was taken away (a distributed transaction that ended on
  /// another thread): it is closed, and every operation on it refuses.
  /// </summary>
  internal sealed class ClosedConnectionImpl : DbConnectionImpl
  {
    public static readonly ClosedConnectionImpl Instance = new ClosedConnectionImpl();

    private ClosedConnectionImpl()
    {
    }

    private static Exception Closed()
    {
      return new InvalidOperationException("Connection must be opened.");
    }

    public override string ServerVersion { get { throw Closed(); } }
    public override string NormalizedVersion { get { throw Closed(); } }
    protected override bool PoolingEnabled { get { return false; } }
    public override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw Closed(); }
    protected override void ClearState() { }
    protected override void OnNotification(object obj) { }
    public override bool CanUseTransactions { get { return false; } }
    public override void EnlistTransaction(Guid transactionId, System.Transactions.IsolationLevel isolationLevel) { throw Closed(); }
    public override void PrepareTransaction() { throw Closed(); }
    public override void Commit() { throw Closed(); }
    public override void Abort() { throw Closed(); }
    public override ConnectionState State { get { return ConnectionState.Closed; } }
  }
}

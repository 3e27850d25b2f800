using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>A connection's transaction that began or ended (DbConnectionBase.TransactionStateChanged).</summary>
  public class TransactionStateChangedEventArgs : EventArgs
  {
    public TransactionStateChangedEventArgs(TransactionAction action, IDbTransaction transaction)
    {
      Action = action;
      Transaction = transaction;
    }

    public TransactionAction Action { get; private set; }

    public IDbTransaction Transaction { get; private set; }
  }
}

using System;
using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// Arguments of a connection event (ConnectionEventHandler): the transaction that ended on the
  /// connection (DbTransactionBase raises it when it is disposed).
  /// </summary>
  internal class TransactionClosedEventArgs : EventArgs
  {
    private readonly IDbTransaction transaction;

    public TransactionClosedEventArgs(IDbTransaction transaction)
    {
      this.transaction = transaction;
    }

    public IDbTransaction Transaction
    {
      get { return transaction; }
    }
  }
}

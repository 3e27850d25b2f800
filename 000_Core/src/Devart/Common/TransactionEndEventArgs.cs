using System;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>How a transaction ends and on which connection (CommonTransaction's Ending and Ended).</summary>
  internal sealed class TransactionEndEventArgs : EventArgs
  {
    public TransactionEndEventArgs(TransactionEndReason reason, DbConnection connection)
    {
      Reason = reason;
      Connection = connection;
    }

    public TransactionEndReason Reason { get; private set; }

    public DbConnection Connection { get; private set; }
  }
}

using System;

namespace Devart.Common
{
  /// <summary>How a transaction ends: committed or rolled back.</summary>
  internal enum TransactionEndReason
  {
    Commit,
    Rollback
  }
}

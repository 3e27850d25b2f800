/*
 * Deadlock priority and isolation level options, whose zero values are Low and ReadCommitted.
 */
namespace Devart.SytaTor
{
  public enum DeadlockPriority
  {
    Low,
    Normal
  }

  public enum TransactionIsolationLevel
  {
    ReadCommitted,
    ReadUncommitted,
    RepeatableRead,
    Serializable
  }
}

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A privilege on a queue (OracleQueue.GrantQueuePrivilege/RevokeQueuePrivilege), which no file holds:
  /// the three that sys.dbms_aqadm.grant_queue_privilege takes (ALL, ENQUEUE, DEQUEUE).
  /// </summary>
  internal enum QueuePrivilege
  {
    All,
    Enqueue,
    Dequeue
  }
}

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A queue's kind (QueueOptions.QueueType), which no file holds: OracleQueue passes a persistent kind to
  /// sys.dbms_aqadm.create_queue as its queue_type (the server's NORMAL_QUEUE 0, EXCEPTION_QUEUE 1) and
  /// makes the non-persistent kinds with create_np_queue.
  /// </summary>
  internal enum QueueType
  {
    NormalQueue = 0,
    ExceptionQueue = 1,
    NonPersistentSingleConsumer = 2,
    NonPersistentMultiConsumer = 3
  }
}

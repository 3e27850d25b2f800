namespace Devart.Data.Oracle
{
  /// <summary>
  /// The options a queue is created with (OracleQueue.Options), which no file holds: written from
  /// OracleQueue, which passes them to sys.dbms_aqadm.create_queue / create_np_queue and reads them back
  /// from the dictionary. The defaults are the server's: a normal queue, five retries, no delay, no
  /// retention.
  /// </summary>
  internal sealed class QueueOptions
  {
    public QueueType QueueType = QueueType.NormalQueue;
    public double MaxRetries = 5;
    public double RetryDelay;
    public double RetentionTime;
    public string Comment;
  }
}

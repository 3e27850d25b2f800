namespace Devart.Data.Oracle
{
  /// <summary>
  /// How a subscriber takes messages (OracleQueue.AddSubscriber), which no file holds: passed to
  /// sys.dbms_aqadm.add_subscriber as its delivery_mode, whose default is the server's PERSISTENT (1).
  /// Only the member its callers name.
  /// </summary>
  internal enum DeliveryMode
  {
    DefaultDeliveryMode = 1
  }
}

namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a notification the monitor's listener received (its Notification event).</summary>
  internal delegate void PoolOwner(object sender, NotificationEventArgs2 e);
}

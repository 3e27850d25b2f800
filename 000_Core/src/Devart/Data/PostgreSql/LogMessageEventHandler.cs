namespace Devart.Data.PostgreSql
{
  /// <summary>Handles a connection's Notification event (a NOTIFY from a channel it listens on).</summary>
  internal delegate void LogMessageEventHandler(object sender, NotificationEventArgs e);
}

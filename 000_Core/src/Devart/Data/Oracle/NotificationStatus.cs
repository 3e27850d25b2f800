namespace Devart.Data.Oracle
{
  /// <summary>
  /// A change notification's status (SubscriptionChangeArgs.Status), which no file holds: the server's
  /// event code as ChangeNotificationSubscription reads it, or Error where reading it failed (no server
  /// code). Only the member its callers name.
  /// </summary>
  internal enum NotificationStatus
  {
    Error = -1
  }
}

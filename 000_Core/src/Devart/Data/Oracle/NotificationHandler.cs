namespace Devart.Data.Oracle
{
  /// <summary>
  /// The handler of a change notification (ChangeNotificationSubscription.AddNotificationReceived), which
  /// no file holds: the subscription calls it with itself and the notification's details.
  /// </summary>
  internal delegate void NotificationHandler(object sender, SubscriptionChangeArgs e);
}

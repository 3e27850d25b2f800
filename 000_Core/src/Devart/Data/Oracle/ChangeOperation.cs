using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The operations a change notification subscribes to and reports (097's ChangeNotificationSubscription
  /// and SubscriptionChangeArgs), cast from the server's operation bits; None subscribes to no filter.
  /// </summary>
  [Flags]
  public enum ChangeOperation
  {
    None = 0
  }
}

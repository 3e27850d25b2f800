using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Shows short notifications in an alert window beside the main window (for example that an
  /// update is available), which close by themselves after a while.
  /// </summary>
  [Guid("CF3808B9-6014-43DE-8857-8B179AB8FD1D")]
  public interface INotificationService
  {
    /// <summary>Shows the notification, after its BeforeShowDelay when that is positive.</summary>
    void ShowNotivication(NotificationInfo info);
  }
}

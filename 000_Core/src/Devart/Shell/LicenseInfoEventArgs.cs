using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// The other half of LicenseInfoEventArgs (064): whether the account button shows a warning
  /// glyph, and the link it opens when it has no subscription popup. The licence code publishes
  /// them with the avatars drawn on demand.
  /// </summary>
  public partial class LicenseInfoEventArgs
  {
    public LicenseInfoEventArgs(string user, string email, string subscription, bool subscriptionExpired, bool isLicensed, Lazy<Image> avatarLarge, Lazy<Image> avatarSmall, bool showWarning, string openUrl)
      : this(user, email, subscription, subscriptionExpired, isLicensed, avatarLarge == null ? null : avatarLarge.Value, avatarSmall == null ? null : avatarSmall.Value)
    {
      ShowWarning = showWarning;
      OpenUrl = openUrl;
    }

    public bool ShowWarning { get; private set; }

    public string OpenUrl { get; private set; }
  }
}

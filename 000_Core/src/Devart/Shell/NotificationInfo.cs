using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// What a notification shows and does: caption, text and picture (an image, or the id of a
  /// shell image when none is given), how long it waits before it shows and stays, the layout
  /// control it is shown in (a default one when null), and what happens when an item in it is
  /// clicked (the item's name is passed) or it closes.
  /// </summary>
  public class NotificationInfo
  {
    public string Caption { get; set; }

    public string Text { get; set; }

    public Image Image { get; set; }

    /// <summary>Used when no Image is set; zero means no picture.</summary>
    public int ImageId { get; set; }

    /// <summary>Milliseconds the notification stays before it closes by itself.</summary>
    public int AutoHideDelay { get; set; }

    /// <summary>Milliseconds to wait before the notification shows; zero or less shows it at once.</summary>
    public int BeforeShowDelay { get; set; }

    /// <summary>The layout control the notification is shown in; the service puts a default one here when null.</summary>
    public IAlertLayout Layout { get; set; }

    /// <summary>Called with the name of the clicked item (empty for the notification itself).</summary>
    public Action<string> ItemClick { get; set; }

    /// <summary>Called when the notification has closed.</summary>
    public Action Closed { get; set; }
  }
}

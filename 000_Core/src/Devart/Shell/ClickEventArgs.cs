using System;

namespace Devart.Shell
{
  /// <summary>
  /// A click in an alert: the name of the link clicked, empty for a click elsewhere on the alert;
  /// a handler clears Close to keep the alert open.
  /// </summary>
  public class ClickEventArgs : EventArgs
  {
    public ClickEventArgs(string itemName)
    {
      ItemName = itemName ?? string.Empty;
      Close = true;
    }

    public string ItemName { get; private set; }

    /// <summary>Whether the alert closes after the click; true unless a handler clears it.</summary>
    public bool Close { get; set; }
  }
}

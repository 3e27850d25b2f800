using DevExpress.Utils;

namespace Devart.Shell.Studio.Main
{
  /// <summary>
  /// The last of the main form's tool tip handlers: a plain tool tip is shown as the one item of
  /// the super tip.
  /// </summary>
  internal class DefaultToolTipHandler : IToolTipHandler
  {
    public bool HandleToolTip(ToolTipControllerShowEventArgs eventArgs)
    {
      if (!eventArgs.Show || string.IsNullOrEmpty(eventArgs.ToolTip))
      {
        return false;
      }
      BarItemToolTipHandler.SetSingleItem(eventArgs);
      return true;
    }
  }
}

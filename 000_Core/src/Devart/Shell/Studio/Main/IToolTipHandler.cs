using DevExpress.Utils;

namespace Devart.Shell.Studio.Main
{
  /// <summary>
  /// One of the main form's tool tip handlers, asked in turn before a tool tip shows; the first
  /// that returns true has handled it.
  /// </summary>
  internal interface IToolTipHandler
  {
    bool HandleToolTip(ToolTipControllerShowEventArgs eventArgs);
  }
}

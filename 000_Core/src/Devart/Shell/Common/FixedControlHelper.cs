using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Keeps a control's bounds as they were asked for. The window system may change the size or
  /// place that SetBoundsCore passed on (it limits a window to its own maximum size, or moves it
  /// while the parent lays out); the Fixed* controls call this after the base SetBoundsCore and,
  /// when it answers true, record the asked bounds with UpdateBounds.
  /// </summary>
  public static class FixedControlHelper
  {
    /// <summary>
    /// True when the control, its handle made, stands elsewhere than asked. The parts not named
    /// in specified are filled from the control's present bounds, so that the values passed back
    /// are the whole bounds to record.
    /// </summary>
    public static bool NeedBoundsUpdating(Control control, ref int x, ref int y, ref int width, ref int height, BoundsSpecified specified)
    {
      if (control == null || !control.IsHandleCreated)
        return false;
      Rectangle bounds = control.Bounds;
      if ((specified & BoundsSpecified.X) == 0)
        x = bounds.X;
      if ((specified & BoundsSpecified.Y) == 0)
        y = bounds.Y;
      if ((specified & BoundsSpecified.Width) == 0)
        width = bounds.Width;
      if ((specified & BoundsSpecified.Height) == 0)
        height = bounds.Height;
      return bounds.X != x || bounds.Y != y || bounds.Width != width || bounds.Height != height;
    }
  }
}

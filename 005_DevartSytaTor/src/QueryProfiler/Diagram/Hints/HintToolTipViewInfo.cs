/*
 * After the base layout, moves the tooltip sideways whenever its bounds cover the given screen
 * point.
 */
using System;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  internal class HintToolTipViewInfo : ToolTipViewInfoSuperTip
  {
    public HintToolTipViewInfo(SuperToolTip superToolTip) : base(superToolTip)
    {
    }

    protected override void CalculateInternal(Size size, Point screenPoint, Rectangle screenBounds)
    {
      base.CalculateInternal(size, screenPoint, screenBounds);

      var tooltipBounds = new Rectangle(Bounds.Location, Bounds.Size);

      if (tooltipBounds.Contains(screenPoint))
      {
        // If the point lies right of the tooltip's width, the tooltip moves left so its right edge
        // sits 1 pixel before the point; X 500 and width 300 give 199. Otherwise it starts 1 pixel
        // right of the point.
        var delta = screenPoint.X > Bounds.Width ? screenPoint.X - Bounds.Width - 1 : screenPoint.X + 1;
        Bounds = new Rectangle(new Point(delta, Bounds.Y), Bounds.Size);
      }
    }
  }
}

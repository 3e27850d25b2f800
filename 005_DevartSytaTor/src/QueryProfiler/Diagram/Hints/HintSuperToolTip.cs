/*
 * A super tooltip capped at 400 pixels wide. After layout, all its items are stretched to the
 * width of the widest one so their rows line up.
 */
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  internal class HintSuperToolTip : SuperToolTip
  {
    protected override int DefaultMaxWidth => 400;

    protected override void AdjustSize(Size size)
    {
      SetBounds(new Rectangle(Bounds.Location, size != Size.Empty ? size : ViewInfo.CalcSize()));
      ViewInfo.CalcViewInfo();
      int maxWidth = 0;

      // Each item must implement IToolTipDiagramItem; any other item type makes the cast in these
      // loops throw.
      foreach (IToolTipDiagramItem item in Items)
      {
        if (item.Bounds.Width > maxWidth)
          maxWidth = item.Bounds.Width;
      }

      foreach (IToolTipDiagramItem item in Items)
        item.Bounds = new Rectangle(item.Bounds.X, item.Bounds.Y, maxWidth, item.Bounds.Height);
    }

    public override object Clone()
    {
      var item = new HintSuperToolTip();
      item.Assign(this);
      return item;
    }
  }
}

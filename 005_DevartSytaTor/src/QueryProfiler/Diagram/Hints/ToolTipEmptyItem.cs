/*
 * A spacer tooltip item. It holds a single-space text and uses a view info that gives it zero text
 * height, while its bounds can still be widened like any other diagram item.
 */
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  public class ToolTipEmptyItem : ToolTipItem, IToolTipDiagramItem
  {
    public ToolTipEmptyItem()
    {
      this.Text = " ";
    }

    public Rectangle Bounds
    {
      get
      {
        return ViewInfo.Bounds;
      }
      set
      {
        // Setting both bounds lets HintSuperToolTip stretch this item like the others.
        ViewInfo.Bounds = value;
        ViewInfo.TextBounds = value;
      }
    }

    protected override BaseToolTipItem Clone()
    {
      return new ToolTipEmptyItem();
    }

    protected override BaseToolTipItemViewInfo CreateViewInfo()
    {
      return new EmptyItemViewInfo(this);
    }
  }
}

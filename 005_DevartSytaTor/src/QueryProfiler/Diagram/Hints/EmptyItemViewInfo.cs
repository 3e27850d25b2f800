/*
 * Measures an item as the base would but with zero text height, so the item can take width in a
 * tooltip without adding text rows.
 */
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  internal class EmptyItemViewInfo : ToolTipItemViewInfo
  {
    public EmptyItemViewInfo(ToolTipItem toolTipItem) : base(toolTipItem)
    {
    }

    protected override Size CalcTextSize()
    {
      Size size = base.CalcTextSize();
      size.Height = 0;
      return size;
    }
  }
}

/*
 * Tooltip controller that builds a HintToolTipViewInfo for the current super tip, so that view
 * info's placement rule applies.
 */
using Devart.Windows.Forms.Utils;
using DevExpress.Utils;
using DevExpress.Utils.ToolTip.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  internal class HintToolTipController : DToolTipController
  {
    protected override ToolTipViewInfoBase CreateViewInfo()
    {
      return new HintToolTipViewInfo(CurrentSuperTip);
    }
  }
}

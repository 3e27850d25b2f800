/*
 * View mode showing the left, right and bottom units, with the center unit hidden.
 */
namespace Devart.Shell.TextCompare
{
  public class LeftRightBottomViewModeAction : ViewModeAction
  {
    public LeftRightBottomViewModeAction(TextCompareControl compareControl)
      : base(compareControl, true, false, true, true)
    {
    }
  }
}

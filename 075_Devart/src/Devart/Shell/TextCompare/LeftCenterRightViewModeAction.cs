/*
 * View mode showing the left, center and right units, with the bottom unit hidden.
 */
namespace Devart.Shell.TextCompare
{
  public class LeftCenterRightViewModeAction : ViewModeAction
  {
    public LeftCenterRightViewModeAction(TextCompareControl compareControl)
      : base(compareControl, true, true, true, false)
    {
    }
  }
}

/*
 * View mode showing only the left and right units.
 */
namespace Devart.Shell.TextCompare
{
	public class LeftRightViewModeAction : ViewModeAction
	{
    public LeftRightViewModeAction(TextCompareControl compareControl)
			: base(compareControl, true, false, true, false)
		{
		}
  }
}

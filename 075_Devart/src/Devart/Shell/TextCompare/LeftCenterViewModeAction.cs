/*
 * View mode showing the left and center units, with right and bottom hidden.
 */
namespace Devart.Shell.TextCompare
{
	public class LeftCenterViewModeAction : ViewModeAction
	{
		public LeftCenterViewModeAction(TextCompareControl compareControl)
			: base(compareControl, true, true, false, false)
		{
		}
	}
}

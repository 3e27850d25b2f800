/*
 * Builds the three-pane view mode with left, center and right units; ViewModeAction invokes
 * ViewModeChanger before applying this mode.
 */
namespace Devart.Shell.TextCompare
{
    using System.Runtime.CompilerServices;

    public class LeftCenterRightViewModeAction : ViewModeAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LeftCenterRightViewModeAction(TextCompareControl compareControl) : base(compareControl, true, true, true, false)
        {
        }
    }
}

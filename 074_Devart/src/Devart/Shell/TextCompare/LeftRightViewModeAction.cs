/*
 * Builds the two-pane view mode that shows only the left and right units and hides center and
 * bottom.
 */
namespace Devart.Shell.TextCompare
{
    using System.Runtime.CompilerServices;

    public class LeftRightViewModeAction : ViewModeAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LeftRightViewModeAction(TextCompareControl compareControl) : base(compareControl, true, false, true, false)
        {
        }
    }
}

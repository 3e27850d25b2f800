/*
 * Builds the view mode with left, right and bottom units; because bottom is shown, ViewModeAction
 * invokes ViewModeChanger first.
 */
namespace Devart.Shell.TextCompare
{
    using System.Runtime.CompilerServices;

    public class LeftRightBottomViewModeAction : ViewModeAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LeftRightBottomViewModeAction(TextCompareControl compareControl) : base(compareControl, true, false, true, true)
        {
        }
    }
}

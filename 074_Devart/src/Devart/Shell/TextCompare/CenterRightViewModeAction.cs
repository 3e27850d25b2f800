/*
 * Builds the view mode that shows the center and right units and hides the left and bottom ones.
 */
namespace Devart.Shell.TextCompare
{
    using System.Runtime.CompilerServices;

    public class CenterRightViewModeAction : ViewModeAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CenterRightViewModeAction(TextCompareControl compareControl) : base(compareControl, false, true, true, false)
        {
        }
    }
}

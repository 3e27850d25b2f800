/*
 * Builds the view mode that shows the left and center units and hides the right and bottom ones.
 */
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public class LeftCenterViewModeAction : ViewModeAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LeftCenterViewModeAction(TextCompareControl compareControl)
          : base(compareControl, true, true, false, false)
        {
        }
    }
}

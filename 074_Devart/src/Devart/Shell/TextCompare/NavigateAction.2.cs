/*
 * Defines the previous-difference and next-difference navigation commands on top of
 * NavigateAction. Previous passes false as the first flag and Next passes true, while both pass
 * false as the second flag. Each command enables itself only when the compare control reports a
 * difference available in its own direction.
 */
namespace Devart.Shell.TextCompare
{
    using System.Runtime.CompilerServices;

    public class NavigateToPreviousAction : NavigateAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NavigateToPreviousAction(TextCompareControl compareControl) : base(compareControl, false, false)
        {
        }

        protected override bool IsEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return CompareControl.IsPreviousDifferenceAvailable;
            }
        }
    }

    public class NavigateToNextAction : NavigateAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NavigateToNextAction(TextCompareControl compareControl) : base(compareControl, true, false)
        {
        }

        protected override bool IsEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return CompareControl.IsNextDifferenceAvailable;
            }
        }
    }
}

/*
 * Next and previous difference navigation. Each subclass passes its direction to NavigateAction
 * and enables itself only while the control reports that a difference exists in that direction.
 */
using Devart.IoC;

namespace Devart.Shell.TextCompare
{
  public class NavigateToNextAction : NavigateAction
  {
    public NavigateToNextAction(TextCompareControl compareControl)
      : base(compareControl, true, false)
    {
    }

    /// <summary>
    /// Re-read from the control on each query, so it follows the caret and the current diff
    /// results.
    /// </summary>
    protected override bool IsEnabled
    {
      get { return CompareControl.IsNextDifferenceAvailable; }
    }
  }

  public class NavigateToPreviousAction : NavigateAction
  {
    public NavigateToPreviousAction(TextCompareControl compareControl)
      : base(compareControl, false, false)
    {
    }

    protected override bool IsEnabled
    {
      get { return CompareControl.IsPreviousDifferenceAvailable; }
    }
  }
}

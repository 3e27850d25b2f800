using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a previous conflict navigator action.
  /// </summary>
  public class NavigateToPreviousConflictAction : NavigateAction
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="NavigateToPreviousConflictAction"/> class.
    /// </summary>
    /// <param name="compareControl">The compare control.</param>
    public NavigateToPreviousConflictAction(TextCompareControl compareControl)
      : base(compareControl, false, true)
    {
    }
    #endregion

    protected override bool IsEnabled
    {
      // Mirrors the next conflict action, with availability taken from the control's previous
      // conflict check.
      get { return CompareControl.IsPreviousConflictAvailable; }
    }
  }
}

using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a next conflict navigator action.
  /// </summary>
  public class NavigateToNextConflictAction : NavigateAction
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="NavigateToNextConflictAction"/> class.
    /// </summary>
    /// <param name="compareControl">The compare control.</param>
    public NavigateToNextConflictAction(TextCompareControl compareControl)
      : base(compareControl, true, true)
    {
    }
    #endregion

    /// <summary>
    /// Enabled is taken from the control so the command greys out when no later conflict exists.
    /// </summary>
    protected override bool IsEnabled
    {
      get { return CompareControl.IsNextConflictAvailable; }
    }
  }
}

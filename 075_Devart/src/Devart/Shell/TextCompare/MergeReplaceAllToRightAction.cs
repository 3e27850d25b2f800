using Devart.Shell.Compare;
namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a replace all action to the right.
  /// </summary>
  public class MergeReplaceAllToRightAction : MergeReplaceAllAction
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MergeReplaceAllToRightAction"/> class.
    /// </summary>
    /// <param name="compareControl">The compare control.</param>
    public MergeReplaceAllToRightAction(TextCompareControl compareControl)
      : base(compareControl, true)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the caption.
    /// </summary>
    public override string Caption
    {
      // Passing true to the base makes this copy the left text into the right pane.
      get { return "Replace All to Right"; }
    }
    #endregion
  }
}

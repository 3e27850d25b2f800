using Devart.Shell.Compare;
namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a replace all action to the left.
  /// </summary>
  public class MergeReplaceAllToLeftAction : MergeReplaceAllAction
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MergeReplaceAllToLeftAction"/> class.
    /// </summary>
    /// <param name="compareControl">The compare control.</param>
    public MergeReplaceAllToLeftAction(TextCompareControl compareControl)
      : base(compareControl, false)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the caption.
    /// </summary>
    public override string Caption
    {
      // Passing false to the base makes this copy the right text into the left pane.
      get { return "Replace All to Left"; }
    }
    #endregion
  }
}

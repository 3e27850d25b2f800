using Devart.Shell.Compare;
using Devart.IoC;
namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents an abstract replace all action.
  /// </summary>
  public abstract class MergeReplaceAllAction : MergeAction, IAction
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MergeReplaceAllAction"/> class.
    /// </summary>
    /// <param name="compareControl">The compare control.</param>
    /// <param name="toTheRight">if set to <see langword="true"/> the merge to the right will be performed.</param>
    public MergeReplaceAllAction(TextCompareControl compareControl, bool toTheRight)
      : base(compareControl, toTheRight)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Represents whether action is enabled or not.
    /// </summary>
    public override bool Enabled
    {
      get
      {
        CompareUnit mergeUnit;
        IComparedBlockResult comparedBlockResult;
        bool fullMerge, selectionMerge;
        GetMergeInfo(out mergeUnit, out comparedBlockResult, out fullMerge, out selectionMerge);
        // Replace all is offered only when the control reports a whole-text merge is possible for
        // the unit.
        return (mergeUnit != null) && fullMerge;
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Executes a merge action.
    /// </summary>
    /// <param name="args">The action arguments.</param>
    public override bool Execute(params object[] args)
    {
      CompareUnit mergeUnit;
      IComparedBlockResult comparedBlockResult;
      bool fullMerge, selectionMerge;
      // Only the unit is used here; the block and selection outputs are ignored because the whole
      // text is copied.
      GetMergeInfo(out mergeUnit, out comparedBlockResult, out fullMerge, out selectionMerge);
      compareControl.SyncAllText(mergeUnit, toTheRight);

      return true;
    }

    #endregion
  }
}

using Devart.Shell.Compare;
using Devart.IoC;
namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents an abstract block merge action.
  /// </summary>
  public abstract class MergeBlockAction : MergeAction, IAction
  {
    #region Fields
    private readonly SyncMode syncMode;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MergeBlockAction"/> class.
    /// </summary>
    /// <param name="compareControl">The compare control.</param>
    /// <param name="toTheRight">if set to <see langword="true"/> the merge to the right will be performed.</param>
    /// <param name="syncMode">The sync mode.</param>
    public MergeBlockAction(TextCompareControl compareControl, bool toTheRight, SyncMode syncMode)
      : base(compareControl, toTheRight)
    {
      this.syncMode = syncMode;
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
        bool IsWholeSelectionMerge;
        bool fullMerge;
        GetMergeInfo(out mergeUnit, out comparedBlockResult, out fullMerge, out IsWholeSelectionMerge);
        // Enabled needs a unit and either a whole-selection merge or a block that actually
        // differs; an unchanged block has nothing to copy.
        return (mergeUnit != null) &&
               (IsWholeSelectionMerge || ((comparedBlockResult != null) &&
                                         (comparedBlockResult.State != ComparisonState.Unchanged)));
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Executes a merge action.
    /// </summary>
    /// <param name="args">The action arguments: CompareUnit mergeUnit, IComparedBlockResult comparedBlockResult.</param>
    public override bool Execute(params object[] args)
    {
      // With fewer than two arguments both are ignored and the merge target is read from the
      // compare control instead.
      bool inputArgs = args.Length >= 2;
      SyncMode sMode = this.syncMode;

      //Obtain information from args first (If specified).
      CompareUnit mergeUnit = inputArgs ? args[0] as CompareUnit : null;
      IComparedBlockResult comparedBlockResult = inputArgs ? args[1] as IComparedBlockResult : null;
      bool selectionMerge = false;
      bool fullMerge = false;

      //If no state defined then get state from the compare control.
      if (!inputArgs)
      {
        // Only this path can set the whole-text merge flag; with explicit arguments it always
        // stays false.
        GetMergeInfo(out mergeUnit, out comparedBlockResult, out fullMerge, out selectionMerge);
      }
      else
      {
        // An explicit unit with no block means the current selection in that unit is merged, if it
        // is valid.
        if (comparedBlockResult == null)
        {
          if (mergeUnit != null)
            selectionMerge = CompareSelectionHelper.IsSelectionValid(mergeUnit);
        }
      }

      //Verify special cases
      if (selectionMerge)
      {
        // A selection merge drops the block so the sync works on the selection alone rather than
        // on one compared block.
        sMode |= SyncMode.Selection;
        comparedBlockResult = null;
      }

      // The last argument tells the control whether the target came from the caller or from its
      // own state.
      compareControl.SyncText(mergeUnit, toTheRight, sMode, comparedBlockResult, inputArgs);

      return true;
    }

    #endregion
  }
}

/*
 * Works out what a merge should act on in a text comparison view: which unit takes part, the
 * compared block under the caret, and whether any difference exists. Concrete actions pass in the
 * comparison control and a direction, then call GetMergeInfo before merging. The caption doubles
 * as the description.
 */
#region Using directives

using System.Windows;
using Devart.IoC;
using Devart.Shell.Compare;

#endregion

namespace Devart.Shell.TextCompare
{
  public abstract class MergeAction: IAction, ICaptionProvider
  {
    protected readonly TextCompareControl compareControl;
    /// <summary>
    /// True merges to the right, false to the left. It decides which neighbour unit and which
    /// results container GetMergeInfo uses.
    /// </summary>
    protected readonly bool toTheRight;

    public MergeAction(TextCompareControl compareControl, bool toTheRight)
    {
      this.compareControl = compareControl;
      this.toTheRight = toTheRight;
    }

    /// <summary>
    /// The active unit is the default target. Result and difference info are filled only when there
    /// is no valid selection.
    /// </summary>
    protected void GetMergeInfo(out CompareUnit mergeUnit, out IComparedBlockResult mergeResult, out bool hasDifference, out bool selectionAvaliable)
    {
      mergeUnit = null;
      mergeResult = null;
      hasDifference = false;

      CompareUnit containerUnit = compareControl.ActiveUnit;
      mergeUnit = containerUnit;

      selectionAvaliable = CompareSelectionHelper.IsSelectionValid(containerUnit);
      if (!selectionAvaliable) // merge through the container unit
      {
        bool modify = false;
        CompareUnit prevUnit = compareControl.UnitsMapping.GetPreviousUnit(containerUnit);
        CompareUnit nextUnit = compareControl.UnitsMapping.GetNextUnit(containerUnit);
        bool twoUnits = prevUnit != null && nextUnit != null;

        if (!toTheRight) // to the left
        {
          // A left merge targets the next unit when the active unit has neighbours on both sides
          // or is first. With only a previous unit, the active unit stays the target and modify
          // stays false.
          if (twoUnits || prevUnit == null)
          {
            mergeUnit = nextUnit;
            modify = true;
          }
        }
        else // to the right
        {
          if (twoUnits || nextUnit == null)
          {
            mergeUnit = prevUnit;
            modify = true;
          }
        }

        // For example, a lone unit with no neighbours falls back to itself.
        if (mergeUnit == null)
        {
          mergeUnit = containerUnit;
          modify = false;
        }

        // getting the difference under the caret
        if (mergeUnit != null && mergeUnit.Editor != null && containerUnit.Editor != null)
        {
          // toTheRight with modify reads the left results (previous unit). A left merge with
          // modify reads the right results (next unit). Without modify, the side flips.
          IComparedBlocks curResults = (toTheRight != modify)
            ? containerUnit.RightResultsContainer.Results
            : containerUnit.LeftResultsContainer.Results;

          // determine whether exists differences by line
          IComparedBlock curBlock = compareControl.FindBlockAtLine(curResults, containerUnit.Editor.CaretPosition.Y, true);
          // Any unequal block sets hasDifference, not only the one under the caret.
          foreach (IComparedBlock result in curResults)
          {
            if (result.Result.State != ComparisonState.Equal)
            {
              hasDifference = true;
              break;
            }
          }

          if (curBlock != null)
          {
            mergeResult = curBlock.Result;
          }
        }
      }
    }

    #region ICaptionProvider Members

    public abstract string Caption { get; }

    #endregion

    #region IDescriptionProvider Members

    public string Description
    {
      get { return Caption; }
    }

    #endregion

    public abstract bool Execute(params object[] args);

    public abstract bool Enabled { get; }
  }
}

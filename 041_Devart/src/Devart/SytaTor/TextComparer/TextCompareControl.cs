/*
 * Holds the results of a finished comparison. The event arguments carry the source and target
 * units. The result object holds the compared blocks, the move blocks and the two texts, all set
 * once in the constructor.
 */
using System;
using System.Windows.Forms;

namespace Devart.SytaTor.TextComparer
{
  #region CompareCompletedEventArgs

  public class CompareCompletedEventArgs : EventArgs
  {
    private readonly UnitsPair resultUnitsPair;

    public CompareCompletedEventArgs(CompareUnit sourceUnit, CompareUnit targetUnit)
    {
      // Both units are kept in one UnitsPair; SourceUnit and TargetUnit read its first and second
      // unit.
      resultUnitsPair = new UnitsPair(sourceUnit, targetUnit);
    }

    public CompareUnit SourceUnit
    {
      get { return resultUnitsPair.FirstUnit; }
    }

    public CompareUnit TargetUnit
    {
      get { return resultUnitsPair.SecondUnit; }
    }

    public UnitsPair UnitsPair
    {
      get { return resultUnitsPair; }
    }
  }

  public class CompareCompletedResult
  {
    public CompareCompletedResult(Devart.Shell.IComparedBlocks sourceResults,
              Devart.Shell.IComparedBlocks targetResults,
              Devart.Shell.IComparedBlocks sourceScopeLinks,
              Devart.Shell.IComparedBlocks targetScopeLinks,
              string sourceText,
              string targetText)
    {
      SourceResults = sourceResults;
      TargetResults = targetResults;
      // The scope-link arguments are exposed as the move results.
      SourceMoveResults = sourceScopeLinks;
      TargetMoveResults = targetScopeLinks;
      SourceText = sourceText;
      TargetText = targetText;
    }

    public Devart.Shell.IComparedBlocks SourceResults { get; private set; }

    public Devart.Shell.IComparedBlocks TargetResults { get; private set; }

    public Devart.Shell.IComparedBlocks SourceMoveResults { get; private set; }

    public Devart.Shell.IComparedBlocks TargetMoveResults { get; private set; }

    public string SourceText { get; private set; }

    public string TargetText { get; private set; }
  }

  #endregion
}

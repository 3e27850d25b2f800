using System;
using Devart.Shell;

namespace Devart.SytaTor.Comparison.Data
{
  /// <summary>
  /// The data comparison results grid that the data compare engine registers in the comparison service's container
  /// (a part not in the build); the version control compare view resolves it to show a data script's changes.
  /// </summary>
  public interface IDataComparisonResultsControl
  {
    event EventHandler ComparisonObjectChanged;

    bool SelfUpdatable { get; set; }

    bool AllowSearch { get; set; }

    bool GridsHaveCheckColumn { get; set; }

    bool KeyColumnsLocked { get; set; }

    bool HideUnmodifiedColumns { get; set; }

    bool HideEmptyColumns { get; set; }

    bool AllowChangeHideUnmodifiedColumns { get; }

    bool AllowHideEmptyColumns { get; }

    void Initialize(IIocContainer container);

    void SetComparisonObject(IComparisonObject comparisonObject, object state);

    void SetTabPageCaptions(string allCaption, string sourceCaption, string differentCaption, string targetCaption, string equalCaption, string conflictCaption);

    void ChangeDirection(bool leftToRight);
  }
}

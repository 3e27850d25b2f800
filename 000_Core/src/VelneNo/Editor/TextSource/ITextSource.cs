using System.Collections;
using System.Drawing;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// A text source as the edit controls share it (SyntaxEdit.Source): its lines, caret,
  /// bookmarks, update nesting, notify state and the edits that show it. SourceEditor
  /// implements it over its own members.
  /// </summary>
  internal interface ITextSource : IUndo, ITextNotify, INavigate, IEdit
  {
    ITextStrings Lines { get; }

    IBookMarks BookMarks { get; }

    ILineStyles LineStyles { get; }

    int UpdateCount { get; }

    IList Edits { get; }

    ISyntaxEdit ActiveEdit { get; }

    UndoOptions UndoOptions { get; set; }

    NavigateOptions NavigateOptions { get; }

    bool ReadOnly { get; set; }

    bool Modified { get; }

    void MoveTo(int x, int y);

    void SetNavigateOptions(NavigateOptions value);

    int BeginUpdate();

    int EndUpdate();

    void AddNotifier(object notifier);

    void RemoveNotifier(object notifier);

    void LinesChanged(int first, int last);

    Point AbsolutePositionToTextPoint(int position);

    int TextPointToAbsolutePosition(Point position);
  }
}

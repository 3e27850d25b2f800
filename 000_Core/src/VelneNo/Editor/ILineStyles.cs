using VelneNo.Common;

namespace VelneNo.Editor
{
  /// <summary>
  /// The line styles set over ranges of a source (ITextSource.LineStyles; SourceEditor holds
  /// them): a style of the edit's list (SyntaxEdit.LineStyles, by index) over a range, with a
  /// priority; taken off by position in the list or by line.
  /// </summary>
  internal interface ILineStyles
  {
    int Count { get; }

    VelneNo.Editor.TextSource.ILineStyle this[int index] { get; }

    /// <summary>Sets the edit's style <paramref name="styleIndex"/> over <paramref name="range"/> and answers the new line style.</summary>
    VelneNo.Editor.TextSource.ILineStyle SetLineStyle(Range range, int priority, int styleIndex);

    int IndexOf(VelneNo.Editor.TextSource.ILineStyle lineStyle);

    void RemoveAt(int index);

    /// <summary>Takes off the last line style set on line <paramref name="line"/>.</summary>
    void RemoveLineStyle(int line);
  }
}

using System.Drawing;

namespace VelneNo.Syntax
{
  /// <summary>
  /// What a syntax highlighter hands the source (ISyntaxHighlighter.GetEditTracker) to hear of
  /// its edits, so that parsed positions follow the text.
  /// </summary>
  internal interface IEditTracker
  {
    /// <summary>Text at (<paramref name="column"/>, <paramref name="line"/>) was edited; later positions shift by the deltas.</summary>
    void OnTextEdited(int column, int line, int deltaX, int deltaY, EditAction action);

    /// <summary>The text of <paramref name="rect"/> (columns, lines) was deleted.</summary>
    void OnRangeDeleted(Rectangle rect);
  }
}

using System.Drawing;

namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// One recorded undo step as the code editor (077) reads it: where the caret stood, what was
  /// done and its data (a length, the deleted text, the end point of an inserted block...),
  /// the edit action, its flags and the group level.
  /// </summary>
  public interface IUndoData
  {
    Point Position { get; }

    UndoOperation Operation { get; }

    object Data { get; }

    /// <summary>The edit action the step belongs to.</summary>
    VelneNo.Syntax.EditAction Reason { get; }

    /// <summary>Group start / save point flags.</summary>
    UndoItemFlags UndoFlag { get; }

    /// <summary>The group-edit nesting level when the step was recorded.</summary>
    int UpdateCount { get; }
  }
}

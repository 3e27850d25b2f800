using System;
using System.Drawing;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>The edit's source and line editing as 077's selection and outlining call them.</summary>
  internal partial interface ISyntaxEdit
  {
    ITextSource Source { get; }

    event EventHandler<NotifyEventArgs> SourceStateChanged;

    void MoveTo(Point position);

    /// <summary>Splits the line at the caret.</summary>
    bool BreakLine();

    /// <summary>Joins the caret line with the next one.</summary>
    bool UnBreakLine();
  }
}

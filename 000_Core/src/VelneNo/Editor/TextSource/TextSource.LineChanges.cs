using System.Collections.Generic;

namespace VelneNo.Editor.TextSource
{
  /// <summary>The source's changed-line tracker, whose lines the scroll bar marks (077 SyntaxEditScrollAnnotationManager).</summary>
  internal partial class TextSource
  {
    private readonly CodeEditorUi.LineChangeTracker lineChanges = new CodeEditorUi.LineChangeTracker();

    public CodeEditorUi.LineChangeTracker LineChanges
    {
      get { return lineChanges; }
    }

    /// <summary>The change state of each line the tracker has seen, by line index.</summary>
    public IReadOnlyList<CodeEditorUi.RetryCounter> GetLineChanges()
    {
      return lineChanges.Lines;
    }
  }
}

namespace VelneNo.Syntax
{
  /// <summary>
  /// Something that holds text and answers it whole: SourceEditor, TextEditor, the
  /// IEditorSettings lines, LineList and RegexLexerBase implement it (the one member they share).
  /// </summary>
  internal interface ICaretTracker
  {
    string GetText();
  }
}

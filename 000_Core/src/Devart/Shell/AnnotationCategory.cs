namespace Devart.Shell
{
  /// <summary>
  /// What a scroll-bar mark of the code editor stands for (077 CodeEditorUi's scroll annotation
  /// visuals). Several categories share one DevExpress annotation kind's list; the category tells
  /// them apart there and orders marks of the same line. CaretPosition comes first: the caret's
  /// visual leaves its category unset.
  /// </summary>
  public enum AnnotationCategory
  {
    CaretPosition,
    Bookmark,
    Breakpoint,
    CurrentStatement,
    Error,
    Warning,
    CodeAnalysisError,
    CodeAnalysisWarning,
    ShowServerErrors,
    ShowChanges,
    SearchResult,

    /// <summary>
    /// Syntax errors (077 SyntaxErrorAnnotation): marks of the error kind, under the Error
    /// category, which no other visual uses.
    /// </summary>
    SyntaxError = Error
  }
}

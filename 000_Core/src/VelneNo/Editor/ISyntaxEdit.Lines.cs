using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// The edit's text lines as 077's selection and outlining read them (SyntaxEdit.Lines).
  /// </summary>
  internal partial interface ISyntaxEdit
  {
    ITextStrings Lines { get; }
  }
}

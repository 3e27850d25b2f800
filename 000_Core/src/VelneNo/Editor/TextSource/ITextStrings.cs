namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The lines of a text source (Source.Lines) as 077 and the lexers see them: the same text
  /// model as ITextBuffer (SourceEditor.GetDocument()), with the line indexer.
  /// </summary>
  internal interface ITextStrings : ITextBuffer
  {
    string this[int index] { get; }
  }
}

namespace Devart.Shell
{
  /// <summary>
  /// A place in a document's text: the document (its moniker, a file name or an empty string for
  /// the editor at hand), the span of lines and columns, and the same place as character offsets
  /// from the start of the text (the end offset just past the last character).
  /// </summary>
  public interface ITextAddress
  {
    string Moniker { get; }

    TextSpan TextSpan { get; }

    int StartOffset { get; }

    int EndOffset { get; }
  }
}

namespace Devart.Shell.Common.Text
{
  /// <summary>
  /// A place in a document's text, as a find engine or a refactoring reports it: the document's
  /// moniker, the span (null where only offsets are known, as in a binary search) and the start
  /// and end character offsets. A refactoring sets the offsets once the document is open in an editor.
  /// </summary>
  public class TextAddress : ITextAddress
  {
    private readonly string moniker;
    private readonly TextSpan textSpan;
    private int startOffset;
    private int endOffset;

    public TextAddress(string moniker, TextSpan textSpan, int startOffset, int endOffset)
    {
      this.moniker = moniker;
      this.textSpan = textSpan;
      this.startOffset = startOffset;
      this.endOffset = endOffset;
    }

    public string Moniker
    {
      get { return moniker; }
    }

    public TextSpan TextSpan
    {
      get { return textSpan; }
    }

    public int StartOffset
    {
      get { return startOffset; }
      set { startOffset = value; }
    }

    public int EndOffset
    {
      get { return endOffset; }
      set { endOffset = value; }
    }

    /// <summary>The number of characters from the start offset to the end offset.</summary>
    public int Length
    {
      get { return endOffset - startOffset; }
    }

    public override string ToString()
    {
      return string.Format("{0} [{1}..{2})", moniker, startOffset, endOffset);
    }
  }
}

namespace Devart.Common
{
  /// <summary>
  /// A token the SQL tokenizer scans: its kind, text and keyword or symbol code (Start, which the statement parsers
  /// compare with the codes of the keyword tables), its span (Origin to End and Bound), and where the line it starts
  /// on and the line after it begin, so that the next scan goes on counting lines from it.
  /// </summary>
  internal sealed class LexToken : Token
  {
    public readonly int Id;
    public readonly int LineStart;
    public readonly int Line;
    private readonly int newLineStart;
    private readonly int newLine;

    public LexToken(SqlTokenKind kind, object value, int id, int start, int end, int lineStart, int line, int newLineStart, int newLine)
      : base(kind, value, id, end, end, start, line)
    {
      Id = id;
      LineStart = lineStart;
      Line = line;
      this.newLineStart = newLineStart;
      this.newLine = newLine;
    }

    public override int OriginOffset { get { return newLineStart; } }

    public override int ColumnNumber { get { return newLine; } }
  }
}

namespace Devart.Common
{
  /// <summary>The id a keyword token has in the lexer's keyword table (0 for other tokens), as the MySQL profiler reads a statement's first word.</summary>
  internal partial class Token
  {
    public int Id { get; internal set; }
  }
}

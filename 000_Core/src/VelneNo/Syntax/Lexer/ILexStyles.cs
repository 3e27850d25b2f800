namespace VelneNo.Syntax.Lexer
{
  /// <summary>
  /// A scheme's styles by index (EntryCollection implements it); a text item's style byte is the
  /// index plus one.
  /// </summary>
  internal interface ILexStyles
  {
    int Count { get; }

    ILexStyle this[int index] { get; }
  }
}

namespace VelneNo.Syntax
{
  /// <summary>
  /// One line of a source's line list (LineContent implements it): its text and the style code
  /// of each character (the low byte the lexer style index plus one, 0 for none).
  /// </summary>
  internal interface IStringItem
  {
    string String { get; set; }

    short GetTextDataItem(int index);

    /// <summary>The number of style codes, one a character.</summary>
    int GetLength();
  }
}

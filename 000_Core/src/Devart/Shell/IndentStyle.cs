namespace Devart.Shell
{
  /// <summary>
  /// How the text editor indents a new line (the "IndentStyle" value of the Text option group):
  /// None keeps column 0, Block copies the previous line's indent, Smart lets the language decide.
  /// CustomSyntaxEdit.SetIndentStyle reads the values as 0, 1 and 2.
  /// </summary>
  public enum IndentStyle
  {
    None = 0,
    Block = 1,
    Smart = 2
  }
}

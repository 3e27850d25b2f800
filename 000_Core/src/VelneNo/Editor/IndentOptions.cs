using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// How a new line is indented (SyntaxEdit.IndentOptions): AutoIndent copies the previous
  /// line's indent, SmartIndent asks the lexer, JumpToIndent moves Home to the indent first.
  /// </summary>
  [Flags]
  public enum IndentOptions
  {
    None = 0,
    AutoIndent = 0x1,
    SmartIndent = 0x2,
    JumpToIndent = 0x4
  }
}

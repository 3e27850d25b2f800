namespace VelneNo.Syntax
{
  /// <summary>
  /// The syntax side's process-wide defaults, which the host sets once (CustomSyntaxEdit's
  /// static constructor).
  /// </summary>
  internal static class SyntaxConsts
  {
    /// <summary>The character that marks the caret's place in a code template's text.</summary>
    public static char DefaultCaretSymbol = '|';
  }
}

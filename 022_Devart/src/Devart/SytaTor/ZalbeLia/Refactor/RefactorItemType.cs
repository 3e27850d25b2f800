namespace Devart.SytaTor.ZalbeLia.Refactor
{
  /// <summary>
  /// Tells what kind of text a rename occurrence is in, so occurrences in comments and strings can
  /// be told apart from code.
  /// </summary>
  public enum RefactorItemType
  {
    /// <summary>
    /// The item is the name of a declaration
    /// </summary>
    Declaration,

    /// <summary>
    /// The item is the reference to a declaration
    /// </summary>
    Reference,

    /// <summary>
    /// The item is a comment
    /// </summary>
    Comment,

    /// <summary>
    /// The item is a string literal
    /// </summary>
    String,
  }
}

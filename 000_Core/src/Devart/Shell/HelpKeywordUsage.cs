namespace Devart.Shell
{
  /// <summary>
  /// How a help keyword is used: as the F1 keyword that opens a topic, or as an attribute that only
  /// narrows the context.
  /// </summary>
  public enum HelpKeywordUsage
  {
    /// <summary>An attribute of the context.</summary>
    Default = 0,
    /// <summary>The keyword that F1 opens.</summary>
    F1Keyword = 1,
    F1Query = 2,
    F1Label = 3,
    Current = 4,
    C = 5,
    VSUserContextAttributeOr = 6,
    F1 = F1Keyword
  }
}

namespace Devart.Common
{
  /// <summary>
  /// Stands in for an obfuscated string holder that no file holds (099's
  /// QuickBooksConnectionStringBuilder2 removes the key it names before showing its string). Its
  /// value is made from the member's name alone, never the original text.
  /// </summary>
  internal static class bu
  {
    internal static readonly string j = "bu.j";
  }
}

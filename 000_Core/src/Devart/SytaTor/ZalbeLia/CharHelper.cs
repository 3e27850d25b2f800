namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Character tests of 022's name splitting (CharInfo: a word of a name starts after an
  /// underscore, a space, a case change or a separator). A separator is any other character
  /// that is neither a letter nor a digit ('.', '-', '$', '#'...). Built with 022 only.
  /// </summary>
  internal static class CharHelper
  {
    public static bool IsSeparator(char character)
    {
      return !char.IsLetterOrDigit(character);
    }
  }
}

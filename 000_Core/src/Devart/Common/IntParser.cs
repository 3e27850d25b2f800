namespace Devart.Common
{
  /// <summary>
  /// Small value helpers of the Oracle provider's readers, which no file holds; written from their
  /// callers: an integer read from a collection element's text (ArrayListValueReader) and whether two
  /// byte images are the same (an XML value read again keeps its instance, ObjectValueConverter).
  /// </summary>
  internal static class IntParser
  {
    public static int Parse(string text)
    {
      return int.Parse(text);
    }

    public static bool a(byte[] left, byte[] right)
    {
      if (left == null || right == null)
        return left == right;
      if (left.Length != right.Length)
        return false;
      for (int i = 0; i < left.Length; i++)
        if (left[i] != right[i])
          return false;
      return true;
    }
  }
}

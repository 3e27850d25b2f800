namespace Devart.SytaTor
{
  /// <summary>Tests of an item's ExpressionType, as the select query analyzer makes them.</summary>
  public static class ExpressionTypeExtensions
  {
    public static bool IsOneOf(this ExpressionType type, params ExpressionType[] types)
    {
      return System.Array.IndexOf(types, type) >= 0;
    }
  }
}

namespace Devart.Shell
{
  /// <summary>
  /// The licence check's arguments by the feature that asks (ILaysenseInfo.ValidateLaysense): Full is the product's
  /// full check, with the days of warning every other caller passes.
  /// </summary>
  public static class ProductSafetyFeature
  {
    public const int Full = 10;
  }
}

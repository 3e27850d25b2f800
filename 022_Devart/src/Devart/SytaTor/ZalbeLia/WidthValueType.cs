namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Whether a width value is in pixels or is a percentage.
  /// </summary>
  public enum WidthValueType
  {
    Pixel,
    Percent,
  }
}

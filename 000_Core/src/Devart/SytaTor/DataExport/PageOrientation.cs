namespace Devart.SytaTor.DataExport
{
  /// <summary>
  /// Whether an exported page stands upright or lies on its side.
  /// </summary>
  public enum PageOrientation
  {
    Portrait,
    Landscape
  }
}

namespace Devart.SytaTor.DataExport
{
  /// <summary>
  /// The paper size of an exported page (the page preview control draws its proportions).
  /// </summary>
  public enum PageFormat
  {
    A3,
    A4,
    A5,
    Executive,
    Legal,
    Letter
  }
}

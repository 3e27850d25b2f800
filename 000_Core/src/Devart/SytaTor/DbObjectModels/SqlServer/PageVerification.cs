namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>How a database verifies its pages.</summary>
  public enum PageVerification
  {
    None,
    TornPageDetection,
    Checksum
  }
}

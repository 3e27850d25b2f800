namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>Which queries the query store captures.</summary>
  public enum QueryStoreCaptureMode
  {
    All,
    Auto,
    None
  }
}

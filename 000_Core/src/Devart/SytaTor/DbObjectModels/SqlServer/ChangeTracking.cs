namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>How a full-text index tracks changes of its table.</summary>
  public enum ChangeTracking
  {
    Off,
    Auto,
    Manual
  }
}

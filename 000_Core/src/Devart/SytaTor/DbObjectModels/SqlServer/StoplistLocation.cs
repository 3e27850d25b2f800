namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The stoplist a full-text index uses: none, the system one or a custom one.</summary>
  public enum StoplistLocation
  {
    OFF,
    SYSTEM,
    CUSTOM,
    Off = OFF,
    System = SYSTEM,
    Custom = CUSTOM
  }
}

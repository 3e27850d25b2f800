namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The unit of a database's target recovery time.</summary>
  public enum RecoveryTimeUnit
  {
    Seconds,
    Minutes
  }
}

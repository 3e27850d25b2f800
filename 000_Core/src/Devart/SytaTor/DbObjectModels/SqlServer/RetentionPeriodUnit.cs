namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The unit of a database's change tracking retention.</summary>
  public enum RetentionPeriodUnit
  {
    Minutes,
    Hours,
    Days
  }
}

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>The unit of a temporal table's history retention period.</summary>
  public enum HistoryPeriodPrefix
  {
    Day,
    Days,
    Week,
    Weeks,
    Month,
    Months,
    Year,
    Years
  }
}

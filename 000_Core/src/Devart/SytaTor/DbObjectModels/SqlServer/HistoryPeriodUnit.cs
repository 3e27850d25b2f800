namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A temporal table's history retention period: a count of units, or Infinite.</summary>
  public class HistoryPeriodUnit
  {
    public static readonly HistoryPeriodUnit Infinite = new HistoryPeriodUnit(0, HistoryPeriodPrefix.Day) { IsInfinite = true };

    public HistoryPeriodUnit(long count, HistoryPeriodPrefix prefix)
    {
      Count = count;
      Prefix = prefix;
    }

    public long Count { get; private set; }

    public HistoryPeriodPrefix Prefix { get; private set; }

    public bool IsInfinite { get; private set; }
  }
}

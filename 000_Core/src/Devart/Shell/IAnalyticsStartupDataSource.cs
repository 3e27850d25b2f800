namespace Devart.Shell
{
  /// <summary>
  /// Data the analytics service puts into its launch event: an object whose public properties
  /// are the values.
  /// </summary>
  public interface IAnalyticsStartupDataSource
  {
    object GetData();
  }
}

namespace Devart.Shell
{
  /// <summary>
  /// Gives data sent once with the launch event of the usage analytics (product, culture,
  /// hardware...): an object whose public properties are the values. A source is exported to
  /// the MEF service with [AnalyticsStartupDataSource].
  /// </summary>
  public interface IAnalyticsDataSource
  {
    object GetData();
  }
}

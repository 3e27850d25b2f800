namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the data reports' new file category that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class DataReportSR
  {
    public static string DataAnalysisItem
    {
      get { return "DataAnalysisItem"; }
    }

    public static string DataAnalysisItemDescription
    {
      get { return "DataAnalysisItemDescription"; }
    }

    /// <summary>The name a new data report file takes, before its number (the package's document service).</summary>
    public static string DataReportMoniker
    {
      get { return "DataReportMoniker"; }
    }
  }
}

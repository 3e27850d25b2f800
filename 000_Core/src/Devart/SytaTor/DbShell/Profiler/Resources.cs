namespace Devart.SytaTor.DbShell.Profiler
{
  /// <summary>
  /// The query profiler's strings; their string tables were not shipped, so each answers its own key.
  /// </summary>
  internal static class Resources
  {
    internal static string DefaultPlanItemDescription
    {
      get { return "DefaultPlanItemDescription"; }
    }

    internal static string ExecutionTime
    {
      get { return "ExecutionTime"; }
    }

    internal static string FetchTime
    {
      get { return "FetchTime"; }
    }

    internal static string NotProfilable
    {
      get { return "NotProfilable"; }
    }

    internal static string ProfilerResultLimited
    {
      get { return "ProfilerResultLimited"; }
    }

    internal static string ProfilingSeveralStatements
    {
      get { return "ProfilingSeveralStatements"; }
    }

    internal static string TotalExecutionTime
    {
      get { return "TotalExecutionTime"; }
    }
  }
}

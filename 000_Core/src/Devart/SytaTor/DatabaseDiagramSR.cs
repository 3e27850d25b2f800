namespace Devart.SytaTor
{
  /// <summary>
  /// The diagram string that 001's table of DatabaseDiagramSR lacks: it answers its own key, the same each time.
  /// </summary>
  internal partial class DatabaseDiagramSR
  {
    /// <summary>The name a new diagram file takes, before its number (the package's document service).</summary>
    internal static string DbDiagramMoniker
    {
      get { return "DbDiagramMoniker"; }
    }
  }
}

namespace Devart.SytaTor
{
  /// <summary>Names of the studio's option groups that the features read their settings from.</summary>
  public static class StdOptionGroups
  {
    /// <summary>The options of DDL generation (Tools > Options > Generate Script).</summary>
    public const string DdlGlobal = "DdlGlobal";
  }
}

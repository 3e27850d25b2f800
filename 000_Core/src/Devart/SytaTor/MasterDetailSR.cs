namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the master-detail browser that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class MasterDetailSR
  {
    public static string NewMasterDetailCmdText
    {
      get { return "NewMasterDetailCmdText"; }
    }

    public static string NewMasterDetailCmdTooltip
    {
      get { return "NewMasterDetailCmdTooltip"; }
    }

    /// <summary>The name a new master-detail file takes, before its number (the package's document service).</summary>
    public static string MasterDetailMoniker
    {
      get { return "MasterDetailMoniker"; }
    }
  }
}

namespace Devart.SytaTor
{
  /// <summary>
  /// The tab colour options page's column captions, whose resources were not shipped: each
  /// property answers its own key, the same each time.
  /// </summary>
  internal partial class UIRes
  {
    internal static string TabColorOptionPage_columnColor_Caption
    {
      get { return "TabColorOptionPage_columnColor_Caption"; }
    }

    internal static string TabColorOptionPage_columnDatabase_Caption
    {
      get { return "TabColorOptionPage_columnDatabase_Caption"; }
    }

    internal static string TabColorOptionPage_columnEnvironmentName_Caption
    {
      get { return "TabColorOptionPage_columnEnvironmentName_Caption"; }
    }

    internal static string TabColorOptionPage_columnEnvironment_Caption
    {
      get { return "TabColorOptionPage_columnEnvironment_Caption"; }
    }

    internal static string TabColorOptionPage_columnServer_Caption
    {
      get { return "TabColorOptionPage_columnServer_Caption"; }
    }
  }
}

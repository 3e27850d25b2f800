namespace Devart.SytaTor
{
  /// <summary>The console mode's message for a switch of a feature the product lacks (answers its own key).</summary>
  internal static partial class SR
  {
    public static string DevopsIsNotSupportedCmdText
    {
      get { return "DevopsIsNotSupportedCmdText"; }
    }
  }
}

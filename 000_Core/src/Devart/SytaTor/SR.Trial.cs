namespace Devart.SytaTor
{
  /// <summary>The licence commands' texts (answer their own keys).</summary>
  internal static partial class SR
  {
    public static string ActivateProductCommandText
    {
      get { return "ActivateProductCommandText"; }
    }

    public static string DeactivateProductCommandText
    {
      get { return "DeactivateProductCommandText"; }
    }
  }
}

namespace Devart.SytaTor
{
  /// <summary>
  /// The database editors' messages, whose resources were not shipped: each property answers its own key, the same
  /// each time.
  /// </summary>
  internal static class DbEditorsSR
  {
    internal static string RenameTo
    {
      get { return "RenameTo"; }
    }
  }
}

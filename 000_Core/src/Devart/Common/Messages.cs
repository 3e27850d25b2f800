namespace Devart.Common
{
  /// <summary>
  /// The common layer's message accessor (ScriptExecutor reads its messages by key). The
  /// messages are resources that no file holds, so the text is made from the key and the
  /// arguments alone, the same way the data layer's ResourceMessages makes it.
  /// </summary>
  internal static class Messages
  {
    public static string GetString(string key, params object[] args)
    {
      return Devart.Data.SqlShim1294312.ResourceMessages.GetString(key, args);
    }
  }
}

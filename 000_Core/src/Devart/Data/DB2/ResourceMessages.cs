namespace Devart.Data.DB2
{
  /// <summary>The DB2 provider's messages: those of the data layer (Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages), made from the key and its arguments.</summary>
  internal static class ResourceMessages
  {
    public static string GetString(string key, params object[] args)
    {
      return global::Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString(key, args);
    }
  }
}

namespace Devart.Common.Devart.Data.PostgreSql94180
{
  /// <summary>
  /// The PostgreSQL provider's message accessor. Its messages are resources that nothing in the
  /// tree holds, so each answer is made from the key and the arguments alone, as the data layer's
  /// ResourceMessages makes it (the key, then the arguments).
  /// </summary>
  internal class ExceptionMessages
  {
    public static string GetString(string key, params object[] args)
    {
      return SqlShim1294312.ResourceMessages.GetString(key, args);
    }

    public static string Get(string key, params object[] args)
    {
      return GetString(key, args);
    }

    public static string Format(string key, params object[] args)
    {
      return GetString(key, args);
    }

    public static string cdt(string key, params object[] args)
    {
      return GetString(key, args);
    }
  }
}

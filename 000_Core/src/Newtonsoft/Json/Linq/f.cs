namespace Newtonsoft.Json.Linq
{
  /// <summary>
  /// The JSON value factories under their obfuscated names (InformationSchemaQuery, RestClient):
  /// a() makes a value of the argument's own type, b() a string value.
  /// </summary>
  internal static class f
  {
    public static JValue a(object value)
    {
      return new JValue(value);
    }

    public static JValue b(string value)
    {
      return JValue.CreateString(value);
    }
  }
}

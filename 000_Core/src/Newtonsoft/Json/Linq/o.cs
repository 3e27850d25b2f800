namespace Newtonsoft.Json.Linq
{
  /// <summary>
  /// The JSON array under its obfuscated name (RestClient, JsonTokenArrayCursor): a JArray;
  /// a() parses one from text or loads it from a reader.
  /// </summary>
  internal class o : JArray
  {
    public o()
    {
    }

    public o(JArray other)
      : base(other)
    {
    }

    public o(params object[] content)
      : base(content)
    {
    }

    public static o a(string json)
    {
      return new o(JArray.Parse(json));
    }

    public static o a(JsonReader reader)
    {
      return new o(JArray.Load(reader));
    }
  }
}

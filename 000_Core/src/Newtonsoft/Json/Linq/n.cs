namespace Newtonsoft.Json.Linq
{
  /// <summary>
  /// The JSON object under its obfuscated name (RestClient, InformationSchemaQuery): a JObject;
  /// a() parses one from text or loads it from a reader.
  /// </summary>
  internal class n : JObject
  {
    public n()
    {
    }

    public n(JObject other)
      : base(other)
    {
    }

    public static n a(string json)
    {
      return new n(JObject.Parse(json));
    }

    public static n a(JsonReader reader)
    {
      return new n(JObject.Load(reader));
    }
  }
}

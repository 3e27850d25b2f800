using System.IO;

namespace Newtonsoft.Json
{
  /// <summary>
  /// The JSON text reader under its obfuscated name (RestClient reads responses through it):
  /// io() reads the next token, j3() is the type of the current one.
  /// </summary>
  internal class af : JsonTextReader
  {
    public af(TextReader reader)
      : base(reader)
    {
    }

    public bool io()
    {
      return Read();
    }

    public JsonToken j3()
    {
      return TokenType;
    }
  }
}

/*
 * An exception whose FormatError factory passes the source, path and message through
 * MessageFormatter.Format and uses the result as its message. The other constructors follow the
 * usual exception pattern, and the serialization constructor supports the [Serializable] round
 * trip.
 */
using System;
using System.Runtime.Serialization;

namespace Newtonsoft.Json
{
  [Serializable]
  internal class JsonFormattedException : Exception
  {
    public JsonFormattedException()
    {
    }

    public JsonFormattedException(string message)
      : base(message)
    {
    }

    public JsonFormattedException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    public JsonFormattedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    /// <summary>
    /// Returns the exception instead of throwing it, so callers write "throw
    /// JsonFormattedException.FormatError(...)".
    /// </summary>
    internal static JsonFormattedException FormatError(IJsonSerializable source, string path, string message)
    {
      message = MessageFormatter.Format(source, path, message);
      return new JsonFormattedException(message);
    }
  }
}

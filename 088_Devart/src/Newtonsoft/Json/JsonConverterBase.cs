using System;
using Newtonsoft.Json;

namespace Newtonsoft.Json
{
  using Newtonsoft.Json.Schema;

  /// <summary>
  /// Converts an object to and from JSON.
  /// </summary>
  internal abstract class JsonConverterBase
  {
    /// <summary>
    /// Writes the JSON representation of the object.
    /// </summary>
    /// <param name="writer">The <see cref="JsonWriter"/> to write to.</param>
    /// <param name="value">The value.</param>
    /// <param name="serializer">The calling serializer.</param>
    public abstract void WriteJson(JsonWriter writer, object value, JsonSerializer serializer);

    /// <summary>
    /// Reads the JSON representation of the object.
    /// </summary>
    /// <param name="reader">The <see cref="JsonReader"/> to read from.</param>
    /// <param name="objectType">The object type.</param>
    /// <param name="existingValue">The existing value of object being read.</param>
    /// <param name="serializer">The calling serializer.</param>
    /// <returns>The object value.</returns>
    public abstract object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer);

    /// <summary>
    /// Determines whether this instance can convert the specified object type.
    /// </summary>
    /// <param name="objectType">Type of the object.</param>
    /// <returns><c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.</returns>
    public abstract bool CanConvert(System.Type objectType);

    /// <summary>
    /// Gets the <see cref="JsonSchema"/> of this <see cref="JsonConverterBase"/>.
    /// </summary>
    /// <returns>The <see cref="JsonSchema"/>.</returns>
    public virtual JsonSchema GetSchema()
    {
      // No schema is provided by default.
      return null;
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="JsonConverterBase"/> can read JSON.
    /// </summary>
    /// <value><c>true</c> if this <see cref="JsonConverterBase"/> can read JSON; otherwise, <c>false</c>.</value>
    public virtual bool CanRead
    {
      get { return true; }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="JsonConverterBase"/> can write JSON.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this <see cref="JsonConverterBase"/> can write JSON; otherwise, <c>false</c>.
    /// </value>
    public virtual bool CanWrite
    {
      get { return true; }
    }
  }
}

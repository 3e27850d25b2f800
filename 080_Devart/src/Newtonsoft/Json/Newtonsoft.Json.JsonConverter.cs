using System;
using Newtonsoft.Json.Schema;

namespace Newtonsoft.Json
{
    /// <summary>
    /// Provides a base class from which may be used to create custom JSON converters.
    /// </summary>
    internal abstract class JsonConverterBase
    {
        /// <summary>
        /// Determines whether this instance can convert the specified value type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can convert the specified value type; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool CanConvert(Type objectType);

        /// <summary>
        /// Gets a value indicating whether this <see cref="JsonConverterBase"/> can read JSON.
        /// </summary>
        /// <value><c>true</c> if this instance can read JSON; otherwise, <c>false</c>.</value>
        public virtual bool CanRead
        {
            // This defaults to true. A derived converter overrides it to report that it cannot
            // read JSON.
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="JsonConverterBase"/> can write JSON.
        /// </summary>
        /// <value><c>true</c> if this instance can write JSON; otherwise, <c>false</c>.</value>
        public virtual bool CanWrite
        {
            // This defaults to true. A derived converter overrides it to report that it cannot
            // write JSON.
            get { return true; }
        }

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
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>The object value.</returns>
        public abstract object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer);

        /// <summary>
        /// Gets the <see cref="SchemaModel"/> of this converter.
        /// </summary>
        /// <returns>The <see cref="Type"/> schema.</returns>
        public virtual Newtonsoft.Json.Schema.JsonSchema GetSchema()
        {
            // Null means the converter supplies no schema. A derived converter overrides this
            // method to describe its type.
            return null;
        }
    }
}
